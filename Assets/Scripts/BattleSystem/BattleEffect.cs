/*
 * Base class for effects that act on battle roles. SetData takes a BattleEffectConfig as args[0]
 * and copies its id, timing, cover flag, start/continued/end effect names, and the status and
 * effect-type lists folded into bitmasks. Subclasses call it first and then cast the same argument
 * to their own config type. OnEffectStart and OnEffectEnd run the base Effect handling. When the
 * caster is a DummyRole such as a bullet, they also dispatch CasterEffectStart or CasterEffectEnd,
 * with the target and this effect, to the role at the root of the caster chain.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// BattleEffect是基于BattleRole产生作用的Effect基类
    /// </summary>
    public abstract class BattleEffect : Effect, IConfigurable<BattleEffectConfig>
    {
        public virtual uint EffectTypeMask
        {
            get
            {
                return _effectTypeMask;
            }
            set
            {
                _effectTypeMask = (uint)value;
            }
        }
        public BattleEffect(long id)
            : base(id) { }

        public BattleEffect()
        { }
        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);

            if (Caster is DummyRole)
            {
                ((DummyRole)Caster).RootCaster.DispatchEvent(EAvatarEvent.CasterEffectStart, new object[] { target, this });
            }
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);

            if (Caster is DummyRole)
            {
                ((DummyRole)Caster).RootCaster.DispatchEvent(EAvatarEvent.CasterEffectEnd, new object[] { target, this });
            }
        }

        private BattleEffectConfig _config;
        public BattleEffectConfig Config { get { return _config; } }
        /// <summary>
        /// Stores the config only for the Config property; SetData neither reads nor writes it.
        /// </summary>
        public void SetConfig(BattleEffectConfig config)
        {
            _config = config;
        }

        public String StartEffect;
        public String ContinuedEffect;
        public String EndEffect;
        private uint _effectTypeMask;

        public override void SetData(params object[] args)
        {
            BattleEffectConfig config = (BattleEffectConfig)args[0];
            ID = config.id;
            Duration = config.Duration;
            StartEffect = config.StartEffect;
            ContinuedEffect = config.ContinueEffect;
            EndEffect = config.EndEffect;
            Interval = config.Interval;
            Cover = config.IsCover;
            // CombineMask merges the listed enum values into one bitmask; the effect types are
            // merged the same way on the next line.
            EffectStatusMask = YKUtils.CombineMask<ERoleStatus>(config.EffectStatus);
            EffectTypeMask = YKUtils.CombineMask<EEffectType>(config.EffectTypes);
        }

    }
}
