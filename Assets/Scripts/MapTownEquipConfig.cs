using YoukiaCore;

/// <summary>
/// 地图-城市中心角 装备配置
/// </summary>
public class MapTownEquipConfig : Config
{
    /// <summary>
    /// 城池需求等级
    /// </summary>
    [ConfigComment("城池需求等级")]
    public readonly int NeedLV;

    /// <summary>
    /// 装备达到等级
    /// </summary>
    [ConfigComment("装备达到等级")]
    public readonly int EquipReachLV;
}
