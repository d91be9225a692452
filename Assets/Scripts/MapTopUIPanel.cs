/*
 * Drives the top bar of the world-map screen: coordinate inputs with a locate button, mini-map,
 * nearby, favorite and season buttons, plus a group of activity buttons under "activeBtns" whose
 * visibility follows model state. OnAwake finds every child by path and wires the click handlers.
 * Initialization then starts a one-frame-delayed refresh, subscribes update handlers to global
 * events, and registers a one-second countdown timer and a five-second progress refresh; OnDestroy
 * removes the same subscriptions. The flag m_bIsInServer, read once at awake, hides most
 * home-server buttons while in cross-server mode. Asset loads are asynchronous, so each load
 * callback checks that the panel still exists and that no effect is already attached before
 * keeping the loaded object.
 */
using Million;
using SGAPI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// Overrides OnAwake, Initialization and OnDestroy from MonoSwitch, and calls each base version
/// before doing its own work.
/// </summary>
public class MapTopUIPanel : MonoSwitch
{
    public Text areaNameTxt;
    /// <summary>
    /// These are public, but OnAwake reassigns both inputs from the "InputX" and "InputY" children,
    /// so any inspector value is replaced.
    /// </summary>
    public AorInputField inputX;
    public AorInputField inputY;
    AorButton locateBtn;
    AorButton favoriteBtn;
    AorButton mapMiniBtn;
    AorButton nearBtn;
    /// <summary>
    /// Parent transform for the guide effect kept in mGuideMapNear. InitActiveBtns gives it a
    /// ParticleHideController.
    /// </summary>
    Transform mNearBtnEffectLayer;
    AorButton _Button3;
    GameObject mButton3EffectLayer;
    AorButton _Button4;
    GameObject mButton4EffectLayer;
    /// <summary>
    /// Effect instances loaded for Button3 and Button4. While either is non-null, a later load
    /// callback destroys its own object instead of attaching a second copy.
    /// </summary>
    GameObject mEnemyAttacked;
    GameObject mFriendHelpDefence;
    /// <summary>
    /// Guide effect on the nearby button, created by ShowUIEffect and destroyed when that button is
    /// clicked.
    /// </summary>
    GameObject mGuideMapNear;

    AorButton m_Button8;                //城池任务
    AorButton m_Button100;              //南蛮入侵
    AorButton m_Button20;               //称帝
    AorButton m_Button_MapTownEquip;    //地图城市兑换
    AorButton m_btnMapTownOpenFight;    //城池大战

    AorButton m_btnImperialCapitalShop;//皇都商店
    AorButton m_btnImperialCapitalFight;//皇都攻防

    // Main_Buff
    AorButton m_btnMainBuff;            //MainBuff
    // 昼夜
    AorButton m_btnDayAndNight;         //昼夜交换
    /// <summary>
    /// Icon and ring image of the day/night button. The ring's fill is mapped into the range 0.18
    /// to 0.82 by RefreshDayAndTimeProgress.
    /// </summary>
    AorImage m_DayAndNightIcon;
    AorImage m_DayAndNightProgress;

    // 准备跨服退出
    AorButton mBtnExitCrossBattle;
    /// <summary>
    /// Countdown text on the exit-cross-battle button, rewritten by OneSecTimer while the button is
    /// active.
    /// </summary>
    Text mBtnExitCrossBattleTimer;

    //跨服战
    AorButton m_btnCrossBattle;      //跨服战
    AorButton m_btnMysteriousShop;         //神秘商店

    //跨服战排行榜
    AorButton m_btnCrossBattleRank;
    AorImage m_imgCrossBattleRank;

    /// <summary>
    /// Status or countdown text under the cross battle button, written by OneSecTimer.
    /// </summary>
    Text m_btnCrossBattleTimer;

    // 地图事件
    AorButton m_btnMapEvent;
    /// <summary>
    /// Icon, ring and percent text of the map event button, all set by RefreshMapEventProgress.
    /// </summary>
    AorImage m_MapEventIcon;
    AorImage m_MapEventProgress;
    AorText m_MapEventText;

    Text m_txtBuffBtnName;

    // 服务器中
    bool m_bIsInServer;

    AorButton m_btnSeason;
    AorImage m_imgSeason;
    Text m_txtSeasonName;

    /// <summary>
    /// Runs before Initialization. Every child lookup here assumes the prefab has the named path,
    /// and a missing child fails at the GetComponent call.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        // Snapshot taken once. Checks that read m_bIsInServer keep this value even if the model
        // changes later, while UpdateCrossBattleBtn, UpdateMapTownOpenFightShow and
        // OnClickMapMiniBtn read the live model value.
        m_bIsInServer = CrossBattleModel.Inst.IsInServer;

        areaNameTxt = transform.Find("areaName").GetComponent<Text>();

        inputX = transform.Find("InputX").GetComponent<AorInputField>();
        // Both inputs start at the player's own city coordinates, so Locate jumps home until the
        // user edits them.
        inputX.text = MapModel.Inst.MyCityPosX.ToString();
        inputY = transform.Find("InputY").GetComponent<AorInputField>();
        inputY.text = MapModel.Inst.MyCityPosY.ToString();
        locateBtn = transform.Find("locateBtn").GetComponent<AorButton>();
        locateBtn.onClick.AddListener(OnClickLocateBtn);

        mapMiniBtn = transform.Find("miniMapBtn").GetComponent<AorButton>();
        mapMiniBtn.onClick.AddListener(OnClickMapMiniBtn);

        nearBtn = transform.Find("nearBtn").GetComponent<AorButton>();
		mNearBtnEffectLayer = nearBtn.transform.Find("EffectLayer");
        nearBtn.onClick.AddListener(OnClickNearBtn);

