/*
 * Bridges game code and a native SDK component by message name. Outgoing calls pass a command
 * string and arguments through SendSDKMsg, which fetches the component on first use and hands it
 * this instance. The private snake_case methods each take one string payload, decode JSON where
 * needed, update shared state (isSDKLogindin, ServerInfo, AppInfo) and dispatch eSDKEvent events
 * through YKApplication's GlobalEvent. Many steps also record a step id through SendBIStep. The
 * classes after SDKHandler turn payloads into data: server list entries with their user info, the
 * login server result, package info, and store goods. Several role-data senders skip sending while
 * ServerInfo is still null, so they depend on auth_success having run first.
 */
using System.Collections.Generic;
using static Def;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine;
using YoukiaCore.MiniJson;
using System;


/// <summary>
/// Callers reach the class through the static inst field. The receive methods below are private and
/// are not called from this class.
/// </summary>
public class SDKHandler
{
    /// <summary>
    /// 调用shell
    /// </summary>
    public static SDKHandler inst = new SDKHandler();

    //SDK处理内容
    public const string SEND_LOGIN = "login";//登录
    /// <summary>
    /// Each value is the command name passed as msg to SendSDKMsg, so the string value decides
    /// which native command runs, not the constant's name.
    /// </summary>
    public const string SEND_LOGIN_EX = "loginEx";//登录
    public const string SEND_ENTER_GAME = "enterGame";//进入游戏
    public const string SEND_GET_SERVER_LIST = "getServerList"; //获取服务器列表
    public const string SEND_LOGIN_SERVER = "loginServer"; //登录游戏服务器
    public const string SEND_LOGINOUT = "loginout"; //loginout
    public const string SEND_SHOW_EXIT = "showExit";//退出确认
    public const string SEND_EXIT = "exit"; //退出

    public const string SEND_CREATE_ROLE = "createRole";//创建角色 
    public const string SEND_PUSH_NOTIFICATION = "pushNotification";//推送
    public const string SEND_CLEAR_ALL_NOTIFICATION = "cleanAllNotifi";//清除Android所有本迹推送通知
    public const string SEND_CLEAR_NOTIFICATION_IOS = "cleanNotifi";//清除IOS推送
    public const string SEND_GET_APPINFO = "getAppInfo"; //getAppInfo
    public const string SEND_DYNAMIC_UPDATE = "getDynamicUpdate"; //热更
    public const string SEND_SHARE = "sharePlatform";//分享

    public const string SEND_BUY = "buy";//购买
    public const string SEND_GET_GOODS_LIST = "getGoodsList";//获取商品列表

    /// <summary>
    /// Sent by SendBuyLimitTimeGood with a good id and an item id.
    /// </summary>
    public const string SEND_BUY_LIMIT_TIME_GOOD = "buy_pro";//购买限时抢购商品
    public const string SEND_GET_GOODS_LIST_PRO = "getGoodsList_pro";//获取限时抢购列表

    public const string SEND_PAY_GAME_ROLE_INFO = "payGameRoleInfo";//支付

    public const string SEND_GET_TENCENT_Q = "selectMoney";//获取腾讯Q点
    public const string SEND_BUY_TENCENT_Q = "buyTencent";//购买腾讯Q点

    public const string SEND_GET_MAINTAIN_NOTICE = "getMaintainNotice"; //getMaintainNotice 获取公告
    public const string SEND_COPY_CLIPBOARD = "setClipboard";//复制内容到系统剪贴板

    public const string SEND_START_RECORD_VEDIO = "startRecordVedio";//开始录音
    public const string SEND_STOP_RECORD_VEDIO = "stopRecordVedio";//停止录音
    public const string SEND_PLAY_VEDIO = "playVedio";//播放录音
    public const string SEND_UDP_PUSH = "udpPush";

    public const string SEND_SHARE_WEIXIN = "sharePlatform_WX";

    public const string SEND_SHARE_TIEBA = "sharePlatform_BD";

    public const string SEND_SHARE_Facebook = "sharePlatform_WX";

    /// <summary>
    /// SendBIStep picks SEND_STEP_INFO when its flag is null and SEND_STEP_INFO_Flag when a flag is
    /// given.
    /// </summary>
    public const string SEND_STEP_INFO = "gameStepInfo";   //BI统计
    public const string SEND_STEP_INFO_Flag = "gameStepInfoFlag";   //BI统计

    /// <summary>
    /// Sent by SendSDKUserInfo with seven role fields, after enter-game and before level-up
    /// messages.
    /// </summary>
    public const string GAME_ROLE_INFO = "gameRoleInfo";   //游戏角色信息

    public const string SEND_GET_BATTERY = "getBattery";    //取得电量

    public const string SEND_GET_MEMORY = "getMemory";  //取得内存

    public const string SEND_LEVEL_UP = "levelUp";  //等级上升 TalkingData

    public const string SEND_TX_SOCIAL = "txSocial";

    public const string SEND_TX_VPLUS = "txVPlayer";    //QQ会员状态

    public const string SEND_XINSHOUOVER = "completeXinshou";    //通知玩家新手数据
    public const string SEND_GUANKAOVER = "completeGuanKa";  //通知玩家关卡数据 
    public const string SEND_ACHIEVEMENTOVER = "unlockAchievement"; //通知玩家成就数据

