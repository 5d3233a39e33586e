/*
 * Spawns one copy of a prefab under a parent on Awake and can remove it again later. IsInit guards
 * both calls, so repeated creates or destroys do nothing.
 */
using UnityEngine;

public class EffectPlacer : MonoBehaviour
{
    public bool IsInit { get; private set; }

    [SerializeField] private GameObject m_effect = null;
    [SerializeField] private GameObject m_parent = null;
    private GameObject m_effectGameObject = null;

    public void CreateEffects()
    {
        if (IsInit)
        {
            return;
        }

        m_effectGameObject = Instantiate(m_effect, m_parent.transform);
        IsInit = true;
    }

    public void DestroyEffect()
    {
        if (!IsInit)
        {
            return;
        }
        Destroy(m_effectGameObject);
        // Clearing the flag lets the next CreateEffects call spawn a fresh copy.
        IsInit = false;
    }

    private void Awake()
    {
        CreateEffects();
    }
}
