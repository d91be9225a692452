/*
 * Row pairing an explore type number with its text.
 */
using YoukiaCore;

public class ExploreTypeConfig : Config {
    [ConfigCommentAttribute("事件描述")]
    public readonly string content;

    [ConfigCommentAttribute("事件类型")]
    public readonly int type;
} // ExploreTypeConfig
