using System;
using UnityEngine;

// Base of the game's managers: Singleton<X>.Instance answers the one live X.
// A manager placed in the scene is found (also while its object is inactive, as the map is
// between synchronisations); a manager that is not in the scene is created on demand on a new
// GameObject named "_" plus the type name, kept across scene loads, like MonoSingleton.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance != null)
                return _instance;

            _instance = FindObjectOfType<T>() ?? FindInactive();
            if (_instance == null)
            {
                GameObject go = new GameObject("_" + typeof(T).Name);
                _instance = go.AddComponent<T>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    private static T FindInactive()
    {
        foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
        {
            T found = root.GetComponentInChildren<T>(true);
            if (found != null)
                return found;
        }
        return null;
    }
}
