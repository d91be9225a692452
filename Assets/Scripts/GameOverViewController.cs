/*
 * Shows the end-of-battle window and routes the player onward from it. Initialization reads four
 * window start arguments: the result array, the player's role uids, the per-role battle records
 * and the battle controller. InitiView then picks a playback layout, used for battle reports and
 * reviews, or a live result layout. The win and lose paths chain asynchronous effect loads,
 * DOTween tweens and timers before they reveal rewards, role experience bars, share buttons or
 * suggestion buttons. The review, retry and close buttons restart a battle or jump back to the
 * previous scene. The static SGGame flags, LevelModel state and the static m_afterLevel carry
 * context between one instance of this window and the next.
 */
using BehaviorDesigner.Runtime.Tasks.Unity.UnityLayoutGroup;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityRigidbody;
using Common.ServerConfig;
using Data;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using ExitGames.Client.Photon;
using FrameWork;
using MapConfig;
using Message;
using Message.Gate.Protocol.GateC;
using RewardConfig;
using System.Collections.Generic;
using System.MyExtensions;
using UnityEngine;
using UnityEngine.UI;
using Common;
using Message.Chat.Protocol.ChatC;
using System;
using BattleSystem;
using static BattleSystem.ThreeKingdomsBattle;
using Utils;
using YoukiaUnity.App;
using YoukiaUnity.Audio;
using YoukiaUnity.Common;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Resource;
using YoukiaUnity.Stage;
using YoukiaCore;
using YoukiaUnity;

public class GameOverViewController : YoukiaUnity.GUI.GuiTreeController
{
    /// <summary>
    /// Anchored position given to BtnRoot in playback mode (battle report or review).
    /// </summary>
    readonly Vector2 PlayBackBtnRootAnchorPosition = new Vector2(150,80);
    /// <summary>
    /// Anchored position given to BtnRoot for a live win or loss.
    /// </summary>
    readonly Vector2 BattleBtnRootAnchorPosition = new Vector2(189, -87);
    /// <summary>
    /// Window component whose StartArgs supply the four inputs read in Initialization, at indices 0
    /// to 3.
    /// </summary>
    private AorWindowBase m_kAorWindow;
    /// <summary>
    /// -1 unknow，0 win，1 lose
    /// </summary>
    private int m_result = -1;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private AorButton m_closeBtn;
    /// <summary>
    /// 回顾战报按钮
    /// </summary>
    private AorButton m_BtnReview;
    /// <summary>
    /// 分享
    /// </summary>
    private AorButton m_BtnShare;
    /// <summary>
    /// 再来一次
    /// </summary>
    private AorButton m_BtnTryAgain;

    /// <summary>
    /// Share buttons. After a win, ShowWin shows at most the one matching the SDK platform
    /// description, plus the TieBa button if CheckIsShowTieBa calls back.
    /// </summary>
    private AorButton m_BtnShareWeiXin;

    private AorButton m_BtnShareTieBa;
    
    private AorButton m_BtnShareFacebook;

    /// <summary>
    /// Parent of the share buttons. It stays hidden unless the end of the win sequence finds an SDK
    /// platform with a non-empty description.
    /// </summary>
    private Transform m_ShareRoot;

    /// <summary>
    /// Background line under the win panel, hidden when the level difficulty is purgatory.
    /// </summary>
    private Transform linebgroot;
    /// <summary>
    /// Text under the title that replaces the star row in purgatory difficulty.
    /// </summary>
    private Text awarddes;

    private Transform awarddesroot;


    /// <summary>
    /// 战斗结果详细数据
    /// </summary>
    private ErlArray m_resultInfo;
    /// <summary>
    /// 我方角色的uid列表
    /// </summary>
    private List<long> m_myRoleList;
    /// <summary>
    /// Set once a retry fight response arrives, so that OnDestroy keeps LevelModel's current level
    /// data for the restarted battle.
    /// </summary>
    private bool m_TryAgain;
    /// <summary>
    /// 战斗数据md5
    /// </summary>
    private string m_md5;
    /// <summary>
    /// Deaths reported by a PVE win, which set the star count in ShowWin: 0 gives 3 stars, 1 gives
    /// 2, and more gives 1. Any other win leaves it at 0, so it shows 3 stars.
    /// </summary>
    private int m_deathCount;
    /// <summary>
    /// Regular reward array from the PVE win payload, merged after the first-pass rewards in
    /// ShowWinData.
    /// </summary>
    private ErlArray m_award = null;
    /// <summary>
    /// First-pass reward array from the PVE win payload; its items are flagged isFirst when
    /// displayed.
    /// </summary>
    private ErlArray m_firstPassAward = null;
    /// <summary>
    /// Fourth element of the PVE win payload.
    /// </summary>
    private int m_times;
    /// <summary>
    /// Experience added to every listed role after a PVE win; a value of 0 blanks each role's exp
    /// text.
    /// </summary>
    private int m_exp;
    /// <summary>
    /// 战胜后的战绩数据
    /// </summary>
    Dictionary<BattleRole, RoleBattleRecord> m_BattleRecordDic;

    /// <summary>
    /// Backdrop turned on only once the win or lose icon has finished moving, or straight away in
    /// playback.
    /// </summary>
    private Transform m_backGround;
    /// <summary>
    /// Win panel, hidden by InitiView and shown by the win path or the first tab button.
    /// </summary>
    private Transform m_winRoot;
    /// <summary>
    /// Lose panel, shown by ShowLose or by the first tab button when the result is 1.
    /// </summary>
    private Transform m_loseRoot;

