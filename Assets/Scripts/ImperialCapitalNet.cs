/*
 * Sends two town requests, one fetching cycle-town info and one exchanging an item by sid and
 * count. Each forwards the reply's "msg" array to the caller on an ok state. A third method
 * registers a "cycle_town_change" listener that passes each pushed array to
 * ImperialCapitalModel.Instance and skips pushes that carry none.
 */
using YoukiaCore;
using p4;
using UnityEngine;

public class ImperialCapitalNet : GameNetBase
{
    /// <summary>
    /// 获取帝都战信息
    /// </summary>
    /// <param name="back"></param>
    public void SendGetImperialCapitalInfo(YoukiaCore.CallBack<ErlArray> back)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/town_port/get_cycle_town_info");

        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            // The as-cast gives null for a missing or non-array "msg", and back still receives it.
            ErlArray _msg1 = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "SendGetImperialCapitalInfo", Color.red);
            if (back != null)
                back(_msg1);

        }, NetDef.SendType.block);

    }
    /// <summary>
    /// 兑换物品请求
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="num"></param>
    /// <param name="back"></param>
    public void SendExchangeItem(int itemId, int num, YoukiaCore.CallBack<ErlArray> back)
    {
        ErlKVMessage _msg;
        _msg = new ErlKVMessage("/game/town_port/shop_cycle_town_exchange");
        // The item id goes out under "sid" and the amount under "number".
        _msg.addValue("sid", new ErlInt(itemId));
        _msg.addValue("number", new ErlInt(num));
        Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
                return;
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray _msg1 = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg, "SendExchangeItem", Color.red);
            if (back != null)
                back(_msg1);

        }, NetDef.SendType.block);

    }
    /// <summary>
    /// 帝都战监听
    /// </summary>
    public void ImperialCapitalStateChangeListen()
    {
        GlobalNet.addEvent("cycle_town_change", delegate(ErlKVMessage msg)
        {
            GameUtils.PrintCmdInfo(msg, "cycle_town_change", Color.red);
            // This is a direct cast: a null value reaches the check below, but a "msg" of another
            // Erl type throws here instead of being skipped.
            ErlArray _erlArray = (ErlArray)msg.getValue("msg");
            if (_erlArray == null)
                return;
            ImperialCapitalModel.Instance.UpdateImperialCapitailFightInfo(_erlArray);
        }, false);
    }

}
