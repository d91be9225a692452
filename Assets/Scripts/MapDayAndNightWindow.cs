/*
 * Popup showing the current day/night phase, a countdown to the next change, and cards for both
 * phases. Initialization moves the panel to a world position passed in the start arguments, then
 * fills everything once. OnTimer keeps itself running by rescheduling every second until the
 * window is destroyed. The mask behind the panel closes the window.
 */
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.App;
using UnityEngine;
using YoukiaUnity.CA;
using YoukiaCore;
using YoukiaGame.Def;

public class MapDayAndNightWindow : GuiTreeController
{
    RectTransform infoPanel;

    Text infoText;
    Text timerText;
    MapDayAndNightItem dayItem;
    MapDayAndNightItem nightItem;

    AorButton maskBtn;

    public override void OnAwake()
    {
        base.OnAwake();
        infoPanel = transform.Find("Panel").GetComponent<RectTransform>();
        var temp = infoPanel.Find("Info");

        infoText = temp.Find("Bg_Value/Txt_Value").GetComponent<Text>();
        timerText = temp.Find("Txt_Time/Text").GetComponent<Text>();
        dayItem = temp.Find("Day").GetComponent<MapDayAndNightItem>();
        nightItem = temp.Find("Night").GetComponent<MapDayAndNightItem>();
        maskBtn = transform.Find("Mask").GetComponent<AorButton>();
        maskBtn.onClick.AddListener(Close);
    }

    protected override void Initialization()
    {
        base.Initialization();
        var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapDayAndNightWindow);
        // Start argument 0 must be a boxed Vector3, or the unboxing cast throws.
        infoPanel.position = (Vector3)args[0];
        RefreshView();
    }

    void RefreshView()
    {
        // The countdown is filled first. Each card then shows the fixed data for its own phase.
        OnTimer();
        dayItem.RefreshItem(MapTimeState.Day);
        nightItem.RefreshItem(MapTimeState.Night);
    }

    void OnTimer()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null. A timer
        // tick after destruction therefore returns without rescheduling, which ends the loop.
        if (this == null) { return; }
        int nextMinute = DayAndNightModel.Inst.GetNextDayAndNightChangeTime();
        DayAndNightConfig config = DayAndNightModel.Inst.GetCurrConfig();
        infoText.text = config.name;
        infoText.color = DayAndNightModel.Inst.currStateColor;
        // The value from GetNextDayAndNightChangeTime is formatted as h:m:s.
        timerText.text = GameUtils.ConvertSecondSTo_h_m_s(nextMinute);
        // Removing before adding keeps a single pending timer, even when OnTimer is entered from
        // RefreshView while a tick is already queued.
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1.0f, OnTimer, true);
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapDayAndNightWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }


}
