/*
 * Drives the strategy upgrade panel. Initialization caches the UI children and snapshots the
 * model's configs, then loads a row template asynchronously. When the template arrives, the
 * callback subscribes to events, starts a one-second timer and builds the list. UpdateList reuses
 * pooled rows, picks a selection and hands it to UpdateSelectItem, which moves the highlight and
 * fills the info panel from either the player's data or the base config. Events for upgrades, the
 * end of free speed-up time on the academy queue and Rmb changes refresh the list or the upgrade
 * state, and OnDestroy unsubscribes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaUnity.Widget;
using YoukiaUnity.Resource;
using YoukiaCore;
using UnityEngine.EventSystems;
using DG.Tweening;
using BattleSystem.ClientScheme;

public class StrategyController : GuiTreeController
{

    /// <summary>
    /// Inactive template instance that UpdateList clones for each row; it is assigned only inside
    /// the load callback.
    /// </summary>
    private GameObject m_objTempPref;
    private GameObject m_objPrefParent;

    private GameObject m_objInfo;
    private StrategyView_Info m_kInfo;

    private Text m_txtBuilingLevel;

    private AorButton m_btnHide;

    /// <summary>
    /// Id of the selected strategy; 0 means nothing is selected, and UpdateList then falls back to
    /// the first config.
    /// </summary>
    public long m_nSelectId;
    /// <summary>
    /// Player level of the selection, or 0 when the strategy exists only as a config.
    /// </summary>
    public int m_nSelectLv;

    private StrategyModel m_kModel;

    /// <summary>
    /// Wraps one list row; m_nSid holds the id it shows, or 0 once hidden, and UpdateSelectItem
    /// compares it to pick the highlight.
    /// </summary>
    private class SpecStrategyItem
    {
        private GameObject m_objItem;
        private StrategyController m_parent;
        private ItemPref m_kItem;
        private GameObject m_objMask;
        private GameObject m_objUpgrading;

        public long m_nSid = 0;

        public SpecStrategyItem(GameObject obj, StrategyController parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "StrategyPref", true);
            m_kItem.PrefType = ItemPref.ItemPrefType.strategy;

            m_objMask = GameUtils.GetChild(m_objItem, "StrategyPref/Mask", true);
            m_objUpgrading = GameUtils.GetChild(m_objItem, "Img_Upgrading", true);
        }

        /// <summary>
        /// Row for a strategy the player already has: the count is shown, and both the grey mask
        /// and the Mask child are hidden.
        /// </summary>
        public void UpdateData(StrategyData data, bool bSelect)
        {
            m_objItem.SetActive(true);
            m_nSid = data.Sid;

            if (data != null)
            {            
                m_kItem.SetData(data,false,false);
            }

            // The object name carries the id so that OnItemClick can parse it back.
            m_kItem.gameObject.name = data.Sid.ToString();
            m_kItem.SetSelect(bSelect);

            m_kItem.SetClick(OnItemClick);
            m_kItem.ShowCount(true);
            m_kItem.ShowGaryMask(false);
            m_kItem.ShowName(false);

            m_objMask.SetActive(false);
        }

        /// <summary>
        /// Row for a strategy known only by config: CheckEnableUpgrade decides between a greyed row
        /// with no count and an active row that shows Mask and "0/N", where N is lvLimit.Length, so
        /// five limits give "0/5".
        /// </summary>
        public void UpdateData(StrategyConfig data,bool bSelect)
        {
            m_objItem.SetActive(true);
            m_nSid = data.id;

            bool bEnable = m_parent.m_kModel.CheckEnableUpgrade(m_nSid);

            if (data != null)
            {
                m_kItem.SetData(data,false, false);
            }

            m_kItem.gameObject.name = data.id.ToString();
            m_kItem.SetSelect(bSelect);
            m_kItem.SetClick(OnItemClick);

            if (!bEnable)
            {
                m_kItem.ShowGaryMask(true);
                m_kItem.ShowCount(false);
                m_objMask.SetActive(false);
            }
            else
            {
                m_kItem.ShowGaryMask(false);
                m_objMask.SetActive(true);

                m_kItem.ShowCount(true);

                m_kItem.SetCount(string.Format("{0}/{1}", 0, data.lvLimit.Length), TextAnchor.MiddleRight);
            }

            m_kItem.ShowName(false);
        }

        public void ShowUpgrading(bool bUpgrading)
        {
            m_objUpgrading.SetActive(bUpgrading);
        }

        public void SetSelectMask(bool bSelect)
        {
            m_kItem.SetSelect(bSelect);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
            m_nSid = 0;
        }

        /// <summary>
        /// Reads the id from the object name set in UpdateData and routes it to the parent's
        /// selection logic.
        /// </summary>
        private void OnItemClick(GameObject o)
        {
            int nId = int.Parse(o.name);
            m_parent.UpdateSelectItem(nId);
        }
    }
    

    /// <summary>
    /// Row pool that grows as needed and never shrinks; row i always shows m_nDataList[i].
    /// </summary>
    List<SpecStrategyItem> m_kTechList = new List<SpecStrategyItem>();
    List<StrategyConfig> m_nDataList = new List<StrategyConfig> ();

    protected override void Initialization()
    {
        base.Initialization();

        m_kModel = StrategyModel.Instance;

        m_objPrefParent = GameUtils.GetChild(gameObject, "Window#/ListPanel/ScrollList/Panel", true);

        m_txtBuilingLevel = GameUtils.GetChild<Text>(gameObject, "Window#/Lv/Txt_Level", true);

        m_btnHide = GameUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn", true);
        m_btnHide.onClick.AddListener(CloseView);

        m_objInfo = GameUtils.GetChild(gameObject, "Window#/ItemInfoPanel", true);
        m_kInfo = new StrategyView_Info(m_objInfo, this);

        // Fixes the display order once, from the dictionary's value order at initialization.
        m_nDataList = new List<StrategyConfig>(m_kModel.BaseDataDic.Values);

        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.StrategyView_Upgrade, OnReceiveUpdate);

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/StrategyView/StrategyView_Item", (obj) =>
	        {
	            if (obj == null) {
	                return;
	            }

	            // Unity's overloaded null check is true when the controller was destroyed before
	            // loading finished; the loaded instance is then destroyed and nothing is
	            // subscribed.
	            if(this == null){
					GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
					return;
				}

				FrameWork.FResourceRefKeeper refre = (obj as FrameWork.FResourceRefKeeper);
	            refre.transform.SetParent(m_objPrefParent.transform, false);
	            m_objTempPref = refre.gameObject;
	            m_objTempPref.SetActive(false);

				// These subscriptions happen only after the template exists; OnDestroy removes
				// them together with the upgrade event and the timer.
				YKApplication.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
				YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold);
                TimerManager.AddTimer(1f, UpdateTimer);

                UpdateList();

                AorButton.IsDisableAllBtn = false;
	        	});
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(UpdateTimer);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.StrategyView_Upgrade, OnReceiveUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);
    }
    
    void UpdateGold( params object[] args )
    {
        // args[0] is a ResType, and only Rmb changes affect whether an upgrade can be paid for.
        ResType eResType = (ResType)args[0];

        if (eResType != ResType.Res_Rmb)
        {
            return;
        }

        m_kInfo.UpdateUpgradeState();
    }

    //更新队列状态
    void UpdateTimer()
    {
        // CurUpgradeId 0 means no upgrade is running, so the per-second info refresh is skipped.
        if (m_kModel.CurUpgradeId == 0)
        {
            return;
        }

        m_kInfo.OnUpdate();
    }

    void OnReceiveUpdate(params object[] args)
    {
        UpdateList();
    }


	//金币提速  计时结束  金币恢复 然后列表更新
	void OnReceiveVipFreeReachUpdate(params object[] args){

		// Only the strategy academy queue concerns this panel.
		MSGQueueType type = (MSGQueueType)args [0];
		if (type == MSGQueueType.StrategyAcademy) {
			UpdateList ();
		}

	}

    void UpdateList()
    {

        //初始化item
        for (int i = 0; i < m_nDataList.Count; i++)
        {
            // A new row is created only when the pool is shorter than the data list.
            if (m_kTechList.Count <= i)
            {
                GameObject obj = GameUtils.addChild(m_objTempPref, m_objPrefParent.transform, true);

                SpecStrategyItem pref = new SpecStrategyItem(obj, this);
                m_kTechList.Add(pref);
            }

            RefreshItem(m_kTechList[i], i);
        }

        //隐藏多余item
        for (int i = m_nDataList.Count; i < m_kTechList.Count; i++)
        {
            m_kTechList[i].HideItem();
        }

       // A pending PreSelectID overrides the current selection and is cleared at the end, so it
       // applies only once.
       if (m_kModel.PreSelectID != 0)
        {
            m_nSelectId = m_kModel.PreSelectID;
        }

        // With no selection yet, the first config becomes the default.
        if( m_nSelectId == 0)
        {
            m_nSelectId = m_nDataList[0].id;
        }

        //等级
        int _buildLv = 0;
        _buildLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy);  
        m_txtBuilingLevel.text = string.Format ("Lv.{0}", _buildLv);

        UpdateSelectItem(m_nSelectId);

        m_kModel.PreSelectID = 0;
    }

    void RefreshItem( SpecStrategyItem pref, int index)
    {

        // Player data from StrategyList is preferred; otherwise the base config is used, and an id
        // found in neither leaves the row unchanged.
        long nSid = m_nDataList[index].id;

        if (m_kModel.StrategyList.ContainsKey(nSid))
        {
            StrategyData Data = m_kModel.StrategyList[nSid];
            pref.UpdateData(Data, nSid == m_nSelectId);
            pref.ShowUpgrading(m_kModel.CurUpgradeId == nSid);
        }

        else if (m_kModel.BaseDataDic.ContainsKey(nSid))
        {
            StrategyConfig BaseData = m_kModel.BaseDataDic[nSid];
            pref.UpdateData(BaseData, nSid == m_nSelectId);
            pref.ShowUpgrading(m_kModel.CurUpgradeId == nSid);
        }

    }

    void OnItemClick(GameObject o ,PointerEventData P)
    {
        m_nSelectId = int.Parse(o.name);
        UpdateSelectItem(m_nSelectId);
    }

    //根据当前选择查找数据
    void UpdateSelectItem(long SelectId)
    {
        // Rows are highlighted by matching m_nSid, so hidden rows with sid 0 stay unhighlighted
        // for any nonzero selection.
        m_nSelectId = SelectId;

        for (int i = 0; i < m_kTechList.Count; i++)
        {
            m_kTechList[i].SetSelectMask(m_kTechList[i].m_nSid == m_nSelectId);
        }

        if(m_kModel.StrategyList.ContainsKey(m_nSelectId))
        {
            StrategyData Data = m_kModel.StrategyList[m_nSelectId];
            m_kInfo.UpdateData(Data);
            m_nSelectLv = Data.Lv;
        }

        else
        {
            // Unowned strategies come from the model's config lookup and count as level 0.
            StrategyConfig BaseData = m_kModel.GetConfig(m_nSelectId);
            m_kInfo.UpdateData(BaseData);
            m_nSelectLv = 0;
        }

        // Runs after the info panel gets its new data, so the upgrade state reflects the new
        // selection.
        m_kInfo.UpdateUpgradeState();
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.StrategyView, null);
    }
}
