/*
 * Battle stage that waits for two loads before starting a battle: the UI load and the battle
 * creation in OnSceneLoaded each raise _loadCount. When both have arrived, the stage dispatches
 * SetLoadingCompleteClose. The global LoadingComplete event then starts the battle, but only if
 * the count is already 2. OnLeave clears the manager, the counters, the shared battle data and the
 * event handler.
 */
using YoukiaUnity.App;
using BattleSystem;
using YoukiaGame;
using YoukiaUnity.GUI.AorUI;
using YoukiaCore;

namespace Demo.Stage
{
	using UnityEngine;

	public class BattleStage : GameStage
	{
		/// <summary>
		/// Counts the UI load and the battle creation, and reaches 2 only after both, in either
		/// order.
		/// </summary>
		private int _loadCount = 0;

		public BattleStage(StageConfig cfg, GUITreeComponent cpt)
			: base(cfg, cpt)
		{
			// The BattleManager is created once and reused each time a battle stage is built.
			if (YKApplication.Instance.GetManager<BattleManager>() == null)
			{
				YKApplication.Instance.AddManager(BattleManager.CreateBattleManager());
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.LoadingComplete, LoadingComplete);
		}
		/// <summary>
		/// UI资源加载完成，或者战场背景加载完成
		/// </summary>
		/// <param name="args"></param>
		protected bool m_LoadingComplete;
		private void LoadingComplete(params object[] args)
		{
			eSceneType sceneType = (eSceneType)args[0];
			// Other scene types are ignored, and a value of 0 is accepted too.
			if (eSceneType.PVE == sceneType || eSceneType.Sociaty == sceneType || 0 == sceneType)
			{
				m_LoadingComplete = true;
				// A LoadingComplete that arrives before both loads does not start the battle.
				if (_loadCount == 2)
				{
					PreStartBattle();
				}
			}
		}

		public override void OnUILoadComplete()
		{
			base.OnUILoadComplete();
			_loadCount++;
			if (2 == _loadCount)
			{
				YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose, new object[]{});
			}
		}

		protected override void OnSceneLoaded()
		{
			//战斗数据初始化
			BattleScene scene = new BattleScene();
			YKApplication.Instance.GetManager<AorUIManager>().isHideBG = true;

			if (!SGGame.IsBattleReport)
			{
				//只有新的战报数据，才重新生成战报
				if (SGGame.s_BattleData == null || SGGame.BattleDataErlArray == null || SGGame.s_BattleData.dataHash != SGGame.BattleDataErlArray.GetHashCode())
				{
					BattleData battleData = new BattleData();
					battleData.Init(SGGame.BattleDataErlArray);
					SGGame.s_BattleData = battleData;
				}
			}
			YKApplication.Instance.GetManager<BattleManager>().CreateBattle(scene, SGGame.s_BattleData, () =>
			{
				// base.OnSceneLoaded runs only once the battle has been created.
				base.OnSceneLoaded();
				_loadCount++;
				if (2 == _loadCount)
				{
					YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose, new object[]{});
				}
			});
		}

		public override void OnLeave(CallBack CloseFinish)
		{
			base.OnLeave(CloseFinish);
			// The static battle data is cleared here so the next entry rebuilds it.
			YKApplication.Instance.GetManager<BattleManager>().Clear();
			_loadCount = 0;
			m_LoadingComplete = false;
			SGGame.IsBattleReport = false;
			SGGame.BattleDataErlArray = null;
			SGGame.s_BattleData = null;
            YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete,LoadingComplete);
		}


		private void PreStartBattle()
		{
			//非战报 且非debug战斗则开始引导流

			if ((!SGGame.IsBattleReport) && LevelModel.Instance.CurrentLevelType == eSceneType.PVE && SGGame.BattleDebugCmd == null)
			{

				GameStoryManager.s_instanc.OnRegisterListener();
			}
			// Resetting the count stops a repeated LoadingComplete from starting the battle twice.
			_loadCount = 0;
			YKApplication.Instance.GetManager<BattleManager>().StartBattle();
		}
	}
}
