/*
 * Maps a duel scene path to its hoof and neigh sound ids. GetClopId scans every row and returns
 * the first whole row whose ScenePath equals the path, or null when none match.
 */
using YoukiaCore;

/// <summary>
/// DuelSceneAudioConfig.cs
/// 单挑场景配置数据
/// 2016/03/29
/// </summary>
public class DuelSceneAudioConfig : Config
{
    [ConfigCommentAttribute("关联场景路径")]
    public readonly string ScenePath;

    [ConfigCommentAttribute("关联马蹄声ID")]
    public readonly long ClopId;

    [ConfigCommentAttribute("关联马嘶吼声ID")]
    public readonly long WhinnyId;

    public static DuelSceneAudioConfig GetClopId(string path)
    {
        var configs = ConfigManager.Instance.GetConfigDic<DuelSceneAudioConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            if (path == configs[i].ScenePath)
            {
                return configs[i];
            }
        }
        return null;
    }

}
