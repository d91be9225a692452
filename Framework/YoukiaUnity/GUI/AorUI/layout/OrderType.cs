namespace YoukiaUnity.GUI.AorUI.layout
{
    /// <summary>How a list of equipment is sorted: by quality (first) or by strengthening.</summary>
    public enum OrderType
    {
        Quality,
        Intensify,
    }
}
