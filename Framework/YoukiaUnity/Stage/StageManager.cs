/*
 * Holds the current and previous scene types and a one-shot callback for when loading completes.
 * Registering a callback replaces any earlier one, and the completion call runs it once.
 */
using YoukiaCore;

namespace YoukiaUnity.Stage
{
    /// <summary>
    /// 舞台管理器：界面树节点激活时按StageConfig打开对应舞台，离开时关闭。
    /// 舞台本身（Demo.Stage.GameStage）是游戏代码，打开/关闭舞台的部分与其放在一起（StageManager.Stages.cs）
    /// </summary>
    public partial class StageManager
    {
        CallBack _loadingComplete;

        public static StageManager CreateInstance()
        {
            return new StageManager();
        }

        public SceneType CurSceneType { get; private set; }

        public SceneType PreSceneType { get; private set; }

        /// <summary>
        /// 登记loading界面关闭后的回调
        /// </summary>
        public void SetLoadingCompleteEvent(CallBack call)
        {
            _loadingComplete = call;
        }

        /// <summary>
        /// loading完成：调用并清除登记的回调
        /// </summary>
        public void OnReceiveLoadingComplete()
        {
            // Clearing before the call lets the callback register a new one without it being
            // wiped, and a second completion call then does nothing.
            CallBack call = _loadingComplete;
            _loadingComplete = null;
            if (call != null)
            {
                call();
            }
        }
    }
}
