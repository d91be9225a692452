/*
 * Holds the client-side state for the country panel and mutates it only through server callbacks.
 * That state covers town ids per country split into owned, attacking and defending; win records
 * between countries; and the spy list with the remaining spy operations. OnReceiveGetCountryCity
 * rebuilds the town and record tables from scratch. The Add/Remove/InitOwnedManorList calls then
 * patch the owned lists. After every change, CalcTownAddAttr recomputes AllCountryCityIdList as
 * owned plus defending towns. Spy actions follow a check-then-send pattern: Check* methods show a
 * popup and return false on the first rule broken, and Send* methods update the local list only
 * after the server answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Def;
using YoukiaCore;
using YoukiaUnity.App;

public class CountryModel : ModelBase
{

    private static CountryModel m_Instance = null;
    public static CountryModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CountryModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Set from the server in OnReceiveSpyInfo and decremented locally after each successful assign
    /// or cancel, so both actions draw on one budget.
    /// </summary>
    private int m_nRemainSpyTime = 0;
    public int RemainSpyTime
    {
        get { return m_nRemainSpyTime; }
    }

    /// <summary>
    /// The countries InitTownsDic creates empty state tables for and IsNeedShowCountry accepts.
    /// </summary>
    public List<PlayerCountry> AllNeedShowCountrys = new List<PlayerCountry>() { PlayerCountry.Wei, PlayerCountry.Shu, PlayerCountry.Wu};

    /// <summary>
    /// Country to town state to town ids. Indexing a country that has no entry throws, so the
    /// getters below expect OnReceiveGetCountryCity or InitTownsDic to have run.
    /// </summary>
    private Dictionary<PlayerCountry, Dictionary<TownState, List<long>>> m_nCountryTownDic = new Dictionary<PlayerCountry, Dictionary<TownState, List<long>>>();

    private List<UserData> m_nSpyList = new List<UserData>();
    public List<UserData> SpyList { get { return m_nSpyList; } }

    private CountryViewTag m_nPreShowTag = CountryViewTag.Basic;
    public CountryViewTag PreShowTag
    {
        get { return m_nPreShowTag; }
    }

    /// <summary>
    /// Derived cache rebuilt by CalcTownAddAttr; callers should not edit it, since the next
    /// recalculation discards its contents.
    /// </summary>
    private Dictionary<PlayerCountry, List<long>> m_AllCountryCityIdList = new Dictionary<PlayerCountry, List<long>>();
    public Dictionary<PlayerCountry, List<long>> AllCountryCityIdList
    {
        get { return m_AllCountryCityIdList; }
    }

    /// <summary>
    /// Returns the cached list itself when the player's country is present. Otherwise it returns a
    /// new empty list that is not stored.
    /// </summary>
    public List<long> SelfCityList
    {
        get
        {
            if (m_AllCountryCityIdList.ContainsKey(PlayerModel.Inst.Country))
            {
                return m_AllCountryCityIdList[PlayerModel.Inst.Country];
            }
            else
            {
                return new List<long>();
            }
        }
    }

    /// <summary>
    /// Referring country to opponent country to the number stored from the server record.
    /// </summary>
    private Dictionary<PlayerCountry, Dictionary<PlayerCountry, int>> m_nRecordDic = new Dictionary<PlayerCountry, Dictionary<PlayerCountry, int>>();

    #region 初始化
    public CountryModel()
    {
    }

    private void InitTownsDic()
    {
        m_nCountryTownDic.Clear();
        for (int i = 0; i < AllNeedShowCountrys.Count; i++)
        {
            var country = AllNeedShowCountrys[i];
            var townStateDic = new Dictionary<TownState, List<long>>();
            townStateDic[TownState.Owned] = new List<long>();
            townStateDic[TownState.Attacking] = new List<long>();
            townStateDic[TownState.Defencing] = new List<long>();
            m_nCountryTownDic.Add(country, townStateDic);
        }
    }

    public bool IsNeedShowCountry( PlayerCountry _Country )
    {
        return AllNeedShowCountrys.Contains(_Country);
    }
    #endregion

    #region 打开国家界面
    /// <summary>
    /// Requests run strictly one after another: country towns, then official info, then spy info.
    /// The tag is stored only after all three replies arrive, so PreShowTag keeps its old value
    /// until then.
    /// </summary>
    public void OpenPanel(CountryViewTag tag = CountryViewTag.Basic)
    {
        SendGetCountryCity(() =>
        {
            OfficialModel.Instance.SendGetOfficialInfo(() =>
            {
                GetSpyInfo(() =>
                {
                    m_nPreShowTag = tag;
                });
            });
        });
    }

    /// <summary>
    /// Same first two requests as OpenPanel without the spy fetch; _CallBack is invoked directly
    /// and must not be null.
    /// </summary>
    public void GetInfo(CallBack _CallBack)
    {
        SendGetCountryCity(() => {
            OfficialModel.Instance.SendGetOfficialInfo(() => {
                _CallBack.Invoke();
            });
        });
    }

    public void ClearTag()
    {
        m_nPreShowTag = CountryViewTag.Basic;
    }
    #endregion

    #region 国家职位说明
    /// <summary>
    /// 国家官职帮助窗口
    /// </summary>
    public void ShowCountryOfficialHelpDesc()
    {
        string helpDesc = Lang.getLang("CountryOfficialDesc");
        PopViewManager.Instance.ShowIntroductionView(helpDesc);
    }
    #endregion

    #region 打开分配武将
    public void GetSpyInfo(CallBack back)
    {
        GameNetBase.getNet<CountryNet>().SendGetSpyInfo((userList, remainTimes) =>
            {
                OnReceiveSpyInfo(userList, remainTimes, back);
            });
    }

    /// <summary>
    /// Example: if GetOpSpyTimes gives 5 for the player's official level and the server sends 2,
    /// RemainSpyTime becomes 3.
    /// </summary>
    private void OnReceiveSpyInfo(List<UserData> userList, int remainTimes, CallBack back)
    {
        m_nSpyList.Clear();
        m_nSpyList.AddRange(userList);
        m_nRemainSpyTime = GetOpSpyTimes() - remainTimes;
        if (null != back)
        {
            back();
        }
    }
    #endregion

    #region 选择武将
    /// <summary>
    /// Checks run in order: official level permission, remaining operations, then list size against
    /// the global cap. Only the first failing check shows its popup.
    /// </summary>
    public bool CheckEnableAssainSpy()
    {
        if (!CanOpSpy())
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Country_CannoutAssignSpy"), "", "", "", 0);
            return false;
        }

        if (m_nRemainSpyTime <= 0)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Country_TimeRunOut"), "", "", "", 0);
            return false;
        }

        if (SpyList.Count >= GetMaxSpyNum())
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Country_SpyNumMax"), "", "", "", 0);
            return false;
        }

        return true;
    }

    public void SendSpyAssign(UserData data, CallBack back)
    {
        // On success the spy is appended locally. On failure the whole spy list and count are
        // fetched again to resync, and back runs after that refresh.
        GameNetBase.getNet<CountryNet>().SendAssignSpy(data.Uid, (bOpSucceed) =>
        {
            if (bOpSucceed)
            {
                OnReceiveSpyAssign(data, back);
            }
            else
            {
                GetSpyInfo(back);
            }
        });
    }

    private void OnReceiveSpyAssign(UserData data, CallBack back)
    {
        m_nSpyList.Add(data);
        m_nRemainSpyTime--;
        PopViewManager.Instance.ShowFloatView(Lang.get("Country_SpyAssignSucceed"));//LANG-GAME-PIPEI-184:派出间谍成功
        if (null != back)
        {
            back();
        }
    }
    #endregion

    #region 删除武将
    /// <summary>
    /// 检查是否能取消间谍
    /// </summary>
    /// <returns></returns>
    public bool CheckEnableRemoveSpy()
    {
        // Same first two checks as assigning; there is no list-size check, since removing can only
        // shrink the list.
        if (!CanOpSpy())
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Country_CannoutCancelSpy"), "", "", "", 0);
            return false;
        }

        if (m_nRemainSpyTime <= 0)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Country_TimeRunOut"), "", "", "", 0);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 删除武将
    /// </summary>
    public void SendSpyRemove(string roleUid, CallBack back)
    {
        GameNetBase.getNet<CountryNet>().SendRemoveSpy(roleUid, () =>
        {
            OnReceiveSpyCancel(roleUid, back);
        });
    }

    private void OnReceiveSpyCancel(string roleUid, CallBack back)
    {
        // Removes only the first entry with that uid. The remaining count is decremented even if
        // no entry matched.
        for (int i = 0; i < m_nSpyList.Count; i++)
        {
            if (m_nSpyList[i].Uid == roleUid)
            {
                m_nSpyList.RemoveAt(i);
                break;
            }
        }

        m_nRemainSpyTime--;
        PopViewManager.Instance.ShowFloatView(Lang.get("Country_SpyCancelSucceed"));//LANG-GAME-PIPEI-187:召回间谍成功
        if (null != back)
        {
            back();
        }
    }
    #endregion

    #region 搜索武将
    /// <summary>
    /// 搜索武将
    /// </summary>
    /// <param name="name">角色名</param>
    /// <param name="back"></param>
    public void SendSearchSpy(string name, CallBack<List<UserData>> back)
    {
        GameNetBase.getNet<CountryNet>().SendSearchFuzzyRoles(name, (userList) =>
        {
            OnReceiveSearchSpy(userList, back);
        });
    }

    private void OnReceiveSearchSpy(List<UserData> userList, CallBack<List<UserData>> back)
    {
        var searchResult = new List<UserData>();
        // Drops current spies and the player's own role, so results only offer roles that can
        // still be assigned.
        for (int i = 0; i < userList.Count; i++)
        {
            if (IsSpy(userList[i].Uid))
                continue;

            if (PlayerModel.Inst.Uid == userList[i].Uid)
                continue;

            searchResult.Add(userList[i]);
        }

        if (null != back)
        {
            back(searchResult);
        }
    }
    #endregion

    #region 间谍操作
    /// <summary>
    /// 能否操作间谍
    /// </summary>
    /// <returns></returns>
    public bool CanOpSpy()
    {
        // Both the permission and the operation count come from OfficialModel, keyed by the
        // player's official level.
        long lv = PlayerModel.Inst.OfficialLv;
        return OfficialModel.Instance.IfCanAssignOrCancelSpy(lv);
    }
    /// <summary>
    /// 间谍可操作次数
    /// </summary>
    /// <returns></returns>
    public int GetOpSpyTimes()
    {
        long lv = PlayerModel.Inst.OfficialLv;
        return OfficialModel.Instance.GetAssignOrCancelSpyTimes(lv);
    }

    public int GetMaxSpyNum()
    {
        // The cap is a global definition stored as a string and parsed on each call.
        return GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Country_MaxSpyNum));
    }

    public bool IsSpy(string roleUid)
    {
        for (int i = 0; i < m_nSpyList.Count; i++)
        {
            if (m_nSpyList[i].Uid == roleUid)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region 征服城池
    public void InitOwnedManorList(Dictionary<PlayerCountry, List<long>> _OwnDic)
    {
        // Only the owned list of each listed country is replaced, and it is the caller's list
        // object, not a copy. A country missing from m_nCountryTownDic throws. Unlike Add and
        // Remove, no update event is dispatched.
        var countrKeys = new List<PlayerCountry>(_OwnDic.Keys);
        for (int i = 0; i < countrKeys.Count; i++)
        {
            m_nCountryTownDic[countrKeys[i]][TownState.Owned] = _OwnDic[countrKeys[i]];
        }

        CalcTownAddAttr();
    }

    public void AddOwnedManorList(PlayerCountry _Country, long citysid)
    {
        // The list is created if missing; ids are appended without a duplicate check, so adding
        // the same city twice counts it twice.
        if (null == m_nCountryTownDic[_Country][TownState.Owned])
        {
            m_nCountryTownDic[_Country][TownState.Owned] = new List<long>();
        }

        m_nCountryTownDic[_Country][TownState.Owned].Add(citysid);

        CalcTownAddAttr();
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnCountryUpdate);
    }

    public void RemoveOwnedManorList(PlayerCountry _Country, long citysid)
    {
        // A null or empty owned list returns before recalculating or dispatching. An id that is
        // absent from a non-empty list still triggers both.
        if (null == m_nCountryTownDic[_Country][TownState.Owned])
        {
            return;
        }
        if (m_nCountryTownDic[_Country][TownState.Owned].Count <= 0)
        {
            return;
        }

        m_nCountryTownDic[_Country][TownState.Owned].Remove(citysid);

        CalcTownAddAttr();
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnCountryUpdate);
    }

    public void SendGetCountryCity(CallBack back)
    {
        GameNetBase.getNet<CountryNet>().SendGetCountryCity((_Ret) =>
        {
            OnReceiveGetCountryCity(_Ret, back);
        });
    }

    private void OnReceiveGetCountryCity(List<CountryTownData> _CountryTownData, CallBack back)
    {
        // Both tables are cleared and rebuilt only from this reply, so countries absent from it
        // disappear and later lookups for them throw.
        m_nCountryTownDic.Clear();
        m_nRecordDic.Clear();

        for (int i = 0; i < _CountryTownData.Count; i++)
        {
            var data = _CountryTownData[i];

            var townStateDic = new Dictionary<TownState, List<long>>();
            townStateDic[TownState.Owned] = new List<long>();
            townStateDic[TownState.Attacking] = new List<long>();
            townStateDic[TownState.Defencing] = new List<long>();
            m_nCountryTownDic.Add(data.Country, townStateDic);
            m_nRecordDic.Add(data.Country, new Dictionary<PlayerCountry, int>());

            // Example: OwnCitys [1,2] and FightCitys [2,3] give Owned [1], Defencing [2] and
            // Attacking [3]. A contested city that the country owns is listed as defending, and
            // one it does not own as attacking.
            for (int j = 0; j < data.OwnCitys.Count; j++)
            {
                if (!data.FightCitys.Contains(data.OwnCitys[j]))
                    m_nCountryTownDic[data.Country][TownState.Owned].Add(data.OwnCitys[j]);
            }
            for (int j = 0; j < data.FightCitys.Count; j++)
            {
                if (!data.OwnCitys.Contains(data.FightCitys[j]))
                    m_nCountryTownDic[data.Country][TownState.Attacking].Add(data.FightCitys[j]);
                else
                    m_nCountryTownDic[data.Country][TownState.Defencing].Add(data.FightCitys[j]);
            }

            //[{Country,Num},...]
            for (int j = 0; j < data.Record.Value.Length; j++)
            {
                var arr = data.Record.Value[j] as ErlArray;
                // Pairs shorter than two values are skipped, and a repeated opponent country keeps
                // the last number.
                if (arr.Value.Length >= 2)
                {
                    var country = (PlayerCountry)GameUtils.Str2Int(arr.Value[0].getValueString());
                    var num = GameUtils.Str2Int(arr.Value[1].getValueString());
                    m_nRecordDic[data.Country][country] = num;
                }
            }
        }
        CalcTownAddAttr();
        if (null != back)
        {
            back();
        }
    }

    public int GetWinRecordByCountry( PlayerCountry _ReferCountry,PlayerCountry country )
    {
        // Returns -1 when no record exists against that country; a referring country missing from
        // the table throws.
        if( m_nRecordDic[_ReferCountry].ContainsKey(country))
        {
            return m_nRecordDic[_ReferCountry][country];
        }        
        return -1;
    }

    private void CalcTownAddAttr()
    {
        // Attacking towns are left out, so each country's list covers towns it holds, whether they
        // are contested or not. Each country gets a new list, so a list obtained earlier is
        // replaced rather than modified.
        m_AllCountryCityIdList.Clear();

        if (null != m_nCountryTownDic)
        {
            var keys = new List<PlayerCountry>(m_nCountryTownDic.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                var country = keys[i];
                var curCountryTownList = new List<long>();
                if (m_nCountryTownDic[country].ContainsKey(TownState.Owned))
                {
                    curCountryTownList.AddRange(m_nCountryTownDic[country][TownState.Owned]);
                }
                if (m_nCountryTownDic[country].ContainsKey(TownState.Defencing))
                {
                    curCountryTownList.AddRange(m_nCountryTownDic[country][TownState.Defencing]);
                }

                m_AllCountryCityIdList[country] = new List<long>();
                m_AllCountryCityIdList[country].AddRange(curCountryTownList);
            }
        }
    }

    public string GetTownStateName(TownState state)
    {
        int stateKey = (int)state;//避免大小写不匹配问题
        // For example, a state whose numeric value is 2 looks up "Country_Manor_State_2".
        var key = string.Format("Country_Manor_State_{0}", stateKey);
        return Lang.get(key);
    }

    public int GetTownNumByState(PlayerCountry _Country,TownState state)
    {
        int num = 0;
        if (m_nCountryTownDic[_Country].ContainsKey(state))
        {
            num = m_nCountryTownDic[_Country][state].Count;
        }
        return num;
    }

    public int GetTownNumByStateOutTotalPower(PlayerCountry _Country, TownState _State,out int _TotalPower)
    {
        var cityIDList = GetTownsByState(_Country, _State);
        MapAreaTownConfig[] configArr = new MapAreaTownConfig[cityIDList.Count];

        int power = 0;
        for (int i = 0; i < cityIDList.Count; i++)
        {
            power += ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(cityIDList[i]).Power;
        }
        _TotalPower = power;
        return configArr.Length;
    }

    /// <summary>
    /// Returns a copy, so callers can change it without touching the stored lists.
    /// </summary>
    public List<long> GetTownsByState(PlayerCountry _Country,TownState state)
    {
        var list = new List<long>();
        if (m_nCountryTownDic[_Country].ContainsKey(state))
        {
            list.AddRange(m_nCountryTownDic[_Country][state]);
        }
        return list;
    }

    /// <summary>
    /// Gives the same ids as the country's AllCountryCityIdList entry, but reads the state tables
    /// directly instead of the cache.
    /// </summary>
    public List<long> GetOwnedCountrySids(PlayerCountry _Country)
    {
        var list = new List<long>();
        if (m_nCountryTownDic[_Country].ContainsKey(TownState.Owned))
        {
            list.AddRange(m_nCountryTownDic[_Country][TownState.Owned]);
        }
        if (m_nCountryTownDic[_Country].ContainsKey(TownState.Defencing))
        {
            list.AddRange(m_nCountryTownDic[_Country][TownState.Defencing]);
        }
        return list;    
    }

    public List<long> GetOccupyTownSIDsOutTotalPower(PlayerCountry _Country,out int _TotalPower)
    {
        var cityIDList = GetOwnedCountrySids(_Country);
        MapAreaTownConfig[] configArr = new MapAreaTownConfig[cityIDList.Count];
        int power = 0;
        for (int i = 0; i < cityIDList.Count; i++)
        {
            power += ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(cityIDList[i]).Power;
        }
        _TotalPower = power;
        return cityIDList;
    }
    #endregion

    /// <summary>
    /// Only the city-id cache is cleared before the singleton is dropped; the next Instance access
    /// builds a new model.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        m_AllCountryCityIdList.Clear();
        m_Instance = null;
    }

}

/// <summary>
/// One country's slice of the country-city reply, consumed by OnReceiveGetCountryCity. Record is
/// kept as the raw array of [country, number] pairs.
/// </summary>
public class CountryTownData
{
    public PlayerCountry Country;
    public List<int> OwnCitys;
    public List<int> FightCitys;
    public ErlArray Record;

    public CountryTownData(PlayerCountry _Country, List<int> _OwnCitys, List<int> _FightCitys,ErlArray _Record)
    {
        Country = _Country;
        OwnCitys = _OwnCitys;
        FightCitys = _FightCitys;
        Record = _Record;
    }
}
