// Stand-in for Unity: the text layout enums of the engine (used by UI text).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }
}
