/*
 * Temporarily replaces one behaviour slot of a role. OnEffectStart saves the current behaviour of
 * BehaviorType, SuperSkill by default, and installs SwitchBehavior; OnEffectEnd puts the saved one
 * back.
 */
using YoukiaCore;

namespace BattleSystem
{
    public class SwitchSkillEffect : BattleEffect
    {
        public BattleBehavior SwitchBehavior;
        public EBehaviorType BehaviorType = EBehaviorType.SuperSkill;
        /// <summary>
        /// Holds whatever occupied the slot at start, so overlapping switches on one slot restore
        /// correctly only if they end in the reverse order of starting.
        /// </summary>
        private BattleBehavior _behavior;

        public SwitchSkillEffect(long id) : base(id) { }

        public SwitchSkillEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (SwitchSkillEffectConfig)args[0];

            SwitchBehavior = config.SwitchBehavior.GetObject();
            BehaviorType = config.BehaviorType;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            _behavior = ((BattleRole)target).BattleBehaviors[BehaviorType] as BattleBehavior;
            ((BattleRole)target).BattleBehaviors[BehaviorType] = SwitchBehavior;
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            ((BattleRole)target).BattleBehaviors[BehaviorType] = _behavior;
        }
    }
}
