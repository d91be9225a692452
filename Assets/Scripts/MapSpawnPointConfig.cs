using YoukiaCore;
using UnityEngine;



/// <summary>
///地图区域
/// </summary>
public class MapSpawnPointConfig : Config
{
    /// <summary>
    /// 区域名字
    /// </summary>
    [ConfigComment("区域名字")]
    public readonly string name;

    /// <summary>
    /// 所属州
    /// </summary>
    [ConfigComment("所属州")]
    public readonly int StateBelong;

    /// <summary>
    /// 坐标
    /// </summary>
    [ConfigComment("坐标")]
    public readonly int[] UVCoord;

    /// <summary>
    /// 名字显示偏移
    /// </summary>
    [ConfigComment("名字显示偏移")]
    public readonly int[] FstNameOffSet;
}
