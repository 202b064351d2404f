// Stand-in for the Unity engine (not the engine): canvases, renderers, sprites, materials and textures. Nothing is drawn; values are stored.
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        Material m_Material;

        /// <summary>The renderer's material; a plain one until another is set.</summary>
        public Material material
        {
            get => m_Material ?? (m_Material = new Material((Shader)null));
            set => m_Material = value;
        }

        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        /// <summary>
        /// In this stub the box always has zero size at the transform's position, whereas Unity
        /// gives the world box of what the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>Size in local units; (1, 1) until set.</summary>
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>Centred on the transform, size scaled by the world scale.</summary>
        public override Bounds bounds
        {
            get
            {
                // This stub ignores the sprite and uses size, whereas Unity uses size only in
                // sliced or tiled draw mode and otherwise takes the bounds from the sprite.
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class Sprite : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        internal Shader m_Shader;
        internal readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader) { m_Shader = shader; }

        public void SetFloat(string name, float value) => m_Properties[name] = value;
        public void SetVector(string name, Vector4 value) => m_Properties[name] = value;
        public void SetTexture(string name, Texture value) => m_Properties[name] = value;
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        // Temporaries handed out and not yet released.
        internal static readonly List<RenderTexture> s_Temporaries = new List<RenderTexture>();
        internal int m_Width, m_Height;

        public static RenderTexture GetTemporary(int width, int height)
        {
            var rt = new RenderTexture { m_Width = width, m_Height = height };
            s_Temporaries.Add(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp) => s_Temporaries.Remove(temp);
    }
}
