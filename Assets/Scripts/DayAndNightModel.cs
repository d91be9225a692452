/*
 * Tracks whether the world map is in day or night and supplies colors and config for each state.
 * CalcIsNight compares the current second of the day with the season's nightTime pair and raises
 * the day/night and attribute recalculation events. It then schedules itself again after the delay
 * from GetNextDayAndNightChangeTime, so it keeps cycling on the timer while the GM switch stays
 * on. The length helpers split the 86400-second day into day and night spans from the same pair.
 * Every method reads SeasonModel's current SeasonConfig at call time.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity;
using System.Linq;
using UnityEngine;

public class DayAndNightModel 
{
    #region 白天黑夜系统单例
    private static DayAndNightModel mInst;
    public static DayAndNightModel Inst
    {
        get
        {
            if(mInst == null)
            {
                mInst = new DayAndNightModel();
            }

            return mInst;
        }
    }
    /// <summary>
    /// Drops the singleton; a later Inst access builds a new one with IsNight false.
    /// </summary>
    public void OnDispose()
    {
        mInst = null;
    }
    #endregion
    
    /// <summary>
    /// Set only by CalcIsNight, and stays false while the feature is off.
    /// </summary>
    public bool IsNight { get; private set; } //是黑夜吗

    public MapTimeState currState  //当前的状态
    {
        get
        {
            return IsNight == false ? MapTimeState.Day : MapTimeState.Night;
        }
    }

    public Color currStateColor
    {
        get
        {
            return GetStateColor(currState);
        }
    }


    /// <summary>
    /// 白天黑夜系统状态的颜色
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public Color GetStateColor(MapTimeState state)
    {
        // Any state other than Day or Night gets white.
        Color c = Color.white;
        switch (state)
        {
            case MapTimeState.Day:
                
                c = new Color(255f / 255f, 181f / 255f, 108f / 255f, 255f / 255f);  
                break;

            case MapTimeState.Night:
                c = new Color(250f / 255f, 78f / 255f, 78f / 255f, 255 / 255f);
                break;
        }

        return c;
    }


    public bool IsOpen
    {
        get
        {
            // Follows the player's GM switch for DayAndNight; when it is off, CalcIsNight keeps
            // the map in day.
            return PlayerModel.Inst.IsOpenGM(Def.GMType.DayAndNight);
        }
    }


    /// <summary>
    /// 获取当前大地图颜色
    /// </summary>
    /// <param name="_grayLevel"></param>
    /// <returns></returns>
    public Color GetNightCurrColorForMap(MapNightGrayLevel _grayLevel)
    {
        Color c = Color.white;
        SeasonConfig cfg = SeasonModel.Instance.GetCurSeasonConfig();
        // White is returned when there is no season config or no light levels. The gray level is
        // clamped to the last entry: with three levels and gray level 5 the index is 2, and a
        // stored 128 gives about 0.502 for red, green and blue.
        if (cfg != null && cfg.nightLightLevel != null && cfg.nightLightLevel.Length > 0)
        {
            int level = Mathf.Min(cfg.nightLightLevel.Length - 1, (int)_grayLevel);
            float v = cfg.nightLightLevel[level] / 255f;
            c = new Color(v,v,v);
        }
        return c;
    }

    

    /// <summary>
    /// 计算是白天还是黑夜
    /// </summary>
    public void CalcIsNight()
    {
        // Reset first so the early return leaves day. That return also skips the events and the
        // reschedule, so the cycle stops while the feature is off.
        IsNight = false;

        //如果GM不允许开启 就直接返回
        if (IsOpen == false)
        {
            return;
        }

        SeasonConfig cfg = SeasonModel.Instance.GetCurSeasonConfig();

        //得到晚上的起始时间
        string[] nightstate = cfg.nightTime;  
        int sy_s = GameUtils.Convert_h_m_sToSecondS(nightstate[0]); //掌灯的时间
        int xd_s = GameUtils.Convert_h_m_sToSecondS(nightstate[1]); //熄灯的时间

        int curTime_s = GameUtils.GetCurrentDaySecondS();//当前的系统时间


        // When the start is later than the end, night wraps past midnight: start 72000 and end
        // 21600 make 3600 night and 40000 day. Otherwise night lies between them: start 3600 and
        // end 18000 make 7200 night. Both bounds are exclusive, so the exact switching second
        // counts as day.
        if (sy_s > xd_s) //左边数字比右边数字大
        {
            if (curTime_s > sy_s || curTime_s < xd_s)
            {
                IsNight = true;
            }
        }
        else
        {
            if (curTime_s > sy_s && curTime_s < xd_s)
            {
                IsNight = true;
            }
        }


        // The events are raised after IsNight is final, so listeners read the new state.
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnDayAndNightChange);
        Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.DayAndNightBuff,false);



        //计算下次转换时间
        int changeTime = GetNextDayAndNightChangeTime(cfg);
        // The delay is computed from the IsNight value just set, so the timer targets the next
        // switch and calls this method again.
        TimerManager.AddTimer(changeTime, CalcIsNight);
    }

    /// <summary>
    /// 获取下次白天黑夜改变的时间
    /// </summary>
    /// <param name="_seaConfig">季节配置</param>
    /// <returns></returns>
    public int GetNextDayAndNightChangeTime(SeasonConfig _seaConfig = null)
    {
        if (_seaConfig == null)
        {
            // A null config falls back to the current season's.
            _seaConfig = SeasonModel.Instance.GetCurSeasonConfig();
        }

        string[] nightstate = _seaConfig.nightTime;
        int sy_s = GameUtils.Convert_h_m_sToSecondS(nightstate[0]);
        int xd_s = GameUtils.Convert_h_m_sToSecondS(nightstate[1]);

        int curTime_s = GameUtils.GetCurrentDaySecondS();//当前的系统时间
        int time = 0;
        //时间从左往右走
        if (this.IsNight)    //如果是黑夜
        {
            // From night, count up to the end time, wrapping through midnight once it has passed:
            // end 21600 at 80000 gives 86400-80000+21600 = 28000.
            if (curTime_s > xd_s)
            {
                time = 86400 - curTime_s + xd_s;
            }
            else
            {
                time = xd_s - curTime_s;
            }

        }
        else                  //如果是白天
        {
            // From day, count up to the start time the same way: start 72000 at 36000 gives 36000.
            if (curTime_s > sy_s)
            {
               time = 86400 - curTime_s + sy_s;
            }
            else
            {
                time = sy_s - curTime_s;
            }
        }
        return time;
    }


    /// <summary>
    /// 获取白天时间长度
    /// </summary>
    /// <returns></returns>
    private int GetDayTimeLength()
    {
        SeasonConfig cfg = SeasonModel.Instance.GetCurSeasonConfig();
        //得到晚上的起始时间
        string[] nightstate = cfg.nightTime;
        int sy_s = GameUtils.Convert_h_m_sToSecondS(nightstate[0]); //掌灯的时间
        int xd_s = GameUtils.Convert_h_m_sToSecondS(nightstate[1]); //熄灯的时间

        // Day is the gap from end to start: start 72000 and end 21600 give 50400. With start 3600
        // and end 18000 the day wraps and gives 3600+68400 = 72000.
        if (sy_s > xd_s) //如果左边比右边大
        {
            return sy_s - xd_s;
        }
        else
        {
            return sy_s + (86400 - xd_s);
        }
    }


    /// <summary>
    /// 获取黑夜时间长度
    /// </summary>
    /// <returns></returns>
    private int GetNightTimeLength()
    {
        SeasonConfig cfg = SeasonModel.Instance.GetCurSeasonConfig();
        //得到晚上的起始时间
        string[] nightstate = cfg.nightTime;
        int sy_s = GameUtils.Convert_h_m_sToSecondS(nightstate[0]); //掌灯的时间
        int xd_s = GameUtils.Convert_h_m_sToSecondS(nightstate[1]); //熄灯的时间

        // Mirrors the day length so the two add up to 86400: start 72000 and end 21600 give
        // 21600+14400 = 36000.
        if (xd_s > sy_s) //如果右边比左边大
        {
            return xd_s - sy_s;
        }
        else
        {
            return xd_s + (86400 - sy_s);
        }
    }

    
    /// <summary>
    /// 得到当前的配置
    /// </summary>
    /// <returns></returns>
    public DayAndNightConfig GetCurrConfig()
    {
        return GetConfig(currState);
    }

    /// <summary>
    /// 通过某个状态得到配置数据
    /// </summary>
    /// <returns></returns>
    public DayAndNightConfig GetConfig(MapTimeState _state)
    {
        // The state's numeric value is the config key.
        return ConfigManager.Instance.GetConfigFromDic<DayAndNightConfig>((long)_state);
    }



    /// <summary>
    /// 获取某个状态的总时间
    /// </summary>
    /// <param name="_state"></param>
    /// <returns></returns>
    public int GetDayOrNightTimeLength(MapTimeState _state)
    {
        if (_state == MapTimeState.Day)
        {
            return GetDayTimeLength();
        }
        else
        {
            return GetNightTimeLength();
        }
    }

    /// <summary>
    /// 获取某个状态使用的时间
    /// </summary>
    /// <param name="_state"></param>
    /// <returns></returns>
    public int GetCurrStateUseTime(MapTimeState _state)
    {
        //得到某个状态的总时间
        int alltimelength = GetDayOrNightTimeLength(_state);

        //得到到下次状态改变的时间
        int changetime = GetNextDayAndNightChangeTime();

        // The remaining time comes from the current IsNight, not from _state, so the difference is
        // the elapsed part of the current state when _state equals currState. Example: night
        // length 36000 with 28000 left gives 8000.
        return alltimelength - changetime;
    }


    /// <summary>
    /// 得到当前白天或者黑夜效果加成属性
    /// </summary>
    /// <returns></returns>
    public List<KeyValuePair<long, int>> GetCurrDayAndNightAttrList()
    {
        List<KeyValuePair<long, int>> attrlist = new List<KeyValuePair<long, int>>();

        DayAndNightConfig cfg = GetCurrConfig();

        // The list always holds exactly one entry: the current config's attrId paired with 0.
        attrlist.Add(new KeyValuePair<long, int>(cfg.attrId, 0));

        return attrlist;
    }


}
