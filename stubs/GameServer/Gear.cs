// Stand-in for the game's server: heroes' gear (equipment, treasures, mounts) and formations (garray): each account's part, its login sections and the answers to their requests.
using System.Collections.Generic;

/// <summary>
/// 武将卡：配置 sid、唯一 uid、经验
/// </summary>
public partial class Card
{
    public long Sid;
    public long Uid;
    public long Exp;
}

/// <summary>
/// 装备、宝物或坐骑：配置 sid、唯一 uid、强化等级（坐骑为经验）、穿戴它的武将 uid（0 在背包）
/// </summary>
public class GearItem
{
    public long Sid;
    public long Uid;
    public int Level;
    public long Wearer;
}

public partial class Account
{
    public List<Card> Cards = new List<Card>();
    public List<GearItem> Equipment = new List<GearItem>();
    public List<GearItem> Treasures = new List<GearItem>();
    public List<GearItem> Mounts = new List<GearItem>();
    /// <summary>
    /// 坐骑装备：Wearer 为装着它的坐骑 uid（0 在背包），Level 为品质
    /// </summary>
    public List<GearItem> MountEquipment = new List<GearItem>();
    /// <summary>
    /// 黑市制造中的珍宝材料：Sid 为队列号，Area 为材料 sid，Pos 为个数（不进登录的队列数据：客户端的队列要带上材料）
    /// </summary>
    public List<CityQueue> TreasureMaterialQueues = new List<CityQueue>();

    public Dictionary<int, Garray> Garrays = new Dictionary<int, Garray>();

    /// <summary>
    /// 驻守主城的编队 gid，0 为没有
    /// </summary>
    public int GarrisonGid;

    /// <summary>
    /// 宝物之魂（强化宝物的货币）；新角色带设置 treasureCoin 的数
    /// </summary>
    public int TreasureMoney;

    /// <summary>
    /// 卡魂（分解武将所得）
    /// </summary>
    public int CardSoul;
}

/// <summary>
/// 一个编队：6 个阵位上的 [武将 uid, 带兵数, 兵器 sid, 兵器数]（0 为空位）、器械 sid、两个锦囊 sid、是否自动补兵
/// </summary>
public class Garray
{
    public long[][] Positions = { new long[4], new long[4], new long[4], new long[4], new long[4], new long[4] };
    public long Armament;
    public long[] Skills = new long[2];
    public bool AutoSupply;
}

public partial class GameWorld
{
    long lastItemUid;

    /// <summary>
    /// 新角色带的武将、装备、宝物与坐骑（设置 cards、equipment、treasures、mounts：sid 以 + 分隔）
    /// </summary>
    void GiveStartingGear(Account a)
    {
        a.TreasureMoney = int.Parse(settings["treasureCoin"]);
        foreach (long sid in Sids("cards"))
        {
            a.Cards.Add(new Card { Sid = sid, Uid = ++lastItemUid });
        }
        foreach (long sid in Sids("equipment"))
        {
            a.Equipment.Add(new GearItem { Sid = sid, Uid = ++lastItemUid });
        }
        foreach (long sid in Sids("treasures"))
        {
            a.Treasures.Add(new GearItem { Sid = sid, Uid = ++lastItemUid });
        }
        foreach (long sid in Sids("mounts"))
        {
            a.Mounts.Add(new GearItem { Sid = sid, Uid = ++lastItemUid });
        }
        foreach (long sid in Sids("mountEquipment"))
        {
            a.MountEquipment.Add(new GearItem { Sid = sid, Uid = ++lastItemUid });
        }
    }

    IEnumerable<long> Sids(string setting)
    {
        string value;
        if (settings.TryGetValue(setting, out value))
        {
            foreach (string sid in value.Split('+', System.StringSplitOptions.RemoveEmptyEntries))
            {
                yield return long.Parse(sid);
            }
        }
    }

    /// <summary>
    /// 仓库：[装备, 道具, 武将, 宝物, 坐骑, 坐骑装备]，穿戴着的装备、宝物、坐骑在武将身上
    /// </summary>
    [UserSection("storage")]
    ErlType Storage(Account a)
    {
        List<ErlType> cards = new List<ErlType>();
        foreach (Card c in a.Cards)
        {
            cards.Add(CardInfo(a, c));
        }
        return Array(Worn(a.Equipment, 0, EquipInfo), Goods(a), new ErlArray(cards.ToArray()), Worn(a.Treasures, 0, TreasureInfo), Worn(a.Mounts, 0, m => MountInfo(a, m)), Worn(a.MountEquipment, 0, EquipInfo));
    }

    /// <summary>
    /// 武将：[sid, uid, 经验, 额外经验, 阶, 星, 品质, 所在编队, [[穿戴的装备], 穿戴的宝物], [升阶格], 坐骑]，次序同客户端 RoleData(ErlArray)
    /// </summary>
    static ErlType CardInfo(Account a, Card c)
    {
        Dictionary<string, string> config = Tables.Row("Game/Role/RoleConfig", c.Sid.ToString());
        return Array(Str(c.Sid), Str(c.Uid), Str(c.Exp), new ErlInt(0), new ErlInt(int.Parse(config["originalStage"]) + c.Stage), new ErlInt(int.Parse(config["originalStar"]) + c.Star),
            new ErlInt(int.Parse(config["quality"])), new ErlInt(GarrayOf(a, c.Uid)), Array(Worn(a.Equipment, c.Uid, EquipInfo), One(Worn(a.Treasures, c.Uid, TreasureInfo))), StageCells(c),
            One(Worn(a.Mounts, c.Uid, m => MountInfo(a, m))));
    }

    /// <summary>
    /// 穿在 wearer 身上（0 为在背包）的那些件
    /// </summary>
    static ErlArray Worn(List<GearItem> items, long wearer, System.Func<GearItem, ErlType> info)
    {
        return new ErlArray(items.FindAll(i => i.Wearer == wearer).ConvertAll(i => info(i)).ToArray());
    }

    /// <summary>
    /// 一个武将只带一件的（宝物、坐骑）：那一件，没有时 []
    /// </summary>
    static ErlType One(ErlArray worn)
    {
        return worn.Value.Length == 0 ? worn : worn.Value[0];
    }

