/*
 * Each frame, copies the parent's z rotation and/or average x/y scale into this particle system's
 * start rotation and start size, so newly emitted particles match the parent. Awake caches the
 * original constant start size as the base that scaling multiplies. Both options require the
 * system to have a parent transform.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
class ParticleTransformDuplicate
    : MonoBehaviour
{
    private ParticleSystem m_particleSystem;
    private ParticleSystem.MainModule m_particleMain;
    private float m_startSize;
    public bool m_Rotate;
    public bool m_Scale;

    protected void Awake()
    {
        m_particleSystem = this.GetComponent<ParticleSystem>();
        m_particleMain = m_particleSystem.main;
        m_startSize = m_particleMain.startSize.constant;
    }

    protected void Update()
    {
        Transform parentTransform = m_particleSystem.transform.parent;

        if (this.m_Rotate)
        {
            ParticleSystem.MinMaxCurve rotate = m_particleMain.startRotation;
            // The Euler angle is in degrees and is converted to radians for startRotation. The
            // sign is negated.
            rotate.constant = -Mathf.Deg2Rad * parentTransform.rotation.eulerAngles.z;
            m_particleMain.startRotation = rotate;
        }

        if (this.m_Scale)
        {
            ParticleSystem.MinMaxCurve scale = m_particleMain.startSize;
            // Example: with a base size of 1 and a parent scale of (2, 4), the start size is 1 *
            // (2 + 4) / 2 = 3. Using the cached base keeps the scale from compounding each frame.
            scale.constant = m_startSize * (parentTransform.localScale.x + parentTransform.localScale.y) / 2;
            m_particleMain.startSize = scale;
        }
    }
}
