/// <summary>
/// BattleViewConfig.cs
/// BattleViewConfig
/// 2016/09/27 19:48
/// </summary>
using UnityEngine;
using YoukiaCore;

public class BattleViewConfig : Config
{
    //--------------------------------------------------配置静态数据(会从配表中填充数据)------------------------
    public readonly string SceneConfig;

    public readonly string SceneName;

    /// <summary>
    /// DemoCinemaBridge passes this path to DuelSceneAudioConfig.GetClopId to pick the duel's hoof
    /// and neigh sounds for this scene.
    /// </summary>
    public readonly string ScenePath;

    [ConfigCommentAttribute("场景相对应的音效（循环播放）")]
    public readonly string AudioPath;

    [ConfigCommentAttribute("城楼牌匾名")]
    public readonly string Tablets;
}
