// Stand-in for Unity: UnityEngine.Rendering (the files import it; nothing in it is called).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
