/*
 * Holds buff data for a BuffEffect: bonuses to target properties, bonuses to caster properties, a
 * chance, and stacking settings.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class BuffEffectConfig : BattleEffectConfig
    {
        protected override Type GetEffectType()
        {
            return typeof(BuffEffect);
        }

        /// <summary>
        /// Every array here starts empty rather than null, so a buff with no bonuses has
        /// zero-length arrays.
        /// </summary>
        [ConfigComment("加成属性(数组)")]
        public readonly ERoleProperty[] Properties = new ERoleProperty[0];

        [ConfigComment("加成属性值(数组)")]
        public readonly double[] PropertyValues = new double[0];

        [ConfigComment("是否按乘法加成(数组)")]
        public readonly bool[] IsMults = new bool[0];

        [ConfigComment("释放者加成属性(数组)")]
        public readonly ERoleProperty[] CasterProperties = new ERoleProperty[0];

        [ConfigComment("释放者加成属性值(数组)")]
        public readonly double[] CasterPropertyValues = new double[0];

        /// <summary>
        /// Defaults to 1 when data leaves it out.
        /// </summary>
        [ConfigComment("Buff起效概率")]
        public readonly double Probability = 1;

        [ConfigComment("Buff是否可叠加")]
        public readonly bool IsStackable;
        /// <summary>
        /// Left unset it is 0, which the attribute text treats as no layer limit. IsStackable is
        /// false when unset.
        /// </summary>
        [ConfigComment("Buff可叠加最大层数，为0则无限")]
        public readonly int MaxLayers;
    }
}
