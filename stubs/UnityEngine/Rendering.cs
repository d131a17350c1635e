// Stand-in for the Unity engine: renderers, materials, lights, particles and render/quality settings as plain holders.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                _ids[name] = id = _ids.Count + 1;
            }
            return id;
        }

        public static Shader Find(string name) => new Shader { name = name };
    }

    public enum MaterialGlobalIlluminationFlags
    {
        None = 0,
        RealtimeEmissive = 1,
        BakedEmissive = 2,
        EmissiveIsBlack = 4
    }

    // Values by property id; a new material has the standard shader's _Color (white) and _EmissionColor (black).
    public class Material : Object
    {
        private Dictionary<int, object> _values = new Dictionary<int, object>();
        private HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "";
            SetColor("_Color", Color.white);
            SetColor("_EmissionColor", Color.black);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            globalIlluminationFlags = source.globalIlluminationFlags;
            _values = new Dictionary<int, object>(source._values);
            _keywords = new HashSet<string>(source._keywords);
        }

        public Shader shader { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public bool HasColor(int id) => _values.TryGetValue(id, out var v) && v is Color;
        public void SetColor(int id, Color value) => _values[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => _values.TryGetValue(id, out var v) && v is Color c ? c : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetFloat(string name, float value) => _values[Shader.PropertyToID(name)] = value;
        public float GetFloat(string name) => _values.TryGetValue(Shader.PropertyToID(name), out var v) && v is float f ? f : 0;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);

        internal override void OnCloned()
        {
            base.OnCloned();
            _values = new Dictionary<int, object>(_values);
            _keywords = new HashSet<string>(_keywords);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private bool _instanced;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set
            {
                _materials = (Material[])value.Clone();
                _instanced = false;
            }
        }

        // As the engine: reading materials gives this renderer its own copies.
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    _materials = System.Array.ConvertAll(_materials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    _instanced = true;
                }
                return (Material[])_materials.Clone();
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set => sharedMaterial = value;
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            _instanced = false;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10;
    }

    // Plays from when it is enabled (play on awake) until stopped; Play and Stop take the child systems along.
    public class ParticleSystem : Behaviour
    {
        private bool _playing;

        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => _playing;

        private void OnEnable() => _playing = playOnAwake;
        private void OnDisable() => _playing = false;

        public void Play()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps._playing = ps.isActiveAndEnabled;
            }
        }

        public void Stop()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps._playing = false;
            }
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Color ambientLight { get; set; }

        internal static void Reset()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f);
            fogDensity = 0.01f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f);
        }
    }

    public static class QualitySettings
    {
        private static int _level;

        public static string[] names => new[] { "High", "Medium" };
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => _level = Mathf.Clamp(index, 0, names.Length - 1);

        internal static void Reset()
        {
            _level = 0;
            vSyncCount = 0;
        }
    }

    // Only its name is used (a `using static`).
    public sealed class GraphicsBuffer
    {
        private GraphicsBuffer() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
