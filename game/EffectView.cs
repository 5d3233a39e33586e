using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled effect that fires OnEffectComplete after m_secondsToAction and goes back to the pool
/// m_secondsToDestroying seconds after the start.
/// </summary>
public class EffectView : MonoBehaviour
{
    public Action OnEffectComplete;

    [SerializeField] private float m_secondsToDestroying = 0;

    [Header("After how many seconds to launch a new task")]
    [Tooltip("if value 0 does not work")]
    [SerializeField] float m_secondsToAction = 0;

    void OnEnable()
    {
        // With no action delay the callback fires when the lifetime ends. This rewrites the
        // serialized fields, so a second OnEnable on a pooled instance sees the changed values.
        if (m_secondsToAction == 0)
        {
            m_secondsToAction = m_secondsToDestroying;
            m_secondsToDestroying = 0;
        }
        else
        {
            // Turns the total lifetime into the time remaining after the action; for example 2 and
            // 0.5 give 1.5 more seconds.
            m_secondsToDestroying = m_secondsToDestroying - m_secondsToAction;
        }
        StartCoroutine(DestroyBytime());
    }

    private IEnumerator DestroyBytime()
    {
        yield return new WaitForSeconds(m_secondsToAction);
        ActionComplete();

        yield return new WaitForSeconds(m_secondsToDestroying);
        PrefabPoolManager.Instance.RemoveInstance(gameObject);
    }

    /// <summary>
    /// The callback is cleared after one call so it fires at most once.
    /// </summary>
    void ActionComplete()
    {
        if (OnEffectComplete != null)
        {
            OnEffectComplete();
            OnEffectComplete = null;
        }
    }

    /// <summary>
    /// Returns the object to the pool first, then fires any pending callback.
    /// </summary>
    public void ForceStop()
    {
        StopAllCoroutines();
        PrefabPoolManager.Instance.RemoveInstance(gameObject);
        ActionComplete();
    }
}
