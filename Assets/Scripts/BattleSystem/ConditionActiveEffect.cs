/*
 * Evaluates a list of comparers once, when the effect starts, and adds either the working effects
 * or the lose effects to the target. Each added effect is created fresh from reflection data and
 * initialized with this effect's Caster and ProcessData. SetData converts the config's nested
 * effect configs and copies the conditions and the combine mode.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 条件检测激活效果
    /// </summary>
    public class ConditionActiveEffect : BattleEffect
    {
        /// <summary>
        /// 触发比较器
        /// </summary>
        public BattleComparerConfig[] Conditions;
        /// <summary>
        /// 条件是否需要全部满足
        /// </summary>
        public bool IsCombine;

        /// <summary>
        /// Passed to each comparer; SetData does not set it, so it stays 0 unless it is assigned
        /// from outside.
        /// </summary>
        public double SceneEventParam;

        /// <summary>
        /// SetData appends to these lists, so a second SetData call duplicates their entries.
        /// </summary>
        public List<ReflectionData<Effect>> WorkingEffects = new List<ReflectionData<Effect>>();
        public List<ReflectionData<Effect>> LoseEffects = new List<ReflectionData<Effect>>();

        public ConditionActiveEffect(long id)
            : base(id)
        {
        }

        public ConditionActiveEffect()
            : base()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            ConditionActiveEffectConfig config = (ConditionActiveEffectConfig)args[0];
            for (int i = 0; i < config.WorkingEffects.Length; i++)
            {
                WorkingEffects.Add(config.WorkingEffects[i].GetObject());
            }
            for (int i = 0; i < config.LoseEffects.Length; i++)
            {
                LoseEffects.Add(config.LoseEffects[i].GetObject());
            }
            IsCombine = config.IsCombine;
            Conditions = config.Conditions;
        }

        public override void OnEffectStart(Avatar target)
        {
            base.OnEffectStart(target);

            // Both the target and Caster are cast to BattleRole, so this effect only works between
            // battle roles.
            BattleRole targetRole = (BattleRole)target;
            bool isActive;
            //条件是否为空，如果为空默认满足条件
            if (Conditions.Length > 0)
            {
                // Every comparer is evaluated, with no early exit. With results true and false,
                // all-mode gives false and picks LoseEffects, while any-mode gives true and picks
                // WorkingEffects.
                if (IsCombine)
                {
                    isActive = true;
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        isActive &= Conditions[i].GetComparerResult(targetRole, (BattleRole)Caster, SceneEventParam);
                    }
                }
                else
                {
                    isActive = false;
                    for (int i = 0; i < Conditions.Length; i++)
                    {
                        isActive |= Conditions[i].GetComparerResult(targetRole, (BattleRole)Caster, SceneEventParam);
                    }
                }
            }
            else
            {
                isActive = true;
            }

            if (isActive) //条件满足
            {
                for (int i = 0; i < WorkingEffects.Count; i++)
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
