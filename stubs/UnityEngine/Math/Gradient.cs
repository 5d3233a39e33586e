// Stand-in for the Unity engine: UnityEngine.Gradient, GradientColorKey, GradientAlphaKey, GradientMode (colour gradient evaluation as in Unity).
using System;

namespace UnityEngine;

public enum GradientMode
{
    Blend = 0,
    Fixed = 1,
}

[Serializable]
public struct GradientColorKey
{
    public Color color;
    public float time;

    public GradientColorKey(Color col, float time) { color = col; this.time = time; }
}

[Serializable]
public struct GradientAlphaKey
{
    public float alpha;
    public float time;

    public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
}

[Serializable]
public class Gradient
{
    private GradientColorKey[] m_ColorKeys;
    private GradientAlphaKey[] m_AlphaKeys;

    public Gradient()
    {
        m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
    }

    public GradientMode mode { get; set; } = GradientMode.Blend;

    /// <summary>
    /// No member of this stub changes the keys set in the constructor, so every gradient evaluates
    /// to opaque white, unlike Unity, where colorKeys, alphaKeys and SetKeys replace them.
    /// </summary>
    public Color Evaluate(float time)
    {
        Color c = EvaluateColor(time);
        c.a = EvaluateAlpha(time);
        return c;
    }

    private Color EvaluateColor(float time)
    {
        GradientColorKey[] k = m_ColorKeys;
        if (k.Length == 0) return Color.white;
        if (time <= k[0].time) return k[0].color;
        for (int i = 1; i < k.Length; i++)
        {
            if (time <= k[i].time)
            {
                if (mode == GradientMode.Fixed) return k[i].color;
                float span = k[i].time - k[i - 1].time;
                float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
                return Color.LerpUnclamped(k[i - 1].color, k[i].color, t);
            }
        }
        return k[k.Length - 1].color;
    }

    private float EvaluateAlpha(float time)
    {
        GradientAlphaKey[] k = m_AlphaKeys;
        if (k.Length == 0) return 1f;
        if (time <= k[0].time) return k[0].alpha;
        for (int i = 1; i < k.Length; i++)
        {
            if (time <= k[i].time)
            {
                if (mode == GradientMode.Fixed) return k[i].alpha;
                float span = k[i].time - k[i - 1].time;
                float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
                return k[i - 1].alpha + (k[i].alpha - k[i - 1].alpha) * t;
            }
        }
        return k[k.Length - 1].alpha;
    }
}
