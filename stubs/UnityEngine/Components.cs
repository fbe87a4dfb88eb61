// Stand-in for the engine's built-in components and assets that the plug-in reads or writes.
// They hold their values; nothing is rendered. The only simulation is the Rigidbody's: each physics
// step integrates its velocity into its position, with gravity down to the ground plane, unless it
// is kinematic.
using System.Linq;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Sprite : Object { }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine
{
    /// <summary>Velocity that each physics step integrates into the position, with gravity down
    /// to the ground plane, unless the body is kinematic.</summary>
    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>
        /// The velocity changes at once here, even on a kinematic body, whereas Unity applies a
        /// force in the next physics step and ignores it on a kinematic body.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            linearVelocity += mode switch
            {
                ForceMode.VelocityChange => force,
                ForceMode.Impulse => force / mass,
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                _ => force * Time.fixedDeltaTime / mass
            };

        internal void Step(float dt)
        {
            if (isKinematic || !gameObject.Running) return;
            var v = linearVelocity;
            var p = transform.position;
            // Damping, angular velocity and constraints play no part in this step, whereas Unity's
            // physics applies damping, rotation and constraints.
            if (useGravity && p.y > Physics.GroundHeight) v.y += Physics.gravity.y * dt;
            p += v * dt;
            if (p.y < Physics.GroundHeight)
            {
                p.y = Physics.GroundHeight;
                if (v.y < 0f) v.y = 0f;
            }
            transform.position = p;
            linearVelocity = v;
        }
    }
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = System.Array.Empty<Material>();
    }
    public class SkinnedMeshRenderer : Renderer { }
    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    /// <summary>Shaders by name; the engine holds one of every name asked for.</summary>
    public class Shader : Object
    {
        private static readonly System.Collections.Generic.Dictionary<string, Shader> s_shaders = new();

        /// <summary>
        /// A name that no shader has still gives a new shader here; Unity gives null.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_shaders.TryGetValue(name, out var shader)) s_shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }
    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        /// <summary>Nothing is heard.</summary>
        public void Play() { }
    }
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
    public class Camera : Behaviour { }
    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
    }
    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezeAll = 126 }
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct LayerMask
    {
        private static readonly System.Collections.Generic.List<string> s_layers = new() { "Default" };

        /// <summary>Layers are numbered in the order they are first named.</summary>
        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var name in layerNames)
            {
                // An unknown name gets the next free layer here, whereas Unity leaves names of
                // undefined layers out of the mask.
                if (!s_layers.Contains(name)) s_layers.Add(name);
                mask |= 1 << s_layers.IndexOf(name);
            }
            return mask;
        }
    }
    /// <summary>No physics engine: the ground is a plane at height 0, the only thing rays hit.</summary>
    public static class Physics
    {
        public const float GroundHeight = 0f;
        public static Vector3 gravity { get; set; } = new(0f, -9.81f, 0f);

        /// <summary>A ray hits the ground plane when it points at it within the distance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // layerMask is ignored, unlike Unity, which tests only colliders on the layers in the
            // mask.
            hitInfo = default;
            var dir = direction.normalized;
            if (dir.y >= -1e-6f || origin.y < GroundHeight) return false;
            var distance = (origin.y - GroundHeight) / -dir.y;
            if (distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = origin + dir * distance, normal = Vector3.up, distance = distance, collider = Ground };
            return true;
        }

        /// <summary>The ground plane's collider, on an object of its own.</summary>
        private static Collider Ground => s_ground ??= new GameObject("Ground").AddComponent<Collider>();
        private static Collider s_ground;

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(origin - Vector3.up * radius, direction, out hitInfo, maxDistance, layerMask);
    }
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>Player preferences, kept for the session.</summary>
    public static class PlayerPrefs
    {
        private static readonly System.Collections.Generic.Dictionary<string, float> s_floats = new();
        public static bool HasKey(string key) => s_floats.ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0f) => s_floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => s_floats[key] = value;
        /// <summary>
        /// Writes nothing to disk, unlike Unity, so the values are gone when the process ends.
        /// </summary>
        public static void Save() { }
    }
}

namespace UnityEngine.Events
{
    /// <summary>Listeners called in the order they were added.</summary>
    public class UnityEvent
    {
        private readonly System.Collections.Generic.List<UnityAction> m_listeners = new();
        public void AddListener(UnityAction call) => m_listeners.Add(call);
        public void Invoke() => m_listeners.ToArray().ToList().ForEach(l => l());
    }

    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick { get; } = new();
    }
    public class ContentSizeFitter : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
