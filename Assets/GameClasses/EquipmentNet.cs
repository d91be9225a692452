/*
 * Sends the equipment and treasure requests (strengthening, compounding and resolving) and hands
 * each reply back as it arrives. The caller reads the new level or the reward list out of it.
 */
using YoukiaCore;

/// <summary>
/// 装备与宝物：强化、合成、分解
/// </summary>
public class EquipmentNet : GameNetBase
{
    /// <summary>
    /// 强化装备 num 次（roleUid 为穿戴的武将，未穿戴为空）；回复 [强化后等级]
    /// </summary>
    public void StrengthEquip(string roleUid, string equipUid, int num, CallBack<object> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/equipment/strength");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("equipment_uid", new ErlString(equipUid));
        erlKVMessage.addValue("num", new ErlInt(num));
        // The reply array is passed on typed as object, so callers have to cast it back to
        // ErlArray to read the level.
        this.AccessMsg(erlKVMessage, (ErlArray arg) => callback(arg));
    }

    /// <summary>
    /// 强化宝物 num 次（roleUid 为穿戴的武将，未穿戴为 "0"）；回复 [强化后等级]
    /// </summary>
    public void StrengthTreasure(string roleUid, string treasureUid, int num, CallBack<object> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/treasure/strength");
        erlKVMessage.addValue("card_uid", new ErlString(roleUid));
        erlKVMessage.addValue("treasure_uid", new ErlString(treasureUid));
        erlKVMessage.addValue("num", new ErlInt(num));
        this.AccessMsg(erlKVMessage, (ErlArray arg) => callback(arg));
    }

    /// <summary>
    /// 按合成表 sid 合成装备；回复所得奖励
    /// </summary>
    public void CompoundEquipment(string sid, CallBack<object> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/equipment/compound");
        erlKVMessage.addValue("sid", new ErlString(sid));
        this.AccessMsg(erlKVMessage, (ErlArray arg) => callback(arg));
    }

    /// <summary>
    /// 分解装备（uid 以逗号分隔）；回复所得奖励，失败时调 failCallBack
    /// </summary>
    public void ResolveEquip(string uids, CallBack<ErlArray> callback, CallBack failCallBack = null)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/resolve_port/resolve_equipment");
        erlKVMessage.addValue("uids", new ErlString(uids));
        // Only this request here passes a fail callback through, so the caller learns when
        // resolving did not go through; the uids must already be joined with commas.
        this.AccessMsg(erlKVMessage, callback, NetDef.SendType.block, failCallBack);
    }
}
