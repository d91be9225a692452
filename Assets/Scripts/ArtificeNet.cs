/*
 * Sends card and treasure decomposition requests and a card reset request. Each method sends its
 * uids as a single string value. On a non-ok reply state it calls errorCallBack instead of
 * callback; otherwise it logs the reply and passes its SYS_MSG array to callback. Either callback
 * may be null and is then skipped.
 */
using YoukiaCore;
using UnityEngine;

/// <summary>
/// Each method follows the same shape: build the message, call the inherited Access in block mode,
/// then branch on the reply state.
/// </summary>
public class ArtificeNet : GameNetBase
{
    // 分解卡牌
    public void ResolveCard(string roleUids, CallBack<ErlArray> callback, CallBack errorCallBack)
    {
        // roleUids goes out unchanged as one ErlString under "uids". Any joining of several ids
        // into that string is left to the caller.
        ErlKVMessage kv = new ErlKVMessage("/game/resolve_port/resolve_card");
        kv.addValue("uids", new ErlString(roleUids));
        Access(kv, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                // errorCallBack gives callers a failure path, unlike most of the activity
                // requests.
                if (errorCallBack != null)
                {
                    errorCallBack();
                }
                return;
            }

            ErlKVMessage message = obj as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);

            if (callback != null)
            {
                callback(param);
            }
        }, NetDef.SendType.block);
    }

    //重置卡牌
    public void RebirthCard(string roleUid, CallBack<ErlArray> callback, CallBack errorCallBack)
    {
        // Takes a single card uid, sent under "card_uid" rather than "uids".
        ErlKVMessage kv = new ErlKVMessage("/game/resolve_port/reset_card");
        kv.addValue("card_uid", new ErlString(roleUid));
        Access(kv, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                if (errorCallBack != null)
                {
                    errorCallBack();
                }
                return;
            }

            ErlKVMessage message = obj as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;

            GameUtils.PrintCmdInfo(message);

            if (callback != null)
            {
                callback(param);
            }
        }, NetDef.SendType.block);
    }



    //分解宝物
    public void ResolveTreasure(string treasureUids, CallBack<ErlArray> callback, CallBack errorCallBack)
    {
        // Same flow as ResolveCard, using the treasure path and its uid string.
        ErlKVMessage kv = new ErlKVMessage("/game/resolve_port/resolve_treasure");
        kv.addValue("uids", new ErlString(treasureUids));
        Access(kv, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                if (errorCallBack != null)
                {
                    errorCallBack();
                }
                return;
            }

            ErlKVMessage message = obj as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);

            if (callback != null)
            {
                callback(param);
            }
        }, NetDef.SendType.block);
    }
}
