namespace YoukiaUnity.GUI.AorUI.layout
{
    /// <summary>A window of its own, opened in the current page.</summary>
    public class AorWindow : AorWindowBase
    {
    }
}
