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

        /// <summary>
        /// Any name gives a new Shader carrying that name in this stub, and each call gives a
        /// different object, unlike Unity, which returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public enum MaterialGlobalIlluminationFlags
    {
        EmissiveIsBlack = 4
    }

    // Colours by property id; a new material has the standard shader's _Color (white) and _EmissionColor
    // (black). Nothing is drawn, so a keyword changes nothing.
    public class Material : Object
    {
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();

        public Material(Shader shader)
        {
            name = shader.name;
            SetColor(Shader.PropertyToID("_Color"), Color.white);
            SetColor(Shader.PropertyToID("_EmissionColor"), Color.black);
        }

        public Material(Material source)
        {
            name = source.name;
            globalIlluminationFlags = source.globalIlluminationFlags;
            _colors = new Dictionary<int, Color>(source._colors);
        }

        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        public bool HasColor(int id) => _colors.ContainsKey(id);
        public void SetColor(int id, Color value) => _colors[id] = value;
        public Color GetColor(int id) => _colors.TryGetValue(id, out var c) ? c : default;
        public void EnableKeyword(string keyword) { }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These getters hand back the stored arrays themselves, so writing into them changes the
        /// mesh; Unity's vertices and colors32 return copies that must be assigned back to take
        /// effect.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
    }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private bool _instanced;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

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
        }

        public Material material
        {
            set
            {
                _materials = new[] { value };
                _instanced = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }

    // No particles are drawn, so playing changes nothing.
    public class ParticleSystem : Behaviour
    {
        public void Play() { }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }

        internal static void Reset()
        {
            fogColor = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public static class QualitySettings
    {
        private static int _level;

        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() => _level;

        // Two levels: 0 and 1.
        public static void SetQualityLevel(int index) => _level = Mathf.Clamp(index, 0, 1);

        internal static void Reset()
        {
            _level = 0;
            vSyncCount = 0;
        }
    }

    // Only its name is used (a `using static`).
    public static class GraphicsBuffer
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
