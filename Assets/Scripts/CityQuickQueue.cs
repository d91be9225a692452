/*
 * Builds and runs a building upgrade window out of six prefabs loaded one after another from a
 * pool. It keeps a sorted list of buildings (mCanUpgradeBuildings) and one selected entry
 * (mBuildingItemAreaData). The left side shows queue slots and the building list; the right side
 * shows next-level bonuses, costs, prerequisites and a set of action buttons for the selected
 * building. Button handlers pass requests to the building, queue, bag and guild managers. Global
 * events and a repeating timer then call back into RefreshDataEvent, RefreshView and OnTimer,
 * which rebuild the child rows and button states from that shared list and selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI;
using YoukiaUnity.Message;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// The window can be used only after every nested load callback in Initialization has run, because
/// the widget fields, button listeners, event handlers and the first InitData are all set in the
/// innermost callback.
/// </summary>
public class CityQuickQueue : GuiTreeController {

    /// <summary>
    /// The building shown on the right. It stays null until ResetSelectedBuildingData, a list click
    /// or a jump picks one. RefreshView returns early while it is null, and the methods RefreshView
    /// calls read it without checking it again.
    /// </summary>
    private BuildingAreaItemData mBuildingItemAreaData;
    /// <summary>
    /// Ordered by QuickQueueBuildingComparer. The scroll-list binder and the jump handlers index
    /// into it directly, so its order must match the order the list was last bound with.
    /// </summary>
    private List<BuildingAreaItemData> mCanUpgradeBuildings;

    //左侧Responsive的Transform
    private Transform mQueueContent;
    private GameObject mQueueItemmPref;

    //左侧建筑列表
    private AorButton mQueueTipCloseBtn;
    private Transform mTipLocationNode;
    private Text mTipContent; //Tips内容

    private Transform mAllBuildingContent;
    private ScrollRect mAllBuildingsScorllRect;
    private MyScrollList mAllBuildingMyScrollList;
    private ContentSizeFitter mAllBuildingContentSizeFitter;
    private GameObject mBuildingItemPref;

    //右侧上部Transform
    private AorRawImage mBuildingIcon;
    private Transform mSelectedBuildingDescrContent;
    private GameObject mSelectedBuildingDescrItemPref;
    
    //右侧BtnS
    private GameObject mRightPanelNode;
    private GameObject mBtnS;

    //右侧下部Transform
    private Transform mBuildingUpgradeContent;
    private GameObject mBuildingUpgradeItemPref;
    private ScrollRect mUpgradeScorllRect;
    private Text mBuildingIsInUpgradeDescr; //建筑升级中显示的Text
    private Slider mUpgradeProgress;
    private Text mUpgradeProgressLabel;
    /// <summary>
    /// Points at the price label of the immediate button. It is assigned only in the not-upgrading
    /// branch of RefreshButtonS, and OnImmediatelyBtn reads its text for the confirm message.
    /// </summary>
    private Text m_writing;
    /// <summary>
    /// Set by ShowUpgradeBar whenever the selected building is upgrading. It keeps that entry after
    /// the selection moves to a building that is not upgrading. OnTimer, the cancel, accelerate and
    /// guild-help handlers all read it.
    /// </summary>
    private MSGQueueItemData mUpgradeData; //升级时需要用到

    //btn
    private AorButton mImmediatelyBtn;
    private AorButton mUpgradeBtn;
    private AorButton mCancleBtn;
    private AorButton mAccelerateBtn;
    private Text mAccelerateBtnDesc; //加速按钮表示红钻数量的Text
    private AorButton mSociatyHelpOrItemSpeed; //帮派求助参帮派加速器
    private Text mSociatyHelpOrItemSpeedWriting;

    //位置
    private int lastCount = 1; //用来防止一进入就排序的次数
    private Color32 promoteColor = new Color32(127, 176, 94, 0);
    private Color32 titleColor = new Color32(219, 219, 219, 0);
    private Color32 contentColor = new Color32(219, 219, 219, 0);
    private Color32 HintColor = new Color32(255, 78, 78, 0);
    /// <summary>
    /// Anchored x positions for the bottom buttons. With three buttons visible they are cancel
    /// -207, accelerate 52 and third button 206. With two buttons they are cancel -97.3 and
    /// accelerate 102.53. RefreshButtonS changes only x and keeps each button's y.
    /// </summary>
    private const float mHasItemCanclePos = -207f;
    private const float mHasItemRmbSpeedPos = 52f;
    private const float mHasItemItemSpeedPos = 206f;
    private const float mNoItemCanclePos = -97.3f;
    private const float mNoItemRmbSpeedPos = 102.53f;

    private AorButton mCloseBtn; //关闭按钮

    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void Initialization()
    {
        // Each prefab load below is started from inside the previous load's callback. Later
        // lookups depend on earlier ones, for example mAccelerateBtnDesc is found under
        // mAccelerateBtn. The order is: left panel, building item prefab, right panel, buttons,
        // queue panel, tips.
        base.Initialization();

        //初始化左侧Panel
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/CityQuickQueueLeftPanel", (GameObject go) =>
        {
            //判断当前UIcontrolle是否已经被清空
            if (this == null) {
                // `this == null` uses Unity's destroyed-object comparison. If the window was
                // closed before the load finished, the loaded object is destroyed instead of
                // attached, and the rest of the chain never starts.
                GameObject.Destroy(go.gameObject);
                return;
            }

            //将该obj附加在Canvas下，之后才能读取到Component与Transform
            go.transform.SetParent(this.transform, false);

            //功能: 获得与左侧建筑牌集相关的所有Component与Transform
            mAllBuildingContent = this.transform.Find("CityQuickQueueLeftPanel/Content").transform;
            mAllBuildingContentSizeFitter = mAllBuildingContent.GetComponent<ContentSizeFitter>();
            mAllBuildingsScorllRect = this.transform.Find("CityQuickQueueLeftPanel").GetComponent<ScrollRect>();
            mAllBuildingMyScrollList = this.transform.Find("CityQuickQueueLeftPanel").GetComponent<MyScrollList>();
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/CityQuickQueueBuildingItemPref", (GameObject buildingItemGo) =>
            {
                //判断当前UIcontrolle是否已经被清空
                if (this == null)
                {
                    GameObject.Destroy(buildingItemGo.gameObject);
                    return;
                }

                //将该obj附加在Canvas下，之后才能读取到Component与Transform
                buildingItemGo.transform.SetParent(this.transform, false);

                //功能: 获得建筑牌预制
                mBuildingItemPref = this.transform.Find("CityQuickQueueBuildingItemPref").gameObject;

                //右侧上部与下部Panel
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/CityQuickQueueRightPanel", (GameObject rightPanelGo) =>{ 
                    //判断当前UIcontrolle是否已经被清空
                    if (this == null)
                    {
                        GameObject.Destroy(rightPanelGo.gameObject);
                        return;
                    }

                    //将该obj附加在Canvas下，之后才能读取到Component与Transform
                    rightPanelGo.transform.SetParent(this.transform, false);

                    //功能: 获得与右侧面板显示相关的所有Component与Transform
                    mBuildingIcon = this.transform.Find("CityQuickQueueRightPanel/TopPanel/BuildingIcon/InnerIcon").GetComponent<AorRawImage>();
                    mSelectedBuildingDescrContent = this.transform.Find("CityQuickQueueRightPanel/TopPanel/ScrollRect/Content").transform;
                    mSelectedBuildingDescrItemPref = this.transform.Find("CityQuickQueueRightPanel/TopPanel/InfoItemPref").gameObject;

                    mBuildingUpgradeContent = this.transform.Find("CityQuickQueueRightPanel/DownPanel/DisplayPanel/Content").transform;
                    mUpgradeScorllRect = this.transform.Find("CityQuickQueueRightPanel/DownPanel/DisplayPanel").GetComponent<ScrollRect>();
                    mBuildingUpgradeItemPref = this.transform.Find("CityQuickQueueRightPanel/DownPanel/DisplayPanel/ItemPref").gameObject;

                    mBuildingIsInUpgradeDescr = this.transform.Find("CityQuickQueueRightPanel/DownPanel/IsInUpgradeWriting").GetComponent<Text>();
                    mUpgradeProgress = this.transform.Find("CityQuickQueueRightPanel/UpgradeProgress").GetComponent<Slider>();
                    mUpgradeProgressLabel = this.mUpgradeProgress.transform.Find("Label").GetComponent<Text>();

                    mRightPanelNode = this.transform.Find("CityQuickQueueRightPanel").gameObject;

                    //右侧BtnS
                    AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/CityQuickQueueBtnS", (GameObject btnsGo) =>
                    {
                        //判断当前UIcontrolle是否已经被清空
                        if (this == null)
                        {
                            GameObject.Destroy(btnsGo.gameObject);
                            return;
                        }

                        //将该obj附加在Canvas下，之后才能读取到Component与Transform
                        btnsGo.transform.SetParent(this.transform, false);

                        //获得右侧所有btn所包裹的panel
                        mBtnS = this.transform.Find("CityQuickQueueBtnS").gameObject;

                        //功能: 获得右侧所有btn对应的Component
                        mCloseBtn = this.transform.Find("CloseBtn").GetComponent<AorButton>();

                        mImmediatelyBtn = this.transform.Find("CityQuickQueueBtnS/ImmediatelyBtn").GetComponent<AorButton>();
                        mUpgradeBtn = this.transform.Find("CityQuickQueueBtnS/UpgradeBtn").GetComponent<AorButton>();
                        mCancleBtn = this.transform.Find("CityQuickQueueBtnS/CancleBtn").GetComponent<AorButton>();
                        mAccelerateBtn = this.transform.Find("CityQuickQueueBtnS/AccelerateBtn").GetComponent<AorButton>();
                        mAccelerateBtnDesc = mAccelerateBtn.transform.Find("UpDescription/Writing").GetComponent<Text>();

                        mSociatyHelpOrItemSpeed = this.transform.Find("CityQuickQueueBtnS/SociatyHelpOrItemSpeedBtn").GetComponent<AorButton>();
                        mSociatyHelpOrItemSpeedWriting = mSociatyHelpOrItemSpeed.transform.Find("Writing").GetComponent<Text>();

                        //获得左上角升级队列中的所有Component与Transform
                        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/CityQuickQueueQueuePanel", (GameObject queuePanelGo) =>
                        {
                            //判断当前UIcontrolle是否已经被清空
                            if (this == null)
                            {
                                GameObject.Destroy(queuePanelGo.gameObject);
                                return;
                            }

                            //将该obj附加在Canvas下，之后才能读取到Component与Transform
                            queuePanelGo.transform.SetParent(this.transform, false);

                            mQueueContent = this.transform.Find("CityQuickQueueQueuePanel/Content");
                            mQueueItemmPref = this.transform.Find("CityQuickQueueQueuePanel/QueueItemPref").gameObject;

                            //Tips界面
                            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/QuickQueue/CityQuickQueueQueueTips", (GameObject queueTipsGo) =>
                            {
                                //判断当前UIcontrolle是否已经被清空
                                if (this == null)
                                {
                                    GameObject.Destroy(queueTipsGo.gameObject);
                                    return;
                                }

                                //将该obj附加在Canvas下，之后才能读取到Component与Transform
                                queueTipsGo.transform.SetParent(this.transform, false);

                                mQueueTipCloseBtn = this.transform.Find("CityQuickQueueQueueTips").GetComponent<AorButton>();

                                mTipLocationNode = mQueueTipCloseBtn.transform.Find("BG");
                                // After the tips lookup every widget field is set, so the click
                                // listeners, the four global event handlers and InitData are
                                // attached only here. Closing the window earlier leaves none of
                                // them registered.
                                mTipContent = mTipLocationNode.Find("Content").GetComponent<Text>();

                                //给每一个button加上监听事件，绑定时间
                                //立即升级/解锁按钮
                                mImmediatelyBtn.onClick.AddListener(OnImmediatelyBtn);
                                //升级/解锁按钮
                                mUpgradeBtn.onClick.AddListener(OnUpgradeBtn);
                                //取消按钮
                                mCancleBtn.onClick.AddListener(OnCancleBtn);
                                //加速按钮
                                mAccelerateBtn.onClick.AddListener(OnAccelerateBtn);
                                //帮派求助/使用加速器按钮
                                mSociatyHelpOrItemSpeed.onClick.AddListener(OnSociatyHelpOrItemSpeedBtn);
                                //关闭UI按钮
                                mCloseBtn.onClick.AddListener(OnCloseBtn);
                                //关闭Tip按钮
                                mQueueTipCloseBtn.onClick.AddListener(OnTipsCloseBtn);

                                //增加建筑队列发生变化事件的更新监听
                                YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshDataEvent);

                                //增加建筑普通升级倒计时结束的监听
                                YKApplication.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshDataEvent);

                                //增加VIP免费加速时间发生改变监听
                                (Main.Inst.GlobalEvent).AddEvent(eName.ReachVipCanFreeSpeedTime, RefreshDataEvent);

                                //资源更新时监听资源发生变化时太快，因而改成改变后再监听
                                YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshDataEvent);


                                // 设置ScollRect
                                mAllBuildingsScorllRect.movementType = ScrollRect.MovementType.Elastic;

                                //初始化右侧的Panel
                                InitData();
                            });
                        });
                    });
                });
            });
        });

        // Runs as soon as the first load call returns, whether or not any load callback has run
        // yet.
        AorButton.IsDisableAllBtn = false;
    }

    //已解决，接入完成
    private void OnUpgradeBtn()
    {
        //前置建筑条件不满足处理
        string buildingHasNoPromoteName; //控制
        // Checks run in a fixed order and the first failure returns: prerequisite buildings, then
        // a full queue, then max level, then resources. Only when all pass is a normal upgrade
        // requested.
        int buildingLVWillBePromote;

        //判断是否满足LV提升，在此范围内为否
        if (!mBuildingItemAreaData.BuildingItemData.IsCanPromoteLV(out buildingHasNoPromoteName, out buildingLVWillBePromote))
        {
            //组装Int转换为INT所黏合的string，前置建筑不足，请先升级****建筑到**级
            string temp = Lang.get("BuildingUpgrade_PreBuildingRequest", buildingHasNoPromoteName, buildingLVWillBePromote);
            //打印信息
            PopViewManager.Instance.ShowFloatView(temp, 0.5f, 0, false);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }

        //升级队列已满且不可以升级
        if (MSGQuequeManager.Inst.GetUpgradeBuildingNum() >= BuildingManager.Inst.GetBuildingUpgradeQueueCount())
        {
            // The queue counts as full when the number of buildings upgrading reaches the queue
            // size. If a later VIP level adds a slot, the player is offered recharge; otherwise a
            // max-queue message is shown.
            VipConfig nextVipConfig = VIPModel.Inst.GetNextCanAddBuildingVipConfig();

            if (nextVipConfig == null) {
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxQueueNum"), 0.5f, 0, false);
                return;
            }

            // The confirm text is built from the id of the VIP config that adds the next slot.
            PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip16", nextVipConfig.id), "", "",
				(_Data)=>{
					FunctionGuide.Instance.GuideRecharge(false);
				});
            return;
        }

        //购买建筑等级已达最大等级
        if (mBuildingItemAreaData.BuildingItemData.LV >= mBuildingItemAreaData.BuildingItemData.GetMaxLV())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"), 0.5f, 0, false);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }

        //升级资源不满足
        if (!BagManager.Inst.CheckItemCountEnough(mBuildingItemAreaData.BuildingItemData.GetUpgradeResourceCost()))
        {
            // When resources are short nothing is requested. The normal upgrade call below passes
            // an empty callback, so any refresh of this window after it has to come through the
            // global events registered in Initialization.
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_ResourceCostNotEnough"), 0.5f, 0, false);
            return;
        }

        //正常升级
        BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, BuildingUpgradeType.NormalUpgrade, () => { });
    }

    //已解决，接入完成
    private void OnImmediatelyBtn()
    {
        //前置建筑条件不满足处理
        string buildingHasNoPromoteName; //控制
        // Applies the same prerequisite and max-level checks as OnUpgradeBtn but skips the queue
        // and resource checks. It pays in diamonds and calls the direct-finish path, with
        // RefreshView as the callback.
        int buildingLVWillBePromote;
        if (!mBuildingItemAreaData.BuildingItemData.IsCanPromoteLV(out buildingHasNoPromoteName, out buildingLVWillBePromote))
        {
            //组装Int转换为INT所黏合的string，前置建筑不足，请先升级****建筑到**级
            string temp = Lang.get("BuildingUpgrade_PreBuildingRequest", buildingHasNoPromoteName, buildingLVWillBePromote);
            //打印信息
            PopViewManager.Instance.ShowFloatView(temp, 0.5f, 0, false);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }

        //购买建筑等级已达最大等级
        if (mBuildingItemAreaData.BuildingItemData.LV >= mBuildingItemAreaData.BuildingItemData.GetMaxLV())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"), 0.5f, 0, false);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
            return;
        }

        //钻石是否足够，不足转跳充值
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, false))) {
            // The balance is checked against GetUpgradeNeedGoldIngot. The confirm dialog then
            // reuses the price text that RefreshButtonS last wrote into m_writing.
            return;
        }

        //提示红钻消耗，确认直接购买
        PopViewManager.Instance.ShowConfirmView(
			Lang.get("Tip_CostRmbSpeedUp2", m_writing.text.Trim(), Lang.get("BuildingUpgrade_Upgrade")), 
            Lang.get("BuildingUpgrade_Upgrade"), "",
            (object[] args)=>{ BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID, 
                BuildingUpgradeType.DirectlyFinish, RefreshView); });
    }

    //已解决，接入完成
    private void OnCancleBtn()
    {
        //提示
        PopViewManager.Instance.ShowConfirmView(Lang.get("BuildingUpgrade_Tip1"), "", "", (object[] _Data) => 
        {
            //回调函数
            BuildingManager.Inst.CancleUpgradeQueue(1, mBuildingItemAreaData.BuildingItemData.SID, mBuildingItemAreaData.BuildingAreaSID, RefreshView);  
        }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
    }

    //已解决，接入完成
    private void OnAccelerateBtn()
    {
        //免费加速剩余小于免费加速时间，则直接完成
        if (mUpgradeData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            // Paid path, taken only when the time left exceeds the VIP free-speed time. For
            // example, with 900 seconds left and 300 free the player pays; with 200 left the else
            // branch runs instead.
            int cost = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mBuildingItemAreaData.BuildingItemData.SID, true);

            //钻石是否足够不足则提示钻石不足
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false)) 
            {
                // With too few diamonds the method stops at this prompt and no confirm dialog
                // opens.
                GameUtils.ShowNoEnoughRmb();
                return;
            }
            // After confirmation, FinishUpgrade runs with the direct-finish type and RefreshView
            // as the callback. The last argument passes the queue end time, which is start time
            // plus needed time.
            PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2", cost, Lang.get("BuildingUpgrade_Upgrade")), 
                Lang.get("BuildingUpgrade_Upgrade"), "", (object[] _Data) =>
                {                   
                    BuildingManager.Inst.FinishUpgrade(mBuildingItemAreaData.BuildingAreaSID, mBuildingItemAreaData.BuildingItemData.SID,
                        BuildingUpgradeType.DirectlyFinish, RefreshView);
                }, null, mUpgradeData.StartTime + mUpgradeData.NeedTime);
        }
        else
        {
            // Free path: sets NeedTime to zero on the cached queue entry and makes no manager call
            // here.
            mUpgradeData.NeedTime = 0;
        }
    }

    //已解决，接入完成
    private void OnSociatyHelpOrItemSpeedBtn()
    {
        // Mirrors the condition RefreshButtonS uses to label this button as a guild help request,
        // and also requires cached upgrade data. In every other case the same button opens item
        // speed-ups.
        if (SociatySystemModel.Inst.HasSociaty()
            && mUpgradeData != null
			&& !SociatySupportModel.Inst.MySelfHasAskedSupport(1, (int)mBuildingItemAreaData.BuildingItemData.SID))
        {
            //请求帮派帮助
            GameNetBase.getNet<SociatySystemNet>().AskSociatyHelp((int)mBuildingItemAreaData.BuildingItemData.SID, () =>
            {
                // Runs once the help request completes. It records the request locally, so
                // MySelfHasAskedSupport becomes true and the next RefreshView stops offering guild
                // help for this building.
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip1"), 0.5f, 0, false);

                if (mUpgradeData != null)
                {
                    SociatySupportModel.Inst.AddMySelfHasAskedSupportData(1, 1, (int)mBuildingItemAreaData.BuildingItemData.SID);
                }

                RefreshView();
            });

        }
		else
        {
			// The building SID is cast through int into the BuildingSID enum before it goes to the
			// guide.
			FunctionGuide.Instance.GuideBuildingQueueSpeed((BuildingSID)(int)mBuildingItemAreaData.BuildingItemData.SID, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingUpgrade);
		}
    }

    // 关闭
    private void OnCloseBtn()
    {
        // Asks the window manager to close this window by its type instead of destroying it
        // directly.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CityQuickQueue, null);
    }

    //关闭Tip界面
    private void OnTipsCloseBtn()
    {
        // The tips root is itself the close button, so hiding its GameObject hides the whole tip
        // panel.
        this.mQueueTipCloseBtn.gameObject.SetActive(false);
    }

    //已解决，接入完成
    private void OnUIAnimatorFinish(params object[] _Args)
    {
        // Ignores calls with no arguments. The first argument is compared as text with this
        // GameObject's name, so only that window's animation restores elastic scrolling.
        if (_Args.Length < 1)
            return;

        string name = _Args[0].ToString();
        if (name == gameObject.name)
        {
            // 恢复ScollRect
            mAllBuildingsScorllRect.movementType = ScrollRect.MovementType.Elastic;
        }
    }

    //已解决，接入完成
    private void InitData()
    {
        //刷新左上角的队列
        RefreshQueueContent();

        //根据型号区分，获得所有可升级建筑
        mCanUpgradeBuildings = BuildingManager.Inst.GetAllQuickQueueShowBuildings();
        // Sorted before the default selection is made, so ResetSelectedBuildingData picks the
        // entry with the highest priority.
        mCanUpgradeBuildings.Sort(QuickQueueBuildingComparer);

        //获得选中的升级建筑
        ResetSelectedBuildingData();

        //根据获得的升级建筑刷新左边的显示内容（建筑升级牌）
        RefreshBuldingsContent();
    }

    //已解决，接入完成
    private void RefreshQueueContent()
    {
        // Rebuilds the slot row from scratch: first one item per running upgrade, then idle slots
        // up to the current VIP queue size, then one locked slot if a later VIP level adds more.
        GameUtils.ClearChildren(this.mQueueContent);
        VipConfig nextVipConfig = VIPModel.Inst.GetCurrentBaseConfig();

        //获得建筑升级队列
        List<MSGQueueItemData> msgQueueList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.BuildingUpgrade);
        // Orders running upgrades by time left, soonest first, through a subtraction comparison.
        msgQueueList.Sort((MSGQueueItemData a, MSGQueueItemData b) =>
        {
            return a.LeftTime - b.LeftTime;
        });

        //设置当前队列用来的位置
        for (int j = 0; j < msgQueueList.Count; j++)
        {           
            //判断升级队列中位置的正在升级状态
            CityQueueQueueItem templeTweenItem = GameUtils.addChild(this.mQueueItemmPref, this.mQueueContent, true).GetComponent<CityQueueQueueItem>();
            // Each running upgrade gets a slot filled with its queue entry and the ShowTips
            // callback.
            templeTweenItem.InitData(0, msgQueueList[j], ShowTips, null);
        }

        //判断升级队列中位置的解锁状态
        int temp = nextVipConfig.BuildingQueue - msgQueueList.Count;
        // Idle slots equal queue size minus running count. Size 3 with 1 running gives 2 idle
        // slots. If the running count is already at or above the size, the difference is zero or
        // negative and no idle slot is added.
        for (int j = 0; j < temp; j++)
        {
            CityQueueQueueItem templeTweenItem = GameUtils.addChild(this.mQueueItemmPref, this.mQueueContent, true).GetComponent<CityQueueQueueItem>();
            templeTweenItem.InitData(0, null, ShowTips, null);
        }

        //判断VIP特权是否还有下一阶，判断升级队列中位置还无法解锁状态
        VipConfig nextVip = VIPModel.Inst.GetNextCanAddBuildingVipConfig();
        // With no VIP level left that adds a slot, the row ends without a locked item.
        if (nextVip == null) {
            return;
        }

        CityQueueQueueItem lockItem = GameUtils.addChild(this.mQueueItemmPref, this.mQueueContent, true).GetComponent<CityQueueQueueItem>();
        lockItem.InitData(2, null, ShowTips, null);
    }

    /// <summary>
    /// Given to every queue slot as its tip callback; the body is empty, so a slot's tip request
    /// does nothing in this class.
    /// </summary>
    private void ShowTips(bool _IsPermanent, Vector3 _Pos)
    {
    }

    //已解决，接入完成
    private MSGQueueItemData FilterQueueItemDataByPosIndex(int _ReferPosIndex, List<MSGQueueItemData> _AllItemDatas)
    {
        // Linear search; returns the first entry whose queue position equals the given index, or
        // null when none does.
        for (int i = 0; i < _AllItemDatas.Count; i++)
        {
            if (_AllItemDatas[i].BuildingQueuePosIndex == _ReferPosIndex)
                return _AllItemDatas[i];
        }

        return null;
    }

    /**
	* 函数：刷新数据
	* 用途：供外界调用刷新数据
	*/
    //已解决，接入完成
    private void RefreshData()
    {
        //刷新左上角的升级队列
        RefreshQueueContent();

        //根据型号区分，获得所有可升级建筑
        List<BuildingAreaItemData> newBaVec = BuildingManager.Inst.GetAllQuickQueueShowBuildings();

        //去掉已被移除的
        for (int i = mCanUpgradeBuildings.Count - 1; i >= 0; i--)
        {
            // Merges by BuildingAreaSID. It walks backwards so RemoveAt does not shift entries
            // still to be checked. Surviving entries keep their old object references instead of
            // being replaced by the freshly fetched ones.
            if (!IsInBuildings(mCanUpgradeBuildings[i].BuildingAreaSID, newBaVec))
            {
                mCanUpgradeBuildings.RemoveAt(i);
            }
        }

        //添加新的
        for (int i = 0; i < newBaVec.Count; i++)
        {
            // Entries new to the manager are appended at the end; the sort after this loop moves
            // them into place.
            if (!IsInBuildings(newBaVec[i].BuildingAreaSID, mCanUpgradeBuildings))
                mCanUpgradeBuildings.Add(newBaVec[i]);
        }

        // Sorting again is needed because states such as can-upgrade or in-upgrade may have
        // changed since the last sort, even for entries that stayed.
        mCanUpgradeBuildings.Sort(QuickQueueBuildingComparer); //排序

        ResetSelectedBuildingData(); //设置默认选中的建筑

        RefreshBuldingsContent(); //刷新建筑列表
    }

    //已解决，接入完成
    private void RefreshDataEvent(params object[] _Args)
    {
		//刷新左边显示内容
        RefreshQueueContent();
		
        //根据型号区分，获得所有可升级建筑
        List<BuildingAreaItemData> newBaVec = BuildingManager.Inst.GetAllQuickQueueShowBuildings();

        //去掉已被移除的
        for (int i = mCanUpgradeBuildings.Count - 1; i >= 0; i--) {
            // Handler for the queue-change, upgrade-timer-over, VIP-free-time and resource-update
            // events; its arguments are not read. The merge matches RefreshData, but the end
            // differs: existing list items are rebound instead of rebuilt.
            if (!IsInBuildings(mCanUpgradeBuildings[i].BuildingAreaSID, newBaVec)) {
                //将该建筑对象从队列中移除
                mCanUpgradeBuildings.RemoveAt(i);
            }
        }

        //添加新的
        for (int i = 0; i < newBaVec.Count; i++) {
            if (!IsInBuildings(newBaVec[i].BuildingAreaSID, mCanUpgradeBuildings)) {
                //将新获取的建筑对象加入队列中
                mCanUpgradeBuildings.Add(newBaVec[i]);
            }
        }

        //防止出现玩家升级新建筑，但是右侧界面内容不刷新的BUG。队列重新恢复排序
        mCanUpgradeBuildings.Sort(QuickQueueBuildingComparer);

        ResetSelectedBuildingData();
        // Rebinds the visible items to the new count without calling StartUpdataDragInfo again.
        // RefreshView then redraws the right side and the buttons.
        mAllBuildingMyScrollList.RefreshAllShowItem(mCanUpgradeBuildings.Count); ;

        //最后刷新界面
        RefreshView();
    }

    //已解决，接入完成
    private bool IsInBuildings(long _BuildingAreaSID, List<BuildingAreaItemData> _BuildingAreaList)
    {
        // Linear membership test by BuildingAreaSID. Used from both directions in the merges, so a
        // merge costs old count times new count comparisons.
        for (int i = 0; i < _BuildingAreaList.Count; i++)
        {
            if (_BuildingAreaList[i].BuildingAreaSID == _BuildingAreaSID)
                return true;
        }

        return false;
    }

    //已解决，接入完成
    //获得选中的升级建筑
    private void ResetSelectedBuildingData()
    {
        // Only fills an empty selection with the first sorted entry. A building that is already
        // selected stays selected, and an empty list leaves it null.
        if (mBuildingItemAreaData == null && mCanUpgradeBuildings.Count > 0)
        {
            mBuildingItemAreaData = mCanUpgradeBuildings[0];
        }
    }

    //已解决，接入完成
    /** <summary>
	* 函数：order的规则
	* 用途：用来排序
	* Order by: CanUpgrade > InUpgrade > LV > BuildingSID
	*/ 
    private int QuickQueueBuildingComparer(BuildingAreaItemData a, BuildingAreaItemData b)
    {
        // Returns a negative value to put a first. Order: can upgrade, then in upgrade, then lower
        // level, then lower SID. Two entries equal on all four keys compare as 0.
        int retValue = 0; //返回是建筑SID是否相同

        //设置order的规则，满足可升级
        if (a.IsCanUpgrade() && !b.IsCanUpgrade())
        {
            retValue = -1;
        }
        else if (!a.IsCanUpgrade() && b.IsCanUpgrade())
        {
            retValue = 1;
        }
        else if (a.BuildingItemData.IsInUpgrade() && !b.BuildingItemData.IsInUpgrade())
        {
            retValue = -1;
        }
        else if (!a.BuildingItemData.IsInUpgrade() && b.BuildingItemData.IsInUpgrade())
        {
            retValue = 1;
        }
        else if (a.BuildingItemData.LV > b.BuildingItemData.LV)
        {
            // Level and SID sort ascending. LV 3 against LV 5 gives -1, so the LV 3 building comes
            // first when both share the same upgrade states.
            retValue = 1;
        }
        else if (a.BuildingItemData.LV < b.BuildingItemData.LV)
        {
            retValue = -1;
        }
        else if (a.BuildingItemData.SID > b.BuildingItemData.SID)
        {
            retValue = 1;
        }
        else if (a.BuildingItemData.SID < b.BuildingItemData.SID)
        {
            retValue = -1;
        }

        // Example: if only b can upgrade, the second branch returns 1 and b is sorted first,
        // whatever the levels are.
        return retValue;
    }

    //已解决，接入完成
    /**
    * 函数：刷新左侧建筑按钮集面板内容
    * 用途：根据获取到的建筑数据进行刷新显示
    */
    private void RefreshBuldingsContent()
    {
        //加入可以拆分的滚动条
        mAllBuildingMyScrollList.StartUpdataDragInfo(mCanUpgradeBuildings.Count, (Transform _transform, int _Index) =>
		{
            //获得左侧每一个建筑面板的Transform以及Component
            BuildingAreaItemData itemData = mCanUpgradeBuildings[_Index];
            // The scroll list calls this binder with a reused item transform and a list index. The
            // index reads mCanUpgradeBuildings directly, so the count passed above must match the
            // list.
            CityQuickQueueBuildingItem itemScript = _transform.GetComponent<CityQuickQueueBuildingItem>();

            //将控制数据向每一个建筑面板初始化放入
            itemScript.InitData(itemData);

            GameObject checkObj = _transform.Find("Check").gameObject;

            // Listeners are cleared before adding, so an item transform bound again to another
            // index runs only the latest click handler.
            AorButton ab = itemScript.GetComponent<AorButton>();
            //添加点击按钮事件
            ab.onClick.RemoveAllListeners();
            // A click selects the data the item was bound with. It lights the Check child only on
            // the clicked transform, skipping null slots in Items, and then refreshes the right
            // side.
            ab.onClick.AddListener(() =>
            {
                //获得所点击左侧面板读取的建筑信息
                mBuildingItemAreaData = itemScript.ThisBuildingAreaItemdata;

                //设置满足要去的建筑常亮白框
                for (int i = 0; i < mAllBuildingMyScrollList.Items.Count; i++)
                {

                    //为null则跳过
                    if (mAllBuildingMyScrollList.Items[i] == null)
                    {
                        continue;
                    }

                    //如果当前页面的Transform就是所获得载入信息的Transform则显示白框
                    mAllBuildingMyScrollList.Items[i].transform.Find("Check").gameObject.SetActive(_transform == mAllBuildingMyScrollList.Items[i].transform);
                }

                //刷新右侧面板显示
                RefreshView();
            });

            //如果选中则，设置显示框
            if (mBuildingItemAreaData != null)
            {
                // Items are matched to the selection by building SID, not by area. While nothing
                // is selected, each Check keeps whatever state it already had.
                if (itemData.BuildingItemData.SID == mBuildingItemAreaData.BuildingItemData.SID)
                {
                    checkObj.SetActive(true);
                }
                else
                {
                    checkObj.SetActive(false);
                }
            }
        }, "TSUprefabs/QuickQueue/CityQuickQueueBuildingItemPref");

        // With an empty list both the right panel and the button row are hidden. RefreshView below
        // then returns at once if the selection is null.
        mRightPanelNode.SetActive(mCanUpgradeBuildings.Count != 0);
        mBtnS.SetActive(mCanUpgradeBuildings.Count != 0);

        lastCount = mCanUpgradeBuildings.Count;

        //初始化右侧数据
        RefreshView();
    }

    //已解决，接入完成
    //刷新普通升级显示
    private void RefreshViewEvent(params object[] Args)
    {
        MSGQueueType type = (MSGQueueType)Args[0];
        //建筑升级和开采队列
        if (type == MSGQueueType.BuildingUpgrade || type == MSGQueueType.BuildingTempQueue)
        {
            RefreshData();
        }
    }

    //已解决，接入完成
    private void RefreshResEvent(params object[] _Args)
    {
        RefreshData();
    }

    /**
	* 函数：刷新界面
	* 用途：
    * (1)防止在最高等级，点开建筑界面，在不关闭窗口的情况下，进行再次升级之后，
    *    界面只会刷新右侧部分，但是不会对最高级界面刷新的BUG
	* (2)将白框框至未满档时建筑头顶
	* (3)对控制右侧属性面板进行刷新
	*/
    //已解决，接入完成
    private void RefreshView()
    {
        // Guard for an empty selection. Every branch below reads mBuildingItemAreaData without
        // checking it again.
        if (mBuildingItemAreaData == null)
        {
            return;
        }

        //判断当前建筑是否已满级
        if (mBuildingItemAreaData.BuildingItemData.IsInMaxLV())
        {
            //防止在最高等级，点开建筑界面，在不关闭窗口的情况下，进行再次升级之后，界面只会刷新右侧部分，但是不会对最高级界面刷新的BUG

            //获得所有可升级建筑
            List<BuildingAreaItemData> newBaVec = BuildingManager.Inst.GetAllQuickQueueShowBuildings();

            //去掉已被移除的
            for (int i = mCanUpgradeBuildings.Count - 1; i >= 0; i--)
            {
                // Same merge as RefreshData, but no sort follows, so new entries stay at the end
                // when the first entry is reselected below.
                if (!IsInBuildings(mCanUpgradeBuildings[i].BuildingAreaSID, newBaVec))
                {
                    mCanUpgradeBuildings.RemoveAt(i);
                }
            }

            //添加新的
            for (int i = 0; i < newBaVec.Count; i++)
            {
                if (!IsInBuildings(newBaVec[i].BuildingAreaSID, mCanUpgradeBuildings))
                    mCanUpgradeBuildings.Add(newBaVec[i]);
            }

            //设置当前选中的升级建筑
            if (mCanUpgradeBuildings.Count > 0)
            {
                // A max-level selection is swapped for the first list entry.
                // RefreshBuldingsContent then ends by calling RefreshView again with that new
                // selection.
                mBuildingItemAreaData = mCanUpgradeBuildings[0];
            }
            else
            {
                mBuildingItemAreaData = null;
            }

            //根据获得的升级建筑刷新左边的显示内容（建筑升级牌）
            RefreshBuldingsContent();

            // When the rebuilt list is empty the selection is null and the right panel is left as
            // it is.
            if (mBuildingItemAreaData == null)
            {
                return;
            }
        }

        //刷新右边面板显示
        RefreshRightPanel();

        //刷新右下角红色按钮的显示
        RefreshButtonS();
    }

    //已解决，接入完成
    private void RefreshButtonS()
    {
        //正在升级需要的时间，覆盖获取创建队列时的数据
        if (mBuildingItemAreaData.BuildingItemData.IsInUpgrade())
        {
            //判断是否正在升级
            mImmediatelyBtn.gameObject.SetActive(false);
            // While upgrading, the immediate and upgrade buttons are hidden and cancel and
            // accelerate are shown. A third button appears for guild help or item speed-up.
            mUpgradeBtn.gameObject.SetActive(false);
            mCancleBtn.gameObject.SetActive(true);
            mAccelerateBtn.gameObject.SetActive(true);

            //判断请求加速按钮的分配状态
            if (SociatySystemModel.Inst.HasSociaty() &&
				!SociatySupportModel.Inst.MySelfHasAskedSupport(1, (int)mBuildingItemAreaData.BuildingItemData.SID))
            {
                // Guild help comes before item speed-ups. When a request is still possible, the
                // third button asks for help and the three-button layout is used.
                mSociatyHelpOrItemSpeed.gameObject.SetActive(true);
                mSociatyHelpOrItemSpeedWriting.text = Lang.get("AskSociatyHelp");

                //重设取消Btn位置
                RectTransform cancelRect = mCancleBtn.GetComponent<RectTransform>();
                cancelRect.anchoredPosition = new Vector2(mHasItemCanclePos, cancelRect.anchoredPosition.y);
                RectTransform accelerateRect = mAccelerateBtn.GetComponent<RectTransform>();
                accelerateRect.anchoredPosition = new Vector2(mHasItemRmbSpeedPos, accelerateRect.anchoredPosition.y);
                RectTransform itemSpeedRect = mSociatyHelpOrItemSpeed.GetComponent<RectTransform>();
                itemSpeedRect.anchoredPosition = new Vector2(mHasItemItemSpeedPos, itemSpeedRect.anchoredPosition.y);
            }
			else if (BagManager.Inst.HasRelativeSpeedItem(BuildingSpeedOnType.BuildingUpgrade, (BuildingSID)(int)mBuildingItemAreaData.BuildingItemData.SID))
            {
                // Without a guild request to make, the third button offers speed-up items, but
                // only if the bag holds one that applies to this building.
                mSociatyHelpOrItemSpeed.gameObject.SetActive(true);
                mSociatyHelpOrItemSpeedWriting.text = Lang.get("BuildingUpgradeBar_ItemSpeed");

                //重设取消Btn位置
                RectTransform cancelRect = mCancleBtn.GetComponent<RectTransform>();
                cancelRect.anchoredPosition = new Vector2(mHasItemCanclePos, cancelRect.anchoredPosition.y);
                RectTransform accelerateRect = mAccelerateBtn.GetComponent<RectTransform>();
                accelerateRect.anchoredPosition = new Vector2(mHasItemRmbSpeedPos, accelerateRect.anchoredPosition.y);
                RectTransform itemSpeedRect = mSociatyHelpOrItemSpeed.GetComponent<RectTransform>();
                itemSpeedRect.anchoredPosition = new Vector2(mHasItemItemSpeedPos, itemSpeedRect.anchoredPosition.y);
            }
            else
            {
                // With neither option, the third button is hidden and the remaining two move to
                // the two-button positions.
                mSociatyHelpOrItemSpeed.gameObject.SetActive(false);

                //重设取消Btn位置
                RectTransform cancelRect = mCancleBtn.GetComponent<RectTransform>();
                cancelRect.anchoredPosition = new Vector2(mNoItemCanclePos, cancelRect.anchoredPosition.y);
                RectTransform accelerateRect = mAccelerateBtn.GetComponent<RectTransform>();
                accelerateRect.anchoredPosition = new Vector2(mNoItemRmbSpeedPos, accelerateRect.anchoredPosition.y);
            }

            //升级中显示可受VIP免费加速免费的部分
            int leftTime = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemAreaData.BuildingItemData.SID, MSGQueueType.BuildingUpgrade).LeftTime;
            // Example: 900 seconds left with 300 free means the price is for 600 seconds. At 300
            // or fewer seconds left the cost badge is hidden and the button says free.
            if (leftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                mAccelerateBtnDesc.transform.parent.gameObject.SetActive(false);
                mAccelerateBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("Common_Free");
            }
			else
			{
                leftTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
				int needGoldIngot = GameUtils.GetTimeAndResChangeRmb((long)leftTime, (List<ItemData>)null);
				mAccelerateBtnDesc.transform.parent.gameObject.SetActive(true);
				mAccelerateBtnDesc.GetComponent<Text>().text = needGoldIngot.ToString();
                mAccelerateBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("Common_RMBSpeed");
			}
			return;
        }

		//设置帮派求助读条
		mSociatyHelpOrItemSpeed.gameObject.SetActive(false);

        //按钮状态
        mImmediatelyBtn.gameObject.SetActive(true);

        //原开发时间
        int originUpgradeTime = mBuildingItemAreaData.BuildingItemData.GetUpgradeTimeAfterBuff();

        // The immediate price covers the buffed upgrade time minus the free time, plus the
        // resource costs. For example, 3600 seconds with 300 free prices 3300 seconds together
        // with the costs array.
        originUpgradeTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime; //预计显示的时间需要减去免费加速时间

        //取得升级资源
        long[][] costs = mBuildingItemAreaData.BuildingItemData.GetUpgradeResourceCost();

        //补丁：可能在弹窗中，则确认时，如果存在购买方式则需要走购买方法
        m_writing = mImmediatelyBtn.transform.Find("UpDescription/Writing").GetComponent<Text>();
        // The second Find reaches the same label that m_writing now holds, so OnImmediatelyBtn
        // later shows exactly this price.
        mImmediatelyBtn.transform.Find("UpDescription/Writing").GetComponent<Text>().text = GameUtils.GetTimeAndResChangeRmb((long)originUpgradeTime, costs).ToString();
        mUpgradeBtn.gameObject.SetActive(true);
        // The upgrade button shows the full buffed time, without taking off the free time.
        mUpgradeBtn.transform.Find("UpDescription").GetComponent<Text>().text = GameUtils.GetTimeFormatExtra(mBuildingItemAreaData.BuildingItemData.GetUpgradeTimeAfterBuff());

        //取消，加速按钮都没显示
        mCancleBtn.gameObject.SetActive(false);
        mAccelerateBtn.gameObject.SetActive(false);

        //判断解锁/升级状态，解锁
        if (mBuildingItemAreaData.BuildingItemData.LV == 0)
        {
            // Level 0 means the building is still locked, so both buttons get the unlock texts
            // instead of the upgrade texts.
            mImmediatelyBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("BuildingUpgrade_ImmediatelyUnlock");
            mUpgradeBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("BuildingUpgrade_Unlock");
        }
		else//升级
		{
            mImmediatelyBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("BuildingUpgrade_ImmediatelyUpgrade");
            mUpgradeBtn.transform.Find("Writing").GetComponent<Text>().text = Lang.get("BuildingUpgrade_Upgrade");
		}
    }

    //已解决，接入完成
    private void RefreshRightPanel()
    {
        //获得建筑图片
        mBuildingIcon.LoadImage(mBuildingItemAreaData.BuildingItemData.GetIcon());

        //获得需要的条件
        DisplayNeedConditionS();

        //显示进度条
        ShowUpgradeBar();

        //显示下一等级信息
        ShowSelectedBuildingNextLVInfo();
    }

    /** <summary>
    * 函数：展示下一级描述
    * 用途：
    * (1)获得预置，将预制内容加载
    * (2)展示将要升级的建筑名称，以及显示其将要升级的等级
    * (3)根据SID对建筑进行分类，控制将要升级后获得的加成
    */
    private void ShowSelectedBuildingNextLVInfo()
    {
        // Old rows are destroyed before new ones are added, so the panel holds a single set of
        // rows for the current selection.
        ClearChildren(mSelectedBuildingDescrContent);

        //加载右侧Transform显示建筑升级需要达到条件
        GameObject upgradeInfoItem = GameUtils.addChild(mSelectedBuildingDescrItemPref, mSelectedBuildingDescrContent, true);
        upgradeInfoItem.transform.Find("RightWriting").GetComponent<Text>().text = "";
        // The header row shows the name and the next level in green; a building at LV 4 shows LV
        // 5.
        upgradeInfoItem.transform.Find("LeftWriting").GetComponent<Text>().text =
			mBuildingItemAreaData.BuildingItemData.GetName() + " " + ColorTools.HandlerTextAddColor(Def.GreenColor2, Lang.get("BuildingUpgrade_LV1") + (mBuildingItemAreaData.BuildingItemData.LV + 1));

        //控制将要升级后获得加成信息
        switch ((BuildingSID)(int)mBuildingItemAreaData.BuildingItemData.SID)
        {
            // Each of these building types gets its bonus rows from its own model method.
            case BuildingSID.LordMansion://内政官邸
                RefreshInternalAffairs();
                break;
            case BuildingSID.Barrack://兵营
                RefreshBarrack();
                break;
            case BuildingSID.Invalides://伤兵营
                RefreshInvalides();
                break;
            case BuildingSID.WareHouse://仓库
                RefreshWarehouse();
                break;
            case BuildingSID.DefensiveWall://城墙
                RefreshDefensiveWall();
                break;
            case BuildingSID.Armoury://守卫军军械库
                RefreshArmoury();
                break;
            case BuildingSID.StrategyAcademy://策略学院
                RefreshStrategy();
                break;
            case BuildingSID.TechnologyAcademy://科学院
                RefreshTechnology();
                break;
            case BuildingSID.Mintage://铸币厂
                RefreshMintage();
                break;
            case BuildingSID.WeaponFactory://兵工厂
                RefreshWeaponFactory();
                break;
            // Tavern, temple, market, black market and treasury add no bonus rows. Only the
            // header, lord experience and prosperity rows appear for them.
            case BuildingSID.WineShop://酒馆
                break;
            case BuildingSID.Altar://神殿
                break;
            case BuildingSID.MarketPlace://集市
                break;
            case BuildingSID.BlackMarket://黑市
                break;
            case BuildingSID.Treasury://金库
                break;
            default://资源卡片
                // Any SID not listed falls through to the resource-building rows for storage and
                // output rate.
                RefreshResourceBuildingS();
                break;
        }

        //获得将要升级后加的（城池君主经历）
        GameObject lordInfoAddItem = GameUtils.addChild(mSelectedBuildingDescrItemPref, mSelectedBuildingDescrContent, true);
        // Two rows are added after the type-specific bonuses: lord experience gained and
        // prosperity gained by the upgrade.
        lordInfoAddItem.transform.Find("RightWriting").GetComponent<Text>().text = "";
        lordInfoAddItem.transform.Find("LeftWriting").GetComponent<Text>().text = Lang.get("BuildingUpgrade_LordEXPAdd") + " " + ColorTools.HandlerTextAddColor(Def.GreenColor2,mBuildingItemAreaData.BuildingItemData.GetNextLordAddEXP().ToString());

        //获得将要升级后加的（城池繁荣值）
        GameObject flourishItem = GameUtils.addChild(mSelectedBuildingDescrItemPref, mSelectedBuildingDescrContent, true);
        flourishItem.transform.Find("RightWriting").GetComponent<Text>().text = "";
        flourishItem.transform.Find("LeftWriting").GetComponent<Text>().text = Lang.get("BuildingUpgrade_FlourishAdd") + " " + ColorTools.HandlerTextAddColor(Def.GreenColor2, mBuildingItemAreaData.BuildingItemData.GetNextLVAwardcasfactor().ToString());
    }

    //已解决，接入完成
    private void ShowUpgradeBar()
    {
        //判断升级是否完成，更改UI显示
        if (mBuildingItemAreaData.BuildingItemData.IsInUpgrade())
        {
            //获得升级队列里面对应建筑的信息
            mUpgradeData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemAreaData.BuildingItemData.SID, MSGQueueType.BuildingUpgrade);

            // Fraction done equals one minus left over original time. With 300 seconds left of
            // 1200 the slider shows 0.75.
            mUpgradeProgress.gameObject.SetActive(true);
            mUpgradeProgress.value = 1 - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime;
            mUpgradeProgressLabel.text = GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);

            //添加计时器
            TimerManager.RemoveTimer(OnTimer);
            // The timer is removed before it is added, so repeated refreshes never register
            // OnTimer twice.
            TimerManager.AddTimer(1, OnTimer);
        }
        else
        {
            // When the building is not upgrading, the bar is hidden and the timer removed, so
            // OnTimer stops reading mUpgradeData for it.
            mUpgradeProgress.gameObject.SetActive(false);

            //停止当前进度条的计时器
            TimerManager.RemoveTimer(OnTimer);
        }
    }

    //已解决，接入完成
    private void OnTimer()
    {
        // Reads the cached queue entry on every tick, using the same formula as ShowUpgradeBar, so
        // the bar and the label follow its LeftTime.
        mUpgradeProgress.value = 1 - (float)mUpgradeData.LeftTime / (float)mUpgradeData.OriginNeedTime;
        mUpgradeProgressLabel.text = GameUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);

        //是否满足VIP免费加速时间
        if (mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            mAccelerateBtnDesc.text = Lang.get("Common_Free");
        }
		else
		{
            // Charged time is time left minus free time, matching RefreshButtonS. 700 left with
            // 300 free prices 400 seconds.
            int leftTime = mUpgradeData.LeftTime;
            leftTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
			int needGoldIngot = GameUtils.GetTimeAndResChangeRmb((long)leftTime, (List<ItemData>)null);
			mAccelerateBtnDesc.text = needGoldIngot.ToString();
		}

		//进度时间到了则做相应处理
        if (mUpgradeData.LeftTime <= 0)
        {
            // When time runs out the bar hides and the timer removes itself. Redrawing the buttons
            // is left to the refresh events.
            mUpgradeProgress.gameObject.SetActive(false);
            TimerManager.RemoveTimer(OnTimer);
        }
    }

    //已解决，接入完成
    private void DisplayNeedConditionSEvent(params object[] Args)
    {
		// The first argument must be an MSGQueueType; the conditions are redrawn only for building
		// upgrade queues.
		MSGQueueType type = (MSGQueueType)Args[0];
        if (type == MSGQueueType.BuildingUpgrade)
        {
            DisplayNeedConditionS();
        }
    }

    //已解决，接入完成
    /** <summary>
    * 函数：刷新升级条件
    * 用途：获得将要升级的建筑需要的条件以及互助，并将预制置入转换关联的panel
    */
    private void DisplayNeedConditionS()
    {
        // Empties the lower-right content before choosing between the in-upgrade message and the
        // rows for the idle queue, prerequisites and costs.
        ClearChildren(mBuildingUpgradeContent);

        //判断建筑是否正在升级，调整scrollRect的状态
        if (mBuildingItemAreaData.BuildingItemData.IsInUpgrade())
        {
            // While upgrading, only this line is shown, for example name(4→5) followed by the
            // in-upgrade text.
            mBuildingIsInUpgradeDescr.gameObject.SetActive(true);

            //预制显示内容的大小
            mBuildingIsInUpgradeDescr.text = mBuildingItemAreaData.BuildingItemData.GetName() +
				ColorTools.HandlerTextAddColor(Def.GreenColor2, "(" + mBuildingItemAreaData.BuildingItemData.LV + "→" + (mBuildingItemAreaData.BuildingItemData.LV + 1) + ")") +
				Lang.get("BuildingUpgrade_InUpgrade");
        }
		else
		{
            // Rows are added in the order idle queue, prerequisite, costs. Setting
            // verticalNormalizedPosition to 1 scrolls the list back to its top.
            mBuildingIsInUpgradeDescr.gameObject.SetActive(false);

            //是否需要显示建筑升级中的状态
            DisplayUpgradingBuildingS();

            //显示建筑升级前置条件
            DisPlayUpgradePreconditon();

            //显示升级需要的资源
            DisPlayUpgradeCostResourceS();

			//设置滚动条位置为：1
            mUpgradeScorllRect.verticalNormalizedPosition = 1;
		}
    }

    //已解决，接入完成
    private void DisplayUpgradingBuildingS()
    {
        // Adds only the idle-queue title row; that row in turn adds the soonest running upgrade
        // when no slot is idle.
        AddDisplayUpgradedingTitleItem();
    }

    //已解决，接入完成
    private void AddDisplayUpgradedingTitleItem() {
        
        //获得空闲建筑队列
        int idleQue = MSGQuequeManager.Inst.GetBuildingUpgradeIdleQueueCount();

        //解锁预制控件，并附上空闲状态到右下panel中
        GameObject emptyFirstItem = GameUtils.addChild(mBuildingUpgradeItemPref, mBuildingUpgradeContent, true);
        // SetAsFirstSibling keeps the idle-queue row above every other row in the content.
        emptyFirstItem.transform.SetAsFirstSibling();
        UpgradingItem emptyFirstUpgradingItem = emptyFirstItem.GetComponent<UpgradingItem>();

        //检测空闲队列更改文本显示
        if (idleQue >= 1)
        {
            // With 2 idle slots the row reads "… 1 / 2" in content color, with a true flag.
            emptyFirstUpgradingItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + " 1 / " + idleQue, true, contentColor);
        }
        else
        {
            // With no idle slot the row reads "… 1 / 0" in hint color, and the running upgrade
            // that will finish first is shown below it.
            emptyFirstUpgradingItem.InitWritingAndHint(Lang.get("BuildingUpgrade_IdleBuildingQueue") + " 1 / 0", false, HintColor);
            AddDisplayInUpgradeShow();
        }
    }

    //已解决，接入完成
    //重复添加右侧Panel中的预制，获得将要升级建筑需要的条件以及互助，并将预制置入
    private void AddDisplayInUpgradeShow()
    {
        //获得升级队列里的建筑，重复添加右侧Panel中的预制，获得将要升级建筑需要的条件以及互助，并将预制置入
        List<MSGQueueItemData> upgradeList = MSGQuequeManager.Inst.GetUpgradeBuildingList();
        // Sorted by time left, soonest first, so index 0 is the upgrade that ends first.
        upgradeList = upgradeList.OrderBy(v => (v.LeftTime)).ToList();

        // The break means at most one running upgrade row is added, however many entries the list
        // has.
        for (int index = 0; index < upgradeList.Count; index++) {

            //解决重复添加右侧Panel中的预制
            if (index != 0) {
                //防止解决添加升级队列中Item的时候，因为取消了升级，导致出现panel中存在两个升级状态的BUG
                break;
            }

            MSGQueueItemData queueItemData = upgradeList[index];

            //生成预制，将升级中预制置入右侧Panel中
            GameObject item = GameUtils.addChild(mBuildingUpgradeItemPref, mBuildingUpgradeContent, true);

            //获得生成预制控件的组件
            UpgradingItem upgradingItem = item.GetComponent<UpgradingItem>();
            upgradingItem.InitUpgradeData(queueItemData, () =>
             {
                 //设置跳转建筑的对象
                 BuildingSID bsid = (BuildingSID)(int)queueItemData.SID;
                 
                 //获取即将跳转建筑对象的数据对象
                 BuildingAreaItemData buildingData = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(bsid);

                 //初始化该建筑对于队列中的位置
                 int targetIndex = -1;

                 //循环该建筑对于队列中的位置
                 for (int i = 0; i < mCanUpgradeBuildings.Count; i++)
                 {
                     // The list is searched by building SID, because the queue entry carries the
                     // building SID and not the area.
                     if (mCanUpgradeBuildings[i].BuildingItemData.SID == (int)bsid)
                     {
                         targetIndex = i;
                         break;
                     }
                 }

                 // If the building is not in the list, a build check is dispatched and the guide
                 // is opened for that SID instead of changing the selection.
                 if (targetIndex == -1)//该建筑暂时未解锁或达到最高级
                 {
                     ///强制客户端去找一遍新建筑开启
                     YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CheckBuildingBuild);
                   
                     FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction(bsid);
                 }
                 else
                 {
                     // Selects the found entry, scrolls the list to its index, then redraws. The
                     // index is only valid while the list keeps its current order.
                     mBuildingItemAreaData = mCanUpgradeBuildings[targetIndex];
                     mAllBuildingMyScrollList.ResetItemListShow(targetIndex, 0, 0);

                     //刷新右侧面板的数据
                     RefreshView();
                 }
             });
        }
      
    }

    //已解决，接入完成
    private void DisPlayUpgradeCostResourceS()
    {
        // The cost config is turned into item entries, one row per item.
        long[][] costs = mBuildingItemAreaData.BuildingItemData.GetUpgradeResourceCost();
        List<ItemData> costList = BagManager.Inst.GetItemListForConfig(costs);

        //为下次解锁/升级需要的资源新增预制
        foreach (ItemData item in costList)
        {
            GameObject costItem = GameUtils.addChild(mBuildingUpgradeItemPref, mBuildingUpgradeContent, true);
            UpgradingItem uitem = costItem.GetComponent<UpgradingItem>();
            uitem.InitCostData(item);
        }
    }

    //已解决，接入完成
    private void DisPlayUpgradePreconditon()
    {
        //判断将要升级的建筑是否不满足条件
        string ifCanTMaxLVBuildingName;
        // This overload also returns the SID of the building that blocks the upgrade; the click
        // handler below uses it.
        int ifCanTMaxLVBuildingLocalLV;
        long ifCanTMaxLVBuildingSID;

        //是否存在前置的建筑条件
        if (mBuildingItemAreaData.BuildingItemData.
			IsCanPromoteLV(out ifCanTMaxLVBuildingName, out ifCanTMaxLVBuildingLocalLV, out ifCanTMaxLVBuildingSID))
        {
            // When every prerequisite is met, no prerequisite row is added.
            return;
        }

        //否则就去处理新获得的升级条件
        GameObject item = GameUtils.addChild(mBuildingUpgradeItemPref, mBuildingUpgradeContent, true);
        UpgradingItem uitem = item.GetComponent<UpgradingItem>();
        // The row shows the building and level that are required; clicking it jumps to that
        // building in the list.
        uitem.InitPrecondition(ifCanTMaxLVBuildingName, ifCanTMaxLVBuildingLocalLV, () =>
         {
             //跳转至前置建筑，未进行升级
             int index = -1;
             for (int i = 0; i < mCanUpgradeBuildings.Count; i++)
             {
                 // Searches the list by the blocking building's SID; the first match wins.
                 if (mCanUpgradeBuildings[i].BuildingItemData.SID == ifCanTMaxLVBuildingSID)
                 {
                     index = i;
                     break;
                 }
             }

             //**没有，强制客户端去找一遍，新建筑的开启
             if (index == -1)
             {
                 // If the required building is not in the list, a tip is shown and the selection
                 // stays unchanged.
                 PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip14"), 0.5f, 0, false);
                 return;
             }

             mBuildingItemAreaData = mCanUpgradeBuildings[index];
             mAllBuildingMyScrollList.ResetItemListShow(index, 0, 0);

             RefreshView();
         });
    }

    private void ClearChildren(Transform _Parent)
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same while this
        // loop runs. Rows added later in the same frame are placed after the old children until
        // those are removed.
        for (int i = 0; i < _Parent.childCount; i++)
        {
            GameObject.Destroy(_Parent.GetChild(i).gameObject);
        }
    }

    //以**为模型，来源模型更改显示内容，RefreshInternalAffairs为刷新**界面
    private void RefreshInternalAffairs()
    {
        // The cast assumes the selected building's data is LordMansionItemData. Each model returns
        // key–value pairs that become one row each.
        LordMansionItemData itemData = mBuildingItemAreaData.BuildingItemData as LordMansionItemData;
        List<KeyValuePair<string, string>> list = LordMansionModel.Instance.GetPromotion(itemData.LV);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshStrategy()
    {
        List<KeyValuePair<string, string>> list = StrategyModel.Instance.GetPromotion(mBuildingItemAreaData.BuildingItemData.LV);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshTechnology()
    {
        List<KeyValuePair<string, string>> list = TechnologyModel.Instance.GetPromotion(mBuildingItemAreaData.BuildingItemData.LV);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshMintage()
    {
        // The mint's bonus rows are looked up by building SID, not by level.
        List<KeyValuePair<string, string>> list = MintageModel.Instance.GetPromotion((BuildingSID)(int)mBuildingItemAreaData.BuildingItemData.SID);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshWeaponFactory()
    {
        // The weapon factory's model call takes no level or SID.
        List<KeyValuePair<string, string>> list = WeaponModel.Inst.GetPromotion();
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshWarehouse()
    {
        WarehouseData warehouseItemData = mBuildingItemAreaData.BuildingItemData as WarehouseData;

		// The Null member is skipped. The return at the end of the body means only the first
		// non-Null WareHouseType value in enum order adds rows.
		foreach (int type in System.Enum.GetValues(typeof(WareHouseType)))
		{
			WareHouseType wType = (WareHouseType)type;
			if (type == (int)WareHouseType.Null)
			{
				continue;
			}

			ResType rType = GameUtils.TypeConvertOf(wType);
            
			long lastLv = warehouseItemData.GetStorageLimit(rType, warehouseItemData.LV);
            // The increase is next-level limit minus current limit. A limit of 10000 growing to
            // 12000 shows "10000" followed by a green "+2000".
            string storageIncrease = "+" + (warehouseItemData.GetStorageLimit(rType, warehouseItemData.LV + 1) - lastLv);
            string writing1 = Lang.get("BuildingUpgrade_WarehouseDisplay_1");
            string writing2 = lastLv + ColorTools.HandlerTextAddColor(this.promoteColor, storageIncrease);
			this.AddPromoteItem(writing1, writing2);

			long lastLvBunker = warehouseItemData.GetProtectedLimit(rType, warehouseItemData.LV);
            string protectedIncrease = "+" + (warehouseItemData.GetProtectedLimit(rType, warehouseItemData.LV + 1) - lastLvBunker);
            string writing3 = Lang.get("BuildingUpgrade_WarehouseDisplay_2");
            string writing4 = lastLvBunker + ColorTools.HandlerTextAddColor(this.promoteColor, protectedIncrease); ;
			this.AddPromoteItem(writing3, writing4);
			// Leaves after the storage and protected rows for one resource type.
			return;
		}
    }

    private void RefreshBarrack()
    {
        List<KeyValuePair<string, string>> list = BarracksModel.Inst.GetPromotion(mBuildingItemAreaData.BuildingItemData.LV);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshInvalides()
    {
        List<KeyValuePair<string, string>> list = InvalidesModel.Inst.GetPromotion(mBuildingItemAreaData.BuildingItemData.LV);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshArmoury()
    {
        List<KeyValuePair<string, string>> list = ArmamentModel.Instance.GetPromotion(mBuildingItemAreaData.BuildingItemData.LV);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshDefensiveWall()
    {
        List<KeyValuePair<string, string>> list = CityDefenceModel.Instance.GetPromotion(mBuildingItemAreaData.BuildingItemData.LV);
        for (int i = 0; i < list.Count; i++)
        {
            this.AddPromoteItem(list[i].Key, list[i].Value);
        }
    }

    private void RefreshResourceBuildingS()
    {
        // Shows current storage and output rate with the next level's gain in green, both labelled
        // with the name of the produced resource.
        int limitStorage = mBuildingItemAreaData.BuildingItemData.GetStorageLimit(false);
        string resName = Lang.get(((ResType)mBuildingItemAreaData.BuildingItemData.GetOutputType()).ToString());
        string storageIncrease = "+" + (mBuildingItemAreaData.BuildingItemData.GetNextStorageLimit(false) - limitStorage);
        string writing1 = resName + Lang.get("BuildingUpgrade_ResourceDisplay_1");
        string writing2 = limitStorage + ColorTools.HandlerTextAddColor(this.promoteColor, storageIncrease);
        this.AddPromoteItem(writing1, writing2);

        int limitRate = mBuildingItemAreaData.BuildingItemData.GetOutputRate(false);
        string rateIncrease = "+" + (mBuildingItemAreaData.BuildingItemData.GetNextOutputRate(false) - limitRate);
        string writing3 = resName + Lang.get("BuildingUpgrade_ResourceDisplay_2");
        string writing4 = limitRate + ColorTools.HandlerTextAddColor(this.promoteColor, rateIncrease);
        this.AddPromoteItem(writing3, writing4);
    }

    private void AddPromoteItem(string _LeftWriting, string _RightWriting)
    {
        GameObject item = GameUtils.addChild(mSelectedBuildingDescrItemPref, mSelectedBuildingDescrContent, true);
        // Both texts go into LeftWriting separated by a space, and RightWriting is cleared.
        item.transform.Find("LeftWriting").GetComponent<Text>().text = _LeftWriting + " " + _RightWriting;
        item.transform.Find("RightWriting").GetComponent<Text>().text = "";
    }

	protected override void OnDestroy()
	{
		// Removes the same four handlers that Initialization added, so the global events stop
		// calling into a destroyed window.
		base.OnDestroy();

        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshDataEvent);
		YKApplication.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshDataEvent);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshDataEvent);
		(Main.Inst.GlobalEvent).RemoveEvent(eName.ReachVipCanFreeSpeedTime, RefreshDataEvent);

		// Also removes OnUIAnimatorFinish from the window animation finished event.
		YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.WindowUIAnimatiorFinish, OnUIAnimatorFinish);
		
		// Removes the progress timer so OnTimer cannot write to destroyed widgets.
		TimerManager.RemoveTimer(OnTimer);
	}
}
