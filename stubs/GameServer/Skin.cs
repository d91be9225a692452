// Stand-in for the game's server: skins (ResSkinConfig: the chat's bubbles, the city's look), unlocked and worn.
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// Skins unlocked (ResSkinConfig ids)
    /// </summary>
    public List<long> Skins = new List<long>();
    /// <summary>
    /// The skin worn per type (ResSkinType); none worn: the type's default
    /// </summary>
    public Dictionary<int, int> SkinWorn = new Dictionary<int, int>();

    /// <summary>
    /// The chat bubble worn (ResSkinConfig id, 0 the default)
    /// </summary>
    public int ChatSkin
    {
        get
        {
            int sid;
            SkinWorn.TryGetValue((int)ResSkinType.Chat, out sid);
            return sid;
        }
    }
}

public partial class GameWorld
{
    /// <summary>
    /// 一种皮肤里已解锁的：[皮肤id]
    /// </summary>
    [Request("/game/skin_port/get")]
    ErlType Skins(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        List<ErlType> sids = new List<ErlType>();
        foreach (long sid in a.Skins)
        {
            if (Tables.Row("Game/ResSkinConfig", sid.ToString())["type"] == Int(req, "type").ToString())
            {
                sids.Add(new ErlString(sid.ToString()));
            }
        }
        return new ErlArray(sids.ToArray());
    }

    /// <summary>
    /// 解锁：按 unclock（类型+道具或资源id+数量）花掉道具（1）或资源（2），其余的解锁方式这里拒绝
    /// </summary>
    [Request("/game/skin_port/deblocking")]
    ErlType UnlockSkin(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = SkinRow(req);
        string[] unlock = row["unclock"].Split('+');
        if (a.Skins.Contains(long.Parse(row["id"])) || unlock.Length < 3)
        {
            throw new RefusedException("input_error");
        }
        if (unlock[0] == ((int)ResSkinUnclockType.Prop).ToString())
        {
            TakeGoods(a, long.Parse(unlock[1]), int.Parse(unlock[2]));
        }
        else if (unlock[0] == ((int)ResSkinUnclockType.Cost).ToString())
        {
            Spend(a, (ResType)int.Parse(unlock[1]), int.Parse(unlock[2]));
        }
        else
        {
            throw new RefusedException("input_error");
        }
        a.Skins.Add(long.Parse(row["id"]));
        return new ErlString("ok");
    }

    /// <summary>
    /// 换上一个默认的或已解锁的皮肤
    /// </summary>
    [Request("/game/skin_port/set")]
    ErlType WearSkin(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = SkinRow(req);
        if (row["unclock"] != "0" && !a.Skins.Contains(long.Parse(row["id"])))
        {
            throw new RefusedException("input_error");
        }
        a.SkinWorn[Int(req, "type")] = int.Parse(row["id"]);
        return new ErlString("ok");
    }

    /// <summary>
    /// The ResSkinConfig row of the request's sid, which must be of its type
    /// </summary>
    static Dictionary<string, string> SkinRow(ErlKVMessage req)
    {
        Dictionary<string, string> row = Tables.Row("Game/ResSkinConfig", Int(req, "sid").ToString());
        if (row == null || row["type"] != Int(req, "type").ToString())
        {
            throw new RefusedException("input_error");
        }
        return row;
    }
}
