/*
 * While active, adds a fixed amount to the DamageFactor of each DamageEffect reported by the
 * role's effect-added event, but only when that role's StatusMask matches the configured status
 * bits. SetData builds the bit mask from the config's status list. OnEffectStart subscribes and
 * OnEffectEnd unsubscribes the event chosen by IsForSelf.
 */
using YoukiaCore;

namespace BattleSystem
{    
    /// <summary>
    /// 状态检测伤害增加效果
    /// </summary>
    public class CheckStatusDamageEffect : BattleEffect
    {
        /// <summary>
        /// 需要检查的状态
        /// </summary>
        public uint CheckStatusMark;
        /// <summary>
        /// 看是二者都有，还是任意有
        /// </summary>
        public bool IsCombine;
        public double DamageFactor;
        public bool IsForSelf;

        public CheckStatusDamageEffect(long id)
            : base(id)
        {
        }

        public CheckStatusDamageEffect()
            : base()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            CheckStatusDamageEffectConfig config = (CheckStatusDamageEffectConfig)args[0];
            CheckStatusMark = YKUtils.CombineMask(config.CheckStatus);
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

            // IsCombine needs every checked bit, otherwise any one bit is enough, and a zero mask
            // always passes. With mask 0110 and status 0010, any-mode passes and all-mode fails.
            if ((IsCombine && (target.StatusMask & CheckStatusMark) == CheckStatusMark) ||
                (!IsCombine && (target.StatusMask & CheckStatusMark) != 0  || CheckStatusMark == 0)) //得到这个状态
            {
                if (effect is DamageEffect)//效果为伤害修改类型，除去免疫类型效果的DAMAGE EFFECT处理
                {
                    DamageEffect damageEffect = (DamageEffect)effect;
                    // Additive, so several such effects on the same role stack their factors on
                    // one DamageEffect.
                    damageEffect.DamageFactor += DamageFactor;
                }
            }
        }
    }
}
