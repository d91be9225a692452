/*
 * Keeps one GameStage per GUI tree node and opens or closes stages as the UI tree switches.
 * OpenStage gets pairs of node and active flag: it first closes and drops the stages of nodes
 * going inactive. It then builds a stage for each active node that has a matching StageConfig and
 * no stage yet, records the scene types and CurrentStage, and runs init and then OpenUI. Once
 * OpenUI completes, the stage becomes CurrentLastOpenStage, SwitchStage is dispatched and the game
 * is notified. Update ticks every held stage.
 */
using System;
using System.Collections.Generic;
using Demo;
using Demo.Stage;
using YoukiaCore;
using YoukiaGame;
using YoukiaUnity.App;

namespace YoukiaUnity.Stage
{
    /// <summary>
    /// 舞台管理器中依赖游戏舞台类（GameStage、StageConfig、SGGame）的部分
    /// </summary>
    public partial class StageManager
    {
        readonly Dictionary<GUITreeComponent, GameStage> _stages = new Dictionary<GUITreeComponent, GameStage>();

        /// <summary>
        /// 最近开始打开的舞台
        /// </summary>
        public GameStage CurrentStage { get; private set; }

        /// <summary>
        /// 最近打开完成的舞台
        /// </summary>
        public GameStage CurrentLastOpenStage { get; private set; }

        /// <summary>
        /// 界面树切换：关闭离开节点的舞台，打开激活节点的舞台，打开后派发 SwitchStage（背景音乐）并通知游戏
        /// </summary>
        public void OpenStage(List<KeyValuePair<GUITreeComponent, bool>> list)
        {
            // Closing runs as its own first pass, so all leaving stages are out of _stages before
            // any new stage opens.
            foreach (KeyValuePair<GUITreeComponent, bool> pair in list)
            {
                GameStage stage;
                if (!pair.Value && _stages.TryGetValue(pair.Key, out stage))
                {
                    _stages.Remove(pair.Key);
                    stage.OnLeave(stage.Clear);
                }
            }
            foreach (KeyValuePair<GUITreeComponent, bool> pair in list)
            {
                if (!pair.Value)
                {
                    continue;
                }
                StageConfig config = FindConfig(pair.Key.Name);
                // A node with no config, or one that already has a stage, still notifies the game,
                // just without opening anything.
                if (config == null || _stages.ContainsKey(pair.Key))
                {
                    SGGame.Instance.OnRecieveStageSwitch();
                    continue;
                }
                GameStage stage = CreateStage(config, pair.Key);
                _stages.Add(pair.Key, stage);
                // PreSceneType is copied before CurSceneType is overwritten, so it keeps the
                // previous scene type.
                PreSceneType = CurSceneType;
                CurSceneType = (SceneType)config.SceneType;
                CurrentStage = stage;
                stage.init(() => stage.OpenUI(() =>
                {
                    CurrentLastOpenStage = stage;
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SwitchStage);
                    SGGame.Instance.OnRecieveStageSwitch();
                }));
            }
        }

        /// <summary>
        /// Scans every StageConfig; the first whose ParentComponent equals the node name wins, and
        /// null is returned if none matches.
        /// </summary>
        static StageConfig FindConfig(string parentComponent)
        {
            foreach (StageConfig config in ConfigManager.Instance.GetConfigDic<StageConfig>())
            {
                if (config.ParentComponent == parentComponent)
                {
                    return config;
                }
            }
            return null;
        }

        /// <summary>
        /// StageClass 为舞台类的全名，空则用 GameStage
        /// </summary>
        static GameStage CreateStage(StageConfig config, GUITreeComponent component)
        {
            // GetType with true throws when the name cannot be resolved; the class needs a
            // constructor taking a StageConfig and a GUITreeComponent.
            Type type = string.IsNullOrEmpty(config.StageClass) ? typeof(GameStage) : Type.GetType(config.StageClass, true);
            return (GameStage)Activator.CreateInstance(type, config, component);
        }

        public void Update()
        {
            // Iterates a snapshot, because changing _stages while enumerating Values would throw.
            foreach (GameStage stage in new List<GameStage>(_stages.Values))
            {
                stage.Update();
            }
        }
    }
}
