/*
 * Fades a set of UI images by reading an alpha curve at progress t. Check allows play only when
 * there is at least one image, and Procedure rewrites each image's alpha while keeping its RGB.
 */
using UnityEngine;

public class CurveAlphaEffectAction : BaseEffectAction<CurveAlphaEffectActionSettings>
{
    public CurveAlphaEffectAction()
    {
    }

    public override bool Check(CurveAlphaEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }

    protected override void Procedure(CurveAlphaEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            UnityEngine.UI.Image image = settings.Items[i];
            float newAlfa = settings.m_alphaCurve.Evaluate(t);
            Color color = image.color;
            // Clamping keeps an overshooting curve value, say 1.3, inside the valid alpha range
            // 0..1.
            color.a = Mathf.Clamp(newAlfa, 0, 1);
            if(settings.m_alphaChilds != null)
                settings.m_alphaChilds.SetAlpha(color.a);
            if (image != null)
                image.color = color;
        }
    }
}
