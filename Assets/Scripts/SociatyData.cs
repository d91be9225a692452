/*
 * Holds one sociaty's client-side state: identity, experience and level, members, applicants,
 * logs, technology, occupied and warring cities, and building-unlock tables. Server tuples
 * (ErlArray) are read by position in ParseBaseData, ParseOtherData, UpdateSociatyLog, InitTecData
 * and InitCityData. Many getters recompute from SociatySystemConfig rows on every read, keyed by
 * the Level derived from experience. Changes to the applicant and city lists dispatch global
 * events so UI, fighting-city views and attribute recalculation can follow. Static helpers build
 * flag images from a packed three-digit icon and format log lines as text, "$", then time; Quit
 * puts most fields back to their defaults.
 */
using UnityEngine;
using System;
using YoukiaCore;
using YoukiaUnity.App;
using DG.Tweening;
using YoukiaUnity;
using System.Collections.Generic;
using YoukiaUnity.GUI.AorUI.Core;

public class SociatyData
{
    /// <summary>
    /// Quit puts this "0" back, and cityCount compares it with the uid of the player's own sociaty.
    /// </summary>
    public string Uid = "0";
    /// <summary>
    /// Packed icon code read digit by digit in GetIconPath: hundreds pick the base layer, tens the
    /// figure, ones the top layer. Quit restores 111.
    /// </summary>
    public int Icon = 111;
    public string Name;
    /// <summary>
    /// Raw total experience. Level is derived from it, and the Exp setter clamps it at max level;
    /// ParseBaseData writes it directly without the clamp.
    /// </summary>
    private int m_Exp;
    /// <summary>
    /// Read by Level only while m_Exp is 0, which is the case for sociaties filled by
    /// ParseOtherData and after Quit.
    /// </summary>
    private int m_level;
    public int Rank;
    public string masterUid;
    public string masterName;
    public string privateNotice = "";//内部公告
    public string publicNotice = "";//外部公告
    public List<SociatyMemberData> MemberList = new List<SociatyMemberData>();
    /// <summary>
    /// Kept private so every change goes through the Add/Remove/Clear methods below, each of which
    /// dispatches SociatySystem_UntreatedApply.
    /// </summary>
    private List<SociatyMemberData> m_ApplyList = new List<SociatyMemberData>();//军团申请列表
    public List<SociatyMemberData> RecomendInvitationList = new List<SociatyMemberData>();
    private int _memberCount = 0;
    /// <summary>
    /// Returns MemberList.Count when the list has entries and stores it in the backing field;
    /// otherwise returns the last assigned value. Example: set to 25 with an empty list gives 25,
    /// and once 30 members are loaded it gives 30 and keeps 30 as the backing value.
    /// </summary>
    public int memberCount
    {
        get
        {
            if (MemberList.Count > 0)
            {
                _memberCount = MemberList.Count;
            }
            return _memberCount;
        }
        set { _memberCount = value; }
    }

    private int mCityCount = 0;
    /// <summary>
    /// For the player's own sociaty this is the live size of m_OccupatedCitySidList; for any other
    /// sociaty it is the value assigned in ParseOtherData, so the setter only affects that second
    /// path.
    /// </summary>
    public int cityCount
    {
        get 
        {
            if (SociatySystemModel.Inst.HasSociaty() && this.Uid == SociatySystemModel.Inst.GetMySociatyUid())
            {
                return m_OccupatedCitySidList.Count;
            }
            return mCityCount; 
        }
        set
        {
            mCityCount = value;
        }
    }

    /// <summary>
    /// Looked up again on every read using the Level derived at that moment, so it follows
    /// experience changes without being refreshed.
    /// </summary>
    public SociatySystemConfig config
    {
        get
        {
            return ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(Level);
        }
    }
    /// <summary>
    /// Hands out the same dictionary instance as m_strLogList, so clearing it in Quit also empties
    /// every log list.
    /// </summary>
    public Dictionary<SociatyLogType, List<string>> LogInfoDic
    {
        get
        {
            return m_strLogList;
        }
    }
    
    public int State = 0;//状态 0：未被占领 1：进攻状态 2：防守状态
    public int GetPositionAwardCount = 0;//是否领取过官位奖励 0：没有领取过  1：已经领取过
    private bool PositiveQuit = false;//判断是否是主动退出军团
    /// <summary>
    /// Unix seconds recorded by Quit; JoinCDTime reads this field from MySociatyData, not from
    /// whichever instance is asked.
    /// </summary>
    public long QuitTime = 0;
    /// <summary>
    /// Measured against ContributiontTimesMax by RemainContributionTimes and CanContribute.
    /// </summary>
    public int ContributiontTimes;

    public List<SociatyTecData> SociatyTecDataList = new List<SociatyTecData>();

    /// <summary>
    /// Filled from the map model by InitMySociatyTown and by AddCityData; a city's sid is removed
    /// from the fighting list whenever it is added here.
    /// </summary>
    public List<SociatyCityData> m_OccupatedCitySidList = new List<SociatyCityData>();//已拥有的城池sid
    /// <summary>
    /// Each entry's FightType is 0 when the city is also in the occupied list and 1 otherwise, as
    /// set in AddFightingCityData.
    /// </summary>
    public List<SociatyCityData> m_BelligerencyCitySidList = new List<SociatyCityData>();//交战中的城池sid
    public int RemainGiveUpCityCount = 1;

