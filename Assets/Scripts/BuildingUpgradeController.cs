/*
 * Drives a building upgrade window: it reads the building area SID from the window's start
 * arguments, resolves that area's building model, and redraws the name, level, condition rows,
 * promotion rows, progress bar and buttons from it. RefreshView is the single redraw entry point;
 * it is called at start, after each server action callback, and from global queue, resource and
 * VIP events registered in Initialization and removed in OnDestroy. When the building is
 * mid-upgrade, ShowUpgradeBar caches the matching queue entry in mUpgradeData and starts a
 * repeating timer that updates the bar, countdown and speed-up price. The button handlers check
 * preconditions in a fixed order before asking BuildingManager to start, finish or cancel the
 * upgrade.
 */
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BuildingUpgradeController : YoukiaUnity.GUI.GuiTreeController {

    //建筑sid
    private long mBuildingSID;
    //建筑model
    private BuildingItemData mBuildingModel;
    /// <summary>
    /// Area record opened by this window; its BuildingItemData supplies both mBuildingModel and
    /// mBuildingSID.
    /// </summary>
    private BuildingAreaItemData mBuildingAreaItemData;
    //建筑名字
    private Text mBuildingName;
    //建筑等级
    private Text mBuildingLV;
    //建筑下一等级
    private Text mBuildingNextLV;
    //建筑图标
    private AorImage mBuildingIcon;
    //升级宝珠花费
    private Text mUpgradeCostIngot;
    //升级条
    private YoukiaUnity.GUI.AorUI.Components.ProgressBarHandler mUpgradeBar;
    //升级倒计时
    private Text mUpgradeCountDown;
    /// <summary>
    /// Queue entry of the running upgrade, assigned only by ShowUpgradeBar while the building is
    /// upgrading; the cancel, accelerate and timer code read it, and those buttons are only shown
    /// in that same state.
    /// </summary>
    private MSGQueueItemData mUpgradeData;
    //升级后提升部分面板
    private Transform mPromotePanel;
    //升级后提升部分itempref
    private GameObject mProtmpteItemPref;
    //升级后解锁部分面板
    private Transform mUnlockPanel;
    //升级后解锁部分itempref
    private GameObject mUnlockItemPref;

    //升级条件展示标题
    private Text mRightTitle;
    //右下角的面板
    private Transform mRightContent;
    //右侧的itempref
    private GameObject mRightItemPref;
    /// <summary>
    /// Text shown instead of the condition rows while upgrading, and reused for the max-level
    /// message.
    /// </summary>
    private Text mIsInupgradeWriting;
    //立即升级按钮
    private AorButton mImmediatelyBtn;
    //立即升级提示文本
    private Text mImmediatelyWriting;
    //提速花费
    private Text mImmediatelyCost;
    //升级按钮
    private AorButton mUpgradeBtn;
    /// <summary>
    /// Label on the normal upgrade button; switches between build, unlock and upgrade wording by
    /// level and IsFake.
    /// </summary>
    private Text mUpgradeWriting;
    /// <summary>
    /// Shows the buffed upgrade duration next to the normal upgrade button.
    /// </summary>
    private Text mUpgradeUpDesc;
    //取消升级
    private AorButton mCancleBtn;
    //加速升级
    private AorButton mAccelerateBtn;
    //加速花费
    private Text mAccelerateCost;
    //关闭界面
    private AorButton mCloseBtn;

    /// <summary>
    /// Colour applied to the "+delta" part of promotion rows.
    /// </summary>
    private Color32 promoteColor = new Color32(127, 176, 94, 0);
    private Color32 titleColor = new Color32(219, 219, 219, 0);
    private Color32 contentColor = new Color32(219, 219, 219, 0);
    /// <summary>
    /// Colour for the idle-queue row when no building queue is free; contentColor is used when one
    /// is.
    /// </summary>
    private Color32 HintColor = new Color32(255, 78, 78, 0);

    /// <summary>
    /// Stays -1 until InitData parses the start argument.
    /// </summary>
    private long mBuildingAreaSID = -1;

    /// <summary>
    /// Looks up every widget by fixed hierarchy path, so renaming or moving a child in the prefab
    /// breaks the lookup; listeners and data setup only run after all references are cached.
    /// </summary>
    protected override void Initialization() {
        base.Initialization();
        mBuildingName = transform.Find("TopPanel/Description/Name/Writing").GetComponent<Text>();
        mBuildingLV = transform.Find("TopPanel/Description/LV/Writing").GetComponent<Text>();
        mUpgradeBar = transform.Find("UpgradeProgressBar").GetComponent<YoukiaUnity.GUI.AorUI.Components.ProgressBarHandler>();
        mUpgradeCountDown = mUpgradeBar.transform.Find("CountDown").GetComponent<Text>();
        mBuildingNextLV = transform.Find("LeftDownPanel/Content/Title/Writing").GetComponent<Text>();
        mPromotePanel = transform.Find("LeftDownPanel/Content/PromotePanel/Content");
        mProtmpteItemPref = transform.Find("LeftDownPanel/Content/PromotePanel/ItemPref").gameObject;
        mUnlockPanel = transform.Find("LeftDownPanel/Content/UnlockPanel/Content");
        mUnlockItemPref = transform.Find("LeftDownPanel/Content/UnlockPanel/ItemPref").gameObject;
        mBuildingIcon = transform.Find("LeftDownPanel/Content/BuildingIcon").GetComponent<AorImage>();
        mRightTitle = transform.Find("RightPanel/Title/Writing").GetComponent<Text>();
        mRightContent = transform.Find("RightPanel/DisplayPanel/Content");
        mRightItemPref = transform.Find("RightPanel/DisplayPanel/ItemPref").gameObject;
        mIsInupgradeWriting = transform.Find("RightPanel/IsInUpgradeWriting").GetComponent<Text>();
        mImmediatelyBtn = transform.Find("BtnS/ImmediatelyBtn").GetComponent<AorButton>();
        mImmediatelyWriting = mImmediatelyBtn.transform.Find("Writing").GetComponent<Text>();
        mImmediatelyCost = mImmediatelyBtn.transform.Find("UpDescription/Writing").GetComponent<Text>();
        mUpgradeBtn = transform.Find("BtnS/UpgradeBtn").GetComponent<AorButton>();
        mUpgradeWriting = mUpgradeBtn.transform.Find("Writing").GetComponent<Text>();
        mUpgradeUpDesc = transform.Find("BtnS/UpDescription").GetComponent<Text>();
        mCancleBtn = transform.Find("BtnS/CancleBtn").GetComponent<AorButton>();
        mAccelerateBtn = transform.Find("BtnS/AccelerateBtn").GetComponent<AorButton>();
        mAccelerateCost = mAccelerateBtn.transform.Find("UpDescription/Writing").GetComponent<Text>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();

        mImmediatelyBtn.onClick.AddListener(OnImmediatelyBtn);
        mUpgradeBtn.onClick.AddListener(OnUpgradeBtn);
        mCancleBtn.onClick.AddListener(OnCancleBtn);
        mAccelerateBtn.onClick.AddListener(OnAccelerateBtn);
        mCloseBtn.onClick.AddListener(OnCloseBtn);

        // The three queue-related events share RefreshViewEvent, which expects a MSGQueueType as
        // the first event argument.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueDel, RefreshViewEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshViewEvent);
        // Registered on Main.Inst rather than YKApplication; OnDestroy removes it from the same
        // dispatcher.
        Main.Inst.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, RefreshViewEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshResEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CheckBuildingBuild, CheckBuildingBuild);

        // InitData reads start args and draws the first view, so it must follow the widget lookups
        // above.
        InitData();
        // Re-enables buttons that OnCloseBtn disables globally when a previous window closed.
        AorButton.IsDisableAllBtn = false;
    }

    /// <summary>
    /// Checks run in order: prerequisite building, free upgrade queue, max level, resources; the
    /// first failing check shows a message and stops, and only when all pass is a normal upgrade
    /// requested, closing the window on success.
    /// </summary>
    private void OnUpgradeBtn() {
        string preBuilding;
        int needLv;
        if (!mBuildingModel.IsCanPromoteLV(out preBuilding, out needLv)) {
            string str = Lang.get("BuildingUpgrade_PreBuildingRequest", preBuilding, needLv);
            PopViewManager.Instance.ShowFloatView(str);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }
        //判断是否有升级建筑队列
        if (MSGQuequeManager.Inst.GetUpgradeBuildingNum() >= BuildingManager.Inst.GetBuildingUpgradeQueueCount()) {
            //获得下个最小vip是多少
            VipConfig nextVIPConifg = VIPModel.Inst.GetNextCanAddBuildingVipConfig();
            // No higher VIP level adds a queue, so only a notice is shown; otherwise the player is
            // offered a jump to recharge.
            if (nextVIPConifg == null) {
                //已经是最大的vip 弹个提示就好
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxQueueNum"));
                return;
            }
            else {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip16", nextVIPConifg.id), "", "", (_Data) => {
                    //跳转到充值
                    FunctionGuide.Instance.GuideRecharge(false);
                });
            }
            return;
        }
        //判断是否是满级
        if (mBuildingModel.LV >= mBuildingModel.GetMaxLV()) {
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"));
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }
        //判断资源是否足够
        if (!BagManager.Inst.CheckItemCountEnough(mBuildingModel.GetUpgradeResourceCost())) {
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_ResourceCostNotEnough"));
            return;
        }
        BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingAreaSID, mBuildingSID, BuildingUpgradeType.NormalUpgrade, () => {
            this.OnCloseBtn();
        });

    }

    /// <summary>
    /// Same prerequisite and max-level checks as the normal upgrade, but skips the queue check and
    /// pays premium currency instead of waiting; the result redraws the window rather than closing
    /// it.
    /// </summary>
    private void OnImmediatelyBtn() {
        string preBuilding;
        int needLv;
        if (!mBuildingModel.IsCanPromoteLV(out preBuilding, out needLv)) {
            string str = Lang.get("BuildingUpgrade_PreBuildingRequest", preBuilding, needLv);
            PopViewManager.Instance.ShowFloatView(str);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }
        //判断是否是满级
        if (mBuildingModel.LV >= mBuildingModel.GetMaxLV()) {
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"));
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }
        //判断代币是否足够
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingSID, false), true, "")) {
            return;
        }
        // The confirm callback starts a direct-finish upgrade and redraws via RefreshView when the
        // server call completes.
        PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2",
            GameUtils.Str2Int(mImmediatelyCost.text),
            Lang.get("BuildingUpgrade_Upgrade")), Lang.get("BuildingUpgrade_Upgrade"), "", (object[] args) => {
                BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingAreaSID, mBuildingSID, BuildingUpgradeType.DirectlyFinish, RefreshView);
            });
    }

    /// <summary>
    /// Asks for confirmation before cancelling; the cancel button is only visible while upgrading,
    /// so mUpgradeData has been set by ShowUpgradeBar.
    /// </summary>
    private void OnCancleBtn() {
        //弹出提示
        PopViewManager.Instance.ShowConfirmView(Lang.get("BuildingUpgrade_Tip1"), "", "", (object[] _Data) => {
            BuildingManager.Inst.CancleUpgradeQueue(1, mBuildingSID, mBuildingAreaSID, RefreshView);
        },
         endTime: (mUpgradeData.StartTime + mUpgradeData.NeedTime));
    }

    /// <summary>
    /// Paid speed-up applies only while the remaining time exceeds the VIP free window; inside it
    /// no currency is checked and the cached entry's NeedTime is set to zero.
    /// </summary>
    private void OnAccelerateBtn() {

        if (mUpgradeData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime) {
            // Price comes from the accounting centre with the second argument true, unlike the
            // false used for an immediate upgrade.
            int ingot = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingModel.SID, true);
            //判断宝石是否足够
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, ingot, false, "")) {
                GameUtils.ShowNoEnoughRmb();
                return;
            }
            PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbUpgrade", ingot, mBuildingModel.GetName(), mBuildingModel.LV + 1), "", "", (object[] _Data) => {
                BuildingManager.Inst.FinishUpgrade(mBuildingAreaSID, mBuildingSID, BuildingUpgradeType.DirectlyFinish, RefreshView);
            },
             endTime: (mUpgradeData.StartTime + mUpgradeData.NeedTime));
        } else {
            mUpgradeData.NeedTime = 0;
        }

    }

    /// <summary>
    /// Calls CheckBuildingBuild before closing so an unfinished placeholder building is cancelled,
    /// then disables all buttons, rewinds the camera to the area and closes the window.
    /// </summary>
    private void OnCloseBtn() {
        //判断是否要删除未完成的假建筑
        CheckBuildingBuild();
        AorButton.IsDisableAllBtn = true;
        YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, mBuildingAreaSID, BuildingLocateType.Rewind);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BuildingUpgradeView);
    }

    /// <summary>
    /// Also runs as the CheckBuildingBuild event handler; a fake building not being unlocked gets
    /// SID -1 and IsFake false, and a CancelBuild event is sent for this area.
    /// </summary>
    private void CheckBuildingBuild(params object[] _Args) {
        if (mBuildingModel.IsFake
            && !mBuildingModel.IsInUnlock()) {
            mBuildingModel.SID = -1;
            mBuildingModel.IsFake = false;
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CancelBuild, mBuildingAreaSID);
        }
    }

    //初始化数据
    private void InitData() {
        object[] ags = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BuildingUpgradeView);
        mBuildingAreaSID = long.Parse(ags[0].ToString());
        mBuildingAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModel(mBuildingAreaSID);
        mBuildingSID = mBuildingAreaItemData.BuildingItemData.SID;
        mBuildingModel = mBuildingAreaItemData.BuildingItemData;
        RefreshView();
    }

    /// <summary>
    /// Ignores events for other queue types, so unrelated queues finishing do not redraw this
    /// window.
    /// </summary>
    private void RefreshViewEvent(params object[] Args) {
        MSGQueueType type = (MSGQueueType)Args[0];
        if (type == MSGQueueType.BuildingUpgrade) {
            RefreshView();
        }
    }

    /// <summary>
    /// Any resource update redraws the whole view so cost affordability stays current.
    /// </summary>
    private void RefreshResEvent(params object[] _Args) {
        RefreshView();
    }

    //刷新UI
    private void RefreshView() {
        if (mBuildingModel == null) {
            return;
        }
        if (mBuildingModel.LV >= mBuildingModel.GetMaxLV()) {
            ShowNothing();
        } else {
            RefreshCommonInfo();
            RefreshPanelS();
            RefreshButtonS();
        }
    }

    /// <summary>
    /// Max-level layout: all dynamic rows cleared, the bar and every action button hidden, the
    /// timer stopped, and the status text reused for the max-level message.
    /// </summary>
    private void ShowNothing() {
        mBuildingName.text = mBuildingModel.GetName();
        mBuildingLV.text = Lang.get("BuildingUpgrade_LV") + mBuildingModel.LV;
        mBuildingNextLV.text = "";
        mRightTitle.text = Lang.get("BuildingUpgrade_UpgradeNeed");
        ClearChildren(mPromotePanel);
        ClearChildren(mRightContent);
        ClearChildren(mUnlockPanel);
        mUpgradeBar.gameObject.SetActive(false);

        mImmediatelyBtn.gameObject.SetActive(false);
        mUpgradeBtn.gameObject.SetActive(false);
        mUpgradeUpDesc.gameObject.SetActive(false);
        mCancleBtn.gameObject.SetActive(false);
        mAccelerateBtn.gameObject.SetActive(false);
        mIsInupgradeWriting.gameObject.SetActive(true);
        // Stops countdown updates that may still be running from an earlier upgrade state.
        TimerManager.RemoveTimer(OnTimer);
        mIsInupgradeWriting.text = Lang.get("BuildingUpgrade_HasReachMaxLV");
    }

    #region 基本公用方法

    private void RefreshCommonInfo() {
        mBuildingName.text = mBuildingModel.GetName();
        mBuildingLV.text = Lang.get("BuildingUpgrade_LV") + mBuildingModel.LV;
        // Next level is simply current plus one; a level 3 building shows 4.
        mBuildingNextLV.text = (mBuildingModel.LV + 1).ToString();
        // Right panel title switches between in-upgrade and requirement wording.
        mRightTitle.text = mBuildingModel.IsInUpgrade() ? Lang.get("BuildingUpgrade_PanelTitle_1") : Lang.get("BuildingUpgrade_PanelTitle_2");
    }

    /// <summary>
    /// Upgrading shows cancel and accelerate with a live price; idle shows immediate and normal
    /// upgrade with labels chosen by level.
    /// </summary>
    private void RefreshButtonS() {
        if (mBuildingModel.IsInUpgrade()) {
            //取消立即升级按钮和升级按钮
            mImmediatelyBtn.gameObject.SetActive(false);
            mUpgradeBtn.gameObject.SetActive(false);
            mUpgradeUpDesc.gameObject.SetActive(false);
            //显示加速和取消按钮
            mCancleBtn.gameObject.SetActive(true);
            mAccelerateBtn.gameObject.SetActive(true);
            //获取消耗
            int leftTime = MSGQuequeManager.Inst.GetMSGQueue(mBuildingSID, MSGQueueType.BuildingUpgrade).LeftTime;
            // Time inside the VIP free window costs nothing, so the price label is hidden and the
            // button reads free.
            if (leftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime) {
                mAccelerateCost.transform.parent.gameObject.SetActive(false);
                mAccelerateBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("Common_Free");
            } else {
                mAccelerateCost.transform.parent.gameObject.SetActive(true);
                // Only time beyond the free window is priced: 600 seconds left with a 300 second
                // window prices 300 seconds.
                leftTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
                int ingot = GameUtils.GetTimeAndResChangeRmb(leftTime);
                mAccelerateCost.text = ingot.ToString();
                mAccelerateBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("Common_RMBSpeed");
            }
        } else {
            //显示立即升级按钮和升级按钮
            mImmediatelyBtn.gameObject.SetActive(true);
            // Immediate cost is the buffed upgrade time less the free window, combined with the
            // resource cost table into one currency amount.
            int leftTime = mBuildingModel.GetUpgradeTimeAfterBuff();
            leftTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
            //获取花费
            long[][] upgradeCost = mBuildingModel.GetUpgradeResourceCost();
            mImmediatelyCost.text = GameUtils.GetTimeAndResChangeRmb(leftTime, upgradeCost).ToString();

            mUpgradeBtn.gameObject.SetActive(true);
            mUpgradeUpDesc.gameObject.SetActive(true);
            // Shows the full buffed duration, not reduced by the free window.
            mUpgradeUpDesc.text = GameUtils.GetTimeFormatExtra(mBuildingModel.GetUpgradeTimeAfterBuff());
            //取消加速和取消按钮
            mCancleBtn.gameObject.SetActive(false);
            mAccelerateBtn.gameObject.SetActive(false);

            //判断是否是建造
            if (mBuildingModel.LV == 0) {
                mImmediatelyWriting.text = !mBuildingModel.IsFake ? Lang.get("BuildingUpgrade_ImmediatelyUnlock") : Lang.get("BuildingUpgrade_ImmediatelyBuild");
                mUpgradeWriting.text = !mBuildingModel.IsFake ? Lang.get("BuildingUpgrade_Unlock") : Lang.get("BuildingUpgrade_Build");
            } else {
                mImmediatelyWriting.text = Lang.get("BuildingUpgrade_ImmediatelyUpgrade");
                mUpgradeWriting.text = Lang.get("BuildingUpgrade_Upgrade");
            }
        }
    }

    /// <summary>
    /// Rebuilds all three row containers from scratch on each call; the lord EXP row comes first,
    /// building-specific rows next and the flourish row last.
    /// </summary>
    private void RefreshPanelS() {
        ClearChildren(mPromotePanel);
        ClearChildren(mRightContent);
        ClearChildren(mUnlockPanel);

        DisplayNeedConditionS();
        ShowUpgradeBar();
        ShowIncreaseLordEXP();

        // Buildings listed with an empty case get no specific promotion rows; any SID not listed
        // is treated as a resource building.
        switch ((BuildingSID)mBuildingSID) {
            case BuildingSID.LordMansion:
                RefreshInternalAffairs();
                break;
            case BuildingSID.Barrack:
                RefreshBarrack(); break;
            case BuildingSID.Invalides:
                RefreshInvalides(); break;
            case BuildingSID.WareHouse:
                RefreshWarehouse(); break;
            case BuildingSID.DefensiveWall:
                RefreshDefensiveWall(); break;
            case BuildingSID.Armoury:
                RefreshArmoury(); break;
            case BuildingSID.StrategyAcademy:
                RefreshStrategy(); break;
            case BuildingSID.TechnologyAcademy:
                RefreshTechnology(); break;
            case BuildingSID.Mintage:
                RefreshMintage(); break;
            case BuildingSID.WeaponFactory:
                RefreshWeaponFactory(); break;
            case BuildingSID.WineShop:
                break;
            case BuildingSID.Altar:
                break;
            case BuildingSID.MarketPlace:
                break;
            case BuildingSID.BlackMarket:
                break;
            case BuildingSID.Treasury:
                break;
            default:
                RefreshResourceBuildingS();
                break;
        }
        ShowIncreaseFlourish();
    }

    //提供统帅经验
    private void ShowIncreaseLordEXP() {
        // Green value is the commander EXP granted by the next level.
        AddPromoteItem(Lang.get("BuildingUpgrade_Title"), ColorTools.HandlerTextAddColor(Def.GreenColor, mBuildingModel.GetNextLordAddEXP().ToString()));
    }

    //增加繁荣度
    private void ShowIncreaseFlourish() {
        // Green value is the prosperity gained at the next level.
        AddPromoteItem(Lang.get("BuildingUpgrade_FlourishAdd"), ColorTools.HandlerTextAddColor(Def.GreenColor, mBuildingModel.GetNextLVAwardcasfactor().ToString()));
    }



    #region 升级条

    /// <summary>
    /// Progress is one minus remaining over original need time, times 100: 30 seconds left of 120
    /// gives 75.
    /// </summary>
    private void ShowUpgradeBar() {
        if (mBuildingModel.IsInUpgrade()) {
            //显示
            mUpgradeData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingSID, MSGQueueType.BuildingUpgrade);
            //拿到current 和 max
            //1-current/max*100
            mUpgradeBar.gameObject.SetActive(true);
            // The float cast avoids integer division, which would show 0 until the very end.
            mUpgradeBar.LoadedBytes = (1 - (mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime)) * 100;
            mUpgradeCountDown.text = GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
            // Removing first keeps repeated refreshes from registering OnTimer more than once.
            TimerManager.RemoveTimer(OnTimer);
            TimerManager.AddTimer(1, OnTimer);
        } else {
            mUpgradeBar.gameObject.SetActive(false);
            TimerManager.RemoveTimer(OnTimer);
        }
    }
    /// <summary>
    /// Repeating tick that reads mUpgradeData's LeftTime to refresh the bar, countdown and speed-up
    /// price; it unregisters itself once the time reaches zero.
    /// </summary>
    private void OnTimer() {
        mUpgradeBar.LoadedBytes = (1 - mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime) * 100;
        mUpgradeCountDown.text = GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
        if (mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime) {
            // Inside the free window the price text switches to the free wording.
            mAccelerateCost.text = Lang.get("Common_Free");
        } else {
            int leftTime = mUpgradeData.LeftTime;
            leftTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
            int ingot = GameUtils.GetTimeAndResChangeRmb(leftTime);
            mAccelerateCost.text = ingot.ToString();
        }
        // At zero the bar is hidden and the timer removed; the queue events registered earlier
        // trigger the full redraw.
        if (mUpgradeData.LeftTime <= 0) {
            mUpgradeBar.gameObject.SetActive(false);
            TimerManager.RemoveTimer(OnTimer);
        }
    }
    #endregion

    #region 显示升级条件
    //升级条件展示事件
    private void DisplayNeedConditionSEvent(params object[] Args) {
        // Only building upgrade queue events redraw the condition rows.
        MSGQueueType type = (MSGQueueType)Args[0];
        if (type == MSGQueueType.BuildingUpgrade) {
            DisplayNeedConditionS();
        }
    }
    //升级条件展示
    private void DisplayNeedConditionS() {
        if (mBuildingModel.IsInUpgrade()) {
            mIsInupgradeWriting.gameObject.SetActive(true);
            // Produces text like Name(3→4) followed by the in-upgrade suffix.
            mIsInupgradeWriting.text = mBuildingModel.GetName() + "(" + mBuildingModel.LV + "→" + (mBuildingModel.LV + 1) + ")" + Lang.get("BuildingUpgrade_InUpgrade");
            return;
        }
        mIsInupgradeWriting.gameObject.SetActive(false);
        DisplayUpgradingBuildingS();
        DisPlayUpgradePreconditon();
        DisPlayUpgradeCostResourceS();
    }

    //显示升级中的建筑
    private void DisplayUpgradingBuildingS() {
        AddDisplayUpgradedingTitleItem();
    }
    //显示升级中的建筑标题
    private void AddDisplayUpgradedingTitleItem() {
        //获取建筑升级的空闲或总个数
        int c = MSGQuequeManager.Inst.GetBuildingUpgradeIdleQueueCount();
        GameObject item = GameUtils.addChild(mRightItemPref, mRightContent);
        // Moved to the top so it stays first regardless of rows added before it.
        item.transform.SetAsFirstSibling();
        UpgradingItem upgradingItem = item.GetComponent<UpgradingItem>();
        if (c >= 1) {
            upgradingItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + " 1 / " + c, true, contentColor);
        } else {
            upgradingItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + " 1 / 0", false, HintColor);
            AddDisplayInUpgradeShow();
        }


    }

    /// <summary>
    /// Sorts running upgrades by remaining time ascending and shows only the first, which finishes
    /// soonest; an empty list adds nothing.
    /// </summary>
    private void AddDisplayInUpgradeShow() {
        List<MSGQueueItemData> dataList = MSGQuequeManager.Inst.GetUpgradeBuildingList();
        //按照剩余时间排序
        dataList = dataList.OrderBy((MSGQueueItemData v) => { return v.LeftTime; }).ToList();
        for (int i = 0; i < dataList.Count; i++) {
            if (i == 0) {
                GameObject item = GameUtils.addChild(mRightItemPref, mRightContent);
                UpgradingItem upgradingItem = item.GetComponent<UpgradingItem>();
                upgradingItem.InitUpgradeData(dataList[i]);
            } else {
                break;
            }
        }
    }

    //显示升级条件资源部分
    private void DisPlayUpgradeCostResourceS() {
        // One row per item built from the cost table.
        long[][] costResource = mBuildingModel.GetUpgradeResourceCost();
        List<ItemData> itemData = BagManager.Inst.GetItemListForConfig(costResource);
        for (int i = 0; i < itemData.Count; i++) {
            GameObject item = GameUtils.addChild(mRightItemPref, mRightContent);
            UpgradingItem upgradingItem = item.GetComponent<UpgradingItem>();
            upgradingItem.InitCostData(itemData[i]);
        }
    }

    //显示前置建筑需求
    private void DisPlayUpgradePreconditon() {
        long ifCanTMaxLVBuildingSID;
        int buildingTyep;
        string tempName;
        int tempLv;
        if (mBuildingModel.IsCanPromoteLV(out tempName, out tempLv, out ifCanTMaxLVBuildingSID, out buildingTyep)) {
            return;
        }
        GameObject item = GameUtils.addChild(mRightItemPref, mRightContent);
        UpgradingItem upgradingItem = item.GetComponent<UpgradingItem>();
        upgradingItem.InitPrecondition(tempName, tempLv, () => {
            //跳转 判断是否是普通资源建筑的情况
            if (ifCanTMaxLVBuildingSID == -1) {
                //判断对应的资源建筑是否解锁 如果没有解锁则跳到解锁 如果已经解锁 就直接跳转
                long buildingAreaSID = BuildingManager.Inst.GetAnyResBuildingCanUnlock((BuildingType)buildingTyep);
                FunctionGuide.Instance.GuideBuildingArea(buildingAreaSID);
                return;
            }
            FunctionGuide.Instance.GuideBuildingUpgrade((BuildingSID)ifCanTMaxLVBuildingSID);
        });
    }
    #endregion

    #region 显示升级效果

    /// <summary>
    /// Destroy in Unity takes effect at end of frame, so childCount does not shrink during the loop
    /// and every child is visited.
    /// </summary>
    private void ClearChildren(Transform _Parent) {
        for (int i = 0; i < _Parent.childCount; i++) {
            Destroy(_Parent.GetChild(i).gameObject);
        }
    }

    //内政府展示
    private void RefreshInternalAffairs() {
        // Cast assumes the model for the LordMansion SID is a LordMansionItemData.
        LordMansionItemData tempLordMansin = mBuildingModel as LordMansionItemData;
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = LordMansionModel.Instance.GetPromotion(tempLordMansin.LV);
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }

    //谋略院
    private void RefreshStrategy() {
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = StrategyModel.Instance.GetPromotion(mBuildingModel.LV);
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }

    //科技研究所
    private void RefreshTechnology() {
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = TechnologyModel.Instance.GetPromotion(mBuildingModel.LV);
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }
    //铸币厂
    private void RefreshMintage() {
        //拿到提升列表
        List<KeyValuePair<string, string>> mintageList = MintageModel.Instance.GetPromotion((BuildingSID)mBuildingModel.SID);
        //创建提升提示
        for (int i = 0; i < mintageList.Count; i++) {
            AddPromoteItem(mintageList[i].Key, mintageList[i].Value);
        }
    }
    //兵器工厂
    private void RefreshWeaponFactory() {
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = WeaponModel.Inst.GetPromotion();
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }


    //仓库
    private void RefreshWarehouse() {
        WarehouseData warehouse = mBuildingModel as WarehouseData;
        // Skips the zero enum value and, because of the break, shows storage and protected rows
        // only for the first remaining warehouse type.
        foreach (int i in System.Enum.GetValues(typeof(WareHouseType))) {
            WareHouseType WareHouse = (WareHouseType)i;
            if (i == 0) {
                continue;
            }
            ResType type = GameUtils.TypeConvertOf(WareHouse);
            long tempStorageLimit = warehouse.GetStorageLimit(type, warehouse.LV);
            // Delta is next level minus current: 1000 now and 1500 next renders "1000" followed by
            // a coloured "+500".
            string tempRight = "+" + (warehouse.GetStorageLimit(type, warehouse.LV + 1) - tempStorageLimit);
            string tempLeft = Lang.get("BuildingUpgrade_WarehouseDisplay_1");
            string tempWriting = tempStorageLimit + ColorTools.HandlerTextAddColor(promoteColor, tempRight);
            AddPromoteItem(tempLeft, tempWriting);
            //保护上限
            long tempProtectedLimit = warehouse.GetProtectedLimit(type, warehouse.LV);
            string tempRight2 = "+" + (warehouse.GetProtectedLimit(type, warehouse.LV + 1) - tempProtectedLimit);
            string tempLeft2 = Lang.get("BuildingUpgrade_WarehouseDisplay_2");
            string tempWriting2 = tempProtectedLimit + ColorTools.HandlerTextAddColor(promoteColor, tempRight2);
            AddPromoteItem(tempLeft2, tempWriting2);
            break;
        }
    }


    //兵所
    private void RefreshBarrack() {
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = BarracksModel.Inst.GetPromotion(mBuildingModel.LV);
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }

    //伤兵营
    private void RefreshInvalides() {
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = InvalidesModel.Inst.GetPromotion(mBuildingModel.LV);
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }
    //军械坊
    private void RefreshArmoury() {
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = ArmamentModel.Instance.GetPromotion(mBuildingModel.LV);
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }
    //城坊
    private void RefreshDefensiveWall() {
        //拿到提升列表
        List<KeyValuePair<string, string>> tempList = CityDefenceModel.Instance.GetPromotion(mBuildingModel.LV);
        //创建提升提示
        for (int i = 0; i < tempList.Count; i++) {
            AddPromoteItem(tempList[i].Key, tempList[i].Value);
        }
    }
    //资源建筑
    private void RefreshResourceBuildingS() {
        // Storage and output rows are labelled with the localized name of the building's output
        // resource type.
        long tempStorageLimit = mBuildingModel.GetStorageLimit(false);
        string tempHead = Lang.get(((ResType)mBuildingModel.GetOutputType()).ToString());
        string tempRight = "+" + (mBuildingModel.GetNextStorageLimit(false) - tempStorageLimit);
        string tempLeft = tempHead + Lang.get("BuildingUpgrade_ResourceDisplay_1");
        string tempWriting = tempStorageLimit + ColorTools.HandlerTextAddColor(promoteColor, tempRight);
        AddPromoteItem(tempLeft, tempWriting);

        int tempOutputRate = mBuildingModel.GetOutputRate(false);
        // Output rate delta is computed the same way as storage: next value minus current.
        string tempRight2 = "+" + (mBuildingModel.GetNextOutputRate(false) - tempOutputRate);
        string tempLeft2 = tempHead + Lang.get("BuildingUpgrade_ResourceDisplay_2");
        string tempWriting2 = tempOutputRate + ColorTools.HandlerTextAddColor(promoteColor, tempRight2);
        AddPromoteItem(tempLeft2, tempWriting2);
    }


    //刷新兵器相关解锁
    private void RefreshArmamentUnlock() {
        // Each unlock entry becomes one line of the enable-unlock label followed by the config
        // name.
        List<ArmamentConfig> listArmamentConfig = ArmamentModel.Instance.GetUnlockDatByNextBuildingLv();
        for (int i = 0; i < listArmamentConfig.Count; i++) {
            string tempWriting = string.Format("{0}{1}", Lang.get("Common_EnableUnlock"), listArmamentConfig[i].name);
            AddUnlockItemm(tempWriting);
        }
    }

    //刷新科技
    private void RefreshTechnologyUnlock() {
        //拿到提升列表
        List<TechnologyConfig> listTechnologyConfig = TechnologyModel.Instance.GetUnlockDatByNextBuildingLv();
        //创建提升提示
        for (int i = 0; i < listTechnologyConfig.Count; i++) {
            string tempWriting = string.Format("{0}{1}", Lang.get("Common_EnableUnlock"), listTechnologyConfig[i].name);
            AddUnlockItemm(tempWriting);
        }
    }

    //刷新谋略
    private void RefreshStrategyUnlock() {
        //拿到提升列表
        List<StrategyConfig> listStrategyConfig = StrategyModel.Instance.GetUnlockDatByNextBuildingLv();
        //创建提升提示
        for (int i = 0; i < listStrategyConfig.Count; i++) {
            string tempWriting = string.Format("{0}{1}", Lang.get("Common_EnableUnlock"), listStrategyConfig[i].name);
            AddUnlockItemm(tempWriting);
        }
    }

    //城防刷新
    private void RefreshDefensiveWallUnlock() {
        //拿到提升列表
        List<CityDefenceConfig> listCityDefenceConfig = CityDefenceModel.Instance.GetUnlockDatByNextBuildingLv();
        //创建提升提示
        for (int i = 0; i < listCityDefenceConfig.Count; i++) {
            string tempWriting = string.Format("{0}{1}", Lang.get("Common_EnableUnlock"), listCityDefenceConfig[i].name);
            AddUnlockItemm(tempWriting);
        }
    }
    #endregion

    //实例化显示item
    private void AddPromoteItem(string _LeftWriting, string _RightWriting) {
        // Clones the promotion item prefab into the promotion panel and fills its LeftWriting and
        // RightWriting texts.
        GameObject tempItem = GameUtils.addChild(mProtmpteItemPref, mPromotePanel);
        tempItem.transform.Find("LeftWriting").GetComponent<Text>().text = _LeftWriting;
        tempItem.transform.Find("RightWriting").GetComponent<Text>().text = _RightWriting;
    }
    //实例化解锁item
    private void AddUnlockItemm(string _DisplayWriting) {
        // Clones the unlock prefab and writes the text on its root Text component.
        GameObject tempItem = GameUtils.addChild(mUnlockItemPref, mPromotePanel);
        tempItem.GetComponent<Text>().text = _DisplayWriting;
    }

    #endregion
    /// <summary>
    /// Mirrors every registration made in Initialization, on the same dispatchers, and stops the
    /// countdown timer so no callback reaches a destroyed window.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueDel, RefreshViewEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshViewEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshResEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CheckBuildingBuild, CheckBuildingBuild);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, RefreshViewEvent);
        TimerManager.RemoveTimer(OnTimer);
    }
}
