/*
 * Holds the common data for one server-sent activity and derives its timing state, countdown text,
 * tab label and red-point flag from it. ParseBaseInfo fills the base fields from a positional
 * ErlArray and takes a ServerState snapshot at that moment. InitDalyActivity fills only the
 * display fields from an ActivityConfig. Subclasses override InitActivityInfo and
 * InitActivityUserInfo to parse their own payloads; the base versions do nothing. Every time check
 * compares startTime and durationTime with TimeKit.GetNowUnixTime, so all stored times must be in
 * that same unit.
 */
using System;
using UnityEngine;
using YoukiaCore;

public class ActivityDataBase
{
    #region base data
    public int sid;//活动ID
    public string Icon;
    public string tip;
    private string[] m_iconArray;
    /// <summary>
    /// Splits Icon on '+' once and caches the result. An Icon with no '+' becomes three entries:
    /// the icon, then two empty strings. "a+b" gives only two entries, so callers must not assume
    /// three. A null or empty Icon returns null and is retried on the next read. Once cached, the
    /// array is not rebuilt if Icon changes later.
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
                    m_iconArray = new string[] { Icon, "", ""};
                }
            }
            return m_iconArray;
        }
    }
    public string tittle;//活动标题
    public int serialNumber;//活动序号
    public string activityName;//活动名称（营运编写）
    public long startTime;//活动开启时间
    public long durationTime;//活动持续时间
    public long getTime;//奖励生效开始时间
    public long getEndTime;//奖励生效的结束时间
    public string desc;//活动描述
    private int m_nTerm;
    /// <summary>
    /// 活动期数
    /// </summary>
    public int Term
    {
        get
        {
            return m_nTerm;
        }
    }
    private bool m_bShowRedPoint;//是否显示红点标记
    /// <summary>
    /// 是否显示红点
    /// </summary>
    public bool IfShowRedPoint
    {
        get
        {
            return m_bShowRedPoint;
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
    /// scriptName and scriptChildName are joined to form the config lookup key, so both must hold
    /// their final values before config is first read.
    /// </summary>
    public string scriptName = "";
    public string scriptChildName = "";
    #endregion

    #region 非服务器数据
    private ActivityConfig activityConfig;
    /// <summary>
    /// 活动配置缓存
    /// </summary>
    public ActivityConfig config
    {
        // The lookup runs again on each read until it returns non-null. After that, the first
        // non-null result stays cached even if scriptChildName changes afterwards
        // (ActivityDataBuff sets it during InitActivityInfo).
        get
        {
            if (activityConfig == null)
            {
                activityConfig = ActivityModel.Inst.GetActivityConfigByScripeType(scriptName + scriptChildName);
            }
            return activityConfig;
        }
    }
    /// <summary>
    /// 1活动类型 2在线奖励
    /// </summary>
    public int TimeType
    {
        // Falls back to 1 when no config is found for the key.
        get
        {
            int reVal = 1;
            if (config != null)
            {
                reVal = config.TimeType;
            }
            return reVal;
        }
    }
    /// <summary>
    /// 0-未开始,1-进行中 2-结束
    /// </summary>
    /// <returns></returns>
    public int State
    {
        // Both ends of the window count as running. With startTime 1000 and durationTime 600: now
        // 999 gives 0, now 1000 through 1600 gives 1, and now 1601 gives 2.
        get
        {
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
    /// 根据服务器时间 0未开始,1进行中,-1结束
    /// 主要用于点击活动图标后的确认
    /// </summary>
    /// <returns></returns>
    public int ServerState { get; private set; }
    /// <summary>
    /// Uses the same boundaries as State but reports -1 for ended. It is called only from
    /// ParseBaseInfo, so ServerState reflects the clock at parse time and does not advance on its
    /// own.
    /// </summary>
    private void SetServerState()
    {
        long nowTime = TimeKit.GetNowUnixTime();
        long endTime = startTime + durationTime;
        if (nowTime < startTime)
        {
            ServerState = 0;
        }
        else
        {
            if (nowTime >= startTime && nowTime <= endTime)
            {
                ServerState = 1;
            }
            else
            {
                ServerState = -1;
            }
        }
    }
    /// <summary>
    /// 活动到期倒计时
    /// </summary>
    /// <returns></returns>
    public long GetDurationTimeCountDown()
    {
        // The result goes negative once the end has passed.
        long endTime = startTime + durationTime;
        long nowTime = TimeKit.GetNowUnixTime();
        return endTime - nowTime;
    }

    /// <summary>
    /// Once remaining time is zero or less, returns the localized end text in red. Otherwise it
    /// formats the seconds left until the end, both before the start and while running.
    /// </summary>
    public string DurationTimeCountDownContent
    {
        get
        {
            string result = string.Empty;
            long endTime = startTime + durationTime;
            long nowTime = TimeKit.GetNowUnixTime();
            long time = endTime - nowTime;
            if (time <= 0)
            {
                result = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
            }
            else
            {
                if (State.Equals(0))
                {
                    long detalTime = startTime - nowTime;
                    result = GameUtils.ConvertSecondSTo_h_m_s(time);
                }
                else if (State.Equals(1))
                {
                    result = GameUtils.ConvertSecondSTo_h_m_s(time);
                }
            }
            return result;
        }
    }
    public string GetRewardTimeCountDownContent
    {
        get
        {
            string result = string.Empty;
            // getTime and getEndTime are added to startTime as offsets. With startTime 1000,
            // getTime 600 and getEndTime 300, the reward window closes at 1900.
            long endTime = startTime + getTime + getEndTime;
            long nowTime = TimeKit.GetNowUnixTime();
            long time = endTime - nowTime;
            if (time <= 0)
            {
                result = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
            }
            else
            {
                // Places the formatted remaining time between two localized strings.
                result = Lang.get("ActivityModel_17") + GameUtils.GetTimeFormatForChinese(time, 4, 4) + Lang.get("ActivityModel_18");
            }
            return result;
        }
    }
    public bool ActivityOver
    {
        get
        {
            long nowTime = TimeKit.GetNowUnixTime();
            // Uses a strict comparison, matching State: a moment exactly at the end is not over
            // yet.
            return nowTime > startTime + durationTime;
        }
    }

    public string TabName
    {
        get
        {
            // Only "active_addition" gets a fixed localized tab name; every other script uses
            // activityName.
            if (scriptName.Equals("active_addition"))
            {
                return Lang.get("ActivityModel_3");
            }
            return activityName;
        }
    }
    #endregion

    public ActivityDataBase()
    {

    }
    /// <summary>
    /// Reads fields by position: sid, Icon, tittle, serialNumber, scriptName, activityName, a
    /// four-element time tuple (start, duration, reward start, reward end), desc, then term. i
    /// advances after each read, so inserting or reordering a field shifts everything after it.
    /// scriptChildName is not touched here.
    /// </summary>
    public void ParseBaseInfo(ErlArray erlArray)
    {
        int i = 0;
        sid = GameUtils.Str2Int(erlArray.Value[i++].getValueString());
        Icon = erlArray.Value[i++].getValueString(); ;
        tittle = erlArray.Value[i++].getValueString();
        serialNumber = GameUtils.Str2Int(erlArray.Value[i++].getValueString());
        scriptName = erlArray.Value[i++].getValueString();
        activityName = erlArray.Value[i++].getValueString();
        ErlArray timeArray = erlArray.Value[i++] as ErlArray;
        startTime = GameUtils.Str2Long(timeArray.Value[0].getValueString());
        durationTime = GameUtils.Str2Long(timeArray.Value[1].getValueString());
        getTime = GameUtils.Str2Long(timeArray.Value[2].getValueString());
        getEndTime = GameUtils.Str2Long(timeArray.Value[3].getValueString());
        desc = erlArray.Value[i++].getValueString();
        m_nTerm = GameUtils.Str2Int(erlArray.Value[i++].getValueString());
        // Must run after the time fields are parsed, because it reads them.
        SetServerState();
    }
    public virtual void InitActivityInfo(ErlArray erlArray)
    {

    }
    public virtual void InitActivityUserInfo(ErlArray erlArray)
    {

    }

    public virtual void Dispose()
    {

    }

    /// <summary>
    /// Defers to the matching ActivityShortInfo found by scriptName. Returns false when none exists
    /// or when that info has not started yet.
    /// </summary>
    public virtual bool ShowRedPoint()
    {
        var info = ActivityModel.Inst.GetActivityShortInfoByScriptName(scriptName);
        return info == null ? false : info.State == 0 ? false : info.ShowRedPoint;
    }
    /// <summary>
    /// Copies only display fields from the config. The time fields are left as they are; on a fresh
    /// instance they are zero, which makes State report 2. The cached icon array and config are not
    /// reset.
    /// </summary>
    public void InitDalyActivity(ActivityConfig config)
    {
        Icon = config.icon;
        tittle = config.tittle;
        activityName = config.name;
        serialNumber = config.serialNumber;
        scriptName = config.ScripeType;
        desc = config.desc;
        tip = config.Tip;
    }
}
