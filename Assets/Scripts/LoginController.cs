/*
 * Runs the login screen, from account and server choice through to opening the first in-game page.
 * Initialization finds the UI parts, wires the buttons, subscribes to global SDK events and then
 * starts SDK or local login. In SDK mode the chain is: user login succeeds, the server list is
 * requested, InitServerList sorts it and picks a server, the login button leads to
 * CheckFinalLogin, the SDK answers "loginServer", and DoLoginGameServer connects. Local and
 * trusteeship modes skip the SDK and go straight from CheckFinalLogin to DoLoginGameServer.
 * OnLoginResult then opens role creation, the main page, the map view or role selection, depending
 * on the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Resource;
using UnityEngine.UI;
using YoukiaUnity.Stage;
using YoukiaUnity.GUI;

/// <summary>
/// 登入游戏界面
/// </summary>
public class LoginController : GuiTreeController
{
    private AorButton _submitButton; // 登陆按钮
    private AorButton _resetButton;  // 切换账号按钮
    private AorButton mServerSelector;  // 服务器选择按钮
    private AorButton mAgreementBtn; //隐私协议按钮

    /// <summary>
    /// Currently chosen server; read and written only through the serverData property so the labels
    /// stay in step.
    /// </summary>
    private SDK_ServerListInfo _serverData = null;
    /// <summary>
    /// Assigning a server refreshes the region, name and state labels and records the name in
    /// CommonModel; assigning null leaves the labels showing the previous server.
    /// </summary>
    private SDK_ServerListInfo serverData
    {
        get { return _serverData; }
        set
        {
            this._serverData = value;
            if (this._serverData != null)
            {
                this.mSelectedServer.text = this._serverData.name;
                this.mSelectedServerRegion.text = this._serverData.sid.ToString();
                // Reuses the Gradient on the state label or adds one the first time, so
                // GetServerStateWithGradient always gets a component to colour.
                YoukiaUnity.GUI.AorUI.effects.Gradient gradient = this.mSelectedServerState.GetComponent<YoukiaUnity.GUI.AorUI.effects.Gradient>();
                if (null == gradient)
                {
                    gradient = this.mSelectedServerState.gameObject.AddComponent<YoukiaUnity.GUI.AorUI.effects.Gradient>();
                }
                this.mSelectedServerState.text = LoginModel.Inst.GetServerStateWithGradient(this._serverData, gradient);
                CommonModel.Inst.CurServerName = this._serverData.name;
            }
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Static flag that stays true while this screen is up; every path that opens another page,
        // and OnDestroy, clears it.
        LoginController.isThisOpen = true;
        mLoGo = transform.Find("Logo").gameObject;

        Reflection2.LauncherComplete();

        m_objLoginBg = transform.Find("InputIDBg").gameObject;
        mLoginName = transform.Find("InputID").GetComponent<AorInputField>();
        mTrusteeshipAddress = transform.Find("TrusteeshipAddress").GetComponent<InputField>();
        mSelectedServerRegion = transform.Find("SeverSelector/LeftRegionWriting").GetComponent<Text>();
        mSelectedServer = transform.Find("SeverSelector/LeftRegionNameWriting").GetComponent<Text>();
        mSelectedServerState = transform.Find("SeverSelector/MiddleWriting").GetComponent<Text>();

        _submitButton = transform.Find("LoginnButton").GetComponent<AorButton>();
        _submitButton.onClick.AddListener(OnClickLoginBtn);
        _resetButton = transform.Find("ResetButton").GetComponent<AorButton>();
        _resetButton.onClick.AddListener(OnClickResetBtn);

        // Starts an asynchronous load; the effect object is stored only once the loader calls
        // back.
        InitEffectModel();

        VerTxt = transform.Find("VerTxt").GetComponent<Text>();
        // The version label shows the value of global config entry 48 as it is.
        VerTxt.text = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(48, null).value;

        TecmoTxt = transform.Find("TecmoTxt").GetComponent<Text>();
        TecmoTxt.text = Lang.get("TecmoDesc");
        mAgreementBtn = transform.Find("Tip_Agreement/Bg").GetComponent<AorButton>();
        mAgreementBtn.onClick.AddListener(OnAgreementClick);

        // Events must be registered before InitLoginData, because that call can start the SDK
        // server-list request whose reply arrives through these handlers.
        AddEvents();
        InitLoginData();

        CheckAgreementVersion();
    }

    private void AddEvents()
    {
        // All five handlers are added only if LoginUserSuccess has no handler yet; if one is
        // already registered, none of the five are added.
        if (!YKApplication.Instance.GlobalEvent.ContainedEvent(eSDKEvent.LoginUserSuccess))
        {
            YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.LoginUserSuccess, OnSDKLoginUserSuccess);
            YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.GetServerListSuccess, OnSDKServerListSuccess);
            YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.GetServerListFailed, OnSDKServerListFailed);
            YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.LoginServerSuccess, OnSDKLoginServerSuccess);
            YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.LoginServerFailed, OnSDKLoginServerFailed);
        }
    }

    /// <summary>
    /// Undoes AddEvents; called from OnDestroy so the global event hub keeps no handlers of a
    /// destroyed screen.
    /// </summary>
    private void RemoveEvents()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.LoginServerSuccess, OnSDKLoginServerSuccess);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.LoginServerFailed, OnSDKLoginServerFailed);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.LoginUserSuccess, OnSDKLoginUserSuccess);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.GetServerListSuccess, OnSDKServerListSuccess);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.GetServerListFailed, OnSDKServerListFailed);
    }

    //缓存灯光效果模型预设
    private GameObject mEffectObject;

    /// <summary>
    /// 初始化灯光效果模型数据
    /// </summary>
    private void InitEffectModel()
    {
        // The callback receives a FResourceRefKeeper and uses its gameObject as the effect root; a
        // null result is ignored.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/denglujiemian_effect/LoginEffectRoot", (obj) =>
        {
            if (obj == null)
                return;

            // Unity's overloaded null check is true here when this controller was destroyed before
            // loading finished, so the loaded object is destroyed instead of kept.
            if (this == null)
            {
                GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }

            FrameWork.FResourceRefKeeper temp = obj as FrameWork.FResourceRefKeeper;
            this.mEffectObject = temp.gameObject;

            // Size is scaled by the screen's aspect ratio: at 1920×1080 it is 8.888889×1080/1920 ≈
            // 5.0, at 2400×1080 about 4.0.
            this.mEffectObject.transform.Find("LookAt/Camera").GetComponent<Camera>().orthographicSize = c16_9CameraSize * Screen.height / Screen.width;
        });
    }

    /// <summary>
    /// 隐藏LOGO上的光效
    /// </summary>
    /// <param name="_Args"></param>
    private void HideLightEffect(params object[] _Args)
    {
        // Deactivates the whole "Logo" object found in Initialization, not only a part of it.
        if (this.mLoGo != null)
        {
            this.mLoGo.SetActive(false);
        }
    }

    /// <summary>
    /// 16:9
    /// </summary>
    private const float c16_9CameraSize = 8.888889f;
    /// <summary>
    /// 背景框
    /// </summary>
    private GameObject m_objLoginBg;
    /// <summary>
    /// 姓名
    /// </summary>
    private AorInputField mLoginName;

    /// <summary>
    /// Free-text server address, shown and used only in trusteeship (IsTuoGuan) mode.
    /// </summary>
    private InputField mTrusteeshipAddress;

    /// <summary>
    /// 服务器区
    /// </summary>
    private Text mSelectedServerRegion = null;

    /// <summary>
    /// 服务器名称
    /// </summary>
    private Text mSelectedServer = null;

    /// <summary>
    /// 服务器状态
    /// </summary>
    private Text mSelectedServerState = null;

    private GameObject mLoGo = null;

    public static bool isThisOpen = false;

    /// <summary>
    /// 初始化登录数据
    /// </summary>
    private void InitLoginData()
    {
        // SDK mode hides the manual account fields and waits for the SDK; otherwise the local
        // server list is loaded and shown at once.
        if (Main.Inst.IsSDK)
        {
            //检查SDK是否已登录成功,没有登录成功就发送SDK登录
            if (SDKHandler.inst.isSDKLogindin)
            {
                OnSDKLoginUserSuccess();
            }
            else
            {
                // If the SDK is not logged in yet, the SDK login request is sent through a 0.1
                // second timer rather than immediately.
                TimerManager.AddTimer(0.1f, SDKHandler.inst.SendSDKloginEx);
            }
            m_objLoginBg.SetActive(false);
            mLoginName.gameObject.SetActive(false);
        }
        else
        {
            m_objLoginBg.SetActive(true);
            mLoginName.gameObject.SetActive(true);

            // LoadLocalServerList must fill LoginModel before InitServerList sorts and picks from
            // it.
            LoginModel.Inst.LoadLocalServerList();
            InitServerList();
        }
    }

    /// <summary>
    /// Marks the SDK as logged in and asks for the server list; the reply comes back as
    /// GetServerListSuccess or GetServerListFailed.
    /// </summary>
    private void OnSDKLoginUserSuccess(params object[] args)
    {
        Log.Warning("OnSDKLoginSuccess: 登录成功");
        SDKHandler.inst.isSDKLogindin = true;
        SDKHandler.inst.SendBIStep(eBIStep.SDKGetServerListInfo);
        SDKHandler.inst.SendSDKMsg("getServerList");
    }

    private void OnSDKLoginServerFailed(params object[] args)
    {
        // A failed server login clears the SDK login flag, so the next login click sends an SDK
        // login first.
        SDKHandler.inst.isSDKLogindin = false;
    }

    /// <summary>
    /// 获取服务器列表成功回调
    /// </summary>
    /// <param name="args"></param>
    private void OnSDKServerListSuccess(params object[] args)
    {
        // The event arguments must be the full server list at index 0 and the recommended list at
        // index 1.
        LoginModel.Inst.ServerList = (List<SDK_ServerListInfo>)args[0];
        LoginModel.Inst.NearList = (List<SDK_ServerListInfo>)args[1];

        // The maintenance notice is requested only while no notices are cached.
        if (LoginModel.Inst.NoticeList.Count <= 0)
        {
            SDKHandler.inst.SendSDKMsg("getMaintainNotice");
        }
        InitServerList();
    }

    /// <summary>
    /// 获取服务器列表失败回调
    /// </summary>
    /// <param name="args"></param>
    private void OnSDKServerListFailed(params object[] args)
    {
        // The confirm callback restarts the SDK login, which requests the server list again on
        // success.
        PopViewManager.Instance.ShowConfirmView(Lang.get("Common_timeoutServerList"), "", "", (obj) => { SDKHandler.inst.SendSDKloginEx(); });
    }

    private void OnSDKLoginServerSuccess(params object[] args)
    {
        // Arrives only after CheckFinalLogin sent "loginServer", which it does only with a
        // non-null serverData.
        SDK_LoginServerInfo serverLogin = args[0] as SDK_LoginServerInfo;
        //使用从SDK的服务器列表获取的名全,SID,连接gameServer后的服务器列表保持一致
        serverLogin.name = serverData.name;
        serverLogin.sid = serverData.sid;

        PlayerModel.Ip = serverLogin.ip;
        PlayerModel.Port = serverLogin.port;
        PlayerModel.UserName = serverLogin.loginUrl;
        // Ip, Port and UserName in PlayerModel are what DoLoginGameServer connects with.
        DoLoginGameServer();
    }

    /// <summary>
    /// 初始化服务器列表
    /// </summary>
    private void InitServerList()
    {
        // Sort order: new-and-hot first, then hot, then new, then higher sid. Example: A(new, hot,
        // sid 5), B(hot, sid 9), C(new, sid 12), D(neither, sid 20) gives A, B, C, D.
        LoginModel.Inst.ServerList = (from v in LoginModel.Inst.ServerList orderby v.isNew && v.isHot descending, v.isHot descending, v.isNew descending, v.sid descending select v).ToList<SDK_ServerListInfo>();
        mServerSelector = this.transform.Find("SeverSelector").GetComponent<AorButton>();
        // Clearing listeners before re-adding one keeps repeated InitServerList calls from
        // stacking click handlers; the new handler attaches two frames later.
        mServerSelector.onClick.RemoveAllListeners();
        GameUtils.DelayFrameExcute(2, () => {
            mServerSelector.onClick.AddListener(OnClickSelectServer); });

        if ((YKApplication.Instance as Main).IsTuoGuan)
        {
            // In Unity's InputField a characterLimit of 0 means no length limit.
            mLoginName.characterLimit = 0;
            mTrusteeshipAddress.gameObject.SetActive(true);
            if (PlayerPrefsManager.Instance.GetTrusteeshipAddress() != "")
            {
                mTrusteeshipAddress.text = PlayerPrefsManager.Instance.GetTrusteeshipAddress();
            }

            if (PlayerPrefsManager.Instance.GetTrusteeshipName() != "")
            {
                mLoginName.text = PlayerPrefsManager.Instance.GetTrusteeshipName();
            }
        }

        // On a refreshed list the chosen server is swapped for the entry with the same sid, so its
        // state label reflects the new data. With no server yet, the first recommended server is
        // picked, else the first of the sorted list, else none.
        if (serverData != null)
        {
            for (int i = 0; i < LoginModel.Inst.ServerList.Count; ++i)
            {
                SDK_ServerListInfo item = LoginModel.Inst.ServerList[i];
                if (serverData.sid == item.sid)
                {
                    serverData = item;
                    break;
                }
            }

            // Finishes a login click that waited for this list refresh; this only happens when a
            // server is selected.
            if (this.waitCheckServerToLogin)
            {
                this.waitCheckServerToLogin = false;
                this.CheckFinalLogin();
            }
        }
        else if (LoginModel.Inst.NearList.Count > 0) serverData = LoginModel.Inst.NearList[0];
        else serverData = LoginModel.Inst.ServerList.Count > 0 ? LoginModel.Inst.ServerList[0] : null;

        // Manual accounts prefill the account saved in PlayerPrefs; this runs after the
        // trusteeship prefill and overwrites it.
        mLoginName.gameObject.SetActive(!Main.Inst.IsSDK);
        if (!Main.Inst.IsSDK)
        {
            mLoginName.text = PlayerPrefsManager.Instance.GetAccount();
        }
    }

    /// <summary>
    /// SDK mode clears the nickname and logs the SDK out if logged in; local mode releases the game
    /// and reloads the local server list.
    /// </summary>
    private void OnClickResetBtn()
    {
        if (Main.Inst.IsSDK)
        {
            PlayerModel.Inst.Nickname = null;
            if (SDKHandler.inst.isSDKLogindin)
            {
                SDKHandler.inst.SendSDKMsg("loginout");
            }
        }
        else
        {
            YKApplication.Instance.ReleaseGame();
            LoginModel.Inst.LoadLocalServerList();
        }
    }

    /// <summary>
    /// Set by the login click in SDK mode so the next InitServerList call runs CheckFinalLogin with
    /// fresh server data.
    /// </summary>
    private bool waitCheckServerToLogin = false;

    private void OnClickLoginBtn()
    {
        CrossBattleModel.Inst.IsInServer = false;

        if (Main.Inst.IsSDK)
        {
            if (!SDKHandler.inst.isSDKLogindin)
            {
                SDKHandler.inst.SendSDKloginEx();
                return;
            }

            // The reset button is disabled until DelaySetSubmitBtnInterable runs from the timer
            // that CheckFinalLogin starts.
            _resetButton.interactable = false;
            waitCheckServerToLogin = true;
            SDKHandler.inst.SendSDKMsg("getServerList");
        }
        else
        {
            this.CheckFinalLogin();
        }

        // Both static flags are cleared whichever login path was taken, even when the click
        // returned early to start the SDK login.
        MainRightTopView.is_pull_top = false;
        MapViewController.is_pull_top = false;
    }

    /// <summary>
    /// Runs the checks before connecting. Every early return re-enables the button at once;
    /// otherwise it comes back through the 5 second timer.
    /// </summary>
    private void CheckFinalLogin()
    {
        ///< 按钮置灰
        _submitButton.interactable = false;

        // The timer is started before the checks, so it fires even after an early return.
        TimerManager.AddTimer(5f, DelaySetSubmitBtnInterable);

        if (serverData == null)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Common_unselectServer"));
            _submitButton.interactable = true;
            SDKHandler.inst.SendBIStep(eBIStep.NoServerDataAlert);
            return;
        }

        // A closed server shows its own notOpenTips, or the generic maintenance text when that is
        // null or empty.
        if (!serverData.isOpen)
        {
            if (String.IsNullOrEmpty(serverData.notOpenTips))
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Common_weihu2"));
            }
            else
            {
                PopViewManager.Instance.ShowPopView(serverData.notOpenTips);
            }

            _submitButton.interactable = true;
            SDKHandler.inst.SendBIStep(eBIStep.MaintenanceServer);
            return;
        }

        // In SDK mode the game server address comes from the SDK's LoginServerSuccess reply, not
        // from this method.
        if (Main.Inst.IsSDK)
        {
            if (!SDKHandler.inst.isSDKLogindin)
            {
                SDKHandler.inst.SendSDKloginEx();
            }
            else
            {
                SDKHandler.inst.SendSDKMsg("loginServer", serverData.sid.ToString());
                SDKHandler.inst.SendBIStep(eBIStep.SDKLoginServer);
            }

            return;
        }

        // Local and trusteeship modes need a non-empty account name.
        if (mLoginName.text.Equals(String.Empty))
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Tips_LoginName"));
            _submitButton.interactable = true;
            return;
        }
        PlayerModel.UserName = mLoginName.text;
        DoLoginGameServer();
    }

    /// <summary>
    /// Null checks cover the timer firing after the screen's buttons are gone.
    /// </summary>
    private void DelaySetSubmitBtnInterable() {
        if(_submitButton != null) {
            _submitButton.interactable = true;
        }
        if(_resetButton != null) {
            _resetButton.interactable = true;
        }
    }


    /// <summary>
    /// 发送登录游戏服务器请求
    /// </summary>
    private void DoLoginGameServer()
    {
        // Trusteeship mode expects the address text as host and port separated by ':', with the
        // second part parsed as an int; both fields are saved for the next start.
        if ((YKApplication.Instance as Main).IsTuoGuan)
        {
            string[] address_ary = mTrusteeshipAddress.text.Split(':');
            PlayerPrefsManager.Instance.SetTrusteeshipAddress(mTrusteeshipAddress.text);
            PlayerPrefsManager.Instance.SetTrusteeshipName(mLoginName.text);
            PlayerModel.Ip = address_ary[0];
            PlayerModel.Port = int.Parse(address_ary[1]);
            PlayerModel.UserName = mLoginName.text;
        }
        else if (!Main.Inst.IsSDK)
        {
            // Local mode takes the address from the chosen server and saves the account and server
            // into local history.
            PlayerModel.Ip = serverData.ip;
            PlayerModel.Port = serverData.port;
            PlayerModel.UserName = mLoginName.text;
            PlayerPrefsManager.Instance.SetAccount(mLoginName.text);
            LoginModel.Inst.AddLocalHistory(serverData);
        }
        // Goods lists come from the SDK in SDK mode and from local data otherwise.
        if (Main.Inst.IsSDK)
        {
            RechargeModel.Instance.SendGetSdkGoodList();
            LimitTimeGiftModel.Instance.SendGetSdkGoodList();
            LimitTimeGiftHelpModel.Instance.SendGetSdkGoodList();
        }
        else
        {
            RechargeModel.Instance.CreateGoodsByLocalData();
            LimitTimeGiftModel.Instance.CreateGoodsByLocalData();
            LimitTimeGiftHelpModel.Instance.CreateGoodsByLocalData();
        }
        LoginController.isThisOpen = false;

        ///  关闭所有的连接 连接新的服务器
        ConnectManager.manager().factory.closeAllConnects();
        SDKHandler.inst.SendBIStep(eBIStep.LoginGameServerConnect);
        // Any existing connection is closed first; the callback runs only after the new connection
        // to PlayerModel.Ip and Port is up.
        ConnectManager.manager().factory.newConnect(PlayerModel.Ip, PlayerModel.Port,
           () =>
           {
               // Connection flags are set and the Connect event is sent before DoLogin, whose
               // reply goes to OnLoginResult.
               GameNetBase.isCounectEd = true;
               GameNetBase.isReCounecting = false;
               YKApplication.Instance.GlobalEvent.DispatchEvent(eYKNetEvent.Connect);
               SDKHandler.inst.SendBIStep(eBIStep.LoginGameServer);
               GameNetBase.getNet<LoginNet>().UserInfoForMyCityMapPos();
               GameNetBase.getNet<LoginNet>().DoLogin(false, OnLoginResult);
           });
    }

    /// <summary>
    /// 选择服务器
    /// </summary>
    private void OnClickSelectServer()
    {
        // The server list window hands the picked server back through this callback, which goes
        // through the serverData setter.
        CallBack<SDK_ServerListInfo> action = data =>
        {
            serverData = data;
        };
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerListWindow, action);
    }

    /// <summary>
    /// 登陆游戏认证成功回调
    /// </summary>
    /// <param name="args"></param>
    private void OnLoginResult(bool isHaveRole, bool isMergeChangeCountry, object[] args, string ver)
    {
        // Guide state is reset for every login result before branching.
        PlayerModel.Inst.guideStep = 0;
        PlayerModel.Inst.guideWaitFix = true;
        HideLightEffect();

        // The change-country reply is read by position: price, minimum level, message, then an
        // array holding the country and its awards.
        if (isMergeChangeCountry)
        {
            GameNetBase.getNet<ChangeCountryNet>().GetChangeCountryInfo(_ret =>
            {
                int price = GameUtils.Str2Int(_ret.Value[0].getValueString());
                int minLv = GameUtils.Str2Int(_ret.Value[1].getValueString());
                string msg = _ret.Value[2].getValueString();

                ErlArray returnArr = _ret.Value[3] as ErlArray;
                PlayerCountry country = (PlayerCountry)GameUtils.Str2Int(returnArr.Value[0].getValueString());
                //如果可以转换国家，处理转国的自定义奖励
                if (country != 0)
                {
                    // Country awards are parsed and stored only when the reply names a non-zero
                    // country.
                    List<AwardData> turnList = PlayerModel.Inst.ParseAward(returnArr.Value[1] as ErlArray, 1);
                    RoleCreateModel.Instance.SetCountryAward(country, turnList);
                }

                LoginController.isThisOpen = false;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.RoleCreatePage, new object[] { isMergeChangeCountry, price, minLv, msg });
            });
        }
        else if (isHaveRole)
        {
            // With an existing role, map data and then player data load behind the loading screen;
            // a country of 0 still sends the player to role creation.
            YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
            {
                Main.Inst.importMapAreaData(() =>
                {
                    SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserData);
                    var netController = new PlayerNetController();
                    netController.InitData(() =>
                    {
                        SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserDataSuccess);

                        if ((int)PlayerModel.Inst.Country == 0)
                        {
                            LoginController.isThisOpen = false;
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.RoleCreatePage);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                        }
                        else
                        {
                            SDKHandler.inst.SendBIStep(eBIStep.LoadingToMainView);
                            LoginController.isThisOpen = false;
                            ShowWindowManager.Instance.OpenUI("TS_MainPage");
                            SDKHandler.inst.SendEnterGame();
                        }
                    });
                });
            });

        }
        else if (Main.Inst.IsShowTeach)
        {
            // Tutorial path: a dummy map and placeholder player data are set up instead of loading
            // a real role.
            SDKHandler.inst.SendBIStep(eBIStep.LoadingToMapView);
            YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
            {
                Main.Inst.importMapAreaData(() =>
                {
                    ChatModel.Instance.Init();
                    SeasonModel.Instance.Init();
                    MSGQuequeManager.Inst.Init();
                    GuideView.Inst.InitEventListen();

                    MapModel.Inst.SetDummyMapParam();
                    SociatySystemModel.Inst.MySociatyData = new SociatyData();

                    PlayerModel.Inst.Nickname = Lang.get("LoginController_1");
                    PlayerModel.Inst.Lv = 1;
                    LoginController.isThisOpen = false;
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);

                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                });
            });
        }
        else
        {
            // Otherwise role selection opens, receiving the login reply's args unchanged.
            YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
            {
                LoginController.isThisOpen = false;
                Main.Inst.importMapAreaData(() =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.RoleSelectPage, args);
                });
            });

        }
    }

    /// <summary>
    /// Removes the global handlers and destroys the effect object loaded by InitEffectModel, if it
    /// has arrived.
    /// </summary>
    protected override void OnDestroy()
    {
        RemoveEvents();
        LoginController.isThisOpen = false;
        UnityEngine.Object.Destroy(this.mEffectObject);
        base.OnDestroy();
    }

    private Text VerTxt = null;

    private Text TecmoTxt = null;
    /// <summary>
    /// 检查是否进行同意'隐私协议'的操作
    /// </summary>
    private void CheckAgreementVersion()
    {
        int version = PlayerPrefsManager.Instance.GetAgreeMentVersion();
        // Global config entry 54 must parse as an int; it is compared with the version stored in
        // PlayerPrefs.
        int newestVersion = int.Parse(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(54, null).value);
        if (version != newestVersion)
        {
            GameUtils.DelayFrameExcute(2, OnAgreementClick);//游戏启动时调用界面因为动画问题显示错位所以延迟调用
        } else {
            // When the versions match, the notice view on "Tip_TopRight" is enabled here instead
            // of opening the agreement window.
            transform.FindChild("Tip_TopRight").GetComponent<LoginNoticeView>().enabled = true;
        }
    }

    /// <summary>
    /// Opens the agreement window and passes it the "Tip_TopRight" transform.
    /// </summary>
    private void OnAgreementClick()
    {
        Transform trans = this.transform.FindChild("Tip_TopRight");
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.AgreementWindow, trans);
    }
}
