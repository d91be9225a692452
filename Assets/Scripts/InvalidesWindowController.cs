/*
 * Drives a treatment window that shows one of two panels, depending on
 * InvalidesModel.Inst.IsTreatment. The "Before" panel lets the player pick how many wounded to
 * treat and pay for it. The "After" panel tracks a running treatment queue entry. Initialization
 * caches the child components, wires the buttons, subscribes to global events and draws the first
 * view. RefreshView is the hub that every handler and event returns to: it swaps the panels and
 * either starts a one-second RefreshPBH timer or stops it and rebuilds the slider and costs. The
 * field chooseCount is shared state: the slider and the input field write it, and both treatment
 * buttons and RefreshCost read it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;


//废墟
public class InvalidesWindowController : GuiTreeController {
	/// <summary>
	/// Only one of these two panels is active at a time; RefreshView sets them from IsTreatment.
	/// </summary>
	private Transform beforePanel;
	private Transform afterPanel;
	private Transform InfoPanel;
	
	private AorRawImage imgBg;

	private AorButton m_close;  			//关闭//
	private AorButton rightBtn;
	private AorButton leftBtn;
	private AorButton afterRightBtn;
	private AorButton afterLeftBtn;
	private AorButton afterItemSpeedBtn;
	
	private Text buildingName;
	private Text buildingLv;
	private Text costTimeLabel; 		//左下角时间价格文本
	private Text costRmbLabel; 			//右下角价格文本

	private Text surplusTimeLabel; 		//左下
	private Text surplusTimeCostLabel; 	//右下
	private Text afterLeftBtnWriting;   //剩下花费
	private Text maxChooseCount;		//选择个数

	/// <summary>
	/// Holds the Text1 and Text2 labels; index 0 shows capacity and index 1 shows the current
	/// limit, both filled by RefreshView.
	/// </summary>
	private List<Text> infoTrans;

	private Text recruitingTip; 	    //招兵中的提示
	private Slider slider;
	private Slider slider_Time;

	private AorInputField nowChooseCountInput;
	/// <summary>
	/// Number of wounded selected, written by SliderValueChange and RefreshView and read at click
	/// time by both treatment buttons.
	/// </summary>
	private int chooseCount;

	/// <summary>
	/// 初始化
	/// </summary>
	protected override void Initialization(){
		base.Initialization();

		// Every lookup below hangs off this child; if a path is absent, Find returns null and the
		// chained GetComponent throws.
		Transform window = transform.Find ("Window#");

		//背景
		buildingName = window.Find("Background/Txt_Title").GetComponent<Text>();
		buildingLv= window.Find("Lv/Txt_Level").GetComponent<Text>();
		buildingName.text = BuildingManager.Inst.GetBuildingName (BuildingSID.Invalides);
		imgBg = window.Find("Background/Invalides_Image").GetComponent<AorRawImage>();
		imgBg.LoadImage("Textures/bg/Bg_Invalides");
		//左
		beforePanel = window.Find("Before");
		leftBtn = beforePanel.Find("leftBtn").GetComponent<AorButton>();
		leftBtn.onClick.AddListener (LeftBtnClick);
		rightBtn = beforePanel.Find("rightBtn").GetComponent<AorButton>();
		rightBtn.onClick.AddListener (RightBtnClick);
		slider = beforePanel.Find ("Slider").GetComponent<Slider>();
		costTimeLabel = beforePanel.Find ("rightBtn/Cost").GetComponent <Text>();
		costRmbLabel = beforePanel.Find ("leftBtn/Cost").GetComponent <Text>();
		nowChooseCountInput = beforePanel.Find("chooseCount/InputField").GetComponent<AorInputField>();
		nowChooseCountInput.onEndEdit.AddListener(OnChooseCountFiledChange);
		maxChooseCount=beforePanel.Find("chooseCount/SumNum").GetComponent<Text>();

		//右
		afterPanel = window.Find("After");
		m_close = window.Find("closeBtn").GetComponent<AorButton>();
		m_close.onClick.AddListener(Close);

		afterRightBtn = afterPanel.Find("Btn_Cancel").GetComponent<AorButton>();
		afterRightBtn.onClick.AddListener(AfterRightBtnClick);
		afterLeftBtn = afterPanel.Find("Btn_UpgradeImmediate").GetComponent<AorButton>();
		afterLeftBtn.onClick.AddListener(AfterLeftBtnClick);


		afterItemSpeedBtn= afterPanel.Find("Btn_UpgradeItemSpeed").GetComponent<AorButton>();
		afterItemSpeedBtn.onClick.AddListener(AfterItemSpeedBtnClick);
		// The item speed-up button stays hidden while CrossBattleModel.Inst.IsInServer is true.
		if(CrossBattleModel.Inst.IsInServer)
			afterItemSpeedBtn.gameObject.SetActive(false);

		slider_Time = afterPanel.Find("Slider").GetComponent<Slider>();
		surplusTimeLabel = afterPanel.Find("surplusTime").GetComponent<Text>();
		surplusTimeCostLabel = afterPanel.Find("Btn_UpgradeImmediate/Cost").GetComponent<Text>();
		afterLeftBtnWriting = afterPanel.Find("Btn_UpgradeImmediate/Text").GetComponent<Text>();
		afterPanel.Find ("Btn_UpgradeItemSpeed/Text").GetComponent<AorText>().fontSize =18;
		recruitingTip = afterPanel.Find ("Tip").GetComponent<Text>();
	
		InfoPanel = window.Find("infoPanel/InfoGrid");
		infoTrans = new List<Text> ();
		// Looks up children named Text1 and Text2, giving infoTrans exactly the two entries
		// RefreshView indexes.
		for (int i = 1; i <= 2;i ++){
			Text gem = GameUtils.GetChild<Text> (InfoPanel, string.Format ("Text{0}", i));
			infoTrans.Add(gem);
		}

		// Both calls must come after every field above is assigned, because RefreshView reads all
		// of them.
		SetEvent ();
		RefreshView ();
		// Clears the global AorButton flag so buttons respond once the window is built.
		AorButton.IsDisableAllBtn=false;
	}

	/// <summary>
	/// 设置事件
	/// </summary>
	private void SetEvent (){
		// Three of the four events share OnQueueOver, which filters by payload; OnDestroy removes
		// each subscription.
		YKApplication.Instance.GlobalEvent.AddEvent (eNameUI.Invalides_Update, OnQueueOver);
		YKApplication.Instance.GlobalEvent.AddEvent (MSGQueueState.QueueChange, OnQueueOver);
		YKApplication.Instance.GlobalEvent.AddEvent (BuildingStateChange.NormalUpgradeTimeOver, OnQueueOver);
		YKApplication.Instance.GlobalEvent.AddEvent (eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
	}

	/// <summary>
	/// .初始化滑块
	/// </summary>
	private void InitSlider(){
		slider.minValue = 0;
		slider.maxValue = InvalidesModel.Inst.Data.CanTreatNum;
		slider.wholeNumbers = true;
		// Starts at the smaller of wounded count and treatable count, e.g. 30 wounded with
		// CanTreatNum 20 gives 20, and 5 wounded gives 5.
		Single value = InvalidesModel.Inst.Data.NowWoundedCount >= InvalidesModel.Inst.Data.CanTreatNum ? slider.maxValue: InvalidesModel.Inst.Data.NowWoundedCount;
		slider.value = value;
		// Called by hand because the listener is not attached yet, so chooseCount and the cost
		// labels match the starting value.
		SliderValueChange (value);
		// Replacing the event drops listeners from earlier InitSlider calls, so each RefreshView
		// leaves exactly one handler.
		slider.onValueChanged = new Slider.SliderEvent();
		slider.onValueChanged.AddListener(SliderValueChange);	//这句也必须得调用
	}

	/// <summary>
	/// 消息队列结束
	/// </summary>
	/// <param name="objs">Objs.</param>
	private void OnQueueOver (params object[] objs){
		// With no payload it always refreshes; a BuildingUpgrade payload refreshes only when
		// objs[1] is this building's SID, a Formation payload always refreshes, and any other type
		// returns. The unboxing casts need objs[0] to be an MSGQueueType and objs[1] a boxed
		// Int64.
		if(objs!=null&&objs.Length!=0) {
			if (MSGQueueType.BuildingUpgrade==(MSGQueueType)objs[0]) {
				if((Int64)objs[1]!=(Int64)BuildingSID.Invalides){
						return;
				}
			}else if(MSGQueueType.Formation!=(MSGQueueType)objs[0]){
				return;
			}
		}
			RefreshView();
	}
	private void OnReceiveVipFreeReachUpdate (params object[] args)
	{
		// Expects at least one argument of type MSGQueueType and refreshes only for the Invalides
		// queue.
		MSGQueueType _Type =(MSGQueueType)args[0];
		if (_Type == MSGQueueType.Invalides) {
			RefreshView ();
		}
	}

	/// <summary>
	/// 关闭
	/// </summary>
	private void Close (){
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.InvalidesWindow);
	}

	/// <summary>
	/// 滑块移动值修改
	/// </summary>
	/// <param name="value">Value.</param>
	private void SliderValueChange(Single value){
		chooseCount = (Int32)value;
		RefreshCost ();
	}
	
	/// <summary>
	/// 注射按钮
	/// </summary>
	private void LeftBtnClick(){
		// Instant treatment paid with Rmb; it is refused while a timed treatment runs.
		if (InvalidesModel.Inst.IsTreatment) {
			Log.Warning("正在治疗中，点击无效");
			return;
		}
		if(chooseCount<=0){
			// The float message differs depending on whether there are any wounded at all.
			PopViewManager.Instance.ShowFloatView(InvalidesModel.Inst.Data.NowWoundedCount > 0?Lang.get("Invalides_Tip4"):Lang.get("Invalides_Tip3"));
			return;
		}
		List<ItemData> itemList = InvalidesModel.Inst.Data.CalcCostItemWithNum (chooseCount);
		Int64 needTime = InvalidesModel.Inst.Data.CalcCostTimeWithNum (chooseCount);
		// Folds the time and items for chooseCount into one Rmb price, which is checked before the
		// confirm dialog opens.
		Int32 cost = GameUtils.GetTimeAndResChangeRmb (needTime, itemList);
		if (!PlayerModel.Inst.CheckCoinEnough (ResType.Res_Rmb,cost))
			return;
		PopViewManager.Instance.ShowConfirmView (Lang.get("Tip_CostRmbSpeedUp2",cost,Lang.get("BuildingUpgradeBar_Invalides")), Lang.get("Common_Title"), "", args => {
			// Uses mode 1 of BarrackRecruit. The callback reads chooseCount when it runs, not when
			// the button was clicked. After the server replies, it deducts Rmb locally, finishes
			// the treatment, redraws, and dispatches Invalides_Update, which OnQueueOver also
			// receives with no payload.
			GameNetBase.getNet<BuildingNet>().BarrackRecruit((long)BuildingSID.Invalides, chooseCount,1, (object startTime) => {
				PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb,cost);
				InvalidesModel.Inst.TreatOver(chooseCount);
				RefreshView();
				YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Invalides_Update);
			});

		});
	}


	/// <summary>
	/// Timed treatment paid with items, using mode 0; it is allowed only when no treatment is
	/// running.
	/// </summary>
	private void RightBtnClick(){
		if (chooseCount<=0) {
			PopViewManager.Instance.ShowFloatView(InvalidesModel.Inst.Data.NowWoundedCount > 0?Lang.get("Invalides_Tip4"):Lang.get("Invalides_Tip3"));
			return;
		}
		if (!InvalidesModel.Inst.IsTreatment) {
			List<ItemData> costList 	= InvalidesModel.Inst.Data.CalcCostItemWithNum (chooseCount);
			// Items are only checked here; they are removed in the callback after the server
			// accepts.
			if(!BagManager.Inst.CheckItemCountEnough(costList))
				return;
			GameNetBase.getNet<BuildingNet>().BarrackRecruit ((long)BuildingSID.Invalides, chooseCount, 0, (object msg) => {
				
				BagManager.Inst.RemoveItemData<ItemData>(costList);
				MSGQueueItemData data = new MSGQueueItemData();
				data.QueueType = MSGQueueType.Invalides;
				data.DisplayTitle = Lang.get("Invalides_Tip2");
				data.SID = chooseCount;
				// The reply is read as an ErlArray holding start time and need time. SID stores
				// the treated count, which RefreshPBH later shows in recruitingTip.
				ErlArray arr = msg as ErlArray;
				data.StartTime = int.Parse (arr.Value [0].getValueString ());
				data.NeedTime = int.Parse (arr.Value [1].getValueString ());
				MSGQuequeManager.Inst.AddToMSGQueue(data);
				PopViewManager.Instance.ShowFloatView(Lang.get("Tips_StartCure"));
				RefreshView ();
			});
		}
		else {
			PopViewManager.Instance.ShowFloatView(Lang.get("Invalides_Tip1"));
		}
	}
	
	private void AfterRightBtnClick (){
		// IsTreatment is checked again inside the confirm callback because the treatment may
		// finish while the dialog is open. The queue end time, StartTime + NeedTime, is passed as
		// the last argument.
		if (!InvalidesModel.Inst.IsTreatment)
						return;
		PopViewManager.Instance.ShowConfirmView(Lang.get("Invalides_Cancel_Tip"), "", "", (args) => {
			if(!InvalidesModel.Inst.IsTreatment)
				return;
			MSGQuequeManager.Inst.CancleQueue(InvalidesModel.Inst.GetQueueInvalides.QueueType,InvalidesModel.Inst.GetQueueInvalides.SID,-1,()=>{
				RefreshView();
			});
		},null,InvalidesModel.Inst.GetQueueInvalides.StartTime+ InvalidesModel.Inst.GetQueueInvalides.NeedTime);
	}

	private void AfterLeftBtnClick (){
		// The confirm text reuses surplusTimeCostLabel, so the price shown is whatever the last
		// RefreshPBH tick wrote; the view redraws only when the model reports success.
		PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2",surplusTimeCostLabel.text.Trim(),Lang.get("BuildingUpgradeBar_Invalides")), Lang.get("Common_Title"), "", args => {
			InvalidesModel.Inst.AfterLeftBtnClick(_IsSucess=>{
				if(_IsSucess)
				RefreshView();
			});
		});
	}
	private void AfterItemSpeedBtnClick()
	{
		FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Invalides,BuildingSpeedUseType.ItemSpeed,BuildingSpeedOnType.BuildingFunction);
	}

	#region 刷新
	public void RefreshView(){
	
		bool isCure = InvalidesModel.Inst.IsTreatment;
		beforePanel.gameObject.SetActive (!isCure);
		afterPanel.gameObject.SetActive (isCure);
		if (isCure) {
			RefreshPBH();
			// RefreshPBH runs once immediately so the panel is filled before the first timer tick;
			// the timer is removed on the non-treating branch and in OnDestroy.
			TimerManager.AddTimer(1, RefreshPBH);
		}else {
						TimerManager.RemoveTimer(RefreshPBH);
						// This provisional count is replaced by InitSlider, whose
						// SliderValueChange sets chooseCount to the slider's start value.
						chooseCount = InvalidesModel.Inst.Data.CanTreatNum > 0 ? 1 : 0;
						RefreshCost ();
						InitSlider();
				}
		buildingLv.text = Lang.get ("Common_Level", InvalidesModel.Inst.Data.LV);
		// Capacity is shown as "wounded/countLimit", e.g. "12/50".
		RefrsehInfoLabel (infoTrans [0], Lang.get ("Invalides_Capacity"), InvalidesModel.Inst.Data.NowWoundedCount.ToString()+"/"+InvalidesModel.Inst.NowLvConfig.countLimit.ToString());
		RefrsehInfoLabel (infoTrans [1], Lang.get ("Invalides_CurInjured"), InvalidesModel.Inst.Data.GetCurrentTreatSoldierLimit().ToString());
	}

	public void RefreshCost(){
		nowChooseCountInput.text = chooseCount.ToString ();
		string tmpStr = InvalidesModel.Inst.Data.CanTreatNum.ToString ();
		// The input length is limited to the digit count of CanTreatNum, e.g. 150 allows 3
		// characters; OnChooseCountFiledChange clamps values such as 999.
		nowChooseCountInput.characterLimit =tmpStr.Length;
		maxChooseCount.text = string.Format("/{0}",tmpStr);
		Int64 costTime = InvalidesModel.Inst.Data.CalcCostTimeWithNum (chooseCount);
		costTimeLabel.text = Lang.get("Common_CostTime",GameUtils.ConvertSecondSTo_h_m_s(costTime));
		string stone_s=BriefTextPicHandler.GetPicString (ItemData.GetNewItemData(90101,null,1));
		costRmbLabel.text = stone_s+ GameUtils.GetTimeAndResChangeRmb(costTime);
		BriefTextPicHandler.ShowLabel(costRmbLabel,1f);
	}

	public void RefreshPBH(){
		// With no queue entry the tick does nothing; the timer keeps running until RefreshView or
		// OnDestroy removes it.
		if(InvalidesModel.Inst.GetQueueInvalides==null)
			return;
		MSGQueueItemData data = InvalidesModel.Inst.GetQueueInvalides;
		// Casting to Single first makes this a fractional progress value, e.g. 30 of 120 seconds
		// gives 0.25.
		slider_Time.value = (Single)data.SpendTime / data.NeedTime;
		surplusTimeLabel.text = GameUtils.ConvertSecondSTo_h_m_s( data.LeftTime);
		string stone_s=BriefTextPicHandler.GetPicString(ItemData.GetNewItemData(90101,null,1));
		// Treatment is free when the VIP free rule applies to this building and LeftTime is within
		// VipCanFreeSpeedTime. With a threshold of 300, a LeftTime of 250 hides the cost and shows
		// "Free". The next line tests the exact opposite condition.
		surplusTimeCostLabel.gameObject.SetActive(!BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Invalides)||data.LeftTime>MSGQuequeManager.Inst.VipCanFreeSpeedTime);
		afterLeftBtnWriting.text=(BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Invalides)&&data.LeftTime<=MSGQuequeManager.Inst.VipCanFreeSpeedTime)?Lang.get("Common_Free"):Lang.get("Common_RMBSpeed");
		afterLeftBtnWriting.GetComponent<AorText>().fontSize=18;
		surplusTimeCostLabel.text = stone_s+ GameUtils.GetTimeAndResChangeRmb(data.LeftTime);
		BriefTextPicHandler.ShowLabel(surplusTimeCostLabel,1f);
		// data.SID holds the count that RightBtnClick stored, not a building id.
		recruitingTip.text = Lang.get("Invalides_RecruitingTip",data.SID);
	}

	private void RefrsehInfoLabel(Text _text,string _name,string _value){
		_text.text = string.Format("{0}:{1}", _name, _value);
	}

	private void OnChooseCountFiledChange(string str){
		// Empty input counts as 0, and the parsed value is clamped to 0..CanTreatNum, e.g. 500
		// with CanTreatNum 120 becomes 120. The slider is set only when the value differs, and
		// that change fires SliderValueChange to update chooseCount and the costs.
		Int32 tmp=string.IsNullOrEmpty(str)?0:GameUtils.Str2Int(str);
		Int32 tmpClamp= Mathf.Clamp(tmp,0,InvalidesModel.Inst.Data.CanTreatNum);
		nowChooseCountInput.text=tmpClamp.ToString();
		if(slider.value!=tmpClamp)
			slider.value=tmpClamp;
	}
	#endregion

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy(){
		base.OnDestroy ();
		// Removes the timer and all four subscriptions from SetEvent so that no callback reaches
		// this destroyed window.
		TimerManager.RemoveTimer (RefreshPBH);
		YKApplication.Instance.GlobalEvent.RemoveEvent (eNameUI.Invalides_Update,OnQueueOver);
		YKApplication.Instance.GlobalEvent.RemoveEvent (MSGQueueState.QueueChange,OnQueueOver);
		YKApplication.Instance.GlobalEvent.RemoveEvent (BuildingStateChange.NormalUpgradeTimeOver,OnQueueOver);
		YKApplication.Instance.GlobalEvent.RemoveEvent (eName.ReachVipCanFreeSpeedTime,OnReceiveVipFreeReachUpdate);
	}
}
