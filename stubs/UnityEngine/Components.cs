// Stand-in for the Unity engine: cameras, canvases, renderers, animators, audio, particles and physics as plain members that keep what is set.
// No rendering and no physics simulation: raycasts hit nothing; 2D triggers are told when colliders begin or end to overlap (Engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera".
        public static Camera main
            => Engine.s_objects.Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public RenderTexture targetTexture { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // Nothing is drawn.
        public void Render() { }

        // Pixels per world unit at distance d in front of the camera.
        private float Scale(float d)
            => orthographic ? pixelHeight / (2f * orthographicSize) : pixelHeight / (2f * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * Math.Max(d, 1e-5f));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float s = Scale(local.z);
            return new Vector3(pixelWidth / 2f + local.x * s, pixelHeight / 2f + local.y * s, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float s = Scale(position.z);
            var local = new Vector3((position.x - pixelWidth / 2f) / s, (position.y - pixelHeight / 2f) / s, position.z);
            return transform.rotation * local + transform.position;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
    }

    public static class RectTransformUtility
    {
        // With no camera (an overlay canvas) world and screen coordinates are the same.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = rect.InverseTransformPoint(world);
            // Always true here; Unity returns false when the screen point's ray misses the
            // rectangle's plane.
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity counts a renderer visible only when some camera sees it; here it only has to be
        /// enabled with its object active in the hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material material { get; set; } = new Material();
        /// <summary>
        /// Here material and sharedMaterial are one object; in Unity reading material gives the
        /// renderer its own copy, so a change to it reaches no other renderer.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_sprite;
        public Sprite sprite
        {
            get => m_sprite;
            set { m_sprite = value; if (value != null) size = value.rect.size; }
        }
        public Vector2 size { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => m_parameters[name] = value;
        public bool GetBool(string name) => m_parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetTrigger(string name) => m_parameters[name] = true;
        public void Rebind() => m_parameters.Clear();
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) { }
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Clear() { }

        // Nothing is simulated: a system is alive only between Play and Stop.
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    // 2D physics works on the ground plane the scripts move units on (x, z): a collider covers a box there around its object.
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal virtual Vector2 BoxSize => Vector2.zero;

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            Vector2 size = (BoxSize + other.BoxSize) / 2;
            return Math.Abs(a.x - b.x) < size.x && Math.Abs(a.z - b.z) < size.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 BoxSize => size;
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Transform transform => collider?.transform;
        public GameObject gameObject => collider?.gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider?.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => Array.Empty<RaycastHit>();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => Array.Empty<RaycastHit>();
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => default;
    }
}
