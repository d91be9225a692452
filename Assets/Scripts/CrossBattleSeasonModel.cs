/*
 * Client-side model for the cross-server battle season. It is a lazily created singleton that
 * caches ranking, city and resource progress data per season, round and rank type, reads reward
 * amounts from config tables, and tracks whether the end-of-battle result and effect windows still
 * need to be shown. The public Get...List methods check the cache and either return a cached
 * CrossBattleSeasonData at once or call a private Send... method. That method's network callback
 * finds or creates the cache entry, fills the requested part and passes the entry on. Entries for
 * the current season and round are refetched on every call, so live boards stay fresh, while
 * finished rounds are served from memory.
 */
using Engine;
using System.Collections.Generic;
using YoukiaCore;

public class CrossBattleSeasonModel : ModelBase
{
    /// <summary>
    /// Cache of every board fetched so far, identified by Season, Round and RankType. Entries are
    /// added by the Send... callbacks and are never removed, so the list grows by one entry per
    /// distinct key requested.
    /// </summary>
    private List<CrossBattleSeasonData> m_nSeasonDataList = new List<CrossBattleSeasonData>();          // 从服务器获取的排行数据
    private List<CrossBattleSeasonPersonalRankAwardConfig> m_nSeasonPersonalRankAward = new List<CrossBattleSeasonPersonalRankAwardConfig>();  // 赛季个人排名奖励
    private List<CrossBattleSeasonUnionRankAwardConfig> m_nSeasonUnionRankAward = new List<CrossBattleSeasonUnionRankAwardConfig>();            // 赛季联盟排名奖励
    private List<CrossBattleRoundUnionRankAwardConfig> m_nRoundUnionRankAward = new List<CrossBattleRoundUnionRankAwardConfig>();               // 一轮联盟排名奖励
    private List<CrossBattleRoundPerosonalRankAwardConfig> m_nRoundPersonalRankAward = new List<CrossBattleRoundPerosonalRankAwardConfig>();     // 一轮个人排名奖励
    private List<CrossBattleRoundPersonalScoreAwrdConfig> m_nRoundPersonalScoreAward = new List<CrossBattleRoundPersonalScoreAwrdConfig>();     // 一轮个人积分奖励

