// Stand-in for the game's server: the city's skin that a role wears (Skin.cs keeps what is unlocked and worn), as the login and the map show it.
using System.Collections.Generic;

public partial class GameWorld
{
    /// <summary>
    /// The skin of the type that the role wears: its choice, else the type's default (unclock 0, ResSkinUnclockType.Default)
    /// </summary>
    static long SkinWorn(Account a, ResSkinType type)
    {
        int worn;
        if (a.SkinWorn.TryGetValue((int)type, out worn))
        {
            return worn;
        }
        Dictionary<string, string> row = Tables.Rows("Game/ResSkinConfig").Find(r => r["type"] == ((int)type).ToString() && r["unclock"] == "0");
        return row == null ? 0 : long.Parse(row["id"]);
    }

    /// <summary>
    /// get_extra_user's skin: the city's skin worn
    /// </summary>
    [UserSection("skin", "/game/role/get_extra_user")]
    static ErlType CitySkin(Account a)
    {
        return Str(SkinWorn(a, ResSkinType.MapCity));
    }
}
