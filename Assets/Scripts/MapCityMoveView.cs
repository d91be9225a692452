/*
 * Shows a draggable city marker over the tile map so the player can pick a new city position.
 * Initialization reads the window start arguments (map view, current U/V tile, map zoom), places
 * the marker and the footprint rectangle on that tile, loads the city image or skin and fills the
 * cost label. Each drag event moves the marker inside screen margins and scrolls the map when the
 * marker hits a margin. RefreshView then maps the marker back to a tile, snaps the rectangle to it
 * and recolours its sides, which also sets the CanMove flags. SureClick reads those flags to show
 * a tip or call MapViewController.MoveCity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using FrameWork;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Resource;
/// <summary>
/// 城市移动
/// </summary>
public class MapCityMoveView : MonoSwitch
{
    /// <summary>
    /// EventTrigger on the city image that receives the drag events.
    /// </summary>
    private EventTrigger tirgger;

    /// <summary>
    /// moveNode follows the pointer freely, while moveRectNode is snapped to the tile under it.
    /// </summary>
    private RectTransform moveNode;
    private RectTransform moveRectNode;
    /// <summary>
    /// The four side images mark the footprint tiles and are coloured red, green or yellow per
    /// tile.
    /// </summary>
    private Image moveRectButtom;
    private Image moveRectTop;
    private Image moveRectLeft;
    private Image moveRectRight;
    private AorImage image;
    private MapTileView mapView;
    /// <summary>
    /// Drag delta in stage units summed since BeginDrag, added to originPos, the anchored position
    /// at drag start.
    /// </summary>
    private Vector2 offsetPos = Vector2.zero;
    private Vector2 originPos;

    /// <summary>
    /// Tile under the marker: set from the start arguments, then updated by every RefreshView, and
    /// sent by SureClick.
    /// </summary>
    private int nowPosU;
    private int nowPosV;
    /// <summary>
    /// CanMove is the AND of the tile, watch tower, town area and sight flags; CanMove_NearTown is
    /// not part of it and only adds a confirm popup.
    /// </summary>
    private bool CanMove = false;
    private bool CanMoveForMapTile = false;
    private bool CanMoveForWatchTower = false;
    private bool CanMoveForTownArea = false;
    private bool CanMoveSight = false;
    private bool CanMove_NearTown = false;
    /// <summary>
    /// Nearest town found by the last colour update; SureClick reads its name and level for the
    /// town area tip.
    /// </summary>
    private MiniMapTownData _nearestData;
    private int _userLevel;
    private Color red = Color.red;
    private Color green = Color.green;
    /// <summary>
    /// Colour for a buildable tile that lies near a town area.
    /// </summary>
    private Color yellow = new Color32(180, 150, 30, 255);

    //确认按钮
    private AorButton sureBtn;
    //取消按钮
    private AorButton cancelBtn;
    private Text costText;

    private AorUIManager uiManager;
    /// <summary>
    /// Map zoom from the start arguments; it scales the marker, the rectangle and the skin
    /// particles.
    /// </summary>
    private float mapzoonscale = 1;
    /// <summary>
    /// Stay zero unless the device is an iPhone X; SyncUIPosition subtracts them from screen
    /// coordinates.
    /// </summary>
    private float amendX;
    private float amendY;
    private float uiscale = 1;

    /// <summary>
    /// Skin instance currently attached under the image; a new load destroys and replaces it.
    /// </summary>
    private GameObject citySkinGo;

    public override void OnAwake()
    {
        base.OnAwake();
        moveNode = transform.Find("moveNode").GetComponent<RectTransform>();
        image = moveNode.Find("image").GetComponent<AorImage>();

        moveRectNode = transform.Find("rectNode").GetComponent<RectTransform>();
        moveRectButtom = moveRectNode.transform.Find("buttom").GetComponent<Image>();
        moveRectTop = moveRectNode.transform.Find("top").GetComponent<Image>();
        moveRectRight = moveRectNode.transform.Find("right").GetComponent<Image>();
        moveRectLeft = moveRectNode.transform.Find("left").GetComponent<Image>();

        // On the cross server only the bottom side stays visible, so the footprint is a single
        // tile and the image is recentred on it.
        if (CrossBattleModel.Inst.IsInServer)
        {
            moveRectTop.gameObject.SetActive(false);
            moveRectRight.gameObject.SetActive(false);
            moveRectLeft.gameObject.SetActive(false);
            image.transform.localPosition = Vector2.zero;
        }

        var background = transform.Find("background");
        var trigger = background.GetComponent<EventTrigger>();
        // Assigning a new list drops any entries set on the prefab, so releasing the pointer on
        // the background only closes the window.
        trigger.triggers = new List<EventTrigger.Entry>();
        GameUtils.AddUnityEvent(trigger, EventTriggerType.PointerUp, OnPointerUpBack);

        tirgger = image.GetComponent<EventTrigger>();
        // Same reset for the image, so the three drag handlers are its only entries.
        tirgger.triggers = new List<EventTrigger.Entry>();
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.BeginDrag, OnBeginDarg);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.Drag, OnDarg);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.EndDrag, OnEndDarg);

        sureBtn = moveNode.Find("SureButton").GetComponent<AorButton>();
        sureBtn.onClick.AddListener(this.SureClick);

        costText = moveNode.Find("Cost").GetComponent<Text>();

        uiManager = Main.Inst.GetManager<AorUIManager>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        //转移到最上层
        this.transform.SetAsLastSibling();
        _userLevel = PlayerModel.Inst.Lv;
        // Arguments are expected in the order map view, int U, int V, float zoom; the unboxing
        // casts throw if the types differ.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapCityMoveWin);
        mapView = args[0] as MapTileView;
        nowPosU = (int)args[1];
        nowPosV = (int)args[2];
        mapzoonscale = (float)args[3];
        uiscale = uiManager.GetHeightBaseMode().x;
        // On an iPhone X, uiscale is divided by 0.965, amendX becomes half the gap between canvas
        // pixel width and scaled stage width, and amendY becomes 1.75% of canvas height.
        if (CommonModel.Inst.IsIphoneX)
        {
            uiscale /= 0.965f;
            var canvas = uiManager.transform.Find("AorUICanvas#").GetComponent<Canvas>();
            var rect = canvas.pixelRect;
            amendX = (rect.width - uiManager.Stage.sizeDelta.x * uiManager.StageScale.x) * 0.5f;
            amendY = 0.0175f * rect.height;
        }
        this.SyncUIPosition(nowPosU, nowPosV, moveNode.GetComponent<RectTransform>());
        // Copying the marker position makes the rectangle start on the same tile before any drag.
        this.moveRectNode.transform.localPosition = this.moveNode.transform.localPosition;
        UpdateRectColor(nowPosU, nowPosV);

        var canvaGroup = this.moveRectNode.GetComponent<CanvasGroup>();
        // Fades to 0.1 over 0.6 s and then to 0.3 over 0.6 s; OnComplete restarts the sequence, so
        // the pulse repeats until the view goes away.
        var seq = DOTween.Sequence();
        var tweenIn = canvaGroup.DOFade(0.1f, 0.6f);
        var tweenOut = canvaGroup.DOFade(0.3f, 0.6f);
        seq.Append(tweenIn).Append(tweenOut).OnComplete(() =>
        {
            seq.Restart();
        });
        var rectScale = this.transform.Find("moveRect");
        Vector3 scale;
        // Undoes the stage scale and applies the UI and map zoom, e.g. StageScale.x 2, uiscale 1,
        // zoom 0.5 gives 0.25 on all three nodes.
        this.moveRectNode.localScale = scale = this.moveNode.localScale = Vector3.one / uiManager.StageScale.x * uiscale * mapzoonscale;
        rectScale.localScale = scale;
    
        //创建城市皮肤
        if (!CrossBattleModel.Inst.IsInServer)
        {
            ResSkinData skinData = ResSkinModel.Inst.GetMineSkinData(ResSkinType.MapCity);
            // The default skin draws the atlas sprite chosen by the lord mansion level; any other
            // skin clears the image and puts a loaded prefab under it.
            if (skinData.IsDefaultSkin)
            {
                byte cityData = TileMapData.GetIdForCityLv(BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion)); //城镇主ID
                string path = SeasonModel.Instance.GetCurSeasonConfig().mapResPath;
                image.LoadImage(path + "tilesAtlas3_RGB", TileMapData.GetDataSpriteName(cityData),
                    (AorImage _image) => { _image.SetNativeSize(); }, path + "tilesAtlas3_Mat");
            }
            else
            {
                image.LoadImage(null, null);
                CreateSkinCity(skinData);
            }
        }
        else
        {
            // The cross server always shows one fixed sprite id from the same atlas.
            int cityData = 239;
            string path = SeasonModel.Instance.GetCurSeasonConfig().mapResPath;
            image.LoadImage(path + "tilesAtlas3_RGB", TileMapData.GetDataSpriteName(cityData),
                (AorImage _image) => { _image.SetNativeSize(); }, path + "tilesAtlas3_Mat");
        }

        var item = BagManager.GetItemConfigByChildType(ItemChildType.adv_city_move);
        // One advanced move item is shown as the cost when the bag holds at least one; otherwise
        // the cost is the Advance_CityMoveCost global in the Res_Rmb resource.
        if (item != null && BagManager.Inst.CheckItemCountEnough(item.id, 1, false))
        {
            costText.text = BriefTextPicHandler.GetPicString(item) + "1";
        }
        else
        {
            costText.text = BriefTextPicHandler.GetPicString(ResType.Res_Rmb) + GameUtils.GetGlobalDef(GlobalDef.Advance_CityMoveCost).ToString();
        }
        BriefTextPicHandler.ShowLabel(costText, 0.8f);

        cancelBtn = moveNode.Find("CancelButton").GetComponent<AorButton>();
        cancelBtn.onClick.AddListener(this.Close);
        // Both handlers are removed again in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefrehMapBuildAndMove, RefreshView);
        Main.Inst.GlobalEvent.AddEvent(eName.OnDayAndNightChange, RefreshCitySkin);
    }

    /// <summary>
    /// Rebuilds a non-default skin on day and night change so its tint follows the night colour;
    /// the default sprite is left as it is.
    /// </summary>
    private void RefreshCitySkin(params object[] args)
    {
        ResSkinData skinData = ResSkinModel.Inst.GetMineSkinData(ResSkinType.MapCity);
        if (!skinData.IsDefaultSkin)
        {
            CreateSkinCity(skinData);
        }
    }

    private void OnPointerUpBack(BaseEventData data)
    {
        Close();
    }

    /// <summary>
    /// Resets the offset from the marker's current position, so each drag continues from where the
    /// last one left off.
    /// </summary>
    private void OnBeginDarg(BaseEventData data)
    {
        PointerEventData pointerEvent = data as PointerEventData;
        originPos = moveNode.anchoredPosition;
        offsetPos = Vector2.zero;
        SetNodePosition(pointerEvent);
    }

    private void OnDarg(BaseEventData data)
    {
        PointerEventData pointerEvent = data as PointerEventData;
        SetNodePosition(pointerEvent);
    }
    private void OnEndDarg(BaseEventData data)
    {
        PointerEventData pointerEvent = data as PointerEventData;
        SetNodePosition(pointerEvent);
    }

    /// <summary>
    /// Dividing the pointer delta by StageScale turns screen pixels into anchored stage units.
    /// </summary>
    private void SetNodePosition(PointerEventData eve)
    {
        var screenOffsetX = eve.delta.x / uiManager.StageScale.x;
        var screenOffsetY = eve.delta.y / uiManager.StageScale.y;
        this.offsetPos.x += screenOffsetX;
        this.offsetPos.y += screenOffsetY;
        // The x range is 254 to maxY and the y range is 170 to maxX, e.g. Screen.width 1920 with
        // StageScale.x 1.5 gives an x upper bound of 1280 - 230 = 1050.
        float minX = 254f;
        float maxY = Screen.width / uiManager.StageScale.x - 230;
        float minY = 170;
        float maxX = Screen.height / uiManager.StageScale.y - 210;
        Vector3 movePos = originPos + offsetPos;
        int horizontalDirevtion = 0;
        int verticalDirervtion = 0;
        // A position past a margin records a scroll direction toward the inside of the screen
        // before the clamp hides it.
        if (movePos.x < minX)
        {
            horizontalDirevtion = 1;
        }
        else if (movePos.x > maxY)
        {
            horizontalDirevtion = -1;
        }
        if (movePos.y < minY)
        {
            verticalDirervtion = 1;
        }
        else if (movePos.y > maxX)
        {
            verticalDirervtion = -1;
        }
        movePos.x = Mathf.Clamp(movePos.x, minX, maxY);
        movePos.y = Mathf.Clamp(movePos.y, minY, maxX);
        moveNode.anchoredPosition = movePos;
        if (horizontalDirevtion != 0 || verticalDirervtion != 0)
        {
            // While the pointer stays past a margin, each drag event scrolls the map by 64
            // horizontal or 32 vertical units times StageScale.
            mapView.SetMapPosition(new Vector3(horizontalDirevtion * 64 * uiManager.StageScale.x, verticalDirervtion * 32 * uiManager.StageScale.y));
        }
        // The marker moved and the map may have scrolled, so the tile under it is read again.
        RefreshView();
    }

    /// <summary>
    /// Also runs on the RefrehMapBuildAndMove event, where its arguments are ignored.
    /// </summary>
    private void RefreshView(params object[] args)
    {
        // Marker world position goes through the UI camera to a screen point, which the map view
        // turns into tile U and V.
        Vector3 pos = uiManager.UICamera.WorldToScreenPoint(moveNode.transform.position);
        int[] tilePoint = mapView.getLiveTileInScreenPos(pos);
        nowPosU = tilePoint[0];
        nowPosV = tilePoint[1];
        SyncUIPosition(nowPosU, nowPosV, moveRectNode);
        UpdateRectColor(nowPosU, nowPosV);
    }

    //同步界面位置
    private void SyncUIPosition(int u, int v, RectTransform rect)
    {
        Vector3 pos = mapView.getWorldPosByUVIndex(u, v);
        pos = mapView.viewCamera.WorldToScreenPoint(pos);
        float posX = pos.x - amendX;
        float posY = pos.y - amendY;
        pos = new Vector3(posX / uiManager.StageScale.x, posY / uiManager.StageScale.y, 0);
        rect.anchoredPosition = pos;
    }

    //参考界面 改变边框颜色
    private void UpdateRectColor(int u, int v)
    {
        if (!CrossBattleModel.Inst.IsInServer)
        {
            UpdateCommonColor(u, v);
        }
        else
        {
            UpdateCrossBattleServerColor(u, v);
        }
    }

    /// <summary>
    /// The footprint is the 2x2 block (u,v), (u,v-1), (u+1,v-1), (u+1,v); each tile must pass the
    /// tile, watch tower and town area checks.
    /// </summary>
    private void UpdateCommonColor(int u, int v)
    {
        // A tile passes when its map data allows a city and it is inside the map area.
        bool isGreenBottom = TileMapData.IsCanBuildCity(mapView.GetDataForUV(u, v)) && !mapView.IsOutArea(u, v);
        bool isGreenTop = TileMapData.IsCanBuildCity(mapView.GetDataForUV(u, v - 1)) && !mapView.IsOutArea(u, v - 1);
        bool isGreenRight = TileMapData.IsCanBuildCity(mapView.GetDataForUV(u + 1, v - 1)) && !mapView.IsOutArea(u + 1, v - 1);
        bool isGreenLeft = TileMapData.IsCanBuildCity(mapView.GetDataForUV(u + 1, v)) && !mapView.IsOutArea(u + 1, v);

        // The tile model's spriteId is looked up only for tiles that already passed.
        if (isGreenBottom)
        {
            isGreenBottom = TileMapData.IsCanBuildCity(MapModel.Inst.FindTileMapData(mapView, u, v).spriteId);
        }

        if (isGreenTop)
        {
            isGreenTop = TileMapData.IsCanBuildCity(MapModel.Inst.FindTileMapData(mapView, u, v - 1).spriteId);
        }

        if (isGreenRight)
        {
            isGreenRight = TileMapData.IsCanBuildCity(MapModel.Inst.FindTileMapData(mapView, u + 1, v - 1).spriteId);
        }

        if (isGreenLeft)
        {
            isGreenLeft = TileMapData.IsCanBuildCity(MapModel.Inst.FindTileMapData(mapView, u + 1, v).spriteId);
        }

        CanMoveForMapTile = isGreenBottom && isGreenTop && isGreenRight && isGreenLeft;

        //监看塔逻辑添加
        bool isBottomWatchWTower = true;
        bool isTopWatchWTower = true;
        bool isRightWatchWTower = true;
        bool isLeftWatchWTower = true;
        var allTileData = MapModel.Inst.GetAllTileDataMap();
        //过滤出建筑数据
        allTileData = allTileData.FindAll(_v => ((_v is MapTileTownBuildingData) &&
        (_v as MapTileTownBuildingData).BuildingType.Equals(MapBuildingEffectType.WatchTower)));
        for (int i = 0; i < allTileData.Count; i++)
        {
            MapTileTownBuildingData bd = allTileData[i] as MapTileTownBuildingData;
            // Only towers of towns that are not the player's own block tiles inside their current
            // effect area.
            if (!bd.parentTown.IsMineTown)
            {
                if (isBottomWatchWTower)
                {
                    isBottomWatchWTower = !bd.IsInCurrEffectArea(u, v);
                }
                if (isTopWatchWTower)
                {
                    isTopWatchWTower = !bd.IsInCurrEffectArea(u, v - 1);
                }
                if (isRightWatchWTower)
                {
                    isRightWatchWTower = !bd.IsInCurrEffectArea(u + 1, v - 1);
                }
                if (isLeftWatchWTower)
                {
                    isLeftWatchWTower = !bd.IsInCurrEffectArea(u + 1, v);
                }

                //全部被占，就不用再判断这些数据了
                if (!isBottomWatchWTower && !isTopWatchWTower && !isRightWatchWTower && !isLeftWatchWTower)
                {
                    break;
                }
            }
        }
        
        CanMoveForWatchTower = isBottomWatchWTower && isTopWatchWTower && isRightWatchWTower && isLeftWatchWTower;


        bool outSize;
        bool outSizeTop;
        bool outSizeRight;
        bool outSizeLeft;
        // The range argument 4 is passed for the 2x2 footprint; it returns the nearest town and
        // one out-of-range flag per corner.
        MapModel.Inst.HasNearTownData(u, v, 4, out _nearestData, out outSize, out outSizeTop, out outSizeRight, out outSizeLeft);
        bool isUnlockCommonTown = false;
        if (_nearestData != null)
        {
            // Town area blocks only while the nearest town's unlockCommonTownLimitLv is above the
            // player level, e.g. limit 20 blocks a level 15 player but a level 25 player has all
            // flags cleared.
            isUnlockCommonTown = ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(_nearestData.Lv).unlockCommonTownLimitLv > _userLevel;
            if (!isUnlockCommonTown)
            {
                outSize = false;
                outSizeTop = false;
                outSizeRight = false;
                outSizeLeft = false;
            }
        }

        CanMoveForTownArea = !outSize && !outSizeTop && !outSizeRight && !outSizeLeft;

        CanMove_NearTown = MapModel.Inst.IsCityPosNearTownArea(u, v, MapModel.Inst.m_nMapCityModelLimitSize);

        //检测是否在城镇视线内
        CanMoveSight = true;

        // Each side image takes the tile flags of one footprint tile, pairing top with (u+1,v-1),
        // right with (u+1,v) and left with (u,v-1).
        UpdateColor(moveRectButtom, isGreenBottom && isBottomWatchWTower && !outSize, u, v);
        UpdateColor(moveRectTop, isGreenRight && isRightWatchWTower && !outSizeTop, u + 1, v - 1);
        UpdateColor(moveRectRight, isGreenLeft && isLeftWatchWTower && !outSizeLeft, u + 1, v);
        UpdateColor(moveRectLeft, isGreenTop && isTopWatchWTower && !outSizeRight, u, v - 1);

        CanMove = CanMoveForMapTile && CanMoveForWatchTower && CanMoveForTownArea && CanMoveSight;
    }

    /// <summary>
    /// Cross server version checks only tile (u,v), passes range 1 to the town search and takes
    /// sight from the fog state.
    /// </summary>
    private void UpdateCrossBattleServerColor(int u, int v)
    {
        bool isGreenBottom = TileMapData.IsCanBuildCity(mapView.GetDataForUV(u, v)) && !mapView.IsOutArea(u, v);
        if (isGreenBottom)
        {
            isGreenBottom = TileMapData.IsCanBuildCity(MapModel.Inst.FindTileMapData(mapView, u, v).spriteId);
        }

        CanMoveForMapTile = isGreenBottom;

        //监看塔逻辑添加
        bool isBottomWatchWTower = true;
        var allTileData = MapModel.Inst.GetAllTileDataMap();
        //过滤出建筑数据
        allTileData = allTileData.FindAll(_v => ((_v is MapTileTownBuildingData) &&
        (_v as MapTileTownBuildingData).BuildingType.Equals(MapBuildingEffectType.WatchTower)));
        for (int i = 0; i < allTileData.Count; i++)
        {
            MapTileTownBuildingData bd = allTileData[i] as MapTileTownBuildingData;
            if (!bd.parentTown.IsMineTown)
            {
                if (isBottomWatchWTower)
                {
                    isBottomWatchWTower = !bd.IsInCurrEffectArea(u, v);
                }

                //只要有一个被占，就不用再判断这些数据了
                if (!isBottomWatchWTower)
                {
                    break;
                }
            }
        }

        CanMoveForWatchTower = isBottomWatchWTower;


        bool outSize;
        bool outSizeTop;
        bool outSizeRight;
        bool outSizeLeft;
        MapModel.Inst.HasNearTownData(u, v, 1, out _nearestData, out outSize, out outSizeTop, out outSizeRight, out outSizeLeft);
        bool isUnlockCommonTown = false;
        if (_nearestData != null)
        {
            isUnlockCommonTown = ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(_nearestData.Lv).unlockCommonTownLimitLv > _userLevel;
            if (!isUnlockCommonTown)
            {
                outSize = false;
                outSizeTop = false;
                outSizeRight = false;
                outSizeLeft = false;
            }
        }

        CanMoveForTownArea = !outSize;

        // Cleared here, so SureClick on the cross server moves without the near town popup.
        CanMove_NearTown = false;
        //检测是否在城镇视线内
        int InfoUV = MapUtils.UVToInt(u, v);
        // The tile is packed into one int for the fog lookup, and a fogged tile blocks the move.
        CanMoveSight = MapModel.Inst.IsNotFogPoint(InfoUV);

        UpdateColor(moveRectButtom, isGreenBottom && isBottomWatchWTower && !outSize && CanMoveSight, u, v);

        CanMove = CanMoveForMapTile && CanMoveForWatchTower && CanMoveForTownArea && CanMoveSight;
    }

    /// <summary>
    /// Blocked tiles are red; a passing tile is yellow when it lies near a town area outside the
    /// cross server, and green otherwise.
    /// </summary>
    private void UpdateColor(Image img, bool bGreen, int u, int v)
    {
        if (bGreen)
        {
            if (!CrossBattleModel.Inst.IsInServer)
            {
                if (MapModel.Inst.IsPointNearTownArea(u, v, MapModel.Inst.m_nMapCityModelLimitSize))
                {
                    img.color = yellow;
                }
                else
                {
                    img.color = green;
                }
            }
            else
            {
                img.color = green;
            }
        }
        else
        {
            img.color = red;
        }
    }

    /// <summary>
    /// 创建皮肤城市
    /// </summary>
    /// <param name="_skinData"></param>
    private void CreateSkinCity(ResSkinData _skinData)
    {
        // Two asynchronous steps run in turn: first the season sprite for the skin, then the
        // prefab at the first configured path.
        MapEffectManage.Inst.GetCitySkinSeasonSprite(_skinData.Config, (Sprite _sprite) =>
        {
            string path = _skinData.Config.path[0];
            var _loader = YKApplication.Instance.GetManager<ResourcesManager>();
            _loader.LoadObject(path, (res) =>
            {
                var go = res as FResourceRefKeeper;
                if (res == null)
                {
                    return;
                }
                // Unity's overloaded null check is true once the view is destroyed, so a load that
                // finishes late destroys its own result.
                if (this == null || gameObject == null)
                {
                    UnityEngine.Object.Destroy(go.gameObject);
                    return;
                }
                // Destroying the previous instance keeps only one skin under the image when skins
                // are rebuilt.
                if (citySkinGo != null)
                {
                    UnityEngine.Object.Destroy(citySkinGo.gameObject);
                }
                citySkinGo = go.gameObject;
                go.name = _skinData.Sid.ToString();
                go.gameObject.transform.SetParent(image.transform, false);
                go.gameObject.transform.localScale = Vector3.one;
                go.transform.SetLayer(image.gameObject.layer);
                // The first child is reset to the image origin so the skin sits centred on the
                // marker.
                go.gameObject.transform.GetChild(0).localPosition = Vector3.zero;
                var grayColor = Color.white;
                // At night the sprite gets the player city night tint instead of white.
                if (MapModel.Inst.IsNightMap)
                {
                    grayColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.PlayerCity);
                }
                SpriteRenderer srenderer = go.transform.Find("effect/plane_3a").GetComponent<SpriteRenderer>();
                srenderer.sprite = _sprite;
                srenderer.color = grayColor;
                var uiParticleScale = go.gameObject.AddComponent<UIParticleScale_Map>();
                uiParticleScale.SetScale(mapzoonscale);
                // Toggling the object off and on makes its components go through OnDisable and
                // OnEnable again after the sprite, tint and particle scale are set.
                go.gameObject.SetActive(false);
                go.gameObject.SetActive(true);
            });
        });
    }
    /// <summary>
    /// Closing goes through the window manager, which also owns opening this window with its start
    /// arguments.
    /// </summary>
    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapCityMoveWin);
    }

    /// <summary>
    /// Checks run in the order sight, town area, tile, watch tower, each with its own tip except
    /// the tile check, which returns silently.
    /// </summary>
    void SureClick()
    {
        if (!CanMoveSight)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip_4"), 0.5f);
            return;
        }
        if (!CanMoveForTownArea)
        {
            // The tip fills in the nearest town's name, its level and the player level needed to
            // unlock it.
            PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip", new string[]{_nearestData.config.name,
                _nearestData.Lv.ToString(),
                ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(_nearestData.Lv).unlockCommonTownLimitLv.ToString()}), 0.5f);
            return;
        }

        if (!CanMoveForMapTile)
        {
            return;
        }
        if (!CanMoveForWatchTower)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip_2"), 0.5f);
            return;
        }

        // A final guard in case the combined flag disagrees with the single checks above.
        if (!CanMove)
        {
            return;
        }

        // Near a town area the move waits for a confirm popup, whose text depends on whether the
        // player is protected, and the move and close run only on confirm.
        if (CanMove_NearTown)
        {
            bool _isin = PlayerModel.Inst.CheckIsProtectedState();
            if (_isin)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_MapMove_LimitByProtect", new object[] { MapModel.Inst.m_nMapCityModelLimitSize }), "", "", "", (object[] arg)=>
                {
                    MapViewController.MoveCity(nowPosU, nowPosV);
                    Close();
                });
            }
            else
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_MapMove_NearTown", new object[] { MapModel.Inst.m_nMapCityModelLimitSize }), "", "", "", (object[] arg)=>
               {
                   MapViewController.MoveCity(nowPosU, nowPosV);
                   Close();
               });
            }
        }
        else
        {
            // Otherwise the move request is sent at once and the window closes.
            MapViewController.MoveCity(nowPosU, nowPosV);
            Close();
        }
    }
    /// <summary>
    /// Removes the two global handlers that Initialization registered.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefrehMapBuildAndMove, RefreshView);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnDayAndNightChange, RefreshCitySkin);
    }
}
