// Stand-in for the game's server: recharge and month cards. No billing stands behind it: every payment is unpaid, so nothing is credited.
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// Recharge goods (RechargeConfig id) bought at least once; stays empty, since no payment reaches this stand-in
    /// </summary>
    public List<string> CashBought = new List<string>();
}

public partial class GameWorld
{
    /// <summary>
    /// 充值：[首充, 已领的充值奖励id, 累计充值, 买过的商品id]
    /// </summary>
    [UserSection("cash", "/game/role/get_extra_user")]
    ErlType Cash(Account a)
    {
        return Array(new ErlInt(a.CashBought.Count > 0 ? 1 : 0), new ErlInt(0), new ErlInt(0), CashList(a));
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
    /// 充值到账：要有付款，这里没有计费服务，每一笔都是未付款
    /// </summary>
    [Request("/game/cash/http_incr_cash")]
    ErlType IncreaseCash(Session s, ErlKVMessage req)
    {
        Role(s);
        Text(req, "ext");
        throw new RefusedException("not_paid");
    }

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