    /// <summary>
    /// 装备：[sid, uid, 强化等级]
    /// </summary>
    static ErlType EquipInfo(GearItem e)
    {
        return Array(Str(e.Sid), Str(e.Uid), new ErlInt(e.Level));
    }

    /// <summary>
    /// 宝物：[sid, uid, 强化等级, [各属性的值]]，属性值取 EquipConfig 的 Attribute
    /// </summary>
    static ErlType TreasureInfo(GearItem t)
    {
        List<ErlType> values = new List<ErlType>();
        foreach (string attribute in Tables.Row("Game/Equipment/EquipConfig", t.Sid.ToString())["Attribute"].Split('|'))
        {
            values.Add(new ErlString(attribute.Split('+')[1].TrimEnd('%')));
        }
        return Array(Str(t.Sid), Str(t.Uid), new ErlInt(t.Level), new ErlArray(values.ToArray()));
    }

    /// <summary>
    /// 坐骑：[sid, uid, 经验, 额外经验, [装着的坐骑装备 [sid, uid, 品质]], 骑乘的武将 uid]
    /// </summary>
    static ErlType MountInfo(Account a, GearItem m)
    {
        return Array(Str(m.Sid), Str(m.Uid), new ErlInt(m.Level), new ErlInt(0), Worn(a.MountEquipment, m.Uid, EquipInfo), Str(m.Wearer));
    }

    static T Find<T>(List<T> list, string uid, System.Func<T, long> uidOf) where T : class
    {
        long n;
        long.TryParse(uid, out n);
        T found = list.Find(x => uidOf(x) == n);
        if (found == null)
        {
            throw new RefusedException("uid_error");
        }
        return found;
    }

    /// <summary>
    /// 强化装备 num 次：每级花 EquipStrengthConfig 的 Money 银两，不超过 EquipConfig 的 StrengthenMax；回复 [强化后等级]
    /// </summary>
    [Request("/game/equipment/strength")]
    ErlType StrengthEquip(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return Array(new ErlInt(Strengthen(Find(a.Equipment, Text(req, "equipment_uid"), e => e.Uid), Int(req, "num"), "Money", ref a.Money, "money_not_enough")));
    }

    /// <summary>
    /// 强化宝物 num 次：每级花 EquipStrengthConfig 的 TreasureCoin 宝物之魂；回复 [强化后等级]
    /// </summary>
    [Request("/game/treasure/strength")]
    ErlType StrengthTreasure(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return Array(new ErlInt(Strengthen(Find(a.Treasures, Text(req, "treasure_uid"), t => t.Uid), Int(req, "num"), "TreasureCoin", ref a.TreasureMoney, "treasure_coin_not_enough")));
    }

    /// <summary>
    /// 一件升 num 级，各级的花费取 EquipStrengthConfig 的 costColumn 列，从 purse 里扣；超过 StrengthenMax 或钱不够时拒绝；返回新等级
    /// </summary>
    static int Strengthen(GearItem item, int num, string costColumn, ref int purse, string notEnoughCode)
    {
        string[] costs = Tables.Row("Game/Equipment/EquipStrengthConfig", item.Sid.ToString())[costColumn].Split('+');
        int max = int.Parse(Tables.Row("Game/Equipment/EquipConfig", item.Sid.ToString())["StrengthenMax"]);
        if (num <= 0 || item.Level + num > max)
        {
            throw new RefusedException("strength_max");
        }
        int cost = 0;
        for (int level = item.Level; level < item.Level + num; level++)
        {
            cost += int.Parse(costs[level]);
        }
        if (cost > purse)
        {
            throw new RefusedException(notEnoughCode);
        }
        purse -= cost;
        item.Level += num;
        return item.Level;
    }

