/*
 * Drives a weapon-making panel for the soldier types chosen by IsNeedShowType. Initialization
 * builds per-type config lists sorted by id, then builds the type tabs. A tab click or a level
 * item click sets mCurSelectType, mCurSelectLV and mCurConfig, then calls RefreshDataView.
 * RefreshDataView shows exactly one of three states: a lock hint when the weapon factory level is
 * too low, the in-queue panel with a one-second timer when WeaponModel has a current queue, or the
 * make panel. In the make panel, both the slider and the count input feed mCurChooseCount through
 * SliderValueChange, and the two make buttons send that count to WeaponModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.Components.Define;
using UnityEngine.UI;
using YoukiaUnity.App;
/// <summary>
///制造界面GuiTreeController制造界面 
/// </summary>
public class MilitaryQuickQueueWeaponPanel : GuiTreeController
{
    #region 制造界面
    /// <summary>
    /// 当前的兵种类型中最大的一级
    /// </summary>
    private int mSelectedTypeMaxIndex;

    private Transform mMakeDownPanel;
    private Slider mMakeSlider;
    private AorInputField mChooseCount;
    private AorButton mMakeLeftBtn;
    private Text mMakeLeftBtnCost;
    private AorButton mMakeRightBtn;
    private Text mMakeRightBtnCost;
    private GameObject mMakeCostItemPref;
    private Transform mMakeCostContent;
    /// <summary>
    /// Number of weapons to make, written only by SliderValueChange from the slider value truncated
    /// to int; both make buttons refuse a value of 0 or less.
    /// </summary>
    private int mCurChooseCount = 0;
    #endregion

    #region 队列信息
    private Transform mInQueuePanel;
    private Text mInQueueUpDesc;
    private Slider mInQueueProgress;
    private AorButton mInQueueCancleBtn;
    private AorButton mInQueueRmbSpeedBtn;
    private Text mInQueueRmbCost;
    private AorButton mInQueueItemSpeedBtn;
    #endregion

    private Transform mUpPanel;

    #region 基础信息
    /// <summary>
    /// Shown soldier types in enum value order; a tab index from PageTagManager indexes straight
    /// into this list, because typeNames is built in parallel with it.
    /// </summary>
    private List<SoldierType> mNowSoldierTyps = new List<SoldierType>();
    #endregion

    private List<string> typeNames;
    private PageTagManager mTopPageTag;
    private MyScrollList mLVScrollList;
    /// <summary>
    /// One-based level; the matching config is mShowDatas[type][mCurSelectLV - 1], so level 1 reads
    /// list index 0.
    /// </summary>
    private int mCurSelectLV = 1;
    private SoldierType mCurSelectType;
    private WeaponConfig mCurConfig;
    /// <summary>
    /// 显示的配置的数据 key 类型 v 等级
    /// </summary>
    private Dictionary<SoldierType, List<WeaponConfig>> mShowDatas;
    private Text mLockHint;
    /// <summary>
    /// Snapshot of WeaponModel.Inst.CurQueueData taken by RefreshDataView; each RefreshInQueuePanel
    /// tick reads this snapshot, not the model.
    /// </summary>
    private MSGQueueItemData mMsgqueueItemData;

    /// <summary>
    /// Looks up every child by a fixed path, so a renamed or missing child makes Find return null
    /// and the chained GetComponent throws here; the listeners wired in Initialization depend on
    /// these fields.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        mMakeDownPanel = transform.Find("MakeDownPanel");
        mMakeSlider = mMakeDownPanel.Find("Slider").GetComponent<Slider>();
        mChooseCount = mMakeDownPanel.Find("ChooseCount").GetComponent<AorInputField>();
        mMakeLeftBtn = mMakeDownPanel.Find("LeftBtn").GetComponent<AorButton>();
        mMakeLeftBtnCost = mMakeLeftBtn.transform.Find("Cost").GetComponent<Text>();
        mMakeRightBtn = mMakeDownPanel.Find("RightBtn").GetComponent<AorButton>();
        mMakeRightBtnCost = mMakeRightBtn.transform.Find("Cost").GetComponent<Text>();
        mMakeCostItemPref = mMakeDownPanel.Find("CostItem").gameObject;
        mMakeCostContent = mMakeDownPanel.Find("CostPanel");
        mLockHint = transform.Find("LockHint").GetComponent<Text>();

        mInQueuePanel = transform.Find("InQueuePanel");
        mInQueueUpDesc = mInQueuePanel.transform.Find("UpDesc").GetComponent<Text>();
        mInQueueProgress = mInQueuePanel.transform.Find("Progress").GetComponent<Slider>();
        mInQueueCancleBtn = mInQueuePanel.transform.Find("CancleBtn").GetComponent<AorButton>();
        mInQueueRmbSpeedBtn = mInQueuePanel.transform.Find("RmbSpeedBtn").GetComponent<AorButton>();
        mInQueueRmbCost = mInQueueRmbSpeedBtn.transform.Find("Cost").GetComponent<Text>();
        mInQueueItemSpeedBtn = mInQueuePanel.transform.Find("ItemSpeedBtn").GetComponent<AorButton>();

        mUpPanel = transform.Find("UpPanel");
        mTopPageTag = mUpPanel.transform.Find("TopPageTagPref").GetComponent<PageTagManager>();
        mLVScrollList = mUpPanel.Find("LVScroll").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // The three queue buttons cancel, finish the queue with the RMB-cost option, or open the
        // item speed-up guide.
        mInQueueCancleBtn.onClick.AddListener(OnInQueueCancleBtn);
        mInQueueRmbSpeedBtn.onClick.AddListener(OnInQueueRmbSpeedBtn);
        mInQueueItemSpeedBtn.onClick.AddListener(OnInQueueItemSpeedBtn);

        // Assigning a fresh SliderEvent discards every listener already on the slider, so
        // SliderValueChange is the only reaction to value changes.
        mMakeSlider.onValueChanged = new Slider.SliderEvent();
        mMakeSlider.onValueChanged.AddListener(SliderValueChange);
        // Removing the input field's existing end-edit listeners first ensures a single
        // OnChooseCount call per edit.
        mChooseCount.onEndEdit.RemoveAllListeners();
        mChooseCount.onEndEdit.AddListener(OnChooseCount);

        mMakeLeftBtn.onClick.AddListener(ImmediatelyMake);
        mMakeRightBtn.onClick.AddListener(NorMalMake);

        // InitData must run before InitPageTag, which indexes mShowDatas for the first selected
        // type.
        InitData();
        InitPageTag();
        // Both a finished weapon queue and any queue change trigger the same full refresh;
        // OnDestroy removes both subscriptions.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.WeaponQueueFinish, RefreshDataViewEvent);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshDataViewEvent);
    }

    private void InitData()
    {

        mShowDatas = new Dictionary<SoldierType, List<WeaponConfig>>();
        foreach (var _ConfigData in ConfigManager.Instance.GetConfigDic<WeaponConfig>())
        {
            // Groups configs by their numeric SoldierType cast to the enum, creating a list the
            // first time a type appears.
            SoldierType st = (SoldierType)_ConfigData.SoldierType;
            if (mShowDatas.ContainsKey(st))
            {
                mShowDatas[st].Add(_ConfigData);
            }
            else
            {
                mShowDatas.Add(st, new List<WeaponConfig>() { _ConfigData });
            }
        }
        {
            List<SoldierType> arrTypes = new List<SoldierType>(mShowDatas.Keys);
            for (int i = 0; i < arrTypes.Count; i++)
            {
                // After sorting by ascending id, list position i is read as level i + 1 everywhere
                // mCurSelectLV - 1 is used as an index.
                mShowDatas[arrTypes[i]].Sort(ConfigDataCompara);
            }
        }
    }

    /// <summary>
    /// config数据的排序方式
    /// </summary>
    /// <param name="_Left"></param>
    /// <param name="_Right"></param>
    /// <returns></returns>
    private int ConfigDataCompara(WeaponConfig _Left, WeaponConfig _Right)
    {
        // Negative when the left id is smaller; for ids 1003 and 1001 the result is 2, so 1001
        // sorts first.
        return (int)(_Left.id - _Right.id);
    }

    private void InitPageTag()
    {
        typeNames = new List<string>();
        // Walks every defined SoldierType value and keeps only those IsNeedShowType accepts,
        // pairing each with its localized name under the key "SoldierType_" plus the enum name.
        var temValues = Enum.GetValues(typeof(SoldierType));
        for (int i = 0; i < temValues.Length; i++)
        {
            var temType = (SoldierType)temValues.GetValue(i);
            if (IsNeedShowType(temType))
            {
                mNowSoldierTyps.Add(temType);
                typeNames.Add(Lang.get("SoldierType_" + temType.ToString()));
            }
        }
        // Starts on the first shown type at level 1; this throws if no type is shown or that type
        // has no config.
        mCurSelectType = mNowSoldierTyps[0];
        mCurSelectLV = 1;
        mSelectedTypeMaxIndex = mNowSoldierTyps.Count - 1;
        mCurConfig = mShowDatas[mCurSelectType][mCurSelectLV - 1];
        // The init callback is set before InitTopPageTag_V2 so that each tab object gets its icons
        // as the tabs are created.
        mTopPageTag.OnInitTagCallback = OnInitTopPageTagCallBack;
        mTopPageTag.needInitCallBack = true;
        mTopPageTag.InitTopPageTag_V2(typeNames, OnTopTagChang);
        RefreshView();
    }

    //图片等信息初始化
    private void OnInitTopPageTagCallBack(int _Index, GameObject _Obj)
    {
        // The tab index matches mNowSoldierTyps because the tab names came from the same loop.
        string IconName = GameUtils.GetSoldierSpriteNameByType((int)mNowSoldierTyps[_Index]);
        _Obj.transform.Find("UnSelect/Icon").GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", IconName);
        _Obj.transform.Find("Select/Icon").GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", IconName);
    }

    //兵种标签点击
    private void OnTopTagChang(int _Index, GameObject _obj1, GameObject _obj2)
    {
        // Switching type always resets the selection to level 1, since the previous level may not
        // exist for the new type.
        mCurSelectLV = 1;
        mCurSelectType = mNowSoldierTyps[_Index];
        mCurConfig = mShowDatas[mCurSelectType][mCurSelectLV - 1];
        RefreshView();
    }

    private void RefreshView()
    {
        RefreshLVShow();
        RefreshDataView();
    }

    private bool IsNeedShowType(SoldierType _SoldierType)
    {
        if (_SoldierType == SoldierType.Archer || _SoldierType == SoldierType.Cavalryman ||
            _SoldierType == SoldierType.Pikeman || _SoldierType == SoldierType.Tank)
        {
            return true;
        }
        return false;
    }

    private void RefreshDataViewEvent(params object[] _Args)
    {
        RefreshDataView();
        // The data view refreshes even while hidden, but the level items are redrawn only when
        // this object is active.
        if (gameObject.activeSelf)
        {
            mLVScrollList.RefreshAllShowItem();
        }
    }

    private void RefreshDataView()
    {
        // Removing the timer first keeps repeated refreshes from stacking several one-second
        // timers.
        TimerManager.RemoveTimer(RefreshInQueuePanel);
        mMsgqueueItemData = WeaponModel.Inst.CurQueueData;// 获取队列 及剩余时间
        int key = WeaponModel.Inst.ConvertToKey(mCurSelectType, mCurSelectLV); // 获取key
        int weaponFactoryLevel = BuildingManager.Inst.GetBuildingLv(BuildingSID.WeaponFactory); // 获取兵工厂等级
        bool tT;
        #region 判断是否隐藏制造面板
        // Making is unlocked when the config's required building level is at most the factory
        // level; with a requirement of 5 and a factory at 4, the panel stays locked.
        if (mCurConfig.NeedBuildingLV <= weaponFactoryLevel) // 加载建筑等级配置与对应建筑等级
            tT = false;
        else
            tT = true;
        #endregion
        if (tT)
        {
            mMakeDownPanel.gameObject.SetActive(false);
            mLockHint.gameObject.SetActive(true);
            mInQueuePanel.gameObject.SetActive(false);
            // The lock hint shows the unlock level from WeaponModel and returns before any timer
            // is added.
            mLockHint.text = Lang.get("WeaponFactory_Tip4", WeaponModel.Inst.GetUnlockNeedBuildingLV(mCurSelectType, mCurSelectLV));
            return;
        }
        if (mMsgqueueItemData != null) // 有队列数据时，开始计时
        {
            mMakeDownPanel.gameObject.SetActive(false);
            mLockHint.gameObject.SetActive(false);
            mInQueuePanel.gameObject.SetActive(true);
            // Refreshing once immediately fills the queue text without waiting for the first
            // one-second tick.
            RefreshInQueuePanel();  // 刷新时间
            TimerManager.AddTimer(1f, RefreshInQueuePanel, false, false, 0);
        }
        else // 没有队列，购买按钮亮，不记时
        {
            mMakeDownPanel.gameObject.SetActive(true);
            mLockHint.gameObject.SetActive(false);
            mInQueuePanel.gameObject.SetActive(false);
            RefreshMakeDownPanel();
        }
    }

    private void RefreshLVShow()
    {
        // Creates one level item per config of the current type, and RefreshLvItem fills each one.
        mLVScrollList.StartUpdataDragInfo(mShowDatas[mCurSelectType].Count, RefreshLvItem);
    }

    private void RefreshLvItem(Transform _Transform, int _Index)
    {
        ItemPref tItemPref = _Transform.GetComponent<ItemPref>();
        // Item index 0 is level 1; each click closure captures its own curLV.
        int curLV = _Index + 1;
        RoleWeaponInfo tWeapon = new RoleWeaponInfo(WeaponModel.Inst.ConvertToKey(mCurSelectType, curLV), curLV, 1);
        tItemPref.SetData(tWeapon);
        tItemPref.transform.Find("Count/Text").GetComponent<Text>().text = Lang.get("WeaponFactory_Title1", WeaponModel.Inst.GetCount(mCurSelectType, curLV));
        tItemPref.SetSelect(curLV == mCurSelectLV, false);
        // Clicking a level selects it, refreshes the data view, and redraws all items so the
        // selection highlight moves.
        tItemPref.SetClick((ret) =>
        {
            mCurSelectLV = curLV;
            mCurConfig = mShowDatas[mCurSelectType][mCurSelectLV - 1];
            RefreshDataView();
            mLVScrollList.RefreshAllShowItem();
        });
    }

    /// <summary>
    /// 在队列开启时，刷新左下的制造
    /// </summary>
    private void RefreshInQueuePanel()
    {
        if (mMsgqueueItemData == null)
        {
            return;
        }
        int level;
        SoldierType type;
        // Decodes the queue SID back into type and level, which are used to look up the weapon
        // name.
        WeaponModel.Inst.KeyConvertBack((int)mMsgqueueItemData.SID, out type, out level);
        string leftTimeStr = GameUtils.ConvertSecondSTo_h_m_s(mMsgqueueItemData.LeftTime);
        object[] queueArgs = (object[])mMsgqueueItemData.Arg;
        // Arg is an object array whose element 1 acts as a free flag: 0 picks tip 19, and any
        // other value picks tip 5.
        int whetherForFree = (int)queueArgs[1];
        string topTipId = whetherForFree == 0 ? "WeaponFactory_Tip19" : "WeaponFactory_Tip5";
        mInQueueUpDesc.text = Lang.get(topTipId, ColorTools.HandlerTextAddColorForquality(level, WeaponModel.Inst.GetWeaponConfig(type, level).name), leftTimeStr);
        mInQueueProgress.maxValue = mMsgqueueItemData.OriginNeedTime;
        // Progress is SpendTime plus the time already cut from the original need; with
        // OriginNeedTime 600, NeedTime 500 and SpendTime 200, the bar shows 300 of 600.
        mInQueueProgress.value = mMsgqueueItemData.SpendTime + (mMsgqueueItemData.OriginNeedTime - mMsgqueueItemData.NeedTime);
        // The RMB price is derived from the remaining seconds only, so it changes on every tick.
        int price = GameUtils.GetTimeAndResChangeRmb(mMsgqueueItemData.LeftTime);
        mInQueueRmbCost.text = price.ToString();
    }

    private void RefreshMakeDownPanel()
    {
        // maxValue is how many the current items allow, while needChooseValue caps the slider's
        // range.
        int maxValue = WeaponModel.Inst.GetCurrentUseItemCanMakeOrPromoteCount(mCurSelectType, mCurSelectLV, 0);
        int needChooseValue = WeaponModel.Inst.GetCurCanMakeNum();
        mMakeSlider.minValue = 0;
        mMakeSlider.maxValue = needChooseValue;
        mMakeSlider.wholeNumbers = true;
        //检测要显示的进度
        float toSetValue = (maxValue >= needChooseValue) ? needChooseValue : maxValue;
        toSetValue = toSetValue > 0 ? toSetValue : 1;
        mMakeSlider.value = toSetValue;
        //计算触发事件
        SliderValueChange(toSetValue);
    }

    //点击立即制造
    private void ImmediatelyMake()
    {
        if (mCurChooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip21"));
            return;
        }
        // Immediate make passes 1 and RefreshDataView as a callback, while normal make below
        // passes 0 with no callback.
        WeaponModel.Inst.MakeOrPromoteWeapon(mCurSelectType, mCurSelectLV, mCurChooseCount, 1, 0, RefreshDataView);
    }

    //点击正常制造
    private void NorMalMake()
    {
        if (mCurChooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip21"));
            return;
        }
        WeaponModel.Inst.MakeOrPromoteWeapon(mCurSelectType, mCurSelectLV, mCurChooseCount, 0, 0);
    }

    //界面拉杆数值变化
    private void SliderValueChange(float value)
    {
        // The slider uses whole numbers, so truncation only drops float noise.
        mCurChooseCount = (int)value;
        RefreshMakeCost();
    }

    //改变当前的制造个数
    private void OnChooseCount(string _InputString)
    {
        // Empty input counts as 0, and the value is clamped to [0, current make cap]; with a cap
        // of 50, typing 80 becomes 50 and the text is rewritten.
        int smallNum = (string.IsNullOrEmpty(_InputString)) ? 0 : GameUtils.Str2Int(_InputString);
        int maxCanMake = WeaponModel.Inst.GetCurCanMakeNum();
        int needSetValue = Mathf.Clamp(smallNum, 0, maxCanMake);
        mChooseCount.text = (needSetValue).ToString();
        // Setting the slider raises onValueChanged, which reaches SliderValueChange and
        // RefreshMakeCost; when the value is unchanged, nothing needs recomputing.
        if (mMakeSlider.value != needSetValue)
        {
            mMakeSlider.value = needSetValue;
        }
    }

    /// <summary>
    /// 刷新右下角花费显示
    /// </summary>
    public void RefreshMakeCost()
    {
        mChooseCount.text = mCurChooseCount.ToString();
        int curMaxNum = WeaponModel.Inst.GetCurCanMakeNum();
        // Limits typing to the digit count of the cap, so a cap of 150 allows 3 characters.
        mChooseCount.characterLimit = curMaxNum.ToString().Length;
        List<ItemData> needCosts = WeaponModel.Inst.CalcCostItemWithNum(mCurSelectType, mCurSelectLV, 0, mCurChooseCount);
        // The time, cost items and RMB price are all computed for the full mCurChooseCount.
        long needTime = WeaponModel.Inst.GetUpgradeCostTimeAterBuff(mCurSelectType, mCurSelectLV, mCurChooseCount, 0);
        RefreshMakeCostIconPanel(needCosts);
        mMakeRightBtnCost.text = Lang.get("Common_CostTime", GameUtils.ConvertSecondSTo_h_m_s(needTime));
        mMakeLeftBtnCost.text = GameUtils.GetTimeAndResChangeRmb(needTime, needCosts).ToString();
    }

    private void RefreshMakeCostIconPanel(List<ItemData> _AllItems)
    {
        // Rebuilds every cost entry from the prefab on each refresh; an entry turns red when
        // PlayerModel reports that the resource is short.
        GameUtils.ClearChildren(mMakeCostContent);
        for (int i = 0; i < _AllItems.Count; i++)
        {
            GameObject obj = GameUtils.addChild(mMakeCostItemPref, mMakeCostContent);
            obj.transform.Find("Image").GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)(int)_AllItems[i].sid));
            string costStr = _AllItems[i].count.ToString();
            if (!PlayerModel.Inst.CheckCoinEnough((ResType)(int)_AllItems[i].sid, _AllItems[i].count))
            {
                costStr = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, costStr);
            }
            obj.transform.GetComponent<Text>().text = costStr;
        }
    }

    private void OnInQueueCancleBtn()
    {
        WeaponModel.Inst.CancleQueue();
    }

    private void OnInQueueRmbSpeedBtn()
    {
        // Reads the live queue data, not the mMsgqueueItemData snapshot, and passes the SID, 1 and
        // the free flag from Arg element 1.
        int key = (int)WeaponModel.Inst.CurQueueData.SID;
        MSGQueueItemData itemData = WeaponModel.Inst.CurQueueData;
        object[] queueArgs = (object[])itemData.Arg;
        int nowChangeNum = (int)queueArgs[0];
        int whetherForFree = (int)queueArgs[1];
        WeaponModel.Inst.MakeOrPromoteWeaponFinish(key, 1, whetherForFree);
    }

    private void OnInQueueItemSpeedBtn()
    {
        FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.WeaponFactory, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
    }

    //向上翻页（兵种刷新）
    private void OnHeadRefresh(RectTransform _RectTransform)
    {
        OnLeftCheckBtn();
    }

    //向下翻页（兵种刷新）
    private void OnFootRefresh(RectTransform _RectTransform)
    {
        OnRightCheckBtn();
    }
    //翻页成功
    private void OnRightCheckBtn()
    {
    }
    //翻页成功
    private void OnLeftCheckBtn()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Mirrors Initialization and RefreshDataView by removing the tick timer and both global
        // event handlers.
        TimerManager.RemoveTimer(RefreshInQueuePanel);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshDataViewEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.WeaponQueueFinish, RefreshDataViewEvent);
    }
}
