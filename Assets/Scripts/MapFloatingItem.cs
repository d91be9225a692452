/*
 * Drives the floating label that sits over one map tile, showing name, level, flags, country, army
 * group, monster health, building countdowns and similar widgets. OnAwake caches every child
 * widget once, so it must run before any refresh. RefreshData sorts the tile type into one
 * category, turns each widget on or off from that category and the IsFunMenu mode, then hands off
 * to one per-category setter. Each setter moves the widgets with a layout row looked up from
 * MapFloatingUIConfig and then fills in texts and images. In menu mode, buildings and spy stations
 * keep a countdown going by re-registering one-second timers, and RefreshData removes both timers
 * first.
 */
using YoukiaCore;
using System.Collections.Generic;
using YoukiaUnity.App;
using UnityEngine;
using Youkia;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MapFloatingItem : MonoSwitch
{
   #region UI配置

    Transform trans;    //UI界面
    Transform name;     //名字
    Text nameText;      
    AorImage lv;        //等级
    Text lvText;

    AorImage tag;       //图标底座Tag

    AorImage flag;      // 城池直接显示旗帜
    Transform flagNum;  //玩家城池单挑显示数字
    Text flagNumText;   //玩家城池单挑显示数字

    AorImage country;   //国家

    Transform chamberlain;      //管家
    Text chamberlainText;       //管家等级

    Transform armyGroup;        //军团Tag
    Text armyGroupText;         //军团名字
    Transform armyGroupFlag;    //军团旗帜

    Transform imperialEdict;   //圣旨
    Text imperialEdictText;

    Transform mark;             //野怪标记
    Slider slider;              //血条

    Transform staticFire;       //静态烽火标记

    Transform stateLabel;       //状态
    Text stateText1;
    Text stateText2;

    Transform cubeGrid;         //立方体格子
    /// <summary>
    /// The ten grid cells, named "0" through "9" under CubeGrid, in index order; the armament
    /// use-count display hides or fills them by position.
    /// </summary>
    List<Transform> cubes;

    /// <summary>
    /// Shown only while a building is being destroyed and the viewer may cancel it; its click
    /// handler is rebuilt on every timer tick.
    /// </summary>
    AorButton cancelBtn;        //取消摧毁建筑按钮

    #endregion

    /// <summary>
    /// The tile shown at the moment; the timer callbacks read it again on every tick, so a later
    /// refresh to another tile type makes their type checks fail and they stop.
    /// </summary>
    MapTileData data;   //客户端地图坐标数据
    /// <summary>
    /// Takes a monster config id and returns whether that monster gets a marker; may be null, and
    /// then no marker is shown.
    /// </summary>
    Func<long, bool> needShowMonsterMark;   // 需要展示野怪标记的怪物ID

    /// <summary>
    /// Switches between the plain map label and the territory operation menu variant, which changes
    /// which widgets each category shows.
    /// </summary>
    public bool IsFunMenu;  // 是否为 领土操作界面

    public override void OnAwake()
    {
        base.OnAwake();
        trans = transform;

        #region 控件初始化

        // Every lookup here assumes the prefab has these exact child paths; Transform.Find returns
        // null for a missing path, so a renamed child fails here or at first use.
        name = trans.Find("Name");
        nameText = name.Find("Writing").GetComponent<Text>();

        lv = trans.Find("LV").GetComponent<AorImage>();
        lvText = lv.transform.Find("Writing").GetComponent<Text>();

        tag = trans.Find("Tag").GetComponent<AorImage>();

        flag = trans.Find("Flag").GetComponent<AorImage>();
        flagNum = flag.transform.Find("Num");
        flagNumText = flagNum.Find("Writing").GetComponent<Text>();

        country = trans.Find("Country").GetComponent<AorImage>();

        chamberlain = trans.Find("Chamberlain");
        chamberlainText = chamberlain.Find("Writing").GetComponent<Text>();

        armyGroup = trans.Find("ArmyGroup");
        armyGroupText = armyGroup.Find("Name/Writing").GetComponent<Text>();
        armyGroupFlag = armyGroupText.transform.Find("Flag");

        imperialEdict = armyGroup.Find("ImperialEdict");
        imperialEdictText = imperialEdict.Find("Writing").GetComponent<Text>();

        mark = trans.Find("Mark");
        slider = trans.Find("Slider").GetComponent<Slider>();

        staticFire = trans.Find("Name/StaticFire");

        stateLabel = trans.Find("StateLabel");
        stateText1 = stateLabel.Find("Text1").GetComponent<Text>();
        stateText2 = stateLabel.Find("Text2").GetComponent<Text>();

        cubeGrid = trans.Find("CubeGrid");
        cubes = new List<Transform>();
        for (int i = 0; i < 10; i++)
        {
            cubes.Add(cubeGrid.Find(i.ToString()));
        }

        // The cancel button sits under the state label, so showing or hiding the label also takes
        // the button along.
        cancelBtn = GameUtils.GetChild<AorButton>(stateLabel, "Btn");
        #endregion
    }

    #region UI界面配置

    Dictionary<int, MapFloatingUIConfig> uiPosConfigDic;

    /// <summary>
    /// 初始化 配置文件存储
    /// </summary>
    void InitUiPosConfigDic()
    {
        // Loaded lazily, only once per item; later calls reuse the cached dictionary.
        if (uiPosConfigDic != null)
            return;
        uiPosConfigDic = new Dictionary<int, MapFloatingUIConfig>();
        var configs = ConfigManager.Instance.GetConfigDic<MapFloatingUIConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            // Dictionary.Add throws on a duplicate id, so config ids must be unique.
            uiPosConfigDic.Add((int)configs[i].id,configs[i]);
        }
    }

    /// <summary>
    /// 通过模块类型出Ui布局配置
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public MapFloatingUIConfig GetFloatingUiPosConfig(MapInfoType _type)
    {
        int id = (int)_type;
        // Town buildings have no layout row of their own and reuse the guild building layout.
        if(_type == MapInfoType.TownBuilding)
        {
            id = (int)MapInfoType.SociatyBuilding;
        }
        return GetFloatingUiPosConfig(id);
    }

    /// <summary>
    /// 通过ID获得配置
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public MapFloatingUIConfig GetFloatingUiPosConfig(int _type)
    {
        InitUiPosConfigDic();
        // The indexer throws KeyNotFoundException when no config row has this id, so every
        // MapInfoType passed in needs a matching row.
        return uiPosConfigDic[_type];
    }

    /// <summary>
    /// 重置坐标
    /// </summary>
    /// <param name="_posConfig"></param>
    void ResetPosition(MapFloatingUIConfig _posConfig)
    {
        // Each config field is an int that GameUtils.Int2Vector2 turns into a local position; the
        // setters call this before any position tweak of their own, which would otherwise be
        // overwritten.
        name.localPosition = GameUtils.Int2Vector2(_posConfig.name);
        flag.transform.localPosition = GameUtils.Int2Vector2(_posConfig.flag);
        lv.transform.localPosition = GameUtils.Int2Vector2(_posConfig.lv);
        tag.transform.localPosition = GameUtils.Int2Vector2(_posConfig.tag);
        country.transform.localPosition = GameUtils.Int2Vector2(_posConfig.country);
        chamberlain.localPosition = GameUtils.Int2Vector2(_posConfig.chamberlain);
        armyGroup.localPosition = GameUtils.Int2Vector2(_posConfig.armyGroup);
        mark.transform.localPosition = GameUtils.Int2Vector2(_posConfig.mark);
        slider.transform.localPosition = GameUtils.Int2Vector2(_posConfig.silder);
        stateLabel.localPosition = GameUtils.Int2Vector2(_posConfig.state);

        cubeGrid.localPosition = GameUtils.Int2Vector2(_posConfig.cubes);
    }
    #endregion

    #region 刷新UI界面
    /// <summary>
    /// 设置地图UI界面信息
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="_type"></param>
    /// <param name="_needShowMonsterMark"></param>
    public void RefreshData(MapTileData _data, int _type, Func<long, bool> _needShowMonsterMark)
    {
        // The signal-fire marker is hidden on every refresh up front, so only SetMapCity can show
        // it again, and only for a granary.
        if (staticFire != null)
        {
            staticFire.gameObject.SetActive(false);
        }

        data = _data;

        // A null tile hides the whole label and stops here; the cached data is still set to null
        // first, so running timers see a non-matching type and do not re-arm.
        this.gameObject.SetActive(_data != null);

        if (_data == null)
        {
            return;
        }

        needShowMonsterMark = _needShowMonsterMark;

        bool isCrossServerMapType = (MapModel.Inst.currMapType == MapType.CrossServer);

        // The flags below are tested independently, but the dispatch further down takes only the
        // first true one in this order.
        bool playerCity = TileMapData.IsPlayerCity(_type) || TileMapData.IsCrossServerPlayerCity(_type);
        bool resource = TileMapData.IsConfigResPoint(_type);
        bool monstor = TileMapData.IsMonstor(_type);
        bool mapTown = TileMapData.IsMapTown(_type) || TileMapData.IsGranary(_type);
        bool roleStation = TileMapData.IsRoleStation(_type);
        bool mapBuilding = TileMapData.IsMapBuilding(_type);
        bool spyStation = TileMapData.IsSpyStation(_type);
        bool yuanshaoStation = TileMapData.IsMapEventStationBuilding(_type);

        // In menu mode, resource points get a name only on the cross-server map; buildings and spy
        // stations get one only in menu mode.
        name.gameObject.SetActive(playerCity || monstor || mapTown || roleStation || yuanshaoStation ||
            (IsFunMenu && (mapBuilding || spyStation || (resource && isCrossServerMapType))));

        lv.gameObject.SetActive((playerCity || monstor || (mapTown || (mapBuilding && !IsFunMenu))) || yuanshaoStation);

        // The base tag is shown only for resource points on the plain map.
        tag.gameObject.SetActive((!IsFunMenu && resource));

        flag.gameObject.SetActive(playerCity || mapTown || roleStation || (!IsFunMenu && (mapBuilding || spyStation || resource)));
        // The number plate and its text follow the flag rule except for towns, which show a flag
        // without a count.
        flagNum.gameObject.SetActive(playerCity || roleStation || (!IsFunMenu && (mapBuilding || spyStation || resource)));
        flagNumText.gameObject.SetActive(playerCity || roleStation || (!IsFunMenu && (mapBuilding || spyStation || resource)));

        country.gameObject.SetActive(playerCity || roleStation || (IsFunMenu && (mapBuilding || spyStation)));

        chamberlain.gameObject.SetActive(playerCity);
        armyGroup.gameObject.SetActive(playerCity || roleStation || ((IsFunMenu) && (mapBuilding || spyStation || (resource && isCrossServerMapType))));

        mark.gameObject.SetActive(monstor);
        slider.gameObject.SetActive(monstor);

        stateLabel.gameObject.SetActive(IsFunMenu && (mapBuilding || spyStation));
        cubeGrid.gameObject.SetActive((mapBuilding) && IsFunMenu);

        nameText.color = Color.white;

        #region 区域建筑旗子，地块是否显示，及颜色显示

        // The level background is reset to the default sprite on each refresh so that a boss
        // variant set by SetMon does not carry over to the next tile.
        lv.LoadImage("Ui/Common_New/Common_New_RGB", "TextBg_Map_Lv", null);

        // The flag is reapplied with id 0 and false so that every branch below starts from the
        // same flag state, whatever tile was shown before.
        SociatyData.LoadAndSetFlagWithImage(flag.transform, 0, false);
        #endregion

        // Both countdown timers are removed before any setter can start one again, so a reused
        // label never runs two countdowns or one for a stale tile.
        YoukiaCore.TimerManager.RemoveTimer(OnMapbuildingStateTimer);
        YoukiaCore.TimerManager.RemoveTimer(OnSpyStationTimer);


        if (playerCity)
        {
            // The as casts yield null when the data object does not match the category; SetRes and
            // SetMon check for null, and the other setters read their argument directly.
            SetPlayerCity(data as MapTileRoleData);
        }
        else if (resource)
        {
            SetRes(data as MapTileResourceData, _type);
        }
        else if (monstor)
        {
            SetMon(data as MapTileMonsterData);
        }
        else if (mapTown)
        {
            SetMapCity(data as MapTileTownData);
        }
        else if (roleStation)
        {
            SetRoleStationData(data as MapTileStationData);
        }
        else if (mapBuilding)
        {
            SetMapBuildingData(data as MapTileBuildingData);
        }
        else if (spyStation)
        {
            SetSpyStationData(data as MapTileSpyStationData);
        }
        else if (yuanshaoStation)
        {
            SetMapEventStationData(data as MapTileYuanshaoStationData);
        }
    }

    // 跨服战起始点界面刷新 u v type用于 分辨是不是起始点
    public void RefreshDataForCrossServerStartPoint(int u, int v, int _type)
    {
        // Only this one type code is handled; for any other code the method returns and leaves the
        // label as it was.
        bool isCrossServerStartPoint = (_type == 238);

        if (!isCrossServerStartPoint)
            return;

        //Use RoleTemplate temporarily
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.role_show);
        // Borrows the player city layout; everything except the name is then hidden.
        ResetPosition(_posConfig);

        this.gameObject.SetActive(true);

        //center portrait
        name.gameObject.SetActive(true);
        lv.gameObject.SetActive(false);
        tag.gameObject.SetActive(false);

        flag.gameObject.SetActive(false);
        flagNum.gameObject.SetActive(false);
        flagNumText.gameObject.SetActive(false);

        country.gameObject.SetActive(false);

        chamberlain.gameObject.SetActive(false);
        armyGroup.gameObject.SetActive(false);

        mark.gameObject.SetActive(false);
        slider.gameObject.SetActive(false);

        stateLabel.gameObject.SetActive(false);
        cubeGrid.gameObject.SetActive(false);

        // The start point's grid coordinates decide between the own and enemy start point
        // captions.
        if(CrossBattleModel.Inst.IsOurStartPoint(u,v))
        {
            nameText.text = Lang.get("Common_MineStartPoint");
        }
        else
        {
            nameText.text = Lang.get("Common_EnemyStartPoint");
        }
    }

    void SetMapEventStationData(MapTileYuanshaoStationData _data) {
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.SpyStation);
        ResetPosition(_posConfig);
        nameText.text = _data.Config.name;
        lvText.text = _data.Lv.ToString();
    }
    void SetPlayerCity(MapTileRoleData _data)
    {
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.role_show);
        ResetPosition(_posConfig);

        nameText.text = _data.Name;
        // The name color comes from the other player's info; RefreshData sets it back to white
        // before each dispatch.
        nameText.color = _data.OtherplayerInfo.GetNameColor();
        lvText.text = _data.Lv.ToString();

        // A player with no country gets the country image cleared through null arguments rather
        // than a default sprite.
        if(_data.OtherplayerInfo.Country != PlayerCountry.None) 
        {
            country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(_data.OtherplayerInfo.Country), null);
        }
        else
        {
            country.LoadImage(null, null, null);
        }

        // Looks up the viewer's own help-defense army stationed at this city, keyed by the tile's
        // packed position as a string; the flag and its count appear only when there is one.
        var mySelfArmy = MapFuncMenuManage.Inst.GetMineArmyData(_data.GetPosInt.ToString(), FormationState.HelpDefense);

        flag.gameObject.SetActive(mySelfArmy != null);
        if(mySelfArmy != null)
        {
            flag.LoadImage("Ui/MapView/MapView_RGB", "ArmyFlag_4",null);
            flagNumText.text = mySelfArmy.Count.ToString();
            
            if(MapModel.Inst.currMapType == MapType.CrossServer)
            {
                // This override comes after ResetPosition and replaces the layout position for the
                // flag on the cross-server map only.
                flag.transform.localPosition = new Vector3(0, 46, 0);
            }
        }

        // 军团名字
        bool _isSociatyNameVisible = !string.IsNullOrEmpty(_data.OtherplayerInfo.armyGroupUid) && _data.OtherplayerInfo.armyGroupUid != "0";
        // The army group block is hidden when the uid is empty or "0", and RefreshData's earlier
        // visibility choice for it is overwritten.
        armyGroup.gameObject.SetActive(_isSociatyNameVisible);
        if ( _isSociatyNameVisible)
        {
            armyGroupText.text = _data.OtherplayerInfo.armyGroupName;
            armyGroupText.color = ColorTools.Color_White;

            SociatyData.LoadAndSetFlagWithImage(armyGroupFlag, _data.OtherplayerInfo.armyGroupflag, true, 1f, null, 0);
        }

        var cc = _data.OtherplayerInfo.ChamberlainConfig;
        chamberlain.gameObject.SetActive(cc != null);
        if (cc != null)
        {
            chamberlainText.text = cc.name;
        }

        // 圣旨
        ImperialEdictData dd = _data.OtherplayerInfo.armyGroupUid != null ? ImperialEdictModel.Inst.GetImperialEdictDataBySociatyUid(_data.OtherplayerInfo.armyGroupUid.ToString()) : null;
        // The edict line shows only when the player's army group has an edict record whose state
        // is Valid; a null uid skips the lookup.
        bool ddVaild = (dd != null) && (dd.state == MonarchQueueState.Valid);
        imperialEdict.gameObject.SetActive(ddVaild);
        if (ddVaild)
        {
            imperialEdictText.text = dd.Config.name;
        }

    }
    void SetRes(MapTileResourceData _data,int id)
    {
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.resource);
        ResetPosition(_posConfig);
        // The resource flag is shown only on the plain map and only when data exists, overriding
        // the broader rule set in RefreshData.
        flag.gameObject.SetActive(_data != null && !IsFunMenu);

        if (_data != null)
        {
            if (_data.OwnerInfo != null) // 有主资源点显示旗帜
            {
                // Owner name and army group text are written only for owned points; for unowned
                // points these texts are not changed here.
                nameText.text = _data.OwnerInfo.Nickname;
                armyGroupText.text = _data.OwnerInfo.armyGroupName;
            }

            imperialEdict.gameObject.SetActive(false);

            string flagName = MapEffectManage.Inst.GetResCollectFlagName(_data);  // 获得资源地块旗帜颜色


            flag.LoadImage("Ui/MapView/MapView_RGB", flagName);

            string bgName = MapEffectManage.Inst.GetResTileBgName(_data); //效果建筑的背景贴图
            tag.LoadImage("Ui/MapView/MapView_RGB", bgName);

            // The army count appears only on the cross-server map and only when positive;
            // otherwise the text is emptied, e.g. ArmyNum 3 on the normal map shows nothing.
            flagNumText.text = _data.ArmyNum > 0 && MapModel.Inst.currMapType == MapType.CrossServer ? _data.ArmyNum.ToString() : "";
        }
        else
        {
            tag.LoadImage(null, null);
        }
    }
    void SetMon(MapTileMonsterData _data)
    {
        if (_data == null)
        {
            // A missing monster record hides the whole label, even though RefreshData already made
            // it visible.
            this.gameObject.SetActive(false);
            return;
        }

        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.monster);
        ResetPosition(_posConfig);
        nameText.text = _data.Name;

        if (_data.Config.IsBoss)
        {
            // Only bosses switch to the red level background; non-bosses keep the default that
            // RefreshData loaded.
            lv.LoadImage("Ui/Common_New/Common_New_RGB", "TextBg_Map_Red_Lv");
        }
        lvText.text = _data.Lv.ToString();

        bool showMark = needShowMonsterMark != null && needShowMonsterMark(_data.Config.id);
        mark.gameObject.SetActive(showMark);

        if (showMark) {
            // The marker is created under the Mark child or cleared by tile position, so the
            // effect manager's marker state follows the predicate on each refresh.
            MapEffectManage.Inst.CreateMonsterMark(_data, trans.Find("Mark"));
        } else {
            MapEffectManage.Inst.ClearMonsterMark(_data.GetPosInt);
        }

        // Only the second monster data type has a health bar; plain monsters hide it.
        slider.gameObject.SetActive(_data is MapTileMonster2Data);

        if (_data is MapTileMonster2Data)
        {
            MapTileMonster2Data _data2 = _data as MapTileMonster2Data;
            slider.maxValue = _data2.maxNum;
            slider.value = _data2.currNum;

            ((slider.transform.Find("Writing")).GetComponent<Text>()).text = string.Format("{0}/{1}", GameUtils.ResCountToString(_data2.currNum), GameUtils.ResCountToString(_data2.maxNum));
        }
    }

    void SetMapCity(MapTileTownData _data)
    {
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.mapcity);
        ResetPosition(_posConfig);
        nameText.text = _data.Config.name;
        nameText.color = _data.GetNameColor();

        lvText.text = _data.GetMiniMapData().Lv.ToString();

        // The flag stays visible unless a queued city-state message for this tile says the city is
        // fighting.
        bool flagIsVisible = true;
        var mq = MSGQuequeManager.Inst.GetMSGQueue(_data.GetPosInt, MSGQueueType.MapCityState);

        if (mq != null)
        {
            MapTileTownData data = mq.Arg as MapTileTownData;

            if (data.State == MapCityState.Fighting)
            {
                flagIsVisible = false;
            }
        }

        // The flag image is cleared first so that the sociaty flag loaded next, or the hidden NPC
        // variant, takes its place.
        flag.LoadImage(null, null);
        if (!_data.IsNpcCity())
        {
            SociatyData.LoadAndSetFlagWithImage(flag.transform, _data.armyGroupflag, flagIsVisible, 1f);
        }
        else
        {
            SociatyData.LoadAndSetFlagWithImage(flag.transform, 0, false, 1f, null, 0);
        }

        // 刷新烽火状态-- 当攻城目标为粮仓时才显示 {6,2004};
        var miniMapData = _data.GetMiniMapData();
        // Everything after this concerns the signal-fire marker, which only granaries use; other
        // towns return with the marker still hidden by RefreshData.
        if (!miniMapData.IsGranary())
        {
            return;
        }
        // A granary with no sociaty name never shows the marker.
        if (string.IsNullOrEmpty(miniMapData.SociatyName))
        {
            staticFire.gameObject.SetActive(false);
            return;
        }
        int u = _data.u; int v = _data.v;
        int mapUVToIntegerPos = MapUtils.UVToInt(u, v);
        bool _isGrayTown = miniMapData.IsGranary() && !string.IsNullOrEmpty(miniMapData.SociatyName); 
        // The marker is hidden when the packed tile position counts as a non-fog point in
        // MapModel, and shown in every other case.
        if (MapModel.Inst.IsNotFogPoint(mapUVToIntegerPos))
        {
            staticFire.gameObject.SetActive(false);
            return;
        }
        staticFire.gameObject.SetActive(_isGrayTown);
    }

    void SetRoleStationData(MapTileStationData _data)
    {
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.RoleStation);
        ResetPosition(_posConfig);

        nameText.text = _data.RoleName;
        nameText.color = _data.GetNameColor();

        // 己方部队设置为蓝
        // 盟军设置为绿
        string flagName = "ArmyFlag_1";
        // Own army is checked before allied army, so a station that matches both gets ArmyFlag_4.
        if (_data.IsMineArmy)
        {
            flagName = "ArmyFlag_4";
        }
        else if (_data.IsFriendArmy)
        {
            flagName = "ArmyFlag_2";
        }

        flag.LoadImage("Ui/MapView/MapView_RGB", flagName);
        flagNumText.text = _data.FormationCount.ToString();

        // A country value of None clears the country image instead of loading a flag.
        if (_data.Country != (int)PlayerCountry.None) // 跨服国战不显示国旗
        {
            country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName((PlayerCountry)_data.Country), null);
        }
        else
        {
            country.LoadImage(null, null, null);
        }

        // 军团名字
        armyGroup.gameObject.SetActive(_data.UnionUid != "0");
        if (_data.UnionUid != "0")
        {
            armyGroupText.text = _data.UnionName;
            armyGroupText.color = ColorTools.Color_White;
            armyGroupFlag.gameObject.SetActive(false);
            imperialEdict.gameObject.SetActive(false);
        }
    }

    void SetMapBuildingData(MapTileBuildingData _data)
    {
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.SociatyBuilding);

        ResetPosition(_posConfig);

        bool isMineUnionBuilding = false;

        // Role resource buildings show the owning role's name and carry their own ownership flag,
        // which also counts for the flag choice below.
        if (_data is MapTileRoleResBuildingData)
        {
            MapTileRoleResBuildingData _data2 = _data as MapTileRoleResBuildingData;
            nameText.text = _data2.RoleName;
            isMineUnionBuilding = _data2.IsMineBuilding;
        }
        else
        {
            nameText.text = _data.Name;
        }

        // 军旗只有布防时才显示
        flag.gameObject.SetActive(_data.defArmyNum > 0 && !IsFunMenu);
        if (_data.defArmyNum > 0)
        {
            string flagName = "ArmyFlag_1";        // 默认为灰色 ARMY_GRAY
            // Default ArmyFlag_1; for own buildings, ArmyFlag_4 when every defender is the
            // viewer's own, ArmyFlag_3 when only some are, ArmyFlag_2 when none are. Example:
            // defArmyNum 3 and own count 3 gives ArmyFlag_4, own count 1 gives ArmyFlag_3.
            if (_data.IsOurBuilding || isMineUnionBuilding) // ARMY_BLUE 本方已布防军旗 或者 {本方的联盟驻军}
            {
                var mySelfArmy = MapFuncMenuManage.Inst.GetMineArmyData(_data.GetPosInt.ToString(), FormationState.MapBuidingDefense);
                if (mySelfArmy != null)
                {
                    if (mySelfArmy.Count == _data.defArmyNum)
                    {
                        flagName = "ArmyFlag_4";    // ARMY_RED
                    }
                    else
                    {
                        flagName = "ArmyFlag_3";
                    }
                }
                else
                {
                    flagName = "ArmyFlag_2";
                }
            }
            flag.LoadImage("Ui/MapView/MapView_RGB", flagName);
            flagNumText.text = _data.defArmyNum.ToString();
        }

        country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(_data.SocCountry), null);

        // The level is hidden at level 0 and for role resource buildings, whatever RefreshData
        // chose.
        lv.gameObject.SetActive((_data.Lv > 0) && !(_data is MapTileRoleResBuildingData));
        lvText.text = _data.Lv.ToString();
        armyGroupText.text= _data.SocName;

        // The army group flag children are removed instead of hidden, so a flag left from a
        // previous tile does not stay under the text.
        GameUtils.ClearChildren(armyGroupFlag);
        imperialEdict.gameObject.SetActive(false);

        string bgName = "MapView_TileBg_Red"; //效果建筑的背景贴图
        // The base tag sprite is green for own buildings and red for all others.
        if (_data.IsOurBuilding)
        {
            bgName = "MapView_TileBg_Green";
        }
        tag.LoadImage("Ui/MapView/MapView_RGB", bgName);

        if (IsFunMenu)
        {
            // In menu mode the cube grid stays visible only for armament buildings, and the
            // countdown runs once at once so the label is filled before the first tick.
            cubeGrid.gameObject.SetActive(_data.BuildingType == MapBuildingEffectType.SocArmament);
            OnMapbuildingStateTimer();
        }
    }

    //地图建筑倒计时
    void OnMapbuildingStateTimer()
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so a pending
        // tick after destruction ends here without re-arming.
        if (this == null)
            return;

        if (!(data is MapTileBuildingData))
            return;

        MapTileBuildingData _data = data as MapTileBuildingData;

        // All countdown math below uses whole seconds from this one timestamp.
        int currtime = YoukiaCore.TimeKit.GetSecondTime();

        MapBuildingState state = _data.GetBuildingState();
        stateLabel.gameObject.SetActive(state != MapBuildingState.Idle);
        int cdTime = 0;
        int totalTime = 0;

        if (state != MapBuildingState.Idle)
        {
            // The caption key is built from the numeric state, so each state value needs a
            // matching language entry.
            stateText1.text = Lang.get("MapBuildingState_" + (int)state);

            //整个倒计时分两段 第一阶段从开始到倒计时时间
            if (state == MapBuildingState.Upgrade || state == MapBuildingState.Building)
            {
                // The upgrade duration is indexed by the server-side level; a level outside the
                // upLvTimeCost array throws.
                totalTime = _data.Config.upLvTimeCost[_data.ServerLv];
            }
            else if (state == MapBuildingState.Destory)
            {
                totalTime = _data.CurrentDestroyCd;
            }

            // Remaining time is state start plus duration minus now; e.g. start 1000, duration
            // 600, now 1300 leaves 300 seconds, and zero or less shows an empty text.
            int totalCdTime = _data.buildingServceStateTime + totalTime;
            cdTime = totalCdTime - currtime;
            if (cdTime > 0)
            {
                stateText2.text = GameUtils.ConvertSecondSTo_h_m_s(cdTime);
            }
            else
            {
                stateText2.text = "";
            }

            // The countdown gets a small default offset here; when the cancel button shows, it is
            // moved further left below to make room.
            stateText2.rectTransform.anchoredPosition3D = new Vector3(-5, 0, 0);
        }

        //当是摧毁状态下都显示取消摧毁按钮

        bool showCancelBtn = false;

        if (state == MapBuildingState.Destory)
        {
            //自己的建筑在文字和取消文字中间在摧毁中显示取消按钮
            bool ourRoleBuilding = (!_data.Config.IsRoleBuilding && _data.IsOurBuilding && SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Elite);

            //过期建筑在摧毁中按钮
            bool roleBuild = _data.Config.IsRoleBuilding && (_data as MapTileRoleResBuildingData).IsMineBuilding;

            //服内专属 取消摧毁
            showCancelBtn = ourRoleBuilding || roleBuild;
        }

        if (cancelBtn != null)
        {
            cancelBtn.gameObject.SetActive(showCancelBtn);
            // The click event is replaced on every tick so that listeners from earlier ticks don't
            // add up and fire the cancel request more than once.
            cancelBtn.onClick = new Button.ButtonClickedEvent();
        }

        if (showCancelBtn)
        {
            stateText2.rectTransform.anchoredPosition3D = new Vector3(-35, 0, 0);
            cancelBtn.onClick.AddListener(() =>
            {
                // The lambda captures this tick's data object, so a click sends the building that
                // was shown when the listener was added.
                MapBuildingModel.Inst.CancelDestroyMapBuilding(new object[] { _data });
            });
        }

        if (_data.BuildingType == MapBuildingEffectType.SocArmament)
        {
            int baseCDTime = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.CD);
            // The use cooldown ends at the last use time plus the base cooldown for the current
            // level.
            int cdEnd = _data.lastEffectUseTime + baseCDTime;
            var maxCount = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.Times);

            cdTime = cdEnd - currtime;

            if (maxCount > 0)
            {
                // With any charges, the state label is moved 20 units above the grid so the two
                // don't overlap; this runs after ResetPosition had placed it.
                stateLabel.localPosition = cubeGrid.localPosition + Vector3.up * 20;
            }

            // Cells up to maxCount are shown; used cells are grayed and full, the next cell fills
            // with cooldown progress, later cells are empty. Example: 2 used of 5, base 300 and
            // 120 seconds left gives two full gray cells, the third at 0.6, two empty, five
            // hidden.
            for (int i = 0; i < cubes.Count; i++)
            {
                cubes[i].gameObject.SetActive(i < maxCount);
                GrayManager.SetGaryWithAllChildren(cubes[i], i < _data.currEffectUseTimes);
                AorImage img = (cubes[i].Find("Image")).GetComponent<AorImage>();
                if (i == _data.currEffectUseTimes)
                {
                    img.fillAmount = cdTime > 0 ? (baseCDTime - cdTime) / (float)baseCDTime : 1;
                }
                else if (i < _data.currEffectUseTimes)
                {
                    img.fillAmount = 1;
                }
                else
                {
                    img.fillAmount = 0;
                }
            }

            //当是可摧毁状态下 && 建筑中每次都会刷新倒计时 && 格子没满
            if (cdTime > 0 && state == 0 && _data.currEffectUseTimes < maxCount)
            {
                stateLabel.gameObject.SetActive(true);
                stateText1.text = Lang.get("MapBuildingState_4");
                stateText2.text = GameUtils.ConvertSecondSTo_h_m_s(cdTime);
            }
        }
        else if (_data.BuildingType == MapBuildingEffectType.PatrolTheCamp)//巡防
        {
            if (state == MapBuildingState.Idle)
            {
                int dur = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.CD);
                // The double modulo keeps delta in the range from 0 up to dur even when the
                // difference is negative; e.g. dur 600 and difference 1450 gives delta 250 and 350
                // seconds left, and a difference of -100 gives delta 500 and 100 left.
                int delta = ((currtime - _data.lastPatrolTime) % dur + dur) % dur;
                cdTime = dur - delta;
                if (cdTime >= 0)
                {
                    stateLabel.gameObject.SetActive(true);
                    stateText1.text = Lang.get("MapBuildingState_Patrol");
                    stateText2.text = GameUtils.ConvertSecondSTo_h_m_s(cdTime);
                }
            }
        }

        // The method re-registers itself every pass, so the countdown keeps going until
        // RefreshData removes it or one of the early checks returns.
        YoukiaCore.TimerManager.AddTimer(1.0f, OnMapbuildingStateTimer, true);
    }

    void SetSpyStationData(MapTileSpyStationData _data)
    {
        MapFloatingUIConfig _posConfig = GetFloatingUiPosConfig(MapInfoType.SpyStation);
        ResetPosition(_posConfig);

        // The menu mode shows owner details and a live countdown; the plain map only shows the
        // defense flag.
        if (IsFunMenu)
        {
            nameText.text = _data.ownerInfo.Nickname;
            country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(_data.ownerInfo.Country), null);
            armyGroupText.text = _data.ownerInfo.armyGroupName;
            SociatyData.LoadAndSetFlagWithImage(armyGroupFlag, _data.ownerInfo.armyGroupflag, true, 1f, null, 0);
            stateText1.text = Lang.get("SpyWindow_Tip_6");
            imperialEdict.gameObject.SetActive(false);
            OnSpyStationTimer();
        }
        else
        {
            flag.gameObject.SetActive(_data.defArmyNum > 0 && !IsFunMenu);
            if (_data.defArmyNum > 0)
            {
                string flagName = "ArmyFlag_1";        // 默认为灰色 ARMY_GRAY
                // Same flag rule as map buildings, but this counts the viewer's help-defense
                // armies instead of building-defense ones.
                if (_data.IsOurBuilding) // ARMY_BLUE 本方已布防军旗 或者 {本方的联盟驻军}
                {
                    var mySelfArmy = MapFuncMenuManage.Inst.GetMineArmyData(_data.GetPosInt.ToString(), FormationState.HelpDefense);
                    if (mySelfArmy != null)
                    {
                        if (mySelfArmy.Count == _data.defArmyNum)
                        {
                            flagName = "ArmyFlag_4";    // ARMY_RED
                        }
                        else
                        {
                            flagName = "ArmyFlag_3";
                        }
                    }
                    else
                    {
                        flagName = "ArmyFlag_2";
                    }
                }

                flag.LoadImage("Ui/MapView/MapView_RGB", flagName);
                flagNumText.text = _data.defArmyNum.ToString();
            }
        }
    }

    /// <summary>
    /// 刷新建筑状态
    /// </summary>
    void OnSpyStationTimer()
    {
        if (this == null)
            return;

        if (!(data is MapTileSpyStationData))
            return;

        MapTileSpyStationData _data = data as MapTileSpyStationData;

        // Remaining spy time is the end time minus now; zero or negative leaves the text empty,
        // while the timer still re-arms itself.
        int cdTime = _data.SpyEndTime - YoukiaCore.TimeKit.GetSecondTime();

        stateText2.text = cdTime > 0 ? GameUtils.ConvertSecondSTo_h_m_s(cdTime) : "";

        YoukiaCore.TimerManager.AddTimer(1.0f, OnSpyStationTimer, true);
    }
    #endregion

}
