/*
 * Paints every image with the colour found by sampling the gradient at the transition curve's
 * value for t, so all images share one colour per step. Check requires a non-empty image list.
 */
using UnityEngine;

public class CurveGradientEffectAction : BaseEffectAction<CurveGradientEffectActionSettings>
{
    public override bool Check(CurveGradientEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }

    protected override void Procedure(CurveGradientEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            UnityEngine.UI.Image image = settings.Items[i];
            Color targetColor = settings.m_colorGradient.Evaluate(settings.m_transitionCurve.Evaluate(t));
            image.color = targetColor;
        }
    }
}
