/*
 * Singleton model for the monarch feature that creates one edict entry per ImperialEdictConfig
 * when it is constructed, then fills those entries from server arrays. GetServerInfo fetches the
 * info once, parses it with PraseData and sets IsInit, after which later calls run the callback
 * straight away. PraseDataPart handles a per-country array and passes monarch data on to
 * MonarchModel. Both parsers replace dictionary entries, which the lookup helpers then read.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class ImperialEdictModel : ModelBase
{
    private static ImperialEdictModel instance;

    public UserData monarchInfo;
    public int monarchStartTime;

    private Dictionary<long, ImperialEdictData> ImperialEdictDic;
   
    private MonarchConfig monarchConfig;

    /// <summary>
    /// Set after GetServerInfo parses a reply, or through SetInitTag; while it is false,
    /// GetServerInfo asks the server again and MonarchIsMine returns false.
    /// </summary>
    private bool IsInit = false;

    public static ImperialEdictModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new ImperialEdictModel();
            }
            return instance;
        }
    }

    public ImperialEdictModel()
    {
        ImperialEdictDic = new Dictionary<long, ImperialEdictData>();
        var configs = ConfigManager.Instance.GetConfigDic<ImperialEdictConfig>();
        foreach(var config in configs)
        {
            ImperialEdictDic.Add(config.id, new ImperialEdictData(config));
        }
    }

    public MonarchConfig MonarchConfig
    {
        get
        {
            if (monarchConfig == null)
            {
                // The monarch config is read under the fixed id 304 and cached after the first
                // lookup.
                monarchConfig = ConfigManager.Instance.GetConfigFromDic<MonarchConfig>(304L, null);
            }
            return monarchConfig;
        }
    }

    #region ------------- 服务器解析 -------------
    /// <summary>
    /// Each element is an array whose first value is a country number. The QunXiong element carries
    /// the monarch uid at [1] and, at [3], a list of [guildUid, edictSid] pairs. The player's own
    /// country gives its uid at [1], and every other country passes [2] to MonarchModel.
    /// </summary>
    public void PraseDataPart(ErlArray arr)
    {
        string monarchUid = "";
        string inthroneUid = "";

        var num = arr.Value.Length;
        Log.Info("PraseDataPart, length:" + num + "\n" + arr.getValueString());
        for (int i = 0; i < num; i++)
        {
            var item = arr.Value[i] as ErlArray;
            Log.Info(i + "\n" + item.getValueString());

            var country = (PlayerCountry)GameUtils.Str2Int(item.Value[0].getValueString());
            if (country == PlayerCountry.QunXiong)
            {
                monarchUid = item.Value[1].getValueString();
                // A value of "0" means no monarch and leaves monarchInfo unchanged.
                if(monarchUid != null && monarchUid != "0")
                {
                    monarchInfo = new UserData(monarchUid);
                }

                var data = item.Value[3] as ErlArray;
                for(int j = 0; j < data.Value.Length; j++)
                {
                    var cds = data.Value[j] as ErlArray;
                    var edictSid = GameUtils.Str2Long(cds.Value[1].getValueString());
                    // The entry is built from the sid only, so its name, country and start time
                    // keep Init defaults and its config is fetched lazily.
                    ImperialEdictData bData = new ImperialEdictData(edictSid);
                    bData.state = MonarchQueueState.Valid;
                    bData.sociatyUid = cds.Value[0].getValueString();
                    UnpdateImperialEdictData(bData);
                }

                MonarchModel.Instance.InitCountryMonarchData();
            }
            else if(country == PlayerModel.Inst.Country)
            {
                inthroneUid = item.Value[1].getValueString();
            }
            else
            {
                var uid = item.Value[1].getValueString();
                MonarchModel.Instance.InitOtherMonarchData(country, item.Value[2] as ErlArray);
            }
        }

        // Either uid stays empty when its country was not in the array.
        MonarchModel.Instance.InitMonarchData(inthroneUid, monarchUid);
    }

    public void PraseData(ErlArray arr)
    {
        // Resets every existing entry to Free first, so edicts missing from the reply do not keep
        // an old state.
        InitImperialEdictDataDic();
        monarchInfo = null;

        monarchStartTime = GameUtils.Str2Int(arr.Value[0].getValueString());

        var dataArr = arr.Value[1] as ErlArray;
        if (dataArr.Value.Length != 0)
        {
            // Only the first parsed office entry is taken as the monarch; an empty array leaves it
            // null.
            monarchInfo = MonarchModel.Instance.ParseOfficeData(dataArr)[0];
        }
        
        var ImperialEdictArr = arr.Value[4] as ErlArray;

        for (int j = 0; j < ImperialEdictArr.Value.Length; j++)
        {
            // Each row is laid out as [sid, state, stateStartTime, guildUid, guildName, country].
            var nArr = ImperialEdictArr.Value[j] as ErlArray;
            var edictSid = GameUtils.Str2Long(nArr.Value[0].getValueString());

            ImperialEdictData bData = new ImperialEdictData(edictSid);
            bData.state = (MonarchQueueState)GameUtils.Str2Int(nArr.Value[1].getValueString());
            bData.stateStartTime = GameUtils.Str2Int(nArr.Value[2].getValueString());
            bData.sociatyUid = nArr.Value[3].getValueString();
            bData.sociatyName = nArr.Value[4].getValueString();
            bData.country = (PlayerCountry)GameUtils.Str2Int(nArr.Value[5].getValueString());

            UnpdateImperialEdictData(bData);
        }
    }

    public void InitImperialEdictDataDic()
    {
        List<long> keys = new List<long>(ImperialEdictDic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            ImperialEdictDic[keys[i]].Init();
        }
    }

    public void UnpdateImperialEdictData(ImperialEdictData _nData)
    {
        // Replaces the whole object, so references that callers obtained earlier still point at
        // the old entry; an unknown sid adds a new key.
        ImperialEdictDic[_nData.sid] = _nData;
    }

    public ImperialEdictData GetImperialEdictData(long _sid)
    {
        // An unknown sid makes the dictionary indexer throw KeyNotFoundException.
        return ImperialEdictDic[_sid];
    }

    public List<ImperialEdictData> GetImperialEdictDataList()
    {
        return new List<ImperialEdictData>(ImperialEdictDic.Values);
    }

    public ImperialEdictData GetImperialEdictDataBySociatyUid(string uid)
    {
        // An empty uid or "0" means no guild, so there is nothing to match.
        if(string.IsNullOrEmpty(uid) || uid == "0")
        {
            return null;
        }

        List<ImperialEdictData> _cList = GetImperialEdictDataList();

        for(int i = 0; i < _cList.Count; i++)
        {
            // Entries in ColdDown are skipped, and the first remaining match in dictionary order
            // is returned.
            if(_cList[i].sociatyUid.Equals(uid) && _cList[i].state != MonarchQueueState.ColdDown)
            {
                return _cList[i];
            }
        }
        return null;
    }

    public void SetInitTag(bool _value)
    {
        IsInit = _value;
    }
    #endregion

    #region ------------- 界面打开 -------------
    public void OpenMonarchMapView()
    {
        GetServerInfo(()=> {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchMapView);
        });
    }

    public void GetServerInfo(CallBack _callback)
    {
        if (IsInit)
        {
            _callback();
            return;
        }

        // The request is keyed by the country field of the monarch config.
        GameNetBase.getNet<MonarchNet>().GetInfo(MonarchConfig.country, (ErlArray _erlarr) => {
            PraseData(_erlarr);
            IsInit = true;
            _callback();
        });
    }
    #endregion
    
    #region ---------------- 功能类 -----------------
    public override void Dispose()
    {
        ImperialEdictDic.Clear();
        // Nulling the instance makes the next Inst build a fresh model from configs, with IsInit
        // false again.
        instance = null;
    }

    public bool HasMonarch
    {
        get
        {
            return monarchInfo != null;
        }
    }

    public bool MonarchIsMine()
    {
        if (!IsInit)
        {
            Log.Warning("Monarch NoData!");
            return false;
        }
        return (monarchInfo != null && monarchInfo.Uid == PlayerModel.Inst.Uid);
    }

    public bool CanInthrone()
    {
        bool _canInthrone = false;

        // No one can take the throne while a monarch exists; otherwise only a guild president
        // whose guild occupies the configured city can.
        if (HasMonarch)
        {
            return false;
        }

        if (SociatySystemModel.Inst.HasSociaty() && 
            SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
        {
            List<long> occupylist = MapTownModel.Inst.GetOccupyTownsForSociatyUidList(SociatySystemModel.Inst.MySociatyData.Uid);
            _canInthrone = occupylist.IndexOf(MonarchConfig.city) > -1;
        }

        return _canInthrone;
    }

    public string GetEmperorUid()
    {
        if (HasMonarch)
        {
            return monarchInfo.Uid;
        }
        else
        {
            // An empty string stands for no monarch.
            return "";
        }
    }
    #endregion
}
