/*
 * A lightweight summary of an activity used for icons, countdowns and red points. It is built from
 * explicit values, from a full ActivityDataBase, or from a server tuple. Red-point state combines
 * a server flag, a last-seen term stored through PlayerPrefsManager, and the optional
 * CheakRedPiont callback for configs with TimeType 1. Setting AccessedNet to true stores the term,
 * clears the initial flag and dispatches ActivityRedPointUpdate.
 */
using System;
using YoukiaCore;
using UnityEngine;

public class ActivityShortInfo
{
    private int m_sid;
    /// <summary>
    /// 活动ID
    /// </summary>
    public int sid
    {
        get
        {
            return m_sid;
        }
        set
        {
            m_sid = value;
        }
    }
    public string Icon;
    private string[] m_iconArray;
    /// <summary>
    /// Cached once on first read. An Icon without '+' is padded to three entries with two empty
    /// strings.
    /// </summary>
    public string[] IconArray
    {
        get
        {
            if (m_iconArray == null && !string.IsNullOrEmpty(Icon))
            {
                if (Icon.Contains("+"))
                {
                    m_iconArray = Icon.Split('+');
                }
                else
                {
                    m_iconArray = new string[] { Icon, "", "" };
                }
            }
            return m_iconArray;
        }
    }
    /// <summary>
    /// 是否显示
    /// </summary>
    public bool Visible
    {
        get;
        private set;
    }
    /// <summary>
    /// Returns null when no config is found for the key.
    /// </summary>
    public string tip
    {
        get
        {
            if (config != null)
            {
                return config.Tip;
            }
            return null;
        }
    }
    //活动开启时间
    public long startTime;
    //活动持续时间
    public long durationTime;
    //奖励生效开始时间
    public long getTime;
    //奖励生效的结束时间
    public long getEndTime;
    public string scriptName = "";
    public string scriptChildName = "";

    public string Desc = string.Empty;

    private ActivityConfig activityConfig;
    private bool m_bAccessedNet;
    private bool m_bInitShowRedPoint;
    private int m_nTerm;

    public int serialNumber;

    /// <summary>
    /// The default callback always reports false. It is consulted only for configs whose TimeType
    /// is 1.
    /// </summary>
    public Func<bool> CheakRedPiont = () => { return false; };
    /// <summary>
    /// The time fields stay zero here, so State reports 2 until they are assigned. Passing false to
    /// AccessedNet neither writes prefs nor dispatches an event.
    /// </summary>
    public ActivityShortInfo(int sid, string scriptName, string scriptChildName, string icon, int term = 0)
    {
        this.sid = sid;
        this.scriptName = scriptName;
        this.scriptChildName = scriptChildName;
        Icon = icon;
        m_nTerm = term;
        AccessedNet = false;
    }
    public ActivityShortInfo(ActivityDataBase dataBase, bool accessedNet = false, bool isAddActivity = false)
    {
        sid = dataBase.sid;
        Icon = dataBase.Icon;
        serialNumber = dataBase.serialNumber;
        scriptName = dataBase.scriptName;
        scriptChildName = dataBase.scriptChildName;
        m_nTerm = dataBase.Term;
        startTime = dataBase.startTime;
        durationTime = dataBase.durationTime;
        getTime = dataBase.getTime;
        getEndTime = dataBase.getEndTime;
        m_bInitShowRedPoint = dataBase.IfShowRedPoint;
        // When accessedNet is true, the setter writes the term to prefs and dispatches the update
        // event from inside the constructor.
        AccessedNet = accessedNet;
        Desc = string.Empty;
    }

