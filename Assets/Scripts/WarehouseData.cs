/*
 * Answers warehouse capacity questions per resource type and level from the full WarehouseConfig
 * table, which is copied into a list once at construction. Each limit query resolves a level,
 * falling back to the warehouse building's current level. It then fetches that level's config row
 * and scans the row's [type, amount] pairs for the resource. The amount can optionally be scaled
 * by attribute bonuses. A type with no matching pair yields 0.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using UnityEngine;

public class WarehouseData : BuildingItemData
{
    private WarehouseConfig nowLvConfig;

    private List<WarehouseConfig> m_nConfigs = new List<WarehouseConfig>();

    public WarehouseData(long sid) : base(sid)
    {
        WarehouseConfig[] config = YoukiaCore.ConfigManager.Instance.GetConfigDic<WarehouseConfig>();
        for (int i = 0; i < config.Length; i++)
        {
            this.m_nConfigs.Add(config[i]);
        }
    }

    /// <summary>
    /// Levels above the number of config rows are clamped to the row count before lookup by id; for
    /// example, 25 with 20 rows becomes 20. The row for the data's own LV is cached and refetched
    /// when the cached id no longer matches. A level with no matching id returns null.
    /// </summary>
    public WarehouseConfig GetConfigByLv(int lv)
    {
        if (lv > this.m_nConfigs.Count)
        {
            lv = this.m_nConfigs.Count;
        }
        if (lv == this.LV)
        {
            if (this.nowLvConfig == null || this.nowLvConfig.id != lv)
            {
                this.nowLvConfig = this.GetConfigById(lv);
            }
            return this.nowLvConfig;
        }
        return this.GetConfigById(lv);
    }
    
    private WarehouseConfig GetConfigById(int lv)
    {
        for (int i = 0; i < this.m_nConfigs.Count; i++)
        {
            if (this.m_nConfigs[i].id == lv)
            {
                return this.m_nConfigs[i];
            }
        }
        return null;
    }

    public long GetProtectedLimit(ResType type, int lv = -1, bool _IsAddPromotion = true)
    {
        // Only negative levels fall back to the building level here, so 0 is looked up as passed.
        // The storage and overflow queries instead fall back for anything below 1.
        if (lv < 0)
        {
            lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WareHouse);
        }
        WarehouseConfig config = this.GetConfigByLv(lv);
        for (int i = 0; i < config.protectedLimit.Length; i++)
        {
            if (config.protectedLimit[i][0] == (int)type)
            {
                long limit = config.protectedLimit[i][1];
                BuildingItemData MatchBuildingModel = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WareHouse);
                double linkRoleAddSpeedPercent = MatchBuildingModel.GetLinkRoleAddSpeedPercent();
                // With promotion, the result is the attribute-adjusted limit plus limit times the
                // linked role percent. For example, limit 1000, adjusted 1200 and percent 0.1 give
                // 1300, truncated to long on return.
                double finalValueAfterAttrInfluence = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(limit, AddAttrType.WareHorse_Protect) + limit * linkRoleAddSpeedPercent;
                return (long)((!_IsAddPromotion) ? limit : finalValueAfterAttrInfluence);
            }
        }
        return 0L;
    }
    
    public long GetStorageLimit(ResType type, int lv = -1, bool _IsAddPromotion = true)
    {
        if (lv < 1)
        {
            lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WareHouse);
        }
        WarehouseConfig config = this.GetConfigByLv(lv);
        for (int i = 0; i < config.storageLimit.Length; i++)
        {
            if (config.storageLimit[i][0] == (int)type)
            {
                long limit = config.storageLimit[i][1];
                return (long)((!_IsAddPromotion) ? limit : AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(limit, AddAttrType.WareHorse_Storage));
            }
        }
        return 0L;
    }

    
    public long GetOverFlow(ResType type, int lv = -1, bool _IsAddPromotion = true)
    {
        if (lv < 1)
        {
            lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WareHouse);
        }
        WarehouseConfig config = this.GetConfigByLv(lv);
        for (int i = 0; i < config.overFlow.Length; i++)
        {
            if (config.overFlow[i][0] == (int)type)
            {
                long overflow = config.overFlow[i][1];
                // Overflow is scaled with the WareHorse_Storage attribute, the same one storage
                // uses.
                return (long)((!_IsAddPromotion) ? overflow : AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(overflow, AddAttrType.WareHorse_Storage));
            }
        }
        return 0L;
    }

    
    public long GetStorageAndOverflow(ResType type, int lv = -1, bool _IsAddPromotion = true)
    {
        return this.GetStorageLimit(type, lv, _IsAddPromotion) + this.GetOverFlow(type, lv, _IsAddPromotion);
    }
    
    public long GetOutProtectedRes(ResType type)
    {
        // Coins above the protected amount, floored at 0: 5000 coins with 1300 protected gives
        // 3700, and 800 coins gives 0.
        long outProtectedRes = PlayerModel.Inst.GetCoinCount(type) - this.GetProtectedLimit(type, -1, true);
        outProtectedRes = ((outProtectedRes >= 0L) ? outProtectedRes : 0L);
        return outProtectedRes;
    }
    
    public bool IsNeedOverflowCheck(ResType type)
    {
        // Uses the data's own LV rather than the level reported by the building manager.
        WarehouseConfig config = this.GetConfigByLv(base.LV);
        if (config.overFlow != null && config.overFlow.Length != 0)
        {
            for (int i = 0; i < config.overFlow.Length; i++)
            {
                if (config.overFlow[i][0] == (int)type)
                {
                    long overflow = config.overFlow[i][1];
                    // Compares against storageLimit at the same index i, so this relies on
                    // overFlow and storageLimit listing types in the same order. It is true when
                    // overflow is at least the storage limit.
                    return overflow >= config.storageLimit[i][1];
                }
            }
        }
        return false;
    }
}
