// Stand-in for the game's server: recharge and month cards. No billing stands behind it: every payment is unpaid, so nothing is credited.
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// Recharge goods (RechargeConfig id) bought at least once; stays empty, since no payment reaches this stand-in
    /// </summary>
    public List<string> CashBought = new List<string>();
    /// <summary>
    /// Money recharged in all (RechargeAwardConfig.cash counts it); stays 0, since no payment reaches this stand-in
    /// </summary>
    public int CashTotal;
    /// <summary>
    /// The last recharge award taken (RechargeAwardConfig id), 0 none
    /// </summary>
    public int CashAwardTaken;
    /// <summary>
    /// The growth fund: bought (with 元宝), and its awards taken (GrowUpFundsConfig ids)
    /// </summary>
    public bool FundsBought;
    public List<long> FundsTaken = new List<long>();
}

public partial class GameWorld
{
    /// <summary>
    /// 充值：[首充, 已领的充值奖励id, 累计充值, 买过的商品id]
    /// </summary>
    [UserSection("cash", "/game/role/get_extra_user")]
    ErlType Cash(Account a)
    {
        return Array(new ErlInt(a.CashBought.Count > 0 ? 1 : 0), new ErlInt(a.CashAwardTaken), new ErlInt(a.CashTotal), CashList(a));
    }

    /// <summary>
    /// 买过（首充已用）的商品id
    /// </summary>
    [Request("/game/cash/get_cash_list")]
    ErlType CashList(Session s, ErlKVMessage req)
    {
        return CashList(Role(s));
    }

    /// <summary>
    /// 月卡：[[id, 今日已领, 到期时间]]；没有买过月卡
    /// </summary>
    [Request("/game/monthcard/get_month_state")]
    ErlType MonthCardState(Session s, ErlKVMessage req)
    {
        Role(s);
        return Array();
    }

    /// <summary>
    /// 充值到账、月卡的每日领取：要有付款（月卡是买来的），这里没有计费服务，每一笔都是未付款，谁也没有月卡
    /// </summary>
    [Request("/game/cash/http_incr_cash")]
    [Request("/game/monthcard/get_daily_award")]
    ErlType IncreaseCash(Session s, ErlKVMessage req)
    {
        Role(s);
        throw new RefusedException("not_paid");
    }

