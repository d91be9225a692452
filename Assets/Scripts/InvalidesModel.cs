/*
 * Tracks wounded soldiers and their treatment. InvalidesData holds the wounded count and a copied
 * list of level configs, and turns a level into capacity, a per-batch limit, item cost and time
 * cost. InvalidesModel is a lazily created singleton that reads that data from BuildingManager and
 * treats the first Invalides message-queue entry as the running treatment. A treatment ends either
 * on a QueueTimerOver event for that queue type or through a VIP or paid speed-up in
 * AfterLeftBtnClick. Both paths that ask BuildingNet to finish then call TreatOver, which moves
 * soldiers from wounded to idle.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
/// <summary>
/// 医营
/// </summary>
public class InvalidesData : BuildingItemData
{
    private int woundedCount=0;

    /// <summary>
    /// Filled once in the constructor from the config manager; later lookups search this list by
    /// id.
    /// </summary>
    List<InvalidesConfig> m_nConfig=new List<InvalidesConfig>();
    public InvalidesData( long sid) 
        : base( sid)
    {
        m_nConfig.Clear();
        var configs = YoukiaCore.ConfigManager.Instance.GetConfigDic<InvalidesConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            m_nConfig.Add(configs[i]);
        }
    }

    public int InitData(int _woundedCount)
    {
        return woundedCount = _woundedCount;
    }

    public int NowWoundedCount
    {
        get { return woundedCount; }
    }

    InvalidesConfig nowLvConfig;
    /// <summary>
    /// A negative lv means the current level. A level past the end is clamped to the last index, so
    /// LV+1 at the top level returns the top config. Lookups for the current level reuse
    /// nowLvConfig while its id still matches, so a change of LV forces a fresh search.
    /// </summary>
    public InvalidesConfig GetConfigByLv(int lv = -1)
    {
        if (lv < 0)
        {
            lv = LV;
        }
        if (lv >= m_nConfig.Count)
        {
            lv = m_nConfig.Count - 1;
        }
        if (lv == LV)
        {
            if (nowLvConfig == null || nowLvConfig.id != lv)
            {
                nowLvConfig = GetConfigById(lv);
            }
            return nowLvConfig;
        }
        return GetConfigById(lv);
    }
    /// <summary>
    /// Linear search that matches the config id to the level; returns null when no entry has that
    /// id.
    /// </summary>
    private InvalidesConfig GetConfigById(int lv)
    {
        for (int i = 0; i < m_nConfig.Count; i++)
        {
            if (m_nConfig[i].id == lv)
            {
                return m_nConfig[i];
            }
        }
        return null;
    }

    public int GetCurrentStorageSoldierMaxNum()
    {
        return GetConfigByLv(LV).countLimit;
    }

    public int GetNextStorageSoldierMaxNum()
    {
        // At the top level this equals the current limit because of the clamp in GetConfigByLv.
        return GetConfigByLv(LV+1).countLimit;
    }

    public int GetCurrentTreatSoldierLimit()
    {
        return GetConfigByLv(LV).treatOnceLimit;
    }

    public int GetNextTreatSoldierLimit()
    {
        return GetConfigByLv(LV + 1).treatOnceLimit;
    }

    /// <summary>
    /// 医营可接受负伤士兵数量上限
    /// </summary>
    public int BarracksSurplusCapacity
    {
        get
        {
            // Example: a limit of 500 with 520 wounded gives -20, which is floored to 0 below.
            var num = GetConfigByLv().countLimit - woundedCount;//可接受数量
            if (num < 0)
            {
                num = 0;
            }
            return num;
        }
    }

    /// <summary>
    /// 计算治疗花费
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public List<ItemData> CalcCostItemWithNum(int num=1)
    {
        List<ItemData> res=new List<ItemData>();
        // Zero or negative counts cost nothing and give an empty list.
        if (num<1)
        {
            return res;
        }
        var temp = GetConfigByLv().treatOnceCost;
        // Row 0 of treatOnceCost is the time entry. Each later row is an item id and a per-soldier
        // amount scaled by 10000: an amount of 5000 with num 3 gives 1.5, rounded up to 2.
        for (int i = 1; i < temp.Length; i++)//从1开始因为第一个是时间
        {
            ItemData item = ItemData.GetNewItemData (temp[i][0]);
            item.count = Mathf.CeilToInt((int)temp[i][1]/10000f*num) ;
            res.Add(item);
        }
        return res;
    }

    /// <summary>
    /// 计算花费时间
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public long CalcCostTimeWithNum(int num = 1)
    {
        if (num<1)
        {
            return 0;
        }
        // Cross-server play reads treatOnceCostInCross instead. Time is the config value over
        // 10000, times num, rounded up: 25000 with num 3 gives 7.5, so 8.
        var temp = CrossBattleModel.Inst.IsInServer ? 
            Mathf.CeilToInt((float)(GetConfigByLv().treatOnceCostInCross[0][0]*1f/ 10000f) * num) 
            : Mathf.CeilToInt((float)(GetConfigByLv().treatOnceCost[0][0]*1f/ 10000f) * num);
        // The raw time is then adjusted by the speed attributes for the Invalides queue type.
        temp = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.Invalides, temp);
        return temp;
    }

    /// <summary>
    /// 当前可治疗数量
    /// </summary>
    public int CanTreatNum
    {
        get {
            // One batch is bounded by both the wounded on hand and the per-batch limit: 80 wounded
            // with a limit of 50 gives 50.
            return Mathf.Min(woundedCount, GetConfigByLv().treatOnceLimit);
        }
    }

    public void AddWoundeCount(int count)
    {
        // Only as many as free capacity allows are added: 50 offered with 30 free adds 30, and
        // negative counts add nothing. The update event fires even when nothing changed.
        var num = Mathf.Clamp(count, 0, BarracksSurplusCapacity);
        woundedCount += num;
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnInvalidesUpdate);
    }

    public void UseWoundeCount(int count)
    {
        // Removal is capped at the current count, so the count stays at zero or above.
        var num = Mathf.Clamp(count, 0, woundedCount);
        woundedCount -= num;
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnInvalidesUpdate);
    }
}


public class InvalidesModel : ModelBase
{
    static InvalidesModel instance;
    static YoukiaCore.EventCallBack queueTimerOver;
    /// <summary>
    /// The first access creates the instance and registers the queue-timer handler. Dispose removes
    /// the handler and clears the instance, so the next access registers it again.
    /// </summary>
    public static InvalidesModel Inst
    {
        get {
            if (instance == null)
            {
                instance = new InvalidesModel();
                queueTimerOver = (arr) =>
                {
                    // arr[0] carries the queue type; other queue types are ignored.
                    var _type = (MSGQueueType)arr[0];
                    if (_type == MSGQueueType.Invalides)
                    {
                        //请求服务器治疗
                        GameNetBase.getNet<BuildingNet>().BarrackRecruitFinish(32501, 0, (int num, int _CostRmb) =>
                        {

                            // The num in the server reply is the count treated; it is applied
                            // before the UI update event so listeners see the new counts.
                            Inst.TreatOver(num);
                            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Invalides_Update);
                        });
                    }
                };
                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, queueTimerOver);
            }
            return instance;
        }
    }
    public InvalidesData Data
    {
        get
        {
            // Looked up from BuildingManager on every access rather than cached.
            return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides) as InvalidesData;
        }
    }
    public InvalidesConfig NowLvConfig
    {
        get
        {
            return Data.GetConfigByLv();
        }
    }

    /// <summary>
    /// 获取当前医营队列的队列信息
    /// </summary>
    public MSGQueueItemData GetQueueInvalides
    {
        get
        {
            var temp = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Invalides);
            if (temp == null || temp.Count <= 0)
            {
                return null;
            }

            // Only the first entry of the Invalides queue list counts as the running treatment; an
            // empty or missing list means none.
            return temp[0];
        }
    }

    /// <summary>
    /// 当前是否有治疗中
    /// </summary>
    public bool IsTreatment
    {
        get
        {
            return GetQueueInvalides != null;

        }
    }

    public int TreatCount
    {
        get
        {
            if (IsTreatment)
            {
                // The queue entry's SID is read as the number of soldiers being treated.
                return (int)GetQueueInvalides.SID;
            }
            return 0;
        }
    }

    public void Init()
    {

    }

    /// <summary>
    /// 治疗结束
    /// </summary>
    /// <param name="num">治疗完成的人数</param>
    public void TreatOver(int num)
    {
        ///完成后，相关数据修改
        BarracksModel.Inst.Data.IdleSoldierCount += num;
        // Because UseWoundeCount clamps, a num above the wounded count empties it rather than
        // making it negative.
        Data.UseWoundeCount(num);
        //添加浮动文字，告知当前治疗士兵的数量
        PopViewManager.Instance.ShowFloatView(
            Lang.get("Invalides_Finish",
                        BriefTextPicHandler.GetImgString("Ui/TagIcon/TagIcon2_RGB", "Ui/TagIcon/TagIcon4", "Recruit"),
                        num), 0.5f);

        //刷新数据
        GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM(false);
    }

    public void OpenPanel()
    {
        // A level-0 building gets a not-active notice, but the window still opens.
        if (Data.LV==0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"), 0.5f);
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.InvalidesWindow);
    }

    public List<KeyValuePair<string,string>> GetPromotion(int curLv)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        var temp = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides) as InvalidesData;
        //可存储数量
        var res1 = temp.GetCurrentStorageSoldierMaxNum();
        // The gain is the difference to the next level, which shows as +0 at the top level because
        // of the config clamp.
        var res2 = "+" + (temp.GetNextStorageSoldierMaxNum() - res1);
        list.Add(new KeyValuePair<string, string>((Lang.get("BuildingUpgrade_InvalidesDisplay_1")), string.Format("{0}<color=#7fb05e>{1}</color>", res1, res2)));
        //每批治疗数量
        var res3 = temp.GetCurrentTreatSoldierLimit();
        var res4 = "+" +(temp.GetNextTreatSoldierLimit() - res3);
        list.Add(new KeyValuePair<string, string>((Lang.get("BuildingUpgrade_InvalidesDisplay_2")), string.Format("{0}<color=#7fb05e>{1}</color>", res3, res4)));

        int buildingLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.Invalides);
        if (buildingLv < BuildingManager.Inst.GetBuildingMaxLevel(BuildingSID.Invalides))
        {
            //恢复速度加成
            int res5 = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Invalides, 0);
            int res6 = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Invalides, buildingLv);
            int res7 = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Invalides, buildingLv + 1);
            // Speeds are percentages of the level-0 speed: 100, 120 and 150 give 120% now and +30%
            // at the next level.
            int percent1 = (int)(((float)res6 / (float)res5) * 100);
            int percent2 = (int)(((float)res7 / (float)res5) * 100);



            if (percent1 != percent2)
            {
                string acceleration = Lang.get("Common_RecoverSpeed");
                string speedText = string.Format("{0}%+<color=#7fb05e>{1}%</color>", percent1, percent2 - percent1);
                list.Add(new KeyValuePair<string, string>(acceleration, speedText));
            }
            else
            {
                string acceleration = Lang.get("Common_RecoverSpeed");
                string speedText = string.Format("{0}%", percent1);
                list.Add(new KeyValuePair<string, string>(acceleration, speedText));
            }
        }

        return list;
    }


    /// <summary>
    /// 左按键功能，当有队列不为空时可以点击触发，根据医营情况进行加速
    /// </summary>
    /// <param name="_CallBack"></param>
    public void AfterLeftBtnClick(YoukiaCore.CallBack<bool> _CallBack = null)
    {
        // Each early exit reports false to the callback and returns.
        if (!Inst.IsTreatment)//没有队列的时候
        {
            if (_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }
        var queue = MSGQuequeManager.Inst.GetMSGQueue(Inst.GetQueueInvalides.SID, Inst.GetQueueInvalides.QueueType);
        if (queue == null)
        {
            if (_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }
        //如果是VIP
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.Invalides) && queue.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {

            // A VIP speed-up within the free window only zeroes the queue's NeedTime and reports
            // true; this branch makes no server call and does not call TreatOver.
            queue.NeedTime = 0;
            //立刻完成
            if (_CallBack != null)
            {
                _CallBack(true);
            }

        }
        else
        {
            //收费
            var needrmb = GameUtils.GetTimeAndResChangeRmb(queue.LeftTime);

            // The premium cost comes from the remaining time; if the player can't pay, false is
            // reported.
            if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needrmb))
            {
                if (_CallBack != null)
                {
                    _CallBack(false);
                }
                return;
            }

            //请求服务器治疗
            GameNetBase.getNet<BuildingNet>().BarrackRecruitFinish(32501, 1, (int num, int _CostRmb) =>
            {
                // The amount deducted is the one the server reports, not the local estimate.
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, _CostRmb);
                // TreatOver runs before the queue entry is removed, and the removal looks the
                // entry up again through GetQueueInvalides.
                Inst.TreatOver(num);
                //完成结束队列
                MSGQuequeManager.Inst.RemoveFromMSGQueue(Inst.GetQueueInvalides.SID, Inst.GetQueueInvalides.QueueType);
                //加速成功的回调
                if (_CallBack != null)
                {
                    _CallBack(true);
                }
                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Invalides_Update);
            });
        }



    }

    public override void Dispose()
    {
        base.Dispose();
        // Removing the static handler here stops a disposed instance from reacting to later timer
        // events.
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, queueTimerOver);
        instance = null;
    }
 
}
