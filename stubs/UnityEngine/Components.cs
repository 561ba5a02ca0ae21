// Stand-in for Unity's rendering, audio and camera components (state holders, nothing drawn or heard) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader here, created on first lookup and reused after that; Unity
        /// returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { if (!known.TryGetValue(name, out var s) || !s) known[name] = s = new Shader { name = name }; return s; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets); scales = new Dictionary<string, Vector2>(source.scales);
        }
        internal override Object CloneAsset() => new Material(this);
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        /// <summary>
        /// This is true only for properties that were set on this material or copied from its
        /// source, whereas Unity answers from the properties its shader declares, whether set or
        /// not.
        /// </summary>
        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) => colors[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
    }

    public class Renderer : Component
    {
        bool on = true;
        Material[] shared = { new Material((Shader)null) { name = "Default-Material" } };
        [NonSerialized] bool instanced;
        public bool enabled { get => on; set => on = value; }
        /// <summary>
        /// Unity counts a renderer as visible when some camera sees it; here it is true whenever
        /// the renderer is enabled and its object is active, with no camera check.
        /// </summary>
        public bool isVisible => on && go.activeInHierarchy;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>The mesh's own bounds in local space (a unit cube unless the host sets it).</summary>
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        /// <summary>
        /// This is built from localBounds rather than from a mesh: each local edge is transformed
        /// and the absolute parts are summed, so a unit cube turned 45° about y gives a width and
        /// depth of about 1.414.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var t = transform; var e = localBounds.size;
                Vector3 ax = t.TransformVector(new Vector3(e.x, 0, 0)), ay = t.TransformVector(new Vector3(0, e.y, 0)), az = t.TransformVector(new Vector3(0, 0, e.z));
                return new Bounds(t.TransformPoint(localBounds.center), new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z)));
            }
        }
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = value ?? new Material[0]; instanced = false; } }
        /// <summary>Like Unity, the first access gives this renderer its own copies of its materials.</summary>
        public Material material { get { Own(); return shared.Length > 0 ? shared[0] : null; } set { shared = new[] { value }; instanced = true; } }
        public Material[] materials { get { Own(); return (Material[])shared.Clone(); } set { shared = value ?? new Material[0]; instanced = true; } }
        void Own()
        {
            if (instanced) return;
            instanced = true;
            shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
    }
    public class MeshRenderer : Renderer { public bool castShadows { get; set; } = true; }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    /// <summary>Plays nothing; isPlaying is true for the clip's length (at its pitch) after Play/PlayOneShot, on the simulated clock.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float dopplerLevel { get; set; } = 1;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        [NonSerialized] bool playing;
        [NonSerialized] double playEnd, shotEnd;
        public bool isPlaying => isActiveAndEnabled && ((playing && (loop || Time.rt < playEnd)) || Time.rt < shotEnd);
        double Length(AudioClip c) => c.length / Math.Max(Math.Abs(pitch), 0.01f);
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            playEnd = Time.rt + Length(clip);
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null && isActiveAndEnabled) shotEnd = Math.Max(shotEnd, Time.rt + Length(clip)); }
        public void Stop() { playing = false; shotEnd = 0; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        /// <summary>
        /// Here this is read-only and always the whole screen's width over height, while Unity's
        /// aspect can be assigned and follows the camera's viewport rect.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public static Camera main => allCameras.FirstOrDefault(c => c.go.tag == "MainCamera");
        public static Camera[] allCameras => Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Camera>()).Where(c => c.enabled).ToArray();
        float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z);
            return new Vector3((l.x / (h * aspect) + 1) / 2, (l.y / h + 1) / 2, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        public Ray ScreenPointToRay(Vector3 s)
        {
            var near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
    }

    public sealed class Projector : Behaviour
    {
        public float aspectRatio { get; set; } = 1;
        public float orthographicSize { get; set; } = 10;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 30;
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100;
        public Material material { get; set; }
    }

    /// <summary>
    /// The class is empty here, so Unity's Canvas settings, such as render mode and sorting order,
    /// do not exist.
    /// </summary>
    public sealed class Canvas : Behaviour { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public abstract class PropertyAttribute : Attribute { }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
}
