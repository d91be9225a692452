/*
 * Configuration side of EffectSkill. Its fields mirror the skill's public settings, with masks
 * given as enum arrays and effects and bullets as config lists. SetData copies them onto an
 * EffectSkill, reducing each mask array to one value and turning every effect and bullet config
 * into its runtime recipe through GetObject. Subclasses implement GetObject to create the matching
 * skill.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public abstract class EffectSkillConfig : BattleSkillConfig
    {
        /// <summary>
        /// 场景掩码
        /// </summary>
        [ConfigCommentAttribute("场景掩码")]
        public readonly ESceneObjectMask[] HitObjectMask = { ESceneObjectMask.All };

        /// <summary>
        /// 目标筛选
        /// </summary>
        [ConfigCommentAttribute("作用目标筛选：Self 自身；Allies 我方全体；AlliesExceptSelf 除自身外我方全体；All 全体；AllExceptSelf 除自身外全体；Enemy 敌方全体")]
        public readonly ERoleRelationType RelationType = ERoleRelationType.Enemy;

        /// <summary>
        /// 目标阵列
        /// </summary>
        [ConfigCommentAttribute("作用目标阵列：None 无；Near 前排；Far 中排；Other 后排（攻城器械）；All 全部")]
        public readonly ERolePosType[] TargetPosLimit = { ERolePosType.All };

        /// <summary>
        /// 最大击中数量
        /// </summary>
        [ConfigCommentAttribute("最大命中数量")]
        public readonly uint MaxHitCount;

        /// <summary>
        /// 命中范围
        /// 当设置为负数是时使用场景的体积鞋筛选目标
        /// </summary>
        [ConfigCommentAttribute("击中范围半径")]
        public readonly double AttackRange = 50;
        /// <summary>
        /// 命中概率
        /// </summary>
        [ConfigCommentAttribute("特效起效概率(取值范围：0-1)")]
        public readonly double EffectProbability = 1;

        /// <summary>
        /// 特效起效间隔
        /// </summary>
        [ConfigCommentAttribute("特效起效间隔")]
        public readonly double EffectInterval;

        /// <summary>
        /// 效果列表
        /// </summary>
        [ConfigCommentAttribute("特效列表")]
        public readonly List<BattleEffectConfig> Effects;

        /// <summary>
        /// 子弹列表
        /// </summary>
        [ConfigCommentAttribute("子弹列表")]
        public readonly List<BulletConfig> Bullets = new List<BulletConfig>();

        /// <summary>
        /// Casts to EffectSkill, so passing any other kind of skill throws.
        /// </summary>
        public override void SetData(BattleSkill battleSkill)
        {
            var skill = (EffectSkill)battleSkill;
            skill.SetConfig(this);
            skill.MaxHitCount = this.MaxHitCount;
            // Goes through the AttackRange setter, which stores the square: the default of 50
            // becomes 2500.
            skill.AttackRange = this.AttackRange;
            // CombineMask reduces the array to the single uint that the skill stores and passes to
            // the target filter.
            skill.HitObjectMask = YKUtils.CombineMask(this.HitObjectMask);
            skill.RelationType = this.RelationType;
            skill.TargetPosLimit = YKUtils.CombineMask(this.TargetPosLimit);
            skill.EffectProbability = this.EffectProbability;
            skill.EffectInterval = this.EffectInterval;

            // When Effects is null, the skill's list is left as it was; otherwise it is rebuilt
            // from scratch rather than appended to.
            if (this.Effects != null)
            {
                skill.SkillEffects.Clear();
                for (int i = 0; i < this.Effects.Count; i++)
                {
                    skill.SkillEffects.Add(this.Effects[i].GetObject());
                }
            }

            // Bullets defaults to an empty list, which clears the skill's bullets; only an
            // explicit null keeps the old ones.
            if (Bullets != null)
            {
                skill.Bullets.Clear();
                for (int i = 0; i < Bullets.Count; i++)
                {
                    skill.Bullets.Add(this.Bullets[i].GetObject());
                }
            }

        }
    }
}