    /// <summary>
    /// Created on first access to Instance. Dispose sets it back to null, so the next access builds
    /// a new model and rereads all config tables.
    /// </summary>
    private static CrossBattleSeasonModel m_Instance = null;  // 单例
    public static CrossBattleSeasonModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CrossBattleSeasonModel();
            }
            return m_Instance;
        }
    }

    // 每个排行榜获取50个排名
    private int GET_UNION_RANK_MAX_NUM = 50;

    // 每个排行榜获取100个个人排名
    private int GET_PERSONAL_RANK_MAX_NUM = 100;


    // 保护粮草数量
    private int m_nProtectForageNum = -1;

    // 是否是马上需要显示的界面
    private static bool m_bNeedShowResultView = false;
    /// <summary>
    /// Both flags are static, so unlike the cached lists they keep their values when the instance
    /// is disposed and rebuilt.
    /// </summary>
    private static bool m_bNeedShowEffectView = false;

    // 获得终极乌巢的积分冷却消减时间
    private long m_nWuChaoEnableAttackTime;

    /// <summary>
    /// Copies each award config collection into a list once, in the collection's enumeration order,
    /// which the award lookups below depend on. The Wuchao cooldown is parsed from its global def
    /// here and is not reread later.
    /// </summary>
    public CrossBattleSeasonModel()
    {
        m_nSeasonUnionRankAward = new List<CrossBattleSeasonUnionRankAwardConfig>(YoukiaCore.ConfigManager.Instance.GetConfigDic<CrossBattleSeasonUnionRankAwardConfig>());
        m_nSeasonPersonalRankAward = new List<CrossBattleSeasonPersonalRankAwardConfig>(YoukiaCore.ConfigManager.Instance.GetConfigDic<CrossBattleSeasonPersonalRankAwardConfig>());
        m_nRoundUnionRankAward = new List<CrossBattleRoundUnionRankAwardConfig>(YoukiaCore.ConfigManager.Instance.GetConfigDic<CrossBattleRoundUnionRankAwardConfig>());
        m_nRoundPersonalRankAward = new List<CrossBattleRoundPerosonalRankAwardConfig>(YoukiaCore.ConfigManager.Instance.GetConfigDic<CrossBattleRoundPerosonalRankAwardConfig>());
        m_nRoundPersonalScoreAward = new List<CrossBattleRoundPersonalScoreAwrdConfig>(YoukiaCore.ConfigManager.Instance.GetConfigDic<CrossBattleRoundPersonalScoreAwrdConfig>());
        m_nWuChaoEnableAttackTime = GameUtils.Str2Long(GameUtils.GetGlobalDef(GlobalDef.WuChaoAttackColdTime));
    }

    public void OpenPanel()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleSeasonWindow);
    }

    public void OpenRankPanel(CrossBattleRankSourceType type)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleSeasonGroupRankWindow, type);
    }

    public void OpenAwardPanel()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleSeasonAwardWindow);
    }

    public bool IsNeedShowEffectView()
    {
        return m_bNeedShowEffectView;
    }

    public bool IsNeedShowResultView()
    {
        return m_bNeedShowResultView;
    }

    /// <summary>
    /// The result flag is cleared after the window is opened, so IsNeedShowResultView returns false
    /// from then on.
    /// </summary>
    public void OpenResultView(CallBack back)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleResultWindow, back);
        m_bNeedShowResultView = false;
    }


    /// <summary>
    /// Clears only the effect flag and leaves the result flag unchanged.
    /// </summary>
    public void OpenResultEffectView()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleEndWindow);
        m_bNeedShowEffectView = false;
    }

    public string GetEffectPath()
    {
        return "Effect/Ui_effect/mingjingshoubing_effect/mingjinshoubing_effect";
    }

    public void CrossBattleOver()
    {
        // 不参加公会战，不触发
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return;
        }

        // Both flags are set before branching, so a pending result view is recorded whichever path
        // runs below.
        m_bNeedShowResultView = true;
        m_bNeedShowEffectView = true;


        // 查询结果，在本服才显示
        if (CrossBattleModel.Inst.IsInServer)
        {
            // Opening the effect view here clears the effect flag, but the result flag stays true.
            OpenResultEffectView();
        }
        // 跨服界面抛出事件，关闭所有窗口
        else
        {
            // Both flags stay set on this path, so the IsNeedShow... methods keep returning true
            // until the matching Open... method runs.
            Main.Inst.GlobalEvent.DispatchEvent(eName.CrossBattleEnd);
        }
    }

    // 获得终极乌巢攻击冷却时间
    public long GetRemainEnableAttackWuchaoTime()
    {
        long nTime = YoukiaCore.TimeKit.GetSecondTime();
        // Attacks unlock m_nWuChaoEnableAttackTime before the battle ends. Example: open 1000,
        // duration 3600, cooldown 600 gives an unlock at 4000, so at time 3900 this returns 100
        // and at 4001 it returns -1.
        return CrossBattleModel.Inst.CurOpenTime + CrossBattleModel.Inst.CurDurationTime - m_nWuChaoEnableAttackTime - nTime;
    }

    // 检查是否可以攻击乌巢
    public bool CheckEnableAttackWuChao()
    {
        // The comparison is strict, so at the exact unlock moment the remaining time is 0 and the
        // result is still false.
        return GetRemainEnableAttackWuchaoTime() < 0;
    }

    // 获取个人排名，1，获取本服内的列表，2获取跨服清空,3获取排名自己
    public void GetCrossBattleSeasonPersonRankList(CrossBattleRankType type, int season, int round, bool isOnlyShowUnionMember, CallBack<CrossBattleSeasonData> back)
    {
        // The lookup matches season, round and type exactly, so each round has its own cache
        // entry.
        CrossBattleSeasonData data = GetSeasonRoundDataBySeasonAndRound(season, round, type);
        // 之前没有请求到该排行榜数据
        if (data == null)
        {
            // Both branches forward the freshly filled entry. The member-only or full list is
            // chosen inside SendGetCrossBattleRankData by the isOnlyShowUnionMember argument.
            SendGetCrossBattleRankData(CrossBattleRankSourceType.Person, type, season, round, isOnlyShowUnionMember, (CrossBattleSeasonData newData) => {
                if (isOnlyShowUnionMember)
                {
                    back(newData);
                }
                else
                {
                    back(newData);
                }
            });
        }
        else
        {
            // 之前没有请求到该排行榜数据
            if (isOnlyShowUnionMember)
            {
                // The member-only list has its own loaded flag, so it can be cached alongside the
                // full personal ranking in the same entry.
                if (!data.IsInitUnionMemberRank || CheckIsCurSeasonAndCurRound(season, round))
                {
                    SendGetCrossBattleRankData(CrossBattleRankSourceType.Person, type, season, round, isOnlyShowUnionMember, (CrossBattleSeasonData newData) => {
                        back(newData);
                    });
                }
                else
                {
                    back(data);
                }
            }
            // 之前没有请求到该排行榜数据或者当前轮排行需要每次都更新
            else
            {
                // A request is made when the full list was never loaded, or when this is the live
                // current round.
                if (!data.IsInitPersonalRank || CheckIsCurSeasonAndCurRound(season, round))
                {
                    SendGetCrossBattleRankData(CrossBattleRankSourceType.Person, type, season, round, isOnlyShowUnionMember, (CrossBattleSeasonData newData) => {
                        back(newData);
                    });
                }
                else
                {
                    back(data);
                }
            }
        }

    }

    /// <summary>
    /// Union ranking with the same caching rule as the personal ranking, using IsInitUnionRank as
    /// the loaded flag.
    /// </summary>
    public void GetCrossBattleSeasonUnionRankList(CrossBattleRankType type, int season, int round, CallBack<CrossBattleSeasonData> back)
    {
        CrossBattleSeasonData data = GetSeasonRoundDataBySeasonAndRound(season, round, type);

        if (data == null)
        {
            SendGetCrossBattleRankData(CrossBattleRankSourceType.Union, type, season, round, false, (CrossBattleSeasonData newData) => {
                back(newData);
            });
        }
        else
        {
            // 之前没有请求到该排行榜数据或者当前轮排行需要每次都更新
            if (!data.IsInitUnionRank || CheckIsCurSeasonAndCurRound(season, round))
            {
                SendGetCrossBattleRankData(CrossBattleRankSourceType.Union, type, season, round, false, (CrossBattleSeasonData newData) => {
                    back(newData);
                });
            }
            else
            {
                back(data);
            }
        }
    }

    /// <summary>
    /// City occupation info is stored on the GroupScore entry for the season and round, so it
    /// shares a cache entry with the group score ranking.
    /// </summary>
    public void GetCrossBattleSeasonCityInfoList(int season,int round, CallBack<CrossBattleSeasonData> back)
    {
        CrossBattleSeasonData data = GetSeasonRoundDataBySeasonAndRound(season, round, CrossBattleRankType.GroupScore);
        if (data == null)
        {
            SendGetCrossBattleProgress(CrossBattleSeasonOccupyType.City,season, round, (CrossBattleSeasonData newData) => {
                back(newData);
            });
        }
        else
        {
            if (!data.IsInitCityInfo || CheckIsCurSeasonAndCurRound(season, round))
            {
                SendGetCrossBattleProgress(CrossBattleSeasonOccupyType.City, season, round, (CrossBattleSeasonData newData) => {
                    back(newData);
                });
            }
            else
            {
                back(data);
            }
        }
    }

    /// <summary>
    /// The same as the city list but for resource points. It uses IsInitResoureceInfo and the same
    /// GroupScore entry.
    /// </summary>
    public void GetCrossBattleSeasonResourceInfoList(int season,int round, CallBack<CrossBattleSeasonData> back)
    {
        CrossBattleSeasonData data = GetSeasonRoundDataBySeasonAndRound(season, round, CrossBattleRankType.GroupScore);
        if (data == null)
        {
            SendGetCrossBattleProgress(CrossBattleSeasonOccupyType.Resource, season, round, (CrossBattleSeasonData newData) => {
                back(newData);
            });
        }
        else
        {
            if (!data.IsInitResoureceInfo || CheckIsCurSeasonAndCurRound(season, round))
            {
                SendGetCrossBattleProgress(CrossBattleSeasonOccupyType.Resource, season, round, (CrossBattleSeasonData newData) => {
                    back(newData);
                });
            }
            else
            {
                back(data);
            }
        }
    }

    // 单轮积分详情
    public void SendGetSingleScoreByUid(CrossBattleRankSourceType sourceType, int season, string uid, CallBack<List<int>> back)
    {
        // Maps the source type to the server code: Union is 1, Person is 2, and any other value is
        // sent as 0.
        int nType = 0;
        if (sourceType == CrossBattleRankSourceType.Union)
        {
            nType = 1;
        }
        else if (sourceType == CrossBattleRankSourceType.Person)
        {
            nType = 2;
        }
        GameNetBase.getNet<CrossBattleNet>().SendGetCrossBattleSingleRoundInfo(nType, season, uid, (ErlArray array) =>
        {
            List<int> list = new List<int>();
            // Each response element is a nested array, and only its first value is parsed as an
            // int. The list keeps the server's order.
            for (int i = 0; i < array.Value.Length; i++)
            {
                ErlArray arr = (ErlArray)array.Value[i];
                list.Add(GameUtils.Str2Int(arr.Value[0].getValueString()));
            }
            back(list);
        });
    }

    /// <summary>
    /// This is shared by the city and resource requests. The callback stores the result in the
    /// cache before invoking back, so later calls can reuse it.
    /// </summary>
    private void SendGetCrossBattleProgress(CrossBattleSeasonOccupyType sourceType, int season, int round, CallBack<CrossBattleSeasonData> back)
    {
        GameNetBase.getNet<CrossBattleNet>().SendGetCrossBattleProgress((int)sourceType, season, round, (ErlArray array) =>
        {
            CrossBattleSeasonData data = null;
            // Round 0 finds only entries flagged IsAllSeasonData, while other rounds match on the
            // exact round.
            if (round == 0)
            {
                data = GetSeasonDataBySeason(season,CrossBattleRankType.GroupScore);
            }
            else
            {
                data = GetSeasonRoundDataBySeasonAndRound(season, round,CrossBattleRankType.GroupScore);
            }

            if (data == null)
            {
                // Created only when no entry exists yet, so repeated fetches refill the same
                // object instead of adding duplicates.
                data = new CrossBattleSeasonData(CrossBattleRankType.GroupScore, season, round);
                m_nSeasonDataList.Add(data);
            }

            // Any type other than City is treated as resource info.
            if (sourceType == CrossBattleSeasonOccupyType.City)
            {
                data.InitCityInfo(array);
            }
            else
            {
                data.InitResourceInfo(array);
            }

            if (back != null)
            {
                back.Invoke(data);
            }
        });
    }

    private void SendGetCrossBattleRankData(CrossBattleRankSourceType sourceType, CrossBattleRankType type, int season, int round,bool bOnlyShowUnion, CallBack<CrossBattleSeasonData> back)
    {
        // The server rank id depends on both the source (union or person) and the rank type.
        int nRankId = CrossBattleRankModel.Instance.GetRankIdByType(sourceType, type);
        // The same arguments, 1 and GET_PERSONAL_RANK_MAX_NUM (100), are passed for union and
        // personal boards alike.
        GameNetBase.getNet<CrossBattleNet>().SendGetAllServerRankList(nRankId, 1 , GET_PERSONAL_RANK_MAX_NUM, season, round, bOnlyShowUnion, (ErlArray array) =>
        {
            CrossBattleSeasonData data = null;
            if (round == 0)
            {
                data = GetSeasonDataBySeason(season, type);
            } 
            else
            {
                data = GetSeasonRoundDataBySeasonAndRound(season, round, type);
            }
                
            if (data == null)
            {
                data = new CrossBattleSeasonData(type, season, round);
                m_nSeasonDataList.Add(data);
            }
            
            // Union data, the full personal list and the union-member list each go into separate
            // parts of one entry, which keeps their loaded flags independent.
            if (sourceType == CrossBattleRankSourceType.Union)
            {
                data.InitUnionInfo(array);
            }
            else
            {
                if (!bOnlyShowUnion)
                {
                    data.InitPersonalInfo(array);
                }
                else
                {
                    data.InitUnionMemberInfo(array);
                }
            }

            if (back != null)
            {
                back.Invoke(data);
            }
        });
    }

    /// <summary>
    /// Returns the first season-wide entry for the season and type, or null when none has been
    /// fetched yet.
    /// </summary>
    private CrossBattleSeasonData GetSeasonDataBySeason(int season,CrossBattleRankType type)
    {
        for (int i = 0; i < m_nSeasonDataList.Count; i++)
        {
            if (m_nSeasonDataList[i].Season == season && m_nSeasonDataList[i].IsAllSeasonData && m_nSeasonDataList[i].RankType == type)
            {
                return m_nSeasonDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first exact match, or null. The public getters treat null as "fetch from
    /// server".
    /// </summary>
    private CrossBattleSeasonData GetSeasonRoundDataBySeasonAndRound(int season, int round,CrossBattleRankType type)
    {
        for (int i = 0; i < m_nSeasonDataList.Count; i++)
        {
            if (m_nSeasonDataList[i].Season == season && m_nSeasonDataList[i].Round == round && m_nSeasonDataList[i].RankType == type)
            {
                return m_nSeasonDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The current season and round come from CrossBattleModel. A match forces a refetch, because
    /// that board can still change.
    /// </summary>
    private bool CheckIsCurSeasonAndCurRound(int season, int round)
    {
        return CrossBattleModel.Inst.CurSeasonOrder == season && CrossBattleModel.Inst.CurGroundOrder == round;
    }

    /// <summary>
    /// Returns the model's own list rather than a copy, so changes made by a caller also affect
    /// GetSeasonUnionRankAwardResNum.
    /// </summary>
    public List<CrossBattleSeasonUnionRankAwardConfig> GetSasonUnionRankAwardList()
    {
        return this.m_nSeasonUnionRankAward;
    }

    public List<CrossBattleSeasonPersonalRankAwardConfig> GetSasonPersonalRankAwardList()
    {
        return this.m_nSeasonPersonalRankAward;
    }

    public List<CrossBattleRoundUnionRankAwardConfig> GetRoundUnionRankAwardList()
    {
        return this.m_nRoundUnionRankAward;
    }

    public List<CrossBattleRoundPerosonalRankAwardConfig> GetRoundPersonalRankAwardList()
    {
        return this.m_nRoundPersonalRankAward;
    }

    public List<CrossBattleRoundPersonalScoreAwrdConfig> GetRoundPersonalScoreAwardList()
    {
        return this.m_nRoundPersonalScoreAward;
    }

    /// <summary>
    /// A tier matches when startRank &lt;= rank and endRank is either 0 (no upper bound) or &gt;=
    /// rank. In a matching tier, the row whose first value is the MysteriousShopCoin type supplies
    /// the amount. Example: with tiers 1-1, 2-10 and 11-0, rank 15 matches only 11-0. Every tier is
    /// scanned and later matches overwrite earlier ones, so when tiers overlap the last one in
    /// config order wins. The result is 0 when nothing matches.
    /// </summary>
    public int GetRoundUnionRankAwardResNum(int rank)
    {
        int nNum = 0;
        ResType type = ResType.Res_MysteriousShopCoin;
        for (int i = 0; i < m_nRoundUnionRankAward.Count; i++)
        {
            if (m_nRoundUnionRankAward[i].startRank <= rank)
            {
                if (m_nRoundUnionRankAward[i].endRank == 0 || m_nRoundUnionRankAward[i].endRank >= rank)
                {
                    for (int j = 0; j < m_nRoundUnionRankAward[i].award.Length;j++)
                    {
                        if (m_nRoundUnionRankAward[i].award[j][0] == (int)type)
                        {
                            nNum = (int)m_nRoundUnionRankAward[i].award[j][1];
                        }
                    }
                }
            }
        }
        return nNum;
    }

    /// <summary>
    /// Applies the same tier and coin-row rule as GetRoundUnionRankAwardResNum to the season union
    /// table.
    /// </summary>
    public int GetSeasonUnionRankAwardResNum(int rank)
    {
        int nNum = 0;
        ResType type = ResType.Res_MysteriousShopCoin;
        for (int i = 0; i < m_nSeasonUnionRankAward.Count; i++)
        {
            if (m_nSeasonUnionRankAward[i].startRank <= rank)
            {
                if (m_nSeasonUnionRankAward[i].endRank == 0 || m_nSeasonUnionRankAward[i].endRank >= rank)
                {
                    for (int j = 0; j < m_nSeasonUnionRankAward[i].award.Length; j++)
                    {
                        if (m_nSeasonUnionRankAward[i].award[j][0] == (int)type)
                        {
                            nNum = (int)m_nSeasonUnionRankAward[i].award[j][1];
                        }
                    }
                }
            }
        }
        return nNum;
    }

    /// <summary>
    /// Applies the same rule to the per-round personal rank table.
    /// </summary>
    public int GetRoundPersonalRankAwardResNum(int rank)
    {
        int nNum = 0;
        ResType type = ResType.Res_MysteriousShopCoin;
        for (int i = 0; i < m_nRoundPersonalRankAward.Count; i++)
        {
            if (m_nRoundPersonalRankAward[i].startRank <= rank)
            {
                if (m_nRoundPersonalRankAward[i].endRank == 0 || m_nRoundPersonalRankAward[i].endRank >= rank)
                {
                    for (int j = 0; j < m_nRoundPersonalRankAward[i].award.Length; j++)
                    {
                        if (m_nRoundPersonalRankAward[i].award[j][0] == (int)type)
                        {
                            nNum = (int)m_nRoundPersonalRankAward[i].award[j][1];
                        }
                    }
                }
            }
        }
        return nNum;
    }

    /// <summary>
    /// Applies the same rule to the season personal rank table.
    /// </summary>
    public int GetSeasonPersonalRankAwardResNum(int rank)
    {
        int nNum = 0;
        ResType type = ResType.Res_MysteriousShopCoin;
        for (int i = 0; i < m_nSeasonPersonalRankAward.Count; i++)
        {
            if (m_nSeasonPersonalRankAward[i].startRank <= rank)
            {
                if (m_nSeasonPersonalRankAward[i].endRank == 0 || m_nSeasonPersonalRankAward[i].endRank >= rank)
                {
                    for (int j = 0; j < m_nSeasonPersonalRankAward[i].award.Length; j++)
                    {
                        if (m_nSeasonPersonalRankAward[i].award[j][0] == (int)type)
                        {
                            nNum = (int)m_nSeasonPersonalRankAward[i].award[j][1];
                        }
                    }
                }
            }
        }
        return nNum;
    }

    /// <summary>
    /// Not cached. Every call sends a request and builds a new CrossBattleResultData from the
    /// response.
    /// </summary>
    public void GetResultData(CallBack<CrossBattleResultData> back)
    {
        GameNetBase.getNet<CrossBattleNet>().SendGetCrossBattleResultInfo((ErlArray arr) =>
        {
            CrossBattleResultData data = new CrossBattleResultData(arr);
            if (back != null)
            {
                back.Invoke(data);
            }
        });
    }

    // 获取保护粮草数量
    public int GetProtectForageNum()
    {
        // -1 marks "not yet read", so the global def is parsed on the first call and the cached
        // value is returned afterwards.
        if (m_nProtectForageNum == -1)
        {
            m_nProtectForageNum = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.CrossBattleProtectForage));
        }
        return m_nProtectForageNum;
    }

    /// <summary>
    /// Only the singleton reference is reset. The static view flags and the GameNet callbacks
    /// already sent are left unchanged.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        m_Instance = null;
    }
}
