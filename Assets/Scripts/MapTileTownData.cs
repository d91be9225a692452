/*
 * Holds the client-side state of one town tile on the world map and turns it into map visuals and
 * menu actions. A town is built either from its MapAreaTownConfig or by HandleServceData from a
 * server ErlArray. That method fills the owner, the state and its timers, per-point ownership,
 * wall HP, first-occupation record, per-point army counts and the wall HP cap, then queues a timer
 * for when the state ends. The query methods read that state to choose name colours, flags and
 * counts. GetTileFuncList picks the menu entries, and UseMapTileFunction carries each one out
 * through network calls and windows. Config, Icon, MaxDonnateCount and GetAllPoint are each
 * computed on first read and then cached.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;
using System;
using System.Linq;

/// <summary>
/// A map tile for a town. It adds the town's owner, its state and per-point data to MapTileData,
/// and overrides the tile menu and sprite hooks.
/// </summary>
public class MapTileTownData : MapTileData
{
    public OtherPlayerInfoData OtherplayerInfo;
    public MapExploreData mapExploreData;
    /// <summary>
    /// Null until the first Config read, unless the config constructor has already set it.
    /// </summary>
    private MapAreaTownConfig config = null;
    /// <summary>
    /// The first read looks the config up by InfoSid and caches it, so InfoSid must be set before
    /// that read. Later reads return the cached object without looking it up again.
    /// </summary>
    public MapAreaTownConfig Config
    {
        get
        {
            if (config == null)
            {
                config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(InfoSid);
            }
            return config;
        }
    }
    public override MapInfoType Type
    {
        get
        {
            return MapInfoType.mapcity;


        }
    }
    public override string Name
    {
        get
        {
            return Config.name;
        }
    }
    public override int Lv
    {
        get
        {
            // The level is not stored here; it comes from the town entry that GetMiniMapData finds
            // by Config.id.
            return this.GetMiniMapData().Lv;
        }
    }
    /// <summary>
    /// Cached after the first read.
    /// </summary>
    private string icon = null;
    public override string Icon
    {
        get
        {
            // The path is built from the season current at the first read, followed by the
            // config's cityIcon. Later season changes do not rebuild it.
            if (icon == null)
            {
                SeasonConfig season = SeasonModel.Instance.GetCurSeasonConfig();
                icon = season.mapIconPath + Config.cityIcon;
            }
            return icon;
        }
    }

    public MapTileTownData()
    {
    }

    /// <summary>
    /// Sets the same id, UV origin and spriteId that HandleServceData sets from server data.
    /// UVCoord[0] becomes u and UVCoord[1] becomes v.
    /// </summary>
    public MapTileTownData(MapAreaTownConfig _config)
    {
        InfoSid = _config.id;
        config = _config;
        u = _config.UVCoord[0];
        v = _config.UVCoord[1];
        spriteId = _config.mapShowType;
    }


    private MapCityState state = MapCityState.Normalcy;//0——正常，1——战斗，2——保护
    public MapCityState State
    {
        get
        {
            return state;
        }
        set
        {
            // Reduces the many server states to three. Normalcy and state7 become Normalcy,
            // Protect stays Protect, and the five fight-related values become Fighting. Any other
            // value leaves the state unchanged. The field starts at Normalcy and is written only
            // here, so State only ever holds Normalcy, Protect or Fighting.
            switch (value)
            {
                case MapCityState.Normalcy:
                case MapCityState.state7:
                    state = MapCityState.Normalcy;
                    break;
                case MapCityState.Protect:
                    state = MapCityState.Protect;
                    break;
                case MapCityState.Fighting:
                case MapCityState.Fighting2:
                case MapCityState.WallAtk:
                case MapCityState.EarlyFinish:
                case MapCityState.FightFinish://申请战斗中,双方部队皆入城,未更名.战斗被取消,战斗已结束.另一方也假死中
                    state = MapCityState.Fighting;
                    break;
                default:
                    break;

            }
        }
    }
    /// <summary>
    /// Start and end of the current state in seconds. IsProtect compares the end with
    /// TimeKit.GetSecondTime, and HandleServceData uses both to size the state timer.
    /// </summary>
    public int stateTimeStart = 0;
    public int stateTimeEnd = 0;

    public PlayerCountry Country = PlayerCountry.None;//城池所属国家

    public string armyGroupUid = "";//军团uid
    public string armGroupName = ""; //军团名字

    public int armyGroupflag = 0;//军团图标
    /// <summary>
    /// Keyed by position string. Points held by someone other than the town owner come from the
    /// server point list and override the owner entries written for the whole square.
    /// </summary>
    public Dictionary<string, OtherPlayerInfoData> CityPiontInfo = new Dictionary<string, OtherPlayerInfoData>();//城池坐标与军团对应关系

    /// <summary>
    /// Army count per point. It is read with the dictionary indexer while Fighting, so a point
    /// missing from it throws KeyNotFoundException. InitCityPiontArmyNum zeroes every point of the
    /// square first to prevent that.
    /// </summary>
    private Dictionary<string, int> CityPiontArmyNum = new Dictionary<string, int>();//城池坐标的军队数量

    /// <summary>
    /// May stay null. GetNpcDefencerNum then returns 0.
    /// </summary>
    public Dictionary<string, List<MapArmyData>> fightArmyInfo;//攻打城池的部队信息（田野战）

    /// <summary>
    /// Read by GetDefencerMaxNum, which returns 0 for a position not in the dictionary.
    /// </summary>
    public Dictionary<string, int> NpcDefencerMaxNum = new Dictionary<string, int>();//npc防守城池的最大数量

    public FirstOccupyData OccupyData { get; private set; }//城池第一占领数据

    public int nowWallHp = 0;
    /// <summary>
    /// In Normalcy or Protect the getter overwrites the stored value with MaxWallHp. Example: the
    /// server sends 1200 while the town is in Protect and the base wall HP is 5000, so the getter
    /// returns 5000. The stored number only counts while Fighting.
    /// </summary>
    public int NowWallHp//城墙当前血量
    {
        get
        {
            if (State == MapCityState.Normalcy || State == MapCityState.Protect)
            {
                nowWallHp = MaxWallHp;
            }
            return nowWallHp;
        }
        set
        {
            nowWallHp = value;
        }
    }

    private int maxWallHp = -1;
    /// <summary>
    /// While the field is below zero (its start value is -1), the getter returns the town's base
    /// wall HP. After a value is set, that value is used only while Fighting, and the base is
    /// returned in any other state.
    /// </summary>
    public int MaxWallHp//城墙最大血量
    {
        get
        {
            if (maxWallHp < 0)
            {
                return this.GetMiniMapData().BaseWallHp;
            }
            if (State == MapCityState.Fighting)
            {
                return maxWallHp;
            }
            else
            {
                return this.GetMiniMapData().BaseWallHp;
            }
        }
        set
        {
            maxWallHp = value;
        }
    }
    public int CurrDonateNum { get; set; }//当前捐献次数
    /// <summary>
    /// Clamped to zero. Example: a maximum of 5 with 7 recorded donations gives 0, not -2.
    /// </summary>
    public int CurrLeftDonateNum { get { return Mathf.Max(0, MaxDonnateCount - CurrDonateNum); } }//当前还可以捐献次数

    private int maxDonnateCount = -1;
    /// <summary>
    /// -1 marks "not loaded". The first read takes maxDonateTime from the config of the town's
    /// current level and keeps it, so later level changes are not picked up.
    /// </summary>
    public int MaxDonnateCount//最大捐献次数
    {
        get
        {
            if (maxDonnateCount == -1)
            {
                maxDonnateCount = GetMiniMapData().GetCurrTownLvConfig().maxDonateTime;
            }
            return maxDonnateCount;
        }
    }

    public string GetStateName()
    {
        // This starting key is the one used for Fighting, since Protect and Normalcy overwrite it
        // and State holds no other value.
        string s = Lang.Get("MapCityData_2");
        if (State == MapCityState.Protect)
        {
            s = Lang.Get("MapCityData_3");
        }
        else if (State == MapCityState.Normalcy)
        {
            s = Lang.Get("MapCityData_1");
        }

        return s;
    }

    //是否是自己的城池
    public bool IsOurCity()
    {
        // Without a sociaty the player owns no city, including NPC cities whose uid is empty.
        if (!SociatySystemModel.Inst.HasSociaty())
            return false;
        return SociatySystemModel.Inst.MySociatyData.Uid == armyGroupUid;
    }

    //是否是NPC的城池
    public bool IsNpcCity()
    {
        // An NPC city is recognised by having no owning group uid, whether that uid is null or
        // empty.
        return string.IsNullOrEmpty(armyGroupUid);
    }

    //城池是否在保护中
    public bool IsProtect()
    {
        // Protection needs both the Protect state and a current time no later than stateTimeEnd.
        // Example: with an end of 1000, the time 1000 still counts as protected and 1001 does not.
        if (State != MapCityState.Protect)
        {
            return false;
        }
        return TimeKit.GetSecondTime() <= stateTimeEnd;
    }

    //当前坐标是否为Npc占领
    public bool IsNpcPoint(string point)
    {
        // A point that has no entry, or a dictionary that is null, counts as NPC-held.
        if (CityPiontInfo == null || !CityPiontInfo.ContainsKey(point))
        {
            return true;
        }
        // An entry counts as NPC-held only when it has no group uid and its country is QunXiong or
        // None.
        return string.IsNullOrEmpty(CityPiontInfo[point].armyGroupUid) && (CityPiontInfo[point].Country == PlayerCountry.QunXiong || CityPiontInfo[point].Country == PlayerCountry.None);
    }

    //当前坐标是否为自己队员占领
    public bool IsMinePoint(string point)
    {
        // A point with no entry is never treated as the player's own.
        if (CityPiontInfo == null || !CityPiontInfo.ContainsKey(point))
        {
            return false;
        }
        return CityPiontInfo[point].armyGroupUid == SociatySystemModel.Inst.MySociatyData.Uid;
    }

    public MiniMapTownData GetMiniMapData()
    {
        // The town is looked up by Config.id. Lv, MaxWallHp, MaxDonnateCount,
        // GetNightLightSpriteName and HandleServceData all depend on it.
        return MapTownModel.Inst.TownDataS[this.Config.id];
    }

    //新增城池第一占领数据（无数据代表城池未被占领）
    public void InitFirstOccupyData(ErlArray arr)
    {
        // Cleared first, so an empty array removes an earlier record instead of leaving it in
        // place.
        OccupyData = null;
        if (arr.Value.Length == 0) return;
        OccupyData = new FirstOccupyData();
        // Fields are read by fixed position, 0 to 5, so the array must carry at least six values
        // when it is not empty.
        OccupyData.m_nCountry = (PlayerCountry)GameUtils.Str2Int(arr.Value[0].getValueString());
        OccupyData.m_strUnionName = arr.Value[1].getValueString();                      //占领军团名字(需要判断是否还在这个军团)
        OccupyData.m_strPlayerName_MaxHurtCityHp = arr.Value[2].getValueString();       //攻破城池血量最高的玩家
        OccupyData.m_nMaxHurtCityHp = GameUtils.Str2Int(arr.Value[3].getValueString()); //城池数据（你攻破他们城池血量最高）
        OccupyData.m_strPlayerName_MaxHurtArmyHp = arr.Value[4].getValueString();       //攻破军队血量最高的玩家
        OccupyData.m_nMaxHurtArmyHp = GameUtils.Str2Int(arr.Value[5].getValueString()); //军队数据（你攻破他们军队血量最高）
    }

    /// <summary>
    /// A plain holder. Only InitFirstOccupyData creates and fills it.
    /// </summary>
    public class FirstOccupyData
    {
        public FirstOccupyData()
        {
        }

        public string m_strUnionName;
        public PlayerCountry m_nCountry;
        public string m_strPlayerName_MaxHurtCityHp;
        public int m_nMaxHurtCityHp;
        public string m_strPlayerName_MaxHurtArmyHp;
        public int m_nMaxHurtArmyHp;
    }

    public Color32 GetNameColor()
    {
        // The checks run in this order: the player's own sociaty, then the player's country, then
        // any other owner. NPC cities get the same colour as cities of other countries.
        if (!IsNpcCity())
        {
            {
                if (IsOurCity())
                {
                    return new Color32(112, 247, 141, 255); // #70F78D
                }
                else if (Country == PlayerModel.Inst.Country)
                {
                    return new Color32(129, 203, 255, 255); // #81CBFF
                }
                else
                {
                    return new Color32(250, 78, 78, 255); // #FA4E4E
                }
            }
        }
        else
        {
            return new Color32(250, 78, 78, 255); // #FA4E4E
        }
    }

    //通过城池配置获取城池所有的坐标
    public static List<string> GetCityAllPos(MapAreaTownConfig Config)
    {
        //构造当前城池的UV列表
        List<string> posList = new List<string>();
        // A null config gives an empty list rather than an exception.
        if (Config == null)
        {
            return posList;
        }
        // Config.type is used as the side length of the square. u grows from UVCoord[0] and v
        // shrinks from UVCoord[1]. Example: type 3 with origin (10,20) gives nine points, covering
        // u 10 to 12 and v 20 down to 18. The list is ordered column by column.
        for (int i = 0; i < Config.type; i++)
        {
            for (int j = 0; j < Config.type; j++)
            {
                posList.Add(MapUtils.UVToInt(Config.UVCoord[0] + i, Config.UVCoord[1] - j).ToString());
            }
        }
        return posList;
    }

    /// <summary>
    /// Creates the dictionary if it is null.
    /// </summary>
    public void UpdateCityPointData(string point, string armyGroupUid, string armyName, PlayerCountry country)
    {
        if (CityPiontInfo == null)
        {
            CityPiontInfo = new Dictionary<string, OtherPlayerInfoData>();
        }
        // An existing entry is changed in place, so its armyGroupflag and anything else holding
        // the same object keep the old flag. A new entry gets the default flag.
        if (CityPiontInfo.ContainsKey(point))
        {
            OtherPlayerInfoData playerinfo = CityPiontInfo[point];
            playerinfo.armyGroupUid = armyGroupUid;
            playerinfo.armyGroupName = armyName;
            playerinfo.Country = country;
            return;

        }
        else
        {
            OtherPlayerInfoData playerinfo = new OtherPlayerInfoData();
            playerinfo.armyGroupUid = armyGroupUid;
            playerinfo.armyGroupName = armyName;
            playerinfo.Country = country;
            CityPiontInfo[point] = playerinfo;
        }
    }

    /// <summary>
    /// 获取NPC城池（城门）已有守城部队数量
    /// </summary>
    /// <param name="pos">具体城门坐标</param>
    /// <returns></returns>
    public int GetNpcDefencerNum(string pos)
    {
        // Counts NPC defenders, meaning non-null armies with an empty userUid, in the list stored
        // under pos.
        int num = 0;
        if (fightArmyInfo == null)
            return 0;

        // The keys are copied and scanned for an exact match, so the result is the same as a
        // direct lookup of pos.
        List<string> posK = new List<string>(fightArmyInfo.Keys);

        for (int i = 0; i < posK.Count; i++)
        {
            string point = posK[i];
            if (point == pos)
            {
                List<MapArmyData> armyList = fightArmyInfo[point];
                // A null list for a matching key ends the search with 0.
                if (armyList == null)
                    return 0;

                for (int ii = 0; ii < armyList.Count; ii++)
                {
                    MapArmyData army = armyList[ii];
                    if (army != null && string.IsNullOrEmpty(army.userUid))
                    {
                        num++;
                    }
                }
            }
        }
        return num;
    }

    /// <summary>
    /// 获取设定的NPC城门驻军最大数量
    /// </summary>
    /// <param name="pos">具体城门坐标</param>
    /// <returns></returns>
    public int GetDefencerMaxNum(string pos)
    {
        // Returns 0 for a position that has no configured maximum.
        if (NpcDefencerMaxNum.ContainsKey(pos))
        {
            return NpcDefencerMaxNum[pos];
        }
        return 0;
    }

    /// <summary>
    /// 初始化城池城门军队数据并为0
    /// </summary>
    public void InitCityPiontArmyNum()
    {
        // The table is rebuilt from scratch: every point of the Config.type square gets a count of
        // 0. The keys use UVToStr, the same form HandleServceData uses for per-point keys. Add
        // throws if a key appears twice.
        CityPiontArmyNum.Clear();
        for (int i = 0; i < Config.type; i++)
        {
            for (int j = 0; j < Config.type; j++)
            {
                string position = MapUtils.UVToStr(Config.UVCoord[0] + i, Config.UVCoord[1] - j);
                CityPiontArmyNum.Add(position, 0);
            }
        }
    }

    /// <summary>
    /// 添加每个城门坐标对应部队数量
    /// </summary>
    /// <param name="key">key字典所拥有的key</param>
    /// <param name="value">对应value</param>
    public void AddCityPiontArmyNum(string key, int value)
    {
        // The indexer adds a missing key or overwrites an existing one, so server keys outside the
        // square are accepted too.
        CityPiontArmyNum[key] = value;
    }

    /// <summary>
    /// 获取城门对应状态旗帜
    /// </summary>
    /// <param name="point">城门坐标</param>
    /// <returns></returns>
    public string GetPiontFlagName(string point)
    {
        // ArmyFlag_1 is the result when the town is Fighting, the point has armies and the point
        // is not the player's.
        string armyFlagName = "ArmyFlag_1";
        if (State == MapCityState.Fighting)
        {
            // While Fighting, the server count decides the flag. A count of 0 gives null, meaning
            // no flag is drawn.
            int num = CityPiontArmyNum[point];
            if (num == 0)
            {
                armyFlagName = null;
            }
            else
            {

                // On the player's own point the flag compares the server count with the player's
                // own defending formations. No own list gives ArmyFlag_2, equal counts give
                // ArmyFlag_4, and otherwise ArmyFlag_3. Example: 3 armies at the point, 1 of them
                // the player's, gives ArmyFlag_3.
                if (IsMinePoint(point))
                {
                    List<MapArmyData> armyList = MapFuncMenuManage.Inst.GetMineArmyData(point, FormationState.Mapcity_Defense);
                    if (armyList != null)
                    {
                        if (num == armyList.Count)
                        {
                            armyFlagName = "ArmyFlag_4";
                        }
                        else
                        {
                            armyFlagName = "ArmyFlag_3";
                        }
                    }
                    else
                    {
                        armyFlagName = "ArmyFlag_2";
                    }
                }
            }
        }
        else
        {
            // Outside a fight only the player's own defenders matter: ArmyFlag_4 if there are any,
            // otherwise no flag.
            List<MapArmyData> armyList = MapFuncMenuManage.Inst.GetMineArmyData(point, FormationState.Mapcity_Defense);
            if (armyList != null)
                armyFlagName = "ArmyFlag_4";
            else
                armyFlagName = null;
        }
        return armyFlagName;
    }

    /// <summary>
    /// 获取城门对应（我方）部队数量
    /// </summary>
    /// <param name="point">城门坐标</param>
    /// <returns></returns>
    public int GetPiontArmyNum(string point)
    {
        // While Fighting this is the server's count of all armies at the point. Otherwise it
        // counts only the player's own defending formations, and 0 if there are none.
        if (State == MapCityState.Fighting)
        {
            return CityPiontArmyNum[point];
        }
        else
        {
            List<MapArmyData> armyList = MapFuncMenuManage.Inst.GetMineArmyData(point, FormationState.Mapcity_Defense);
            if (armyList != null)
                return armyList.Count;
            else
                return 0;
        }
    }

    #region Override Functions

    private List<int> twonAllPoints = null;
    /// <summary>
    /// Built once from u, v and the size in the config field and then reused.
    /// </summary>
    public List<int> GetAllPoint
    {
        get
        {
            if (twonAllPoints == null)
            {
                // Reads the config field, not the Config property, so config must already be
                // loaded. The config constructor or any earlier Config read does that.
                twonAllPoints = MapUtils.GetMapInfoAreaPosList(u, v, 0, this.config.type, true);
            }
            return twonAllPoints;
        }
    }

    /// <summary>
    /// True only if none of the town's points is outside the fog. An empty point list also gives
    /// true.
    /// </summary>
    public bool IsAllInFog()
    {
        List<int> allpoint = this.GetAllPoint;
        for (int i = 0; i < allpoint.Count; i++)
        {
            if (MapModel.Inst.IsNotFogPoint(allpoint[i]))
            {
                return false;
            }
        }
        return true;
    }

    public override void HandleServceData(ErlArray arr)
    {
        // InfoSid must be set before Config is read on the next lines, because that first read
        // decides which config is cached.
        InfoSid = GameUtils.Str2Long(arr.Value[0].getValueString());
        this.u = this.Config.UVCoord[0];
        this.v = this.Config.UVCoord[1];
        this.spriteId = this.Config.mapShowType;
        // Layout of the owner block: [1] country, [2] group uid, [3] flag, [4] state triple, [5]
        // per-point owners, [6] group name, [7] wall HP, [8] first occupation, [9] exp, [10]
        // per-point army counts, [11] wall HP cap, [12] abandon time.
        ErlArray pinfo = arr.Value[1] as ErlArray;
        mapExploreData = new MapExploreData(this.Config);
        Country = (PlayerCountry)GameUtils.Str2Int(pinfo.Value[1].getValueString());
        armyGroupUid = pinfo.Value[2].getValueString();

        armyGroupflag = GameUtils.Str2Int(pinfo.Value[3].getValueString());

        armGroupName = pinfo.Value[6].getValueString();
        ErlArray stateinfo = pinfo.Value[4] as ErlArray;
        // Goes through the State setter, so the server's fine-grained state is reduced to
        // Normalcy, Protect or Fighting.
        State = (MapCityState)GameUtils.Str2Int(stateinfo.Value[0].getValueString());
        stateTimeStart = GameUtils.Str2Int(stateinfo.Value[1].getValueString());
        stateTimeEnd = GameUtils.Str2Int(stateinfo.Value[2].getValueString());
        //城池坐标与军团对应关系
        CityPiontInfo = new Dictionary<string, OtherPlayerInfoData>();

        // The square is sized from the sprite, not from Config.type. For an owned town each point
        // gets its own copy of the owner's data. An NPC town (Country None) gets no entries here,
        // so its points read as NPC-held unless the list below names them.
        int cnt = TileMapData.GetDataSpriteSize(spriteId);
        for (int i = 0; i < cnt; i++)
            for (int j = 0; j < cnt; j++)
            {
                //构造当前城池的UV列表
                var position = MapUtils.UVToStr(u + i, v - j);
                if (Country != PlayerCountry.None)
                {
                    OtherPlayerInfoData playerinfo = new OtherPlayerInfoData();
                    playerinfo.armyGroupUid = armyGroupUid;
                    playerinfo.armyGroupflag = armyGroupflag;
                    playerinfo.armyGroupName = armGroupName;
                    playerinfo.Country = Country;
                    if (playerinfo.Country != PlayerCountry.None)
                    {
                        CityPiontInfo[position] = playerinfo;
                    }
                }
            }
        // Runs after the owner fill, so per-point owners from the server replace the town-owner
        // entries at the same keys.
        ErlArray PiontInfoArray = pinfo.Value[5] as ErlArray;
        for (int i = 0; i < PiontInfoArray.Value.Length; i++)
        {
            ErlArray pointArray = PiontInfoArray.Value[i] as ErlArray;
            string point = pointArray.Value[0].getValueString();
            OtherPlayerInfoData playerinfo = new OtherPlayerInfoData();
            playerinfo.armyGroupUid = pointArray.Value[1].getValueString();
            playerinfo.armyGroupflag = GameUtils.Str2Int(pointArray.Value[2].getValueString());
            playerinfo.Country = (PlayerCountry)GameUtils.Str2Int(pointArray.Value[3].getValueString());
            playerinfo.armyGroupName = pointArray.Value[4].getValueString();
            CityPiontInfo[point] = playerinfo;
        }

        //城墙血量
        NowWallHp = GameUtils.Str2Int(pinfo.Value[7].getValueString());
        //城池第一占领数据
        InitFirstOccupyData(pinfo.Value[8] as ErlArray);
        //城池经验更新(主动要刷新当前界面)

        GetMiniMapData().Exp = GameUtils.Str2Int(pinfo.Value[9].getValueString());

        //城池对应的坐标（城门）部队数量
        InitCityPiontArmyNum();
        // InitCityPiontArmyNum runs first, so every point of the square reads 0 unless the server
        // lists it here.
        ErlArray CityPiontArmyArray = pinfo.Value[10] as ErlArray;
        for (int i = 0; i < CityPiontArmyArray.Value.Length; i++)
        {
            ErlArray pointArray = CityPiontArmyArray.Value[i] as ErlArray;
            string key = pointArray.Value[0].getValueString();
            int value = GameUtils.Str2Int(pointArray.Value[1].getValueString());
            AddCityPiontArmyNum(key, value);
        }

        //城池最大城池血量(这个血量通常用在有军队攻打的时候)
        MaxWallHp = GameUtils.Str2Int(pinfo.Value[11].getValueString());

        int abandonTime = GameUtils.Str2Int(pinfo.Value[12].getValueString());
        MapModel.Inst.UpdateMapCityAbandonTime(InfoSid, armyGroupUid, abandonTime);

        // One queue entry per tile position and queue type carries the time until the state ends.
        // Example: start 1000 and end 1600 give a NeedTime of 600 seconds.
        MSGQueueItemData item = new MSGQueueItemData();
        item.QueueType = MSGQueueType.MapCityState;
        item.SID = GetPosInt;
        item.StartTime = stateTimeStart;
        item.NeedTime = stateTimeEnd - item.StartTime;
        item.Arg = this;
        // When the timer ends, the server is told that this town's state is over. The argument 1
        // is passed as given, and the reply is ignored.
        item.TimeOverDo = () =>
        {
            GameNetBase.getNet<MapNet>().MapCityFightingOver(Config.id, 1, (object o) => { });
        };
        if (item.NeedTime > 0)
        {
            // An entry that already exists for this position is updated instead of being added a
            // second time.
            if (!MSGQuequeManager.Inst.UpdateMSGQueueData(item.QueueType, item.SID, item))
            {
                MSGQuequeManager.Inst.AddToMSGQueue(item);
            }
        }
        else
        {
            // An expired or missing timer lifts Protect at once. A Fighting state is left as it
            // is.
            if (State == MapCityState.Protect)
                State = MapCityState.Normalcy;
        }
    }

    public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        string position = MapUtils.UVToStr(_u, _v);
        List<PlayerMapFunc> funcList = new List<PlayerMapFunc>();
        //是否为ta方军队
        OtherPlayerInfoData playerinfo = null;
        // A position with no entry leaves playerinfo null, which the garrison check below treats
        // like an own point.
        if (CityPiontInfo.ContainsKey(position))
        {
            playerinfo = CityPiontInfo[position];
        }
        bool isOurCity = IsOurCity();//是否为自己国家的城池
        bool isOurArmy = playerinfo != null && playerinfo.armyGroupUid == SociatySystemModel.Inst.MySociatyData.Uid;//是否为自己国家军队

        {
            // The view action is always offered first.
            funcList.Add(PlayerMapFunc.ChaKan);
        }

        if (isOurCity || isOurArmy)
        {
            // On the player's own town, an empty or own point offers garrison. A point held by
            // another group offers attack. An own point in someone else's town also offers
            // garrison.
            if (isOurArmy||playerinfo == null)
            {
                funcList.Add(PlayerMapFunc.ZhuFangChengChi);
            }
            else
            {
                funcList.Add(PlayerMapFunc.GongJiChengChi);
            }
            if (MapFuncMenuManage.Inst.IsAarrisonDispatched(position, FormationState.Mapcity_Defense))
            {
                funcList.Add(PlayerMapFunc.ChengChiZhaohui);
            }
            // Entering is offered only for the player's own town and only on the local map.
            if (isOurCity && MapModel.Inst.currMapType == MapType.Local)
            {
                funcList.Add(PlayerMapFunc.JingRuChengChi);
            }
        }
        else
        {
            // For a town the player does not own, the attack action depends on the wall. An intact
            // wall (HP above 0) offers GongJiChengChi2 and a broken wall offers GongJiChengChi.
            // Towns that CheckIsWuChao matches are offered this only when the cross-battle season
            // allows attacking them.
            if (!MapTownModel.Inst.CheckIsWuChao(this.config))
            {
                if (NowWallHp > 0)
                {
                    funcList.Add(PlayerMapFunc.GongJiChengChi2);
                }
                else
                {
                    funcList.Add(PlayerMapFunc.GongJiChengChi);
                }
            }
            else if (CrossBattleSeasonModel.Instance.CheckEnableAttackWuChao())
            {
                if (NowWallHp > 0)
                {
                    funcList.Add(PlayerMapFunc.GongJiChengChi2);
                }
                else
                {
                    funcList.Add(PlayerMapFunc.GongJiChengChi);
                }
            }
        }
        // Building selection is offered on the player's own towns, except granaries. The HanDi
        // action depends only on a 5x5 sprite.
        if (isOurCity && !Config.IsGranary)
            funcList.Add(PlayerMapFunc.XuanZe_DiTuJianZhu);
        if (TileMapData.IsMapTown5x5(spriteId))
            funcList.Add(PlayerMapFunc.HanDi);
        return funcList;
    }

    public override bool IsMySociatyData
    {
        get
        {
            return IsOurCity();
        }
    }

    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        // A throwaway tile built from the clicked u and v, used only for its GetPosInt position
        // key.
        TileMapData45R _dataTile = new TileMapData45R();
        _dataTile.u = _u;
        _dataTile.v = _v;
        // Returns false only when a check fails before anything starts. Actions that wait for
        // windows or network replies return true at once.
        switch (type)
        {
            case PlayerMapFunc.ChaKan://调看
                {
                    // The reply is parsed into a separate MapTileTownData for that point, and the
                    // window is opened with that object, so this tile is not changed.
                    GameNetBase.getNet<MapNet>().GetMapCityInfo(this.Config.id, _dataTile.GetPosInt.ToString(), (object obj) =>
                    {
                        MapTileTownData otherCity = MapNet.HandleMapCityInfo(this.Config, _dataTile.GetPosInt.ToString(), obj as ErlArray);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapCityInfoView, otherCity, _dataTile.GetPosInt.ToString());
                    });
                    break;
                }
            case PlayerMapFunc.GongJiChengChi://攻击城池
            case PlayerMapFunc.ZhuFangChengChi://驻防城池
            case PlayerMapFunc.GongJiChengChi2://攻城拔寨
                {
                    //该城池已被占，是否为自己的城池
                    if (!SociatySystemModel.Inst.HasSociaty())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.Get("Map_City_Tip1"));
                        return false;
                    }
                    // These checks run before the formation window opens. The same protection and
                    // attack rules are checked again in netAction, because the state can change
                    // while the window is open.
                    int needSGLevel = Config.atkArmyGroupLv;
                    if (SociatySystemModel.Inst.MySociatyData.Level < needSGLevel)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.Get("Map_City_Tip2", needSGLevel));
                        return false;
                    }

                    if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough()) return false;//出征检测资源,体力,冷却时间

                    if (type != PlayerMapFunc.ZhuFangChengChi)
                    {
                        if (!MapTownModel.Inst.CanAtkMainCity(this, true))
                        {
                            return false;
                        }
                    
                            if (IsProtect())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.Get("Map_Army_Tip2"));
                            return false;
                        }
                    }
                    // 保护状态能驻防自己的城市
                    Action<int> netAction = (formationIndex) =>
                    {
                        if (!SociatySystemModel.Inst.HasSociaty())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.Get("Map_City_Tip1"));
                            return;
                        }
                        if (type != PlayerMapFunc.ZhuFangChengChi && !IsOurCity())
                        {
                            //保护状态驻防自己城市不弹窗
                            if (!MapTownModel.Inst.CanAtkMainCity(this, true))
                            {
                                return;
                            }
                            if (IsProtect())
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.Get("Map_Army_Tip2"));
                                return;
                            }
                        }


                        FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                        if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(
                            MapModel.Inst.MyCityPosInt
                            , _dataTile.GetPosInt
                            , data.GetSoldierInFormation(false)
                            )) return;

                        GameNetBase.getNet<MapNet>().ArmyToMapCity(formationIndex, _dataTile.GetPosInt.ToString(), (object msg) =>
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                            if (type != PlayerMapFunc.ZhuFangChengChi)
                            {
                                PlayerModel.Inst.QuiteProtectedState();
                            }
                            MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, data.GetSoldierInFormation(false));
                            FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                        });
                    };
                    // Sends at once when the player is not protected or the town is the player's
                    // own. Otherwise CheckMineProtect decides, given a test that the target point
                    // is not the player's. Its confirm path sends the march and hides the menu.
                    Action<int> checkProtect = (formationIndex) =>
                    {
                        if (!PlayerModel.Inst.CheckIsProtectedState()
                            || (IsOurCity()))
                        {
                            netAction(formationIndex);
                            return;
                        }
                        MapFuncMenuManage.Inst.CheckMineProtect(
                            () => { return !this.IsMinePoint(_dataTile.GetPosInt.ToString()); }
                            , () =>
                            {
                                netAction(formationIndex);
                                MapFuncMenuManage.Inst.HideFuncMenu(true);
                            }
                            );
                    };
                    // Chain of steps: formation state check, then the city-count limit, then
                    // checkProtect, then netAction.
                    YoukiaCore.CallBack<int> okCallback = (formationIndex) =>
                    {

                        FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                        MapFuncMenuManage.Inst.ForamtionStateCheck
                            (data, type
                            , () =>
                            {
                                int maxCityCount = SociatySystemModel.Inst.MySociatyData.MaxCityCount;
                                int currCityCount = SociatySystemModel.Inst.MySociatyData.cityCount;
                                // At or above the group's city limit, an attack on a town whose
                                // Config.type is not 5 first asks for confirmation. Example: a
                                // maximum of 3, 3 cities held, attacking a type-3 town gives the
                                // prompt. Garrisons skip this check.
                                if (currCityCount >= maxCityCount && type != PlayerMapFunc.ZhuFangChengChi && this.Config.type != 5)
                                {
                                    PopViewManager.Instance.ShowConfirmView(Lang.Get("Map_City_Tip3"), "", "", (obj) =>
                                    {
                                        checkProtect(formationIndex);
                                    });
                                    return;
                                }
                                checkProtect(formationIndex);
                            });
                    };

                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, okCallback, _dataTile, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                    break;
                }
            case PlayerMapFunc.ChengChiZhaohui://城池战召回
                {
                    // Collects the armySid of every own defending formation at the point. If there
                    // are none, nothing happens.
                    List<MapArmyData> armyList = MapFuncMenuManage.Inst.GetMineArmyData(_dataTile.GetPosInt.ToString(), FormationState.Mapcity_Defense);
                    List<int> formationIdList = new List<int>();
                    if (armyList.Count > 0)
                    {
                        for (int i = 0; i < armyList.Count; i++)
                        {
                            formationIdList.Add(armyList[i].armySid);
                        }
                        FormationRecallModel.Instance.ShowRecallView(
                            formationIdList,
                            MapModel.Inst.RecallFormation_CityDefence,
                            MapModel.Inst.GetCityDefence_Desc1,
                            MapModel.Inst.GetCityDefence_Desc2
                            );
                    }
                    break;
                }
            case PlayerMapFunc.JingRuChengChi://进入城池
                {
                    // A town that is not the player's shows a tip and closes the menu before any
                    // request is sent.
                    if (!MapTownModel.Inst.IsMineTown(this.Config.id))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.Get("Map_Town_Tip2"));
                        MapFuncMenuManage.Inst.HideFuncMenu(true);
                        return false;
                    }

                    // The two requests run one after the other: first the explorer list is stored,
                    // then the donation count. The town view opens only after both have replied.
                    GameNetBase.getNet<MapNet>().GetExploreRoleList(Config.id, (object RoleList) =>
                    {
                        mapExploreData.playerArmyList = RoleList as List<MapArmyData>;
                        GameNetBase.getNet<MapNet>().GetTownAllDonateNum(Config.id, (int num) =>
                        {
                            CurrDonateNum = num;
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownView, this, args);
                        });
                    });
                    break;
                }
            case PlayerMapFunc.XunFang://巡访
                {
                    if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough()) return false;
                    // Checked before the formation window opens and again after a formation is
                    // chosen, since exploring may no longer be possible by then.
                    if (!mapExploreData.CanCheck())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.Get("Map_Army_Tip14"));
                        return false;
                    }

                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true,
                        (YoukiaCore.CallBack<int>)((int formationIndex) =>
                        {
                            FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                            MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, () =>
                            {
                                if (!mapExploreData.CanCheck())
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.Get("Map_Army_Tip14"));
                                    return;
                                }
                                if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(
                                     MapModel.Inst.MyCityPosInt
                                     , _dataTile.GetPosInt
                                     , data.GetSoldierInFormation(false)
                                     )) return;

                                // The explore request targets the town's config id, not the
                                // clicked position. Cost and March state are applied only after
                                // the reply.
                                GameNetBase.getNet<MapNet>().ArmyToMapExplore(formationIndex, this.Config.id, (object msg1) =>
                                      {
                                          Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                          MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt, data.GetSoldierInFormation(false));
                                          FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                                      });
                            });
                        }), _dataTile, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                break;
                }
            case PlayerMapFunc.XunFangZhaoHui://巡访部队召回
                {
                    // Like the defence recall, but for formations in the explore state. If there
                    // are none, nothing happens.
                    List<MapArmyData> armyList = MapFuncMenuManage.Inst.GetMineArmyData(_dataTile.GetPosInt.ToString(), FormationState.Map_Explore);
                    List<int> formationIdList = new List<int>();
                    if (armyList.Count > 0)
                    {
                        for (int i = 0; i < armyList.Count; i++)
                        {
                            formationIdList.Add(armyList[i].armySid);
                        }

                        MapXunFangInfoModel.Inst.ShowVisitRecallView(formationIdList);
                    }
                    break;
                }
            case PlayerMapFunc.XunFangChakan://巡访详情
                {
                    List<MapArmyData> playerList = mapExploreData.playerArmyList;
                    if (playerList.Count == 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.Get("Map_Explore_NoArmy"));
                    }
                    else
                    {
                        // Only the first listed army is queried.
                        MapArmyData army = playerList[0];
                        GameNetBase.getNet<MapNet>().MapExploreCheck(this.Config.id, army.armySid, army.userUid, 1,
                        (List<MapXunFangEventData> eventList, List<MapArmyData> playerlist, List<AwardData> costList, List<AwardData> awardList) =>
                        {
                            // The reply is written into the tile that MapModel holds at this
                            // position, which need not be this object, and then that tile's window
                            // is opened.
                            MapTileTownData data = MapModel.Inst.GetMapTileData(this.GetPosInt) as MapTileTownData;
                            data.mapExploreData.eventList = eventList;
                            data.mapExploreData.playerArmyList = playerlist;
                            data.mapExploreData.nowCostList = costList;
                            data.mapExploreData.nowGetAwardList = awardList;
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapTownView);
                            MapXunFangInfoModel.Inst.OpenWindow(data);
                        });
                    }
                    break;
                }
            case PlayerMapFunc.XuanZe_DiTuJianZhu:


                //把必要的数据传过去 
              
                {
                    // Without a sociaty nothing opens and the method still returns true.
                    if (SociatySystemModel.Inst.HasSociaty())
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildingSelectBuildWindow, mapView, this, _dataTile);
                    break;
                }
            case PlayerMapFunc.XuanZe_DiTuZuCheng:


                //把必要的数据传过去 
               
                {
                    // Same rule as above: the window opens only with a sociaty.
                    if (SociatySystemModel.Inst.HasSociaty())
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildingCrossServerView,mapView,this,_dataTile);
                    break;
                }
            case PlayerMapFunc.HanDi:


                //打开侍臣地图
               
                {

                  
                        // The HanDi action only opens the view; no checks are made before it
                        // opens.
                        ImperialEdictModel.Inst.OpenMonarchMapView();
                   
                    
                    break;
                }
            // The resource-point actions do nothing on a town and still return true.
            case PlayerMapFunc.CaiJiZhaoHui://资源点采集召回  

                break;
            case PlayerMapFunc.ChaKanZiYuanDian://资源点查看、
                {
                    break;
                }
            case PlayerMapFunc.GongDaZiYuan://资源点攻打
                {
                    break;
                }
            case PlayerMapFunc.GongJiZiYuanDian://资源点攻击资源点
                {
                    break;
                }
            case PlayerMapFunc.ZhuShouZiYuanDian://资源点驻守资源点
                {
                    break;
                }
            case PlayerMapFunc.ZhaoHuiZiYuanDian://资源点召回
                {
                    break;
                }
            case PlayerMapFunc.FangQiZiYuanDian://资源点放弃
                {
                    break;
                }
        }
        return true;
    }

    //夜晚需要绘制的城墙
    public override string GetNightLightSpriteName()
    {
        string spriteName = "";

        var data = this.GetMiniMapData();

        // The IsWuCao check comes before IsGranary, so a town that passes both gets the 4x4
        // granary sprite.
        if (data.IsWuCao())
        {
            return "mapGranary_4x4_1_Light";
        }
        if (data.IsGranary())
        {
            return "mapGranary_3x3_1_Light";
        }
        if (data.TownType == TownType.ImperialCapital)
        {
            spriteName = "mapTown_5x5_1_Light";
        }
        else if (data.TownType == TownType.KingCity)
        {
            spriteName = "mapTown_4x4_2_Light";
        }
        else if (data.TownType == TownType.BigTown)
        {
            spriteName = "mapTown_4x4_1_Light";
        }
        else if (data.TownType == TownType.SmallTown)
        {
            spriteName = "mapTown_3x3_1_Light";
        }
        // A TownType not matched above gives an empty name.
        return spriteName;
    }

    //获取地表操作的Icon贴图
    public override string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        // Any action not listed keeps this default icon and logs a warning. Attack, recall and the
        // second attack type share the same icon.
        string icon = "MapView_Collect";
        switch (type)
        {
            case PlayerMapFunc.ChaKan:
                icon = "MapView_Check";
                break;
            case PlayerMapFunc.ZhuFangChengChi:
                icon = "MapView_UnGarrison";
                break;
            case PlayerMapFunc.GongJiChengChi:
                icon = "MapView_Attack";
                break;
            case PlayerMapFunc.ChengChiZhaohui:
                icon = "MapView_Attack";
                break;
            case PlayerMapFunc.JingRuChengChi:
                icon = "MapView_Enter";
                break;
            case PlayerMapFunc.GongJiChengChi2:
                icon = "MapView_Attack";
                break;
            case PlayerMapFunc.XuanZe_DiTuJianZhu:
                icon = "MapBuding_Select";
                break;
            case PlayerMapFunc.HanDi:
                icon = "Monarch";
                break;
            default:
                YoukiaCore.Log.Warning("未定义操作Icon:" + type);
                break;
        }
        return icon;
    }
    #endregion
}
