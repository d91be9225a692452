/*
 * Runs the barracks recruit flow as a lazily created singleton. On first access it subscribes to
 * the global queue-timer-over event, and when a barracks queue expires it asks the server to
 * finish recruiting, then adds the returned soldiers through RecruitOver. Recruit state is read
 * from the first barracks message-queue entry, whose SID is read as the recruit count. Capacity
 * checks use the BarracksData found through BuildingManager. It also builds upgrade-preview text
 * and speeds up recruitment, either free for VIP or for Res_Rmb. Dispose unsubscribes and clears
 * the singleton.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using YoukiaUnity.App;
using static Def;
using Logic;
using YoukiaCore;

/// <summary>
/// 兵营运转逻辑
/// </summary>
public class BarracksModel : ModelBase
{
    static BarracksModel instance;
    static EventCallBack queueTimerOver;
    public static BarracksModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new BarracksModel();
                // The handler is kept static so Dispose removes the same delegate. It ignores
                // other queue types and passes 0 as the second argument, where the paid path
                // passes 1.
                queueTimerOver = (obj) =>
                {
                    MSGQueueType queueType = (MSGQueueType)obj[0];
                    if (queueType == MSGQueueType.Barrack)
                    {
                        // The callback's num becomes idle soldiers, and the barracks UI is told to
                        // refresh.
                        GameNetBase.getNet<BuildingNet>().BarrackRecruitFinish(32401L, 0, (num, _CostRmb) =>
                        {
                            Inst.RecruitOver(num);
                            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Barracks_Update);
                        });
                    }
                };
                YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, queueTimerOver);
            }
            return instance;
        }

    }
    public void Init()
    {
    }

    public BarracksData Data
    {
        get
        {
            // The as cast yields null if the matched building model is not a BarracksData.
            return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack) as BarracksData;
        }
    }

    public BarracksConfig NowLvConfig
    {
        get
        {
            return Data.GetConfigByLv(-1);
        }
    }

    /// <summary>
    /// 兵营排队建筑
    /// </summary>
    public MSGQueueItemData GetQueueBarracks
    {
        get
        {
            // Only the first barracks entry counts. A null or empty list means no recruitment is
            // running.
            var list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Barrack);
            if (list == null || list.Count <= 0) return null;
            return list[0];
        }
    }

    /// <summary>
    /// 是否正在进行招募
    /// </summary>
    public bool IsRecruit { get { return GetQueueBarracks != null; } }

    /// <summary>
    /// 超过兵容量
    /// </summary>
    public bool IsBeyondStorageLimit
    {
        get
        {
            // True when the unclamped remaining capacity is zero or less.
            return GetCurrentCanRecruitCount <= 0;
        }
    }

    /// <summary>
    /// 获取当前可征募上限
    /// </summary>
    public int GetCurrentCanRecruitCount
    {
        get
        {
            // This value is not clamped, so 1200 soldiers against a limit of 1000 gives -200,
            // while BarracksSurplusCapacity gives 0 for the same case.
            return NowLvConfig.countLimit - Data.TotalSoldierCount;
        }
    }

    /// <summary>
    /// 兵营征募数量
    /// </summary>
    public int RecruitCount
    {
        get
        {
            if (IsRecruit)
            {
                // The queue entry's SID is read as the number being recruited, and
                // BarracksData.UseSoldierCount counts it as in use.
                return (int)GetQueueBarracks.SID;
            }
            return 0;
        }
    }

    /// <summary>
    /// 兵营征募完成
    /// </summary>
    /// <param name="num"></param>
    public void RecruitOver(int num)
    {
        // Goes through the IdleSoldierCount setter, so the idle-change event fires. Then a
        // floating message with a tag icon and num is shown, and user resource info is requested.
        Data.IdleSoldierCount += num;
        //征募完成提示
        string tagString = BriefTextPicHandler.GetImgString("Ui/TagIcon/TagIcon2_RGB", "Ui/TagIcon/TagIcon4", "Recruit");
        PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Finish", tagString, num));
        GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM(false);
    }

    public void OpenPanel()
    {
        // At level 0 a message is shown instead of opening the window.
        if (Data.LV == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"));
            return;
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BarracksWindow);
    }

    /** 获得升级后的属性描述 (兵营升级方法) */
    public List<KeyValuePair<string, string>> GetPromotion(int curLv)
    {
        List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
        BarracksData data = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack) as BarracksData;

        int curSoldierStorage = data.GetCurrentSoldierStorageLimit();
        // Shows current plus increase, so a limit of 1000 rising to 1200 reads 1000 followed by a
        // green +200. At max level both values come from the same clamped config, and the increase
        // is +0.
        string addSoldierStorage = "+" + (data.GetNextSoldierStorageLimit() - curSoldierStorage);
        values.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_BarrackDisplay_1"),
            string.Format("{0}<color=#7fb05e>{1}</color>", curSoldierStorage, addSoldierStorage)));

        int currentRecuitMaxNum = data.GetCurrentRecuitMaxNum();
        string addRecuitMaxNum = "+" + (data.GetNextRecuitMaxNum() - currentRecuitMaxNum);
        values.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_BarrackDisplay_2"),
            string.Format("{0}<color=#7fb05e>{1}</color>", currentRecuitMaxNum, addRecuitMaxNum)));
        //招募速率
        int buildLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.Barrack);
        int maxBuildLv = BuildingManager.Inst.GetBuildingMaxLevel(BuildingSID.Barrack);
        // The speed line is added only below the max building level.
        if (buildLv < maxBuildLv)
        {
            int basePercent = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Barrack, 0);
            int curPercent = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Barrack, buildLv);
            int upPercent = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Barrack, buildLv + 1);
            // Speeds are a percent of the level-0 speed and are truncated to int. With base 100,
            // current 120 and next 150, the line shows 120% and +30%. When both percents match,
            // only the current percent is shown.
            int curSpeedPercent = (int)((float)curPercent / (float)basePercent * 100f);
            int upSpeedPercent = (int)((float)upPercent / (float)basePercent * 100f);

            if (curSpeedPercent != upSpeedPercent)
            {
                string attrKey = Lang.get("Common_SummonSpeed");
                string attrValue = string.Format("{0}%+<color=#7fb05e>{1}%</color>", curSpeedPercent, (upSpeedPercent - curSpeedPercent));
                values.Add(new KeyValuePair<string, string>(attrKey, attrValue));
            }
            else
            {
                string attrKey = Lang.get("Common_SummonSpeed");
                string attrValue = string.Format("{0}%", curSpeedPercent);
                values.Add(new KeyValuePair<string, string>(attrKey, attrValue));
            }
        }

        return values;
    }

    public void AfterLeftBtnClick(CallBack<bool> _CallBack = null)
    {
        // The callback gets false whenever nothing finishes: no recruitment, no queue entry, or
        // not enough Res_Rmb.
        if (!Inst.IsRecruit)
        {
            if (_CallBack != null)
                _CallBack(false);
            return;
        }
        var msgqueueData = MSGQuequeManager.Inst.GetMSGQueue(Inst.GetQueueBarracks.SID, Inst.GetQueueBarracks.QueueType);
        if (msgqueueData == null)
        {
            if (_CallBack != null)
                _CallBack(false);
            Log.Warning("没有获取到招募队列");
            return;
        }
        // When VIP free speed-up applies and the remaining time is within the free limit, NeedTime
        // is zeroed locally and the callback gets true without a server call here.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Barrack) && msgqueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            msgqueueData.NeedTime = 0;
            if (_CallBack != null)
                _CallBack(true);
        }
        else
        {
            // Otherwise the remaining time is converted to a Res_Rmb cost that gates the request.
            // The cost the server returns, not this estimate, is what gets deducted.
            int costRmb = GameUtils.GetTimeAndResChangeRmb(msgqueueData.LeftTime);
            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costRmb))
            {
                GameNetBase.getNet<BuildingNet>().BarrackRecruitFinish(32401L, 1, (num, _CostRmb) =>
                {
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, _CostRmb);
                    Inst.RecruitOver(num);
                    // The queue entry is removed after RecruitOver, found again as the first
                    // barracks entry.
                    MSGQuequeManager.Inst.RemoveFromMSGQueue(Inst.GetQueueBarracks.SID, Inst.GetQueueBarracks.QueueType);
                    if (_CallBack != null)
                        _CallBack(true);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Barracks_Update);
                });
            }
            else
            {
                if (_CallBack != null)
                    _CallBack(false);
            }
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Removes the handler stored on first access and clears the instance, so the next Inst
        // call builds a new model and subscribes again.
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, queueTimerOver);
        instance = null;
    }
}
