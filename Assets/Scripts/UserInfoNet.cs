/*
 * Handles the player-data traffic between the client and the game server. Each request builds an
 * ErlKVMessage for a server path and passes it to the inherited Access call together with a
 * response handler; the handler unpacks the reply's "msg" value into model singletons or into a
 * caller's callback. Login loads state in three requests (GetUserInfo, GetUserExtraInfo,
 * GetUserAfterExtraInfo). Each reply is a list of [key, value] pairs that is indexed into a
 * dictionary and then walked in the fixed order of UserInfoKeyList, so a model can rely on one
 * parsed earlier. SendGetInfoAfterReconnect repeats the three requests through the Re* handlers,
 * each started from the previous one's callback, and the *Listen methods register handlers for
 * messages the server pushes unasked.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.UI;
using YoukiaUnity.Extensions;
using DarkConsole;
using ProtoBuf;
using UnityEngine.SceneManagement;
using YoukiaCore;
using System.Linq;
using System;

public class UserInfoNet : GameNetBase
{      
    /// <summary>
    /// Callback slots. A request stores the caller's callback here before calling Access, and its
    /// response handler reads it back. A second request of the same kind sent before the first
    /// reply arrives therefore replaces the first callback. Some slots are shared: mCallback2 by
    /// GetUserExtraInfo and ReGetUserExtraInfo, mCallback20 by both after-extra requests, and
    /// mCallBack9 by both SendGetOtherUserInfo overloads. Only mCallback1, mCallback2, mCallback20
    /// and m_CallBack_1 are set back to null after being invoked; every other slot keeps its last
    /// callback.
    /// </summary>
    private CallBack mCallback1;
    private CallBack mCallback2;
    private CallBack mCallback20;
    private CallBack<bool> mCallBack3;
    private CallBack<bool> mCallBack4;
    private CallBack<bool> mCallBack5;
    private CallBack<bool> mCallBack11;
    private CallBack mCallBack6;
    private CallBack mCallBack7;
    private CallBack mCallBack8;
    private CallBack<ErlArray> mCallBack9;
    private CallBack<int> mCallBack10;
    private CallBack<ErlArray> mCallBack12;
    private CallBack<ErlArray> mCallback13;
    /// <summary>
    /// Fixed order in which all the user-info parsers visit reply keys. A key the server sends that
    /// is not in this list is never dispatched. A listed key missing from a reply is skipped. A
    /// listed key that a parser's switch does not handle reaches that switch's default branch and
    /// is logged as a warning. Dispatch follows this order and not the server's, so "castle", which
    /// initialises the barracks, is handled before "garray", and "ld" is handled before "fete".
    /// </summary>
    private readonly List<string> UserInfoKeyList;
    /// <summary>
    /// Set to true once a resource-check request has been sent and set back to false when its reply
    /// arrives, so GetUserResInfoWithGM has at most one such request waiting at a time.
    /// </summary>
    private bool isSend;

    public UserInfoNet()
    {
        // Built once per instance and only read afterwards; the three login parsers and their
        // reconnect versions all share this one list.
        UserInfoKeyList = new List<string>
        {
            "role",
            "restore",
            "storage",
            "castle",
            "res",
            "garray",
            "official",
            "buff_active",
            "assault",
            "active_short",
            "push_gift_active",
            "times_set",
            "garrison",
            "chat_url",
            "push_url",
            "station",
            "cb1",
            "map_build",
            "cash",
            "new_guide",
            "create_time",
            "setting",
            "online_award",
            "card_sid_num",
            "red_point",
            "map_info",
            "corps",
            "achieve",
            "town_cbt_times",
            "town_achieve_giveup_num",
            "func_not_open",
            "card_fetter",
            "monarch",
            "skin",
            "duplicate",
            "duplicate_star",
            "ld",
            "fete",
            "chat",
            "time",
            "funds",
            "month_state",
            "town_er",
            "pve_info",
            "change_country",
            "cycle_num"
        };
    }

    /// <summary>
    /// Sends building_sid and type to the building upgrade path. The reply's "msg" value, cast to
    /// ErlArray (null if it is some other type), is passed to callBack as an object. The callback
    /// is captured by the lambda rather than stored in a field. The handler does not look at the
    /// receive state, so it runs for every reply it receives.
    /// </summary>
    public void OnTestAward(string id, int type, CallBack<object> callBack)
    {
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/building_port/up");
        rKVMsg.addValue("building_sid", new ErlString(id));
        rKVMsg.addValue("type", new ErlInt(type));
        Access(rKVMsg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage msg = obj as ErlKVMessage;
            msg.PrintCmdInfo();
            ErlArray returnArray = msg.getValue("msg") as ErlArray;
            if (callBack != null)
            {
                callBack(returnArray);
            }
        },NetDef.SendType.block);
    }
    /// <summary>
    /// 领取玩家等级奖励
    /// </summary>
    public void GetUserLVUpAward(CallBack<ErlArray> _CallBack)
    {
        // Requests the player-level reward. The reply "msg" is read as a two-element array:
        // element 1 holds the award list and element 0 the data handed to the caller.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_level_award");
        mCallback13 = _CallBack;
        Access(rKVMsg, OnGetUserLVUpAwardCallBack,
            NetDef.SendType.block);
    }
    /// <summary>
    /// Acts only on an ok state with an array "msg". In that case element 1 goes to
    /// PlayerModel.ParseAward first and element 0 is then passed to mCallback13. A failed or
    /// malformed reply returns without calling back, so the caller receives nothing for it.
    /// </summary>
    private void OnGetUserLVUpAwardCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
    {
        if (_ReceiveState != NetDef.ReceiveFunState.ok)
            return;

        ErlKVMessage msg = _ReturnMessage as ErlKVMessage;
        if (msg != null && msg.getValue("msg") is ErlArray)
        {
            msg.PrintCmdInfo("/game/role/get_level_award");
            ErlArray returnArray = msg.getValue("msg") as ErlArray;
            PlayerModel.Inst.ParseAward(returnArray.Value[1] as ErlArray);
            ErlArray arr = returnArray.Value[0] as ErlArray;
            mCallback13(arr);
        }
    }
    /// <summary>
    /// 设置推送开关
    /// </summary>
    public void SendRemotePushSetting(int _RemotePushValue)
    {
        // Writes one server-side setting: set_key is fixed at 1 and set_value carries the caller's
        // value.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/drama/setting");
        rKVMsg.addValue("set_key", new ErlInt(1));
        rKVMsg.addValue("set_value",new ErlInt(_RemotePushValue));
        Access(rKVMsg, OnSendRemotePushSettingCallBack,
               NetDef.SendType.block);
    }
    /// <summary>
    /// Empty handler: neither success nor failure of the setting request reaches the caller or any
    /// model.
    /// </summary>
    private void OnSendRemotePushSettingCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
    {
    }


    /// <summary>
    /// 推送自己此时的Data
    /// </summary>
    public void SendSelfData(int _Data)
    {
        // Sends a single integer under the key "data" to the drama set_data path.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/drama/set_data");
        rKVMsg.addValue("data", new ErlInt(_Data));
        Access(rKVMsg, OnSendSelfDataCallBack,
               NetDef.SendType.block);
    }
    /// <summary>
    /// Empty like the push-setting handler, so the reply to set_data is ignored.
    /// </summary>
    private void OnSendSelfDataCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
    {
    }

    /// <summary>
    /// 用于登录获取所有角色数据
    /// </summary>
    public void GetUserInfo(CallBack callback){
        // First login request. The callback waits in mCallback1. The message goes out with
        // SendType.nonblock, unlike the block mode used by the two later login requests and most
        // other requests in this class.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_user");
        mCallback1 = callback;
        Access(rKVMsg, OnGetUserInfoCallBack, NetDef.SendType.nonblock);
    }

    /// <summary>
    /// 解析获取的用户信息
    /// 对为空的数据使用默认配置
    /// 固定格式[Role,storage[Equipment,Goods,Card][bag,wearbag],castle[],garray[],official[],buff[],assault[],news[],cross_battle[]]
    /// </summary>
    private void OnGetUserInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // A non-ok reply returns before any model is touched. mCallback1 is then neither invoked
        // nor cleared, so the caller's continuation does not run.
        if (state != NetDef.ReceiveFunState.ok)
            return;

        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo("/game/role/get_user");

        // MapModel is initialised before the message checks below, so it runs for every ok reply,
        // including one that then fails those checks and returns.
        MapModel.Inst.Init();

        if (msg == null)
        {
            Log.Error("NullForUserInfoMessage");
            return;
        }
        ErlArray arr = msg.getValue("msg") as ErlArray;
        if (arr == null)
        {
            Log.Error("NullForUserInfoMsg:IsNotErlArray");
            return;
        }
        string str = "";
        ErlArray temp=null;
        // Indexes the reply by key. Each element of the "msg" array must itself be an ErlArray of
        // [key, value]. The value is kept as an ErlType because some keys carry a plain value
        // instead of an array. Dictionary.Add throws on a repeated key, so a reply that contains
        // the same key twice stops the parse at that point.
        Dictionary<string, ErlType> dic = new Dictionary<string, ErlType>();//装签名字
        for (int i = 0; i < arr.Value.Length;i++ )
        {
            temp = (ErlArray)arr.Value[i];
            str = temp.Value[0].getValueString();
            dic.Add(str, temp.Value[1]);
        }      
        // Walks the keys in UserInfoKeyList order, not the order the server sent them. temp is the
        // value cast to ErlArray, which is null for keys whose value is not an array; those cases
        // read dic[str] directly instead.
        for (int j=0;j<UserInfoKeyList.Count;j++)
        {
            str = UserInfoKeyList[j];
            if (dic.ContainsKey(str))
            {
                temp = dic[str] as ErlArray;
                switch (str)
                {
                    case "role":
                        // InitUserInfo receives true here and in the reconnect parser alike.
                        PlayerModel.Inst.InitUserInfo(temp, true);
                        break;
                    // needEvent is false here, so the restored pvp, pve and flourish points are
                    // stored without any OnResUpdate event being dispatched.
                    case "restore":
                        //获取PVE PVP 繁荣度的具体时间减少信息
                        HanlderPvpSomeInfo(temp, false);
                        break;
                    case "storage":
                        {
                            // The storage value is a positional array of six bags in the order
                            // equipment, goods, card, treasure, mount, mount_equipment. index is
                            // advanced after each read, so adding a bag type in the middle shifts
                            // every later read by one.
                            int index = 0;
                            ErlArray subArr = null;
                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.equipment, subArr);//装备不主动推送，由其他的数据推送接管，这里是第一次获取

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.goods, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.card, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_equipment, subArr);
                            break;
                        }
                    
                    case "castle":
                        // temp is positional: [0] buildings and city data, [1] queue data, [2]
                        // technology entries, [3] barracks and armoury figures, [4] resource
                        // buildings, [5] territory, [6] formations. castleArr is reused for each
                        // part in turn. Inside [0], element 0 is the building list, 1 the map
                        // position string, 3 the protection state, 4 the alliance sid and 5 the
                        // exploit array.
                        ErlArray castleArr = temp.Value[0] as ErlArray;//帝国建筑数据
                        BuildingManager.Inst.ReadBuldingInfo(castleArr.Value[0] as ErlArray);
                        // IsNoOffline works as a one-shot switch. While it is true, the server's
                        // city position is ignored and the position already held in MapModel is
                        // kept. It is then reset to false, so the next parse takes the server
                        // position again.
                        if (!MapModel.Inst.IsNoOffline)//是否离线
                        {
                            MapModel.Inst.myCityMapPos = MapUtils.StrToUV(castleArr.Value[1].getValueString());
                        }
                        MapModel.Inst.IsNoOffline = false;
                        // The backup value is always recomputed from myCityMapPos, whichever
                        // source set it, after its x and y have been truncated to integers.
                        MapModel.Inst.DummyMap_Backup = MapUtils.UVToInt((int)MapModel.Inst.myCityMapPos.x, (int)MapModel.Inst.myCityMapPos.y);
                        ErlArray protectArr = castleArr.Value[3] as ErlArray;//获取保护状态
                        PlayerModel.Inst.InitProtectState(protectArr);
                        // When the exploit array is present and longer than two elements, its
                        // values 0 to 3 are stored with the alliance sid. A sid of "0" is stored
                        // as null.
                        string _Guild_Sid = castleArr.Value[4].getValueString();         // 同盟SID
                        ErlArray _Guild_Exploit = castleArr.Value[5] as ErlArray;     //同盟功勋信息: 总功勋、领取奖励的功勋、可兑换机会、已兑换的数量
                        if(_Guild_Exploit!=null && _Guild_Exploit.Value.Length>2)
                        {
                            string _Data1 = _Guild_Exploit.Value[0].getValueString();
                            string _Data2 = _Guild_Exploit.Value[1].getValueString();
                            string _Data3 = _Guild_Exploit.Value[2].getValueString();
                            string _Data4 = _Guild_Exploit.Value[3].getValueString();
                            if (_Guild_Sid == "0")
                                _Guild_Sid = null;
                            PlayerPrefsManager.Instance.SetCityExlieInfo(_Guild_Sid, _Data1, _Data2, _Data3, _Data4);
                        }
                     

                            castleArr = temp.Value[2] as ErlArray;
                        ErlArray arr_tecSharpProtect = null;
                        // WisdomModel is initialised with no data before the loop, so this has run
                        // even when no "wisdom" entry arrives; a "wisdom" entry then initialises
                        // it a second time with its data.
                        WisdomModel.Instance.Init();//开始学习其他科技
                        // Each technology entry is [code, data]. Empty entries are skipped and
                        // "wisdom" goes to WisdomModel. Any other code is parsed to a number and
                        // compared with four fixed sids that select TechnologyModel,
                        // StrategyModel, ArmamentModel or CityDefenceModel. A code matching none
                        // of them is ignored without a warning.
                        foreach(ErlArray temp2 in castleArr.Value)
                        {
                            arr_tecSharpProtect = temp2 as ErlArray;
                            if (arr_tecSharpProtect.Value.Length == 0) continue;
                            string code = arr_tecSharpProtect.Value[0].getValueString();
                            if (code=="wisdom")//变法
                            {
                                WisdomModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                            }
                            else
                            {
                                long sid = GameUtils.Str2Long(code);
                                if (32201 == (int)sid)
                                {
                                    TechnologyModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                                else if (32801 == (int)sid)
                                {
                                    StrategyModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                                else if (32301 == (int)sid)
                                {
                                    ArmamentModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                                else if (33001 == (int)sid)
                                {
                                    CityDefenceModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                            }
                        }

                        // The barracks and armoury models are initialised after every technology
                        // model has received its data and before the barracks figures from [3] are
                        // applied further down.
                        BarracksModel.Inst.Init();
                        InvalidesModel.Inst.Init();
                        

                        // Queue data from [1] is read into MSGQuequeManager first. Only then are
                        // the manager and the four technology queues initialised, so each
                        // InitQueue call runs after this reply's queue data has been stored.
                        castleArr = temp.Value[1] as ErlArray;
                        //常备军和征召军
                        MSGQuequeManager.Inst.ReadMSGQueueInfo(castleArr);//队伍中部队信息
                        MSGQuequeManager.Inst.Init();
                        TechnologyModel.Instance.InitQueue();
                        StrategyModel.Instance.InitQueue();
                        ArmamentModel.Instance.InitQueue();
                        CityDefenceModel.Instance.InitQueue();

                        castleArr = temp.Value[3] as ErlArray;
                        // temp.Value[3] is [soldiers, sacks, still, weapon groups, stations]. The
                        // barracks receives elements 0 and 2, the armoury element 1. Both building
                        // models are looked up in BuildingManager, which was filled from [0] at
                        // the start of this case, so this part has to stay after ReadBuldingInfo.
                        int soliderNum = GameUtils.Str2Int(castleArr.Value[0].getValueString());
                        BarracksData barracksModel = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack) as BarracksData;
                        int stillNum = GameUtils.Str2Int(castleArr.Value[2].getValueString());
                        barracksModel.InitData(soliderNum,stillNum);//兵营属性

                        int sacksNum = GameUtils.Str2Int(castleArr.Value[1].getValueString());
                        InvalidesData invalidesModel = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides) as InvalidesData;
                        invalidesModel.InitData(sacksNum);//军械所属性
                        
                        ErlArray arr_Weapon = castleArr.Value[3] as ErlArray;       //所有的兵工组数据
                        WeaponModel.Inst.InitServerData(arr_Weapon);

                        ErlArray arr_Station = castleArr.Value[4] as ErlArray;      //角色驻防数据
                        MapRoleStationModel.Instance.InitServerData(arr_Station);
                        // 先放在这里，原代码是新建地图流程就读的数据，但新角色在建筑管理器生成前就请求了数据而造成客户端闪退
                        castleArr = temp.Value[4] as ErlArray;
                        // Resource buildings are read here, after BuildingManager already holds
                        // the main buildings from [0].
                        BuildingManager.Inst.ReadResouceBuildingInfo(castleArr);

                        // 领地
                        castleArr = temp.Value[5] as ErlArray;
                        // Territory data from [5] goes to LordMansionModel.
                        LordMansionModel.Instance.Init(castleArr);
                        castleArr = temp.Value[6] as ErlArray;  //编队信息
                        break;
                    case "garray":
                        FormationManager.Instance.InitFormationData(temp);//初始化编队信息,要在BarrackModel初始化之后
                        break;
                    case "official":
                        PlayerModel.Inst.InitUserOfficial(temp);//初始化玩家官职
                        break;
                    case "buff_active":
                        BuffModel.Instance.InitData(temp);//初始化buff
                        break;
                    case "assault":
                        // The army list is converted by MapNet's static helper before MapModel
                        // receives it.
                        List<MapArmyData> armyArray = MapNet.HandleMapArmyListInfo(temp);
                        MapModel.Inst.UpdataMapArmyDataList(armyArray);                                       //队列数据
                        break;
                    // GetActivityShortInfoFromNet takes the continuation first and the data
                    // second. ReawrdTheTroopsTimer runs inside that continuation, not after this
                    // switch.
                    case "active_short":
                        //获得活动状态信息
                        ActivityModel.Inst.GetActivityShortInfoFromNet(() =>
                        {
                            ActivityModel.Inst.ReawrdTheTroopsTimer();
                        }, temp, false);
                        break;
                    case "push_gift_active":
                        LimitTimeGiftHelpModel.Instance.InitData(temp);//处理限时礼包数据
                        break;
                    case "times_set":
                        // The one-off values are dispatched by HanderSimpleData, which walks its
                        // own [key, value] list.
                        HanderSimpleData(temp);//一次性数据 开始关卡引导，还有显示数
                        break;
                    case "garrison":
                        FormationManager.Instance.InitGarrisonData(temp);//城防设置的编队信息
                        break;
                    case "cb1"://跨服活动城市战的数据
                        // Cross-server battle data is passed through unchanged.
                        CrossBattleModel.Inst.InitCrossBattleData(temp);
                        break;
                    case "station":
                        // Station point data here is separate from the station data in castle
                        // [3][4], which goes to InitServerData.
                        MapRoleStationModel.Instance.InitPointInfo(temp);
                        break;
                    case "map_build"://地图建筑的数据
                        // The map building data is handed to MapRoleBuildingModel as the whole
                        // array.
                        MapRoleBuildingModel.Inst.InitData(temp);
                        break;
                    case "chat_url":
                        // chat_url carries a plain value, not an array, so temp is null here and
                        // the string is read from dic.
                        string flashServerUrl = dic[str].getValueString();
                         ChatModel.Instance.InitChatAudioServer(flashServerUrl);
                        break;
                    case "push_url":
                        // The value is [account, url]. Both are forwarded together with the
                        // player's Uid, which is read at this point, after "role" has been handled
                        // earlier in the key order.
                        string account = temp.Value[0].getValueString();
                        string url = temp.Value[1].getValueString();
                        SDKHandler.inst.SendAndroidUdpPush(account, url, PlayerModel.Inst.Uid);
                        break;
                    case "func_not_open":
                        // GM data also arrives later, unasked, through the "func_not_open" push
                        // registered in GmKeyListen.
                        PlayerModel.Inst.InitGMType(temp);
                        break;
                    case "res":
                        // The map resource check data goes to MapResCheckModel.
                        MapResCheckModel.Inst.Init(temp);
                        break;

                    default:
                        // Reached only for keys in UserInfoKeyList that this switch does not
                        // handle, such as the extra-info keys when they appear in this reply.
                        Log.Warning("未定义的解析:" + str);
                        break;
                }
            }
        }
        //繁荣度计时啊
        PlayerModel.Inst.UpdateFlourishPoint();
        // After all keys have been applied, the flourish point is brought up to date. When it is
        // below the maximum for Res_Flourish, the defence wall effect timer is restarted; at or
        // above the maximum it is left alone.
        if (PlayerModel.Inst.FlourishPiont < PlayerModel.Inst.GetCoinMaxCount(ResType.Res_Flourish))
        {
            PlayerModel.Inst.ReStartDefenceWallEffectTimer();
        }
        // FunctionModel and AddAttrModel are initialised only after every key of this reply has
        // been applied.
        FunctionModel.Instance.Init();
        AddAttrModel.Instance.Init();
  
        // Schedules another UpdateFlourishPoint one second later. The delay is measured in
        // unscaled time, so Time.timeScale does not stretch or shrink it.
        TimerManager.AddTimer(1.0f, () =>
        {
            PlayerModel.Inst.UpdateFlourishPoint();
        }, isUseUnScaleTime: true);

        // The caller's continuation runs before OnPlayerInfoInitOver is dispatched. The slot is
        // cleared afterwards, so a later reply cannot call the same continuation again.
        if (mCallback1 != null)
        {
            mCallback1();
            
        }
        mCallback1 = null;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnPlayerInfoInitOver);
    }

    /// <summary>
    /// 用于登录获取所有角色数据2
    /// </summary>
    public void GetUserExtraInfo(CallBack callback)
    {
        // Second login request, sent in block mode. Its callback waits in mCallback2, the slot
        // ReGetUserExtraInfo also uses.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_extra_user");
        mCallback2 = callback;
        Access(rKVMsg, OnGetUserExtraInfoCallBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 解析获取的用户信息补充部分
    /// 对为空的数据使用默认配置
    /// 固定格式[Role,storage[Equipment,Goods,Card][bag,wearbag],castle[],garray[],official[],buff[],assault[],news[],cross_battle[]]
    /// </summary>
    private void OnGetUserExtraInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // Only a non-ok state skips everything here. A reply with an ok state but no array "msg"
        // still reaches the code after the if block: UpdateFightingSids runs and mCallback2 is
        // invoked.
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo("GetUserExtraInfo");
        if (msg != null && msg.getValue("msg") is ErlArray)//自己的用户信息缺省时为你默认信息
        {
            string str = "";
            ErlArray temp = null;
            // Builds the same key index as the first login request, with the same rule that a
            // repeated key makes Add throw.
            Dictionary<string, ErlType> dic = new Dictionary<string, ErlType>();//装签名字
            ErlArray arr = msg.getValue("msg") as ErlArray;
            for (int i = 0; i < arr.Value.Length; i++)
            {
                temp = (ErlArray)arr.Value[i];
                str = temp.Value[0].getValueString();
                dic.Add(str, temp.Value[1]);
            }

            for (int j = 0; j < UserInfoKeyList.Count; j++)
            {
                str = UserInfoKeyList[j];
                if (dic.ContainsKey(str))
                {
                    temp = dic[str] as ErlArray;
                    switch (str)
                    {
                        #region 临时信息
                        case "storage":
                            // The extra storage value holds nine positional bags: equipment parts,
                            // card parts, material, treasure material, treasure blueprint, mount
                            // parts, mount equipment blueprint, mount equipment material and
                            // treasure blueprint parts. Each read uses a fixed index, so the order
                            // has to match the server's.
                            ErlArray subArr = temp.Value[0] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.equipment_part, subArr);//装备碎片和重铸金属不主动推送，由其他的数据推送接管，这里是第一次获取

                            subArr = temp.Value[1] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.card_part, subArr);

                            subArr = temp.Value[2] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.material, subArr);

                            subArr = temp.Value[3] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure_material, subArr);

                            subArr = temp.Value[4] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure_blueprint, subArr);

                            subArr = temp.Value[5] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_part_and_mount_equipment_part, subArr);//坐骑碎片最后两个为坐骑和坐骑装备，这里是对坐骑碎片的解析

                            subArr = temp.Value[6] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_equipment_blueprint, subArr);

                            subArr = temp.Value[7] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_equipment_material, subArr);

                             subArr = temp.Value[8] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure_blueprint_part, subArr);
                            break;
                        #endregion

                        #region 充值信息
                        case "cash":
                            // The cash array is passed whole to RechargeModel.
                            RechargeModel.Instance.InitUserCashData(temp);
                            break;
                        #endregion

                        #region 用于新手引导的数据
                        case "new_guide":
                            // An empty guide array skips to the next key. A first element that
                            // does not parse as a long leaves guideStep unchanged.
                            if (temp.Value.Length == 0) continue;
                            long i_guild_step = 0;
                            if (long.TryParse(temp.Value[0].getValueString(), out i_guild_step))
                            {
                                PlayerModel.Inst.guideStep = i_guild_step;
                            }
                            break;
                        #endregion
                        #region 用户创建时间
                        case "create_time":
                            // create_time is a plain value, so it is read from dic and converted
                            // with Str2Int.
                            string createTime = dic[str].getValueString();
                            PlayerModel.Inst.createTime = GameUtils.Str2Int(createTime);
                            break;
                        #endregion
                        #region 推送开关 数据结构：[0,0,1,1]
                        case "setting":
                            // The setting array goes to LocalPushModel as received.
                            LocalPushModel.Inst.InitRemotePushSetting(temp);
                            break;
                        #endregion
                        #region 领取的挂机奖励
                        case "online_award":
                            // Element 0 is parsed as a long online time and element 1 as an int
                            // count before both go to InitGift.
                            long onLineTime = GameUtils.Str2Long(temp.Value[0].getValueString());
                            int awardCount = GameUtils.Str2Int(temp.Value[1].getValueString());
                            OnlineGiftModel.Inst.InitGift(onLineTime, awardCount);
                            break;
                        #endregion
                        #region 获得主公军团的一些基本信息
                        case "corps":
                            // A fresh SociatyData replaces the old one before the length check, so
                            // an empty array leaves the player with an empty record. Otherwise the
                            // array is [uid, name, quit time, cities, cities given up today, join
                            // reward state]. The remaining count is the configured daily limit
                            // minus the used count: a limit of 3 with 1 used gives 2. Element 5 is
                            // cast directly to TaskState.
                            SociatySystemModel.Inst.MySociatyData = new SociatyData();
                            if (temp.Value.Length == 0)
                            {
                                break;
                            }
                            SociatySystemModel.Inst.MySociatyData.Uid = temp.Value[0].getValueString();
                            SociatySystemModel.Inst.MySociatyData.Name = temp.Value[1].getValueString();
                            SociatySystemModel.Inst.MySociatyData.QuitTime = GameUtils.Str2Long(temp.Value[2].getValueString());
                            ErlArray tempcity = temp.Value[3] as ErlArray;
                            SociatySystemModel.Inst.MySociatyData.InitCityData(tempcity);
                            SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount = SociatySystemModel.Inst.MySociatyData.config.DayGiveUpCityCount - GameUtils.Str2Int(temp.Value[4].getValueString());
                            JoinSociatyAwardModel.Inst.InitState((TaskState)GameUtils.Str2Int(temp.Value[5].getValueString()));
                            break;
                        #endregion
                        #region 获得消灭的英雄数量
                        case "card_sid_num":
                            // The array value is read from dic and passed with false as the second
                            // argument.
                            PlayerModel.Inst.UpdateHeroCollectNum(dic[str] as ErlArray, false);
                            break;
                        #endregion
                        #region 红点
                        case "red_point":
                            // Seven positional values: mail count, battle report count, alliance
                            // red-dot flag, new-task flag, two notice times and the sids under
                            // attack. The two times are parsed with Str2Int and then widened to
                            // long.
                            int newSystemMailNum = GameUtils.Str2Int(temp.Value[0].getValueString());
                            int newBattleReportNum = GameUtils.Str2Int(temp.Value[1].getValueString());
                            bool hasRedPont = GameUtils.Str2Bool(temp.Value[2].getValueString());
                            bool hasNewTask = GameUtils.Str2Bool(temp.Value[3].getValueString());
                            long lastRecordTime = GameUtils.Str2Int(temp.Value[4].getValueString());
                            long noticeDayRecord = GameUtils.Str2Int(temp.Value[5].getValueString());
                            ErlArray arr_attackSids = temp.Value[6] as ErlArray;
                            //	[系统邮件数， 战报数量， 联盟官员是否有红点, 是否有新任务]
                            MailModel.Instance.NewSystemMailCount = newSystemMailNum;
                            MailModel.Instance.NewBattleReportCount = newBattleReportNum;
                            SociatySystemModel.Inst.m_bShowRedPoint = hasRedPont;
                            // TodaySigned is set to the negation of element 3, so a flag that
                            // parses as true leaves TodaySigned false.
                            SignInModel.Instance.TodaySigned = !hasNewTask;
                            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Private(lastRecordTime);
                            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public( noticeDayRecord );
                            // The attacked sids are stored here; UpdateFightingSids after the loop
                            // then refreshes the map from them.
                            MapBuildingModel.Inst.UpdateFightSids(arr_attackSids);
                            break;
                        #endregion
                        #region 获得地图城市的信息
                        case "map_info":
                            // The map town data is passed whole to MapTownModel.
                            MapTownModel.Inst.ParseServerData(temp);
                            break;
                        #endregion
                        #region 获取主线任务信息
                        case "achieve":
                            // The task data array goes to TaskSystemModel unchanged.
                            TaskSystemModel.Inst.ReadServerTaskData(temp);
                            break;
                        #endregion
                        #region 获取筹集信息
                        case "town_cbt_times":
                            //temp.Value[0].getValueString()为完成的次数，暂时不会用到
                            ErlArray raiseInfo = dic[str] as ErlArray;
                            PlayerModel.Inst.PraseTownDonateForServer(raiseInfo);//筹集信息获取会通知本地计算玩家身价和强国库金额，故把注释放这
                            break;
                        #endregion
                        #region 放弃任务数
                        case "town_achieve_giveup_num":
                            // The give-up count is a plain value read from dic and converted with
                            // Str2Int.
                            MapTownTaskModel.Inst.HasAandonTaskCount = GameUtils.Str2Int(dic[str].getValueString());
                            break;
                        #endregion
                        #region 已经获得的英雄羁绊
                        case "card_fetter":
                            // Each element is parsed as a long sid and appended to
                            // ActivedFetterSidList. The list is not cleared here, so entries
                            // already in it stay.
                            int i_heroFellterNum = temp.Value.Length;
                            for (int i = 0; i < i_heroFellterNum; i++)
                            {
                                FetterModel.Instance.ActivedFetterSidList.Add(GameUtils.Str2Long(temp.Value[i].getValueString()));
                            }
                            break;
                        #endregion
                        #region 获取皇令信息
                        case "monarch":
                            // The edict data is handed to ImperialEdictModel as the whole array.
                            ImperialEdictModel.Inst.PraseDataPart(temp);
                            break;
                        #endregion
                        #region 获取城池皮肤
                        case "skin":
                            // skin is a plain value read from dic and parsed as a long before it
                            // reaches ResSkinModel.
                            long skinID = GameUtils.Str2Long(dic[str].getValueString());
                            ResSkinModel.Inst.ParseMineCitySkin(skinID);
                            break;
                        #endregion
                        // 获取换国次数
                        case "change_country":
                            // The change-country array goes to ChangeCountryModel unchanged.
                            ChangeCountryModel.Instance.GetChangeCountryTime( temp );
                            break;
                        //获取可移动次数
                        case "cycle_num":
                            // The move-count array is parsed by MapTownModel.
                            MapTownModel.Inst.ParseTownsCycleNum(temp);
                            break;

                        default:
                            // Uses the same warning text as the after-extra parsers, so the log
                            // line alone does not show which reply carried the key.
                            Log.Warning("未定义的解析2:" + str);
                            break;
                    }
                }
            }
        }   
        MapBuildingModel.Inst.UpdateFightingSids();     // 刷新一次地图上的攻击的敌军状态（因为地图那边先初始化了）    

        // The continuation runs after the map's fight state has been refreshed and is then
        // cleared.
        if (mCallback2 != null)
        {
            mCallback2();
        }
        mCallback2 = null;
    }

    /// <summary>
    /// 专门获取一些登录时候用不到，但是开发后期拓展功能可能会用到的数据。就在登陆后拉去
    /// </summary>
    public void GetUserAfterExtraInfo(CallBack callBack)
    {
        // Third login request, sent in block mode. Its callback waits in mCallback20, the slot
        // ReGetUserAfterExtraInfo also uses.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_data");
        mCallback20 = callBack;
        Access(rKVMsg, GetUserAfterExtraInfoCallBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 解析获取的用户信息补充部分
    /// 对为空的数据使用默认配置
    /// 固定格式[Role,storage[Equipment,Goods,Card][bag,wearbag],castle[],garray[],official[],buff[],assault[],news[],cross_battle[]]
    /// </summary>
    private void GetUserAfterExtraInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo("GetUserAfterExtraInfo");
        // Here the callback sits inside the array check. A reply with an ok state but no array
        // "msg" returns without invoking or clearing mCallback20, unlike GetUserExtraInfo's
        // handler.
        if (msg != null && msg.getValue("msg") is ErlArray)//自己的用户信息缺省时为你默认信息
        {
            string str = "";
            ErlArray temp = null;
            Dictionary<string, ErlType> dic = new Dictionary<string, ErlType>();//装签名字
            ErlArray arr = msg.getValue("msg") as ErlArray;
            for (int i = 0; i < arr.Value.Length; i++)
            {
                temp = (ErlArray)arr.Value[i];
                str = temp.Value[0].getValueString();
                dic.Add(str, temp.Value[1]);
            }

            for (int j = 0; j < UserInfoKeyList.Count; j++)
            {
                str = UserInfoKeyList[j];
                if (dic.ContainsKey(str))
                {
                    temp = dic[str] as ErlArray;
                    switch (str)
                    {
                        #region 请求关卡信息
                        case "duplicate":
                            // Stage data is stored before the pending-hero request starts, so
                            // RandomNum in its continuation runs after both.
                            LevelModel.Instance.GetInfoFromServer(temp);    //请求的关卡信息    
                            LevelModel.Instance.GetWillHeroInfo(() =>           // 请求的“待选英雄”数据
                            {
                                LevelModel.Instance.RandomNum();               // 确保初始化成功到后，再初始化PvE三选一的抽奖数据
                            } );                                    
                            break;
                        #endregion
                        #region 请求获得的关卡星星数
                        case "duplicate_star":
                            // The star award data for stages goes to LevelModel.
                            LevelModel.Instance.PraseStarAwardInfo(temp);
                            break;
                        #endregion
                        #region  请求酒馆招募信息
                        case "ld":
                            // The lottery data is stored here; "fete", which comes next in the key
                            // order, reads from it.
                            WineShopModel.Instance.OnReceiveLotteryInfo(temp);
                            break;
                        #endregion
                        #region  请求妃子招募信息
                        case "fete":
                            // The ten-draw count is read from the lottery data that "ld" has just
                            // supplied. With fewer than one ten-draw of the gold lottery, the
                            // ten-lottery guide window is flagged to show, and the worship data is
                            // then updated either way.
                            if (WineShopModel.Instance.GetLotteryTime_TenTimes(LotteryType.Hero_GoldLottery) < 1)
                            {
                                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.TENLOTTERYGUIDE, true);
                            }
                            WorshipModel.Instance.UpdateInfo(temp);
                            break;
                        #endregion
                        #region 获取聊天信息
                        case "chat":
                            // ChatModel is initialised before the chat history is fed in, each
                            // time this key arrives.
                            ChatModel.Instance.Init();
                            ChatModel.Instance.OnReceiveAllChatInfo(temp);
                            break;
                        #endregion
                        #region 同步服务器开始时间
                        case "time":
                            // Element 1 holds the server start time. It is parsed with int.Parse,
                            // which throws on a non-integer string, unlike the Str2Int used
                            // elsewhere. The day-change event, the season and the night state are
                            // set up after it, in that order.
                            CommonModel.Inst.ServerStartTime = int.Parse(temp.Value[1].getValueString());
                            CommonModel.Inst.InitAcrossDayEvent();
                            SeasonModel.Instance.Init();
                            DayAndNightModel.Inst.CalcIsNight();
                            break;
                        #endregion
                        #region 获取成长基金信息
                        case "funds":
                            {
                                // The fund list is cleared before parsing, so a repeated load
                                // replaces the entries instead of adding to them.
                                GrowUpFundsModel.Instance.GrowUpFundDataList.Clear();
                                GrowUpFundsModel.Instance.ParseData(temp);
                            }
                            break;
                            #endregion

                        #region 获取军团信息
                        case "corps":
                            {
                                // Runs only when the player has an alliance. That depends on
                                // MySociatyData, which the "corps" key of GetUserExtraInfo's reply
                                // sets, so that request has to finish first. The value is [info,
                                // members, buffs, alliance].
                                if (!SociatySystemModel.Inst.HasSociaty())
                                    break;

                                ErlArray arr_info = temp.Value[0] as ErlArray;
                                ErlArray arr_members = temp.Value[1] as ErlArray;
                                ErlArray arr_buffer = temp.Value[2] as ErlArray;
                                ErlArray arr_alliance = temp.Value[3] as ErlArray;

                                SociatySystemModel.Inst.MySociatyData.ParseBaseData(arr_info);
                                // The member list is cleared and refilled with one parsed
                                // SociatyMemberData per element.
                                SociatySystemModel.Inst.MySociatyData.MemberList.Clear();
                                //成员信息
                                for (int i = 0; i < arr_members.Value.Length; i++)
                                {
                                    SociatyMemberData memberData = new SociatyMemberData();
                                    memberData.ParseData(arr_members.Value[i] as ErlArray);
                                    SociatySystemModel.Inst.MySociatyData.MemberList.Add(memberData);
                                }

                                // Members are ordered by Position ascending, then by onLine
                                // descending, then by Level descending, then by Contribution
                                // descending. For example, two online members with equal Position
                                // and Level and contributions of 500 and 200 end up with 500
                                // first. The sorted copy replaces the list.
                                SociatySystemModel.Inst.MySociatyData.MemberList = SociatySystemModel.Inst.MySociatyData.MemberList
                                    .OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level)
                                        .ThenByDescending(v => v.Contribution).ToList();
                                //同盟属性
                                SociatySupportModel.Inst.InitServerData(arr_buffer);
                                //同盟数据
                                SociatyAllyModel.Instance.InitAllyData(arr_alliance);
                                // Invites are element 2 of the alliance array. An empty invite
                                // array leaves the switch before InitInviteList is called.
                                var arr_invites = arr_alliance.Value[2] as ErlArray;
                                if (arr_invites.Value.Length == 0)
                                    break;
                                SociatyAllyModel.Instance.InitInviteList(arr_invites);
                            }
                            break;
                        #endregion

                        #region 获取月卡信息
                        case "month_state":
                            {
                                // The month-card state is handed on with null as the second
                                // argument.
                                RechargeModel.Instance.OnReceiveGetMonthCardState(temp, null);
                            }
                            break;
                        case "town_er":
                            // The town event red-dot data goes to MapTownModel.
                            MapTownModel.Inst.GetInitServerEventRed(temp);
                            break;
                        case "pve_info":
                        // The reward list is cleared and refilled with each element parsed by
                        // Str2Int, so it always reflects only this reply.
                        ActivityModel.Inst.RewardTheTroopsList.Clear();
                        for (int i1 = 0; i1 < temp.Value.Length; i1++)
                        {
                            ActivityModel.Inst.RewardTheTroopsList.Add(GameUtils.Str2Int(temp.Value[i1].getValueString()));
                        }
                        break;
                        default:
                            Log.Warning("未定义的解析2:" + str);
                            break;
                            #endregion
                    }
                }
            }

            // Invoked and cleared only inside the array check above.
            if (mCallback20 != null)
            {
                mCallback20();
            }
            mCallback20 = null;
        }
    }


    /// <summary>
    /// 解析登录时的一次性数据
    /// </summary>
    public void HanderSimpleData(ErlArray arr)
    {
        // Each element is [key, value]. Keys not matched by the switch are ignored without a
        // warning, unlike in the user-info parsers.
        for (int j = 0; j < arr.Value.Length; j++)
        {
            ErlArray temp = (ErlArray)arr.Value[j];
            string key = temp.Value[0].getValueString();
            switch (key)
            {
                #region  怪物等级排行
                case "monster":
                    // The killed-monster levels arrive as an array in element 1.
                    MapModel.Inst.InitKilledMonsterLvList(temp.Value[1] as ErlArray);
                    break;
                #endregion

                #region 玩家等级奖励
                case "level_award":
                    // Element 1 is the maximum level, parsed with Str2Int and given to
                    // SpecialWindowModel.Init.
                    int maxLevel = GameUtils.Str2Int(temp.Value[1].getValueString());
                    SpecialWindowModel.Inst.Init(maxLevel);
                    break;
                #endregion

                #region 玩家名字修改卡点击玩家名字回传
                case "update_name":
                    // The name-change data is the array in element 1.
                    PlayerModel.Inst.InitNickNameInfo(temp.Value[1] as ErlArray);
                    break;
                #endregion

                #region 从繁荣度采集的最大的繁荣度等级是几级了
                case "res":
                    // Element 1 is parsed as the highest resource level collected.
                    MapModel.Inst.InitGotResLv(GameUtils.Str2Int(temp.Value[1].getValueString()));
                    break;
                #endregion

                #region 新手引导进度
                case "data":
                    // Element 1 is parsed as an int and stored as guide data in
                    // SpecialWindowModel.
                    SpecialWindowModel.Inst.SetGuideData(GameUtils.Str2Int(temp.Value[1].getValueString()));
                    break;
                #endregion

                #region 分享送豪礼
                case "day_share":
                    // The share info is the array in element 1.
                    ShareManager.Instance.InitShareInfo(temp.Value[1] as ErlArray);
                    break;
                #endregion

                #region 渠道启动登录
                case "uc_launch":
                    // Only the key's presence matters: its value is not read and the flag is set
                    // to true.
                    CommonModel.Inst.SetIsLoginByAliGame(true);
                    break;
                #endregion
                
            }
        }
    }

    /// <summary>
    /// 一些和战斗证书有关系的内容
    /// </summary>
    public static void HanlderPvpSomeInfo(ErlArray temp,bool needEvent = false)
    {
        // Entries are [key, points, last restore time] for "pvp", "pve" and "flourish"; other keys
        // are ignored. For each, the old value is read before the update and the difference to the
        // new one is computed. For example, a PvpPoint of 40 replaced by 55 gives 15, and with
        // needEvent true OnResUpdate is dispatched with Res_Pvp and 15. A zero difference, or
        // needEvent false, dispatches nothing.
        for (int j = 0; j < temp.Value.Length; j++)
        {
            ErlArray subArray = (ErlArray)temp.Value[j];
            string key = subArray.Value[0].getValueString();

            switch (key)
            {
                #region Pvp相关    
                case "pvp":
                    int oldPvpNum = PlayerModel.Inst.PvpPoint;
                    // The restore time is set before the points, and oldPvpNum is reused to hold
                    // the difference afterwards.
                    PlayerModel.Inst.PvpLastRTime = GameUtils.Str2Int(subArray.Value[2].getValueString());
                    PlayerModel.Inst.PvpPoint = GameUtils.Str2Int(subArray.Value[1].getValueString());
                    oldPvpNum =PlayerModel.Inst.PvpPoint-oldPvpNum;
                    if(needEvent && oldPvpNum!=0)
                        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Pvp, oldPvpNum);
                    break;
                #endregion

                #region PVE 相关       
                case "pve":
                    int oldPveNum = PlayerModel.Inst.PvePoint;
                    // Same steps as pvp, applied to the PvE point and Res_Pve.
                    PlayerModel.Inst.PveLastRTime = GameUtils.Str2Int(subArray.Value[2].getValueString());
                    PlayerModel.Inst.PvePoint = GameUtils.Str2Int(subArray.Value[1].getValueString());
                    oldPveNum = PlayerModel.Inst.PvePoint - oldPveNum;
                    if (needEvent && oldPveNum != 0)
                        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Pve, oldPveNum);
                    break;
                #endregion

                #region 繁荣度相关 
                case "flourish":
                    // Unlike pvp and pve, the points go through InitFlourish together with the
                    // restore time. The difference is computed from the server value directly
                    // rather than by reading FlourishPiont back.
                    int oldFNum = PlayerModel.Inst.FlourishPiont;
                    int flourishPointOld = GameUtils.Str2Int(subArray.Value[1].getValueString());
                    int flourishRestoreTime = GameUtils.Str2Int(subArray.Value[2].getValueString());
                    PlayerModel.Inst.InitFlourish(flourishPointOld, flourishRestoreTime);
                    oldFNum = flourishPointOld - oldFNum;
                    if (needEvent && oldFNum != 0)
                        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Flourish, oldFNum);
                    break;
                #endregion
            }

        }
    }

    #region 获取用户头像列表
    /// <summary>
    /// 获取玩家头像列表
    /// </summary>
    public void SendGetUserIconList(CallBack back)
    {
        // The callback waits in mCallBack6 and is not cleared after use.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_style");
        mCallBack6 = back;
        Access(rKVMsg, OnRecieveUserIconListBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 获取玩家头像列表回调
    /// </summary>
    private void OnRecieveUserIconListBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo();
        if (state != NetDef.ReceiveFunState.ok)
            return;
        // The callback runs only after UserIconModel has received the array; an ok reply without
        // an array skips both.
        if (msg != null && msg.getValue("msg") is ErlArray)
        {
            ErlArray erlarr = msg.getValue("msg") as ErlArray;
            UserIconModel.Instance.Init(erlarr); 
            if (mCallBack6 != null)
            {
                mCallBack6();
            }
        }
    }
    #endregion

    #region 通过物品解锁玩家头像
    /// <summary>
    /// 通过物品解锁玩家头像
    /// </summary>
    public void SendUnlockUserIcon(long iconId, CallBack back)
    {
        // The style id is converted to int before it is sent.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/style_unlock");
        rKVMsg.addValue("style", new ErlInt((int)iconId));
        mCallBack8 = back;
        Access(rKVMsg, OnRecieveUnlockUserIconBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 通过物品解锁玩家头像
    /// </summary>
    private void OnRecieveUnlockUserIconBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // No data is passed to the callback; it fires only for an ok state with a non-null
        // message.
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage msg = obj as ErlKVMessage;
        if (msg != null)
        {
            msg.PrintCmdInfo();
            if (mCallBack8 != null)
            {
                mCallBack8();
            }
        }
    }
    #endregion

    #region 玩家更改姓名
    /// <summary>
    /// 玩家更改姓名
    /// </summary>
    public void SendUpdateUserNickName(string _Name, CallBack<bool> _CallBack)
    {
        // The new name is sent as an ErlString and the result comes back through mCallBack11.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/update_name");
        rKVMsg.addValue("name", new ErlString(_Name));
        mCallBack11 = _CallBack;
        Access(rKVMsg, OnReceiveUpdateUserNickNameBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// Reports both outcomes: false for a non-ok state, and true for an ok state with a message.
    /// The new name is not written to any model here.
    /// </summary>
    public void OnReceiveUpdateUserNickNameBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            if (mCallBack11 != null)
            {
                mCallBack11(false);
            }
            return;
        }
        ErlKVMessage msg = obj as ErlKVMessage;
        if (msg != null)
        {
            if (mCallBack11 != null)
            {
                mCallBack11(true);
            }
        }
    }
    #endregion
    #region 更新玩家头像
    /// <summary>
    /// 更新玩家头像
    /// </summary>
    public void SendUpdateUserIcon(long id, CallBack back)
    {
        // Sets the current style; like the unlock request, the id is converted to int.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/update_style");
        rKVMsg.addValue("style", new ErlInt((int)id));
        mCallBack7 = back;
        Access(rKVMsg, OnReceiveUpdateUserIconBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 更新玩家头像回调
    /// </summary>
    public void OnReceiveUpdateUserIconBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // Calls back only for an ok state with a message, after logging it.
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage msg = obj as ErlKVMessage;
        if (msg != null)
        {
            msg.PrintCmdInfo();
            if (mCallBack7 != null)
            {
                mCallBack7();
            }
        }
    }
    #endregion

    /// <summary>
    /// 获得已解锁的宝物图鉴
    /// </summary>
    public void GetHasGetIllustrateTreasure(CallBack<List<CollectData>> _CallBack)
    {
        // The callback is captured by the lambda rather than stored in a field, so overlapping
        // calls each keep their own. Each element of "msg" is parsed with Str2Int into a
        // CollectData whose second argument is false.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/card_port/get_treasure_record");
        Access(rKVMsg, (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState) =>
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage msg = _ReturnMessage as ErlKVMessage;
            if (msg != null && msg.getValue("msg") is ErlArray)
            {
                msg.PrintCmdInfo("TreasureInfo");
                List<CollectData> hasGetListData = new List<CollectData>();
                ErlArray erledArr = msg.getValue("msg") as ErlArray;
                for (int i = 0; i < erledArr.Value.Length; i++)
                {
                   hasGetListData.Add(new CollectData(GameUtils.Str2Int(erledArr.Value[i].getValueString()), false));
                }
                _CallBack.Invoke(hasGetListData);
            }
        }, NetDef.SendType.block);
    }

    #region 服务器推送
    public void HeroRecordListenListen()
    {

    }
    /// <summary>
    /// 充值监听
    /// </summary>
    public void UserRechargeListen()
    {
        // Registers a handler for the server's "cash" push. An array "msg" goes to
        // PlayerModel.ParsePushRecharge, and a null value is ignored.
        GlobalNet.addEvent("cash", (ErlKVMessage msg) =>
        {
            msg.PrintCmdInfo("UserRechargeListen");
            ErlArray arr = (ErlArray)msg.getValue("msg");
            if (arr == null) return;
            PlayerModel.Inst.ParsePushRecharge(arr);
        });
    }
	/// <summary>
    /// 首充状态监听
    /// </summary>
	public void UserFirstRechargeStateUpdateListen()
	{
		// Handler for the "first_cash_state" push; the array is passed to RechargeModel, and a
		// null value is ignored.
		GlobalNet.addEvent("first_cash_state", (ErlKVMessage msg) =>
		{
			msg.PrintCmdInfo("UserFirstRechargeStateUpdateListen");
			ErlArray arr = (ErlArray)msg.getValue("msg");
			if (arr == null) return;
			RechargeModel.Instance.OnReceiveResetFirstCashState(arr);
		});
	}
    ///系统公告推送
    public void SystemInfoListen()
    {
        // The pushed "msg" is read as a string and handed to SystemInfoModel as a notice.
        GlobalNet.addEvent("system_notice", (ErlKVMessage msg) =>
        {
            msg.PrintCmdInfo("");
            ErlType sysInfoData = msg.getValue("msg") as ErlType;
            SystemInfoModel.Instance.OnReceiveSystemInfoNotice(sysInfoData.getValueString());
        });
    }
    ///新系统公告推送
    public void NewSystemInfoListen()
    {
        // Same steps as SystemInfoListen, for the "new_system_notice" push and the new-notice
        // entry point.
        GlobalNet.addEvent("new_system_notice", (ErlKVMessage msg) =>
        {
            msg.PrintCmdInfo("");
            ErlType sysInfoData = msg.getValue("msg") as ErlType;

            SystemInfoModel.Instance.OnReceiveNewSystemInfoNotice( sysInfoData.getValueString() );
        });
    }
    /// <summary>
    /// 增加临时建筑成功的监听
    /// </summary>
    public void BuildingTempQueueAddoListen()
    {
        GlobalNet.addEvent("buy_tmp_queue", (ErlKVMessage msg) =>
        {
            msg.PrintCmdInfo();
            ErlArray arr = msg.getValue("msg") as ErlArray;
        });
    }
    /// <summary>
    /// 系统广播监听
    /// </summary>
    public void BroadcastListen()
    {
        // Pushed broadcast arrays are added to the marquee; a non-array value is skipped.
        GlobalNet.addEvent("broadcast", (ErlKVMessage msg) =>
        {
            msg.PrintCmdInfo();
            ErlArray arr = msg.getValue("msg") as ErlArray;
            if (arr != null)
            {
                MarqueeModel.Instance.AddMarquee(arr);
            }
        });
    }

    /// <summary>
    /// 玩家喇叭内容广播
    /// </summary>
    public void HornInfoListen()
    {
        // Pushed horn arrays are added to HornModel; a non-array value is skipped.
        GlobalNet.addEvent("horn", (ErlKVMessage msg) =>
        {
            msg.PrintCmdInfo();
            ErlArray arr = msg.getValue("msg") as ErlArray;
            if (arr != null)
            {
                HornModel.Instance.AddHornInfo(arr);
            }
        });
    }
    /// <summary>
    /// 监听GM功能key
    /// </summary>
    public void GmKeyListen()
    {
        // The pushed GM array replaces the GM data, and GMkeyChange is then dispatched through
        // Main.Inst's event hub.
        GlobalNet.addEvent("func_not_open", (ErlKVMessage msg) =>
         {
             ErlArray arr = msg.getValue("msg") as ErlArray;
             PlayerModel.Inst.InitGMType(arr);
             Main.Inst.GlobalEvent.DispatchEvent(eName.GMkeyChange);
         });
    }
    #endregion

    #region 领取俸禄
    public void GetSalary(CallBack<bool> callback)
    {
        // The callback waits in mCallBack3 and receives true or false.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/official/get_award");
        mCallBack3 = callback;
        Access(rKVMsg, OnGetSalaryBack,
            NetDef.SendType.block);
    }
    private void OnGetSalaryBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // For a non-ok state, the callback is called with false only when "msg" is one of the
        // strings "official_error" or "have_awarded", and the message is then marked with
        // IsErrorTips. Any other error string leaves the caller without a callback.
        if (state != NetDef.ReceiveFunState.ok)
        {
            if (mCallBack3 != null)
            {
                ErlKVMessage msg2 = obj as ErlKVMessage;
                ErlString result = msg2.getValue("msg") as ErlString;
                string str = ((ErlType)result).getValueString();
                if (str == "official_error" || str == "have_awarded")
                {
                    msg2.IsErrorTips = true;
                    mCallBack3(false);
                    return;
                }
            }
        }
        else
        {
            // For an ok state with an array "msg", the awards are parsed, and the award window
            // opens only for a non-empty list. PlayerModel.GetSalary and the true callback run
            // even when the list is empty.
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlString errorResult = msg.getValue("msg") as ErlString;
            if (msg != null && msg.getValue("msg") is ErlArray)
            {
                ErlArray erlarr = msg.getValue("msg") as ErlArray;
                List<AwardData> rewardList = PlayerModel.Inst.ParseAward(erlarr);
                if (rewardList != null && rewardList.Count > 0)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(rewardList);
                }
                PlayerModel.Inst.GetSalary();
                mCallBack3(true);
            }
        }
    }
    #endregion

    #region 请求官职信息
    public void GetOfficialInfo(CallBack<bool> callback)
    {
        // The callback waits in mCallBack4 and receives false for a non-ok reply.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/official/get_official");
        mCallBack4 = callback;
        Access(rKVMsg, OnGetOfficialInfoBack,
            NetDef.SendType.block);
    }
    private void OnGetOfficialInfoBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            if (mCallBack4 != null)
            {
                mCallBack4(false);
            }
        }
        else
        {
            // For an ok state with an array, OfficialModel is updated before the callback receives
            // true.
            ErlKVMessage msg = obj as ErlKVMessage;
            msg.PrintCmdInfo("GetOfficialInfo");
            ErlString errorResult = msg.getValue("msg") as ErlString;
            if (msg != null && msg.getValue("msg") is ErlArray)
            {
                ErlArray erlarr = msg.getValue("msg") as ErlArray;
                OfficialModel.Instance.OnGetOfficialInfo(erlarr);
                mCallBack4(true);
            }
        }
    }
    #endregion

    #region 监听功勋变化
    public void FeatsChangeListen()
    {
        // The pushed value is parsed as an int and written to the Res_Feats count through
        // SyncCoinCount; a null value is ignored.
        GlobalNet.addEvent("feats_change", (ErlKVMessage msg) =>
        {
            ErlType result = (ErlType)msg.getValue("msg");
            if (result == null) return;
            int nowFeats = GameUtils.Str2Int(result.getValueString());
            PlayerModel.Inst.SyncCoinCount(ResType.Res_Feats,nowFeats);
        });
    }


    #endregion

    #region 监听官职变化
    /// <summary>
    /// 监听官职变化
    /// </summary>
    public void OfficialChangeListen()
    {
        GlobalNet.addEvent("official_change", (ErlKVMessage msg) =>
        {
            // The pushed level is parsed as an int and applied first; SetGetInfoMark is called
            // afterwards.
            ErlType result = (ErlType)msg.getValue("msg");
            if (result == null) return;
            int nowOfficialLv = GameUtils.Str2Int(result.getValueString());
            PlayerModel.Inst.UpdateOfficalLv(nowOfficialLv);

            OfficialModel.Instance.SetGetInfoMark();
        });
    }
    #endregion

    #region 请求变法升级
    public void SendWisdomUpgrade(long sid, CallBack<bool> callback)
    {
        // The sid is converted to int before sending; only success or failure is reported back,
        // through mCallBack5.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/wisdom_port/up_wisdom");
        rKVMsg.addValue("sid", new ErlInt((int)sid));
        mCallBack5 = callback;
        Access(rKVMsg, OnWisdomUpgradeBack,
            NetDef.SendType.block);
    }
    /// <summary>
    /// No reply data is read; the state alone decides whether mCallBack5 receives true or false.
    /// </summary>
    private void OnWisdomUpgradeBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            if (mCallBack5 != null)
            {
                mCallBack5(false);
            }
        }
        else
        {
            if (mCallBack5 != null)
            {
                mCallBack5(true);
            }
        }
    }
    #endregion

    #region 请求变法重置
    public void SendWisdomReset(CallBack<ErlArray> back)
    {
        // The callback waits in mCallBack12.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/wisdom_port/reset");
        mCallBack12 = back;
        Access(rKVMsg, OnWisdomResetBack,
            NetDef.SendType.block);
    }
    
    private void OnWisdomResetBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // The callback receives the array only for an ok state with an array "msg"; otherwise
        // nothing is called.
        if (state == NetDef.ReceiveFunState.ok)
        {
            ErlKVMessage msg = obj as ErlKVMessage;
            if (msg != null && msg.getValue("msg") is ErlArray)
            {
                ErlArray erlarr = msg.getValue("msg") as ErlArray;
                if (mCallBack12 != null)
                {
                    mCallBack12(erlarr);
                }
            }
        }
        
    }
    #endregion

    #region 通过名称查找角色
    /// <summary>
    /// 通过名称查找角色
    /// </summary>
    public void SendGetOtherUserInfo(string name, CallBack<ErlArray> callBack)
    {
        // Looks up a role by name. It shares mCallBack9 and its handler with the uid overload, so
        // whichever of the two was called last receives the reply.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_role_by_name");
        rKVMsg.addValue("name", new ErlString(name));
        mCallBack9 = callBack;
        Access(rKVMsg, OnReceiveOtherUserInfo,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 通过UID查找角色
    /// </summary>
    public void SendGetOtherUserInfo(long _UID, CallBack<ErlArray> _CallBack)
    {
        // The uid is sent as its decimal text in an ErlString, so 1234 becomes "1234".
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_role_by_id");
        rKVMsg.addValue("uid", new ErlString(_UID.ToString()));
        mCallBack9 = _CallBack;
        Access(rKVMsg, OnReceiveOtherUserInfo,
               NetDef.SendType.block);
    }

    /// <summary>
    /// Passes the raw array to the caller; a non-ok state or a non-array "msg" produces no
    /// callback.
    /// </summary>
    private void OnReceiveOtherUserInfo(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo();
        if (msg != null && msg.getValue("msg") is ErlArray)
        {
            if (mCallBack9 != null)
            {
                mCallBack9(msg.getValue("msg") as ErlArray);
            }
        }
    }
    #endregion

    #region 体力恢复相关接口
    /// <summary>
    /// 请求购买体力
    /// </summary>
    public void SendPurchase(PurchaseType type, CallBack<int> callback)
    {
        // Only the path is sent; the result comes back through mCallBack10.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/restore/buy");
        mCallBack10 = callback;
        Access(rKVMsg, OnReceivePurchaseBack,
            NetDef.SendType.block);
    }

    private void OnReceivePurchaseBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;

        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo();
        // "msg" may be any ErlType. Its string form is parsed with Str2Int, and that number is
        // passed to the caller.
        if (msg != null && msg.getValue("msg") is ErlType)
        {
            ErlType result = msg.getValue("msg") as ErlType;
            int num = GameUtils.Str2Int(result.getValueString());

            if (mCallBack10 != null)
            {
                mCallBack10(num);
            }
        }
    }
    #endregion

    #region 请求发送喇叭
    /// <summary>
    /// 请求发送喇叭
    /// </summary>
    public void SendHornInfo(string content, CallBack back)
    {
        // The content goes under "str". The callback is captured by the lambda and runs for an ok
        // state with a message.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/horn_port/send_horn");
        rKVMsg.addValue("str", new ErlString(content));
        Access(rKVMsg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage msg = obj as ErlKVMessage;
            if (msg != null)
            {
                msg.PrintCmdInfo();
                if (back != null)
                {
                    back();
                }
            }
        }, NetDef.SendType.block);
    }
    #endregion
    /// <summary>
    /// 进入游戏获取市政厅资源信息 进行比对
    /// </summary>
    public void GetUserResInfoWithGM(bool needSync = false)
    {
        // An empty or missing "NeedCheck" preference is treated as "false". The request is sent
        // only when the flag parses as true and no earlier request is still waiting.
        string isNeedCheckStr = PlayerPrefs.GetString("NeedCheck");
        bool IsNeedZhenCheck = GameUtils.Str2Bool(string.IsNullOrEmpty(isNeedCheckStr) ? "false" : isNeedCheckStr);

        if (!IsNeedZhenCheck || isSend) return;
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_token");
        Access(rKVMsg, (Connect connect, object obj, NetDef.ReceiveFunState state) =>
        {
            // isSend is cleared first in the handler, whatever the state, so a failed reply still
            // allows the next check.
            isSend = false;
            if (state != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage msg = obj as ErlKVMessage;
            msg.PrintCmdInfo("GM_Res");
            ErlArray array = (ErlArray)msg.getValue("msg");
            Log.Warning("------------进行资源监测");
            // needSync is passed through unchanged to the resource comparison.
            PlayerModel.Inst.CheckUserResForService(array, needSync);
        }, NetDef.SendType.block);
        // Set after Access has been called, so it marks the request as waiting until the handler
        // clears it.
        isSend = true;
    }
    #region 重连后获取玩家数据
    /// <summary>
    /// 当发生连接断开时，在重连上服务器后重新获取玩家动态信息
    /// </summary>
    public void SendGetInfoAfterReconnect()
    {
        // Runs only when a Uid is already known. IsInReconnect is set, and the three re-get
        // requests are chained: each starts from the previous one's callback, and the success step
        // runs last. A step whose reply is not ok does not call its callback, so later steps and
        // the success event do not run, and IsInReconnect stays set.
        if (!string.IsNullOrEmpty(PlayerModel.Inst.Uid))
        {
            Log.Warning("Reconnect! Start to get new player's info from server~");
            // 设置为重连时模式
            PlayerModel.Inst.IsInReconnect = true;
            // 获取玩家信息获取完成后广播玩家重连后需要获取数据的界面重新请求数据
            SendReGetUserInfo(() =>
            {
                ReGetUserExtraInfo(() =>
                {
                    ReGetUserAfterExtraInfo(() =>
                    {
                        GetInfoAfterReconnectSucceed();
                    });
                });
            });
        }
    }

    /// <summary>
    /// Clears IsInReconnect and then dispatches OnReconnectGetInfoBack through Main.Inst's event
    /// hub.
    /// </summary>
    private void GetInfoAfterReconnectSucceed()
    {
        Log.Warning("Reconnect! Get player's info succeed~");
        // 重连完成，此时处理重连需要操作，界面进行相应数据请求操作
        PlayerModel.Inst.IsInReconnect = false;
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnReconnectGetInfoBack);
    }

    /// <summary>
    /// 重连后获取玩家信息需要使用的接口
    /// </summary>
    /// <param name="back">获取成功的回调</param>
    private void SendReGetUserInfo(CallBack back)
    {
        // Uses its own slot, m_CallBack_1, instead of mCallback1, so a pending login continuation
        // is not replaced. Like GetUserInfo, it is sent in nonblock mode.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_user");
        m_CallBack_1 = back;
        Access(rKVMsg, ReGetUserInfoBack, NetDef.SendType.nonblock);
    }

    CallBack m_CallBack_1;

    // 玩家信息获取回调
    private void ReGetUserInfoBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // Parses the same key set as OnGetUserInfoCallBack, with these differences: MapModel.Init
        // is not called, the reply is not logged, the city position goes through
        // ChangeMyCityMapPos instead of a direct assignment, no one-second flourish timer is
        // scheduled, and OnPlayerInfoInitOver is not dispatched.
        if (state != NetDef.ReceiveFunState.ok)
            return;

        ErlKVMessage msg = obj as ErlKVMessage;

        if (msg == null)
        {
            Log.Error("NullForUserInfoMessage");
            return;
        }

        ErlArray arr = msg.getValue("msg") as ErlArray;
        if (arr == null)
        {
            Log.Error("NullForUserInfoMsg:IsNotErlArray");
            return;
        }

        string str = "";
        ErlArray temp = null;
        // The same key index as at login; a repeated key makes Add throw here as well.
        Dictionary<string, ErlType> dic = new Dictionary<string, ErlType>();//装签名字
        for (int i = 0; i < arr.Value.Length; i++)
        {
            temp = (ErlArray)arr.Value[i];
            str = temp.Value[0].getValueString();
            dic.Add(str, temp.Value[1]);
        }

        // Walks UserInfoKeyList in order, as the login parser does, so the ordering rules of the
        // key list still hold on reconnect.
        for (int j = 0; j < UserInfoKeyList.Count; j++)
        {
            str = UserInfoKeyList[j];
            if (dic.ContainsKey(str))
            {
                temp = dic[str] as ErlArray;
                switch (str)
                {
                    case "role":
                        PlayerModel.Inst.InitUserInfo(temp,true);
                        break;
                    // needEvent is left at its default of false, so reconnect updates raise no
                    // OnResUpdate events.
                    case "restore":
                        //获取PVE PVP 繁荣度的具体时间减少信息
                        HanlderPvpSomeInfo(temp);
                        break;
                    case "storage":
                        {
                            // The same six positional bags as at login, read in the same order.
                            int index = 0;
                            ErlArray subArr = null;
                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.equipment, subArr);//装备不主动推送，由其他的数据推送接管，这里是第一次获取

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.goods, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.card, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount, subArr);

                            subArr = temp.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_equipment, subArr);
                            break;
                        }

                    case "castle":
                        ErlArray castleArr = temp.Value[0] as ErlArray;//帝国建筑数据
                        BuildingManager.Inst.ReadBuldingInfo(castleArr.Value[0] as ErlArray);
                        // The same one-shot IsNoOffline rule as at login. Here the server position
                        // is applied through ChangeMyCityMapPos with x and y truncated to
                        // integers.
                        if (!MapModel.Inst.IsNoOffline)//是否离线
                        {
                            Vector2 vpos = MapUtils.StrToUV(castleArr.Value[1].getValueString());
                            MapModel.Inst.ChangeMyCityMapPos((int)vpos.x,(int)vpos.y);
                        }
                        MapModel.Inst.IsNoOffline = false;
                        MapModel.Inst.DummyMap_Backup = MapUtils.UVToInt((int)MapModel.Inst.myCityMapPos.x, (int)MapModel.Inst.myCityMapPos.y);
                        ErlArray protectArr = castleArr.Value[3] as ErlArray;//获取保护状态
                        PlayerModel.Inst.InitProtectState(protectArr);
                        string _Guild_Sid = castleArr.Value[4].getValueString();         // 同盟SID
                        ErlArray _Guild_Exploit = castleArr.Value[5] as ErlArray;     //同盟功勋信息: 总功勋、领取奖励的功勋、可兑换机会、已兑换的数量
                        if (_Guild_Exploit != null && _Guild_Exploit.Value.Length > 2)
                        {
                            string _Data1 = _Guild_Exploit.Value[0].getValueString();
                            string _Data2 = _Guild_Exploit.Value[1].getValueString();
                            string _Data3 = _Guild_Exploit.Value[2].getValueString();
                            string _Data4 = _Guild_Exploit.Value[3].getValueString();
                            if (_Guild_Sid == "0")
                                _Guild_Sid = null;
                            PlayerPrefsManager.Instance.SetCityExlieInfo(_Guild_Sid, _Data1, _Data2, _Data3, _Data4);
                        }


                        castleArr = temp.Value[2] as ErlArray;
                        ErlArray arr_tecSharpProtect = null;
                        WisdomModel.Instance.Init();//开始学习其他科技
                        // The same technology routing as at login: empty entries are skipped,
                        // "wisdom" goes to WisdomModel, and the four fixed sids select their
                        // models.
                        foreach (ErlArray temp2 in castleArr.Value)
                        {
                            arr_tecSharpProtect = temp2 as ErlArray;
                            if (arr_tecSharpProtect.Value.Length == 0) continue;
                            string code = arr_tecSharpProtect.Value[0].getValueString();
                            if (code == "wisdom")//变法
                            {
                                WisdomModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                            }
                            else
                            {
                                long sid = GameUtils.Str2Long(code);
                                if (32201 == (int)sid)
                                {
                                    TechnologyModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                                else if (32801 == (int)sid)
                                {
                                    StrategyModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                                else if (32301 == (int)sid)
                                {
                                    ArmamentModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                                else if (33001 == (int)sid)
                                {
                                    CityDefenceModel.Instance.Init(arr_tecSharpProtect.Value[1] as ErlArray);
                                }
                            }
                        }

                        BarracksModel.Inst.Init();
                        InvalidesModel.Inst.Init();


                        // Queue data is read before the queues are initialised, as in the login
                        // parser.
                        castleArr = temp.Value[1] as ErlArray;
                        //常备军和征召军
                        MSGQuequeManager.Inst.ReadMSGQueueInfo(castleArr);//队伍中部队信息
                        MSGQuequeManager.Inst.Init();
                        TechnologyModel.Instance.InitQueue();
                        StrategyModel.Instance.InitQueue();
                        ArmamentModel.Instance.InitQueue();
                        CityDefenceModel.Instance.InitQueue();

                        // The same [soldiers, sacks, still, weapon groups, stations] layout as at
                        // login; the building models come from BuildingManager filled earlier in
                        // this case.
                        castleArr = temp.Value[3] as ErlArray;
                        int soliderNum = GameUtils.Str2Int(castleArr.Value[0].getValueString());
                        BarracksData barracksModel = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack) as BarracksData;
                        int stillNum = GameUtils.Str2Int(castleArr.Value[2].getValueString());
                        barracksModel.InitData(soliderNum, stillNum);//兵营属性

                        int sacksNum = GameUtils.Str2Int(castleArr.Value[1].getValueString());
                        InvalidesData invalidesModel = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides) as InvalidesData;
                        invalidesModel.InitData(sacksNum);//军械所属性

                        ErlArray arr_Weapon = castleArr.Value[3] as ErlArray;       //所有的兵工组数据
                        WeaponModel.Inst.InitServerData(arr_Weapon);

                        ErlArray arr_Station = castleArr.Value[4] as ErlArray;      //角色驻防数据
                        MapRoleStationModel.Instance.InitServerData(arr_Station);
                        // 先放在这里，原代码是新建地图流程就读的数据，但新角色在建筑管理器生成前就请求了数据而造成客户端闪退
                        castleArr = temp.Value[4] as ErlArray;
                        BuildingManager.Inst.ReadResouceBuildingInfo(castleArr);

                        // 领地
                        castleArr = temp.Value[5] as ErlArray;
                        LordMansionModel.Instance.Init(castleArr);
                        castleArr = temp.Value[6] as ErlArray;  //编队信息
                        break;
                    case "garray":
                        FormationManager.Instance.InitFormationData(temp);//初始化编队信息,要在BarrackModel初始化之后
                        break;
                    case "official":
                        PlayerModel.Inst.InitUserOfficial(temp);//初始化玩家官职
                        break;
                    case "buff_active":
                        BuffModel.Instance.InitData(temp);//初始化buff
                        break;
                    case "assault":
                        List<MapArmyData> armyArray = MapNet.HandleMapArmyListInfo(temp);
                        MapModel.Inst.UpdataMapArmyDataList(armyArray);                                       //队列数据
                        break;
                    case "active_short":
                        //获得活动状态信息
                        ActivityModel.Inst.GetActivityShortInfoFromNet(() =>
                        {
                            ActivityModel.Inst.ReawrdTheTroopsTimer();
                        }, temp, false);
                        break;
                    case "push_gift_active":
                        LimitTimeGiftHelpModel.Instance.InitData(temp);//处理限时礼包数据
                        break;
                    case "times_set":
                        HanderSimpleData(temp);//一次性数据 开始关卡引导，还有显示数
                        break;
                    case "garrison":
                        FormationManager.Instance.InitGarrisonData(temp);//城防设置的编队信息
                        break;
                    case "cb1"://跨服活动城市战的数据
                        CrossBattleModel.Inst.InitCrossBattleData(temp);
                        break;
                    case "station":
                        MapRoleStationModel.Instance.InitPointInfo(temp);
                        break;
                    case "map_build"://地图建筑的数据
                        MapRoleBuildingModel.Inst.InitData(temp);
                        break;
                    case "chat_url":
                        string flashServerUrl = dic[str].getValueString();
                        ChatModel.Instance.InitChatAudioServer(flashServerUrl);
                        break;
                    case "push_url":
                        string account = temp.Value[0].getValueString();
                        string url = temp.Value[1].getValueString();
                        SDKHandler.inst.SendAndroidUdpPush(account, url, PlayerModel.Inst.Uid);
                        break;
                    case "func_not_open":
                        PlayerModel.Inst.InitGMType(temp);
                        break;
                    case "res":
                        MapResCheckModel.Inst.Init(temp);
                        break;

                    
                    default:
                        Log.Warning("未定义的解析:" + str);
                        break;
                }
            }
        }
        //繁荣度计时啊
        PlayerModel.Inst.UpdateFlourishPoint();
        if (PlayerModel.Inst.FlourishPiont < PlayerModel.Inst.GetCoinMaxCount(ResType.Res_Flourish))
        {
            PlayerModel.Inst.ReStartDefenceWallEffectTimer();
        }
        // As at login, these two models are initialised after every key has been applied.
        FunctionModel.Instance.Init();
        AddAttrModel.Instance.Init();
        

        // The chain continues from here into ReGetUserExtraInfo; the slot is cleared after the
        // call.
        if (m_CallBack_1 != null)
        {
            m_CallBack_1();
        }
        m_CallBack_1 = null;
    }

    /// <summary>
    /// Shares mCallback2 with GetUserExtraInfo, so overlapping login and reconnect requests for
    /// extra info overwrite each other's callback.
    /// </summary>
    public void ReGetUserExtraInfo(CallBack callback)
    {
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_extra_user");
        mCallback2 = callback;
        Access(rKVMsg, OnReGetUserExtraInfoCallBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 解析获取的用户信息补充部分
    /// 对为空的数据使用默认配置
    /// 固定格式[Role,storage[Equipment,Goods,Card][bag,wearbag],castle[],garray[],official[],buff[],assault[],news[],cross_battle[]]
    /// </summary>
    private void OnReGetUserExtraInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // As in GetUserExtraInfo's handler, only a non-ok state skips the callback; a reply
        // without an array still reaches UpdateFightingSids and mCallback2.
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo("GetUserExtraInfo");
        if (msg != null && msg.getValue("msg") is ErlArray)//自己的用户信息缺省时为你默认信息
        {
            string str = "";
            ErlArray temp = null;
            Dictionary<string, ErlType> dic = new Dictionary<string, ErlType>();//装签名字
            ErlArray arr = msg.getValue("msg") as ErlArray;
            for (int i = 0; i < arr.Value.Length; i++)
            {
                temp = (ErlArray)arr.Value[i];
                str = temp.Value[0].getValueString();
                dic.Add(str, temp.Value[1]);
            }

            for (int j = 0; j < UserInfoKeyList.Count; j++)
            {
                str = UserInfoKeyList[j];
                if (dic.ContainsKey(str))
                {
                    temp = dic[str] as ErlArray;
                    switch (str)
                    {
                        #region 用于新手引导的数据
                        // new_guide is matched but ignored, so the guideStep from login is kept.
                        case "new_guide":
                            break;
                        #endregion
                        #region 临时信息
                        case "storage":
                            // The same nine positional bags as in GetUserExtraInfo.
                            ErlArray subArr = temp.Value[0] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.equipment_part, subArr);//装备碎片和重铸金属不主动推送，由其他的数据推送接管，这里是第一次获取

                            subArr = temp.Value[1] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.card_part, subArr);

                            subArr = temp.Value[2] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.material, subArr);

                            subArr = temp.Value[3] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure_material, subArr);

                            subArr = temp.Value[4] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure_blueprint, subArr);

                            subArr = temp.Value[5] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_part_and_mount_equipment_part, subArr);//坐骑碎片最后两个为坐骑和坐骑装备，这里是对坐骑碎片的解析

                            subArr = temp.Value[6] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_equipment_blueprint, subArr);

                            subArr = temp.Value[7] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.mount_equipment_material, subArr);

                            subArr = temp.Value[8] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.treasure_blueprint_part, subArr);
                            break;
                        #endregion
                        #region 充值信息
                        case "cash":
                            RechargeModel.Instance.InitUserCashData(temp);
                            break;
                        #endregion
                        #region 用户创建时间
                        case "create_time":
                            string createTime = dic[str].getValueString();
                            PlayerModel.Inst.createTime = GameUtils.Str2Int(createTime);
                            break;
                        #endregion
                        #region 推送开关 数据结构：[0,0,1,1]
                        case "setting":
                            LocalPushModel.Inst.InitRemotePushSetting(temp);
                            break;
                        #endregion
                        #region 领取的挂机奖励
                        case "online_award":
                            long onLineTime = GameUtils.Str2Long(temp.Value[0].getValueString());
                            int awardCount = GameUtils.Str2Int(temp.Value[1].getValueString());
                            OnlineGiftModel.Inst.InitGift(onLineTime, awardCount);
                            break;
                        #endregion
                        #region 获得主公军团的一些基本信息
                        case "corps":
                            // The same record replacement as at login: an empty array leaves a
                            // fresh, empty SociatyData in place.
                            SociatySystemModel.Inst.MySociatyData = new SociatyData();
                            if (temp.Value.Length == 0)
                            {
                                break;
                            }
                            SociatySystemModel.Inst.MySociatyData.Uid = temp.Value[0].getValueString();
                            SociatySystemModel.Inst.MySociatyData.Name = temp.Value[1].getValueString();
                            SociatySystemModel.Inst.MySociatyData.QuitTime = GameUtils.Str2Long(temp.Value[2].getValueString());
                            ErlArray tempcity = temp.Value[3] as ErlArray;
                            SociatySystemModel.Inst.MySociatyData.InitCityData(tempcity);
                            SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount = SociatySystemModel.Inst.MySociatyData.config.DayGiveUpCityCount - GameUtils.Str2Int(temp.Value[4].getValueString());
                            JoinSociatyAwardModel.Inst.InitState((TaskState)GameUtils.Str2Int(temp.Value[5].getValueString()));
                            break;
                        #endregion
                        #region 获得消灭的英雄数量
                        case "card_sid_num":
                            PlayerModel.Inst.UpdateHeroCollectNum(dic[str] as ErlArray, false);
                            break;
                        #endregion
                        #region 红点
                        case "red_point":
                            // The same seven red-point values as in GetUserExtraInfo, applied in
                            // the same way.
                            int newSystemMailNum = GameUtils.Str2Int(temp.Value[0].getValueString());
                            int newBattleReportNum = GameUtils.Str2Int(temp.Value[1].getValueString());
                            bool hasRedPont = GameUtils.Str2Bool(temp.Value[2].getValueString());
                            bool hasNewTask = GameUtils.Str2Bool(temp.Value[3].getValueString());
                            long lastRecordTime = GameUtils.Str2Int(temp.Value[4].getValueString());
                            long noticeDayRecord = GameUtils.Str2Int(temp.Value[5].getValueString());
                            ErlArray arr_attackSids = temp.Value[6] as ErlArray;
                            //	[系统邮件数， 战报数量， 联盟官员是否有红点, 是否有新任务]
                            MailModel.Instance.NewSystemMailCount = newSystemMailNum;
                            MailModel.Instance.NewBattleReportCount = newBattleReportNum;
                            SociatySystemModel.Inst.m_bShowRedPoint = hasRedPont;
                            SignInModel.Instance.TodaySigned = !hasNewTask;
                            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Private(lastRecordTime);
                            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public(noticeDayRecord);
                            MapBuildingModel.Inst.UpdateFightSids(arr_attackSids);
                            break;
                        #endregion
                        #region 获得地图城市的信息
                        case "map_info":
                            MapTownModel.Inst.ParseServerData(temp);
                            break;
                        #endregion
                        #region 获取主线任务信息
                        case "achieve":
                            TaskSystemModel.Inst.ReadServerTaskData(temp);
                            break;
                        #endregion
                        #region 获取筹集信息
                        case "town_cbt_times":
                            //temp.Value[0].getValueString()为完成的次数，暂时不会用到
                            ErlArray raiseInfo = dic[str] as ErlArray;
                            PlayerModel.Inst.PraseTownDonateForServer(raiseInfo);//筹集信息获取会通知本地计算玩家身价和强国库金额，故把注释放这
                            break;
                        #endregion
                        #region 放弃任务数
                        case "town_achieve_giveup_num":
                            MapTownTaskModel.Inst.HasAandonTaskCount = GameUtils.Str2Int(dic[str].getValueString());
                            break;
                        #endregion
                        #region 已经获得的英雄羁绊
                        case "card_fetter":
                            // Fetter sids are appended again without clearing the list.
                            int i_heroFellterNum = temp.Value.Length;
                            for (int i = 0; i < i_heroFellterNum; i++)
                            {
                                FetterModel.Instance.ActivedFetterSidList.Add(GameUtils.Str2Long(temp.Value[i].getValueString()));
                            }
                            break;
                        #endregion
                        #region 获取皇令信息
                        case "monarch":
                            ImperialEdictModel.Inst.PraseDataPart(temp);
                            break;
                        #endregion
                        #region 获取城池皮肤
                        case "skin":
                            long skinID = GameUtils.Str2Long(dic[str].getValueString());
                            ResSkinModel.Inst.ParseMineCitySkin(skinID);
                            break;
                        #endregion
                        // 获取换国次数
                        case "change_country":
                            ChangeCountryModel.Instance.GetChangeCountryTime(temp);
                            break;
                        //获取可移动次数
                        case "cycle_num":
                            MapTownModel.Inst.ParseTownsCycleNum(temp);
                            break;

                        default:
                            Log.Warning("未定义的解析2:" + str);
                            break;
                    }
                }
            }
        }
        MapBuildingModel.Inst.UpdateFightingSids();     // 刷新一次地图上的攻击的敌军状态（因为地图那边先初始化了）    

        // Invoked even for an ok reply without an array; in the reconnect chain this starts
        // ReGetUserAfterExtraInfo.
        if (mCallback2 != null)
        {
            mCallback2();
        }
        mCallback2 = null;
    }

    /// <summary>
    /// 专门获取一些登录时候用不到，但是开发后期拓展功能可能会用到的数据。就在登陆后拉去
    /// </summary>
    public void ReGetUserAfterExtraInfo(CallBack callBack)
    {
        // Shares mCallback20 with GetUserAfterExtraInfo.
        ErlKVMessage rKVMsg = new ErlKVMessage("/game/role/get_data");
        mCallback20 = callBack;
        Access(rKVMsg, ReGetUserAfterExtraInfoCallBack,
            NetDef.SendType.block);
    }

    /// <summary>
    /// 解析获取的用户信息补充部分
    /// 对为空的数据使用默认配置
    /// 固定格式[Role,storage[Equipment,Goods,Card][bag,wearbag],castle[],garray[],official[],buff[],assault[],news[],cross_battle[]]
    /// </summary>
    private void ReGetUserAfterExtraInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage msg = obj as ErlKVMessage;
        msg.PrintCmdInfo("GetUserAfterExtraInfo");
        // As in the login version, the callback sits inside the array check, so a reply without an
        // array stops the reconnect chain here.
        if (msg != null && msg.getValue("msg") is ErlArray)//自己的用户信息缺省时为你默认信息
        {
            string str = "";
            ErlArray temp = null;
            Dictionary<string, ErlType> dic = new Dictionary<string, ErlType>();//装签名字
            ErlArray arr = msg.getValue("msg") as ErlArray;
            for (int i = 0; i < arr.Value.Length; i++)
            {
                temp = (ErlArray)arr.Value[i];
                str = temp.Value[0].getValueString();
                dic.Add(str, temp.Value[1]);
            }

            for (int j = 0; j < UserInfoKeyList.Count; j++)
            {
                str = UserInfoKeyList[j];
                if (dic.ContainsKey(str))
                {
                    temp = dic[str] as ErlArray;
                    switch (str)
                    {
                        #region 请求关卡信息
                        case "duplicate":
                            LevelModel.Instance.GetInfoFromServer(temp);    //请求的关卡信息    
                            LevelModel.Instance.GetWillHeroInfo(() =>           // 请求的“待选英雄”数据
                            {
                                LevelModel.Instance.RandomNum();               // 确保初始化成功到后，再初始化PvE三选一的抽奖数据
                            });
                            break;
                        #endregion
                        #region 请求获得的关卡星星数
                        case "duplicate_star":
                            LevelModel.Instance.PraseStarAwardInfo(temp);
                            break;
                        #endregion
                        #region  请求酒馆招募信息
                        case "ld":
                            WineShopModel.Instance.OnReceiveLotteryInfo(temp);
                            break;
                        #endregion
                        #region  请求妃子招募信息
                        case "fete":
                            // Again relies on "ld" having been handled just before, through the
                            // key order.
                            if (WineShopModel.Instance.GetLotteryTime_TenTimes(LotteryType.Hero_GoldLottery) < 1)
                            {
                                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.TENLOTTERYGUIDE, true);
                            }
                            WorshipModel.Instance.UpdateInfo(temp);
                            break;
                        #endregion
                        #region 获取聊天信息
                        case "chat":
                            ChatModel.Instance.Init();
                            ChatModel.Instance.OnReceiveAllChatInfo(temp);
                            break;
                        #endregion
                        #region 同步服务器开始时间
                        case "time":
                            // int.Parse throws on a non-integer start time, which would end this
                            // handler before the callback.
                            CommonModel.Inst.ServerStartTime = int.Parse(temp.Value[1].getValueString());
                            CommonModel.Inst.InitAcrossDayEvent();
                            SeasonModel.Instance.Init();
                            DayAndNightModel.Inst.CalcIsNight();
                            break;
                        #endregion
                        #region 获取成长基金信息
                        case "funds":
                            {
                                GrowUpFundsModel.Instance.GrowUpFundDataList.Clear();
                                GrowUpFundsModel.Instance.ParseData(temp);
                            }
                            break;
                        #endregion

                        #region 获取军团信息
                        case "corps":
                            {
                                // Needs the alliance record that ReGetUserExtraInfo has just
                                // rebuilt from its "corps" key.
                                if (!SociatySystemModel.Inst.HasSociaty())
                                    break;

                                ErlArray arr_info = temp.Value[0] as ErlArray;
                                ErlArray arr_members = temp.Value[1] as ErlArray;
                                ErlArray arr_buffer = temp.Value[2] as ErlArray;
                                ErlArray arr_alliance = temp.Value[3] as ErlArray;

                                SociatySystemModel.Inst.MySociatyData.ParseBaseData(arr_info);
                                SociatySystemModel.Inst.MySociatyData.MemberList.Clear();
                                //成员信息
                                for (int i = 0; i < arr_members.Value.Length; i++)
                                {
                                    SociatyMemberData memberData = new SociatyMemberData();
                                    memberData.ParseData(arr_members.Value[i] as ErlArray);
                                    SociatySystemModel.Inst.MySociatyData.MemberList.Add(memberData);
                                }

                                // The same ordering as at login: Position ascending, then onLine,
                                // Level and Contribution descending.
                                SociatySystemModel.Inst.MySociatyData.MemberList = SociatySystemModel.Inst.MySociatyData.MemberList
                                    .OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level)
                                        .ThenByDescending(v => v.Contribution).ToList();
                                //同盟属性
                                SociatySupportModel.Inst.InitServerData(arr_buffer);
                                //同盟数据
                                SociatyAllyModel.Instance.InitAllyData(arr_alliance);
                                var arr_invites = arr_alliance.Value[2] as ErlArray;
                                if (arr_invites.Value.Length == 0)
                                    break;
                                SociatyAllyModel.Instance.InitInviteList(arr_invites);
                            }
                            break;
                        #endregion

                        #region 获取月卡信息
                        case "month_state":
                            {
                                RechargeModel.Instance.OnReceiveGetMonthCardState(temp, null);
                            }
                            break;
                        case "town_er":
                            MapTownModel.Inst.GetInitServerEventRed(temp);
                            break;
                        case "pve_info":
                            // Cleared and refilled, so a reconnect replaces the list instead of
                            // extending it.
                            ActivityModel.Inst.RewardTheTroopsList.Clear();
                            for (int i1 = 0; i1 < temp.Value.Length; i1++)
                            {
                                ActivityModel.Inst.RewardTheTroopsList.Add(GameUtils.Str2Int(temp.Value[i1].getValueString()));
                            }
                            break;
                        default:
                            Log.Warning("未定义的解析2:" + str);
                            break;
                            #endregion
                    }
                }
            }
            // The final continuation of the reconnect chain, which leads to
            // GetInfoAfterReconnectSucceed; the slot is cleared afterwards.
            if (mCallback20 != null)
            {
                mCallback20();
            }
            mCallback20 = null;
        }
    }
    #endregion
}
