// Stand-in for the Unity engine: 2D colliders; they keep their shape and report world bounds (no physics runs).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual Bounds LocalBounds { get { return new Bounds(new Vector3(offset.x, offset.y, 0f), Vector3.zero); } }

        /// <summary>
        /// This stub works the box out from the transform on each read. Unity's Collider2D.bounds
        /// comes from the physics shape, and that shape follows transform changes only when physics
        /// syncs transforms.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 mn = local.min, mx = local.max;
                var b = new Bounds(transform.TransformPoint(new Vector3(mn.x, mn.y, 0f)), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(new Vector3(mx.x, mn.y, 0f)));
                b.Encapsulate(transform.TransformPoint(new Vector3(mn.x, mx.y, 0f)));
                b.Encapsulate(transform.TransformPoint(new Vector3(mx.x, mx.y, 0f)));
                return b;
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Bounds LocalBounds { get { return new Bounds(new Vector3(offset.x, offset.y, 0f), new Vector3(size.x, size.y, 0f)); } }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Bounds LocalBounds
        {
            get
            {
                if (points == null || points.Length == 0) return base.LocalBounds;
                var b = new Bounds(points[0] + offset, Vector3.zero);
                foreach (Vector2 p in points) b.Encapsulate(p + offset);
                return b;
            }
        }
    }
}
