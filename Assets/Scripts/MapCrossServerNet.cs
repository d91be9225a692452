/*
 * Sends cross-server map requests and registers push handlers through GameNetBase's Access call
 * and GlobalNet.addEvent, then passes the parsed Erlang arrays into MapModel,
 * MapCrossServerSpyModel and other singletons. Each request method builds an ErlKVMessage with a
 * route and optional parameters, ignores any reply whose state is not ok, logs the reply, and then
 * updates a model or hands the "msg" value to the caller's callback. The On… methods only register
 * listeners, so they must be called before the matching pushes arrive. ErlParseMapViewAreaData
 * turns vision data into MapViewAreaData for the initial fetch and for both vision push handlers.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine;

/// <summary>
/// 地图协议(跨服)
/// </summary>
public class MapCrossServerNet : GameNetBase
{
    #region 主地图 灰色区视野区域
    /// <summary>
    /// 获取视野区域
    /// </summary>
    public void GetViewAreaInfo(YoukiaCore.CallBack _CallBack)
    {
        // Requests the full vision list; the reply's "msg" array holds [point, horizon] entries
        // that are parsed and handed to MapModel in one batch, after which the optional callback
        // runs.
        ErlKVMessage data = new ErlKVMessage("/game/cross_battle_area_port/get_horizon");
        Access(data, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // On any non-ok state the method returns early and the callback is never invoked, so a
            // caller waiting on it gets no notice.
            if (state != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "/game/cross_battle_area_port/get_horizon", Color.green);
            ErlArray arr = msg.getValue("msg") as ErlArray;
            MapModel.Inst.ParseViewAreaData(ErlParseMapViewAreaData(arr));
            if (_CallBack != null)
                _CallBack();
        });
    }

    /// <summary>
    /// 推送添加视野协议
    /// </summary>
    public void OnViewAreaInfoAdd()
    {
        // Registers a listener and does nothing else now; the push payload is a three-element
        // array with vision entries at index 0, whole-team map info at index 1 and personal-team
        // map info at index 2.
        GlobalNet.addEvent("add_horizon", (CallBack<ErlKVMessage>)((ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg, "add_horizon");
            ErlArray arr = (ErlArray)msg.getValue("msg");
            if (arr == null)
                return;
            ErlArray erl = arr.Value[0] as ErlArray;
            List<MapViewAreaData> viewAreaList = ErlParseMapViewAreaData(erl);
            for (int i = 0; i < viewAreaList.Count; i++)
            {
                MapModel.Inst.OnViewAreaDataAdd(viewAreaList[i]);
            }
            //整座队伍
            erl = arr.Value[1] as ErlArray;
            // Both team lists go through MapNet.HandleMapInfo with true, and their results are
            // merged into one tile list.
            List<MapTileData> updateMapTileList = MapNet.HandleMapInfo(erl, true);
            //个人队伍
            erl = arr.Value[2] as ErlArray;
            updateMapTileList.AddRange(MapNet.HandleMapInfo(erl, true));
            // The UpdateMapPoint event fires once for all merged tiles, and only when at least one
            // tile changed.
            if (updateMapTileList.Count > 0)
            {
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, updateMapTileList, true);
            }

        }), false);
    }


    /// <summary>
    /// 推送移出视野协议
    /// </summary>
    public void OnViewAreaInfoDel()
    {
        // Unlike the add push, the removal payload is the vision list itself, so it is parsed
        // directly rather than taken from index 0.
        GlobalNet.addEvent("del_horizon", (CallBack<ErlKVMessage>)((ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg, "del_horizon");
            ErlArray arr = (ErlArray)msg.getValue("msg");
            if (arr == null)
                return;

            List<MapViewAreaData> viewAreaList = ErlParseMapViewAreaData(arr);
            for (int i = 0; i < viewAreaList.Count; i++)
            {
                MapModel.Inst.OnViewAreaDataDel(viewAreaList[i]);
            }  
        }), false);
    }

    /// <summary>
    /// Each [point string, horizon] entry becomes a MapViewAreaData: the point string goes through
    /// MapUtils.StrToUV and its x and y are truncated to ints, while the horizon goes through
    /// GameUtils.Str2Int. For example, a point that converts to (12.0, 7.0) with horizon "3" yields
    /// MapViewAreaData(12, 7, 3). An empty array gives an empty list.
    /// </summary>
    private List<MapViewAreaData> ErlParseMapViewAreaData(ErlArray arr)
    {
        List<MapViewAreaData> viewAreaList = new List<MapViewAreaData> ();
        //arr[horizon_list,list]
        for (int i = 0; i < arr.Value.Length; i++)
        {
            ErlArray erl = arr.Value[i] as ErlArray;
            string p = erl.Value[0].getValueString();
            int horizon = GameUtils.Str2Int(erl.Value[1].getValueString());
            Vector2 v = MapUtils.StrToUV(p);
            viewAreaList.Add(new MapViewAreaData((int)v.x, (int)v.y, horizon));
        }
        return viewAreaList;
    }


    #endregion


    #region 间谍 间谍驻扎为流言功能

    /// <summary>
    /// 获取募兵可领数量
    /// </summary>
    public void GetRecruitSpyInfo(YoukiaCore.CallBack _CallBack)
    {
        // The reply "msg" is laid out as [total spy count, recruit queue, spy dictionary, spy army
        // list], and each part updates a different model before the callback runs.
        ErlKVMessage data = new ErlKVMessage("/game/map_spy_port/get_recruit_info");
        Access(data, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "/game/map_spy_port/get_recruit_info", Color.green);
            ErlArray arr = msg.getValue("msg") as ErlArray;
            int totalSpyNum = GameUtils.Str2Int(arr.Value[0].getValueString());
            MapCrossServerSpyModel.Inst.TotalSpyNum = totalSpyNum;
            ErlArray recruit_queue = arr.Value[1] as ErlArray;
            // An empty queue means no queue entry is added; a non-empty one is read as [group id,
            // recruit type, time left].
            if (recruit_queue.Value.Length >0)//招募队列有东西
            {
                int groupId = GameUtils.Str2Int(recruit_queue.Value[0].getValueString());
                int recruit_type = GameUtils.Str2Int(recruit_queue.Value[1].getValueString());
                int time_left = GameUtils.Str2Int(recruit_queue.Value[2].getValueString());
                MapCrossServerSpyModel.Inst.OnMapSpyRecruitQueueAdd(groupId, recruit_type, time_left);
            }
            ErlArray spyDic = arr.Value[2] as ErlArray;
            MapCrossServerSpyModel.Inst.InitSpyDic(spyDic);
            ErlArray spy_list = arr.Value[3] as ErlArray;
            // Each spy army entry is parsed with MapNet.HandleMapArmyInfo and written into
            // MapModel's army data.
            for (int i = 0; i < spy_list.Value.Length; i++)
            {
                ErlArray temp = spy_list.Value[i] as ErlArray;
                MapArmyData mad = MapNet.HandleMapArmyInfo(temp);
                MapModel.Inst.UpdataMapArmyData(mad);
            }
            if (_CallBack != null)
                _CallBack();
        });
    }

    /// <summary>
    /// 募集间谍
    /// </summary>
    /// <param name="num">几个</param>
    /// <param name="type">几号位</param>
    /// <param name="_CallBack"></param>
    public void RecruitSpy(int num, int type, YoukiaCore.CallBack<System.Object> _CallBack)
    {
        // num and type are sent as ints; the raw "msg" array is passed to the callback without
        // parsing, so the caller interprets it.
        ErlKVMessage data = new ErlKVMessage("/game/map_spy_port/recruit");
        data.addValue("num",new ErlInt(num));
        data.addValue("type",new ErlInt(type));
        Access(data, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "/game/map_spy_port/recruit", Color.green);
            ErlArray arr = msg.getValue("msg") as ErlArray;
            if (_CallBack != null)
                _CallBack(arr);
        });
    }

    /// <summary>
    /// 募兵完成领取
    /// </summary>
    public void RecruitSpyFinish(int type, YoukiaCore.CallBack<System.Object> _CallBack)
    {
        // Only the type is sent, and as in RecruitSpy the reply goes back to the callback
        // unchanged without touching any model here.
        ErlKVMessage data = new ErlKVMessage("/game/map_spy_port/recruit_over");
        data.addValue("type", new ErlInt(type));
        Access(data, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "/game/map_spy_port/recruit_over", Color.green);
            ErlArray arr = msg.getValue("msg") as ErlArray;
            if (_CallBack != null)
                _CallBack(arr);
        });
    }

    /// <summary>
    /// 取消招募
    /// </summary>
    public void RecruitSpyCancel(YoukiaCore.CallBack<System.Object> _CallBack)
    {
        ErlKVMessage data = new ErlKVMessage("/game/map_spy_port/cancel");
        Access(data, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "/game/map_spy_port/cancel", Color.green);
            ErlArray arr = msg.getValue("msg") as ErlArray;
            //清空客户端头上队列
            MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MapSpyRecruitQueue);

            // The whole reply array is parsed with ParseAward(arr, 2) and displayed, and then the
            // callback receives that same array.
            List<AwardData> awards = PlayerModel.Inst.ParseAward(arr, 2);
            GetAwardManager.Instance.ShowGetAwardWindow(awards);
           
            if (_CallBack != null)
                _CallBack(arr);
        });
    }

    //发送间谍前往协议
    public void MapSpyMarch(string puid, CallBack<System.Object> _CallBack = null)
    {
        // The target point uid is sent as a string; the callback defaults to null, and in that
        // case the reply is only logged.
        ErlKVMessage data = new ErlKVMessage ("/game/fight/marching_spy");
        data.addValue("point_uid", new ErlString(puid));
        Access(data, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "/game/fight/marching_spy", Color.green);
            ErlArray arr = msg.getValue("msg") as ErlArray;
            if (_CallBack != null)
                _CallBack(arr);
        });
    }

    //改变建筑build_num协议
    public void OnSpyStationChange()
    {
        GlobalNet.addEvent ("map_spy_build_change", (YoukiaCore.CallBack<ErlKVMessage>)((ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo (msg, "map_spy_build_change");
            ErlArray data = (ErlArray)msg.getValue ("msg");
            if (data == null)
                return;

            // Both values arrive as strings and are converted with Str2Int before they reach the
            // spy model.
            int num = GameUtils.Str2Int(data.Value[0].getValueString());//间谍社1/情报社2
            int build_num = GameUtils.Str2Int(data.Value[1].getValueString());//当前建筑数量
            //更改对应建筑
            MapCrossServerSpyModel.Inst.OnSpyStationChange(num, build_num);
        }), false);
    }
    #endregion

    #region 往跨服地图模板，获取驻守信息

    /// <summary>
    /// Gets the point occ info.
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="sindex">当前服索引(重连之后，看队伍信息做校验)</param>
    public void GetPointOccInfo(int pos, int sindex, CallBack<ErlArray> callBack)
    {
        // Unlike the other requests in this file, this one is sent with NetDef.SendType.block, and
        // the point id goes out as an int under the key "puid".
        ErlKVMessage req = new ErlKVMessage("/game/point_port/get_occ");
        req.addValue("puid", new ErlInt(pos));
        req.addValue("sindex", new ErlInt(sindex));
        Access(req, (c, o, s) =>
        {
            // The cast happens before the state check, but rsp is only used on the ok path.
            ErlKVMessage rsp = o as ErlKVMessage;
            if (s != NetDef.ReceiveFunState.ok)
                return;

            GameUtils.PrintCmdInfo(rsp);

            // The callback receives the "msg" value after an as-cast to ErlArray, which yields
            // null if that value is of another type.
            if (callBack != null)
                callBack(rsp.getValue ("msg") as ErlArray);
           
        }, NetDef.SendType.block);   
    }

    #endregion
}
