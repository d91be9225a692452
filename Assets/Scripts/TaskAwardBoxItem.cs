/*
 * Represents one reward box in the task box strip, indexed from 1 into the model's
 * CurrentAwardBoxData arrays. InitData reads the box state and required points, queues the box's
 * reward items into a hidden preview list, and shows the matching hint and effect. A click claims
 * the box when it can be claimed, opens the preview when it cannot, and is ignored once the box is
 * claimed; the preview closes on its own click and returns under this box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;

public class TaskAwardBoxItem : MonoSwitch
{
    private AorButton mGetBtn;
    private Text mNeedIntegral;
    /// <summary>
    /// Box index starting at 1; InitData subtracts one to read IntegralArr and AwardBoxArr.
    /// </summary>
    private int mIndex;
    private TaskAwardBoxState mBoxState;

    private GameObject mCanGetAwardHint;
    private Transform mEffectLayer;
    private GameObject mCanTGetAwardHint;
    private GameObject mHasGetAwardHint;

    private AorButton mRewardRoot;
    private Transform mRewardItemContent;
    /// <summary>
    /// Transform supplied to InitData; the preview is moved under it while open.
    /// </summary>
    private Transform mParent;

    public override void OnAwake()
    {
        base.OnAwake();

        mGetBtn = transform.GetComponent<AorButton>();
        mNeedIntegral = transform.Find("Integral/Writing").GetComponent<Text>();
        mCanGetAwardHint = transform.Find("CanGetAwardHint").gameObject;
        mCanTGetAwardHint = transform.Find("CanTGetAwardHint").gameObject;
        mHasGetAwardHint = transform.Find("HasGetAwardHint").gameObject;

        mEffectLayer = transform.Find("EffectLayer").transform;
        mRewardRoot = transform.Find("RewardRoot").GetComponent<AorButton>();
        mRewardItemContent = mRewardRoot.transform.Find("ScrollRect/Content");

        mGetBtn.onClick.AddListener(OnGetBtnClick);
    }

    protected override void Initialization()
    {
        base.Initialization();

        // The preview starts hidden and is shown only from OnGetBtnClick.
        mRewardRoot.gameObject.SetActive(false);

        mRewardRoot.onClick.AddListener(() =>
        {
            mRewardRoot.gameObject.SetActive(false);
            // Moving the preview back under the box undoes the reparenting done when it opened.
            mRewardRoot.transform.SetParent(transform);
        });

        mEffectLayer.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();
    }

    #region UI事件Handle

    private void OnGetBtnClick()
    {
        switch (mBoxState)
        {
            case TaskAwardBoxState.CanGetAward:
                // On success the box is marked claimed locally and in the model's GetBoxRewardList
                // before RefreshTaskModel is dispatched; this handler does not redraw the hints
                // itself, it only makes later clicks fall into HasGetAward.
                GameNetBase.getNet<TaskSystemNet>().OnGetBoxReward(mIndex, (object _ReturnAward) =>
                {
                    ErlArray erlArray = _ReturnAward as ErlArray;
                    List<AwardData> awardData = PlayerModel.Inst.ParseAward(erlArray, 2);
                    GetAwardManager.Instance.ShowGetAwardWindow(awardData);
                    mBoxState = TaskAwardBoxState.HasGetAward;
                    TaskSystemModel.Inst.GetBoxRewardList.Add(mIndex);
                    YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                });
                break;
            case TaskAwardBoxState.CanTGetAward:
                mRewardRoot.gameObject.SetActive(true);
                mRewardRoot.transform.SetParent(mParent);
                break;
            case TaskAwardBoxState.HasGetAward:
                break;
        }
    }

    #endregion

    #region UI显示刷新

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="_BoxIndex"></param>
    /// <param name="_Parent"></param>
    public void InitData(int _BoxIndex, Transform _Parent)
    {
        mIndex = _BoxIndex;
        mParent = _Parent;
        mBoxState = TaskSystemModel.Inst.GetAwardBoxState(mIndex);
        // Box 1 reads element 0 of each array, so mIndex must be at least 1 and within both array
        // lengths.
        mNeedIntegral.text = TaskSystemModel.Inst.CurrentAwardBoxData.IntegralArr[mIndex - 1].ToString();

        string[] awardArr = TaskSystemModel.Inst.CurrentAwardBoxData.AwardBoxArr[mIndex - 1];
        for (int i = 0; i < awardArr.Length; i++)
        {
            // Each entry has the form "id:count", e.g. "2001:3" gives item id 2001 with count 3;
            // an entry without a colon, or with non-numeric parts, throws.
            string[] awardStr = awardArr[i].Split(':');
            ItemData curItemdata = ItemData.GetNewItemData(long.Parse(awardStr[0]), null, int.Parse(awardStr[1]));

            ItemPref.LoadPref((GameObject _award) =>
            {
                // If the box is destroyed before the load finishes, the loaded item is destroyed
                // instead of filled.
                if (null == this)
                {
                    if (null != _award)
                    {
                        GameObject.Destroy(_award);
                    }

                }
                else
                {
                    ItemPref ipref = _award.GetComponent<ItemPref>();
                    ipref.SetData(curItemdata);
                    ipref.ShowName(false);
                    _award.SetActive(true);
                    // Preview items are shown without names and scaled to 0.8.
                    _award.transform.localScale = Vector3.one * 0.8f;
                }
            }, mRewardItemContent, ItemPref.ItemPrefType.prop);
        }

        RefreshBoxStateHint();
    }

    /// <summary>
    /// 刷新宝箱状态提示
    /// </summary>
    private void RefreshBoxStateHint()
    {
        // Exactly one of the three hints is active for each of the three states.
        mCanGetAwardHint.SetActive(mBoxState == TaskAwardBoxState.CanGetAward);
        mCanTGetAwardHint.SetActive(mBoxState == TaskAwardBoxState.CanTGetAward);
        mHasGetAwardHint.SetActive(mBoxState == TaskAwardBoxState.HasGetAward);

        // Boxes that can be claimed get a pooled effect under the effect layer; every other state
        // clears that layer, removing any effect left from an earlier claimable state.
        if (mBoxState == TaskAwardBoxState.CanGetAward)
        {
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/baoxiang_effect/baoxiang_effect",
                (GameObject _ReturnObject) =>
                {
                    if (this == null)
                    {
                        GameObject.Destroy(_ReturnObject);
                        return;
                    }
                    _ReturnObject.transform.SetParent(mEffectLayer, false);
                });
        }
        else
        {
            GameUtils.ClearChildren(mEffectLayer);
        }
    }

    #endregion

}
