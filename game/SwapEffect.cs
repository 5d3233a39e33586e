/*
 * Animates swapping grid elements: two elements trading places, the same trade played there and
 * back, or one element moving to a free spot. Configuration picks the mode and stores the elements
 * and their world midpoint, and OnPlay dispatches on the mode and keeps the finish callback. Each
 * moving element gets its own copy of the move settings. A shared flag counts the completions of
 * two parallel moves so that the next step runs only after both.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class SwapEffect : BaseEffect
{
    [Header("Замах")]
    [Tooltip("Настройки замаха элемента перед движением")]
    public CurveMoveLocalEffectActionSettings m_startMoveSettings;

    [Header("Swap")]
    [Tooltip("Настройки двжиения элементов")]
    public CurveMoveEffectActionSettings m_moveSettings;
    [Tooltip("Настройка изменения размера элемента пролетающего сверху")]
    public CurveScaleEffectActionSettings m_topScaleSettings;
    [Tooltip("Настройка изменения размера элемента пролетающего снизу")]
    public CurveScaleEffectActionSettings m_bottomScaleSettings;

    [Header("Остановка")]
    [Tooltip("Настройки движения по инерции после свапа")]
    public CurveMoveLocalEffectActionSettings m_endMoveSettings;

    //swap properties
    private RectTransform m_topObject;
    private RectTransform m_bottomObject;
    private Vector3 m_Center;
    private SwapType m_swapType;
    private Action m_effectFinished;

    /// <summary>
    /// Counts completions of the two parallel moves: the first completion sets it, the second acts
    /// and clears or finishes.
    /// </summary>
    private bool m_swapComplete;

    private Vector2 m_toPosition;

    //------------------------------------------------------------------------
    public SwapEffect Configuration(RectTransform topObject, RectTransform bottomObject, SwapType swapType)
    {
        m_topObject = topObject;
        m_bottomObject = bottomObject;
        // World-space midpoint, used as the target of the wind-up move.
        m_Center = (m_topObject.position + m_bottomObject.position) / 2f;
        m_swapType = swapType;

        return this;
    }

    //------------------------------------------------------------------------
    public SwapEffect Configuration(RectTransform topObject, Vector3 toPosition)
    {
        m_topObject = topObject;
        m_toPosition = toPosition;
        m_Center = (m_topObject.position + toPosition) / 2f;
        // Selects the one-element mode; only this overload sets it.
        m_swapType = SwapType.OneWayEmptyElement;

        return this;
    }

    //------------------------------------------------------------------------
    protected override void OnPlay(Action effectFinished)
    {
        m_effectFinished = effectFinished;

        // A swap type not listed here starts no animation.
        switch (m_swapType)
        {
            case SwapType.OneWay:
                OneSwap();
                break;
            case SwapType.OneWayEmptyElement:
                OneWayOneElementSwap();
                break;
            case SwapType.InOut:
                TwoSwap();
                break;
        }
    }

    //------------------------------------------------------------------------
    protected void OneSwap()
    {
        m_startMoveSettings.Items = new RectTransform[] { m_topObject, m_bottomObject };
        m_startMoveSettings.Target = m_Center;
        m_swapComplete = false;
        Swap(m_topObject, m_bottomObject, EndSwap);
    }

    //------------------------------------------------------------------------
    protected void TwoSwap()
    {
        // Plays the wind-up move first, then a swap whose two completions are counted through
        // m_swapComplete; the second completion resets the flag and swaps again. Positions are
        // read when each Swap starts, so the second pass uses the places the elements reached in
        // the first.
        m_startMoveSettings.Items = new RectTransform[] { m_topObject, m_bottomObject };
        m_startMoveSettings.Target = m_Center;
        m_swapComplete = false;

        GetAction<CurveMoveLocalEffectAction>().Play(m_startMoveSettings, () =>
        {
            Swap(m_topObject, m_bottomObject, () =>
            {
                if (!m_swapComplete)
                {
                    m_swapComplete = true;

                    return;
                }

                m_swapComplete = false;

                Swap(m_topObject, m_bottomObject, EndSwap);
            });
        });
    }

    //------------------------------------------------------------------------
    protected void OneWayOneElementSwap()
    {
        m_startMoveSettings.Items = new RectTransform[] { m_topObject };
        m_startMoveSettings.Target = m_Center;
        // Only the top element moves, so there is no second completion to wait for.
        Swap(m_topObject, m_toPosition, EndSwap);
    }

    //------------------------------------------------------------------------
    protected void Swap(RectTransform topObject, Vector3 toPosition, Action onEnded)
    {
        // The effect is finished directly when this single move completes.
        var m_moveSettingsCopy = m_moveSettings.GetCopy();
        m_moveSettingsCopy.TargetPosition = toPosition;
        m_moveSettingsCopy.Items = topObject.SingleItemAsEnumerable().ToArray();

        GetAction<CurveMoveEffectAction>().Play(m_moveSettingsCopy, () =>
        {
            m_effectFinished();
        });


        // The last sibling draws above the others in the UI, so the moving element passes over its
        // neighbours.
        topObject.SetAsLastSibling();

        m_topScaleSettings.Items = topObject.SingleItemAsEnumerable().ToArray();

        GetAction<CurveScaleEffectAction>().Play(m_topScaleSettings);
    }

    //------------------------------------------------------------------------
    protected void Swap(RectTransform topObject, RectTransform bottomObject, Action onEnded)
    {
        var m_moveSettingsCopy = m_moveSettings.GetCopy();
        m_moveSettingsCopy.TargetPosition = bottomObject.position;
        m_moveSettingsCopy.Items = topObject.SingleItemAsEnumerable().ToArray();

        var m_moveSettingsCopy2 = m_moveSettings.GetCopy();
        m_moveSettingsCopy2.TargetPosition = topObject.position;
        m_moveSettingsCopy2.Items = bottomObject.SingleItemAsEnumerable().ToArray();

        // Both moves share onEnded, so it runs twice; the handlers passed here act only on the
        // second call.
        GetAction<CurveMoveEffectAction>().Play(m_moveSettingsCopy, onEnded);
        GetAction<CurveMoveEffectAction>().Play(m_moveSettingsCopy2, onEnded);

        // Top is made last after bottom so it draws above the bottom element while they cross.
        bottomObject.SetAsLastSibling();
        topObject.SetAsLastSibling();

        m_topScaleSettings.Items = topObject.SingleItemAsEnumerable().ToArray();
        m_bottomScaleSettings.Items = bottomObject.SingleItemAsEnumerable().ToArray();

        GetAction<CurveScaleEffectAction>().Play(m_topScaleSettings);
        GetAction<CurveScaleEffectAction>().Play(m_bottomScaleSettings);
    }

    //------------------------------------------------------------------------
    protected void EndSwap()
    {
        // The first call only records that one move ended; the second call finishes the effect.
        if (!m_swapComplete)
        {
            m_swapComplete = true;

            return;
        }

        m_effectFinished();
    }
}
