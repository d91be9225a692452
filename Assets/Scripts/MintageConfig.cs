/*
 * Row with a level, a ratio and a time value.
 */
using YoukiaCore;

public class MintageConfig : Config {
    public readonly int level;
    public readonly int ratio;
    public readonly int time;
} // MintageConfig
