namespace YoukiaUnity.Stage
{
    // UIViewType column of the window config.
    public enum UIViewType
    {
        FullView,
        Window,
        TopWindow,
        OtherUI
    }
}
