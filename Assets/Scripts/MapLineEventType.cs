/// <summary>
/// The values are explicit 0 to 2, so reordering the members keeps them.
/// </summary>
public enum MapLineEventType
{
    /// <summary>
    /// 创建线段显示
    /// </summary>
    CreateLine =0,
    /// <summary>
    /// 消除线段显示
    /// </summary>
    DestroyLine=1,
    /// <summary>
    /// 更新行军点
    /// </summary>
    UpdateMapArmyData=2,
}
