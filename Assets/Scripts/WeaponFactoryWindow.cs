/*
 * Drives the weapon factory window: it groups weapon configs by soldier type, shows one tab per
 * displayed type, and lets the player step through the levels of the selected type. Each refresh
 * redraws the top area (a model rendered into a texture, level dots, item card and attribute bars)
 * and then shows exactly one bottom panel: the lock hint, the running production queue, or the
 * make panel with its slider, count input and costs. Global queue, finish and resource events, tab
 * changes, level stepping and the promote window's callback all lead into RefreshView. The
 * InLoadModel flag blocks tab and level changes while a model is loading.
 */
using FrameWork;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;

public class WeaponFactoryWindow : GuiTreeController
{
    private Text mBuildingLV;
    private PageTagManager mPageTagManager;
    //右侧
    private SoldierType mCurSelectedType;
    private Transform mMakeDownPanel;
    private Slider mMakeSlider;
    private AorInputField mChooseCount;
    private AorButton mMakeLeftBtn;
    private Text mMakeLeftBtnCost;
    private AorButton mMakeRightBtn;
    private Text mMakeRightBtnCost;
    private GameObject mMakeCostItemPref;
    private Transform mMakeCostContent;
    private AorButton mLeftCheckBtn;
    private AorButton mRightCheckBtn;
    /// <summary>
    /// Count the make buttons act on; written only by SliderValueChange, so the slider is its
    /// single source.
    /// </summary>
    private int mCurChooseCount = 0;
    //生产队列
    private Transform mInQueuePanel;
    private Text mInQueueUpDesc;
    private Slider mInQueueProgress;
    private AorButton mInQueueCancleBtn;
    private AorButton mInQueueRmbSpeedBtn;
    private Text mInQueueRmbCost;
    private AorButton mInQueueItemSpeedBtn;
    //图标
    private Transform mUpRightPanel;
    private ItemPref mUpShowItem;
    private GameObject mUpShowPropertyItemPref;
    private Transform mUpShowPropertyPanel;
    private AorButton mUpShowPromoteBtn;
    //没造过招募所的提示
    private Text mLockHint;
    private AorButton mCloseBtn;
    //左侧
    private Transform UpLeftPanel;
    private GameObject mHintItemPref;
    private Transform mHintPanel;
    /// <summary>
    /// Types that got a tab, in tab order, so a tab index maps straight to a SoldierType.
    /// </summary>
    private List<SoldierType> mNowSoldierTyps = new List<SoldierType>();
    private AorScrollRect mScrollRect;
    /// <summary>
    /// One-based level within the selected type; level N is entry N-1 of that type's id-sorted
    /// config list.
    /// </summary>
    private int mCurSelectLV = 1;
    private MSGQueueItemData mMsgqueueItemData;
    private Transform mModelRoot;
    private RawImage mInnerIcon;
    private GameObject mModelLockHint;
    /// <summary>
    /// True from the start of a model load until its callback runs; while set, tab clicks,
    /// left/right stepping and the top-area redraw are skipped.
    /// </summary>
    private bool InLoadModel = false;
    /// <summary>
    /// Kept so OnDestroy can release the texture created in InitModelEnv.
    /// </summary>
    private RenderTexture mRenderTexture;
    /// <summary>
    /// 每个类型分类好之后的数据存放地
    /// </summary>
    private Dictionary<SoldierType,List<WeaponConfig>> mShowDatas;
    /// <summary>
    /// 初始化
    /// </summary>
    public override void OnAwake()
    {
        // Only looks up child objects and components here; listeners and data are set up later in
        // Initialization.
        base.OnAwake();
        mBuildingLV = transform.Find("Lv/Txt_Level").GetComponent<Text>();
        mPageTagManager = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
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
        //生产队列
        mInQueuePanel = transform.Find("InQueuePanel");
        mInQueueUpDesc = mInQueuePanel.transform.Find("UpDesc").GetComponent<Text>();
        mInQueueProgress = mInQueuePanel.transform.Find("Progress").GetComponent<Slider>();
        mInQueueCancleBtn = mInQueuePanel.transform.Find("CancleBtn").GetComponent<AorButton>();
        mInQueueRmbSpeedBtn = mInQueuePanel.transform.Find("RmbSpeedBtn").GetComponent<AorButton>();
        mInQueueRmbCost = mInQueueRmbSpeedBtn.transform.Find("Cost").GetComponent<Text>();
        mInQueueItemSpeedBtn = mInQueuePanel.transform.Find("ItemSpeedBtn").GetComponent<AorButton>();
        UpLeftPanel = transform.Find("UpPanel/LeftContent");
        mLeftCheckBtn = UpLeftPanel.Find("LeftCheckBtn").GetComponent<AorButton>();
        mRightCheckBtn = UpLeftPanel.Find("RightCheckBtn").GetComponent<AorButton>();
        mHintItemPref = UpLeftPanel.Find("HintItemPref").gameObject;
        mHintPanel = UpLeftPanel.Find("HintPanel");
        mModelRoot = UpLeftPanel.Find("Show/Model/ModelRoot");
        mModelLockHint = UpLeftPanel.Find("Show/LockHint").gameObject;
        mInnerIcon = UpLeftPanel.Find("Show/InnerIcon").GetComponent<RawImage>();
        mScrollRect = UpLeftPanel.Find("Show/ScrollRect").GetComponent<AorScrollRect>();
        //图标
        mUpRightPanel = transform.Find("UpPanel/RightContent");
        mUpShowItem = mUpRightPanel.transform.Find("Item").GetComponent<ItemPref>();
        mUpShowPropertyItemPref = mUpRightPanel.transform.Find("ProPertyItemPref").gameObject;
        mUpShowPropertyPanel = mUpRightPanel.transform.Find("ProPertyPanel");
        mUpShowPromoteBtn = mUpRightPanel.transform.Find("PromoteBtn").GetComponent<AorButton>();
    }
    /// <summary>
    /// 自定义初始化函数
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        // Shows the factory building level once; it is not refreshed by the events registered
        // below.
        mBuildingLV.text = Lang.get("Common_Level",BuildingManager.Inst.GetBuildingLv(BuildingSID.WeaponFactory));
        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mScrollRect.onEnableHeadUpdateUnityEvent.AddListener(OnHeadRefresh);
        mScrollRect.onEnableFootUpdateUnityEvent.AddListener(OnFootRefresh);
        mLeftCheckBtn.onClick.AddListener(OnLeftCheckBtn);
        mRightCheckBtn.onClick.AddListener(OnRightCheckBtn);
        mUpShowPromoteBtn.onClick.AddListener(OnPromoteBtn);
        //生产队列
        mInQueueCancleBtn.onClick.AddListener(OnInQueueCancleBtn);
        mInQueueRmbSpeedBtn.onClick.AddListener(OnInQueueRmbSpeedBtn);
        mInQueueItemSpeedBtn.onClick.AddListener(OnInQueueItemSpeedBtn);
        //制造界面
        mMakeSlider.onValueChanged = new Slider.SliderEvent();
        mMakeSlider.onValueChanged.AddListener(SliderValueChange);
        mChooseCount.onEndEdit.RemoveAllListeners();
        mChooseCount.onEndEdit.AddListener(OnChooseCount);
        mMakeLeftBtn.onClick.AddListener(ImmediatelyMake);
        mMakeRightBtn.onClick.AddListener(NorMalMake);
        //初始化数据与显示
        InitData();
        InitModelEnv();
        InitPageTag();//在里面统一了所有的不可改变的显示
        //注册事件
        Main.Inst.GlobalEvent.AddEvent(eNameUI.WeaponQueueFinish, RefreshView);//任务完成
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshView);//队列状态改变
        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshView);//资源改变
    }
    /// <summary>
    /// 归类 和 排序
    /// </summary>
    private void InitData()
    {
        mShowDatas = new Dictionary<SoldierType, List<WeaponConfig>>();
        // Groups every WeaponConfig under its SoldierType; the first config of a type creates that
        // type's list.
        foreach (var pItem in ConfigManager.Instance.GetConfigDic<WeaponConfig>())
        {
            SoldierType pType = (SoldierType)pItem.SoldierType;
            if (mShowDatas.ContainsKey(pType))
            {
                mShowDatas[pType].Add(pItem);
            }
            else
            {
                mShowDatas.Add(pType, new List<WeaponConfig>() { pItem });
            }
        }
        //排序
        {
            // Keys are copied to a list so each value list can be sorted by index without
            // enumerating the dictionary.
            List<SoldierType> pList = new List<SoldierType>(mShowDatas.Keys);
            for (int i = 0; i < pList.Count; i++)
            {
                mShowDatas[pList[i]].Sort(ConfigDataCompara);
            }
        }
    }
    /// <summary>
    /// 按id的比较
    /// </summary>
    private int ConfigDataCompara(WeaponConfig _Left, WeaponConfig _Right)
    {
        // Orders configs by ascending id, which fixes the level order: the lowest id becomes level
        // 1.
        return (int)(_Left.id - _Right.id);
    }
    private void InitModelEnv()
    {
        // 1024x1024 colour target with a 24-bit depth buffer; the model camera renders into it and
        // the RawImage displays it, so the 3D model appears inside the UI.
        RenderTexture pRenderTexture = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
        pRenderTexture.filterMode = FilterMode.Point;
        pRenderTexture.antiAliasing = 1;
        Camera pCamera = UpLeftPanel.Find("Show/Model/LookAt/Camera").GetComponent<Camera>();
        pCamera.targetTexture = pRenderTexture;
        mInnerIcon.texture = pRenderTexture;
        mRenderTexture = pRenderTexture;
    }
    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.WeaponFactoryWindow, null);
    }
    /// <summary>
    /// 初始化页签
    /// </summary>
    private void InitPageTag()
    {
        List<string> pTags = new List<string>();
        // Walks the enum in value order, so tab order follows enum order among the shown types.
        Array pTypesArray = Enum.GetValues(typeof(SoldierType));
        for (int i = 0; i < pTypesArray.Length; i++)
        {
            SoldierType pType=(SoldierType)pTypesArray.GetValue(i);
            if(IsNeedShowType(pType))
            {
                mNowSoldierTyps.Add(pType);
                pTags.Add(Lang.get("SoldierType_" + pType.ToString()));
            }
        }
        // Starts on the first shown type; this needs at least one type to pass IsNeedShowType.
        mCurSelectedType = mNowSoldierTyps[0];
        mPageTagManager.OnInitTagCallback = OnTagInitCallBack;
        mPageTagManager.needInitCallBack = true;//每个页签在初始化时做的调整
        mPageTagManager.InitData(pTags, OnTagChange, null, new Vector2(0, -100), 0, false, "Ui/TagIcon/TagIcon2_RGB");
    }
    /// <summary>
    /// 页签被选中的回调
    /// </summary>
    private void OnTagChange(int index, GameObject nobj, GameObject oldobj)
    {
        // Switching type always resets to level 1, because the new type may have fewer levels than
        // the old one.
        mCurSelectedType = mNowSoldierTyps[index];
        mCurSelectLV = 1;
        RefreshView();
    }
    /// <summary>
    /// 每个页签在初始化时的函数
    /// </summary>
    private void OnTagInitCallBack(int _Index, GameObject _Object)
    {
        var tagIcon = _Object.transform.Find("Icon").GetComponent<AorImage>();
        tagIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName((int)mNowSoldierTyps[_Index]), (_Ret) =>
        {
        }, "");
        AorButton pTagBtn = _Object.transform.Find("UnSelect").GetComponent<AorButton>();
        // Replacing the click event removes the default tab handling, so the click listener below
        // is the only path to TagClick.
        pTagBtn.onClick = new Button.ButtonClickedEvent(); //UI输入事件，当页签按钮点击时
        pTagBtn.onClick.AddListener(() =>
        {
            // Ignores tab clicks during a model load, so the pending callback cannot finish on a
            // different type's view.
            if (InLoadModel)
            {
                return;
            }
            mPageTagManager.TagClick(_Index);
        });
    }
    /// <summary>
    /// 是否是需要展示的页签
    /// </summary>
    private bool IsNeedShowType(SoldierType _SoldierType)
    {
        // Only these four types get a tab; every other enum value is left out.
        if (_SoldierType == SoldierType.Archer || _SoldierType == SoldierType.Cavalryman || _SoldierType == SoldierType.Pikeman ||
            _SoldierType == SoldierType.Tank)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Signature used by the global event system; the arguments are ignored.
    /// </summary>
    private void RefreshView(params object[] _Args)
    {
        RefreshView();
    }
    /// <summary>
    /// 刷新界面
    /// </summary>
    private void RefreshView()
    {
        // Redraws the top area first; during a model load this call returns at once, but the
        // bottom panel below is still refreshed.
        RefreshUpShowView();
        // Removes the periodic queue refresh before it may be added again, so at most one such
        // timer is registered.
        TimerManager.RemoveTimer(RefreshInQueuePanel);
        mMsgqueueItemData = WeaponModel.Inst.CurQueueData;
        int pKey = WeaponModel.Inst.ConvertToKey(mCurSelectedType, mCurSelectLV);
        int pBuildingLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WeaponFactory);
        // A level is unlocked when its config's required building level is at most the current
        // factory level; for example, required 5 with the factory at 4 shows the lock hint.
        bool pIsUnlock = mShowDatas[mCurSelectedType][mCurSelectLV - 1].NeedBuildingLV <= pBuildingLv;
        if (!pIsUnlock)//是否解锁
        {
            mMakeDownPanel.gameObject.SetActive(false);
            mLockHint.gameObject.SetActive(true);
            mInQueuePanel.gameObject.SetActive(false);
            mLockHint.text = Lang.get("WeaponFactory_Tip4",  WeaponModel.Inst.GetUnlockNeedBuildingLV(mCurSelectedType, mCurSelectLV));
            return;
        }
        // With any queue entry running, the queue panel replaces the make panel, even if the entry
        // is for another type or level.
        if (mMsgqueueItemData != null)
        {
            mMakeDownPanel.gameObject.SetActive(false);
            mLockHint.gameObject.SetActive(false);
            mInQueuePanel.gameObject.SetActive(true);
            RefreshInQueuePanel();
            // Re-registers RefreshInQueuePanel so the countdown text, progress and currency cost
            // keep updating while the queue runs.
            TimerManager.AddTimer(1, RefreshInQueuePanel);
        }
        else
        {
            mMakeDownPanel.gameObject.SetActive(true);
            mLockHint.gameObject.SetActive(false);
            mInQueuePanel.gameObject.SetActive(false);
            RefreshMakeDownPanel();
        }
    }
    #region 生产队列
    /// <summary>
    /// 刷新队列
    /// </summary>
    private void RefreshInQueuePanel()
    {
        if (mMsgqueueItemData == null)
        {
            return;
        }
        int pNowLv;
        SoldierType pSoldierType;
        // The queue SID is decoded back into type and level to find the name of the weapon in
        // production.
        WeaponModel.Inst.KeyConvertBack((int)mMsgqueueItemData.SID, out pSoldierType, out pNowLv);
        string pCDTime = GameUtils.ConvertSecondSTo_h_m_s(mMsgqueueItemData.LeftTime);
        // Arg holds the count at index 0 and a state at index 1; state 0 picks one description
        // text, any other value picks the other.
        object[] pObjs = (object[])mMsgqueueItemData.Arg;
        int pState = (int)pObjs[1];
        string pStr = (pState == 0) ? "WeaponFactory_Tip19" : "WeaponFactory_Tip5";
        mInQueueUpDesc.text = Lang.get(pStr, ColorTools.HandlerTextAddColorForquality(pNowLv, WeaponModel.Inst.GetWeaponConfig(pSoldierType, pNowLv).name),  pCDTime);
        mInQueueProgress.maxValue = mMsgqueueItemData.OriginNeedTime;
        // Progress counts time spent plus any time already removed from the need; for example
        // OriginNeedTime 100, NeedTime 80 and SpendTime 30 gives 50 of 100.
        mInQueueProgress.value = mMsgqueueItemData.SpendTime + (mMsgqueueItemData.OriginNeedTime - mMsgqueueItemData.NeedTime);
        // Currency cost to finish now is computed from the remaining time on each refresh, so it
        // falls as the countdown runs.
        int pRmbCost = GameUtils.GetTimeAndResChangeRmb(mMsgqueueItemData.LeftTime);
        mInQueueRmbCost.text = pRmbCost.ToString();
    }
    #endregion
    #region 图标显示
    /// <summary>
    /// 刷新上边显示
    /// </summary>
    private void RefreshUpShowView()
    {
        if (InLoadModel)
        {
            return;
        }
        int pMaxLv = mShowDatas[mCurSelectedType].Count;
        // The promote button is hidden on the top level of a type; for example 5 levels hides it
        // only at level 5.
        mUpShowPromoteBtn.gameObject.SetActive(mCurSelectLV < pMaxLv);
        #region 刷新左侧
        //刷新显示框，就是几个小图标的显示
        GameUtils.ClearChildren(mHintPanel);
        // Rebuilds one dot per level and lights only the dot of the selected level.
        for (int i = 1; i <= pMaxLv; i++)
        {
            GameObject pObj = GameUtils.addChild(mHintItemPref, mHintPanel, true);
            pObj.transform.Find("InnerIcon").gameObject.SetActive(i == mCurSelectLV);
        }
        int pBuildingLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WeaponFactory);
        bool pIsUnlock = mShowDatas[mCurSelectedType][mCurSelectLV - 1].NeedBuildingLV <= pBuildingLv;
        // Set before the load starts and cleared only in the load callback, which InitRoleModel
        // calls on every path.
        InLoadModel = true;
        WeaponConfig pConfig = WeaponModel.Inst.GetWeaponConfig(mCurSelectedType, mCurSelectLV);//获取配置文件
        string pModelPath = pConfig.Model;//路径
        Vector3 pModelOffset = new Vector3(pConfig.ModelOffset[0], pConfig.ModelOffset[1], pConfig.ModelOffset[2]);//坐标
        // The ModelOffset values are used by InitRoleModel as Euler angles for the model's local
        // rotation.
        InitRoleModel(pModelPath, pModelOffset, mModelRoot, () =>
        {
            InLoadModel = false;
            mInnerIcon.color = new Color(1, 1, 1, 1);
            // After loading, the whole root is turned 180 degrees about Y; the icon colour is set
            // to opaque white once a load has finished.
            mModelRoot.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        });
        mModelLockHint.SetActive(!pIsUnlock);
        // Builds a card for one weapon of the selected type and level, using the same key as the
        // queue and stock lookups.
        RoleWeaponInfo pRoleWeaponInfo = new RoleWeaponInfo(WeaponModel.Inst.ConvertToKey(mCurSelectedType, mCurSelectLV), mCurSelectLV, 1);
        mUpShowItem.SetData(pRoleWeaponInfo, true, false);
        mUpShowItem.ShowName(true, true, pConfig.name);
        mUpShowItem.transform.Find("Count/Text").GetComponent<Text>().text = Lang.get("WeaponFactory_Title1", WeaponModel.Inst.GetCount(mCurSelectedType, mCurSelectLV));
        GameUtils.ClearChildren(mUpShowPropertyPanel);
        string[][] pArrattibute = pConfig.Attribute;
        // Each entry is a pair of attribute key and numeric string, and MaxAttribute is read at
        // the same index; the last entry never gets a bar, so four entries produce three rows.
        for (int i = 0; i < pArrattibute.Length - 1; i++)//不需要生命值
        {
            GameObject pObj = GameUtils.addChild(mUpShowPropertyItemPref, mUpShowPropertyPanel);
            Slider pSlider = pObj.transform.GetComponent<Slider>();
            pSlider.maxValue = pConfig.MaxAttribute[i];
            string[] pAttributeData = pArrattibute[i];
            int pValue = GameUtils.Str2Int(pAttributeData[1]);
            pSlider.value = pValue;
            pObj.transform.Find("Name").GetComponent<Text>().text = Lang.get("WeaponFactory_" + pAttributeData[0])+" "+ pValue;
        }
        #endregion
    }
    /// <summary>
    /// 初始化模型
    /// </summary>
    private void InitRoleModel(string _ModelPath, Vector3 _ModelRotation, Transform _ModelRoot, CallBack callBack = null)
    {
        // Clears the previous model first, so only the newly loaded one stays under the root.
        GameUtils.ClearChildren(_ModelRoot);
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(_ModelPath, (obj) =>
        {
            if (obj == null)
            {
                if (callBack != null) { callBack(); }
                return;
            }
            // Unity's overloaded equality makes this true once the window has been destroyed; the
            // loaded object is then destroyed instead of being parented.
            if (this == null)
            {
                UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
                if (callBack != null) { callBack(); }
                return;
            }
            FResourceRefKeeper _fObj = (obj as FResourceRefKeeper);
            // Parented without keeping world position, so the model takes the root's local space.
            _fObj.transform.SetParent(_ModelRoot.transform, false);
            _fObj.transform.localRotation = Quaternion.Euler(_ModelRotation);
            if (callBack != null) { callBack(); }
        });
    }
    #endregion
    #region 制造下边框框
    /// <summary>
    /// 制造界面的相关刷新
    /// </summary>
    private void RefreshMakeDownPanel()
    {
        //对滑动条的处理
        int pCanShowMaxCount = WeaponModel.Inst.GetCurrentUseItemCanMakeOrPromoteCount(mCurSelectedType, mCurSelectLV, 0);//是否足够造一个
       
        // The slider maximum is the general make limit, while the starting value also respects
        // what current items allow.
        int pCanMakeCount = WeaponModel.Inst.GetCurCanMakeNum();
        mMakeSlider.minValue = 0;
        mMakeSlider.maxValue = pCanMakeCount;
        mMakeSlider.wholeNumbers = true;
        // The start value is the smaller of the two counts, raised to 1 when it is 0; for example
        // 3 affordable with a limit of 10 starts at 3, and 0 affordable starts at 1.
        float value2Slider = pCanShowMaxCount >= pCanMakeCount ? pCanMakeCount : pCanShowMaxCount;
        value2Slider = value2Slider > 0 ? value2Slider : 1;
        mMakeSlider.value = value2Slider;
        // Setting a Slider value fires onValueChanged only when the value changes, so this direct
        // call makes sure costs are redrawn even when the value stays the same.
        SliderValueChange(value2Slider);//临时需要
    }
    /// <summary>
    /// 立即升级
    /// </summary>
    private void ImmediatelyMake()
    {
        // Stops a zero count before any request is made.
        if (mCurChooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip21"), 0.5f);//数量不满足
            return;
        }

        // The left button's label shows a currency cost, and this call passes 1 where NorMalMake
        // passes 0; it also passes RefreshView as a callback.
        WeaponModel.Inst.MakeOrPromoteWeapon(mCurSelectedType, mCurSelectLV, mCurChooseCount, 1, 0, RefreshView);
    }
    /// <summary>
    /// 普通制作
    /// </summary>
    private void NorMalMake()
    {
        if (mCurChooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip21"), 0.5f);//数量不满足
            return;
        }
        // No callback is passed here; the view is refreshed through the global queue and resource
        // events instead.
        WeaponModel.Inst.MakeOrPromoteWeapon(mCurSelectedType, mCurSelectLV, mCurChooseCount, 0, 0);
    }
    /// <summary>
    /// 滑动条的变化
    /// </summary>
    private void SliderValueChange(float value)
    {
        // The slider uses whole numbers, so the cast keeps the value as it is.
        mCurChooseCount = (int)value;
        RefreshMakeCost();
    }
    /// <summary>
    /// 手动输入数值回调
    /// </summary>
    private void OnChooseCount(string _InputString)
    {
        // Empty input counts as 0; the value is then clamped, so "999" with a limit of 40 becomes
        // 40.
        int pInputNum = string.IsNullOrEmpty(_InputString) ? 0 : GameUtils.Str2Int(_InputString);
        int pMax = WeaponModel.Inst.GetCurCanMakeNum();
        int pActualNum = Mathf.Clamp(pInputNum, 0, pMax);
        mChooseCount.text = pActualNum.ToString();
        // Setting the slider fires SliderValueChange, which updates mCurChooseCount and the costs;
        // when the value is unchanged, only the text is corrected.
        if (mMakeSlider.value != pActualNum)
        {
            mMakeSlider.value = pActualNum;
        }
    }
    /// <summary>
    /// 刷新制造消耗
    /// </summary>
    public void RefreshMakeCost()
    {
        mChooseCount.text = mCurChooseCount.ToString();
        int pMaxChooseNum = WeaponModel.Inst.GetCurCanMakeNum();
        // Limits typing to the digit count of the maximum; for example a maximum of 250 allows 3
        // characters.
        mChooseCount.characterLimit = pMaxChooseNum.ToString().Length;
        List<ItemData> pNeedItems = WeaponModel.Inst.CalcCostItemWithNum(mCurSelectedType, mCurSelectLV, 0, mCurChooseCount);
        // Build time is computed for the chosen count after buffs; the right button shows it as
        // time and the left button shows its currency equivalent together with the items.
        long pCostTime = WeaponModel.Inst.GetUpgradeCostTimeAterBuff(mCurSelectedType, mCurSelectLV, mCurChooseCount, 0);
        RefreshMakeCostIconPanel(pNeedItems);
        mMakeRightBtnCost.text = Lang.get("Common_CostTime", GameUtils.ConvertSecondSTo_h_m_s(pCostTime));
        mMakeLeftBtnCost.text = GameUtils.GetTimeAndResChangeRmb(pCostTime, pNeedItems).ToString();
    }
    /// <summary>
    /// 刷新消耗图标
    /// </summary>
    private void RefreshMakeCostIconPanel(List<ItemData> _AllItems)
    {
        GameUtils.ClearChildren(mMakeCostContent);
        // One cost row per required item; the sid is treated as a resource type for the icon and
        // for the stock check.
        int pCount = _AllItems.Count;
        for (int i = 0; i < pCount; i++)
        {
            GameObject pObject = GameUtils.addChild(mMakeCostItemPref, mMakeCostContent);
            pObject.transform.Find("Image").GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)_AllItems[i].sid));
            string pNumStr = _AllItems[i].count.ToString();
            // An amount the player cannot cover is coloured red; the last argument false is passed
            // through to the check.
            if (!PlayerModel.Inst.CheckCoinEnough((ResType)_AllItems[i].sid, _AllItems[i].count, false))
            {
                pNumStr = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, pNumStr);
            }
            pObject.transform.GetComponent<Text>().text = pNumStr;
        }
    }
    #endregion
    #region 生产队列的控制
    //取消队列
    private void OnInQueueCancleBtn()
    {
        // The view is not refreshed here directly; the queue change event triggers RefreshView.
        WeaponModel.Inst.CancleQueue();
    }
    //立即完成
    private void OnInQueueRmbSpeedBtn()
    {
        // Finishes the current queue entry whatever type or level is selected, using the key and
        // state stored in that entry.
        MSGQueueItemData pItemData = WeaponModel.Inst.CurQueueData;
        int pKey = (int)pItemData.SID;
        object[] pObjs = (object[])pItemData.Arg;
        int pNum = (int)pObjs[0];
        int pState = (int)pObjs[1];
        WeaponModel.Inst.MakeOrPromoteWeaponFinish(pKey, 1, pState);
    }
    //道具加速
    private void OnInQueueItemSpeedBtn()
    {
        // Hands off to the shared speed-up flow for this building's queue, using items.
        FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.WeaponFactory, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
    }
    #endregion
    #region 向左向右检查
    /// <summary>
    /// 进阶武器的相应过程
    /// </summary>
    private void OnPromoteBtn()
    {
        // Checks run in order: top level, a busy queue, the next level's building requirement,
        // then owning at least one weapon of the current level; the first failure shows a tip and
        // stops.
        int pMaxLv = mShowDatas[mCurSelectedType].Count;
        if (mCurSelectLV >= pMaxLv)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip7"), 0.5f);//已达到最高级
            return;
        }
        MSGQueueItemData pItemData = WeaponModel.Inst.CurQueueData;
        if (pItemData != null)
        {
            object[] pObjs = (object[])pItemData.Arg;
            int pNum = (int)pObjs[0];
            int pState = (int)pObjs[1];
            string pTips = pState == 0 ? Lang.get("WeaponFactory_Tip9") : Lang.get("WeaponFactory_Tip10");
            PopViewManager.Instance.ShowFloatView(pTips, 0.5f);//有士兵在队列里
            return;
        }
        // Checks the next level, not the current one, so promoting cannot lead to a level the
        // building has not unlocked yet.
        int pNeedLv = WeaponModel.Inst.GetUnlockNeedBuildingLV(mCurSelectedType, mCurSelectLV + 1);//防止升到下一级，招募所还没有解锁的情况
        if (pNeedLv > BuildingManager.Inst.GetBuildingLv(BuildingSID.WeaponFactory))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip8", pNeedLv, WeaponModel.Inst.GetWeaponConfig(mCurSelectedType, mCurSelectLV + 1).name), 0.5f);//建筑等级不足不能进阶
            return;
        }
        int pListRoleCount = WeaponModel.Inst.GetCount(mCurSelectedType, mCurSelectLV);//当前是否已出现士兵
        if (pListRoleCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip6"), 0.5f);//无士兵
            return;
        }
        //转场
        CallBack pCallBack = () =>
        {
            RefreshView();
        };
        // The promote window gets the current type and level, and its callback refreshes this
        // window after the promotion.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.WeaponPromoteWindow, mCurSelectedType, mCurSelectLV, pCallBack);
    }
    /// <summary>
    /// 滑到头部时向左检查
    /// </summary>
    private void OnHeadRefresh(RectTransform _RectTransform)
    {
        // Reaching the head of the scroll area steps left, like the button.
        OnLeftCheckBtn();
    }
    /// <summary>
    /// 滑到尾部时向右检查
    /// </summary>
    private void OnFootRefresh(RectTransform _RectTransform)
    {
        OnRightCheckBtn();
    }
    /// <summary>
    /// 往右检查
    /// </summary>
    private void OnRightCheckBtn()
    {
        // Level stepping is ignored during a model load, so the model matching the shown level is
        // never replaced halfway.
        if (InLoadModel)
        {
            return;
        }
        mCurSelectLV++;
        int pMaxLv = mShowDatas[mCurSelectedType].Count;
        // Wraps past the top; with 5 levels, stepping right from 5 goes to 1.
        mCurSelectLV = mCurSelectLV > pMaxLv ? 1 : mCurSelectLV;
        RefreshView();
    }
    /// <summary>
    /// 往左检查
    /// </summary>
    private void OnLeftCheckBtn()
    {
        if (InLoadModel)
        {
            return;
        }
        mCurSelectLV--;
        // Wraps below 1 to the top level; with 5 levels, stepping left from 1 goes to 5.
        mCurSelectLV = mCurSelectLV < 1 ? mShowDatas[mCurSelectedType].Count : mCurSelectLV;
        RefreshView();
    }
    #endregion
    #region 生命周期
    /// <summary>
    /// 销毁的相关处理
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The timer and all three event handlers are removed so none of them call into the
        // destroyed window.
        TimerManager.RemoveTimer(RefreshInQueuePanel);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshView);//队列状态改变
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.WeaponQueueFinish, RefreshView);//任务完成
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshView);
        if (mRenderTexture != null)
        {
            // Release frees the GPU memory and Destroy removes the texture object; clearing the
            // field stops a second release.
            mRenderTexture.Release();
            UnityEngine.Object.Destroy(mRenderTexture);
            mRenderTexture = null;
        }
    }
    #endregion
}
