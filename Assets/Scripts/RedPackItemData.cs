/*
 * Data holders for red-pack items whose constructors also push the data into other managers. A new
 * RedPackItemData looks up the RedPackConfig for its activity id and builds a bag item tagged with
 * the pack's ids and end time. It adds that item to the bag and to the red-pack list, and opens
 * the award window if asked. A new RedPackSociatyData with isSort set hands itself to the chat
 * model.
 */
using YoukiaCore;

/// <summary>
/// 红包背包物品数据结构
/// </summary>
public class RedPackItemData
{
    /// <summary>
    /// 唯一id
    /// </summary>
    public long itemId;
    /// <summary>
    /// 活动id
    /// </summary>
    public int activityId;
    /// <summary>
    /// 红包物品截止时间
    /// </summary>
    public int endTime;

    public RedPackItemData(long _itemId, int _activityId, int _endTime, bool isGet = false)
    {
        itemId = _itemId;
        activityId = _activityId;
        endTime = _endTime;
        RedPackConfig redPackConfig = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(_activityId);
        // Without a config the fields are still set, but nothing reaches the bag.
        if (redPackConfig == null) 
        {
            Log.Error("当前红包未配置物品ID:" + _activityId);
            return;
        }
        // The item's uid string is the red-pack item id, with a count of 1.
        var testItemData = ItemData.GetNewItemData(redPackConfig.itemId, itemId.ToString(), 1);
        testItemData.redpackActivityUid = _activityId;
        testItemData.limitTime = _endTime;
        testItemData.redpackUid = _itemId;
        BagManager.Inst.AddItemData(testItemData, true);
        BagManager.Inst.AddRedPackItem(testItemData);

        //为主动获取
        if (isGet) {
            GetAwardManager.Instance.ShowGetAwardWindow(new System.Collections.Generic.List<ItemData>() { testItemData }, null, null);
        }
    }
}
/// <summary>
/// 红包物品聊天数据
/// </summary>
public class RedPackSociatyData
{
    public long senderUid;
    public string senderName;
    public int country;
    public int head;
    public int vipLv;
    public int senderLv;
    public long itemUid;
    /// <summary>
    /// 活动id
    /// </summary>
    public int activitySid;
    public int endTime;
    public int sendTime;
    public int receive_times;

    public RedPackSociatyData(bool isSort, long _senderUid, string _senderName, int _country, int _head, int _vipLv, int _senderLv, long _itemUid, int _activitySid, int _endTime, int _send_time,int _receive_times, bool isNet = false)
    {
        senderUid = _senderUid;
        senderName = _senderName;
        country = _country;
        head = _head;
        vipLv = _vipLv;
        senderLv = _senderLv;
        itemUid = _itemUid;
        activitySid = _activitySid;
        endTime = _endTime;
        sendTime = _send_time;
        receive_times = _receive_times;
        // With isSort false the object only stores its fields; isNet is passed through to the chat
        // model unchanged.
        if (isSort)
        {
            ChatModel.Instance.OnReceiveRedPackData(this, isNet);
        }
    }
}
