/*
 * Row for a chapter with name, text, icon and a long array of levels.
 */
using YoukiaCore;


public class SociatyChapterConfig : Config {
    public readonly string name;
    public readonly string desc;
    public readonly string icon;

    public readonly long[] levels;

} // SociatyChapterConfig
