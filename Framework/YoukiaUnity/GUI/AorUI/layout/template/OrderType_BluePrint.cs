namespace YoukiaUnity.GUI.AorUI.layout.template
{
    /// <summary>How a list of treasure blueprints is sorted: by type.</summary>
    public enum OrderType_BluePrint
    {
        Type,
    }
}
