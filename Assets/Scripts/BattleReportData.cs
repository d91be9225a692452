/*
 * Turns one server report, held as nested ErlArray values, into attacker and defender totals,
 * names and losses for callers. InitBattleData converts the type code in slot 0 and picks a
 * parsing branch. Most branches call UnilInitData for the shared layout, then read type-specific
 * extras from position 7 of the result tuple. Damage is stored per wave in two parallel lists.
 * m_currentIndex, set through SetCurrentIndex, picks the wave, the defender info entry and the
 * defense role group that the defender properties and the per-role loss helpers read.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;
using System;

/// <summary>
/// Only InitBattleData fills the fields. A newly constructed instance has Uid 0, empty lists and a
/// null AttackerBaseInfo. The attacker name and id properties read AttackerBaseInfo without a
/// check, so they need a branch that sets it to have run first.
/// </summary>
public class BattleReportData:ICloneable 
{
    /// <summary>
    /// Assigned before any parsing, so it keeps its value even if a later read in InitBattleData
    /// throws.
    /// </summary>
    public long Uid = 0;
    /// <summary>
    /// Decoded from slot 0 of the report. It chooses the parsing branch in InitBattleData, the side
    /// in FightType, and the special cases in the defender properties.
    /// </summary>
    public GameBattleType BattleType;
    /// <summary>
    /// Left null for Collection reports and whenever ParseRoleBaseInfo receives an empty tuple. For
    /// NpcAttackCityPlayer it is a record built from the town config rather than parsed.
    /// </summary>
    public RoleBaseInfo AttackerBaseInfo = null;
    /// <summary>
    /// Holds one entry per defender and is indexed by m_currentIndex in the defender properties.
    /// Several branches append a placeholder built from a config with Uid 0.
    /// </summary>
    public List<RoleBaseInfo> DefenderBaseInfoList = new List<RoleBaseInfo>();
    /// <summary>
    /// Filled by BattleSystem.BattleData.Init from slot 1, or from slot 4 for the two investigation
    /// types. DefenseRoles is indexed first by m_currentIndex and then by role.
    /// </summary>
    BattleSystem.BattleData m_BattleData = new BattleSystem.BattleData();
    /// <summary>
    /// One selector shared by DefenderBaseInfoList, both damage lists and DefenseRoles. Nothing
    /// checks its range, so it must be valid for every list a property reads.
    /// </summary>
    int m_currentIndex = 0;
    /// <summary>
    /// The outer list has one element per wave of the damage array, and each inner list holds that
    /// wave's attacker losses. ParseBattleDamage always gives it the same length as
    /// m_DefenderBattleDamageList.
    /// </summary>
    List<List<BattleDamage>> m_AttackerBattleDamageList = new List<List<BattleDamage>>();
    /// <summary>
    /// Defender losses, with the same shape and length as the attacker list. An empty outer list
    /// means no damage was parsed, and the after counts then fall back to the before counts.
    /// </summary>
    List<List<BattleDamage>> m_DefenderBattleDamageList = new List<List<BattleDamage>>();

    /// <summary>
    /// Maps the battle type to the side the report is told from. The first group returns Attack and
    /// the second returns Defence. A type in neither group, such as AttackCityWall, Tower,
    /// Collection or LookFor, reaches the final return and also yields Attack.
    /// </summary>
    public EFightType FightType
    {
        get
        {
            if (GameBattleType.AttackWildMonster == this.BattleType
               || GameBattleType.AttackResourceMonster == this.BattleType
               || GameBattleType.AttackPlayer == this.BattleType
               || GameBattleType.AttackResourcePlayer == this.BattleType
               || GameBattleType.AttackCityMonster == this.BattleType
               || GameBattleType.AttackCityPlayer == this.BattleType
               || GameBattleType.AttackPlayerAlly == this.BattleType
               || GameBattleType.AttackStationPlayer == this.BattleType
               || GameBattleType.AttackStationAlly == this.BattleType
               || GameBattleType.AttackStationValue == this.BattleType
               || GameBattleType.AttackPublicResource == this.BattleType
               || GameBattleType.AttackCrossServerResource == this.BattleType
               || GameBattleType.AttackMapEventNpc == this.BattleType
               || GameBattleType.AttackMapEventValue == this.BattleType
               || GameBattleType.AttackScoutFriend == this.BattleType
               || GameBattleType.AttackPublicResourceMonster == this.BattleType)
            {
                return EFightType.Attack;
            }
            else if (GameBattleType.PlayerDefense == this.BattleType
                || GameBattleType.ResourcePlayerDefense == this.BattleType
                || GameBattleType.AllyDefense == this.BattleType
                || GameBattleType.CityPlayerDefense == this.BattleType
                || GameBattleType.NpcAttackCityPlayer == this.BattleType
                || GameBattleType.CityPlayerPointDefense == this.BattleType
                || GameBattleType.StationPlayerDefence == this.BattleType
                || GameBattleType.StationAllyDefence == this.BattleType
                || GameBattleType.StationBuildingDefence == this.BattleType
                || GameBattleType.DefencePublicResource == this.BattleType
                || GameBattleType.DefenceCrossServerResource == this.BattleType
                || GameBattleType.DefensScout == this.BattleType
                || GameBattleType.DefensScoutFriend == this.BattleType
                || GameBattleType.MapEventAttackPlayer == this.BattleType)
            {
                return EFightType.Defence;
            }
            return EFightType.Attack;
        }
    }
    /// <summary>
    /// Returns the stored object itself, so changes a caller makes through it are seen by every
    /// property that reads m_BattleData.
    /// </summary>
    public BattleSystem.BattleData BattleData
    {
        get
        {
            return this.m_BattleData;
        }
    }
    /// <summary>
    /// Counts the defense role groups. Values from 0 to MaxIndex - 1 are the ones DefenseRoles can
    /// be indexed with through SetCurrentIndex. Example: three groups give MaxIndex 3 and valid
    /// indexes 0, 1 and 2.
    /// </summary>
    public int MaxIndex
    {
        get
        {
            return this.m_BattleData.DefenseRoles.Count;
        }
    }

    #region 攻击方信息
    public long AttackerUid
    {
        get
        {
            // Reads AttackerBaseInfo without a null check, as do the other attacker info
            // properties below.
            return this.AttackerBaseInfo.Uid;
        }
    }

    public string AttackerName
    {
        get
        {
            return AttackerBaseInfo.Name;
        }
    }

    public int AttackerCountryIconSid
    {
        get
        {
            return this.AttackerBaseInfo.Country;
        }
    }
    public string AttackerSociatyName
    {
        get
        {
            // The value was already wrapped in parentheses and color markup by ParseRoleBaseInfo,
            // or set to an empty string there.
            return this.AttackerBaseInfo.SociatyName;
        }
    }
    public int AttackerSociatyIcon
    {
        get
        {
            return this.AttackerBaseInfo.SociatyIcon;
        }
    }

    public int AttackerFighting
    {
        get
        {
            // Sums Power over all attack roles. Unlike DefenderFighting it does not use
            // m_currentIndex, so the total is the same for every wave.
            int fight = 0;
            for (int i = 0; i < this.m_BattleData.AttackRoles.Count; i++)
            {
                fight += this.m_BattleData.AttackRoles[i].Power;
            }
            return fight;
        }
    }

   /// <summary>
	/// 攻击方战斗损失后兵力
	/// </summary>
    public int AttackerSolderCountAfter
    {
        get
        {
            int solderCount = 0;
            // When no damage was parsed, the after count equals the plain sum of SoldierNum, which
            // is the same as AttackerSolderCountBefore.
            if (this.m_AttackerBattleDamageList.Count.Equals(0))
            {
                for (int i = 0; i < m_BattleData.AttackRoles.Count; i++)
                {
                    solderCount += m_BattleData.AttackRoles[i].SoldierNum;
                }
                return solderCount;
            }

            // Losses come from the wave chosen by m_currentIndex, while the attack roles
            // themselves are the same for every wave.
            List<BattleDamage> battleDamageList = m_AttackerBattleDamageList[m_currentIndex];

            for (int i = 0; i < m_BattleData.AttackRoles.Count; i++)
            {
                BattleSystem.FightRoleData fightRolseData = m_BattleData.AttackRoles[i];
                solderCount += fightRolseData.SoldierNum;
                // Every damage entry with a matching Uid is subtracted, not just the first.
                // Example: roles with 500 and 300 soldiers and one entry for the first role with
                // HurtCount 50 and DeadCount 20 give 800 - 70 = 730.
                for (int j = 0; j < battleDamageList.Count; j++)
                {
                    if (fightRolseData.Uid == battleDamageList[j].Uid)
                    {
                        solderCount -= battleDamageList[j].HurtCount + battleDamageList[j].DeadCount;
                    }
                }
            }
            return solderCount;

        }
    }
    /// <summary>
    /// 攻击方战斗前兵力
    /// </summary>
    public int AttackerSolderCountBefore
    {
        get
        {
            int solderCount = 0;
            // Independent of damage and of m_currentIndex.
            for (int i = 0; i < m_BattleData.AttackRoles.Count; i++)
            {
                solderCount += m_BattleData.AttackRoles[i].SoldierNum;
            }
            return solderCount;
        }
    }
    public List<BattleSystem.FightRoleData> AttackRoles
    {
        get
        {
            // Returns the live list. GetFightRoleDataByUid searches it when camp is 0.
            return this.m_BattleData.AttackRoles;
        }
    }
    public List<BattleSystem.ThirtySixSkillData> AttackThirtySixSkills
    {
        get
        {
            return this.m_BattleData.AttackThirtySixSkills;
        }
    }
    public List<BattleDamage> AttackerBattleDamageList
    {
        get
        {
            // With no damage parsed, each call returns a new empty list, so adding to the result
            // changes nothing stored here.
            if (m_AttackerBattleDamageList.Count.Equals(0))
            {
                return new List<BattleDamage>();
            }

            return this.m_AttackerBattleDamageList[m_currentIndex];
        }
    }
    #endregion

    #region 防守方信息
    public long DefenderUid
    {
        get
        {           
            // Needs an entry at m_currentIndex in DefenderBaseInfoList. Collection reports never
            // add one.
            return this.DefenderBaseInfoList[m_currentIndex].Uid;
        }
    }


    /// <summary>
    /// Looks the name up in MapBuildingConfig by BuildingSid. A sid of 0 means no building and
    /// returns an empty string without a lookup.
    /// </summary>
    private string BuildingName
    {
        get
        {
            string name = "";
            if (this.BuildingSid != 0)
            {
                MapBuildingConfig buildingConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(BuildingSid);
                name = buildingConfig.name;
            }
        
            return name;
        }
    }
    /// <summary>
    /// Resolves the icon path for BuildingLv. Tower reports never set BuildingLv, so they ask for
    /// whatever level was stored before, which is 0 on a new instance.
    /// </summary>
    private string BuildingIcon
    {
        get
        {
            string icon = "";
            if (this.BuildingSid != 0)
            {
                MapBuildingConfig buildingConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(this.BuildingSid);
                icon = buildingConfig.GetIconPathByLevel(this.BuildingLv);
            }
       

            return icon;
        }
    }

    public string BuildingSociatyName
    {
        get
        {
            // Both null and empty skip the markup, so the getter returns null when nothing was
            // stored. Example: a stored Alpha comes back as (Alpha) wrapped by
            // ColorTools.HandlerTextAddColor in a fixed color. The setter stores raw text, so
            // reading after writing does not return the same string.
            if (!string.IsNullOrEmpty(this.m_buildingSociatyName))
            {
                return ColorTools.HandlerTextAddColor(new Color(129f / 255f, 203f / 255f, 1f), "(" + this.m_buildingSociatyName + ")");
            }
            return this.m_buildingSociatyName;
        }
        set
        {
            this.m_buildingSociatyName = value;
        }
    }
    /// <summary>
    /// AttackBuildingValue and Tower reports take the name from the building config through
    /// BuildingName. All other types read the defender info entry at m_currentIndex.
    /// </summary>
    public string DefenderName
    {
        get
        {
            if (this.BattleType == GameBattleType.AttackBuildingValue
                    || this.BattleType == GameBattleType.Tower)
            {
                return this.BuildingName;
            }
            else
            {
                return this.DefenderBaseInfoList[m_currentIndex].Name;
            }
        }
    }

    /// <summary>
    /// Uses the same split as DefenderName. Building reports return BuildingCountry, which was
    /// parsed from the extras at position 7.
    /// </summary>
    public int DefenderCountrySid
    {
        get
        {
            if (this.BattleType == GameBattleType.AttackBuildingValue
                    || this.BattleType == GameBattleType.Tower)
            {
                return this.BuildingCountry;
            }
            else
            {
                return this.DefenderBaseInfoList[m_currentIndex].Country;
            }
        }
    }

    /// <summary>
    /// Both branches return text that is already formatted. BuildingSociatyName adds the markup
    /// when read, while list entries had it added during parsing.
    /// </summary>
    public string DefenderSociatyName
    {
        get
        {
            if (this.BattleType == GameBattleType.AttackBuildingValue
                    || this.BattleType == GameBattleType.Tower)
            {
                return this.BuildingSociatyName;
            }
            else
            {
                return this.DefenderBaseInfoList[m_currentIndex].SociatyName;
            }
        }
    }
    public int DefenderSociatyIcon
    {
        get
        {
            // Reads the defender info entry at m_currentIndex for every battle type, building
            // reports included.
            return this.DefenderBaseInfoList[m_currentIndex].SociatyIcon;
        }
    }
    public int DefenderFighting
    {
        get
        {
            int fight = 0;
            // With no defense groups it returns 0 before m_currentIndex is used. Otherwise
            // m_currentIndex must be below DefenseRoles.Count.
            if (this.m_BattleData.DefenseRoles.Count.Equals(0))
            {
                return fight;
            }
            for (int i = 0; i < this.m_BattleData.DefenseRoles[m_currentIndex].Count; i++)
            {
                fight += this.m_BattleData.DefenseRoles[m_currentIndex][i].Power;
            }
            return fight;
        }
    }
    /// <summary>
    /// 防守方战斗损失后兵力
    /// </summary>
    public int DefenderSolderCountAfter
    {
        get
        {
         
            int solderCount = 0;
            // The order of checks matters. An empty DefenseRoles returns 0 even for wall and
            // station reports. Next, wall reports return the remaining wall HP and station reports
            // the remaining station value. Only the other types sum soldiers minus losses.
            if (this.m_BattleData.DefenseRoles.Count.Equals(0))
            {
                return solderCount;
            }
            if (GameBattleType.AttackCityWall == this.BattleType)
            {
                return this.m_WallRemainHp;
            }

            if (GameBattleType.AttackStationValue == this.BattleType || this.BattleType == GameBattleType.StationBuildingDefence)
            {
                return this.m_StationRemainValue;
            }

            // When no damage was parsed, the after count equals the before count of the current
            // group.
            if (this.m_DefenderBattleDamageList.Count.Equals(0))
            {
                for (int i = 0; i < m_BattleData.DefenseRoles[m_currentIndex].Count; i++)
                {
                    solderCount += m_BattleData.DefenseRoles[m_currentIndex][i].SoldierNum;
                }
                return solderCount;
            }
           

          
            // Losses and roles are read at the same index, so both lists need an element at
            // m_currentIndex.
            List<BattleDamage> battleDamageList = this.m_DefenderBattleDamageList[m_currentIndex];

            for (int i = 0; i < m_BattleData.DefenseRoles[m_currentIndex].Count; i++)
            {
                BattleSystem.FightRoleData fightRolseData = m_BattleData.DefenseRoles[m_currentIndex][i];
                solderCount += fightRolseData.SoldierNum;
                // Example: a group with roles of 400 and 200 soldiers and one loss entry with
                // HurtCount 30 and DeadCount 10 for the first role gives 600 - 40 = 560.
                for (int j = 0; j < battleDamageList.Count; j++)
                {
                    if (fightRolseData.Uid == battleDamageList[j].Uid)
                    {
                        solderCount -= battleDamageList[j].HurtCount + battleDamageList[j].DeadCount;
                    }
                }
            }
            return solderCount;
        }
    }
    /// <summary>
    /// 防守方战斗前兵力
    /// </summary>
    public int DefenderSolderCountBefore
    {
        get
        {           
            int solderCount = 0;
            if (this.m_BattleData.DefenseRoles.Count.Equals(0))
            {
                return solderCount;
            }
            // Mirrors DefenderSolderCountAfter. Wall reports return m_WallMaxHp and station
            // reports return m_StationMaxValue, so for these types "before" and "after" are a
            // maximum and a remaining value rather than soldier counts.
            if (GameBattleType.AttackCityWall == this.BattleType)
            {
                return this.m_WallMaxHp;
            }
            if (GameBattleType.AttackStationValue == this.BattleType || this.BattleType == GameBattleType.StationBuildingDefence)
            {
                return this.m_StationMaxValue;
            }

            for (int i = 0; i < m_BattleData.DefenseRoles[m_currentIndex].Count; i++)
            {
                solderCount += m_BattleData.DefenseRoles[m_currentIndex][i].SoldierNum;
            }
            return solderCount;
        }
    }
    public List<BattleSystem.FightRoleData> DefenseRoles
    {
        get
        {
            // Returns the role group at m_currentIndex, or a new empty list when there are no
            // groups. GetFightRoleDataByUid searches this list when camp is 1.
            if (this.m_BattleData.DefenseRoles.Count.Equals(0))
            {
                return new List<BattleSystem.FightRoleData>();
            }
            return this.m_BattleData.DefenseRoles[m_currentIndex];
        }
    }
    public List<BattleSystem.ThirtySixSkillData> DefenseThirtySixSkills
    {
        get
        {
            // Not indexed by m_currentIndex, unlike DefenseRoles.
            return this.m_BattleData.DefenseThirtySixSkills;
        }
    }
    public List<BattleDamage> DefenderBattleDamageList
    {
        get
        {
            if (m_DefenderBattleDamageList.Count.Equals(0))
            {
                return new List<BattleDamage>();
            }
            return this.m_DefenderBattleDamageList[m_currentIndex];
        }
    }
    #endregion
    #region 资源采集
    /// <summary>
    /// Outcome code from the result tuple. It stays 0 for branches that do not read one, such as
    /// Collection and the two investigation types.
    /// </summary>
    public int Result = 0;
    /// <summary>
    /// Map position, decoded by MapUtils.StrToUV from a text field of the report.
    /// </summary>
    public Vector2 PointInt = new Vector2(0, 0);
    public long SendTime = 0;
    /// <summary>
    /// Kept as the undecoded ErlArray taken from the report.
    /// </summary>
    public ErlArray Award = null;
    #endregion	
    #region 讨伐南蛮
    /// <summary>
    /// Read only for AttackNanman, from the position right after the monster sid.
    /// </summary>
    public int NanmanTimes = 0;
    #endregion	

    #region 侦查
    /// <summary>
    /// Filled only by the LookFor branch, from the second element of the result tuple. Both times
    /// are converted with Str2Int and then widened to long.
    /// </summary>
    long m_LookFor_GoHome = 0;
    public long m_LookFor_CostTime = 0;
    public ErlArray LookForDetailArray;
    #endregion

    #region 攻击防御城墙
    /// <summary>
    /// The remaining/maximum pair, read only for AttackCityWall. The defender soldier properties
    /// return these values instead of soldier sums.
    /// </summary>
    int m_WallRemainHp = 0;
    int m_WallMaxHp = 0;
    #endregion

    #region 攻击守护要塞
    /// <summary>
    /// Read for AttackStationValue and StationBuildingDefence, and used by the defender soldier
    /// properties the same way as the wall pair.
    /// </summary>
    private int m_StationRemainValue = 0;
    private int m_StationMaxValue = 0;
    #endregion

    #region 关卡
    /// <summary>
    /// Config key for the building. A value of 0 means none, and BuildingName and BuildingIcon test
    /// for it before any lookup. The public resource branches reuse it as a MapResourseConfig key.
    /// </summary>
    private long BuildingSid = 0;
    private int BuildingLv = 0;
    /// <summary>
    /// LostBuildingValue and BuildingValue are read by BuildingPlayerDefence and
    /// AttackBuildingValue, which store the pair at different positions.
    /// </summary>
    public int LostBuildingValue = 0;
    public int BuildingValue = 0;
    /// <summary>
    /// Raw text. Formatting is added when it is read through BuildingSociatyName.
    /// </summary>
    private string m_buildingSociatyName;
    public int BuildingCountry = 0;
    #endregion
    /// <summary>
    /// Decodes one report. Slot 0 holds the type code, and the matching branch reads the remaining
    /// slots. mailData is read only in the AttackMapEventValue branch. A missing slot or an element
    /// of the wrong kind throws from the index or the cast, and fields set before that point keep
    /// their new values.
    /// </summary>
    public void InitBattleData(long uid, ErlArray erlArray, MailData mailData)
    {
        this.Uid = uid;
        // The code arrives as text and is converted with Str2Int before the cast. An integer with
        // no matching enum member still casts, then matches no branch, so only Uid and BattleType
        // change.
        this.BattleType = (GameBattleType)GameUtils.Str2Int(erlArray.Value[0].getValueString());
        // These types need nothing beyond the shared layout.
        if (this.BattleType == GameBattleType.AttackPlayer
                || this.BattleType == GameBattleType.PlayerDefense
                || this.BattleType == GameBattleType.AllyDefense
                || this.BattleType == GameBattleType.AttackPlayerAlly
                || this.BattleType == GameBattleType.AttackStationPlayer
                || this.BattleType == GameBattleType.StationPlayerDefence
                || this.BattleType == GameBattleType.AttackStationAlly
                || this.BattleType == GameBattleType.StationAllyDefence
                || this.BattleType == GameBattleType.AttackScoutFriend
                || this.BattleType == GameBattleType.DefensScoutFriend
                || this.BattleType == GameBattleType.DefensScout)
        {
            //战斗数据
            this.UnilInitData(erlArray);

        }
        else if (GameBattleType.AttackResourcePlayer == this.BattleType
             || GameBattleType.ResourcePlayerDefense == this.BattleType)
        {
            this.UnilInitData(erlArray);  
            //目标配置
            ErlArray DefenseArray = (ErlArray)erlArray.Value[2];
            // 7 is the first position after the seven common fields that UnilInitData reads.
            int defenseIndex = 7;
            long defenseUid = GameUtils.Str2Long(DefenseArray.Value[defenseIndex++].getValueString());
            MapResourseConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(defenseUid);

        }
        else if(GameBattleType.AttackWildMonster == this.BattleType
            || GameBattleType.AttackResourceMonster == this.BattleType
            || this.BattleType == GameBattleType.AttackNanman)
        {
            this.UnilInitData(erlArray);
            ErlArray defenseArray = (ErlArray)erlArray.Value[2];
            int defenseIndex = 7;
            long defenseSid = GameUtils.Str2Long(defenseArray.Value[defenseIndex++].getValueString());
            // Monster targets get a placeholder with Uid 0, named and levelled from
            // MapMonsterConfig. It is appended after the defenders UnilInitData has already added.
            if (GameBattleType.AttackWildMonster == this.BattleType || this.BattleType == GameBattleType.AttackNanman)
            {
                MapMonsterConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(defenseSid);
                RoleBaseInfo baseInfo = new RoleBaseInfo();
                baseInfo.Uid = 0;
                baseInfo.Name = config.name;
                baseInfo.Level = config.Lv;
                this.DefenderBaseInfoList.Add(baseInfo);
                if (this.BattleType == GameBattleType.AttackNanman)
                {
                    // The Nanman count follows the sid, which is why defenseIndex was
                    // post-incremented.
                    this.NanmanTimes = GameUtils.Str2Int(defenseArray.Value[defenseIndex++].getValueString());
                }
            }
            else if (GameBattleType.AttackResourceMonster == this.BattleType)
            {
                MapResourseConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(defenseSid);
                RoleBaseInfo baseInfo = new RoleBaseInfo();
                baseInfo.Uid = 0;
                // The resource name is passed through Lang.get with the key BattleReport_Name_2
                // instead of being used directly.
                baseInfo.Name = Lang.get("BattleReport_Name_2", config.name);
                baseInfo.Level = config.Lv;
                this.DefenderBaseInfoList.Add(baseInfo);
            }

        }
        else if (GameBattleType.Investigation == this.BattleType)
        {
            //侦察
            ErlArray AttackErlArray = (ErlArray)erlArray.Value[1];
            // Investigation reports use their own layout: attacker at 1, defender list at 2,
            // battle data at 4, point at 6 and send time at 7. No damage is parsed, so the damage
            // lists keep their earlier contents.
            this.AttackerBaseInfo = ParseRoleBaseInfo(AttackErlArray);
            this.DefenderBaseInfoList.Clear();
            ErlArray DefenseErlArray = (ErlArray)erlArray.Value[2];
            for (int i = 0; i < DefenseErlArray.Value.Length; i++)
            {
                ErlArray Item = (ErlArray)DefenseErlArray.Value[i];
                RoleBaseInfo baseInfo = this.ParseRoleBaseInfo(Item);
                this.DefenderBaseInfoList.Add(baseInfo);
            }
            //战斗数据
            ErlArray BefIvestigationed = (ErlArray)erlArray.Value[3];
            this.m_BattleData.Init((ErlArray)erlArray.Value[4]);

            //战斗结果
            ErlArray BefIvestigatieed = (ErlArray)erlArray.Value[5];
            this.PointInt = MapUtils.StrToUV(erlArray.Value[6].getValueString());
            this.SendTime = GameUtils.Str2Long(erlArray.Value[7].getValueString());
        }
        else if(GameBattleType.Collection == this.BattleType)
        {
            //资源采集
            long config_sid = GameUtils.Str2Long(erlArray.Value[1].getValueString());
            MapResourseConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(config_sid);
            this.PointInt = MapUtils.StrToUV(erlArray.Value[2].getValueString());
            this.SendTime = GameUtils.Str2Long(erlArray.Value[3].getValueString());
            this.Award = (ErlArray)erlArray.Value[4];
        }
        else if (GameBattleType.InvestigatieResourceInfo == this.BattleType)
        {
            //侦察资源点
            ErlArray AttackErlArray = (ErlArray)erlArray.Value[1];
            // Same layout as Investigation, plus a resource config sid at slot 8.
            this.AttackerBaseInfo = ParseRoleBaseInfo(AttackErlArray);
            this.DefenderBaseInfoList.Clear();
            ErlArray DefenseErlArray = (ErlArray)erlArray.Value[2];
            for (int i = 0; i < DefenseErlArray.Value.Length; i++)
            {
                ErlArray Item = (ErlArray)DefenseErlArray.Value[i];
                RoleBaseInfo baseInfo = this.ParseRoleBaseInfo(Item);
                this.DefenderBaseInfoList.Add(baseInfo);
            }
            //战斗数据
            ErlArray BefIvestigationed = (ErlArray)erlArray.Value[3];
            this.m_BattleData.Init((ErlArray)erlArray.Value[4]);

            //战斗结果
            ErlArray BefIvestigatieed = (ErlArray)erlArray.Value[5];
            this.PointInt = MapUtils.StrToUV(erlArray.Value[6].getValueString());
            this.SendTime = GameUtils.Str2Long(erlArray.Value[7].getValueString());
            //资源
            long ConfigSid = GameUtils.Str2Long(erlArray.Value[8].getValueString());
            MapResourseConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(ConfigSid);
            
        }
        else if (this.BattleType == GameBattleType.AttackCityPlayer
                || this.BattleType == GameBattleType.CityPlayerDefense
                || this.BattleType == GameBattleType.CityPlayerPointDefense)
        {
            this.UnilInitData(erlArray);
            ErlArray DefenseArray = (ErlArray)erlArray.Value[2];
            int defenseIndex = 7;
            // Position 7 holds the town sid and the city level.
            ErlArray BefInfo = (ErlArray)DefenseArray.Value[defenseIndex++];
            long AreaTownSid = GameUtils.Str2Long(BefInfo.Value[0].getValueString());
            int cityLv = GameUtils.Str2Int(BefInfo.Value[1].getValueString());
            MapAreaTownConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(AreaTownSid);         
        }
        else if (GameBattleType.AttackCityWall == this.BattleType)
        {
            //战斗数据
            this.m_BattleData.Init((ErlArray)erlArray.Value[1]);

            ErlArray resultBefs = (ErlArray)erlArray.Value[2];
            // City wall reports skip UnilInitData. The result tuple holds attacker, wall HP pair,
            // result, damage, point, time, award and city info, with no defender list, and i walks
            // these positions in that order.
            int i = 0;

            //攻击方信息
            ErlArray AttackBefs = (ErlArray)resultBefs.Value[i++];
            this.AttackerBaseInfo = ParseRoleBaseInfo(AttackBefs);

            //城墙血量
            ErlArray WallBefs = (ErlArray)resultBefs.Value[i++];
            // Position 0 is the remaining HP and position 1 the maximum.
            this.m_WallRemainHp = GameUtils.Str2Int(WallBefs.Value[0].getValueString());
            this.m_WallMaxHp = GameUtils.Str2Int(WallBefs.Value[1].getValueString());

            //战斗结果
            this.Result = GameUtils.Str2Int(resultBefs.Value[i++].getValueString());

            //伤害数据
            ErlArray _BattleDamageArray = (ErlArray)resultBefs.Value[i++];
            this.ParseBattleDamage(_BattleDamageArray);

            //目标信息
            this.PointInt = MapUtils.StrToUV(resultBefs.Value[i++].getValueString());
            this.SendTime = GameUtils.Str2Long(resultBefs.Value[i++].getValueString());
            //资源
            this.Award = (ErlArray)resultBefs.Value[i++];
            //城名
            ErlArray cityNameInfo = (ErlArray)resultBefs.Value[i++];
            long AreaTownSid = GameUtils.Str2Long(cityNameInfo.Value[0].getValueString());
            int cityLv = GameUtils.Str2Int(cityNameInfo.Value[1].getValueString());

            MapAreaTownConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(AreaTownSid);
            // The city becomes the defender record. OtherSid keeps the town sid, and the level
            // comes from the report rather than the config.
            RoleBaseInfo baseInfo = new RoleBaseInfo();
            baseInfo.Uid = 0;
            baseInfo.Name = config.name;
            baseInfo.Level = cityLv;
            baseInfo.OtherSid = AreaTownSid;
            this.DefenderBaseInfoList.Add(baseInfo);
        }
        else if (GameBattleType.AttackCityMonster == this.BattleType)
        {
            this.UnilInitData(erlArray);
            ErlArray DefenseArray = (ErlArray)erlArray.Value[2];
            int defenseIndex = 7;
            ErlArray BefInfo = (ErlArray)DefenseArray.Value[defenseIndex++];
            long AreaTownSid = GameUtils.Str2Long(BefInfo.Value[0].getValueString());
            int cityLv = GameUtils.Str2Int(BefInfo.Value[1].getValueString());

            // UnilInitData filled the list from the report, but it is cleared here so the town
            // placeholder is the only entry and sits at index 0.
            this.DefenderBaseInfoList.Clear();
            MapAreaTownConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(AreaTownSid);
            RoleBaseInfo baseInfo = new RoleBaseInfo();
            baseInfo.Uid = 0;
            baseInfo.Name = Lang.get("BattleReport_Name_3", config.name);
            baseInfo.Level = cityLv;
            this.DefenderBaseInfoList.Add(baseInfo);
        }
        else if (GameBattleType.NpcAttackCityPlayer == this.BattleType)
        {
            //战斗数据
            this.m_BattleData.Init((ErlArray)erlArray.Value[1]);

            ErlArray resultBefs = (ErlArray)erlArray.Value[2];
            int i = 0;

            //防守方信息
            this.DefenderBaseInfoList.Clear();
            // The defender record is at position 0 and position 1 is skipped. Result, damage,
            // point, time, award and city info follow. The NPC town becomes the attacker.
            ErlArray DefenseErlArray = (ErlArray)resultBefs.Value[i++];
            this.DefenderBaseInfoList.Add(this.ParseRoleBaseInfo(DefenseErlArray));

            // Skips position 1, so the result is read from position 2.
            i++;
           
            //战斗结果
            this.Result = GameUtils.Str2Int(resultBefs.Value[i++].getValueString());

            //伤害数据
            ErlArray _BattleDamageArray = (ErlArray)resultBefs.Value[i++];
            this.ParseBattleDamage(_BattleDamageArray);

            //目标信息
            this.PointInt = MapUtils.StrToUV(resultBefs.Value[i++].getValueString());
            this.SendTime = GameUtils.Str2Long(resultBefs.Value[i++].getValueString());
            //资源
            this.Award = (ErlArray)resultBefs.Value[i++];
            //城名
            ErlArray cityNameInfo = (ErlArray)resultBefs.Value[i++];
            long AreaTownSid = GameUtils.Str2Long(cityNameInfo.Value[0].getValueString());
            int cityLv = GameUtils.Str2Int(cityNameInfo.Value[1].getValueString());
            MapAreaTownConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(AreaTownSid);
            RoleBaseInfo baseInfo = new RoleBaseInfo();
            baseInfo.Uid = 0;
            baseInfo.Name = Lang.get("BattleReport_Name_3", config.name);
            baseInfo.Level = cityLv;
            this.AttackerBaseInfo = baseInfo;
        }
        else if (this.BattleType == GameBattleType.MapEventAttackPlayer)
        {
            this.UnilInitData(erlArray);
            this.DefenderBaseInfoList.Clear();
            // The defender is named from a MapBuildingConfig whose key is stored as text in
            // GlobalConfig entry 68. int.Parse throws FormatException if that text is not an
            // integer.
            int max = int.Parse(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(68).value);
            MapBuildingConfig resdGlobalConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(max);
            RoleBaseInfo baseInfo = new RoleBaseInfo();
            baseInfo.Uid = 0;
            baseInfo.Name = resdGlobalConfig.name;
            this.DefenderBaseInfoList.Add(baseInfo);
        }
        else if (this.BattleType == GameBattleType.AttackMapEventValue)
        {
            this.UnilInitData(erlArray);
            // This is the only branch that uses mailData. The building sid and level come from
            // mailData.m_defenserInfo, so a null mailData throws here.
            MapBuildingConfig resdGlobalConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(mailData.m_defenserInfo.BuildingSid);
            RoleBaseInfo baseInfo = new RoleBaseInfo();
            baseInfo.Uid = 0;
            baseInfo.Name = resdGlobalConfig.name;
            baseInfo.Level = mailData.m_defenserInfo.BuildingLv;
            this.DefenderBaseInfoList.Add(baseInfo);
        }
        else if (GameBattleType.LookFor == this.BattleType)
        {
            //战斗数据
            this.m_BattleData.Init((ErlArray)erlArray.Value[1]);

            ErlArray resultBefs = (ErlArray)erlArray.Value[2];
            int i = 0;

            //攻击方信息
            ErlArray AttackBefs = (ErlArray)resultBefs.Value[i++];

            //侦查额外信息
            this.AttackerBaseInfo = ParseRoleBaseInfo(AttackBefs);
            // Position 1 holds the go-home time, the cost time and the detail array, which are
            // stored in the LookFor fields.
            ErlArray GoBackTimeBefs = (ErlArray)resultBefs.Value[i++];
            this.m_LookFor_GoHome = GameUtils.Str2Int(GoBackTimeBefs.Value[0].getValueString());
            this.m_LookFor_CostTime = GameUtils.Str2Int(GoBackTimeBefs.Value[1].getValueString());
            this.LookForDetailArray = (ErlArray)GoBackTimeBefs.Value[2];

            //战斗结果
            this.Result = GameUtils.Str2Int( resultBefs.Value[i++].getValueString());

            //伤害数据
            ErlArray _BattleDamageArray = (ErlArray)resultBefs.Value[i++];
            this.ParseBattleDamage(_BattleDamageArray);

            //目标信息
            this.PointInt = MapUtils.StrToUV(resultBefs.Value[i++].getValueString());
            this.SendTime = GameUtils.Str2Long(resultBefs.Value[i++].getValueString());
            //资源
            this.Award = (ErlArray)resultBefs.Value[i++];
            //城名
            ErlArray cityNameInfo = (ErlArray)resultBefs.Value[i++];
            long AreaTownSid = GameUtils.Str2Long(cityNameInfo.Value[0].getValueString());
            int cityLv = GameUtils.Str2Int(cityNameInfo.Value[1].getValueString());

        }
        else if (this.BattleType == GameBattleType.AttackStationValue || this.BattleType == GameBattleType.StationBuildingDefence)
        {
            this.UnilInitData(erlArray);
            ErlArray DefenseArray = (ErlArray)erlArray.Value[2];
            int defenseIndex = 7;
            // Position 7 holds the remaining and maximum station values, in that order.
            ErlArray BefInfo = (ErlArray)DefenseArray.Value[defenseIndex++];
            this.m_StationRemainValue = GameUtils.Str2Int(BefInfo.Value[0].getValueString());
            this.m_StationMaxValue = GameUtils.Str2Int(BefInfo.Value[1].getValueString());
        }
        else if (this.BattleType == GameBattleType.AttackBuildingPlayer)
        {
            this.UnilInitData(erlArray);
            ErlArray DefenseArray = (ErlArray)erlArray.Value[2];
            int defenseIndex = 7;
            // Position 7 holds the building sid and level.
            ErlArray BefInfo = (ErlArray)DefenseArray.Value[defenseIndex++];

            this.BuildingSid = GameUtils.Str2Long(BefInfo.Value[0].getValueString());
            this.BuildingLv = GameUtils.Str2Int(BefInfo.Value[1].getValueString());
        }
        else if (this.BattleType == GameBattleType.BuildingPlayerDefence)
        {
            this.UnilInitData(erlArray);
            ErlArray DefenseArray = (ErlArray)erlArray.Value[2];
            int defenseIndex = 7;
            // Position 7 holds the sid, the level and, at position 2, a pair of lost and total
            // building value.
            ErlArray BefInfo = (ErlArray)DefenseArray.Value[defenseIndex++];

            this.BuildingSid = GameUtils.Str2Long(BefInfo.Value[0].getValueString());
            this.BuildingLv = GameUtils.Str2Int(BefInfo.Value[1].getValueString());

            ErlArray _ConsumeArray = (ErlArray)BefInfo.Value[2];
            this.LostBuildingValue = GameUtils.Str2Int(_ConsumeArray.Value[0].getValueString());
            this.BuildingValue = GameUtils.Str2Int(_ConsumeArray.Value[1].getValueString());
        }
        else if (this.BattleType == GameBattleType.AttackBuildingValue)
        {
            this.UnilInitData(erlArray);
            ErlArray _DefenderErlArray = (ErlArray)erlArray.Value[2];
            int _DefenderIndex = 7;
            // The order differs from BuildingPlayerDefence. The lost/total pair comes first, then
            // sid, level, sociaty name and country.
            ErlArray _BefInfoErlArray = (ErlArray)_DefenderErlArray.Value[_DefenderIndex++];
            ErlArray _ExtraErlArray = (ErlArray)_BefInfoErlArray.Value[0];
            this.LostBuildingValue = GameUtils.Str2Int(_ExtraErlArray.Value[0].getValueString());
            this.BuildingValue = GameUtils.Str2Int(_ExtraErlArray.Value[1].getValueString());
            this.BuildingSid = GameUtils.Str2Long(_BefInfoErlArray.Value[1].getValueString());
            this.BuildingLv = GameUtils.Str2Int(_BefInfoErlArray.Value[2].getValueString());
            // Stored raw. BuildingSociatyName adds the parentheses and color when read.
            this.m_buildingSociatyName = _BefInfoErlArray.Value[3].getValueString();
            this.BuildingCountry = GameUtils.Str2Int(_BefInfoErlArray.Value[4].getValueString());
        }
        else if (this.BattleType == GameBattleType.Tower)
        {
            this.UnilInitData(erlArray);
            ErlArray _DefenderErlArray = (ErlArray)erlArray.Value[2];
            int _DefenderIndex = 7;
            // Position 7 holds the sid and an inner pair of sociaty name and country. No level is
            // read, so BuildingLv keeps its previous value.
            ErlArray _BefInfoErlArray = (ErlArray)_DefenderErlArray.Value[_DefenderIndex++];
            this.BuildingSid = GameUtils.Str2Long(_BefInfoErlArray.Value[0].getValueString());
            ErlArray _ExtraInfoErlArray = (ErlArray)_BefInfoErlArray.Value[1];
            this.m_buildingSociatyName = _ExtraInfoErlArray.Value[0].getValueString();
            this.BuildingCountry = GameUtils.Str2Int(_ExtraInfoErlArray.Value[1].getValueString());
          
        }
        else if (GameBattleType.AttackPublicResource == this.BattleType
            || GameBattleType.DefencePublicResource == this.BattleType
            || GameBattleType.AttackCrossServerResource == this.BattleType
            || GameBattleType.DefenceCrossServerResource == this.BattleType
            || GameBattleType.AttackPublicResourceMonster == this.BattleType)
        {
            this.UnilInitData(erlArray);
            ErlArray _DefenderErlArray = (ErlArray)erlArray.Value[2];
            int _DefenderIndex = 7;
            // Uses int.Parse rather than Str2Long. A non-integer sid throws FormatException, and a
            // value outside int range throws OverflowException.
            this.BuildingSid = int.Parse(_DefenderErlArray.Value[_DefenderIndex++].getValueString());
            // A placeholder named from MapResourseConfig is added only when the report listed no
            // defenders and the type is DefencePublicResource or AttackPublicResourceMonster.
            // Otherwise the parsed defenders stay.
            if (this.DefenderBaseInfoList.Count <= 0 && (GameBattleType.DefencePublicResource == BattleType || GameBattleType.AttackPublicResourceMonster == BattleType))
            {
                MapResourseConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(this.BuildingSid);
                RoleBaseInfo baseInfo = new RoleBaseInfo();
                baseInfo.Uid = 0;
                baseInfo.Name = config.name;
                baseInfo.Level = config.Lv;
                this.DefenderBaseInfoList.Add(baseInfo);
            }
        }
        else if (this.BattleType == GameBattleType.AttackMapEventNpc)
        {
            //战斗数据
            this.UnilInitData(erlArray);
            this.DefenderBaseInfoList.Clear();
            // Same GlobalConfig lookup as MapEventAttackPlayer, but the name goes through Lang.get
            // with BattleReport_Name_2.
            int max = int.Parse(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(68).value);
            MapBuildingConfig resdGlobalConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(max);
            RoleBaseInfo baseInfo = new RoleBaseInfo();
            baseInfo.Uid = 0;
            baseInfo.Name = Lang.get("BattleReport_Name_2", resdGlobalConfig.name);
            this.DefenderBaseInfoList.Add(baseInfo);
        }
            
    }

    /// <summary>
    /// 战斗：统一初始化接口
    /// </summary>
    /// <param name="erlArray"></param>
    private void UnilInitData(ErlArray erlArray)
    {
        //战斗数据
        this.m_BattleData.Init((ErlArray)erlArray.Value[1]);

        ErlArray resultBefs = (ErlArray)erlArray.Value[2];
        // Shared result layout: 0 attacker, 1 defender list, 2 result, 3 damage, 4 point, 5 send
        // time, 6 award. Callers read type-specific data from position 7 onward.
        int i = 0;

        //攻击方信息
        ErlArray AttackBefs = (ErlArray)resultBefs.Value[i++];
        this.AttackerBaseInfo = ParseRoleBaseInfo(AttackBefs);

        //防守方信息
        this.DefenderBaseInfoList.Clear();
        ErlArray DefenseBefs = (ErlArray)resultBefs.Value[i++];
        for (int j = 0; j < DefenseBefs.Value.Length; j++)
        {
            ErlArray DefenseErlArray = (ErlArray)DefenseBefs.Value[j];
            RoleBaseInfo defenerBaseInfo = this.ParseRoleBaseInfo(DefenseErlArray);
            this.DefenderBaseInfoList.Add(defenerBaseInfo);
        }

        //战斗结果
        this.Result = GameUtils.Str2Int(resultBefs.Value[i++].getValueString());

        //伤害数据
        ErlArray _BattleDamageArray = (ErlArray)resultBefs.Value[i++];
        // Replaces the contents of both damage lists.
        this.ParseBattleDamage(_BattleDamageArray);


        //目标信息
        this.PointInt = MapUtils.StrToUV(resultBefs.Value[i++].getValueString());
        this.SendTime = GameUtils.Str2Long(resultBefs.Value[i++].getValueString());

        //资源
        this.Award = (ErlArray)resultBefs.Value[i++];


    }

    /// <summary>
    /// Does no range check. An index is usable only if the lists a property reads
    /// (DefenderBaseInfoList, DefenseRoles and, when non-empty, both damage lists) have an element
    /// there. Otherwise the indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public void SetCurrentIndex(int index)
    {
        this.m_currentIndex = index;
    }

    #region 战斗数据获取方法
    /// <summary>
    /// Camp 0 searches AttackRoles, and camp 1 searches the DefenseRoles group at m_currentIndex.
    /// No list is chosen for other camp values. Returns the first role with the uid, or null when
    /// none matches.
    /// </summary>
    public BattleSystem.FightRoleData GetFightRoleDataByUid(long uid, int camp)
    {
        BattleSystem.FightRoleData fightRoleData = null;
        List<BattleSystem.FightRoleData> fightRoleDataList = null;
        if (camp == 0)
        {
            fightRoleDataList = this.AttackRoles;
        }
        else if (1 == camp)
        {
            fightRoleDataList = this.DefenseRoles;
        }
        for (int i = 0; i < fightRoleDataList.Count; i++)
        {
            if (fightRoleDataList[i].Uid.Equals(uid))
            {
                fightRoleData = fightRoleDataList[i];
                break;
            }
        }
        return fightRoleData;
    }
    public string GetHeroNameByUid(long uid, int camp)
    {
        BattleSystem.FightRoleData fightRoleData = GetFightRoleDataByUid(uid, camp);
        // Reads Name from the lookup result without a null check, so a uid that matches no role
        // throws NullReferenceException.
        return fightRoleData.Name;
    }

    #endregion

    #region 工具
    /// <summary>
    /// Static parser for a battlefield tuple. Position 0 is the atom battlefield, 1 the camp, 2 a
    /// list of fighter tuples and 4 an ordnance tuple. An empty input, or any other leading atom,
    /// gives an empty list. Each fighter gets the camp from position 1. The ordnance entry is
    /// appended after the fighters and its camp is not set here.
    /// </summary>
    public static List<BattleSystem.FightRoleData> GetFightRoleDataList(ErlArray RoleBattlefield)
    {
        List<BattleSystem.FightRoleData> fightRoleDataList = new List<BattleSystem.FightRoleData>();
        if (RoleBattlefield.Value.Length.Equals(0))
        {
            return fightRoleDataList;
        }
        string RoleBattlefieldAtom = YKUtils.GetAtom(RoleBattlefield.Value, 0);
        ErlArray Role = RoleBattlefield;
        if (YKUtils.GetAtom(Role.Value, 0) == "battlefield")
        {
            int camp = YKUtils.GetInt(Role.Value, 1);

            ErlList heroListErlArray = YKUtils.GetErlList(Role.Value, 2);
            for (int i = 0; i < heroListErlArray.Value.Length; i++)
            {
                ErlArray detailErlArray = YKUtils.GetErlArray(heroListErlArray.Value, i);
                // Entries whose first atom is not fighter are skipped without error.
                if (YKUtils.GetAtom(detailErlArray.Value, 0) == "fighter")
                {
                    BattleSystem.FightRoleData fightRoleData = new BattleSystem.FightRoleData();
                    fightRoleData.Init(detailErlArray);
                    fightRoleData.Camp = camp;
                    fightRoleDataList.Add(fightRoleData);
                }
            }

            ErlList condeciation_list = YKUtils.GetErlList(Role.Value, 3);


            ErlArray ordnanceErlArray = YKUtils.GetErlArray(Role.Value, 4);
            // An empty ordnance tuple adds nothing. A non-empty one is added only when its first
            // atom is ordnance.
            if (ordnanceErlArray.Value.Length != 0)
            {
                if (YKUtils.GetAtom(ordnanceErlArray.Value, 0) == "ordnance")
                {
                    BattleSystem.OrdnanceData ordnanceData = new BattleSystem.OrdnanceData();
                    ordnanceData.Init(ordnanceErlArray);
                    fightRoleDataList.Add(ordnanceData);
                }
            }
        }
        return fightRoleDataList;

    }
    #endregion

    /// <summary>
    /// MemberwiseClone copies fields shallowly. The lists, BattleData, AttackerBaseInfo and Award
    /// are shared with the original, while m_currentIndex and the value fields are separate.
    /// ParseBattleDamage on either copy therefore clears damage lists that both see.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #region 数据结构
    /// <summary>
    /// Placeholders built from configs set only Uid, Name and sometimes Level, leaving Country, the
    /// sociaty fields and Point at their defaults.
    /// </summary>
    public class RoleBaseInfo
    {
        public long Uid = 0;
        public string Name;
        public int Level = 0;
        public int Country = 0;
        public long SociatyUid = 0;
        public string SociatyName;
        public int SociatyIcon = 0;
        /// <summary>
        /// Set only for the city wall defender, to the town sid.
        /// </summary>
        public long OtherSid = 0;
        public Vector2 Point = new Vector2(0,0);
    }
    /// <summary>
    /// One unit's losses in one wave. Uid is matched against FightRoleData.Uid when the after
    /// counts are computed.
    /// </summary>
    public class BattleDamage
    {
        public long Uid = 0;
        public int DeadCount = 0;
        public int HurtCount = 0;
        /// <summary>
        /// After parsing this holds the hash code of the SoldierType decoded from the weapon key,
        /// not the raw key. WeaponLevel comes from the same key.
        /// </summary>
        public long WeaponSid = 0;
        public int WeaponLevel = 0;
        /// <summary>
        /// BrokenWeaponCount and NeedToCabeWeaponCount are both subtracted from WeaponNum by
        /// GetWeaponCountAfter.
        /// </summary>
        public int BrokenWeaponCount = 0;
        public int NeedToCabeWeaponCount = 0;
    }

    public enum EFightType
    {
        Attack,
        Defence,
        end,
    }
    #endregion


    #region 工具方法

    /// <summary>
    /// Reads nine fields in fixed order: uid, name, a group id read only to move past it, level,
    /// country, sociaty uid, sociaty name, sociaty icon and point. An empty tuple returns null, and
    /// a non-empty tuple with fewer fields throws.
    /// </summary>
    RoleBaseInfo ParseRoleBaseInfo(ErlArray erlArray)
    {
        if (erlArray.Value.Length == 0)
        {
            return null;
        }
        int j = 0;
        RoleBaseInfo baseInfo = new RoleBaseInfo();
        baseInfo.Uid = GameUtils.Str2Long(erlArray.Value[j++].getValueString());
        baseInfo.Name = erlArray.Value[j++].getValueString();
        long groupId = GameUtils.Str2Long(erlArray.Value[j++].getValueString());
        baseInfo.Level = GameUtils.Str2Int(erlArray.Value[j++].getValueString());
        baseInfo.Country = GameUtils.Str2Int(erlArray.Value[j++].getValueString());
        baseInfo.SociatyUid = GameUtils.Str2Long(erlArray.Value[j++].getValueString());
        baseInfo.SociatyName = erlArray.Value[j++].getValueString();
        // A null or empty name becomes an empty string. Otherwise it is wrapped as (name) in a
        // fixed color, so later readers receive the formatted text.
        baseInfo.SociatyName = string.IsNullOrEmpty(baseInfo.SociatyName) ? "" : ColorTools.HandlerTextAddColor(new Color(129f / 255f, 203f / 255f, 1f), "(" + baseInfo.SociatyName + ")");
        baseInfo.SociatyIcon = GameUtils.Str2Int(erlArray.Value[j++].getValueString());
        baseInfo.Point = MapUtils.StrToUV(erlArray.Value[j++].getValueString());
        return baseInfo;
    }

    /// <summary>
    /// Each input element is one wave holding attacker entries and defender entries. Every wave
    /// adds exactly one inner list per side, so both outer lists end with the same length as the
    /// input.
    /// </summary>
    void ParseBattleDamage(ErlArray _BattleDamageArray)
    {
        // Clearing first makes repeated parsing replace the lists rather than append to them.
        this.m_AttackerBattleDamageList.Clear();
        this.m_DefenderBattleDamageList.Clear();
        for (int i = 0; i < _BattleDamageArray.Value.Length; i++)
        {
            List<BattleDamage> sub_AttackerBattleDamageList = new List<BattleDamage>();
            List<BattleDamage> sub_DefenderBattleDamageList = new List<BattleDamage>();
            ErlArray WaveBattleDamageArray = (ErlArray)_BattleDamageArray.Value[i];
            ErlArray AttackerBattleDamageArray = (ErlArray)WaveBattleDamageArray.Value[0];
            for (int j = 0; j < AttackerBattleDamageArray.Value.Length; j++)
            {
                int index = 0;
                ErlArray _DamageArray = (ErlArray)AttackerBattleDamageArray.Value[j];
                BattleDamage damage = new BattleDamage();
                damage.Uid = GameUtils.Str2Long(_DamageArray.Value[index++].getValueString());
                damage.DeadCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                damage.HurtCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                // An entry has either three fields (uid, dead, hurt) or more, adding weapon key,
                // broken count and NeedToCabe count. With only three, the weapon fields stay 0.
                if (_DamageArray.Value.Length > 3)
                {
                    damage.WeaponSid = GameUtils.Str2Long(_DamageArray.Value[index++].getValueString());
                    SoldierType type;
                    // The key is cast to int and split into soldier type and level. The level is
                    // written straight into damage.WeaponLevel.
                    WeaponModel.Inst.KeyConvertBack((int)damage.WeaponSid, out type, out damage.WeaponLevel);
                    damage.WeaponSid = type.GetHashCode();
                    damage.BrokenWeaponCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                    damage.NeedToCabeWeaponCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                }
                sub_AttackerBattleDamageList.Add(damage);
            }
            this.m_AttackerBattleDamageList.Add(sub_AttackerBattleDamageList);

            // Defender entries use the same field layout as attacker entries.
            ErlArray DefenderBattleDamageArray = (ErlArray)WaveBattleDamageArray.Value[1];
            for (int j = 0; j < DefenderBattleDamageArray.Value.Length; j++)
            {
                int index = 0;
                ErlArray _DamageArray = (ErlArray)DefenderBattleDamageArray.Value[j];
                BattleDamage damage = new BattleDamage();
                damage.Uid = GameUtils.Str2Long(_DamageArray.Value[index++].getValueString());
                damage.DeadCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                damage.HurtCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                if (_DamageArray.Value.Length > 3)
                {
                    damage.WeaponSid = GameUtils.Str2Long(_DamageArray.Value[index++].getValueString());
                    SoldierType type;
                    WeaponModel.Inst.KeyConvertBack((int)damage.WeaponSid, out type, out damage.WeaponLevel);
                    damage.WeaponSid = type.GetHashCode();
                    damage.BrokenWeaponCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                    damage.NeedToCabeWeaponCount = GameUtils.Str2Int(_DamageArray.Value[index++].getValueString());
                }
                sub_DefenderBattleDamageList.Add(damage);
            }
            this.m_DefenderBattleDamageList.Add(sub_DefenderBattleDamageList);

        }
    }

    /// <summary>
    /// Per-role version of the after counts. It starts from SoldierNum and subtracts hurt and dead
    /// from the first matching entry in the current wave only. Example: SoldierNum 1000 with
    /// HurtCount 120 and DeadCount 80 gives 800. No match, no damage, or a camp other than 0 or 1
    /// returns SoldierNum unchanged.
    /// </summary>
    public int GetSolderCountAfter(BattleSystem.FightRoleData fightRoleData)
    {
        int solderCount = fightRoleData.SoldierNum;
        if (fightRoleData.Camp == 0)
        {
            if (this.m_AttackerBattleDamageList.Count > 0)
            {
                List<BattleDamage> battleDamageList = m_AttackerBattleDamageList[m_currentIndex];
                for (int i = 0; i < battleDamageList.Count; i++)
                {
                    if (fightRoleData.Uid == battleDamageList[i].Uid)
                    {
                        solderCount = fightRoleData.SoldierNum - battleDamageList[i].HurtCount - battleDamageList[i].DeadCount;
                        break;
                    }
                }
            }
        }
        else if (1 == fightRoleData.Camp)
        {
            if (this.m_DefenderBattleDamageList.Count > 0)
            {
                List<BattleDamage> battleDamageList = m_DefenderBattleDamageList[m_currentIndex];
                for (int i = 0; i < battleDamageList.Count; i++)
                {
                    if (fightRoleData.Uid == battleDamageList[i].Uid)
                    {
                        solderCount = fightRoleData.SoldierNum - battleDamageList[i].HurtCount - battleDamageList[i].DeadCount;
                        break;
                    }
                }
            }
        }
        return solderCount;
    }
    /// <summary>
    /// Same search as GetSolderCountAfter, applied to WeaponNum, subtracting BrokenWeaponCount and
    /// NeedToCabeWeaponCount. Example: WeaponNum 50 with 5 broken and 3 NeedToCabe gives 42.
    /// Without a match it returns WeaponNum.
    /// </summary>
    public int GetWeaponCountAfter(BattleSystem.FightRoleData fightRoleData)
    {
        int weaponCount = fightRoleData.WeaponNum;
        if (fightRoleData.Camp == 0)
        {
            if (this.m_AttackerBattleDamageList.Count > 0)
            {
                List<BattleDamage> battleDamageList = m_AttackerBattleDamageList[m_currentIndex];
                for (int i = 0; i < battleDamageList.Count; i++)
                {
                    if (fightRoleData.Uid == battleDamageList[i].Uid)
                    {
                        weaponCount = fightRoleData.WeaponNum - battleDamageList[i].BrokenWeaponCount - battleDamageList[i].NeedToCabeWeaponCount;
                        break;
                    }
                }
            }
        }
        else if (1 == fightRoleData.Camp)
        {
            if (this.m_DefenderBattleDamageList.Count > 0)
            {
                List<BattleDamage> battleDamageList = m_DefenderBattleDamageList[m_currentIndex];
                for (int i = 0; i < battleDamageList.Count; i++)
                {
                    if (fightRoleData.Uid == battleDamageList[i].Uid)
                    {
                        weaponCount = fightRoleData.WeaponNum - battleDamageList[i].BrokenWeaponCount - battleDamageList[i].NeedToCabeWeaponCount;
                        break;
                    }
                }
            }
        }
        return weaponCount;
    }
    #endregion
}
