/*
 * One story step: item type, a handler name with string parameters, a delay before the next event,
 * and int battle pause and trigger settings.
 */
using LitJson;
using YoukiaCore;


public class GameStoryItemConfig : Config {
     public readonly int StoryItemType;
     public readonly string HandleMethod;
     public readonly string[] MethodPars;
     public readonly float NextEventDelayTime;
     public readonly int IsNeedPauseBattle;
     public readonly int EventTrigger;
} // GameStoryItemConfig
