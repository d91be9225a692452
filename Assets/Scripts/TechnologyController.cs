/*
 * Builds the technology research tree screen. Initialization loads a column prefab, and inside
 * that load's callback it loads an info panel prefab. Only after both arrive does it subscribe to
 * global events, start a one-second timer and run the first UpdateList. UpdateList turns the
 * model's level-to-ids pairs into SpecColumn rows of SpecItem cells, reusing and hiding pooled
 * instances instead of destroying them. A cell click goes back through SelectSpecTech, which fills
 * the info panel and refreshes the highlight and the upgrading bar, while CurUpgradeTechId drives
 * the bar, the timer and the list height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FrameWork;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;

/// <summary>
/// 科技研究树界面Controller
/// </summary>
public class TechnologyController : YoukiaUnity.GUI.GuiTreeController
{
	//列表
	private ScrollRect m_scrollRect = null;
	private RectTransform m_rectScrollRect = null;
    /// <summary>
    /// Column views pooled by index: entry i shows m_nLvList[i], and entries beyond the level count
    /// are hidden rather than removed.
    /// </summary>
    private List<SpecColumn> m_kColumnList = new List<SpecColumn>();
    /// <summary>
    /// Inactive template that UpdateList clones for each new column; it is null until the first
    /// load callback has run.
    /// </summary>
    private GameObject m_objTempPref;
    private GameObject m_objPrefParent;
	private Text m_txtLv = null;
    /// <summary>
    /// Filled from the model's LvDic in Initialization, so later changes to LvDic are not seen
    /// here.
    /// </summary>
    private List<KeyValuePair<int,List<long>>> m_nLvList= new List<KeyValuePair<int,List<long>>>();//<Lv,List<Sidities since this Level>>

	//升级中
	private GameObject m_objUpgrading = null;
	private AorButton m_btnUpgradingInfo = null;
	private Slider m_sldUpgrading = null;
	private Text m_txtUpgradingTime = null;
	private Text m_txtUpgradingName = null;

	//info
	private GameObject m_objInfoParent = null;
	private GameObject m_objInfo = null;
	private TechnologyView_Info m_kInfo = null;

	private AorButton m_btnHide;//关闭界面按钮
    /// <summary>
    /// Id of the selected technology; 0 means nothing is selected yet, and UpdateList then falls
    /// back to the first id of the first level.
    /// </summary>
    private long m_nSelectId;
    /// <summary>
    /// Level of the selected technology, set to 0 when the player has no TechnologyData for it.
    /// </summary>
    private int m_nSelectLv;
    private TechnologyModel m_kModel;

    public override void OnAwake()
    {
        base.OnAwake();

        // The window root is recentred only when the common model reports that adaptation is
        // needed.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
		base.Initialization();
		
        m_kModel = TechnologyModel.Instance;

        // Copying the pairs into a List gives UpdateList index access, one column per entry, in
        // the same order.
        m_nLvList = new List<KeyValuePair<int, List<long>>>(m_kModel.LvDic);//从低到高
        m_objPrefParent = GameUtils.GetChild(this.gameObject, "Window#/ListPanel/ScrollList/Panel");

		//Upgrading
		m_objUpgrading = GameUtils.GetChild (gameObject, "Window#/Upgrading");
		m_btnUpgradingInfo = GameUtils.GetChild<AorButton> (m_objUpgrading, "Btn_Info");
		m_btnUpgradingInfo.onClick.AddListener (OnBtnShowInfoClick);
		m_sldUpgrading = GameUtils.GetChild<Slider>(m_objUpgrading, "Sld_Progress");
		m_txtUpgradingTime = GameUtils.GetChild<Text>(m_objUpgrading, "Sld_Progress/Txt_Time");
		m_txtUpgradingName = GameUtils.GetChild<Text>(m_objUpgrading, "Sld_Progress/Txt_Name");

		m_txtLv = GameUtils.GetChild<Text> (gameObject, "Window#/Lv/Txt_Level");

        m_btnHide = GameUtils.GetChild<AorButton>(this.gameObject, "Window#/closeBtn");
        m_btnHide.onClick.AddListener(CloseView);

        m_scrollRect = GameUtils.GetChild<ScrollRect>(this.gameObject, "Window#/ListPanel/ScrollList");
        m_rectScrollRect = m_scrollRect.GetComponent<RectTransform>();

        // The two loads are nested so that the info panel, the event hookup and the first
        // UpdateList happen only after the column template exists.
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("TSUprefabs/TechnologyView/TechnologyView_SpecColumn",
            (obj) =>
            {
                if (obj == null)
                {
                    return;
                }
                // Unity's overloaded equality makes a destroyed controller compare equal to null,
                // so a load that finishes after the window closed destroys the loaded instance
                // instead of parenting it to a dead object.
                if (this == null)
                {
                    GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }
                //Parse
                var objPref = obj as FResourceRefKeeper;
                objPref.transform.SetParent(m_objPrefParent.transform, false);
                m_objTempPref = objPref.gameObject;
                // The template stays inactive under the list parent, and only its clones are
                // shown.
                m_objTempPref.SetActive(false);

                //---Item Info---
                YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("TSUprefabs/TechnologyView/TechnologyView_Info",
                    (obj2) =>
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
                        //Parse

                        m_objInfoParent = GameUtils.GetChild(this.gameObject, "Window#/Info");
                        var objInfo = obj2 as FResourceRefKeeper;
                        objInfo.transform.SetParent(m_objInfoParent.transform, false);
                        m_objInfo = objInfo.gameObject;
                        m_objInfo.SetActive(false);
                        m_kInfo = new TechnologyView_Info(m_objInfo);

                        // Handlers are registered here, not in OnAwake, so none of them runs
                        // before m_kInfo, m_objInfo and m_objTempPref are set.
                        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.TechnologyView_Upgrade,OnReceiveUpdate);
                        YKApplication.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime,OnReceiveVipFreeReachUpdate);
						YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold);
						TimerManager.AddTimer(1f, UpdateTimer);
						UpdateList();
						// Button input is turned back on only after the first list fill.
						AorButton.IsDisableAllBtn = false;	//开启点击
                    });	//加载资源：TechnologyInfo
            });	//加载资源：TechnologyStateBtn

    }

    protected override void OnDestroy()
    {
		// Removes the same three handlers and the timer that the load callback added.
		YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.TechnologyView_Upgrade, OnReceiveUpdate);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime,OnReceiveVipFreeReachUpdate);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);
		TimerManager.RemoveTimer(UpdateTimer);
        base.OnDestroy();
    }

	/// <summary>
	/// 金钱变化:要重新update info
	/// </summary>
	private void UpdateGold(params object[] args)
	{
		// args[0] must be a ResType. Only Res_Rmb changes refresh the info panel's upgrade state,
		// and only while that panel is visible.
		ResType eRes = (ResType)args[0];
		if (eRes != ResType.Res_Rmb)
		{
			return;
		}
		if (m_objInfo.activeSelf)
		{
			m_kInfo.UpdateUpgradeState();
		}
	}

	/// <summary>
	/// 倒计时
	/// </summary>
	private void UpdateTimer()
	{
		// Runs once a second and does nothing while no research is in progress; otherwise it ticks
		// the info panel's time and the progress bar.
		if (m_kModel.CurUpgradeTechId == 0)
		{
			return;
		}
		if (m_objInfo.activeSelf)
		{
			m_kInfo.UpdateTime();
		}
		UpdataUpgradeState();
	}

    private void OnReceiveVipFreeReachUpdate(params object[] args)
    {
        // Only Technology queue notices rebuild the list; other queue types are ignored.
        MSGQueueType type = (MSGQueueType)args[0];
        if (type == MSGQueueType.Technology)
        {
            UpdateList();
        }
    }

    private void OnReceiveUpdate(params object[] args)
    {
		UpdateList ();
    }

    /// <summary>
    /// 科技列表刷新
    /// </summary>
    private void UpdateList()
    {
        // A non-zero PreSelectID on the model overrides the current selection once, and it is
        // cleared to 0 further down after use.
        if (m_kModel.PreSelectID != 0)
        {
            m_nSelectId = m_kModel.PreSelectID;
        }
        if (m_nSelectId == 0)
        {
            m_nSelectId = m_nLvList[0].Value[0];
        }

		//刷新List
		int nBuildingLv = BuildingManager.Inst.GetBuildingLv (BuildingSID.TechnologyAcademy);
		m_txtLv.text = Lang.get ("Common_Level", nBuildingLv);
		for (int i = 0; i < m_nLvList.Count; i++)
		{
			if (m_kColumnList.Count <= i)//Need add col
			{
				GameObject objItem = GameUtils.addChild(m_objTempPref, m_objPrefParent.transform);
				SpecColumn temp = new SpecColumn (objItem, this);
				m_kColumnList.Add (temp);
			}
			// A column is locked when the academy level is below its unlock level: at academy
			// level 5, the column keyed 6 is locked and the column keyed 5 is not.
			m_kColumnList [i].UpdateData (m_nLvList [i].Key, m_nLvList [i].Value, m_nSelectId, nBuildingLv < m_nLvList [i].Key);
		}
		//need hide col
		for (int i = m_nLvList.Count; i < m_kColumnList.Count; i++)
		{
			m_kColumnList [i].HideColumn ();
		}
		UpdateSelectItem(m_nSelectId);

        //刷新Info
        if (m_kModel.PreSelectID != 0 || m_objInfo.activeSelf)
        {
            SelectSpecTech(m_nSelectId);
        }
        m_kModel.PreSelectID = 0;

        //刷新研究状态
        if (m_kModel.CurUpgradeTechId != 0)
        {
            m_rectScrollRect.sizeDelta = new Vector2(m_rectScrollRect.sizeDelta.x, 440f);
        }
        else
        {
            m_rectScrollRect.sizeDelta = new Vector2(m_rectScrollRect.sizeDelta.x, 490f);
        }
    }

    private void UpdateSelectItem(long selectId)
    {
		for (int i = 0; i < m_kColumnList.Count; i++)
		{
			m_kColumnList[i].UpdateSelectItem(selectId);
		}
		// Every selection refresh also shows or hides the upgrading bar.
		ShowUpgradeState();
    }

	/// <summary>
	/// 选择特殊科技
	/// </summary>
    private void SelectSpecTech(long selectId)
	{
		m_nSelectId = selectId;
		//(解锁/未解锁) 所有属性、升级状态、特色描述、升级消耗
		if (m_kModel.TechnoligyList.ContainsKey (m_nSelectId))
		{
			TechnologyData data = m_kModel.TechnoligyList [m_nSelectId];
			m_kInfo.UpdateData (data);
			m_nSelectLv = data.Lv;
		}
		else
		{
			TechnologyConfig data = m_kModel.GetConfig (m_nSelectId);
			m_kInfo.UpdateData (data);
			m_nSelectLv = 0;
		}

		UpdateSelectItem(selectId);
	}
   
	/// <summary>
	/// 显示升级状态条
	/// </summary>
    private void ShowUpgradeState()
    {
        if (m_kModel.CurUpgradeTechId == 0)
        {
            m_objUpgrading.SetActive(false);
            return;
        }
        m_objUpgrading.SetActive(true);
        // The upgrading technology must be present in TechnoligyList, or this indexer throws.
        TechnologyData data = m_kModel.TechnoligyList[m_kModel.CurUpgradeTechId];
        m_txtUpgradingName.text = string.Format("{0} Lv.{1}", data.BaseData.name, data.Lv);
        UpdataUpgradeState();
    }

    private void UpdataUpgradeState()
    {
        m_txtUpgradingTime.text = GameUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime(), 3);
        // Progress is 1 minus remaining over total: with 30 s left of 120 s, the slider shows 1 -
        // 0.25 = 0.75. The float cast keeps the division from truncating to 0.
        m_sldUpgrading.value = 1 - (float)m_kModel.GetUpgradeRemainTime() / m_kModel.UpgradeSumNeedTime;
    }

    private void OnBtnShowInfoClick()
    {
        // The info button does nothing when no research is running.
        if (m_kModel.CurUpgradeTechId == 0)
        {
            return;
        }

        SelectSpecTech(m_kModel.CurUpgradeTechId);
    }

    /// <summary>
    /// One row per unlock level, holding a grid of SpecItem cells cloned from the row's own
    /// Grid/Item child.
    /// </summary>
    private class SpecColumn
    {
        public GameObject m_objItem;
        //列信息
        private TechnologyController m_parent;
        private Text m_txtLv_Unlocked;
        private Text m_txtLv_Locked;
        private GameObject m_objItemParent;
        private GameObject m_objItemTemp;
        //子项列表
        private List<SpecItem> m_kItemList = new List<SpecItem>();

        public SpecColumn(GameObject obj, TechnologyController parent)
        {
            m_objItem = obj;
            m_parent = parent;

            //List信息
            m_txtLv_Unlocked = GameUtils.GetChild<Text>(m_objItem, "Txt_Lv_Unlock");
            m_txtLv_Locked = GameUtils.GetChild<Text>(m_objItem, "Txt_Lv_Locked");
            m_objItemParent = GameUtils.GetChild(m_objItem, "Grid");
            m_objItemTemp = GameUtils.GetChild(m_objItem, "Grid/Item");
        }

        public void UpdateData(int unlockLv, List<long> idList, long selectId, bool bLocked)
        {
			m_objItem.name = unlockLv.ToString ();//可用于排序
            m_objItem.SetActive(true);
			if (bLocked)
            {
                m_txtLv_Locked.text = Lang.get("Common_UnlockLv", unlockLv);
                m_txtLv_Locked.gameObject.SetActive(true);
                m_txtLv_Unlocked.gameObject.SetActive(false);
            }
            else
            {
                m_txtLv_Unlocked.text = Lang.get("Common_UnlockLv", unlockLv);
                m_txtLv_Locked.gameObject.SetActive(false);
                m_txtLv_Unlocked.gameObject.SetActive(true);
            }

            for (int i = 0; i < idList.Count; i++)
            {
                // A cell is created only when the id list outgrows the pool, and surplus cells are
                // hidden in the next loop.
                if (i >= m_kItemList.Count)//补足
                {
                    GameObject objItem = GameUtils.addChild(m_objItemTemp, m_objItemParent.transform);
                    SpecItem temp = new SpecItem(objItem, m_parent);
                    m_kItemList.Add(temp);
                }
                // A cell is marked selected when its id equals selectId.
                m_kItemList[i].UpdateData(idList[i], idList[i] == selectId);
            }
            for (int i = idList.Count; i < m_kItemList.Count; i++)
            {
                m_kItemList[i].HideItem();
            }
        }

        public void HideColumn()
        {
            m_objItem.SetActive(false);
        }

		public void UpdateSelectItem(long sid)
		{
			for (int i = 0; i < m_kItemList.Count; i++)
			{
				m_kItemList[i].SetSelectMask(m_kItemList[i].m_nSid == sid);
			}
		}

		public void UpdateUpgradingMask(long sid)
		{
			for (int i = 0; i < m_kItemList.Count; i++)
			{
				m_kItemList[i].ShowUpgrading(m_kItemList[i].m_nSid == sid);
			}
		}

    }

	/// <summary>
	/// 每一项
	/// </summary>
	private class SpecItem
	{
		private GameObject m_objItem;
		//Item信息
		private TechnologyController m_parent;
		private ItemPref m_kTech;//Img_bg lock
		private GameObject m_objUpgrading;
		private GameObject m_objEnableStudyTip;

		/// <summary>
		/// Id of the shown technology. It is reset to 0 on hide so that a hidden cell is not
		/// matched by UpdateSelectItem.
		/// </summary>
		public long m_nSid;

		public SpecItem(GameObject obj, TechnologyController parent)
		{
			m_objItem = obj;
			m_parent = parent;

			//Item信息
			m_kTech = GameUtils.GetChild<ItemPref>(m_objItem, "TechPref");
            m_kTech.PrefType = ItemPref.ItemPrefType.tech;
			m_objUpgrading = GameUtils.GetChild(m_objItem, "Img_Upgrading");
			m_objEnableStudyTip = GameUtils.GetChild(m_objItem, "Img_EnableStudy");
		}

		/// <summary>
		/// (未解锁/已解锁未研究/已解锁研究)
		/// 点击操作。未解锁:Info。已解锁未研究:Info+数量。已解锁研究:我的Grid刷新
		/// </summary>
		public void UpdateData(long sid, bool bSelect)
		{
			m_objItem.name = sid.ToString();
            // Owned ids take the TechnologyData overload, and all other ids take the config
            // overload.
            if (TechnologyModel.Instance.TechnoligyList.ContainsKey(sid))
            {
                var data = TechnologyModel.Instance.TechnoligyList[sid];
                UpdateData(data, bSelect);
            }
			else
            {
                var data = TechnologyModel.Instance.GetConfig(sid);
                UpdateData(data, bSelect);
            }
		}

		private void UpdateData(TechnologyData data, bool bSelect)
		{
			// Owned technologies show their count, with no grey mask and no study tip.
			m_objItem.SetActive(true);
            m_nSid = data.Sid;
			m_kTech.SetData (data, false, false);
			// Naming the object by id lets OnItemClick recover the id from the clicked object's
			// name.
			m_kTech.gameObject.name = data.Sid.ToString();
			m_kTech.SetSelect (bSelect, false);
            m_kTech.SetClick(OnItemClick);
            m_kTech.ShowCount(true);
			m_kTech.ShowGaryMask (false);
			m_objEnableStudyTip.SetActive (false);
		}

		private void UpdateData(TechnologyConfig data, bool bSelect)
		{
			m_objItem.SetActive(true);
			m_nSid = data.id;
			// CheckEnableUpgrade decides between a grey, countless look and the study tip with a
			// zero-progress count, e.g. "0/10" when maxLv is 10.
			bool bCanEnableStudy = m_parent.m_kModel.CheckEnableUpgrade (data.id,false);
			m_kTech.SetData (data, false, false);
			m_kTech.gameObject.name = data.id.ToString();
			m_kTech.SetSelect (bSelect,false);
			m_kTech.SetClick(OnItemClick);
			if (bCanEnableStudy == false)
			{
				m_kTech.ShowGaryMask (true);
				m_kTech.ShowCount (false);
				m_objEnableStudyTip.SetActive (false);
			}
			else
			{
				m_kTech.ShowGaryMask (false);
				m_objEnableStudyTip.SetActive (true);
				m_kTech.SetCount(string.Format("{0}/{1}", 0, data.maxLv), TextAnchor.MiddleRight);
				m_kTech.ShowCount (true);
			}
		}

		public void ShowUpgrading(bool bUpgrading)
		{
			m_objUpgrading.SetActive (bUpgrading);
		}

		public void SetSelectMask(bool bSelect)
		{
			m_kTech.SetSelect (bSelect,false);
		}

		public void HideItem()
		{
			m_objItem.SetActive(false);
            // -
            m_nSid = 0;
		}

        private void OnItemClick(GameObject o)
        {
            // Parses back the id that UpdateData wrote into the object's name, then runs the same
            // selection path as the info button.
            int id = int.Parse(o.name);
            m_parent.SelectSpecTech(id);
        }

	}

    /// <summary>
    /// 关闭界面
    /// </summary>
    private void CloseView()
    {
		// Closing goes through the window manager by window type, which leads to OnDestroy
		// removing the listeners.
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.TechnologyView);
    }
}
