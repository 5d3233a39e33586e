/*
 * Holds the settings for a curve-driven move of UI items toward a target: the items, the target,
 * curves and powers for the move, optional turning toward the target, and a sideways offset.
 * GetCopy builds a fresh instance, lets the base fill its own fields through CopyTo, then copies
 * this class's fields; GetInfo adds target and powers to the base text.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using System.Text;

[Serializable]
public class CurveMoveEffectActionSettings : BaseEffectActionSettings
{
    public RectTransform[] Items { get; set; }
    /// <summary>
    /// Target in world space; converted into the move root's space at play.
    /// </summary>
    public Vector3 TargetPosition { get; set; }
    public RectTransform MoveRoot { get; set; }

    [Space(15)]
    [Tooltip("Кривая движения 0-начальная 1-конечная")]
    [FormerlySerializedAs("MoveCurve")]
    public AnimationCurve m_moveCurve = AnimationCurve.Linear(0, 0, 1.0f, 1.0f);

    [Header("Turn to the Target")]
    public bool m_follow;
    [Tooltip("after limit turn to  default rotation")]
    [Range(0,1)]
    public float m_turnLimit = 1.0f;
    [Tooltip("Кривая движения 0-начальная 1-конечная")]
    public AnimationCurve m_RotationFolow = AnimationCurve.Linear(0, 0, 1.0f, 1.0f);
    [Tooltip("Time.deltaTime * factorTimeFolow * m_RotationFolow(0-1)")]
    public float factorTimeFolow = 1;
    [Tooltip("Кривая движения 0-начальная 1-конечная")]
    public AnimationCurve m_RotationDefault = AnimationCurve.Linear(0, 0, 1.0f, 1.0f);
    [Tooltip("Time.deltaTime * factorTimeFolow* m_RotationDefault(0-1)")]
    public float factorTimeDefault = 1;

    [Space(15)]
    [Tooltip("Коэффициент")]
    [FormerlySerializedAs("MovePower")]
    public float m_movePower = 1.0f;
    [Tooltip("Кривая отступа (по нормали к движению)")]
    [FormerlySerializedAs("OffsetCurve")]
    public AnimationCurve m_offsetCurve = AnimationCurve.Linear(0, 0, 1.0f, 0);
    
    [Tooltip("Коэффициент")]
    [FormerlySerializedAs("OffsetPower")]
    public float m_offsetPower = 0;
    [Tooltip("Отступ по вертикали")]
    [FormerlySerializedAs("GlobalOffset")]
    public bool m_globalOffset = false;

    /// <summary>
    /// Shallow copy; MoveRoot is not copied and stays at its
    /// default in the copy.
    /// </summary>
    internal CurveMoveEffectActionSettings GetCopy()
    {
        CurveMoveEffectActionSettings c = new CurveMoveEffectActionSettings();
        CopyTo(c);
        // Only the array reference is assigned, so the copy and the original share one Items
        // array.
        c.Items = Items;
        c.TargetPosition = TargetPosition;
        // AnimationCurve is a class, so the curves are shared too, and editing keys in one
        // instance changes the other.
        c.m_moveCurve = m_moveCurve;
        c.m_follow = m_follow;
        c.m_turnLimit = m_turnLimit;
        c.m_RotationDefault = m_RotationDefault;
        c.m_RotationFolow = m_RotationFolow;
        c.factorTimeDefault = factorTimeDefault;
        c.factorTimeFolow = factorTimeFolow;
        c.m_offsetCurve = m_offsetCurve;
        c.m_offsetPower = m_offsetPower;
        c.m_movePower = m_movePower;
        c.m_globalOffset = m_globalOffset;
        return c;
    }

    /// <summary>
    /// Appends the target and both powers to the base description.
    /// </summary>
    public override StringBuilder GetInfo()
    {
        // Appends to the builder the base returns and hands back that same builder.
        StringBuilder b = base.GetInfo();
        b.AppendFormat("move: {0}\n", TargetPosition);
        b.AppendFormat("power: {0}\n", m_movePower);
        b.AppendFormat("offset: {0}\n", m_offsetPower);
        return b;
    }

}
