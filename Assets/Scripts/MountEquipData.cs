/*
 * Models a mount equipment item whose current strengthen level (m_quality) sits on top of its base
 * item data. It can be built from explicit values or from a server array. Its strengthen checks,
 * batch costs and one-key counts all read a per-level money table from MountEquipStrengthConfig,
 * indexed by the current level and capped by CanStrengthMax. Resolve refunds the money table
 * summed up to the current level, plus the resolve item from the config.
 */
using YoukiaCore;
using UnityEngine;
using YoukiaBridge;
/// <summary>
/// 京灵装备
/// </summary>

public class MountEquipData : ItemData
{

    /// <summary>
    /// Current strengthen level; every cost lookup uses it directly as an index into the strengthen
    /// config's Money array.
    /// </summary>
    private int m_quality;
    public int state;

    public int BaseQuality
    {
        get
        {
            return baseData.quality;
        }
    }

    public int CurrentQuality
    {
        get
        {
            return m_quality;
        }
        set
        {
            m_quality = value;
        }
    }

    private int MaxQuality
    {
        get
        {
            // Example: base quality 2 with StrengthenMax 10 gives 12.
            return BaseQuality + baseConfig.StrengthenMax;
        }
    }

    //获取配置表里的基础数据
    public MountEquipConfig baseConfig
    {
        get
        {
            return GetBaseData<MountEquipConfig>();
        }
    }

    //可强化的最大级数，非硬性限死,会根据玩家等级和物品自身属性来判断
    public int CanStrengthMax
    {
        get
        {
            // Starts from the config cap; a nonzero StrengthenMaxForPlayer adds a second cap that
            // scales with player level, and the smaller one wins. Example: cap 20, per-player
            // factor 2, level 7 gives min(20, 14) = 14. The final int cast truncates any fraction.
            var configMax = (float)GetBaseData<MountEquipConfig>().StrengthenMax;
            if (GetBaseData<MountEquipConfig>().StrengthenMaxForPlayer != 0)
            {
                configMax = Mathf.Min(configMax, (GetBaseData<MountEquipConfig>().StrengthenMaxForPlayer * PlayerModel.Inst.Lv));
            }
            return (int)configMax;
        }

    }

    protected MountEquipData()
        : base()
    {

    }

    public MountEquipData(long sid, string uid, int quality, int count = 1)
		: base(sid, uid, count)
    {
        m_quality = quality;
    }

    /// <summary>
    /// Expected array layout: [0] config id, [1] uid, [2] strengthen level; count is always 1 here.
    /// </summary>
    public MountEquipData(ErlArray array)
    {
        int index = 2;
        count = 1;

        baseData = NewBasdData(long.Parse(array.Value[0].getValueString()));
        // sid is taken from the loaded config's id rather than parsed a second time from the
        // array.
        sid = baseData.id;
        uid = array.Value[1].getValueString();
        m_quality = GameUtils.Str2Int(array.Value[index++].getValueString());
    }

    public override ItemConfig NewBasdData(long sid)
    {
        return ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(sid);
    }

    public bool CanStrength()
    {
        bool result = true;
        // At or above the cap, this returns false before the cost table is touched.
        if (m_quality >= CanStrengthMax)
        {
            //没有下一级了
            result = false;
            return result;
        }

        var eConfig = ConfigManager.Instance.GetConfigFromDic<MountEquipStrengthConfig>(baseData.id);
        // Money[level] is the price of going from this level to the next one, so level 3 pays
        // Money[3].
        int strengthCost = eConfig.Money[m_quality];
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, strengthCost))
        {
            result = false;
            return result;
        }
        return result;
    }

    public bool IsReachMaxLevel()
    {
        if(m_quality>=CanStrengthMax)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 批量强化的消耗
    /// </summary>
    /// <param name="intersify"></param>
    /// <param name="number"></param>
    /// <returns></returns>
    public System.Collections.Generic.List<NeedItem> GetStrengthCost(int intersify, int number = 1)
    {
        System.Collections.Generic.List<NeedItem> itemList = new System.Collections.Generic.List<NeedItem>();
        var eConfig = ConfigManager.Instance.GetConfigFromDic<MountEquipStrengthConfig>(baseData.id);
        int strengthCost = 0;
        // Adds costs level by level, stopping at the cap or after `number` levels. On the first
        // level whose running total is unaffordable it breaks, but that level's cost has already
        // been added. Example: level 3, number 2, Money[3]=100, Money[4]=150, both affordable,
        // gives 250.
        for (int i = m_quality; i < CanStrengthMax && i < m_quality + number; i++)
        {
            strengthCost += eConfig.Money[i];
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, strengthCost))
            {
                break;
            }
        }

        GameUtils.AddToNeedItemList(itemList, ResType.Res_Money.GetHashCode(), strengthCost);
        return itemList;
    }

    public int OneKeyStrengthNum()
    {
        int num = 0;
        var eConfig = ConfigManager.Instance.GetConfigFromDic<MountEquipStrengthConfig>(baseData.id);
        int strengthCost = 0;
        // Counts levels affordable with a running total. Unlike GetStrengthCost, the level that
        // first fails the coin check is not counted.
        for (int i = m_quality; i < CanStrengthMax; i++)
        {
            strengthCost += eConfig.Money[i];
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, strengthCost))
            {
                break;
            }
            num += 1;
        }
        return num;
    }
    /// <summary>
    /// 获取分解后的物品
    /// </summary>
    public System.Collections.Generic.List<NeedItem> Resolve()
    {
        System.Collections.Generic.List<NeedItem> itemList = new System.Collections.Generic.List<NeedItem>();
        var eConfig = ConfigManager.Instance.GetConfigFromDic<MountEquipStrengthConfig>(baseData.id);
        int goldCost = 0;
        // Refund is the sum of Money[0..level-1], with the length guard skipping indices past the
        // table. Example: level 3 with Money {10, 20, 30, 40} refunds 60.
        for (int i = 0; i < m_quality; i++)
        {
            if (eConfig.Money.Length > i)
                goldCost += eConfig.Money[i];
        }
        // Money is only listed when some was spent. The resolve item from config (id at [0], count
        // at [1]) is always added.
        if (goldCost != 0)
        {
            GameUtils.AddToNeedItemList(itemList, ResType.Res_Money.GetHashCode(), goldCost);
        }

        GameUtils.AddToNeedItemList(itemList, baseConfig.resolveItem[0], (int)baseConfig.resolveItem[1]);

        return itemList;
    }
}
