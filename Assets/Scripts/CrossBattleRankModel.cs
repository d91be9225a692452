/*
 * Caches cross-server leaderboard pages on the client. CrossBattleRankModel keeps one
 * CrossBattleRankData per combination of source type, rank type, season and round. It either hands
 * back a cached entry or requests the entry from CrossBattleNet, then stores or refreshes it when
 * the reply arrives. Each CrossBattleRankData parses the reply rows into personal or union row
 * objects, depending on its source type, and stamps the refresh time. Every row has five
 * positional fields: a rank, three names and a numeric value.
 */
using System.Collections.Generic;
using YoukiaCore;

public class CrossBattleRankData
{
    private CrossBattleRankType m_nRankType;                        //排行榜类型
    private CrossBattleRankSourceType m_nSourceType;                //来源类型
    private int m_nRound;                                           //轮次
    private int m_nSeason;                                          //赛季
    /// <summary>
    /// Set to now by every UpdateData call, including the one the constructor makes.
    /// </summary>
    private long m_nRefreshTime;                                    //刷新时间
    public CrossBattleRankType RankType { get { return m_nRankType; } }
    public CrossBattleRankSourceType SourceType { get { return m_nSourceType; } }
    public int Round { get { return m_nRound; } }
    public int Season { get { return m_nSeason; } }
    public long RefreshTime { get { return m_nRefreshTime; } }

    /// <summary>
    /// Only the list matching the source type is filled; the other one stays empty.
    /// </summary>
    private List<CrossBattleRankSpecPersonalData> m_nPersonalRankList = new List<CrossBattleRankSpecPersonalData>();
    private List<CrossBattleRankSpecUnionData> m_nUnionRankList = new List<CrossBattleRankSpecUnionData>();

    public List<CrossBattleRankSpecPersonalData> PersonalRankList { get { return m_nPersonalRankList; } }
    public List<CrossBattleRankSpecUnionData> UnionRankList { get { return m_nUnionRankList; } }

    /// <summary>
    /// The array is parsed at once, so the object is complete when created.
    /// </summary>
    public CrossBattleRankData(CrossBattleRankType rankType, CrossBattleRankSourceType sourceType, int season, int round, ErlArray array)
    {
        m_nSeason = season;
        m_nRankType = rankType;
        m_nSourceType = sourceType;
        m_nRound = round;
        UpdateData(array);
    }
    public void UpdateData(ErlArray array)
    {
        // Each update clears the list first, so a reply replaces the rows instead of adding to
        // them. A source type other than Person or Union leaves both lists as they are but still
        // updates RefreshTime.
        if (m_nSourceType == CrossBattleRankSourceType.Person)
        {
            m_nPersonalRankList.Clear();
            for (int i = 0; i < array.Value.Length; i++)
            {
                // Each row must be an ErlArray with at least five fields.
                var arrayData = array.Value[i] as ErlArray;
                CrossBattleRankSpecPersonalData spec = new CrossBattleRankSpecPersonalData(arrayData);
                m_nPersonalRankList.Add(spec);
            }
        }
        else if (m_nSourceType == CrossBattleRankSourceType.Union)
        {
            m_nUnionRankList.Clear();
            for (int i = 0; i < array.Value.Length; i++)
            {
                var arrayData = array.Value[i] as ErlArray;
                CrossBattleRankSpecUnionData spec = new CrossBattleRankSpecUnionData(arrayData);
                m_nUnionRankList.Add(spec);
            }
        }
        m_nRefreshTime = TimeKit.GetNowUnixTime();
    }
}


public class CrossBattleRankSpecUnionData
{
    private int m_nRank;                    //排名
    private string m_strUnionName;          //名字
    private string m_strLeaderName;         //前会长
    private string m_strBattleFieldName;    //所属战场
    private int m_nValue;                   //数值
    public int Rank { get { return m_nRank; } }
    public string UnionName { get { return m_strUnionName; } }
    public string LeaderName { get { return m_strLeaderName; } }
    public string BattleFieldName { get { return m_strBattleFieldName; } }
    public int Value { get { return m_nValue; } }

    public CrossBattleRankSpecUnionData(ErlArray array)
    {        
        // Rank and value go through GameUtils.Str2Int on each field's string form; the three names
        // are kept as strings.
        m_nRank = GameUtils.Str2Int(array.Value[0].getValueString());
        m_strUnionName = array.Value[1].getValueString();
        m_strLeaderName = array.Value[2].getValueString();
        m_strBattleFieldName = array.Value[3].getValueString();
        m_nValue = GameUtils.Str2Int(array.Value[4].getValueString());
    }
}

public class CrossBattleRankSpecPersonalData
{
    private int m_nRank;                    //排名
    private string m_strName;               //名字
    private string m_strUnionName;          //所属军团名字
    private string m_strBattleFieldName;    //所属战场
    private int m_nValue;                   //数值
    public int Rank { get { return m_nRank; } }
    public string Name { get { return m_strName; } }
    public string UnionName { get { return m_strUnionName; } }
    public string BattleFieldName { get { return m_strBattleFieldName; } }
    public int Value { get { return m_nValue; } }

    public CrossBattleRankSpecPersonalData(ErlArray array)
    {
        // Same five-field layout as the union row, with the player's name in place of the union
        // name.
        m_nRank = GameUtils.Str2Int(array.Value[0].getValueString());
        m_strName = array.Value[1].getValueString(); 
        m_strUnionName = array.Value[2].getValueString(); 
        m_strBattleFieldName = array.Value[3].getValueString(); 
        m_nValue = GameUtils.Str2Int(array.Value[4].getValueString());
    }
}

