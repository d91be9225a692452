/*
 * Builds a ThreeKingdomsBattle from a BattleData record. Create places the attacker side and each
 * defender group on points read from the battle config, and turns each FightRoleData into a
 * BattleRole through _CreateBattleRole. It then attaches a stratagem caster for each side, a duel
 * handler and a record listener. _CreateBattleRole converts the role's integer fields into its
 * property table and wires up its AI, rage events and battle-start effects. Behavior ids in the
 * data have a level folded in; GetSkillBattleBehaviorId and GetStrategyBattleBehaviorId split them
 * back into a base id and a level.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using BattleSystem;

namespace BattleSystem
{
    public  static class BattleAPI
    {
        /// <summary>
        /// Looks up a config of type T by id. The optional extension is passed straight to the
        /// config manager; here it is used for level-dependent lookups.
        /// </summary>
        private static T _GetConfig<T>(long id, VaryingExtension ex = null) where T : Config
        {
            return ConfigManager.Instance.GetConfigFromDic<T>(id, ex);
        }

        /// <summary>
        /// Skill ids come in blocks of ten levels. For example, 1003 gives level 3 and base 1001,
        /// and 1010 gives level 10 (a remainder of 0 maps to 10) and base 1001.
        /// </summary>
        public static int GetSkillBattleBehaviorId(int behaviorId, out int level)
        {
            level = behaviorId % 10;
            if (level == 0)
            {
                level = 10;
            }
            return behaviorId - level + 1;
        }
        /// <summary>
        /// Same split, with blocks of twenty. For example, 2025 gives level 5 and base 2021, and
        /// 2040 gives level 20 and base 2021.
        /// </summary>
        public static int GetStrategyBattleBehaviorId(int behaviorId, out int level)
        {
            level = behaviorId % 20;
            if (level == 0)
            {
                level = 20;
            }
            return behaviorId - level + 1;
        }
        public static Battle Create(BattleScene scene, BattleData data)
        {
            var battleConfig = _GetConfig<BattleConfig>(data.BattleId);
            Battle battle;
            // One center per defense group. Group i sits at battle point i+1, because point 0
            // belongs to the attackers.
            YKVector2d[] _defense = new YKVector2d[data.DefenseRoles.Count];
            for (int i = 0; i < _defense.Length; ++i)
            {
                _defense[i] = battleConfig.BattlePoints.GetPointCenter(i + 1);
            }
            battle = new ThreeKingdomsBattle(scene,battleConfig.BattlePoints.GetPointCenter(0), _defense);
            var tkBattle = (ThreeKingdomsBattle)battle;
            tkBattle.BattleType = (EBattleType)data.FightType;
            // Seeds the battle's random generator from the data, so the record decides its
            // sequence.
            battle.Random.setSeed(data.RandomSeed);
            tkBattle.IsCanManual = data.IsCanManual;
            tkBattle.AutoFight = !data.IsCanManual;
            tkBattle.powerComparer = true;
            // Role creation is wrapped in lambdas so the order of the two sides can be chosen
            // below.
            Action atk = () =>
            {
                for (int i = 0; i < data.AttackRoles.Count; ++i)
                {

                    FightRoleData frd = data.AttackRoles[i];
                    BattlePlayerInfo battlePlayerInfo = new BattlePlayerInfo(frd.Camp, frd.FightName, frd.FightLv, frd.FightPower);
                    // Roles with this Sid are skipped; their player info is built, but no
                    // BattleRole is created.
                    if (frd.Sid == 23201)
                    {
                        continue;
                    }
                    // Each attacker is placed at slot PositionIndex of point 0.
                    BattleRole battleRole = _CreateBattleRole(frd, scene, battleConfig.BattlePoints.GetPoint(0, frd.PositionIndex));
                    battleRole.Data.PlayerInfo = battlePlayerInfo;
                    tkBattle.AddAttacks(battleRole);
                }
            };
            Action def = () =>
            {
                for (int i = 0; i < data.DefenseRoles.Count; ++i)
                {
                    List<FightRoleData> rd = data.DefenseRoles[i];
                    for (int j = 0; j < rd.Count; ++j)
                    {
                        BattlePlayerInfo battlePlayerInfo = new BattlePlayerInfo(rd[j].Camp, rd[j].FightName, rd[j].FightLv, rd[j].FightPower);
                        if (rd[j].Sid == 23201)
                        {
                            continue;
                        }
                        // Defense group i uses point i+1, matching the centers computed above.
                        BattleRole battleRole = _CreateBattleRole(rd[j], scene, battleConfig.BattlePoints.GetPoint(i + 1, rd[j].PositionIndex));
                        battleRole.Data.PlayerInfo = battlePlayerInfo;
                        tkBattle.AddDefensers(i, battleRole);
                    }
                }
            };
            // powerComparer was set to true just above, so attackers are always added before
            // defenders here.
            if (tkBattle.powerComparer)
            {
                atk();
                def();
            }
            else
            {
                def();
                atk();
            }
            // Caster 0 serves the attackers and caster 1 serves the defenders. They are placed at
            // the centers of points 0 and 1.
            tkBattle.ThirtySixStratagems = new ThirtySixStratagemsCaster(tkBattle, 0, battleConfig.BattlePoints.GetPointCenter(0));
            tkBattle.ThirtySixStratagems2 = new ThirtySixStratagemsCaster(tkBattle, 1, battleConfig.BattlePoints.GetPointCenter(1));
            for (int i = 0; i < data.AttackThirtySixSkills.Count; ++i)
            {
                int lv;
                ThirtySixSkillData tss = new ThirtySixSkillData();
                tss.Level = data.AttackThirtySixSkills[i].Level;
                // The behavior config is fetched at the base id with the level split out of the
                // packed id. tss.Level separately keeps the data's own Level field.
                tss.BehaviorId = GetStrategyBattleBehaviorId(data.AttackThirtySixSkills[i].BehaviorId, out lv);

                tss.Id = data.AttackThirtySixSkills[i].Id;

                tkBattle.ThirtySixStratagems.AddStrategems(new ThirtySixStratagemsInfo(_GetConfig<BattleBehaviorConfig>(tss.BehaviorId, new LevelVaryingExtension(lv)).GetObject(), tss));
            }
            for (int i = 0; i < data.DefenseThirtySixSkills.Count; ++i)
            {
                int lv;
                ThirtySixSkillData tss = new ThirtySixSkillData();
                tss.Level = data.DefenseThirtySixSkills[i].Level;
                tss.BehaviorId = GetStrategyBattleBehaviorId(data.DefenseThirtySixSkills[i].BehaviorId, out lv);
                tss.Id = data.DefenseThirtySixSkills[i].Id;
                tkBattle.ThirtySixStratagems2.AddStrategems(new ThirtySixStratagemsInfo(_GetConfig<BattleBehaviorConfig>(tss.BehaviorId, new LevelVaryingExtension(lv)).GetObject(), tss));
            }
            // These listeners are attached only after every role and stratagem is in place.
            tkBattle.DuelListener = new BattleDuel(tkBattle);
            tkBattle.BattleRecordListener = new BattleSynchronousTool(tkBattle);
            return battle;
        }

        /// <summary>
        /// The role config is loaded at the role's level, so any level-dependent config values come
        /// from that lookup.
        /// </summary>
        private static BattleRole _CreateBattleRole(FightRoleData roleData, BattleScene scene, YKVector2d pos)
        {
            int level;
            BattleRoleConfig roleConfig = _GetConfig<BattleRoleConfig>(roleData.Sid, new LevelVaryingExtension(roleData.Level));
            BattleRole role = new BattleRole(scene);
            role.Name = roleConfig.Name;
            role.BattleBehaviors[EBehaviorType.Attack] = roleConfig.Attack == null ? null : roleConfig.Attack.GetObject();
            // A SkillId of 0 means no super skill. Otherwise the packed id is split into a base id
            // and a level before the behavior is loaded.
            role.BattleBehaviors[EBehaviorType.SuperSkill] = roleData.SkillId == 0 ? null : _GetConfig<BattleBehaviorConfig>(GetSkillBattleBehaviorId(roleData.SkillId, out level), new LevelVaryingExtension(level)).GetObject();
            BattleRoleData data = new BattleRoleData();
            data.Sid = roleData.Sid;
            data.Uid =roleData.Uid;
            data.TreasureId = roleData.TreasureSid;
            data.Stage = roleData.Stage;
            data.StarOrder = roleData.StarOrder;
            data.LV = roleData.Level;
            data.PositionIndex = roleData.PositionIndex;
            data.ArmsType = (EArmsType)roleData.SoldierType;
            // Every role built here is typed Chief.
            data.BattleRoleType = EBattleRoleType.Chief;

            // Most numeric fields arrive as integers scaled by 10000; for example, an Hp of
            // 1234500 becomes 123.45. Hp and RealMaxHp both take the current Hp field, while MaxHp
            // comes from its own field.
            data[ERoleProperty.Hp] = data.RealMaxHp = (double)roleData.Hp / 10000;
            data[ERoleProperty.MaxHp] = (double)roleData.MaxHp / 10000;
            // Troop count and level are copied unscaled, and max rage is fixed at 100.
            data[ERoleProperty.MaxTroops] = roleData.MaxSoldierNum;
            data[ERoleProperty.Rage] = (double)roleData.Anger / 10000;
            data[ERoleProperty.MaxRage] = 100;
            data[ERoleProperty.Aggro] = roleConfig.Aggro;
            data[ERoleProperty.MoveSpeed] = roleConfig.MoveSpeed;
            data[ERoleProperty.Level] = roleData.Level;
            data[ERoleProperty.Strength] = (double)roleData.Force / 10000;
            data[ERoleProperty.Intellect] = (double)roleData.Brains / 10000;
            data[ERoleProperty.Leadership] = (double)roleData.Govern / 10000;
            data[ERoleProperty.ChiefAttack] = (double)roleData.Attack / 10000;
            data[ERoleProperty.ChiefDefense] = (double)roleData.Defence / 10000;
            data[ERoleProperty.Hit] = (double)roleData.Hit / 10000;
            data[ERoleProperty.Dodge] = (double)roleData.Dodge / 10000;
            data[ERoleProperty.Crit] = (double)roleData.Crit / 10000;
            data[ERoleProperty.Tenacity] = (double)roleData.Tenacity / 10000;
            data[ERoleProperty.TroopsAttack] = (double)roleData.SAttack / 10000;
            data[ERoleProperty.TroopsDefense] = (double)roleData.SDefence / 10000;
            // Bonus fields become multipliers around 1. For example, a DamageBonus of 2500 gives
            // 1.25, and -2000 gives 0.8.
            data[ERoleProperty.DamageFactor] = (double)roleData.DamageBonus / 10000 + 1;
            data[ERoleProperty.HealFactor] = (double)roleData.RemedyBonus / 10000 + 1;
            data[ERoleProperty.AffectedDamageFactor] = (double)roleData.BearDamage / 10000 + 1;
            data[ERoleProperty.AffectedHealFactor] = (double)roleData.BearRemedy / 10000 + 1;
            data[ERoleProperty.StrengthDamageFactor] = (double)roleData.PhysicalAttackFactor / 10000 + 1;
            data[ERoleProperty.AffectedStrengthDamageFactor] = (double)roleData.PhysicalAttackReduceFactor / 10000 + 1;
            data[ERoleProperty.IntellectDamageFactor] = (double)roleData.MagicAttackFactor / 10000 + 1;
            data[ERoleProperty.AffectedIntellectDamageFactor] = (double)roleData.MagicAttackReduceFactor / 10000 + 1;

            data[ERoleProperty.OrdnanceDamage] = (double)roleData.OrdnanceDamage / 10000 + 1;
            // Here the value is subtracted from 1 instead: an OrdnanceDamageReduce of 2000 gives
            // 0.8.
            data[ERoleProperty.OrdnanceDamageReduce] = 1 - ((double)roleData.OrdnanceDamageReduce / 10000);
            data.CollisionWeight = roleConfig.CollisionWeight;
            data.CollisionRadius = roleConfig.CollisionRadius;
            data.PosType = roleConfig.PostitionType;

            // The spawn point is also set as the AI's destination below.
            role.Position = pos;
            role.Init(role.BattleBehaviors[EBehaviorType.Idle], data);
            role.Camp = roleData.Camp;
            role.IsCanDuel = roleConfig.IsCanDuel;
            BattleAI ai = new BattleAI();
            ai.Init(role);
            int alertRange = BattleDefine.ROLE_ALERT_RANGE;
            // Archers, and roles whose PositionIndex equals the Far position type, get an alert
            // range 10 larger than the default.
            if (data.ArmsType == EArmsType.Archer || data.PositionIndex == (int)ERolePosType.Far)
            {
                alertRange += 10;
            }
            
            ai.SetAlertRange(alertRange);
            ai.SetAttackRange(roleConfig.AttackMinRange, roleConfig.AttackMaxRange);
            ai.SetDestination(pos);
            // A role without a basic attack has aggro disabled.
            if (roleConfig.Attack == null)
            {
                role.Aggro.Enable = false;
            }
            
            role.Aggro.MinRangeLimit = roleConfig.AttackMinRange;
            // When this role is hit, the handler reads the role from args[0] and adds the config's
            // BeHitRage. The attack-hit and kill handlers below read their role from args[1].
            role.AddEvent((System.Enum)EActionEvent.BeHit, (args) =>
            {
                BattleRole role_B_Hit = (BattleRole)args[0];
                role_B_Hit.RageAddOnBeHit(role_B_Hit, roleConfig.BeHitRage);
            });
            role.AddEvent((System.Enum)EActionEvent.AtkBeHit, (args) =>
            {
                BattleRole role_B_Hit = (BattleRole)args[1];
                role_B_Hit.RageAddOnAtckBeHit(role_B_Hit, roleConfig.AtkRage);
            });
            role.AddEvent((System.Enum)EActionEvent.Kill, (args) =>
            {
                BattleRole role_Kill = (BattleRole)args[1];
                // Each kill grants a fixed 35 rage.
                role_Kill.RageAddOnKillEnemy(role_Kill, 35);
            });
            if (roleData.TreasureSid != 0)
            {
                data.Treasure = _GetConfig<TreasureConfig>(roleData.TreasureSid, new LevelVaryingExtension(roleData.TreasureLv));
                // A treasure bound to another role (nonzero ExclusiveRoleSid that differs from
                // this Sid) is dropped and grants no effects.
                if (data.Treasure.ExclusiveRoleSid != 0 && data.Treasure.ExclusiveRoleSid != roleData.Sid)
                {
                    data.Treasure = null;
                }
            }
            // Effects are created when the battle starts, not at spawn. data.Treasure is read at
            // that moment, its effects are added first and the role config's global effects
            // follow, each initialized with an empty process-data dictionary.
            role.Scene.AddEvent(EBattleEvent.BattleStart, (args) =>
            {
                if (data.Treasure != null)
                {
                    for (int j = 0; j < data.Treasure.Effects.Length; ++j)
                    {
                        Effect treasureEffect = Effect.CreateEffect<Effect>(data.Treasure.Effects[j].GetObject());
                        treasureEffect.Init(role, new Dictionary<string, object>());
                        role.AddEffects(treasureEffect);
                    }
                }
                for (int j = 0; j < roleConfig.GlobalEffects.Length; ++j)
                {
                    Effect roleEffect = Effect.CreateEffect<Effect>(roleConfig.GlobalEffects[j].GetObject());
                    roleEffect.Init(role, new Dictionary<string, object>());
                    role.AddEffects(roleEffect);
                }
            }, true);
            return role;
        }

        /// <summary>
        /// Returns the basic attack behavior from the role config with this id.
        /// </summary>
        public static BattleBehavior GetJiangAttack(long id)
        {
            BattleRoleConfig battleRoleConfig = ConfigManager.Instance.GetConfigFromDic<BattleRoleConfig>(id);
            return battleRoleConfig.Attack.GetObject();
        }
    }

}
