/*
 * Drives a slide-in panel for forging mount equipment: quality tabs list material items from the
 * bag, picking one shows its compound cost and a count slider, and the forge button starts a timed
 * server job. OnAwake caches child references, Initialization wires the listeners and builds the
 * tabs, and tab or item selection flows through RefreshItem, RefreshRightPanel, RefreshResList and
 * RefreshUseSlider. While MountForgeModel holds a data job for the selected item, RefreshForge
 * swaps the cost view for a countdown refreshed by a TimerManager callback. The panel's horizontal
 * position doubles as its show state.
 */
using UnityEngine;
using System;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using YoukiaUnity.App;
using BattleSystem.Client;
using UIExtensions;
using DG.Tweening;
using FrameWork;
using YoukiaCore;
using YoukiaUnity;
using YoukiaGame;

public class MountDataNodeView : GuiTreeController {

	/// <summary>
	/// Tab order matches this array: tab index i lists items of quality mQualityArry[i], so tab 0
	/// is red and tab 4 is green.
	/// </summary>
	ItemQuality[] mQualityArry = {ItemQuality.red,ItemQuality.yellow,ItemQuality.purple,ItemQuality.blue,ItemQuality.green};
	private PageTagManager mQualityPageMgr;

	private List<ItemData> mMountDataList = new List<ItemData>();

	/// <summary>
	/// Item cells bound by the right scroll list, used to clear the highlight on every other cell
	/// when one is clicked.
	/// </summary>
	List<ItemPref> mItemPrefList = new List<ItemPref>();

	List<ItemData> mCostList = new List<ItemData> ();
	List<UpItemData> mUpItemDataList = new List<UpItemData> ();
	List<UpItemData> mShowUpItemDataList = new List<UpItemData> ();

	private Transform m_Transform;
	private MyScrollList m_MyScrollList;
	private MyScrollList m_ResScrollList;
	private GameObject m_SelectItemobj;

	private string MountEquipItemPath = "TSUprefabs/Common/Items/MountEquipItem";
	private string BuildingItemPrefPath = "TSUprefabs/Common/Items/UpItem";

	private AorButton m_RightBtn;
	private RectTransform m_RectTransform;

	private AorButton m_ForgeBtn;
	private GameObject m_ForgeObj;
	private AorButton m_AccelerateBtn;
	private AorButton m_MoneyAccelerateBtn;
	private AorText m_MoneyAccelerateTxt;
	private Slider mCountDownSlider;
	private Text mCountDownSliderTxt;
	private Slider m_UseSlider;

	CompoundConfig mCommpoundConfig;

	public enum ShowType{
		Hide,
		ShowHalf,
		ShowAll
	}


