/*
 * Pushes each RectTransform away from a target point by a curve, relative to where it stood at
 * play. OnPlay stores each item's anchored position and the unit direction from the target to the
 * item. Procedure offsets each item from its stored start along that direction by curve × power,
 * and Reset returns the items to the saved positions. Null entries are skipped throughout.
 */
using UnityEngine;

public class CurveMoveLocalEffectAction : BaseEffectAction<CurveMoveLocalEffectActionSettings>
{
    Vector2[] m_startPositions;
    Vector2[] m_Directions;
    Vector2[] m_savedStartPosition;
    CurveMoveLocalEffectActionSettings currSetting;
    protected override void OnPlay(CurveMoveLocalEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        m_startPositions = new Vector2[settings.Items.Length];
        m_Directions = new Vector2[settings.Items.Length];
        m_savedStartPosition = new Vector2[settings.Items.Length];
        Vector3 targetPosition = settings.Target;
        for (int i = 0; i < settings.Items.Length; i++)
        {
            RectTransform rectTransform = settings.Items[i];
            if (rectTransform != null)
            {
                m_startPositions[i] = rectTransform.anchoredPosition;
                m_savedStartPosition[i] = rectTransform.anchoredPosition;
                // Normalising lets m_movePower alone set the distance; an item exactly on the
                // target gets a zero direction and does not move.
                m_Directions[i] = (rectTransform.position - targetPosition).normalized;
            }
        }
        currSetting = settings;
        base.OnPlay(settings, onCompleted, onProgress);
    }

    protected override void Procedure(CurveMoveLocalEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            RectTransform rectTransform = settings.Items[i];
            if (rectTransform == null)
                continue;
            // Example: direction (1,0), curve value 0.5 and power 40 give start + (20,0).
            rectTransform.anchoredPosition = m_startPositions[i] + m_Directions[i] * settings.m_moveFunction.Evaluate(t) * settings.m_movePower;
        }
    }

    public override void Reset()
    {
        if(currSetting != null)
            if(m_savedStartPosition!=null)
            {
                // The loop runs to the start array's length, which OnPlay sized to match Items, so
                // the indexes line up.
                for (int i = 0; i < m_startPositions.Length; i++)
                {
                    if (currSetting.Items[i] != null)
                        currSetting.Items[i].anchoredPosition = m_savedStartPosition[i];
                }
            }
    }
}
