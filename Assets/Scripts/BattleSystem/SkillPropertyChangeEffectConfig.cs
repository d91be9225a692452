/*
 * Names a target skill by ID and describes property changes as strings, for
 * SkillPropertyChangeEffect, with a settable VaryingExtension.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class SkillPropertyChangeEffectConfig : BattleEffectConfig, IVaryingExtensionRef
    {
        protected override Type GetEffectType()
        {
            return typeof (SkillPropertyChangeEffect);
        }

        [ConfigComment("目标技能ID")]
        public readonly long TargetSkillId;

        [ConfigComment("修改的属性名称")]
        public readonly string SkillProperties;

        [ConfigComment("修改的属性值")]
        public readonly string ChangeValues;

        [ConfigComment("修改的属性的运算符号")]
        public readonly string Operators;

        public VaryingExtension VaryingExtension { get; set; }
    }
}
