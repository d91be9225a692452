/*
 * Describes one bullet kind: hit and formation masks, relation filter, speed (default 20), hit
 * cap, lifetime (default 5), trigger interval (default 1), the skill configs run on hit,
 * periodically and at the end, and effect asset keys. GetObject does not build a bullet. It
 * returns a ReflectionData that pairs the concrete type from GetEffectType with this config as the
 * single constructor argument, and the skills in this document pass that to Bullet.CreateBullet.
 * Each subclass decides which bullet type is built.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public abstract class BulletConfig : Config, IParsableConfig<ReflectionData<Bullet>>, IConfigRef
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
        /// 飞行速度
        /// </summary>
        [ConfigCommentAttribute("速度")]
        public readonly double Speed = 20;
        /// <summary>
        /// 击中数量
        /// </summary>
        [ConfigCommentAttribute("最大命中数量")]
        public readonly uint MaxHitCount;
        /// <summary>
        /// 最大持续时间
        /// </summary>
        [ConfigCommentAttribute("最大持续时间")]
        public readonly double TimeOut = 5.0;
        /// <summary>
        /// 持续技能触发间隔
        /// </summary>
        [ConfigCommentAttribute("持续技能触发间隔")]
        public readonly double TriggerInterval = 1;
        /// <summary>
        /// 击中触发技能列表
        /// </summary>
        [ConfigCommentAttribute("击中触发技能列表")]
        public readonly BattleSkillConfig[] HitArray;
        /// <summary>
        /// 定期触发技能列表
        /// </summary>
        [ConfigCommentAttribute("定期触发技能列表")]
        public readonly BattleSkillConfig[] TriggerArray;
        /// <summary>
        /// 爆炸触发技能列表
        /// </summary>
        [ConfigCommentAttribute("爆炸触发技能列表")]
        public readonly BattleSkillConfig[] EndArray;
        /// <summary>
        /// 开始播放的特效Key
        /// </summary>
        [ConfigCommentAttribute("开始特效")]
        [ConfigAsset]
        public readonly string StartEffect;
        /// <summary>
        /// 持续特效Key
        /// </summary>
        [ConfigCommentAttribute("持续特效")]
        [ConfigAsset]
        public readonly string ContinueEffect;
        /// <summary>
        /// 结束特效Key
        /// </summary>
        [ConfigCommentAttribute("结束特效")]
        [ConfigAsset]
        public readonly string EndEffect;

        /// <summary>
        /// No initializer, so this defaults to 0.
        /// </summary>
        [ConfigCommentAttribute("命中碰撞半径")]
        public readonly double CollisionRadius;

        List<Config> _configRef = new List<Config>();
        public List<Config> ConfigRef
        {
            get { return this._configRef; }
        }
        /// <summary>
        /// Each subclass returns the concrete Bullet type; GetObject asks for it on every call.
        /// </summary>
        protected abstract Type GetEffectType();
        /// <summary>
        /// Builds a new ReflectionData on every call. EffectSkillConfig.SetData calls this once per
        /// bullet entry when filling a skill.
        /// </summary>
        public ReflectionData<Bullet> GetObject()
        {
            return new ReflectionData<Bullet>(this.GetEffectType(), new object[] { this });
        }
    }
}
