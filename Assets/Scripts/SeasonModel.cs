/*
 * Works out the current season from the days since server open, cycling through the season configs
 * as a repeating year whose length is the sum of their day counts. The constructor loads every
 * config and that year length; Init picks the current season and its attribute, schedules itself
 * for the next day and raises update events. Getters read the current config through GetConfig,
 * which returns null for unknown ids, so they fall back to -1, the zero vector or an empty string.
 * In cross-server play Init and GetSeasonByTime skip the day arithmetic and use a fixed id.
 */
using System.Collections.Generic;
using YoukiaCore;
using workspace.cbexcel.bean;
using UnityEngine;
using YoukiaUnity.App;
/// <summary>
/// 季节数据，活动数据
/// </summary>
public class SeasonModel : ModelBase
{
    private static SeasonModel m_Instance;
    public static SeasonModel Instance
    {
        get
        {
            // Created lazily; Dispose clears this field, so the next access rebuilds from config.
            if (m_Instance == null)
            {
                m_Instance = new SeasonModel();
            }
            return m_Instance;
        }
    }
    //主存储
    private Dictionary<long, SeasonConfig> m_BaseDataDic = new Dictionary<long, SeasonConfig>();
    public Dictionary<long, SeasonConfig> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }

    private long m_nCurSeasonId;//当前sessionid
    public long CurSeasonId
    {
        get { return m_nCurSeasonId; }
    }

    private List<KeyValuePair<long, int>> m_AttrIdDic = new List<KeyValuePair<long, int>>();//当前buff对应的属性,以及该属性的加成类型
    public List<KeyValuePair<long, int>> AttrIdDic
    {
        get { return m_AttrIdDic; }
    }

    private int m_nCurDayOfSeason;//当前的开服天数
    private int m_nCurSeasonDay;//当前的seasonid持续的天数
    private int m_nYearTime;

    public SeasonModel()
    {
        SeasonConfig[] all = ConfigManager.Instance.GetConfigDic<SeasonConfig>();
        for (int i = 0; i < all.Length; i++)
        {
            m_BaseDataDic[all[i].id] = all[i];
            // The year length is the sum of all season lengths, e.g. three 10-day seasons make 30.
            m_nYearTime += all[i].day;
        }
    }


    public void Init()
    {
        m_AttrIdDic.Clear();
        int passDay = CommonModel.Inst.GetOpenServerPassDay();
        m_nCurDayOfSeason = passDay % m_nYearTime;
        // The day of the year is 1-based: a remainder of 0 means the last day of the year, not day
        // 0.
        if (m_nCurDayOfSeason == 0)//30/30=0
        {
            m_nCurDayOfSeason = m_nYearTime;
        }
        List<SeasonConfig> configs = new List<SeasonConfig>(m_BaseDataDic.Values);
        if (!CrossBattleModel.Inst.IsInServer)
        {
            // Walks the seasons in the dictionary's enumeration order, subtracting each length
            // until the day fits. E.g. with three 10-day seasons and 45 days passed, 45 % 30 = 15;
            // the first season takes 10, leaving day 5 of the second. Afterwards m_nCurDayOfSeason
            // holds the day within the current season.
            for (int i = 0; i < configs.Count; i++)
            {
                if (m_nCurDayOfSeason - configs[i].day <= 0)
                {
                    m_nCurSeasonId = configs[i].id;
                    m_nCurSeasonDay = configs[i].day;
                    break;
                }
                else
                {
                    m_nCurDayOfSeason -= configs[i].day;
                }
            }
            SeasonConfig config = GetConfig(m_nCurSeasonId);
            if (config != null)
            {
                m_AttrIdDic.Add(new KeyValuePair<long, int>(config.attr, 0));
            }
            //下一天刷新
            TimerManager.RemoveTimer(Init);
            // The pending timer was removed just before, so only one refresh stays scheduled when
            // Init reruns early; a non-positive delay schedules none.
            int secTime = GameUtils.GetSecondsToSpecDay(0, 0, 1);//距离下一天还有多少秒
            if (secTime > 0)
            {
                TimerManager.AddTimer(secTime, Init);
            }
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Season_Update);
            // The attribute list was just rebuilt with the season's attribute and bonus type 0, so
            // listeners recalculating added attributes see it.
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Season);
        }
        else
        {
            //跨服战玩法中，默认第一个季节
            m_nCurSeasonId = 18001;
        }
    }

    public string GetColdTime()//经过这么多天后下一个季节到来    
    {
        // Days until the next season, counting today: day 5 of a 10-day season gives 10 - 5 + 1 =
        // 6.
        int coldDay = m_nCurSeasonDay - m_nCurDayOfSeason + 1;
        int time = GameUtils.GetSecondsToSpecDay(0, 0, coldDay);
        return GameUtils.GetTimeEnglishDescWithDay(time);
    }

    //按照开服时间获取季节配置
    public SeasonConfig GetSeasonByTime(int time)
    {
        if (!CrossBattleModel.Inst.IsInServer)
        {
            int day = CommonModel.Inst.GetServerPassDayToSpecTime(time);
            // Same day walk as Init for any given time, but without changing state; the
            // year-length check avoids a modulo by zero when there are no configs. If the day
            // overruns every season, sid stays 0.
            int dayOfSeason = m_nYearTime > 0 ? day % m_nYearTime : day;
            if (dayOfSeason == 0)
            {
                dayOfSeason = m_nYearTime;
            }
            long sid = 0;
            List<SeasonConfig> configs = new List<SeasonConfig>(m_BaseDataDic.Values);
            for (int i = 0; i < configs.Count; i++)
            {
                if (dayOfSeason - configs[i].day <= 0)
                {
                    sid = configs[i].id;
                    break;
                }
                else
                {
                    dayOfSeason -= configs[i].day;
                }
            }
            SeasonConfig config = GetConfig(sid);
            return config;
        }
        else
        {
            //跨服战固定季节Id
            SeasonConfig config = GetConfig(m_nCurSeasonId);
            return config;
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        m_nCurSeasonId = 0;
        m_BaseDataDic.Clear();
        m_AttrIdDic.Clear();
        // Dropping the instance makes the next access rerun the constructor, which refills the
        // cleared dictionary.
        m_Instance = null;
    }

    /// <summary>
    /// 获取当前主城背景声音
    /// </summary>
    public long GetCurSeasonMainAudioPath()
    {
        var config = GetCurSeasonConfig();
        if (config != null)
        {
            return config.mainAudioPath;
        }
        return -1L;
    }
    /// <summary>
    /// 获取当前主城环境声音
    /// </summary>
    public long GetCurSeasonMainEnvirAudioPath()
    {
        var config = GetCurSeasonConfig();
        if (config != null)
        {
            return config.mainAudioEnvirPath;
        }
        return -1L;
    }
    /// <summary>
    /// 获取当前主城环境声音位置
    /// </summary>
    public Vector3 GetCurSeasonMainEnvirAudioPosition()
    {
        var config = GetCurSeasonConfig();
        if (config != null)
        {
            var postion = config.mainAudioEnvirPosition;
            // Reads the first three entries of the configured position as x, y and z.
            return new Vector3(postion[0], postion[1], postion[2]);
        }
        return default(Vector3);
    }

    /// <summary>
    /// 获取当前地图背景声音
    /// </summary>
    public long GetCurSeasonMapAudioPath()
    {
        var config = GetCurSeasonConfig();
        if (config != null)
        {
            return config.mapAudioPath;
        }
        return -1L;
    }

    /// <summary>
    /// 获取当前季的配置
    /// </summary>
    public SeasonConfig GetCurSeasonConfig()
    {
        return GetConfig(m_nCurSeasonId);
    }

    public SeasonConfig GetConfig(long sid)
    {
        if (!m_BaseDataDic.ContainsKey(sid))
        {
            return null;
        }
        return m_BaseDataDic[sid];
    }

    public string GetIcon(long sid)
    {
        SeasonConfig seasonConfig = GetConfig(sid);
        if (seasonConfig != null)
        {
            return seasonConfig.icon;
        }
        return "";
    }
}
