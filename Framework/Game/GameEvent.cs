namespace YoukiaGame
{
    // Global event keys of the UI framework.
    public enum GameEvent
    {
        /// <summary>
        /// Implicit values 0 to 5. New members belong at the end.
        /// </summary>
        UIOpened,
        UIClosed,
        UpdateUIHierarchal,
        GameTreeNodeChanged,
        GraphicsDrawObstructionChange,
        ui_unity_open_window_from_loading
    }
}
