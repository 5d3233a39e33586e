/*
 * Holds the RectTransform to resize, optional target height and width, and the size curve. A null
 * target leaves that axis unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CurveSizeEffectActionSettings : BaseEffectActionSettings
{
    public RectTransform Item { get; set; }
    public float? Height { get; set; }
    public float? Width { get; set; }
    [Tooltip("Кривая размера")]
    [FormerlySerializedAs("SizeCurve")]
    public AnimationCurve m_sizeCurve = AnimationCurve.Linear(0, 1, 1.0f, 1.0f);   
    
    internal CurveSizeEffectActionSettings GetCopy()
    {
        var c = new CurveSizeEffectActionSettings();
        CopyTo(c);
        c.Item = Item;
        c.Height = Height;
        c.Width = Width;
        c.m_sizeCurve = m_sizeCurve;
        return c;
    }
}
