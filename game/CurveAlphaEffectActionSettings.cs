/*
 * Holds the data for the alpha-curve effect: the images to fade, an optional child alpha effect
 * and the curve sampled with progress t. GetCopy builds a new instance that shares these
 * references.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CurveAlphaEffectActionSettings : BaseEffectActionSettings
{
    public AlphaChildEffect m_alphaChilds;
    public UnityEngine.UI.Image[] Items { get; set; }

    [Tooltip("Кривая изменения альфы time:0..1  alpha:0..1")]
    [FormerlySerializedAs("AlphaCurve")]
    public AnimationCurve m_alphaCurve = AnimationCurve.Linear(0, 1.0f, 1.0f, 1.0f);

    public AlphaType m_alphaType;
    public float Radius;
    public enum AlphaType
    {
        Curve,
        CurveAndRadius
    }

    /// <summary>
    /// CopyTo copies the base fields first, then the own fields are copied; the array, curve and
    /// child effect are reference types, so the copy shares them rather than duplicating them.
    /// </summary>
    public CurveAlphaEffectActionSettings GetCopy()
    {
        var c = new CurveAlphaEffectActionSettings();
        CopyTo(c);
        c.Items = Items;
        c.m_alphaChilds = m_alphaChilds;
        c.m_alphaType = m_alphaType;
        c.Radius = Radius;
        c.m_alphaCurve = m_alphaCurve;
        return c;
    }
}
