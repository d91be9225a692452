/*
 * Builds the SociatyTask window: one toggle item per task, and for the selected task its reward
 * items and a single action button. Initialization draws the panel once and then subscribes to the
 * global RefreshView event, so every task change rebuilds the whole list; OnDestroy removes both
 * subscriptions. Switching a toggle on stores its task in mSelectItemData, which
 * RefreshAwardContent and RefreshBtn both read, so those two only make sense after a selection.
 * Depending on the task's state, the button claims the reward, jumps to the task, or does nothing.
 */
using System.Collections.Generic;
using Aor.Game.Tools;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;

public class SociatyTaskWindow : GuiTreeController
{
    private Transform mTaskContent;
    private GameObject mTaskItemPref;

    private Transform mAwardItemContent;
    private Transform mAwardResourceContent;

    private GameObject mAwardResourceItemPref;

    private AorButton mGoToBtn;
    private Text mGotoBtnWriting;
    private GameObject mEffectLayer;
    private GameObject mEffectObject;
    private GameObject mGoToBtn_RedPoint;
    private AorButton mCloseBtn;

    /// <summary>
    /// Task whose toggle was last switched on; it stays set across rebuilds, including when a
    /// rebuilt list is empty.
    /// </summary>
    private TaskItemData mSelectItemData;

    public override void OnAwake()
    {

        base.OnAwake();

        //是否需要适配
        if (CommonModel.Inst.IsNeedAdapter)
        {
            // Only when the device needs adapting, each of the five top-level panels is passed to
            // SetFakeCenterPiovot before the child lookups below.
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("AwardPanel").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("TaskPanel").GetComponent<RectTransform>());
        }

        //奖励资源的Content部分
        mAwardResourceContent = transform.Find("AwardPanel/ScrollList/ResourceContent").transform;
        mAwardResourceItemPref = transform.Find("AwardPanel/ScrollList/ItemPref").gameObject;

        //奖励物品的Content部分
        mAwardItemContent = transform.Find("AwardPanel/ScrollList/ItemContent").transform;

        //任务的Content部分
        mTaskContent = transform.Find("TaskPanel/TaskShowNode/ScrollList/Content").transform;
        mTaskItemPref = transform.Find("TaskPanel/TaskShowNode/ScrollList/ItemPref").gameObject;

        //公会任务面板右下按钮
        mGoToBtn = transform.Find("AwardPanel/GoToBtn").GetComponent<AorButton>();
        mGotoBtnWriting = mGoToBtn.transform.Find("Writing").GetComponent<Text>();
        mEffectLayer = mGoToBtn.transform.Find("EffectLayer").gameObject;

        //关闭按钮
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        mEffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();

        //关闭按钮关闭
        mCloseBtn.onClick.AddListener(OnCloseClick);
        mGoToBtn_RedPoint = GameUtils.GetChild(this.gameObject, "AwardPanel/GoToBtn/RedPointPref");

        // Draws once before subscribing; from then on every TaskChangeEvent.RefreshView rebuilds
        // the list through RefreshPanelS.
        RefreshPanelS();

