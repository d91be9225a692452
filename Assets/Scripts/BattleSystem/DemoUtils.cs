/*
 * Builds demo battle units with hard-coded stats and wires each one to a fresh BattleAI:
 * CreateJiang, CreateXiaoBing, a fortress, and a CreateJuMa unit derived from a fortress that
 * reflects part of the damage it takes. It also builds simple behaviors: a duel, a troop melee
 * attack and a tracking-bullet attack. Each factory assigns behaviors and position before
 * role.Init, hands Init the Idle behavior from BattleBehaviors, and only then creates the AI.
 * Behavior configs are filled by field name through ConfigUtils.SetConfigValue.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
	public static class DemoUtils
	{
		/// <summary>
		/// This shared System.Random is separate from the battle's own random source, so the
		/// cooldowns it jitters do not come from that source.
		/// </summary>
		public static Random Random = new Random();

		public static BattleRole CreateJiang(BattleScene scene, long sid, string name, Behavior attack, Behavior skill, double attackRange, YKVector2d position, double moveSpeed, int rage, long mountId = 0, EArmsType armsType = EArmsType.Rider)
		{
			BattleRole role = new BattleRole(scene);
			role.Name = name;
			role.BattleBehaviors[EBehaviorType.Attack] = attack;
			role.BattleBehaviors[EBehaviorType.SuperSkill] = skill;

			BattleRoleData data = new BattleRoleData();
			data.Sid = sid;
			// Uid is offset by 100 from the scene's generated id.
			data.Uid = scene.GenerateUUID() + 100;
			data.MountId = mountId;
			data.ArmsType = armsType;
			data[ERoleProperty.Hp] = 5000;
			data[ERoleProperty.MaxHp] = 5000;
			data[ERoleProperty.MoveSpeed] = (int)moveSpeed;
			data[ERoleProperty.MaxRage] = 100;
			data[ERoleProperty.Rage] = rage;
			// Strength is derived from the sid, so sid 1150 gives 50.
			data[ERoleProperty.Strength] = sid - 1100;
			data[ERoleProperty.ChiefAttack] = 50;
			data[ERoleProperty.ChiefDefense] = 50;
			data[ERoleProperty.TroopsAttack] = 50;
			data[ERoleProperty.TroopsDefense] = 50;
			data[ERoleProperty.MaxTroops] = 12;
			data[ERoleProperty.Leadership] = 20;
			data[ERoleProperty.Aggro] = 100;
			data.CollisionWeight = 10;
			data.CollisionRadius = 2.0;
			// Ranges under 7 make a Near unit and anything else a Far one, which feeds Near/Far
			// checks such as the one in ArmyRestrainDamage.
			data.PosType = attackRange < 7 ? ERolePosType.Near : ERolePosType.Far;

			role.Position = position;
			role.Init(role.BattleBehaviors[EBehaviorType.Idle], data);
			role.Aggro.SetAlertRange(30);

			BattleAI ai = new BattleAI();
			ai.Init(role);
			ai.SetAlertRange(30);
			ai.SetAttackRange(0, attackRange);
			ai.SetDestination(position);

			if (skill != null)
			{
				// The first super-skill cooldown is random in [6, 16) seconds.
				role.CdManager.SetCd(((BattleBehavior)skill).ID, Random.NextDouble() * 10 + 6);
			}

			return role;
		}

		public static BattleRole CreateXiaoBing(BattleScene scene, long sid, string name, int camp, Behavior attack, double attackRange, YKVector2d position)
		{
			BattleRole role = new BattleRole(scene);
			role.Name = name;
			role.BattleBehaviors[EBehaviorType.Attack] = attack;

			BattleRoleData data = new BattleRoleData();
			data.Sid = sid;
			// Troops get no Uid here, unlike CreateJiang and CreateFortress.
			data.BattleRoleType = EBattleRoleType.Troop;
			data[ERoleProperty.Hp] = 1000;
			data[ERoleProperty.MaxHp] = 1000;
			data[ERoleProperty.MoveSpeed] = 7.5;
			data[ERoleProperty.MaxTroops] = 12;
			data[ERoleProperty.Leadership] = 20;
			data[ERoleProperty.Aggro] = 100;
			data.CollisionWeight = 5;
			data.PosType = attackRange < 7 ? ERolePosType.Near : ERolePosType.Far;

			// Far troops have their attack behavior and aggro disabled.
			if (data.PosType == ERolePosType.Far)
			{
				((BattleBehavior)attack).Enable = false;
				role.Aggro.Enable = false;
			}

			role.Position = position;
			role.Init(role.BattleBehaviors[EBehaviorType.Idle], data);
			// Camp is set after Init here, while CreateJuMa sets it before Init.
			role.Camp = camp;
			role.Aggro.SetAlertRange(40);

			BattleAI ai = new BattleAI();
			ai.Init(role);
			ai.SetAlertRange(40);
			ai.SetAttackRange(0, attackRange);
			ai.SetDestination(position);

			return role;
		}

		public static BattleRole CreateFortress(BattleScene scene, long sid, string name, Behavior attack, YKVector2d position)
		{
			BattleRole role = new BattleRole(scene);
			role.Name = name;
			role.BattleBehaviors[EBehaviorType.Attack] = attack;

			BattleRoleData data = new BattleRoleData();
			data.Sid = sid;
			data.Uid = scene.GenerateUUID() + 100;
			data[ERoleProperty.Hp] = 20000;
			data[ERoleProperty.MaxHp] = 20000;
			data[ERoleProperty.MoveSpeed] = 0;
			data[ERoleProperty.Leadership] = 20;
			data.CollisionWeight = 5;

			// PosType Other makes the fortress count as a ordnance-type unit in CalculateDamage's
			// multipliers.
			data.PosType = ERolePosType.Other;

			role.Position = position;
			role.Init(role.BattleBehaviors[EBehaviorType.Idle], data);
			role.Aggro.SetAlertRange(30);

			BattleAI ai = new BattleAI();
			ai.Init(role);
			ai.SetAlertRange(30);
			ai.SetAttackRange(0, 25);
			ai.SetDestination(position);

			return role;
		}

		public static BattleRole CreateJuMa(BattleScene scene, BattleRole fortress, YKVector2d posOffset)
		{
			BattleRole role = new BattleRole(scene);

			BattleRoleConfig config = ConfigManager.Instance.GetConfigFromDic<BattleRoleConfig>(23001);

			// The tier is Stage/10, capped at 3. Example: Stage 25 gives tier 2, the name suffix 3
			// and Sid 330023.
			int qishu = fortress.Data.Stage / 10;
			if (qishu > 3)
			{
				qishu = 3;
			}
			role.Name = config.Name + (qishu + 1);

			BattleRoleData data = new BattleRoleData();
			switch (qishu)
			{
				case 0:
					data.Sid = 33002;
					break;
				case 1:
					data.Sid = 330022;
					break;
				case 2:
					data.Sid = 330023;
					break;
				case 3:
					data.Sid = 330024;
					break;
				default:
					data.Sid = 33002;
					break;
			}
			data[ERoleProperty.Aggro] = config.Aggro;
			data[ERoleProperty.MoveSpeed] = config.MoveSpeed;
			data.CollisionWeight = config.CollisionWeight;
			data.CollisionRadius = config.CollisionRadius;
			data.PosType = config.PostitionType;
			// HP, MaxHp and RealMaxHp all start at 20% of the fortress's MaxHp.
			data[ERoleProperty.Hp] = data.RealMaxHp = fortress.Data[ERoleProperty.MaxHp] * 0.2;
			data[ERoleProperty.MaxHp] = data[ERoleProperty.Hp];
			data[ERoleProperty.ChiefDefense] = fortress.Data[ERoleProperty.ChiefDefense];
			data[ERoleProperty.Level] = fortress.Data.Stage;
			// Hit and every damage and heal factor are set to 1 so that CalculateDamage and
			// CalculateHeal multiply by neutral values.
			data[ERoleProperty.Hit] = 1;
			data[ERoleProperty.DamageFactor] = 1;
			data[ERoleProperty.HealFactor] = 1;
			data[ERoleProperty.AffectedDamageFactor] = 1;
			data[ERoleProperty.AffectedHealFactor] = 1;
			data[ERoleProperty.StrengthDamageFactor] = 1;
			data[ERoleProperty.AffectedStrengthDamageFactor] = 1;
			data[ERoleProperty.IntellectDamageFactor] = 1;
			data[ERoleProperty.AffectedIntellectDamageFactor] = 1;
			data[ERoleProperty.OrdnanceDamage] = 1;
			data[ERoleProperty.OrdnanceDamageReduce] = 1;

			// With no attack or super skill, the unit only absorbs hits.
			role.BattleBehaviors[EBehaviorType.Attack] = null;
			role.BattleBehaviors[EBehaviorType.SuperSkill] = null;

			role.Camp = fortress.Camp;
			role.Position = fortress.Position + posOffset;
			role.Direction = fortress.Direction;

			role.Init(role.BattleBehaviors[EBehaviorType.Idle], data);

			// args[1] is the DamageEffect and args[2] the int damage taken. The hit is traced back
			// to a bullet's RootCaster before any damage is reflected.
			role.AddEvent(EBattleRoleEvent.RoleDamaged, (object[] args) =>
			{
				DamageEffect effect = (DamageEffect)args[1];
				BattleRole caster = effect.Caster as BattleRole;
				//反伤子弹
				if (caster is Bullet)
				{
					caster = (caster as Bullet).RootCaster;
				}
				// Casters whose PosType has enum value 0 take no reflected damage.
				if (caster.Data.PosType != 0)
				{
					// The reflected share is Level × 0.005 + 0.05, rounded up. Example: Level 20
					// gives 0.15, so 200 damage reflects 30.
					int damage_bk = (int)Math.Ceiling((int)args[2] * ((int)data[ERoleProperty.Level] * 0.005 + 0.05));
					int injured;
					BattleUtils.ApplyDamage(caster, damage_bk, out injured);
					// The reflected hit raises RoleDamaged on the caster with the same argument
					// layout, using false for the last slot.
					caster.DispatchEvent(EBattleRoleEvent.RoleDamaged, new object[] { caster, effect, damage_bk, injured, false});
				}
			}, false, false);

			AddInmunityEffect(role);

			return role;
		}

		public static void AddInmunityEffect(this BattleRole battleRole)
		{
			// An effect whose EffectStatusMask shares any bit with the constant mask makes the
			// filter return false. Every other effect returns true.
			battleRole.AddEffectFilter((Effect effect) =>
			{
				if ((effect.EffectStatusMask & 772354u) != 0)
				{
					return false;
				}
				return true;
			});
		}
		
		public static Behavior CreateDuel()
		{
			BattleBehavior behavior = new BattleBehavior();
			behavior.ID = 20000;
			// The duel lasts 1.2 seconds and deals its damage 0.01 seconds in.
			behavior.Duration = 0.3 * 4;
			behavior.BehaviorEffect = new string[] { "CinemaClips/dantiao/dantiao_01" };

			AggroSkill skill = new AggroSkill();
			DamageEffectConfig damageConfig = new DamageEffectConfig();
			// Config fields are set by name, and the DamageEffect is built later through
			// ReflectionData with the config as its constructor argument.
			ConfigUtils.SetConfigValue(damageConfig, "id", 10001L);
			ConfigUtils.SetConfigValue(damageConfig, "Duration", 0f);
			ConfigUtils.SetConfigValue(damageConfig, "FixedDamage", 6f);
			skill.SkillEffects.Add(new ReflectionData<Effect>(typeof(DamageEffect), new object[] { damageConfig }));

			behavior.AddActionEvent(0.01f, skill);

			return behavior;
		}

		public static Behavior CreateXiaoBingAttack()
		{
			BattleBehavior behavior = new BattleBehavior();
			behavior.ID = 10000;
			behavior.Duration = 0.3f * 1;
			// The cooldown falls in [0.5, 1.0) seconds and is drawn once per created behavior.
			behavior.Cd = 0.5f + Random.NextDouble() * 0.5f;
			behavior.BehaviorAnim = "attack";
			AggroSkill skill = new AggroSkill();
			// The hit lands 0.2 seconds into the 0.3-second attack.
			behavior.AddActionEvent(0.2, skill);

			return behavior;
		}

		//追踪子弹普攻
		public static Behavior CreateTrackBulletSkill(long id, int State = (int)TrackBulletType.TrackBullet_0)
		{
			BattleBehavior behavior = new BattleBehavior();
			behavior.ID = id;
			behavior.Duration = 0.3f ;
			behavior.Cd = 0f;
			behavior.BehaviorAnim = "attack";

			ConditionFilterSkill skill = new ConditionFilterSkill();
			TargetLockSkillConfig bulletEffect = new TargetLockSkillConfig();
			// One target is picked at random from those within range 30.
			skill.SortStyle = ESortStyleType.Random;//排序方式   
			skill.AttackRange = 30;
			skill.MaxHitCount = 1;

			List<BattleEffectConfig> skillEffect = new List<BattleEffectConfig>();
			ConfigUtils.SetConfigValue(bulletEffect, "Effects", skillEffect);
			ConfigUtils.SetConfigValue(bulletEffect, "Bullets", new List<BulletConfig>());

			TrackBulletConfig config = new TrackBulletConfig();

			ConfigUtils.SetConfigValue(config, "HitArray", new BattleSkillConfig[] { });
			ConfigUtils.SetConfigValue(config, "TriggerArray", new BattleSkillConfig[] { });
			// EndArray holds a lock skill with an empty Effects and Bullets list, while the hit
			// and trigger arrays are empty.
			ConfigUtils.SetConfigValue(config, "EndArray", new TargetLockSkillConfig[] { bulletEffect });

			// Only types 1 and 2 set a ContinueEffect path. Type 0 and any other value leave it
			// unset.
			switch (State)
			{
				case (int)TrackBulletType.TrackBullet_1:
					ConfigUtils.SetConfigValue(config, "ContinueEffect", "Effect/Role_effect/gongbing_effect/gongbing_attack_bullet");
					break;
				case (int)TrackBulletType.TrackBullet_2:
					ConfigUtils.SetConfigValue(config, "ContinueEffect", "Effect/Role_effect/gongbing_effect/gongbing_attack3_1_bullet");
					break;
				case (int)TrackBulletType.TrackBullet_0:
					break;
				default:
					break;
			}


			ConfigUtils.SetConfigValue(config, "Speed", 25.0f);
			ConfigUtils.SetConfigValue(config, "TimeOut", 6.0f);

			// The bullet flies at speed 25 on a parabolic arc with angle 30 and times out after 6
			// seconds.
			ConfigUtils.SetConfigValue(config, "ParabolicEnable", true);
			ConfigUtils.SetConfigValue(config, "Angle", 30);


			skill.Bullets.Add(new ReflectionData<Bullet>(typeof(TrackBullet), new object[] { config }));

			// The bullet fires 0.25 seconds into the 0.3-second behavior.
			behavior.AddActionEvent(0.25, skill);

			return behavior;
		}
	}
}
