/*
 * Runs one timed effect instance. When enabled, it waits, fires OnEffectComplete once, then waits
 * again and returns the object to PrefabPoolManager. ForceStop cancels both waits: it returns the
 * object first and then fires the callback if it has not fired yet.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EffectView : MonoBehaviour
{
    public Action OnEffectComplete;

    [SerializeField] private float m_secondsToDestroying = 0;

    [Header("After how many seconds to launch a new task")]
    [Tooltip("if value 0 does not work")]
    [SerializeField] float m_secondsToAction = 0;

    void OnEnable()
    {
        // With no action delay the callback fires when the lifetime ends. The serialized fields
        // stay as set, so a pooled instance gets the same times on each OnEnable.
        float secondsToAction = m_secondsToAction;
        float secondsToDestroying = m_secondsToDestroying;
        if (secondsToAction == 0)
        {
            secondsToAction = secondsToDestroying;
            secondsToDestroying = 0;
        }
        else
        {
            // With both delays set, the destroying time is counted from enable, so the second wait
            // is only what remains. For example, action 1 and destroy 3 give waits of 1 and 2.
            secondsToDestroying = secondsToDestroying - secondsToAction;
        }
        StartCoroutine(DestroyBytime(secondsToAction, secondsToDestroying));
    }

    private IEnumerator DestroyBytime(float secondsToAction, float secondsToDestroying)
    {
        yield return new WaitForSeconds(secondsToAction);
        ActionComplete();

        yield return new WaitForSeconds(secondsToDestroying);
        PrefabPoolManager.Instance.RemoveInstance(gameObject);
    }

    void ActionComplete()
    {
        if (OnEffectComplete != null)
        {
            OnEffectComplete();
            // Clearing the callback after calling it keeps it from firing twice. A ForceStop after
            // the action delay therefore finds it null and skips it.
            OnEffectComplete = null;
        }
    }

    public void ForceStop()
    {
        StopAllCoroutines();
        PrefabPoolManager.Instance.RemoveInstance(gameObject);
        ActionComplete();
    }
}
