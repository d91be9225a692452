using System;
using System.Collections.Generic;
public class CrossBattleSeasonData
{
    private int                                     m_nSeason; // 赛季数
    private CrossBattleRankType                     m_nRankType; // 排行榜类型
    private int                                     m_nRound; // -1表示这个赛季的数据 0~4表示某轮数据
    private int                                     m_nPersonalRank; // 个人排名
    private int                                     m_nUnionRank; // 联盟排名
    private int                                     m_nUnionMemberRank; // 盟员排名
    /// <summary>
    /// Null until InitCityInfo runs; each call replaces the list with a fresh one holding one
    /// parsed id per array element.
    /// </summary>
    private List<long>                              m_nUnionOccupyCity; // 被联盟占领的城市
    private List<long>                              m_nUnionOccupyResourceSid; // 被联盟占领的资源点

    /// <summary>
    /// These three lists stay null until their matching Init method is called, so callers should
    /// check the IsInit flags before reading them.
    /// </summary>
    private List<CrossBattleSeasonPersonalData>     m_nPersonalRankList = null; // 个人排行榜
    private List<CrossBattleSeasonUnionData>        m_nUnionRankList = null; // 联盟排行榜
    private List<CrossBattleSeasonPersonalData>     m_nUnionMemberRankList = null; // 联盟成员排行榜

    private long                                    m_nRefreshTime; // 个人排行加上时间，由于可能请求后会修改做个限制

    /// <summary>
    /// Each flag is set only as the last step of its Init method, so it stays false if parsing
    /// throws partway through.
    /// </summary>
    private bool                                    m_bInitPersonalRank = false; // 是否已经初始化了个人排行
    private bool                                    m_bInitUnionRank = false; // 是否已经初始化了联盟排行
    private bool                                    m_bInitUnionMemberRank = false; // 是否已经初始化了盟员排行

    private bool                                    m_bInitCityInfo = false; // 是否已经初始化了城市情况
    private bool                                    m_bInitResoureceInfo = false; // 是否已经初始化了资源点情况


    public int Season
    {
        get { return this.m_nSeason; }
    }
    public CrossBattleRankType RankType
    {
        get { return this.m_nRankType; }
    }
    public bool IsAllSeasonData
    {
        get
        {
            return this.m_nRound == 0;
        }
    }
    public int Round
    {
        get { return this.m_nRound; }
    }
    public int PersonalRank
    {
        get { return this.m_nPersonalRank; }
    }
    public int UnionRank
    {
        get { return this.m_nUnionRank; }
    }
    public int UnionMemberRank
    {
        get { return this.m_nUnionMemberRank; }
    }
    public List<long> UnionOccupyCity
    {
        get { return this.m_nUnionOccupyCity; }
    }
    public List<long> UnionOccupyResourceSid
    {
        get { return this.m_nUnionOccupyResourceSid; }
    }
    public List<CrossBattleSeasonPersonalData> PersonalRankList
    {
        get { return m_nPersonalRankList; }
    }
    public List<CrossBattleSeasonUnionData> UnionRankList
    {
        get { return m_nUnionRankList; }
    }
    public List<CrossBattleSeasonPersonalData> UnionMemberRankList
    {
        get { return m_nUnionMemberRankList; }
    }
    public long RefreshTime
    {
        get { return m_nRefreshTime; }
    }
    public bool IsInitPersonalRank
    {
        get { return m_bInitPersonalRank; }
    }
    public bool IsInitUnionRank
    {
        get { return m_bInitUnionRank; }
    }
    public bool IsInitUnionMemberRank
    {
        get { return m_bInitUnionMemberRank; }
    }
    public bool IsInitCityInfo
    {
        get { return m_bInitCityInfo; }
    }
    public bool IsInitResoureceInfo
    {
        get { return m_bInitResoureceInfo; }
    }



    /// <summary>
    /// Only records which ranking, season and round this object holds; the rank lists and
    /// occupation lists are filled later by the Init methods.
    /// </summary>
    public CrossBattleSeasonData(CrossBattleRankType rankType, int season, int round)
    {
        m_nRankType = rankType;
        m_nSeason = season;
        m_nRound = round;
    }

    // 设置个人排行数据
    public void InitPersonalInfo(ErlArray array)
    {
        // A new list is made on every call, so calling again replaces earlier entries rather than
        // appending to them.
        m_nPersonalRankList = new List<CrossBattleSeasonPersonalData>();
        // Element 0 holds this player's own rank as a string; element 1 is a nested array with one
        // sub-array per ranking entry.
        m_nPersonalRank = GameUtils.Str2Int(array.Value[0].getValueString());
        // The cast assumes element 1 is an ErlArray; any other element type makes the cast throw
        // InvalidCastException before any entry is added.
        ErlArray arr = (ErlArray)array.Value[1];

        for (int i = 0; i < arr.Value.Length;i++ )
        {
            // Each sub-array is parsed by the personal entry constructor, which reads five fields;
            // list order follows the order of the incoming array.
            CrossBattleSeasonPersonalData data = new CrossBattleSeasonPersonalData((ErlArray)arr.Value[i]);
            m_nPersonalRankList.Add(data);
        }

        m_bInitPersonalRank = true;
    }

