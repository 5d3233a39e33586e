/*
 * Animates a set of arrow RectTransforms. Each item moves by a fixed offset along a given
 * direction, while the images under all items fade and the items scale, all through curve-driven
 * actions started together. OnPlay reads the items and direction that Configuration stores, so
 * Configuration has to run first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ArrowEffect : BaseEffect
{
    [FormerlySerializedAs("_moveSettings")]
    public CurveMoveLocalEffectActionSettings m_moveSettings;
    public CurveAlphaEffectActionSettings m_alphaSettings;
    public CurveScaleEffectActionSettings m_scaleSettings;
    private RectTransform[] m_Items;
    private Vector3 m_Direction;

    #region INTERFACE_METHODS

    protected override void OnPlay(Action effectFinished)
    {
        foreach (RectTransform i in m_Items)
        {
            // Each item needs its own settings copy because Items and Target differ per item, and
            // the shared template is left untouched.
            CurveMoveLocalEffectActionSettings settings = m_moveSettings.GetCopy();

            settings.Items = i.SingleItemAsEnumerable().ToArray();
            settings.Target = i.position + m_Direction;

            GetAction<CurveMoveLocalEffectAction>().Play(settings);
        }

        m_alphaSettings.Items = m_Items.SelectMany(i => i.GetComponentsInChildren<Image>()).ToArray();

        GetAction<CurveAlphaEffectAction>().Play(m_alphaSettings);

        m_scaleSettings.Items = m_Items;

        GetAction<CurveScaleEffectAction>().Play(m_scaleSettings);
    }

    public ArrowEffect Configuration(Vector3 direction, params RectTransform[] items)
    {
        m_Items = items;
        m_Direction = direction;

        return this;
    }

    #endregion
}
