/*
 * VIP record holding the VIP experience value and a worship count cap.
 */
using YoukiaCore;


[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH)]
public class UserVipConfig : Config
{

    /// <summary>
    /// VIP经验
    /// </summary>
    [ConfigComment("VIP经验")]
    public readonly int exp;
    /// <summary>
    /// 祭祀次数
    /// </summary>
    [ConfigComment("祭祀次数上限")]
    public readonly int worshipTime;
}
