// Stand-in for the game's server: the accounts' state and the answer to each request path, built from that state and the request.
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// An account's state; each module's file adds its part
/// </summary>
public partial class Account
{
    public string UserId;
    public long Uid;
    public string Name;
    public int Style;
    public int Sex;
    public int Country;
    public int CastlePoint;
    public int Exp;
    public int VipExp;
    public int Money;
    public int Rmb;
    public int Wood;
    public int Forage;
    public int Mineral;
    public int Iron;

    public bool HasRole
    {
        get { return Name != null; }
    }
}

/// <summary>
/// A module's answer to a request path: a method of GameWorld (in any of its files) marked with the path
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class RequestAttribute : Attribute
{
    public readonly string Path;

    public RequestAttribute(string path)
    {
        Path = path;
    }
}

/// <summary>
/// A section of the role's data in /game/role/get_user ("role", "castle", "storage" ...) or in another reply made of
/// [name, value] pairs (/game/role/get_extra_user ...): a method of GameWorld taking the account
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class UserSectionAttribute : Attribute
{
    public readonly string Name;
    public readonly string Path;

    public UserSectionAttribute(string name, string path = "/game/role/get_user")
    {
        Name = name;
        Path = path;
    }
}

public partial class GameWorld
{
    delegate ErlType Handler(Session s, ErlKVMessage req);

    readonly Dictionary<string, string> settings;
    readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    readonly Dictionary<string, Handler> handlers;
    readonly Dictionary<UserSectionAttribute, MethodInfo> sections = new Dictionary<UserSectionAttribute, MethodInfo>();
    /// <summary>
    /// The server's start, by the machine's clock (the setting clock moves the server's clock ahead of it)
    /// </summary>
    readonly long startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    long lastUid;
    int lastCastlePoint;

    public GameWorld(Dictionary<string, string> settings)
    {
        this.settings = settings;
        clockSettings = settings;
        handlers = new Dictionary<string, Handler>
        {
            { "echo", (s, req) => new ErlString(Now().ToString()) },
            { "/game/user_login", Login },
            { "/game/get_time", (s, req) => Array(new ErlString(Now().ToString()), new ErlInt((int)startTime)) },
            { "/game/create_role", CreateRole },
            { "/game/role/get_award_country", (s, req) => Array(new ErlInt(Role(s).Country), Array()) },
            { "/game/role/get_castle_point", SelectCountry },
            { "/game/role/get_user", UserInfo },
            { "/game/role/get_extra_user", UserInfo },
            { "/game/role/get_data", UserInfo },
            { "/game/cross_battle_port/get_battle_rank_shop_info", (s, req) => Array(new ErlInt(0), new ErlInt(0)) },
        };
        foreach (MethodInfo method in typeof(GameWorld).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            UserSectionAttribute section = method.GetCustomAttribute<UserSectionAttribute>();
            if (section != null)
            {
                sections.Add(section, method);
            }
            foreach (RequestAttribute request in method.GetCustomAttributes<RequestAttribute>())
            {
                handlers.Add(request.Path, (Handler)(method.IsStatic ? method.CreateDelegate(typeof(Handler)) : method.CreateDelegate(typeof(Handler), this)));
            }
        }
    }

    public ErlType Handle(Session s, ErlKVMessage req)
    {
        Handler handler;
        if (!handlers.TryGetValue(req.Cmd, out handler))
        {
            throw new RefusedException("unknown_request");
        }
        if (s.Account == null && req.Cmd != "/game/user_login" && req.Cmd != "echo" && req.Cmd != "/game/get_time")
        {
            throw new RefusedException("no_login");
        }
        lock (accounts)
        {
            return handler(s, req);
        }
    }

    /// <summary>
    /// [uid 或 no_role, 服务器时间, 资源版本, 客户端发来的时间戳, 有角色时：是否需转国]
    /// </summary>
    ErlType Login(Session s, ErlKVMessage req)
    {
        string userId = Text(req, "userid");
        if (string.IsNullOrEmpty(userId))
        {
            throw new RefusedException("input_error");
        }
        Account account;
        if (!accounts.TryGetValue(userId, out account))
        {
            account = new Account { UserId = userId };
            accounts.Add(userId, account);
        }
        s.Account = account;
        account.Session = s;
        ErlType now = new ErlInt((int)Now()), version = new ErlString(settings["resVersion"]), stamp = new ErlString(Text(req, "timestamp"));
        if (!account.HasRole)
        {
            return Array(new ErlString("no_role"), now, version, stamp);
        }
        return Array(new ErlString(account.Uid.ToString()), now, version, stamp, new ErlInt(0));
    }

