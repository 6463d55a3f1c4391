// Plain stand-in for the Unity engine (UnityEngine): colliders, rigidbody, character controller and ray casts (3D against BoxColliders, 2D against PolygonCollider2D rectangles). Not Unity's code; written from how src/ calls it.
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
    }

    public class Collider2D : Behaviour
    {
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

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
