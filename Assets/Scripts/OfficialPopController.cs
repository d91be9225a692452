/*
 * Runs the officials popup. On initialization it finds the scroll grid, row templates, close
 * button and current-office panel, then draws every OfficialConfig from OfficialModel into a
 * pooled list of rows. It subscribes to two global update events and removes them in OnDestroy.
 * Each row is a SpecOfficialItem that shows a config's name, holder count, feat text, level
 * requirement, award slots and attribute description. The close button asks ShowWindowManager to
 * close the official window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;
using System;

class OfficialPopController: GuiTreeController
{
	private SpecOfficialItem m_kCurOffice;

	private GameObject m_objGrid;
	private GameObject m_objOfficeTemp;
	private GameObject m_objItemTemp;
	private AorButton m_btnClose;

	private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kAorWindow;

	private OfficialModel m_kModel;
		
	private List<SpecOfficialItem> m_ItemList = new List<SpecOfficialItem>();

	protected override void Initialization ()
	{
		base.Initialization ();
		m_objGrid = GameUtils.GetChild(gameObject, "Window#/Scroll/VisibleView/Grid",true);
		m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn",true);
		m_btnClose.onClick.AddListener(CloseView);
        
        m_kAorWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();

		m_kModel = OfficialModel.Instance;
		m_objOfficeTemp = GameUtils.GetChild(gameObject, "Window#/Scroll/VisibleView/StarCellPrefab",true);
		m_objItemTemp = GameUtils.GetChild(gameObject, "Window#/Scroll/VisibleView/ItemPref",true);
		GameObject curoffice 
            = GameUtils.GetChild(gameObject,"Window#/CurOffice",true);
		m_kCurOffice = new SpecOfficialItem(curoffice,m_objItemTemp);
		UpdateView();

        // A player-office change redraws from local data, while a rank change first requests fresh
        // office info and redraws in that request's callback.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.PlayerOfficial_Update, OnReceiveOfficalUpdate);
		YKApplication.Instance.GlobalEvent.AddEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
	}
    private void OnReceiveOfficalUpdate(params object[] obj)
	{
		UpdateView();
	}
	private void OnReceiveOfficialRankUpdate(params object[] args)
	{
		OfficialModel.Instance.SendGetOfficialInfo(UpdateView);
	}
	private void UpdateView()
	{

        // Rows are filled from the end of this copied list, so row i shows entry Count-i-1: with
        // configs A, B, C in dictionary order, the rows read C, B, A.
        List<OfficialConfig> officeList = new List<OfficialConfig>(m_kModel.BaseDataDic.Values);
        for (int i = 0; i < officeList.Count; i++)
        {
            // A row is created from the template only when the pool is short, and rows are reused
            // on later refreshes.
            if (m_ItemList.Count <= i)
            { 
                GameObject go = GameUtils.addChild(m_objOfficeTemp, m_objGrid.transform);
                SpecOfficialItem item = new SpecOfficialItem(go,m_objItemTemp);
                m_ItemList.Add(item);
            }
           
            m_ItemList[i].UpdateData(officeList[officeList.Count-i-1]);
            // The current-office panel is refreshed only for the config whose id equals the
            // player's OfficialLv. With no match it keeps its earlier content.
            if (officeList[officeList.Count-i-1].id == PlayerModel.Inst.OfficialLv)
            {
                m_kCurOffice.UpdateData(officeList[officeList.Count-i-1]);

            }
        }
        // Pooled rows beyond the config count are hidden rather than destroyed, and UpdateData
        // shows them again when they are reused.
        for (int i = officeList.Count; i < m_ItemList.Count; i++)
        {
            m_ItemList[i].HideItem();
        }
	}

    private void CloseView()
    {
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.OfficialWindow);

    }
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.PlayerOfficial_Update, OnReceiveOfficalUpdate);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
	}




	/// <summary>
	/// Wraps one office row: it caches the row's Text and container children once and redraws them
	/// from an OfficialConfig, keeping a growing pool of ItemPref award slots under the Salary
	/// container.
	/// </summary>
	private class SpecOfficialItem
	{
		private GameObject m_objItem;

		private Text m_txtName;
		private Text m_txtLv;
		private Text m_txtNum;
		private Text m_txtFeat;
		private Text m_txtAttr;
		private GameObject m_objSalary;
		private GameObject m_objItemPref;
		private GameObject m_objGetSalary;

		private OfficialConfig m_nData;
		private List<ItemPref> m_kItemList = new List<ItemPref>();

		public SpecOfficialItem(GameObject obj, GameObject itemObj)
		{
			m_objItem = obj;
			m_txtName = GameUtils.GetChild<Text>(m_objItem,"root/name",true);
			m_txtLv = GameUtils.GetChild<Text>(m_objItem,"root/Txt_Lv",true);
			m_txtNum = GameUtils.GetChild<Text>(m_objItem,"root/Txt_Num",true);
			m_txtFeat = GameUtils.GetChild<Text>(m_objItem,"root/Txt_Feat",true);
			m_txtAttr = GameUtils.GetChild<Text>(m_objItem,"root/desc",true);
			m_objSalary = GameUtils.GetChild(m_objItem,"root/Salary",true);
            m_objItemPref = itemObj;
			m_objGetSalary = GameUtils.GetChild(m_objItem,"root/Tip",true);
		}

		public void UpdateData(OfficialConfig data)
		{
			m_nData = data;
			m_objItem.SetActive(true);
			m_txtName.text = data.name;
			// A maxNum of zero shows "-/-" instead of a holder count. Otherwise, for example, 3
			// holders in the player's country against a maxNum of 5 reads "3/5".
			if (data.maxNum == 0)
			{
				m_txtNum.text = "-/-";
			}
			else
			{
				m_txtNum.text = string.Format("{0}/{1}", OfficialModel.Instance.GetOfficialNumByOffice(PlayerModel.Inst.Country, data.id),data.maxNum);
			}
			m_txtFeat.text = string.Format("{0}<color=#fa4e4e>{1}</color>",OfficialModel.Instance.GetFeatDesc(data.id),OfficialModel.Instance.GetFeatSubDesc(data.id));

			int needlv = data.needLv;
			int mylv = PlayerModel.Inst.Lv;
			// The player's level is drawn red only while it is below needLv, so level 12 against
			// 20 gives a red 12 followed by /20.
			if (mylv < needlv)
			{
				m_txtLv.text = string.Format("<color=#fa4e4e>{0}</color>/{1}", mylv,needlv);
			}
			else
			{
				m_txtLv.text = string.Format("{0}/{1}", mylv,needlv);
			}

			int count = data.award.Length;
			for (int i = 0 ; i < count; i ++)
			{
				// A missing slot is created through addProxyChild, and UpdateItem registers and
				// fills it in its callback. Existing slots are filled here directly.
				if (m_kItemList.Count <= i)
				{
					GameObject obj = GameUtils.addProxyChild(m_objItemPref, m_objSalary.transform, true, (GameObject go)=> {
                        UpdateItem(go);
					});
				}
				else
				{
					ItemPref pref = m_kItemList[i];
					// Each award entry needs at least two values. The first goes to
					// ItemData.GetNewItemData, and the second is both its count argument, cast to
					// int, and the count text. Shorter entries hide their slot.
					if (data.award[i].Length >= 2)
					{
						pref.gameObject.SetActive(true);
						pref.SetData(ItemData.GetNewItemData(data.award[i][0], null, (int)(data.award[i][1])));
						pref.SetCount(data.award[i][1].ToString());
						pref.ShowCount(true);
					}
					else
					{
						pref.gameObject.SetActive(false);
					}
				}
			}
			for (int i = count; i < m_kItemList.Count; i ++)
			{
				m_kItemList[i].gameObject.SetActive(false);
			}
			m_objGetSalary.SetActive(false);
			m_txtAttr.text = AddAttrModel.Instance.GetAllAttrDesc(data.attr);

		}
        /// <summary>
        /// The slot's index comes from the pool length after appending, so slots take award entries
        /// in the order their callbacks run, reading m_nData as it is set at that time.
        /// </summary>
        private void UpdateItem(GameObject obj)
        {
            ItemPref itemPref = obj.GetComponent<ItemPref>();
            itemPref.PrefType = ItemPref.ItemPrefType.prop;
            m_kItemList.Add(itemPref);
            int index = m_kItemList.Count - 1;
            if(m_nData.award[index].Length >= 2)
            {
                ItemData data = ItemData.GetNewItemData(m_nData.award[index][0], null, (int)(m_nData.award[index][1]));
                m_kItemList[index].SetData(data);
                m_kItemList[index].SetCount(m_nData.award[index][1].ToString());
                m_kItemList[index].ShowCount(true);
            }
            else
            {
                m_kItemList[index].gameObject.SetActive(false);

            }
        }
        public void HideItem()
        {
            m_objItem.SetActive(false);
        }

	}

}
