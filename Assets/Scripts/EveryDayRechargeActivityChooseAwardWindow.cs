/*
 * Lets the player pick one of two optional daily-recharge rewards and claim it. On initialization
 * it reads the activity passed as the window's first start argument, wires the close button and
 * fills two item slots from the current day's optional reward list. The two option buttons toggle
 * their selection highlights and record choice 1 or 2. The claim button refuses with a floating
 * message until a choice is made, then sends the activity sid, day sid and choice to the server.
 * The reply marks the day claimed, shows the parsed rewards, dispatches two global events so
 * listening windows can refresh, and closes the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;

class EveryDayRechargeActivityChooseAwardWindow : MonoSwitch
{
    AorWindowBase m_AorWindowBase;

    AorButton m_btnClose;
    AorButton m_btnGetAward;

    MyScrollList m_MyScrollList;
    ActivityEveryDayRecharge m_currentData;
    List<AwardData> nowDataList;

    Transform m_Transform;


    protected override void Initialization()
    {
        base.Initialization();

        m_Transform = this.transform;
        m_MyScrollList = m_Transform.Find("Window#/Panel/root/ScrollList").GetComponent<MyScrollList>();
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        // The opener passes the activity object as StartArgs[0]; the `as` cast yields null for any
        // other type.
        m_currentData = m_AorWindowBase.StartArgs[0] as ActivityEveryDayRecharge;

        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);

        m_btnGetAward = m_Transform.Find("Window#/Panel/btn").GetComponent<AorButton>();

        ShowPanel();


    }

    void ShowPanel()
    {
        Transform _root = m_Transform.Find("Window#/Panel/root");

        Transform _selected1 = _root.Find("BG1/Selected");
        Transform _selected2 = _root.Find("BG2/Selected");

        AorButton btn1 = _root.Find("btn1").GetComponent<AorButton>();
        AorButton btn2 = _root.Find("btn2").GetComponent<AorButton>();

        GameUtils.JustAddOneButtonEvent(btn1, () =>
        {
            _selected1.gameObject.SetActive(true);
            _selected2.gameObject.SetActive(false);
            // The choice is 1-based because the number is sent to the server unchanged.
            m_currentIndex = 1;
        });

        GameUtils.JustAddOneButtonEvent(btn2, () =>
        {
            _selected1.gameObject.SetActive(false);
            _selected2.gameObject.SetActive(true);
            m_currentIndex = 2;
        });

        GameUtils.JustAddOneButtonEvent(m_btnGetAward, () =>
        {
            // -1 is the initial value, so nothing has been selected yet.
            if (m_currentIndex == -1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("EveryDayRechargeActivityChooseAwardWindow_1"));
            }
            else
            {
                GameNetBase.getNet<ActivityNet>().Get(m_currentData.sid, m_currentData.CurrentData.Sid, m_currentIndex,
                    delegate (ErlArray erlArray)
                    {
                        m_currentData.CurrentData.State = 2;
                        List<AwardData> awardDataList = PlayerModel.Inst.ParseAward(erlArray, 2);
                        GetAwardManager.Instance.ShowGetAwardWindow(awardDataList);
                        Main.Inst.GlobalEvent.DispatchEvent(eName.EveryDayRechargeGotAward);
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityGetAward, "active_everday_cash");
                        CloseView();
                    });
            }
        });

        // Needs at least two optional rewards: entry 0 fills slot "Panel/1" and entry 1 fills slot
        // "Panel/2".
        nowDataList = m_currentData.CurrentData.OptionalPreAwardDataList;

        RefreshItem(m_MyScrollList.transform.Find("Panel/1"), 0);
        RefreshItem(m_MyScrollList.transform.Find("Panel/2"), 1);
    }

    int m_currentIndex = -1;

    void RefreshItem(Transform Trns, int index)
    {
        // Adds the ItemPref component when the slot has none, so the same slot can be refilled.
        ItemPref item = Trns.GetComponent<ItemPref>();
        if (null == item)
        {
            item = Trns.gameObject.AddComponent<ItemPref>();
        }
        item.SetData(nowDataList[index], true);
        item.ShowName(true);
    }
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.EveryDayRechargeActivityChooseAwardWindow, null);
    }
}
