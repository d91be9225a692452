/*
 * Heals the holder by a percentage of the damage from a chosen kind of hit. OnEffectStart maps the
 * configured condition to one action event and subscribes OnEffect to it on the holder;
 * OnEffectEnd unsubscribes from that same event. OnEffect checks the attack type and which side of
 * the hit the holder is on. OnTriggerVampire then heals the holder, capped at its RealMaxHp, and
 * raises RoleHealed.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 吸血效果
    /// </summary>
    public class VampireEffect : BattleEffect
    {
        private EAttackType attackType;
        private EVampireConditionType conditionType;
        private double vampireValue;
        /// <summary>
        /// Starts as Hurt, so a condition matching none of the branches below keeps the previous
        /// value, which is Hurt on the first start.
        /// </summary>
        private EActionEvent _event = EActionEvent.Hurt;

        private Avatar _target;

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            _target = target;
            if (conditionType == EVampireConditionType.Hurt)
            {
                _event = EActionEvent.Hurt;
            }
            else if (conditionType == EVampireConditionType.BeHurt)
            {
                _event = EActionEvent.BeHurt;
            }
            else if (conditionType == EVampireConditionType.BeHit)
            {
                _event = EActionEvent.BeHit;
            }
            else if (conditionType == EVampireConditionType.AtkBeHit)
            {
                _event = EActionEvent.AtkBeHit;
            }
            else if (conditionType == EVampireConditionType.BeCrit)
            {
                _event = EActionEvent.BeCrit;
            }
            else if (conditionType == EVampireConditionType.AtkBeCrit)
            {
                _event = EActionEvent.AtkBeCrit;
            }
            else if (conditionType == EVampireConditionType.BeHitBySkill)
            {
                _event = EActionEvent.BeHitBySkill;
            }
            else if (conditionType == EVampireConditionType.SkillBeHit)
            {
                _event = EActionEvent.SkillBeHit;
            }
            else if (conditionType == EVampireConditionType.BeCritBySkill)
            {
                _event = EActionEvent.BeCritBySkill;
            }
            else if(conditionType == EVampireConditionType.SkillBeCrit)
            {
                _event = EActionEvent.SkillBeCrit;
            }
			// The chosen event stays in _event, so OnEffectEnd removes the handler from that same
			// event.
			target.AddEvent(_event, OnEffect);
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            target.RemoveEvent(_event, OnEffect);
        }

        /// <summary>
        /// Arguments follow DamageEffect's order: victim, attacker, damage, then the DamageEffect.
        /// attackType must equal the effect's type exactly.
        /// </summary>
        private void OnEffect(params object[] args)
        {
            Avatar self = (Avatar)args[0];
            Avatar enemy = (Avatar)args[1];
            int damage = (int)args[2];
            DamageEffect effect = (DamageEffect)args[3];
            if (effect.AttackType == attackType)
            {
                // These conditions reward the attacker side, so the heal runs only when the
                // attacker argument is the holder.
                if (conditionType == EVampireConditionType.Hurt
                    || conditionType == EVampireConditionType.AtkBeCrit
                    || conditionType == EVampireConditionType.AtkBeHit
                    || conditionType == EVampireConditionType.SkillBeCrit
                    || conditionType == EVampireConditionType.SkillBeHit)
                {
                    if (enemy == _target)
                    {
                        OnTriggerVampire(enemy, self, damage, effect);
                    }
                }

                // These conditions reward the victim side, so the heal runs only when the victim
                // argument is the holder.
                if (conditionType == EVampireConditionType.BeHurt
                    || conditionType == EVampireConditionType.BeCrit
                    || conditionType == EVampireConditionType.BeHit
                    || conditionType == EVampireConditionType.BeHitBySkill
                    || conditionType == EVampireConditionType.BeCritBySkill)
                {
                    if (self == _target)
                    {
                        OnTriggerVampire(self, enemy, damage, effect);
                    }
                }
            }
        }

        private void OnTriggerVampire(Avatar self, Avatar enemy, int damage, DamageEffect effect)
        {
            // The holder is always the one healed, and only while it is not Injured and its HP is
            // above zero.
            if (!_target.StatusCheck((uint)ERoleStatus.Injured) && _target.Data[ERoleProperty.Hp] > 0)
            {
                // Rounded up: 250 damage at vampireValue 12 heals 30, and 101 damage at 10 heals
                // 11.
                int realDamage = (int)Math.Ceiling(damage * vampireValue / 100);

                double healValue = _target.Data[ERoleProperty.Hp];
                double realHealValue = realDamage;
                healValue += realDamage;
                // Example: HP 980 of RealMaxHp 1000 with a heal of 30 is capped at 1000, so
                // RoleHealed reports 20.
                if (healValue > _target.Data.RealMaxHp)
                {
                    healValue = _target.Data.RealMaxHp;
                    realHealValue = _target.Data.RealMaxHp - _target.Data[ERoleProperty.Hp];
                }
                _target.Data[ERoleProperty.Hp] = healValue;
                _target.DispatchEvent(EBattleRoleEvent.RoleHealed, _target, this, (int)realHealValue);
            }
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (VampireEffectConfig)args[0];
            conditionType = config.conditionType;
            attackType = config.AttackType;
            vampireValue = config.VampireValue;
        }
    }
}