        //添加刷新界面事件
        YKApplication.Instance.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, RefreshPanelS);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CloseSociatyTaskView, OnCloseEvent);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    private void OnCloseEvent(params object[] _Args)
    {
        OnCloseClick();
    }

    private void OnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyTaskWindow);
    }

    #region UI显示刷新

    /// <summary>
    /// Has the global event callback signature, so it can be registered as a handler and also
    /// called directly after a reward claim.
    /// </summary>
    private void RefreshPanelS(params object[] args)
    {
        RefreshTaskContent();
    }
    
    //刷新任务内容
    private void RefreshTaskContent()
    {
        // Default view: claimed tasks are kept in the list, and the main sort order is requested
        // from the model.
        RefreshTaskPanel(false, true);
    }

    /// <summary>
    /// 刷新任务面板
    /// </summary>
    private void RefreshTaskPanel(bool _IsClearFinishAndGetAwardTask, bool _IsMainSort, bool _IsAddBeforeStepTask = false)
    {
        ClearChildren(mTaskContent);
        var taskItemDatas = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.SociatyTask, _IsMainSort, _IsAddBeforeStepTask);

        //去除结束并得到当地奖励的任务
        if (_IsClearFinishAndGetAwardTask)
        {
            taskItemDatas = ClearFinishAndGetAwardTask(taskItemDatas);
        }

        for (int i = 0; i < taskItemDatas.Count; i++)
        {
            GameObject itempref = GameUtils.addChild(mTaskItemPref, mTaskContent);
            var itemScript = itempref.GetComponent<TaskItem>();
            itemScript.InitData(taskItemDatas[i]);

            Toggle toggle = itempref.GetComponent<Toggle>();
            // The lambda captures this iteration's itemScript; only the switch-on edge reacts, so
            // turning a toggle off leaves the selection and the award panel as they were.
            toggle.onValueChanged.AddListener((bool IsSelectThis) =>
            {
                if (IsSelectThis)
                {
                    mSelectItemData = itemScript.mItemData;
                    RefreshAwardContent();
                }
            });
            // Turning the first toggle on selects the top task and fills the award panel through
            // the listener above, provided the value actually changes.
            if (i == 0)
            {
                toggle.isOn = true;
            }
        }
        //如果当前项都没有数据
        if (taskItemDatas.Count == 0)
        {
            // With no tasks, no toggle listener runs, so the award area and the red point are
            // cleared here instead; mSelectItemData keeps its previous value.
            ClearChildren(mAwardResourceContent);
            ClearChildren(mAwardItemContent);

            mGoToBtn_RedPoint.SetActive(false);
        }
    }

    /// <summary>
    /// 刷新奖励内容
    /// </summary>
    private void RefreshAwardContent()
    {
        // Guards against being reached before any toggle has selected a task.
        if (mSelectItemData == null)
        {
            return;
        }
        ClearChildren(mAwardResourceContent);
        ClearChildren(mAwardItemContent);

        // The task's reward config is parsed into a jagged array and converted to ItemData, then
        // one ItemPref is loaded asynchronously for each item.
        long[][] awardArr = TaskSystemModel.Inst.ParseAwardData(mSelectItemData.BaseData.rewardArr);
        List<ItemData> showItemData = BagManager.Inst.GetItemListForConfig(awardArr, 1);

        for (int i = 0; i < showItemData.Count; i++)
        {
            // Copies the loop index so each asynchronous callback reads its own item rather than
            // the final value of i.
            var tempIndex = i;
            ItemPref.LoadPref((GameObject _ItemPref) =>
            {
                // Unity's null comparison is true once this window has been destroyed, so item
                // loads that arrive late are ignored.
                if (this == null)
                {
                    return;
                }

                var itempref = _ItemPref.GetComponent<ItemPref>();
                itempref.SetData(showItemData[tempIndex]);
                itempref.ShowName(true);

            }, mAwardItemContent, ItemPref.ItemPrefType.prop);
        }


        // Runs as soon as the item loads are queued, not after they finish, because the button
        // depends only on the task state.
        RefreshBtn();
    }

    private void RefreshBtn()
    {
        // Listeners are cleared first because this runs on every selection and rebuild; otherwise
        // clicks would stack handlers from earlier tasks.
        mGoToBtn.onClick.RemoveAllListeners();
        switch (mSelectItemData.State)
        {
            case TaskState.FinishButNotAward:
                mGoToBtn.SetGrayWithInteractable(false);
                mGotoBtnWriting.text = Lang.get("Task_Get");

                // The claim effect is loaded once and kept in mEffectObject; later refreshes only
                // reactivate it, and the other states deactivate it rather than destroy it.
                if (mEffectObject == null)
                {
                    AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/renwulingqu_effect/renwulingqu_effect",
                        (GameObject _ReturnObject) =>
                        {
                            // If the window was destroyed while the effect was loading, the pooled
                            // object is destroyed instead of being attached.
                            if (this == null)
                            {
                                GameObject.Destroy(_ReturnObject);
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
                mGoToBtn_RedPoint.gameObject.SetActive(true);
                mGoToBtn.onClick.AddListener(() =>
                {
                    // mSelectItemData is read at click time, so the claim goes to whichever task
                    // is selected then; the response is parsed and shown, and the whole panel is
                    // rebuilt so the task's new state reaches the list and the button.
                    GameNetBase.getNet<TaskSystemNet>().OnGetReward((int)mSelectItemData.SID, (object _ReturnAward) =>
                    {
                        ErlArray erlArray = _ReturnAward as ErlArray;
                        List<AwardData> awardData = PlayerModel.Inst.ParseAward(erlArray, 2);
                        GetAwardManager.Instance.ShowGetAwardWindow(awardData);
                        RefreshPanelS();
                    });
                });
                break;
            case TaskState.UnFinish:
                if (mEffectObject != null)
                {
                    mEffectObject.SetActive(false);
                }
                mGoToBtn.SetGrayWithInteractable(false);
                mGotoBtnWriting.text = Lang.get("Task_GoTo");
                mGoToBtn_RedPoint.gameObject.SetActive(false);
                mGoToBtn.onClick.AddListener(() =>{
                    mSelectItemData.TaskGoTo();
                });
                break;
            case TaskState.FinishAndGetAward:
                if (mEffectObject != null)
                {
                    mEffectObject.SetActive(false);
                }
                // Claimed tasks pass true to SetGrayWithInteractable, unlike the other two states,
                // and get no click listener, so the button does nothing.
                mGoToBtn.SetGrayWithInteractable(true);
                mGotoBtnWriting.text = Lang.get("Task_HasGet");
                mGoToBtn_RedPoint.gameObject.SetActive(false);
                break;
        }
    }

    #endregion

    #region 基础函数

    /// <summary>
    /// Keeps tasks in their original order and drops only those whose reward has been claimed; e.g.
    /// states [UnFinish, FinishAndGetAward, FinishButNotAward] become [UnFinish,
    /// FinishButNotAward].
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
    /// Destroying children inside this loop works because Destroy only takes effect at the end of
    /// the frame, so childCount and the indices stay fixed; new items added in the same frame sit
    /// beside the old ones until then.
    /// </summary>
    private void ClearChildren(Transform _Parent)
    {
        for (int i = 0; i < _Parent.childCount; i++)
        {
            Destroy(_Parent.GetChild(i).gameObject);
        }
    }

    #endregion

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removal must use the same method groups registered in Initialization, or the global
        // event would keep calling into a destroyed window.
        YKApplication.Instance.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, RefreshPanelS);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CloseSociatyTaskView, OnCloseEvent);
    }
}
