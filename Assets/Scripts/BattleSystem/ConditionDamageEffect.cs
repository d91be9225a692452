/*
 * While active, adds DamageFactor to each DamageEffect reported by the role's effect-added event
 * when the configured comparers hold for that role against Caster. SetData supplies the conditions
 * and the mode. OnEffectStart and OnEffectEnd subscribe and unsubscribe the event chosen by
 * IsForSelf.
 */
using YoukiaCore;

namespace BattleSystem
{    
    /// <summary>
    /// 状态检测伤害增加效果
    /// </summary>
    public class ConditionDamageEffect : BattleEffect
    {
        /// <summary>
        /// 触发比较器
        /// </summary>
        public BattleComparerConfig[] Conditions;
        /// <summary>
        /// 条件是否需要全部满足
        /// </summary>
        public bool IsCombine;

        public double DamageFactor;

        public bool IsForSelf;

        /// <summary>
        /// Passed to the comparers; SetData does not set it, so it stays 0 unless it is assigned
        /// from outside.
        /// </summary>
        public double SceneEventParam;

        public ConditionDamageEffect(long id)
            : base(id)
        {
        }

        public ConditionDamageEffect()
            : base()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            ConditionDamageEffectConfig config = (ConditionDamageEffectConfig)args[0];
            Conditions = config.Conditions;
            IsCombine = config.IsCombine;
            IsForSelf = config.IsForSelf;
            DamageFactor = config.DamageFactor;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            target.AddEvent(IsForSelf ? EAvatarEvent.EffectBeAdd : EAvatarEvent.EffectAdd, OnEffect);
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

            // The conditions are evaluated for every reported effect, damage or not, before the
            // type check. An empty list counts as met, all-mode needs every result true and
            // any-mode needs one.
            bool isActive;
            //条件是否为空，如果为空默认满足条件
            if (Conditions.Length > 0)
            {
                if (IsCombine)
                {
                    isActive = true;
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        isActive &= Conditions[i].GetComparerResult(target, (BattleRole)Caster, SceneEventParam);
                    }
                }
                else
                {
                    isActive = false;
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        isActive |= Conditions[i].GetComparerResult(target, (BattleRole)Caster, SceneEventParam);
                    }
                }
            }
            else
            {
                isActive = true;
            }

            // Additive: a factor of 0.2 on a DamageFactor of 1 leaves 1.2, and several such
            // effects stack.
            if (isActive && effect is DamageEffect) //得到这个状态
            {
                DamageEffect damageEffect = (DamageEffect)effect;
                damageEffect.DamageFactor += DamageFactor;
            }
        }
    }
}
