/*
 * Parses the red-pack activity. InitActivityInfo records one RedPackBaseData per activity id from
 * the config list, using the display item id from RedPackConfig. InitActivityUserInfo reads three
 * lists: the player's own red-pack items, which go into ActivityModel.myRedPackItems and drive the
 * expiry tip; the uids already received; and the Sociaty red packs, which are filtered, sorted by
 * send time and added to both sociatyItems and ActivityModel.mySociatyRedPack. The lookup methods
 * search these lists by activity id, item id or item uid.
 */
using System.Collections.Generic;
using YoukiaCore;

public class RedPackActivityData : ActivityDataBase
{
    /// <summary>
    /// Set to true once any own item has fewer seconds left than min_limit_time, and tipsTime then
    /// holds that smallest remaining time.
    /// </summary>
    public bool isTips = false;
    public int tipsTime;
    public List<RedPackSociatyData> sociatyItems = new List<RedPackSociatyData>();
    public List<long> receiveList = new List<long>();

    List<RedPackBaseData> _myList = new List<RedPackBaseData>();
    /// <summary>
    /// Starts at one day plus one second; each closer expiry lowers it, and nothing in this class
    /// raises it again between calls.
    /// </summary>
    int min_limit_time = 24 * 60 * 60 + 1;

    public RedPackActivityData()
    {
        this.isTips = false;
        this.receiveList.Clear();
    }

