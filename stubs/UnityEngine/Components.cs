// Stand-in for the Unity engine (not Unity's code): the camera, a box-collider raycast, rigid
// bodies moved by their velocity, renderers, animations, sound and the UI components.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Color backgroundColor;
        public int cullingMask = -1;
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public float depth;

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        /// <summary>A perspective camera's ray from its position through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation * new Vector3(
            (position.x / Screen.width * 2 - 1) * TanHalf * Aspect, (position.y / Screen.height * 2 - 1) * TanHalf, 1));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * TanHalf) + 1) / 2 * Screen.height, l.z);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest enabled BoxCollider of an active object in the mask; one that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            Vector3 dir = direction.normalized;
            // Only BoxColliders are tested here; Unity's raycast also hits spheres, capsules,
            // meshes and every other collider type.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled && (layerMask & 1 << b.gameObject.layer) != 0))
            {
                if (box.Intersect(origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, transform = box.transform };
                }
            }
            return found;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 scale = transform.lossyScale;
            // In the box's own frame, scaled so that the ray's parameter stays a world distance.
            Vector3 o = Transform.Divide(inverse * (origin - transform.position), scale) - center;
            Vector3 d = Transform.Divide(inverse * direction, scale);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 face = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    face = Vector3.zero;
                    face[i] = -Math.Sign(d[i]);
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0) return false;
            distance = near;
            normal = transform.rotation * face;
            return true;
        }
    }

    /// <summary>
    /// Bodies here never collide or turn: Host.Frame only adds gravity and drag to the velocity and
    /// moves them by it.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Vector3 f = transform.rotation * force;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) f /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) f *= Time.deltaTime;
            velocity += f;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
    }

    /// <summary>No clips are played: the last clip asked for counts as playing.</summary>
    public sealed class Animation : Behaviour
    {
        string clip;
        public bool Play(string animation)
        {
            clip = animation;
            return true;
        }
        public void CrossFade(string animation, float fadeLength) => clip = animation;
        public bool IsPlaying(string name) => clip == name;
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>
        /// Stays true from the first Play on, since nothing is heard or ends here; in Unity it
        /// turns false when the clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class InputField : Behaviour { public string text = ""; }
    public class Button : Behaviour { }
    public class Image : Behaviour { public Color color = Color.white; }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        /// <summary>
        /// Set even with no EventSystem object in the scene; Unity's current stays null until one
        /// is enabled.
        /// </summary>
        public static EventSystem current = new EventSystem();
        /// <summary>There is no UI pointer here.</summary>
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
