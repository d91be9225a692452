/*
 * Lists rank reward tiers in a scrollable window. OnAwake moves the window pivot when the common
 * model asks for adaptation. Initialization takes the List<ActivityRankData> passed as the first
 * start argument, wires the close button and fills the scroll list. RefreshItem binds each row's
 * PreviewAwardItem to the tier at that index.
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

class ActivityPreviewAwardWindow : MonoSwitch
{
    AorWindowBase m_AorWindowBase;
    AorButton m_btnClose;
    MyScrollList m_MyScrollList;
    List<ActivityRankData> nowDataList;
    Transform m_Transform;
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            RectTransform window = transform.Find("Window#").GetComponent<RectTransform>();
            CommonModel.Inst.SetFakeCenterPiovot(window);
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = transform;

        m_MyScrollList = m_Transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        // This must be assigned before ShowPanel, which reads its Count. SociatyRankActivityWindow
        // opens this window with its ActivityRankAwardList as that argument.
        nowDataList = m_AorWindowBase.StartArgs[0] as List<ActivityRankData>;
       
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);

        ShowPanel();
    }

    void ShowPanel()
    {
        m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/PreviewAwardItem");
    }

    void RefreshItem(Transform Trns, int index)
    {
        // Rows built from the prefab may lack the component, so it is added the first time and
        // found again on later refreshes of the same row.
        PreviewAwardItem ActivityItem = Trns.GetComponent<PreviewAwardItem>();
        if (null == ActivityItem)
        {
            ActivityItem = Trns.gameObject.AddComponent<PreviewAwardItem>();
        }
        ActivityItem.InitView(nowDataList[index]);
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActivityPreviewAwardWindow);
    }
}
