/*
 * Schedules a PUSH_EAT_A_MEAL local push when the app is paused and clears it when the app starts
 * or resumes. OnApplicationPause picks the next target hour from the current time and passes the
 * seconds until then to LocalPushModel. Awake and resume both call CleanNotification, which clears
 * by the same 12 and 18 values given as the last argument when sending.
 */
using System;
using UnityEngine;

using YoukiaCore;

//推送有关
public class SLGLocalNotification : MonoBehaviour 
{

    /// <summary>
    /// Builds today's date at the given hour, with minutes and seconds at zero; an hour outside 0
    /// to 23 makes the DateTime constructor throw.
    /// </summary>
    public static void NotificationMessage(string message, int hour, bool isRepeatDay)
    {
        int year = DateTime.Now.Year;
        int month = DateTime.Now.Month;
        int day = DateTime.Now.Day;
        DateTime newDate = new DateTime(year, month, day, hour, 0, 0);

        NotificationMessage(message, newDate, isRepeatDay);
    }

    public static void NotificationMessage(string message, DateTime newDate, bool isRepeatDay)
    {
    }

    void Awake()
    {
        CleanNotification();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            int SecondTime = 10;
            ActivityConfig config = ConfigManager.Instance.GetConfigFromDic<ActivityConfig>((long)(ShowType.FightActivity));
            // Seconds since midnight: 10:30:00 gives 37800, so the first branch waits 43200 −
            // 37800 = 5400 seconds.
            int time = (DateTime.Now.Hour * 60 * 60) + (DateTime.Now.Minute * 60) + DateTime.Now.Second;

            // The whole hours 12, 14 and 18 match no branch, so no push is sent during those
            // hours.
            if (DateTime.Now.Hour < 12)
            {
                SecondTime = (12 * 60 * 60) - time;
                LocalPushModel.Inst.SendLocalPush(PushType.PUSH_EAT_A_MEAL, Lang.get("SLGLocalNotification_2", PlayerModel.Inst.Nickname), SecondTime, 12);
            }
            else if (DateTime.Now.Hour > 12 && DateTime.Now.Hour < 14)
            {
                SecondTime = (14 * 60 * 60) - time;
                LocalPushModel.Inst.SendLocalPush(PushType.PUSH_EAT_A_MEAL, Lang.get("SLGLocalNotification_2", PlayerModel.Inst.Nickname), SecondTime, 18);
            }
            else if (DateTime.Now.Hour > 14 && DateTime.Now.Hour < 18)
            {
                SecondTime = (18 * 60 * 60) - time;
                LocalPushModel.Inst.SendLocalPush(PushType.PUSH_EAT_A_MEAL, Lang.get("SLGLocalNotification_2", PlayerModel.Inst.Nickname), SecondTime, 18);
            }
            else if (DateTime.Now.Hour > 18)
            {
                // 36 hours minus the elapsed seconds lands on noon of the next day; at 20:00 that
                // is 129600 − 72000 = 57600 seconds.
                SecondTime = (36 * 60 * 60) - time;
                LocalPushModel.Inst.SendLocalPush(PushType.PUSH_EAT_A_MEAL, Lang.get("SLGLocalNotification_2", PlayerModel.Inst.Nickname), SecondTime, 12);
            }
        }
        else
        {
            CleanNotification();
        }
    }

    private void CleanNotification()
    {
        LocalPushModel.Inst.CleanLocalPush(12);
        LocalPushModel.Inst.CleanLocalPush(18);
    }
}
