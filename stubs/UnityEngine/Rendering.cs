// Stand-in for UnityEngine's rendering types (Unity can't be had here): renderers, materials, textures, sprites,
// lights, cameras, particle systems, canvases and RenderSettings keep the values the game sets and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class Material : Object
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly HashSet<string> keywords = new HashSet<string>();
        internal readonly Dictionary<string, string> tags = new Dictionary<string, string>();
        internal Material() { }
        public Material(Material source)
        {
            name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset;
            renderQueue = source.renderQueue;
            floats = new Dictionary<string, float>(source.floats); keywords = new HashSet<string>(source.keywords);
            tags = new Dictionary<string, string>(source.tags);
        }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public int renderQueue { get; set; } = 2000;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInt(string name, int value) => floats[name] = value;
        public void SetOverrideTag(string tag, string value) => tags[tag] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Renderer : Component
    {
        bool instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                // The copy keeps the source's name unchanged, whereas Unity names the instance it
                // makes for a renderer with an " (Instance)" suffix.
                if (!instanced) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } }

    public class Light : Behaviour { public float intensity { get; set; } = 1f; }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static float fogEndDistance { get; set; }
        public static Material skybox { get; set; }
        internal static void Reset() { ambientLight = new Color(0.212f, 0.227f, 0.259f, 1); fogEndDistance = 300; skybox = null; }
        static RenderSettings() => Reset();
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only four of Unity's blend modes are declared here, though each has the same number it
    /// carries in Unity.
    /// </summary>
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
