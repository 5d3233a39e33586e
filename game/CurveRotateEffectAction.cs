using System.Linq;
using UnityEngine;

public class CurveRotateEffectAction : BaseEffectAction<CurveRotateEffectActionSettings>
{
    Vector3[] startAngles;
    public override bool Check(CurveRotateEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }

    protected override void OnPlay(CurveRotateEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        // The items' angles are captured at play; with m_resetRotation on the turn starts from 0.
        startAngles = settings.Items.Select(e => settings.m_resetRotation ? Vector3.zero : e.localEulerAngles).ToArray();
        base.OnPlay(settings, onCompleted, onProgress);
    }
    
    protected override void Procedure(CurveRotateEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            // A curve value of 1 is one full turn; with power 2, 0.25 gives 180 degrees.
            float newAngle = settings.m_rotateCurve.Evaluate(t) * 360;
            // The turn is added to the starting rotation, which keeps its X/Y tilt.
            settings.Items[i].localEulerAngles = startAngles[i] + new Vector3(0, 0, newAngle * settings.m_rotatePower);
        }
    }
}
