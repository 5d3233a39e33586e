/*
 * Resizes one RectTransform. OnPlay saves its rect, and each step lerps width and height from
 * those saved values toward the optional targets by the size curve. An axis with no target keeps
 * its current size.
 */
using UnityEngine;

public class CurveSizeEffectAction : BaseEffectAction<CurveSizeEffectActionSettings>
{
    Rect startSize;
    public override bool Check(CurveSizeEffectActionSettings settings)
    {
        return settings.Item != null;
    }

    protected override void OnPlay(CurveSizeEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        startSize = settings.Item.rect;
        base.OnPlay(settings, onCompleted, onProgress);
    }
    protected override void Procedure(CurveSizeEffectActionSettings settings, float t)
    {
        Rect newSize = settings.Item.rect;
        // Mathf.Lerp clamps the weight, so curve values outside 0..1 stop at the start or the
        // target; for example, start 100, target 200 and curve 0.25 give 125.
        float height = settings.Height != null ? Mathf.Lerp(startSize.height, settings.Height.Value, settings.m_sizeCurve.Evaluate(t)) : newSize.height;
        float width = settings.Width != null ? Mathf.Lerp(startSize.width, settings.Width.Value, settings.m_sizeCurve.Evaluate(t)) : newSize.width;

        settings.Item.sizeDelta = new Vector2(width, height);
    }
}
