namespace YoukiaUnity.GUI.AorUI.UtilityComponents.Animation
{
    /// <summary>
    /// A row of a data grid (a config table); every Config is one, so a window can hold the row it shows whatever its table
    /// </summary>
    [System.Serializable]
    public class DataGrid
    {
    }
}
