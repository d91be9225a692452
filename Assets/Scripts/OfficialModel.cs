/*
 * Lazily created singleton for official ranks. Init fills the config table, computes the attribute
 * bonus for the player's current rank, starts a timer for the weekly refresh and subscribes to day
 * changes. SendGetOfficialInfo asks the server for rank holders only while the fetched flag is
 * clear. OnGetOfficialInfo rebuilds the per-country, per-office holder lists, sorts them by feat
 * and sets the flag. The timer clears that flag again, so the next request refetches. Dispose
 * clears the lists, unsubscribes and drops the instance, so the next Instance access builds a
 * model that needs Init again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaBridge;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;

public class OfficialModel : ModelBase
{
    /// <summary>
    /// Created on first Instance access and reset to null by Dispose.
    /// </summary>
    private static OfficialModel m_instance;

    /// <summary>
    /// OfficialConfig entries by id, filled by Init and read by every Get* lookup.
    /// </summary>
    private Dictionary<long, OfficialConfig> m_BaseDataDic;
    /// <summary>
    /// Country, then office id, then holders sorted by feat from highest to lowest.
    /// OnGetOfficialInfo replaces it wholesale.
    /// </summary>
    private Dictionary<PlayerCountry,Dictionary<long, List<OfficialData>>> m_dataList;
    /// <summary>
    /// Holds at most one entry: the attr id of the player's current rank config paired with 0. It
    /// is empty when that rank has no config.
    /// </summary>
    private List<KeyValuePair<long, int>> m_AttrIdDic;

    /// <summary>
    /// Set once a full rank reply has been parsed, and cleared by the weekly timer. While true,
    /// SendGetOfficialInfo skips the server.
    /// </summary>
    private bool m_bGetOfficialInfo;

    public static OfficialModel Instance
    {
        get 
        {
            if (m_instance == null)
            {
                m_instance = new OfficialModel();
            }
            return m_instance;
        }
    }

    public Dictionary<long, OfficialConfig> BaseDataDic
    {
        get{return m_BaseDataDic;}
    }

    public Dictionary<PlayerCountry, Dictionary<long, List<OfficialData>>> DataList
    {
        get { return m_dataList; }
    }

    public List<KeyValuePair<long, int>> AttrIdDic
    {
        get { return m_AttrIdDic; }
    }

    public OfficialModel()
    {
        m_BaseDataDic = new Dictionary<long, OfficialConfig>();
        m_dataList = new Dictionary<PlayerCountry,Dictionary<long, List<OfficialData>>>();
        m_AttrIdDic = new List<KeyValuePair<long, int>>();
    }

    public void Init()
    {
        m_BaseDataDic.Clear();

        // Later configs with the same id overwrite earlier ones in the dictionary.
        List<OfficialConfig> list = new List<OfficialConfig>(ConfigManager.Instance.GetConfigDic<OfficialConfig>());
        for (int i = 0; i < list.Count; i++)
        {
            m_BaseDataDic[list[i].id] = list[i];
        }

        // CalcAddAttr looks up the rank through GetConfig, so it must run after the table is
        // filled.
        CalcAddAttr();
        InitTimer();
        // Paired with the RemoveEvent call in Dispose.
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnReceiveAcrossDay);
    }

    private void InitTimer()
    {
        int timeInt = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Official_RefreshDay));
        // % 7 brings the configured value into 0–6 so it can be compared with DayOfWeek, where
        // Sunday is 0.
        int weekTime = timeInt % 7;
        DateTime time = TimeKit.GetNowDateTime();
        int day = (int)time.DayOfWeek;

        // The expression gives a day offset from 1 to 7 and never 0. For a target of 1 when today
        // is 3: (1-3+6)%7+1 = 5. When the target is today: 6%7+1 = 7, a full week ahead. Adding 6
        // before % keeps the value non-negative.
        int addtime = GameUtils.GetSecondsToSpecDay(0, 0, (weekTime - day + 6) % 7 + 1);
        // When the timer fires, SetGetInfoMark clears the flag and announces OfficialRank_Update.
        TimerManager.AddTimer(addtime, SetGetInfoMark, true);
    }

    private void OnReceiveAcrossDay(params object[] args)
    {        
        // Each day change resets the player's salary-collected state.
        PlayerModel.Inst.ResetIsGetSalayState();
    }

    public override void Dispose()
    {
        base.Dispose();
        m_dataList.Clear();
        m_AttrIdDic.Clear();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnReceiveAcrossDay);
        // After this, Instance creates a new model, and its tables stay empty until Init runs.
        m_instance = null;
    }

    public void UpdateOffcial()
    {
        bool calcFightValue = false;
        // Call after the rank changes. Fight value is recalculated only if the new rank's config
        // says so, and not at all when the rank has no config.
        long offcialLv = PlayerModel.Inst.OfficialLv;
        if (m_BaseDataDic.ContainsKey(offcialLv))
        {
            calcFightValue = m_BaseDataDic[offcialLv].ifChangeFightValue;
        }
        CalcAddAttr(calcFightValue);
    }

    public void SetGetInfoMark()
    {
        m_bGetOfficialInfo = false;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OfficialRank_Update);
    }
    #region 属性相关

    /// <summary>
    /// Rebuilds the attribute list from the current rank, then dispatches AddAttrRecalculate tagged
    /// with AddAttrSource.Official so listeners recompute the bonus.
    /// </summary>
    private void CalcAddAttr(bool calcFightValue = false)
    {
        m_AttrIdDic.Clear();
        OfficialConfig officialConfig = GetConfig(PlayerModel.Inst.OfficialLv);
        if (officialConfig != null)
        {
            long attrid = officialConfig.attr;
            m_AttrIdDic.Add(new KeyValuePair<long, int>(attrid, 0));
        }

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Official, calcFightValue);
    }
    #endregion
    public void SendGetOfficialInfo(CallBack back)
    {
        // With cached data, back runs at once. Otherwise it runs only when the server reports
        // success, and never on failure.
        if (m_bGetOfficialInfo == false)
        {
            GameNetBase.getNet<UserInfoNet>().GetOfficialInfo((state) =>
            {
                if (state && back != null)
                {
                    back();
                }
            });
        }
        else
        {
            if (back != null)
                back();
        }
    }

    /// <summary>
    /// Expects data.Value[i] to belong to country i+1. Each country entry is a list of [office id,
    /// [holders]], and each holder is [uid, name, icon, feat, union name, fight value].
    /// </summary>
    public void OnGetOfficialInfo(ErlArray data)
    {
        // Clearing first keeps the Add call for each country from throwing on a key left over from
        // an earlier reply.
        m_dataList.Clear();
        ErlArray dtArray = null;
        ErlArray tempArray = null;
        ErlArray tt = null;
        for (int i = 0; i < data.Value.Length; i++)
        {
            ErlArray countryArray = data.Value[i] as ErlArray;
            PlayerCountry country = (PlayerCountry)(i + 1);
            m_dataList.Add(country,new Dictionary<long, List<OfficialData>>());
            for (int j = 0; j < countryArray.Value.Length; j++)
            {
                dtArray = countryArray.Value[j] as ErlArray;
                long offical = GameUtils.Str2Long(dtArray.Value[0].getValueString());
                // When an office appears twice for a country, its holders merge into one list.
                if (!m_dataList[country].ContainsKey(offical))
                {
                    m_dataList[country].Add(offical, new List<OfficialData>());
                }

                tempArray = dtArray.Value[1] as ErlArray;
                for (int n = 0; n < tempArray.Value.Length; n++)
                {
                    tt = tempArray.Value[n] as ErlArray;
                    string uid = tt.Value[0].getValueString();
                    string name = tt.Value[1].getValueString();
                    string icon = tt.Value[2].getValueString();
                    int feat = GameUtils.Str2Int(tt.Value[3].getValueString());
                    string unionName = tt.Value[4].getValueString();
                    int fightValue = GameUtils.Str2Int(tt.Value[5].getValueString());
                    OfficialData temp = new OfficialData(uid,name, icon, feat, unionName, fightValue);

                    m_dataList[country][offical].Add(temp);
                }
                // List.Sort is not stable, so holders with equal feat may come out in any order.
                m_dataList[country][offical].Sort(OfficialDataComparer);
            }            
        }

        // Set only after the whole reply has been parsed.
        m_bGetOfficialInfo = true;
    }

    /// <summary>
    /// Returns -1 when a has more feat, which puts higher feat first. For example, feats 50, 120,
    /// 80 sort to 120, 80, 50.
    /// </summary>
    private int OfficialDataComparer(OfficialData a, OfficialData b)
    {
        int result = 0;
        if (a.feat > b.feat)
        {
            result = -1;
        }
        else if (a.feat < b.feat)
        {
            result = 1;
        }
        return result;
    }

    public List<OfficialData> GetOfficeDataByOffice(PlayerCountry playerCountry, long sid)
    {
        // The country must already be filled by OnGetOfficialInfo, or the indexer throws
        // KeyNotFoundException. An unknown office returns null.
        if (m_dataList[playerCountry].ContainsKey(sid))
        {
            return m_dataList[playerCountry][sid];
        }
        return null;
    }

    public int GetOfficialNumByOffice(PlayerCountry playerCountry, long sid)
    {
        // Same country precondition as above. An unknown office counts as 0.
        if (m_dataList[playerCountry].ContainsKey(sid))
        {
            return m_dataList[playerCountry][sid].Count;
        }
        return 0;
    }

    public List<OfficialConfig> GetPlayerNumLimitOfficeList()
    {
        List<OfficialConfig> listTemp = new List<OfficialConfig>();
        // Reads configs straight from ConfigManager rather than from m_BaseDataDic. It keeps, in
        // config order, only the offices whose maxNum is not zero.
        OfficialConfig[] official = ConfigManager.Instance.GetConfigDic<OfficialConfig>();
        for (int i = 0; i < official.Length; i++)
        {
            if (official[i].maxNum != 0 )
            {
                listTemp.Add(official[i]);
            }
        }
        return listTemp;
    }

#region Config数据相关

    /// <summary>
    /// 是否存在官印数据
    /// </summary>
    public bool IsExist(long id)
    {
        return m_BaseDataDic.ContainsKey(id);
    }

    /// <summary>
    /// 获取官印数据
    /// </summary>
    public OfficialConfig GetConfig(long id)
    {
        if (m_BaseDataDic.ContainsKey(id))
        {
            return m_BaseDataDic[id];
        }
        return null;
    }

    public string GetName(long id)
    {
        OfficialConfig config = GetConfig(id);
        if(config != null)
        {
            return config.name;
        }
        // With no config for the id, the name falls back to the localized Common_Civilian text.
        return Lang.get("Common_Civilian");
    }

    public int GetNeedLv(long id)
    {
        OfficialConfig config = GetConfig(id);
        if(config != null)
        {
            return config.needLv;
        }
        // 0 when there is no config for the id.
        return 0;
    }

    public string GetFeatDesc(long id)
    {
        string desc = string.Empty;
        OfficialConfig config = GetConfig(id);
        if(config == null)
        {
            return null;
        }
        int needFeat = config.needFeat;
        long hassFeat = PlayerModel.Inst.GetCoinCount(ResType.Res_Feats);
        // Builds "have/need". When short, the have part is wrapped in red rich text: 30 of 100
        // gives "<color=#fa4e4e>30</color>/100". Returns null when there is no config.
        if(hassFeat >= needFeat)
        {
            desc = string.Format("{0}/{1}", hassFeat, needFeat);
        }
        else
        {
            desc = string.Format("<color=#fa4e4e>{0}</color>/{1}",hassFeat, needFeat);
        }
        return desc;
    }

    public string GetFeatSubDesc(long id)
    {
        string desc = string.Empty;
        OfficialConfig config = GetConfig(id);
        if(config == null)
        {
            return null;
        }
        int needFeat = config.needFeat;
        // subFeat is stored in hundredths: 250 becomes 2.5. The result is an empty string when
        // this is zero and null when there is no config.
        float subPercent = config.subFeat /100.0f;
        if(subPercent != 0)
        {
            desc = Lang.get("PlayerInfo_FeatSub", subPercent);
        }
        return desc;
    }
    /// <summary>
    /// 是否可以任免间谍
    /// </summary>
    public bool IfCanAssignOrCancelSpy(long officialSid)
    {
        bool result = false;
        OfficialConfig config = GetConfig(officialSid);
        if(config != null)
        {
            // True only for a positive count. No config gives false.
            result = config.assignOrCancelSpyNum > 0;
        }
        return result;
    }

    public int GetAssignOrCancelSpyTimes(long officialSid)
    {
        int times = 0;
        OfficialConfig config = GetConfig(officialSid);
        if(config != null)
        {
            // Raw count from the config, or 0 when there is no config.
            times = config.assignOrCancelSpyNum;
        }
        return times;
    }
}
#endregion
