/*
 * Builds per-city-level first-occupation award lists for two categories, wall and army, from town
 * level config, and fetches first-occupation rankings for a city. Init fills both level lists, so
 * it has to run before GetAwardList. GetcityRank checks the town tile's occupation state, asks the
 * server and caches each reply by city sid. OpenFirstOccupyRankWindow opens the rank window with
 * that result. Dispose drops the singleton, so the next Inst call starts with an empty rank cache.
 */
using YoukiaCore;
using System.Collections.Generic;

public class CityFirstOccupyModel : ModelBase
{
    static CityFirstOccupyModel instance;
    public static CityFirstOccupyModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new CityFirstOccupyModel();
            }
            return instance;
        }
    }
    /// <summary>
    /// Config entry 0 is skipped, so list position 0 holds level 1 (config[1]); six config entries
    /// give five levels in each list.
    /// </summary>
    public void Init()
    {
        allLvAwardForWall = new List<List<KeyValuePair<string, List<AwardData>>>>();
        allLvAwardForArmy = new List<List<KeyValuePair<string, List<AwardData>>>>();
        MapTownLvConfig[] config = ConfigManager.Instance.GetConfigDic<MapTownLvConfig>();
        for (int i = 1; i < config.Length; i++)
        {
            string[][] configStr_wall = config[i].firstOccupyAwardForWall;
            allLvAwardForWall.Add(GetBaseAwardInfo(configStr_wall));

            string[][] configStr_army = config[i].firstOccupyAwardForArmy;
            allLvAwardForArmy.Add(GetBaseAwardInfo(configStr_army));
        }
    }
    /// <summary>
    /// Cached on first read, with 0 meaning not yet computed; this matches the level count Init
    /// builds, so six config entries give 5.
    /// </summary>
    int maxCityLv = 0;
    public int MaxCityLv
    {
        get
        {
            if (maxCityLv == 0)
            {
                maxCityLv = ConfigManager.Instance.GetConfigDic<MapTownLvConfig>().Length - 1;
            }
            return maxCityLv;
        }
    }

    /// <summary>
    /// Each row pairs a label string in column 0 with an award sid in column 1, which is looked up
    /// in AwardConfig and expanded into award items. A null table yields an empty list, so a level
    /// with no awards still takes its slot.
    /// </summary>
    List<KeyValuePair<string, List<AwardData>>> GetBaseAwardInfo(string[][] configStr)
    {
        List<KeyValuePair<string, List<AwardData>>> awardList = new List<KeyValuePair<string,List<AwardData>>>();
        if (configStr == null)
            return awardList;

        for (int i = 0; i < configStr.Length; i++)
        {
            string praseStr = configStr[i][0];
            long awardSid = GameUtils.Str2Long(configStr[i][1]);

            AwardConfig aConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(awardSid);
            List<AwardData> awardListTemp = aConfig.ParseItemToAwardData();

            awardList.Add(new KeyValuePair<string, List<AwardData>>(praseStr, awardListTemp));
        }
        return awardList;
    }

    List<List<KeyValuePair<string, List<AwardData>>>> allLvAwardForWall;
    List<List<KeyValuePair<string, List<AwardData>>>> AllLvAwardForWall
    {
        get
        {
            if (allLvAwardForWall == null)
            {
                allLvAwardForWall = null;
            }
            return allLvAwardForWall;
        }
    }

    List<List<KeyValuePair<string, List<AwardData>>>> allLvAwardForArmy;
    List<List<KeyValuePair<string, List<AwardData>>>> AllLvAwardForArmy
    {
        get
        {
            if (allLvAwardForArmy == null)
            {
                allLvAwardForArmy = null;
            }
            return allLvAwardForArmy;
        }
    }

    public enum InfoType
    {
        wall,
        army,
    }

    public List<KeyValuePair<string, List<AwardData>>> GetAwardList(InfoType type, int cityLv)
    {
        // Level 1 maps to index 0, and out-of-range levels are clamped below: with five levels,
        // cityLv 7 gives 6, clamped to 4 (level 5), and cityLv 0 gives -1, clamped to 0.
        int index = cityLv - 1;
        List<List< KeyValuePair<string, List<AwardData>>>> awards = new List<List<KeyValuePair<string, List<AwardData>>>>();
        switch (type)
        {
            case InfoType.wall:
                awards = AllLvAwardForWall;
                break;
            case InfoType.army:
                awards = AllLvAwardForArmy;
                break;
        }
        if (awards.Count == 0)
        {
            return new List<KeyValuePair<string, List<AwardData>>>();
        }
        index = UnityEngine.Mathf.Clamp(index, 0, awards.Count - 1);
        return awards[index];
    }

    Dictionary<long, CityFirstOccupyRank> cityRankInfo = new Dictionary<long, CityFirstOccupyRank>();
    /// <summary>
    /// The callback runs at once for a cached city or, with null, for a missing or unoccupied town;
    /// otherwise it runs after the server reply.
    /// </summary>
    public void GetcityRank(long citysid, CallBack<CityFirstOccupyRank> callBack)
    {
        if (cityRankInfo.ContainsKey(citysid))
        {
            callBack(cityRankInfo[citysid]);
            return;
        }
        MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(citysid);
        MapTileTownData townData = MapModel.Inst.GetMapTileData(config.TownPosInt, true) as MapTileTownData;
        // A missing town tile or one without occupation data yields null without contacting the
        // server.
        if (townData == null)
        {
            callBack(null);
            return;
        }
        if (townData.OccupyData == null)
        {
            callBack(null);
            return;
        }
        GameNetBase.getNet<MapNet>().GetCityFirstOccupyRank(citysid, (object arr) =>
        {
            CityFirstOccupyRank cityRank = new CityFirstOccupyRank(arr as ErlArray);
            // Stored before the callback runs, so later calls for the same city are answered from
            // the cache and not refetched.
            cityRankInfo[citysid] = cityRank;
            callBack(cityRank);
        });
    }

    public void OpenFirstOccupyRankWindow(long citysid)
    {
        GetcityRank(citysid, (data) => {
            if (data == null)
            {
                Log.Warning("Haven't get First Occupy Rank Info");
                return;
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FirstOccupyRankWindow, data);
        });
    }

    public override void Dispose()
    {
        base.Dispose();
        instance = null;
    }
}
