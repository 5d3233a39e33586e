using UnityEngine;

// Puts a copy of a prefab under a parent: the copy takes the parent's layer and sits at the given
// local position with no rotation and its own scale (the prefab's), as NGUI's AddChild does.
public static class NGUIUtils
{
    // The prefab is loaded from Resources; its component T is returned (null, with an error
    // logged, when there is no such prefab or component).
    public static T Instantiate<T>(Transform parent, string resourcePath) where T : Component
    {
        GameObject prefab = Resources.Load<GameObject>(resourcePath);
        if (prefab == null)
        {
            Debug.LogError("NGUIUtils: no prefab at Resources/" + resourcePath);
            return null;
        }
        GameObject go = Place(Object.Instantiate(prefab), parent, Vector3.zero, prefab.transform.localScale);
        T component = go.GetComponent<T>();
        if (component == null)
            Debug.LogError("NGUIUtils: prefab " + resourcePath + " has no " + typeof(T).Name);
        return component;
    }

    public static T Instantiate<T>(Component parent, T prefab, Vector3 localPosition) where T : Component
    {
        if (prefab == null)
        {
            Debug.LogError("NGUIUtils: no prefab to instantiate");
            return null;
        }
        T copy = Object.Instantiate(prefab);
        Place(copy.gameObject, parent != null ? parent.transform : null, localPosition, prefab.transform.localScale);
        return copy;
    }

    private static GameObject Place(GameObject go, Transform parent, Vector3 localPosition, Vector3 localScale)
    {
        Transform t = go.transform;
        if (parent != null)
        {
            t.SetParent(parent, false);
            go.layer = parent.gameObject.layer;
        }
        t.localPosition = localPosition;
        t.localRotation = Quaternion.identity;
        t.localScale = localScale;
        return go;
    }
}