    /// <summary>
    /// 回放标志
    /// </summary>
    private GameObject PlayBackWinRoot;
    /// <summary>
    /// Playback lose marker, the counterpart of PlayBackWinRoot.
    /// </summary>
    private GameObject PlayBackLoseRoot;
    /// <summary>
    /// Win或者Lose界面下可点击按钮的Root
    /// </summary>
    private RectTransform BtnRoot;
    /// <summary>
    /// Battle statistics tab, filled by ShowData whenever the second tab button is clicked.
    /// </summary>
    private Transform m_DataRoot;
    /// <summary>
    /// 场景类型
    /// </summary>
    private eSceneType m_SceneType;
    /// <summary>
    /// 战斗管理器
    /// </summary>
    private BattleController m_BattleController;
    /// <summary>
    /// 事件回调
    /// </summary>
    private EventCallBack m_EventCallBack;
    /// <summary>
    /// Battle manager fetched in Initialization. InitiView and the close, review and restart paths
    /// read its Battle and IsBack state.
    /// </summary>
    private BattleManager m_battlemanager;
    /// <summary>
    /// 是否战报
    /// </summary>
    private bool m_battleReport;
    /// <summary>
    /// 是否来自副本
    /// </summary>
    private static bool m_afterLevel = false;

    /// <summary>
    /// Set by BtnReview so that OnDestroy leaves SGGame.IsBattleReport true for the replay it
    /// starts.
    /// </summary>
    private bool m_showReview;

