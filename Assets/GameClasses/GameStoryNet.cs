/*
 * Reads and records which story scenes the player has already seen.
 */
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 剧情进度：已看过的剧情 sid
    /// </summary>
    public class GameStoryNet : GameNetBase
    {
        /// <summary>
        /// 取已看过的剧情；回复 [sid, ...]
        /// </summary>
        public void GetProgress(CallBack<ErlArray> callback)
        {
            this.AccessMsg(new ErlKVMessage("/game/story/get_progress"), callback);
        }

        /// <summary>
        /// 记下看过的剧情（sid 以逗号分隔）
        /// </summary>
        public void SetProgress(string sids, CallBack callback)
        {
            ErlKVMessage erlKVMessage = new ErlKVMessage("/game/story/set_progress");
            erlKVMessage.addValue("sids", new ErlString(sids));
            // Sent non-blocking; the reply is not read and the callback gets no arguments.
            this.AccessMsg(erlKVMessage, (ErlType arg) => callback(), NetDef.SendType.nonblock);
        }
    }
}
