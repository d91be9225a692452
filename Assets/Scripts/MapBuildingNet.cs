/*
 * Sends map-building requests: create, donate, upgrade, repair, destroy, cancel destroy, view,
 * list, recall and fly. Each wraps its parameters in an ErlKVMessage, passes it to Access, and on
 * an ok reply gives the "msg" value to an optional callback. GetBuildUiInfo instead parses the
 * reply into tile data via MapNet.HandleMapInfo. It keeps only the building kind chosen in
 * CrossBattleModel.Inst.ChooseBuildType, sorts that kind by state rank through SetSort and
 * SortList, and stores the list in MapBuildingModel.Inst before calling back.
 * RegistMapBuildingBroadcast installs the fighting-state listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using p4;

public class MapBuildingNet : GameNetBase
{
    public void RegistMapBuildingBroadcast()
    {
        MapFightingStateUpdateBroadcast();
    }

    #region request
    /// <summary>
    /// 创建建筑 指定位置
    /// </summary>
    /// <param name="point"></param>
    /// <param name="bSid"></param>
    /// <param name="tSid"></param>
    /// <param name="callBack"></param>
    public void CreateMapBuilding(int point, int bSid, int tSid, CallBack<object> callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/create");
        _msg.addValue("puid", new ErlInt(point));
        _msg.addValue("bsid", new ErlInt(bSid));
        _msg.addValue("tsid", new ErlInt(tSid));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            // The callback receives "msg" cast to ErlArray, which is null when the key is missing
            // or holds another type.
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }


    /// <summary>
    /// 跨服请求 捐献资源点
    /// </summary>
    /// <param name="tSid"></param>
    /// <param name="ironNum"></param>
    /// <param name="callBack"></param>
    public void CrossServerCreateDonateMapBuilding(int bSid, int tSid, int ironNum, CallBack<object> callBack = null)
    {
        // Zero iron means nothing to donate, so no request is sent and the callback never runs.
        // Only exactly zero is caught, so a negative amount is still sent.
        if (ironNum == 0)
            return;

        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/donate");
        _msg.addValue("bsid", new ErlInt(bSid));
        _msg.addValue("tsid", new ErlInt(tSid));
        // Shares the donate route with CreateDonateMapBuilding but sends only inum, without wnum
        // or mnum.
        _msg.addValue("inum", new ErlInt(ironNum));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            // The raw ErlType is forwarded rather than cast to ErlArray, so the callback sees
            // whatever type sits under "msg".
            ErlType args = msg.getValue("msg");
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 捐献资源点
    /// </summary>
    /// <param name="tSid"></param>
    /// <param name="woodNum"></param>
    /// <param name="mineralNum"></param>
    /// <param name="ironNum"></param>
    /// <param name="callBack"></param>
    public void CreateDonateMapBuilding(int bSid, int tSid, int woodNum, int mineralNum, int ironNum, CallBack<object> callBack = null)
    {
        // The request is skipped only when the three amounts sum to zero. For example, 5, 0, 0 is
        // sent as wnum 5 with zero mnum and inum. The amounts 3, -3, 0 also sum to zero and are
        // skipped.
        if (woodNum + mineralNum + ironNum == 0)
            return;

        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/donate");
        _msg.addValue("bsid", new ErlInt(bSid));
        _msg.addValue("tsid", new ErlInt(tSid));
        _msg.addValue("wnum", new ErlInt(woodNum));
        _msg.addValue("mnum", new ErlInt(mineralNum));
        _msg.addValue("inum", new ErlInt(ironNum));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlType args = msg.getValue("msg");
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 升级捐献 城池
    /// </summary>
    /// <param name="puid"></param>
    /// <param name="woodNum"></param>
    /// <param name="mineralNum"></param>
    /// <param name="ironNum"></param>
    /// <param name="callBack"></param>
    public void UpgradeDonateMapBuilding(int puid, int woodNum, int mineralNum, int ironNum, CallBack<object> callBack = null)
    {
        // Uses the same zero-total guard as the donate request, but the target is a puid rather
        // than a bsid and tsid pair.
        if (woodNum + mineralNum + ironNum == 0)
            return;

        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/uplevel_donate");
        _msg.addValue("puid", new ErlInt(puid));
        _msg.addValue("wnum", new ErlInt(woodNum));
        _msg.addValue("mnum", new ErlInt(mineralNum));
        _msg.addValue("inum", new ErlInt(ironNum));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 维修捐献 城池
    /// </summary>
    /// <param name="puid"></param>
    /// <param name="woodNum"></param>
    /// <param name="mineralNum"></param>
    /// <param name="ironNum"></param>
    /// <param name="callBack"></param>
    public void RepairDonateMapBuilding(int puid, int woodNum, int mineralNum, int ironNum, CallBack<object> callBack = null)
    {
        // The repair request uses the same zero-sum guard and fields as the upgrade request,
        // posting to repair_bvalue instead.
        if (woodNum + mineralNum + ironNum == 0)
            return;

        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/repair_bvalue");
        _msg.addValue("puid", new ErlInt(puid));
        _msg.addValue("wnum", new ErlInt(woodNum));
        _msg.addValue("mnum", new ErlInt(mineralNum));
        _msg.addValue("inum", new ErlInt(ironNum));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    #endregion request

    #region data

    /// <summary>
    /// 获取跨服驻城界面信息
    /// </summary>
    /// <param name="callBack"></param>
    public void GetBuildUiInfo(int _type,CallBack callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/cross_battle_view");
        // The type is sent, but the filtering below uses ChooseBuildType from CrossBattleModel
        // rather than this parameter.
        _msg.addValue("type", new ErlInt(_type));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "/game/map_build_port/cross_battle_view", Color.red);
            ErlArray erlArr = msg.getValue("msg") as ErlArray;
            // A missing or non-array "msg" returns before any model list is touched, and the
            // callback is skipped as well.
            if (erlArr == null)
                return;

            {
                ErlArray erlData = erlArr;
                // HandleMapInfo returns a mixed list of tile kinds, which the branches below
                // narrow by runtime type.
                List<MapTileData> allMapDatas = MapNet.HandleMapInfo(erlData);
                // Only the list for the currently chosen kind is rebuilt. The other two lists in
                // MapBuildingModel keep their earlier contents.
                if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.personal)
                {
                    // A fresh list replaces the old one on each call, so tiles from a previous
                    // reply do not linger.
                    MapBuildingModel.Inst.GetPersonal_listdata1 = new List<MapTileRoleResBuildingData>();
                    for (int i = 0; i < allMapDatas.Count; ++i)
                    {
                        if (allMapDatas[i] is MapTileRoleResBuildingData)
                            MapBuildingModel.Inst.GetPersonal_listdata1.Add(allMapDatas[i] as MapTileRoleResBuildingData);
                    }
                    // SortList orders by descending state rank, so buildings under attack come
                    // first and idle ones last.
                    MapBuildingModel.Inst.GetPersonal_listdata1.Sort((p1, p2) => { return SortList(SetSort(p1), SetSort(p2)); });
                }
                else if (CrossBattleModel.Inst.ChooseBuildType == ChooseBuildType.armygroup)
                {
                    // The armygroup branch keeps only MapTileSocBuildingData tiles and sorts them
                    // by the same state rank.
                    MapBuildingModel.Inst.GetArmyGroup_listdata = new List<MapTileSocBuildingData>();
                    for (int i = 0; i < allMapDatas.Count; ++i)
                    {
                        if (allMapDatas[i] is MapTileSocBuildingData)
                            MapBuildingModel.Inst.GetArmyGroup_listdata.Add(allMapDatas[i] as MapTileSocBuildingData);
                    }
                    MapBuildingModel.Inst.GetArmyGroup_listdata.Sort((p1, p2) => { return SortList(SetSort(p1), SetSort(p2)); });
                }
                else
                {
                    // Any choice other than personal or armygroup falls through to the town list.
                    MapBuildingModel.Inst.GetCity_listdata = new List<MapTileTownBuildingData>();
                    for (int i = 0; i < allMapDatas.Count; ++i)
                    {
                        if (allMapDatas[i] is MapTileTownBuildingData)
                            MapBuildingModel.Inst.GetCity_listdata.Add(allMapDatas[i] as MapTileTownBuildingData);
                    }
                    MapBuildingModel.Inst.GetCity_listdata.Sort((p1, p2) => { return SortList(SetSort(p1), SetSort(p2)); });
                }
            }
            if (callBack != null)
                callBack();
        }, NetDef.SendType.block);

    }
    /// <summary>
    /// Maps a building state to a rank from 6 for Atk down to 1 for Idle. Any state not listed
    /// ranks 0 and sorts after Idle.
    /// </summary>
    private int SetSort(MapTileBuildingData data)
    {
        int _stateSort = 0;

        switch ((data).GetBuildingState())
        {
            case MapBuildingState.Atk: _stateSort = 6; break;
            case MapBuildingState.Destory: _stateSort = 5; break;
            case MapBuildingState.Building: _stateSort = 4; break;
            case MapBuildingState.Repairing: _stateSort = 3; break;
            case MapBuildingState.Upgrade: _stateSort = 2; break;
            case MapBuildingState.Idle: _stateSort = 1; break;
        }
        return _stateSort;
    }
    /// <summary>
    /// This comparison reverses natural order: a higher rank returns -1 and sorts first. For
    /// example, Atk 6 against Repairing 3 gives -1, placing Atk ahead. List.Sort is not stable, so
    /// buildings of equal rank can come out in any order.
    /// </summary>
    private int SortList(int a,int b)
    {
        if(a>b)
        {
            return -1;
        }
        else if(a<b)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// 拆除
    /// </summary>
    /// <param name="puid"></param>
    public void DestroyMapBuilding(int puid, CallBack<object> callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/destroy");
        // The building is addressed only by its puid; the reply array goes to the callback unread.
        _msg.addValue("puid", new ErlInt(puid));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 取消拆除状态
    /// </summary>
    /// <param name="puid"></param>
    public void CancelDestroyMapBuilding(int puid, CallBack<object> callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/cancel_destroy");
        // Uses the same single-puid message as DestroyMapBuilding, posted to the cancel_destroy
        // route.
        _msg.addValue("puid", new ErlInt(puid));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 获取指定建筑信息 点击地图的点格
    /// </summary>
    /// <param name="point"></param>
    /// <param name="callBack"></param>
    public void GetBuildingInfo(int point, int sindex, CallBack<object> callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/view");
        // The puid selects the tile, and sindex is passed through unchanged.
        _msg.addValue("puid", new ErlInt(point));
        _msg.addValue("sindex", new ErlInt(sindex));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 获取指定建筑列表
    /// </summary>
    /// <param name="tsid">0 用于过虑新手领地 只适用跨服</param>
    /// <param name="callBack"></param>
    public void GetBuildingList(int tsid, int bsid, CallBack<object> callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/get_map_build");
        _msg.addValue("tsid", new ErlInt(tsid));
        // Both ids are sent as ErlInt, and the resulting list array is forwarded unparsed.
        _msg.addValue("bsid", new ErlInt(bsid));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }
    #endregion data
    public void MapArmyRecall(int gid, int startPosInt, CallBack<object> callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/fight/occ_recall");
        _msg.addValue("gid", new ErlInt(gid));
        // The point id is sent as an ErlString of its decimal text, whereas other requests send
        // puid as ErlInt. For example, 1050 goes out as "1050".
        _msg.addValue("point_uid", new ErlString(startPosInt.ToString()));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    public void AtkFlyOtherCity(int pos,int tpuid,CallBack<object> callBack = null)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/map_build_port/fly");
        // The pos argument is sent under "mb_puid" and tpuid under "puid".
        _msg.addValue("mb_puid", new ErlInt(pos));
        _msg.addValue("puid", new ErlInt(tpuid));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray args = msg.getValue("msg") as ErlArray;
            if (callBack != null)
                callBack(args);
        }, NetDef.SendType.block);
    }

    public void MapFightingStateUpdateBroadcast()
    {
        GlobalNet.addEvent("map_build_fight", delegate(ErlKVMessage _msg)
        {
            ErlKVMessage _returnMsg = _msg;
            GameUtils.PrintCmdInfo(_returnMsg);
            ErlArray _erlArr = _returnMsg.getValue("msg") as ErlArray;

            // Push layout: element 0 is the owner uid string, and element 1 is a fight flag parsed
            // with Str2Bool.
            string ownerUid = _erlArr.Value[0].getValueString();
            bool isFight = GameUtils.Str2Bool(_erlArr.Value[1].getValueString());
            // If the owner matches the player's own sociaty uid, its fighting state is updated as
            // a whole. Any other owner uid is parsed with Str2Long and passed to
            // UpdateMapBuildingFightState.
            if (ownerUid == SociatySystemModel.Inst.GetMySociatyUid())
            {
                MapBuildingModel.Inst.UpdateSociatyFightingState(isFight);
            }
            else
            {
                long uid = GameUtils.Str2Long(ownerUid);
                MapBuildingModel.Inst.UpdateMapBuildingFightState(uid, isFight);
            }
        }, false);
    }
}