    public const string SEND_SAVE_PHOTO = "svaePhotos"; //保存图片到相册
    public const string SEND_CONTACT_CUSTOM = "contactCustomer"; //通知客服

    public const string SEND_ContactKeFu = "contactKeFu"; //联系客服

    /// <summary>
    /// 服务器列表
    /// </summary>
    public SDK_LoginServerInfo ServerInfo;

    /// <summary>
    /// 包信息
    /// </summary>
    public SDK_AppInfo AppInfo;

    /// <summary>
    /// true--已经sdk登录成功
    /// </summary>
    public bool isSDKLogindin = false;

    // Java sdkevent对应的脚本
    Component androidSDKManager;
    #region Public

    /// <summary>
    /// Returns "" rather than null whenever IsSDK is false or the native call returns a null or
    /// empty string. A non-string result also becomes null through the as cast and then "". Callers
    /// therefore only need to test for an empty string.
    /// </summary>
    public string GetSDKUpdateResRoot()
    {
        if (Main.Inst.IsSDK)
        {
            InitAndroidSDKManager();
            string res = androidSDKManager.ref_InvokeMethod_Inst_Public("GetSDKUpdatePath", null) as string;
            if (string.IsNullOrEmpty(res))
            {
                Log.Warning("GetSDKUpdatePath path is NULL !!");
                return "";
            }

            return res;
        }
        return "";
    }

    /// <summary>
    /// Every outgoing message in this class goes through here. It logs the name, makes sure the
    /// native component is set up, then invokes its SendMsg with the name and the whole args array.
    /// There is no IsSDK check here, so callers that need one do it themselves.
    /// </summary>
    public void SendSDKMsg(string msg, params object[] args)
    {
        Log.Info(msg);
        InitAndroidSDKManager();
        androidSDKManager.ref_InvokeMethod_Inst_Public("SendMsg", msg, args);
    }

    /// <summary>
    /// The component is looked up only once; later calls reuse it. On that first lookup this
    /// instance is stored into the component's Handler field.
    /// </summary>
    void InitAndroidSDKManager()
    {
        if (androidSDKManager == null)
        {
            androidSDKManager = Reflection2.GetComponent("AndroidSDKManager", "SDKManager");
            androidSDKManager.ref_SetField_Inst_Public("Handler", this);
        }
    }

    /// <summary>
    /// Arguments go out in the order content, seconds, id.
    /// </summary>
    public void SendPushNotif(string content, int seconds, int id)
    {
        SendSDKMsg(SEND_PUSH_NOTIFICATION, content, seconds, id);
    }

    //清除Android所有本迹推送通知
    public void SendClearAllNotif()
    {
        SendSDKMsg(SEND_CLEAR_ALL_NOTIFICATION);
    }

