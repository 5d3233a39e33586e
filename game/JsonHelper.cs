using System;
using UnityEngine;

// Arrays through JsonUtility, which only takes objects: the array travels as {"Items":[...]}.
public static class JsonHelper
{
    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }

    public static T[] FromJson<T>(string json)
    {
        if (string.IsNullOrEmpty(json))
            return new T[0];
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper == null || wrapper.Items == null ? new T[0] : wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        return JsonUtility.ToJson(new Wrapper<T> { Items = array });
    }
}
