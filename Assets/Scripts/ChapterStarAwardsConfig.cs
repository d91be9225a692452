/*
 * One star award row for a chapter, with its awards held as nested long arrays.
 */
using YoukiaCore;

public class ChapterStarAwardsConfig : Config {
    public readonly long chapterId;
    public readonly string gear;
    public readonly string starNum;
    public readonly long[][] awards;
} // ChapterStarAwardsConfig
