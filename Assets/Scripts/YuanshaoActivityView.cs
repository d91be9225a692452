/*
 * Shows a Yuanshao activity countdown chosen by the model's state: time until the start while
 * closed, time until the end while running, or an end message once it is over. OnAwake caches the
 * widgets, and Initialization wires the close button and calls ShowPanel. ShowPanel sets the two
 * description texts, fills the countdown at once and refreshes it every second through
 * TimerManager; OnDestroy removes that timer.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaCore.Utils;
using YoukiaCore;
using YoukiaCore.Core;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.UI;

public class YuanshaoActivityView : GuiTreeController
{
    AorButton m_CloseBtn;
    AorText m_ContinueTimeTxt;
    AorText m_ActivityEndTxt;
    AorText m_TimeCountTxt;


    //======================================================//
    // Text                                                 //
    //======================================================//

    string Begin = Lang.get("YuanShao_View_TimeBeginDesc");
    string End = Lang.get("YuanShao_View_TimeEndDesc");
    string ActivityEnd = Lang.get("YuanShao_View_ActivityEnd");

    public override void OnAwake()
    {
        base.OnAwake();
        m_CloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        m_ActivityEndTxt = transform.Find("RightDesc/Bg/Text")
                     .GetComponent<AorText>();
        m_ContinueTimeTxt = transform.Find("LeftDesc/Bg/Text")
                     .GetComponent<AorText>();
        m_TimeCountTxt = transform.Find("TextTitle")
                                .GetComponent<AorText>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        GameUtils.JustAddOneButtonEvent(m_CloseBtn, CloseBtn);
        ShowPanel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(TimeCountDown);
    }

    public void CloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapEventWindow);
    }

    public void ShowPanel()
    {
        m_ContinueTimeTxt.text = Lang.get("YuanShao_View_LeftTileDesc");
        m_ActivityEndTxt.text = Lang.get("YuanShao_View_RightTileDesc");
        TimeCountDown();
        TimerManager.AddTimer(1, TimeCountDown);
    }

    public void TimeCountDown()
    {
        // A state outside these three cases leaves the countdown text as it was.
        switch (YuanShaoActivityModel.Instance.State)
        {
            case YuanShaoActivityModel.YuanShaoState.Close:
                {
                    // Seconds to the start are ContinueBeginTime minus the seconds since
                    // CrossBattleModel's CurOpenTime. For example, offset 3600, opened at 1000 and
                    // now 2000 give 3600 - 1000 = 2600; the value is clamped at 0 and cast to long
                    // for formatting.
                    float BeginTime = YuanShaoActivityModel.Instance.ContinueBeginTime - (TimeKit.GetSecondTime() - CrossBattleModel.Inst.CurOpenTime);
                    BeginTime = BeginTime > 0 ? BeginTime : 0;
                    m_TimeCountTxt.text = Begin + GameUtils.GetTimeChineseDesc((long)BeginTime);
                }
                break;
            case YuanShaoActivityModel.YuanShaoState.Begin:
                {
                    // The end falls ContinueActivityTime seconds after StateTime; the same clamp
                    // shows 0 once that moment has passed.
                    float EndTime = YuanShaoActivityModel.Instance.ContinueActivityTime - (TimeKit.GetSecondTime() - YuanShaoActivityModel.Instance.StateTime);
                    EndTime = EndTime > 0 ? EndTime : 0;
                    m_TimeCountTxt.text = End + GameUtils.GetTimeChineseDesc((long)EndTime);
                }
                break;
            case YuanShaoActivityModel.YuanShaoState.end:
                m_TimeCountTxt.text = ActivityEnd;
                break;
        }
    }
}
