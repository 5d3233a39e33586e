using UnityEngine;

/// <summary>
/// Вращение.
/// </summary>
public class RotationComp : MonoBehaviour
{
    /// <summary>
    /// Ось
    /// </summary>
    public Vector3 Axis = new Vector3(0, 0, 1);
    /// <summary>
    /// Скорость вращения.
    /// </summary>
    public float Power = 1f;

    /// <summary>
    /// Пересчёт каждый кадр.
    /// </summary>
    private void Update()
    {
        // AngleAxis takes degrees, so Power is degrees per second. Power 90 gives a quarter turn
        // per second about the local Axis.
        this.transform.rotation *= Quaternion.AngleAxis(Time.deltaTime * Power, Axis);
    }
}
