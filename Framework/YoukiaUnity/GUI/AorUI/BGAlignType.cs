namespace YoukiaUnity.GUI.AorUI
{
    /// <summary>Where the background picture sits on the screen when it does not fit it exactly.</summary>
    public enum BGAlignType
    {
        CENTER,
    }
}
