/*
 * Builds an AggroSkill from the inherited EffectSkillConfig data and adds no fields of its own.
 */
using System;
using BattleSystem;

namespace BattleSystem
{
    [Serializable]
    public class AggroSkillConfig:EffectSkillConfig
    {
        public override BattleSkill GetObject()
        {
            var skill=new AggroSkill();
            SetData(skill);
            return skill;
        }
    }
}
