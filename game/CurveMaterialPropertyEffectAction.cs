/*
 * Animates one float shader property on a set of UI images. OnPlay can put an instantiated copy of
 * the configured material on every image and remember the old materials. Procedure writes the
 * curve value times the power into the named property on each step, and when t equals exactly 1.0
 * it calls Reset to put the saved materials back.
 */
using UnityEngine;

public class CurveMaterialPropertyEffectAction : BaseEffectAction<CurveMaterialPropertyEffectActionSettings>
{
    /// <summary>
    /// Holds the materials the images had before OnPlay, indexed like Items. It is filled only when
    /// a replacement material is configured.
    /// </summary>
    Material[] savedMaterials;
    CurveMaterialPropertyEffectActionSettings currSetting;
    public override bool Check(CurveMaterialPropertyEffectActionSettings settings)
    {
        return settings.Items.Length > 0;
    }

    protected override void OnPlay(CurveMaterialPropertyEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        // Instantiating makes a copy, so setting the property does not change the shared asset;
        // all items of this play share that one copy.
        Material mat = settings.m_changeMaterial ? Material.Instantiate(settings.m_changeMaterial) : null;
        if (mat)
        {
            savedMaterials = new Material[settings.Items.Length];
            currSetting = settings;
            for (int i = 0; i < settings.Items.Length; i++)
            {
                savedMaterials[i] = settings.Items[i].material;
                settings.Items[i].material = mat;
            }
        }
        base.OnPlay(settings, onCompleted, onProgress);
    }

    protected override void Procedure(CurveMaterialPropertyEffectActionSettings settings, float t)
    {
        for (int i = 0; i < settings.Items.Length; i++)
        {
            UnityEngine.UI.Image image = settings.Items[i];
            // Example: a curve value of 0.5 with power 2 writes 1.0 into the property.
            image.material.SetFloat(settings.m_propertyName, settings.m_propertyValueCurve.Evaluate(t) * settings.m_valuePower);
        }
        // Restoration is tied to t being exactly 1.0.
        if(t==1.0f)
        {
            Reset();
        }
    }

    public override void Reset()
    {
        // Until OnPlay has saved materials and a setting, Reset has no effect.
        if (savedMaterials != null)
            if (currSetting != null)
            {
                for (int i = 0; i < savedMaterials.Length; i++)
                {
                    currSetting.Items[i].material = savedMaterials[i];
                }
            }
    }
}
