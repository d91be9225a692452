/*
 * Forwards story camera entries to the registered BattleManager to switch to the dialogue view and
 * back. If no BattleManager is found, each call does nothing.
 */
using UnityEngine;
using Demo;
using YoukiaUnity.App;

/// <summary>
/// 剧情动作表中对应相机动作的方法调用
/// 例:lookAtSidDialogueStart;1.0f;100236105002000;1.0f;80f
/// </summary>
public class CameraAction {

	// 转至对话镜头
	public void LookAtDialogueStart(){
        BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
        if (null != bm)
        {
            bm.LookAtDialogueStart();
        }
	}

    //返回到指定镜头
	public void LookAtDialogueEnd(){
        BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
        if (null != bm)
        {
            // The BattleManager receives 0.1f and a null callback, so nothing here is told when
            // the switch finishes.
            bm.LookAtDialogueEnd(0.1f, null);
        }
	}
}
