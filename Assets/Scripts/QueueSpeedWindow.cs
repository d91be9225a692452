/*
 * Speeds up a building's running queue, either its upgrade or one of its function queues, paid
 * with RMB currency or with speed items from the bag, and offers a free finish once the remaining
 * time is within the VIP free threshold. Initialization reads the building area SID, the payment
 * view and the upgrade or function mode from the window start arguments, subscribes to two queue
 * events and starts a timer. RefreshData pulls the queue records for the building from
 * MSGQuequeManager into fields. RefreshView then picks one of four layouts from the two enums,
 * rewires the shared speed button, or closes the window when the chosen mode has no queue record.
 * OnBarTimer redraws the progress bar, countdown and cost text from LeftTime on each call, and
 * OnDestroy removes the timer and both event handlers added in Initialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.layout;

/// <summary>
/// Both enums default to the RMB view and upgrade mode but are overwritten from the start arguments
/// in Initialization, which must run after OnAwake because it reads mThisAorWindowBase.
/// </summary>
public class QueueSpeedWindow : GuiTreeController
{
    #region UIComponent

    /// <summary>
    /// Window base looked up on this same GameObject in OnAwake; Initialization reads its
    /// StartArgs, so without it Initialization throws.
    /// </summary>
    private AorWindowBase mThisAorWindowBase;

    /// <summary>
    /// Background resized per layout: width stays 528 while height is 173 for a paid RMB upgrade,
    /// 204 for a free RMB upgrade and for both RMB function cases, and 210 for both item views.
    /// </summary>
    private RectTransform mPanelBG;

    /// <summary>
    /// Sort界面
    /// </summary>
    private GameObject mSortPanel;

    /// <summary>
    /// Collapsed-state button of the queue selector; its label shows the selected function entry as
    /// a 1-based number, so mSortSelectIndex 0 shows 1.
    /// </summary>
    private AorButton mSortOpenBtn;

    /// <summary>
    /// Template cloned into mSortContent by RefrshSortPanel, once for the header entry and once for
    /// every other function entry.
    /// </summary>
    private GameObject mSortItemPref;

    private GameObject mSortDownPanel;

    /// <summary>
    /// Parent of the cloned selector entries; RefrshSortPanel clears its children before rebuilding
    /// so entries do not pile up.
    /// </summary>
    private Transform mSortContent;

    private AorButton mCloseBtn;

    private AorButton mUpgradeSpeedPanelBtn;

    private AorButton mFucntionSpeedPanelBtn;

    /// <summary>
    /// The one action button shared by all four layouts; each Refresh*View removes its listeners
    /// and attaches the handler for the current mode and payment view.
    /// </summary>
    private AorButton mSpeedBtn;

    private AorImage mSpeedBtnImage;

    private Text mSpeedBtnWriting;

    /// <summary>
    /// Node showing the RMB cost beside the button; visible only while a paid RMB finish is on
    /// offer, hidden in free states and in both item views.
    /// </summary>
    private GameObject mSpeedBtnUpDescNode;

    private Text mSpeedBtnUpDescWriting;

    /// <summary>
    /// Explanatory text shown in the RMB views and hidden in the item views, where the item list
    /// takes its place.
    /// </summary>
    private Text mSpeedDesc;

    /// <summary>
    /// Scroll list of speed items, active only in the item views and filled from mAllItemDatas.
    /// </summary>
    private MyScrollList mMyScrollList;

    /// <summary>
    /// Progress bar whose LoadedBytes is set by OnBarTimer as a percentage from 0 to 100 of elapsed
    /// queue time.
    /// </summary>
    private ProgressBarHandler mProgressBar;

    /// <summary>
    /// Level-change text (current and next level) shown in upgrade mode; mProgressFunctionDesc is
    /// shown instead in function mode.
    /// </summary>
    private GameObject mProgressUpgradeDesc;

    private Text mProgressUpgradeDescCurLV;

    private Text mProgressUpgradeDescNextLv;

    private Text mProgressFunctionDesc;

    /// <summary>
    /// Remaining time text, rewritten from LeftTime on each OnBarTimer call.
    /// </summary>
    private Text mProgressCountDown;

    #endregion UIComponent

    #region Datas

    /// <summary>
    /// Building area key taken from StartArgs[0]; used to look up mCurBuildingAreaItemData and
    /// passed to FinishUpgrade on a paid RMB upgrade finish.
    /// </summary>
    private long mBuildingAreaSID;

    /// <summary>
    /// Payment view: RMBSpeed shows currency cost and description text, ItemSpeed shows the bag
    /// item list; replaced from StartArgs[1] during Initialization.
    /// </summary>
    private BuildingSpeedUseType mOpenPanelType = BuildingSpeedUseType.RMBSpeed;

    /// <summary>
    /// Backing field for mUpgradeOrFucntion; write through the property so changes raise
    /// mUpgradeOrFunctionChanged.
    /// </summary>
    private BuildingSpeedOnType m_UpgradeOrFucntion = BuildingSpeedOnType.BuildingUpgrade;
    private BuildingSpeedOnType mUpgradeOrFucntion
    {
        get { return m_UpgradeOrFucntion; }
        // The setter flags a change only when the value differs, so assigning the current mode
        // again does not make the item list rebuild or re-pick its default selection.
        set
        {
            if (m_UpgradeOrFucntion != value)
            {
                m_UpgradeOrFucntion = value;
                mUpgradeOrFunctionChanged = true;
            }
        }
    }

    /// <summary>
    /// Raised by the property setter and forced true in Initialization; RefreshItemListData clears
    /// it after choosing a default item and rebuilding the scroll list, so it stays set through RMB
    /// refreshes until an item view is drawn.
    /// </summary>
    private bool mUpgradeOrFunctionChanged;

    /// <summary>
    /// Upgrade queue record for this building; null when no upgrade is running, which makes
    /// RefreshView close the window in upgrade mode. Several paths write NeedTime, SpendTime and
    /// LeftTime on this record directly.
    /// </summary>
    private MSGQueueItemData mBuildingUpgradeMsgData;

    /// <summary>
    /// Function queue records for this building, indexed by mSortSelectIndex; starts empty and is
    /// replaced only when the building reports function queue data, and an empty list closes the
    /// window in function mode.
    /// </summary>
    private List<MSGQueueItemData> mBuildingFunctionMsgDatas = new List<MSGQueueItemData>();

    /// <summary>
    /// Index into mBuildingFunctionMsgDatas of the entry being shown and sped up; RefreshData and
    /// OnFunctionPanelBtn reset it to 0, the queue selector sets it.
    /// </summary>
    private int mSortSelectIndex;

    /// <summary>
    /// Whether the queue selector shows its expanded list; every RefreshData sets it back to
    /// collapsed.
    /// </summary>
    private bool mIsSortOpen;

    /// <summary>
    /// Building area model; its BuildingItemData.SID is used both as a BuildingSID for the
    /// per-building switches and, cast to MSGQueueType, as this building's function queue type.
    /// </summary>
    private BuildingAreaItemData mCurBuildingAreaItemData;

    /// <summary>
    /// Speed items usable on the current queue, rebuilt and sorted by RefreshItemListData; the
    /// scroll list binds rows to it by index.
    /// </summary>
    private List<SpeedItemTypeData> mAllItemDatas = new List<SpeedItemTypeData>();

    /// <summary>
    /// Item used by the item-view speed button; null when the list is empty, in which case a paid
    /// click shows a float message instead of sending a request.
    /// </summary>
    private SpeedItemTypeData mSelectItemData;

    /// <summary>
    /// Progress bar anchor for the paid RMB upgrade layout.
    /// </summary>
    private Vector3 RmbUpgradeBarPos = new Vector3(4, 15, 0);

    /// <summary>
    /// Progress bar anchor for the free RMB upgrade layout and for both RMB function layouts.
    /// </summary>
    private Vector3 RmbUpgradeBarPos1 = new Vector3(4, (-18), 0);

    /// <summary>
    /// Progress bar anchor used by both item layouts.
    /// </summary>
    private Vector3 RmbUpgradeBarPos2 = new Vector3(4, (-33), 0);

    /// <summary>
    /// Row selected in mAllItemDatas, kept across refreshes and clamped when the list shrinks.
    /// </summary>
    private int mSelectItemIndex;

    #endregion Datas

    /// <summary>
    /// Caches every child it uses by fixed hierarchy path. Transform.Find returns null for a path
    /// that does not exist, so a renamed or moved node makes the following GetComponent or
    /// gameObject access throw; the paths must match the prefab exactly, spelling included.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        this.mThisAorWindowBase = base.transform.GetComponent<AorWindowBase>();

        this.mPanelBG = base.transform.Find("Background/PanelBg").GetComponent<RectTransform>();
        //sortPanel
        this.mSortPanel = base.transform.Find("SortPanel").gameObject;
        this.mSortOpenBtn = mSortPanel.transform.Find("OpenBtn").GetComponent<AorButton>();
        this.mSortItemPref = mSortPanel.transform.Find("FilterItemPref").gameObject;
        this.mSortDownPanel = mSortPanel.transform.Find("OpenDownPanel").gameObject;
        this.mSortContent = mSortDownPanel.transform.Find("FilterContetn");
        this.mCloseBtn = base.transform.Find("CloseBtn").GetComponent<AorButton>();
        this.mUpgradeSpeedPanelBtn = base.transform.Find("UpBtns/UpgradeSpeedPanelBtn").GetComponent<AorButton>();
        this.mFucntionSpeedPanelBtn = base.transform.Find("UpBtns/FunctionSpeedPanelBtn").GetComponent<AorButton>();
        this.mSpeedBtn = base.transform.Find("SpeedBtn").GetComponent<AorButton>();
        this.mSpeedBtnImage = mSpeedBtn.GetComponent<AorImage>();
        this.mSpeedBtnWriting = mSpeedBtn.transform.Find("Writing").GetComponent<Text>();
        this.mSpeedBtnUpDescNode = mSpeedBtn.transform.Find("UpDesc").gameObject;
        this.mSpeedBtnUpDescWriting = mSpeedBtn.transform.Find("UpDesc/Writing").GetComponent<Text>();
        this.mSpeedDesc = base.transform.Find("UpgradeSpeedPanel/SpeedDesc").GetComponent<Text>();
        this.mMyScrollList = base.transform.Find("UpgradeSpeedPanel/ScrollRect").GetComponent<MyScrollList>();
        this.mProgressBar = base.transform.Find("UpgradeSpeedPanel/UpgradeProgressBar").GetComponent<ProgressBarHandler>();
        this.mProgressUpgradeDesc = mProgressBar.transform.Find("UpgradeDesc").gameObject;
        this.mProgressUpgradeDescCurLV = mProgressUpgradeDesc.transform.Find("CurLV").GetComponent<Text>();
        this.mProgressUpgradeDescNextLv = mProgressUpgradeDesc.transform.Find("NextLV").GetComponent<Text>();
        this.mProgressFunctionDesc = mProgressBar.transform.Find("FunctionDesc").GetComponent<Text>();
        this.mProgressCountDown = mProgressBar.transform.Find("CountDown").GetComponent<Text>();
    }

    /// <summary>
    /// Reads start arguments, subscribes and draws the first frame. RefreshData must fill the queue
    /// fields before RefreshView reads them, and the change flag is forced true because the mode
    /// from StartArgs may equal the field default, in which case the setter would not raise it and
    /// no default item row would be chosen.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        // StartArgs[0] goes through ToString and long.Parse, so any boxed value whose text is a
        // whole number works; other text throws FormatException.
        this.mBuildingAreaSID = long.Parse(this.mThisAorWindowBase.StartArgs[0].ToString());

        // Both enum arguments are unboxed directly, so StartArgs[1] and StartArgs[2] must hold
        // boxed values of these enums; an incompatible boxed type throws InvalidCastException.
        this.mOpenPanelType = (BuildingSpeedUseType) this.mThisAorWindowBase.StartArgs[1];
        this.mUpgradeOrFucntion = (BuildingSpeedOnType) this.mThisAorWindowBase.StartArgs[2];
        //查找当前的BuildingItemData
        this.mCurBuildingAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModel(this.mBuildingAreaSID);

        // Close and the two mode tab listeners are added once here.
        this.mCloseBtn.onClick.AddListener(this.OnClose);
        this.mUpgradeSpeedPanelBtn.onClick.AddListener(this.OnUpgradePanelBtn);
        this.mFucntionSpeedPanelBtn.onClick.AddListener(this.OnFunctionPanelBtn);
        //监听事件
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshViewEvent);
        // Both events share RefreshViewEvent, which expects the queue type at index 0 and the
        // queue SID at index 1; OnDestroy removes both registrations.
        Main.Inst.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, RefreshViewEvent);
        RefreshData();
        this.mUpgradeOrFunctionChanged = true;
        this.RefreshView();
        // Called once right away so the bar and countdown are filled before the timer first fires;
        // the timer is removed in OnDestroy.
        this.OnBarTimer();
        TimerManager.AddTimer(1, OnBarTimer);

        // Resets the static AorButton flag to false once setup has finished.
        AorButton.IsDisableAllBtn = false;
    }

    /// <summary>
    /// 接收建筑队列中状态改变的事件
    /// </summary>
    /// <param name="_Args"></param>
    private void RefreshViewEvent(params object[] _Args)
    {
        // _Args[0] is unboxed as MSGQueueType and _Args[1] as long, so each dispatcher of these
        // events must box values of exactly those types.
        MSGQueueType type = (MSGQueueType) _Args[0];
        long buildingUpgradeSID = (long) _Args[1];
        // Refreshes for an upgrade event of this building's queue, or for any event whose queue
        // type value equals this building's SID, which is how this building's function queues are
        // matched; for example a building with SID 5 reacts to queue type 5 whatever _Args[1]
        // holds.
        if ((type == MSGQueueType.BuildingUpgrade && buildingUpgradeSID == this.mCurBuildingAreaItemData.BuildingItemData.SID)
            || this.mCurBuildingAreaItemData.BuildingItemData.SID == (int) type)
        {
            // RefreshData resets the queue selector to the first entry, so a matching queue event
            // drops any selection made in the dropdown.
            this.RefreshData();
            this.RefreshView();
        }
    }

    /// <summary>
    /// 根据当前UI打开类型，初始化数据
    /// </summary>
    private void RefreshData()
    {
        // Selector state is reset on every call; the upgrade record is always fetched again and
        // may come back null.
        this.mSortSelectIndex = 0;
        this.mIsSortOpen = false;
        this.mBuildingUpgradeMsgData = MSGQuequeManager.Inst.GetMSGQueue(this.mCurBuildingAreaItemData.BuildingItemData.SID, MSGQueueType.BuildingUpgrade);
        // The function list is only replaced when the building has function queue data; otherwise
        // the previous list stays, which at first is the empty list from the field initializer.
        // The function tab label is looked up with a key built from the building SID.
        if (BuildingManager.Inst.IsHasFunctionQueueData((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID))
        {
            this.mBuildingFunctionMsgDatas = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType) this.mCurBuildingAreaItemData.BuildingItemData.SID);
            this.mFucntionSpeedPanelBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("QueueSpeed_Function_Title_" + this.mCurBuildingAreaItemData.BuildingItemData.SID);
        }
    }

    /// <summary>
    /// 根据基础数据 刷新界面
    /// </summary>
    private void RefreshView()
    {
        // Closes instead of drawing when the chosen mode has nothing to speed up; the returns
        // matter because every layout below reads the upgrade record or the selected function
        // entry.
        if (this.mUpgradeOrFucntion == BuildingSpeedOnType.BuildingUpgrade
            && this.mBuildingUpgradeMsgData == null)
        {
            OnClose();
            return;
        }
        if (this.mUpgradeOrFucntion == BuildingSpeedOnType.BuildingFunction
            && this.mBuildingFunctionMsgDatas.Count <= 0)
        {
            OnClose();
            return;
        }

        // Tab and selector visibility is set before the layout, whichever payment view follows.
        RefrshBtns();

        // Only the two listed payment views draw anything; another value leaves the layout as it
        // was.
        switch (this.mOpenPanelType)
        {
            case BuildingSpeedUseType.RMBSpeed:
                RefreshRMBSpeedView();
                break;
            case BuildingSpeedUseType.ItemSpeed:

                RefreshItemSpeedView();
                break;
        }
    }

    /// <summary>
    /// 刷新RMB加速界面显示（分前置任务Rmb加速，与功能队列Rmb加速）根据 升级or功能 来调用刷新相应界面方法
    /// </summary>
    private void RefreshRMBSpeedView()
    {
        switch (this.mUpgradeOrFucntion)
        {
            case BuildingSpeedOnType.BuildingUpgrade:
                RefreshRmbSpeedUpgradeView();
                break;
            case BuildingSpeedOnType.BuildingFunction:
                RefreshRmbSpeedFunctionView();
                break;
        }
    }

    /// <summary>
    /// 刷新直升界面的右边加速一栏的显示
    /// </summary>
    private void RefreshRmbSpeedUpgradeView()
    {
        // Listeners are cleared before adding so repeated refreshes do not stack handlers on the
        // shared button.
        this.mSpeedBtn.onClick.RemoveAllListeners();
        this.mSpeedBtn.onClick.AddListener(delegate
        {
            // The branch is chosen at click time from the record's current LeftTime, so crossing
            // the VIP threshold between refreshes changes what the click does.
            if (this.mBuildingUpgradeMsgData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                //消耗的钻石数量
                int rmbNum = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(this.mCurBuildingAreaItemData.BuildingItemData.SID, true);

                // With too little currency a message is shown and nothing else happens; the window
                // stays open.
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, rmbNum,false,""))
                {
                    //金币不足
                    GameUtils.ShowNoEnoughRmb();
                    return;
                }
                //提示玩家花费多少金币领取，是否领取
                PopViewManager.Instance.ShowConfirmView(
                    Lang.get("Tip_CostRmbUpgrade", rmbNum, this.mCurBuildingAreaItemData.BuildingItemData.GetName(), this.mCurBuildingAreaItemData.BuildingItemData.LV + 1),
                    "",
                    "",
                    delegate
                    {
                        //瞬速
                        BuildingManager.Inst.FinishUpgrade(this.mBuildingAreaSID, this.mCurBuildingAreaItemData.BuildingItemData.SID, BuildingUpgradeType.DirectlyFinish,
                            delegate
                            {
                                // The window closes inside the callback handed to FinishUpgrade,
                                // not right after the request is made.
                                this.OnClose();
                            });
                    }
                    , null, this.mBuildingUpgradeMsgData.StartTime + this.mBuildingUpgradeMsgData.NeedTime);
            }
            else
            {
                // Inside the VIP free window the finish is done by setting NeedTime to 0 on the
                // shared record and closing; no request is sent from this handler.
                this.mBuildingUpgradeMsgData.NeedTime = 0;
                this.OnClose();
            }
        });

        // RMB upgrade layout: description text and level change visible, item list and function
        // text hidden.
        this.mSpeedDesc.gameObject.SetActive(true);
        this.mMyScrollList.gameObject.SetActive(false);
        this.mProgressUpgradeDesc.gameObject.SetActive(true);
        this.mProgressFunctionDesc.gameObject.SetActive(false);

        // Level text, for example at level 7: the name followed by a green Lv.7, and the name
        // followed by a green Lv.8.
        this.mProgressUpgradeDescCurLV.text = this.mCurBuildingAreaItemData.BuildingItemData.GetName()
                                              + ColorTools.HandlerTextAddColor(Def.GreenColor, "Lv." + this.mCurBuildingAreaItemData.BuildingItemData.LV);
        this.mProgressUpgradeDescNextLv.text = this.mCurBuildingAreaItemData.BuildingItemData.GetName()
                                               + ColorTools.HandlerTextAddColor(Def.GreenColor, "Lv." + (this.mCurBuildingAreaItemData.BuildingItemData.LV + 1));

        // Paid branch: the cost from GetTimeAndResChangeRmb(LeftTime) fills the description and
        // the cost node, with the green button image. The free branch uses the red image, hides
        // the cost node and takes the RmbUpgradeBarPos1 anchor with a 204 height.
        if (this.mBuildingUpgradeMsgData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            this.mProgressBar.GetComponent<RectTransform>().anchoredPosition = RmbUpgradeBarPos;
            this.mPanelBG.sizeDelta = new Vector2(528, 173);

            int rmbCost = GameUtils.GetTimeAndResChangeRmb(this.mBuildingUpgradeMsgData.LeftTime);
            this.mSpeedDesc.text = Lang.get("QueueSpeed_Tip1", rmbCost, this.mCurBuildingAreaItemData.BuildingItemData.GetName(), this.mCurBuildingAreaItemData.BuildingItemData.LV + 1);

            this.mSpeedBtnWriting.text = Lang.get("Common_Speed");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
            this.mSpeedBtnUpDescNode.SetActive(true);
            this.mSpeedBtnUpDescWriting.text = rmbCost.ToString();
        }
        else
        {
            this.mProgressBar.GetComponent<RectTransform>().anchoredPosition = RmbUpgradeBarPos1;
            this.mPanelBG.sizeDelta = new Vector2(528, 204);

            // Integer division turns the threshold seconds into whole minutes, for example 300
            // gives 5 and 90 gives 1.
            int freeTime = MSGQuequeManager.Inst.VipCanFreeSpeedTime / 60;
            this.mSpeedDesc.text = Lang.get("QueueSpeed_Tip2", PlayerModel.Inst.VipLv, freeTime, this.mCurBuildingAreaItemData.BuildingItemData.GetName(), this.mCurBuildingAreaItemData.BuildingItemData.LV + 1);

            this.mSpeedBtnWriting.text = Lang.get("Common_Free");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Red_1");
            this.mSpeedBtnUpDescNode.SetActive(false);
        }
    }

    /// <summary>
    /// 刷新RMB加速功能队列界面的右边加速一栏显示
    /// </summary>
    private void RefreshRmbSpeedFunctionView()
    {
        // Listeners are replaced on each refresh; the handler reads the selected function entry
        // when clicked, so a later change of mSortSelectIndex is honoured.
        this.mSpeedBtn.onClick.RemoveAllListeners();
        this.mSpeedBtn.onClick.AddListener(delegate
        {
            //功能队列加速实现
            MSGQueueItemData curFucItemData = this.mBuildingFunctionMsgDatas[this.mSortSelectIndex];
            // Each of the eight listed building types follows one rule: inside the VIP free
            // window, and only if the building allows a VIP free finish, the entry's NeedTime is
            // set to 0 and the window closes; otherwise that building's model sends the paid
            // finish and the window closes only when its callback reports success. Any other SID
            // makes the click do nothing.
            switch ((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
            {
                case BuildingSID.TechnologyAcademy:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        TechnologyModel.Instance.SendGoldUpgradeFinish((_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
                case BuildingSID.Armoury:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        ArmamentModel.Instance.SendGoldUpgradeFinish((_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
                case BuildingSID.Barrack:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        BarracksModel.Inst.AfterLeftBtnClick((_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
                case BuildingSID.Invalides:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        InvalidesModel.Inst.AfterLeftBtnClick((_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
                case BuildingSID.StrategyAcademy:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        StrategyModel.Instance.SendGoldUpgradeFinish((_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
                case BuildingSID.DefensiveWall:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        CityDefenceModel.Instance.SendGoldUpgradeFinish((_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
                case BuildingSID.Treasury:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        TreasuryModel.Inst.MakeTreasureSpeedQueueing((_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
                case BuildingSID.BlackMarket:
                    if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                        && curFucItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                    {
                        curFucItemData.NeedTime = 0;
                        OnClose();
                    }
                    else
                    {
                        // BlackMarket is the only case that hands the queue entry itself to its
                        // model; the other models are called without it.
                        TreasureMaterialModel.Inst.SpeedUpgradingQueue(curFucItemData, (_IsSucess) =>
                        {
                            if (_IsSucess)
                                OnClose();
                        });
                    }
                    break;
            }
        });
        // RMB function layout: description and function text visible, level text and item list
        // hidden.
        this.mSpeedDesc.gameObject.SetActive(true);
        this.mMyScrollList.gameObject.SetActive(false);
        this.mProgressUpgradeDesc.gameObject.SetActive(false);
        this.mProgressFunctionDesc.gameObject.SetActive(true);

        // Read with the current selector index; the list must hold an entry at that index.
        MSGQueueItemData curFuncItemData = this.mBuildingFunctionMsgDatas[this.mSortSelectIndex];
        string funcDesc = "";
        BuildingSID type = (BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID;
        // Builds the function line under the bar. Level-based types show a transition, for example
        // level 3 gives Name Lv.3→Name Lv.4; Barrack and Invalides put the queue SID into
        // localised text; Treasury colours the equipment name by quality; BlackMarket expects Arg
        // to be an ItemData; WeaponFactory expects Arg to be an object[] of two boxed ints and
        // uses the first.
        switch (type)
        {
            case BuildingSID.TechnologyAcademy:
                string techName = TechnologyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int techLv = TechnologyModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = techName + " Lv." + techLv + "→" + techName + " Lv." + (techLv + 1);
                break;
            case BuildingSID.Armoury:
                string armyName = ArmamentModel.Instance.GetConfig(curFuncItemData.SID).name;
                int armyLv = ArmamentModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = armyName + " Lv." + armyLv + "→" + armyName + " Lv." + (armyLv + 1);
                break;
            case BuildingSID.Barrack:
                funcDesc = Lang.get("QueueSpeed_Title2", curFuncItemData.SID);
                break;
            case BuildingSID.Invalides:
                funcDesc = Lang.get("QueueSpeed_Title1", curFuncItemData.SID);
                break;
            case BuildingSID.StrategyAcademy:
                string strategyName = StrategyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int strategyLv = StrategyModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = strategyName + " Lv." + strategyLv + "→" + strategyName + " Lv." + (strategyLv + 1);
                break;
            case BuildingSID.DefensiveWall:
                string cityDenceName = CityDefenceModel.Instance.GetConfig(curFuncItemData.SID).name;
                int cityDenceLv = CityDefenceModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = cityDenceName + " Lv." + cityDenceLv + "→" + cityDenceName + " Lv." + (cityDenceLv + 1);
                break;
            case BuildingSID.Treasury:
                EquipConfig cfg = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(curFuncItemData.SID);
                string qulityStr = ColorTools.HandlerTextAddColorForquality(cfg.quality, cfg.name);
                funcDesc = Lang.get("QueueSpeed_Title3", qulityStr);
                break;
            case BuildingSID.BlackMarket:
                ItemData ida = curFuncItemData.Arg as ItemData;
                funcDesc = Lang.get("QueueSpeed_Title4", ida.baseData.name, ida.count);
                break;
            case BuildingSID.WeaponFactory:
                object[] argsness = (object[]) curFuncItemData.Arg;
                int weaponSid = (int) argsness[0];
                int weaponNum = (int) argsness[1];
                funcDesc = Lang.get("QueueSpeed_Title5", weaponSid);
                break;
        }
        this.mProgressFunctionDesc.text = funcDesc;

        // Both branches use the RmbUpgradeBarPos1 anchor and the 204 height and differ only in
        // text, button image and cost node. The cost is computed from LeftTime here and again by
        // OnBarTimer on each call.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
            && curFuncItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            this.mProgressBar.GetComponent<RectTransform>().anchoredPosition = RmbUpgradeBarPos1;
            this.mPanelBG.sizeDelta = new Vector2(528, 204);
            this.mSpeedDesc.text = GetFunctionVipFreeTip(curFuncItemData);
            this.mSpeedBtnWriting.text = Lang.get("Common_Free");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
            this.mSpeedBtnUpDescNode.SetActive(false);
        }
        else
        {
            this.mProgressBar.GetComponent<RectTransform>().anchoredPosition = RmbUpgradeBarPos1;
            this.mPanelBG.sizeDelta = new Vector2(528, 204);

            int costIngot = GameUtils.GetTimeAndResChangeRmb(curFuncItemData.LeftTime);
            this.mSpeedDesc.text = GetFunctionCostRmbTip(costIngot, curFuncItemData);
            this.mSpeedBtnWriting.text = Lang.get("Common_Speed");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Red_1");
            this.mSpeedBtnUpDescNode.SetActive(true);
            this.mSpeedBtnUpDescWriting.text = costIngot.ToString();
        }
    }

    /// <summary>
    /// Builds the paid-finish description for the selected function entry with the given cost as
    /// the first text argument. Keys map to buildings out of order: Tip1 StrategyAcademy, Tip2
    /// TechnologyAcademy, Tip3 Invalides, Tip4 Barrack, Tip5 Armoury, Tip6 DefensiveWall, Tip7
    /// Treasury, Tip8 BlackMarket. Any other building type, WeaponFactory included, returns an
    /// empty string.
    /// </summary>
    private string GetFunctionCostRmbTip(int CostIngotNum, MSGQueueItemData curFuncItemData)
    {
        string desc = "";
        BuildingSID type = (BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID;
        switch (type)
        {
            case BuildingSID.TechnologyAcademy:
                string techName = TechnologyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int techLv = TechnologyModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionRmbTip2", CostIngotNum, techName, techLv + 1);
                break;
            case BuildingSID.Armoury:
                string armyName = ArmamentModel.Instance.GetConfig(curFuncItemData.SID).name;
                int armyLv = ArmamentModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionRmbTip5", CostIngotNum, armyName, armyLv + 1);
                break;
            case BuildingSID.Barrack:
                desc = Lang.get("QueueSpeed_FunctionRmbTip4", CostIngotNum, curFuncItemData.SID);
                break;
            case BuildingSID.Invalides:
                desc = Lang.get("QueueSpeed_FunctionRmbTip3", CostIngotNum, curFuncItemData.SID);
                break;
            case BuildingSID.StrategyAcademy:
                string strategyName = StrategyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int strategyLv = StrategyModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionRmbTip1", CostIngotNum, strategyName, strategyLv + 1);
                break;
            case BuildingSID.DefensiveWall:
                string cityDenceName = CityDefenceModel.Instance.GetConfig(curFuncItemData.SID).name;
                int cityDenceLv = CityDefenceModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionRmbTip6", CostIngotNum, cityDenceName, cityDenceLv + 1);
                break;
            case BuildingSID.Treasury:
                EquipConfig cfg = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(curFuncItemData.SID);
                string qulityStr = ColorTools.HandlerTextAddColorForquality(cfg.quality, cfg.name);
                desc = Lang.get("QueueSpeed_FunctionRmbTip7", CostIngotNum, qulityStr);
                break;
            case BuildingSID.BlackMarket:
                ItemData ida = curFuncItemData.Arg as ItemData;
                // BlackMarket passes count before name here, the reverse of its title key, so the
                // text under this key must order its placeholders to match.
                desc = Lang.get("QueueSpeed_FunctionRmbTip8", CostIngotNum, ida.count, ida.baseData.name);
                break;
        }

        return desc;
    }

    /// <summary>
    /// Uses the same per-building key numbering as GetFunctionCostRmbTip but with the VipTip keys,
    /// passing the VIP level and the free threshold in whole minutes as the first two arguments;
    /// unlisted building types give an empty string.
    /// </summary>
    private string GetFunctionVipFreeTip(MSGQueueItemData curFuncItemData)
    {
        string desc = "";
        int freeTime = MSGQuequeManager.Inst.VipCanFreeSpeedTime / 60;
        BuildingSID type = (BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID;
        switch (type)
        {
            case BuildingSID.TechnologyAcademy:
                string techName = TechnologyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int techLv = TechnologyModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionVipTip2", PlayerModel.Inst.VipLv, freeTime, techName, techLv + 1);
                break;
            case BuildingSID.Armoury:
                string armyName = ArmamentModel.Instance.GetConfig(curFuncItemData.SID).name;
                int armyLv = ArmamentModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionVipTip5", PlayerModel.Inst.VipLv, freeTime, armyName, armyLv + 1);
                break;
            case BuildingSID.Barrack:
                desc = Lang.get("QueueSpeed_FunctionVipTip4", PlayerModel.Inst.VipLv, freeTime, curFuncItemData.SID);
                break;
            case BuildingSID.Invalides:
                desc = Lang.get("QueueSpeed_FunctionVipTip3", PlayerModel.Inst.VipLv, freeTime, curFuncItemData.SID);
                break;
            case BuildingSID.StrategyAcademy:
                string strategyName = StrategyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int strategyLv = StrategyModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionVipTip1", PlayerModel.Inst.VipLv, freeTime, strategyName, strategyLv + 1);
                break;
            case BuildingSID.DefensiveWall:
                string cityDenceName = CityDefenceModel.Instance.GetConfig(curFuncItemData.SID).name;
                int cityDenceLv = CityDefenceModel.Instance.GetLevel(curFuncItemData.SID);
                desc = Lang.get("QueueSpeed_FunctionVipTip6", PlayerModel.Inst.VipLv, freeTime, cityDenceName, cityDenceLv + 1);
                break;
            case BuildingSID.Treasury:
                EquipConfig cfg = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(curFuncItemData.SID);
                string qulityStr = ColorTools.HandlerTextAddColorForquality(cfg.quality, cfg.name);
                desc = Lang.get("QueueSpeed_FunctionVipTip7", PlayerModel.Inst.VipLv, freeTime, qulityStr);
                break;
            case BuildingSID.BlackMarket:
                ItemData ida = curFuncItemData.Arg as ItemData;
                desc = Lang.get("QueueSpeed_FunctionVipTip8", PlayerModel.Inst.VipLv, freeTime, ida.count, ida.baseData.name);
                break;
        }
        return desc;
    }

    /// <summary>
    /// 刷新进度条与倒计时显示
    /// </summary> 
    private void OnBarTimer()
    {
        //根据当前打开类型 刷新进度条
        if (this.mUpgradeOrFucntion == BuildingSpeedOnType.BuildingUpgrade
            && this.mBuildingUpgradeMsgData != null)
        {
            // Progress as a percentage of elapsed time with float division: LeftTime 300 of
            // OriginNeedTime 1200 gives (1 - 0.25) * 100 = 75.
            this.mProgressBar.LoadedBytes = ((float) (1.0 - this.mBuildingUpgradeMsgData.LeftTime / (float) this.mBuildingUpgradeMsgData.OriginNeedTime)) * 100;
            this.mProgressCountDown.text = GameUtils.ConvertSecondSTo_h_m_s(this.mBuildingUpgradeMsgData.LeftTime);
            //RMB加速部分
            if (this.mBuildingUpgradeMsgData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                int rmbCost = GameUtils.GetTimeAndResChangeRmb(this.mBuildingUpgradeMsgData.LeftTime);
                this.mSpeedDesc.text = Lang.get("QueueSpeed_Tip1", rmbCost, this.mCurBuildingAreaItemData.BuildingItemData.GetName(), this.mCurBuildingAreaItemData.BuildingItemData.LV + 1);
                this.mSpeedBtnWriting.text = Lang.get("Common_Speed");
                this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
                mSpeedBtnUpDescWriting.text = rmbCost.ToString();
                this.mSpeedBtnUpDescNode.SetActive(this.mOpenPanelType != BuildingSpeedUseType.ItemSpeed);
            }
            else
            {
                int freeTime = MSGQuequeManager.Inst.VipCanFreeSpeedTime / 60;
                this.mSpeedDesc.text = Lang.get("QueueSpeed_Tip2", PlayerModel.Inst.VipLv, freeTime, this.mCurBuildingAreaItemData.BuildingItemData.GetName(), this.mCurBuildingAreaItemData.BuildingItemData.LV + 1);
                this.mSpeedBtnWriting.text = Lang.get("Common_Free");
                this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Red_1");
                this.mSpeedBtnUpDescNode.SetActive(false);
            }
        }
        else if (this.mUpgradeOrFucntion == BuildingSpeedOnType.BuildingFunction
                 && this.mBuildingFunctionMsgDatas[this.mSortSelectIndex] != null)
        {
            // Same percentage for the selected function entry; only that entry's record drives the
            // bar.
            this.mProgressBar.LoadedBytes = ((float) (1.0 - this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].LeftTime / (float) this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].OriginNeedTime)) * 100;
            this.mProgressCountDown.text = GameUtils.ConvertSecondSTo_h_m_s(this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].LeftTime);
            // Free and paid states mirror RefreshRmbSpeedFunctionView and
            // RefreshItemSpeedFunctionView, so a call that crosses the threshold switches label,
            // image and cost without a full refresh.
            if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                && this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                this.mSpeedDesc.text = GetFunctionVipFreeTip(this.mBuildingFunctionMsgDatas[this.mSortSelectIndex]);
                this.mSpeedBtnWriting.text = Lang.get("Common_Free");
                this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
                this.mSpeedBtnUpDescNode.SetActive(false);
            }
            else
            {
                int rmbCost = GameUtils.GetTimeAndResChangeRmb(this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].LeftTime);
                this.mSpeedDesc.text = GetFunctionCostRmbTip(rmbCost, this.mBuildingFunctionMsgDatas[this.mSortSelectIndex]);
                this.mSpeedBtnWriting.text = Lang.get("Common_Speed");
                this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Red_1");
                this.mSpeedBtnUpDescWriting.text = rmbCost.ToString();
                this.mSpeedBtnUpDescNode.SetActive(this.mOpenPanelType != BuildingSpeedUseType.ItemSpeed);
            }
        }
    }

    /// <summary>
    /// 刷新物品加速界面显示（分前置任务Rmb加速，与功能队列Rmb加速）
    /// </summary>
    private void RefreshItemSpeedView()
    {
        // The item list is rebuilt before the layout so mSelectItemData is current when the button
        // handler later reads it.
        RefreshItemListData();

        switch (this.mUpgradeOrFucntion)
        {
            case BuildingSpeedOnType.BuildingUpgrade:
                RefreshItemSpeedUpgradeView();
                break;
            case BuildingSpeedOnType.BuildingFunction:
                RefreshItemSpeedFunctionView();
                break;
        }
    }

    /// <summary>
    /// 从背包数据中刷新当前界面可以使用的道具，并且排序
    /// </summary>
    private void RefreshItemListData()
    {
        // Starts from the bag's speed items each time; each bag item is added at most once.
        this.mAllItemDatas.Clear();
        List<ItemData> speedItemData = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.speed_item);
        switch (this.mUpgradeOrFucntion)
        {
            case BuildingSpeedOnType.BuildingUpgrade:
                for (int i = 0; i < speedItemData.Count; i++)
                {
                    // In upgrade mode an item is kept if its use result has an All entry or a
                    // BuildingUpgrade entry; All is checked first, so an item carrying both is
                    // listed as All with the All time.
                    Dictionary<MSGQueueType, int> queueNumDic = speedItemData[i].GetQueueSpeedItemUseResult();
                    if (queueNumDic.ContainsKey(MSGQueueType.All))
                    {
                        this.mAllItemDatas.Add(new SpeedItemTypeData(MSGQueueType.All, queueNumDic[MSGQueueType.All], speedItemData[i]));
                    }
                    else if (queueNumDic.ContainsKey(MSGQueueType.BuildingUpgrade))
                    {
                        this.mAllItemDatas.Add(new SpeedItemTypeData(MSGQueueType.BuildingUpgrade, queueNumDic[MSGQueueType.BuildingUpgrade], speedItemData[i]));
                    }
                }
                break;
            case BuildingSpeedOnType.BuildingFunction:
                for (int i = 0; i < speedItemData.Count; i++)
                {
                    Dictionary<MSGQueueType, int> queueNumDic = speedItemData[i].GetQueueSpeedItemUseResult();
                    // In function mode the building SID is cast to MSGQueueType, so an item
                    // matches when its result has an All entry or an entry keyed by that same
                    // number.
                    MSGQueueType buildingType = (MSGQueueType) this.mCurBuildingAreaItemData.BuildingItemData.SID;
                    if (queueNumDic.ContainsKey(MSGQueueType.All))
                    {
                        this.mAllItemDatas.Add(new SpeedItemTypeData(MSGQueueType.All, queueNumDic[MSGQueueType.All], speedItemData[i]));
                    }
                    else if (queueNumDic.ContainsKey(buildingType))
                    {
                        this.mAllItemDatas.Add(new SpeedItemTypeData(buildingType, queueNumDic[buildingType], speedItemData[i]));
                    }
                }
                break;
        }

        // With no usable item the window is asked to close; execution continues with the empty
        // list, so mSelectItemData ends up null.
        if (this.mAllItemDatas.Count <= 0)
            OnClose();

        // ItemsSort puts the longest speed time first.
        this.mAllItemDatas.Sort(ItemsSort);
        // After a mode change or on first draw, FilterDefaultSelectedItem picks the row and the
        // scroll list is rebuilt; otherwise the previous row index is kept, clamped into range
        // (index 7 with 5 rows becomes 4), and only the shown rows are refreshed.
        if (this.mUpgradeOrFunctionChanged)
        {
            this.mUpgradeOrFunctionChanged = false;
            this.mSelectItemIndex = this.FilterDefaultSelectedItem();
            mSelectItemData = this.mAllItemDatas.Count > 0 ? this.mAllItemDatas[this.mSelectItemIndex] : null;
            RefreshItemListView(true);
        }
        else
        {
            this.mSelectItemIndex = Mathf.Clamp(this.mSelectItemIndex, 0, this.mAllItemDatas.Count - 1);
            mSelectItemData = this.mAllItemDatas.Count > 0 ? this.mAllItemDatas[this.mSelectItemIndex] : null;
            RefreshItemListView(false);
        }
    }

    /// <summary>
    /// 过滤出与当前建筑或科技最接近的物品
    /// </summary>
    private int FilterDefaultSelectedItem()
    {
        // Picks the row whose speed time is closest to the time still to pay for, LeftTime minus
        // the VIP free threshold. Example: LeftTime 3900 and threshold 300 give 3600; rows sorted
        // as 4000, 3200, 900 give distances 400, 400, 2700, and the strict less-than keeps the
        // first, so index 0 wins the tie. Function mode measures against the first function entry.
        int allMinDistIndex = 0;
        MSGQueueItemData curData = this.mUpgradeOrFucntion == BuildingSpeedOnType.BuildingUpgrade ? this.mBuildingUpgradeMsgData : this.mBuildingFunctionMsgDatas[0];
        int curSpeedTime = curData.LeftTime - MSGQuequeManager.Inst.VipCanFreeSpeedTime;
        int allMinDist = int.MaxValue;
        for (int i = 0; i < this.mAllItemDatas.Count; i++)
        {
            int dist = Mathf.Abs(this.mAllItemDatas[i].SpeedTime - curSpeedTime);
            if (dist < allMinDist)
            {
                allMinDist = dist;
                allMinDistIndex = i;
            }
        }
        return allMinDistIndex;
    }

    /// <summary>
    /// Comparison for List.Sort: a larger SpeedTime sorts first, and at equal time an item of a
    /// specific queue type comes before an All item; two 3600-second items, one All and one
    /// BuildingUpgrade, put the BuildingUpgrade one first. Items equal on both counts have no
    /// guaranteed order because List.Sort is not stable.
    /// </summary>
    private int ItemsSort(SpeedItemTypeData a, SpeedItemTypeData b)
    {
        int result = 0;
        if (a.SpeedTime > b.SpeedTime)
        {
            result = -1;
        }
        else if (a.SpeedTime < b.SpeedTime)
        {
            result = 1;
        }
        else
        {
            if (a.SpeedType == MSGQueueType.All && b.SpeedType != MSGQueueType.All)
            {
                result = 1;
            }
            else if (a.SpeedType != MSGQueueType.All && b.SpeedType == MSGQueueType.All)
            {
                result = -1;
            }
        }
        return result;
    }

    /// <summary>
    /// With true, the scroll list is restarted with the row count, a row binder, the prop item
    /// prefab path and the selected index; with false only the shown rows are rebound through the
    /// binder already given, which reads mAllItemDatas by index at bind time and so picks up the
    /// rebuilt list.
    /// </summary>
    private void RefreshItemListView(bool _isFucntionOrUpgradeChangeed)
    {
        if (_isFucntionOrUpgradeChangeed)
            this.mMyScrollList.StartUpdataDragInfo(this.mAllItemDatas.Count, (_Transform, _Index) =>
            {
                // Runs for each shown row: fills the item, labels it with its speed time followed
                // by the speed text, and marks it selected when its index equals mSelectItemIndex.
                ItemPref itemPref = _Transform.GetComponent<ItemPref>();
                itemPref.SetData(this.mAllItemDatas[_Index].ThisItemData);
                itemPref.ShowName(true, false, GameUtils.GetTimeFormatForChinese(this.mAllItemDatas[_Index].SpeedTime) + Lang.get("Common_Speed"));
                // Clicking a row sets the selected flag on every live row, true only for the
                // clicked transform, then stores its index and data; null slots in Items are
                // skipped.
                itemPref.SetClick((_GetObject) =>
                {
                    for (int i = 0; i < this.mMyScrollList.Items.Count; i++)
                    {
                        if (this.mMyScrollList.Items[i] != null)
                            this.mMyScrollList.Items[i].GetComponent<ItemPref>().SetSelect(_Transform == this.mMyScrollList.Items[i].transform);
                    }
                    this.mSelectItemIndex = _Index;
                    this.mSelectItemData = this.mAllItemDatas[_Index];
                }, true);
                itemPref.SetSelect(this.mSelectItemIndex == _Index);
            },
                ItemPref.GetItemPath(ItemPref.ItemPrefType.prop), this.mSelectItemIndex);
        else
            this.mMyScrollList.RefreshAllShowItem(this.mAllItemDatas.Count);
    }

    /// <summary>
    /// 刷新物品前置任务加速界面
    /// </summary>
    private void RefreshItemSpeedUpgradeView()
    {
        // Item upgrade layout; the handler below spends one item per request.
        this.mSpeedBtn.onClick.RemoveAllListeners();
        this.mSpeedBtn.onClick.AddListener(delegate
        {
            // Clears its own listeners at the start of each click, so further taps do nothing
            // until a later RefreshView attaches a handler again, which the success path with time
            // still left does.
            this.mSpeedBtn.onClick.RemoveAllListeners();

            // Inside the VIP free window no item is needed: NeedTime is zeroed and the window
            // closes. Outside it a selected item is required, else a float message is shown.
            if (this.mBuildingUpgradeMsgData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                if (this.mSelectItemData == null)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("QueueSpeed_Tip3"), 0.5f, 0, false);
                    return;
                }
                // Requests use of one selected item on this upgrade queue; the first argument is a
                // literal 1, while the function path passes the building SID there. The callback
                // receives the queue's new NeedTime.
                GameNetBase.getNet<BuildingNet>().UseQueueSpeedItem(1, this.mBuildingUpgradeMsgData.SID, this.mSelectItemData.ThisItemData.sid, 1, delegate(int _NeedTime)
                {
                    // One unit is removed from the local bag in the callback, before the result is
                    // examined.
                    BagManager.Inst.RemoveItemData(this.mSelectItemData.ThisItemData, 1);
                    // A non-positive NeedTime means the queue is done: the record's NeedTime is
                    // zeroed and the window closes.
                    if (_NeedTime <= 0)
                    {
                        this.mBuildingUpgradeMsgData.NeedTime = 0;
                        this.OnClose();
                    }
                    else
                    {
                        // Otherwise the record is brought up to date locally: SpeedTo applies the
                        // new time, SpendTime becomes now minus StartTime, and LeftTime becomes
                        // NeedTime minus SpendTime. Example: StartTime 1000, now 1600 and new
                        // NeedTime 900 give SpendTime 600 and LeftTime 300.
                        int nowServerTime = TimeKit.GetSecondTime();
                        this.mBuildingUpgradeMsgData.SpeedTo(_NeedTime);
                        this.mBuildingUpgradeMsgData.SpendTime = nowServerTime - this.mBuildingUpgradeMsgData.StartTime;
                        this.mBuildingUpgradeMsgData.LeftTime = this.mBuildingUpgradeMsgData.NeedTime - this.mBuildingUpgradeMsgData.SpendTime;
                        // If the new LeftTime is inside the free window the record is flagged and
                        // ReachVipCanFreeSpeedTime is dispatched with queue type, SID and Arg, the
                        // argument layout RefreshViewEvent reads.
                        if (this.mBuildingUpgradeMsgData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                        {
                            this.mBuildingUpgradeMsgData.HasDispatchVipGet = true;
                            Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime, this.mBuildingUpgradeMsgData.QueueType, this.mBuildingUpgradeMsgData.SID, this.mBuildingUpgradeMsgData.Arg);
                        }
                        // RefreshView reattaches the button handler and redraws; OnBarTimer
                        // updates bar and text right away instead of waiting for the timer.
                        this.RefreshView();
                        this.OnBarTimer();
                    }
                    // The success message is shown after either outcome of the callback.
                    PopViewManager.Instance.ShowFloatView(Lang.get("QueueSpeed_Tip6"), 0.5f, 0, false);
                });
            }
            else
            {
                this.mBuildingUpgradeMsgData.NeedTime = 0;
                this.OnClose();
            }
        });

        // Item upgrade layout: item list and level text shown, description and function text
        // hidden, RmbUpgradeBarPos2 anchor and 210 height; no cost node in either state.
        this.mSpeedDesc.gameObject.SetActive(false);
        this.mMyScrollList.gameObject.SetActive(true);
        this.mProgressUpgradeDesc.gameObject.SetActive(true);
        this.mProgressFunctionDesc.gameObject.SetActive(false);
        this.mProgressBar.GetComponent<RectTransform>().anchoredPosition = RmbUpgradeBarPos2;
        this.mPanelBG.sizeDelta = new Vector2(528, 210);

        this.mProgressUpgradeDescCurLV.text = this.mCurBuildingAreaItemData.BuildingItemData.GetName()
                                              + ColorTools.HandlerTextAddColor(Def.GreenColor, "Lv." + this.mCurBuildingAreaItemData.BuildingItemData.LV);
        this.mProgressUpgradeDescNextLv.text = this.mCurBuildingAreaItemData.BuildingItemData.GetName()
                                               + ColorTools.HandlerTextAddColor(Def.GreenColor, "Lv." + (this.mCurBuildingAreaItemData.BuildingItemData.LV + 1));

        // Green image with the speed label while time remains above the free threshold, red image
        // with the free label once inside it.
        if (this.mBuildingUpgradeMsgData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            this.mSpeedBtnWriting.text = Lang.get("Common_Speed");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
            this.mSpeedBtnUpDescNode.SetActive(false);
        }
        else
        {
            this.mSpeedBtnWriting.text = Lang.get("Common_Free");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Red_1");
            this.mSpeedBtnUpDescNode.SetActive(false);
        }
    }

    /// <summary>
    /// 刷新物品功能队列加速界面
    /// </summary>
    private void RefreshItemSpeedFunctionView()
    {
        // Item function layout; its handler works on the function entry selected at click time.
        this.mSpeedBtn.onClick.RemoveAllListeners();
        this.mSpeedBtn.onClick.AddListener(delegate
        {
            this.mSpeedBtn.onClick.RemoveAllListeners();
            // The VIP free check runs before the item check, so a free finish works with no item
            // selected; it also requires the building to allow VIP free finishing.
            if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
                && this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].NeedTime = 0;
                OnClose();
            }
            else
            {
                if (this.mSelectItemData == null)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("QueueSpeed_Tip3"), 0.5f, 0, false);
                    return;
                }
                // Sends the building SID, the selected entry's SID and the selected item; the
                // callback then updates that entry the same way the upgrade path updates its
                // record.
                GameNetBase.getNet<BuildingNet>().UseQueueSpeedItem(this.mCurBuildingAreaItemData.BuildingItemData.SID, this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].SID,
                    this.mSelectItemData.ThisItemData.sid, 1, delegate(int _NeedTime)
                    {
                        BagManager.Inst.RemoveItemData(this.mSelectItemData.ThisItemData, 1);
                        if (_NeedTime <= 0)
                        {
                            this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].NeedTime = 0;
                            this.OnClose();
                        }
                        else
                        {
                            int nowServerTime = TimeKit.GetSecondTime();
                            this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].SpeedTo(_NeedTime);
                            this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].SpendTime = nowServerTime - this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].StartTime;
                            this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].LeftTime = this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].NeedTime - this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].SpendTime;
                            if (this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                            {
                                this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].HasDispatchVipGet = true;
                                Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime, this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].QueueType, this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].SID, this.mBuildingFunctionMsgDatas[this.mSortSelectIndex].Arg);
                            }
                            // Here OnBarTimer runs before RefreshView, the reverse of the upgrade
                            // path; both read the same updated entry.
                            this.OnBarTimer();
                            this.RefreshView();
                        }
                        PopViewManager.Instance.ShowFloatView(Lang.get("QueueSpeed_Tip6"), 0.5f, 0, false);
                    });
            }
        });

        // Function item layout: item list and function text shown, level text and description
        // hidden, same anchor and height as the item upgrade layout.
        this.mSpeedDesc.gameObject.SetActive(false);
        this.mMyScrollList.gameObject.SetActive(true);
        this.mProgressUpgradeDesc.gameObject.SetActive(false);
        this.mProgressFunctionDesc.gameObject.SetActive(true);

        this.mProgressBar.GetComponent<RectTransform>().anchoredPosition = RmbUpgradeBarPos2;
        this.mPanelBG.sizeDelta = new Vector2(528, 210);
        string funcDesc = "";
        MSGQueueItemData curFuncItemData = this.mBuildingFunctionMsgDatas[this.mSortSelectIndex];
        BuildingSID type = (BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID;
        // Same function description as in RefreshRmbSpeedFunctionView, built from the selected
        // entry.
        switch (type)
        {
            case BuildingSID.TechnologyAcademy:
                string techName = TechnologyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int techLv = TechnologyModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = techName + " Lv." + techLv + "→" + techName + " Lv." + (techLv + 1);
                break;
            case BuildingSID.Armoury:
                string armyName = ArmamentModel.Instance.GetConfig(curFuncItemData.SID).name;
                int armyLv = ArmamentModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = armyName + " Lv." + armyLv + "→" + armyName + " Lv." + (armyLv + 1);
                break;
            case BuildingSID.Barrack:
                funcDesc = Lang.get("QueueSpeed_Title2", curFuncItemData.SID);
                break;
            case BuildingSID.Invalides:
                funcDesc = Lang.get("QueueSpeed_Title1", curFuncItemData.SID);
                break;
            case BuildingSID.StrategyAcademy:
                string strategyName = StrategyModel.Instance.GetConfig(curFuncItemData.SID).name;
                int strategyLv = StrategyModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = strategyName + " Lv." + strategyLv + "→" + strategyName + " Lv." + (strategyLv + 1);
                break;
            case BuildingSID.DefensiveWall:
                string cityDenceName = CityDefenceModel.Instance.GetConfig(curFuncItemData.SID).name;
                int cityDenceLv = CityDefenceModel.Instance.GetLevel(curFuncItemData.SID);
                funcDesc = cityDenceName + " Lv." + cityDenceLv + "→" + cityDenceName + " Lv." + (cityDenceLv + 1);
                break;
            case BuildingSID.Treasury:
                EquipConfig cfg = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(curFuncItemData.SID);
                string qulityStr = ColorTools.HandlerTextAddColorForquality(cfg.quality, cfg.name);
                funcDesc = Lang.get("QueueSpeed_Title3", qulityStr);
                break;
            case BuildingSID.BlackMarket:
                ItemData ida = curFuncItemData.Arg as ItemData;
                funcDesc = Lang.get("QueueSpeed_Title4", ida.baseData.name, ida.count);
                break;
            case BuildingSID.WeaponFactory:
                object[] argsness = (object[]) curFuncItemData.Arg;
                int weaponSid = (int) argsness[0];
                int weaponNum = (int) argsness[1];
                funcDesc = Lang.get("QueueSpeed_Title5", weaponSid);
                break;
        }
        this.mProgressFunctionDesc.text = funcDesc;
        // Green image with the free label inside the free window, red with the speed label
        // otherwise; the cost node stays hidden in both.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction((BuildingSID) this.mCurBuildingAreaItemData.BuildingItemData.SID)
            && curFuncItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            this.mSpeedBtnWriting.text = Lang.get("Common_Free");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
            this.mSpeedBtnUpDescNode.SetActive(false);
        }
        else
        {
            this.mSpeedBtnWriting.text = Lang.get("Common_Speed");
            this.mSpeedBtnImage.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Red_1");
            this.mSpeedBtnUpDescNode.SetActive(false);
        }
    }

    /// <summary>
    /// Both mode tabs are hidden and mSortPanel is deactivated on every refresh; the selector
    /// contents are rebuilt only in function mode with more than one entry, for example two
    /// function entries.
    /// </summary>
    private void RefrshBtns()
    {
        this.mUpgradeSpeedPanelBtn.gameObject.SetActive(false);

        this.mFucntionSpeedPanelBtn.gameObject.SetActive(false);

        bool buildingMerge = this.mUpgradeOrFucntion == BuildingSpeedOnType.BuildingFunction
                             && this.mBuildingFunctionMsgDatas.Count > 1;

        this.mSortPanel.gameObject.SetActive(false);
        if (buildingMerge)
        {
            RefrshSortPanel();
        }
    }

    private void RefreshPanelBtnState()
    {
    }

    /// <summary>
    /// 刷新过滤界面
    /// </summary>
    private void RefrshSortPanel()
    {
        // Collapsed state: shows the open button labelled with the current entry number and adds a
        // listener that expands the selector.
        if (!this.mIsSortOpen)
        {
            this.mSortOpenBtn.gameObject.SetActive(true);
            this.mSortDownPanel.gameObject.SetActive(false);
            this.mSortOpenBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("QueueSpeed_BlackMarket", this.mSortSelectIndex + 1);
            this.mSortOpenBtn.GetComponent<AorButton>().onClick.AddListener(() =>
            {
                this.mIsSortOpen = true;
                this.RefrshSortPanel();
            });
        }
        else
        {
            // Expanded state: old entries are cleared, a header entry for the current selection is
            // added that collapses the selector, then one entry for each other index.
            this.mSortOpenBtn.gameObject.SetActive(false);
            this.mSortDownPanel.gameObject.SetActive(true);

            GameUtils.ClearChildren(this.mSortContent);
            GameObject closeItem = GameUtils.addChild(this.mSortItemPref, this.mSortContent);
            closeItem.transform.Find("Writing").GetComponent<Text>().text = Lang.get("QueueSpeed_BlackMarket", this.mSortSelectIndex + 1);
            closeItem.transform.GetComponent<AorButton>().onClick.AddListener(() =>
            {
                this.mIsSortOpen = false;
                this.RefrshSortPanel();
            });
            for (int i = 0; i < this.mBuildingFunctionMsgDatas.Count; i++)
            {
                if (i != this.mSortSelectIndex)
                {
                    // Copying i into tempIndex gives each lambda its own index; capturing the
                    // for-loop variable directly would leave every entry selecting the value i
                    // holds after the loop.
                    int tempIndex = i;
                    GameObject sortItem = GameUtils.addChild(this.mSortItemPref, this.mSortContent);
                    sortItem.transform.Find("Writing").GetComponent<Text>().text = Lang.get("QueueSpeed_BlackMarket", i + 1);
                    // Only the header entry keeps its arrow.
                    sortItem.transform.Find("HintArrow").gameObject.SetActive(false);
                    sortItem.transform.GetComponent<AorButton>().onClick.AddListener(() =>
                    {
                        // Choosing an entry stores its index and collapses the selector;
                        // RefreshView then rebuilds the layout and, through RefrshBtns, the
                        // selector. RefreshData is not called, so the choice holds until the next
                        // matching queue event.
                        this.mSortSelectIndex = tempIndex;
                        this.mIsSortOpen = false;
                        this.OnBarTimer();
                        this.RefreshView();
                    });
                }
            }
        }
    }

    /// <summary>
    /// Asks the window manager to close this window type; event and timer removal happen in
    /// OnDestroy.
    /// </summary>
    private void OnClose()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.QueueSpeedWindow);
    }


    /// <summary>
    /// Switches to upgrade mode; the setter raises the change flag if the mode differs, so the next
    /// item view picks its default row again. OnBarTimer runs before the layout is redrawn.
    /// </summary>
    private void OnUpgradePanelBtn()
    {
        this.mUpgradeOrFucntion = BuildingSpeedOnType.BuildingUpgrade;
        this.OnBarTimer();
        this.RefreshView();
    }

    /// <summary>
    /// Switches to function mode at the first function entry; the index is reset before OnBarTimer
    /// because both it and RefreshView index the function list with it.
    /// </summary>
    private void OnFunctionPanelBtn()
    {
        this.mUpgradeOrFucntion = BuildingSpeedOnType.BuildingFunction;
        this.mSortSelectIndex = 0;
        this.OnBarTimer();
        this.RefreshView();
    }

    /// <summary>
    /// Removes the timer and both event registrations made in Initialization, passing the same
    /// method groups so the removals match the additions.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(OnBarTimer);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshViewEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, RefreshViewEvent);
    }
}
