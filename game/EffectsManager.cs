/*
 * Loads effect prefabs from Resources, choosing the "lo/" or "hi/" folder by device class, and
 * caches each loaded prefab by name. Callers receive a new copy that has been initialized against
 * this manager. The RectTransform fields are the parent layers that effects attach their visuals
 * to.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsManager : MonoBehaviour
{
    [Tooltip("Корень для эффектов перемещений")]
    public RectTransform m_effectsMoveRoot;
    [Tooltip("Корень для эффектов \"поверх всего\"")]
    public RectTransform m_effectsTopRoot;
    [Tooltip("Корень для эффектов поверх стола")]
    public RectTransform m_effectsFieldRoot;
    [Tooltip("Корень для эффектов поверх ниже забора")]
    public RectTransform m_sandEffect;

    /// <summary>
    /// Prefab cache keyed by prefab name or, when none is given, by the type name; it stores the
    /// loaded originals, never the copies handed out.
    /// </summary>
    private Dictionary<string, BaseEffect> _effects = new Dictionary<string, BaseEffect>();

    public T GetEffect<T>(string prefabName = null) where T : BaseEffect
    {
        string name = string.IsNullOrEmpty(prefabName) ? typeof(T).Name : prefabName;

        T effect = null;

        if (_effects.ContainsKey(name))
        {
            effect = _effects[name] as T;
        }
        else
        {
            string adapterDirectoryName = Adapters.DeviceAdapter.IsLowDevice() ? "lo/" : "hi/";
            effect = Resources.Load<T>("Effects/" + adapterDirectoryName + name);
            if (effect == null)
            {
                Debug.LogError(string.Format("EffectsManager.cs: can't find '{0}' effect", name));
            }
            // A failed load is cached too, so the error is logged only once per name.
            _effects.Add(name, effect);
        }

        T instance = Instantiate<T>(effect);

        instance.Initialize(this);

        return instance;
    }

    public T GetEffectNew<T>() where T : BaseEffect
    {
        T instance = ScriptableObject.CreateInstance<T>();

        instance.Initialize(this);

        return instance;
    }
}
