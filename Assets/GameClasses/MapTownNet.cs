/*
 * Sends town requests and handles pushes about town changes. Each request builds its key-value
 * message by hand and goes through Request, which sends in blocking mode and passes the reply's
 * msg value on only when the state is ok. The state and hp pushes look up the town tile from the
 * town config's UV coordinates, change it in place and store it back in MapModel. The change and
 * exp pushes pass parsed fields to MapTownModel.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// 地图城镇协议
/// </summary>
public class MapTownNet : GameNetBase
{
    #region request

    /// <summary>
    /// 城镇捐献
    /// </summary>
    public void MaprTownDonate(long townSid, int donateSid, CallBack<object> callBack)
    {
        ErlKVMessage _msg = new ErlKVMessage("/game/town_port/donate");
        // The long sid is sent as a string and the donation sid as an int.
        _msg.addValue("sid", new ErlString(townSid.ToString()));
        _msg.addValue("dsid", new ErlInt(donateSid));
        Request(_msg, callBack);
    }

    /// <summary>
    /// 取一批城镇的状态 [{sid, {state, start, end}}]
    /// </summary>
    public void GetMapTownsState(List<MiniMapTownData> towns, CallBack<object> callBack)
    {
        ErlType[] sids = new ErlType[towns.Count];
        // Sids are sent as strings in list order. An empty list sends an empty array.
        for (int i = 0; i < towns.Count; i++)
            sids[i] = new ErlString(towns[i].SID.ToString());
        ErlKVMessage _msg = new ErlKVMessage("/game/town_port/get_towns_state");
        _msg.addValue("sids", new ErlArray(sids));
        Request(_msg, callBack);
    }

    /// <summary>
    /// 取州的城镇事件（askType：本州/全部）
    /// </summary>
    public void GetStateEvents(int stateId, int askType, CallBack<ErlArray> callBack)
    {
        ErlKVMessage _msg = new ErlKVMessage("/game/town_port/get_state_events");
        _msg.addValue("state", new ErlInt(stateId));
        _msg.addValue("type", new ErlInt(askType));
        // The callback gets the reply as an ErlArray, or null when the reply is not an array.
        Request(_msg, (object arr) => callBack(arr as ErlArray));
    }

    /// <summary>
    /// 城镇事件红点：[本州是否有, 都城是否有]
    /// </summary>
    public void GetEventRed(int stateId, CallBack<bool, bool> callBack)
    {
        ErlKVMessage _msg = new ErlKVMessage("/game/town_port/get_event_red");
        _msg.addValue("state", new ErlInt(stateId));
        Request(_msg, (object obj) =>
        {
            ErlArray arr = obj as ErlArray;
            // Each flag is true only when its element parses to 1.
            callBack(GameUtils.Str2Int(arr.Value[0].getValueString()) == 1, GameUtils.Str2Int(arr.Value[1].getValueString()) == 1);
        });
    }

    void Request(ErlKVMessage _msg, CallBack<object> callBack)
    {
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // Failed states return silently, so callbacks run only on success.
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (callBack != null)
                callBack(msg.getValue("msg"));
        }, NetDef.SendType.block);
    }

    #endregion

    #region push

    /// <summary>
    /// 城镇占领变化 [sid, country, armyGroupUid, armyGroupName, exp, {state, start, end}]
    /// </summary>
    public void MapCityChangeListen()
    {
        GlobalNet.addEvent("town_change", (ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg, "town_change");
            ErlArray arr = msg.getValue("msg") as ErlArray;
            // Fields are passed in push order: sid, country, army group uid, its name, exp, and
            // the raw state tuple.
            MapTownModel.Inst.OnCityChange(GameUtils.Str2Long(arr.Value[0].getValueString()), (PlayerCountry)GameUtils.Str2Int(arr.Value[1].getValueString()),
                GameUtils.Str2Long(arr.Value[2].getValueString()), arr.Value[3].getValueString(), GameUtils.Str2Int(arr.Value[4].getValueString()), arr.Value[5] as ErlArray);
        });
    }

    /// <summary>
    /// 城镇状态变化 [sid, {state, start, end}]
    /// </summary>
    public void MapCityStateChangeListen()
    {
        GlobalNet.addEvent("town_state", (ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg, "town_state");
            ErlArray arr = msg.getValue("msg") as ErlArray;
            MapTileTownData town = GetTownTile(arr);
            // A push is dropped when the sid has no config or no town tile is returned for its
            // position.
            if (town == null)
                return;
            ErlArray stateInfo = arr.Value[1] as ErlArray;
            // The state tuple is read as state, start time and end time, and the tile is stored
            // back after all three are set.
            town.State = (MapCityState)GameUtils.Str2Int(stateInfo.Value[0].getValueString());
            town.stateTimeStart = GameUtils.Str2Int(stateInfo.Value[1].getValueString());
            town.stateTimeEnd = GameUtils.Str2Int(stateInfo.Value[2].getValueString());
            MapModel.Inst.UpdateTileDataMap(town);
        });
    }

    /// <summary>
    /// 城镇经验变化 [sid, exp]
    /// </summary>
    public void MapCityExpChangeListen()
    {
        GlobalNet.addEvent("town_exp", (ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg, "town_exp");
            ErlArray arr = msg.getValue("msg") as ErlArray;
            // The sid is parsed as a long and the exp as an int before both go to MapTownModel.
            MapTownModel.Inst.OnCityExpChange(GameUtils.Str2Long(arr.Value[0].getValueString()), GameUtils.Str2Int(arr.Value[1].getValueString()));
        });
    }

    /// <summary>
    /// 城墙耐久变化 [sid, hp]
    /// </summary>
    public void MapCityHpChangeListen()
    {
        GlobalNet.addEvent("town_hp", (ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg, "town_hp");
            ErlArray arr = msg.getValue("msg") as ErlArray;
            MapTileTownData town = GetTownTile(arr);
            if (town == null)
                return;
            // The new wall hp replaces the old value, then the tile is stored back in MapModel.
            town.nowWallHp = GameUtils.Str2Int(arr.Value[1].getValueString());
            MapModel.Inst.UpdateTileDataMap(town);
        });
    }

    static MapTileTownData GetTownTile(ErlArray arr)
    {
        MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(GameUtils.Str2Long(arr.Value[0].getValueString()));
        // An unknown sid gives null here, which the push handlers treat as nothing to update.
        if (config == null)
            return null;
        return MapModel.Inst.GetMapTileData(MapUtils.UVToInt(config.UVCoord[0], config.UVCoord[1]), false) as MapTileTownData;
    }

    #endregion
}
