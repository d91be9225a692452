/*
 * Global tuning constants for battle formulas, read as a single cached config record: attack and
 * defense weights, stat conversion factors, defense constants and damage variance. The field
 * initializers give each value unless the loaded record sets it. Callers reach it through Get,
 * which looks up id 1 and reuses the result.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class BattleConstConfig : Config
    {
        [ConfigCommentAttribute("士兵攻击权重")]
        public readonly double K1 = 200;
        [ConfigCommentAttribute("武将攻击权重")]
        public readonly double K2 = 0.54f;
        [ConfigCommentAttribute("士兵防御权重")]
        public readonly double K3 = 1;
        [ConfigCommentAttribute("武将防御权重")]
        public readonly double K4 = 1;
        [ConfigCommentAttribute("物理免伤等级系数")]
        public readonly double K5 = 40;
        [ConfigCommentAttribute("技能伤害系数")]
        public readonly double K6 = 0.02f;
        [ConfigCommentAttribute("士兵数量系数")]
        public readonly double K7 = 2000;
        [ConfigCommentAttribute("策略免伤等级系数")]
        public readonly double K9 = 20;
        [ConfigCommentAttribute("物理技物理权重")]
        public readonly double K10 = 1;
        [ConfigCommentAttribute("策略技智力权重")]
        public readonly double K11 = 1;
        [ConfigCommentAttribute("士兵技能权重")]
        public readonly double K12 = 0.2f;
        [ConfigCommentAttribute("武力->物攻转化系数")]
        public readonly double C1_1 = 1;
        [ConfigCommentAttribute("武力->物防转化系数")]
        public readonly double C1_2 = 0.2f;
        [ConfigCommentAttribute("智力->策攻转化系数")]
        public readonly double C1_3 = 1;
        [ConfigCommentAttribute("智力->策防转化系数")]
        public readonly double C1_4 = 1;
        [ConfigCommentAttribute("统帅->士兵攻击转化系数")]
        public readonly double C2_1 = 800;
        [ConfigCommentAttribute("统帅->士兵防御转化系数")]
        public readonly double C2_2 = 5;
        [ConfigCommentAttribute("防御常数")]
        public readonly double C3 = 1500;
        [ConfigCommentAttribute("智力技能免伤常数")]
        public readonly double C4 = 500;
        [ConfigCommentAttribute("士兵战死比例浮动基数")]
        public readonly double C6 = 0.15f;
        [ConfigCommentAttribute("战损数量对死亡比例的影响权重")]
        public readonly double C7 = 0.5;
        [ConfigCommentAttribute("普通攻击伤害浮动比例")]
        public readonly double C8 = 0.05f;

        /// <summary>
        /// Cache for Get; once it holds an instance this class never replaces it.
        /// </summary>
        private static BattleConstConfig _inst;

        public static BattleConstConfig Get()
        {
            // Only a null cache triggers the lookup of id 1, so every later call returns the same
            // instance.
            if (_inst == null)
                _inst = ConfigManager.Instance.GetConfigFromDic<BattleConstConfig>(1);
            return _inst;
        }
    }
}
