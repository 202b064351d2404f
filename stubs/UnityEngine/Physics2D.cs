// Stand-in for the Unity engine (not the engine): 2D colliders as axis-aligned boxes, and the one overlap query the game makes.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>The shape's box in local units, before the offset.</summary>
        internal virtual Rect LocalRect => new Rect(0f, 0f, 0f, 0f);

        /// <summary>The local box moved by the offset, scaled by the world scale and centred on the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Rect r = LocalRect;
                Vector3 s = transform.lossyScale, p = transform.position;
                float cx = r.x + r.width * 0.5f + offset.x, cy = r.y + r.height * 0.5f + offset.y;
                return new Bounds(new Vector3(p.x + cx * s.x, p.y + cy * s.y, p.z),
                    new Vector3(System.Math.Abs(r.width * s.x), System.Math.Abs(r.height * s.y), 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Rect LocalRect => new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y);
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } =
            { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Rect LocalRect
        {
            get
            {
                if (points == null || points.Length == 0) return base.LocalRect;
                float x0 = points[0].x, y0 = points[0].y, x1 = x0, y1 = y0;
                foreach (var p in points)
                {
                    x0 = System.Math.Min(x0, p.x); x1 = System.Math.Max(x1, p.x);
                    y0 = System.Math.Min(y0, p.y); y1 = System.Math.Max(y1, p.y);
                }
                return new Rect(x0, y0, x1 - x0, y1 - y0);
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>Every enabled collider on an active object whose box touches the circle.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var hits = new List<Collider2D>();
            foreach (var col in Object.FindObjectsOfType<Collider2D>())
            {
                if (!col.enabled || !col.gameObject.activeInHierarchy) continue;
                Bounds b = col.bounds;
                Vector3 min = b.min, max = b.max;
                float dx = point.x - System.Math.Clamp(point.x, min.x, max.x);
                float dy = point.y - System.Math.Clamp(point.y, min.y, max.y);
                if (dx * dx + dy * dy <= radius * radius) hits.Add(col);
            }
            return hits.ToArray();
        }
    }
}
