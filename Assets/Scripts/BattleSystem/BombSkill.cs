/*
 * Bomb-style skill that reuses BulletSkill's bullet list but aims it differently. It gathers
 * avatars by relation, filters them by squared range, formation mask and object mask, sorts them,
 * and takes the first MaxHitCount (all when 0). Each chosen target gets fresh instances of every
 * SkillEffects entry. The targets' positions span a bounding box whose centre is both where the
 * bullets aim and where they spawn. GetTargets runs the same selection without touching the
 * targets and appends the result to the caller's list. Both methods share _cache and empty it when
 * done.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 以自己为中心呢轰炸，然后击中的目标触发特效和指定朝向的子弹技能
    /// Example: Fire2, Fire10
    /// </summary>
    public class BombSkill : BulletSkill
    {
        /// <summary>
        /// 命中掩码
        /// </summary>
        public uint HitObjectMask = uint.MaxValue;

        /// <summary>
        /// 目标筛选
        /// </summary>
        public ERoleRelationType RelationType = ERoleRelationType.Enemy;

        /// <summary>
        /// 目标阵列
        /// </summary>
        public uint TargetPosLimit = uint.MaxValue;

        /// <summary>
        /// 命中范围，使用指定半径的圆进行查找
        /// 当设置为负数是时使用场景的体积鞋筛选目标
        /// </summary>
        private double _attackRangeSquared;

        /// <summary>
        /// Only the square is stored, so range checks compare squared distances without roots;
        /// setting 4 stores 16, and reading returns 4.
        /// </summary>
        public double AttackRange
        {
            get { return Math.Sqrt(this._attackRangeSquared); }
            set { this._attackRangeSquared = value * value; }
        }

        public double AttackRangeSquared
        {
            get { return this._attackRangeSquared; }
        }

        /// <summary>
        /// 最大击中数
        /// </summary>
        public uint MaxHitCount;

        /// <summary>
        /// 搜索目标的排序方式
        /// </summary>
        public ESortStyleType SortStyle = ESortStyleType.Random;

        /// <summary>
        /// 搜索目标的排序顺序
        /// </summary>
        public ESortOrderType SortOrder;

        /// <summary>
        /// 子弹击中效果,指击中后发出子弹的效果技能
        /// </summary>
        public readonly List<ReflectionData<Effect>> SkillEffects = new List<ReflectionData<Effect>>();

        /// <summary>
        /// 子弹生成点偏移
        /// </summary>
        public double PositionBias;

        /// <summary>
        /// Scratch list that holds candidates only during one call of OnEvent or GetTargets.
        /// </summary>
        private readonly List<SceneObject> _cache = new List<SceneObject>();
        public override void OnEvent(Avatar avatar, Dictionary<string, object> processData)
        {
            BattleRole caster = (BattleRole)avatar;

            // The order matters: candidates are gathered first, then narrowed, then sorted, so the
            // first entries in the list are the ones that get hit.
            caster.GetInteractiveAvatars(this.RelationType, this._cache, true);
            BattleUtils.BattleTargetFliter(avatar, this._cache, _attackRangeSquared, this.TargetPosLimit, this.HitObjectMask);
            BattleUtils.BattleTargetSort(caster, this._cache, this.SortStyle, this.SortOrder);


            if (this._cache.Count != 0)
            {
                // MaxHitCount 0 means no cap. With 5 candidates, a cap of 0 hits 5, a cap of 3
                // hits the first 3, and a cap of 8 hits 5.
                int targetCount = MaxHitCount == 0 ? this._cache.Count : Math.Min((int)MaxHitCount, this._cache.Count);

                // The box starts reset and grows by each hit target's position, so its centre lies
                // midway between the outermost targets on each axis.
                YKAABB2d bound = new YKAABB2d();
                bound.Reset();

                // 给目标添加特效
                for (int i = 0; i < targetCount; i++)
                {
                    var target = (BattleRole)this._cache[i];
                    for (int j = 0; j < SkillEffects.Count; j++)
                    {
                        var e = Effect.CreateEffect(SkillEffects[j]);
                        e.Init(caster, processData);
                        target.AddEffects(e);
                    }

                    bound.AddPoint(this._cache[i].Position);
                }

                // 发射子弹
                for (int i = 0; i < this.Bullets.Count; i++)
                {
                    var cfg = this.Bullets[i];
                    var blt = Bullet.CreateBullet(cfg);
                    // Bullets implementing ITargetLock are created here but never initialized or
                    // added to the scene, so only free-flying bullets leave this skill.
                    if (blt is ITargetLock)
                    {
                        continue;
                    }

                    blt.Init(caster, processData);
                    // Aims from the caster toward the box centre. When normalization yields the
                    // zero vector, as checked next, the caster's own facing is used instead.
                    blt.Direction = (bound.Center - caster.Position).Normalized;
                    if (blt.Direction == YKVector2d.Zero)
                    {
                        blt.Direction = caster.Direction;
                    }
                    blt.MoveDir = blt.Direction;
                    // Spawns at the centre shifted along the aim by PositionBias. With centre
                    // (10,0), direction (1,0) and bias 2, the spawn point is (12,0); a negative
                    // bias moves it back toward the caster.
                    blt.Position = bound.Center + blt.Direction * PositionBias;
                    caster.Scene.AddObject(blt);
                }
            }

            _cache.Clear();
        }


        /// <summary>
        /// Appends to targetObjects without clearing it or checking for duplicates, unlike
        /// EffectSkill.GetTargets, which skips matching UUIDs.
        /// </summary>
        internal void GetTargets(Avatar avatar, ref List<SceneObject> targetObjects)
        {
            // Cleared before filling so that leftovers cannot join the candidates.
            _cache.Clear();

            BattleRole caster = (BattleRole)avatar;
            caster.GetInteractiveAvatars(this.RelationType, this._cache, true);
            BattleUtils.BattleTargetFliter(avatar, this._cache, _attackRangeSquared, this.TargetPosLimit, this.HitObjectMask);
            // 根据类型做排序
            BattleUtils.BattleTargetSort(caster, this._cache, this.SortStyle, this.SortOrder);

            // 实际命中单位
            int targetCount = MaxHitCount == 0 ? this._cache.Count : Math.Min((int)MaxHitCount, this._cache.Count);
            for (int i = 0; i < targetCount; i++)
            {
                targetObjects.Add(_cache[i]);
            }
            _cache.Clear();
        }

    }

}
