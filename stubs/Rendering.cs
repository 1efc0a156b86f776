// Stand-in for the engine's rendering types: Renderer, SpriteRenderer, Material and Texture (a named
// blank placeholder). Nothing is drawn; the example host prints what they hold. Own code.
namespace UnityEngine
{
    public class Texture : Object
    {
        public Texture(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        Material own;

        // each renderer has its own material, made when first asked for
        public Material material => own ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
}
