/*
 * Blends each image from the colour it had when play began toward one target colour, using the
 * transition curve at t as the blend weight. OnPlay records the starting colours before the base
 * play starts, and Procedure reads them by the same index as Items.
 */
using System.Linq;
using UnityEngine;

public class CurveColorEffectAction : BaseEffectAction<CurveColorEffectActionSettings>
{
    protected override void OnPlay(CurveColorEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        // Capturing here makes every step lerp from the original colour rather than from the
        // already changed one.
        settings.BaseColors = settings.Items.Select(e => e.color)
                                            .ToArray();
        base.OnPlay(settings, onCompleted, onProgress);
    }

    public override bool Check(CurveColorEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }

    protected override void Procedure(CurveColorEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            UnityEngine.UI.Image image = settings.Items[i];
            // Color.Lerp clamps the weight to 0..1, so a curve value of 0 gives the base colour, 1
            // gives the target and 0.5 gives the midpoint.
            Color targetColor = Color.Lerp(settings.BaseColors[i], settings.m_targetColor, settings.m_transitionCurve.Evaluate(t));
            image.color = targetColor;
        }
    }
}