    /// <summary>
    /// The field order differs from ActivityDataBase.ParseBaseInfo. There is no title, name or
    /// description; instead there is a child name, and a red-point flag follows the time tuple.
    /// </summary>
    public ActivityShortInfo(ErlArray erlArray)
    {
        int i = 0;
        sid = GameUtils.Str2Int(erlArray.Value[i++].getValueString());
        Icon = erlArray.Value[i++].getValueString();
        serialNumber = GameUtils.Str2Int(erlArray.Value[i++].getValueString());
        scriptName = erlArray.Value[i++].getValueString();
        scriptChildName = erlArray.Value[i++].getValueString();

        m_nTerm = GameUtils.Str2Int(erlArray.Value[i++].getValueString());
        ErlArray timeArray = erlArray.Value[i++] as ErlArray;
        startTime = GameUtils.Str2Long(timeArray.Value[0].getValueString());
        durationTime = GameUtils.Str2Long(timeArray.Value[1].getValueString());
        getTime = GameUtils.Str2Long(timeArray.Value[2].getValueString());
        getEndTime = GameUtils.Str2Long(timeArray.Value[3].getValueString());
        m_bInitShowRedPoint = GameUtils.Str2Bool(erlArray.Value[i++].getValueString());
        AccessedNet = false;
        Desc = Lang.get("ActivityModel_19");
    }
    /// <summary>
    /// 显示红点
    /// </summary>
    public bool ShowRedPoint
    {
        // With no config or TimeType 2, the result is false before the start. After that it is the
        // initial flag, or "not yet accessed and term newer than the stored one": term 5 with
        // stored 4 gives true, and after AccessedNet is set the stored term becomes 5, giving
        // false. Any TimeType other than 1 or 2 yields false.
        get
        {
            bool result = false;
            if (config == null || config.TimeType == 2)
            {
                if (State != 0)
                    result = m_bInitShowRedPoint || (!AccessedNet && m_nTerm > PlayerPrefsManager.Instance.GetActivtyGetDataTerm(scriptName, m_sid));
                else
                    return false;
            }
            else
            {
                if (config.TimeType == 1 && CheakRedPiont != null)
                {
                    result = CheakRedPiont();
                }
            }
            return result;
        }
    }
    public bool AccessedNet
    {
        get
        {
            return m_bAccessedNet;
        }
        set
        {
            // The flag is cleared and the term saved before the event fires, so listeners reading
            // ShowRedPoint already see the updated state.
            m_bAccessedNet = value;
            if (m_bAccessedNet)
            {
                m_bInitShowRedPoint = false;
                PlayerPrefsManager.Instance.SetActivtyGetDataTerm(scriptName, this.m_sid, m_nTerm);
                Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityRedPointUpdate, scriptName);
            }
        }
    }
    /// <summary>
    /// 活动配置缓存
    /// </summary>
    public ActivityConfig config
    {
        get
        {
            // A null lookup is not cached, so it is retried on each read.
            if (activityConfig == null)
            {
                activityConfig = ActivityModel.Inst.GetActivityConfigByScripeType(scriptName + scriptChildName);
            }
            return activityConfig;
        }
    }
    /// <summary>
    /// 0-未开始,1-进行中 2-结束
    /// </summary>
    /// <returns></returns>
    public int State
    {
        get
        {
            // Both window ends count as running. With startTime 1000 and durationTime 600, now
            // 1600 gives 1 and now 1601 gives 2.
            long nowTime = TimeKit.GetNowUnixTime();
            long endTime = startTime + durationTime;
            if (nowTime < startTime)
            {
                return 0;
            }
            else
            {
                if (nowTime >= startTime && nowTime <= endTime)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }
    }
    /// <summary>
    /// 活动到期倒计时
    /// </summary>
    /// <returns></returns>
    public long GetDurationTimeCountDown()
    {
        long endTime = startTime + durationTime;
        long nowTime = TimeKit.GetNowUnixTime();
        return endTime - nowTime;
    }

    public string DurationTimeCountDownContent
    {
        get
        {
            string result = string.Empty;
            long endTime = startTime + durationTime;
            long nowTime = TimeKit.GetNowUnixTime();
            long time = endTime - nowTime;
            // Ended shows red localized text. Before the start it shows time until the start;
            // while running it shows time until the end.
            if (time <= 0)
            {
                result = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
            }
            else
            {
                if (State.Equals(0))
                {
                    long detalTime = startTime - nowTime;
                    result = GameUtils.ConvertSecondSTo_h_m_s(detalTime);
                }
                else if (State.Equals(1))
                {
                    result = GameUtils.ConvertSecondSTo_h_m_s(time);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Before the start, returns the seconds until the start; otherwise the seconds until the end,
    /// which go negative once ended. With startTime 1000 and durationTime 600: now 900 gives 100,
    /// and now 1200 gives 400.
    /// </summary>
    public long DelaySecondsHandle()
    {
        long timeNow = TimeKit.GetNowUnixTime();
        if (State == 0)
            return startTime - timeNow;
        long endTime = startTime + durationTime;
        return endTime - timeNow;
    }

    public bool InitShowRedPoint
    {
        get
        {
            return m_bInitShowRedPoint;
        }
        // Writes the flag directly, without touching prefs or dispatching ActivityRedPointUpdate
        // the way the AccessedNet setter does.
        set
        {
            m_bInitShowRedPoint = value;
        }
    }
}
