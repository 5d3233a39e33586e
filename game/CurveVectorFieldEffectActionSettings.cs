/*
 * Holds the tuning for vector-field particle gathering, pairing each curve with a float
 * multiplier. The default curves ramp linearly from 0 to 1, except the radius curve, which stays
 * at 1. The caller fills the last three members at run time, here CreateSuperChip. Because they
 * are auto-properties rather than fields, Unity does not serialize them.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CurveVectorFieldEffectActionSettings : BaseEffectActionSettings
{
    [Space]
    [Tooltip("Кривая скорости при удалении частицы от центра")]
    [FormerlySerializedAs("ForceCurve")]
    public AnimationCurve ForceCurve = AnimationCurve.Linear(0, 0, 1, 1);

    [Tooltip("Кривая скорости при удалении частицы от центра")]
    [FormerlySerializedAs("ForvePower")]
    public float ForvePower = 1f;

    [Space]
    [Tooltip("Кривая скорости при удалении частицы от центра")]
    [FormerlySerializedAs("ForceCurveByDistance")]
    public AnimationCurve ForceCurveByDistance = AnimationCurve.Linear(0, 0, 1, 1);

    [Tooltip("Кривая скорости при удалении частицы от центра")]
    [FormerlySerializedAs("ForceByDistancePower")]
    public float ForceByDistancePower = 1f;

    [Space]
    [Tooltip("Кривая изменения радиуса во времени")]
    [FormerlySerializedAs("RadiusCurve")]
    public AnimationCurve RadiusCurve = AnimationCurve.Linear(0, 1, 1, 1);

    [Tooltip("Коэффициент изменения радиуса во времени")]
    [FormerlySerializedAs("RadiusPower")]
    public float RadiusPower = 1;
	
    public ParticleSystem[] ParticleSystems { get; set; }
    public Vector3 VectorFieldCenter { get; set; }
    public VectorFieldComponent VectorField { get; set; }
}
