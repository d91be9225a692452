/*
 * Shows a building image that the player drags across the map to choose a tile for placing or
 * moving a building. A footprint of area tiles follows it and snaps to the tile under the image. A
 * reference tile turns green or red depending on whether building is allowed there. Initialization
 * reads its start arguments from the window manager, places both nodes on the starting tile and
 * subscribes to global events. Each drag event moves the image within screen margins, scrolls the
 * map when the image is pushed against a margin, then works out the tile again and checks whether
 * it can be built on. Confirming passes the chosen tile and context to the caller's callback, and
 * only does so when building is allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaCore;
using DG.Tweening;

#pragma warning disable 0414
public class MapBuildAndMoveView : MonoSwitch
{
    /// <summary>
    /// Drag deltas accumulated since the drag began, in stage units. They are added to originPos to
    /// get the image position.
    /// </summary>
    Vector2 offsetPos = Vector2.zero;

    EventTrigger tirgger;
    RectTransform moveNode;

    RectTransform moveRectNode;

    AorImage image;

    MapTileView mapView;

    Vector2 originPos;

    /// <summary>
    /// Tile under the image, updated by RefreshView and handed to the confirm callback.
    /// </summary>
    int nowPosU;
    int nowPosV;

    /// <summary>
    /// Combined result of all placement checks, set by UpdateRectColor and checked by SureClick.
    /// </summary>
    bool CanBuild = false;
    bool CanBuildForPoint = false;
    bool CanBuildForWatchTower = false;
    AorButton sureBtn;
    AorButton cancelBtn;
    Text costText;
    AorUIManager uiManager;

    /// <summary>
    /// Screen-pixel corrections that SyncUIPosition subtracts. They stay zero unless the device is
    /// an iPhone X.
    /// </summary>
    float amendX = 0.0f;
    float amendY = 0.0f;

    AorImage tilePref;

    MapBuildingConfig buildConfig;
    MapTileBuildingData buildData;

    MiniMapTownData townData;

    List<AorImage> areaTileList;
    CallBack<object[]> sureClickCallBack;
    float mapzoonscale = 1.0f;
    float uiscale = 1.0f;

    public override void OnAwake()
    {
        base.OnAwake();

        // Children are found by name. rectNode's first child is the reference tile whose size
        // spaces the footprint and whose color shows buildability.
        moveNode = base.transform.Find("moveNode").GetComponent<RectTransform>();

        image = moveNode.Find("image").GetComponent<AorImage>();
        moveRectNode = base.transform.Find("rectNode").GetComponent<RectTransform>();
        tilePref = moveRectNode.GetChild(0).GetComponent<AorImage>();
        Transform back = base.transform.Find("background");

        EventTrigger backtirgger = back.GetComponent<EventTrigger>();
        // Replacing the list drops any entries set on the prefab, so only the handlers added here
        // fire.
        backtirgger.triggers = new List<EventTrigger.Entry>();
        // Releasing the pointer anywhere on the background closes the window.
        GameUtils.AddUnityEvent(backtirgger, EventTriggerType.PointerUp, new UnityEngine.Events.UnityAction<BaseEventData>(this.OnPointerUpBack));

        tirgger = this.image.GetComponent<EventTrigger>();
        tirgger.triggers = new List<EventTrigger.Entry>();

        GameUtils.AddUnityEvent(tirgger, EventTriggerType.BeginDrag, new UnityEngine.Events.UnityAction<BaseEventData>(this.OnBeginDarg));
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.Drag, new UnityEngine.Events.UnityAction<BaseEventData>(this.OnDarg));
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.EndDrag, new UnityEngine.Events.UnityAction<BaseEventData>(this.OnEndDarg));

        sureBtn = moveNode.Find("SureButton").GetComponent<AorButton>();
        costText = moveNode.Find("Cost").GetComponent<Text>();

        uiManager = Main.Inst.GetManager<AorUIManager>();

        areaTileList = new List<AorImage>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Moves the window to the end of its parent's children so it draws over its siblings.
        this.transform.SetAsLastSibling();
        // Argument layout: 0 map view, 1 button title, 2 optional starting tile, 3 confirm
        // callback, 4 existing building data or a config, 5 town data (read only with a config).
        object[] parm = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBuildAndMoveView);
        mapView = parm[0] as MapTileView;
        mapzoonscale = MapFuncMenuManage.Inst.UIScale;
        string title = parm[1] as string;
        TileMapData45R tileDataUIOrg = parm[2] as TileMapData45R;
        if (tileDataUIOrg != null)
        {
            nowPosU = tileDataUIOrg.u;
            nowPosV = tileDataUIOrg.v;
        }
        else
        {
            // With no starting tile, the overlay opens on the map view's current logic index.
            nowPosU = mapView.logicIndexU;
            nowPosV = mapView.logicIndexV;
        }
        sureClickCallBack = parm[3] as CallBack<object[]>;
        // Existing building data carries its own config. A bare config has no building data and
        // comes with town data instead.
        if (parm[4] is MapTileBuildingData)
        {
            buildData = parm[4] as MapTileBuildingData;
            buildConfig = buildData.Config;
        }
        else if (parm[4] is MapBuildingConfig)
        {
            buildConfig = parm[4] as MapBuildingConfig;
            townData = parm[5] as MiniMapTownData;
        }

        sureBtn.transform.Find("Text").GetComponent<Text>().text = title;
        sureBtn.onClick.AddListener(SureClick);

        uiscale = uiManager.GetHeightBaseMode().x;
        if (CommonModel.Inst.IsIphoneX)
        {
            // iPhone X only: dividing by 0.965 enlarges slightly, e.g. 1.0 becomes about 1.036.
            // amendX is half the pixel gap beside the scaled stage, e.g. (2436 - 1334*1.6) * 0.5 =
            // 150.8. amendY is 1.75% of canvas height, e.g. 1125 gives about 19.7.
            uiscale = uiscale / 0.965f;
            Canvas uiCanvas = uiManager.transform.Find("AorUICanvas#").GetComponent<Canvas>();
            Rect rect = uiCanvas.pixelRect;

            amendX = (rect.width - (uiManager.Stage.sizeDelta.x * uiManager.StageScale.x)) * 0.5f;
            amendY = (0.0175f) * rect.height;

        }
        // Both nodes start on the same tile, so the footprint begins under the image.
        SyncUIPosition(nowPosU, nowPosV, moveNode.GetComponent<RectTransform>());
        moveRectNode.transform.localPosition = moveNode.transform.localPosition;
        UpdateRectColor(nowPosU, nowPosV);

        CanvasGroup ShadowFadeCanvasg = moveRectNode.GetComponent<CanvasGroup>();

        // Fades the footprint group to 0.1, then to 0.3, 0.6 seconds each. Restarting on
        // completion makes the pulse loop until the object is destroyed.
        Sequence seq = DOTween.Sequence();
        Tweener tw0 =  ShadowFadeCanvasg.DOFade(0.1f, 0.6f);
        Tweener tw1 = ShadowFadeCanvasg.DOFade(0.3f, 0.6f);
        seq.Append(tw0).Append(tw1).OnComplete(() => { seq.Restart(true); });
        Transform moveRect = base.transform.Find("moveRect");
        // Cancels the stage scale and applies UI and map zoom, e.g. stage scale 2, uiscale 1, zoom
        // 1 gives 0.5.
        moveRectNode.localScale = moveNode.localScale = Vector3.one / uiManager.StageScale.x * uiscale * mapzoonscale;
        moveRect.localScale = moveRectNode.localScale;

        string dir = SeasonModel.Instance.GetCurSeasonConfig().mapResPath;
        // An existing building keeps its current icon. A new one uses the first sprite path in its
        // config.
        string mapIcon = (buildData == null ? buildConfig.mapSpritePath[0] : buildData.currentMapIcon);

        image.LoadImage(dir + "tilesAtlas4_RGB", mapIcon, (AorImage _image) =>
        {
            _image.SetNativeSize();
        }, dir+"tilesAtlas4_Mat");

        cancelBtn = moveNode.Find("CancelButton").GetComponent<AorButton>();
        cancelBtn.onClick.AddListener(Close);

        InitAreaTile();


        RefreshIconGray();
        // Outside code can raise this event to make the overlay reread its tile, for example after
        // the map moves.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefrehMapBuildAndMove, RefreshView);
        Main.Inst.GlobalEvent.AddEvent(eName.OnDayAndNightChange, RefreshIconGray);
    }

    /// <summary>
    /// Tints the image white by day and with the night map-building color while the map is in night
    /// mode.
    /// </summary>
    void RefreshIconGray(params object[] args)
    {
        Color color = Color.white;
        if (MapModel.Inst.IsNightMap)
        {
            color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.MapBuilding);
        }
        image.color = color;
    }
    /// <summary>
    /// Builds the footprint once around local tile (0,0) inside moveRectNode, so it moves with that
    /// node. Temporary level 1 data supplies CurrAreaSize.
    /// </summary>
    public void InitAreaTile()
    {
        MapTileBuildingData tmpBuildData = new MapTileBuildingData();
        tmpBuildData.InfoSid = (int)buildConfig.id;
        tmpBuildData.spriteId = buildConfig.spriteId;
        tmpBuildData.u = 0;
        tmpBuildData.v = 0;
        tmpBuildData.ServerLv = 1;
        tmpBuildData.buildingServceState = MapBuildingState.Idle;
        List<Vector2> ps = MapUtils.GetMapInfoAreaVector2PosList(tmpBuildData.u, tmpBuildData.v, tmpBuildData.CurrAreaSize, 1, true);
        Dictionary<Vector2, MapBuildingTileAreaType> dics = MapUtils.GetMapBuildingAreaTypeListForKeyWithVector2(ps, true, true);
        List<Vector2> keyList = new List<Vector2>(dics.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            Vector2 tPos = keyList[i];
            if (dics[tPos] != MapBuildingTileAreaType.Middle)
            {//创建城镇范围时，为了解决缺口（缩放地块间隙问题）默认创建中心点，强制解决缺口问题
                CreateMapBuildingArea((int)tPos.x, (int)tPos.y, MapBuildingTileAreaType.Middle);
            }
            CreateMapBuildingArea((int)tPos.x, (int)tPos.y, dics[tPos]);
        }
    }
    /// <summary>
    /// The sprite loads through a callback, so size, pivot and position are set only when it
    /// arrives.
    /// </summary>
    public void CreateMapBuildingArea(int u, int v, MapBuildingTileAreaType areaType)
    {
        string area = "Green_" + areaType.ToString();
        GameObject areaObj = new GameObject(u + "+" + v);
        areaObj.transform.SetParent(moveRectNode.transform);
        areaObj.layer = moveRectNode.gameObject.layer;
        AorImage _image = areaObj.AddComponent<AorImage>();
        MapEffectManage.Inst.GetBuildingAreaSprite(area, (_s, _m) =>
        {
            _image.sprite = _s;
            _image.material = _m;
            _image.Alpha = 1.0f;
            _image.SetNativeSize();
            _image.rectTransform.pivot = GetImagePivotForType(areaType);
            areaObj.transform.localScale = Vector3.one;
            // Isometric layout: x = (u+v)*w/2 and y = (u-v)*h/2. With a 128x64 tile, (1,0) goes to
            // (64,32) and (0,1) to (64,-32).
            areaObj.transform.localPosition = new Vector3(u * (tilePref.rectTransform.sizeDelta.x / 2) + v * (tilePref.rectTransform.sizeDelta.x / 2), -(v * (tilePref.rectTransform.sizeDelta.y / 2)) + u * (tilePref.rectTransform.sizeDelta.y / 2), 0);
        });
        // Keeps the tiles from catching raycasts, so they never take the drag. Because parent
        // groups are ignored, moveRectNode's pulsing fade does not reach them.
        CanvasGroup cg = areaObj.AddComponent<CanvasGroup>();
        cg.interactable = false;
        cg.blocksRaycasts = false;
        cg.ignoreParentGroups = true;
    }
    /// <summary>
    /// Chooses the anchor point for each edge or corner piece. Any type not listed falls back to
    /// (0,0).
    /// </summary>
    Vector2 GetImagePivotForType(MapBuildingTileAreaType areaType)
    {
        Vector2 pivot = Vector2.zero;
        switch (areaType)
        {
            case MapBuildingTileAreaType.Piont:
            case MapBuildingTileAreaType.Middle:
                pivot = new Vector2(0.5f, 0.5f);
                break;
            case MapBuildingTileAreaType.Top:
                pivot = new Vector2(0.5f, 0.05f);
                break;
            case MapBuildingTileAreaType.RightTop:
                pivot = new Vector2(0.0f, 0.065f);
                break;
            case MapBuildingTileAreaType.Right:
                pivot = new Vector2(0f, 0.5f);
                break;
            case MapBuildingTileAreaType.RightDown:
                pivot = new Vector2(0.0f, 0.95f);
                break;
            case MapBuildingTileAreaType.Down:
                pivot = new Vector2(0.5f, 0.95f);
                break;
            case MapBuildingTileAreaType.LeftDown:
                pivot = new Vector2(1.0f, 0.95f);
                break;
            case MapBuildingTileAreaType.Left:
                pivot = new Vector2(1.0f, 0.5f);
                break;
            case MapBuildingTileAreaType.LeftTop:
                pivot = new Vector2(1.0f, 0.065f);
                break;
        }
        return pivot;
    }
    void OnPointerUpBack(BaseEventData data)
    {
        Close();
    }
    void OnBeginDarg(BaseEventData data)
    {
        PointerEventData eve = data as PointerEventData;
        // Records where the drag started and clears the accumulated offset, so every drag measures
        // from the image's current spot.
        this.originPos = moveNode.anchoredPosition;
        offsetPos = Vector2.zero;

        SetNodePosition(eve);
    }

    void OnDarg(BaseEventData data)
    {
        PointerEventData eve = data as PointerEventData;

        SetNodePosition(eve);
    }

    void OnEndDarg(BaseEventData data)
    {
        PointerEventData eve = data as PointerEventData;

        SetNodePosition(eve);

    }

    void SetNodePosition(PointerEventData eve)
    {
        // Pointer deltas arrive in screen pixels and are divided into stage units before being
        // accumulated.
        float scaleDeltaX = eve.delta.x / uiManager.StageScale.x;
        float scaleDeltaY = eve.delta.y / uiManager.StageScale.y;

        offsetPos.x += scaleDeltaX;
        offsetPos.y += scaleDeltaY;
        // Margins in stage units: 254 left, 230 right, 170 bottom and 210 top. The upper bounds
        // are derived from the screen size.
        float screenX = 254f;//预留的边缘距离
        float screenXMax = Screen.width / uiManager.StageScale.x - 230;
        float screenY = 170f;
        float screenYMax = Screen.height / uiManager.StageScale.y - 210;

        Vector3 pos = originPos + offsetPos;
        int adjustValueX = 0;
        int adjustValueY = 0;
        // Each axis records which way the map should scroll. For example, pos.x = 200 is below
        // 254, so adjustValueX = 1.
        if (pos.x < screenX)
        {
            adjustValueX = 1;
        }
        else if (pos.x > screenXMax)
        {
            adjustValueX = -1;
        }
        if (pos.y < screenY)
        {
            adjustValueY = 1;
        }
        else if (pos.y > screenYMax)
        {
            adjustValueY = -1;
        }

        // The image itself never leaves the margin box. The overshoot only drives map scrolling.
        pos.x = Mathf.Clamp(pos.x, screenX, screenXMax);
        pos.y = Mathf.Clamp(pos.y, screenY, screenYMax);

        moveNode.anchoredPosition = pos;

        if (adjustValueX != 0 || adjustValueY != 0)
        {
            // While the image is pushed against a margin, each drag event shifts the map by a
            // fixed 64 x 32 step scaled by the stage scale.
            mapView.SetMapPosition(new Vector3(adjustValueX * 64 * uiManager.StageScale.x, adjustValueY * 32 * uiManager.StageScale.y));
        }

        // Runs after any map scroll, so the tile lookup sees the map's new position.
        RefreshView();

    }
    public void RefreshView(params object[] args)
    {

        // The image's screen point through the UI camera is turned into a tile by the map view.
        Vector3 curPos = uiManager.UICamera.WorldToScreenPoint(moveNode.transform.position);
        int[] curLogicPos = mapView.getLiveTileInScreenPos(curPos, true);
        nowPosU = curLogicPos[0];
        nowPosV = curLogicPos[1];
        SyncUIPosition(nowPosU, nowPosV, moveRectNode);
        UpdateRectColor(nowPosU, nowPosV);
    }




    void SyncUIPosition(int u, int v, RectTransform rect)
    {
        // Tile to world position, then to screen pixels through the map camera, minus the iPhone X
        // corrections, then divided by stage scale to give an anchored position.
        Vector3 worldPos = mapView.getWorldPosByUVIndex(u, v, true);
        worldPos = mapView.viewCamera.WorldToScreenPoint(worldPos);
        float x = worldPos.x - amendX;
        float y = worldPos.y - amendY;
        worldPos = new Vector3(x / uiManager.StageScale.x, y / uiManager.StageScale.y, 0);

        rect.anchoredPosition = worldPos;
    }

    void UpdateRectColor(int u, int v)
    {
        CanBuildForPoint = true;
        
        // 判断当前点是否可建造
        CanBuildForPoint = MapBuildingModel.Inst.CanBuildMapBuilding(mapView, townData, u, v, buildConfig.type == 10);

        CanBuildForWatchTower = true;
        List<MapTileData> townList = (MapBuildingModel.Inst.GetNowAreaTownBuildList());

        // Only watch towers of other societies block. The loop stops at the first one whose area
        // contains this tile.
        for (int i = 0; i < townList.Count; i++)
        {
            MapTileBuildingData tmpData = (MapTileBuildingData)townList[i];
            if (tmpData.BuildingType.Equals(MapBuildingEffectType.WatchTower)&& tmpData.SocUid != SociatySystemModel.Inst.GetMySociatyUid())
            {
                List<int> tLitTmp = tmpData.GetCurrAreaPointList;
                CanBuildForWatchTower = !tLitTmp.Exists((_pos) => _pos == MapUtils.UVToInt(u, v));
                if (!CanBuildForWatchTower) break;
            }
        }


        // Building also requires a tile that is not under fog.
        CanBuild = CanBuildForPoint && CanBuildForWatchTower && MapModel.Inst.IsNotFogPoint(MapUtils.UVToInt(u, v));
        // Only the reference tile is tinted. The footprint pieces keep their green sprites.
        tilePref.color = CanBuild ? Color.green : Color.red;
    }

    void UpdateAreaRectColor(int u, int v)
    {
    }
    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBuildAndMoveView);
    }

    void SureClick()
    {
        // A watch-tower conflict shows a floating tip. Other failed checks return without a
        // message.
        if (!CanBuildForWatchTower)
        {
			PopViewManager.Instance.ShowFloatView(Lang.get("MapCityMoveViewTip_3"), 0.5f, 0);
            return;
        }
        if (!CanBuild) { return; }
        if (sureClickCallBack != null)
        {
            // Callback arguments in order: u, v, config, town data, building data, map view. Town
            // data or building data may be null depending on the start arguments.
            sureClickCallBack(new object[] { nowPosU, nowPosV, buildConfig, townData, buildData, mapView });
        }
        Close();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the two subscriptions added in Initialization.
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefrehMapBuildAndMove, RefreshView);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnDayAndNightChange, RefreshIconGray);
    }
}
