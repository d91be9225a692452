/*
 * Runs the wine shop window, which switches between a Hero lottery page and a Treasure lottery
 * page and shows each draw's awards. Initialization reads the starting tag from the window's start
 * arguments. It then loads an info prefab and, depending on an activity's VIP threshold, one of
 * two hero prefabs, and only then builds the page views and calls InitView. Award lists arrive
 * through a global event: the top bar slides away, the page widgets hide, and the award window
 * opens with a callback that either restores the page or requests another draw. m_nCurTag,
 * m_bIsShowAnimation and the mask object are shared state that every handler checks before
 * animating.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;

using FrameWork;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI;


public class WineShopController : GuiTreeController
{
    /// <summary>
    /// Y position the top bar slides to while results are shown; Initialization replaces this
    /// starting value with the bar's sizeDelta.y.
    /// </summary>
    private float m_nTop_y_2 = 426;
    /// <summary>
    /// Seconds taken by each top-bar slide.
    /// </summary>
    private float m_nDuration = 1f;

    RectTransform m_rectTop = null;

    AorRawImage m_imgBg_1 = null;
    AorRawImage m_imgBg_2 = null;

    GameObject m_objMask = null;

    WineShopModel m_kModel = null;

    /// <summary>
    /// Container of the loaded hero prefab; it is slid horizontally when switching pages.
    /// </summary>
    RectTransform m_rectHero = null;
    /// <summary>
    /// Exactly one of m_kHero and m_kHero_HighQuality is created, depending on which hero prefab
    /// loaded, so every use checks both for null.
    /// </summary>
    WineShopView_Hero m_kHero = null;

    RectTransform m_rectTreasure = null;
    WineShopView_Treasure m_kTreasure = null;

    WineShopView_Hero_HighQuality m_kHero_HighQuality = null;

    GameObject m_objTitle_1 = null;
    GameObject m_objTitle_2 = null;

    AorButton m_btnLeft = null;
    AorButton m_btnRight = null;

    GameObject m_objBottom;
    GameObject m_objInfo;

    /// <summary>
    /// Hidden when a page switch starts and faded back in when the slide ends.
    /// </summary>
    CanvasGroup tencentRmb;

    /// <summary>
    /// Horizontal slots for the two pages (left off-screen, centre, right off-screen), filled in
    /// Initialization.
    /// </summary>
    Vector3[] m_nPos = new Vector3[3];

    /// <summary>
    /// Rest Y position of the top bar, read from its anchoredPosition in Initialization.
    /// </summary>
    float m_nTop_y_1 = 0;
    /// <summary>
    /// True from the first ShowViewResult until the top bar has slid back; while it is set, new
    /// award lists skip the hide-and-slide step.
    /// </summary>
    bool m_bIsShowAnimation = false;

    /// <summary>
    /// Hero unless the window's first start argument gives another tag.
    /// </summary>
    WineShop_Tag m_nCurTag = WineShop_Tag.Hero;

    public override void OnAwake()
    {
        base.OnAwake();

        // Both backgrounds start loading here; InitBg runs only after the first texture arrives,
        // setting the alphas for the current tag.
        m_imgBg_1 = GameUtils.GetChild<AorRawImage>(this.gameObject, "bgImage");
        m_imgBg_2 = GameUtils.GetChild<AorRawImage>(this.gameObject, "bgImage_2");

        m_imgBg_1.LoadImage(
            "Textures/bg/bg_winneShop",
            (image) =>
            {
                this.InitBg();
            });

        m_imgBg_2.LoadImage(
            "Textures/bg/bg_wineShop_2");
    }

    protected override void Initialization()
    {
        base.Initialization();

        // args[0], when present and non-null, is cast directly to WineShop_Tag.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.WineShopWindow);

        if (args != null && args.Length > 0 && args[0] != null)
        {
            WineShop_Tag eTag = (WineShop_Tag)args[0];
            this.m_nCurTag = eTag;
        }

        // Only the background for the starting tag is activated; the other is activated only when
        // a tag button is pressed.
        if (m_nCurTag == WineShop_Tag.Hero)
        {
            m_imgBg_1.gameObject.SetActive(true);
        }
        else
        {
            m_imgBg_2.gameObject.SetActive(true);
        }
        
        m_objTitle_1 = GameUtils.GetChild(this.gameObject, "ViewTop/title_1");
        m_objTitle_2 = GameUtils.GetChild(this.gameObject, "ViewTop/title_2");
        m_rectTop = GameUtils.GetChild(this.gameObject, "ViewTop").GetComponent<RectTransform>();

        m_nTop_y_1 = m_rectTop.transform.GetComponent<RectTransform>().anchoredPosition.y;
        // The raised position equals the bar's height, which overwrites the field's default of
        // 426.
        m_nTop_y_2 = m_rectTop.sizeDelta.y;

        m_objMask = GameUtils.GetChild(this.gameObject, "Mask");

        AorButton ImageCloseBg = GameUtils.GetChild<AorButton>(this.gameObject, "ViewTop/closeBtn");
        ImageCloseBg.onClick.AddListener(() => { ShowWindowManager.Instance.CloseUI(Def.eWindowType.WineShopWindow); });

        // Both handlers are removed again in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.WineShopView_GetHero, OnReceiveLotteryAwardList, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.WineShopView_Refresh, OnReceiveRefreshView, false);

        // With an offset of 1480, slot 0 is x = -1480, slot 1 is x = 0 and slot 2 is x = 1480; the
        // current page sits in slot 1.
        float nOffset = 1480;
        this.m_nPos[0] = new Vector2(nOffset * -1, 0);
        this.m_nPos[1] = new Vector2(0, 0);
        this.m_nPos[2] = new Vector2(nOffset, 0);

        this.tencentRmb = base.transform.Find("TencentRmb").GetComponent<CanvasGroup>();

        // Loading is asynchronous and nested: info prefab first, then a hero prefab inside its
        // callback. InitView, the timer and the button listeners exist only after the second load
        // finishes.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(
            "TSUprefabs/WineShopView/WineShopWindow_Info"
            , x =>
            {
                if (x == null)
                    return;

                // Unity's overloaded == reports a destroyed component as null, so if the window
                // closed during loading, the loaded instance is destroyed instead of being
                // attached.
                if (null == this)
                {
                    UnityEngine.Object.Destroy((x as FResourceRefKeeper).gameObject);
                    return;
                }

                tencentRmb.alpha = 1;

                m_objBottom = GameUtils.GetChild(this.gameObject, "Bottom");

                FResourceRefKeeper obj_ = x as FResourceRefKeeper;
                obj_.transform.SetParent(m_objBottom.transform, false);
                m_objInfo = obj_.gameObject;

                int nVipLimit = 0;
                bool bVipLimit = false;

                // The high-quality hero prefab is used only when the "active_sworn_brothers"
                // activity is open, its state is Normal and the player's VIP level meets
                // m_nVipLimit_Watch. For example, with a threshold of 5, VIP 6 gets Hero_2 and VIP
                // 4 gets Hero_1. If the activity is closed, Hero_1 is chosen whatever the VIP
                // level.
                if (ActivityModel.Inst.IsActivityOpen("active_sworn_brothers", ""))
                {
                    ActivityDataVipLimitLottery data_ = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;

                    if (data_ != null && data_.State == (int)Million.OperActivityState.Normal)
                    {
                        nVipLimit = data_.m_nVipLimit_Watch;
                        bVipLimit = true;
                    }
                }

                if (bVipLimit && PlayerModel.Inst.VipLv >= nVipLimit)
                {
                    YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(
                        "TSUprefabs/WineShopView/WineShopWindow_Hero_2"
                        , y =>
                        {
                            if (y == null)
                                return;

                            if (null == this)
                            {
                                UnityEngine.Object.Destroy((y as FResourceRefKeeper).gameObject);
                                return;
                            }

                            // The loaded prefab is parented under the info prefab's "Hero" node
                            // and renamed "Hero"; m_rectHero refers to that parent node, not to
                            // the instance.
                            GameObject objHeroGo = GameUtils.GetChild(this.m_objInfo, "Hero");
                            FResourceRefKeeper obj2_ = y as FResourceRefKeeper;
                            obj2_.transform.SetParent(objHeroGo.transform, false);
                            GameObject objHero2 = obj2_.gameObject;
                            objHero2.name = "Hero";
                            this.m_rectHero = objHeroGo.GetComponent<RectTransform>();
                            this.m_kHero_HighQuality = new WineShopView_Hero_HighQuality(objHeroGo, this);

                            GameObject objTreasure = GameUtils.GetChild(this.m_objInfo, "Treasure");
                            this.m_rectTreasure = objTreasure.GetComponent<RectTransform>();
                            this.m_kTreasure = new WineShopView_Treasure(objTreasure, this);

                            m_btnLeft = GameUtils.GetChild<AorButton>(this.m_objInfo, "Tags/Btn_Left");
                            m_btnLeft.onClick.AddListener(OnBtnLeftClick);

                            m_btnRight = GameUtils.GetChild<AorButton>(this.m_objInfo, "Tags/Btn_Right");
                            // This initial visibility is replaced by UpdateBtnShow when InitView
                            // runs below.
                            m_btnRight.gameObject.SetActive(PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_TreasureCard) && PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure));
                            m_btnRight.onClick.AddListener(OnBtnRightClick);

                            this.m_kModel = WineShopModel.Instance;
                            // Clears the global flags that block button and main-scene clicks, so
                            // input is enabled once the view is built.
                            AorButton.IsDisableAllBtn = false;
                            MainSceneView.IsMainSceneCanClick = true;

                            // Registered with a one-second duration; UpdateTimer refreshes the
                            // coin and gold displays of the current page.
                            TimerManager.AddTimer(nDuration: 1, actionFunc: this.UpdateTimer, isUseUnScaleTime: false);
                            this.InitView();
                        }
                        );
                }
                else
                {
                    YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(
                        "TSUprefabs/WineShopView/WineShopWindow_Hero_1"
                        , y =>
                        {
                            if (y == null)
                                return;

                            if (null == this)
                            {
                                UnityEngine.Object.Destroy((y as FResourceRefKeeper).gameObject);
                                return;
                            }

                            GameObject objHeroGo = GameUtils.GetChild(this.m_objInfo, "Hero");
                            FResourceRefKeeper obj2_ = y as FResourceRefKeeper;
                            obj2_.transform.SetParent(objHeroGo.transform, false);
                            GameObject objHero2 = obj2_.gameObject;
                            objHero2.name = "Hero";
                            this.m_rectHero = objHeroGo.GetComponent<RectTransform>();
                            this.m_kHero = new WineShopView_Hero(objHeroGo, this);

                            GameObject objTreasure = GameUtils.GetChild(this.m_objInfo, "Treasure");
                            this.m_rectTreasure = objTreasure.GetComponent<RectTransform>();
                            this.m_kTreasure = new WineShopView_Treasure(objTreasure, this);

                            m_btnLeft = GameUtils.GetChild<AorButton>(this.m_objInfo, "Tags/Btn_Left");
                            m_btnLeft.onClick.AddListener(OnBtnLeftClick);

                            m_btnRight = GameUtils.GetChild<AorButton>(this.m_objInfo, "Tags/Btn_Right");
                            m_btnRight.gameObject.SetActive(PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_TreasureCard) && PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure));
                            m_btnRight.onClick.AddListener(OnBtnRightClick);

                            this.m_kModel = WineShopModel.Instance;
                            AorButton.IsDisableAllBtn = false;
                            MainSceneView.IsMainSceneCanClick = true;

                            TimerManager.AddTimer(nDuration: 1, actionFunc: this.UpdateTimer, isUseUnScaleTime: false);
                            this.InitView();
                        }
                        );
                    
                }
            });
    }

    /// <summary>
    /// Called from the first background's load callback. Whichever background does not belong to
    /// m_nCurTag is made transparent so only one shows.
    /// </summary>
    private void InitBg()
    {
        if (this.m_nCurTag == WineShop_Tag.Hero)
        {
            this.m_imgBg_1.Alpha = 1;
            this.m_imgBg_2.Alpha = 0;
        }
        else
        {
            this.m_imgBg_1.Alpha = 0;
            this.m_imgBg_2.Alpha = 1;
        }
    }

    /// <summary>
    /// Unregisters the timer and both global event handlers added during Initialization.
    /// </summary>
    protected override void OnDestroy()
    {
        TimerManager.RemoveTimer(this.UpdateTimer);

        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.WineShopView_GetHero, OnReceiveLotteryAwardList);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.WineShopView_Refresh, OnReceiveRefreshView);

        base.OnDestroy();
    }

    /// <summary>
    /// Expects args[0] to be a List&lt;AwardData&gt; and args[1] a LotteryType. Each award sid is
    /// looked up as a role, then an equip, then an item config; sids found in none of them are left
    /// out of awardList.
    /// </summary>
    void OnReceiveLotteryAwardList(object[] args)
    {
        List<AwardData> lstAwardRes = args[0] as List<AwardData>;
        LotteryType eType = (LotteryType)args[1];

        List<object> awardList = new List<object>();

        for (int i = 0; i < lstAwardRes.Count; i++)
        {
            if (ConfigManager.Instance.IsExistConfigFromDic<RoleConfig>(lstAwardRes[i].sid))
            {
                RoleConfig configRole = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(lstAwardRes[i].sid);
                awardList.Add(configRole);
            }
            else if (ConfigManager.Instance.IsExistConfigFromDic<EquipConfig>(lstAwardRes[i].sid))
            {
                EquipConfig configEquip = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(lstAwardRes[i].sid);
                awardList.Add(configEquip);
            }
            else if (ConfigManager.Instance.IsExistConfigFromDic<ItemConfig>(lstAwardRes[i].sid))
            {
                ItemConfig configGoods = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(lstAwardRes[i].sid);
                awardList.Add(configGoods);
            }
        }

        // On the first result, the top bar slides up, both tag buttons and the page widgets hide,
        // and the mask blocks input; ShowViewResult runs when the slide completes. If results are
        // already showing, they open straight away.
        if (!m_bIsShowAnimation)
        {
            m_rectTop.DOAnchorPosY(m_nTop_y_2, m_nDuration).OnComplete(() =>
            {
                this.ShowViewResult(awardList, eType);
            });

            m_btnLeft.gameObject.SetActive(false);
            m_btnRight.gameObject.SetActive(false);

            if (this.m_nCurTag == WineShop_Tag.Hero)
            {
                if (m_kHero != null)
                {
                    m_kHero.HideWgt();
                }

                if (m_kHero_HighQuality != null)
                {
                    m_kHero_HighQuality.HideWgt();
                }
            }
            else
            {
                this.m_kTreasure.HideWgt();
            }

            m_objMask.SetActive(true);
        }
        else
        {
            ShowViewResult(awardList, eType);
        }
    }

    /// <summary>
    /// Handler for the refresh event; it redraws whichever page is current.
    /// </summary>
    void OnReceiveRefreshView(params object[] objs)
    {
        RefreshView();
    }

    #region 事件处理
    /// <summary>
    /// Opens the award window with the list, the lottery type and a callback. The callback's bool
    /// says whether the player asked to draw again.
    /// </summary>
    void ShowViewResult(List<object> awardList, LotteryType eType)
    {
        this.m_bIsShowAnimation = true;

        CallBack<bool> callBack_ = new CallBack<bool>((bRaffleOnceAgain) =>
        {
            // The award window may outlive this window; a destroyed controller compares equal to
            // null and the callback does nothing.
            if (null == this)
                return;

            RefreshView();

            // Without a redraw, the top bar slides back to m_nTop_y_1. Only when it arrives are
            // the animation flag and mask cleared and the tag buttons restored; the page widgets
            // reappear at once.
            if (!bRaffleOnceAgain)
            {
                m_rectTop.DOAnchorPosY(m_nTop_y_1, m_nDuration).OnComplete(() =>
                {
                    this.m_bIsShowAnimation = false;
                    m_objMask.SetActive(false);
                    this.UpdateBtnShow();
                });

                if (this.m_nCurTag == WineShop_Tag.Hero)
                {
                    if (m_kHero != null)
                    {
                        m_kHero.ShowWgt();
                    }

                    if (m_kHero_HighQuality != null)
                    {
                        m_kHero_HighQuality.ShowWgt();
                    }
                }
                else
                {
                    this.m_kTreasure.ShowWgt();
                }
            }
            else if (eType != LotteryType.TimeLimitLottery)
            {
                WineShopModel.Instance.SendLottery(eType, awardList.Count, (bSucceed) =>
                {
                    if (!bSucceed)
                    {
                        if (this.m_nCurTag == WineShop_Tag.Hero)
                        {
                            if (m_kHero != null)
                            {
                                m_kHero.ShowWgt();
                            }

                            if (m_kHero_HighQuality != null)
                            {
                                m_kHero_HighQuality.ShowWgt();
                            }
                        }
                        else
                        {
                            this.m_kTreasure.ShowWgt();
                        }
                    }
                });
            }
        });

        ShowWindowManager.Instance.OpenUI(Def.eWindowType.WineShopAwardWindow, awardList, eType, callBack_);
    }

    /// <summary>
    /// Undoes the hide step from OnReceiveLotteryAwardList: the top bar slides back, the mask and
    /// animation flag clear after the slide, and the current page's widgets show again.
    /// </summary>
    public void OnRecieveRaffleFail()
    {
        this.m_rectTop.DOAnchorPosY(this.m_nTop_y_1, this.m_nDuration).OnComplete(() =>
        {
            this.m_bIsShowAnimation = false;
            m_objMask.SetActive(false);
            this.UpdateBtnShow();
        });

        if (this.m_nCurTag == WineShop_Tag.Hero)
        {
            if (m_kHero != null)
            {
                m_kHero.ShowWgt();
            }

            if (m_kHero_HighQuality != null)
            {
                m_kHero_HighQuality.ShowWgt();
            }
        }
        else
        {
            this.m_kTreasure.ShowWgt();
        }
    }
    #endregion

    /// <summary>
    /// Updates only the page for the current tag. A Treasure tag assumes m_kTreasure exists, which
    /// holds once InitView has run.
    /// </summary>
    void UpdateTimer()
    {
        if (this.m_nCurTag == WineShop_Tag.Hero)
        {
            if (m_kHero != null)
            {
                this.m_kHero.UpdateCoinOnce();
                this.m_kHero.UpdateGoldOnce();
            }

            if (m_kHero_HighQuality != null)
            {
                this.m_kHero_HighQuality.UpdateCoinOnce();
                this.m_kHero_HighQuality.UpdateGoldOnce();
            }
        }
        else if (this.m_nCurTag == WineShop_Tag.Treasure)
        {
            this.m_kTreasure.UpdateCoinOnce();
            this.m_kTreasure.UpdateGoldOnce();
        }
    }

    /// <summary>
    /// Puts the current page in the centre slot and the other page off-screen on its side: Hero
    /// uses slots 1 and 2, Treasure uses slots 0 and 1.
    /// </summary>
    private void InitView()
    {
        if (this.m_nCurTag == WineShop_Tag.Hero)
        {
            m_rectHero.localPosition = m_nPos[1];
            m_rectTreasure.localPosition = m_nPos[2];
        }
        else
        {
            m_rectHero.localPosition = m_nPos[0];
            m_rectTreasure.localPosition = m_nPos[1];
        }

        this.UpdateBtnShow();
        this.RefreshView();
    }

    /// <summary>
    /// On the Hero page, the right button appears only if the TreasureLottery function is open and
    /// both wine-shop GM switches are on. On the Treasure page, only the left button returns to
    /// Hero. The titles swap to match.
    /// </summary>
    private void UpdateBtnShow()
    {
        if (this.m_nCurTag == WineShop_Tag.Hero)
        {
            m_btnLeft.gameObject.SetActive(false);

            if (FunctionModel.Instance.IsOpen(FUNCTION_ID.TreasureLottery, false) && PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_TreasureCard) && PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure))
                m_btnRight.gameObject.SetActive(true);
            else
                m_btnRight.gameObject.SetActive(false);

            m_objTitle_1.SetActive(true);
            m_objTitle_2.SetActive(false);
        }
        else
        {
            m_btnLeft.gameObject.SetActive(true);
            m_btnRight.gameObject.SetActive(false);

            m_objTitle_1.SetActive(false);
            m_objTitle_2.SetActive(true);
        }
    }

    /// <summary>
    /// Delegates to the current page's view; both hero variants are checked because only one of
    /// them exists.
    /// </summary>
    private void RefreshView()
    {
        if (this.m_nCurTag == WineShop_Tag.Hero)
        {
            if (m_kHero != null)
            {
                this.m_kHero.RefreshView();
            }

            if (m_kHero_HighQuality != null)
            {
                this.m_kHero_HighQuality.RefreshView();
            }
        }
        else if (this.m_nCurTag == WineShop_Tag.Treasure)
        {
            this.m_kTreasure.RefreshView();
        }
    }

    void OnBtnLeftClick()
    {
        // The Hero background is activated before the tag check, so it must be visible for the
        // cross-fade below.
        m_imgBg_1.gameObject.SetActive(true);

        // Acts only when switching from Treasure; on the Hero page the click changes nothing else.
        if (this.m_nCurTag == WineShop_Tag.Treasure)
        {
            // The mask blocks input during the 0.5 s slide, and m_nCurTag changes at once so
            // RefreshView below updates the Hero page.
            m_objMask.SetActive(true);
            this.tencentRmb.alpha = 0;
            this.m_nCurTag = WineShop_Tag.Hero;

            m_imgBg_1.DOFade(1, 0.5f);
            m_imgBg_2.DOFade(0, 0.5f);

            // Treasure slides back to x = 1480 while Hero slides to x = 0. When the Treasure slide
            // ends, the mask clears, the buttons update, tencentRmb fades back in and the Treasure
            // background is deactivated.
            m_rectTreasure.DOLocalMoveX(m_nPos[2].x, 0.5f).OnComplete(() =>
            {
                m_objMask.SetActive(false);
                this.UpdateBtnShow();

                this.tencentRmb.DOFade(1, 0.5f);
                m_imgBg_2.gameObject.SetActive(false);
            });
            m_rectHero.DOLocalMoveX(m_nPos[1].x, 0.5f);

            this.RefreshView();
        }
    }

    void OnBtnRightClick()
    {
        // Passes true to IsOpen, unlike UpdateBtnShow, and stops before any change if
        // TreasureLottery is not open.
        if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.TreasureLottery, true))
        {
            return;
        }

        m_imgBg_2.gameObject.SetActive(true);

        // Mirrors OnBtnLeftClick: Hero slides to x = -1480 and Treasure to x = 0 over 0.5 s. The
        // Hero background is deactivated only after the Treasure slide finishes.
        if (this.m_nCurTag == WineShop_Tag.Hero)
        {
            this.tencentRmb.alpha = 0;
            m_objMask.SetActive(true);
            this.m_nCurTag = WineShop_Tag.Treasure;

            m_imgBg_1.DOFade(0, 0.5f);
            m_imgBg_2.DOFade(1, 0.5f);

            m_rectTreasure.DOLocalMoveX(m_nPos[1].x, 0.5f).OnComplete(() =>
            {
                m_objMask.SetActive(false);
                this.UpdateBtnShow();

                this.tencentRmb.DOFade(1, 0.5f);
                m_imgBg_1.gameObject.SetActive(false);
            });
            m_rectHero.DOLocalMoveX(m_nPos[0].x, 0.5f);

            this.RefreshView();
        }
    }
}
