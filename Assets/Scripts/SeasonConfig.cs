/*
 * Row for one season: name, text, an attr id, a day count, icon, map effect path, audio ids,
 * environment audio with its position, map resource and icon folders, night hours and night gray
 * levels.
 */
using YoukiaCore;

public class SeasonConfig : Config {
    public readonly string name;
    public readonly string desc;
    public readonly long attr;
    public readonly int day;
    public readonly string icon;
    public readonly string mapEffectPath;
    /// <summary>
    /// Held as long values despite the Path names, unlike the string path fields.
    /// </summary>
    public readonly long mapAudioPath;
    public readonly long mainAudioPath;

    [ConfigCommentAttribute("主城四季对应环境音效")]
    public readonly long mainAudioEnvirPath;

    [ConfigCommentAttribute("主城四季对应环境音效位置")]
    public readonly float[] mainAudioEnvirPosition;

    [ConfigCommentAttribute("大地图四季对应资源目录")]
    public readonly string mapResPath;

    [ConfigCommentAttribute("大地图UIIcon对应资源目录")]
    public readonly string mapIconPath;

    [ConfigCommentAttribute("夜晚时段")]
    public readonly string[] nightTime;

    [ConfigCommentAttribute("夜晚贴图灰度[地表][建筑]")]
    public readonly int[] nightLightLevel;
} // SeasonConfig
