/*
 * Holds the setup for one battle, decoded from a server term tree built from ErlArray and ErlList
 * nodes, plus a small reflection helper for building IReflectionCreatable objects. BattleData.Init
 * walks keyed tuples and fills attacker and defender rosters, thirty-six skill lists and buff
 * lists. It delegates each fighter tuple to FightRoleData.Init and each ordnance tuple to
 * OrdnanceData.Init. Those two Init methods read fields by fixed tuple position, so the order of
 * fields in the server data is the contract these parsers depend on.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// T only constrains what may be built; Type may name T itself or any class assignable to it.
    /// ReflectionUtils.Create checks this when the object is built, not when this struct is
    /// constructed.
    /// </summary>
    public struct ReflectionData<T> where T : IReflectionCreatable
    {
        public Type Type;
        public object[] Args;
        public ReflectionData(Type type, params object[] args)
        {
            Type = type;
            Args = args;
        }
    }

    public static class ReflectionUtils
    {
        /// <summary>
        /// Builds typeof(T) through its parameterless constructor, then passes the arguments to
        /// SetData. Activator.CreateInstance throws MissingMethodException if no such constructor
        /// exists.
        /// </summary>
        public static T Create<T>(params object[] args) where T : IReflectionCreatable
        {
            T obj = (T)Activator.CreateInstance(typeof(T));
            obj.SetData(args);
            return obj;
        }
        public static T Create<T>(ReflectionData<T> data) where T : IReflectionCreatable
        {
            // A null Type also fails this check, because IsAssignableFrom(null) returns false, so
            // a default ReflectionData throws NotSupportedException here.
            if (!typeof(T).IsAssignableFrom(data.Type))
                throw new NotSupportedException("ReflectionData Type Error!");

            T obj = (T)Activator.CreateInstance(data.Type);
            obj.SetData(data.Args);
            return obj;
        }
    }

    public class BattleData
    {
        /// <summary>
        /// These four scalars keep their defaults when the matching key is absent from the data
        /// passed to Init.
        /// </summary>
        public int RandomSeed = 0;
        public bool IsCanManual = false;
        public int FightType = 0;
        public int BattleId = 0;

        public List<FightRoleData> AttackRoles = new List<FightRoleData>();
        /// <summary>
        /// Gets one inner list for each fight_enemy entry tagged battlefield.
        /// </summary>
        public List<List<FightRoleData>> DefenseRoles = new List<List<FightRoleData>>();
        public List<ThirtySixSkillData> AttackThirtySixSkills = new List<ThirtySixSkillData>();
        public List<ThirtySixSkillData> DefenseThirtySixSkills = new List<ThirtySixSkillData>();
        public List<long> AttackBuffList = new List<long>();
        /// <summary>
        /// Gets one inner list for every fight_enemy entry, including entries not tagged
        /// battlefield, which contribute an empty list.
        /// </summary>
        public List<List<long>> DefenseBuffList = new List<List<long>>();

        public int dataHash = 0;

        /// <summary>
        /// Each element of erlData is a tuple with a key atom at position 0 and its value at
        /// position 1. Unrecognised keys are ignored. Nothing is cleared first, so calling Init
        /// twice on one instance appends a second set of roles, skills and buffs, while the scalar
        /// fields are overwritten.
        /// </summary>
        public void Init(ErlArray erlData)
        {
            dataHash = erlData.GetHashCode();

            for (int i = 0; i < erlData.Value.Length; i++)
            {
                ErlArray erlData_item = YKUtils.GetErlArray(erlData.Value, i);
                string key = YKUtils.GetAtom(erlData_item.Value, 0);
                if (key == "seed")
                {
                    RandomSeed = YKUtils.GetInt(erlData_item.Value, 1);
                }
                if (key == "auto")
                {
                    // Only an auto value of 0 allows manual play; any other number sets
                    // IsCanManual to false.
                    IsCanManual = (YKUtils.GetInt(erlData_item.Value, 1) == 0);
                }
                if (key == "fight_role")
                {
                    ErlArray erlData_fight_role = YKUtils.GetErlArray(erlData_item.Value, 1);
                    // Battlefield tuple layout read below: 1 camp, 2 fighter list, 3 skill list, 4
                    // ordnance tuple, 5 power, 7 name, 8 rating level, 9 buff list.
                    if (YKUtils.GetAtom(erlData_fight_role.Value, 0) == "battlefield")
                    {
                        int camp = YKUtils.GetInt(erlData_fight_role.Value, 1);
                        int fightPower = YKUtils.GetInt(erlData_fight_role.Value, 5);
                        string fightName = YKUtils.GetString(erlData_fight_role.Value, 7) + BattleLang.get("BattleArmyName");
                        int fightLv = YKUtils.GetInt(erlData_fight_role.Value, 8);

                        ErlList erlData_fighters = YKUtils.GetErlList(erlData_fight_role.Value, 2);
                        for (int j = 0; j < erlData_fighters.Value.Length; j++)
                        {
                            ErlArray erlData_fighter = YKUtils.GetErlArray(erlData_fighters.Value, j);

                            // Entries whose tag is not fighter are skipped. The battlefield-level
                            // camp, level, name and power are written after Init, so they override
                            // anything Init set on those fields.
                            if (YKUtils.GetAtom(erlData_fighter.Value, 0) == "fighter")
                            {
                                FightRoleData info = new FightRoleData();
                                info.Init(erlData_fighter);
                                info.Camp = camp;
                                info.FightLv = fightLv;
                                info.FightName = fightName;
                                info.FightPower = fightPower;

                                AttackRoles.Add(info);
                            }
                        }

                        ErlList erlData_threeThreeSkills = YKUtils.GetErlList(erlData_fight_role.Value, 3);
                        for (int j = 0; j < erlData_threeThreeSkills.Value.Length; j++)
                        {
                            ErlArray erlData_threeThreeSkill = YKUtils.GetErlArray(erlData_threeThreeSkills.Value, j);
                            ThirtySixSkillData info = new ThirtySixSkillData();
                            // Empty skill tuples are dropped. The object allocated above is then
                            // simply discarded.
                            if (erlData_threeThreeSkill.Value.Length != 0)
                            {
                                info.BehaviorId = YKUtils.GetInt(erlData_threeThreeSkill.Value, 0);
                                info.Id = YKUtils.GetInt(erlData_threeThreeSkill.Value, 1);
                                info.Level = YKUtils.GetInt(erlData_threeThreeSkill.Value, 2);
                                AttackThirtySixSkills.Add(info);
                            }
                        }

                        ErlArray erlData_ordnance = YKUtils.GetErlArray(erlData_fight_role.Value, 4);
                        // The length test runs first, and && stops evaluation early, so GetAtom
                        // never reads position 0 of an empty tuple.
                        if (erlData_ordnance.Value.Length != 0 && YKUtils.GetAtom(erlData_ordnance.Value, 0) == "ordnance")
                        {
                            OrdnanceData odInfo = new OrdnanceData();
                            odInfo.Init(erlData_ordnance);
                            // The ordnance unit joins the same list as the fighters, after them,
                            // as an OrdnanceData.
                            AttackRoles.Add(odInfo);
                        }

                        ErlArray erlData_buffList = YKUtils.GetErlArray(erlData_fight_role.Value, 9);
                        for (int j = 0; j < erlData_buffList.Value.Length; j++)
                        {
                            // Each buff id is read as int and widened to long for the list.
                            AttackBuffList.Add(YKUtils.GetInt(erlData_buffList.Value, j));
                        }
                    }
                }
                if (key == "fight_enemy")
                {
                    ErlList erlData_fight_enemy = YKUtils.GetErlList(erlData_item.Value, 1);
                    for (int j = 0; j < erlData_fight_enemy.Value.Length; j++)
                    {
                        ErlArray erlData_fight_enemy_j = YKUtils.GetErlArray(erlData_fight_enemy.Value, j);
                        List<long> buffList = new List<long>();
                        if (YKUtils.GetAtom(erlData_fight_enemy_j.Value, 0) == "battlefield")
                        {
                            List<FightRoleData> defenseRoles = new List<FightRoleData>();
                            // The list is registered before it is filled. It is the same object,
                            // so the fighters and ordnance added below still appear in
                            // DefenseRoles.
                            DefenseRoles.Add(defenseRoles);

                            int camp = YKUtils.GetInt(erlData_fight_enemy_j.Value, 1);
                            int fightPower = YKUtils.GetInt(erlData_fight_enemy_j.Value, 5);
                            string fightName = YKUtils.GetString(erlData_fight_enemy_j.Value, 7) + BattleLang.get("BattleArmyName");
                            int fightLv = YKUtils.GetInt(erlData_fight_enemy_j.Value, 8);

                            ErlList erlData_fighters = YKUtils.GetErlList(erlData_fight_enemy_j.Value, 2);
                            for (int k = 0; k < erlData_fighters.Value.Length; k++)
                            {
                                ErlArray erlData_fighter = YKUtils.GetErlArray(erlData_fighters.Value, k);

                                if (YKUtils.GetAtom(erlData_fighter.Value, 0) == "fighter")
                                {
                                    FightRoleData info = new FightRoleData();
                                    info.Init(erlData_fighter);
                                    info.Camp = camp;
                                    info.FightLv = fightLv;
                                    info.FightName = fightName;
                                    info.FightPower = fightPower;
                                    defenseRoles.Add(info);
                                }
                            }

                            
                            // Count is 1 only right after the first battlefield entry has been
                            // registered, so only that entry's skills are read. For example, with
                            // three battlefield entries, DefenseThirtySixSkills holds the first
                            // entry's skills only.
                            if(DefenseRoles.Count==1)
                            { 
                                ErlList erlData_threeThreeSkills = YKUtils.GetErlList(erlData_fight_enemy_j.Value, 3);
                                for (int k = 0; k < erlData_threeThreeSkills.Value.Length; k++)
                                {
                                    ErlArray erlData_threeThreeSkill = YKUtils.GetErlArray(erlData_threeThreeSkills.Value, k);
                                    ThirtySixSkillData info = new ThirtySixSkillData();
                                    if (erlData_threeThreeSkill.Value.Length != 0)
                                    {
                                        info.BehaviorId = YKUtils.GetInt(erlData_threeThreeSkill.Value, 0);
                                        info.Id = YKUtils.GetInt(erlData_threeThreeSkill.Value, 1);
                                        info.Level = YKUtils.GetInt(erlData_threeThreeSkill.Value, 2);
                                        DefenseThirtySixSkills.Add(info);
                                    }
                                }
                            }
                           
                            

                            ErlArray erlData_ordnance = YKUtils.GetErlArray(erlData_fight_enemy_j.Value, 4);
                            if (erlData_ordnance.Value.Length != 0 && YKUtils.GetAtom(erlData_ordnance.Value, 0) == "ordnance")
                            {
                                OrdnanceData odInfo = new OrdnanceData();
                                odInfo.Init(erlData_ordnance);
                                defenseRoles.Add(odInfo);
                            }

                            ErlArray erlData_buffList = YKUtils.GetErlArray(erlData_fight_enemy_j.Value, 9);
                            for (int k = 0; k < erlData_buffList.Value.Length; k++)
                            {
                                buffList.Add(YKUtils.GetInt(erlData_buffList.Value, k));
                            }
                        }
                        // This runs for every fight_enemy entry, so a non-battlefield entry still
                        // adds an empty buff list.
                        DefenseBuffList.Add(buffList);
                    }
                }
                if (key == "fight_type")
                {
                    FightType = YKUtils.GetInt(erlData_item.Value, 1);
                }
                if (key == "duplicate_sid")
                {
                    BattleId = YKUtils.GetInt(erlData_item.Value, 1);
                }
            }
        }
    }

    public class FightRoleData
    {
        public string FightName;    //复合名字
        public int FightLv;         //战斗评级
        public int FightPower;      //战斗力

        public int Sid;
        public long Uid;
        public int PositionIndex;

        public string Name;
        public int Level;
        public int SkillId;
        public int Camp;
        public int Stage;
        public int SoldierType;

        public int Power;
        public int Exp;
        public long Hp;
        public long MaxHp;
        public int MaxSoldierNum;
        public int Anger;

        public long Force;
        public long Brains;
        public long Govern;

        public long Attack;
        public long Defence;
        public int Hit;
        public int Dodge;
        public int Crit;
        public int Tenacity;

        public int SAttack;
        public int SDefence;
        public int DamageBonus;
        public int RemedyBonus;
        public int BearDamage;
        public int BearRemedy;
        public int DamageReduce;
        public int PhysicalAttackFactor;
        public int MagicAttackFactor;
        public int PhysicalAttackReduceFactor;
        public int MagicAttackReduceFactor;

        public int CardExp;

        public int OrdnanceDamage;
        public int OrdnanceDamageReduce;

        public int TreasureSid;
        public int TreasureLv;
        public int StarOrder;
        public int WeaponSid;
        public int WeaponNum;
        public int SoldierNum
        {
            get
            {
                // Hp * MaxSoldierNum is multiplied as long before the conversion to double, then
                // floored. For example, Hp 999, MaxHp 1000 and MaxSoldierNum 20 give 19980 / 1000
                // = 19.98, which floors to 19. A MaxHp of 0 makes the quotient non-finite before
                // the int cast.
                double num = (double)(Hp * MaxSoldierNum) / MaxHp;
                return (int)Math.Floor(num);
            }
        }
        public EFightUnitType UnitType
        {
            get
            {
                // Positions 0 through 5 are roles, 6 is ordnance and 7 is a wall. Anything else,
                // including negative values, is Unknown.
                if (PositionIndex >= 0 && PositionIndex < 6)
                {
                    return EFightUnitType.Role;
                }
                else if (6 == PositionIndex)
                {
                    return EFightUnitType.Ordnance;
                }
                else if (7 == PositionIndex)
                {
                    return EFightUnitType.Wall;
                }
                return EFightUnitType.Unknown;
            }
        }
        /// <summary>
        /// Reads a fighter tuple by fixed position; position 0 is the tag the caller already
        /// checked, and position 14 is not read. Hp, MaxHp and the five stats from Force to Defence
        /// are parsed from their string form with Int64.Parse. That call throws FormatException or
        /// OverflowException on bad text, and direct indexing throws if the tuple is too short.
        /// </summary>
        public virtual void Init(ErlArray erlData)
        {
            Sid = YKUtils.GetInt(erlData.Value, 1);
            Uid = YKUtils.GetLong(erlData.Value, 2);
            Name = YKUtils.GetString(erlData.Value, 3);
            Level = YKUtils.GetInt(erlData.Value, 4);
            Stage = YKUtils.GetInt(erlData.Value, 5);
            SoldierType = YKUtils.GetInt(erlData.Value, 6);
            SkillId = YKUtils.GetInt(erlData.Value, 7);
            PositionIndex = YKUtils.GetInt(erlData.Value, 8);
            Power = YKUtils.GetInt(erlData.Value, 9);
            Exp = YKUtils.GetInt(erlData.Value, 10);
            Hp = Int64.Parse(erlData.Value[11].getValueString());
            MaxHp = Int64.Parse(erlData.Value[12].getValueString());
            MaxSoldierNum = YKUtils.GetInt(erlData.Value, 13);
            Anger = YKUtils.GetInt(erlData.Value, 15);
            Force = Int64.Parse(erlData.Value[16].getValueString());
            Brains = Int64.Parse(erlData.Value[17].getValueString());
            Govern = Int64.Parse(erlData.Value[18].getValueString());
            Attack = Int64.Parse(erlData.Value[19].getValueString());
            Defence = Int64.Parse(erlData.Value[20].getValueString());
            Hit = YKUtils.GetInt(erlData.Value, 21);
            Dodge = YKUtils.GetInt(erlData.Value, 22);
            Crit = YKUtils.GetInt(erlData.Value, 23);
            Tenacity = YKUtils.GetInt(erlData.Value, 24);
            SAttack = YKUtils.GetInt(erlData.Value, 25);
            SDefence = YKUtils.GetInt(erlData.Value, 26);
            DamageBonus = YKUtils.GetInt(erlData.Value, 27);
            RemedyBonus = YKUtils.GetInt(erlData.Value, 28);
            BearDamage = YKUtils.GetInt(erlData.Value, 29);
            BearRemedy = YKUtils.GetInt(erlData.Value, 30);
            DamageReduce = YKUtils.GetInt(erlData.Value, 31);
            PhysicalAttackFactor = YKUtils.GetInt(erlData.Value, 32);
            MagicAttackFactor = YKUtils.GetInt(erlData.Value, 33);
            PhysicalAttackReduceFactor = YKUtils.GetInt(erlData.Value, 34);
            MagicAttackReduceFactor = YKUtils.GetInt(erlData.Value, 35);
            CardExp = YKUtils.GetInt(erlData.Value, 36);
            TreasureSid = YKUtils.GetInt(erlData.Value, 37);
            TreasureLv = YKUtils.GetInt(erlData.Value, 38);
            StarOrder = YKUtils.GetInt(erlData.Value, 39);
            WeaponSid = YKUtils.GetInt(erlData.Value, 40);
            WeaponNum = YKUtils.GetInt(erlData.Value, 41);
        }
    }

    public class OrdnanceData : FightRoleData
    {
        /// <summary>
        /// Reads the shorter ordnance tuple layout. Fields it never sets, such as Name and
        /// MaxSoldierNum, keep their defaults. With MaxSoldierNum 0, SoldierNum computes 0 / Hp = 0
        /// whenever Hp is positive.
        /// </summary>
        public override void Init(ErlArray erlData)
        {
            Sid = YKUtils.GetInt(erlData.Value, 1);
            Uid = 1;
            Level = YKUtils.GetInt(erlData.Value, 2);
            Attack = Int64.Parse(erlData.Value[3].getValueString());
            Defence = Int64.Parse(erlData.Value[4].getValueString());
            Hp = Int64.Parse(erlData.Value[5].getValueString());
            // MaxHp copies Hp, so an ordnance unit always starts at full health.
            MaxHp = Hp;
            // Hit is fixed at 10000, while Dodge, Crit and Tenacity are zero, instead of being
            // read from the tuple.
            Hit = 10000;
            Dodge = 0;
            Crit = 0;
            Tenacity = 0;
            DamageBonus = YKUtils.GetInt(erlData.Value, 6);
            RemedyBonus = YKUtils.GetInt(erlData.Value, 7);
            BearDamage = YKUtils.GetInt(erlData.Value, 8);
            BearRemedy = YKUtils.GetInt(erlData.Value, 9);
            DamageReduce = YKUtils.GetInt(erlData.Value, 10);
            PhysicalAttackFactor = YKUtils.GetInt(erlData.Value, 11);
            MagicAttackFactor = YKUtils.GetInt(erlData.Value, 12);
            PhysicalAttackReduceFactor = YKUtils.GetInt(erlData.Value, 13);
            MagicAttackReduceFactor = YKUtils.GetInt(erlData.Value, 14);
            OrdnanceDamage = YKUtils.GetInt(erlData.Value, 15);
            OrdnanceDamageReduce = YKUtils.GetInt(erlData.Value, 16);
            // Position 6 makes UnitType report Ordnance.
            PositionIndex = 6;
        }
    }

    /// <summary>
    /// Filled from positions 0, 1 and 2 of each non-empty skill tuple, in that field order.
    /// </summary>
    public class ThirtySixSkillData
    {
        public int BehaviorId;
        public int Id;
        public int Level;
    }
}
