/*
 * Keeps the player's sociaty alliance state on the client as a resettable singleton. This covers
 * whether an ally exists, is in cooldown or is absent, plus the ally's details, the ally member
 * uids, received invites and search results. InitAllyData unpacks a three-part server reply into
 * this state and hands the invites to InitInviteList, and ChangeAllyMember applies later
 * single-member additions or removals. The cooldown is stored as a start timestamp.
 * AllyTimeCountDown turns it into remaining seconds and drops the state to No once that reaches
 * zero.
 */
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;

public class SociatyAllyData
{
    public string Name;
    public string PresidentName;
    public string Uid = "0";
    public int Icon = 111;
    public int level;
    public int Rank;
    public int memberCount;
    public int memberMaxCount;
    public int CityNumber;
    public int PowerNum;
}

public class SociatyInviteData
{
    public string SociatyName = "";
    public int SociatyLevel;
    public int SociatyPower;
    public string Uid;
    public long Time;
}

public class SociatySearchData
{
    public string SociatyName = "";
    public int SociatyLevel;
    public int SociatyPower;
    public string SociatyPresidentName = "";
    public string Uid;
    public long State;
}

public class AllySociatyMemberData
{
    public AllySociatyMemberData(string _uid)
    {
        Uid = _uid;
    }

    public string Uid;
}

public class SociatyAllyModel : ModelBase
{
    public enum EAllyState
    {
        /// <summary>
        /// The values are No = 0, Have = 1 and Time = 2. InitAllyData compares the reply's first
        /// value with 1 to detect Have.
        /// </summary>
        No,
        Have,
        Time,
    }

    static SociatyAllyModel m_Instance;

