/*
 * Each public method builds a keyed message for one server path, adds the card uid and any other
 * fields as typed values, and hands it to the inherited Access along with a reply handler. In most
 * methods the handler ignores any reply whose state is not ok and otherwise calls the optional
 * callback with no data. UPExp also logs the reply and raises a task refresh event before calling
 * back. RiseStageCell decides success by reading the reply's "msg" text. RiseStage, RiseStar and
 * HeroSummon skip the callback when "msg" is a string and otherwise pass it on as an array. The
 * class has no fields of its own, so calls do not depend on each other.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;

public class HeroNet : GameNetBase
{
    /// <summary>
    /// Sends both uids, and the callback runs only after an ok reply; on any other state nothing is
    /// called, so the caller gets no failure signal.
    /// </summary>
    public void PutMountOn(string roleUid, string mountUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mount_port/put_mount");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("mount_uid", new ErlString(mountUid));
        // The anonymous handler runs when the reply arrives, not during this call, and it captures
        // callback, which may be null.
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Uses the same fields as PutMountOn but targets the off_mount path, so the server receives
    /// both the card and the mount being removed.
    /// </summary>
    public void PutMountOff(string roleUid, string mountUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mount_port/off_mount");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("mount_uid", new ErlString(mountUid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// The item uid goes under the key "equipment_uid" instead of the "mount_uid" that the mount
    /// calls use.
    /// </summary>
    public void PutEquipment(string roleUid, string equipUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/equipment/put_equipment");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("equipment_uid", new ErlString(equipUid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Names the slot by an integer index instead of a uid; the index is not range-checked here and
    /// is passed straight to the server as an ErlInt.
    /// </summary>
    public void OffEquipment(string roleUid, int index, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/equipment/off_equipment");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("index", new ErlInt(index));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Follows the same pattern as PutEquipment, with the item uid under "treasure_uid".
    /// </summary>
    public void PutOnTreasure(string roleUid, string treasureUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/treasure/put_treasure");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("treasure_uid", new ErlString(treasureUid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Sends only the card uid and no treasure uid.
    /// </summary>
    public void PutOffTreasure(string roleUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/treasure/off_treasure");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// props is sent as one string exactly as the caller formatted it; this method does not parse
    /// or check it.
    /// </summary>
    public void UPExp(string roleUid, string props, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/card_port/up_exp");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("props", new ErlString(props));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            // After an ok reply, the reply is logged and RefreshTaskModel is dispatched with no
            // arguments before the callback, so task listeners refresh before the caller's code
            // runs.
            ErlKVMessage errlKVMessage = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(errlKVMessage, "", default(Color));
            YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel, new object[0]);
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Unlike the methods above, this handler does not check state; success depends only on the
    /// reply's "msg" value.
    /// </summary>
    public void RiseStageCell(string card_uid, string grid_sid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/card_port/star_grid");
        erlKVMessage.addValue("card_uid", new ErlString(card_uid));
        erlKVMessage.addValue("grid_sid", new ErlString(grid_sid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage errlKVMessage = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(errlKVMessage, "", default(Color));
            // The comparison is exact and case-sensitive: only the string "ok" triggers the
            // callback, and any other text leaves it uncalled.
            string result = (errlKVMessage.getValue("msg") as ErlString).getValueString();
            if (result.Equals("ok") && callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// RiseStage and RiseStar post to the same up_star path and differ only in the "type" field: 1
    /// here, 2 in RiseStar.
    /// </summary>
    public void RiseStage(string card_uid, string uids, CallBack<object> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/card_port/up_star");
        erlKVMessage.addValue("card_uid", new ErlString(card_uid));
        erlKVMessage.addValue("uids", new ErlString(uids));
        erlKVMessage.addValue("type", new ErlInt(1));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage errlKVMessage = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(errlKVMessage, "", default(Color));
            // A string in "msg" marks a reply with no array payload; the handler returns quietly
            // and the callback is not called.
            if (errlKVMessage.getValue("msg") is ErlString)
            {
                return;
            }
            // The array goes to the callback typed as object, so callers cast it back to ErlArray.
            ErlArray arg = errlKVMessage.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(arg);
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Identical to RiseStage except that "type" is 2.
    /// </summary>
    public void RiseStar(string card_uid, string uids, CallBack<object> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/card_port/up_star");
        erlKVMessage.addValue("card_uid", new ErlString(card_uid));
        erlKVMessage.addValue("uids", new ErlString(uids));
        erlKVMessage.addValue("type", new ErlInt(2));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage errlKVMessage = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(errlKVMessage, "", default(Color));
            if (errlKVMessage.getValue("msg") is ErlString)
            {
                return;
            }
            ErlArray arg = errlKVMessage.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(arg);
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Posts only sid to the exchange path; the reply is handled the same way as in RiseStage and
    /// RiseStar.
    /// </summary>
    public void HeroSummon(string sid, CallBack<object> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/exchange_port/exchange");
        erlKVMessage.addValue("sid", new ErlString(sid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage errlKVMessage = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(errlKVMessage, "", default(Color));
            if (errlKVMessage.getValue("msg") is ErlString)
            {
                return;
            }
            ErlArray arg = errlKVMessage.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(arg);
            }
        }, NetDef.SendType.block);
    }
}