    ErlType CreateRole(Session s, ErlKVMessage req)
    {
        Account account = s.Account;
        string name = Text(req, "name");
        if (account.HasRole)
        {
            throw new RefusedException("exist");
        }
        RefuseUnusableName(name);
        account.Uid = ++lastUid;
        account.Name = name;
        account.Style = Int(req, "style");
        account.Sex = Int(req, "sex");
        account.CreatedAt = Now();
        account.Money = int.Parse(settings["money"]);
        account.Rmb = int.Parse(settings["rmb"]);
        account.Wood = int.Parse(settings["wood"]);
        account.Forage = int.Parse(settings["forage"]);
        account.Mineral = int.Parse(settings["mineral"]);
        account.Iron = int.Parse(settings["iron"]);
        GiveStartingGear(account);
        return new ErlString(account.Uid.ToString());
    }

    /// <summary>
    /// A role's new name: refused when empty (input_error) or held by another role (same_name, the client shows Receive_error_same_name)
    /// </summary>
    void RefuseUnusableName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new RefusedException("input_error");
        }
        foreach (Account other in accounts.Values)
        {
            if (other.Name == name)
            {
                throw new RefusedException("same_name");
            }
        }
    }

    /// <summary>
    /// 选国家：[出生奖励, 主城位置]，并推送 new_castle_point
    /// </summary>
    ErlType SelectCountry(Session s, ErlKVMessage req)
    {
        Account account = Role(s);
        if (account.Country != 0)
        {
            throw new RefusedException("have_country");
        }
        int country = Int(req, "country");
        if (country <= 0)
        {
            throw new RefusedException("born_point_error");
        }
        account.Country = country;
        account.CastlePoint = ++lastCastlePoint;
        s.Push("new_castle_point", new ErlInt(account.CastlePoint));
        return Array(Array(), new ErlInt(account.CastlePoint));
    }

    /// <summary>
    /// 角色数据：[[段名, 段数据], ...]，每段由一个该请求的 UserSection 方法从账号状态生成（返回 null 的段不发）
    /// </summary>
    ErlType UserInfo(Session s, ErlKVMessage req)
    {
        List<ErlType> list = new List<ErlType>();
        foreach (KeyValuePair<UserSectionAttribute, MethodInfo> section in sections)
        {
            ErlType value = section.Key.Path == req.Cmd ? (ErlType)section.Value.Invoke(section.Value.IsStatic ? null : this, new object[] { Role(s) }) : null;
            if (value != null)
            {
                list.Add(Array(new ErlString(section.Key.Name), value));
            }
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// 角色信息，次序同客户端 PlayerModel.InitUserInfo
    /// </summary>
    [UserSection("role")]
    static ErlType RoleInfo(Account a)
    {
        int[] numbers =
        {
            a.Country, a.Style, a.Exp, a.VipExp, a.Money, a.Rmb, a.Wood, a.Forage, a.Mineral, a.Iron,
            0, 0, a.CardSoul, a.CorpsMoney, a.TreasureMoney, 0, 0, 0, 0, 0, a.CrossForage, a.CrossWood, a.CrossMineral, a.CrossIron, 0,
        };
        List<ErlType> values = new List<ErlType> { new ErlString(a.Uid.ToString()), new ErlString(a.Name), new ErlInt(a.Sex) };
        foreach (int n in numbers)
        {
            values.Add(new ErlInt(n));
        }
        return new ErlArray(values.ToArray());
    }

    static Account Role(Session s)
    {
        if (!s.Account.HasRole)
        {
            throw new RefusedException("no_role");
        }
        return s.Account;
    }

    static string Text(ErlKVMessage req, string key)
    {
        ErlType v = req.getValue(key);
        if (v == null)
        {
            throw new RefusedException("input_error");
        }
        return v.getValueString();
    }

    static int Int(ErlKVMessage req, string key)
    {
        int n;
        if (!int.TryParse(Text(req, key), out n))
        {
            throw new RefusedException("input_error");
        }
        return n;
    }

    static ErlArray Array(params ErlType[] items)
    {
        return new ErlArray(items);
    }

    /// <summary>
    /// The settings that hold clock: seconds that the server's clock runs ahead of the machine's (empty: none), read at each call
    /// </summary>
    static Dictionary<string, string> clockSettings;

    static long Now()
    {
        string ahead;
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (clockSettings != null && clockSettings.TryGetValue("clock", out ahead) && ahead != "" ? long.Parse(ahead) : 0);
    }

    /// <summary>
    /// The server's time zone (seconds from UTC): UTC-5, the one that the client's TimeKit reads its days in (Main.cs)
    /// </summary>
    const long TimeZoneOffset = -18000;

    /// <summary>
    /// The day of a server time (seconds) in the server's time zone
    /// </summary>
    static DateTime Day(long time)
    {
        return DateTimeOffset.FromUnixTimeSeconds(time + TimeZoneOffset).UtcDateTime.Date;
    }
}
