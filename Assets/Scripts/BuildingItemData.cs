/*
 * Holds the runtime state of one building (level, storage, output start time, linked RoleData) and
 * answers questions about it from a BuildingConfig looked up by SID and cached until SID changes.
 * Level-indexed config arrays mostly follow one rule: entry LV-1 describes the current level and
 * entry LV the next one. Output and storage figures can be raised by AddAttrModel attributes
 * chosen by building kind, and output also by a role's political power. Upgrade and unlock checks
 * fetch buildings of a required type from BuildingManager and compare their levels. Setting LV
 * raises global events, and setting OutputStartTime adds a timer that Dispose removes.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;

public class BuildingItemData
{
    /// <summary>
    /// Cache of the config for mSID. The SID setter clears it and ConfigData refills it on demand.
    /// </summary>
    private BuildingConfig mConfigData;
    /// <summary>
    /// 是不是走配置
    /// </summary>
    public bool IsFake;
    /// <summary>
    /// Stays -1 until a constructor or the SID setter assigns a value.
    /// </summary>
    private long mSID = -1;
    /// <summary>
    /// 当前等级
    /// </summary>
    private int mLV;
    /// <summary>
    /// 开始产出时间
    /// </summary>
    private int mOutputStartTime;
    /// <summary>
    /// 容量
    /// </summary>
    private int mStorageCapacity;
    /// <summary>
    /// 就任的lord
    /// </summary>
    public RoleData LinkRole;
    /// <summary>
    /// 配置
    /// </summary>
    public BuildingConfig ConfigData
    {
        get
        {
            // Lazy load on the first read after construction or after SID changes, so the config
            // always matches the current SID.
            if (mConfigData == null)
            {
                mConfigData = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(SID);
            }
            return mConfigData;
        }
    }
    /// <summary>
    /// 序列号
    /// </summary>
    public long SID
    {
        get
        {
            return mSID;
        }
        set
        {
            mSID = value;
            // Clearing the cache makes ConfigData reload for the new SID on its next read.
            mConfigData = null;
        }
    }
    /// <summary>
    /// 当前等级
    /// </summary>
    public int LV
    {
        get { return mLV; }
        set 
        {
            mLV = value;
            // Runs on every assignment, even when the value is unchanged, so Upgrade and any
            // outside setter both raise the level-change events.
            OnLvChange();
        }
    }

    /// <summary>
    /// 开始产出时间
    /// </summary>
    public int OutputStartTime
    {
        get { return mOutputStartTime; }
        set 
        {
            mOutputStartTime = value;
            // Delay handed to TimerManager: the start time plus a fixed offset minus the current
            // TimeKit second time. For example, start 1000 and now 1500 give 1000 + 3002 - 1500 =
            // 2502.
            int time = OutputStartTime + 3000 + 2 - TimeKit.GetSecondTime();
            // A timer is added on each set. Dispose removes it through this same callback
            // reference.
            TimerManager.AddTimer(time, ResHarvestEventCallBack);
        }
    }

    public void ResHarvestEventCallBack()
    {

        // Asks the red-point system to refresh this building's resource bubble, passing SID so the
        // listener can find the building.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Resource,this.SID);
    }

    public BuildingItemData()
    {

    }
    
    public BuildingItemData(long sid)
    {
        // Goes through the SID setter, so the config cache starts empty.
        SID = sid;
    }
    /// <summary>
    /// 假数据
    /// </summary>
    /// <param name="_SID">sid</param>
    public BuildingItemData(long _SID,bool _IsFakeData)
    {
        SID = _SID;
        IsFake = _IsFakeData;
    }

    /// <summary>
    /// 容量
    /// </summary>
    public int StorageCapacity
    {
        get { return mStorageCapacity; }
        set
        {
            mStorageCapacity = value;
        }
    }
    /// <summary>
    /// 取得最大等级
    /// </summary>
    /// <returns></returns>
    public int GetMaxLV()
    {
        return ConfigData.MaxLV;
    }
    /// <summary>
    /// 类型
    /// </summary>
    /// <returns></returns>
    public int GetBuildingType()
    {
        return ConfigData.Type;
    }
    /// <summary>
    /// 名字
    /// </summary>
    /// <returns></returns>
    public string GetName()
    {
        return ConfigData.Name;
    }
    /// <summary>
    /// 建造速度
    /// </summary>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetBuildingSpeed(int lv = -1)
    {
        // A negative lv, the default, means the current level.
        lv = lv < 0 ? mLV : lv;
        // Level 0 (not built) maps to the first entry when the array has one. Otherwise index lv-1
        // is read, and 0 is returned once lv runs past the array. With 3 entries, lv 2 reads
        // BuildSpeed[1] and lv 5 returns 0.
        if (lv <= 0 && ConfigData.BuildSpeed.Length > 0)
        {
            return ConfigData.BuildSpeed[0];
        }
        return ConfigData.BuildSpeed.Length > lv - 1 ? ConfigData.BuildSpeed[lv - 1] : 0;
    }

    public double GetLinkRoleAddSpeedPercent()
    {
        double speed = 0;
        if (LinkRole != null)
        {
            // GameUtils turns the role's CurrentPoliticalPower into a fraction. The result stays 0
            // when no role is linked.
            speed = GameUtils.LinkRoleSpeedPercent(LinkRole.CurrentPoliticalPower);
        }
        return speed;
    }

    /// <summary>
    /// 介绍
    /// </summary>
    /// <returns></returns>
    public string GetDescription()
    {
        return ConfigData.Description;
    }
    /// <summary>
    /// 建造icon
    /// </summary>
    /// <returns></returns>
    public string GetIcon()
    {
        // IconAndModel holds the icon at index 0 and the model at index 1.
        return ConfigData.IconAndModel[0];
    }
    /// <summary>
    /// 建造模型
    /// </summary>
    /// <returns></returns>
    public string GetModel()
    {
        return ConfigData.IconAndModel[1];
    }
    /// <summary>
    /// 是否建造完毕
    /// </summary>
    /// <returns></returns>
    public bool IsUnLock()
    {
        // Level 0 means the building is not built yet.
        return LV > 0;
    }
    /// <summary>
    /// 是否可以解锁
    /// </summary>
    /// <returns></returns>
    public bool IsCanUnlock(out string _LVLimitName, out int _LVLimitLV)
    {
        // Only row 0 of LVLimitBuildingType is used here, as [required building type, required
        // level]. That row is the requirement for leaving level 0.
        int type = ConfigData.LVLimitBuildingType[0][0];
        int lv = ConfigData.LVLimitBuildingType[0][1];
        
        List<BuildingSID> ltype = BuildingManager.Inst.GetTypeBuildingSIDS(type);
        // The reported name comes from the first SID of the required type, even when another
        // building of that type is the one that satisfies the check.
        _LVLimitName = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((int)ltype[0]).Name;
        _LVLimitLV = lv;
        bool IsCanUnlock = false;
        // Any one building of the required type at or above the level is enough, and missing
        // models are skipped. With required level 5 and buildings at 3 and 6, the result is true.
        for (int i = 0; i < ltype.Count; i++)
        {
            BuildingItemData limitBuilding = BuildingManager.Inst.GetMatchBuildingModel(ltype[i]);
            if (limitBuilding != null && limitBuilding.LV >= lv)
            {
                IsCanUnlock = true;
                break;
            }
        }       
        return IsCanUnlock;
    }
    /// <summary>
    /// Same check as the overload above, without filling the name and level out parameters.
    /// </summary>
    public bool IsCanUnlock()
    {
        int type = ConfigData.LVLimitBuildingType[0][0];
        int lv = ConfigData.LVLimitBuildingType[0][1];
        List<BuildingSID> ltype = BuildingManager.Inst.GetTypeBuildingSIDS(type);
        
        bool IsCanUnlock = false;
        for (int i = 0; i < ltype.Count; i++)
        {
            BuildingItemData limitBuilding = BuildingManager.Inst.GetMatchBuildingModel(ltype[i]);
            if (limitBuilding != null && limitBuilding.LV >= lv)
            {
                IsCanUnlock = true;
                break;
            }
        }
        return IsCanUnlock;
    }
    /// <summary>
    /// 是否满等级
    /// </summary>
    /// <returns></returns>
    public bool IsInMaxLV()
    {
        // Also true if LV has somehow passed MaxLV.
        return LV >= GetMaxLV();
    }
    /// <summary>
    /// 获取升级花费资源
    /// </summary>
    public long[][] GetUpgradeResourceCost()
    {
        // UpgradeResourceCost is a cost id that ResourceCostModel resolves with the current level.
        // BuildingAccountingCenter reads these same rows for pricing and deduction.
        long id = ConfigData.UpgradeResourceCost;
        return ResourceCostModel.Instance.GetResourceCost(id, LV);
	}
	/// <summary>
    /// 未结算折扣的升级花费时间
    /// </summary>
    public int GetConfigUpgradeTimeCost()
    {
		int timeCost = 0;
		// Index LV holds the time to go from LV to LV+1. At or past the end of the array the last
		// entry is reused, so a 10-entry array at LV 12 gives UpgradeTimeCost[9].
		if (LV >= ConfigData.UpgradeTimeCost.Length)
		{
			timeCost = ConfigData.UpgradeTimeCost[ConfigData.UpgradeTimeCost.Length - 1];
		}
		else
		{
			timeCost = ConfigData.UpgradeTimeCost[LV];
		}

		return timeCost;
	}
	/// <summary>
	/// 结算折扣的升级花费时间
	/// </summary>
	public int GetUpgradeTimeAfterBuff()
    {
        int timeAfterChange = 0;
        // Applies BuildingUpgrade speed attributes from AddAttrModel to the raw config time.
        // BuildingAccountingCenter later subtracts the VIP free time from this result.
        timeAfterChange = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.BuildingUpgrade,GetConfigUpgradeTimeCost());
        return timeAfterChange;
    }

    /// <summary>
    /// 升级动画
    /// </summary>
    /// <returns></returns>
    public string GetUpgradeAnimation()
    {
        return ConfigData.UpgradeAnimation;
    }
    #region 升阶克制系数
    /// <summary>
    /// 升阶克制系数
    /// </summary>
    /// <returns></returns>
    public int GetNextLVAwardcasfactor()
    {
        // The next level's value sits at index LV, while GetAwardcasfactor reads the current level
        // at _LV-1.
        return ConfigData.Awardcasfactor[LV];
    }
    public int GetAwardcasfactor(int _LV)
    {
        // Level 0 has no entry and yields 0. Any other level reads index _LV-1.
        if (_LV == 0)
        {
            return 0;
        }
        return ConfigData.Awardcasfactor[_LV - 1];
    }
    #endregion
    #region 建筑升级增加君主经验
    /// <summary>
    /// 建筑升级增加君主经验
    /// </summary>
    /// <returns></returns>
    public int GetLordAddEXP()
    {
        // An unbuilt building gives no experience. Otherwise the current level's value sits at
        // LV-1.
        if (LV == 0)
        {
            return 0;
        }
        return ConfigData.LordAddEXP[LV - 1];
    }
    
    public int GetNextLordAddEXP()
    {
        // The next level's value sits at index LV.
        return ConfigData.LordAddEXP[LV];
    }
    #endregion
    #region 每小时产出资源
    /// <summary>
    /// 取得产出资源的类型
    /// </summary>
    /// <returns></returns>
    public int GetOutputType()
    {
        return ConfigData.OutputType;
    }
    /// <summary>
    /// 取得每小时产出资源的个数
    /// </summary>
    /// <returns></returns>
    public int GetOutputRate(bool _IsAddPromotion)
    {
        if (LV == 0)
        {
            return 0;
        }
        // Index LV-1 holds the current level's hourly output.
        int value = ConfigData.OutputRate[LV - 1];
        // The config id is cast to BuildingSID so that the boost can choose attributes by building
        // kind.
        value = _IsAddPromotion ? GetOutputSumNum_WithPromotion((BuildingSID)(int)ConfigData.id, value) : value;
        return value;
    }
    /// <summary>
    /// 取得升级每小时产出资源的个数
    /// </summary>
    /// <returns></returns>
    public int GetNextOutputRate(bool _IsAddPromotion)
    {
        int value = 0;
        // At or past the end of the array the current entry LV-1 is returned, so a maxed building
        // shows no rise. With 5 entries and LV 5, this reads OutputRate[4].
        if (LV >= ConfigData.OutputRate.Length)
        {
            value = ConfigData.OutputRate[LV - 1];
        }
        else
        {
            value = ConfigData.OutputRate[LV];
        }
        value = _IsAddPromotion ? GetOutputSumNum_WithPromotion((BuildingSID)(int)ConfigData.id, value) : value;
        return value;
    }
    #endregion
    #region 资源存储上限
    /// <summary>
    /// 取得存储资源上限
    /// </summary>
    /// <returns></returns>
    public int GetStorageLimit(bool _IsAddPromotion)
    {
        if (LV == 0)
        {
            return 0;
        }
        // Index LV-1 holds the current level's storage limit. Level 0 returns 0 before any index
        // is read.
        int value = ConfigData.StorageLimit[LV - 1];
        value = _IsAddPromotion ? GetStorageSumNum_WithPromotion((BuildingSID)(int)ConfigData.id, value) : value;
        return value;
    }
    /// <summary>
    /// 取得从空到满的产出时间
    /// </summary>
    /// <returns></returns>
    public int GetNullToFullOutputTime()
    {
        int OutputRate = GetOutputRate(true);
        // When nothing is produced, int.MaxValue stands for a store that never fills, and it also
        // keeps the division below from dividing by zero.
        if (OutputRate == 0)
        {
            return int.MaxValue;
        }
        return GetStorageLimit(true) / OutputRate * 60 * 60;
    }
    /// <summary>
    /// 取得升级后资源上限
    /// </summary>
    /// <returns></returns>
    public int GetNextStorageLimit(bool _IsAddPromotion)
    {
        int value = 0;
        // At or past the end of the array the last entry is reused, which here is the same as the
        // current level's limit.
        if (LV >= ConfigData.StorageLimit.Length)
        {
            value = ConfigData.StorageLimit[ConfigData.StorageLimit.Length - 1];
        }
        else
        {
            value = ConfigData.StorageLimit[LV];
        }
        value = _IsAddPromotion ? GetStorageSumNum_WithPromotion((BuildingSID)(int)ConfigData.id, value) : value;
        return value;
    }
    /// <summary>
    /// 获得加成后总共的产出
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="originAttr">加成前的生产速度</param>
    /// <param name="isNeedAddLinkRole">是否需要加领主的速度</param>
    /// <param name="extralPerc">额外的加成比例</param>
    /// <returns></returns>
    public int GetOutputSumNum_WithPromotion(BuildingSID sid, int originAttr, bool isNeedAddLinkRole = true, double extralPerc = 0)
    {
        // Starts from the unboosted value, so kinds not matched below keep originAttr.
        double finallCount = originAttr;
        List<AddAttrType> AttrList = new List<AddAttrType>();

        // Only the first matching kind applies. Cropland, iron mine, stone pit and sawmill each
        // get their own output attribute plus Benefit_CityResource, while house buildings get
        // Coin_Output alone.
        if (BuildingManager.Inst.IsCroplandBuilding(sid))
        {
            AttrList.Add(AddAttrType.Forage_Output);
            AttrList.Add(AddAttrType.Benefit_CityResource);
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(originAttr, AttrList);
        }
        else if (BuildingManager.Inst.IsIronMineBuilding(sid))
        {
            AttrList.Add(AddAttrType.Iron_Output);
            AttrList.Add(AddAttrType.Benefit_CityResource);
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(originAttr, AttrList);
        }
        else if (BuildingManager.Inst.IsStonePitBuilding(sid))
        {
            AttrList.Add(AddAttrType.Mineral_Output);
            AttrList.Add(AddAttrType.Benefit_CityResource);
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(originAttr, AttrList);
        }
        else if (BuildingManager.Inst.IsHouseBuilding(sid))
        {
            AttrList.Add(AddAttrType.Coin_Output);
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(originAttr, AttrList);
        }
        else if (BuildingManager.Inst.IsSawmillBuilding(sid))
        {
            AttrList.Add(AddAttrType.Wood_Output);
            AttrList.Add(AddAttrType.Benefit_CityResource);
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(originAttr, AttrList);
        }
        //加领主的建设加成
        if (isNeedAddLinkRole)
        {
            // The role bonus is a fraction of the unboosted originAttr added on top, not
            // multiplied into the attribute result. For example, originAttr 100, attribute result
            // 120 and a role fraction of 0.1 give 130.
            if (LinkRole != null)
            {
                finallCount += (originAttr * GameUtils.LinkRoleSpeedPercent(LinkRole.CurrentPoliticalPower));
            }
        }
		//额外数值
        finallCount += (double)originAttr * extralPerc;

        // The cast truncates toward zero, so 129.9 becomes 129.
        return (int)finallCount;
    }

    /// <summary>
    /// 取得产出速率
    /// </summary>
    /// <param name="_Role">主动加成的领主</param>
    /// <returns></returns>
    public int GetOutputRateForShow(RoleData _Role = null)
    {
        if (LV == 0)
        {
            return 0;
        }
        int value = ConfigData.OutputRate[LV - 1];
        // Passing false leaves out LinkRole's bonus. With a _Role given, that role's fraction is
        // passed as extralPerc instead, so a candidate role can be previewed in place of the
        // linked one.
        if (_Role == null)
        {
            value = GetOutputSumNum_WithPromotion((BuildingSID)(int)ConfigData.id, value,false);
        }
        else
        {
            //管理者加成
            double percent = GameUtils.LinkRoleSpeedPercent(_Role.CurrentPoliticalPower);

            value = GetOutputSumNum_WithPromotion((BuildingSID)(int)ConfigData.id, value, false, percent);
        }

        return value;
    }
    
    /// <summary>
    /// 获得加成后的存储上限
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="originAttr">加成前的存储上限</param>
    /// <returns></returns>
    public int GetStorageSumNum_WithPromotion(BuildingSID sid, int originAttr)
    {
        double finallCount = originAttr;
        
        // Only cropland, iron mine, stone pit and sawmill have storage attributes. Any other kind
        // returns originAttr unchanged.
        if (BuildingManager.Inst.IsCroplandBuilding(sid))
        {
            finallCount= AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(finallCount, AddAttrType.Storage_Maximum_Forage);
        }
        else if (BuildingManager.Inst.IsIronMineBuilding(sid))
        {
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(finallCount, AddAttrType.Storage_Maximum_Iron);
        }
        else if (BuildingManager.Inst.IsStonePitBuilding(sid))
        {
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(finallCount, AddAttrType.Storage_Maximum_Mineral);
        }
        else if (BuildingManager.Inst.IsSawmillBuilding(sid))
        {
            finallCount = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(finallCount, AddAttrType.Storage_Maximum_Wood);
        }
        return (int)finallCount;
    }
    #endregion
    #region 资源收获界面相关
    /// <summary>
    /// 百分之多少警戒值
    /// </summary>
    /// <returns></returns>
    public int GetStorageHintPercent()
    {
        // Percentage threshold read straight from config.
        return ConfigData.StorageHintPercent;
    }
    #endregion
    #region 建筑头上界面相关
    /// <summary>
    /// 建筑名字底座显示偏移
    /// </summary>
    /// <returns></returns>
    public int[] GetNameShowOffset()
    {
        return ConfigData.NameShowOffset;
    }
    /// <summary>
    /// 建筑名字底座显示偏移(可点击)
    /// </summary>
    /// <returns></returns>
    public int[] GetClickNameShowOffset()
    {
        return ConfigData.ClickNameShowOffset;
    }
    /// <summary>
    /// 进度条偏移
    /// </summary>
    /// <returns></returns>
    public int[] GetBarShowOffset()
    {
        return ConfigData.BarShowOffset;
    }
    /// <summary>
    /// 资源收获偏移
    /// </summary>
    /// <returns></returns>
    public int[] GetHarvestShowOffset()
    {
        return ConfigData.HarvestShowOffset;
    }
    /// <summary>
    /// 功能列表
    /// </summary>
    /// <returns></returns>
    public int[] GetFunctionShowOffset()
    {
        return ConfigData.FunctionShowOffset;
    }
    /// <summary>
    /// 功能图标缩放
    /// </summary>
    /// <returns></returns>
    public int GetFunctionShowScale()
    {
        return ConfigData.ShowItemScale;
    }
    /// <summary>
    /// 功能列表图标资源路径
    /// </summary>
    public string GetFunctionCircleIconPath()
    {
        return ConfigData.FunctionIconPath;
    }
    #endregion
    #region 建筑升级相机展示
    /// <summary>
    /// 渲染物地址
    /// </summary>
    /// <returns></returns>
    public string GetRenderModelAddr()
    {
        return ConfigData.RenderAddress;
    }
    /// <summary>
    /// 建筑升级CameraFOV
    /// </summary>
    /// <returns></returns>
    public int GetUpgradeViewCameraFOV()
    {
        return ConfigData.UpgradeViewCameraFOV;
    }
    /// <summary>
    /// 建筑升级CameraEulerX
    /// </summary>
    /// <returns></returns>
    public int GetUpgradeViewCameraEulerX()
    {
        return ConfigData.UpgradeViewCameraEulerX;
    }
    /// <summary>
    /// 建筑升级CameraOffset
    /// </summary>
    /// <returns></returns>
    public int[] GetUpgradeViewCameraOffset()
    {
        return ConfigData.UpgradeViewCameraOffset;
    }
    #endregion
    /// <summary>
    /// 取得分配的国王
    /// </summary>
    public long[] GetNPCID()
    {
        return ConfigData.NPCID;
    }
    /// <summary>
    /// 取得点击触发音效
    /// </summary>
    /// <returns></returns>
    public string GetCircleFunctionAudioPath()
    {
        return ConfigData.CircleFunctionAudioPath;
    }
  
    /// <summary>
    /// 升级
    /// </summary>
    public void Upgrade()
    {
        // The LV setter raises the level-change events before the flourish value is updated with
        // the new level's Awardcasfactor.
        LV += 1;
        UpdateFlourish();
    }
    /// <summary>
    /// 决定是否可以升级
    /// </summary>
    /// <returns></returns>
    public bool IsCanPromoteLV(out string _LVLimitName, out int _LVLimitLV)
    {
        // Interactive buildings use only the unlock rule, and only while LV is 0. IsCanUnlock
        // still runs first because both out parameters must be assigned before any return.
        if (BuildingManager.Inst.IsInteractiveBuilding((BuildingSID)(int)this.SID))
        {
            bool result = IsCanUnlock(out _LVLimitName, out _LVLimitLV);
            if (LV != 0)
            {
                return false;
            }
            return result;
        }

        // At max level the answer is false. IsCanUnlock is called only so that the out parameters
        // get assigned.
        if (LV >= ConfigData.MaxLV)
        {
            bool result = IsCanUnlock(out _LVLimitName, out _LVLimitLV);
            return false;
        }
        // Row LV of LVLimitBuildingType holds the [type, level] needed to reach LV+1, and row 0 is
        // the unlock requirement.
        int type = ConfigData.LVLimitBuildingType[LV][0];
        int lv = ConfigData.LVLimitBuildingType[LV][1];
        List<BuildingSID> ltype = BuildingManager.Inst.GetTypeBuildingSIDS(type);
        // Name of the first building of the required type, used for display.
        _LVLimitName = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((int)ltype[0]).Name;
        _LVLimitLV = lv;
        bool IsCanPromoteLV = false;
        // Passes when any one building of the required type has reached the level.
        for (int i = 0; i < ltype.Count; i++)
        {
            BuildingItemData limitBuilding = BuildingManager.Inst.GetMatchBuildingModel(ltype[i]);
            if (limitBuilding != null && limitBuilding.LV >= lv)
            {
                IsCanPromoteLV = true;
                break;
            }
        }

        return IsCanPromoteLV;
    }
    /// <summary>
    /// 决定是否可以升级
    /// </summary>
    /// <returns></returns>
    public bool IsCanPromoteLV(out string _LVLimitName, out int _LVLimitLV, out long _IfCanTMaxLVBuildingSID)
    {
        if (BuildingManager.Inst.IsInteractiveBuilding((BuildingSID)(int)this.SID))
        {
            bool result = IsCanUnlock(out _LVLimitName, out _LVLimitLV);
            _IfCanTMaxLVBuildingSID = -1;
            if (LV != 0)
            {
                return false;
            }
            return result;
        }

        if (LV >= ConfigData.MaxLV)
        {
            bool result = IsCanUnlock(out _LVLimitName, out _LVLimitLV);           
            _IfCanTMaxLVBuildingSID = -1;
            return false;
        }
        int type = ConfigData.LVLimitBuildingType[LV][0];
        int lv = ConfigData.LVLimitBuildingType[LV][1];
        List<BuildingSID> ltype = BuildingManager.Inst.GetTypeBuildingSIDS(type);
        _LVLimitName = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((int)ltype[0]).Name;
        _LVLimitLV = lv;
        bool IsCanPromoteLV = false;
        // Records the highest-level building of the required type seen before a qualifying one, so
        // a caller can point at it. Because maxLV starts at 0, buildings at level 0 are never
        // recorded. With required level 5 and buildings at levels 2 then 3, the SID of the level-3
        // building is returned.
        _IfCanTMaxLVBuildingSID = -1;
        int maxLV = 0;
        for (int i = 0; i < ltype.Count; i++)
        {
            BuildingItemData limitBuilding = BuildingManager.Inst.GetMatchBuildingModel(ltype[i]);
            if (limitBuilding != null)
            {
                if (limitBuilding.LV >= lv)
                {
                    IsCanPromoteLV = true;
                    break;
                }
                else if (limitBuilding.LV > maxLV)
                {
                    _IfCanTMaxLVBuildingSID = (int)ltype[i];
                    maxLV = limitBuilding.LV;
                }
            }
        }

        return IsCanPromoteLV;
    }
    /// <summary>
    /// 决定是否可以升级
    /// </summary>
    /// <returns></returns>
    public bool IsCanPromoteLV(out string _LVLimitName, out int _LVLimitLV,out long _IfCanTMaxLVBuildingSID, out int _BuildingType)
    {
        // This overload makes no interactive or max-level check, so LV must be a valid row of
        // LVLimitBuildingType.
        int type = ConfigData.LVLimitBuildingType[LV][0];
        int lv = ConfigData.LVLimitBuildingType[LV][1];
        List<BuildingSID> ltype = BuildingManager.Inst.GetTypeBuildingSIDS(type);
        _LVLimitName = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((int)ltype[0]).Name;
        _LVLimitLV = lv;
        _BuildingType = type;
        bool IsCanPromoteLV = false;
        _IfCanTMaxLVBuildingSID = -1;
        // Starting at -1, unlike the overload above, lets a level-0 building be recorded too.
        int maxLV = -1;
        for (int i = 0; i < ltype.Count; i++)
        {
            BuildingItemData limitBuilding = BuildingManager.Inst.GetMatchBuildingModel(ltype[i]);
            if (limitBuilding != null)
            {
                if (limitBuilding.LV >= lv)
                {
                    IsCanPromoteLV = true;
                    break;
                }
                else if (limitBuilding.LV > maxLV)
                {
                    _IfCanTMaxLVBuildingSID = (int)ltype[i];
                    maxLV = limitBuilding.LV;
                }
            }
        }

        return IsCanPromoteLV;
    }
    /// <summary>
    /// 决定是否可以升级
    /// </summary>
    /// <returns></returns>
    public bool IsCanPromoteLV()
    {
        // Bare form of the same check. LV must index a valid row.
        int type = ConfigData.LVLimitBuildingType[LV][0];
        int lv = ConfigData.LVLimitBuildingType[LV][1];
        List<BuildingSID> ltype = BuildingManager.Inst.GetTypeBuildingSIDS(type);
        bool IsCanPromoteLV = false;
        for (int i = 0; i < ltype.Count; i++)
        {
            BuildingItemData limitBuilding = BuildingManager.Inst.GetMatchBuildingModel(ltype[i]);
            if (limitBuilding != null && limitBuilding.LV >= lv)
            {
                IsCanPromoteLV = true;
                break;
            }
        }

        return IsCanPromoteLV;
    }
    /// <summary>
    /// 是否在升级过程中
    /// </summary>
    /// <returns></returns>
    public bool IsInUpgrade()
    {
        // A building counts as upgrading while a BuildingUpgrade queue exists for its SID.
        return MSGQuequeManager.Inst.GetMSGQueue(SID, MSGQueueType.BuildingUpgrade) != null;
    }
    /// <summary>
    /// 是否在解锁过程中
    /// </summary>
    /// <returns></returns>
    public bool IsInUnlock()
    {
        // Unlocking is that same queue while the level is still 0 or below.
        return MSGQuequeManager.Inst.GetMSGQueue(SID, MSGQueueType.BuildingUpgrade) != null && LV <= 0;
    }
    public T GetConfig<T>(int Lv) where T : Config
    {
        // Looks up a config of any type, using the given level as the key.
        return ConfigManager.Instance.GetConfigFromDic<T>(Lv);
    }

    /// <summary>
    /// LV改变
    /// </summary>
    protected virtual void OnLvChange()
    {
        //非建筑改变的任务数据刷新
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        // LVChange carries this building's SID and its new level.
        YKApplication.Instance.GlobalEvent.DispatchEvent(BuildingStateChange.LVChange, SID, LV);
    }

    public void UpdateFlourish()
    {
        // Awardcasfactor for the level just reached, read at index LV-1. It is 0 at level 0.
        var addLuck = GetAwardcasfactor(LV);

        FlourishModel.Instance.UpdateAtferBuilingUpgrade(addLuck);

    }

    public void Dispose()
    {
        // Removes the harvest timer added by the OutputStartTime setter. Call this when the
        // building is discarded.
        TimerManager.RemoveTimer(ResHarvestEventCallBack);
    }

    /// <summary>
    /// 当前lv的建筑配置
    /// </summary>
    public BuildingsInfoForLvConfig NowLvConfig
    {
        get
        {
            // Cached per level and reloaded when nothing is cached or the cached id differs from
            // LV. This relies on BuildingsInfoForLvConfig ids being equal to levels.
            if (this.nowLvConfig == null || this.nowLvConfig.id != this.LV)
            {

                nowLvConfig = GetConfigByLv(this.LV);


            }
            return nowLvConfig;
        }
    }
    BuildingsInfoForLvConfig nowLvConfig;
    /// <summary>
    /// 获取配置
    /// </summary>
    /// <param name="lv"></param>
    public BuildingsInfoForLvConfig GetConfigByLv(int lv)
    {
        // Clamped to 0..MaxLV, so asking for level 15 with a max of 10 reads config 10. The lookup
        // is keyed by level alone, not by building.
        lv = Mathf.Clamp(lv, 0, this.GetMaxLV()); 
        return ConfigManager.Instance.GetConfigFromDic<BuildingsInfoForLvConfig>(lv); 
    }
}
