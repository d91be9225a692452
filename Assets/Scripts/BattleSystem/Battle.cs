/*
 * Runs a frame-stepped battle whose per-frame work goes to the scene and to subclass hooks, with
 * its own random source. External actions are queued by frame number and run when that frame is
 * reached. Already reached ones can be exported as strings so another instance can replay the same
 * inputs at the same frames. Start must be called before Update does anything, and End stops
 * further updates.
 */
using System.Collections.Generic;
using System.Text;
using YoukiaCore;

namespace BattleSystem
{
	public abstract class Battle
	{
		readonly BattleScene _scene;

		bool _isStart;
		bool _isEnd;
		readonly YKRandom _random;
		/// <summary>
		/// Maps a frame number to its actions; entries stay after running so they can still be
		/// exported.
		/// </summary>
		readonly Dictionary<int, List<BattleExternalAction>> _externalActions = new Dictionary<int, List<BattleExternalAction>>();
		int _frame;
		public bool Pause = false;

		protected readonly List<string> summaryList = new List<string>();

		public Battle(BattleScene scene)
		{
			_scene = scene;
			_random = new YKRandom();
		}

		public BattleScene Scene
		{
			get { return _scene; }
		}

		public bool IsStart
		{
			get { return _isStart; }
		}

		public bool IsEnd
		{
			get { return _isEnd; }
		}

		public YKRandom Random
		{
			get { return _random; }
		}

		public int Frame
		{
			get { return _frame; }
		}

		public void Start()
		{
			_isStart = true;
			Scene.DispatchEvent(EBattleEvent.BattleStart, this);
			OnBattleStart();
		}

		protected void End()
		{
			_isEnd = true;
			OnBattleEnd();
			Scene.DispatchEvent(EBattleEvent.BattleEnd, this);
		}

		public void Update()
		{
			// Frames only advance between Start and End and while not paused.
			if (!_isStart || Pause || _isEnd) 
				return;

			// The counter rises before actions run, so an action queued for Frame + 1 runs at the
			// start of the next Update.
			_frame++;
			_UpdateExternalActions();
			Scene.Update();
			OnBattleUpdate();
		}

		void _UpdateExternalActions()
		{
			List<BattleExternalAction> actions;
			if(_externalActions.TryGetValue(Frame, out actions))
			{
				for(int i=0; i<actions.Count; i++)
				{
					if(actions[i].OnAction(this) == false)
					{
						// A false result nulls the slot instead of removing it, keeping indexes
						// stable during the loop; export skips null slots.
						actions[i] = null;
					}
				}
			}
		}

		public List<string> GetExternalActionCmds()
		{
			List<string> cmds = new List<string>();

			foreach(KeyValuePair<int,List<BattleExternalAction>> pair in _externalActions)
			{
				// Only reached frames are exported, so actions still waiting for a later frame are
				// left out.
				if(pair.Key <= Frame)
				{
					for(int i=0; i<pair.Value.Count; i++)
					{
						if(pair.Value[i] != null)
							cmds.Add(pair.Value[i].Serialize(pair.Key));
					}
				}
			}

			return cmds;
		}

		public void GetExternalAction(List<string> cmds)
		{
			for(int i=0; i<cmds.Count; i++)
			{
				int frame;
				BattleExternalAction action = BattleExternalAction.Unserialize(cmds[i], out frame);
				DoExternalAction(action, frame);
			}
		}

		public ByteBuffer GetCMD()
		{
			ByteBuffer _getCmdBf = new ByteBuffer();
			List<string> cmds = GetExternalActionCmds();
			// The count comes first as a short so a reader knows how many strings follow.
			_getCmdBf.writeShort(cmds.Count);
			for (int i = 0; i < cmds.Count; i++)
			{
				_getCmdBf.writeString(cmds[i]);
			}
			return _getCmdBf;
		}

		public void DoExternalAction(BattleExternalAction action)
		{
			DoExternalAction(action, Frame + 1);
		}
		
		public void DoExternalAction(BattleExternalAction action, int frame)
		{
			// Before Start any frame is accepted; after Start only later frames are, and an action
			// for the current or a past frame is dropped silently.
			if(_isStart == false || frame > Frame)
			{
				List<BattleExternalAction> actions;
				if(_externalActions.TryGetValue(frame, out actions) == false)
				{
					actions = new List<BattleExternalAction>();
					_externalActions.Add(frame, actions);
				}

				actions.Add(action);
			}
		}

		string AddSummary()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("BattleType: ").Append(GetType()).Append("\n");
			builder.Append("Frame: ").Append(Frame).Append("\n");
			builder.Append("RandomSeed: ").Append(Random.getSeed()).Append("\n");
			return builder.ToString();
		}

		public virtual string GetSummary()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0, n = summaryList.Count; i < n; i++)
			{
				builder.Append(summaryList[i]);
			}
			return builder.ToString();
		}

		protected abstract void OnBattleStart();
		protected abstract void OnBattleUpdate();
		protected abstract void OnBattleEnd();
	}
}
