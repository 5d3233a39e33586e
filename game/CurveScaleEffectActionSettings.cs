/*
 * Holds the RectTransforms to scale, the starting scales that the scale action fills at play, and
 * the flag, curve and power that set each step's scale. GetCopy leaves StartScales null, so the
 * copy gets them from its next play.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CurveScaleEffectActionSettings : BaseEffectActionSettings
{
    public RectTransform[] Items { get; set; }
    public Vector3[] StartScales { get; set; }

    [Tooltip("Относительно начальной величины")]
    [FormerlySerializedAs("FromCurrent")]
    public bool m_fromCurrent;
    [Tooltip("Кривая движения к цели (0..1, 0..1)")]
    [FormerlySerializedAs("ScaleCurve")]
    public AnimationCurve m_scaleCurve = AnimationCurve.Linear(0, 1, 1.0f, 1.0f);
    [Tooltip("Коэффициент смещения")]
    [FormerlySerializedAs("ScalePower")]
    public float m_scalePower = 1.0f;

    public CurveScaleEffectActionSettings GetCopy()
    {
        CurveScaleEffectActionSettings c = new CurveScaleEffectActionSettings();
        CopyTo(c);
        c.Items = Items;
        c.m_scaleCurve = m_scaleCurve;
        c.m_scalePower = m_scalePower;
        c.m_fromCurrent = m_fromCurrent;
        return c;
    }
}
