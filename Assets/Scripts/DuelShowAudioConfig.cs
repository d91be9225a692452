/*
 * Holds a duel role's weapon type and entrance-pose sound id; DemoCinemaBridge looks up these rows
 * by role id.
 */
using YoukiaCore;


/// <summary>
/// DuelShowAudioConfig.cs
/// 单挑亮相动作音效配置数据
/// 2016/03/29
/// </summary>
public class DuelShowAudioConfig : Config
{
    [ConfigCommentAttribute("单挑所用的武器类型 1.轻武器 2.长武器 3.重武器")]
    public readonly int WeaponType;

    [ConfigCommentAttribute("亮相动作音效id")]
    public readonly long AudioId;

}
