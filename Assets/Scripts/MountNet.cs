/*
 * Wraps the mount_port routes for equipping, unequipping and levelling a mount, and each method
 * sends one blocking ErlKVMessage through Access. On an ok reply the callback runs with no data,
 * and on any other state nothing happens. Only UPExp logs the reply and dispatches
 * RefreshTaskModel before its callback.
 */
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 战斗马 
/// 对应/game/mount_port.erl
/// </summary>
public class MountNet : GameNetBase
{
    /// <summary>
    /// 装备
    /// </summary>
    public void PutEquipment(string mountUid, string equipUid, YoukiaCore.CallBack callback)
    {
        // Both uids are sent as strings, and the reply body is not read here.
        ErlKVMessage req = new ErlKVMessage("/game/mount_port/put_equipment");
        req.addValue("mount_uid", new ErlString(mountUid));
        req.addValue("equipment_uid", new ErlString(equipUid));
        Access(req, (c, o, s) =>
        {
            if (s != NetDef.ReceiveFunState.ok)
                return;
            if (callback != null)
                callback();
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 卸装备
    /// </summary>
    public void OffEquipment(string mountUid, int index, string equipUid, YoukiaCore.CallBack callback)
    {
        // Unequipping also sends the slot index along with the equipment uid.
        ErlKVMessage req = new ErlKVMessage("/game/mount_port/off_equipment");
        req.addValue("mount_uid", new ErlString(mountUid));
        req.addValue("index", new ErlInt(index));
        req.addValue("equipment_uid", new ErlString(equipUid));
        Access(req, (c, o, s) =>
        {
            if (s != NetDef.ReceiveFunState.ok)
                return;
            if (callback != null)
                callback();
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 作战马用道具直接升级
    /// </summary>
    public void UPExp(string mountUid, string props, YoukiaCore.CallBack callback)
    {
        ErlKVMessage req = new ErlKVMessage("/game/mount_port/up_exp");
        // The mount uid goes out under the key "card_uid", not "mount_uid", and props is passed
        // through as a single string.
        req.addValue("card_uid", new ErlString(mountUid));
        req.addValue("props", new ErlString(props));
        Access(req, (c, o, s) =>
        {
            if (s != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage rsp = o as ErlKVMessage;
            GameUtils.PrintCmdInfo(rsp);
            // Task data is refreshed after the level-up succeeds and before the caller's callback
            // runs.
            YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            if (callback != null)
                callback();
        }, NetDef.SendType.block);
    }
}
