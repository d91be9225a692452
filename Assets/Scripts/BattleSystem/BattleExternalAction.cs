/*
 * Base for actions injected into a battle from outside, serialized as type name, frame and payload
 * joined by ampersands so Battle can export and replay them.
 */
using System;
using System.Text;

namespace BattleSystem
{
	public abstract class BattleExternalAction
	{
		protected abstract string OnSerialize();
		protected abstract void OnUnserialize(string data);
		public abstract bool OnAction(Battle battle);

		public string Serialize(int frame)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(GetType().Name);
			builder.Append("&").Append(frame);
			builder.Append("&").Append(OnSerialize());
			return builder.ToString();
		}

		public static BattleExternalAction Unserialize(string data, out int frame)
		{
			// Only the first two ampersands split fields, so the payload may contain more.
			int index = data.IndexOf("&", StringComparison.Ordinal);
			string actionType = data.Substring(0, index);
			data = data.Substring(index + 1);

			index = data.IndexOf("&", StringComparison.Ordinal);
			frame = int.Parse(data.Substring(0, index));
			data = data.Substring(index + 1);
			// The name is resolved within the BattleSystem namespace and needs a parameterless
			// constructor.
			BattleExternalAction action = (BattleExternalAction)Activator.CreateInstance(Type.GetType("BattleSystem." + actionType));
			action.OnUnserialize(data);
			return action;
		}
	}
}
