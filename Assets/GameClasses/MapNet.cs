/*
 * Parses server data about map tiles, armies, towns and tour events, and wraps each map request
 * and push. Every request goes through Send, which builds a key-value message from alternating key
 * and value arguments and sends it in blocking mode. Send passes the reply's msg value to the
 * callback only when the receive state is ok. Every push goes through Listen, which registers a
 * global handler and passes it the msg value as an ErlArray. Parsed results are written into
 * MapModel and other models, and army lists are also drawn when a map view controller is
 * available.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// 地图协议：行军 /game/fight/*，地图点 /game/point_port/*，城池与巡访 /game/town_port/*，收藏 /game/favorite/*
/// </summary>
public class MapNet : GameNetBase
{
    /// <summary>
    /// Current handler for town_point_army pushes. The registered listener reads this field each
    /// time a push arrives, so setting it to null silences the push without touching the
    /// registration.
    /// </summary>
    CallBack<ErlArray> mapCityPointArmyNumChange;

    #region 解析

    /// <summary>
    /// 地图点列表 [{pos, {type, ...}}]；saveToModel 为真时存入 MapModel
    /// </summary>
    public static List<MapTileData> HandleMapInfo(ErlArray arr, bool saveToModel = false)
    {
        List<MapTileData> list = new List<MapTileData>();
        for (int i = 0; i < arr.Value.Length; i++)
        {
            ErlArray info = arr.Value[i] as ErlArray;
            // The type code is the first element of each entry's second item. When CreateData
            // returns null, the entry is skipped, so the returned list can be shorter than arr.
            MapInfoType type = (MapInfoType)GameUtils.Str2Int(((ErlArray)info.Value[1]).Value[0].getValueString());
            MapTileData data = MapTileData.CreateData(type);
            if (data == null)
                continue;
            data.HandleServceData(info);
            // Only callers that pass saveToModel store tiles in MapModel. Otherwise the tiles are
            // just returned.
            if (saveToModel)
                MapModel.Inst.UpdateTileDataMap(data);
            list.Add(data);
        }
        return list;
    }

    /// <summary>
    /// 城池信息 [sid, info, 该坐标攻城部队列表]
    /// </summary>
    public static MapTileTownData HandleMapCityInfo(MapAreaTownConfig config, string pos, ErlArray arr)
    {
        MapTileTownData data = MapTileData.CreateData(MapInfoType.mapcity) as MapTileTownData;
        data.InfoSid = config.id;
        data.HandleServceData(arr);
        // The army list is the optional third element. When it is present, it replaces any list
        // already stored under this pos and leaves other positions' lists as they were.
        if (arr.Value.Length > 2)
        {
            if (data.fightArmyInfo == null)
                data.fightArmyInfo = new Dictionary<string, List<MapArmyData>>();
            data.fightArmyInfo[pos] = HandleMapArmyListInfo(arr.Value[2] as ErlArray);
        }
        // The tile is stored in MapModel whether or not an army list came with it.
        MapModel.Inst.UpdateTileDataMap(data);
        return data;
    }

    /// <summary>
    /// 部队 [userUid, armySid, state, start, end, speed, startTime, endTime, speedItems, endPosType, endPosInfo, userName, bear, fightValue]（前 13 项同 FormationData 的队列格式）
    /// </summary>
    public static MapArmyData HandleMapArmyInfo(ErlArray array)
    {
        MapArmyData data = new MapArmyData();
        // Fields are read by fixed index, so the array needs at least 13 elements.
        data.userUid = array.Value[0].getValueString();
        data.armySid = GameUtils.Str2Int(array.Value[1].getValueString());
        data.ServerState = (FormationServerState)GameUtils.Str2Int(array.Value[2].getValueString());
        data.startPos = MapUtils.StrToUV(array.Value[3].getValueString());
        data.endPos = MapUtils.StrToUV(array.Value[4].getValueString());
        data.BaseSpeed = GameUtils.Str2Int(array.Value[5].getValueString());
        data.startTime = GameUtils.Str2Int(array.Value[6].getValueString());
        data.endTime = GameUtils.Str2Int(array.Value[7].getValueString());
        data.UseSpeedItemCount = GameUtils.Str2Int(array.Value[8].getValueString());
        data.endPosype = (MapInfoType)GameUtils.Str2Int(array.Value[9].getValueString());
        data.endPosInfo = GameUtils.Str2Long(array.Value[10].getValueString());
        data.userName = array.Value[11].getValueString();
        data.bear = GameUtils.Str2Int(array.Value[12].getValueString());
        // The fight value is the optional fourteenth element. It becomes an empty string when the
        // array has only 13.
        data.fightValue = array.Value.Length > 13 ? array.Value[13].getValueString() : "";
        // State is read after ServerState has been set above. For a returning army, start and end
        // are swapped, so a march from A to B that is coming back is stored with start B and end
        // A.
        if (data.State == FormationState.March_GoBack)
        {
            Vector2 temp = data.startPos;
            data.startPos = data.endPos;
            data.endPos = temp;
        }
        return data;
    }

    public static List<MapArmyData> HandleMapArmyListInfo(ErlArray arr)
    {
        List<MapArmyData> list = new List<MapArmyData>();
        for (int i = 0; i < arr.Value.Length; i++)
            list.Add(HandleMapArmyInfo(arr.Value[i] as ErlArray));
        return list;
    }

    /// <summary>
    /// 本地部队出发后当作推送处理：画行军线
    /// </summary>
    public static void LocalPushGorArmy(MapArmyData data)
    {
        // When no map view controller is returned, nothing is drawn.
        MapViewController controller = MapModel.Inst.GetMapViewCotroller();
        if (controller != null)
            controller.UpdateMapArmyDataList(new List<MapArmyData> { data });
    }

    /// <summary>
    /// 巡访事件 [{eventSid, time, isWin, [info], cost, award, exp}]
    /// </summary>
    public List<MapXunFangEventData> ParseMapXunFangEventDataList(ErlArray arr)
    {
        List<MapXunFangEventData> list = new List<MapXunFangEventData>();
        for (int i = 0; i < arr.Value.Length; i++)
        {
            ErlArray e = arr.Value[i] as ErlArray;
            MapXunFangEventData data = new MapXunFangEventData();
            // The event config is looked up by the sid in element 0, parsed as a long.
            data.config = ConfigManager.Instance.GetConfigFromDic<ExploreEventConfig>(GameUtils.Str2Long(e.Value[0].getValueString()));
            data.happenTime = GameUtils.Str2Int(e.Value[1].getValueString());
            // The win flag counts as true only for 1. Any other value reads as false.
            data.isWin = GameUtils.Str2Int(e.Value[2].getValueString()) == 1;
            data.eventInfo = new List<string>();
            ErlArray info = e.Value[3] as ErlArray;
            for (int j = 0; j < info.Value.Length; j++)
                data.eventInfo.Add(info.Value[j].getValueString());
            // Cost and award are both parsed in award format 2.
            data.costList = PlayerModel.Inst.ParseAward(e.Value[4] as ErlArray, 2);
            data.awardList = PlayerModel.Inst.ParseAward(e.Value[5] as ErlArray, 2);
            data.formationRoleExp = GameUtils.Str2Int(e.Value[6].getValueString());
            list.Add(data);
        }
        return list;
    }

    #endregion

    #region request

    /// <summary>
    /// keyValues must alternate key and value, so its length has to be even, because each pass
    /// reads index i+1.
    /// </summary>
    void Send(string path, CallBack<object> callBack, params object[] keyValues)
    {
        ErlKVMessage _msg = new ErlKVMessage(path);
        for (int i = 0; i < keyValues.Length; i += 2)
        {
            object value = keyValues[i + 1];
            // Only int values are sent as ErlInt. Every other value is converted to an ErlString,
            // including longs such as townSid, and so is any bool, which is why callers pass 1 or
            // 0 for flags.
            _msg.addValue((string)keyValues[i], value is int ? new ErlInt((int)value) : (ErlType)new ErlString(System.Convert.ToString(value)));
        }
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // On any state other than ok the method returns silently, so the caller's callback
            // never runs when the request fails.
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, path);
            if (callBack != null)
                callBack(msg.getValue("msg"));
        }, NetDef.SendType.block);
    }

    public void ArmyToMonsterRes(int formationIndex, string pos, CallBack<object> callBack)
    {
        Send("/game/fight/marching_monster", callBack, "gid", formationIndex, "point", pos);
    }

    public void ArmyToRes2(int formationIndex, string pos, int type, CallBack<object> callBack)
    {
        Send("/game/fight/marching_res", callBack, "gid", formationIndex, "point", pos, "type", type);
    }

    public void ArmyToPlayer(int formationIndex, string pos, CallBack<object> callBack)
    {
        Send("/game/fight/marching_role", callBack, "gid", formationIndex, "point", pos);
    }

    public void ArmyToMapCity(int formationIndex, string pos, CallBack<object> callBack)
    {
        Send("/game/fight/marching_town", callBack, "gid", formationIndex, "point", pos);
    }

    public void ArmyToMapBuilding(int formationIndex, string pos, bool isAttack, CallBack<object> callBack)
    {
        // The attack flag is sent as the int 1 or 0.
        Send("/game/fight/marching_build", callBack, "gid", formationIndex, "point", pos, "attack", isAttack ? 1 : 0);
    }

    public void ArmyToMapExplore(int formationIndex, long townSid, CallBack<object> callBack)
    {
        // The town is identified by sid rather than by a point, and as a long the sid travels as a
        // string.
        Send("/game/fight/marching_explore", callBack, "gid", formationIndex, "sid", townSid);
    }

    public void RoleStationMarching(int formationIndex, string pos, int redifCount, string weaponNum, CallBack<object> callBack)
    {
        // redifCount is sent as an int and weaponNum as a string.
        Send("/game/fight/marching_station", callBack, "gid", formationIndex, "point", pos, "redif", redifCount, "weapon", weaponNum);
    }

    public void AarrisonDispatch(string pos, int formationIndex, CallBack<object> callBack)
    {
        Send("/game/fight/marching_garrison", callBack, "gid", formationIndex, "point", pos);
    }

    public void SpyCity(string roleUid, string pos, CallBack<object> callBack)
    {
        Send("/game/fight/spy", callBack, "uid", roleUid, "point", pos);
    }

    public void AttackDummyMonstor(CallBack<bool> callBack)
    {
        // The callback receives true only when the reply is an ErlType whose string equals
        // REPLY_OK. On a failed network state it is never called.
        Send("/game/fight/dummy_monster", (object msg) => callBack(msg is ErlType && ((ErlType)msg).getValueString() == ErlKVMessage.REPLY_OK));
    }

    public void ArmyRecall(int armySid, string pos, int priceTimes, bool isRes, CallBack<object> callBack)
    {
        // priceTimes is sent under the key times, and res is 1 when isRes is true.
        Send("/game/fight/recall", callBack, "aid", armySid, "point", pos, "times", priceTimes, "res", isRes ? 1 : 0);
    }

    public void ArmySpeedUp(int armySid, string pos, int itemSid, bool isRes, CallBack<object> callBack)
    {
        Send("/game/fight/speed_up", callBack, "aid", armySid, "point", pos, "sid", itemSid, "res", isRes ? 1 : 0);
    }

    public void CollectRecall(int armySid, string pos, CallBack<object> callBack)
    {
        Send("/game/fight/occ_recall", callBack, "aid", armySid, "point", pos);
    }

    public void MapCityArmyRecall(int armySid, string pos, CallBack<object> callBack)
    {
        Send("/game/fight/town_recall", callBack, "aid", armySid, "point", pos);
    }

    public void AarrisonRecall(int armySid, CallBack<object> callBack)
    {
        Send("/game/fight/garrison_recall", callBack, "aid", armySid);
    }

    public void RoleStationRecall(int armySid, CallBack<object> callBack)
    {
        Send("/game/fight/station_recall", callBack, "aid", armySid);
    }

    /// <summary>
    /// 部队到达（客户端计时到点后确认），回包为更新后的部队
    /// </summary>
    public void ArmyArrive(string pos, bool isMine, CallBack<object> callBack)
    {
        // mine is sent as 1 when isMine is true and as 0 otherwise.
        Send("/game/fight/arrive", callBack, "point", pos, "mine", isMine ? 1 : 0);
    }

    public void ArmyCityGoBack(string pos, CallBack<object> callBack)
    {
        Send("/game/fight/town_goback", callBack, "point", pos);
    }

    /// <summary>
    /// 迁城；回调新坐标（Vector2）
    /// </summary>
    public void MoveCity(int u, int v, CallBack<object> callBack)
    {
        // The position (0, 0) is sent as the string 0 instead of a UV string. The reply string is
        // parsed into a Vector2, so the callback receives a boxed Vector2.
        Send("/game/role/move_castle", (object msg) => callBack(MapUtils.StrToUV(((ErlType)msg).getValueString())), "point", u == 0 && v == 0 ? "0" : MapUtils.UVToStr(u, v));
    }

    /// <summary>
    /// 复仇：回调仇人主城坐标（Vector2）
    /// </summary>
    public void MapRevenge(string roleUid, CallBack<object> callBack)
    {
        // The reply string is turned into the enemy castle's position before the callback runs.
        Send("/game/point_port/revenge", (object msg) => callBack(MapUtils.StrToUV(((ErlType)msg).getValueString())), "uid", roleUid);
    }

    /// <summary>
    /// 资源点信息：回调解析后的地图点
    /// </summary>
    public void GetMapResInfo(string pos, CallBack<object> callBack)
    {
        // The reply is parsed with saveToModel set, so the tile is also stored in MapModel. Only
        // the first parsed entry is passed on, so the reply must produce at least one tile.
        Send("/game/point_port/get_res", (object msg) => callBack(HandleMapInfo(msg as ErlArray, true)[0]), "point", pos);
    }

    public void GetMapResInfo2(string pos, CallBack<object> callBack)
    {
        // Same path as GetMapResInfo, but the callback receives the whole parsed list.
        Send("/game/point_port/get_res2", (object msg) => callBack(HandleMapInfo(msg as ErlArray, true)), "point", pos);
    }

    public void GiveUpMapRes2(string pos, CallBack<object> callBack)
    {
        Send("/game/point_port/give_up_res2", callBack, "point", pos);
    }

    public void GetMapInfoExtra(int pos, CallBack<object> callBack)
    {
        // The int tile index is sent as its decimal string.
        Send("/game/point_port/get_extra", callBack, "point", pos.ToString());
    }

    public void GetMapAllResPointRes(CallBack<object> callBack)
    {
        Send("/game/point_port/get_all_res2", (object msg) =>
        {
            // MapResCheckModel is initialized before the callback, so callers already see the new
            // state inside it.
            MapResCheckModel.Inst.Init(msg as ErlArray);
            callBack(msg);
        });
    }

    public void GetGarrsionInfo(int pos, int sindex, CallBack<ErlArray> callBack)
    {
        // The point goes as a string and sindex as an int. The callback gets the raw array, or
        // null if the reply is not an array.
        Send("/game/point_port/get_garrison", (object msg) => callBack(msg as ErlArray), "point", pos.ToString(), "sindex", sindex);
    }

    public void GetCityFlourish(string roleUid, CallBack<object> callBack)
    {
        Send("/game/point_port/get_flourish", callBack, "uid", roleUid);
    }

    /// <summary>
    /// 军镇建筑产出：收取 [奖励格式2]（ParseAward 即入账，资源栏随之更新）
    /// </summary>
    public void MapRoleBuildingGain()
    {
        // There is no callback. The reply is only handed to ParseAward in format 2.
        Send("/game/point_port/role_building_gain", (object msg) => PlayerModel.Inst.ParseAward(msg as ErlArray, 2));
    }

    public void GetOtherServerMapData(CallBack callBack)
    {
        Send("/game/point_port/get_other_server", (object msg) =>
        {
            // Other-server armies go into MapModel's separate other-army list before the
            // parameterless callback runs.
            MapModel.Inst.UpdataOtherMapArmyDataList(HandleMapArmyListInfo(msg as ErlArray));
            callBack();
        });
    }

    public void GetCityWaringPlayerInfo(string startPoints, string endPoints, CallBack callBack)
    {
        Send("/game/point_port/get_warning_role", (object msg) =>
        {
            // CityEarlyWarningModel takes the reply before the callback, so callers read the
            // warning data from the model.
            CityEarlyWarningModel.Inst.HandlerServer(msg as ErlArray);
            callBack();
        }, "points", startPoints, "ends", endPoints);
    }

    public void GetMapCityInfo(long townSid, string pos, CallBack<object> callBack)
    {
        Send("/game/town_port/get_town", callBack, "sid", townSid, "point", pos);
    }

    public void MapCityFightingOver(long townSid, int type, CallBack<object> callBack)
    {
        Send("/game/town_port/fighting_over", callBack, "sid", townSid, "type", type);
    }

    public void GetAllFightingCity(CallBack<ErlArray> callBack)
    {
        Send("/game/town_port/get_fighting_towns", (object msg) => callBack(msg as ErlArray));
    }

    public void GetCityFirstOccupyRank(long townSid, CallBack<object> callBack)
    {
        Send("/game/town_port/first_occupy_rank", callBack, "sid", townSid);
    }

    public void GetTownAllDonateNum(long townSid, CallBack<int> callBack)
    {
        // The reply string is parsed to an int before it is passed on.
        Send("/game/town_port/get_donate_num", (object msg) => callBack(GameUtils.Str2Int(((ErlType)msg).getValueString())), "sid", townSid);
    }

    public void GetExploreRoleList(long townSid, CallBack<object> callBack)
    {
        // The callback receives a parsed List of MapArmyData rather than the raw reply.
        Send("/game/town_port/get_explore_roles", (object msg) => callBack(HandleMapArmyListInfo(msg as ErlArray)), "sid", townSid);
    }

    /// <summary>
    /// 巡访查看：回包 [事件列表, 巡访部队列表, 消耗, 奖励]
    /// </summary>
    public void MapExploreCheck(long townSid, int armySid, string roleUid, int index, CallBack<List<MapXunFangEventData>, List<MapArmyData>, List<AwardData>, List<AwardData>> callBack)
    {
        Send("/game/town_port/explore_check", (object msg) =>
        {
            ErlArray arr = msg as ErlArray;
            // Reply elements in order are events, touring armies, cost and award, with both lists
            // of awards parsed in format 2.
            callBack(ParseMapXunFangEventDataList(arr.Value[0] as ErlArray), HandleMapArmyListInfo(arr.Value[1] as ErlArray),
                PlayerModel.Inst.ParseAward(arr.Value[2] as ErlArray, 2), PlayerModel.Inst.ParseAward(arr.Value[3] as ErlArray, 2));
        }, "sid", townSid, "aid", armySid, "uid", roleUid, "index", index);
    }

    /// <summary>
    /// 巡访事件发生：回调已得奖励次数
    /// </summary>
    public void MapExploreEventHappen(long townSid, int armySid, CallBack<object> callBack)
    {
        // The count is parsed to an int and passed boxed through the object callback.
        Send("/game/town_port/explore_event", (object msg) => callBack(GameUtils.Str2Int(((ErlType)msg).getValueString())), "sid", townSid, "aid", armySid);
    }

    public void SetFavoriteInfo(int type, string name, string pos, int posType, int posLv, string info, CallBack<object> callBack)
    {
        // type, ptype and plv go as ints, and name, point and info go as strings.
        Send("/game/favorite/set", callBack, "type", type, "name", name, "point", pos, "ptype", posType, "plv", posLv, "info", info);
    }

    /// <summary>
    /// 收藏列表 [{type, name, pos, posType, posLv, info}] 存入 FavoriteWindowModel
    /// </summary>
    public void GetFavoriteInfo(CallBack callBack)
    {
        Send("/game/favorite/get", (object msg) =>
        {
            ErlArray arr = msg as ErlArray;
            // The list is cleared before it is refilled, so the reply replaces all favorites, and
            // an empty reply leaves none.
            FavoriteWindowModel.Inst.FavoriteDataList.Clear();
            for (int i = 0; i < arr.Value.Length; i++)
            {
                ErlArray e = arr.Value[i] as ErlArray;
                FavoriteMapPosData data = new FavoriteMapPosData();
                data.fType = (FavoriteType)GameUtils.Str2Int(e.Value[0].getValueString());
                data.name = e.Value[1].getValueString();
                Vector2 uv = MapUtils.StrToUV(e.Value[2].getValueString());
                // The UV string becomes a Vector2, and its float components are cast back to the
                // int u and v.
                data.u = (int)uv.x;
                data.v = (int)uv.y;
                data.posType = GameUtils.Str2Int(e.Value[3].getValueString());
                data.posLv = GameUtils.Str2Int(e.Value[4].getValueString());
                data.info = e.Value[5].getValueString();
                FavoriteWindowModel.Inst.FavoriteDataList.Add(data);
            }
            callBack();
        });
    }

    public void DelFavoriteInfo(string pos, CallBack<object> callBack)
    {
        Send("/game/favorite/del", callBack, "point", pos);
    }

    public void ReSetFavoriteName(string pos, string name, CallBack<object> callBack)
    {
        Send("/game/favorite/rename", callBack, "point", pos, "name", name);
    }

    #endregion

    #region push

    void Listen(string cmd, CallBack<ErlArray> handle)
    {
        GlobalNet.addEvent(cmd, (ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg, cmd);
            // The handler receives msg cast with as, which gives null when the value is not an
            // ErlArray.
            handle(msg.getValue("msg") as ErlArray);
        });
    }

    /// <summary>
    /// 部队状态变化：记入 MapModel，地图上画出其行军线
    /// </summary>
    public void AddMapArmyStateListen()
    {
        Listen("army_state", (ErlArray arr) =>
        {
            List<MapArmyData> list = HandleMapArmyListInfo(arr);
            // The model is updated first, then each army's march line is drawn through
            // LocalPushGorArmy.
            MapModel.Inst.UpdataMapArmyDataList(list);
            list.ForEach(LocalPushGorArmy);
        });
    }

    public void AddOtherMapArmyStateListen()
    {
        Listen("other_army_state", (ErlArray arr) =>
        {
            List<MapArmyData> list = HandleMapArmyListInfo(arr);
            // This is the same flow as army_state, except the armies go into the other-server
            // list.
            MapModel.Inst.UpdataOtherMapArmyDataList(list);
            list.ForEach(LocalPushGorArmy);
        });
    }

    /// <summary>
    /// 部队回城 [部队列表, 带回的资源（奖励格式2，ParseAward 即入账）]
    /// </summary>
    public void MapArmyGoBackListen()
    {
        Listen("army_goback", (ErlArray arr) =>
        {
            // Element 1, the carried resources, is parsed before element 0, the armies, updates
            // MapModel.
            PlayerModel.Inst.ParseAward(arr.Value[1] as ErlArray, 2);
            MapModel.Inst.UpdataMapArmyDataList(HandleMapArmyListInfo(arr.Value[0] as ErlArray));
        });
    }

    public void MapStationOverListen()
    {
        Listen("army_over", (ErlArray arr) => MapModel.Inst.UpdataMapArmyDataList(HandleMapArmyListInfo(arr)));
    }

    /// <summary>
    /// 战斗结果 [pos, fightTime]：记下交战点
    /// </summary>
    public void MapArmyFightResultListen()
    {
        // Both the point and the fight time are parsed as ints.
        Listen("army_fight", (ErlArray arr) => MapModel.Inst.AddFightingPoint(GameUtils.Str2Int(arr.Value[0].getValueString()), GameUtils.Str2Int(arr.Value[1].getValueString())));
    }

    public void MapChangeListen()
    {
        // Tiles are stored in MapModel first, then the parsed list is dispatched with
        // UpdateMapPoint for listeners.
        Listen("map_change", (ErlArray arr) => Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, HandleMapInfo(arr, true)));
    }

    public void MineCityPointChangeListen()
    {
        Listen("castle_point", (ErlArray arr) =>
        {
            Vector2 uv = MapUtils.StrToUV(arr.Value[0].getValueString());
            // The pushed UV string is split into integer u and v for the player's own city.
            MapModel.Inst.ChangeMyCityMapPos((int)uv.x, (int)uv.y);
        });
    }

    public void MapResChangeListen()
    {
        Listen("res2_change", (ErlArray arr) => MapResCheckModel.Inst.OnInfoChange(arr));
    }

    public void MapCityBePlunderListener()
    {
        // A plunder push carries an army list and goes straight into MapModel's own-army list.
        Listen("be_plunder", (ErlArray arr) => MapModel.Inst.UpdataMapArmyDataList(HandleMapArmyListInfo(arr)));
    }

    public void MapCityGetAwardListener()
    {
        // Rewards are parsed in format 2, and the resulting list is shown in the award window.
        Listen("town_award", (ErlArray arr) => GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(arr, 2)));
    }

    /// <summary>
    /// 城池捐献达到上限 [townSid]
    /// </summary>
    public void ListenDonateMax()
    {
        Listen("donate_max", (ErlArray arr) =>
        {
            MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(GameUtils.Str2Long(arr.Value[0].getValueString()));
            // The town tile is found from the config's UV coordinates.
            MapTileTownData town = MapModel.Inst.GetMapTileData(MapUtils.UVToInt(config.UVCoord[0], config.UVCoord[1]), false) as MapTileTownData;
            // When no town tile is returned the push is ignored. Otherwise the current donation is
            // set to the maximum.
            if (town != null)
                town.CurrDonateNum = town.MaxDonnateCount;
        });
    }

    /// <summary>
    /// 城池各坐标（城门）部队数变化
    /// </summary>
    public void AddMapCityPointArmyNumChangeListen(CallBack<ErlArray> callBack)
    {
        // The callback is stored before listening. The handler reads the field on every push, so
        // the most recently stored callback is the one invoked.
        mapCityPointArmyNumChange = callBack;
        Listen("town_point_army", (ErlArray arr) =>
        {
            if (mapCityPointArmyNumChange != null)
                mapCityPointArmyNumChange(arr);
        });
    }

    public void RemoveMapCityPointArmyNumChangeListen()
    {
        // Clearing the field makes later town_point_army pushes do nothing.
        mapCityPointArmyNumChange = null;
    }

    #endregion
}
