/*
 * Manages coin-minting runs in buildings. Config rows are loaded once into a dictionary keyed by
 * level, and each active run is an MSGQueueType.Mintage item in MSGQuequeManager keyed by building
 * sid. Starting sends a request, and the reply queues the run with the server's end time and
 * deducts the resource cost locally. Finishing shows the award and removes the queue item, while
 * cancelling goes through a confirmation dialog and the queue manager. A global QueueTimerOver
 * event triggers a float tip and the Mintage_Over event, and the remaining methods compute costs,
 * durations and upgrade tips from each level's ratio and time.
 */
using UnityEngine;
using YoukiaUnity.App;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.Stage;

public class MintageModel : ModelBase
{
    private static MintageModel m_Instance;
    public static MintageModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MintageModel();
            }
            return m_Instance;
        }
    }

    #region 构造
    public MintageModel()
    {
        // Rows with the same level overwrite earlier ones, so the last one wins.
        MintageConfig[] items = ConfigManager.Instance.GetConfigDic<MintageConfig>();
        for (int i = 0; i < items.Length; i++)
        {
            m_BaseDataDic[items[i].level] = items[i];
        }

        // Every queue timer end arrives here, and OnQueueTimerOver keeps only the mintage ones.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
    }

    void OnQueueTimerOver(params object[] args)
    {
        // args[0] must hold an MSGQueueType, or the unboxing cast throws.
        var type = (MSGQueueType)args[0];
        if(type == MSGQueueType.Mintage)
        {
            OnReceiveMintageQueueOver();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // The handler is unregistered before the instance is dropped, so the disposed model stops
        // reacting to queue timers.
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
        m_BaseDataDic.Clear();
        m_Instance = null;
    }
    #endregion

    #region 属性
    public List<MSGQueueItemData> CurMintageDatas
    {
        // Read from the queue manager on every access; nothing is cached here.
        get{ return MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Mintage);}            
    }

    public Dictionary<long, MintageConfig> BaseDataDic
    {
        get{ return m_BaseDataDic;}
    }

    private Dictionary<long, MintageConfig> m_BaseDataDic = new Dictionary<long, MintageConfig>();
    #endregion

    #region 界面
    public void OpenPanel(BuildingSID buildingSid)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MintageView, (long)buildingSid);
    }
    #endregion

    #region 发送消息
    public void SendStartMintage(long buildingSid, int buildLv, int num, MintageType type, YoukiaCore.CallBack back)
    {
        GameNetBase.getNet<BuildingNet>().SendStartMintage(buildingSid, num, type
            , (data) => {
                OnReceiveStarMintage(data, buildingSid, buildLv, num, type, back);
            });
    }

    /**启动铸币*/
    public void OnReceiveStarMintage(ErlArray array, long buildSid, int buildLv, int num, MintageType type, YoukiaCore.CallBack back)
    {
        // Reply layout: element 0 is the end time and element 1 is the queue id.
        int endTime = GameUtils.Str2Int(array.Value[0].getValueString());
        int qid = GameUtils.Str2Int(array.Value[1].getValueString());
        // The run is keyed by the building sid, which IsMintaging and GetMintagingData match
        // against SID.
        MSGQueueItemData itemData = new MSGQueueItemData(MSGQueueType.Mintage, buildSid, endTime, qid);
        itemData.TimeOverDo = () =>
        {
        };
        itemData.FinishIsNeedMove = false;
        // Arg holds the coin amount and the mint type as a two-item object array.
        itemData.Arg = new object[] { num, type };

        MSGQuequeManager.Inst.AddToMSGQueue(itemData);
        PopViewManager.Instance.ShowFloatView(Lang.get("Mintage_Tip_2"));

        //本次铸币所需要的资源
        MintageConfig config = GetConfig(buildLv);
        // The cost uses the config for the buildLv passed by the caller. Example: 15001 coins at
        // ratio 5000 gives 7500.5, which rounds up to a cost of 7501.
        int count = (int)this.GetResNumByCoinNum(num, config);
        ResType resType = this.GetResTypeByMintageType(type);
        // The resource is deducted locally only after the reply arrives and after the run has been
        // queued.
        PlayerModel.Inst.UseCoinResource(resType, count);

        //通知UI
        if (back != null)
        {
            back();
        }
    }

    /**完成铸币*/
    public void SendFinishMintage(long buildingSid, YoukiaCore.CallBack back)
    {
        GameNetBase.getNet<BuildingNet>().SendFinishMintage(buildingSid
            , (data) => {
                OnReceiveFinishMintage(data, buildingSid, back);
            });
    }

    /// <summary>
    /// Shows the award that ParseAward reads from the reply with offset 2, removes the building's
    /// run if it is still queued, then shows a tip and calls back.
    /// </summary>
    public void OnReceiveFinishMintage(ErlArray array, long buildingSid, YoukiaCore.CallBack back)
    {
        //显示奖励
        GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(array, 2));

        //删除队列
        MSGQueueItemData itemData = this.GetMintagingData(buildingSid);
        // Removal happens only if a run for this building is still in the queue.
        if (itemData != null)
        {
            MSGQuequeManager.Inst.RemoveFromMSGQueue(buildingSid, MSGQueueType.Mintage);
        }
        PopViewManager.Instance.ShowFloatView(Lang.get("Mintage_Tip_3"));

        //刷新UI界面
        if (back != null)
        {
            back();
        }
    }
    #endregion

    #region 接收消息
    /// <summary>
    /// The float tip is skipped in the battle scene or while loading, but Mintage_Over is
    /// dispatched in every case.
    /// </summary>
    private void OnReceiveMintageQueueOver()
    {
        //战斗界面不要飘字 加载界面不要飘字
        if(YKApplication.Instance.GetManager<StageManager>().CurSceneType != SceneType.Battle && !LoadingController.IsShowLoading)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Mintage_Tip_6"));
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.Mintage_Over);
    }
    #endregion

    #region 取消铸币
    public void SendCancelMintage(long buildingSid, long endTime, YoukiaCore.CallBack back)
    {
        // The args array order (building sid, then callback) must match the unpacking in
        // ConfirmCancelMintage; endTime goes to the dialog as its last argument.
        PopViewManager.Instance.ShowConfirmView(Lang.get("Mintage_Tip_5"), "", "", ConfirmCancelMintage, new object[] { buildingSid, back }, endTime);
    }

    private void ConfirmCancelMintage(params object[] args)
    {
        // Unboxing needs args[0] to be a boxed long, which holds because SendCancelMintage passes
        // a long.
        long buildingSid = (long)args[0];
        YoukiaCore.CallBack back = args[1] as YoukiaCore.CallBack;

        MSGQuequeManager.Inst.CancleQueue(MSGQueueType.Mintage, buildingSid, -1, () =>
        {
            if (back != null)
            {
                back();
            }
        });
    }
    #endregion

    #region 铸币规则
    /**
     * 计算公式（铸币数量）=向上取整（铸币数量×当前等级铸币比例)
     * 铸币数量：银币数量
     * 当前等级：玩家当前铸币厂等级
     * 铸币比例：【铸币表（Gui.bytes）】ratio，需要除以10000(万分比）
     * 示例：(铸币数量＝15000)×(逻辑1级兑换比率＝5000÷10000 即50%）＝向上取整7500木材
    */
    public double GetResNumByCoinNum(double coin, MintageConfig config)
    {
        // The product of coin and ratio is scaled by 0.0001 because ratio is in ten-thousandths,
        // then rounded up.
        return System.Math.Ceiling(GameUtils.DoubleMul(coin * config.ratio, 0.0001));
    }

    /**
     *100/（当前等级-1级铸币时间）=0.2整（逻辑1级基础系数）
     *15000*0.2Q=3000
     *0.2W≈57600秒
     *计算公式：铸币数量*xQ=ceiling(ceiling(铸币数额*当前等级铸币时间)*（1－提升百分比))
    */
    public double GetNeedTimeByCoinNum(double coin, MintageConfig config, BuildingSID sid)
    {
        // Duration is the level time after the shadow speed-up, times the coin count, scaled by
        // 0.0001 and rounded up. Example: a time of 67 with 15000 coins gives 100.5, so 101.
        double timeAfterSpeedByOthers = this.GetTimeAfterSpeedByOthers(sid, config);
        double temp = GameUtils.DoubleMul(coin, timeAfterSpeedByOthers);
        double temp2 = GameUtils.DoubleMul(temp, 0.0001);
        return System.Math.Ceiling(temp2);
    }

    /* 铸造时间的计算 做了变动
     * 铸造基础时长 = 铸币表配置中铸造所需时间，可查看文档《铸币表》
     * 最终铸币时长(小时) = 向上取整 基础铸造时间/（1+影子建筑同类型铸造加速提升百分比） 
     */
    private double GetTimeAfterSpeedByOthers(BuildingSID sid, MintageConfig config)
    {
        BuildingItemData itemData = BuildingManager.Inst.GetMatchBuildingModel(sid);
        double percentByShadow = itemData.GetLinkRoleAddSpeedPercent();
        // Example: time 100 with a 0.5 bonus gives 66.67, which rounds up to 67; a bonus of 0
        // leaves the time unchanged.
        return System.Math.Ceiling(config.time / (1 + percentByShadow));
    }
    #endregion

    #region 管理铸币队列
    /*是否在铸币中*/
    public bool IsMintaging(long buildingSid)
    {
        List<MSGQueueItemData> curMintages = this.CurMintageDatas;
        for (int i = 0; i < curMintages.Count; i++)
        {
            if (curMintages[i].SID == buildingSid)
            {
                return true;
            }
        }
        return false;
    }

    /*获取铸币数据*/
    public MSGQueueItemData GetMintagingData(long buildingSid)
    {
        // Returns the first queued run whose SID equals the building sid, or null.
        List<MSGQueueItemData> curMintages = this.CurMintageDatas;
        for (int i = 0; i < curMintages.Count; i++)
        {
            if (curMintages[i].SID == buildingSid)
            {
                return curMintages[i];
            }
        }
        return null;
    }
    #endregion

    #region 取策划表中数据
    public MintageConfig GetConfig(int level)
    {
        // A missing level gives null, which GetTime and GetRatio turn into 0.
        if (m_BaseDataDic.ContainsKey(level))
        {
            return m_BaseDataDic[level];
        }
        return null;
    }

    public int GetTime(int level)
    {
        // Levels of zero or below are read as level 1, which lets GetPromotion get the base time
        // with GetTime(0).
        level = level <= 0 ? 1 : level;
        MintageConfig config = this.GetConfig(level);
        if (config != null)
        {
            return config.time;
        }
        return 0;
    }

    public int GetRatio(int level)
    {
        level = level <= 0 ? 1 : level;
        MintageConfig config = this.GetConfig(level);
        if (config != null)
        {
            return config.ratio;
        }
        return 0;
    }

    /**铸币类型转换成资源类型*/
    public ResType GetResTypeByMintageType(MintageType type)
    {
        //铸币覆盖Q_WOOD + Q_FORAGE + Q_MINERAL + Q_IRON
        if (type == MintageType.Forage)
        {
            return ResType.Res_Forage;
        }
        else if (type == MintageType.Iron)
        {
            return ResType.Res_Iron;
        }
        else if (type == MintageType.Mineral)
        {
            return ResType.Res_Mineral;
        }
        else if (type == MintageType.Wood)
        {
            return ResType.Res_Wood;
        }
        // Any type other than the four listed maps to ResType.Null.
        return ResType.Null;
    }
    #endregion

    #region 通用判断
    public bool CheckEnableMintage(MintageType type, int ratio)
    {
        ResType resType = GetResTypeByMintageType(type);
        int ownCount = (int)PlayerModel.Inst.GetCoinCount(resType);
        // Number of coins the owned resource can mint: ceil(owned / ratio * 10000). Example: 1
        // unit at ratio 5000 gives 2, so any positive amount passes and 0 fails.
        int num = Mathf.CeilToInt((float)ownCount / (float)ratio * 10000);
        if (num > 0)
        {
            return true;
        }
        return false;
    }

    public bool CheckIsFinishState(long sid)
    {
        MSGQueueItemData itemdata = this.GetMintagingData(sid);
        if (itemdata == null)
        {
            return false;
        }

        // Finished means the run still exists with no time left; CheckIsMintagingState is the
        // exact opposite for an existing run, and both return false when there is no run.
        if (itemdata.LeftTime <= 0)
        {
            return true;
        }
        return false;
    }

    public bool CheckIsMintagingState(long sid)
    {
        MSGQueueItemData itemdata = this.GetMintagingData(sid);
        if (itemdata == null)
        {
            return false;
        }

        if (itemdata.LeftTime > 0)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Tip提示
    /**某些类型的建筑模块升级需要显示提升的文案*/
    public List<KeyValuePair<string, string>> GetPromotion(BuildingSID sid)
    {
        List<KeyValuePair<string, string>> tipList = new List<KeyValuePair<string, string>>();
        BuildingItemData itemData = BuildingManager.Inst.GetMatchBuildingModel(sid);
        int curLevel = itemData.LV;
        int nextLevel = itemData.GetMaxLV();
        // No tips are added at max level, so the list stays empty.
        if (curLevel < nextLevel)
        {
            //铸币时间
            int timeBase = this.GetTime(0);
            int timeCur = this.GetTime(curLevel);
            int timeNext = this.GetTime(curLevel + 1);
            // Speed percent is the base time over the level time, truncated. Example: base 100,
            // current 80 and next 50 give 125 and 200, shown as "125%+75%".
            int timeCurPercent = (int)(((float)timeBase / (float)timeCur) * 100.0f);
            int timeNextPercent = (int)(((float)timeBase / (float)timeNext) * 100.0f);
            if (timeCurPercent != timeNextPercent)
            {
                string timeKey = Lang.get("Common_MintageSpeed");
                string timeTip = string.Format("{0}%+<color=#7fb05e>{1}%</color>", timeCurPercent, timeNextPercent - timeCurPercent);//7fb05e为绿色
                tipList.Add(new KeyValuePair<string, string>(timeKey, timeTip));
            }
            else
            {
                string timeKey = Lang.get("Common_MintageSpeed");
                string timeTip = string.Format("{0}%", timeCurPercent);
                tipList.Add(new KeyValuePair<string, string>(timeKey, timeTip));
            }

            //铸币比率
            float ratioCur = this.GetRatio(curLevel) / 10000.0f;
            float ratioNext = this.GetRatio(curLevel + 1) / 10000.0f;
            // Ratios are shown as fractions of 10000, so 5000 and 6000 show as "0.5:1→0.6:1";
            // equal ratios show only the current value.
            if (ratioCur != ratioNext)
            {
                string ratioKey = Lang.get("Common_MintageRatio");
                string ratioTip = string.Format("{0}:1→<color=#7fb05e>{1}:1</color>", ratioCur, ratioNext);//7fb05e为绿色
                tipList.Add(new KeyValuePair<string, string>(ratioKey, ratioTip));
            }
            //铸币比率
            else
            {
                string ratioKey = Lang.get("Common_MintageRatio");
                string ratioTip = string.Format("{0}:1", ratioCur);
                tipList.Add(new KeyValuePair<string, string>(ratioKey, ratioTip));
            }
        }
        return tipList;
    }
    #endregion
}
