namespace YoukiaUnity.Stage
{
    // UIViewType column of the window config; OtherUI marks a view that is no page or window (UIMaskView does not wait for it).
    public enum UIViewType
    {
        /// <summary>
        /// FullView is 0, so a default-valued field reads as FullView.
        /// </summary>
        FullView,
        Window,
        TopWindow,
        OtherUI
    }
}
