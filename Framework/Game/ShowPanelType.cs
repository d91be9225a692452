/// <summary>
/// Single member ZheKouQiangGou, equal to 0 and so the default.
/// </summary>
public enum ShowPanelType
{
    ZheKouQiangGou
}
