/*
 * Holds one award row and turns its string grids into AwardData lists, with one parser shared by
 * the normal and the first-time awards.
 */
using System.Collections.Generic;
using YoukiaCore;

public class AwardConfig : Config {
    public readonly int type;
    public readonly string[][] awards;
    public readonly string[][] FirstAwards;

    /// <summary>
    /// Type 1 reads only the first row, making one entry per cell with just sid set, e.g.
    /// [["101","102"]] gives sids 101 and 102. Type 2 reads each row as [sid, num], e.g.
    /// [["101","5"]] gives sid 101 and num 5. Any other type gives an empty list. isFirst is copied
    /// onto every entry.
    /// </summary>
    public List<AwardData> ParseAwardDataList(string[][] _awards, bool isFirst = false) {
        List<AwardData> adList = new List<AwardData>();
        if (type == 1) {
            for (int i = 0; i < _awards[0].Length; i++) {
                AwardData ad = new AwardData();
                ad.sid = GameUtils.Str2Long(_awards[0][i]);
                ad.isFirst = isFirst;
                adList.Add(ad);
            }
        }
        if (type == 2) {
            for (int i = 0; i < _awards.Length; i++) {
                AwardData ad = new AwardData();
                ad.sid = GameUtils.Str2Long(_awards[i][0]);
                ad.num = GameUtils.Str2Int(_awards[i][1]);
                ad.isFirst = isFirst;
                adList.Add(ad);
            }
        }
        return adList;
    }

    public List<AwardData> ParseItemToAwardData() {
        return ParseAwardDataList(awards);
    }

    public List<AwardData> ParseItemToFirstAwardData() {
        return ParseAwardDataList(FirstAwards, true);
    }
} // AwardConfig
