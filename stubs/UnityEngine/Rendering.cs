// Stand-in for the engine's rendering types (UnityEngine): renderers, materials, shaders, sprites, textures, lights; state only.
namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike the engine, which returns null for a shader it
        /// can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = 2000;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture; renderQueue = source.renderQueue; }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Sprite : Object
    {
        public Texture texture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool instanced;
        // Reading material gives this renderer its own copy of the shared one, as the engine does.
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int i, Vector3 p) => positions[i] = p;
        public Vector3 GetPosition(int i) => positions[i];
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }
}
