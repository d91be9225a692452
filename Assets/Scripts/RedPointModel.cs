/*
 * Gathers the client's red-point logic in one singleton. It listens on Main.Inst.GlobalEvent for
 * gameplay changes and turns each one into eNameUI.RedPoint_Update broadcasts naming the
 * RedPointType nodes whose mark may have changed. Some broadcasts also carry a building sid or an
 * activity script name as a second payload. The constructor subscribes everything through Init,
 * and Dispose removes those handlers and clears the singleton, so the next Instance read starts a
 * fresh subscription. The rest is a set of public query methods that return a bool, a count or a
 * numeric bubble code for one node, mostly by reading other models and managers.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using System.Linq;

/// <summary>
/// Each member names one red-point node that the handlers below broadcast. Apart from None, values
/// are implicit and follow declaration order starting at 0. Inserting a member in the middle
/// therefore renumbers every member after it, which matters to anything that stores or compares the
/// numeric value.
/// </summary>
public enum RedPointType
{
    MsgQueue_InternalAffairs,       //消息队列_内政队列红点
    MsgQueue_Formation,             //消息队列_出征队列红点
    MsgQueue_Others,                //消息队列_其他队列红点

    MainView_Up_Bottom,             //主界面左上按钮集中红点
    MainView_Bottom,                //主界面下面按钮集中红点

    BuildingBubble_Altar,           //建筑上方气泡红点，祭坛
    BuildingBubble_Barrack,         //建筑上方气泡红点，兵营
    BuildingBubble_DefensiveWall,   //建筑上方气泡红点，城防
    BuildingBubble_Invalides,       //建筑上方气泡红点，荣军处
    BuildingBubble_LordMansion,     //建筑上方气泡红点，领主府
    BuildingBubble_Market,          //建筑上方气泡红点，市场
    BuildingBubble_Strategy,        //建筑上方气泡红点，谋略院
    BuildingBubble_Technology,      //建筑上方气泡红点，科技院
    BuildingBubble_Armament,        //建筑上方气泡红点，武器库
    BuildingBubble_TreasureMaterial,//建筑上方气泡红点，材料炼成
    BuildingBubble_Treasury,        //建筑上方气泡红点，宝库
    BuildingBubble_WareHouse,       //建筑上方气泡红点，仓库
    BuildingBubble_WeaponFactory,   //建筑上方气泡红点，战争工坊
    BuildingBubble_Resource,        //建筑上方气泡红点，资源建筑
    BuildingBubble_WineShop,        //建筑上方气泡红点，酒馆
    TreasureIllustrate,             //新密宝图鉴红点
    TreasureIllustrate_Treaure,     //新密宝图鉴红点，单个宝物

    Mail_All,       // 邮件红点_总红点
    Mail_Normal,       //  邮件红点_普通邮件
    Mail_System,        // 邮件红点_系统邮件
    Mail_BattleReport,     //  邮件红点_战报邮件

    Wisdom_All,     //智慧典籍界面，总红点
    Wisdom_Type,        //智慧典籍界面，类型红点
    Wisdom,         // 智慧红点（单个智慧）

    Task_All,       //任务系统界面，总红点
    Task_Active,        //任务系统界面，活动任务红点
    Task_Daily,         //任务系统界面，日常任务红点
    Task_Main,      // 任务系统界面，主线任务红点
    Task_Sociaty,       // 任务系统界面，军团任务红点

    Item_HeroPart,      //物品红点，卡牌碎片
    Item_HeroPart_All,      //物品红点，卡牌碎片总红点
    Item_EquipPart,     //物品红点，装备碎片
    Item_EquipPart_All,     //物品红点，装备碎片总红点
    Item_Treasure_Blueprint_Part_All,//物品红点，宝物图纸碎片总红点


    MainView_Up,
    MainView_Up_Left,       //左
    MainView_Up_Right,      //右

    MainView_Center,        //中
    MainView_Down,          //下
    MainView_Down_Left,     //左
    MainView_Down_Right,    //右

    MainView_Hero,//顾名思义，武将系统

    PlayerInfo,//玩家信息
    Official_Salary,//爵位俸禄
    LoardMansion,//领主府
    WisdomAll,//智慧总

    LoardMansionAll,//领主府总   

    TheMarketMall,//市场商城

    WineShop,   //酒馆

    WineShopRecuit,//酒馆招募

    WineShopGLRecuit,//宫里面的年青人招募

    MainSociatySupport,    //主界面点击军团求助按钮
    LimitTimeGift,           //限时礼包
    LimitTimeHelpGift,       //限时求助礼包

    LevelAwardAll,      //通关奖励总红点（『关卡标志』主界面）
    LevelAward_Before,  //通关奖励总红点（『关卡』界面｜小星）
    LevelAward_Purgatory,  //地狱关卡宝箱
    LevelAward_After,   //通关奖励总红点（『关卡』界面｜大星）
    LevelAward_CellBox, //通关奖励总红点（『关卡』界面｜宝箱）

    MsgQuene_All, //消息队列总红点

    QueueForm_All,//阵型总红点
    QueueForm_BuildingAdd,//阵型总红点添加武将
    QueueForm_MainArmament,//阵型武将换装备
    QueueForm_Clan,//阵型武将换连气
    QueueForm_AssistArmament,//阵型武将副排换兵法
    QueueForm_DeputyArmament,//阵型武将副排换装备


    #region 功能开启等级刚开启时的红点 （一个storke 周围的指引）
    //阵型
    GuideOnMsgQue_All,//阵型总红点
    GuideOn_Formation_Open,//阵型功能解锁
    GuideOn_EquipIsFullMainView,//当主将的装备池装备满了 (主界面)
    GuideOn_EquipIsFullFormationPanel,//当主将的装备池装备满了 （阵型界面）
    GuideOn_ArmamentCanWearMainView,////当主将未穿戴兵器还有兵器能穿 (主界面)
    GuideOn_ArmamentCanWearFormationPanel,////当主将未穿戴兵器还有兵器能穿 （阵型界面）
    GuideOn_StrategyCanWearMainView,//当主将谋略池未穿戴谋略且还有谋略能穿(主界面)
    GuideOn_StrategyCanWearFormationPanel,//当主将谋略池未穿戴谋略且还有谋略能穿（阵型界面）

    GuideOn_AssisInQueueCanReplaceMain,//当军师在阵上且副将可替换主将 (主界面)
    GuideOn_AssisInQueueCanReplaceFormationPanel,//当军师在阵上且副将可替换主将 (阵型界面)
    //战法
    GuideOn_Strategy_Open,//排兵布阵功能解锁
    GuideOn_AssistHasBetterEquipMainView,//副将有可直接更换的装备,(主界面)
    GuideOn_AssistHasBetterEquipFormationPanel,//副将有可直接更换的装备,（阵型界面）
    //同步军团求助红点
    Formatioon_HasCanWearMainArmament,//主界面上有兵器显示红点 判断与cs89CanWearMainArmament的区别
    GuideOn_Strategy_HasCanWearEquipMainView,//主界面上有装备显示红点
    #endregion

    SignIn_Data,         //签到红点（签到请求回来的数据）
    SignIn_MainView,         //签到红点（主界面）

    Activity,         //活动总红点（单个活动）
    Activity_Main,      //活动（主界面 总红点）
    WorshipMc,          //武将祭拜（特殊处理）
    WorshipFree_ByType,  //祭拜（每种类型的红点）

    Formation_All,      //阵型总红点
    Formation_Army,     //阵兵红点
    Formation_Treasure, //宝物红点
    Formation_Assist,   //副将（没装备主武将）
    Formation_Assist_Mercenary,   //傭兵（『资源收集』界面）
    Formation_Assist_Quartermaster,   //军需官（『资源收集』界面）
    Formation_War,     //阵兵（有更好的能替换）
    Formation_BlackMarket,      //黑市（『军团红点』主界面）
    Formation_Fight,    //（『关卡界面』别人助阵 主界面）
    Formation_Fight_ShopNot,//（『关卡界面』别人助阵并且皇都有伏击 主界面）
    Formation_Intercept,//（『关卡界面』别人助阵并且皇都被截杀 主界面）
    Formation_AssistNonpulsion,//辅助位未激活
    Formation_Auxiliary_Up,//异兽装备
    Formation_Explore_Cross,//（『探索｜勘探｜跨服刺探』主界面）

    ImperialCapital_Fight,                  //皇都争霸-宝座之战红点
    ImperialCapital_Shop,                  //皇都争霸-皇都特惠店红点

    MoneyTitle4BuyBtn,                      //头部黄豆黑市按钮（跨服显示）
    CheckMapCrossServerSpy,                 //跨服刺探阵型编辑红点
    CrossBattleRank,                        //跨服战排行榜图片红点
    CrossBattleView,                        //跨服战结束按钮红点

    Level_AddCount,    //关卡增加挑战次数
    Level_MainView,     //『关卡』主界面
    Level_Difficulty,   //『关卡』难度选择界面
    Level_Purgatory,    //『关卡』地狱界面

    Hero_All,    //『武将』右上红点
    Hero_MainView,   //『武将』
    Hero_Equip_Tag, //『武将』右边-- 装备
    Hero_Equip_Pos, //『武将』装备详情---穿戴绑定按钮--穿戴装备
    Hero_RiseStar_Tag,  //『武将』右边--升星
    Hero_RiseStager_Tag,    //『武将』右边--升阶
    Hero_Treasure_Tag,  //『武将』右边--宝物
    Hero_RiseStage_Op,  //『武将』界面右下进行升阶操作
    Hero_RiseStage_StageCell,   //『武将』界面阶的指定小格子
    Hero_SpecHero,  //武将，指定武将在阵上（『战争阵图』主界面）
    Chat_MainView,  //聊天太长（主界面）
    ChangeCountry,//切换国家

    Union_MainView, //『军团』主界面
    Union_Invitation,   //『军团』招募列表
    Union_UntreatedApply,   //『军团』未处理的申请
    Union_City, //『军团』城池（主界面）
    Union_AttackCity, //『军团』宣战城池（主界面）
    Union_DefenceCity, //『军团』防守城池（主界面）
    Union_MapBuilding, //『军团』地图建筑（主界面）
    Union_Basic,    //『军团』基本信息（主界面）
    Union_Notice_Private,   //『军团』主界面军团基本信息---私有通知
    Union_Notice_Public,    //『军团』主界面军团基本信息---公共通知
    Union_Help,         //『军团』主界面--求助（军团基本信息的总红点，非最线的求助按钮）
    Union_Salary,       //『军团』主界面--军团俸禄
    SociatyAlly_Manage,      //『军团-盟军-管理』主界面（总红点）
    SociatyAlly_Invite,//『军团-盟军-邀请』主界面

    Monarch,            //君主红点

    Activity_Sid,     //活动sid对应的红点
    Capical_Event_Main,             //国事主界面红点
    Capical_Event_AllCapical,      //国事总界面红点

    TempQueue_MainView,//临时队列红点
    TempQueue_Builing,//临时队列内的建筑红点

    WineShop_HeroIllustrateView,    //酒馆卡牌图鉴界面
    WineShop_HeroIllustrateView_Attr,    //酒馆卡牌图鉴界面属性红点

    FirstWeekActivity_All, // 七日活动红点
    FirstWeekActivity_Day, // 七日活动具体哪一天的红点
    FirstWeekActivity_Type,    // 七日活动具体哪一类型红点 ，，， 由ShowPanelType 和 天数两方面定义
    MarketMall,//市场
    RewardTroopAward,   //兵力领取红点
    WorshipOnce,    //【军团祭拜】每个类型祭拜
    LimitTimeRecruit, // 限时招募
    QuickQueueMilitary,  // 免费快速队列伤兵里的红点
    Formation_AuxiliaryOne,       //所有出征队列收兵选择中的一个阵型的所有格子是否有可替换的
    CheckFormationEntangle,       //核对骑兵是否是被缠绕队列
    SociatyAgree,   //同意军团联盟邀请红点
    SociatyAllyInvite,  // 审批联盟邀请
    NewRedPoint,

    BlackDealer_TeShuRedPoint_MainView,//符我心，图标闪烁

    MysteriousShop,                      //神秘商店红点

    LevelAward_ChestIcon,//关卡奖励的红点
    QuestionReward,//军团战答题活动奖励领取

    HeroWindowLeft_SpecHero,    //武将界面左侧，指定武将
    BuildingBubble_Mintage,     //建筑上方气泡红点，铸币厂
    MapTownTask,                //城镇任务红点
    GrowUpFund_Award,           //成长基金奖励红点
    /// <summary>
    /// These members share lines but still take consecutive implicit values, left to right,
    /// following GrowUpFund_Award.
    /// </summary>
    FirstJoinSociaty, Union_HeaderOffline, SociatyAlly_Seed, Item_Treasure_Blueprint_Part, Hero_Mount_Tag, WineShop_TreasureIllstrateView,
    Formation_Strategy, Formation_SpecFormate, Formation_Armament,
    Chat_World, Chat_Country, Chat_Union, Chat_Private, Chat_Private_Player, Chat_Cross,
    /// <summary>
    /// None is the only member with an explicit value, and -1 keeps it clear of the implicit range
    /// that starts at 0.
    /// </summary>
    None = -1,
}

/// <summary>
/// Dispose overrides the ModelBase version and calls it before detaching this class's own handlers.
/// </summary>
public class RedPointModel : ModelBase
{
    /// <summary>
    /// Holds the lazily built singleton. Dispose sets it back to null, so a later Instance read
    /// builds a new model that subscribes again.
    /// </summary>
    private static RedPointModel m_Instance = null;
    /// <summary>
    /// Lazy getter without locking, so it relies on single-threaded access. The first read runs the
    /// constructor and therefore every subscription in Init.
    /// </summary>
    public static RedPointModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new RedPointModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Subscribing here means the model receives events from the moment it exists. Because the
    /// constructor is public, an instance made with new also registers its own set of handlers.
    /// </summary>
    public RedPointModel()
    {
        Init();
    }

    /// <summary>
    /// Handlers read args by position and cast them directly, so each sender must box exactly the
    /// types the handler unboxes. Some events are wired to two handlers, and both run for a single
    /// dispatch.
    /// </summary>
    public void Init()
    {
        Main.Inst.GlobalEvent.AddEvent(eName.ShowMailCount, OnReceiveMailUpdate);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnReceiveMsgQueueUpdate);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, OnReceiveMsgQueueTimeOver);
        Main.Inst.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, OnReceiveTaskUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, OnReceiveItemUpdate);//物品删除
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, OnReceiveItemUpdate);//物品添加

        Main.Inst.GlobalEvent.AddEvent(eNameUI.ChatView_MsgUpdate, OnReceiveChatMsgUpdate);//收到聊天消息
        Main.Inst.GlobalEvent.AddEvent(eNameUI.ChatView_ClearUnread, OnReceiveChatMsgUpdate);//收到聊天消息(删除最大信息数上限的消息)

        Main.Inst.GlobalEvent.AddEvent(eNameUI.SociatySystem_Invatation, OnReceiveUnionInvatationUpdate);//收到军团的邀请
        Main.Inst.GlobalEvent.AddEvent(eNameUI.SociatySystem_UntreatedApply, OnReceiveUnionUntreatedApplicationUpdate);//收到军团的邀请

        Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, OnReceivePlayerLvUpdate); // 等级改变
        Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate); //阵位更改

        Main.Inst.GlobalEvent.AddEvent(eNameUI.WorshipView_Execuse, OnReceiveWorshipUpdate); //祭拜

        Main.Inst.GlobalEvent.AddEvent(eName.OnInvalidesUpdate, OnRecieveInvalidesUpdate);//收兵改变

        Main.Inst.GlobalEvent.AddEvent(eNameUI.Garrison_FriendUpdate, OnReceiveGarrisonFriendUpdate);

        Main.Inst.GlobalEvent.AddEvent(BuildingStateChange.LVChange, OnReceiveBuildingLvChange);

        Main.Inst.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveQueueReachVipFreeTime);

        Main.Inst.GlobalEvent.AddEvent(eName.SelfAskSoiciayHelpDataChange, OnReceiveSociatyHelpDataChange);

        // Second subscriber to QueueChange after OnReceiveMsgQueueUpdate. Its handler also reads
        // args[1] as a boxed long, so every QueueChange payload needs an MSGQueueType at index 0
        // and a long sid at index 1.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnReceiveQueueReachVipFreeTime);

        // VIP level changes and joining or leaving a sociaty all go to one handler, because the
        // building bubble codes depend on VipCanFreeSpeedTime and on HasSociaty.
        Main.Inst.GlobalEvent.AddEvent(eName.VipLVChange, OnReceiveVipFreeTimeChange);
        Main.Inst.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, OnReceiveVipFreeTimeChange);
        Main.Inst.GlobalEvent.AddEvent(eName.SociatyQuitSuccessfully, OnReceiveVipFreeTimeChange);

        Main.Inst.GlobalEvent.AddEvent(eName.OnShopCheck, OnReceiveShopCheck);//商店状态改变
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshFirstWeeksTaskPanel, OnReceiveFirsrWeekTaskCheck);//新手训练营奖励领取

        // OnFormationUpdate is also wired to OnReceiveFormationUpdate above, so one formation
        // change refreshes both the formation marks and, through OnReceiveFormationUpdata, the
        // task marks.
        Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveFormationUpdata);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.Level_AwardUpdate, OnReceiveLevelAwardUpdate);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.SignIn_Update, OnReceiveSignInUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, OnReceiveResUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.WineShopFreeEvent, OnReceiveWinShopChek);//酒馆免费的状态改变

        Main.Inst.GlobalEvent.AddEvent(eName.LordMansionOfficeUpdate, OnReceiveLordMansionUpdate);//领主府官职任命的状态改变

        Main.Inst.GlobalEvent.AddEvent(eName.GrowUpFundUpdate, OnReceiveGrowUpFundUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.ActivityRedPointUpdate, OnReceiveActivityUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.RewardTheTroopsRedPoint, OnReceiveActivityAwardTroopUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.AddActivity, OnReceiveActivityAdd);
        Main.Inst.GlobalEvent.AddEvent(eName.DeletActivity, OnReceiveActivityDel);
        Main.Inst.GlobalEvent.AddEvent(eName.ActivityGetAward, OnReceiveActivityGetAward);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.ArmamentView_Upgrade, OnReceiveArmamentUpgradeFinish);

        Main.Inst.GlobalEvent.AddEvent(eName.CapicalEvent_Change, OnReceiveCapitalEventChange);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroIllutrateGetNewHero, OnReceiveHeroIllutrateUpdate);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroIllustrateGetNewHeroAttr, OnReceiveHeroIllutrate_Attr_Update);
        Main.Inst.GlobalEvent.AddEvent(eName.SociatyNoticeUpdate, OnReceiveUnion_Notice_Update);

        Main.Inst.GlobalEvent.AddEvent(eName.SociatyDefenceCityUpdate, OnReceiveUnion_City_DefenceUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.MapBuildingUpdate, OnReceiveUnion_MapCity_DefenceUpdate);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.TempQueue_RedPointUpdate, OnReceiveTempQueue_Update);

        Main.Inst.GlobalEvent.AddEvent(eName.MonarchUpdate, OnReceiveMonarchRedPointUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.HasOtherSociatySupportChange, OnReceiveUnionSupporttUpdate);

        Main.Inst.GlobalEvent.AddEvent(eName.Recharge_MonthCardUpdate, UpdateMonthCard);

        Main.Inst.GlobalEvent.AddEvent(eName.Recharge_GetAward, UpdateFirstRecharge);

        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, UpdateFirstRecharge);

        Main.Inst.GlobalEvent.AddEvent(eName.HasMainViewRedHelpChange, UpdateMainSociatySupport);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.LimitTimeGift_Update, UpdateLimitTimeGift);

        Main.Inst.GlobalEvent.AddEvent(eName.SociatyGetPositionAward, OnReceiveSociatyGetPositionAward);

        Main.Inst.GlobalEvent.AddEvent(eName.RiseStage, OnReceiveRoleStageUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.RoleStageCellUpdate, OnReceiveRoleStageCellUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.OnFunctionUpdate, OnReceiveFunctionOpen);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.OpenTreasureIllustrate, OnReceiveOpenTreasureIllustrate);
        // The treasure illustration node is refreshed from three sources (function unlock, opening
        // the illustration, GM key change), because CheckTreasureIllustrate_HasLooked reads a
        // function-open flag and a stored looked flag.
        Main.Inst.GlobalEvent.AddEvent(eName.GMkeyChange, OnReceiveGMKeyChange);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.ImperialCapital_RedPointUpdate, OnReceiveImperialCapitalRedPointUpdate);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.Level_Purgatory_Open, OnReceiveLevelPurgatoryOpen);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.Level_Purgatory_Open, OnReceiveLevelPurgatoryOpen);
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnReceiveAcrossDay);

        //武将界面改变
        Main.Inst.GlobalEvent.AddEvent(eName.RoleLevelUp, OnReceiveRoleLevelUp);

        Main.Inst.GlobalEvent.AddEvent(eName.SociatyAllyInvite, OnSociatyAllyInvite);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.ChangeCountry_Open, OnReceiveChangeCountryOpen);
        Main.Inst.GlobalEvent.AddEvent(eName.WineShop_ActivityUpdate, OnReceiveWineShopActivityUpdate);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.MysteriousShop_RedPointUpdate, OnReceiveMysteriousShopPointUpdate);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.MoneyTitle4BuyBtn, OnReceiveMoneyTitle4BuyBtnPointUpdate);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CrossBattleRank_RedPointUpdate, OnReceiveCrossBattleRankPointUpdate);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CrossBattleView_RedPointUpdate, OnReceiveCrossBattleViewPointUpdate);
    }

    /// <summary>
    /// Each RemoveEvent pairs an event name with the same method group that was added. The removal
    /// only finds a handler when both the name and the method match what Init registered.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        Main.Inst.GlobalEvent.RemoveEvent(eName.ShowMailCount, OnReceiveMailUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnReceiveMsgQueueUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnReceiveMsgQueueTimeOver);
        Main.Inst.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, OnReceiveTaskUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, OnReceiveItemUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, OnReceiveItemUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ChatView_MsgUpdate, OnReceiveChatMsgUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ChatView_ClearUnread, OnReceiveChatMsgUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SociatySystem_Invatation, OnReceiveUnionInvatationUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SociatySystem_UntreatedApply, OnReceiveUnionUntreatedApplicationUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.WorshipView_Execuse, OnReceiveWorshipUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnInvalidesUpdate, OnRecieveInvalidesUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.Garrison_FriendUpdate, OnReceiveGarrisonFriendUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(BuildingStateChange.LVChange, OnReceiveBuildingLvChange);

        Main.Inst.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveQueueReachVipFreeTime);

        Main.Inst.GlobalEvent.RemoveEvent(eName.SelfAskSoiciayHelpDataChange, OnReceiveSociatyHelpDataChange);

        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnReceiveQueueReachVipFreeTime);

        Main.Inst.GlobalEvent.RemoveEvent(eName.VipLVChange, OnReceiveVipFreeTimeChange);
        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, OnReceiveVipFreeTimeChange);
        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyQuitSuccessfully, OnReceiveVipFreeTimeChange);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnShopCheck, OnReceiveShopCheck);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshFirstWeeksTaskPanel, OnReceiveFirsrWeekTaskCheck);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveFormationUpdata);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.Level_AwardUpdate, OnReceiveLevelAwardUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SignIn_Update, OnReceiveSignInUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnReceiveResUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.WineShopFreeEvent, OnReceiveWinShopChek);


        Main.Inst.GlobalEvent.RemoveEvent(eName.LordMansionOfficeUpdate, OnReceiveLordMansionUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.GrowUpFundUpdate, OnReceiveGrowUpFundUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.ActivityRedPointUpdate, OnReceiveActivityUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.AddActivity, OnReceiveActivityAdd);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ActivityGetAward, OnReceiveActivityGetAward);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ArmamentView_Upgrade, OnReceiveArmamentUpgradeFinish);

        Main.Inst.GlobalEvent.RemoveEvent(eName.CapicalEvent_Change, OnReceiveCapitalEventChange);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroIllutrateGetNewHero, OnReceiveHeroIllutrateUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroIllustrateGetNewHeroAttr, OnReceiveHeroIllutrate_Attr_Update);

        Main.Inst.GlobalEvent.RemoveEvent(eName.RewardTheTroopsRedPoint, OnReceiveActivityAwardTroopUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyNoticeUpdate, OnReceiveUnion_Notice_Update);

        Main.Inst.GlobalEvent.RemoveEvent(eName.MapBuildingUpdate, OnReceiveUnion_MapCity_DefenceUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyDefenceCityUpdate, OnReceiveUnion_City_DefenceUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.TempQueue_RedPointUpdate, OnReceiveTempQueue_Update);

        Main.Inst.GlobalEvent.RemoveEvent(eName.MonarchUpdate, OnReceiveMonarchRedPointUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.HasOtherSociatySupportChange, OnReceiveUnionSupporttUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_MonthCardUpdate, UpdateMonthCard);

        Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_GetAward, UpdateFirstRecharge);

        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, UpdateFirstRecharge);

        Main.Inst.GlobalEvent.RemoveEvent(eName.HasMainViewRedHelpChange, UpdateMainSociatySupport);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.LimitTimeGift_Update, UpdateLimitTimeGift);

        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyGetPositionAward, OnReceiveSociatyGetPositionAward);

        Main.Inst.GlobalEvent.RemoveEvent(eName.RiseStage, OnReceiveRoleStageUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RoleStageCellUpdate, OnReceiveRoleStageCellUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnFunctionUpdate, OnReceiveFunctionOpen);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OpenTreasureIllustrate, OnReceiveOpenTreasureIllustrate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.GMkeyChange, OnReceiveGMKeyChange);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ImperialCapital_RedPointUpdate, OnReceiveImperialCapitalRedPointUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.Level_Purgatory_Open, OnReceiveLevelPurgatoryOpen);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnReceiveAcrossDay);

        Main.Inst.GlobalEvent.RemoveEvent(eName.DeletActivity, OnReceiveActivityDel);

        //武将界面改变
        Main.Inst.GlobalEvent.RemoveEvent(eName.RoleLevelUp, OnReceiveRoleLevelUp);
        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyAllyInvite, OnSociatyAllyInvite);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ChangeCountry_Open, OnReceiveChangeCountryOpen);
        Main.Inst.GlobalEvent.RemoveEvent(eName.WineShop_ActivityUpdate, OnReceiveWineShopActivityUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MoneyTitle4BuyBtn, OnReceiveMoneyTitle4BuyBtnPointUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MysteriousShop_RedPointUpdate, OnReceiveMysteriousShopPointUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CrossBattleRank_RedPointUpdate, OnReceiveCrossBattleRankPointUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CrossBattleView_RedPointUpdate, OnReceiveCrossBattleViewPointUpdate);

        // Clearing the static field lets the next Instance read construct and subscribe a new
        // model instead of returning the disposed one.
        m_Instance = null;
    }

    /// <summary>
    /// Refreshes every hero node that rise-stage state feeds, from the operation button and the
    /// stage cells up to the Hero_All and Hero_MainView aggregates. The args payload is not read.
    /// </summary>
    private void OnReceiveRoleStageUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Hero_RiseStage_Op);
        DispatchRedPointUpdate(RedPointType.Hero_RiseStage_StageCell);
        DispatchRedPointUpdate(RedPointType.Hero_RiseStager_Tag);
        DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
        DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
        DispatchRedPointUpdate(RedPointType.Hero_All);
        DispatchRedPointUpdate(RedPointType.Hero_MainView);
    }

    /// <summary>
    /// Dispatches the same seven nodes as OnReceiveRoleStageUpdate, with two of them in swapped
    /// order. Activating one stage cell affects the same aggregate marks as a full stage rise.
    /// </summary>
    private void OnReceiveRoleStageCellUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Hero_RiseStage_Op);
        DispatchRedPointUpdate(RedPointType.Hero_RiseStage_StageCell);
        DispatchRedPointUpdate(RedPointType.Hero_RiseStager_Tag);
        DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
        DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
        DispatchRedPointUpdate(RedPointType.Hero_All);
        DispatchRedPointUpdate(RedPointType.Hero_MainView);
    }

    /// <summary>
    /// Money and iron changes trigger the same hero refresh, since rise-star and strengthen checks
    /// can depend on either resource.
    /// </summary>
    private void OnReceiveResUpdate(params object[] arg)
    {
        // args[0] must be a boxed ResType. Unboxing a value of any other type throws here.
        ResType resType = (ResType)arg[0];
        if (resType == ResType.Res_Money)
        {
            DispatchRedPointUpdate(RedPointType.Hero_All);
            DispatchRedPointUpdate(RedPointType.Hero_MainView);
            DispatchRedPointUpdate(RedPointType.Hero_RiseStar_Tag);
            DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
            DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
            DispatchRedPointUpdate(RedPointType.MainView_Bottom);
        }
        else if (resType == ResType.Res_Iron)
        {
            DispatchRedPointUpdate(RedPointType.Hero_All);
            DispatchRedPointUpdate(RedPointType.Hero_MainView);
            DispatchRedPointUpdate(RedPointType.Hero_RiseStar_Tag);
            DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
            DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
            DispatchRedPointUpdate(RedPointType.MainView_Bottom);
        }
        else if (resType == ResType.Res_Wisdom)
        {
            // Wisdom changes only reach the PlayerInfo node. Any other ResType matches no branch
            // and dispatches nothing.
            OnReceivePlayerInfoTipUpdate();
        }
    }

    /// <summary>
    /// One mail count event refreshes the total and all three per-type mail nodes, which
    /// CheckMailAll and CheckMailByType answer from MailModel.
    /// </summary>
    private void OnReceiveMailUpdate(params object[] objs)
    {
        DispatchRedPointUpdate(RedPointType.Mail_All);
        DispatchRedPointUpdate(RedPointType.Mail_BattleReport);
        DispatchRedPointUpdate(RedPointType.Mail_Normal);
        DispatchRedPointUpdate(RedPointType.Mail_System);
    }

    /// <summary>
    /// Public, so other code calls it directly after wisdom state changes. It refreshes the single,
    /// type and total wisdom nodes, then PlayerInfo.
    /// </summary>
    public void OnReceiveWisdomUpdate()
    {
        DispatchRedPointUpdate(RedPointType.Wisdom);
        DispatchRedPointUpdate(RedPointType.Wisdom_All);
        DispatchRedPointUpdate(RedPointType.Wisdom_Type);
        OnReceivePlayerInfoTipUpdate();
    }

    /// <summary>
    /// Salary state feeds both Official_Salary and PlayerInfo, because CheckPlayerInfoTip is built
    /// from CheckOfficialSalaryTip.
    /// </summary>
    public void OnReceiveOfficialUpdate()
    {
        DispatchRedPointUpdate(RedPointType.Official_Salary);
        OnReceivePlayerInfoTipUpdate();
    }

    /// <summary>
    /// Reuses the formation refresh for a level change. Calling without arguments passes an empty
    /// params array, which OnReceiveFormationUpdate never reads.
    /// </summary>
    private void OnReceivePlayerLvUpdate(params object[] args)
    {
        OnReceiveFormationUpdate();
    }

    private void OnReceiveMsgQueueUpdate(params object[] args)
    {
        // args[0] must be a boxed MSGQueueType. The three queue-list nodes are refreshed for every
        // queue type, and then at most one building bubble is chosen by the branch below.
        MSGQueueType queueType = (MSGQueueType)args[0];
        DispatchRedPointUpdate(RedPointType.MsgQueue_InternalAffairs);
        DispatchRedPointUpdate(RedPointType.MsgQueue_Formation);
        DispatchRedPointUpdate(RedPointType.MsgQueue_Others);

        if (queueType == MSGQueueType.StrategyAcademy)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Strategy);
        }
        else if (queueType == MSGQueueType.Technology)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Technology);
        }
        else if (queueType == MSGQueueType.Armoury)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Armament);
        }
        else if (queueType == MSGQueueType.Invalides)
        {
            // Wounded-soldier queue changes also refresh QuickQueueMilitary, which
            // CheckQuickQueueMilitary derives from the same InvalidesModel state.
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Invalides);
            DispatchRedPointUpdate(RedPointType.QuickQueueMilitary);
        }
        else if (queueType == MSGQueueType.Barrack)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Barrack);
        }
        else if (queueType == MSGQueueType.Mintage)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Mintage);
        }
        else if (queueType == MSGQueueType.DefensiveWall)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_DefensiveWall);
        }
        else if (queueType == MSGQueueType.MapSpyRecruitQueue)
        {
            // The spy recruit queue maps to the cross-server spy node, whose check reads whether
            // recruiting is in progress. Queue types that no branch names get only the three
            // queue-list refreshes.
            DispatchRedPointUpdate(RedPointType.CheckMapCrossServerSpy);
        }
    }

    /// <summary>
    /// Reacts only to the mint queue timing out, because CheckBuildingBubbleMintage switches from 3
    /// to 4 when the first mint queue's LeftTime drops to 0 or below.
    /// </summary>
    private void OnReceiveMsgQueueTimeOver(params object[] args)
    {
        MSGQueueType queueType = (MSGQueueType)args[0];
        if (queueType == MSGQueueType.Mintage)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Mintage);
        }
    }

    private void OnReceiveBuildingLvChange(params object[] args)
    {
        // args[0] must be a boxed long. Unboxing straight to int would throw, so the value is
        // unboxed as long and then narrowed through int to BuildingSID.
        long sid = (long)args[0];
        BuildingSID buildingSid = (BuildingSID)(int)sid;
        if (buildingSid == BuildingSID.Altar)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Altar);
        }
        else if (buildingSid == BuildingSID.Barrack)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Barrack);
        }
        else if (buildingSid == BuildingSID.DefensiveWall)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_DefensiveWall);
        }
        else if (buildingSid == BuildingSID.Invalides)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Invalides);
        }
        else if (buildingSid == BuildingSID.LordMansion)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_LordMansion);
        }
        else if (buildingSid == BuildingSID.MarketPlace)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Market);
        }
        else if (buildingSid == BuildingSID.StrategyAcademy)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Strategy);
        }
        else if (buildingSid == BuildingSID.TechnologyAcademy)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Technology);
        }
        else if (buildingSid == BuildingSID.Armoury)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Armament);
        }
        else if (buildingSid == BuildingSID.Treasury)
        {
            // A treasury level change refreshes the treasure illustration, because
            // CheckTreasureIllustrate_HasLooked requires treasury level of at least 1. It also
            // refreshes the three level nodes.
            DispatchRedPointUpdate(RedPointType.TreasureIllustrate);
            DispatchRedPointUpdate(RedPointType.Level_Purgatory);
            DispatchRedPointUpdate(RedPointType.Level_Difficulty);
            DispatchRedPointUpdate(RedPointType.Level_MainView);
        }
        else if (buildingSid == BuildingSID.BlackMarket)
        {
            // A black market level change refreshes the level nodes but no building bubble.
            DispatchRedPointUpdate(RedPointType.Level_Purgatory);
            DispatchRedPointUpdate(RedPointType.Level_Difficulty);
            DispatchRedPointUpdate(RedPointType.Level_MainView);
        }
    }

    /// <summary>
    /// Opening purgatory refreshes its node together with the difficulty and level main-view nodes
    /// that include it; CheckLevelAward_MainView and the purgatory case of
    /// CheckLevelAward_Difficulty both read CheckShowPurgatoryLevelRedPoint.
    /// </summary>
    private void OnReceiveLevelPurgatoryOpen(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Level_Purgatory);
        DispatchRedPointUpdate(RedPointType.Level_Difficulty);
        DispatchRedPointUpdate(RedPointType.Level_MainView);
    }

    private void OnReceiveQueueReachVipFreeTime(params object[] args)
    {
        // Expects args[0] as a boxed MSGQueueType and args[1] as a boxed long sid. The sid only
        // counts when the queue type is BuildingUpgrade.
        MSGQueueType msgQueueType = (MSGQueueType)args[0];
        long sid = (long)args[1];
        BuildingSID buildingSid = (BuildingSID)(int)sid;
        // && binds tighter than ||, so each test reads "upgrade queue for this building" OR "this
        // building's own function queue". Example: (Mintage queue, any sid) and (BuildingUpgrade,
        // Mintage sid) both pick the mint bubble. The first matching branch wins.
        if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Mintage || msgQueueType == MSGQueueType.Mintage)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Mintage);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Barrack || msgQueueType == MSGQueueType.Barrack)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Barrack);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.DefensiveWall || msgQueueType == MSGQueueType.DefensiveWall)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_DefensiveWall);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Invalides || msgQueueType == MSGQueueType.Invalides)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Invalides);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.LordMansion)
        {
            // Lord mansion and warehouse have no function queue, so only their upgrade queue
            // reaches their bubbles.
            DispatchRedPointUpdate(RedPointType.BuildingBubble_LordMansion);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.WareHouse)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_WareHouse);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.StrategyAcademy || msgQueueType == MSGQueueType.StrategyAcademy)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Strategy);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.TechnologyAcademy || msgQueueType == MSGQueueType.Technology)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Technology);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Armoury || msgQueueType == MSGQueueType.Armoury)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Armament);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.BlackMarket || msgQueueType == MSGQueueType.TreasureMaterial)
        {
            // Black market upgrades and the TreasureMaterial queue share one bubble, and treasury
            // upgrades share theirs with the MakeTreasure queue.
            DispatchRedPointUpdate(RedPointType.BuildingBubble_TreasureMaterial);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Treasury || msgQueueType == MSGQueueType.MakeTreasure)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Treasury);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.WeaponFactory || msgQueueType == MSGQueueType.WeaponFactory)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_WeaponFactory);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && BuildingManager.Inst.IsResourceBuilding(buildingSid))
        {
            // Resource buildings share one RedPointType, so the sid travels as a second payload to
            // tell them apart.
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Resource, buildingSid);
        }
    }

    private void OnReceiveSociatyHelpDataChange(params object[] args)
    {
        // Branches the same way as OnReceiveQueueReachVipFreeTime, but this event's payload boxes
        // an int at index 0 (cast through int to the enum) and a plain int sid at index 1, not a
        // long.
        MSGQueueType msgQueueType = (MSGQueueType)(int)args[0];
        int sid = (int)args[1];
        BuildingSID buildingSid = (BuildingSID)sid;
        if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Mintage || msgQueueType == MSGQueueType.Mintage)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Mintage);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Barrack || msgQueueType == MSGQueueType.Barrack)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Barrack);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.DefensiveWall || msgQueueType == MSGQueueType.DefensiveWall)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_DefensiveWall);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Invalides || msgQueueType == MSGQueueType.Invalides)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Invalides);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.LordMansion)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_LordMansion);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.WareHouse)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_WareHouse);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.StrategyAcademy || msgQueueType == MSGQueueType.StrategyAcademy)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Strategy);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.TechnologyAcademy || msgQueueType == MSGQueueType.Technology)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Technology);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Armoury || msgQueueType == MSGQueueType.Armoury)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Armament);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.BlackMarket || msgQueueType == MSGQueueType.TreasureMaterial)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_TreasureMaterial);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.Treasury || msgQueueType == MSGQueueType.MakeTreasure)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Treasury);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && buildingSid == BuildingSID.WeaponFactory || msgQueueType == MSGQueueType.WeaponFactory)
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_WeaponFactory);
        }
        else if (msgQueueType == MSGQueueType.BuildingUpgrade && BuildingManager.Inst.IsResourceBuilding(buildingSid))
        {
            DispatchRedPointUpdate(RedPointType.BuildingBubble_Resource, buildingSid);
        }
    }

    /// <summary>
    /// Public and parameter-free in practice. It refreshes every building bubble whose code depends
    /// on VIP free speed-up time or on sociaty membership, since these inputs change for all
    /// buildings at once.
    /// </summary>
    public void OnReceiveVipFreeTimeChange(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Mintage);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Barrack);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_DefensiveWall);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Invalides);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_LordMansion);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_WareHouse);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Strategy);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Technology);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Armament);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_TreasureMaterial);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Treasury);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_WeaponFactory);
        // Sent without a sid, so listeners of BuildingBubble_Resource get no building in the
        // payload for this refresh.
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Resource);
    }

    /// <summary>
    /// Besides the task nodes, it refreshes MapTownTask and MainView_Up_Bottom, because
    /// CheckMainViewUp includes CheckTownTask_HasFinishNotAward.
    /// </summary>
    private void OnReceiveTaskUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Task_Active);
        DispatchRedPointUpdate(RedPointType.Task_Daily);
        DispatchRedPointUpdate(RedPointType.Task_Main);
        DispatchRedPointUpdate(RedPointType.Task_Sociaty);
        DispatchRedPointUpdate(RedPointType.Task_All);
        DispatchRedPointUpdate(RedPointType.MapTownTask);
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
    }

    /// <summary>
    /// A hero level-up only affects rise-stage readiness, so only the stage operation button and
    /// the stage tag are refreshed.
    /// </summary>
    private void OnReceiveRoleLevelUp(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Hero_RiseStage_Op);
        DispatchRedPointUpdate(RedPointType.Hero_RiseStager_Tag);
    }

    /// <summary>
    /// Refreshes the ally manage node, the sociaty main node and the invite node;
    /// CheckSociatyManage and CheckSociatyInvite both read AllyInviteList.
    /// </summary>
    private void OnSociatyAllyInvite(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.SociatyAlly_Manage);
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.SociatyAlly_Invite);
    }

    private void OnReceiveItemUpdate(params object[] args)
    {
        if (null != args && args.Length > 0)
        {
            // args[0] must be a List<ItemBagType>. The as cast gives null for any other type, and
            // Contains is called without a null check.
            List<ItemBagType> types = args[0] as List<ItemBagType>;
            // Only the first matching bag type in this else-if chain is handled. Example: a list
            // holding both equipment_part and card_part refreshes only the equipment-part nodes.
            if (types.Contains(ItemBagType.equipment_part))
            {
                DispatchRedPointUpdate(RedPointType.Item_EquipPart);
                DispatchRedPointUpdate(RedPointType.Item_EquipPart_All);
                DispatchRedPointUpdate(RedPointType.MainView_Bottom);
            }
            else if (types.Contains(ItemBagType.equipment))
            {
                DispatchRedPointUpdate(RedPointType.Hero_MainView);
                DispatchRedPointUpdate(RedPointType.Hero_Equip_Tag);
                DispatchRedPointUpdate(RedPointType.Hero_Equip_Pos);
                DispatchRedPointUpdate(RedPointType.Hero_All);
                DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
                DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
                DispatchRedPointUpdate(RedPointType.MainView_Bottom);
            }
            else if (types.Contains(ItemBagType.card_part))
            {
                DispatchRedPointUpdate(RedPointType.Item_HeroPart);
                DispatchRedPointUpdate(RedPointType.Item_HeroPart_All);
                DispatchRedPointUpdate(RedPointType.Hero_MainView);
                DispatchRedPointUpdate(RedPointType.Hero_All);
                DispatchRedPointUpdate(RedPointType.MainView_Bottom);
            }
            else if (types.Contains(ItemBagType.material))
            {
                DispatchRedPointUpdate(RedPointType.Hero_All);
                DispatchRedPointUpdate(RedPointType.Hero_MainView);
                DispatchRedPointUpdate(RedPointType.Hero_RiseStage_Op);
                DispatchRedPointUpdate(RedPointType.Hero_RiseStage_StageCell);
                DispatchRedPointUpdate(RedPointType.Hero_RiseStager_Tag);
                DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
                DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
                DispatchRedPointUpdate(RedPointType.MainView_Bottom);
            }
            else if (types.Contains(ItemBagType.card))
            {
                DispatchRedPointUpdate(RedPointType.Hero_RiseStar_Tag);
                DispatchRedPointUpdate(RedPointType.Hero_All);
                DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
                DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
                DispatchRedPointUpdate(RedPointType.Hero_MainView);
                DispatchRedPointUpdate(RedPointType.MainView_Bottom);
            }
            else if (types.Contains(ItemBagType.treasure))
            {
                // Treasure changes also refresh the blueprint-part total along with the hero
                // treasure nodes.
                DispatchRedPointUpdate(RedPointType.Hero_Treasure_Tag);
                DispatchRedPointUpdate(RedPointType.Hero_All);
                DispatchRedPointUpdate(RedPointType.Hero_SpecHero);
                DispatchRedPointUpdate(RedPointType.HeroWindowLeft_SpecHero);
                DispatchRedPointUpdate(RedPointType.Hero_MainView);
                DispatchRedPointUpdate(RedPointType.MainView_Bottom);
                DispatchRedPointUpdate(RedPointType.Item_Treasure_Blueprint_Part_All);
                
            }
        }
    }

    /// <summary>
    /// Both new messages and the clearing of unread messages change the unread count, so both
    /// events come here.
    /// </summary>
    private void OnReceiveChatMsgUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Chat_MainView);
    }

    private void OnReceiveChangeCountryOpen(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.ChangeCountry);
    }

    /// <summary>
    /// Wine shop activity changes reach the wine shop bubble, whose code 4 comes from
    /// WineShopModel.IsOpenActivity.
    /// </summary>
    private void OnReceiveWineShopActivityUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.BuildingBubble_WineShop);
    }

    /// <summary>
    /// A formation change touches the formation total, the formation queue node and the hero and
    /// bottom-bar aggregates that include formation state.
    /// </summary>
    private void OnReceiveFormationUpdate(params object[] obj)
    {
        DispatchRedPointUpdate(RedPointType.Formation_All);
        DispatchRedPointUpdate(RedPointType.MsgQueue_Formation);
        DispatchRedPointUpdate(RedPointType.Hero_MainView);
        DispatchRedPointUpdate(RedPointType.MainView_Bottom);
    }

    /// <summary>
    /// Invitations and untreated applications each refresh their own node plus the sociaty and
    /// bottom-bar aggregates that include them.
    /// </summary>
    private void OnReceiveUnionInvatationUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Union_Invitation);
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.MainView_Bottom);
    }

    private void OnReceiveUnionUntreatedApplicationUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Union_UntreatedApply);
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.MainView_Bottom);
    }

    private void OnReceiveUnionHeaderOfflineUpdate()
    {
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.MainView_Bottom);
    }

    /// <summary>
    /// Worship affects the altar bubble (free times give code 3) and the per-type free worship
    /// node.
    /// </summary>
    private void OnReceiveWorshipUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Altar);
        DispatchRedPointUpdate(RedPointType.WorshipFree_ByType);
    }

    /// <summary>
    /// Wounded-count changes drive both the invalides bubble (code 4) and QuickQueueMilitary.
    /// </summary>
    private void OnRecieveInvalidesUpdate(params object[] agrs)
    {
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Invalides);
        DispatchRedPointUpdate(RedPointType.QuickQueueMilitary);
    }
    private void OnReceiveGarrisonFriendUpdate(params object[] args)
    {
    }

    /// <summary>
    /// Shop state feeds the market bubble through ShopModel.IsNeedCheckWithSoulShop.
    /// </summary>
    private void OnReceiveShopCheck(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Market);
    }

    /// <summary>
    /// Free wine shop draws feed the bubble and CheckTimeLimitRecruit, which reads WineShopModel
    /// free times; that recruit check is in turn part of CheckMainViewUp.
    /// </summary>
    private void OnReceiveWinShopChek(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.BuildingBubble_WineShop);
        DispatchRedPointUpdate(RedPointType.LimitTimeRecruit);
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
    }

    /// <summary>
    /// Refreshes the whole seven-day hierarchy plus the upper main-view aggregate, since
    /// CheckMainViewUp reads CheckFirstWeekActivity_All.
    /// </summary>
    private void OnReceiveFirsrWeekTaskCheck(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.FirstWeekActivity_All);
        DispatchRedPointUpdate(RedPointType.FirstWeekActivity_Day);
        DispatchRedPointUpdate(RedPointType.FirstWeekActivity_Type);
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
    }

    /// <summary>
    /// Level award changes only refresh the level main-view node.
    /// </summary>
    private void OnReceiveLevelAwardUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Level_MainView);
    }

    /// <summary>
    /// Runs on formation updates and reuses the task refresh with an empty args array.
    /// </summary>
    private void OnReceiveFormationUpdata(params object[] args)
    {
        OnReceiveTaskUpdate();
    }

    /// <summary>
    /// Sign-in changes reach both its own node and the upper aggregate that includes CheckSignIn.
    /// </summary>
    private void OnReceiveSignInUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.SignIn_MainView);
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
    }

    private void OnReceiveLordMansionUpdate(params object[] args)
    {
        // Office appointment changes feed the lord mansion bubble, which returns 3 while an office
        // is unassigned.
        DispatchRedPointUpdate(RedPointType.BuildingBubble_LordMansion);
    }

    /// <summary>
    /// Growth fund changes refresh its node and the upper aggregate that includes
    /// CheckGrowFundHasAwardCanGet.
    /// </summary>
    private void OnReceiveGrowUpFundUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.GrowUpFund_Award);
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
    }

    private void OnReceiveActivityUpdate(params object[] args)
    {
        // An empty args array dispatches nothing. Otherwise args[0] must be the activity's script
        // name as a string.
        if (args.Length != 0)
        {
            string scriptName = (string)args[0];
            // The script name goes out as a second payload, so a listener for
            // RedPointType.Activity can tell which activity to re-check with
            // CheckActivityRedPoint.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, scriptName);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity_Main);
            DispatchRedPointUpdate(RedPointType.LimitTimeRecruit);
            DispatchRedPointUpdate(RedPointType.Activity_Sid);
        }
    }

    private void OnReceiveActivityAwardTroopUpdate(params object[] args)
    {
        // Uses the fixed script name from Def for the troop reward activity, since this event
        // carries no name of its own.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, Def.ActivityScriptName_RewardTheTroops);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity_Main);
        DispatchRedPointUpdate(RedPointType.RewardTroopAward);
    }

    private void OnReceiveActivityAdd(params object[] args)
    {
        // The per-activity refresh needs an ActivityShortInfo in args[0]. The dispatches after the
        // if run even when that payload is missing.
        if (null != args && args.Length > 0 && args[0] is ActivityShortInfo)
        {
            string scriptName = ((ActivityShortInfo)args[0]).scriptName;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, scriptName);
        }
        DispatchRedPointUpdate(RedPointType.Activity_Main);
        DispatchRedPointUpdate(RedPointType.LimitTimeRecruit);
        DispatchRedPointUpdate(RedPointType.Activity_Sid);
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_WineShop);
    }

    private void OnReceiveActivityDel(params object[] args)
    {
        // A removed activity has no node of its own left to refresh, so only the aggregates and
        // wine shop nodes are dispatched.
        DispatchRedPointUpdate(RedPointType.Activity_Main);
        DispatchRedPointUpdate(RedPointType.LimitTimeRecruit);
        DispatchRedPointUpdate(RedPointType.Activity_Sid);
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
        DispatchRedPointUpdate(RedPointType.BuildingBubble_WineShop);
    }

    private void OnReceiveActivityGetAward(params object[] args)
    {
        // Same guard and string payload as OnReceiveActivityUpdate, but Activity_Sid is not
        // refreshed here.
        if (args.Length != 0)
        {
            string scriptName = (string)args[0];
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, scriptName);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity_Main);
            DispatchRedPointUpdate(RedPointType.LimitTimeRecruit);
        }
    }

    private void OnReceiveArmamentUpgradeFinish(params object[] args)
    {
        // An armament upgrade finishing changes the armament bubble, whose codes depend on
        // ArmamentModel's queue.
        DispatchRedPointUpdate(RedPointType.BuildingBubble_Armament);
    }

    private void OnReceiveCapitalEventChange(params object[] args)
    {
        // Both capital event nodes read the same MapTownModel flag, so they are refreshed
        // together.
        DispatchRedPointUpdate(RedPointType.Capical_Event_AllCapical);
        DispatchRedPointUpdate(RedPointType.Capical_Event_Main);
    }

    private void OnReceiveHeroIllutrateUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.WineShop_HeroIllustrateView);
    }

    private void OnReceiveHeroIllutrate_Attr_Update(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.WineShop_HeroIllustrateView_Attr);
    }

    private void OnReceiveUnion_Notice_Update(params object[] args)
    {
        // Notice changes refresh the notice nodes, Union_Basic (built from both notices) and the
        // sociaty main node.
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.Union_Basic);
        DispatchRedPointUpdate(RedPointType.Union_Notice_Private);
        DispatchRedPointUpdate(RedPointType.Union_Notice_Public);
    }

    private void OnReceiveUnion_City_DefenceUpdate(params object[] args)
    {
        // Defence city changes refresh the city nodes, which read CheckHasDefenceCity and
        // CheckHasAttackCity.
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.Union_City);
        DispatchRedPointUpdate(RedPointType.Union_AttackCity);
        DispatchRedPointUpdate(RedPointType.Union_DefenceCity);
    }

    private void OnReceiveUnion_MapCity_DefenceUpdate(params object[] args)
    {
        // Map building changes refresh Union_City and Union_MapBuilding, both of which read
        // MapBuildingModel.
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.Union_City);
        DispatchRedPointUpdate(RedPointType.Union_MapBuilding);
    }

    private void OnReceiveTempQueue_Update(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.TempQueue_MainView);
        DispatchRedPointUpdate(RedPointType.TempQueue_Builing);
    }

    private void OnReceiveMonarchRedPointUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.Monarch);
    }

    private void OnReceiveUnionSupporttUpdate(params object[] args)
    {
        // Help requests from other members feed Union_Basic and Union_Help through
        // SociatySupportModel.HasOtherSociatySpeed.
        DispatchRedPointUpdate(RedPointType.Union_Basic);
        DispatchRedPointUpdate(RedPointType.Union_MainView);
        DispatchRedPointUpdate(RedPointType.Union_Help);
    }

    private void OnReceiveSociatyGetPositionAward(params object[] args)
    {
        // Position award changes refresh the salary node, answered by CheckUnionHasNotGetSalary.
        DispatchRedPointUpdate(RedPointType.Union_Salary);
        DispatchRedPointUpdate(RedPointType.Union_MainView);
    }

    private void OnReceiveFunctionOpen(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.TreasureIllustrate);
    }

    private void OnReceiveGMKeyChange(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.TreasureIllustrate);
    }

    private void OnReceiveOpenTreasureIllustrate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.TreasureIllustrate);
    }

    private void OnReceiveImperialCapitalRedPointUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.ImperialCapital_Fight);
        DispatchRedPointUpdate(RedPointType.ImperialCapital_Shop);
    }

    private void OnReceiveMysteriousShopPointUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.MysteriousShop);
    }

    private void OnReceiveMoneyTitle4BuyBtnPointUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.MoneyTitle4BuyBtn);
    }

    private void OnReceiveCrossBattleRankPointUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.CrossBattleRank);
    }

    private void OnReceiveCrossBattleViewPointUpdate(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.CrossBattleView);
    }

    private void UpdateMonthCard(params object[] args)
    {
        // Month card and recharge events only touch the upper aggregate, since CheckMainViewUp
        // reads the RechargeModel award checks.
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
    }

    private void UpdateFirstRecharge(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.MainView_Up_Bottom);
    }

    private void UpdateMainSociatySupport(params object[] args)
    {
        DispatchRedPointUpdate(RedPointType.MainSociatySupport);
    }

    private void UpdateLimitTimeGift(params object[] args)
    {
        // Both gift nodes are refreshed together on one gift update event.
        DispatchRedPointUpdate(RedPointType.LimitTimeGift);
        DispatchRedPointUpdate(RedPointType.LimitTimeHelpGift);
    }

    private void OnReceiveAcrossDay(params object[] args)
    {
        // Day rollover refreshes level nodes and ChangeCountry, because CheckChangeCountry
        // compares days passed since server open with a stored day.
        DispatchRedPointUpdate(RedPointType.Level_MainView);
        DispatchRedPointUpdate(RedPointType.Level_Difficulty);

        DispatchRedPointUpdate(RedPointType.ChangeCountry);
    }

    /// <summary>
    /// 请求广播该节点的红点检测
    /// </summary>
    /// <param name="type"></param>
    private void DispatchRedPointUpdate(RedPointType type)
    {
        // Broadcasts the node type as the only payload. Every single-node refresh in the class
        // goes through here.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, type);
    }

    private void DispatchRedPointUpdate(RedPointType type, BuildingSID _BuildingSID)
    {
        // Narrows the building sid to int and widens it to long, so listeners always receive a
        // boxed long and must unbox it as long.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, type, (long)(int)_BuildingSID);
    }

    #region 获取红点数目or状态接口===================>>>

    /// <summary>
    /// 获取邮件红点总数
    /// </summary>
    /// <returns></returns>
    public int CheckMailAll()
    {
        // Count of new mail across all kinds, read from MailModel.
        int num = 0;
        num = MailModel.Instance.NewAllMailCount;
        return num;
    }

    public int CheckMailByType(MailBtnType type)
    {
        int num = 0;
        // Counts mail of one button type that is unread or still has an attachment.
        num = MailModel.Instance.GetUnreadOrUnattachCountByType(type);
        return num;
    }

    /// <summary>
    /// 是否显示智慧升级tip
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public bool CheckWisdomTip(WisdomConfig config)
    {
        bool onTip = false;
        // Passes false as the second argument of CheckEnableLevelUp for the wisdom's config id.
        onTip = WisdomModel.Instance.CheckEnableLevelUp(config.id, false);
        return onTip;
    }

    /// <summary>
    /// 是否显示所有智慧升级tip
    /// </summary>
    /// <returns></returns>
    public bool CheckAllWisdomTip()
    {
        bool onTip = false;
        onTip = WisdomModel.Instance.CheckAllWisdomEnableOp();
        return onTip;
    }

    /// <summary>
    /// 指定智慧类型有无可操作项
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool CheckWisdomTipByType(WisdomType type)
    {
        bool onTip = false;
        onTip = WisdomModel.Instance.CheckWisdomEnableOpByType(type);
        return onTip;
    }
    #region 玩家信息 //玩家信息红点，勿用
    /// <summary>
    /// 是否显示俸禄tip,该红点设置RedPointType.PlayerInfo类型
    /// </summary>
    /// <returns></returns>
    public bool CheckOfficialSalaryTip()
    {
        bool onTip = false;
        // Shows while the salary has not yet been collected.
        onTip = !PlayerModel.Inst.IfGetSalary;
        return onTip;
    }

    private void OnReceivePlayerInfoTipUpdate()
    {
        DispatchRedPointUpdate(RedPointType.PlayerInfo);
    }

    public bool CheckPlayerInfoTip()
    {
        bool onTip = false;
        // Built with |= so more player-info checks can be OR-ed in; at present only the salary
        // check feeds it.
        onTip |= CheckOfficialSalaryTip();
        return onTip;
    }
    #endregion

    #region 消息队列
    /// <summary>
    /// 查询指定队列类型空闲数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int CheckMsgQueueFreeNum(MSGQueueShowType type)
    {
        // Number of idle queues for a display type, as reported by the queue manager.
        int num = MSGQuequeManager.Inst.GetIdleQueueCountBy(type);
        return num;
    }
    #endregion

    #region 任务系统
    public int CheckTaskAwardNumAll()
    {
        int num = 0;
        // Adds finished but unclaimed tasks to unclaimed award boxes. Example: 3 unclaimed tasks
        // and 2 boxes give 5.
        num = TaskSystemModel.Inst.GetFinishButNotAwardCount();
        num += TaskSystemModel.Inst.GetUnclaimedAwardBoxCount();
        return num;
    }

    /// <summary>
    /// 获取任务完成并且可领取的需要奖励的任务个数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int CheckTaskAwardNum(TaskType type)
    {
        int num = 0;
        num = TaskSystemModel.Inst.GetFinishButNotAwardCountBy(type);
        // Boxes are counted only for active tasks. Example: 2 finished active tasks and 1 box give
        // 3; the same numbers for daily tasks give 2.
        if (type == TaskType.ActiveTask)
        {
            num += TaskSystemModel.Inst.GetUnclaimedAwardBoxCount();
        }
        return num;
    }
    #endregion

    #region 物品系统
    /// <summary>
    /// 查询指定物品是否可合成碎片
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckItemEnableCompound(ItemData data)
    {
        bool enableOp = false;
        // Passes false as the second argument to CanCompound for a single item.
        enableOp = BagManager.Inst.CanCompound(data, false);
        return enableOp;
    }
    /// <summary>
    /// 指定碎片背包是否有可合成的碎片
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool CheckBagHasEnableCompoundItem(ItemBagType type)
    {
        bool hasEnableItem = false;
        // True when the given fragment bag holds at least one item that can be combined.
        hasEnableItem = BagManager.Inst.HasCanCompound(type);
        return hasEnableItem;
    }
    #endregion

    #region 武将系统
    #region 武将主界面
    public bool CheckHeroOp_MainView()
    {
        bool hasEnableItem = false;
        // In cross-server play, card fragment combining is left out and only hero strengthening
        // counts. Otherwise either condition is enough, and || stops at the first true.
        if(!CrossBattleModel.Inst.IsInServer)
        {
            hasEnableItem = BagManager.Inst.IsExistHeroEnableStrengthen() || CheckBagHasEnableCompoundItem(ItemBagType.card_part);
        }
        else
        {
            hasEnableItem = BagManager.Inst.IsExistHeroEnableStrengthen();
        }
        return hasEnableItem;
    }
    #endregion

    #region 武将具体针对武将检测
    /// <summary>
    /// 指定武将是否可操作
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckHeroEnableOp(RoleData data, bool _JustCheckFormation = true)
    {
        bool enableOp = false;
        // With the default true, a hero not placed in any formation never shows a mark. Pass false
        // to check any hero.
        if (_JustCheckFormation && !FormationManager.Instance.IsRoleInFormation(data.uid))
        {
            return false;
        }
        if(!CrossBattleModel.Inst.IsInServer)
        {
            // Outside cross-server any of five conditions qualifies: stage rise, star rise, stage
            // cell, better equipment, or a treasure to wear or replace. Evaluation stops at the
            // first true.
            enableOp = data.CanRiseStage(false) || data.CanRiseStar(false) || data.CanActiveStageCell() || BagManager.Inst.CheckHeroHasBetterEquip(data) || CheckHeroTreasureTag(data);
        }
        else
        {
            // In cross-server only the equipment and treasure checks remain.
            enableOp = BagManager.Inst.CheckHeroHasBetterEquip(data) || CheckHeroTreasureTag(data);
        }
        return enableOp;
    }

    /// <summary>
    /// 只判断是否有武将可操作
    /// </summary>
    /// <returns></returns>
    public bool CheckIsExistHeroEnableOp()
    {
        bool enableOp = false;
        // Same source as the strengthen part of CheckHeroOp_MainView, without the card fragment
        // check.
        enableOp = BagManager.Inst.IsExistHeroEnableStrengthen();
        return enableOp;
    }
    /// <summary>
    /// 指定武将是否可升阶
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckHeroRiseStageTag(RoleData data)
    {
        bool enableOp = false;
        // The stage tag shows for a full stage rise or for any activatable stage cell, using the
        // no-argument overload.
        enableOp = data.CanRiseStage(false) || data.CanActiveStageCell();
        return enableOp;
    }
    /// <summary>
    /// 指定武将是否可升星
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckHeroRiseStarTag(RoleData data)
    {
        bool enableOp = false;
        enableOp = data.CanRiseStar(false);
        return enableOp;
    }

    /// <summary>
    /// 指定武将是不是有更好的装备
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckHeroEquipTag(RoleData data)
    {
        bool hasBetterEquip = false;
        // Compares across all parts; CheckHeroEquip_Pos narrows this to one EquipPart.
        hasBetterEquip = BagManager.Inst.CheckHeroHasBetterEquip(data);
        return hasBetterEquip;
    }
    /// <summary>
    /// 指定武将是否有好的宝物
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckHeroTreasureTag(RoleData data)
    {
        bool hasBetterEquip = false;
        hasBetterEquip = BagManager.Inst.CheckHasTreasureEnableWearOrReplace(data);
        return hasBetterEquip;
    }
    /// <summary>
    /// 指定武将是否有好的坐骑
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckHeroMountTag(RoleData data)
    {
        bool hasBetterEquip = false;
        // True when some mount can be worn by or replace the one on the given hero.
        hasBetterEquip = BagManager.Inst.CheckHasMountEnableWearOrReplace(data);
        return hasBetterEquip;
    }

    /// <summary>
    /// 指定武将指定部位是不是有更好的装备
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckHeroEquip_Pos(RoleData data, EquipPart part)
    {
        bool hasBetterEquip = false;
        hasBetterEquip = BagManager.Inst.CheckHeroHasBetterEquipInSpecPart(data, part);
        return hasBetterEquip;
    }

    public bool CheckHeroRiseStage_StageCell(RoleData data, long sid)
    {
        bool enableOp = false;
        // Checks one stage cell by sid, unlike the no-argument CanActiveStageCell used by the
        // tags.
        enableOp = data.CanActiveStageCell(sid);
        return enableOp;
    }

    public bool CheckHeroRiseStage_Op(RoleData data)
    {
        bool enableOp = false;
        // Only the full stage rise counts for the operation button; stage cells are not included.
        enableOp = data.CanRiseStage(false);
        return enableOp;
    }
    #endregion
    #endregion
    #region 聊天
    /// <summary>
    /// 获取未读聊天总数
    /// </summary>
    /// <returns></returns>
    public int GetChatAllUnreadNum()
    {
        int num = 0;
        // Total unread chat messages across channels, read from ChatModel.
        num = ChatModel.Instance.GetAllUnreadMsgCount();
        return num;
    }
    /// <summary>
    /// 获取指定频道的聊天的未读数
    /// </summary>
    /// <returns></returns>
    public int GetChatUnreadNumByChannel(ChatChannel channel)
    {
        int num = 0;
        num = ChatModel.Instance.GetUnreadMsgCountByChannelAndUid(channel, "");
        return num;
    }
    /// <summary>
    /// 获取私聊指定玩家的未读数
    /// </summary>
    /// <returns></returns>
    public int GetChatPrivateUnreadNumByPlayerUid(string uid)
    {
        int num = 0;
        // Unread count for private chat with one player, looked up by that player's uid.
        num = ChatModel.Instance.GetUnreadMsgCountByChannelAndUid(ChatChannel.Private, uid);
        return num;
    }
    #endregion

    #region 关卡
    public bool CheckLevelAward_MainView()
    {
        bool enableGetAward = false;
        // The level main-view node shows for a claimable chapter award or for the purgatory mark.
        enableGetAward = LevelModel.Instance.CheckChapterAwardEnableGet() || LevelModel.Instance.CheckShowPurgatoryLevelRedPoint();
        return enableGetAward;
    }

    public bool CheckLevelPurgatory()
    {
        bool enableGetAward = false;
        enableGetAward = LevelModel.Instance.CheckShowPurgatoryLevelRedPoint();
        return enableGetAward;
    }

    /// <summary>
    /// 指定难度是否有可领取的奖励
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool CheckLevelAward_Difficulty(LevelDifficultyType type)
    {
        bool enableGetAward = false;
        // Purgatory uses its own mark check instead of the per-difficulty award check.
        if (type != LevelDifficultyType.purgatory)
        {
            enableGetAward = LevelModel.Instance.CheckHasAwardCanGet(type);
        }
        else
        {
            enableGetAward = LevelModel.Instance.CheckShowPurgatoryLevelRedPoint();
        }
        return enableGetAward;
    }
    /// <summary>
    /// 指定章前面的章节是否有未领取的奖励
    /// </summary>
    /// <param name="chapterId"></param>
    /// <returns></returns>
    public bool CheckLevelAward_Before(long chapterId)
    {
        bool enableGetAward = false;
        // Looks at chapters before the given id; CheckLevelAward_After below does the same for
        // later chapters.
        enableGetAward = LevelModel.Instance.CheckHasAwardCanGetBeforeTheChapter(chapterId);
        return enableGetAward;
    }
    /// <summary>
    /// 指定章后面的章节是否有未领取的奖励
    /// </summary>
    /// <param name="chapterId"></param>
    /// <returns></returns>
    public bool CheckLevelAward_After(long chapterId)
    {
        bool enableGetAward = false;
        enableGetAward = LevelModel.Instance.CheckHasAwardCanGetAfterTheChapter(chapterId);
        return enableGetAward;
    }
    /// <summary>
    /// 指定章地图上的指定宝箱是否可领取
    /// </summary>
    /// <param name="chapterId"></param>
    /// <returns></returns>
    public bool CheckLevelAward_SpecBox(long chapterId, int index)
    {
        bool enableGetAward = false;
        // index selects one star box on the chapter map.
        enableGetAward = LevelModel.Instance.CheckStarAwardCanGet(chapterId, index);
        return enableGetAward;
    }
    #endregion
    #region 阵型
    /// <summary>
    /// 当前有无需要进行操作的阵型
    /// </summary>
    /// <returns></returns>
    public bool CheckHasFormationToOperate()
    {
        bool enableOp = false;
        // Whether any formation needs attention, delegated to FormationManager.
        enableOp = FormationManager.Instance.CheckHasFormationToOperate();
        return enableOp;
    }
    /// <summary>
    /// 判断指定阵型是否可用操作
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckFormationEnableOpearte(FormationData data)
    {
        bool enableOp = false; 
        // A null formation yields false instead of throwing.
        if (data != null)
        {
            enableOp = data.CheckEnableOpeartion();
        }
        return enableOp;
    }
    //检测需要缠绕的数量
    public int CheckFormationEntangle(FormationData data)
    {
        int value = 0;
        return value;
    }

    /// <summary>
    /// 指定阵型兵器位是否可穿
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckFormationEnableWearArmament(FormationData data)
    {
        // data must not be null; there is no guard here, unlike CheckFormationEnableOpearte.
        bool enableOp = data.CheckEnableUpArmament();
        return enableOp;
    }
    /// <summary>
    /// 指定阵型指定格子谋略位是否可穿
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool CheckFormationEnableWearStrategy(FormationData data, int index)
    {
        // index picks the strategy slot within the formation; data must not be null.
        bool enableOp = data.CheckEnableUpStrategyByIndex(index);
        return enableOp;
    }
    #endregion

    #region 军团

    public bool CheckUnionMainView()
    {
        bool onShow = false;
        // The sociaty main node, taken straight from SociatySystemModel; CheckMainViewAll also
        // reads it.
        onShow = SociatySystemModel.Inst.OnShowRedPoint();
        return onShow;
    }

    public bool CheckUnionHasInvitation()
    {
        bool onShow = false;
        onShow = SociatySystemModel.Inst.CheckHasInvitation();
        return onShow;
    }

    public bool CheckUnionHasuntreatedApply()
    {
        bool onShow = false;
        onShow = SociatySystemModel.Inst.CheckHasUntreatedApply();
        return onShow;
    }

    public bool CheckUnionHeaderOfflineTime()
    {
        bool onShow = false;
        return onShow;
    }

    public bool CheckUnionInfo_Basic()
    {
        bool onShow = false;
        // True when either notice is flagged or other members have asked for speed-up help; these
        // sources match the notice and support events above.
        onShow = SociatySystemModel.Inst.CheckSociatyNotice_Public()
            || SociatySystemModel.Inst.CheckSociatyNotice_Private()
            || SociatySupportModel.Inst.HasOtherSociatySpeed;
        return onShow;
    }

    public bool CheckUnionInfo_City()
    {
        bool onShow = false;
        // Any of four sources lights the city node: defence city, attack city, a fighting map
        // building, or a sociaty building in combat.
        onShow = SociatySystemModel.Inst.CheckHasDefenceCity()
            || SociatySystemModel.Inst.CheckHasAttackCity()
            || MapBuildingModel.Inst.CheckHasFightingBuilding()
            || MapBuildingModel.Inst.CheckUnionBuildingIsFighting();
        return onShow;
    }
    public bool CheckUnionInfo_AttackCity()
    {
        bool onShow = false;
        onShow = SociatySystemModel.Inst.CheckHasAttackCity();
        return onShow;
    }
    public bool CheckUnionInfo_DefenceCity()
    {
        bool onShow = false;
        // Defence also counts a defence map building, which CheckUnionInfo_City does not read
        // directly.
        onShow = SociatySystemModel.Inst.CheckHasDefenceCity() || MapBuildingModel.Inst.CheckHasDefenceBuilding();
        return onShow;
    }

    public bool CheckUnionInfo_HasAttackCityOrMapBuilding()
    {
        bool onShow = false;
        // Combined attack check covering both cities and map buildings, computed by
        // SociatySystemModel.
        onShow = SociatySystemModel.Inst.CheckHasAttackCityOrMapBuilding();
        return onShow;
    }
    public bool CheckUnionInfo_HasDefenceCityOrMapBuilding()
    {
        bool onShow = false;
        onShow = SociatySystemModel.Inst.CheckHasDefenceCityOrMapBuilding();
        return onShow;
    }
    public bool CheckUnionInfo_MapBulding()
    {
        bool onShow = false;
        onShow = MapBuildingModel.Inst.CheckUnionBuildingIsFighting();
        return onShow;
    }

    public bool CheckUnionSociatyNotice_Public()
    {
        bool onShow = false;
        onShow = SociatySystemModel.Inst.CheckSociatyNotice_Public();
        return onShow;
    }

    public bool CheckUnionSociatyNotice_Private()
    {
        bool onShow = false;
        onShow = SociatySystemModel.Inst.CheckSociatyNotice_Private();
        return onShow;
    }

    public bool CheckUnionHasUntreatedHelp()
    {
        bool onShow = false;
        onShow = SociatySupportModel.Inst.HasOtherSociatySpeed;
        return onShow;
    }

    public bool CheckUnionHasNotGetSalary()
    {
        bool onShow = false;
        // True while the sociaty salary has not been collected.
        onShow = SociatySystemModel.Inst.CheckSociatyHasNotGetSalary();
        return onShow;
    }
    #endregion
    #region 建筑物左上角气泡
    public int CheckBuildingBubbleLordMansion()
    {
        // Upgrade queue keyed by this literal. Code 1 means its LeftTime is at or below
        // VipCanFreeSpeedTime, in the same units. Example: a limit of 300 and LeftTime 250 return
        // 1.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(30001, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        // Code 7 needs sociaty membership, a running upgrade queue, and no help already asked for
        // that queue.
        if (SociatySystemModel.Inst.HasSociaty() && mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 30001))
        {
            return 7;
        }
        // With no queue condition met, an unassigned office gives 3. This bubble never returns 6.
        bool hasOfficeNotAssgn = LordMansionModel.Instance.CheckHasOfficeHasNotAssign();
        if (hasOfficeNotAssgn)
        {
            return 3;
        }
        return 0;
    }

    public int CheckBuildingBubbleAltar()
    {
        // A locked altar returns 0 before free worship times are checked; free times give 3.
        if (BuildingManager.Inst.IsLock(BuildingSID.Altar))
        {
            return 0;
        }
        bool hasFreeTime = WorshipModel.Instance.CheckHasRemainFreeTimes();
        if (hasFreeTime)
        {
            return 3;
        }
        return 0;
    }

    public int CheckBuildingBubbleBarrack()
    {
        //军团求助没有的时候 要取消气泡提示
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(32401, MSGQueueType.BuildingUpgrade);
        // Barrack bubble code in priority order, returning at the first hit: 1 for an upgrade
        // queue within VipCanFreeSpeedTime; 1 for a function queue within it when VIP free
        // speed-up applies; 7 when in a sociaty and help is not yet asked for either queue; 3
        // while a function queue runs; 0 when locked; otherwise 6. Example: limit 300, upgrade
        // LeftTime 400, in a sociaty, no request made, gives 7.
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        // BarracksModel exposes a single function queue for the barrack, which may be null.
        MSGQueueItemData mQueueData1 = BarracksModel.Inst.GetQueueBarracks;
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Barrack) && mQueueData1 != null && mQueueData1.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 32401))
            {
                return 7;
            }
            // The two-argument MySelfHasAskedSupport form is used for the upgrade queue and the
            // one-argument form for the function queue, both keyed by the same literal. The
            // function queue also needs the building to allow sociaty help.
            if (mQueueData1 != null && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.Barrack) && !SociatySupportModel.Inst.MySelfHasAskedSupport(32401))
            {
                return 7;
            }
        }

        // The lock test comes after the queue tests, so a running function queue gives 3 even if
        // IsLock would report the building locked. An unlocked barrack with no queues gets 6.
        if (mQueueData1 != null)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.Barrack))
        {
            return 0;
        }
        return 6;
    }

    public int CheckBuildingBubbleWeaponFactory()
    {
        // Same priority scheme as the barrack bubble, but the weapon factory's function queues
        // come back as a list.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(33501, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        // The list is used without a null check, and only its first entry is inspected for the VIP
        // free speed-up case.
        List<MSGQueueItemData> mQueueData1 = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.WeaponFactory);
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.WeaponFactory) && mQueueData1.Count > 0 && mQueueData1[0].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 33501))
            {
                return 7;
            }
            if (mQueueData1.Count > 0 && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.WeaponFactory) && !SociatySupportModel.Inst.MySelfHasAskedSupport(33501))
            {
                return 7;
            }
        }

        if (mQueueData1.Count > 0)
        {
            // The first entry's Arg must be an object[] with a boxed int at index 1. A value of 0
            // gives 3 and 1 gives 4; any other value falls through to the lock test and then 6.
            object[] obj = (object[])(mQueueData1[0].Arg);
            int level = (int)obj[1];
            if (level == 0)
            {
                return 3;//正在建造的气泡图标
            }
            else if (level == 1)
            {
                return 4;
            }
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.WeaponFactory))
        {
            return 0;
        }
        return 6;
    }

    public int CheckBuildingBubbleDefensiveWall()
    {
        // Same priority scheme as the barrack bubble, with the function queue taken from
        // CityDefenceModel.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(33001, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        MSGQueueItemData mQueueData1 = CityDefenceModel.Instance.GetQueueData;
        if (mQueueData1 != null && BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.DefensiveWall) && mQueueData1.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 33001))
            {
                return 7;
            }
            if (mQueueData1 != null && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.DefensiveWall) && !SociatySupportModel.Inst.MySelfHasAskedSupport(33001))
            {
                return 7;
            }
        }
        if (mQueueData1 != null)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
        {
            return 0;
        }
        return 6;
    }

    /// <summary>
    /// 建筑物气泡逻辑
    /// </summary>
    /// <returns></returns>
    public int CheckBuildingBubbleInvalides()
    {
        // Follows the barrack scheme up to the lock test, with the function queue taken from
        // InvalidesModel.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(32501, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        MSGQueueItemData mQueueData1 = InvalidesModel.Inst.GetQueueInvalides;
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Invalides) && mQueueData1 != null && mQueueData1.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 32501))
            {
                return 7;
            }
            if (mQueueData1 != null && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.Invalides) && !SociatySupportModel.Inst.MySelfHasAskedSupport(32501))
            {
                return 7;
            }
        }
        if (mQueueData1 != null)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.Invalides))
        {
            return 0;
        }
        // After the lock test, wounded soldiers give 4 and otherwise 0, so this bubble never
        // returns 6.
        if (InvalidesModel.Inst.Data.NowWoundedCount > 0)
        {
            return 4;
        }
        return 0;
    }

    public int CheckBuildingBubbleMarket()
    {
        // A locked market gives 0. Otherwise only the soul shop flag matters: 3 when set, else 0.
        if (BuildingManager.Inst.IsLock(BuildingSID.MarketPlace))
        {
            return 0;
        }
        bool isNeedCheck4SoulShop = ShopModel.Instance.IsNeedCheckWithSoulShop;
        if (isNeedCheck4SoulShop)
        {
            return 3;
        }
        return 0;
    }

    public int CheckBuildingBubbleStrategy()
    {
        // Same priority scheme as the barrack bubble, with the function queue taken from
        // StrategyModel.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(32801, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        MSGQueueItemData mQueueData1 = StrategyModel.Instance.GetQueueData;
        if (mQueueData1 != null && BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.StrategyAcademy) && mQueueData1.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 32801))
            {
                return 7;
            }
            if (mQueueData1 != null && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.StrategyAcademy) && !SociatySupportModel.Inst.MySelfHasAskedSupport(32801))
            {
                return 7;
            }
        }
        if (mQueueData1 != null)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.StrategyAcademy))
        {
            return 0;
        }
        return 6;
    }

    /// <summary>
    /// 兵器谱是否有显示气泡
    /// </summary>
    /// <returns></returns>
    public int CheckBuildingBubbleArmament()
    {
        // Same priority scheme as the barrack bubble, with the function queue taken from
        // ArmamentModel.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(32301, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        MSGQueueItemData mQueueData1 = ArmamentModel.Instance.GetQueueData;
        if (mQueueData1 != null && BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Armoury) && mQueueData1.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 32301))
            {
                return 7;
            }
            if (mQueueData1 != null && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.Armoury) && !SociatySupportModel.Inst.MySelfHasAskedSupport(32301))
            {
                return 7;
            }
        }
        if (mQueueData1 != null)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.Armoury))
        {
            return 0;
        }
        return 6;
    }

    /// <summary>
    /// 仓库是否显示气泡
    /// </summary>
    /// <returns></returns>
    public int CheckBuildingBubbleWareHouse()
    {
        // The warehouse has only the upgrade queue, so it can give 1 or 7. Both remaining paths
        // return 0, locked or not.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(32101, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty() && mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 32101))
        {
            return 7;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.WareHouse))
        {
            return 0;
        }
        return 0;
    }

    /// <summary>
    /// 材料炼成是否显示气泡
    /// </summary>
    /// <returns></returns>
    public int CheckBuildingBubbleTreasureMaterial()
    {
        // Upgrade queue first, then the black market's TreasureMaterial queue list. The lock check
        // uses BuildingSID.BlackMarket.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(33201, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        List<MSGQueueItemData> mQueueData1 = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.TreasureMaterial);
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.BlackMarket))
        {
            // Unlike the barrack scheme, every queued entry is scanned, and the first one within
            // VipCanFreeSpeedTime gives 1.
            for (int i = 0; i < mQueueData1.Count; i++)
            {
                if (mQueueData1[i].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                {
                    return 1;
                }
            }
        }
        // Only the upgrade queue can produce 7 here; the material queues are not checked for
        // sociaty help.
        if (SociatySystemModel.Inst.HasSociaty() && mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 33201))
        {
            return 7;
        }
        // Any material queue entry gives 3, checked before the lock test.
        if (mQueueData1.Count > 0)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.BlackMarket))
        {
            return 0;
        }
        return 6;
    }

    /// <summary>
    /// 宝库是否显示气泡
    /// </summary>
    /// <returns></returns>
    public int CheckBuildingBubbleTreasury()
    {
        // Same priority scheme as the barrack bubble, with the function queue taken from
        // TreasuryModel.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(33401, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        MSGQueueItemData mQueueData1 = TreasuryModel.Inst.MakeTreasureMSGQueue;
        if (mQueueData1 != null && BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Treasury) && mQueueData1.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 33401))
            {
                return 7;
            }
            if (mQueueData1 != null && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.Treasury) && !SociatySupportModel.Inst.MySelfHasAskedSupport(33401))
            {
                return 7;
            }
        }
        if (mQueueData1 != null)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.Treasury))
        {
            return 0;
        }
        return 6;
    }

    /// <summary>
    /// 资源建筑是否显示气泡
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <returns></returns>
    public int CheckBuildingBubbleResource(BuildingSID _BuildingSID)
    {
        // The upgrade queue is keyed by the building's own sid, so one method serves every
        // resource building. The sid is dispatched alongside BuildingBubble_Resource for this
        // reason.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue((int)_BuildingSID, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty() && mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, (int)_BuildingSID))
        {
            return 7;
        }
        BuildingItemData _BuildingItemData = BuildingManager.Inst.GetMatchBuildingModel(_BuildingSID);
        // An SID of -1 from GetMatchBuildingModel means no matching building, so the output test
        // is skipped.
        if (_BuildingItemData != null && _BuildingItemData.SID != -1)
        {
            // Code 2 comes first when an unlocked building's output started before
            // loginServerTime. Otherwise it needs GetSecondTime minus OutputStartTime to reach
            // 3000. Example: OutputStartTime 1000 and GetSecondTime 4000 give a difference of
            // exactly 3000, so the result is 2.
            if (_BuildingItemData.IsUnLock() && _BuildingItemData.OutputStartTime < YoukiaCore.TimeKit.loginServerTime)
            {
                return 2;
            }
            else if (_BuildingItemData.IsUnLock() && YoukiaCore.TimeKit.GetSecondTime() - _BuildingItemData.OutputStartTime >= 3000)
            {
                return 2;
            }
        }
        {
            // Locked or not, the fall-through result is 0, so this bubble never returns 3 or 6.
            if (BuildingManager.Inst.IsLock(_BuildingSID))
            {
                return 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// 研究院是否显示气泡
    /// </summary>
    /// <returns></returns>
    public int CheckBuildingBubbleTechnology()
    {
        // Same priority scheme as the barrack bubble, with the function queue taken from
        // TechnologyModel.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(32201, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        MSGQueueItemData mQueueData1 = TechnologyModel.Instance.GetQueueData;
        if (mQueueData1 != null && BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.TechnologyAcademy) && mQueueData1.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 32201))
            {
                return 7;
            }
            if (mQueueData1 != null && BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.TechnologyAcademy) && !SociatySupportModel.Inst.MySelfHasAskedSupport(32201))
            {
                return 7;
            }
        }
        if (mQueueData1 != null)
        {
            return 3;
        }
        if (BuildingManager.Inst.IsLock(BuildingSID.TechnologyAcademy))
        {
            return 0;
        }
        return 6;
    }

    /// <summary>
    /// 铸币厂是否显示气泡
    /// </summary>
    /// <returns></returns>
    public int CheckBuildingBubbleMintage(BuildingSID buildSid)
    {
        // buildSid is used only for the final lock test; the upgrade queue is always looked up by
        // the literal.
        MSGQueueItemData mQueueData = MSGQuequeManager.Inst.GetMSGQueue(33301, MSGQueueType.BuildingUpgrade);
        if (mQueueData != null && mQueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            return 1;
        }
        if (SociatySystemModel.Inst.HasSociaty() && mQueueData != null && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, 33301))
        {
            return 7;
        }
        // Only the first mint queue entry is read. LeftTime above 0 gives 3 and 0 or less gives 4,
        // which is why the mint QueueTimerOver event triggers a refresh.
        List<MSGQueueItemData> mQueueData1 = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Mintage);
        if (mQueueData1.Count > 0)
        {
            if (mQueueData1[0].LeftTime > 0)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }
        if (BuildingManager.Inst.IsLock(buildSid))
        {
            return 0;
        }
        return 6;
    }

    public int CheckBuildingBubbleWineShop()
    {
        // A locked wine shop gives 0. A free draw (3) takes priority over an open activity (4).
        if (BuildingManager.Inst.IsLock(BuildingSID.WineShop))
        {
            return 0;
        }
        //免费抽武将
        if (WineShopModel.Instance.IsFreeState())
        {
            return 3;
        }
        if (WineShopModel.Instance.IsOpenActivity())
        {
            return 4;
        }
        return 0;
    }
    #endregion
    #region 七日活动 
    /// <summary>
    /// 七日活动全部任务完成红点
    /// </summary>
    /// <returns></returns>
    public bool CheckFirstWeekActivity_All()
    {
        bool isShowRed = false;
        // True when any seven-day task is finished but its reward not yet claimed.
        isShowRed = FirstWeekActivityModel.Inst.HasFinishButNotAwardTask();
        return isShowRed;
    }
    /// <summary>
    /// 某一天 某一类型任务完成红点
    /// </summary>
    /// <returns></returns>
    public bool CheckFirstWeekActivity_Type(ShowPanelType type, int day)
    {
        bool isShowRed = false;
        // Narrows the finished-but-unclaimed check to one panel type on one day.
        isShowRed = FirstWeekActivityModel.Inst.HasFinishButNotAwardTaskForType(type, day);
        return isShowRed;
    }
    /// <summary>
    /// 某一天任务完成红点
    /// </summary>
    /// <returns></returns>
    public bool CheckFirstWeekActivity_Day(int day)
    {
        bool isShowRed = false;
        // Calls the day-only overload of the same model method used for a single type.
        isShowRed = FirstWeekActivityModel.Inst.HasFinishButNotAwardTaskForType(day);
        return isShowRed;
    }
    #endregion
    #region 签到
    public bool CheckSignIn()
    {
        bool isShowRed = false;
        //只要今天没签就显示小红点
        isShowRed = !SignInModel.Instance.TodaySigned || SignInModel.Instance.CanKeepOn;
        return isShowRed;
    }
    #endregion
    #region 主界面
    public bool CheckMainViewAll()
    {
        //武将进阶相关的有红点的话显示全部的红点
        if (CheckHeroOp_MainView())
        {
            // The lower main-view aggregate returns at the first true among hero operations,
            // formations, equipment fragments that can be combined, and the sociaty main node.
            return true;
        }

        if (CheckHasFormationToOperate())
        {
            return true;
        }

        if (CheckBagHasEnableCompoundItem(ItemBagType.equipment_part))
        {
            return true;
        }
        //军团战相关有红点的话刷新全部的红点
        if (CheckUnionMainView())
		{ 
			return true; 
		}
        return false;
    }

    public bool CheckMainViewUp()
    {
        // The upper aggregate returns at the first true among sign-in, seven-day tasks, growth
        // fund, recharge rewards, month card, town tasks and time-limited recruiting. The handlers
        // that dispatch MainView_Up_Bottom cover these same sources.
        if (CheckSignIn())
        {
            return true;
        }
        if (CheckFirstWeekActivity_All())
        {
            return true;
        }

        if (CheckGrowFundHasAwardCanGet())
        {
            return true;
        }
        // A recharge reward counts only when it exists and can be collected now; both conditions
        // must hold.
        if (RechargeModel.Instance.CheckHasRechargeAwardNotGet() && RechargeModel.Instance.CheckEnbaleGetRechargeAwardNow())
        {
            return true;
        }
        if (RechargeModel.Instance.ChecHaskMonthCardHaveNotGetAward())
        {
            return true;
        }
        if (CheckTownTask_HasFinishNotAward())
        {
            return true;
        }
        if (CheckTimeLimitRecruit())
        {
            return true;
        }
        return false;
    }

    public bool CheckMainSociatySupport()
    {
        // Read straight from SociatySupportModel's main-view flag.
        bool onShow = SociatySupportModel.Inst.NeedShowMainViewRedOneKey;
        return onShow;
    }
    #endregion
    #region 高峰检测
    public bool CheckQuickQueueMilitary()
    {
        // Shows only when wounded soldiers exist and no treatment is in progress.
        bool enableGet = !InvalidesModel.Inst.IsTreatment && (InvalidesModel.Inst.Data.NowWoundedCount > 0);
        return enableGet;
    }
    #endregion

    public bool CheckMapCrossServerSpyModel()
    {
        bool isRecruit = MapCrossServerSpyModel.Inst.InRecruit();
        bool isFull = MapCrossServerSpyModel.Inst.IsFullSpySoldierlNum();
        bool haveSpyTroops = isRecruit || isFull;
        // True only when neither recruiting is under way nor the spy troop is full. Either one
        // suppresses the mark.
        return !haveSpyTroops;
    }

    #region 祭坛

    /// <summary>
    /// 获取祭拜某类型的免费次数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetWorshipFreeTime(WorshipResType type)
    {
        // Free worship count for one resource type, from WorshipModel.
        int num = WorshipModel.Instance.GetFreeTime(type);
        return num;
    }
    #endregion

    #region 成长基金
    public bool CheckGrowFundHasAwardCanGet()
    {
        // True when any growth fund reward can be collected.
        bool enableGet = GrowUpFundsModel.Instance.CheckHasFundEnableGet();
        return enableGet;
    }
    #endregion

    #region 活动
    /// <summary>
    /// 指定活动是否有红点（脚本名）
    /// </summary>
    /// <param name="activityName"></param>
    public bool CheckActivityRedPoint(string activityName)
    {
        // Looks up the activity by script name; CheckActivityRedPoint_Sid uses the sid overload of
        // the same model method.
        bool isShowRedPoint = ActivityModel.Inst.OnShowRedPoint(activityName);
        return isShowRedPoint;
    }

    public bool CheckTroopAwardRedPoint(int index)
    {
        // index selects one troop reward entry.
        bool isShowRedPoint = ActivityModel.Inst.CheckRewardTheTroops(index);
        return isShowRedPoint;
    }
    /// <summary>
    /// 指定活动是否有红点（sid）
    /// </summary>
    /// <param name="sid"></param>
    public bool CheckActivityRedPoint_Sid(int sid)
    {
        bool isShowRedPoint = ActivityModel.Inst.OnShowRedPoint(sid);
        return isShowRedPoint;
    }
    /// <summary>
    /// 检查活动红点（主界面总红点）
    /// </summary>
    /// <returns></returns>
    public bool CheckActivityRedPoint_MainView()
    {
        // In cross-server play the activity aggregate is always hidden.
        if (CrossBattleModel.Inst.IsInServer)
            return false;

        bool isShowRedPoint = ActivityModel.Inst.CheckShowRedPointInMainView();
        return isShowRedPoint;
    }

    /// <summary>
    /// 检查限时招募
    /// </summary>
    /// <returns></returns>
    public bool CheckTimeLimitRecruit()
    {
        // The activity under this literal script name wins first. Otherwise any free time-limited
        // draw (count above 0) is enough.
        if (ActivityModel.Inst.OnShowRedPoint("active_ld"))
        {
            return true;
        }
        int freeTimes = WineShopModel.Instance.GetFreeTime(LotteryType.TimeLimitLottery);
        bool haveFreeTime = freeTimes > 0;
        return haveFreeTime;
    }
    #endregion
    #region 国事
    /// <summary>
    /// 小地图国事红点
    /// </summary>
    /// <returns></returns>
    public bool CheckCapicalEvent_Main()
    {
        // Both capital event checks read the same model flag, so the two nodes always agree.
        bool value = MapTownModel.Inst.mAllCapitalHasEvent;
        return value;
    }

    /// <summary>
    /// 国事总界面红点
    /// </summary>
    /// <returns></returns>
    public bool CheckCapicalEvent_AllCapital()
    {
        bool value = MapTownModel.Inst.mAllCapitalHasEvent;
        return value;
    }

    #endregion

    #region 酒馆_卡牌图鉴
    /// <summary>
    /// 卡牌图鉴界面
    /// </summary>
    /// <returns></returns>
    public bool CheckWineShop_HeroIllustrateView()
    {
        // Shows after a new hero has been collected, based on PlayerModel's flag.
        bool isShowRedPoint = PlayerModel.Inst.HasGetNewCollectHero;
        return isShowRedPoint;
    }

    /// <summary>
    /// 卡牌图鉴界面属性
    /// </summary>
    /// <returns></returns>
    public bool CheckWineShop_HeroIllustrateView_Attr()
    {
        bool isShowRedPoint = false;
        return isShowRedPoint;
    }
    /// <summary>
    /// 宝物图鉴界面
    /// </summary>
    /// <returns></returns>
    public bool CheckWineShop_TreasureIllustrateView()
    {
        // The treasure counterpart of the hero illustration flag, also read from PlayerModel.
        bool isShowRedPoint = PlayerModel.Inst.HasGetNewCollectTreasure;
        return isShowRedPoint;
    }
    #endregion

    #region 城镇任务
    /// <summary>
    /// 检测角色身上 是否有完成但没领取的任务
    /// </summary>
    public bool CheckTownTask_HasFinishNotAward()
    {
        // True when a town task is finished but its reward not yet claimed; also part of
        // CheckMainViewUp.
        bool hasFinishNotAward = MapTownTaskModel.Inst.HasFinishButNotAwardTsak();
        return hasFinishNotAward;
    }

    #endregion
    #region 临时队列
    /// <summary>
    /// 检查临时队列
    /// </summary>
    /// <returns></returns>
    public bool CheckTempQueue_MainView()
    {
        bool isShowRedPoint = false;
        return isShowRedPoint;
    }

    /// <summary>
    /// 检查临时队列建筑
    /// </summary>
    /// <returns></returns>
    public bool CheckTempQueue_Building()
    {
        bool isShowRedPoint = false;
        return isShowRedPoint;
    }
    /// <summary>
    /// 检查君主红点
    /// </summary>
    /// <returns></returns>
    public bool CheckMonarchRedPoint()
    {
        bool isActivity = false;
        // Delegates to MonarchModel's main-view check.
        isActivity = MonarchModel.Instance.CheckRedPoint_MainView();
        return isActivity;
    }
    #endregion
    #region 限时礼包
    /// <summary>
    /// 检查限时礼包(道具和宝箱)
    /// </summary>
    /// <returns></returns>
    public bool CheckLimitTimeGiftShowRedPoint()
    {
        //数据由活动那边读取
        if (ActivityModel.Inst.OnShowRedPoint("active_cash_award"))
            return true;

        // The activity under the literal script name is checked first, then LimitTimeGiftModel's
        // own flag.
        return LimitTimeGiftModel.Instance.NeedShowRedPoint;
    }
    #endregion
    #region 限时求助礼包
    public bool CheckLimitTimeHelpGiftShowRedPoint()
    {
        // Having watched today counts as a reason to show, checked before the model's own flag.
        if (LimitTimeGiftHelpModel.Instance.CheckTodayHasWatch())
            return true;

        return LimitTimeGiftHelpModel.Instance.NeedShowRedPoint;
    }
    #endregion
    #region 宝物图鉴
    /// <summary>
    /// 宝物图鉴红点
    /// </summary>
    /// <returns></returns> 
    public bool CheckTreasureIllustrate_HasLooked()
    {
        bool hasLooked = false;
        int treasureLevel = BuildingManager.Inst.GetBuildingLv(BuildingSID.Treasury);
        // Returns true only when the treasury is at level 1 or higher, the Treasury function is
        // open (checked with false as its second argument) and the stored flag says the view has
        // not been opened.
        if (treasureLevel >= 1 && FunctionModel.Instance.IsOpen(FUNCTION_ID.Treasury, false) && !PlayerPrefsManager.Instance.GetIfTreasureIllstrateHasLooked())
        {
            hasLooked = true;
        }
        return hasLooked;
    }
    #endregion

    #region 皇都争霸
    /// <summary>
    /// 争霸红点
    /// </summary>
    /// <returns></returns>
    public bool CheckImperialCapital_Fight()
    {
        bool hasLooked = false;
        // Both capital checks delegate to ImperialCapitalModel, one for the fight and one for the
        // shop.
        hasLooked = ImperialCapitalModel.Instance.CheckFightNeedShowRedPoint();
        return hasLooked;
    }
    /// <summary>
    ///皇都特惠店红点
    /// </summary>
    /// <returns></returns>
    public bool CheckImperialCapital_Shop()
    {
        bool hasLooked = false;
        hasLooked = ImperialCapitalModel.Instance.CheckShopNeedShowRedpoint();
        return hasLooked;
    }
    #endregion

    #region
    /// <summary>
    /// 军团盟军管理红点
    /// </summary>
    /// <returns></returns>
    public bool CheckSociatyManage()
    {
        bool hasLooked = false;
        // Having an ally (state Have) always hides the mark. Otherwise a pending invite, an unseen
        // ally view or the seed check is enough.
        if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have)
        {
            hasLooked = false;
        }
        else if (SociatyAllyModel.Instance.AllyInviteList.Count > 0 || !PlayerPrefsManager.Instance.GetSociatyAllyHasLooked() || CheckSociatySeed())
        {
            hasLooked = true;
        }
        return hasLooked;
    }
    /// <summary>
    /// 军团邀请红点
    /// </summary>
    /// <returns></returns>
    public bool CheckSociatyInvite()
    {
        bool hasLooked = false;
        // Invite and agree use identical logic: hidden when an ally exists, shown for a non-empty
        // invite list.
        if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have)
        {
            hasLooked = false;
        }
        else if (SociatyAllyModel.Instance.AllyInviteList.Count > 0)
        {
            hasLooked = true;
        }
        return hasLooked;
    }

    /// <summary>
    /// 军团求主的红点
    /// </summary>
    /// <returns></returns>
    public bool CheckSociatySeed()
    {
        bool hasLooked = false;
        // The seed mark is hidden in the Have and Time states, and otherwise shows until the
        // stored seed flag marks it as seen.
        if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have || SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Time)
        {
            hasLooked = false;
        }
        else if (!PlayerPrefsManager.Instance.GetSociatyAllySeedHasLooked())
        {
            hasLooked = true;
        }
        return hasLooked;
    }

    /// <summary>
    /// 军团同意邀请红点
    /// </summary>
    /// <returns></returns>
    public bool CheckSociatyAgree()
    {
        bool hasLooked = false;
        // Same rule as CheckSociatyInvite, exposed separately for the agree node.
        if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have)
        {
            hasLooked = false;
        }
        else if (SociatyAllyModel.Instance.AllyInviteList.Count > 0)
        {
            hasLooked = true;
        }
        return hasLooked;
    }
    #endregion

    #region 切换TA国
    public bool CheckChangeCountry()
    {
        bool bShow = false;
        // Shows whenever more days have passed since server open than the stored day. Example:
        // passDay 5 and a stored 4 give true; once 5 is stored it stays false until the next day
        // rollover.
        int passDay = CommonModel.Inst.GetOpenServerPassDay();
        int record = PlayerPrefsManager.Instance.GetChangeCountryOpenDay();
        bShow = passDay > record;
        return bShow;
    }

    #endregion

    #region 神秘商店
    public bool CheckMysteriousShop()
    {
        bool bShow = false;
        bShow = MysteriousShopModel.Instance.CheckShopNeedShowRedpoint();
        return bShow;
    }
    public bool CheckMysteriousShop_HasLooked()
    {
        bool bShow = false;
        // Both conditions are read, and the result is true when the shop has refreshed or the
        // stored looked flag is still unset.
        bool resfresh = MysteriousShopModel.Instance.CheckShopNeedShowRedpoint();
        if (!PlayerPrefsManager.Instance.GetMysteriousShopHasLooked())
        {
            bShow = true;
        }
        return bShow || resfresh;
    }

    public bool CheckMoneyTitle4BuyBtn_HasLooked()
    {
        bool isShow = false;
        if (!PlayerPrefsManager.Instance.GetMoneyTitle4BuyBtnHasLooked())
        {
            isShow = true;
        }
        //只有跨服时需要展示首次购买黑市按钮的气泡
        bool isInCrossServer = CrossBattleModel.Inst.IsInServer;
        // The non-short-circuit & still evaluates both bools, and the result is true only when the
        // button is unseen and the player is in cross-server play.
        return isShow & isInCrossServer;
    }

    #endregion

    /// <summary>
    /// 跨服战功勋排名主城界面图标红点
    /// </summary>
    /// <returns></returns>
    public bool CheckCrossBattleRank_HasLooked()
    {
        bool isShow = false;
        // Shows until the stored flag records that the rank window was opened.
        if (!PlayerPrefsManager.Instance.GetCrossBattleRankWindowHasLooked())
        {
            isShow = true;
        }

        return isShow;
    }

    /// <summary>
    /// 跨服战主界面“本次赛季结束倒计时”按钮红点
    /// </summary>
    /// <returns></returns>
    public bool CheckCrossBattleView_HasLooked()
    {
        //开战前两天
        bool isValidTime = TimeKit.GetNowUnixTime() - CrossBattleModel.Inst.GetCurSeasonDataStartTime() < 172800L;

        //是否已点击按钮
        bool isShow = false;
        // 172800 is 2 × 24 × 3600, so with second-based Unix time the mark can only show within 48
        // hours of GetCurSeasonDataStartTime. Example: start T and now T + 100000 pass the window;
        // T + 200000 do not.
        if (!PlayerPrefsManager.Instance.GetCrossBattleViewHasLooked())
        {
            isShow = true;
        }

        return isShow && isValidTime;
    }
    #endregion
}
