/*
 * Abstract base for effect config records, with shared timing, status, type, visual and cover
 * settings. GetObject pairs the effect class named by the subclass's GetEffectType with a
 * one-element argument array holding this config. The effect classes' SetData overrides cast
 * args[0] to their own config type. Each subclass's GetEffectType must therefore name the effect
 * class that expects that config.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable()]
    public abstract class BattleEffectConfig : Config, IParsableConfig<ReflectionData<Effect>>,IConfigRef
    {        
        [ConfigCommentAttribute("持续时间为0则为无限长,部分单独注明的效果除外")]
        public readonly double Duration;
        [ConfigCommentAttribute("效果状态")]
        public readonly ERoleStatus[] EffectStatus = new ERoleStatus[0];
        [ConfigCommentAttribute("效果类型")]
        public readonly EEffectType[] EffectTypes = new EEffectType[0];
        [ConfigCommentAttribute("触发间隔为0则为每次Update均执行，注意Update的间隔时间可能不尽相同")]
        public readonly double Interval = 1;
        [ConfigCommentAttribute("开始特效")]
        [ConfigAsset]
        public readonly string StartEffect;
        [ConfigCommentAttribute("持续特效")]
        [ConfigAsset]
        public readonly string ContinueEffect;
        [ConfigCommentAttribute("结束特效")]
        [ConfigAsset]
        public readonly string EndEffect;
        [ConfigCommentAttribute("是否覆盖原效果(当添加同一效果时)")]
        public readonly bool IsCover;

        protected abstract Type GetEffectType();

        public ReflectionData<Effect> GetObject()
        {
            return new ReflectionData<Effect>(GetEffectType(), new object[]{this});
        }

        private List<Config> _configRef = new List<Config>();

        public List<Config> ConfigRef
        {
            get
            {
                return _configRef;
            }
        }
    }
}
