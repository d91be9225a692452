/*
 * Buff that changes the listed properties of the target while it is active. SetData loads parallel
 * arrays from a BuffEffectConfig and throws on mismatched lengths. OnEffectStart rolls the
 * probability, adds each property's change into BuffDeltaValues and applies that total to the
 * target's data; OnEffectEnd subtracts the recorded total. When a stackable buff is covered,
 * OnEffectCover carries the accumulated deltas and the layer count into the incoming instance.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 影响ＢａｔｔｌｅＲｏｌｅ的属性
    /// </summary>
    public class BuffEffect : BattleEffect
    {
        public double Probability = 1;
        public ERoleProperty[] Properties;//改变的属性
        public double[] PropertyValues;//属性的值
        public bool[] IsMults;//是否乘以自身的属性形成改变值
        public ERoleProperty[] CasterProperties;//使用者属性
        public double[] CasterPropertyValues;//使用者属性的加成率
        public bool IsStackable;//可否叠加
        public int MaxLayers;
        public double[] BuffDeltaValues;
        public int currentLayers = 0;
        public bool isEffectWork=false;

        public BuffEffect(long id)
            : base(id) { }

        public BuffEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            BuffEffectConfig config = (BuffEffectConfig)args[0];
            Properties = config.Properties;
            PropertyValues = config.PropertyValues;
            IsMults = config.IsMults;
            CasterProperties = config.CasterProperties;
            CasterPropertyValues = config.CasterPropertyValues;
            IsStackable = config.IsStackable;
            MaxLayers = config.MaxLayers;
            Probability = config.Probability;
            // The configured probability is clamped to the 0–1 range.
            if (Probability > 1.0f) Probability = 1.0f;
            if (Probability < 0.0f) Probability = 0.0f;
            int len = Properties.Length;
            if (PropertyValues.Length != len || IsMults.Length != len)
            {
                throw new Exception("BuffEffect's arguments don't have the same length! id :" + ID);
            }
            if (CasterPropertyValues.Length != CasterProperties.Length)
            {
                throw new Exception("BuffEffect's arguments don't have the same length! id :" + ID);
            }
            // Fresh zero deltas sized to Properties; OnEffectCover may later overwrite them with a
            // previous instance's values.
            BuffDeltaValues = new double[len];
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            isEffectWork = GetProbabilityResult((BattleRole)target);

            for (int i = 0; i < Properties.Length; i++)
            {
                if (isEffectWork)
                {
                    // MaxLayers 0 means no cap. Otherwise a change is added only while
                    // currentLayers is below the cap, and currentLayers itself is raised only in
                    // OnEffectCover.
                    if (MaxLayers == 0 || (currentLayers < MaxLayers))
                    {
                        // Each property gets its own value, scaled by the target's current
                        // property when IsMults is set, plus every caster term. For example, value
                        // 0.1 with IsMults on a target at 200 adds 20, and a caster term of 300 ×
                        // 0.05 adds 15 more, for a delta of 35.
                        BuffDeltaValues[i] += IsMults[i] ? PropertyValues[i] * target.Data[Properties[i]] : PropertyValues[i];
                        for (int j = 0; j < CasterProperties.Length; j++)
                        {
                            BuffDeltaValues[i] += Caster.Data[CasterProperties[j]] * CasterPropertyValues[j];
                        }
                    }
                }
                // Keeps the property from going below zero. At 30 with a delta of -50, the delta
                // becomes -30, and that clipped value is what OnEffectEnd restores.
                if ((target.Data[Properties[i]] + BuffDeltaValues[i]) < 0)
                {
                    BuffDeltaValues[i] = -target.Data[Properties[i]];
                }
                // The whole accumulated delta is applied, including any carried over from a
                // covered instance, even when this roll failed.
                target.Data[Properties[i]] += BuffDeltaValues[i];
            }

            target.DispatchEvent(EBattleRoleEvent.RoleBuffed, this, Caster);
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            int len = Properties.Length;
            if (PropertyValues.Length != len ||
                IsMults.Length != len)
            {
                // If the array lengths do not match, the restore is skipped entirely.
                return;
            }
            if (CasterPropertyValues.Length != CasterProperties.Length)
            {
                return;
            }
            for (int i = 0; i < len; i++)
            {
                target.Data[Properties[i]] -= BuffDeltaValues[i];
            }
        }

        public override bool OnEffectCover(Effect incomingEffect)
        {
            BuffEffect e = (BuffEffect)incomingEffect;
            if (IsStackable)
            {
                for (int i = 0; i < BuffDeltaValues.Length; i++)
                {
                    e.BuffDeltaValues[i] = BuffDeltaValues[i];
                }
                e.currentLayers = currentLayers;
                // A layer is added only when there is a cap, the cap is not yet reached and this
                // instance's roll succeeded. A non-stackable buff hands nothing over, so the
                // incoming buff starts from zero deltas.
                if (MaxLayers != 0 && currentLayers < MaxLayers && isEffectWork)
                {
                    e.currentLayers += 1;
                }
                return true;
            }

            return true;
        }

        public bool GetProbabilityResult(BattleRole target)
        {
            YKRandom random = target.Battle.Random;
            uint number = (uint)random.randomValue(0, 100);
            // With Probability 0.3, any roll from 0 to 30 passes.
            return number <= Probability * 100;
        }
    }
}
