/*
 * Three branching effects. When started, each chooses between a WorkingEffects list and a
 * LoseEffects list and adds a new instance of every effect in the chosen list to the target,
 * initialised with this effect's caster and ProcessData. The choice comes from a random roll
 * against Probability, a comparison of the target's properties with the caster's, or a test of the
 * target's status bits. The lists hold reflection data loaded by SetData, so they serve as
 * templates and every start builds fresh effects.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class CheckProbabilityEffect : BattleEffect
    {
         public List<ReflectionData<Effect>> WorkingEffects = new List<ReflectionData<Effect>>();
        public List<ReflectionData<Effect>> LoseEffects = new List<ReflectionData<Effect>>();
        public double Probability = 1;

        public CheckProbabilityEffect(long id)
            : base(id) { }

        public CheckProbabilityEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            CheckProbabilityEffectConfig config = (CheckProbabilityEffectConfig)args[0];
            // Entries are appended without clearing, so calling SetData twice on one instance
            // lists every effect twice.
            for (int i = 0; i < config.WorkingEffects.Length; i++)
            {
                WorkingEffects.Add(config.WorkingEffects[i].GetObject());
            }
            for (int i = 0; i < config.LoseEffects.Length; i++)
            {
                LoseEffects.Add(config.LoseEffects[i].GetObject());
            }
            Probability = config.Probability;
            // Clamped to the 0–1 range.
            if (Probability > 1.0f) Probability = 1.0f;
            if (Probability < 0.0f) Probability = 0.0f;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            // A target that is not a BattleRole always takes the lose branch, because the roll
            // needs that role's battle random source.
            if (target is BattleRole && GetProbabilityResult((BattleRole)target))
            {
                for (int i = 0; i < WorkingEffects.Count; i++)
                {
                    // A new effect is created on every start, so repeated starts each add their
                    // own copies.
                    Effect e = Effect.CreateEffect<Effect>(WorkingEffects[i]);
                    e.Init(Caster, ProcessData);
                    target.AddEffects(e);
                }
            }
            else
            {
                for (int i = 0; i < LoseEffects.Count; i++)
                {
                    Effect e = Effect.CreateEffect<Effect>(LoseEffects[i]);
                    e.Init(Caster, ProcessData);
                    target.AddEffects(e);
                }
            }
        }

        public bool GetProbabilityResult(BattleRole target)
        {
            YKRandom random = target.Battle.Random;
            uint number = (uint)random.randomValue(0, 100);
            // With Probability 0.25, rolls 0 through 25 pass.
            return number <= Probability * 100;
        }
    }

    /// <summary>
    /// Chooses the branch by comparing each listed property of the target with the same property of
    /// the caster.
    /// </summary>
    public class CheckPropertyEffect : BattleEffect
    {
        public ERoleProperty[] Properties;
        public List<ReflectionData<Effect>> WorkingEffects = new List<ReflectionData<Effect>>();
        public List<ReflectionData<Effect>> LoseEffects = new List<ReflectionData<Effect>>();
        public bool IsCombine;

        public CheckPropertyEffect(long id)
            : base(id) { }

        public CheckPropertyEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            CheckPropertyEffectConfig config = (CheckPropertyEffectConfig)args[0];
            for (int i = 0; i < config.WorkingEffects.Length; i++)
            {
                WorkingEffects.Add(config.WorkingEffects[i].GetObject());
            }
            for (int i = 0; i < config.LoseEffects.Length; i++)
            {
                LoseEffects.Add(config.LoseEffects[i].GetObject());
            }
            Properties = config.Properties;
            IsCombine = config.IsCombine;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            if (CheckProperties(target, IsCombine))
            {
                for (int i = 0; i < WorkingEffects.Count; i++)
                {
                    Effect e = Effect.CreateEffect<Effect>(WorkingEffects[i]);
                    e.Init(Caster, ProcessData);
                    target.AddEffects(e);
                }
            }
            else
            {
                for (int i = 0; i < LoseEffects.Count; i++)
                {
                    Effect e = Effect.CreateEffect<Effect>(LoseEffects[i]);
                    e.Init(Caster, ProcessData);
                    target.AddEffects(e);
                }
            }
        }

        /// <summary>
        /// With isComb, every listed property of the avatar must be strictly below the caster's;
        /// otherwise one such property is enough. Values are read through the buffed Data indexer,
        /// so target Hp 300 against caster Hp 500 counts as below. An empty Properties array yields
        /// true when combined and false otherwise.
        /// </summary>
        public bool CheckProperties(Avatar avatar, bool isComb)
        {
            bool ret;

            if (isComb)
            {
                ret = true;
                for (int i = 0; i < Properties.Length; i++)
                {
                    ret &= avatar.Data[Properties[i]] < Caster.Data[Properties[i]];
                }
            }
            else
            {
                ret = false;
                for (int i = 0; i < Properties.Length; i++)
                {
                    ret |= avatar.Data[Properties[i]] < Caster.Data[Properties[i]];
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Chooses the branch by testing the target's StatusMask against the combined WorkingStatuses
    /// bits.
    /// </summary>
    public class CheckStatusEffect : BattleEffect
    {
        public uint WorkingStatusMark;
        public List<ReflectionData<Effect>> WorkingEffects = new List<ReflectionData<Effect>>();
        public List<ReflectionData<Effect>> LoseEffects = new List<ReflectionData<Effect>>();
        public bool IsCombine;

        public CheckStatusEffect(long id)
            : base(id) { }

        public CheckStatusEffect() { }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            CheckStatusEffectConfig config = (CheckStatusEffectConfig)args[0];
            for (int i = 0; i < config.WorkingEffects.Length; i++)
            {
                WorkingEffects.Add(config.WorkingEffects[i].GetObject());
            }
            for (int i = 0; i < config.LoseEffects.Length; i++)
            {
                LoseEffects.Add(config.LoseEffects[i].GetObject());
            }
            WorkingStatusMark = YKUtils.CombineMask<ERoleStatus>(config.WorkingStatuses);
            IsCombine = config.IsCombine;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            // IsCombine needs all the listed bits; otherwise any one bit is enough. An empty mask
            // always picks the working branch. For example, with listed bits 0110 and a target at
            // 0010, the combined test fails while the any-bit test passes.
            if ((IsCombine && (target.StatusMask & WorkingStatusMark) == WorkingStatusMark) ||
                 (!IsCombine && (target.StatusMask & WorkingStatusMark) != 0) ||
                 WorkingStatusMark == 0)
            {
                for (int i = 0; i < WorkingEffects.Count; i++)
                {
                    Effect e = Effect.CreateEffect<Effect>(WorkingEffects[i]);
                    e.Init(Caster, ProcessData);
                    target.AddEffects(e);
                }
            }
            else
            {
                for (int i = 0; i < LoseEffects.Count; i++)
                {
                    Effect e = Effect.CreateEffect<Effect>(LoseEffects[i]);
                    e.Init(Caster, ProcessData);
                    target.AddEffects(e);
                }
            }
        }
    }
}
