// A stand-in for the Unity engine: meshes, which are real, and the parts that would draw, light
// or play sound, which only hold what they are given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];
        Vector3[] norms = new Vector3[0];
        Vector4[] tans = new Vector4[0];
        Vector2[] uv0 = new Vector2[0];
        Vector2[] uv1 = new Vector2[0];
        Vector2[] uv2s = new Vector2[0];
        Color[] cols = new Color[0];

        // The arrays are copied both ways, as the engine does.
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = (Vector4[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uv0.Clone(); } set { uv0 = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])uv1.Clone(); } set { uv1 = (Vector2[])value.Clone(); } }
        public Vector2[] uv3 { get { return (Vector2[])uv2s.Clone(); } set { uv2s = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }

        public int vertexCount
        {
            get { return verts.Length; }
        }

        internal override Object CloneAsset()
        {
            return (Mesh)MemberwiseClone();
        }

        /// <summary>
        /// This does nothing, because this mesh keeps no bounds. Unity recomputes the bounding box
        /// from the vertices.
        /// </summary>
        public void RecalculateBounds() { }

        // Joins the instances into this mesh, each moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var t = new List<int>();
            var uvs = new List<Vector2>();
            var c = new List<Color>();
            foreach (var ci in combine)
            {
                var m = ci.mesh;
                var matrix = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (var i in m.tris) t.Add(i + v.Count);
                for (int i = 0; i < m.verts.Length; i++)
                {
                    v.Add(matrix.MultiplyPoint3x4(m.verts[i]));
                    n.Add(i < m.norms.Length ? matrix.MultiplyVector(m.norms[i]).normalized : Vector3.zero);
                    uvs.Add(i < m.uv0.Length ? m.uv0[i] : Vector2.zero);
                    c.Add(i < m.cols.Length ? m.cols[i] : Color.white);
                }
            }
            verts = v.ToArray();
            norms = n.ToArray();
            tris = t.ToArray();
            uv0 = uvs.ToArray();
            cols = c.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        [SerializeField]
        Mesh m_Mesh;
        Mesh ownMesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        // Reading gives the filter its own copy of a shared mesh, or a new mesh where it has none.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (!ReferenceEquals(m_Mesh, ownMesh)) m_Mesh = Instantiate(m_Mesh);
                ownMesh = m_Mesh;
                return m_Mesh;
            }
            set { m_Mesh = ownMesh = value; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        bool m_Enabled = true;
        [SerializeField]
        Material[] m_Materials = new Material[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.FirstOrDefault(); }
            set { m_Materials = new[] { value }; }
        }

        public Material material
        {
            // This returns the shared material itself. Unity's getter first gives the renderer its
            // own copy, so here a change reaches every renderer sharing it.
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        public static Shader Find(string name)
        {
            Shader shader;
            // An unknown name makes and caches a new shader, where Unity returns null for a shader
            // it cannot find.
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalInt(string name, int value) { globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
        }

        public void SetTexture(string name, Texture texture)
        {
            textures[name] = texture;
        }
    }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// This uploads nothing, as pixels already holds the data. Unity needs Apply to send
        /// SetPixels changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Camera : Behaviour
    {
        [SerializeField]
        float m_FieldOfView = 60;
        [SerializeField]
        RenderTexture m_TargetTexture;

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        // The ray from the camera through a screen point, by its pose and field of view.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((2 * pos.x / Screen.width - 1) * tan * aspect, (2 * pos.y / Screen.height - 1) * tan, 1);
            // The ray starts at the camera's position, not on its near clip plane as in Unity.
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.Soft;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool playOnAwake = true;
        // What was played, with the pitch it was played at.
        public readonly List<KeyValuePair<AudioClip, float>> played = new List<KeyValuePair<AudioClip, float>>();

        /// <summary>
        /// This only records the clip and current pitch in played, and no sound plays, unlike
        /// Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            played.Add(new KeyValuePair<AudioClip, float>(clip, pitch));
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color color;
    }

    public class CanvasRenderer : Component
    {
        public Material material;
        public List<UIVertex> vertices = new List<UIVertex>();

        public void Clear()
        {
            vertices.Clear();
        }

        public void SetMaterial(Material material, Texture texture)
        {
            this.material = material;
        }

        public void SetVertices(List<UIVertex> vertices)
        {
            this.vertices = new List<UIVertex>(vertices);
        }
    }
}
