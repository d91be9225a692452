/*
 * Tracks the current online gift id in a lazily created singleton and turns it into a timed
 * message-queue entry. InitGift stores the id and, when a config exists for it, adds or updates
 * the queue entry; otherwise it raises a refresh event. CanGetGift reads that entry's remaining
 * time. Dispose clears the singleton so the next Inst access builds a fresh one.
 */
using UnityEngine;
using YoukiaCore;


public class OnlineGiftModel : ModelBase
{
    private static OnlineGiftModel instance;
    public static OnlineGiftModel Inst
    {
        get
        {
            if (instance == null)
                instance = new OnlineGiftModel();
            return instance;
        }
    }

    public OnlineGiftModel()
    {

    }

    private long NowGiftId;
    private OnlineGiftConfig nowGiftInfo;
    public OnlineGiftConfig NowGiftInfo
    {
        get
        {
            if (NowGiftId == 0)
                return null;
            // The cached config is refetched only when it is missing or belongs to another id, so
            // changing NowGiftId is enough to invalidate it.
            if (nowGiftInfo == null || nowGiftInfo.id != NowGiftId)
                nowGiftInfo = ConfigManager.Instance.GetConfigFromDic<OnlineGiftConfig>(NowGiftId);
            return nowGiftInfo;
        }
    }

    public void InitGift(long sid,int starttime)
    {
        NowGiftId = sid;
        OnlineGiftConfig config = NowGiftInfo;
        if (config == null)
        {
            //结束活动了
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshOnlinrGift);
            return;
        }

        MSGQueueItemData data = new MSGQueueItemData();
        data.QueueType = MSGQueueType.OnlineGift;
        data.SID = NowGiftId;
        data.StartTime = starttime;
        data.NeedTime = config.needTime;

        if (!MSGQuequeManager.Inst.UpdateMSGQueueData(data.QueueType, data.SID, data))
            MSGQuequeManager.Inst.AddToMSGQueue(data);
    }


    public bool CanGetGift()
    {
        if (NowGiftInfo == null)
            return false;
        MSGQueueItemData data = MSGQuequeManager.Inst.GetMSGQueue(NowGiftId, MSGQueueType.OnlineGift);
        if(data==null)
            return true;
        // With no queue entry the gift counts as claimable; otherwise LeftTime must be below zero,
        // so -1 returns true and 0 returns false.
        return data.LeftTime < 0;
    }

  

    public void OnAcrossDay(params object[] arg)
    {
        GameNetBase.getNet<OnlineGiftNet>().GetOnlineGiftInfo(null);
    }

    public override void Dispose()
    {
        base.Dispose();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnAcrossDay);
        instance = null;
    }
}
