using System;
using UnityEngine;

// Named references a window prefab carries to its parts, looked up by name
// (DialogsManager.GetWindowReference).
public class References : MonoBehaviour
{
    [Serializable]
    public class Entry
    {
        public string name;
        public UnityEngine.Object target;
    }

    public Entry[] entries = new Entry[0];

    // The part named name as a T: the referenced component itself, or the T on the referenced
    // object; null when there is no such name or part.
    public T Get<T>(string name) where T : Component
    {
        foreach (Entry entry in entries)
        {
            if (entry == null || entry.name != name || entry.target == null)
                continue;
            if (entry.target is T direct)
                return direct;
            GameObject go = entry.target as GameObject ?? (entry.target as Component)?.gameObject;
            return go != null ? go.GetComponent<T>() : null;
        }
        return null;
    }
}
