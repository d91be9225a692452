/*
 * Parses a server rank reply into two lists: wall ranks from element 0 and army ranks from element
 * 1. Each entry is a two-element array holding a rank number, then a name, and entries are kept in
 * the order received.
 */
using System.Collections.Generic;
using YoukiaCore;
public class CityFirstOccupyRank
{
    public List<KeyValuePair<string, int>> rankForWall;
    public List<KeyValuePair<string, int>> rankForArmy;
    public CityFirstOccupyRank(ErlArray arr)
    {
        rankForWall = new List<KeyValuePair<string, int>>();
        ErlArray rankForWallErlArr = arr.Value[0] as ErlArray;
        for (int i = 0; i < rankForWallErlArr.Value.Length; i++)
        {
            ErlArray rankErlArr = rankForWallErlArr.Value[i] as ErlArray;

            int index = GameUtils.Str2Int(rankErlArr.Value[0].getValueString());
            string name = rankErlArr.Value[1].getValueString();

            // Key is the name and value the rank, the reverse of the reply's element order.
            rankForWall.Add(new KeyValuePair<string, int>(name, index));
        }

        rankForArmy = new List<KeyValuePair<string, int>>();
        ErlArray rankForArmyErlArr = arr.Value[1] as ErlArray;
        for (int i = 0; i < rankForArmyErlArr.Value.Length; i++)
        {
            ErlArray rankErlArr = rankForArmyErlArr.Value[i] as ErlArray;

            int index = GameUtils.Str2Int(rankErlArr.Value[0].getValueString());
            string name = rankErlArr.Value[1].getValueString();

            rankForArmy.Add(new KeyValuePair<string, int>(name, index));
        }
    }
}
