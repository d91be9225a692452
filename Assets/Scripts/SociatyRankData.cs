/*
 * Plain data holders for rank lists, with no logic. RankData carries the order, type and uid
 * shared by every entry. The subclasses add fields for the player's own ranking, individual
 * players, Sociaty entries, the daily limited-time recruit list and the world boss list.
 */
using System;
using YoukiaUnity;

public class RankData
{
    public int Order;
    public int Type;
    public Int64 UID;
}

public class SelfRankData : RankData
{
    public int CurrentRanking;
    public int YesterdayRanking;
    public int CurrentValue;
}

public class PersonalRankData : RankData
{
    /// <summary>
    /// A separate field from the inherited UID, so setting one leaves the other unchanged.
    /// </summary>
    public Int64 Uid;
    public string Name;
    public string Icon;
    public int Country;
    public Int64 SociatyUid;
    public string SociatyName;
    public int SociatyFlag;
    public string SociatyPresidentName;
    public int ReferCount;
}

public class SociatyRankData : RankData
{
    public string Name;
    public int Country;
    public int Flag;
    public int MemberCount;
    public int ReferCount;
    public int CityCount;
    public string CommanderName;
    public int Level;
    public int Power;
}

//每日限时征召数据
public class LimitTimeRecruitRankData : RankData
{
    public string name;
    public PlayerCountry country;
    /// <summary>
    /// Here a string, while PersonalRankData.SociatyUid is an Int64.
    /// </summary>
    public string sociatyUid;
    public string sociatyName;
    public int num;
}

//世界BOSS数据
public class MapBossRankData : RankData
{
    public string sociatyUid;
    public string sociatyName;
    public PlayerCountry country;
    public int sociatyLv;
    public int sociatyFlag;
    public int num;
}
