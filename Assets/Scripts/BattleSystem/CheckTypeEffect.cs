/*
 * For each effect reported by the role's effect-added event, tests that effect's EffectStatusMask
 * against a configured type mask and adds either the working set or the lose set of new effects to
 * the role. SetData converts the config's nested effect configs into reflection data once.
 * OnEffect then creates fresh effects from that data on every event and initializes each with this
 * effect's Caster and ProcessData. OnEffectStart and OnEffectEnd subscribe and unsubscribe the
 * event chosen by IsForSelf.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
	/// <summary>
    /// 当前Effect类型检测能够存在的效果，不能存在效果删除
    /// </summary>
	public class CheckTypeEffect:BattleEffect
    {
		public uint WorkingTypesMark;
		public bool IsCombine;
		public bool IsForSelf;
		/// <summary>
		/// Filled only by SetData, which appends, so calling SetData twice duplicates every entry.
		/// </summary>
		public List<ReflectionData<Effect>> WorkingEffects = new List<ReflectionData<Effect>>();
		public List<ReflectionData<Effect>> LoseEffects = new List<ReflectionData<Effect>>();
		public CheckTypeEffect(long id)
			: base(id)
		{
		}

		public CheckTypeEffect()
			: base()
		{
		}

		public override void SetData(params object[] args)
		{
			base.SetData(args);
			CheckTypeEffectConfig config = (CheckTypeEffectConfig)args[0];
			for (int i = 0; i < config.WorkingEffects.Length; i++)
			{
				WorkingEffects.Add(config.WorkingEffects[i].GetObject());
			}
			for (int i = 0; i < config.LoseEffects.Length; i++)
			{
				LoseEffects.Add(config.LoseEffects[i].GetObject());
			}
			WorkingTypesMark = YKUtils.CombineMask(config.WorkingTypes);
			IsCombine = config.IsCombine;
			IsForSelf = config.IsForSelf;
		}

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);
            target.AddEvent(IsForSelf ? EAvatarEvent.EffectBeAdd : EAvatarEvent.EffectAdd, OnEffect);
        }

        public override void OnEffectEnd(Avatar target)
        {
            base.OnEffectEnd(target);
            target.RemoveEvent(IsForSelf ? EAvatarEvent.EffectBeAdd : EAvatarEvent.EffectAdd, OnEffect);
        }

        private void OnEffect(params object[] args)
        {
            BattleRole target = (BattleRole)args[0];
            Effect effect = (Effect)args[1];

            // IsCombine requires all type bits, otherwise any one bit is enough. A zero mask
            // always picks the working set, and every effect that does not match triggers the lose
            // set.
            if ((IsCombine && (effect.EffectStatusMask & WorkingTypesMark) == WorkingTypesMark) ||
                (!IsCombine && (effect.EffectStatusMask & WorkingTypesMark)!= 0 || WorkingTypesMark == 0)) //效果包含其中类型
            {
                for(int i = 0; i < WorkingEffects.Count; i++)
                {
                    Effect workingEffect = Effect.CreateEffect<Effect>(WorkingEffects[i]);
                    workingEffect.Init(Caster, ProcessData);
                    target.AddEffects(workingEffect);
                }
            }
            else
            {
                for (int i = 0; i < LoseEffects.Count; i++)
                {
                    Effect loseEffect = Effect.CreateEffect<Effect>(LoseEffects[i]);
                    loseEffect.Init(Caster, ProcessData);
                    target.AddEffects(loseEffect);
                }
            }
        }
	}
}
