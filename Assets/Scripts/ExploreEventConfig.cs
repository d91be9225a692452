/*
 * Row for one explore event: its int type, type text, win and lose texts, and a typed view of the
 * type.
 */
using YoukiaCore;

public class ExploreEventConfig : Config {
    [ConfigCommentAttribute("类型")]
    public readonly int type;

    [ConfigCommentAttribute("类型描述")]
    public readonly string content;

    [ConfigCommentAttribute("事件成功描述")]
    public readonly string descWin;

    [ConfigCommentAttribute("事件失败描述")]
    public readonly string descLose;

    /// <summary>
    /// A plain cast, so an int with no matching enum member still comes back holding that number.
    /// </summary>
    public ExploreEventType eventType {
        get { return (ExploreEventType)type; }
    }
} // ExploreEventConfig
