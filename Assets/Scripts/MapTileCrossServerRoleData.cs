/*
 * Caches, per city level, the cross-server resource capacities listed in that level's city config,
 * and answers capacity lookups for any level or for this tile's own level, returning 0 for
 * resources the config omits. Server data is parsed by the base role tile first, and the sprite id
 * is then replaced with a fixed value.
 */
using System.Collections.Generic;
using YoukiaCore;

public class MapTileCrossServerRoleData : MapTileRoleData
{
    Dictionary<int, Dictionary<ResType, int>> ResCapacityDic = new Dictionary<int, Dictionary<ResType, int>>();

    /// <summary>
    /// Fills the cache for a level only once; the empty entry is added before reading, so a config
    /// with no rows still caches an empty map and later lookups return 0.
    /// </summary>
    void InitResCapacityDic(int _lv)
    {
        if (ResCapacityDic.ContainsKey(_lv))
        {
            return;
        }

        ResCapacityDic.Add(_lv, new Dictionary<ResType, int>());
        long[][] config = GetMapCityConfig(_lv).CrossServerCapacity;
        for (int i = 0; i < config.Length; i++)
        {
            // Each config row is a pair of resource type and capacity; a later row with the same
            // type overwrites the earlier one.
            ResType resType = (ResType)(int)config[i][0];
            int capacity = (int)config[i][1];
            ResCapacityDic[_lv][resType] = capacity;
        }
    }

    public int GetCityResCapacity(int _lv, ResType _resType)
    {
        InitResCapacityDic(_lv);
        if (ResCapacityDic[_lv].ContainsKey(_resType))
        {
            return ResCapacityDic[_lv][_resType];
        }
        return 0;
    }

    public int GetCurrCityResCapacity(ResType _resType)
    {
        InitResCapacityDic(Lv);
        if (ResCapacityDic[Lv].ContainsKey(_resType))
        {
            return ResCapacityDic[Lv][_resType];
        }
        return 0;
    }

    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);
        spriteId = 239;
    }
}
