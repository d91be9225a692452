/*
 * Sends the lucky-draw request and the lucky-draw info request, each keeping the caller's callback
 * in a field that its named reply handler reads later; a second call before the reply replaces the
 * callback the first reply will run.
 */
using YoukiaCore;

public class LotteryNet : GameNetBase
{
    /// <summary>
    /// 请求抽奖
    /// </summary>
    /// <param name="id">orideal索引</param>
    /// <param name="choose">选择物品： 0 ：随机 1 ： 选择</param>
    public void SendLottery(int id, int choose, CallBack<object> back)
    {
        var msg = new ErlKVMessage("/game/lucky_draw/execute");

        msg.addValue("id", new ErlInt(id));
        msg.addValue("choose", new ErlInt(choose));
        // Stored before Access so the handler can find it when the reply arrives.
        m_CallBack = back;
        Access(msg, OnReceviveLotteryBack);
    }
    private CallBack<object> m_CallBack;
    private void OnReceviveLotteryBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // A failed draw still calls back, with null, so callers can tell failure from a result; an
        // ok reply whose msg is not an array calls nothing.
        if (state != NetDef.ReceiveFunState.ok)
        {
            if (m_CallBack != null)
            {
                m_CallBack(null);
            }
            return;
        }
        ErlKVMessage recvmsg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(recvmsg);
        if (recvmsg != null && recvmsg.getValue("msg") is ErlArray)
        {
            ErlArray ret = recvmsg.getValue("msg") as ErlArray;
            if (m_CallBack != null)
            {
                m_CallBack(ret);
            }
        }
    }

    private CallBack m_callBack2;
    /// <summary>
    /// 请求信息
    /// </summary>
    public void SendGetLotteryInfo(CallBack back = null)
    {
        m_callBack2 = back;
        var msg = new ErlKVMessage("/game/lucky_draw/get_info");
        Access(msg, OnGetLotteryInfo);
    }
    private void OnGetLotteryInfo(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            return;
        }
        ErlKVMessage recvmsg = obj as ErlKVMessage;
        if (recvmsg != null && recvmsg.getValue("msg") is ErlArray)
        {
            ErlArray ret = recvmsg.getValue("msg") as ErlArray;
            // WineShopModel is updated before the optional callback runs; a non-ok or non-array
            // reply does neither.
            WineShopModel.Instance.OnReceiveLotteryInfo(ret);
            if (null != m_callBack2)
            {
                m_callBack2();
            }
        }
    }
}
