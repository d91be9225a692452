/*
 * Singleton that keeps the player's support-request state in three collections: the queues the
 * player has asked help for, the player's own active requests keyed by SID, and other members'
 * requests keyed by SID. Server arrays enter through InitServerData, which rebuilds everything,
 * ParseListenAskNewSupportData, which adds new requests, and ParseListenSupportDataChange, which
 * applies helps or removals. Each of these routes an entry by comparing its asker UID with the
 * player UID. The flag properties dispatch global events only when their value changes.
 * RefreshMainviewOnekey decides the one-key hint from the count of other requests, using
 * GlobalConfig thresholds and a timer. The constructor registers the join and quit handlers, and
 * Dispose removes them and clears the instance so that the next Inst read builds a fresh model.
 */
using YoukiaCore;
using System.Collections.Generic;
using System;
using System.Text;

public class SociatySupportModel
{
  /// <summary>
  /// Created lazily by Inst and set back to null by Dispose.
  /// </summary>
  static SociatySupportModel mInst;
  

  /// <summary>
  /// Helps a single request can receive, read from GlobalConfig 50.
  /// </summary>
  public int TotalCanSupportCount;
  /// <summary>
  /// Amount passed to Speed on the player's queue each time the player receives a help.
  /// </summary>
  public int PerSupportSpeedTime;
  /// <summary>
  /// Backing field of HasOtherSociatySpeed. Writing it directly dispatches no event.
  /// </summary>
  public bool mHasOtherSociatySpeed;


  /// <summary>
  /// The player's own active requests, keyed by SID.
  /// </summary>
  public Dictionary<int, SociatySupportItemData> MySelfSupportDatas = new Dictionary<int, SociatySupportItemData>();
  /// <summary>
  /// Queue types and FunctionSIDs the player has asked help for. Entries are matched by the pair,
  /// not by SID.
  /// </summary>
  public List<SociatySupportItemData> MySelfHasAskedSupportDatas = new List<SociatySupportItemData>();
  /// <summary>
  /// Other members' requests the player can still help, keyed by SID.
  /// </summary>
  public Dictionary<int, SociatySupportItemData> OtherSupportDatas = new Dictionary<int, SociatySupportItemData>(); 

  public static SociatySupportModel Inst
  {
    get
    {
      if(mInst == null)
      {
        mInst = new SociatySupportModel();
      }
      return mInst;
    }
  }

