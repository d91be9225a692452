/*
 * Builds a plain-text trace of a battle's state. The constructor subscribes to the scene's start
 * and end events. At start, if IsRecordSettlement is set, nine handlers are hooked onto every
 * attacker and onto every role of every defender group. At end, a closing snapshot is appended and
 * the same handlers are unhooked. Each handler appends one entry to the list exposed by Summary: a
 * line about the event and the acting role, followed by a full snapshot from AddSummary.
 * ExtandAddSummany lets outside code add snapshots between events.
 */
using System.Collections.Generic;
using System.Text;
using YoukiaCore;

namespace BattleSystem
{
    public class BattleSynchronousTool
    {
        private ThreeKingdomsBattle _battle;
        /// <summary>
        /// Holds the seed seen at the last ExtandAddSummany call, starting at 0.
        /// </summary>
        private int _currentSeed = 0;

        /// <summary>
        /// Returns the live list rather than a copy, so callers see later entries and can modify
        /// it.
        /// </summary>
        public List<string> Summary
        {
            get { return summaryList; }
        }

        private List<string> summaryList = new List<string>();
        public BattleSynchronousTool(ThreeKingdomsBattle battle)
        {
            _battle = battle;
            _battle.Scene.AddEvent(EBattleEvent.BattleStart, _onBattleStart);
            _battle.Scene.AddEvent(EBattleEvent.BattleEnd, _onBattleEnd);
        }

        /// <summary>
        /// Adds a full snapshot when the random seed differs from the one seen at the previous
        /// call, and otherwise a shorter frame-and-position snapshot; then it remembers the seed.
        /// Example: a first call with seed 1234 compares it with 0 and adds the full form. A second
        /// call before the seed changes adds the position form.
        /// </summary>
        public void ExtandAddSummany()
        {
            if (_currentSeed != _battle.Random.getSeed())
            {
                summaryList.Add(AddSummary());
            }
            else
            {
                summaryList.Add(AddSummaryPosition());
            }
            _currentSeed = _battle.Random.getSeed();
        }

