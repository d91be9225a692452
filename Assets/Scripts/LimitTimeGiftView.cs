/*
 * Drives a paged window of limited-time gift packs: it takes the gifts to show from
 * LimitTimeGiftModel, shows one at a time with left/right paging, fills a pooled grid of award
 * items and sends purchase requests. Initialization binds the widgets and renders the first gift;
 * only after the BagItem prefab loads does it register the purchase, cooldown and pay SDK events
 * and start a one-second timer. Each event, paging click and expiry goes through RefreshAll. After
 * a pay success, a LimitcuLiBao record for the last bought activity ID is stored in RechargeModel,
 * and while its _Time lies ahead the buy button is grayed and shows a countdown. When both coin
 * flags are set, a coin balance widget is loaded and prices show as Amount times ten.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;
using FrameWork;
using YKUnityEngine;
using YoukiaUnity.Resource;

internal class LimitTimeGiftView : MonoSwitch
{
    /// <summary>
    /// Pool of award item views under the grid; refreshAward grows it on demand and hides the
    /// surplus instead of destroying it, so paging to a gift with fewer awards reuses the same
    /// objects.
    /// </summary>
    private List<ItemPref> m_kAwards = new List<ItemPref>();

    #region 组件
    private AorButton m_btnClose;
    private AorButton m_btnBuy;
    private Text m_txtBuyNum;
    private AorButton m_btnLeft;
    private AorButton m_btnRight;

    private AorImage m_imgRole;
    
    private AorRawImage m_imgGift;
    private Text m_txtGold;
    private Text m_txtValue;
    private Text m_txtMaxBuyTimes;
    private Text m_txtTime;
    private Text m_txtGiftDesc;
    private GameObject m_objItemPref;

    private GameObject m_objGrid;
    private GameObject m_objTecentCoin;
    private AorButton m_btnTecentCoin;
    private RectTransform m_rectTecentCoin;
    private Text m_txtTecentCoin;
    #endregion

    #region 数据
    private List<LimitTimeGiftDataBase> m_nAllDatas = new List<LimitTimeGiftDataBase>();
    /// <summary>
    /// Position of the shown gift in m_nAllDatas; refreshInfo clamps it to the last entry when the
    /// list shrinks.
    /// </summary>
    private int m_nCurIndex = 0;
    private LimitTimeGiftDataBase m_nCurData;
    /// <summary>
    /// Activity ID, as a string, of the gift whose buy button was last pressed; the pay success
    /// handler and the gray-button logic key on it rather than on the shown gift.
    /// </summary>
    private string m_nCacheBuyActivityID;

    private ActivityDataLottery m_nActivityData;  

    /// <summary>
    /// Cooldown record for the shown gift, or null when RechargeModel holds none for its activity
    /// ID.
    /// </summary>
    private LimitcuLiBao m_nLibaoData;

    #endregion

    #region 方法
    protected override void Initialization()
    {
        base.Initialization();

        var Window = GameUtils.GetChild(gameObject, "Window#");
        m_btnClose = GameUtils.GetChild<AorButton>(Window, "Btn_Close");
        m_btnClose.onClick.AddListener(OnBtnCloseClick);
        m_btnBuy = GameUtils.GetChild<AorButton>(Window, "Btn_Buy");
        m_btnBuy.onClick.AddListener(OnBtnBuyClick);
        m_txtBuyNum = GameUtils.GetChild<Text>(Window, "Txt_Num");

        m_btnLeft = GameUtils.GetChild<AorButton>(Window, "Btn_Left");
        m_btnLeft.onClick.AddListener(OnBtnLeftClick);
        m_btnRight = GameUtils.GetChild<AorButton>(Window, "Btn_Right");
        m_btnRight.onClick.AddListener(OnBtnRightClick);

        m_imgGift = GameUtils.GetChild<AorRawImage>(Window.gameObject, "ImgBg/Img_Bg");
        m_txtGold = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Num");
        m_txtValue = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Value");
        m_txtMaxBuyTimes = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Limit");
        m_txtTime = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Time");
        m_txtGiftDesc = GameUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_GiftDesc");

        m_objGrid = GameUtils.GetChild(Window, "Item/ScrollRect/Grid");

        m_nActivityData = ActivityModel.Inst.GetActivityByScriptName("active_ld") as ActivityDataLottery;

        m_imgRole = GameUtils.GetChild<AorImage>(Window, "Img_Role");
        m_imgRole.LoadImage("Textures/NPC/EveryDayRecharge_role_RGB", "EveryDayRecharge_role_RGB", null, "Textures/NPC/EveryDayRecharge_role_Mat");

        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        // Runs before the item prefab is loaded, so only the text and paging buttons are filled
        // here; an empty list closes the window at once.
        refreshInfo();

        var resMgr = YKApplication.Instance.GetManager<ResourcesManager>();
        resMgr.LoadObject("TSUprefabs/Common/Items/BagItem", (obj) =>
        {
            if (obj == null)
            {
                return;
            }

            // Unity's overloaded equality makes a destroyed view compare equal to null, so a load
            // finishing after the window closed just destroys the spawned object.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRefKeeper keeper = obj as FResourceRefKeeper;
            keeper.transform.SetParent(m_objGrid.transform, false);
            m_objItemPref = keeper.gameObject;
            // The loaded instance serves only as a hidden template that refreshAward clones.
            m_objItemPref.SetActive(false);

            //注册购买回调
            Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);
            //CD冷却时间到了
            Main.Inst.GlobalEvent.AddEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);
            // Events and the timer are registered only after the template exists, because each of
            // their handlers reaches refreshAward, which clones m_objItemPref.
            YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
            YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_failed, ChenkGouMaiField);

            refreshAward();

            TimerManager.AddTimer(1f, OnTimer);    
        });


        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            // The smaller font leaves room for the longer coin price text.
            m_txtBuyNum.fontSize = 38;
            var resMgr2 = YKApplication.Instance.GetManager<ResourcesManager>();
            resMgr2.LoadObject("TSUprefabs/Common/TecentCoin", (obj) =>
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

                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                keeper.transform.SetParent(this.transform, false);
                m_objTecentCoin = keeper.gameObject;
                m_objTecentCoin.SetActive(false);

                Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);

                // The balance success handler is registered before this SDK message is sent.
                SDKHandler.inst.SendSDKMsg("selectMoney");

                UpdateTecentInfo();
            });
        }
        else
        {
            m_txtBuyNum.fontSize = 40;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Handlers are removed unconditionally, matching the registrations made in the load
        // callbacks.
        TimerManager.RemoveTimer(OnTimer);

        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
        }
        
        Main.Inst.GlobalEvent.RemoveEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_failed, ChenkGouMaiField);
    }
    #endregion

    #region EventCallBack
    private void OnReceiveBuySucceed(params object[] args)
    {
        // A purchase can change which gifts are shown, so the list is fetched again before
        // re-rendering.
        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        RefreshAll();
    }

    private void OnReceiveColdDownFinish(params object[] args)
    {
        RefreshAll();
    }

    private void RefreshAll()
    {
        refreshInfo();
        refreshAward();
        CheckShowTime();
    }
    #endregion

    #region private
    private void refreshInfo()
    {
            if (m_nAllDatas.Count == 0)
            {
                OnBtnCloseClick();
                return;
            }

            // Clamping example: with index 2 and a list that shrank to 2 entries, the index
            // becomes 1 and the last gift is shown.
            if (m_nAllDatas.Count > m_nCurIndex)
            {
                m_nCurData = m_nAllDatas[m_nCurIndex];
            }
            else
            {
                m_nCurIndex = m_nAllDatas.Count - 1;
                m_nCurData = m_nAllDatas[m_nCurIndex];
            }

            // Left is hidden on the first gift and right on the last, so paging never steps
            // outside the list.
            m_btnLeft.gameObject.SetActive(m_nCurIndex != 0);
            m_btnRight.gameObject.SetActive(m_nCurIndex < m_nAllDatas.Count - 1);

            m_imgGift.LoadImage(m_nCurData.ImgPath);
            m_txtGold.text = m_nCurData.Good.Rate;
            m_txtValue.text = m_nCurData.Value.ToString();
            // Remaining purchases, e.g. MaxTime 3 and CurTime 1 show 2.
            m_txtMaxBuyTimes.text = (m_nCurData.MaxTime - m_nCurData.CurTime).ToString();
            long rTime = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
            m_txtTime.text = string.Format("{0}", GameUtils.ConvertSecondSTo_h_m_s(rTime));
            m_txtGiftDesc.gameObject.SetActive(m_nCurData.IsShowSociatyGift());
            // The buy button is re-enabled when the shown gift is not the one last bought, or when
            // it is but RechargeModel holds no cooldown record for it; otherwise its gray state is
            // left to CheckShowTime.
            if (m_nCacheBuyActivityID != m_nCurData.ActivityId.ToString())
            {
                m_btnBuy.SetGray(false);
            }
            else
            {
                if (!RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCacheBuyActivityID))
                {
                    m_btnBuy.SetGray(false);
                }
            }
        
    }

    private void refreshAward()
    {
        List<AwardData> list = m_nCurData.AwardList;
        int i;
        for (i = 0; i < list.Count; i++)
        {
            // Only creates a new clone when the pool is shorter than the award list; e.g. 5 pooled
            // items and 3 awards reuse 3 and hide 2 in the loop below.
            if (m_kAwards.Count <= i)
            {
                GameObject go = GameUtils.addChild(m_objItemPref, m_objGrid.transform);
                ItemPref item = go.GetComponent<ItemPref>();
                m_kAwards.Add(item);
            }

            m_kAwards[i].gameObject.SetActive(true);

            //根据数据的改变来显示ui
            m_kAwards[i].SetData(list[i], true, false);
            m_kAwards[i].ShowName(false, false);
        }
        for (int j = list.Count; j < m_kAwards.Count; j++)
        {
            m_kAwards[j].gameObject.SetActive(false);
        }

        if (!Main.Inst.IsShowTecentCoin)
        {
            m_txtBuyNum.text =Lang.get("Recharge_Unit_Simple", m_nCurData.Good.Amount);
        }
        else
        {
            // Coin price is Amount times ten, e.g. "6" gives 60.
            float coin = GameUtils.Str2Float(m_nCurData.Good.Amount)*10;
            m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", coin);
        }
    }

    private void UpdateTecentInfo()
    {
        m_objTecentCoin.SetActive(true);

        // Listener is added each time this runs; it is called once, from the coin prefab load
        // callback.
        m_btnTecentCoin = GameUtils.GetChild<AorButton>(gameObject, "TecentCoin/RechargeBtn");
        m_btnTecentCoin.onClick.AddListener(() =>
        {
            SDKHandler.inst.SendSDKMsg("buyTencent");
        });

        m_txtTecentCoin = GameUtils.GetChild<Text>(gameObject, "TecentCoin/Txt_Coin");
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());

        m_rectTecentCoin = GameUtils.GetChild(gameObject, "TecentCoin/Img_Coin").GetComponent<RectTransform>();

        // The width is read one frame after the text is set, then padded by 40, e.g. a 120-wide
        // text gives a 160-wide coin image.
        GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(
                    m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
            });
    }

    /// <summary>
    /// Called on every timer tick, so it both picks up cooldown records and advances the countdown
    /// text once a second.
    /// </summary>
    private void CheckShowTime()
    {
        if (RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCurData.ActivityId.ToString()))
        {
            m_nLibaoData = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCurData.ActivityId.ToString());
        }
        else
        {
            m_nLibaoData = null;
            // When the record for the last bought gift is gone, the countdown text is replaced by
            // the normal price again.
            if (m_nCacheBuyActivityID == m_nCurData.ActivityId.ToString())
            {
                if (!Main.Inst.IsShowTecentCoin)
                {
                    m_txtBuyNum.text = Lang.get("Recharge_Unit_Simple", m_nCurData.Good.Amount);
                }
                else
                {
                    int coin = GameUtils.Str2Int(m_nCurData.Good.Amount)*10;
                    m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", coin);
                }
            } 
        }

        // No countdown when there is no record or the record has isSuccessForLimit set.
        if (m_nLibaoData == null || m_nLibaoData.isSuccessForLimit)
        {
            return;
        }

        if (m_nLibaoData._Time - TimeKit.GetNowUnixTime() > 0)
        {
            actiondes();
        }
    }

    private void actiondesR()
    {
        RefreshAll();
        m_btnBuy.SetGray(false);
    }

    private void actiondes()
    {
        // Overwrites the price text with the seconds left until _Time and grays the button, which
        // makes OnBtnBuyClick show a tip instead of buying.
        m_txtBuyNum.text = GameUtils.ConvertSecondSTo_h_m_s(m_nLibaoData._Time - TimeKit.GetNowUnixTime());
        m_btnBuy.SetGray(true);
    }

    private void ChenkGouMaiField(params object[] args)
    {
    }

    private void ChenkGouMaiSuccesed(params object[] args)
    {
        // Builds the record from the cached activity ID, not the shown gift, so paging away
        // between buying and payment still records the bought one.
        m_nLibaoData = new LimitcuLiBao(RechargeType.LimitLiBao, m_nCacheBuyActivityID);
        m_nLibaoData.ChenkPay_Succesed();

        // Adds the record only when RechargeModel has none for that ID, so repeated pay success
        // events do not create duplicates.
        if (RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCacheBuyActivityID) == null)
        {
            RechargeModel.Instance.AddLimitcuLibaoData(m_nLibaoData);
        }
        
        CheckShowTime(); 
    }

    private void OnGetTencentQSuccess(params object[] args)
    {
        // The balance text is the first argument; a null or empty argument list leaves the display
        // unchanged.
        if (args == null || (args != null && args.Length == 0))
        {
            return;
        }
        string info = (string)args[0];
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", info);

        GameUtils.DelayFrameExcute(1, () =>
        {
            m_rectTecentCoin.sizeDelta = new Vector2(
                m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }
    #endregion

    #region Click
    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeGiftView,null);
    }

    private void OnBtnBuyClick()
    {
        // A grayed button means a cooldown is running, so only a tip is shown.
        if (m_btnBuy.IsGray)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"), Lang.get("Common_Title"), "", Lang.get("Common_Sure"), 0);
            return;
        }
        if (!Main.Inst.IsShowTecentCoin)
        {
            m_nCacheBuyActivityID = m_nCurData.ActivityId.ToString();
            LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
        }
        else
        {
            // In coin mode the balance must cover Amount times ten, e.g. Amount "6" needs at least
            // 60; otherwise the player is offered the SDK top-up.
            if (PlayerModel.Inst.GetTecentCoin() >=
                GameUtils.Str2Float(m_nCurData.Good.Amount)*10)
            {
                m_nCacheBuyActivityID = m_nCurData.ActivityId.ToString();
                LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
            }
            else
            {
                PopViewManager.Instance.ShowConfirmView(
                            Lang.get("Recharge_TecentNotEnough"), "", "",
                            (arg) =>
                            {
                                SDKHandler.inst.SendSDKMsg("buyTencent");
                            }
                            , null, 0);
            }
        }
    }

    private void OnBtnLeftClick()
    {
        // The list is fetched again and the position recomputed from the shown gift, so paging
        // steps from the gift on screen even if the list changed order.
        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);
        m_nCurIndex--;

        RefreshAll();
    }

    private void OnBtnRightClick()
    {
        m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        // If the shown gift is no longer in the fresh list, IndexOf gives -1 and this steps to the
        // first entry.
        m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);
        m_nCurIndex++;

        RefreshAll();
    }

    private void OnTimer()
    {
        if (m_nCurData != null)
        {
            // Seconds left until the gift ends, e.g. EndTime 1000 seconds ahead shows that
            // remainder on each tick.
            long rTime = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
            if (rTime > 0)
            {
                m_txtTime.text = string.Format("{0}", GameUtils.ConvertSecondSTo_h_m_s(rTime));
            }
            else
            {
                Log.Warning("The ActivityData End!");
                m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
                // Cleared so refreshInfo selects a gift again from the fresh list at the kept
                // index, clamped to its end.
                m_nCurData = null;
                if (m_nAllDatas.Count == 0)
                {
                    OnBtnCloseClick();
                    return;
                }
                RefreshAll();
            }
            CheckShowTime();
        }
    }
    #endregion
}
