/*
 * Carries no data or behavior; the attribute type itself is the marker.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
