/*
 * Describes a probability branch for CheckProbabilityEffect: one effect group for success and
 * another for failure.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class CheckProbabilityEffectConfig : BattleEffectConfig
    {
        [ConfigComment("概率成功后释放的效果组")]
        public readonly BattleEffectConfig[] WorkingEffects;

        [ConfigComment("概率失败后释放的效果组")]
        public readonly BattleEffectConfig[] LoseEffects;

        /// <summary>
        /// Defaults to 1 when unset; the attribute gives its range as 0 to 1.
        /// </summary>
        [ConfigComment("概率值（0-1）")]
        public readonly double Probability=1;

        protected override Type GetEffectType()
        {
            return typeof (CheckProbabilityEffect);
        }
    }
}
