/*
 * Cross-server Yuanshao station tile. It parses level and station stats from server data, and
 * InfoSid always comes from a global config entry rather than the server. Wheel duration and the
 * army cap are looked up from the level through GetAttrValue. Attacking checks local army first,
 * then opens formation selection. The callback validates formation state, the tile and the
 * cross-server cost before sending ArmyToMapBuilding, whose reply closes the window, leaves
 * protected state, charges the cost and marks the formation as marching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

public class MapTileYuanshaoStationData : MapTileBuildingData
 {
    public int BuildingValue { get; set; }
    public int BuildingValueTime { get; set; }
    public int WheelWaveAttackNumber { get; set; }
    /// <summary>
    /// Computed from the current level on every read, not parsed from the server.
    /// </summary>
    public int WheelWaveContinueTime { get { return GetAttrValue(Lv, MapBuildingAttributeType.Yusnshao_WheelTime); } }
    public int DenfensArmyNumber { get; set; }
    public int WheelWaveEndTime { get; set; }

    /// <summary>
    /// Station level, derived in HandleServceData from the server value divided by five.
    /// </summary>
    public int Lv;

    public override MapInfoType Type { get { return MapInfoType.CrossServerYuanshaoStation; } }

    // 是否是我方部队
    public bool IsMineArmy { get { return false; } }

    // 是否是同盟部队
    public bool IsFriendArmy { get { return false; } }

    /// <summary>
    /// Both army flags are constant false, so this returns the last color.
    /// </summary>
    public Color32 GetNameColor()
    {
        if (IsMineArmy)
            return new Color32(179, 247, 112, 255);
        else if (IsFriendArmy)
            return new Color32(112, 247, 141, 255);
        else
            return new Color32(250, 78, 78, 255);
    }

    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);
        spriteId = 255;
        ErlArray arr2 = arr.Value[1] as ErlArray;
        // Fields are read in order from index 2 of the second entry: raw level, building value,
        // its time, wheel attack count, defenders and wheel end time. int.Parse throws on
        // non-numeric text.
        int index = 2;
        InfoSid = int.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(68L).value);
        // Example: raw 12 gives 2.4 and rounds to 2; raw 13 gives 2.6 and rounds to 3.
        Lv = Mathf.RoundToInt(int.Parse(arr2.Value[index++].getValueString()) / 5f);
        BuildingValue = int.Parse(arr2.Value[index++].getValueString());
        BuildingValueTime = int.Parse(arr2.Value[index++].getValueString());
        WheelWaveAttackNumber = int.Parse(arr2.Value[index++].getValueString());
        DenfensArmyNumber = int.Parse(arr2.Value[index++].getValueString());
        WheelWaveEndTime = int.Parse(arr2.Value[index++].getValueString());
    }

    public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        List<PlayerMapFunc> sortInfos = new List<PlayerMapFunc>();
        sortInfos.Add(PlayerMapFunc.GongJi);
        sortInfos.Add(PlayerMapFunc.ChaKan);
        return sortInfos;
    }

    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        // Wraps _u and _v so that GetPosInt supplies the target key for the checks and the
        // request.
        TileMapData45R _dataTile = new TileMapData45R();
        _dataTile.u = _u;
        _dataTile.v = _v;

        switch (type)
        {
            case PlayerMapFunc.GongJi:

                if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                    return false;
                CallBack<int> callBack = new CallBack<int>((int formationIndex) =>
                {
                    FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                    MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, delegate ()
                {
                    if (MapModel.Inst.GetMapTileData(_dataTile.GetPosInt, true) == null)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormtion_Tip_1"));
                        return;
                    }

                    // Here the cross-server cost check runs after the tile check, inside the
                    // formation state callback.
                    if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, data.GetSoldierInFormation(false)))
                        return;

                    GameNetBase.getNet<MapNet>().ArmyToMapBuilding(formationIndex, _dataTile.GetPosInt.ToString(), type == PlayerMapFunc.GongJi, delegate (object msg)
                   {
                       Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                       PlayerModel.Inst.QuiteProtectedState();
                       MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, data.GetSoldierInFormation(false));
                       FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                   });
                    // Hides the function menu right after sending, without waiting for the reply.
                    MapFuncMenuManage.Inst.HideFuncMenu(true);
                });
                });
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, callBack, _dataTile, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                break;
            case PlayerMapFunc.ChaKan:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapEventStationView, this);
                break;
        }
        // Returns false for every action type.
        return false;
    }

    /// <summary>
    /// Never counted as the player's own guild data.
    /// </summary>
    public override bool IsMySociatyData { get { return false; } }

    public override string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        string icon = "MapView_Collect";
        switch (type)
        {
            case PlayerMapFunc.GongJi:
                icon = "MapView_Attack";
                break;
            case PlayerMapFunc.ChaKan:
                icon = "MapView_Check";
                break;
            default:
                Log.Warning("未定义操作Icon:" + type);
                break;
        }
        return icon;
    }
}
