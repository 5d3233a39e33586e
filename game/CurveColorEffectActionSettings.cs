/*
 * Holds the images to recolour, their starting colours (filled in by the colour action at play),
 * the target colour and the transition curve.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CurveColorEffectActionSettings : BaseEffectActionSettings
{
    public UnityEngine.UI.Image[] Items { get; set; }
    public Color[] BaseColors { get; set; }

    [FormerlySerializedAs("TargetColor")]
    [Tooltip("Итоговый цвет")]
    public Color m_targetColor;
    [FormerlySerializedAs("TransitionCurve")]
    [Tooltip("График перехода. 0 - basic color, 1 - target color")]
    public AnimationCurve m_transitionCurve = AnimationCurve.Linear(0, 0, 1.0f, 1.0f);
}
