/*
 * Sends payment and reward requests to the game server and routes the replies. Each Send method
 * builds an ErlKVMessage for one route and passes it to Access with its handler. Every handler
 * logs the reply. The four query and award handlers also pass the reply's "msg" value, when it is
 * an ErlArray, to the callback saved by their Send method. The two purchase requests keep no
 * callback.
 */
using UnityEngine;

using YoukiaCore;

public class RechargeNet : GameNetBase
{
    /// <summary>
    /// One callback slot per request kind: 1 month card state, 2 month card award, 3 cash award, 4
    /// first cash list. Each Send overwrites its slot, so a reply arriving after a newer Send is
    /// delivered to the newer caller.
    /// </summary>
    private CallBack<ErlArray> m_CallBack_1;
    private CallBack<ErlArray> m_CallBack_2;
    private CallBack<ErlArray> m_CallBack_3;
    private CallBack<ErlArray> m_CallBack_4;

    public void SendRecharge(string goodId)
    {
        // The goods id travels in the "ext" field.
        ErlKVMessage sendKVMessage = new ErlKVMessage("/game/cash/http_incr_cash");
        sendKVMessage.addValue("ext", new ErlString(goodId));
        this.Access(sendKVMessage, this.OnReceiveRechargeSucceed);
    }

    private void OnReceiveRechargeSucceed(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage message = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(message, "RechargeSucceed");
        if (message != null && (message.getValue("msg") is ErlArray))
        {
            ErlArray erlArr = message.getValue("msg") as ErlArray;
        }
    }



    /// <summary>
    /// 限时礼包
    /// </summary>
    public void SendBuyLimitTimeGift(string goodId, string activityId)
    {
        ErlKVMessage sendKVMessage = new ErlKVMessage("/game/cash/http_incr_cash");
        sendKVMessage.addValue("ext", new ErlString(goodId));
        // Uses the same route as SendRecharge, with one extra field, active_item_sid, naming the
        // activity.
        sendKVMessage.addValue("active_item_sid", new ErlString(activityId));
        this.Access(sendKVMessage, this.OnReceiveBuyLimitTimeGiftSucceed);
    }

    private void OnReceiveBuyLimitTimeGiftSucceed(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage message = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(message, "OnReceiveBuyLimitTimeGiftSucceed");
        if (message != null && (message.getValue("msg") is ErlArray))
        {
            ErlArray erlArr = message.getValue("msg") as ErlArray;
        }
    }


    public void SendGetFirstCashState(CallBack<ErlArray> back)
    {
        ErlKVMessage sendKVMessage = new ErlKVMessage("/game/cash/get_cash_list");
        m_CallBack_4 = back;
        this.Access(sendKVMessage, OnReceiveGetFirstCashState);
    }

    private void OnReceiveGetFirstCashState(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage message = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(message, "GetFirstCash");
        // The callback runs only when a message arrives whose "msg" is an ErlArray; other replies
        // are logged and dropped without calling it.
        if (message != null && (message.getValue("msg") is ErlArray))
        {
            ErlArray erlArr = message.getValue("msg") as ErlArray;
            if (m_CallBack_4 != null)
                m_CallBack_4(erlArr);
        }
    }
    /// <summary>
    /// 获取月卡信息
    /// </summary>
    public void SendGetMonthCardState(CallBack<ErlArray> back)
    {
        ErlKVMessage sendKVMessage = new ErlKVMessage("/game/monthcard/get_month_state");
        m_CallBack_1 = back;
        this.Access(sendKVMessage, OnReceiveGetMonthCardState);
    }

    private void OnReceiveGetMonthCardState(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage message = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(message, "GetMonthCardState");
        if (message != null && (message.getValue("msg") is ErlArray))
        {
            ErlArray erlArr = message.getValue("msg") as ErlArray;
            if (m_CallBack_1 != null)
                m_CallBack_1(erlArr);
        }
    }
    /// <summary>
    /// 获取每日月卡奖励
    /// </summary>
    public void SendGetMonthCardAward(string id, CallBack<ErlArray> back)
    {
        ErlKVMessage sendKVMessage = new ErlKVMessage("/game/monthcard/get_daily_award");
        sendKVMessage.addValue("item_id", new ErlString(id));
        m_CallBack_2 = back;
        // Award requests are sent with NetDef.SendType.block, unlike the state queries, which use
        // Access's default.
        this.Access(sendKVMessage, OnReceiveGetMonthCardAward, NetDef.SendType.block);
    }

    private void OnReceiveGetMonthCardAward(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage message = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(message, "GetMonthCardAward");
        if (message != null && (message.getValue("msg") is ErlArray))
        {
            ErlArray erlArr = message.getValue("msg") as ErlArray;
            if (m_CallBack_2 != null)
                m_CallBack_2(erlArr);
        }
    }


    /// <summary>
    /// 获取钻石
    /// </summary>
    public void SendGetCashAward(int id, CallBack<ErlArray> back)
    {
        ErlKVMessage sendKVMessage = new ErlKVMessage("/game/cash/cash_award");
        // The cash award sid is sent as an ErlInt, while the other ids in this class go as
        // ErlString.
        sendKVMessage.addValue("sid", new ErlInt(id));
        m_CallBack_3 = back;
        this.Access(sendKVMessage, OnReceiveGetCashAward, NetDef.SendType.block);
    }

    private void OnReceiveGetCashAward(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage message = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(message, "GetCashAward");
        if (message != null && (message.getValue("msg") is ErlArray))
        {
            ErlArray erlArr = message.getValue("msg") as ErlArray;
            if (m_CallBack_3 != null)
                m_CallBack_3(erlArr);
        }
    }
}
