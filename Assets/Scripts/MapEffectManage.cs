using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;

public class MapEffectManage
{
    /// <summary>
    /// Backing field for Inst. Dispose sets it back to null, so the next Inst access builds a fresh
    /// manager and reads the line limits again.
    /// </summary>
    private static MapEffectManage instance;
    /// <summary>
    /// All the group transforms below are created by InitEffectGroupPiont as children of
    /// mapView.effectGroup. The Create methods read their layers and parent objects to them, so
    /// they depend on that initialisation having run.
    /// </summary>
    private Transform monsterGroup;
    private Transform spyGroup;
    private Transform protectGroup;
    private Transform skinGroup;
    private Transform mapLineGroup;
    private Transform fightGroup;
    private Transform ResCollectFlag;
    private Transform buildingAreaGroup;//建造范围特效挂载点
    private Transform socBuildingAreaGroup;
    private Transform townTowerEffectGroup;
    private Transform mapBuildingBuildingEffect;
    private Transform mapTileAreaGroup;
    private Transform mapNightLightGroup;
    private Transform mapFogGroup;
    /// <summary>
    /// Kept inactive from creation on. Any pooled object moved under it stops rendering and
    /// updating without its own active flag being touched, and reusing it only means reparenting it
    /// out again.
    /// </summary>
    private Transform cachePoolGroup;
    /// <summary>
    /// View passed to InitEffectGroupPiont. Load callbacks test it for null before they use it, and
    /// the methods query it for live tiles, area bounds, tile data bytes, tile size and cameras.
    /// </summary>
    private MapTileView mapView;

    /// <summary>
    /// Asset paths loaded through the resources manager's LoadObject. The callback result is cast
    /// to FResourceRefKeeper, and that component's gameObject is the spawned instance that gets
    /// placed or destroyed.
    /// </summary>
    const string ZhengChaEffectPath = "Effect/Ui_effect/zhenchazhucheng_effect/zhenchazhucheng_effect";
    const string ProtectEffectPath = "Effect/Ui_effect/mianzhan_effect/mianzhanpai01_effect";
    const string TileFightEffectPath = "Effect/Ui_effect/chengchizhandou_effect/chengzhizhandou1_1_effect";
    const string CityFightEffectPath = "Effect/Ui_effect/chengchizhandou_effect/chengzhizhandou2_2_effect";
    /// <summary>
    /// March line prefab. Unlike the other paths, UpdateMapLine loads it through
    /// AorUIAssetLoader.LoadPrefabFromPool and adds a MapLineRender to each clone.
    /// </summary>
    const string ArmyLinePath = "TSUprefabs/MapView/MapLineRender";
    const string MonsterFightEffectPath = "Effect/Scenes_effect/fashengzhandou_effect/fashengzhandou_effect";

    /// <summary>
    /// Of this group, CreateMapCityFightEffect loads FightYellowPath when isextraTime is true and
    /// FightBluePath otherwise.
    /// </summary>
    const string SliderBluePath="Effect/Ui_effect/guozhanjintutiao_effect/guozhanlan_effect";
    const string SliderYellowPath="Effect/Ui_effect/guozhanjintutiao_effect/guozhanhuang_effect";
    const string FightBluePath="Effect/Ui_effect/guozhanjintutiao_effect/guozhanjianlan_effect";
    const string FightYellowPath="Effect/Ui_effect/guozhanjintutiao_effect/guozhanjianhong_effect";
    /// <summary>
    /// CreateCloud1 and CreateCloud2 load CloudPath1 and CloudPath2. CreateBrid loads BridPath.
    /// </summary>
    const string CloudPath1 = "Effect/Ui_effect/shijiedituyun_effect/shijiedituyun_effect01";
    const string CloudPath2 = "Effect/Ui_effect/shijiedituyun_effect/shijiedituyun_effect02";
    const string BridPath = "Effect/Scenes_effect/zhuchengfeiniao_effect/zhuchengfeiniao_effect";

    /// <summary>
    /// GetResCollectPath maps the type strings Mine, Friend and Enemy onto these three paths. Any
    /// other string gets the Mine path.
    /// </summary>
    const string ResCollectPath_Mine = "Effect/Scenes_effect/ziyuandianqizi_effect/ziyuandianqizi02_effect";
    const string ResCollectPath_Friend = "Effect/Scenes_effect/ziyuandianqizi_effect/ziyuandianqizi03_effect";
    const string ResCollectPath_Enemy = "Effect/Scenes_effect/ziyuandianqizi_effect/ziyuandianqizi01_effect";

    const string MapMonsterMarkPath = "Effect/Ui_effect/jiaozhandongtai_effect/jiaozhandongtai_effect";

    const string MapTowerEffectPath = "Effect/Scenes_effect/jianlou_effect/jianlou_effect";
    const string MapBuildingBuildEffectPath = "Effect/Ui_effect/zhuzhajianzao_effect/zhuzhajianzao_effect";

    public static MapEffectManage Inst
    {
        get
        {
            // Creates the manager on first access and keeps it. The constructor reads the line
            // limits only at that moment, so changed global definitions take effect only after
            // Dispose clears the instance.
            MapEffectManage _instance = instance == null ? new MapEffectManage() : instance;
            instance = _instance;
            return _instance;
        }
    }

    //保护（key值为Mapview的key值）
    Dictionary<int, GameObject> ProtectDir = new Dictionary<int, GameObject>();
    /// <summary>
    /// Pool of shield objects that ClearProtect hands back. CreateProtect takes entry 0 from it
    /// before falling back to a fresh load.
    /// </summary>
    List<GameObject> ProtectList = new List<GameObject>();

    const string citySkinSpriteFloderPath = "Effect/Scenes_effect/chengchitexiao_effect/";
    /// <summary>
    /// Keyed by texture path. A key here means that texture's sprites have already been loaded, so
    /// GetCitySkinSeasonSprite answers from citySkinSprite without loading again.
    /// </summary>
    Dictionary<string, FrameWork.FResourceRef> citySkinSpritCache = new Dictionary<string, FrameWork.FResourceRef>();
    Dictionary<string, Sprite> citySkinSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Active skin object per tile key. Each object is renamed to its skin config id, which lets
    /// CreateCitySkinEffect tell whether the tile already shows the wanted skin.
    /// </summary>
    Dictionary<int, GameObject> citySkinDir = new Dictionary<int, GameObject>();
    /// <summary>
    /// Pooled skin objects keep their skin id as their name. Reuse searches by that name, so an
    /// object is reused only for the same skin.
    /// </summary>
    List<GameObject> citySkinList = new List<GameObject>();

    //怪兽
    public Dictionary<int, GameObject> monsterDir = new Dictionary<int, GameObject>();
    /// <summary>
    /// Filled by ClearPosMonster. CreateMonster takes entry 0 whenever the pool is not empty.
    /// </summary>
    public List<GameObject> monsterPool = new List<GameObject>();
    /// <summary>
    /// Set once in the constructor. RemoveMapLineForLastPos drops another player's line when the
    /// floored distance from the look point to its march segment exceeds this value.
    /// </summary>
    public readonly int mapLineMaxDistanceOutScreen;
    /// <summary>
    /// Cap on march lines, counted together with loads still in flight. Lines of the player's own
    /// army, and lines for which IsArmyEndForMe is true, are never refused by it.
    /// </summary>
    public readonly int maxLineCount;

    public Dictionary<string, Material> materialDic = new Dictionary<string, Material>();

    /// <summary>
    /// Number of line prefabs requested but not yet delivered. It goes up before LoadPrefabFromPool
    /// and down first thing in the callback, so the cap check in UpdateMapLine also counts pending
    /// loads.
    /// </summary>
    private int m_currentLineCount;//当前显示的线条数量
    /// <summary>
    /// Live line components. Entries whose GameObjects were destroyed compare equal to null in
    /// Unity and are pruned whenever the list is walked backwards.
    /// </summary>
    private List<MapLineRender> LineList = new List<MapLineRender>();

    //战斗表现特效
    Dictionary<string, Dictionary<int, GameObject>> FightEffectDic = new Dictionary<string, Dictionary<int, GameObject>>();
    /// <summary>
    /// Food effect per tile key. ClearFoodEffect deactivates the object and moves it to
    /// FoodEffectList.
    /// </summary>
    public Dictionary<int, GameObject> FoodEffectDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Pool of inactive food effects. CreatFoodEffectObj reactivates entry 0 before it would load a
    /// new one.
    /// </summary>
    List<GameObject> FoodEffectList = new List<GameObject>();
    //当前季节特效
    private GameObject NowSeasonEffect;
    //保存时间
    private float keepSeasonEquipTime = 10f;

    //遍历鸟
    private GameObject brid;
    //遍历云1
    private GameObject cloud1;
    //遍历云2
    private GameObject cloud2;
    //云1基础颜色
    private Dictionary<string, Color> cloud1BaseColor = new Dictionary<string, Color>();
    //云2基础颜色
    private Dictionary<string, Color> cloud2BaseColor = new Dictionary<string, Color>();

	/// <summary>
	/// 刷新频率
	/// </summary>
    private float keepTime = 1f;

    /// <summary>
    /// 资源点旗子
    /// </summary>
    private Dictionary<int, GameObject> collectFlagDir = new Dictionary<int, GameObject>();
    /// <summary>
    /// Flag pool keyed by type string, so a pooled flag is reused only for the same Mine, Friend or
    /// Enemy type.
    /// </summary>
    private Dictionary<string, List<GameObject>> collectFlagPoolList = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// 怪物标记
    /// </summary>
    private Dictionary<int, GameObject> monsterMarkDir = new Dictionary<int, GameObject>();

    /// <summary>
    /// 建造范围特效
    /// </summary> 
    //对应用地块的点对应的施工范围（key值为Mapview的key值，value为建筑地块点）
    private Dictionary<int, Dictionary<int, List<SpriteRenderer>>> mapBuildingAreaDic = new Dictionary<int, Dictionary<int, List<SpriteRenderer>>>();
    /// <summary>
    /// Pool of range SpriteRenderers. Both ClearBuildingArea overloads move renderers here under
    /// the cache group.
    /// </summary>
    private List<SpriteRenderer> mapBuildingAreaList = new List<SpriteRenderer>();
    //施工范围特效父物体(key值为buildingpoint建筑地块点)
    private Dictionary<int, GameObject> mapBuildingAreaParent = new Dictionary<int, GameObject>();
    const string mapBuildingAreaSpritFloderPath = "Textures/mapTiles/BuildingArea/BuildingArea";
    /// <summary>
    /// The range sprites and material count as loaded only when both this field and
    /// mapBuildingAreaSpriteMatCache are set. While either one is null, GetBuildingAreaSprite loads
    /// both assets again.
    /// </summary>
    private FrameWork.FResourceRef mapBuildingAreaSpriteRGBCache;
    /// <summary>
    /// Range sprites keyed by sprite name. mapBuildingAreaMat holds the same material under every
    /// one of those names.
    /// </summary>
    private Dictionary<string, Sprite> mapBuildingAreaSprite = new Dictionary<string, Sprite>();
    const string mapBuildingAreaSpritFloderMatPath = "Textures/mapTiles/BuildingArea/MapViewMat";
    private FrameWork.FResourceRef mapBuildingAreaSpriteMatCache;
    private Dictionary<string, Material> mapBuildingAreaMat = new Dictionary<string, Material>();

    /// <summary>
    /// 军备库攻击点特效（分离出来，不用传递建筑地块）
    /// </summary>
    //对应用地块的点对应的施工范围（key值为Mapview的key值，value为建筑地块点）
    private Dictionary<int, SpriteRenderer> SocArmamentAtkPointDic = new Dictionary<int, SpriteRenderer>();

    /// <summary>
    /// 区域塔光圈
    /// </summary>
    //对应用地块的按区域塔点对应的施工范围（key值为Mapview的key值，value为建筑地块点）
    private Dictionary<int, GameObject> townTowerEffectDir = new Dictionary<int, GameObject>();
    /// <summary>
    /// Pool for tower rings that ClearTownTowerEffect hands back.
    /// </summary>
    private List<GameObject> townTowerEffectList = new List<GameObject>();

    /// <summary>
    /// 主炸建筑特效
    /// </summary>
    private Dictionary<int, GameObject> mapBuildingBuildEffectDir = new Dictionary<int, GameObject>();
    /// <summary>
    /// Pool for building-construction effects that ClearMapBuildingBuildEffect hands back.
    /// </summary>
    private List<GameObject> mapBuildingBuildEffectList = new List<GameObject>();

    /// <summary>
    /// 地块类型关系（1=绿色=资源地，2=红色=敌人（包括野怪），3=蓝色=世界联盟城市，4=玩家目标区域）
    /// </summary>
    private Dictionary<int, SpriteRenderer> mapTileArea = new Dictionary<int, SpriteRenderer>();
    /// <summary>
    /// Pool for tile-type markers that ClearMapTileArea hands back.
    /// </summary>
    private List<SpriteRenderer> mapTileAreaList = new List<SpriteRenderer>();
    //夜景晚灯特效
    private Dictionary<int, GameObject> NightLightDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Pool of night light objects. A reused object keeps its SpriteRenderer, and CreateNightLight
    /// only assigns it a new sprite and material.
    /// </summary>
    private List<GameObject> NightLightCacheList = new List<GameObject>();
    const string mapNightSpritFloderPath = "Textures/mapTiles/MapNightLight_RGB";
    /// <summary>
    /// Loaded-state markers for the night sprites and material. GetNightSprite loads again while
    /// either this field or mapNightSpriteMatCache is null.
    /// </summary>
    private FrameWork.FResourceRef mapNightSpriteRGBCache;
    private Dictionary<string, Sprite> mapNightSprite = new Dictionary<string, Sprite>();
    const string mapNightSpritFloderMatPath = "Textures/mapTiles/MapNightLight_Mat";
    private FrameWork.FResourceRef mapNightSpriteMatCache;
    private Dictionary<string, Material> mapNightMat = new Dictionary<string, Material>();

    //夜景反白特效
    const string mapFogPath = "Textures/mapTiles/FogSprite";

    /// <summary>
    /// Material path that GetFogSprite loads after the sprites under mapFogPath.
    /// </summary>
    const string _defaultMatPath = "Textures/mapTiles/SpritesDefaultMat";

    /// <summary>
    /// Together with defaultMatCache, marks the fog sprite and material as loaded for GetFogSprite.
    /// </summary>
    private FrameWork.FResourceRef mapFogCache;
    /// <summary>
    /// Fog renderer per tile key. ShowPointFog fills it, and HidePointFog empties it into
    /// fogSpriteList.
    /// </summary>
    private Dictionary<int, SpriteRenderer> fogDic = new Dictionary<int, SpriteRenderer>();
    private List<SpriteRenderer> fogSpriteList = new List<SpriteRenderer>();
    /// <summary>
    /// GetFogSprite keeps the last sprite found under mapFogPath here, and every fog tile uses this
    /// one sprite.
    /// </summary>
    private Sprite mapFogSprite;
    private FrameWork.FResourceRef defaultMatCache;
    private Material defaultSpriteMat;

    #region 母类逻辑

