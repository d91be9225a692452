/*
 * Shows a popup with one activity's title, time span and tip text. Initialization finds the child
 * widgets, wires the close button and reads the ActivityShortInfo passed as the window's first
 * start argument. It then calls GetInfo, which asks ActivityModel for the activity's details over
 * the network and fills the view once they arrive. ShowInfo reads the model by sid and takes the
 * dates and tip from the short info.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using System;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;

class ActivityTipWindow : MonoSwitch
{
    AorWindowBase m_AorWindowBase;
    AorButton m_btnClose;
    AorText m_activityName;
    AorText m_activityTime;
    AorText m_activityDesc;
    Transform m_Transform;
    ActivityShortInfo m_info;
    ActivityDataBase m_dataBase;
    protected override void Initialization()
    {
        m_Transform = this.transform;
        m_activityName = m_Transform.Find("ActivityName").GetComponent<AorText>();
        m_activityTime = m_Transform.Find("ScrollList/Panel/time").GetComponent<AorText>();
        m_activityDesc = m_Transform.Find("ScrollList/Panel/des").GetComponent<AorText>();
        m_btnClose = m_Transform.Find("closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        // StartArgs[0] must be an ActivityShortInfo. A different type yields null here, and
        // GetInfo would then fail on m_info.
        m_info = m_AorWindowBase.StartArgs[0] as ActivityShortInfo;
        GetInfo();
    }

    void GetInfo()
    {
        string str_scriptName = m_info.scriptName;
        // m_dataBase is assigned only inside ShowInfo, so the first call always goes to the
        // network and ShowInfo runs from the completion callback.
        if (m_dataBase == null)
        {
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(str_scriptName, () =>
            {
                ShowInfo();
            }, m_info.sid.ToString());
        }
        else
        {
            ShowInfo();
        }
    }

    void ShowInfo()
    {
        m_dataBase = ActivityModel.Inst.GetActivityBySid(m_info.sid);
        m_activityName.text = m_dataBase.config.tittle;
        string time_start = (GameUtils.GetTimeDescExtra(m_info.startTime));
        time_start = time_start.Replace("-", "/");
        // The end time is derived as startTime plus durationTime, in the same units that
        // GetTimeDescExtra takes for the start.
        string time_end = (GameUtils.GetTimeDescExtra(m_info.startTime + m_info.durationTime));
        time_end = time_end.Replace("-", "/");
        m_activityTime.text = time_start + " - " + time_end;
        // Turns each literal two-character backslash-n sequence in the tip into a real line break.
        m_activityDesc.text = m_info.tip.Replace("\\n", "\n");
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActivityTipWindow);
    }
}
