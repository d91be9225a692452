/*
 * Stage variant that also removes its scene: Clear removes the stage's loaded scene, and OnLeave
 * removes the static MainStageScene. Both rely on GameStage for everything else.
 */
using UnityEngine;
using YoukiaUnity.Scene;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaGame;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Stage;

namespace Demo.Stage
{
    public class MainStage : GameStage
    {

        /// <summary>
        /// Static, so it is shared by every MainStage instance.
        /// </summary>
        public static YoukiaScene MainStageScene;


        public MainStage(StageConfig cfg, GUITreeComponent cpt)
            : base(cfg, cpt)
        { 
        }

        public override void Clear()
        {
            this.RemoveScene();
            base.Clear();
        }

        public override void OnLeave(CallBack CloseFinish)
        {
            // The scene is removed right after the close is requested, without waiting for the
            // main UI close to finish.
            base.OnLeave(CloseFinish);
            if (MainStageScene != null)
            {
                YKApplication.Instance.GetManager<SceneManager>().RemoveScene(MainStageScene, true);
            }
            MainStageScene = null;
        }

        protected override void OnLoadingBegin()
        {
            base.OnLoadingBegin();
        }

        //场景加载完后调用（子类可变）
        protected override void OnSceneLoaded()
        { }
    }
}
