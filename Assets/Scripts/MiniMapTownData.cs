/*
 * Wraps a town's MapAreaTownConfig with its runtime owner (Country, SociatyUid) and experience,
 * and derives from these and from the global models its level, wall HP, tech levels, buildable
 * building counts, nearby map positions and minimap sprite and name color. Setting Exp recomputes
 * the level and dispatches OnCityLvUp when it changes, while Lv clamps the stored level into the
 * config's min/max range for every other lookup. Several results are cached lazily per instance:
 * the town type, the tech table, position lists keyed by area size, buildable counts keyed by
 * level, and the building unlock lookup. The cross-server flag is read only when a building cache
 * is first filled, so those caches keep whichever unlock set was active at that first call.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity;
using YoukiaCore;
using UnityEngine;

public class MiniMapTownData
{
    /// <summary>
    /// Derived from config.id, so config must be assigned before any use; both constructors set it
    /// first.
    /// </summary>
    public long SID
    {
        get { return config.id; }
    }

    public int Country;

    public string SociatyUid;

    public string SociatyName;

    public MapAreaTownConfig config;

    /// <summary>
    /// default(TownType) marks the type as not yet resolved, so if the resolved type itself equals
    /// the default, the lookup runs again on every access.
    /// </summary>
    private TownType townType = default(TownType);

    public long areaSID;

    public TownType TownType
    {
        get
        {
            // The monarch table takes priority over config.type; otherwise type 3 gives
            // PrimaryTown and every other value gives MiddleTown.
            if (townType == default(TownType))
            {
                //先查他配置中有没有，没有最后才查类型以免错误。
                var monarchConfigs = MonarchModel.Instance.GetMonarchConfigDic();
                if (monarchConfigs.ContainsKey(SID))
                {
                    townType = monarchConfigs[SID];
                }
                else
                {
                    townType = config.type == 3 ? TownType.PrimaryTown : TownType.MiddleTown;
                }
            }
            return townType;
        }
    }

    /// <summary>
    /// Position lists cached by area size for GetNaarCityPosListForSize, each computed once per
    /// size.
    /// </summary>
    private Dictionary<int, List<int>> NaarCityPosList = new Dictionary<int, List<int>>();
    /// <summary>
    /// Same caching by area size, but filled from the size in the current level row by
    /// GetNowCanBuildPosList.
    /// </summary>
    private Dictionary<int, List<int>> CanBuildPosDic = new Dictionary<int, List<int>>();

    private int exp;

    /// <summary>
    /// Raw level from GetLvByExp, not clamped; read through Lv for lookups.
    /// </summary>
    private int level;

    /// <summary>
    /// Filled lazily by TownTechDic; GetTownTechDicForLv builds a fresh table each call instead of
    /// reading this one.
    /// </summary>
    private Dictionary<int, Dictionary<long, int>> townTechDic;

    /// <summary>
    /// Built once on the first GetUnlockLvCanBuildBySid call: building sid to the first unlock row
    /// id listing it.
    /// </summary>
    private Dictionary<long, int> TownBuildingUnlockDic;

    /// <summary>
    /// Per-level cache of building sid to allowed count, filled by GetCanBuildDicByLv.
    /// </summary>
    private Dictionary<int, Dictionary<long, int>> CanBuildTownBuildingDic = new Dictionary<int, Dictionary<long, int>>();

    public MiniMapTownData(MapAreaTownConfig _config, int _exp = 0)
    {
        config = _config;
        // Assigning through Exp sets level, so construction dispatches OnCityLvUp with old level 0
        // whenever _exp maps to a nonzero level.
        Exp = _exp;
    }

    public MiniMapTownData(long sid, int _exp = 0)
    {
        // Looks the config up by sid; the same rules hold as for the other constructor.
        config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
        Exp = _exp;
    }

    public MapTownLvConfig GetCurrTownLvConfig()
    {
        // Uses the clamped Lv, so an out-of-range raw level still finds a level row.
        return MapTownModel.Inst.GetTownLvConfig(Lv);
    }

    public int Exp
    {
        get
        {
            return exp;
        }
        set
        {
            exp = value;
            // The old level is saved before recomputing so the event can carry both old and new
            // values plus this town.
            int oldLv = level;
            level = GetLvByExp(exp);
            if (oldLv != level)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnCityLvUp, oldLv, level, this);
            }
        }
    }

    public int Lv
    {
        // Example: minlevel 1, maxlevel 10; a raw level of 12 reads as 10 and a raw level of 0
        // reads as 1.
        get { return Mathf.Clamp(level, config.minlevel, config.maxlevel); }
    }

    public int GetLvByExp(int _exp)
    {
        MapTownLvConfig[] configs = ConfigManager.Instance.GetConfigDic<MapTownLvConfig>();
        // Converts using every MapTownLvConfig row through GameUtils.ExpToLv; ignores this town's
        // min/max.
        return GameUtils.ExpToLv<MapTownLvConfig>(configs, _exp);
    }

    /// <summary>
    /// 根据等级获得城市经验，大于最大等级，转为城池经验
    /// </summary>
    /// <param name="_lv">等级</param>
    /// <returns>对应经验</returns>
    public int GetExpByLv(int _lv)
    {
        // Only the upper bound is capped: with maxlevel 10, _lv 12 reads row 10, while Lv - 1 at
        // level 1 asks for row 0 unchanged.
        _lv = Mathf.Min(_lv, config.maxlevel);
        var result = ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(_lv);
        return result.Exp;
    }

    public int GetNowLvExp
    {
        get
        {
            return GetExpByLv(Lv);
        }
    }

    public int GetLastLvExp
    {
        get
        {
            return GetExpByLv(Lv - 1);
        }
    }

    /// <summary>
    /// Example: row Lv - 1 has Exp 100, row Lv has Exp 250 and Exp is 180; beyond is 80 and the
    /// segment (below) is 150.
    /// </summary>
    public int GetCurrentLVBeyond
    {
        get { return Exp - GetLastLvExp; }
    }

    public int GetCurrentLVSegment
    {
        get { return GetNowLvExp - GetLastLvExp; }
    }

    /// <summary>
    /// Base HP comes from the current level row, chosen by map type and then by town type (local)
    /// or granary (cross-server); the country bonus, town cycle adjustment and round-up follow.
    /// </summary>
    public int BaseWallHp
    {
        get
        {
            var lvConfig = GetCurrTownLvConfig();
            int result = 0;
            if (MapModel.Inst.currMapType == MapType.Local)
            {
                if (config.type == 3)
                {
                    result = lvConfig.Town3WallHP;
                }
                else
                {
                    result = lvConfig.Town4WallHP;
                }
            }
            else
            {
                if (IsGranary())
                {
                    result = lvConfig.CrossServerGranaryWallHP;
                }
                else
                {
                    result = lvConfig.CrossServerTownWallHP;
                }
            }

            var hpDouble = (double)result;
            // Own-country towns use the player's attribute bonuses; other real countries use that
            // country's bonuses for the owning Sociaty; None and Max keep the base value.
            if (((int)PlayerModel.Inst.Country) == Country)
            {
                hpDouble = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(result, AddAttrType.CityAttr_Hp);;
            }
            else if (Country != (int)PlayerCountry.None && Country != (int)PlayerCountry.Max)
            {
                hpDouble = MonarchModel.Instance.GetOtherCountryAttrByInfluence(result, AddAttrType.CityAttr_Hp, (PlayerCountry)Country, SociatyUid);
            }
            hpDouble = MapTownModel.Inst.CaleBaseHpForTownCycle(SID, hpDouble);
            // Rounded up, e.g. 1000.2 becomes 1001.
            return (int)Math.Ceiling(hpDouble);
        }
    }

    public Dictionary<long, int> GetNowTownTechDicForLv()
    {
        return GetTownTechDicForLv(Lv);
    }

    /// <summary>
    /// Walks the keys from last to first in the order the dictionary yields them, so it returns the
    /// highest threshold at or below lv when the keys come out ascending. Example: keys 1, 5, 10
    /// and lv 7 give the table for 5; lv below every key gives a new empty table.
    /// </summary>
    public Dictionary<long, int> GetTownTechDicForLv(int lv)
    {
        Dictionary<int, Dictionary<long, int>> techDic = GetTownTechDic();
        List<int> lvs = new List<int>(techDic.Keys);
        for (int i = lvs.Count - 1; i >= 0; i--)
        {
            if (lvs[i] <= lv)
            {
                return techDic[lvs[i]];
            }
        }
        return new Dictionary<long, int>();
    }



    public Dictionary<int, Dictionary<long, int>> TownTechDic
    {
        get
        {
            if (townTechDic == null)
            {
                townTechDic = GetTownTechDic();
            }
            return townTechDic;
        }

    }

    private Dictionary<int, Dictionary<long, int>> GetTownTechDic()
    {
        Dictionary<int, Dictionary<long, int>> dic = new Dictionary<int, Dictionary<long, int>>();

        // TechAtrriIds must not be null, since the List constructor throws on a null collection.
        List<long> teches = new List<long>(config.TechAtrriIds);
        //如果有有科技的
        if (config.TechLvWithCityLv != null && config.TechLvWithCityLv.Length > 0)
        {
            // Each row is [cityLv, techLv for tech 0, techLv for tech 1, ...] and needs one more
            // entry than there are techs. Example: row {5, 2, 0, 3} with techs A, B, C gives
            // dic[5] = {A:2, C:3}; Add throws on a repeated city level.
            for (int i = 0; i < config.TechLvWithCityLv.Length; i++)
            {
                int lv = config.TechLvWithCityLv[i][0];
                dic.Add(lv, new Dictionary<long, int>());
                for (int j = 0; j < teches.Count; j++)
                {
                    int techLv = config.TechLvWithCityLv[i][j + 1];
                    if (techLv > 0)
                    {
                        dic[lv].Add(teches[j], techLv);
                    }
                }
            }
        }
        else
        {
            // Without per-level rows, every level from minlevel to maxlevel maps each tech to a
            // tech level equal to the city level.
            for (int i = config.minlevel; i <= config.maxlevel; i++)
            {
                dic.Add(i, new Dictionary<long, int>());
                for (int j = 0; j < teches.Count; j++)
                {
                    dic[i].Add(teches[j], i);
                }
            }
        }

        return dic;
    }

    public bool IsChangeFightValue()
    {
        // True as soon as any tech active at the current level has ifChangeFightValue; techs
        // without a config row are skipped.
        Dictionary<long, int> dic = GetNowTownTechDicForLv();
        List<long> list = new List<long>(dic.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            var techConfig = ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(list[i]);
            if (techConfig != null && techConfig.ifChangeFightValue)
            {
                return true;
            }
        }
        return false;
    }

    public int MaxExploreNum()
    {
        // This local shadows the config field, so the town type below is read through this.config.
        var config = GetCurrTownLvConfig();
        //3级城市，4级城市
        if (this.config.type == 3)
        {
            return config.Town3ExploreNum;
        }
        return config.Town4ExploreNum;
    }

    public Color32 GetNameColor()
    {
        Color32 color = new Color32(226, 213, 191, 255);
        // Three cases: a town not in the player's country; a town in the player's country owned by
        // the player's Sociaty; and any other town in the player's country.
        if (Country != (int)PlayerModel.Inst.Country)
        {
            color = new Color32(250, 78, 78, 255);
        }
        else if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Uid == SociatyUid)
        {
            color = new Color32(112, 247, 141, 255);
        }
        else
        {
            color = new Color32(129, 203, 255, 255);
        }
        return color;
    }

    public string IconSpriteName
    {
        get
        {
            if (CrossBattleModel.Inst.IsInServer)
            {
                string result = "";
                // 0 means no owning Sociaty, 2 means the player's own Sociaty, 3 means another
                // Sociaty.
                int ownerType = string.IsNullOrEmpty(SociatyUid) ? 0 : (IsMineTown ? 2 : 3);
                // IsWuCao is tested before IsGranary, so a town matching both takes the first
                // branch.
                if (IsWuCao())
                {
                    result = "MiniMap_Cross_Granary_" + ownerType;
                }
                else if (IsGranary())
                {
                    result = "MiniMap_Cross_WuCao_" + ownerType;
                }
                else
                {
                    result = "MiniMap_" + TownType + "_" + ownerType;
                }
                return result;
            }
            // Outside cross-server the suffix is the country number, e.g. "MiniMap_PrimaryTown_2".
            return "MiniMap_" + TownType + "_" + Country;
        }
    }

    /// <summary>
    /// 获得靠近这个主城的，相对于主城四面的城池
    /// </summary>
    /// <returns></returns>
    public List<int> GetNaarCityPosListForSize(int _size)
    {
        // The cached list instance is returned on every call, so changes a caller makes to it
        // persist in the cache.
        if (!NaarCityPosList.ContainsKey(_size))
        {
            var list = MapUtils.GetMapInfoAreaPosList(config.UVCoord[0], config.UVCoord[1], _size, config.type);
            NaarCityPosList.Add(_size, list);
        }

        return NaarCityPosList[_size];
    }

    /// <summary>
    /// 获得当前等级的城池的可以建造城池范围的坐标
    /// </summary>
    /// <returns></returns>
    public List<int> GetNowCanBuildPosList()
    {
        // Caching by size means levels that share a canBuildAreaSize share one list.
        int size = GetCurrTownLvConfig().canBuildAreaSize;
        if (!CanBuildPosDic.ContainsKey(size))
        {
            var list = MapUtils.GetMapInfoAreaPosList(config.UVCoord[0], config.UVCoord[1], size, config.type);
            CanBuildPosDic.Add(size, list);
        }

        return CanBuildPosDic[size];
    }

    public bool IsMineTown
    {
        get
        {
            // Without a Sociaty this is false even when SociatyUid is empty.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }
            return SociatySystemModel.Inst.GetMySociatyUid().Equals(SociatyUid);
        }
    }

    public Dictionary<long, int> GetCanBuildDicByLv(int lv)
    {
        // The unlock set (local or cross-server) is picked by IsInServer only when this level is
        // first filled.
        if (!CanBuildTownBuildingDic.ContainsKey(lv))
        {
            CanBuildTownBuildingDic[lv] = new Dictionary<long, int>();
            var curLvCanBuild = MapTownModel.Inst.GetTownBuildingUnlockConfig(lv);
            long[][] unlocks = curLvCanBuild.unlockBuilding;
            if (CrossBattleModel.Inst.IsInServer)
            {
                unlocks = curLvCanBuild.crossServerUnlockBuilding;
            }
            // Each entry is [building sid, count]; a null set caches an empty table and a repeated
            // sid keeps the later count.
            for (int i = 0; unlocks != null && i < unlocks.Length; i++)
            {
                long bsid = unlocks[i][0];
                int num = (int)unlocks[i][1];
                CanBuildTownBuildingDic[lv][bsid] = num;
            }
        }
        return CanBuildTownBuildingDic[lv];
    }

    public Dictionary<long, int> GetCurrLvCanBuildDic
    {
        get
        {
            return GetCanBuildDicByLv(Lv);
        }
    }

    public int GetCurrLvCanBuildNumBySid(long sid)
    {
        var tmpDic = GetCurrLvCanBuildDic;
        if (tmpDic.ContainsKey(sid))
        {
            return tmpDic[sid];
        }
        // A building not listed for the current level counts as 0 allowed.
        return 0;
    }

    public int GetUnlockLvCanBuildBySid(long sid)
    {
        if (TownBuildingUnlockDic == null)
        {
            TownBuildingUnlockDic = new Dictionary<long, int>();
            var configs = ConfigManager.Instance.GetConfigDic<TownBuildingUnlockConfig>();
            // Rows are scanned in array order and only the first row listing a sid is kept.
            // Example: rows id 3 and 5 both listing sid 100 give 3; a sid never listed gives -1.
            for (int i = 0; i < configs.Length; i++)
            {
                long[][] unlocks = configs[i].unlockBuilding;
                if (CrossBattleModel.Inst.IsInServer)
                {
                    unlocks = configs[i].crossServerUnlockBuilding;
                }

                if (unlocks != null)
                {
                    for (int j = 0; j < unlocks.Length; j++)
                    {
                        long csid = unlocks[j][0];
                        if (!TownBuildingUnlockDic.ContainsKey(csid))
                        {
                            TownBuildingUnlockDic[csid] = (int)configs[i].id;
                        }
                    }
                }
            }
        }

        if (!TownBuildingUnlockDic.ContainsKey(sid))
        {
            return -1;
        }
        return TownBuildingUnlockDic[sid];
    }

    public KeyValuePair<int, int> GetNextCanBuildNumChangeOnLv(long bsid)
    {
        int curNum = GetCurrLvCanBuildNumBySid(bsid);
        Dictionary<long, int> dic = null;
        // Searches upward from the level after Lv. Example: current count 1 and level 6 allows 2
        // gives (6, 2); no increase up to maxlevel gives (0, 0).
        for (int i = Lv + 1; i <= config.maxlevel; i++)
        {
            dic = GetCanBuildDicByLv(i);
            if (dic.ContainsKey(bsid) && curNum < dic[bsid])
            {
                return new KeyValuePair<int, int>(i, dic[bsid]);
            }
        }
        return new KeyValuePair<int, int>(0, 0);
    }

    /// <summary>
    /// 开启的所有的建筑
    /// </summary>
    /// <returns></returns>
    public List<MapBuildingConfig> GetOpenBuildingList()
    {
        List<MapBuildingConfig> result = new List<MapBuildingConfig>();
        // The maxlevel table is taken as the full set of buildings this town can ever open.
        Dictionary<long, int> dic = GetCanBuildDicByLv(config.maxlevel);
        List<long> sids = new List<long>(dic.Keys);
        for (int i = 0; i < sids.Count; i++)
        {
            result.Add(ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(sids[i]));
        }
        return result;
    }

    public bool InGiveUpTimer
    {
        get
        {
            // Asks the queue manager on each access, so it follows the queue's current state.
            return GiveUpQueue != null;
        }
    }

    public MSGQueueItemData GiveUpQueue
    {
        get
        {
            return MSGQuequeManager.Inst.GetMSGQueue(SID, MSGQueueType.GivingUpCity);
        }
    }

    public bool IsGranary()
    {
        return TileMapData.IsGranary(config.mapShowType);
    }

    /// <summary>
    /// 显示类型是247的就是无草
    /// </summary>
    public bool IsWuCao()
    {
        return config.mapShowType == 247;
    }

    public string GetOutPutStr(MiniMapTownData data)
    {
        // Reads the argument's config, not this instance's.
        return Lang.get("MapTown_Desc", data.config.LastScoreOfGranary);
    }
}
