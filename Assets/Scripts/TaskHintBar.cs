/*
 * Keeps a single hint bar in sync with the main task line. On each RefreshView event, and once at
 * initialization, it drops claimed main tasks, moves the one with the highest TaskSortID to the
 * front and picks the task to show; when none are left, the bar hides itself. The chosen task sets
 * the icon, the description, the completion effect and the button, which either jumps to the task
 * or claims its reward. The event is subscribed in OnAwake and removed in OnDestroy, so a hidden
 * bar still hears refreshes and can show itself again.
 */
using kernel.sdo.thriftservice.ttypes;
using LuaInterface;
using System.Collections.Generic;
using Youkia;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;

public class TaskHintBar : MonoSwitch
{
    private AorImage mTaskIcon;
    private UnityEngine.Transform mEffectLayer;
    private UnityEngine.GameObject mFinishAndNoAwardEffect;
    private UnityEngine.UI.Text mDescription;
    private AorButton mGoToBtn;
    /// <summary>
    /// Mirrors gameObject.activeSelf so OnBarShow and OnBarHide call SetActive only when the state
    /// actually changes.
    /// </summary>
    private bool mIsShow;
    private UnityEngine.RectTransform mRectTransform;
    private UnityEngine.GameObject mGoToIcon;
    private UnityEngine.GameObject mGetAwardIcon;
    /// <summary>
    /// Set on each refresh; the asynchronous effect load reads it again to drop an effect that is
    /// no longer wanted.
    /// </summary>
    private bool IsNeedEffect = false;

