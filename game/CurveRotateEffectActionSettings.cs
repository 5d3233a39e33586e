/*
 * Holds the RectTransforms to spin around Z, plus the rotation curve, power and reset flag.
 * GetCopy builds a new instance that shares the item array and the curve.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CurveRotateEffectActionSettings : BaseEffectActionSettings
{
    public RectTransform[] Items { get; set; }

    [Tooltip("Сбрасывает начальный угол вращения в 0")]
    [FormerlySerializedAs("ResetRotation")]
    public bool m_resetRotation;

    [Tooltip("Кривая движения к цели(0..1, -1..1)")]
    [FormerlySerializedAs("RotateCurve")]
    public AnimationCurve m_rotateCurve = AnimationCurve.Linear(0, 0, 1.0f, 0);

    [Tooltip("Коэффициент усиления вращения (0..N)")]
    [FormerlySerializedAs("RotatePower")]
    public float m_rotatePower = 1.0f;

    public CurveRotateEffectActionSettings GetCopy()
    {
        CurveRotateEffectActionSettings c = new CurveRotateEffectActionSettings();
        CopyTo(c);
        c.Items = Items;
        c.m_rotateCurve = m_rotateCurve;
        c.m_rotatePower = m_rotatePower;
        c.m_resetRotation = m_resetRotation;
        return c;
    }
}
