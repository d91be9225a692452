namespace YoukiaUnity.GUI.AorUI
{
    /// <summary>How a design size is scaled to the screen (the stage, the background, floating items).</summary>
    public enum ScaleModeType
    {
        /// <summary>Whole design size on screen (uniform, fitting).</summary>
        Normal,
        /// <summary>Screen filled (uniform, the overflow cropped).</summary>
        ScaleAndCrop,
        /// <summary>Like Normal, but never scaled up.</summary>
        Shrink,
        /// <summary>Design width = screen width.</summary>
        ByResolutionWidth,
        /// <summary>Design height = screen height; the stage widens to the whole screen.</summary>
        Match_FullScreen,
        /// <summary>Like ScaleAndCrop, for a background behind a camera's view.</summary>
        CAMERA_ADAPT_TO_BACKGROUND,
    }
}
