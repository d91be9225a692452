/*
 * Tracks which game functions are unlocked for the player. Init indexes the FuncOpenConfig entries
 * by function id, fills the open list by testing each config's requirements, and subscribes to
 * level and queue-change events. Those events later re-run the test and append newly met
 * functions, dispatching OnFunctionUpdate when the list grows. IsOpen and IsOpenBattle read only
 * the cached list, so Init must run first; the getters read one config's fields and fall back to
 * defaults when there is no config.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 功能开启条件（设置）
/// </summary>
public class FunctionModel : ModelBase
{
    public static FunctionModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new FunctionModel();
            }

            return m_Instance;
        }
    }

    private static FunctionModel m_Instance;
    
    // 数据初始化
    public void Init()
    {
        FuncOpenConfig[] configs = ConfigManager.Instance.GetConfigDic<FuncOpenConfig>();
        // Clearing first means a later Init rebuilds the dictionary; if a config id repeats, the
        // last entry wins.
        m_BaseDataDic.Clear();
        for (int i = 0; i < configs.Length; i++)
        {
            m_BaseDataDic[(FUNCTION_ID)configs[i].id] = configs[i];
        }

        InitData();

        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnLvUpdate, OnReceiveUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnReceiveBuildingLvUpdate);
    }

    // 初始化数据
    public void InitData()
    {
        // Recomputes the open list from scratch, unlike CheckFunctionOpen, which only adds to it.
        m_nOpenFunc.Clear();
        FuncOpenConfig[] configs = ConfigManager.Instance.GetConfigDic<FuncOpenConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            if (CheckIsOpen(configs[i]))
            {
                m_nOpenFunc.Add((FUNCTION_ID)configs[i].id);
            }
        }
    }

    /// <summary>
    /// true 已开启
    /// false 未开启
    /// </summary>
    /// <param name="funcId"></param>
    /// <param name="showUnlockDesc">为true时 未开启时弹出解锁条件</param>
    /// <returns></returns>
    public bool IsOpen(FUNCTION_ID funcId,bool showUnlockDesc = false)
    {
        // Reads only the cached list, so a function whose requirements were met after the last
        // refresh still reports closed. With showUnlockDesc set, the config's unlock text, or an
        // empty string when there is no config, is shown as a floating view.
        if (m_nOpenFunc.Contains(funcId))
        {
            return true;
        }

        if (showUnlockDesc)
        {
            PopViewManager.Instance.ShowFloatView(GetUnlockDesc(funcId), 0.5f, 0, false);
        }
        return false;
    }

	// 战斗中使用
    public bool IsOpenBattle(FUNCTION_ID funcId, bool showUnlockDesc = true)
    {
        // Performs the same test as IsOpen but shows the unlock text through ShowFloatView_Alone,
        // and shows it by default.
        if (m_nOpenFunc.Contains(funcId))
	    {
	        return true;
	    }

        if (showUnlockDesc)
        {
            PopViewManager.Instance.ShowFloatView_Alone(GetUnlockDesc(funcId));
        }
        return false;
    }

    // 获取某代等级开启的功能视图信息
    public List<FuncOpenConfig> GetOpenFuncsByUserLv(int userLv)
    {
        List<FuncOpenConfig> openFuncs = new List<FuncOpenConfig>();
        List<FuncOpenConfig> configs = new List<FuncOpenConfig>(m_BaseDataDic.Values);
        for (int i = 0; i < configs.Count; i++)
        {
            // Matches the level exactly, whether or not the function is already open.
            if (configs[i].userLv == userLv)
            {
                openFuncs.Add(configs[i]);
            }
        }
        return openFuncs;
    }

    public List<FuncOpenConfig> GetOpenFuncsByLordmansionLv(int cityLv)
    {
        List<FuncOpenConfig> openFuncs = new List<FuncOpenConfig>();
        List<FuncOpenConfig> configs = new List<FuncOpenConfig>(m_BaseDataDic.Values);
        for (int i = 0; i < configs.Count; i++)
        {
            // Lists only functions that are still closed and unlock at exactly this mansion level.
            if (!m_nOpenFunc.Contains((FUNCTION_ID)configs[i].id) && configs[i].mainCityLv == cityLv)
            {
                openFuncs.Add(configs[i]);
            }
        }
        return openFuncs;
    }

    #region 数据刷新相关

    // 用户信息更新接受广播
    private void OnReceiveUpdate(params object[] objs)
    {
        CheckFunctionOpen();
    }

    /// <summary>
    /// 当有建筑升级时接收通知
    /// </summary>
    /// <param name="args"></param>
    private void OnReceiveBuildingLvUpdate(params object[] args)
    {
        // args[0] must be the queue type and args[1], when present, the building sid as a boxed
        // long; only LordMansion upgrades trigger a recheck.
        MSGQueueType vMQT = (MSGQueueType)args[0];
        if (vMQT == MSGQueueType.BuildingUpgrade)
        {
            if (args.Length >= 2)
            {
                long sid = (long)args[1];
                BuildingSID vTmpBD = (BuildingSID)sid;

                if (vTmpBD == BuildingSID.LordMansion)
                {
                    CheckFunctionOpen();
                }
            }
        }
    }

    // 检测功能开启，必要时进行通知
    private void CheckFunctionOpen()
    {
        // Only closed functions are tested and newly met ones appended, so nothing is removed from
        // the list; comparing the counts decides whether to dispatch OnFunctionUpdate.
        int length = m_nOpenFunc.Count;
        List<FuncOpenConfig> configs = new List<FuncOpenConfig>(m_BaseDataDic.Values);
        for (int i = 0; i < configs.Count; i++)
        {
            if (m_nOpenFunc.Contains((FUNCTION_ID)configs[i].id))
            {
                continue;
            }

            if (CheckIsOpen(configs[i]))
            {  
                m_nOpenFunc.Add((FUNCTION_ID)configs[i].id);
            }
        }

        if (length != m_nOpenFunc.Count)
        {
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFunctionUpdate);
        }
    }

    // 检测功能是否开启
    private bool CheckIsOpen(FuncOpenConfig config)
    {
        // 检测用户等级开启的
        if (config.userLv != 0 && PlayerModel.Inst.Lv < config.userLv)
        {
            // Requirements are checked in turn; each nonzero field must be met, and a zero field
            // is ignored.
            return false;
        }

        // 检测PVE开启的
        if (config.pveId != 0 && LevelModel.Instance != null && !LevelModel.Instance.OnHasPassed(config.pveId))
        {
            // The PVE requirement is skipped when LevelModel has no instance.
            return false;
        }

        // 检测任务开启的
        if (config.taskId != 0 && !TaskSystemModel.Inst.IsTaskFinishByTaskId(config.taskId))
        {
            return false;
        }

        // 检测工会 开启
        if (config.unionLv != 0)
        {
            // A union requirement fails when the player has no union or the union's level is below
            // it.
            if (!SociatySystemModel.Inst.HasSociaty() || (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Level < config.unionLv))
            {
                return false;
            }
        }

        // Example: userLv 10 and mainCityLv 3 with player level 12 and mansion level 2 pass the
        // checks above but fail here.
        if (config.mainCityLv != 0)
        {
            if (BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion) < config.mainCityLv)
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region 数据获取

    public FuncOpenConfig GetConfig(FUNCTION_ID funcId)
    {
        // Returns null for an id with no config; the getters below then fall back to an empty
        // string or 0.
        if (m_BaseDataDic.ContainsKey(funcId))
        {
            return m_BaseDataDic[funcId];
        }
        return null;
    }

    public string GetIcon(FUNCTION_ID funcId)
    {
        FuncOpenConfig config = GetConfig(funcId);
        if (config != null)
        {
            return config.showIcon;
        }
        return "";
    }

    public string GetUnlockDesc(FUNCTION_ID funcId)
    {
        FuncOpenConfig config = GetConfig(funcId);
        if (config != null)
        {
            return config.unlockDesc;
        }
        return "";
    }

    public int GetUserLv(FUNCTION_ID funcId)
    {
        FuncOpenConfig config = GetConfig(funcId);
        if (config != null)
        {
            return config.userLv;
        }
        return 0;
    }

    public long GetPveId(FUNCTION_ID funcId)
    {
        FuncOpenConfig config = GetConfig(funcId);
        if (config != null)
        {
            return config.pveId;
        }
        return 0;
    }

    public long GetTaskId(FUNCTION_ID funcId)
    {
        FuncOpenConfig config = GetConfig(funcId);
        if (config != null)
        {
            return config.taskId;
        }
        return 0;
    }

    public int GetUnionLv(FUNCTION_ID funcId)
    {
        FuncOpenConfig config = GetConfig(funcId);
        if (config != null)
        {
            return config.unionLv;
        }
        return 0;
    }
    
    public int GetMainCityLv(FUNCTION_ID funcId)
    {
        FuncOpenConfig config = GetConfig(funcId);
        if (config != null)
        {
            return config.mainCityLv;
        }
        return 0;
    }
    #endregion

    public override void Dispose()
    {
        base.Dispose();
        // Unsubscribes the handlers added in Init and clears the shared reference, so the next
        // Instance access starts empty until Init runs again.
        m_nOpenFunc.Clear();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnLvUpdate, OnReceiveUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnReceiveBuildingLvUpdate);

        m_Instance = null;
    }

    private Dictionary<FUNCTION_ID, FuncOpenConfig> m_BaseDataDic = new Dictionary<FUNCTION_ID, FuncOpenConfig>();
    // 是否已经开启
    private List<FUNCTION_ID> m_nOpenFunc = new List<FUNCTION_ID>();
}
