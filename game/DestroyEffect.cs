/*
 * Each time this component is enabled, it waits the configured number of seconds and then destroys
 * its own GameObject.
 */
using System.Collections;
using UnityEngine;

public class DestroyEffect : MonoBehaviour
{
    [SerializeField] private float m_secondsToDestroying = 2.0f;
 
    private void OnEnable()
    {
        StartCoroutine(DestroyBytime());
    }

    private IEnumerator DestroyBytime()
    {
        yield return new WaitForSeconds(m_secondsToDestroying);
        Destroy(gameObject);
    }
}
