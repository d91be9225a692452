/*
 * Defines a configurable condition over battle roles and evaluates it. Each side of the condition
 * picks a role (the target, the caster, or either one's aggro target) and a numeric property of
 * that role. The two numbers are combined with one arithmetic operator, and the result is compared
 * with a fixed ComparerValue. GetComparerResult runs that chain in order through
 * GetComparerTarget, GetComparerValue, GetOperatorValue and GetComparer. Some properties are
 * counts worked out at call time, such as living troops per side or how many roles a skill would
 * hit. One property simply passes through a value supplied by the caller.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// Groups the enums that a BattleComparerConfig is built from. Their members have no explicit
    /// values, so each takes its position in declaration order, starting at 0.
    /// </summary>
    public class ComparerDefine
    {
        public enum EComparerTarget
        {
            Self,         //自身
            Caster,       //施法者
            SelfAggro,    //自身突击目标
            CasterAggro,  //施法者突击目标
        }

        public enum EComparer
        {
            Equal,
            NoEqual,
            MoreThan,
            LessThan,
            MoreThanOrEqual,
            LessThanOrEqual,
        }

        /// <summary>
        /// Applied as property1 op property2, so operand order matters for Sub, Div and Mod.
        /// </summary>
        public enum EOperator
        {
            Sub,
            Add,
            Mul,
            Div,
            Mod,
        }

        /// <summary>
        /// Zero and One are constants rather than role data. Setting Property2 to Zero with Add
        /// leaves Property1 unchanged, and setting it to One with Mul does the same.
        /// </summary>
        public enum EComparerProperty
        {
            Zero,               ///0
            One,                ///1
            Hp,                 ///当前生命
            MaxHp,              ///最大生命
            RealMaxHp,          ///实际最大生命
            MaxTroops,          ///最大兵力
            Rage,               ///怒气
            MaxRage,            ///最大怒气
            Aggro,              ///站位号
            MoveSpeed,          ///移动速度
            Level,              ///等级
            Strength,           ///武力
            Intellect,          ///智力
            Leadership,         ///统率
            Hit,                ///命中
            Dodge,              ///闪避
            Crit,               ///暴击
            Tenacity,           ///韧性
            ChiefAttack,        ///主将攻击力0
            ChiefDefense,       ///主将防御力0
            TroopsAttack,       ///兵力攻击力
            TroopsDefense,      ///兵力防御力
            Camp,               ///阵营
            ArmsType,           ///兵种
            NumbersOfGain,      ///自身增益buff的数量        **buff伤害增加系数
            NumbersOfDebuff,    ///自身减益buff的数量        **buff伤害增加系数
            NumbersOfMyTeam,    ///我方部队数量
            NumbersOfEnemyTeam, ///敌方部队数量
            NumbersOfSkillHitMyTeam,    //技能命中我方部队的数量
            NumbersOfSkillHitEnemyTeam,  //技能命中敌方部队的数量
            SceneEventParam,    //场景事件或猎鹰传递的参数
        }
    }

    /// <summary>
    /// Every field is readonly with a default. ComparerProperty1 and ComparerProperty2 default to
    /// Zero, so an entry that sets nothing computes 0 + 0. With Comparer Equal and ComparerValue 0,
    /// that entry evaluates to true.
    /// </summary>
    public class BattleComparerConfig : Config
    {
        #region Field members
        [ConfigCommentAttribute("比较对象1")]
        public readonly ComparerDefine.EComparerTarget ComparerTarget1 = ComparerDefine.EComparerTarget.Self;
        [ConfigCommentAttribute("比较属性1")]
        public readonly ComparerDefine.EComparerProperty ComparerProperty1;
        [ConfigCommentAttribute("运算符")]
        public readonly ComparerDefine.EOperator Operator = ComparerDefine.EOperator.Add;
        [ConfigCommentAttribute("比较对象2")]
        public readonly ComparerDefine.EComparerTarget ComparerTarget2 = ComparerDefine.EComparerTarget.Self;
        [ConfigCommentAttribute("比较属性2")]
        public readonly ComparerDefine.EComparerProperty ComparerProperty2;
        [ConfigCommentAttribute("比较符")]
        public readonly ComparerDefine.EComparer Comparer = ComparerDefine.EComparer.Equal;
        [ConfigCommentAttribute("比较值")]
        public readonly double ComparerValue = 0.0;
        #endregion

        #region Method members
        /// <summary>
        /// Example: Target1 = Self, Property1 = Hp, Operator = Div, Target2 = Self, Property2 =
        /// MaxHp, Comparer = LessThan, ComparerValue = 0.5. A target with Hp 300 and MaxHp 1000
        /// gives 300 / 1000 = 0.3, and 0.3 &lt; 0.5, so the result is true. sceneEventParam is read
        /// only when one side uses the SceneEventParam property.
        /// </summary>
        public bool GetComparerResult(BattleRole target, BattleRole caster, double sceneEventParam = 0)
        {
            BattleRole role1 = GetComparerTarget(target, caster, ComparerTarget1);
            BattleRole role2 = GetComparerTarget(target, caster, ComparerTarget2);
            double value1 = GetComparerValue(role1, ComparerProperty1, sceneEventParam);
            double value2 = GetComparerValue(role2, ComparerProperty2, sceneEventParam);
            double value = GetOperatorValue(value1, value2, Operator);
            return GetComparer(value, ComparerValue, Comparer);
        }
        /// <summary>
        /// Div and Mod throw when the second operand is 0, rather than yielding infinity or NaN. An
        /// operator value outside the enum behaves like Add.
        /// </summary>
        private double GetOperatorValue(double OperatorValue1, double OperatorValue2, ComparerDefine.EOperator Operator)
        {
            switch (Operator)
            {
                case ComparerDefine.EOperator.Add:
                    return OperatorValue1 + OperatorValue2;
                case ComparerDefine.EOperator.Sub:
                    return OperatorValue1 - OperatorValue2;
                case ComparerDefine.EOperator.Mul:
                    return OperatorValue1 * OperatorValue2;
                case ComparerDefine.EOperator.Div:
                    if (OperatorValue2 == 0) throw new Exception("ComparerObj2不能为0！");
                    return OperatorValue1 / OperatorValue2;
                case ComparerDefine.EOperator.Mod:
                    if (OperatorValue2 == 0) throw new Exception("ComparerObj2不能为0！");
                    return OperatorValue1 % OperatorValue2;
                default:
                    return OperatorValue1 + OperatorValue2;
            }
        }
        /// <summary>
        /// The aggro choices read Aggro.Target from the chosen role at call time, so the result
        /// follows whoever that role is targeting right now. An out-of-range target value falls
        /// back to target.
        /// </summary>
        private BattleRole GetComparerTarget(BattleRole target, BattleRole caster, ComparerDefine.EComparerTarget comparerTarget)
        {
            switch (comparerTarget)
            {
                case ComparerDefine.EComparerTarget.Self:
                    return target;
                case ComparerDefine.EComparerTarget.Caster:
                    return caster;
                case ComparerDefine.EComparerTarget.SelfAggro:
                    return target.Aggro.Target;
                case ComparerDefine.EComparerTarget.CasterAggro:
                    return caster.Aggro.Target;
            }
            return target;
        }
        /// <summary>
        /// Both values are doubles compared exactly, with no tolerance, so Equal on a computed
        /// ratio matches only when the arithmetic comes out exact. An out-of-range comparer behaves
        /// like Equal.
        /// </summary>
        private bool GetComparer(double value1, double value2, ComparerDefine.EComparer Comparer)
        {
            switch (Comparer)
            {
                case ComparerDefine.EComparer.Equal:
                    return value1 == value2;
                case ComparerDefine.EComparer.NoEqual:
                    return value1 != value2;
                case ComparerDefine.EComparer.MoreThan:
                    return value1 > value2;
                case ComparerDefine.EComparer.LessThan:
                    return value1 < value2;
                case ComparerDefine.EComparer.MoreThanOrEqual:
                    return value1 >= value2;
                case ComparerDefine.EComparer.LessThanOrEqual:
                    return value1 <= value2;
            }
            return value1 == value2;
        }
        /// <summary>
        /// Returns every property as a double; Camp and ArmsType become their numeric values. count
        /// is shared by the counting cases below and starts at 0 on each call.
        /// </summary>
        private double GetComparerValue(BattleRole role, ComparerDefine.EComparerProperty comparerValue, double sceneEventParam)
        {
            Int32 count = 0;
            switch (comparerValue)
            {
                case ComparerDefine.EComparerProperty.Zero:
                    return 0;
                case ComparerDefine.EComparerProperty.One:
                    return 1;
                case ComparerDefine.EComparerProperty.Hp:
                    return role.Data[ERoleProperty.Hp];
                case ComparerDefine.EComparerProperty.MaxHp:
                    return role.Data[ERoleProperty.MaxHp];
                case ComparerDefine.EComparerProperty.RealMaxHp:
                    return role.Data.RealMaxHp;
                case ComparerDefine.EComparerProperty.MaxTroops:
                    return role.Data[ERoleProperty.MaxTroops];
                case ComparerDefine.EComparerProperty.Rage:
                    return role.Data[ERoleProperty.Rage];
                case ComparerDefine.EComparerProperty.MaxRage:
                    return role.Data[ERoleProperty.MaxRage];
                case ComparerDefine.EComparerProperty.MoveSpeed:
                    return role.Data[ERoleProperty.MoveSpeed];
                case ComparerDefine.EComparerProperty.Aggro:
                    return role.Data[ERoleProperty.Aggro];
                case ComparerDefine.EComparerProperty.Level:
                    return role.Data[ERoleProperty.Level];
                case ComparerDefine.EComparerProperty.Strength:
                    return role.Data[ERoleProperty.Strength];
                case ComparerDefine.EComparerProperty.Intellect:
                    return role.Data[ERoleProperty.Intellect];
                case ComparerDefine.EComparerProperty.Leadership:
                    return role.Data[ERoleProperty.Leadership];
                case ComparerDefine.EComparerProperty.Hit:
                    return role.Data[ERoleProperty.Hit];
                case ComparerDefine.EComparerProperty.Dodge:
                    return role.Data[ERoleProperty.Dodge];
                case ComparerDefine.EComparerProperty.Crit:
                    return role.Data[ERoleProperty.Crit];
                case ComparerDefine.EComparerProperty.Tenacity:
                    return role.Data[ERoleProperty.Tenacity];
                case ComparerDefine.EComparerProperty.ChiefAttack:
                    return role.Data[ERoleProperty.ChiefAttack];
                case ComparerDefine.EComparerProperty.ChiefDefense:
                    return role.Data[ERoleProperty.ChiefDefense];
                case ComparerDefine.EComparerProperty.TroopsAttack:
                    return role.Data[ERoleProperty.TroopsAttack];
                case ComparerDefine.EComparerProperty.TroopsDefense:
                    return role.Data[ERoleProperty.TroopsDefense];
                case ComparerDefine.EComparerProperty.Camp:
                    return role.Camp;
                case ComparerDefine.EComparerProperty.ArmsType:
                    return (int)role.Data.ArmsType;
                case ComparerDefine.EComparerProperty.NumbersOfGain:
                    // Counts effects matching either Gain1 or Gain2, which are combined into one
                    // mask. The number found comes back through the out parameter.
                    role.CheckEffectMark(YKUtils.CombineMask(new EEffectType[] { EEffectType.Gain1, EEffectType.Gain2 }), out count);
                    return count;
                case ComparerDefine.EComparerProperty.NumbersOfDebuff:
                    role.CheckEffectMark((uint)EEffectType.Debuff, out count);
                    return count;
                case ComparerDefine.EComparerProperty.NumbersOfMyTeam:
                    // A camp 0 role counts the attackers, and a role of any other camp counts the
                    // defender group at the current BattleIndex. Only living Troop roles in Far or
                    // Near position are counted, so Other-position units are left out.
                    List<BattleRole> alRoles1 = role.Camp == 0 ? role.Battle.Attackers : role.Battle.Defensers[role.Battle.BattleIndex];
                    for (int i = 0; i < alRoles1.Count; i++)
                    {
                        if (!alRoles1[i].CheckDeath() && alRoles1[i].Data.BattleRoleType == EBattleRoleType.Troop)
                        {
                            if (alRoles1[i].Data.PosType == ERolePosType.Far || alRoles1[i].Data.PosType == ERolePosType.Near)
                            {
                                count++;
                            }
                        }
                    }
                    return count;
                case ComparerDefine.EComparerProperty.NumbersOfEnemyTeam:
                    // This is the reverse of the case above: camp 1 counts the attackers, and any
                    // other camp, including 0, counts the current defender group. The same filter
                    // applies: living Troop roles in Far or Near position.
                    List<BattleRole> alRoles2 = role.Camp == 1 ? role.Battle.Attackers : role.Battle.Defensers[role.Battle.BattleIndex];
                    for (int i = 0; i < alRoles2.Count; i++)
                    {
                        if (!alRoles2[i].CheckDeath() && alRoles2[i].Data.BattleRoleType == EBattleRoleType.Troop)
                        {
                            if (alRoles2[i].Data.PosType == ERolePosType.Far || alRoles2[i].Data.PosType == ERolePosType.Near)
                            {
                                count++;
                            }
                        }
                    }
                    return count;
                case ComparerDefine.EComparerProperty.NumbersOfSkillHitMyTeam:
                    // The role's Skill behavior is asked for the targets it would pick, without
                    // casting it. Each returned object is then cast to BattleRole.
                    List<SceneObject> alRoles3 = new List<SceneObject>();
                    //自身HP比值不会在使用技能的时候扣血，所以要特殊处理，先获取目标体，再计算。
                    ((BattleBehavior)role.BattleBehaviors[EBehaviorType.Skill]).PreGetTargets(role, ref alRoles3);
                    for (int i = 0; i < alRoles3.Count; i++)
                    {
                        // Counts the returned targets in the role's own camp; the next case counts
                        // those in any other camp.
                        if (((BattleRole)alRoles3[i]).Camp == role.Camp)
                        {
                            count++;
                        }
                    }
                    return count;
                case ComparerDefine.EComparerProperty.NumbersOfSkillHitEnemyTeam:
                    List<SceneObject> array = new List<SceneObject>();
                    //自身HP比值不会在使用技能的时候扣血，所以要特殊处理，先获取目标体，再计算。
                    ((BattleBehavior)role.BattleBehaviors[EBehaviorType.Skill]).PreGetTargets(role, ref array);
                    for (int i = 0; i < array.Count; i++)
                    {
                        if (((BattleRole)array[i]).Camp != role.Camp)
                        {
                            count++;
                        }
                    }
                    return count;
                case ComparerDefine.EComparerProperty.SceneEventParam:
                    return sceneEventParam;
            }
            // Every declared property is handled above, so this line is reached only for a value
            // outside the enum.
            return 0;
        }
        #endregion

    }
}
