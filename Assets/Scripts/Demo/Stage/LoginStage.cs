/*
 * Login stage that sets the launcher progress to 99 through Reflection2 once its UI has loaded,
 * after the base handling.
 */
using YoukiaUnity;
using YoukiaUnity.GUI.AorUI;
using YoukiaGame;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.Assets;
using YoukiaUnity.Count;

namespace Demo.Stage
{
    public class LoginStage : GameStage
    {

        public LoginStage(StageConfig cfg, GUITreeComponent cpt)
		: base(cfg, cpt)
        {
            
        }

        public override void OnUILoadComplete()
        {
            base.OnUILoadComplete();
            //更新进度条
			Reflection2.SetLauncherProgress(99);
        }
    }
}
