/*
 * Keeps a lazily created, single shared model of map towns and areas for the map type currently
 * loaded. It is first built from config tables, then updated from server ErlArray replies and
 * pushed ownership changes. ParseServerData and OnCityChange write owner uid, name, country and
 * exp into TownDataS, and copy a country into AreaDataS through the area found from a town's
 * UVCoord. Query methods scan copied key lists to filter towns by country, sociaty uid, capital
 * flag or tech id, and to sum config power. Two red-point flags raise CapicalEvent_Change only
 * when their value flips. A few config-derived values are cached behind -1 or null sentinels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapTownModel : ModelBase
{
    private static MapTownModel mInst;
    /// <summary>
    /// Created on first access. The constructor runs InitData, so the towns and areas held depend
    /// on MapModel.Inst.currMapType at that moment. After Dispose clears mInst, the next access
    /// builds a fresh instance from config again.
    /// </summary>
    public static MapTownModel Inst
    {
        get
        {
            if (mInst == null) { mInst = new MapTownModel(); }
            return mInst;
        }
    }

    /// <summary>
    /// Keyed by area config id and filled from MapAreaConfig rows of the current map type. Server
    /// data only ever updates Country on these entries.
    /// </summary>
    public Dictionary<long, MiniMapAreaData> AreaDataS = new Dictionary<long, MiniMapAreaData>();
    /// <summary>
    /// Keyed by town SID, each entry built from its MapAreaTownConfig row. Owner uid, owner name,
    /// country and exp are filled in later by server parsing and pushes.
    /// </summary>
    public Dictionary<long, MiniMapTownData> TownDataS = new Dictionary<long, MiniMapTownData>();

    /// <summary>
    /// -1 marks the value as not yet computed; MapTownEquipStartTime fills it on first read.
    /// </summary>
    private int mMapTownEquipStartTime = -1;

    /// <summary>
    /// Backing fields for MyStateHasEvent and AllCapitalHasEvent. Writing these fields directly
    /// skips the change event that the properties dispatch.
    /// </summary>
    public bool mMyStateHasEvent;
    public bool mAllCapitalHasEvent;

    private Dictionary<int, List<KeyValuePair<string, string>>> mAllStateEvents = new Dictionary<int, List<KeyValuePair<string, string>>>();

    /// <summary>
    /// 皇城内城市周期计算数据缓存
    /// </summary>
    public Dictionary<long, int> TownsCycleNum = new Dictionary<long, int>();

    private MapTownModel()
    {
        InitData();
    }

    /// <summary>
    /// 初始化城池、村数据（第一次根据不同地图构建 中原地图、赤壁地图）
    /// </summary>
    private void InitData()
    {
        // Clearing first lets this method rebuild both dictionaries from scratch. The parse
        // methods call it when a key is missing, and that rebuild also drops every server value
        // applied so far.
        AreaDataS.Clear();
        TownDataS.Clear();

        var _AreaDic = YoukiaCore.ConfigManager.Instance.GetConfigDic<MapAreaConfig>();

        foreach (var kvp in _AreaDic)
        {
            // Rows of any other map type are skipped, so both dictionaries describe one map only.
            if (kvp.MapType == (int)MapModel.Inst.currMapType)
            {
                var _AreaData = new MiniMapAreaData();
                _AreaData.SID = (int)kvp.id;
                _AreaData.MapAreaData = kvp;
                // Dictionary.Add throws on a repeated key, so area ids must be unique within a map
                // type.
                AreaDataS.Add(_AreaData.SID, _AreaData);
            }
        }

        var _TownDic = YoukiaCore.ConfigManager.Instance.GetConfigDic<MapAreaTownConfig>();
        foreach (var kvp in _TownDic)
        {
            if (kvp.mapType == (int)MapModel.Inst.currMapType)
            {
                var _TownData = new MiniMapTownData(kvp, 0);
                // Same rule for towns: two configs with the same SID on one map type make Add
                // throw.
                TownDataS.Add(_TownData.SID, _TownData);
            }
        }
    }

    /// <summary>
    /// 更新城区数据（程序启动后更新 小地图所需要的城市数据）
    /// </summary>
    /// <param name="_ReturnData"></param>
    public void ParseServerData(ErlArray _ReturnData)
    {
        // Each entry is one army group laid out as [uid, name, country, town list, area list].
        // Towns are parsed before areas, and both receive the same owner uid, name and country.
        for (int i = 0; i < _ReturnData.Value.Length; ++i)
        {
            ErlArray _DataInfo = _ReturnData.Value[i] as ErlArray;
            string _ArmUid = _DataInfo.Value[0].getValueString();
            string _ArmyName = _DataInfo.Value[1].getValueString();
            int _ArmyCountry = GameUtils.Str2Int(_DataInfo.Value[2].getValueString());
            ErlArray _TownArray = _DataInfo.Value[3] as ErlArray;
            ParseTownServerData(_TownArray, _ArmUid, _ArmyName, _ArmyCountry);
            ErlArray _AreaArray = _DataInfo.Value[4] as ErlArray;
            ParseAreaServerData(_AreaArray, _ArmUid, _ArmyName, _ArmyCountry);
        }
    }
    /// <summary>
    /// 解析server返回的有关州的数据
    /// </summary>
    /// <param name="_AreaArray"></param>
    /// <param name="armyGroupUid"></param>
    /// <param name="armyGroupName"></param>
    /// <param name="country"></param>
    private void ParseAreaServerData(ErlArray _AreaArray, string armyGroupUid, string armyGroupName, int country)
    {
        // Each area entry is [town SID, exp]. The area is not sent directly; it is derived from
        // the town's UVCoord through MapModel.GetAreaForUV.
        for (int i = 0; i < _AreaArray.Value.Length; i++)
        {
            ErlArray _DataInfo = _AreaArray.Value[i] as ErlArray;
            long _CitySID = GameUtils.Str2Long(_DataInfo.Value[0].getValueString());
            // A config row must exist for the SID, because UVCoord is read without a null check.
            int[] uv = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(_CitySID).UVCoord;
            long _AreaSID = MapModel.Inst.GetAreaForUV(uv[0], uv[1]).id;
            // An unknown area id triggers a full rebuild from config. If the key is still absent
            // afterwards, the indexer below throws KeyNotFoundException.
            if (!AreaDataS.ContainsKey(_AreaSID))
                InitData();
            AreaDataS[_AreaSID].Country = country;
            // The town named in the area entry is also given owner, country and exp, the same
            // fields ParseTownServerData writes.
            TownDataS[_CitySID].SociatyUid = armyGroupUid;
            TownDataS[_CitySID].SociatyName = armyGroupName;
            TownDataS[_CitySID].Country = country;
            TownDataS[_CitySID].Exp = GameUtils.Str2Int(_DataInfo.Value[1].getValueString());
        }
    }
    /// <summary>
    /// 解析server返回的有关城池的数据
    /// </summary>
    /// <param name="_TownArray"></param>
    /// <param name="armyGroupUid"></param>
    /// <param name="armyGroupName"></param>
    /// <param name="country"></param>
    private void ParseTownServerData(ErlArray _TownArray, string armyGroupUid, string armyGroupName, int country)
    {
        // Each town entry is [SID, exp]. Owner uid, name and country come from the enclosing
        // army-group entry.
        for (int i = 0; i < _TownArray.Value.Length; i++)
        {
            ErlArray _DataInfo = _TownArray.Value[i] as ErlArray;
            long _CitySID = GameUtils.Str2Long(_DataInfo.Value[0].getValueString());
            // Same recovery as for areas: an unknown SID rebuilds both dictionaries before the
            // indexer is used.
            if (!TownDataS.ContainsKey(_CitySID))
                InitData();
            TownDataS[_CitySID].Exp = GameUtils.Str2Int(_DataInfo.Value[1].getValueString());
            TownDataS[_CitySID].SociatyUid = armyGroupUid;
            TownDataS[_CitySID].SociatyName = armyGroupName;
            TownDataS[_CitySID].Country = country;
        }
    }

    /*
     * 更新红点数据
     */
    public void GetInitServerEventRed(ErlArray _Data)
    {
        Vector2 capitalUV = MapModel.Inst.myCityMapPos;
        MapAreaConfig _StateDataCfg = MapModel.Inst.GetAreaForUV((int)capitalUV.x, (int)capitalUV.y);

        // Index 0 is the flag for the player's own state and index 1 the flag for all capitals.
        // Only the value 1 sets a flag; any other value clears it. Assigning through the
        // properties fires CapicalEvent_Change only on an actual change.
        bool _MyStateHasEvent = (GameUtils.Str2Int(_Data.Value[0].getValueString())) == 1;
        bool _OtherStateHasEvent = (GameUtils.Str2Int(_Data.Value[1].getValueString()) == 1);

        Inst.MyStateHasEvent = _MyStateHasEvent;
        Inst.AllCapitalHasEvent = _OtherStateHasEvent;
    }

    /// <summary>
    /// 推送来的军团占领
    /// </summary>
    /// <param name="country"></param>
    /// <param name="ArmyGropUid"></param>
    public void OnCityChange(long citysid, PlayerCountry country, long ArmyGropUid, string ArmyGropName, int nowExp, ErlArray stateInfo)
    {
        // The old owner is captured before the fields are overwritten, so the early return below
        // can tell whether ownership changed. A null owner becomes "0", so a town with no recorded
        // owner compares equal to an incoming uid of 0.
        string _oldSocialUid = TownDataS[citysid].SociatyUid;
        if (_oldSocialUid == null)
            _oldSocialUid = "0";
        // Country, owner and exp are written before the early return, so they are refreshed even
        // when the owner is unchanged.
        TownDataS[citysid].Country = (int)country;
        TownDataS[citysid].SociatyUid = ArmyGropUid.ToString();
        TownDataS[citysid].SociatyName = ArmyGropName;
        TownDataS[citysid].Exp = nowExp;

        // Only a capital carries its area's country. The area is located through the town's
        // UVCoord, the same lookup ParseAreaServerData uses.
        if (TownDataS[citysid].config.IsCapital)
        {
            int[] uv = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(citysid).UVCoord;
            long _AreaSID = MapModel.Inst.GetAreaForUV(uv[0], uv[1]).id;
            AreaDataS[_AreaSID].Country = (int)country;
        }

        // The town is dropped from the fighting list on every push, whether or not its owner
        // changed.
        SociatySystemModel.Inst.MySociatyData.RemoveFightingCityData(citysid);

        // Same owner: no city-list changes, no capital-name update, no events and no red points.
        if (_oldSocialUid == ArmyGropUid.ToString())
            return;

        if (SociatySystemModel.Inst.HasSociaty())
        {
            // When the new owner is the player's sociaty, stateInfo is read as [state, start time,
            // end time] to build the new SociatyCityData. In every other case stateInfo is not
            // touched.
            if (ArmyGropUid.ToString() == SociatySystemModel.Inst.MySociatyData.Uid)
            {
                var newCity = new SociatyCityData(citysid);
                newCity.state = (MapCityState)GameUtils.Str2Int(stateInfo.Value[0].getValueString());
                newCity.stateStartTime = GameUtils.Str2Int(stateInfo.Value[1].getValueString());
                newCity.stateEndTime = GameUtils.Str2Int(stateInfo.Value[2].getValueString());
                SociatySystemModel.Inst.MySociatyData.AddCityData(newCity);

                // Marks the conquest effect and queues the city-battle attack window to be shown.
                TownChangeEffectModel.Inst.effectType = TownChangeEffectModel.EffectType.GongChengShengLi;
                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.CITYBATTLEATTACK, true);


            }
            else
            {
                // Any other new owner removes the town from the player's sociaty list, whether or
                // not it was in that list.
                SociatySystemModel.Inst.MySociatyData.RemoveCityData(citysid);
            }
        }

        // For the imperial capital, the displayed owner name and country follow the new owner.
        if (ImperialCapitalModel.Instance.CheckIsImperialCapital(citysid))
        {
            ImperialCapitalModel.Instance.UpdateImperialCapitalOwnerName(ArmyGropName, country);
        }


        Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAbandonCity, citysid);

        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapFloatingInfo, TileDataType.none); //城池变化时刷新占领状态
        // A country of 0 after the update counts as an abandon; any other value counts as a change
        // of owner. Either path goes through AddTownEvent, which may raise the red-point flags.
        if (TownDataS[citysid].Country == 0)
        {
            AddTownEvent(TownEventType.AbandonChange, TownDataS[citysid]);
        }
        else
        {
            AddTownEvent(TownEventType.BelongChange, TownDataS[citysid]);
        }

        Main.Inst.GlobalEvent.DispatchEvent(eName.OnTowmModelRefresh);
    }


    /// <summary>
    /// 检查该城池是不是吴超的
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public bool CheckIsWuChao(MapAreaTownConfig config)
    {
        // Decided only by comparing mapShowType with the fixed value 247.
        return config.mapShowType == 247;
    }


    /// <summary>
    /// 更新城池里军团名称，在军团改名的时候
    /// </summary>
    /// <param name="socUid"></param>
    /// <param name="newName"></param>
    public void OnSociatyNameChange(string socUid, string newName)
    {
        // Keys are copied so the loop walks a fixed list. Only SociatyName changes, and every town
        // held by that uid gets the new name.
        List<long> _AllKeys = new List<long>(TownDataS.Keys);
        for (int i = 0, len = TownDataS.Count; i < len; i++)
        {
            var _SID = _AllKeys[i];
            if (TownDataS[_SID].SociatyUid == socUid)
            {
                TownDataS[_SID].SociatyName = newName;
            }
        }
    }

    /// <summary>
    /// 城池等级，经验变化
    /// </summary>
    /// <param name="citysid"></param>
    /// <param name="exp"></param>
    public void OnCityExpChange(long citysid, int exp)
    {
        // Only Exp is stored here. AddTownEvent may then set red points, and two refresh events
        // follow.
        TownDataS[citysid].Exp = exp;

        AddTownEvent(TownEventType.LVChange, TownDataS[citysid]);

        Main.Inst.GlobalEvent.DispatchEvent(eName.OnTowmModelRefresh);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapTownView);
    }

    /// <summary>
    /// Returns capital SIDs grouped by owning country. Non-capitals and capitals with country 0 are
    /// left out, and all three lists exist even when empty. A Country value other than Wei, Shu or
    /// Wu has no key in the result, so the indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<PlayerCountry, List<long>> GetOwnerCitys()
    {
        Dictionary<PlayerCountry, List<long>> result = new Dictionary<PlayerCountry, List<long>>();
        result.Add(PlayerCountry.Wei, new List<long>());
        result.Add(PlayerCountry.Shu, new List<long>());
        result.Add(PlayerCountry.Wu, new List<long>());

        var townKeys = new List<long>(TownDataS.Keys);
        for (int i = 0, len = townKeys.Count; i < len; i++)
        {
            var _SID = townKeys[i];
            var townData = TownDataS[_SID];
            if (townData.config.IsCapital)
            {
                if (townData.Country != 0)
                {
                    result[(PlayerCountry)townData.Country].Add(_SID);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 是否可以出战城池
    /// </summary>
    /// <param name="towndata"></param>
    /// <returns></returns>
    public bool CanAtkMainCity(MapTileTownData towndata, bool needNotice = true)
    {
        // Without a sociaty the answer is false, and no popup is shown even when needNotice is
        // true.
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }
        var miniTownData = towndata.GetMiniMapData();
        if (miniTownData.IsMineTown)//如果是占领城市直接可以进去
        {
            return true;
        }
        MapAreaTownConfig config = towndata.Config;
        // atkCondition layout: element 0 is how many of the listed towns must be held, and the
        // remaining elements are town SIDs. A null or empty array means the town has no condition.
        if (config.atkCondition == null || config.atkCondition.Length == 0)
        {
            return true;
        }
        string atkConditionName = null;
        int mySociatyOccupyNum = 0;
        // The loop starts at 1 to skip the count. Example: with [2, a, b, c], holding a and c
        // gives mySociatyOccupyNum 2, and 2 >= 2 allows entry. Holding only b gives 1, so entry is
        // refused and the popup lists a、b、c.
        for (int i = 1, len = config.atkCondition.Length; i < len; i++)
        {
            var _scSid = config.atkCondition[i];
            // Every listed SID must be present in TownDataS, or the indexer throws.
            MiniMapTownData townData = Inst.TownDataS[_scSid];

            if (!String.IsNullOrEmpty(atkConditionName))
            {
                atkConditionName += "、";
            }
            atkConditionName += townData.config.name;

            if (!String.IsNullOrEmpty(townData.SociatyUid) && townData.SociatyUid.Equals(SociatySystemModel.Inst.MySociatyData.Uid))//判断占领情况
            {
                mySociatyOccupyNum++;
            }
        }
        bool _IsGotoMainCity = mySociatyOccupyNum >= (int)config.atkCondition[0];
        if (needNotice && _IsGotoMainCity == false)
        {
            string msg = "";
            // The popup message gets the target town's name, the required count and the joined
            // list of condition town names.
            msg = Lang.get("Map_Army_Tip6", config.name, (int)config.atkCondition[0], atkConditionName);
            PopViewManager.Instance.ShowPopView(msg, "");
        }

        return _IsGotoMainCity;
    }

    public bool IsMineTown(long townCitySid)
    {
        // Returns false without a sociaty or for an unknown SID. A town whose SociatyUid is null
        // also gives false, because Equals with null returns false.
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }
        if (!Inst.TownDataS.ContainsKey(townCitySid))
        {
            return false;
        }
        MiniMapTownData townData = Inst.TownDataS[townCitySid];
        return SociatySystemModel.Inst.MySociatyData.Uid.Equals(townData.SociatyUid);
    }

    /// <summary>
    /// Capitals and ordinary towns are both included. The match is on the country's int value, so a
    /// value of 0 would return the towns with no country.
    /// </summary>
    public List<MiniMapTownData> GetOccupyTownForCountry(PlayerCountry _Country)
    {
        List<MiniMapTownData> _result = new List<MiniMapTownData>();
        List<long> TownDataKeys = new List<long>(this.TownDataS.Keys);
        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            if (TownDataS[TownDataKeys[i]].Country == (int)_Country)
            {
                _result.Add(TownDataS[TownDataKeys[i]]);
            }
        }
        return _result;
    }
    /// <summary>
    /// Splits the sociaty's towns into two lists: towns whose IsGranary is true go to the out list,
    /// and all others go to the returned list. Matching uses plain string equality, so a null uid
    /// matches towns with no owner.
    /// </summary>
    public List<MiniMapTownData> GetOccupyTownBySociaty(string _SociatyUID, out List<MiniMapTownData> _TownData)
    {
        List<MiniMapTownData> _result = new List<MiniMapTownData>();
        _TownData = new List<MiniMapTownData>();
        List<long> TownDataKeys = new List<long>(this.TownDataS.Keys);
        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            if (TownDataS[TownDataKeys[i]].SociatyUid == _SociatyUID)
            {
                if (TownDataS[TownDataKeys[i]].IsGranary())
                {
                    _TownData.Add(TownDataS[TownDataKeys[i]]);
                }
                else
                {
                    _result.Add(TownDataS[TownDataKeys[i]]);
                }
            }
        }
        return _result;
    }
    /// <summary>
    /// 获取当前阵营占领城池的SID
    /// </summary>
    /// <param name="_Country"></param>
    /// <returns></returns>
    public List<long> GetOccupyTownSidsForCountry(PlayerCountry _Country)
    {
        // Same filter as GetOccupyTownForCountry, but returns SIDs instead of town data.
        List<long> _result = new List<long>();

        List<long> TownDataKeys = new List<long>(this.TownDataS.Keys);
        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            if (TownDataS[TownDataKeys[i]].Country == (int)_Country)
            {
                _result.Add(TownDataS[TownDataKeys[i]].SID);
            }
        }
        return _result;
    }
    /// <summary>
    /// The returned list holds every match. The two out lists split that same set by
    /// config.IsCapital, so together they always equal the returned list.
    /// </summary>
    public List<long> GetOccupyCitySidsByCountry(PlayerCountry _Country, out List<long> _Capitals, out List<long> _Towns)
    {
        List<long> _result = new List<long>();
        _Capitals = new List<long>();
        _Towns = new List<long>();

        List<long> TownDataKeys = new List<long>(this.TownDataS.Keys);
        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            if (TownDataS[TownDataKeys[i]].Country == (int)_Country)
            {
                _result.Add(TownDataS[TownDataKeys[i]].SID);
                if (TownDataS[TownDataKeys[i]].config.IsCapital)
                {
                    _Capitals.Add(TownDataS[TownDataKeys[i]].SID);
                }
                else
                {
                    _Towns.Add(TownDataS[TownDataKeys[i]].SID);
                }
            }
        }
        return _result;
    }

    /// <summary>
    /// 获取阵营占领的州
    /// </summary>
    /// <param name="_Country"></param>
    /// <returns></returns>
    public List<MiniMapAreaData> GetOccupyAreaForCountry(PlayerCountry _Country)
    {
        List<MiniMapAreaData> _result = new List<MiniMapAreaData>();
        List<long> AreaDataKeys = new List<long>(this.AreaDataS.Keys);

        // The loop is bounded by AreaDataS.Count while indexing the copied key list; the two
        // lengths are equal. An area's Country is only ever written by ParseAreaServerData or by a
        // capital changing owner.
        for (int i = 0; i < AreaDataS.Count; i++)
        {
            if (AreaDataS[AreaDataKeys[i]].Country == (int)_Country)
            {
                _result.Add(AreaDataS[AreaDataKeys[i]]);
            }
        }
        return _result;
    }

    /// <summary>
    /// 城池列表总战力
    /// </summary>
    /// <param name="_towns"></param>
    /// <returns></returns>
    public int GetTownsTotalPower(List<MiniMapTownData> _towns)
    {
        // Sums config Power with no checks; a null list or a null entry throws.
        int _TotalPower = 0;
        for (int i = 0; i < _towns.Count; i++)
        {
            _TotalPower += _towns[i].config.Power;
        }
        return _TotalPower;
    }
    /// <summary>
    /// 城池列表
    /// </summary>
    /// <param name="_townSids"></param>
    /// <returns></returns>
    public int GetTownsTotalPower(List<long> _townSids)
    {
        // SIDs missing from TownDataS add nothing to the total, so unknown SIDs are ignored
        // without error.
        int _TotalPower = 0;
        for (int i = 0; i < _townSids.Count; i++)
        {
            long sid = _townSids[i];
            if (TownDataS.ContainsKey(sid))
            {
                _TotalPower += TownDataS[sid].config.Power;
            }
        }
        return _TotalPower;
    }

    public int GetCitysTotalPowers(List<long> _TownSids,
        out List<SociatyOccupyCityData> _SociatyOccupyCapital
    , out List<SociatyOccupyCityData> _SociatyOccupyTown
        )
    {
        // Owners are grouped by SociatyName, with one map for capitals and one for other towns.
        // Every listed town therefore needs a non-null name, since a null dictionary key throws.
        Dictionary<string, SociatyOccupyCityData> _Capitals = new Dictionary<string, SociatyOccupyCityData>();
        Dictionary<string, SociatyOccupyCityData> _Towns = new Dictionary<string, SociatyOccupyCityData>();

        int _TotalPower = 0;
        // Example: SIDs of two capitals owned by A, one capital owned by B and one town owned by A
        // give one capital group for A with 2 SIDs, one for B with 1, and one town group for A
        // with 1. The returned total is the sum of all four powers.
        for (int i = 0; i < _TownSids.Count; i++)
        {
            long sid = _TownSids[i];
            if (TownDataS.ContainsKey(sid))
            {
                _TotalPower += TownDataS[sid].config.Power;
                if (TownDataS[sid].config.IsCapital)
                {
                    if (_Capitals.ContainsKey(TownDataS[sid].SociatyName))
                    {
                        _Capitals[TownDataS[sid].SociatyName].SociatyOccupyCItys.Add(TownDataS[sid].SID);
                    }
                    else
                    {
                        var _data = new SociatyOccupyCityData(TownDataS[sid].SociatyName);
                        _data.SociatyOccupyCItys.Add(TownDataS[sid].SID);
                        _Capitals.Add(TownDataS[sid].SociatyName, _data);
                    }
                }
                else
                {
                    if (_Towns.ContainsKey(TownDataS[sid].SociatyName))
                    {
                        _Towns[TownDataS[sid].SociatyName].SociatyOccupyCItys.Add(TownDataS[sid].SID);
                    }
                    else
                    {
                        var _data = new SociatyOccupyCityData(TownDataS[sid].SociatyName);
                        _data.SociatyOccupyCItys.Add(TownDataS[sid].SID);
                        _Towns.Add(TownDataS[sid].SociatyName, _data);
                    }
                }
            }
        }
        _SociatyOccupyCapital = new List<SociatyOccupyCityData>(_Capitals.Values);
        // Groups are sorted by the number of towns held, largest first, so A with 3 capitals comes
        // before B with 1. List.Sort is unstable, so groups with equal counts have no fixed order.
        _SociatyOccupyCapital.Sort((SociatyOccupyCityData a, SociatyOccupyCityData b) =>
        {
            return b.SociatyOccupyCItys.Count - a.SociatyOccupyCItys.Count;
        }
        );

        _SociatyOccupyTown = new List<SociatyOccupyCityData>(_Towns.Values);
        _SociatyOccupyTown.Sort((SociatyOccupyCityData a, SociatyOccupyCityData b) =>
        {
            return b.SociatyOccupyCItys.Count - a.SociatyOccupyCItys.Count;
        }
        );

        return _TotalPower;
    }



    /// <summary>
    /// 军团占领的城池
    /// </summary>
    /// <param name="SociatyUid"></param>
    /// <returns></returns>
    public List<MiniMapTownData> GetOccupyTownsForSociatyUid(string SociatyUid)
    {
        List<MiniMapTownData> _result = new List<MiniMapTownData>();

        // A null, empty or "0" uid stands for no owner ("0" is what OnCityChange substitutes for a
        // missing owner). Such a uid returns an empty list rather than every unowned town.
        if (string.IsNullOrEmpty(SociatyUid) || SociatyUid == "0") return _result;

        List<long> TownDataKeys = new List<long>(TownDataS.Keys);
        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            if (TownDataS[TownDataKeys[i]].SociatyUid == SociatyUid)
            {
                _result.Add(TownDataS[TownDataKeys[i]]);
            }
        }

        return _result;
    }
    /// <summary>
    /// 军团占领的都城
    /// </summary>
    /// <param name="SociatyUid"></param>
    /// <returns></returns>
    public List<MiniMapTownData> GetOccupyTownCapitalForSociatyUid(string SociatyUid)
    {
        List<MiniMapTownData> _result = new List<MiniMapTownData>();
        // Same no-owner guard; a town must match both the owner uid and config.IsCapital.
        if (string.IsNullOrEmpty(SociatyUid) || SociatyUid == "0") return _result;

        List<long> TownDataKeys = new List<long>(TownDataS.Keys);
        for (int i = 0, len = TownDataKeys.Count; i < len; i++)
        {
            if (TownDataS[TownDataKeys[i]].SociatyUid == SociatyUid && TownDataS[TownDataKeys[i]].config.IsCapital)
            {
                _result.Add(TownDataS[TownDataKeys[i]]);
            }
        }
        return _result;
    }
    /// <summary>
    /// 军团占领的城池的sid
    /// </summary>
    /// <param name="SociatyUid"></param>
    /// <returns></returns>
    public List<long> GetOccupyTownsForSociatyUidList(string SociatyUid)
    {
        List<long> _result = new List<long>();

        // Same no-owner guard as above; the result is town SIDs instead of town data.
        if (string.IsNullOrEmpty(SociatyUid) || SociatyUid == "0") return _result;

        List<long> TownDataKeys = new List<long>(TownDataS.Keys);
        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            if (TownDataS[TownDataKeys[i]].SociatyUid == SociatyUid)
            {
                _result.Add(TownDataS[TownDataKeys[i]].SID);
            }
        }
        return _result;
    }


    /// <summary>
    /// 获取拥有该技能的列表(城池技能)
    /// </summary>
    /// <param name="techId"></param>
    /// <returns></returns>
    public List<MiniMapTownData> GetTownsTechId(long techId)
    {
        List<MiniMapTownData> _result = new List<MiniMapTownData>();
        var TownDataKeys = new List<long>(TownDataS.Keys);
        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            // The break means a town is added at most once, even if techId appears more than once
            // in its TechAtrriIds.
            foreach (long tempTechId in TownDataS[TownDataKeys[i]].config.TechAtrriIds)
            {
                if (tempTechId == techId)
                {
                    _result.Add(TownDataS[TownDataKeys[i]]);
                    break;
                }
            }
        }
        _result.Sort((data1, data2) =>
        {
            // Sorts by Lv descending, then by SID ascending when levels tie. Towns (SID 5, Lv 2),
            // (SID 3, Lv 2) and (SID 9, Lv 4) end up in the order 9, 3, 5.
            return data2.Lv == data1.Lv ? (int)(data1.SID - data2.SID) : data2.Lv - data1.Lv;
        }
        );
        return _result;
    }
    /// <summary>
    /// 所有的城池科技列表
    /// </summary>
    /// <returns></returns>
    public List<MapTownTechConfig> GetAllTownsTechList()
    {
        List<MapTownTechConfig> _result = new List<MapTownTechConfig>();
        // allTehcIds records every id seen, including ids with no MapTownTechConfig. Each id is
        // therefore looked up only once, and ids whose config is missing are left out of the
        // result.
        List<long> allTehcIds = new List<long>();
        List<long> TownDataKeys = new List<long>(TownDataS.Keys);

        for (int i = 0; i < TownDataKeys.Count; i++)
        {
            foreach (long tmepID in TownDataS[TownDataKeys[i]].config.TechAtrriIds)
            {
                if (allTehcIds.IndexOf(tmepID) == -1)
                {
                    allTehcIds.Add(tmepID);
                    MapTownTechConfig techCfg = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(tmepID);
                    if (techCfg != null)
                    {
                        _result.Add(techCfg);
                    }
                }
            }
        }
        // Result is ordered by config id ascending.
        _result.Sort((data1, data2) =>
        {
            return (int)(data1.id - data2.id);
        }
        );
        return _result;
    }

    /// <summary>
    /// 战斗城池设备 作用开始时间 对应战报
    /// </summary>
    public int MapTownEquipStartTime
    {
        get
        {
            // Once computed, the value is kept for the lifetime of this instance and never
            // recomputed.
            if (mMapTownEquipStartTime == -1)
            {
                //formt: "2014+9+17+0+00+00"
                string globalvalue = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(60).value;
                // GlobalConfig 60 holds six '+'-separated fields, read in order as year, month,
                // day, hour, minute and second. Fewer than six fields throws
                // IndexOutOfRangeException.
                string[] vals = globalvalue.Split('+');
                DateTime startTime = new DateTime(GameUtils.Str2Int(vals[0]), GameUtils.Str2Int(vals[1]),
                                                  GameUtils.Str2Int(vals[2]), GameUtils.Str2Int(vals[3]),
                                                  GameUtils.Str2Int(vals[4]), GameUtils.Str2Int(vals[5]));
                // The epoch DateTime has Unspecified kind, which ToLocalTime treats as UTC.
                // Subtracting that local epoch from the local start time therefore yields Unix
                // seconds.
                DateTime unixBegin = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                TimeSpan ts = startTime.Subtract(unixBegin);
                int value = (int)ts.TotalSeconds;
                // The stored value is never earlier than CommonModel.Inst.ServerStartTime: a
                // configured time before server start is replaced by the server start time.
                mMapTownEquipStartTime = value > CommonModel.Inst.ServerStartTime ? value : CommonModel.Inst.ServerStartTime;
            }
            return mMapTownEquipStartTime;
        }
    }
    /// <summary>
    /// 获取列表中城池的属性
    /// </summary>
    /// <param name="townList"></param>
    /// <returns></returns>
    public List<KeyValuePair<long, int>> GetTownsActiveTechDic(List<MiniMapTownData> townList)
    {
        // For each town, every id/level pair from GetNowTownTechDicForLv with a non-zero id
        // becomes (techCfg.attr, level - 1); a level of 3 yields 2. Pairs are not merged, so two
        // towns with the same tech give two entries.
        List<KeyValuePair<long, int>> _result = new List<KeyValuePair<long, int>>();
        for (int i = 0; i < townList.Count; i++)
        {
            Dictionary<long, int> townTechDic = townList[i].GetNowTownTechDicForLv();
            List<long> techKeys = new List<long>(townTechDic.Keys);
            for (int j = 0; j < techKeys.Count; j++)
            {
                long techId = techKeys[j];
                if (techId != 0)
                {
                    // The tech config must exist, because attr is read without a null check.
                    MapTownTechConfig techCfg = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(techId);
                    _result.Add(new KeyValuePair<long, int>(techCfg.attr, (townTechDic[techId] - 1)));
                }
            }
        }
        return _result;
    }
    /// <summary>
    /// 获取所有我占领的城池的属性
    /// </summary>
    /// <returns></returns>
    public List<KeyValuePair<long, int>> GetMineTownsActiveTechDic()
    {
        List<KeyValuePair<long, int>> _result = new List<KeyValuePair<long, int>>();
        // Without a sociaty the result is an empty list. Otherwise the attr/level conversion runs
        // over every town owned by the player's sociaty uid.
        if (SociatySystemModel.Inst.HasSociaty())
        {
            List<MiniMapTownData> myTownList = Inst.GetOccupyTownsForSociatyUid(SociatySystemModel.Inst.MySociatyData.Uid);
            _result = GetTownsActiveTechDic(myTownList);
        }
        return _result;
    }
    /// <summary>
    /// 获取技能ID的列表里的 等级
    /// </summary>
    /// <param name="townList"></param>
    /// <param name="techId"></param>
    /// <returns></returns>
    public List<KeyValuePair<long, int>> GetTownsTechKeyValueById(List<MiniMapTownData> townList, long techId)
    {
        List<KeyValuePair<long, int>> _result = new List<KeyValuePair<long, int>>();

        // Same conversion as GetTownsActiveTechDic, but only for entries whose id equals techId.
        for (int i = 0; i < townList.Count; i++)
        {
            Dictionary<long, int> townTechDic = townList[i].GetNowTownTechDicForLv();
            List<long> techKeys = new List<long>(townTechDic.Keys);
            for (int j = 0; j < techKeys.Count; j++)
            {
                long _techId = techKeys[j];
                if (techId == _techId)
                {
                    MapTownTechConfig techCfg = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(_techId);
                    _result.Add(new KeyValuePair<long, int>(techCfg.attr, (townTechDic[_techId] - 1)));
                }
            }
        }
        return _result;
    }

    /// <summary>
    /// 获取列表中所有城镇拥有的科技ID的列表集合
    /// </summary>
    /// <param name="townList"></param>
    /// <returns></returns>
    public List<long> GetTownsActiveTechIds(List<MiniMapTownData> townList)
    {
        List<long> _result = new List<long>();
        // Collects the distinct tech ids across all the given towns, 0 included if present, then
        // sorts them ascending.
        for (int i = 0; i < townList.Count; i++)
        {
            List<long> techKeys = new List<long>(townList[i].GetNowTownTechDicForLv().Keys);
            for (int j = 0; j < techKeys.Count; j++)
            {
                if (_result.IndexOf(techKeys[j]) == -1)//去掉重复的科技id 并返回
                {
                    _result.Add(techKeys[j]);
                }
            }
        }

        _result.Sort((data1, data2) =>
        {
            return (int)(data1 - data2);
        }
        );
        return _result;
    }

    /// <summary>
    /// 当前国家州 事件红点提示
    /// </summary>
    public bool MyStateHasEvent
    {
        get
        {
            return this.mMyStateHasEvent;
        }
        set
        {
            // The old and new values are compared before storing, so CapicalEvent_Change goes out
            // only when the flag flips. Setting the same value twice sends nothing.
            bool _DoEvent = mMyStateHasEvent != value;
            this.mMyStateHasEvent = value;
            if (_DoEvent)
                Main.Inst.GlobalEvent.DispatchEvent(eName.CapicalEvent_Change);
        }
    }
    /// <summary>
    /// 所有国家州 事件红点提示
    /// </summary>
    public bool AllCapitalHasEvent
    {
        get
        {
            return this.mAllCapitalHasEvent;
        }
        set
        {
            // Same change-only dispatch as MyStateHasEvent; both flags share one event name.
            bool _DoEvent = mAllCapitalHasEvent != value;
            this.mAllCapitalHasEvent = value;
            if (_DoEvent)
                Main.Inst.GlobalEvent.DispatchEvent(eName.CapicalEvent_Change);
        }
    }

    public void GetStateEventyByStateID(int _StateID, int _AskType, YoukiaCore.CallBack<List<KeyValuePair<string, string>>> _CallBack)
    {
        // Asking about the player's own state clears its red point at once, before the request
        // returns.
        if (IsInMyState(_StateID))
            MyStateHasEvent = false;
        GameNetBase.getNet<MapTownNet>().GetStateEvents(_StateID, _AskType, (_returnErl) =>
        {
            // Reply element 1 is a list of six-field entries, passed to TownEventMSG in order;
            // element 0 is not read. Each entry becomes one description pair from GetDesc.
            ErlArray _OtherInfo = _returnErl.Value[1] as ErlArray;
            List<KeyValuePair<string, string>> _Comps = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < _OtherInfo.Value.Length; i++)
            {
                ErlArray GetFav = _OtherInfo.Value[i] as ErlArray;
                TownEventMSG eventInfo = new TownEventMSG(GameUtils.Str2Int(GetFav.Value[0].getValueString()), GameUtils.Str2Int(GetFav.Value[1].getValueString()),
                             GameUtils.Str2Int(GetFav.Value[2].getValueString()), GetFav.Value[3].getValueString(),
                              GameUtils.Str2Int(GetFav.Value[4].getValueString()), GameUtils.Str2Int(GetFav.Value[5].getValueString()));
                _Comps.Add(eventInfo.GetDesc());
            }
            if (_CallBack != null)
                _CallBack(_Comps);
        });
    }

    public void AddTownEvent(TownEventType _EventType, MiniMapTownData _ChangeedTownData)
    {
        // Both areas come from UV lookups: the player's city position and the changed town's
        // UVCoord. A matching StateBelong sets the own-state flag, and any capital sets the
        // all-capitals flag. This method only sets flags to true; clearing happens in
        // GetStateEventyByStateID and in the server-driven setters.
        Vector2 capitalUV = MapModel.Inst.myCityMapPos;
        MapAreaConfig _StateDataCfg = MapModel.Inst.GetAreaForUV((int)capitalUV.x, (int)capitalUV.y);

        MapAreaConfig _EventChangedTownStateCfg = MapModel.Inst.GetAreaForUV(_ChangeedTownData.config.UVCoord[0], _ChangeedTownData.config.UVCoord[1]);
        if (_EventChangedTownStateCfg.StateBelong == _StateDataCfg.StateBelong)
            this.MyStateHasEvent = true;
        if (_ChangeedTownData.config.IsCapital)
            this.AllCapitalHasEvent = true;
    }

    public bool IsInSameState(Vector2 _ref, Vector2 _other)
    {
        // Coordinates are truncated to int before the lookup. Two points count as the same state
        // when their areas share StateBelong, even if the areas differ.
        MapAreaConfig ac = MapModel.Inst.GetAreaForUV((int)_ref.x, (int)_ref.y);
        MapAreaConfig bc = MapModel.Inst.GetAreaForUV((int)_other.x, (int)_other.y);
        return ac.StateBelong == bc.StateBelong;
    }

    /// <summary>
    /// 是否在我的国家
    /// </summary>
    /// <returns></returns>
    public bool IsInMyState(Vector2 _comp)
    {
        return IsInSameState(MapModel.Inst.myCityMapPos, _comp);
    }
    public bool IsInMyState(int _StateIndex)
    {
        // The argument is a StateBelong index, not an area id. It is compared with the state of
        // the area under the player's city.
        Vector2 capitalUV = MapModel.Inst.myCityMapPos;
        MapAreaConfig _StateDataCfg = MapModel.Inst.GetAreaForUV((int)capitalUV.x, (int)capitalUV.y);
        return _StateDataCfg.StateBelong == _StateIndex;
    }

    /// <summary>
    /// 登录的时候检查一下当前国家红点提示
    /// </summary>
    /// <returns></returns>
    public void LoginCheckTownEventRedPointState()
    {
        Vector2 capitalUV = MapModel.Inst.myCityMapPos;
        MapAreaConfig _StateDataCfg = MapModel.Inst.GetAreaForUV((int)capitalUV.x, (int)capitalUV.y);

        // The request sends the StateBelong of the player's area. Both flags are overwritten by
        // the reply, so either one may also be cleared.
        GameNetBase.getNet<MapTownNet>().GetEventRed(_StateDataCfg.StateBelong, (_IsHasMyRed, _IsHasAllRed) =>
        {
            MyStateHasEvent = _IsHasMyRed;
            AllCapitalHasEvent = _IsHasAllRed;
        }
        );
    }

    /// <summary>
    /// 根据sid获取城池名称
    /// </summary>
    /// <param name="sid"></param>
    public string GetTownName(long sid)
    {
        // Returns an empty string for an unknown SID.
        var townData = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
        if (townData != null)
            return townData.name;
        return "";
    }
    /// <summary>
    /// 城池类型
    /// </summary>
    /// <param name="sid"></param>
    public int GetTownType(long sid)
    {
        // Falls back to 3 when the config is missing, which GetTownTypeName maps to the 3x3 label.
        var townData = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
        if (townData != null)
            return townData.type;
        return 3;

    }
    /// <summary>
    /// 城池类型（3X3,4X4,5X5）
    /// </summary>
    public string GetTownTypeName(long sid)
    {
        // A missing config, or a type other than 3, 4 or 5, gives an empty string.
        var townData = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
        if (townData != null)
        {
            if (townData.type == 3)
            {
                return Lang.get("Map_3x3City");
            }
            if (townData.type == 4)
            {
                return Lang.get("Map_4x4City");
            }
            if (townData.type == 5)
            {
                return Lang.get("Map_5x5City");
            }
            return "";
        }
        return "";
    }

    public int GetTownLv(long sid)
    {
        // Returns 0 for an unknown SID; otherwise returns the Lv held on the town data.
        if (this.TownDataS != null && TownDataS.ContainsKey(sid))
        {
            return TownDataS[sid].Lv;
        }
        return 0;
    }

    /// <summary>
    /// 获取城池信息
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public MiniMapTownData GetTownData(long sid)
    {
        // Returns null for an unknown SID, so callers must check the result.
        if (this.TownDataS != null && TownDataS.ContainsKey(sid))
        {
            return TownDataS[sid];
        }
        return null;
    }

    public int GetNpcFightValueByTownLvAndType(int type, int lv)
    {
        int _result = 0;
        // Type 3 reads the sub-town column, while types 4 and 5 both read the main-town column.
        // Any other type, or a level with no MapTownLvConfig, gives 0.
        var lvConfig = GetTownLvConfig(lv);
        if (lvConfig != null)
        {
            if (type == 3)//3x3
            {
                _result = lvConfig.subTownNpcFightValue;
            }
            else if (type == 4)//4x4
            {
                _result = lvConfig.mainTownNpcFightValue;
            }
            else if (type == 5)//5x5
            {
                _result = lvConfig.mainTownNpcFightValue;
            }
        }
        return _result;
    }

    public int GetMaxDefencerNumByTownLvAndType(int type, int lv)
    {
        int _result = 0;
        // Same type-to-column mapping as GetNpcFightValueByTownLvAndType, applied to defender
        // counts.
        var lvConfig = GetTownLvConfig(lv);
        if (lvConfig != null)
        {
            if (type == 3)//3x3
            {
                _result = lvConfig.subTownDefencerNum;
            }
            else if (type == 4)//4x4
            {
                _result = lvConfig.mainTownDefencerNum;
            }
            else if (type == 5)//5x5
            {
                _result = lvConfig.mainTownDefencerNum;
            }
        }
        return _result;
    }

    public MapTownLvConfig GetTownLvConfig(int Lv)
    {
        // Config rows are keyed directly by town level.
        return YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(Lv);
    }

    public TownBuildingUnlockConfig GetTownBuildingUnlockConfig(int Lv)
    {
        return YoukiaCore.ConfigManager.Instance.GetConfigFromDic<TownBuildingUnlockConfig>(Lv);
    }

    /// <summary>
    /// Caches row 1 of MapTownCycleConfig on first use. If that row is missing the field stays
    /// null, and the lookup repeats on every access.
    /// </summary>
    MapTownCycleConfig townCycleConfig = null;

    MapTownCycleConfig TownCycleConfig
    {
        get
        {
            if (townCycleConfig == null)
            {
                townCycleConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapTownCycleConfig>(1);
            }
            return townCycleConfig;
        }
    }

    /// <summary>
    /// 解析城池周期下发数据
    /// </summary>
    /// <param name="arr"></param>
    public void ParseTownsCycleNum(ErlArray arr)
    {
        // Each entry is [SID, cycle count]. Counts overwrite by SID, and towns absent from the
        // array keep their previous count.
        for (int i = 0; i < arr.Value.Length; ++i)
        {
            ErlArray args = arr.Value[i] as ErlArray;
            long sid = GameUtils.Str2Long(args.Value[0].getValueString());
            int cycleNum = GameUtils.Str2Int(args.Value[1].getValueString());
            TownsCycleNum[sid] = cycleNum;
        }
    }

    public double CaleBaseHpForTownCycle(long _sid, double _basehp)
    {
        double result = _basehp;
        // A town with no recorded cycle count keeps its base HP unchanged.
        if (TownsCycleNum.ContainsKey(_sid))
        {
            int cnum = TownsCycleNum[_sid];
            // Both config values are in ten-thousandths, and the per-cycle bonus is capped by the
            // max. Example: addtionOnce 500, count 3 and addtionMax 1000 give once 0.15 and max
            // 0.1, so HP is base times 1.1. With count 1, once is 0.05, below the cap, and HP is
            // base times 1.05.
            float once = TownCycleConfig.addtionOnce * cnum / 10000f;
            float max = TownCycleConfig.addtionMax / 10000f;
            result = _basehp * (1.0f + Mathf.Min(once, max));
        }
        return result;
    }

    //皇城开放城战时间-主要是读取配置-管理
    private long m_nMaxCityOpenFightNeedTime = -1;

    /// <summary>
    /// 初始化一次开放的最大时间
    /// </summary>
    private void InitMaxCityOpenFightNeedTime()
    {
        // Keeps the largest time across all rows. With no rows the field stays -1, so the scan
        // repeats on the next check.
        MapTownOpenFightTimeConfig[] confs = YoukiaCore.ConfigManager.Instance.GetConfigDic<MapTownOpenFightTimeConfig>();
        for (int i = 0; i < confs.Length; i++)
        {
            if (confs[i].time > m_nMaxCityOpenFightNeedTime)
            {
                m_nMaxCityOpenFightNeedTime = confs[i].time;
            }
        }
    }

    public bool CheckCityOpenFightIsShow()
    {
        // Applies only to merged servers; otherwise the feature stays hidden without reading any
        // config.
        if (!CommonModel.Inst.CheckHasCombineServer())
        {
            return false;
        }
        if (m_nMaxCityOpenFightNeedTime == -1)
        {
            InitMaxCityOpenFightNeedTime();
        }
        long mergeTime = CommonModel.Inst.GetServerCombineTime();
        // Shown while the time since the merge does not exceed the largest configured time. A
        // merge at T with a max of 86400, in the clock's unit, shows up to and including T +
        // 86400.
        return YoukiaCore.TimeKit.GetNowUnixTime() - mergeTime <= m_nMaxCityOpenFightNeedTime;
    }

    public override void Dispose()
    {
        base.Dispose();
        // Clearing mInst makes the next Inst access create a new model, which re-reads config for
        // whatever map type is current then.
        mInst = null;
    }

}
