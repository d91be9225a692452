/*
 * Drives a technology detail panel that shows either an idle view or an in-progress view for one
 * technology, both built from the model's current upgrade state. The constructor finds every child
 * widget by path and wires each button to a model request or a guide call. Each UpdateData
 * overload stores the technology id and level in m_nSid and m_nLv, then calls UpdateUpgradeState.
 * UpdateUpgradeState activates exactly one of the two sub-panels and fills it, reusing a pooled
 * list of cost rows cloned from a template. UpdateTime refreshes only the countdown, the progress
 * bar and the queue tip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TechnologyView_Info
{
	/// <summary>
	/// Root of the whole panel. The hide button only deactivates it, and each UpdateData call
	/// activates it again.
	/// </summary>
	GameObject m_objWgt;
	ItemPref m_kTechShow;
	Text m_txtName;
	Text m_txtDesc;
	GameObject m_objFreeTitle;
	Text m_txtUpgradingTip;
	AorImage m_imgUpgradingTip;

	Text m_txtBuidingReq;
	AorImage m_imgBuildingReq;
	GameObject m_objMaxLevel;
	GameObject m_objTempCost;

	GameObject m_objFree;
	AorButton m_btnUpgradeNow_Free;
	Text m_txtUpgradeNow_Free;
	AorButton m_btnUpgrade;
	Text m_txtUpgate_Time;

	GameObject m_objUpgrading;
	AorButton m_btnUpgradeNow_NotFree;
	AorButton m_btnUpgradeNow_ItemSpeed;
	Text m_btnUpgradeNow_NotFreeBtnWriting;
	/// <summary>
	/// rmb立刻升级当前的文本
	/// </summary>
	Text m_txtUpgradeNow_NotFree;
	AorButton m_btnCancel;
	Slider m_sldProgress;
	Text m_txtCurTime;

	AorButton m_btnHide;

	TechnologyModel m_kModel;
	/// <summary>
	/// Set by either UpdateData overload and read by every refresh and button handler. An
	/// UpdateData overload must run before UpdateUpgradeState or any click means anything.
	/// </summary>
	long m_nSid;
	int m_nLv;

    /// <summary> 仿兵装：默认情况下取消的位置（有道具强制免费） </summary>
    const float mHasItemCanclePos = -168.4f;
    /// <summary> 仿兵装：有道具情况下道具加速的位置 </summary>
    const float mHasItemItemSpeedPos = 22.8f;
    /// <summary> 仿兵装：有道具情况下 rmb加速的位置</summary>
    const float mHasItemRmbSpeedPos = 179f;

    /// <summary> 仿兵装：默认情况下取消的位置（无道具） </summary>
    const float mNoItemCanclePos = -108.5f;
    /// <summary> 仿兵装：无道具情况下 rmb加速的位置 </summary>
    const float mNoItemRmbSpeedPos = 120f;

    /// <summary>
    /// Pool of cost rows cloned from m_objTempCost. It grows to the largest cost count seen and
    /// never shrinks; surplus rows are hidden rather than destroyed.
    /// </summary>
    List<SpecCostItem> m_kCostList = new List<SpecCostItem>();

	/// <summary>
	/// All lookups are relative paths under obj, so the prefab hierarchy must match these strings
	/// exactly.
	/// </summary>
	public TechnologyView_Info(GameObject obj)
	{
		m_objWgt = obj;
		m_kModel = TechnologyModel.Instance;

		m_txtName = GameUtils.GetChild<Text>(m_objWgt, "Info/itemPos/Lbl_Name", true);
		m_txtDesc = GameUtils.GetChild<Text>(m_objWgt, "Info/itemPos/Lbl_Desc", true);
		m_kTechShow = GameUtils.GetChild<ItemPref>(m_objWgt, "Info/itemPos/TechPref", true);
		// The display type is set here, before any SetData call.
		m_kTechShow.PrefType = ItemPref.ItemPrefType.tech;

		m_txtBuidingReq = GameUtils.GetChild<Text>(m_objWgt, "Info/Free/ScrollList/Grid/Lbl_Building", true);
		m_txtUpgradingTip = GameUtils.GetChild<Text>(m_objWgt, "Info/Free/ScrollList/Grid/Lbl_Upgrading", true);
		// The tick/cross State images are children of their labels, so hiding a label also hides
		// its image.
		m_imgBuildingReq = GameUtils.GetChild<AorImage>(m_txtBuidingReq.gameObject, "State", true);
		m_imgUpgradingTip = GameUtils.GetChild<AorImage>(m_txtUpgradingTip.gameObject, "State", true);

        m_objFreeTitle = GameUtils.GetChild(m_objWgt, "Info/Free/Bg", true);
		m_objMaxLevel = GameUtils.GetChild(m_objWgt, "Info/Free/ScrollList/Lbl_MaxLevel", true);
		m_objTempCost = GameUtils.GetChild(m_objWgt, "Info/Free/ScrollList/Grid/TempCost", true);

		m_objFree = GameUtils.GetChild(m_objWgt, "Info/Free", true);
		m_btnUpgradeNow_Free = GameUtils.GetChild<AorButton>(m_objFree, "Btn_UpgradeImmediate", true);
		// The idle panel's instant button sends a request for this panel's technology. The
		// in-progress panel's instant button (wired below) finishes whatever upgrade is running
		// and passes no id.
		m_btnUpgradeNow_Free.onClick.AddListener(OnBtnUpgradeImmeditalyClick);
		m_btnUpgrade = GameUtils.GetChild<AorButton>(m_objFree, "Btn_Upgrade", true);
		m_btnUpgrade.onClick.AddListener(OnBtnUpgradeClick);
		m_txtUpgradeNow_Free = GameUtils.GetChild<Text>(m_objFree, "Btn_UpgradeImmediate/Cost", true);
		m_txtUpgate_Time = GameUtils.GetChild<Text>(m_objFree, "Btn_Upgrade/Cost", true);

		m_objUpgrading = GameUtils.GetChild(m_objWgt, "Info/Upgrade", true);
		m_btnUpgradeNow_NotFree = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_UpgradeImmediate", true);
		m_btnUpgradeNow_ItemSpeed = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_ItemUpgradeSpeed", true);
		m_btnUpgradeNow_ItemSpeed.onClick.AddListener (OnBtnUpgradeItemSpeedItem);
		m_btnUpgradeNow_NotFree.onClick.AddListener(OnBtnUpgradeImmediatelyCurTechClick);
		m_btnUpgradeNow_NotFreeBtnWriting = GameUtils.GetChild<Text>(m_objUpgrading, "Btn_UpgradeImmediate/Text", true);
		m_btnCancel = GameUtils.GetChild<AorButton>(m_objUpgrading, "Btn_Cancel", true);
		m_btnCancel.onClick.AddListener(OnBtnCancelClick);
		m_txtUpgradeNow_NotFree = GameUtils.GetChild<Text>(m_objUpgrading, "Btn_UpgradeImmediate/Cost", true);
		m_sldProgress = GameUtils.GetChild<Slider>(m_objUpgrading, "Sld_Progress", true);
		m_txtCurTime = GameUtils.GetChild<Text>(m_objUpgrading, "Sld_Progress/Txt_Time", true);

		m_btnHide = GameUtils.GetChild<AorButton>(m_objWgt, "closeBtn", true);
		m_btnHide.onClick.AddListener(OnBtnHideClick);
	}

	/// <summary>
	/// Progress is 1 minus remaining over total. For example, 30 seconds left of 120 gives a bar
	/// value of 0.75. The branch then mirrors UpdateUpgradeState: refresh the instant cost if this
	/// technology is the one upgrading, mark the queue busy if another one is, or mark it free if
	/// none is.
	/// </summary>
	public void UpdateTime()
	{
		m_txtCurTime.text = GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime());
		m_sldProgress.value = 1 - ((float)m_kModel.GetUpgradeRemainTime() / m_kModel.UpgradeSumNeedTime);
		if (m_kModel.CurUpgradeTechId != 0 && m_kModel.CurUpgradeTechId == m_nSid)
		{
			int needCost = m_kModel.GetUpgradeImmediatelyCost(m_nSid, m_nLv);
			// The two conditions are exact complements. With a free speed-up window of 300 and 200
			// seconds left, VIP players see no cost and a "free" label. With 400 seconds left they
			// see the cost and the paid-speed label.
			m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.TechnologyAcademy) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);

			m_btnUpgradeNow_NotFreeBtnWriting.text = BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.TechnologyAcademy) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime ? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
			m_txtUpgradeNow_NotFree.text = needCost.ToString();

			// The cost turns green when the bag check for item 90101 passes for needCost, and red
			// otherwise.
			if (BagManager.Inst.CheckItemCountEnough(90101L, needCost, false))
			{
				m_txtUpgradeNow_NotFree.color = Color.green;
			}
			else
			{
				m_txtUpgradeNow_NotFree.color = Color.red;
			}
		}
		else if (m_kModel.CurUpgradeTechId != 0)
		{
			// The queue tip lives on the idle panel, so these branches only matter while that
			// panel is visible.
			m_txtUpgradingTip.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("Technology_Queue", 0));
			m_imgUpgradingTip.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross", null);
		}
		else
		{
			m_txtUpgradingTip.text = Lang.get("Technology_Queue", 1);
			m_imgUpgradingTip.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw", null);
		}
	}

	/// <summary>
	/// Used for a technology the player already has. The name label shows level over maximum, for
	/// example "3/10".
	/// </summary>
	public void UpdateData(TechnologyData data)
	{
		m_objWgt.SetActive(true);

		m_kTechShow.SetData(data, false, false);
		m_kTechShow.SetSelect(false);

		m_nSid = data.Sid;
		m_nLv = data.Lv;
		m_txtName.text = string.Format("{0}/{1}", data.Lv, data.MaxLv);
		m_txtDesc.text = TechnologyModel.Instance.GetUpgradeDesc(data.BaseData, data.Lv);

        UpdateUpgradeState();
	}
	/// <summary>
	/// Used for a technology that is not researched yet, so the level is fixed at 0 and the label
	/// reads like "0/10".
	/// </summary>
	public void UpdateData(TechnologyConfig data)
	{
		m_objWgt.SetActive(true);

		m_kTechShow.SetData(data, false, false);
		m_kTechShow.SetSelect(false);

		m_nSid = data.id;
		m_nLv = 0;
		m_txtName.text = string.Format("{0}/{1}", 0, data.maxLv);
		m_txtDesc.text = TechnologyModel.Instance.GetUpgradeDesc(data, 0);

        UpdateUpgradeState();
	}

    /// <summary>
    /// The in-progress view is chosen only when the model's running upgrade id is nonzero and
    /// equals m_nSid. Every other case gets the idle view, including another technology occupying
    /// the queue.
    /// </summary>
    public void UpdateUpgradeState()
    {
        if (m_kModel.CurUpgradeTechId != 0 && m_kModel.CurUpgradeTechId == m_nSid)
        {
            m_objFree.SetActive(false);
            UpdateTime();
            m_objUpgrading.SetActive(true);
            // Only x positions change, and y is kept. When a speed item is available, three
            // buttons sit at 179 (instant), 22.8 (item) and -168.4 (cancel). Without one, the item
            // button is hidden and the other two move to 120 and -108.5.
            if (BagManager.Inst.HasRelativeSpeedItem(BuildingSpeedOnType.BuildingFunction, BuildingSID.TechnologyAcademy))
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(true);
                //立刻完成
                RectTransform r = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                r.anchoredPosition = new Vector2(mHasItemRmbSpeedPos, r.anchoredPosition.y);
                //道具
                RectTransform r2 = m_btnUpgradeNow_ItemSpeed.GetComponent<RectTransform>();
                r2.anchoredPosition = new Vector2(mHasItemItemSpeedPos, r2.anchoredPosition.y);
                //取消
                RectTransform r3 = m_btnCancel.GetComponent<RectTransform>();
                r3.anchoredPosition = new Vector2(mHasItemCanclePos, r3.anchoredPosition.y);
            }
            else
            {
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(false);
                //立刻完成
                RectTransform r = m_btnUpgradeNow_NotFree.GetComponent<RectTransform>();
                r.anchoredPosition = new Vector2(mNoItemRmbSpeedPos, r.anchoredPosition.y);
                //取消
                RectTransform r3 = m_btnCancel.GetComponent<RectTransform>();
                r3.anchoredPosition = new Vector2(mNoItemCanclePos, r3.anchoredPosition.y);
            }

            // This repeats the cost and label logic from UpdateTime so the panel is correct at the
            // moment it switches, before any timer tick.
            int needCost = m_kModel.GetUpgradeImmediatelyCost(m_nSid, m_nLv);
            m_txtUpgradeNow_NotFree.text = needCost.ToString();
            m_txtUpgradeNow_NotFree.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.TechnologyAcademy) || m_kModel.GetUpgradeRemainTime() > MSGQuequeManager.Inst.VipCanFreeSpeedTime);
            m_btnUpgradeNow_NotFreeBtnWriting.text = BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.TechnologyAcademy) && m_kModel.GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime ? Lang.get("Common_Free") : Lang.get("Common_RMBSpeed");
            if (BagManager.Inst.CheckItemCountEnough(90101L, needCost, false))
            {
                m_txtUpgradeNow_NotFree.color = Color.green;
            }
            else
            {
                m_txtUpgradeNow_NotFree.color = Color.red;
            }

            int needTime = m_kModel.GetUpgradeNeedTime(m_nSid, m_nLv);
            TechnologyData data = m_kModel.TechnoligyList[m_nSid];

            m_txtCurTime.text = GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime());
        }
        else
        {
            m_objFree.SetActive(true);
            m_objUpgrading.SetActive(false);
            // The instant cost is computed for the current level, and the time label shows the
            // normal duration for the same step.
            int needCost = m_kModel.GetUpgradeImmediatelyCost(m_nSid, m_nLv);
            m_txtUpgradeNow_Free.text = needCost.ToString();
            if (BagManager.Inst.CheckItemCountEnough(90101L, needCost, false))
            {
                m_txtUpgradeNow_Free.color = Color.green;
            }
            else
            {
                m_txtUpgradeNow_Free.color = Color.red;
            }

            int needTime = m_kModel.GetUpgradeNeedTime(m_nSid, m_nLv);
            m_txtUpgate_Time.text = GameUtils.GetTimeDesc(needTime);

            TechnologyConfig config = m_kModel.GetConfig(m_nSid);
            // Both upgrade buttons need a config and a level below its maximum. With maxLv 10 and
            // level 10 they are hidden; with level 9 they are shown.
            if ((config != null) && (config.maxLv > m_nLv))
            {
                m_btnUpgradeNow_Free.gameObject.SetActive(true);
                m_btnUpgrade.gameObject.SetActive(true);
            }
            else
            {
                m_btnUpgradeNow_Free.gameObject.SetActive(false);
                m_btnUpgrade.gameObject.SetActive(false);
            }
            UpgradeRes(config);
        }
    }

    /// <summary>
    /// Fills the lower part of the idle panel. At max level it shows only the max-level label and
    /// hides the title, queue tip, cost rows and building requirement.
    /// </summary>
    private void UpgradeRes(TechnologyConfig config)
    {
        bool maxLevel = m_kModel.IsReachMaxLevel(m_nSid);
        m_objMaxLevel.SetActive(maxLevel);
        m_objFreeTitle.SetActive(!maxLevel);
        m_txtUpgradingTip.gameObject.SetActive(!maxLevel);
        if (m_kModel.CurUpgradeTechId != 0)
        {
            m_txtUpgradingTip.text = string.Format("<color=#fa4e4d>{0}</color>", Lang.get("Technology_Queue", 0));
            m_imgUpgradingTip.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross", null);
        }
        else
        {
            m_txtUpgradingTip.text = Lang.get("Technology_Queue", 1);
            m_imgUpgradingTip.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw", null);
        }
        if (!maxLevel)
        {
            // Each cost entry is a pair of resource type and amount. A missing array counts as
            // zero entries, which hides every pooled row.
            long[][] costArray = TechnologyModel.Instance.GetUpgradeCost(config.id, m_nLv);
            int num = 0;
            if (costArray != null)
                num = costArray.Length;

            for (int i = 0; i < num; i++)
            {
                // If the pool is shorter than the entry count, new rows are cloned here. For
                // example, 2 costs with 1 pooled row adds one clone; 2 costs with 3 pooled rows
                // hides the third row in the loop below.
                if (m_kCostList.Count <= i)
                {
                    // The clone is placed next to the template, under the same parent, so the grid
                    // lays it out.
                    GameObject obj = GameUtils.addChild(m_objTempCost, m_objTempCost.transform.parent, true);
                    SpecCostItem cost = new SpecCostItem(obj);
                    m_kCostList.Add(cost);
                }

                m_kCostList[i].UpdateData((ResType)costArray[i][0], costArray[i][1]);
                
            }
            for (int i = num; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].HideItem();
            }
            int nowBuilgLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy);
            int techNeedBulidingLv = m_kModel.GetUpgradeNeedLv(config, m_nLv);
            // When the academy level meets the requirement, the requirement line is hidden.
            // Otherwise it is shown in red with a cross. For example, academy level 5 against a
            // requirement of 6 shows the line.
            if (nowBuilgLv >= techNeedBulidingLv)
            {
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw", null);
                m_txtBuidingReq.text = Lang.get("Armament_NeedLv", techNeedBulidingLv);
                m_txtBuidingReq.gameObject.SetActive(false);
            }
            else
            {
                m_txtBuidingReq.gameObject.SetActive(true);
                m_imgBuildingReq.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross", null);
                m_txtBuidingReq.text = string.Format("<color=#fa4e4d>{0}</color>",Lang.get("Technology_NeedLv", techNeedBulidingLv));
            }
        }
        else
        {
            for (int i = 0; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].HideItem();
            }
            m_txtBuidingReq.gameObject.SetActive(false);
        }
    }

	private void OnBtnUpgradeImmeditalyClick()
	{
		// Sends an instant upgrade request for the displayed technology. The panel does not
		// refresh itself here; it shows new state only when UpdateData or UpdateUpgradeState is
		// called again.
		m_kModel.SendUpgradeImmediately(m_nSid);
	}

	private void OnBtnUpgradeClick()
	{
		// Requests a normal timed upgrade for the displayed technology.
		m_kModel.SendUpgrade(m_nSid);
	}

	private void OnBtnUpgradeImmediatelyCurTechClick()
	{
		// Finishes the running upgrade, not necessarily chosen by m_nSid, using the model's own
		// current id.
		m_kModel.SendGoldUpgradeFinish();
	}
	private void OnBtnUpgradeItemSpeedItem()
	{
		// Opens the shared speed-up flow for the academy with item speed-up, instead of acting
		// directly.
		FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.TechnologyAcademy, BuildingSpeedUseType.ItemSpeed,BuildingSpeedOnType.BuildingFunction);
	}
	private void OnBtnCancelClick()
	{
		// Cancels the model's running upgrade.
		m_kModel.SendCancelUpgrade();
	}

	private void OnBtnBuildingReqClick()
	{
		// Sends the player to the academy building upgrade.
		FunctionGuide.Instance.GuideBuildingUpgrade(BuildingSID.TechnologyAcademy);
	}

	private void OnBtnHideClick()
	{
		// Hides without clearing m_nSid or m_nLv, so the next UpdateData call fully repaints the
		// panel.
		m_objWgt.SetActive(false);
	}

    /// <summary>
    /// Wraps one cloned cost row: icon, amount label and a tick or cross showing whether the player
    /// has enough.
    /// </summary>
    class SpecCostItem
    {
        GameObject m_objItem;
        Text m_txtCost;
        AorImage m_imgIcon;
        AorImage m_imgState;
        public SpecCostItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtCost = GameUtils.GetChild<Text>(m_objItem, "Lbl_Name", true);
            m_imgIcon = GameUtils.GetChild<AorImage>(m_objItem, "Image", true);
            m_imgState = GameUtils.GetChild<AorImage>(m_objItem, "State", true);
        }
        /// <summary>
        /// An amount equal to the player's holding counts as enough. For example, holding 500
        /// against a cost of 500 shows a tick, while holding 499 shows a cross and a red amount.
        /// </summary>
        public void UpdateData(ResType type, long num)
        {
            string iconStr = GameUtils.GetResSpriteNameByType_2(type);
            m_imgIcon.LoadImage("Ui/Common_New/Common_New_RGB", iconStr, null);
            string name1 = GameUtils.GetResChineseNameByType(type);
            long have = PlayerModel.Inst.GetCoinCount(type);
            m_imgState.gameObject.SetActive(true);
            if (have < num)
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Cross", null);
                m_txtCost.text = string.Format("{0}：<color=#fa4e4e>{1}</color>", name1, num);
            }
            else
            {
                m_imgState.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Draw", null);
                m_txtCost.text = string.Format("{0}：{1}", name1, num);
            }
            // The row is activated on every update because HideItem may have turned it off during
            // an earlier refresh.
            m_objItem.SetActive(true);
        }
        public void HideItem()
        {
            m_objItem.SetActive(false);
        }
        void OnBtnAddClick()
        {
        }
    }
}
