/*
 * Places a story at a level, bout and wave, with trigger conditions, the ids of its story items
 * and a BGM stop flag.
 */
using YoukiaCore;

public class GameStoryConfig : Config {
     public readonly long LevelId;
     public readonly int BoutId;
     public readonly int WaveIndex;
     public readonly int HasNext;
     public readonly string[] TriggerCondition;
     public readonly long[] StoryItemList;
     public readonly bool IsNeedStopBGM;
} // GameStoryConfig
