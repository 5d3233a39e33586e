using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
///     Класс для работы и управления окнами.
///     На текущий момент окна являются FSM
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public static class DialogsManager
{
    private static Transform hudTransform = null;

    /// <summary>
    /// NGUI and Unity UI windows share this cache, keyed only by name, so the two kinds must not
    /// reuse a name.
    /// </summary>
    private static Dictionary<string, WindowAnimationController> m_windows;

    private static GameObject _windowsUgui;

    private static Dictionary<string, WindowAnimationController> Windows
    {
        get
        {
            if (m_windows == null)
            {
                m_windows = new Dictionary<string, WindowAnimationController>();
            }
            return m_windows;
        }
    }

    public static GameObject WindowsUgui
    {
        get
        {
            // A failed Find leaves the field null, so the lookup is retried on the next access (as it is once the scene
            // that held the object is gone).
            return _windowsUgui != null ? _windowsUgui : (_windowsUgui = GameObject.Find("UnityGUI/Canvas/Windows"));
        }
    }
    
    #region Events

    /// <summary>
    ///     Событие, вызывается когда какое-то окно начало открываться.
    /// </summary>
    public static event Action<string> onSomeWindowOpened;

    /// <summary>
    ///     Событие, вызывается когда какое-то окно закрылось.
    /// </summary>
    public static event Action<string> onSomeWindowClosed;

    public static void OnSomeWindowOpened(GameObject window)
    {
        if (onSomeWindowOpened != null)
        {
            onSomeWindowOpened(window.name);
        }

        // Listeners run first. Moving the window to the last sibling then draws it above the other
        // windows.
        window.transform.SetAsLastSibling();
    }

    public static void OnSomeWindowClosed(string windowName)
    {
        if (onSomeWindowClosed != null)
        {
            onSomeWindowClosed(windowName);
        }
    }

    #endregion

    /// <summary>
    /// Проверка создан ли FSM окна.
    /// </summary>
    /// <param name="name">Имя окна.</param>
    public static bool IsWindowFSMInstantiated(string name)
    {
        return Windows.ContainsKey(name);
    }

    /// <summary>
    /// Получение контроллера окна.
    /// </summary>
    /// <param name="windowName">Имя окна.</param>
    public static WindowAnimationController GetWindowFSM(string windowName)
    {
        WindowAnimationController controller;
        if (Windows.TryGetValue(windowName, out controller))
        {
            return controller;
        }

        if (hudTransform == null)
        {
            // The "UI Root/Windows" object has to exist when the first NGUI window is created.
            hudTransform = GameObject.Find("UI Root/Windows").transform;
        }
        
        // Loads from "Windows/<name>" under the NGUI root. A null result is not cached, so the
        // next call tries again.
        controller = NGUIUtils.Instantiate<WindowAnimationController>(hudTransform, "Windows/" + windowName);

        if (controller != null)
        {
            Windows[windowName] = controller;
        }
        else
        {
            Debug.LogError(string.Format("Window with name {0} can't be found ", windowName));
        }
        return controller;
    }

    /// <summary>
    /// Получение контроллера окна UnityGUI.
    /// </summary>
    /// <param name="windowName">Имя окна.</param>
    /// <param name="additionalPath">Путь к окну.</param>
    public static WindowAnimationController GetWindowFSMUnityUI(string windowName, string additionalPath = "")
    {
        if (windowName == null)
        {
            throw new ArgumentNullException("windowName");
        }

        WindowAnimationController controller;

        // A window of a scene that is gone is made again.
        if (Windows.TryGetValue(windowName, out controller) && controller != null)
        {
            return controller;
        }
     
        // additionalPath is joined with no separator, so it must end with '/'. For example,
        // "Shop/" and "Offer" give "Windows/UUI/Shop/Offer".
        var windowPath = string.Format("Windows/UUI/{0}{1}", additionalPath, windowName);

        // Instantiate throws ArgumentException when the load returns null. Both catches rethrow
        // with the window name and a likely cause.
        try
        {
            controller = UnityEngine.Object.Instantiate<WindowAnimationController>(Resources.Load<WindowAnimationController>(windowPath));
        }
        catch (ArgumentException)
        {
            throw new NullReferenceException(string.Format("Ошибка создания окна: указан неправильный путь или неверное имя префаба {0}.", windowName));
        }
        catch (NullReferenceException)
        {
            throw new NullReferenceException(string.Format("Ошибка создания окна: на префабе {0} отсутствует компонент FSM.", windowName));
        }


        // Passing false keeps the prefab's local layout under the Unity UI Windows object.
        controller.gameObject.transform.SetParent(WindowsUgui.transform, false);
        
        Windows[windowName] = controller;
        
        return controller;
    }

    /// <summary>
    /// Получение ссылки на компонент окна.
    /// </summary>
    /// <typeparam name="T">Тип окна.</typeparam>
    /// <param name="windowName">Имя окна.</param>
    public static T GetWindowReference<T>(string windowName) where T : Component
    {
        // Uses the Unity UI path with no subfolder and creates the window if it isn't cached.
        var wfsm = GetWindowFSMUnityUI(windowName, string.Empty);
        if (wfsm == null)
        {
            return null;
        }

        // Looks on the controller object first, then on the transform it returns.
        T reference = wfsm.GetComponent<T>();
        if (reference == null)
        {
            reference = wfsm.GetWindowTransform().GetComponent<T>();
        }
        return reference;
    }

    /// <summary>
    /// Возвращает компонент References с окна по имени.
    /// Если окно не создано экземпляр FSM будет создан.
    /// </summary>
    /// <param name="windowName">Имя окна.</param>
    /// <param name="refName">Имя компонента.</param>
    public static T GetWindowReference<T>(string windowName, string refName) where T : Component
    {
        // Unlike the overload above, this one goes through the NGUI path.
        WindowAnimationController windowFSM = GetWindowFSM(windowName);
        if (windowFSM != null)
        {
            References references = windowFSM.GetComponent<References>();
            if (references != null)
            {
                return references.Get<T>(refName);
            }
        }

        return null;
    }

    /// <summary>
    /// Активно ли хоть одно окно.
    /// </summary>
    public static bool IsAnyWindowActive()
    {
        // Only cached windows are checked.
        foreach (var window in Windows.Values)
        {
            if (window.isActiveWindow())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Активно ли одно конкретнок окно.
    /// </summary>
    /// <param name="windowName">Имя окна.</param>
    public static bool IsWindowActive(string windowName)
    {
        // A window that is not cached never counts as active.
        foreach (var key in Windows.Keys)
        {
            if (windowName == key)
            {
                return Windows[windowName].isActiveWindow();
            }
        }
        return false;
    }

    /// <summary>
    /// Получение контроллера активного окна.
    /// </summary>
    public static WindowAnimationController GetActiveWindow()
    {
        // If several windows are active, the one returned depends on dictionary order.
        foreach (var window in Windows.Values)
        {
            if (window.isActiveWindow())
            {
                return window;
            }
        }
        return null;
    }

    /// <summary>
    /// Only the cache entry is dropped, and the window object stays in the scene.
    /// </summary>
    public static void RemoveWindow(string m_window)
    {
        Windows.Remove(m_window);
    }

    public static void DestroyAllWindows()
    {
       
        // Clearing first makes later lookups create fresh windows. Only children of the Unity UI
        // Windows object are destroyed, so NGUI windows remain.
        Windows.Clear();
        var uugui = WindowsUgui;
        // Destroy is deferred to the end of the frame, so children can be enumerated while they
        // are destroyed.
        foreach (Transform go in uugui.transform)
        {
            UnityEngine.Object.Destroy(go.gameObject);
        }
    }
}
