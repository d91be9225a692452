/*
 * Row with an unlock level, type, name and attribute string grid.
 */
using YoukiaCore;

public class LordMansionConfig : Config {
    public readonly int unlockLv;
    public readonly int type;
    public readonly string name;
    public readonly string[][] attr;
} // LordMansionConfig
