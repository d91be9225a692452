/*
 * Casts a set of configured skills when the effect ends. SetData converts each configured skill
 * entry into a BattleSkill, and OnEffectEnd passes the caster and shared ProcessData to each
 * skill's OnEvent in list order.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 释放指定技能效果
    /// </summary>
    public class SkillCastEffect : BattleEffect
    {
        public SkillCastEffect(long id) : base(id) { }

        public bool IsCoverPos;
        public List<BattleSkill> Skills = new List<BattleSkill>();

        public SkillCastEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (SkillCastEffectConfig)args[0];
            IsCoverPos = config.IsCoverPos;
            for (int i = 0; i < config.CasterSkills.Length; i++)
            {
                Skills.Add(config.CasterSkills[i].GetObject());
            }
        }

        public override bool OnEffectTrigger(Avatar target)
        {
            // A zero Duration returns false without calling the base trigger.
            return Duration != 0 && base.OnEffectTrigger(target);
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);

            var caster = Caster;
            // With IsCoverPos the skills are cast from a DummyRole that is built from the caster
            // but placed at the target's position and facing.
            if (IsCoverPos)
            {
                caster = new DummyRole();
                (caster as DummyRole).Init((BattleRole)Caster, ProcessData);
                caster.Position = target.Position;
                caster.Direction = target.Direction;
            }

            for (int i = 0; i < Skills.Count; i++)
            {
                Skills[i].OnEvent(caster, ProcessData);
            }
        }
    }
}
