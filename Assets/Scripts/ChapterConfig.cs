/*
 * Describes one chapter: ids of the previous and next chapters, star counts, display assets,
 * position, text, open conditions and a mini map area.
 */
using YoukiaCore;

public class ChapterConfig : Config {
    public readonly long lastCId;
    public readonly long nextCId;
    public readonly long extId;
    public readonly string name;
    public readonly string style;
    public readonly int[] StarCountArray;
    public readonly int needStarCount;
    public readonly string BackIcon;
    public readonly string icon;
    public readonly float[] localPosition;
    public readonly string desc;
    public readonly string[] openCon;
    [ConfigCommentAttribute("章节小地图区域")]
    public readonly string miniMap;

} // ChapterConfig
