// Stand-in for the Unity engine: renderers, sprites, textures, materials, shaders and fonts; they keep what is set and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    // Sorting layers by name; "Default" is 0 and others get ids as they are first named.
    public static class SortingLayer
    {
        static readonly List<string> s_names = new List<string> { "Default" };
        public static int NameToID(string name)
        {
            lock (s_names)
            {
                int i = s_names.IndexOf(name ?? "Default");
                if (i < 0) { s_names.Add(name); i = s_names.Count - 1; }
                return i;
            }
        }
        public static string IDToName(int id) { lock (s_names) return id >= 0 && id < s_names.Count ? s_names[id] : null; }
    }

    public class Texture : Object
    {
        protected int m_width, m_height;
        public int width { get { return m_width; } }
        public int height { get { return m_height; } }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] m_pixels;
        public TextureFormat format { get; private set; }
        public int applyCount { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Alloc(width, height);
        }

        void Alloc(int w, int h)
        {
            m_width = Math.Max(0, w); m_height = Math.Max(0, h);
            m_pixels = new Color32[m_width * m_height];
        }

        public bool Resize(int width, int height) { Alloc(width, height); return true; }
        /// <summary>
        /// Apply here only counts calls and uploads nothing. Unity's Apply sends the pixel changes
        /// to the GPU.
        /// </summary>
        public void Apply() { applyCount++; }
        public void Apply(bool updateMipmaps) { Apply(); }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { Apply(); }

        public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_width, m_height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Check(x, y, blockWidth, blockHeight, colors.Length);
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) m_pixels[(y + j) * m_width + x + i] = colors[j * blockWidth + i];
        }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            Check(x, y, blockWidth, blockHeight, colors.Length);
            for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, m_pixels, (y + j) * m_width + x, blockWidth);
        }
        void Check(int x, int y, int w, int h, int n)
        {
            if (x < 0 || y < 0 || x + w > m_width || y + h > m_height || n < w * h)
                throw new ArgumentException("Texture2D.SetPixels: block out of range or too few pixels");
        }

        // Copies from the active render texture (or the screen, which nothing was drawn on) into this texture.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= m_width || dy >= m_height) continue;
                    m_pixels[dy * m_width + dx] = rt != null ? rt.Read(sx + i, sy + j) : new Color32(0, 0, 0, 255);
                }
        }

        // Takes the size of a PNG or JPEG (pixels are not decoded); other data gives Unity's 8x8 error texture.
        internal bool LoadImage(byte[] data)
        {
            // The format stays as constructed here. Unity's LoadImage also changes the texture's
            // format to suit the decoded image.
            if (!ImageSize(data, out int w, out int h)) { Alloc(8, 8); return false; }
            Alloc(w, h);
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }

    }

    public class RenderTexture : Texture
    {
        Color32[] m_pixels;
        public static RenderTexture active { get; set; }
        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            m_width = width; m_height = height; this.depth = depth;
            m_pixels = new Color32[Math.Max(0, width * height)];
        }

        internal void Fill(Color c) { Color32 c32 = c; for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = c32; }
        internal Color32 Read(int x, int y) { return x >= 0 && y >= 0 && x < m_width && y < m_height ? m_pixels[y * m_width + x] : default(Color32); }
        /// <summary>
        /// An empty body here: Unity's Release frees the texture's GPU memory.
        /// </summary>
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// This stub always returns rect. In Unity, textureRect can differ from rect for packed
        /// sprites.
        /// </summary>
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // pivot is given relative to the rect (0..1); it is kept in pixels, as Sprite.pivot is.
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }

        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }

    public sealed class Font : Object { }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This stub returns a new Shader for any name. Unity's Shader.Find gives null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; name = source.name;
            foreach (var p in source.m_props) m_props[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string name, float value) { m_props[name] = value; }
        public float GetFloat(string name) { return m_props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { m_props[name] = value; }
        public Color GetColor(string name) { return m_props.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
        public void SetTexture(string name, Texture value) { m_props[name] = value; }
        public Texture GetTexture(string name) { return m_props.TryGetValue(name, out object v) ? v as Texture : null; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public void Clear() { m_props.Clear(); }
        public void SetTexture(string name, Texture value) { m_props[name] = value; }
        public Texture GetTexture(string name) { return m_props.TryGetValue(name, out object v) ? v as Texture : null; }
        public void SetFloat(string name, float value) { m_props[name] = value; }
        public float GetFloat(string name) { return m_props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetColor(string name, Color value) { m_props[name] = value; }
        public Color GetColor(string name) { return m_props.TryGetValue(name, out object v) && v is Color c ? c : default(Color); }
    }

    public class Renderer : Component
    {
        Material m_material;
        readonly MaterialPropertyBlock m_block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity's isVisible is true only when some camera renders the renderer. This stub checks
        /// only enabled and the object's active state.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
        public Material sharedMaterial { get; set; }
        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (m_material == null) { m_material = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); sharedMaterial = m_material; }
                return m_material;
            }
            set { m_material = value; sharedMaterial = value; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.m_props.Clear();
            foreach (var p in m_block.m_props) dest.m_props[p.Key] = p.Value;
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_block.m_props.Clear();
            if (properties != null) foreach (var p in properties.m_props) m_block.m_props[p.Key] = p.Value;
        }

        // World-space box of the local bounds (corners transformed, then enclosed).
        public virtual Bounds bounds { get { return WorldBounds(new Bounds(Vector3.zero, Vector3.zero)); } }
        protected Bounds WorldBounds(Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            var b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public sealed class SpriteRenderer : Renderer
    {
        Vector2 m_size;
        bool m_sizeSet;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size
        {
            get { if (m_sizeSet || sprite == null) return m_size; Vector3 s = sprite.bounds.size; return new Vector2(s.x, s.y); }
            set { m_size = value; m_sizeSet = true; }
        }
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                if (drawMode != SpriteDrawMode.Simple && m_sizeSet) b.size = new Vector3(m_size.x, m_size.y, b.size.z);
                return WorldBounds(b);
            }
        }
    }
}
