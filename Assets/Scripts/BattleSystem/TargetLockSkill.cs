/*
 * Replaces the EffectSkill candidate list with an explicit target list, filled by AddTarget or,
 * when IsProcessLock is set, from the "TargetLock" entry of processData. The list is emptied after
 * every OnEvent.
 */
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    public class TargetLockSkill : EffectSkill
    {
        private readonly List<SceneObject> _targets = new List<SceneObject>();

        public void AddTarget(params BattleRole[] target)
        {
            _targets.AddRange(target);
        }
        public bool IsProcessLock;
        protected override void TargetFilter(BattleRole caster, List<SceneObject> targets)
        {
            targets.Clear();
            targets.AddRange(_targets);
        }

        public override void OnEvent(Avatar avatar, Dictionary<string, object> processData)
        {
            object val;
            // The processData entry replaces any targets added through AddTarget, and its value
            // must be a List<SceneObject>.
            if (this.IsProcessLock && processData.TryGetValue("TargetLock", out val))
            {
                var listTarget = (List<SceneObject>)val;
                _targets.Clear();
                _targets.AddRange(listTarget);
            }
            base.OnEvent(avatar, processData);
            _targets.Clear();
        }
    }
}
