// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Renderers, meshes, materials
// and shaders keep their state; nothing is drawn and no renderer is rebuilt.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> porNombre = new Dictionary<string, Shader>();

        // Shaders live in the build; here any name asked for exists (one object per name).
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!porNombre.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                porNombre[name] = s;
            }
            return s;
        }

        /// <summary>
        /// Unity gives each name an id of its own for the run. Here the id is the string's hash, so
        /// two names can share one, and on .NET Core the value changes from one process to the
        /// next.
        /// </summary>
        public static int PropertyToID(string name) { return name == null ? 0 : name.GetHashCode(); }
        /// <summary>
        /// Unity reports whether the shader can run on the graphics card; here every shader is
        /// supported.
        /// </summary>
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> texturas = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> colores = new Dictionary<string, Color>();
        readonly Dictionary<string, float> numeros = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> desplazamientos = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> escalas = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source.texturas) texturas[kv.Key] = kv.Value;
            foreach (var kv in source.colores) colores[kv.Key] = kv.Value;
            foreach (var kv in source.numeros) numeros[kv.Key] = kv.Value;
            foreach (var kv in source.desplazamientos) desplazamientos[kv.Key] = kv.Value;
            foreach (var kv in source.escalas) escalas[kv.Key] = kv.Value;
        }
        /// <summary>
        /// Unity builds the material from the shader text it is given. Here the text is ignored and
        /// the shader is whatever Shader.Find gives for Diffuse.
        /// </summary>
        public Material(string contents) { shader = Shader.Find("Diffuse"); name = ""; }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        /// <summary>
        /// Unity answers from the properties the material's shader declares. Here only a texture,
        /// color or number already set on this material counts, so a fresh material has none.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return texturas.ContainsKey(propertyName) || colores.ContainsKey(propertyName) || numeros.ContainsKey(propertyName);
        }

        public void SetTexture(string propertyName, Texture texture) { texturas[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return texturas.TryGetValue(propertyName, out t) ? t : null; }
        public void SetColor(string propertyName, Color color) { colores[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return colores.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { numeros[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return numeros.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetInt(string propertyName, int value) { numeros[propertyName] = value; }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { desplazamientos[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return desplazamientos.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string propertyName, Vector2 scale) { escalas[propertyName] = scale; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return escalas.TryGetValue(propertyName, out v) ? v : Vector2.one; }
        /// <summary>
        /// Unity copies every property. Here texture offsets and scales are left as they were.
        /// </summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (var kv in mat.texturas) texturas[kv.Key] = kv.Value;
            foreach (var kv in mat.colores) colores[kv.Key] = kv.Value;
            foreach (var kv in mat.numeros) numeros[kv.Key] = kv.Value;
        }
    }

    public class Renderer : Component
    {
        Material[] compartidos = new Material[0];
        // Whose own copies the materials are: an Instantiate copy (which gets this field copied, but keeps its own
        // readonly marker) makes its own copies again, as Unity does.
        readonly object marca = new object();
        object instanciadosPara;
        bool instanciados { get { return instanciadosPara == marca; } set { instanciadosPara = value ? marca : null; } }
        bool habilitado = true;

        public bool enabled { get { return habilitado; } set { habilitado = value; } }
        /// <summary>
        /// In Unity this means some camera sees the renderer. Here any enabled renderer on an
        /// active object counts as visible.
        /// </summary>
        public bool isVisible { get { return habilitado && gameObject != null && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return compartidos.Length > 0 ? compartidos[0] : null; }
            set
            {
                if (compartidos.Length == 0) compartidos = new Material[1];
                compartidos[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])compartidos.Clone(); }
            set { compartidos = value != null ? (Material[])value.Clone() : new Material[0]; instanciados = false; }
        }

        // As in Unity, asking for .material(s) gives this renderer its own copies of the shared ones
        // (a renderer from a prefab always has one: an empty one stands for it).
        public Material material
        {
            get
            {
                Instanciar();
                return compartidos[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Instanciar();
                return (Material[])compartidos.Clone();
            }
            set { compartidos = value != null ? (Material[])value.Clone() : new Material[0]; instanciados = true; }
        }

        void Instanciar()
        {
            if (compartidos.Length == 0) compartidos = new Material[] { new Material(Shader.Find("Diffuse")) };
            if (instanciados) return;
            for (int i = 0; i < compartidos.Length; i++)
            {
                if (compartidos[i] == null) continue;
                Material copia = new Material(compartidos[i]);
                copia.name = compartidos[i].name + " (Instance)";
                compartidos[i] = copia;
            }
            instanciados = true;
        }

        /// <summary>
        /// Unity gives the world box around what is drawn. Here it is a zero-size box at the
        /// transform's position.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }

        // The current pose of the mesh: no skinning here, the mesh as it is.
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null) return;
            mesh.Clear();
            if (sharedMesh != null) mesh.CopiarDe(sharedMesh);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // As in Unity: the filter's own mesh (a new empty one when it has none).
        public Mesh mesh
        {
            // Unity gives the filter a copy of a shared mesh the first time this is read. Here the
            // shared mesh itself comes back, so edits through it reach every filter holding that
            // mesh.
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh();
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public struct BoneWeight
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertices_ = new Vector3[0];
        Vector3[] normals_ = new Vector3[0];
        Vector2[] uv_ = new Vector2[0];
        Vector2[] uv2_ = new Vector2[0];
        Color[] colors_ = new Color[0];
        List<int[]> submallas = new List<int[]> { new int[0] };

        public Mesh() { name = ""; }

        public Vector3[] vertices { get { return (Vector3[])vertices_.Clone(); } set { vertices_ = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector3[] normals { get { return (Vector3[])normals_.Clone(); } set { normals_ = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector2[] uv { get { return (Vector2[])uv_.Clone(); } set { uv_ = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Vector2[] uv2 { get { return (Vector2[])uv2_.Clone(); } set { uv2_ = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Color[] colors { get { return (Color[])colors_.Clone(); } set { colors_ = value != null ? (Color[])value.Clone() : new Color[0]; } }
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return vertices_.Length; } }

        public int[] triangles
        {
            get
            {
                List<int> t = new List<int>();
                foreach (int[] s in submallas) t.AddRange(s);
                return t.ToArray();
            }
            set { submallas = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] }; }
        }

        public int subMeshCount
        {
            get { return submallas.Count; }
            set
            {
                while (submallas.Count < value) submallas.Add(new int[0]);
                if (value >= 0 && submallas.Count > value) submallas.RemoveRange(value, submallas.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])submallas[submesh].Clone(); }
        public void SetTriangles(int[] triangles, int submesh)
        {
            // Unity refuses a sub mesh index at or past subMeshCount. Here the list grows to hold
            // it: submesh 3 on a one-sub-mesh mesh makes four sub meshes, the two in between
            // empty.
            if (submesh >= submallas.Count) subMeshCount = submesh + 1;
            submallas[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
        }

        public void Clear()
        {
            vertices_ = new Vector3[0]; normals_ = new Vector3[0]; uv_ = new Vector2[0]; uv2_ = new Vector2[0]; colors_ = new Color[0];
            submallas = new List<int[]> { new int[0] };
            boneWeights = new BoneWeight[0];
            bounds = new Bounds();
        }

        internal void CopiarDe(Mesh o)
        {
            vertices = o.vertices_; normals = o.normals_; uv = o.uv_; uv2 = o.uv2_; colors = o.colors_;
            submallas = new List<int[]>();
            foreach (int[] s in o.submallas) submallas.Add((int[])s.Clone());
            boneWeights = (BoneWeight[])o.boneWeights.Clone();
            bindposes = (Matrix4x4[])o.bindposes.Clone();
            bounds = o.bounds;
        }

        public void RecalculateBounds()
        {
            if (vertices_.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices_[0], max = vertices_[0];
            foreach (Vector3 v in vertices_) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        // Smooth normals: each vertex gets the normalized sum of the normals of its triangles.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertices_.Length];
            foreach (int[] s in submallas)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    int a = s[i], b = s[i + 1], c = s[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 f = Vector3.Cross(vertices_[b] - vertices_[a], vertices_[c] - vertices_[a]);
                    n[a] += f; n[b] += f; n[c] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals_ = n;
        }

        /// <summary>
        /// These do nothing here. In Unity, RecalculateTangents fills the mesh's tangents and
        /// UploadMeshData sends the data to the graphics card.
        /// </summary>
        public void RecalculateTangents() { }
        public void Optimize() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLogerReadable) { }

        // Joins the given meshes (their chosen sub mesh) into this one: one sub mesh each, or a single one.
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> vs = new List<Vector3>();
            List<Vector3> ns = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<BoneWeight> bws = new List<BoneWeight>();
            List<int[]> subs = new List<int[]>();
            List<int> unido = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int baseIndice = vs.Count;
                Matrix4x4 mat = ci.transform;
                // Unity applies the transform whenever useMatrices is true. Here a transform left
                // at the all-zero default is skipped and the vertices are kept as they are.
                bool aplicar = useMatrices && mat != new Matrix4x4();
                foreach (Vector3 v in m.vertices_) vs.Add(aplicar ? mat.MultiplyPoint3x4(v) : v);
                for (int i = 0; i < m.vertices_.Length; i++)
                {
                    Vector3 nn = i < m.normals_.Length ? m.normals_[i] : Vector3.zero;
                    ns.Add(aplicar ? mat.MultiplyVector(nn).normalized : nn);
                    uvs.Add(i < m.uv_.Length ? m.uv_[i] : Vector2.zero);
                    bws.Add(i < m.boneWeights.Length ? m.boneWeights[i] : new BoneWeight());
                }
                int indice = Mathf.Clamp(ci.subMeshIndex, 0, Math.Max(0, m.submallas.Count - 1));
                int[] tri = m.submallas.Count > 0 ? m.submallas[indice] : new int[0];
                int[] desplazado = new int[tri.Length];
                for (int i = 0; i < tri.Length; i++) desplazado[i] = tri[i] + baseIndice;
                if (mergeSubMeshes) unido.AddRange(desplazado);
                else subs.Add(desplazado);
            }
            // Unlike Unity, uv2, colors and bind poses are not combined: this mesh keeps whatever
            // it had in them, while positions, normals, first uvs and bone weights are rebuilt.
            vertices_ = vs.ToArray();
            normals_ = ns.ToArray();
            uv_ = uvs.ToArray();
            boneWeights = bws.ToArray();
            submallas = mergeSubMeshes ? new List<int[]> { unido.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
            RecalculateBounds();
        }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { get; set; }
        public Texture2D lightmapColor { get { return lightmapFar; } set { lightmapFar = value; } }
        public Texture2D lightmapDir { get { return lightmapNear; } set { lightmapNear = value; } }
    }

    public sealed class LightmapSettings : Object
    {
        static LightmapData[] mapas = new LightmapData[0];
        public static LightmapData[] lightmaps { get { return mapas; } set { mapas = value ?? new LightmapData[0]; } }
    }

    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; } = 0f;
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox { get; set; }
    }
}
