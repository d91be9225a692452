/*
 * Row for one town tech: name, icon, the id of its attr gain and whether it changes fight value.
 */
using YoukiaCore;


public class MapTownTechConfig : Config {
    [ConfigCommentAttribute("科技名")]
    public readonly string name;

    [ConfigCommentAttribute("科技图标")]
    public readonly string icon;

    [ConfigCommentAttribute("科技增益Id")]
    public readonly long attr;

    [ConfigCommentAttribute("是否影响战斗力")]
    public readonly bool ifChangeFightValue;
} // MapTownTechConfig
