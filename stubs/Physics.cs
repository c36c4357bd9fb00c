// Stand-in for the Unity engine's physics queries and data: Physics.Raycast against sphere, box and
// capsule colliders (real ray-shape math in the collider transform's pose and scale), Ray,
// RaycastHit, LayerMask (with the project's layer names), Collider, Rigidbody, Collision and
// ContactPoint. No rigid body is simulated: whoever plays the physics engine builds a Collision and
// delivers it with GameObject.SendMessage("OnCollisionEnter", collision).
using System;
using System.IO;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct LayerMask
    {
        // Unity's built-in layer names, plus the project's own, read once from
        // AppContext.BaseDirectory/ProjectSettings/Layers.txt (lines "index name").
        private static string[] names;
        private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            if (names == null)
            {
                string[] n = new string[32];
                n[0] = "Default";
                n[1] = "TransparentFX";
                n[2] = "Ignore Raycast";
                n[4] = "Water";
                n[5] = "UI";
                string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
                foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                {
                    string[] parts = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2 && int.TryParse(parts[0], out int i) && i >= 0 && i < 32)
                    {
                        n[i] = parts[1].Trim();
                    }
                }
                names = n;
            }
            return Array.IndexOf(names, layerName);
        }
    }

    public struct Ray
    {
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => m_Direction;
            set => m_Direction = value.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        /// <summary>
        /// This stub always gives the hit collider's own Transform. Unity's RaycastHit.transform
        /// gives the Transform of the attached Rigidbody when there is one, so for a collider whose
        /// Rigidbody sits on an ancestor, Unity returns the ancestor's Transform and this stub does
        /// not.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // The nearest hit among the enabled colliders of active objects on a layer in the mask;
        // triggers are skipped only with QueryTriggerInteraction.Ignore. As in Unity, a collider
        // the ray starts inside is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            foreach (Object o in Object.registry)
            {
                if (ray.direction != Vector3.zero && o is Collider c && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy
                    && (layerMask & (1 << c.gameObject.layer)) != 0
                    && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                    && c.Intersect(ray, out float t, out Vector3 n) && t <= maxDistance && (!any || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), normal = n, distance = t };
                    any = true;
                }
            }
            return any;
        }

        // Entry distance of a ray into a sphere; false when it starts inside or misses.
        internal static bool Sphere(Ray ray, Vector3 center, float radius, out float t, out Vector3 normal)
        {
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - radius * radius;
            t = -b - Mathf.Sqrt(Math.Max(b * b - c, 0));
            normal = (ray.GetPoint(t) - center).normalized;
            return c > 0 && b * b - c >= 0 && t >= 0;
        }

        // Entry distance of a ray into the capsule around segment a-b: the side (a cylinder clipped
        // to the segment) or either end sphere, whichever comes first.
        internal static bool Capsule(Ray ray, Vector3 a, Vector3 b, float radius, out float t, out Vector3 normal)
        {
            t = float.MaxValue;
            normal = default(Vector3);
            if ((ray.origin - Closest(ray.origin, a, b)).sqrMagnitude < radius * radius)
            {
                return false;
            }
            Vector3 ba = b - a, oa = ray.origin - a, d = ray.direction;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard;
            float qb = baba * Vector3.Dot(d, oa) - baoa * bard;
            float qc = baba * oa.sqrMagnitude - baoa * baoa - radius * radius * baba;
            if (qa > 1e-9f && qb * qb - qa * qc >= 0)
            {
                float side = (-qb - Mathf.Sqrt(qb * qb - qa * qc)) / qa;
                float y = baoa + side * bard;
                t = side >= 0 && y > 0 && y < baba ? side : t;
            }
            t = Sphere(ray, a, radius, out float ta, out _) ? Math.Min(t, ta) : t;
            t = Sphere(ray, b, radius, out float tb, out _) ? Math.Min(t, tb) : t;
            Vector3 p = ray.GetPoint(t);
            normal = (p - Closest(p, a, b)).normalized;
            return t != float.MaxValue;
        }

        private static Vector3 Closest(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ba = b - a;
            float l = Vector3.Dot(ba, ba);
            return l < 1e-12f ? a : a + ba * Mathf.Clamp01(Vector3.Dot(p - a, ba) / l);
        }

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }

        // The Rigidbody on this object or its nearest ancestor.
        public Rigidbody attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null && t.GetComponent<Rigidbody>() == null)
                {
                    t = t.parent;
                }
                return t != null ? t.GetComponent<Rigidbody>() : null;
            }
        }

        internal virtual bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            t = 0;
            normal = default(Vector3);
            return false;
        }
    }

    // The radius is scaled by the largest scale component.
    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale;
            return Physics.Sphere(ray, transform.TransformPoint(center), radius * Physics.MaxAbs(s.x, Physics.MaxAbs(s.y, s.z)), out t, out normal);
        }
    }

    // Exact for any pose and scale: the ray is taken into the box's local space (slab test).
    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            Transform tr = transform;
            Vector3 o = tr.InverseTransformPoint(ray.origin) - center;
            Vector3 d = tr.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            Vector3 local = Vector3.zero;
            float tMax = float.PositiveInfinity;
            t = float.NegativeInfinity;
            normal = default(Vector3);
            for (int i = 0; i < 3; i++)
            {
                float h = Math.Abs(size[i]) * 0.5f;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float near = (-Math.Sign(d[i]) * h - o[i]) / d[i];
                tMax = Math.Min(tMax, (Math.Sign(d[i]) * h - o[i]) / d[i]);
                if (near > t)
                {
                    t = near;
                    local = Vector3.zero;
                    local[i] = -Math.Sign(d[i]);
                }
            }
            normal = tr.TransformDirection(local).normalized;
            return t >= 0 && t <= tMax;
        }
    }

    // direction 0/1/2 = x/y/z; the height is scaled along that axis, the radius by the larger of the
    // other two scale components.
    public class CapsuleCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 2f;
        [field: SerializeField] public int direction { get; set; } = 1;

        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis = Vector3.zero;
            int dir = Mathf.Clamp(direction, 0, 2);
            axis[dir] = 1;
            axis = transform.TransformDirection(axis);
            float r = radius * Physics.MaxAbs(s[(dir + 1) % 3], s[(dir + 2) % 3]);
            float half = Math.Max(height * Math.Abs(s[dir]) * 0.5f - r, 0);
            Vector3 c = transform.TransformPoint(center);
            return Physics.Capsule(ray, c - axis * half, c + axis * half, r, out t, out normal);
        }
    }

    public class Rigidbody : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public Transform transform => gameObject != null ? gameObject.transform : null;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }
}
