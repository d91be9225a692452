/*
 * Takes the player from tasks, hints and drop sources to the place a feature lives. Most entry
 * points go through JumpFunction. It closes open windows, switches to the main city or the map
 * through a loading screen when needed, then runs a callback that moves the camera, dispatches a
 * MainGame event or opens a view. Building guides turn a BuildingSID into its area SID with AreaOf
 * before dispatching, and locked buildings get the function circle instead of their view. Some
 * interface guides open windows in the current scene without any switch.
 */
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Stage;

/// <summary>
/// 功能跳转：从任务、红点、提示等处把玩家带到对应的场景（主城/地图）、建筑、界面或地图坐标
/// </summary>
public class FunctionGuide
{
    /// <summary>
    /// Created on first use of Instance and reused after that.
    /// </summary>
    static FunctionGuide m_Instance;
    public static FunctionGuide Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new FunctionGuide();
            }
            return m_Instance;
        }
    }

    #region 场景

    /// <summary>
    /// 切到场景 sceneType（不在该场景时经 loading 切换）后执行 callBack；closeAllWindow 时先关掉打开的窗口
    /// </summary>
    public void JumpFunction(CallBack callBack, SceneType sceneType = SceneType.MainGame, bool closeAllWindow = true)
    {
        // Windows of type Window are closed before the scene check, so this happens even when no
        // scene change is needed.
        if (closeAllWindow)
        {
            ShowWindowManager.Instance.CloseAllWindow(UIViewType.Window);
        }
        StageManager stageManager = YKApplication.Instance.GetManager<StageManager>();
        // Already in the target scene: the callback runs at once and no loading screen is shown.
        if (stageManager.CurSceneType == sceneType)
        {
            if (callBack != null)
            {
                callBack();
            }
            return;
        }
        // Only MapView uses the map loading; any other scene type loads the main city and opens
        // TS_MainPage, with callBack handed to the loading call.
        if (sceneType == SceneType.MapView)
        {
            stageManager.CurrentStage.ShowMapLoading(() => ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage), callBack);
        }
        else
        {
            stageManager.CurrentStage.ShowLoading(() => ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage), callBack);
        }
    }

    /// <summary>
    /// 去地图
    /// </summary>
    public void GuideMapView(CallBack callBack)
    {
        JumpFunction(callBack, SceneType.MapView);
    }

    /// <summary>
    /// 去地图的坐标 (u, v)，按 jumpType 选中或打开行军菜单
    /// </summary>
    public void GuideMapView_Pos(int u, int v, CallBack callBack = null, MapJumpType jumpType = MapJumpType.None)
    {
        // The map jump sits inside the scene callback, so it runs only once the map is the current
        // scene.
        GuideMapView(() => MapViewController.JumpMapPoint(u, v, jumpType, callBack));
    }

    /// <summary>
    /// 预警里的坐标：在跨服（isCrossServer）还是本服的地图上；只在当前所在的那张地图上跳转
    /// </summary>
    public void GuideMapView_Pos_ByServer(int u, int v, bool isCrossServer)
    {
        // Jumps only when the flag equals IsInServer; otherwise the call does nothing, not even a
        // scene change.
        if (isCrossServer == CrossBattleModel.Inst.IsInServer)
        {
            GuideMapView_Pos(u, v, null, MapJumpType.JustShowSelect);
        }
    }

    /// <summary>
    /// 去地图打开附近信息（野怪页）
    /// </summary>
    public void GuideMapViewForMonster(TaskSystemConfig taskConfig)
    {
        // Opens the nearby-info panel on tab 0.
        GuideNearMap(0);
    }

    /// <summary>
    /// 去地图打开附近信息（资源页）
    /// </summary>
    public void GuideMapViewForRes(int resLv)
    {
        GuideNearMap(1);
    }

    public void GuideMapViewForResType(ResType resType)
    {
        GuideNearMap(1);
    }

    /// <summary>
    /// Tab index 0 is the monster page and 1 the resource page; it is stored before OpenPanel so
    /// the panel can start on that tab.
    /// </summary>
    void GuideNearMap(int tagIndex)
    {
        GuideMapView(() =>
        {
            NearMapInfoModel.Inst.LastSelectTagIndex = tagIndex;
            NearMapInfoModel.Inst.OpenPanel(MapModel.Inst.GetMapViewCotroller().mapView);
        });
    }

    /// <summary>
    /// 去地图打开领地选择界面（势力占领城镇）
    /// </summary>
    public void GuideMapViewGroupOccupyTown()
    {
        GuideMapView(() => ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownSelectWindow));
    }

    #endregion

    #region 主城建筑

    /// <summary>
    /// 回主城，镜头移到建筑区域（isCanInteractiveOnComplete：移完是否恢复操作）
    /// </summary>
    public void GuideBuildingArea(long buildingAreaSID, CallBack callBack = null, bool isCanInteractiveOnComplete = true)
    {
        // The area, locate type, callback and interactivity flag travel as arguments of the
        // GotoBuilding event; the camera move and the later callback are left to its handler.
        JumpFunction(() => YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, buildingAreaSID, BuildingLocateType.CentreView, callBack, isCanInteractiveOnComplete));
    }

    /// <summary>
    /// 回主城，镜头移到建筑区域并打开它的功能圈（锁住点击：功能圈出现与收起后恢复，MainGameController.SetClickBuildingEvent）
    /// </summary>
    public void GuideBuildingAreaAndOpenCircleFunction(long buildingAreaSID, CallBack callBack = null)
    {
        GuideBuildingArea(buildingAreaSID, () =>
        {
            // Sent only after the camera has reached the area; the true argument is what the
            // default branch of OpenBuildingFunction leaves out.
            YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.OpenCircleFunctionn, buildingAreaSID, true);
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    public void GuideBuilding(BuildingSID buildingSID)
    {
        // Only moves the camera; the callback and the interactivity flag keep their defaults.
        GuideBuildingArea(AreaOf(buildingSID));
    }

    public void GuideBuildingAndOpenCircleFunction(BuildingSID buildingSID, CallBack callBack = null)
    {
        GuideBuildingAreaAndOpenCircleFunction(AreaOf(buildingSID), callBack);
    }

    /// <summary>
    /// 任务要求的建筑：移到它并打开功能圈（未解锁的建筑在功能圈处解锁）
    /// </summary>
    public void GuideBuildingForTask(BuildingSID buildingSID)
    {
        GuideBuildingAndOpenCircleFunction(buildingSID);
    }

    /// <summary>
    /// 任一等级低于 lv 的该类资源建筑
    /// </summary>
    public void GuideAnyResBuildingLVLessThan(ResBuildingType resBuildingType, int lv)
    {
        // The area is picked by BuildingManager; which one it returns when several qualify is
        // decided there.
        GuideBuildingAreaAndOpenCircleFunction(BuildingManager.Inst.GetAnyResBuildingLessThan(resBuildingType, lv));
    }

    /// <summary>
    /// 任一可解锁的该类资源建筑
    /// </summary>
    public void GuideAnyResBuildingCanUnlock(ResBuildingType resBuildingType)
    {
        GuideBuildingAreaAndOpenCircleFunction(BuildingManager.Inst.GetAnyResBuildingCanUnlock(resBuildingType));
    }

    /// <summary>
    /// 回主城，镜头移到主路中间（君主府所在）
    /// </summary>
    public void GuideMainRoadMid()
    {
        // Targets the lord's mansion area but with MainRoadMiddle, so the camera goes to the
        // middle of the main road rather than centring the building.
        JumpFunction(() => YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, AreaOf(BuildingSID.LordMansion), BuildingLocateType.MainRoadMiddle));
    }

    /// <summary>
    /// 打开建筑的升级界面（已满级时提示）
    /// </summary>
    public void GuideBuildingUpgrade(BuildingSID buildingSID)
    {
        JumpFunction(() =>
        {
            BuildingItemData itemData = BuildingManager.Inst.GetMatchBuildingModel(buildingSID);
            // The max-level check runs inside the callback, after the scene switch, so a maxed
            // building still brings the player to the city before the notice shows.
            if (itemData.LV >= itemData.GetMaxLV())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"), 0.5f, 0);
                return;
            }
            long area = AreaOf(buildingSID);
            // The window opens before the camera event, and both get the same area SID.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, area);
            YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, area, BuildingLocateType.UpgradeView);
        });
    }

    /// <summary>
    /// 打开建筑的加速界面（建筑区域）
    /// </summary>
    public void GuideBuildingQueueSpeed(long buildingAreaSID, BuildingSpeedUseType useType, BuildingSpeedOnType onType)
    {
        // Opens the speed-up window in the current scene, without JumpFunction, so no windows are
        // closed and no scene change happens.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.QueueSpeedWindow, buildingAreaSID, useType, onType);
    }

    public void GuideBuildingQueueSpeed(BuildingSID buildingSID, BuildingSpeedUseType useType, BuildingSpeedOnType onType)
    {
        GuideBuildingQueueSpeed(AreaOf(buildingSID), useType, onType);
    }

    /// <summary>
    /// 回主城，镜头移到建筑（移完恢复点击，气泡点下时锁住的）再打开它的功能界面（与功能圈上的功能按钮相同，没有功能界面的打开功能圈）；
    /// 建筑未解锁时移到它并打开功能圈
    /// </summary>
    public void GuideBuildingFunction(BuildingSID buildingSID, CallBack callBack = null)
    {
        // A locked building gets the function circle, where it is unlocked, instead of its
        // function view.
        if (!BuildingManager.Inst.GetMatchBuildingModel(buildingSID).IsUnLock())
        {
            GuideBuildingAndOpenCircleFunction(buildingSID, callBack);
            return;
        }
        GuideBuildingArea(AreaOf(buildingSID), () =>
        {
            // Opened inside the move callback, so the view appears only after the camera reaches
            // the building.
            OpenBuildingFunction(buildingSID);
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// Maps each building to its view. Several open through their model's OpenPanel instead of
    /// ShowWindowManager, and any building without a case falls back to the function circle.
    /// </summary>
    void OpenBuildingFunction(BuildingSID buildingSID)
    {
        switch (buildingSID)
        {
            case BuildingSID.Altar:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.WorshipWindow);
                break;
            case BuildingSID.MarketPlace:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShopView);
                break;
            case BuildingSID.Smithy:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArtificeView);
                break;
            case BuildingSID.Mount:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MountShopView);
                break;
            case BuildingSID.LordMansion:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LordMansionView);
                break;
            case BuildingSID.WareHouse:
                WarehouseModel.Inst.OpenPanel();
                break;
            case BuildingSID.WineShop:
                WineShopModel.Instance.OpenPanel(WineShop_Tag.Hero);
                break;
            case BuildingSID.Barrack:
                BarracksModel.Inst.OpenPanel();
                break;
            case BuildingSID.Invalides:
                InvalidesModel.Inst.OpenPanel();
                break;
            case BuildingSID.TechnologyAcademy:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TechnologyView);
                break;
            case BuildingSID.StrategyAcademy:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.StrategyView);
                break;
            case BuildingSID.Armoury:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmamentView);
                break;
            case BuildingSID.DefensiveWall:
                CityDefenceModel.Instance.OpenPanel(CityDefenceTag.CityDefenceUpgrade);
                break;
            case BuildingSID.BlackMarket:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TreasureMaterialWindow);
                break;
            case BuildingSID.Treasury:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TreasuryView);
                break;
            case BuildingSID.WeaponFactory:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.WeaponFactoryWindow);
                break;
            case BuildingSID.Mintage:
                MintageModel.Instance.OpenPanel(buildingSID);
                break;
            default:
                // Unlike GuideBuildingAreaAndOpenCircleFunction, this sends only the area SID
                // without the true flag.
                YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.OpenCircleFunctionn, AreaOf(buildingSID));
                break;
        }
    }

    /// <summary>
    /// 铸币（各铸币建筑）
    /// </summary>
    public void GuideMintage(BuildingSID buildingSID)
    {
        // Opens the mintage panel for the given building after the scene switch, without moving
        // the camera.
        JumpFunction(() => MintageModel.Instance.OpenPanel(buildingSID));
    }

    /// <summary>
    /// 科技/策略/兵器：预选 id 后打开建筑功能界面
    /// </summary>
    public void GuideTechnologyWithPreShowId(long id)
    {
        // Set before the guide so the value is already in the model when the academy view opens.
        TechnologyModel.Instance.PreSelectID = id;
        GuideBuildingFunction(BuildingSID.TechnologyAcademy);
    }

    public void GuideStrategyWithPreShowId(long id)
    {
        StrategyModel.Instance.PreSelectID = id;
        GuideBuildingFunction(BuildingSID.StrategyAcademy);
    }

    public void GuideArmamentWithPreShowId(long id)
    {
        ArmamentModel.Instance.PreSelectID = id;
        GuideBuildingFunction(BuildingSID.Armoury);
    }

    /// <summary>
    /// 城防界面的 tag 页，预选城墙 id
    /// </summary>
    public void GuideDefenciveWallWithPreShowId(CityDefenceTag tag, long id)
    {
        // The panel opens after the scene switch without the camera moving to the wall.
        CityDefenceModel.Instance.PreSelectID = id;
        JumpFunction(() => CityDefenceModel.Instance.OpenPanel(tag));
    }

    static long AreaOf(BuildingSID buildingSID)
    {
        // Resolves a building SID to the SID of the area holding it, which is the value the
        // MainGame events and the speed-up window take.
        return BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(buildingSID).BuildingAreaSID;
    }

    #endregion

    #region 界面

    /// <summary>
    /// 充值（VIP 界面的充值页）；已打开 VIP 界面时切到充值页。isNeedMoveUp：元宝栏上移（VIP 界面的参数）
    /// </summary>
    public void GuideRecharge(bool isNeedMoveUp = true)
    {
        // With the VIP view already open, an event switches it to the recharge tab and
        // isNeedMoveUp is not applied.
        if (ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.VIPView))
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.VipView_Recharge);
            return;
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPView, VipViewTag.Recharge, isNeedMoveUp);
    }

    public void GuideVIP()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPView, VipViewTag.Vip);
    }

    public void GuideHero()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroView);
    }

    /// <summary>
    /// 关卡界面；给出关卡 id 时定位到该关。从获取途径（顶层窗口 DropSourceWindow）前往时先关掉它，关卡页在最前
    /// </summary>
    public void GuideFightFB(long levelId = -1)
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.DropSourceWindow);
        // With the default -1 no level is given, and the page opens without locating one.
        LevelModel.Instance.OnShowLevelPage(levelId);
    }

    /// <summary>
    /// 关卡界面并打开该关的详情
    /// </summary>
    public void GuideFighDetailFB(long levelId, bool showDetailWindow)
    {
        LevelModel.Instance.OnShowLevelPage(levelId, showDetailWindow);
    }

    /// <summary>
    /// 掉落来源的功能（未开启时提示开启条件）
    /// </summary>
    public void GuideFunction(FUNCTION_ID functionId)
    {
        // The true argument makes IsOpen show the opening condition; a closed function returns
        // here with no jump.
        if (!FunctionModel.Instance.IsOpen(functionId, true))
        {
            return;
        }
        // A function id without a case below passes the open check and then does nothing.
        switch (functionId)
        {
            case FUNCTION_ID.NormalLevel:
            case FUNCTION_ID.EleteLevel:
            case FUNCTION_ID.PurgatoryLevel:
                // All three level kinds open the same level page, with no level located.
                GuideFightFB();
                break;
            case FUNCTION_ID.Treasury:
                GuideBuildingFunction(BuildingSID.Treasury);
                break;
            case FUNCTION_ID.StrategyAcademy:
                GuideBuildingFunction(BuildingSID.StrategyAcademy);
                break;
            case FUNCTION_ID.TreasureLottery:
                WineShopModel.Instance.OpenPanel(WineShop_Tag.Treasure);
                break;
            case FUNCTION_ID.Treasure_Resolve:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArtificeView, ArtificeFunction.TreasureResolve);
                break;
            case FUNCTION_ID.TreasureBluePrint_Resolve:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArtificeView, ArtificeFunction.TreasureResolveBluePrint);
                break;
            case FUNCTION_ID.SociatySystem:
                SociatySystemModel.Inst.SociatyButton();
                break;
            case FUNCTION_ID.MainTask:
            case FUNCTION_ID.ActivityTask:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TaskWindow);
                break;
        }
    }

    /// <summary>
    /// 势力科技（没有势力时去加入势力）
    /// </summary>
    public void GuideSociatyTech()
    {
        // Without a guild the guild button flow runs instead, which leads to joining one.
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            SociatySystemModel.Inst.SociatyButton();
            return;
        }
        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.SociatySystemView, (AorSwitchableUI window) =>
        {
            // 势力界面在启动（Initialization）时才监听打开科技的事件：下一帧再发
            TimerManager.AddTimer(0, () => YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.OpenSociatyTechView), true);
        });
    }

    public void GuideSociatyShop()
    {
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            SociatySystemModel.Inst.SociatyButton();
            return;
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyShopWindow);
    }

    public void GuideShop_Mall()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShopMallWindow);
    }

    public void GuideShop_ImperialCapital()
    {
        ImperialCapitalModel.Instance.OpenImperialCapitalShopView();
    }

    public void GuideImperialCapitalFight()
    {
        ImperialCapitalModel.Instance.OpenImperialCapitalFightView();
    }

    public void GuideCrossBattleRank()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossBattleRankWindow);
    }

    /// <summary>
    /// 跨服时元宝不足：打开背包的道具页，把物品搬运过来
    /// </summary>
    public void GuideRemovalGoods()
    {
        // Opens the bag on its goods page directly, in the current scene.
        BagViewModel.Inst.OpenViewInChild(BagViewType.goods);
    }

    #endregion
}
