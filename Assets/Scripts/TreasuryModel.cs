/*
 * A lazily created singleton holding treasury state derived from configs and the message-queue
 * manager. Treasures are the equip configs with bagType 10 and NeedShow set. Crafting state is
 * read from the MakeTreasure queue of MSGQuequeManager, whose first entry counts as the active
 * job. Finish and speed-up both report to the server with MakeTreasureOver, mode 0 or 1, and
 * remove the queue entry once the server replies.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

public class TreasuryModel
{
    private static TreasuryModel mInst;
    public static TreasuryModel Inst
    {
        get
        {
            if (mInst == null)
            {
                mInst = new TreasuryModel();
            }
            return mInst;
        }
    }

    /// <summary>
    /// The private constructor collects each distinct quality among shown treasure configs once, in
    /// first-seen config order.
    /// </summary>
    private TreasuryModel()
    {
        AllNeedShowQuality = new List<int>();

        EquipConfig[] _AllConfig = ConfigManager.Instance.GetConfigDic<EquipConfig>();
        for (int i = 0; i < _AllConfig.Length; i++)
        {
            if (_AllConfig[i].bagType == 10 && _AllConfig[i].NeedShow == true)
            {
                if (AllNeedShowQuality.Contains(_AllConfig[i].quality) == false)
                {
                    AllNeedShowQuality.Add(_AllConfig[i].quality);
                }
            }
        }
    }

    public int BuildingLV { get { return BuildingManager.Inst.GetBuildingLv(BuildingSID.Treasury); } }
    public List<int> AllNeedShowQuality;
    /// <summary>
    /// Builds a new list on every read, so callers may modify it but repeated reads repeat the
    /// scan.
    /// </summary>
    public List<EquipConfig> AllTreasureConfigs
    {
        get
        {
            List<EquipConfig> _Ret = new List<EquipConfig>();

            EquipConfig[] _AllConfig = ConfigManager.Instance.GetConfigDic<EquipConfig>();
            for (int i = 0; i < _AllConfig.Length; i++)
            { 
                if (_AllConfig[i].bagType == 10 && _AllConfig[i].NeedShow == true)
                {
                    _Ret.Add(_AllConfig[i]);
                }
            }

            return _Ret;
        }
    }


    public bool IsInMakeTreasure { get { return MakeTreasureMSGQueue != null; } }

    /// <summary>
    /// 加速
    /// </summary>
    public void MakeTreasureSpeedQueueing(CallBack<bool> _CallBack = null)
    {
        // Finishes the running crafting job early. The callback gets false when nothing is
        // running, coins are short, or no job exists, and true when the job is completed.
        MSGQueueItemData queData = MakeTreasureMSGQueue;

        if (queData == null)
        {
            if (_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }

        // When VIP free speed-up covers all the remaining time, the job is finished locally by
        // zeroing NeedTime, without a server call or a charge.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Treasury) == true &&
            queData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            queData.NeedTime = 0;
            if (_CallBack != null)
            {
                _CallBack(true);
            }
            return;
        }

        // Otherwise the VIP free allowance is subtracted before pricing. For example, 600 left
        // with an allowance of 300 prices only 300.
        int _NeedLeftTime = queData.LeftTime;
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Treasury) == true)
        {
            _NeedLeftTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
        }

        int _Rmb = GameUtils.GetTimeAndResChangeRmb(_NeedLeftTime);
        if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _Rmb, false) == false)
        {
            GameUtils.ShowNoEnoughRmb();

            if (_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }

        PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp", _Rmb), Lang.get("Common_Title"), "",
        (object[] args) =>
        {
            // Mode 1 reports a paid speed-up. The awards are shown, and the queue entry is removed
            // by the id of the config for the entry's SID.
            GameNetBase.getNet<BuildingNet>().MakeTreasureOver(1,(award) =>
            {
                GetAwardManager.Instance.ShowGetAwardWindow(award as List<AwardData>, null);
                if (_CallBack != null)
                {
                    _CallBack(true);
                }
                EquipConfig _Config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(queData.SID);
                MSGQuequeManager.Inst.RemoveFromMSGQueue(_Config.id, MSGQueueType.MakeTreasure);
            });
        });
    }

    /// <summary>
    /// Reports normal completion (mode 0), then removes the queue entry with the given SID and runs
    /// the optional callback.
    /// </summary>
    public void MakeTreasureNormalFinish( long _QueueSID, CallBack _CallBack = null)
    {
        GameNetBase.getNet<BuildingNet>().MakeTreasureOver(0, (_Reward) =>
        {
            MSGQuequeManager.Inst.RemoveFromMSGQueue(_QueueSID, MSGQueueType.MakeTreasure);
            if (_CallBack != null)
            {
                _CallBack();
            }
        });
    }

    /// <summary>
    /// Returns the first MakeTreasure queue entry, or null when the queue is empty.
    /// </summary>
    public MSGQueueItemData MakeTreasureMSGQueue
    {
        get
        {
            List<MSGQueueItemData> _QueueData = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.MakeTreasure);
            if (_QueueData.Count == 0)
            {
                return null;
            }
            return _QueueData[0];
        }
    }
}
