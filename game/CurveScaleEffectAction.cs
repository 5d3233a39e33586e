/*
 * Scales each RectTransform by a curve value times a power, starting either from its scale at play
 * or from one. OnPlay records the starting scales into the settings and keeps a reference to them.
 * Procedure recomputes every scale from scratch on each step, so nothing accumulates, and Reset
 * writes the kept array back into the settings.
 */
using System.Linq;
using UnityEngine;

public class CurveScaleEffectAction : BaseEffectAction<CurveScaleEffectActionSettings>
{
    Vector3[] startScaleState;
    CurveScaleEffectActionSettings currentSettings;
    public override bool Check(CurveScaleEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }

    protected override void OnPlay(CurveScaleEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        settings.StartScales = settings.Items.Select(e => e.transform.localScale)
                                                .ToArray();
        startScaleState = settings.StartScales;
        currentSettings = settings;
        base.OnPlay(settings, onCompleted, onProgress);
    }

    protected override void Procedure(CurveScaleEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            RectTransform item = settings.Items[i];
            float newScale = settings.m_scaleCurve.Evaluate(t);
            // Example: start (2,2,2), curve 0.5 and power 1 give (1,1,1) with m_fromCurrent, and
            // (0.5,0.5,0.5) without it.
            item.transform.localScale = (settings.m_fromCurrent ? settings.StartScales[i] : Vector3.one) * newScale * settings.m_scalePower;
        }
    }

    public override void Reset()
    {
        if(startScaleState!=null)
            if(currentSettings!=null)
                currentSettings.StartScales = startScaleState;
    }
}
