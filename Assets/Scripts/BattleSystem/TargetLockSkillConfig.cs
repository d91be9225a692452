/*
 * Builds a TargetLockSkill using only the inherited EffectSkillConfig data.
 */
using System;

namespace BattleSystem
{
    [Serializable]
    public class TargetLockSkillConfig:EffectSkillConfig
    {
        public override BattleSkill GetObject()
        {
            var skill=new TargetLockSkill();
            SetData(skill);
            return skill;
        }
    }
}
