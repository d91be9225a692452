/*
 * Shows the result of one lottery draw, either from the wine shop (when
 * MountShopModel.Instance.ChooseType is 0) or from the mount shop. The draw arrives through the
 * window's start arguments. Initialization builds one hidden card per drawn entry and starts an
 * intro effect, and a timer then calls ShowRaffleResult. From there the cards are revealed one at
 * a time: ShowNextHero either hands a high-quality role or mount to the summon window, resuming
 * when HeroSummonView_Close arrives, or calls ShowFlyAniation, whose tween completion advances
 * m_nShowIndex and loops back. ShowFinish then fills in the cost and tip panel for a single or a
 * ten-card draw. The raffle-again and cancel buttons close the window and report true or false
 * through the stored callback.
 */
using System.Collections.Generic;
using System;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.UtilityComponents.Animation;
using YoukiaUnity.GUI.AorUI.UtilityComponents.Button;
using YoukiaUnity.GUI.AorUI.UtilityComponents.Image;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Net;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using FrameWork;
using YoukiaCore;
using FrameWork;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
/// <summary>
/// GuiTreeController subclass driven by shared index state. m_nShowIndex is read by ShowNextHero,
/// ShowFlyAniation and OnReceiveFeatureShowFinish, and only the fly tween's completion moves it
/// forward. m_nDataList, m_kCardList and m_nFlyPos are all indexed by that same value.
/// </summary>
public class WineShopAwardWindow : GuiTreeController
{       
    /// <summary>
    /// Reads the three start arguments: [0] is the drawn entries, [1] is the lottery or mount type,
    /// and [2] is the completion callback. It then caches every child widget, builds the cards and
    /// fly targets, and finally starts the intro through ShowEffect. ShowEffect must come last
    /// because the guide lottery path reaches ShowRaffleResult synchronously, and that path needs
    /// every field set here.
    /// </summary>
    protected override void Initialization()
    {        
        base.Initialization();

        m_kAorWindow = GetComponent<AorWindowBase>();

        // The `as` cast yields null when argument 0 is not a List<object>, and the Count reads
        // below would then throw.
        m_nDataList = m_kAorWindow.StartArgs[0] as List<object>;
        // Only one of m_nType and m_mountType is assigned, and the other keeps its default enum
        // value. Every later check of m_nType therefore sees that default while the window runs in
        // mount mode.
        if(MountShopModel.Instance.ChooseType == 0)
        {
            // Argument 1 is unboxed directly rather than converted, so it must hold a boxed value
            // of the enum type that matches ChooseType.
            m_nType = (LotteryType)m_kAorWindow.StartArgs[1];
        }
        else
        {
            m_mountType = (MountShopType)m_kAorWindow.StartArgs[1];
        }
        // A null callback is allowed; Hide and OnBtnCloseView both check for it before invoking
        // it.
        m_Callback = m_kAorWindow.StartArgs[2] as CallBack<bool>;

        // Effect and Info are the two top-level panels. ShowEffect shows Effect and hides Info,
        // and ShowRaffleResult and ShowResult swap them back.
        m_objEffectWgt = GameUtils.GetChild(gameObject, "Effect");
        m_objWgt = GameUtils.GetChild(gameObject, "Info");

        // Both card templates sit under CardRoot, and addChild clones them into that same parent,
        // so the cards inherit the root's layout space for the fly targets.
        m_objCardTemp = GameUtils.GetChild(m_objWgt, "CardRoot/Card");
        m_objTreasureCardTemp = GameUtils.GetChild(m_objWgt, "CardRoot/TreasureCard");
        m_objCardRoot = GameUtils.GetChild(m_objWgt, "CardRoot");

        m_objOnce = GameUtils.GetChild(m_objWgt, "Once");
        m_rectOnceTitle = GameUtils.GetChild(m_objOnce, "Title").GetComponent<RectTransform>();        
        m_txtOnceCost = GameUtils.GetChild<Text>(m_objOnce, "Btn_Sure/Cost");
        m_txtOnceTip = GameUtils.GetChild<Text>(m_objOnce, "Txt_NextTime");
        m_btnOnceRaffle = GameUtils.GetChild<AorButton>(m_objOnce, "Btn_Sure");
        // Only the raffle-again buttons have distinct handlers; every cancel, hide and guide
        // button below routes to OnBtnCloseView, which reports false.
        m_btnOnceRaffle.onClick.AddListener(OnBtnLotteryOnceClick);
        
        m_btnOnceCancel = GameUtils.GetChild<AorButton>(m_objOnce, "Btn_Cancel");
        m_btnOnceCancel.onClick.AddListener(OnBtnCloseView);

        m_objTenTimes = GameUtils.GetChild(m_objWgt, "TenTimes");
        m_rectTenTimesTitle = GameUtils.GetChild(m_objTenTimes, "Title").GetComponent<RectTransform>();       
        m_txtTenTimesCost = GameUtils.GetChild<Text>(m_objTenTimes, "Btn_Sure/Cost");
        m_txtTenTimesTip = GameUtils.GetChild<Text>(m_objTenTimes, "Txt_NextTime");
        m_btnTenTimesRaffle = GameUtils.GetChild<AorButton>(m_objTenTimes, "Btn_Sure");
        m_btnTenTimesRaffle.onClick.AddListener(OnBtnLotteryTenTimesClick);

        m_btnTenTimesCancel = GameUtils.GetChild<AorButton>(m_objTenTimes, "Btn_Cancel");
        m_btnTenTimesCancel.onClick.AddListener(OnBtnCloseView);

        // Only the two treasure lottery types relabel both raffle buttons with localized "again"
        // texts; every other type keeps the prefab's labels.
        if(m_nType == LotteryType.Treasure_CoinLottery || m_nType == LotteryType.Treasure_GoldLottery)
        {
            m_btnOnceRaffle.transform.Find("Text").GetComponent<Text>().text = Lang.get("WineShop_treasure_lottery_onceagain");
            m_btnTenTimesRaffle.transform.Find("Text").GetComponent<Text>().text = Lang.get("WineShop_treasure_lottery_Tenagain");
        }
        m_objGuide = GameUtils.GetChild(m_objWgt, "guide");
        m_btnGuideCancel = GameUtils.GetChild<AorButton>(m_objGuide, "Btn_Cancel");
        m_btnGuideCancel.onClick.AddListener(OnBtnCloseView);
        m_txtGuideTip = GameUtils.GetChild<Text>(m_objGuide, "Txt_NextTime");

        m_txtRemainTimes = GameUtils.GetChild<Text>(m_objWgt, "Txt_RemainTimes");
        m_txtRemainTimes1 = GameUtils.GetChild<Text>(m_objWgt, "Txt_RemainTimes1");

        m_btnHide = GameUtils.GetChild<AorButton>(m_objWgt, "Btn_Hide");
        m_btnHide.onClick.AddListener(OnBtnCloseView);
        // Btn_Hide starts hidden and ShowFinish hides it again, so nothing in this class ever
        // makes it visible.
        m_btnHide.gameObject.SetActive(false);

        m_btnJump = GameUtils.GetChild<AorButton>(gameObject, "Btn_Jump");
        m_btnJump.onClick.AddListener(ShowResult);
        // m_bIfShowJump is true, so the skip button is visible from the start. It stays visible
        // until ShowFinish hides it, or until the guide path in ShowEffect hides it straight away.
        m_btnJump.gameObject.SetActive(m_bIfShowJump);

        // Builds one card per drawn entry, in list order. In wine shop mode a RoleConfig uses the
        // Card template and any other entry uses the TreasureCard template; in mount mode the
        // split is on MountConfig instead.
        if(MountShopModel.Instance.ChooseType == 0)
        {
            for (int i = 0; i < m_nDataList.Count; i++)
            {
                GameObject temp = m_nDataList[i] is RoleConfig ? m_objCardTemp : m_objTreasureCardTemp;
                GameObject obj = GameUtils.addChild(temp, m_objCardRoot.transform);        
                SpecCardItem card = new SpecCardItem(obj);
                m_kCardList.Add(card);
                // m_kCardList starts empty, so after Add the index i names the card just created,
                // and cards stay aligned with m_nDataList by position.
                m_kCardList[i].UpdateData(m_nDataList[i]);
                // UpdateData ends by hiding the card, and this call keeps its info button off
                // until ShowFinish enables it for all cards.
                m_kCardList[i].EnableShowInfo(false);
            }
        }
        else
        {
            for (int i = 0; i < m_nDataList.Count; i++)
            {
                GameObject temp = m_nDataList[i] is MountConfig ? m_objCardTemp : m_objTreasureCardTemp;
                GameObject obj = GameUtils.addChild(temp, m_objCardRoot.transform);        
                SpecCardItem card = new SpecCardItem(obj);
                m_kCardList.Add(card);
                m_kCardList[i].UpdateData(m_nDataList[i]);
                m_kCardList[i].EnableShowInfo(false);
            }
        }

        // The two events are registered on two different hubs, and OnDestroy removes each one from
        // the same hub it was added to here.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroSummonView_Close, OnReceiveFeatureShowFinish);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);

        // All three bottom panels start hidden; ShowFinish later activates exactly one of them.
        m_objOnce.SetActive(false);
        m_objTenTimes.SetActive(false);
        m_objGuide.SetActive(false);

        // Builds the fly targets. A single card flies to the centre (0,0) in 0.1 s. Otherwise ten
        // slots are always built, whatever the entry count, as two rows of five, so up to ten
        // cards have a target.
        if (m_nDataList.Count == 1)
        {
            m_nFlyDuration.Add(0.1f);
            m_nFlyPos.Add(new Vector2(0, 0));
        }
        else
        {
            for (int i = 0; i < 10; i++)
            {
                m_nFlyDuration.Add(m_nFlyDurtaion);
                // x steps by 220 from -440 and y drops by 220 after every five cards. For example,
                // i = 7 gives x = -440 + 2*220 = 0 and y = 110 - 1*220 = -110, which is the middle
                // of the bottom row.
                Vector2 pos = new Vector2(-440 + i % 5 * 220, 110 - i / 5 * 220);
                m_nFlyPos.Add(pos);
            }
        }                

        // temp2 ends up as the last RoleConfig (or MountConfig in mount mode) with quality 4 or
        // higher. Only whether it is null matters: it gates the share buttons below.
        DataGrid temp2 = null;
        if(MountShopModel.Instance.ChooseType == 0)
        {
            for (int i = 0; i < m_nDataList.Count; i++)
            {
                if (m_nDataList[i] is RoleConfig)
                {
                    RoleConfig role = m_nDataList[i] as RoleConfig;
                    if (role.quality >= 4)
                    {
                        temp2 = role;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < m_nDataList.Count; i++)
            {
                if (m_nDataList[i] is MountConfig)
                {
                    MountConfig mountConfig = m_nDataList[i] as MountConfig;
                    if (mountConfig.quality >= 4)
                    {
                        temp2 = mountConfig;
                    }
                }
            }
        }
        
        m_ShareRoot = GameUtils.GetChild(m_objWgt, "ShareRoot").transform;
        m_ShareTieBaBtn = m_ShareRoot.Find("root/Btn_ShareTieBa").GetComponent<AorButton>();       
        m_ShareWeiXinBtn = m_ShareRoot.Find("root/Btn_ShareWeiXin").GetComponent<AorButton>();
        m_BtnShareFacebook = m_ShareRoot.Find("root/Btn_Facebook").GetComponent<AorButton>();
        // The share buttons are considered only in an SDK build with a non-empty platform string,
        // and only when the draw contains a quality 4+ role or mount.
        if (Main.Inst.IsSDK && !string.IsNullOrEmpty(SDKHandler.inst.AppInfo.platform) && temp2 != null)
        {
            // Enum.Parse accepts a numeric string even when no member has that value, so IsDefined
            // is checked next. A non-numeric string that names no member throws here instead.
            object ordinal = Enum.Parse(typeof(Def.PlatFormType), SDKHandler.inst.AppInfo.platform);
            if (Enum.IsDefined(typeof(Def.PlatFormType), ordinal))
            {
                Def.PlatFormType type = (Def.PlatFormType)ordinal;

                // The enum's description text, not its member name, decides which single share
                // button is enabled below.
                string platformName = EnumHandler.GetDescription((Def.PlatFormType)ordinal);

                if (!string.IsNullOrEmpty(platformName))
                {
                    // All three buttons are switched off first, so at most one of them matches the
                    // description. After that, the TieBa callback and the regional rule below can
                    // still change the set.
                    m_ShareRoot.gameObject.SetActive(true);
                    m_ShareTieBaBtn.gameObject.SetActive(false);
                    m_ShareWeiXinBtn.gameObject.SetActive(false);
                    m_BtnShareFacebook.gameObject.SetActive(false);
                    if (platformName == "WeiXin")
                        m_ShareWeiXinBtn.gameObject.SetActive(true);
                    else if (platformName == "TieBa")
                        m_ShareTieBaBtn.gameObject.SetActive(true);
                    else if (platformName == "Facebook")
                        m_BtnShareFacebook.gameObject.SetActive(true);

                    // This callback may re-enable the TieBa button whatever the platform
                    // description was.
                    PlayerModel.Inst.CheckIsShowTieBa(() => { m_ShareTieBaBtn.gameObject.SetActive(true); });
                    // For the four Taiwan and GangAo platform types, the Facebook button is forced
                    // off even when the description selected it.
                    if (type == Def.PlatFormType.Taiwan_IOS || type == Def.PlatFormType.Taiwan_Android || type == Def.PlatFormType.GangAo_IOS || type == Def.PlatFormType.GangAo_Android)
                        m_BtnShareFacebook.gameObject.SetActive(false);

                    // Each share button calls its ShareManager method with a null argument.
                    m_ShareTieBaBtn.onClick.AddListener(() =>
                    {
                        ShareManager.Instance.ShareTieBa(null);
                    });
                    m_ShareWeiXinBtn.onClick.AddListener(() =>
                    {
                        ShareManager.Instance.ShareWeiXin(null);
                    });
                    m_BtnShareFacebook.onClick.AddListener(() =>
                    {
                        ShareManager.Instance.ShareFacebook(null);
                    });
                }else
                {
                    m_ShareRoot.gameObject.SetActive(false);
                }
            }
            else
            {
                Log.Error("平台ID有误，未被定义 error id：" + SDKHandler.inst.AppInfo.platform);
                m_ShareRoot.gameObject.SetActive(false);
            }
        }
        else
        {
            m_ShareRoot.gameObject.SetActive(false);
        }
        // ShowEffect runs before the next line, so the share root is inactive once Initialization
        // returns, whatever the branches above decided. This also holds when the guide path has
        // already reached ShowFinish synchronously.
        ShowEffect();
        m_ShareRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the Info panel and starts an intro for the draw type. It loads an effect prefab
    /// asynchronously and arms a timer for ShowRaffleResult: 1.1 s for hero, time-limit, mysterious
    /// and mount draws, and 3 s for treasure draws. Guide draws skip the effect and go straight to
    /// the result. A type that matches none of the branches arms no timer, and then only the jump
    /// button (ShowResult) leaves the effect panel.
    /// </summary>
    private void ShowEffect()
    {
        m_objEffectWgt.SetActive(true);
        m_objWgt.SetActive(false);
        if(MountShopModel.Instance.ChooseType == 0)
        {
            if (m_nType == LotteryType.Hero_CoinLottery)
            {
                // The load finishes later. A null result is ignored, and because `this == null` is
                // Unity's destroyed-object check, a window closed in the meantime destroys the
                // loaded instance instead of parenting it.
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/jiusi_effect/jiuwan_effect", (object obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            Destroy((obj as FResourceRefKeeper).gameObject);
                            return;
                        }
                        FResourceRefKeeper keeper = obj as FResourceRefKeeper;

                        keeper.transform.SetParent(m_objEffectWgt.transform);
                        keeper.transform.localScale = Vector3.one;
                        keeper.transform.localPosition = new Vector3(0, 0, -300);
                        // The scale is set twice; the later assignment wins, so this effect shows
                        // at double size, while the treasure effects below stay at scale one.
                        keeper.transform.localScale = Vector3.one*2;
                        // The sound timer starts when the load completes, so it plays 0.25 s after
                        // the effect appears, not 0.25 s after this method was called.
                        TimerManager.AddTimer(0.25f, ()=>{
                            GameAudioManager.Inst.PlaySoundWithConfigID(97);
                        });
                    });

                // This timer starts at the call, independently of the load, so ShowRaffleResult
                // can fire before a slow load has delivered the effect.
                TimerManager.AddTimer(1.1f, ShowRaffleResult);
            }
            else if (m_nType == LotteryType.Hero_GoldLottery || m_nType == LotteryType.TimeLimitLottery || m_nType == LotteryType.Hero_GoldLottery_High || m_nType == LotteryType.Mysterious)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/jiusi_effect/jiubei_effect", (object obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            Destroy((obj as FResourceRefKeeper).gameObject);
                            return;
                        }
                        FResourceRefKeeper keeper = obj as FResourceRefKeeper;

                        keeper.transform.SetParent(m_objEffectWgt.transform);
                        keeper.transform.localScale = Vector3.one;
                        keeper.transform.localPosition = new Vector3(0, 0, -300);
                        keeper.transform.localScale = Vector3.one*2;

                        // The sound delay for the gold-style effect is not fixed; it comes from
                        // GlobalConfig entry 52, parsed from its string value to a float.
                        TimerManager.AddTimer(GameUtils.Str2Float( ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(52).value), ()=>{
                            GameAudioManager.Inst.PlaySoundWithConfigID(98);
                        });
                    });
               
                TimerManager.AddTimer(1.1f, ShowRaffleResult);
            }
            else if(m_nType == LotteryType.Treasure_CoinLottery)
            {
                // Treasure coin draws move the remaining-times text to y = -206. ShowFinish fills
                // that text for this type but does not reposition it.
                m_txtRemainTimes.gameObject.transform.localPosition = new Vector3(0,-206,0);

                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/jiusi_effect/jiusibagua02_effect", (object obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            Destroy((obj as FResourceRefKeeper).gameObject);
                            return;
                        }
                        FResourceRefKeeper keeper = obj as FResourceRefKeeper;

                        keeper.transform.SetParent(m_objEffectWgt.transform);
                        keeper.transform.localScale = Vector3.one;
                        keeper.transform.localPosition = new Vector3(0, 0, -300);
                        keeper.transform.localScale = Vector3.one;
                        TimerManager.AddTimer(0.25f, ()=>{
                            GameAudioManager.Inst.PlaySoundWithConfigID(98);
                        });
                    });
                
                // Treasure intros get 3 s before the result, compared with 1.1 s for the hero and
                // mount intros.
                TimerManager.AddTimer(3f, ShowRaffleResult);
            }
            else if(m_nType == LotteryType.Treasure_GoldLottery)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/jiusi_effect/jiusibagua_effect", (object obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            Destroy((obj as FResourceRefKeeper).gameObject);
                            return;
                        }
                        FResourceRefKeeper keeper = obj as FResourceRefKeeper;

                        keeper.transform.SetParent(m_objEffectWgt.transform);
                        keeper.transform.localScale = Vector3.one;
                        keeper.transform.localPosition = new Vector3(0, 0, -300);
                        keeper.transform.localScale = Vector3.one;
                        TimerManager.AddTimer(0.25f, ()=>{
                            GameAudioManager.Inst.PlaySoundWithConfigID(97);
                        });
                    });

                TimerManager.AddTimer(3f, ShowRaffleResult);
            }
            else if(m_nType == LotteryType.GuideLottery)
            {
                // Guide draws have no intro and no skip button, and they reveal synchronously
                // inside Initialization.
                m_btnJump.gameObject.SetActive(false);
                ShowRaffleResult();
            }
        }
        else
        {
            // Mount mode is selected by ChooseType, and its guide, coin and gold/time-limit
            // branches mirror the wine shop ones with the same effects, delays and sounds.
            if(m_mountType == MountShopType.GuideLottery)
            {
                m_btnJump.gameObject.SetActive(false);
                ShowRaffleResult();
            }
            else if(m_mountType == MountShopType.Mount_CoinLottery)
            {
              YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/jiusi_effect/jiuwan_effect", (object obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            Destroy((obj as FResourceRefKeeper).gameObject);
                            return;
                        }
                        FResourceRefKeeper keeper = obj as FResourceRefKeeper;

                        keeper.transform.SetParent(m_objEffectWgt.transform);
                        keeper.transform.localScale = Vector3.one;
                        keeper.transform.localPosition = new Vector3(0, 0, -300);
                        keeper.transform.localScale = Vector3.one*2;
                        TimerManager.AddTimer(0.25f, ()=>{
                            GameAudioManager.Inst.PlaySoundWithConfigID(97);
                        });
                    });

                TimerManager.AddTimer(1.1f, ShowRaffleResult);
            
            }
            else if(m_mountType == MountShopType.Mount_GoldLottery || m_mountType == MountShopType.TimeLimitLottery)
            {
                 YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/jiusi_effect/jiubei_effect", (object obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        if (this == null)
                        {
                            Destroy((obj as FResourceRefKeeper).gameObject);
                            return;
                        }
                        FResourceRefKeeper keeper = obj as FResourceRefKeeper;

                        keeper.transform.SetParent(m_objEffectWgt.transform);
                        keeper.transform.localScale = Vector3.one;
                        keeper.transform.localPosition = new Vector3(0, 0, -300);
                        keeper.transform.localScale = Vector3.one*2;

                        TimerManager.AddTimer(GameUtils.Str2Float( ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(52).value), ()=>{
                            GameAudioManager.Inst.PlaySoundWithConfigID(98);
                        });
                    });
               
                TimerManager.AddTimer(1.1f, ShowRaffleResult);
            }
        }       
    }
   
    /// <summary>
    /// Removing its own timer first means a pending call cannot run a second time after the jump
    /// button or a direct call has already got here. The method then swaps the panels and picks the
    /// layout: exactly one entry uses the single-draw panel, and any other count uses the ten-draw
    /// panel.
    /// </summary>
    private void ShowRaffleResult()
    {
        TimerManager.RemoveTimer(ShowRaffleResult);
        m_objEffectWgt.SetActive(false);
        m_objWgt.SetActive(true);

        if (m_nDataList.Count == 1)
        {
            InitOnceRaffle();
        }
        else
        {
            InitTenTimesRaffle();
        }
    }

    /// <summary>
    /// Snaps the single-draw cost, buttons and share root to alpha 0 (from 0 to 0, zero duration,
    /// zero delay), so they stay invisible while cards are revealed. ShowFinish fades them to 1,
    /// and then the reveal loop starts.
    /// </summary>
    private void InitOnceRaffle()
    {
        GameUtils.DoTweenAlpha(m_txtOnceCost.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);
        GameUtils.DoTweenAlpha(m_btnOnceRaffle.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);
        GameUtils.DoTweenAlpha(m_btnOnceCancel.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);
        GameUtils.DoTweenAlpha(m_ShareRoot.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);

        ShowNextHero();
    }

    /// <summary>
    /// Same as InitOnceRaffle, but for the ten-draw panel's widgets, before the reveal loop starts.
    /// </summary>
    private void InitTenTimesRaffle()
    {         
        GameUtils.DoTweenAlpha(m_txtTenTimesCost.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);
        GameUtils.DoTweenAlpha(m_btnTenTimesRaffle.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);
        GameUtils.DoTweenAlpha(m_btnTenTimesCancel.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);
        GameUtils.DoTweenAlpha(m_ShareRoot.gameObject, 0, 0, 0, 0, Ease.OutCubic, null);

        ShowNextHero();
    }

    /// <summary>
    /// One step of the reveal loop. When m_nShowIndex has passed the last entry, the draw is
    /// finished. A role (or, in mount mode, a mount) whose quality needs a feature show hides the
    /// Info panel and opens the summon window, and the loop resumes in OnReceiveFeatureShowFinish.
    /// Every other entry flies straight to its slot.
    /// </summary>
    private void ShowNextHero()
    {
        if(MountShopModel.Instance.ChooseType == 0)
        {
            if (m_nShowIndex < m_nDataList.Count)
            {
                if (m_nDataList[m_nShowIndex] is RoleConfig)
                {
                    RoleConfig data = m_nDataList[m_nShowIndex] as RoleConfig;
                    bool IfNeedShowFeature = WineShopModel.Instance.IfNeedShowFeature(data.quality);
                    if (IfNeedShowFeature)
                    {
                        m_objWgt.SetActive(false);

                        // Guide, ten-card and other draws pass different flag sets to
                        // ShowHeroSummonWindow; the ten-card form differs from the default only in
                        // its fifth argument.
                        if (m_nType == LotteryType.GuideLottery)
                        {
                            CommonModel.Inst.ShowHeroSummonWindow(data, false, true, true,true, "hero");
                        }
                        else if(m_nDataList.Count == 10)
                        {
                            CommonModel.Inst.ShowHeroSummonWindow(data, true, false, true, false, "hero");
                        }
                        else
                        {
                            CommonModel.Inst.ShowHeroSummonWindow(data, true, false, true, true, "hero");
                        }
                    }
                    else
                    {
                        ShowFlyAniation();
                    }
                }
                else
                {
                    ShowFlyAniation();
                }
            }
            else
            {
                ShowFinish();
            }
        }
        else
        {
            if (m_nShowIndex < m_nDataList.Count)
            {
                // Mount mode asks MountShopModel rather than WineShopModel whether the quality
                // needs a feature show.
                if (m_nDataList[m_nShowIndex] is MountConfig)
                {
                    MountConfig data = m_nDataList[m_nShowIndex] as MountConfig;
                    bool IfNeedShowFeature = MountShopModel.Instance.IfNeedShowFeature(data.quality);
                    if (IfNeedShowFeature)
                    {
                        m_objWgt.SetActive(false);

                        if (m_mountType == MountShopType.GuideLottery)
                        {
                            CommonModel.Inst.ShowHeroSummonWindow(data, false, true, true,true, "hero");
                        }
                        else if(m_nDataList.Count == 10)
                        {
                            CommonModel.Inst.ShowHeroSummonWindow(data, true, false, true, false, "hero");
                        }
                        else
                        {
                            CommonModel.Inst.ShowHeroSummonWindow(data, true, false, true, true, "hero");
                        }
                    }
                    else
                    {
                        ShowFlyAniation();
                    }
                }
                else
                {
                    ShowFlyAniation();
                }
            }
            else
            {
                ShowFinish();
            }
        }

    }

    /// <summary>
    /// Closing the drop-source view also closes this window, with false reported to the callback.
    /// </summary>
    private void OnReceieveCloseView(params object[] args)
    {
        OnBtnCloseView();
    }

    /// <summary>
    /// Handles the summon window closing. If args[0] is true the user asked to skip, so everything
    /// jumps to the final layout. Otherwise the Info panel comes back and the current card flies
    /// in. m_nShowIndex still names the entry that opened the summon window, because only the fly
    /// tween's completion advances it. args[0] must be a bool, or the cast throws.
    /// </summary>
    private void OnReceiveFeatureShowFinish(params object[] args)
    {
        if (args.Length > 0)
        {
            bool isJump = (bool)args[0];
            if (isJump)
            {
                ShowResult();
                return;
            }
        }
        
        m_objWgt.SetActive(true);

        // GetQuality recognises only RoleConfig, EquipConfig and ItemConfig, and returns 0 for any
        // other entry type.
        int quality = GetQuality(m_nDataList[m_nShowIndex]);

        if (WineShopModel.Instance.IfNeedShowFeature(quality))
        {
            // Only the guide lottery plays sound 10001 when the revealed card appears.
            if (m_nType == LotteryType.GuideLottery) 
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(10001);
            }


            m_kCardList[m_nShowIndex].Show();
            ShowFlyAniation();          
        }
        else
        {
            ShowFlyAniation();
        }
    }

    /// <summary>
    /// Shows the current card with its loop effect hidden, then tweens it to its slot. For example,
    /// index 3 of a ten-card draw moves to (220, 110) over 0.5 s. The tween is stored so that
    /// ShowResult can kill it. On completion the card's effect is started, the index advances, and
    /// the next step runs, which chains the whole reveal through these callbacks.
    /// </summary>
    private void ShowFlyAniation()
    {
        m_kCardList[m_nShowIndex].Show();
        m_kCardList[m_nShowIndex].HideEffect();

        m_kTweener.Add(m_kCardList[m_nShowIndex].m_rectItem.DOLocalMove(m_nFlyPos[m_nShowIndex], m_nFlyDuration[m_nShowIndex]).OnComplete(() =>
        {           
            // This runs when the tween completes, and the index has not yet advanced, so it still
            // names the card that just landed.
            m_kCardList[m_nShowIndex].ShowEffect();
            m_nShowIndex += 1;
            ShowNextHero();
        }));
    }

    /// <summary>
    /// Skip handler: it cancels the pending timers and kills every stored fly tween. DOTween's Kill
    /// does not run OnComplete by default, so the index is not advanced. It then shows every card
    /// directly at its slot and finishes. Each card's position comes from m_nFlyPos by card index,
    /// which covers at most ten cards.
    /// </summary>
    private void ShowResult()
    {
        TimerManager.RemoveTimer(ShowFlyAniation);
        TimerManager.RemoveTimer(ShowRaffleResult);

        m_objEffectWgt.SetActive(false);
        m_objWgt.SetActive(true);


        for (int i = 0; i < m_kTweener.Count; i++)
        {
            m_kTweener[i].Kill();
        }

        for (int i = 0; i < m_kCardList.Count; i++)
        {
            m_kCardList[i].Show();
            m_kCardList[i].m_rectItem.localPosition = m_nFlyPos[i];
        }

        ShowFinish();
    }

    /// <summary>
    /// Final state after all cards are shown or skipped. It hides the skip and hide buttons, fills
    /// in the cost and tip text for the draw type, shows the single-draw or ten-draw panel, fades
    /// its buttons in, and enables each card's info button. Guide draws instead show only the guide
    /// panel and return early, so their cards keep the info button off.
    /// </summary>
    private void ShowFinish()
    {
        FetterModel.Instance.ShowEffect();

        m_btnHide.gameObject.SetActive(false);
        m_btnJump.gameObject.SetActive(false);

        if (MountShopModel.Instance.ChooseType == 0 ? m_nType == LotteryType.GuideLottery : m_mountType == MountShopType.GuideLottery)
        {
            m_objOnce.SetActive(false);
            m_objTenTimes.SetActive(false);

            m_objGuide.SetActive(true);
            m_txtGuideTip.text = "";
            return;
        }

        // stoneIcon prefixes the coin-lottery costs below and goldIcon prefixes the gold-lottery
        // costs, as inline picture strings built from the items with those ids.
        string stoneIcon = BriefTextPicHandler.GetPicString(ItemData.GetNewItemData(90005));
        string goldIcon = BriefTextPicHandler.GetPicString(ItemData.GetNewItemData(90101));
		
        if (WineShopModel.Instance.FreePrizeData != null && WineShopModel.Instance.FreePrizeData.GetItemData != null)
        {
            m_txtRemainTimes1.text = WineShopModel.Instance.GetFreePrizeDataDesc();

            // The free-prize line sits at y = -148 when there is one card and at y = -236
            // otherwise, keeping its current x and z.
            m_txtRemainTimes1.gameObject.transform.localPosition = m_kCardList.Count == 1 ? new Vector3(m_txtRemainTimes1.gameObject.transform.localPosition.x, -148, m_txtRemainTimes1.gameObject.transform.localPosition.z) : new Vector3(m_txtRemainTimes1.gameObject.transform.localPosition.x, -236, m_txtRemainTimes1.gameObject.transform.localPosition.z);
        }
        
        if (m_nDataList.Count == 1)
        {            
            if (m_nType == LotteryType.Hero_CoinLottery)
            {
                // GetLotteryCostNum receives the current draw size, 1 in this branch, so the cost
                // shown is the cost of repeating the same draw.
                m_txtOnceCost.text = String.Format("{0}{1}", stoneIcon, WineShopModel.Instance.GetLotteryCostNum(m_nType, m_nDataList.Count));
                BriefTextPicHandler.ShowLabel(m_txtOnceCost, 1.0f, null, null);


                // The remaining-times line appears only when the type has a positive maximum
                // count, and it is placed at y = -212 for hero coin draws.
                if (WineShopModel.Instance.GetMaxTime(m_nType) > 0)
                {

                    m_txtRemainTimes.gameObject.SetActive(true);
                    m_txtRemainTimes.text = Lang.get("WineShop_RemainTime", WineShopModel.Instance.GetRemainTime(m_nType), WineShopModel.Instance.GetMaxTime(m_nType));
                    m_txtRemainTimes.gameObject.transform.localPosition = new Vector3(0, -212, 0);
                }
            }
            else if (m_nType == LotteryType.Hero_GoldLottery)
            {
                m_txtOnceCost.text = String.Format("{0}{1}", goldIcon, WineShopModel.Instance.GetLotteryCostNum(m_nType, m_nDataList.Count));
                BriefTextPicHandler.ShowLabel(m_txtOnceCost, 1.0f, null, null);

                int remainTimes = WineShopModel.Instance.GetGoldLotteryGetAwardRemainTimes();

                // A count above 1 is shown with the number inserted; 1 or less uses a fixed text
                // that takes no number.
                if (remainTimes > 1)
                {
                    m_txtOnceTip.text = Lang.get("WineShop_right_TextDown1", remainTimes);
                }
                else
                {
                    m_txtOnceTip.text = Lang.get("WineShop_right_TextDown2");
                }

            }
            else if (m_nType == LotteryType.Hero_GoldLottery_High)
            {
                m_txtOnceCost.text = String.Format("{0}{1}", goldIcon, WineShopModel.Instance.GetLotteryCostNum(m_nType, m_nDataList.Count));
                BriefTextPicHandler.ShowLabel(m_txtOnceCost, 1.0f, null, null);

                int remainTimes = WineShopModel.Instance.GetGoldLotteryGetAwardRemainTimes_HighQuality();

                if (remainTimes > 1)
                {
                    m_txtOnceTip.text = Lang.get("WineShop_right_TextDown1", remainTimes);
                }
                else
                {
                    m_txtOnceTip.text = Lang.get("WineShop_right_TextDown2");
                }              
            }
            else if (m_nType == LotteryType.Treasure_CoinLottery)
            {
                m_txtOnceCost.text = String.Format("{0}{1}", stoneIcon, WineShopModel.Instance.GetLotteryCostNum(m_nType, m_nDataList.Count));
                BriefTextPicHandler.ShowLabel(m_txtOnceCost, 1.0f, null, null);

                if (WineShopModel.Instance.GetMaxTime(m_nType) > 0)
                {
                    m_txtRemainTimes.gameObject.SetActive(true);
                    m_txtRemainTimes.text = Lang.get("WineShop_RemainTime_Treasure",WineShopModel.Instance.GetRemainTime(m_nType), WineShopModel.Instance.GetMaxTime(m_nType));
                }
            }
            else if (m_nType == LotteryType.Treasure_GoldLottery)
            {
                m_txtOnceCost.text = String.Format("{0}{1}", goldIcon, WineShopModel.Instance.GetLotteryCostNum(m_nType, m_nDataList.Count));
                BriefTextPicHandler.ShowLabel(m_txtOnceCost, 1.0f, null, null);

                m_txtOnceTip.text = "";
            }
            else if (m_nType == LotteryType.Mysterious)
            {
                // Mysterious draws take both the cost resource type and the amount from
                // MysteriousShopModel instead of WineShopModel.
                string costIcon = BriefTextPicHandler.GetPicString(ItemData.GetNewItemData((int)MysteriousShopModel.Instance.GetShopOnceCostResType()));
                m_txtOnceCost.text = string.Format("{0}{1}", costIcon, MysteriousShopModel.Instance.GetShopOnceCost());
                BriefTextPicHandler.ShowLabel(m_txtOnceCost, 1.0f, null, null);
                m_txtOnceTip.text = "";
            }
            else if (m_nType == LotteryType.TimeLimitLottery)
            {
                // The time-limit cost can combine several resources. GetTimeLimitItemIndex(1)
                // picks the single-draw tier, and each cost entry becomes "<icon>x<num>",
                // concatenated with no separator. For example, costs of 5 and 1 give
                // "<icon>x5<icon>x1".
                var lotteryData = WineShopModel.Instance.GetData(LotteryType.TimeLimitLottery);
                int timeLimitIndex = lotteryData.GetTimeLimitItemIndex(1);
                List<AwardData> lsData = lotteryData.GetTimeLimitCost(timeLimitIndex);

                string costStr = "";
                for (int i = 0; i < lsData.Count; i++)
                {
                    var data = lsData[i].GetItemData;
                    costStr += string.Format("{0}x{1}", BriefTextPicHandler.GetPicString(data), lsData[i].num);
                }
                m_txtOnceCost.text = costStr;
                BriefTextPicHandler.ShowLabel(m_txtOnceCost, 1.0f, null, null);
            }

            // The title is scaled from zero to 2 with a bounce. Both buttons stay non-interactable
            // until their own fade (0.4 s after a 0.2 s delay) completes, so a tap during the
            // fade-in cannot trigger a raffle or close.
            m_objOnce.SetActive(true);
            m_rectOnceTitle.localScale = Vector3.zero;

            GameUtils.DoTweenAlpha(m_txtOnceCost.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, null);

            m_btnOnceRaffle.interactable = false;
            m_btnOnceCancel.interactable = false;

            GameUtils.DoTweenAlpha(m_btnOnceRaffle.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, () =>
            {
                m_btnOnceRaffle.interactable = true;
            });
            GameUtils.DoTweenAlpha(m_btnOnceCancel.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, () =>
            {
                m_btnOnceCancel.interactable = true;
            });

            GameUtils.DoTweenAlpha(m_ShareRoot.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, null);
            GameAudioManager.Inst.PlaySoundWithConfigID(96);
            m_rectOnceTitle.DOScale(2f, m_nTitleScaleDuration).SetEase(Ease.OutBounce).OnComplete(() =>
            {
            });
        }
        else
        {                       
            // Coin hero and coin treasure draws share the stone icon, and their cost covers the
            // full draw size.
            if (m_nType == LotteryType.Hero_CoinLottery || m_nType == LotteryType.Treasure_CoinLottery)
            {
                m_txtTenTimesCost.text = String.Format("{0}{1}", stoneIcon, WineShopModel.Instance.GetLotteryCostNum(m_nType, m_nDataList.Count));
                BriefTextPicHandler.ShowLabel(m_txtTenTimesCost, 1.0f, null, null);
            }
            else if (m_nType == LotteryType.TimeLimitLottery)
            {
                var lotteryData = WineShopModel.Instance.GetData(LotteryType.TimeLimitLottery);
                // Same tier lookup as the single-draw case, but with 10 to pick the ten-draw tier.
                int timeLimitIndex = lotteryData.GetTimeLimitItemIndex(10);
                List<AwardData> lsData = lotteryData.GetTimeLimitCost(timeLimitIndex);
                string costStr = "";
                for (int i = 0; i < lsData.Count; i++)
                {
                    var data = lsData[i].GetItemData;
                    costStr += string.Format("{0}x{1}", BriefTextPicHandler.GetPicString(data), lsData[i].num);
                }
                m_txtTenTimesCost.text = costStr;
                BriefTextPicHandler.ShowLabel(m_txtTenTimesCost, 1.0f, null, null);

            }
            else if (m_nType == LotteryType.Mysterious)
            {
                string costIcon = BriefTextPicHandler.GetPicString(ItemData.GetNewItemData((int)MysteriousShopModel.Instance.GetShopTenTimesCostResType()));
                m_txtTenTimesCost.text = string.Format("{0}{1}", costIcon, MysteriousShopModel.Instance.GetShopTenTimesCost());
                BriefTextPicHandler.ShowLabel(m_txtTenTimesCost, 1.0f, null, null);
                m_txtOnceTip.text = "";
                // Mysterious ten-card draws cannot be repeated from here: the raffle button is
                // hidden and the cancel button is moved to x = 0 to centre it.
                m_btnTenTimesRaffle.gameObject.SetActive(false);
                m_btnTenTimesCancel.transform.localPosition = new Vector3(0, m_btnTenTimesCancel.transform.localPosition.y);
            }
            else
            {
                // Every remaining type falls back to a gold-icon cost. Only the two hero gold
                // types also set a remaining-times tip.
                m_txtTenTimesCost.text = String.Format("{0}{1}", goldIcon, WineShopModel.Instance.GetLotteryCostNum(m_nType, m_nDataList.Count));
                BriefTextPicHandler.ShowLabel(m_txtTenTimesCost, 1.0f, null, null);
                if (m_nType == LotteryType.Hero_GoldLottery)
                {
                    int remainTimes = WineShopModel.Instance.GetGoldLotteryGetAwardRemainTimes();

                    if (remainTimes > 1)
                    {
                        m_txtOnceTip.text = Lang.get("WineShop_right_TextDown1", remainTimes);
                    }
                    else
                    {
                        m_txtOnceTip.text = Lang.get("WineShop_right_TextDown2");
                    }
                }
                else if (m_nType == LotteryType.Hero_GoldLottery_High)
                {
                    int remainTimes = WineShopModel.Instance.GetGoldLotteryGetAwardRemainTimes_HighQuality();

                    if (remainTimes > 1)
                    {
                        m_txtOnceTip.text = Lang.get("WineShop_right_TextDown1", remainTimes);
                    }
                    else
                    {
                        m_txtOnceTip.text = Lang.get("WineShop_right_TextDown2");
                    }
                }
            }
                                                       
            m_objTenTimes.SetActive(true);

            GameUtils.DoTweenAlpha(m_txtTenTimesCost.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, null);

            m_btnTenTimesRaffle.interactable = false;
            m_btnTenTimesCancel.interactable = false;

            GameUtils.DoTweenAlpha(m_btnTenTimesRaffle.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, () =>
            {
                m_btnTenTimesRaffle.interactable = true;
            });
            GameUtils.DoTweenAlpha(m_btnTenTimesCancel.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, () =>
            {
                m_btnTenTimesCancel.interactable = true;
            });

            GameUtils.DoTweenAlpha(m_ShareRoot.gameObject, 0, 1, m_nBtnFadeDuration, m_nBtnFadeDelay, Ease.OutCubic, null);
            m_rectTenTimesTitle.localScale = Vector3.zero;
            GameAudioManager.Inst.PlaySoundWithConfigID(96);
            m_rectTenTimesTitle.DOScale(2f, m_nTitleScaleDuration).SetEase(Ease.OutBounce).OnComplete(() =>
            {

            });        
        }

        // Turning the info buttons on also calls each card's ShowEffect. That call does nothing
        // for cards below the feature quality, and for cards whose effect has already loaded.
        for (int i = 0; i < m_kCardList.Count; i++)
        {
            m_kCardList[i].EnableShowInfo(true);
        }
    }

    /// <summary>
    /// Repeat single draw. High-quality hero draws need the "active_sworn_brothers" activity to be
    /// open with State 1; otherwise a float tip appears and the window closes reporting false. The
    /// time-limit type sends its own request and reports the server's success. Every other type
    /// only runs CheckEnableLottery and reports its result, sending nothing itself.
    /// </summary>
    private void OnBtnLotteryOnceClick()
    {
        if (m_nType == LotteryType.Hero_GoldLottery_High)
        {
            if (ActivityModel.Inst.IsActivityOpen("active_sworn_brothers", ""))
            {
                ActivityDataVipLimitLottery data = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;
                if (data != null && data.State == 1)
                {
                    bool result = WineShopModel.Instance.CheckEnableLottery(m_nType, 1);
                    if (result)
                    {
                        Hide(true);
                    }
                    else
                    {
                        Hide(false);
                    }
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip"), 0.5f);
                    Hide(false);
                    return;
                }
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip"), 0.5f);
                Hide(false);
                return;
            }
        }
        else if(m_nType == LotteryType.TimeLimitLottery)
        {
            bool check = WineShopModel.Instance.CheckEnableLottery_TimeLimit(1);
            if (check)
            {
                // Hide runs only in the request callback, so the window stays open until the
                // time-limit lottery reply arrives.
                WineShopModel.Instance.SendLottery_TimeLimit(1, (bool bSucceed) =>
                    {
                        Hide(bSucceed);
                    });
            }
            else
            {
                Hide(false);
            }
        }
        else
        {
            bool result = WineShopModel.Instance.CheckEnableLottery(m_nType, 1);
            if (result)
            {
                Hide(true);
            }
            else
            {
                Hide(false);
            }
        }                
    }

    /// <summary>
    /// Repeat ten-card draw, following the same activity gate and checks as the single draw but
    /// with a count of 10. Unlike the single draw, the time-limit path here only reports the check
    /// result and sends no request.
    /// </summary>
    private void OnBtnLotteryTenTimesClick()
    {        
        int num = m_nDataList.Count;
        if (m_nType == LotteryType.Hero_GoldLottery_High)
        {
            if (ActivityModel.Inst.IsActivityOpen("active_sworn_brothers", ""))
            {
                ActivityDataVipLimitLottery data = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;
                if (data != null && data.State == 1)
                {
                    bool result = WineShopModel.Instance.CheckEnableLottery(m_nType, 10);
                    if (result)
                    {
                        Hide(true);
                    }
                    else
                    {
                        Hide(false);
                    }
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip"), 0.5f);
                    Hide(false);
                    return;
                }
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_HighQualityTip"), 0.5f);
                Hide(false);
                return;
            }
        }
        else if(m_nType == LotteryType.TimeLimitLottery)
        {
            bool check = WineShopModel.Instance.CheckEnableLottery_TimeLimit(10);
            if (check)
            {
                Hide(true);
            }
            else
            {
                Hide(false);
            }
        }
        else
        {
            bool result = WineShopModel.Instance.CheckEnableLottery(m_nType, 10);
            if (result)
            {
                Hide(true);
            }
            else
            {
                Hide(false);
            }
        }
    }

    /// <summary>
    /// Closes this window, and only once CloseUI's completion callback runs is isRaffleAgain passed
    /// to the caller's callback, if there is one.
    /// </summary>
    private void Hide(bool isRaffleAgain)
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.WineShopAwardWindow, () =>
            {
                if (m_Callback != null)
                {
                    m_Callback(isRaffleAgain);
                }
            });
    }
        
    /// <summary>
    /// Closes this window, reports false, and then dispatches HeroAwardWindow_Close, all inside
    /// CloseUI's completion callback.
    /// </summary>
    private void OnBtnCloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.WineShopAwardWindow, () =>
            {
                if (m_Callback != null)
                {
                    m_Callback(false);
                }
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroAwardWindow_Close);
            });
    }

    /// <summary>
    /// Returns the quality for the three config types a card can display, and 0 for anything else,
    /// including null.
    /// </summary>
    private int GetQuality(object data)
    {
        if (data is RoleConfig)
        {
            return (data as RoleConfig).quality;
        }
        else if (data is EquipConfig)
        {
            return (data as EquipConfig).quality;
        }
        else if (data is ItemConfig)
        {
            return (data as ItemConfig).quality;
        }


        return 0;
    }

    /// <summary>
    /// Removing the ShowRaffleResult timer stops a pending intro timer from calling into a
    /// destroyed window. The two event handlers are removed from the same hubs they were added to.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        TimerManager.RemoveTimer(ShowRaffleResult);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroSummonView_Close, OnReceiveFeatureShowFinish);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);        
    }

    /// <summary>
    /// One revealed card, wrapping a cloned template. It holds at most one of a role, an equipment
    /// or an item config. Their quality, from 1 to 5, selects a single active inner and outline
    /// frame, and at or above the feature threshold it also drives a looping effect under
    /// EffectRoot.
    /// </summary>
    private class SpecCardItem
    {
        private GameObject m_objItem;
        public RectTransform m_rectItem;
        public GameObject m_objEffectRoot;
       
        private AorRawImage m_imgIcon;
        /// <summary>
        /// Index quality - 1 selects the frame. For example, quality 3 activates "Inner/3" and
        /// "Outline/3". A quality outside 1 to 5 leaves every frame off.
        /// </summary>
        private GameObject[] m_objInners = new GameObject[5];
        private GameObject[] m_objOutlines = new GameObject[5];

        private GameObject m_objOutlines_Orange_Plus;
        private AorImage m_imgArmy;
        private AorImage m_imgItemPref; 
        private Text m_txtName;
        private RoleConfig m_nRole;
        private EquipConfig m_nEquip;
        private ItemConfig m_nItem;
        private AorButton m_btnInfo;
        /// <summary>
        /// Set only after a loop effect has actually loaded, and ShowEffect checks it to avoid
        /// loading the same effect again.
        /// </summary>
        private bool m_bShowEffect = false;
        private int m_nQuality = 0;

        ParticleHideController m_kParticleHide;
        UIParticleScale m_kParticleScale;

        /// <summary>
        /// Looks up the card's child widgets by fixed paths; the five numbered inner and outline
        /// frames are collected into the arrays.
        /// </summary>
        public SpecCardItem(GameObject obj)
        {
            m_objItem = obj;
            m_rectItem = m_objItem.GetComponent<RectTransform>();
            m_objEffectRoot = GameUtils.GetChild(m_objItem, "EffectRoot");
            m_imgIcon = GameUtils.GetChild<AorRawImage>(m_objItem, "Icon");
            for (int i = 0; i < 5; i++)
            {
                m_objInners[i] = GameUtils.GetChild(m_objItem, string.Format("Inner/{0}", i + 1));
                m_objOutlines[i] = GameUtils.GetChild(m_objItem, string.Format("Outline/{0}", i + 1));
            }

            m_objOutlines_Orange_Plus = GameUtils.GetChild(m_objItem, "Outline/4_plus", false);

            m_imgArmy = GameUtils.GetChild<AorImage>(m_objItem, "Info/Img_Army");
            m_imgItemPref = GameUtils.GetChild<AorImage>(m_objItem, "Info/Img_ItemPref");
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Info/Txt_Name");
            m_btnInfo = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Info");
        }

        /// <summary>
        /// Dispatches on the runtime type to one of the private overloads. Data of any other type
        /// changes nothing on the card, including its visibility.
        /// </summary>
        public void UpdateData(object data)
        {
            if (data is RoleConfig)
            {
                UpdateData(data as RoleConfig);
            }
            else if (data is EquipConfig)
            {
                UpdateData(data as EquipConfig);
            }
            else if (data is ItemConfig)
            {
                UpdateData(data as ItemConfig);
            }
        }

        /// <summary>
        /// Fills the card for a role: it loads the "_Large" icon variant and the army icon for the
        /// commander type, colours the name by quality, and activates one frame pair. Each
        /// UpdateData overload clears the other two config fields, so OnBtnInfoClick sees only one
        /// non-null config. The card ends hidden until the reveal shows it.
        /// </summary>
        private void UpdateData(RoleConfig role)
        {
            m_nRole = role;
            m_nItem = null;
            m_nEquip = null;
            m_nQuality = m_nRole.quality;
            m_imgIcon.LoadImage(role.icon + "_Large");
            m_imgItemPref.gameObject.SetActive(false);
            m_imgArmy.gameObject.SetActive(true);
            m_imgArmy.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(role.commanderType));
            m_txtName.text = role.name;
            m_txtName.color = GameUtils.GetColorByQuality(role.quality);
            for (int i = 0; i < m_objOutlines.Length; i++)
            {
                m_objInners[i].SetActive(i == role.quality - 1);
                m_objOutlines[i].SetActive(i == role.quality - 1);
            }

            // A quality 4 role with aptitude 120 swaps the normal fourth outline for the "4_plus"
            // outline.
            if (role.quality == 4 && role.aptitude == 120)
            {
                m_objOutlines[role.quality - 1].SetActive(false);
                m_objOutlines_Orange_Plus.SetActive(true);
            }
            m_btnInfo.gameObject.SetActive(false);
            // All three overloads hand OnBtnInfoClick to JustAddOneButtonEvent, with the button
            // kept hidden until EnableShowInfo(true).
            GameUtils.JustAddOneButtonEvent(m_btnInfo, OnBtnInfoClick);

            Hide();
        }

        /// <summary>
        /// Equipment cards show no army or item-preference marker, and their icon path is used
        /// unchanged.
        /// </summary>
        private void UpdateData(EquipConfig equip)
        {
            m_nEquip = equip;
            m_nItem = null;
            m_nRole = null;
            m_nQuality = equip.quality;
            m_imgIcon.LoadImage(m_nEquip.icon);
            m_imgItemPref.gameObject.SetActive(false);
            m_imgArmy.gameObject.SetActive(false);
            m_txtName.text = m_nEquip.name;
            m_txtName.color = GameUtils.GetColorByQuality(m_nQuality);
            for (int i = 0; i < m_objOutlines.Length; i++)
            {
                m_objInners[i].SetActive(i == m_nQuality - 1);
                m_objOutlines[i].SetActive(i == m_nQuality - 1);
            }
            m_btnInfo.gameObject.SetActive(false);
            GameUtils.JustAddOneButtonEvent(m_btnInfo, OnBtnInfoClick);
            Hide();
        }

        private void UpdateData(ItemConfig item)
        {
            m_nItem = item;
            m_nRole = null;
            m_nEquip = null;
            m_nQuality = item.quality;
            m_imgIcon.LoadImage(m_nItem.icon);
            m_imgItemPref.gameObject.SetActive(false);
            // Items with bagType 18 also show the Img_ItemPref marker; every other item keeps it
            // hidden.
            if (item.bagType == 18)
            {
                m_imgItemPref.gameObject.SetActive(true);
            }
            m_imgArmy.gameObject.SetActive(false);
            m_txtName.text = item.name;
            m_txtName.color = GameUtils.GetColorByQuality(m_nQuality);
            for (int i = 0; i < m_objOutlines.Length; i++)
            {
                m_objInners[i].SetActive(i == m_nQuality - 1);
                m_objOutlines[i].SetActive(i == m_nQuality - 1);
            }
            m_btnInfo.gameObject.SetActive(false);
            GameUtils.JustAddOneButtonEvent(m_btnInfo, OnBtnInfoClick);
            Hide();
        }
        
        /// <summary>
        /// Starts the looping quality effect once. It acts only when WineShopModel says the quality
        /// needs a feature show and no effect has loaded yet, and it skips the load when no path is
        /// configured for that quality. m_bShowEffect becomes true only inside the load callback.
        /// </summary>
        public void ShowEffect()
        {
            if (WineShopModel.Instance.IfNeedShowFeature(m_nQuality) && !m_bShowEffect)
            {
                m_objEffectRoot.SetActive(true);
                string path = WineShopModel.Instance.GetLoopEffectPath(m_nQuality);
                if (!string.IsNullOrEmpty(path))
                {
                    YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, (object obj) =>
                        {
                            if (obj == null)
                                return;
                            if (this == null)
                            {
                                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                                return;
                            }
                            FResourceRefKeeper keeper = obj as FResourceRefKeeper;

                            keeper.transform.SetParent(m_objEffectRoot.transform);
                            keeper.transform.localPosition = new Vector3(0, 0, -300);
                            keeper.transform.localScale = Vector3.one;
                            // The added Canvas overrides sorting, so the effect uses its own sort
                            // order of -1 instead of inheriting the parent canvas's order.
                            Canvas canvas = keeper.gameObject.AddComponent<Canvas>();
                            canvas.overrideSorting = true;
                            canvas.sortingOrder = -1;

                            m_bShowEffect = true;

                            // Only role cards get the particle hide and scale helpers on their
                            // effect root, and each helper is added at most once.
                            if (m_nRole != null)
                            {
                                if (m_kParticleHide == null)
                                    m_kParticleHide = m_objEffectRoot.AddComponent<ParticleHideController>();
                                if (m_kParticleScale == null)
                                    m_kParticleScale = m_objEffectRoot.AddComponent<UIParticleScale>();
                            }
                        }); 
                }
            }
        }
        
        /// <summary>
        /// Deactivates the effect root. Once an effect has loaded, ShowEffect returns early, so
        /// nothing in this class reactivates the root after this call.
        /// </summary>
        public void HideEffect()
        {
            m_objEffectRoot.SetActive(false);
        }

        /// <summary>
        /// Shows or hides the info button. Enabling it also tries to start the loop effect.
        /// </summary>
        internal void EnableShowInfo(bool bEnable)
        {
            m_btnInfo.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                ShowEffect();
            }
        }

        /// <summary>
        /// Opens the info view that matches the card's config: the hero window for a role and the
        /// equipment tip for equipment. Anything else falls to the item panel, which is anchored at
        /// the card's world position.
        /// </summary>
        private void OnBtnInfoClick()
        {
            if (m_nRole != null)
            {
                CommonModel.Inst.OpenHeroInfoWindow(m_nRole);
            }
            else if (m_nEquip != null)
            {
                EquipmentModel.Instance.OpenEquipTipView(m_nEquip);
            }
            else
            {
                ItemInfoModel.Inst.OpenPanel(m_nItem, m_objItem.transform.position,false,true);
            }            
        }

        /// <summary>
        /// Show and Hide toggle the whole card object; UpdateData leaves it hidden until the reveal
        /// calls Show.
        /// </summary>
        public void Show()
        {
            m_objItem.SetActive(true);
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }
    }

    /// <summary>
    /// The window base whose StartArgs supply the draw, the type and the callback.
    /// </summary>
    private AorWindowBase	        m_kAorWindow;

    private GameObject m_objEffectWgt;
    private GameObject m_objWgt;
    private GameObject m_objCardTemp;
    private GameObject m_objTreasureCardTemp;
    private GameObject m_objCardRoot;

    private GameObject m_objOnce;
    private Text m_txtOnceCost;
    private Text m_txtOnceTip;
    private RectTransform m_rectOnceTitle;    
    private AorButton m_btnOnceRaffle;
    private Text m_btnOnceRaffleText;
    private AorButton m_btnOnceCancel;

    private GameObject m_objTenTimes;
    private RectTransform m_rectTenTimesTitle;
    private Text m_txtTenTimesCost;
    private Text m_txtTenTimesTip;
    private AorButton m_btnTenTimesRaffle;
    private AorButton m_btnTenTimesCancel;

    private AorButton m_ShareTieBaBtn;
    private AorButton m_ShareWeiXinBtn;
    private AorButton m_BtnShareFacebook;
    private Transform m_ShareRoot;

    private GameObject m_objGuide;
    private Text m_txtGuideTip;
    private AorButton m_btnGuideCancel;

    private AorButton m_btnHide;
    private AorButton m_btnJump;

    private Text m_txtRemainTimes;
    private Text m_txtRemainTimes1;
    private LotteryType m_nType;
    private MountShopType m_mountType;
    /// <summary>
    /// Invoked through Hide or OnBtnCloseView only after CloseUI completes: true means raffle
    /// again, false means closed.
    /// </summary>
    private CallBack<bool> m_Callback;

    private List<SpecCardItem> m_kCardList = new List<SpecCardItem>();
    /// <summary>
    /// Drawn configs, in reveal order; this list is replaced in Initialization by the list passed
    /// in as start argument 0.
    /// </summary>
    private List<object> m_nDataList = new List<object>();
    /// <summary>
    /// Fly durations and targets, indexed like the cards. They hold one entry for a single draw and
    /// ten otherwise.
    /// </summary>
    private List<float> m_nFlyDuration = new List<float>();
    private List<Vector2> m_nFlyPos = new List<Vector2>();
    /// <summary>
    /// Every fly tween started by ShowFlyAniation, kept so that ShowResult can kill any still
    /// running.
    /// </summary>
    private List<Tweener> m_kTweener = new List<Tweener>();
    /// <summary>
    /// Index of the card being revealed; only ShowFlyAniation's completion callback increments it.
    /// </summary>
    private int m_nShowIndex = 0;
    /// <summary>
    /// Per-card fly time in the ten-slot layout; a single draw uses 0.1 s instead.
    /// </summary>
    private float m_nFlyDurtaion = 0.5f;
    /// <summary>
    /// Durations and delays shared by the title bounce and the button fade-ins in ShowFinish.
    /// </summary>
    private float m_nTitleScaleDuration = 0.5f;
    private float m_nBtnFadeDuration = 0.4f;
    private float m_nBtnFadeDelay = 0.2f;
    /// <summary>
    /// Initial visibility of the skip button, which is set in Initialization.
    /// </summary>
    private bool m_bIfShowJump = true;
    /// <summary>
    /// Only forwards to the base class; all setup for this window happens in Initialization.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
    }
}
