/*
 * Keeps the client-side record of a country's ruling offices, national policies and edicts as
 * timed queue entries, and turns the entries that apply to the local player into buffs. Server
 * replies (SendGetMonarchInfo, SendGetPolicy, appointment and policy requests) and push handlers
 * write into m_nQueueList through AddQueueData. After each accepted change, AddQueueData rebuilds
 * the buff list with ReCaculateSumAttAttr and rearms a single timer with SetNextRefresgQueueTime.
 * When that timer fires, RefreshQueueData moves expired entries to their next state or drops them,
 * then rearms the timer. A second list, m_nOtherQueueList, holds policies and edicts of other
 * countries or guilds and feeds only GetOtherCountryAttrByInfluence.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using YoukiaCore;
using System.Linq;

public class MonarchModel : ModelBase
{
    #region Base
    /// <summary>
    /// Lazily created singleton; Dispose sets it back to null, so the next Instance access builds a
    /// fresh model whose config lists are copied again in the constructor.
    /// </summary>
    static MonarchModel m_Instance;
    /// <summary>
    /// While false, OpenPanel and ConfirmHasGetPolicyData call SendGetPolicy before continuing;
    /// Dispose resets it to false.
    /// </summary>
    bool m_bGetPolicyData = false;

    public static MonarchModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MonarchModel();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later updates, and any change they make
    /// alters the model's own state.
    /// </summary>
    public List<MonarchQueueData> QueueList
    {
        get
        {
            return m_nQueueList;
        }
    }

    public List<NationalPolicyConfig> PolicyList
    {
        get
        {
            return m_nPolicyList;
        }
    }

    /// <summary>
    /// Entries for other countries' policies and for edicts, added by AddOtherQueue and keyed by
    /// type, sid and country; they never reach ReCaculateSumAttAttr.
    /// </summary>
    public List<MonarchQueueData> OtherQueueList
    {
        get
        {
            return m_nOtherQueueList;
        }
    }

    /// <summary>
    /// Own-country queue; AddQueueData keeps at most one entry per (Type, Sid) pair, and each
    /// entry's state and end time drive both the buff list and the refresh timer.
    /// </summary>
    List<MonarchQueueData> m_nQueueList = new List<MonarchQueueData>();
    /// <summary>
    /// Current office holders. UpdateOfficeData keeps at most one holder per office id, and
    /// SendGetMonarchInfo replaces the whole list from the server reply.
    /// </summary>
    List<UserData> m_nOfficeList = new List<UserData>();
    List<long> m_nCurBuffIdList = new List<long>();
    /// <summary>
    /// Config tables copied in the constructor; every lookup below scans one of them linearly and
    /// returns the first match, or null when nothing matches.
    /// </summary>
    List<ChamberlainConfig> m_nChamberlainList = new List<ChamberlainConfig>();
    List<MonarchConfig> m_nMonarchList = new List<MonarchConfig>();
    List<ImperialEdictConfig> m_nImperialEdictConfig = new List<ImperialEdictConfig>();
    List<NationalPolicyConfig> m_nPolicyList = new List<NationalPolicyConfig>();
    List<MonarchQueueData> m_nOtherQueueList = new List<MonarchQueueData>();


    /// <summary>
    /// Snapshots every config of the four kinds, replacing the empty lists created by the field
    /// initialisers.
    /// </summary>
    public MonarchModel()
    {
        m_nChamberlainList = new List<ChamberlainConfig>(ConfigManager.Instance.GetConfigDic<ChamberlainConfig>());
        m_nMonarchList = new List<MonarchConfig>(ConfigManager.Instance.GetConfigDic<MonarchConfig>());
        m_nPolicyList = new List<NationalPolicyConfig>(ConfigManager.Instance.GetConfigDic<NationalPolicyConfig>());
        m_nImperialEdictConfig = new List<ImperialEdictConfig>(ConfigManager.Instance.GetConfigDic<ImperialEdictConfig>());
    }

    public void Init()
    {
    }
    #endregion


    #region InitData
    /// <summary>
    /// Registers the lord of the player's country and the king from uids known at login, so later
    /// checks can find a holder before any panel is opened. An empty uid or "0" means the post is
    /// vacant.
    /// </summary>
    public void InitMonarchData(string monarchUid, string kingUid)
    {
        // Without a country there is no lord config to match against, so nothing is registered.
        if (PlayerModel.Inst.Country == PlayerCountry.None)
            return;

        if (!string.IsNullOrEmpty(monarchUid) && monarchUid != "0")
        {
            ChamberlainConfig monarchCfg = GetCurLordChamberlainConfig();
            if (monarchCfg != null)
            {
                // Name, union name and icon are not known here, so blanks are stored.
                // UpdateOfficeData also queues a Monarch entry that starts at the current time.
                UpdateOfficeData((int)monarchCfg.id, monarchUid, "", "", 0);
                // Only the holder's own client fetches full data; the callback is empty because
                // SendGetMonarchInfo dispatches MonarchUpdate itself.
                if ((monarchUid == PlayerModel.Inst.Uid))
                    SendGetMonarchInfo(() =>
                    {
                    });
            }
        }

        if (!string.IsNullOrEmpty(kingUid) && kingUid != "0")
        {
            // The king's office is the Lord-type chamberlain config whose country is 0, whatever
            // the player's own country is.
            ChamberlainConfig kingCfg = GetKingChamberConfig();
            if (kingCfg != null)
            {
                UpdateOfficeData((int)kingCfg.id, kingUid, "", "", 0);
                if ((kingUid == PlayerModel.Inst.Uid))
                    SendGetMonarchInfo(() =>
                    {
                    });
            }
        }
    }
    #endregion

    /// <summary>
    /// Requests are chained so that each one starts inside the previous reply: monarch info, then
    /// official info, then policies if not yet loaded. The view opens only from inside the last
    /// callback.
    /// </summary>
    public void OpenPanel()
    {
        Instance.SendGetMonarchInfo(() =>
        {
            OfficialModel.Instance.SendGetOfficialInfo(() =>
            {
                if (!m_bGetPolicyData)
                {
                    SendGetPolicy(() =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchView);
                    });
                }
                else
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchView);
                }
            });
        });
    }

    /// <summary>
    /// Empties the queue before dropping the singleton, so anyone still holding the QueueList
    /// reference sees an empty list.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        m_bGetPolicyData = false;
        m_nQueueList.Clear();
        m_Instance = null;
    }

    /// <summary>
    /// Drops every King and ImperialEdict entry and rebuilds the buffs and the timer without them;
    /// the entries come back only through later updates, such as UpdateOfficeData or
    /// UpdatImperialEdict.
    /// </summary>
    public void OnReceiveKingUpdate()
    {
        ClearQueueListByType(MonarchQueueType.King);
        ClearQueueListByType(MonarchQueueType.ImperialEdict);
        ReCaculateSumAttAttr();
        SetNextRefresgQueueTime();
        Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);
    }

    /// <summary>
    /// For the player's own country, clears Monarch, NationPolicy and Office entries plus the
    /// holder list; for another country, clears only that country's mirror entries. Edict entries
    /// are left alone in both cases.
    /// </summary>
    public void OnReceiveMonarchUpdate(PlayerCountry country)
    {
        if (country == PlayerModel.Inst.Country)
        {
            ClearQueueListByType(MonarchQueueType.Monarch);
            ClearQueueListByType(MonarchQueueType.NationPolicy);
            ClearQueueListByType(MonarchQueueType.Office);
            // With the holders cleared, CheckHasLordNow and GetCurLordUid report no lord until
            // SendGetMonarchInfo or UpdateOfficeData refills the list.
            m_nOfficeList.Clear();
            ReCaculateSumAttAttr();
            SetNextRefresgQueueTime();
        }
        else
        {
            ClearOtherQueueListByType(MonarchQueueType.Monarch);
            ClearOtherQueueListByType(MonarchQueueType.NationPolicy);
            ClearOtherQueueListByType(MonarchQueueType.Office);
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);
    }


    /// <summary>
    /// Gathers the buff ids of mirror entries that match the country (unless it is None) or the
    /// guild uid (unless it is empty), maps them to attribute ids and applies them to originValue.
    /// With country None and an empty guild uid, nothing matches and originValue comes back
    /// unchanged.
    /// </summary>
    public double GetOtherCountryAttrByInfluence(double originValue, AddAttrType type, PlayerCountry country, string sociatyUid)
    {
        List<long> totalAttrIdList = new List<long>();
        List<long> totalBuffIdList = new List<long>();
        for (int i = 0; i < m_nOtherQueueList.Count; i++)
        {
            if ((country != PlayerCountry.None && m_nOtherQueueList[i].Country == country) ||
                (!string.IsNullOrEmpty(sociatyUid) && m_nOtherQueueList[i].SociatyUid == sociatyUid))
            {
                // The match is a single "or" test, so an entry that matches both the country and
                // the guild still contributes its buffs only once.
                totalBuffIdList.AddRange(new List<long>(m_nOtherQueueList[i].BuffId));
            }
        }

        for (int i = 0; i < totalBuffIdList.Count; i++)
        {
            long attrId = BuffModel.Instance.GetBuffAttrId(totalBuffIdList[i]);
            // An attribute id of 0 means the buff has no attribute, so it is skipped.
            if (attrId != 0L)
            {
                totalAttrIdList.Add(attrId);
            }
        }

        // Returns the input untouched when nothing applies, which avoids calling AddAttrModel with
        // an empty list.
        if (totalAttrIdList.Count <= 0)
            return originValue;

        return AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(originValue, type, totalAttrIdList);
    }

    /// <summary>
    /// Mirrors every current edict into the other-country list, with each edict's own guild uid.
    /// </summary>
    public void InitCountryMonarchData()
    {
        var imperialList = ImperialEdictModel.Inst.GetImperialEdictDataList();
        for (int i = 0; i < imperialList.Count; i++)
        {
            // Edicts are always filed under PlayerCountry.QunXiong, so the country key used in
            // GetOtherQueueData must be QunXiong to find them.
            AddOtherQueue(MonarchQueueType.ImperialEdict, (int)imperialList[i].Config.id, imperialList[i].Config.BuffId, PlayerCountry.QunXiong, imperialList[i].sociatyUid, "");
        }
    }

    /// <summary>
    /// Each element of the array is a policy sid sent as text. Sids that have no
    /// NationalPolicyConfig are skipped, and the rest are mirrored with no state or times.
    /// </summary>
    public void InitOtherMonarchData(PlayerCountry country, ErlArray array)
    {
        int count = array.Value.Length;
        for (int i = 0; i < count; i++)
        {
            int policySid = GameUtils.Str2Int(array.Value[i].getValueString());
            NationalPolicyConfig policyData = GetNationalPolicyConfig(policySid);
            if (policyData != null)
            {
                AddOtherQueue(MonarchQueueType.NationPolicy, policySid, policyData.buffId, country, "", "");
            }
        }
    }

    /// <summary>
    /// Update-or-insert keyed by type, sid and country. An existing entry gets only its country,
    /// guild and player refreshed; the buff ids passed in are used only when a new entry is
    /// created.
    /// </summary>
    void AddOtherQueue(MonarchQueueType type, int sid, long[] buffSid, PlayerCountry country, string sociatyUid,string playerUid)
    {
        MonarchQueueData queueData = GetOtherQueueData(type, sid, country);
        if (queueData != null)
        {
            queueData.UpdateOtherData(country, sociatyUid, playerUid);
        }
        else
        {
            queueData = new MonarchQueueData(type, sid, buffSid, country, sociatyUid, playerUid);
            m_nOtherQueueList.Add(queueData);
        }
    }

    /// <summary>
    /// The Valid state adds or refreshes the mirror entry. Any other state removes every mirror
    /// entry with this sid through ClearOtherQueueListByTypeAndSid, which does not match on
    /// country.
    /// </summary>
    public void UpdateOtherNationPolicy(int policySid, int _state, PlayerCountry country)
    {
        MonarchQueueState state = (MonarchQueueState)_state;
        NationalPolicyConfig policyConfig = GetNationalPolicyConfig(policySid);
        if (policyConfig != null)
        {
            if (state == MonarchQueueState.Valid)
            {
                AddOtherQueue(MonarchQueueType.NationPolicy, policySid, policyConfig.buffId, country, "", "");
            }
            else
            {
                ClearOtherQueueListByTypeAndSid(MonarchQueueType.NationPolicy, policySid);
            }
        }
    }

    /// <summary>
    /// Same rule as for policies: Valid adds the edict under QunXiong with its guild uid, and any
    /// other state removes all mirror entries for this edict sid.
    /// </summary>
    public void UpdateOtherImperialEdictData(int policySid, int _state, string sociatyUid = "")
    {
        MonarchQueueState state = (MonarchQueueState)_state;
        ImperialEdictConfig monarchConfig = GetImperialEdictConfig(policySid);
        if (monarchConfig != null)
        {
            if (state == MonarchQueueState.Valid)
            {
                AddOtherQueue(MonarchQueueType.ImperialEdict, policySid, monarchConfig.BuffId, PlayerCountry.QunXiong, sociatyUid, "");
            }
            else
            {
                ClearOtherQueueListByTypeAndSid(MonarchQueueType.ImperialEdict, policySid);
            }
        }
    }

    /// <summary>
    /// Builds a new list, but the entries in it are the model's own objects.
    /// </summary>
    public List<MonarchQueueData> GetOtherQueueData(MonarchQueueType type)
    {
        List<MonarchQueueData> lst = new List<MonarchQueueData>();
        for (int i = 0; i < m_nOtherQueueList.Count; i++)
        {
            if (m_nOtherQueueList[i].Type == type)
            {
                lst.Add(m_nOtherQueueList[i]);
            }
        }
        return lst;
    }

    /// <summary>
    /// Returns the first entry that matches all three keys; AddOtherQueue relies on this lookup to
    /// avoid duplicates.
    /// </summary>
    public MonarchQueueData GetOtherQueueData(MonarchQueueType type, long sid,PlayerCountry country)
    {
        for (int i = 0; i < m_nOtherQueueList.Count; i++)
        {
            if (m_nOtherQueueList[i].Type == type && m_nOtherQueueList[i].Sid == sid && m_nOtherQueueList[i].Country == country)
            {
                return m_nOtherQueueList[i];
            }
        }
        return null;
    }

    public void ClearOtherQueueListByType(MonarchQueueType type)
    {
        // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
        for (int i = m_nOtherQueueList.Count - 1; i >= 0; i--)
        {
            if (m_nOtherQueueList[i].Type == type)
            {
                m_nOtherQueueList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Matches on type and sid only, so the entries for every country go together.
    /// </summary>
    public void ClearOtherQueueListByTypeAndSid(MonarchQueueType type, long sid)
    {
        for (int i = m_nOtherQueueList.Count - 1; i >= 0; i--)
        {
            if (m_nOtherQueueList[i].Type == type && m_nOtherQueueList[i].Sid == sid)
            {
                m_nOtherQueueList.RemoveAt(i);
            }
        }
    }

    public MonarchConfig GetCurMonarchConfig()
    {
        return GetMonarchConfig(PlayerModel.Inst.Country);
    }

    /// <summary>
    /// Compares the enum's numeric value with the config's country field. This overload is picked
    /// for PlayerCountry arguments, and the long overload below is picked for ids.
    /// </summary>
    public MonarchConfig GetMonarchConfig(PlayerCountry country)
    {
        for (int i = 0; i < m_nMonarchList.Count; i++)
        {
            if (m_nMonarchList[i].country == (int)country)
            {
                return m_nMonarchList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Maps each capital city sid to a town type: a config with country 4 gives TownType.Country,
    /// and any other gives City. Dictionary.Add throws ArgumentException if two configs share a
    /// city.
    /// </summary>
    public Dictionary<long, TownType> GetMonarchConfigDic()
    {
        Dictionary<long, TownType> dic = new Dictionary<long, TownType>();
        for (int i = 0; i < m_nMonarchList.Count; i++)
        {
            dic.Add(m_nMonarchList[i].city, m_nMonarchList[i].country == 4 ? TownType.Country : TownType.City);
        }
        return dic;
    }

    /// <summary>
    /// Needs both the Lord type and the player's country to match; returns null when the player has
    /// no country entry.
    /// </summary>
    public ChamberlainConfig GetCurLordChamberlainConfig()
    {
        PlayerCountry country = PlayerModel.Inst.Country;
        for (int i = 0; i < m_nChamberlainList.Count; i++)
        {
            if (m_nChamberlainList[i].type == (int)ChamberlainOffceType.Lord && m_nChamberlainList[i].country == (int)PlayerModel.Inst.Country)
            {
                return m_nChamberlainList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A city value of 0 is treated as no capital, so null is returned without asking MapTownModel.
    /// </summary>
    public MiniMapTownData GetCapitalData()
    {
        MonarchConfig monarchCfg = GetCurMonarchConfig();
        if (monarchCfg == null)
        {
            return null;
        }

        if (monarchCfg.city == 0)
        {
            return null;
        }

        long townSid = monarchCfg.city;
        return MapTownModel.Inst.GetTownData(townSid);
    }

    /// <summary>
    /// None and QunXiong count as unoccupied. For example, a capital held by QunXiong gives false
    /// here, false in CheckCapitaclIsOccupyByMyCountry and true in CheckCapitaclIsNotOccupyAnyone.
    /// When no town data exists, all three return false.
    /// </summary>
    public bool CheckCapitaclIsOccupyByOtherCountry()
    {
        MiniMapTownData data = GetCapitalData();
        if (data != null)
        {
            PlayerCountry country = (PlayerCountry)data.Country;
            if (country == PlayerCountry.None || country == PlayerCountry.QunXiong)
            {
                return false;
            }

            return PlayerModel.Inst.Country != country;
        }

        return false;
    }

    public bool CheckCapitaclIsOccupyByMyCountry()
    {
        MiniMapTownData data = GetCapitalData();
        if (data != null)
        {
            PlayerCountry country = (PlayerCountry)data.Country;
            if (country == PlayerCountry.None || country == PlayerCountry.QunXiong)
            {
                return false;
            }

            return PlayerModel.Inst.Country == country;
        }

        return false;
    }

    public bool CheckCapitaclIsNotOccupyAnyone()
    {
        MiniMapTownData data = GetCapitalData();
        if (data != null)
        {
            PlayerCountry country = (PlayerCountry)data.Country;
            if (country == PlayerCountry.None || country == PlayerCountry.QunXiong)
            {
                return true;
            }

            return false;
        }

        return false;
    }


    /// <summary>
    /// True only if the player is in a guild, that guild holds the capital, and the player's rank
    /// in it is President.
    /// </summary>
    public bool CheckEnableAssignMonarch()
    {
        if (SociatySystemModel.Inst.HasSociaty() == false)
        {
            return false;
        }

        MiniMapTownData data = GetCapitalData();
        if (data != null)
        {
            if (data.SociatyUid == SociatySystemModel.Inst.GetMySociatyUid() && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
            {
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// Counts Monarch entries in any state.
    /// </summary>
    public bool CheckCapitaclHasAssignMonarch()
    {
        List<MonarchQueueData> lst = GetQueueData(MonarchQueueType.Monarch);
        if (lst.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first NationPolicy entry in list order, whether it is in Prepare, Valid or
    /// ColdDown.
    /// </summary>
    public MonarchQueueData GetCurNationPolicy()
    {
        List<MonarchQueueData> lst = GetQueueData(MonarchQueueType.NationPolicy);
        if (lst.Count > 0)
        {
            return lst[0];
        }
        return null;
    }

    /// <summary>
    /// Builds the entry's end time from the state: Prepare adds readyTime, Valid adds validTime and
    /// ColdDown adds cd, all measured from now. For example, with now at 1000, state Valid and
    /// validTime 3600, the entry runs from 1000 to 4600.
    /// </summary>
    public void UpdateNationPolicy(int policySid, int _state)
    {
        MonarchQueueState state = (MonarchQueueState)_state;
        int now = (int)TimeKit.GetNowUnixTime();
        NationalPolicyConfig policyConfig = GetNationalPolicyConfig(policySid);
        if (policyConfig != null)
        {
            int endTime = 0;
            // Any other state leaves endTime at 0, which AddQueueData treats as an entry with no
            // end.
            if (state == MonarchQueueState.Prepare)
            {
                endTime = now + policyConfig.readyTime;
            }
            else if (state == MonarchQueueState.Valid)
            {
                endTime = now + policyConfig.validTime;
            }
            else if (state == MonarchQueueState.ColdDown)
            {
                endTime = now + policyConfig.cd;
            }

            // The local player's uid is stored so that ReCaculateSumAttAttr counts this policy
            // once it reaches Valid.
            AddQueueData(MonarchQueueType.NationPolicy, policySid, state, now, endTime, policyConfig.buffId, "", PlayerModel.Inst.Uid);
            Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);
        }
    }


    /// <summary>
    /// Prepare and ColdDown get an end time from the edict config, and Valid gets none. Any other
    /// state removes the entry. The other-country mirror is updated afterwards in every case.
    /// </summary>
    public void UpdatImperialEdict(string sociatyId, long policySid, int _state)
    {
        MonarchQueueState state = (MonarchQueueState)_state;
        int now = (int)TimeKit.GetNowUnixTime();
        ImperialEdictData data = ImperialEdictModel.Inst.GetImperialEdictData(policySid);
        if (data != null)
        {
            if (state == MonarchQueueState.Prepare)
            {
                var endTime = now + data.Config.readyTime;
                AddQueueData(MonarchQueueType.ImperialEdict, policySid, state, now, endTime, data.Config.BuffId, sociatyId, "");
            }
            else if (state == MonarchQueueState.Valid)
            {
                // 0 means no end: AddQueueData skips its time checks, ReCaculateSumAttAttr gives
                // the buff a duration of -1, and RefreshQueueData never advances edicts.
                var endTime = 0;
                AddQueueData(MonarchQueueType.ImperialEdict, policySid, state, now, endTime, data.Config.BuffId, sociatyId, "");
            }
            else if (state == MonarchQueueState.ColdDown)
            {
                int endTime = now + data.Config.cd;
                AddQueueData(MonarchQueueType.ImperialEdict, policySid, state, now, endTime, data.Config.BuffId, sociatyId, "");
            }
            else
            {
                ClearQueueListByTypeAndSid(MonarchQueueType.ImperialEdict, policySid);
            }
            // Only Valid keeps a mirror entry, so an edict in Prepare or ColdDown is removed from
            // m_nOtherQueueList.
            UpdateOtherImperialEdictData((int)policySid, _state, sociatyId);
        }
    }


    /// <summary>
    /// The reply array holds the current time at index 0, appointed officials at 1, dismissed
    /// officials at 2 and policies at 3. The holder list and the Monarch and Office entries are
    /// rebuilt from it, and edicts are copied from ImperialEdictModel. The callback runs after
    /// MonarchUpdate has been dispatched.
    /// </summary>
    public void SendGetMonarchInfo(CallBack back)
    {
        int country = (int)PlayerModel.Inst.Country;
        GameNetBase.getNet<MonarchNet>().GetInfo(country, (ErlArray array) =>
        {
            //帝王的时间信息
            //[iCurTid, SysDateTime, Info] :: [integer, datetime(), Info]
            int time0 = GameUtils.Str2Int(array.Value[0].getValueString()); ;

            //任免的官员列表
            //[OfficialInfo] :: [OfficialInfo,Info]
            ErlArray infoList = array.Value[1] as ErlArray;
            // Clearing both entry types before re-adding them drops offices that are no longer
            // held; cooldowns come back below from the dismissed list.
            List<UserData> dataList = ParseOfficeData(infoList);
            m_nOfficeList.Clear();
            m_nOfficeList.AddRange(dataList);
            ClearQueueListByType(MonarchQueueType.Monarch);
            ClearQueueListByType(MonarchQueueType.Office);
            for (int i = 0; i < m_nOfficeList.Count; i++)
            {
                // Assumes every office id in the reply has a ChamberlainConfig entry.
                ChamberlainConfig cfg = GetChamberlainConfig(m_nOfficeList[i].Official);
                // A Lord holder becomes a Monarch entry lasting the country's monarch time from
                // time0; any other office becomes an Office entry with no end.
                if (cfg.type == (int)ChamberlainOffceType.Lord)
                {
                    MonarchConfig monarchCfg = GetCurMonarchConfig();
                    AddQueueData(MonarchQueueType.Monarch, m_nOfficeList[i].Official, MonarchQueueState.Valid, time0,
                        time0 + monarchCfg.time, cfg.buffId, m_nOfficeList[i].UnionUid, m_nOfficeList[i].Uid);
                }
                else
                {
                    AddQueueData(MonarchQueueType.Office, m_nOfficeList[i].Official, MonarchQueueState.Valid, time0,
                        0, cfg.buffId, m_nOfficeList[i].UnionUid, m_nOfficeList[i].Uid);
                }
            }

            //被罢免的官员列表
            //[OfficialOffInfo] :: [OfficialOffInfo,Info]
            ErlArray offArr = array.Value[2] as ErlArray;
            // Each dismissed office is [sid, time]. Its cooldown runs from that time for cd
            // seconds, and AddQueueData drops it if that period has already passed.
            for (int i = 0; i < offArr.Value.Length; i++)
            {
                ErlArray infoArr = offArr.Value[i] as ErlArray;
                int officialSid = GameUtils.Str2Int(infoArr.Value[0].getValueString());
                int targetTime = GameUtils.Str2Int(infoArr.Value[1].getValueString());
                ChamberlainConfig cfg = GetChamberlainConfig(officialSid);
                if (cfg != null)
                {
                    AddQueueData(MonarchQueueType.Office, officialSid, MonarchQueueState.ColdDown, targetTime, targetTime + cfg.cd, cfg.buffId, "", "");
                }
            }

            //有一些国策在生效，要做倒计时
            //[PoliceProInfo] :: [PoliceProInfo,Info]
            ErlArray policyArr = array.Value[3] as ErlArray;
            int policyCount = policyArr.Value.Length;
            for (int i = 0; i < policyCount; i++)
            {
                ErlArray infoArr = policyArr.Value[i] as ErlArray;
                long policySid = GameUtils.Str2Long(infoArr.Value[0].getValueString());
                MonarchQueueState state = (MonarchQueueState)GameUtils.Str2Int(infoArr.Value[1].getValueString());
                int targetTime = GameUtils.Str2Int(infoArr.Value[2].getValueString());
                NationalPolicyConfig policyData = GetNationalPolicyConfig(policySid);
                if (policyData != null)
                {
                    int endTime = 0;
                    if (state == MonarchQueueState.Prepare)
                    {
                        endTime = targetTime + policyData.readyTime;
                    }
                    else if (state == MonarchQueueState.Valid)
                    {
                        endTime = targetTime + policyData.validTime;
                    }
                    else if (state == MonarchQueueState.ColdDown)
                    {
                        endTime = targetTime + policyData.cd;
                    }
                }
            }

            // Edicts keep their own state and start time; the end time from GetStateEndTime is
            // cast to int.
            var imperialList = ImperialEdictModel.Inst.GetImperialEdictDataList();
            for (int i = 0; i < imperialList.Count; i++)
            {
                AddQueueData(MonarchQueueType.ImperialEdict, imperialList[i].Config.id, imperialList[i].state, imperialList[i].stateStartTime, (int)imperialList[i].GetStateEndTime(), imperialList[i].Config.BuffId, imperialList[i].sociatyUid, "");
            }


            // Dispatched before the callback, so listeners already see the rebuilt queue when the
            // caller continues.
            Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);

            if (back != null)
            {
                back();
            }
        });
    }

    //[OfficeInfo] :: [OfficeInfo,Info]
    // OfficeInfo :: [Official,UidList,Lev,SName,SUnionName,Icon]
    public List<UserData> ParseOfficeData(ErlArray array)
    {
        // Each element is read in this order: uid, name, union name, level, office id. The level
        // goes into the same UpdateData slot where UpdateOfficeData puts the icon, and the country
        // is left as None.
        List<UserData> lst = new List<UserData>();
        int count = array.Value.Length;
        for (int i = 0; i < count; i++)
        {
            ErlArray tmpArr = array.Value[i] as ErlArray;
            int index = 0;
            string uid = tmpArr.Value[index++].getValueString();
            string sName = tmpArr.Value[index++].getValueString();
            string sUnionName = tmpArr.Value[index++].getValueString();
            int lev = GameUtils.Str2Int(tmpArr.Value[index++].getValueString());
            int official = GameUtils.Str2Int(tmpArr.Value[index++].getValueString());

            UserData data = new UserData();
            data.UpdateData(uid, sName, lev, 0, "0", sUnionName, PlayerCountry.None, 0, 0, official, 0);
            lst.Add(data);
        }
        return lst;
    }

    /// <summary>
    /// Asks for candidates with type 1, then opens the assign view with the office sid, the
    /// candidate uids and the caller's callback.
    /// </summary>
    public void OpenOfficialAssgnWindow(int offceSid,CallBack back)
    {
        SendCanAssginSociatyMembers(1, (List<string> idList) =>
        {
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchAssignView, offceSid, idList, back);
        });
    }

    /// <summary>
    /// Asks for candidates with type 0. Selecting a uid calls Inthrone; clicking one shows tip 16
    /// if it is the emperor uid from ImperialEdictModel, and tip 15 otherwise.
    /// </summary>
    public void OpenLordAssgnWindow(CallBack back)
    {
        SendCanAssginSociatyMembers(0, (List<string> idList) =>
        {
            CallBack<string> selectCallBack = (string uid) =>
            {
                Inthrone(uid, back);
            };

            CallBack<string> clickCallBack = (string uid) =>
            {
                if (uid == ImperialEdictModel.Inst.GetEmperorUid())
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_16"), 0.5f);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_15"), 0.5f);
                }
            };

			ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchSelectRoleView, Lang.get("Monarch_Desc_1"), idList, selectCallBack, clickCallBack);
        });
    }


    public void Inthrone(string _uid, CallBack back)
    {
        GameNetBase.getNet<MonarchNet>().Inthrone((int)PlayerModel.Inst.Country, _uid, (ErlArray arr) =>
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_8"), 0.5f);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchSelectRoleView, null);
            // Assumes the chosen uid belongs to the player's own guild, since its name and icon
            // are read from that member record.
            ChamberlainConfig cfg = GetLordChamberConfig();
            SociatyMemberData data = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(_uid);
            UpdateOfficeData((int)cfg.id, data.Uid, data.name, SociatySystemModel.Inst.MySociatyData.Name, (int)data.IconSid);
            Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);
            if (back != null)
            {
                back();
            }
        });
    }


    /// <summary>
    /// The caller supplies the display name, union name and icon. After the server acknowledges,
    /// the old holder is replaced and an Office entry with no end is queued.
    /// </summary>
    public void AssginOffice(int officeSid, string _uid, string name, string unionName, int icon, CallBack back)
    {
        GameNetBase.getNet<MonarchNet>().SetOfficial(_uid, officeSid, (ErlArray arr) =>
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_9"), 0.5f);
            ChamberlainConfig cfg = GetChamberlainConfig(officeSid);
            UpdateOfficeData((int)cfg.id, _uid, name, unionName, icon);
            Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);
            if (back != null)
            {
                back();
            }
        });
    }

    /// <summary>
    /// Replaces any holder of officeId, then rebuilds that office's queue entry with the current
    /// time as its start. A Lord-type office becomes King if it is the king config, using
    /// QunXiong's monarch time, or Monarch with the player's country time; other offices become an
    /// Office entry with no end.
    /// </summary>
    public void UpdateOfficeData(int officeId, string uid, string name, string unionName, int icon)
    {
        UserData data = new UserData();
        data.UpdateData(uid, name, icon, 0, "0", unionName, PlayerModel.Inst.Country, 0L, 0, officeId, 0);
        // Removing the old holder first keeps one holder per office id.
        UserData tmp = GetOfficeUserBySid(officeId);
        if (tmp != null)
        {
            m_nOfficeList.Remove(tmp);
        }

        m_nOfficeList.Add(data);

        // After the removal, only the record just added has this office id. If its config is
        // missing, the method returns with the holder stored but no queue entry added.
        for (int i = 0; i < m_nOfficeList.Count; i++)
        {
            if (m_nOfficeList[i].Official == officeId)
            {
                ChamberlainConfig cfg = GetChamberlainConfig(m_nOfficeList[i].Official);
                if (cfg == null)
                {
                    Log.Warning("The User's Office Is Not Exist! Official:" + m_nOfficeList[i].Official);
                    return;
                }

                int now = (int)TimeKit.GetNowUnixTime();
                if (cfg.type == (int)ChamberlainOffceType.Lord)
                {
                    ChamberlainConfig kingCfg = GetKingChamberConfig();
                    // The id of the king config is what separates the king from the lord of the
                    // player's own country.
                    if (kingCfg.id == cfg.id)
                    {
                        MonarchConfig monarchCfg = GetMonarchConfig(PlayerCountry.QunXiong);
                        // Clearing first makes AddQueueData create a fresh entry with this
                        // config's buff ids, since its update path is not given buff ids.
                        ClearQueueListByTypeAndSid(MonarchQueueType.King, officeId);
                        AddQueueData(MonarchQueueType.King, m_nOfficeList[i].Official, MonarchQueueState.Valid, now,
                            now + monarchCfg.time, cfg.buffId, m_nOfficeList[i].UnionUid, m_nOfficeList[i].Uid);
                    }
                    else
                    {
                        MonarchConfig monarchCfg = GetCurMonarchConfig();
                        ClearQueueListByTypeAndSid(MonarchQueueType.Monarch, officeId);
                        AddQueueData(MonarchQueueType.Monarch, m_nOfficeList[i].Official, MonarchQueueState.Valid, now,
                            now + monarchCfg.time, cfg.buffId, m_nOfficeList[i].UnionUid, m_nOfficeList[i].Uid);
                    }
                }
                else
                {
                    ClearQueueListByTypeAndSid(MonarchQueueType.Office, officeId);
                    AddQueueData(MonarchQueueType.Office, m_nOfficeList[i].Official, MonarchQueueState.Valid, now,
                        0, cfg.buffId, m_nOfficeList[i].UnionUid, m_nOfficeList[i].Uid);                
                }
            }
        }
    }


    //将玩家的在职官员移除
    public void CancelOffice(string _uid, long officeId, CallBack back)
    {
        // Sends office 0 for the uid. After the server acknowledges, the holder is removed and the
        // office enters ColdDown from now for the config's cd. Assumes officeId has a
        // ChamberlainConfig.
        GameNetBase.getNet<MonarchNet>().SetOfficial(_uid, 0, (ErlArray arr) =>
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_10"), 0.5f);
            UserData data = GetOfficeUserBySid(officeId);
            if (data != null)
            {
                m_nOfficeList.Remove(data);
            }
            ChamberlainConfig cfg = GetChamberlainConfig(officeId);
            int now = (int)TimeKit.GetNowUnixTime();
            ClearQueueListByTypeAndSid(MonarchQueueType.Office, officeId);
            AddQueueData(MonarchQueueType.Office, officeId, MonarchQueueState.ColdDown, now, now + cfg.cd, cfg.buffId, "", "");
            Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);
            if (back != null)
            {
                back();
            }
        });
    }

    /// <summary>
    /// Puts the local player's office into ColdDown from now. Only the queue entry changes here,
    /// and no MonarchUpdate event is dispatched.
    /// </summary>
    public void OnReceiveOfficeBeCancel()
    {
        UserData data = GetOfficeUserByPlayerUid(PlayerModel.Inst.Uid);
        if (data != null)
        {
            ChamberlainConfig cfg = GetChamberlainConfig(data.Official);
            ClearQueueListByTypeAndSid(MonarchQueueType.Office, cfg.id);
            int now = (int)TimeKit.GetNowUnixTime();
            AddQueueData(MonarchQueueType.Office, cfg.id, MonarchQueueState.ColdDown, now, now + cfg.cd, cfg.buffId, "", "");
        }
    }

    /// <summary>
    /// 任命帝王或者任命行省总督时，获取城主工会的可任命的列表：
    /// </summary>
    /// <param name="type"></param>
    public void SendCanAssginSociatyMembers(int type, CallBack<List<string>> back)
    {
        // The reply is a flat list of uid strings, passed on in the order received; type is
        // forwarded unchanged, with 0 used for the lord and 1 for offices by the callers above.
        int country = (int)PlayerModel.Inst.Country;
        GameNetBase.getNet<MonarchNet>().GetOfficialUnSelectMenberInfo(country, type, (ErlArray array) =>
        {
            List<string> lst = new List<string>();
            for (int i = 0; i < array.Value.Length; i++)
            {
                lst.Add(array.Value[i].getValueString());
            }

            if (back != null)
            {
                back(lst);
            }
        });
    }

    public void SendSearchUser(string playerName, CallBack<List<UserData>> back)
    {
        // Each result is [uid, name, union name, level]. Office, country and the other fields are
        // left at 0 or None.
        GameNetBase.getNet<MonarchNet>().SearchPlayerInfoWithOfficial(playerName, (ErlArray array) =>
        {
            List<UserData> lst = new List<UserData>();
            int length = array.Value.Length;
            for (int i = 0; i < length; i++)
            {
                ErlArray tmpArray = array.Value[i] as ErlArray;
                int index = 0;
                string uid = tmpArray.Value[index++].getValueString();
                string name = tmpArray.Value[index++].getValueString();
                string unionName = tmpArray.Value[index++].getValueString();
                int lev = GameUtils.Str2Int(tmpArray.Value[index++].getValueString());

                UserData data = new UserData();
                data.UpdateData(uid, name, lev, 0, "0", unionName, PlayerCountry.None, 0L, 0, 0, 0);
                lst.Add(data);
            }

            if (back != null)
            {
                back(lst);
            }
        });
    }


    //寻找所有可用的官员
    public List<ChamberlainConfig> GetChamberlainListByType(ChamberlainOffceType type)
    {
        // Keeps the config table's order, which GetKingChamberConfig relies on when it picks the
        // first match.
        List<ChamberlainConfig> lst = new List<ChamberlainConfig>();
        for (int i = 0; i < m_nChamberlainList.Count; i++)
        {
            if (m_nChamberlainList[i].type == (int)type)
            {
                lst.Add(m_nChamberlainList[i]);
            }
        }
        return lst;
    }

    /// <summary>
    /// Returns the first holder whose office id matches; UpdateOfficeData keeps at most one per id.
    /// </summary>
    public UserData GetOfficeUserBySid(long sid)
    {
        for (int i = 0; i < m_nOfficeList.Count; i++)
        {
            if (m_nOfficeList[i].Official == sid)
            {
                return m_nOfficeList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first office held by this uid, in list order.
    /// </summary>
    public UserData GetOfficeUserByPlayerUid(string uid)
    {
        for (int i = 0; i < m_nOfficeList.Count; i++)
        {
            if (m_nOfficeList[i].Uid == uid)
            {
                return m_nOfficeList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first config whose country is the player's, without checking its type, so the
    /// result depends on the order of the config table. Inthrone uses it.
    /// </summary>
    public ChamberlainConfig GetLordChamberConfig()
    {
        for (int i = 0; i < m_nChamberlainList.Count; i++)
        {
            if (m_nChamberlainList[i].country == (int)PlayerModel.Inst.Country)
            {
                return m_nChamberlainList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The king's office is the first Lord-type config whose country is 0.
    /// </summary>
    public ChamberlainConfig GetKingChamberConfig()
    {
        List<ChamberlainConfig> lst = GetChamberlainListByType(ChamberlainOffceType.Lord);
        for (int i = 0; i < lst.Count; i++)
        {
            if (lst[i].country == 0)
            {
                return lst[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True only when the player's guild holds the capital and the player is the recorded holder of
    /// the lord office.
    /// </summary>
    public bool CheckIsLord()
    {
        if (SociatySystemModel.Inst.HasSociaty() == false)
        {
            return false;
        }

        MiniMapTownData data = GetCapitalData();
        if (data != null)
        {
            if (data.SociatyUid == SociatySystemModel.Inst.GetMySociatyUid())
            {
                ChamberlainConfig cfg = GetCurLordChamberlainConfig();
                UserData userData = GetOfficeUserBySid(cfg.id);
                if (userData != null && userData.Uid == PlayerModel.Inst.Uid)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Needs capital data; any recorded holder of the lord office counts.
    /// </summary>
    public bool CheckHasLordNow()
    {
        MiniMapTownData data = GetCapitalData();
        if (data != null)
        {
            ChamberlainConfig cfg = GetCurLordChamberlainConfig();
            UserData userData = GetOfficeUserBySid(cfg.id);
            if (userData != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns an empty string when there is no capital data or no holder.
    /// </summary>
    public string GetCurLordUid()
    {
        MiniMapTownData data = GetCapitalData();
        if (data != null)
        {
            ChamberlainConfig cfg = GetCurLordChamberlainConfig();
            UserData userData = GetOfficeUserBySid(cfg.id);
            if (userData != null)
            {
                return userData.Uid;
            }
        }
        return "";
    }

    /// <summary>
    /// Unlike most methods here, back is called without a null check, so it must be non-null.
    /// </summary>
    public void ConfirmHasGetPolicyData(CallBack back)
    {
        if (!m_bGetPolicyData)
        {
            SendGetPolicy(() =>
            {
                back();
            });
        }
        else
        {
            back();
        }
    }

    public void SendGetPolicy(CallBack back)
    {
        // Each entry is [sid, state, time]. The third value, held in endTime, is used as the
        // start, and the end is derived from the state. For example, Prepare with time 500 and
        // readyTime 60 gives 500 to 560; if now is already past 560, AddQueueData drops the entry
        // with a warning.
        GameNetBase.getNet<MonarchNet>().GetPolicesInfo((ErlArray array) =>
        {
            int count = array.Value.Length;
            for (int i = 0; i < count; i++)
            {
                ErlArray infoArr = array.Value[i] as ErlArray;
                long policySid = GameUtils.Str2Long(infoArr.Value[0].getValueString());
                MonarchQueueState state = (MonarchQueueState)GameUtils.Str2Int(infoArr.Value[1].getValueString());
                int endTime = GameUtils.Str2Int(infoArr.Value[2].getValueString());
                NationalPolicyConfig policyData = GetNationalPolicyConfig(policySid);
                if (policyData != null)
                {
                    int targetTime = 0;
                    if (state == MonarchQueueState.Prepare)
                    {
                        targetTime = endTime + policyData.readyTime;
                    }
                    else if (state == MonarchQueueState.Valid)
                    {
                        targetTime = endTime + policyData.validTime;
                    }
                    else if (state == MonarchQueueState.ColdDown)
                    {
                        targetTime = endTime + policyData.cd;
                    }
                    AddQueueData(MonarchQueueType.NationPolicy, policySid, state, endTime, targetTime, policyData.buffId, "", PlayerModel.Inst.Uid);
                }
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);

            if (back != null)
            {
                back();
            }
        });
    }

    public void SendImplumentNationalPolicy(long policyId, CallBack back)
    {
        // After the server acknowledges, the policy enters Prepare from now for readyTime; the
        // refresh timer later moves it on to Valid.
        GameNetBase.getNet<MonarchNet>().SetPolice(policyId, "0", (ErlArray arr) =>
        {
            NationalPolicyConfig data = GetNationalPolicyConfig(policyId);
            int now = (int)TimeKit.GetNowUnixTime();
            AddQueueData(MonarchQueueType.NationPolicy, policyId, MonarchQueueState.Prepare, now, now + data.readyTime, data.buffId, "", PlayerModel.Inst.Uid);
            Main.Inst.GlobalEvent.DispatchEvent(eName.MonarchUpdate);

            PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_11"), 0.5f);
            if (back != null)
            {
                back();
            }
        });
    }

    /// <summary>
    /// An end time of 0 means no end. Otherwise the start must come before the end and the end must
    /// still lie ahead: a start of 100 with an end of 100 is rejected as an error. The entry is
    /// updated or inserted by type and sid, then the buffs and the timer are rebuilt.
    /// </summary>
    public void AddQueueData(MonarchQueueType type, long sid, MonarchQueueState state, int startTime, int endTime, long[] buffId, string sociatyUid = "", string playerUid = "")
    {
        if (endTime != 0 && startTime >= endTime)
        {
            Log.Error("Monarch: The Queue StartTime > EndTime, type: " + type + ",sid:" + sid + ",state:" + state + ".time is Error: startTime:" + startTime + ",EndTime:" + endTime);
            return;
        }

        if (endTime != 0 && TimeKit.GetNowUnixTime() >= endTime)
        {
            Log.Warning("Monarch: The Queue EndTime is out, type: " + type + ",sid:" + sid + ",state:" + state + ".time is Error: startTime:" + startTime + ",EndTime:" + endTime);
            return;
        }

        // An existing entry keeps its buff ids, because UpdateData is not given the buffId
        // argument.
        MonarchQueueData lg = GetQueueData(type, sid);
        if (lg != null)
        {
            lg.UpdateData(state, startTime, endTime, sociatyUid, playerUid);
        }
        else
        {
            lg = new MonarchQueueData(type, sid, state, startTime, endTime, buffId, sociatyUid, playerUid);
            m_nQueueList.Add(lg);
        }
        ReCaculateSumAttAttr();
        SetNextRefresgQueueTime();
    }

    public void ClearQueueListByType(MonarchQueueType type)
    {
        // Only removes entries; callers must rebuild the buffs and the timer themselves where
        // needed.
        for (int i = m_nQueueList.Count - 1; i >= 0; i--)
        {
            if (m_nQueueList[i].Type == type)
            {
                m_nQueueList.RemoveAt(i);
            }
        }
    }

    public void ClearQueueListByTypeAndSid(MonarchQueueType type, long sid)
    {
        for (int i = m_nQueueList.Count - 1; i >= 0; i--)
        {
            if (m_nQueueList[i].Type == type && m_nQueueList[i].Sid == sid)
            {
                m_nQueueList.RemoveAt(i);
            }
        }
    }

    void SetNextRefresgQueueTime()
    {
        // Finds the smallest remaining time among entries that have an end. For example, ends 30
        // and 90 seconds away arm a timer for 30. A remaining time of exactly 0 counts as unset,
        // and a later entry replaces it.
        int secondTime = 0;
        int now = (int)TimeKit.GetNowUnixTime();
        for (int i = 0; i < m_nQueueList.Count; i++)
        {
            if (m_nQueueList[i].EndTime != 0)
            {
                int subTime = m_nQueueList[i].EndTime - now;
                if (secondTime == 0)
                {
                    secondTime = subTime;
                }
                else
                {
                    if (subTime < secondTime)
                    {
                        secondTime = subTime;
                    }
                }
            }
        }

        // When the smallest remaining time is 0 or negative, no timer is armed, so an entry whose
        // end has passed waits for another call to RefreshQueueData.
        if (secondTime > 0)
        {
            // Removing first leaves only one pending call after each rearm.
            TimerManager.RemoveTimer(InnterRefreshQueueData);
            TimerManager.AddTimer(secondTime, InnterRefreshQueueData);
        }
        else
        {
            TimerManager.RemoveTimer(InnterRefreshQueueData);
        }
    }

    /// <summary>
    /// Gives TimerManager a parameterless callback, the same method that SetNextRefresgQueueTime
    /// removes and re-adds.
    /// </summary>
    void InnterRefreshQueueData()
    {
        RefreshQueueData();
    }

    //检测是否有没有开启的时间队列了，并重刷
    public void RefreshQueueData(bool forceFreshBuff = false)
    {
        // Advances expired entries one step each. A policy goes from Prepare to Valid, then to
        // ColdDown, then is removed; Monarch and King are removed when Valid ends; an Office goes
        // from Valid to ColdDown, then is removed. For example, a Prepare policy that expires at
        // now 2000 with validTime 600 becomes Valid from 2000 to 2600.
        int now = (int)TimeKit.GetNowUnixTime();
        bool needCaculateFlag = false;

        // Walks backwards so that removals do not skip unvisited entries. Each entry advances at
        // most one step per pass, and the rearmed timer handles the next step.
        for (int i = m_nQueueList.Count - 1; i >= 0; i--)
        {
            // Entries with no end never expire here, and edicts are skipped because their states
            // come from UpdatImperialEdict.
            if (m_nQueueList[i].EndTime != 0 && m_nQueueList[i].EndTime <= now && m_nQueueList[i].Type != MonarchQueueType.ImperialEdict)
            {
                if (m_nQueueList[i].Type == MonarchQueueType.NationPolicy)
                {//如果是国策
                    NationalPolicyConfig policyData = GetNationalPolicyConfig(m_nQueueList[i].Sid);
                    if (m_nQueueList[i].CurState == MonarchQueueState.Prepare)
                    {
                        int validTime = policyData.validTime;
                        m_nQueueList[i].UpdateData(MonarchQueueState.Valid, now, now + validTime, m_nQueueList[i].SociatyUid, m_nQueueList[i].PlayerUid);
                        needCaculateFlag = true;
                    }
                    else if (m_nQueueList[i].CurState == MonarchQueueState.Valid)
                    {
                        int cdTime = policyData.cd;
                        m_nQueueList[i].UpdateData(MonarchQueueState.ColdDown, now, now + cdTime, m_nQueueList[i].SociatyUid, m_nQueueList[i].PlayerUid);
                        needCaculateFlag = true;
                    }
                    else if (m_nQueueList[i].CurState == MonarchQueueState.ColdDown)
                    {
                        // Removing a cooldown entry does not set the flag, because only Valid
                        // entries contribute buffs.
                        m_nQueueList.Remove(m_nQueueList[i]);
                    }
                }
                else if (m_nQueueList[i].Type == MonarchQueueType.Monarch)
                {//如果是某一个王者
                    MonarchConfig policyData = GetMonarchConfig(m_nQueueList[i].Sid);
                    if (m_nQueueList[i].CurState == MonarchQueueState.Valid)
                    {
                        m_nQueueList.Remove(m_nQueueList[i]);
                        needCaculateFlag = true;
                    }
                }
                else if (m_nQueueList[i].Type == MonarchQueueType.King)
                {//如果是帝王
                    MonarchConfig policyData = GetMonarchConfig(m_nQueueList[i].Sid);
                    if (m_nQueueList[i].CurState == MonarchQueueState.Valid)
                    {
                        m_nQueueList.Remove(m_nQueueList[i]);
                        needCaculateFlag = true;
                    }
                }
                else if (m_nQueueList[i].Type == MonarchQueueType.Office)
                {//如果是其他的任命官员
                    ChamberlainConfig policyData = GetChamberlainConfig(m_nQueueList[i].Sid);
                    if (m_nQueueList[i].CurState == MonarchQueueState.Valid)
                    {
                        int cdTime = policyData.cd;
                        m_nQueueList[i].UpdateData(MonarchQueueState.ColdDown, now, now + cdTime, m_nQueueList[i].SociatyUid, m_nQueueList[i].PlayerUid);
                        needCaculateFlag = true;
                    }
                    else if (m_nQueueList[i].CurState == MonarchQueueState.ColdDown)
                    {
                        m_nQueueList.Remove(m_nQueueList[i]);
                    }
                }
            }
        }

        // forceFreshBuff lets a caller rebuild the buffs even when no entry changed state.
        if (forceFreshBuff | needCaculateFlag)
        {
            ReCaculateSumAttAttr();
        }

        SetNextRefresgQueueTime();
    }

    void ReCaculateSumAttAttr()
    {
        // Only Valid entries count. Office, Monarch and King entries count when their PlayerUid is
        // the local player; ImperialEdict and NationPolicy entries count when their guild matches
        // the player's or their PlayerUid is the player. The full list is handed to BuffModel on
        // every call.
        List<BuffData> buffList = new List<BuffData>();
        string sociatyUid = SociatySystemModel.Inst.GetMySociatyUid();
        string playerUid = PlayerModel.Inst.Uid;
        for (int i = 0; i < m_nQueueList.Count; i++)
        {
			// && binds tighter than ||, so this reads as Valid && ((office-like types && own
			// player) || (edict or policy && (own guild || own player))).
			if (m_nQueueList[i].CurState == MonarchQueueState.Valid && ((m_nQueueList[i].Type == MonarchQueueType.Office 
				|| m_nQueueList[i].Type == MonarchQueueType.Monarch || m_nQueueList[i].Type == MonarchQueueType.King) && (!string.IsNullOrEmpty(m_nQueueList[i].PlayerUid) && m_nQueueList[i].PlayerUid == playerUid) 
					|| (m_nQueueList[i].Type == MonarchQueueType.ImperialEdict || m_nQueueList[i].Type == MonarchQueueType.NationPolicy) 
						&& (!string.IsNullOrEmpty(m_nQueueList[i].SociatyUid) && m_nQueueList[i].SociatyUid == sociatyUid || !string.IsNullOrEmpty(m_nQueueList[i].PlayerUid) && m_nQueueList[i].PlayerUid == playerUid)))
            {
                long[] buffId = m_nQueueList[i].BuffId;
                int tm = m_nQueueList[i].StartTime;
                int cfgDurationTime = 0;
                // An entry with no end gets a duration of -1. Otherwise the duration is End minus
                // Start: a Valid entry from 1000 to 4600 with two buff ids yields two BuffData
                // items, each starting at 1000 with a duration of 3600.
                if (m_nQueueList[i].EndTime == 0)
                {
                    cfgDurationTime = -1;
                }
                else
                {
                    cfgDurationTime = m_nQueueList[i].EndTime - m_nQueueList[i].StartTime;
                }
                for (int j = 0; j < buffId.Length; j++)
                {
	                BuffData data = new BuffData (buffId [j], tm, cfgDurationTime);
                    buffList.Add(data);
                }
		    }
        }

        BuffModel.Instance.AddMonarchBuffQueueList(buffList);
    }

    public List<MonarchQueueData> GetQueueData(MonarchQueueType type)
    {
        List<MonarchQueueData> lst = new List<MonarchQueueData>();
        for (int i = 0; i < m_nQueueList.Count; i++)
        {
            if (m_nQueueList[i].Type == type)
            {
                lst.Add(m_nQueueList[i]);
            }
        }
        return lst;
    }

    public List<MonarchQueueData> GetQueueData(MonarchQueueType type, MonarchQueueState state)
    {
        List<MonarchQueueData> lst = new List<MonarchQueueData>();
        for (int i = 0; i < m_nQueueList.Count; i++)
        {
            if (m_nQueueList[i].Type == type && m_nQueueList[i].CurState == state)
            {
                lst.Add(m_nQueueList[i]);
            }
        }

        return lst;
    }



    /// <summary>
    /// Returns the first entry with this type and sid; AddQueueData depends on it to keep that pair
    /// unique.
    /// </summary>
    public MonarchQueueData GetQueueData(MonarchQueueType type, long sid)
    {
        for (int i = 0; i < m_nQueueList.Count; i++)
        {
            if (m_nQueueList[i].Type == type && m_nQueueList[i].Sid == sid)
            {
                return m_nQueueList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Formats the remaining seconds, EndTime minus now, with the localized text for the entry's
    /// state. States other than the three listed give an empty string.
    /// </summary>
    public string GetMonarchTimeDesc(MonarchQueueData data, bool bShowSecond = true)
    {
        if (data == null)
        {
            return "";
        }

        string str = "";
        int now = (int)TimeKit.GetNowUnixTime();
        if (data.CurState == MonarchQueueState.Prepare)
        {
            str = Lang.get("Monarch_Time_1", GameUtils.ConvertSecondSTo_h_m_s(data.EndTime - now));
        }
        else if (data.CurState == MonarchQueueState.Valid)
        {
            str = Lang.get("Monarch_Time_2", GameUtils.ConvertSecondSTo_h_m_s(data.EndTime - now));
        }
        else if (data.CurState == MonarchQueueState.ColdDown)
        {
            str = Lang.get("Monarch_Time_3", GameUtils.ConvertSecondSTo_h_m_s(data.EndTime - now));
        }

        return str;
    }

    public ImperialEdictConfig GetImperialEdictConfig(long sid)
    {
        for (int i = 0; i < m_nImperialEdictConfig.Count; i++)
        {
            if (m_nImperialEdictConfig[i].id == sid)
            {
                return m_nImperialEdictConfig[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the config id; RefreshQueueData reaches this overload because it passes the long
    /// Sid.
    /// </summary>
    public MonarchConfig GetMonarchConfig(long sid)
    {
        for (int i = 0; i < m_nMonarchList.Count; i++)
        {
            if (m_nMonarchList[i].id == sid)
            {
                return m_nMonarchList[i];
            }
        }
        return null;
    }

    public ChamberlainConfig GetChamberlainConfig(long sid)
    {
        for (int i = 0; i < m_nChamberlainList.Count; i++)
        {
            if (m_nChamberlainList[i].id == sid)
            {
                return m_nChamberlainList[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Wraps the config name in the localized "Monarch_Policy" text; returns an empty string when
    /// no config has this sid.
    /// </summary>
    public string GetNationalPolicyName(long sid)
    {
        for (int i = 0; i < m_nPolicyList.Count; i++)
        {
            if (m_nPolicyList[i].id == sid)
            {
                return Lang.get("Monarch_Policy", m_nPolicyList[i].name);
            }
        }
        return "";
    }

    public NationalPolicyConfig GetNationalPolicyConfig(long sid)
    {
        for (int i = 0; i < m_nPolicyList.Count; i++)
        {
            if (m_nPolicyList[i].id == sid)
            {
                return m_nPolicyList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// For the lord, the red point shows while fewer Office entries exist than there are
    /// BenefitOffice and DebuffOffice configs, or while no policy entry exists. For example, 3 + 2
    /// configs against 4 entries gives true. It also shows when there is no lord and the player is
    /// allowed to assign one.
    /// </summary>
    public bool CheckRedPoint_MainView()
    {
        if (CheckIsLord())
        {
            int challengerCount = GetChamberlainListByType(ChamberlainOffceType.BenefitOffice).Count +
                                  GetChamberlainListByType(ChamberlainOffceType.DebuffOffice).Count;
            if (GetAssginOfficeCount() < challengerCount)
            {
                return true;
            }
            if (GetCurNationPolicy() == null)
            {
                return true;
            }
        }

        if (CheckHasLordNow() == false && CheckEnableAssignMonarch())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts Office entries in any state, cooldowns included; the result equals the size of the
    /// list.
    /// </summary>
    public int GetAssginOfficeCount()
    {
        int count = 0;
        List<MonarchQueueData> lst = GetQueueData(MonarchQueueType.Office);
        for (int i = 0; i < lst.Count; i++)
        {
            count++;
        }

        return count;
    }

    /// <summary>
    /// Inverse of GetMonarchConfigDic: returns the country of the first config whose city matches,
    /// or None if no config matches.
    /// </summary>
    public PlayerCountry GetKingCityCountryForSid(long townSid)
    {
        for (int i = 0; i < m_nMonarchList.Count; i++)
        {
            if (m_nMonarchList[i].city == townSid)
                return (PlayerCountry)m_nMonarchList[i].country;
        }

        return PlayerCountry.None;
    }
}