  /// <summary>
  /// int.Parse throws FormatException if GlobalConfig 50 or 51 is not an integer. GlobalConfig 58
  /// and 59 supply the hint threshold and the timer interval.
  /// </summary>
  private SociatySupportModel()
  {
    TotalCanSupportCount = int.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(50).value);
    PerSupportSpeedTime = int.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(51).value);

    Main.Inst.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, JoinSociatySuccess);
    Main.Inst.GlobalEvent.AddEvent(eName.SociatyQuitSuccessfully, QuitSociatySuccess);
    mNeedHintOtherHelpCout = GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(58).value);
    mNeedHintIntervalTime =  GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(59).value);
  }
  public bool HasOtherSociatySpeed
  {
    get { return mHasOtherSociatySpeed; }
    // Dispatches HasOtherSociatySupportChange only on an actual change, so setting the same value
    // again stays silent.
    set
    {
      bool mLastValue = mHasOtherSociatySpeed;
      mHasOtherSociatySpeed = value;
      if (mLastValue != value)
      {
        Main.Inst.GlobalEvent.DispatchEvent(eName.HasOtherSociatySupportChange);
      }
    }
  }

  /// <summary>
  /// Count of other requests at which the hint turns on at once.
  /// </summary>
  int mNeedHintOtherHelpCout;
  /// <summary>
  /// Stops RefreshMainviewOnekey from adding a second timer while one is already registered.
  /// </summary>
  bool mHasAddIntervalTimer;
  int mNeedHintIntervalTime;
  /// <summary>
  /// Latch set once the threshold is reached. While it is set, a drop back below the threshold does
  /// not restart the timer. It is cleared only when the count reaches zero or the player has no
  /// Sociaty.
  /// </summary>
  bool mHasReachCountOneKeyHelp;
  bool mNeedShowMainViewRedOneKey;
  public bool NeedShowMainViewRedOneKey
  {
    get
    {
      return mNeedShowMainViewRedOneKey;
    }
    // Dispatches HasMainViewRedHelpChange only when the value changes.
    set
    {
      bool mLastValue = mNeedShowMainViewRedOneKey;
      mNeedShowMainViewRedOneKey = value;
      if (mLastValue != value)
      {
        Main.Inst.GlobalEvent.DispatchEvent(eName.HasMainViewRedHelpChange);
      }
    }
  }
  /// <summary>
  /// Updates the hint from OtherSupportDatas.Count. As an example, take a threshold of 5. With no
  /// Sociaty or 0 requests, the timer is removed and the flags reset. With 1 to 4 requests and no
  /// latch, a timer is added once, and NeedHintTimer later turns the hint on. With 5 or more, the
  /// hint turns on at once, the latch is set and the timer is removed.
  /// </summary>
  void RefreshMainviewOnekey()
  {

    if (!SociatySystemModel.Inst.HasSociaty())
    {

      TimerManager.RemoveTimer(NeedHintTimer);
      mHasAddIntervalTimer = false;
      NeedShowMainViewRedOneKey = false;
      mHasReachCountOneKeyHelp = false;
      return;
    }

    int mCurrentOtherSociatyHelpCount = OtherSupportDatas.Count;
    if (mCurrentOtherSociatyHelpCount <= 0)
    {
      TimerManager.RemoveTimer(NeedHintTimer);
      mHasAddIntervalTimer = false;
      NeedShowMainViewRedOneKey = false;
      mHasReachCountOneKeyHelp = false;
      return;
    }
    if (0 < mCurrentOtherSociatyHelpCount && mCurrentOtherSociatyHelpCount < mNeedHintOtherHelpCout)
    {
      if (!mHasReachCountOneKeyHelp)
      {
        if (!mHasAddIntervalTimer)
        {
          TimerManager.AddTimer(mNeedHintIntervalTime, NeedHintTimer, true);
          mHasAddIntervalTimer = true;
        }
      }
      // Leaves the current hint value as it is. Only the timer or a later refresh changes it.
      return;
    }
    else if (mCurrentOtherSociatyHelpCount >= mNeedHintOtherHelpCout)
    {
      NeedShowMainViewRedOneKey = true;
      mHasReachCountOneKeyHelp = true;

      TimerManager.RemoveTimer(NeedHintTimer);
      mHasAddIntervalTimer = false;
    }
  }

  /// <summary>
  /// Only ever turns the hint on. Turning it off is left to RefreshMainviewOnekey.
  /// </summary>
  void NeedHintTimer()
  {
    if (OtherSupportDatas.Count > 0)
    {
      NeedShowMainViewRedOneKey = true;
    }
    
  }

  void JoinSociatySuccess(params object[] _Args)
  {
    // Asks SociatySystemNet for the help info with an empty callback.
    GameNetBase.getNet<SociatySystemNet>().GetSociatyHelpInfo(()=>{});
  }

  void QuitSociatySuccess(params object[] _Args)
  {
    // Clears all three collections first, so the refresh below takes one of its reset paths and
    // the hint turns off.
    MySelfHasAskedSupportDatas.Clear();
    MySelfSupportDatas.Clear();
    OtherSupportDatas.Clear();
    RefreshMainviewOnekey();
    HasOtherSociatySpeed = false;
  }

  //初始化服务器过来的帮加速数据
  public void InitServerData(ErlArray _Datas)
  {
    // Rebuilds from scratch. The adds below pass false, so no per-item events fire during the
    // load.
    MySelfHasAskedSupportDatas.Clear();
    MySelfSupportDatas.Clear();
    OtherSupportDatas.Clear();

    // Element 0 lists the player's asked records as [SID, QueueType, FunctionSID].
    ErlArray _MySelfData = _Datas.Value[0] as ErlArray;
    for (int i = 0; i < _MySelfData.Value.Length; i++)
    {
      ErlArray _Element = _MySelfData.Value[i] as ErlArray;
      int _SID = GameUtils.Str2Int(_Element.Value[0].getValueString());

      int _QueueType = GameUtils.Str2Int(_Element.Value[1].getValueString());
      int _FunctionSID = GameUtils.Str2Int(_Element.Value[2].getValueString());

      // Only building upgrades keep their FunctionSID. Other types are stored as -1, which matches
      // the default parameter of MySelfHasAskedSupport.
      if (_QueueType == (int)MSGQueueType.BuildingUpgrade)
      {
        AddMySelfHasAskedSupportData(_SID,  _QueueType, _FunctionSID,false);
      }
      else
      {
        AddMySelfHasAskedSupportData(_SID, _QueueType, -1, false);
      }
      
    }
    // Element 1 lists requests as [SID, asker UID, asker name, QueueType, FunctionSID, CurLvOrNum,
    // HasHelpCount].
    ErlArray _DataOtherPlayerData = _Datas.Value[1] as ErlArray;
    for (int i = 0; i < _DataOtherPlayerData.Value.Length; i++)
    {
      ErlArray _Element = _DataOtherPlayerData.Value[i] as ErlArray;
      int _SID = GameUtils.Str2Int(_Element.Value[0].getValueString());
      string _AskerUID = _Element.Value[1].getValueString();
      string _AskderName = _Element.Value[2].getValueString();
      int _QueueType = GameUtils.Str2Int(_Element.Value[3].getValueString());
      int _FunctionSID = GameUtils.Str2Int(_Element.Value[4].getValueString());
      int _CurLvOrNum = GameUtils.Str2Int(_Element.Value[5].getValueString());
      int _HasHelpCount = GameUtils.Str2Int(_Element.Value[6].getValueString());

      SociatySupportItemData _Data = new SociatySupportItemData();
      _Data.SID = _SID;
      _Data.AskerUID = _AskerUID;
      _Data.AskerName = _AskderName;
      _Data.QueueType = _QueueType;
      _Data.FunctionSID = _FunctionSID;
      _Data.CurLvOrNum = _CurLvOrNum;
      _Data.HasHelpCount = _HasHelpCount;

      if (PlayerModel.Inst.Uid == _AskerUID)
      {
        AddMySelfSupportData(_Data, false);
      }
      else
      {
        AddOtherSupportData(_Data, false);
      }
        
    }

    // AddOtherSupportData sets the flag only when dispatching, so with events off the flag is set
    // here once after the loop.
    if (OtherSupportDatas.Count > 0)
    {
      HasOtherSociatySpeed = true;
    }
    RefreshMainviewOnekey();
  }

  /// <summary>
  /// Matches both the queue type and the FunctionSID. Non-building queues are recorded with -1, so
  /// callers can leave the default.
  /// </summary>
  public bool MySelfHasAskedSupport(int _QueueType,int _FunctionSID = -1)
  {
    for (int i = 0; i < MySelfHasAskedSupportDatas.Count; i++)
    {
      if (MySelfHasAskedSupportDatas[i].QueueType == _QueueType && MySelfHasAskedSupportDatas[i].FunctionSID == _FunctionSID)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Appends without checking for duplicates. Remove drops every match, so a repeated pair is
  /// removed together.
  /// </summary>
  public void AddMySelfHasAskedSupportData(int _SID,int _QueueType, int _FunctionSID,bool _IsDispEvent = true)
  {
    SociatySupportItemData _Data = new SociatySupportItemData();
    _Data.SID = _SID;
    _Data.QueueType = _QueueType;
    _Data.FunctionSID = _FunctionSID;

    MySelfHasAskedSupportDatas.Add(_Data);

    if (_IsDispEvent)
    {
      Main.Inst.GlobalEvent.DispatchEvent(eName.SelfAskSoiciayHelpDataChange, _QueueType, _FunctionSID);
    }
  }

  public void RemoveMySelfHasAskedSupportData(int _QueueType, int _FunctionSID)
  {

    // Walks backwards so that RemoveAt does not shift entries that have not been visited yet. The
    // event after the loop fires even when nothing matched.
    for (int i = MySelfHasAskedSupportDatas.Count - 1; i >= 0; i--)
    {
      if (MySelfHasAskedSupportDatas[i].QueueType == _QueueType && MySelfHasAskedSupportDatas[i].FunctionSID == _FunctionSID)
      {
        MySelfHasAskedSupportDatas.RemoveAt(i);
      }
    }


    Main.Inst.GlobalEvent.DispatchEvent(eName.SelfAskSoiciayHelpDataChange, _QueueType, _FunctionSID);
  }

  public void AddMySelfSupportData(SociatySupportItemData _Data, bool _DispatchEvent = true)
  {
    // Dictionary.Add throws ArgumentException if the SID is already present. The player's own
    // entries are always marked as clicked.
    MySelfSupportDatas.Add(_Data.SID, _Data);
    _Data.HasClicked = true;
    if (_DispatchEvent)
    {
      Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
    }
   
  }

  public void AddOtherSupportData(SociatySupportItemData _Data,bool _DispatchEvent = true)
  {
    // Also throws on a duplicate SID. The flag is raised only in the dispatching path.
    OtherSupportDatas.Add(_Data.SID, _Data);
    if (_DispatchEvent)
    {
      Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
      HasOtherSociatySpeed = true;
    }

  }
  public void SetAllOtherDataClicked()
  {
    foreach (SociatySupportItemData mOtherData in OtherSupportDatas.Values)
    {
      mOtherData.HasClicked = true;
    }
  }

  /// <summary>
  /// Each element uses the same seven-field layout as the second part of InitServerData and fires
  /// its own change event. The hint is recomputed only after another member's request is added.
  /// </summary>
  public void ParseListenAskNewSupportData(ErlArray _Data)
  {
    for (int i = 0; i < _Data.Value.Length; i++)
    {
      ErlArray _Element = _Data.Value[i] as ErlArray;
      int _SID = GameUtils.Str2Int(_Element.Value[0].getValueString());
      string mAskUID = _Element.Value[1].getValueString();
      string mAskUserName = _Element.Value[2].getValueString();
      int _QueueType = GameUtils.Str2Int(_Element.Value[3].getValueString());
      int _FunctionSID = GameUtils.Str2Int(_Element.Value[4].getValueString());
      int _CurLvOrNum = GameUtils.Str2Int(_Element.Value[5].getValueString());
      int _HasHelpCount = GameUtils.Str2Int(_Element.Value[6].getValueString());


      SociatySupportItemData mData = new SociatySupportItemData();
      mData.SID = _SID;
      mData.AskerUID = mAskUID;
      mData.AskerName = mAskUserName;
      mData.QueueType = _QueueType;
      mData.FunctionSID = _FunctionSID;
      mData.CurLvOrNum = _CurLvOrNum;
      mData.HasHelpCount = _HasHelpCount;
      if (PlayerModel.Inst.Uid == mAskUID)
      {
        AddMySelfSupportData(mData);
      }
      else
      {
        AddOtherSupportData(mData);
        RefreshMainviewOnekey();
      }
  
    }
  }

  //监听帮加速次数改变事件
  
  public void ParseListenSupportDataChange(ErlArray _Data)
  {
    // Element 0 is the change type and element 1 the list of affected SIDs. For type 1, elements 2
    // and 3 hold the helper's UID and name.
    int _ChangeType = GameUtils.Str2Int(_Data.Value[0].getValueString());
    ErlArray _Speeds = _Data.Value[1] as ErlArray;

    List<int> mAllSpeedSIDs = new List<int>();
    for (int i = 0; i < _Speeds.Value.Length; i++)
    {
      mAllSpeedSIDs.Add(GameUtils.Str2Int(_Speeds.Value[i].getValueString()));
    }

    // Type 1 means a help was given and type 2 means requests were removed. Own entries are
    // processed first, and they delete their SIDs from the shared list, so the other-entry pass
    // sees only the SIDs left over. Any other type only dispatches the final event.
    switch (_ChangeType)
    {
      case 1:
        string mSpeedUPUID = _Data.Value[2].getValueString();
        string mHelpName= _Data.Value[3].getValueString();
   
        UpdateMySelfSupportDatas(mAllSpeedSIDs, mHelpName);
        UpdataOtherSupportDatas(mAllSpeedSIDs, mSpeedUPUID);
        RefreshMainviewOnekey();
        break;
      case 2:
        RemoveMySelfSupportData(mAllSpeedSIDs);
        RemoveOtherSupportData(mAllSpeedSIDs);
        RefreshMainviewOnekey();
      
        break;
    }

    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
  }

  /// <summary>
  /// Also prunes the SIDs it handled from the caller's list.
  /// </summary>
  void RemoveMySelfSupportData(List<int> _AllSpeedSIDs)
  {
    for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
    {
      if (MySelfSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
      {
        MySelfSupportDatas.Remove(_AllSpeedSIDs[i]);
        _AllSpeedSIDs.RemoveAt(i);
      }
    }
  }

  /// <summary>
  /// Does not prune the list, and lowers the flag when no other requests remain.
  /// </summary>
  public void RemoveOtherSupportData(List<int> _AllSpeedSIDs)
  {
    for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
    {
      if (OtherSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
      {
        OtherSupportDatas.Remove(_AllSpeedSIDs[i]);
      }
    }

    if (OtherSupportDatas.Count <= 0)
    {
      HasOtherSociatySpeed = false;
    }
  }

  /// <summary>
  /// For each SID the player owns, it raises the count, shows a tip and speeds up the matching
  /// queue. The entry is removed when the count equals the limit. For example, with a limit of 10,
  /// a count going from 9 to 10 removes it. The tip runs before the removal, so it can still read
  /// the entry.
  /// </summary>
  void UpdateMySelfSupportDatas(List<int> _AllSpeedSIDs, string _HelperName)
  {
    for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
    {
      if (MySelfSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
      {
        MySelfSupportDatas[_AllSpeedSIDs[i]].HasHelpCount++;
        ShowGetHelpTip(_HelperName,MySelfSupportDatas[_AllSpeedSIDs[i]]);

        MyselfGetSociatyHelpUpdateQueueData(MySelfSupportDatas[_AllSpeedSIDs[i]].QueueType, MySelfSupportDatas[_AllSpeedSIDs[i]].FunctionSID);


        if (MySelfSupportDatas[_AllSpeedSIDs[i]].HasHelpCount == TotalCanSupportCount)
        {
          MySelfSupportDatas.Remove(_AllSpeedSIDs[i]);
        }
        _AllSpeedSIDs.RemoveAt(i);
      }
    }
  }

  /// <summary>
  /// Building upgrades find their queue by FunctionSID. Other types take the first queue of that
  /// type. With NeedTime 600, StartTime 100 and a current time of 400 after Speed, SpendTime is 300
  /// and LeftTime is 300. If 300 is within VipCanFreeSpeedTime, ReachVipCanFreeSpeedTime is
  /// dispatched.
  /// </summary>
  void MyselfGetSociatyHelpUpdateQueueData(int _QueueType,int _FunctionSID)
  {
    if (_QueueType == (int)MSGQueueType.BuildingUpgrade)
    {
      MSGQueueItemData mModel = MSGQuequeManager.Inst.GetMSGQueue(_FunctionSID, MSGQueueType.BuildingUpgrade);
      if (mModel != null)
      {
        mModel.Speed(PerSupportSpeedTime);
        int _CurrentTime = TimeKit.GetSecondTime();
        mModel.SpendTime = _CurrentTime - mModel.StartTime;

        mModel.LeftTime = mModel.NeedTime - mModel.SpendTime;
        if (mModel.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {

          mModel.HasDispatchVipGet = true;
          Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime, mModel.QueueType, mModel.SID,mModel.Arg);
          
        }

        // NeedTime is clamped to 0 only after LeftTime has been computed from it.
        if (mModel.NeedTime < 0)
        {
          mModel.NeedTime = 0;
        }
      }
    }
    else
    {
      List<MSGQueueItemData> mQueue = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType)_QueueType);
      if (mQueue.Count > 0)
      {
        mQueue[0].Speed(PerSupportSpeedTime);
        int _CurrentTime = TimeKit.GetSecondTime();
        mQueue[0].SpendTime = _CurrentTime - mQueue[0].StartTime;

        mQueue[0].LeftTime = mQueue[0].NeedTime - mQueue[0].SpendTime;
        if (mQueue[0].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {

          mQueue[0].HasDispatchVipGet = true;
          Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime, mQueue[0].QueueType, mQueue[0].SID, mQueue[0].Arg);

        }
        if(mQueue[0].NeedTime < 0)
        {
          mQueue[0].NeedTime = 0;
        }
      }
    }

  }

  /// <summary>
  /// Drops an entry when the helper is the current player, since the player has already helped it,
  /// or when the entry has reached the limit.
  /// </summary>
  void UpdataOtherSupportDatas(List<int> _AllSpeedSIDs, string _HelperUID)
  {
    for (int i = _AllSpeedSIDs.Count - 1; i >= 0; i--)
    {
      if (OtherSupportDatas.ContainsKey(_AllSpeedSIDs[i]))
      {
        OtherSupportDatas[_AllSpeedSIDs[i]].HasHelpCount++;
        if(_HelperUID == PlayerModel.Inst.Uid || OtherSupportDatas[_AllSpeedSIDs[i]].HasHelpCount == TotalCanSupportCount)
        {
          OtherSupportDatas.Remove(_AllSpeedSIDs[i]);
        }
      }
    }
    if (OtherSupportDatas.Count <= 0)
    {
      HasOtherSociatySpeed = false;
    }
    
  }

  /// <summary>
  /// Receives the helper's name from UpdateMySelfSupportDatas. Tip5 is used when the entry has just
  /// reached the limit, and Tip4 otherwise.
  /// </summary>
  void ShowGetHelpTip(string _AskerName, SociatySupportItemData _ItemData)
  {
    string _QueueTaskDesc = _ItemData.GetTitleDesc();

    if (_ItemData.HasHelpCount == TotalCanSupportCount)
    {
      PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip5", _AskerName,_QueueTaskDesc), 0.5f, 0f, false);
    }
    else
    {
      PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip4", _AskerName, _QueueTaskDesc), 0.5f, 0f, false);
    }

  }

  public void OnOneKeySpeed()
  {
    // The empty check guarantees at least one SID, so removing the last character of the builder
    // below always has a trailing comma to remove.
    if (OtherSupportDatas.Count == 0)
    {
      PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip6"), 0.5f, 0f, false);
      return;
    }

    // Joins every SID with commas. For example, SIDs 3 and 8 become "3,8" once the trailing comma
    // is removed.
    StringBuilder mStrAllSID = new StringBuilder();
    List<SociatySupportItemData> mSpeedUpDatas = new List<SociatySupportItemData>(OtherSupportDatas.Values);
    for (int i = 0; i < mSpeedUpDatas.Count; i++)
    {
      mStrAllSID.Append(mSpeedUpDatas[i].SID.ToString());
      mStrAllSID.Append(",");
    }
    mStrAllSID.Remove(mStrAllSID.Length - 1, 1);

    // Local state is cleared and the UI is told before the request is sent. The callback passed to
    // SetOherSociatyHelp is empty.
    OtherSupportDatas.Clear();
    RefreshMainviewOnekey();
    if (OtherSupportDatas.Count <= 0)
    {
      HasOtherSociatySpeed = false;
    }

    PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip2"), 0.5f, 0f, false);
    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);

    GameNetBase.getNet<SociatySystemNet>().SetOherSociatyHelp(mStrAllSID.ToString(), ()=>{});
    
  }

  /// <summary>
  /// Clears all state, removes the event handlers and the timer, then drops the instance so that
  /// Inst builds a fresh model.
  /// </summary>
  public void Dispose()
  {
    MySelfHasAskedSupportDatas.Clear();
    MySelfSupportDatas.Clear();
    OtherSupportDatas.Clear();

    Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, JoinSociatySuccess);
    Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyQuitSuccessfully, QuitSociatySuccess);

    TimerManager.RemoveTimer(NeedHintTimer);
    mHasAddIntervalTimer = false;

    mInst = null;
  }

}
