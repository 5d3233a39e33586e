using UnityEngine;

// Positions of UI rects for the match-3 effects: a rect's centre in world space, and points
// carried between world space and the local space of an effects root.
public static class RectTransformExtensions
{
    public static Vector3 CenterPosition(this RectTransform rect)
    {
        return rect.TransformPoint(rect.rect.center);
    }

    public static Vector2 CenterPositionRelativeTo(this RectTransform rect, RectTransform root)
    {
        return root.InverseTransformPoint(rect.CenterPosition());
    }

    // A world position seen from root.
    public static Vector2 CenterPositionRelativeTo(this Vector3 worldPosition, RectTransform root)
    {
        return root.InverseTransformPoint(worldPosition);
    }

    // A position local to root, back in world space.
    public static Vector3 WorldPositionRelativeTo(this Vector2 localPosition, RectTransform root)
    {
        return root.TransformPoint(localPosition);
    }

    public static Vector2 ScaleBy(this Vector2 value, Vector2 scale)
    {
        return Vector2.Scale(value, scale);
    }
}

namespace GameServices
{
    public static class VectorExtensions
    {
        public static float DistanceTo(this Vector2 from, Vector2 to)
        {
            return Vector2.Distance(from, to);
        }
    }
}
