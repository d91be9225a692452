/*
 * Lazily created singleton for material compounding tied to the BlackMarket building. Its cost
 * helpers work out the time, resource or Rmb cost of a compound count and how many compounds the
 * player can afford. Two lazily built tables from the building level configs give the level that
 * opens each material and each queue slot, which are compared with the building's current level.
 * Its queue actions speed up or finish a queue entry through the building net and remove that
 * entry from the message queue once the server responds.
 */
using System.Collections.Generic;
using YoukiaCore;
using Engine;
using System.Linq;

public class TreasureMaterialModel
{
    static TreasureMaterialModel instance = null;
    Dictionary<ItemConfig, int> allDeblockingMaterial;
    List<int> queNumChangeForLv;

    public static TreasureMaterialModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new TreasureMaterialModel();
            }
            return instance;
        }
    }

    #region 计算
    public int CalcCompoundCostResNum(int compoundSid, int num, ResType resType = ResType.Null)
    {
        CompoundConfig compoundConf = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(compoundSid);
        return CalcCompoundCostResNum(compoundConf, num, resType);
    }

    /// <summary>
    /// With ResType.Null, returns CostTime*num after the queue speed bonus. Otherwise it finds the
    /// row whose first value equals resType and returns its amount times num, cast to int; for
    /// example, row [type, 200] with num 3 gives 600, and a missing row gives 0.
    /// </summary>
    public int CalcCompoundCostResNum(CompoundConfig compoundConf, int num, ResType resType = ResType.Null)
    {
        int cost = 0;
        if (resType == ResType.Null)
        {
            cost = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.TreasureMaterial, compoundConf.CostTime * num);
        }
        else
        {
            long[][] precCost = compoundConf.CostPropArray;
            for (int i = 0; i < precCost.Length; i++)
            {
                if (precCost[i][0] == (int)resType)
                {
                    cost = (int)precCost[i][1] * num;
                    break;
                }
            }
        }
        return cost;
    }

    public int CalcCompoundCostRmbNumHasResAndTime(CompoundConfig compoundConf, int num)
    {
        int time = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.TreasureMaterial, compoundConf.CostTime * num);
        // Builds a scaled copy of the cost rows so the config arrays stay unchanged, then converts
        // the time and resources together into a single Rmb figure.
        long[][] arr = new long[compoundConf.CostPropArray.Length][];
        for (int i = 0; i < compoundConf.CostPropArray.Length; i++)
        {
            arr[i] = new long[2];
            arr[i][0] = compoundConf.CostPropArray[i][0];
            arr[i][1] = compoundConf.CostPropArray[i][1] * num;
        }
        int cost = GameUtils.GetTimeAndResChangeRmb(time, arr);
        return cost;
    }

    public int CalcCanCompoundNum(CompoundConfig compoundConf)
    {
        int canNum = 0;
        long[][] precCost = compoundConf.CostPropArray;
        for (int i = 0; i < precCost.Length; i++)
        {
            // Divides the owned amount by each row's unit cost using integer division, and the
            // smallest result is the answer; for example, owning 500 and 90 against costs 100 and
            // 30 gives min(5, 3) = 3. With no cost rows, the result is 0.
            int curType = (int)(PlayerModel.Inst.GetCoinCount((ResType)(int)precCost[i][0]) / precCost[i][1]);
            if (i == 0)
            {
                canNum = curType;
            }
            canNum = UnityEngine.Mathf.Min(canNum, curType);
        }
        return canNum;
    }
    #endregion

    public BuildingItemData BulidingData { get { return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.BlackMarket); } }
    #region 资源清单

    public Dictionary<ItemConfig, int> AllDeblockingMaterial
    {
        get
        {
            if (allDeblockingMaterial == null)
            {
                allDeblockingMaterial = GetALLDeblockingMaterial();
            }
            return allDeblockingMaterial;
        }
    }

    /// <summary>
    /// Maps each unlock material to the id of the level config that lists it. dic.Add throws if the
    /// same material appears in two level configs.
    /// </summary>
    Dictionary<ItemConfig, int> GetALLDeblockingMaterial()
    {
        Dictionary<ItemConfig, int> dic = new Dictionary<ItemConfig, int>();
        BuildingsInfoForLvConfig[] bfLvConfArr = ConfigManager.Instance.GetConfigDic<BuildingsInfoForLvConfig>();
        for (int i = 0; i < bfLvConfArr.Length; i++)
        {
            for (int j = 0; j < bfLvConfArr[i].deblockingMaterial.Length; j++)
            {
                ItemConfig conf = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(bfLvConfArr[i].deblockingMaterial[j]);
                dic.Add(conf, (int)bfLvConfArr[i].id);
            }
        }
        return dic;
    }

    public bool IsMaterialOpen(ItemConfig _conf)
    {
        // The mapped config id is compared directly with the building level. A material that is
        // not listed in any level config throws on lookup.
        return AllDeblockingMaterial[_conf] <= BulidingData.LV;
    }
    #endregion

    #region 队列列表
    public int MaxQueNum
    {
        get
        {
            // Reads the config at the building's maximum level, so this is the largest number of
            // queues ever available, not the number open now.
            return BulidingData.GetConfigByLv(BulidingData.GetMaxLV()).deblockingQueueNum;
        }
    }

    public void SpeedUpgradingQueue(MSGQueueItemData _SpeedData, CallBack<bool> _CallBack = null)
    {
        // Only the SID of the passed entry is used; the live queue entry is looked up again, and
        // if it is missing a popup is shown and false is reported.
        _SpeedData = MSGQuequeManager.Inst.GetMSGQueue(_SpeedData.SID, MSGQueueType.TreasureMaterial);
        if (_SpeedData == null)
        {
            PopViewManager.Instance.ShowPopView("MSGQueue_NoQueue");
            if (_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }

        // Inside the VIP free window, this only sets NeedTime to 0 locally and reports true.
        // Otherwise it checks Rmb for the remaining time and sends a finish request with flag 1.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.BlackMarket) && _SpeedData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            _SpeedData.NeedTime = 0;
            if (_CallBack != null)
            {
                _CallBack(true);
            }
            return;
        }
        else
        {
            int nRmb = GameUtils.GetTimeAndResChangeRmb(_SpeedData.LeftTime);
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, nRmb, true))
            {
                if (_CallBack != null)
                {
                    _CallBack(false);
                }
                return;
            }
            GameNetBase.getNet<BuildingNet>().MakeTreasureMaterialOver((int)_SpeedData.SID, 1, delegate(object o)
            {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(_SpeedData.SID, MSGQueueType.TreasureMaterial);
                if (_CallBack != null)
                {
                    _CallBack(true);
                }
            });
            return;
        }
    }

    public void NormalFinishUpgradingQueue(long _QueueID, CallBack _CallBack = null)
    {
        // Uses flag 0 here, against 1 in the speed-up path. The queue entry is removed only after
        // the server responds.
        GameNetBase.getNet<BuildingNet>().MakeTreasureMaterialOver((int)_QueueID, 0, delegate(object Award)
        {
            MSGQuequeManager.Inst.RemoveFromMSGQueue(_QueueID, MSGQueueType.TreasureMaterial);
            if (_CallBack != null)
            {
                _CallBack();
            }
        });
    }

    public bool IsQueOpen(int index)
    {
        // index starts at 0, and slot n is open once the building level reaches the level stored
        // for that slot.
        return GetQueOpenLv(index) <= BulidingData.LV;
    }

    public int GetQueOpenLv(int index)
    {
        return QueNumChangeForLv[index];
    }

    public int GetCurrQueCount()
    {
        // Counts every slot that any level grants, not only the slots open now.
        return QueNumChangeForLv.Count;
    }
    #endregion

    #region 队列配置
    List<int> QueNumChangeForLv
    {
        get
        {
            if (queNumChangeForLv == null)
            {
                queNumChangeForLv = GetQueNumChangeForLv();
            }
            return queNumChangeForLv;
        }
    }

    /// <summary>
    /// Walks the level configs in array order, and for each one appends its id until the list
    /// length reaches that level's deblockingQueueNum. The result holds one entry per slot, giving
    /// the first level that grants it; for example, queue counts 1, 1, 2, 3 on ids 1 to 4 give [1,
    /// 3, 4].
    /// </summary>
    List<int> GetQueNumChangeForLv()
    {
        List<int> list = new List<int>();
        BuildingsInfoForLvConfig[] bfLvConfArr = ConfigManager.Instance.GetConfigDic<BuildingsInfoForLvConfig>();
        for (int i = 0; i < bfLvConfArr.Length; i++)
        {
            for (int j = list.Count; j < bfLvConfArr[i].deblockingQueueNum; j++)
            {
                list.Add((int)bfLvConfArr[i].id);
            }
        }
        return list;
    }
    #endregion
}
