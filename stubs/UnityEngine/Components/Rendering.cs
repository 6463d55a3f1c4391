// Plain stand-in for the Unity engine (UnityEngine): renderers, materials, textures, sprites, text meshes, particles and canvases. Not Unity's code; written from how src/ calls it.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        internal Renderer _owner;

        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        public Material sharedMaterial
        {
            get { return _material; }
            set { _material = value; }
        }

        public Material material
        {
            get
            {
                if (_material == null || _material._owner != this)
                {
                    _material = _material != null ? new Material(_material) : new Material();
                    _material._owner = this;
                }
                return _material;
            }
            set { _material = value; }
        }

        public Material[] materials
        {
            // Always a one-element array holding material, while Unity returns one material per
            // slot of the renderer.
            get { return new Material[] { material }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets the flag, and no particles are emitted, unlike Unity.
        /// </summary>
        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class Canvas : Behaviour
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing, unlike Unity, which draws the wire box in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
