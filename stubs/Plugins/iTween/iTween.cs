// Stand-in for the iTween plug-in: MoveTo, ScaleTo, PunchScale and Stop, stepped frame by frame on the engine
// stand-in's loop by a component on the target (as iTween does), with the ease the game names (easeOutExpo, the
// default, or linear).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind { Move, Scale, PunchScale }

    Kind m_kind;
    Vector3 m_from, m_to;
    float m_time, m_elapsed;
    bool m_local, m_linear;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        // An odd trailing argument is silently dropped here, while iTween itself logs an error and
        // returns null when the count is odd.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    static float Time(Hashtable args) { return args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f; }

    static iTween Launch(GameObject target, Kind kind, Vector3 from, Vector3 to, float time, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.m_kind = kind;
        tween.m_from = from;
        tween.m_to = to;
        tween.m_time = time;
        tween.m_local = args != null && args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        // Any ease type other than linear gets easeOutExpo here, whereas iTween honours its full
        // set of ease types; keys such as delay and oncomplete are ignored.
        tween.m_linear = args != null && "linear".Equals(args["easetype"] as string);
        return tween;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        bool local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        Vector3 from = local ? target.transform.localPosition : target.transform.position;
        Launch(target, Kind.Move, from, (Vector3)args["position"], Time(args), args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, target.transform.localScale, scale, time, null);
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        Vector3 scale = target.transform.localScale;
        Launch(target, Kind.PunchScale, scale, (Vector3)args["amount"], Time(args), args);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>()) tween.Finish(false);
    }

    void Update()
    {
        m_elapsed += UnityEngine.Time.deltaTime;
        float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
        Apply(t);
        if (t >= 1f) Finish(true);
    }

    void Apply(float t)
    {
        float eased = m_linear ? t : (t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t));
        switch (m_kind)
        {
            case Kind.Move:
                Vector3 p = Vector3.LerpUnclamped(m_from, m_to, eased);
                if (m_local) transform.localPosition = p; else transform.position = p;
                break;
            case Kind.Scale:
                transform.localScale = Vector3.LerpUnclamped(m_from, m_to, eased);
                break;
            case Kind.PunchScale:
                // A shake that dies away: the amount swings back and forth and fades to nothing.
                float swing = t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 6f) * (1f - t);
                transform.localScale = m_from + m_to * swing;
                break;
        }
    }

    void Finish(bool completed)
    {
        if (m_kind == Kind.PunchScale) transform.localScale = m_from;
        enabled = false;
        Destroy(this);
    }
}
