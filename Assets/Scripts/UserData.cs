/*
 * Holds one player's profile: identity, avatar style, union, rank, power and map position. Outside
 * code can only read these values, which change only through UpdateData, UpdateLocalization and
 * UpdateUnionFlag. UpdateData works out Icon and OfficialName at write time, while
 * HalfBodyIconInfo and ChamberlainConfig look up config when they are read.
 */
using UnityEngine;

public class UserData
{
    // 玩家uid
    private string m_Uid;
    public string Uid
    {
        get
        {
            return m_Uid;
        }
    }

    // 玩家名字
    private string m_Name;
    public string Name
    {
        get { return m_Name; }
    }

    // 头像
    private long m_Style;
    public long Style
    {
        get
        {
            return m_Style;
        }
    }

    // 玩家icon
    private string m_Icon;
    public string Icon
    {
        get { return m_Icon; }
    }

    // 半身像模型
    public string[] HalfBodyIconInfo
    {
        // Looked up again on each read from the current Style, so it follows style changes without
        // a cache.
        get { return UserIconModel.Instance.GetConfig(Style).halfBodyIconInfo; }
    }

    // vip信息
    private int m_Vip;
    public int Vip
    {
        get { return m_Vip; }
    }

    // 国家
    private PlayerCountry m_Country;
    public PlayerCountry Country
    {
        get { return m_Country; }
    }

    // 联盟uid
    private string m_UnionUid;
    public string UnionUid
    {
        get { return m_UnionUid; }
    }

    /// <summary>
    /// Starts as an empty string, so UnionName is not null before UpdateData runs.
    /// </summary>
    private string m_UnionName = "";
    public string UnionName
    {
        get { return m_UnionName; }
    }

    // 联盟旗帜
    private int m_UnionFlag;
    public int UnionFlag
    {
        get { return m_UnionFlag; }
    }

    // 战力
    private long m_FightValue;
    public long FightValue
    {
        get { return m_FightValue; }
    }

    // 士兵数量
    private long m_SoldierCount;
    public long SoldierCount
    {
        get { return m_SoldierCount; }
    }

    // 等级
    private int m_Lv;
    public int Lv
    {
        get { return m_Lv; }
    }

    // 侍从数据
    private ChamberlainConfig chamberlainConfig;
    public ChamberlainConfig ChamberlainConfig
    {
        get
        {
            // The cached config is fetched again when it is missing or its id no longer matches
            // Official. For example, once UpdateData moves Official from 2 to 3, the next read
            // loads the config for 3.
            if (chamberlainConfig == null || chamberlainConfig.id != Official)
            {
                chamberlainConfig = MonarchModel.Instance.GetChamberlainConfig(Official);
            }
            return chamberlainConfig;
        }
    }

    // 官爵
    private int m_Official;
    public int Official
    {
        get { return m_Official; }
    }

    // 官爵名字
    private string m_OfficialName;
    public string OfficialName
    {
        get { return m_OfficialName; }
    }

    // 纬度
    private Vector2 m_nLocalization;
    public Vector2 Localization
    {
        get { return m_nLocalization; }
    }

    public UserData() { }

    /// <summary>
    /// Sets only the uid; every other field keeps its default until UpdateData runs.
    /// </summary>
    public UserData(string uid)
    {
        m_Uid = uid;
    }

    /// <summary>
    /// Overwrites every field except the union flag and map position. Parameters that are left out
    /// reset their fields, such as fightValue to 0 and country to None.
    /// </summary>
    public void UpdateData(string uid, string name, int style, int vip, string unionId, string unionName, PlayerCountry country = PlayerCountry.None, long fightValue = 0, int lv = 0, int official = 0, int soldierCount = 0)
    {
        m_Uid = uid;
        m_Name = name;
        m_Style = style;
        m_Icon = UserIconModel.Instance.GetIcon(style);
        m_Vip = vip;
        m_UnionUid = unionId;
        m_UnionName = unionName;
        m_FightValue = fightValue;
        m_Lv = lv;
        m_Country = country;
        m_Official = official;
        m_SoldierCount = soldierCount;
        m_OfficialName = OfficialModel.Instance.GetName(m_Official);
    }

    public void UpdateLocalization(string pos)
    {
        m_nLocalization = MapUtils.StrToUV(pos);
    }

    public void UpdateUnionFlag(int flag)
    {
        m_UnionFlag = flag;
    }

    public bool HasUnion()
    {
        // Only the exact string "0" means no union; any other value, including null before
        // UpdateData runs, returns true.
        return m_UnionUid != "0";
    }
}
