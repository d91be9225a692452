/*
 * Runs the window where the player picks a map building to build on a town tile. OnAwake finds the
 * close button, title text and info panel once. Initialization then reads the window's start
 * arguments (map view, town data, tile data), sets the title from town ownership and passes town
 * and tile to the info panel. SureClick opens the build-and-move view with the chosen config and a
 * build callback, then closes this window.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaBridge;
using YoukiaCore;
using YoukiaGame.Def;

public class MapBuildingSelectBuildWindow : MonoSwitch
{
    AorButton closeBtn;
    AorText titleText;
    MapBuildingInfoPanel infoPanel;
    MapTileTownData townData;
    TileMapData45R dataTile;
    MapTileView mapview;

    public override void OnAwake()
    {
        base.OnAwake();
        var trans = transform;
        closeBtn = trans.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        titleText = trans.Find("Title/Text").GetComponent<AorText>();
        infoPanel = trans.Find("InfoPanel").GetComponent<MapBuildingInfoPanel>();
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBuildingSelectBuildWindow);

    }

    protected override void Initialization()
    {
        base.Initialization();
        // Start arguments are positional: index 0 is the map view, 1 the town data, 2 the tile.
        // The as-casts give null on a type mismatch, so a missing town is handled below rather
        // than throwing.
        var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBuildingSelectBuildWindow);
        mapview = args[0] as MapTileView;
        townData = args[1] as MapTileTownData;
        dataTile = args[2] as TileMapData45R;
        // A null town, or one that is not ours, gets title key "MapInfoType_Name_9". Only our own
        // city gets "MapInfoType_Name_10".
        titleText.text = Lang.get(townData != null && townData.IsOurCity() ? "MapInfoType_Name_10" : "MapInfoType_Name_9");
        infoPanel.RefreshPanel(townData, dataTile);
    }

    void SureClick(MapBuildingConfig config)
    {
        // The method group is cast to CallBack<object[]> so the opened view can call
        // BuildMapBuilding with its own arguments. With no town, the mini-map data argument is
        // null.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildAndMoveView, mapview, Lang.get("BuildingUpgrade_Build"), (YoukiaCore.CallBack<object[]>)MapBuildingModel.Inst.BuildMapBuilding, config, townData != null ? townData.GetMiniMapData() : null);
        // Closing after opening leaves only the build view on screen.
        Close();
    }

    void BuildingClickTest(params object[] args)
    {
        Log.Error("正在使用地图建筑建造测试数据");
        int x = (int)args[0];
        int y = (int)args[1];
        MapBuildingConfig config = (MapBuildingConfig)args[2];
        MiniMapTownData townData = (MiniMapTownData)args[3];
        MapTileView mapView = (MapTileView)args[5];
        string mySocUid = SociatySystemModel.Inst.GetMySociatyUid();

        var tileData = MapTileData.CreateData(x, y, config.spriteId) as MapTileBuildingData;
        tileData.InfoSid = (int)config.id;
        tileData.ServerLv = 1;
        if (TileMapData.IsTownBuilding(config.spriteId))
        {
            var townBuildingData = tileData as MapTileTownBuildingData;
            townBuildingData.SocUid = townData.SociatyUid;
            townBuildingData.SocName = townData.SociatyName;
        }
        else if (TileMapData.IsSociatyBuilding(config.spriteId))
        {
            var socdata = tileData as MapTileSocBuildingData;
            socdata.SocUid = SociatySystemModel.Inst.GetMySociatyUid();
            socdata.SocName = SociatySystemModel.Inst.MySociatyData.Name;
        }
        MapModel.Inst.UpdateTileDataMap(tileData);

        mapView.UpdateTileData((byte)config.spriteId, x, y, true);
        MapEffectManage.Inst.CreateMapBuildingArea(tileData);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

}
