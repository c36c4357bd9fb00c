// Stand-in for the Unity engine's rendering side, as data and view geometry only (nothing is
// drawn): Camera (Camera.main, WorldToViewportPoint), Renderer.isVisible, SkinnedMeshRenderer,
// Mesh, Material, Sprite and Color. Unlike Unity, Material and Sprite have a public parameterless
// constructor (no Shader or texture exists here).
using System.Globalization;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Vertical field of view in degrees.
        [field: SerializeField]
        public float fieldOfView { get; set; } = 60f;

        [field: SerializeField]
        public float aspect { get; set; } = 16f / 9f;

        // The first enabled Camera on an active object (Unity also asks for the MainCamera tag).
        public static Camera main
        {
            get
            {
                foreach (Object o in registry)
                {
                    if (o is Camera c && c.Sees())
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // x, y in 0..1 inside the view, z the distance along the camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + p.x / (2 * halfWidth), 0.5f + p.y / (2 * halfHeight), p.z);
        }

        internal bool Sees() => !destroyed && enabled && gameObject != null && gameObject.activeInHierarchy;

        internal bool InView(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return v.z > 0 && v.x > 0 && v.x < 1 && v.y > 0 && v.y < 1;
        }
    }

    public class Renderer : Component
    {
        [field: SerializeField]
        public bool enabled { get; set; } = true;

        [SerializeField]
        private Material[] m_Materials = new Material[0];

        // A copy of the array, as in Unity.
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // Enabled, on an active object, and its position inside some enabled camera's view.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                foreach (Object o in registry)
                {
                    if (o is Camera c && c.Sees() && c.InView(transform.position))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField]
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Mesh()
        {
        }
    }

    public class Material : Object
    {
        public Material()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Sprite()
        {
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
}
