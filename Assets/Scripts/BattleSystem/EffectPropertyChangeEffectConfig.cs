/*
 * Names a target effect by ID and describes property changes as strings, for
 * EffectPropertyChangeEffect. It also carries a VaryingExtension required by IVaryingExtensionRef.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{

    [Serializable]
    public class EffectPropertyChangeEffectConfig : BattleEffectConfig, IVaryingExtensionRef
    {
        protected override Type GetEffectType()
        {
            return typeof (EffectPropertyChangeEffect);
        }

        [ConfigComment("目标效果ID")]
        public readonly long TargetEffectId;

        [ConfigComment("修改的属性名称")]
        public readonly string EffectProperties;

        [ConfigComment("修改的属性值")]
        public readonly string ChangeValues;

        [ConfigComment("修改的属性的运算符号")]
        public readonly string Operators;

        /// <summary>
        /// Unlike the readonly fields, this is a settable property, so it can be assigned after
        /// construction.
        /// </summary>
        public VaryingExtension VaryingExtension { get; set; }
    }
}