    /// <summary>
    /// 按 CompoundConfig 的 sid 行合成：花掉 CostPropArray 的碎片，得到 sid 那件装备（合成表的编号即成品的 EquipConfig id，同碎片 ItemConfig 的
    /// roleId）；回复奖励 [[equipment, [[sid, uid, 等级]]]]
    /// </summary>
    [Request("/game/equipment/compound")]
    ErlType CompoundEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> config = SpendCompound(a, Text(req, "sid"), "sid_error");
        GearItem equipment = new GearItem { Sid = long.Parse(config["id"]), Uid = ++lastItemUid };
        a.Equipment.Add(equipment);
        return Array(Array(new ErlString("equipment"), Array(EquipInfo(equipment))));
    }

    /// <summary>
    /// 铁匠铺分解背包里的装备（uids 以逗号分隔）：退回各级强化花的银两（EquipStrengthConfig 的 Money），得到 EquipConfig 的 resolveItem（碎片 id+数量），
    /// 同客户端 EquipData.Resolve；回复奖励格式2的列表
    /// </summary>
    [Request("/game/resolve_port/resolve_equipment")]
    ErlType ResolveEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return Resolve(a, a.Equipment, Text(req, "uids"), "Money", ResType.Res_Money);
    }

    /// <summary>
    /// 铁匠铺分解背包里的宝物（uids 以逗号分隔）：退回各级精炼花的宝物之魂（EquipStrengthConfig 的 TreasureCoin）与 resolveItem；回复奖励格式2的列表
    /// </summary>
    [Request("/game/resolve_port/resolve_treasure")]
    ErlType ResolveTreasure(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return Resolve(a, a.Treasures, Text(req, "uids"), "TreasureCoin", ResType.Res_TreasureCoin);
    }

    /// <summary>
    /// 分解 items 里背包中的这些件：各级强化花的（EquipStrengthConfig 的 costColumn 列，货币 coin）退回，得到 EquipConfig 的 resolveItem
    /// </summary>
    ErlType Resolve(Account a, List<GearItem> items, string uids, string costColumn, ResType coin)
    {
        List<ErlType> awards = new List<ErlType>();
        foreach (GearItem item in FindFree(items, uids, e => e.Uid, e => e.Wearer != 0, "equipment_used"))
        {
            string[] costs = Tables.Row("Game/Equipment/EquipStrengthConfig", item.Sid.ToString())[costColumn].Split('+');
            int spent = 0;
            for (int level = 0; level < item.Level; level++)
            {
                spent += int.Parse(costs[level]);
            }
            if (spent > 0)
            {
                awards.Add(Award(a, (long)coin, spent));
            }
            string[] part = Tables.Row("Game/Equipment/EquipConfig", item.Sid.ToString())["resolveItem"].Split('+');
            awards.Add(Award(a, long.Parse(part[0]), int.Parse(part[1])));
            items.Remove(item);
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 铁匠铺分解武将（uids 以逗号分隔，不能在编队里）：同客户端 RoleData.Resolve 退回升阶格、各阶、各星花的银两与道具，各阶各星要的卡魂与激活卡的卡魂，
    /// 经验折成经验书（GameUtils.ExpToProp）；武将身上的装备、宝物、坐骑回背包。回复 [[回背包的装备], [回背包的宝物], [奖励]]
    /// </summary>
    [Request("/game/resolve_port/resolve_card")]
    ErlType ResolveCards(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        List<Card> cards = FindFree(a.Cards, Text(req, "uids"), c => c.Uid, c => GarrayOf(a, c.Uid) != 0, "card_in_garray");
        Dictionary<long, int> back = new Dictionary<long, int>();
        foreach (Card card in cards)
        {
            Dictionary<string, string> config = Tables.Row("Game/Role/RoleConfig", card.Sid.ToString());
            int soul = int.Parse(config["CardSoul"]);
            AddCount(back, (long)ResType.Res_CardSoul, soul);
            GiveBackGrowth(back, card, config, (long)ResType.Res_CardSoul, int.Parse(config["originalStage"]) + card.Stage, soul);
            a.Cards.Remove(card);
        }
        return GearBackAndAwards(a, cards.ToArray(), back);
    }

    /// <summary>
    /// 一个武将长成的所得（同客户端 RoleData.Resolve / Rebirth）：升阶格与 stages 个阶的银两与道具、各星的银两，阶星要的卡（每张折成 perCard 个
    /// cardItem：分解为卡魂，重生为武将卡本身），经验折成经验书
    /// </summary>
    static void GiveBackGrowth(Dictionary<long, int> back, Card card, Dictionary<string, string> config, long cardItem, int stages, int perCard)
    {
        List<string> cells = card.StageCells.ConvertAll(n => n.ToString());
        for (int stage = 1; stage <= stages; stage++)
        {
            Dictionary<string, string> rise = Tables.Rows("Game/Role/RiseStageConfig").Find(r => r["stage"] == stage.ToString() && r["mainType"] == config["mainType"]);
            AddCount(back, (long)ResType.Res_Money, int.Parse(rise["Money"]));
            AddCount(back, cardItem, perCard * int.Parse(rise["NeedCard"]));
            cells.AddRange(rise["Condition"].Split('+', System.StringSplitOptions.RemoveEmptyEntries));
        }
        foreach (string id in cells)
        {
            Dictionary<string, string> cell = Tables.Row("Game/Role/RiseStageCellConfig", id);
            AddCount(back, (long)ResType.Res_Money, int.Parse(cell["Money"]));
            foreach (string cost in cell["CostPropArray"].Split('|', System.StringSplitOptions.RemoveEmptyEntries))
            {
                AddCount(back, long.Parse(cost.Split('+')[0]), int.Parse(cost.Split('+')[1]));
            }
        }
        for (int star = 1; star <= int.Parse(config["originalStar"]) + card.Star; star++)
        {
            Dictionary<string, string> rise = Tables.Rows("Game/Role/RiseStarConfig").Find(r => r["star"] == star.ToString() && r["quality"] == config["quality"]);
            AddCount(back, (long)ResType.Res_Money, int.Parse(rise["Money"]));
            AddCount(back, cardItem, perCard * int.Parse(rise["NeedCard"]));
        }
        long exp = card.Exp;
        List<Dictionary<string, string>> books = Tables.Rows("Game/ItemConfig").FindAll(i => i["showType"] == ((int)ItemType.其他道具).ToString() && i["childType"] == ((int)ItemChildType.role_Exp).ToString());
        books.Sort((x, y) => long.Parse(y["propValue"].Split('+')[0]).CompareTo(long.Parse(x["propValue"].Split('+')[0])));
        foreach (Dictionary<string, string> book in books)
        {
            long each = long.Parse(book["propValue"].Split('+')[0]);
            AddCount(back, long.Parse(book["id"]), (int)(exp / each));
            exp %= each;
        }
    }

    /// <summary>
    /// 这些武将身上的装备、宝物、坐骑回背包，所得（back）给了；回复 [[回背包的装备], [回背包的宝物], [奖励]]
    /// </summary>
    ErlType GearBackAndAwards(Account a, Card[] cards, Dictionary<long, int> back)
    {
        List<ErlType> equipment = new List<ErlType>(), treasures = new List<ErlType>(), awards = new List<ErlType>();
        foreach (Card card in cards)
        {
            foreach (GearItem item in a.Equipment.FindAll(e => e.Wearer == card.Uid))
            {
                item.Wearer = 0;
                equipment.Add(EquipInfo(item));
            }
            foreach (GearItem item in a.Treasures.FindAll(t => t.Wearer == card.Uid))
            {
                item.Wearer = 0;
                treasures.Add(TreasureInfo(item));
            }
            a.Mounts.ForEach(m => m.Wearer = m.Wearer == card.Uid ? 0 : m.Wearer);
        }
        foreach (KeyValuePair<long, int> item in back)
        {
            if (item.Value > 0)
            {
                awards.Add(Award(a, item.Key, item.Value));
            }
        }
        return Array(new ErlArray(equipment.ToArray()), new ErlArray(treasures.ToArray()), new ErlArray(awards.ToArray()));
    }

    /// <summary>
    /// 铁匠铺重生武将 card_uid（不能在编队里）：花 RebirthConfig 1 行的元宝，同客户端 RoleData.Rebirth 退回升阶格、升上去的阶、各星花的银两与道具，
    /// 阶星要的武将卡，经验折成经验书；武将回到初始（等级、阶、星、升阶格），身上的装备、宝物、坐骑回背包。回复 [[回背包的装备], [回背包的宝物], [奖励]]
    /// </summary>
    [Request("/game/resolve_port/reset_card")]
    ErlType RebirthCard(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Card card = FindFree(a.Cards, Text(req, "card_uid"), c => c.Uid, c => GarrayOf(a, c.Uid) != 0, "card_in_garray")[0];
        Pay(a, new List<long[]> { new long[] { (long)ResType.Res_Rmb, long.Parse(Tables.Row("Game/RebirthConfig", "1")["cost"]) } });
        Dictionary<long, int> back = new Dictionary<long, int>();
        Dictionary<string, string> config = Tables.Row("Game/Role/RoleConfig", card.Sid.ToString());
        GiveBackGrowth(back, card, config, card.Sid, card.Stage, 1);
        card.Exp = 0;
        card.Stage = 0;
        card.Star = 0;
        card.StageCells.Clear();
        return GearBackAndAwards(a, new[] { card }, back);
    }

    /// <summary>
    /// uids（以逗号分隔）的那些件；有一件正用着（busy：穿着、在编队里）时拒绝 busyCode
    /// </summary>
    static List<T> FindFree<T>(List<T> list, string uids, System.Func<T, long> uidOf, System.Func<T, bool> busy, string busyCode) where T : class
    {
        List<T> found = new List<T>();
        foreach (string uid in uids.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
        {
            T item = Find(list, uid, uidOf);
            if (busy(item))
            {
                throw new RefusedException(busyCode);
            }
            found.Add(item);
        }
        return found;
    }

    static void AddCount(Dictionary<long, int> counts, long id, int count)
    {
        counts.TryGetValue(id, out int have);
        counts[id] = have + count;
    }

    /// <summary>
    /// 武将穿上装备（同部位原来的回背包）；回复 ok
    /// </summary>
    [Request("/game/equipment/put_equipment")]
    ErlType PutEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return PutOnPart(a.Equipment, Find(a.Cards, Text(req, "card_uid"), c => c.Uid).Uid, Text(req, "equipment_uid"), Part);
    }

    /// <summary>
    /// 一件装备（武将的或坐骑的）装到 wearer 身上，同部位原来的回背包；别处装着的不能拿；回复 ok
    /// </summary>
    static ErlType PutOnPart(List<GearItem> items, long wearer, string uid, System.Func<GearItem, int> partOf)
    {
        GearItem equipment = Find(items, uid, e => e.Uid);
        if (equipment.Wearer != 0)
        {
            throw new RefusedException("equipment_used");
        }
        GearItem old = items.Find(e => e.Wearer == wearer && partOf(e) == partOf(equipment));
        if (old != null)
        {
            old.Wearer = 0;
        }
        equipment.Wearer = wearer;
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 武将卸下 index 部位的装备；回复 ok
    /// </summary>
    [Request("/game/equipment/off_equipment")]
    ErlType OffEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Card card = Find(a.Cards, Text(req, "card_uid"), c => c.Uid);
        int part = Int(req, "index");
        GearItem equipment = a.Equipment.Find(e => e.Wearer == card.Uid && Part(e) == part);
        if (equipment == null)
        {
            throw new RefusedException("uid_error");
        }
        equipment.Wearer = 0;
        return new ErlAtom("ok");
    }

    static int Part(GearItem equipment)
    {
        return int.Parse(Tables.Row("Game/Equipment/EquipConfig", equipment.Sid.ToString())["equipPart"]);
    }

    /// <summary>
    /// 武将佩戴宝物（原来佩戴的回背包）；回复 ok
    /// </summary>
    [Request("/game/treasure/put_treasure")]
    ErlType PutTreasure(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return PutOn(a.Treasures, Find(a.Cards, Text(req, "card_uid"), c => c.Uid), Text(req, "treasure_uid"), "treasure_used");
    }

    /// <summary>
    /// 武将卸下宝物；回复 ok
    /// </summary>
    [Request("/game/treasure/off_treasure")]
    ErlType OffTreasure(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Card card = Find(a.Cards, Text(req, "card_uid"), c => c.Uid);
        GearItem treasure = a.Treasures.Find(t => t.Wearer == card.Uid);
        if (treasure == null)
        {
            throw new RefusedException("uid_error");
        }
        treasure.Wearer = 0;
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 武将骑上坐骑（原来骑的回背包）；回复 ok
    /// </summary>
    [Request("/game/mount_port/put_mount")]
    ErlType PutMount(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return PutOn(a.Mounts, Find(a.Cards, Text(req, "card_uid"), c => c.Uid), Text(req, "mount_uid"), "mount_used");
    }

    /// <summary>
    /// 武将佩上宝物或骑上坐骑（一个武将只一件，原来的回背包；别人身上的不能拿）
    /// </summary>
    static ErlType PutOn(List<GearItem> items, Card card, string uid, string usedCode)
    {
        GearItem item = Find(items, uid, i => i.Uid);
        if (item.Wearer != 0)
        {
            throw new RefusedException(usedCode);
        }
        items.ForEach(i => i.Wearer = i.Wearer == card.Uid ? 0 : i.Wearer);
        item.Wearer = card.Uid;
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 武将卸下坐骑；回复 ok
    /// </summary>
    [Request("/game/mount_port/off_mount")]
    ErlType OffMount(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Card card = Find(a.Cards, Text(req, "card_uid"), c => c.Uid);
        GearItem mount = Find(a.Mounts, Text(req, "mount_uid"), m => m.Uid);
        if (mount.Wearer != card.Uid)
        {
            throw new RefusedException("uid_error");
        }
        mount.Wearer = 0;
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 坐骑吃经验道具（card_uid 为坐骑 uid，props 为 "道具sid,数量,..."），经验至多到 MountExpConfig 最高级的；回复 ok
    /// </summary>
    [Request("/game/mount_port/up_exp")]
    ErlType UpMountExp(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        GearItem mount = Find(a.Mounts, Text(req, "card_uid"), m => m.Uid);
        mount.Level = (int)UpToTop(mount.Level + UseExpGoods(a, Text(req, "props")), "Game/Mount/MountExpConfig");
        return new ErlString("ok");
    }

    /// <summary>
    /// 坐骑装上坐骑装备（同部位原来的回背包）；回复 ok
    /// </summary>
    [Request("/game/mount_port/put_equipment")]
    ErlType PutMountEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return PutOnPart(a.MountEquipment, Find(a.Mounts, Text(req, "mount_uid"), m => m.Uid).Uid, Text(req, "equipment_uid"), MountPart);
    }

    /// <summary>
    /// 坐骑卸下 index 部位的坐骑装备 equipment_uid；回复 ok
    /// </summary>
    [Request("/game/mount_port/off_equipment")]
    ErlType OffMountEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        GearItem mount = Find(a.Mounts, Text(req, "mount_uid"), m => m.Uid);
        GearItem equipment = Find(a.MountEquipment, Text(req, "equipment_uid"), e => e.Uid);
        if (equipment.Wearer != mount.Uid || MountPart(equipment) != Int(req, "index"))
        {
            throw new RefusedException("uid_error");
        }
        equipment.Wearer = 0;
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 坐骑商店抽到的 times 件坐骑装备：依次取自坐骑装备表(从第 first 次抽起)；回复奖励格式2的坐骑装备项 ["mount_equipment", [[sid, uid, 品质]]]
    /// </summary>
    ErlType DrawMountEquipment(Account a, int first, int times)
    {
        List<Dictionary<string, string>> pool = Tables.Rows("Game/MountEquiptment/MountEquipConfig");
        List<long> drawn = new List<long>();
        for (int i = 0; i < times; i++)
        {
            drawn.Add(long.Parse(pool[(first + i) % pool.Count]["id"]));
        }
        return GiveMountEquipment(a, drawn);
    }

    /// <summary>
    /// 给这些 sid 的坐骑装备各一件；返回奖励格式2的坐骑装备项 ["mount_equipment", [[sid, uid, 品质]]]
    /// </summary>
    ErlType GiveMountEquipment(Account a, List<long> sids)
    {
        List<ErlType> given = new List<ErlType>();
        foreach (long sid in sids)
        {
            GearItem equipment = new GearItem { Sid = sid, Uid = ++lastItemUid };
            a.MountEquipment.Add(equipment);
            given.Add(EquipInfo(equipment));
        }
        return Array(new ErlString("mount_equipment"), new ErlArray(given.ToArray()));
    }

    /// <summary>
    /// 坐骑建筑（马厩）的锻造队列，队列类型即建筑 sid（同客户端 MSGQueueType.MountForge）
    /// </summary>
    const int MountForgeQueue = (int)MSGQueueType.MountForge;

    /// <summary>
    /// 锻造 num 件坐骑装备或坐骑材料 sid（装备页一次一件，材料页按滑条）：花它合成表(CompoundConfig)的 CostPropArray 的 num 倍（num 不过 onceNumLimit），
    /// 进锻造队列 CostTime 秒（同客户端的倒计时，一次只一个队列）；回复 [开始时间, 需时]
    /// </summary>
    [Request("/game/mount_port/forging")]
    ErlType ForgeMountEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = Tables.Row("Game/CompoundConfig", Text(req, "sid"));
        int num = Int(req, "num");
        if (row == null || num <= 0 || num > int.Parse(row["onceNumLimit"]))
        {
            throw new RefusedException("sid_error");
        }
        if (QueueOf(a, MountForgeQueue, -1) != null)
        {
            throw new RefusedException("queue_full");
        }
        Dictionary<string, string> config = SpendCompound(a, Text(req, "sid"), "sid_error", num);
        CityQueue queue = new CityQueue { Type = MountForgeQueue, Sid = long.Parse(config["id"]), Start = NowSeconds(), Need = int.Parse(config["CostTime"]), Count = num };
        a.CityQueues.Add(queue);
        return Array(new ErlInt(queue.Start), new ErlInt(queue.Need));
    }

    /// <summary>
    /// 锻造队列里的 sid，没有时拒绝
    /// </summary>
    static CityQueue MountForging(Account a, ErlKVMessage req)
    {
        CityQueue queue = QueueOf(a, MountForgeQueue, long.Parse(Text(req, "sid")));
        if (queue == null)
        {
            throw new RefusedException("queue_error");
        }
        return queue;
    }

    /// <summary>
    /// 锻造结束：type 0 到时，1 按剩余时间花元宝；得到那 num 件坐骑装备（坐骑装备表里的 sid）或坐骑材料。回复 [[奖励], 花的元宝]
    /// </summary>
    [Request("/game/mount_port/forging_over")]
    ErlType MountForgingOver(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        CityQueue queue = MountForging(a, req);
        int gold = FinishQueue(a, queue, Int(req, "type") == UseGold);
        if (Tables.Row("Game/MountEquiptment/MountEquipConfig", queue.Sid.ToString()) == null)
        {
            return Array(Array(Award(a, queue.Sid, queue.Count)), new ErlInt(gold));
        }
        return Array(Array(GiveMountEquipment(a, new List<long>(System.Linq.Enumerable.Repeat(queue.Sid, queue.Count)))), new ErlInt(gold));
    }

    /// <summary>
    /// 取消锻造：队列撤掉，花的 CostPropArray（num 倍）全数退回。回复奖励格式2的列表
    /// </summary>
    [Request("/game/mount_port/cancel_forging")]
    ErlType CancelMountForging(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        CityQueue queue = MountForging(a, req);
        a.CityQueues.Remove(queue);
        return new ErlArray(CompoundCost(Tables.Row("Game/CompoundConfig", queue.Sid.ToString()), queue.Count).ConvertAll(cost => Award(a, cost[0], (int)cost[1])).ToArray());
    }

    /// <summary>
    /// 兑换要的同种坐骑装备件数（同客户端 MountExchangeModel.SELECT_NUM）
    /// </summary>
    const int MountExchangeCount = 10;

    /// <summary>
    /// 坐骑装备兑换：收走 MountExchangeCount 件没穿的坐骑装备 sid，换一件坐骑装备表里同部位、品质高一阶的。回复 [[奖励], [收走的 uid]]
    /// </summary>
    [Request("/game/mount_port/exchange")]
    ErlType ExchangeMountEquipment(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> config = Tables.Row("Game/MountEquiptment/MountEquipConfig", Text(req, "sid"));
        Dictionary<string, string> next = config == null ? null : Tables.Rows("Game/MountEquiptment/MountEquipConfig").Find(r => r["equipPart"] == config["equipPart"] && int.Parse(r["quality"]) == int.Parse(config["quality"]) + 1);
        List<GearItem> taken = a.MountEquipment.FindAll(e => e.Sid.ToString() == Text(req, "sid") && e.Wearer == 0);
        if (next == null || taken.Count < MountExchangeCount)
        {
            throw new RefusedException("input_error");
        }
        taken = taken.GetRange(0, MountExchangeCount);
        taken.ForEach(e => a.MountEquipment.Remove(e));
        return Array(Array(GiveMountEquipment(a, new List<long> { long.Parse(next["id"]) })), new ErlArray(taken.ConvertAll(e => Str(e.Uid)).ToArray()));
    }

    /// <summary>
    /// 黑市的珍宝材料队列，队列类型即建筑 sid（同客户端 MSGQueueType.TreasureMaterial）
    /// </summary>
    const int TreasureMaterialQueue = (int)MSGQueueType.TreasureMaterial;

    /// <summary>
    /// 黑市制造珍宝材料 msid num 个：type 0 花它合成表(CompoundConfig)的 CostPropArray（资源）乘以 num，进第 qid 个队列 CostTime×num 秒；
    /// 1 资源与时间都折成元宝（同客户端的即刻生成，时间按城里加速的折算），即刻得到。回复 [开始时间, 需时, 奖励]
    /// </summary>
    [Request("/game/building_port/black_market")]
    ErlType MakeTreasureMaterial(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> config = Tables.Row("Game/CompoundConfig", Text(req, "msid"));
        int num = Int(req, "num");
        if (config == null || num <= 0 || num > int.Parse(config["onceNumLimit"]))
        {
            throw new RefusedException("input_error");
        }
        CityQueue queue = new CityQueue { Type = TreasureMaterialQueue, Sid = Int(req, "qid"), Start = NowSeconds(), Need = int.Parse(config["CostTime"]) * num, Area = long.Parse(config["id"]), Pos = num };
        if (Int(req, "type") == 0 && a.TreasureMaterialQueues.Exists(q => q.Sid == queue.Sid))
        {
            throw new RefusedException("queue_full");
        }
        if (Int(req, "type") != 0)
        {
            Pay(a, new List<long[]> { new long[] { (long)ResType.Res_Rmb, GoldFor(queue.Need) } });
            return Array(new ErlInt(queue.Start), new ErlInt(0), Array(Award(a, queue.Area, num)));
        }
        Pay(a, CompoundCost(config, num));
        a.TreasureMaterialQueues.Add(queue);
        return Array(new ErlInt(queue.Start), new ErlInt(queue.Need), Array());
    }

    /// <summary>
    /// 黑市第 qid 个队列结束：type 0 到时，1 按剩余时间花元宝（VIP 免费加速时间内免费）；得到材料。回复 [[奖励], 花的元宝]
    /// </summary>
    [Request("/game/building_port/black_market_over")]
    ErlType TreasureMaterialOver(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        CityQueue queue = a.TreasureMaterialQueues.Find(q => q.Sid == Int(req, "qid"));
        if (queue == null)
        {
            throw new RefusedException("queue_error");
        }
        int gold = FinishQueue(a, queue, Int(req, "type") == UseGold);
        a.TreasureMaterialQueues.Remove(queue);
        return Array(Array(Award(a, queue.Area, queue.Pos)), new ErlInt(gold));
    }

    static int MountPart(GearItem equipment)
    {
        return int.Parse(Tables.Row("Game/MountEquiptment/MountEquipConfig", equipment.Sid.ToString())["equipPart"]);
    }

    /// <summary>
    /// 编队：FormationConfig 的每行一队（gid 为行 id + 1），[gid, [[6 个阵位的 [武将 uid, 兵数]], 器械, [锦囊，末尾没带的不发], 0, [伤兵], 自动补兵], 状态]
    /// </summary>
    [UserSection("garray")]
    static ErlType Garrays(Account a)
    {
        List<ErlType> garrays = new List<ErlType>();
        foreach (Dictionary<string, string> row in Tables.Rows("Game/FormationConfig"))
        {
            garrays.Add(GarrayInfo(a, int.Parse(row["id"]) + 1));
        }
        return new ErlArray(garrays.ToArray());
    }

    static ErlType GarrayInfo(Account a, int gid)
    {
        List<ErlType> positions = new List<ErlType>();
        Garray garray = Garray(a, gid);
        foreach (long[] position in garray.Positions)
        {
            positions.Add(Array(Str(position[0]), new ErlInt((int)position[1])));
        }
        List<ErlType> skills = new List<ErlType>();
        for (int i = garray.Skills.Length; i > 0 && (skills.Count > 0 || garray.Skills[i - 1] != 0); i--)
        {
            skills.Insert(0, Str(garray.Skills[i - 1]));
        }
        ErlType value = Array(new ErlArray(positions.ToArray()), Str(garray.Armament), new ErlArray(skills.ToArray()), new ErlInt(0), Array(), new ErlInt(garray.AutoSupply ? 1 : 0));
        return Array(new ErlInt(gid), value, new ErlInt((int)FormationServerState.Idle));
    }

    static Garray Garray(Account a, int gid)
    {
        if (Tables.Row("Game/FormationConfig", (gid - 1).ToString()) == null)
        {
            throw new RefusedException("garray_error");
        }
        Garray garray;
        if (!a.Garrays.TryGetValue(gid, out garray))
        {
            garray = new Garray();
            a.Garrays.Add(gid, garray);
        }
        return garray;
    }

    /// <summary>
    /// 武将所在编队的 gid，不在编队为 0
    /// </summary>
    static int GarrayOf(Account a, long cardUid)
    {
        foreach (KeyValuePair<int, Garray> garray in a.Garrays)
        {
            foreach (long[] position in garray.Value.Positions)
            {
                if (position[0] == cardUid)
                {
                    return garray.Key;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// 一队的编队数据：[编队]
    /// </summary>
    [Request("/game/garray_port/get_garray_by_gid")]
    ErlType GetGarray(Session s, ErlKVMessage req)
    {
        return Array(GarrayInfo(Role(s), Int(req, "gid")));
    }

    /// <summary>
    /// 武将上阵到 gid 队的 index 位（从 1 起；card_uid 为 0 即让该位下阵），离开原来的阵位（在别的队时须以 already_gid 指明）；
    /// 上阵的武将带上兵营的空闲兵，至多到它的带兵上限，与兵器库里他兵种最高一级的兵器（同客户端 FormationData.AddRole）；回复 ok
    /// </summary>
    [Request("/game/garray_port/change_card")]
    ErlType ChangeCard(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int gid = Int(req, "gid");
        long[] position = Position(a, gid, Int(req, "index"));
        string uid = Text(req, "card_uid");
        if (uid == "0")
        {
            Leave(a, position);
            return new ErlString("ok");
        }
        Card card = Find(a.Cards, uid, c => c.Uid);
        int from = GarrayOf(a, card.Uid);
        if (from != 0 && from != gid && (req.getValue("already_gid") == null || from != Int(req, "already_gid")))
        {
            throw new RefusedException("card_in_garray");
        }
        foreach (long[] other in Garray(a, from == 0 ? gid : from).Positions)
        {
            if (other[0] == card.Uid)
            {
                Leave(a, other);
            }
        }
        Leave(a, position);
        position[0] = card.Uid;
        position[1] = System.Math.Min(a.Soldiers, MaxSoldiers(card));
        a.Soldiers -= (int)position[1];
        // 兵器：兵器库里他兵种的最高一级，至多到带兵数（同客户端 FormationData.AddRole 与 WeaponModel.GetMaxWeaponNum）
        int type = int.Parse(Tables.Row("Game/Role/RoleConfig", card.Sid.ToString())["commanderType"]);
        foreach (KeyValuePair<int, int> weapon in a.Weapons)
        {
            if (weapon.Key > type * 1000 && weapon.Key <= type * 1000 + 100 && weapon.Key >= position[2])
            {
                position[2] = weapon.Key;
                position[3] = System.Math.Min(weapon.Value, position[1]);
            }
        }
        if (position[3] > 0)
        {
            AddWeapons(a, (int)position[2], -(int)position[3]);
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 武将的带兵上限：RoleConfig 的初始带兵数加每级成长（万分数）；装备等的加成这里不计
    /// </summary>
    static long MaxSoldiers(Card c)
    {
        Dictionary<string, string> config = Tables.Row("Game/Role/RoleConfig", c.Sid.ToString());
        return (long.Parse(config["originalMaxSoldierCount"]) + (HeroLv(c) - 1) * long.Parse(config["MaxSoldierCountGrowUpValue"])) / 10000;
    }

    /// <summary>
    /// 武将的等级：经验未到的第一个 RoleExpConfig 等级（同客户端 GameUtils.ExpToLv）
    /// </summary>
    static int HeroLv(Card c)
    {
        List<Dictionary<string, string>> levels = Tables.Rows("Game/Role/RoleExpConfig");
        Dictionary<string, string> level = levels.Find(l => c.Exp < long.Parse(l["Exp"]));
        return level == null ? levels.Count - 1 : int.Parse(level["id"]);
    }

    /// <summary>
    /// 同一队里两个阵位（从 1 起）互换；回复 ok
    /// </summary>
    [Request("/game/garray_port/exchange_garray_pos")]
    ErlType ExchangeGarrayPos(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int gid = Int(req, "gid");
        Swap(Position(a, gid, Int(req, "pos1")), Position(a, gid, Int(req, "pos2")));
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 两个阵位互换武将、兵数与兵器
    /// </summary>
    static void Swap(long[] one, long[] other)
    {
        long[] kept = (long[])one.Clone();
        System.Array.Copy(other, one, one.Length);
        System.Array.Copy(kept, other, other.Length);
    }

    static long[] Position(Account a, int gid, int index)
    {
        long[][] positions = Garray(a, gid).Positions;
        if (index < 1 || index > positions.Length)
        {
            throw new RefusedException("garray_error");
        }
        return positions[index - 1];
    }

    /// <summary>
    /// 武将下阵：带的兵回兵营成为空闲兵，兵器回兵器库
    /// </summary>
    static void Leave(Account a, long[] position)
    {
        a.Soldiers += (int)position[1];
        if (position[3] > 0)
        {
            AddWeapons(a, (int)position[2], (int)position[3]);
        }
        System.Array.Clear(position, 0, position.Length);
    }

    /// <summary>
    /// 各编队武将带的兵数之和（兵营的上阵兵）
    /// </summary>
    static int SoldiersInGarrays(Account a)
    {
        int count = 0;
        foreach (Garray garray in a.Garrays.Values)
        {
            foreach (long[] position in garray.Positions)
            {
                count += (int)position[1];
            }
        }
        return count;
    }

    /// <summary>
    /// 设一队各武将的带兵数与兵器（uid_nums：uid,兵数,兵器 sid,兵器数, ...），多带的兵取自兵营的空闲兵，少带的回兵营，原来的兵器回兵器库、
    /// 新的取自兵器库（同客户端 ArmoryEquipWindow 的武装）；空闲兵或兵器不够时拒绝；回复 ok
    /// </summary>
    [Request("/game/garray_port/set_soldiers")]
    ErlType SetSoldiers(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long[][] positions = Garray(a, Int(req, "gid")).Positions;
        string[] values = Text(req, "uid_nums").Split(',');
        Dictionary<long[], long[]> counts = new Dictionary<long[], long[]>();
        Dictionary<long, int> weapons = new Dictionary<long, int>();
        long more = 0;
        for (int i = 0; i + 1 < values.Length; i += 4)
        {
            foreach (long[] position in positions)
            {
                if (position[0].ToString() == values[i])
                {
                    long[] set = { position[0], long.Parse(values[i + 1]), i + 3 < values.Length ? long.Parse(values[i + 2]) : position[2], i + 3 < values.Length ? long.Parse(values[i + 3]) : position[3] };
                    counts[position] = set;
                    more += set[1] - position[1];
                    AddCount(weapons, position[2], (int)position[3]);
                    AddCount(weapons, set[2], -(int)set[3]);
                }
            }
        }
        if (more > a.Soldiers)
        {
            throw new RefusedException("soldier_not_enough");
        }
        foreach (KeyValuePair<long, int> weapon in weapons)
        {
            int have;
            a.Weapons.TryGetValue((int)weapon.Key, out have);
            if (weapon.Key > 0 && have + weapon.Value < 0)
            {
                throw new RefusedException("weapon_not_enough");
            }
        }
        a.Soldiers -= (int)more;
        foreach (KeyValuePair<long, int> weapon in weapons)
        {
            if (weapon.Key > 0)
            {
                AddWeapons(a, (int)weapon.Key, weapon.Value);
            }
        }
        foreach (KeyValuePair<long[], long[]> count in counts)
        {
            System.Array.Copy(count.Value, count.Key, count.Key.Length);
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 阵位（从 1 起）上的武将换到另一队（或同队）的阵位上，那里的武将换过来；回复 ok
    /// </summary>
    [Request("/game/garray_port/change_seat")]
    ErlType ChangeSeat(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Swap(Position(a, Int(req, "gid"), Int(req, "index")), Position(a, Int(req, "tgid"), Int(req, "to_index")));
        return new ErlString("ok");
    }

    /// <summary>
    /// 编队带上器械 sid（0 为卸下）；回复 ok
    /// </summary>
    [Request("/game/garray_port/change_ordnance")]
    ErlType ChangeOrdnance(Session s, ErlKVMessage req)
    {
        Garray(Role(s), Int(req, "gid")).Armament = Int(req, "sid");
        return new ErlString("ok");
    }

    /// <summary>
    /// 编队第 index 个（从 1 起）锦囊换成 sid（0 为卸下）；回复 ok
    /// </summary>
    [Request("/game/garray_port/set_skill36")]
    ErlType SetSkill36(Session s, ErlKVMessage req)
    {
        long[] skills = Garray(Role(s), Int(req, "gid")).Skills;
        int index = Int(req, "index");
        if (index < 1 || index > skills.Length)
        {
            throw new RefusedException("garray_error");
        }
        skills[index - 1] = Int(req, "sid");
        return new ErlString("ok");
    }

    /// <summary>
    /// 一键补兵（is_add_soldiers 1）：一队武将带的兵与兵营的空闲兵合起来，按阵位先每人一个，再依次补到带兵上限（同客户端
    /// FormationData.AutoAllocateSoldier）；这里没有兵器（is_add_weapon 不计）。回复 [gid, 各阵位 [uid, 兵数], 空闲兵, 上阵兵,
    /// 各阵位兵器 [sid, 数], 兵器库]
    /// </summary>
    [Request("/game/garray_port/set_soldiers_one_key")]
    ErlType SetSoldiersOneKey(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int gid = Int(req, "gid");
        long[][] positions = Garray(a, gid).Positions;
        if (Int(req, "is_add_soldiers") == 1)
        {
            foreach (long[] position in positions)
            {
                a.Soldiers += (int)position[1];
                position[1] = 0;
            }
            foreach (long[] position in positions)
            {
                position[1] = position[0] != 0 && a.Soldiers > 0 ? 1 : 0;
                a.Soldiers -= (int)position[1];
            }
            foreach (long[] position in positions)
            {
                if (position[0] != 0)
                {
                    long more = System.Math.Min(a.Soldiers, MaxSoldiers(Find(a.Cards, position[0].ToString(), c => c.Uid)) - position[1]);
                    position[1] += more;
                    a.Soldiers -= (int)more;
                }
            }
        }
        List<ErlType> soldiers = new List<ErlType>();
        List<ErlType> weapons = new List<ErlType>();
        foreach (long[] position in positions)
        {
            soldiers.Add(Array(Str(position[0]), new ErlInt((int)position[1])));
            weapons.Add(Array(new ErlInt((int)position[2]), new ErlInt((int)position[3])));
        }
        return Array(new ErlInt(gid), new ErlArray(soldiers.ToArray()), new ErlInt(a.Soldiers), new ErlInt(SoldiersInGarrays(a)), new ErlArray(weapons.ToArray()), Pairs(a.Weapons));
    }

    /// <summary>
    /// 编队自动补兵开（v 1）关（v 0）；回复 ok
    /// </summary>
    [Request("/game/garray_port/set_auto_add_soldier")]
    ErlType SetAutoAddSoldier(Session s, ErlKVMessage req)
    {
        Garray(Role(s), Int(req, "gid")).AutoSupply = Int(req, "v") == 1;
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 主城驻守：[驻守的编队 gid, [来驻守的盟友 [uid, 名字, 阵位, 战力]]]；这里没有盟友来驻守
    /// </summary>
    [UserSection("garrison")]
    static ErlType Garrison(Account a)
    {
        return Array(new ErlInt(a.GarrisonGid), Array());
    }

    [Request("/game/garrison_port/get_garrison")]
    ErlType GetGarrison(Session s, ErlKVMessage req)
    {
        return Garrison(Role(s));
    }

    /// <summary>
    /// 编队驻守主城（须有武将上阵，否则 garray_error，客户端随即重取该队）；回复 ok
    /// </summary>
    [Request("/game/garrison_port/up_garray")]
    ErlType UpGarray(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int gid = Int(req, "gid");
        if (System.Array.TrueForAll(Garray(a, gid).Positions, p => p[0] == 0))
        {
            throw new RefusedException("garray_error");
        }
        a.GarrisonGid = gid;
        return new ErlAtom("ok");
    }

    /// <summary>
    /// 撤下驻守的编队；回复 ok
    /// </summary>
    [Request("/game/garrison_port/down_garray")]
    ErlType DownGarray(Session s, ErlKVMessage req)
    {
        Role(s).GarrisonGid = 0;
        return new ErlAtom("ok");
    }
}
