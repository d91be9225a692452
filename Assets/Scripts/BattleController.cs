/*
 * Runs the battle screen's interface. Initialization finds the child widgets, wires the
 * auto-fight, speed, pause and skip buttons, and subscribes to battle-scene and global events for
 * solo duels, story scenes, role refreshes and the end of the battle. InitView fills the role info
 * boxes and stat widgets through asynchronous prefab loads, builds the strategy grid and starts a
 * once-per-second countdown taken from the level config. The chosen speed is kept in
 * mCurrentGameSpeed and written to Time.timeScale; pausing sets the scale to zero, and resuming,
 * leaving a duel or changing speed restores it. OnDestroy saves the auto mode and speed and
 * unsubscribes from the global events.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using FrameWork;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaCore;
using YoukiaUnity.Audio;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Stage;
using UnityEngine.Events;
using DG.Tweening;
using BattleSystem;
using Demo;

public class BattleController : GuiTreeController
{

    /// <summary>
    /// Battle speed used whenever the battle is running. The speed button only switches between 1
    /// and 1.5, but the saved preference restored in Initialization can hold another value.
    /// </summary>
    float mCurrentGameSpeed = 1f;

    private Transform m_Root;
    private Transform m_Content;

    private Text mCountDown;                                // 倒计时
    /// <summary>
    /// Seconds left on the battle clock. InitView loads it from LevelConfig.time, and CountDown
    /// lowers it by one per tick until it reaches zero.
    /// </summary>
    private long m_CountDownTime;

    private AorButton mAuto_Btn;                            // 自动战斗
    private AorButton mAccelerateBtn;                       // 变速倍率按钮
    private Text mAccelerateBtnWriting;                     // 变速倍率文字
    private AorButton mPlayOrPauseBtn;                      // 播放或暂停
    private Transform mRightUpBtnS;
    private AorButton m_PassBtn;                            // 跳过战斗
    private bool isPass;

    private ImageMapping mPlayOrPauseIcon;
    private Transform m_StrategyGrid;
    /// <summary>
    /// False only while the battle is paused through OnGameStartOrPause. The speed button, the auto
    /// button and the Esc handler all do nothing while it is false.
    /// </summary>
    private bool mIsPlay = false;

    private RectTransform mMoveUpNode;
    private RectTransform mMoveDownNode;
    List<float> ThirtySixStrategiesCDList = new List<float>();  // 36计CD在时间表中走过一次的 记录 防止重新走

    private BattleManager m_BattleManager;

    /// <summary>
    /// The Esc subscription is added here, before Initialization runs, and OnDestroy removes it.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        Main.Inst.GlobalEvent.AddEvent(eName.OnEscClicked, OnEscClicked);
    }

    BattleSoloView _soloRoot;
    /// <summary>
    /// Loaded on the first pause and then kept. Later pauses only reactivate it and call InitView
    /// again.
    /// </summary>
    PauseViewController _pauseViewRoot;

    BattleInfoUIComponent m_BattleInfoUIComponent;

    /// <summary>
    /// OnRefresh calls this again, so every lookup, button handler and subscription below runs once
    /// per call.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        m_BattleManager = YKApplication.Instance.GetManager<BattleManager>();
        m_Content = transform.Find("Content");
        m_Root = m_Content.Find("Root");

        m_BattleInfoUIComponent = m_Content.Find("MoveUpNode/BattleInfoBar").GetComponent<BattleInfoUIComponent>();
        mMoveUpNode = m_Content.Find("MoveUpNode").GetComponent<RectTransform>();
        mMoveDownNode = m_Content.Find("MoveDownNode").GetComponent<RectTransform>();

        var attackCount = 0;
        // Counts the attackers in Far or Near positions. The figure moves 100 units right for each
        // slot short of six, so four front-line attackers move it 200 units.
        for (var i = 0; i < m_BattleManager.Battle.Attackers.Count; i++)
        {
            if (m_BattleManager.Battle.Attackers[i].Data.PosType == ERolePosType.Far || m_BattleManager.Battle.Attackers[i].Data.PosType == ERolePosType.Near)
                attackCount++;
        }
        mMoveDownNode.Find("DownRightFigure2").GetComponent<AorRawImage>().rectTransform.anchoredPosition += new Vector2((6 - attackCount) * 100, 0);
        
        mCountDown = m_Content.Find("MoveUpNode/ClockRoot/clock/Text").GetComponent<Text>();
        mRightUpBtnS = m_Content.Find("MoveUpNode/RightUpBtnS");
        mAuto_Btn = mRightUpBtnS.Find("Automatic").GetComponent<AorButton>();
        mAccelerateBtn = mRightUpBtnS.Find("Accelerate").GetComponent<AorButton>();
        mAccelerateBtnWriting = mAccelerateBtn.transform.Find("Writing").GetComponent<Text>();
        mPlayOrPauseBtn = mRightUpBtnS.Find("PlayOrPause").GetComponent<AorButton>();
        mPlayOrPauseIcon = mPlayOrPauseBtn.transform.Find("PlayOrPauseIcon").GetComponent<ImageMapping>();
        // Index 1 is the icon shown while playing. OnGameStartOrPause sets index 0 while paused.
        mPlayOrPauseIcon.Index = 1;
        m_PassBtn = mRightUpBtnS.Find("Pass").GetComponent<AorButton>();
        // The control buttons stay hidden until the AppearBattleControlBtn event arrives with
        // true.
        mRightUpBtnS.gameObject.SetActive(false);

        GameUtils.JustAddOneButtonEvent(mAuto_Btn, OnAutoFight);
        GameUtils.JustAddOneButtonEvent(mAccelerateBtn, OnGameSpeed);
        GameUtils.JustAddOneButtonEvent(mPlayOrPauseBtn, OnGameStartOrPause);
        // The skip button is hidden for a level battle whose level has not been passed yet. It is
        // also hidden on purgatory difficulty unless a battle report is playing. In every other
        // case it is shown and wired.
        if ((m_BattleManager.Battle.BattleType == EBattleType.Level && !LevelModel.Instance.OnHasPassed(m_BattleManager.CurrentLevelSid))
            || (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory && !SGGame.IsBattleReport))
            m_PassBtn.gameObject.SetActive(false);
        else
        {
            m_PassBtn.gameObject.SetActive(true);
            GameUtils.JustAddOneButtonEvent(m_PassBtn, () =>
            {
                // In a live battle the skip needs the Battle_Pass function to be open. Battle
                // reports skip this check.
                if (!SGGame.IsBattleReport && !FunctionModel.Instance.IsOpenBattle(FUNCTION_ID.Battle_Pass))
                    return;
                isPass = true;
                // Sets the pass flag on the manager, then dispatches Over on the scene to end the
                // battle at once.
                m_BattleManager.IsPass = true;
                m_BattleManager.Battle.Scene.DispatchEvent(EBattleEvent.Over, m_BattleManager.Battle);
            });

        }

        mIsPlay = true;

        // While a guide is running, all four control buttons are hidden. Otherwise only the auto
        // button is hidden, for non-level battles or when IsBack is set.
        if (GuideView.Inst.currentGuide != null)
        {
            mAuto_Btn.gameObject.SetActive(false);

            m_PassBtn.gameObject.SetActive(false);

            mPlayOrPauseBtn.gameObject.SetActive(false);

            mAccelerateBtn.gameObject.SetActive(false);
        }
        else if (m_BattleManager.Battle.BattleType != EBattleType.Level || m_BattleManager.IsBack)
            mAuto_Btn.gameObject.SetActive(false);

        m_StrategyGrid = mMoveDownNode.Find("LeftDown/StrategyGrid");

        _soloRoot = m_Content.Find("BattleSoloView").GetComponent<BattleSoloView>();
              
        InitView();

        // 一挑一
        m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.BeginSolo, (args) =>
        {
            // When a duel begins, the top and bottom frames slide off screen and the battle clock
            // stops.
            SwitchChallegePanel();
            if (IsInvoking("CountDown"))
                CancelInvoke("CountDown");
        });

        m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.StartSolo, (args) =>
        {
            // The duel view's own skip button appears only when no guide is running. The EndSolo
            // and lose-effect handlers are one-shot and are added for each duel as it starts.
            _soloRoot.gameObject.SetActive(true);
            _soloRoot.transform.Find("Pass").gameObject.SetActive(GuideView.Inst.currentGuide == null);
            m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.EndSolo, _soloRoot._onSoloFinish, isCalledOnce: true);            // 一挑一结束
            YKApplication.Instance.GlobalEvent.AddEvent(BattleSoloView.EDuelEvent.Effect, _soloRoot._onShowLoseEffect, isCalledOnce: true);
        });

        m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.EndSolo, (args) =>
        {
            // Cancelling before InvokeRepeating keeps only one repeating CountDown alive when the
            // duel ends.
            SwitchBattlePanel();
            if (IsInvoking("CountDown"))
                CancelInvoke("CountDown");
            InvokeRepeating("CountDown", 0f, 1f);
        });

        m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.BattleEnd, BattleEnd);                                  // 战斗结束
        // The handler reads args[0] as the camp index whose defenders get new stat widgets.
        Main.Inst.GlobalEvent.AddEvent(eName.RefreshBattleRoleUI, BattleRoundEnd);                          // 武将受伤
        // args[0] is a bool that shows or hides the top-right control buttons.
        Main.Inst.GlobalEvent.AddEvent(eName.AppearBattleControlBtn, (args) => mRightUpBtnS.gameObject.SetActive((bool)args[0]));

        // The story handlers are added only in PVE scenes. OnDestroy removes them under the same
        // condition.
        if (LevelModel.Instance.CurrentLevelType == eSceneType.PVE)
        {
            YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryStart, OnHideUI);                // 剧情开始
            YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, OnAppearUI);                // 剧情结束
        }
        
        YKApplication.Instance.GlobalEvent.AddEvent(eName.HideBattleUI, OnHideUI);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.AppearBattleUI, OnAppearUI);

        // Copies the battle's auto flag and labels the button from it. The BattleModeChange
        // handler below keeps the flag and label in step with later changes.
        _isAuto = m_BattleManager.Battle.AutoFight;
        mAuto_Btn.transform.Find("Text").GetComponent<Text>().text = _isAuto ? Lang.get("BattleController_1") : Lang.get("BattleController_2");
        m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.BattleModeChange, (args) =>
        {

            var iAuto = (bool)args[0];
            _isAuto = iAuto;
            mAuto_Btn.transform.Find("Text").GetComponent<Text>().text = _isAuto ? Lang.get("BattleController_1") : Lang.get("BattleController_2");
        });

        // Battles against players always run at speed 1. Other battles restore the speed saved
        // when the last battle closed.
        if (m_BattleManager.Battle.BattleType == EBattleType.Player)//玩家对战强制设置1倍速
        {
            ChangeGameSpeedState(1f);
        }
        else
        {
            ChangeGameSpeedState(PlayerPrefsManager.Instance.GetLevelSpeedLastTime());
        }
    }

    /// <summary>
    /// 用返回战斗重新刷新页面
    /// </summary>
    public void OnRefresh()
    {
        // Reruns Initialization, which clears and rebuilds the role widgets and restarts the
        // countdown, then refreshes the info bar.
        Initialization();
        m_BattleInfoUIComponent.OnRefresh();
    }

    private void OnEscClicked(params object[] args)
    {
        // Esc can only pause: mIsPlay must be true, the pause button must be visible, and no
        // game-over window may be open. Resuming is left to the pause window's close callback.
        if (mIsPlay && mPlayOrPauseBtn.gameObject.activeInHierarchy && !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.GameOverView))
            OnGameStartOrPause();
    }

    #region 切换UI边框

    void SwitchChallegePanel()
    {
        // Tweens the frames to 500 and -500 over half a second and hides the battle root during
        // the duel.
        mMoveUpNode.DOAnchorPosY(500, .5f);
        mMoveDownNode.DOAnchorPosY(-500, .5f);
        m_Root.gameObject.SetActive(false);
    }

    void SwitchBattlePanel()
    {
        // Returns the frames to their resting positions of 274 and -216 and shows the root again.
        // It then writes the chosen battle speed back to Time.timeScale.
        mMoveUpNode.DOAnchorPosY(274, .5f);
        mMoveDownNode.DOAnchorPosY(-216, .5f);
        m_Root.gameObject.SetActive(true);
        Time.timeScale = mCurrentGameSpeed;
    }

    #endregion

    /// <summary>
    /// Clears the three containers and then loads one prefab per widget. Each load callback checks
    /// this == null, which is true for a destroyed Unity object, and destroys the loaded instance
    /// if the controller is already gone.
    /// </summary>
    void InitView()
    {
        Transform roleInfoGroup = m_Content.Find("MoveDownNode/RoleInfoGroup");
        GameUtils.ClearChildren(roleInfoGroup);
        GameUtils.ClearChildren(m_Root.Find("enemyTeam"));
        GameUtils.ClearChildren(m_Root.Find("myTeam"));
        // Only roles with modelType 0 get widgets. Roles from Defensers[0] go under enemyTeam with
        // side 1.
        for (int i = 0; i < m_BattleManager.Battle.Defensers[0].Count; i++)
        {
            RoleView role = m_BattleManager.GetRoleView(m_BattleManager.Battle.Defensers[0][i]);
            if (role.Config.modelType == 0)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/subs/BattleRolePropUpdateUI", (obj) =>
                {
                    if (obj == null)
                        return;
                    if (this == null)
                    {
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    GameObject itemObj = (obj as FResourceRefKeeper).gameObject;
                    itemObj.transform.SetParent(m_Root.Find("enemyTeam"), false);
                    BattleRolePropUpdateUI item = itemObj.GetComponent<BattleRolePropUpdateUI>();
                    item.Init(role, 1);
                });
            }
        }

        // Each role from GetRoleViews(0) with modelType 0 gets two widgets: an info box, and a
        // stat widget under myTeam with side 0.
        List<RoleView> roles = m_BattleManager.GetRoleViews(0);
        for (int i = 0; i < roles.Count; i++)
        {
            RoleView role = roles[i];
            if (role.Config.modelType == 0)
            {
                // The loop index is copied so that each callback keeps its own value. The third
                // role's box name, for example, ends in "2".
                int id = i;
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/subs/RoleInfoBox", (obj) =>
                {
                    if (obj == null)
                        return;
                    if (this == null)
                    {
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    GameObject itemObj = (obj as FResourceRefKeeper).gameObject;
                    itemObj.transform.SetParent(roleInfoGroup, false);
                    itemObj.transform.localScale = Vector3.one;
                    RoleInfoUIComponent roleInfo = itemObj.transform.GetChild(0).GetComponent<RoleInfoUIComponent>();
                    roleInfo.SetRoleView(role);
                    itemObj.name += id.ToString();
                });

                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/subs/BattleRolePropUpdateUI", (obj) =>
                {
                    if (obj == null)
                        return;
                    if (this == null)
                    {
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    GameObject itemObj = (obj as FResourceRefKeeper).gameObject;
                    itemObj.transform.SetParent(m_Root.Find("myTeam"), false);
                    BattleRolePropUpdateUI item = itemObj.GetComponent<BattleRolePropUpdateUI>();
                    item.Init(role, 0);
                });
            }
        }


        // The clock starts from the time field of the current level's LevelConfig and is shown
        // with GetTimeDesc at precision 2.
        m_CountDownTime = (long)ConfigManager.Instance.GetConfigFromDic<LevelConfig>(m_BattleManager.CurrentLevelSid).time;
        mCountDown.text = GameUtils.GetTimeDesc(m_CountDownTime, 2);
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
        InvokeRepeating("CountDown", 0f, 1f);

        // Rebuilds the strategy grid from the hidden prefab: one entry per stratagem info, named
        // by its index and given its id and index.
        GameUtils.ClearChildren(m_StrategyGrid);
        GameObject strategyPrefab = mMoveDownNode.Find("LeftDown/prefab").gameObject;
        for (int i = 0; i < m_BattleManager.Battle.ThirtySixStratagems.Infos.Length; i++)
        {
            GameObject infoGo = GameUtils.addChild(strategyPrefab, m_StrategyGrid, true);
            infoGo.name = i.ToString();
            infoGo.GetComponent<ThirtySixStrategiesView>().InitView(m_BattleManager.Battle.ThirtySixStratagems.Infos[i].Id, i);
        }
    }

    /// <summary>
    /// Called through InvokeRepeating, which uses scaled time. The clock therefore stops while the
    /// time scale is 0 and speeds up at 1.5. A tick does nothing while the manager is paused or not
    /// playing.
    /// </summary>
    private void CountDown()
    {
        if (!m_BattleManager.Pause && m_BattleManager.IsPlaying)
        {
            m_CountDownTime--;
            // Clamps the clock at zero and stops the repeating call. A clock that starts at 3
            // shows 2, 1 and 0, then stops.
            if (m_CountDownTime <= 0)
            {
                m_CountDownTime = 0;
                CancelInvoke("CountDown");
            }
            mCountDown.text = GameUtils.GetTimeDesc(m_CountDownTime, 2);
        }
    }

    /// <summary>
    /// Adds a fresh stat widget for each modelType 0 defender of the given camp, always under
    /// enemyTeam with side 1. Existing widgets are not cleared first.
    /// </summary>
    private void BattleRoundEnd(params object[] args)
    {
        int camp = (int)args[0];

        for (int i = 0; i < m_BattleManager.Battle.Defensers[camp].Count; i++)
        {
            var i1 = i;
            var role = m_BattleManager.GetRoleView(m_BattleManager.Battle.Defensers[camp][i1]);
            if (role.Config.modelType == 0)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/subs/BattleRolePropUpdateUI", (obj) =>
                {
                    if (obj == null)
                        return;
                    if (this == null)
                    {
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    var itemObj = (obj as FResourceRefKeeper).gameObject;
                    itemObj.transform.SetParent(m_Root.Find("enemyTeam"), false);
                    var item = itemObj.GetComponent<BattleRolePropUpdateUI>();
                    item.Init(role, 1);
                });
            }
        }
    }

    /// <summary>
    /// Used for story scenes and the HideBattleUI event. It stops the clock, closes any item info
    /// view, hides the content and floating layer B, and pauses the battle manager. OnAppearUI
    /// undoes each step.
    /// </summary>
    private void OnHideUI(params object[] args)
    {
        if (IsInvoking("CountDown"))
            CancelInvoke("CountDown");
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemInfoView);

        m_Content.gameObject.SetActive(false);
        YKApplication.Instance.GetManager<AorUIManager>().FloatingLayerB.gameObject.SetActive(false);
        m_BattleManager.Pause = true;
    }

    private void OnAppearUI(params object[] args)
    {
        if (IsInvoking("CountDown"))
            CancelInvoke("CountDown");
        InvokeRepeating("CountDown", 0f, 1f);

        m_Content.gameObject.SetActive(true);
        YKApplication.Instance.GetManager<AorUIManager>().FloatingLayerB.gameObject.SetActive(true);
        m_BattleManager.Pause = false;
    }

    private void BattleEnd(params object[] args)
    {
        // A battle against a player marks the game as being in battle-report mode. It then shows a
        // loading screen with its own background, clears that image and opens the map page.
        if (m_BattleManager.Battle.BattleType == EBattleType.Player)
        {
            SGGame.IsBattleReport = true;
            LoadingController.LoadingImage = "Textures/loadingbg";
            var stage = YKApplication.Instance.GetManager<StageManager>().CurrentStage;
            stage.ShowLoading(() =>
            {
                LoadingController.LoadingImage = "";
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
            });
        }
        else
        {
            // A live battle run without a debug command reports to the server. It first collects
            // the uids of attackers whose uid is not 0, for the game-over view.
            if (!SGGame.IsBattleReport && SGGame.BattleDebugCmd == null)
            {
                List<long> m_myRoleList = new List<long>();
                for (int i = 0; i < m_BattleManager.Battle.Attackers.Count; i++)
                {
                    if (m_BattleManager.Battle.Attackers[i].Data.Uid != 0)
                        m_myRoleList.Add(m_BattleManager.Battle.Attackers[i].Data.Uid);
                }

                ByteBuffer cmd = m_BattleManager.Battle.GetCMD();
                GameNetBase.getNet<FightNet>().FightResult(cmd, "1.1", msg =>
                {
                    var to_game = (CallBack)delegate
                    {
                        m_BattleManager.ShowVictory();
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.GameOverView, msg, m_myRoleList, m_BattleManager.Battle.BattleRecord, this);
                    };
                    // The result defaults to 1 when the reply is not an ErlArray. Otherwise it is
                    // parsed from the first element.
                    int result = 1;
                    ErlArray arr = msg as ErlArray;
                    if (arr != null)
                    {
                        result = GameUtils.Str2Int(arr.Value[0].getValueString());
                    }
                    else //网络问题
                    {
                        Log.Error("Web 报错");
                    }
                    // A result of 1 clears the level's stories.
                    if (result.Equals(1))
                    {
                        GameStoryManager.s_instanc.ClearLevelStory();
                    }
                    // A result of 0 in PVE, when a GameOver story exists, delays the victory
                    // display and the game-over view until the story's callback. All other cases
                    // show them at once.
                    if (LevelModel.Instance.CurrentLevelType == eSceneType.PVE && SGGame.BattleDebugCmd == null
                        && GameStoryManager.s_instanc.OnHaveGameStory(StoryTriggerCondition.GameOver) && result.Equals(0))
                    {
                        GameStoryManager.s_instanc.AddCallBack(to_game);
                    }
                    else
                    {
                        to_game();
                    }
                    YKApplication.Instance.GlobalEvent.DispatchEvent(StoryTriggerCondition.GameOver);
                    // The handler removes itself after the server reply so the result is not
                    // processed again.
                    m_BattleManager.Battle.Scene.RemoveEvent(EBattleEvent.BattleEnd, BattleEnd);
                });
            }
            else
            {
                // Battle reports and debug runs skip the server. The handler is removed only when
                // the game-over window's callback fires.
                m_BattleManager.ShowVictory();
                ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GameOverView, (val) => { m_BattleManager.Battle.Scene.RemoveEvent(EBattleEvent.BattleEnd, BattleEnd); }, null, null, null, this);
            }
        }
    }

    /// <summary>
    /// Pauses when the battle is playing and not over: the time scale goes to 0, sounds are paused
    /// and cleared, and the pause window opens. Any other call resumes and restores the chosen
    /// speed, including when the battle has ended.
    /// </summary>
    private void OnGameStartOrPause()
    {
        if (mIsPlay && !m_BattleManager.Battle.IsEnd)
        {
            mPlayOrPauseIcon.Index = 0;
            mIsPlay = false;
            Time.timeScale = 0f;
            YKApplication.Instance.GetManager<AudioManager>().PauseAllSound();
            YKApplication.Instance.GetManager<AudioManager>().ClearAllSound();
            if (_pauseViewRoot == null)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/PauseWindow", (obj) =>
                {
                    if (obj == null)
                        return;
                    if (this == null)
                    {
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    GameObject itemObj = (obj as FResourceRefKeeper).gameObject;
                    itemObj.transform.SetParent(transform, false);
                    _pauseViewRoot = itemObj.GetComponent<PauseViewController>();
                    // Closing the pause window calls back here to resume. Its reset action
                    // rebuilds the screen through OnRefresh.
                    _pauseViewRoot.CloseCallBack = OnGameStartOrPause;
                    _pauseViewRoot.ResetCallBack = OnRefresh;
                    _pauseViewRoot.gameObject.SetActive(true);

                    // The flag is true only for level battles that are not marked IsBack.
                    _pauseViewRoot.InitView((m_BattleManager.Battle.BattleType == EBattleType.Level && !m_BattleManager.IsBack));
                });
            }
            else
            {
                _pauseViewRoot.gameObject.SetActive(true);

                _pauseViewRoot.InitView((m_BattleManager.Battle.BattleType == EBattleType.Level && !m_BattleManager.IsBack));
            }
        }
        else
        {
            Time.timeScale = mCurrentGameSpeed;
            mPlayOrPauseIcon.Index = 1;
            mIsPlay = true;
            YKApplication.Instance.GetManager<AudioManager>().PlayAllSound();
        }
    }

    /// <summary>
    /// Toggles between 1 and 1.5. Any other current speed leaves the button with no effect. Live
    /// battles also need the Battle_SpeedUp function to be open.
    /// </summary>
    private void OnGameSpeed()
    {
        if (!mIsPlay)
            return;
        if (!SGGame.IsBattleReport && !FunctionModel.Instance.IsOpenBattle(FUNCTION_ID.Battle_SpeedUp))
            return;
        if (mCurrentGameSpeed == 1f)
        {
            ChangeGameSpeedState(1.5f);
        }
        else if (mCurrentGameSpeed == 1.5f)
        {
            ChangeGameSpeedState(1f);
        }
    }

    private void ChangeGameSpeedState(float _Speed)
    {
        mCurrentGameSpeed = _Speed;
        // The label shows "x2" for a speed of 1.5 and the number itself otherwise, so speed 1
        // shows "x1".
        mAccelerateBtnWriting.text = "x" + (_Speed == 1.5f ? "2" : _Speed.ToString());
        Time.timeScale = _Speed;
    }

    bool _isAuto;

    /// <summary>
    /// Ignored while paused or when manual control is not allowed. Otherwise it flips the flag and
    /// sends it to the battle as an external action.
    /// </summary>
    private void OnAutoFight()
    {
        if (!mIsPlay || !m_BattleManager.Battle.IsCanManual)
            return;
        _isAuto = !_isAuto;
        m_BattleManager.Battle.DoExternalAction(new AutoFightExternalAction(_isAuto));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The auto mode is always saved. The speed is saved only when the speed-up function is
        // open.
        PlayerPrefsManager.Instance.SetLevelModeLastTime(_isAuto);

        if (FunctionModel.Instance.IsOpen(FUNCTION_ID.Battle_SpeedUp))
        {
            PlayerPrefsManager.Instance.SetLevelSpeedLastTime(mCurrentGameSpeed);
        }

        if (LevelModel.Instance.CurrentLevelType == eSceneType.PVE)
        {
            YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryStart, OnHideUI);
            YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryEnd, OnAppearUI);
        }

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.HideBattleUI, OnHideUI);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.AppearBattleUI, OnAppearUI);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RefreshBattleRoleUI, BattleRoundEnd);
        // Removal by event name alone also drops the anonymous handler added for this event in
        // Initialization.
        Main.Inst.GlobalEvent.RemoveEvent(eName.AppearBattleControlBtn);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, OnEscClicked);
    }
}
