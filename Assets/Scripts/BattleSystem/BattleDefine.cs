/*
 * Holds battle-wide constants and switches, plus a LinkedList helper that removes every matching
 * node.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
	public static class BattleDefine
	{
		public const string VERSION = "1.1";

		/// <summary>
		/// One frame lasts a thirtieth of a second.
		/// </summary>
		public const double FRAME_DELTA = 1.0 / 30.0;

		public const double THIRTY_SIX_CAST_INTERVAL = 8;

		public const int MY_CAMP = 0;
		public const int ENEMY_CAMP = 1;

		public const int ROLE_ALERT_RANGE = 36;
		public static bool BATTLE_SUMMANY_DEBUG = false;
		public static bool BATTLE_WEB_FLAG = false;

		public static void DoActionWithoutWebFlag(Action action)
		{
			// Runs the action only while the web flag is off; a null action is ignored.
			if (!BATTLE_WEB_FLAG && action != null)
				action();
		}
	}

	public static class YKExtend
	{
		/// <summary>
		/// LinkedList的RemoveAll
		/// </summary>
		public static int RemoveAll<T>(this LinkedList<T> array, System.Predicate<T> match)
		{
			LinkedListNode<T> first = array.First;
			int removeCount = 0;
            LinkedListNode<T> next;
			while (first != null)
			{
                // Next is saved before Remove detaches the node and clears its links, so the walk
                // can continue past it.
                next = first.Next;
				//可移除
				if (match(first.Value))
				{
					array.Remove(first);
					removeCount++;
				}
                first = next;
			}
			return removeCount;
		}
	}
}
