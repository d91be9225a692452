/*
 * Models a role station tile. It parses the owner, sociaty and formation count from server data,
 * and looks up local army data when the station is the player's own. Ownership and sociaty
 * membership decide the menu: recall and garrison actions for the player or sociaty members, an
 * attack action for everyone else. UseMapTileFunction carries these out. Attacks go through
 * formation selection and an ArmyToPlayer request. Recall gathers both HelpDefense and RoleStation
 * armies and asks for confirmation before withdrawing a main garrison.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using ErlLow;
using YoukiaGame;
using UnityEngine;

public class MapTileStationData : MapTileData
{
    public override string Name
    {
        get { return Lang.Get("MSGQueue_RoleStation"); }
    }

    public override MapInfoType Type
    {
        get { return MapInfoType.RoleStation; }
    }

    public MapArmyData ArmyData { get; set; }

    public string RoleName { get; set; }
    public string RoleUid { get; set; }
    public int Country { get; set; }

    public string UnionUid { get; set; }
    public string UnionName { get; set; }

    public int FormationCount { get; set; }

    public bool IsMineArmy
    {
        get
        {
            // The null check matters here because RoleUid is a string. A null RoleUid and a null
            // Uid would otherwise compare equal and count as mine.
            return RoleUid == PlayerModel.Inst.Uid
                 && PlayerModel.Inst.Uid != null;
        }
    }


    public bool IsFriendArmy
    {
        get
        {
            // Without a sociaty this is false, so the membership lookup only runs against existing
            // sociaty data.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }

            SociatyMemberData memberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(RoleUid);
            return memberData != null;
        }
    }

    public Color32 GetNameColor()
    {
        // Ownership wins over sociaty membership. A player who is also listed as a member of their
        // own sociaty still gets the first color.
        if (IsMineArmy)
            return new Color32(179, 247, 112, 255);
        else if (IsFriendArmy)
            return new Color32(112, 247, 141, 255);
        else
            return new Color32(250, 78, 78, 255);
    }

    public int currentCostServerHP { get; set; }

    public int currentServerMaxHP { get; set; }

    public int defArmyNum { get; set; }
    public int defArmyPageNum { get; set; }
    public List<MapFormationInfoData> mapDefArmyDataList { get; set; }

    public override bool IsMySociatyData
    {
        get
        {
            // Always false when the player has no sociaty, whatever UnionUid holds.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }
            return UnionUid == SociatySystemModel.Inst.GetMySociatyUid();
        }
    }

    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);

        ErlArray BaseData = arr.Value[1] as ErlArray;
        spriteId = 99;
        int index = 1;
        RoleUid = BaseData.Value[index++].getValueString();        //角色UID
        // Army data is only fetched for the player's own station, by tile coordinates. Otherwise
        // ArmyData is left as it was.
        if (RoleUid == PlayerModel.Inst.Uid)
        {
            ArmyData = MapRoleStationModel.GetStationData(u, v);
        }

        // The remaining fields follow RoleUid in fixed server order: name, union uid, union name,
        // country, formation count.
        RoleName = BaseData.Value[index++].getValueString();
        UnionUid = BaseData.Value[index++].getValueString();
        UnionName = BaseData.Value[index++].getValueString();
        Country = BaseData.Value[index++].getValueString().Str2Int();
        FormationCount = BaseData.Value[index++].getValueString().Str2Int();
    }

    /// <summary>
    /// 返回地块操作功能列表
    /// </summary>
    /// <returns></returns>
    public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        List<PlayerMapFunc> list = new List<PlayerMapFunc>();
        // Example: my own station holding one of my RoleStation armies gives YingDiZhaoHui then
        // YingDiZhuFang. A station owned by a sociaty member with none of my HelpDefense armies
        // gives only YingDiXieFang.
        if (IsMineArmy || IsFriendArmy)
        {
            // The friend test runs first. When both flags are true and no HelpDefense army is
            // present, the else branch still checks RoleStation armies.
            if (IsFriendArmy && MapFuncMenuManage.Inst.IsAarrisonDispatched(GetPosInt.ToString(), FormationState.HelpDefense))
            {
                list.Add(PlayerMapFunc.YingDiZhaoHui);
            }
            else if (IsMineArmy && (MapFuncMenuManage.Inst.IsAarrisonDispatched(GetPosInt.ToString(), FormationState.HelpDefense)
                || MapFuncMenuManage.Inst.IsAarrisonDispatched(GetPosInt.ToString(), FormationState.RoleStation)))
            {
                list.Add(PlayerMapFunc.YingDiZhaoHui);
            }

            if (IsMineArmy)
            {
                list.Add(PlayerMapFunc.YingDiZhuFang);
            }
            else if (IsFriendArmy)
            {
                list.Add(PlayerMapFunc.YingDiXieFang);
            }
        }
        else
        {
            list.Add(PlayerMapFunc.JingGongYingDi);
        }

        return list;
    }

    public override string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        string @default = "MapView_Collect";
        switch (type)
        {
            case PlayerMapFunc.YingDiZhaoHui:
                @default = "MapView_Retreat";
                break;
            case PlayerMapFunc.YingDiZhuFang:
                @default = "MapView_UnGarrison";
                break;
            case PlayerMapFunc.YingDiXieFang:
                @default = "MapView_UnGarrison";
                break;
            case PlayerMapFunc.JingGongYingDi:
                @default = "MapView_Attack";
                break;
            // Unlisted action types log a warning and fall back to "MapView_Collect".
            default:
                Log.Warning("未定义操作Icon:" + type);
                break;
        }
        return @default;
    }

    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        CallBack<int> formationCallBack = null;

        TileMapData45R _dataTile = new TileMapData45R();
        _dataTile.u = _u;
        _dataTile.v = _v;
        switch (type)
        {
            case PlayerMapFunc.JingGongYingDi:

                if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                {
                    return false;
                }

                formationCallBack = (formationIndex) =>
                {
                    FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                    MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, () =>
                    {
                        // The target tile may have vanished while the window was open. If so, show
                        // a tip and send nothing.
                        if (MapModel.Inst.GetMapTileData(_dataTile.GetPosInt) == null)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.Get("SelectFormtion_Tip_1"));
                            return;
                        }

                        if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt,
                            _dataTile.GetPosInt, data.GetSoldierInFormation(false)))
                        {
                            return;
                        }

                        // The reply handler also ends the player's protected state, deducts the
                        // march cost and marks the formation March.
                        GameNetBase.getNet<MapNet>().ArmyToPlayer(formationIndex, _dataTile.GetPosInt.ToString(), (msg) =>
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                            PlayerModel.Inst.QuiteProtectedState();
                            MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt,
                            _dataTile.GetPosInt, data.GetSoldierInFormation(false));

                            FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                        });

                        // Runs right after the request is sent, without waiting for the server
                        // reply.
                        MapFuncMenuManage.Inst.HideFuncMenu(true);
                    });
                };

                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow,
                    true, formationCallBack, _dataTile, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                break;

            case PlayerMapFunc.YingDiZhaoHui:
                {
                    // Gathers my HelpDefense armies first, then my RoleStation armies, skipping
                    // either list when it is null.
                    List<int> uidList = new List<int>();
                    List<MapArmyData> armyDatas = MapFuncMenuManage.Inst.GetMineArmyData(_dataTile.GetPosInt.ToString(), 
                        FormationState.HelpDefense);
                    if (armyDatas != null)
                    {
                        for (int i = 0; i < armyDatas.Count; i++)
                        {
                            uidList.Add(armyDatas[i].armySid);
                        }
                    }

                    armyDatas = MapFuncMenuManage.Inst.GetMineArmyData(_dataTile.GetPosInt.ToString(),
                        FormationState.RoleStation);
                    if (armyDatas != null)
                    {
                        for (int i = 0; i < armyDatas.Count; i++)
                        {
                            uidList.Add(armyDatas[i].armySid);
                        }
                    }

                    FormationRecallModel.Instance.ShowRecallView(uidList, (armySid) =>
                    {
                        // A main garrison needs confirmation and uses RoleStationRecall. On reply
                        // it closes the recall view and clears the station point data. Other
                        // armies go through the shared help-defence and role-station recall.
                        if (MapRoleStationModel.Instance.IsMainGarrsion(armySid, _dataTile.GetPosInt))
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.Get("MapFormationInfoWindow_GoBackTip"), "", "",
                            delegate(object[] objs)
                            {
                                GameNetBase.getNet<MapNet>().RoleStationRecall(armySid, (msg) =>
                                {
                                    FormationRecallModel.Instance.CloseView();
                                    MapRoleStationModel.Instance.ClearRoleStationPointData(armySid);
                                });
                            }, null, 0L);
                        }
                        else
                        {
                            MapModel.Inst.RecallFormation_HelpDefenceAndRoleStation(armySid);                            
                        }
                    });             
                    break;
                }
        }

        // Returns false on every path, including after a window or recall view has opened.
        return false;
    }
}
