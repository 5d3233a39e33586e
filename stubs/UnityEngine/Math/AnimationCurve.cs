// Stand-in for the Unity engine: UnityEngine.AnimationCurve and UnityEngine.Keyframe (Hermite curve evaluation as in Unity).
using System;

namespace UnityEngine;

[Serializable]
public struct Keyframe
{
    private float m_Time;
    private float m_Value;
    private float m_InTangent;
    private float m_OutTangent;

    public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
    public Keyframe(float time, float value, float inTangent, float outTangent)
    {
        m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
    }

    public float time { get => m_Time; set => m_Time = value; }
    public float value { get => m_Value; set => m_Value = value; }
    public float inTangent { get => m_InTangent; set => m_InTangent = value; }
    public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
}

[Serializable]
public class AnimationCurve
{
    private Keyframe[] m_Keys;

    public AnimationCurve() { m_Keys = new Keyframe[0]; }
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    public Keyframe[] keys
    {
        get => (Keyframe[])m_Keys.Clone();
        set
        {
            Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
            // Stable sort by time, so Evaluate can walk the keys in order.
            Keyframe[] sorted = new Keyframe[copy.Length];
            int[] order = new int[copy.Length];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (p, q) => { int c = copy[p].time.CompareTo(copy[q].time); return c != 0 ? c : p.CompareTo(q); });
            for (int i = 0; i < order.Length; i++) sorted[i] = copy[order[i]];
            m_Keys = sorted;
        }
    }

    public int length => m_Keys.Length;
    public Keyframe this[int index] => m_Keys[index];

    public float Evaluate(float time)
    {
        int n = m_Keys.Length;
        if (n == 0) return 0f;
        // Times before the first key or after the last give that key's value, as Unity's default
        // clamp wrapping does; this stub has no preWrapMode or postWrapMode, so Unity's loop and
        // ping-pong wrapping cannot happen here.
        if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
        if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;

        int i = 0;
        while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
        Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];

        float dt = k1.time - k0.time;
        if (dt <= 0f) return k1.value;
        float m0 = k0.outTangent, m1 = k1.inTangent;
        // An infinite tangent is a stepped (constant) segment.
        if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;

        float s = (time - k0.time) / dt;
        float s2 = s * s, s3 = s2 * s;
        float h00 = 2f * s3 - 3f * s2 + 1f;
        float h10 = s3 - 2f * s2 + s;
        float h01 = -2f * s3 + 3f * s2;
        float h11 = s3 - s2;
        // Only the plain cubic Hermite form is used, so the result matches Unity for unweighted
        // keys; this stub has no tangent weights, which Unity applies to weighted keys.
        return h00 * k0.value + h10 * m0 * dt + h01 * k1.value + h11 * m1 * dt;
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
        if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
        float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
        return new AnimationCurve(
            new Keyframe(timeStart, valueStart, 0f, tangent),
            new Keyframe(timeEnd, valueEnd, tangent, 0f));
    }
}
