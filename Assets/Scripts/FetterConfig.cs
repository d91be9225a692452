/*
 * Row holding a hero name and an array of long ids for its bond items.
 */
using YoukiaCore;
/// <summary>
/// 羁绊基础表（用于存储羁绊Icon及羁绊条目的对应）
/// </summary>
public class FetterConfig : Config {
    [ConfigCommentAttribute("英雄名字")]
    public readonly string name;

    [ConfigCommentAttribute("羁绊条目的id")]
    public readonly long[] fetterItemArray;
} // FetterConfig
