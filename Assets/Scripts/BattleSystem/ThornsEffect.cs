/*
 * Reflects part of a damage hit when the holder deals damage (Hurt) or receives it (BeHurt).
 * OnEffectStart subscribes OnCauseDamage to the holder's matching event, and OnEffectEnd
 * unsubscribes from both events. OnCauseDamage filters by attack type and by whether the holder is
 * on the expected side of the hit. OnTriggerDamage then applies a percentage of the damage to the
 * holder itself, to the other party, or to every enemy of the holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 反伤效果
    /// </summary>
    public class ThornsEffect : BattleEffect
    {
        public double ThornsValue;
        public EThornsConditionType ConditionType;
        public EThornsRelationType RelationType;
        public List<EAttackType> AttackTypes;

        /// <summary>
        /// The avatar this effect was started on; it tells whether the holder is the attacker or
        /// the victim of a hit.
        /// </summary>
        private Avatar _target;

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            _target = target;
            if (ConditionType == EThornsConditionType.Hurt)
            {
                target.AddEvent(EActionEvent.Hurt, OnCauseDamage, false, false);
            }
            else if (ConditionType == EThornsConditionType.BeHurt)
            {
                target.AddEvent(EActionEvent.BeHurt, OnCauseDamage, false, false);
            }
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            target.RemoveEvent(EActionEvent.Hurt, OnCauseDamage);
            target.RemoveEvent(EActionEvent.BeHurt, OnCauseDamage);
        }

        /// <summary>
        /// Reads arguments in the order DamageEffect raises Hurt and BeHurt: victim, attacker,
        /// damage, then the DamageEffect. For Hurt the holder must be the attacker and for BeHurt
        /// the victim; in both cases OnTriggerDamage receives the holder first.
        /// </summary>
        private void OnCauseDamage(object[] args)
        {
            Avatar self = (Avatar)args[0];
            Avatar enemy = (Avatar)args[1];
            int damage = (int)args[2];
            DamageEffect effect = (DamageEffect)args[3];
            if (AttackTypes.Contains(effect.AttackType))
            {
                if (ConditionType == EThornsConditionType.Hurt && enemy == _target)
                {
                    OnTriggerDamage(enemy, self, damage, effect);
                }
                else if (ConditionType == EThornsConditionType.BeHurt && self == _target)
                {
                    OnTriggerDamage(self, enemy, damage, effect);
                }
            }
        }

        private void OnTriggerDamage(Avatar self, Avatar enemy, int damage, DamageEffect effect)
        {
            // Rounded up: 333 damage at ThornsValue 10 gives 33.3, so 34 is reflected.
            var realDamage = (int)Math.Ceiling(damage * ThornsValue / 100);
            int finalDamage;
            if (RelationType == EThornsRelationType.Self)
            {
                // Reflected damage goes straight to ApplyDamage, skipping correction and shields,
                // and this method raises only RoleDamaged with crit false, not Hurt or BeHurt.
                BattleUtils.ApplyDamage((BattleRole)self, realDamage, out finalDamage);
                self.DispatchEvent(EBattleRoleEvent.RoleDamaged, self, effect, realDamage, finalDamage, false);
                return;
            }
            else if (RelationType == EThornsRelationType.Enemy)
            {
                BattleUtils.ApplyDamage((BattleRole)enemy, realDamage, out finalDamage);
                enemy.DispatchEvent(EBattleRoleEvent.RoleDamaged, enemy, effect, realDamage, finalDamage, false);
            }
            else if (RelationType == EThornsRelationType.AllEnemy)
            {
                var role = ((BattleRole)self);
                // _cache is a field and is reused on every call rather than allocating a new list.
                role.GetInteractiveAvatars(ERoleRelationType.Enemy, _cache, true);
                for (int i = 0; i < _cache.Count; i++)
                {
                    BattleUtils.ApplyDamage((BattleRole)_cache[i], realDamage, out finalDamage);
                    _cache[i].DispatchEvent(EBattleRoleEvent.RoleDamaged, _cache[i], effect, realDamage, finalDamage, false);
                }
            }
        }

        private readonly List<SceneObject> _cache = new List<SceneObject>();

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (ThornsEffectConfig)args[0];
            ThornsValue = config.ThornValue;
            ConditionType = config.ConditionType;
            RelationType = config.RelationType;
            AttackTypes = config.AttackTypes;
        }
    }
}
