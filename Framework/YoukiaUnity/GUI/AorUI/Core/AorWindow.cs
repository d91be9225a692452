using YoukiaUnity.GUI.AorUI.layout;

namespace YoukiaUnity.GUI.AorUI.Core
{
    /// <summary>A window of its own, opened in the current page.</summary>
    public class AorWindow : AorWindowBase
    {
    }
}