    /// <summary>
    /// Reads both line limits as strings from the global definitions and converts them with
    /// Str2Int. The constructor is private, so instances come only through Inst.
    /// </summary>
    private MapEffectManage()
    {
        maxLineCount = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapArmyShowCount));
        mapLineMaxDistanceOutScreen = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapArmyShowDis));
    }

    ~MapEffectManage()
    {
    }

    /// <summary>
    /// 初始化特效挂载
    /// </summary>
    public void InitEffectGroupPiont(MapTileView _mapView)
    {
        // Every group below is created as a child of effectGroup with worldPositionStays false, so
        // each one starts at the group's local origin. Calling this again builds a second set of
        // groups, and the fields then point at the new set.
        mapView = _mapView;

        cachePoolGroup = new GameObject("cachePool#").transform;
        cachePoolGroup.SetParent(mapView.effectGroup, false);
        cachePoolGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;
        // Deactivated straight after creation, so everything later reparented under it is hidden.
        cachePoolGroup.gameObject.SetActive(false);

        monsterGroup = new GameObject("monsters#").transform;
        monsterGroup.SetParent(mapView.effectGroup, false);
        monsterGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

        spyGroup = new GameObject("spy#").transform;
        spyGroup.SetParent(mapView.effectGroup, false);
        spyGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

        protectGroup = new GameObject("protect#").transform;
        protectGroup.SetParent(mapView.effectGroup, false);
        protectGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

        skinGroup = new GameObject("CitySkin#").transform;
        skinGroup.SetParent(mapView.effectGroup, false);
        skinGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

        mapLineGroup = new GameObject("mapLine#").transform;
        mapLineGroup.SetParent(mapView.effectGroup, false);
        mapLineGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

        fightGroup = new GameObject("fightGroup#").transform;
        fightGroup.SetParent(mapView.effectGroup, false);
        fightGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;

        ResCollectFlag = new GameObject("ResCollectFlag#").transform;
        ResCollectFlag.SetParent(mapView.effectGroup, false);
        ResCollectFlag.gameObject.layer = mapView.effectGroup.gameObject.layer;

        buildingAreaGroup = new GameObject("BuildingAreaGroup#").transform;
        buildingAreaGroup.SetParent(mapView.effectGroup, false);
        // From here on, several groups take the layer of mapView's own GameObject instead of
        // effectGroup's. The night light and fog groups go back to effectGroup's layer.
        buildingAreaGroup.gameObject.layer = mapView.gameObject.layer;
        socBuildingAreaGroup = new GameObject("SocBuildingAreaGroup#").transform;
        socBuildingAreaGroup.SetParent(mapView.effectGroup, false);
        socBuildingAreaGroup.gameObject.layer = mapView.gameObject.layer;

        townTowerEffectGroup = new GameObject("TownTowerEffectGroup#").transform;
        townTowerEffectGroup.SetParent(mapView.effectGroup, false);
        townTowerEffectGroup.gameObject.layer = mapView.gameObject.layer;

        mapBuildingBuildingEffect = new GameObject("MapBuildingBuildEffectGroup#").transform;
        mapBuildingBuildingEffect.SetParent(mapView.effectGroup, false);
        mapBuildingBuildingEffect.gameObject.layer = mapView.gameObject.layer;

        mapTileAreaGroup = new GameObject("mapTileAreaGroup#").transform;
        mapTileAreaGroup.SetParent(mapView.effectGroup, false);
        mapTileAreaGroup.gameObject.layer = mapView.gameObject.layer;

        mapNightLightGroup = new GameObject("mapNightLightGroup#").transform;
        mapNightLightGroup.SetParent(mapView.effectGroup, false);
        mapNightLightGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;
        mapFogGroup = new GameObject("mapFogGroup#").transform;
        mapFogGroup.SetParent(mapView.effectGroup, false);
        mapFogGroup.gameObject.layer = mapView.effectGroup.gameObject.layer;
    }

    #endregion

    #region 侦查

    /// <summary>
    /// 侦查显示
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void ShowSpyEffect(int u, int v)
    {
        // Nothing is pooled or tracked for reconnaissance, so each call loads and shows a fresh
        // copy.
        CreateSpyEffect(u, v);
    }

    private void CreateSpyEffect(int u, int v)
    {
        // The loaded instance is destroyed instead of shown if the view is gone, if the tile left
        // the view area, or if no live tile exists by the time the load arrives.
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(ZhengChaEffectPath, (res) =>
        { 
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;
            if (res == null)
            {
                return;
            }

            if (this == null || mapView == null || mapView.IsOutArea(u, v))
            {
                UnityEngine.Object.Destroy(((res as FrameWork.FResourceRefKeeper)).gameObject);
                return;
            }

            TileDataInfo data = mapView.GetLiveTile(u, v, true);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            objec.name = string.Format("spy{0}_{1}", u, v);
            objec.gameObject.transform.SetParent(spyGroup);
            // Placed at the world position of the live tile's child named tile#, not at the tile
            // root.
            objec.gameObject.transform.position = data.transform.Find("tile#").position;
            objec.gameObject.transform.localScale = Vector3.one * 0.008f;
            // Unity's delayed Destroy removes it after five seconds. No dictionary holds it, so
            // overlapping calls on one tile each show their own copy.
            GameObject.Destroy(objec.gameObject, 5f);
        });
    }

    /// <summary>
    /// 创建保护罩
    /// </summary>
    /// <param name="_data"></param>
    public void CreateProtect(MapTileData _data)
    {

        int key = MapUtils.UVToInt(_data.u, _data.v);
        Vector3 pos = new Vector3(0, 60, 0);
        if (_data is MapTileTownData)
        {
            // Height offset for the shield's child 0 is 60 by default. For town data it is 100
            // when Config.type is 3 and 20 for any other town type.
            pos = new Vector3(0, (((_data as MapTileTownData).Config.type == 3) ? 100 : 20), 0);
        }

        //这个判断很重要，由于可能在cs网址1秒多到正在update, updatePieceView中二次调用这里
        if (!ProtectDir.ContainsKey(key))
        {
            // Reserve the key before any asynchronous work, so a second call during the load hits
            // the outer guard and returns.
            ProtectDir.Add(key, null);

            if (ProtectList.Count > 0)
            {
                TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                if (data == null)
                {
                    return;
                }
                GameObject objec = ProtectList[0];
                objec.name = key.ToString();
                objec.gameObject.transform.SetParent(protectGroup);
                objec.gameObject.layer = protectGroup.gameObject.layer;
                // Set 10 units along Vector3.back from tile# at scale 0.01. The loaded path below
                // uses the same placement.
                objec.gameObject.transform.position = data.transform.Find("tile#").position + Vector3.back * 10;
                objec.gameObject.transform.localScale = Vector3.one * 0.01f;
                objec.gameObject.transform.GetChild(0).localPosition = pos;
                ProtectDir[key] = objec.gameObject;
                ProtectList.RemoveAt(0);
            }
            else
            {
                YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(ProtectEffectPath, (res) =>
                {
                    FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

                    if (res == null)
                    {
                        return;
                    }

                    if (this == null || mapView == null)
                    {
                        UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                        return;
                    }

                    // A tile that left the view area while loading frees its reservation, so a
                    // later CreateProtect can try again.
                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        ProtectDir.Remove(key);
                        UnityEngine.Object.Destroy(objec.gameObject);
                        return;
                    }

                    TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                    if (data == null)
                    {
                        ProtectDir.Remove(key);
                        GameObject.Destroy(objec.gameObject);
                        return;
                    }

                    //这个判断很重要，因为fight和missile等回调时，，wall可能已经被clear掉
                    if (!ProtectDir.ContainsKey(key))
                    {
                        GameObject.Destroy(objec.gameObject);
                        return;
                    }

                    // Another path may have filled the slot while this load was pending. That
                    // object is destroyed, so the key holds only the newest shield.
                    if (ProtectDir[key] != null)
                    {
                        GameObject.Destroy(ProtectDir[key]);
                    }
                    objec.name = key.ToString();
                    objec.gameObject.transform.SetParent(protectGroup);
                    objec.gameObject.layer = protectGroup.gameObject.layer;
                    objec.gameObject.transform.position = data.transform.Find("tile#").position + Vector3.back * 10;
                    objec.gameObject.transform.localScale = Vector3.one * 0.01f;
                    objec.gameObject.transform.GetChild(0).localPosition = pos;
                    ProtectDir[key] = objec.gameObject;
                });
            }
        }
    }

    /// <summary>
    /// 销毁保护罩
    /// </summary>
    /// <param name="key"></param>
    public void ClearProtect(int key)
    {
        // A real object goes to ProtectList under the hidden cache group. A null value, meaning a
        // load is still pending, is just removed, and the pending callback then sees the missing
        // key and discards its result.
        if (ProtectDir.ContainsKey(key))
        {
            if (ProtectDir[key] != null)
            {
                ProtectDir[key].transform.SetParent(cachePoolGroup);
                ProtectList.Add(ProtectDir[key]);
            }
            ProtectDir.Remove(key);
        }
    }

    public void ClearAllProtect()
    {
        // Keys are copied first because ClearProtect removes entries from ProtectDir while the
        // loop runs.
        List<int> keys = new List<int>(ProtectDir.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            ClearProtect(keys[i]);
        }
    }

    #endregion 侦查

    #region 城市皮肤

    public void CheckAndCreateCitySkin(MapTileData temp)
    {
        // Skins apply only to role_show tiles with owner info and a non-default skin. In every
        // other case the method returns and leaves any existing skin in place.
        if (temp.Type != MapInfoType.role_show)
        {
            return;
        }
        MapTileRoleData _data = temp as MapTileRoleData;
        if (_data.OtherplayerInfo == null)
        {
            return;
        }
        if (_data.OtherplayerInfo.MpaCitySkinConfig.IsDefaultSkin)
        {
            return;
        }
        GetCitySkinSeasonSprite(_data.OtherplayerInfo.MpaCitySkinConfig, delegate (Sprite _sprite)
        { CreateCitySkinEffect(_data, _sprite); });
    }

    public void GetCitySkinSeasonSprite(ResSkinConfig _config, CallBack<Sprite> _callback)
    {

        SeasonConfig seasonConfig = SeasonModel.Instance.GetCurSeasonConfig();

        // The config value holds entries separated by '|', each written as seasonId+textureName,
        // and the first entry whose id equals the current season id wins. Example: value 1+a|2+b
        // in season 2 gives texturePath b.
        string[] ss = _config.value.Split('|');
        string texturePath = "";
        for (int i = 0; i < ss.Length; i++)
        {
            string[] _ss = ss[i].Split('+');
            if (GameUtils.Str2Long(_ss[0]) == seasonConfig.id)
            {
                texturePath = _ss[1];
                break;
            }
        }


        // No entry for the current season logs a warning, and the callback never runs.
        if (string.IsNullOrEmpty(texturePath))
        {
            YoukiaCore.Log.Warning("SkinConfig value Error：" + _config.value);
            return;
        }

        if (!citySkinSpritCache.ContainsKey(texturePath))
        {
            // Loads every sprite under the skin folder followed by the texture name. The callback
            // runs only after the load completes.
            YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadAllSprites((citySkinSpriteFloderPath + texturePath)
            , (Sprite[] sp, object[] refs2) =>
            {
                // The ref is stored only when refs2 is present. A load that returns no refs leaves
                // the path uncached, so the next call loads again.
                if (refs2 != null && !citySkinSpritCache.ContainsKey(texturePath))
                {
                    citySkinSpritCache.Add(texturePath, refs2[0] as FrameWork.FResourceRef);
                }
                // Each sprite overwrites the same key, so the last sprite in the array is the one
                // handed to the callback.
                for (int i = 0; i < sp.Length; i++)
                {
                    citySkinSprite[texturePath] = sp[i];
                }
                _callback(citySkinSprite[texturePath]);
            });
        }
        else
        {
            // Cache hit: the callback runs synchronously, before this method returns.
            _callback(citySkinSprite[texturePath]);
        }

    }

    /// <summary>
    /// 根据季节刷新城市皮肤
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="_texture"></param>
    private void CreateCitySkinEffect(MapTileRoleData _data, Sprite _texture)
    {
        int key = MapUtils.UVToInt(_data.u, _data.v);

        //城市内单元的偏移值
        Vector3 pos = new Vector3(0, -10, 0);

        //这个判断很重要
        long _skinLongid = _data.OtherplayerInfo.MpaCitySkinConfig.id;
        string _idstr = _skinLongid.ToString();
        // Work is needed only when the tile has no entry, has a null entry, or shows an object
        // named for a different skin id. A matching name means the right skin is already shown,
        // and the call does nothing.
        if (!citySkinDir.ContainsKey(key) || citySkinDir[key] == null || citySkinDir[key].name != _idstr)
        {
            if (!citySkinDir.ContainsKey(key))
            {
                citySkinDir.Add(key, null);
            }
            else
            {
                // A different skin is showing, so it goes back to the pool. The indexer assignment
                // then leaves a null reservation under key whether or not that clear removed it.
                ClearCitySkinEffect(_data.GetPosInt);
                citySkinDir[key] = null;
            }

            // Pool entries are named by skin id, so this finds only a cached object of the same
            // skin.
            GameObject findRes = citySkinList.Find(v => v.name == _idstr);

            if (findRes != null)
            {
                TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                if (data == null)
                {
                    return;
                }

                findRes.name = _idstr;
                findRes.gameObject.transform.SetParent(skinGroup);
                findRes.gameObject.layer = skinGroup.gameObject.layer;
                findRes.gameObject.transform.position = data.transform.Find("tile#").position;
                findRes.gameObject.transform.localScale = Vector3.one * 0.01f;
                findRes.gameObject.transform.GetChild(0).localPosition = pos;
                // The skin sprite is tinted with the PlayerCity night colour on night maps and
                // with white by day.
                var _changeColor = Color.white;
                if (MapModel.Inst.IsNightMap)
                {
                    _changeColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.PlayerCity);
                }
                // The season sprite goes onto the SpriteRenderer found at effect/plane_3a under
                // the skin object.
                SpriteRenderer _sprite = findRes.transform.Find("effect/plane_3a").GetComponent<SpriteRenderer>();
                _sprite.sprite = _texture;
                _sprite.color = _changeColor;

                citySkinDir[key] = findRes.gameObject;
                citySkinList.Remove(findRes);
                return;
            }

            //城市皮肤
            string effectPath = _data.OtherplayerInfo.MpaCitySkinConfig.path[0];
            YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(effectPath, (res) =>
            {
                FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

                if (res == null)
                {
                    return;
                }


                if (this == null || mapView == null)
                {
                    UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }


                // If the tile left the view area during the load, the reservation is freed and the
                // instance discarded.
                if (mapView.IsOutArea(_data.u, _data.v))
                {
                    citySkinDir.Remove(key);
                    UnityEngine.Object.Destroy(objec.gameObject);
                    return;
                }

                TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                if (data == null)
                {
                    citySkinDir.Remove(key);
                    GameObject.Destroy(objec.gameObject);
                    return;
                }

                //这个判断很重要，可能werror过程数据有更新
                if (!citySkinDir.ContainsKey(key))
                {
                    UnityEngine.Object.Destroy(objec.gameObject);
                    return;
                }

                // Anything placed in the slot while loading is destroyed, so only this instance
                // stays.
                if (citySkinDir[key] != null)
                {
                    GameObject.Destroy(citySkinDir[key]);
                }

                objec.name = _idstr;
                objec.gameObject.transform.SetParent(skinGroup);
                objec.gameObject.layer = skinGroup.gameObject.layer;
                objec.transform.position = data.transform.Find("tile#").position;
                objec.transform.localScale = UnityEngine.Vector3.one * 0.01f;
                objec.transform.GetChild(0).localPosition = pos;

                var _changeColor = Color.white;
                if (MapModel.Inst.IsNightMap)
                {
                    _changeColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.PlayerCity);
                }
                SpriteRenderer _sprite = objec.transform.Find("effect/plane_3a").GetComponent<SpriteRenderer>();
                _sprite.sprite = _texture;
                _sprite.color = _changeColor;

                citySkinDir[key] = objec.gameObject;
            });
        }
    }

    /// <summary>
    /// 销毁城市皮肤
    /// </summary>
    /// <param name="key"></param>
    public void ClearCitySkinEffect(int key)
    {

        // Same pooling pattern as ClearProtect: a real object moves under the cache group into
        // citySkinList keeping its skin-id name, and the key is removed.
        if (citySkinDir.ContainsKey(key))
        {
            if (citySkinDir[key] != null)
            {
                citySkinDir[key].transform.SetParent(cachePoolGroup);
                citySkinList.Add(citySkinDir[key]);
            }
            citySkinDir.Remove(key);
        }
    }

    public void ClearAllCitySkinEffect(int key)
    {
        // Keys are copied so entries can be removed while the loop runs.
        List<int> keys = new List<int>(citySkinDir.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            ClearCitySkinEffect(keys[i]);
        }
    }

    #endregion 城市皮肤

    #region 刷新怪物

    /// <summary>
    /// 创建怪物
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void CreateMonster(int u, int v)
    {
        int key = MapUtils.UVToInt(u, v);

        if (!monsterDir.ContainsKey(key))
        {
            //这个判断很重要，由于可能在cs网址1秒多到正在wall, updatePieceView中二次MonsterManange.CreateMonster(u, v)
            MapTileData tileData = MapModel.Inst.GetMapTileData(key, true);
            // Only tiles whose data is MapTileMonsterData or MapTileMonster2Data get a monster.
            // Missing or other data returns before the key is reserved, so a later call can still
            // succeed.
            if (tileData == null)
            {
                return;
            }
            MapMonsterConfig mapMonsterConfig = null;
            if (tileData is MapTileMonsterData)
            {
                mapMonsterConfig = (tileData as MapTileMonsterData).Config;
            }
            else if (tileData is MapTileMonster2Data)
            {
                mapMonsterConfig = (tileData as MapTileMonster2Data).Config;
            }
            else
            {
                return;
            }
            // Reservation that blocks repeat calls until the pooled or loaded object fills it.
            monsterDir.Add(key, null);

            if (monsterPool.Count > 0)
            {
                TileDataInfo data = mapView.GetLiveTile(u, v, true);
                GameObject objec = monsterPool[0];
                objec.name = key.ToString();
                objec.gameObject.transform.SetParent(monsterGroup);
                // Placed by local position under monsterGroup: the tile's localPosition raised by
                // 0.2 along up.
                objec.gameObject.transform.localPosition = data.transform.localPosition + Vector3.up * 0.2f;

                SimpleSpritePlayer so = objec.transform.Find("Root").GetComponent<SimpleSpritePlayer>();
                // A pooled object restarts through Play with the config's animName in Loop mode at
                // a fixed 7 FPS.
                so.ClipWrapMode = WrapMode.Once;
                so.FPS = 7;
                so.Play(mapMonsterConfig.animName, WrapMode.Loop, false);
                monsterDir[key] = objec.gameObject;
                monsterPool.RemoveAt(0);

                SpriteRenderer _sprite = objec.transform.Find("Root").GetComponent<SpriteRenderer>();
                // White by day. At night the MapMonster level colour, matching what
                // UpdateMonsterColorWithDayAndNight applies later.
                var _changeColor = Color.white;
                if (MapModel.Inst.IsNightMap)
                {
                    _changeColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.MapMonster);
                }
                _sprite.color = _changeColor;
                return;
            }
            else
            {
                YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(mapMonsterConfig.modelPath, (res) =>
                {
                    FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;
                    if (res == null)
                    {
                        return;
                    }

                    //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                    if (this == null)
                    {
                        UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                        return;
                    }

                    //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                    if (mapView == null)
                    {
                        UnityEngine.Object.Destroy((objec).gameObject);
                        return;
                    }


                    // A tile that left the view area during the load frees its reservation and
                    // discards the instance.
                    if (mapView.IsOutArea(u, v))
                    {
                        monsterDir.Remove(key);
                        UnityEngine.Object.Destroy((objec).gameObject);
                        return;
                    }


                    TileDataInfo data = mapView.GetLiveTile(u, v, true);
                    if (data == null)
                    {
                        monsterDir.Remove(key);
                        GameObject.Destroy((objec).gameObject);
                        return;
                    }

                    //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                    if (!monsterDir.ContainsKey(key))
                    {
                        UnityEngine.Object.Destroy((objec).gameObject);
                        return;
                    }

                    objec.name = key.ToString();
                    objec.gameObject.transform.SetParent(monsterGroup);
                    objec.gameObject.transform.localPosition = data.transform.localPosition + Vector3.up * 0.2f;
                    objec.gameObject.transform.localScale = Vector3.one;

                    SimpleSpritePlayer so = objec.transform.Find("Root").GetComponent<SimpleSpritePlayer>();
                    // A fresh instance gets its animation name, FPS and wrap mode set on the
                    // player instead of a Play call, and its sorting order reset to 0.
                    so.AnimName = mapMonsterConfig.animName;
                    so.FPS = 7;
                    so.ClipWrapMode = WrapMode.Once;
                    monsterDir[key] = objec.gameObject;

                    SpriteRenderer _sprite = so.GetComponent<SpriteRenderer>();
                    _sprite.sortingOrder = 0;
                    var _changeColor = Color.white;
                    if (MapModel.Inst.IsNightMap)
                    {
                        _changeColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.MapMonster);
                    }
                    _sprite.color = _changeColor;
                });
            }
        }
    }

    /// <summary>
    /// 销毁怪物
    /// </summary>
    /// <param name="key"></param>
    public void ClearPosMonster(int key)
    {

        // The monster object is pooled under the cache group, and the key is removed either way. A
        // pending load for that key then discards its result.
        if (monsterDir.ContainsKey(key))
        {
            if (monsterDir[key] != null)
            {
                monsterDir[key].transform.SetParent(cachePoolGroup);
                monsterPool.Add(monsterDir[key]);
            }
            monsterDir.Remove(key);
        }
    }

    public void UpdateMonsterColor(Color _color)
    {
        // Keys are copied first. Entries still reserved by a pending load hold null and are
        // skipped, and those take the current tint themselves when their load lands.
        List<int> keys = new List<int>(monsterDir.Keys);
        for (int i = 0; i < monsterDir.Count; i++)
        {
            int key = keys[i];
            if (monsterDir[key] == null)
            {
                continue;
            }
            SpriteRenderer _sprite = monsterDir[key].transform.Find("Root").GetComponent<SpriteRenderer>();
            _sprite.color = _color;
        }
    }

    public void UpdateMonsterColorWithDayAndNight()
    {
        // White by day. On night maps, the MapMonster level colour from DayAndNightModel.
        Color _color = Color.white;
        if (MapModel.Inst.IsNightMap)
        {
            _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.MapMonster);
        }
        UpdateMonsterColor(_color);
    }
    #endregion

    #region Map Line线条管理

    public void UpdateMapLine(MapArmyData _data)
    {
        // Marches whose endTime is earlier than the current second are ignored. Example: endTime
        // 1000 at second 1001 returns here, while at second 1000 the march is still processed.
        if (_data.endTime < YoukiaCore.TimeKit.GetSecondTime())
        {
            return;
        }
        MapLineRender _lineTemp = null;
        // Walks backwards so RemoveAt on destroyed entries skips nothing. A line whose Data equals
        // the new data is updated in place, and the method ends there.
        for (int i = LineList.Count - 1; i >= 0; --i)
        {
            _lineTemp = LineList[i];
            if (_lineTemp == null)
            {
                LineList.RemoveAt(i);
            }
            else if (_lineTemp.Data.Equals(_data))
            {
                // If the army's state changed while its function menu is open, the menu is hidden
                // before the line takes the new data.
                if (_lineTemp.Data.State != _data.State && MapFuncMenuManage.Inst.IsOpenArmyFuncMenu(LineList[i].Data))
                {
                    MapFuncMenuManage.Inst.HideFuncMenu();
                }
                LineList[i].SetData(mapView, _data, null, MapFuncMenuManage.Inst.IsOpenArmyFuncMenu);
                var animDirection = LineList[i].GetAnimDirection();
                // Listeners receive the new data and the line's current animation direction
                // through UpdateMapArmyData.
                Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.UpdateMapArmyData, _data, animDirection);
                return;
            }
        }


        if (!_data.IsMineArmy)
        {
            // Other players' lines respect the cap, counting pending loads too. Example:
            // maxLineCount 30 with 28 lines shown and 2 loads pending gives 30, so a new foreign
            // line is dropped unless IsArmyEndForMe.
            int _numline = m_currentLineCount + LineList.Count;
            if (_numline >= maxLineCount && !_data.IsArmyEndForMe)
            {
                return;
            }
        }

        // Claims a slot for the pending load. The callback gives it back.
        m_currentLineCount++;

        YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool(ArmyLinePath, delegate (GameObject cloneItem)
        {
            // Released first, so every exit from the callback gives the slot back.
            m_currentLineCount--;

            if (mapView == null)
            {
                GameObject.Destroy(cloneItem);
                return;
            }

            // Another call for the same army may have finished while this load was pending. The
            // later clone is destroyed, so each army keeps exactly one line.
            MapLineRender _temp = LineList.Find((_lineTemp) => (_lineTemp == null ? false : _lineTemp.Data.Equals(_data)));
            if (_temp != null)
            {
                GameObject.Destroy(cloneItem);
                return;
            }

            cloneItem.transform.SetParent(mapLineGroup);
            cloneItem.gameObject.layer = mapLineGroup.gameObject.layer;
            cloneItem.SetActive(true);

            // MapLineRender is added at runtime and given the view, the data and the menu-open
            // check used to keep the menu in step.
            MapLineRender armyRender = cloneItem.AddComponent<MapLineRender>();
            armyRender.SetData(mapView, _data, null, MapFuncMenuManage.Inst.IsOpenArmyFuncMenu);
            LineList.Add(armyRender);
        });
    }

    public void RemoveMapLine(MapArmyData _data)
    {
        // Destroys the first line whose Data equals the argument, pruning destroyed entries it
        // meets on the way, and stops at that match.
        for (int i = LineList.Count - 1; i >= 0; --i)
        {
            if (LineList[i] == null)
            {
                LineList.RemoveAt(i);
            }
            else if (LineList[i].Data.Equals(_data))
            {
                GameObject.Destroy(LineList[i].gameObject);
                LineList.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// 取景框外的部队线条，应该为我的行军时才回调？
    /// </summary>
    /// <param name="lookPiont"></param>
    public void RemoveMapLineForLastPos(Vector2 lookPiont)
    {
        for (int i = LineList.Count - 1; i >= 0; --i)
        {
            if (LineList[i] == null)
            {
                LineList.RemoveAt(i);
                continue;
            }

            MapArmyData _data = LineList[i].Data;
            // The player's own army lines and own spy lines are always kept, whatever their
            // distance.
            if (!_data.IsMineArmy && !_data.IsMineSpyArmy)
            {
                // PointToSegDist measures from the look point to the start–end segment, and the
                // floored value is compared. Example: with a limit of 20, a distance of 20.9
                // floors to 20 and stays, while 21.0 is removed.
                double distance = GameUtils.PointToSegDist(lookPiont, _data.startPos, _data.endPos);
                int max_dis = Mathf.FloorToInt((float)distance);
                if (max_dis > this.mapLineMaxDistanceOutScreen)
                {
                    GameObject.Destroy(LineList[i].gameObject);
                    LineList.RemoveAt(i);
                }
            }
        }
    }


    #endregion

    #region 特效播放||其他

    public void OnClickArmy(MapArmyData _data)
    {
        // Toggle: a click on the army whose menu is open hides that menu, and any other click
        // opens the menu for this army.
        if (MapFuncMenuManage.Inst.IsOpenArmyFuncMenu(_data))
        {
            MapFuncMenuManage.Inst.HideFuncMenu();
        }
        else
        {
            MapFuncMenuManage.Inst.ShowFuncMenu(_data);
        }
    }

    public void RefreshLinesColor(string uid)
    {
        for (int i = 0; i < LineList.Count; i++)
        {
            if (LineList[i] == null)
            {
                continue;
            }
            if (PlayerModel.Inst.Uid != uid)
            {
                if (LineList[i].Data.userUid == uid)
                {
                }
            }
        }
    }

    //更新季节对应皮肤 线条方向
    public void RefreshAllLines()
    {
        // Sends UpdateMapArmyData again for every live line, so listeners can redraw with each
        // line's current animation direction, for example after a season change.
        for (int i = 0; i < LineList.Count; i++)
        {
            if (LineList[i] == null)
            {
                continue;
            }
            var animDirection = LineList[i].GetAnimDirection();
            Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.UpdateMapArmyData, LineList[i].Data, animDirection);
        }
    }

    /// <summary>
    /// 战斗表现(touch、打野、兵营)
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void CreateFightEffect1(int u, int v, float keepTime = 2f)
    {
        // Goes through CreateEffect, so it shares CreateEffect's per-path slot and a tile cannot
        // show two TileFightEffectPath effects at once.
        CreateEffect(TileFightEffectPath, u, v, keepTime);
    }

    public void CreateFoodEffect(int u,int v)
    {
        // Uses the same asset as the tile fight effect but goes through the untimed food
        // bookkeeping, so it stays until ClearFoodEffect.
        CreatFoodEffectObj(TileFightEffectPath, u, v);
    }

    public void ClearFoodEffect(int u, int v)
    {
        // Packs u and v into a key and clears through the int overload.
        int key = MapUtils.UVToInt(new Vector2(u, v));
        ClearFoodEffect(key);
    }

    /// <summary>
    /// 战斗表现(水晶赛场，监狱)
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void CreateFightEffect3(int u, int v, float keepTime = 2f)
    {
        // The asset path comes from the role station config's BuildingEffect and also names the
        // FightEffectDic bucket.
        string effect = MapRoleStationModel.Instance.MapRoleStationConfig.BuildingEffect;
        if (!FightEffectDic.ContainsKey(effect))
        {
            FightEffectDic.Add(effect, new Dictionary<int, GameObject>());
        }

        int key = MapUtils.UVToInt(new Vector2(u, v));
        // One effect per path per tile. A key that is already present, even as a pending null,
        // ends the call.
        if (FightEffectDic[effect].ContainsKey(key))
        {
            return;
        }
        FightEffectDic[effect].Add(key, null);

        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(effect, (res) =>
        {
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

            if (res == null)
            {
                return;
            }
            //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }


            // Out-of-area and missing-tile results are destroyed at once. This keeps the effect
            // from appearing on tiles that are no longer shown.
            if (mapView.IsOutArea(u, v))
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            TileDataInfo data = mapView.GetLiveTile(u, v, true);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            objec.name = string.Format("Tile:{0}_{1}", u, v);
            objec.gameObject.transform.SetParent(fightGroup);
            byte _tileDataByte = mapView.GetDataForUV(u, v, true);

            Transform _transform = data.transform;
            // Player city tiles anchor the effect at their tile# child. Other tiles use the tile
            // root.
            if (TileMapData.IsPlayerCity(_tileDataByte))
            {
                _transform = _transform.Find("tile#");
            }

            objec.gameObject.transform.position = _transform.position;

            // Placed on the anchor with no offset at scale 0.01, unlike CreateEffect's half-unit
            // drop at unit scale.
            objec.gameObject.transform.localScale = Vector3.one * 0.01f;
            FightEffectDic[effect][key] = objec.gameObject;
            // After keepTime seconds the timer destroys the effect and frees the key. If the
            // object was already destroyed, Unity's null check makes the timer skip both steps.
            YoukiaCore.TimerManager.AddTimer(keepTime, () =>
            {
                if (objec == null)
                {
                    return;
                }
                GameObject.Destroy(objec.gameObject);
                FightEffectDic[effect].Remove(key);
            });
        });
    }

    /// <summary>
    /// 创建特效
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void CreateEffect(string effect, int u, int v, float keepTime = 2f)
    {
        // Generic timed effect. FightEffectDic holds one bucket per asset path, and each bucket
        // holds at most one entry per tile key.
        if (!FightEffectDic.ContainsKey(effect))
        {
            FightEffectDic.Add(effect, new Dictionary<int, GameObject>());
        }

        int key = MapUtils.UVToInt(new Vector2(u, v));
        if (FightEffectDic[effect].ContainsKey(key))
        {
            return;
        }
        FightEffectDic[effect].Add(key, null);

        // The key stays reserved with null while loading, so repeated calls for the same path and
        // tile return at the ContainsKey check.
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(effect, (res) =>
        {
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

            if (res == null)
            {
                return;
            }
            //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }

            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            if (mapView.IsOutArea(u, v))
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            TileDataInfo data = mapView.GetLiveTile(u, v, true);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            objec.name = string.Format("Tile:{0}_{1}", u, v);
            objec.gameObject.transform.SetParent(fightGroup);
            byte _tileDataByte = mapView.GetDataForUV(u, v, true);

            Transform _transform = data.transform;
            if (TileMapData.IsPlayerCity(_tileDataByte))
            {
                _transform = _transform.Find("tile#");
            }

            // Half a unit below the anchor at unit scale. CreateFightEffect2 uses the same offset.
            objec.gameObject.transform.position = _transform.position - Vector3.up * 0.5f;
            objec.gameObject.transform.localScale = Vector3.one;
            FightEffectDic[effect][key] = objec.gameObject;
            // The timer frees the key after keepTime, so the same effect can be started on the
            // tile again.
            YoukiaCore.TimerManager.AddTimer(keepTime, () =>
            {
                if (objec == null)
                {
                    return;
                }
                GameObject.Destroy(objec.gameObject);
                FightEffectDic[effect].Remove(key);
            });
        });
    }

    /// <summary>
    /// 食物显示
    /// </summary>
    public void CreatFoodEffectObj(string effect, int u, int v)
    {
        int key = MapUtils.UVToInt(new UnityEngine.Vector2(u, v));

        if (FoodEffectList.Count > 0)
        {
            // Reuses entry 0 of FoodEffectList, reactivated and placed half a unit below its
            // anchor like the loaded case.
            GameObject objec = FoodEffectList[0];
            objec.SetActive(true);

            TileDataInfo data = mapView.GetLiveTile(u, v, true);
            objec.name = string.Format("Tile:{0}_{1}", u, v);
            byte _tileDataByte = mapView.GetDataForUV(u, v, true);

            Transform _transform = data.transform;
            if (TileMapData.IsPlayerCity(_tileDataByte))
            {
                _transform = _transform.Find("tile#");
            }

            objec.gameObject.transform.position = _transform.position - Vector3.up * 0.5f;
            objec.gameObject.transform.localScale = Vector3.one;
            FoodEffectList.RemoveAt(0);

            // Registration is skipped when the key already has an object.
            if (!FoodEffectDic.ContainsKey(key))
            {
                FoodEffectDic.Add(key, objec);
            }

        }
        else
        {
            // With an empty pool, a fresh instance is loaded and parented to fightGroup.
            YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(effect, (res) =>
            {
                FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;
                if (res == null)
                {
                    return;
                }

                if (this == null)
                {
                    UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }


                if (mapView == null)
                {
                    GameObject.Destroy(objec.gameObject);
                    return;
                }


                if (mapView.IsOutArea(u, v))
                {
                    GameObject.Destroy(objec.gameObject);
                    return;
                }

                TileDataInfo data = mapView.GetLiveTile(u, v, true);
                if (data == null)
                {
                    GameObject.Destroy(objec.gameObject);
                    return;
                }

                objec.name = string.Format("Tile:{0}_{1}", u, v);
                objec.gameObject.transform.SetParent(fightGroup);
                byte _tileDataByte = mapView.GetDataForUV(u, v, true);

                Transform _transform = data.transform;
                if (TileMapData.IsPlayerCity(_tileDataByte))
                {
                    _transform = _transform.Find("tile#");
                }

                objec.gameObject.transform.position = _transform.position - Vector3.up * 0.5f;
                objec.gameObject.transform.localScale = Vector3.one;

                // Same first-wins registration as the pooled branch.
                if (!FoodEffectDic.ContainsKey(key))
                {
                    FoodEffectDic.Add(key, objec.gameObject);
                }
            });
        }
    }

    public void ClearFoodEffect(int key)
    {
        // Deactivates instead of reparenting, so the pooled object stays under its current parent
        // until reused.
        if (FoodEffectDic.ContainsKey(key))
        {
            FoodEffectDic[key].SetActive(false);
            FoodEffectList.Add(FoodEffectDic[key]);
            FoodEffectDic.Remove(key);
        }
    }

    /// <summary>
    /// 战斗表现
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void CreateFightEffect2(int u, int v, float keepTime = 2f)
    {
        // City variant: it always anchors at tile#, half a unit lower at unit scale, and names the
        // object City:u_v.
        if (!FightEffectDic.ContainsKey(CityFightEffectPath))
        {
            FightEffectDic.Add(CityFightEffectPath, new Dictionary<int, GameObject>());
        }
        int key = MapUtils.UVToInt(new Vector2(u, v));

        if (FightEffectDic[CityFightEffectPath].ContainsKey(key))
        {
            return;
        }
        FightEffectDic[CityFightEffectPath].Add(key, null);

        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(CityFightEffectPath, (res) =>
        {
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

            if (res == null)
            {
                return;
            }

            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            if (mapView.IsOutArea(u, v))
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            TileDataInfo data = mapView.GetLiveTile(u, v, true);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            objec.name = string.Format("City:{0}_{1}", u, v);
            objec.gameObject.transform.SetParent(fightGroup);
            objec.gameObject.transform.position = data.transform.Find("tile#").position - Vector3.up * 0.5f;
            objec.gameObject.transform.localScale = Vector3.one;
            FightEffectDic[CityFightEffectPath][key] = objec.gameObject;
            // After keepTime seconds the effect is destroyed and its key freed for the next city
            // fight.
            YoukiaCore.TimerManager.AddTimer(keepTime, () =>
            {
                if (objec == null)
                {
                    return;
                }
                GameObject.Destroy(objec.gameObject);
                FightEffectDic[CityFightEffectPath].Remove(key);
            });
        });
    }

    public void CreateFightEffect_Monster(int u, int v, float keepTime = 2f, YoukiaCore.CallBack _DesCallback = null)
    {
        // Like CreateEffect, but with no downward offset, with any AudioSource handed to the audio
        // manager, and with _DesCallback run after the timer destroys the object.
        if (!FightEffectDic.ContainsKey(MonsterFightEffectPath))
        {
            FightEffectDic.Add(MonsterFightEffectPath, new Dictionary<int, GameObject>());
        }
        int key = MapUtils.UVToInt(new Vector2(u, v));
        if (FightEffectDic[MonsterFightEffectPath].ContainsKey(key))
        {
            return;
        }
        FightEffectDic[MonsterFightEffectPath].Add(key, null);

        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(MonsterFightEffectPath, (res) =>
        {
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

            if (res == null)
            {
                return;
            }

            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            if (mapView.IsOutArea(u, v))
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            TileDataInfo data = mapView.GetLiveTile(u, v, true);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            objec.name = string.Format("Tile:{0}_{1}", u, v);
            objec.gameObject.transform.SetParent(fightGroup);

            // An AudioSource on the effect is registered in the audio manager's self-controlled
            // list.
            AudioSource _obAudio = objec.GetComponent<AudioSource>();
            if (_obAudio != null)
            {
                Main.Inst.GetManager<YoukiaUnity.Audio.AudioManager>().AddToSelfCrlAudioSource(_obAudio);
            }

            byte _tileDataByte = mapView.GetDataForUV(u, v, true);

            Transform _transform = data.transform;
            if (TileMapData.IsPlayerCity(_tileDataByte))
            {
                _transform = _transform.Find("tile#");
            }

            objec.gameObject.transform.position = _transform.position;
            objec.gameObject.transform.localScale = Vector3.one;
            FightEffectDic[MonsterFightEffectPath][key] = objec.gameObject;
            YoukiaCore.TimerManager.AddTimer(keepTime, () =>
            {
                if (objec == null)
                {
                    return;
                }
                GameObject.Destroy(objec.gameObject);
                FightEffectDic[MonsterFightEffectPath].Remove(key);
                // _DesCallback fires only when the timer destroyed a still-existing object. If the
                // object was already gone, the callback is skipped.
                if (_DesCallback != null)
                {
                    _DesCallback();
                }
            });
        });
    }

    #endregion

    #region 季节特效

    //获取当前季节路径
    private string GetSeasonEffectPath
    {
        get
        {
            // Both properties read the current SeasonConfig on every access, so a season change
            // shows on the next call.
            return SeasonModel.Instance.GetCurSeasonConfig().mapEffectPath;
        }
    }

    //获取当前季节路径
    private long GetSeasonAudioID
    {
        get
        {
            return SeasonModel.Instance.GetCurSeasonConfig().mapAudioPath;
        }
    }

    /// <summary>
    /// 显示季节特效
    /// </summary>
    public void ShowSeasonEffectAndPlayAudio()
    {
        // Season effects are not shown on night maps.
        if (MapModel.Inst.IsNightMap)
        {
            return;
        }
        //先销毁
        if (NowSeasonEffect != null)
        {
            // Destroying the previous effect first keeps one season effect visible at a time.
            GameObject.Destroy(NowSeasonEffect);
        }

        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(GetSeasonEffectPath, (res) =>
        {
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

            if (res == null)
            {
                return;
            }

            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            // Attached to the view's camera anchor at local origin, so the effect follows the
            // camera.
            objec.gameObject.transform.SetParent(mapView.viewCameraPos);

            objec.gameObject.transform.localPosition = Vector3.zero;
            objec.gameObject.transform.localScale = Vector3.one;
            NowSeasonEffect = objec.gameObject;

            // Unity's delayed Destroy removes it after keepSeasonEquipTime, which is 10 seconds.
            GameObject.Destroy(NowSeasonEffect, keepSeasonEquipTime);
        });
    }

    #endregion

    #region 科技等级升级特效

    /// <summary>
    /// 显示主城科技等级升级特效（难点，个体不一致）
    /// </summary>
    public void CreateMapCityFightSliderEffect(Transform partent, bool isextraTime)
    {
    }

    /// <summary>
    /// 显战斗特效（难点，个体不一致）
    /// </summary>
    public void CreateMapCityFightEffect(Transform partent, bool isextraTime)
    {
        // isextraTime picks the yellow asset; otherwise the blue one.
        string partentPath = isextraTime ? FightYellowPath : FightBluePath;
        // The first call on a parent adds ParticleHideController and calls UseActiveHandle. Later
        // calls find the component and skip this.
        if (null == partent.GetComponent<ParticleHideController>())
        {
            partent.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();
        }
        Main.Inst.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(partentPath, (res) =>
        {
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;
            if (res == null)
            {
                return;
            }
            //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            // The parent may have been destroyed while loading, and Unity's null check catches
            // that.
            if (partent == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            objec.gameObject.transform.SetParent(partent);
            objec.gameObject.transform.localPosition = Vector3.zero;
            objec.gameObject.transform.localScale = Vector3.one;
        });
    }

    #endregion

    #region 热点测试

    public void OnTimeLineTest()
    {
        if (mapView == null)
        {
            return;
        }

        // Random.Range with int bounds excludes the upper bound, so both coordinates fall in 0 to
        // 998.
        int lookingU = UnityEngine.Random.Range(0, 999);
        int lookingV = UnityEngine.Random.Range(0, 999);

        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MapLocateTo, lookingU, lookingV, MapJumpType.None);

        // Reschedules itself every keepTime, which is 1 second. The chain ends only when mapView
        // is null at the time of a call.
        YoukiaCore.TimerManager.AddTimer(keepTime, OnTimeLineTest);
    }

    #endregion

    #region 飞鸟&&云彩

    public void showBrid()
    {
        // The bird is created keepSeasonEquipTime seconds later, not at once.
        YoukiaCore.TimerManager.AddTimer(keepSeasonEquipTime, CreateBrid);
    }

    public void showCloud()
    {
        // On night maps, clouds are removed instead of scheduled.
        if (MapModel.Inst.IsNightMap)
        {
            ClearCloud();
            return;
        }
        YoukiaCore.TimerManager.AddTimer(keepSeasonEquipTime, RamdonShowCloud);
    }

    public void ClearCloud()
    {
        // Unity destroys at the end of the frame. The fields still hold the objects, which then
        // compare equal to null, so CreateCloud1 and CreateCloud2 can build new ones later.
        if (cloud1 != null)
        {
            UnityEngine.Object.Destroy(cloud1);
        }
        if (cloud2 != null)
        {
            UnityEngine.Object.Destroy(cloud2);
        }
    }
    //随机显示云彩
    private void RamdonShowCloud()
    {
        // Checked again because the timer fires 10 seconds after showCloud, and night may have
        // begun in between.
        if (MapModel.Inst.IsNightMap)
        {
            return;
        }
        CreateCloud1();
        CreateCloud2();
    }

    private void CreateBrid()
    {
        // Nothing happens without a view or while a bird already exists.
        if (mapView == null)
        {
            return;
        }

        if (brid != null)
        {
            return;
        }
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(BridPath, (res) =>
        {
            if (res == null)
            {
                return;
            }

            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            if (brid != null)
            {
                GameObject.Destroy(brid.gameObject);
                return;
            }
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;
            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            // The load is kept only when the tile at the view's current indexU and indexV is live.
            TileDataInfo data = mapView.GetLiveTile(mapView.indexU, mapView.indexV, false);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }

            brid = objec.gameObject;

            brid.name = "Brid";
            // Positioned in world space from the effect camera before SetParent. SetParent keeps
            // the world position by default.
            ReSetBridPosition(brid);
            brid.transform.SetParent(mapView.effectGroup);
            brid.transform.localScale = Vector3.one * 0.008f;
            // MapEffectMove drives the motion, with speed read from the MapBridMoveSpeed global
            // definition.
            MapEffectMove _move = brid.AddComponent<MapEffectMove>();
            _move.type = MapEffectMove.effectType.Brid;
            _move.mapView = mapView;
            _move.movespeed = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapBridMoveSpeed));
            // Applies the current day or night tint right after creation.
            UpdateBirdColorWithDayAndNight();
        });
    }

    public void ReSetBridPosition(GameObject _brid)
    {
        // Starts 8 units left of the effect camera, a random 0 to 4 units up and 50 units further
        // along z. Example: camera at (10, 5, -100) gives x 2, y between 5 and 9, and z -50.
        Vector3 pos = mapView.effectCamera.transform.position;
        pos.x -= 8;
        pos.y += UnityEngine.Random.Range(0f, 4f);
        pos.z += 50;
        _brid.transform.position = pos;
    }

    private void CreateCloud1()
    {
        if (mapView == null)
        {
            return;
        }

        // Only one Cloud1 at a time. A call while it exists does nothing.
        if (cloud1 != null)
        {
            return;
        }
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(CloudPath1, (res) =>
        {
            if (res == null)
            {
                return;
            }
            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            if (cloud1 != null)
            {
                GameObject.Destroy(cloud1.gameObject);
                return;
            }

            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            TileDataInfo data = mapView.GetLiveTile(mapView.indexU, mapView.indexV, false);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            cloud1 = objec.gameObject;
            objec.name = "Cloud1";
            ReSetCloudPosition(objec.gameObject);
            objec.transform.SetParent(mapView.effectGroup2);
            objec.transform.localScale = Vector3.one;
            MapEffectMove _move = objec.gameObject.AddComponent<MapEffectMove>();
            _move.type = MapEffectMove.effectType.Cloud;
            _move.mapView = mapView;
            _move.movespeed = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapCloudMoveSpeed));

            // Records each MeshRenderer's original _TintColor under its object name, so
            // UpdateCloudColor always scales from the original instead of compounding tints.
            List<MeshRenderer> _meshList = GlobalExtends.FindAllComponentsInChildrenInOrder<MeshRenderer>(objec.gameObject);
            for (int i = 0; i < _meshList.Count; i++)
            {
                MeshRenderer _temp = _meshList[i];
                Color _color = _temp.material.GetColor("_TintColor");
                cloud1BaseColor[_temp.name] = _color;
            }
            // Applies the current day or night tint once the base colours are recorded.
            UpdateCloud1ColorWithDayAndNight();
        });
    }

    private void CreateCloud2()
    {
        if (mapView == null)
        {
            return;
        }

        // Only one Cloud2 at a time. A call while it exists does nothing.
        if (cloud2 != null)
        {
            return;
        }
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(CloudPath2, (res) =>
        {
            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

            if (res == null)
            {
                return;
            }
            if (this == null)
            {
                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }


            if (cloud2 != null)
            {
                GameObject.Destroy(cloud2.gameObject);
                return;
            }

            if (mapView == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            TileDataInfo data = mapView.GetLiveTile(mapView.indexU, mapView.indexV, false);
            if (data == null)
            {
                GameObject.Destroy(objec.gameObject);
                return;
            }
            cloud2 = objec.gameObject;
            objec.name = "Cloud2";
            ReSetCloudPosition(objec.gameObject);
            objec.transform.SetParent(mapView.effectGroup2);
            objec.transform.localScale = Vector3.one;

            MapEffectMove _move = objec.gameObject.AddComponent<MapEffectMove>();
            _move.type = MapEffectMove.effectType.Cloud;
            _move.mapView = mapView;
            _move.movespeed = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapCloudMoveSpeed));

            // Same base-colour capture as CreateCloud1, into cloud2BaseColor.
            List<MeshRenderer> _meshList = GlobalExtends.FindAllComponentsInChildrenInOrder<MeshRenderer>(objec.gameObject);
            for (int i = 0; i < _meshList.Count; i++)
            {
                MeshRenderer _temp = _meshList[i];
                Color _color = _temp.material.GetColor("_TintColor");
                cloud2BaseColor[_temp.name] = _color;
            }
            UpdateCloud2ColorWithDayAndNight();
        });
    }

    public void ReSetCloudPosition(GameObject obj)
    {
        // Placed around effectCamera2: x shifted by a random -6 to 6, y by -4 to 8, and z pushed
        // 50 units. Example: camera at (0, 0, -100) gives x in -6..6, y in -4..8, z -50.
        Vector3 pos = mapView.effectCamera2.transform.position;
        pos.x += UnityEngine.Random.Range(-6f, 6f);
        pos.y += UnityEngine.Random.Range(-4f, 8f);
        pos.z += 50;
        obj.transform.position = pos;
    }

    private void UpdateBirdColor(Color _color)
    {
        if (brid == null)
        {
            return;
        }
        List<MeshRenderer> _meshList = GlobalExtends.FindAllComponentsInChildrenInOrder<MeshRenderer>(brid);
        for (int i = 0; i < _meshList.Count; i++)
        {
            Color _color2 = _meshList[i].material.GetColor("_TintColor");
            // Materials whose tint is pure black, with r+g+b equal to 0, are left alone. The
            // others take the given colour outright, alpha included.
            if (_color2.r + _color2.g + _color2.b != 0)
            {
                _meshList[i].material.SetColor("_TintColor", _color);
            }
        }
    }

    private void UpdateBirdColorWithDayAndNight()
    {
        // White by day. On night maps, the BirdAndCloud level colour.
        Color _color = Color.white;
        if (MapModel.Inst.IsNightMap)
        {
            _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BirdAndCloud);
        }
        UpdateBirdColor(_color);
    }

    private void UpdateCloud1ColorWithDayAndNight()
    {
        Color _color = Color.white;
        if (MapModel.Inst.IsNightMap)
        {
            _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BirdAndCloud);
        }
        UpdateCloudColor(cloud1, _color, cloud1BaseColor);
    }

    private void UpdateCloud2ColorWithDayAndNight()
    {
        Color _color = Color.white;
        if (MapModel.Inst.IsNightMap)
        {
            _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BirdAndCloud);
        }
        UpdateCloudColor(cloud2, _color, cloud2BaseColor);
    }

    private void UpdateCloudColor(GameObject _cloud, Color _color, Dictionary<string, Color> baseColorDic)
    {
        if (_cloud == null)
        {
            return;
        }
        List<MeshRenderer> _meshList = GlobalExtends.FindAllComponentsInChildrenInOrder<MeshRenderer>(_cloud);
        for (int i = 0; i < _meshList.Count; i++)
        {
            string _meshName = _meshList[i].gameObject.name;
            // Multiplies the stored base RGB by the day or night colour and keeps the base alpha.
            // Example: base (0.8, 0.8, 1, 0.6) with night colour (0.5, 0.5, 0.5) gives (0.4, 0.4,
            // 0.5, 0.6). Every child mesh name must be present in baseColorDic, which CreateCloud1
            // and CreateCloud2 fill.
            Color _colorBase = baseColorDic[_meshName];
            _colorBase.r *= _color.r;
            _colorBase.g *= _color.g;
            _colorBase.b *= _color.b;
            _meshList[i].material.SetColor("_TintColor", _colorBase);
        }
    }

    public void UpdateBirdAndCloudColorWithDayAndNight()
    {
        // Entry point for a day or night change. It computes one BirdAndCloud colour and applies
        // it to the bird and to both clouds.
        Color _color = Color.white;
        if (MapModel.Inst.IsNightMap)
        {
            _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BirdAndCloud);
        }

        UpdateBirdColor(_color);
        UpdateCloudColor(cloud1, _color, cloud1BaseColor);
        UpdateCloudColor(cloud2, _color, cloud2BaseColor);
    }
    #endregion

    #region 资源点表现{旗子特效}
    /// <summary>
    /// 创建资源点旗子特效
    /// </summary>
    /// <param name="_data"></param>
    public void CreateCollectFlag(MapTileData _data, string type, Transform parents)
    {

        int key = MapUtils.UVToInt(_data.u, _data.v);

        //这个判断很重要，由于可能在cs网址1秒多到正在update, updatePieceView中二次调用这里
        if (!collectFlagDir.ContainsKey(key))
        {
            // Reservation that blocks repeat calls for the tile until ClearCollectFlag removes it.
            collectFlagDir.Add(key, null);

            if (collectFlagPoolList.ContainsKey(type) && collectFlagPoolList[type].Count > 0)
            {
                TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                if (data == null)
                {
                    return;
                }
                GameObject objec = collectFlagPoolList[type][0];
                objec.name = type;
                objec.gameObject.transform.SetParent(ResCollectFlag);
                objec.gameObject.layer = ResCollectFlag.gameObject.layer;
                // Pooled flags go under ResCollectFlag at tile#'s world position, while freshly
                // loaded ones go under the caller's parents at local origin and unit scale.
                objec.gameObject.transform.position = data.transform.Find("tile#").position;
                collectFlagDir[key] = objec.gameObject;
                collectFlagPoolList[type].RemoveAt(0);
            }
            else
            {
                YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(GetResCollectPath(type), (res) =>
                {
                    FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

                    if (res == null)
                    {
                        return;
                    }

                    //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                    if (this == null)
                    {
                        UnityEngine.Object.Destroy(((res as FrameWork.FResourceRefKeeper)).gameObject);
                        return;
                    }

                    //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                    if (mapView == null)
                    {
                        UnityEngine.Object.Destroy(objec.gameObject);
                        return;
                    }


                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        collectFlagDir.Remove(key);
                        UnityEngine.Object.Destroy(objec.gameObject);
                        return;
                    }


                    TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                    if (data == null)
                    {
                        collectFlagDir.Remove(key);
                        GameObject.Destroy(objec.gameObject);
                        return;
                    }


                    // A missing key means ClearCollectFlag or ClearData ran during the load, so
                    // the flag is discarded.
                    if (!collectFlagDir.ContainsKey(key))
                    {
                        UnityEngine.Object.Destroy(objec.gameObject);
                        return;
                    }

                    objec.name = type;
                    objec.gameObject.transform.SetParent(parents);
                    objec.gameObject.transform.localPosition = Vector3.zero;
                    objec.gameObject.transform.localScale = Vector3.one;
                    collectFlagDir[key] = objec.gameObject;
                });
            }
        }
    }

    /// <summary>
    /// 销毁资源点旗子特效 
    /// </summary>
    public void ClearCollectFlag(int poskey)
    {
        // Flags are destroyed outright here, not pooled.
        if (collectFlagDir.ContainsKey(poskey))
        {
            if (collectFlagDir[poskey] != null)
            {
                UnityEngine.Object.Destroy(collectFlagDir[poskey]);
            }
            collectFlagDir.Remove(poskey);
        }
    }

    public void ClearAllCollectFlag()
    {
        List<int> keys = new List<int>(collectFlagDir.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            int key = keys[i];
            ClearCollectFlag(key);
        }
    }

    public string GetResCollectType(MapTileResourceData _data)
    {
        // Config type 0 judges by the army on the tile, and any other type by the tile owner.
        // Anything that is neither mine nor friendly returns Enemy.
        int _type = _data.Config.type;
        if (_type == 0)
        {
            if (_data.armyData.IsMineArmy)
            {
                return "Mine";
            }
            else if (_data.armyData.IsFriendArmy)
            {
                return "Friend";
            }
        }
        else
        {
            if (_data.OwnerInfo.IsMe)
            {
                return "Mine";
            }
            else if (_data.OwnerInfo.IsFriend)
            {
                return "Friend";
            }
        }
        return "Enemy";
    }

    public string GetResCollectFlagName(MapTileResourceData _data)
    {
        int _type = _data.Config.type;
        if (_type == 0)
        {
            if (_data.armyData.IsMineArmy)// 自己的行军
            {
                return "ArmyFlag_4";
            }
            else if (_data.armyData.IsFriendArmy)
            {
                return "ArmyFlag_2";
            }
        }
        else
        {
            // Type 2 compares the owner's armyGroupUid with the player's society uid. In the same
            // group it gives ArmyFlag_4 if a collect garrison is dispatched with ArmyNum 1,
            // ArmyFlag_3 if dispatched with another count, and ArmyFlag_2 otherwise. A different
            // group gives ArmyFlag_1.
            if (_type == 2)
            {
                if (SociatySystemModel.Inst.GetMySociatyUid() == _data.OwnerInfo.armyGroupUid)
                {
                    if (MapFuncMenuManage.Inst.IsAarrisonDispatched(_data.GetPosInt.ToString(), FormationState.Collect))
                    {
                        if (_data.ArmyNum == 1)
                        {
                            return "ArmyFlag_4";
                        }
                        else
                        {
                            return "ArmyFlag_3";
                        }

                    }
                    return "ArmyFlag_2";
                }
                else
                {
                    return "ArmyFlag_1";
                }
            }
            else
            {
                if (_data.OwnerInfo.IsMe)
                {
                    return "ArmyFlag_4";
                }
                else if (_data.OwnerInfo.IsFriend)
                {
                    return "ArmyFlag_2";
                }
            }
        }

        // Reached when type 0 or the remaining types find neither an own nor a friendly match.
        return "ArmyFlag_1";
    }

    public string GetResTileBgName(MapTileResourceData _data)
    {
        int _type = _data.Config.type;
        // Type 0 judges by the army, type 1 by the owner and type 2 by society membership. Other
        // types and unmatched cases fall through to Red.
        switch (_type)
        {
            case 0:
                if (_data.armyData.IsMineArmy)
                {
                    return "MapView_TileBg_Green";
                }
                else if (_data.armyData.IsFriendArmy)
                {
                    return "MapView_TileBg_Blue";
                }
                break;
            case 1:
                if (_data.OwnerInfo.IsMe)
                {
                    return "MapView_TileBg_Green";
                }
                else if (_data.OwnerInfo.IsFriend)
                {
                    return "MapView_TileBg_Blue";
                }
                break;
            case 2:
                if (_data.IsMySociatyData)
                {
                    return "MapView_TileBg_Blue";
                }
                break;
        }
        return "MapView_TileBg_Red";
    }

    private string GetResCollectPath(string type)
    {
        switch (type)
        {
            case "Mine":
                return ResCollectPath_Mine;
            case "Friend":
                return ResCollectPath_Friend;
            case "Enemy":
                return ResCollectPath_Enemy;
        }
        return ResCollectPath_Mine;

    }
    #endregion

    #region 怪物表现{常驻特效}

    /// <summary>
    /// 创建怪物标记特效
    /// </summary>
    /// <param name="_data"></param>
    public void CreateMonsterMark(MapTileData _data, Transform parents)
    {
        int key = MapUtils.UVToInt(_data.u, _data.v);

        //这个判断很重要，由于可能在cs网址1秒多到正在update, updatePieceView中二次调用这里
        if (!monsterMarkDir.ContainsKey(key))
        {
            // Reservation that blocks repeat calls until ClearMonsterMark removes it.
            monsterMarkDir.Add(key, null);

            YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(MapMonsterMarkPath, (res) =>
            {
                FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

                if (res == null)
                {
                    return;
                }

                //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                if (this == null)
                {
                    UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }

                //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                if (mapView == null)
                {
                    UnityEngine.Object.Destroy(objec.gameObject);
                    return;
                }


                if (mapView.IsOutArea(_data.u, _data.v))
                {
                    monsterMarkDir.Remove(key);
                    UnityEngine.Object.Destroy(objec.gameObject);
                    return;
                }


                TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                if (data == null)
                {
                    monsterMarkDir.Remove(key);
                    GameObject.Destroy(objec.gameObject);
                    return;
                }


                // A missing key means ClearMonsterMark ran during the load, so the mark is
                // discarded.
                if (!monsterMarkDir.ContainsKey(key))
                {
                    UnityEngine.Object.Destroy(objec.gameObject);
                    return;
                }

                objec.gameObject.transform.SetParent(parents);
                // The offset (-15, -40, 0) and the scale of 100 are in the caller-supplied
                // parent's local space.
                objec.gameObject.transform.localPosition = new Vector3(-15, -40f, 0);

                ParticleHideController particalCtrl = objec.gameObject.AddComponent<ParticleHideController>();
                particalCtrl.UseActiveHandle();

                objec.gameObject.transform.localScale = Vector3.one * 100f;
                monsterMarkDir[key] = objec.gameObject;
            });
        }
    }

    /// <summary>
    /// 销毁怪物标记特效
    /// </summary>
    public void ClearMonsterMark(int poskey)
    {

        // Marks are destroyed, not pooled. A pending load for the key sees the removal and
        // discards its result.
        if (monsterMarkDir.ContainsKey(poskey))
        {
            if (monsterMarkDir[poskey] != null)
            {
                UnityEngine.Object.Destroy(monsterMarkDir[poskey]);
            }
            monsterMarkDir.Remove(poskey);
        }
    }

    public void ClearAllMonsterMark()
    {
        List<int> keys = new List<int>(monsterMarkDir.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            int key = keys[i];
            ClearMonsterMark(key);
        }
    }

    #endregion

    #region 建造范围特效 && 军设库特效

    /// <summary>
    /// 创建主基建造特效
    /// </summary>
    /// <param name="_data"></param>
    public void CreateMapBuildingArea(MapTileBuildingData _data)
    {
        if (mapView == null)
        {
            return;
        }

        // For each area tile, a non-Middle type first gets a Middle sprite underneath and then its
        // own sprite, so that tile carries two renderers. Middle tiles get one.
        Dictionary<int, MapBuildingTileAreaType> typeDic = _data.GetCurrareaTypeDic;
        var keylist = new List<int>(typeDic.Keys);
        for (int i = 0; i < keylist.Count; i++)
        {
            var k = keylist[i];
            if (typeDic[k] != MapBuildingTileAreaType.Middle)
            {
                CreateMapBuildingArea(_data.GetPosInt, k, MapBuildingTileAreaType.Middle, _data.IsOurBuilding);
            }
            CreateMapBuildingArea(_data.GetPosInt, k, typeDic[k], _data.IsOurBuilding);
        }
    }

    /// <summary>
    /// 创建主基建造特效
    /// </summary>
    /// <param name="parentPoint">建筑所在地块point</param> 
    /// <param name="key">调用方所建特效所在的快</param>
    /// <param name="areaType">创建子特效的样式</param>
    /// <param name="IsMine">我的城市or2他人的城市(true =蓝色 ，false= 红色)</param>
    public void CreateMapBuildingArea(int parentPoint, int key, MapBuildingTileAreaType areaType, bool IsMine)
    {
        if (mapView == null)
        {
            return;
        }

        // key is the tile that shows the sprite and parentPoint is the building's tile. The sprite
        // name joins colour and area type, so IsMine true with Middle gives Green_Middle.
        Vector2 _uv = MapUtils.IntToUV(key);
        int u = (int)_uv.x;
        int v = (int)_uv.y;
        string spriteStr = (IsMine ? "Green_" : "Red_") + areaType.ToString();

        var liveTile = mapView.GetLiveTile(u, v, true);
        if (liveTile == null)//现在只刷新有数据的tile
        {
            return;
        }

        // Nested map from area tile key to building key to renderers, so overlapping buildings can
        // share a tile and be cleared separately.
        if (!mapBuildingAreaDic.ContainsKey(key))
        {
            mapBuildingAreaDic[key] = new Dictionary<int, List<SpriteRenderer>>();
        }
        if (!mapBuildingAreaDic[key].ContainsKey(parentPoint))
        {
            mapBuildingAreaDic[key][parentPoint] = new List<SpriteRenderer>();
        }

        if (mapBuildingAreaList.Count > 0)
        {
            SpriteRenderer sprite = mapBuildingAreaList[0];
            sprite.name = key.ToString();
            // One parent GameObject per building groups all its range sprites, so
            // EnterSocArmamentAtk can toggle a building's whole range at once.
            if (!mapBuildingAreaParent.ContainsKey(parentPoint))
            {
                GameObject parentObj = new GameObject(parentPoint.ToString());
                parentObj.transform.SetParent(buildingAreaGroup);
                parentObj.layer = buildingAreaGroup.gameObject.layer;
                parentObj.transform.localPosition = Vector2.zero;
                mapBuildingAreaParent[parentPoint] = parentObj;
            }
            sprite.transform.SetParent(mapBuildingAreaParent[parentPoint].transform);
            sprite.gameObject.layer = buildingAreaGroup.gameObject.layer;
            // Isometric placement with a 10-tile offset: x = ((10+u)+(10+v))·w/2 and y =
            // ((10+u)−(10+v))·h/2 for tileSize (w, h). Example: tileSize (2, 1) with u 3 and v 5
            // gives x 31 and y −2.5.
            sprite.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x / 2f) + ((10 + v) * (mapView.tileSize.x / 2f)),
                                                    -(((10 + v) * (mapView.tileSize.y / 2f)) - (10 + u) * (mapView.tileSize.y / 2f)));
            // Base order 1000. Own buildings add 100, so green ranges draw above red ones.
            sprite.sortingOrder = 1000;
            if (IsMine)
            {
                sprite.sortingOrder += 100;
            }
            // The sprite arrives through GetBuildingAreaSprite, possibly after this method has
            // returned.
            GetBuildingAreaSprite(spriteStr, (_s, _m) =>
            {
                sprite.sprite = _s;
                sprite.material = _m;
            });
            mapBuildingAreaDic[key][parentPoint].Add(sprite);
            mapBuildingAreaList.RemoveAt(0);
        }
        else
        {
            if (!mapBuildingAreaParent.ContainsKey(parentPoint))
            {
                GameObject parentObj = new GameObject(parentPoint.ToString());
                parentObj.transform.SetParent(buildingAreaGroup);
                parentObj.layer = buildingAreaGroup.gameObject.layer;
                parentObj.transform.localPosition = Vector2.zero;
                mapBuildingAreaParent[parentPoint] = parentObj;
            }

            // With an empty pool, a new GameObject with its own SpriteRenderer is built using the
            // same placement and ordering.
            GameObject obj = new GameObject(key.ToString());
            obj.transform.SetParent(mapBuildingAreaParent[parentPoint].transform);
            obj.layer = buildingAreaGroup.gameObject.layer;
            obj.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x / 2f) + ((10 + v) * (mapView.tileSize.x / 2f)),
                                                    -(((10 + v) * (mapView.tileSize.y / 2f)) - (10 + u) * (mapView.tileSize.y / 2f)));
            SpriteRenderer _sprite = obj.AddComponent<SpriteRenderer>();
            _sprite.sortingOrder = 1000;
            if (IsMine)
            {
                _sprite.sortingOrder += 100;
            }
            GetBuildingAreaSprite(spriteStr, (_s, _m) =>
            {
                _sprite.sprite = _s;
                _sprite.material = _m;
            });
            mapBuildingAreaDic[key][parentPoint].Add(_sprite);
        }
    }

    /// <summary>
    /// 销毁主基建造特效
    /// </summary>
    public void ClearMapBuildingAreaWithTileData(MapTileBuildingData _data)
    {
        if (_data == null)
        {
            return;
        }
        // Clears this building's renderers from every tile in its current area. The building's
        // parent object is then destroyed even if other children remain.
        Dictionary<int, MapBuildingTileAreaType> typeDic = _data.GetCurrareaTypeDic;
        var keylist = new List<int>(typeDic.Keys);
        for (int i = 0; i < keylist.Count; i++)
        {
            var key = keylist[i];
            ClearBuildingArea(key, _data.GetPosInt);
        }
        //销毁全图可看到的建造特效
        if (mapBuildingAreaParent.ContainsKey(_data.GetPosInt))
        {
            GameObject.Destroy(mapBuildingAreaParent[_data.GetPosInt].gameObject);
            mapBuildingAreaParent.Remove(_data.GetPosInt);
        }
    }

    /// <summary>
    /// 销毁主基建造特效
    /// </summary>
    public void ClearBuildingArea(int key, int buildingPoint)
    {
        // Moves this building's renderers at this tile into the pool, then removes the building
        // from that tile's map.
        if (mapBuildingAreaDic.ContainsKey(key))
        {
            Dictionary<int, List<SpriteRenderer>> dic = mapBuildingAreaDic[key];
            if (dic != null)
            {
                if (dic.ContainsKey(buildingPoint))
                {
                    for (int i = 0; i < dic[buildingPoint].Count; i++)
                    {
                        if (dic[buildingPoint][i] != null)
                        {
                            dic[buildingPoint][i].transform.SetParent(cachePoolGroup);
                            mapBuildingAreaList.Add(dic[buildingPoint][i]);
                        }
                    }
                    // childCount already reflects the SetParent calls above, so the parent goes as
                    // soon as its last range tile is cleared.
                    if (mapBuildingAreaParent.ContainsKey(buildingPoint) && mapBuildingAreaParent[buildingPoint].transform.childCount == 0)
                    {
                        GameObject.Destroy(mapBuildingAreaParent[buildingPoint].gameObject);
                        mapBuildingAreaParent.Remove(buildingPoint);
                    }
                }
            }
            mapBuildingAreaDic[key].Remove(buildingPoint);
        }
    }

    public void ClearBuildingArea(int key)
    {
        // Same as the two-key overload, but for every building that has renderers on this tile,
        // after which the tile key itself is removed.
        if (mapBuildingAreaDic.ContainsKey(key))
        {
            Dictionary<int, List<SpriteRenderer>> dic = mapBuildingAreaDic[key];
            if (dic != null)
            {
                List<int> keys = new List<int>(dic.Keys);
                for (int j = 0; j < keys.Count; j++)
                {
                    int _key = keys[j];
                    for (int i = 0; i < dic[_key].Count; i++)
                    {
                        dic[_key][i].transform.SetParent(cachePoolGroup);
                        mapBuildingAreaList.Add(dic[_key][i]);
                    }
                    if (mapBuildingAreaParent.ContainsKey(_key) && mapBuildingAreaParent[_key].transform.childCount == 0)
                    {
                        GameObject.Destroy(mapBuildingAreaParent[_key].gameObject);
                        mapBuildingAreaParent.Remove(_key);
                    }
                }
            }
            mapBuildingAreaDic.Remove(key);
        }

    }

    public void ClearAllBuildingArea()
    {
        // After every renderer is pooled, any parents still left are destroyed. Pooled renderers
        // already sit under the cache group, so they survive.
        List<int> keys = new List<int>(mapBuildingAreaDic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            ClearBuildingArea(keys[i]);
        }
        keys = new List<int>(mapBuildingAreaParent.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            GameObject.Destroy(mapBuildingAreaParent[keys[i]].gameObject);
        }
        mapBuildingAreaParent.Clear();
    }

    public void GetBuildingAreaSprite(string _name, CallBack<Sprite, Material> _callback)
    {
        // Loads the Ui/MapView/MapView_RGB sprites, then the Ui/MapView/MapViewMat material inside
        // the first callback. Every sprite name is mapped to that one material.
        if (mapBuildingAreaSpriteRGBCache == null || mapBuildingAreaSpriteMatCache == null)
        {
            YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadAllSprites("Ui/MapView/MapView_RGB"
            , (Sprite[] sp, object[] refs) =>
            {
                YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadUIAssetAsync("Ui/MapView/MapViewMat", delegate (object Asset, object[] refs2)
                {
                    if (refs != null && mapBuildingAreaSpriteRGBCache == null)
                    {
                        mapBuildingAreaSpriteRGBCache = refs[0] as FrameWork.FResourceRef;
                    }
                    if (refs2 != null && mapBuildingAreaSpriteMatCache == null)
                    {
                        mapBuildingAreaSpriteMatCache = refs2[0] as FrameWork.FResourceRef;
                    }
                    for (int i = 0; i < sp.Length; i++)
                    {
                        mapBuildingAreaSprite[sp[i].name] = sp[i];
                        mapBuildingAreaMat[sp[i].name] = Asset as Material;
                    }
                    // An unknown name logs a warning and the callback never runs, so the renderer
                    // keeps whatever sprite it had.
                    if (!mapBuildingAreaSprite.ContainsKey(_name))
                    {
                        Log.Warning("Ui/MapView/MapView_RGB无法找到贴图" + _name);
                        return;
                    }
                    _callback(mapBuildingAreaSprite[_name], mapBuildingAreaMat[_name]);

                });
            });
        }
        else
        {
            // Cached: answered synchronously from the dictionaries.
            if (!mapBuildingAreaSprite.ContainsKey(_name))
            {
                Log.Warning("Ui/MapView/MapView_RGB无法找到贴图" + _name);
                return;
            }
            _callback(mapBuildingAreaSprite[_name], mapBuildingAreaMat[_name]);
        }
    }

    /// <summary>
    /// 军设库表现
    /// </summary>
    /// <param name="_data"></param>
    public void EnterSocArmamentAtk(MapTileBuildingData _data)
    {
        // Draws attack markers over the building's area, hides the tile-type layer, and leaves
        // only this building's range parent active.
        CreateSocArmamentAtkArea(_data);
        mapTileAreaGroup.gameObject.SetActive(false);

        List<int> keys = new List<int>(mapBuildingAreaParent.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            mapBuildingAreaParent[keys[i]].SetActive(_data.GetPosInt == keys[i]);
        }
    }

    /// <summary>
    /// 退出军设库表现
    /// </summary>
    /// <param name="_data"></param>
    public void QuiteSocArmamentAtk(MapTileBuildingData _data)
    {
        // Shows the tile-type layer again, then removes this building's range sprites and every
        // attack marker.
        mapTileAreaGroup.gameObject.SetActive(true);
        List<int> keys = new List<int>(mapBuildingAreaParent.Keys);

        ClearMapBuildingAreaWithTileData(_data);

        ClearAllArmamentAtkPoint();
    }

    /// <summary>
    /// 创建军设库攻击区域
    /// </summary>
    /// <param name="_data"></param>
    public void CreateSocArmamentAtkArea(MapTileBuildingData _data)
    {
        // Each area point is unpacked to u and v and handed to CreateSocArmamentAtkPoint without
        // the area check.
        List<int> list = _data.GetCurrAreaPointList;
        for (int i = 0; i < list.Count; i++)
        {
            Vector2 _uv = MapUtils.IntToUV(list[i]);
            CreateSocArmamentAtkPoint(_data, (int)_uv.x, (int)_uv.y);
        }
    }

    /// <summary>
    /// 创建军设库点标识
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="u"></param>
    /// <param name="v"></param>
    /// <param name="needCheckInArea"></param>
    public void CreateSocArmamentAtkPoint(MapTileBuildingData _data, int u, int v, bool needCheckInArea = false)
    {
        int key = MapUtils.UVToInt(u, v);

        //在区域内
        if (needCheckInArea)
        {
            // With needCheckInArea, points outside the building's current area are ignored.
            if (!_data.GetCurrAreaPointList.Exists(_value => _value == key))
            {
                return;
            }
        }

        TileMapData45R _tileData = MapModel.Inst.FindTileMapData(mapView, u, v);

        //只高亮显示角色王城和水晶赛场位置
        if (!TileMapData.IsPlayerCity(_tileData.spriteId) && !TileMapData.IsCrossServerPlayerCity(_tileData.spriteId) && !TileMapData.IsRoleStation(_tileData.spriteId))
        {
            return;
        }

        MapTileData mapTileData = MapModel.Inst.GetMapTileData(_tileData.GetPosInt, true);

        // Friendly means a role tile whose owner is a friend, or a station tile whose army is
        // friendly. Friendly gets the green background; anything else gets the red one.
        bool IsFriend = (mapTileData is MapTileRoleData && (mapTileData as MapTileRoleData).OtherplayerInfo.IsFriend)
        || (mapTileData is MapTileStationData && (mapTileData as MapTileStationData).IsFriendArmy);

        TileDataInfo liveTile = mapView.GetLiveTile(_data.u, _data.v, true);
        if (liveTile == null)//现在只刷新有数据的tile
        {
            return;
        }
        // Markers are always new objects, not pooled, placed with the same isometric formula as
        // the range sprites.
        GameObject obj = new GameObject(key.ToString());
        obj.transform.SetParent(socBuildingAreaGroup);
        obj.layer = socBuildingAreaGroup.gameObject.layer;
        obj.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x / 2f) + ((10 + v) * (mapView.tileSize.x / 2f)),
                                                -(((10 + v) * (mapView.tileSize.y / 2f)) - (10 + u) * (mapView.tileSize.y / 2f)));
        SpriteRenderer _sprite = obj.AddComponent<SpriteRenderer>();
        _sprite.sortingOrder = 1000;
        GetBuildingAreaSprite(IsFriend ? "MapView_TileBg_Green" : "MapView_TileBg_Red", (_s, _m) =>
        {
            _sprite.sprite = _s;
            _sprite.material = _m;
        });
        SocArmamentAtkPointDic[key] = _sprite;
    }

    /// <summary>
    /// 销毁所有军设库攻击点标识
    /// </summary>
    public void ClearAllArmamentAtkPoint()
    {
        // Removes every child of the group through GameUtils.ClearChildren, then empties the
        // dictionary.
        GameUtils.ClearChildren(socBuildingAreaGroup);
        SocArmamentAtkPointDic.Clear();
    }

    /// <summary>
    /// 根据key值销毁军设库攻击点标识
    /// </summary>
    /// <param name="key"></param>
    public void ClearArmamentAtkPoint(int key)
    {
        // Destroys the marker's GameObject if the key exists. Removing a missing key is harmless.
        if (SocArmamentAtkPointDic.ContainsKey(key))
        {
            UnityEngine.Object.Destroy(SocArmamentAtkPointDic[key].gameObject);
        }
        SocArmamentAtkPointDic.Remove(key);
    }

    #endregion

    #region 区域塔特效光圈

    /// <summary>
    /// 每1.2秒刷新一次区域塔特效
    /// </summary>
    public void RefreshTownTowerEffect()
    {
        if (mapView == null)
        {
            return;
        }
        // Only lines marching to a map city, or attack-marching to a town building, can set off a
        // tower.
        List<MapTileData> _tempList = MapModel.Inst.GetAllTileDataMap();
        List<MapLineRender> _list = LineList.FindAll((_rander) => (_rander == null ? false :
                                                                    (_rander.Data.ServerState == FormationServerState.March && _rander.Data.endPosype == MapInfoType.mapcity)
                                                                    || (_rander.Data.ServerState == FormationServerState.MapBuilding_Atk_March && _rander.Data.endPosype == MapInfoType.TownBuilding))
                                                        );
        List<int> temp = new List<int>();
        for (int i = 0; i < _tempList.Count; i++)
        {
            if (_tempList[i] is MapTileTownBuildingData)
            {
                MapTileTownBuildingData _data = _tempList[i] as MapTileTownBuildingData;
                // Only towers with a level other than 0 are checked.
                if (_data.BuildingType == MapBuildingEffectType.Tower && _data.Lv != 0)
                {
                    int timenow = YoukiaCore.TimeKit.GetSecondTime();
                    int cd = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.CD);
                    // The tower acts only once its cooldown has passed. Example: CD 30 with
                    // lastEffectUseTime 1000 waits at second 1029 and checks at 1030.
                    if ((cd + _data.lastEffectUseTime) <= timenow)
                    {
                        temp = _data.GetCurrAreaPointList;
                        int j = 0;
                        for (; j < _list.Count; j++)
                        {
                            MapLineRender _rander = _list[j];
                            //标记生存集合点
                            int nowArmyPosInt = _rander.GetNowArmyPos();
                            // A line bound for this tower's own parent town triggers only when the
                            // army's current position lies inside the tower's area.
                            if (_rander.Data.endPosype == MapInfoType.mapcity && _rander.Data.endPosInfo == _data.parentTown.SID)
                            {
                                if (!temp.Exists(_value => _value == nowArmyPosInt))
                                {
                                    continue;
                                }
                                _data.lastEffectUseTime = timenow;
                                CreateTownTowerEffect(_data);
                                break;
                            }
                            else
                            {

                                // Any other line, including one bound for a different city,
                                // triggers when its destination tile has data and the army is
                                // inside the area.
                                MapTileData _townData = MapModel.Inst.GetMapTileData(_rander.Data.endPosInt, true);
                                if (_townData != null)
                                {
                                    if (temp.Exists(_value => _value == nowArmyPosInt))
                                    {
                                        _data.lastEffectUseTime = timenow;
                                        CreateTownTowerEffect(_data);
                                        break;
                                    }
                                }

                            }
                        }
                        // The loop ran to the end without a trigger, so this tower's ring is
                        // cleared. A tower still in cooldown keeps its ring.
                        if (j == _list.Count)
                        {
                            ClearTownTowerEffect(_data.GetPosInt);
                        }
                    }
                }
            }
        }
        // Reschedules itself every 1.2 seconds. The chain ends only when mapView is null at the
        // time of a call.
        YoukiaCore.TimerManager.AddTimer(1.2f, delegate { RefreshTownTowerEffect(); });
    }

    public void CreateTownTowerEffect(MapTileTownBuildingData _data)
    {
        int key = MapUtils.UVToInt(_data.u, _data.v);

        //这个判断很重要，由于可能在cs网址1秒多到正在update, updatePieceView中二次调用这里
        if (!townTowerEffectDir.ContainsKey(key))
        {
            // Reservation that blocks repeat calls until ClearTownTowerEffect removes it.
            townTowerEffectDir.Add(key, null);

            if (townTowerEffectList.Count > 0)
            {
                TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                if (data == null)
                {
                    return;
                }
                GameObject objec = townTowerEffectList[0];
                objec.name = key.ToString();
                objec.gameObject.transform.SetParent(townTowerEffectGroup);
                objec.gameObject.layer = townTowerEffectGroup.gameObject.layer;
                // Set 10 units along Vector3.back from tile# at scale 0.01. The loaded path uses
                // the same placement.
                objec.gameObject.transform.position = data.transform.Find("tile#").position + Vector3.back * 10;
                objec.gameObject.transform.localScale = Vector3.one * 0.01f;
                townTowerEffectDir[key] = objec.gameObject;
                townTowerEffectList.RemoveAt(0);
            }
            else
            {
                YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(MapTowerEffectPath, (res) =>
                {
                    FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

                    if (res == null)
                    {
                        return;
                    }

                    //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                    if (this == null || mapView == null)
                    {
                        UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                        return;
                    }


                    if (mapView.IsOutArea(_data.u, _data.v))
                    {
                        townTowerEffectDir.Remove(key);
                        UnityEngine.Object.Destroy(objec.gameObject);
                        return;
                    }


                    TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                    if (data == null)
                    {
                        townTowerEffectDir.Remove(key);
                        GameObject.Destroy(objec.gameObject);
                        return;
                    }

                    //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                    if (!townTowerEffectDir.ContainsKey(key))
                    {
                        UnityEngine.Object.Destroy(objec.gameObject);
                        return;
                    }

                    //这个判断很重要，因为fight和missile等回调时，，wall可能已经被clear掉
                    if (townTowerEffectDir[key] != null)
                    {
                        GameObject.Destroy(townTowerEffectDir[key]);
                    }
                    objec.name = key.ToString();
                    objec.gameObject.transform.SetParent(townTowerEffectGroup);
                    objec.gameObject.layer = townTowerEffectGroup.gameObject.layer;
                    objec.gameObject.transform.position = data.transform.Find("tile#").position + Vector3.back * 10;
                    objec.gameObject.transform.localScale = Vector3.one * 0.01f;
                    townTowerEffectDir[key] = objec.gameObject;
                });
            }
        }
        else
        {
            if (townTowerEffectDir[key] != null)
            {
                //播放特效重执行动作
                townTowerEffectDir[key].SetActive(false);
                townTowerEffectDir[key].SetActive(true);
            }
        }
    }

    public void ClearTownTowerEffect(int key)
    {
        // Same pooling pattern as ClearProtect: a real ring moves under the cache group into
        // townTowerEffectList, and the key is removed.
        if (townTowerEffectDir.ContainsKey(key))
        {
            if (townTowerEffectDir[key] != null)
            {
                townTowerEffectDir[key].transform.SetParent(cachePoolGroup);
                townTowerEffectList.Add(townTowerEffectDir[key]);
            }
            townTowerEffectDir.Remove(key);
        }
    }

    public void ClearAllTownTowerEffect()
    {
        List<int> keys = new List<int>(townTowerEffectDir.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            ClearTownTowerEffect(keys[i]);
        }
    }

    #endregion

    #region 主基建造特效

    /// <summary>
    /// 创建主基建造特效
    /// </summary>
    /// <param name="_data"></param>
    public void CreateMapBuildingBuildEffect(MapTileBuildingData _data)
    {
        if (_data == null)
        {
            return;
        }
        // Only the Building and Upgrade states show the effect. Other states fall out of the
        // switch and leave any existing effect in place.
        switch (_data.GetBuildingState())
        {
            case MapBuildingState.Building://建造中
            case MapBuildingState.Upgrade://升级中
                int key = MapUtils.UVToInt(_data.u, _data.v);
                //这个判断很重要，由于可能在cs网址1秒多到正在update, updatePieceView中二次调用这里
                if (!mapBuildingBuildEffectDir.ContainsKey(key))
                {
                    mapBuildingBuildEffectDir.Add(key, null);

                    if (mapBuildingBuildEffectList.Count > 0)
                    {
                        TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                        if (data == null)
                        {
                            return;
                        }
                        GameObject objec = mapBuildingBuildEffectList[0];
                        objec.name = key.ToString();
                        objec.gameObject.transform.SetParent(mapBuildingBuildingEffect);
                        objec.gameObject.layer = mapBuildingBuildingEffect.gameObject.layer;
                        // Same isometric formula as the range sprites, using the building's own u
                        // and v.
                        objec.gameObject.transform.localPosition = new Vector3((10 + _data.u) * (mapView.tileSize.x / 2f) + ((10 + _data.v) * (mapView.tileSize.x / 2f)),
                                                                                    -(((10 + _data.v) * (mapView.tileSize.y / 2f)) - (10 + _data.u) * (mapView.tileSize.y / 2f)));
                        objec.gameObject.transform.localScale = Vector3.one * 0.01f;
                        mapBuildingBuildEffectDir[key] = objec.gameObject;
                        mapBuildingBuildEffectList.RemoveAt(0);
                    }
                    else
                    {
                        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(MapBuildingBuildEffectPath, (res) =>
                        {
                            FrameWork.FResourceRefKeeper objec = res as FrameWork.FResourceRefKeeper;

                            if (res == null)
                            {
                                return;
                            }

                            //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                            if (this == null || mapView == null)
                            {
                                UnityEngine.Object.Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                                return;
                            }


                            if (mapView.IsOutArea(_data.u, _data.v))
                            {
                                mapBuildingBuildEffectDir.Remove(key);
                                UnityEngine.Object.Destroy(objec.gameObject);
                                return;
                            }


                            TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
                            if (data == null)
                            {
                                mapBuildingBuildEffectDir.Remove(key);
                                GameObject.Destroy(objec.gameObject);
                                return;
                            }

                            //这个判断很重例，由于由可能onLogout, MonsterManange.Clear()
                            if (!mapBuildingBuildEffectDir.ContainsKey(key))
                            {
                                UnityEngine.Object.Destroy(objec.gameObject);
                                return;
                            }

                            if (mapBuildingBuildEffectDir[key] != null)
                            {
                                GameObject.Destroy(mapBuildingBuildEffectDir[key]);
                            }
                            objec.name = key.ToString();
                            objec.gameObject.transform.SetParent(mapBuildingBuildingEffect);
                            objec.gameObject.layer = mapBuildingBuildingEffect.gameObject.layer;
                            objec.gameObject.transform.localPosition = new Vector3((10 + _data.u) * (mapView.tileSize.x / 2f) + ((10 + _data.v) * (mapView.tileSize.x / 2f)),
                                                                                        -(((10 + _data.v) * (mapView.tileSize.y / 2f)) - (10 + _data.u) * (mapView.tileSize.y / 2f)));
                            objec.gameObject.transform.localScale = Vector3.one * 0.01f;
                            mapBuildingBuildEffectDir[key] = objec.gameObject;
                        });
                    }
                }
                break;
        }
    }

    public void ClearMapBuildingBuildEffect(int key)
    {
        // A real object is pooled under the cache group, and the key is removed either way.
        if (mapBuildingBuildEffectDir.ContainsKey(key))
        {
            if (mapBuildingBuildEffectDir[key] != null)
            {
                mapBuildingBuildEffectDir[key].transform.SetParent(cachePoolGroup);
                mapBuildingBuildEffectList.Add(mapBuildingBuildEffectDir[key]);
            }
            mapBuildingBuildEffectDir.Remove(key);
        }
    }

    public void ClearAllMapBuildingBuildEffect()
    {
        List<int> keys = new List<int>(mapBuildingBuildEffectDir.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            ClearMapBuildingBuildEffect(keys[i]);
        }
    }

    #endregion

    #region 地块类型表现
    /// <summary>
    /// 创建地块类型
    /// </summary> 
    /// <param name="key">调用方所建特效所在的块</param>
    /// <param name="tileType">1=绿色，2=蓝色，其他=红色</param>
    public void CreateMapTileArea(int key, int tileType)
    {
        if (mapView == null)
        {
            return;
        }

        Vector2 _uv = MapUtils.IntToUV(key);
        int u = (int)_uv.x;
        int v = (int)_uv.y;
        // tileType 1 selects Green_Piont, 2 selects MapView_TileBg_Blue, and any other value
        // selects Red_Piont.
        string spriteStr = "Red_Piont";
        if (tileType == 1)
        {
            spriteStr = "Green_Piont";
        }
        else if (tileType == 2)
        {
            spriteStr = "MapView_TileBg_Blue";
        }

        var liveTile = mapView.GetLiveTile(u, v, true);
        if (liveTile == null)//现在只刷新有数据的tile
        {
            return;
        }

        // An existing key is left untouched, so a changed tileType shows only after
        // ClearMapTileArea.
        if (!mapTileArea.ContainsKey(key))
        {
            if (mapTileAreaList.Count > 0)
            {
                SpriteRenderer sprite = mapTileAreaList[0];
                sprite.name = key.ToString();
                sprite.transform.SetParent(mapTileAreaGroup.transform);
                sprite.gameObject.layer = mapTileAreaGroup.gameObject.layer;
                sprite.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x / 2f) + ((10 + v) * (mapView.tileSize.x / 2f)),
                                                        -(((10 + v) * (mapView.tileSize.y / 2f)) - (10 + u) * (mapView.tileSize.y / 2f)));
                sprite.sortingOrder = 1000;
                // Green markers sit at order 1100 so they draw above the others at 1000.
                if (tileType == 1)
                {
                    sprite.sortingOrder += 100;
                }
                GetBuildingAreaSprite(spriteStr, (_s, _m) =>
                {
                    sprite.sprite = _s;
                    sprite.material = _m;
                });
                mapTileArea[key] = sprite;
                mapTileAreaList.RemoveAt(0);
            }
            else
            {
                GameObject obj = new GameObject(key.ToString());
                obj.transform.SetParent(mapTileAreaGroup.transform);
                obj.layer = mapTileAreaGroup.gameObject.layer;
                obj.transform.localPosition = new Vector3((10 + u) * (mapView.tileSize.x / 2f) + ((10 + v) * (mapView.tileSize.x / 2f)),
                                                        -(((10 + v) * (mapView.tileSize.y / 2f)) - (10 + u) * (mapView.tileSize.y / 2f)));
                SpriteRenderer _sprite = obj.AddComponent<SpriteRenderer>();
                _sprite.sortingOrder = 1000;
                if (tileType == 1)
                {
                    _sprite.sortingOrder += 100;
                }
                GetBuildingAreaSprite(spriteStr, (_s, _m) =>
                {
                    _sprite.sprite = _s;
                    _sprite.material = _m;
                });
                mapTileArea[key] = _sprite;
            }
        }
    }

    /// <summary>
    /// 销毁地块类型
    /// </summary>
    public void ClearMapTileArea(int key)
    {
        // A real marker is pooled under the cache group, and the key is removed either way.
        if (mapTileArea.ContainsKey(key))
        {
            if (mapTileArea[key] != null)
            {
                mapTileArea[key].transform.SetParent(cachePoolGroup);
                mapTileAreaList.Add(mapTileArea[key]);
            }
            mapTileArea.Remove(key);
        }
    }

    public void ClearAllMapTileArea()
    {
        List<int> keys = new List<int>(mapTileArea.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            int key = keys[i];
            ClearMapTileArea(key);
        }
    }


    #endregion

    #region 夜晚灯特效表现
    /// <summary>
    /// 创建夜晚灯效果
    /// </summary>
    public void CreateNightLight(MapTileData _data)
    {
        // Night lights exist only on night maps, and only for tiles that supply a sprite name.
        if (!MapModel.Inst.IsNightMap || _data == null)
        {
            return;
        }
        string _mapSpriteName = _data.GetNightLightSpriteName();
        if (string.IsNullOrEmpty(_mapSpriteName))
        {
            return;
        }
        int key = MapUtils.UVToInt(_data.u, _data.v);
        if (!NightLightDic.ContainsKey(key))
        {
            // The key is reserved before the live-tile check, so a repeat call returns at the
            // ContainsKey guard.
            NightLightDic.Add(key, null);
            TileDataInfo data = mapView.GetLiveTile(_data.u, _data.v, true);
            if (data == null)
            {
                return;
            }
            if (NightLightCacheList.Count > 0)
            {
                GameObject objec = NightLightCacheList[0];
                objec.name = key.ToString();
                objec.gameObject.transform.SetParent(mapNightLightGroup);
                objec.gameObject.layer = mapNightLightGroup.gameObject.layer;
                // Placed at tile#'s world position. The sprite is set through GetNightSprite,
                // possibly after this method returns.
                objec.gameObject.transform.position = data.transform.Find("tile#").position;
                NightLightDic[key] = objec.gameObject;

                SpriteRenderer _sprite = objec.GetComponent<SpriteRenderer>();
                GetNightSprite(_mapSpriteName, (_s, _m) =>
                {
                    _sprite.sprite = _s;
                    _sprite.material = _m;
                });


                NightLightCacheList.RemoveAt(0);
            }
            else
            {
                //新创
                GameObject objec = new GameObject(key.ToString());
                objec.name = key.ToString();
                objec.gameObject.transform.SetParent(mapNightLightGroup);
                objec.gameObject.layer = mapNightLightGroup.gameObject.layer;
                objec.gameObject.transform.position = data.transform.Find("tile#").position;

                SpriteRenderer _sprite = objec.AddComponent<SpriteRenderer>();
                // A new light is created with sorting order 0.
                _sprite.sortingOrder = 0;
                GetNightSprite(_mapSpriteName, (_s, _m) =>
                {
                    _sprite.sprite = _s;
                    _sprite.material = _m;
                });
                NightLightDic[key] = objec.gameObject;
            }
        }
    }

    /// <summary>
    /// 销毁夜晚灯效果
    /// </summary>
    public void ClearNightLight(int key)
    {
        // A real light is pooled under the cache group, and the key is removed either way.
        if (NightLightDic.ContainsKey(key))
        {
            if (NightLightDic[key] != null)
            {
                NightLightDic[key].transform.SetParent(cachePoolGroup);
                NightLightCacheList.Add(NightLightDic[key]);
            }
            NightLightDic.Remove(key);
        }
    }

    public void ClearAllNightLight()
    {
        List<int> keys = new List<int>(NightLightDic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            int key = keys[i];
            ClearNightLight(key);
        }
    }

    public void GetNightSprite(string _name, CallBack<Sprite, Material> _callback)
    {
        // Same loading pattern as GetBuildingAreaSprite: sprites first, then the material inside
        // that callback, with one material stored under every sprite name.
        if (mapNightSpriteRGBCache == null || mapNightSpriteMatCache == null)
        {
            YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadAllSprites(mapNightSpritFloderPath
            , (Sprite[] sp, object[] refs) =>
            {
                YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadUIAssetAsync(mapNightSpritFloderMatPath, delegate (object Asset, object[] refs2)
                {
                    if (refs != null && mapNightSpriteRGBCache == null)
                    {
                        mapNightSpriteRGBCache = refs[0] as FrameWork.FResourceRef;
                    }
                    if (refs2 != null && mapNightSpriteMatCache == null)
                    {
                        mapNightSpriteMatCache = refs2[0] as FrameWork.FResourceRef;
                    }
                    for (int i = 0; i < sp.Length; i++)
                    {
                        mapNightSprite[sp[i].name] = sp[i];
                        mapNightMat[sp[i].name] = Asset as Material;
                    }
                    // An unknown name logs a warning and the callback never runs.
                    if (!mapNightSprite.ContainsKey(_name))
                    {
                        Log.Warning(mapNightSpritFloderMatPath + "无法找到贴图" + _name);
                        return;
                    }
                    _callback(mapNightSprite[_name], mapNightMat[_name]);

                });
            });
        }
        else
        {
            if (!mapNightSprite.ContainsKey(_name))
            {
                Log.Warning(mapNightSpritFloderMatPath + "无法找到贴图" + _name);
                return;
            }
            _callback(mapNightSprite[_name], mapNightMat[_name]);
        }
    }
    #endregion

    #region 夜晚反白特效表现
    public void ShowPointFog(int key)
    {
        // Fog is never shown on Local maps, without a view, or on points MapModel marks as
        // fog-free.
        if (MapModel.Inst.currMapType == MapType.Local)
        {
            return;
        }

        if (mapView == null)
        {
            return;
        }

        if (MapModel.Inst.IsNotFogPoint(key))
        {
            return;
        }

        Vector2 _uv = MapUtils.IntToUV(key);
        int u = (int)_uv.x;
        int v = (int)_uv.y;
        // u and v must each lie in 0 to tileDataUMaxNum - 1. Example: with 1200 that is 0 to 1199.
        if (u < 0 || u > mapView.tileDataUMaxNum - 1 || v < 0 || v > mapView.tileDataUMaxNum - 1)
        {
            return;
        }
        TileDataInfo data = mapView.GetLiveTile(u, v, true);
        if (data == null)
        {
            return;
        }

        if (!fogDic.ContainsKey(key))
        {
            if (fogSpriteList.Count > 0)
            {
                //复用
                SpriteRenderer spriteRenderer = fogSpriteList[0];
                // A reused renderer keeps the fog sprite and material it already had, so only its
                // name, parent and position change.
                spriteRenderer.name = key.ToString();
                spriteRenderer.transform.SetParent(mapFogGroup);
                spriteRenderer.gameObject.layer = mapFogGroup.gameObject.layer;
                spriteRenderer.transform.localPosition = new UnityEngine.Vector3((10 + u) * (mapView.tileSize.x / 2f) + ((10 + v) * (mapView.tileSize.x / 2f)),
                                                    -(((10 + v) * (mapView.tileSize.y / 2f)) - (10 + u) * (mapView.tileSize.y / 2f)));
                fogSpriteList.RemoveAt(0);
                fogDic[key] = spriteRenderer;
            }
            else
            {
                //新创
                GameObject obj = new GameObject(key.ToString());
                obj.transform.SetParent(mapFogGroup);
                obj.layer = mapFogGroup.gameObject.layer;
                obj.transform.localPosition = new UnityEngine.Vector3((10 + u) * (mapView.tileSize.x / 2f) + ((10 + v) * (mapView.tileSize.x / 2f)),
                                                        -(((10 + v) * (mapView.tileSize.y / 2f)) - (10 + u) * (mapView.tileSize.y / 2f)));
                SpriteRenderer _sprite = obj.AddComponent<SpriteRenderer>();
                // New fog renderers draw at order 1000 and get the shared fog sprite through
                // GetFogSprite.
                _sprite.sortingOrder = 1000;
                GetFogSprite("FogSprite", (_s, _m) =>
                {
                    _sprite.sprite = _s;
                    _sprite.material = _m;
                });
                fogDic[key] = _sprite;
            }
        }
    }

    public void HidePointFog(int key)
    {
        // A real renderer goes back under the cache group into fogSpriteList, and the key is
        // removed.
        if (!fogDic.ContainsKey(key))
        {
            return;
        }
        if (fogDic[key] != null)
        {
            fogDic[key].transform.SetParent(cachePoolGroup);
            fogSpriteList.Add(fogDic[key]);
        }
        fogDic.Remove(key);
    }

    public void GetFogSprite(string _name, CallBack<Sprite, Material> _callback)
    {
        // _name is used only in the warning. The callback always receives the single shared fog
        // sprite and default material.
        if (mapFogCache == null || defaultMatCache == null)
        {
            YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadAllSprites(mapFogPath
            , (Sprite[] sp, object[] refs) =>
            {
                YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadUIAssetAsync(_defaultMatPath, delegate (object Asset, object[] refs2)
                {
                    if (refs != null && mapFogCache == null)
                    {
                        mapFogCache = refs[0] as FrameWork.FResourceRef;
                    }
                    for (int i = 0; i < sp.Length; i++)
                    {
                        // Each sprite overwrites the field, so the last sprite in the folder
                        // becomes the fog sprite.
                        mapFogSprite = sp[i];
                    }
                    if (refs2 != null)
                    {
                        defaultMatCache = refs2[0] as FrameWork.FResourceRef;
                    }
                    defaultSpriteMat = Asset as Material;
                    _callback(mapFogSprite, defaultSpriteMat);
                });
            });
        }
        else
        {
            // Cached but no sprite found: warn and skip the callback.
            if (mapFogSprite == null)
            {
                Log.Warning("Ui/MapView/MapView_RGB无法找到贴图" + _name);
                return;
            }
            _callback(mapFogSprite, defaultSpriteMat);
        }

    }
    #endregion


    public void ClearAllEffectForMapTileUpdate(int key)
    {
        // Clears one tile across eleven effect kinds. The one-argument ClearBuildingArea removes
        // every building's range renderers on that tile.
        ClearProtect(key);
        ClearPosMonster(key);
        ClearCitySkinEffect(key);
        ClearCollectFlag(key);
        ClearBuildingArea(key);
        ClearArmamentAtkPoint(key);
        ClearTownTowerEffect(key);
        ClearMapBuildingBuildEffect(key);
        ClearMapTileArea(key);
        ClearNightLight(key);
        ClearFoodEffect(key);
    }

    /// <summary>
    /// 由于换地图几个逻辑层引用静态类，静态类必须要清下数据
    /// </summary>
    public void ClearData()
    {
        // Drops references only. No GameObject is destroyed or pooled here, so this relies on the
        // effect objects being disposed along with the view.
        if (LineList != null)
            LineList.Clear();

        if (monsterDir != null)
            monsterDir.Clear();

        if (ProtectDir != null)
            ProtectDir.Clear();

        if (collectFlagDir != null)
            collectFlagDir.Clear();

        monsterPool.Clear();

        ProtectList.Clear();

        collectFlagPoolList.Clear();

        materialDic.Clear();

        monsterMarkDir.Clear();

        citySkinDir.Clear();

        citySkinList.Clear();

        citySkinSpritCache.Clear();

        citySkinSprite.Clear();

        FightEffectDic.Clear();

        mapBuildingAreaDic.Clear();

        mapBuildingAreaList.Clear();

        mapBuildingAreaParent.Clear();

        SocArmamentAtkPointDic.Clear();

        mapTileArea.Clear();

        mapTileAreaList.Clear();

        // The building-area and night-light ref markers are nulled, so those sprite sets load
        // again on next use.
        mapBuildingAreaSpriteRGBCache = null;

        mapBuildingAreaSpriteMatCache = null;

        mapBuildingAreaSprite.Clear();

        mapBuildingAreaMat.Clear();

        townTowerEffectDir.Clear();

        townTowerEffectList.Clear();

        mapBuildingBuildEffectDir.Clear();

        mapBuildingBuildEffectList.Clear();

        NightLightDic.Clear();

        NightLightCacheList.Clear();

        mapNightSpriteRGBCache = null;

        mapNightSpriteMatCache = null;

        mapNightSprite.Clear();

        mapNightMat.Clear();

        fogDic.Clear();

        fogSpriteList.Clear();

        FoodEffectDic.Clear();

        FoodEffectList.Clear();

        // Pending bird and cloud timers are cancelled, and the bird reference is dropped so
        // CreateBrid can build one again.
        YoukiaCore.TimerManager.RemoveTimer(CreateBrid);

        YoukiaCore.TimerManager.RemoveTimer(RamdonShowCloud);

        brid = null;

        // No line loads are counted as pending after a reset.
        m_currentLineCount = 0;
    }

    public void Dispose()
    {
        // Clears the static instance so the next Inst access builds a new manager. Callers still
        // holding the old one keep using it.
        instance = null;
    }
}
