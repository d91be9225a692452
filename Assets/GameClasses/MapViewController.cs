/*
 * Drives the world map page. Start builds the tile view from two bundled resources and wires its
 * callbacks: on init it draws army lines and centres on the player's city, on each camera stop it
 * runs LoadPoints, and on a click it routes to the building attack mode, an army or a tile menu.
 * LoadPoints asks the server for points only when the camera enters a new 5-tile block, tracked in
 * loadedLogicPos. The reply reaches DrawPoints through the UpdateMapPoint event, which Start
 * subscribes and OnDestroy removes. The static helpers reach the live page through
 * MapModel.Inst.GetMapViewCotroller to jump the camera, follow armies and move the city.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using YoukiaCore;

/// <summary>
/// 世界地图页（MapViewPage）的控制器
/// </summary>
public class MapViewController : MonoBehaviour
{
    /// <summary>
    /// 主界面顶部栏是否拉下
    /// </summary>
    public static bool is_pull_top;

    /// <summary>
    /// 地图场景（瓦片）
    /// </summary>
    public MapTileView mapView;

    /// <summary>
    /// 接收地图上点击、拖动的全屏触摸层
    /// </summary>
    public EventTrigger mapTouch;

    public MapTopUIPanel topUIPanel;

    void Start()
    {
        mapView = TileMap2DView45R.CreateTileMap2DView45R<MapTileView>(Resources.Load<TextAsset>("tilesViewRes/TileData").bytes, Resources.Load<TextAsset>("tilesViewRes/TileInfo").text);
        mapView.Initialization(mapTouch);
        // Effect anchor points are set up first, then the lines of the current armies are drawn,
        // then the camera starts on the player's city.
        mapView.OnInitOkCallBack = () =>
        {
            MapEffectManage.Inst.InitEffectGroupPiont(mapView);
            UpdateMapArmyDataList(Armies());
            mapView.LocateToUV(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
        };
        mapView.OnMoveEndCallBack = LoadPoints;
        Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateMapPoint, DrawPoints);
        // While MapBuildingModel is in its armament attack mode, every click goes to it. Otherwise
        // a marching army at the tile takes the click, and only then does the tile menu open.
        mapView.OnClickTileCallBack = (int u, int v) =>
        {
            MapArmyData army = ArmyAt(u, v);
            if (MapBuildingModel.Inst.IsInSocArmamentAtk)
                MapBuildingModel.Inst.OnTileClick(mapView, u, v);
            else if (army != null)
                MapEffectManage.Inst.OnClickArmy(army);
            else
                ShowTileMenu(u, v, () => MapFuncMenuManage.Inst.ShowFuncMenu(u, v));
        };
        MapFuncMenuManage.Inst.Init(mapView);
        topUIPanel.Initialization(mapView);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingMapClose);
    }

    /// <summary>
    /// 镜头停下处的逻辑块（5 格一块，MapUtils.GetLogicPos）变了：清掉远处的点，向服务器取镜头附近的点（角色的主城 ...）存入 MapModel 并画上，
    /// 再发 OnMapInfoUpdate [点, 所取的坐标, 逻辑块]（复仇、附近等等它们到了再看）
    /// </summary>
    void LoadPoints(int u, int v)
    {
        Vector2 logic = MapUtils.GetLogicPos(u, v, 5);
        // Camera stops inside one block send nothing: (12, 7) and (14, 9) both lie in block (2,
        // 1). The initial (-1, -1) differs from any block of non-negative coordinates, so the
        // first stop there loads.
        if (logic == loadedLogicPos)
            return;
        // This is set before the request, so further stops in the same block while the reply is
        // pending send nothing more.
        loadedLogicPos = logic;
        if (MapModel.Inst.GetAllTileDataMap().Count > 0)
            MapModel.Inst.ClearDataForPos(mapView, u, v);
        GameNetBase.getNet<MapNet>().GetMapInfoExtra(MapUtils.UVToInt(u, v), (object arr) =>
        {
            // The reply can arrive after the page is destroyed; Unity's null check on the
            // destroyed component stops the dispatch then.
            if (this == null)
                return;
            // Parsed points go out through UpdateMapPoint for DrawPoints, then the raw reply goes
            // to other listeners with the requested index and the block.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, MapNet.HandleMapInfo(arr as ErlArray, true));
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnMapInfoUpdate, arr, MapUtils.UVToInt(u, v), logic);
        });
    }

    Vector2 loadedLogicPos = new Vector2(-1, -1);

    /// <summary>
    /// 地图点有了变化（服务器推送、迁城 ...）：把它们的地表画到地图上（空点的 spriteId 为 0）
    /// </summary>
    void DrawPoints(params object[] args)
    {
        // args[0] must be a List<MapTileData>; each tile's surface is redrawn from its spriteId.
        foreach (MapTileData data in (List<MapTileData>)args[0])
            mapView.UpdateTileData((byte)data.spriteId, data.u, data.v);
    }

    /// <summary>
    /// 地块 (u, v) 的菜单由 show 弹出；城池先向服务器取其状态（占领军团、城门），菜单按它给出
    /// </summary>
    void ShowTileMenu(int u, int v, CallBack show)
    {
        TileMapData45R tile = MapModel.Inst.FindTileMapData(mapView, u, v);
        // A non-town tile shows its menu at once; for a town the menu waits for the server's
        // reply.
        if (!TileMapData.IsMapTown(tile.spriteId))
        {
            show();
            return;
        }
        // The town is the one whose UVCoord equals the tile's own (u, v).
        MiniMapTownData town = new List<MiniMapTownData>(MapTownModel.Inst.TownDataS.Values).Find(t => t.config.UVCoord[0] == tile.u && t.config.UVCoord[1] == tile.v);
        string pos = tile.GetPosInt.ToString();
        GameNetBase.getNet<MapNet>().GetMapCityInfo(town.SID, pos, (object arr) =>
        {
            MapNet.HandleMapCityInfo(town.config, pos, arr as ErlArray);
            show();
        });
    }

    /// <summary>
    /// 坐标是否在当前地图内（可跳转）
    /// </summary>
    public static bool CheckEnableJump(int u, int v)
    {
        // Both axes must lie in 0..size-1, using the cross-server map size while CrossBattleModel
        // reports being in that server.
        int mapSize = CrossBattleModel.Inst.IsInServer ? MapModel.uvCB1Length : MapModel.uvLength;
        return u >= 0 && u < mapSize && v >= 0 && v < mapSize;
    }

    /// <summary>
    /// 镜头移到 (u, v)，按 jumpType 选中或打开行军菜单
    /// </summary>
    public static void JumpMapPoint(int u, int v, MapJumpType jumpType = MapJumpType.None, CallBack callBack = null)
    {
        MapViewController controller = MapModel.Inst.GetMapViewCotroller();
        // Without a live page or view, or off the map, nothing happens and callBack is not called
        // either.
        if (controller == null || controller.mapView == null || !CheckEnableJump(u, v))
            return;
        controller.mapView.LocateToUV(u, v);
        // MapJumpType.None only moves the camera.
        if (jumpType == MapJumpType.JustShowSelect)
            controller.ShowTileMenu(u, v, () => MapFuncMenuManage.Inst.ShowFuncMenu(u, v, MapFuncMenuManage.Inst.JustShowSelectBg));
        else if (jumpType == MapJumpType.OpenMenu)
            controller.ShowTileMenu(u, v, () => MapFuncMenuManage.Inst.ShowFuncMenu(u, v));
        if (callBack != null)
            callBack();
    }

    /// <summary>
    /// 部队当前所在（按行军时间在起止点间插值）
    /// </summary>
    static Vector2 ArmyPos(MapArmyData data)
    {
        // This is the fraction of the march elapsed, clamped to 0..1: start 100, end 200 and now
        // 150 give 0.5, the midpoint. A march with no duration sits at endPos.
        float t = data.endTime > data.startTime ? Mathf.Clamp01((float)(TimeKit.GetSecondTime() - data.startTime) / (data.endTime - data.startTime)) : 1f;
        return Vector2.Lerp(data.startPos, data.endPos, t);
    }

    /// <summary>
    /// 行军中（有行军线）而此刻走到地块 (u, v) 上的部队（自己的、他人的），没有为 null
    /// </summary>
    static MapArmyData ArmyAt(int u, int v)
    {
        // An army counts when its interpolated spot is under 1.5 from the tile, which reaches
        // diagonal neighbours (√2 ≈ 1.41). Formation entries are searched before OtherArmyState
        // ones, and the first match wins.
        return Armies().Find(army => army.HasLine && Vector2.Distance(ArmyPos(army), new Vector2(u, v)) < 1.5f);
    }

    /// <summary>
    /// 地图上的部队（自己的、他人的）
    /// </summary>
    static List<MapArmyData> Armies()
    {
        // The Formation list is copied first so AddRange does not grow the list the manager
        // returned.
        List<MSGQueueItemData> queue = new List<MSGQueueItemData>(MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation));
        queue.AddRange(MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.OtherArmyState));
        return queue.FindAll(item => item.Arg is MapArmyData).ConvertAll(item => (MapArmyData)item.Arg);
    }

    /// <summary>
    /// 镜头移到部队当前所在并选中它
    /// </summary>
    public static void JumpMapArmy(MapArmyData data)
    {
        MapViewController controller = MapModel.Inst.GetMapViewCotroller();
        if (controller == null)
            return;
        Vector2 pos = ArmyPos(data);
        // The interpolated spot is rounded to the nearest tile.
        controller.mapView.LocateToUV(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));
        MapEffectManage.Inst.OnClickArmy(data);
    }

    /// <summary>
    /// 迁城到 (u, v)；(0, 0) 为随机迁城
    /// </summary>
    public static void MoveCity(int u, int v)
    {
        FormationManager.Instance.CanMoveCityWithFormation(() =>
        {
            GameNetBase.getNet<MapNet>().MoveCity(u, v, (object pos) =>
            {
                // 迁城的花费（MapCityMoveView 所示）：有高级迁城令用一个，否则元宝
                ItemConfig item = BagManager.GetItemConfigByChildType(ItemChildType.adv_city_move);
                if (item != null && BagManager.Inst.CheckItemCountEnough(item.id, 1, false))
                    BagManager.Inst.RemoveItemData(item.id, 1);
                else
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Advance_CityMoveCost)));
                // The reply is the city's new tile, which differs from (u, v) when (0, 0) asks for
                // a random move.
                Vector2 uv = (Vector2)pos;
                MapModel.Inst.ChangeMyCityMapPos((int)uv.x, (int)uv.y);
                // 新城址附近的点重新取来画上（城在新址）
                MapViewController controller = MapModel.Inst.GetMapViewCotroller();
                if (controller != null)
                    controller.loadedLogicPos = new Vector2(-1, -1);
                JumpMapPoint((int)uv.x, (int)uv.y);
            });
        });
    }

    void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateMapPoint, DrawPoints);
        if (mapView != null)
        {
            Destroy(mapView.gameObject);
        }
    }

    public void UpdateMapArmyDataList(List<MapArmyData> list)
    {
        // Updates each army's march line in list order.
        for (int i = 0; i < list.Count; i++)
            MapEffectManage.Inst.UpdateMapLine(list[i]);
    }
}
