/*
 * Computes a damage amount once when the effect starts and applies it to the target each time the
 * effect triggers, then raises the role and action events that other effects listen to.
 * OnEffectStart stores the base value in _damageResult and resets _count. OnEffectTrigger takes
 * that value through crit/dodge correction, troop restraint and shields, rounds it up and applies
 * it. When the caster is a Bullet, events go to the bullet's RootCaster, so listeners on the
 * firing role see hits made by its projectiles. The shared ProcessData dictionary limits the Hurt
 * event to one dispatch per ProcessData.
 */
using System;
using YoukiaCore;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class DamageEffect : BattleEffect
    {
        public DamageEffect(long id) : base(id) { }

        /// <summary>
        /// Base damage from OnEffectStart, already multiplied by DamageFactor; every trigger starts
        /// its correction from this same value.
        /// </summary>
        private double _damageResult;
		/// <summary>
		/// Number of triggers since OnEffectStart; skill hit and crit events use it so they fire on
		/// the first trigger only.
		/// </summary>
		private int _count;
        // 对自已伤害公式中所使用的属性
        public ERoleProperty[] SkillProperties;
        // 技能属性对应的系数
        public double[] SkillFactors;
        // 攻击类型
        public EAttackType AttackType;
        // 固定伤害
        public double FixedDamage = 1;
        // 转换为目标属性值，
        public ERoleProperty[] TargetProperties = new ERoleProperty[0];
        // 目标转换属性值对应的系数
        public double[] TargetFactors = new double[0];
        // 固定减伤
        public double FixedReduceDamageRate;
        // 是否无视防御
        public bool IsIgnoreDef;
        // 是否受兵种影响
        public bool IsAffectedByTroops = true;
        // 伤害系数
        public double DamageFactor = 1;
        // 是否被弹出
        public bool IsRepelled;

        public DamageEffect() { }


        /// <summary>
        /// Copies the formula inputs from the DamageEffectConfig in args[0]. DamageFactor is not
        /// read here and keeps its current value, which PencentDamageEffect sets when it adds this
        /// effect.
        /// </summary>
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            DamageEffectConfig config = (DamageEffectConfig)args[0];
            SkillProperties = config.SkillProperties;
            SkillFactors = config.SkillFactors;
            AttackType = config.AttackType;
            TargetProperties = config.TargetProperties;
            TargetFactors = config.TargetFactors;
            FixedDamage = config.FixedDamage;
            FixedReduceDamageRate = config.FixedReduceDamageRate;
            IsIgnoreDef = config.IsIgnoreDef;
            IsAffectedByTroops = config.IsAffectedByTroops;
            IsRepelled = config.IsRepelled;
        }
        /// <summary>
        /// 计算伤害值
        /// </summary>
        /// <param name="target"></param>
        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            // For example, a formula result of 200 with DamageFactor 0.5 stores 100.
            _damageResult = DamageFactor * BattleUtils.CalculateDamage((BattleRole)Caster, (BattleRole)target, AttackType, SkillProperties, SkillFactors, TargetProperties, TargetFactors, FixedDamage, FixedReduceDamageRate, IsIgnoreDef, IsAffectedByTroops);
            // A result of zero or less, such as one from DamageFactor 0, drops the start,
            // continued and end effect references for the rest of this run; triggers still go
            // ahead with the stored value.
            if(_damageResult <= 0)
            {
                EndEffect = ContinuedEffect = StartEffect = null;
            }
			_count = 0;
        }

        public override bool OnEffectTrigger(Avatar target)
        {
            uint hitType;
            //暴击计算等
            double correctedDamage = BattleUtils.CorrectionDamage((BattleRole)Caster, (BattleRole)target, _damageResult, out hitType, 0u);
			// Counted right after correction, so on the first trigger _count is 1 and the skill
			// hit events below fire; on later triggers they do not.
			_count++;
            //兵种克制
            correctedDamage = BattleUtils.ArmyRestrainDamage((BattleRole)Caster, (BattleRole)target, correctedDamage);
            // 盾保护
            correctedDamage = BattleUtils.ApplyShield(target, correctedDamage);

            // Read before the damage is applied, so the kill check below fires only when this hit
            // takes HP from above zero to zero, not on a target that was already dead.
            var isZeroHp = target.Data[ERoleProperty.Hp] <= 0;
            int damage;
            // Rounded up, so a corrected value of 12.2 deals 13 and any positive fraction deals at
            // least 1; damage receives the amount that ApplyDamage writes out.
            var intCorrectedDamage = (int)Math.Ceiling(correctedDamage);
            BattleUtils.ApplyDamage((BattleRole)target, intCorrectedDamage, out damage);

            var effectTriggerCaster = Caster;
            //如果是子弹，则触发根源者
            if(Caster is Bullet)
            {
                effectTriggerCaster = ((Bullet)Caster).RootCaster;
            }

            //角色触发事件
            if((hitType & (uint)EAttackCorrectionMask.Dodge) != 0)
            {
                // A dodge raises only dodge events: no Stiff behavior, damage, hit, crit or kill
                // events follow in this branch.
                target.DispatchEvent(EBattleRoleEvent.RoleDodge, target, this);
                if (AttackType == EAttackType.Attack)
                {
                    target.DispatchEvent(EActionEvent.Dodge, target);
                    effectTriggerCaster.DispatchEvent(EActionEvent.AtkBeDodge, target);
                }
                else if (AttackType == EAttackType.IntellectSkill || AttackType == EAttackType.StrengthSkill)
                {
                    target.DispatchEvent(EActionEvent.DodgeBySkill, target);
                    effectTriggerCaster.DispatchEvent(EActionEvent.SkillBeDodge, target);
                }
            }
            else
            {
                var isCriticalHit = (hitType & (uint)EAttackCorrectionMask.Crit) != 0;
                if (intCorrectedDamage > 0)
                {
                    // Any positive hit puts the target into its Stiff behavior before the damage
                    // events go out.
                    target.DoBehavior(((BattleRole)target).BattleBehaviors[EBehaviorType.Stiff]);
                    target.DispatchEvent(EBattleRoleEvent.RoleDamaged, target, this, intCorrectedDamage, damage, isCriticalHit);
                    // The key lives in ProcessData, which effects created with the same
                    // ProcessData share, so Hurt goes to the caster once for all of them while
                    // BeHurt still fires on every hit.
                    if(!ProcessData.ContainsKey("HurtTrigger"))
                    {
                        effectTriggerCaster.DispatchEvent(EActionEvent.Hurt, target, effectTriggerCaster, intCorrectedDamage, this);
                        ProcessData.Add("HurtTrigger", 0);
                    }
                    target.DispatchEvent(EActionEvent.BeHurt, target, effectTriggerCaster, intCorrectedDamage, this);

					if(effectTriggerCaster is BattleRole && ((BattleRole)effectTriggerCaster).Name == "ThirtySixCaster")
					{
						target.DispatchEvent(EActionEvent.BeHurtByStrategy, target);
					}
                }
                if (AttackType == EAttackType.Attack)
                {
                    target.DispatchEvent(EActionEvent.BeHit, target, effectTriggerCaster, intCorrectedDamage);
                    effectTriggerCaster.DispatchEvent(EActionEvent.AtkBeHit, target, effectTriggerCaster, intCorrectedDamage);
                    if (isCriticalHit)
                    {
                        target.DispatchEvent(EActionEvent.BeCrit, target, effectTriggerCaster, intCorrectedDamage);
                        effectTriggerCaster.DispatchEvent(EActionEvent.AtkBeCrit, target, effectTriggerCaster, intCorrectedDamage);
                    }
                }
                else if (AttackType == EAttackType.IntellectSkill || AttackType == EAttackType.StrengthSkill)
                {
					// Skill damage raises hit and crit events only on the first trigger, while
					// Attack hits above raise them on every trigger.
					if(_count <= 1)
					{
						target.DispatchEvent(EActionEvent.BeHitBySkill, target, effectTriggerCaster, intCorrectedDamage);
						effectTriggerCaster.DispatchEvent(EActionEvent.SkillBeHit, target, effectTriggerCaster, intCorrectedDamage);
						if (isCriticalHit)
						{
							target.DispatchEvent(EActionEvent.BeCritBySkill, target, effectTriggerCaster, intCorrectedDamage);
							effectTriggerCaster.DispatchEvent(EActionEvent.SkillBeCrit, target, effectTriggerCaster, intCorrectedDamage);
						}
					}
                }
                if (target.Data[ERoleProperty.Hp] == 0 && !isZeroHp)
                {
                    effectTriggerCaster.DispatchEvent(EActionEvent.Kill, target, effectTriggerCaster);
                    target.DispatchEvent(EActionEvent.BeKilled, target, effectTriggerCaster);
                    if (AttackType == EAttackType.Attack)
                    {
                        target.DispatchEvent(EActionEvent.BeKilledByAtk, target, effectTriggerCaster);
                        effectTriggerCaster.DispatchEvent(EActionEvent.AtkBeKill, target, effectTriggerCaster);
                    }
                    else if (AttackType == EAttackType.IntellectSkill || AttackType == EAttackType.StrengthSkill)
                    {
                        target.DispatchEvent(EActionEvent.BeKilledBySkill, target, effectTriggerCaster);
                        effectTriggerCaster.DispatchEvent(EActionEvent.SkillBeKill, target, effectTriggerCaster);
                    }
                }
            }
            // The return value depends on Duration alone; the damage outcome does not affect it.
            return Duration != 0;
        }
    }
}
