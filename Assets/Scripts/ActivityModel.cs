/*
 * Holds the client's view of in-game activities: a short-entry list that decides which activities
 * count as open, a list of detail objects, and a config lookup keyed by ScripeType plus
 * ScripeChildType. GetActivityShortInfoFromNet first builds local entries for config-driven daily
 * activities, then merges the server's short entries. GetActivityDetailInfoByScriptNameFromNet
 * builds detail objects whose subclass is picked by GetActivityDataModelByName. Server pushes go
 * through AddActivity, ModifyActivity, DeletActivity and ActivitySocreUpdate, which keep both
 * lists keyed by sid. Red point queries read both lists. The constructor subscribes to recharge
 * and reconnect events, and Dispose unsubscribes them and drops the singleton.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity;
using YoukiaUnity.GameConfig;
using UnityEngine;
using System.Linq;
using YoukiaCore;

public class ActivityModel : ModelBase, IShowRedPoint
{
    /// <summary>
    /// Lazily filled by Inst; Dispose sets it back to null, so the next Inst access builds a fresh
    /// instance and its constructor subscribes the global events again.
    /// </summary>
    static private ActivityModel m_Instance = null;
    /// <summary>
    /// OnReconnect walks these entries, removes one bag item per entry (item id taken from the
    /// RedPackConfig found by the entry's activityId), then empties the dictionary.
    /// </summary>
    public Dictionary<long, RedPackItemData> myRedPackItems = new Dictionary<long, RedPackItemData>();
    public Dictionary<long, RedPackSociatyData> mySociatyRedPack = new Dictionary<long, RedPackSociatyData>();
    public bool isShowRedPackTips = false;
    static public ActivityModel Inst
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ActivityModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Dispose removes exactly these two handlers, so every created instance should be disposed
    /// once to leave no handler registered on the global event bus.
    /// </summary>
    public ActivityModel()
    {
        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RechargeSucceed);
        Main.Inst.GlobalEvent.AddEvent(eName.OnReconnectGetInfoBack, OnReconnect);
    }

    public override void Dispose()
    {
        // Both lists are set to null after clearing, so this instance must not be used after
        // Dispose; callers reach the model through Inst, which then creates a new one.
        base.Dispose();
        ActivityConfigDic.Clear();
        ActivityShortInfoList.Clear();
        ActivityShortInfoList = null;
        ActivityDataList.Clear();
        RewardTheTroopsList.Clear();
        myRedPackItems.Clear();
        mySociatyRedPack.Clear();
        ActivityDataList = null;
        m_Instance = null;
        isShowRedPackTips = false;
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RechargeSucceed);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnReconnectGetInfoBack, OnReconnect);
    }

    /// <summary>
    /// For each of the four recharge activities that is currently open, re-fetches its detail from
    /// the server. The empty lambdas are non-null on purpose: infoLimitTimeActivity only sets
    /// AccessedNet on the short entries when a callback is given.
    /// </summary>
    void RechargeSucceed(params object[] args)
    {
        if (IsActivityOpen("active_total_cash"))
        {
            GetActivityDetailInfoByScriptNameFromNet("active_total_cash", () => { });
        }
        if (IsActivityOpen("active_one_cash"))
        {
            GetActivityDetailInfoByScriptNameFromNet("active_one_cash", () => { });
        }
        if (IsActivityOpen("active_everday_cash"))
        {
            GetActivityDetailInfoByScriptNameFromNet("active_everday_cash", () => { });
        }
        if (IsActivityOpen("active_everday_cash_two"))
        {
            GetActivityDetailInfoByScriptNameFromNet("active_everday_cash_two", () => { });

        }
        
    }

    /// <summary>
    /// If any red pack entry has no RedPackConfig, the error is logged and the method returns at
    /// once, so later entries keep their bag items and the clears and refetch below are skipped.
    /// </summary>
    void OnReconnect(params object[] args)
    {
        foreach (var pair in myRedPackItems)
        {
            RedPackConfig item = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(pair.Value.activityId);
            if (item == null)
            {
                Log.Error("当前红包未配置物品ID:" + pair.Value.activityId);
                return;
            }
            ItemData itemData = ItemData.GetNewItemData(item.itemId);
            BagManager.Inst.RemoveItemData(itemData, 1);

        }
        // The bag's red pack list and both red pack dictionaries are emptied before the reload, so
        // they only hold what later server data puts back.
        BagManager.Inst.RedPackList.Clear();
        myRedPackItems.Clear();
        mySociatyRedPack.Clear();
        // The reload runs only when a player uid is set. Passing null as the array forces a
        // network request. Short entries already listed are kept; only sids not yet present are
        // added.
        if (!string.IsNullOrEmpty(PlayerModel.Inst.Uid))
        {
            GetActivityShortInfoFromNet(() =>
            {
                
                if (Inst.IsActivityOpen("active_total_cash"))
                {
                    // These four calls pass a null callback, so their short entries are not marked
                    // AccessedNet here, while the red packet call below passes a lambda and is
                    // marked.
                    Inst.GetActivityDetailInfoByScriptNameFromNet("active_total_cash", null);
                }
                if (Inst.IsActivityOpen("active_one_cash"))
                {
                    Inst.GetActivityDetailInfoByScriptNameFromNet("active_one_cash", null);
                }
                if (Inst.IsActivityOpen("active_everday_cash"))
                {
                    Inst.GetActivityDetailInfoByScriptNameFromNet("active_everday_cash", null);
                }
                if (Inst.IsActivityOpen("active_everday_cash_two"))
                {
                    Inst.GetActivityDetailInfoByScriptNameFromNet("active_everday_cash_two", null);

                }
                if (Inst.IsActivityOpen("active_spring_red_packet"))
                {
                    Inst.GetActivityDetailInfoByScriptNameFromNet("active_spring_red_packet", () => { });

                }


            }, null, false);

        }
    }


    /// <summary>
    /// Cleared when short info is parsed with bSetState true; it is only read and written through
    /// ShowRedPoint.
    /// </summary>
    private bool m_bShowRedPoint = true;

    public bool ShowRedPoint
    {
        get
        {
            return m_bShowRedPoint;
        }
        set
        {
            m_bShowRedPoint = value;
        }
    }
    /// <summary>
    /// Holds at most one entry per sid, because every add path first checks for that sid. After a
    /// server parse it is re-sorted by serialNumber. Entries added later by InitDalyActivity,
    /// AddActivity or ModifyActivity are appended at the end without re-sorting. IsActivityOpen
    /// answers from this list alone.
    /// </summary>
    public List<ActivityShortInfo> ActivityShortInfoList = new List<ActivityShortInfo>();

    /// <summary>
    /// Detail objects, also at most one per sid. Lookups return the first match in list order.
    /// </summary>
    public List<ActivityDataBase> ActivityDataList = new List<ActivityDataBase>();

    /// <summary>
    /// Key is ScripeType concatenated with ScripeChildType, so type "a" with child "b" gives "ab".
    /// When two configs produce the same key, the first one in config order is kept. The dictionary
    /// is rebuilt on each GetActivityShortInfoFromNet call.
    /// </summary>
    public Dictionary<string, ActivityConfig> ActivityConfigDic = new Dictionary<string, ActivityConfig>();


    /// <summary>
    /// Only configs with TimeType 1 get a local short entry and detail object, with start time now
    /// and duration Int32.MaxValue. They are marked AccessedNet, so they never trigger the general
    /// OnShowRedPoint(). Both objects are added only if their sid is not listed yet, so repeated
    /// calls keep the first ones.
    /// </summary>
    private void InitDalyActivity()
    {
        var cfgs = ConfigManager.Instance.GetConfigDic<ActivityConfig>();
        for (int cfgIndex = 0, cfgCount = cfgs.Length; cfgIndex < cfgCount; cfgIndex++)
        {
            var key = cfgs[cfgIndex].ScripeType + cfgs[cfgIndex].ScripeChildType;
            var config = cfgs[cfgIndex];
            if (!ActivityConfigDic.ContainsKey(key))
                ActivityConfigDic.Add(key, config);
            if (cfgs[cfgIndex].TimeType.Equals(1))
            {
                ActivityShortInfo _shortData = new ActivityShortInfo((int)cfgs[cfgIndex].id, cfgs[cfgIndex].ScripeType, cfgs[cfgIndex].ScripeChildType, cfgs[cfgIndex].icon, 0);
                _shortData.serialNumber = cfgs[cfgIndex].serialNumber;
                _shortData.startTime = TimeKit.GetNowUnixTime();
                _shortData.durationTime = Int32.MaxValue;
                // VIP gift and reward-the-troops entries get a red point check delegate instead of
                // relying on server data.
                if (cfgs[cfgIndex].ScripeType == Def.ActivityScriptName_VipGift)
                {
                    _shortData.CheakRedPiont = VIPModel.Inst.CheckShowRedPoint;
                }
                if (cfgs[cfgIndex].ScripeType == Def.ActivityScriptName_RewardTheTroops)
                {
                    _shortData.CheakRedPiont = CheckAllRewardTheTroops;

                }
                if (!ActivityShortInfoList.Exists(v => v.sid == _shortData.sid))
                {
                    ActivityShortInfoList.Add(_shortData);
                }
                _shortData.AccessedNet = true;
                ActivityDataBase _data = new ActivityDataBase();
                _data.InitDalyActivity(cfgs[cfgIndex]);
                if (!ActivityDataList.Exists(v => v.sid == _data.sid))
                {
                    ActivityDataList.Add(_data);
                }


            }

        }


    }

    /// <summary>
    /// Returns null when the key is absent, for example before the first
    /// GetActivityShortInfoFromNet has filled the dictionary. The key must be the concatenated type
    /// and child type.
    /// </summary>
    public ActivityConfig GetActivityConfigByScripeType(string type)
    {
        ActivityConfig config = null;
        ActivityConfigDic.TryGetValue(type, out config);
        return config;
    }

    /// <summary>
    /// Reads base info from element [0][0] of the payload into a throwaway object and returns 2 if
    /// that sid is in the short list, otherwise 0; no other value is produced.
    /// </summary>
    public int JudgeActivity(ErlArray erlArray)
    {
        int judegResult = 0;
        ActivityDataBase _data = new ActivityDataBase();
        var ddata = erlArray.Value[0] as ErlArray;
        var ddData = ddata.Value[0] as ErlArray;
        _data.ParseBaseInfo(ddData);

        if (IsActivityOpen(_data.sid))
        {
            judegResult = 2;
        }
        else
        {
            judegResult = 0;
        }
        return judegResult;

    }

    /// <summary>
    /// Base info is parsed twice. The first parse, into a plain ActivityDataBase, only yields
    /// scriptName to choose the subclass. The chosen subclass then parses base info and the full
    /// payload. If the sid already exists, the new objects are not stored, but the AddActivity
    /// event still fires with the new short entry.
    /// </summary>
    public void AddActivity(ErlArray erlArray)
    {
        ActivityDataBase _data = new ActivityDataBase();
        var ddata = erlArray.Value[0] as ErlArray;
        var ddData = ddata.Value[0] as ErlArray;
        _data.ParseBaseInfo(ddData);
        _data = GetActivityDataModelByName(_data.scriptName);
        _data.ParseBaseInfo(ddData);
        _data.InitActivityInfo(erlArray);
        if (!ActivityDataList.Exists(v => v.sid == _data.sid))
        {
            ActivityDataList.Add(_data);
        }


        ActivityShortInfo _shortData = new ActivityShortInfo(_data, false, true);
        if (!ActivityShortInfoList.Exists(v => v.sid == _shortData.sid))
        {
            ActivityShortInfoList.Add(_shortData);
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.AddActivity, _shortData);
        //这里增加临时增益的开启 数据
        if (_data is ActivityDataBuff)
        {
            BuffModel.Instance.AddAcitivityBuff((ActivityDataBuff)_data);
        }

    }

    /// <summary>
    /// Disposes and removes the matching detail object. The DeletActivity event fires even when no
    /// short entry matched, and then its payload is null.
    /// </summary>
    public void DeletActivity(int sid)
    {
        ActivityShortInfo _shortData = null;
        if (ActivityShortInfoList.Exists(v => v.sid.Equals(sid)))
        {
            _shortData = ActivityShortInfoList.Find(v => v.sid.Equals(sid));
            ActivityShortInfoList.Remove(_shortData);
        }
        if (ActivityDataList.Exists(v => v.sid.Equals(sid)))
        {
            var _data = ActivityDataList.Find(v => v.sid.Equals(sid));
            _data.Dispose();
            ActivityDataList.Remove(_data);
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.DeletActivity, _shortData);
    }

    /// <summary>
    /// The short entry is rebuilt from base info only and replaces the old one by remove-then-add,
    /// which moves it to the end of the list. An existing detail object is refreshed in place. When
    /// none exists, _data stays a plain ActivityDataBase, nothing is added to the data list and the
    /// buff branch is skipped.
    /// </summary>
    public void ModifyActivity(ErlArray erlArray)
    {
        ActivityDataBase _data = new ActivityDataBase();
        var ddata = erlArray.Value[0] as ErlArray;
        var ddData = ddata.Value[0] as ErlArray;
        _data.ParseBaseInfo(ddData);
        ActivityShortInfo _shortData = new ActivityShortInfo(_data, true, false);
        if (ActivityShortInfoList.Exists(v => v.sid == _shortData.sid))
        {
            ActivityShortInfo shortInfo = ActivityShortInfoList.Find(v => v.sid == _shortData.sid);
            ActivityShortInfoList.Remove(shortInfo);
        }
        if (!ActivityShortInfoList.Exists(v => v.sid == _shortData.sid))
        {
            ActivityShortInfoList.Add(_shortData);
        }

        if (ActivityDataList.Exists(v => v.sid == _data.sid))
        {
            ActivityDataBase activityData = ActivityDataList.Find(v => v.sid == _data.sid);
            activityData.InitActivityInfo(erlArray);
            _data = activityData;
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.ModifyActivity, _shortData);
        if (_data is ActivityDataBuff)
        {
            BuffModel.Instance.ModifyAcitivityBuff((ActivityDataBuff)_data);
        }
    }

    /// <summary>
    /// Payload is [sid, score] as strings converted with Str2Int. Only the listed rank script names
    /// get CurrentScore set, through an as-cast to the person or guild rank type. The score event
    /// fires for any known sid, even when no branch matched.
    /// </summary>
    public void ActivitySocreUpdate(ErlArray erlArray)
    {
        int _sid = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        int value = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        bool isExsits = ActivityDataList.Exists(v => v.sid.Equals(_sid));
        if (isExsits)
        {
            ActivityDataBase _data = ActivityDataList.Find(v => v.sid.Equals(_sid));
            if (_data.scriptName == "active_feats")
            {
                (_data as ActivityDataPersonRank).CurrentScore = value;
            }
            else if (_data.scriptName == "active_consume_target")
            {
                (_data as ActivityDataPersonRank).CurrentScore = value;
            }
            else if (_data.scriptName == "active_monster_score")
            {
                (_data as ActivityDataPersonRank).CurrentScore = value;
            }
            else if (_data.scriptName == "active_plunder_score")
            {
                (_data as ActivityDataPersonRank).CurrentScore = value;
            }
            else if (_data.scriptName == "active_corps_level")
            {

                (_data as ActivityDataSociatyRank).CurrentScore = value;

            }
            else if (_data.scriptName == "active_corps_town_score")
            {
                (_data as ActivityDataSociatyRank).CurrentScore = value;
            }
            else if (_data.scriptName == "active_corps_town_rank")
            {
                (_data as ActivityDataSociatyRank).CurrentScore = value;
            }
            else if (_data.scriptName == "active_collect_target_rank")
            {
                (_data as ActivityDataPersonRank).CurrentScore = value;
            }
            else if (_data.scriptName == "active_collect_target")
            {
                (_data as ActivityDataPersonRank).CurrentScore = value;
            }

            Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityScoreUpdate, value);
        }



    }

    /// <summary>
    /// Both names must match. With the default empty child name, entries that carry a non-empty
    /// child name are not found by a one-argument call.
    /// </summary>
    public bool IsActivityOpen(string scriptName, string scriptChildName = "")
    {
        return ActivityShortInfoList.Exists(v => v.scriptName == scriptName && v.scriptChildName == scriptChildName);
    }

    public bool IsActivityOpen(int sid)
    {
        return ActivityShortInfoList.Exists(v => v.sid == sid);
    }


    /// <summary>
    /// True only for an active_addition entry whose child name equals typeName and whose State is
    /// 1. The Exists check just skips the loop when no addition entry exists.
    /// </summary>
    public bool IsAdditionActivityOpen(string typeName)
    {
        if (ActivityShortInfoList.Exists(v => v.scriptName == "active_addition"))
        {
            for (int i = 0; i < ActivityShortInfoList.Count; i++)
            {


                if (ActivityShortInfoList[i].scriptName == "active_addition" && ActivityShortInfoList[i].scriptChildName == typeName && ActivityShortInfoList[i].State == 1)
                {


                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same match as IsAdditionActivityOpen, but returns the first matching entry in list order, or
    /// null.
    /// </summary>
    public ActivityShortInfo GetAdditionShortInfo(string typeName)
    {
        if (ActivityShortInfoList.Exists(v => v.scriptName == "active_addition"))
        {
            for (int i = 0; i < ActivityShortInfoList.Count; i++)
            {


                if (ActivityShortInfoList[i].scriptName == "active_addition" && ActivityShortInfoList[i].scriptChildName == typeName && ActivityShortInfoList[i].State == 1)
                {


                    return ActivityShortInfoList[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Searches detail objects, not short entries, for an ActivityDataBuff whose Type equals
    /// typeName. State is not checked here. Returns null when no active_addition short entry exists
    /// or nothing matches.
    /// </summary>
    public ActivityDataBuff GetTheAdditionActivity(string typeName)
    {
        ActivityDataBuff activityData = null;
        if (ActivityShortInfoList.Exists(v => v.scriptName == "active_addition"))
        {

            var addActivityList = GetActivityListByType<ActivityDataBuff>("active_addition");
            int count = addActivityList.Count;
            for (int i = 0; i < count; i++)
            {
                if (addActivityList[i].Type.Equals(typeName))
                {
                    return addActivityList[i];
                }
            }

        }
        return activityData;
    }

    /// <summary>
    /// 获取所有活动短数据
    /// </summary>
    /// <param name="shortInfoErlArray">Short info erl array.</param>
    public void GetActivityShortInfoFromNet(CallBack callBack, ErlArray shortInfoErlArray, bool bSetState = false)
    {
        //每次调用前清空字典
        ActivityConfigDic.Clear();
        // The local daily entries are built before the server entries are merged, so on equal sids
        // the local entry wins. The callback runs only after parsing and sorting finish.
        InitDalyActivity();
        if (shortInfoErlArray == null)
        {
            GameNetBase.getNet<ActivityNet>().GetShortActivityInfo((erlArray) =>
            {
                parseActivityShortInfo(erlArray, callBack, bSetState);
            });
        }
        else
        {
            parseActivityShortInfo(shortInfoErlArray, callBack, bSetState);
        }
    }
    /// <summary>
    /// Each element of the array is one short entry. Entries with a sid already listed are left
    /// unchanged, so this pass does not update their state.
    /// </summary>
    private void parseActivityShortInfo(ErlArray erlArray, CallBack callBack, bool bSetState = false)
    {
        if (bSetState)
        {
            m_bShowRedPoint = false;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity_Main);
        }
        for (int i = 0, count = erlArray.Value.Length; i < count; i++)
        {
            ActivityShortInfo _shortData = new ActivityShortInfo(erlArray.Value[i] as ErlArray);
            if (!ActivityShortInfoList.Exists(v => v.sid == _shortData.sid))
            {
                ActivityShortInfoList.Add(_shortData);
            }
        }
        // OrderBy is a stable sort, so entries with equal serialNumber keep their order. ToList
        // creates a new list object, so any reference held to the previous list no longer sees
        // changes.
        ActivityShortInfoList = ActivityShortInfoList.OrderBy(v => v.serialNumber).ToList();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// 根据活动类型从服务端获取活动信息
    /// </summary>
    /// <param name="scriptName">Script name.</param>
    public void GetActivityDetailInfoByScriptNameFromNet(string scriptName, CallBack callBack, string sid = "")
    {
        // The two collect-target scripts are requested by sid (empty by default). Every other
        // script is requested by its script name.
        if (scriptName == "active_collect_target_rank" || scriptName == "active_collect_target")
        {
            GameNetBase.getNet<ActivityNet>().GetActivityInfoBySID(sid, (erlArray) =>
            {
                infoLimitTimeActivity(scriptName, callBack, erlArray);
            });
        }
        else
        {
            GameNetBase.getNet<ActivityNet>().GetActivityInfoByMod(scriptName, (erlArray) =>
            {
                infoLimitTimeActivity(scriptName, callBack, erlArray);
            });
        }

    }

    /// <summary>
    /// Each payload element is one activity. A new subclass object gets base info from element
    /// [0][0], then activity and user info from the element. An existing object with the same
    /// script and sid is disposed and replaced. One with the same sid but a different script name
    /// blocks the add.
    /// </summary>
    private void infoLimitTimeActivity(string scriptName, CallBack callBack, ErlArray erlArray)
    {

        // Captured before the loop, but the loop does not change the short list, so this equals
        // its count when the marking loop runs.
        int _index = ActivityShortInfoList.Count;
        for (int i = 0; i < erlArray.Value.Length; i++)
        {
            var _data = erlArray.Value[i] as ErlArray;
            ActivityDataBase _activityData = GetActivityDataModelByName(scriptName);
            var ddata = _data.Value[0] as ErlArray;
            var ddData = ddata.Value[0] as ErlArray;
            _activityData.ParseBaseInfo(ddData);
            _activityData.InitActivityInfo(_data);
            _activityData.InitActivityUserInfo(_data);

            if (ActivityDataList.Exists(v => v.scriptName.Equals(scriptName) && v.sid.Equals(_activityData.sid)))
            {
                ActivityDataBase activityData = ActivityDataList.Find(v => v.scriptName.Equals(scriptName) && v.sid.Equals(_activityData.sid));
                activityData.Dispose();
                ActivityDataList.Remove(activityData);
            }
            if (!ActivityDataList.Exists(v => v.sid == _activityData.sid))
            {
                ActivityDataList.Add(_activityData);
            }

        }

        // AccessedNet is set only for callers that pass a callback. It clears the general red
        // point from OnShowRedPoint() for every short entry of this script.
        if (callBack != null)
        {
            for (int i = 0; i < _index; i++)
            {
                if (ActivityShortInfoList[i].scriptName.Equals(scriptName))
                {
                    ActivityShortInfoList[i].AccessedNet = true;
                }
            }
        }
       
        if (callBack != null)
        {
            callBack();
        }

    }

    /// <summary>
    /// Returns a new object on each call. active_old_role and any unlisted name fall back to plain
    /// ActivityDataBase; unlisted names also log an error.
    /// </summary>
    ActivityDataBase GetActivityDataModelByName(string scriptName)
    {
        ActivityDataBase _activityData = new ActivityDataBase();
        switch (scriptName)
        {
            case ("active_ld"): return new ActivityDataLottery();
            case ("active_cash_award"): return new ActivityData_TimeLimitGift();
            case ("active_sworn_brothers"): return new ActivityDataVipLimitLottery();
            case ("active_consume_target"):
            case ("active_monster_score"):
            case ("active_plunder_score"):
            case ("active_feats"):
            case ("active_collect_resource_rank"):
            case ("active_collect_target_rank"):
            case ("active_collect_target"):
                return new ActivityDataPersonRank();
            case ("active_corps_level"): return new ActivityDataSociatyRank();
            case ("active_corps_town_rank"):
            case ("active_corps_town_score"):
                return new ActivityDataSociatyRank();
            case ("active_addition"): return new ActivityDataBuff();
            case ("active_monster_drop"): return new ActivityMonsterDrop();
            case ("active_duplicate_drop"): return new ActivityDuplicateDrop();
			//元宵公告的活动数据
			case ("active_exchange"): return new ActivityExchange (); //元宵活动
			//充值活动
			case ("active_total_cash"):return new ActivityTotalRecharge();
			case("active_one_cash"):return new ActivityOneRecharge();
			case("active_everday_cash"):return new ActivityEveryDayRecharge();
            case ("active_everday_cash_two"): return new ActivityEveryDayTwoRecharge();
            case ("active_duplicate_star_rank"): return new ActivityDataLevelStarRank();
            case ("active_castle_rank"): return new ActivityDataCityLevelRank();
            case ("active_corps_boss"): return new ActivityDataSociatyMapBoss();
            case ("active_sign_in"): return new TimeSignInActivityData();
            //新春活動
            case ("active_seek_precious"): return new ActivityDataPalaceTreasure();
            case ("active_old_role"): return _activityData;
            case ("active_spring_red_packet"): return new RedPackActivityData();
			default:Log.Error("没有定义的活动类型：" + _activityData.scriptName);return _activityData;
        }
    }
    /// <summary>
    /// 根据活动名称获取活动短数据
    /// </summary>
    /// <returns>The shor info from short list.</returns>
    public ActivityShortInfo GetActivityShortInfoByScriptName(string scriptName)
    {
        ActivityShortInfo _shortData = null;
        for (int i = 0, count = ActivityShortInfoList.Count; i < count; i++)
        {
            if (ActivityShortInfoList[i].scriptName.Equals(scriptName))
            {
                _shortData = ActivityShortInfoList[i];
                break;
            }
        }
        return _shortData;
    }
    /// <summary>
    /// 根据活动sid获取活动短数据
    /// </summary>
    /// <returns>The shor info from short list.</returns>
    public ActivityShortInfo GetActivityShortInfoBySid(int sid)
    {
        ActivityShortInfo _shortData = null;
        for (int i = 0, count = ActivityShortInfoList.Count; i < count; i++)
        {
            if (ActivityShortInfoList[i].sid == sid)
            {
                _shortData = ActivityShortInfoList[i];
                break;
            }
        }
        return _shortData;
    }

    /// <summary>
    /// Uses an as-cast, so an object with this script name that is not a T shows up as a null
    /// element in the returned list.
    /// </summary>
    public List<T> GetActivityListByType<T>(string scriptName) where T : ActivityDataBase
    {
        List<T> _lists = new List<T>();
        for (int i = 0, count = ActivityDataList.Count; i < count; i++)
        {
            if (ActivityDataList[i].scriptName.Equals(scriptName))
            {
                _lists.Add(ActivityDataList[i] as T);
            }
        }
        return _lists;
    }

    /// <summary>
    /// Returns null both when the sid is absent and when the first object with that sid is not a T.
    /// </summary>
    public T GetActivityDetailDataBySid<T>(int sid) where T : ActivityDataBase
    {
        T _data = null;
        for (int i = 0, count = ActivityDataList.Count; i < count; i++)
        {
            if (ActivityDataList[i].sid.Equals(sid))
            {
                _data = ActivityDataList[i] as T;
                break;
            }
        }
        return _data;
    }

    /// <summary>
    /// First detail object in list order with this script name, or null.
    /// </summary>
    public ActivityDataBase GetActivityByScriptName(string scriptName)
    {
        ActivityDataBase _activityData = null;
        if (ActivityDataList.Exists(v => v.scriptName == scriptName))
        {
            _activityData = ActivityDataList.Find(v => v.scriptName == scriptName);
        }
        return _activityData;
    }

    /// <summary>
    /// First detail object with this sid, or null.
    /// </summary>
    public ActivityDataBase GetActivityBySid(int sid)
    {
        ActivityDataBase _activityData = null;
        if (ActivityDataList.Exists(v => v.sid == sid))
        {
            _activityData = ActivityDataList.Find(v => v.sid == sid);
        }
        return _activityData;
    }

    /// <summary>
    /// 红点 分开类型  在任务面板显示红点
    /// </summary>
    /// <returns>The show red point.</returns>
    public bool OnShowRedPoint()
    {
        bool showRed = false;
        for (int i = 0, count = ActivityShortInfoList.Count; i < count; i++)
        {
            if (ActivityShortInfoList[i].AccessedNet == false)
            {
                showRed = true;
                break;
            }
        }
        return showRed;
    }

    /// <summary>
    /// Returns false unless the script is open with an empty child name. The detail object's own
    /// ShowRedPoint() wins; the short entry's flag is used only when no detail is loaded yet.
    /// </summary>
    public bool OnShowRedPoint(string scriptName)
    {
        bool showRed = false;
        if (IsActivityOpen(scriptName))
        {
            var activityData = GetActivityByScriptName(scriptName);
            if (activityData != null)
            {
                showRed = activityData.ShowRedPoint();
            }
            else
            {

                ActivityShortInfo _shortData = ActivityModel.Inst.GetActivityShortInfoByScriptName(scriptName);
                if (_shortData != null)
                {
                    return _shortData.ShowRedPoint;
                }
            }

        }
        return showRed;
    }
    /// <summary>
    /// Same rule as the script-name overload, but lookups go by sid.
    /// </summary>
    public bool OnShowRedPoint(int sid)
    {
        bool showRed = false;
        if (IsActivityOpen(sid))
        {
            var activityData = GetActivityBySid(sid);
            if (activityData != null)
            {
                showRed = activityData.ShowRedPoint();
            }
            else
            {

                ActivityShortInfo _shortData = ActivityModel.Inst.GetActivityShortInfoBySid(sid);
                if (_shortData != null)
                {
                    return _shortData.ShowRedPoint;
                }
            }

        }
        return showRed;
    }
    /// <summary>
    /// 主界面的活动红点
    /// </summary>
    /// <returns></returns>
    public bool CheckShowRedPointInMainView()
    {
        int count = ActivityModel.Inst.ActivityShortInfoList.Count;
        int additonCount = 0;
        int limitActivityCount = 0;
        for (int i = 0; i < count; i++)
        {
            ActivityShortInfo shortInfo = ActivityModel.Inst.ActivityShortInfoList[i];
            //0龙窗之印不能显示红点
            if (shortInfo.scriptName.Equals("active_spring_red_packet"))
            {
                continue;
            }

            //0增益只取一次
            if (shortInfo.scriptName.Equals("active_addition"))
            {
                if (additonCount.Equals(0))
                {
                    if (shortInfo.config == null || shortInfo.config.TimeType == 2)
                    {
                        limitActivityCount++;
                    }
                    additonCount++;
                    if (shortInfo.ShowRedPoint)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (shortInfo.config == null)
                {
                    Log.Error("活动没有本地配置数据！！！！" + shortInfo.scriptName + "  " + shortInfo.scriptChildName);
                    continue;
                }
                if (shortInfo.config.visible == 1)
                {
                    if (shortInfo.config == null || shortInfo.config.TimeType == 2)
                    {
                        limitActivityCount++;
                    }
                    // The VIP gift entry also lights the main red point when VIPModel reports
                    // IsCanShowAndOverForActivity, regardless of its own flag.
                    if (shortInfo.scriptName.Equals(Def.ActivityScriptName_VipGift) && VIPModel.Inst.IsCanShowAndOverForActivity)
                    {
                        return true;
                    }
                    if (shortInfo.ShowRedPoint)
                    {
                        return true;
                    }
                }
            }
        }
        return false;

    }

    private bool m_bHasClose = false;

    public bool HasCloseView
    {
        get
        {
            return m_bHasClose;
        }
        set
        {
            m_bHasClose = value;
        }
    }


	/// <summary>
	/// A condition id in this list turns off the matching slot's red point in CheckRewardTheTroops.
	/// </summary>
	public List<int> RewardTheTroopsList = new List<int>();

    /// <summary>
    /// 领取悬赏令定时器
    /// </summary>
    public void ReawrdTheTroopsTimer()
    {
        ActivityConfig activityConfig = ConfigManager.Instance.GetConfigFromDic<ActivityConfig>(3);
        int currentDaySecondS = GameUtils.GetCurrentDaySecondS();
        for (int i = 0; i < activityConfig.OpenTime.Length; i++)
        {
            if (currentDaySecondS < activityConfig.OpenTime[i][0])
            {
                int timer = activityConfig.OpenTime[i][0] - currentDaySecondS;
                TimerManager.AddTimer(timer, () =>
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
                    //递归调用检查
                    ReawrdTheTroopsTimer();

                }, true);
            }
        }

    }



    /// <summary>
    /// 根据索引id 1隐秘敌情or2突然事件查相应的红点
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool CheckRewardTheTroops(int index)
    {

        bool showRed = false;
        ActivityConfig activityConfig = ConfigManager.Instance.GetConfigFromDic<ActivityConfig>(3);
        int currentDaySecondS = GameUtils.GetCurrentDaySecondS();
        string[] desc = activityConfig.desc.Split('+');

        int conditionID = index == 0 ? 521210 : 521211;
        if (!RewardTheTroopsList.Contains(conditionID) && currentDaySecondS >= activityConfig.OpenTime[index][0])
        {

            showRed = true;

        }
        return showRed;
    }

    /// <summary>
    /// 判断悬赏令的两个红点
    /// </summary>
    /// <returns></returns>
    public bool CheckAllRewardTheTroops()
    {
        // Short-circuits, so slot 1 is checked only when slot 0 shows no red point.
        return CheckRewardTheTroops(0) || CheckRewardTheTroops(1);
    }
}
