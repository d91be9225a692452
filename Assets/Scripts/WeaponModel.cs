/*
 * Client-side store of the player's weapon stock and the weapon factory's make and promote flow.
 * Counts live in AllWeapons under keys from ConvertToKey (soldier type × 1000 + level). They are
 * filled by InitServerData and changed through the add and remove helpers, mostly inside server
 * responses. MakeOrPromoteWeapon checks resources or ingots and sends the request; a normal order
 * is queued as an MSGQueueItemData whose Arg carries count and create type. When that queue's
 * timer ends, the global event leads to MakeOrPromoteWeaponFinish, which credits the result.
 * RecommendWeapon and AllWeaponEnsure hand out stock to roles from a scratch copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity;
using DG.Tweening;

public class WeaponModel
{
	/// <summary>
	/// 单例
	/// </summary>
	private static WeaponModel mInst;

    /// <summary>
    /// Only stored and returned; nothing in this class reads it.
    /// </summary>
    private bool is_change = false;
    public bool GetIschange
    {
        get 
        {
            return is_change; 
        }
        set 
        {
            is_change = value;
        }    
    }

    /// <summary>
    /// 每个兵种 最大等级
    /// </summary>
    private Dictionary<SoldierType,int> TypeMaxLVDic;
	
	/// <summary>
	/// 所有的兵器
	/// </summary>
    private Dictionary<int, int> AllWeapons = new Dictionary<int, int>();
	/// <summary>
	/// Scratch copy that RecommendWeapon refills and draws down; GetMaxWeaponNum reads it when
	/// isOut is false.
	/// </summary>
	private Dictionary<int, int> CopyAllWeapons = new Dictionary<int, int>();

    /// <summary>
    /// 兵器工厂建筑数据
    /// </summary>
    public BuildingAreaItemData mWeaponFactoryAreaItemData;
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static WeaponModel Inst
	{
		get
		{
			// Created on first access. The constructor reads every WeaponConfig and subscribes to
			// the queue timer event, so config data and Main must be ready by then.
			if (mInst == null)
				mInst = new WeaponModel();
			return mInst;
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="WeaponModel"/> class.
	/// </summary>
	WeaponModel()
	{
        // Counts the WeaponConfig rows per soldier type; GetTypeMaxLV returns that count as the
        // maximum level.
        TypeMaxLVDic = new Dictionary<SoldierType, int>();
        WeaponConfig[] configList = ConfigManager.Instance.GetConfigDic<WeaponConfig>();
        foreach (WeaponConfig config in configList)
        {
            SoldierType type = (SoldierType)config.SoldierType;
            if (TypeMaxLVDic.ContainsKey(type))
            {
                TypeMaxLVDic[type] += 1;
            }
            else
            {
                TypeMaxLVDic.Add(type, 1);
            }
        }

        // Dispose removes this subscription before it clears the singleton.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, MakeOrPromoteWeaponFinishQueueEvent);
	}

	/// <summary>
	/// 获取所有的兵器
	/// </summary>
	/// <value>The get all weapons.</value>
	public Dictionary<int, int> GetAllWeapons
	{
		get
		{
			return this.AllWeapons;
		}
	}
    /// <summary>
    /// 兵器工厂 建筑 数据
    /// </summary>
    public BuildingAreaItemData WeaponFactoryAreaItemData
    {
        get
        {
            // Looked up once and cached; a null result is looked up again on the next access.
            if (mWeaponFactoryAreaItemData == null)
            {
                mWeaponFactoryAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(BuildingSID.WeaponFactory);
            }

            return mWeaponFactoryAreaItemData;
        }
    }

    public List<KeyValuePair<string, string>> GetWeaponAttr(WeaponData data,bool showColor = true,bool _IsRangeAttr = false)
    {
        List<KeyValuePair<string, string>> retList = new List<KeyValuePair<string, string>>();
        // Null data gives an empty list.
        if (data == null)
            return retList;

        WeaponConfig config = ConfigManager.Instance.GetConfigFromDic<WeaponConfig>(data.baseData.id);
        // Each row is [attribute name, value string].
        string[][] attrs = config.Attribute;

        for (int i = 0; i < attrs.Length; ++i)
        {
            double value = GameUtils.GetValue(attrs[i][1]);
            // Zero-valued attributes are left out.
            if (0 == value)
                continue;
            // Scaled by 10000 for display: 0.0015 becomes 15, shown as "+15" inside a color tag,
            // or as "15.0" without color.
            value *= 10000;
            retList.Add(new KeyValuePair<string, string>(attrs[i][0], showColor ? String.Format("<color=#7fb05e>+{0}</color>", value) : value.ToString("f1")));
        }
        return retList;
    }
    #region 初始化所有兵器
    public void InitServerData(ErlArray _ServerData)
    {
        // Replaces the whole stock. Each server row is [weapon key, count], and a repeated key
        // makes Dictionary.Add throw.
        AllWeapons.Clear();
        for (int i = 0; i < _ServerData.Value.Length; ++i)
        {
            ErlArray item = _ServerData.Value[i] as ErlArray;
            int sid = GameUtils.Str2Int(item.Value[0].getValueString());
            int count = GameUtils.Str2Int(item.Value[1].getValueString());

            AllWeapons.Add(sid, count);
        }
    }

    public int GetWeaponTotalCount()
    {
        int total = 0;
        // Sums every entry, including any at zero or below.
        List<int> allsids = new List<int>(AllWeapons.Keys);
        for (int i = 0; i < allsids.Count; ++i)
        {
            total += AllWeapons[allsids[i]];
        }
        return total;
    }

    #endregion

    #region 兵器队列
    
    public MSGQueueItemData CurQueueData
    {
        get
        {
            List<MSGQueueItemData> list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.WeaponFactory);
            // Only the first WeaponFactory queue item is treated as the current order; null means
            // nothing is queued.
            if (list.Count == 0)
                return null;
            else
            {
                return list[0];
            }              
        }
    }
    #endregion

    #region 所有兵器增加 或 删除
    public void AddKeyWeapons(int _Key, int _AddCount)
    {
        int mValue = 0;        
        // Creates the entry when the key is new.
        if (AllWeapons.TryGetValue(_Key, out mValue))
            AllWeapons[_Key] = mValue + _AddCount;
        else
            AllWeapons.Add(_Key, _AddCount);
    }

    public void RemoveKeyWeapons(int _Key, int _DelCount)
    {
        // Unknown keys are ignored, and there is no clamp, so a count can drop below zero.
        if (!AllWeapons.ContainsKey(_Key))
            return;
        AllWeapons[_Key] = AllWeapons[_Key] - _DelCount;
    }

    public bool IsRecomWeapons(List<RoleData> _list)
    {
        // True only if no role has a weapon equipped with a positive count; an empty list gives
        // true.
        for (int i = 0; i < _list.Count; ++i)
        {
            if (_list[i].CurrentEquipInfo != null && _list[i].CurrentEquipInfo.equip_count > 0)                
                return false;
        }
        return true;
       
    }
    #endregion

    #region 制造 或 进阶 兵器
    /// <summary>
    /// 制造 或 进阶 兵器
    /// </summary>
    /// <param name="_SoildierType"></param>
    /// <param name="_CurLv"></param>
    /// <param name="_Count"></param>
    /// <param name="_Type">0 是制造  1是快速制造</param>
    /// 
    public void MakeOrPromoteWeapon(SoldierType _SoildierType, int _CurLv, int _Count, int _Type,int _CreateType, CallBack _CallBack = null)
    {
        // Cost of the whole order. For a General order it is both the bag check and, after the
        // server accepts, the amount removed.
        long[][] resourceCostIDS0 = GetResourceCost(_SoildierType, _CurLv, _Count,_CreateType);
        
        int costIngotNum = 0;
        if (_Type == (int)SpeedUpType.General)   //判断普通制造
        {
            if (!BagManager.Inst.CheckItemCountEnough(resourceCostIDS0, false, 1))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip1"), 0.5f, 0, false);
                return;
            }
        }
        else if (_Type == (int)SpeedUpType.Fast)    //判断快速制造
        {            
            // The ingot price covers the buffed build time plus the resources, and this branch
            // removes no bag items.
            int upgradeTime = GetUpgradeCostTimeAterBuff(_SoildierType, _CurLv, _Count, _CreateType);
            long[][] resourceCostIDS1 = GetResourceCost(_SoildierType, _CurLv, _Count, _CreateType);
            costIngotNum = GameUtils.GetTimeAndResChangeRmb(upgradeTime, resourceCostIDS1);
            
            // A fast order is refused while any factory queue item exists.
            MSGQueueItemData msgItemData = CurQueueData;
            if (msgItemData != null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip3"), 0.5f, 0, false);
                return;
            }
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costIngotNum, true))
            {                
                return;
            }            
        }
        
        // Example: type 3 at level 7 gives key 3007, the weapon id sent with the request.
        int key = ConvertToKey(_SoildierType, _CurLv);
        GameNetBase.getNet<BuildingNet>().MakeOrPromoteWeapon((long)BuildingSID.WeaponFactory, key, _Count, _Type,_CreateType,
            (ErlArray _GetErl) =>
            {
                if (_Type == (int)SpeedUpType.General)
                {
                    // Resources are removed only after the server accepts, using the cost computed
                    // before the request.
                    BagManager.Inst.RemoveItemDataForConfig(resourceCostIDS0);

                    // The response carries the server's start and end stamps for the new queue
                    // entry.
                    int serverStamp = GameUtils.Str2Int(_GetErl.Value[0].getValueString());
                    int newStamp = GameUtils.Str2Int(_GetErl.Value[1].getValueString());
                    MSGQueueItemData msgItemData = new MSGQueueItemData(MSGQueueType.WeaponFactory, key, serverStamp, newStamp);
                    // The {count, createType} layout is read back by index in
                    // MakeOrPromoteWeaponFinishQueueEvent and CancleQueue, so all three must
                    // change together.
                    msgItemData.Arg = new object[] { _Count, _CreateType };
                    MSGQuequeManager.Inst.AddToMSGQueue(msgItemData);                    
                    if (_CreateType == (int)PromoteType.ByWeaponItem) 
                    {                        
                        // Promotion consumes the lower-level weapons when the order is placed; the
                        // upgraded ones are credited when the queue finishes.
                        RemoveKeyWeapons(key, _Count);
                    }
                }
                else if (_Type == (int)SpeedUpType.Fast)
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, costIngotNum);
                    string txt = "";
                    if (_CreateType == (int)PromoteType.ByWeapon) //制造
                    {
                        AddKeyWeapons(key, _Count);
                        txt = Lang.get("WeaponFactory_Tip11", GetWeaponConfig(_SoildierType,_CurLv).name,_Count);
                    }
                    else if (_CreateType == (int)PromoteType.ByWeaponItem)    //进阶
                    {
                        // A fast promotion moves the count from level _CurLv to _CurLv + 1 at
                        // once.
                        int nextKey = ConvertToKey(_SoildierType, _CurLv + 1);
                        RemoveKeyWeapons(key, _Count);
                        AddKeyWeapons(nextKey, _Count);
                        txt = Lang.get("WeaponFactory_Tip12", GetWeaponConfig(_SoildierType, _CurLv + 1).name, _Count);
                    }

                    PopViewManager.Instance.ShowFloatView(txt, 0.5f, 0, false);
                }
                // Runs for both order types, after the local stock and queue are updated.
                if (_CallBack != null)
                {                   
                    _CallBack();                    
                }
            });    
    }

    private int GetTypeMaxLV(SoldierType _Type)
    {
        // Throws KeyNotFoundException for a type that has no WeaponConfig rows.
        return TypeMaxLVDic[_Type];
    }

    #region 建兵队列
    //建兵队列完了之后的事件
    private void MakeOrPromoteWeaponFinishQueueEvent(params object[] _Args)
    {
        // Arguments are [queue type, queue key boxed as long, the item's Arg array]; other queue
        // types are ignored.
        MSGQueueType type = (MSGQueueType)_Args[0];
        if (type == MSGQueueType.WeaponFactory)
        {
            // Unboxing needs an actual boxed long; any other boxed integer type throws
            // InvalidCastException.
            long sid = (long)_Args[1];            
            object[] args = (object[])_Args[2];
            int count = (int)args[0];
            int createType = (int)args[1];
            // Finishes as General, so no ingots are checked or spent; the UI event fires only
            // after the server response.
            MakeOrPromoteWeaponFinish((int)sid, (int)SpeedUpType.General,createType,
                () =>
                {
                    //弹出领取界面                   
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.WeaponQueueFinish);
                });
        }
    }

    
    #endregion

    public void MakeOrPromoteWeaponFinish(int _Key, int _Type,int _CreateType, CallBack _CallBack = null)
    {
        SoldierType soldierType;
        int lv;
        KeyConvertBack(_Key, out soldierType, out lv);

        // Rushing an order prices its remaining queue time in ingots and stops if the player lacks
        // them.
        if (_Type == (int)SpeedUpType.Fast)
        {
            MSGQueueItemData msgItemData = MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.WeaponFactory, _Key);
            int lefttime = msgItemData.LeftTime;
            int costIngotNum = GameUtils.GetTimeAndResChangeRmb(lefttime);
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costIngotNum, true))
            {                
                return;
            }            
        }
        GameNetBase.getNet<BuildingNet>().MakeOrPromoteWeaponFinish((long)BuildingSID.WeaponFactory, _Type,
            (ErlArray _RetErl) =>
            {
                // The server returns the credited count and the ingot cost, and the deduction
                // below uses this server cost, not the local estimate.
                int count = GameUtils.Str2Int(_RetErl.Value[0].getValueString());
                int cost = GameUtils.Str2Int(_RetErl.Value[1].getValueString());

                string txt = "";
                if (_CreateType == (int)PromoteType.ByWeapon)   //制造
                {
                    AddKeyWeapons(_Key, count);
                    txt = Lang.get("WeaponFactory_Tip11", GetWeaponConfig(soldierType,lv).name,count);
                }
                else if (_CreateType == (int)PromoteType.ByWeaponItem)  //进阶
                {                    
                    // _Key + 1 is the next level of the same type because keys are type × 1000 +
                    // level, e.g. 3007 becomes 3008.
                    AddKeyWeapons(_Key + 1, count);
                  
                    txt = Lang.get("WeaponFactory_Tip12",GetWeaponConfig(soldierType,lv + 1).name, count);
                }
                if (_Type == (int)SpeedUpType.Fast)
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, cost);
                    // Only a rushed order removes its queue entry here.
                    MSGQuequeManager.Inst.RemoveFromMSGQueue(_Key, MSGQueueType.WeaponFactory);
                }
                PopViewManager.Instance.ShowFloatView(txt, 0.5f, 0, false);

                if (_CallBack != null)
                    _CallBack();
            });
    }
    #endregion

    #region 取消 制造队列
    public void CancleQueue(CallBack _CallBack = null)
    {
        List<MSGQueueItemData> queueList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.WeaponFactory);
        // No dialog opens when nothing is queued.
        if (queueList.Count <= 0)
            return;
        object[] arg = (object[])queueList[0].Arg;
        int count = (int)arg[0];
        int createType = (int)arg[1];
        string txt = createType == (int)PromoteType.ByWeapon ? Lang.get("WeaponFactory_Tip2") : Lang.get("WeaponFactory_Tip23");
        // The last argument passes the order's end time, start plus duration, to the confirm view.
        PopViewManager.Instance.ShowConfirmView(txt, "", "", 
            (object[] _Data) =>
            {
                GameNetBase.getNet<BuildingNet>().MakeOrPromoteWeaponCancle((long)BuildingSID.WeaponFactory, 
                    (ErlArray _RetErl) =>
                    {
                        //返还资源
                        ErlArray goldItems = _RetErl.Value[0] as ErlArray;                        
                        // Value[1] is the [weapon key, count] pair put back into stock.
                        ErlArray rollbacklist = _RetErl.Value[1] as ErlArray;
                        AddKeyWeapons(GameUtils.Str2Int(rollbacklist.Value[0].getValueString()), GameUtils.Str2Int(rollbacklist.Value[1].getValueString()));
                        // Value[0] lists the refunded items; the award window opens only when that
                        // list is non-empty.
                        List<AwardData> rollargs = PlayerModel.Inst.ParseAward(goldItems, 2);                        
                        if (rollargs != null && rollargs.Count > 0)
                            GetAwardManager.Instance.ShowGetAwardWindow(rollargs);
                        
                        // Clears every WeaponFactory queue entry, not only the first.
                        MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.WeaponFactory);
                        if (_CallBack != null)
                            _CallBack();
                    });
            }, null, queueList[0].StartTime + queueList[0].NeedTime);
    }
    #endregion

    #region 计算兵器工厂等级

    /// <summary>
    /// 获取升级所需金锭
    /// </summary>
    /// <param name="_FunctionSID"></param>
    /// <param name="_Count"></param>
    /// <param name="_IsInUpgrade"></param>
    /// <param name="_CreateType"></param>
    /// <returns></returns>
    public int GetUpgradeNeedGoldIngot(long _FunctionSID, int _Count, bool _IsInUpgrade, int _CreateType)
    {
        int upgradeTime = 0;
        int needIngotNum = 0;
        // An order already in the queue is priced on its remaining time alone. Otherwise
        // _FunctionSID is decoded as a weapon key, and both time and resources are priced.
        if (_IsInUpgrade)
        {
            MSGQueueItemData msgItemData = MSGQuequeManager.Inst.GetMSGQueue(_FunctionSID, MSGQueueType.WeaponFactory);
            upgradeTime = msgItemData.LeftTime;
            needIngotNum = GameUtils.GetTimeAndResChangeRmb(upgradeTime);
        }
        else
        {
            SoldierType soldierType;
            int lv;
            KeyConvertBack((int)_FunctionSID, out soldierType, out lv);
            
            upgradeTime = GetUpgradeCostTimeAterBuff(soldierType, lv, _Count, _CreateType);
            long[][] resourceCostIDS = GetResourceCost(soldierType, lv, _Count, _CreateType);

            needIngotNum = GameUtils.GetTimeAndResChangeRmb(upgradeTime, resourceCostIDS);
        }
        return needIngotNum;
    }
	#endregion

    #region 兵器造价(包含加成)
    public long[][] GetResourceCost(SoldierType _WeaponType,int _LV, int _Count, int _CreateType)
    {
        WeaponConfig wc = GetWeaponConfig(_WeaponType, _LV);
        long[][] weaponIDS = wc.ResourceCost;
        // Each row keeps its resource id; only the amounts are scaled.
        long[][] resultIDS = new long[weaponIDS.Length][];

        if (_CreateType == (int)PromoteType.ByWeapon)
        {
            for (int j = 0; j < weaponIDS.Length; ++j)
            {
                resultIDS[j] = new long[2];
                resultIDS[j][0] = weaponIDS[j][0];
                // Making: each amount is multiplied by _Count, so 100 per unit for 3 units is 300.
                resultIDS[j][1] = weaponIDS[j][1] * _Count;
            } 
        }
        else if (_CreateType == (int)PromoteType.ByWeaponItem)
        {
            WeaponConfig nextWc = GetWeaponConfig(_WeaponType, _LV + 1);
            long[][] nextWeaponIDS = nextWc.ResourceCost;
            // Promoting: next-level amount minus current-level amount, matched row by row by
            // index, so 250 − 100 for 3 units gives 450. The next level needs at least as many
            // rows as the current one.
            for (int j = 0; j < weaponIDS.Length; ++j)
            {
                resultIDS[j] = new long[2];
                resultIDS[j][0] = weaponIDS[j][0];
                resultIDS[j][1] = (nextWeaponIDS[j][1] - weaponIDS[j][1]) * _Count;
            } 
        }
        
        // For any other _CreateType, every row of the returned array is null.
        return resultIDS;
    }

    public int GetCurrentUseItemCanMakeOrPromoteCount(SoldierType _WeaponType, int _LV, int _CreateType)
    {
        int minValue = int.MaxValue;
        // Per-unit cost, since num defaults to 1.
        List<ItemData> costV = CalcCostItemWithNum(_WeaponType, _LV, _CreateType);
        for (int i = 0; i < costV.Count; ++i)
        {
            int bagnum = BagManager.Inst.GetItemDataCountBySid(costV[i].baseData.id);
            int ret = 0;
            // Resources that cost nothing do not limit the result.
            if (costV[i].count == 0)
            {
                ret = int.MaxValue;
            }
            else
            {
                // Integer division rounds down: 730 in the bag at 150 per unit allows 4.
                ret = bagnum / costV[i].count;
            }
            minValue = minValue > ret ? ret : minValue;
        }
        // Returns int.MaxValue when there are no cost rows or none with a positive amount.
        return minValue;
    }

    public List<ItemData> CalcCostItemWithNum(SoldierType _WeaponType, int _LV, int _CreateType, int num = 1)
    {
        List<ItemData> costV = new List<ItemData>();
        // Negative counts are treated as 0.
        num = Mathf.Max(0, num);
        long[][] costA = GetResourceCost(_WeaponType, _LV, num, _CreateType);
        for (int i = 0; i < costA.Length; ++i)
        {
            ItemData id = ItemData.GetNewItemData(costA[i][0]);
            // Amounts are narrowed from long to int.
            id.count = (int)costA[i][1];
            costV.Add(id);
        }
        return costV;
    }
    #endregion
    #region 升级需要时间

    /// <summary>
    /// 获取时间加成之后的时间(秒)
    /// </summary>
    /// <param name="_WeaponType"></param>
    /// <param name="_LV"></param>
    /// <returns></returns>
    public int GetUpgradeCostTimeAterBuff(SoldierType _WeaponType, int _LV,int _Count,int _CreateType)
    {
        int time = 0;
        WeaponConfig wc = GetWeaponConfig(_WeaponType, _LV);
        // UpgradeNeedTime is read as ten-thousandths of a second per unit.
        float afterParam = (float)wc.UpgradeNeedTime * 0.0001f;
        // Rounded up: 12.5 seconds per unit for 3 units is 37.5, which gives 38.
        int baseTime = Mathf.CeilToInt(afterParam * _Count);
        if (_CreateType == (int)PromoteType.ByWeapon)   //制造
        {
            // AddAttrModel applies the factory speed buffs to the rounded base time.
            time = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.WeaponFactory, baseTime);
        }
        else if (_CreateType == (int)PromoteType.ByWeaponItem)  //进阶
        {
            WeaponConfig nextWc = GetWeaponConfig(_WeaponType, _LV + 1);
            float afterNextParam = (float)nextWc.UpgradeNeedTime * 0.0001f;
            // Promotion time is only the gap between the next and current level per unit, rounded
            // up after multiplying by _Count.
            int nextBaseTime = Mathf.CeilToInt((afterNextParam - afterParam) * _Count);
            time = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.WeaponFactory, nextBaseTime);
        }
        // Returns 0 for any other create type.
        return time;
    }

    /// <summary>
    /// 获取原始的升级时间
    /// </summary>
    /// <param name="_WeaponType"></param>
    /// <param name="_LV"></param>
    /// <returns></returns>
    public int GetUpgradeCostTimeByConfig(SoldierType _WeaponType, int _LV, int _Count, int _CreateType)
    {
        // Same base calculation as GetUpgradeCostTimeAterBuff, but with no speed buff applied.
        int time = 0;
        WeaponConfig wc = GetWeaponConfig(_WeaponType, _LV);
        float afterParam = (float)wc.UpgradeNeedTime * 0.0001f;
        int baseTime = Mathf.CeilToInt(afterParam * _Count);
        if (_CreateType == (int)PromoteType.ByWeapon)   //制造
        {
            time = baseTime;
        }
        else if (_CreateType == (int)PromoteType.ByWeaponItem)  //进阶
        {
            WeaponConfig nextWc = GetWeaponConfig(_WeaponType, _LV + 1);
            float afterNextParam = (float)nextWc.UpgradeNeedTime * 0.0001f;
            int nextBaseTime = Mathf.CeilToInt((afterNextParam - afterParam) * _Count);
            time = nextBaseTime;
        }
        return time;
    }
    #endregion

    #region 兵器外观模型信息
    /// <summary>
    /// 获取对应兵种等级的 模型路径
    /// </summary>
    /// <param name="_WeaponType"></param>
    /// <param name="_LV"></param>
    public string GetModelPathByLV(SoldierType _WeaponType, int _LV)
    {
        WeaponConfig wc = GetWeaponConfig(_WeaponType, _LV);
        return wc.Model;
    }
    #endregion
    #region 兵器大厦特有属性

    /// <summary>
    /// 获取当前兵器工厂 能打造的兵器数量
    /// </summary>
    /// <returns></returns>
    public int GetCurCanMakeNum()
    {
        int lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WeaponFactory);
        // WeaponFactoryConfig is keyed by the factory's building level.
        WeaponFactoryConfig wc = ConfigManager.Instance.GetConfigFromDic<WeaponFactoryConfig>(lv);
        return wc.CanMakeNum;
    }
    /// <summary>
    /// 获取当前兵器工厂 能进阶的兵器数量
    /// </summary>
    /// <returns></returns>
    public int GetCurCanPromoteNum()
    {
        int lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.WeaponFactory);
        WeaponFactoryConfig wc = ConfigManager.Instance.GetConfigFromDic<WeaponFactoryConfig>(lv);
        return wc.CanPromoteNum;
    }

    /// <summary>
    /// 获取兵器 制造信息
    /// </summary>
    /// <param name="_WeaponType">兵种类型</param>
    /// <param name="_LV">等级</param>
    /// <returns></returns>
    public WeaponConfig GetWeaponConfig(SoldierType _WeaponType, int _LV)
    {        
        int key = ConvertToKey(_WeaponType, _LV);
        return ConfigManager.Instance.GetConfigFromDic<WeaponConfig>(key);
    }
    /// <summary>
    /// 获取兵器配置表的 数量
    /// </summary>
    /// <param name="_SoildierType"></param>
    /// <param name="_CurLv"></param>
    /// <returns></returns>
    public int GetCount(SoldierType _SoildierType, int _CurLv)
    {
        int key = ConvertToKey(_SoildierType, _CurLv);
        int mValue = 0;
        // Returns 0 when the player owns none of that weapon.
        AllWeapons.TryGetValue(key, out mValue);
        return mValue;
    }
    public int GetCount(int _Sid)
    {        
        int mValue = 0;
        AllWeapons.TryGetValue(_Sid, out mValue);
        return mValue;
    }

    /// <summary>
    /// 获取建造该兵器所需的兵器工厂等级
    /// </summary>
    /// <param name="_WeaponType"></param>
    /// <param name="_CurLV"></param>
    /// <returns></returns>
    public int GetUnlockNeedBuildingLV(SoldierType _WeaponType, int _CurLV)
    {
        WeaponConfig config = GetWeaponConfig(_WeaponType, _CurLV);
        return config.NeedBuildingLV;
    }
    #endregion
    
    #region 兵器 Key 转换方法
    public int ConvertToKey(SoldierType _SoildierType, int _CurLv)
    {
        // The level takes the last three digits, so it must stay below 1000 to keep keys distinct
        // between types.
        return (int)_SoildierType * 1000 + _CurLv;
    }
    public void KeyConvertBack(int _Key, out SoldierType _SoildierType, out int _LV)
    {
        // Truncating _Key × 0.001 gives the type and the remainder gives the level: 3007 gives
        // type 3, level 7.
        _SoildierType = (SoldierType)(int)(_Key * 0.001);
        _LV = _Key % 1000;
    }
    #endregion
    #region 兵器工厂 升级增加值
    /// <summary>
    /// 1, 制造兵器数
    /// 2， 进阶兵器数  
    /// 3， 制造速度  
    /// 4， 容量
    /// </summary>
    /// <returns></returns>
    public List<KeyValuePair<string,string>> GetPromotion()
    {
        List<KeyValuePair<string,string>> retList = new List<KeyValuePair<string,string>>();
        BuildingItemData mBuildingItemData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WeaponFactory);
        int lv = mBuildingItemData.LV;
        WeaponFactoryConfig curConfig = ConfigManager.Instance.GetConfigFromDic<WeaponFactoryConfig>(lv);
        WeaponFactoryConfig nextConfig = ConfigManager.Instance.GetConfigFromDic<WeaponFactoryConfig>(lv + 1);
        int curMakeNum = curConfig.CanMakeNum;
        int nextMakeNum = nextConfig.CanMakeNum;
        // Shown with a plus sign: 5 now and 7 at the next level gives "+2".
        string addStr = "+" + (nextMakeNum - curMakeNum);

        retList.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_WeaponFactoryDisplay_1"), string.Format("{0}<color=#7fb05e>{1}</color>", curMakeNum, addStr)));

        int maxLV = BuildingManager.Inst.GetBuildingMaxLevel(BuildingSID.WeaponFactory);
        
        // The speed row is added only below the factory's max level, so the list has one or two
        // entries.
        if (lv < maxLV)
        {            
            float Oldcurspeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.WeaponFactory, 0);
            float Curcurspeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.WeaponFactory, lv);
            float Nextcurspeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.WeaponFactory, lv + 1);

            // Percentages are relative to the level 0 speed and truncated: base 1.0, current 1.25
            // and next 1.3 give 125 and 130, shown as "125%+5%".
            int Curpercent = (int)(Curcurspeed / Oldcurspeed * 100);
            int Nextpercent = (int)(Nextcurspeed / Oldcurspeed * 100);            
            if (Curpercent != Nextpercent)
            {
                //制造速度百分比
                string txt = Lang.get("Common_MakeSpeed");
                string curtxt = String.Format("{0}%+<color=#7fb05e>{1}%</color>", Curpercent, Nextpercent - Curpercent);
                retList.Add(new KeyValuePair<string,string>(txt,curtxt));
            }
            else
            {
                //制造速度百分比
                string txt = Lang.get("Common_MakeSpeed");
                // When both truncate to the same percent, only the current value is shown.
                string curtxt = String.Format("{0}%", Curpercent);
                retList.Add(new KeyValuePair<string, string>(txt, curtxt));
            }            
        }
        return retList;
    } 
    #endregion
    #region 兵器工厂 升级 全部模拟计算
    public void Dispose()
    {
        // Undoes the constructor's subscription; clearing mInst makes the next Inst build a fresh
        // model from config.
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, MakeOrPromoteWeaponFinishQueueEvent);

        AllWeapons.Clear();
        mInst = null;
    }
    public int GetMaxWeaponNum(SoldierType _type, bool isOut = false)
    {
        Dictionary<int, int> stateDic = new Dictionary<int, int>();
        // With isOut, the real stock is read and any present key counts, even at zero or below.
        // Otherwise the scratch copy is read and only positive counts qualify.
        if (isOut)
            stateDic = AllWeapons;
        else
            stateDic = CopyAllWeapons;

        int maxKey = 0;
        int firstKey = (int)_type * 1000 + 1;
        // Scans levels 1 to 100 of the type and keeps the highest matching key, or 0 if none.
        // Example: 2003 with 5 and 2005 with 0 gives 2003 from the copy but 2005 with isOut.
        for (int i = 0; i < 100; i++)
        {
            int key = firstKey + i;
            if (stateDic.ContainsKey(key) && (isOut || stateDic[key] > 0))
            {
                if (key >= maxKey)
                    maxKey = key;
            }
        }
        return maxKey;
    }

    public List<RoleWeaponInfo> RecommendWeapon(List<RoleData> _list, bool onlyRecom = false)
    {
        // A fresh snapshot each call keeps these allocations from changing AllWeapons.
        CopyAllWeapons.Clear();
        foreach (KeyValuePair<int, int> data in AllWeapons)
        {
            CopyAllWeapons.Add(data.Key, data.Value);
        }

        List<RoleWeaponInfo> list = new List<RoleWeaponInfo>();
        for (int i = 0; i < _list.Count; i++)
        {
            int CommanderType = _list[i].baseConfig.commanderType;
            // Roles are served in list order, each taking the highest level still in stock for its
            // commander type.
            int maxKey = GetMaxWeaponNum((SoldierType)CommanderType);
            if (maxKey == 0)
            {
                // No stock for this type: an empty entry keeps the result aligned with _list.
                list.Add(new RoleWeaponInfo(0, 0, 0));
                continue;
            }

            int lv = maxKey % 1000;
            int count = CopyAllWeapons[maxKey];
            // Capped at the role's soldier count; 500 in stock for two roles of 300 gives 300,
            // then 200.
            if (count >= _list[i].CurrentSoldierCount)
                count = _list[i].CurrentSoldierCount;

            // onlyRecom keeps the key and level but assigns and deducts nothing.
            if (onlyRecom)
                count = 0;

            // The deduction makes later roles see only what is left.
            CopyAllWeapons[maxKey] -= count;
            list.Add(new RoleWeaponInfo(maxKey, lv, count));
        }
        return list;
    }

    public List<RoleWeaponInfo> AllWeaponEnsure(List<RoleData> _list, Dictionary<int, int> changed = null)
    {
        // Applied to AllWeapons permanently, before the recommendation runs.
        if (changed != null)
        {
            foreach (KeyValuePair<int, int> data in changed)
            {
                Inst.RemoveKeyWeapons(data.Key, data.Value);
            }
        }

        // Each role's equipped weapons are added back for the moment so they count as available;
        // CurrentEquipInfo must not be null for any role.
        for (int i = 0; i < _list.Count; i++)
        {
            RoleWeaponInfo comData = _list[i].CurrentEquipInfo;
            AddKeyWeapons(comData.equip_sid, comData.equip_count);
        }

        List<RoleWeaponInfo> retList = RecommendWeapon(_list);
        for (int i = 0; i < _list.Count; i++)
        {
            RoleWeaponInfo comData = _list[i].CurrentEquipInfo;
            // Removes the same amounts again, so AllWeapons ends as it stood after the changed
            // entries were applied.
            RemoveKeyWeapons(comData.equip_sid, comData.equip_count);
        }

        return retList;
    }
    #endregion
}
