/*
 * Row for one map area: name, country, the ids of its towns and spawn points, the state it belongs
 * to, its capital id, a level and a map type.
 */
using YoukiaCore;

public class MapAreaConfig : Config {
    [ConfigCommentAttribute("区域名字")]
    public readonly string name;

    [ConfigCommentAttribute("区域国家")]
    public readonly string contry;

    [ConfigCommentAttribute("辖内所有郡")]
    public readonly int[] ContainTown;

    [ConfigCommentAttribute("辖内所有出生点")]
    public readonly int[] ContainSpawnPoint;

    [ConfigCommentAttribute("所属州")]
    public readonly int StateBelong;

    [ConfigCommentAttribute("郡守引用ID")]
    public readonly int CapitalID;

    [ConfigCommentAttribute("等级")]
    public readonly int LV;

    [ConfigCommentAttribute("地图类型")]
    public readonly int MapType;

} // MapAreaConfig
