/*
 * Flies UI items from their current spot toward a target position. OnPlay reparents each item
 * under a move root (the settings' MoveRoot, or otherwise the manager's root). It records the old
 * parent and computes start and end points relative to that root through CenterPositionRelativeTo.
 * It also stores the travel vector and a side vector perpendicular to it. Procedure places each
 * item along the travel vector by the move curve, adds a sideways offset by the offset curve, and,
 * when following is on, turns the item. OnStop restores the parents, and Reset restores the
 * anchored positions saved at play.
 */
using UnityEngine;

public class CurveMoveEffectAction : BaseEffectAction<CurveMoveEffectActionSettings>
{
    /// <summary>
    /// Holds the parents the items had before OnPlay moved them under the move root; OnStop
    /// restores them by index.
    /// </summary>
    Transform[] m_Parents;
    Vector2[] m_startPositions;
    Vector2[] m_endPositions;
    Vector2[] m_directions;
    Vector2[] m_rightDirections;
    Vector3[] m_savedStartPositions;
    CurveMoveEffectActionSettings currSetting;
    /// <summary>
    /// This value is shared across items and steps; the branch from 0.98 on does not reassign it,
    /// so the last target rotation carries over.
    /// </summary>
    Quaternion newRotation;
    public override bool Check(CurveMoveEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }

    protected override void OnPlay(CurveMoveEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        var from = settings.MoveRoot;
        if (from == null)
            from = m_Manager.m_effectsMoveRoot;

        m_Parents = new Transform[settings.Items.Length];
        m_startPositions = new Vector2[settings.Items.Length];
        m_directions = new Vector2[settings.Items.Length];
        m_rightDirections = new Vector2[settings.Items.Length];
        m_endPositions = new Vector2[settings.Items.Length];
        m_savedStartPositions = new Vector3[settings.Items.Length];
        
        for (int i = 0; i < settings.Items.Length; i++)
        {
            m_Parents[i] = settings.Items[i].parent;
            // Reparenting first makes the start position and the saved anchored position below
            // relative to the move root.
            settings.Items[i].SetParent(from);
            m_startPositions[i] = settings.Items[i].position.CenterPositionRelativeTo(from);
            m_savedStartPositions[i] = settings.Items[i].anchoredPosition;
            
            m_endPositions[i] = settings.TargetPosition.CenterPositionRelativeTo(from);
            m_directions[i] = m_endPositions[i] - m_startPositions[i];
            // Crossing the travel vector with -forward gives its perpendicular in the XY plane;
            // for example, travel (1,0) yields (0,1).
            m_rightDirections[i] = Vector3.Cross(m_directions[i], -Vector3.forward).normalized;
        }
        currSetting = settings;
        base.OnPlay(settings, onCompleted, onProgress);
    }

    protected override void Procedure(CurveMoveEffectActionSettings settings, float t)
    {

        for (int i = 0; i < settings.Items.Length; i++)
        {
            // Position is start plus travel × curve × power, so a curve value of 0.5 with power 1
            // puts the item halfway.
            Vector2 movePosition = m_startPositions[i] + m_directions[i] * settings.m_moveCurve.Evaluate(t) * settings.m_movePower;
            // With m_globalOffset every item is pushed straight up; otherwise the push is sideways
            // to the item's own path.
            Vector2 offsetVector = (settings.m_globalOffset ? Vector2.up : m_rightDirections[i]) * settings.m_offsetCurve.Evaluate(t) * settings.m_offsetPower;

            settings.Items[i].anchoredPosition = movePosition + offsetVector;
            float m_factorTime = 0;

            if (!settings.m_follow)
                continue;

            Vector3 newDirr = settings.Items[i].transform.position - settings.TargetPosition;
            // Up to m_turnLimit the item turns toward a rotation built from the item-minus-target
            // direction. From 0.98 on it moves quickly, with factor 20, toward the last rotation.
            // In between it eases back to identity.
            if (t <= settings.m_turnLimit)
            {
                newRotation = Quaternion.LookRotation(newDirr, Vector3.forward);
                m_factorTime = settings.m_RotationFolow.Evaluate(t) * settings.factorTimeFolow;
            } 
            else if (t >= 0.98)
            {
                m_factorTime = 20;
            }
            else
            {
                newRotation = Quaternion.identity;
                m_factorTime = settings.m_RotationDefault.Evaluate(t) * settings.factorTimeDefault;
            }

            // Zeroing x and y keeps only the quaternion's Z-axis part, so the turn stays in the UI
            // plane.
            newRotation.x = 0.0f;
            newRotation.y = 0.0f;
            // Slerp by deltaTime × factor eases toward the goal each frame instead of setting it
            // outright; for example, factor 20 at 0.016 s covers about a third of the remaining
            // turn.
            settings.Items[i].transform.rotation = Quaternion.Slerp(settings.Items[i].transform.rotation, newRotation, Time.deltaTime * m_factorTime);
        }
    }

    protected override void OnStop()
    {
        base.OnStop();
        
        for (int i = 0; i < Settings.Items.Length; i++)
        {
            Settings.Items[i].SetParent(m_Parents[i]);
        }
    }

    /// <summary>
    /// Only positions are restored here; parents are restored in OnStop.
    /// </summary>
    public override void Reset()
    {
        if(currSetting != null)
            if(m_savedStartPositions!=null)
            {
                for (int i = 0; i < m_savedStartPositions.Length; i++)
                {
                    currSetting.Items[i].anchoredPosition = m_savedStartPositions[i];
                }
            }
    }
}
