/*
 * Client-side network wrappers and small singleton models for a game. Each GameNetBase subclass
 * builds an ErlKVMessage from a route and keyed values and sends it through Access. When a reply's
 * state is ok, the handler reads its "msg" value and passes it to an optional callback; replies
 * with any other state return before the callback is called. MonarchNet also registers push
 * listeners through GlobalNet.addEvent that write into MonarchModel and ImperialEdictModel and
 * dispatch UI refresh events. The rest of the file covers a lazily created named resource pool,
 * two components that rescale particle start sizes against a 1280x720 aspect ratio, and models for
 * first-join award state and the change-country window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.WindowAdmin;
using FrameWork;

/// <summary>
/// Request methods all follow one pattern: the callback gets the "msg" value cast with as, so it
/// receives null when that value is not an ErlArray. The Listen methods register server push
/// handlers and must be called before the matching pushes arrive.
/// </summary>
public class MonarchNet : GameNetBase {
    //GetInfo (_countryType)
    public void GetInfo(int _countryType, CallBack<ErlArray> callBack) {
        // The "country" key takes the caller's country type as an Erlang int.
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/get_monarch");
        km.addValue("country", new ErlInt(_countryType));
        Access(km, (c, _obj, _state) =>{
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/get_monarch");
            if(callBack != null) callBack(_result);;
        });
    }

    /// <summary>
    /// Sends the route with no keyed values, so the server decides which policies to return.
    /// </summary>
    public void GetPolicesInfo(CallBack<ErlArray> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/get_polices");
        Access(km, (c, _obj, _state) =>{
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/get_polices");
            if(callBack != null) callBack(_result);;
        });
    }

    /// <summary>
    /// Both the country and a type selector are sent, and the server's array goes to the callback
    /// unparsed.
    /// </summary>
    public void GetOfficialUnSelectMenberInfo(int _countryType, int _settype, CallBack<ErlArray> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/get_passed_over_members");
        km.addValue("country", new ErlInt(_countryType));
        km.addValue("type", new ErlInt(_settype));
        Access(km, (c, _obj, _state) =>{
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/get_passed_over_members");
            if(callBack != null) callBack(_result);
        });
    }

    /// <summary>
    /// The search text is sent as the "name" string, and matching is left to the server.
    /// </summary>
    public void SearchPlayerInfoWithOfficial(string _searchInfo, CallBack<ErlArray> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/search_set_official");
        km.addValue("name", new ErlString(_searchInfo));
        Access(km, (c, _obj, _state) => {
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/search_set_official");
            if(callBack != null) callBack(_result);
        });
    }

    /// <summary>
    /// Uses the same "name" key as the official search but posts to the police-setting search
    /// route.
    /// </summary>
    public void SearchSociaty(string _searchInfo, CallBack<ErlArray> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/search_set_police");
        km.addValue("name", new ErlString(_searchInfo));
        Access(km, (c, _obj, _state) => {
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/search_set_police");
            if(callBack != null) callBack(_result);
        });
    }

    //   Inthrone (_countryType,roleUid)
    public void Inthrone(int _countryType, string roleUid, CallBack<ErlArray> callBack) {
        // Sends the country and the uid of the role to crown. The model is updated later by the
        // "monarch_king" push, not by this reply.
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/acclaimed_king");
        km.addValue("country", new ErlInt(_countryType));
        km.addValue("ruid", new ErlString(roleUid));
        Access(km, (c, _obj, _state) => {
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/acclaimed_king");
            if(callBack != null) callBack(_result);
        });
    }

    /// <summary>
    /// Takes the role uid and an official id; the reply array is passed through without touching
    /// any model.
    /// </summary>
    public void SetOfficial(string roleUid, int _officialID, CallBack<ErlArray> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/set_official");
        km.addValue("ruid", new ErlString(roleUid));
        km.addValue("official", new ErlInt(_officialID));
        Access(km, (c, _obj, _state) => {
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/set_official");
            if(callBack != null) callBack(_result);
        });
    }

    /// <summary>
    /// The long id is cast to int before being wrapped as the "pid" value, and the text goes under
    /// "v".
    /// </summary>
    public void SetPolice(long _uid, string _info, CallBack<ErlArray> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/set_police");
        km.addValue("pid", new ErlInt((int)_uid));
        km.addValue("v", new ErlString(_info));
        Access(km, (c, _obj, _state) => {
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/set_police");
            if(callBack != null) callBack(_result);
        });
    }
    /// <summary>
    /// Uses the same "pid" and "v" keys as SetPolice, but posts to the cancel route.
    /// </summary>
    public void CanclePolice(long _uid, string _info, CallBack<ErlArray> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/monarch_port/cancel_police");
        km.addValue("pid", new ErlInt((int)_uid));
        km.addValue("v", new ErlString(_info));
        Access(km, (c, _obj, _state) => {
            if (_state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = _obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "/game/monarch_port/cancel_police");
            if(callBack != null) callBack(_result);
        });
    }

    /// <summary>
    /// Handles the "monarch_king" push, whose payload is [country, uid]. A country that matches the
    /// edict model's monarch config rebuilds the edict data and refreshes the monarch map. The
    /// player's own country gets a monarch update, and any other country gets only that update.
    /// Every branch that gets past the null check ends by dispatching the floating-info refresh and
    /// OnKingChange.
    /// </summary>
    public void MonarchKingChangeListen() {
        GlobalNet.addEvent("monarch_king", (msg) =>{
            GameUtils.PrintCmdInfo(msg, "monarch_king");
            ErlArray _info = (ErlArray)msg.getValue("msg");
            if (_info == null) {
                return;
            }
            // Both payload elements are read as strings; the country is parsed to int so it can be
            // compared with config and player values.
            int _country = GameUtils.Str2Int(_info.Value[0].getValueString());
            var _uid = _info.Value[1].getValueString();
            // Read before the branch so both office updates below use the lord chamber config id
            // as the office key.
            int _epilogueId = (int)MonarchModel.Instance.GetLordChamberConfig().id;
            // This branch is checked first, so a country that matches both the config and the
            // player takes only this path.
            if (_country == ImperialEdictModel.Inst.MonarchConfig.country) {
                // Clearing the init tag before calling InitImperialEdictDataDic makes the edict
                // data get rebuilt for the new king.
                ImperialEdictModel.Inst.SetInitTag(false);
                ImperialEdictModel.Inst.InitImperialEdictDataDic();
                MonarchModel.Instance.OnReceiveKingUpdate();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMonarchMapView);
                // For a different player, the office entry is filled with the new king's uid,
                // blank sociaty uid and name, and icon 0. When the local player is crowned, no
                // office data is written here.
                if (_uid != PlayerModel.Inst.Uid)
                {
                    MonarchModel.Instance.UpdateOfficeData(_epilogueId, _uid, "", "", 0);
                }
            }
            else if (_country == (int)PlayerModel.Inst.Country) {
                // Outside the config's country, the player's own country still gets the same
                // office write below.
                MonarchModel.Instance.OnReceiveMonarchUpdate((PlayerCountry)_country);
                if (_uid != PlayerModel.Inst.Uid)
                { 
                    MonarchModel.Instance.UpdateOfficeData(_epilogueId, _uid, "", "", 0);
                }
            }
            else {
                MonarchModel.Instance.OnReceiveMonarchUpdate((PlayerCountry)_country);
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapFloatingInfo,TileDataType.none);
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnKingChange);
        },false);
    }

    /// <summary>
    /// Handles "monarch_role_official", a push about the local player's own office. The payload is
    /// a single value parsed to an office id.
    /// </summary>
    public void OfficialChangeListen() {
        GlobalNet.addEvent("monarch_role_official", (msg) =>{
            GameUtils.PrintCmdInfo(msg, "monarch_role_official");
            ErlType _officialInfo = (ErlType)msg.getValue("msg");
            int epilogueId = GameUtils.Str2Int(_officialInfo.getValueString());
            // A nonzero id records that office for the local player, using the player's uid and
            // icon and the uid and name of the player's current sociaty. An id of 0 means the
            // office was taken away.
            if (epilogueId != 0) {
                MonarchModel.Instance.UpdateOfficeData(
                    epilogueId,
                    PlayerModel.Inst.Uid,SociatySystemModel.Inst.MySociatyData.Uid,SociatySystemModel.Inst.MySociatyData.Name,PlayerModel.Inst.IconId);
            }
            else {
                MonarchModel.Instance.OnReceiveOfficeBeCancel();
            }
        },false);
    }
    /// <summary>
    /// The payload is [type, id, country]. The policy goes to the local nation store when the
    /// country equals the player's, and to the other-nation store keyed by country otherwise.
    /// </summary>
    public void CountryPoliceChangeListen() {
        GlobalNet.addEvent("monarch_country_police", (msg) => {
            GameUtils.PrintCmdInfo(msg, "monarch_country_police");
            ErlArray _change = (ErlArray)msg.getValue("msg");
            if (_change == null) {
                return;
            }
            int _type = GameUtils.Str2Int(_change.Value[0].getValueString());
            int _id = GameUtils.Str2Int(_change.Value[1].getValueString());
            PlayerCountry _country = (PlayerCountry)GameUtils.Str2Int(_change.Value[2].getValueString());
            if (_country == PlayerModel.Inst.Country) {
                MonarchModel.Instance.UpdateNationPolicy(_type, _id);
            }
            else {
                MonarchModel.Instance.UpdateOtherNationPolicy(_type, _id, _country);
            }
        }, false);
    }

    /// <summary>
    /// The payload is [uid, type, id] for a corps-level edict. After storing it, the init tag is
    /// cleared and the map view and floating info are refreshed.
    /// </summary>
    public void CorpsPoliceChangeListen() {
        GlobalNet.addEvent("monarch_corps_police", (msg) => {
            GameUtils.PrintCmdInfo(msg, "monarch_corps_police");
            ErlArray _change = (ErlArray)msg.getValue("msg");
            if (_change == null) {
                return;
            }
            string _uid = _change.Value[0].getValueString();
            int _type = GameUtils.Str2Int(_change.Value[1].getValueString());
            int _id = GameUtils.Str2Int(_change.Value[2].getValueString());
            MonarchModel.Instance.UpdatImperialEdict(_uid, _type, _id);
            // Clearing the tag makes the edict model rebuild its data the next time it
            // initializes, so the new edict is included.
            ImperialEdictModel.Inst.SetInitTag(false);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMonarchMapView);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapFloatingInfo,TileDataType.none);
        }, false);
    }
}
/// <summary>
/// In every handler here, a "msg" value that is an ErlString is taken as a failed reply: the
/// handler returns without playing sounds, showing awards or calling back.
/// </summary>
public class MountForgeNet : GameNetBase {
    #region GetInfo (BuildID)
    /// <summary>
    /// All three values are sent as strings, including the count. On success the callback takes no
    /// data.
    /// </summary>
    public void MountForgeEquipCmd(string BuildID, string sid, string num, CallBack callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/mount_port/forging");
        km.addValue("building_sid", new ErlString(BuildID));
        km.addValue("sid", new ErlString(sid));
        km.addValue("num", new ErlString(num));
        Access(km, (c, obj, state) => {
            if (state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (msg.getValue("msg") is ErlString) {
                return;
            }
            ErlArray message = msg.getValue("msg") as ErlArray;
            if (callBack != null) {
                callBack();
            }
        });
    }
    #endregion

    #region ExchangeEquipment
    /// <summary>
    /// On success the callback gets the reply array as an object; an ErlString reply is dropped.
    /// </summary>
    public void ExchangeEquipment(string sid, CallBack<object> callback) {
        ErlKVMessage km = new ErlKVMessage("/game/mount_port/exchange");
        km.addValue("sid", new ErlString(sid));
        Access(km, (c, obj, state) => {
            if (state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (msg.getValue("msg") is ErlString) {
                return;
            }

            ErlArray arrValue = msg.getValue("msg") as ErlArray;

            if (callback != null)
                callback(arrValue);
        });
    }
    #endregion

    #region equip_over (BuildID)
    /// <summary>
    /// On success this plays sound config 21, parses awards from the first reply element, and shows
    /// the award window when any are found. When type is "1", it also deducts the second element as
    /// Res_Rmb coins. For example, a reply of [[awards], "50"] with type "1" deducts 50, while "0"
    /// deducts nothing.
    /// </summary>
    public void MountForgeEnd(string BuildID, string sid, string type, CallBack<object> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/mount_port/forging_over");
        km.addValue("building_sid", new ErlString(BuildID));
        km.addValue("sid", new ErlString(sid));
        km.addValue("type", new ErlString(type));
        Access(km, (c, obj, state) => {
            if (state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (msg.getValue("msg") is ErlString) {
                return;
            }

            ErlArray arrValue = msg.getValue("msg") as ErlArray;

            // The sound plays before any parsing, so it is heard even when no awards are found.
            GameAudioManager.Inst.PlaySoundWithConfigID(21);

            // The award list is nested inside the first element here; MountForgeCancel instead
            // parses the whole reply array.
            ErlArray array = arrValue.Value[0] as ErlArray;
            List<AwardData> awardList = PlayerModel.Inst.ParseAward(array,2);
            if (awardList != null && awardList.Count > 0) {
                GetAwardManager.Instance.ShowGetAwardWindow(awardList, null);
            }
            // The coin amount is read only for type "1"; other types never read a second element.
            if (type == "1") {
                int useCoin = GameUtils.Str2Int(arrValue.Value[1].getValueString());
                if (useCoin > 0) {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb,useCoin);
                }
            } 

            if (callBack != null)
                callBack(arrValue);
        });
    }
    #endregion

    #region equip_cancel()
    /// <summary>
    /// Cancelling also plays sound config 21 and may show awards, parsed from the whole reply array
    /// with the same mode 2 as MountForgeEnd.
    /// </summary>
    public void MountForgeCancel(string BuildID, string sid, CallBack<object> callBack) {
        ErlKVMessage km = new ErlKVMessage("/game/mount_port/cancel_forging");
        km.addValue("building_sid", new ErlString(BuildID));
        km.addValue("sid", new ErlString(sid));
        Access(km, (c, obj, state) => {
            if (state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (msg.getValue("msg") is ErlString) {
                return;
            }

            ErlArray arrValue = msg.getValue("msg") as ErlArray;

            GameAudioManager.Inst.PlaySoundWithConfigID(21);

            ErlArray array = arrValue;
            List<AwardData> awardList = PlayerModel.Inst.ParseAward(array,2);
            if (awardList != null && awardList.Count > 0) {
                GetAwardManager.Instance.ShowGetAwardWindow(awardList, null);
            }

            if (callBack != null)
                callBack(arrValue);
        });
    }
    #endregion
}
/// <summary>
/// Both requests send a season number taken from CrossBattleModel. It is one below the current
/// order when that order is above 1, and the order itself otherwise.
/// </summary>
public class MyseriousShopNet : GameNetBase
{


    public void SendGetMysteriousShopInfo(CallBack<ErlArray> back)
    {
        ErlKVMessage ekm = new ErlKVMessage("/game/cross_battle_port/get_battle_rank_shop_info");
        // For example, a current order of 3 sends season 2, an order of 1 sends 1, and an order of
        // 0 sends 0.
        int k;
        if (CrossBattleModel.Inst.CurSeasonOrder > 1)
        {
          k= CrossBattleModel.Inst.CurSeasonOrder - 1;
        }
        else
        {
           k = CrossBattleModel.Inst.CurSeasonOrder;
        }

        ekm.addValue("season", new ErlInt(k));
        Access(ekm, (c, obj, state) =>
        {

            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "SendGetMysteriousShopInfo", Color.red);
            if (back != null)
            {
                back(_result);
            }


        });
    }


//    /game/cross_battle_port/execute
    // season, choose, id

    public void SendExchangeItem(int choose, int id, CallBack<ErlArray> back)
    {
        // The season is worked out as in SendGetMysteriousShopInfo, so the info request and the
        // exchange use the same season. "choose" and "id" are sent unchanged.
        ErlKVMessage ekm = new ErlKVMessage("/game/cross_battle_port/execute");
        int k;

        if (CrossBattleModel.Inst.CurSeasonOrder > 1)
        {
            k = CrossBattleModel.Inst.CurSeasonOrder - 1;
        }
        else
        {
            k = CrossBattleModel.Inst.CurSeasonOrder;
        }
        ekm.addValue("season", new ErlInt(k));
        ekm.addValue("choose", new ErlInt(choose));
        ekm.addValue("id", new ErlInt(id));

        Access(ekm, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray _result = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "SendExchangeItem", Color.red);
            if (back != null)
            {
                back(_result);
            }


        });
    }
}

/// <summary>
/// The callback is stored in a field, not captured in a lambda. Each call overwrites it, and the
/// reply handler invokes whichever callback was stored last.
/// </summary>
public class ShareNet : GameNetBase {
    public void SetShareInfo(CallBack<List<AwardData>> back) {
        ErlKVMessage ekm = new ErlKVMessage("/game/share_port/share");
        m_callBack = back;
        Access(ekm, OnReceiveShareInfo);
    }

    /// <summary>
    /// A reply whose state is ok is converted to a list of AwardData by ParseAward with mode 2
    /// before the stored callback gets it.
    /// </summary>
    private void OnReceiveShareInfo(Connect c, object obj, NetDef.ReceiveFunState state) {
        if (state != NetDef.ReceiveFunState.ok) {
            return;
        }
        ErlKVMessage msg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(msg);
        if (msg == null) {
            return;
        }
        ErlArray _result = msg.getValue("msg") as ErlArray;
        if (m_callBack!=null)
        {
            m_callBack(PlayerModel.Inst.ParseAward(_result,2));
        }
    }

    private CallBack<List<AwardData>> m_callBack;
}


/// <summary>
/// Unlike the other classes, these handlers print the reply before checking its state, so failed
/// replies are logged as well.
/// </summary>
public class ResSkinNet : GameNetBase {
    #region Get 获得所有皮肤信息
    /// <summary>
    /// The skin type selects which skins to fetch, and the raw array goes to the callback.
    /// </summary>
    public void GetInfo(int _type, CallBack<ErlArray> callback) {
        ErlKVMessage km = new ErlKVMessage("/game/skin_port/get");
        km.addValue("type", new ErlInt(_type));
        Access(km, (c, obj, state) => {
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (state != NetDef.ReceiveFunState.ok) {
                return;
            }
            ErlArray _result = msg.getValue("msg") as ErlArray;
            if (callback != null) {
                callback(_result);
            }
        });
    }
    #endregion

    #region 解锁皮肤 UnlockSkin
    /// <summary>
    /// The sid is cast to int before sending, and on success the callback takes no data.
    /// </summary>
    public void UnlockSkin(int _type, long _sid, CallBack callback) {
        ErlKVMessage km = new ErlKVMessage("/game/skin_port/deblocking");
        km.addValue("type", new ErlInt(_type));
        km.addValue("sid", new ErlInt((int)_sid));

        Access(km, (c, obj, state) => {
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (state != NetDef.ReceiveFunState.ok) {
                return;
            }
            if (callback != null) {
                callback();
            }
        });
    }
    #endregion

    #region 设置皮肤 SetSkin
    /// <summary>
    /// Uses the same keys as UnlockSkin but posts to the set route.
    /// </summary>
    public void SetSkin(int _type, long _sid, CallBack callback) {
        ErlKVMessage km = new ErlKVMessage("/game/skin_port/set");
        km.addValue("type", new ErlInt(_type));
        km.addValue("sid", new ErlInt((int)_sid));
        Access(km, (c, obj, state) => {
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (state != NetDef.ReceiveFunState.ok) {
                return;
            }
            if (callback != null) {
                callback();
            }
        });
    }
    #endregion
}
/// <summary>
/// A lazily created singleton whose members all work on one pool named by PoolName.
/// </summary>
public class GamePoolManager {
    static string PoolName = "GamePool";

    static GamePoolManager m_inst;
    static YoukiaUnity.Resource.PoolManager m_Pool;

    /// <summary>
    /// Holds each keeper put in the pool by Cache, at most once. CleanPool empties it together with
    /// the pool.
    /// </summary>
    static List<FResourceRefKeeper> m_KeeperList = new List<FResourceRefKeeper>();

    public static GamePoolManager Inst {
        get {
            if (m_inst == null) {
                m_inst = new GamePoolManager();
            }
            return m_inst;
        }
    }

    /// <summary>
    /// On first access, the pool manager is fetched from the ResourcesManager registered on Main
    /// and the named pool is created, so Main must be set up first.
    /// </summary>
    public static YoukiaUnity.Resource.PoolManager Pool {
        get {
            if (m_Pool == null) {
                m_Pool = Main.Inst.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg;
                m_Pool.CreatePool(PoolName);
            }
            return m_Pool;
        }
    }

    /// <summary>
    /// A null list is ignored, and each path is cached in order through the single-path overload.
    /// </summary>
    public void Cache(List<string> pathList) {
        if (pathList == null) {
            return;
        }
        int count = pathList.Count;
        for (int i = 0; i < count; i++) {
            Cache(pathList[i]);
        }
    }

    /// <summary>
    /// Empty or null paths are skipped. The object is loaded through the pool and put straight back
    /// with the extra flag set to true, which preloads it.
    /// </summary>
    public void Cache(string path) {
        if (String.IsNullOrEmpty(path)) {
            return;
        }
        LoadFromPool(path,(obj)=>{
            // The loaded object is cast to FResourceRefKeeper, and the keeper component on its
            // GameObject is the one pooled and recorded.
            GameObject go = (obj as FResourceRefKeeper).gameObject;
            FResourceRefKeeper keeper = go.GetComponent<FResourceRefKeeper>();
            Pool.PutInPool(keeper, PoolName, true);
            
            if (!m_KeeperList.Contains(keeper)) {
                m_KeeperList.Add(keeper);
            }
        });
    }

    public void LoadFromPool(string path, CallBack<object> callBack) {
        Pool.LoadObjectFromPool(path, callBack, PoolName);
    }

    public void PutInPool(FResourceRefKeeper keeper) {
        Pool.PutInPool(keeper, PoolName);
    }

    public void RemoveFromPool(FResourceRefKeeper keeper) {
        Pool.RemoveFromPool(keeper, PoolName);
    }

    /// <summary>
    /// The pool is cleaned first and then the local keeper list is cleared.
    /// </summary>
    public void CleanPool() {
        Pool.CleanPool(PoolName);
        m_KeeperList.Clear();
    }
}



/// <summary>
/// Awake records the original start size of every child particle system, inactive ones included.
/// Start then multiplies each size by the screen aspect divided by the 1280x720 aspect.
/// </summary>
public class UIParticleScale : MonoBehaviour {
    private List<ParticleSystem> particleDatas ;
    private List<float> sizeDatas;

    private void Awake() {
        particleDatas = new List<ParticleSystem>();
        sizeDatas = new List<float>();
        var particalSystems = transform.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var ps in particalSystems) {
            particleDatas.Add(ps);
            // The recorded sizes are the base for scaling, so the ratio is applied to originals
            // rather than to values already scaled.
            sizeDatas.Add(ps.startSize);
        }
    }

    private void Start() {
        var designWidth = 1280f;
        var designHeight = 720f;

        var rateInitial = designWidth / designHeight;
        var rateCurrent = (float) Screen.width / (float) Screen.height;

        for (int index = 0; index < particleDatas.Count; index++) {
            // A 1920x1080 screen gives a ratio of 1 and leaves sizes unchanged. A 2340x1080 screen
            // gives about 2.167/1.778, roughly 1.22, so a size of 1 becomes about 1.22.
            particleDatas[index].startSize = sizeDatas[index] * rateCurrent / rateInitial;
        }
    }
}




/// <summary>
/// Unlike UIParticleScale, this does no scaling by itself. Callers choose between aspect-based
/// scaling and an explicit factor, and both always multiply the start sizes captured in Awake.
/// </summary>
public class UIParticleScale_Map : MonoBehaviour
{


    private List<ParticleSystem> particleDatas;
    private List<float> sizeDatas;
    const float designWidth = 1280f;
    const float designHeight = 720f;

    void Awake()
    {
        particleDatas = new List<ParticleSystem>();
        sizeDatas = new List<float>();
        particleDatas = new List<ParticleSystem>(gameObject.GetComponentsInChildren<ParticleSystem>(true));
        for (int i = 0; i < particleDatas.Count; i++)
        {
            sizeDatas.Add(particleDatas[i].startSize);
        }
    }
    
    /// <summary>
    /// Applies the same aspect ratio as UIParticleScale, but only when called.
    /// </summary>
    public void SetDefScale()
    {
        var rateInitial = designWidth / designHeight;
        var rateCurrent = (float)Screen.width / (float)Screen.height;
        for (int index = 0; index < particleDatas.Count; index++)
        {
            particleDatas[index].startSize = sizeDatas[index] * (rateCurrent / rateInitial);
        }
    }

    /// <summary>
    /// Calls do not compound: SetScale(2) and then SetScale(0.5) leaves each size at half its
    /// original, not at its original.
    /// </summary>
    public void SetScale(float _value)
    {
        for (int index = 0; index < particleDatas.Count; index++)
        {
            particleDatas[index].startSize = sizeDatas[index] * _value;
        }
    }
}
/// <summary>
/// Singleton holding the claim state of the first-join sociaty award. It drives the
/// FirstJoinSociaty red point.
/// </summary>
public class JoinSociatyAwardModel :ModelBase
{
    static JoinSociatyAwardModel instance;

    public TaskState state;//首次加入家族奖励领取状态

    public TaskState State
    {
        get {
            return state;
        }
    }

    public static JoinSociatyAwardModel Inst
    {
        get
        {
            if (instance == null)
                instance = new JoinSociatyAwardModel();
            return instance;
        }
    }

    /// <summary>
    /// Sets the state without dispatching events, for initial loading.
    /// </summary>
    public void InitState(TaskState _state)
    {
        state = _state;
    }

    /// <summary>
    /// Ignores any state that ranks below the current one in the enum order, so the state can only
    /// stay the same or move forward. An equal state still dispatches both events.
    /// </summary>
    public void UpdateState(TaskState _state)
    {
        if (state > _state)
            return;
        state = _state;
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.FirstJoinSociaty);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.JoinSociatyAwardStateChange);
    }

    /// <summary>
    /// The red point shows only while the task is finished but its award is not yet claimed.
    /// </summary>
    public bool IsShowRedPoint()
    {
        return state == TaskState.FinishButNotAward;
    }

    /// <summary>
    /// Clearing the static instance makes the next Inst access build a fresh model with default
    /// state.
    /// </summary>
    public override void Dispose()
    {
        instance = null;
    }
}
/// <summary>
/// Singleton holding the change-country window and remaining free changes, filled from a server
/// array and checked before a change request is sent.
/// </summary>
public class ChangeCountryModel : ModelBase {
    //开放转国的时间
    private long m_nChangeCountryBeginTime;

    //剩余免费转国次数
    private long m_nRemainTimes;

    //转国结束时间
    private long m_nChangeCountryLastTime;

    private static ChangeCountryModel m_Instance;

    public static ChangeCountryModel Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new ChangeCountryModel();
            return m_Instance;
        }
    }
    /// <summary>
    /// Expects an array of [begin time, remaining times, duration, server combine time]; the
    /// combine time is passed to CommonModel rather than stored here.
    /// </summary>
    public void GetChangeCountryTime(ErlArray temp)
    {
        m_nChangeCountryBeginTime = GameUtils.Str2Long(temp.Value[0].getValueString());
        m_nRemainTimes = GameUtils.Str2Long(temp.Value[1].getValueString());
        m_nChangeCountryLastTime = GameUtils.Str2Long(temp.Value[2].getValueString());
        var combineTime = GameUtils.Str2Long(temp.Value[3].getValueString());
        CommonModel.Inst.SetServerCombineTime(combineTime);
    }

    /// <summary>
    /// When ChangeCountryNet calls back, the local count and player country are updated before the
    /// caller's callback runs.
    /// </summary>
    public void SendChangeCountryInfo(PlayerCountry country, CallBack back) {
        GameNetBase.getNet<ChangeCountryNet>().SendChangeCountry((int)country, new CallBack(() => {
            OnReceiveChangeCountry(country);
            if (back != null) back();
        }));
    }

    /// <summary>
    /// Decrements the local count and updates the player's country without waiting for a server
    /// refresh.
    /// </summary>
    public void OnReceiveChangeCountry(PlayerCountry country) {
		//转国成功后，剩余次数减1
		m_nRemainTimes--;
		PlayerModel.Inst.OnReceiveChangeCountry (country);
    }

    /// <summary>
    /// The checks run in order and the first failure shows its own tip. They cover: same country,
    /// no remaining times, window not yet open, window already closed, and the player being in a
    /// sociaty.
    /// </summary>
    public bool CheckChangeCountryEnable(PlayerCountry country)
    {
        if (PlayerModel.Inst.Country == country)
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("ChangeCountry_Tip_1"));
            return false;
        }
        if (m_nRemainTimes <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("ChangeCountry_Tip_2"));
            return false;
        }
        if (m_nChangeCountryBeginTime > YoukiaCore.TimeKit.GetNowUnixTime())
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("ChangeCountry_Tip_3"));
            return false;
        }
        if (GetChangeCountryEndTime() < YoukiaCore.TimeKit.GetNowUnixTime())
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("ChangeCountry_Tip_4"));
            return false;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("ChangeCountry_Tip_5"));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs the window and count checks without tips, so the entry can be hidden quietly. The
    /// same-country and sociaty checks are left out.
    /// </summary>
    public bool CheckChangeCountryEnableShow()
    {
        if (m_nRemainTimes <= 0)
        {
            return false;
        }
        if (m_nChangeCountryBeginTime > YoukiaCore.TimeKit.GetNowUnixTime())
        {
            return false;
        }
        if (GetChangeCountryEndTime() < YoukiaCore.TimeKit.GetNowUnixTime())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The stored last time is added to the begin time as a duration. For example, a begin of 1000
    /// and a duration of 600 give an end of 1600; the window is still open at exactly 1600 and
    /// closed at 1601.
    /// </summary>
    public long GetChangeCountryEndTime() {
        return m_nChangeCountryLastTime + m_nChangeCountryBeginTime;
    }
}
