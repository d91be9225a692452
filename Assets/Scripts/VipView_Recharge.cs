/*
 * Builds the recharge tab of the VIP view. There is one SpecRechargeItem per normal recharge good,
 * each cloned from an item template under the scroll grid and bound to its own button. Each row
 * picks its price text, tag image, mask and description from the good's type, first-double flag
 * and end time, and from a spring red-packet activity. Clicking a row sends a purchase. The
 * constructor subscribes to the across-day event so rows are re-initialised when the day changes,
 * and Hide removes that subscription.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;

public class VipView_Recharge
{
	/// <summary>
	/// Wraps one cloned row. The constructor finds the children by path and wires the row's own
	/// button; Init can then be called again and again with new goods.
	/// </summary>
	class SpecRechargeItem
	{
		private GameObject m_objItem;
        private ItemPref m_kItem;
        private Text m_txtName;
		private Text m_txtDesc;
		private Text m_txtCost;
		private AorImage m_imgTag;
		private AorButton m_btnItem;
		private GameObject m_objMask;

		private Json_Goods m_nGood;

		public SpecRechargeItem(GameObject obj)
		{
			m_objItem = obj;
            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "Item", true);
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Item/nameBG/Text", true);
            m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Txt_Desc", true);
			m_txtCost = GameUtils.GetChild<Text>(m_objItem, "Txt_Cost", true);
			m_imgTag = GameUtils.GetChild<AorImage>(m_objItem, "Img_Tag", true);
			m_objMask = GameUtils.GetChild(m_objItem, "Mask", true);
			m_btnItem = m_objItem.GetComponent<AorButton>();
			m_btnItem.onClick.AddListener(OnBtnItemClick);
		}

		public void Init(Json_Goods config)
		{
			m_nGood = config;

            m_kItem.SetData(config);
            m_txtName.text = config.Name;
			// In the default mode the price is the raw amount. With IsShowTecentCoin set, it is
			// the amount times ten, so "6" becomes 60.
			if(Main.Inst.IsShowTecentCoin == false)
			{
				m_txtCost.text = Lang.get("Recharge_Unit_Simple", config.Amount);
			}
			else
			{
				float tecCoin = GameUtils.Str2Float(config.Amount) * 10;
				m_txtCost.text = Lang.get("Recharge_TecentCoin", tecCoin);
			}

            // The first-recharge tag takes priority over the recommend tag. It shows while the
            // good doubles on first purchase and has not been bought yet (BuyCount 0 or less).
            if (config.IsFirstDouble && config.BuyCount <= 0)
            {
                m_imgTag.gameObject.SetActive(true);
                m_imgTag.LoadImage("Ui/Activity/Activity2_RGB", "FirstRecharge");
            }
            else if (config.GroomType == 1)
			{
				m_imgTag.gameObject.SetActive(true);
				m_imgTag.LoadImage("Ui/Activity/Activity2_RGB", "Recommend");
			}
			else
			{
				m_imgTag.gameObject.SetActive(false);
			}

			// The mask is shown only in this case, and every other good hides it again, since rows
			// are reused.
			if(config.Type == 1 && config.EndTime == -1)//终身月卡
			{
				m_objMask.SetActive(true);
			}
			else
			{
				m_objMask.SetActive(false);
			}

			if(config.Type == 1)//月卡
			{
				// Month cards read their diamond count from the second award entry of the card
				// config. A day count of 0 selects the texts with no duration; otherwise the text
				// depends on the card's end time.
				MonthCardConfig conf = RechargeModel.Instance.GetMonthCardConfig(config.ID);
				int diamond = GameUtils.Str2Int(conf.award[1]);
				if(conf.day == 0)
				{
					if(config.EndTime == -1)
					{
						m_txtDesc.text = Lang.get("Recharge_Card_Desc_4", config.Name, diamond);
					}
					else
					{
						m_txtDesc.text = Lang.get("Recharge_Card_Desc_2", config.Rate, diamond);
					}
				}
				else
				{
					// An end time of 0 or in the past shows the full-duration text with conf.day.
					// Otherwise the text shows GetDayToSpecTime's result plus one, so a result of
					// 4 is shown as 5.
					if(config.EndTime == 0 || config.EndTime <= TimeKit.GetNowUnixTime())
					{
						m_txtDesc.text = Lang.get("Recharge_Card_Desc_1", config.Rate, diamond, conf.day);
					}
					else if(config.EndTime > TimeKit.GetNowUnixTime())
					{
                        int day = GameUtils.GetDayToSpecTime(config.EndTime);
                        m_txtDesc.text = Lang.get("Recharge_Card_Desc_3", config.Name, diamond, day+1);
                    }
				}
			}
			else
			{
                //首次双倍
                if (config.IsFirstDouble && config.BuyCount <= 0)
                {
                    m_txtDesc.text = Lang.get("Recharge_Desc_1", config.Rate);
                }
				else//普通售价描述
				{
                    m_txtDesc.text = config.Desc1;
				}

                // While the spring red-packet activity is open and its state is not CLOSE, the
                // good's third description is appended on a new line.
                bool isActive = ActivityModel.Inst.IsActivityOpen(ActivityType.active_spring_red_packet);
                if (isActive)
                {
					RedPackActivityData redPackActivityData = ActivityModel.Inst.GetActivityByScriptName(ActivityType.active_spring_red_packet) as RedPackActivityData;
					if (redPackActivityData != null && redPackActivityData.State != (int)RedPackActivityState.CLOSE)
						m_txtDesc.text += "\n" + config.Desc3;
				}
			}

			// Visibility is taken from the config on every Init, so a reused row can become hidden
			// again.
			if(config.IsVisible)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		private void OnBtnItemClick()
		{
			// Outside IsShowTecentCoin mode the purchase is sent directly. In that mode the
			// player's coin balance must cover the amount × 10, the same figure shown as the
			// price. Otherwise a confirm dialog appears, and its callback sends the SDK message
			// "buyTencent".
			if(Main.Inst.IsShowTecentCoin == false)
			{
				RechargeModel.Instance.SendBuyItem(m_nGood);
			}
			else
			{
				if(PlayerModel.Inst.GetTecentCoin() >= (GameUtils.Str2Float(m_nGood.Amount) * 10))
				{
					RechargeModel.Instance.SendBuyItem(m_nGood);
				}
				else//提示充值
				{
					PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "", 
					        arg =>{
								SDKHandler.inst.SendSDKMsg("buyTencent");
					});
				}
			}
		}

		public void Show()
		{
			m_objItem.SetActive(true);
		}

		public void Hide()
		{
			m_objItem.SetActive(false);
		}
	}

    private GameObject m_objWgt;

    private VIPView m_kVipView;
    private RectTransform m_rectPanel;
	private GameObject m_objGrid;
	private RectTransform m_rectGrid;
	private GameObject m_objItemTemp;
	private GameObject m_objGridCard;
	private GameObject m_objCardTemp;
    private AorButton m_btnVip;

    private List<SpecRechargeItem> m_kCardList = new List<SpecRechargeItem>();
	/// <summary>
	/// Rows for normal goods, indexed like the data list from RechargeModel.
	/// </summary>
	private List<SpecRechargeItem> m_kItemList = new List<SpecRechargeItem>();

    public VipView_Recharge(GameObject obj, VIPView kVipView)
	{
        m_objWgt = obj;
        m_kVipView = kVipView;
        m_btnVip = GameUtils.GetChild<AorButton>(m_objWgt, "VipBtn", true);
        m_btnVip.onClick.AddListener(OnBtnVipClick);

        m_objItemTemp = GameUtils.GetChild(m_objWgt, "Item", true);
		m_rectPanel = GameUtils.GetChild(m_objWgt, "ScrollList/Grid", true).GetComponent<RectTransform>();

		m_objGrid = GameUtils.GetChild(m_objWgt, "ScrollList/Grid/Item", true);
		m_rectGrid = m_objGrid.GetComponent<RectTransform>();

		// Subscribing here means a day change re-runs Init on the rows; Hide removes this handler.
		Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, UpdateRedPack);

		Init();
	}

	public void Init()
	{
         List<Json_Goods> datas = RechargeModel.Instance.GetDatasByType(RechargeItemType.Normal);
		for(int i = 0; i < datas.Count; i++)
		{
			// A new row is cloned only when the list is shorter than the data, so repeated Init
			// calls reuse existing rows. Extra rows left from a longer earlier list are not
			// touched.
			if(m_kItemList.Count <= i)
			{
				GameObject newItemObj = GameUtils.addChild(m_objItemTemp, m_objGrid.transform, true);
				SpecRechargeItem newItem = new SpecRechargeItem(newItemObj);
				m_kItemList.Add(newItem);
			}

			m_kItemList[i].Init(datas[i]);
		}
	}

	private void UpdateRedPack(params object[] args)
	{
		// Re-runs Init on the existing rows with fresh data, so texts that depend on time (card
		// days, activity text) update. No rows are created here.
		List<Json_Goods> datas = RechargeModel.Instance.GetDatasByType(RechargeItemType.Normal);
		for(int i = 0; i < datas.Count; i++)
		{
			m_kItemList[i].Init(datas[i]);
		}
	}
		
	public void Show()
	{
        m_objWgt.SetActive(true);
	}

	public void Hide()
	{
        m_objWgt.SetActive(false);
		Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, UpdateRedPack);
	}

    /// <summary>
    /// Switches the parent VIP view's tab through ChangeTag.
    /// </summary>
    void OnBtnVipClick()
    {
		m_kVipView.ChangeTag();
    }
}