	private ItemData mSelectItemData;
	private ShowType m_PanelState;
	public ShowType PanelState
	{
		get
		{
			// State is read from the anchored x, matching within ±1 of a stop position, e.g. x =
			// 1145.5 gives ShowHalf. Mid-tween, when no stop matches, the last cached state is
			// returned.
			if(m_RectTransform.anchoredPosition.x > m_HideNum - 1f && m_RectTransform.anchoredPosition.x <m_HideNum + 1f )
			{
				m_PanelState =  ShowType.Hide;
			}else if(m_RectTransform.anchoredPosition.x > m_ShowAllNum - 1f && m_RectTransform.anchoredPosition.x <m_ShowAllNum + 1f )
			{
				m_PanelState =  ShowType.ShowAll;
			}else if(m_RectTransform.anchoredPosition.x > m_ShowHalfNum - 1f && m_RectTransform.anchoredPosition.x <m_ShowHalfNum + 1f )
			{
				m_PanelState =  ShowType.ShowHalf;
			}
			return m_PanelState;
		}

		set
		{
			m_PanelState = value;
		}
	}
	public override void OnAwake ()
	{
		base.OnAwake ();
		m_Transform = this.transform;

		// Paths are fixed child names in the prefab; a renamed child makes Find return null and
		// GetComponent throw here.
		m_RightBtn = m_Transform.Find ("RightBtn").GetComponent<AorButton> ();
		m_RectTransform = m_Transform.GetComponent<RectTransform> ();

		mCountDownSlider = m_Transform.Find ("LeftPanel/Forge/CountDownRoot/Slider").GetComponent <Slider>();
		mCountDownSliderTxt = m_Transform.Find ("LeftPanel/Forge/CountDownRoot/Slider/CountDown").GetComponent <AorText>();
		m_UseSlider = m_Transform.Find ("LeftPanel/Slider").gameObject.GetComponent<Slider>();

		m_SelectItemobj = m_Transform.Find("LeftPanel/CurItem").gameObject;

		mQualityPageMgr = m_Transform.Find("RightPanel/RightPageTagPref").GetComponent<PageTagManager>();

		m_ResScrollList = this.transform.transform.Find ("LeftPanel/DescRoot/DisplayPanel").GetComponent<MyScrollList> ();

		m_MyScrollList = this.transform.transform.Find("RightPanel/ScrollRect").GetComponent<MyScrollList>();

		m_ForgeBtn = this.transform.transform.Find ("LeftPanel/ForgeBtn").GetComponent<AorButton> ();
		m_ForgeObj = this.transform.transform.Find ("LeftPanel/Forge").gameObject;
		m_AccelerateBtn = this.transform.transform.Find ("LeftPanel/Forge/AccelerateBtn").GetComponent<AorButton> ();
		m_MoneyAccelerateBtn = this.transform.transform.Find ("LeftPanel/Forge/MoneyAccelerateBtn").GetComponent<AorButton> ();
		m_MoneyAccelerateTxt = this.transform.transform.Find ("LeftPanel/Forge/MoneyAccelerateBtn/UpDescription/Writing").GetComponent<AorText> ();
	}
	protected override void Initialization ()
	{
		base.Initialization ();

		m_RightBtn.onClick.AddListener (OnRightBtn);

		m_UseSlider.onValueChanged.AddListener (OnSliderValueChange);

		m_ForgeBtn.onClick.AddListener (OnForgeBtn);
		m_MoneyAccelerateBtn.onClick.AddListener (OnMoneyAccelerateBtn);
		m_AccelerateBtn.onClick.AddListener (OnItemSpeedBtn);
		// The tabs are built here, and the init callback loads tab 0's items straight away.
		ShowPanel ();
	}



	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		// Stops the countdown callback so the timer stops calling into a destroyed view.
		TimerManager.RemoveTimer (CountDown);
	}

	//打开关闭界面
	void OnRightBtn ()
	{
		// Only a global event is raised; the panel itself does not move here.
		if (PanelState == ShowType.ShowAll) {
			YKApplication.Instance.GlobalEvent.DispatchEvent (eNameUI.MountDataNodeHide);
		} else {
			YKApplication.Instance.GlobalEvent.DispatchEvent (eNameUI.MountDataNodeShow);
		}
	}

	void OnForgeBtn(){
		// A forge is requested only when MakeTreasureMSGQueue is empty and an item is selected;
		// the chosen count comes from m_ForgeNum.
		if (MountForgeModel.Inst.MakeTreasureMSGQueue == null && mSelectItemData != null) {
			GameNetBase.getNet<MountForgeNet>().MountForgeEquipCmd (((int)MultNumberCode.DataForge).ToString(),mSelectItemData.sid.ToString(),m_ForgeNum.ToString(),()=>{
				MountForgeModel.Inst.ForgeType = MountForgeModel.EForgeType.Data;
				MSGQueueItemData _QueueItem = new MSGQueueItemData ();
				_QueueItem.QueueType = MSGQueueType.MountForge;
				// The selected item and mCommpoundConfig are read when the server callback runs,
				// not at click time.
				_QueueItem.SID = mSelectItemData.sid;
				_QueueItem.StartTime = TimeKit.GetSecondTime ();
				_QueueItem.NeedTime = mCommpoundConfig.CostTime;
				// When the queued time runs out, the queue calls MountForgeEnd with type 0; the
				// gold speed-up sends type 1 for the same call.
				_QueueItem.TimeOverDo =new System.Action (()=>{
					int _Type = 0;
					GameNetBase.getNet<MountForgeNet>().MountForgeEnd (((int)MultNumberCode.DataForge).ToString(),_QueueItem.SID.ToString(),_Type.ToString(),(erlArray)=>{
					});
				});
				MSGQuequeManager.Inst.AddToMSGQueue (_QueueItem);
				RefreshForge ();
			});
		}
	}
	//金币加速
	void OnMoneyAccelerateBtn(){
		int _Type = 1;
		GameNetBase.getNet<MountForgeNet>().MountForgeEnd (((int)MultNumberCode.DataForge).ToString(),mSelectItemData.sid.ToString(),_Type.ToString(),(erlArray)=>{
			{
				// Clears every MountForge entry, not only this item's, then redraws so the forge
				// button returns.
				MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MountForge);
				RefreshForge();
			}
		});
	}

	void OnSliderValueChange(float num){
		// Rounds and clamps to at least 1, so the slider's minimum of 0 shows as 1. Setting value
		// from inside its own listener fires the listener again once with the already rounded
		// value, which then stays unchanged.
		m_UseSlider.value = ((float)Math.Round (num) > 1 ? (float)Math.Round (num) : 1);
		num = m_UseSlider.value;
		m_ForgeNum = (int)num;
		mShowUpItemDataList.Clear ();
		foreach (var _UpItemData in mUpItemDataList) {
			ItemData _ItemData = null;
			if (_UpItemData.mData != null) {
				// Scales each cost by the count, e.g. a cost of 2 with the slider at 3 shows 6;
				// the status row has no data and is copied as is.
				_ItemData = ItemData.GetNewItemData (_UpItemData.mData.sid, null, (int)num * _UpItemData.mData.count);
			}
			UpItemData _newUpItemData = new UpItemData (_ItemData, _UpItemData.mShowString, _UpItemData.mState, _UpItemData.mJumpTp);
			mShowUpItemDataList.Add (_newUpItemData);
		}
		m_ResScrollList.StartUpdataDragInfo (mShowUpItemDataList.Count, (Transform _SelectTransform,int _SelectIndex) => {
			_SelectTransform.GetComponent<UpItem>().RefreshItem(mShowUpItemDataList[_SelectIndex]);
		},BuildingItemPrefPath);
	}

	//秒造加速
	void OnItemSpeedBtn(){
		
		// Unlike the gold speed-up, no RefreshForge follows; the view switches back only when
		// CountDown later finds DataMSGQueue null.
		GameNetBase.getNet<MountForgeNet>().MountForgeCancel (((int)MultNumberCode.DataForge).ToString(),mSelectItemData.sid.ToString(),(erlArray)=>{
			{
				MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MountForge);
			}
		});
	}
		
	public void Show()
	{
		// Opening steps one stop at a time: hidden goes to half, anything else goes to full.
		if (PanelState == ShowType.Hide) {
			ShowHalf ();
		} else {
			ShowAll ();
		}
	}
		
	void ShowHalf(){
		// Tween length is the model's move time less 0.2.
		m_RectTransform.DOAnchorPosX (m_ShowHalfNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete( ()=> {
			
		});	
	}
		
	void ShowAll()
	{
		m_RectTransform.DOAnchorPosX (m_ShowAllNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete( ()=> {
			
		});
	}

	public void Hide()
	{
		// Closing mirrors Show: full drops to half, anything else hides completely.
		if (PanelState == ShowType.ShowAll) {
			HideHalf ();
		} else {
			HideAll ();		
		}
	}
		
	void HideHalf(){
		m_RectTransform.DOAnchorPosX (m_ShowHalfNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete( ()=> {
			
		});	
	}
		
	void HideAll()
	{
		m_RectTransform.DOAnchorPosX (m_HideNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete( ()=> {
			
		});
	}

	#region 打开界面逻辑
	public void ShowPanel()
	{
		List<string> _NameList = new List<string> ();
		foreach (var item in mQualityArry) {
			int _QuEnum = (int)item;
			_NameList.Add (QualityPairMgr.GetName(_QuEnum));
		}
		mQualityPageMgr.OnInitTagCallback = OnInitPageCallBack;
		// Tab names follow mQualityArry order, so tab indexes map straight onto that array.
		mQualityPageMgr.InitData(_NameList,OnPageChange,null,new Vector2 (0, -60f),0,false,"Ui/TagIcon/TagIcon2_RGB");
	}
	void OnInitPageCallBack (int _Index,GameObject _TagObject){
		// Only the first tab loads items on init; the others load when clicked through
		// OnPageChange.
		if (_Index == 0) {
			RefreshItem (_Index);
		}
	}
	void OnPageChange(int index,GameObject nobj, GameObject oldobj )
	{
		RefreshItem (index);
	}

	void RefreshItem(int index){		
		mItemPrefList.Clear ();
		// With no matching items the list stays empty and mSelectItemData keeps its previous
		// value.
		mQualityPageMgr.TagClick (index);
		mMountDataList = BagManager.Inst.GetAllItemDataByBagTypeAndQuality<ItemConfig>(ItemBagType.mount_equipment_material,mQualityArry[index]);
	
		m_MyScrollList.StartUpdataDragInfo (mMountDataList.Count, (Transform _SelectTransform,int _SelectIndex) => {
			ItemPref _ItemPref = _SelectTransform.GetComponent<ItemPref>();
			_ItemPref.SetData(mMountDataList[_SelectIndex],false);
			// Cells are added on every bind, so a reused cell can appear more than once;
			// deselecting duplicates is harmless.
			mItemPrefList.Add (_ItemPref);
			_ItemPref.SetClick ((GameObject _GetObject) => {
				foreach(var _Item in mItemPrefList)
				{
					_Item.SetSelect(false);
				}
				_ItemPref.SetSelect(true);
				mSelectItemData = mMountDataList[_SelectIndex];
				RefreshRightPanel();
			}
			,true);
			// Whenever the cell for index 0 is bound it is selected automatically, which also
			// refreshes the cost panel.
			if(_SelectIndex == 0)
			{
				_ItemPref.SetSelect(true);
				mSelectItemData = mMountDataList[_SelectIndex];
				RefreshRightPanel();
			}
		},MountEquipItemPath);
	}
	#endregion

	// 刷新打造图纸
	void RefreshRightPanel(){
		ItemPref _ItemPref = m_SelectItemobj.GetComponent<ItemPref>();
		_ItemPref.SetData(mSelectItemData,false);
		RefreshResList ();
	}
	// 刷新连属需求
	void RefreshResList(){
		mUpItemDataList.Clear ();
		mCommpoundConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig> (mSelectItemData.baseData.id);
		// Without a compound config the cost list is left cleared but the scroll list and slider
		// are not redrawn.
		if (mCommpoundConfig == null) {
			return;
		}

		// The first row carries no item: it shows "1:1" and a true state when no data job is
		// queued, else "0:1" and false.
		mUpItemDataList.Add(new UpItemData(null,Lang.get("MountForgeArryTip")+(MountForgeModel.Inst.DataMSGQueue == null?"1:1":"0:1"),MountForgeModel.Inst.DataMSGQueue == null?true:false,UpItemData.JumpType.MountForge));

		mCostList = BagManager.Inst.GetItemListForConfig (mCommpoundConfig.CostPropArray,1);
		for (int i = 0; i < mCostList.Count; i++) {
			// Bag types not listed, including mount_part_and_mount_equipment_part, keep the
			// MountForge jump.
			UpItemData.JumpType _Type = UpItemData.JumpType.MountForge;
			switch (mCostList [i].GetBagType) {
			case ItemBagType.mount_equipment:
				_Type = UpItemData.JumpType.MountEquip;
				break;
			case ItemBagType.mount_equipment_material:
				_Type = UpItemData.JumpType.MountData;
				break;
			case ItemBagType.mount_equipment_blueprint:
				_Type = UpItemData.JumpType.MountShop;
				break;
			case ItemBagType.goods:
				_Type = UpItemData.JumpType.House;
				break;
			case ItemBagType.mount_part_and_mount_equipment_part:
				break;
			}
			mUpItemDataList.Add (new UpItemData (mCostList [i], null, false,_Type));
		}
		m_ResScrollList.StartUpdataDragInfo (mUpItemDataList.Count, (Transform _SelectTransform,int _SelectIndex) => {
			_SelectTransform.GetComponent<UpItem>().RefreshItem(mUpItemDataList[_SelectIndex]);
		},BuildingItemPrefPath);
		RefreshUseSlider ();
	}
		
	void RefreshForge(){
		if (m_ForgeObj == null) {
			return;
		}
		// The countdown view appears only when the queued job is for the item now selected;
		// selecting another item shows the forge controls again.
		if (MountForgeModel.Inst.DataMSGQueue == null || MountForgeModel.Inst.DataMSGQueue.SID != mSelectItemData.sid) {
			m_ForgeObj.SetActive (false);
			this.m_ForgeBtn.gameObject.SetActive (true);
			this.m_ResScrollList.gameObject.SetActive (true);
			this.m_UseSlider.gameObject.SetActive (true);
			TimerManager.RemoveTimer (CountDown);
		} else {
			
			this.m_UseSlider.gameObject.SetActive (false);
			m_ForgeObj.SetActive (true);
			this.m_ForgeBtn.gameObject.SetActive (false);
			this.m_ResScrollList.gameObject.SetActive (false);
			// Called once directly so the bar fills before the first timer tick.
			CountDown ();
			TimerManager.AddTimer (1, CountDown);
		}
	}

	void CountDown(){
		MSGQueueItemData _SkillData = MountForgeModel.Inst.DataMSGQueue;
		if (_SkillData == null) {
			// RefreshForge then takes the no-job branch and removes this timer.
			RefreshForge ();
			return;
		}
		// Skips a zero NeedTime, which would divide by zero; e.g. 30 of 120 seconds spent sets the
		// bar to 0.25.
		if (_SkillData.NeedTime == 0) {
			return;
		}
		mCountDownSlider.value = _SkillData.SpendTime / (float)_SkillData.NeedTime;
		mCountDownSliderTxt.text = GameUtils.ConvertSecondSTo_h_m_s (_SkillData.LeftTime);
		this.m_MoneyAccelerateTxt.text = GameUtils.GetTimeAndResChangeRmb (_SkillData.LeftTime).ToString();
	}

	/// <summary>
	/// Count chosen on the slider, at least 1, sent with the forge request.
	/// </summary>
	int m_ForgeNum;
	// 刷新使用个数
	void RefreshUseSlider(){
		int _MaxNum = int.MaxValue;
		for (int i = 0; i < mUpItemDataList.Count; i++) {
			// The limit is the smallest bag-count-to-cost ratio using integer division, e.g. 7
			// held at 2 each and 10 held at 3 each both give 3. Rows without data are skipped, so
			// with no costs the maximum stays int.MaxValue.
			if (mUpItemDataList [i].mData != null && _MaxNum > BagManager.Inst.GetItemDataCountBySid (mUpItemDataList [i].mData.sid) / mUpItemDataList [i].mData.count) {
				_MaxNum = BagManager.Inst.GetItemDataCountBySid (mUpItemDataList [i].mData.sid) / mUpItemDataList [i].mData.count;
			}
		}

		m_UseSlider.minValue = 0;
		// A maximum below 1 is raised to 1, so the slider always allows one forge even when
		// materials are short.
		m_UseSlider.maxValue = _MaxNum < 1 ? 1 : _MaxNum;
		m_UseSlider.wholeNumbers = true;
		m_UseSlider.value = 1;
		// Called by hand so the cost rows are rebuilt for count 1 even when the value did not
		// change.
		OnSliderValueChange (m_UseSlider.value);
	}

	/// <summary>
	/// Anchored x for the hidden, half and full stops; PanelState relies on these matching the
	/// tween targets.
	/// </summary>
	private float m_HideNum = 1223f;
	private float m_ShowHalfNum = 1145f;
	private float m_ShowAllNum = 72f;
}
