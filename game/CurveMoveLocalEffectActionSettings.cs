/*
 * Holds the RectTransforms to move, the world point they move away from, and the offset curve and
 * its scale. GetCopy makes a new instance that shares the items and the curve by reference.
 */
using System;
using UnityEngine;

[Serializable]
public class CurveMoveLocalEffectActionSettings : BaseEffectActionSettings
{
    public RectTransform[] Items { get; set; }
    public Vector3 Target { get; set; }

    [Tooltip("Функция отклонения объекта от его местоположения")]
    public AnimationCurve m_moveFunction;
    [Tooltip("Величина отклонения объекта")]
    public float m_movePower = 1.0f;

    public CurveMoveLocalEffectActionSettings GetCopy()
    {
        CurveMoveLocalEffectActionSettings c = new CurveMoveLocalEffectActionSettings();
        CopyTo(c);
        c.Items = Items;
        c.Target = Target;
        c.m_moveFunction = m_moveFunction;
        c.m_movePower = m_movePower;
        return c;
    }
}
