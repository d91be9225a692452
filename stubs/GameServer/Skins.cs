// Stand-in for the game's server: skins (/game/skin_port/*, ResSkinConfig rows by ResSkinType): those a role has unlocked, and the one it wears of each type.
using System;
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// The ResSkinConfig ids unlocked (the defaults need none), and the one worn of each type
    /// </summary>
    public readonly HashSet<long> Skins = new HashSet<long>();
    public readonly Dictionary<int, long> SkinWorn = new Dictionary<int, long>();
}

public partial class GameWorld
{
    /// <summary>
    /// The skin of the type that the role wears: its choice, else the type's default (unclock 0, ResSkinUnclockType.Default)
    /// </summary>
    static long SkinWorn(Account a, ResSkinType type)
    {
        long worn;
        if (a.SkinWorn.TryGetValue((int)type, out worn))
        {
            return worn;
        }
        Dictionary<string, string> row = Tables.Rows("Game/ResSkinConfig").Find(r => r["type"] == ((int)type).ToString() && Unclock(r)[0] == (long)ResSkinUnclockType.Default);
        return row == null ? 0 : long.Parse(row["id"]);
    }

    static long[] Unclock(Dictionary<string, string> row)
    {
        return row["unclock"] == "" ? new long[] { 0 } : System.Array.ConvertAll(row["unclock"].Split('+'), long.Parse);
    }

    /// <summary>
    /// The skin of the request (type, sid), refused when there is none of that type
    /// </summary>
    static Dictionary<string, string> Skin(ErlKVMessage req)
    {
        Dictionary<string, string> row = Tables.Row("Game/ResSkinConfig", Text(req, "sid"));
        if (row == null || row["type"] != Text(req, "type"))
        {
            throw new RefusedException("skin_error");
        }
        return row;
    }

    /// <summary>
    /// get_extra_user's skin: the city's skin worn
    /// </summary>
    [UserSection("skin", "/game/role/get_extra_user")]
    static ErlType CitySkin(Account a)
    {
        return Str(SkinWorn(a, ResSkinType.MapCity));
    }

    /// <summary>
    /// The skins of the type that the role has unlocked: [sid]
    /// </summary>
    [Request("/game/skin_port/get")]
    ErlType SkinsUnlocked(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string type = Text(req, "type");
        List<ErlType> list = new List<ErlType>();
        foreach (long sid in a.Skins)
        {
            if (Tables.Row("Game/ResSkinConfig", sid.ToString())["type"] == type)
            {
                list.Add(Str(sid));
            }
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// Unlocks a skin for what its row asks (unclock: type+item+count; an item or a resource for ResSkinUnclockType.Prop and Cost, no other way here)
    /// </summary>
    [Request("/game/skin_port/deblocking")]
    ErlType UnlockSkin(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = Skin(req);
        long[] unclock = Unclock(row);
        long sid = long.Parse(row["id"]);
        if (unclock[0] == (long)ResSkinUnclockType.Default || a.Skins.Contains(sid))
        {
            throw new RefusedException("skin_unlocked");
        }
        if (unclock[0] != (long)ResSkinUnclockType.Prop && unclock[0] != (long)ResSkinUnclockType.Cost)
        {
            throw new RefusedException("skin_unlock_error");
        }
        if (ResName(unclock[1]) != null)
        {
            Pay(a, new List<long[]> { new[] { unclock[1], unclock[2] } });
        }
        else
        {
            TakeGoods(a, unclock[1], (int)unclock[2]);
        }
        a.Skins.Add(sid);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// Wears a skin: a default one or one unlocked
    /// </summary>
    [Request("/game/skin_port/set")]
    ErlType WearSkin(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = Skin(req);
        long sid = long.Parse(row["id"]);
        if (Unclock(row)[0] != (long)ResSkinUnclockType.Default && !a.Skins.Contains(sid))
        {
            throw new RefusedException("skin_locked");
        }
        a.SkinWorn[int.Parse(row["type"])] = sid;
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }
}
