/*
 * Fades a group of sprites as one: SetAlpha takes the first child's color, replaces its alpha and
 * assigns that color to every child.
 */
using UnityEngine;


public class AlphaChildEffect : MonoBehaviour
{

    public GameObject Target;

    public SpriteRenderer[] childs;

    public void SetAlpha(float t)
    {
        if (childs.Length == 0)
        {
            Debug.LogError("childs.Length == 0");
            return;
        }

        Color color = childs[0].color;
        color.a = t;
        for(int i = 0; i< childs.Length; i++)
        {
            childs[i].color = color;
        }
    }
}
