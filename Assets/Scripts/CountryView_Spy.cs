/*
 * Drives the spy tab of a country view: it shows the player's current spies from
 * CountryModel.Instance in a fixed number of slots, lets the player search for candidates by text,
 * and lets them remove existing spies. A search sends the input text to the model, and a non-empty
 * reply opens a search window whose close callback redraws this tab through UpdateView. Each slot
 * is a nested SpecSpyItem cloned from a template object. Its remove button calls back into the
 * parent, which asks for confirmation, sends the removal and then redraws. Slots are created
 * lazily and reused across refreshes; nothing here destroys them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;

public class CountryView_Spy
{
	private GameObject m_objWgt = null;
	private CountryView m_parent = null;
	
	private AorInputField m_inputField = null;
	private AorButton m_btnSearch= null;
	
	private Text m_txtOpTime = null;
	private Text m_txtMaxSpyNum = null;
	private GameObject m_objPlayerTemp = null;
	private GameObject m_objGrid = null;

	/// <summary>
	/// One wrapper per slot created so far; it grows to the largest GetMaxSpyNum seen and is reused
	/// on every later refresh.
	/// </summary>
	private List<SpecSpyItem> m_kSpyList = new List<SpecSpyItem>(); 
	private CountryModel m_kModel = null;
	
	/// <summary>
	/// Child widgets are found by fixed hierarchy paths under obj, so renaming those prefab nodes
	/// breaks the lookups; click listeners are added here, once per instance.
	/// </summary>
	public CountryView_Spy(GameObject obj, CountryView parent)
	{
		m_objWgt = obj;
		m_parent = parent;
		
		m_inputField = GameUtils.GetChild<AorInputField>(m_objWgt,"Top/InputField");
		m_txtOpTime = GameUtils.GetChild<Text>(m_objWgt,"Top/Txt_OpTimes");
		m_txtMaxSpyNum = GameUtils.GetChild<Text>(m_objWgt,"Top/Txt_SpyMaxNum");
		m_objPlayerTemp = GameUtils.GetChild(m_objWgt,"Item");
		m_objGrid = GameUtils.GetChild(m_objWgt,"ScrollView/Panel");
		m_kModel = CountryModel.Instance;
		
		m_btnSearch = GameUtils.GetChild<AorButton>(m_objWgt,"Top/Btn_Search");
		m_btnSearch.onClick.AddListener(OnBtnSearchClick);
		
		AorButton btnHelp = GameUtils.GetChild<AorButton>(m_objWgt,"Top/Btn_Help");
		btnHelp.onClick.AddListener(OnBtnHelpClick);
	}
	
	/// <summary>
	/// Clears the search field and fills the slots; for example, with a max of 3 and 1 current spy,
	/// slot 0 gets that spy's data and slots 1 and 2 are shown blank.
	/// </summary>
	public void UpdateView()
	{
		m_objWgt.SetActive(true);
		
		// Decides whether each filled slot shows its remove button.
		bool enableOp = m_kModel.CanOpSpy();
		m_inputField.text = "";
		
		m_txtOpTime.gameObject.SetActive(m_kModel.CanOpSpy());
		m_txtOpTime.text = string.Format("{0}/{1}",m_kModel.RemainSpyTime,m_kModel.GetOpSpyTimes());
		m_txtMaxSpyNum.text = string.Format("{0}/{1}",m_kModel.SpyList.Count,m_kModel.GetMaxSpyNum());
		
		int curSpyNum = m_kModel.SpyList.Count;
		int maxSpyNum = m_kModel.GetMaxSpyNum();
		// Loops to the maximum count rather than the current count, so empty positions still
		// appear as blank placeholders.
		for(int i=0;i<maxSpyNum;i++)
		{
			// A slot is cloned only when the list is shorter than the index, so repeated refreshes
			// reuse existing objects.
			if(m_kSpyList.Count <= i)
			{
				GameObject kPlayer = GameUtils.addChild(m_objPlayerTemp,m_objGrid.transform);
				SpecSpyItem kItem = new SpecSpyItem(kPlayer,this);
				m_kSpyList.Add(kItem);
			}
			
			if(i < curSpyNum)
			{
				m_kSpyList[i].UpdateData(m_kModel.SpyList[i],enableOp);
			}
			else
			{
				m_kSpyList[i].Hide();	
			}
		}
	}
	
	public void Hide()
	{
		m_objWgt.SetActive(false);
	}
	
	/// <summary>
	/// Permission is checked before input, so when no operations remain, even an empty field shows
	/// the cannot-search message.
	/// </summary>
	private void OnBtnSearchClick()
	{
		if(!m_kModel.CanOpSpy())
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Country_CannoutSearchSpy"),"","","",0);
			return;
		}
		
		if(m_inputField.text.Equals(string.Empty))
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Country_SearchNum"),"","","",0);
			return;
		}
		
		// The reply arrives later through OnReceiveSearchBack.
		m_kModel.SendSearchSpy(m_inputField.text,OnReceiveSearchBack);
	}
	
	private void OnReceiveSearchBack(List<UserData> dataList)
	{
		// Passed to the search window so this tab is redrawn when that window closes.
		CallBack closeCallBack = () =>{
			UpdateView();	
		};
		
		// A null list and an empty list both count as not found.
		if(dataList != null && dataList.Count > 0)
		{
			//更新搜索结果列表
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.CountrySpySearchWindow,dataList,closeCallBack);
		}
		else
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Country_SearchSpyNotFind"),"","","",0);
		}
	}
	
	/// <summary>
	/// Called from a slot's remove button. It returns silently when the model refuses removal.
	/// Otherwise it shows a confirmation dialog, and confirming sends the removal with UpdateView
	/// as its completion, so the list redraws.
	/// </summary>
	private void OnSendRemoveSpy(string roleUid)
	{
		if(!m_kModel.CheckEnableRemoveSpy())
			return;
		
		PopViewManager.Instance.ShowPopView(Lang.get("Country_ConfirmCancelSpy"),"","","",
		                                    (args)=> {
			CountryModel.Instance.SendSpyRemove(roleUid,UpdateView);} ,null,true);
	}
	
	private void OnBtnHelpClick()
	{
		PopViewManager.Instance.ShowIntroductionView( Lang.getLang("CountrySpyDesc"));
	}
	
	
	//内部头像条目数据结构
	private class SpecSpyItem
	{
		private GameObject m_objItem = null;
		private CountryView_Spy m_parent = null;
		private GameObject m_objBg = null;
		private ItemPref m_kItemPref = null;
		private Text m_txtName = null;
		private Text m_txtUnion = null;
		private Text m_txtLocalization = null;
		
		/// <summary>
		/// Set by UpdateData and cleared to empty by Hide; the click handlers ignore clicks while
		/// it is empty.
		/// </summary>
		private string m_nUid = null;
		/// <summary>
		/// Map coordinates kept for the locate button, cast to int from the float localization.
		/// </summary>
		private int m_nPos_U;
		private int m_nPos_V;
		
		private AorButton m_btnRemove = null;
		private AorButton m_btnLocalization = null;

		public SpecSpyItem(GameObject obj, CountryView_Spy parent)
		{
			m_objItem = obj;
			m_parent = parent;
			
			m_kItemPref = GameUtils.GetChild<ItemPref>(m_objItem,"ItemPref");	
			m_kItemPref.PrefType = ItemPref.ItemPrefType.userIcon;
			m_objBg = GameUtils.GetChild(m_objItem,"Bg");
			
			m_txtName = GameUtils.GetChild<Text>(m_objItem,"Txt_Name");
			m_txtUnion = GameUtils.GetChild<Text>(m_objItem,"Txt_Union");
			m_txtLocalization = GameUtils.GetChild<Text>(m_objItem,"Txt_Localization");
			
			m_btnRemove = GameUtils.GetChild<AorButton>(m_objItem,"Btn_Remove");
			m_btnRemove.onClick.AddListener(OnBtnRemoveClick);
			
			m_btnLocalization = GameUtils.GetChild<AorButton>(m_objItem,"Btn_Localization");
			m_btnLocalization.onClick.AddListener(OnBtnLocalizationClick);
		}
		
		/// <summary>
		/// Fills the slot from one spy's data; the int casts truncate toward zero, so a
		/// localization of (12.7, 30.2) is shown as "12,30".
		/// </summary>
		public void UpdateData(UserData data,bool enableOp)
		{
			m_nUid = data.Uid;
			m_objBg.SetActive(true);
			
			UserIconConfig kConfig = UserIconModel.Instance.GetConfig(data.Style);
			m_kItemPref.SetData(kConfig,false,false);
			m_kItemPref.SetClick(OnBtnIconClick);
				
			m_txtName.text = data.Name;
			m_txtUnion.text = data.UnionName;
			m_nPos_U = (int)data.Localization.x;
			m_nPos_V = (int)data.Localization.y;
			m_txtLocalization.text = string.Format("{0},{1}",m_nPos_U, m_nPos_V);
			
			m_btnRemove.gameObject.SetActive(enableOp);
			m_btnLocalization.gameObject.SetActive(true);
			
			m_objItem.SetActive(true);
		}

		/// <summary>
		/// Blanks the slot's content but keeps its object active, so it still occupies its grid
		/// position as an empty frame.
		/// </summary>
		public void Hide()
		{
			m_objItem.SetActive(true);
			m_objBg.SetActive(false);
			m_nUid = string.Empty;

			m_kItemPref.SetData(null,true);
			m_txtName.text = "";
			m_txtUnion.text = "";
			m_txtLocalization.text = "";
			m_btnRemove.gameObject.SetActive(false);
			m_btnLocalization.gameObject.SetActive(false);
		}
		
		private void OnBtnIconClick(GameObject obj)
		{
			if(m_nUid.Equals(string.Empty))
				return;

			// The stored uid is a string and is parsed to a long before the profile lookup is
			// sent.
			long userRoleUid = GameUtils.Str2Long(m_nUid);
			CommonModel.Inst.SendFindUserDataAndShowView(userRoleUid);
		}
		
		private void OnBtnRemoveClick()
		{
			if(m_nUid.Equals(string.Empty))
				return;
			
			m_parent.OnSendRemoveSpy(m_nUid);
		}

		private void OnBtnLocalizationClick()
		{
			if(m_nUid.Equals(string.Empty))
				return;
			
			// Moves the map view to the coordinates stored by UpdateData.
			FunctionGuide.Instance.GuideMapView_Pos(m_nPos_U,m_nPos_V);
		}
	}
}
