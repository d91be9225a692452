/*
 * Models one owned mount: its level and experience, the equipment entries it carries, and three
 * per-type property tables, built either from a config id or from a server ErlArray. Both
 * constructors subscribe the instance to two global events, and Dispose removes those handlers
 * again. Level is always derived from experience through the MountExpConfig table, and setting Exp
 * clamps the value, recomputes the level and dispatches change events. Equipment lives as raw
 * long[3] entries in EquipList, and each lookup wraps an entry in a new MountEquipData. Resonance
 * level and strength counts are computed from the third slot of those entries.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.MythProject;
using System.Linq;
using YoukiaUnity.MythBag.Data;

public class MountData : ItemData
{
    public enum PropModelType
    {
        All,
        Equipment,
        Level,
        end
    }

    private int m_Lv = 1;
    private long m_exp;//当前的经验值
    private long m_expExtra;//额外的经验值
    /// <summary>
    /// Each entry is {item sid, item uid, strength value}; lookups match index 1 as the uid, index
    /// 0 as the sid, and index 2 is read both as CurrentQuality and as the intersify level.
    /// </summary>
    public List<long[]> EquipList = new List<long[]>();
    public MountConfig baseConfig { get { return baseData as MountConfig; } }

    private int m_maxLv;

    private long m_roleUid;


    private double m_AttackSpeedValue;      //针对于攻击速度的属性
    private double m_MoveSpeedValue;        //针对于移动速度的属性
    private double m_commanderValue;        //统帅力加成属性

    /// <summary>
    /// Resolved through BagManager on every access using the stored role uid as a string, so it
    /// reflects whichever role currently holds that uid, or null.
    /// </summary>
    public RoleData CurrentRoleData { get { return BagManager.Inst.GetRoleDataByUid(m_roleUid.ToString()); } }

    public double AttackSpeedValue { get { return m_AttackSpeedValue; } }
    public double MoveSpeedValue { get { return m_MoveSpeedValue; } }
    public double CommanderValue { get { return m_commanderValue; } }

    /// <summary>
    /// A mount counts as in formation only when its role exists and that role's formation index is
    /// non-zero.
    /// </summary>
    public bool IsInFormation
    {
        get
        {
            if (CurrentRoleData != null)
            {
                return !CurrentRoleData.CurrentFormationIndex.Equals(0L);
            }
            else
            {
                return false;
            }
        }
    }
    public long CurrentFormationIndex
    {
        get
        {
            if (CurrentRoleData != null)
            {
                return CurrentRoleData.CurrentFormationIndex;
            }
            return 0;
        }
    }

    //基础属性
    Dictionary<PropType, double> m_propBaseDic = new Dictionary<PropType, double>();
    public System.Collections.Generic.Dictionary<PropType, double> PropBaseDic { get { return m_propBaseDic; } }
    //属性,由等级提升的部分
    Dictionary<PropType, double> m_propLevelDic = new Dictionary<PropType, double>();
    public Dictionary<PropType, double> PropLevelDic { get { return m_propLevelDic; } }
    Dictionary<PropType, double> m_propEquipmentDic = new Dictionary<PropType, double>();
    public Dictionary<PropType, double> PropEquipmentDic { get { return m_propEquipmentDic; } }

    /// <summary>
    /// Registers event handlers before setting the level, and then builds the property tables with
    /// zero for every PropType.
    /// </summary>
    public MountData(long sid, string uid = null, int level = 1)
        : base(sid, uid, 1)
    {
        count = 1;
        Regist();
        m_Lv = level;
        InitPropDic();
    }

    public override ItemConfig NewBasdData(long sid)
    {
        return ConfigManager.Instance.GetConfigFromDic<MountConfig>(sid, null);
    }

    /// <summary>
    /// Reads the array in fixed order: sid, uid, exp, extra exp, the equipment sub-array, and the
    /// role uid; idx advances once per field, so the order must match the sender.
    /// </summary>
    public MountData(ErlArray array) : base()
    {
        count = 1;
        Regist();

        int idx = 0;
        this.sid = GameUtils.Str2Long(array.Value[idx++].getValueString());
        // baseData must be set before anything reads baseConfig, Quality or equipment configs.
        this.baseData = NewBasdData(sid);

        InitPropDic();

        this.uid = array.Value[idx++].getValueString();
        this.m_exp = GameUtils.Str2Long(array.Value[idx++].getValueString());
        // The level is not sent; it is recomputed from the experience value against the
        // MountExpConfig table.
        m_Lv = GameUtils.ExpToLv<MountExpConfig>(ConfigManager.Instance.GetConfigDic<MountExpConfig>(), this.m_exp);
        this.m_expExtra = GameUtils.Str2Long(array.Value[idx++].getValueString());
        var erlArray = array.Value[idx++] as ErlArray;
        if (erlArray != null)
        {
            for (var j = 0; j < erlArray.Value.Length; j++)
            {
                var eq = new long[3];
                var tempArray = erlArray.Value[j] as ErlArray;
                // Empty equipment slots are skipped, so EquipList holds only filled entries;
                // non-empty entries must carry at least three values.
                if (tempArray.Value == null || tempArray.Value.Length == 0)
                    continue;
                eq[0] = GameUtils.Str2Long(tempArray.Value[0].getValueString());
                eq[1] = GameUtils.Str2Long(tempArray.Value[1].getValueString());
                eq[2] = GameUtils.Str2Long(tempArray.Value[2].getValueString());
                EquipList.Add(eq);
            }
        }
        m_roleUid = GameUtils.Str2Long(array.Value[idx++].getValueString());
    }

    /// <summary>
    /// Adds handlers on the global event hub; each instance stays subscribed until Dispose is
    /// called.
    /// </summary>
    private void Regist()
    {
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAdd, GetMount);
        Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, OnLvUpdate);
    }

    /// <summary>
    /// Uses Add, so it may run only once per instance; a second call would throw on the duplicate
    /// key.
    /// </summary>
    private void InitPropDic()
    {
        //初始化所有属性
        int propCount = (int)PropType.end;
        // Fills keys 0 through PropType.end - 1, so every later indexer lookup in these tables
        // finds its key.
        for (int i = 0; i < propCount; i++)
        {
            PropType tempType = (PropType)i;
            m_propBaseDic.Add(tempType, 0);
            m_propLevelDic.Add(tempType, 0);
            m_propEquipmentDic.Add(tempType, 0);
        }
    }

    //获取固定取值属性，装备（由界面UI使用，显示使用）
    public double GetFixedPropValue(PropType type)
    {
        double value = 0;
        value = m_propEquipmentDic[type];
        return value;
    }

    //更新坐骑的装备（装备、卸载、天赋一种影响装备数值的天赋打开）时触发
    private void OnUpdateEquipmentModel()
    {
        // Writes 0 into the equipment table for each PropType.
        int propCount = (int)PropType.end;
        for (int i = 0; i < propCount; i++)
        {
            PropType tempType = (PropType)i;
            double value = 0;
            m_propEquipmentDic[tempType] = value;
        }
    }

    //更新等级相关（等级本身提升属性、转生提升属性）时触发
    private void OnUpdateLevel()
    {
        // Each entry is set to 0 first and then overwritten with the value from AddAttributeValue
        // for that type.
        int propCount = (int)PropType.end;
        for (int i = 0; i < propCount; i++)
        {
            PropType tempType = (PropType)i;
            m_propLevelDic[tempType] = 0; //清零，重新加载

            double value = AddAttributeValue(tempType);

            m_propLevelDic[tempType] = value;
        }
    }

    private double AddAttributeValue(PropType type)
    {
        double value = 0;

        return value;
    }


    //处理并且更新所有属性模块
    public void OnUpdateProp(PropModelType type = PropModelType.All, bool _NoticeTaskModel = true)
    {
        // PropModelType.end matches no case, so it updates nothing but still dispatches the task
        // event below.
        switch (type)
        {
            case PropModelType.Equipment:
                OnUpdateEquipmentModel();
                break;
            case PropModelType.Level:
                OnUpdateLevel();
                break;
            case PropModelType.All:
                OnUpdateEquipmentModel();
                OnUpdateLevel();
                break;
        }
        // Callers pass false to refresh stats without making the task model refresh.
        if (_NoticeTaskModel)
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        }
    }

    //当前等级
    public int Lv
    {
        get { return m_Lv; }
    }
    //最大等级
    public int MaxLv
    {
        get
        {
            // Takes the number of RoleExpConfig entries and raises it to the player's level if
            // that is higher.
            m_maxLv = ConfigManager.Instance.GetConfigDic<RoleExpConfig>().Length;
            if (m_maxLv < PlayerModel.Inst.Lv)
            {
                m_maxLv = PlayerModel.Inst.Lv;
            }
            return m_maxLv;
        }
    }
    //目前经验值
    public long Exp
    {
        get { return m_exp; }
        set
        {
            long oldValue = this.m_exp;
            // The old level is derived from the stored experience rather than from m_Lv, so a
            // level change is detected against the table itself.
            int oldLevel = GameUtils.ExpToLv<MountExpConfig>(ConfigManager.Instance.GetConfigDic<MountExpConfig>(), this.m_exp);
            this.m_exp = value;
            MountExpConfig[] expconfigs = ConfigManager.Instance.GetConfigDic<MountExpConfig>();
            // Experience is capped at the Exp of the second-to-last table entry; with entry values
            // 0, 100, 300, 600 and 1000, setting 700 stores 600.
            if (this.m_exp >= expconfigs[expconfigs.Length - 2].Exp)
            {
                this.m_exp = expconfigs[expconfigs.Length - 2].Exp;
            }
            this.m_Lv = GameUtils.ExpToLv<MountExpConfig>(ConfigManager.Instance.GetConfigDic<MountExpConfig>(), this.m_exp);
            if (IsLevelLimit)
            {
                MountExpConfig config = ConfigManager.Instance.GetConfigFromDic<MountExpConfig>(PlayerModel.Inst.Lv - 1);
                this.m_exp = config.Exp;
            }
            // The level is derived again because the branch above can change m_exp.
            this.m_Lv = GameUtils.ExpToLv<MountExpConfig>(ConfigManager.Instance.GetConfigDic<MountExpConfig>(), this.m_exp);
            // MountExpUpdate carries sid, uid, old and new experience, and it fires only on a real
            // change, so setting the same or an already capped value sends nothing.
            if (oldValue != this.m_exp)
            {
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.MountExpUpdate, this.sid, this.uid, oldValue, this.m_exp);
            }
            if (oldLevel != this.m_Lv)
            {
                // A level change rebuilds the level property table before MountLevelUp is sent, so
                // listeners see the updated stats.
                OnUpdateProp(PropModelType.Level);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.MountLevelUp, this.sid, this.uid);
                YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
        }
    }
    //额外经验值
    public long ExpExtra
    {
        get
        {
            return this.m_expExtra;
        }
        set
        {
            this.m_expExtra = value;
        }
    }

    //是否达到了人物等级上限
    public bool IsLevelLimit
    {
        get
        {
            return false;
        }
    }

    //是否达到了强制最大等级
    public bool IsReachedMaxLevel
    {
        get
        {
            MountExpConfig[] expconfigs = ConfigManager.Instance.GetConfigDic<MountExpConfig>();
            // Uses the same second-to-last-entry threshold as the clamp in the Exp setter, so it
            // is true exactly when Exp is at its cap.
            return this.m_exp >= expconfigs[expconfigs.Length - 2].Exp;
        }
    }
    public static bool IsMaxLevel(int exp)
    {
        MountExpConfig[] expconfigs = ConfigManager.Instance.GetConfigDic<MountExpConfig>();
        return exp >= expconfigs[expconfigs.Length - 2].Exp;
    }

    //品质
    public int Quality
    {
        get { return baseConfig.quality; }
    }
    //装备共鸣等级
    public int MountEquipmentResonanceLv
    {
        get
        {
            int value = 0;
            // The last table entry that is met wins; with entries (strength 3, need 2, id 1) and
            // (strength 5, need 4, id 2) and equipment strengths 5, 5, 3 and 1, three pieces reach
            // 3 but only two reach 5, so the result is 1.
            var equipResponseArray = ConfigManager.Instance.GetConfigDic<MountEquipResponseConfig>();
            for (int i = 0; i < equipResponseArray.Length; i++)
            {
                bool isCanResonance = GetNumByStrength(equipResponseArray[i].StrengthLv) >= equipResponseArray[i].NeedCount;
                if (isCanResonance)
                    value = (int)equipResponseArray[i].id;
            }
            return value;
        }
    }

    //技能等级
    public int SkillLv
    {
        get
        {
            return this.Lv;
        }
    }

    //装备操作
    public void AddEquipment(long[] array)
    {
        // An entry whose uid (index 1) is already present is ignored, so the same item cannot be
        // listed twice.
        if (EquipList.Exists(item => { return item[1].Equals(array[1]); }))
            return;
        EquipList.Add(array);
    }

    public void RemoveEquipment(long uid)
    {
        if (EquipList.Exists(item => { return item[1].Equals(uid); }))
        {
            // Removes only the first entry with that uid; an unknown uid leaves the list
            // unchanged.
            var array = EquipList.Find(item => { return item[1].Equals(uid); });
            EquipList.Remove(array);
        }
    }

    //是否可以穿戴装备
    public bool CanWearEquipment(long sid)
    {
        return true;
    }

    public MountEquipData FindEquipment(long uid)
    {
        MountEquipData data = null;
        if (EquipList.Exists(item => { return item[1].Equals(uid); }))
        {
            var array = EquipList.Find(item => { return item[1].Equals(uid); });
            // A new MountEquipData is built from the entry on each call, so edits to the returned
            // object do not reach EquipList.
            data = ItemData.GetNewItemData(array[0], array[1].ToString(), 1) as MountEquipData;
            data.CurrentQuality = (int)array[2];
            data.state = 1;
        }
        return data;
    }
    public MountEquipData FindEquipmentWithPart(MountEquipPart part)
    {
        MountEquipData data = null;
        // Wraps each entry in turn and returns the first whose config equipPart equals the
        // requested part, or null if none does.
        for (int i = 0; i < EquipList.Count; ++i)
        {
            var array = EquipList[i];
            data = ItemData.GetNewItemData(array[0], array[1].ToString(), 1) as MountEquipData;
            data.CurrentQuality = (int)array[2];
            data.state = 1;
            if (data.GetBaseData<MountEquipConfig>().equipPart == (int)part)
            {
                return data;
            }
        }
        return null;
    }

    public List<MountEquipData> GetEquipmentDataList()
    {
        List<MountEquipData> list = new List<MountEquipData>();
        MountEquipData data = null;
        for (int i = 0; i < EquipList.Count; ++i)
        {
            var array = EquipList[i];
            data = ItemData.GetNewItemData(array[0], array[1].ToString(), 1) as MountEquipData;
            data.CurrentQuality = (int)array[2];
            data.state = 1;
            list.Add(data);
        }
        return list;
    }
    public int GetNumByStrength(int intersify)
    {
        int result = 0;
        for (int i = 0; i < EquipList.Count; ++i)
        {
            // Counts entries whose strength value is at least the given level, for example
            // strengths 5, 3 and 1 against level 3 give 2.
            if (EquipList[i][2] >= intersify)
                result++;
        }
        return result;
    }
    public void SetEquipmentIntersify(long uid, int intersify)
    {
        for (int i = 0; i < EquipList.Count; ++i)
        {
            // Only the first entry with that uid is updated; an unknown uid changes nothing.
            if (EquipList[i][1].Equals(uid))
            {
                EquipList[i][2] = intersify;
                return;
            }
        }
    }
    public bool IsWearingEquipment(long sid)
    {
        for (int i = 0; i < EquipList.Count; ++i)
        {
            // Matches on item sid (index 0), not on uid, so any copy of that equipment type
            // counts.
            if (EquipList[i][0].Equals(sid))
            {
                return true;
            }
        }
        return false;
    }

    public double AddAttributeValue(string attributeName, RoleData roleData)
    {
        double value = 0;
        // The name is compared with the enum member's name text; names other than these three
        // yield 0.
        if (attributeName == PropType.AttackSpeed.ToString())
        {
            value = AttackSpeedValue;
        }
        else if (attributeName == PropType.MoveSpeed.ToString())
        {
            value = MoveSpeedValue;
        }
        else if (attributeName == PropType.CommanderValue.ToString())
        { //求出每个坐骑加成属性的统帅值
            value = CommanderValue;
        }
        return value;
    }
    private void GetMount(params object[] args)
    {
    }
    private void OnLvUpdate(params object[] args)
    {
        if (!IsLevelLimit)
        {
            // Moves extra experience into Exp, and whatever the cap rejects returns to ExpExtra;
            // with Exp 500, ExpExtra 200 and a cap of 600, Exp becomes 600 and ExpExtra becomes
            // 100.
            long sum = Exp + ExpExtra;
            Exp = Exp + ExpExtra;
            ExpExtra = 0;
            if (sum != Exp)
            {
                ExpExtra = ExpExtra + (sum - Exp);
            }
        }
    }
    public void Dispose()
    {
        // Must be called when the mount is discarded, or the global hub keeps calling this
        // instance's handlers.
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAdd, GetMount);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnLvUpdate, OnLvUpdate);
    }

}
