// Stand-in for Unity: UnityEngine.U2D (the files import it; nothing in it is called).
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }
}