    public void SendClearNotif(int id)
    {
        // iOS clears one notification by id. Every other platform sends the clear-all command,
        // with the id added as an extra argument.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SendSDKMsg(SEND_CLEAR_NOTIFICATION_IOS, id);
        }
        else
        {
            SendSDKMsg(SEND_CLEAR_ALL_NOTIFICATION, id);
        }
    }

    /*
    UDP通信，从游戏端向Android推送消息
    */
    public void SendAndroidUdpPush(string serverIp, string serverPort, string userId)
    {
        // On any platform other than Android nothing is sent.
        if (Application.platform == RuntimePlatform.Android)
        {
            SendSDKMsg(SEND_UDP_PUSH, serverIp, serverPort, userId);
        }
    }

    /// <summary>
    /// 发送Bugly游戏步骤信息
    /// </summary>
    /// <param name="step">步骤id，请查询官网</param>
    /// <param name="flag">0成功，1失败</param>
    public void SendBIStep(eBIStep step, string flag = null)
    {
        // Casts the enum to its int value and forwards to the int overload.
        SendBIStep((int)step, flag);
    }

    /// <summary>
    /// 发送Bugly游戏步骤信息
    /// </summary>
    /// <param name="step">步骤id，请查询官网</param>
    /// <param name="flag">0成功，1失败</param>
    public void SendBIStep(int step, string flag = null)
    {
        //方便调试
        Log.Info("SendBIStep:" + step + " " + step.ToString() + " " + flag); ;
        //bugly使用
        if (flag == null)
        {
            // With no flag, only the step id text is sent. For example, step 12 with flag "1" goes
            // out as gameStepInfoFlag, "12", "1", while step 12 with no flag goes out as
            // gameStepInfo, "12".
            SendSDKMsg(SEND_STEP_INFO, step.ToString());
        }
        else
        {
            SendSDKMsg(SEND_STEP_INFO_Flag, step.ToString(), flag);
        }
    }


    #endregion


    #region 发送SDK消息
    /// <summary>
    /// Starts SDK login with arguments "" and 0. login_failed and login_cancel resend the same
    /// command with 1 in place of 0.
    /// </summary>
    public void SendSDKloginEx()
    {
        SendSDKMsg(SEND_LOGIN_EX, "", 0);
        SendBIStep(eBIStep.SDKLoginUserEx);
    }
    #endregion

    #region 接收SDK消息

    /// <summary>
    /// Marks the SDK login as done before any server auth. Listeners of LoginUserSuccess see
    /// isSDKLogindin already true.
    /// </summary>
    void login_success(string args)
    {
        isSDKLogindin = true;
        SendBIStep(eBIStep.SDKLoginUserExSuccess);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.LoginUserSuccess);
    }


    /// <summary>
    /// Clears the flag and resends loginEx right away with 1. No event is dispatched, so game
    /// listeners are not told about the failure.
    /// </summary>
    void login_failed(string args)
    {
        isSDKLogindin = false;
        SendSDKMsg(SEND_LOGIN_EX, "", 1);
        SendBIStep(eBIStep.SDKLoginUserExFailed);
    }


    void login_cancel(string args)
    {
        isSDKLogindin = false;
        SendSDKMsg(SEND_LOGIN_EX, "", 1);
        SendBIStep(eBIStep.SDKLoginUserExCancel);
    }

    /// <summary>
    /// Server auth failure clears the same flag that login_success set, then records a step and
    /// dispatches LoginServerFailed.
    /// </summary>
    void auth_failed(string args)
    {
        isSDKLogindin = false;
        SendBIStep(eBIStep.SDKLoginServerFailed);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.LoginServerFailed);
    }

    /// <summary>
    /// The payload is a JSON object. serverUserinfo is either a string (no data) or a list, servers
    /// is a list of per-server arrays, and currLoginServers is an optional pipe-separated list of
    /// sids. All servers are built first, then the recent ones are picked out of them, then app
    /// info is requested, and finally the event carries both lists.
    /// </summary>
    void get_server_list_success(string args)
    {
        SDKHandler.inst.SendBIStep(eBIStep.SDKServerListSuccess);

        Log.Info("args===" + args);
        Dictionary<string, object> decode = Json.Decode(args) as Dictionary<string, object>;
        Log.Info(decode.Count + "");

        List<SDK_ServerListInfo> resultList = new List<SDK_ServerListInfo>();
        List<SDK_ServerListInfo> nearServerList = new List<SDK_ServerListInfo>();
        List<object> users = null;
        // A string here means there is no user data. users stays null, so every server keeps an
        // empty SDK_UserInfo.
        if (decode["serverUserinfo"] is string)
        {
            Log.Info("no Data ");
        }
        else
        {
            // If the value is neither a string nor a list, the cast fails and is only logged.
            // users stays null and the list is still built.
            try
            {
                users = (List<object>)decode["serverUserinfo"];
            }
            catch (Exception e)
            {
                Log.Error("SDK玩家信息异常:" + e);
            }
        }
        // servers is required. Every element is passed to SDK_ServerListInfo as a List<object>.
        List<object> servers = (List<object>)decode["servers"];
        string[] nearServers = null;
        // A missing or empty currLoginServers leaves nearServers null and nearServerList empty.
        if (decode.ContainsKey("currLoginServers"))
        {
            string _nearServers = decode["currLoginServers"].ToString();
            if (!string.IsNullOrEmpty(_nearServers))
            {
                nearServers = _nearServers.Split('|');
            }
        }
        for (int i = 0; i < servers.Count; i++)
        {
            resultList.Add(new SDK_ServerListInfo(servers[i] as List<object>, users));
        }
        if (nearServers != null)
        {
            for (int i = 0; i < nearServers.Length; i++)
            {
                // Recent servers follow the order of currLoginServers, not the server list order.
                // For example, "7|3|9" with servers 3 and 7 gives [7, 3]; 9 is skipped. A sid
                // repeated in the string is added twice.
                if (resultList.Exists(v => v.sid.ToString().Equals(nearServers[i])))
                {
                    nearServerList.Add(resultList.Find(v => v.sid.ToString().Equals(nearServers[i])));
                }
            }
        }

        //获取APPINFO
        SendSDKMsg(SEND_GET_APPINFO);
        // App info is requested after every server-list reply. get_app_info is the handler that
        // builds AppInfo from its payload.
        SDKHandler.inst.SendBIStep(eBIStep.SDKGetAppInfo);

        // Dispatched with two arguments, the full list first and then the recent list. Both may be
        // empty.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetServerListSuccess, resultList, nearServerList);
    }

    void get_server_list_failed(string _args)
    {
        SDKHandler.inst.SendBIStep(eBIStep.SDKServerListFailed);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetServerListFailed);
    }
    #endregion

    #region 游戏登录接口

    //登录成功
    void auth_success(string args)
    {
        // The flag is set before parsing, so it stays true even when building ServerInfo fails
        // below.
        isSDKLogindin = true;
        SDKHandler.inst.SendBIStep(eBIStep.SDKLoginServerSuccess);
        Dictionary<string, object> decode = Json.Decode(args) as Dictionary<string, object>;


        try
        {
            // If the constructor throws on a missing key or a bad port, the assignment never
            // happens. ServerInfo then keeps any earlier value, and LoginServerSuccess is not
            // dispatched.
            ServerInfo = new SDK_LoginServerInfo(decode);

            YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.LoginServerSuccess, ServerInfo);
        }
        catch (Exception e)
        {
            SDKHandler.inst.SendBIStep(eBIStep.SDKLoginServerException);
            Log.Error(e.Message, "\n", e.StackTrace);
        }
    }

    void get_app_info(string args)
    {
        SDKHandler.inst.SendBIStep(eBIStep.SDKGetAppInfoSuccess);
        AppInfo = new SDK_AppInfo(args);
        // IsShowTecentCoin is true only when the platform string equals the GetHashCode() text of
        // either Yingyongbao member. SendTxSocial and SendTxVPlus test the same pair.
        Main.Inst.IsShowTecentCoin = AppInfo.platform == Def.PlatFormType.Yingyongbao_Android.GetHashCode().ToString() ||
                                     AppInfo.platform == Def.PlatFormType.Yingyongbao_Android_2.GetHashCode().ToString();
    }

    //维护公告
    void get_maintainnotice(string args)
    {
        // The raw payload string is passed on without parsing.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetMaintainNoticeSuccess, args);
    }

    void share_success(string args)
    {
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.ShareSuccess);
    }

    void share_fail(string args)
    {
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.ShareFail);
    }

    void select_success(string args)
    {
        Log.Info("获取Q点成功", args);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetTencentQSuccess, args);
    }

    void buy_tencent_success(string args)
    {
        Log.Info("购买Q点成功");
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.BuyTencentQSuccess, args);
    }
    #endregion

    #region 充值接口
    /// <summary>
    /// The payload is a top-level JSON array of goods objects. The success step is recorded only
    /// when at least one item is present, but the event is dispatched either way. For example, "[]"
    /// still dispatches an empty list.
    /// </summary>
    void pay_goods_list(string args)
    {
        Log.Info("pay_goods_list args===" + args);
        SDKHandler.inst.SendBIStep(eBIStep.SDKGetGoodList);
        List<object> decode = Json.Decode(args) as List<object>;
        List<Json_Goods> resultList = new List<Json_Goods>();
        for (int i = 0; i < decode.Count; i++)
        {
            resultList.Add(new Json_Goods(decode[i] as Dictionary<string, object>));
        }
        if (resultList.Count > 0)
        {
            SDKHandler.inst.SendBIStep(eBIStep.SDKGetGoodListSucceed);
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetGoodListSuccess, resultList);
    }

    /// <summary>
    /// Only logs; no state changes and no event.
    /// </summary>
    void get_change_order(string args)
    {
        Log.Info("get_change_order    " + args);
    }

    public void SendBuyGood(string goodId)
    {
        SendSDKMsg(SEND_BUY, goodId);
    }

    public void SendPayGameRoleInfo(string money, string vip)
    {
        // The third argument is always an empty string.
        SendSDKMsg(SEND_PAY_GAME_ROLE_INFO, money, vip, "");
    }

    /// <summary>
    /// noNeedTimeHandler suppresses exactly one pay_success. The first callback after it is set
    /// clears it and returns without dispatching.
    /// </summary>
    void pay_success(string args)
    {
        if (RechargeModel.Instance.noNeedTimeHandler)
        {
            RechargeModel.Instance.noNeedTimeHandler = false;
            return;
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.pay_success);
    }

    void pay_failed(string args)
    {
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.pay_failed);
    }
    #endregion

    #region 限时抢购接口
    /// <summary>
    /// Parses like pay_goods_list but records no step. Both events receive the same list instance,
    /// so a change made by one listener is seen by the other.
    /// </summary>
    void pay_goods_list_pro(string args)
    {
        Log.Info("pay_goods_list args===" + args);
        List<object> decode = Json.Decode(args) as List<object>;
        List<Json_Goods> resultList = new List<Json_Goods>();
        for (int i = 0; i < decode.Count; i++)
        {
            resultList.Add(new Json_Goods(decode[i] as Dictionary<string, object>));
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetLimitTimeGoodsSuccess, resultList);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetLimitTimeHelpGoodsSuccess, resultList);
    }

    /// <summary>
    /// 购买限时商品
    /// </summary>
    /// <param name="goodId"></param>
    /// <param name="itemId"></param>
    public void SendBuyLimitTimeGood(string goodId, string itemId)
    {
        Log.Warning("buy_pro: goodId:" + goodId + "  itemId:" + itemId);
        SendSDKMsg(SEND_BUY_LIMIT_TIME_GOOD, goodId, itemId);
    }
    #endregion


    #region 处理角色相关数据
    /// <summary>
    /// Sends uid, nickname, level, server id, unescaped server name, "icon=" plus the icon, and the
    /// create time. It does no null check of its own, so ServerInfo must already be set. For
    /// example, a server name "S%201" goes out as "S 1".
    /// </summary>
    public void SendSDKUserInfo()
    {
        SendSDKMsg(GAME_ROLE_INFO,
            PlayerModel.Inst.Uid,
            PlayerModel.Inst.Nickname,
            PlayerModel.Inst.Lv.ToString(),
            ServerInfo.sid.ToString(),
            WWW.UnEscapeURL(ServerInfo.name),
            "icon=" + PlayerModel.Inst.Icon.icon,
            PlayerModel.Inst.createTime.ToString()
            );
    }

    /// <summary>
    /// 进入游戏处理
    /// </summary>
    public void SendEnterGame()
    {
        // Sends nothing unless IsSDK is true and ServerInfo exists. When it does send, the
        // enter-game message is followed by the full role info message.
        if (Main.Inst.IsSDK)
        {
            if (ServerInfo != null)
            {
                SendSDKMsg(SEND_ENTER_GAME,
                           PlayerModel.Inst.Uid,
                           PlayerModel.Inst.Nickname,
                           PlayerModel.Inst.Lv.ToString(),
                           ServerInfo.sid.ToString(),
                           WWW.UnEscapeURL(ServerInfo.name),
                           "icon=" + PlayerModel.Inst.Icon.icon);
                SendSDKUserInfo();
            }
        }
    }

    public void SendCreateRole()
    {
        if (Main.Inst.IsSDK)
        {
            if (ServerInfo != null)
            {
                // Uses the same six arguments as the enter-game message, without the create time.
                SendSDKMsg(SEND_CREATE_ROLE,
                           PlayerModel.Inst.Uid,
                           PlayerModel.Inst.Nickname,
                           PlayerModel.Inst.Lv.ToString(),
                           ServerInfo.sid.ToString(),
                           WWW.UnEscapeURL(ServerInfo.name),
                           "icon=" + PlayerModel.Inst.Icon.icon
                          );
            }
        }
    }

    public void SendLevelUp(int lv)
    {
        if (Main.Inst.IsSDK)
        {
            if (ServerInfo != null)
            {
                // Role info goes out before the level-up message, so the native side receives the
                // new level in both.
                SendSDKUserInfo();
                SendSDKMsg(SEND_LEVEL_UP, lv.ToString());
            }
        }
    }

    #region QQ联盟
    /// <summary>
    /// QQ联盟— 发送
    /// </summary>
    public void SendTxSocial()
    {
        // Sends only under the SDK, with AppInfo already received and its platform matching one of
        // the two members.
        if (Main.Inst.IsSDK)
        {
            if (SDKHandler.inst.AppInfo != null)
            {
                if (SDKHandler.inst.AppInfo.platform == Def.PlatFormType.Yingyongbao_Android.GetHashCode().ToString() ||
                    SDKHandler.inst.AppInfo.platform == Def.PlatFormType.Yingyongbao_Android_2.GetHashCode().ToString())
                {
                    SendSDKMsg(SEND_TX_SOCIAL);
                }
            }
        }
    }
    #endregion

    #region  QQ会员
    /// <summary>
    /// QQ会员— 发送
    /// </summary>
    public void SendTxVPlus()
    {
        // Same condition as SendTxSocial, folded into one if under the IsSDK check.
        if (Main.Inst.IsSDK)
            if (SDKHandler.inst.AppInfo != null && (SDKHandler.inst.AppInfo.platform == Def.PlatFormType.Yingyongbao_Android.GetHashCode().ToString() ||
                SDKHandler.inst.AppInfo.platform == Def.PlatFormType.Yingyongbao_Android_2.GetHashCode().ToString()))
            {
                SendSDKMsg(SEND_TX_VPLUS);
            }
    }

    #endregion

    /// <summary>
    /// 通知玩家新手数据
    /// </summary>
    public void SendCompleteXinshou()
    {
        // Skipped while ServerInfo is null. Arguments run nickname, uid, server id, unescaped
        // server name.
        if (ServerInfo != null)
        {
            SendSDKMsg(SEND_XINSHOUOVER, PlayerModel.Inst.Nickname, PlayerModel.Inst.Uid, ServerInfo.sid.ToString(), WWW.UnEscapeURL(ServerInfo.name));
        }
    }

    /// <summary>
    /// 通知玩家关卡数据
    /// </summary>
    /// <param name="LevelName">关卡名</param>
    public void SendCompleteGuanKa(string LevelName)
    {
        if (ServerInfo != null)
        {
            // Same four arguments as the newbie message, plus the level name last.
            SendSDKMsg(SEND_GUANKAOVER, PlayerModel.Inst.Nickname, PlayerModel.Inst.Uid, ServerInfo.sid.ToString(), WWW.UnEscapeURL(ServerInfo.name), LevelName);
        }
    }

    /// <summary>
    /// 通知成就完成
    /// </summary>
    /// <param name="AchievementName">成就名</param>
    public void SendUnlockAchievement(string AchievementName)
    {
        // Reads ServerInfo directly, so it needs auth_success to have set it.
        SendSDKMsg(SEND_ACHIEVEMENTOVER, PlayerModel.Inst.Nickname, PlayerModel.Inst.Uid, ServerInfo.sid.ToString(), WWW.UnEscapeURL(ServerInfo.name), AchievementName);
    }

    #endregion

    public void SendSDKLogout()
    {
        SendSDKMsg(SEND_LOGINOUT);
        SendBIStep(eBIStep.SDKLoginUserExLogOut);
    }


    public void SendExitGame()
    {
        SendSDKMsg(SEND_EXIT);
        SendBIStep(eBIStep.SDKExitGame);
    }

    public void SendShowExit()
    {
        SendSDKMsg(SEND_SHOW_EXIT);
    }

    #region 事件

    /// <summary>
    /// Clears the login flag. The game is released only when PlayerModel has a nickname. SDK login
    /// then restarts at once through SendSDKloginEx, which also records its step.
    /// </summary>
    void auth_logout(string args)
    {
        isSDKLogindin = false;
        Log.Warning("注销成功");
        if (PlayerModel.Inst.Nickname != null)
        {
            YKApplication.Instance.ReleaseGame();
        }
        SendSDKloginEx();
    }

    /// <summary>
    /// 显示退出
    /// </summary>
    /// <param name="args"></param>
    void show_exit(string args)
    {
        Log.Warning("SDK_退出");
        // Hands the exit prompt to Main instead of quitting directly.
        Main.Inst.ShowQuitApplication();
    }

    #endregion

    #region 录音与设备信息

    /// <summary>
    /// 保存图片到相册
    /// </summary>
    /// <param name="_Photo"></param>
    public void SavePhoto(string _Photo)
    {
        SendSDKMsg(SEND_SAVE_PHOTO, _Photo);
    }
    public void playVedio(string vedioUrl)
    {
        SendSDKMsg(SEND_PLAY_VEDIO, vedioUrl);
    }

    void start_playvedio(string str)
    {
        ChatModel.Instance.OnStartPlayAudio();
    }

    public void stopRecordVedio()
    {
        SendSDKMsg(SEND_STOP_RECORD_VEDIO);
    }

    //iOS调用的path  Android调用的 url  
    public void startRecordVedio(string aurl, string iurl, int quality, int vedioMaxTime)
    {
        // iOS sends iurl and Android sends aurl, each with quality and the maximum time as text.
        // On other platforms nothing is sent.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //ios
            SendSDKMsg(SEND_START_RECORD_VEDIO, iurl.ToString(), quality.ToString(), vedioMaxTime.ToString());
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            //android
            SendSDKMsg(SEND_START_RECORD_VEDIO, aurl.ToString(), quality.ToString(), vedioMaxTime.ToString());
        }
    }

    void record_vedio_sucess(string str)
    {
        // The payload must be a JSON object with url and time. time is converted with
        // GameUtils.Str2Int before being handed to ChatModel.
        Dictionary<string, object> decode = Json.Decode(str) as Dictionary<string, object>;
        var url = decode["url"].ToString();
        int time = GameUtils.Str2Int(decode["time"].ToString());
        ChatModel.Instance.OnRecordAuioSucceed(url, time);
    }

    void record_vedio_failed(string str)
    {
        // The raw payload is passed through as the failure text.
        string decode = str;
        ChatModel.Instance.OnRecordAudioFail(decode);
    }

    void current_battery(string str)
    {
        Log.Warning("取得电量:" + str);
        Dictionary<string, object> decode = Json.Decode(str) as Dictionary<string, object>;
        // level and scale must be integer text, or int.Parse throws and no event is dispatched.
        // For example, level "45" and scale "100" dispatch 45 and 100 as separate arguments.
        int level = int.Parse(decode["level"].ToString());
        int scale = int.Parse(decode["scale"].ToString());
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetBatteryPower, level, scale);
    }

    void get_memory(string str)
    {
        Log.Warning("取得内存:" + str);
        Dictionary<string, object> decode = Json.Decode(str) as Dictionary<string, object>;
        // Both values must be integer text within int range, otherwise int.Parse throws before
        // dispatch.
        int totalMem = int.Parse(decode["totalMem"].ToString());
        int availMem = int.Parse(decode["availMem"].ToString());
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.GetMemory, totalMem, availMem);
    }

    void show_game(string str)
    {
        // The payload is ignored; only ResumeGame is dispatched.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eSDKEvent.ResumeGame);
    }

    #endregion

}

