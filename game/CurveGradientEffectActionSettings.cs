/*
 * Holds the images to colour, the gradient that supplies the colour, and the curve that maps
 * progress t to a gradient position.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
[Serializable]
public class CurveGradientEffectActionSettings : BaseEffectActionSettings
{
    public UnityEngine.UI.Image[] Items { get; set; }

    [FormerlySerializedAs("ColorGradient")]
    [Tooltip("Градиент изменения цвета")]
    public Gradient m_colorGradient;

    [FormerlySerializedAs("TransitionCurve")]
    [Tooltip("Кривая перехода")]
    public AnimationCurve m_transitionCurve = AnimationCurve.Linear(0, 0, 1.0f, 1.0f);
}
