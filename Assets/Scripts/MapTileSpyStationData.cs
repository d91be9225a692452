/*
 * Models a spy station tile. It parses the end time, owner identity and defender count from server
 * data, and caches its config lookups. It builds the action menu from ownership and sociaty
 * membership and maps each action to an icon. It carries out the chosen action: a
 * formation-selection window that leads to a march request, or a recall view for stationed armies.
 * GetArmyFagName picks a map flag from sociaty ownership and how many of the defenders are the
 * player's own.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using ErlLow;
using YoukiaGame;
using UnityEngine;

public class MapTileSpyStationData : MapTileData
{
    public int SpyStartTime { get; private set; }
    public int SpyEndTime { get; private set; }
    /// <summary>
    /// Filled only by HandleServceData. The ownership properties below read it without a null
    /// check, so they need parsed data.
    /// </summary>
    public OtherPlayerInfoData ownerInfo;
    public int defArmyPageNum;
    public List<MapFormationInfoData> mapDefArmyDataList;
    MapPlayerCityConfig _config;
    MapBuildingConfig _buildingConfig;
    public override string Name
    {
        get { return buildingConfig.name; }
    }
    public override string Icon
    {
        // Indexes mapSpritePath by Lv without clamping, so Lv must be a valid index.
        // currentMapIcon is the clamped variant.
        get { return buildingConfig.mapSpritePath[Lv]; }
    }
    public int defArmyNum { get; set; }
    public MapPlayerCityConfig Config
    {
        get
        {
            // The config id is the LordMansion level itself. The cached entry is reloaded whenever
            // that level differs from the cached id.
            int configId = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);
            if (_config == null || _config.id != configId)
            {
                _config = ConfigManager.Instance.GetConfigFromDic<MapPlayerCityConfig>(configId);
            }

            return _config;
        }
    }
    public MapBuildingConfig buildingConfig
    {
        get
        {
            // Loaded once on first read. If InfoSid changes after that, the cached config is not
            // replaced.
            if (_buildingConfig == null)
            {
                _buildingConfig = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(InfoSid);
            }
            return _buildingConfig;
        }
    }

    public int CurrSoldierNum { get; set; }
    public override MapInfoType Type
    {
        get { return MapInfoType.SpyStation; }
    }


    public virtual bool IsMineBuilding
    {
        get { return ownerInfo.uid == PlayerModel.Inst.Uid; }
    }

    public override bool IsMySociatyData
    {
        get { return ownerInfo.armyGroupUid == SociatySystemModel.Inst.GetMySociatyUid(); }
    }

    /// <summary>
    /// Looks the owner's uid up in the player's sociaty member list, which requires MySociatyData
    /// to be present. GetTileFuncList reaches IsMineBuilding only through this test, so the
    /// player's own station counts only if the player appears in that list.
    /// </summary>
    public virtual bool IsOurBuilding
    {
        get
        {
            return
                SociatySystemModel.Inst.MySociatyData.MemberList.Exists(_value => _value.Uid == ownerInfo.uid);
        }
    }
    public string currentMapIcon
    {
        get
        {
            // Clamps the level to the last sprite. For example, Lv 5 with three paths uses index
            // 2.
            int config_lv = Mathf.Min(Lv, buildingConfig.mapSpritePath.Length - 1);
            return buildingConfig.mapSpritePath[config_lv];
        }
    }
    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);
        ErlArray BaseData = arr.Value[1] as ErlArray;
        // BaseData element 0 is skipped. Element 1 holds the end time, element 2 the five-field
        // owner tuple and element 3 the defender count. SpyStartTime is not set here.
        int index = 1;
        SpyEndTime = BaseData.Value[index++].getValueString().Str2Int();
        spriteId = 93;
        // InfoSid is fixed here rather than read from the payload. buildingConfig is keyed by this
        // value.
        InfoSid = 11011;
        ownerInfo = new OtherPlayerInfoData();
        ErlArray ownerinfo = BaseData.Value[index++] as ErlArray;
        ownerInfo.uid = ownerinfo.Value[0].getValueString();
        ownerInfo.Nickname = ownerinfo.Value[1].getValueString();
        ownerInfo.armyGroupUid = ownerinfo.Value[2].getValueString();
        ownerInfo.armyGroupName = ownerinfo.Value[3].getValueString();
        ownerInfo.Country = (PlayerCountry)ownerinfo.Value[4].getValueString().Str2Int();
        defArmyNum = BaseData.Value[index++].getValueString().Str2Int();
    }
    public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        List<PlayerMapFunc> list = new List<PlayerMapFunc>();
        string posIntStr = MapUtils.UVToStr(_u, _v);

        if (!IsOurBuilding)
        {
            list.Add(PlayerMapFunc.GongJi_ZhenChaDian);
        }
        else
        {
            if (IsMineBuilding)
            {
                list.Add(PlayerMapFunc.ZhuFang_ZhenChaDian);
                if (MapFuncMenuManage.Inst.IsAarrisonDispatched(posIntStr, FormationState.HelpDefense))
                {
                    list.Add(PlayerMapFunc.CheHui_ZhenChaDian);
                }
            }
            else
            {
                list.Add(PlayerMapFunc.XieFang_ZhenChaDian);
            }
        }
        return list;
    }

    /// <summary>
    /// Unlisted action types log a warning and fall back to "MapView_Collect".
    /// </summary>
    public override string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        string @default = "MapView_Collect";
        switch (type)
        {
            case PlayerMapFunc.GongJi_ZhenChaDian:
                @default = "MapView_Attack";
                break;
            case PlayerMapFunc.ZhuFang_ZhenChaDian:
                @default = "MapView_UnGarrison";
                break;
            case PlayerMapFunc.CheHui_ZhenChaDian:
                @default = "MapView_Retreat";
                break;
            case PlayerMapFunc.XieFang_ZhenChaDian:
                @default = "MapView_UnGarrison";
                break;
            default:
                Log.Warning("未定义操作Icon:" + type);
                break;
        }
        return @default;
    }
    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        TileMapData45R _dataTile = new TileMapData45R();
        _dataTile.u = _u;
        _dataTile.v = _v;

        CallBack<int> formationCallBack = null;
        switch (type)
        {
            // Attack, garrison and help-defence all share one flow. The only difference reaches
            // the server as the attack flag passed to ArmyToMapBuilding.
            case PlayerMapFunc.GongJi_ZhenChaDian:
            case PlayerMapFunc.ZhuFang_ZhenChaDian:
            case PlayerMapFunc.XieFang_ZhenChaDian:
                // Stops before any window opens when the local PvP army-out check fails. This is
                // the one path that returns false.
                if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                {
                    return false;
                }

                formationCallBack = (formationIndex) =>
                {
                    FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                    // Runs after the player picks a formation. First the formation state check,
                    // then the cross-server march cost check. The request is sent only if both
                    // pass.
                    MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, () =>
                    {
                        if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt,
                            _dataTile.GetPosInt, data.GetSoldierInFormation(false)))
                        {
                            return;
                        }
                        GameNetBase.getNet<MapNet>().ArmyToMapBuilding(formationIndex, _dataTile.GetPosInt.ToString(),
                        type == PlayerMapFunc.GongJi_ZhenChaDian, (msg) =>
                        {
                            // Only on the server reply are the selection window closed, the march
                            // cost deducted and the formation marked March.
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);

                            MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt,
                            _dataTile.GetPosInt, data.GetSoldierInFormation(false));

                            FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                        });
                    });

                };
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow,
                    true, formationCallBack, _dataTile, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                break;
            // Collects the armySid of every own HelpDefense army at this position and opens the
            // recall view. Each army picked there is recalled through MapBuildingModel.
            case PlayerMapFunc.CheHui_ZhenChaDian:

                string strMapPos = _dataTile.GetPosInt.ToString();
                List<int> uidList = new List<int>();

                List<MapArmyData> armyDatas = new List<MapArmyData>();
                armyDatas = MapFuncMenuManage.Inst.GetMineArmyData(strMapPos,
                    FormationState.HelpDefense);

                for (int i = 0; i < armyDatas.Count; i++)
                {
                    uidList.Add(armyDatas[i].armySid);
                }

                FormationRecallModel.Instance.ShowRecallView(uidList, (int armySid) => {
                    MapBuildingModel.Inst.MapBuildingArmyRecall(armySid);
                }, MapModel.Inst.GetHelpDefence_Desc1, MapModel.Inst.GetHelpDefence_Desc2);
                
                break;
        }
        // Returns true for every path except the failed PvP check, including types that no case
        // handles.
        return true;
    }

    /// <summary>
    /// 获取视野地块旗帜
    /// </summary>
    /// <returns></returns>
    public string GetArmyFagName()
    {
        // Flag choice. No sociaty match gives ArmyFlag_1. A sociaty station with none of my
        // defenders gives ArmyFlag_2. Example: with defArmyNum 3, three own defenders give
        // ArmyFlag_4 and one gives ArmyFlag_3.
        if (IsMySociatyData)
        {
            List<MapArmyData> armyList = MapFuncMenuManage.Inst.GetMineArmyData(GetPosInt.ToString(), FormationState.HelpDefense);
            if (armyList.Count > 0)
            {
                return defArmyNum == armyList.Count ? "ArmyFlag_4" : "ArmyFlag_3";
            }
            return "ArmyFlag_2";
        }

        return "ArmyFlag_1";
    }
}
