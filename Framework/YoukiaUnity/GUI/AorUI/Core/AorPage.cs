namespace YoukiaUnity.GUI.AorUI.Core
{
    /// <summary>A full-screen UI; Path is where it was loaded from, by which the UI manager knows the current page.</summary>
    public class AorPage : AorSwitchableUI
    {
        public string Path;
    }
}