public class CrossBattleRankModel : ModelBase
{
    #region SingleTon
    private static CrossBattleRankModel m_Instance = null;
    public static CrossBattleRankModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CrossBattleRankModel();
            }
            return m_Instance;
        }
    }
    #endregion

    /// <summary>
    /// Searched linearly. Entries are only added or updated in place, never removed, and the list
    /// goes away with the instance on Dispose.
    /// </summary>
    private List<CrossBattleRankData> m_nRankListData = new List<CrossBattleRankData>();
    private int m_nRoundRefreshTime = 600;
    public CrossBattleRankModel() { }
    public override void Dispose()
    {
        base.Dispose();

        m_Instance = null;
    }

    public void OpenPanel()
    {
        FunctionGuide.Instance.GuideCrossBattleRank();
    }

    public void GetCrossBattleRankListData(CrossBattleRankSourceType sourceType, CrossBattleRankType type, int season, int round, CallBack<CrossBattleRankData> callBack)
    {
        // The round being fought right now (current season, current round, state Opened) is always
        // requested from the server, bypassing the cache.
        if (CrossBattleModel.Inst.CurSeasonOrder == season &&
            CrossBattleModel.Inst.CurGroundOrder == round &&
            CrossBattleModel.Inst.CurState == CrossBattleState.Opened)
        {
            SendGetCrossBattleRankData(sourceType,type, season, round, callBack);
            return;
        }

        // Otherwise a cached entry is handed back synchronously, but only when CrossBattleModel
        // also knows that round. A missing entry or an unknown round leads to a request.
        CrossBattleRankData data = GetRankListDataBySourceTypeAndRankType(sourceType, type, season, round);
        if (data == null)
        {
            SendGetCrossBattleRankData(sourceType,type, season, round, callBack);
        }
        else
        {
            CrossBattleRound crossBattleRoundData = CrossBattleModel.Inst.GetRoundData(round);
            if (crossBattleRoundData != null)
            {
                // The cached path invokes callBack directly, with no null check.
                callBack(data);
            }
            else
            {
                SendGetCrossBattleRankData(sourceType,type, season, round, callBack);
            }
        }
    }

    /// <summary>
    /// 发送协议，请求一个排行榜的数据
    /// </summary>
    private void SendGetCrossBattleRankData(CrossBattleRankSourceType sourceType, CrossBattleRankType type, int season, int round, CallBack<CrossBattleRankData> back)
    {        
        // An unmatched source and type pair yields rankId 0, which is sent as is.
        int rankId = GetRankIdByType(sourceType,type);
        GameNetBase.getNet<CrossBattleNet>().SendGetMyServerRankList(rankId, 1, 100, season, round, delegate (ErlArray array) {
            // The cache is searched again inside the reply, so two requests for the same key still
            // end up as one entry updated in place. Callers that kept the object see the new rows.
            CrossBattleRankData rankData = GetRankListDataBySourceTypeAndRankType(sourceType, type, season, round);
            if (rankData == null)
            {
                rankData = new CrossBattleRankData(type, sourceType, season, round, array);
                m_nRankListData.Add(rankData);
            }
            else
            {
                rankData.UpdateData(array);
            }
            if (back != null)
            {
                back(rankData);
            }
        });
    }

    /// <summary>
    /// Fixed mapping from (source, type) to a server rank id. Person and Union each map six rank
    /// types; any other combination returns 0. Example: Union with GroupScore gives 901.
    /// </summary>
    public int GetRankIdByType(CrossBattleRankSourceType sourceType, CrossBattleRankType type)
    {
        int rankId = 0;
        if (sourceType == CrossBattleRankSourceType.Person)
        {
            if (type == CrossBattleRankType.Score)
            {
                rankId =  8;
            }
            else if (type == CrossBattleRankType.AttackCity)
            {
                rankId = 10;
            }
            else if (type == CrossBattleRankType.Feats)
            {
                rankId  = 12;
            }
            else if (type == CrossBattleRankType.GroupScore)
            {
                rankId = 801;
            }
            else if (type == CrossBattleRankType.GroupAttackCity)
            {
                rankId = 1001;
            }
            else if (type == CrossBattleRankType.GroupFeats)
            {
                rankId = 1201;
            }
        }
        else if (sourceType == CrossBattleRankSourceType.Union)
        {
            if (type == CrossBattleRankType.Score)
            {
                rankId =  9;
            }
            else if (type == CrossBattleRankType.AttackCity)
            {
                rankId = 11;
            }
            else if (type == CrossBattleRankType.Feats)
            {
                rankId = 13;
            }
            else if (type == CrossBattleRankType.GroupScore)
            {
                rankId =901 ;
            }
            else if (type == CrossBattleRankType.GroupAttackCity)
            {
                rankId = 1101;
            }
            else if (type == CrossBattleRankType.GroupFeats)
            {
                rankId =  1301;
            }
        }
        return rankId;
    }

    private CrossBattleRankData GetRankListDataBySourceTypeAndRankType(CrossBattleRankSourceType sourceType, CrossBattleRankType type, int season, int round)
    {
        for (int i = 0; i < m_nRankListData.Count; i++)
        {
            // All four of type, source, round and season must match; the first match is returned.
            if (m_nRankListData[i].RankType == type &&
                m_nRankListData[i].SourceType == sourceType &&
                m_nRankListData[i].Round == round &&
                m_nRankListData[i].Season == season)
            {
                return m_nRankListData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Reports whether a cross-server season has ever run, as read from CrossBattleModel.
    /// </summary>
    public bool ChechMysteriousShopOpen()
    {
        return CrossBattleModel.Inst.m_bHasEverOpened;
    }
}
