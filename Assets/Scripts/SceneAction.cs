/*
 * Shows or hides the current scene for story playback. It toggles the SceneManager's last scene
 * root and the BattleManager's BattleRoles child together. The two methods mirror each other, and
 * each skips any object it cannot find.
 */
using Demo;
using YoukiaUnity.App;
using YoukiaUnity.Scene;

/// <summary>
/// 剧情动作表中对应场景动作的方法调用
/// 例:showScene;1.0f
/// </summary>
public class SceneAction {

    //显示场景
	public void Show()
    {
        var sceneManager = YKApplication.Instance.GetManager<SceneManager>();
        if (null != sceneManager)
        {
            // Both LastScene and its SceneRoot must be non-null; otherwise only the battle roles
            // are toggled.
            if (null != sceneManager.LastScene && null != sceneManager.LastScene.SceneRoot)
            {
                sceneManager.LastScene.SceneRoot.SetActive(true);
            }
            BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
            if (null != bm)
            {
                // Transform.Find with a plain name searches direct children only, so BattleRoles
                // must sit directly under the BattleManager.
                var obj = bm.transform.Find("BattleRoles");
                if (null != obj)
                {
                    obj.gameObject.SetActive(true);
                }
            }
        }
    }

    //剧情场景影藏，场景联动让相机中的背景影藏
	public void Hide()
    {
        // Hide uses the same checks as Show, so the two stay symmetric whichever objects are
        // present.
        var sceneManager = YKApplication.Instance.GetManager<SceneManager>();
        if (null != sceneManager)
        {
            if (null != sceneManager.LastScene && null != sceneManager.LastScene.SceneRoot)
            {
                sceneManager.LastScene.SceneRoot.SetActive(false);
            }
            BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
            if (null != bm)
            {
                var obj = bm.transform.Find("BattleRoles");
                if (null != obj)
                {
                    obj.gameObject.SetActive(false);
                }
            }
        }
    }
}
