/*
 * Helpers over a Transform's direct children: destroying them all, enumerating them, and finding
 * one by name, optionally searching deeper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static void ClearChilds(this Transform trans)
    {
        while (trans.childCount > 0)
        {
            // DestroyImmediate removes the child at once, so childCount drops and index 0 becomes
            // the next child. A deferred Destroy would leave the count unchanged and loop forever.
            UnityEngine.Object.DestroyImmediate(trans.GetChild(0).gameObject);
        }
    }
    
    public static IEnumerable<Transform> GetChilds(this Transform trans)
    {
        // childCount is read on each step, so adding or removing children during enumeration
        // shifts which ones are yielded.
        for (int i = 0; i < trans.childCount; i++)
        {
            yield return trans.GetChild(i);
        }
    }

    public static Transform GetChildByName(this Transform parent, string name, bool recursively = false)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            var child = parent.GetChild(i);

            if (child.name == name)
            {
                return child;
            }

            if (recursively)
            {
                // The search is depth-first: a match inside an earlier child wins over a direct
                // child listed later. Returns null when nothing matches.
                var childInChild = GetChildByName(child, name, recursively);

                if (childInChild != null)
                {
                    return childInChild;
                }
            }
        }

        return null;
    }
}
