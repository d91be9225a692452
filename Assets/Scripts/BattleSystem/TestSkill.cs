/*
 * Handles an action event by reading the acting role's current aggro target.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	public class TestSkill : IActionEvent
	{
		#region IActionEvent 成员

		public void OnEvent(Avatar avatar, Dictionary<string, object> processData)
		{
			BattleRole target = (avatar as BattleRole).Aggro.Target;
		}

		#endregion
	}
}
