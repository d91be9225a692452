// Stand-in for the game's server: the player's profile (renaming the role, prosperity, city buffs, the push setting that the server keeps).
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// 上次改名的时间（秒）与改名次数
    /// </summary>
    public long NameChangedAt;
    public int NameChanges;

    /// <summary>
    /// 服务器管的推送开关：PushType 第 20-30 位右移 20 位（客户端 LocalPushModel），默认全开
    /// </summary>
    public int PushSetting = 0x7ff;

    /// <summary>
    /// 生效中的增益：BuffConfig id -> [开始, 结束]（秒）
    /// </summary>
    public readonly Dictionary<long, int[]> Buffs = new Dictionary<long, int[]>();
}

public partial class GameWorld
{
    /// <summary>
    /// 登录时的一次性数据 [[键, 值]]：update_name 为 [上次改名时间, 改名次数]（没改过名时不发）
    /// </summary>
    [UserSection("times_set")]
    static ErlType OnceData(Account a)
    {
        return a.NameChanges == 0 ? Array() : Array(Array(Str("update_name"), Array(new ErlInt((int)a.NameChangedAt), new ErlInt(a.NameChanges))));
    }

    /// <summary>
    /// 改名：用掉一张改名卡（子类型 change_player_nick_name），没有时花元宝（GlobalConfig 28）；名字已被使用时拒绝（same_name）
    /// </summary>
    [Request("/game/role/update_name")]
    ErlType UpdateName(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string name = Text(req, "name");
        RefuseUnusableName(name);
        string cardType = ((int)ItemChildType.change_player_nick_name).ToString();
        long card = long.Parse(Tables.Rows("Game/ItemConfig").Find(row => row["childType"] == cardType)["id"]);
        int cards;
        if (GoodsOf(a).TryGetValue(card, out cards) && cards > 0)
        {
            GoodsOf(a)[card] = cards - 1;
        }
        else
        {
            Spend(a, ResType.Res_Rmb, int.Parse(Tables.Row("Game/GlobalConfig", ((int)GlobalDef.ChangeNickNameCost).ToString())["value"]));
        }
        a.Name = name;
        a.NameChangedAt = Now();
        a.NameChanges++;
        return new ErlString("ok");
    }

    /// <summary>
    /// 设置 [[键, 值]]：键 1 为推送开关
    /// </summary>
    [UserSection("setting", "/game/role/get_extra_user")]
    static ErlType Settings(Account a)
    {
        return Array(Array(new ErlInt(1), new ErlInt(a.PushSetting)));
    }

    /// <summary>
    /// 改一项设置：只有键 1（推送开关）
    /// </summary>
    [Request("/game/drama/setting")]
    ErlType ChangeSetting(Session s, ErlKVMessage req)
    {
        if (Int(req, "set_key") != 1)
        {
            throw new RefusedException("input_error");
        }
        Role(s).PushSetting = Int(req, "set_value");
        return new ErlString("ok");
    }

    /// <summary>
    /// 另一角色主城的繁荣度（地图上点到其城时）：[当前, 上限]
    /// </summary>
    [Request("/game/point_port/get_flourish")]
    ErlType CityFlourish(Session s, ErlKVMessage req)
    {
        Role(s);
        Account a = RoleByUid(Number(req, "uid"));
        if (a == null)
        {
            throw new RefusedException("role_not_exist");
        }
        return Array(new ErlInt(FlourishNow(a)), new ErlInt(Flourish(a)));
    }

    /// <summary>
    /// 繁荣度上限：FlourishConfig 的初始值加各建筑已升到的各级的 Awardcasfactor；城池被攻破时损失（RoleCities.cs 的 LoseFlourish）
    /// </summary>
    static int Flourish(Account a)
    {
        int points = int.Parse(Tables.Row("Game/FlourishConfig", "1")["initValue"]);
        foreach (long[] building in Buildings(a).Values)
        {
            string[] factors = Tables.Row("Game/BuildingConfig", building[0].ToString())["Awardcasfactor"].Split('+');
            for (int level = 1; level <= building[1] && level <= factors.Length; level++)
            {
                points += int.Parse(factors[level - 1]);
            }
        }
        return points;
    }

    /// <summary>
    /// 增益道具开始（或接着延长）它的增益，num 个各加一次 BuffConfig 的时长：[增益id, 开始, 结束]
    /// </summary>
    static ErlType StartBuff(Account a, long buff, int num)
    {
        int now = NowSeconds();
        int[] time;
        if (!a.Buffs.TryGetValue(buff, out time) || time[1] <= now)
        {
            time = a.Buffs[buff] = new[] { now, now };
        }
        time[1] += num * int.Parse(Tables.Row("Game/BuffConfig", buff.ToString())["time"]);
        return Array(Str(buff.ToString()), new ErlInt(time[0]), new ErlInt(time[1]));
    }

    /// <summary>
    /// 生效中的增益：[[[增益id, 开始, 结束]...], 活动给的增益[]]
    /// </summary>
    [UserSection("buff_active")]
    static ErlType ActiveBuffs(Account a)
    {
        List<ErlType> buffs = new List<ErlType>();
        foreach (KeyValuePair<long, int[]> buff in a.Buffs)
        {
            if (buff.Value[1] > NowSeconds())
            {
                buffs.Add(Array(Str(buff.Key.ToString()), new ErlInt(buff.Value[0]), new ErlInt(buff.Value[1])));
            }
        }
        return Array(new ErlArray(buffs.ToArray()), Array());
    }
}
