/*
 * Holds exploration state for one town: its area config, the armies exploring it, the cost and
 * award lists, and events. The mini-map town is looked up lazily by config id, and CanCheck
 * requires both a free explore slot and ownership of the town. GetMyArmySids also removes the
 * local player's armies whose formation queue no longer reports exploring.
 */
using System.Collections.Generic;

public class MapExploreData {
    public readonly MapAreaTownConfig Config;
    private MiniMapTownData townCity;
    public List<MapArmyData> playerArmyList;
    public List<AwardData> nowCostList;
    public List<AwardData> nowGetAwardList;
    public List<MapXunFangEventData> eventList;

    public int nowExploreCount {
        get {
            if (playerArmyList == null) {
                return 0;
            }
            return playerArmyList.Count;
        }
    }

    public long townCitySid {
        get {
            return Config.id;
        }
    }

    public MiniMapTownData TownCity {
        get {
            // Cached after the first successful lookup. A failed lookup leaves the field null and
            // is retried on the next access.
            if (townCity == null) {
                MapTownModel.Inst.TownDataS.TryGetValue(townCitySid, out townCity);
            }
            return townCity;
        }
    }

    /// <summary>
    /// Merges newlist into list by sid, adding num to a matching entry or appending the award
    /// object itself. For example, list {5:3} merged with {5:2, 7:1} becomes {5:5, 7:1}. A null
    /// newlist adds nothing.
    /// </summary>
    public void AddNewListAToB(List<AwardData> newlist, List<AwardData> list) {
        if (newlist == null) {
            newlist = new List<AwardData>();
        }
        for (int i = 0; i < newlist.Count; i++) {
            AwardData award = newlist[i];
            int j = 0;
            for (; j < list.Count; j++) {
                if (award.sid == list[j].sid) {
                    list[j].num += award.num;
                    break;
                }
            }
            // If j reached list.Count, no entry with this sid was found.
            if (j == list.Count) {
                list.Add(award);
            }
        }
    }

    public MapExploreData(MapAreaTownConfig _config) {
        Config = _config;
    }

    public MapExploreData(long _townCitySid) {
        Config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(_townCitySid, null);
    }

    public bool CanCheck() {
        bool hasRoom = nowExploreCount < TownCity.MaxExploreNum();
        if (!hasRoom) {
            return false;
        }
        return IsOurExplore();
    }

    public bool IsOurExplore() {
        return MapTownModel.Inst.IsMineTown(townCitySid);
    }

    public List<int> GetMyArmySids() {
        List<int> sids = new List<int>();
        if (playerArmyList == null) {
            return sids;
        }
        for (int i = 0; i < playerArmyList.Count; i++) {
            // Only the local player's armies are checked. An army whose queue is missing or not in
            // Map_Explore is removed from playerArmyList, and i steps back so the next element is
            // not skipped.
            if (playerArmyList[i].userUid == PlayerModel.Inst.Uid) {
                MSGQueueItemData queue = MSGQuequeManager.Inst.GetMSGQueue(playerArmyList[i].armySid, MSGQueueType.Formation);
                if (queue == null || ((MapArmyData)queue.Arg).State != FormationState.Map_Explore) {
                    playerArmyList.RemoveAt(i);
                    i--;
                } else {
                    sids.Add(playerArmyList[i].armySid);
                }
            }
        }
        return sids;
    }

    public bool HasMyArmy() {
        return GetMyArmySids().Count > 0;
    }
}
