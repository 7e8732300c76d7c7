// Stands in for Unity's 2D physics queries: Physics2D.Raycast/OverlapBox against the scene's BoxCollider2Ds and
// tile map tiles (tk2dTileMap.IsSolidAt), plus Collider2D, BoxCollider2D, RaycastHit2D and LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
    }

    /// <summary>A plain collider; tile maps report their tiles through one of these.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        const float Step = 1f;

        /// <summary>Walks the ray in steps of one unit from the origin (a ray starting inside a collider hits it at
        /// distance 0, as with Unity's queriesStartInColliders), then narrows the first hit down by halving.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<BoxCollider2D> boxes = Boxes(layerMask);
            List<tk2dTileMap> maps = Maps(layerMask);
            Vector2 dir = direction.normalized;
            float prev = 0f;
            for (float t = 0f; ; t = Mathf.Min(t + Step, distance))
            {
                Collider2D hit = HitAt(origin + dir * t, boxes, maps);
                if (hit != null)
                {
                    for (int i = 0; i < 12 && t > 0f; i++)
                    {
                        float mid = (prev + t) / 2f;
                        Collider2D h = HitAt(origin + dir * mid, boxes, maps);
                        if (h != null) { t = mid; hit = h; } else prev = mid;
                    }
                    return new RaycastHit2D { collider = hit, point = origin + dir * t, distance = t };
                }
                if (t >= distance) return default;
                prev = t;
            }
        }

        /// <summary>The first collider overlapping the axis-aligned box (angle is ignored): boxes first, then tiles.</summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 half = size / 2f;
            foreach (BoxCollider2D b in Boxes(layerMask))
            {
                Vector2 c = Center(b);
                if (Mathf.Abs(c.x - point.x) < half.x + b.size.x / 2f && Mathf.Abs(c.y - point.y) < half.y + b.size.y / 2f) return b;
            }
            foreach (tk2dTileMap map in Maps(layerMask))
                for (float x = point.x - half.x; ; x = Mathf.Min(x + 8f, point.x + half.x - 0.001f))
                {
                    for (float y = point.y - half.y; ; y = Mathf.Min(y + 8f, point.y + half.y - 0.001f))
                    {
                        if (map.IsSolidAt(new Vector3(x, y))) return map.tileCollider;
                        if (y >= point.y + half.y - 0.001f) break;
                    }
                    if (x >= point.x + half.x - 0.001f) break;
                }
            return null;
        }

        /// <summary>Not in Unity: the collider that the mouse messages go to, the box under the pointer on any layer but
        /// Ignore Raycast (2), the nearest to the camera (lowest z) first.</summary>
        internal static BoxCollider2D UnderPointer()
        {
            if (Input.pointer is not Vector2 p) return null;
            BoxCollider2D best = null;
            foreach (BoxCollider2D b in Boxes(~(1 << 2)))
                if (Contains(b, p) && (best == null || b.transform.position.z < best.transform.position.z)) best = b;
            return best;
        }

        static bool InMask(Component c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        static Vector2 Center(BoxCollider2D b) => (Vector2)b.transform.position + b.offset;

        static List<BoxCollider2D> Boxes(int mask)
        {
            var list = new List<BoxCollider2D>();
            foreach (BoxCollider2D b in Object.FindObjectsOfType<BoxCollider2D>())
                if (b.enabled && b.gameObject.activeInHierarchy && InMask(b, mask)) list.Add(b);
            return list;
        }

        static List<tk2dTileMap> Maps(int mask)
        {
            var list = new List<tk2dTileMap>();
            foreach (tk2dTileMap m in Object.FindObjectsOfType<tk2dTileMap>())
                if (m.gameObject.activeInHierarchy && InMask(m, mask)) list.Add(m);
            return list;
        }

        static bool Contains(BoxCollider2D b, Vector2 p)
        {
            Vector2 c = Center(b);
            return Mathf.Abs(p.x - c.x) <= b.size.x / 2f && Mathf.Abs(p.y - c.y) <= b.size.y / 2f;
        }

        static Collider2D HitAt(Vector2 p, List<BoxCollider2D> boxes, List<tk2dTileMap> maps)
        {
            foreach (BoxCollider2D b in boxes)
                if (Contains(b, p)) return b;
            // A tile is a closed square, as a box is: a point on its face (a ray's full reach) touches it.
            foreach (tk2dTileMap m in maps)
                for (int i = 0; i < 4; i++)
                    if (m.IsSolidAt(p - new Vector2(i % 2, i / 2) * 0.001f)) return m.tileCollider;
            return null;
        }
    }
}
