/*
 * Holds the images whose material is animated, an optional replacement material, the shader
 * property name, and the curve and multiplier that give the property's value.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class CurveMaterialPropertyEffectActionSettings : BaseEffectActionSettings
{
    public UnityEngine.UI.Image[] Items { get; set; }

    [FormerlySerializedAs("ChangeMaterial")]
    [Tooltip("Новый материал для объектов")]
    public Material m_changeMaterial = null;
    [FormerlySerializedAs("PropertyName")]
    [Tooltip("Название изменяемого свойства")]
    public string m_propertyName;
    [FormerlySerializedAs("PropertyValueCurve")]
    [Tooltip("Кривая изменения time:0..1 property:0..1")]
    public AnimationCurve m_propertyValueCurve = AnimationCurve.Linear(0, 1.0f, 1.0f, 1.0f);
    [FormerlySerializedAs("ValuePower")]
    [Tooltip("Коэффициент")]
    public float m_valuePower = 1.0f;
}
