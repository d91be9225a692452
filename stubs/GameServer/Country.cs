// Stand-in for the game's server: a role's change of country (/game/role/change_country) and the official posts of each country (/game/official/*).
using System;
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// 剩余的免费转国次数
    /// </summary>
    public int ChangeCountryTimes = 1;
    public int Feats;
    public long SalaryDay = -1;
}

public partial class GameWorld
{
    /// <summary>
    /// 开服后可以转国的时长（秒）
    /// </summary>
    const long ChangeCountryDuration = 7 * 24 * 3600;

    /// <summary>
    /// get_data 的 change_country：[开放转国的时间, 剩余次数, 转国持续时长, 合服时间]
    /// </summary>
    [UserSection("change_country", "/game/role/get_extra_user")]
    ErlType ChangeCountryData(Account a)
    {
        return Array(new ErlInt((int)startTime), new ErlInt(a.ChangeCountryTimes),
            new ErlInt((int)ChangeCountryDuration), new ErlInt(0));
    }

    /// <summary>
    /// 转国：开放期内、还有次数、不在军团中、换到别的国家；离开原国的官职
    /// </summary>
    [Request("/game/role/change_country")]
    ErlType ChangeCountry(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        int country = Int(req, "country");
        if (country < 1 || country > 3 || country == a.Country)
        {
            throw new RefusedException("change_country_same");
        }
        if (a.ChangeCountryTimes <= 0)
        {
            throw new RefusedException("change_country_times");
        }
        if (Now() > startTime + ChangeCountryDuration)
        {
            throw new RefusedException("change_country_time_out");
        }
        if (a.Guild != null)
        {
            throw new RefusedException("corps_have_corps");
        }
        a.ChangeCountryTimes--;
        a.Country = country;
        return Array();
    }

    /// <summary>
    /// 各国官职：[[[官职, [[uid, 名, 头像, 功勋, 联盟名, 战力], ...]], ...] 魏, 蜀, 吴]，每个官职都在（无人任职时名单为空）；
    /// 一国的角色按功勋从高到低，先满足高官职的条件（功勋、等级）且未满员者先任
    /// </summary>
    [Request("/game/official/get_official")]
    ErlType Officials(Session s, ErlKVMessage req)
    {
        Member(s);
        ErlType[] countries = new ErlType[3];
        for (int c = 1; c <= 3; c++)
        {
            Dictionary<string, List<ErlType>> posts = new Dictionary<string, List<ErlType>>();
            Tables.Rows("Game/OfficialConfig").ForEach(row => posts.Add(row["id"], new List<ErlType>()));
            foreach (Account a in CountryOfficials(c))
            {
                posts[a.OfficialPost].Add(Array(Str(a.Uid), Str(a.Name), new ErlInt(a.Style), new ErlInt(a.Feats),
                    Str(a.Guild == null ? "" : a.Guild.Name), new ErlInt(0)));
            }
            List<ErlType> items = new List<ErlType>();
            foreach (KeyValuePair<string, List<ErlType>> post in posts)
            {
                items.Add(Array(Str(post.Key), new ErlArray(post.Value.ToArray())));
            }
            countries[c - 1] = new ErlArray(items.ToArray());
        }
        return new ErlArray(countries);
    }

    /// <summary>
    /// The roles of a country with a post, each with its post (OfficialPost) worked out from the table
    /// </summary>
    List<Account> CountryOfficials(int country)
    {
        List<Account> roles = new List<Account>();
        foreach (Account a in accounts.Values)
        {
            a.OfficialPost = null;
            if (a.HasRole && a.Country == country)
            {
                roles.Add(a);
            }
        }
        roles.Sort((x, y) => y.Feats.CompareTo(x.Feats));
        List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>(Tables.Rows("Game/OfficialConfig"));
        rows.Sort((x, y) => int.Parse(y["needFeat"]).CompareTo(int.Parse(x["needFeat"])));
        List<Account> officials = new List<Account>();
        foreach (Dictionary<string, string> row in rows)
        {
            int room = int.Parse(row["maxNum"]);
            foreach (Account a in roles)
            {
                if (room == 0)
                {
                    break;
                }
                if (a.OfficialPost == null && a.Feats >= int.Parse(row["needFeat"]))
                {
                    a.OfficialPost = row["id"];
                    officials.Add(a);
                    room--;
                }
            }
        }
        return officials;
    }

    /// <summary>
    /// get_user 的 official：[官职 (0 无), 领过俸禄的官职, 今天是否领过俸禄]
    /// </summary>
    [UserSection("official")]
    ErlType OfficialInfo(Account a)
    {
        CountryOfficials(a.Country);
        bool paid = a.SalaryDay == Now() / (24 * 3600);
        return Array(Str(a.OfficialPost ?? "0"), Str(paid ? a.OfficialPost : "0"), new ErlInt(paid ? 1 : 0));
    }

    /// <summary>
    /// 俸禄：每天一次，官职的 award；回奖励（格式2）
    /// </summary>
    [Request("/game/official/get_award")]
    ErlType Salary(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        CountryOfficials(a.Country);
        if (a.OfficialPost == null)
        {
            throw new RefusedException("official_error");
        }
        long day = Now() / (24 * 3600);
        if (a.SalaryDay == day)
        {
            throw new RefusedException("have_awarded");
        }
        a.SalaryDay = day;
        return Awards(a, Tables.Row("Game/OfficialConfig", a.OfficialPost)["award"]);
    }
}

public partial class Account
{
    /// <summary>
    /// 官职 (OfficialConfig id)，GameWorld.CountryOfficials 算出
    /// </summary>
    public string OfficialPost;
}
