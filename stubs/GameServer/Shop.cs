// Stand-in for the game's server: the shops (ShopConfig, ShopGoodsConfig), their goods, purchases and refreshes.
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// Times bought: shop key (sname) -> goods id -> times
    /// </summary>
    public Dictionary<string, Dictionary<long, int>> ShopBought = new Dictionary<string, Dictionary<long, int>>();
    /// <summary>
    /// Paid refreshes per shop key
    /// </summary>
    public Dictionary<string, int> ShopRefreshed = new Dictionary<string, int>();
}

public partial class GameWorld
{
    /// <summary>
    /// 商店：[[商品, 热销, 折扣], 已购次数, 全服限购, 免费刷新次数, 上次刷新时间, 刷新次数, 元宝刷新次数]
    /// </summary>
    [Request("/game/shop/get")]
    ErlType Shop(Session s, ErlKVMessage req)
    {
        return ShopInfo(Role(s), Text(req, "sname"));
    }

    /// <summary>
    /// 购买：按已购次数的价格打上默认折扣（discount，万分之）扣货币（priceType），给商品；返回奖励（格式2）。超出个人限购的拒绝
    /// </summary>
    [Request("/game/shop/buy")]
    ErlType ShopBuy(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return new ErlArray(Buy(a, Text(req, "sname"), Int(req, "sid"), Int(req, "number")).ToArray());
    }

    /// <summary>
    /// 买下就用：[子类型名, 效果]，同使用道具。客户端收到后自己扣价格（ResBuyUseView.SendBuyAndUseProp、VipView_Vip），所以效果里的总量是扣价格之前的
    /// </summary>
    [Request("/game/shop/buy_use")]
    ErlType ShopBuyUse(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long sid = Int(req, "sid");
        int number = Int(req, "number");
        Dictionary<string, string> goods = Tables.Row("Game/ShopGoodsConfig", sid.ToString());
        ErlKVMessage use = new ErlKVMessage("/game/storage/use");
        use.addValue("sid", new ErlInt(int.Parse(goods["goodsId"])));
        use.addValue("num", new ErlInt(int.Parse(goods["count"]) * number));
        ErlType used = null;
        Buy(a, Text(req, "sname"), sid, number, () => used = UseItem(s, use));
        return used;
    }

    /// <summary>
    /// 付费刷新：扣 ShopConfig.spend（资源id+数量，没有时不扣）后返回新的商店信息，推送 shop_hot_dis_change
    /// </summary>
    [Request("/game/shop/refresh")]
    ErlType ShopRefresh(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string sname = Text(req, "sname");
        string[] spend = ShopConfigRow(sname)["spend"].Split('+');
        if (spend.Length > 1)
        {
            Spend(a, (ResType)int.Parse(spend[0]), int.Parse(spend[1]));
        }
        int times;
        a.ShopRefreshed.TryGetValue(sname, out times);
        a.ShopRefreshed[sname] = times + 1;
        s.Push("shop_hot_dis_change", new ErlString(sname));
        return ShopInfo(a, sname);
    }

    /// <summary>
    /// Buys the goods into the bag; with a use, the goods are used (then) before the price is taken
    /// </summary>
    List<ErlType> Buy(Account a, string sname, long sid, int number, System.Action then = null)
    {
        Dictionary<string, string> goods = Tables.Row("Game/ShopGoodsConfig", sid.ToString());
        if (goods == null || !ShopGoods(sname).Contains(sid) || number <= 0)
        {
            throw new RefusedException("input_error");
        }
        Dictionary<long, int> bought = Bought(a, sname);
        int times;
        bought.TryGetValue(sid, out times);
        string[] limit = goods["limitCount"].Split('+');
        if (limit.Length > 1 && int.Parse(limit[1]) > 0 && times + number > int.Parse(limit[1]))
        {
            throw new RefusedException("shop_buy_limit");
        }
        string[] price = goods["price"].Split('+');
        int cost = 0;
        for (int i = 0; i < number; i++)
        {
            cost += (int)(int.Parse(price[System.Math.Min(times + i, price.Length - 1)]) * (int.Parse(goods["discount"]) / 10000f));
        }
        ResType priceType = (ResType)int.Parse(goods["priceType"]);
        Spend(a, priceType, cost);
        bought[sid] = times + number;
        List<ErlType> awards = new List<ErlType>();
        awards.Add(Award(a, long.Parse(goods["goodsId"]), int.Parse(goods["count"]) * number));
        if (then != null)
        {
            Award(a, (long)priceType, cost);
            then();
            Spend(a, priceType, cost);
        }
        return awards;
    }

    ErlType ShopInfo(Account a, string sname)
    {
        List<ErlType> ids = new List<ErlType>(), boughtTimes = new List<ErlType>();
        Dictionary<long, int> bought = Bought(a, sname);
        foreach (long id in ShopGoods(sname))
        {
            ids.Add(new ErlString(id.ToString()));
            int times;
            if (bought.TryGetValue(id, out times))
            {
                string[] limit = Tables.Row("Game/ShopGoodsConfig", id.ToString())["limitCount"].Split('+');
                // 有个人限购的给 [id, 个人次数]，其余给 [id, 个人次数, 今日次数]（价格随今日次数）
                boughtTimes.Add(limit.Length > 1 && int.Parse(limit[1]) > 0 ? Array(new ErlString(id.ToString()), new ErlInt(times)) : Array(new ErlString(id.ToString()), new ErlInt(times), new ErlInt(times)));
            }
        }
        int refreshed;
        a.ShopRefreshed.TryGetValue(sname, out refreshed);
        return Array(Array(new ErlArray(ids.ToArray()), Array(), Array()), new ErlArray(boughtTimes.ToArray()), Array(),
            new ErlInt(0), new ErlString(Now().ToString()), new ErlInt(refreshed), new ErlInt(refreshed));
    }

    /// <summary>
    /// 商店卖的商品：商品分类（ShopGoodsConfig.showType）在该商店显示的标签分类（ShopConfig.showTagType）里的
    /// </summary>
    static List<long> ShopGoods(string sname)
    {
        List<long> ids = new List<long>();
        Dictionary<string, string> shop = ShopConfigRow(sname);
        if (shop == null)
        {
            return ids;
        }
        List<string> tags = new List<string>(shop["showTagType"].Split('+'));
        foreach (Dictionary<string, string> goods in Tables.Rows("Game/ShopGoodsConfig"))
        {
            foreach (string type in goods["showType"].Split('+'))
            {
                if (tags.Contains(type) && !ids.Contains(long.Parse(goods["id"])))
                {
                    ids.Add(long.Parse(goods["id"]));
                }
            }
        }
        return ids;
    }

    static Dictionary<string, string> ShopConfigRow(string sname)
    {
        foreach (Def.ShopType type in System.Enum.GetValues(typeof(Def.ShopType)))
        {
            if (type != Def.ShopType.end && ShopNet.GetServerTypeWithShopType(type) == sname)
            {
                return Tables.Row("Game/ShopConfig", ((int)type).ToString());
            }
        }
        throw new RefusedException("input_error");
    }

    static Dictionary<long, int> Bought(Account a, string sname)
    {
        Dictionary<long, int> bought;
        if (!a.ShopBought.TryGetValue(sname, out bought))
        {
            bought = new Dictionary<long, int>();
            a.ShopBought.Add(sname, bought);
        }
        return bought;
    }
}
