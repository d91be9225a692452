/*
 * Narrows the candidate targets to the caster's current aggro target, or to none when the caster
 * has no aggro target.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class AggroSkill : EffectSkill
    {
        protected override void TargetFilter(BattleRole caster, List<SceneObject> targets)
        {
            targets.Clear();
            if (caster.Aggro.Target != null)
            {
                targets.Add(caster.Aggro.Target);
            }
        }
    }
}
