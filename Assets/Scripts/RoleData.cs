/*
 * Holds one general's state and derives its attributes and fighting power from it. The state
 * covers level and experience, stage, star, stage cells, equipment, treasure, mount and soldiers.
 * The constructors fill the base attribute dictionary from config. OnUpdateProp rebuilds one or
 * all per-source dictionaries, then the base-plus-level dictionary, then both fighting values, and
 * dispatches events. Setters for Exp, Stage, Star, soldier count and weapon count feed changes
 * back into that path. Reading Fighting or FormationFighting the first time triggers the full
 * computation. The rest checks stage and star upgrade requirements and builds refund lists for
 * Resolve and Rebirth.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// Derives from ItemData, but the three constructors set up the base class differently. The first
/// passes star as the base's third argument, the second passes count, and the ErlArray one uses the
/// parameterless base constructor.
/// </summary>
public class RoleData : ItemData
{
    #region 基本变量
    /// <summary>
    /// Total experience. The level is always derived from it through GameUtils.ExpToLv against the
    /// RoleExpConfig table, and the Exp setter caps it at the Exp of the table's second-to-last
    /// row.
    /// </summary>
    private long m_exp;
    /// <summary>
    /// Experience held back from m_exp. OnLvUpdate moves it into Exp and keeps here whatever the
    /// Exp cap refused.
    /// </summary>
    private long m_expExtra;
    /// <summary>
    /// Zero means unset: the Stage getter replaces a stored 0 with baseConfig.originalStage on
    /// read.
    /// </summary>
    private int m_stage;//阶级
    /// <summary>
    /// Zero means unset: the Star getter replaces a stored 0 with baseConfig.originalStar on read.
    /// </summary>
    private int m_star;//星级
    /// <summary>
    /// Zero means unset: the Quality getter replaces a stored 0 with baseConfig.quality on read.
    /// </summary>
    private int m_quality;//品质
    /// <summary>
    /// Overwritten on every MaxLv read, so it only holds the last computed value.
    /// </summary>
    private int m_maxLv;//武将可以达到的最大等级 
    /// <summary>
    /// Sids of stage cells activated toward the next stage. The Stage setter clears it on every
    /// change. Stage attribute bonuses, upgrade checks and both refund lists read it.
    /// </summary>
    private List<long> m_stageCellList = new List<long>();//已激活的阶级细胞
    /// <summary>
    /// Set directly only by the first constructor. Everywhere else it is derived from m_exp, so
    /// that constructor can leave Lv above 1 while m_exp is 0.
    /// </summary>
    private int m_Lv = 1;//武将等级 
    /// <summary>
    /// RoleConfig for sid; most getters dereference it, so it must be set before InitPropDic or any
    /// attribute read.
    /// </summary>
    public RoleConfig baseConfig;
    /// <summary>
    /// -1 marks "not computed yet"; the Fighting getter uses it together with FightingInited to
    /// trigger the first full computation.
    /// </summary>
    private int m_fighting = -1;//战斗力
    /// <summary>
    /// -1 marks "not computed yet", checked by the FormationFighting getter the same way.
    /// </summary>
    private int m_formationFighting = -1;//阵容战斗力

    /// <summary>
    /// Each entry is a long[3] of {equipment config sid, uid, strengthening level}. Lookups and
    /// removal match on index 1, and GetNumByStrength reads index 2.
    /// </summary>
    public List<long[]> EquipList = new List<long[]>();
    /// <summary> 宝物 </summary>
    public EquipData TreasureData;
    /// <summary> 坐骑 </summary>
    public MountData CurrentMountData;
    /// <summary> 装饰sid </summary>
    public long DecorationSid;
    /// <summary> 装饰uid </summary>
    public long DecorationUID;
    /// <summary> 技能等级 </summary>
    private int m_skillLv = 1;
    /// <summary>
    /// Weapon sid, level and count; count and level feed the extra term of UpdateFormationFighing.
    /// </summary>
    private RoleWeaponInfo m_currentEquipInfo = new RoleWeaponInfo(0,0,0);

    /// <summary>
    /// m_force, m_attack, m_defence, m_crit, m_tenacity and m_maxSoldierCount are overwritten each
    /// time their property is read. Read the properties, not these fields, to get current values.
    /// </summary>
    private double m_force;//武力
    private double m_intelligence; //智力
    private double m_commanderValue; //统率
    private int m_maxSoldierCount;//带兵上限
    private double m_attack;//攻击
    private double m_defence;//防御
    private double m_hit;//命中
    private double m_dodge;//闪避
    private double m_crit;//暴击
    private double m_tenacity;//坚韧
    private double m_avoidence;//规避

    /// <summary>
    /// The four soldier base values are copied from the soldier config in OnUpdateStageModel.
    /// m_soldierLv is later overwritten by the SoldierLv getter with Star + 1.
    /// </summary>
    private float m_soldierAttack;// 基础带兵攻击力 配表
    private float m_soldierDefence;// 基础带兵防御力 配表
    private long m_soldierMaxHp;// 基础带兵血量 配表
    private int m_soldierLv;// 带兵等级 配表
    /// <summary>
    /// Healthy soldiers; BearLoad adds the injured count to this.
    /// </summary>
    private int m_currentSoldierCount;// 当前带兵数量
    /// <summary>
    /// Unlike m_currentSoldierCount, its setter triggers no recompute; BearLoad reads it live.
    /// </summary>
    private int m_currentInjuredSoldierCount;    // 当前带有伤兵数量
    /// <summary> 当前位置 </summary>
    public long CurrentPositionIndex = -1;
    /// <summary> 当前带兵数量 </summary>
    public int CurrentSoldierCount
    {
        get
        {
            return m_currentSoldierCount;
        }
        set
        {
            // The old value is kept so the recompute runs only on an actual change.
            int temp = m_currentSoldierCount;
            m_currentSoldierCount = value;
            // FightingInited gates this, so nothing is computed before the first Fighting or
            // FormationFighting read.
            if (temp != m_currentSoldierCount && FightingInited)
            {
                // CurrentSoldierCount falls to the default case of OnUpdateProp's switch. No
                // source dictionary is rebuilt; only the stage-2 dictionary, both fighting values
                // and the events are refreshed.
                OnUpdateProp(PropModelType.CurrentSoldierCount);
            }
        }
    }
    /// <summary> 当前带有伤兵数量 </summary>
    public int CurrentInjureSoldierCount
    {
        get
        {
            return m_currentInjuredSoldierCount;
        }
        set
        {
            // No change check and no recompute, unlike CurrentSoldierCount.
            m_currentInjuredSoldierCount = value;
        }
    }

    #region 特殊变量
    /// <summary> 宝物数据(sid, uid, 强化等级) </summary>
    public long[] TreasureLongData
    {
        get
        {
            // A new array is built on each read from the live TreasureData, with uid converted
            // through Str2Long. TreasureData is dereferenced, so callers need IsWearingTreasure to
            // be true first.
            return new long[] { TreasureData.sid, GameUtils.Str2Long(TreasureData.uid), TreasureData.intersify };
        }
    }
    /// <summary>政治力（x000 = 0.1） </summary>
    public double CurrentPoliticalPower
    {
        get
        {
            // Config values are in units of 1/10000. Example: PoliticalPower 5000, growth 100, Lv
            // 11 gives (5000 + 100*10) * 0.0001 = 0.6.
            return (baseConfig.PoliticalPower + (baseConfig.PoliticalPowerGrowUp * (Lv - 1))) * 0.0001d;
        }
    }
    /// <summary>魅力力（x000 = 0.1） </summary>
    public double CurrentCharmPower
    {
        get
        {
            // Same scaling as CurrentPoliticalPower, using the charm fields.
            return (baseConfig.CharmPower + (baseConfig.CharmPowerGrowUp * (Lv - 1))) * 0.0001d;
        }
    }
    /// <summary>负载量 </summary>
    public int BearLoad
    {
        get
        {
            // The soldier config is chosen by the commander type and current Star, so the
            // per-soldier load changes with star.
            var _SoldierConfig = SoldierModel.Instance.GetConfigByHeroStar((SoldierType)baseConfig.commanderType, Star);
            // Healthy plus injured soldiers times the load after AddAttrModel's influence,
            // truncated to int. Example: 100 + 20 soldiers at an adjusted load of 2.5 gives 300.
            int normalBearLoadValue = (int)((m_currentSoldierCount + CurrentInjureSoldierCount) * AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(_SoldierConfig.BearLoad, AddAttrType.ArmyAttr_Burden));
            return normalBearLoadValue;
        }
    }
    /// <summary>当前装备信息 </summary>
    public RoleWeaponInfo CurrentEquipInfo
    {
        get
        {
            return m_currentEquipInfo;
        }
    }
    /// <summary>配置装备信息 </summary>
    public void SetEquipInfo(int sid, int lv, int count)
    {
        // Only a change in count triggers a recompute. A change of sid or level alone leaves the
        // fighting values as they are until the next OnUpdateProp.
        var tempCount = m_currentEquipInfo.equip_count;
        m_currentEquipInfo.equip_sid = sid;
        m_currentEquipInfo.equip_lv = lv;
        m_currentEquipInfo.equip_count = count;
        if (tempCount != m_currentEquipInfo.equip_count && FightingInited)
        {
            OnUpdateProp(PropModelType.Weapon);
        }
    }

    public void UpdateWeaponInfo(int sid, int count)
    {
        SoldierType tempType;
        int tempLv;
        // KeyConvertBack splits the weapon sid into soldier type and level; only the level is
        // stored.
        WeaponModel.Inst.KeyConvertBack(sid, out tempType, out tempLv);
        SetEquipInfo(sid, tempLv, count);
    }

    /// <summary>
    /// Public backing field; assigning it directly skips the LinkBuildingItemDataUpdate event that
    /// the property raises.
    /// </summary>
    public BuildingItemData m_linkBuildingItemData;
    /// <summary> 当前建筑链接 </summary>
    public BuildingItemData LinkBuildingItemData
    {
        get { return m_linkBuildingItemData; }
        set
        {
            BuildingItemData temp = m_linkBuildingItemData;
            m_linkBuildingItemData = value;
            // Reference comparison: assigning the same object again dispatches nothing, and
            // assigning null after a value does dispatch.
            if (!object.ReferenceEquals(temp, m_linkBuildingItemData))
            {
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.LinkBuildingItemDataUpdate, this);
            }
        }
    }

    /// <summary> 是否在编队中 </summary>
    public bool IsInFormation
    {
        get
        {
            // Formation index 0 means the general is in no formation.
            return !CurrentFormationIndex.Equals(0L);
        }
    }

    /// <summary> 升星排序索引 </summary>
    public int CanRiseStarSortIndex
    {
        get
        {
            // 0 sorts ahead of 1, so generals that can rise star come first in an ascending sort.
            // CanRiseStar(true) may write log lines while sorting.
            if (!CanRiseStar(true))
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary> 升阶排序索引 </summary>
    public int CanRiseStageSortIndex
    {
        get
        {
            // 0 when a one-key stage rise is possible and 1 otherwise, for ascending sorts.
            if (!CanOneKeyRiseStage(true))
            {
                return 1;
            }
            return 0;
        }
    }

    private long m_currentFormationIndex;
    /// <summary> 当前编队 </summary>
    public long CurrentFormationIndex
    {
        get
        {
            return m_currentFormationIndex;
        }
        set
        {
            var temp = m_currentFormationIndex;
            m_currentFormationIndex = value;
            // Runs only when the index actually changes to 0, that is, when the general leaves its
            // formation.
            if (temp != value && value == 0)
            {
                // Assumes formation 1 exists in FormationDic with at least one position; its first
                // position's State is checked.
                FormationData arrayFormation = FormationManager.Instance.FormationDic[1];
                PositionData positionData = arrayFormation.PositionDataArray[0];
                // Proceeds only while the TROOPPOSTIONOPEN guide flag is still false and that
                // first position has State 0.
                if (!SpecialWindowModel.Inst.mGuideDataDics[GuideDataType.TROOPPOSTIONOPEN] && positionData.State == 0)
                {
                    SoldierType commandType = (SoldierType)this.baseConfig.commanderType;
                    // Only Tank, Cavalryman and Pikeman commanders request the window; every other
                    // commander type does nothing.
                    switch (commandType)
                    {
                        case SoldierType.Tank:
                        case SoldierType.Cavalryman:
                        case SoldierType.Pikeman:
                            SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.TROOPPOSTIONOPEN, true);
                            break;
                        default: break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain flag; setting it raises no event and triggers no recompute.
    /// </summary>
    private bool m_bIsAssignInLordMansion;//主城中封地武将设置
    public bool IsAssignInLordMansion
    {
        get { return m_bIsAssignInLordMansion; }
        set { m_bIsAssignInLordMansion = value; }
    }

    /// <summary>
    /// One dictionary per attribute source, each holding every PropType below end after
    /// InitPropDic. Base and level together form m_propStage2Dic, which takes percentage bonuses.
    /// The other nine sources are summed unscaled by GetFixedPropValue.
    /// </summary>
    private Dictionary<PropType, double> m_propBaseDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propLevelDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propMountDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propEquipmentDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propTreasureDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propFetterModelDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propStageDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propStarDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propOtherAttrDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propSociatyTecDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propLordMansionDic = new Dictionary<PropType, double>();
    private Dictionary<PropType, double> m_propStage2Dic = new Dictionary<PropType, double>();

    /// <summary>
    /// These return the live dictionaries. Writing to them changes computed attributes without
    /// running OnUpdateProp, so fighting values stay stale until the next recompute.
    /// </summary>
    public Dictionary<PropType, double> PropBaseDic { get { return m_propBaseDic; } }
    public Dictionary<PropType, double> PropLevelDic { get { return m_propLevelDic; } }
    public Dictionary<PropType, double> PropMountDic { get { return m_propMountDic; } }
    public Dictionary<PropType, double> PropEquipmentDic { get { return m_propEquipmentDic; } }
    public Dictionary<PropType, double> PropTreasureDic { get { return m_propTreasureDic; } }
    public Dictionary<PropType, double> PropFetterModelDic { get { return m_propFetterModelDic; } }
    public Dictionary<PropType, double> PropStageDic { get { return m_propStageDic; } }
    public Dictionary<PropType, double> PropStarDic { get { return m_propStarDic; } }
    public Dictionary<PropType, double> PropOtherAttrDic { get { return m_propOtherAttrDic; } }
    public Dictionary<PropType, double> PropSociatyTecDic { get { return m_propSociatyTecDic; } }
    public Dictionary<PropType, double> PropLordMansionDic { get { return m_propLordMansionDic; } }
    /// <summary> key:7阶属性,1阶加属性,2阶加属性 </summary>
    public Dictionary<PropType, double> PropStage2Dic { get { return m_propStage2Dic; } }
    #endregion
    #endregion

    #region 主角色数据
    /// <summary>
    /// Selects which source dictionary OnUpdateProp rebuilds. Weapon, CurrentSoldierCount and end
    /// fall into the switch's default case and rebuild none, only the derived totals.
    /// </summary>
    public enum PropModelType
    {
        All,
        Equipment,
        Treasure,
        Fetter,
        Stage,
        Star,
        Level,
        Others,
        SociatyTecDic,
        LordMansion,
        Weapon,
        CurrentSoldierCount,
        Mount,
        end
    }

    /// <summary>
    /// Builds a general with explicit stage, star and level, without experience.
    /// </summary>
    public RoleData(long sid, int stage, int star, string uid = null, int level = 1)
        : base(sid, uid, star)
    {
        count = 1;
        // Subscribes to the global bag-add and level-update events; Dispose removes both handlers.
        Regist();
        // Config must be loaded before InitPropDic, which reads its original values.
        baseConfig = NewBasdData(sid) as RoleConfig;
        m_stage = stage;
        m_star = star;
        m_Lv = level;

        InitPropDic();
    }

    /// <summary>
    /// Builds a general from sid alone; stage, star and quality stay 0 and fall back to config
    /// values when read.
    /// </summary>
    public RoleData(long sid, string uid = null, int count = 1, int fighting = -1)
        : base(sid, uid, count)
    {
        count = 1;
        Regist();
        baseConfig = NewBasdData(sid) as RoleConfig;

        InitPropDic();
    }

    /// <summary>
    /// Reads positional fields in a fixed order: sid, uid, exp, extra exp, stage, star, quality,
    /// formation index, an extension array, a stage cell list and a mount array. Any change to the
    /// order on the sending side must be mirrored here.
    /// </summary>
    public RoleData(ErlArray array)
    {
        count = 1;
        Regist();
        int index = 0;
        sid = long.Parse(array.Value[index++].getValueString());
        // Only this constructor assigns baseData as well as baseConfig.
        baseData = NewBasdData(sid);
        baseConfig = baseData as RoleConfig;
        // Called as soon as baseConfig exists, because it reads the config's original values.
        InitPropDic();
        uid = array.Value[index++].getValueString();
        m_exp = long.Parse(array.Value[index++].getValueString());
        // Level is derived from the received experience rather than sent separately.
        m_Lv = GameUtils.ExpToLv<RoleExpConfig>(ConfigManager.Instance.GetConfigDic<RoleExpConfig>(), m_exp);      
        m_expExtra = long.Parse(array.Value[index++].getValueString());
        m_stage = int.Parse(array.Value[index++].getValueString());
        m_star = int.Parse(array.Value[index++].getValueString());
        m_quality = int.Parse(array.Value[index++].getValueString());
        // Written to the backing field, so the CurrentFormationIndex setter's guide-window logic
        // does not run while loading.
        m_currentFormationIndex = int.Parse(array.Value[index++].getValueString());

        // First element: equipment entries; second element: treasure data.
        ErlArray extArr = array.Value[index++] as ErlArray;
        ErlArray arrayEquipData = extArr.Value[0] as ErlArray;
        for (int j = 0; j < arrayEquipData.Value.Length; j++)
        {
            // Each entry becomes {sid, uid, strengthening level}, added without AddEquipment's
            // duplicate-uid check.
            long[] equipArray = new long[3];
            ErlArray erlArray = arrayEquipData.Value[j] as ErlArray;
            equipArray[0] = GameUtils.Str2Long(erlArray.Value[0].getValueString());
            equipArray[1] = GameUtils.Str2Long(erlArray.Value[1].getValueString());
            equipArray[2] = GameUtils.Str2Long(erlArray.Value[2].getValueString());
            EquipList.Add(equipArray);
        }

        ErlArray arrayTreasureData = extArr.Value[1] as ErlArray;
        // With fewer than three treasure elements, no treasure is set and TreasureData stays null.
        if (arrayTreasureData.Value.Length >= 3)
        {
            EquipData treasureData = ItemData.GetNewItemData<EquipData>(GameUtils.Str2Long(arrayTreasureData.Value[0].getValueString()), arrayTreasureData.Value[1].getValueString());
            treasureData.intersify = GameUtils.Str2Int(arrayTreasureData.Value[2].getValueString());
            List<string> attrList = new List<string>();
            // An optional fourth element carries the treasure's current attribute values.
            ErlArray attrArray = arrayTreasureData.Value.Length > 3 ? arrayTreasureData.Value[3] as ErlArray : null;
            for (int i = 0; attrArray != null && i < attrArray.Value.Length; i++)
            {
                var temp = attrArray.Value[i].getValueString();
                // The stored value is the received value minus the config's original value.
                // Example: received 15, original 10 gives "5".
                temp = (GameUtils.Str2Double(temp) - GameUtils.GetPercentOringinValue(treasureData.baseConfig.Attribute[i][1])).ToString();
                // "%%" is tested before "%" because a string containing "%%" also contains "%";
                // the matching suffix is put back onto the offset.
                if (treasureData.baseConfig.Attribute[i][1].Contains("%%"))
                {
                    temp += "%%";
                }
                else if (treasureData.baseConfig.Attribute[i][1].Contains("%"))
                {
                    temp += "%";
                }
                attrList.Add(temp);
                // The same list object is assigned on each pass, so after the loop it holds every
                // offset.
                treasureData.TreasureOriginAttrOffset = attrList;
            }
            // PutOnTreasure also tells EquipmentModel about the treasure.
            PutOnTreasure(treasureData);
        }
        ErlArray stageCellArray = array.Value[index++] as ErlArray;
        // Cleared before filling so the list holds exactly the received cells.
        m_stageCellList.Clear();
        for (int i = 0; i < stageCellArray.Value.Length; i++)
        {
            m_stageCellList.Add(GameUtils.Str2Long(stageCellArray.Value[i].getValueString()));
        }
        ErlArray mountArray = array.Value[index++] as ErlArray;
        // No mount is created for a null or empty array, leaving CurrentMountData null.
        if (mountArray.Value != null && mountArray.Value.Length != 0)
        {
            CurrentMountData = new MountData(mountArray);
        }
    }

    private void Regist()
    {
        // GetRole is empty; OnLvUpdate moves held-back experience into Exp.
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAdd, GetRole);
        Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, OnLvUpdate);
    }

    public override ItemConfig NewBasdData(long sid)
    {
        // The constructors cast the result to RoleConfig, so a missing or differently typed row
        // leaves baseConfig null.
        return ConfigManager.Instance.GetConfigFromDic<RoleConfig>(sid);
    }

    /// <summary>
    /// 初始化字典
    /// </summary>
    private void InitPropDic()
    {
        // For an enum, GetHashCode returns the hash of its underlying int, which is the int
        // itself. So this is the numeric value of end, and the loop assumes PropType members run
        // contiguously from 0 up to end.
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            // Dictionary.Add throws on a duplicate key, so this method must run once per instance;
            // each constructor calls it exactly once.
            m_propBaseDic.Add(propType, 0);
            m_propLevelDic.Add(propType, 0);
            m_propMountDic.Add(propType, 0);
            m_propEquipmentDic.Add(propType, 0);
            m_propTreasureDic.Add(propType, 0);
            m_propFetterModelDic.Add(propType, 0);
            m_propStageDic.Add(propType, 0);
            m_propStarDic.Add(propType, 0);
            m_propOtherAttrDic.Add(propType, 0);
            m_propSociatyTecDic.Add(propType, 0);
            m_propLordMansionDic.Add(propType, 0);
            m_propStage2Dic.Add(propType, 0);
            // Only these eight types get a config starting value; all others start at 0. Values
            // are scaled by 0.0001, so originalForce 1200000 gives 120.
            switch (propType)
            {
                case PropType.CommanderValue:
                    {
                        m_propBaseDic[propType] = baseConfig.originalCommanderValue * 0.0001;
                        break;
                    }
                case PropType.Force:
                    {
                        m_propBaseDic[propType] = baseConfig.originalForce * 0.0001;
                        break;
                    }
                case PropType.Intelligence:
                    {
                        m_propBaseDic[propType] = baseConfig.originalIntelligence * 0.0001;
                        break;
                    }
                case PropType.MaxSoldierCount:
                    {
                        m_propBaseDic[propType] = baseConfig.originalMaxSoldierCount * 0.0001;
                        break;
                    }
                case PropType.RoleAttack:
                    {
                        m_propBaseDic[propType] = baseConfig.originalRoleAttack * 0.0001;
                        break;
                    }
                case PropType.RoleDefence:
                    {
                        m_propBaseDic[propType] = baseConfig.originalRoleDefence * 0.0001;
                        break;
                    }
                case PropType.Crit:
                    {
                        m_propBaseDic[propType] = baseConfig.originalCrit * 0.0001;
                        break;
                    }
                case PropType.Tenacity:
                    {
                        m_propBaseDic[propType] = baseConfig.originalTenacity * 0.0001;
                        break;
                    }
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 7阶字典
    /// </summary>
    public void OnUpdateStage2Dic()
    {
        // Only base and level values go into this dictionary, so only they are multiplied by
        // percentage bonuses in GetFinalStage2Value.
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            m_propStage2Dic[propType] = m_propBaseDic[propType] + m_propLevelDic[propType];
        }
    }

    /// <summary>
    /// 根据不同阶字典计算属性值
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public double GetFinalStage2Value(PropType type)
    {
        double allPercent = GetAllPercentValue(type);
        double fixedValue = GetFixedPropValue(type);
        // Final = (base + level) * (1 + percent) + fixed. Example: stage-2 value 100, percent 0.2
        // and fixed 30 gives 150.
        double currentValue = m_propStage2Dic[type] * (1 + allPercent) + fixedValue;
        return currentValue;
    }

    /// <summary>
    /// 获取其他【不受1阶，2阶，武将属性影响的固定属性】
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public double GetFixedPropValue(PropType type)
    {
        double fixedValue = 0;
        // Sums the nine sources that are not scaled by percentage; the base, level and stage-2
        // dictionaries are left out.
        fixedValue = m_propMountDic[type] + m_propEquipmentDic[type] +
            m_propTreasureDic[type] + m_propFetterModelDic[type] + m_propStageDic[type] + m_propStarDic[type]
            + m_propOtherAttrDic[type] + m_propSociatyTecDic[type] + m_propLordMansionDic[type];
        return fixedValue;
    }

    #region 计算PropModelType単独項目值
    /// <summary>
    /// 更新坐骑加成数据
    /// </summary>
    private void OnUpdateMountModel()
    {
        var mount = CurrentMountData;
        // Without a mount every entry is reset to 0, so removing the mount and calling
        // OnUpdateProp(Mount) drops its bonus.
        if (mount != null)
        {
            int Length = PropType.end.GetHashCode();
            for (int i = 0; i < Length; i++)
            {
                PropType propType = (PropType)i;
                // The mount computes its own bonus from the attribute name and this general.
                double mountAddValue = mount.AddAttributeValue(PropTypeToString(propType), this);
                m_propMountDic[propType] = mountAddValue;
            }
        }
        else
        {
            int Length = PropType.end.GetHashCode();
            for (int i = 0; i < Length; i++)
            {
                m_propMountDic[(PropType)i] = 0;
            }
        }
    }

    /// <summary>
    /// 更新武将装备加成信息数据
    /// </summary>
    private void OnUpdateEquipmentModel()
    {
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            // EquipmentModel resolves the bonus from the attribute name and this general's
            // equipment.
            double eqAddValue = EquipmentModel.Instance.AddBaseAttributeValueByEquipment(PropTypeToString(propType), this);
            m_propEquipmentDic[propType] = eqAddValue;
        }
    }

    /// <summary>
    /// 更新宝物加成数据
    /// </summary>
    private void OnUpdateTreasureModel()
    {
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            // EquipmentModel resolves the treasure bonus the same way.
            double treasureValue = EquipmentModel.Instance.AddBaseAttributeValueByTreasure(PropTypeToString(propType), this);
            m_propTreasureDic[propType] = treasureValue;
        }
    }

    /// <summary>
    /// 更新羁绊加成数据
    /// </summary>
    private void OnUpdateFetterModel()
    {
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            // FetterModel resolves the bonus from the attribute name and this general.
            double fetterValue = FetterModel.Instance.AddAttributeValue(PropTypeToString(propType), this);
            m_propFetterModelDic[propType] = fetterValue;
        }
    }

    /// <summary>
    /// 更新阶级加成数据
    /// </summary>
    private void OnUpdateStageModel()
    {
        int Length = PropType.end.GetHashCode();
        // Current stage and mainType select the row; with no match the config is null and only the
        // Stage 0 cell loop can add anything.
        RiseStageConfig config = GetRiseStageConfig(this.Stage, baseConfig.mainType);
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            m_propStageDic[propType] = AddBaseAttributeValueByStage(config, PropTypeToString(propType), this);
        }
        // Soldier values are refreshed here rather than in OnUpdateStarModel even though they
        // depend on Star. A star change alone therefore leaves them untouched until a Stage or All
        // update; a null config keeps the old values.
        var soldierConfig = SoldierModel.Instance.GetConfigByHeroStar((SoldierType)baseConfig.commanderType, Star);
        if (soldierConfig != null)
        {
            m_soldierLv = soldierConfig.lv;
            m_soldierAttack = soldierConfig.Attack;
            m_soldierDefence = soldierConfig.Defence;
            m_soldierMaxHp = soldierConfig.HP;
        }
    }

    /// <summary>
    /// 更新星级加成数据
    /// </summary>
    private void OnUpdateStarModel()
    {
        int Length = PropType.end.GetHashCode();
        // Star config is chosen by current star and the config quality, not the Quality property.
        RiseStarConfig config = GetRiseStarConfig(this.Star, baseConfig.quality);
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            m_propStarDic[propType] = AddBaseAttributeValueByStar(config, PropTypeToString(propType), this); ;
        }
    }

    /// <summary>
    /// 更新主城封地加成数据
    /// </summary>
    private void OnUpdateLordMansionModel()
    {
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            // LordMansionModel looks the bonus up by this general's uid.
            double departAttVal = LordMansionModel.Instance.GetAddAttributeValue(uid, PropTypeToString(propType));
            m_propLordMansionDic[propType] = departAttVal;
        }
    }

    #region //计算阶级和星级加成值
    /// <summary>
    /// Sums the stage row's attribute and each activated cell's attribute. Crit and Tenacity pass 2
    /// instead of 1 as GetArrAttributeValue's third argument.
    /// </summary>
    double AddBaseAttributeValueByStage(RiseStageConfig _RiseStageConfig, string attributeName, RoleData roleData)
    {
        double value = 0;
        int nExt = 1;
        if (attributeName.Equals(PropType.Crit.ToString()) || attributeName.Equals(PropType.Tenacity.ToString()))
        {
            nExt = 2;
        }
        if (_RiseStageConfig != null)
        {
            value += GameUtils.GetArrAttributeValue(_RiseStageConfig.Attribute, attributeName, nExt);
            for (int i = 0; i < m_stageCellList.Count; i++)
            {
                // Each activated cell sid is looked up in RiseStageCellConfig and must exist
                // there.
                RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
                value += GameUtils.GetArrAttributeValue(_RiseStageCellConfig.Attribute, attributeName, nExt);
            }
        }
        // With Stage 0 this loop adds the cells, so they count even when no row matches stage 0.
        if (Stage == 0)
        {
            for (int i = 0; i < m_stageCellList.Count; i++)
            {
                RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
                value += GameUtils.GetArrAttributeValue(_RiseStageCellConfig.Attribute, attributeName, nExt);
            }
        }
        return value;
    }

    /// <summary>
    /// Star bonus comes from the star row's attribute only, with the same Crit/Tenacity argument as
    /// the stage version, and is 0 when the row is missing.
    /// </summary>
    double AddBaseAttributeValueByStar(RiseStarConfig _RiseStarConfig, string attributeName, RoleData roleData)
    {
        double value = 0;
        int nExt = 1;
        if (attributeName.Equals(PropType.Crit.ToString()) || attributeName.Equals(PropType.Tenacity.ToString()))
        {
            nExt = 2;
        }
        if (_RiseStarConfig != null)
        {
            value += GameUtils.GetArrAttributeValue(_RiseStarConfig.Attribute, attributeName, nExt);
        }
        return value;
    }
    #endregion

    /// <summary>
    /// 更新等级加成数据
    /// </summary>
    private void OnUpdateLevel()
    {
        // Rebuilds the level dictionary from the current Lv; the Exp setter calls this through
        // OnUpdateProp(Level) whenever the level changes.
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            m_propLevelDic[propType] = 0;
            double propValue = AddAttributeValue(propType);
            m_propLevelDic[propType] = propValue;
        }
    }

    /// <summary>
    /// 计算随着武将等级吃增加来的属性值
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    double AddAttributeValue(PropType type)
    {
        // Growth per level times (Lv - 1), in units of 1/10000, so level 1 adds nothing. Example:
        // Lv 10 with ForceGrowUpValue 5000 gives 9 * 0.5 = 4.5. Only four types grow with level.
        double value = 0;
        switch (type)
        {
            case PropType.CommanderValue:
                {
                    value = (Lv-1) * this.baseConfig.CommanderGrowUpValue * 0.0001;
                    break;
                }
            case PropType.Force:
                {
                    value = (Lv-1) * this.baseConfig.ForceGrowUpValue * 0.0001;
                    break;
                }
            case PropType.Intelligence:
                {
                    value = (Lv-1) * this.baseConfig.IntelligenceGrowUpValue * 0.0001;
                    break;
                }
            case PropType.MaxSoldierCount:
                {
                    value = (Lv - 1) * this.baseConfig.MaxSoldierCountGrowUpValue * 0.0001;
                    break;
                }
            default:
                break;
        }
        return value;
    }

    /// <summary>
    /// 其他系统中影响武将属性的部分
    /// </summary>
    private void OnUpdateOthersAttr()
    {
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            m_propOtherAttrDic[propType] = 0;
            // Flat bonuses from AddAttrModel, chosen by type and this general's config.
            double tempValue = AddAttrModel.Instance.GetHeroAttrConstantByType(propType, baseConfig);
            m_propOtherAttrDic[propType] = tempValue;
        }
    }


    /// <summary>
    /// 更新公会科技的加成数据
    /// </summary>
    private void OnUpdateSociatyTecDic()
    {
        int Length = PropType.end.GetHashCode();
        for (int i = 0; i < Length; i++)
        {
            PropType propType = (PropType)i;
            m_propSociatyTecDic[propType] = 0;
            double propValue = 0;
            // Every entry is written as 0, so this source adds nothing to GetFixedPropValue.
            m_propSociatyTecDic[propType] = propValue;
        }
    }
    #endregion

    /// <summary>
    /// 更新属性值(不影响任务模块)
    /// </summary>
    /// <param name="_NoticeTaskModel"></param>
    public void OnUpdateProp(PropModelType type = PropModelType.All, bool _NoticeTaskModel = true)
    {
        // After the selected rebuild, the stage-2 dictionary and both fighting values are always
        // recomputed. RoleFightingUpdate is dispatched twice: first with the formation value from
        // UpdateFormationFighing, then with m_fighting.
        switch (type)
        {
            case PropModelType.Mount:
                OnUpdateMountModel();
                break;
            case PropModelType.Equipment:
                OnUpdateEquipmentModel();
                break;
            case PropModelType.Treasure:
                OnUpdateTreasureModel();
                break;
            case PropModelType.Fetter:
                OnUpdateFetterModel();
                break;
            case PropModelType.Stage:
                OnUpdateStageModel();
                break;
            case PropModelType.Star:
                OnUpdateStarModel();
                break;
            case PropModelType.Level:
                OnUpdateLevel();
                break;
            case PropModelType.Others:
                OnUpdateOthersAttr();
                break;
            case PropModelType.SociatyTecDic:
                OnUpdateSociatyTecDic();
                break;
            case PropModelType.LordMansion:
                OnUpdateLordMansionModel();
                break;
            case PropModelType.All:
                // Each step writes only its own dictionary, so their order does not matter; the
                // derived totals below run after all of them.
                OnUpdateMountModel();
                OnUpdateEquipmentModel();
                OnUpdateTreasureModel();
                OnUpdateFetterModel();
                OnUpdateStageModel();
                OnUpdateStarModel();
                OnUpdateLevel();
                OnUpdateOthersAttr();
                OnUpdateSociatyTecDic();
                OnUpdateLordMansionModel();
                break;
            default:
                break;
        }

        // Must precede UpdateFighting because the attribute getters read m_propStage2Dic.
        OnUpdateStage2Dic();
        UpdateFighting();
        UpdateFormationFighing();

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdate, m_fighting);
        // Callers doing batch updates can pass false to skip the task refresh.
        if (_NoticeTaskModel)
        {
            //  更新任务系统
            YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        }
    }

    /// <summary>
    /// Sums the three main attributes, counts the one picked by mainType twice, and adds attack,
    /// defence, SkillLv * 100 and MaxSoldierCount * 0.1. The sum is raised to the power 1.8 and
    /// multiplied by 0.002. Example: a sum of 1000 gives 1000^1.8 ≈ 251189, times 0.002 ≈ 502.
    /// </summary>
    private void UpdateFighting()
    {
        double temp = 0;
        double in_tempN = Intelligence;
        double fo_tempN = Force;
        double co_tempN = CommanderValue;
        // mainType 1 picks Intelligence, 2 picks Force and 3 picks CommanderValue; any other value
        // adds nothing extra.
        if (baseConfig.mainType.Equals(1))
        {
            temp = in_tempN;
        }
        else if (baseConfig.mainType.Equals(2))
        {
            temp = fo_tempN;
        }
        else if (baseConfig.mainType.Equals(3))
        {
            temp = co_tempN;
        }
        double fighting = co_tempN + fo_tempN + in_tempN + temp + RoleAttack + RoleDefence +
                       SkillLv * 100 + MaxSoldierCount * 0.1d;
        double frPow1_8 = System.Math.Pow(fighting, 1.8d);
        double frPow1_8M002 = frPow1_8 * 0.002f;
        // Rounded to the nearest int through float.
        m_fighting = Mathf.RoundToInt((float)frPow1_8M002);
    }

    /// <summary>
    /// Same formula as UpdateFighting plus a weapon term of count * 0.05 * (level * 0.125 + 1).
    /// Example: 1000 weapons at level 4 add 1000 * 0.05 * 1.5 = 75 before the power.
    /// </summary>
    private void UpdateFormationFighing()
    {
        double temp = 0;
        double in_tempN = Intelligence;
        double fo_tempN = Force;
        double co_tempN = CommanderValue;
        if (baseConfig.mainType.Equals(1))
        {
            temp = in_tempN;
        }
        else if (baseConfig.mainType.Equals(2))
        {
            temp = fo_tempN;
        }
        else if (baseConfig.mainType.Equals(3))
        {
            temp = co_tempN;
        }
        double fighting = co_tempN + fo_tempN + in_tempN + temp + RoleAttack + RoleDefence +
                       SkillLv * 100 + MaxSoldierCount * 0.1d + CurrentEquipInfo.equip_count * 0.05d * (CurrentEquipInfo.equip_lv * 0.125d + 1);
        double frPow1_8 = System.Math.Pow(fighting, 1.8d);
        double frPow1_8M002 = frPow1_8 * 0.002f;
        m_formationFighting = Mathf.RoundToInt((float)frPow1_8M002);
        // Dispatched before OnUpdateProp's own RoleFightingUpdate, on the same event name but
        // carrying the formation value.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdate, m_formationFighting);
    }

    /// <summary>
    /// 获取武将各函数中的百分比来源总和
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public double GetAllPercentValue(PropType type)
    {
        // Percentage bonuses from equipment, fetters and AddAttrModel are added, not multiplied.
        // The attribute name here comes from the enum's ToString rather than PropTypeToString.
        double eqAddValue = EquipmentModel.Instance.AddPercentAttributeValue(type.ToString(), this);
        double fetterValue = FetterModel.Instance.AddPercentAttributeValue(type.ToString(), this);
        double attrValue = AddAttrModel.Instance.GetHeroAttrPercentByType(type);
        double allPercentValue = eqAddValue+fetterValue+attrValue;
        return allPercentValue;
    }

    #region 快速获取PropModelType属性
    /// <summary>
    /// 武将等级
    /// </summary>
    public int Lv
    {
        get
        {
            return m_Lv;
        }
    }

    /// <summary>
    /// 武将最大等级
    /// </summary>
    /// <returns></returns>
    public int MaxLv
    {
        get
        {
            //根据经验表动态加载的武将等级
            m_maxLv = ConfigManager.Instance.GetConfigDic<RoleExpConfig>().Length;
            //当有武将等级小于玩家等级的时候就以玩家等级为最大等级
            if (m_maxLv < PlayerModel.Inst.Lv)
            {
                m_maxLv = PlayerModel.Inst.Lv;
            }            
            return m_maxLv;
        }
    }

    public long Exp
    {
        get
        {
            return m_exp;
        }
        set
        {
            // The old level is taken from the previous experience so a level change can be
            // detected after the update.
            long temp = m_exp;
            int oldLv = GameUtils.ExpToLv<RoleExpConfig>(ConfigManager.Instance.GetConfigDic<RoleExpConfig>(), m_exp);          
            m_exp = value;
            RoleExpConfig[] expArray = ConfigManager.Instance.GetConfigDic<RoleExpConfig>();
            // Experience is capped at the Exp of the table's second-to-last row, the same
            // threshold used by IsReachedMaxLevel, IsMaxLevel and GetMaxExp.
            if (m_exp >= expArray[expArray.Length - 2].Exp)
            {
                m_exp = expArray[expArray.Length - 2].Exp;
            }
            m_Lv = GameUtils.ExpToLv<RoleExpConfig>(ConfigManager.Instance.GetConfigDic<RoleExpConfig>(), m_exp);
            // IsLevelLimit is constant false, so this branch does not run and the level is
            // recomputed from the capped value only.
            if (IsLevelLimit)
            {
                RoleExpConfig expConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(PlayerModel.Inst.Lv-1);
                m_exp = expConfig.Exp;
            }
          
            m_Lv = GameUtils.ExpToLv<RoleExpConfig>(ConfigManager.Instance.GetConfigDic<RoleExpConfig>(), m_exp);
            // RoleExpUpdate carries sid, uid, old exp and new exp, and fires only when the stored
            // value changed; a value above the cap can still change it.
            if (temp != m_exp)
            {
                //  通知经验模块
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleExpUpdate, sid, uid, temp, m_exp);
            }
            // A level change rebuilds only the level dictionary, then raises RoleLevelUp and
            // refreshes tasks; the task refresh may run twice, once from OnUpdateProp.
            if (oldLv != m_Lv)
            {
                OnUpdateProp(PropModelType.Level);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleLevelUp, sid, uid);
                //  更新任务系统
                YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
        }
    }

    public long ExpExtra
    {
        get { return m_expExtra; }
        set { m_expExtra = value; }
    }

    /// <summary>
    /// 武将等级是否是已经限制了的
    /// </summary>
    public bool IsLevelLimit
    {
        get
        {
            // Constant false, so the clamping branch in the Exp setter and the check in OnLvUpdate
            // always take the unlimited path.
            return false;
        }
    }
    /// <summary>
    /// 是否达到最高等级
    /// </summary>
    public bool IsReachedMaxLevel
    {
        get
        {
            RoleExpConfig[] expArray = ConfigManager.Instance.GetConfigDic<RoleExpConfig>();
            // True once experience reaches the cap that the Exp setter clamps to.
            return m_exp >= expArray[expArray.Length - 2].Exp;
        }
    }

    public static bool IsMaxLevel(int exp)
    {
        RoleExpConfig[] expArray = ConfigManager.Instance.GetConfigDic<RoleExpConfig>();
        return exp >= expArray[expArray.Length - 2].Exp;
    }

    public long GetMaxExp()
    {
        RoleExpConfig[] expArray = ConfigManager.Instance.GetConfigDic<RoleExpConfig>();
        return expArray[expArray.Length - 2].Exp;
    }

    /// <summary>
    /// Set only in the Fighting and FormationFighting getters when the value is still -1. If an
    /// earlier Exp, Stage or Star change has already filled m_fighting, it stays false and the
    /// soldier count and weapon setters do not recompute.
    /// </summary>
    private bool FightingInited;
    public int Fighting
    {
        get
        {
            // First read runs a full OnUpdateProp(All), which fills every source dictionary; later
            // reads return the cached value.
            if (m_fighting.Equals(-1) && !FightingInited)
            {
                FightingInited = true;
                OnUpdateProp(PropModelType.All);
            }
            return m_fighting;
        }
    }

    public int FormationFighting
    {
        get
        {
            if (m_formationFighting.Equals(-1) && !FightingInited)
            {
                FightingInited = true;
                OnUpdateProp(PropModelType.All);
            }
            return m_formationFighting;
        }
    }

    /// <summary>
    /// 武将的初始品质
    /// </summary>
    public int Quality
    {
        get
        {
            // Falls back to the config quality when no quality was received, and caches it.
            m_quality = m_quality == 0 ? baseConfig.quality : m_quality;
            return m_quality;
        }
    }

    #region 阶
    /// <summary>
    /// 武将的阶级
    /// </summary>
    public int Stage
    {
        get
        {
            // A stored 0 is replaced by the config's original stage, so after RebirthToDefault
            // sets Stage = 0 the next read returns originalStage.
            m_stage = m_stage == 0 ? baseConfig.originalStage : m_stage;
            return m_stage;
        }
        set
        {
            var temp = m_stage;
            m_stage = value;
            if (m_stage != temp)
            {
                // Cells are cleared before the recompute, so the stage bonus immediately reflects
                // only the new stage row.
                m_stageCellList.Clear();
                OnUpdateProp(PropModelType.Stage);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RiseStage, this);
            }
        }
    }
    #endregion

    #region 星
    /// <summary>
    /// 武将星级
    /// </summary>
    public int Star
    {
        get
        {
            m_star = m_star == 0 ? baseConfig.originalStar : m_star;
            return m_star;
        }
        set
        {
            var temp = m_star;
            m_star = value;
            if (m_star != temp)
            {
                // Rebuilds only the star dictionary; SkillLv and SoldierLv read Star live, so
                // fighting picks up the new skill level here too.
                OnUpdateProp(PropModelType.Star);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RiseStar, this);
            }
        }
    }
    #endregion

    #region 武将阶数上限/星数上限
    /// <summary>
    /// 武将阶数上限
    /// </summary>
    public int MaxStage
    {
        get
        {
            return baseConfig.maxStageCount;
        }
    }

    /// <summary>
    /// 武将已激活的阶级细胞
    /// </summary>
    public List<long> StageCellList
    {
        get
        {
            return m_stageCellList;
        }
    }

    /// <summary>
    /// 武将星数上限
    /// </summary>
    public int MaxStar
    {
        get
        {
            return baseConfig.maxStarCount;
        }
    }
    #endregion

    #region 装备/宝物（粗劣）
    /// <summary>
    /// 装备系统级别
    /// </summary>
    public int EquipmentResonanceLv
    {
        get
        {
            // Walks the table in order and keeps the id of the last active row. Example: row 1
            // needs 2 items at level 5 and row 2 needs 4 at level 10; with levels 12, 11, 6 and 3,
            // row 1 is active (3 ≥ 2) and row 2 is not (2 < 4), so the result is 1.
            int lv = 0;
            EquipResponseConfig[] configs = ConfigManager.Instance.GetConfigDic<EquipResponseConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                bool bActive = GetNumByStrength(configs[i].StrengthLv) >= configs[i].NeedCount;
                if (bActive)
                {
                    lv = (int)configs[i].id;
                }
            }
            return lv;
        }
    }
    #endregion

    #region 内在（羁绊）
    public bool HasFetterRelationship
    {
        get
        {
            FetterConfig config = ConfigManager.Instance.GetConfigFromDic<FetterConfig>(sid);
            // The fetter row is keyed by this general's sid; no row or an empty item array means
            // no relationship.
            return config != null && config.fetterItemArray.Length != 0;
        }
    }
    #endregion

    /// <summary> 武力 </summary>
    public double Force
    {
        get
        {
            m_force = GetFinalStage2Value(PropType.Force);
            return m_force;
        }
    }

    /// <summary> 智力 </summary>
    public double Intelligence
    {
        get
        {
            return GetFinalStage2Value(PropType.Intelligence);
        }
    }

    /// <summary> 统帅  </summary>
    public double CommanderValue
    {
        get
        {
            return GetFinalStage2Value(PropType.CommanderValue);
        }
    }

    /// <summary> 攻击 </summary>
    public double RoleAttack
    {
        get
        {
            PropType type = PropType.RoleAttack;
            // Force feeds attack at a factor of 1. The stage-2 Force plus the original attack is
            // scaled by the RoleAttack percent, then fixed Force plus the original attack again,
            // then fixed RoleAttack. Example: stage-2 Force 100, original 20, percent 0.1, fixed
            // Force 30 and fixed attack 5 give 132 + 50 + 5 = 187.
            double addMagnificationProportion = (m_propStage2Dic[PropType.Force] * 1d + baseConfig.originalRoleAttack * 0.0001) * (1 + GetAllPercentValue(type));
            double addFixedValue = GetFixedPropValue(PropType.Force);
            addFixedValue = (addFixedValue * 1d + baseConfig.originalRoleAttack * 0.0001);
            double addFinalFixedValue = GetFixedPropValue(PropType.RoleAttack);
            m_attack = addMagnificationProportion + addFixedValue + addFinalFixedValue;
            return m_attack;
        }
    }

    /// <summary> 防御 </summary>
    public double RoleDefence
    {
        get
        {
            PropType type = PropType.RoleDefence;
            // Same shape as RoleAttack with Force weighted by 0.12 (a float literal) and the
            // original defence in place of the original attack. Example: stage-2 Force 100
            // contributes 12 before the percentage.
            double addMagnificationProportion = (m_propStage2Dic[PropType.Force] * 0.12f + baseConfig.originalRoleDefence * 0.0001) * (1 + GetAllPercentValue(type));
            double addFixedValue = GetFixedPropValue(PropType.Force);
            addFixedValue = addFixedValue * 0.12f + baseConfig.originalRoleDefence * 0.0001;
            double addFinalFixedValue = GetFixedPropValue(PropType.RoleDefence);
            m_defence = addMagnificationProportion + addFixedValue + addFinalFixedValue;
            return m_defence;
        }
    }

    /// <summary> 命中 </summary>
    public double Hit
    {
        get
        {
            return m_hit;
        }
    }

    /// <summary> 闪避 </summary>
    public double Dodge
    {
        get
        {
            return m_dodge;
        }
    }

    /// <summary> 暴击 </summary>
    public double Crit
    {
        get
        {
            // Recomputed from the stage-2 formula on every read.
            m_crit = GetFinalStage2Value(PropType.Crit);
            return m_crit;

        }
    }

    /// <summary> 坚韧 </summary>
    public double Tenacity
    {
        get
        {
            m_tenacity = GetFinalStage2Value(PropType.Tenacity);
            return m_tenacity;
        }
    }

    public double Avoidence
    {
        get
        {
            return m_avoidence;
        }
    }

    /// <summary> 带兵上限 </summary>
    public int MaxSoldierCount
    {
        get
        {
            // The final value is rounded to the nearest int through float.
            m_maxSoldierCount = Mathf.RoundToInt((float)GetFinalStage2Value(PropType.MaxSoldierCount));
            return m_maxSoldierCount;
        }
    }
    /// <summary> 带兵等级 </summary>
    public int SoldierLv
    {
        get
        {
            // Overrides the level copied from the soldier config in OnUpdateStageModel; Star 0
            // gives 1.
            m_soldierLv = Star + 1;
            return m_soldierLv;
        }
    }

    /// <summary> 技能等级 </summary>
    public int SkillLv
    {
        get
        {
            // Star 0 gives skill level 1; each star adds 100 to the fighting sum before the power.
            m_skillLv = Star + 1;
            return m_skillLv;
        }
    }

    #endregion

    #region 阶段相关
    /// <summary>
    /// 激活天赋阶级细胞
    /// </summary>
    /// <param name="sid"></param>
    public void OnAddStageCell(long sid)
    {
        // A duplicate sid is only logged and still added, so the list can hold it twice and its
        // stage bonus is summed twice.
        if (m_stageCellList.Contains(sid))
        {
            Log.Warning("发现相同天赋Sid");
        }
        m_stageCellList.Add(sid);
    }

    /// <summary>
    /// 是否达到武将最大阶级
    /// </summary>
    /// <returns></returns>
    public bool IsMaxStage()
    {
        bool isMax = false;
        // Compares the Stage property, which already has the originalStage fallback applied, with
        // the config maximum.
        isMax = this.Stage >= baseConfig.maxStageCount;
        return isMax;
    }

    /// <summary>
    /// 判断当前阶级是否激活
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public bool IsStageActived(RiseStageConfig config)
    {
        return Stage >= config.stage;
    }

    /// <summary>
    /// 判断阶级细胞是否激活
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public bool IsStageCellActived(long sid)
    {
        return m_stageCellList.Contains(sid);
    }

    /// <summary>
    /// 判断是否激活所有阶级细胞
    /// </summary>
    /// <returns></returns>
    public bool IsAllStageCellActived()
    {
        bool bHave = true;
        // Checks the next stage's required cells, clamped to MaxStage; at the maximum it checks
        // that stage's own row. An empty Condition counts as all activated.
        int stage = Stage + 1;
        stage = stage > MaxStage ? MaxStage : stage;
        // The row for (stage, mainType) must exist; GetRiseStageConfig returns null otherwise and
        // Condition is then dereferenced.
        RiseStageConfig riseStageConfig = GetRiseStageConfig(stage, baseConfig.mainType);
        int length = riseStageConfig.Condition.Length;
        for (int i = 0; i < length; i++)
        {
            if (!m_stageCellList.Contains(riseStageConfig.Condition[i]))
            {
                bHave = false;
                break;
            }
        }
        return bHave;
    }

    /// <summary>
    /// 阶级细胞是否可以激活
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public bool CanActiveStageCell(long sid)
    {
        // 等级达到上限
        if (IsMaxStage())
            return false;
        bool bCan = true;
        // 存在阶级细胞
        if (m_stageCellList.Contains(sid))
        {
            return false;
        }
        // 阶级细胞配置信息
        RiseStageCellConfig config = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(sid);
        // 货币是否满足
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
        {
            bCan = false;
            return bCan;
        }
        // 物品需求材料
        for (int i = 0; i < config.CostPropArray.Length; i++)
        {
            // Each CostPropArray row is {item sid, count}; a missing bag entry counts as not
            // enough.
            ItemData data = BagManager.Inst.GetItemDataBySid(config.CostPropArray[i][0]);
            // 材料不存在
            if (null == data)
            {
                bCan = false;
                return false;
            }
            // 数量不足
            if (data.count < config.CostPropArray[i][1])
            {
                bCan = false;
                return false;
            }
        }
        return bCan;
    }

    /// <summary>
    /// 判断武将是否能够进阶
    /// </summary>
    public bool CanRiseStage(bool bNeedLog = true)
    {
        // Checks run in order: max stage, player level, hero level, cells, money, then same-name
        // cards.
        if (IsMaxStage())
        {
            return false;
        }
        bool bCan = true;
        int stage = Stage + 1;
        stage = stage > MaxStage ? MaxStage : stage;
        RiseStageConfig config = GetRiseStageConfig(stage, baseConfig.mainType);
        long[] condition = config.Condition;

        // 玩家等级
        if (PlayerModel.Inst.Lv < config.PlayerLevel)
        {
            if (bNeedLog)
            {
                Log.Warning("玩家等级不足");
            }
            return false;
        }
        // 武将等级
        if (Lv < config.HeroLevel)
        {
            if (bNeedLog)
            {
                Log.Warning("武将等级不足");
            }
            return false;
        }
        //检查天赋
        for (int i = 0; i < condition.Length; i++)
        {
            // A missing cell sets bCan false and stops the loop, but the money and card checks
            // still run and may log, so the result is false with possibly several warnings.
            if (!m_stageCellList.Contains(condition[i]))
            {
                if (bNeedLog)
                {
                    Log.Warning(Lang.get("ActiveAllStageCell"));
                }
                bCan = false;
                break;
            }
        }
        // 是否拥有足够的其他材料
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
        {
            if (bNeedLog)
            {
                Log.Warning("升阶材料不足");
            }
            bCan = false;
            return bCan;
        }
        //检查同名卡
        int cardCount = StageCardCount().Count;
        if (cardCount < config.NeedCard)
        {
            if (bNeedLog)
            {
                Log.Warning("同名卡不足");
            }
            return false;
        }
        return bCan;
    }

    /// <summary>
    /// 获取升阶限制类型
    /// </summary>
    /// <returns></returns>
    public RiseStageLimitType GetRiseStageLimitType()
    {
        // Returns the first failing reason in the same order as CanRiseStage; end means nothing
        // blocks the rise.
        if (IsMaxStage())
        {
            return RiseStageLimitType.MaxLevel;
        }
        int stage = Stage + 1;
        stage = stage > MaxStage ? MaxStage : stage;
        RiseStageConfig config = GetRiseStageConfig(stage, baseConfig.mainType);
        long[] condition = config.Condition;
        // 玩家等级
        if (PlayerModel.Inst.Lv < config.PlayerLevel)
        {
            return RiseStageLimitType.PlayerLevel;
        }
        // 武将等级
        if (Lv < config.HeroLevel)
        {
            return RiseStageLimitType.HeroLevel;
        }
        //检查天赋
        for (int i = 0; i < condition.Length; i++)
        {
            if (!m_stageCellList.Contains(condition[i]))
            {
                return RiseStageLimitType.StageCell;
            }
        }
        // 是否拥有足够的其他材料
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
        {
            return RiseStageLimitType.Material;
        }
        //检查同名卡
        int cardCount = StageCardCount().Count;
        if (cardCount < config.NeedCard)
        {
            return RiseStageLimitType.Card;
        }
        return RiseStageLimitType.end;
    }

    public List<RoleData> StageCardCount()
    {
        // Looks the row up by stage number alone through GetConfigFromDic, not by stage and
        // mainType like GetRiseStageConfig.
        int stage = Stage + 1;
        stage = stage > MaxStage ? MaxStage : stage;
        RiseStageConfig config = ConfigManager.Instance.GetConfigFromDic<RiseStageConfig>(stage);
        List<RoleData> roles = BagManager.Inst.GetRolesBySid(sid);
        List<RoleData> cards = new List<RoleData>();
        for (int i = 0, length = roles.Count; i < length; i++)
        {
            if (roles[i].uid != uid)
            {
                RoleData card = roles[i];
                bool bIn = FormationManager.Instance.IsRoleInFormation(card.uid);
                // Candidates share this sid, are not this general, are not in a formation, and
                // meet the row's minimum level, stage and cell count. They must also have Stage ≤
                // 0 and level ≤ NeedCardMaxLevel.
                if (!bIn && card.Lv >= config.NeedCardLevel && card.Stage >= config.NeedCardStage && card.StageCellList.Count >= config.NeedCardStageCellCount && card.Stage <= 0 && card.Lv <= config.NeedCardMaxLevel)
                {
                    cards.Add(card);
                }
            }
        }
        cards.Sort((RoleData x, RoleData y) =>
                {
                    // The stage comparison is weighted by 10 so it outweighs the level comparison;
                    // the list is ascending by stage, then by level.
                    return (x.Stage.CompareTo(y.Stage) * 10 + x.Lv.CompareTo(y.Lv));
                });
        return cards;
    }

    /// <summary>
    /// 是否全部激活
    /// </summary>
    /// <returns></returns>
    public bool CanOneKeyActiveStage()
    {
        // 等级达到上限
        if (IsMaxStage())
            return false;

        bool bCan = true;
        // 激活所有
        List<long> idns = GetRemainStageCell();
        // Each remaining cell is checked alone against the full balance and bag counts; costs are
        // not summed across cells here.
        for (int i = 0; i < idns.Count; i++)
        {
            // 阶级细胞
            RiseStageCellConfig config = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(idns[i]);
            // 货币是否满足
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
            {
                bCan = false;
                return bCan;
            }
            for (int k = 0; k < config.CostPropArray.Length; k++)
            {
                ItemData data = BagManager.Inst.GetItemDataBySid(config.CostPropArray[k][0]);
                // 材料不存在
                if (null == data)
                {
                    bCan = false;
                    return false;
                }
                // 数量不足
                if (data.count < config.CostPropArray[k][1])
                {
                    bCan = false;
                    return false;
                }
            }
        }
        return bCan;
    }

    /// <summary>
    /// 一键进阶
    /// </summary>
    /// <returns></returns>
    public bool CanOneKeyRiseStage(bool _NeedLog=true)
    {
        // Unlike CanRiseStage, activated cells are not required, because the missing cells' costs
        // are added to the stage cost below.
        if (IsMaxStage())
        {
            return false;
        }
        bool bCan = true;
        int stage = Stage + 1;
        stage = stage > MaxStage ? MaxStage : stage;
        RiseStageConfig config = GetRiseStageConfig(stage, baseConfig.mainType);
        long[] condition = config.Condition;
        //检查武将和玩家等级的限制要求
        if (PlayerModel.Inst.Lv < config.PlayerLevel)
        {
            if (_NeedLog)
            {
                Log.Warning("玩家等级不足");
            }
            return false;
        }
        if (Lv < config.HeroLevel)
        {
            if (_NeedLog)
            {
                Log.Warning("武将等级不足");
            }
            return false;
        }

        //检查玩家货币是否满足
        List<long> remainStageCell = GetRemainStageCell();
        List<NeedItem> needItemList = new List<NeedItem>();
        long Money = 0;
        // Money and items for every missing cell are summed, merging items by sid. Example: cells
        // costing 500 and 700 plus a stage cost of 1000 are checked as 2200 at once.
        for (int i = 0; i < remainStageCell.Count; i++)
        {
            RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(remainStageCell[i]);
            Money += _RiseStageCellConfig.Money;
            for (int j = 0; j < _RiseStageCellConfig.CostPropArray.Length; j++)
            {
                long proSid = _RiseStageCellConfig.CostPropArray[j][0];
                int proCoumt = (int)_RiseStageCellConfig.CostPropArray[j][1];
                AddToNeedList(needItemList, proSid, proCoumt);
            }
        }
        Money += config.Money;//总需求钱权重
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, (int)Money))
        {
            bCan = false;
            return bCan;
        }
        // A missing or short item fails without logging.
        for (int i = 0; i < needItemList.Count; i++)
        {
            ItemData data = BagManager.Inst.GetItemDataBySid(needItemList[i].sid);
            if (data == null || data.count < needItemList[i].NeedCount)
            {
                return false;
            }
        }
        //检查同名卡
        int cardCount = StageCardCount().Count;
        if (cardCount < config.NeedCard)
        {
            if (_NeedLog)
            {
                Log.Warning("同名卡不足");
            }
            return false;
        }

        return bCan;
    }

    /// <summary>
    /// 缺少的阶级细胞
    /// </summary>
    /// <returns></returns>
    public List<long> GetRemainStageCell()
    {
        int stage = Stage + 1;
        stage = stage > MaxStage ? MaxStage : stage;
        RiseStageConfig riseStageConfig = GetRiseStageConfig(stage, baseConfig.mainType);
        // Missing cells come back in the order of the next stage's Condition array.
        long[] idns = riseStageConfig.Condition;
        List<long> remainStageCell = new List<long>();
        for (int i = 0; i < idns.Length; i++)
        {
            if (!m_stageCellList.Contains(idns[i]))
            {
                remainStageCell.Add(idns[i]);
            }
        }
        return remainStageCell;
    }

    /// <summary>
    /// 获取可激活细胞列表
    /// </summary>
    /// <returns></returns>
    public List<long> GetActiveStageCellList()
    {
        List<long> stageList = new List<long>();
        List<long> remainStageCell = GetRemainStageCell();
        // A running balance is used so the result only lists cells the current money can pay for
        // together.
        long Money = PlayerModel.Inst.GetCoinCount(ResType.Res_Money);
        for (int i = 0; i < remainStageCell.Count; i++)
        {
            if (CanActiveStageCell(remainStageCell[i]))
            {
                RiseStageCellConfig config = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(remainStageCell[i]);
                // Stops at the first cell that would push the balance negative. Example: balance
                // 1000 and costs 400, 500, 300 give two cells, since the third would leave -200.
                // Item costs are not accumulated.
                Money -= config.Money;
                if (Money < 0)
                {
                    break;
                }
                stageList.Add(remainStageCell[i]);
            }
        }
        return stageList;
    }

    /// <summary>
    /// 是否有可激活的阶级细胞
    /// </summary>
    public bool CanActiveStageCell()
    {
        // True as soon as any missing cell passes CanActiveStageCell on its own.
        List<long> remainStageCell = GetRemainStageCell();
        for (int i = 0; i < remainStageCell.Count; i++)
        {
            if (CanActiveStageCell(remainStageCell[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 查看阶级及阶级细胞信息
    /// </summary>
    /// <returns></returns>
    public List<RiseStageConfig> LookOverAllStage()
    {
        List<RiseStageConfig> riseStageConfigs = new List<RiseStageConfig>();
        RiseStageConfig[] configs = ConfigManager.Instance.GetConfigDic<RiseStageConfig>();
        int length = baseConfig.maxStageCount;
        // Rows of this general's mainType with stage ≤ MaxStage, in table order, capped at
        // MaxStage entries.
        for (int i = 0; i < configs.Length; i++)
        {
            RiseStageConfig config = configs[i];
            if (config.stage <= MaxStage)
            {
                if (config.mainType.Equals(baseConfig.mainType))
                {
                    riseStageConfigs.Add(config);
                    if (riseStageConfigs.Count >= MaxStage)
                    {
                        break;
                    }
                }
            }
        }
        return riseStageConfigs;
    }

    /// <summary>
    /// 获取进阶配置
    /// </summary>
    /// <param name="stage"></param>
    /// <param name="mainType"></param>
    /// <returns></returns>
    public static RiseStageConfig GetRiseStageConfig(int stage, int mainType)
    {
        RiseStageConfig stageConfig = null;

        RiseStageConfig[] riseStageConfigs = ConfigManager.Instance.GetConfigDic<RiseStageConfig>();
        // Linear scan returning the first row with matching stage and mainType, or null when none
        // matches.
        for (int i = riseStageConfigs.Length, index = 0; index < i; index++)
        {
            RiseStageConfig config = riseStageConfigs[index];
            if (config.stage.Equals(stage))
            {
                if (config.mainType.Equals(mainType))
                {
                    stageConfig = config;
                    break;
                }
            }
        }
        return stageConfig;
    }
    #endregion

    #region 星级相关
    /// <summary>
    /// 武将是否已经达到最大星级
    /// </summary>
    /// <returns></returns>
    public bool IsMaxStar()
    {
        bool isMax = false;
        isMax = this.Star >= baseConfig.maxStarCount;
        return isMax;
    }

    /// <summary>
    /// 武将是否可以升星
    /// </summary>
    /// <returns></returns>
    public bool CanRiseStar(bool bNeedLog = true)
    {
        if (IsMaxStar())
        {
            return false;
        }
        bool bCan = true;
        // The row for the next star and the config quality is assumed to exist whenever the
        // general is below max star.
        RiseStarConfig config = GetRiseStarConfig(Star + 1, baseConfig.quality);
        // 玩家等级
        if (PlayerModel.Inst.Lv < config.PlayerLevel)
        {
            if (bNeedLog)
            {
                Log.Info("玩家等级不足");
            }
            return false;
        }
        // 武将等级
        if (Lv < config.HeroLevel)
        {
            if (bNeedLog)
            {
                Log.Info("武将等级不足");
            }
            return false;
        }
        // 是否拥有足够的其他材料
        //如果货币材料不够
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money))
        {
            if (bNeedLog)
            {
                Log.Info("升星材料不足");
            }
            bCan = false;
            return bCan;
        }

        //检查同名卡
        int cardCount = StarCardCount().Count;
        if (cardCount < config.NeedCard)
        {
            if (bNeedLog)
            {
                Log.Info("同名卡不足");
            }
            return false;
        }
        return bCan;
    }

    /// <summary>
    /// 同名卡数量
    /// </summary>
    /// <returns></returns>
    public List<RoleData> StarCardCount()
    {
        RiseStarConfig config;
        // At max star the current star's row is used so the thresholds below still have a row to
        // read.
        if (IsMaxStar())
        {
            config = GetRiseStarConfig(Star, baseConfig.quality);
        }
        else
        {
            config = GetRiseStarConfig(Star + 1, baseConfig.quality);
        }
        List<RoleData> roles = BagManager.Inst.GetRolesBySid(sid);
        List<RoleData> cards = new List<RoleData>();
        for (int i = 0, length = roles.Count; i < length; i++)
        {
            if (roles[i].uid != uid)
            {
                RoleData card = roles[i];
                bool bIn = FormationManager.Instance.IsRoleInFormation(card.uid);
                // Besides the row's thresholds, a card must be level 1 with Star 0, Stage 0 and no
                // cells. Star and Stage go through their getters, which replace a stored 0 with
                // config originals, so only cards whose originals are 0 can pass.
                if (!bIn && card.Lv >= config.NeedCardLevel && card.Star >= config.NeedCardStar && card.Lv <= config.NeedCardMaxLevel)
                {
                    if (card.Lv.Equals(1))
                    {
                        if (card.Star.Equals(0))
                        {
                            if (card.Stage.Equals(0))
                            {
                                if (card.m_stageCellList.Count.Equals(0))
                                {
                                    cards.Add(card);
                                }
                            }
                        }
                    }
                }
            }
        }
        return cards;
    }

    /// <summary>
    /// 获取指定星级的升星配置
    /// </summary>
    /// <param name="star"></param>
    /// <param name="quality"></param>
    /// <returns></returns>
    public static RiseStarConfig GetRiseStarConfig(int star, int quality)
    {
        RiseStarConfig config = null;
        RiseStarConfig[] starConfigs = ConfigManager.Instance.GetConfigDic<RiseStarConfig>();
        // Linear scan returning the first row with matching star and quality, or null.
        for (int i = starConfigs.Length, index = 0; index < i; index++)
        {
            RiseStarConfig _StarConfig = starConfigs[index];
            if (_StarConfig.star.Equals(star))
            {
                if (_StarConfig.quality.Equals(quality))
                {
                    config = _StarConfig;
                    break;
                }
            }
        }
        return config;
    }
    #endregion

    #region 坐骑
    /// <summary>
    /// 添加坐骑
    /// </summary>
    /// <param name="uid"></param>
    public void AddMount(long uid)
    {
        // Only replaces the reference; the mount bonus changes after OnUpdateProp(Mount).
        CurrentMountData = BagManager.Inst.GetMountDataByUid(uid.ToString());
    }

    /// <summary>
    /// 移除坐骑
    /// </summary>
    public void RemoveMount()
    {
        CurrentMountData = null;
    }
    #endregion

    #region 装备
    /// <summary>
    /// 给武将穿上装备
    /// </summary>
    /// <param name="array"></param>
    public void AddEquipment(long[] array)
    {
        // An entry with the same uid (index 1) is ignored. The caller's array itself is stored, so
        // later changes through SetEquipmentIntersify modify that same array.
        if (EquipList.Exists(v => v[1].Equals(array[1])))
        {
            return;
        }
        EquipList.Add(array);
    }

    /// <summary>
    /// 武将卸下装备
    /// </summary>
    /// <param name="uid"></param>
    public void RemoveEquipment(long uid)
    {
        if (EquipList.Exists(v => v[1].Equals(uid)))
        {
            // Removes the array object that Find returned, so only that one entry is removed.
            long[] array = EquipList.Find(v => v[1].Equals(uid));
            EquipList.Remove(array);
        }
    }

    /// <summary>
    /// (未实现)武将是否还能穿上该装备
    /// </summary>
    /// <returns></returns>
    public bool CanWearEquipment(long sid)
    {
        bool bCan = true;
        return bCan;
    }

    /// <summary>
    /// 查找装备(通过唯一标识)
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public EquipData FindEquipment(long uid)
    {
        EquipData equip = null;
        if (EquipList.Exists(v => v[1].Equals(uid)))
        {
            long[] array = EquipList.Find(v => v[1].Equals(uid));
            // A new EquipData is built from the stored triple on each call, with state set to 1;
            // changes to it are not written back to EquipList.
            equip = ItemData.GetNewItemData(array[0], array[1].ToString(), 1) as EquipData;
            equip.intersify = (int)array[2];
            equip.state = 1;
        }
        return equip;
    }

    public EquipData FindEquipmentWithPart(EquipPart part)
    {
        EquipData equip = null;
        for (int i = 0; i < EquipList.Count; i++)
        {
            long[] array = EquipList[i];
            // An EquipData is built for each entry until one of the requested part is found; null
            // when none matches.
            equip = ItemData.GetNewItemData(array[0], array[1].ToString(), 1) as EquipData;
            equip.intersify = (int)array[2];
            equip.state = 1;
            if (equip.GetBaseData<EquipConfig>().equipPart == (int)part)
            {
                return equip;
            }
        }
        return null;
    }

    /// <summary>
    /// 获取武将当前装备列表
    /// </summary>
    /// <returns></returns>
    public List<EquipData> GetEquipmentDataList()
    {
        List<EquipData> eqDataList = new List<EquipData>();
        EquipData equip = null;
        for (int i = 0; i < EquipList.Count; i++)
        {
            long[] array = EquipList[i];
            // Each call returns fresh objects, so callers cannot change EquipList through them.
            equip = ItemData.GetNewItemData(array[0], array[1].ToString(), 1) as EquipData;
            equip.intersify = (int)array[2];
            equip.state = 1;
            eqDataList.Add(equip);
        }
        return eqDataList;
    }

    /// <summary>
    /// 某个强化等级下的装备的数量
    /// </summary>
    /// <param name="intersify"></param>
    /// <returns></returns>
    public int GetNumByStrength(int intersify)
    {
        int num = 0;
        for (int i = 0; i < EquipList.Count; i++)
        {
            // Counts entries whose strengthening level is at least the given value;
            // EquipmentResonanceLv relies on this.
            if (EquipList[i][2] >= intersify)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// 设置强化等级
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="intersify"></param>
    public void SetEquipmentIntersify(long uid, int intersify)
    {
        for (int i = 0; i < EquipList.Count; i++)
        {
            if (EquipList[i][1].Equals(uid))
            {
                // Updates the first entry with that uid in place and stops.
                EquipList[i][2] = intersify;
                return;
            }
        }
    }

    /// <summary>
    /// 判断武将是否穿上该装备
    /// </summary>
    /// <param name="sid">配置表sid</param>
    /// <returns></returns>
    public bool IsWearingEquipment(long sid)
    {
        for (int i = 0; i < EquipList.Count; i++)
        {
            // Matches the config sid at index 0, not the uid.
            if (EquipList[i][0].Equals(sid))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 武将是否穿上该坐骑
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public bool IsWearingMount(long sid = 0)
    {
        // The default sid 0 matches only a mount whose config id is 0.
        return CurrentMountData != null && sid == CurrentMountData.baseData.id;
    }

    /// <summary>
    /// 武将是否穿上该装饰
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public bool IsWearingDecoration(long sid)
    {
       return sid == DecorationSid;
    }

    /// <summary>
    /// 判断是否能穿戴宝物
    /// </summary>
    public bool CanWearTresure
    {
        get
        {
            // Reads m_Lv directly against the config's treasure level limit.
            return m_Lv >= baseConfig.TreasureLimitLv;
        }
    }

    /// <summary>
    /// 判断是否已经穿上宝物
    /// </summary>
    public bool IsWearingTreasure
    {
        get
        {
            return TreasureData != null;
        }
    }

    /// <summary>
    /// 穿上宝物
    /// </summary>
    /// <param name="_EquipData">宝物数据</param>
    public void PutOnTreasure(EquipData _EquipData)
    {
        // EquipmentModel is notified after the field is set, so it sees the new treasure on this
        // general.
        TreasureData = _EquipData;
        EquipmentModel.Instance.PutOnTreasure(this);
    }

    /// <summary>
    /// 脱下宝物
    /// </summary>
    public void PutOffTreasure()
    {
        // Cleared before notifying EquipmentModel, so it sees no treasure on this general.
        TreasureData = null;
        EquipmentModel.Instance.PutOffTreasure(this);
    }

    /// <summary>
    /// 查找Tresure
    /// </summary>
    /// <returns></returns>
    public EquipData FindTreasure()
    {
        EquipData equip = null;
        if (IsWearingTreasure)
        {
            // Marks the stored treasure itself with state 1, not a copy.
            TreasureData.state = 1;
            return TreasureData;
        }
        return equip;
    }
    #endregion

    #region DecompBase
    //分解回收
    public override List<NeedItem> Resolve()
    {
        // Builds the refund for dismantling the general. It covers active cells, every stage from
        // 1 to Stage with all its cells and cards, every star from 1 to Star, and the card itself.
        // Card costs are paid as item sid 90102 scaled by CardSoul, and money as item sid 90005.
        List<NeedItem> needItemList = new List<NeedItem>();
        long Money = 0;
        //追加货币及相应物品
        for (int i = 0; i < m_stageCellList.Count; i++)
        {
            RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
            Money += _RiseStageCellConfig.Money;
            for (int j = 0; j < _RiseStageCellConfig.CostPropArray.Length; j++)
            {
                long proSid = _RiseStageCellConfig.CostPropArray[j][0];
                int proCoumt = (int)_RiseStageCellConfig.CostPropArray[j][1];
                AddToNeedList(needItemList, proSid, proCoumt);
            }
        }
        int roleStage = this.Stage;
        // Counts from stage 1, including stages the config starts the general at; each row must
        // exist.
        for (int i = 1; i <= roleStage; i++)
        {
            RiseStageConfig baseStage = GetRiseStageConfig(i, baseConfig.mainType);
            Money += baseStage.Money;
            for (int j = 0; j < baseStage.Condition.Length; j++)
            {
                RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(baseStage.Condition[j]);
                Money += _RiseStageCellConfig.Money;
                for (int k = 0; k < _RiseStageCellConfig.CostPropArray.Length; k++)
                {
                    long proSid = _RiseStageCellConfig.CostPropArray[k][0];
                    int proCoumt = (int)_RiseStageCellConfig.CostPropArray[k][1];
                    AddToNeedList(needItemList, proSid, proCoumt);
                }
            }
            if (baseStage.NeedCard > 0)
            {
                // Example: CardSoul 10 and NeedCard 1 add 10 of this item for that stage.
                AddToNeedList(needItemList, 90102, baseConfig.CardSoul * baseStage.NeedCard);
            }
        }
        //升星
        int roleStar = this.Star;
        for (int i = 1; i <= roleStar; i++)
        {
            RiseStarConfig baseStar = GetRiseStarConfig(i, baseConfig.quality);
            Money += baseStar.Money;
            if (baseStar.NeedCard > 0)
            {
                AddToNeedList(needItemList, 90102, baseConfig.CardSoul * baseStar.NeedCard);
            }
        }
        //激活卡回收
        AddToNeedList(needItemList, 90102, baseConfig.CardSoul);

        NeedItem moneyItem = new NeedItem();
        moneyItem.sid = 90005;
        // The long total is cast to int, and the money entry is added only when positive.
        moneyItem.NeedCount = (int)Money;
        if (moneyItem.NeedCount > 0)
        {
            needItemList.Add(moneyItem);
        }
        return needItemList;
    }
    #endregion

    #region Rebirth
    /// <summary>
    /// 判断预重置消耗
    /// </summary>
    /// <returns></returns>
    public bool CanRebirth()
    {
        bool _yxy = true;
        // Needs quality at least 3 and enough Res_Rmb for 30.
        if (Quality < 3 || !PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, 30))
        {
            _yxy = false;
        }
        return _yxy;
    }

    //预重置
    public void RebirthToDefault()
    {
        // Each setter below runs its own OnUpdateProp, and the final call refreshes every source.
        // The mount and decoration are left as they are.
        m_fighting = -1;
        Exp = 0;
        // Assigning 0 clears stage cells, and the next read returns originalStage.
        Stage = 0;
        Star = 0;
        m_skillLv = 1;
        EquipList.Clear();//装备、羁绊
        m_stageCellList.Clear();
        PutOffTreasure();
        OnUpdateProp(PropModelType.All);
    }
    //重置
    public List<NeedItem> Rebirth()
    {
        // Reads the current stage, star, cells and experience, so it must run before
        // RebirthToDefault resets them.
        List<NeedItem> needItemList = new List<NeedItem>();
        long Money = 0;
        //卸下阶级天赋
        for (int i = 0; i < m_stageCellList.Count; i++)
        {
            RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(m_stageCellList[i]);
            Money += _RiseStageCellConfig.Money;
            for (int j = 0; j < _RiseStageCellConfig.CostPropArray.Length; j++)
            {
                long proSid = _RiseStageCellConfig.CostPropArray[j][0];
                int proCoumt = (int)_RiseStageCellConfig.CostPropArray[j][1];
                AddToNeedList(needItemList, proSid, proCoumt);
            }
        }
        //卸下阶级
        int roleStage = this.Stage - this.baseConfig.originalStage;
        // Only stages above originalStage are refunded. Example: Stage 5 with originalStage 2
        // refunds stages 3, 4 and 5.
        for (int i = this.Stage - roleStage + 1; i <= this.Stage; i++)
        {
            RiseStageConfig baseStage = GetRiseStageConfig(i, baseConfig.mainType);
            Money += baseStage.Money;
            for (int j = 0; j < baseStage.Condition.Length; j++)
            {
                RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(baseStage.Condition[j]);
                Money += _RiseStageCellConfig.Money;
                for (int k = 0; k < _RiseStageCellConfig.CostPropArray.Length; k++)
                {
                    long proSid = _RiseStageCellConfig.CostPropArray[k][0];
                    int proCoumt = (int)_RiseStageCellConfig.CostPropArray[k][1];
                    AddToNeedList(needItemList, proSid, proCoumt);
                }
            }
            if (baseStage.NeedCard > 0)
            {
                // Cards come back as copies of this general's sid, not as the CardSoul item used
                // by Resolve.
                AddToNeedList(needItemList, this.sid, baseStage.NeedCard);
            }
        }
        int roleStar = this.Star;
        //下降星级
        for (int i = 1; i <= roleStar; i++)
        {
            RiseStarConfig baseStar = GetRiseStarConfig(i, baseConfig.quality);
            Money += baseStar.Money;
            if (baseStar.NeedCard > 0)
            {
                AddToNeedList(needItemList, this.sid, baseStar.NeedCard);
            }
        }

        NeedItem moneyItem = new NeedItem();
        moneyItem.sid = 90005;
        moneyItem.NeedCount = (int)Money;
        if (moneyItem.NeedCount > 0)
        {
            needItemList.Add(moneyItem);
        }

        // Accumulated experience is returned as items from ExpToProp.
        List<NeedItem> itemList = GameUtils.ExpToProp((int)this.Exp);
        for (int i = 0; i < itemList.Count; i++)
        {
            needItemList.Add(itemList[i]);
        }
        return needItemList;
    }
    #endregion
    #region utilNeedItem

    void AddToNeedList(List<NeedItem> needItemList, long targetSid, int count)
    {
        // Keeps one entry per sid, adding counts for repeated sids.
        if (needItemList.Exists(v => v.sid == targetSid))
        {
            NeedItem needItem = needItemList.Find(v => v.sid == targetSid);
            needItem.NeedCount += count;
        }
        else
        {
            NeedItem needItem = new NeedItem();
            needItem.sid = targetSid;
            needItem.NeedCount = count;
            needItemList.Add(needItem);
        }
    }
    #endregion
    #region About Event
    /// <summary>
    /// Gives the attribute names the models look up, for ten of the PropType members.
    /// </summary>
    private string PropTypeToString(PropType type)
    {
        string value = "";
        switch (type)
        {
            case PropType.Force:
                {
                    value = "Force";
                    break;
                }
            case PropType.Intelligence:
                {
                    value = "Intelligence";
                    break;
                }
            case PropType.CommanderValue:
                {
                    value = "CommanderValue";
                    break;
                }
            case PropType.RoleAttack:
                {
                    value = "RoleAttack";
                    break;
                }
            case PropType.RoleDefence:
                {
                    value = "RoleDefence";
                    break;
                }
            case PropType.Crit:
                {
                    value = "Crit";
                    break;
                }
            case PropType.Tenacity:
                {
                    value = "Tenacity";
                    break;
                }
            case PropType.MaxSoldierCount:
                {
                    value = "MaxSoldierCount";
                    break;
                }
            case PropType.AttackSpeed:
                {
                    value = "AttackSpeed";
                    break;
                }
            case PropType.MoveSpeed:
                {
                    value = "MoveSpeed";
                    break;
                }
            default:
                break;
        }
        return value;
    }
    void GetRole(params object[] args)
    {
    }

    void OnLvUpdate(params object[] args)
    {
        if (IsLevelLimit == false)
        {
            // Moves held-back experience into Exp. Example: Exp 900, ExpExtra 300 and a cap of
            // 1000 leave Exp 1000 and ExpExtra 200.
            long lastExp = Exp + ExpExtra;
            Exp += ExpExtra;
            ExpExtra = 0;
            if (lastExp != Exp)
            {
                // The part the Exp cap rejected is returned to ExpExtra for the next level update.
                ExpExtra += lastExp - Exp;
            }
        }
    }
    #endregion

    public void Dispose()
    {
        // Resets the lazy-init flag but not m_fighting, so the next Fighting read returns the old
        // value without recomputing.
        FightingInited = false;
        EquipList.Clear();
        // Notifies EquipmentModel that this general no longer holds a treasure.
        PutOffTreasure();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAdd, GetRole);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnLvUpdate, OnLvUpdate);
    }
    #endregion

}
