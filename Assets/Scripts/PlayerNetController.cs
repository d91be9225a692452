/*
 * Runs the loading chain after login. InitData stores a completion callback, registers a formation
 * message-queue handler and some early listeners, then requests user info, and each response
 * callback starts the next request. The chain goes through extra info, after-extra info, three
 * shops, the sociaty city when the player has a sociaty, imperial capital, mysterious shop and
 * other-server map data; only when CrossBattleModel reports IsInServer does it also fetch build
 * UI, view area and spy info. Both branches end in OnAllComplete, which registers most of the
 * broadcast listeners, invokes the stored callback and then starts tasks, first-week info and
 * functions. Each step starts only from the previous response, so a request that never answers
 * stops the chain and the callback is never called.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity;
using YoukiaGame;
using YoukiaUnity.App;

public class PlayerNetController
{
    /// <summary>
    /// Invoked once, from OnAllComplete, after the broadcast listeners are registered.
    /// </summary>
    CallBack callBack;
    public void InitData(CallBack callBack)
    {
        this.callBack = callBack;   //注册发起监听
        // Reacts only to Formation queue changes: arr[1] is the queue key and arr[2] the army
        // data. An army that has left Map_Explore loses its CityXunFangEventRefresh entry; an
        // exploring army with no such entry triggers an explore-event request whose returned count
        // is written onto the queued item's MapArmyData.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, arr =>
        {
            MSGQueueType type = (MSGQueueType)arr[0];
            if (type != MSGQueueType.Formation)
            {
                return;
            }

            long key = (long)arr[1];
            // Nothing happens unless the key is still queued as a Formation entry.
            MSGQueueItemData msgdata = MSGQuequeManager.Inst.GetMSGQueue(key,MSGQueueType.Formation);
            if (msgdata == null)
            {
                return;
            }

            MapArmyData md = arr[2] as MapArmyData;
            if (md.State != FormationState.Map_Explore)
            {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(key, MSGQueueType.CityXunFangEventRefresh);

                return;
            }
            MSGQueueItemData cxsdata = MSGQuequeManager.Inst.GetMSGQueue(key,MSGQueueType.CityXunFangEventRefresh);
            // An existing refresh entry for this key means no new request is sent.
            if (cxsdata != null)
            {
                return;
            }
            GameNetBase.getNet<MapNet>().MapExploreEventHappen(md.endPosInfo, md.armySid , num =>
            {
                ((MapArmyData)msgdata.Arg).ExploreAwardCount = (int)num;
            });
        });

        // These set up local push, guide and building-queue listening before any user data is
        // requested.
        LocalPushModel.Inst.Initialization();
        GuideView.Inst.InitEventListen();
        GameNetBase.getNet<UserInfoNet>().BuildingTempQueueAddoListen();

        // Starts the chain; GetUserExtraInfo runs once the user info has arrived.
        GameNetBase.getNet<UserInfoNet>().GetUserInfo(GetUserExtraInfo);         //得到玩家主要信息
        GameNetBase.getNet<FightNet>().AddDebugFightListen();                    //监听秘境战斗
        GameNetBase.getNet<UserInfoNet>().SystemInfoListen();                    //监听跑马灯信息
        GameNetBase.getNet<UserInfoNet>().NewSystemInfoListen();                    //监听跑马灯信息
        PlayerModel.Inst.GetAllGetIllustrateHero();
        CityFirstOccupyModel.Inst.Init();
    }

    /// <summary>
    /// Each step from here on passes the next step as its completion callback.
    /// </summary>
    void GetUserExtraInfo()
    {
        GameNetBase.getNet<UserInfoNet>().GetUserExtraInfo(GetUserAfterExtraInfo);  //取得用户额外信息
    }
    void GetUserAfterExtraInfo()
    {
        GameNetBase.getNet<UserInfoNet>().GetUserAfterExtraInfo(GetStore);         //取得用户组队信息，避免影响登陆加载速度故延时
    }
    /// <summary>
    /// Requests the mall, VIP and cross battle mall shops one after another; the shop data passed
    /// to the callbacks is not used here.
    /// </summary>
    void GetStore()
    {
        ShopModel.Instance.OnGetShopInfoFromServer(Def.ShopType.Mall, (ShopData mallShop) =>
        {
            ShopModel.Instance.OnGetShopInfoFromServer(Def.ShopType.VIP, (ShopData vipShop) =>
            {
                ShopModel.Instance.OnGetShopInfoFromServer(Def.ShopType.CrossBattleMall, (ShopData crossBattleShop) =>
                {
                    GetSociatyCity();
                });
            });
        });
    }
    /// <summary>
    /// Players without a sociaty skip the city request and go straight to the imperial capital
    /// step.
    /// </summary>
    void GetSociatyCity()
    {
        if (SociatySystemModel.Inst.HasSociaty())
        {
            GameNetBase.getNet<SociatySystemNet>().GetCity(GetImpeiralCapitalInfo);
        }
        else
        {
            GetImpeiralCapitalInfo();
        }
    }
    void GetImpeiralCapitalInfo()
    {
        ImperialCapitalModel.Instance.SendGetImperialCapitalInfo(GetMysteriousShopInfo);
    }
    void GetMysteriousShopInfo()
    {
        MysteriousShopModel.Instance.SendGetMysteriousShopInfo(GetOtherServerMapData);
    }
    void GetOtherServerMapData()
    {
        GameNetBase.getNet<MapNet>().GetOtherServerMapData(GetCrossServerInfo);
    }
    /// <summary>
    /// Only the in-server case fetches build UI, view area and spy info; otherwise loading ends
    /// here.
    /// </summary>
    void GetCrossServerInfo()
    {
        if (CrossBattleModel.Inst.IsInServer)
        {
            GetBuildUiInfoFunc();
        }
        else
        {
            OnAllComplete();
        }
    }

    void GetBuildUiInfoFunc()
    {
        // Requests build UI info with the argument 1, then the view area info.
        GameNetBase.getNet<MapBuildingNet>().GetBuildUiInfo(1, GetMapViewAreaInfo);
    }

    void GetMapViewAreaInfo()
    {
        GameNetBase.getNet<MapCrossServerNet>().GetViewAreaInfo(GetSpyInfo);
    }

    void GetSpyInfo()
    {
        GameNetBase.getNet<MapCrossServerNet>().GetRecruitSpyInfo(OnAllComplete);
    }
    /// <summary>
    /// Registers the listeners that rely on the loaded data, then invokes the stored callback; task
    /// initialisation, the RefreshTaskModel event, first-week info and function data come after it,
    /// so callback code runs before tasks are initialised.
    /// </summary>
    void OnAllComplete()
    {
        GameNetBase.getNet<UserInfoNet>().UserRechargeListen();                  //监听充值
        GameNetBase.getNet<UserInfoNet>().UserFirstRechargeStateUpdateListen();  //监听玩家首充状态

        GameNetBase.getNet<MailNet>().RegisterMailBroadcast();                   //监听邮件信息
        GameNetBase.getNet<BattleReportNet>().RegisterBattleReportBroadcast();   //监听战报信息

        GameNetBase.getNet<FormationNet>().GarrisonAddFriendArmyListen();        //监听军队驻防
        GameNetBase.getNet<FormationNet>().GarrisonRemoveFriendArmyListen();     //监听军队遣返
        GameNetBase.getNet<FormationNet>().GarrisonDownArmyListen();             //驻防军队
        GameNetBase.getNet<FormationNet>().GarrisonAutoAddSoilder();             //驻防自动补充
        GameNetBase.getNet<FormationNet>().GarrisonChange();                     //驻防军队变化
        GameNetBase.getNet<SociatySystemNet>().RegistSociatyBroadcast();         //监听公会

        GameNetBase.getNet<CrossBattleNet>().BroadcastStateChange();             // 监听战区信息变化
        GameNetBase.getNet<CrossBattleNet>().MapEventStateChange();              // 监听战区地图事件额变化

        GameNetBase.getNet<FetterNet>().RegistBroadcast();                       //监听羁绊

        GameNetBase.getNet<ChatNet>().ChatInfoListner();                         //监听聊天
        GameNetBase.getNet<ChatNet>().ChatLimitListner();                        //监听聊天限制
        GameNetBase.getNet<MapNet>().AddMapArmyStateListen();                    //监听军队状态改变
        GameNetBase.getNet<MapNet>().AddOtherMapArmyStateListen();               //监听他人军队状态改变
        GameNetBase.getNet<MapNet>().MapArmyFightResultListen();                 //监听军队战斗结果
        GameNetBase.getNet<MapNet>().MapArmyGoBackListen();                      //监听军队返回

        GameNetBase.getNet<MapNet>().MapStationOverListen();                     //监听军队行动结束
        GameNetBase.getNet<MapNet>().MapChangeListen();
        GameNetBase.getNet<ShopNet>().OnShopChange();                            //监听商店信息
        GameNetBase.getNet<MapNet>().MineCityPointChangeListen();                //监听领地信息
        GameNetBase.getNet<MapNet>().MapResChangeListen();                       //监听城市资源

        GameNetBase.getNet<MapTownNet>().MapCityChangeListen();                  //监听城市信息
        GameNetBase.getNet<MapTownNet>().MapCityStateChangeListen();             //监听城市信息
        GameNetBase.getNet<MapTownNet>().MapCityExpChangeListen();               //监听城市属性信息
        GameNetBase.getNet<MapTownNet>().MapCityHpChangeListen();                //监听城市属性信息

        GameNetBase.getNet<UserInfoNet>().BroadcastListen();                     //监听世界广播消息 全局之类消息
        GameNetBase.getNet<UserInfoNet>().HornInfoListen();                      //监听喇叭信息
        GameNetBase.getNet<UserInfoNet>().GmKeyListen();                         //监听Gm
        GameNetBase.getNet<UserInfoNet>().FeatsChangeListen();                   //监听功勋改变
        GameNetBase.getNet<UserInfoNet>().OfficialChangeListen();                //监听官职改变

        GameNetBase.getNet<FirstWeekNet>().TaskChangeForServer();                //监听任务数量改变

        GameNetBase.getNet<MapNet>().MapCityBePlunderListener();                 //监听掠夺
        GameNetBase.getNet<MapNet>().MapCityGetAwardListener();                  //监听领取奖励

        GameNetBase.getNet<ActivityNet>().RegistActivityBroadcast();             //监听活动
        GameNetBase.getNet<LimitTimeHelpGiftNet>().RegistActivityBroadcast();    //监听时限助力活动

        GameNetBase.getNet<MonarchNet>().MonarchKingChangeListen();              //监听皇帝身份变动
        GameNetBase.getNet<MonarchNet>().CorpsPoliceChangeListen();              //监听兵团警备变动
        GameNetBase.getNet<MonarchNet>().CountryPoliceChangeListen();            //监听国家警备变动
        GameNetBase.getNet<MonarchNet>().OfficialChangeListen();                 //监听官职变动

        GameNetBase.getNet<MapBuildingNet>().RegistMapBuildingBroadcast();       //监听建造中建筑
        GameNetBase.getNet<ImperialCapitalNet>().ImperialCapitalStateChangeListen();
        
        GameNetBase.getNet<SociatySystemNet>().ListeningSociatyNameChange();       //监听兵团名字改变

        GameNetBase.getNet<MapNet>().ListenDonateMax();     //监听捐献达到上限


        GameNetBase.getNet<MapCrossServerNet>().OnViewAreaInfoAdd();
        GameNetBase.getNet<MapCrossServerNet>().OnViewAreaInfoDel();
        GameNetBase.getNet<MapCrossServerNet>().OnSpyStationChange();
        callBack.Invoke();

        TaskSystemModel.Inst.Init();
        // Dispatched after TaskSystemModel.Init so listeners refresh against the initialised
        // model.
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        GameNetBase.getNet<FirstWeekNet>().GetInfo();
        FunctionModel.Instance.InitData();
    }
}