    public static SociatyAllyModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SociatyAllyModel();
            }
            return m_Instance;
        }
    }

    EAllyState m_AllyState;

    public EAllyState AllyState
    {
        get { return m_AllyState; }
        set { m_AllyState = value; }
    }

    SociatyAllyData m_AllyData = new SociatyAllyData();

    public SociatyAllyData AllyData
    {
        get { return m_AllyData; }
        set { m_AllyData = value; }
    }

    List<SociatyInviteData> m_AllyInviteList = new List<SociatyInviteData>();
    List<SociatySearchData> m_SearchDataList = new List<SociatySearchData>();

    public List<SociatySearchData> SearchDataList
    {
        get { return m_SearchDataList; }
        set { m_SearchDataList = value; }
    }

    int m_AllyTimeCountDown;

    public int AllyTimeCountDown
    {
        get
        {
            // m_AllyTimeCountDown holds a start timestamp, and remaining = GlobalConfig 63 value −
            // (now − start). With start 1000, now 1300 and a value of 600, it returns 300; at now
            // 1700 it returns −100 and, as a side effect of reading, sets the state to No.
            int cd = TimeKit.GetSecondTime() - m_AllyTimeCountDown;
            cd = GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(63).value) - cd;
            if (cd <= 0)
            {
                Instance.AllyState = EAllyState.No;
            }
            return cd;
            
            
        }
        // Expects a start timestamp in seconds, as InitAllyData passes, not a remaining time.
        set { m_AllyTimeCountDown = value; }
    }

    List<AllySociatyMemberData> m_AllySociatyMemberList = new List<AllySociatyMemberData>();

    public List<AllySociatyMemberData> AllySociatyMemberList
    {
        get { return m_AllySociatyMemberList; }
    }

    public List<SociatyInviteData> AllyInviteList
    {
        get { return m_AllyInviteList; }
        set { m_AllyInviteList = value; }
    }

    public void InitAllyData(ErlArray _arr)
    {
        // An empty reply changes nothing; any other reply must have three parts: info, member uids
        // and invites.
        if (_arr.Value.Length == 0)
        {
            return;
        }
        ErlArray enu = _arr.Value[0] as ErlArray;
        ErlArray array1 = _arr.Value[1] as ErlArray;
        ErlArray array2 = _arr.Value[2] as ErlArray;

        if (enu.Value.Length != 0)   //信息
        {
            // Recreated here because an earlier no-ally reply sets AllyData to null.
            if (Instance.AllyData == null)
            {
                Instance.AllyData = new SociatyAllyData();
            }
            // Element 0 serves as both flag and timestamp: 1 means an ally exists, while any other
            // value is the cooldown start time, with 0 meaning no cooldown.
            if (int.Parse(enu.Value[0].getValueString()) == ((int)EAllyState.Have))
            {
                Instance.AllyState = EAllyState.Have;
                Instance.AllyData.Uid = enu.Value[1].getValueString();
                Instance.AllyData.Name = enu.Value[2].getValueString();
                Instance.AllyData.Icon = int.Parse(enu.Value[3].getValueString());
               
                //军团信息中  有没有加入联盟  只有官方长才能看到。
                if (SociatySystemModel.Inst.MySelf != null && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
                {
                    Instance.AllyData.PresidentName = enu.Value[4].getValueString();
                    Instance.AllyData.level = int.Parse(enu.Value[5].getValueString());
                    Instance.AllyData.CityNumber = int.Parse(enu.Value[6].getValueString());
                    Instance.AllyData.memberCount = int.Parse(enu.Value[7].getValueString());
                    Instance.AllyData.PowerNum = int.Parse(enu.Value[8].getValueString());
                    Instance.AllyData.Rank = int.Parse(enu.Value[9].getValueString());
                    // The maximum member count is derived from the ally's level rather than sent.
                    Instance.AllyData.memberMaxCount = SociatySystemModel.GetMaxMemberCount(Instance.AllyData.level); 
                }
            }
            else
            {
                int cd = TimeKit.GetSecondTime() - int.Parse(enu.Value[0].getValueString());
                // No applies when elapsed time exceeds the GlobalConfig 63 value or the start is
                // 0; otherwise the state is Time and the start is stored for AllyTimeCountDown.
                if (cd > GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(63).value) || int.Parse(enu.Value[0].getValueString()) == 0)
                {
                    Instance.AllyState = EAllyState.No;
                }
                else
                {
                    Instance.AllyState = EAllyState.Time;
                    Instance.AllyTimeCountDown = int.Parse(enu.Value[0].getValueString());
                }
                // After this, AllyData is null, so readers must handle null until a later Have
                // reply rebuilds it.
                Instance.AllyData = null;
                Instance.AllyInviteList.Clear();
                Instance.m_AllySociatyMemberList.Clear();
            }
        }
        if (array1.Value.Length != 0)    //成员信息
        {
            // The list is replaced only when this part has members; an empty part keeps the
            // current list unless the no-ally branch above just cleared it.
            m_AllySociatyMemberList.Clear();
            for (int i = 0; i < array1.Value.Length; i++)
            {
                m_AllySociatyMemberList.Add(new AllySociatyMemberData(array1.Value[i].getValueString()));
            }
        }
        
        // Invites are rebuilt from the third part every time, even when it is empty.
        InitInviteList(array2);
    }

    public void ChangeAllyMember(string uid, bool bo)
    {
        if (bo)
        {
            // Adds without checking for an existing entry, so the same uid can appear twice; the
            // removal branch drops every copy.
            m_AllySociatyMemberList.Add(new AllySociatyMemberData(uid));
        }
        else
        {
            // Iterates backward so that removing an entry does not skip the one after it.
            for (int i = m_AllySociatyMemberList.Count - 1; i >= 0; i--)
            {
                if (m_AllySociatyMemberList[i].Uid == uid)
                {
                    m_AllySociatyMemberList.Remove(m_AllySociatyMemberList[i]);
                }
            }
        }
    }
    /// <summary>
    /// 收到的邀请
    /// </summary>
    public void InitInviteList(ErlArray arr)
    {
        // Each invite is a five-value array of uid, name, level, power and time. Time uses
        // long.Parse, which throws on non-numeric text, while level and power go through Str2Int.
        Instance.AllyInviteList.Clear();
        for (int i = 0; i < arr.Value.Length; i++)
        {
            ErlArray data = arr.Value[i] as ErlArray;
            SociatyInviteData temp = new SociatyInviteData();
            temp.Uid = data.Value[0].getValueString();
            temp.SociatyName = data.Value[1].getValueString();
            temp.SociatyLevel  = GameUtils.Str2Int(data.Value[2].getValueString());
            temp.SociatyPower = GameUtils.Str2Int(data.Value[3].getValueString());
            temp.Time = long.Parse(data.Value[4].getValueString());
            Instance.AllyInviteList.Add(temp);
        }
        // Sorted newest first, with ties broken by higher power and then higher level. ToList
        // assigns a new list, so references taken before this call keep the unsorted contents.
        Instance.AllyInviteList = Instance.AllyInviteList.OrderByDescending(v => v.Time).ThenByDescending(v => v.SociatyPower).ThenByDescending(v => v.SociatyLevel).ToList();
    }

    public bool IsMember(string _uid)
    {
        for (int i = m_AllySociatyMemberList.Count - 1; i >= 0; i--)
        {
            if (m_AllySociatyMemberList[i].Uid == _uid)
            {
                return true;
            }
        }
        return false;
    }
    public override void Dispose()
    {
        base.Dispose();
        // Lets the next Instance access start with empty alliance state.
        m_Instance = null;
    }
}