    // 设置盟友排行数据
    public void InitUnionMemberInfo(ErlArray array)
    {
        m_nUnionMemberRankList = new List<CrossBattleSeasonPersonalData>();
        // Element 0 is the member rank and element 1 the member entries; the list is rebuilt from
        // scratch on each call.
        m_nUnionMemberRank = GameUtils.Str2Int(array.Value[0].getValueString());
        ErlArray arr = (ErlArray)array.Value[1];

        for (int i = 0; i < arr.Value.Length; i++)
        {
            // Entries use the same five-field layout as the personal ranking.
            CrossBattleSeasonPersonalData data = new CrossBattleSeasonPersonalData((ErlArray)arr.Value[i],true);
            m_nUnionMemberRankList.Add(data);
        }

        m_bInitUnionMemberRank = true;
    }

    // 设置联盟排行数据
    public void InitUnionInfo(ErlArray array)
    {
        m_nUnionRankList = new List<CrossBattleSeasonUnionData>();
        // Element 0 is the union's own rank; element 1 holds the union entries, each parsed by
        // CrossBattleSeasonUnionData.
        m_nUnionRank = GameUtils.Str2Int(array.Value[0].getValueString());
        ErlArray arr = (ErlArray)array.Value[1];

        for (int i = 0; i < arr.Value.Length; i++)
        {
            CrossBattleSeasonUnionData data = new CrossBattleSeasonUnionData((ErlArray)arr.Value[i]);
            m_nUnionRankList.Add(data);
        }

        m_bInitUnionRank = true;
    }

    // 城市占领详情
    public void InitCityInfo(ErlArray array)
    {
        m_nUnionOccupyCity = new List<long>();
        for (int i = 0; i < array.Value.Length; i++)
        {
            // Each element is read as a string and converted to long; an empty array leaves an
            // empty list, and the flag is still set.
            m_nUnionOccupyCity.Add(GameUtils.Str2Long(array.Value[i].getValueString()));
        }
        m_bInitCityInfo = true;
    }

    // 资源点占领详情
    public void InitResourceInfo(ErlArray array)
    {
        m_nUnionOccupyResourceSid = new List<long>();
        for (int i = 0; i < array.Value.Length; i++)
        {
            // Same parsing as InitCityInfo, applied to the occupied resource point ids.
            m_nUnionOccupyResourceSid.Add(GameUtils.Str2Long(array.Value[i].getValueString()));
        }
        m_bInitResoureceInfo = true;
    }
}

public class CrossBattleSeasonPersonalData
{
    private int m_nRank;                                    // 玩家在该排行榜的排名顺位
    private string m_strName;                               // 玩家的名字
    private string m_strServerName;                         // 玩家的服务器名
    private int m_nValue;                                   // 该排行对于的值，积分，捐献等
    /// <summary>
    /// Identifier taken from the fifth field, kept as the raw string without conversion.
    /// </summary>
    private string m_nUid;

    public int Rank
    {
        get { return m_nRank; }
    }
    public string Name
    {
        get { return m_strName; }
    }
    public string ServerName
    {
        get { return m_strServerName; }
    }
    public int Value
    {
        get { return m_nValue; }
    }
    public string Uid
    {
        get { return m_nUid; }
    }

    public CrossBattleSeasonPersonalData(ErlArray array,bool bIsUnion = false)
    {
        // Fields are read in a fixed order by a running index: rank, name, value, server name,
        // uid; the value comes before the server name.
        int nIndex = 0;
        // Str2Int converts the rank and value fields; the name, server name and uid strings are
        // stored as received.
        m_nRank = GameUtils.Str2Int(array.Value[nIndex++].getValueString());
        m_strName = array.Value[nIndex++].getValueString();
        m_nValue = GameUtils.Str2Int(array.Value[nIndex++].getValueString());
        m_strServerName = array.Value[nIndex++].getValueString();
        m_nUid = array.Value[nIndex++].getValueString();

        // 去掉服务器头衔
        if (m_strName.IndexOf('(') > 0)
        {
            // Cuts everything from the first '(' onward, e.g. "Alice(S3)" becomes "Alice"; the > 0
            // test leaves a name that starts with '(' unchanged, so this step never empties it.
            m_strName = m_strName.Remove(m_strName.IndexOf('('));
        }
    }
}

public class CrossBattleSeasonUnionData
{

    private int m_nRank;                                        // 玩家在该排行榜的排名顺位
    private string m_strUnionName;                              // 玩家的名字
    private string m_strServerName;                             // 玩家的服务器名
    private int m_nValue;                                       // 该排行对于的值，积分，捐献等
    private string m_nUid;

    public int Rank
    {
        get { return m_nRank; }
    }
    public string UnionName
    {
        get { return m_strUnionName; }
    }
    public string ServerName
    {
        get { return m_strServerName; }
    }
    public int Value
    {
        get { return m_nValue; }
    }
    public string Uid
    {
        get { return m_nUid; }
    }

    public CrossBattleSeasonUnionData(ErlArray array)
    {
        int nIndex = 0;
        // Same field order as the personal entry, with the union name in the name slot.
        m_nRank = GameUtils.Str2Int(array.Value[nIndex++].getValueString());
        m_strUnionName = array.Value[nIndex++].getValueString();
        m_nValue = GameUtils.Str2Int(array.Value[nIndex++].getValueString());
        m_strServerName = array.Value[nIndex++].getValueString();
        m_nUid = array.Value[nIndex++].getValueString();

        // 去掉服务器头衔
        if (m_strUnionName.IndexOf('(') > 0)
        {
            // Trims the union name the same way, from the first '(' at an index above zero.
            m_strUnionName = m_strUnionName.Remove(m_strUnionName.IndexOf('('));
        }
    }
}
