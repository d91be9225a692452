using YoukiaUnity.App;

namespace YoukiaUnity.GUI.AorUI.Core
{
    /// <summary>A part of a window (lists, panels) with the steps of a MonoSwitch.</summary>
    public class AorUIComponent : MonoSwitch
    {
    }
}
