/*
 * Row for one level: links to neighbour levels and its chapter, display and scene data, map
 * position, music and time, star, times and reset limits, costs, helpers, star conditions, shown
 * enemies and boss, an award id and exp.
 */
using LitJson;
using YoukiaCore;



public class LevelConfig : Config {
    public readonly long lastId;
    public readonly long nextId;
    public readonly long extId;

    public readonly long chapterId;
    public readonly long chapterIndex;

    public readonly string name;
    public readonly string icon;
    public readonly string desc;
    public readonly string dropName;
    public readonly int monsterLv;
    /// <summary>
    /// Held as the eSceneType enum itself, while the other type-like fields in these rows are plain
    /// ints.
    /// </summary>
    public readonly eSceneType type;
    public readonly int country;
    public readonly int openLevel;

    public readonly int order;

    public readonly float positionX;
    public readonly float positionY;

    /// <summary>
    /// 关卡类型
    /// </summary>
    public readonly string cType;

    /// <summary>
    /// 关卡资源
    /// </summary>
    public readonly string modelResBg;
    public readonly string modelRes;

    public readonly string miniMap;

    /// <summary>
    /// 推荐战力
    /// </summary>
    public readonly string recommondFighting;

    public readonly string music;
    public readonly float time;

    public readonly int maxStar;
    public readonly int maxTimes;
    public readonly int maxResetTimes;
    /// <summary>
    /// cost is an int array, while costPve and strength below are single ints.
    /// </summary>
    public readonly int[] cost;

    public readonly int costPve;
    public readonly int strength;

    public readonly string[] helperSids;
    public readonly string[] starCondition;
    public readonly long AwardSid;
    public readonly string[] showEnemys;
    public readonly string showBoss;
    public readonly int Exp;
} // LevelConfig
