// Stand-in for Unity's rendering: renderers (sprite, mesh, line, trail, particle, sprite mask),
// sorting layers, Material/Shader, Sprite, Texture/Texture2D/RenderTexture, TextMesh and the
// immediate drawing APIs (Graphics, GL, Gizmos, GUI, ScreenCapture). Everything holds the state the
// code sets; nothing is drawn. renderer.material gives the renderer its own copy of the shared
// material on first use, like Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name it does not know; this stub makes a new
            // shader for any name, keeps it and hands back the same instance on later calls.
            if (!s_Shaders.TryGetValue(name, out var shader)) s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, object> m_Props = new Dictionary<string, object>();
        internal Renderer Owner;

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Props = new Dictionary<string, object>(source.Props);
        }

        private Dictionary<string, object> Props => m_Props ?? (m_Props = new Dictionary<string, object>());

        public Shader shader { get; set; }
        /// <summary>
        /// Always 1 here, whatever the shader, where Unity reports the number of passes in the
        /// material's shader.
        /// </summary>
        public int passCount => 1;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return Props.TryGetValue("_MainTex", out var t) ? (Texture)t : null; }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return Props.TryGetValue("_MainTex_Scale", out var s) ? (Vector2)s : Vector2.one; }
            set { Props["_MainTex_Scale"] = value; }
        }

        public void SetColor(string name, Color value) => Props[name] = value;

        /// <summary>An unset colour reads as white, the usual shader default.</summary>
        public Color GetColor(string name) => Props.TryGetValue(name, out var c) ? (Color)c : Color.white;

        public void SetFloat(string name, float value) => Props[name] = value;

        public void SetTexture(string name, Texture value) => Props[name] = value;

        public void SetVector(string name, Vector4 value) => Props[name] = value;

        public bool SetPass(int pass) => pass < passCount;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum RenderTextureFormat
    {
        Default = 7
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Only the size is kept; depth and format are ignored.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Always true here, since nothing is allocated; Unity's Create can fail.
        /// </summary>
        public bool Create() => true;
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>The sprite's box in its own units (pixels / pixelsPerUnit) around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                return new Bounds(new Vector3(size.x * (0.5f - m_Pivot.x), size.y * (0.5f - m_Pivot.y), 0f), size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The texture argument is ignored, so the sprite keeps no texture, unlike Unity.
            return new Sprite { rect = rect, m_Pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public static class SortingLayer
    {
        private static readonly List<string> s_Names = new List<string> { "Default" };

        /// <summary>Layers are known by name: each new name gets the next id, "Default" is 0.</summary>
        public static int NameToID(string name)
        {
            // Unity knows only the sorting layers set up in the project, but here any new name is
            // added as a layer with the next id, and a null name counts as "Default".
            var i = s_Names.IndexOf(name ?? "Default");
            if (i >= 0) return i;
            s_Names.Add(name);
            return s_Names.Count - 1;
        }

        internal static string IDToName(int id) => id >= 0 && id < s_Names.Count ? s_Names[id] : null;
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(sortingLayerID); }
            set { sortingLayerID = SortingLayer.NameToID(value); }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public Material material
        {
            get
            {
                if (m_Material == null || m_Material.Owner != this)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Default"));
                    m_Material.Owner = this;
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// <summary>Size in local units of what the renderer shows.</summary>
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);

        public Bounds bounds
        {
            get
            {
                var b = LocalBounds;
                return Collider.WorldBox(transform, b.center, b.size);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// Base LocalBounds applies here, so bounds are a unit cube at the transform, where Unity uses
    /// the mesh's bounds.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public static class Graphics
    {
        /// <summary>Copies a texture into a render texture on the GPU; nothing to copy here.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }
    }

    /// <summary>Immediate-mode drawing; calls are accepted and draw nothing.</summary>
    public static class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Color(Color c)
        {
        }

        public static void TexCoord2(float x, float y)
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }

    /// <summary>Editor scene-view drawing; accepted and drawn nowhere.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        LowerLeft = 6
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI: nothing is shown and no GUI events arrive, so no button is ever pressed.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing is rendered, so there is no picture to save; the call only logs.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            Debug.Log("ScreenCapture: no rendered screen to save as " + filename);
        }
    }
}
