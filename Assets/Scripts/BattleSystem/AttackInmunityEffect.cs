/*
 * Cancels damage of configured attack types by a random roll, as a battle effect that listens on
 * the role it sits on for one of two effect-added events, chosen by IsForSelf. SetData copies the
 * config, OnEffectStart subscribes OnEffect and OnEffectEnd unsubscribes the same handler. A
 * matching DamageEffect that passes the roll gets its DamageFactor set to zero and a
 * total-avoidance event is raised. A positive immunity count limits how many times this can happen
 * before the effect clears itself by its config id.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class AttackInmunityEffect : BattleEffect
    {
        /// <summary>
        /// Config id, passed to ClearEffect to remove this effect once its immunity count runs out.
        /// </summary>
        private long m_nSid;
        private bool IsForSelf;
        List<EAttackType> attackType;
        bool m_bIsIgonreAllAttack;
        /// <summary>
        /// Immunity count from config; zero or less means there is no count limit and only the
        /// probability roll applies.
        /// </summary>
        double m_nIgonreMaxTime;
        double m_nIgonreRemainTime;
        double m_nProblity;

        public AttackInmunityEffect(long id)
            : base(id)
        {
        }

        public AttackInmunityEffect():base()
        {
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            // IsForSelf is set in SetData, so SetData must run before this, and it must not change
            // before OnEffectEnd, or the removal targets the other event.
            target.AddEvent(IsForSelf ? EAvatarEvent.EffectBeAdd : EAvatarEvent.EffectAdd,OnEffect);
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            target.RemoveEvent(IsForSelf ? EAvatarEvent.EffectBeAdd : EAvatarEvent.EffectAdd, OnEffect);
        }

        private void OnEffect(params object[] args)
        {
            BattleRole target = (BattleRole)args[0];
            Effect effect = (Effect)args[1];
            if (effect is DamageEffect)//伤害类效果是否免疫
            {
                DamageEffect damageEffect = effect as DamageEffect;
                if (attackType.Contains(damageEffect.AttackType))
                {
                    //检查免疫次数
                    if(m_nIgonreMaxTime > 0)
                    {
                        // Counted mode: with InmunityTime 2, the first two successful rolls zero
                        // the damage and the second also calls ClearEffect; at a count of 0 later
                        // hits are not blocked.
                        if(m_nIgonreRemainTime > 0)
                        {
                            if (GetProbilityResult(target))
                            {
                                m_nIgonreRemainTime--;
                                damageEffect.DamageFactor = 0;//造成伤害清0
                                target.DispatchEvent(EBattleRoleEvent.RoleTotalAvoidence, target, this);
                                if (m_nIgonreRemainTime <= 0)
                                {
                                    target.ClearEffect(m_nSid);//清除该免疫效果
                                }
                            }
                        }
                    
                    }
                    else
                    {
                        if (GetProbilityResult(target))
                        {
                            damageEffect.DamageFactor = 0;
                            target.DispatchEvent(EBattleRoleEvent.RoleTotalAvoidence, target, this);
                        }
                    }
                    
                }
            }
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            AttackInmunityEffectConfig config = (AttackInmunityEffectConfig)args[0];
            m_nSid = config.id;
            IsForSelf = config.IsForSelf;
            attackType = config.AttackType;
            m_nIgonreMaxTime = config.InmunityTime;
            m_nIgonreRemainTime = config.InmunityTime;
            m_nProblity = config.Probility;
        }

        //获取判定结果
        private bool GetProbilityResult(BattleRole role)
        {
            YKRandom random = role.Battle.Random;
            uint r = (uint)random.randomValue(0, 100);
            // Probility is a fraction scaled to the 0..100 roll: 0.3 passes when r is at most 30,
            // and 1 or more passes every roll.
            if (r <= m_nProblity*100)
            {
                return true;
            }
            return false;
          
        }

    }
}