    public bool IsReceive(long itemID)
    {
        for (int i = 0; i < receiveList.Count; i++)
        {
            if (receiveList[i] == itemID)
            {
                return true;
            }
        }
        return false;
    }

    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);

        // An empty array returns before any config is read.
        if (erlArray.Value.Length == 0) return;

        ErlArray _erlArray_info = erlArray.Value[0] as ErlArray;
        ErlArray _erlArray_list = _erlArray_info.Value[1] as ErlArray;

        for (int i = 0; i < _erlArray_list.Value.Length; i++)
        {
            ErlArray _erlArray_item = _erlArray_list.Value[i] as ErlArray;

            // A short entry logs an error and stops the loop, so entries after it are not read.
            if (_erlArray_item.Value.Length < 4)
            {
                Log.Error("红包活动基础数据错误");
                return;
            }

            int _activity_id = GameUtils.Str2Int(_erlArray_item.Value[0].getValueString());
            string _rechargeId = _erlArray_item.Value[1].getValueString();
            int _count = GameUtils.Str2Int(_erlArray_item.Value[2].getValueString());
            int _maxCount = GameUtils.Str2Int(_erlArray_item.Value[3].getValueString());
            RedPackConfig config = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(_activity_id);
            RedPackBaseData _redPackBaseData = new RedPackBaseData(_activity_id, _rechargeId, _count, _maxCount, config.itemId);
            // Only the first entry per activity id is kept; repeats, including those from a later
            // InitActivityInfo, are skipped.
            if (!IsExistForMyList(_activity_id))
            {
                _myList.Add(_redPackBaseData);
            }
        }
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);

        // User data must be exactly [own items, Sociaty red packs, received uids]; any other
        // length logs an error and nothing is read.
        ErlArray _erlArray_userData = erlArray.Value[1] as ErlArray;
        if (_erlArray_userData.Value.Length != 3)
        {
            Log.Error("红包活动数据错误");
            return;
        }

        //我的红包        
        ErlArray _erlArray_items = _erlArray_userData.Value[0] as ErlArray;
        for (int i = 0; i < _erlArray_items.Value.Length; i++)
        {
            ErlArray _erlArray_item = _erlArray_items.Value[i] as ErlArray;

            // Here a short entry ends the loop with break, which keeps the items already read.
            if (_erlArray_item.Value.Length < 3)
            {
                Log.Error("红包道具数据错误");
                break;
            }
            long _userData_itemUid = GameUtils.Str2Long(_erlArray_item.Value[0].getValueString());
            int _userData_activitySid = GameUtils.Str2Int(_erlArray_item.Value[1].getValueString());
            int _userData_endTime = GameUtils.Str2Int(_erlArray_item.Value[2].getValueString());

            int _serverTime = TimeKit.GetSecondTime();
            int _timeerrcha = _userData_endTime - _serverTime;
            // For example, an item ending 3600 seconds from now lowers min_limit_time from 86401
            // to 3600 and sets isTips; a later item with 7200 seconds left changes nothing.
            if (_timeerrcha < min_limit_time)
            {
                min_limit_time = _timeerrcha;
                this.isTips = true;
            }

            // Items already in the shared dictionary keep their existing data.
            if (!ActivityModel.Inst.myRedPackItems.ContainsKey(_userData_itemUid))
            {
                RedPackItemData data = new RedPackItemData(_userData_itemUid, _userData_activitySid, _userData_endTime, false);
                ActivityModel.Inst.myRedPackItems.Add(_userData_itemUid, data);
            }
        }

        this.tipsTime = min_limit_time;
        //我已领取的红包
        ErlArray _erlArray_getList = _erlArray_userData.Value[2] as ErlArray;
        // Received uids are read before the Sociaty list so the filter below can skip red packs
        // already taken; they are appended to receiveList without clearing it.
        for (int i = 0; i < _erlArray_getList.Value.Length; i++)
        {
            long _getItemUid = GameUtils.Str2Long(_erlArray_getList.Value[i].getValueString());
            receiveList.Add(_getItemUid);
        }

        //军团红包
        ErlArray _erlArray_sociatyItems = _erlArray_userData.Value[1] as ErlArray;
        List<RedPackSociatyData> list = new List<RedPackSociatyData>();
        for (int i = 0; i < _erlArray_sociatyItems.Value.Length; i++)
        {
            ErlArray _erlArray_item = _erlArray_sociatyItems.Value[i] as ErlArray;

            if (_erlArray_item.Value.Length < 10)
            {
                Log.Error("军团红包数据错误");
                break;
            }
            long _userData_senderUid = GameUtils.Str2Long(_erlArray_item.Value[0].getValueString());
            string _userData_sendName = _erlArray_item.Value[1].getValueString();
            int _userData_Country = GameUtils.Str2Int(_erlArray_item.Value[2].getValueString());
            int _userData_head = GameUtils.Str2Int(_erlArray_item.Value[3].getValueString());
            int _userData_viplv = GameUtils.Str2Int(_erlArray_item.Value[4].getValueString());
            int _userData_senderLv = GameUtils.Str2Int(_erlArray_item.Value[5].getValueString());
            long _userData_itemUid = GameUtils.Str2Long(_erlArray_item.Value[6].getValueString());
            int _userData_activitySid = GameUtils.Str2Int(_erlArray_item.Value[7].getValueString());
            int _userData_endTime = GameUtils.Str2Int(_erlArray_item.Value[8].getValueString());

            RedPackConfig config = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>((long)_userData_activitySid);
            int viability_time = int.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(88).value);
            // The send time is worked back from the end time: global config 88 is parsed as a
            // whole number of days and multiplied by 86400 seconds, so a value of 2 gives endTime
            // - 172800.
            int _sendTime = _userData_endTime - (viability_time * 86400);

            int _receive_times = GameUtils.Str2Int(_erlArray_item.Value[9].getValueString());

            // Only red packs with receive times left that this player has not yet received are
            // kept.
            if (_receive_times > 0 && !receiveList.Contains(_userData_itemUid))
            {
                RedPackSociatyData data = new RedPackSociatyData(false, _userData_senderUid, _userData_sendName, _userData_Country, _userData_head, _userData_viplv, _userData_senderLv, _userData_itemUid, _userData_activitySid, _userData_endTime, _sendTime, _receive_times, false);
                list.Add(data);
            }
        }

        // Sorting by ascending send time puts the oldest first in sociatyItems.
        list.Sort((a, b) =>
        {
            return a.sendTime.CompareTo(b.sendTime);
        });

        for (int i = 0; i < list.Count; i++)
        {
            // Each kept red pack is copied with the first flag set to true, and red packs already
            // in the shared dictionary are skipped, so sociatyItems only gains new ones.
            if (!ActivityModel.Inst.mySociatyRedPack.ContainsKey(list[i].itemUid))
            {
                RedPackSociatyData data = new RedPackSociatyData(true, list[i].senderUid, list[i].senderName, list[i].country, list[i].head, list[i].vipLv, list[i].senderLv, list[i].itemUid, list[i].activitySid, list[i].endTime, list[i].sendTime, list[i].receive_times, false);
                sociatyItems.Add(data);
                ActivityModel.Inst.mySociatyRedPack.Add(list[i].itemUid, data);
            }
        }

    }

    bool IsExistForMyList(int activityID)
    {
        for (int i = 0; i < _myList.Count; i++)
        {
            if (_myList[i].activity_id == activityID)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Matches on activity_id and returns the first hit, or null.
    /// </summary>
    public RedPackBaseData GetBaseDataForUid(int _activity_id)
    {
        for (int i = 0; i < _myList.Count; i++)
        {
            if (_myList[i].activity_id == _activity_id)
            {
                return _myList[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Returns 0 when no entry shows the item.
    /// </summary>
    public int GetActivityIDForItemID(int itemID)
    {
        for (int i = 0; i < _myList.Count; i++)
        {
            if (_myList[i].showItemId == itemID)
            {
                return _myList[i].activity_id;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the first entry with a matching itemUid, or null.
    /// </summary>
    public RedPackSociatyData GetSociatyDataForItemID(long item_id)
    {
        for (int i = 0; i < sociatyItems.Count; i++)
        {
            long item_uid = sociatyItems[i].itemUid;
            if (item_uid == item_id)
            {
                return sociatyItems[i];
            }

        }
        return null;
    }
}


/// <summary>
/// One red-pack activity as read in RedPackActivityData.InitActivityInfo, with the item id taken
/// from RedPackConfig.
/// </summary>
public class RedPackBaseData
{
    public int activity_id;
    public string rechargeId;
    public int count;
    public int maxCount;
    public int showItemId;
    public RedPackBaseData(int _activity_id, string _rechargeId, int _count, int _maxCount, int _itemId)
    {
        this.activity_id = _activity_id;
        this.rechargeId = _rechargeId;
        this.count = _count;
        this.maxCount = _maxCount;
        this.showItemId = _itemId;
    }
}
