/*
 * Equipment and treasure item data, built from a config id or from a server reply array, that
 * tracks a strengthen level. That level is both the current level and the index into the per-level
 * cost arrays of the strength config. The strengthen checks, cost sums, one-key count and resolve
 * refund all walk those arrays from or up to that level. They read the Money array for ordinary
 * equipment and the TreasureCoin array for items whose bag type is treasure. The cap comes from
 * the config, and it may be lowered further by the player's level.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

public class EquipData : ItemData
{
    /// <summary>
    /// Strengthen level; the cost of going from level i to i+1 is read at index i of the cost
    /// arrays.
    /// </summary>
    private int _intersify;
    
    /// <summary>
    /// 品质
    /// </summary>
    public int quality
    {
        get { return baseData.quality; }
    }

    /// <summary>
    /// 装备是否是专属装备
    /// </summary>
    public bool IsExclusive
    {
        get
        {
            // Equipment counts as exclusive when its config lists any exclusive entries.
            return baseConfig.ExclusiveArray.Length != 0;
        }
    }

    public EquipConfig baseConfig { get { return this.GetBaseData<EquipConfig>(); } }
    public int state;


    /// <summary>
    /// Zero is treated as "not yet loaded", so setting 0 makes the next read fall back to the
    /// config's star level.
    /// </summary>
    private int starLv;
    public int StarLv
    {
        get
        {
            if(starLv == 0)
            {
                starLv = this.GetBaseData<EquipConfig>().starLv;
            }
            return starLv;
        }
        set
        {
            starLv = value;
        }
    }

    public List<string> TreasureOriginAttrOffset = new List<string>();

    /// <summary>
    /// 强化等级
    /// </summary>
    public int intersify
    {
        get
        {
            return _intersify;
        }
        set
        {
            _intersify = value;
        }
    }

    /// <summary>
    /// 当前品质下的可强化上限等级
    /// </summary>
    public int CanStrengthMax
    {
        get
        {
            // The config cap is further limited by the per-player factor times the player's level
            // when that factor is nonzero; for example, a cap of 100, a factor of 2 and level 30
            // give min(100, 60) = 60.
            float strengthenMax = this.GetBaseData<EquipConfig>().StrengthenMax;
            if (this.GetBaseData<EquipConfig>().StrengthenMaxForPlayer != 0)
            {
                strengthenMax = Mathf.Min(strengthenMax, this.GetBaseData<EquipConfig>().StrengthenMaxForPlayer * PlayerModel.Inst.Lv);
            }
            return (int)strengthenMax;
        }
    }

    protected EquipData() { }
    public EquipData(long sid, string uid = null, int count = 1) : base(sid, uid, count) { }
    public EquipData(long sid, string uid, int streng, int count = 1)
    {
        count = 1;
        // The config is looked up by sid, and the stored sid is then taken from the loaded
        // config's id.
        this.baseData = this.NewBasdData(sid);
        this.sid = this.baseData.id;
        this.uid = uid;
        _intersify = streng;        
    }
    public EquipData(ErlArray array, bool _IsTreasure)
    {
        count = 1;
        // Reply layout: element 0 is the config id, 1 the uid, 2 the strengthen level and, for
        // treasures, 3 a list of attribute values.
        this.baseData = this.NewBasdData(long.Parse(array.Value[0].getValueString()));
        this.sid = this.baseData.id;
        this.uid = array.Value[1].getValueString();
        _intersify = int.Parse(array.Value[2].getValueString());

        if (_IsTreasure)
        {
            TreasureOriginAttrOffset = new List<string>();
            ErlArray arr = array.Value[3] as ErlArray;
            for (int i= 0; i < arr.Value.Length; i++)
            {
                string val = arr.Value[i].getValueString();
                // Each stored entry is the difference between the server's attribute value and the
                // base value of the matching config attribute, so the list index must line up with
                // the config attribute order.
                val  = (GameUtils.Str2Double(val) - GameUtils.GetPercentOringinValue(baseConfig.Attribute[i][1])) + "";

                // "%%" is tested first because any text containing "%%" also contains "%", and the
                // longer suffix would otherwise never be kept.
                if (baseConfig.Attribute[i][1].Contains("%%"))
                {
                    val += "%%";
                }
                else if (baseConfig.Attribute[i][1].Contains("%"))
                {
                    val += "%";
                }

                TreasureOriginAttrOffset.Add(val);
            }
        }
    }

    public override ItemConfig NewBasdData(long sid)
    {
        EquipConfig result = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(sid);
        return result;
    }

    /// <summary>
    /// 是否能继续强化（钱够，没到强化上限）
    /// </summary>
    /// <returns></returns>
    public bool CanStrength()
    {
        bool result = true;
        // At or above the cap there is no next level to pay for.
        if(_intersify >= this.CanStrengthMax)
        {
            result = false;
            return result;
        }
        EquipStrengthConfig cong = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
        //宝物用另一种货币
        if(baseData.bagType == ItemBagType.treasure.GetHashCode())
        {
            // Only the single next level is priced, at the index equal to the current level.
            int needTrea = cong.TreasureCoin[_intersify];
            if(!PlayerModel.Inst.CheckCoinEnough(ResType.Res_TreasureCoin, needTrea, false))
            {
                result = false;
                return result;
            }
        }else
        {
            int needMoney = cong.Money[_intersify];
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, needMoney, false))
            { 
                result = false;
                return result;
            }
        }
        return result;
    }

    public bool IsReachMaxLevel()
    {
        if (_intersify >= this.CanStrengthMax)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 获得强化材料，会根据银两判断，能强化几次，算几次强化消耗
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public List<NeedItem> GetStrengthCost(int intersify, int number = 1)
    {
        List<NeedItem> result = new List<NeedItem>();
        EquipStrengthConfig cong = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
        int blackCoin = 0;
        int trea = 0;
        // Walks at most `number` levels from the current one and never past the cap; for example,
        // current level 5, number 3 and cap 7 visit indices 5 and 6 only.
        for (int index = _intersify; index < CanStrengthMax && index < _intersify + number; index++)
        {
            if (baseData.bagType == ItemBagType.treasure.GetHashCode())
            {
                trea += cong.TreasureCoin[index];
                // The running total is checked, not each level's cost alone, so the loop stops at
                // the first level whose total the player cannot cover.
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_TreasureCoin, trea, false))
                {
                    // 钱不够 不能强化了
                    break;
                }
            }else
            {
                blackCoin += cong.Money[index];
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, blackCoin, false))
                {
                    // 钱不够 不能强化了
                    break;
                }
            }
        }
        // The result always holds one currency entry, even when the loop did not run and the total
        // is 0.
        if(baseData.bagType == ItemBagType.treasure.GetHashCode())
        {
            GameUtils.AddToNeedItemList(result, (long)ResType.Res_TreasureCoin.GetHashCode(), trea);
        }else
        {
            GameUtils.AddToNeedItemList(result, (long)ResType.Res_Money.GetHashCode(), blackCoin);
        }
        return result;
    }
    
    /// <summary>
    /// 一键强化 能进行几次强化
    /// </summary>
    /// <returns></returns>
    public int OneKeyStrengthNum()
    {
        int result = 0;

        EquipStrengthConfig cong = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
        int totalNum = 0;
        // Only the Money array is summed here, whatever the bag type; for example, costs 100, 200
        // and 300 with 350 money give 1 (100), 2 (300), then stop at 600.
        for (int i = _intersify; i < CanStrengthMax; i++)
        {
            totalNum += cong.Money[i];
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, totalNum, false))
            {
                break;
            }
            result += 1;
        }        
        return result;
    }

    /// <summary>
    /// 分解花费
    /// </summary>
    /// <returns></returns>
    public override List<NeedItem> Resolve()
    {
        List<NeedItem> result = new List<NeedItem>();
        //分解，装备按强化消耗银两计算，道具计算卡片碎片

        //强化材料 银币/宝物之魂
        EquipStrengthConfig cong = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(baseData.id);
        int blackCoin = 0;
        int trea = 0;
        // Refund sums the cost of every level already reached, indices 0 to level−1; for example,
        // level 3 with Money [10, 20, 30, 40] gives 60.
        for (int index = 0; index < _intersify; index++)
        {
            if (this.baseData.bagType == ItemBagType.treasure.GetHashCode())
            {
                // Indices past the end of the array are skipped, so a level above the array length
                // adds nothing for those levels.
                if (cong.TreasureCoin.Length > index)
                {
                    trea += cong.TreasureCoin[index];
                }                    
            }else
            {
                if (cong.Money.Length > index)
                {
                    blackCoin += cong.Money[index];
                }
            }
        }

        // A currency entry is added only for a nonzero total, unlike the strengthen cost list.
        if(blackCoin != 0)
        {
            GameUtils.AddToNeedItemList(result, (long)ResType.Res_Money.GetHashCode(), blackCoin);
        }
        if (trea != 0)
        {
            GameUtils.AddToNeedItemList(result, (long)ResType.Res_TreasureCoin.GetHashCode(), trea);
        }

        //碎片
        GameUtils.AddToNeedItemList(result, baseConfig.resolveItem[0], (int)baseConfig.resolveItem[1]);
        
        return result;
    }

    public override string GetTypeName()
    {
        // Generic type name used when the bag type is neither equipment nor treasure.
        string unknown = Lang.get("ItemTypeName_1");
        if(this.GetBagType == ItemBagType.equipment)
        {
            unknown = GameUtils.GetEquipTypeName((EquipPart)baseConfig.equipPart);
        }
        else if(this.GetBagType == ItemBagType.treasure)
        {
            unknown = Lang.get("ItemTypeName_5");
        }
        return unknown;
    }
}
