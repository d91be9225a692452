/*
 * Holds the timeline data for one battle behavior and turns it into a BattleBehavior: animation,
 * effect and army-effect assets with their delays, audio, duration, focus time, cooldown, and
 * skills keyed by trigger time. GetObject copies the fields across and checks that each paired
 * array has matching lengths, throwing with the config id if not. It then registers each skill at
 * its time through AddActionEvent. Duplicate times and times past Duration only log warnings, and
 * the skill is still registered.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class BattleBehaviorConfig : Config,IParsableConfig<BattleBehavior>,IConfigRef,IVaryingExtensionRef
    {
        /// <summary>
        /// Trigger times, paired by index with battleSkills; the two lists must be the same length
        /// or GetObject throws.
        /// </summary>
        [ConfigCommentAttribute("触发技能时间")]
        public readonly List<double> times = new List<double>();
        [ConfigCommentAttribute("触发技能（与触发技能时间对应）")]
        public readonly List<BattleSkillConfig> battleSkills = new List<BattleSkillConfig>();
        [ConfigCommentAttribute("行为动画")]
        public readonly string BehaviorAnim;
        [ConfigCommentAttribute("特效延迟触发时间")]
        public readonly float[] EffectTimes;
        [ConfigCommentAttribute("行为特效")]
        [ConfigAsset]
        public readonly string[] BehaviorEffect;
        [ConfigCommentAttribute("士兵释放特效")]
        [ConfigAsset]
        public readonly string[] ArmyEffect;
        [ConfigCommentAttribute("士兵释放特效动作延迟时间")]
        public readonly float[] ArmyDelayTime;
        [ConfigCommentAttribute("持续时间")]
        public readonly double Duration;
        [ConfigCommentAttribute("镜头拉近时间")]
        public readonly float FocusTime;
        [ConfigCommentAttribute("冷却时间")]
        public readonly double Cd;
        [ConfigCommentAttribute("动作音效id")]
        public readonly long AudioId;
        [ConfigCommentAttribute("动作音效延迟播放时间")]
        public readonly float AudioDelayTime;
        [ConfigCommentAttribute("技能脚本名")]
        [ConfigAsset]
        public readonly string SkillSciptName;

        public VaryingExtension VaryingExtension {get;set ;}

        public BattleBehavior GetObject()
        {
            BattleBehavior obj = new BattleBehavior();
            obj.SetConfig(this);
            obj.ID = this.id;
            obj.BehaviorAnim = this.BehaviorAnim;
            obj.EffectTimes = this.EffectTimes;
            obj.BehaviorEffect = this.BehaviorEffect;
            // The length checks run after some fields are already copied; the partly filled object
            // is dropped along with the exception.
            if (EffectTimes.Length != BehaviorEffect.Length)
            {
                throw new Exception("特效延迟触发时间数量(EffectTimes)与行为特效数量(BehaviorEffect)不一致！ id : " + id);
            }
            obj.ArmyEffect = this.ArmyEffect;
            obj.ArmyDelayTime = this.ArmyDelayTime;
            if (ArmyEffect.Length != ArmyDelayTime.Length)
            {
                throw new Exception("士兵释放特效动作延迟时间数量(ArmyDelayTime)与士兵释放特效数量(ArmyEffect)不一致！ id : " + id);
            }
            obj.AudioId = this.AudioId;
            obj.AudioDelayTime = this.AudioDelayTime;
            // A FocusTime of 0 means the whole Duration is used: Duration 3.5 with FocusTime 0
            // gives a focus time of 3.5.
            obj.FocusTime = FocusTime == 0 ? (float)Duration : FocusTime;
            obj.Duration = this.Duration;
            obj.Cd = this.Cd;
            if (times.Count != battleSkills.Count)
            {
                throw new Exception("触发技能时间数量(times)与触发技能数量(battleSkills)不一致！ id : " + id);
            }
            for (int i = 0; i < times.Count; i++)
            {
                //!WARNING 这里会禁止在时间轴术加入同一时间的多个技能的支持，如果需要请修改
                if (obj.AwakeTimes.Contains(times[i]))
                {
                    Log.Warning("BattleBehaviorConfig id:" + id + " 存在触发时间相同的技能，后解析的技能将不会被触发! time：" + times[i] + "  skill：" + battleSkills[i].id);
                }

                // Registered after the duplicate check, so the check only sees times added by
                // earlier iterations of this loop.
                obj.AddActionEvent(times[i],battleSkills[i].GetObject());

                // Checked after registering, so a time past Duration is still added and is only
                // warned about.
                if (times[i] > this.Duration)
                {
                    Log.Warning("BattleBehaviorConfig id:" + id + " 存在触发技能时间大于持续时间，该时间对应的技能不会被触发。Duration：" + this.Duration + "  time：" + times[i] + "  skill：" + battleSkills[i].id);
                }
            }
            return obj;
        }

        /// <summary>
        /// Per-instance list that starts empty; ConfigRef returns it by reference, so changes made
        /// through ConfigRef stay on this config.
        /// </summary>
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