#region 自定义数据结构

/// <summary>
/// One entry of the server list. It is built from a positional array plus an optional list of
/// per-server user records.
/// </summary>
public class SDK_ServerListInfo
{
    public int sid;
    public string name;
    public bool isHot;
    public bool isNew;
    public bool isOpen;
    public string centerUrl;
    public string ip;
    public int port;
    public string notOpenTips;
    public int openTime;
    /// <summary>
    /// Starts as an empty SDK_UserInfo, so servers with no matching user record still have a
    /// non-null userInfo.
    /// </summary>
    public SDK_UserInfo userInfo = new SDK_UserInfo();

    public SDK_ServerListInfo() { }

    /// <summary>
    /// Positions are 0 sid, 1 name, 2 hot, 3 new, 4 open, and optionally 5 tips and 6 open time.
    /// </summary>
    public SDK_ServerListInfo(List<object> server, List<object> users = null)
    {
        if (server == null)
        {
            Log.Error("服务器列表为空！！！！！");
        }
        //[[1,"服务器2",1,1,0,"测试提示","1234537065"]]
        sid = int.Parse(server[0].ToString());
        // For example, ["7","S7","1","0","0"] gives sid 7, isHot true, isNew false and isOpen
        // true. With only five items, the tips come from Lang.
        name = server[1].ToString();
        isHot = server[2].ToString() == "1";
        isNew = server[3].ToString() == "1";
        // Open is the reverse of hot and new: a "0" at index 4 means open, while index 2 and 3
        // mean true on "1".
        isOpen = server[4].ToString() == "0";
        if (server.Count > 5)
        {
            notOpenTips = server[5].ToString();
            // openTime stays 0 when the text does not parse as an int.
            int.TryParse(server[6].ToString(), out openTime);
        }
        else
        {
            notOpenTips = Lang.get("Common_weihu2");
        }
        // These three fields are always reset here; the server array does not carry them.
        centerUrl = "";
        ip = "";
        port = 0;
        try
        {
            if (users != null)
            {
                // Every record is scanned, so when several records share this sid the last one
                // wins. Each record's userinfo field is itself a JSON string and is decoded a
                // second time.
                for (int i = 0; i < users.Count; i++)
                {
                    Dictionary<string, object> serVerInfo = (Dictionary<string, object>)users[i];
                    if (serVerInfo["serverid"].ToString().Equals(sid.ToString()))
                    {
                        Dictionary<string, object> decode = Json.Decode(serVerInfo["userinfo"].ToString()) as Dictionary<string, object>;
                        userInfo = new SDK_UserInfo(decode["rolename"].ToString(), decode["rolelevel"].ToString(), decode["icon"].ToString());
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any failure while reading users is logged, and the entry is kept with whatever
            // userInfo it had at that point.
            Log.Error("SDK获取玩家详细数据异常:" + e);
        }
    }

    public override string ToString()
    {
        // Fields are joined with "|". notOpenTips, openTime and userInfo are left out.
        return "sid: " + sid + "|"
            +
            "name: " + name + "|"
            +
            "isHot: " + isHot + "|"
            +
            "isNew: " + isNew + "|"
            +
            "isOpen: " + isOpen + "|"
            +
            "centerUrl: " + centerUrl + "|"
            +
            "ip: " + ip + "|"
            +
            "port: " + port + "|";
    }

}

public class SDK_UserInfo
{
    public string name;
    public string lv;
    public string icon;

    public SDK_UserInfo() { }

    /// <summary>
    /// Level is kept as text, exactly as it arrives.
    /// </summary>
    public SDK_UserInfo(string _name, string _lv, string _icon)
    {
        name = _name;
        lv = _lv;
        icon = "Textures/Login/RoleIcon";
    }
    public override string ToString()
    {
        return "name: " + name + "|"
            +
            "lv: " + lv + "|"
            +
            "icon: " + icon;
    }
}



/// <summary>
/// Result of server auth. It holds the login and game URLs, plus the game endpoint split into ip
/// and port.
/// </summary>
public class SDK_LoginServerInfo
{
    public string loginUrl;
    public string gameBaseUrl;
    public string gameTongJiId;
    public string ip;
    public int port;

    public int sid;
    public string name;
    public SDK_LoginServerInfo(Dictionary<string, object> item)
    {
        loginUrl = item["loginurl"].ToString();
        gameBaseUrl = item["game_base_url"].ToString();
        gameTongJiId = item["game_tongji_id"].ToString();
        string[] tmpb = gameBaseUrl.Replace("http://", "").Split(':');
        ip = tmpb[0];
        port = int.Parse(tmpb[1]);
    }

}

public class SDK_AppInfo
{
    public string appName = "";
    public string appId;
    public string appVersion;
    public string deviceId;
    public string qudao;
    public string platform;

    /// <summary>
    /// Every key read here is required; a missing one throws out of the constructor and
    /// get_app_info. appVersion is read from the "version" key.
    /// </summary>
    public SDK_AppInfo(string msg)
    {
        Dictionary<string, object> decode = Json.Decode(msg) as Dictionary<string, object>;
        appName = decode["appName"].ToString();
        appId = decode["appId"].ToString();
        appVersion = decode["version"].ToString();
        deviceId = decode["deviceId"].ToString();
        qudao = decode["appId"].ToString();
        platform = decode["platform"].ToString();
    }
}

/// <summary>
/// 商品结构体
/// </summary>
public class Json_Goods
{
    /// <summary>
    /// 金额
    /// </summary>
    private string amount;
    /// <summary>
    /// 编号
    /// </summary>
    string id;
    /// <summary>
    /// 汇率
    /// </summary>
    string rate;
    public string Amount { get { return amount; } }
    public string ID { get { return id; } }
    public string Rate { get { return rate; } }

    string desc1;
    string desc2;
    string desc3 = "";
    string name;
    public string Desc1 { get { return desc1; } }
    public string Desc3 { get { return desc3; } }
    /// <summary>
    /// The icon path is built on each read. For example, desc2 "gem1" gives
    /// "Textures/RechargeIcon/gem1", and a null desc2 gives "Textures/RechargeIcon/".
    /// </summary>
    public string Desc2 { get { return string.Format("Textures/RechargeIcon/{0}", desc2); } }
    public string Name { get { return name; } }

    /// <summary>
    /// 首充双倍标志
    /// </summary>
    bool firstDouble;
    /// <summary>
    /// 是否显示
    /// </summary>
    bool visible;
    public bool IsFirstDouble { get { return firstDouble; } }
    public bool IsVisible { get { return visible; } }

    /// <summary>
    /// 已充值是否显示
    /// </summary>
    bool chargedVisible;
    public bool IsChargedVisiable { get { return chargedVisible; } }
    /// <summary>
    /// 0:直接支付，1：限时抢购支付
    /// </summary>
    int type;
    /// <summary>
    /// 限购描述
    /// </summary>
    string limitdesc;
    /// <summary>
    /// Filled only by setEndTime; it stays null until that runs.
    /// </summary>
    string timeDesc;
    /// <summary>
    /// 0：普通首充；1：卓越首充
    /// </summary>
    int groomType;
    public int Type { get { return type; } }
    public string LimitDesc { get { return limitdesc; } }
    public string TimeDesc { get { return timeDesc; } }
    public int GroomType { get { return groomType; } }

    /// <summary>
    /// 截止时间戳
    /// </summary>
    int endTime;

    /// <summary>
    /// 开始时间戳
    /// </summary>
    int begTime;

    /// <summary>
    /// 已经购买
    /// </summary>
    int buyCount;

    /// <summary>
    /// 最大可购买次数
    /// </summary>
    int maxBuy;

    /// <summary>
    /// 赠送道具类型 0：金币；1：体力；2：精华；3：声望
    /// </summary>
    int giftType;

    /// <summary>
    /// 赠送道具数量
    /// </summary>
    int giftCount;

    /// <summary>
    /// 存储限时商品的领取状态
    /// </summary>
    bool m_bGetAward;


    public int EndTime { get { return endTime; } }
    public int StartTime { get { return begTime; } }
    public int BuyCount { get { return buyCount; } }
    public int MaxBuyTime { get { return maxBuy; } }
    public int GiftType { get { return giftType; } }
    public int GiftCount { get { return giftCount; } }
    public bool IsGetAward { get { return m_bGetAward; } }


    public Json_Goods() { }
    /// <summary>
    /// amount, id, rate and name are required. The other keys are optional and leave the field
    /// defaults when absent: false, 0, null, or "" for desc3. A flag becomes true only when its
    /// text is exactly "true".
    /// </summary>
    public Json_Goods(Dictionary<string, object> data)
    {
        amount = data["amount"].ToString();
        id = data["id"].ToString();
        rate = data["rate"].ToString();
        name = data["name"].ToString();
        if (data.ContainsKey("desc1")) desc1 = data["desc1"].ToString();
        if (data.ContainsKey("desc2")) desc2 = data["desc2"].ToString();
        if (data.ContainsKey("desc3")) desc3 = data["desc3"].ToString();
        if (data.ContainsKey("firstDouble")) firstDouble = data["firstDouble"].ToString() == "true";
        if (data.ContainsKey("visible")) visible = data["visible"].ToString() == "true";
        if (data.ContainsKey("chargedVisible")) chargedVisible = data["chargedVisible"].ToString() == "true";
        if (data.ContainsKey("type")) type = int.Parse(data["type"].ToString());
        if (data.ContainsKey("groomType")) groomType = int.Parse(data["groomType"].ToString());
    }

    /// <summary>
    /// Sets the display and type fields in one call. The time, buy count and max buy fields are
    /// left to the setters below.
    /// </summary>
    public void Init(string _id, string _name, string _amount, string _rate, string _desc1, string _desc2, bool _bFirstDouble, bool _bVisiable, bool _bChargedVisiable, int _type, int _giftType, int _groomType, string _desc3 = "")
    {
        id = _id;
        name = _name;
        amount = _amount;
        rate = _rate;
        desc1 = _desc1;
        desc2 = _desc2;
        firstDouble = _bFirstDouble;
        visible = _bVisiable;
        chargedVisible = _bChargedVisiable;
        type = _type;
        giftType = _giftType;
        groomType = _groomType;
        desc3 = _desc3;//次数描述
    }

    public void SetType(int _type)
    {
        type = _type;
    }

    /// <summary>
    /// The value is parsed as an int and turned into a DateTime through TimeKit.GetDateTime.
    /// timeDesc is then formatted through Lang key SDKHandler_1 from the year, month and day.
    /// </summary>
    public void setEndTime(string time)
    {
        endTime = int.Parse(time);
        DateTime resultTime = TimeKit.GetDateTime(endTime);
        timeDesc = Lang.get("SDKHandler_1", resultTime.Year, resultTime.Month, resultTime.Day);
    }

    public void setBeginTime(string time)
    {
        // Like the other string setters here, this uses int.Parse, so any non-integer text throws
        // and leaves the field unchanged.
        begTime = int.Parse(time);
    }

    public void setBuyCount(string count)
    {
        buyCount = int.Parse(count);
    }

    public void setBuyMaxNum(string max)
    {
        maxBuy = int.Parse(max);
    }

    public void setGiftType(string type)
    {
        giftType = int.Parse(type);
    }

    public void setGiftNum(string num)
    {
        giftCount = int.Parse(num);
    }

    public void setGroomType(string type)
    {
        groomType = int.Parse(type);
    }
    public void setIsGetAward(bool ifGet)
    {
        // Only this setter changes the award state; neither constructor nor Init touches it.
        m_bGetAward = ifGet;
    }

    public void setIfFirstDouble(bool isDouble)
    {
        firstDouble = isDouble;
    }
}
#endregion
