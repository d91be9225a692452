/*
 * Holds the client-side state of the logged-in player as a lazily created singleton: identity,
 * level and experience, VIP level, every currency and resource counter, stamina and token
 * regeneration, prosperity, official rank and salary, collection lists and town donation counts.
 * Server messages arrive as ErlArray trees, and the Init, Parse and Check methods unpack them into
 * private fields by position. Gameplay code then changes amounts through AddCoinResource and
 * UseCoinResource, which apply a signed delta, or through SyncCoinCount, which sets an absolute
 * value; both paths raise OnResUpdate and ask the server for a resource check. Level and VIP level
 * are always derived from the stored experience totals through config tables, and a change in
 * either spreads into stamina timers, red points and other models. Dispose clears the singleton,
 * so the next Inst access builds a fresh model that registers its reconnect listener again.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;
using YoukiaUnity.Graphics.FastShadowProjector;

/// <summary>
/// 玩家数据模型
/// </summary>
class PlayerModel : ModelBase
{

    /// <summary>
    /// Backing field of the singleton. Dispose sets it back to null, which makes the next Inst read
    /// construct a new model.
    /// </summary>
    static PlayerModel m_Instance;

    /// <summary>
    /// vip经验发生提升，显示vip礼包
    /// </summary>
    bool m_vipLvUpdate;

    /// <summary>
    /// 初始化完成标志
    /// </summary>
    bool m_bInit = false;

    /// <summary>
    /// Lazily creates the model on first access. Because the constructor subscribes to the
    /// reconnect event, each instance built here subscribes once, and Dispose unsubscribes it
    /// before the reference is dropped.
    /// </summary>
    public static PlayerModel Inst
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PlayerModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// UpdateVipLv sets this to true whenever the derived VIP level changes. Nothing in this class
    /// sets it back to false, so whichever caller consumes the flag has to clear it.
    /// </summary>
    public bool VipLvUpdate { get { return m_vipLvUpdate; } set { m_vipLvUpdate = value; } }

    /// <summary>
    /// Becomes true at the end of InitUserInfo when bSetInitFinish is true, and Dispose resets it.
    /// UpdateVipLv only queues the VIP level-up window while it is true, so the level computed
    /// during the first login does not pop that window.
    /// </summary>
    public bool InitFinish { get { return m_bInit; } }

    /// <summary>
    /// Constructing the model subscribes OnReceiveReconnect, so a reconnect makes the player info
    /// be requested again from the server.
    /// </summary>
    public PlayerModel()
    {
        ReconnectListen();
    }

    // 游戏内GM类型 客户端用于逻辑判断
    public List<Def.GMType> mGmTypes = new List<Def.GMType>();

    // 是否等待GM修正货币数据
    public bool guideWaitFix = true;
    public bool IsInReconnect = false;

    /// <summary>
    /// These static connection values belong to the type rather than to the instance, so they keep
    /// their values after Dispose replaces the singleton.
    /// </summary>
    public static string UserName;
    public static string Ip;
    public static int Port;

    /// <summary>
    /// Two-slot scratch array that MaxExp overwrites on every read: slot 0 receives the previous
    /// level's config, or the current one at level 1, and slot 1 receives the current level's
    /// config.
    /// </summary>
    public UserConfig[] userConfig = new UserConfig[2];

    /// <summary>
    /// Each element of townErlArray is a pair of a name and a count. Only the names rmb, forage,
    /// wood, mineral and iron set a counter; other names are skipped, and counters not named in the
    /// message keep their old value. For example, an input of wood with 3 and iron with 1 sets the
    /// wood count to 3 and the iron count to 1 and leaves the other three counts as they were.
    /// </summary>
    public void PraseTownDonateForServer(ErlArray townErlArray)
    {
        for (int i = 0; i < townErlArray.Value.Length; i++)
        {
            ErlArray donateArray = (ErlArray)townErlArray.Value[i];
            string city = donateArray.Value[0].getValueString();
            int donateCount = GameUtils.Str2Int(donateArray.Value[1].getValueString());

            switch (city)
            {
                case "rmb":
                    townRmbDonateCount = donateCount;
                    break;
                case "forage":
                    townForageDonateCount = donateCount;
                    break;
                case "wood":
                    townWoodDonateCount = donateCount;
                    break;
                case "mineral":
                    townMineralDonateCount = donateCount;
                    break;
                case "iron":
                    townIronDonateCount = donateCount;
                    break;
            }
        }

        // Arranges for the counts to drop to zero at the next day rollover. ClearTownDonateCount
        // removes itself from the event after it runs, so each parse arms exactly one reset.
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, ClearTownDonateCount);
    }

    /// <summary>
    /// Handler for OnAcrossDay. It zeroes all five locally tracked donation counts and then
    /// unsubscribes, so it runs once for each registration made by PraseTownDonateForServer.
    /// </summary>
    void ClearTownDonateCount(params object[] args)
    {
        townRmbDonateCount = 0;
        townForageDonateCount = 0;
        townWoodDonateCount = 0;
        townMineralDonateCount = 0;
        townIronDonateCount = 0;

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, ClearTownDonateCount);
    }

    /// <summary>
    /// 增加当前参加次数
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="num"></param>
    public void AddTownCurrDonateCountByResType(ResType _type, int num=1)
    {
        // Increments the local count for one of the five donation resource types, so the UI can
        // move on without waiting for a fresh server list. num defaults to 1, and any other
        // ResType is ignored without a log message.
        switch (_type)
        {
            case ResType.Res_Forage:
                {
                    townForageDonateCount += num;
                    break;
                }
            case ResType.Res_Wood:
                {
                    townWoodDonateCount += num;
                    break;
                }
            case ResType.Res_Mineral:
                {
                    townMineralDonateCount += num;
                    break;
                }
            case ResType.Res_Iron:
                {
                    townIronDonateCount += num;
                    break;
                }
            case ResType.Res_Rmb:
                {
                    townRmbDonateCount += num;
                    break;
                }
        }
    }

    /// <summary>
    /// 当前参加次数
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public int GetTownCurrDonateCountByResType(ResType _type)
    {
        // Returns the locally tracked donation count for the given resource type. Types outside
        // the five handled cases return 0.
        int count = 0;

        UserConfig currentUserConfig = GetUserConfigByLevel(Lv);
        VipConfig currentVIPConfig = VIPModel.Inst.GetCurrentBaseConfig();

        switch (_type)
        {
            case ResType.Res_Forage:
                {
                    
                    count = townForageDonateCount;
                   
                    break;
                }
            case ResType.Res_Wood:
                {
                    count = townWoodDonateCount;
                    break;
                }
            case ResType.Res_Mineral:
                {
                    count = townMineralDonateCount;
                    break;
                }
            case ResType.Res_Iron:
                {
                    count = townIronDonateCount;
                    break;
                }
            case ResType.Res_Rmb:
                {
                    count = townRmbDonateCount;
                    break;
                }
        }
        
        return count;

    }

    /// <summary>
    /// 当前最大参加次数
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public int GetTownMaxDonateCountByResType(ResType _type)
    {
        // The daily limit is the base count in the player's current level config plus the addition
        // from the current VIP config. For example, a level value of 3 plus a VIP addition of 2
        // gives 5. Types outside the five cases return 0.
        int count = 0;

        // Passing Lv through GetUserConfigByLevel clamps it to MaxLv, so a level above the table
        // still resolves to a config row.
        UserConfig currentUserConfig = GetUserConfigByLevel(Lv);
        VipConfig currentVIPConfig = VIPModel.Inst.GetCurrentBaseConfig();

        switch (_type)
        {
            case ResType.Res_Forage:
                {
                    count = currentUserConfig.MapTownForageDonateCount + currentVIPConfig.MapTownForageDonateCountAddition;
                    break;
                }
            case ResType.Res_Wood:
                {
                    count = currentUserConfig.MapTownWoodDonateCount + currentVIPConfig.MapTownWoodDonateCountAddition;
                    break;
                }
            case ResType.Res_Iron:
                {
                    count = currentUserConfig.MapTownIronDonateCount + currentVIPConfig.MapTownIronDonateCountAddition;
                    break;
                }
            case ResType.Res_Mineral:
                {
                    count = currentUserConfig.MapTownMineralDonateCount + currentVIPConfig.MapTownMineralDonateCountAddition;
                    break;
                }
            case ResType.Res_Rmb:
                {
                    count = currentUserConfig.MapTownRmbDonateCount + currentVIPConfig.MapTownRmbDonateCountAddition;
                    break;
                }
        }
        
        return count;
    }

    /// <summary>
    /// Levels above MaxLv are logged and clamped to MaxLv before the lookup. Values of zero or
    /// below are not clamped and go to the dictionary lookup unchanged, so the result then depends
    /// on what ConfigManager holds for that key.
    /// </summary>
    public UserConfig GetUserConfigByLevel(int lv)
    {
        if (lv > MaxLv)
        {
            Log.Info("没有这个等级的数据，返回数据为错误数据");
            lv = MaxLv;
        }

        return ConfigManager.Instance.GetConfigFromDic<UserConfig>(lv);
    }


    /// <summary>
    /// Subscribes OnReceiveReconnect to the network reconnect event. The constructor calls this
    /// method, and Dispose removes the same handler.
    /// </summary>
    public void ReconnectListen()
    {
        Log.Warning("ReconnectListen");
        ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.ReConnected, OnReceiveReconnect);
    }

    /// <summary>
    /// After the connection comes back, it asks UserInfoNet to fetch the player's information again
    /// so local state can be rebuilt from the server.
    /// </summary>
    void OnReceiveReconnect(params object[] args)
    {
        Log.Warning("OnReceiveReconnect");
        GameNetBase.getNet<UserInfoNet>().SendGetInfoAfterReconnect();
    }



    /// <summary>
    /// The icon config is looked up from IconId on every read rather than cached, so it follows any
    /// later change to IconId.
    /// </summary>
    public UserIconConfig Icon
    {
        get
        {
            return ConfigManager.Instance.GetConfigFromDic<UserIconConfig>(IconId);
        }
    }

    int m_VipLv;

    /// <summary>
    /// Stores the new VIP level and reacts to it in two stages. The free speed-up time for the
    /// message queue is refreshed when the level changes, and also whenever the new level is 0, so
    /// even the starting value of 0 fills it in. The other effects run only when the level actually
    /// changes: VIP attributes are recomputed, the building-queue red point is updated, and stamina
    /// and tokens are recalculated, because their caps come from the VIP config.
    /// </summary>
    public int VipLv
    {
        get
        {
            return m_VipLv;
        }
        set
        {
            int tempvip = m_VipLv;

            m_VipLv = value;

            if (m_VipLv != tempvip || m_VipLv == 0)
            {
                MSGQuequeManager.Inst.VipCanFreeSpeedTime = VIPModel.Inst.GetBaseConfigBy(m_VipLv).FreeSpeedTime;
            }

            if (m_VipLv != tempvip)
            {
                VIPModel.Inst.UpdateVipAttr();

                VipConfig nextVIPConfig = VIPModel.Inst.GetNextCanAddBuildingVipConfig();
                // The red point is shown while some higher VIP level that adds a building queue
                // exists, which is when GetNextCanAddBuildingVipConfig returns a config.
                BuildingManager.Inst.NeedShowCityQueueTempQueueRedPoint = nextVIPConfig != null;
                
                // 更新体力、精力
                UpdatePvePoint();
                // Both regeneration routines read their caps from the current VIP config, so they
                // are rerun here, once the new level is stored, to clamp or restart their timers.
                UpdatePvpPoint();
            }
            
        }
    }

    public string Uid
    {
        get;
        set;
    }

    /// <summary>
    /// Every assignment to Nickname raises OnNickNameChange, even when the value is unchanged.
    /// InitUserInfo also assigns it, so loading the player raises the event too.
    /// </summary>
    string mNickName;
    public string Nickname
    {
        get
        {
            return mNickName;
        }
        set
        {
            mNickName = value;
            UpdateNickName();
        }
    }

    public int LastChangeNickNameStamp;
    public int ChangeNickNameCount;
    /// <summary>
    /// The message holds the last rename timestamp at index 0 and the rename count at index 1, both
    /// as strings that are parsed to int.
    /// </summary>
    public void InitNickNameInfo(ErlArray _Data)
    {
        LastChangeNickNameStamp = GameUtils.Str2Int(_Data.Value[0].getValueString());
        ChangeNickNameCount = GameUtils.Str2Int(_Data.Value[1].getValueString());
    }

    /// <summary>
    /// Replaces the whole GM type list with the entries in the message, each entry parsed from its
    /// string name into Def.GMType.
    /// </summary>
    public void InitGMType(ErlArray _data)
    {
        mGmTypes.Clear();
        for (int i = 0; i < _data.Value.Length; i++)
        {
            Def.GMType gmType = GameUtils.EnumParse<Def.GMType>(_data.Value[i].getValueString());
            mGmTypes.Add(gmType);
        }
    }

    /// <summary>
    /// Returns true only when the type is absent from mGmTypes, so listing a type in InitGMType
    /// marks it as not open.
    /// </summary>
    public bool IsOpenGM(Def.GMType _type)
    {
        return !mGmTypes.Contains(_type);
    }


    /// <summary>
    /// Called by the Nickname setter and by nothing else in this class.
    /// </summary>
    void UpdateNickName()
    {
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnNickNameChange);
    }
    
    /// <summary>
    /// 角色性别
    /// 1男0女
    /// </summary>
    public byte sex;

    /// <summary>
    /// 角色国家
    /// </summary>
    public PlayerCountry Country;

    /// <summary>
    /// 头像ID
    /// </summary>
    public int IconId;

    /// <summary>
    /// Derived from Exp in UpdateLv through the UserConfig table. Inside this class it is written
    /// only there, which keeps it consistent with the stored experience.
    /// </summary>
    public int Lv;

    public int createTime;

    /// <summary>
    /// Cache for MaxLv; 0 means the value has not been computed yet. A table with 101 UserConfig
    /// rows gives a MaxLv of 100, since the value is the row count minus one.
    /// </summary>
    int maxLv = 0;
    public int MaxLv
    {
        get
        {
            if(maxLv == 0)
            {
                maxLv = ConfigManager.Instance.GetConfigDic<UserConfig>().Length - 1;
            }
            return maxLv;
        }

    }

    // 记录PVE精力恢复的时刻
    public int PveLastRTime = 0;
    // 记录PVP精力恢复的时刻
    public int PvpLastRTime = 0;
    //繁荣度恢复时间
    public int FlourishLastRTime = 0;

    //引导ui
    public long guideStep;

    /// <summary>
    /// 角色官衔
    /// </summary>
    long m_nOfficialLv;

    /// <summary>
    /// 是否已领取俸禄
    /// </summary>
    bool m_bIfGetSalary;

    /// <summary>
    /// 可领取俸禄的角色最高官衔
    /// </summary>
    long m_nGetSalayMaxOffice;


    /// <summary>
    /// Cumulative experience and cumulative VIP experience. Lv and VipLv are computed from these
    /// two totals rather than stored separately.
    /// </summary>
    int Exp; // 经验、主角等级
    int VipExp; // vip等级

    public long OfficialLv {
        get
        {
            return m_nOfficialLv;
        }
    }

    public bool IfGetSalary
    {
        get
        {
            return m_bIfGetSalary;
        }
    }

    public long GetSalaryMaxOffice
    {
        get
        {
            return m_nGetSalayMaxOffice;
        }
    }

    /// <summary>
    /// Caches the city config for the current lord mansion level. It reloads only when the cached
    /// config's id no longer equals that level, so after the mansion is upgraded the next read
    /// picks up the new row.
    /// </summary>
    public MapPlayerCityConfig GetMineCityConfig {
        get {
            int lordMansionLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);
            if (_config == null || _config.id != lordMansionLv)
            {
                _config = ConfigManager.Instance.GetConfigFromDic<MapPlayerCityConfig>(lordMansionLv);
            }
            return _config;
        }
    }

    MapPlayerCityConfig _config;

    /// <summary>
    /// Backing fields for PvePoint and PvpPoint. Writing these directly, as SyncCoinCount does,
    /// skips the regeneration recalculation that the properties perform.
    /// </summary>
    private int _PvePoint; // PVE精力
    private int _PvpPoint; // PVP精力

    /// <summary>
    /// The four base resources (wood, forage, mineral, iron) are held as two parts each: these
    /// unprotected amounts and the safe amounts below. GetCoinCount reports the sum of the two
    /// parts, while GetCoinCountInner reports only the unprotected part.
    /// </summary>
    long Money; // 金钱
    int Rmb; // 金锭
    int SociatyCoin;//公会 战功=》 功勋
    int wood;
    int forage;
    int mineral;
    int iron;

    // 安全区的资源
    int woodSafe;
    int forageSafe;
    int mineralSafe;
    int ironSafe;

    int feats;// 战功
    int cardSoul; // 卡牌之魂
    int horseSoul;// 战马之魂
    int flareSoul;//耀石之魂

    int flourish;//繁荣度
    int wisdom;//智慧

    int treasureCoin;

    // 国家主城资源
    int cb_forage;
    int cb_wood;
    int cb_mineral;
    int cb_iron;

    [Obsolete("废弃")]
    public int speed;//移动速度加成？
    
    /// <summary>
    /// Wood, forage and iron have no practical cap and return long.MaxValue. Mineral is capped by
    /// the total capacity that MapRoleBuildingModel reports for id 90013. Any other type also
    /// returns long.MaxValue.
    /// </summary>
    public long CB_MaxRes(ResType type) {
        long maxRes = long.MaxValue;
        switch (type)
        {
            case ResType.Res_cb_wood:
                return maxRes;
            case ResType.Res_cb_forage:
                return maxRes;
            case ResType.Res_cb_iron:
                return maxRes;
            case ResType.Res_cb_mineral:
                return MapRoleBuildingModel.Inst.GetAllMaxCapacity(90013);
        }
        return maxRes;
  
    }

    int imperialCapitalCoin;
    int mysteriouShopCoin;
    long tecentCoin;

    int treasure_draw_part;

    int townRmbDonateCount;
    int townForageDonateCount;
    int townWoodDonateCount;
    int townMineralDonateCount;
    int townIronDonateCount;

    /// <summary>
    /// 更新数据
    /// </summary>
    public void UpdateHeroCollectNum(ErlArray _EryData,bool recaculateHeroAttr=false)
    {
        //第一个是总个数
        int heroNum = GameUtils.Str2Int(_EryData.Value[0].getValueString());
        // Index 0 of the message carries the collected total and index 1 the list of hero sids.
        // The list is rebuilt with every entry marked not new, and the init flag is then set so
        // that AddAllIllustrateHeros starts recording further heroes.
        mHasCollectIllustrateHeroNum = heroNum;
        //第二个是列表
        List<CollectData> allHeros = new List<CollectData>();
        ErlArray arr = _EryData.Value[1] as ErlArray;
        for (int i = 0; i < arr.Value.Length; i++)
        {
            allHeros.Add(new CollectData(GameUtils.Str2Int(arr.Value[i].getValueString()), false));
        }

        mAllGetIllustrateHeros = allHeros;
        mIsInitIllustrateHeros = true;
    }

    /// <summary>
    /// Walks the HeroCollectConfig table in order and stops at the first row whose id is greater
    /// than the collected count, so the table is expected to be sorted by ascending id. With ids 5,
    /// 10 and 20 and a collected count of 12, the result holds the Attrs of the rows with ids 5 and
    /// 10. Every pair carries 0 as its value.
    /// </summary>
    public List<KeyValuePair<long, int>> GetAllHeroCollectAttrsIDs()
    {
        List<KeyValuePair<long, int>>  result=new List<KeyValuePair<long,int>>(); 
        HeroCollectConfig[] configlist = ConfigManager.Instance.GetConfigDic<HeroCollectConfig>();
        for (int i = 0; i < configlist.Length; i++)
        {
            if (configlist[i].id> HasCollectIllustrateHeroNum)
            {
                break;
            }
            result.Add(new KeyValuePair<long, int>(configlist[i].Attrs,0));
        }
        return result;
    }
    
    //已经收集的英雄总数
    private int mHasCollectIllustrateHeroNum = 0;
    //收集完成后初始化
    private bool mIsInitIllustrateHeros = false;
     //恭喜获取新武将
    private bool mHasGetNewCollectHero = false;

    /// <summary>
    /// 初始化完成需要更新的所有已收集的将领
    /// </summary>
    List<CollectData> mAllGetIllustrateHeros = new List<CollectData>();

    /// <summary>
    /// 添加所有
    /// </summary>
    /// <param name="_RoleSID"></param>
    public void AddAllIllustrateHeros(int _RoleSID)
    {
        // Does nothing until UpdateHeroCollectNum has loaded the list. A sid already in the list
        // is ignored. A new sid is appended as new and raises HasGetNewCollectHero, whose setter
        // fires the UI event only when the flag was previously false.
        if (mIsInitIllustrateHeros)
        {
            for (int i = 0; i < mAllGetIllustrateHeros.Count; i++)
            {
                if (mAllGetIllustrateHeros[i].Sid == _RoleSID)
                {
                    return;
                }
            }

            mAllGetIllustrateHeros.Add(new CollectData(_RoleSID, true));
            HasGetNewCollectHero = true;
        }
    }

    /// <summary>
    /// Returns the id of the last config row whose id does not exceed the count, or 0 when the
    /// count is below the first row. With ids 5, 10 and 20, a count of 12 returns 10 and a count of
    /// 3 returns 0.
    /// </summary>
    private long GeActiveHeroAttrIDByCount(int _Count) {

        long _result = 0;
        HeroCollectConfig[] configlist = ConfigManager.Instance.GetConfigDic<HeroCollectConfig>();
        for (int i = 0; i < configlist.Length; i++)
        {
            if (_Count < configlist[i].id)
            {
                break;
            }
            _result = configlist[i].id;
           
        }
        return _result;

    }

    /// <summary>
    /// 获取所有已经得到的英雄图抄
    /// </summary>
    public List<CollectData> AllGetIllustrateHeros
    {
        // Exposes the live list object, so changes that callers make to it change the model's
        // state directly.
        get
        {
            return mAllGetIllustrateHeros;
        }
    }

    /// <summary>
    /// 获取所有
    /// </summary>
    /// <param name="_CallBack"></param>
    public void GetAllGetIllustrateHero(CallBack<List<CollectData>> _CallBack = null)
    {
        // Hands over the same list synchronously. Unlike the treasure version further down, it
        // never contacts the server, so before UpdateHeroCollectNum has run it passes the initial
        // empty list.
        if (_CallBack != null)
        {
            _CallBack(mAllGetIllustrateHeros);
        }
    }

    /// <summary>
    /// 设置所有已经查看
    /// </summary>
    public void SetAllIlluStrateHasLook()
    {
        // Only clears the IsNew markers on the entries. HasGetNewCollectHero keeps its value until
        // someone assigns it.
        for (int i = 0; i < mAllGetIllustrateHeros.Count; i++)
        {
            mAllGetIllustrateHeros[i].IsNew = false;
        }
    }

    /// <summary>
    /// 是否得到新拥有的将领
    /// </summary>
    public bool HasGetNewCollectHero
    {
        get
        {
            return mHasGetNewCollectHero;
        }
        // Fires HeroIllutrateGetNewHero only when the stored value actually changes, so repeated
        // assignments of true notify once.
        set
        {
            bool oldValue = mHasGetNewCollectHero;
            mHasGetNewCollectHero = value;
            if (oldValue != mHasGetNewCollectHero)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroIllutrateGetNewHero);
            }
        }
    }

    /// <summary>
    /// 已经收集的武将数量
    /// </summary>
    public int HasCollectIllustrateHeroNum
    {
        get
        {
            return mHasCollectIllustrateHeroNum;
        }
    }
    /// <summary>
    /// 是否得到新拥有的宝物
    /// </summary>
    bool m_bHasGetNewCollectTreasure = false;
    public bool HasGetNewCollectTreasure
    {
        get
        {
            return m_bHasGetNewCollectTreasure;
        }
        set
        {
            // Same change-only notification as the hero flag, using the treasure UI event instead.
            bool oldValue = m_bHasGetNewCollectTreasure;
            m_bHasGetNewCollectTreasure = value;
            if (oldValue != m_bHasGetNewCollectTreasure)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TreasureIllutrateGetNewTreasure);
            }
        }
    }

    /// <summary>
    /// 已经拥有的图鉴宝物
    /// </summary>
    List<CollectData> m_nAllGetIllustrateTreasure = new List<CollectData>();

    
    /// <summary>
    /// 加载已经拥有的图鉴的宝物
    /// </summary>
    bool m_bIsInitIllustrateTreasure = false;
    /// <summary>
    /// Loads the owned treasure list lazily. The first call asks UserInfoNet and calls back once
    /// the reply arrives; after that the cached list is returned at once. Callers therefore cannot
    /// assume the callback has run by the time this method returns.
    /// </summary>
    public void GetAllGetIllustrateTreasure(CallBack<List<CollectData>> _CallBack)
    {
        if (m_bIsInitIllustrateTreasure)
        {
            if (_CallBack != null)
            {
                _CallBack(m_nAllGetIllustrateTreasure);
            }
        }
        else
        {
            // The reply replaces the list and marks it loaded, which also lets
            // AddAllIllustrateTreasure start recording new treasures.
            GameNetBase.getNet<UserInfoNet>().GetHasGetIllustrateTreasure((List<CollectData> _Ret) =>
            {
                m_nAllGetIllustrateTreasure = _Ret;
                m_bIsInitIllustrateTreasure = true;
                if (_CallBack != null)
                {
                    _CallBack(m_nAllGetIllustrateTreasure);
                }
            });
        }
    }

    /// <summary>
    /// Clears the IsNew markers only; HasGetNewCollectTreasure is left as it is.
    /// </summary>
    public void SetAllIlluStrateTreasureHasLook()
    {
        for (int i = 0; i < m_nAllGetIllustrateTreasure.Count; i++)
        {
            m_nAllGetIllustrateTreasure[i].IsNew = false;
        }
    }

    /// <summary>
    /// Ignored until the treasure list has been loaded from the server. Duplicate sids are skipped,
    /// and a new entry is marked new and raises the treasure flag.
    /// </summary>
    public void AddAllIllustrateTreasure(int sid)
    {
        if (m_bIsInitIllustrateTreasure)
        {
            for (int i = 0; i < m_nAllGetIllustrateTreasure.Count; i++)
            {
                if (m_nAllGetIllustrateTreasure[i].Sid == sid)
                {
                    return;
                }
            }

            m_nAllGetIllustrateTreasure.Add(new CollectData(sid, true));
            HasGetNewCollectTreasure = true;
        }
    }

    #region 玩家当前等级

    /// <summary>
    /// 更新Vip等级
    /// </summary>
    void UpdateVipLv()
    {
        // Recomputes the VIP level from the stored VIP experience through the VipLv setter. The
        // level-up follow-ups are skipped while the current GUI component is named RoleCreate, and
        // the level-up window is queued only after initialization has finished. When they run, the
        // VipLVChange event carries the old and the new level, in that order.
        int lastVipLv = VipLv;
        VipLv = GameUtils.VipExpToLv(VipExp);

        if (lastVipLv != VipLv
            && SGGame.Instance.GuiStackManager.CurrentComponent.Name != "RoleCreate")
        {
            if (m_bInit)
            {
                SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.VIPLVUP,true);
            }
            VipLvUpdate = true;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, Def.ActivityScriptName_VipGift); // vip等级提升红点刷新
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity_Main); // 活动界面红点刷新
            Main.Inst.GlobalEvent.DispatchEvent(eName.VipLVChange, lastVipLv, VipLv); // 通知vip等级发生变化
        }
    }
    

    /// <summary>
    /// 获取等级对应的配置表经验
    /// </summary>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetExpByLv(int lv)
    {
        // Returns the cumulative experience recorded for a level in UserConfig. The level goes
        // through GetUserConfigByLevel, so values above MaxLv resolve to the top row.
        return GetUserConfigByLevel(lv).Exp;
    }

    /// <summary>
    /// 当前等级的累计经验
    /// </summary>
    public int GetNowLvExp
    {
        get { return GetExpByLv(Lv); }
    }

    /// <summary>
    /// 上一等级的累计经验
    /// </summary>
    public int GetLastLvExp
    {
        // At level 1 this looks up level 0, which GetUserConfigByLevel passes to the table without
        // clamping.
        get { return GetExpByLv(Lv - 1); }
    }

    /// <summary>
    /// 当前等级已超出经验（显示用）
    /// </summary>
    public int GetCurrentLVBeyond
    {
        // Experience gained past the previous level's threshold. With a threshold of 1000 for Lv-1
        // and 1500 for Lv and a stored Exp of 1200, this returns 200 and GetCurrentLVSegment
        // returns 500.
        get { return (int)Inst.GetCoinCountInner(ResType.Res_Exp) - Inst.GetLastLvExp; }
    }


    /// <summary>
    /// 当前等级进度条总量（显示用）
    /// </summary>
    public int GetCurrentLVSegment
    {
        // Width of the progress bar for the current level: the current level's cumulative
        // threshold minus the previous one.
        get { return GetNowLvExp - GetLastLvExp; }
    }

    /// <summary>
    /// 当前等级已超出经验百分比
    /// </summary>
    public float GetCurrenBeyondExp
    {
        get
        {
            int currentMax = GetNowLvExp - GetLastLvExp;
            int currentBeyond = (int)Inst.GetCoinCountInner(ResType.Res_Exp) - Inst.GetLastLvExp;
            // Ratio of the two values above; in the example, 200 divided by 500 gives 0.4. When
            // both thresholds are equal the float division gives Infinity or NaN instead of
            // throwing.
            return (float)currentBeyond / (float)currentMax;
        }
    }

    /// <summary>
    /// 计算经验对应的等级
    /// </summary>
    /// <param name="exp"></param>
    /// <returns></returns>
    public int GetLvByExp(int exp)
    {
        // Level lookup for a total experience value, done by GameUtils.ExpToLv over the whole
        // UserConfig table.
        return GameUtils.ExpToLv<UserConfig>(ConfigManager.Instance.GetConfigDic<UserConfig>(), exp);
    }

    /// <summary>
    /// 设置玩家新经验
    /// </summary>
    /// <param name="exp"></param>
    /// <returns></returns>
    public int AddExp(int exp)
    {
        // Experience is added only while Lv is below MaxLv; at the maximum level the call changes
        // nothing, raises no event and returns the unchanged total. After adding, OnResUpdate
        // carries the delta, and when the level changed OnLvUpdate carries the old and new level.
        // The SDK level-up report is skipped when the previous level was 0, which is the case
        // before any level has been derived.
        int tempLv = Lv;
        int tempExp = Exp;
        if (Lv < MaxLv)
        {
            Exp += exp;
            UpdateLv();

            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate,ResType.Res_Exp,exp);

            if (Lv != tempLv)
            {
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnLvUpdate, tempLv, Lv);
              
                if (tempLv != 0)
                {
                    SDKHandler.inst.SendLevelUp(Lv);
                }
            }
        }

        return Exp;
    }

    /// <summary>
    /// Used by InitUserInfo so that loading sets Lv without the OnResUpdate and OnLvUpdate events
    /// that AddExp raises.
    /// </summary>
    void InitUpdateLv()
    {
        UpdateLv();
    }

    /// <summary>
    /// Derives Lv from Exp, then refreshes the task model and the prosperity recovery interval on
    /// every call, whether or not the level changed.
    /// </summary>
    public void UpdateLv()
    {
        Lv = GetLvByExp(Exp);
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        FlourishModel.Instance.UpdateRecoverInternal();
    }

    /// <summary>
    /// 玩家是否已经达到最大等级
    /// </summary>
    /// <returns></returns>
    public bool IsMaxLevel()
    {
        // The comparison uses at-or-above, so a level that somehow exceeds the table size still
        // counts as maximum.
        return Lv >= MaxLv;
    }

    /// <summary>
    /// For levels above 1 this returns the width of the current level, the current cumulative
    /// threshold minus the previous one. At level 1 or below it returns that level's own cumulative
    /// threshold. Each read also refills the userConfig scratch slots.
    /// </summary>
    public int MaxExp
    {
        get
        {
            if (Lv > 1)
            {
                userConfig[0] = GetUserConfigByLevel(Lv - 1);
                userConfig[1] = GetUserConfigByLevel(Lv);

                return userConfig[1].Exp - userConfig[0].Exp;
            }
            else
            {
                userConfig[0] = GetUserConfigByLevel(Lv);
                return userConfig[0].Exp;
            }
        }
    }

    /// <summary>
    /// 检查是否需要直接弹出贴吧
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    public void CheckIsShowTieBa(CallBack callback = null)
    {
        // The platform string from the SDK is parsed into Def.PlatFormForAlneLin, and the callback
        // runs only when the parsed value is a defined member. A name that is not a member makes
        // Enum.Parse throw, so the IsDefined test only matters for numeric strings.
        object result = Enum.Parse(typeof(Def.PlatFormForAlneLin), SDKHandler.inst.AppInfo.platform);
        if (Enum.IsDefined(typeof (Def.PlatFormForAlneLin), result))
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    #endregion

    #region 货币资源

    /// <summary>
    /// 添加货币资源
    /// </summary>
    /// <param name="type"></param>
    /// <param name="num"></param>
    /// <param name="needCheck">是否检查上限(工资等不需要检查上限的情况传false)</param>
    public void AddCoinResource(ResType type, int num, bool needCheck = true)
    {
        // Credits a currency or resource. Non-positive amounts are rejected, and so are additions
        // that would pass the cap from GetCoinMaxCount, unless needCheck is false. A rejected call
        // logs a warning and changes nothing, so callers are expected to check first. ParseAward
        // passes false for server-granted rewards.
        if (num <= 0)
        {
            Log.Warning("添加货币资源,数量不正确:" + num);
            return;
        }

        // The overflow check runs with bNotice false, so a rejected addition shows no popup;
        // callers that want a popup call CheckCoinOverflow themselves beforehand.
        if (needCheck && CheckCoinOverflow(type, num, false))
        {
            Log.Warning("添加货币资源,超过上限,调用前请判断:" + type);
            return;
        }

        ResCoinChange(type, num);
    }

    /// <summary>
    /// This value sits outside the ResType switches, so setting it raises no OnResUpdate and
    /// triggers no server check.
    /// </summary>
    public void SetTecentCoin(long num)
    {
        this.tecentCoin = num;
    }
    public long GetTecentCoin() {
        return this.tecentCoin;
    }

    /// <summary>
    /// 使用货币资源
    /// </summary>
    /// <param name="type"></param>
    /// <param name="num"></param>
    public void UseCoinResource(ResType type, int num)
    {
        // Spends a currency or resource. The amount must be positive and covered by GetCoinCount,
        // which for the four base resources includes safe storage, so a spend may be paid partly
        // from the safe amount inside ResCoinChange.
        if (num <= 0)
        {
            Log.Warning("使用资源,数量不正确:" + num);
            return;
        }

        if (!CheckCoinEnough(type, num, false))
        {
            Log.Warning("货币资源不足,调用前请判断:" + type);
            return;
        }

        ResCoinChange(type, -num);
    }

    /// <summary>
    /// Applies a signed delta, positive from AddCoinResource and negative from UseCoinResource.
    /// Callers have already validated the amount, so the only branch that rejects input here is the
    /// default for unknown types.
    /// </summary>
    private void ResCoinChange(ResType type, int num)
    {
        switch (type)
        {
            case ResType.Res_Rmb:
                Rmb += num;
                break;
            case ResType.Res_Money:
                Money += num;
                break;
            case ResType.Res_Pve:
                // Goes through the property so the stamina regeneration and its timer are
                // recalculated after the change.
                PvePoint += num;
                break;
            case ResType.Res_Pvp:
                PvpPoint += num;
                break;
            case ResType.Res_Exp:
                // Experience goes through AddExp so the level is derived again; at the maximum
                // level the delta is dropped, but the OnResUpdate below still reports it.
                AddExp(num);

                break;
            case ResType.Res_VipExp:
                // The VIP total is changed first, and UpdateVipLv then derives the level from it
                // and raises the level-change events.
                VipExp += num;
                UpdateVipLv();

                break;
            case ResType.Res_Wood:
                // Additions always go to the unprotected amount. A deduction larger than the
                // unprotected amount takes the rest from safe storage. For example, wood 30,
                // woodSafe 50 and num -45 give 30 - 45 = -15, so woodSafe becomes 35 and wood 0.
                // If safe storage would still drop below zero, the error is logged and it is set
                // to 0.
                if (num > 0)
                {
                    wood += num;
                }
                else
                {
                    if (wood + num >= 0)
                    {
                        wood += num;
                    }
                    else
                    {
                        // 如果不够使用安全仓库中的资源
                        woodSafe = woodSafe + (wood + num);
                        wood = 0;

                        if (woodSafe < 0)
                        {
                            Log.Error("资源扣除发生错误！ woodSafe = " + woodSafe);
                            woodSafe = 0;
                        }
                    }
                }
                break;
            case ResType.Res_Forage:
                // Same spill-over rule as wood, applied to forage and forageSafe.
                if (num > 0)
                {
                    forage += num;
                }
                else
                {
                    if (forage + num >= 0)
                    {
                        forage += num;
                    }
                    else
                    {
                        // 如果不够使用安全仓库中的资源
                        forageSafe = forageSafe + (forage + num);
                        forage = 0;

                        if (forageSafe < 0)
                        {
                            Log.Error("资源扣除发生错误！ forageSafe = " + forageSafe);
                            forageSafe = 0;
                        }
                    }
                }
                break;
            case ResType.Res_Mineral:
                // Same spill-over rule as wood, applied to mineral and mineralSafe.
                if (num > 0)
                {
                    mineral += num;
                }
                else
                {
                    if (mineral + num >= 0)
                    {
                        mineral += num;
                    }
                    else
                    {
                        // 如果不够使用安全仓库中的资源
                        mineralSafe = mineralSafe + (mineral + num);
                        mineral = 0;

                        if (mineralSafe < 0)
                        {
                            Log.Error("资源扣除发生错误！ mineralSafe = " + mineralSafe);
                            mineralSafe = 0;
                        }
                    }
                }
                break;
            case ResType.Res_Iron:
                // Same spill-over rule as wood, applied to iron and ironSafe.
                if (num > 0)
                {
                    iron += num;
                }
                else
                {
                    if (iron + num >= 0)
                    {
                        iron += num;
                    }
                    else
                    {
                        // 如果不够使用安全仓库中的资源
                        ironSafe = ironSafe + (iron + num);
                        iron = 0;

                        if (ironSafe < 0)
                        {
                            Log.Error("资源扣除发生错误！ ironSafe");
                            ironSafe = 0;
                        }
                    }
                }
                break;
            // The safe types are adjusted directly, with no spill-over and no lower bound.
            case ResType.Res_Wood_Safe:
                woodSafe += num;
                break;
            case ResType.Res_Forage_Safe:
                    forageSafe += num;
                break;
            case ResType.Res_Mineral_Safe:
                    mineralSafe += num;
                break;
            case ResType.Res_Iron_Safe:
                    ironSafe += num;
                break;
            case ResType.Res_Feats:
                feats += num;
                break;
            case ResType.Res_CardSoul:
                cardSoul += num;
                break;
            case ResType.Res_HorseSoul:
                horseSoul += num;
                break;
            case ResType.Res_FlareSoul:
                flareSoul += num;
                break;
            case ResType.Res_Flourish:
                // Goes through FlourishPiont so that reaching the cap triggers the wall effect and
                // the buff is refreshed.
                FlourishPiont += num;
                break;
            case ResType.Res_Wisdom:
                wisdom += num;
                break;
            case ResType.Res_SociatyContribute:
                // Guild contribution and guild experience are owned by SociatySystemModel; this
                // model only forwards the delta.
                SociatySystemModel.Inst.AddContribution(num);
                break;
            case ResType.Res_SociatyExp:
                SociatySystemModel.Inst.AddExp(num);

                break;
            case ResType.Res_SociatyCoin:
                SociatyCoin += num;
                break;
            case ResType.Res_TreasureCoin:
                treasureCoin += num;
                break;
            case ResType.Res_ImperialCapitalCoin:
                imperialCapitalCoin += num;
                break;
            case ResType.Res_MysteriousShopCoin:
                mysteriouShopCoin += num;
                break;

            case ResType.Res_cb_forage:
                cb_forage += num;
                break;
            case ResType.Res_cb_wood:
                cb_wood += num;
                break;
            case ResType.Res_cb_mineral:
                cb_mineral += num;
                break;
            case ResType.Res_cb_iron:
                cb_iron += num;
                break;
            // An unknown type returns here, before the event and the server check, so nothing is
            // announced for it.
            default:
                Log.Warning("使用未知货币" + type);
                return;
        }
          
        // The event reports the unprotected counterpart of the type, so listeners for wood are
        // also told about changes to woodSafe. The number passed is the signed delta.
        ResType unsafeType = GameUtils.GetUnSafeResType(type);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, unsafeType, num);

        // After every local change, the resource info is requested from the server (with false as
        // the argument) so the two sides can be compared.
        GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM(false);
    }


    /// <summary>
    /// Public view of the amounts. The four base resources report unprotected plus safe storage,
    /// the guild values report 0 when the player has no guild, and an unknown type logs a warning
    /// and reports 0.
    /// </summary>
    public long GetCoinCount(ResType type)
    {
        switch (type)
        {
            case ResType.Res_Rmb:           return Rmb;

            case ResType.Res_Money:         return Money;

            case ResType.Res_Pve:           return _PvePoint;

            case ResType.Res_Pvp:           return _PvpPoint;

            case ResType.Res_Exp:           return Exp;  

            case ResType.Res_VipExp:        return VipExp;

            case ResType.Res_Wood:          return wood + woodSafe;

            case ResType.Res_Forage:        return forage + forageSafe;
               
            case ResType.Res_Mineral:       return mineral + mineralSafe;
                
            case ResType.Res_Iron:          return iron + ironSafe;

            case ResType.Res_Wood_Safe:     return woodSafe;

            case ResType.Res_Forage_Safe:   return forageSafe;
               
            case ResType.Res_Mineral_Safe:  return mineralSafe;
                
            case ResType.Res_Iron_Safe:     return ironSafe;

            case ResType.Res_Feats:         return feats;

            case ResType.Res_CardSoul:      return cardSoul;

            case ResType.Res_HorseSoul:     return horseSoul;

            case ResType.Res_FlareSoul:     return flareSoul;

            case ResType.Res_Flourish:      return flourish;

            case ResType.Res_Wisdom:        return wisdom;

            case ResType.Res_SociatyContribute:

                if (SociatySystemModel.Inst.HasSociaty())
                {
                    return SociatySystemModel.Inst.MySelf.Contribution;
                }
                else
                {
                    return 0;
                }

            case ResType.Res_SociatyExp:

                if (SociatySystemModel.Inst.HasSociaty())
                {
                    return SociatySystemModel.Inst.MySociatyData.Exp;
                }
                else
                {
                    return 0;
                }

            case ResType.Res_SociatyCoin:   return SociatyCoin;

            case ResType.Res_TreasureCoin:  return treasureCoin;

            case ResType.Res_ImperialCapitalCoin:   return imperialCapitalCoin;

            case ResType.Res_MysteriousShopCoin:   return mysteriouShopCoin;

            case ResType.Res_cb_forage:   return cb_forage;

            case ResType.Res_cb_wood:   return cb_wood;

            case ResType.Res_cb_mineral:   return cb_mineral;

            case ResType.Res_cb_iron:   return cb_iron;

            default:
                Log.Warning("使用未知货币" + type);
                return 0;
        }
    }

    /// <summary>
    /// Same as GetCoinCount, except that the four base resources report only their unprotected
    /// amount. SyncCoinCount, GetResSurplusCapacity and the experience display properties use this
    /// form.
    /// </summary>
    private long GetCoinCountInner(ResType type)
    {
        switch (type)
        {
            case ResType.Res_Rmb:           return Rmb;

            case ResType.Res_Money:         return Money;

            case ResType.Res_Pve:           return _PvePoint;

            case ResType.Res_Pvp:           return _PvpPoint;

            case ResType.Res_Exp:           return Exp;

            case ResType.Res_VipExp:        return VipExp;

            case ResType.Res_Wood:          return wood;
                
            case ResType.Res_Forage:        return forage;
                
            case ResType.Res_Mineral:       return mineral;
                
            case ResType.Res_Iron:          return iron;

            case ResType.Res_Wood_Safe:     return woodSafe;
                
            case ResType.Res_Forage_Safe:   return forageSafe;
                
            case ResType.Res_Mineral_Safe:  return mineralSafe;
                
            case ResType.Res_Iron_Safe:     return ironSafe;

            case ResType.Res_Feats:         return feats;

            case ResType.Res_CardSoul:      return cardSoul;

            case ResType.Res_HorseSoul:     return horseSoul;

            case ResType.Res_FlareSoul:     return flareSoul;

            case ResType.Res_Flourish:      return flourish;

            case ResType.Res_Wisdom:        return wisdom;

            case ResType.Res_SociatyContribute:

                if (SociatySystemModel.Inst.HasSociaty())
                {
                    return SociatySystemModel.Inst.MySelf.Contribution;
                }
                else
                {
                    return 0;
                }

            case ResType.Res_SociatyExp:

                if (SociatySystemModel.Inst.HasSociaty())
                {
                    return SociatySystemModel.Inst.MySociatyData.Exp;
                }
                else
                {
                    return 0;
                }

            case ResType.Res_SociatyCoin:   return SociatyCoin;

            case ResType.Res_TreasureCoin:  return treasureCoin;

            case ResType.Res_ImperialCapitalCoin: return imperialCapitalCoin;

            case ResType.Res_MysteriousShopCoin: return mysteriouShopCoin;

            case ResType.Res_cb_forage: return cb_forage;

            case ResType.Res_cb_wood: return cb_wood;

            case ResType.Res_cb_mineral: return cb_mineral;

            case ResType.Res_cb_iron: return cb_iron;

            default:
                Log.Warning("使用未知货币" + type);
                return 0;
        }
    }

    /// <summary>
    /// Sets an absolute value received from the server, unlike ResCoinChange, which applies a
    /// delta. The event receives the old value minus the new one, which is the negative of the
    /// change, and carries the type as given, not mapped to its unprotected form. For example, wood
    /// 100 synced to 130 raises OnResUpdate with -30.
    /// </summary>
    public void SyncCoinCount(ResType type, int num)
    {
        long oldResCount = GetCoinCountInner(type) - num;

        switch (type)
        {
            case ResType.Res_Rmb:
                Rmb = num;
                break;

            case ResType.Res_Money:
                Money = num;
                break;

            case ResType.Res_Pve:
                // Stamina and tokens are written to their backing fields here, so no regeneration
                // recalculation or timer restart happens.
                _PvePoint = num;
                break;

            case ResType.Res_Pvp:
                _PvpPoint = num;
                break;

            case ResType.Res_Exp:
                // Experience is overwritten and then AddExp(0) derives the level again and raises
                // the events. At the maximum level AddExp does nothing, so Lv is not recomputed in
                // that case.
                Exp = num;
                AddExp(0);
                break;

            case ResType.Res_VipExp:
                VipExp = num;
                // As in ResCoinChange, the VIP level is derived after the total has been stored.
                UpdateVipLv();
                break;

            case ResType.Res_Wood:
                wood = num;
                break;

            case ResType.Res_Forage:
                forage = num;
                break;

            case ResType.Res_Mineral:
                mineral = num;
                break;

            case ResType.Res_Iron:
                iron = num;
                break;

            case ResType.Res_Wood_Safe:
                woodSafe = num;
                break;

            case ResType.Res_Forage_Safe:
                forageSafe = num;
                break;

            case ResType.Res_Mineral_Safe:
                mineralSafe = num;
                break;

            case ResType.Res_Iron_Safe:
                ironSafe = num;
                break;

            case ResType.Res_Feats:
                feats = num;
                break;

            case ResType.Res_CardSoul:
                cardSoul = num;
                break;

            case ResType.Res_HorseSoul:
                horseSoul = num;
                break;

            case ResType.Res_FlareSoul:
                flareSoul = num;
                break;

            case ResType.Res_Flourish:
                // Prosperity goes through the property, so the full-bar effect and the buff
                // refresh apply to synced values too.
                FlourishPiont = num;
                break;

            case ResType.Res_Wisdom:
                wisdom = num;
                break;

            case ResType.Res_SociatyContribute:
                // Guild values are written straight into SociatySystemModel's current member and
                // guild data.
                SociatySystemModel.Inst.MySelf.Contribution = num; 
                break;

            case ResType.Res_SociatyExp:
                SociatySystemModel.Inst.MySociatyData.Exp = num;
                break;

            case ResType.Res_SociatyCoin:
                SociatyCoin = num;
                break;

            case ResType.Res_TreasureCoin:
                treasureCoin = num;
                break;

            case ResType.Res_ImperialCapitalCoin:
                imperialCapitalCoin = num;
                break;

            case ResType.Res_MysteriousShopCoin:
                mysteriouShopCoin = num;
                break;

            case ResType.Res_cb_forage:
                cb_forage = num;
                break;

            case ResType.Res_cb_wood:
                cb_wood = num;
                break;

            case ResType.Res_cb_mineral:
                cb_mineral = num;
                break;

            case ResType.Res_cb_iron:
                cb_iron = num;
                break;

            // Unlike ResCoinChange, an unknown type still goes on to raise the event and request a
            // server check.
            default:
                Log.Warning("使用未知货币" + type);
                break;
        }
          
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, type, oldResCount);

        GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM(false);
    }

    /// <summary>
    /// Upper bounds used by CheckCoinOverflow and GetResSurplusCapacity. Stamina and token caps
    /// here come from global definitions, while GetMaxPvePoint and GetMaxPvpPoint read the VIP
    /// config. Experience is capped at the max level's cumulative threshold. The guild contribution
    /// and guild experience types fall to the default, which logs and returns int.MaxValue.
    /// </summary>
    public long GetCoinMaxCount(ResType type)
    {
        switch (type)
        {
            case ResType.Res_Rmb:       return (long)int.MaxValue;

            case ResType.Res_Pve:
                string pveString = GameUtils.GetGlobalDef(GlobalDef.Pve_Max);
                return GameUtils.Str2Int(pveString);

            case ResType.Res_Pvp:
                string pvpString = GameUtils.GetGlobalDef(GlobalDef.Pvp_Max);
                return GameUtils.Str2Int(pvpString);

            case ResType.Res_Exp:       return GetUserConfigByLevel(MaxLv).Exp;

            case ResType.Res_VipExp:    return long.MaxValue;

            case ResType.Res_Money:     return long.MaxValue;

            case ResType.Res_Wood:
            case ResType.Res_Iron:
            case ResType.Res_Mineral: 
            case ResType.Res_Forage: return long.MaxValue; 
               
            case ResType.Res_cb_wood: return CB_MaxRes(type);
            case ResType.Res_cb_forage: return CB_MaxRes(type);
            case ResType.Res_cb_iron: return CB_MaxRes(type);
            case ResType.Res_cb_mineral: return CB_MaxRes(type);
            case ResType.Res_Wood_Safe:
            case ResType.Res_Iron_Safe:
            case ResType.Res_Mineral_Safe:
            case ResType.Res_Forage_Safe: return long.MaxValue;
               
            case ResType.Res_Feats:     return long.MaxValue;

            case ResType.Res_CardSoul:  return int.MaxValue;

            case ResType.Res_HorseSoul: return int.MaxValue;

            case ResType.Res_FlareSoul: return int.MaxValue;

            case ResType.Res_Flourish:  return FlourishModel.Instance.MaxFlourishPoint;

            case ResType.Res_Wisdom:    return int.MaxValue;

            case ResType.Res_SociatyCoin:  return int.MaxValue;

            case ResType.Res_TreasureCoin:  return int.MaxValue;

            case ResType.Res_ImperialCapitalCoin:  return int.MaxValue;

            case ResType.Res_MysteriousShopCoin:  return int.MaxValue;

            default:
                Log.Warning("使用未知货币" + type);
                return int.MaxValue;
        }
    }

    /// <summary>
    /// 检查货币是否足够
    /// </summary>
    /// <param name="type"></param>
    /// <param name="num"></param>
    /// <param name="bNotice">提示</param>
    /// <returns></returns>
    public bool CheckCoinEnough(ResType type, int num, bool bNotice = false,string _noticeAdd="")
    {
        // Negative amounts are logged and reported as not enough; zero always passes. When the
        // amount is short and bNotice is true, Rmb shows its dedicated shortage dialog and every
        // other type shows a floating message with _noticeAdd appended.
        if (num < 0)
        {
            Log.Warning("检查货币资源,数量不正确:" + num);
            return false;
        }

        bool bEnough = GetCoinCount(type) >= num;
        if ((!bEnough) && bNotice)
        {
            if (ResType.Res_Rmb == type)
            {
                GameUtils.ShowNoEnoughRmb();
                return bEnough;
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("_Not_Enough", Lang.get(type.ToString()))+_noticeAdd, 0.5f, 0.0f,false);
        }

        return bEnough;
    }

    /// <summary>
    /// 检查是否会超过上限
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="num">数量</param>
    /// <param name="bNotice">提示</param>
    /// <returns>true->超过</returns>
    public bool CheckCoinOverflow(ResType type, int num, bool bNotice = true)
    {
        // Returns true only when the current total plus num is greater than the cap, so reaching
        // the cap exactly is allowed. Non-positive amounts are logged and reported as no overflow.
        // For example, prosperity 95 with a cap of 100 and num 10 gives 105, which overflows.
        if (num <= 0)
        {
            Log.Warning("检查货币资源,数量不正确:" + num);
            return false;
        }

        // GetCoinCount includes safe storage for the base resources, but their cap is
        // long.MaxValue, so in practice only types with real caps, such as prosperity, stamina,
        // tokens, experience and central-city mineral, can report overflow.
        bool overflow = (GetCoinCount(type) + num) > GetCoinMaxCount(type);

        if (overflow && bNotice)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Common_Full", Lang.get(type.ToString())), 0.5f, 0.0f, false);
        }

        return overflow;
    }


    /// <summary>
    /// 获取对应资源剩余可容纳数量
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public long GetResSurplusCapacity(ResType type)
    {
        // Room left before the cap, measured against the unprotected amount. For example, a cap of
        // 100 with 70 held gives 30.
        long result = GetCoinMaxCount(type) - GetCoinCountInner(type);
        return result;
    }
    #endregion

    #region 体力精力
    /// <summary>
    /// 启动精力体力计时器
    /// 每当精力、体力发生变动的时候重新启动计时器
    /// 客户端定时增加精力体力
    /// </summary>
    [Obsolete]
    public void OnPvePvpTimer()
    {
        UpdatePvePoint();
        UpdatePvpPoint();
    }

    /// <summary>
    /// 客户端体力恢复
    /// </summary>
    public int PvePoint
    {
        get
        {
            return _PvePoint;
        }
        // After the value is stored, UpdatePvePoint adds any regeneration already due and restarts
        // the countdown timer.
        set
        {
            int temp = _PvePoint;

            this._PvePoint = value;

            UpdatePvePoint();
        }
    }

    /// <summary>
    /// The stamina cap that regeneration stops at comes from the current VIP config.
    /// </summary>
    public int GetMaxPvePoint()
    {
        return VIPModel.Inst.GetCurrentBaseConfig().StaminaLimit;
    }

    //启动客户端体力增长
    public void UpdatePvePoint()
    {
        // Does nothing before login, that is while Uid is empty or Lv is not positive. At or above
        // the cap, the last recovery time is cleared and no timer is scheduled, so regeneration
        // resumes only when something calls this again, such as a stamina change or a VIP level
        // change.
        if (string.IsNullOrEmpty(Uid) || Lv <= 0)
            return;
     
        int MaxPoint = GetMaxPvePoint();

        if (PvePoint >= MaxPoint)
        {
            PveLastRTime = 0;
            return;
        }
        // 基于上次时间（记录）重新计算的当前值
        int currTime = TimeKit.GetSecondTime();
        // A cleared recovery time means the countdown starts now.
        if (PveLastRTime == 0)
            PveLastRTime = currTime;
        // Counts whole recovery intervals elapsed since the last recovery. With an interval of
        // 360, a last recovery at 1000 and the current time 1800, 800 / 360 gives 2 points.
        int new_PvePoint = (currTime - PveLastRTime) / GetUserConfigByLevel(Lv).PveRecoveryInterval;
        if (new_PvePoint > 0)
        {
            // Stamina stops at the cap even when more intervals have elapsed.
            if (_PvePoint + new_PvePoint > MaxPoint)
            {
                _PvePoint = MaxPoint;
            }
            else
            {
                _PvePoint = _PvePoint + new_PvePoint;
            }
            // 记录本次增长PVE精力的时刻
            PveLastRTime = PveLastRTime + new_PvePoint * GetUserConfigByLevel(Lv).PveRecoveryInterval;

            //刷新体力显示
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Pve, new_PvePoint);
        }
        // 倒计时
        int distanceVal = PveLastRTime + GetUserConfigByLevel(Lv).PveRecoveryInterval - currTime;
        // The old timer is removed before the new one is added, so at most one stamina timer is
        // pending.
        TimerManager.RemoveTimer(UpdatePvePoint);
        TimerManager.AddTimer(distanceVal, UpdatePvePoint, true, true, 0);
    }


    /// <summary>
    /// Seconds until stamina is full: the missing points times the interval, minus the time already
    /// elapsed toward the next point. With a cap of 100, 97 held, an interval of 360 and 100
    /// seconds elapsed, the result is 3 * 360 - 100 = 980. Like UpdatePvePoint, it clears the
    /// recovery time when full and starts it when it was cleared.
    /// </summary>
    public int GetPveRecoverTime()
    {
        int MaxPoint = GetMaxPvePoint();

        if (_PvePoint >= MaxPoint)
        {
            PveLastRTime = 0;
            return 0;
        }
        // 基于上次时间（记录）重新计算的当前值
        int currTime = TimeKit.GetSecondTime();
        if (PveLastRTime == 0)
            PveLastRTime = currTime;

        int interval = GetUserConfigByLevel(Lv).PveRecoveryInterval;
        return (MaxPoint - _PvePoint) * interval - (currTime - PveLastRTime);
    }

    /// <summary>
    /// Uses the VIP-config cap, the same one regeneration stops at.
    /// </summary>
    public bool IsPveMax()
    {
        return PvePoint >= GetMaxPvePoint();
    }


    public int PvpPoint
    {
        get
        {
            return _PvpPoint;
        }
        set
        {
            // As with stamina, storing the value is followed by a recalculation of regeneration
            // and a restart of the timer.
            this._PvpPoint = value;
            UpdatePvpPoint();
        }
    }

    /// <summary>
    /// The token cap comes from the current VIP config.
    /// </summary>
    public int GetMaxPvpPoint()
    {
        return VIPModel.Inst.GetCurrentBaseConfig().TokenLimit;
    }

    /// <summary>
    /// Same algorithm as UpdatePvePoint, applied to tokens with PvpRecoveryInterval and its own
    /// timer.
    /// </summary>
    public void UpdatePvpPoint()
    {
        if (string.IsNullOrEmpty(Uid) || Lv <= 0)
            return;
        int MaxPoint = GetMaxPvpPoint();

        if (PvpPoint >= MaxPoint)
        {
            PvpLastRTime = 0;
            return;
        }
        // 基于上次时间（记录）重新计算的当前值
        int currTime = TimeKit.GetSecondTime();
        if (PvpLastRTime == 0)
            PvpLastRTime = currTime;
        // Whole token recovery intervals elapsed since the last recovery, computed with the same
        // integer division as for stamina.
        int new_PvpPoint = (currTime - PvpLastRTime) / GetUserConfigByLevel(Lv).PvpRecoveryInterval;
        if (new_PvpPoint > 0)
        {
            if (_PvpPoint + new_PvpPoint > MaxPoint)
            {
                _PvpPoint = MaxPoint;
            }
            else
            {
                _PvpPoint = _PvpPoint + new_PvpPoint;
            }
            // 记录本次增长PVP精力的时刻
            PvpLastRTime = PvpLastRTime + new_PvpPoint * GetUserConfigByLevel(Lv).PvpRecoveryInterval;

             //刷新显示
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Pvp, new_PvpPoint);
        }

        // 倒计时
        int distanceVal = PvpLastRTime + GetUserConfigByLevel(Lv).PvpRecoveryInterval - currTime;
        // Removing before adding keeps a single pending token timer.
        TimerManager.RemoveTimer(UpdatePvpPoint);
        TimerManager.AddTimer(distanceVal, UpdatePvpPoint, true, true, 0);
    }

    /// <summary>
    /// Seconds until tokens are full, calculated the same way as GetPveRecoverTime.
    /// </summary>
    public int GetPvpRecoverTime()
    {
        int MaxPoint = GetMaxPvpPoint();

        if (_PvpPoint >= MaxPoint)
        {
            PvpLastRTime = 0;
            return 0;
        }
        // 基于上次时间（记录）重新计算的当前值
        int currTime = TimeKit.GetSecondTime();
        if (PvpLastRTime == 0)
            PvpLastRTime = currTime;
        int interval = GetUserConfigByLevel(Lv).PvpRecoveryInterval;
        return (MaxPoint - _PvpPoint) * interval - (currTime - PvpLastRTime);
    }


    #endregion

    #region 繁荣度

    /// <summary>
    /// Fires the wall effect event only when the value crosses from below the cap to at or above
    /// it. With a cap of 100, going from 98 to 100 fires it, while 100 to 100 or 50 to 60 does not.
    /// The buff is refreshed on every assignment.
    /// </summary>
    public int FlourishPiont
    {
        get {
            return flourish;
        }
        set {
            int oldPoint = flourish;
            flourish = value;
            if (oldPoint < GetCoinMaxCount(ResType.Res_Flourish) && value >= GetCoinMaxCount(ResType.Res_Flourish))
            {
                //繁荣度满播放特效
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FlorishDefenceWallEffect);
            }
            FlourishModel.Instance.UpdateBuff();
            
        }
    }


    /// <summary>
    /// 重新开始特效定时扫光的timer
    /// </summary>
    public void ReStartDefenceWallEffectTimer()
    {
        // Cancels any pending effect timer, clears the ready flag, raises the effect event right
        // away, and schedules DefenceWallEffectTimer after the number of seconds stored as the
        // value of global config row 57.
        TimerManager.RemoveTimer(DefenceWallEffectTimer);
        int time = GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(57L).value);
        DefenceWallEffectHasShowNeedTime = false;
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FlorishDefenceWallEffect);
        TimerManager.AddTimer(time, DefenceWallEffectTimer, true, false, 0);
    }

    /// <summary>
    /// 是否满足扫光条件
    /// </summary>
    public bool DefenceWallEffectHasShowNeedTime = false;
    /// <summary>
    /// Sets the flag before raising the event, so listeners that read
    /// DefenceWallEffectHasShowNeedTime during the event see true.
    /// </summary>
    void DefenceWallEffectTimer()
    {
        DefenceWallEffectHasShowNeedTime = true;
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FlorishDefenceWallEffect);
    }


    /// <summary>
    /// 繁荣度相关初始化
    /// </summary>
    public void InitFlourish(int curPoint, int lastTime)
    {
        // The point value goes through the property, which applies the full-bar effect and the
        // buff, before FlourishModel is initialized with the last recovery time.
        FlourishPiont = curPoint;
        FlourishModel.Instance.Init(lastTime);
    }

    /// <summary>
    /// 刷新客户端繁荣度
    /// </summary>
    public void UpdateFlourishPoint()
    {
        // Same login precondition as stamina and tokens; the actual recovery is delegated to
        // FlourishModel.
        if (string.IsNullOrEmpty(Uid) || Lv <= 0)
            return;
        FlourishModel.Instance.UpdateFlourishPoint();
    }

    #endregion

    #region 俸禄

    /// <summary>
    /// 初始化角色官衔信息
    /// </summary>
    public void InitUserOfficial(ErlArray temp)
    {
        // The message holds the official rank, the highest rank whose salary can be claimed, and a
        // claimed flag in which only 1 means claimed. All three fields are set before
        // OfficialModel.Init runs.
        m_nOfficialLv = GameUtils.Str2Long(temp.Value[0].getValueString());
        m_nGetSalayMaxOffice = GameUtils.Str2Long(temp.Value[1].getValueString());

        int isGetSalary = GameUtils.Str2Int(temp.Value[2].getValueString());
        m_bIfGetSalary = isGetSalary == 1 ? true : false;

        OfficialModel.Instance.Init();
    }

    /// <summary>
    /// 更新角色官衔信息
    /// </summary>
    public void UpdateOfficalLv(int offcialSid)
    {
        // Updates OfficialModel and raises PlayerOfficial_Update only when the rank id differs
        // from the stored one.
        if (offcialSid != m_nOfficialLv)
        {
            m_nOfficialLv = offcialSid;
            OfficialModel.Instance.UpdateOffcial();

            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.PlayerOfficial_Update);
        }
    }

    /// <summary>
    /// 领取到本级俸禄
    /// </summary>
    public void GetSalary()
    {
        // Marks the salary as claimed, then notifies listeners and the red point model.
        m_bIfGetSalary = true;

        Main.Inst.GlobalEvent.DispatchEvent(eName.Player_GetSalary);
        RedPointModel.Instance.OnReceiveOfficialUpdate();
    }

    /// <summary>
    /// 重置此前非本级领取的俸禄状态数值
    /// </summary>
    public void ResetIsGetSalayState()
    {
        // Clears the claimed state and sends the same two notifications as GetSalary.
        m_bIfGetSalary = false;
        Main.Inst.GlobalEvent.DispatchEvent(eName.Player_GetSalary);
        RedPointModel.Instance.OnReceiveOfficialUpdate();
    }

    #endregion

    #region
    //1资源物品 
    //2资源
    public List<AwardData> ParseAward(ErlArray erlArray, int type = 2)
    {
        // Builds a list of rewards from one of two wire formats. A null array gives an empty list.
        // Format 1 only describes the rewards. Format 2 also applies them: currencies are credited
        // and then synced to the server total, bag items are added, and month cards and town
        // experience are updated. Any other type value returns an empty list.
        List<AwardData> tmpList = new List<AwardData>();

        if (erlArray == null)
        {
            return tmpList;
        }
        if (type.Equals(1)) // 奖励格式1
        {
            int ItemCount = erlArray.Value.Length;
            for (int i = 0; i < ItemCount; i++)
            {
                ErlArray ItemInfo = erlArray.Value[i] as ErlArray;
                AwardData item = new AwardData();

                item.type = ItemInfo.Value[0].getValueString();
                ObjectType tp = GameUtils.GetTypeWithAwardType(item.type);
                if (tp == ObjectType.Prop)
                {
                    ErlArray propInfo = ItemInfo.Value[1] as ErlArray;
                    item.sid = GameUtils.Str2Int(propInfo.Value[0].getValueString());
                    // Stackable props arrive as a sid and a count; anything else is read as a sid,
                    // a uid and a count.
                    if (propInfo.Value.Length == 2)
                    {
                        item.num = GameUtils.Str2Int(propInfo.Value[1].getValueString()); // 可叠加物品
                    }
                    else
                    {
                        item.uid = propInfo.Value[1].getValueString();
                        item.num = GameUtils.Str2Int(propInfo.Value[2].getValueString()); // uid物品
                    }
                    
                }
                else if (tp == ObjectType.Month_card)
                {
                    ErlArray cardInfo = ItemInfo.Value[1] as ErlArray;
                    item.sid = GameUtils.Str2Int(cardInfo.Value[0].getValueString());
                    item.num = GameUtils.Str2Int(cardInfo.Value[1].getValueString());
                }
                else if (tp == ObjectType.TownExp)
                {
                    ErlArray towExpInfo = ItemInfo.Value[1] as ErlArray;
                    item.sid = GameUtils.Str2Int(towExpInfo.Value[0].getValueString());
                    item.num = GameUtils.Str2Int(towExpInfo.Value[1].getValueString());
                }
                else
                {
                    // Plain resources map their type string to a resource sid and take the count
                    // from index 1.
                    item.sid = GameUtils.GetResourceSid(item.type);
                    item.num = GameUtils.Str2Int(ItemInfo.Value[1].getValueString());

                }
                tmpList.Add(item);
            }
        }
        else if (type.Equals(2)) // 奖励格式2
        {
            List<ItemData> list = new List<ItemData>();
            int ItemCount = erlArray.Value.Length;

            for (int i = 0; i < ItemCount; i++)
            {
                ErlArray ItemInfo = erlArray.Value[i] as ErlArray;
                // Empty entries are skipped without creating an AwardData.
                if (ItemInfo.Value.Length.Equals(0))
                {
                    continue;
                }

                AwardData item = new AwardData();
                
                item.type = ItemInfo.Value[0].getValueString();
                ObjectType tp = GameUtils.GetTypeWithAwardType(item.type);
                if (tp == ObjectType.Simple)
                {
                    item.sid = GameUtils.GetResourceSid(item.type);

                    int tempCoin = 0;
                    // Non-Rmb resources carry the amount at index 1 and the new total at index 2.
                    // Rmb carries two amounts and two totals that are summed. For example, amounts
                    // 50 and 20 with totals 300 and 40 give num 70 and a synced balance of 340.
                    if (item.sid != ResType.Res_Rmb.GetHashCode())
                    {
                        item.num = GameUtils.Str2Int(ItemInfo.Value[1].getValueString());
                        tempCoin = GameUtils.Str2Int(ItemInfo.Value[2].getValueString());
                    }
                    else
                    {
                        item.num += GameUtils.Str2Int(ItemInfo.Value[1].getValueString()) + GameUtils.Str2Int(ItemInfo.Value[2].getValueString());  // 金锭和金锭代金券分开发的  现在放一起了，所以加载一起
                        tempCoin = GameUtils.Str2Int(ItemInfo.Value[3].getValueString()) + GameUtils.Str2Int(ItemInfo.Value[4].getValueString());
                    }

                    // The addition skips the cap check, and SyncCoinCount then overwrites the
                    // amount with the server total, so the final value is the server's even when
                    // the addition was rejected for being non-positive.
                    AddCoinResource((ResType)((int)item.sid), item.num, false);
                    SyncCoinCount((ResType)((int)item.sid), tempCoin);

                    tmpList.Add(item);
                }
                else if (tp == ObjectType.Prop)
                {
                    // Stackable bag types carry the sid at index 1 and the count at index 2.
                    // Unless IsMailGet is set, a new item is queued for the bag and OnPropUpdate
                    // announces the count and sid.
                    ItemBagType itembagtype = GameUtils.GetItemBagType(item.type);
                    switch (itembagtype)
                    {
                        case ItemBagType.goods:
                        case ItemBagType.equipment_part:
                        case ItemBagType.card_part:
                        case ItemBagType.material:
                        case ItemBagType.treasure_blueprint:
                        case ItemBagType.treasure_blueprint_part:
                        case ItemBagType.treasure_material:
                        case ItemBagType.mount_equipment_material:
                    {
                        item.sid = long.Parse(ItemInfo.Value[1].getValueString());
                        item.num = GameUtils.Str2Int(ItemInfo.Value[2].getValueString());
                        if (!item.IsMailGet)
                        {
                            ItemData newProp = ItemData.GetNewItemData(item.sid,null, item.num);
                            newProp.IsNew = true;
                            list.Add(newProp);
                            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnPropUpdate, item.num, item.sid);
                        }
                        tmpList.Add(item);
                        break;
                     }
                        
                        // Every other bag type carries a list of unique items, each read as its
                        // own reward with count 1 and its uid.
                        default:
                        {
                                ErlArray ArrList = ItemInfo.Value[1] as ErlArray;
                                for (int j = 0; j < ArrList.Value.Length; j++)
                                {
                                    ErlArray arrItem = ArrList.Value[j] as ErlArray;

                                    AwardData StrItem = new AwardData();

                                    StrItem.type = item.type;
                                    StrItem.sid = long.Parse(arrItem.Value[0].getValueString());
                                    StrItem.num = 1;
                                    StrItem.uid = arrItem.Value[1].getValueString();

                                    // For treasures, each attribute offset is the server value
                                    // minus the config's base value, and the config's percent
                                    // suffix is appended again. The "%%" test comes first because
                                    // a "%%" string also contains "%".
                                    if (itembagtype == ItemBagType.treasure)
                                    {
                                        //打造出来的宝物特殊处理
                                        ErlArray AttrVector = arrItem.Value[3] as ErlArray;
                                        List<string> attVector = new List<string>();
                                        EquipConfig srcConfg = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(StrItem.sid);
                                        for (int k = 0; k < AttrVector.Value.Length; k++)
                                        {
                                            string tmpStr = AttrVector.Value[k].getValueString();
                                            tmpStr = (GameUtils.Str2Double(tmpStr) - GameUtils.GetPercentOringinValue(srcConfg.Attribute[k][1])).ToString();
                                            if (srcConfg.Attribute[k][1].Contains("%%"))
                                            {
                                                tmpStr = tmpStr + "%%";
                                            }
                                            else if (srcConfg.Attribute[k][1].Contains("%"))
                                            {
                                                tmpStr = tmpStr + "%";
                                            }
                                            attVector.Add(tmpStr);

                                        }
                                        StrItem.TreasureAttrOffset = attVector;
                                    }

                                    if (!item.IsMailGet)
                                    {
                                        ItemData newItem = ItemData.GetNewItemData(StrItem.sid, StrItem.uid, StrItem.num);
                                        newItem.IsNew = true;
                                        // Equipment whose config bagType is 10 receives the
                                        // offsets computed above.
                                        if (newItem is EquipData)
                                        {
                                            EquipData eqNew = newItem as EquipData;
                                            if (eqNew.baseConfig.bagType == 10)
                                            {
                                                eqNew.TreasureOriginAttrOffset = StrItem.TreasureAttrOffset;
                                            }
                                        }
                                        list.Add(newItem);

                                        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnPropUpdate, 1, StrItem.sid);

                                        // Newly received heroes and bagType 10 equipment are also
                                        // recorded in the collection lists, which raises the
                                        // new-entry flags.
                                        if (newItem is RoleData)
                                        {
                                            AddAllIllustrateHeros((int)newItem.sid);
                                        }
                                        if (newItem is EquipData)
                                        {
                                            EquipData newEquip = newItem as EquipData;
                                            if (newEquip.baseConfig.bagType == 10)
                                            {
                                                AddAllIllustrateTreasure((int)newItem.sid);
                                            }
                                        }
                                    }
                                    tmpList.Add(StrItem);
                                }
                                break;
                            }
                    }
                }
                else if (tp == ObjectType.Month_card)
                {
                    // Month cards carry the sid, the count and a last-time string, and
                    // RechargeModel receives the sid as a string together with that time.
                    item.sid = GameUtils.Str2Long(ItemInfo.Value[1].getValueString());
                    item.num = GameUtils.Str2Int(ItemInfo.Value[2].getValueString());
                    string lastTime = ItemInfo.Value[3].getValueString();
                    RechargeModel.Instance.UpdateMonthCardState(item.sid.ToString(), lastTime);
                    tmpList.Add(item);
                }
                else if (tp == ObjectType.TownExp)
                {
                    // Town experience rewards use the fixed sid 90801. The new experience value at
                    // index 2 is written into the town data keyed by the role uid at index 3.
                    item.sid = 90801L;
                    item.num = GameUtils.Str2Int(ItemInfo.Value[1].getValueString());
                    int offset = GameUtils.Str2Int(ItemInfo.Value[2].getValueString());
                    long roleuidAward = GameUtils.Str2Long(ItemInfo.Value[3].getValueString());
                    MapTownModel.Inst.TownDataS[roleuidAward].Exp = offset;
                    tmpList.Add(item);
                }
            }
             // All queued bag items are added in one call after the loop.
             BagManager.Inst.AddItemData(list, true);
        }
        
        return tmpList;
    }

    /// <summary>
    /// 解析充值物品
    /// </summary>
    /// <param name="_Message"></param>
    public void ParsePushRecharge(ErlArray _Message)
    {
        // Each message entry is a pair whose value sits at index 1. Entry 0 is the new Rmb total
        // and entry 1 the new VIP experience total; only the difference from the local value is
        // added, so the local value ends equal to the server value. AddCoinResource ignores
        // differences that are zero or negative and, with needCheck true, differences that would
        // overflow.
        int diffrmb = GameUtils.Str2Int((_Message.Value[0] as ErlArray).Value[1].getValueString());
        AddCoinResource(ResType.Res_Rmb, diffrmb - Rmb, true);

        int diffvipex = GameUtils.Str2Int((_Message.Value[1] as ErlArray).Value[1].getValueString());
        AddCoinResource(ResType.Res_VipExp, diffvipex - VipExp, true);

        int giftbagType = GameUtils.Str2Int((_Message.Value[2] as ErlArray).Value[1].getValueString());

        int resid = GameUtils.Str2Int((_Message.Value[3] as ErlArray).Value[1].getValueString());
        RechargeModel.Instance.UpdateCashNum(resid);

        // Entry 4 is passed as a string to RechargeModel.OnBuyItemSucceed after the success
        // message is shown.
        string excpetid = (_Message.Value[4] as ErlArray).Value[1].getValueString();

        PopViewManager.Instance.ShowFloatView(Lang.get("Recharge_Tip_1"), 0.5f, 0.0f, false);

        RechargeModel.Instance.OnBuyItemSucceed(excpetid);
    }

    /// <summary>
    /// 移除道具
    /// </summary>
    /// <param name="datas"></param>
    public void RemoveItemByAwardList(List<AwardData> datas)
    {
        // Takes back the listed rewards. Props are removed from the bag through a temporary
        // ItemData built from sid, uid and count; plain resources go through UseCoinResource with
        // its positivity and sufficiency checks; all other types are ignored.
        for (int i = 0; i < datas.Count; i++)
        {
            ObjectType _ObjType = GameUtils.GetTypeWithAwardType(datas[i].type);
            switch (_ObjType)
            {
                case ObjectType.Prop:
                    {
                        ItemData data = ItemData.GetNewItemData(datas[i].sid, datas[i].uid, datas[i].num);
                        BagManager.Inst.RemoveItemData(data, data.count, true);
                        break;
                    }
                case ObjectType.Simple:
                    {
                        UseCoinResource((ResType)((int)datas[i].sid), datas[i].num);
                        break;
                    }
                default:
                    break;
            }
        }
    }
    #endregion

    #region 玩家变化逻辑

    /// <summary>
    /// 判断玩家是否处于保护状态
    /// </summary>
    /// <returns></returns>
    public bool CheckIsProtectedState()
    {
        // The player counts as protected exactly when a Protect entry exists in the message queue
        // under the player's uid parsed to long.
        MSGQueueItemData msgQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(GameUtils.Str2Long(Uid), MSGQueueType.Protect);
        if (msgQueueItemData != null)
            return true;
        return false;
    }

    /// <summary>
    /// 离开保护状态
    /// </summary>
    public void QuiteProtectedState()
    {
        long longUid = GameUtils.Str2Long(Uid);
        MSGQuequeManager.Inst.RemoveFromMSGQueue(longUid, MSGQueueType.Protect);
    }

    /// <summary>
    /// 刚登陆时 初始化玩家保护状态
    /// </summary>
    /// <param name="arr"></param>
    public void InitProtectState(ErlArray arr)
    {
        // Index 0 is the state type and index 1 the end time; only state 1 is handled, and any
        // other value leaves the queue unchanged.
        int stateType = GameUtils.Str2Int(
            arr.Value[0].getValueString());

        if (stateType == 1)
        {
            int endTime = GameUtils.Str2Int(
            arr.Value[1].getValueString());

            UpdateProtectedStateMsgQueue(endTime);
        }
    }

    /// <summary>
    /// 添加保护到消息队列
    /// </summary>
    /// <param name="endTime"></param>
    public void UpdateProtectedStateMsgQueue(int endTime)
    {
        // The remaining protection time is the end time minus the current time. A negative
        // remainder adds nothing, while zero is still queued. For example, an end time of 5000 at
        // time 4400 queues 600 seconds, with the player's city position as the entry's argument;
        // an existing entry is updated instead of duplicated.
        long longUid = GameUtils.Str2Long(Uid);

        int time = endTime - TimeKit.GetSecondTime();
        if (time < 0)
        {
            return;
        }
        MSGQueueItemData item = new MSGQueueItemData(MSGQueueType.Protect, longUid, TimeKit.GetSecondTime(), time);
        item.Arg = MapModel.Inst.MyCityPosInt;
        if (MSGQuequeManager.Inst.GetMSGQueue(GameUtils.Str2Long(Uid), MSGQueueType.Protect) == null)
        {
            MSGQuequeManager.Inst.AddToMSGQueue(item);
        }
        else
        {
            MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.Protect, longUid, item); // 修改队列计时时间
        }
    }
    #endregion

    /// <summary>
    /// Reads 28 positional values, from uid to mystery shop coin, in a fixed order that must match
    /// the server's layout. Fields are written directly, so no resource events fire, except the
    /// nickname event from the Nickname setter. The level is derived before the VIP level, and the
    /// init flag is set last, so this first pass never queues the VIP level-up window.
    /// </summary>
    public void InitUserInfo(ErlArray temp, bool bSetInitFinish = true)
    {
        int index = 0;
        Uid = temp.Value[index++].getValueString();
        Nickname = temp.Value[index++].getValueString();
        sex = byte.Parse(temp.Value[index++].getValueString());
        Country = (PlayerCountry)GameUtils.Str2Int(temp.Value[index++].getValueString());
        IconId = GameUtils.Str2Int(temp.Value[index++].getValueString());
        Exp = GameUtils.Str2Int(temp.Value[index++].getValueString());
        VipExp = GameUtils.Str2Int(temp.Value[index++].getValueString());
        Money = GameUtils.Str2Int(temp.Value[index++].getValueString());
        Rmb = GameUtils.Str2Int(temp.Value[index++].getValueString());
        wood = GameUtils.Str2Int(temp.Value[index++].getValueString());
        forage = GameUtils.Str2Int(temp.Value[index++].getValueString());
        mineral = GameUtils.Str2Int(temp.Value[index++].getValueString());
        iron = GameUtils.Str2Int(temp.Value[index++].getValueString());
        speed = GameUtils.Str2Int(temp.Value[index++].getValueString());
        feats = GameUtils.Str2Int(temp.Value[index++].getValueString());
        cardSoul = GameUtils.Str2Int(temp.Value[index++].getValueString());
        SociatyCoin = GameUtils.Str2Int(temp.Value[index++].getValueString());
        treasureCoin = GameUtils.Str2Int(temp.Value[index++].getValueString());
        woodSafe = GameUtils.Str2Int(temp.Value[index++].getValueString());
        forageSafe = GameUtils.Str2Int(temp.Value[index++].getValueString());
        mineralSafe = GameUtils.Str2Int(temp.Value[index++].getValueString());
        ironSafe = GameUtils.Str2Int(temp.Value[index++].getValueString());
        imperialCapitalCoin = GameUtils.Str2Int(temp.Value[index++].getValueString());

        cb_forage = GameUtils.Str2Int(temp.Value[index++].getValueString());
        cb_wood = GameUtils.Str2Int(temp.Value[index++].getValueString());
        cb_mineral = GameUtils.Str2Int(temp.Value[index++].getValueString());
        cb_iron = GameUtils.Str2Int(temp.Value[index++].getValueString());

        mysteriouShopCoin = GameUtils.Str2Int(temp.Value[index++].getValueString());

        // Derives Lv from the freshly loaded Exp without raising level events.
        InitUpdateLv();

        UpdateVipLv();

        // Passing false leaves InitFinish unchanged, so a load that has already finished once
        // stays marked finished.
        if (bSetInitFinish)
        {
            m_bInit = true;
        }
    }

    /// <summary>
    /// 玩家切换国家
    /// </summary>
    /// <param name="_country"></param>
    public void OnReceiveChangeCountry(PlayerCountry _country)
    {
        Country = _country;
        ChatModel.Instance.ClearChatRecordByChannel(ChatChannel.Country);
        Main.Inst.GlobalEvent.DispatchEvent(eName.ChangeCountryEvent);
    }

    /// <summary>
    /// 服务器资源检测
    /// </summary>
    /// <param name="allInfo"></param>
    /// <param name="needSync"></param>
    public void CheckUserResForService(ErlArray allInfo, bool needSync)
    {
        {
            //玩家资源3，资源4，精力，繁荣度
            int type = 5;
            // Compares local amounts with the server's and logs one error listing every mismatch.
            // Player values start at index 5 of allInfo[0] and follow InitUserInfo's order from
            // Exp onward. When needSync is true, fields are overwritten directly, with no events
            // and no level recalculation.
            ErlArray PlayerResInfo = allInfo.Value[0] as ErlArray;

            int tmpNum = 0;
            string checkResult = "";

            {
                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (Exp != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_1", Exp, tmpNum);
                    if (needSync)
                    {
                        Exp = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (VipExp != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_2", VipExp, tmpNum);
                    if (needSync)
                    {
                        VipExp = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (Money != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_3", Money, tmpNum);
                    if (needSync)
                    {
                        Money = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (Rmb != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_4", Rmb, tmpNum);
                    if (needSync)
                    {
                        Rmb = tmpNum;
                    }
                }


                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (wood != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_5", wood, tmpNum);
                    if (needSync)
                    {
                        wood = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (forage != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_6", forage, tmpNum);
                    if (needSync)
                    {
                        forage = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (mineral != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_7", mineral, tmpNum);
                    if (needSync)
                    {
                        mineral = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (iron != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_8", iron, tmpNum);
                    if (needSync)
                    {
                        iron = tmpNum;
                    }
                }

                // This value is read only to advance the index; it sits where InitUserInfo reads
                // speed.
                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                
                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (feats != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_9", feats, tmpNum);
                    if (needSync)
                    {
                        feats = tmpNum;
                    }
                }


                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (cardSoul != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_10", cardSoul, tmpNum);
                    if (needSync)
                    {
                        cardSoul = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (SociatyCoin != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_11", SociatyCoin, tmpNum);
                    if (needSync)
                    {
                        SociatyCoin = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (treasureCoin != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_12", treasureCoin, tmpNum);
                    if (needSync)
                    {
                        treasureCoin = tmpNum;
                    }
                }

               

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (woodSafe != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_20", woodSafe, tmpNum);
                    if (needSync)
                    {
                        woodSafe = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (forageSafe != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_21", forageSafe, tmpNum);
                    if (needSync)
                    {
                        forageSafe = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (mineralSafe != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_22", mineralSafe, tmpNum);
                    if (needSync)
                    {
                        mineralSafe = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (ironSafe != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_23", ironSafe, tmpNum);
                    if (needSync)
                    {
                        ironSafe = tmpNum;
                    }
                }

                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (imperialCapitalCoin != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_25", imperialCapitalCoin, tmpNum);
                    if (needSync)
                    {
                        imperialCapitalCoin = tmpNum;
                    }
                }
                //国家资源数目
                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (cb_forage != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_26", cb_forage, tmpNum);
                    if (needSync)
                    {
                        cb_forage = tmpNum;
                    }
                }
                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (cb_wood != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_27", cb_wood, tmpNum);
                    if (needSync)
                    {
                        cb_wood = tmpNum;
                    }
                }
                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (cb_mineral != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_28", cb_mineral, tmpNum);
                    if (needSync)
                    {
                        cb_mineral = tmpNum;
                    }
                }
                tmpNum = GameUtils.Str2Int(PlayerResInfo.Value[type++].getValueString());
                if (cb_iron != tmpNum)
                {
                    checkResult += Lang.get("PlayerModel_29", cb_iron, tmpNum);
                    if (needSync)
                    {
                        cb_iron = tmpNum;
                    }
                }

                // allInfo[1] lists regenerating values as a name, a value and a time; the time is
                // shown as the elapsed h:m:s since then. Stamina and tokens are synced through
                // their properties, which restart their timers, while prosperity is written to its
                // field and skips the property's effect and buff logic.
                ErlArray res = allInfo.Value[1] as ErlArray;
                for (int i = 0; i < res.Value.Length; i++)
                {
                    ErlArray ReadyPushInfo = (ErlArray)res.Value[i];
                    string objTypeStr = ReadyPushInfo.Value[0].getValueString();

                    switch (objTypeStr)
                    {
                        case "pvp":
                            {
                                int tempnum = GameUtils.Str2Int(ReadyPushInfo.Value[1].getValueString());
                                if (PlayerModel.Inst.PvpPoint != tempnum)
                                {
                                    checkResult += Lang.get("PlayerModel_14", PvpPoint, tempnum);
                                    long time = GameUtils.Str2Long(ReadyPushInfo.Value[2].getValueString());
                                    checkResult += GameUtils.ConvertSecondSTo_h_m_s(TimeKit.GetSecondTime() - time) + "\n";
                                    if (needSync)
                                    {
                                        PvpPoint = tempnum;
                                    }
                                }
                                break;
                            }
                        case "pve":
                            {
                                int tempnum = GameUtils.Str2Int(ReadyPushInfo.Value[1].getValueString());
                                if (PlayerModel.Inst.PvePoint != tempnum)
                                {
                                    checkResult += Lang.get("PlayerModel_15", PvePoint, tempnum);
                                    long time = GameUtils.Str2Long(ReadyPushInfo.Value[2].getValueString());
                                    checkResult += GameUtils.ConvertSecondSTo_h_m_s(TimeKit.GetSecondTime() - time) + "\n";
                                    if (needSync)
                                    {
                                        PvePoint = tempnum;
                                    }
                                }
                                break;
                            }
                        case "flourish":
                            {
                                int tempnum = GameUtils.Str2Int(ReadyPushInfo.Value[1].getValueString());
                                if (PlayerModel.Inst.flourish != tempnum)
                                {
                                    checkResult += Lang.get("PlayerModel_16", flourish, tempnum);
                                    long time = GameUtils.Str2Long(ReadyPushInfo.Value[2].getValueString());
                                    checkResult += GameUtils.ConvertSecondSTo_h_m_s(TimeKit.GetSecondTime() - time) + "\n";
                                    if (needSync)
                                    {
                                        flourish = (tempnum);
                                    }
                                }
                                break;
                            }
                        default:
                        {
                            break;
                        }
                    }
                }

                //兵力3
                ErlArray armyInfo = allInfo.Value[2] as ErlArray;
                {
                    tmpNum = GameUtils.Str2Int(armyInfo.Value[0].getValueString());
                    if (BarracksModel.Inst.Data.IdleSoldierCount != tmpNum)
                    {
                        checkResult += Lang.get("PlayerModel_17", BarracksModel.Inst.Data.IdleSoldierCount, tmpNum);
                    }

                    tmpNum = GameUtils.Str2Int(armyInfo.Value[1].getValueString());
                    if (InvalidesModel.Inst.Data.NowWoundedCount != tmpNum)
                    {
                        checkResult += Lang.get("PlayerModel_18", InvalidesModel.Inst.Data.NowWoundedCount, tmpNum);
                    }

                    tmpNum = GameUtils.Str2Int(armyInfo.Value[2].getValueString());
                    if (BarracksModel.Inst.Data.cardUseCount != tmpNum)
                    {
                        checkResult += Lang.get("PlayerModel_19", BarracksModel.Inst.Data.cardUseCount, tmpNum);
                    }

                    ErlArray weaponInfo = armyInfo.Value[3] as ErlArray;
                    int count = 0;
                    for (int i = 0; i < weaponInfo.Value.Length; i++)
                    {
                        ErlArray tempInfo = weaponInfo.Value[i] as ErlArray;
                        int stype = GameUtils.Str2Int(tempInfo.Value[0].getValueString());
                        int snum = GameUtils.Str2Int(tempInfo.Value[1].getValueString());
                        count += snum;
                    }
                    int tempCount = WeaponModel.Inst.GetWeaponTotalCount();
                    if (tempCount != count)
                    {
                        checkResult += Lang.get("PlayerModel_24", tempCount, count);
                    }
                }

                // Nothing is logged when every value matched.
                if (!string.IsNullOrEmpty(checkResult))
                {
                    Log.Error("资源数据不一致:" + checkResult);
                }
            }
        }
    }

    /// <summary>
    /// 获取累计充值钻石数
    /// </summary>
    /// <returns></returns>
    public int GetHasConsumeVIPIngot()
    {
        // Returns the cumulative VIP experience total.
        return VipExp;
    }

    public OtherPlayerInfoData GetPlayerInfoData()
    {
        // Builds a snapshot for profile display. The guild uid is taken whether or not the player
        // has a guild, while the guild icon and name fall back to 0 and an empty string without
        // one.
        OtherPlayerInfoData info = new OtherPlayerInfoData();
        info.uid = Uid;
        info.Nickname = Nickname;
        info.iconid = IconId;

        info.cityLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);

        bool Sociaty = SociatySystemModel.Inst.HasSociaty();

        info.armyGroupUid = SociatySystemModel.Inst.GetMySociatyUid();
        info.armyGroupflag = Sociaty ? SociatySystemModel.Inst.MySociatyData.Icon : 0;
        info.armyGroupName = Sociaty ? SociatySystemModel.Inst.MySociatyData.Name : "";

        info.sex = sex;
        info.Country = Country;
        info.Lv = Lv;
        info.VipLv = VipLv;

        info.mpaCitySkinId = ResSkinModel.Inst.mineChatSkinSid;

        return info;
    }

    public void SetPicQuality(PicQuality _PicQuality)
    {
        // Normal selects quality 0 with no shadows and Better selects quality 1 with projector
        // shadows; any other value leaves the graphics settings untouched.
        if (_PicQuality == PicQuality.Normal)
        {
            YKApplication.Instance.GetManager<GraphicsManager>().GraphicsQuality = 0;
            YKApplication.Instance.GetManager<GraphicsManager>().ShadowType = GlobalProjectorManager.ShadowType.NONE;
        }
        else if (_PicQuality == PicQuality.Better)
        {
            YKApplication.Instance.GetManager<GraphicsManager>().GraphicsQuality = 1;
            YKApplication.Instance.GetManager<GraphicsManager>().ShadowType = GlobalProjectorManager.ShadowType.PROJECTOR;
        }
    }

    public override void Dispose()
    {
        // Cleanup: the wall effect timer is removed, the init flag and effect flag are cleared,
        // the reconnect handler is unsubscribed, and finally the singleton reference is dropped so
        // the next Inst access builds a new model.
        base.Dispose();
        TimerManager.RemoveTimer(DefenceWallEffectTimer);
        m_bInit = false;

        DefenceWallEffectHasShowNeedTime = false;

        ConnectManager.manager().NetEvent.RemoveEvent(eYKNetEvent.ReConnected, OnReceiveReconnect);

        m_Instance = null;
    }
}
