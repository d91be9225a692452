/*
 * Share reward record giving how many shares pay out, plus separate arrays of award item ids and
 * their counts; GetConfig looks up the row keyed 1 through ConfigManager.
 */
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员癸", false)]
public class ShareAwardConfig : Config
{
    [ConfigComment("前几次分享有奖励")]
    public readonly int GetAwardCount;
    [ConfigComment("奖励物品id")]
    public readonly int[] Awards;
    [ConfigComment("奖励物品数量")]
    public readonly int[] AwardCounts;

    public static ShareAwardConfig GetConfig()
    {
	    return ConfigManager.Instance.GetConfigFromDic<ShareAwardConfig>(1, null);
    }
}
