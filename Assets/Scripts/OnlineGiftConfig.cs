/*
 * Online gift record holding the gift's name, its icon and the required time, stored as an int.
 */
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]
public class OnlineGiftConfig : Config
{
    [ConfigComment("礼包名")]
    public readonly string name;
    [ConfigComment("图标")]
    public readonly string icon;
    [ConfigComment("需要时间")]
    public readonly int needTime;
}
