/*
 * Keeps a per-type cache of leaderboard rows fetched from the game server through RankNet, and
 * parses the server's nested ErlArray replies into RankData objects. Callers ask GetRankListData
 * for an index range. The cached path either serves that range from mRankListData or pages more
 * rows in from the server, up to 100 at a time, and then calls itself again until the range is
 * covered or the server runs out. Every parsed list puts a SelfRankData record at index 0 and the
 * ranked rows after it, so rank n sits at list index n on a list fetched from rank 1. The cache is
 * cleared when a request comes after a quiet spell, when a configured refresh second of the day is
 * reached, and on Dispose.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine;

public class RankModel
{
    /// <summary>
    /// Backing field for the lazy singleton; Dispose sets it back to null so the next Inst access
    /// builds a fresh model and re-reads the refresh times.
    /// </summary>
    static RankModel mInst;
    public static RankModel Inst
    {
        get
        {
            if (mInst == null)
            {
                mInst = new RankModel();
            }
            return mInst;
        }
    }

    /// <summary>
    /// Upper bound applied to _EndIndex on the cached path, so no cached request reaches past rank
    /// 300.
    /// </summary>
    public const int cMaxCount = 300;
    /// <summary>
    /// Page size for one server request on the cached path; a request for ranks 1..300 is split
    /// into 1..100, 101..200 and 201..300.
    /// </summary>
    const int cPerGetServerCount = 100;

    /// <summary>
    /// Cached rows per server type key. Index 0 holds the caller's SelfRankData and ranked rows
    /// follow, so Count - 1 is the number of ranked rows held.
    /// </summary>
    Dictionary<int, List<RankData>> mRankListData;
    /// <summary>
    /// Per type, true once a server reply returned fewer rows than asked for; from then on the
    /// cached path answers only from mRankListData. Both dictionaries are filled in the same reply
    /// and cleared together.
    /// </summary>
    Dictionary<int, bool> mRankServerHasNoData;
    CallBack<List<RankData>> mCallBackRD;

    /// <summary>
    /// Must run GetOfflineTaskRefreshTiming after the list is created, because that method appends
    /// to RankRefreshTimingS.
    /// </summary>
    public RankModel()
    {
        mRankListData = new Dictionary<int, List<RankData>>();
        mRankServerHasNoData = new Dictionary<int, bool>();

        RankRefreshTimingS = new List<int>();
        GetOfflineTaskRefreshTiming();
    }

    void Init()
    {
        
    }

    /// <summary>
    /// Refresh moments as seconds since the start of the day, sorted ascending.
    /// </summary>
    List<int> RankRefreshTimingS;
    /// <summary>
    /// Reads a '+'-separated global definition of integers, e.g. "3600+43200", into
    /// RankRefreshTimingS and sorts it ascending. int.Parse throws if any piece is not a whole
    /// number.
    /// </summary>
    void GetOfflineTaskRefreshTiming()
    {
        string refreshDef = GameUtils.GetGlobalDef(GlobalDef.RankModelRefreshTimes);
        string[] timeArry = refreshDef.Split('+');
        for (int i = 0; i < timeArry.Length; i++)
        {
            RankRefreshTimingS.Add(int.Parse(timeArry[i]));
        }

        // The ascending order is required by NatureRefreshRankModel, which stops at the first time
        // not yet passed and wraps to element 0 for the next day.
        RankRefreshTimingS.Sort((a, b) =>
        {
            if (a <= b)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });
    }

    /// <summary>
    /// Self-rescheduling timer callback. On an exact match with a refresh second it clears the
    /// cache, raises RankModelRefresh and arms the timer for the next refresh time. Otherwise it
    /// arms the timer for the gap to the next time. Example with times 3600 and 43200 at second
    /// 50000: both are passed, so the delay is 86400 - 50000 + 3600 = 40000, reaching 3600 the next
    /// day.
    /// </summary>
    void NatureRefreshRankModel()
    {
        //当前账号未登录
        if (PlayerModel.Inst == null || (string.IsNullOrEmpty(PlayerModel.Inst.Uid)))
        {
            return;
        }
        // Seconds elapsed in the current day, compared directly against the configured times.
        int currentS = GameUtils.GetCurrentDaySecondS();
        for (int i = 0; i < RankRefreshTimingS.Count; i++)
        {
            if (currentS == RankRefreshTimingS[i])
            {
                RefreshRankData();
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RankModelRefresh);
                // After the last refresh of the day, the next one is the first time of the
                // following day, 86400 seconds per day.
                if (i == RankRefreshTimingS.Count - 1)
                {
                    TimerManager.AddTimer((86400 - currentS + RankRefreshTimingS[0]), NatureRefreshRankModel);
                }
                else
                {
                    TimerManager.AddTimer((RankRefreshTimingS[i + 1] - currentS), NatureRefreshRankModel);
                }
                break;
            }
            else if (currentS < RankRefreshTimingS[i])
            {
                // First refresh time still ahead of now: wait exactly the gap, e.g. 3600 - 1800 =
                // 1800.
                TimerManager.AddTimer((RankRefreshTimingS[i] - currentS), NatureRefreshRankModel);
                break;
            }
            else
            {
                // Only after every time has been checked and passed does the schedule wrap to
                // tomorrow. With an empty list the loop does not run and no timer is armed.
                if (i == RankRefreshTimingS.Count - 1)
                {
                    TimerManager.AddTimer((86400 - currentS + RankRefreshTimingS[0]), NatureRefreshRankModel);
                }
            }
        }
    }

    /// <summary>
    /// Empties both caches, so the next cached request refetches from rank 1. The params signature
    /// lets it be passed where callbacks with arguments are expected.
    /// </summary>
    void RefreshRankData(params object[] _Args)
    {
        mRankListData.Clear();
        mRankServerHasNoData.Clear();
    }

    /// <summary>
    /// Turns the three enum values into the server's integer type key. The flag picks between the
    /// uncached server call and the cached path; by default it asks for ranks 1..50.
    /// </summary>
    public void GetRankListData(RankType _RankType, RankCountryType _RankCountryType, RankPersonalReferType _RankReferType, int _StartIndex = 1, int _EndIndex = 50, CallBack<List<RankData>> _CallBack = null, bool _IsDirectlyFromServer = false)
    {
        int type = GameUtils.RankTypeSConvertToServerType(_RankType, _RankCountryType, _RankReferType);
        if (_IsDirectlyFromServer)
        {
            GetRankListDataFromServer(type, _StartIndex, _EndIndex, _CallBack);
        }
        else
        {
            GetRankListData(type, _StartIndex, _EndIndex, _CallBack);
        }
    }

    /// <summary>
    /// Same routing as the personal overload, but for army-group refer types.
    /// </summary>
    public void GetRankListData(RankType _RankType, RankCountryType _RankCountryType, RankArmyGroupReferType _RankReferType, int _StartIndex = 1, int _EndIndex = 50, CallBack<List<RankData>> _CallBack = null, bool _IsDirectlyFromServer = false)
    {
        int type = GameUtils.RankTypeSConvertToServerType(_RankType, _RankCountryType, _RankReferType);
        if (_IsDirectlyFromServer)
        {
            GetRankListDataFromServer(type, _StartIndex, _EndIndex, _CallBack);
        }
        else
        {
            GetRankListData(type, _StartIndex, _EndIndex, _CallBack);
        }
    }
    /// <summary>
    /// True when the next cached request should clear the cache first. It is set false on each
    /// cached request and each server reply, and set back to true by CanRefreshTimer.
    /// </summary>
    bool IsCanReFresh = true;
    void CanRefreshTimer()
    {
        IsCanReFresh = true;
    }
    /// <summary>
    /// Cached entry point. Each call re-arms a 4f timer, so the cache is cleared only for a request
    /// that comes after that timer has fired with no call in between. Indices are rank numbers and
    /// the range is inclusive. The callback gets only the ranked rows, without the self record.
    /// </summary>
    public void GetRankListData(int _Type, int _StartIndex = 1, int _EndIndex = 100, CallBack<List<RankData>> _CallBack = null)
    {
        if (IsCanReFresh)
        {
            RefreshRankData();
        }
        IsCanReFresh = false;
        // Removing before adding restarts the countdown instead of stacking several timers.
        TimerManager.RemoveTimer(CanRefreshTimer);
        TimerManager.AddTimer(4f, CanRefreshTimer, true);
        List<RankData> getRankData = new List<RankData>();
        // e.g. a request for 1..500 is treated as 1..300.
        _EndIndex = Mathf.Min(_EndIndex, cMaxCount);
        List<RankData> cachedRankData;
        if (mRankListData.TryGetValue(_Type, out cachedRankData))
        {
            // Indexing directly works because this key is written in the same server reply that
            // fills mRankListData.
            if (mRankServerHasNoData[_Type] == true)        //服务器数据已取完，本地获取数据
            {
                // When _StartIndex is at or past Count, the callback gets an empty list.
                if (_StartIndex < cachedRankData.Count)
                {
                    // Cuts the range to the rows held. With 50 ranked rows (Count 51), a request
                    // for 41..60 becomes 41..50.
                    _EndIndex = Mathf.Clamp(_EndIndex, _StartIndex, cachedRankData.Count - 1);
                    _StartIndex = Mathf.Clamp(_StartIndex, 0, _EndIndex);
                    for (int i = _StartIndex; i <= _EndIndex; i++)
                    {
                        getRankData.Add(cachedRankData[i]);
                    }
                }
                if (_CallBack != null)
                {
                    _CallBack(getRankData);
                }
            }
            else
            {
                // More rows are wanted than are cached and the server may still have some, so the
                // next page is fetched and this method re-enters with the same arguments to check
                // again.
                if (_EndIndex >= cachedRankData.Count)         //本地之前获取过数据但本次想获取到更多数据
                {
                    // Passing true makes the page start at cachedRankData.Count, the first rank
                    // not yet held.
                    GetRankListDataFromServer(_Type, _StartIndex, _EndIndex, true, () =>
                        {
                            GetRankListData(_Type, _StartIndex, _EndIndex, _CallBack);
                        });
                }
                else                                        //本地数据足够，直接从本地获取
                {
                    // Here _EndIndex < Count, so every index in the range is held; list index
                    // equals rank number.
                    for (int i = _StartIndex; i <= _EndIndex; i++)
                    {
                        getRankData.Add(cachedRankData[i]);
                    }
                    if (_CallBack != null)
                    {
                        _CallBack(getRankData);
                    }
                }
            }
        }
        else                                                //本地之前没有获取过本条数据，则获取数据
        {
            // With no cache for this type, the first page starts at rank 1; the re-entry then
            // serves the range or asks for the next page.
            GetRankListDataFromServer(_Type, _StartIndex, _EndIndex, false, () =>
                {
                    GetRankListData(_Type, _StartIndex, _EndIndex, _CallBack);
                });
        }
    }

    /// <summary>
    /// Uncached fetch for activity boards. sid is sent as the type key, and rankType picks the row
    /// parser. A rankType not listed here leaves rankData null, and the callback receives null.
    /// </summary>
    public void GetActivityDataRankList(RankType rankType, int sid, int startIndex, int endIndex, CallBack<List<RankData>> callBack = null)
    {
        GameNetBase.getNet<RankNet>().GetRankListData(sid, startIndex, endIndex, (erlArray) =>
        {
            List<RankData> rankData = null;
            if (rankType == RankType.Personal)
            {
                rankData = ParsePersonScoreRankData(sid, erlArray);
            }
            else if (rankType == RankType.Personal1)
            {
                rankData = ParsePersonScoreRankData1(sid, erlArray);
            }
            else if (rankType == RankType.ArmyGroup)
            {
                rankData = ParseSociatyScoreRankData(sid, erlArray);
            }
            else if (rankType == RankType.LimitTimeRecruit)
            {
                rankData = ParseLimitTimeRecruitData(sid, erlArray, startIndex);
            }
            else if (rankType == RankType.MapBoss)
            {
                rankData = ParseMapBossData(sid, erlArray);
            }
            if (callBack != null)
            {
                callBack(rankData);
            }
        });
    }

    /// <summary>
    /// 拿排行榜的数据,_StartIndex 为拿取数据索引下标的起点，_EndIndex 为数据的终点下标
    /// </summary>
    /// <param name="_Type"></param>
    /// <param name="_StartIndex"></param>
    /// <param name="_EndIndex"></param>
    /// <param name="_CallBack"></param>
    public void GetRankListDataFromServer(int _Type, int _StartIndex, int _EndIndex, CallBack<List<RankData>> _CallBack = null)
    {
        List<RankData> getRankData = new List<RankData>();
        GameNetBase.getNet<RankNet>().GetRankListData(_Type, _StartIndex, _EndIndex, (_ErlArray) =>
        {
            // Guild-type keys have a different row layout from the common personal layout.
            if (IsSociatyType(_Type))
            {
                getRankData = ParseSociatyRankData(_Type, _StartIndex, _ErlArray);
            }
            else
            {
                getRankData = ParseCommonDataS(_Type, _StartIndex, _ErlArray);
            }
            if (_CallBack != null)
            {
                _CallBack(getRankData);
            }
        });
    }

    /// <summary>
    /// Fetches one page into the cache. It ignores the caller's start and continues after the
    /// cached rows, and it caps the span at cPerGetServerCount. Example: cache Count 101, end 300 →
    /// start 101; 300 - 101 = 199 ≥ 100, so end becomes 200.
    /// </summary>
    void GetRankListDataFromServer(int _Type, int _StartIndex, int _EndIndex, bool _IsHasTypeValue, CallBack _CallBack = null)
    {
        _StartIndex = _IsHasTypeValue ? mRankListData[_Type].Count : 1;
        _EndIndex = (_EndIndex - _StartIndex) < cPerGetServerCount ? _EndIndex : (_StartIndex + cPerGetServerCount - 1);    //由客户端向服务器请求数据时，服务器都从1开始
        List<RankData> getRankData = new List<RankData>();
        GameNetBase.getNet<RankNet>().GetRankListData(_Type, _StartIndex, _EndIndex, (_ErlArray) =>
        {
            if (IsSociatyType(_Type))
            {
                getRankData = ParseSociatyRankData(_Type, _StartIndex, _ErlArray);
            }
            else
            {
                getRankData = ParseCommonDataS(_Type, _StartIndex, _ErlArray);
            }

            // Count - 1 discounts the self record. Asking for 101..200 and getting back 60 rows
            // marks this type as exhausted.
            if ((getRankData.Count - 1) < (_EndIndex - _StartIndex + 1))                //服务器数据没有数据了，只有本地数据可取
            {
                mRankServerHasNoData[_Type] = true;
            }
            else
            {
                mRankServerHasNoData[_Type] = false;
            }

            // A page from rank 1 replaces any cached list for the type, self record included.
            if (_StartIndex == 1)
            {
                mRankListData[_Type] = getRankData;
            }
            else
            {
                // Later pages drop their leading self record, so only ranked rows are appended and
                // the list index keeps matching the rank.
                getRankData.RemoveAt(0);                //剔除自己
                List<RankData> cachedList;
                if (mRankListData.TryGetValue(_Type, out cachedList))
                {
                    cachedList.AddRange(getRankData);
                }
            }
            // Stops a request that follows right after a reply from clearing the cache that was
            // just filled.
            IsCanReFresh = false;
            if (_CallBack != null)
            {
                _CallBack();
            }
        });
    }

    /// <summary>
    /// 是否为工会等级相关的排行榜
    /// </summary>
    /// <param name="_Type"></param>
    /// <returns></returns>
    public bool IsSociatyLVType(int _Type)
    {
        // Type keys are either the bare rank type or rank type * 100 + a country value; this
        // matches the ArmyGroup base and its three country variants.
        return (_Type == (int)RankType.ArmyGroup || _Type == ((int)RankType.ArmyGroup) * 100 + (int)RankCountryType.PlayerCountry1 || _Type == ((int)RankType.ArmyGroup) * 100 + (int)RankCountryType.PlayerCountry2 || _Type == ((int)RankType.ArmyGroup) * 100 + (int)RankCountryType.PlayerCountry3);
    }

    /// <summary>
    /// 是否为工会战力相关的排行榜
    /// </summary>
    /// <param name="_Type"></param>
    /// <returns></returns>
    public bool IsSociatyPowerType(int _Type)
    {
        // Same base-or-base*100+country pattern, for ArmyGroupPower.
        return (_Type == (int)RankType.ArmyGroupPower || _Type == ((int)RankType.ArmyGroupPower) * 100 + (int)RankCountryType.PlayerCountry1 || _Type == ((int)RankType.ArmyGroupPower) * 100 + (int)RankCountryType.PlayerCountry2 || _Type == ((int)RankType.ArmyGroupPower) * 100 + (int)RankCountryType.PlayerCountry3);
    }

    /// <summary>
    /// 这个type值是否为工会的排行榜
    /// </summary>
    /// <param name="_Type"></param>
    /// <returns></returns>
    public bool IsSociatyType(int _Type)
    {
        // Combines the ArmyGroup and ArmyGroupPower keys and adds the MapBoss keys. This decides
        // which parser a server reply goes through.
        return (_Type == (int)RankType.ArmyGroup || _Type == ((int)RankType.ArmyGroup) * 100 + (int)RankCountryType.PlayerCountry1 || _Type == ((int)RankType.ArmyGroup) * 100 + (int)RankCountryType.PlayerCountry2 || _Type == ((int)RankType.ArmyGroup) * 100 + (int)RankCountryType.PlayerCountry3 ||
        _Type == (int)RankType.ArmyGroupPower || _Type == ((int)RankType.ArmyGroupPower) * 100 + (int)RankCountryType.PlayerCountry1 || _Type == ((int)RankType.ArmyGroupPower) * 100 + (int)RankCountryType.PlayerCountry2 || _Type == ((int)RankType.ArmyGroupPower) * 100 + (int)RankCountryType.PlayerCountry3 ||
        _Type == (int)RankType.MapBoss || _Type == ((int)RankType.MapBoss) * 100 + (int)RankCountryType.PlayerCountry1 || _Type == ((int)RankType.MapBoss) * 100 + (int)RankCountryType.PlayerCountry2 || _Type == ((int)RankType.MapBoss) * 100 + (int)RankCountryType.PlayerCountry3);
    }

    /// <summary>
    /// Reads the caller's own entry from the first three slots: current ranking, yesterday's
    /// ranking and current value.
    /// </summary>
    SelfRankData ParseSelfData(ErlArray _SelfArray)
    {
        SelfRankData selfData = new SelfRankData();
        selfData.CurrentRanking = GameUtils.Str2Int(_SelfArray.Value[0].getValueString());
        selfData.YesterdayRanking = GameUtils.Str2Int(_SelfArray.Value[1].getValueString());
        selfData.CurrentValue = GameUtils.Str2Int(_SelfArray.Value[2].getValueString());
        return selfData;
    }


    /// <summary>
    /// Reply layout: Value[0] is the self record and Value[1] is an array of rows, each holding
    /// uid, name, country, guild name, refer count and guild flag. Order counts from _StartIndex,
    /// so a page starting at 101 numbers its first row 101.
    /// </summary>
    List<RankData> ParseCommonDataS(int _Type, int _StartIndex, ErlArray _ErlArray)
    {
        List<RankData> retRankDataS = new List<RankData>();
        ErlArray selfRanker = _ErlArray.Value[0] as ErlArray;
        retRankDataS.Add(ParseSelfData(selfRanker));

        ErlArray RankSArray = _ErlArray.Value[1] as ErlArray;
        for (int i = 0; i < RankSArray.Value.Length; i++)
        {
            ErlArray aRankData = RankSArray.Value[i] as ErlArray;
            PersonalRankData aPRD = new PersonalRankData();
            aPRD.Order = _StartIndex + i;
            aPRD.Type = _Type;
            aPRD.UID = GameUtils.Str2Long(aRankData.Value[0].getValueString());
            aPRD.Name = aRankData.Value[1].getValueString();
            aPRD.Country = GameUtils.Str2Int(aRankData.Value[2].getValueString());
            aPRD.SociatyName = aRankData.Value[3].getValueString();
            aPRD.ReferCount = GameUtils.Str2Int(aRankData.Value[4].getValueString());
            aPRD.SociatyFlag = GameUtils.Str2Int(aRankData.Value[5].getValueString());

            retRankDataS.Add(aPRD);
        }

        return retRankDataS;
    }

    /// <summary>
    /// Same two-part reply as ParseCommonDataS. Each row holds nine fields: uid, name, country,
    /// flag, member count, level, city count, commander name and power.
    /// </summary>
    public List<RankData> ParseSociatyRankData(int _Type, int _StartIndex, ErlArray _ErlArray)
    {
        List<RankData> retRankDataS = new List<RankData>();
        ErlArray selfRanker = _ErlArray.Value[0] as ErlArray;
        retRankDataS.Add(ParseSelfData(selfRanker));

        ErlArray RankSArray = _ErlArray.Value[1] as ErlArray;
        for (int i = 0; i < RankSArray.Value.Length; i++)
        {
            ErlArray aRankData = RankSArray.Value[i] as ErlArray;
            SociatyRankData aPRD = new SociatyRankData();
            aPRD.Order = _StartIndex + i;
            aPRD.Type = _Type;
            aPRD.UID = GameUtils.Str2Long(aRankData.Value[0].getValueString());
            aPRD.Name = aRankData.Value[1].getValueString();
            aPRD.Country = GameUtils.Str2Int(aRankData.Value[2].getValueString());
            aPRD.Flag = GameUtils.Str2Int(aRankData.Value[3].getValueString());
            aPRD.MemberCount = GameUtils.Str2Int(aRankData.Value[4].getValueString());
            aPRD.Level = GameUtils.Str2Int(aRankData.Value[5].getValueString());
            aPRD.CityCount = GameUtils.Str2Int(aRankData.Value[6].getValueString());
            aPRD.CommanderName = aRankData.Value[7].getValueString();
            aPRD.Power = GameUtils.Str2Int(aRankData.Value[8].getValueString());

            retRankDataS.Add(aPRD);
        }

        return retRankDataS;
    }

    /// <summary>
    /// Row order here is uid, name, guild uid, guild name, refer count, country. Order always
    /// starts at 1, whatever range was requested.
    /// </summary>
    List<RankData> ParsePersonScoreRankData(int type, ErlArray erlArray)
    {
        List<RankData> rankData = new List<RankData>();
        ErlArray selfRanker = erlArray.Value[0] as ErlArray;
        rankData.Add(ParseSelfData(selfRanker));

        ErlArray rankArray = erlArray.Value[1] as ErlArray;
        int rankArrayLen = rankArray.Value.Length;
        for (int i = 0; i < rankArrayLen; i++)
        {
            int index = 0;
            ErlArray erlArrayRank = rankArray.Value[i] as ErlArray;
            PersonalRankData data = new PersonalRankData();
            data.Order = i + 1;
            data.Uid = GameUtils.Str2Long(erlArrayRank.Value[index++].getValueString());
            data.Name = erlArrayRank.Value[index++].getValueString();
            data.SociatyUid = GameUtils.Str2Long(erlArrayRank.Value[index++].getValueString());
            data.SociatyName = erlArrayRank.Value[index++].getValueString();
            data.ReferCount = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            data.Country = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            rankData.Add(data);
        }
        return rankData;
    }

    /// <summary>
    /// Like ParsePersonScoreRankData, but country comes before the count and a guild flag is read,
    /// so each row holds seven fields: uid, name, guild uid, guild name, country, flag, refer
    /// count.
    /// </summary>
    List<RankData> ParsePersonScoreRankData1(int type, ErlArray erlArray)
    {
        List<RankData> rankData = new List<RankData>();
        ErlArray selfRanker = erlArray.Value[0] as ErlArray;
        rankData.Add(ParseSelfData(selfRanker));

        ErlArray rankArray = erlArray.Value[1] as ErlArray;
        int rankArrayLen = rankArray.Value.Length;
        for (int i = 0; i < rankArrayLen; i++)
        {
            int index = 0;
            ErlArray erlArrayRank = rankArray.Value[i] as ErlArray;
            PersonalRankData data = new PersonalRankData();
            data.Order = i + 1;
            data.Uid = GameUtils.Str2Long(erlArrayRank.Value[index++].getValueString());
            data.Name = erlArrayRank.Value[index++].getValueString();
            data.SociatyUid = GameUtils.Str2Long(erlArrayRank.Value[index++].getValueString());
            data.SociatyName = erlArrayRank.Value[index++].getValueString();
            data.Country = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            data.SociatyFlag = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            data.ReferCount = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());

            rankData.Add(data);
        }
        return rankData;
    }

    /// <summary>
    /// Guild score rows hold uid, name, country, flag, level and refer count. Order starts at 1.
    /// </summary>
    List<RankData> ParseSociatyScoreRankData(int type, ErlArray erlArray)
    {
        List<RankData> rankData = new List<RankData>();
        ErlArray selfRanker = erlArray.Value[0] as ErlArray;
        rankData.Add(ParseSelfData(selfRanker));

        ErlArray rankArray = erlArray.Value[1] as ErlArray;
        int rankArrayLen = rankArray.Value.Length;
        for (int i = 0; i < rankArrayLen; i++)
        {
            int index = 0;
            ErlArray erlArrayRank = rankArray.Value[i] as ErlArray;
            SociatyRankData data = new SociatyRankData();
            data.Order = i + 1;
            data.UID = GameUtils.Str2Long(erlArrayRank.Value[index++].getValueString());
            data.Name = erlArrayRank.Value[index++].getValueString();
            data.Country = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            data.Flag = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            data.Level = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            data.ReferCount = GameUtils.Str2Int(erlArrayRank.Value[index++].getValueString());
            rankData.Add(data);
        }
        return rankData;
    }

    /// <summary>
    /// Search replies carry no self record. Value[0] is an array of rank numbers parallel to the
    /// rows in Value[1], so row i gets its Order from slot i. Every result is tagged as
    /// ArmyGroupPower.
    /// </summary>
    public List<RankData> ParseSociatySearchData(ErlArray _ErlArry)
    {
        int searchType = (int)RankType.ArmyGroupPower;
        List<RankData> retRankDataS = new List<RankData>();
        ErlArray orderErlArray = _ErlArry.Value[0] as ErlArray;
        ErlArray sociatyerlArray = _ErlArry.Value[1] as ErlArray;
        for (int i = 0; i < orderErlArray.Value.Length; i++)
        {
            SociatyRankData aPRD = new SociatyRankData();
            aPRD.Order = GameUtils.Str2Int(orderErlArray.Value[i].getValueString());
            aPRD.Type = searchType;
            ErlArray aRankData = sociatyerlArray.Value[i] as ErlArray;
            int index = 0;
            aPRD.UID = GameUtils.Str2Long(aRankData.Value[index++].getValueString());
            aPRD.Name = aRankData.Value[index++].getValueString();
            aPRD.Country = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.Flag = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.MemberCount = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.Level = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.CityCount = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.CommanderName = aRankData.Value[index++].getValueString();
            aPRD.Power = GameUtils.Str2Int(aRankData.Value[index++].getValueString());

            retRankDataS.Add(aPRD);
        }

        return retRankDataS;
    }

    /// <summary>
    /// Order counts from startIndex, as in the paged parsers. The guild uid is kept as a string,
    /// and country is parsed as a long, then narrowed to int and cast to PlayerCountry.
    /// </summary>
    public List<RankData> ParseLimitTimeRecruitData(int _type, ErlArray _ErlArry, int startIndex)
    {
        List<RankData> retRankDataS = new List<RankData>();
        ErlArray selfRanker = _ErlArry.Value[0] as ErlArray;
        retRankDataS.Add(ParseSelfData(selfRanker));

        ErlArray RankSArray = _ErlArry.Value[1] as ErlArray;
        for (int i = 0; i < RankSArray.Value.Length; i++)
        {
            LimitTimeRecruitRankData aPRD = new LimitTimeRecruitRankData();
            aPRD.Order = startIndex + i;
            aPRD.Type = _type;
            ErlArray aRankData = RankSArray.Value[i] as ErlArray;
            int index = 0;
            aPRD.UID = GameUtils.Str2Long(aRankData.Value[index++].getValueString());
            aPRD.name = aRankData.Value[index++].getValueString();
            aPRD.sociatyUid = aRankData.Value[index++].getValueString();
            aPRD.sociatyName = aRankData.Value[index++].getValueString();
            aPRD.num = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.country = (PlayerCountry)(int)GameUtils.Str2Long(aRankData.Value[index++].getValueString());

            retRankDataS.Add(aPRD);
        }

        return retRankDataS;
    }

    /// <summary>
    /// Map boss rows start with the guild uid and carry no player uid. Order starts at 1.
    /// </summary>
    public List<RankData> ParseMapBossData(int _type, ErlArray _ErlArry)
    {
        List<RankData> retRankDataS = new List<RankData>();
        ErlArray selfRanker = _ErlArry.Value[0] as ErlArray;
        retRankDataS.Add(ParseSelfData(selfRanker));

        ErlArray RankSArray = _ErlArry.Value[1] as ErlArray;
        for (int i = 0; i < RankSArray.Value.Length; i++)
        {
            MapBossRankData aPRD = new MapBossRankData();
            aPRD.Order = i + 1;
            aPRD.Type = _type;
            ErlArray aRankData = RankSArray.Value[i] as ErlArray;
            int index = 0;
            aPRD.sociatyUid = aRankData.Value[index++].getValueString();
            aPRD.sociatyName = aRankData.Value[index++].getValueString();
            aPRD.country = (PlayerCountry)(int)GameUtils.Str2Long(aRankData.Value[index++].getValueString());
            aPRD.sociatyFlag = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.sociatyLv = GameUtils.Str2Int(aRankData.Value[index++].getValueString());
            aPRD.num = GameUtils.Str2Int(aRankData.Value[index++].getValueString());

            retRankDataS.Add(aPRD);
        }

        return retRankDataS;
    }

    #region Clean

    /// <summary>
    /// Clears the caches and refresh times, cancels both timers and drops the singleton. After
    /// this, Inst returns a new model that rebuilds everything.
    /// </summary>
    public void Dispose()
    {
        mRankListData.Clear();
        mRankServerHasNoData.Clear();
        RankRefreshTimingS.Clear();

        IsCanReFresh = true;
        TimerManager.RemoveTimer(CanRefreshTimer);
        TimerManager.RemoveTimer(NatureRefreshRankModel);
        mInst = null;
    }

    #endregion
    /// <summary>
    /// Pairs a start index with an end index.
    /// </summary>
    public class RankPair
    {
        public int StartIndex;
        public int EndIndex;

        public RankPair(int _StartIndex, int _EndIndex)
        {
            this.StartIndex = _StartIndex;
            this.EndIndex = _EndIndex;
        }
    }
}
