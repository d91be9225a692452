/*
 * Configures a bomb skill on top of the bullet skill settings: an effect list, a hit limit and
 * radius, and target filtering and sorting. GetObject creates a BombSkill and passes it to
 * SetData. SetData copies the base bullet data first, then rebuilds the effect list, passes the
 * mask arrays through YKUtils.CombineMask and copies the remaining values.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    public class BombSkillConfig:BulletSkillConfig
    {
        [ConfigComment("特效列表")] public readonly BattleEffectConfig[] Effects; //子弹出现后技能造成的效果列表
        [ConfigComment("最大命中数量")]
        public readonly uint MaxHitCount; //子弹最大命中数量
        [ConfigComment("击中范围半径")] public readonly double AttackRange; //击中范围半径

        [ConfigComment("排序次序：HightToLow 从高到低；LowToHight 从低到高")]
        public readonly ESortOrderType SortOrder;

        /// <summary>
        /// Defaults to a one-element array holding All.
        /// </summary>
        [ConfigComment("场景掩码")]
        public readonly ESceneObjectMask[] HitObjectMask={ESceneObjectMask.All};   

        [ConfigComment("作用目标筛选：Self 自身；Allies 我方全体；AlliesExceptSelf 除自身外我方全体；All 全体；AllExceptSelf 除自身外全体；Enemy 敌方全体")]
        public readonly ERoleRelationType RelationType=ERoleRelationType.Enemy;

        /// <summary>
        /// Defaults to a one-element array holding All. SortOrder has no initializer, so it takes
        /// the enum's zero value.
        /// </summary>
        [ConfigComment("作用目标阵列：None 无；Near 前排；Far 中排；Other 后排（攻城器械）；All 全部")]
        public readonly ERolePosType[] TargetPosLimit = { ERolePosType.All };

        [ConfigComment("排序类型：Aggro 仇恨值；HP 血量；HPPercent 血量百分比；Random 随机；Attack 攻击力；Distance 距离")]
        public readonly ESortStyleType SortStyle = ESortStyleType.Random;
        
        public override BattleSkill GetObject()
        {
            var skill=new BombSkill();
            SetData(skill);
            return skill;
        }

        /// <summary>
        /// The argument must be a BombSkill, or the cast throws InvalidCastException. Base data is
        /// set first so that the bomb fields are layered on the bullet fields.
        /// </summary>
        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            var bombSkill = (BombSkill) battleSkill;
            // Clearing first means a second SetData call on the same skill replaces the effects
            // instead of appending to them. For example, two calls with three configs leave three
            // effects, not six.
            bombSkill.SkillEffects.Clear();
            // Effects has no initializer, so a null Effects throws here. An empty array leaves
            // SkillEffects empty.
            for (var i = 0; i < Effects.Length; i++)
            {
                // Each entry's GetObject result is added in array order.
                bombSkill.SkillEffects.Add(Effects[i].GetObject());
            }
            bombSkill.MaxHitCount = MaxHitCount;
            bombSkill.AttackRange = AttackRange;
            // The array is passed to YKUtils.CombineMask and its result is stored. TargetPosLimit
            // is handled the same way below.
            bombSkill.HitObjectMask = YKUtils.CombineMask(HitObjectMask);
            bombSkill.RelationType = RelationType;
            bombSkill.TargetPosLimit = YKUtils.CombineMask(TargetPosLimit);
            bombSkill.SortStyle = SortStyle;
            bombSkill.SortOrder = SortOrder;
        }
    }
}
