/*
 * Implements IBoard by calling the static setText and getText methods of a Java clipboard class
 * through Unity's Android bridge.
 */
using UnityEngine;

internal class AndroidBoard : IBoard
{
    AndroidJavaClass cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");
    
    public void SetText(string str)
    {
        Debug.Log("Set Text At AndroidBoard: " + str);
        cb.CallStatic("setText", str);

    }
    
    public string GetText()
    {
        return cb.CallStatic<string>("getText");
    }
}
