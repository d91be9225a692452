/*
 * Holds the building's affairs state: implements left, the active gain's sid, level, start time
 * and attribute list. Init parses the server array by position. When a gain has started, InitData
 * derives its duration from config by building level, adds or updates the message queue entry,
 * refreshes the attributes and requests a recalculation. ImplementGainOf sends a request, and on
 * reply Reset uses up one implement and reruns InitData. A timer-over event for this queue type
 * clears the gain, and the remaining time is read from the queue rather than stored here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 主公府建筑数据
/// </summary>
public class LordMansionItemData:BuildingItemData
{
    /// <summary>
    /// 剩余实施次数
    /// </summary>
    public int LeftImplementCount;
    /// <summary>
    /// 当前增益Sid,优化多余次数判断等操作
    /// </summary>
    public long CurrentIncreaseSid = 0;
    /// <summary>
    /// 当前增益等级
    /// </summary>
    public int CurrentIncreaseLv;
    /// <summary>
    /// 增益开始时间点
    /// </summary>
    public int IncreaseStartTime;
    /// <summary>
    /// 增益需求总时间
    /// </summary>
    public int IncreaseNeedTime;
    /// <summary>
    /// 增益剩余时间
    /// </summary>
    public int IncreaseLeftTime
    {
        get
        {
            // Read from the message queue entry of this type with id 0, which InitData creates or
            // updates.
            return MSGQuequeManager.Inst.GetMsgQueueDataLeftTime(MSGQueueType.InternalAffair, 0L);
        }
    }
    /// <summary>
    /// 属性列表
    /// </summary>
    public List<KeyValuePair<long, int>> AttrIdDic
    {
        get
        {
            return m_AttrIdDic;
        }
    }

    List<KeyValuePair<long, int>> m_AttrIdDic = new List<KeyValuePair<long, int>>();

    /// <summary>
    /// 内务表数据
    /// </summary>
    public List<InternalAffairsConfig> BaseDataList
    {
        get
        {
            return m_nBaseDataList;
        }
    }

    List<InternalAffairsConfig> m_nBaseDataList = new List<InternalAffairsConfig>();

    public LordMansionItemData(long sid)
        : base(sid)
    {
        // Copies all config entries into a new list at construction.
        m_nBaseDataList = new List<InternalAffairsConfig>(ConfigManager.Instance.GetConfigDic<InternalAffairsConfig>());
    }


    protected override void OnLvChange()
    {
        base.OnLvChange();

    }

    /// <summary>
    /// 解析服务器数据
    /// </summary>
    /// <param name="_InternalAffairsData"></param>
    public void Init(ErlArray _InternalAffairsData)
    {
        // Positions: 0 implements left, 1 start time, 2 gain sid, 3 gain level; int.Parse throws
        // on non-integer text.
        LeftImplementCount = int.Parse(_InternalAffairsData.Value[0].getValueString());
        IncreaseStartTime = int.Parse(_InternalAffairsData.Value[1].getValueString());
        CurrentIncreaseSid = int.Parse(_InternalAffairsData.Value[2].getValueString());
       
        //增益开始时间不大于0表示没内务增益
        if (IncreaseStartTime <= 0)
        {
            CurrentIncreaseSid = 0;
        }
        CurrentIncreaseLv = int.Parse(_InternalAffairsData.Value[3].getValueString());



        m_AttrIdDic.Clear();

        // A negative start time still reaches InitData with sid 0, where no config matches, so the
        // duration becomes 0 and the attribute list empty.
        if (IncreaseStartTime != 0)
        {
            InitData();
        }
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, OnRemoveInternalAffair);
    }

    private void OnRemoveInternalAffair(params object[] args)
    {
        // args[0] must be a MSGQueueType; any other queue type is ignored.
        MSGQueueType QueueType = (MSGQueueType)args[0];

        if(QueueType != MSGQueueType.InternalAffair)
        {
            return;
        }

        // Clears the gain and asks for attribute recalculation for this source.
        CurrentIncreaseSid = 0;
        CurrentIncreaseLv = 0;
        m_AttrIdDic.Clear();

        bool bAddAttr = false;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.InternalAffair, bAddAttr);
    }

    /// <summary>
    /// 初始化增益数据
    /// </summary>
    private void InitData()
    {
        int nSecondTime = TimeKit.GetSecondTime();
        IncreaseNeedTime = GetGainKeepTimeOf(CurrentIncreaseSid);

        // Id 0 is the same key IncreaseLeftTime reads; left time starts at the full duration.
        MSGQueueItemData nMSGQueData = new MSGQueueItemData(MSGQueueType.InternalAffair, 0, IncreaseStartTime, IncreaseNeedTime);
        nMSGQueData.LeftTime = IncreaseNeedTime;
        InternalAffairsConfig nInternalAffairsConfig = GetMatchData(CurrentIncreaseSid);
        if (nInternalAffairsConfig != null)
        {
            nMSGQueData.DisplayTitle = nInternalAffairsConfig.Name;
        }

        if (!MSGQuequeManager.Inst.IsInMSGQueue(0, MSGQueueType.InternalAffair))
        {
            MSGQuequeManager.Inst.AddToMSGQueue(nMSGQueData);
        }
        else
        {
            MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.InternalAffair, 0, nMSGQueData);
        }

        // Falls back to an empty list when the building level is 0 or the sid has no config.
        m_AttrIdDic = GetGainOf(CurrentIncreaseSid) ?? new List<KeyValuePair<long, int>>();

        bool bAddAttr = false;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.InternalAffair, bAddAttr);
    }

    /// <summary>
    /// 实施增益消息
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="_CallBack"></param>
    public void ImplementGainOf(long sid, CallBack _CallBack = null)
    {
        GameNetBase.getNet<BuildingNet>().ImplementGain((int)sid, delegate(int _GainStartTime)
        {
            Reset(sid, _GainStartTime);

            PopViewManager.Instance.ShowFloatView(Lang.get("InternalAffair_ImpementSucceed"));

            if (_CallBack != null)
            {
                _CallBack();
            }

        });
    }

    private void Reset(long sid, int _GainStartTime)
    {
        // Runs only after the server reply; the gain level is fixed at the building level of this
        // moment.
        LeftImplementCount--;
        CurrentIncreaseSid = sid;
        CurrentIncreaseLv = LV;
        IncreaseStartTime = _GainStartTime;
        InitData();
    }

    /// <summary>
    /// 是否可以实施
    /// </summary>
    /// <returns></returns>
    public bool IsCanImplement()
    {
        // Returns false only for exactly zero.
        if (LeftImplementCount == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 获取配置数据
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public InternalAffairsConfig GetMatchData(long sid)
    {
        // Sid 0 means no active gain and returns null without a config lookup.
        if (sid == 0)
        {
            return null;
        }
        return ConfigManager.Instance.GetConfigFromDic<InternalAffairsConfig>(sid);
    }

    /// <summary>
    /// 获取实施添加属性
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public List<KeyValuePair<long, int>> GetGainOf(long sid)
    {
        if (LV == 0)
        {
            return null;
        }

        InternalAffairsConfig nConfigData = GetMatchData(sid);
        if (nConfigData == null)
        {
            return null;
        }

        long nBaseId = nConfigData.attr;

        List<KeyValuePair<long, int>> nRetDic = new List<KeyValuePair<long, int>>();

        // One pair: the config's attribute id with 0.
        nRetDic.Add(new KeyValuePair<long, int>(nBaseId, 0));

        return nRetDic;
    }

    /// <summary>
    /// 获取持续时间
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public int GetGainKeepTimeOf(long sid)
    {
        if (LV == 0)
        {
            return 0;
        }

        InternalAffairsConfig nConfigData = GetMatchData(sid);
        if (nConfigData == null)
        {
            return 0;
        }

        // Indexed by level minus one: level 3 reads element 2.
        return nConfigData.IncreaseKeepTime[LV - 1];
    }

    /// <summary>
    /// 获取描述
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public string GetGainEffectDesc(long sid, bool bShowCurrentGain = false)
    {
        InternalAffairsConfig nConfigData = GetMatchData(sid);
        if (nConfigData == null)
        {
            return "";
        }

        // With the flag set and this sid active, the level at implementation is used, otherwise
        // the current level; level minus one goes to GetAttrDesc. Example: implemented at 2,
        // building now 4, gives 1 with the flag and 3 without. The appended duration uses the
        // current level.
        int nAttrLv = 0;
        if (bShowCurrentGain && nConfigData.id == CurrentIncreaseSid)
        {
            nAttrLv = CurrentIncreaseLv;
        }
        else
        {
            nAttrLv = LV;
        }


        List<string> nAttrList = AddAttrModel.Instance.GetAttrDesc(nConfigData.attr, nAttrLv - 1, true, false, true);
        StringBuilder nRetBuilder = new StringBuilder();

        for (int nIndex = 0; nIndex < nAttrList.Count; nIndex++)
        {
            nRetBuilder.Append(nAttrList[nIndex]);
            nRetBuilder.Append(" ");
        }

        int nTime = GetGainKeepTimeOf(sid);
        string nTimeStr = GameUtils.GetTimeChineseDesc(nTime);

        nRetBuilder.Append(Lang.get("InternalAffair_PersistTime", nTimeStr));

        return nRetBuilder.ToString();
    }

    /// <summary>
    /// 最大实施次数
    /// </summary>
    /// <returns></returns>
    public int GetImplelmentMaxCount()
    {
        // Level 0 gives 0; otherwise a global setting parsed to int, the same at every level.
        if (LV == 0)
        {
            return 0;
        }

        return GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Internal_AffairTimes));
      
    }
}
