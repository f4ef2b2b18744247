// Stand-in for the Unity engine (UnityEngine): renderers, materials and sprites (data only, nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Material()
        {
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

        /// <summary>
        /// Read-only here, whereas Unity's sharedMaterial can also be set.
        /// </summary>
        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
        }

        // Lazily creates this renderer's own copy of its shared material, as Unity does.
        public Material material
        {
            get
            {
                if (!m_Instanced || m_SharedMaterials.Length == 0 || m_SharedMaterials[0] == null)
                {
                    Material source = sharedMaterial;
                    // The copy keeps the source's name unchanged, whereas Unity adds " (Instance)"
                    // to the name of a material it instances.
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
        }

        internal override void OnCloned()
        {
            m_Instanced = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public float time { get; set; } = 5f;

        public float minVertexDistance { get; set; } = 0.1f;
    }
}