        favoriteBtn = transform.Find("favoriteBtn").GetComponent<AorButton>();
        // Uses mapView, which is set only by Initialization(MapTileView), so a click before that
        // call passes null.
        favoriteBtn.onClick.AddListener(() =>
        {
            FavoriteWindowModel.Inst.OpenFavoritePanel(mapView);
        });

        m_btnSeason = GameUtils.GetChild<AorButton>(gameObject, "season");
        m_btnSeason.onClick.AddListener(OnBtnSeasonClick);
        // The season button is shown only on the home server, and OnBtnSeasonClick checks the live
        // cross-server state again.
        m_btnSeason.gameObject.SetActive(!m_bIsInServer);
        m_imgSeason = m_btnSeason.GetComponent<AorImage>();
        m_txtSeasonName = GameUtils.GetChild<Text>(m_btnSeason.gameObject, "Text");

        // Must run after nearBtn and mNearBtnEffectLayer are assigned above, because
        // InitActiveBtns uses both.
        InitActiveBtns();
    }

    private void InitActiveBtns()
    {
        // Most activity buttons live under this child, though a few are found by full path from
        // the panel root instead.
        var tParent = transform.Find("activeBtns");
        nearBtn.gameObject.SetActive(true);
        // init ui effect
        mNearBtnEffectLayer.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();

        // Each effect layer gets a ParticleHideController so that its particles are later
        // positioned and shown through SetLastPostion and CheckView.
        _Button3 = tParent.Find("Button3").GetComponent<AorButton>();
        mButton3EffectLayer = _Button3.transform.Find("EffectLayer").gameObject;
        _Button3.gameObject.SetActive(true);
        mButton3EffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();

        _Button3.onClick.AddListener(() =>
        {
            CityEarlyWarningModel.Inst.OpenAtkArmyView();
        });

        _Button4 = tParent.Find("Button4").GetComponent<AorButton>();
        mButton4EffectLayer = _Button4.transform.Find("EffectLayer").gameObject;
        _Button4.gameObject.SetActive(true);
        mButton4EffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();
        _Button4.onClick.AddListener(() =>
        {
            CityEarlyWarningModel.Inst.OpenDefArmyView();
        });

        m_Button8 = tParent.Find("Button8").GetComponent<AorButton>();
        m_Button8.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TownTaskCheckWindow);
        });

        // The red point tracks town tasks on its own, and RefreshTownTaskBtn then sets the initial
        // visibility.
        m_Button8.transform.Find("RedPointPref").GetComponent<RedPointPref>().Init(RedPointType.MapTownTask);
        RefreshTownTaskBtn();

        m_btnMainBuff = tParent.Find("Btn_MainBuff").GetComponent<AorButton>();
        m_btnMainBuff.onClick.AddListener(() =>
        { OnBtnMainBuffClick(); });
        m_txtBuffBtnName = GameUtils.GetChild<Text>(m_btnMainBuff.gameObject, "Text");

        m_Button100 = tParent.Find("Button100").GetComponent<AorButton>();
        m_Button100.onClick.AddListener(OnBtn100Click);

        m_Button20 = tParent.Find("Button20").GetComponent<AorButton>();
        m_Button20.onClick.AddListener(OnBtn20Click);

        m_Button_MapTownEquip = tParent.Find("Btn_MapTownEquip").GetComponent<AorButton>();

        m_btnDayAndNight = tParent.Find("DayAndNightBtn").GetComponent<AorButton>();
        m_DayAndNightIcon = m_btnDayAndNight.transform.Find("Icon").GetComponent<AorImage>();
        m_DayAndNightProgress = m_btnDayAndNight.transform.Find("Progress").GetComponent<AorImage>();
        // The ring starts empty until the first OnTimer5Sec call in Initialization fills it.
        m_DayAndNightProgress.fillAmount = 0.0f;
        m_btnDayAndNight.onClick.AddListener(() =>
        { ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapDayAndNightWindow, m_btnDayAndNight.transform.position); });

        m_btnMapTownOpenFight = GameUtils.GetChild<AorButton>(tParent.gameObject, "Btn_MapTownOpenFight");
        m_btnMapTownOpenFight.onClick.AddListener(OnBtnMapTownOpenFightClik);

        m_btnMapEvent = tParent.Find("MapEventBtn").GetComponent<AorButton>();
        m_MapEventIcon = m_btnMapEvent.transform.Find("Icon").GetComponent<AorImage>();
        m_MapEventProgress = m_btnMapEvent.transform.Find("Progress").GetComponent<AorImage>();
        m_MapEventText = m_btnMapEvent.transform.Find("TextNum").GetComponent<AorText>();
        m_MapEventProgress.fillAmount = 0.0f;

        GameUtils.JustAddOneButtonEvent(m_btnMapEvent, () =>
        { ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapEventWindow); });
        // The map event button is the reverse of most buttons here: it is shown only while in
        // cross-server mode.
        m_btnMapEvent.gameObject.SetActive(m_bIsInServer);

        // The equip exchange button stays visible for a window after MapTownEquipStartTime. The
        // window is the last config entry's id plus 259200 seconds, and the button is hidden on a
        // cross server. Example: last id 100000 gives a limit of 359200, so the button shows while
        // fewer than 359201 seconds have passed.
        int st = TimeKit.GetSecondTime();
        MapTownEquipConfig[] configArray = ConfigManager.Instance.GetConfigDic<MapTownEquipConfig>();
        int showTime = (int)configArray[configArray.Length - 1].id;
        m_Button_MapTownEquip.gameObject.SetActive(st - MapTownModel.Inst.MapTownEquipStartTime <= showTime + 259200 && !m_bIsInServer);
        m_Button_MapTownEquip.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownEquipShowWindow);
        });

        m_btnImperialCapitalShop = transform.Find("activeBtns/Btn_ImperialCapitalShop").GetComponent<AorButton>();
        m_btnImperialCapitalShop.onClick.AddListener(OnBtnImperialCapitalShopClick);

        m_btnImperialCapitalFight = transform.Find("activeBtns/Btn_ImperialCapitalFight").GetComponent<AorButton>();
        m_btnImperialCapitalFight.onClick.AddListener(OnBtnImperialCapitalFightClick);

        mBtnExitCrossBattle = tParent.Find("Btn_ExitCrossBattle").GetComponent<AorButton>();
        mBtnExitCrossBattleTimer = mBtnExitCrossBattle.transform.Find("Timer").GetComponent<Text>();

        m_btnCrossBattle = GameUtils.GetChild<AorButton>(gameObject, "activeBtns/Btn_CrossBattle");
        m_btnCrossBattleTimer = m_btnCrossBattle.transform.Find("Timer").GetComponent<Text>();

        m_btnCrossBattleRank = GameUtils.GetChild<AorButton>(gameObject, "activeBtns/Btn_CrossBattleRank");
        m_imgCrossBattleRank = GameUtils.GetChild<AorImage>(m_btnCrossBattleRank.gameObject, "Icon");
        // The rank icon is a fixed sprite from the cross battle season atlas, loaded with a
        // material path and no completion callback.
        m_imgCrossBattleRank.LoadImage("Ui/CrossBattle/CrossBattleSeason/Atlas_CrossBattleSeason_RGB", "CrossBattleEnd_Annouce",null, "Ui/CrossBattle/CrossBattleSeason/Atlas_CrossBattleSeason_Mat");

        m_btnMysteriousShop = GameUtils.GetChild<AorButton>(gameObject, "activeBtns/Btn_MysteriousShop");
        m_btnMysteriousShop.onClick.AddListener(OnBtnMysteriousShopClick);

        // The mysterious shop button is wired, but it is hidden here and nothing in this panel
        // shows it again.
        m_btnMysteriousShop.gameObject.SetActive(false);
        mBtnExitCrossBattle.onClick.AddListener(OnClickExitCrossBattleBtn);
        m_btnCrossBattle.onClick.AddListener(OnBtnCrossBattleClick);
        m_btnCrossBattle.transform.Find("RedPointPref").GetComponent<RedPointPref>().Init(RedPointType.CrossBattleView);
        m_btnCrossBattleRank.onClick.AddListener(OnBtnCrossBattleRankClick);
        m_btnCrossBattleRank.transform.Find("RedPointPref").GetComponent<RedPointPref>().Init(RedPointType.CrossBattleRank);

        // During the guide, these buttons are hidden and their update methods are skipped.
        // UpdateMainBuff and UpdateImperialCapitalBtnShow also return early while the guide runs,
        // so they cannot re-show them.
        if (GuideView.Inst.IsInGuide())
        {//当引导中时，隐藏掉buff按钮
            m_btnMainBuff.gameObject.SetActive(false);
            m_btnImperialCapitalFight.gameObject.SetActive(false);
            m_btnImperialCapitalShop.gameObject.SetActive(false);
            m_btnDayAndNight.gameObject.SetActive(false);
            m_btnMapTownOpenFight.gameObject.SetActive(false);
        }
        else
        {
            UpdateMainBuff();
            UpdateMapTownOpenFightShow();
            // The imperial capital fight button is hidden on both branches, and no handler in this
            // panel turns it back on.
            m_btnImperialCapitalFight.gameObject.SetActive(false);
            m_btnDayAndNight.gameObject.SetActive(DayAndNightModel.Inst.IsOpen);
            UpdateImperialCapitalBtnShow();
        }

        // Runs in both cases, so the cross battle buttons follow the model even during the guide.
        UpdateCrossBattleBtn();
    }

    /// <summary>
    /// Started from Initialization and from every activity event. Waiting one frame lets the
    /// same-frame model changes settle before the button states are recomputed.
    /// </summary>
    IEnumerator NextFrameAction()
    {
        yield return null;
        nearBtn.gameObject.SetActive(true);

        // Both warning buttons are forced off first, and UpdateCityEarlyWarningBtn then turns on
        // only the ones with matching armies.
        _Button3.gameObject.SetActive(false);
        _Button4.gameObject.SetActive(false);

        // The nearby-button guide effect appears only outside the main guide and while the
        // GetGuideMap_1 preference is false.
        if (!GuideView.Inst.IsInGuide()
            && !PlayerPrefsManager.Instance.GetGuideMap_1())
        {
            ShowUIEffect();
        }

        UpdateCityEarlyWarningBtn();
        UpdateBtn100Show();
        UpdateBtn20Show();
        UpdateDayAndNigtIcon();

    }

    /// <summary>
    /// With no arguments it always refreshes. From the queue-change event it refreshes only when
    /// the first argument is OtherServerOtherArmyState, OtherArmyState or Formation, and returns on
    /// any other queue type.
    /// </summary>
    private void UpdateCityEarlyWarningBtn(params object[] args)
    {
        if (args.Length != 0 && MSGQueueType.OtherServerOtherArmyState != (MSGQueueType)args[0] && MSGQueueType.OtherArmyState != (MSGQueueType)args[0] &&  MSGQueueType.Formation != (MSGQueueType)args[0])
        {
            return;
        }


        // Both dictionaries are rebuilt before the Has... queries below, which read from them.
        CityEarlyWarningModel.Inst.UpdateNeedDic();
        CityEarlyWarningModel.Inst.UpdateOtherNeedDic();
        // Button3 covers enemy armies on either server and Button4 covers friendly armies on
        // either server.
        var needShowOne = (CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe());

        _Button3.gameObject.SetActive(needShowOne);

        // Broadcasts the enemy flag so that other views can show their own warning effect.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CityWarningViewEffect, needShowOne);

        if (needShowOne)
        {
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhujiemian_effect/dixilhong_effect", (returnObj) =>
            {
                // "this == null" is Unity's destroyed-object check, which catches a load that
                // finishes after the panel is gone; a non-null mEnemyAttacked means an earlier
                // load already attached its effect.
                if (this == null || mEnemyAttacked != null)
                {
                    Destroy(returnObj);
                    return;
                }

                mEnemyAttacked = returnObj;
                returnObj.transform.SetParent(mButton3EffectLayer.transform, false);
                var effectControl = mButton3EffectLayer.GetComponent<ParticleHideController>();
                effectControl.SetLastPostion(mButton3EffectLayer.transform.position);
                effectControl.CheckView();
            });
        }
        else if (mEnemyAttacked != null)
        {
            // The effect is removed when no enemy army remains. The button itself was already
            // hidden above.
            Destroy(mEnemyAttacked);
        }

        // Same flow as the enemy case, but for friendly defence armies, with Button4 and
        // mFriendHelpDefence.
        var needShowTwo = (CityEarlyWarningModel.Inst.HasFriendArmyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerFriendArmyEndForMe());

        _Button4.gameObject.SetActive(needShowTwo);
        if (needShowTwo)
        {
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhujiemian_effect/xiefanglv_effect", (returnObj) =>
            {
                if (this == null || mFriendHelpDefence != null)
                {
                    Destroy(returnObj);
                    return;
                }

                mFriendHelpDefence = returnObj;
                returnObj.transform.SetParent(mButton4EffectLayer.transform, false);
                var effectControl = mButton4EffectLayer.GetComponent<ParticleHideController>();
                effectControl.SetLastPostion(mButton4EffectLayer.transform.position);
                effectControl.CheckView();
            });
        }
        else if (mFriendHelpDefence != null)
        {
            Destroy(mFriendHelpDefence);
        }
    }

    private void UpdateBtn100Show(params object[] args)
    {
        // Returns null when no activity has this script name, and in that case the button is
        // hidden.
        var tActivity = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_corps_boss");
        // The button is shown only when the activity state equals Normal and the panel was not in
        // cross-server mode at awake.
        m_Button100.gameObject.SetActive(tActivity != null && tActivity.State.Equals((int)OperActivityState.Normal) &&!m_bIsInServer);
    }

    private void UpdateCrossBattleBtn(params object[] _Args)
    {
        // The exit button shows only while in a cross server, and the rank button only when not in
        // one and after cross battle has opened at least once.
        mBtnExitCrossBattle.gameObject.SetActive(CrossBattleModel.Inst.IsInServer);

        m_btnCrossBattle.gameObject.SetActive(CrossBattleModel.Inst.IsShowEnterCrossBattle());

        m_btnCrossBattleRank.gameObject.SetActive(!CrossBattleModel.Inst.IsInServer && CrossBattleModel.Inst.m_bHasEverOpened);
    }


    private void UpdateBtn20Show(params object[] args)
    {
        // The enthrone button needs both the home server and CanInthrone. OnBtn20Click checks
        // CanInthrone again in case the state changed.
        m_Button20.gameObject.SetActive(!m_bIsInServer && ImperialEdictModel.Inst.CanInthrone());
    }

    private void UpdateDayAndNigtIcon(params object[] args)
    {
        // Each icon array supplies three strings: the first two go before the completion callback
        // and the third after it, the same argument order as the rank icon load. SetNativeSize
        // then resizes the image to the loaded sprite.
        DayAndNightConfig tCurrConfig = DayAndNightModel.Inst.GetCurrConfig();

        m_DayAndNightIcon.LoadImage(tCurrConfig.icon[0], tCurrConfig.icon[1],
            (_Image) =>
            {
                _Image.SetNativeSize();
            },
            tCurrConfig.icon[2]
            );

        m_DayAndNightProgress.LoadImage(tCurrConfig.progressIcon[0], tCurrConfig.progressIcon[1],
        (_Image) =>
        {
            _Image.SetNativeSize();
        },
        tCurrConfig.progressIcon[2]
        );
    }

    private void OnReceiveImperialCapitalStateUpdate(params object[] args)
    {
        UpdateImperialCapitalBtnShow();
    }

    /// <summary>
    /// This parameterless override is the lifecycle hook. The public Initialization(MapTileView)
    /// below is a separate overload that only stores the map view and refreshes the season.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        StartCoroutine(this.NextFrameAction());

        Main.Inst.GlobalEvent.AddEvent(eName.Season_Update, OnReceieveSeasonUpdate);
        // MSGQueueState.QueueChange has two subscribers, and each filters the queue type from its
        // first argument.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshTownTaskBtn, RefreshTownTaskBtn);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateMainBuff);
        Main.Inst.GlobalEvent.AddEvent(eName.AddActivity, OnActivityChange);
        Main.Inst.GlobalEvent.AddEvent(eName.ModifyActivity, OnActivityChange);
        Main.Inst.GlobalEvent.AddEvent(eName.DeletActivity, OnActivityChange);
        Main.Inst.GlobalEvent.AddEvent(eName.OnTowmModelRefresh, UpdateBtn20Show);
        Main.Inst.GlobalEvent.AddEvent(eName.OnMineCityPointChange, UpdateCityEarlyWarningBtn);
        Main.Inst.GlobalEvent.AddEvent(eName.OnDayAndNightChange, UpdateDayAndNigtIcon);
        Main.Inst.GlobalEvent.AddEvent(eName.ImperialCapitalFight_Update, OnReceiveImperialCapitalStateUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.OnKingChange, UpdateBtn20Show);
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, UpdateBtn100Show);
        Main.Inst.GlobalEvent.AddEvent(eName.CrossBattleStateChange, UpdateCrossBattleBtn);

        // One-second tick for the cross battle countdowns. TimerManager.RemoveTimer in OnDestroy
        // removes it.
        TimerManager.AddTimer(1.0f, OneSecTimer);
        // Called directly once, so both progress rings fill at once instead of waiting for the
        // first timer.
        OnTimer5Sec();
    }

    /// <summary>
    /// Removes exactly the fourteen subscriptions added in Initialization, matching each event with
    /// its handler.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        Main.Inst.GlobalEvent.RemoveEvent(eName.Season_Update, OnReceieveSeasonUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshTownTaskBtn, RefreshTownTaskBtn);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateMainBuff);
        Main.Inst.GlobalEvent.RemoveEvent(eName.AddActivity, OnActivityChange);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ModifyActivity, OnActivityChange);
        Main.Inst.GlobalEvent.RemoveEvent(eName.DeletActivity, OnActivityChange);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnTowmModelRefresh, UpdateBtn20Show);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnMineCityPointChange, UpdateCityEarlyWarningBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnDayAndNightChange, UpdateDayAndNigtIcon);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ImperialCapitalFight_Update, OnReceiveImperialCapitalStateUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnKingChange, UpdateBtn20Show);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, UpdateBtn100Show);
        Main.Inst.GlobalEvent.RemoveEvent(eName.CrossBattleStateChange, UpdateCrossBattleBtn);

        TimerManager.RemoveTimer(OneSecTimer);
    }

    void OnTimer5Sec()
    {
        // Guards a timer that fires after the panel was destroyed, using Unity's destroyed-object
        // comparison.
        if (this == null)
            return;

        RefreshDayAndTimeProgress();
        RefreshMapEventProgress();

        // Registers itself again with TimerManager at 5 seconds, which keeps the refresh going.
        TimerManager.AddTimer(5.0f, OnTimer5Sec,true);
    }

    void OneSecTimer()
    {
        if (this == null)
            return;

        // Countdowns are updated only for buttons that are currently active, which skips work
        // while they are hidden.
        if (m_btnCrossBattle.gameObject.activeSelf)
        {
            if (CrossBattleModel.Inst.CurState == CrossBattleState.Opened)
            {
                // Seconds left in the open round = open time + duration − now. Example: opened at
                // 1000, duration 3600, now 2000 gives 2600 seconds, shown in red.
                var nEndTime = CrossBattleModel.Inst.CurOpenTime + CrossBattleModel.Inst.CurDurationTime - TimeKit.GetSecondTime();
                if (nEndTime < 0)
                {
                    m_btnCrossBattleTimer.text = ColorTools.HandlerTextAddColor(Def.RedColor, Lang.get("FirstWeek_End"));
                }
                else
                {
                    m_btnCrossBattleTimer.text = ColorTools.HandlerTextAddColor(Def.RedColor, GameUtils.GetTimeFormatForChinese(nEndTime, 3, 3));
                }
            }
            else if (CrossBattleModel.Inst.CurState == CrossBattleState.preparing || CrossBattleModel.Inst.CurState == CrossBattleState.Rest)
            {
                // While resting, the next round's start is looked up at order + 1; while
                // preparing, at the current order. Example: CurGroundOrder 2 in Rest reads
                // CurSeasonData[3].
                var tOrder = CrossBattleModel.Inst.CurState == CrossBattleState.Rest ? CrossBattleModel.Inst.CurGroundOrder + 1 : CrossBattleModel.Inst.CurGroundOrder;

                // When no round exists at that order, or its start time has passed, the generic
                // season label is shown instead of a countdown.
                if (!CrossBattleModel.Inst.CurSeasonData.ContainsKey(tOrder))
                {
                    m_btnCrossBattleTimer.text = Lang.get("CrossBattle_Season_Btn_1");
                }
                else
                {
                    var tNextOpenTime = CrossBattleModel.Inst.CurSeasonData[tOrder].OpenTime;
                    var nTime = tNextOpenTime - TimeKit.GetSecondTime();
                    if (nTime < 0)
                    {
                        m_btnCrossBattleTimer.text = Lang.get("CrossBattle_Season_Btn_1");
                    }
                    else
                    {
                        m_btnCrossBattleTimer.text = ColorTools.HandlerTextAddColor(Def.GreenColor2, GameUtils.GetTimeFormatForChinese(nTime, 3, 3));
                    }
                }
            }
            else if (CrossBattleModel.Inst.CurState == CrossBattleState.Closed || CrossBattleModel.Inst.CurState == CrossBattleState.SynData2 || CrossBattleModel.Inst.CurState == CrossBattleState.SynData)
            {
                // Closed and both sync states show the same generic label; any other state clears
                // the text.
                m_btnCrossBattleTimer.text = Lang.get("CrossBattle_Season_Btn_1");
            }   
            else
            {
                m_btnCrossBattleTimer.text = "";
            }
        }

        if (mBtnExitCrossBattle.gameObject.activeSelf)
        {
            // Uses the same end-time formula as the Opened case above, but falls back to the
            // generic label rather than the first-week end text.
            var nEndTime = CrossBattleModel.Inst.CurOpenTime + CrossBattleModel.Inst.CurDurationTime - TimeKit.GetSecondTime();

            if (nEndTime < 0)
            {
                mBtnExitCrossBattleTimer.text = Lang.get("CrossBattle_Season_Btn_1");
            }
            else
            {
                mBtnExitCrossBattleTimer.text = ColorTools.HandlerTextAddColor(Def.RedColor, GameUtils.GetTimeFormatForChinese(nEndTime, 3, 3));
            }
                
        }
    }

    /// <summary>
    /// Maps elapsed time in the current day or night phase onto the ring's 0.18 to 0.82 span.
    /// </summary>
    void RefreshDayAndTimeProgress()
    {
        MapTimeState tCurState = DayAndNightModel.Inst.currState;
        float tLenth = DayAndNightModel.Inst.GetDayOrNightTimeLength(tCurState);
        float tPassTime = DayAndNightModel.Inst.GetCurrStateUseTime(tCurState);

        float tBegin = 0.18f;
        float tEnd = 0.82f;
        // Example: 30 seconds into a 120-second phase gives 0.25 × 0.64 + 0.18 = 0.34. A length of
        // 0 would make the division non-finite.
        m_DayAndNightProgress.fillAmount = (tPassTime / tLenth) * (tEnd - tBegin) + tBegin;
    }

    /// <summary>
    /// Each state sets the icon fill, the percent text and the ring fill. A state not listed in the
    /// switch leaves all three unchanged.
    /// </summary>
    void RefreshMapEventProgress()
    {
        YuanShaoActivityModel.YuanShaoState tCurState = YuanShaoActivityModel.Instance.State;

        switch (tCurState)
        {
            case YuanShaoActivityModel.YuanShaoState.Close:
                {
                    // Before the event, time remaining counts down from CrossBattleModel's open
                    // time over ContinueBeginTime, so the icon fills up as the start approaches.
                    float tReverseTime = YuanShaoActivityModel.Instance.ContinueBeginTime - (TimeKit.GetSecondTime() - CrossBattleModel.Inst.CurOpenTime);
                    // Example: ContinueBeginTime 600 with 150 seconds elapsed gives 450 remaining,
                    // so the text reads 25% and the icon fill is 0.25.
                    int tProgress = (int)((1 - tReverseTime / YuanShaoActivityModel.Instance.ContinueBeginTime) * 100.0f);
                    m_MapEventIcon.fillAmount = 1 - tReverseTime / YuanShaoActivityModel.Instance.ContinueBeginTime;
                    m_MapEventText.text = ColorTools.HandlerTextAddColor(Color.yellow ,tProgress + "%");

                    float tBegin = 0.18f;
                    float tEnd = 0.82f;
                    // The ring uses the remaining fraction, so it runs opposite to the icon. In
                    // the example, 0.75 × 0.64 + 0.18 = 0.66.
                    m_MapEventProgress.fillAmount = (tReverseTime / YuanShaoActivityModel.Instance.ContinueBeginTime) * (tEnd - tBegin) + tBegin;
                }
            break;
            case YuanShaoActivityModel.YuanShaoState.Begin:
                {
                    // During the event, the remaining time counts from StateTime over
                    // ContinueActivityTime, so the icon and ring both drain as the event runs.
                    float tReverseTime = YuanShaoActivityModel.Instance.ContinueActivityTime - (TimeKit.GetSecondTime() - YuanShaoActivityModel.Instance.StateTime);
                    // Example: duration 1200 with 300 seconds elapsed gives 900 remaining, so the
                    // text reads 75%, the icon fill is 0.75 and the ring fill is 0.66.
                    int tProgress = (int)((tReverseTime / YuanShaoActivityModel.Instance.ContinueActivityTime) * 100.0f);
                    m_MapEventText.text = ColorTools.HandlerTextAddColor(Color.yellow,tProgress + "%");

                    m_MapEventIcon.fillAmount = tReverseTime / YuanShaoActivityModel.Instance.ContinueActivityTime;
                    float tBegin = 0.18f;
                    float tEnd = 0.82f;
                    m_MapEventProgress.fillAmount = (tReverseTime / YuanShaoActivityModel.Instance.ContinueActivityTime) * (tEnd - tBegin) + tBegin;
                }
            break;
            case YuanShaoActivityModel.YuanShaoState.end:
                {
                    m_MapEventIcon.fillAmount = 0.0f;
                    m_MapEventText.text = "";
                    // After the event, the ring is held at the top of its 0.18 to 0.82 range and
                    // the icon is empty.
                    m_MapEventProgress.fillAmount = 0.82f;
                }
            break;
        }
    }

    /// <summary>
    /// Add, modify and delete activity events all rerun the full delayed refresh, not just the
    /// activity button.
    /// </summary>
    void OnActivityChange(params object[] args)
    {
        StartCoroutine(this.NextFrameAction());
    }

    void RefreshTownTaskBtn(params object[] args)
    {
        // The town task button shows only on the home server and while the task list is not empty.
        m_Button8.gameObject.SetActive(!m_bIsInServer && MapTownTaskModel.Inst.GetTaskList().Count > 0);
    }

    /// <summary>
    /// Set by the public Initialization overload and passed to the favorite, mini-map and nearby
    /// panels.
    /// </summary>
    MapTileView mapView;
    /// <summary>
    /// True while the Button100 detail request is pending, which blocks repeat requests from
    /// further clicks.
    /// </summary>
    bool onGetNetInfo;
    /// <summary>
    /// Must be called before the map buttons are used, because they hand mapView to the panels they
    /// open.
    /// </summary>
    public void Initialization(MapTileView mapView)
    {
        this.mapView = mapView;
        UpdateSeason();
    }

    /// <summary>
    /// A failed parse leaves 0, and the value is written back clamped to 0..999. For example "1500"
    /// becomes "999" and "abc" becomes "0".
    /// </summary>
    void OnInputXValueChange(string str)
    {
        int x = 0;
        int.TryParse(str, out x);
        inputX.text = Mathf.Clamp(x, 0, 999).ToString();
    }

    void OnInputYValueChange(string str)
    {
        int y = 0;
        int.TryParse(str, out y);
        inputY.text = Mathf.Clamp(y, 0, 999).ToString();
    }

    void OnClickLocateBtn()
    {
        int x = 0, y = 0;

        // GameUtils.Str2Int converts the text, and the results are written back so that the fields
        // show exactly the coordinates used for the jump.
        x = GameUtils.Str2Int(inputX.text);
        y = GameUtils.Str2Int(inputY.text);

        inputX.text = x.ToString();
        inputY.text = y.ToString();

        // JustShowSelect moves the map to the point without opening the tile menu, unlike the
        // OpenMenu jump used in OnBtn20Click.
        MapViewController.JumpMapPoint(x, y, MapJumpType.JustShowSelect, null);
    }

    void OnBtnMainBuffClick()
    {
        MainBuffModel.Instance.OpenPanel(false);
    }

    void UpdateMainBuff(params object[] args)
    {
        // Skipped during the guide, matching the buff button being hidden there.
        if (GuideView.Inst.IsInGuide())
        {
            return;
        }

        // An event call counts again only for Buff or Protect queue changes. A call with no
        // arguments always counts.
        if (args.Length != 0
            && MSGQueueType.Buff != (MSGQueueType)args[0]
            && MSGQueueType.Protect != (MSGQueueType)args[0])
        {
            return ;
        }

        // Counts fight-benefit buffs in the message queue, plus one for an active protection
        // state. Example: two fight-benefit buffs while protected, with a sum of 5, passes 3 and 5
        // to the label format.
        int nFightBenefitCount = 0;
        var tBufList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);

        if (tBufList != null)
        {
            for (int i = 0; i < tBufList.Count; i++)
            {
                BuffType tType = BuffModel.Instance.GetBuffType(tBufList[i].SID);
                if (tType == BuffType.FightBenefit)
                {
                    nFightBenefitCount ++;
                }
            }
        }

        if (PlayerModel.Inst.CheckIsProtectedState())
        {
            nFightBenefitCount++;
        }

        var nTotalCount = MainBuffModel.Instance.GetBuffSumCount();

        m_txtBuffBtnName.text = Lang.get("Buff_BtnName", nFightBenefitCount, nTotalCount);
    }

	//点击区域按钮
    void OnClickMapMiniBtn()
	{
        // Reads the live cross-server state, so a different mini-map window opens on a cross
        // server.
        if (CrossBattleModel.Inst.IsInServer)
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMiniWindow2, mapView);
        else
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMiniWindow, mapView);
	}

    void OnClickNearBtn()
    {
		// Opening the nearby panel removes its guide effect for good, until ShowUIEffect creates a
		// new one.
		if(mGuideMapNear != null)
		{
			Destroy(mGuideMapNear);
		}
        NearMapInfoModel.Inst.OpenPanel(mapView);
    }

    void OnBtn100Click()
    {
        // The button does nothing unless the activity reports as open.
        bool tOpen = ActivityModel.Inst.IsActivityOpen("active_corps_boss", "");
        if (!tOpen)
        {
            return;
        }

        var tActiInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_corps_boss");

        // Detail data is fetched only once. After that, AccessedNet is true and the view opens
        // from cached data in the else branch.
        if (!tActiInfo.AccessedNet)
        {
            if (this.onGetNetInfo)
            {
                return;
            }
            // The flag is cleared in the response callback, so a request that never calls back
            // would keep this button from working.
            this.onGetNetInfo = true;

            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_corps_boss"
                , () =>
                {
                    var tActivity = ActivityModel.Inst.GetActivityByScriptName("active_corps_boss");

                    if (tActivity != null)
                    {
                        // The view opens only when both the server state and the activity state
                        // equal Normal.
                        if (tActivity.ServerState.Equals((int)OperActivityState.Normal))
                        {
                            if (tActivity.State.Equals((int)OperActivityState.Normal))
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.NanManRuQinView);
                            }
                        }
                    }
                    this.onGetNetInfo = false;
                }
                , ""
            );
        }
        else
        {
            var tActivity = ActivityModel.Inst.GetActivityByScriptName("active_corps_boss");

            if (tActivity != null)
            {
                if (tActivity.ServerState.Equals((int)OperActivityState.Normal))
                {
                    if (tActivity.State.Equals((int)OperActivityState.Normal))
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.NanManRuQinView);
                    }
                }
            }
        }
    }

    void OnBtn20Click()
    {
        // Rechecked at click time because the state may have changed since UpdateBtn20Show ran.
        if (!ImperialEdictModel.Inst.CanInthrone())
            return;

        // Finds the monarch city by its configured id, and its UV coordinates are the jump target.
        var tCityData = MapTownModel.Inst.TownDataS[ImperialEdictModel.Inst.MonarchConfig.city];

        FunctionGuide.Instance.GuideMapView_Pos(tCityData.config.UVCoord[0], tCityData.config.UVCoord[1], () =>
        {
            // Runs after the map jump with OpenMenu. It assumes the floating menu's "BtnS2" group
            // has at least one child and marks the last one.
            var tParent = MapFuncMenuManage.Inst.floatingFuncUI.transform.Find("BtnS2");
            var tTarget = tParent.GetChild(tParent.childCount - 1);

            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/yindao_effect/yindao_effect", (o) =>
            {
                if (o == null)
                    return;

                // If the panel was destroyed during the load, the loaded object is discarded.
                if (this == null)
                {
                    Destroy((o as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }

                if (this != null)
                {
                    FrameWork.FResourceRefKeeper objRef = (FrameWork.FResourceRefKeeper)o;
                    objRef.gameObject.transform.SetParent(tTarget, false);
                    // The guide effect is attached to the menu button and removed after one
                    // second.
                    Destroy(objRef.gameObject, 1.0f);
                }
            });
        }, MapJumpType.OpenMenu);
    }

    void UpdateImperialCapitalBtnShow()
    {
        // Returns during the guide, so the shop stays hidden as InitActiveBtns set it.
        if (GuideView.Inst.IsInGuide())
        {
            return;
        }

        // The shop shows only while the imperial capital fight is open and the panel was not in
        // cross-server mode at awake.
        if (ImperialCapitalModel.Instance.CheckImperialCapitalFightIsOpen())
        {
            m_btnImperialCapitalShop.gameObject.SetActive(!m_bIsInServer);
        }
        else
        {
            m_btnImperialCapitalShop.gameObject.SetActive(false);
        }
    }

    void OnBtnImperialCapitalFightClick()
    {
        FunctionGuide.Instance.GuideImperialCapitalFight();
    }


    void OnBtnCrossBattleClick()
    {
        // Entering the cross battle needs both the Opened state and canJoin; otherwise an info
        // window opens instead.
        if (CrossBattleModel.Inst.CurState == CrossBattleState.Opened && CrossBattleModel.Inst.canJoin)
        {
            GameNetBase.getNet<CrossBattleNet>().GetLoginInfo(()=>
            {
                // Once login info arrives, local data is released and a loading screen builds the
                // cross battle login root view.
                Main.Inst.ReleaseData();
                YKApplication.Instance.GetManager< YoukiaUnity.Stage.StageManager>().CurrentStage.ShowLoading(() =>
                {
                    SGGame.Instance.SavePassData(Def.eWindowType.CrossBattleLoginView.ToString(), true);
                    SGGame.Instance.CreateRootView(Def.eWindowType.CrossBattleLoginView.ToString(), false);
                },100);
            });

            //跨服红点
            if (!PlayerPrefsManager.Instance.GetCrossBattleViewHasLooked())
            {
                // The red point flag is set and broadcast right away on the first click, without
                // waiting for login info.
                PlayerPrefsManager.Instance.SetCrossBattleViewHasLooked();
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CrossBattleView_RedPointUpdate);
            }
        }
        else
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleInfoWindow);
        }

    }

    void OnBtnMapTownOpenFightClik()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownOpenFightTimeWindow);
    }

    void UpdateMapTownOpenFightShow()
    {
        // Reads the live cross-server state, unlike the buttons that use the awake-time snapshot.
        if (MapTownModel.Inst.CheckCityOpenFightIsShow() && !CrossBattleModel.Inst.IsInServer)
        {
            m_btnMapTownOpenFight.gameObject.SetActive(true);
        }
        else
        {
            m_btnMapTownOpenFight.gameObject.SetActive(false);
        }
    }

    void OnBtnMysteriousShopClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MysteriousShopView);
    }


    void OnBtnCrossBattleRankClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleRankWindow);
    }

    void OnClickExitCrossBattleBtn()
    {
        // The exit button delegates entirely to the model and does not change any button state
        // here.
        CrossBattleModel.Inst.Exit();
    }

    void OnBtnImperialCapitalShopClick()
    {
        FunctionGuide.Instance.GuideShop_ImperialCapital();
    }

    void OnBtnSeasonClick()
    {
        // Rechecked at click time because the season button could still be visible after entering
        // a cross server.
        if (!CrossBattleModel.Inst.IsInServer)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SeasonWindow);
        }
    }

    void OnReceieveSeasonUpdate(params object[] args)
    {
        UpdateSeason();
    }

    void UpdateSeason()
    {
        // The config supplies the icon sprite name in the fixed MapView atlas and the displayed
        // season name.
        SeasonConfig tCfg = SeasonModel.Instance.GetCurSeasonConfig();
        m_imgSeason.LoadImage("Ui/MapView/MapView_RGB", tCfg.icon);
        m_txtSeasonName.text = tCfg.name;
        // Every season update, and each call to the public Initialization, also plays the map's
        // season effect and audio.
        MapEffectManage.Inst.ShowSeasonEffectAndPlayAudio();
    }
    GameObject effecObj;
    void ShowUIEffect()
    {
		// At most one guide effect is kept, so a call while one exists does nothing.
		if(mGuideMapNear != null)
		{
			return;
		}

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/shijiedituUI_effect/shijiefujian_effect", (o) =>
        {
            if (o == null)
                return;

            // A panel destroyed during the load gets the loaded object discarded.
            if (this == null)
            {
                Destroy((o as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }

            // A second check is needed because two overlapping loads can both pass the first
            // guard. The later one destroys its own object.
            if (this != null && mGuideMapNear != null)
            {
                Destroy((o as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }

            FrameWork.FResourceRefKeeper pEffect = (FrameWork.FResourceRefKeeper)o;

            mGuideMapNear = pEffect.gameObject;
            effecObj = mGuideMapNear;
            mGuideMapNear.transform.SetParent( mNearBtnEffectLayer, false);
            mGuideMapNear.transform.localScale = Vector3.one;
            // A CanvasGroup that does not block raycasts lets clicks pass through the effect to
            // the nearby button beneath.
            mGuideMapNear.AddComponent<CanvasGroup>().blocksRaycasts = false;
        });
    }
}
