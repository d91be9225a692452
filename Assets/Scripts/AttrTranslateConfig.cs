/*
 * Maps a server attribute name to a client attribute id, with a percent flag.
 */
using YoukiaCore;

public class AttrTranslateConfig : Config
{
    public readonly string serverAttrName;

    public readonly int clientAttrId;

    public readonly bool isPercentAttr;
}
