/*
 * Drives the pull-out strip of shortcut buttons in the upper right of the main view. It finds each
 * button by child path and wires its click to open a window, send an SDK message or fetch activity
 * details first. It keeps each button's visibility, gray state, red point, countdown text and
 * particle effect in step with the game models. Initialization wires everything, subscribes to
 * global events, runs the first round of updates and starts the OnTimer and OnLineGiftTimer loops,
 * each of which re-schedules itself once a second. Activity buttons are re-derived one frame later
 * in NextFrameAction; that pass runs again on activity add/delete events, or is deferred through
 * m_needRefresh to OnEnable while the view is inactive. The static is_pull_top flag and
 * pull_action_lock govern the slide tween that moves the strip and toggles the effects collected
 * in _close_effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.IAP;
using DG.Tweening;
using UnityEngine.UI;
using YoukiaUnity.Resource;
using FrameWork;

/// <summary>
/// 主界面右上方，动态按钮组控件
/// </summary>
public class MainRightTopView : MonoSwitch
{
    //设置按钮
    AorButton mHelpButton;
    AorButton m_btnSetting;
    //排行榜
    AorButton mRankListBtn;
    //Buff
    Text m_txtBuffBtnName;
    //每日目标
    AorButton mFirstWeekBtn;
    //city
    AorButton m_btnFlourish;
    /// <summary>
    /// Label and image of the flourish button; UpdateFlourishText rewrites both from the current
    /// and maximum flourish points.
    /// </summary>
    Text m_txtFlourish;
    AorRawImage m_AorImageFlourish;
    //奖励
    AorButton _Button2;
    /// <summary>
    /// Icon and label of the online gift button: the icon follows OnlineGiftModel.NowGiftInfo, and
    /// OnLineGiftTimer writes either the claim text or the countdown into the label.
    /// </summary>
    AorImage _Button2Icon;
    Text _Button2Text;
    /// <summary>
    /// Parent for the glow that appears when the online gift can be claimed; it carries the
    /// ParticleHideController added in Initialization, which the effect load callback fetches again
    /// with GetComponent.
    /// </summary>
    GameObject mButton2EffectLayer;
    //敌人到达提示
    AorButton _Button3;
    /// <summary>
    /// Effect layer of button 3. UpdateCityEarlyWarningBtn parents the enemy warning effect here
    /// and keeps it in mEnemyAttacked, so it can be destroyed when the warning clears.
    /// </summary>
    GameObject mButton3EffectLayer;
    //队友协防
    AorButton _Button4;
    GameObject mButton4EffectLayer;
    /// <summary>
    /// Buttons 5, 6, 7 and 11 open the four cash activity windows; NextFrameAction shows each one
    /// only while ActivityModel reports its script name open.
    /// </summary>
    AorButton m_Button5;
    AorButton m_Button6;
    AorButton m_Button7;
    AorButton m_Button8;
    AorButton m_Button9;
    AorButton m_ButtonV;
    AorButton m_ButtonAli;
    AorButton m_ButtonCommunity;
    AorButton m_btnLimitTimeRecruit;
    AorButton m_Button11;
    //宝箱活动
    AorButton m_ButtonPalaceTreasure;
    /// <summary>
    /// Red point on the treasure button; it is re-bound to the activity sid by
    /// UpdateBtnPalaceTreasure and after the treasure window opens.
    /// </summary>
    RedPointPref m_ButtonPalaceRedPoint;
    

    AorButton m_btnMountShop;
    AorButton m_btnMountForge;
    AorButton m_btnMountExchange;

    //武将图鉴
    AorButton m_ButtonHeroGuide;

    /// <summary>
    /// Countdown labels that OnTimer rewrites once per second.
    /// </summary>
    Text m_txtLimitTimeRecruitTime;
    Text m_buttonChangeCountryTime;
    AorButton m_buttonChangeCountry;
    AorButton m_ButtonNotice;
    AorButton m_ButtonCustom;
    AorButton m_btnLimitTimeGift;
    Text m_txtLimitTimeGiftTime;
    AorButton m_btnLimitTimeHelpGift;
    Text m_txtLimitTimeHelpGiftTime;
    AorButton m_btnFirstRecharge;
    /// <summary>
    /// Filled only when the asynchronous effect load in Initialization completes; it stays null
    /// until then, and Initialization starts the load only while it is still null.
    /// </summary>
    GameObject m_objEffect_FirstRecharge;
    GameObject m_objFirstRechargeTip;
    AorButton m_btnMonthCard;//底栏最右边按钮
    GameObject m_objMonthCardTip;
    AorButton m_btnAREnter;
    AorButton m_btnMysteriousShop;
    AorButton m_btnRedPack;

    //城市预警效果
    GameObject mEnemyAttacked;
    //遭到协防效果
    GameObject mFriendHelpDefence;
    //线上奖励效果
    GameObject mOnlineGift;
    /// <summary>
    /// Container of the sliding buttons (Mask/activeBtns). The slide tween moves its local X, and
    /// most buttons are looked up beneath it.
    /// </summary>
    private RectTransform pull_top_root;

    private AorButton pull_top_btn;
    /// <summary>
    /// Set while a slide tween is running so that a second press is ignored; the tween's OnComplete
    /// clears it.
    /// </summary>
    private bool pull_action_lock = false;
    /// <summary>
    /// Static, so every instance shares its value; Initialization seeds it from
    /// MapViewController.is_pull_top. When it is true, the next OnPullTopBtn slides the strip to
    /// local x 830 and the flag turns false. When it is false, the strip slides to x 207 and the
    /// flag turns true.
    /// </summary>
    public static bool is_pull_top;
    private GameObject left_icon;
    private GameObject right_icon;
    private GameObject right_icon_child;
    private GameObject left_icon_child;
    /// <summary>
    /// Red point on the pull button, shown only during and after a slide toward x 830.
    /// </summary>
    private GameObject red_point;

    /// <summary>
    /// Set when a NextFrameAction refresh is requested while the GameObject is inactive, because
    /// Unity cannot start a coroutine on an inactive object; the help gift click also sets it.
    /// OnEnable consumes it and runs the refresh once.
    /// </summary>
    bool m_needRefresh = false;

    /// <summary>
    /// The flag is cleared before the coroutine starts, so a later disable/enable cycle does not
    /// repeat the same refresh.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_needRefresh)
        {
            m_needRefresh = false;
            StartCoroutine(NextFrameAction());
        }
    }

    /// <summary>
    /// Every lookup below uses a fixed child path. If a node in the prefab is renamed, the matching
    /// Find returns null and the GetComponent call after it throws.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        #region New Ally System
        // This class never changes the active state of the three mount buttons; it only attaches a
        // window to each click.
        m_btnMountShop = transform.Find("Mask/activeBtns/Btn_MountShop").GetComponent<AorButton>();
        m_btnMountForge = transform.Find("Mask/activeBtns/Btn_MountForge").GetComponent<AorButton>();
        m_btnMountExchange = transform.Find("Mask/activeBtns/Btn_MountExchange").GetComponent<AorButton>();

        m_btnMountShop.onClick.AddListener(() =>
        {
          ShowWindowManager.Instance.OpenUI(Def.eWindowType.MountForgeWindow);
        });

        m_btnMountForge.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.EveryDayRechargeActivityTwoWindow);
        });

        m_btnMountExchange.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MountExchangeWindow);
        });
        #endregion
        

        m_btnFlourish = this.gameObject.GetChild<AorButton>("Flourish");
        m_btnFlourish.onClick.AddListener(OnBtnFlourishClick);
        m_txtFlourish = this.gameObject.GetChild<Text>("Flourish/Txt_Value");
        m_AorImageFlourish = this.gameObject.GetChild<AorRawImage>("Flourish/city");

        mHelpButton = transform.Find("setting/HelpBtn").GetComponent<AorButton>();
        m_btnSetting = gameObject.GetChild<AorButton>("setting/Btn_Setting");
        mRankListBtn = transform.Find("setting/RankListBtn").GetComponent<AorButton>();
        // The pull button is not under Mask/activeBtns, so the tween on pull_top_root does not
        // move it.
        pull_top_btn = transform.Find("PullTopBtn").GetComponent<AorButton>();

        mHelpButton.onClick.AddListener(OnHelpBtn);
        m_btnSetting.onClick.AddListener(OnBtnSettingClick);
        mRankListBtn.onClick.AddListener(OnRankListBtn);
        pull_top_btn.onClick.AddListener(OnPullTopBtn);

        // pull_top_root must be resolved before the lookups that follow, because they search
        // beneath it.
        pull_top_root = transform.Find("Mask/activeBtns").GetComponent<RectTransform>();
        left_icon = pull_top_btn.transform.Find("Left").gameObject;
        left_icon_child = left_icon.transform.Find("left1").gameObject;
        right_icon = pull_top_btn.transform.Find("Right").gameObject;
        right_icon_child = right_icon.transform.Find("right1").gameObject;
        red_point = pull_top_btn.transform.Find("RedPointPref").gameObject;

        m_ButtonV = pull_top_root.Find("Btn_V").GetComponent<AorButton>();
        m_ButtonAli = pull_top_root.Find("Btn_AliGame").GetComponent<AorButton>();
        m_ButtonCommunity = pull_top_root.Find("Btn_Community").GetComponent<AorButton>();
        //如果非腾讯渠道，隐藏该按钮
        if (Main.Inst.IsSDK && SDKHandler.inst.AppInfo != null)
        {
            // The V and community buttons are shown and wired only when running with the SDK,
            // AppInfo is present, and the platform string equals either of two PlatFormType
            // values, each compared as its GetHashCode().ToString(). Every other path hides both
            // buttons without adding listeners.
            if (SDKHandler.inst.AppInfo.platform == Def.PlatFormType.Yingyongbao_Android.GetHashCode().ToString()
                || SDKHandler.inst.AppInfo.platform == Def.PlatFormType.Yingyongbao_Android_2.GetHashCode().ToString())
            {
                m_ButtonV.gameObject.SetActive(true);
                m_ButtonCommunity.gameObject.SetActive(true);

                // The community icon is loaded by path, and the callback sets it to its native
                // size once the image has arrived.
                m_ButtonCommunity.transform.Find("Icon").GetComponent<AorImage>()
                    .LoadImage("Ui/TagIcon/TagIcon2_RGB", "MainView_Comm",
                        delegate(AorImage _Ret)
                        {
                            _Ret.SetNativeSize();
                        }
                        , "Ui/TagIcon/TagIcon4");
                m_ButtonV.onClick.AddListener(delegate()
               {
                   SDKHandler.inst.SendTxVPlus();
               }
                );
                m_ButtonCommunity.onClick.AddListener(delegate()
                {
                    SDKHandler.inst.SendTxSocial();
                }
                );
            }
            else
            {
                m_ButtonV.gameObject.SetActive(false);
                m_ButtonCommunity.gameObject.SetActive(false);
            }
        }
        else
        {
            m_ButtonV.gameObject.SetActive(false);
            m_ButtonCommunity.gameObject.SetActive(false);
        }
        //如果不是通过阿里游戏登录的只让登录时入口才显示提示
        if (CommonModel.Inst.GetIsLoginGameByAliGame())
        {
            // This button gets its listener only in the branch that shows it.
            m_ButtonAli.gameObject.SetActive(true);
            m_ButtonAli.onClick.AddListener(delegate()
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ALiGameView);
            }
            );
        }
        else
        {
            m_ButtonAli.gameObject.SetActive(false);
        }

        // The buff button is only a local variable; its label is kept in m_txtBuffBtnName so
        // UpdateMainBuff can rewrite the active/total count.
        AorButton m_BtnMainBuff = pull_top_root.Find("Btn_MainBuff").GetComponent<AorButton>();
        m_BtnMainBuff.onClick.AddListener(delegate()
        {
            OnBtnMainBuffClick();
        });
        m_BtnMainBuff.gameObject.SetActive(true);
        m_txtBuffBtnName = m_BtnMainBuff.gameObject.GetChild<Text>("Text");

        m_ButtonPalaceTreasure = pull_top_root.Find("Btn_PalaceTreasure").GetComponent<AorButton>();
        m_ButtonPalaceTreasure.onClick.AddListener(OnPalaceTreasureBtn);
        m_ButtonPalaceRedPoint = m_ButtonPalaceTreasure.transform.Find("RedPointPref").GetComponent<RedPointPref>();

        //是否需要显示七日目标
        bool NeedToDisplayWeek = FirstWeekActivityModel.Inst.NeedFirstWeekTaskData();
        // 红点初始化
        mFirstWeekBtn = pull_top_root.Find("Btn_Strategy").GetComponent<AorButton>();

        mFirstWeekBtn.onClick.AddListener(delegate()
        {
            // Visibility is refreshed only on OnAcrossDay, so the click checks
            // NeedFirstWeekTaskData again and does nothing once it is false.
            if (!FirstWeekActivityModel.Inst.NeedFirstWeekTaskData())
                return;

            // 假如资料尚未初始化
            if (FirstWeekActivityModel.Inst.NeedInit)
            {
                // When the model is not yet initialized, the window opens only after
                // FirstWeekNet.GetInfo answers; the reply array is not read here.
                GameNetBase.getNet<FirstWeekNet>().GetInfo(
                     delegate(ErlArray _arr) {
                         ShowWindowManager.Instance.OpenUI(Def.eWindowType.FirstWeekWindow);
                     }
                    );
            }
            else
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FirstWeekWindow);
            }


        });
        mFirstWeekBtn.gameObject.SetActive(NeedToDisplayWeek);

        if (NeedToDisplayWeek)
        {
            // The red point is bound only when the button is shown at this point.
            mFirstWeekBtn.transform.Find("RedPointPref").GetComponent<RedPointPref>().Init(RedPointType.FirstWeekActivity_All);
        }

        AorButton _Button = pull_top_root.Find("Button1").GetComponent<AorButton>();
        _Button.onClick.AddListener(() =>
        {
            GrowUpFundsModel.Instance.OpenPanel();
        });

        // Growth-fund button visibility follows Main.Inst.IsOpenRecharge and is read only once,
        // here.
        _Button.gameObject.SetActive(Main.Inst.IsOpenRecharge);

        AorButton _Button0 = pull_top_root.Find("Button0").GetComponent<AorButton>();
        _Button0.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SignInView);
        });


        _Button2 = pull_top_root.Find("Button2").GetComponent<AorButton>();
        _Button2Text = _Button2.transform.Find("Text").GetComponent<Text>();
        _Button2Icon = _Button2.transform.Find("Icon").GetComponent<AorImage>();
        mButton2EffectLayer = _Button2.transform.Find("EffectLayer").gameObject;
        // Each effect layer gets a ParticleHideController with UseActiveHandle. The effect load
        // callbacks later fetch it with GetComponent and call SetLastPostion and CheckView on it,
        // so this must happen before any effect is loaded.
        var NowHideController = mButton2EffectLayer.AddComponent<ParticleHideController>();
        NowHideController.UseActiveHandle();
        // Shown here, but NextFrameAction sets it from NowGiftInfo one frame later.
        _Button2.gameObject.SetActive(true);

        // Brings the warning model up to date before the warning buttons are first evaluated.
        CityEarlyWarningModel.Inst.UpdateNeedDic();
        CityEarlyWarningModel.Inst.UpdateOtherNeedDic();

        _Button3 = pull_top_root.Find("Button3").GetComponent<AorButton>();
        mButton3EffectLayer = _Button3.transform.Find("EffectLayer").gameObject;
        mButton3EffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();
        // Buttons 3 and 4 start active here. NextFrameAction hides them, then re-shows them
        // through UpdateCityEarlyWarningBtn if a warning exists.
        _Button3.gameObject.SetActive(true);


        _Button3.onClick.AddListener(() =>
        {
            //防御协防
            CityEarlyWarningModel.Inst.OpenAtkArmyView();
        });


        _Button4 = pull_top_root.Find("Button4").GetComponent<AorButton>();
        mButton4EffectLayer = _Button4.transform.Find("EffectLayer").gameObject;
        mButton4EffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();
        _Button4.gameObject.SetActive(true);

        _Button4.onClick.AddListener(() =>
        {
            //协防我的
            CityEarlyWarningModel.Inst.OpenDefArmyView();

        });

        m_Button5 = pull_top_root.Find("Button5").GetComponent<AorButton>();
        m_Button6 = pull_top_root.Find("Button6").GetComponent<AorButton>();
        m_Button7 = pull_top_root.Find("Button7").GetComponent<AorButton>();
        m_Button11 = pull_top_root.Find("Button11").GetComponent<AorButton>();

         //任务
        m_Button8 = pull_top_root.Find("Button8").GetComponent<AorButton>();

        m_Button8.onClick.AddListener(()=>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TownTaskCheckWindow);
        });

        // The task button's red point is bound once; RefreshTownTaskBtn sets the button's
        // visibility.
        m_Button8.transform.Find("RedPointPref").GetComponent<RedPointPref>().Init(RedPointType.MapTownTask);
    
        //第一单合作任务
        m_Button9 = pull_top_root.Find("Button9").GetComponent<AorButton>();
        m_Button9.onClick.AddListener(() =>
       {
           ShowWindowManager.Instance.OpenUI(Def.eWindowType.JoinSociatyAwardWindow);
       });
        // Shown only while the society function is open and the join award has not reached
        // FinishAndGetAward; UpodateFirstJoinSociatyAwardBtn repeats the same check on later
        // events.
        bool NowSociatyNeedActive = FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem) && (JoinSociatyAwardModel.Inst.State != TaskState.FinishAndGetAward);
        m_Button9.gameObject.SetActive(NowSociatyNeedActive);

        m_ButtonHeroGuide = pull_top_root.Find("Btn_HeroGuide").GetComponent<AorButton>();
        m_ButtonHeroGuide.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.IllustrationView);
        });

        m_btnLimitTimeRecruit = pull_top_root.Find("Button10").GetComponent<AorButton>();

        m_btnLimitTimeRecruit.onClick.AddListener(OnBtnLimitTimeRecruitClick);
        m_txtLimitTimeRecruitTime = m_btnLimitTimeRecruit.transform.Find("Timer").GetComponent<Text>();

        m_btnLimitTimeGift = pull_top_root.Find("Btn_LimitTimeGift").GetComponent<AorButton>();
        m_btnLimitTimeGift.onClick.AddListener(OnBtnLimitTimeGiftClick);
        m_txtLimitTimeGiftTime = m_btnLimitTimeGift.transform.Find("Timer").GetComponent<Text>();
        m_btnLimitTimeHelpGift = pull_top_root.Find("Btn_LimitTimeHelpGift").GetComponent<AorButton>();

        m_btnLimitTimeHelpGift.JustAddOneButtonEvent(()=>
        {
            OnBtnLimitTimeHelpGiftClick();
        });

        m_txtLimitTimeHelpGiftTime = m_btnLimitTimeHelpGift.transform.Find("Timer").GetComponent<Text>();

        m_btnFirstRecharge = this.gameObject.GetChild<AorButton>("Mask/activeBtns/Btn_FirstRecharge");
        m_btnFirstRecharge.onClick.AddListener(OnBtnFirstRechargeClick);
        // The load callback below captures objEffectLayer and parents the first-recharge effect
        // under it.
        GameObject objEffectLayer = m_btnFirstRecharge.gameObject.GetChild("EffectLayer");
        objEffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();
          
        m_ButtonNotice = this.gameObject.GetChild<AorButton>("Mask/activeBtns/Btn_Notice");
        m_ButtonNotice.onClick.AddListener(OnBtnNoticeClick);
        m_ButtonCustom = this.gameObject.GetChild<AorButton>("Mask/activeBtns/Btn_Custom");
        m_ButtonCustom.onClick.AddListener(OnBtnCustomClick);
        m_ButtonCustom.gameObject.SetActive(false);

        if (null == m_objEffect_FirstRecharge)
        {
            // The load is asynchronous. The callback returns on a null result. If this component
            // has been destroyed in the meantime, Unity's overloaded == makes this compare equal
            // to null, and the loaded object is destroyed instead. Otherwise the object is
            // parented with SetParent(..., false), which keeps its local values, and placed at
            // local (0, 10, -1) with scale 1.2.
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/shouchong_effect/shouchong_effect", delegate(object obj)
            {
                if (obj == null)
                    return;
                if (this == null)
                {
                    GameObject.Destroy(((FResourceRefKeeper)obj).gameObject);
                    return;
                }
                FResourceRefKeeper ret = obj as FResourceRefKeeper;
                ret.transform.SetParent(objEffectLayer.transform, false);
                m_objEffect_FirstRecharge = ret.gameObject;
                m_objEffect_FirstRecharge.transform.localPosition = new Vector3(0f, 10, -1f);
                m_objEffect_FirstRecharge.transform.localScale = new Vector3(1.2f, 1.2f);
            });
        }
        m_objFirstRechargeTip = m_btnFirstRecharge.gameObject.GetChild("RedPointPref");

        m_btnMonthCard = this.gameObject.GetChild<AorButton>("Mask/activeBtns/Btn_MonthCard");
        m_btnMonthCard.onClick.AddListener(OnBtnMonthCardClick);
        // The month card button shows under the same IsOpenRecharge condition as the growth-fund
        // button.
        m_btnMonthCard.gameObject.SetActive(Main.Inst.IsOpenRecharge);

        m_objMonthCardTip = m_btnMonthCard.gameObject.GetChild("RedPointPref");

        m_btnAREnter = this.gameObject.GetChild<AorButton>("Mask/activeBtns/Btn_AREnter");
        m_btnAREnter.gameObject.SetActive(false);
        m_btnAREnter.onClick.AddListener(OnBtnAREnterClick);

        m_btnRedPack = this.gameObject.GetChild<AorButton>("Mask/activeBtns/Btn_RedPack");
        m_btnRedPack.onClick.AddListener(OnBtnRedPackClick);
        // The red pack button starts hidden; UpdateRedPack shows it once the activity details
        // arrive.
        m_btnRedPack.gameObject.SetActive(false);

        m_buttonChangeCountry = this.gameObject.GetChild<AorButton>("Mask/activeBtns/Btn_ChangeCountry");
        m_buttonChangeCountry.onClick.AddListener(OnBtnChangeCountryClick);
        m_buttonChangeCountryTime = m_buttonChangeCountry.transform.Find("Timer").GetComponent<Text>();


        // Collects the EffectLayer of every direct child of the strip that has one, so
        // OnPullTopBtn can hide and show their first child when the strip slides. Only children
        // present at this moment are collected.
        for (int i = 0; i < pull_top_root.childCount; i++)
        {
            Transform _root = pull_top_root.GetChild(i);
            Transform _effect = _root.Find("EffectLayer");
            if (_effect!=null)
            {
                _close_effect.Add(_effect);
            }
        }


        // Activity buttons are evaluated one frame later, after the synchronous updates below have
        // run.
        StartCoroutine(NextFrameAction());

        //添加队列控件变化监听
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
        // Each AddEvent here has a matching RemoveEvent in OnDestroy. Keep the pairs in step when
        // adding a subscription, because the handlers touch this view's components.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateOnLineGiftBtn);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshOnlinrGift, UpdateOnLineGiftBtn);
        Main.Inst.GlobalEvent.AddEvent(eName.Flourish_Update, UpdateFlourishText);
        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateFlourish);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateMainBuff);

        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, UpdateSevenWeekBtn);
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, UpdateRedPack);
        // First-recharge state is read again both when an award is claimed and when a recharge
        // succeeds.
        Main.Inst.GlobalEvent.AddEvent(eName.Recharge_GetAward, UpdateFirstRecharge);
        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, UpdateFirstRecharge);
        Main.Inst.GlobalEvent.AddEvent(eName.Recharge_MonthCardUpdate, UpdateMonthCard);
        Main.Inst.GlobalEvent.AddEvent(eName.AddActivity, AddActivity);
        Main.Inst.GlobalEvent.AddEvent(eName.DeletActivity, DeletActivity);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshTownTaskBtn, RefreshTownTaskBtn);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.JoinSociatyAwardStateChange, UpodateFirstJoinSociatyAwardBtn);
        Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, UpodateFirstJoinSociatyAwardBtn);
        Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeHelpGiftOpen, UpdataLimitTimeHelpGift);
        Main.Inst.GlobalEvent.AddEvent(eName.AddActivity, UpdateBtnPalaceTreasure);
        Main.Inst.GlobalEvent.AddEvent(eName.ModifyActivity, UpdateBtnPalaceTreasure);
        Main.Inst.GlobalEvent.AddEvent(eName.DeletActivity, UpdateBtnPalaceTreasure);

        // In this initial pass each handler is called without arguments. For the queue-filtered
        // handlers this means their args.Length check is skipped and they always refresh.
        UpdataLimitTimeHelpGift();
        UpdateFlourishText();
        UpdateMainBuff();
        UpdateOnLineGiftBtn();
        OnLineGiftTimer();
        UpdateFirstRecharge();
        RefreshTownTaskBtn();
        // OnTimer fills the countdowns now and then re-schedules itself once a second.
        OnTimer();

        // Seeds the static flag from the map view; OnPullTopBtn then plays the slide for that
        // state and flips the flag. For example, true slides the strip to x 830 and leaves
        // is_pull_top false.
        is_pull_top = MapViewController.is_pull_top;

        OnPullTopBtn();
    }

    /// <summary>
    /// Waits one frame (yield return null), then hides the warning buttons and the four cash
    /// buttons and re-derives each from the models. It runs again on every
    /// AddActivity/DeletActivity event and on re-enable, so the click handlers here are attached on
    /// every run, through JustAddOneButtonEvent rather than onClick.AddListener.
    /// </summary>
    private IEnumerator NextFrameAction()
    {
        yield return null;
        _Button3.gameObject.SetActive(false);
        _Button4.gameObject.SetActive(false);

        m_Button5.gameObject.SetActive(false);
        m_Button6.gameObject.SetActive(false);
        m_Button7.gameObject.SetActive(false);
        m_Button11.gameObject.SetActive(false);

        //添加线上奖励
        bool HasOnlineGift = (OnlineGiftModel.Inst.NowGiftInfo != null);
        _Button2.gameObject.SetActive(HasOnlineGift);
        if (HasOnlineGift)
        {
            // The icon name comes from the current gift; native size is applied in the load
            // callback once the image is present.
            _Button2Icon.LoadImage("Ui/TagIcon/TagIcon2_RGB", OnlineGiftModel.Inst.NowGiftInfo.icon, (_image) =>
            {
                _image.SetNativeSize();
            });
            _Button2.JustAddOneButtonEvent(() =>
            {
                // With no OnlineGift queue entry for the gift id, the click asks the server for
                // the gift directly. While an entry exists, it opens the item info panel at the
                // button's world position.
                MSGQueueItemData nowMsgData = MSGQuequeManager.Inst.GetMSGQueue(OnlineGiftModel.Inst.NowGiftInfo.id, MSGQueueType.OnlineGift);
                if (null == nowMsgData)
                {
                    GameNetBase.getNet<OnlineGiftNet>().GetOnlineGift(null);
                }
                else
                {
                    //显示领取线上奖励界面
                    ItemInfoModel.Inst.OpenPanel(OnlineGiftModel.Inst.NowGiftInfo, this._Button2.transform.position);
                }
            });
        }


        //这里添加各个活动入口  总充值活动
        UpdateCityEarlyWarningBtn();
        // Each cash activity button shows while its script name is open, and its red point is
        // bound to the same script name.
        m_Button5.gameObject.SetActive(ActivityModel.Inst.IsActivityOpen("active_total_cash", ""));
        m_Button5.JustAddOneButtonEvent(() => {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TotalRechargeActivityWindow);
        });

        //红点
        RedPointPref tempPrefView=m_Button5.gameObject.GetChild<RedPointPref>("RedPointPref");
        tempPrefView.InitActivityTip("active_total_cash");

        //单笔充值活动
        m_Button6.gameObject.SetActive(ActivityModel.Inst.IsActivityOpen("active_one_cash", ""));
        m_Button6.JustAddOneButtonEvent(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.OneRechargeActivityWindow);
        });

        //红点
   
        RedPointPref tempPrefView2 = m_Button6.gameObject.GetChild<RedPointPref>("RedPointPref");
        tempPrefView2.InitActivityTip("active_one_cash");

        m_Button7.gameObject.SetActive(ActivityModel.Inst.IsActivityOpen("active_everday_cash", ""));
        m_Button7.JustAddOneButtonEvent(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.EveryDayRechargeActivityWindow);
        });

        //红点

        RedPointPref tempPrefView3 = m_Button7.gameObject.GetChild<RedPointPref>("RedPointPref");
        tempPrefView3.InitActivityTip("active_everday_cash");

        m_Button11.gameObject.SetActive(ActivityModel.Inst.IsActivityOpen("active_everday_cash_two", ""));
        m_Button11.JustAddOneButtonEvent(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.EveryDayRechargeActivityTwoWindow);
        });

        //红点
        RedPointPref tempPrefView4 = m_Button11.gameObject.GetChild<RedPointPref>("RedPointPref");
        tempPrefView4.InitActivityTip("active_everday_cash_two");


            //4.2.19版本新加 --begin
        SetBtnLimitTimeRecruitShow();
        SetBtnLimitTimeGiftShow();
            //4.2.19版本新加 --end

        UpdateMonthCard();
        UpdataLimitTimeHelpGift();
        UpdateBtnPalaceTreasure();
        UpdateRedPack();

    }

    /// <summary>
    /// Removes every subscription made in Initialization. The OnTimer and OnLineGiftTimer loops are
    /// not removed here; each returns at its start once this component compares equal to null,
    /// which ends its own re-scheduling.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateOnLineGiftBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshOnlinrGift, UpdateOnLineGiftBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateFlourish);
        Main.Inst.GlobalEvent.RemoveEvent(eName.Flourish_Update, UpdateFlourishText);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateMainBuff);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, UpdateSevenWeekBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eName.AddActivity, AddActivity);
        Main.Inst.GlobalEvent.RemoveEvent(eName.DeletActivity, DeletActivity);
        Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_GetAward, UpdateFirstRecharge);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, UpdateFirstRecharge);
        Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_MonthCardUpdate, UpdateMonthCard);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshTownTaskBtn, RefreshTownTaskBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.JoinSociatyAwardStateChange, UpodateFirstJoinSociatyAwardBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnLvUpdate, UpodateFirstJoinSociatyAwardBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eName.BuyLimitTimeHelpGiftOpen, UpdataLimitTimeHelpGift);
        Main.Inst.GlobalEvent.RemoveEvent(eName.AddActivity, UpdateBtnPalaceTreasure);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ModifyActivity, UpdateBtnPalaceTreasure);
        Main.Inst.GlobalEvent.RemoveEvent(eName.DeletActivity, UpdateBtnPalaceTreasure);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, UpdateRedPack);
        TimerManager.RemoveTimer(() => { ShowRedPackTips(0); });
    }

    /// <summary>
    /// Blocks repeated detail fetches while one is in flight. The treasure and recruit click
    /// handlers share it, so while a request for either is pending, both handlers return early.
    /// </summary>
    bool onGetNetInfo = false;
    /// <summary>
    /// Separate in-flight guard for the cash award gift's detail fetch.
    /// </summary>
    bool onGetNetInfo_Gift = false;
    /// <summary>
    /// Opens the treasure window only when the activity is open and its detail reports ServerState
    /// 1 and State 1. If details were never fetched (AccessedNet false), they are fetched first and
    /// the check runs in the callback, which clears the guard whatever the result.
    /// </summary>
    private void OnPalaceTreasureBtn()
    {
        bool IsActivityOpen = ActivityModel.Inst.IsActivityOpen("active_seek_precious", "");
        if (!IsActivityOpen)
            return;
        ActivityShortInfo _info = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_seek_precious");
        if (!_info.AccessedNet)
        {
            if (onGetNetInfo)
                return;
            onGetNetInfo = true;

            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_seek_precious", delegate()
            {
                ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_seek_precious");
                if (info != null)
                {
                    if (info.ServerState == 1)
                    {
                        if (info.State == 1)
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.PalaceTreasureActivityWindow, _info );
                            // After the window opens, the red point is re-bound to the activity
                            // sid.
                            m_ButtonPalaceRedPoint.InitActivityTip_Sid(_info.sid);
                        }
                    }
                }
                onGetNetInfo = false;
            }, "");
        }
        else
        {
            ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_seek_precious");
            if (info != null)
            {
                if (info.ServerState == 1)
                {
                    if (info.State == 1)
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.PalaceTreasureActivityWindow, _info);
                        m_ButtonPalaceRedPoint.InitActivityTip_Sid(_info.sid);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shown only for State 1, unlike the recruit and gift buttons, which hide only on State 2. The
    /// red point is re-bound on every add, modify or delete activity event.
    /// </summary>
    void UpdateBtnPalaceTreasure(params object[] args)
    {
        ActivityShortInfo info = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_seek_precious");
        m_ButtonPalaceTreasure.gameObject.SetActive(info != null && info.State.Equals(1));
        if( info != null )
            m_ButtonPalaceRedPoint.InitActivityTip_Sid( info.sid );
    }

    /// <summary>
    /// Hides the button first. If the activity is open, it fetches details on every call (day
    /// change or activity refresh) and shows the button unless State is 2.
    /// </summary>
    private void UpdateRedPack(params object[] args)
    {
        bool IsActivityOpen = ActivityModel.Inst.IsActivityOpen("active_spring_red_packet", "");
        m_btnRedPack.gameObject.SetActive(false);
        if (IsActivityOpen)
        {
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_spring_red_packet", () =>
            {
                RedPackActivityData info = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
                if (info.State != 2)
                    m_btnRedPack.gameObject.SetActive(true);

                if (ActivityModel.Inst.isShowRedPackTips == false && info.isTips)
                {
                    // tipsTime is treated as seconds and divided by 3600 with integer division,
                    // then mapped to 1, 6 or 24. For example, 7200 gives 2, shown as 6; 1800 gives
                    // 0, shown as 1; 3600 gives 1 and 36000 gives 10, both shown as 24.
                    int n = info.tipsTime;
                    int hour = n / 3600;
                    if (hour < 6 && hour > 1)
                        hour = 6;
                    else if (hour < 1)
                        hour = 1;
                    else
                        hour = 24;

                    // The float tip appears 1.5 seconds later. ActivityModel.isShowRedPackTips is
                    // set, so later calls skip the tip while that flag stays true.
                    TimerManager.AddTimer(1.5f, ()=>
                    {
                        ShowRedPackTips(hour);
                    }, true);

                    ActivityModel.Inst.isShowRedPackTips = true;
                }
            }, "");
        }
    }

    /// <summary>
    /// Formats the localized RedPack_Time_Tip string with the hour count chosen in UpdateRedPack.
    /// </summary>
    private void ShowRedPackTips(int hour)
    {
        PopViewManager.Instance.ShowFloatView(Lang.get("RedPack_Time_Tip", hour));
    }

    /// <summary>
    /// Runs on day change: re-evaluates the first-week button and the month card red point.
    /// </summary>
    private void UpdateSevenWeekBtn(params object[] args)
    {
        bool NeedToDisplayWeek = FirstWeekActivityModel.Inst.NeedFirstWeekTaskData();
        mFirstWeekBtn.gameObject.SetActive(NeedToDisplayWeek);

        UpdateMonthCard();
    }

    /// <summary>
    /// Runs NextFrameAction now if the view is active in the hierarchy. Otherwise it marks
    /// m_needRefresh so that OnEnable runs it, since a coroutine cannot start on an inactive
    /// GameObject.
    /// </summary>
    private void AddActivity(params object[] args)
    {
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(NextFrameAction());
        }
        else
        {
            m_needRefresh = true;
        }
    }

    /// <summary>
    /// Same deferral rule as AddActivity.
    /// </summary>
    private void DeletActivity(params object[] args)
    {
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(NextFrameAction());
        }
        else
        {
            m_needRefresh = true;
        }
    }

    /// <summary>
    /// Shown only while MapTownTaskModel has at least one task; an empty list hides it.
    /// </summary>
    private void RefreshTownTaskBtn(params object[] args)
    {
        m_Button8.gameObject.SetActive(MapTownTaskModel.Inst.GetTaskList().Count > 0 );
    }

    private void UpdateCityEarlyWarningBtn(params object[] args)
    {
        // With arguments, args[0] is cast to MSGQueueType, and only OtherServerOtherArmyState,
        // OtherArmyState and Formation pass; any other type returns before touching the model.
        // Without arguments the refresh always runs.
        if (args.Length != 0)
        {
            //有投递数据才重新更新
            if (!(MSGQueueType.OtherServerOtherArmyState == (MSGQueueType)args[0] || MSGQueueType.OtherArmyState == (MSGQueueType)args[0] || MSGQueueType.Formation == (MSGQueueType)args[0]))
            {
                return;
            }

        }

        CityEarlyWarningModel.Inst.UpdateNeedDic();
        CityEarlyWarningModel.Inst.UpdateOtherNeedDic();
        //敌人到达警报
        bool NowHasDefenceNoUntread = CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe();
        _Button3.gameObject.SetActive(NowHasDefenceNoUntread);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CityWarningViewEffect, NowHasDefenceNoUntread);
        if (NowHasDefenceNoUntread)
        {
            // Loads the warning effect from the pool, parents it under button 3's effect layer,
            // and passes the layer's world position to its ParticleHideController before
            // CheckView. If the view was destroyed before the load returns, the loaded object is
            // destroyed instead.
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhujiemian_effect/dixilhong_effect", delegate(GameObject _ReturnObject)
            {
                if (null == this)
                {
                    GameObject.Destroy(_ReturnObject);
                    return;
                }
                if (_ReturnObject != null)
                {
                    mEnemyAttacked = _ReturnObject;
                    _ReturnObject.transform.SetParent(mButton3EffectLayer.transform, false);
                    ParticleHideController NowHideController = mButton3EffectLayer.GetComponent<ParticleHideController>();
                    NowHideController.SetLastPostion(mButton3EffectLayer.transform.position);
                    NowHideController.CheckView();
                }
            }
            );
        }
        else
        {
            // When no enemy warning remains, the stored effect object is destroyed.
            if (null != mEnemyAttacked)
            {
                GameObject.Destroy(mEnemyAttacked);
            }
        }

        //敌人协防警报
        bool NowHasFriendHelpNoRead = CityEarlyWarningModel.Inst.HasFriendArmyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerFriendArmyEndForMe();
        _Button4.gameObject.SetActive(NowHasFriendHelpNoRead);
        if (NowHasFriendHelpNoRead)
        {
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhujiemian_effect/xiefanglv_effect", delegate(GameObject _ReturnObject)
            {
                if (null == this)
                {
                    GameObject.Destroy(_ReturnObject);
                    return;
                }
                if (_ReturnObject != null)
                {
                    mFriendHelpDefence = _ReturnObject;
                    _ReturnObject.transform.SetParent(mButton4EffectLayer.transform, false);
                    ParticleHideController NowHideController = mButton4EffectLayer.GetComponent<ParticleHideController>();
                    NowHideController.SetLastPostion(mButton4EffectLayer.transform.position);
                    NowHideController.CheckView();
                }
            }
            );
        }
        else
        {
            if (null != mFriendHelpDefence)
            {
                GameObject.Destroy(mFriendHelpDefence);
            }
        }
    }

    /// <summary>
    /// 刷新线上奖励按钮
    /// </summary>
    private void UpdateOnLineGiftBtn(params object[] args)
    {
        // Queue change events carrying another MSGQueueType are ignored; calls without arguments
        // always refresh.
        if (args.Length != 0)
        {
            if (MSGQueueType.OnlineGift != (MSGQueueType)args[0])
            {
                return;
            }
        }

        //线上奖励是否开启
        bool HasOnlineGift = OnlineGiftModel.Inst.NowGiftInfo != null;
        if (HasOnlineGift)
        {
            _Button2Icon.LoadImage("Ui/TagIcon/TagIcon2_RGB", OnlineGiftModel.Inst.NowGiftInfo.icon);
            _Button2Icon.SetNativeSize();
        }
        _Button2.gameObject.SetActive(HasOnlineGift);

        //如果活动结束
        if (OnlineGiftModel.Inst.NowGiftInfo == null)
        {
            return;
        }

        //是否激活红点特效
        if (OnlineGiftModel.Inst.CanGetGift())
        {
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhujiemian_effect/dixilhong_effect", delegate(GameObject _ReturnObject)
            {
                if (null == this || null == gameObject || null != this.mOnlineGift)
                {
                    GameObject.Destroy(_ReturnObject);
                    return;
                }
                MSGQueueItemData nowMsgData = MSGQuequeManager.Inst.GetMSGQueue(OnlineGiftModel.Inst.NowGiftInfo.id, MSGQueueType.OnlineGift);
                if (null != nowMsgData)
                {
                    GameObject.Destroy(_ReturnObject);
                    return;
                }
                if (_ReturnObject != null)
                {
                    mOnlineGift = _ReturnObject;
                    _ReturnObject.transform.SetParent(mButton2EffectLayer.transform, false);
                    ParticleHideController NowHideController = mButton2EffectLayer.GetComponent<ParticleHideController>();
                    NowHideController.SetLastPostion(mButton2EffectLayer.transform.position);
                    NowHideController.CheckView();
                }
            });
        }
        else
        {
            // Otherwise the existing glow is destroyed.
            if (null != mOnlineGift)
            {
                GameObject.Destroy(mOnlineGift);
            }
        }
        //开启一个时间循环
        TimerManager.RemoveTimer(OnLineGiftTimer);
        OnLineGiftTimer();
    }

    /// <summary>
    /// Counts the buff queue entries whose BuffType is FightBenefit, adds one for protection state,
    /// and shows that number against MainBuffModel's total. For example, three buff entries of
    /// which two are FightBenefit, plus protection, shows 3 over the total. Queue events other than
    /// Buff and Protect are ignored.
    /// </summary>
    private void UpdateMainBuff(params object[] args)
    {
        if (args.Length != 0)
        {
            //如果都是不是关注类型的触发字段，略过
            if ((MSGQueueType)args[0] != MSGQueueType.Buff && (MSGQueueType)args[0] != MSGQueueType.Protect)
                return;
        }
        int ActiveBuffUUID = 0;
        List<MSGQueueItemData> NowBuffData = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
        if (NowBuffData != null)
        {
            for (int i = 0; i < NowBuffData.Count; i++)
            {
                BuffType nowBufIsFightBenefit = BuffModel.Instance.GetBuffType(NowBuffData[i].SID);
                if (nowBufIsFightBenefit == BuffType.FightBenefit)
                    ActiveBuffUUID++;
            }
        }

        if (PlayerModel.Inst.CheckIsProtectedState())
        {
            ActiveBuffUUID++;
        }

        //定义Buff总数
        int AllCount = MainBuffModel.Instance.GetBuffSumCount();
        m_txtBuffBtnName.text = Lang.get("Buff_BtnName", ActiveBuffUUID, AllCount);
    }

    /// <summary>
    /// The same rule as in Initialization; it also runs on level updates and on resource updates
    /// other than experience.
    /// </summary>
    private void UpodateFirstJoinSociatyAwardBtn(params object[] arg)
    {
        bool NowSociatyNeedActive = FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem) && (JoinSociatyAwardModel.Inst.State != TaskState.FinishAndGetAward);
        m_Button9.gameObject.SetActive(NowSociatyNeedActive);
    }

    private void UpdateFlourish(params object[] arg)
    {
        // arg[0] must be a ResType. Any type other than Res_Exp refreshes the society award
        // button, and only Res_Flourish also refreshes the flourish text. For example,
        // Res_Flourish does both, while Res_Exp does neither.
        if ((ResType)arg[0] != ResType.Res_Exp)
            UpodateFirstJoinSociatyAwardBtn();
        if ((ResType)arg[0] != ResType.Res_Flourish)
            return;
        
            this.UpdateFlourishText();
    }

    private void UpdateFlourishText(params object[] args)
    {
        // Picks a color tier and image by share of the maximum: 75% or more gets plain text and
        // image 4; 50% gets tier 3; 25% gets tier 2; anything lower gets tier 1. For example, 60
        // of 100 passes the 50 check (60 >= 50.0) and gets the second color and
        // MainView_Florish_3. A maximum of 0 puts any non-negative value in the top tier.
        int flourish = FlourishModel.Instance.FlourishPoint;
        int maxFlourish = FlourishModel.Instance.MaxFlourishPoint;
        string lihuoName = "";
        if (flourish >= maxFlourish * 0.75f)
        {
            this.m_txtFlourish.text = string.Format("{0}/{1}", flourish, maxFlourish);
            lihuoName = "MainView_Florish_4";
        }
        else if (flourish >= maxFlourish * 0.5f)
        {
            this.m_txtFlourish.text = string.Format("<color=#e0d772>{0}</color>/{1}", flourish, maxFlourish);
            lihuoName = "MainView_Florish_3";
        }
        else if (flourish >= maxFlourish * 0.25f)
        {
            this.m_txtFlourish.text = string.Format("<color=#c97b2f>{0}</color>/{1}", flourish, maxFlourish);
            lihuoName = "MainView_Florish_2";
        }
        else
        {
            this.m_txtFlourish.text = string.Format("<color=#e66666>{0}</color>/{1}", flourish, maxFlourish);
            lihuoName = "MainView_Florish_1";
        }

        this.m_AorImageFlourish.LoadImage("Textures/MainView/" + lihuoName);
    }
    #region 实现限时礼包入口

    /// <summary>
    /// Always hides the help gift button, whatever the event arguments.
    /// </summary>
    private void UpdataLimitTimeHelpGift(params object[] args)
    {
        //特殊武将已删除reset client
        m_btnLimitTimeHelpGift.gameObject.SetActive(false);
    }
    #endregion

    private void OnBtnFirstRechargeClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FirstRechargeView);
    }

    private void OnBtnNoticeClick()
    {
        // Uses ServerNoticeWindow's static isThisOpen flag to avoid opening a second notice
        // window; the flag is set before OpenUI is called.
        if (!ServerNoticeWindow.isThisOpen)
        {
            ServerNoticeWindow.isThisOpen = true;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerNoticeWindow);
        }

    }

    private void OnBtnCustomClick()
    {
        // The SDK message depends on the platform. Android sends contactKeFu with the player's uid
        // and IP; iOS and every other platform send contactCustomer. The Log lines only record the
        // platform checks.
        Log.Info(Application.platform.ToString());
        Log.Info((Application.platform == RuntimePlatform.IPhonePlayer).ToString());
        Log.Info((Application.platform == RuntimePlatform.Android).ToString());
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Log.Info("1");
            SDKHandler.inst.SendSDKMsg("contactCustomer");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Log.Info("2");
            SDKHandler.inst.SendSDKMsg("contactKeFu",PlayerModel.Inst.Uid, PlayerModel.Ip);
        }
        else
        {
            Log.Info("3");
            SDKHandler.inst.SendSDKMsg("contactCustomer");
        }
    }

    private void UpdateFirstRecharge(params object[] args)
    {
        // The button shows only when recharge is enabled and a recharge award is unclaimed. Its
        // red point then reflects whether that award can be claimed right now.
        if (Main.Inst.IsOpenRecharge)
        {
            bool IsHaveAward = RechargeModel.Instance.CheckHasRechargeAwardNotGet();
            if (IsHaveAward)
            {
                this.m_btnFirstRecharge.gameObject.SetActive(true);
                m_objFirstRechargeTip.SetActive(RechargeModel.Instance.CheckEnbaleGetRechargeAwardNow());
            }
            else
            {
                this.m_btnFirstRecharge.gameObject.SetActive(false);
            }
        }
        else
        {
            this.m_btnFirstRecharge.gameObject.SetActive(false);
        }
    }

    private void OnBtnMonthCardClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonthCardView);
    }

    private void OnBtnAREnterClick()
    {

    }

    private void OnBtnMysteriousShopClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MysteriousShopView);
    }

    private void OnBtnRedPackClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.RedPackView);
    }

    private void OnBtnChangeCountryClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChangeCountry);
    }

    private void UpdateMonthCard(params object[] args)
    {
        // The month card button's visibility is set in Initialization; this only toggles its red
        // point by whether a month card award is unclaimed.
        if (RechargeModel.Instance.ChecHaskMonthCardHaveNotGetAward())
        {
            m_objMonthCardTip.SetActive(true);
        }
        else
        {
            m_objMonthCardTip.SetActive(false);
        }
    }

    private void OnBtnSettingClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SettingView);
    }

    private void OnRankListBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.RankListWindow);
    }

    private void OnHelpBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HelpWindow);
    }

    private void OnBtnFlourishClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FlourishWindow);
    }

    private void OnBtnMainBuffClick()
    {
        MainBuffModel.Instance.OpenPanel(true);
    }

    private void OnPullTopBtn()
    {
        // Presses are ignored while a slide is running. If is_pull_top is true, the strip tweens
        // to local x 830 over 0.6 s and the first child of each collected effect layer is hidden
        // at once. Otherwise it tweens to x 207, and those children are shown only when the tween
        // completes.
        if (pull_action_lock)
        {
            return;
        }
        pull_action_lock = true;
        int pull_top_right_x = 830;
        int pull_top_left_x = 207;

        Sequence mySequence = DOTween.Sequence();

        Tweener _tweener;

        if (is_pull_top)
        {
            _tweener = pull_top_root.DOLocalMoveX(pull_top_right_x, 0.6f);

            for (int i = 0; i < _close_effect.Count; i++)
            {
                if (_close_effect[i].childCount > 0)
                {
                    _close_effect[i].GetChild(0).gameObject.SetActive(false);
                }
            }

        }
        else
        {
            _tweener = pull_top_root.DOLocalMoveX(pull_top_left_x, 0.6f);
        }

        // The icons and red point switch at once: the left icon and red point show for a slide
        // toward 830, the right icon for a slide toward 207.
        left_icon.SetActive(is_pull_top);
        right_icon.SetActive(!is_pull_top);
        red_point.SetActive(is_pull_top);

        // is_pull_top is flipped only at the end of this callback, so the check inside still sees
        // the old value and shows the effects after a slide to 207.
        mySequence.Append(_tweener).OnComplete(
                () =>
                {
                    if (!is_pull_top)
                    {
                        for (int i = 0; i < _close_effect.Count; i++)
                        {
                            if (_close_effect[i].childCount > 0)
                            {
                                _close_effect[i].GetChild(0).gameObject.SetActive(true);
                            }
                        }
                    }

                    is_pull_top = !is_pull_top;
                    pull_action_lock = false;
                });
    }
    #region 4.2.19版本新加
    /// <summary>
    /// 是否显示限时招募按钮
    /// </summary>
    void SetBtnLimitTimeRecruitShow()
    {
        // Shows the recruit button when the active_ld short info exists and its State is not 2;
        // while shown, it is grayed for State 0. OnTimer calls this every second.
        ActivityShortInfo _info = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_ld");
        
        m_btnLimitTimeRecruit.gameObject.SetActive(_info != null && !_info.State.Equals(2));
         //限时招募活动为开启状态时，如果第一次获取的活动信息，未开启 则按钮点击为灰色
        if( m_btnLimitTimeRecruit.gameObject.activeSelf )
            m_btnLimitTimeRecruit.SetGray(_info.State.Equals( 0 ) );
    }

    /// <summary>
    /// 限时招募按钮点击
    /// </summary>
    void OnBtnLimitTimeRecruitClick()
    {
        // Same fetch-then-check flow as OnPalaceTreasureBtn, using active_ld and the shared
        // onGetNetInfo guard; the recruit view opens only for ServerState 1 and State 1.
        bool IsActivityOpen = ActivityModel.Inst.IsActivityOpen("active_ld", "");
        if (!IsActivityOpen)
            return;
        ActivityShortInfo _info = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_ld");
        if (!_info.AccessedNet)
        {
            if (onGetNetInfo)
                return;
            onGetNetInfo = true;
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_ld", delegate()
            {
                ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_ld");
                if (info != null )
                {
                    if ( info.ServerState == 1)
                    {
                        if (info.State == 1)
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.LimitTimeRecruitView);
                        }
                    }
                }
                onGetNetInfo = false;

            }, "");
        }
        else
        {
            ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_ld");
            if (info != null)
            {
                if (info.ServerState == 1)
                {
                    if (info.State == 1)
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.LimitTimeRecruitView);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取限时福利按钮是否开启
    /// </summary>
    void SetBtnLimitTimeGiftShow()
    {
        // The button is visible only when the detail exists, its State is not 2 and
        // LimitTimeGiftModel has at least one entry to show; it is grayed for State 0. If the
        // activity is open but its details were never fetched, the decision waits for the fetch;
        // otherwise the cached detail is used.
        bool IsActivityOpen = ActivityModel.Inst.IsActivityOpen("active_cash_award", "");
        ActivityShortInfo _info = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_cash_award");
        if (IsActivityOpen && !_info.AccessedNet)
        {
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_cash_award", delegate()
            {
                ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_cash_award");
                int CurNeedShowDatasCount = LimitTimeGiftModel.Instance.GetCurNeedShowDatasCount();
                m_btnLimitTimeGift.gameObject.SetActive(info != null && !info.State.Equals(2) && CurNeedShowDatasCount > 0);
                //限时招募活动为开启状态时，如果第一次获取的活动信息，未开启 则按钮点击为灰色
                if (info != null)
                    m_btnLimitTimeGift.SetGray(info.State.Equals(0));
            }, "");
        }
        else
        {
            ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_cash_award");
            int CurNeedShowDatasCount = LimitTimeGiftModel.Instance.GetCurNeedShowDatasCount();
            m_btnLimitTimeGift.gameObject.SetActive(info != null && !info.State.Equals(2) && CurNeedShowDatasCount > 0);
            //限时招募活动为开启状态时，如果第一次获取的活动信息，未开启 则按钮点击为灰色
            if( info != null )
                m_btnLimitTimeGift.SetGray( info.State.Equals( 0 ) );
        }
    }

    /// <summary>
    /// 限时福利按钮点击
    /// </summary>
    void OnBtnLimitTimeGiftClick()
    {
        // Same flow as the recruit click, but guarded by onGetNetInfo_Gift and ending in
        // LimitTimeGiftModel.OpenPanel.
        bool IsActivityOpen = ActivityModel.Inst.IsActivityOpen("active_cash_award", "");
        if (!IsActivityOpen)
            return;
        ActivityShortInfo _info = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_cash_award");
        if (!_info.AccessedNet)
        {
            if (onGetNetInfo_Gift)
                return;
            onGetNetInfo_Gift = true;
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_cash_award", delegate()
            {
                ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_cash_award");
                if (info != null)
                {
                    if (info.ServerState == 1)
                    {
                        if (info.State == 1)
                        {
                            LimitTimeGiftModel.Instance.OpenPanel();
                        }
                    }
                }
                onGetNetInfo_Gift = false;
            }, "");
        }
        else
        {
            ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_cash_award");
            if (info != null)
            {
                if (info.ServerState == 1)
                {
                    if (info.State == 1)
                    {
                        LimitTimeGiftModel.Instance.OpenPanel();
                    }
                }
            }
        }

    }
    
    private void OnBtnLimitTimeHelpGiftClick()
    {
        if (!LimitTimeGiftHelpModel.Instance.IsOpen())
        {
            return;
        }
        // m_needRefresh is set before the view opens, so the next OnEnable of this view runs
        // NextFrameAction again.
        m_needRefresh = true;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.LimitTimeHelpGiftView);
    }
    #endregion

    private void OnLineGiftTimer()
    {
        // Runs once a second while the view exists and a gift is current; when a check fails, it
        // returns without re-scheduling, which ends the loop. The gift can be claimed when there
        // is no queue entry or the entry's LeftTime is below 0; otherwise the label shows LeftTime
        // as hours, minutes and seconds. For example, LeftTime 0 still shows the countdown, while
        // -1 shows the claim text.
        if (null == this || gameObject == null || null == OnlineGiftModel.Inst.NowGiftInfo)
        {
            return;
        }
        TimerManager.AddTimer(1f, OnLineGiftTimer, true);
        MSGQueueItemData nowMsgData = MSGQuequeManager.Inst.GetMSGQueue(OnlineGiftModel.Inst.NowGiftInfo.id, MSGQueueType.OnlineGift);
        bool canGetGift = nowMsgData == null || nowMsgData.LeftTime < 0;
        //激活无读礼包的光效
        if (null != mOnlineGift)
        {
            // SetActive is called only when the claimable state changes.
            if (mOnlineGift.gameObject.activeSelf != canGetGift)
            {
                mOnlineGift.gameObject.SetActive(canGetGift);
            }
        }

        if (canGetGift)
        {
            _Button2Text.text = Lang.get("OnlineGift_CanGet");
        }
        else
        {
            _Button2Text.text = GameUtils.ConvertSecondSTo_h_m_s(nowMsgData.LeftTime);
        }
    }

    private void OnTimer()
    {
        // Refreshes the recruit, cash gift, help gift and change-country countdowns and visibility
        // once a second. It removes its own registration first and adds it again at the end, so
        // this path keeps at most one pending registration; once the component is destroyed, it
        // returns before re-adding.
        if (this == null || gameObject == null)
            return;
        TimerManager.RemoveTimer(OnTimer);

        ActivityShortInfo _info = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_ld");

        if (_info != null && _info.State != 2)
        {
            //计算活动倒计时
            string _ConutTime = GameUtils.GetTimeFormatForChinese(_info.GetDurationTimeCountDown(), 2, 1);

            m_txtLimitTimeRecruitTime.text = _ConutTime;
        }
            SetBtnLimitTimeRecruitShow();

        bool _result = ActivityModel.Inst.IsActivityOpen("active_cash_award", "");
        if (_result)
        {
            ActivityDataBase info = ActivityModel.Inst.GetActivityByScriptName("active_cash_award");
            if (info != null )
            {
                //计算活动倒计时
                string _ConutTime = GameUtils.GetTimeFormatForChinese(info.GetDurationTimeCountDown(), 2, 1);
                m_txtLimitTimeGiftTime.text = _ConutTime;
            }
        }

        this.SetBtnLimitTimeGiftShow();
        //刷新限时宣传活动倒计时时间
        if (LimitTimeGiftHelpModel.Instance.IsOpen())
        {
            // Remaining seconds are the data's EndTime minus TimeKit.GetSecondTime; for example,
            // an EndTime 3600 seconds past now formats 3600 seconds.
            string _ConutTime = GameUtils.GetTimeFormatForChinese(LimitTimeGiftHelpModel.Instance.Data.EndTime - TimeKit.GetSecondTime(), 2, 1);
            m_txtLimitTimeHelpGiftTime.text = _ConutTime;
        }

        // 改国按钮
        if (ChangeCountryModel.Instance.CheckChangeCountryEnableShow())
        {
            this.m_buttonChangeCountry.gameObject.SetActive(true);
            long endTime = ChangeCountryModel.Instance.GetChangeCountryEndTime();
            string _ConutTime = GameUtils.GetTimeFormatForChinese(endTime - TimeKit.GetSecondTime(), 2, 1);
            this.m_buttonChangeCountryTime.text = _ConutTime;
        }
        else
        {
            this.m_buttonChangeCountry.gameObject.SetActive(false);
        }

        TimerManager.AddTimer(1f, OnTimer, true);
    }
    /// <summary>
    /// EffectLayer transforms gathered in Initialization from the strip's children. OnPullTopBtn
    /// toggles the first child of each, so it affects the first effect parented into each layer.
    /// </summary>
    List<Transform> _close_effect = new List<Transform>();
}
