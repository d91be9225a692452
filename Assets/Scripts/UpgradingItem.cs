/*
 * Shows one row of a list, filled in one of several ways depending on which Init method is called.
 * A row can show a building upgrade queue entry with a live countdown, a text line with a hint
 * icon, an item cost marked as enough or lacking, or a prerequisite building level with a go
 * button. OnAwake caches the child components and must run before any Init call. The upgrade Init
 * methods register a one-second BuildingOnTimer that rewrites the countdown and switches between
 * the go and free buttons at MSGQuequeManager.Inst.VipCanFreeSpeedTime. OnDestroy removes that
 * timer.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;
	
	//显示建筑升级信息
	//显示资源消耗
	//显示建筑前置需求

	public class UpgradingItem : MonoSwitch
	{
		/// <summary>
		/// contentColor marks a cost the bag can cover, and HintColor marks a lacking cost or an
		/// unmet prerequisite; both are applied through HandlerTextAddColor.
		/// </summary>
		Color32 titleColor=new Color32(0xdb,0xdb,0xdb,0x00);
		Color32 contentColor=new Color32(0xdb,0xdb,0xdb,0x00);
		Color32 HintColor=new Color32(0xff,0x4e,0x4e,0x00);

		private AorRawImage	mIcon;
		private Text		mDisplayWriting;

		private AorButton	mGotoBtn;
		private AorButton	mFreeBtn;

		private ImageMapping       mBtnIcon;
		private ImageMapping       mHintIcon;

		/// <summary>
		/// Set only by InitUpgradeData and read by the timer and both button handlers, so those
		/// need an upgrade Init first.
		/// </summary>
		private MSGQueueItemData	mUpgradeData;
		private string 				mUpgradedingTitle;
		private ItemData 			mItemData;

		public override void OnAwake()
		{
			base.OnAwake();

			mIcon			= transform.Find("Icon"		).GetComponent<AorRawImage	>();
			mDisplayWriting = transform.Find("Writing"	).GetComponent<Text			>();

			mGotoBtn		= transform.Find("Btn"		).GetComponent<AorButton	>();
			mFreeBtn		= transform.Find("FreeBtn"	).GetComponent<AorButton	>();
			
			mBtnIcon		= mGotoBtn.transform.Find("Icon"	).GetComponent<ImageMapping	>();
			mHintIcon       = transform.Find("HintIcon"	).GetComponent<ImageMapping	>();
		}

		public void InitUpgradeData(MSGQueueItemData _UpgradeData)
		{
			mUpgradeData = _UpgradeData;

			mIcon.gameObject.SetActive(false);
			mHintIcon.gameObject.SetActive(false);
			BuildingItemData data = BuildingManager.Inst.GetMatchBuildingModel(mUpgradeData.SID);
			// Builds a prefix such as "Name(3→4)," from the building's current level and the next
			// one.
			mUpgradedingTitle = data.GetName() + "(" + data.LV + "→" + (data.LV +1)+ ")," ;
			mDisplayWriting.text  = mUpgradedingTitle + GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
			TimerManager.AddTimer(1, BuildingOnTimer);

			Int32 LeftTime = mUpgradeData.LeftTime;
			// At or below the free threshold the text turns green and the free button shows; above
			// it the text turns red and the go button shows with icon index 0.
			if ( LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime) {
				mDisplayWriting.color=Def.GreenColor2;
				mGotoBtn.gameObject.SetActive(false);
				mFreeBtn.gameObject.SetActive(true);
			}else{
				mDisplayWriting.color=Def.RedColor;
				mGotoBtn.gameObject.SetActive(true);
				mFreeBtn.gameObject.SetActive(false);
				mBtnIcon.Index=0;
				mGotoBtn.gameObject.SetActive(true);
			}
			mGotoBtn.onClick.AddListener(OnUpgradeGotoBtn);
			mFreeBtn.onClick.AddListener(OnFreeBtn);
		}

		/// <summary>
		/// Same as the overload above, except the go button calls the supplied callback instead of
		/// OnUpgradeGotoBtn.
		/// </summary>
		public void InitUpgradeData(MSGQueueItemData _UpgradeData,UnityAction _BtnCallBack)
		{
			mUpgradeData = _UpgradeData;
			
			mIcon.gameObject.SetActive(false);
			mHintIcon.gameObject.SetActive(false);
			BuildingItemData data = BuildingManager.Inst.GetMatchBuildingModel(mUpgradeData.SID);
			mUpgradedingTitle = data.GetName() + "(" + data.LV + "→" + (data.LV +1)+ ")," ;
			mDisplayWriting.text  = mUpgradedingTitle + GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
			TimerManager.AddTimer(1, BuildingOnTimer);
			
			Int32 LeftTime = mUpgradeData.LeftTime;
			if ( LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime) {
				mDisplayWriting.color=Def.GreenColor2;
				mGotoBtn.gameObject.SetActive(false);
				mFreeBtn.gameObject.SetActive(true);
			}else{
				mDisplayWriting.color=Def.RedColor;
				mGotoBtn.gameObject.SetActive(true);
				mFreeBtn.gameObject.SetActive(false);
				mBtnIcon.Index=0;
				mGotoBtn.gameObject.SetActive(true);
			}
			mGotoBtn.onClick.AddListener(_BtnCallBack);
			mFreeBtn.onClick.AddListener(OnFreeBtn);
		}

		public void InitWritingAndHint(String _ShowString,Boolean _HintState,Color32 _StringColor)
		{
			mIcon.LoadImage("Textures/Building/MSGQueue");
			mHintIcon.gameObject.SetActive(true);
			mDisplayWriting.text  = ColorTools.HandlerTextAddColor(_StringColor,_ShowString);
			// A true state shows hint frame 0 and a false state shows frame 1.
			mHintIcon.Index = _HintState ? 0 : 1;
			mGotoBtn.gameObject.SetActive(false);
		}

		public void InitCostData(ItemData _Data)
		{
			mItemData = _Data;
			mHintIcon.gameObject.SetActive(true);
			mIcon.LoadImage(mItemData.baseData.alphaIcon);
			mGotoBtn.gameObject.SetActive(false);
			String showString = mItemData.name + ":" + mItemData.count;
			// If the bag holds enough, the row uses contentColor and frame 0; otherwise it uses
			// HintColor and frame 1.
			if(BagManager.Inst.CheckItemCountEoungh(mItemData)) {
				mDisplayWriting.text = ColorTools.HandlerTextAddColor(contentColor,showString);
				mHintIcon.Index = 0;
			}
			else {
				mDisplayWriting.text = ColorTools.HandlerTextAddColor(HintColor,showString);
				mHintIcon.Index = 1;
			}
		}

		public void InitPrecondition(String _PreBuildingName,Int32 _PreconditionLV,CallBack _GotoCallBack)
		{
			mIcon.LoadImage("Textures/Building/LordMansion");
			mGotoBtn.gameObject.SetActive(true);
			mGotoBtn.onClick.AddListener(() =>
			{
				_GotoCallBack();
			});
			// Produces "name:" followed by the localized level label and the required level.
			String showString = _PreBuildingName +":"+ Lang.get ("BuildingUpgrade_LV1") + _PreconditionLV;
			mDisplayWriting.text = ColorTools.HandlerTextAddColor(HintColor,showString);
			mHintIcon.gameObject.SetActive(false);
			mHintIcon.Index = 1;
		}

		private void BuildingOnTimer()
		{
			mDisplayWriting.text  = mUpgradedingTitle + GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
			// Applies the same threshold as InitUpgradeData on every tick, so the row switches to
			// the free button once the time falls to the threshold.
			if ( mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime) {
				mGotoBtn.gameObject.SetActive(false);
				mFreeBtn.gameObject.SetActive(true);
				mDisplayWriting.color=Def.GreenColor2;
			}else{
				mGotoBtn.gameObject.SetActive(true);
				mFreeBtn.gameObject.SetActive(false);
				mDisplayWriting.color=Def.RedColor;
			}
		}
		private void OnUpgradeGotoBtn()
		{
			YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CheckBuildingBuild);
			// SID is narrowed to Int32 before it becomes a BuildingSID.
			BuildingSID sid = (BuildingSID)(Int32)mUpgradeData.SID;
			FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction(sid,null);
		}

		private void OnFreeBtn(){
			// Sets NeedTime to zero on the entry held by this row only when the time left is
			// within the free threshold.
			if( mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
				mUpgradeData.NeedTime=0;
		}

		protected override void OnDestroy()
		{
			// Stops the countdown timer that the upgrade Init methods registered.
			TimerManager.RemoveTimer(BuildingOnTimer);
		}

	}
