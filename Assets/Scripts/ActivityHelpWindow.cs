/*
 * Shows the help text lines it is given in a scrollable window. Initialization reads a list of
 * strings from the window's first start argument and wires the close button. It then gives the
 * scroll list the list's count and RefreshItem, which writes the string at a row's index into that
 * row's Text. Closing goes through the window manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.CommonUI;
using YoukiaUnity.App;

class ActivityHelpWindow : MonoSwitch
{
    AorWindowBase m_AorWindowBase;
    AorButton m_btnClose;
    MyScrollList m_MyScrollList;
    List<string> nowDataList;
    Transform m_Transform;

    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = transform;

        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        // The opener is expected to pass a List<string> as the first start argument; the as-cast
        // yields null for any other type.
        nowDataList = m_AorWindowBase.StartArgs[0] as List<string>;
        m_MyScrollList = m_Transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();

        ShowPanel();
    }

    void ShowPanel()
    {
        m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/HelpInfoItem");
    }

    void RefreshItem(Transform Trns, int index)
    {
       Text txt = Trns.GetComponent<Text>();
        txt.text = nowDataList[index];
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActivityHelpWindow);
    }
}
