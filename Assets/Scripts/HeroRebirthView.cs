/*
 * A hero-picking window that lists the player's roles in a scroll list, lets the user select up to
 * a maximum count, and on close hands the ticked auto-select qualities back through a callback.
 * Initialization looks up the widgets and reads the window start arguments, fills the sort and
 * filter label lists, then RefreshView builds the sorted, filtered role list. The selected list
 * comes from the opener and is changed in place, so the opener sees every addition and removal
 * without a return value. Row clicks toggle single entries, and auto-select replaces the whole
 * selection with eligible roles of the ticked qualities. A formation-update event rebuilds the
 * list until OnDestroy unregisters it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using DG.Tweening;

public class HeroRebirthView : GuiTreeController {

	/// <summary>
	/// Starting value only; UpdateSortDesc and RefreshView overwrite it from the stored sort data.
	/// </summary>
	RoleSortOrder m_curretnSortOrder = RoleSortOrder.Quality;

	AorButton m_btnClose;
	AorButton m_btnOK;
	AorButton m_btnAutoSelect;
	AorButton m_btnAutoSelect_Green;
	GameObject m_objAutoSelect_Hook_Green;
	AorButton m_btnAutoSelect_Blue;
	GameObject m_objAutoSelect_Hook_Blue;
	AorButton m_btnAutoSelect_Purple;
	GameObject m_objAutoSelect_Hook_Purple;

	AorWindowBase m_kAorWindow;

	GameObject m_ListPanelForHero;

	/// <summary>
	/// Contains and Remove compare key and value together, so the same role stored under a
	/// different key counts as a separate entry.
	/// </summary>
	public List<KeyValuePair<int, RoleData>> m_selectedList;
	private int m_currenIndex;
	private int m_type;
	private CallBack<List<ItemQuality>> m_callBack;

	private List<RoleData> nowDataList;

	/// <summary>
	/// Flipped on each auto-select press that finds eligible roles, so presses alternate between
	/// filling the selection and clearing it.
	/// </summary>
	private bool m_bAutoSelect = false;

	protected override void Initialization()
	{
		base.Initialization();

        
		m_ListPanelForHero = transform.Find("ListPanelForHero").gameObject;
		WidgetInit ();
		
		sortDesc.Add (Lang.get ("RoleSortOrder_Lv"));
		sortDesc.Add (Lang.get ("RoleSortOrder_Quality"));
		sortDesc.Add (Lang.get ("RoleSortOrder_SoldierType"));
		selectAllDesc = Lang.get ("RoleExcludeOrder_All");
		selectDesc.Add (Lang.get ("RoleExcludeOrder_InFormation"));
		selectDesc.Add (Lang.get ("RoleExcludeOrder_Assgined"));
		selectDesc.Add (Lang.get ("RoleExcludeOrder_Dispatch"));
		// Runs after WidgetInit because building rows needs m_selectedList, m_MaxCount and m_type
		// already read from the start arguments.
		RefreshView();

		// Paired with RemoveEvent in OnDestroy; without that, the global event would keep calling
		// into a destroyed view.
		YKApplication.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnFormationUpdate);
	}

	void WidgetInit()
	{
		m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
		m_btnClose.onClick.AddListener(CloseView);

		m_btnOK = transform.Find("BtnOK").GetComponent<AorButton>();
		m_btnOK.onClick.AddListener(CloseView);

		m_btnAutoSelect = transform.Find("BtnAutoSelect").GetComponent<AorButton>();
		m_btnAutoSelect.onClick.AddListener(AutoSelectBtn);

		mHasSelectNum = transform.Find ("buttomRoot/HasSelectNum").GetComponent<Text> ();

		//自动选择绿色
		m_btnAutoSelect_Green = transform.Find ("buttomRoot/BtnHook_0").GetComponent<AorButton> ();
		m_objAutoSelect_Hook_Green = m_btnAutoSelect_Green.transform.Find ("hook").gameObject;
		GameUtils.JustAddOneButtonEvent (m_btnAutoSelect_Green, OnBtnAutoSelectGreenClick);

		//自动选择蓝色
		m_btnAutoSelect_Blue = transform.Find ("buttomRoot/BtnHook_1").GetComponent<AorButton> ();
		m_objAutoSelect_Hook_Blue = m_btnAutoSelect_Blue.transform.Find ("hook").gameObject;
		GameUtils.JustAddOneButtonEvent (m_btnAutoSelect_Blue, OnBtnAutoSelectBlueClick);

		//自动选择紫色
		m_btnAutoSelect_Purple = transform.Find ("buttomRoot/BtnHook_2").GetComponent<AorButton> ();
		m_objAutoSelect_Hook_Purple = m_btnAutoSelect_Purple.transform.Find ("hook").gameObject;
		GameUtils.JustAddOneButtonEvent (m_btnAutoSelect_Purple, OnBtnAutoSelectPurpleClick);

		// 排序按钮
		m_btnSort = transform.Find ("Btn_Sort").GetComponent<AorButton>();
		m_btnSort.onClick.AddListener (OnBtnSortClick);
		m_txtSortDesc = m_btnSort.transform.Find ("Text").GetComponent <Text> ();

		m_kAorWindow = GetComponent<AorWindowBase>();
		// Start arguments are read by position: [0] mode, [1] close callback, [2] shared selected
		// list, [3] current index, [4] optional pre-ticked qualities; a wrong type at 0, 2 or 3
		// throws on the cast.
		m_type = (int)m_kAorWindow.StartArgs[0];

		/// 回调事件
		m_callBack = m_kAorWindow.StartArgs[1] as CallBack<List<ItemQuality>>;

		//带入视图的时候已选择的英雄数组
		m_selectedList = (List<KeyValuePair<int, RoleData>>)m_kAorWindow.StartArgs[2];
		// m_MaxCount still holds its field default of 5 here; mode 0 also uses 5, and mode 1 hides
		// this label.
		mHasSelectNum.text = m_selectedList.Count + "/" + m_MaxCount;

		// 被选中的数据下标
		m_currenIndex = (int)m_kAorWindow.StartArgs[3];

		// 自动转换选择英雄品阶
		if (m_kAorWindow.StartArgs.Length > 4) {
			// Only mode 0 turns these qualities into visible hooks; in mode 1 they are still kept
			// and returned on close.
			m_nSelectQuality.AddRange(m_kAorWindow.StartArgs[4] as List<ItemQuality>);
		}

		// Mode 0 allows up to 5 picks with quality hooks; mode 1 allows a single pick and hides
		// every auto-select control; any other value keeps the default of 5 with all controls
		// visible.
		if(m_type == 0)//最大数量
		{
			m_MaxCount = 5;
			m_objAutoSelect_Hook_Green.SetActive (m_nSelectQuality.Contains(ItemQuality.green));
			m_objAutoSelect_Hook_Blue.SetActive (m_nSelectQuality.Contains(ItemQuality.blue));
			m_objAutoSelect_Hook_Purple.SetActive (m_nSelectQuality.Contains(ItemQuality.purple));

		}
		else if(1 == m_type)//单选
		{
			m_MaxCount = 1;
			m_btnAutoSelect_Green.gameObject.SetActive (false);
			m_btnAutoSelect_Blue.gameObject.SetActive (false);
			m_btnAutoSelect_Purple.gameObject.SetActive (false);
			m_btnAutoSelect.gameObject.SetActive (false);
			mHasSelectNum.gameObject.SetActive (false);
			transform.Find ("buttomRoot/Text").gameObject.SetActive (false);
		}

		SetSureBtnState();
		UpdateSortDesc();

	}
	/// <summary>
	/// Builds the label key from the enum name, e.g. sort index for Quality gives
	/// "RoleSortOrder_Quality".
	/// </summary>
	private void UpdateSortDesc()
	{
		m_nSortData = UISortModel.Instance.GetUISortData(UISortType.ArtificeSelectHero);
		m_curretnSortOrder = (RoleSortOrder)m_nSortData.m_nSortIndex;
		string strSortDesc = string.Format ("RoleSortOrder_{0}",m_curretnSortOrder.ToString());
		m_txtSortDesc.text = Lang.get (strSortDesc);
	}
	private UISortData m_nSortData;
	private List<ItemQuality> m_nSelectQuality = new List<ItemQuality> ();
	private int       m_MaxCount = 5;
	AorButton m_btnSort;
	Text m_txtSortDesc;

	Text mHasSelectNum;

	string selectAllDesc;
	List<string> selectDesc = new List<string>();
	List<string> sortDesc = new List<string>();
	private void OnBtnSortClick()
	{
		// The returned data is ignored; both the label and the list re-read the stored sort data
		// from UISortModel.
		UISortModel.Instance.OpenSortView(UISortType.ArtificeSelectHero, sortDesc, selectAllDesc, selectDesc, (UISortData data) =>
			{
				UpdateSortDesc();
				RefreshView();
			});
	}
	/// <summary>
	/// Bound to both the close and OK buttons; the callback receives the quality list, while the
	/// chosen heroes reach the opener through the shared m_selectedList.
	/// </summary>
	private void CloseView()
	{
		if (m_callBack != null) {
			m_callBack.Invoke(m_nSelectQuality);
		}
		ShowWindowManager.Instance.CloseUI (Def.eWindowType.HeroRebirthView);
	}

	/// <summary>
	/// A tick is removed only while another quality remains, so the last ticked quality can't be
	/// cleared; with green alone ticked, the click changes nothing.
	/// </summary>
	private void OnBtnAutoSelectGreenClick()
	{
		if (m_nSelectQuality.Contains (ItemQuality.green)) {
			if (m_nSelectQuality.Count > 1) {
				m_nSelectQuality.Remove (ItemQuality.green);
				m_objAutoSelect_Hook_Green.SetActive (false);
			}
		} else {
			m_nSelectQuality.Add(ItemQuality.green);
			m_objAutoSelect_Hook_Green.SetActive(true);
		}

		if (m_nSelectQuality.Count == 0) {
			m_btnAutoSelect.SetGrayWithInteractable (true);
		} else {
			m_btnAutoSelect.SetGrayWithInteractable (false);
		}

	}
	/// <summary>
	/// Same rule as the green toggle: blue can't be unticked when it is the only quality left.
	/// </summary>
	private void OnBtnAutoSelectBlueClick()
	{
		if (m_nSelectQuality.Contains (ItemQuality.blue)) {
			if (m_nSelectQuality.Count > 1) {
				m_nSelectQuality.Remove (ItemQuality.blue);
				m_objAutoSelect_Hook_Blue.SetActive (false);
			}
		} else {
			m_nSelectQuality.Add(ItemQuality.blue);
			m_objAutoSelect_Hook_Blue.SetActive(true);
		}

		if (m_nSelectQuality.Count == 0) {
			m_btnAutoSelect.SetGrayWithInteractable (true);
		} else {
			m_btnAutoSelect.SetGrayWithInteractable (false);
		}
	}
	/// <summary>
	/// Same rule as the green toggle: purple can't be unticked when it is the only quality left.
	/// </summary>
	private void OnBtnAutoSelectPurpleClick()
	{
		if (m_nSelectQuality.Contains (ItemQuality.purple)) {
			if (m_nSelectQuality.Count > 1) {
				m_nSelectQuality.Remove (ItemQuality.purple);
				m_objAutoSelect_Hook_Purple.SetActive (false);
			}
		} else {
			m_nSelectQuality.Add(ItemQuality.purple);
			m_objAutoSelect_Hook_Purple.SetActive(true);
		}

		if (m_nSelectQuality.Count == 0) {
			m_btnAutoSelect.SetGrayWithInteractable (true);
		} else {
			m_btnAutoSelect.SetGrayWithInteractable (false);
		}
	}

	/// <summary>
	/// Collects roles that are out of formation, not linked to a building, not assigned in the lord
	/// mansion and of a ticked quality, walking nowDataList from the end; with none found it shows
	/// a tip and leaves the toggle unchanged.
	/// </summary>
	void AutoSelectBtn()
	{	
		List<RoleData> autoList = new List<RoleData> ();
		for (int i=nowDataList.Count-1; i >= 0; i--) {
			if (nowDataList [i].IsInFormation == false && nowDataList [i].LinkBuildingItemData == null && nowDataList [i].IsAssignInLordMansion == false
				&& m_nSelectQuality.Contains ((ItemQuality)nowDataList[i].baseConfig.quality)) {
				autoList.Add (nowDataList[i]);
			}
		}

		if (autoList.Count.Equals (0)) {
			PopViewManager.Instance.ShowFloatView (Lang.get ("HeroRebirth_Tip_1"), 0.5f, 0f, false);
			return;
		}

		MyScrollList scrollList = m_ListPanelForHero.transform.Find ("ScrollList").GetComponent<MyScrollList>();
		m_bAutoSelect = !m_bAutoSelect;
		m_selectedList.Clear ();
		if (m_bAutoSelect)
		{
			// Takes min(eligible, max), e.g. 7 eligible with max 5 gives 5 roles, taken from the
			// bottom of the displayed order upward because of the reverse walk.
			int max = (autoList.Count<m_MaxCount? autoList.Count : m_MaxCount);
			for (int i = 0; i < max; i++)
			{
				// Keys are positions in autoList (0 to max-1), not row indexes in nowDataList.
				m_selectedList.Add(new KeyValuePair<int, RoleData>(i, autoList[i]));
			}
			scrollList.RefreshAllShowItem();

			// For lists longer than 9 rows it scrolls to the last picked role, the one highest in
			// the list; first half uses offset 0, second half -270, and an index exactly at
			// Count/2 (e.g. 10 of 20) does not scroll.
			if (nowDataList.Count > 9) {
				int showIndex = 0;
				RoleData lastSelect = m_selectedList [m_selectedList.Count - 1].Value;
				for (int i = 0; i < nowDataList.Count; i++) {
					if (nowDataList [i].uid.Equals (lastSelect.uid)) {
						showIndex = i;
						break;
					}
				}
				if (showIndex < nowDataList.Count / 2) {
					scrollList.ResetItemListShow (showIndex, 0, 0);
				} else if (showIndex > nowDataList.Count / 2) {
					scrollList.ResetItemListShow (showIndex, -270, 0);
				}
			}
		}
		else
		{ 
			scrollList.RefreshAllShowItem();
		}

		mHasSelectNum.text = m_selectedList.Count + "/" + m_MaxCount;
		SetSureBtnState ();
	}

	/// <summary>
	/// The event arguments are ignored; any formation change rebuilds the whole list.
	/// </summary>
	private void OnFormationUpdate(params object[] args)
	{
		RefreshView ();
	}
	/// <summary>
	/// Turns the stored filter indexes into RoleExcludeOrder values and passes them with the
	/// show-all flag and sort order to ShowRole.
	/// </summary>
	public void RefreshView()
	{
		m_nSortData = UISortModel.Instance.GetUISortData(UISortType.ArtificeSelectHero);
        m_curretnSortOrder = (RoleSortOrder)m_nSortData.m_nSortIndex;
        bool bShowAll = m_nSortData.m_bSelctAll;
        List<int> selctIndex = m_nSortData.m_nSelectIndex;
        List<RoleExcludeOrder> excluedOrder = new List<RoleExcludeOrder>();
        for(int i = 0;i<selctIndex.Count;++i)
        {
            excluedOrder.Add((RoleExcludeOrder)selctIndex[i]);
        }
        ShowRole(m_curretnSortOrder,bShowAll,excluedOrder);
	}
	private void ShowRole(RoleSortOrder order,bool bShowAll,List<RoleExcludeOrder> excluedOrder)
	{
		// nowDataList is replaced on every refresh; AutoSelectBtn and RefreshItem index into it,
		// so row indexes always refer to the latest sorted list.
		nowDataList = BagManager.Inst.GetRoleDataByCountry (PlayerCountry.None);
		nowDataList = GameUtils.HeroRecircleSortOrder (nowDataList,order,bShowAll,excluedOrder);
			
		MyScrollList scrollList = m_ListPanelForHero.transform.Find ("ScrollList").GetComponent<MyScrollList>();
		// The scroll list calls RefreshItem for each visible row with that row's index into
		// nowDataList.
		scrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/Common/HeroViewItem"); 
	}

	/// <summary>
	/// Adds HeroViewItem to the row if it is missing; its click callback removes a pair already
	/// present, adds one while under m_MaxCount, or otherwise shows the max-count tip, and the
	/// counter text is rewritten even when an add is refused.
	/// </summary>
	private void RefreshItem(Transform t, int index) 
	{	
		HeroViewItem item = t.GetComponent<HeroViewItem>();
		if (null == item)
		{
			item = t.gameObject.AddComponent<HeroViewItem> ();
		}
		item.InitHeroRebirthView(nowDataList[index], delegate(KeyValuePair<int, RoleData> data)
			{
				if (m_selectedList.Contains(data))
				{
					m_selectedList.Remove(data);
					SetSureBtnState();
				}
				else
				{
					if (m_selectedList.Count < m_MaxCount)
					{
						m_selectedList.Add(data);
						SetSureBtnState();
					}
					else
					{
						PopViewManager.Instance.ShowFloatView (Lang.get("HeroRebirth_Tip_2",m_MaxCount), 0.5f, 0f, false);
					}
				}
				mHasSelectNum.text = m_selectedList.Count+"/"+m_MaxCount;
			}, m_selectedList, m_currenIndex, m_type);
    }

	/// <summary>
	/// The OK button is greyed through SetGrayWithInteractable(true) whenever nothing is selected.
	/// </summary>
	private void SetSureBtnState()
	{
		if (m_selectedList.Count > 0)
		{
			m_btnOK.SetGrayWithInteractable(false);
		}
		else
		{
			m_btnOK.SetGrayWithInteractable(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnFormationUpdate);
	}
}
