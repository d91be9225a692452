namespace YoukiaGame
{
    // Global event keys.
    public enum GameEvent
    {
        GraphicsDrawObstructionChange,
        UpdateUIHierarchal,
        UI_CLOSED,
        UI_OPENED,
        UI_OPEN,
        EVENT_UI_OPEN,
        EVENT_UI_CLOSE,
        UIOpened,
        UIClosed,
        GameTreeNodeChanged,
        UI_CloseWindow,
        Opened,
        Closed,
        OnUIClosed,
        OnClosesOw,
        OnPopUpWindow,
        ui_unity_open_window_from_loading
    }
}