    /// <summary>
    /// Upper bound for daily-style contribution counting; RemainContributionTimes subtracts from it
    /// and CanContribute compares with it.
    /// </summary>
    public readonly int ContributiontTimesMax = 20;
    public readonly int ContributiontCD = 20;
    /// <summary>
    /// Rebuilt from key/count pairs in ParseBaseData on every parse.
    /// </summary>
    public Dictionary<int, int> ContributionTimesDic = new Dictionary<int, int>();
    /// <summary>
    /// Cooldown length in seconds: 1800 when the player's own QuitTime falls within 3 days (259200
    /// s) of ServerStartTime, otherwise 86400. Example: quitting 100000 s after server start gives
    /// 1800; quitting 300000 s after gives 86400. A quit time before server start also gives 1800,
    /// because the difference is negative.
    /// </summary>
    public Int64 JoinCDTime
    {
        get
        {
            long quitSec = SociatySystemModel.Inst.MySociatyData.QuitTime;
            long serverStartSec = CommonModel.Inst.ServerStartTime;           
            long dTime = quitSec - serverStartSec;
            bool threeDayFlag = dTime <= 3 * (24 * 3600);
            if (threeDayFlag)
            {
                return 1800L;
            }
            return 24 * 3600L;
        }
    }
    /// <summary>
    /// True while fewer than or exactly 259200 seconds have passed between ServerStartTime and the
    /// current time.
    /// </summary>
    public bool OpenServerThreeDay
    {
        get
        {
            long nowSec = TimeKit.GetSecondTime();
            long serverStartSec = CommonModel.Inst.ServerStartTime;
            long dTime = nowSec - serverStartSec;
            return dTime <= 3 * (24 * 3600);
        }
    }
    /// <summary>
    /// Plain difference, so it becomes negative if ContributiontTimes ever exceeds the maximum.
    /// </summary>
    public int RemainContributionTimes
    {
        get
        {
            return ContributiontTimesMax - ContributiontTimes;
        }
    }
    public bool CanContribute
    {
        get
        {           
            if (ContributiontTimes < ContributiontTimesMax)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Takes the per-level base limit from config and passes it through attribute bonuses of type
    /// Sociaty_Occupy_City_Num; the result is truncated to int.
    /// </summary>
    public int MaxCityCount
    {
        get
        {
            return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(config.MaxCityCount,
                AddAttrType.Sociaty_Occupy_City_Num);
        }
    }

    /// <summary>
    /// Derives the level from total experience: it starts at 1 and adds one for each config row, in
    /// array order, whose exp is not above m_Exp, stopping at the first row above it. Example: row
    /// exps 100, 300, 600, 1000 with m_Exp 350 pass the first two rows and stop at 600, giving 3.
    /// The setter writes only m_level, which is used while m_Exp is 0.
    /// </summary>
    public int Level
    {
        get
        {
            int lv = 1;
            // With zero experience the stored level is used, and a stored 0 is replaced by 1 so
            // the level is never below 1.
            if(m_Exp.Equals(0))
            {
                if(m_level.Equals(0))
                {
                    m_level = lv;
                }
                return m_level;
            }
            SociatySystemConfig[] array = ConfigManager.Instance.GetConfigDic<SociatySystemConfig>();
            for (int index = 0; index < array.Length; index++)
            {
                if(m_Exp < array[index].exp)
                {
                    break;
                }
                lv ++;
            }
            // Caps the result at the number of rows. Example: with four rows and m_Exp 5000 the
            // loop would reach 5, and this returns 4.
            if (lv >= array.Length)
            {
                lv = array.Length;
            }
            return lv;
        }
        set
        {
            m_level = value;
        }
    }
    /// <summary>
    /// -1 marks that GetUnlockSocBuildingLv has not computed its cached level yet.
    /// </summary>
    private int unlockSocBuildingLv = -1;

    /// <summary>
    /// Stores the new total and then, if the level derived from it has reached MaxLevel, replaces
    /// it with the exp of the config keyed by row count minus one. Experience beyond the top
    /// threshold is therefore not kept through this setter.
    /// </summary>
    public int Exp
    {
        get
        {
            return m_Exp;
        }
        set
        {
            m_Exp = value;
            SociatySystemConfig[] array = ConfigManager.Instance.GetConfigDic<SociatySystemConfig>();

            if (IsMaxLevel)
            {
                m_Exp = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>((long)(array.Length - 1)).exp;
            }
        }
    }

    /// <summary>
    /// Experience gained inside the current level. At level 1 the whole total is returned;
    /// otherwise the threshold config(lv-1).exp is subtracted. Example: level 3 with config(2).exp
    /// 300 and m_Exp 350 returns 50.
    /// </summary>
    public int CurrentLvExp
    {
        get
        {
            SociatySystemConfig currConfig = null;
            int lv = Level;
            if (lv.Equals(1))
            {
                return m_Exp;
            }
            int exp = 0;
            currConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv-1);
            
            // At max level the getter itself overwrites m_Exp with the previous threshold and
            // returns it, so reading this property changes state.
            if (IsMaxLevel)
            {
                m_Exp = currConfig.exp;
                return m_Exp;
            }
            exp = m_Exp - currConfig.exp;
            return exp;
        }
    }

    /// <summary>
    /// Size of the current level's experience span, to be used with CurrentLvExp. Level 1 returns
    /// config(1).exp; higher levels return config(lv).exp - config(lv-1).exp. Example:
    /// config(2).exp 300 and config(3).exp 600 at level 3 give 300, so 50 / 300 is the progress.
    /// </summary>
    public int NextExp
    {
        get
        {
            int lv = Level;
            if (lv.Equals(1))
            {
                return ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv).exp;
            }
            SociatySystemConfig config = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv -1);
            // At max level both this and CurrentLvExp return config(lv-1).exp, so the ratio
            // between them is 1.
            if (IsMaxLevel)
            {
                return config.exp;
            }
            SociatySystemConfig nextConfig = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(lv);
            return nextConfig.exp - config.exp;
        }
    }
    /// <summary>
    /// Uses the level derived at this moment, so an Exp assignment can change it immediately.
    /// </summary>
    public bool IsMaxLevel
    {
        get{ return Level >= MaxLevel; }
    }
    /// <summary>
    /// Row count of SociatySystemConfig, read once on first use and kept for the lifetime of the
    /// instance.
    /// </summary>
    private int maxLevel = -1;
    public int MaxLevel
    {
        get
        {
            if (maxLevel == -1)
            {
                maxLevel =  ConfigManager.Instance.GetConfigDic<SociatySystemConfig>().Length;
            }
            return maxLevel;
        }
    }
    /// <summary>
    /// Member cap from the config of the current derived level.
    /// </summary>
    public int MaxMemberCount
    {
        get
        {
            SociatySystemConfig config = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(Level);
            return config.maxMember;
        }
    }
    /// <summary>
    /// Compares the loaded MemberList rather than memberCount, so a sociaty whose members are not
    /// loaded never reports as full here.
    /// </summary>
    public bool IsFullOfMember
    {
        get
        {
            return MemberList.Count >= MaxMemberCount;
        }
    }

    /// <summary>
    /// Counts members whose Position is Vice_President by scanning the whole list on each read.
    /// </summary>
    public int VicPresidentCout
    {
        get
        {
            int count = 0;
            for (int index = 0; index < MemberList.Count;index ++)
            {
                if (MemberList[index].Position == SociatyPositionType.Vice_President)
                {
                    count ++;
                }
            }
            return count;
        }
    }
    public int MaxVicPresidentCout
    {
        get
        {
            SociatySystemConfig config = ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(Level);
            return config.maxFuHuiZhang;
        }
    }
    /// <summary>
    /// First member holding the President position, or null when none does or the list is empty.
    /// </summary>
    public SociatyMemberData President
    {
        get
        {
            for (int index = 0; index < MemberList.Count; index++)
            {
                if (MemberList[index].Position == SociatyPositionType.President)
                {
                    return MemberList[index];
                }
            }
            return null;
        }
    }
    /// <summary>
    /// True when the president last logged in at least 3 days (259200 s) ago. Example: a last login
    /// four days back gives true, one day back gives false.
    /// </summary>
    public bool ShowCall
    {
        get
        {
            bool result = false;
            // A LastLoginTime of 0 is treated as having no login time, and returns false before
            // any time difference is taken.
            if(President.LastLoginTime.Equals(0))
            {
                return false;
            }
            long TimeDifference = TimeKit.GetNowUnixTime() - President.LastLoginTime;
            if (TimeDifference >= 3 * 24 * 3600)
            {
                result = true;
            }
            return result;
        }
    }
    #region 请求军团列表需要显示的内容
    bool m_bHasApproveLimit = false;
    public bool HasApproveLimit
    {
        get
        {
            return m_bHasApproveLimit;
        }
    }

    /// <summary>
    /// Filled with the two level requirements below by InitSociatyLimit from the tail of
    /// ParseOtherData, and read by GetJoinLimitDesc.
    /// </summary>
    bool m_bHasApplyLimit = false;
    public bool HasApplyLimit
    {
        get 
        { 
            return m_bHasApplyLimit; 
        }
    }

    int m_nNeedLordLevel = 0;
    public int NeedLordLevel
    {
        get
        {
            return m_nNeedLordLevel;
        }

    }

    int m_nNeedLordMansionLevel = 0;
    public int NeedLordMansionLevel
    {
        get
        {
            return m_nNeedLordMansionLevel;
        }

    }

    #endregion

    /// <summary>
    /// Reads the player's own sociaty tuple strictly by position, so the order of these reads must
    /// match the server layout. Fields are: name, master uid, master name, exp, icon, member count,
    /// a skipped city-count slot, private notice, public notice, rank, another skipped slot, state,
    /// a list of contribution pairs, and the position-award flag.
    /// </summary>
    public void ParseBaseData(ErlArray erlArray)
    {
        int index = 0;
        //军团名称（GBK编码格式）,里面值类型为binary
        Name = erlArray.Value[index++].getValueString();
        //军团长uid,里面值类型为binary
        masterUid = erlArray.Value[index++].getValueString();        
        //军团长名称（GBK编码格式）,里面值类型为binary
        masterName = erlArray.Value[index++].getValueString();       
        //军团经验,里面值类型为{1,0}
        m_Exp = Int32.Parse(erlArray.Value[index++].getValueString());       
        //军徽id,里面值类型为{1,0}
        Icon = Int32.Parse(erlArray.Value[index++].getValueString());        
        //军团成员数量,里面值类型为{1,0}
        memberCount = Int32.Parse(erlArray.Value[index++].getValueString());
        //军团拥有的城池数量,里面值类型为{1,0}
        index++;
        //军团内部公告,里面值类型为binary
        privateNotice = erlArray.Value[index++].getValueString();
        //军团外部公告,里面值类型为binary
        publicNotice = erlArray.Value[index++].getValueString();
        //军团排名,里面值类型为{1,0}
        Rank = Int32.Parse(erlArray.Value[index++].getValueString());
        // This slot is skipped unread; the city-count slot above is skipped too, because cityCount
        // for the own sociaty comes from m_OccupatedCitySidList.
        index++;
        //是否被占领 0：没有被占领 1：防守状态 2：攻击状态
        State = Int32.Parse(erlArray.Value[index++].getValueString());
        // Cleared first so a repeated parse replaces the pairs; without it Dictionary.Add would
        // throw on keys that are already present.
        ContributionTimesDic.Clear();
        // Each element is a two-item tuple read as (key, count); a key repeated inside one server
        // list still makes Add throw.
        ErlArray config = erlArray.Value[index++] as ErlArray;
        for (int i = 0; i < config.Value.Length; i++)
        {
            ErlArray item = config.Value[i] as ErlArray;
            ContributionTimesDic.Add(item.Value[0].getValueString().Str2Int(), item.Value[1].getValueString().Str2Int());
        }
        // The final element; it is not range-checked, so any integer is stored as given.
        GetPositionAwardCount = erlArray.Value[index++].getValueString().Str2Int();
    }

    /// <summary>
    /// Reads another sociaty's list entry, laid out differently from ParseBaseData: it carries
    /// level instead of exp, carries a city count, has no private notice, and ends with the
    /// join-limit tuple handed to InitSociatyLimit.
    /// </summary>
    public void ParseOtherData(ErlArray erlArray)
    {
        int i = 0;
        Name = erlArray.Value[i++].getValueString();
        masterUid = erlArray.Value[i++].getValueString();
        masterName = erlArray.Value[i++].getValueString();
        // Goes through the Level setter into m_level; the Level getter returns it only while m_Exp
        // is still 0, which holds for an instance filled only by this method.
        Level = int.Parse(erlArray.Value[i++].getValueString());
        Icon = int.Parse(erlArray.Value[i++].getValueString());
        memberCount = int.Parse(erlArray.Value[i++].getValueString());
        // Stored in mCityCount; cityCount returns it unless this instance's Uid equals the
        // player's own sociaty uid.
        cityCount = int.Parse(erlArray.Value[i++].getValueString());
        publicNotice = erlArray.Value[i++].getValueString();
        Rank = int.Parse(erlArray.Value[i++].getValueString());

        
        ErlArray limitArr = erlArray.Value[i++] as ErlArray;
        InitSociatyLimit(limitArr);
    }

    #region 军团日志
    /// <summary>
    /// One list per log type, each entry already formatted by ParseLog; lists are replaced
    /// wholesale by UpdateSociatyLog.
    /// </summary>
    Dictionary<SociatyLogType, List<string>> m_strLogList = new Dictionary<SociatyLogType, List<string>>();//key 军团日志打分开分类
    /// <summary>
    /// 更新军团日志
    /// </summary>
    /// <param name="erlArray"></param>
    public void UpdateSociatyLog(SociatyLogType type, ErlArray array)
    {
        // Creates the list for a type the first time it is seen, then clears it, so each call
        // replaces that type's log instead of appending to it.
        if(!m_strLogList.ContainsKey(type))
        {
            m_strLogList[type] = new List<string>();
        }
        m_strLogList[type].Clear();
        for (int i = 0; i < array.Value.Length; i++)
        {            
            string str = ParseLog(array.Value[i] as ErlArray);
            // Empty strings from ParseLog (unknown type codes or filtered donation entries) are
            // dropped rather than stored.
            if(!string.IsNullOrEmpty(str))
            {
                m_strLogList[type].Add(str);
            }
        }
    }

    /// <summary>
    /// 根据类型获取军团日志
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<string> GetSociatyLogByType(SociatyLogType type)
    {
        // Creating the entry on a miss means callers always get a non-null list, and it is the
        // same instance a later UpdateSociatyLog fills.
        if (!m_strLogList.ContainsKey(type))
        {
            m_strLogList[type] = new List<string>();
        }
        return m_strLogList[type];
    }
    
    /// <summary>
    /// 解析军团日志
    /// </summary>
    /// <param name="erlArray"></param>
    /// <returns></returns>
    public static string ParseLog(ErlArray erlArray)  //$后面是时间
    {
        // Element 0 is the numeric log type. Each branch reads fixed positions for that type,
        // builds text with a Lang key, then appends "$" and the raw time field; an unrecognised
        // type returns the empty string.
        string str = string.Empty;
        int i = 0;
        // Element 0 is consumed here, so branches that use the running index i start reading from
        // element 1.
        int type = erlArray.Value[i++].getValueString().Str2Int();

        if (type.Equals(101))//军团加入
        {
            // {{1 101} {Name[join]} {Time}}
            str = Lang.get("SociatyData_2", erlArray.Value[1].getValueString()) + "$" + erlArray.Value[2].getValueString();
            return str;
            
        }
        if (type.Equals(102))//军团职位任命
        {

            //{{1 102} {ImageName 职位Id NewName} {Time}}
            int typeID = erlArray.Value[2].getValueString().Str2Int();
            // For type 102, element 1 is a name passed first to the Lang text, element 2 the
            // position id, element 3 the second name, and element 4 the time.
            string name = erlArray.Value[3].getValueString();
            string position = SociatySystemModel.GetPositionName((SociatyPositionType)typeID);
            str = Lang.get("SociatyData_3", erlArray.Value[1].getValueString(), position, name) + "$" + erlArray.Value[4].getValueString();
            return str;
        }
        if (type.Equals(103))//退出军团
        {
            //{{1 103} {Name[quit]} {Time}}
            str = Lang.get("SociatyData_4", erlArray.Value[1].getValueString()) + "$" + erlArray.Value[2].getValueString();
            
            return str;
        }
        if (type.Equals(104))//踢出军团
        {
            //{{1 104} {被踢出军团的Name} {踢出军团的人的职位Id} {新的职位Id} Time}}
            string ImageName = erlArray.Value[1].getValueString();
            SociatyPositionType position = (SociatyPositionType)erlArray.Value[2].getValueString().Str2Int();
            SociatyPositionType newPositionType = (SociatyPositionType)erlArray.Value[3].getValueString().Str2Int();
          
            string position1 = SociatySystemModel.GetPositionName(position);
            string position2 = SociatySystemModel.GetPositionName(newPositionType);
            // A kick that leaves the new position at Normal uses SociatyData_22 with the first
            // position's name; any other new position uses SociatyData_5 with that new position's
            // name.
            if (newPositionType == SociatyPositionType.Normal)
            {
                str = Lang.get("SociatyData_22", ImageName, position1) + "$" + erlArray.Value[4].getValueString();
            }
            else
            {
                // Looks up the new position name through the long overload of GetPositionName on
                // the same element that produced newPositionType.
                str = Lang.get("SociatyData_5", ImageName, SociatySystemModel.GetPositionName(erlArray.Value[3].getValueString().Str2Long())) + "$" + erlArray.Value[4].getValueString();
            }
            return str;
        }
        if (type.Equals(105))//职位变动
        {
            //{{1 105} {Name} {Position Id} {Time}}
            string name = erlArray.Value[1].getValueString();
            // Type 105 passes elements 1, 2 and 3 into SociatyData_6 and uses element 4 as the
            // trailing time.
            string position = SociatySystemModel.GetPositionName(erlArray.Value[2].getValueString().Str2Long());
            string time = erlArray.Value[3].getValueString();
            str = Lang.get("SociatyData_6", name, position, time) + "$" + erlArray.Value[4].getValueString();
            return str;
        }
        if (type.Equals(201))//创建城池
        {
            //{{1 201} {Name[join]} {TownSid} {ZoneId}  {Level}  {Time}}
            string name = erlArray.Value[1].getValueString();
            int sid = erlArray.Value[2].getValueString().Str2Int();
            int type_town = erlArray.Value[3].getValueString().Str2Int();
            int zoneId = erlArray.Value[4].getValueString().Str2Int();
            int lvl = erlArray.Value[5].getValueString().Str2Int();
            string time = erlArray.Value[6].getValueString();
            // The town name comes from the map model by sid; type_town and lvl are inserted into
            // the text as raw numbers.
            string townName = MapTownModel.Inst.GetTownName(sid);
            string log = Lang.get("SociatyData_7", name, townName, type_town, lvl);
            str = log + "$" + time;
            return str;
        }
        if (type.Equals(301))//军团捐献获得
        {
            //{{1 301} {Name[join]} {TownSid} {ZoneId} {1001  捐献项id} {Amout} goods  {Time}}
            string name = erlArray.Value[1].getValueString();
            int sid = erlArray.Value[2].getValueString().Str2Int();
            int zoneId = erlArray.Value[3].getValueString().Str2Int();
            // For donations, element 3 is used as the key into MapTownLvConfig; a missing config
            // returns an empty string, so no log line is kept.
            MapTownLvConfig townLvConfig = ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(zoneId);
            if (townLvConfig == null)
            {
                return "";
            }
            int donate_resType = erlArray.Value[4].getValueString().Str2Int();
            // The donated item's position in DonateSids selects the matching entry in the parallel
            // DonateResType array.
            int index = new List<int>(townLvConfig.DonateSids).IndexOf(donate_resType);
            long donateResType = townLvConfig.DonateResType[index];
            // Only donations whose resource type equals 90101 produce a log line; any other
            // returns an empty string and is dropped by UpdateSociatyLog.
            if (donateResType != 90101)//不是军团券的捐献activity
            {
                return "";
            }
            int Amout = erlArray.Value[5].getValueString().Str2Int();
            int Goods = erlArray.Value[6].getValueString().Str2Int();
            string time = erlArray.Value[7].getValueString();
            string townName = MapTownModel.Inst.GetTownName(sid);
            string log = Lang.get("SociatyData_8", name, townName, zoneId, Amout,Goods);
            str = log + "$" + time;
            return str;
        }
        if (type.Equals(401))//攻击军团城池
        {
            //{{1 401} {1[0:成功; 1:失败]} {Name} {Country} {TownSid} {ZoneId} {Time}}
            bool result = erlArray.Value[1].getValueString().Str2Bool();//战斗结果的标识
            string name = erlArray.Value[2].getValueString();
            int country = erlArray.Value[3].getValueString().Str2Int();//进攻军团所属于的国家
            int sid = erlArray.Value[4].getValueString().Str2Int();//地图上的城池sid
            int lvl = erlArray.Value[5].getValueString().Str2Int();
            string time = erlArray.Value[6].getValueString();
            string townTypeName = MapTownModel.Inst.GetTownName(sid);
            string townTypeState = MapTownModel.Inst.GetTownTypeName(sid);
            string countryStr = GameUtils.GetColorCountryName((PlayerCountry)country);
            string log = "";
            if (result)
            {
                log = Lang.get("SociatyData_9", name, countryStr, townTypeState, townTypeName, lvl);
            }
            else
            {
                log = Lang.get("SociatyData_10", name, countryStr, townTypeState, townTypeName, lvl);
            }
            str = log + "$" + time;
            return str;
        }
        // Type 402 reads seven fields after the type. The base text depends on the country, and a
        // suffix is appended that depends on the result and on the element-6 flag.
        if (type.Equals(402))//防守军团城池
        {
            //{1[0:成功; 1:失败]} {Name} {Country} {TownSid} {LvId} {Npcflag 1[0:玩家; 1:军团Npc]} {Time}}
            bool result = erlArray.Value[1].getValueString().Str2Bool();//战斗结果的标识
            string name = erlArray.Value[2].getValueString();
            PlayerCountry country = (PlayerCountry)erlArray.Value[3].getValueString().Str2Int();//防守军团所属于的国家
            int sid = erlArray.Value[4].getValueString().Str2Int();//地图上的城池sid
            int lvl = erlArray.Value[5].getValueString().Str2Int();
            // The flag is inverted on read, so a value that Str2Bool reads as true gives Npcflag
            // false.
            bool Npcflag = !erlArray.Value[6].getValueString().Str2Bool();
            string time = erlArray.Value[7].getValueString();
            string townName = MapTownModel.Inst.GetTownName(sid);
            int townType = MapTownModel.Inst.GetTownType(sid);//2 郡 1 平安 0 王都
            string townTypeState = MapTownModel.Inst.GetTownTypeName(sid);

            string countryStr = GameUtils.GetColorCountryName(country);

            string log = "";
            {
                // Country 0 uses SociatyData_12 with only town type, name and level; any other
                // country uses SociatyData_11, which also names the opponent and its coloured
                // country.
                if ((int)country == 0)
                {
                    log = Lang.get("SociatyData_12", townTypeState, townName, lvl);
                }
                else
                {
                    log = Lang.get("SociatyData_11", name, countryStr, townTypeState, townName, lvl);
                }
            }

            // Result false appends SociatyData_14. Result true appends SociatyData_13 when Npcflag
            // is false and SociatyData_15 when it is true; e.g. element 6 reading true leads to
            // SociatyData_13.
            if (result)
            {
                if (!Npcflag)
                {
                     log += Lang.get("SociatyData_13");
                }
                else
                {
                    log += Lang.get("SociatyData_15");
                }
               
            }
            else
            {
                log += Lang.get("SociatyData_14");
            }

            str = log + "$" + time;
            return str;
        }
        if (type.Equals(403))//神将挑战成功
        {
            //{403, {德鲁伊, 88, 42003}, {玄铁重剑, St_Warrior},{攻打[神将]<color=#ffb19e>成功</color>}, {1530152056}}
            int townSid = erlArray.Value[i++].getValueString().Str2Int();
            int townLv = erlArray.Value[i++].getValueString().Str2Int();
            string bossImageName = erlArray.Value[i++].getValueString();
            string posName = SociatySystemModel.GetPositionName(erlArray.Value[i++].getValueString().Str2Long());
            string time = erlArray.Value[i++].getValueString();
            string townName = MapTownModel.Inst.GetTownName(townSid);
            int townType = MapTownModel.Inst.GetTownType(townSid);//2 郡 1 平安 0 王都
            string townTypeState = MapTownModel.Inst.GetTownTypeName(townSid);
            // Built by concatenating position name, name, SociatyData_23, town type, town name, "
            // Lv." and level, ending with SociatyData_24, rather than through one formatted key.
            string log = posName + bossImageName + Lang.get("SociatyData_23") + townTypeState + townName + " Lv." + townLv + Lang.get("SociatyData_24");
            str = log + "$" + time;
            return str;
        }
        if (type.Equals(404))//神将挑战失败
        {
            //{404, {玄铁重剑, St_Warrior}, {德鲁伊, 88, 42003},{攻打40级[王]<color=#ffb19e>失败</color>}, {1530152056}},
            int townSid = erlArray.Value[i++].getValueString().Str2Int();
            int townLv = erlArray.Value[i++].getValueString().Str2Int();
            string bossImageName = erlArray.Value[i++].getValueString();
            string posName = SociatySystemModel.GetPositionName(erlArray.Value[i++].getValueString().Str2Long());
            string time = erlArray.Value[i++].getValueString();
            string townName = MapTownModel.Inst.GetTownName(townSid);
            int townType = MapTownModel.Inst.GetTownType(townSid);//2 郡 1 平安 0 王都
            string townTypeState = MapTownModel.Inst.GetTownTypeName(townSid);

            // Same five fields as type 403, but a single SociatyData_25 template receives all of
            // them.
            string log = Lang.get("SociatyData_25", posName, bossImageName, townTypeState, townName, townLv);

            str = log + "$" + time;
            return str;
        }
        if (type.Equals(501))//申请加入军团
        {
            //{501, {申请人名称}, {职位ID}, {是否通过:1通过,0未通过}, {时间}}
            string name = erlArray.Value[1].getValueString();
            SociatyPositionType pos =(SociatyPositionType)erlArray.Value[2].getValueString().Str2Int();
            int isPass = erlArray.Value[3].getValueString().Str2Int();
            string time = erlArray.Value[4].getValueString();                  
            string apply = "";       
            string posName = SociatySystemModel.GetPositionName(pos);
            // An isPass of 0 selects SociatyData_17; any other value selects SociatyData_16.
            if (isPass == 0)//(1通过,0未通过）
            {
                apply = Lang.get("SociatyData_17", posName, name);
            }
            else
            {
                apply = Lang.get("SociatyData_16", posName, name);
            }
            str = apply + "$" + time;
            return str;
        }
        if (type.Equals(502))//解雇
        {
            //{502, {被解雇人名称},{职位ID},{捐献次数},{捐献类型},{时间}}
            string name = erlArray.Value[1].getValueString();
            string posName = SociatySystemModel.GetPositionName((SociatyPositionType)erlArray.Value[2].getValueString().Str2Int());
            int isClear = erlArray.Value[3].getValueString().Str2Int();
            int contributionNum = erlArray.Value[4].getValueString().Str2Int();
            int contributionType = erlArray.Value[5].getValueString().Str2Int();
            string time = erlArray.Value[6].getValueString();
            string apply = "";
            // An element-3 value of 0 always uses SociatyData_18. Otherwise the key depends on
            // which of count (element 4) and type (element 5) is positive. Example: count 3 and
            // type 0 give SociatyData_20 with the count.
            if (isClear == 0)
            {
                apply = Lang.get("SociatyData_18", posName, name);
            }
            else
            {
                // Both positive gives SociatyData_19, only the count gives SociatyData_20, only
                // the type gives SociatyData_21, and neither falls back to SociatyData_18.
                if (contributionNum > 0 && contributionType > 0)
                {
                    apply = Lang.get("SociatyData_19", posName, name, contributionNum, contributionType);
                }
                else if (contributionNum > 0)
                {
                    apply = Lang.get("SociatyData_20", posName, name, contributionNum);
                }
                else if (contributionType > 0)
                {
                    apply = Lang.get("SociatyData_21", posName, name, contributionType);
                }
                else
                {
                    apply = Lang.get("SociatyData_18", posName, name);
                }
            }
            str = apply + "$" + time;
            return str;
        }
        return str;
    }

    /// <summary>
    /// 组合军团纪录
    /// </summary>
    /// <param name="str0"></param>
    /// <param name="str1"></param>
    /// <param name="str2"></param>
    /// <returns></returns>
    public static string CombinateLog(string str0,string str1,string str2)
    {
        // Wraps the three parts in three fixed colours through ColorTools and concatenates them.
        // Channels are divided by 255f because Unity Color takes 0..1 values, so (219, 219, 219)
        // is a light grey, (127, 176, 94) a green and (255, 219, 219) a pale red.
        string combinateString = string.Empty;
        combinateString = ColorTools.HandlerTextAddColor(new Color(219 / 255f, 219 / 255f, 219 / 255f), str0)
            + ColorTools.HandlerTextAddColor(new Color(127 / 255f, 176 / 255f, 94 / 255f), str1) 
            + ColorTools.HandlerTextAddColor(new Color(1, 219 / 255f, 219 / 255f), str2);
        return combinateString;
    }
    #endregion

    #region 获取成员数据
    /// <summary>
    /// Returns the first member whose Uid equals the argument, or null when there is none. The list
    /// is scanned once by Exists and again by Find.
    /// </summary>
    public SociatyMemberData GetMemberByUid(string uid)
    {
        SociatyMemberData data = null;
        if (MemberList.Exists(v => v.Uid.Equals(uid)))
        {
            data = MemberList.Find(v => v.Uid.Equals(uid));
        }
        return data;
    }
    #endregion

    #region 军团解散
    /// <summary>
    /// Fills identity fields for a newly created sociaty with the current player as master. It
    /// marks MySelf as President when MySelf exists, hides the red point, sets the join award to
    /// finished-not-claimed, and broadcasts SociatyJoinSuccessfully with the player uid. Experience
    /// and member lists are left as they were.
    /// </summary>
    public void CreatSuccessfully(string name,string uid,int icon)
    {
        Name = name;
        Uid = uid;
        Icon = icon;
        masterUid = PlayerModel.Inst.Uid;
        masterName = PlayerModel.UserName;
        // Cleared here as part of marking the sociaty as created.
        SociatySystemModel.Inst.m_bShowRedPoint = false;
        if(SociatySystemModel.Inst.MySelf != null)
        {
            SociatySystemModel.Inst.MySelf.Position = SociatyPositionType.President;
        }
        JoinSociatyAwardModel.Inst.UpdateState(TaskState.FinishButNotAward);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyJoinSuccessfully, PlayerModel.Inst.Uid);
    }
    /// <summary>
    /// Puts this instance back toward its defaults after leaving: Uid "0", empty lists and logs,
    /// zero exp with stored level 1, icon 111, state 0, and no cities or technology. It then
    /// broadcasts the quit, removes friend teams, drops any queued city give-up timers and
    /// refreshes the monarch queue.
    /// </summary>
    public void Quit(bool positive)
    {
        PositiveQuit = positive;
        Uid = "0";
        // JoinCDTime compares this timestamp with the server start to choose a 1800 s or 86400 s
        // rejoin cooldown.
        QuitTime = TimeKit.GetNowUnixTime();
        SociatySystemModel.Inst.MySelf.Position = SociatyPositionType.Normal;
        MemberList.Clear();
        _memberCount = 0;
        ClearApplyData();
        RecomendInvitationList.Clear();
        LogInfoDic.Clear();
        privateNotice = "";
        publicNotice = "";

        Name = "";
        m_Exp = 0;
        m_level = 1;
        Rank = 0;
        Icon = 111;
        masterUid = "";
        masterName = "";
        State = 0;
        m_OccupatedCitySidList.Clear();
        m_BelligerencyCitySidList.Clear();
        SociatyTecDataList.Clear();
        //退出军团广播
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyQuitSuccessfully);
        FormationManager.Instance.RemoveAllFriendTeam();
        ClearAbandonCity();
        MonarchModel.Instance.RefreshQueueData(true);
    }
    #endregion

    #region 军徽
    /// <summary>
    /// Pool path of the prefab that LoadAndSetFlagWithImage instantiates under a parent.
    /// </summary>
    private const string FlagWithImagePath = "TSUprefabs/SociatySystemView/SociatyFlagWithImage";
    /// <summary>
    /// Fills the three raw-image layers of a flag from the packed icon. Each layer is tinted black
    /// while its texture loads, then sized natively and set to white in its own callback, so layers
    /// show up independently in whatever order they finish.
    /// </summary>
    public static void SetFlag(Transform iconRoot, int icon)
    {
        AorRawImage di = iconRoot.Find("di").GetComponent<AorRawImage>();
        AorRawImage bianwen = iconRoot.Find("bianwen").GetComponent<AorRawImage>();
        AorRawImage shouwen = iconRoot.Find("shouwen").GetComponent<AorRawImage>();

        // Black tint hides stale or empty textures until the matching load callback switches each
        // layer to white.
        di.color = Color.black;
        bianwen.color = Color.black;
        shouwen.color = Color.black;

        di.LoadImage(GetIconPath(0, icon),
        (img) =>
            {
                img.SetNativeSize();
                di.color = Color.white;
            }, "");

        bianwen.LoadImage(GetIconPath(1, icon),
        (img) =>
        {
            img.SetNativeSize();
            bianwen.color = Color.white;
        }, "");

        shouwen.LoadImage(GetIconPath(2, icon),
        (img) =>
        {
            img.SetNativeSize();
            shouwen.color = Color.white;
        }, "");
    }


    /// <summary>
    /// Keeps one flag instance as the child at inChildIndex. With exactly inChildIndex children the
    /// flag does not exist yet and is loaded asynchronously (skipped when hiding). With one more
    /// child the existing instance is reused, refreshed when shown, and toggled active and
    /// rescaled. Any other child count only logs a warning, and the callback is not invoked.
    /// </summary>
    public static void LoadAndSetFlagWithImage(Transform parent, int icon, bool ishow = true, float scale = 1, CallBack callback = null, int inChildIndex = 0)
    {
        if (parent.childCount == inChildIndex)
        {
            if (ishow == false)
            {
                return;
            }

            AorUIAssetLoader.LoadPrefabFromPool(FlagWithImagePath, 
                (go) => 
                {
                    // Unity's overloaded null check is true once the parent has been destroyed
                    // during the asynchronous load, so the new instance is destroyed instead of
                    // being parented.
                    if (parent == null)
                    {
                        UnityEngine.Object.Destroy(go);
                        return;
                    }
                    // Two calls made before either load finishes both find the slot empty; the
                    // instance that arrives second is destroyed so only one flag occupies the
                    // slot, and the callback runs only for the one that was kept.
                    if (parent.childCount > inChildIndex)//解决并发
                    {
                        UnityEngine.Object.Destroy(go);
                        return;
                    }
                    go.transform.SetParent(parent);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one * scale;
                    SetFlagWithImage(go.transform, icon);
                    if (callback != null)
                    {
                        callback();
                    }
                });


        }
        else if (parent.childCount == inChildIndex + 1)
        {
            // Reuse path: only the icon refresh depends on ishow, while active state, scale and
            // the callback are applied in both cases.
            Transform instance = parent.GetChild(inChildIndex);

            if (ishow)
            {
                SetFlagWithImage(instance, icon);
            }
            instance.gameObject.SetActive(ishow);
            instance.transform.localScale = Vector3.one * scale;
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            Log.Warning("生成军团旗调用参数(inChildIndex)错误:" + inChildIndex + "/" + parent.childCount);
        }
    }

    /// <summary>
    /// Atlas-based variant of SetFlag: each layer takes a sprite from the same RGB atlas, named by
    /// the last segment of its config path.
    /// </summary>
    public static void SetFlagWithImage(Transform iconRoot, int icon)
    {
        AorImage di = iconRoot.Find("di").GetComponent<AorImage>();
        AorImage bianwen = iconRoot.Find("bianwen").GetComponent<AorImage>();
        AorImage shouwen = iconRoot.Find("shouwen").GetComponent<AorImage>();

        // GetIconPath with isImage true strips the folders, leaving the sprite name inside the
        // atlas.
        di.LoadImage("Ui/SociatyFlagAtlas/SociatyFlagAtlas_RGB", GetIconPath(0, icon, true));
        bianwen.LoadImage("Ui/SociatyFlagAtlas/SociatyFlagAtlas_RGB", GetIconPath(1, icon, true));
        shouwen.LoadImage("Ui/SociatyFlagAtlas/SociatyFlagAtlas_RGB", GetIconPath(2, icon, true));
    }

    /// <summary>
    /// Splits the packed icon by decimal digits and reads the describe path from a separate config
    /// table for each layer. Example: icon 213 gives 2 for type 0, 213 / 10 % 10 = 1 for type 1,
    /// and 3 for type 2. A type outside 0..2 returns an empty path.
    /// </summary>
    public static string GetIconPath(int type, int icon, bool isImage = false)
    {
        long typeId = 0;
        string path = "";
        if (type.Equals(0))//旗帜下旗杆
        {
            // Integer division keeps every digit above the tens place, so codes above 999 give a
            // base key above 9.
            typeId = icon / 100;
            SociatySystemIconButtomConfig cfg = ConfigManager.Instance.GetConfigFromDic<SociatySystemIconButtomConfig>(typeId);
            path = cfg.describe;
        }
        else if (type.Equals(1))//徽章
        {
            typeId = icon / 10 % 10;
            SociatySystemIconFigureConfig cfg = ConfigManager.Instance.GetConfigFromDic<SociatySystemIconFigureConfig>(typeId);
            path = cfg.describe;
        }
        else if (type.Equals(2))//旗帜上旗杆
        {
            typeId = icon % 10;
            SociatySystemIconConfig cfg = ConfigManager.Instance.GetConfigFromDic<SociatySystemIconConfig>(typeId);
            path = cfg.describe;
        }
        // Keeps only the text after the last '/', which is the form SetFlagWithImage passes to the
        // atlas loader.
        if (isImage)
        {
            string[] pathArr = path.Split('/');
            path = pathArr[pathArr.Length - 1];
        }

        return path;
    }
    /// <summary>
    /// Inverse of the digit split in GetIconPath: (2, 1, 3) gives 213. It round-trips only when
    /// type1 and type2 are 0..9.
    /// </summary>
    public int SetIcon(int type0, int type1, int type2)
    {
        return type0 * 100 + type1 * 10 + type2;
    }
    #endregion

    #region 请求加入军团信息处理
    /// <summary>
    /// Returns the live list, so changes made by the caller bypass the UntreatedApply event.
    /// </summary>
    public List<SociatyMemberData> GetApplyList()
    {
        return m_ApplyList;
    }

    /// <summary>
    /// Removes the first equal entry for each item, then dispatches a single UntreatedApply event
    /// for the whole batch.
    /// </summary>
    public void RemoveApplyList(List<SociatyMemberData> dataList)
    {
        for (int i = 0; i < dataList.Count; i++)
        {
            m_ApplyList.Remove(dataList[i]);
        }
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_UntreatedApply);
    }


    /// <summary>
    /// Wraps one entry so single removals share the same event path as batch removals.
    /// </summary>
    public void RemoveApplyData(SociatyMemberData data)
    {
        List<SociatyMemberData> ids = new List<SociatyMemberData>();
        ids.Add(data);
        RemoveApplyList(ids);
    }

    /// <summary>
    /// Appends without checking for duplicates and dispatches one UntreatedApply event.
    /// </summary>
    public void AddApplyList(List<SociatyMemberData> dataList)
    {
        m_ApplyList.AddRange(dataList);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_UntreatedApply);
    }

    /// <summary>
    /// Single-entry form of AddApplyList, giving the same single event.
    /// </summary>
    public void AddApplyData(SociatyMemberData data)
    {
        List<SociatyMemberData> ids = new List<SociatyMemberData>();
        ids.Add(data);
        AddApplyList(ids);
    }

    /// <summary>
    /// Also called from Quit, so leaving a sociaty notifies the applicant UI as well.
    /// </summary>
    public void ClearApplyData()
    {
        m_ApplyList.Clear();
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySystem_UntreatedApply);
    }
    #endregion

    #region 科技相关
    /// <summary>
    /// Replaces the technology list with one SociatyTecData per sub-tuple, in server order.
    /// </summary>
    public void InitTecData(ErlArray array)
    {
        SociatyTecDataList.Clear();
        ErlArray subArray = null;
        for (int i = 0; i < array.Value.Length; i++ )
        {
            subArray = array.Value[i] as ErlArray;
            SociatyTecData data = new SociatyTecData();
            // Each element is parsed with the flag set to true.
            data.ParseData(subArray, true);
            SociatyTecDataList.Add(data);
        }
    }

    /// <summary>
    /// Updates the first technology whose config id matches; an unknown sid is ignored.
    /// </summary>
    public void UpdateTecData(long sid,int exp)
    {
        SociatyTecData originData = SociatyTecDataList.Find(v => v.config.id == sid);
        if(originData != null)
        {
            originData.Exp = exp;
        }
    }
    #endregion

    #region 城池
    /// <summary>
    /// Rebuilds both city lists. The occupied list is loaded from the map model first, because
    /// AddFightingCityData decides each fighting entry's FightType by checking that list. Element 0
    /// and element 1 are both lists of (sid, time) pairs, and every pair becomes a fighting entry.
    /// </summary>
    public void InitCityData(ErlArray array)
    {
        m_OccupatedCitySidList.Clear();
        m_BelligerencyCitySidList.Clear();
        // Must run before the fighting loops; with an empty occupied list every fighting city
        // would be marked FightType 1.
        InitMySociatyTown();
        ErlArray subArray1 = (ErlArray)array.Value[0];
        for (int i = 0; i < subArray1.Value.Length; i++)
        {
            ErlArray subArray2 = (ErlArray)subArray1.Value[i];
            int sid = subArray2.Value[0].getValueString().Str2Int();
            int time = subArray2.Value[1].getValueString().Str2Int();
            AddFightingCityData(sid,time);
        }
        ErlArray subArray3 = (ErlArray)array.Value[1];
        for (int i = 0; i < subArray3.Value.Length; i++)
        {
            ErlArray subArray4 = (ErlArray)subArray3.Value[i];
            long sid = subArray4.Value[0].getValueString().Str2Long();
            int time = subArray4.Value[1].getValueString().Str2Int();
            AddFightingCityData(sid,time);
        }
    }

    /// <summary>
    /// 初始化已占领城池数据
    /// </summary>
    public void InitMySociatyTown(bool needCheckFighting = false)
    {
        // Does nothing unless the player belongs to a sociaty. It appends an entry for each town
        // the map model reports as held by this Uid, without clearing first; InitCityData clears
        // beforehand. It then fires attribute recalculation and requests the towns' current states
        // from the server.
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return;
        }
        List<MiniMapTownData> list = MapTownModel.Inst.GetOccupyTownsForSociatyUid(Uid);
        bool changeFlag = false;
        foreach (var item in list)
        {
            SociatyCityData cityData = new SociatyCityData(item.SID);
            m_OccupatedCitySidList.Add(cityData);
            // Fight-value changes are checked only when requested, and checking stops after the
            // first town that reports a change.
            if (changeFlag == false && needCheckFighting) { changeFlag = item.IsChangeFightValue(); }
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialCity);
        Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate,AddAttrSource.CityTech, changeFlag);

        // The reply lists {sid, {state, start, end}} for each town, and each is written into the
        // first occupied entry with that SID. A sid missing from the list by the time the reply
        // arrives is skipped.
        GameNetBase.getNet<MapTownNet>().GetMapTownsState(list, (erlArr) =>
        {
            //  state{1,[{1,[10033815,{1,1497144212,1497150212}]}]}
            ErlArray msgArr = erlArr as ErlArray;
            for (int i = 0; i < msgArr.Value.Length; i++)
            {
                // Element 0 is the town sid; element 1 holds state, start time and end time in
                // that order.
                ErlArray townInState = msgArr.Value[i] as ErlArray;
                long sid = townInState.Value[0].getValueString().Str2Long();
                ErlArray stateArr = townInState.Value[1] as ErlArray;
                for (int j = 0; j < m_OccupatedCitySidList.Count; j++)
                {
                    if (m_OccupatedCitySidList[j].SID == sid)
                    {
                        m_OccupatedCitySidList[j].state = (MapCityState)stateArr.Value[0].getValueString().Str2Int();
                        m_OccupatedCitySidList[j].stateStartTime = stateArr.Value[1].getValueString().Str2Int();
                        m_OccupatedCitySidList[j].stateEndTime = stateArr.Value[2].getValueString().Str2Int();
                        break;
                    }
                }
            }
        });
    }


    /// <summary>
    /// Adds a newly occupied city and fires both recalculation events; the CityTech event carries
    /// whether this city changes fight value.
    /// </summary>
    public void AddCityData(SociatyCityData data)
    {
        if (m_OccupatedCitySidList == null)
        {
            m_OccupatedCitySidList = new List<SociatyCityData>();
        }
        // Removing any fighting entry first keeps one city from appearing in both lists after
        // capture.
        RemoveFightingCityData(data.SID);
        m_OccupatedCitySidList.Add(data);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialCity);
        Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.CityTech, data.IsChangeFightValue());
    }


    /// <summary>
    /// Removes a city from both lists. Matching entries are removed by config id, and a CityTech
    /// recalculation fires for each occupied entry removed.
    /// </summary>
    public void RemoveCityData(long sid)
    {
        if (m_OccupatedCitySidList == null)
        {
            return;
        }
        // An empty occupied list returns here before the fighting list is touched.
        if (m_OccupatedCitySidList.Count <= 0)
        {
            return;
        }
        RemoveFightingCityData(sid);
        // The callback runs once per removed entry and reads the town's fight-value flag from
        // MapTownModel.TownDataS by sid.
        RemoveDataForSociatyCityDataList(m_OccupatedCitySidList, sid, () =>
         {
             Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.CityTech, MapTownModel.Inst.TownDataS[sid].IsChangeFightValue());
         });
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialCity);
    }

    /// <summary>
    /// 添加交战中的城池数据
    /// </summary>
    /// <param name="sid"></param>
    public void AddFightingCityData(long sid, int fightTime)
    {
        // Records one fighting city with start time fightTime and notifies the model. Duplicates
        // are not filtered, so adding the same sid twice creates two entries.
        if (m_BelligerencyCitySidList == null)
        {
            m_BelligerencyCitySidList = new List<SociatyCityData>();
        }
        SociatyCityData cityData = new SociatyCityData(sid);
        // Checks the occupied list of the player's own sociaty, not this instance's. A city
        // already held gets FightType 0; any other city gets 1.
        if(SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists(v=>v.config.id.Equals(sid)))
        {
            cityData.FightType = 0;
        }else
        {
            cityData.FightType = 1;
        }
        cityData.state = MapCityState.Fighting;
        cityData.stateStartTime = fightTime;
        m_BelligerencyCitySidList.Add(cityData);
        SociatySystemModel.Inst.UpdateFightingCityData();
    }

    /// <summary>
    /// 移除交战中的城池数据
    /// </summary>
    /// <param name="sid"></param>
    public void RemoveFightingCityData(long sid)
    {
        // Returns early on an empty list; otherwise removes every entry matching the sid and
        // notifies the model even if nothing matched.
        if (m_BelligerencyCitySidList == null)
        {
            return;
        }
        if (m_BelligerencyCitySidList.Count <= 0)
        {
            return;
        }
        RemoveDataForSociatyCityDataList(m_BelligerencyCitySidList, sid);
        SociatySystemModel.Inst.UpdateFightingCityData();
        
    }

    /// <summary>
    /// 根据类型定位移除数据
    /// </summary>
    /// <param name="list"></param>
    /// <param name="sid"></param>
    private void RemoveDataForSociatyCityDataList(List<SociatyCityData> list, long sid, CallBack _callback = null)
    {
        // Walks backwards so RemoveAt does not shift unvisited entries, letting every entry with
        // the matching config id be removed in one pass.
        for (int index = list.Count - 1; index >= 0; index--)
        {
            if (list[index].config.id == sid)
            {
                
                list.RemoveAt(index);
                if(_callback != null)
                {
                    _callback();
                }
            }
        }
    }

    /// <summary>
    /// Collects fighting entries whose FightType equals the argument, plus any fighting entry whose
    /// map building is currently in battle, whatever its FightType. Example: an entry with
    /// FightType 1 whose building is fighting is also returned for type 0.
    /// </summary>
    public List<SociatyCityData> GetCityListByFightType(int type)
    {
        List<SociatyCityData> list = new List<SociatyCityData>();
        for (int i = m_BelligerencyCitySidList.Count, j = 0; j < i; j++)
        {
            if (m_BelligerencyCitySidList[j].FightType.Equals(type))
            {
                list.Add(m_BelligerencyCitySidList[j]);
            }
            else if (MapBuildingModel.Inst.CheckMapBuildingIsFightingByCitySid(m_BelligerencyCitySidList[j].SID))
            {
                list.Add(m_BelligerencyCitySidList[j]);
            }
        }
        // Type 0 also adds occupied cities with a fighting map building, skipping those already
        // collected by reference.
        if (type == 0)
        {
            for (int i = m_OccupatedCitySidList.Count, j = 0; j < i; j++)
            {
                if (list.Contains(m_OccupatedCitySidList[j]))
                {
                    continue;
                }
                if (MapBuildingModel.Inst.CheckMapBuildingIsFightingByCitySid(m_OccupatedCitySidList[j].SID))
                {
                    list.Add(m_OccupatedCitySidList[j]);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// 根据类型获取已占领城池列表，0为全部
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<SociatyCityData> GetCityListByType(int type)
    {
        // Type 0 selects every occupied city; any other type selects the cities whose config.type
        // equals it.
        List<SociatyCityData> list = new List<SociatyCityData>();
        for (int i = m_OccupatedCitySidList.Count,j = 0; j < i; j++)
        {
            if (m_OccupatedCitySidList[j].config.type.Equals(type))
            {
                list.Add(m_OccupatedCitySidList[j]);
            }
            if(type.Equals(0))
            {
                list.Add(m_OccupatedCitySidList[j]);
            }
        }
        return list;
    }

    /// <summary>
    /// Picks the occupied city with the highest Lv, breaking ties by the smaller numeric TownType,
    /// and returns null when no city is occupied. Example: A at Lv 5 with TownType 2 and B at Lv 5
    /// with TownType 1 gives B.
    /// </summary>
    public SociatyCityData GetCityWhichIsHighestLevel()
    {
        SociatyCityData maxLevelCity = null;
        for (int i = m_OccupatedCitySidList.Count, j = 0; j < i; j++)
        {
            if (maxLevelCity == null)
            {
                maxLevelCity = m_OccupatedCitySidList[j];
            }
            else
            {
                // Only a strictly higher level replaces the current pick, so among equal levels
                // and equal town types the earlier entry stays.
                if (m_OccupatedCitySidList[j].Lv > maxLevelCity.Lv)
                {
                    maxLevelCity = m_OccupatedCitySidList[j];
                }
                else if (m_OccupatedCitySidList[j].Lv == maxLevelCity.Lv
                    && (int)m_OccupatedCitySidList[j].TownType < (int)maxLevelCity.TownType)
                {
                    maxLevelCity = m_OccupatedCitySidList[j];
                }
            }
        }
        return maxLevelCity;
    }

    /// <summary>
    /// 玩家放弃城池
    /// </summary>
    /// <param name="citySid"></param>
    /// <param name="startTime"></param>
    /// <param name="office"></param>
    public void AbandonCity(long citySid, int startTime, int office)
    {
        // Queues a GivingUpCity timer whose length is the current level's GiveUpCityTime, with
        // LeftTime starting at the full length and office stored in Arg.
        MSGQueueItemData data = new MSGQueueItemData();
        data.QueueType = MSGQueueType.GivingUpCity;
        data.SID = citySid;
        data.StartTime = startTime;
        data.NeedTime = config.GiveUpCityTime;
        data.LeftTime = data.NeedTime;
        data.Arg = office;
        // Runs when the timer ends: it sends the abandon request, with the city sid cast to int,
        // only if the player is still in a sociaty at that moment.
        data.TimeOverDo = () =>
        {
            if(SociatySystemModel.Inst.HasSociaty())
            {
                GameNetBase.getNet<SociatySystemNet>().AbandonTownAssist((int)citySid, SociatySystemModel.Inst.GetMySociatyUid());
            }
        };
        // An existing entry with the same city, type and office is updated instead of queued a
        // second time.
        if (MSGQuequeManager.Inst.IsInMSGQueue(citySid, MSGQueueType.GivingUpCity, office))
        {
            MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.GivingUpCity,citySid, data);
        }
        else
        {
            MSGQuequeManager.Inst.AddToMSGQueue(data);
        }
    }

    /// <summary>
    /// Removes every give-up timer at once; Quit calls it so no abandon request fires after
    /// leaving.
    /// </summary>
    public void ClearAbandonCity()
    {
        MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.GivingUpCity);
    }

    /// <summary>
    /// Removes only this town's give-up timer and shows the SociatyCityItem_7 float message.
    /// </summary>
    public void CancelAbandonCity(long townSid)
    {
        MSGQuequeManager.Inst.RemoveFromMSGQueue(townSid, MSGQueueType.GivingUpCity);
        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_7"));
    }
    #endregion

    #region 请求军团列表相关
    /// <summary>
    /// Reads three elements in fixed order: the apply-limit flag, then the mansion level
    /// requirement, then the lord level requirement.
    /// </summary>
    public void InitSociatyLimit(ErlArray erlArray)
    {
        int i = 0;
        m_bHasApplyLimit = erlArray.Value[i++].getValueString().Str2Bool();
        m_nNeedLordMansionLevel = erlArray.Value[i++].getValueString().Str2Int();
        m_nNeedLordLevel = erlArray.Value[i++].getValueString().Str2Int();
    }

    /// <summary>
    /// No apply limit, or a limit whose two requirements are both 0, gives Sociaty_Condition_1.
    /// Otherwise Sociaty_Condition_4 is followed by each requirement that is positive. Example:
    /// mansion 5 and lord 0 give Condition_4 plus Condition_2 with 5.
    /// </summary>
    public string GetJoinLimitDesc()
    {
        string str = "";
        if (HasApplyLimit)
        {
            // When both requirements are set, the mansion text comes first and the lord text
            // follows after "&".
            if (NeedLordLevel > 0 && NeedLordMansionLevel > 0)
            {
                str = string.Format("{0}{1}&{2}", Lang.get("Sociaty_Condition_4"), Lang.get("Sociaty_Condition_2", NeedLordMansionLevel), Lang.get("Sociaty_Condition_3", NeedLordLevel));

            }
            else if (NeedLordLevel > 0)
            {
                str = string.Format("{0}{1}", Lang.get("Sociaty_Condition_4"), Lang.get("Sociaty_Condition_3", NeedLordLevel));
            }
            else if (NeedLordMansionLevel > 0)
            {
                str = string.Format("{0}{1}", Lang.get("Sociaty_Condition_4"), Lang.get("Sociaty_Condition_2", NeedLordMansionLevel));
            }
            else
            {
                str = Lang.get("Sociaty_Condition_1");
            }
        }
        else
        {
            str = Lang.get("Sociaty_Condition_1");
        }
        return str;
    }
    #endregion

    #region 军徽设置相关
    /// <summary>
    /// The level is clamped to MaxLevel from above only, so a level below the first config key is
    /// looked up unchanged.
    /// </summary>
    public SociatyBuildingUnlockConfig GetSocBuildingUnlockCConfigByLv(int Lv)
    {
        return ConfigManager.Instance.GetConfigFromDic<SociatyBuildingUnlockConfig>(Mathf.Min(Lv, MaxLevel));
    }

    /// <summary>
    /// Cached after the first read: the id of the first config row, in array order, whose unlock
    /// list has an entry with a count above 0, or 0 if none does. Whether the local or the
    /// cross-server list is read depends on the map type at that first read.
    /// </summary>
    public int GetUnlockSocBuildingLv
    {
        get
        {
            if (unlockSocBuildingLv == -1)
            {
                unlockSocBuildingLv = 0;
                SociatyBuildingUnlockConfig[] configs = ConfigManager.Instance.GetConfigDic<SociatyBuildingUnlockConfig>();
                foreach (var item in configs)
                {
                    var unlockBuilding = MapModel.Inst.currMapType == MapType.Local ? item.unlockBuilding : item.crossServerUnlockBuilding;
                    if (unlockBuilding != null && unlockBuilding.Length > 0)
                    {
                        for (int i = 0; i < unlockBuilding.Length; i++)
                        {
                            // Entries are [building sid, count]; entries shorter than two values
                            // or with a count of 0 do not unlock anything.
                            if (unlockBuilding[i].Length >= 2 && unlockBuilding[i][1] > 0)
                            {
                                unlockSocBuildingLv = (int)item.id;
                                return unlockSocBuildingLv;
                            }
                        }
                    }
                }
            }
            return unlockSocBuildingLv;
        }
    }

    /// <summary>
    /// 是否达到能建筑建筑的等级
    /// </summary>
    /// <returns></returns>
    public bool HasCanBuildSocBuilding()
    {
        // With a cached unlock level of 0 this is true for every level, since Level is at least 1.
        return Level >= GetUnlockSocBuildingLv;
    }
    /// <summary>
    /// Per-level cache of building sid to buildable count, filled lazily by GetCanBuildDicByLv and
    /// kept for the instance's lifetime.
    /// </summary>
    private Dictionary<int, Dictionary<long, int>> CanBuildSocityBuildingDic = new Dictionary<int, Dictionary<long, int>>();
    /// <summary>
    /// Building sid to the id of the first config row listing it, built once by
    /// GetUnlockLvCanBuildBySid.
    /// </summary>
    private Dictionary<long, int> SocityBuildingUnlockDic = null;

    /// <summary>
    /// 根据指定等级 获取可以建造的建筑 建筑sid和可建造个数
    /// </summary>
    /// <param name="lv"></param>
    /// <returns></returns>
    public Dictionary<long, int> GetCanBuildDicByLv(int lv)
    {
        // Builds the dictionary for a level once from the clamped unlock config and returns the
        // cached instance afterwards. A sid repeated within one row keeps the last count.
        if (!CanBuildSocityBuildingDic.ContainsKey(lv))
        {
            CanBuildSocityBuildingDic[lv] = new Dictionary<long, int>();
            SociatyBuildingUnlockConfig config = GetSocBuildingUnlockCConfigByLv(lv);
            // Chooses cross-server or local unlock data by the map type at the time the level is
            // first cached; later changes of map type read the cached result.
            var unlockBuilding = MapModel.Inst.currMapType == MapType.Local ? config.unlockBuilding : config.crossServerUnlockBuilding;
            if (unlockBuilding != null)
            {
                for (int i = 0; i < unlockBuilding.Length; i++)
                {
                    long sid = unlockBuilding[i][0];
                    int canBuildNum = (int)unlockBuilding[i][1];
                    CanBuildSocityBuildingDic[lv][sid] = canBuildNum;
                }
            }
        }

        return CanBuildSocityBuildingDic[lv];
    }

    /// <summary>
    /// 根据当前等级 获取可以建造的建筑 建筑sid和可建造个数
    /// </summary>
    /// <returns></returns>
    public Dictionary<long, int> GetCurrLvCanBuildDic
    {
        // The key is the level derived on each read, so it follows experience changes.
        get
        {
            return GetCanBuildDicByLv(Level);
        }
    }

    /// <summary>
    /// 根据建筑sid返回当前等级可建造个数
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public int GetCurrLvCanBuildNumBySid(long sid)
    {
        // Gives 0 for a building not listed at the current level.
        Dictionary<long, int> dic = GetCurrLvCanBuildDic;
        if (dic.ContainsKey(sid))
        {
            return dic[sid];
        }
        return 0;
    }

    /// <summary>
    /// 根据建筑sid获取可解锁这个图标的军团等级
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public int GetUnlockLvCanBuildBySid(long sid)
    {
        // Returns the id of the first config row, in array order, that lists the sid, even with a
        // count of 0, or -1 if no row lists it.
        if (SocityBuildingUnlockDic == null)
        {
            SocityBuildingUnlockDic = new Dictionary<long, int>();
            SociatyBuildingUnlockConfig[] configs = ConfigManager.Instance.GetConfigDic<SociatyBuildingUnlockConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                var unlockBuilding = MapModel.Inst.currMapType == MapType.Local ? configs[i].unlockBuilding : configs[i].crossServerUnlockBuilding;

                if (unlockBuilding != null)
                {
                    for (int j = 0; j < unlockBuilding.Length; j++)
                    {
                        long mapSid = unlockBuilding[j][0];
                        // Only the first occurrence is stored, so later rows do not overwrite an
                        // earlier unlock level.
                        if (!SocityBuildingUnlockDic.ContainsKey(mapSid))
                        {
                            SocityBuildingUnlockDic[mapSid] = (int)configs[i].id;
                        }
                    }
                }
            }
        }
        if (!SocityBuildingUnlockDic.ContainsKey(sid))
        {
            return -1;
        }
        return SocityBuildingUnlockDic[sid];
    }

    /// <summary>
    /// 下一级可建建筑个数改变
    /// </summary>
    /// <param name="bsid"></param>
    /// <returns></returns>
    public KeyValuePair<int, int> GetNextCanBuildNumChangeOnLv(long bsid)
    {
        // Searches the levels above the current one for the first where this building's count
        // exceeds the current count, returning (level, count), or (0, 0) if none does. Example: a
        // current count of 1 and a count of 2 first listed at level 5 give (5, 2).
        int currCanBuildNum = GetCurrLvCanBuildNumBySid(bsid);
        var tempDic = default(Dictionary<long, int>);
        // Every level visited is cached by GetCanBuildDicByLv as a side effect.
        for (int i = Level + 1; i <= MaxLevel; i++)
        {
            tempDic = GetCanBuildDicByLv(i);
            if (tempDic.ContainsKey(bsid) && currCanBuildNum < tempDic[bsid])
            {
                return new KeyValuePair<int, int>(i, tempDic[bsid]);
            }
        }
        return new KeyValuePair<int, int>(0, 0);
    }

    /// <summary>
    /// 是否开发地图上的军团建筑
    /// </summary>
    /// <returns></returns>
    public bool IsOpenMapSociatyBuilding()
    {
        // True when the max-level unlock config lists at least one building, whatever the current
        // level.
        var dic = GetCanBuildDicByLv(MaxLevel);
        return dic.Count > 0;
    }

    /// <summary>
    /// 获取对应等级开放的地图建筑列表
    /// </summary>
    /// <returns></returns>
    public List<MapBuildingConfig> GetOpenBuildingList()
    {
        // One MapBuildingConfig per sid listed at max level, in the order the dictionary
        // enumerates its keys.
        var configList = new List<MapBuildingConfig>();
        var dic = GetCanBuildDicByLv(MaxLevel);
        var buildingSidList = new List<long>(dic.Keys);

        for (int i = 0; i < buildingSidList.Count; i++)
        {
            configList.Add(ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(buildingSidList[i]));
        }
        return configList;
    }

    #endregion
}
