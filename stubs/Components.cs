// Stand-in for UnityEngine's scene components and assets: Camera, Light, renderers, meshes,
// materials, ParticleSystem, audio (timing only, no sound device), the AudioMixer, sphere
// colliders with Physics.Raycast, TextAsset and Texture2D. There is no renderer.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float aspect = 16f / 9f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera") return camera;
                }
                return null;
            }
        }

        public void ResetAspect() { aspect = (float)Screen.width / Screen.height; }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.PI / 180) / Mathf.Cos(fieldOfView * 0.5f * Mathf.PI / 180);
            float x = (position.x / Screen.width * 2 - 1) * tan * aspect;
            float y = (position.y / Screen.height * 2 - 1) * tan;
            // This ray starts at the camera's position, while Unity's starts on the near clip
            // plane. Its direction points at the view-space point (x, y, 1) for the screen
            // position.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Mesh : Object { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool instanced;

        // Reading mesh gives this filter its own copy, named "<name> Instance" as Unity names it.
        public Mesh mesh
        {
            get
            {
                if (!instanced && m_Mesh != null)
                {
                    m_Mesh = new Mesh { name = m_Mesh.name + " Instance" };
                    instanced = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                instanced = false;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Unity's Material has no empty constructor and is made from a shader or another material.
        /// An empty one here holds no properties, so GetColor gives white and GetFloat gives 0
        /// until they are set.
        /// </summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color value) ? value : Color.white; }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float value) ? value : 0; }

        public override string ToString() { return name + " " + color; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;

        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                instanced = false;
            }
        }

        // Reading material gives this renderer its own copy, which it then keeps using.
        public Material material
        {
            get
            {
                if (!instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    instanced = true;
                }
                return m_Material;
            }
            set { sharedMaterial = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] bool m_Emitting = true;

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.m_Emitting; }
                set { system.m_Emitting = value; }
            }
        }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    // Plays on the simulated clock: a clip plays for its length after Play, or until Stop.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        double startTime = -1;

        public bool isPlaying { get { return startTime >= 0 && clip != null && Time.timeExact < startTime + clip.length; } }

        public void Play() { startTime = Time.timeExact; }

        public void Stop() { startTime = -1; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        // A ray that starts inside a sphere hits it where it leaves.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider>())
            {
                if (!sphere.enabled) continue;
                Vector3 scale = sphere.transform.lossyScale;
                float radius = sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                Vector3 offset = ray.origin - sphere.transform.TransformPoint(sphere.center);
                float b = Vector3.Dot(offset, ray.direction);
                float c = offset.sqrMagnitude - radius * radius;
                float discriminant = b * b - c;
                if (discriminant < 0) continue;
                float root = Mathf.Sqrt(discriminant);
                // Taking the far root when the near one lies behind the origin is what lets a ray
                // that starts inside a sphere hit it; Unity's Raycast does not detect a collider
                // its origin is inside. Only sphere colliders are tested here, with no layer mask
                // or distance limit.
                float distance = -b - root >= 0 ? -b - root : -b + root;
                if (distance < 0 || (hit && distance >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { collider = sphere, distance = distance };
            }
            return hit;
        }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D();
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume, CustomProvided }

    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is returned, while Unity's mixer returns false for a
            // parameter that is not exposed. GetFloat here finds only names that were set before.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }

        public override string ToString()
        {
            string text = name;
            foreach (KeyValuePair<string, float> pair in parameters) text += " " + pair.Key + "=" + pair.Value.ToString("0.##", CultureInfo.InvariantCulture);
            return text;
        }
    }
}