    /// <summary>
    /// 充值奖励（首充）：按 id 依次领，累计充值要够它的 cash；回奖励（格式2）
    /// </summary>
    [Request("/game/cash/cash_award")]
    ErlType CashAward(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = Tables.Rows("Game/Recharge/RechargeAwardConfig").Find(r => int.Parse(r["id"]) > a.CashAwardTaken);
        if (row == null || row["id"] != Int(req, "sid").ToString())
        {
            throw new RefusedException("input_error");
        }
        if (a.CashTotal < int.Parse(row["cash"]))
        {
            throw new RefusedException("cash_not_enough");
        }
        a.CashAwardTaken = int.Parse(row["id"]);
        List<ErlType> awards = new List<ErlType>();
        foreach (string award in row["award"].Split('|'))
        {
            string[] cells = award.Split('+');
            awards.Add(Award(a, long.Parse(cells[0]), int.Parse(cells[1])));
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 成长基金：[是否已买, 已领的 GrowUpFundsConfig id, 全服买了的人数]
    /// </summary>
    [Request("/game/funds/get")]
    ErlType Funds(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        List<ErlType> taken = new List<ErlType>();
        foreach (long sid in a.FundsTaken)
        {
            taken.Add(new ErlString(sid.ToString()));
        }
        return Array(new ErlInt(a.FundsBought ? 1 : 0), new ErlArray(taken.ToArray()), new ErlInt(FundsBuyers()));
    }

    /// <summary>
    /// 买成长基金：VIP 等级够 GrowUpFundsPurchaseConfig 1 的 vipLv，花它的 price 元宝
    /// </summary>
    [Request("/game/funds/buy")]
    ErlType BuyFunds(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> purchase = Tables.Row("Game/GrowUpFundsPurchaseConfig", "1");
        if (a.FundsBought || VipLevel(a) < int.Parse(purchase["vipLv"]))
        {
            throw new RefusedException("input_error");
        }
        Spend(a, ResType.Res_Rmb, int.Parse(purchase["price"]));
        a.FundsBought = true;
        return Array();
    }

    /// <summary>
    /// 领成长基金的一项：等级项（Type 0）要买了基金且主公等级到 Condition，全服项（Type 1）要全服买了的人数到 Condition
    /// </summary>
    [Request("/game/funds/funds_award")]
    ErlType FundsAward(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = Tables.Row("Game/GrowUpFundsConfig", Int(req, "sid").ToString());
        if (row == null || a.FundsTaken.Contains(long.Parse(row["id"])))
        {
            throw new RefusedException("input_error");
        }
        int condition = int.Parse(row["Condition"]);
        if (row["Type"] == "0" ? !a.FundsBought || LordLevel(a) < condition : FundsBuyers() < condition)
        {
            throw new RefusedException("funds_not_reach");
        }
        a.FundsTaken.Add(long.Parse(row["id"]));
        return Array(Award(a, long.Parse(row["propSid"]), int.Parse(row["count"])));
    }

    int FundsBuyers()
    {
        int buyers = 0;
        foreach (Account a in accounts.Values)
        {
            buyers += a.FundsBought ? 1 : 0;
        }
        return buyers;
    }

    /// <summary>
    /// VIP 等级，同 GameUtils.VipExpToLv
    /// </summary>
    static int VipLevel(Account a)
    {
        int level = 0;
        foreach (Dictionary<string, string> row in Tables.Rows("Game/VipConfig"))
        {
            if (a.VipExp >= int.Parse(row["VipExp"]))
            {
                level = int.Parse(row["id"]);
            }
        }
        return level;
    }

    /// <summary>
    /// 限时福利（active_cash_award）：[[基本信息, [角色图, 延时, 各礼包[礼包sid, 商品id, 奖励(格式1), 限购, 开始, 结束(距活动开始的秒数), 折扣, 图]]], 玩家的[[礼包sid, 已买次数]]]。
    /// 礼包卖的是 LimitTimeGiftModel 的本地商品，各给商品的 rate 那么多元宝；买要付款，这里没有人买过
    /// </summary>
    [ActiveDetail("active_cash_award")]
    ErlType CashGiftActive(Account a, Dictionary<string, string> row)
    {
        List<ErlType> gifts = new List<ErlType>(), bought = new List<ErlType>();
        foreach (object[] gift in CashGifts)
        {
            gifts.Add(Array(new ErlInt((int)gift[0]), new ErlString((string)gift[1]), Array(AwardPreview((long)ResType.Res_Rmb, (int)gift[2])), new ErlInt(1),
                new ErlInt(0), new ErlInt(7 * 24 * 3600), new ErlInt((int)gift[3]), new ErlString("")));
            bought.Add(Array(new ErlInt((int)gift[0]), new ErlInt(0)));
        }
        return Array(Array(ActiveInfo(row), Array(new ErlString(""), new ErlInt(0), new ErlArray(gifts.ToArray()))), new ErlArray(bought.ToArray()));
    }

    /// <summary>
    /// 限时福利的礼包：[礼包sid, 商品id, 元宝, 折扣]
    /// </summary>
    static readonly object[][] CashGifts = { new object[] { 1, "com.solnotix.sgksn.wld_cz1", 60, 5 }, new object[] { 2, "com.solnotix.sgksn.wld_cz2", 300, 3 } };

    static ErlType CashList(Account a)
    {
        List<ErlType> ids = new List<ErlType>();
        foreach (string id in a.CashBought)
        {
            ids.Add(new ErlString(id));
        }
        return new ErlArray(ids.ToArray());
    }
}
