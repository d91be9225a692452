/*
 * Renders one tier row of a single-recharge activity: a description with the tier's RMB amount, a
 * usage counter, a button whose mode depends on the tier's ItemState, and a scrolling list of
 * preview rewards. The owning window calls InitView, which uses child references cached in Awake,
 * so Awake must run first. A claim goes through ActivityNet, updates the tier's counters locally,
 * then calls InitView again to redraw the row.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;
public class RechargeOneActivityItem : MonoBehaviour
{
    MyScrollList m_MyScrollList;
    Text m_desc;
    Text m_stateText;
    AorButton m_btn;
    AorImage m_imgBtn;
    OneRechargeActivityWindow m_RechargeActivityWindow;
    ActivityOneRecharge m_activity;
    OneActivityRechargeData m_currentData;
    Transform m_Transform;
    void Awake()
    {
        m_Transform = this.transform;
        m_desc = m_Transform.Find("Desc").GetComponent<Text>();
        m_stateText = m_Transform.Find("stateBack/Text").GetComponent<Text>();
        m_btn = m_Transform.Find("btn").GetComponent<AorButton>();
        m_imgBtn = m_btn.GetComponent<AorImage>();
        m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
    }

    public void InitView(ActivityOneRecharge activity, OneActivityRechargeData data, OneRechargeActivityWindow _RechargeActivityWindow)
    {
        m_RechargeActivityWindow = _RechargeActivityWindow;
        m_activity = activity;
        m_currentData = data;
        m_desc.supportRichText = true;
        m_desc.text = Lang.get("RechargeOneActivityItem_1") + ColorTools.HandlerTextAddColor(new Color(0xe6 / 255f, 0xc3 / 255f, 0x66 / 255f), data.RMB + Lang.get("Res_Rmb"));
        // Once the count is reached or exceeded, the counter is clamped to AllCount/AllCount
        // without the green tag. For example, CurrentCount 5 with AllCount 3 shows 3/3, while 1 of
        // 3 shows a green 1/3.
        if (data.CurrentCount < data.AllCount)
            m_stateText.text = string.Format("{0}：<color=#7fb05e>{1}/{2}</color>",Lang.get("Common_Time"), data.CurrentCount, data.AllCount);
        else
            m_stateText.text = string.Format("{0}：{1}/{2}", Lang.get("Common_Time"), data.AllCount, data.AllCount);

        // ItemState picks the button mode below: 1 opens the recharge guide, 0 sends a claim, and
        // 2 grays the button and clears its listeners.
        m_btn.SetGray(2 == data.ItemState);
        Text m_btnText = m_btn.transform.Find("Text").GetComponent<Text>();
        if (1 == data.ItemState)
        {
            m_btnText.text = Lang.get("EveryDayRechargeActivityWindow_1");
            m_imgBtn.LoadImage("Ui/Activity/Activity2_RGB", "btn_3");
            GameUtils.JustAddOneButtonEvent(m_btn, () =>
            {
                FunctionGuide.Instance.GuideRecharge(false);
            });

        }
        else if (data.ItemState == 0)
        {
            m_btnText.text = Lang.get("Task_Get");
            m_imgBtn.LoadImage("Ui/Activity/Activity2_RGB", "btn_4");
            GameUtils.JustAddOneButtonEvent(m_btn, () =>
            {
                GameNetBase.getNet<ActivityNet>().Get(m_activity.sid, data.Sid, 0, (ErlArray erlArray) =>
                 {
                     // State is recomputed after each claim: 2 when every claim is used, 0 when
                     // recharges remain unclaimed, otherwise 1. For example, with AllCount 3,
                     // CurrentCount 2 and GotTimes 0, the first claim makes GotTimes 1 and 2-1 >
                     // 0, so the state is 0. The second claim makes GotTimes 2 and 2-2 = 0, so the
                     // state is 1.
                     data.GotTimes++;
                     if (data.GotTimes == data.AllCount)
                         data.ItemState = 2;
                     else if (data.CurrentCount - data.GotTimes > 0)
                         data.ItemState = 0;
                     else
                         data.ItemState = 1;
                     List<AwardData> m_ListItem = PlayerModel.Inst.ParseAward(erlArray, 2);
                     GetAwardManager.Instance.ShowGetAwardWindow(m_ListItem);
                     // Redraws the row from the data just changed, so the button follows the new
                     // state.
                     InitView(m_activity, m_currentData, m_RechargeActivityWindow);
                     Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityGetAward, activity.scriptName);
                 });
            });
        }
        else if (2 == data.ItemState)
        {
            m_btn.onClick.RemoveAllListeners();
            m_imgBtn.LoadImage("Ui/Activity/Activity2_RGB", "btn_3");
            m_btnText.text = Lang.get("Task_HasGet");
        }
        m_MyScrollList.StartUpdataDragInfo(data.PreAwardDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem", 0);
    }

    /// <summary>
    /// MyScrollList calls this for each reward cell. The index ranges over PreAwardDataList because
    /// its Count was passed to StartUpdataDragInfo. ItemPref is added on first use, so a cell
    /// without one still works.
    /// </summary>
    void RefreshItem(Transform Trns, int index)
    {
        ItemPref m_ItemPref = Trns.GetComponent<ItemPref>();
        if (null == m_ItemPref)
        {
            m_ItemPref = Trns.gameObject.AddComponent<ItemPref>();
        }
        m_ItemPref.transform.localScale = Vector3.one*0.9f;
        m_ItemPref.SetData(m_currentData.PreAwardDataList[index], true, false);
        m_ItemPref.ShowName(false);
    }
}
