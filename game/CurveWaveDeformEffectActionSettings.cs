/*
 * Carries the curve and strength of the wave deformation, plus the run-time Items and Target.
 * GetCopy copies the base fields, the curve and the power. The copy shares the same AnimationCurve
 * object, and its Items and Target stay unset.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CurveWaveDeformEffectActionSettings : BaseEffectActionSettings
{
    [FormerlySerializedAs("MoveFunction")]
    [Tooltip("Функция отклонения объекта от его местоположения")]
    public AnimationCurve m_moveFunction;

    [FormerlySerializedAs("MovePower")]
    [Tooltip("Величина отклонения объекта")]
    public float m_movePower = 1.0f;

    public CurveWaveDeformEffectActionSettings GetCopy()
    {
        CurveWaveDeformEffectActionSettings copy = new CurveWaveDeformEffectActionSettings();
        CopyTo(copy);

        copy.m_moveFunction = m_moveFunction;
        copy.m_movePower = m_movePower;

        return copy;
    }

    public RectTransform[] Items { get; set; }
    public RectTransform Target { get; set; }
}
