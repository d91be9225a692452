/*
 * Drives the task window. It builds a tab bar for main-line and active tasks, lists the tasks of
 * the selected tab, shows the chosen task's rewards and sets up the action button for that task's
 * state. Initialization loads the active-tab prefab asynchronously. Only inside that callback does
 * it register the global refresh and close events and build the tabs, so the tab-driven refreshes
 * that touch the active-tab nodes start after those nodes exist. A tab change or refresh event
 * goes through RefreshTaskContent to RefreshTaskPanel, which calls RefreshAwardContent and
 * RefreshBtn. mSelectType, mIndex and mSelectItemData are the selection state that all of these
 * share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FrameWork;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Model;
using YoukiaUnity.Net.Game;
using YoukiaUnity.Net.Game.Message;
using YoukiaUnity.Resource;
using YoukiaUnity.Model.ReportForms;
using BattleSystem;
using YoukiaUnity;

public class TaskSystemView : GuiTreeController
{
    private Transform mTaskContent;
    private ScrollRect mScrollRect;
    private MyScrollList mMyScrollList;

    private Transform mAwardItemContent;
    private Transform mAwardResourceContent;

    
    private AorButton mGoToBtn;
    private Text mGotoBtnWriting;
    private GameObject mEffectLayer;
    private GameObject mEffectObject;

    private GameObject mMainTaskBlackBG;
    
    private GameObject mMainLineShowNode;
    private GameObject mActiveShowNode;

    private Transform mAwardBoxContent;
    private GameObject mAwardBoxItemPref;
    private ProgressBarHandler mIntegralProgress;
    private Text mCurrentIntergral;
    private Text mInteralNum;
    private Text mRefreshTime;
    private AorButton mCloseBtn;

    /// <summary>
    /// Tab currently shown. RefreshTaskContent switches on it, and the list callbacks use it to
    /// decide whether row indices are shifted by one.
    /// </summary>
    private TaskType mSelectType;
    /// <summary>
    /// Task whose rewards and button are shown. It is only replaced when the fetched list is
    /// non-empty or a row is clicked, so it can outlive the list it came from.
    /// </summary>
    private TaskItemData mSelectItemData;

    private PageTagManager Ptm;
    /// <summary>
    /// Position of the selected task in the displayed list. In the main tab, 0 means the pinned
    /// main-line item above the scroll list.
    /// </summary>
    private int mIndex;

    /// <summary>
    /// Task types that have a tab, in tab order. A tag index from PageTagManager indexes straight
    /// into this list.
    /// </summary>
    List<TaskType> mAllShowTaskTypes = new List<TaskType>();


    /// <summary>
    /// Values parsed from global config 53 by GetSpecialAward.
    /// </summary>
    List<long> mSpecialAddAward;
    /// <summary>
    /// When CommonModel reports that adaptation is needed, the five top-level panels get their
    /// pivots adjusted through CommonModel before anything else runs.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("AwardPanel").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("TaskPanel").GetComponent<RectTransform>());
        }
    }
    /// <summary>
    /// Binds the static child nodes, then requests the active-tab prefab. Everything that depends
    /// on that prefab is deferred to the load callback.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        Ptm = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();


        mMainLineShowNode = transform.Find("TaskPanel/TaskShowNode/MainLineTask").gameObject;
        
        mMainTaskBlackBG = transform.Find("TaskPanel/TaskShowNode/BG").gameObject;
         
        mAwardResourceContent = transform.Find("AwardPanel/ScrollList/ResourceContent").transform; 
        mAwardItemContent = transform.Find("AwardPanel/ScrollList/ItemContent").transform; 
        mScrollRect = transform.Find("TaskPanel/TaskShowNode/ScrollList").GetComponent<ScrollRect>();
        mMyScrollList = transform.Find("TaskPanel/TaskShowNode/ScrollList").GetComponent<MyScrollList>();
         
        mTaskContent = transform.Find("TaskPanel/TaskShowNode/ScrollList/Content").transform;
        mGoToBtn = GameUtils.GetChild<AorButton>(transform, "AwardPanel/GoToBtn", true);
        mGotoBtnWriting = GameUtils.GetChild<Text>(mGoToBtn.transform, "Writing", true);
        mEffectLayer = mGoToBtn.transform.Find("EffectLayer").gameObject;
         
        mCloseBtn = GameUtils.GetChild<AorButton>(transform, "TopPanel/CloseBtn", true);

        // ParticleHideController is added here once so the claim effect under the go-to button
        // follows the layer's active state.
        mEffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();

        mCloseBtn.onClick.AddListener(OnCloseClick );

        GetSpecialAward();
        // The callback may run after the view is gone. Unity's overloaded equality makes this ==
        // null true for a destroyed component, and in that case the loaded instance is destroyed
        // instead of being parented.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/TaskWindow/TaskWindow_ChestS", (obj) =>
        {
            if (obj == null)
                return;
            if (this == null)
            {
                FrameWork.FResourceRefKeeper mObj = obj as FrameWork.FResourceRefKeeper;
                GameObject.Destroy(mObj.gameObject);
                return;
            }

            Transform mRootTf = transform.Find("TaskPanel/TaskShowNode");
            FrameWork.FResourceRefKeeper mObjLoader = obj as FrameWork.FResourceRefKeeper;
            // false keeps the prefab's local layout rather than its world position when it is
            // attached under TaskShowNode.
            mObjLoader.transform.SetParent(mRootTf, false);
            mActiveShowNode = mObjLoader.gameObject;
            mActiveShowNode.SetActive(false);
            // Sibling index 1 places the active node right after the first child of TaskShowNode
            // in draw order.
            mActiveShowNode.transform.SetSiblingIndex(1);
            mCurrentIntergral = mActiveShowNode.transform.Find("LOGO/Writing").GetComponent<Text>();
            mIntegralProgress = mActiveShowNode.transform.Find("ProgressBar").GetComponent<ProgressBarHandler>();
            mInteralNum = mIntegralProgress.transform.Find("pgb_bg#/pgb_fillArea#/pgb_fill#/Writing").GetComponent<Text>();
            mAwardBoxContent = mActiveShowNode.transform.Find("AwardBoxContent").transform;
            mRefreshTime = mActiveShowNode.transform.Find("RefreshBG/RefreshTime").GetComponent<Text>();
            mAwardBoxItemPref = mActiveShowNode.transform.Find("ItemPref").gameObject;

            // These handlers are registered only once the prefab has loaded. OnDestroy removes
            // them unconditionally.
            YKApplication.Instance.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, RefreshPanelS);
            YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CloseTaskView, OnCloseEvent);


            // The first tab build happens here, which triggers the first OnTagChang and therefore
            // the first panel refresh.
            RefreshTapButton();
            this.mScrollRect.movementType = ScrollRect.MovementType.Elastic;
            // Starts the integral bar empty until RefreshActiveBoxList sets real values.
            mIntegralProgress.LoadedBytes = 0;

        });

    }

    /// <summary>
    /// Splits the config value on '+' and converts each piece with GameUtils.Str2Long. For example,
    /// "a+b+c" yields three entries in the original order.
    /// </summary>
    void GetSpecialAward()
    {
        mSpecialAddAward = new List<long>();
        string mScrollSpeed = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(53, null).value;
        string[] mScrollArr = mScrollSpeed.Split('+');
        for (int i = 0; i < mScrollArr.Length; i++)
        {
            mSpecialAddAward.Add(GameUtils.Str2Long(mScrollArr[i])) ;
        }
    }



    protected override void OnEnable()
    {
        base.OnEnable();
    }

    void OnHintBtn()
    {
        PopViewManager.Instance.ShowIntroductionView( Lang.get("DailyTaskHintInfo"));
    }

    void EnableElastic()
    { 
        mScrollRect.movementType = ScrollRect.MovementType.Elastic;
    }

    /// <summary>
    /// Handler for the global CloseTaskView event. The event arguments are ignored.
    /// </summary>
    void OnCloseEvent(params object[] _Args)
    {
        OnCloseClick();
    }

    void OnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.TaskWindow, null);
    }
   
    void RefreshTapBtnEvent(params object[] _Arsg)
    {
        RefreshTapButton();
    }

    /// <summary>
    /// Collects every TaskType that passes IsNeedShowTaskType, in enum declaration order, then
    /// removes and re-adds ActiveTask so it is always the last tab. The result here is MainTask
    /// followed by ActiveTask.
    /// </summary>
    void RefreshTapButton()
    {
        mAllShowTaskTypes.Clear();
        Array mAllType = System.Enum.GetValues(typeof(TaskType));
        for (int i = 0; i < mAllType.Length; i++)
        {
            TaskType mTaskType = (TaskType)mAllType.GetValue(i);
            if (IsNeedShowTaskType(mTaskType))
            {
                mAllShowTaskTypes.Add(mTaskType);
            }
        }

        mAllShowTaskTypes.Remove(TaskType.ActiveTask);
        mAllShowTaskTypes.Add(TaskType.ActiveTask);

        int mDefaultTag = 0;
        // mTagTypeIndex does not feed into the value passed to InitData, so the tab bar always
        // opens on tag 0.
        int mTagTypeIndex = mAllShowTaskTypes.FindIndex((type) => { return type == mSelectType; });
        if (mTagTypeIndex < 0)
        {
            mDefaultTag = 0;
        }
         
        // needInitCallBack makes PageTagManager call onTagInit for each created tag, which is
        // where click handling and red points are attached.
        Ptm.needInitCallBack = true;
        Ptm.IconAtlasPath = "Ui/TagIcon/TagIcon2_RGB";
        Ptm.OnInitTagCallback = onTagInit;
        Ptm.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
        Ptm.InitData(GetTagNameList(), GetTagIconList(TagState.UnSelect), GetTagIconList(TagState.Select), OnTagChang, null, new Vector2(0, -100), mDefaultTag, false, "Ui/TagIcon/TagIcon2_RGB");

        
    }

    /// <summary>
    /// Builds mResult with _FirstTaskType moved to the end, but returns the input list unchanged.
    /// No method shown here calls it.
    /// </summary>
    List<TaskType> TaksItemInTecComparer(List<TaskType> _SortTaskType , TaskType _FirstTaskType)
    {
        List<TaskType> mResult = new List<TaskType>();

        for (int i = 0; i < _SortTaskType.Count; i++)
        {
            if (_SortTaskType[i] != _FirstTaskType)
            {
                mResult.Add(_SortTaskType[i]);
            }
        }

        mResult.Add(_FirstTaskType);

        return _SortTaskType;
    }

    /// <summary>
    /// Runs once per tag. The red point is bound to the tag's task type, and the tag's click is
    /// replaced by a gate.
    /// </summary>
    void onTagInit(int index, GameObject obj)
    {
        TaskType mType = mAllShowTaskTypes[index];
        bool mOpen = TaskSystemModel.Inst.CheckTaskSystemIsOpenByTaskType(mType, false);
        RedPointPref mTip = GameUtils.GetChild<RedPointPref>(obj, "UnSelect/RedPointPref", true);
        mTip.InitTaskTip(mType);
        Ptm.SetTagEvent(index, () =>
        {
            // The open check is repeated on each click rather than reusing mOpen, so a system that
            // opens later becomes clickable without a rebuild. A closed tab makes a second call
            // with true and returns without switching tabs.
            bool openTab = TaskSystemModel.Inst.CheckTaskSystemIsOpenByTaskType(mType, false);
            if (openTab == false)
            {
                TaskSystemModel.Inst.CheckTaskSystemIsOpenByTaskType(mType, true);
                return;
            }
            Ptm.TagClick(index);
        });
    }
     
    /// <summary>
    /// A tab switch always resets the selection to the first task of the new list.
    /// </summary>
    void OnTagChang(int index, GameObject newobj, GameObject old)
    {
        
        mSelectType = mAllShowTaskTypes[index];
        mIndex = 0;
        RefreshPanelS();
    }

    /// <summary>
    /// Produces one icon name per tab for the requested state, in the same order as
    /// mAllShowTaskTypes, so names and icons line up by index.
    /// </summary>
    List<string> GetTagIconList(TagState state)
    {
        List<string> mTagList = new List<string>();

        for (int i = 0; i < mAllShowTaskTypes.Count; i++)
        {
            TaskType mTaskType = mAllShowTaskTypes[i];
            mTagList.Add(GameUtils.GetTagIconName(GetTagIcon(mTaskType), state));
        }

        return mTagList;
    }

    List<string> GetTagNameList()
    {
        List<string> mTagList = new List<string>();

        for (int i = 0; i < mAllShowTaskTypes.Count; i++)
        {
            TaskType mTaskType = mAllShowTaskTypes[i];
            mTagList.Add(GetTagName(mTaskType ));
        }

        return mTagList;
    }

    string GetTagName(TaskType _TaskType )
    {
        // The enum member name doubles as the localisation key for the tab label.
        return Lang.get(_TaskType.ToString());
    }

    /// <summary>
    /// Any type other than ActiveTask falls back to the MainTask icon.
    /// </summary>
    TagIconType GetTagIcon(TaskType _TaskType)
    {
        TagIconType mTag = TagIconType.MainTask;
        switch(_TaskType)
        { 
            case(TaskType.MainTask):
                mTag = TagIconType.MainTask;
            break;
            case(TaskType.ActiveTask):
                mTag = TagIconType.ActivityTask;
                break; 
        }
        return mTag;
    }

    bool IsNeedShowTaskType(TaskType _Type)
    { 
            return _Type == TaskType.MainTask || _Type == TaskType.ActiveTask ;
         
    }

    /// <summary>
    /// Writes the countdown to the next refresh into the active tab. The seconds come from
    /// GameUtils.GetSecondsToSpecDay(0, 0, 1) and are formatted as h:m:s. SwitchActiveTaskPanel
    /// runs it every second.
    /// </summary>
    void ActiveTaskRefrshTimer()
    {
        int mSecond = GameUtils.GetSecondsToSpecDay(0, 0 , 1);
        mRefreshTime.text = Lang.get("Task_RefreTime", GameUtils.ConvertSecondSTo_h_m_s(mSecond));
    }
   
    void RefreshPanelS(params object[] args)
    {
        RefreshTaskContent();
    }

    /// <summary>
    /// Main tasks hide claimed tasks and pin the highest TaskSortID first. Active tasks keep
    /// claimed ones, ask the model to include earlier-step tasks, and also rebuild the chest row.
    /// </summary>
    void RefreshTaskContent()
    {
        switch (mSelectType)
        {
            case (TaskType.MainTask):
                SwitchToMainTaskPanel();
                RefreshTaskPanel(true, true);
                break;
            case (TaskType.ActiveTask):
                SwitchActiveTaskPanel();
                RefreshTaskPanel(false, false , true);
                RefreshActiveBoxList();
                break; 
        }
    }

    /// <summary>
    /// Total and loaded are in integral points, and the label shows the raw current value.
    /// </summary>
    void RefreshProgress(float _TotalValue , float _CurrentValue)
    {
        mIntegralProgress.TotalBytes = _TotalValue;
        mIntegralProgress.LoadedBytes = _CurrentValue;
        mInteralNum.text = _CurrentValue.ToString();
    }

    //是否移除状态为领取并完成的任务 （比如主线需要移除。活跃不需要移除）
    //是否 是主线UI排序 （）

    void RefreshTaskPanel(bool _IsClearFinishAndGetAwardTask , bool _IsMainSort,bool _IsAddBeforeStepTask= false , bool _IsDailyTask = false)
    {
      
        // The list comes from the model already sorted for the type. The steps below only filter
        // or reorder it, in this order.
        List<TaskItemData> mShowItemData = TaskSystemModel.Inst.GetTypeSortedTaskList(mSelectType , _IsMainSort, _IsAddBeforeStepTask);
        if (_IsClearFinishAndGetAwardTask)
        {
            mShowItemData = ClearFinishAndGetAwardTask(mShowItemData);
        }
        if (_IsMainSort)
        {
            mShowItemData = TaksItemMainLineSort(mShowItemData);
        }
        
        if (_IsDailyTask)
        {
            mShowItemData = SortDailyTask(mShowItemData);
        }

            // Clamps a stale index. With 3 tasks and mIndex 5 it resets to 0. With an empty list
            // it becomes 0 and mSelectItemData is left as it was.
            mIndex = mShowItemData.Count <= mIndex ? 0 : mIndex;
            if (mShowItemData.Count > 0) mSelectItemData = mShowItemData[mIndex];

        // In the main tab the first task is shown in the fixed MainLineTask node, not in the
        // scroll list.
        if (mSelectType == TaskType.MainTask  &&mShowItemData.Count > 0 )
        {
            TaskItem mainLineTaskItem = mMainLineShowNode.GetComponent<TaskItem>();
            mainLineTaskItem.InitData(mShowItemData[0]) ;
            AorButton button = mainLineTaskItem.GetComponent<AorButton>();
            // Listeners are cleared first because this node is reused on every refresh, and old
            // closures would otherwise stack.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                mIndex = 0   ;
                mSelectItemData = mainLineTaskItem.mItemData;
                for (int i = 0; i < mMyScrollList.Items.Count; i++)
                {
                    if (mMyScrollList.Items[i] == null) continue;
                    mMyScrollList.Items[i].transform.Find("CheckMark").gameObject.SetActive(false);
                         
                }
                mainLineTaskItem.transform.Find("CheckMark").gameObject.SetActive(true);
                RefreshAwardContent();
            });
            if (mIndex == 0)
            {
                mainLineTaskItem.transform.Find("CheckMark").gameObject.SetActive(true);
            }
            else
            {
                mainLineTaskItem.transform.Find("CheckMark").gameObject.SetActive(false);
            }
        }

        // Main tab: the scroll list holds Count-1 rows because item 0 is pinned. Active tab: it
        // holds all Count rows.
        int initTaskIndex = mSelectType == TaskType.MainTask ? mShowItemData.Count - 1 : mShowItemData.Count;

        // String-based start and stop are paired so that a refresh arriving before the previous
        // coroutine has run cancels it.
        StopCoroutine("StartUpdateMyScrollList");
        StartCoroutine("StartUpdateMyScrollList", new object[] { mShowItemData, initTaskIndex });

        // When the list is empty this still draws mSelectItemData's rewards, and the next lines
        // then remove those icons.
        RefreshAwardContent();
        if (mShowItemData.Count == 0)
        {
            ClearChildren(mAwardResourceContent);
            ClearChildren(mAwardItemContent);
        }
        // Scrolls back to the top after every refresh.
        mScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Waits one frame, then hands MyScrollList a row count and a fill callback. The callback is
    /// invoked per visible row and may be reused for recycled rows.
    /// </summary>
    IEnumerator StartUpdateMyScrollList(object[] _PassData)
    {
        yield return null;
        List<TaskItemData> showItemData = (List<TaskItemData> )_PassData[0];
        int mTotalCount = (int)_PassData[1];
        mMyScrollList.StartUpdataDragInfo(mTotalCount, (Transform _Transform, int _Index) =>
        {
            TaskItem ItemScript = _Transform.GetComponent<TaskItem>();

            // Main tab rows are shifted by one past the pinned item. With 4 tasks, rows 0..2 show
            // tasks 1..3.
            int tempIndex = mSelectType == TaskType.MainTask ? (_Index + 1) : _Index;

            ItemScript.InitData(showItemData[tempIndex]);

            AorButton button = _Transform.GetComponent<AorButton>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                mIndex = tempIndex;
                mSelectItemData = ItemScript.mItemData;
                for (int i = 0; i < mMyScrollList.Items.Count; i++)
                {
                    if (mMyScrollList.Items[i] == null) continue;
                    // Exactly one row gets its check mark, compared by transform. The pinned
                    // main-line check mark is turned off next.
                    mMyScrollList.Items[i].transform.Find("CheckMark").gameObject.SetActive(_Transform == mMyScrollList.Items[i].transform);
                }
                mMainLineShowNode.transform.Find("CheckMark").gameObject.SetActive(false);
                RefreshAwardContent();
            });

            // Restores the check mark on a recycled row when it now shows the selected task.
            if (tempIndex == mIndex)
           {
               _Transform.Find("CheckMark").gameObject.SetActive(true);    
           }
           else
           {
               _Transform.Find("CheckMark").gameObject.SetActive(false);    
           }
           
        },"TSUprefabs/TaskWindow/TaskWindow_ItemPref");
    }

    /// <summary>
    /// Moves the task with the largest TaskSortID to the front and keeps the others in their
    /// original order. Ties go to the earliest one. Sort IDs [3, 7, 5] become [7, 3, 5].
    /// </summary>
    List<TaskItemData> TaksItemMainLineSort(List<TaskItemData> _SortTaskItemData)
    {
        if (_SortTaskItemData.Count == 0) return _SortTaskItemData;

        List<TaskItemData> mSortResult = new List<TaskItemData>();

        TaskItemData mResultTaskData = _SortTaskItemData[0];
        for (int i = 1; i < _SortTaskItemData.Count; i++)
        {
            if (mResultTaskData.BaseData.TaskSortID < _SortTaskItemData[i].BaseData.TaskSortID)
            {
                mResultTaskData = _SortTaskItemData[i];
            }
        }
        mSortResult.Add(mResultTaskData);

        for (int i = 0; i < _SortTaskItemData.Count; i++)
        {
            if (_SortTaskItemData[i] != mResultTaskData)
            {
                mSortResult.Add(_SortTaskItemData[i]);
            }
        }

        return mSortResult;
    }

    /// <summary>
    /// Rebuilds reward icons for mSelectItemData and then the button. It does nothing while no task
    /// has ever been selected.
    /// </summary>
    void RefreshAwardContent()
    { 
        if (mSelectItemData == null) return;
        ClearChildren(mAwardResourceContent);
        ClearChildren(mAwardItemContent);

        long[][] mAwardArr = TaskSystemModel.Inst.ParseAwardData(mSelectItemData.BaseData.rewardArr);

        List<ItemData> showItemData = BagManager.Inst.GetItemListForConfig(mAwardArr);
        for (int i = 0; i < showItemData.Count; i++)
        {
            // i is copied because the load callbacks run later, after the loop has finished.
            int tempIndex = i;
            ItemPref.LoadPref(_ItemPref => {
                // The icon may finish loading after the window is destroyed.
                if (this == null) return;
                ItemPref ItemPref = _ItemPref.GetComponent<ItemPref>();
                ItemPref.SetData(showItemData[tempIndex]);
                ItemPref.ShowName(true);
            }, mAwardItemContent, ItemPref.ItemPrefType.prop);
        }
        RefreshBtn();
    }

    /// <summary>
    /// Listeners are cleared first because each state adds its own click action. FinishAndGetAward
    /// adds none.
    /// </summary>
    void RefreshBtn()
    {
        mGoToBtn.onClick.RemoveAllListeners();
        switch (mSelectItemData.State)
        { 
            case(TaskState.FinishButNotAward):
                mGoToBtn.SetGrayWithInteractable(false);
                mGotoBtnWriting.text = Lang.get("Task_Get");
                // The claim effect is loaded from the pool once and then only toggled. A destroyed
                // view hands the loaded object straight back to Destroy.
                if (mEffectObject == null)
                {
                    AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/renwulingqu_effect/renwulingqu_effect", _ReturnObject =>
                    {
                        if (this == null)
                        {
                            Destroy(_ReturnObject);
                            return;
                        }
                        mEffectObject = _ReturnObject;
                        mEffectObject.transform.SetParent(mEffectLayer.transform, false);
                    });
                }
                else
                {
                    mEffectObject.SetActive(true);
                }
                mGoToBtn.onClick.AddListener(() =>
                {
                    // Claims by SID. On reply it plays sound config 31, shows the parsed awards
                    // and refreshes the panel so the claimed state and list update.
                    GameNetBase.getNet<TaskSystemNet>().OnGetReward(mSelectItemData.SID, (_ReturnAward) =>
                    {
                        GameAudioManager.Inst.PlaySoundWithConfigID(31);
                        ErlArray mAwardArr = _ReturnAward as ErlArray;
                        List<AwardData> mReturnAward = PlayerModel.Inst.ParseAward(mAwardArr);
                        GetAwardManager.Instance.ShowGetAwardWindow(mReturnAward);
                        RefreshPanelS();
                    });
                }); 
                break;
            case(TaskState.UnFinish):
                if (mEffectObject != null)
                {
                    mEffectObject.SetActive(false);
                }
                mGoToBtn.SetGrayWithInteractable(false);
                mGotoBtnWriting.text = Lang.get("Task_GoTo");
                mGoToBtn.onClick.AddListener(() =>
                {
                    // Runs the task's own navigation, then closes this window.
                    mSelectItemData.TaskGoTo();
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.TaskWindow , null);
                });
                break;
            case(TaskState.FinishAndGetAward):
                if (mEffectObject != null)
                {
                    mEffectObject.SetActive(false);
                }
                // Passes true here, unlike the two other states, so the button's gray/interactable
                // handling differs for already-claimed tasks.
                mGoToBtn.SetGrayWithInteractable(true);
                mGotoBtnWriting.text = Lang.get("Task_HasGet");
                break; 
        }
    }
     
    /// <summary>
    /// Each panel switch removes the active countdown timer first, so the timer runs only while the
    /// active tab is shown.
    /// </summary>
    void SwitchToMainTaskPanel()
    {
        TimerManager.RemoveTimer(ActiveTaskRefrshTimer);
        mActiveShowNode.SetActive(false);
        mMainLineShowNode.SetActive(true);
        mMainTaskBlackBG.SetActive(true);
    }

    /// <summary>
    /// No method shown here calls this.
    /// </summary>
    void SwitchToDailyTaskPanel()
    {
        TimerManager.RemoveTimer(ActiveTaskRefrshTimer);
        mActiveShowNode.SetActive(false);
        mMainLineShowNode.SetActive(false);
        mMainTaskBlackBG.SetActive(false);
    }

    void SwitchActiveTaskPanel()
    {
        // Remove, run once, then add. The label is filled immediately, and repeated switches never
        // register the timer twice.
        TimerManager.RemoveTimer(ActiveTaskRefrshTimer);
        ActiveTaskRefrshTimer();
        TimerManager.AddTimer(1f, ActiveTaskRefrshTimer );
        mActiveShowNode.SetActive(true);
        mMainLineShowNode.SetActive(false);
        mMainTaskBlackBG.SetActive(true);
    }

    /// <summary>
    /// Rebuilds one chest per entry of IntegralArr, numbered from 1. The bar uses the config's
    /// AllValue as its total and the model's current integral as progress.
    /// </summary>
    void RefreshActiveBoxList()
    {
        ClearChildren(mAwardBoxContent);
        TaskAwardBoxConfig mTaskBoxData = TaskSystemModel.Inst.CurrentAwardBoxData  ;
        int mCurrentIntegralNum = TaskSystemModel.Inst.GetCurrentIntegral();
        RefreshProgress(mTaskBoxData.AllValue, mCurrentIntegralNum );
        mCurrentIntergral.text = Lang.get("Task_CurrentIntegral", mCurrentIntegralNum);
        for (int i =0 ;i < mTaskBoxData.IntegralArr.Length;i++)
        {
            // The template node comes from the loaded prefab and is instantiated under the content
            // for each chest.
            GameObject mItemGo = GameUtils.addChild(mAwardBoxItemPref, mAwardBoxContent,true);
            TaskAwardBoxItem mBoxItem = mItemGo.GetComponent<TaskAwardBoxItem>();
            mBoxItem.InitData(i + 1, transform);
        }
    }
    /// <summary>
    /// Builds a new list without claimed tasks and leaves the source list untouched.
    /// </summary>
    List<TaskItemData> ClearFinishAndGetAwardTask(List<TaskItemData> _SourceData)
    {
        List<TaskItemData> mResult = new List<TaskItemData>();

        for (int i = 0; i < _SourceData.Count; i++)
        {
            if (_SourceData[i].State != TaskState.FinishAndGetAward)
            {
                mResult.Add(_SourceData[i]);
            }
        }

        return mResult;
    }

    /// <summary>
    /// Sorts in place and returns the same list instance.
    /// </summary>
    List<TaskItemData> SortDailyTask(List<TaskItemData> _SourceData)
    {
        _SourceData.Sort(DailyTaskSortComparer);


        return _SourceData;
    }

    /// <summary>
    /// Orders by higher SortId first, then by tasks where IsInOfflinne is true, then by lower
    /// TaskSortID. Equal on all three gives 0. For example, SortId 2 goes before SortId 1
    /// regardless of the other keys.
    /// </summary>
    int DailyTaskSortComparer(TaskItemData a, TaskItemData b)
    {
        int mResult = 0;
        //先按照sortID排序
        if (a.SortId > b.SortId) mResult = -1;
        else if (a.SortId < b.SortId) mResult = 1;


        //再按照离线伙伴排序
        else if (a.IsInOfflinne() && !b.IsInOfflinne()) mResult = -1;
        else if (!a.IsInOfflinne() && b.IsInOfflinne()) mResult = 1;

        //再按照界面顺序排序
        else if (a.BaseData.TaskSortID > b.BaseData.TaskSortID) mResult = 1;
        else if (a.BaseData.TaskSortID < b.BaseData.TaskSortID) mResult = -1;

        return mResult;

    }
    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so childCount stays constant and
    /// indexing by i reaches every child.
    /// </summary>
    void ClearChildren(Transform _Parent)
    {
        for (int i = 0; i < _Parent.childCount; i++)
        {
            Destroy(_Parent.GetChild(i).gameObject);
        }
    }


    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Removes both timers, the pending list coroutine and the two global events, so no callback
    /// reaches the destroyed view through them.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(ActiveTaskRefrshTimer);
        StopCoroutine("StartUpdateMyScrollList");
        TimerManager.RemoveTimer(EnableElastic);
        YKApplication.Instance.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, RefreshPanelS);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CloseTaskView, OnCloseEvent);
    }
}
