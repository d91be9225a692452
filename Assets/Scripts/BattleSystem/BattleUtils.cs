/*
 * Combat math and targeting helpers. The Calculate methods build heal, shield and damage numbers
 * from property tables on the caster and target, plus constants read from BattleConstConfig; they
 * return a value and change nothing. ApplyDamage and ApplyShield do change the target: they lower
 * HP, MaxHp and shield pools and fire shield events. The remaining helpers roll hit or crit
 * against the battle's random source, scale damage by army restraint, pick, sort or filter target
 * lists in place, classify camp relations, and do small vector and rectangle geometry.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class BattleUtils
    {
        /// <summary>
        /// BattleConstConfig.Get() runs on every access and nothing is cached here, so one formula
        /// may fetch the constants several times.
        /// </summary>
        static BattleConstConfig BattleConst
        {
            get
            {
                return BattleConstConfig.Get();
            }
        }

        //回复
        public static double CalculateHeal(BattleRole attacker, BattleRole defender, EAttackType atkType, ERoleProperty[] affectProp, double[] affectFactor, double fixedHeal)
        {
            // Armament is exempt from the length check because no Armament path reads the affect
            // arrays. In this method Attack and Armament match no case below, so value1 stays 0
            // and the result falls to the floor of 1.
            Log.Assert(atkType == EAttackType.Armament || affectProp.Length == affectFactor.Length, "Mismatched count with skill affect prop and factor!");

            double value1 = 0;
            //特殊处理，白起祭剑固定值
            if (attacker.Name == "ThirtySixCaster")
            {
                // This returns before any scaling and before the floor of 1, so fixedHeal comes
                // back exactly as passed in.
                return fixedHeal;
            }
            //计算
            int att_troops = attacker.Data.Troops;
            // value2 = ln(troops/K7 + 1). With troops equal to K7 it is ln 2 ≈ 0.693. With 0
            // troops it is ln 1 = 0, so the skill part of the heal drops out.
            double value2 = YKMath.Ln(att_troops / BattleConst.K7 + 1f); //附加属性
            // Mathematically ln((troops+K7)/K7) is the same as value2, so with 0 troops this troop
            // term is 0 as well and the heal ends at the floor of 1.
            double value3 = (attacker.Data[ERoleProperty.Leadership] / BattleConst.C2_1 + 1f) * attacker.Data[ERoleProperty.TroopsAttack] * YKMath.Ln((att_troops + BattleConst.K7) / BattleConst.K7);  //兵力影响基值
            switch (atkType)
            {
                case EAttackType.StrengthSkill://武力技能
                    for (int i = 0; i < affectProp.Length; ++i)
                    {
                        value1 += attacker.Data[affectProp[i]] * affectFactor[i];
                    }

                    // Example: a property sum of 100, fixedHeal 50, K10 1 and value2 0.693 give
                    // 150 × 0.693 ≈ 104, plus value3 × K12.
                    value1 = (value1 + fixedHeal) * BattleConst.K10 * value2 + value3 * BattleConst.K12;
                    break;
                case EAttackType.IntellectSkill://智力技能
                    for (int i = 0; i < affectProp.Length; ++i)
                    {
                        value1 += attacker.Data[affectProp[i]] * affectFactor[i];
                    }

                    // This is the same as the strength case except that K11 replaces K10.
                    value1 = (value1 + fixedHeal) * BattleConst.K11 * value2 + value3 * BattleConst.K12;
                    break;
            }

            // Both the caster's HealFactor and the target's AffectedHealFactor multiply the heal,
            // so either one at 0 zeroes it before the floor.
            double value4 = value1 * attacker.Data[ERoleProperty.HealFactor] * defender.Data[ERoleProperty.AffectedHealFactor];


            // The floor of 1 means any heal that gets this far restores at least 1 point.
            return Math.Max(value4, 1);
        }

        //护盾
        public static double CalculateShield(BattleRole attacker, BattleRole defender, EAttackType atkType, ERoleProperty[] affectProp, double[] affectFactor, double fixedShield)
        {
            // Same rule as in CalculateHeal: the array lengths must match unless the type is
            // Armament. For Attack and Armament the switch below does nothing and the shield is 1.
            Log.Assert(atkType == EAttackType.Armament || affectProp.Length == affectFactor.Length, "Mismatched count with skill affect prop and factor!");

            double diamageV = 0;
            //特殊处理，白起祭剑固定值
            if (attacker.Name == "ThirtySixCaster")
            {
                // The named caster gets fixedShield back raw, with no troop scaling and no floor.
                return fixedShield;
            }
            //计算
            int att_troops = attacker.Data.Troops;
            // value1 and value2 are built the same way as the troop terms in CalculateHeal.
            double value1 = YKMath.Ln(att_troops / BattleConst.K7 + 1f); //附加属性
            double value2 = (attacker.Data[ERoleProperty.Leadership] / BattleConst.C2_1 + 1f) * attacker.Data[ERoleProperty.TroopsAttack] * YKMath.Ln((att_troops + BattleConst.K7) / BattleConst.K7);  //兵力影响基值
            //计算
            switch (atkType)
            {
                case EAttackType.StrengthSkill://武力技能
                    for (int i = 0; i < affectProp.Length; ++i)
                    {
                        diamageV += attacker.Data[affectProp[i]] * affectFactor[i];
                    }

                    // Unlike CalculateHeal, no heal or affected factors scale the result, and the
                    // defender is never read.
                    diamageV = (diamageV + fixedShield) * BattleConst.K10 * value1 + value2 * BattleConst.K12;
                    break;
                case EAttackType.IntellectSkill://智力技能
                    for (int i = 0; i < affectProp.Length; ++i)
                    {
                        diamageV += attacker.Data[affectProp[i]] * affectFactor[i];
                    }

                    // The intellect variant uses K11 in place of K10.
                    diamageV = (diamageV + fixedShield) * BattleConst.K11 * value1 + value2 * BattleConst.K12;
                    break;
            }

            // The floor of 1 gives every shield at least 1 point.
            return Math.Max(diamageV,1);
        }

        //伤害
        public static double CalculateDamage(BattleRole attacker, BattleRole defender, EAttackType atkType, ERoleProperty[] attackerAffectProp, double[] attackerAffectFactor, ERoleProperty[] defenderAffectProp, double[] defenderAffectFactor, double fixedDamage, double fixedReduceDamageRate, bool ignorDef, bool isAffectedByTroops)
        {
            // Both attacker and defender arrays must pair up by length, except for Armament, which
            // reads neither.
            Log.Assert(atkType == EAttackType.Armament || attackerAffectProp.Length == attackerAffectFactor.Length && defenderAffectProp.Length == defenderAffectFactor.Length, "Mismatched count with skill affect prop and factor!");

            double diamageV = 0;
            //特殊处理，白起祭剑固定值
            if (attacker.Name == "ThirtySixCaster" || (attacker is Bullet && (attacker as Bullet).RootCaster.Name == "ThirtySixCaster"))
            {
                // A bullet whose RootCaster carries this name also gets fixedDamage straight back,
                // skipping defence and every multiplier in this method.
                return fixedDamage;
            }

            //计算
            double value1 = BattleConst.C1_1 * attacker.Data[ERoleProperty.Strength] + attacker.Data[ERoleProperty.ChiefAttack]; //武将攻击力
            // value1 on the line above is the caster's personal attack: C1_1 × Strength plus
            // ChiefAttack.
            int att_troops = attacker.Data.Troops;
            // When troops should not count, value2 is 1, so the skill part ignores the caster's
            // troop count. value3 still depends on troops.
            double value2 = isAffectedByTroops ? YKMath.Ln(att_troops / BattleConst.K7 + 1f) : 1; //附加属性
            // This troop base matches the one in heal and shield, except that it is also
            // multiplied by K1.
            double value3 = BattleConst.K1 * ((attacker.Data[ERoleProperty.Leadership] / BattleConst.C2_1 + 1f) * attacker.Data[ERoleProperty.TroopsAttack] * YKMath.Ln((att_troops + BattleConst.K7) / BattleConst.K7));  //兵力影响基值

            #region 攻击基值计算
            switch (atkType)
            {
                case EAttackType.Attack://普通攻击
                    // A normal attack ignores the affect arrays and fixedDamage. It takes one draw
                    // from the battle's shared random source in [0, C8], which raises the
                    // personal-attack term by up to C8 × 100%.
                    diamageV = value3 + BattleConst.K2 * value1 * value2 * ( 1 + ((RandomBase)attacker.Battle.Random).randomValue(0, BattleConst.C8));
                    break;
                case EAttackType.StrengthSkill://武力技能
                    for (int i = 0; i < attackerAffectProp.Length; ++i)
                    {
                        diamageV += attacker.Data[attackerAffectProp[i]] * attackerAffectFactor[i];
                    }
                    for (int i = 0; i < defenderAffectProp.Length; ++i)
                    {
                        // Weighted defender properties go into the same sum as the attacker's, so
                        // the skill base depends on both sides.
                        diamageV += defender.Data[defenderAffectProp[i]] * defenderAffectFactor[i];
                    }

                    diamageV = (diamageV + fixedDamage) * BattleConst.K10 * value2 + value3 * BattleConst.K12;
                    break;
                case EAttackType.IntellectSkill://智力技能
                    for (int i = 0; i < attackerAffectProp.Length; ++i)
                    {
                        diamageV += attacker.Data[attackerAffectProp[i]] * attackerAffectFactor[i];
                    }
                    for (int i = 0; i < defenderAffectProp.Length; ++i)
                    {
                        diamageV += defender.Data[defenderAffectProp[i]] * defenderAffectFactor[i];
                    }

                    diamageV = (diamageV + fixedDamage) * BattleConst.K11 * value2 + value3 * BattleConst.K12;
                    break;
                case EAttackType.Armament://兵器
                    // Armament damage is the caster's ChiefAttack alone, with no troop or random
                    // terms.
                    diamageV = attacker.Data[ERoleProperty.ChiefAttack];
                    break;
            }
            #endregion

            #region Reduce_rate
            double value4 = BattleConst.C1_2 * defender.Data[ERoleProperty.Strength] + defender.Data[ERoleProperty.ChiefDefense]; //武将防御
            // value4 above is the defender's personal defence. value5 is troop defence, scaled up
            // by Leadership over C2_2.
            double value5 = (defender.Data[ERoleProperty.Leadership] / BattleConst.C2_2 + 1f) * defender.Data[ERoleProperty.TroopsDefense]; //兵力防御力
            double reduceRate = 0;
            //计算伤害减免比例
            if (!ignorDef)
            {
                // With ignorDef set, the defence-based rate stays 0. Armament also gets no defence
                // rate, because it matches no case.
                double value6;
                switch (atkType)
                {
                    case EAttackType.Attack:
                    case EAttackType.StrengthSkill://武力伤害
                        value6 = BattleConst.K3 * value5 + BattleConst.K4 * value4;
                        // The rate has the form d / (d + K5 × Level + C3) and approaches 1 as
                        // defence grows. Example: d = 100 and K5 × Level + C3 = 100 give 0.5.
                        reduceRate = value6 / (value6 + BattleConst.K5 * defender.Data[ERoleProperty.Level] + BattleConst.C3);
                        break;
                    case EAttackType.IntellectSkill://智力技能伤害
                        // Intellect skills are resisted by the defender's Intellect in the same
                        // saturating form, using K9 and C4.
                        reduceRate = defender.Data[ERoleProperty.Intellect] / (defender.Data[ERoleProperty.Intellect] + BattleConst.K9 * defender.Data[ERoleProperty.Level] + BattleConst.C4);
                        break;
                }
            }
            // fixedReduceDamageRate is added even when ignorDef skipped the defence term, and
            // YKMath.Clamp02 bounds the total before it is used.
            reduceRate = YKMath.Clamp02(reduceRate + fixedReduceDamageRate);

            // Example: a base of 200 with a rate of 0.5 and all factors at 1 gives 100.
            double damage = diamageV * (1 - reduceRate) * attacker.Data[ERoleProperty.DamageFactor] * defender.Data[ERoleProperty.AffectedDamageFactor];

            switch (atkType)
            {
                case EAttackType.Attack:
                case EAttackType.StrengthSkill:
                    // Normal attacks share the strength multipliers. Armament gets neither the
                    // strength nor the intellect pair.
                    damage *= attacker.Data[ERoleProperty.StrengthDamageFactor] * defender.Data[ERoleProperty.AffectedStrengthDamageFactor];
                    break;
                case EAttackType.IntellectSkill:
                    damage *= attacker.Data[ERoleProperty.IntellectDamageFactor] * defender.Data[ERoleProperty.AffectedIntellectDamageFactor];
                    break;
            }

            if (attacker.Data.PosType == ERolePosType.Other)//器械类单位
            {
                damage *= attacker.Data[ERoleProperty.OrdnanceDamage];
            }
            // The defender's OrdnanceDamageReduce applies only when the defender's PosType is
            // Other, mirroring the attacker check above it.
            if (defender.Data.PosType == ERolePosType.Other)
            {
                damage *= defender.Data[ERoleProperty.OrdnanceDamageReduce];
            }
            #endregion

            // Unlike heal and shield, damage has no minimum here and can be 0 or fractional.
            return damage;
        }

        //应用伤害
        public static void ApplyDamage(BattleRole target, int damage, out int injured)
        {
            // diff starts as the HP before the hit and ends, two lines down, as the HP actually
            // lost.
            double diff = target.Data[ERoleProperty.Hp];

            // HP is clamped to [0, MaxHp], so overkill is not counted. A negative damage heals,
            // but never above MaxHp.
            target.Data[ERoleProperty.Hp] = YKMath.Clamp( target.Data[ERoleProperty.Hp] - damage, 0, target.Data[ERoleProperty.MaxHp]);

            diff -= target.Data[ERoleProperty.Hp];

            // Losses are diff × (C6 + C7 × diff/MaxHp + rand[0, 2·C6]), using MaxHp from before
            // this hit. Example: diff 100, MaxHp 1000, C6 0.1, C7 0.5 and a roll of 0.1 give 100 ×
            // 0.25 = 25. The cast truncates.
            injured = (int)(diff * (BattleConst.C6 + BattleConst.C7 * diff / target.Data[ERoleProperty.MaxHp] + ((RandomBase)target.Battle.Random).randomValue(0.0, 2* BattleConst.C6)));

            // Losses permanently lower both MaxHp and RealMaxHp, each floored at 0, so later heals
            // have a smaller cap.
            target.Data[ERoleProperty.MaxHp] = Math.Max(target.Data[ERoleProperty.MaxHp]  - injured, 0);

            target.Data.RealMaxHp = Math.Max(target.Data.RealMaxHp - injured, 0);
        }

        //兵种相克
        public static double ArmyRestrainDamage(BattleRole caster ,BattleRole target, double damage)
        {
            // An id of 0 means no restraint entry exists for the caster.
            int armyRestrainId = ArmyRestrainConfig.GetItem(caster);

            // && binds tighter than ||. Damage is therefore unchanged when the id is 0, or when
            // the caster both has IgnoreRestraint status and is a Near unit.
            if (armyRestrainId == 0 || caster.StatusCheck((uint)ERoleStatus.IgnoreRestraint) && caster.Data.PosType == ERolePosType.Near)//近程单位最终等于无克制系数
            {
                return damage;
            }

            ArmyRestrainConfig Vconfig = ConfigManager.Instance.GetConfigFromDic<ArmyRestrainConfig>(armyRestrainId);

            // The config entry gives a multiplier that depends on the target.
            return damage * Vconfig.GetFactor(target);
        }

        //修正伤害命中计算
        public static double CorrectionDamage(BattleRole attack, BattleRole defender, double damage, out uint briefMask, uint ignorMask = 0)
        {
            double result = damage;
            briefMask = 0;

            //计算
            double hit = Math.Max(0, attack.Data[ERoleProperty.Hit] - defender.Data[ERoleProperty.Dodge]);
            // hit = max(0, Hit − Dodge) on the line above, and miss is the chance left over, never
            // negative.
            double miss = Math.Max(0, 1 - hit);
            // crit is the caster's Crit minus the defender's Tenacity, floored at 0.
            double crit = Math.Max(0, attack.Data[ERoleProperty.Crit] - defender.Data[ERoleProperty.Tenacity]);

            // One draw decides the outcome: a roll ≤ miss is a dodge, a roll in (miss, miss+crit]
            // is a crit, anything else is a normal hit. Example: hit 0.9 and crit 0.2 give miss
            // 0.1, so 0.05 dodges, 0.25 crits and 0.5 is normal.
            double i = ((RandomBase)attack.Battle.Random).randomDouble(); //判断用
            if (i <= miss)
            {
                briefMask |= (uint)EAttackCorrectionMask.Dodge;//miss;
                // A dodge returns 0 damage and sets only the Dodge bit in briefMask.
                return 0;
            }
            else if (i > miss && i <= miss + crit)
            {
                // The crit multiplier is fixed at 1.35 here, not read from config.
                result *= 1.35;
                briefMask |= (uint)EAttackCorrectionMask.Crit;//crit;
            }

            return result;
        }

        //护盾抵挡伤害
        public static double ApplyShield(Avatar target, double damage)
        {
            // Shields are consulted only for nonzero damage when the Shield status bit is set on
            // the target.
            if (damage != 0 && (uint)ERoleStatus.Shield == (target.StatusMask & (uint)ERoleStatus.Shield))
            {
                // Shields are walked in list order, and n is taken once before the loop.
                int n = ((BattleRole)target).Shields().Count;
                for (int i = 0; i < n; i++)
                {
                    // A shield with a positive RealCount spends one count per hit. If its
                    // sumShield is 0, it absorbs the whole hit.
                    if(((BattleRole)target).Shields()[i].RealCount>0)
                    {
                        ((BattleRole)target).Shields()[i].RealCount--;
                        if (((BattleRole)target).Shields()[i].sumShield == 0)
                        {
                            return 0;
                        }
                    }
                    // A shield smaller than the damage is emptied, ShieldBreak fires, and the rest
                    // of the damage moves on to the next shield.
                    if (((BattleRole)target).Shields()[i].RealShield < damage)
                    {
                        damage -= ((BattleRole)target).Shields()[i].RealShield;
                        ((BattleRole)target).Shields()[i].RealShield = 0f;
                        target.DispatchEvent(EBattleRoleEvent.ShieldBreak, new object[] { target, ((BattleRole)target).Shields()[i] });
                    }
                    else
                    {
                        ((BattleRole)target).Shields()[i].RealShield = ((BattleRole)target).Shields()[i].RealShield - (int)damage;
                        // Otherwise this shield takes the whole hit, truncated to int, fires
                        // ShieldConsume, and nothing gets through.
                        target.DispatchEvent(EBattleRoleEvent.ShieldConsume, new object[] { target, ((BattleRole)target).Shields()[i] });
                        return 0;
                    }
                }
            }

            // Whatever damage no shield absorbed is returned.
            return damage;
        }

        //靠近条件-目标选择
        public static T getNearest<T>(T role, List<T> around) where T : SceneObject
        {
            // Squared distance avoids a square root. The strict < keeps the earliest candidate on
            // ties, and an empty list returns null.
            T nearest = null;
            double distance;
            double min = double.PositiveInfinity;

            for (int i = 0; i < around.Count; ++i)
            {
                distance = role.Position.DistanceSquared(around[i].Position);
                if (distance < min)
                {
                    min = distance;
                    nearest = around[i];
                }
            }

            return nearest;
        }

        //靠近条件-目标选择
        public static T getHighestAggros<T>(T role, List<T> around, bool buildingFirst = false) where T : Avatar
        {
            // Picks the candidate with the highest Data[Aggro]. Equal aggro is broken by the
            // smaller squared distance, and a full tie keeps the earlier element. An empty list
            // gives null.
            T nearest = null;
            double aggro;
            double max = double.NegativeInfinity;
            double distance;

            double min = double.PositiveInfinity;


            for (int i = 0; i < around.Count; ++i)
            {
                aggro = around[i].Data[ERoleProperty.Aggro];
                if (aggro > max)
                {
                    max = aggro;
                    min = role.Position.DistanceSquared(around[i].Position);
                    nearest = around[i];
                }
                else if (aggro == max)
                {
                    distance = role.Position.DistanceSquared(around[i].Position);
                    if (distance < min)
                    {
                        min = distance;
                        nearest = around[i];
                    }
                }
            }

            return nearest;
        }

        //  对周边队单位排序  
        public static void BattleTargetSort(BattleRole role, List<SceneObject> targets, ESortStyleType selectType, ESortOrderType sortType)
        {
            // Sorts targets in place with YKUtils.BubbleSort. Each comparator sorts ascending and
            // negates its result for HightToLow. Random uses the battle's own random source, and
            // any other selectType leaves the list unchanged.
            switch (selectType)
            {
                case ESortStyleType.HP:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject obj1, SceneObject obj2) =>
                        {
                            var t1 = obj1 as BattleRole;
                            var t2 = obj2 as BattleRole;
                            int rt = t1.Data[ERoleProperty.Hp].CompareTo(t2.Data[ERoleProperty.Hp]);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                rt *= -1;
                            }
                            return rt;
                        });
                    }
                    break;
                case ESortStyleType.Aggro:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject a1, SceneObject a2) =>
                        {
                            var t1 = a1 as BattleRole;
                            var t2 = a2 as BattleRole;
                            // This sorts on the Aggro component's AggroValue, not on
                            // Data[ERoleProperty.Aggro], which getHighestAggros reads.
                            int rt = t1.Aggro.AggroValue.CompareTo(t2.Aggro.AggroValue);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                rt *= -1;
                            }
                            return rt;
                        });
                    }
                    break;
                case ESortStyleType.Random:
                    {
                        YKUtils.RamdomSort(targets, role.Battle.Random);
                    }
                    break;
                case ESortStyleType.HPPercent:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject obj1, SceneObject obj2) =>
                        {
                            BattleRole role1 = obj1 as BattleRole;
                            BattleRole role2 = obj2 as BattleRole;
                            // HP percent is Hp/MaxHp, so a role at 300/1000 sorts below one at
                            // 400/500.
                            double hpp1 = role1.Data[ERoleProperty.Hp] / role1.Data[ERoleProperty.MaxHp];
                            double hpp2 = role2.Data[ERoleProperty.Hp] / role2.Data[ERoleProperty.MaxHp];
                            int rt = hpp1.CompareTo(hpp2);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                rt *= -1;
                            }
                            return rt;
                        });
                    }
                    break;
                case ESortStyleType.HPCost:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject obj1, SceneObject obj2) =>
                        {
                            BattleRole role1 = obj1 as BattleRole;
                            BattleRole role2 = obj2 as BattleRole;
                            // HPCost is the missing HP, MaxHp − Hp.
                            double hpc1 = role1.Data[ERoleProperty.MaxHp] - role1.Data[ERoleProperty.Hp];
                            double hpc2 = role2.Data[ERoleProperty.MaxHp] - role2.Data[ERoleProperty.Hp];
                            int rt = hpc1.CompareTo(hpc2);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                rt *= -1;
                            }
                            return rt;
                        });
                    }
                    break;
                case ESortStyleType.Strength:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject obj1, SceneObject obj2) =>
                        {
                            BattleRole role1 = obj1 as BattleRole;
                            BattleRole role2 = obj2 as BattleRole;
                            int value1 = role1.Data[ERoleProperty.Strength].CompareTo(role2.Data[ERoleProperty.Strength]);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                value1 *= -1;
                            }
                            return value1;
                        });
                    }
                    break;
                case ESortStyleType.Intellect:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject obj1, SceneObject obj2) =>
                        {
                            BattleRole role1 = obj1 as BattleRole;
                            BattleRole role2 = obj2 as BattleRole;
                            int value2 = role1.Data[ERoleProperty.Intellect].CompareTo(role2.Data[ERoleProperty.Intellect]);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                value2 *= -1;
                            }
                            return value2;
                        });
                    }
                    break;
                case ESortStyleType.Leadership:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject obj1, SceneObject obj2) =>
                        {
                            BattleRole role1 = obj1 as BattleRole;
                            BattleRole role2 = obj2 as BattleRole;
                            int value3 = role1.Data[ERoleProperty.Leadership].CompareTo(role2.Data[ERoleProperty.Leadership]);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                value3 *= -1;
                            }
                            return value3;
                        });
                    }
                    break;
                case ESortStyleType.Rage:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject obj1, SceneObject obj2) =>
                        {
                            BattleRole role1 = obj1 as BattleRole;
                            BattleRole role2 = obj2 as BattleRole;
                            int value5 = role1.Data[ERoleProperty.Rage].CompareTo(role2.Data[ERoleProperty.Rage]);
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                value5 *= -1;
                            }
                            return value5;
                        });
                    }
                    break;
                case ESortStyleType.Distance:
                    {
                        YKUtils.BubbleSort<SceneObject>(targets, (SceneObject a1, SceneObject a2) =>
                        {
                            // Distance sorts on true distance to role, not squared distance.
                            int rt = a1.Position.Distance(role.Position).CompareTo(a2.Position.Distance(role.Position));
                            if (sortType == ESortOrderType.HightToLow)
                            {
                                rt *= -1;
                            }
                            return rt;
                        });
                    }
                    break;
            }

        }

        //目标过滤，（目标搜索方式）参数（角色实例，目标列表，距离平方，位置掩码，命中掩码）
        public static void BattleTargetFliter(Avatar role, List<SceneObject> targets, double distanceSquared, uint posLimitMask, uint hitMask)
        {
            // Removes targets in place that fail any of three tests: the PosType bit is absent
            // from posLimitMask, Mask shares no bit with hitMask, or the target lies beyond
            // distanceSquared.
            targets.RemoveAll((SceneObject obj) =>
            {
                var enemy = obj as BattleRole;


                if ((posLimitMask & (uint)enemy.Data.PosType) == 0)
                {
                    return true;
                }
                if ((hitMask & enemy.Mask) == 0)
                {
                    return true;
                }
                // A distanceSquared of 0 turns off the range test. Otherwise it is compared
                // against squared distance, so callers pass a range squared.
                if (distanceSquared != 0 && enemy.Position.DistanceSquared(role.Position) > distanceSquared)
                {
                    return true;
                }
                
                return false;
            });
        }

        //目标-角色关系 判定
        public static ERoleRelationType CheckRelation(Avatar avatar, Avatar target)
        {
            // Identity is a reference comparison. Any other avatar in the same Camp is an ally,
            // and everything else is an enemy.
            if (avatar == target)
            {
                return ERoleRelationType.Self;//自己
            }
            else
            {
                if (avatar.Camp == target.Camp)
                {
                    return ERoleRelationType.AlliesExceptSelf;
                }
            }
            return ERoleRelationType.Enemy;
        }

        //计算坐标
        public static YKVector2d PositionOffsetAdd(YKVector2d direction, YKVector2d offect)
        {
            // tempDir is direction turned a quarter turn (x, y) → (y, −x). offect.y moves along
            // direction and offect.x along tempDir. Example: direction (1,0) with offset (2,3)
            // gives (3,−2).
            YKVector2d tempDir = new YKVector2d(direction.y, -direction.x);
            return direction.Normalized * offect.y + tempDir.Normalized * offect.x;
        }


        public static YKRect GetCircleBounds(YKVector2d point, double rad)
        {
            // The square around the circle starts at (x−rad, y−rad) and has side 2·rad.
            return new YKRect(point.x - rad, point.y - rad, rad * 2, rad * 2);
        }
    }
}
