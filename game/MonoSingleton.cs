/*
 * Lazily resolves one instance of T. It uses the first one found in the scene, or else creates a
 * GameObject named "_" plus the type name that carries T. During play, the instance survives scene
 * loads. The lookup only runs again when the cached reference compares null, which includes
 * destroyed objects.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    _instance = new GameObject("_" + typeof(T).Name, typeof(T)).GetComponent<T>();
                }

                if (Application.isPlaying)
                    DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }
}
