// Plain stand-in for the Unity engine (UnityEngine): colliders, rigidbody, character controller, ray casts (3D against BoxColliders, 2D against PolygonCollider2D rectangles) and trigger messages. Not Unity's code; written from how src/ calls it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = transform;
            Quaternion inverse = Quaternion.Inverse(t.rotation);
            Vector3 scale = t.lossyScale;
            Vector3 o = inverse * (origin - t.position);
            Vector3 d = inverse * direction;
            float[] s = { scale.x, scale.y, scale.z };
            float[] os = { o.x / scale.x - center.x, o.y / scale.y - center.y, o.z / scale.z - center.z };
            float[] ds = { d.x / scale.x, d.y / scale.y, d.z / scale.z };
            float[] half = { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f };
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            float side = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-12f)
                {
                    if (os[i] < -half[i] || os[i] > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - os[i]) / ds[i];
                float t2 = (half[i] - os[i]) / ds[i];
                float entrySide = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    entrySide = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                    side = entrySide;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (axis < 0 || tMin < 0f)
            {
                return false;
            }
            float[] n = { 0f, 0f, 0f };
            n[axis] = side / s[axis];
            distance = tMin;
            normal = (t.rotation * new Vector3(n[0], n[1], n[2])).normalized;
            return true;
        }
    }

    public enum CollisionFlags
    {
        None = 0,
        CollidedBelow = 4
    }

    public class CharacterController : Collider
    {
        public CollisionFlags collisionFlags { get; private set; }

        /// <summary>
        /// Only shifts the position by motion and always reports None, with no collision, sliding
        /// or grounding, unlike Unity, whose Move collides with and slides along colliders and sets
        /// flags such as CollidedBelow on touching ground.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            collisionFlags = CollisionFlags.None;
            return collisionFlags;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>
        /// Only enabled BoxColliders can be hit here, while Unity's Raycast also hits sphere,
        /// capsule, mesh and CharacterController colliders.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (GameObject go in Engine.AllGameObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    float distance;
                    Vector3 normal;
                    if (box.enabled && box.Intersect(origin, dir, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                    {
                        hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = box };
                        found = true;
                    }
                }
            }
            return found;
        }

        internal static HashSet<KeyValuePair<Collider, Collider>> Touching = new HashSet<KeyValuePair<Collider, Collider>>();

        // The physics step's trigger messages: a trigger and a moving body (a CharacterController, or an object moved by a NavMeshAgent)
        // whose shapes overlap get OnTriggerEnter in the first frame, OnTriggerStay in the later ones and OnTriggerExit when they part
        // (none when one of them is disabled, deactivated or destroyed instead).
        internal static void SendTriggers()
        {
            List<Collider> all = new List<Collider>();
            foreach (GameObject go in Engine.AllGameObjects)
                if (go.activeInHierarchy)
                    foreach (Collider c in go.GetComponents<Collider>())
                        if (c.enabled) all.Add(c);
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && (IsBody(a) || IsBody(b)) && Overlap(a, b))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? new KeyValuePair<Collider, Collider>(a, b) : new KeyValuePair<Collider, Collider>(b, a));
                }
            HashSet<KeyValuePair<Collider, Collider>> before = Touching;
            Touching = now;
            foreach (KeyValuePair<Collider, Collider> pair in now)
                Notify(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (KeyValuePair<Collider, Collider> pair in before)
                if (!now.Contains(pair) && all.Contains(pair.Key) && all.Contains(pair.Value)) Notify(pair, "OnTriggerExit");
        }

        static void Notify(KeyValuePair<Collider, Collider> pair, string message)
        {
            if (Engine.IsAlive(pair.Key)) Engine.Send(pair.Key.gameObject, message, pair.Value);
            if (Engine.IsAlive(pair.Value)) Engine.Send(pair.Value.gameObject, message, pair.Key);
        }

        static bool IsBody(Collider c)
        {
            return c.GetComponent<CharacterController>() != null || c.GetComponent<NavMeshAgent>() != null;
        }

        /// <summary>
        /// Only box against box and box against a CharacterController can overlap here, and every
        /// other pair of shapes gives false, unlike Unity, which tests all collider shapes.
        /// </summary>
        static bool Overlap(Collider a, Collider b)
        {
            BoxCollider boxA = a as BoxCollider, boxB = b as BoxCollider;
            Collider capsule = boxA == null ? a : b;
            if (boxA != null && boxB != null) return BoxesOverlap(boxA, boxB);
            if ((boxA != null || boxB != null) && capsule is CharacterController)
            {
                Vector3 at = capsule.transform.position;
                return CapsuleDistance(boxA ?? boxB, at + Vector3.down * 0.5f, at + Vector3.up * 0.5f) <= 0.5f;
            }
            return false;
        }

        // A CharacterController is Unity's default capsule (radius 0.5, height 2) around its object's position: the distance from its
        // segment to the box, found by a ternary search, the distance being convex along the segment.
        static float CapsuleDistance(BoxCollider box, Vector3 from, Vector3 to)
        {
            Vector3 center, half;
            Vector3[] axes = BoxInWorld(box, out center, out half);
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (PointDistance(Vector3.Lerp(from, to, m1), center, axes, half) <= PointDistance(Vector3.Lerp(from, to, m2), center, axes, half)) hi = m2;
                else lo = m1;
            }
            return PointDistance(Vector3.Lerp(from, to, lo), center, axes, half);
        }

        static float PointDistance(Vector3 point, Vector3 center, Vector3[] axes, Vector3 half)
        {
            Vector3 d = point - center;
            float[] h = { half.x, half.y, half.z };
            float sum = 0f;
            for (int i = 0; i < 3; i++)
            {
                float outside = Mathf.Abs(Vector3.Dot(d, axes[i])) - h[i];
                if (outside > 0f) sum += outside * outside;
            }
            return Mathf.Sqrt(sum);
        }

        // Two boxes overlap unless one of the 15 axes of the separating axis test separates them.
        static bool BoxesOverlap(BoxCollider a, BoxCollider b)
        {
            Vector3 ca, ha, cb, hb;
            Vector3[] axesA = BoxInWorld(a, out ca, out ha), axesB = BoxInWorld(b, out cb, out hb);
            List<Vector3> tests = new List<Vector3>(axesA);
            tests.AddRange(axesB);
            foreach (Vector3 u in axesA)
                foreach (Vector3 v in axesB)
                    if (Vector3.Cross(u, v).sqrMagnitude > 1e-8f) tests.Add(Vector3.Cross(u, v).normalized);
            foreach (Vector3 l in tests)
                if (Mathf.Abs(Vector3.Dot(cb - ca, l)) > Radius(l, axesA, ha) + Radius(l, axesB, hb)) return false;
            return true;
        }

        static float Radius(Vector3 axis, Vector3[] axes, Vector3 half)
        {
            return Mathf.Abs(Vector3.Dot(axis, axes[0])) * half.x + Mathf.Abs(Vector3.Dot(axis, axes[1])) * half.y + Mathf.Abs(Vector3.Dot(axis, axes[2])) * half.z;
        }

        static Vector3[] BoxInWorld(BoxCollider box, out Vector3 center, out Vector3 half)
        {
            Transform t = box.transform;
            Vector3 scale = Vector3.Scale(box.size, t.lossyScale) * 0.5f;
            center = t.TransformPoint(box.center);
            half = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
            return new Vector3[] { t.rotation * Vector3.right, t.rotation * Vector3.up, t.rotation * Vector3.forward };
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        /// <summary>
        /// Tests the world-space axis-aligned rectangle around the points, or around the
        /// RectTransform's rect when there are no points, unlike Unity, which tests the polygon's
        /// own shape.
        /// </summary>
        internal bool OverlapPoint(Vector2 point)
        {
            Vector2[] corners = points;
            RectTransform rectTransform = transform as RectTransform;
            if (corners.Length == 0 && rectTransform != null)
            {
                Rect r = rectTransform.rect;
                corners = new Vector2[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax) };
            }
            if (corners.Length == 0)
            {
                return false;
            }
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity;
            float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
            foreach (Vector2 corner in corners)
            {
                Vector3 world = transform.TransformPoint(corner);
                minX = Mathf.Min(minX, world.x);
                minY = Mathf.Min(minY, world.y);
                maxX = Mathf.Max(maxX, world.x);
                maxY = Mathf.Max(maxY, world.y);
            }
            return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Returns the first enabled polygon whose rectangle contains the origin, with the origin
        /// as the hit point, and ignores direction and distance, while Unity casts along the
        /// direction up to distance and reports where the ray meets the nearest collider.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
        {
            foreach (GameObject go in Engine.AllGameObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (PolygonCollider2D polygon in go.GetComponents<PolygonCollider2D>())
                {
                    if (polygon.enabled && polygon.OverlapPoint(origin))
                    {
                        return new RaycastHit2D { point = origin, collider = polygon };
                    }
                }
            }
            return new RaycastHit2D();
        }
    }
}
