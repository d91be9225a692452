// Stand-in for the game's server: the bag (stackable goods by item id), using and selling items, and awards in the client's form.
using System.Collections.Generic;
using System.Reflection;

public partial class GameWorld
{
    /// <summary>
    /// 所有仓库：[[仓库类型名, 道具]]
    /// </summary>
    [Request("/game/storage/get")]
    ErlType AllStorage(Session s, ErlKVMessage req)
    {
        return Array(Array(new ErlString(ItemBagType.goods.ToString()), Goods(Role(s))));
    }

    /// <summary>
    /// 道具之外的仓库，次序同客户端读的 get_extra_user 的 storage：装备碎片、武将碎片、材料、宝物材料、宝物图纸、坐骑碎片、坐骑装备图纸、坐骑装备材料、宝物图纸碎片
    /// </summary>
    static readonly ItemBagType[] OtherStorages = { ItemBagType.equipment_part, ItemBagType.card_part, ItemBagType.material, ItemBagType.treasure_material,
        ItemBagType.treasure_blueprint, ItemBagType.mount_part_and_mount_equipment_part, ItemBagType.mount_equipment_blueprint, ItemBagType.mount_equipment_material,
        ItemBagType.treasure_blueprint_part };

    /// <summary>
    /// 其他仓库的道具：每个仓库 [[sid, 数量]]
    /// </summary>
    [UserSection("storage", "/game/role/get_extra_user")]
    ErlType OtherStorage(Account a)
    {
        return new ErlArray(System.Array.ConvertAll(OtherStorages, bag => GoodsIn(a, b => b == bag)));
    }

    [Request("/game/storage/get_storage")]
    ErlType OneStorage(Session s, ErlKVMessage req)
    {
        return Text(req, "storage_type") == ItemBagType.goods.ToString() ? Goods(Role(s)) : Array();
    }

    /// <summary>
    /// 使用道具：[子类型名, 效果]；宝箱（box_goods）的效果是它的 useResult 各行（资源或道具id, 数量）给出的奖励，增益道具（buff_goods、资源增产的 buff_goods_res）的是开始的增益
    /// </summary>
    [Request("/game/storage/use")]
    ErlType UseItem(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long sid = Int(req, "sid");
        int num = Int(req, "num");
        TakeGoods(a, sid, num);
        Dictionary<string, string> item = Tables.Row("Game/ItemConfig", sid.ToString());
        ItemChildType childType = (ItemChildType)int.Parse(item["childType"]);
        if (childType == ItemChildType.buff_goods || childType == ItemChildType.buff_goods_res)
        {
            return Array(new ErlString(childType.ToString()), StartBuff(a, long.Parse(item["buffId"]), num));
        }
        List<ErlType> awards = new List<ErlType>();
        if (childType == ItemChildType.box_goods)
        {
            for (int i = 0; i < num; i++)
            {
                foreach (string row in item["useResult"].Split('|'))
                {
                    string[] cells = row.Split('+');
                    awards.Add(Award(a, long.Parse(cells[0]), int.Parse(cells[1])));
                }
            }
        }
        return Array(new ErlString(childType.ToString()), new ErlArray(awards.ToArray()));
    }

    /// <summary>
    /// 出售：props 为 "道具id,数量,道具id,数量,..."；得到出售价值（propValue 各行：资源id, 数量）
    /// </summary>
    [Request("/game/storage/sell")]
    ErlType SellItems(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string[] cells = Text(req, "props").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        List<ErlType> awards = new List<ErlType>();
        for (int i = 0; i + 1 < cells.Length; i += 2)
        {
            long sid = Number(cells[i]);
            int num = (int)Number(cells[i + 1]);
            TakeGoods(a, sid, num);
            foreach (string row in Tables.Row("Game/ItemConfig", sid.ToString())["propValue"].Split('|'))
            {
                string[] value = row.Split('+');
                awards.Add(Award(a, long.Parse(value[0]), int.Parse(value[1]) * num));
            }
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 花掉道具；不够时拒绝
    /// </summary>
    void TakeGoods(Account a, long sid, int count)
    {
        Dictionary<long, int> goods = GoodsOf(a);
        int have;
        if (count <= 0 || !goods.TryGetValue(sid, out have) || have < count)
        {
            throw new RefusedException("prop_not_enough");
        }
        goods[sid] = have - count;
    }

    /// <summary>
    /// 给一项奖励（资源 ResType、武将或道具 id），返回客户端读的奖励格式2：资源 [名, 增量, 总量]（金锭 [rmb, 增量, 代金券增量, 总量, 代金券总量]），武将 [card, [[sid, uid]]]，道具 [goods, id, 数量]
    /// </summary>
    ErlType Award(Account a, long id, int num)
    {
        string name = ResName(id);
        if (name == "rmb")
        {
            a.Rmb += num;
            return Array(new ErlString(name), new ErlInt(num), new ErlInt(0), new ErlInt(a.Rmb), new ErlInt(0));
        }
        if (name != null)
        {
            FieldInfo field = ResField(name);
            field.SetValue(a, (int)field.GetValue(a) + num);
            return Array(new ErlString(name), new ErlInt(num), new ErlInt((int)field.GetValue(a)));
        }
        if (Tables.Row("Game/Role/RoleConfig", id.ToString()) != null)
        {
            List<Card> cards = new List<Card>();
            for (int i = 0; i < num; i++)
            {
                cards.Add(AddCard(a, id));
            }
            return CardAward(cards);
        }
        int have;
        GoodsOf(a).TryGetValue(id, out have);
        GoodsOf(a)[id] = have + num;
        return Array(new ErlString("goods"), new ErlString(id.ToString()), new ErlInt(num));
    }

    /// <summary>
    /// 资源（ResType）在奖励里的名字（Account 上同名的字段），道具为 null
    /// </summary>
    static string ResName(long id)
    {
        switch ((ResType)id)
        {
            case ResType.Res_Money:
                return "money";
            case ResType.Res_Wood:
                return "wood";
            case ResType.Res_Forage:
                return "forage";
            case ResType.Res_Mineral:
                return "mineral";
            case ResType.Res_Iron:
                return "iron";
            case ResType.Res_Rmb:
                return "rmb";
            case ResType.Res_SociatyCoin:
                return "corps_money";
            case ResType.Res_CardSoul:
                return "card_soul";
            case ResType.Res_TreasureCoin:
                return "treasure_money";
        }
        return null;
    }

    /// <summary>
    /// The Account field of a resource's name: its parts capitalized (corps_money: CorpsMoney)
    /// </summary>
    static FieldInfo ResField(string name)
    {
        return typeof(Account).GetField(string.Concat(System.Array.ConvertAll(name.Split('_'), part => char.ToUpper(part[0]) + part.Substring(1))));
    }

    /// <summary>
    /// 花费资源（ResType），不够时拒绝（名字_not_enough）
    /// </summary>
    static void Spend(Account a, ResType type, int num)
    {
        string name = ResName((long)type);
        if (name == null)
        {
            throw new RefusedException("input_error");
        }
        FieldInfo field = ResField(name);
        int have = (int)field.GetValue(a);
        if (have < num)
        {
            throw new RefusedException(name + "_not_enough");
        }
        field.SetValue(a, have - num);
    }
}
