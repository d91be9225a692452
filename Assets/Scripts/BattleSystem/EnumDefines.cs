/*
 * Enumerations and one interface that name the battle system's categories: thorns and vampire
 * triggers, target sorting, unit and arms kinds, behaviors, role properties and statuses. Enums
 * typed uint whose members are single bits are flag sets, combined with | and tested with &. The
 * other enums take implicit sequential values from 0, so inserting a member renumbers every member
 * after it.
 */
using System;

namespace BattleSystem
{
    public enum EThornsConditionType
    {
        Hurt,
        BeHurt
    }

    public enum EThornsRelationType
    {
        Enemy,
        Self,
        AllEnemy
    }

    public enum EVampireConditionType
    {
        Hurt,
        BeHurt,
        BeHit,
        AtkBeHit,
        BeCrit,
        AtkBeCrit,
        BeHitBySkill,
        SkillBeHit,
        BeCritBySkill,
        SkillBeCrit,
    }

    public enum ESortStyleType
    {
        Aggro,
        HP,
        HPCost,
        HPPercent,
        Random,
        Strength,
        Intellect,
        Leadership,
        Distance,
        Rage,
    }

    public enum ESortOrderType
    {
        HightToLow,
        LowToHight
    }

    public interface IReflectionCreatable
    {
        /// <summary>
        /// Fills an instance with arguments after construction; each implementer decides how many
        /// arguments it reads and in what order.
        /// </summary>
        void SetData(params object[] args);
    }

    public enum EFightUnitType
    {
        Role,
        Ordnance,
        Wall,
        /// <summary>
        /// The explicit value keeps Unknown apart from the sequential members, which are Role 0,
        /// Ordnance 1 and Wall 2.
        /// </summary>
        Unknown = 0xFFFFFF
    }

    public enum ERoleRelationType
    {
        Self,
        Allies,
        AlliesExceptSelf,
        All,
        AllExceptSelf,
        Enemy
    }

    public enum EAttackType
    {
        Attack,
        StrengthSkill,
        IntellectSkill,
        Armament,
    }

    /// <summary>
    /// The first four members match EAttackType in name and value, so one type can be mapped to the
    /// other by number; All is 4 and has no EAttackType counterpart.
    /// </summary>
    public enum EAttackInmunityType
    {
        Attack,
        StrengthSkill,
        IntellectSkill,
        Armament,
        All
    }

    public enum EBattleState
    {
        Run,
        Fight,
        Skill,
        Duel,
        Strategy,
    }

    public enum EBattleType
    {
        Level,
        BigMap,
        ResourcePoint,
        Player,
        Siege,
        Legion,
        Dummy,
        TUTORIAL,
        ArenaCounter,
        eReview,
        Trial,
        MultiTeamMode,
    }

    public enum EBattleRoleType
    {
        Chief,
        Troop
    }

    public enum EArmsType
    {
        None,
        Foot,
        Lancer,
        Rider,
        Archer,
        Ordnance,
        Strategist,
    }

    public enum EBehaviorType
    {
        Idle,
        Move,
        Stiff,
        Death,
        UncontrollableBehavior,
        Attack,
        AttackEx,
        Skill,
        SuperSkill,
        ExtendSkill,
    }

    /// <summary>
    /// Flag set for a role's position and kind, so one role can carry several bits; for example
    /// Near | Footman is 1 + 16 = 17.
    /// </summary>
    public enum ERolePosType : uint
    {
        None = 0,
        Near = 1 << 0,
        Far = 1 << 1,
        Other = 1 << 2,
        Wall = 1 << 3,
        /// <summary>
        /// All sets all 32 bits, so it overlaps every flag in this enum, including the ones
        /// declared after it.
        /// </summary>
        All = 0xFFFFFFFF,
        Footman = 1 << 4,
        Ordnance = 1 << 5,
        Vanguard = 1 << 6,
        Middle = 1 << 7,
        Tower = 1 << 8,
        Soldier = 1 << 9,
        Male = 1 << 10,
        Female = 1 << 11,
    }

    public enum ERoleProperty
    {
        Null = 0,
        Hp,
        MaxHp,
        MaxTroops,
        Rage,
        MaxRage,
        Aggro,
        MoveSpeed,
        Level,
        Strength,
        Intellect,
        Leadership,
        Hit,
        Dodge,
        Crit,
        Tenacity,
        ChiefAttack,
        ChiefDefense,
        TroopsAttack,
        TroopsDefense,
        DamageFactor,
        HealFactor,
        StrengthDamageFactor,
        IntellectDamageFactor,
        AffectedDamageFactor,
        AffectedHealFactor,
        AffectedStrengthDamageFactor,
        AffectedIntellectDamageFactor,
        OrdnanceDamage,
        OrdnanceDamageReduce,
        Count,
        StarLevel,
    }

    /// <summary>
    /// Flags on an attack result. Default (0) means no flag is set; for example Crit | Shield is 2
    /// + 16 = 18.
    /// </summary>
    public enum EAttackCorrectionMask : uint
    {
        Default = 0,
        Dodge = 1 << 0,
        Crit = 1 << 1,
        Block = 1 << 2,
        BackDamage = 1 << 3,
        Shield = 1 << 4
    }

    public enum ERoleStatus : uint
    {
        Normal = 0,
        Death = 1 << 0,
        Stiff = 1 << 1,
        /// <summary>
        /// The shifts evaluate left to right, so 1 &lt;&lt; 1 &lt;&lt; 1 is 4 and Stillness is bit
        /// 2. No member uses bits 3 to 6.
        /// </summary>
        Stillness = 1 << 1 << 1,
        Reserved = 1 << 7,
        Stun = 1 << 8,
        Freeze = 1 << 9,
        Slow = 1 << 10,
        Poison = 1 << 11,
        Burn = 1 << 12,
        Bleed = 1 << 13,
        Confuse = 1 << 14,
        Injured = 1 << 15,
        Silence = 1 << 16,
        Fear = 1 << 17,
        Shield = 1 << 18,
        Calm = 1 << 19,
        ShallowGrave = 1 << 20,
        IgnoreRestraint = 1 << 21
    }

    public enum EEffectType : uint
    {
        None = 0,
        SustainedRecovery = 1 << 0,
        SustainedLoseArmy = 1 << 1,
        /// <summary>
        /// Each shift chain evaluates left to right: AbnormalState1 is 4, AbnormalState2 8,
        /// AbnormalState3 16, Gain1 32, Gain2 64 and Debuff 128, so every member is a distinct
        /// single bit.
        /// </summary>
        AbnormalState1 = 1 << 1 << 1,
        AbnormalState2 = 1 << 1 << 1 << 1,
        AbnormalState3 = 1 << 1 << 1 << 1 << 1,
        Gain1 = 1 << 1 << 1 << 1 << 1 << 1,
        Gain2 = 1 << 6,
        Debuff = 1 << 1 << 1 << 1 << 1 << 1 << 1 << 1,
    }

    public enum ESceneObjectMask : uint
    {
        None = 0,
        SkillAffected = 1 << 0,
        /// <summary>
        /// All sets every bit, so a test with &amp; against any nonzero mask succeeds.
        /// </summary>
        All = 0xFFFFFFFF
    }
}
