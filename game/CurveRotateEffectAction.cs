using UnityEngine;

public class CurveRotateEffectAction : BaseEffectAction<CurveRotateEffectActionSettings>
{
    public override bool Check(CurveRotateEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }
    
    protected override void Procedure(CurveRotateEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            // A curve value of 1 is one full turn; with power 2, 0.25 gives 180 degrees.
            float newAngle = settings.m_rotateCurve.Evaluate(t) * 360;
            // The angle is absolute, so the item's starting rotation and X/Y tilt are overwritten.
            settings.Items[i].localEulerAngles = new Vector3(0, 0, newAngle * settings.m_rotatePower);
        }
    }
}
