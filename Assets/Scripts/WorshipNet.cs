/*
 * Sends the two fete requests to the server through GameNetBase.Access, one to execute with an id
 * and one to fetch panel info. Each reply handler requires an ErlArray under "msg", then calls
 * back the callback stored by the matching send. The info reply also updates WorshipModel before
 * calling back.
 */
using YoukiaUnity.Trade;
using YoukiaCore;

public class WorshipNet: GameNetBase
{
    /// <summary>
    /// Each field holds only the latest caller's callback; a second send before the reply replaces
    /// the first one.
    /// </summary>
    CallBack m_Callback1;
    CallBack<ErlArray> m_Callback2;

    //尝试助威
    public void SendWorshipExecute(int type, CallBack<ErlArray> back)
    {
        ErlKVMessage vaule = new ErlKVMessage("/game/fete/execute");
        // The type argument travels as the request's "id" value.
        vaule.addValue("id", new ErlInt(type));
        m_Callback2 = back;
        Access(vaule, OnWorshipExecuteCallBack);
    }
    public void OnWorshipExecuteCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage msg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(msg, "");
        // A reply without an ErlArray under "msg" is dropped without calling back.
        if (msg != null && msg.getValue("msg") is ErlArray)
        {
            //在检验是不是该操作的类型
            ErlArray vaule = (ErlArray)msg.getValue("msg");
            if (m_Callback2 != null)
            {
                m_Callback2(vaule);
            }
        }
    }


    //获取系統面板信息
    public void SendWorshipGetInfo(CallBack back)
    {
        ErlKVMessage vaule = new ErlKVMessage("/game/fete/get_info");
        m_Callback1 = back;
        Access(vaule, OnWorshipGetInfoCallBack);
    }
    public void OnWorshipGetInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage msg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(msg, "");
        if (msg != null && msg.getValue("msg") is ErlArray)
        {
            //在检验是不是该操作的类型
            ErlArray vaule = (ErlArray)msg.getValue("msg");
            // The model is updated before the callback, so the caller reads fresh data.
            WorshipModel.Instance.UpdateInfo(vaule);
            if (m_Callback1 != null)
            {
                m_Callback1();
            }
        }
    }
}
