// Stand-in for the Unity engine: renderers, meshes, materials, textures, sprites and text meshes as
// plain value holders. Nothing is drawn; materials keep the property values set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // Shaders are not compiled here: a name stands for its shader, one instance per name.
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                Shader shader;
                // This stub makes a shader for any name, even one that no shader has. Unity's
                // Shader.Find returns null for an unknown name.
                if (!shaders.TryGetValue(name, out shader) || shader == null)
                {
                    shader = new Shader();
                    shader.name = name;
                    shaders[name] = shader;
                }
                return shader;
            }
        }

        // Each property name gets one id for the run.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id))
                {
                    id = names.Count;
                    names.Add(name);
                    ids[name] = id;
                }
                return id;
            }
        }

        internal static string NameOf(int id)
        {
            lock (ids) { return id >= 0 && id < names.Count ? names[id] : null; }
        }
    }

    // Property values by name, shared by Material and MaterialPropertyBlock.
    internal class ShaderProperties
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void Set(string name, object value) { values[name] = value; }

        internal T Get<T>(string name, T fallback)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }

        internal void CopyFrom(ShaderProperties other)
        {
            values.Clear();
            foreach (KeyValuePair<string, object> pair in other.values) values[pair.Key] = pair.Value;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        [NonSerialized] readonly ShaderProperties properties = new ShaderProperties();
        [NonSerialized] readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            if (shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties.CopyFrom(source.properties);
            foreach (string k in source.keywords) keywords.Add(k);
        }

        public Color color
        {
            // Unset, the main colour reads as the usual shader default, white.
            get { return HasProperty("_Color") ? GetColor("_Color") : Color.white; }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// This is true only after a value has been set on this material. Unity answers from the
        /// properties the shader declares, whether or not they were set.
        /// </summary>
        public bool HasProperty(string name) { return properties.values.ContainsKey(name); }

        public void SetColor(string name, Color value) { properties.Set(name, value); }
        public Color GetColor(string name) { return properties.Get(name, new Color(0f, 0f, 0f, 0f)); }
        public void SetFloat(string name, float value) { properties.Set(name, value); }
        public void SetVector(int nameID, Vector4 value) { properties.Set(Shader.NameOf(nameID), value); }
        public Vector4 GetVector(string name) { return properties.Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { properties.Set(name, value); }
        public Texture GetTexture(string name) { return properties.Get<Texture>(name, null); }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    public class MaterialPropertyBlock
    {
        internal readonly ShaderProperties properties = new ShaderProperties();

        public void Clear() { properties.values.Clear(); }
        public void SetFloat(string name, float value) { properties.Set(name, value); }
        public void SetVector(string name, Vector4 value) { properties.Set(name, value); }
    }

    public class Texture : Object
    {
        [SerializeField] protected int width_;
        [SerializeField] protected int height_;

        public virtual int width { get { return width_; } set { width_ = value; } }
        public virtual int height { get { return height_; } set { height_ = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            // Only the size is kept and no pixel data exists. Unity's Texture2D allocates pixels
            // of this size.
            width_ = width;
            height_ = height;
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        // Pivot in pixels from the rect's lower left corner, as Unity reports it.
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        // Local extent in world units around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Font : Object
    {
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        [SerializeField] bool enabled_ = true;
        [SerializeField] Material[] sharedMaterials_ = new Material[0];
        // Materials this renderer copied for itself or was handed through material/materials.
        [NonSerialized] HashSet<Material> owned = new HashSet<Material>();

        public bool enabled
        {
            get { return enabled_; }
            set { enabled_ = value; }
        }

        HashSet<Material> Owned
        {
            get
            {
                if (owned == null) owned = new HashSet<Material>();
                return owned;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])sharedMaterials_.Clone(); }
            set { sharedMaterials_ = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material sharedMaterial
        {
            get { return sharedMaterials_.Length > 0 ? sharedMaterials_[0] : null; }
            set
            {
                Material[] mats = sharedMaterials_.Length > 0 ? (Material[])sharedMaterials_.Clone() : new Material[1];
                mats[0] = value;
                sharedMaterials_ = mats;
            }
        }

        // The renderer's own copies: the first read copies each shared material, as Unity does.
        public Material[] materials
        {
            get
            {
                Material[] mats = (Material[])sharedMaterials_.Clone();
                for (int i = 0; i < mats.Length; i++)
                {
                    if (mats[i] != null && !Owned.Contains(mats[i]))
                    {
                        Material copy = new Material(mats[i]);
                        copy.name = mats[i].name + " (Instance)";
                        mats[i] = copy;
                        Owned.Add(copy);
                    }
                }
                sharedMaterials_ = (Material[])mats.Clone();
                return mats;
            }
            set
            {
                sharedMaterials = value;
                foreach (Material m in sharedMaterials_) if (m != null) Owned.Add(m);
            }
        }

        public Material material
        {
            get
            {
                if (sharedMaterials_.Length == 0 || sharedMaterials_[0] == null) return null;
                return materials[0];
            }
            set
            {
                sharedMaterial = value;
                if (value != null) Owned.Add(value);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            // No renderer here stores a property block, so the block always comes back empty.
            // Unity copies in the values last given through SetPropertyBlock.
            properties.Clear();
        }

        // Extent of what is drawn, in the object's own space.
        protected virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        public virtual Bounds bounds
        {
            get { return Physics.WorldBounds(transform, LocalBounds()); }
        }
    }

    public class MeshRenderer : Renderer
    {
        protected override Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
            TextMesh text = GetComponent<TextMesh>();
            if (text != null) return text.LocalBounds();
            return base.LocalBounds();
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        protected override Bounds LocalBounds()
        {
            return sprite != null ? sprite.bounds : base.LocalBounds();
        }
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        [SerializeField] Vector3[] positions = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get { return positions.Length; }
            set
            {
                Vector3[] resized = new Vector3[Mathf.Max(0, value)];
                Array.Copy(positions, resized, Mathf.Min(positions.Length, resized.Length));
                positions = resized;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            Vector3[] copy = (Vector3[])positions.Clone();
            copy[index] = position;
            positions = copy;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public override Bounds bounds
        {
            get
            {
                if (positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Vector3 first = useWorldSpace ? positions[0] : transform.TransformPoint(positions[0]);
                Vector3 lo = first;
                Vector3 hi = first;
                foreach (Vector3 p in positions)
                {
                    Vector3 w = useWorldSpace ? p : transform.TransformPoint(p);
                    lo = Vector3.Min(lo, w);
                    hi = Vector3.Max(hi, w);
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f;
        public float endWidth = 1f;

        // No trail points are kept, so there is nothing to clear.
        public void Clear()
        {
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public TextAnchor anchor = TextAnchor.UpperLeft;

        // A plain metric: one em is a tenth of characterSize per font point (13 when 0), a glyph
        // advances half an em and a line is one em high.
        internal Bounds LocalBounds()
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);
            float em = characterSize * 0.1f * (fontSize > 0 ? fontSize : 13);
            float w = longest * em * 0.5f;
            float h = lines.Length * em;
            int column = (int)anchor % 3;
            int row = (int)anchor / 3;
            float x = column == 0 ? w * 0.5f : (column == 1 ? 0f : -w * 0.5f);
            float y = row == 0 ? -h * 0.5f : (row == 1 ? 0f : h * 0.5f);
            return new Bounds(new Vector3(x, y, 0f), new Vector3(w, h, 0f));
        }
    }

    // Drawing calls are accepted and do nothing.
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, Rendering.ShadowCastingMode castShadows, bool receiveShadows)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    // Editor gizmos are not drawn.
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
