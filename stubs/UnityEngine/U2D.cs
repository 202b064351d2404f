// Stand-in for the Unity engine (not the engine): UnityEngine.U2D.SpriteAtlas. It holds no images; a sprite asked
// for by name comes back as a Sprite of that name.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name) => new Sprite { name = name };
    }
}
