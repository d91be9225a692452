/*
 * Lets each net class send a message and receive only the reply's "msg" value, typed as T, or a
 * call to the fail callback.
 */
using YoukiaCore;

public static class GameNetExtends
{
    /// <summary>
    /// 发请求，成功时把回复的 msg 交给 callback，失败时调 failCallBack
    /// </summary>
    public static void AccessMsg<T>(this GameNetBase net, ErlKVMessage erlKVMessage, CallBack<T> callback, NetDef.SendType sendType = NetDef.SendType.block, CallBack failCallBack = null) where T : ErlType
    {
        net.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // Any state other than ok calls only failCallBack; the success callback is not called
            // then.
            if (state != NetDef.ReceiveFunState.ok)
            {
                if (failCallBack != null)
                {
                    failCallBack();
                }
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (callback != null)
            {
                // The value is cast with as, so a msg that is not a T reaches the callback as
                // null.
                callback(msg.getValue("msg") as T);
            }
        }, sendType);
    }
}