        /// <summary>
        /// Subscriptions are added only when IsRecordSettlement is set. The scene-level start and
        /// end hooks added in the constructor stay registered either way.
        /// </summary>
        private void _onBattleStart(params object[] args)
        {
            if (!_battle.IsRecordSettlement)
            {
                return;
            }
            for (int i = 0; i < _battle.Attackers.Count; i++)
            {
                _battle.Attackers[i].AddEvent(EAvatarEvent.BehaviorStart, _onBehaviorStart);
                _battle.Attackers[i].AddEvent(EAvatarEvent.BehaviorEnd, _onBehaviorEnd);
                _battle.Attackers[i].AddEvent(EAvatarEvent.EffectStart, _onEffectStart);
                _battle.Attackers[i].AddEvent(EAvatarEvent.EffectEnd, _onEffectEnd);
                _battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleDamaged, _onRoleDamaged);
                _battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleDodge, _onRoleDodge);
                _battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleSkillCast, _onRoleSkillCast);
                _battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleHealed, _onRoleHealed);
                _battle.Attackers[i].AddEvent(EActionEvent.Kill, _onRoleKill);
            }
            // Walks every defender group, not only the one at BattleIndex, so roles in other
            // groups are hooked too.
            for (int i = 0; i < _battle.Defensers.Count; i++)
            {
                for (int j = 0; j < _battle.Defensers[i].Count; j++)
                {
                    _battle.Defensers[i][j].AddEvent(EAvatarEvent.BehaviorStart, _onBehaviorStart);
                    _battle.Defensers[i][j].AddEvent(EAvatarEvent.BehaviorEnd, _onBehaviorEnd);
                    _battle.Defensers[i][j].AddEvent(EAvatarEvent.EffectStart, _onEffectStart);
                    _battle.Defensers[i][j].AddEvent(EAvatarEvent.EffectEnd, _onEffectEnd);
                    _battle.Defensers[i][j].AddEvent(EBattleRoleEvent.RoleDamaged, _onRoleDamaged);
                    _battle.Defensers[i][j].AddEvent(EBattleRoleEvent.RoleDodge, _onRoleDodge);
                    _battle.Defensers[i][j].AddEvent(EBattleRoleEvent.RoleSkillCast, _onRoleSkillCast);
                    _battle.Defensers[i][j].AddEvent(EBattleRoleEvent.RoleHealed, _onRoleHealed);
                    _battle.Defensers[i][j].AddEvent(EActionEvent.Kill, _onRoleKill);
                }
            }
        }

        /// <summary>
        /// The closing snapshot is added before unhooking. Removal must mirror _onBattleStart role
        /// for role and event for event, so any handler added there needs a matching RemoveEvent
        /// here.
        /// </summary>
        private void _onBattleEnd(params object[] args)
        {
            if (!_battle.IsRecordSettlement)
            {
                return;
            }
            summaryList.Add("战斗结束：\r\n" + AddSummary());
            for (int i = 0; i < _battle.Attackers.Count; i++)
            {
                _battle.Attackers[i].RemoveEvent(EAvatarEvent.BehaviorStart, _onBehaviorStart);
                _battle.Attackers[i].RemoveEvent(EAvatarEvent.BehaviorEnd, _onBehaviorEnd);
                _battle.Attackers[i].RemoveEvent(EAvatarEvent.EffectStart, _onEffectStart);
                _battle.Attackers[i].RemoveEvent(EAvatarEvent.EffectEnd, _onEffectEnd);
                _battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleDamaged, _onRoleDamaged);
                _battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleDodge, _onRoleDodge);
                _battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleSkillCast, _onRoleSkillCast);
                _battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleHealed, _onRoleHealed);
                _battle.Attackers[i].RemoveEvent(EActionEvent.Kill, _onRoleKill);
            }
            for (int i = 0; i < _battle.Defensers.Count; i++)
            {
                for (int j = 0; j < _battle.Defensers[i].Count; j++)
                {
                    _battle.Defensers[i][j].RemoveEvent(EAvatarEvent.BehaviorStart, _onBehaviorStart);
                    _battle.Defensers[i][j].RemoveEvent(EAvatarEvent.BehaviorEnd, _onBehaviorEnd);
                    _battle.Defensers[i][j].RemoveEvent(EAvatarEvent.EffectStart, _onEffectStart);
                    _battle.Defensers[i][j].RemoveEvent(EAvatarEvent.EffectEnd, _onEffectEnd);
                    _battle.Defensers[i][j].RemoveEvent(EBattleRoleEvent.RoleDamaged, _onRoleDamaged);
                    _battle.Defensers[i][j].RemoveEvent(EBattleRoleEvent.RoleDodge, _onRoleDodge);
                    _battle.Defensers[i][j].RemoveEvent(EBattleRoleEvent.RoleSkillCast, _onRoleSkillCast);
                    _battle.Defensers[i][j].RemoveEvent(EBattleRoleEvent.RoleHealed, _onRoleHealed);
                    _battle.Defensers[i][j].RemoveEvent(EActionEvent.Kill, _onRoleKill);
                }
            }
        }

        /// <summary>
        /// Builds the full snapshot: battle type, frame and seed, then one line per attacker and
        /// per listed defender with name, position and direction.
        /// </summary>
        internal string AddSummary()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("战斗类型: ").Append(_battle.BattleType).Append("\r\n");
            sb.Append("当前帧: ").Append(_battle.Frame).Append("\r\n");
            sb.Append("随机数种子: ").Append(_battle.Random.getSeed()).Append("\r\n");
            for (int i = 0; i < _battle.Attackers.Count; i++)
            {
                sb.Append("Attacker name: ").Append(_battle.Attackers[i].Name);
                sb.Append(" 位置: ").Append(_battle.Attackers[i].Position);
                sb.Append(" 方向: ").Append(_battle.Attackers[i].Direction).Append("\r\n");
            }
            // Only the defender group at the current BattleIndex is listed, although every group
            // was hooked at start.
            for (int i = 0; i < _battle.Defensers[_battle.BattleIndex].Count; i++)
            {
                sb.Append("Defender name: ").Append(_battle.Defensers[_battle.BattleIndex][i].Name);
                sb.Append(" 位置: ").Append(_battle.Defensers[_battle.BattleIndex][i].Position);
                sb.Append(" 方向: ").Append(_battle.Defensers[_battle.BattleIndex][i].Direction).Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same output as AddSummary, but without the battle type and the seed.
        /// </summary>
        private string AddSummaryPosition()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("当前帧: ").Append(_battle.Frame).Append("\r\n");
            for (int i = 0; i < _battle.Attackers.Count; i++)
            {
                sb.Append("Attacker name: ").Append(_battle.Attackers[i].Name);
                sb.Append(" 位置: ").Append(_battle.Attackers[i].Position);
                sb.Append(" 方向: ").Append(_battle.Attackers[i].Direction).Append("\r\n");
            }
            for (int i = 0; i < _battle.Defensers[_battle.BattleIndex].Count; i++)
            {
                sb.Append("Defender name: ").Append(_battle.Defensers[_battle.BattleIndex][i].Name);
                sb.Append(" 位置: ").Append(_battle.Defensers[_battle.BattleIndex][i].Position);
                sb.Append(" 方向: ").Append(_battle.Defensers[_battle.BattleIndex][i].Direction).Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each handler receives the acting role as args[0]. BattleBehavior entries are logged by
        /// ID, and any other Behavior by its ToString text. Camp 0 is labelled Attacker, and every
        /// other camp Defender.
        /// </summary>
        private void _onBehaviorStart(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            Behavior behavior = (Behavior)args[1];
            StringBuilder sb = new StringBuilder();
            if (behavior is BattleBehavior)
            {
                sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" DoBehavior id：").Append(((BattleBehavior)behavior).ID).Append("\r\n");
                sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
                // Adding a StringBuilder to a string calls its ToString, so each entry is the
                // event lines followed by a full snapshot.
                summaryList.Add(sb + AddSummary());
            }
            else
            {
                sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" DoBehavior Type：").Append(behavior).Append("\r\n");
                sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
                summaryList.Add(sb + AddSummary());
            }
        }

        private void _onBehaviorEnd(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            Behavior behavior = (Behavior)args[1];
            StringBuilder sb = new StringBuilder();
            if (behavior is BattleBehavior)
            {
                sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" Behavior End id：").Append(((BattleBehavior)behavior).ID).Append("\r\n");
                sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
                summaryList.Add(sb + AddSummary());
            }
            else
            {
                sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" Behavior End Type：").Append(behavior).Append("\r\n");
                sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
                summaryList.Add(sb + AddSummary());
            }
        }

        /// <summary>
        /// Only BattleEffect instances are logged; other Effect types add nothing.
        /// </summary>
        private void _onEffectStart(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            Effect effect = (Effect)args[1];
            StringBuilder sb = new StringBuilder();
            if (effect is BattleEffect)
            {
                sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" Effect Start id：").Append(((BattleEffect)effect).ID).Append("\r\n");
                sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
                summaryList.Add(sb + AddSummary());
            }
        }

        private void _onEffectEnd(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            Effect effect = (Effect)args[1];
            StringBuilder sb = new StringBuilder();
            if (effect is BattleEffect)
            {
                sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" Effect End id：").Append(((BattleEffect)effect).ID).Append("\r\n");
                sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
                summaryList.Add(sb + AddSummary());
            }
        }

        /// <summary>
        /// args[2] must be a boxed int, because the unboxing cast throws for any other type, even
        /// another numeric one.
        /// </summary>
        private void _onRoleDamaged(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            int damageValue = (int)args[2];
            StringBuilder sb = new StringBuilder();
            sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" is Damaged value：").Append(damageValue).Append("\r\n");
            sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
            summaryList.Add(sb + AddSummary());
        }

        private void _onRoleDodge(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            StringBuilder sb = new StringBuilder();
            sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" is Dodged\r\n");
            sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
            summaryList.Add(sb + AddSummary());
        }

        /// <summary>
        /// Skills that are not BattleBehavior instances add no entry.
        /// </summary>
        private void _onRoleSkillCast(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            Behavior skill = (Behavior)args[1];
            StringBuilder sb = new StringBuilder();
            if (skill is BattleBehavior)
            {
                sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" Cast Skill id：").Append(((BattleBehavior)skill).ID).Append("\r\n");
                sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
                summaryList.Add(sb + AddSummary());
            }
        }

        private void _onRoleHealed(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            int healedValue = (int)args[2];
            StringBuilder sb = new StringBuilder();
            sb.Append(role.Camp == 0 ? "Attacker:" : "Defender:").Append(role.Name).Append(" is Healed value：").Append(healedValue).Append("\r\n");
            sb.Append("位置：").Append(role.Position).Append(" 方向：").Append(role.Direction).Append("\r\n");
            summaryList.Add(sb + AddSummary());
        }

        /// <summary>
        /// args[0] is the killer and args[1] the role killed. The position and direction logged are
        /// the killer's.
        /// </summary>
        private void _onRoleKill(params object[] args)
        {
            BattleRole killer = (BattleRole)args[0];
            BattleRole deader = (BattleRole)args[1];
            StringBuilder sb = new StringBuilder();
            sb.Append(killer.Camp == 0 ? "Attacker:" : "Defender:").Append(killer.Name).Append("击杀").Append(deader.Camp == 0 ? "Attacker:" : "Defender:").Append(deader.Name).Append("\r\n");
            sb.Append("位置：").Append(killer.Position).Append(" 方向：").Append(killer.Direction).Append("\r\n");
            summaryList.Add(sb + AddSummary());
        }
    }
}