    public override void OnAwake()
    {
        base.OnAwake();

        mTaskIcon = transform.Find("Icon/InnerIcon").GetComponent<AorImage>();
        mEffectLayer = mTaskIcon.transform.Find("EffectLayer");
        mDescription = transform.Find("Description").GetComponent<UnityEngine.UI.Text>();
        mGoToBtn = transform.Find("GotoBtn").GetComponent<AorButton>();
        mGoToIcon = mGoToBtn.transform.Find("GoToIcon").gameObject;
        mGetAwardIcon = mGoToBtn.transform.Find("GetAwardIcon").gameObject;
        mRectTransform = this.transform.GetComponent<UnityEngine.RectTransform>();
        mIsShow = gameObject.activeSelf;

        mEffectLayer.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();

        // Subscribing in OnAwake rather than Initialization keeps the handler registered while
        // OnBarHide has the bar deactivated.
        YKApplication.Instance.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, RefreshStateEvent);
    }

    protected override void Initialization()
    {
        base.Initialization();

        RefreshState();
    }

    private void RefreshStateEvent(params object[] args)
    {
        RefreshState();
    }

    /// <summary>
    /// 刷新状态
    /// </summary>
    private void RefreshState()
    {
        List<TaskItemData> taskItemDatas = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.MainTask);

        //去除结束并得到当地奖励的任务
        taskItemDatas = ClearFinishAndGetAwardTask(taskItemDatas);

        taskItemDatas = TaksItemMainLineSort(taskItemDatas);

        if (taskItemDatas.Count == 0)
        {
            OnBarHide();
            return;
        }

        TaskItemData showItemData = taskItemDatas[0];
        // A finished but unclaimed task wins over an unfinished front task only when it sits
        // second; e.g. [UnFinish, FinishButNotAward, ...] shows the second task, while [UnFinish,
        // UnFinish, FinishButNotAward] still shows the first.
        if (taskItemDatas[0].State == TaskState.UnFinish && taskItemDatas.Count >= 2)
        {
            if (taskItemDatas[1].State == TaskState.FinishButNotAward)
            {
                showItemData = taskItemDatas[1];
            }
        }


        mTaskIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", showItemData.BaseData.TaskIcon, null, "Ui/TagIcon/TagIcon4");

        // 是否需要特效
        IsNeedEffect = showItemData.State == TaskState.FinishButNotAward;

        // 显示或隐藏
        OnBarShow();

        if (IsNeedEffect)
        {
            if (mFinishAndNoAwardEffect == null)
            {
                AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhuchengwancheng_effect/zhuchengwancheng_effect",
                    (UnityEngine.GameObject _ReturnObject) =>
                    {
                        // Discards the loaded effect if the bar was destroyed, if another load has
                        // already filled the field, or if a later refresh no longer needs the
                        // effect.
                        if (this == null || mFinishAndNoAwardEffect != null || IsNeedEffect == false)
                        {
                            UnityEngine.Object.Destroy(_ReturnObject);
                            return;
                        }
                        mFinishAndNoAwardEffect = _ReturnObject;
                        mFinishAndNoAwardEffect.transform.SetParent(mEffectLayer, false);
                    });
            }
            else
            {
                mFinishAndNoAwardEffect.SetActive(true);
            }
        }
        else
        {
            if (mFinishAndNoAwardEffect != null)
            {
                // When not needed the effect is destroyed rather than hidden; Unity's null check
                // then treats the field as empty, so a later FinishButNotAward state loads a new
                // one.
                UnityEngine.Object.Destroy(mFinishAndNoAwardEffect);
            }
        }

        mDescription.text = showItemData.BaseData.TaskDescription;


        // Old listeners are removed because each refresh attaches a new closure over the current
        // showItemData.
        mGoToBtn.onClick.RemoveAllListeners();
        if (showItemData.State == TaskState.UnFinish)
        {
            mGoToBtn.onClick.AddListener(() =>
            {
                showItemData.TaskGoTo();
            });
        }
        else
        {
            // Every state other than UnFinish reaches this branch, so the button sends a reward
            // claim and then redraws the bar directly from the response.
            mGoToBtn.onClick.AddListener(() =>
            {
                GameNetBase.getNet<TaskSystemNet>().OnGetReward((int)showItemData.SID, (object _ReturnAward) =>
                {
                    ErlArray erlArray = _ReturnAward as ErlArray;
                    List<AwardData> awardData = PlayerModel.Inst.ParseAward(erlArray, 2);
                    GetAwardManager.Instance.ShowGetAwardWindow(awardData);
                    RefreshState();
                });
            });
        }

        // Each icon is active only in its own state, so any other state shows neither.
        mGoToIcon.SetActive(showItemData.State == TaskState.UnFinish);
        mGetAwardIcon.SetActive(showItemData.State == TaskState.FinishButNotAward);
    }

    private void OnBarShow()
    {
        if (!mIsShow) { 
            mIsShow = !mIsShow;
            gameObject.SetActive(true);
        }
    }

    private void OnBarHide()
    {
        if (mIsShow)
        {
            mIsShow = !mIsShow;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps tasks in their original order and drops only the FinishAndGetAward ones.
    /// </summary>
    private List<TaskItemData> ClearFinishAndGetAwardTask(List<TaskItemData> _SourceData)
    {
        List<TaskItemData> ReturnData = new List<TaskItemData>();
        for (int i = 0; i < _SourceData.Count; i++)
        {
            if (_SourceData[i].State != TaskState.FinishAndGetAward)
            {
                ReturnData.Add(_SourceData[i]);
            }
        }
        return ReturnData;
    }

    /// <summary>
    /// Moves the first task with the largest TaskSortID to the front and keeps the rest in their
    /// original order, so ties keep the earliest; e.g. sort IDs [3, 7, 5, 7] become [7 (the first),
    /// 3, 5, 7].
    /// </summary>
    private List<TaskItemData> TaksItemMainLineSort(List<TaskItemData> _SortTaskItemData)
    {
        if (_SortTaskItemData.Count == 0)
        {
            return _SortTaskItemData;
        }

        List<TaskItemData> RetrunList = new List<TaskItemData>();
        TaskItemData MaxSortItemData = _SortTaskItemData[0];
        for (int i = 1; i < _SortTaskItemData.Count; i++)
        {
            if (MaxSortItemData.BaseData.TaskSortID < _SortTaskItemData[i].BaseData.TaskSortID)
            {
                MaxSortItemData = _SortTaskItemData[i];
            }
        }

        RetrunList.Add(MaxSortItemData);

        for (int i = 0; i < _SortTaskItemData.Count; i++)
        {
            if (_SortTaskItemData[i] != MaxSortItemData)
            {
                RetrunList.Add(_SortTaskItemData[i]);
            }
        }
        return RetrunList;
    }

    /// <summary>
    /// Moves every task whose BaseData.id is 70004 to the front; because each match is inserted at
    /// index 0, several matches end up in reverse order.
    /// </summary>
    private List<TaskItemData> TaksItemInTecComparer(List<TaskItemData> _SortTaskItemData)
    {
        List<TaskItemData> RetrunData = new List<TaskItemData>();
        for (int i = 0; i < _SortTaskItemData.Count; i++)
        {
            if (_SortTaskItemData[i].BaseData.id == 70004)
            {
                RetrunData.Insert(0, _SortTaskItemData[i]);
            }
            else
            {
                RetrunData.Add(_SortTaskItemData[i]);
            }
        }

        return RetrunData;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Must remove the same delegate that OnAwake added.
        YKApplication.Instance.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, RefreshStateEvent);
    }
}
