/*
 * Shows the month card shop window with two card slots, each a SpecCard bound to one goods entry
 * from RechargeModel. UpdateView binds the goods in order, both on start and whenever
 * Recharge_MonthCardUpdate fires. A one-second timer and the pay_success event refresh each card's
 * buy button from RechargeModel's LimitcuLiBao records. A card whose period is running shows a
 * claim button, and otherwise a buy button. When recharge is open and TecentCoin mode is on, a
 * coin balance widget is loaded asynchronously, and prices and purchases use that coin at ten per
 * unit of the goods amount.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using YoukiaCore;

public class MonthCardView:YoukiaUnity.GUI.GuiTreeController
{
	private AorButton m_btnClose;
	private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kAorWindow;
    private GameObject m_objTecentCoin;
    private AorButton m_btnTecentCoin;
    private RectTransform m_rectTecentCoin;
    private Text m_txtTecentCoin;
    private AorRawImage m_imgVip;
    /// <summary>
    /// Goods ID of the last purchase sent. A card's buy button sets it, and ChenkGouMaiSuccesed
    /// reads it when pay_success arrives.
    /// </summary>
    private string m_nCacheBuyActivityID;
    private AorImage npcIcon;

    /// <summary>
    /// Two slots, bound to the children named "1" and "2".
    /// </summary>
    private SpecCard[] m_kCards = new SpecCard[2];

    /// <summary>
    /// One card slot: shows a goods entry, handles its buy and claim buttons, and reports purchases
    /// to the parent through m_nCacheBuyActivityID.
    /// </summary>
    private class SpecCard
    {
        private GameObject m_objItem;
        private MonthCardView m_parent;
        private Text m_txtTitle;
        private Text m_txtGold_1; 
        private Text m_txtGold_2; 
        private Text m_txtTime;
        private AorButton m_btnBuy;
        private AorButton m_btnGet;

        private Json_Goods m_nGoodData;

        public SpecCard(GameObject obj,MonthCardView parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_txtTitle = GameUtils.GetChild<Text>(m_objItem, "Title/Text");
            m_txtGold_1 = GameUtils.GetChild<Text>(m_objItem, "Txt_Gold_1");
            m_txtGold_2 = GameUtils.GetChild<Text>(m_objItem, "Txt_Gold_2");
            m_txtTime = GameUtils.GetChild<Text>(m_objItem, "Txt_Time");
            m_btnBuy = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Buy");
            m_btnBuy.onClick.AddListener(OnBtnBuyClick);
            m_btnGet = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Get");
            m_btnGet.onClick.AddListener(OnBtnGetClick);
        }

        /// <summary>
        /// Buy is grayed while RechargeModel holds a LimitcuLiBao record for this goods ID;
        /// ChenkGouMaiSuccesed adds such a record after a payment.
        /// </summary>
        public void OnTimer()
        {
            LimitcuLiBao data = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.MonthCard, m_nGoodData.ID);

            if (data != null)
            {
                m_btnBuy.SetGray(true);
            }
            else
            {
                m_btnBuy.SetGray(false);
            }
        }

        /// <summary>
        /// Safe to call again with the same goods, as OnBtnGetClick does, to refresh the texts and
        /// buttons.
        /// </summary>
        public void Init(Json_Goods goodData)
        {
            m_nGoodData = goodData;

            MonthCardConfig config = RechargeModel.Instance.GetMonthCardConfig(goodData.ID);

            if (!Main.Inst.IsShowTecentCoin)
            {
                m_txtTitle.text = string.Format("{0} {1}{2}", config.name, config.price, Lang.get("Recharge_Unit"));
            }
            else
            {
                // Coin mode prices at ten coins per unit of Amount: an Amount of "30" shows 300.
                float value = GameUtils.Str2Float(goodData.Amount) * 10;
                m_txtTitle.text = string.Format("{0} {1}{2}", config.name, value, Lang.get("Recharge_TecentCoin_Unit"));
            }
			m_txtGold_1.text = config.awardRmb.ToString();

			// award[1] is the count shown in the second gold text.
			int itemID = GameUtils.Str2Int(config.award[0]);
            int itemNeedCount = GameUtils.Str2Int(config.award[1]);

            m_txtGold_2.text = itemNeedCount.ToString();

            m_txtTime.text = RechargeModel.Instance.GetMonthCardTimeDesc(goodData);

            // An EndTime of -1 or one later than now counts as an active card: buy hides and claim
            // shows, grayed and disabled once IsGetAward is set. Otherwise only buy shows.
            if (m_nGoodData.EndTime == -1 || (m_nGoodData.EndTime != -1 && m_nGoodData.EndTime > TimeKit.GetNowUnixTime()))
            {
                m_btnBuy.gameObject.SetActive(false);

                m_btnGet.gameObject.SetActive(true);
                if (m_nGoodData.IsGetAward)
                {
                    m_btnGet.SetGrayWithInteractable(true);
                }
                else
                {
                    m_btnGet.SetGrayWithInteractable(false);
                }
            }
            else
            {
                m_btnBuy.gameObject.SetActive(true);
                m_btnGet.gameObject.SetActive(false);
            }
        }

        private void OnBtnGetClick()
        {
            
            // Runs Init again when the claim request answers, so the claim button picks up the new
            // state.
            RechargeModel.Instance.SendGetMonthCardAward(m_nGoodData.ID, delegate
            {
                Init(m_nGoodData);
            });
        }

        private void OnBtnBuyClick()
        {
            // Same record check as OnTimer: an existing record blocks buying and shows a tip
            // instead.
            LimitcuLiBao data = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.MonthCard, m_nGoodData.ID);

            if (data != null)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"),Lang.get("Common_Title"), "", Lang.get("Common_Sure"), 0L, null);
                return;
            }

            if (!Main.Inst.IsShowTecentCoin)
            {
                // Cached on the parent before sending, so ChenkGouMaiSuccesed knows which goods
                // was paid for.
                m_parent.m_nCacheBuyActivityID = m_nGoodData.ID;
                RechargeModel.Instance.SendBuyItem(m_nGoodData);
            }
            else
            {
                // Example: an Amount of "30" needs a balance of at least 300. With less, a confirm
                // dialog offers the SDK "buyTencent" message instead of buying.
                if (PlayerModel.Inst.GetTecentCoin() >= GameUtils.Str2Float(m_nGoodData.Amount) * 10)
                {
                    m_parent.m_nCacheBuyActivityID = m_nGoodData.ID;
                    RechargeModel.Instance.SendBuyItem(m_nGoodData);
                }
                else
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "", delegate (object[] arg)
                    {
                        SDKHandler.inst.SendSDKMsg("buyTencent");
                    });
                }
            }
        }
    }

    // Use this for initialization
    protected override void Initialization()
    {
        base.Initialization();

        m_kAorWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();

        npcIcon = transform.Find("Background/npcIcon").GetComponent<AorImage>();
        npcIcon.LoadImage("Textures/NPC/bg_shop2_RGB", "bg_shop2_RGB", null, "Textures/NPC/bg_shop2_Mat");

        // Slot i is bound to the child named i + 1.
        for (int i = 0; i < 2; i++)
        {
            GameObject obj = GameUtils.GetChild(gameObject, (i + 1).ToString());
            SpecCard card = new SpecCard(obj,this);   
            m_kCards[i] = card;
        }

        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        Main.Inst.GlobalEvent.AddEvent(eName.Recharge_MonthCardUpdate, OnReceiveCardUpdate);

        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            // The coin widget loads asynchronously, so the callback can run after the window is
            // gone.
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("TSUprefabs/Common/TecentCoin", delegate (object obj)
            {
                if (obj == null)
                {
                    return;
                }

                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so the loaded object is destroyed rather than parented to a dead window.
                if (this == null)
                {
                    GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }

                FrameWork.FResourceRefKeeper keeper = obj as FrameWork.FResourceRefKeeper;

                keeper.transform.SetParent(transform, false);

                m_objTecentCoin = keeper.gameObject;
                m_objTecentCoin.SetActive(false);

                // These two subscriptions exist only in this mode and only after the load;
                // OnDestroy removes GetTencentQSuccess under the same condition.
                Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);

                // The SDK's answer to "selectMoney" arrives through GetTencentQSuccess.
                SDKHandler.inst.SendSDKMsg("selectMoney");

                UpdateTecentInfo();
            });
        }

        // Runs without waiting for the coin widget, which loads on its own.
        UpdateView();
        TimerManager.AddTimer(1f, OnTimer);
    }

    /// <summary>
    /// Undoes the event subscriptions and the one-second timer that Initialization set up.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_MonthCardUpdate, OnReceiveCardUpdate);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);

        TimerManager.RemoveTimer(OnTimer);

        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
        }
    }

    /// <summary>
    /// Records the paid goods in RechargeModel unless a record for that ID already exists, then
    /// refreshes the buy buttons at once instead of waiting for the timer.
    /// </summary>
    private void ChenkGouMaiSuccesed(params object[] args)
    {
        LimitcuLiBao data = new LimitcuLiBao(RechargeType.MonthCard, m_nCacheBuyActivityID);
        data.ChenkPay_Succesed();

        if (RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.MonthCard, m_nCacheBuyActivityID) == null)
        {
            RechargeModel.Instance.AddLimitcuLibaoData(data);
        }

        this.OnTimer();
    }

    void OnTimer()
    {
        for (int i = 0; i < m_kCards.Length; i++)
        {
            m_kCards[i].OnTimer();
        }
    }

    private void OnReceiveCardUpdate(params object[] args)
    {
        UpdateView();
    }

    /// <summary>
    /// Goods are bound to slots in list order: the first goods to slot "1" and the second to slot
    /// "2".
    /// </summary>
    void UpdateView()
    {
        List<Json_Goods> goodList = RechargeModel.Instance.GetDatasByType(RechargeItemType.Card);

        for (int i = 0; i < goodList.Count; i++)
        {
            m_kCards[i].Init(goodList[i]);
        }
    }

    /// <summary>
    /// Called only from the load callback, once m_objTecentCoin exists.
    /// </summary>
    void UpdateTecentInfo()
    {
        m_objTecentCoin.SetActive(true);

        m_btnTecentCoin = GameUtils.GetChild<AorButton>(gameObject, "TecentCoin/RechargeBtn");
        m_btnTecentCoin.onClick.AddListener(delegate ()
        {
            SDKHandler.inst.SendSDKMsg("buyTencent");
        });

        m_txtTecentCoin = GameUtils.GetChild<Text>(gameObject, "TecentCoin/Txt_Coin");
        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());

        m_rectTecentCoin = GameUtils.GetChild(gameObject, "TecentCoin/Img_Coin").GetComponent<RectTransform>();
        // Resizing waits a frame so the text's layout width reflects the new string. The coin
        // image becomes the text width plus 40, e.g. 120 gives 160.
        GameUtils.DelayFrameExcute(1, delegate ()
        {
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }

    /// <summary>
    /// args[0] is taken as the balance string; null or empty args are ignored.
    /// </summary>
    private void OnGetTencentQSuccess(params object[] args)
    {
        if (args == null || (args != null && args.Length == 0))
        {
            return;
        }

        string value = (string)args[0];

        m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", value);
        GameUtils.DelayFrameExcute(1, delegate ()
        {
            m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
        });
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonthCardView);
    }
}
