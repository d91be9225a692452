/*
 * Lightweight role record for another player's role. Its config comes from the role config table
 * by sid. Stage, level, soldier counts and star are filled from a server array through
 * InitOtherRoleData and are read-only afterwards except for the current soldier count.
 */
using YoukiaCore;


public class RoleSimpleData : RoleData
{
    /// <summary>
    /// baseConfig is looked up again after the base constructor so it is typed as RoleConfig.
    /// </summary>
    public RoleSimpleData(long sid, string uid = null, int count = 1, int fighting = -1)
        : base(sid, uid, count, -1)
    {
        baseConfig = NewBasdData(sid) as RoleConfig;
    }
    #region 属性
    private int m_stage;
    public int Stage
    {
        get { return m_stage; }
    }
    private int m_star;
    public int Star
    {
        get { return m_star; }
    }


    private int m_Lv = 1;
    public int Lv
    {
        get { return m_Lv; }
    }

    //兵力
    private int m_CurrentSoldierCount;
    public int CurrentSoldierCount
    {
        get { return m_CurrentSoldierCount; }
        set { m_CurrentSoldierCount = value; }
    }
    //兵力
    private int m_maxSoldierCount;
    public int MaxSoldierCount
    {
        get { return m_maxSoldierCount; }
    }
    #endregion


    public RoleConfig baseConfig;

    public override ItemConfig NewBasdData(long sid)
    {
        return ConfigManager.Instance.GetConfigFromDic<RoleConfig>(sid);
    }


    /// <summary>
    /// Reads indices 2 to 6 as stage, level, current soldiers, max soldiers and star; indices 0 and
    /// 1 are not read here. Before this runs, level is 1 and the other values are 0.
    /// </summary>
    public void InitOtherRoleData(ErlArray arr)
    {
        m_stage = GameUtils.Str2Int(arr.Value[2].getValueString());
        m_Lv = GameUtils.Str2Int(arr.Value[3].getValueString());
        CurrentSoldierCount = GameUtils.Str2Int(arr.Value[4].getValueString());
        m_maxSoldierCount = GameUtils.Str2Int(arr.Value[5].getValueString());
        m_star = GameUtils.Str2Int(arr.Value[6].getValueString());
    }
    
}
