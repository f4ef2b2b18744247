// Stand-in for the Unity engine (UnityEngine): renderers, materials, meshes and sprites (data only, nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3,
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source != null)
            {
                shader = source.shader;
                color = source.color;
                name = source.name;
            }
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = new Material[0];
        private bool m_Instanced;

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool allowOcclusionWhenDynamic { get; set; } = true;

        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                m_SharedMaterials = new[] { value };
                m_Instanced = false;
            }
        }

        // Lazily creates this renderer's own copy of its shared material, as Unity does.
        public Material material
        {
            get
            {
                if (!m_Instanced || m_SharedMaterials.Length == 0 || m_SharedMaterials[0] == null)
                {
                    Material source = sharedMaterial;
                    Material own = source != null ? new Material(source) : new Material();
                    if (m_SharedMaterials.Length == 0)
                    {
                        m_SharedMaterials = new Material[1];
                    }
                    else
                    {
                        m_SharedMaterials = (Material[])m_SharedMaterials.Clone();
                    }
                    m_SharedMaterials[0] = own;
                    m_Instanced = true;
                }
                return m_SharedMaterials[0];
            }
            set
            {
                sharedMaterial = value;
                m_Instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (m_SharedMaterials.Length == 0)
                {
                    return new[] { material };
                }
                if (!m_Instanced)
                {
                    var own = new Material[m_SharedMaterials.Length];
                    for (int i = 0; i < own.Length; i++)
                    {
                        own[i] = m_SharedMaterials[i] != null ? new Material(m_SharedMaterials[i]) : null;
                    }
                    m_SharedMaterials = own;
                    m_Instanced = true;
                }
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Instanced = true;
            }
        }

        internal override void OnCloned()
        {
            m_Instanced = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public float time { get; set; } = 5f;

        public float minVertexDistance { get; set; } = 0.1f;

        public float widthMultiplier { get; set; } = 1f;

        public void Clear()
        {
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;

        public float range { get; set; } = 10f;

        public Color color { get; set; } = Color.white;
    }
}
