/*
 * Shows a map station's level, attack, defence and army figures and a countdown, all read from a
 * MapTileYuanshaoStationData passed as the window's first start argument. OnAwake caches the text
 * widgets by child path, and Initialization wires the close button, reads the data and calls
 * ShowPanel. ShowPanel fills the fixed figures once and then registers TimeCountDown on a
 * one-second timer, which OnDestroy removes.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.UI;

public class MapEventStationView : GuiTreeController  
{
    AorButton m_CloseBtn;
    AorText m_StationLvTxt;
    AorText m_AttackNumTxt;
    AorText m_DenfensNumTxt;
    AorText m_ArmyNumTxt;
    AorText m_TimeTxt;
    AorText m_DescTxt;
    GameObject m_Timeobj;
    AorWindowBase m_kWindow;

    /// <summary>
    /// Station data taken from the window's first start argument; every display method reads it, so
    /// it must be set before ShowPanel runs.
    /// </summary>
    MapTileYuanshaoStationData m_data;

    public override void OnAwake()
    {
        base.OnAwake();
        m_CloseBtn = transform.Find("closeBtn").GetComponent<AorButton>();
        m_StationLvTxt = transform.Find("Background/Lbl_Lv").GetComponent<AorText>();
        m_AttackNumTxt = transform.Find("Lbl_AttackNum/Num").GetComponent<AorText>();
        m_DenfensNumTxt = transform.Find("Lbl_DenfensNum/Num").GetComponent<AorText>();
        m_ArmyNumTxt = transform.Find("Lbl_AamyNum/Num").GetComponent<AorText>();
        m_Timeobj = transform.Find("Lbl_TimeNum").gameObject;
        m_TimeTxt = transform.Find("Lbl_TimeNum/Num").GetComponent<AorText>();
        m_DescTxt = transform.Find("Lbl_text").GetComponent<AorText>();

    }

    protected override void Initialization()
    {
        base.Initialization();
        GameUtils.JustAddOneButtonEvent(m_CloseBtn, CloseBtn);

        m_kWindow = GetComponent<AorWindowBase>();
        if (m_kWindow.StartArgs != null)
        {
            // When StartArgs exists but is empty, the method returns before ShowPanel, so no texts
            // are filled and no timer is registered.
            if (m_kWindow.StartArgs.Length >= 1)
                m_data = m_kWindow.StartArgs[0] as MapTileYuanshaoStationData;
            else
                return;
        }
        ShowPanel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the per-second callback added in ShowPanel so the timer no longer calls into
        // this destroyed view.
        TimerManager.RemoveTimer(TimeCountDown);
    }


    public void CloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapEventStationView);
    }

    public void ShowPanel()
    {
        m_DescTxt.text = Lang.get("YuanShaoStation_Desc", m_data.GetAttrValue(m_data.Lv, MapBuildingAttributeType.Yusnshao_SeedSpace));
        m_StationLvTxt.text = Lang.get("BuildingUpgrade_LV1") + m_data.Lv.ToString();
        m_AttackNumTxt.text = m_data.GetAttrValue(m_data.Lv, MapBuildingAttributeType.Yusnshao_AttackNum).ToString();
        m_DenfensNumTxt.text = m_data.GetAttrValue(m_data.Lv, MapBuildingAttributeType.Yusnshao_MaxNum).ToString();
        m_ArmyNumTxt.text = m_data.GetAttrValue(m_data.Lv, MapBuildingAttributeType.Yusnshao_ArmyNum).ToString();
        // Called once directly so the countdown shows at once instead of after the first
        // one-second tick.
        TimeCountDown();
        TimerManager.AddTimer(1, TimeCountDown);
    }

    public void TimeCountDown()
    {
        // While the station still has wave attacks counted, the countdown row is hidden; otherwise
        // the remaining time is shown.
        if (m_data.WheelWaveAttackNumber > 0)
        {
            m_Timeobj.SetActive(false);
        }
        else
        {
            m_Timeobj.SetActive(true);
            // Remaining seconds are the continue time minus the seconds elapsed since
            // WheelWaveEndTime; e.g. continue 600, end 1000 and now 1250 give 600 - 250 = 350, and
            // a result below zero is clamped to 0.
            int time = m_data.WheelWaveContinueTime - (TimeKit.GetSecondTime() - m_data.WheelWaveEndTime);
            time = time > 0 ? time : 0;
            m_TimeTxt.text = GameUtils.GetTimeChineseDesc(time);
        }

    }
}
