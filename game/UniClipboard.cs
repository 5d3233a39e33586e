/*
 * Static clipboard facade that routes SetText and GetText to an IBoard, creating an AndroidBoard
 * on first use.
 */
using UnityEngine;


public class UniClipboard {

    static IBoard _board;

    private static  IBoard board
    {
        get
        {
            if (_board == null)
            {
                _board = new AndroidBoard();
            }
            return _board;
        }
    }

    public static void SetText(string str)
    {
        Debug.Log("SetText");
        board.SetText(str);
    }
    public static string GetText()
    {
        return board.GetText();
    }
}
