/*
 * Shows the device clock and battery level. A one-second timer updates the HH:mm text on each
 * tick, and it asks the SDK for the battery on the first tick and on every 60th tick after that.
 * The SDK answers through a global event, and its handler scales and tints the power bar.
 * OnDestroy removes both the timer and the event subscription.
 */
using UnityEngine;
using System;
using YoukiaUnity.App;
using UnityEngine.UI;
using BattleSystem;
using YoukiaCore;

/// <summary>
/// 显示电量和时间
/// </summary>
public class MainPowerTimeView : MonoSwitch
{
    private Image power;
    private Text timeTxt;
    private float powerWidth;
    /// <summary>
    /// Counts timer ticks. The post-increment makes ticks 0, 60, 120 and so on send the battery
    /// request.
    /// </summary>
    private int incTimeDelay;
    protected override void Initialization()
    {
        base.Initialization();

        power = transform.Find("power").GetComponent<Image>();
        timeTxt = transform.Find("timeTxt").GetComponent<Text>();
        // Full bar width taken from the prefab; the shown width is this value times the charge
        // fraction.
        powerWidth = power.rectTransform.sizeDelta.x;
        
        
        TimerManager.AddTimer(1, OnTimer, false, true);
        YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.GetBatteryPower, OnSDKGetBattery);

    }

    void OnTimer()
    {
        if (incTimeDelay++%60 == 0)
        {
            SDKHandler.inst.SendSDKMsg("getBattery");
        }

        DateTime targetTime = TimeKit.GetDateTimeMillis(TimeKit.CurrentTimeMillis()); 
        timeTxt.text = targetTime.ToString("HH:mm");
    }

    void OnSDKGetBattery(params object[] args)
    {
        // args[0] is the level and args[1] the scale, both boxed ints. For example, 25 and 100
        // give 0.25, so the bar is a quarter wide and gets the second colour band.
        int level = (int)args[0];
        int scale = (int)args[1];

        float pers = (float)level / (float)scale;
        power.rectTransform.sizeDelta = new Vector2(powerWidth * pers, power.rectTransform.sizeDelta.y);

        // Colour bands: at or below 10% and at or below 30% get two different warm colours, and
        // anything above 30% is white.
        if (pers <= 0.1f)
        {
            power.color = new Color(1f, 0.243137255f, 0f, 1f);
        }
        else if (pers <= 0.3f)
        {
            power.color = new Color(1f, 0.49019608f, 0f, 1f);
        }
        else
        {
            power.color = Color.white;
        }
    }

    protected override void OnDestroy()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.GetBatteryPower, OnSDKGetBattery);
        TimerManager.RemoveTimer(OnTimer);
        base.OnDestroy();
    }
}
