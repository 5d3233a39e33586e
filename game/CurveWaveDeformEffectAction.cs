/*
 * Pushes each item outward from a target point along a curve. OnPlay records every item's starting
 * anchored position and its unit direction away from the target. Procedure, called with progress
 * t, then offsets each item from that start. The two arrays are instance state shared by both
 * methods and indexed like settings.Items; a null item keeps zero entries and is skipped.
 */
using System;
using UnityEngine;

public class CurveWaveDeformEffectAction : BaseEffectAction<CurveWaveDeformEffectActionSettings>
{
    private Vector2[] startPositions;
    private Vector2[] startDirections;

    public override bool Check(CurveWaveDeformEffectActionSettings settings)
    {
        return settings.Target != null;
    }

    protected override void Procedure(CurveWaveDeformEffectActionSettings settings, float t)
    {
        for(int i = 0; i < settings.Items.Length; i++)
        {
            RectTransform item = settings.Items[i];
            
            if (item == null)
                continue;
            
            // The offset is direction × curve(t) × power: direction (1,0), a curve value of 0.5
            // and power 20 place the item 10 units right of its start.
            item.anchoredPosition = startPositions[i] + startDirections[i] * settings.m_moveFunction.Evaluate(t) *
                settings.m_movePower;
        }
    }
    
    protected override void OnPlay(CurveWaveDeformEffectActionSettings settings, Action onCompleted,
        Action<float> onProgress = null)
    {
        startPositions = new Vector2[settings.Items.Length];
        startDirections = new Vector2[settings.Items.Length];

        RectTransform defPoint = settings.Target;
        for(int i = 0; i < settings.Items.Length; i++)
        {
            RectTransform item = settings.Items[i];

            if (item == null)
                continue;

            startPositions[i] = item.anchoredPosition;
            startDirections[i] = (Vector2)(item.position - defPoint.position).normalized;
        }
        
        base.OnPlay(settings, onCompleted, onProgress);
    }
}
