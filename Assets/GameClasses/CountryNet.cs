/*
 * Wraps the country requests: spy info, assigning and recalling a spy, fuzzy player search and
 * each country's towns. Replies arrive as nested Erlang arrays whose fields are read as strings.
 * ParseUsers turns player entries into UserData and ParseInts turns sid lists into ints, with
 * GameUtils.Str2Int or Str2Long converting each numeric field.
 */
using System.Collections.Generic;
using YoukiaCore;

/// <summary>
/// 国家：间谍（派出、召回、搜索玩家）与各国城池
/// </summary>
public class CountryNet : GameNetBase
{
    /// <summary>
    /// 取本国间谍；回复 [[玩家, ...], 今日已操作次数]
    /// </summary>
    public void SendGetSpyInfo(CallBack<List<UserData>, int> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/country/get_spy_info");
        this.AccessMsg(erlKVMessage, (ErlArray arg) =>
        {
            // Element 0 is the list of spy players; element 1 is today's action count, parsed from
            // its string value.
            callback(ParseUsers(arg.Value[0] as ErlArray), GameUtils.Str2Int(arg.Value[1].getValueString()));
        });
    }

    /// <summary>
    /// 派出间谍；回复 "ok" 为成功
    /// </summary>
    public void SendAssignSpy(string roleUid, CallBack<bool> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/country/assign_spy");
        erlKVMessage.addValue("uid", new ErlString(roleUid));
        // Any reply other than the string "ok" reaches the callback as false.
        this.AccessMsg(erlKVMessage, (ErlType arg) => callback(arg.getValueString().Equals("ok")));
    }

    /// <summary>
    /// 召回间谍
    /// </summary>
    public void SendRemoveSpy(string roleUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/country/remove_spy");
        erlKVMessage.addValue("uid", new ErlString(roleUid));
        // The reply's content is not read; the callback runs only when the request succeeds.
        this.AccessMsg(erlKVMessage, (ErlType arg) => callback());
    }

    /// <summary>
    /// 按名字模糊搜索玩家；回复 [玩家, ...]
    /// </summary>
    public void SendSearchFuzzyRoles(string name, CallBack<List<UserData>> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/country/search_roles");
        erlKVMessage.addValue("name", new ErlString(name));
        this.AccessMsg(erlKVMessage, (ErlArray arg) => callback(ParseUsers(arg)));
    }

    /// <summary>
    /// 取各国城池；回复 [[国家, [占有城池sid], [交战城池sid], [[国家, 胜场], ...]], ...]
    /// </summary>
    public void SendGetCountryCity(CallBack<List<CountryTownData>> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/country/get_country_city");
        this.AccessMsg(erlKVMessage, (ErlArray arg) =>
        {
            List<CountryTownData> list = new List<CountryTownData>();
            for (int i = 0; i < arg.Value.Length; i++)
            {
                ErlArray town = arg.Value[i] as ErlArray;
                // An entry like [2, [101, 102], [103], [[1, 3]]] becomes a CountryTownData for
                // country 2 owning towns 101 and 102 and fighting over 103; the per-country win
                // list is passed on as a raw array.
                list.Add(new CountryTownData((PlayerCountry)GameUtils.Str2Int(town.Value[0].getValueString()),
                    ParseInts(town.Value[1] as ErlArray), ParseInts(town.Value[2] as ErlArray), town.Value[3] as ErlArray));
            }
            callback(list);
        });
    }

    /// <summary>
    /// 玩家：[uid, 名字, 头像, 国家, 联盟名, 战力]
    /// </summary>
    static List<UserData> ParseUsers(ErlArray array)
    {
        List<UserData> list = new List<UserData>();
        for (int i = 0; i < array.Value.Length; i++)
        {
            ErlArray user = array.Value[i] as ErlArray;
            UserData data = new UserData();
            // The reply's fields go into the call out of order: the alliance name (index 4)
            // precedes the country (index 3), and power (index 5) is parsed as a long; the 0 and
            // "0" fill parameters this reply does not carry.
            data.UpdateData(user.Value[0].getValueString(), user.Value[1].getValueString(), GameUtils.Str2Int(user.Value[2].getValueString()), 0, "0",
                user.Value[4].getValueString(), (PlayerCountry)GameUtils.Str2Int(user.Value[3].getValueString()), GameUtils.Str2Long(user.Value[5].getValueString()));
            list.Add(data);
        }
        return list;
    }

    /// <summary>
    /// Converts each element's string value to an int, keeping order; an empty array gives an empty
    /// list.
    /// </summary>
    static List<int> ParseInts(ErlArray array)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < array.Value.Length; i++)
        {
            list.Add(GameUtils.Str2Int(array.Value[i].getValueString()));
        }
        return list;
    }
}