    /// <summary>
    /// Finds the playback markers, the button root and the purgatory title nodes under "Window#".
    /// Initialization and InitiView dereference these, so this must run before them.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        PlayBackWinRoot = transform.Find("Window#/PlayBackWinRoot").gameObject;
        PlayBackLoseRoot = transform.Find("Window#/PlayBackLoseRoot").gameObject;
        BtnRoot = transform.Find("Window#/BtnRoot").GetComponent<RectTransform>();
        linebgroot = transform.Find("Window#/WinRoot/panelDown/bg").gameObject.transform;
        awarddes = transform.Find("Window#/WinRoot/tittle/Awarddes/Text").GetComponent<Text>();
        awarddesroot = transform.Find("Window#/WinRoot/tittle/Awarddes").gameObject.transform;
    }  

    /// <summary>
    /// Reads the start arguments, wires the buttons and builds the view. The `as` casts yield null
    /// when an argument has another type; a null result array is allowed only on the playback path
    /// or the early-close path.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        m_kAorWindow = GetComponent<AorWindowBase>();
        // Index 0 is the server result array, index 1 the player's role uids, index 2 the battle
        // records keyed by role, and index 3 the battle controller that restarted battles refresh.
        m_resultInfo = m_kAorWindow.StartArgs[0] as ErlArray;
        m_myRoleList = m_kAorWindow.StartArgs[1] as List<long>;
        m_BattleRecordDic = m_kAorWindow.StartArgs[2] as Dictionary<BattleRole, RoleBattleRecord>;
        m_BattleController = m_kAorWindow.StartArgs[3] as BattleController;

        // The close button gets a plain AddListener, while the other buttons go through
        // GameUtils.JustAddOneButtonEvent.
        m_closeBtn = BtnRoot.transform.Find("closeBtn").GetComponent<AorButton>();
        m_closeBtn.onClick.AddListener(OnCloseBtn);

        m_ShareRoot = this.transform.Find("Window#/ShareRoot");
        m_BtnShareTieBa = m_ShareRoot.Find("root/Btn_ShareTieBa").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_BtnShareTieBa, () =>
        {
            ShareManager.Instance.ShareTieBa(null);
        });
        m_BtnShareWeiXin = m_ShareRoot.Find("root/Btn_ShareWeiXin").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_BtnShareWeiXin, () =>
        {
            ShareManager.Instance.ShareWeiXin(null);
        });
        m_BtnShareFacebook = m_ShareRoot.Find("root/Btn_Facebook").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_BtnShareFacebook, () => {
            ShareManager.Instance.ShareFacebook(null);
        });
        // Hidden here. The tail of the win sequence decides whether it appears.
        m_ShareRoot.gameObject.SetActive(false);
        m_BtnReview = BtnRoot.Find("BtnReview").GetComponent<AorButton>();
        m_BtnShare = transform.Find("Window#/WinRoot/BtnShare").GetComponent<AorButton>();
        m_BtnTryAgain = BtnRoot.Find("BtnTryAgain").GetComponent<AorButton>();
        // Retry is hidden by default; only ShowLose turns it on.
        m_BtnTryAgain.gameObject.SetActive(false);

        GameUtils.JustAddOneButtonEvent(m_BtnReview, BtnReview);
        GameUtils.JustAddOneButtonEvent(m_BtnShare, BtnShare);
        GameUtils.JustAddOneButtonEvent(m_BtnTryAgain, BtnTryAgain);
        m_battlemanager = YKApplication.Instance.GetManager<BattleManager>();
        // When there is no result array, the battle type is still the default and the battle is
        // not a playback, there is nothing to show, so the window closes at once. In that case
        // m_battleReport is never set and stays false for OnCloseWindow's routing.
        if (m_resultInfo == null && m_battlemanager.Battle.BattleType == default(EBattleType) && !m_battlemanager.IsBack)
        {
            OnCloseWindow();
            return;
        }
        InitiView(m_resultInfo);
        // Copy of the static report flag taken at open time. OnCloseWindow's deferred callback
        // reads this copy, so later changes to SGGame.IsBattleReport do not affect where the
        // player returns.
        m_battleReport = SGGame.IsBattleReport;
    }
    /// <summary>
    /// On a live PVE win (not a report or review), reports the level name to the SDK handler. If a
    /// story is registered for AfterGameOver, the window hides and closing waits for the story;
    /// otherwise it closes now.
    /// </summary>
    private void OnCloseBtn()
    {
        if (!SGGame.IsBattleReport && m_result == 0 
            && m_battlemanager.Battle.BattleType != EBattleType.eReview
            && LevelModel.Instance.CurrentLevelType == eSceneType.PVE)
        {
            SDKHandler.inst.SendCompleteGuanKa(LevelModel.Instance.CurrentLevelItemData.config.name);
        }

        if (!SGGame.IsBattleReport && m_result == 0
            && m_battlemanager.Battle.BattleType != EBattleType.eReview
            && LevelModel.Instance.CurrentLevelType == eSceneType.PVE
            && GameStoryManager.s_instanc.OnHaveGameStory(StoryTriggerCondition.AfterGameOver))
        {
            // The callback is registered before the event is dispatched, so that the story can
            // call OnCloseWindow when it ends and the window closes later.
            this.gameObject.SetActive(false);
            GameStoryManager.s_instanc.AddCallBack(OnCloseWindow);
            YKApplication.Instance.GlobalEvent.DispatchEvent(StoryTriggerCondition.AfterGameOver);
            return;
        }
        OnCloseWindow();
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    private void OnCloseWindow()
    {
        // Only PVE levels register story listeners here, so only they are cancelled.
        if(LevelModel.Instance.CurrentLevelType == eSceneType.PVE)
        {
            GameStoryManager.s_instanc.OnCancelListener();
        }
        this.gameObject.SetActive(false);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);

        // 设置Loading背景图，返回到上个场景
        LoadingController.LoadingImage = "Textures/loadingbg";
        FunctionGuide.Instance.JumpFunction(delegate{
            LoadingController.LoadingImage = "";
            // Branch order matters: drop mode wins over level data, and level data wins over the
            // report flag. A report opened while a level is still current therefore returns to
            // that level.
            if (LevelModel.Instance.IsFromDropMode)
            {
                LevelModel.Instance.IsFromDropMode = false;
            }
            else if (LevelModel.Instance.CurrentLevelItemData != null)
            {
                FunctionGuide.Instance.GuideFightFB(LevelModel.Instance.CurrentLevelItemData.config.id);
            }
            else if (m_battleReport)
            {
                // m_afterLevel is static. It survives from the instance that pressed Review to the
                // instance shown after the replay, so a replay of a PVE fight returns to the
                // dungeon.
                if (m_afterLevel)
                {
                    FunctionGuide.Instance.GuideFightFB();
                }
                else
                {
                    // The report view is reopened with the stored mail data, followed by whichever
                    // window it was opened from. Each source flag is cleared so that it takes
                    // effect once.
                    if (BattleReportView.FromBattleReportView)
                    {
                        BattleReportView.FromBattleReportView = false;
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportView, BattleReportView.CurrentMailData);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView);
                    }
                    else if (ChatModel.FromChatModel)
                    {
                        ChatModel.FromChatModel = false;
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportView, BattleReportView.CurrentMailData);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatView);
                    }
                }
            }
            else
            {
                FunctionGuide.Instance.GuideFightFB();
            }
            // Reset so that the next game-over window starts without the after-level context.
            m_afterLevel = false;
        }, YKApplication.Instance.GetManager<StageManager>().PreSceneType);
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    private void InitiView(ErlArray erlArray)
    {
        m_winRoot = transform.Find("Window#/WinRoot");
        m_loseRoot = transform.Find("Window#/LoseRoot");
        m_DataRoot = transform.Find("Window#/DataRoot");
        m_backGround = transform.Find("Window#/BackGround");
        m_winRoot.gameObject.SetActive(false);
        m_loseRoot.gameObject.SetActive(false);
        m_DataRoot.gameObject.SetActive(false);
        m_backGround.gameObject.SetActive(false);
        PlayBackLoseRoot.SetActive(false);
        PlayBackWinRoot.SetActive(false);
        // In playback the result array is not read, which is why a null array is acceptable here.
        // A result other than 0 or 1 shows only the buttons.
        if (SGGame.IsBattleReport || m_battlemanager.Battle.BattleType == EBattleType.eReview)
        {
            m_result = SGGame.ReportBattleRet;
            BtnRoot.anchoredPosition = PlayBackBtnRootAnchorPosition;
            if (m_result.Equals(1))
            {
                PlayBackLoseRoot.SetActive(true);
                GameAudioManager.Inst.PlaySoundWithConfigID(35);
                ShowPlayBackLose();
            }
            else if (m_result.Equals(0))
            {
                PlayBackWinRoot.gameObject.SetActive(true);
                GameAudioManager.Inst.PlaySoundWithConfigID(34);
                ShowPlayBackWin();
            }
            BtnRoot.gameObject.SetActive(true);
        }
        else
        {
            // Live layout of the result array: [0] result string, [1] md5 string, and, for a PVE
            // win only, [2] a nested array of death count, award array, first-pass award array, a
            // count and experience.
            int pos = 0;
            // Str2Int turns the result string into 0 for a win or 1 for a loss. Any other value
            // shows neither panel.
            m_result = GameUtils.Str2Int(erlArray.Value[pos++].getValueString());
            m_md5 = erlArray.Value[pos++].getValueString();
            m_SceneType = LevelModel.Instance.CurrentLevelType;
            if (m_result.Equals(1))
            {
                BtnRoot.anchoredPosition = BattleBtnRootAnchorPosition;
                GameAudioManager.Inst.PlaySoundWithConfigID(35);
                ShowLose();
            }
            else if (m_result.Equals(0))
            {
                m_winRoot.gameObject.SetActive(true);
                BtnRoot.anchoredPosition = BattleBtnRootAnchorPosition;
                if (m_SceneType == eSceneType.PVE)
                {
                    // The nested array is read only for a PVE win. Other scene types and losses
                    // leave the award fields null and m_exp at 0.
                    ErlArray erlArray1 = erlArray.Value[pos++] as ErlArray;
                    m_deathCount = GameUtils.Str2Int(erlArray1.Value[0].getValueString());
                    m_award = erlArray1.Value[1] as ErlArray;
                    m_firstPassAward = erlArray1.Value[2] as ErlArray;
                    m_times = GameUtils.Str2Int(erlArray1.Value[3].getValueString());
                    m_exp = GameUtils.Str2Int(erlArray1.Value[4].getValueString());
                }
                GameAudioManager.Inst.PlaySoundWithConfigID(34);
                ShowWin();
            }
            // Two tab buttons switch between the result panel and the statistics panel. Listeners
            // are cleared first so that running InitiView again does not stack handlers.
            AorButton _btn1 = transform.Find("Window#/Btn1").GetComponent<AorButton>();
            AorButton _btn2 = transform.Find("Window#/Btn2").GetComponent<AorButton>();
            _btn1.onClick.RemoveAllListeners();
            _btn1.onClick.AddListener(() =>
            {
                // Result 1 shows the lose panel; any other result shows the win panel.
                if (m_result.Equals(1))
                {
                    m_winRoot.gameObject.SetActive(false);
                    m_DataRoot.gameObject.SetActive(false);
                    m_loseRoot.gameObject.SetActive(true);
                }
                else
                {
                    m_winRoot.gameObject.SetActive(true);
                    m_DataRoot.gameObject.SetActive(false);
                    m_loseRoot.gameObject.SetActive(false);
                }
                _btn1.transform.Find("selected").gameObject.SetActive(true);
                _btn2.transform.Find("selected").gameObject.SetActive(false);
            });
            _btn2.onClick.RemoveAllListeners();
            _btn2.onClick.AddListener(() =>
            {
                // The statistics rows are rebuilt on every click, because ShowData clears the grid
                // before it fills it.
                ShowData();
                m_winRoot.gameObject.SetActive(false);
                m_DataRoot.gameObject.SetActive(true);
                m_loseRoot.gameObject.SetActive(false);
                _btn1.transform.Find("selected").gameObject.SetActive(false);
                _btn2.transform.Find("selected").gameObject.SetActive(true);
            });

            if (m_SceneType == eSceneType.PVE)
            {
                if (m_result.Equals(0))
                {
                    // A PVE win increments the level's fight count and charges strength minus
                    // costPve of the PVE resource. For example, strength 6 and costPve 1 charges
                    // 5. A retried fight already paid costPve in BtnTryAgain, so a retried win
                    // costs strength in total.
                    LevelModel.Instance.CurrentLevelItemData.AllFightTimes++;
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, LevelModel.Instance.CurrentLevelItemData.config.strength - LevelModel.Instance.CurrentLevelItemData.config.costPve);
                    YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                }
            }
            else if (m_SceneType == eSceneType.Sociaty)
            {
                // Counted on every guild-level result, win or loss.
                SociatyLevelModel.Instance.FightCount++;
            }
        }
    }
    /// <summary>
    /// 播放胜利动画
    /// </summary>
    private void ShowWin()
    {
        m_DataRoot.gameObject.SetActive(false);
        m_loseRoot.gameObject.SetActive(false);
        m_winRoot.gameObject.SetActive(true);
        int starCount;
        if (m_deathCount == 0)
        {
            starCount = 3;
        }
        else if (m_deathCount == 1)
        {
            starCount = 2;
        }
        else
        {
            starCount = 1;
        }
        if(m_SceneType == eSceneType.PVE)
        {
            // Only an improvement is stored. With 2 stars saved, a 3-star win stores 3; with 3
            // saved, a 1-star win keeps 3.
            if(starCount > LevelModel.Instance.CurrentLevelItemData.GotStarCount)
            {
                LevelModel.Instance.CurrentLevelItemData.GotStarCount = starCount;
            }
            LevelModel.Instance.GameOverPassed(LevelModel.Instance.CurrentLevelItemData);
        }
        var iconBack = m_winRoot.Find("iconBack");
        iconBack.Find("Flag").gameObject.SetActive(false);
        // Each load callback skips a null result. If this component has been destroyed (Unity's
        // null comparison), it destroys the loaded instance, which would otherwise have no parent.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/zhandoujiesuan_effect/zhandoushengli_effect", delegate (object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effectObj = (obj as FResourceRefKeeper).gameObject;
            effectObj.transform.SetParent(iconBack.Find("win_effect"), false);
            // The scale tween and the move share the 1.5-second delay, so the effect shrinks while
            // the icon travels.
            effectObj.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.5f).SetEase(Ease.InCirc).SetDelay(1.5f);
            iconBack.transform.DOMove(m_winRoot.Find("iconEnd").position, 0.5f).SetDelay(1.5f).OnComplete(() =>
            {
                var _starRoot = m_winRoot.Find("tittle/starRoot");
                m_backGround.gameObject.SetActive(true);
                iconBack.Find("Flag").gameObject.SetActive(true);

                // Star loads are staggered by 0.5 seconds each: with 3 stars the timers fire at 0,
                // 0.5 and 1.0 seconds.
                for (int i = 0; i < starCount; i++)
                {
                    // A per-iteration copy, so each timer closure sees its own index and not the
                    // final loop value.
                    var index = i;
                    YoukiaCore.TimerManager.AddTimer(0.5f * index, () =>
                    {
                        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/zhandoujiesuan_effect/wuxing_effect",
                        delegate (object obj2)
                        {
                            if (obj2 == null)
                            {
                                return;
                            }
                            if (this == null)
                            {
                                GameObject.Destroy((obj2 as FResourceRefKeeper).gameObject);
                                return;
                            }
                            GameObject effectObj2 = (obj2 as FResourceRefKeeper).gameObject;
                            // Purgatory difficulty hides the star row and the line background and
                            // shows the award description instead. Other difficulties play the
                            // star sound.
                            if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
                            {
                                _starRoot.gameObject.SetActive(false);
                                awarddesroot.gameObject.SetActive(true);
                                awarddes.text = Lang.get("LevelDetailHeroView_7");
                                linebgroot.gameObject.SetActive(false);
                            }
                            else
                            {
                                GameAudioManager.Inst.PlaySoundWithConfigID(11);
                            }
                            effectObj2.transform.SetParent(_starRoot.transform, false);
                            // Only the callback whose index is starCount - 1 schedules the final
                            // reveal, 0.5 seconds after its own effect has loaded.
                            if (index == starCount - 1)
                            {
                                YoukiaCore.TimerManager.AddTimer(0.5f, () =>
                                {
                                    var _starButtom = m_winRoot.Find("tittle/starButtom").gameObject;
                                    // Shown first and then hidden again in purgatory, so it ends
                                    // visible only for other difficulties.
                                    _starButtom.SetActive(true);
                                    if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
                                    {
                                        _starButtom.SetActive(false);
                                    }
                                    // Zero deaths uses a single string; otherwise the death count
                                    // is placed between two strings.
                                    _starButtom.transform.Find("Text").GetComponent<Text>().text = m_deathCount == 0 ?
                                    Lang.get("GameOverViewController_3") :
                                    Lang.get("GameOverViewController_4") + m_deathCount + Lang.get("GameOverViewController_5");
                                    m_winRoot.Find("panelUp").gameObject.SetActive(true);
                                    m_winRoot.Find("panelDown").gameObject.SetActive(true);
                                    m_winRoot.Find("tittle/Text").gameObject.SetActive(true);

                                    // The share row appears only on an SDK build with a platform
                                    // string that parses to a defined Def.PlatFormType and has a
                                    // non-empty description. Every other case hides it.
                                    if (Main.Inst.IsSDK && !string.IsNullOrEmpty(SDKHandler.inst.AppInfo.platform))
                                    {
                                        var item = System.Enum.Parse(typeof(Def.PlatFormType), SDKHandler.inst.AppInfo.platform);
                                        if (Enum.IsDefined(typeof(Def.PlatFormType), item))
                                        {
                                            Def.PlatFormType pflatform = (Def.PlatFormType)item;
                                            string name = EnumHandler.GetDescription((Def.PlatFormType)item);
                                            if (!string.IsNullOrEmpty(name))
                                            {
                                                m_ShareRoot.gameObject.SetActive(true);
                                                // All three share buttons are hidden first, then the
                                                // one whose description matches is shown, so at most
                                                // one comes from this step.
                                                m_BtnShareTieBa.gameObject.SetActive(false);
                                                m_BtnShareWeiXin.gameObject.SetActive(false);
                                                m_BtnShareFacebook.gameObject.SetActive(false);
                                                if (name == "WeiXin")
                                                {
                                                    m_BtnShareWeiXin.gameObject.SetActive(true);
                                                }
                                                else if (name == "TieBa")
                                                {
                                                    m_BtnShareTieBa.gameObject.SetActive(true);
                                                }
                                                else if (name == "Facebook")
                                                {
                                                    m_BtnShareFacebook.gameObject.SetActive(true);
                                                }
                                                // This callback can turn the TieBa button on in
                                                // addition to the platform's own button.
                                                PlayerModel.Inst.CheckIsShowTieBa(delegate ()
                                                {
                                                    m_BtnShareTieBa.gameObject.SetActive(true);
                                                });
                                                // Runs after the description match, so for the four
                                                // Taiwan_ and GangAo_ platforms the Facebook button
                                                // stays off even when it matched.
                                                if (pflatform == Def.PlatFormType.Taiwan_IOS || pflatform == Def.PlatFormType.Taiwan_Android ||
                                                    pflatform == Def.PlatFormType.GangAo_IOS || pflatform == Def.PlatFormType.GangAo_Android)
                                                {
                                                    m_BtnShareFacebook.gameObject.SetActive(false);
                                                }
                                            }
                                            else
                                            {
                                                m_ShareRoot.gameObject.SetActive(false);
                                            }
                                            // These two platforms hide the whole share row,
                                            // overriding the choices above.
                                            if (pflatform == Def.PlatFormType.AlneLin_HW_Android || pflatform == Def.PlatFormType.AlneLin_HW_IOS)
                                            {
                                                m_ShareRoot.gameObject.SetActive(false);
                                            }
                                        }
                                        else
                                        {
                                            Log.Error(new string[] { "平台ID有误，未被定义 error id：" + SDKHandler.inst.AppInfo.platform });
                                            m_ShareRoot.gameObject.SetActive(false);
                                        }
                                    }
                                    else
                                    {
                                        m_ShareRoot.gameObject.SetActive(false);
                                    }
                                    // The buttons appear only now, so the player cannot act before
                                    // the win sequence finishes.
                                    BtnRoot.gameObject.SetActive(true);
                                    ShowWinData();
                                }, true);
                            }
                        });
                    }, true);
                }
            });
        });
        // Runs at once, before any of the asynchronous callbacks above, so the share row stays
        // hidden until the final reveal decides.
        m_ShareRoot.gameObject.SetActive(false);
    }
    /// <summary>
    /// Fills the reward grid with first-pass rewards, flagged isFirst, followed by regular rewards.
    /// Purgatory difficulty refreshes hero data and raises the buttons; otherwise one row per owned
    /// role shows its level, stars and experience gain and animates its bar.
    /// </summary>
    private void ShowWinData()
    {
        var erlArray = m_award;
        var firstArray = m_firstPassAward;
        var times = m_times;

        var parent = m_winRoot.Find("panelUp/grid");
        // Cleared first so that repeated calls do not duplicate reward items.
        GameUtils.ClearChildren(parent);
        var firstList = PlayerModel.Inst.ParseAward(firstArray, 2);
        var awardList = PlayerModel.Inst.ParseAward(erlArray, 2);
        var mergedList = new List<AwardData>();
        for (int i = 0; i < firstList.Count; i++)
        {
            firstList[i].isFirst = true;
            mergedList.Add(firstList[i]);
        }
        for (int i = 0; i < awardList.Count; i++)
        {
            mergedList.Add(awardList[i]);
        }

        parent = m_winRoot.Find("panelUp/grid");
        GameObject itemPrefab1 = parent.parent.Find("ResourcePrefab").gameObject;
        for (int i = 0; i < mergedList.Count; i++)
        {
            GameObject item = GameUtils.addChild(itemPrefab1, parent);
            var itemPref = item.GetComponent<ItemPref>();
            // An item without ItemPref is left in the grid without data.
            if (null == itemPref)
            {
                continue;
            }
            itemPref.SetData(new AwardGroup(mergedList[i]).ThisItemData);
            itemPref.ShowFirstPass(mergedList[i].isFirst);
        }

        if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
        {
            // The purgatory use counter goes up. Two UI events are raised after GetWillHeroInfo
            // calls back.
            LevelModel.Instance.curusetime++;
            LevelModel.Instance.GetWillHeroInfo(()=> {
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LevelDetailHeroUpdate, LevelModel.Instance.indexPoint);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LevelDetailHeroUpdatetime);
            });
            // Moves the button root up 150 units, into the space where the role rows would be.
            BtnRoot.gameObject.transform.localPosition = new Vector3(BtnRoot.gameObject.transform.localPosition.x, BtnRoot.gameObject.transform.localPosition.y + 150);
        }
        else
        {
            parent = m_winRoot.Find("panelDown/grid");
            GameUtils.ClearChildren(parent);
            // Uids not found in the bag are skipped, so the grid can hold fewer rows than the
            // list.
            int count = m_myRoleList.Count;
            GameObject itemPrefab = parent.parent.Find("ItemPrefab").gameObject;
            for (int i = 0; i < count; i++)
            {
                string _uid = m_myRoleList[i].ToString();
                RoleData _roleData = BagManager.Inst.GetRoleDataByUid(_uid);
                if (_roleData != null)
                {
                    var _item = GameUtils.addChild(itemPrefab, parent);
                    int quality = _roleData.baseConfig.quality;
                    var _itemIcon = _item.transform.Find("PropItemBase").GetComponent<ItemPrefBase>();
                    _itemIcon.SetData(quality, _roleData.baseConfig.icon);
                    var _lv = _item.transform.Find("role_Lv/Text").GetComponent<Text>();
                    _lv.text = _roleData.Lv.ToString();
                    var _star = _item.transform.Find("star/starItem").gameObject;
                    int starCount = _roleData.Star;
                    float _spaceing = 0.5f;
                    // One copy of the star template is added per star the role has.
                    for (int j = 0; j < starCount; j++)
                    {
                        var _starItem = GameUtils.addChild(_star, _item.transform.Find("star").Find("Star"));
                    }
                    bool _isReached = _roleData.IsReachedMaxLevel;
                    var _addExp = _item.transform.Find("exp_add_info").GetComponent<Text>();
                    var _levelLimit = _addExp.transform.Find("levelLimit");
                    // A level-capped role shows the limit marker and no exp text.
                    if (_roleData.IsLevelLimit)
                    {
                        _addExp.text = "";
                        _levelLimit.gameObject.SetActive(true);
                    }
                    else
                    {
                        // A role below max level shows the gained experience; a role at max level
                        // shows the max-level text.
                        _addExp.text = !_isReached ? Lang.get("GameOverViewController_1") + m_exp : Lang.get("Common_ReachMaxLevel");
                    }
                    // Checked after the branches above, so zero experience blanks the text in
                    // every case.
                    if (m_exp == 0)
                    {
                        _addExp.text = string.Empty;
                    }
                    var _slider = _item.transform.Find("role_Exp").GetComponent<Slider>();
                    // Bars animate only below max level. A level-capped role animates with 0
                    // experience, which leaves its bar where it is.
                    if (!_isReached)
                    {
                        if (_roleData.IsLevelLimit)
                        {
                            // Called with 0 experience and no callback.
                            LvUpAnim(_slider, _roleData, 0, _lv, _levelLimit);
                        }
                        else
                        {
                            LvUpAnim(_slider, _roleData, m_exp, _lv, _levelLimit, delegate ()
                            {
                                if (_roleData.IsLevelLimit)
                                {
                                    _addExp.text = "";
                                    _levelLimit.gameObject.SetActive(true);
                                }
                            });
                        }
                    }
                    // Added after LvUpAnim, which reads Exp synchronously and puts it back. The
                    // animation therefore starts from the old value, while the completion callback
                    // sees the updated role.
                    _roleData.Exp += m_exp;
                }
            }
        }
    }
    /// <summary>
    /// Shows the backdrop at once and parents the victory effect to the playback win marker, with
    /// no tweens or delays.
    /// </summary>
    private void ShowPlayBackWin()
    {
        m_backGround.gameObject.SetActive(true);
        var effectLocation = PlayBackWinRoot.transform.Find("win_effect");
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/zhandoujiesuan_effect/zhandoushengli_effect", delegate (object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effectObj = (obj as FResourceRefKeeper).gameObject;
            effectObj.transform.SetParent(effectLocation, false);
        });

    }
    /// <summary>
    /// First probes the Exp setter: it adds exp and compares with the plain sum. If they differ,
    /// exp becomes the real gain and the callback is allowed to fire. Exp is then put back.
    /// Example: Exp 950 and exp 100 with the setter holding 1000 gives a gain of 50 and _showEffect
    /// true.
    /// </summary>
    private void LvUpAnim(Slider slider, RoleData roleData, int exp, Text lvText, Transform levelLimit, CallBack callBack = null)
    {
        bool _showEffect = false;
        long _originExp = roleData.Exp;
        long _exp = roleData.Exp + exp;
        roleData.Exp += exp;
        if (_exp != roleData.Exp)
        {
            _showEffect = true;
            exp = (int)(roleData.Exp - _originExp);
        }
        roleData.Exp = _originExp;
        // GetLvExp(n) is used as the cumulative total that ends level n, so this is the span of
        // the current level and _lvExp is the progress within it.
        long _lvExpTotal = GetLvExp(roleData.Lv) - GetLvExp(roleData.Lv - 1);
        long _lvExp = roleData.Exp - GetLvExp(roleData.Lv - 1);
        int _nowLevel = roleData.Lv;
        // Counts the level thresholds crossed. With GetLvExp(4)=300, (5)=500, (6)=800, (7)=1200,
        // Lv 5, Exp 400 and exp 450, the total is 850 and _nowLevel reaches 7, so levelDelta is 2.
        while (roleData.Exp + exp >= GetLvExp(_nowLevel))
        {
            _nowLevel++;
        }
        int levelDelta = _nowLevel - roleData.Lv;

        // The bar starts at the current progress: (400-300)/(500-300) = 0.5 in the example.
        slider.value = (float)_lvExp / (float)_lvExpTotal;
        if (levelDelta == 0)
        {
            // Same level: the bar tweens over 1 second to (_lvExp + exp) / span.
            DOTween.To(() => slider.value, (f) => slider.value = f, (float)(_lvExp + exp) / (float)_lvExpTotal, 1).OnComplete(() =>
            {
                if (_showEffect && callBack != null)
                {
                    callBack();
                }
            });
            return;
        }
        else
        {
            // Progress within the final level; in the example (850-800)/(1200-800) = 0.125.
            var nowLvExpTotal = GetLvExp(_nowLevel) - GetLvExp(_nowLevel - 1);
            var nowLvExp = roleData.Exp + exp - GetLvExp(_nowLevel - 1);
            // Level-up: fill to 1, play the level-up effect, tick the level text 0.1 seconds per
            // level gained, then fill again from 0 to the final fraction.
            DOTween.To(() => slider.value, (f) => slider.value = f, 1, 1).OnComplete(() =>
            {
                // Tweens can outlive the window, so each step stops if it has been destroyed.
                if (this == null || gameObject == null)
                {
                    return;
                }
                ShowLvUpEffect(slider.transform.parent.Find("effectRoot"));
                DOTween.To(() => roleData.Lv, (i) => lvText.text = i.ToString(), _nowLevel, 0.1f * levelDelta).OnComplete(() =>
                {
                    if (this == null || gameObject == null)
                    {
                        return;
                    }
                    DOTween.To(() => 0, (f) => slider.value = f, (float)nowLvExp / (float)nowLvExpTotal, 1).OnComplete(() =>
                    {
                        if (_showEffect && callBack != null)
                        {
                            callBack();
                        }
                    });
                });
            });
        }
    }

    /// <summary>
    /// Loads the level-up effect under the given parent and destroys it 2 seconds later. If the
    /// window or the parent is gone by then, the instance is destroyed at once.
    /// </summary>
    private void ShowLvUpEffect(Transform parent)
    {
        var path = "Effect/Ui_effect/jiesuanwujiangshengji_effect/jiesuanwujiangshengji_effect";
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, res =>
        {
            var refKeeper = res as FResourceRefKeeper;
            if (res == null)
            {
                return;
            }
            if (this == null || parent == null)
            {
                GameObject.Destroy((res as FResourceRefKeeper).gameObject);
                return;
            }
            refKeeper.gameObject.transform.SetParent(parent, false);
            GameObject.Destroy(refKeeper.gameObject, 2);
        });
    }
    /// <summary>
    /// Exp field of the RoleExpConfig entry keyed by level.
    /// </summary>
    private long GetLvExp(long lv)
    {
        var _roleExpConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(lv);
        return _roleExpConfig.Exp;
    }
    /// <summary>
    /// 播放失败动画
    /// </summary>
    private void ShowLose()
    {
        m_BtnTryAgain.gameObject.SetActive(true);
        m_loseRoot.gameObject.SetActive(true);
        var iconBack = m_loseRoot.Find("iconBack");
        iconBack.Find("Flag").gameObject.SetActive(false);
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/zhandoujiesuan_effect/zhandoushibai_effect", delegate (object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effectObj = (obj as FResourceRefKeeper).gameObject;
            effectObj.transform.SetParent(iconBack.Find("lose_effect"), false);
            iconBack.transform.DOMove(m_loseRoot.Find("iconEnd").position, 0.5f).SetDelay(1.5f).OnComplete(() =>
            {
                m_backGround.gameObject.SetActive(true);
                iconBack.Find("Flag").gameObject.SetActive(true);
                BtnRoot.gameObject.SetActive(true);
                m_loseRoot.Find("bg").gameObject.SetActive(true);
                m_loseRoot.Find("grid").gameObject.SetActive(true);
                m_loseRoot.Find("tittle").gameObject.SetActive(true);
                ShowLoseData();
            });
        });

    }
    /// <summary>
    /// Wires four suggestion buttons. The two hero buttons and the equipment button lead to
    /// GuideHeroView; the strategy button opens its building guide. Equipment and strategy are
    /// greyed and do nothing unless their function is open.
    /// </summary>
    private void ShowLoseData()
    {
        var heroLV = m_loseRoot.Find("grid/HeroLV").GetComponent<AorButton>();
        heroLV.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);
            GuideHeroView();
        });

        var heroStar = m_loseRoot.Find("grid/HeroStar").GetComponent<AorButton>();
        heroStar.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);
            GuideHeroView();
        });

        var equipLV = m_loseRoot.Find("grid/EquipmentLV").GetComponent<AorButton>();
        // Passes false for the grey state check, while the click handler uses IsOpen's default
        // second argument.
        equipLV.SetGray(!FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength, false));
        equipLV.onClick.AddListener(() =>
        {
            if (FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength))
            {
                this.gameObject.SetActive(false);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);
                GuideHeroView();
            }
        });

        var strategyLV = m_loseRoot.Find("grid/StrategyLV").GetComponent<AorButton>();
        strategyLV.SetGray(!FunctionModel.Instance.IsOpen(FUNCTION_ID.StrategyAcademy, false));
        strategyLV.onClick.AddListener(() =>
        {
            if (FunctionModel.Instance.IsOpen(FUNCTION_ID.StrategyAcademy))
            {
                this.gameObject.SetActive(false);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);
                FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.StrategyAcademy);
            }
        });
    }
    /// <summary>
    /// Reads PreSceneType before this window is closed, jumps back to that scene, and opens the
    /// hero view through the main menu layout event.
    /// </summary>
    private void GuideHeroView()
    {
        this.gameObject.SetActive(false);
        var preSceneType = YKApplication.Instance.GetManager<StageManager>().PreSceneType;
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);
        FunctionGuide.Instance.JumpFunction(() =>
        {
            // Input stays disabled from the layout dispatch until the position effect's callback
            // opens the hero view and turns it back on.
            EffectPositionModel.Inst.SetEventSystemState(false);
            CallBack<Vector2> _callBack = (_returnPosition) =>
            {
                EffectPositionModel.Inst.ShowEffect(_returnPosition, () =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroView);
                    EffectPositionModel.Inst.SetEventSystemState(true);
                });
            };
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MainMenueLayout, false, _callBack);
        }, preSceneType, false);
    }

    private void ShowPlayBackLose()
    {
        m_backGround.gameObject.SetActive(true);
        var effectLocation = PlayBackLoseRoot.transform.Find("lose_effect");
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/zhandoujiesuan_effect/zhandoushibai_effect", delegate (object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effectObj = (obj as FResourceRefKeeper).gameObject;
            effectObj.transform.SetParent(effectLocation, false);
        });
    }
    /// <summary>
    /// 设置战绩
    /// </summary>
    private void ShowData()
    {
        var grid = m_DataRoot.transform.Find("panelDown/grid");
        var prefab = m_DataRoot.transform.Find("panelDown/prefab").gameObject;
        GameUtils.ClearChildren(grid);
        // A null record dictionary leaves the grid empty, since it has already been cleared.
        if (m_BattleRecordDic == null)
        {
            return;
        }
        int count = m_BattleRecordDic.Values.Count;
        var keys = new BattleRole[count];
        var values = new RoleBattleRecord[count];
        m_BattleRecordDic.Keys.CopyTo(keys, 0);
        m_BattleRecordDic.Values.CopyTo(values, 0);
        for (int i = 0; i < count; i++)
        {
            var role = keys[i];
            if (role.Camp != 1)
            {
                var record = values[i];
                var go = GameUtils.addChild(prefab, grid);
                var name = go.transform.Find("name").GetComponent<Text>();
                var lv = go.transform.Find("lv").GetComponent<Text>();
                var attackHurt = go.transform.Find("attackHurt").GetComponent<Text>();
                var skillHurt = go.transform.Find("skillHurt").GetComponent<Text>();
                var deadCount = go.transform.Find("deadCount").GetComponent<Text>();
                var allLoss = go.transform.Find("allLoss").GetComponent<Text>();
                var hurtedSoldierCount = go.transform.Find("hurtedSoldierCount").GetComponent<Text>();
                name.text = role.Name;
                lv.text = "Lv." + role.Data.LV;
                attackHurt.text = record.AttackDamage.ToString();
                skillHurt.text = record.SkillDamage.ToString();
                deadCount.text = record.LossTroopNum.ToString();
                allLoss.text = record.FightInjured.ToString();
                hurtedSoldierCount.text = record.InjuredTroopNum.ToString();
            }
        }
    }

    /// <summary>
    /// Replays the battle as a report. The flags set here let OnDestroy and the next game-over
    /// window treat the replay as playback. m_afterLevel is set only when level data exists, and
    /// keeps its previous value otherwise.
    /// </summary>
    private void BtnReview()
    {
        if (LevelModel.Instance.CurrentLevelItemData != null)
        {
            m_afterLevel = LevelModel.Instance.CurrentLevelItemData.config.type == eSceneType.PVE;
        }
        m_showReview = true;
        SGGame.IsBattleReport = true;
        // The next window reads this in its playback branch to choose the win or lose marker.
        SGGame.ReportBattleRet = m_result;
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);
        YKApplication.Instance.GetManager<AudioManager>().ClearAllSound();
        // Restarts from the stored SGGame.s_BattleData with false as the second argument and
        // refreshes the controller once restarted.
        m_battlemanager.ReStart(SGGame.s_BattleData, false, () =>
        {
            m_BattleController.OnRefresh();
        });
    }

    private void BtnShare()
    {
        PopViewManager.Instance.ShowFloatView(Lang.get("GameOverViewController_2"), 0.5f);
    }

    private void BtnTryAgain()
    {
        // Needs PVE points at least equal to the level's strength before sending the fight
        // request; otherwise it shows the resource-shortage prompt.
        if (PlayerModel.Inst.PvePoint < LevelModel.Instance.CurrentLevelItemData.config.strength)
        {
            CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_15"), false);
            return;
        }
        GameNetBase.getNet<FightNet>().PveFight(LevelModel.Instance.CurrentLevelFormationIndex, (int)LevelModel.Instance.CurrentLevelItemData.config.id, delegate (ErlArray array)
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameOverView);
            YKApplication.Instance.GetManager<AudioManager>().ClearAllSound();
            // The new battle data replaces the stored one, so a later Review replays this retried
            // fight.
            SGGame.BattleDataErlArray = array;
            BattleData data = new BattleData();//战报
            data.Init(SGGame.BattleDataErlArray);
            SGGame.s_BattleData = data;
            YKApplication.Instance.GetManager<BattleManager>().ReStart(SGGame.s_BattleData, true, () =>
            {
                m_BattleController.OnRefresh();
            });
            // Charges costPve when the battle starts; the win path in InitiView charges the rest.
            PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, LevelModel.Instance.CurrentLevelItemData.config.costPve);
            //更改通关记录
            LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.CurrentLevelItemData);
            m_TryAgain = true;
        });
    }
    /// <summary>
    /// Clears the report flag unless a review was started, leaves battle audio mode, and drops the
    /// current level data unless a retry is in progress.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (!m_showReview)
        {
            SGGame.IsBattleReport = false;
        }
        GameAudioManager.Inst.IsInBattle = false;
        if (!m_TryAgain)
        {
            LevelModel.Instance.CurrentLevelItemData = null;
        }
    }
}
