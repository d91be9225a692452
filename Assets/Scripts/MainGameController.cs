/*
 * Drives the main city screen. Initialization picks the day or night scene path, drops a kept
 * scene whose path differs, and asks the scene manager to load the scene; the loadScene callback
 * then builds one MajorCityBuildingItemData per building area, loads models from the pool, creates
 * floating name items and subscribes to global events. Those handlers route building clicks to the
 * two circle menus, move the camera to buildings, play harvest effects, keep upgrade countdowns in
 * step with the message queue, and swap in a snapshot background while other windows cover the
 * main page. Pooled objects loaded here are recorded in the static FResourceRefKeeperList, which
 * OnDestroy returns to the pool after it removes every handler and destroys the views it created.
 */
using DG.Tweening;
using Demo.Stage;
using FrameWork;
using Mail;
using OrangeGame.GlobalLogic;
using Res;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaGame;
using YoukiaUnity.App;
using YoukiaUnity.Audio;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Scene;
using YoukiaUnity.Stage;


/// <summary>
/// Lifecycle runs OnAwake, then Initialization, then the asynchronous loadScene callback, and
/// finally OnDestroy; most event handlers assume loadScene has already filled sceneView, mSceneRoot
/// and mBuildingS.
/// </summary>
public class MainGameController : GuiTreeController
{
    /// <summary>
    /// Taken from the Background child inside loadScene, so it stays null until the scene has
    /// loaded.
    /// </summary>
    private MainSceneView sceneView;
    private AorUIManager mManager;
    private GameObject mShowItem;
    /// <summary>
    /// The two circle menus are driven together by SetClickBuilding: one receives the click and the
    /// other is told nothing was clicked.
    /// </summary>
    private BuildingCircleSelect mCircleSelect;
    private BuildingBuildCircle mCircleBuild;
    private Transform mSceneRoot;
    /// <summary>
    /// Set by GotoTheBuilding; while true, RefreshBuildingUpgrade hides every building show item
    /// after refreshing them.
    /// </summary>
    private bool mUpgradeViewIsShow;
    /// <summary>
    /// Anchored-position targets for the intro tween and DirectShowGameController; both paths place
    /// them at the same final positions.
    /// </summary>
    private RectTransform mUpMoveNode;
    private RectTransform mDownMoveNode;
    private RectTransform mLeftMoveNode;
    private RectTransform mRightMoveNode;
    private RectTransform mTaskHintBar;
    /// <summary>
    /// Invoked once when the intro tween completes and then set back to null, so each assignment
    /// fires at most once.
    /// </summary>
    public static CallBack BeginAnimationEndCallBack;
    /// <summary>
    /// Set by ShowMajorCityAnimation; because it is static, later controller instances skip the
    /// intro and show the UI directly.
    /// </summary>
    public static bool HasShowBeginAnimation = false;
    public static bool IsInBeginAnimation = false;

    /// <summary>
    /// Loaded from the pool on the first rain event; later rain events only reactivate it.
    /// </summary>
    private GameObject mMajorCityWeather;//这个要放到主界面的被切镜头的相机下

    private GameObject mWaterDrop;//这个要放到主界面的被切镜头的相机下

    /// <summary>
    /// Created in Initialization and invoked near the end of loadScene, after every building entry
    /// exists in mBuildingS.
    /// </summary>
    private CallBack mInitFinishCallBack;
    /// <summary>
    /// Every assignment, including the false set in OnDestroy, dispatches MainSceneViewMoveFinish.
    /// </summary>
    public static bool IsSceneLoadFinish
    {
        get { return MainGameController.mIsSceneLoadFinish; }
        set {
            MainGameController.mIsSceneLoadFinish = value;
            //从lua界面打开还是会遇到没有加载完的情况，故把事件放在此处
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MainSceneViewMoveFinish);
        }
    }
    private SceneManager mSceneManager;
    /// <summary>
    /// One entry per building area; entries whose collider is missing from the scene are still
    /// added but get no show item.
    /// </summary>
    private List<MajorCityBuildingItemData> mBuildingS = new List<MajorCityBuildingItemData>();
    /// <summary>
    /// Entries whose upgrade countdown is running, kept in step with the upgrade queue by
    /// RefreshBuildingUpgrade.
    /// </summary>
    private List<MajorCityBuildingItemData> mInUpgradeItemS = new List<MajorCityBuildingItemData>();
    /// <summary>
    /// Static and shared by every instance; OnDestroy puts each live keeper back into the pool and
    /// clears the list.
    /// </summary>
    public static List<FResourceRefKeeper> FResourceRefKeeperList = new List<FResourceRefKeeper>();
    /// <summary>
    /// Screen capture is turned off here, so until something else enables it OnUIOpened falls back
    /// to a loaded texture for the temporary background.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        if (!PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure))
        {
            BuildingManager.Inst.SetNotOpenTreasure();
        }
        ShowWindowManager.Instance.AllowCaptureScreen = false;
    }
    /// <summary>
    /// Activates the keeper and records it at most once; a null keeper is ignored and a null list
    /// is recreated. The Contains check is a linear search over the list.
    /// </summary>
    public static void AddToFResourceRefKeeperList(FResourceRefKeeper keeper)
    {
        if (null == keeper)
        {
            return;
        }
        keeper.gameObject.SetActive(true);
        if (null == FResourceRefKeeperList)
        {
            FResourceRefKeeperList = new List<FResourceRefKeeper>();
        }

        if (!FResourceRefKeeperList.Contains(keeper))
        {
            FResourceRefKeeperList.Add(keeper);
        }
    }
    /// <summary>
    /// mInitFinishCallBack must be built before EnterScene, because the loadScene callback invokes
    /// it.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        mSceneManager = Main.Inst.GetManager<SceneManager>();
        mBuildingS.Clear();
        m_objMarquee = GameUtils.GetChild(this.gameObject, "MainGameMarquee");
        m_objMarquee.SetActive(true);
        m_objHornInfo = GameUtils.GetChild(this.gameObject, "MainGameHornInfo");
        m_objHornInfo.SetActive(true);
        tempBG = transform.Find("TempBG").gameObject;
        m_tempBGAorRawImage = tempBG.GetComponent<AorRawImage>();
        tempBG.SetActive(false);
        // Fully opaque white, so the texture assigned later is shown without tint.
        m_tempBGAorRawImage.color = new Color(1,1,1,1);
        
        warningBG = transform.Find("WaringBG").GetComponent<AorImage>();

        EffectPositionModel.Inst.Init();

        _Background = transform.Find("Background");

        mManager = YKApplication.Instance.GetManager<AorUIManager>();
        mManager.FloatingLayerB.gameObject.SetActive(true);
        // Refreshes upgrade countdowns and closes both loading screens; it runs only after
        // loadScene has filled mBuildingS, so the lookups inside RefreshBuildingUpgrade can find
        // buildings.
        mInitFinishCallBack = new CallBack(() =>
        {
            RefreshBuildingUpgrade();
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingMapClose);
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);
        });
        mainScenePath = "";
        // Recorded statically so later model loads such as StartBuildEvent pick the same day or
        // night base path the scene was loaded with.
        MainGameController.CurSceneNight = DayAndNightModel.Inst.IsNight;
        if (DayAndNightModel.Inst.IsNight)
        {
            mainScenePath = Def.MainGameScenePath_Night;
        }
        else
        {
            mainScenePath = Def.MainGameScenePath_Day;
        }
        // A scene kept from an earlier instance is reused only when its path matches; for example,
        // a night scene kept from before and a day path now causes the old root to be destroyed
        // and the reference cleared.
        if (m_lastMainScenePath != mainScenePath && MainStage.MainStageScene != null)
        {
            GameObject.Destroy(MainStage.MainStageScene.SceneRoot);
            m_MainScene = null;
        }
        // Everything that depends on the loaded scene happens in loadScene, which the scene
        // manager calls back with the scene.
        YKApplication.Instance.GetManager<SceneManager>().EnterScene(mainScenePath, loadScene);
    }

    /// <summary>
    /// Stores the scene in static fields so it outlives this controller; Initialization reuses it
    /// when the path matches, and ClearMainScene removes it.
    /// </summary>
    private void loadScene(YoukiaScene sc)
    {
        m_lastMainScenePath = mainScenePath;
        MainStage.MainStageScene = sc;
        m_MainScene = MainStage.MainStageScene.SceneRoot;
        MainStage.MainStageScene.SceneRoot.SetActive(true);
        sceneView = _Background.GetComponent<MainSceneView>();
        sceneView.Initialization();
        sceneView.mGameController = this;
        CanvasGroup canvasGroup = _Background.GetComponent<CanvasGroup>();
        if (canvasGroup)
        {
            Destroy(canvasGroup);
        }
        MainGameBuildingShowItem.MainSceneView = sceneView;
        // The "devel" child holds one child per building area named by its area SID, and it also
        // receives the NpcController.
        mSceneRoot = sceneView.scene.transform.Find("devel");
        
		// The sub layer's name, "HarvertFloat", is what OnDestroy searches for when removing these
		// layers.
		MainGameBuildingShowItem.SubFloatLayer = mManager.AddSubFloatingLayerToUIBackLayer("HarvertFloat");
        mShowItem = transform.Find("BuildingShowItem").gameObject;

        HarvestAninationUnit.mMoneyTitleView = transform.Find("UpMoveNode/MoneyTitle").GetComponent<MoneyTitleView>();
        HarvestAninationUnit.mResTitleView = transform.Find("UpMoveNode/RightTopView/ResTitle").GetComponent<ResTitleView>();
        mCircleSelect = transform.Find("BuildingFunctionCircle").GetComponent<BuildingCircleSelect>();
        mCircleBuild = transform.Find("BuildingBuildCircle").GetComponent<BuildingBuildCircle>();
        RectTransform circleSelectRect = transform.Find("BuildingFunctionCircle").GetComponent<RectTransform>();
        // Both circle menus become floating UI that follows the scene camera with a 90 upward
        // offset and the same 340 distance limit used for building name items.
        mManager.AddFuncMenuUiItem(null, circleSelectRect, sceneView.sceneCamera, new Vector2(0, 90), Vector3.zero, true, 100f, false, ScaleModeType.ByResolutionWidth).DistanceLimit = 340;
        mManager.AddFuncMenuUiItem(null, mCircleBuild.transform.GetComponent<RectTransform>(), sceneView.sceneCamera, new Vector2(0, 90), Vector3.zero, true, 100f, false, ScaleModeType.ByResolutionWidth).DistanceLimit = 340;

        // The scene view takes the back layer's sibling index under the same parent, which pushes
        // the back layer one slot later; for example, a back layer at index 2 moves to 3 and the
        // scene view sits at 2, drawn before it.
        var backLayer = YKApplication.Instance.GetManager<AorUIManager>().UIBackLayer;
        int backIndex = backLayer.GetSiblingIndex();
        sceneView.transform.SetParent(backLayer.parent, false);
        sceneView.transform.SetSiblingIndex(backIndex);


        List<BuildingAreaItemData> showDataS = BuildingManager.Inst.GetAllBuldingAreaItemData();
        for (int i = 0; i < showDataS.Count; i++)
        {
            // Declared inside the loop, so each pooled-load closure below captures its own entry.
            MajorCityBuildingItemData itemData = new MajorCityBuildingItemData();
            itemData.BuildingAreaSID = showDataS[i].BuildingAreaSID;
            itemData.BuildingAreaItemData = showDataS[i];

            // Find returns null when the scene has no child named with this SID;
            // InitBuildingShowItem then skips the entry.
            itemData.BuildingPosReferCollider = mSceneRoot.Find(itemData.BuildingAreaSID.ToString());
            itemData.BuildingParentShowModel = itemData.BuildingPosReferCollider;
            
            // Only areas that need building and are not empty get a model. The path is the day or
            // night base plus the area's tail, with '$' turned into '/'; for example, a tail "a$b"
            // becomes "a/b".
            if (itemData.BuildingAreaItemData.BaseConfig.IsNeedBuild && !itemData.BuildingAreaItemData.IsEmptyArea())
            {
                string path = CurSceneNight? Def.BuildingModelLoadBasePath_Night : Def.BuildingModelLoadBasePath_Day;
                string residePath =  path + itemData.BuildingAreaItemData.GetRenderModelAddrTail(); 
                residePath = residePath.Replace("$", "/");
                // The model is parented in the callback, so it may appear after this loop and
                // after the init callback has run.
                GamePoolManager.Inst.LoadFromPool(residePath, (obj) =>
                {
                    FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                    AddToFResourceRefKeeperList(keeper);	
                     GameObject resideGameObject = keeper.gameObject;
                    resideGameObject.transform.SetParent(itemData.BuildingParentShowModel, false);
                    itemData.BuildingResourceShowModel = resideGameObject.transform;
                    mSceneManager.SetSceneObjLightMap(itemData.BuildingResourceShowModel.gameObject);
                    // Resource buildings cache their "full" and "jianzhuself" child objects so
                    // their display state can be switched later.
                    if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)(int)itemData.BuildingAreaItemData.BuildingItemData.SID))
                    {
                        itemData.ResourceBuildingFullState = itemData.BuildingResourceShowModel.Find("full").gameObject;
                        itemData.ResourceBuildingNormalState = itemData.BuildingResourceShowModel.Find("jianzhuself").gameObject;
                    }
	            });
            }

            InitBuildingShowItem(itemData);
            mBuildingS.Add(itemData);
        }

        // OnDestroy removes every handler registered here; LoadingComplete is also removed by
        // ShowMajorCityAnimation on its first call.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshBuildingUpgradeEvent);
        Main.Inst.GlobalEvent.AddEvent(MainGame.GotoBuilding, GotoTheBuilding);
        Main.Inst.GlobalEvent.AddEvent(MainGame.Harvest, ShowHarvestFly);
        Main.Inst.GlobalEvent.AddEvent(MainGame.OneKeyShowHarvestFly, OneKeyShowHarvestFly);
        Main.Inst.GlobalEvent.AddEvent(MainGame.OpenCircleFunctionn, SetClickBuildingEvent);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.LoadingComplete, new EventCallBack(ShowMajorCityAnimation));
        Main.Inst.GlobalEvent.AddEvent(eNameUI.MajorCityWeatherChange, SetMajorCityWeather);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.SwitchStage, SetMajorCityWeather);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.SociatySystemStateChange, SetMajorCityWeather);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CancelBuild, CancelBuildEvent);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.StartBuild, StartBuildEvent);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.HasBuilded, HasBuildedEvent);
        //军团城池被烈火烧毁 1007
        Main.Inst.GlobalEvent.AddEvent(eName.CityExlie, OnCityExlie);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.StartOpenUI, StartOpenUI);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIOpened, OnUIOpened);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CityWarningViewEffect, OnCityWarningViewEffect);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.FlorishDefenceWallEffect, OnFlorishChangeDefenceEffect);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.HideMainScene, OnHideMainScene);

        // Applies the current weather now instead of waiting for the first weather event.
        SetMajorCityWeather();

        mUpMoveNode = transform.Find("UpMoveNode").GetComponent<RectTransform>();
        mTaskHintBar = transform.Find("TS_MainButtomView/TaskHintBar").GetComponent<RectTransform>();
        mDownMoveNode = transform.Find("TS_MainButtomView/DownMoveNode").GetComponent<RectTransform>();
        mLeftMoveNode = transform.Find("TS_MainButtomView/LeftView").GetComponent<RectTransform>();
        mRightMoveNode = transform.Find("TS_MainButtomView/RightView").GetComponent<RectTransform>();

		// The NpcController is added only if the scene root does not already have one, which
		// matters when a kept scene is reused.
		if(null == mSceneRoot.GetComponent<NpcController>()){
			mSceneRoot.gameObject.AddComponent<NpcController>();
		}

        // Runs after every building entry exists, so the countdown refresh inside can match queue
        // items to buildings.
        mInitFinishCallBack.Invoke();
        SDKHandler.inst.SendBIStep(eBIStep.LoadingToMainViewSuccess);

        Image shangWuGreenLight = transform.Find("UpMoveNode/RoleView/light").GetComponent<Image>();

        // Goes through the property setter, so MainSceneViewMoveFinish is dispatched here.
        IsSceneLoadFinish = true;
        // The SamePosition component on the audio manager is initialized with the scene's look-at
        // target; OnDestroy removes it again.
        AudioManager audioMgr = Main.Inst.GetManager<AudioManager>();
        SamePosition sp = audioMgr.GetComponent<SamePosition>();
        if (sp == null)
        {
            sp = audioMgr.gameObject.AddComponent<SamePosition>();
        }
        sp.Init(sceneView.lookat);
        OnFlorishChangeDefenceEffect();
        PlayerPrefsManager.Instance.SetRemovePopState();
        CreatNewYearEffect();
    }
    /// <summary>
    /// Global config 200 holds '+'-separated fields: the first is a flag and the rest are pool
    /// paths. With fewer than two fields nothing happens; when the flag parses to 0, every path is
    /// loaded, for example "0+A$b+C$d" loads "A/b" and "C/d".
    /// </summary>
    private void CreatNewYearEffect()
    {
        string _NewYearEffectStr = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(200).value;
        string[] strings = _NewYearEffectStr.Split('+');
        if (strings.Length>1)
        {
            bool bShow = GameUtils.Str2Int(strings[0]) == 0 ? true : false;
            if (bShow)
            {
                

                for (int i = 1; i < strings.Length; i++)
                {
                    int index = i;
                    string path = strings[index];  
                    path = path.Replace("$", "/");
                    GamePoolManager.Inst.LoadFromPool(path, (obj) =>
                    {
                        FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                        AddToFResourceRefKeeperList(keeper);
                        GameObject effectGameObject = keeper.gameObject;
                        if (null == effectGameObject )
                        {
                            return;
                        }                      
                        // Unity's overloaded equality makes this true once the controller is
                        // destroyed, so a late load is not parented into the scene.
                        if( null == this)
                        {
                            return;
                        }
                        // Effects are placed at the local origin of the devel root's parent.
                        effectGameObject.transform.SetParent(mSceneRoot.parent);
                        effectGameObject.transform.localPosition = Vector3.zero;
                    });
                }
            }

        }
    }
    /// <summary>
    /// Shows the wall effect on the building with SID 33001 when DefenceWallEffectHasShowNeedTime
    /// is false and flourish is below its maximum; for example, 80 of 100 with the flag false shows
    /// it. The effect is loaded once and cached in SelfEffect, and later calls only toggle it.
    /// </summary>
    private void OnFlorishChangeDefenceEffect(params object[] _Args)
    {

        bool bShow = !PlayerModel.Inst.DefenceWallEffectHasShowNeedTime &&
                     PlayerModel.Inst.GetCoinCount(ResType.Res_Flourish) < PlayerModel.Inst.GetCoinMaxCount(ResType.Res_Flourish);

        MajorCityBuildingItemData defenceData = GetMatchModelByBuildingSID(33001);
         if (bShow)
         {
             if(defenceData.SelfEffect == null)
             {
                 // This path contains no '$', so the Replace below leaves it unchanged.
                 string path = "Effect/Scenes_effect/zhuchengposun_effect/chengqiangposun_effect";
                 path = path.Replace("$", "/");
                 GamePoolManager.Inst.LoadFromPool(path, (obj) =>
                 {
                     FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                     AddToFResourceRefKeeperList(keeper);
                     GameObject effectGameObject = keeper.gameObject;
                     // If the controller was destroyed before the load finished, the loaded effect
                     // is destroyed instead of being attached.
                     if( null == this)
                     {
                         GameObject.Destroy(effectGameObject);
                         return;
                     }
                     effectGameObject.transform.SetParent(defenceData.BuildingParentShowModel.transform, false);
                     defenceData.SelfEffect = effectGameObject;
                     defenceData.SelfEffect.SetActive(true);
                 });
             }
             else
             {
                 defenceData.SelfEffect.SetActive(true);
             }
         }else
         {
             if ( defenceData.SelfEffect != null )
                 defenceData.SelfEffect.SetActive(false);
         }
    }
    /// <summary>
    /// args[0] must be a boxed bool; it toggles the scene view, the scene object and the UI back
    /// layer together. An empty argument list does nothing.
    /// </summary>
    private void OnHideMainScene(params object[] _args)
    {
        if (_args.Length > 0)
        {
            bool show = (bool)_args[0];
            sceneView.gameObject.SetActive(show);
            sceneView.scene.SetActive(show);
            AorUIManager AorManager = YKApplication.Instance.GetManager<AorUIManager>();
            AorManager.UIBackLayer.gameObject.SetActive(show);
        }

    }
    /// <summary>
    /// Null-checked form used by the Rewind camera case to bring the back layer back.
    /// </summary>
    private void SetUIBackLayerActive(bool bActive)
    {
        AorUIManager AorManager = YKApplication.Instance.GetManager<AorUIManager>();
        if (AorManager != null && AorManager.UIBackLayer != null)
        {
            AorManager.UIBackLayer.gameObject.SetActive(bActive);
        }
    }
    AorImage warningBG;
    /// <summary>
    /// Holds the looping fade so a later hide, or a repeated show, can kill it.
    /// </summary>
    Tweener warnigBGSequence;
    bool IsInShowWarningBG = false;
    /// <summary>
    /// Calls that repeat the current state return early, so the image is not reloaded and the tween
    /// is not restarted. On show, the image loads and then fades between alpha 1 and 70/255 (about
    /// 0.27) every 0.5 s, with yoyo loops that never end (-1).
    /// </summary>
    private void OnCityWarningViewEffect(params object[] args)
    {
        bool bShow = (bool)args[0];
        //该动作先于 eNameUI.StartOpenUI 板块进入游戏l就会出现
        if (IsInShowWarningBG == bShow)
        {
            return;
        }

        IsInShowWarningBG = bShow;

        warningBG.gameObject.SetActive(bShow);
        if (bShow)
        {
            warningBG.LoadImage("Textures/Common/WarningBG", "WarningBG", (AorImage image) =>
            {
                // A hide can arrive before the image finishes loading; the flag check stops the
                // fade from starting after that.
                if (!IsInShowWarningBG)
                {
                    return;
                }
                if (warnigBGSequence != null)
                {
                    // Kill(false) stops the tween where it is, without jumping to its end value.
                    warnigBGSequence.Kill(false);
                }
                image.Alpha = 1;
                warnigBGSequence = warningBG.DOFade((70f / 255f), 0.5f).SetLoops(-1, LoopType.Yoyo);
            });
        }
        else
        {
            if (warnigBGSequence != null)
            {
                warnigBGSequence.Kill(false);
            }
        }
    }


    /// <summary>
    /// Temporary background shown in place of the main page while stacked windows cover it.
    /// </summary>
    private GameObject tempBG;
    private AorRawImage m_tempBGAorRawImage;
    /// <summary>
    /// Toggles the floating layer, bottom view, top node, marquee and effect point node, each
    /// null-checked because Find can miss, and broadcasts Horn_Update2 with the same flag.
    /// </summary>
    private void showOther(bool show)
    {
        if (null != this)
        {
            if (null != mManager.FloatingLayerB)
            {
                mManager.FloatingLayerB.gameObject.SetActive(show);
            }
            Transform t1 = transform.Find("TS_MainButtomView");
            if (null != t1)
            {
                t1.gameObject.SetActive(show);
            }
            if (null != mUpMoveNode)
            {
                mUpMoveNode.gameObject.SetActive(show);
            }
            Transform t2 = transform.Find("MainGameMarquee");
            if (null != t2)
            {
                t2.gameObject.SetActive(show);
            }
            Transform t3 = transform.Find("EffectPointNode");
            if (null != t3)
            {
                t3.gameObject.SetActive(show);
            }
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Horn_Update2, show);
        }
    }
    private void StartOpenUI(params object[ ] args)
    {
    }
    /// <summary>
    /// args[1] is the opened window's name; windows without a StageConfig are ignored. The FullView
    /// check runs last, so for a full view it hides tempBG again even if the branch above had just
    /// shown it.
    /// </summary>
    private void OnUIOpened(params object[] args)
    {
        var _Sender = args[1] as string;
        StageConfig sConfig = ShowWindowManager.Instance.GetStageConfig(_Sender);
        if (sConfig != null)
        {
            if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_MainPage)
            {
                if (!tempBG.activeInHierarchy)
                {
                    // The main-page window stack is counted with getWindowWithBackCount(winStack,
                    // 1); only a positive count swaps in the temporary background.
                    var winStack = ShowWindowManager.Instance.StageAndWindowDic[Def.eWindowType.TS_MainPage.ToString()];
                    if (ShowWindowManager.Instance.getWindowWithBackCount(winStack, 1) > 0)
                    {
                        //将主界面图片置为屏幕快照
                        if (ShowWindowManager.Instance.AllowCaptureScreen)
                        {
                            m_tempScreenShot = ShowWindowManager.Instance.CaptureScreenshot;
                            m_tempBGAorRawImage.texture = m_tempScreenShot;
                        }
                        else if (null == m_tempBGAorRawImage.texture)
                        {
                            m_tempBGAorRawImage.LoadImage("Textures/bg_Common_1");
                        }
                        //关闭主界面的通用界面
                        showOther(false);
              
                        tempBG.SetActive(true);
                    }
                }
            }
            //如果打开的是fullview界面, 则行为与fixview相反
            if (sConfig.UIViewType == UIViewType.FullView.GetHashCode())
            {
                //如果是全界面打开, 则将背景设为透明, 并关闭主界面其他项目
                showOther(false);
                tempBG.SetActive(false);
            }
            
        }

    }

    

    /// <summary>
    /// A full view closing first restores tempBG and the other main-page items; the main-page
    /// branch below then decides whether they stay. For example, with two stacked windows, closing
    /// one leaves a count of 1 and tempBG stays up, and closing the second gives 0 and the main
    /// page returns.
    /// </summary>
    private void OnUIClosed(params object[] args)
    {
        var _Sender = args[1] as string;
        var sConfig = ShowWindowManager.Instance.GetStageConfig(_Sender);
        if (sConfig != null)
        {
            if (sConfig.UIViewType == UIViewType.FullView.GetHashCode())
            {
                //如果是全界面关闭, 则多加一个显示背景图片的步骤
                tempBG.SetActive(true);
                showOther(true);
            }
            if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_MainPage)
            {
                if (tempBG.activeInHierarchy)
                {
                    var winStack = ShowWindowManager.Instance.StageAndWindowDic[Def.eWindowType.TS_MainPage.ToString()];
                    if (ShowWindowManager.Instance.getWindowWithBackCount(winStack, 1) == 0)
                    {
                        m_tempScreenShot = null;
                        if (ShowWindowManager.Instance.AllowCaptureScreen)
                        {
                            // The texture is cleared only for captured screenshots; a loaded
                            // fallback texture stays assigned for reuse.
                            m_tempBGAorRawImage.texture = null;
                        }
                        //关闭tempBG
                        tempBG.SetActive(false);
                        //打开主界面的通用界面
                        showOther(true);
                    }
                    else
                    {
                        tempBG.SetActive(true);
                        showOther(false);
                    }
                }
            }
            
        }
        
        
    }

    private void hideOther()
    {
        showOther(false);
    }

    /// <summary>
    /// Only sets a flag on SpecialWindowModel; the window itself is shown elsewhere.
    /// </summary>
    public void OnCityExlie(params object[] args)
    {
        SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.CITYEXLIE, true);
    }

    /// <summary>
    /// Called at init and on weather change, stage switch and guild state change. Rain ensures both
    /// the rain and water-drop effects exist and are active under the scene's "LookAt/Main Camera"
    /// and plays audio config 7 as a loop; any other weather deactivates both and stops that sound.
    /// </summary>
    private void SetMajorCityWeather(params object[] _Args)
    {
        if (EffectPositionModel.Inst.MajorCityWeather == MajorCityWeatherState.Rain)
        {	
            if (mMajorCityWeather == null)
            {
                string path = "Effect/Ui_effect/xiayu_effect/yudi_effect1";
                path = path.Replace("$", "/");
                GamePoolManager.Inst.LoadFromPool(path, (obj) =>
                {			
                    FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                    AddToFResourceRefKeeperList(keeper);
                    GameObject rainGameObject = keeper.gameObject;
                    if( null == this)
                    {
                        GameObject.Destroy(rainGameObject);
                        return;
                    }		
                    mMajorCityWeather = rainGameObject;
                    if (sceneView.scene != null)
                    {
                        mMajorCityWeather.transform.SetParent(sceneView.scene.transform.Find("LookAt/Main Camera"), false);
                    }
                });
            }
            else
            {
                mMajorCityWeather.SetActive(true);
            }

            if (mWaterDrop == null)
            {
            	string path = "Effect/Ui_effect/xiayu_effect/shuidi_effect";
                path = path.Replace("$", "/");
                GamePoolManager.Inst.LoadFromPool(path, (obj) =>
                {
                    FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                    AddToFResourceRefKeeperList(keeper);
                    GameObject waterGameObject = keeper.gameObject;
                    if( null == this)
                    {
                        GameObject.Destroy(waterGameObject);
                        return;
                    }			
                    mWaterDrop = waterGameObject;
                    if (sceneView.scene != null)
                    {
                        mWaterDrop.transform.SetParent(sceneView.scene.transform.Find("LookAt/Main Camera"), false);
                        // The water-drop effect is placed first among the camera's children.
                        mWaterDrop.transform.SetAsFirstSibling();
                    }
                });
            }
            else
            {
                mWaterDrop.SetActive(true);
            }

            PlayWeatherSound(ConfigManager.Instance.GetConfigFromDic<AudioConfig>(7).path);
        }
        else
        {
            if (mMajorCityWeather != null)
            {
                mMajorCityWeather.SetActive(false);
            }
            if (mWaterDrop != null)
            {
                mWaterDrop.SetActive(false);
            }
            StopWeatherSound(ConfigManager.Instance.GetConfigFromDic<AudioConfig>(7).path);
        }
    }

    /// <summary>
    /// The loop plays only while the current stage component is named "MainGame" and no
    /// SociatySystemView window exists; otherwise it is stopped. This is why stage switches and
    /// guild state changes re-run SetMajorCityWeather.
    /// </summary>
    private void PlayWeatherSound(string _Path)
    {
        if (YKApplication.Instance.GetManager<StageManager>().CurrentStage.Component.Name == "MainGame" && !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.SociatySystemView))
        {
            YKApplication.Instance.GetManager<AudioManager>().PlayLoopSound(_Path);
        }
        else
        {
            StopWeatherSound(_Path);
        }
    }

    private void StopWeatherSound(string _Path)
    {
        YKApplication.Instance.GetManager<AudioManager>().StopLoopSound(_Path);
    }

    /// <summary>
    /// Removes itself from LoadingComplete, so it runs once per controller. The intro is skipped
    /// when teaching is off, the intro was already shown, or a guide is active.
    /// </summary>
    private void ShowMajorCityAnimation(params object[] args)
    {
      
        YKApplication.Instance.GlobalEvent.RemoveEvent (eNameUI.LoadingComplete, ShowMajorCityAnimation);
        if (!Main.Inst.IsShowTeach || HasShowBeginAnimation || GuideView.Inst.IsInGuide())
        {	
            DirectShowGameController();
            return;
        }
        
        // The floating layer is hidden through its alpha; the completion callback of
        // ShowMainGameControllerTween sets it back to 1.
        mManager.FloatingLayerB.GetComponent<CanvasGroup>().alpha = 0;
        HasShowBeginAnimation = true;
        IsInBeginAnimation = true;
        DisableAllInteractable();
        Animator animator = sceneView.lookat.GetComponent<Animator>();
        animator.enabled = true;
        // The tween is scheduled after the delay read from the animator's float parameter "time".
        TimerManager.AddTimer(animator.GetFloat("time"), ShowMainGameControllerTween);
    }
    /// <summary>
    /// Turns off the same switches EnableAllInteractable turns back on: map control, UI raycasts,
    /// floating layer B and all AorButtons.
    /// </summary>
    private void DisableAllInteractable()
    {
        sceneView.DisableMajorCityControll();
        mManager.CanRaycast = false;
        mManager.FloatingLayerB.gameObject.SetActive(false);
        AorButton.IsDisableAllBtn = true;
    }

    private void EnableAllInteractable()
    {
        sceneView.EnableMajorCityControll();
        mManager.CanRaycast = true;
        mManager.FloatingLayerB.gameObject.SetActive(true);
        AorButton.IsDisableAllBtn = false;
    }

    /// <summary>
    /// Puts the UI nodes at off-screen positions with near-zero durations, all inserted at time 0
    /// so they run together: top y 350, bottom y -165, left x -1000, right x 114, task bar x 363.
    /// </summary>
    private void HideMainGameControllerImmediately()
    {
        Sequence s = DOTween.Sequence();
        s.OnComplete(delegate ()
        {
        });
        s.Append(mUpMoveNode.DOAnchorPosY(350, 0.00001f)).Insert(0, mDownMoveNode.DOAnchorPosY(-165, 0.00001f))
        .Insert(0, mLeftMoveNode.DOAnchorPosX(-1000, 0.00001f)).Insert(0, mRightMoveNode.DOAnchorPosX(114,0.00001f))
        .Insert(0, mTaskHintBar.DOAnchorPosX(363, 0.000001f));
    }

    /// <summary>
    /// Places the nodes at the same final positions the intro tween ends on (task bar x -123, top
    /// and bottom y 0, left x -839, right x 0) without animation, then adds the IphoneOffset
    /// adjusters and starts the guild help tip.
    /// </summary>
    public void DirectShowGameController()
    {
        if (null == this)
        {
            return;
        }
        mTaskHintBar.anchoredPosition = new Vector2(-123, mTaskHintBar.anchoredPosition.y);
        mUpMoveNode.anchoredPosition = new Vector2(mUpMoveNode.anchoredPosition.x, 0);
        mDownMoveNode.anchoredPosition = new Vector2(mDownMoveNode.anchoredPosition.x, 0);
        mLeftMoveNode.anchoredPosition = new Vector2(-839, mLeftMoveNode.anchoredPosition.y);
        IphoneOffset io = mLeftMoveNode.gameObject.AddComponent<IphoneOffset>();
        io.Dir = IphoneOffsetDir.LeftMove;
        io.Refresh();
        mRightMoveNode.anchoredPosition = new Vector2(0, mRightMoveNode.anchoredPosition.y);
        io = mRightMoveNode.gameObject.AddComponent<IphoneOffset>();
        io.Dir = IphoneOffsetDir.RightMove;
        io.Refresh();

        transform.Find("TS_MainButtomView/SociatyHelp").GetComponent<RedPointPref>().InitMainSociatySupport();
        transform.Find("TS_MainButtomView/SociatyHelp/Tip/EffectLayer").gameObject.AddComponent<ParticleHideController>().UseActiveHandle();
        transform.Find("TS_MainButtomView/SociatyHelp/Tip/EffectLayer/Effect").gameObject.SetActive(true);
    }

    /// <summary>
    /// All five nodes move together over 0.5 s because every tween is inserted at time 0. On
    /// completion it re-enables input, stops the look-at animator, clears IsInBeginAnimation, fires
    /// BeginAnimationEndCallBack once, and asks the guide to check for a step.
    /// </summary>
    public void ShowMainGameControllerTween()
    {
        if (null == this)
        {
            return;
        }
        Sequence s = DOTween.Sequence();
        s.OnStart(delegate ()
        {
        });
        s.OnComplete(delegate ()
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
            sceneView.lookat.GetComponent<Animator>().enabled = false;
            IsInBeginAnimation = false;
            if (BeginAnimationEndCallBack != null)
            {
                BeginAnimationEndCallBack();
                BeginAnimationEndCallBack = null;
            }

            mManager.FloatingLayerB.GetComponent<CanvasGroup>().alpha = 1;
            SpecialWindowModel.Inst.IsLoginInGame = true;
            transform.Find("TS_MainButtomView/SociatyHelp").GetComponent<RedPointPref>().InitMainSociatySupport();
            transform.Find("TS_MainButtomView/SociatyHelp/Tip/EffectLayer").gameObject.AddComponent<ParticleHideController>().UseActiveHandle();
            transform.Find("TS_MainButtomView/SociatyHelp/Tip/EffectLayer/Effect").gameObject.SetActive(true);

            EnableAllInteractable();
            IphoneOffset io = mLeftMoveNode.gameObject.AddComponent<IphoneOffset>();
            io.Dir = IphoneOffsetDir.LeftMove;
            io.Refresh();
            mRightMoveNode.anchoredPosition = new Vector2(0, mRightMoveNode.anchoredPosition.y);
            io = mRightMoveNode.gameObject.AddComponent<IphoneOffset>();
            io.Dir = IphoneOffsetDir.RightMove;
            io.Refresh();
        });
        s.Append(mUpMoveNode.DOAnchorPosY(0, 0.5f)).Insert(0, mDownMoveNode.DOAnchorPosY(0, 0.5f))
        .Insert(0, mLeftMoveNode.DOAnchorPosX(-839, 0.5f)).Insert(0, mRightMoveNode.DOAnchorPosX(0, 0.5f))
        .Insert(0, mTaskHintBar.DOAnchorPosX(-123, 0.5f));
    }


    /// <summary>
    /// args[0] must be a boxed long building SID, since it is unboxed directly.
    /// </summary>
    private void ShowHarvestFly(params object[] args)
    {
        long buildSID = (long)args[0];
        MajorCityBuildingItemData data = GetMatchModelByBuildingSID(buildSID);
        data.BuildingShowItem.OnHarvestBtn();
    }

    /// <summary>
    /// args[0] and args[1] are index-matched lists: the i-th building plays its harvest flight with
    /// the i-th number, so the number list must be at least as long as the building list.
    /// </summary>
    private void OneKeyShowHarvestFly(params object[] args)
    {
        List<BuildingItemData> buildS = (List<BuildingItemData>)args[0];
        List<int> strNumS = (List<int>)args[1];
        for (int i = 0; i < buildS.Count; i++)
        {
            MajorCityBuildingItemData data = GetMatchModelByBuildingSID(buildS[i].SID);
            data.BuildingShowItem.OnJustShowHarvetFly(strNumS[i]);
        }
    }

    /// <summary>
    /// Areas without a scene collider get no show item. The template copy is named after the area
    /// SID and follows the collider through the scene camera, using the building's name offset, a
    /// 150 argument and a 340 distance limit.
    /// </summary>
    private void InitBuildingShowItem(MajorCityBuildingItemData _ItemData)
    {
        if (_ItemData.BuildingPosReferCollider == null)
        {
            return;
        }
        GameObject item = AorUIAssetLoader.Instantiate(mShowItem);
        item.name = _ItemData.BuildingAreaSID.ToString();
        RectTransform trans = item.GetComponent<RectTransform>();
        int[] arr = _ItemData.BuildingAreaItemData.BuildingItemData.GetNameShowOffset();
        _ItemData.ShowFloatingItem = mManager.AddFuncMenuUiItem(_ItemData.BuildingPosReferCollider, trans, sceneView.sceneCamera,
            new Vector2(arr[0], arr[1]), Vector3.zero, true, 150f, false, ScaleModeType.ByResolutionWidth);

        _ItemData.BuildingShowItem = item.AddComponent<MainGameBuildingShowItem>();
        _ItemData.BuildingShowItem.Init(_ItemData);
        // Areas that need building, except area 20028, are moved to sibling index 4 among the
        // floating items.
        if (_ItemData.BuildingAreaItemData.BaseConfig.IsNeedBuild && _ItemData.BuildingAreaItemData.BuildingAreaSID != 20028)
        {
            _ItemData.ShowFloatingItem.transform.SetSiblingIndex(4);
        }
        //系统建筑
        if (_ItemData.BuildingAreaSID == 10010)
        {
            // Moves the item one slot earlier; for example, from index 6 to 5.
            _ItemData.ShowFloatingItem.transform.SetSiblingIndex(_ItemData.ShowFloatingItem.transform.GetSiblingIndex() - 1);
        }
        //关隘
        if (_ItemData.BuildingAreaSID == 10015)
        {
            _ItemData.ShowFloatingItem.transform.SetSiblingIndex(_ItemData.ShowFloatingItem.transform.GetSiblingIndex() - 1);
        }
        
        _ItemData.ShowFloatingItem.DistanceLimit = 340;
    }

    /// <summary>
    /// args[0] is the queue type; only BuildingUpgrade triggers a refresh. When a fourth argument
    /// is present and true, the call returns before that check.
    /// </summary>
    private void RefreshBuildingUpgradeEvent(params object[] args)
    {
        MSGQueueType type = (MSGQueueType)args[0];

        //这个地方用来刷新野外城的升级， 每次登录把堆积的消息都看完.这是在必定会有1个，现在来说是//
        if (args.Length >= 4)
        {
            bool bIncreaseList = (bool)args[3];
            if (bIncreaseList)
            {
                return;
            }
        }
        if (type == MSGQueueType.BuildingUpgrade)
        {
            RefreshBuildingUpgrade();
        }
    }

    /// <summary>
    /// Works in three passes: refresh every show item, start countdowns for queued buildings not
    /// yet tracked, then end countdowns for tracked buildings no longer queued. For example, queue
    /// {A,B} with tracked {B,C} starts A and ends C, leaving tracked {B,A}.
    /// </summary>
    private void RefreshBuildingUpgrade(params object[] args)
    {
        List<MSGQueueItemData> dataS = MSGQuequeManager.Inst.GetUpgradeBuildingList();
        for (int i = 0; i < mBuildingS.Count; i++)
        {
            if (mBuildingS[i].BuildingPosReferCollider != null)
            {
                mBuildingS[i].BuildingShowItem.RefreshInfo();
            }
        }
        //创建新建筑倒计时
        for (int i = 0; i < dataS.Count; i++)
        {
            if (!IsInUpgradeBarShowItemS((int)dataS[i].SID))
            {
                MajorCityBuildingItemData data = GetMatchModelByBuildingSID((int)dataS[i].SID);
                data.BuildingShowItem.StartCountDown(dataS[i], mSceneRoot);
                mInUpgradeItemS.Add(data);
            }
        }
        //去除倒计时框
        for (int i = mInUpgradeItemS.Count - 1; i >= 0; i--)
        {
            if (!IsInBuildingUpgradeQueue(dataS, mInUpgradeItemS[i].BuildingAreaItemData.BuildingItemData.SID))
            {
                MajorCityBuildingItemData data = GetMatchModel(mInUpgradeItemS[i].BuildingAreaSID);
                data.BuildingShowItem.EndCoutnDown();
                mInUpgradeItemS.RemoveAt(i);
            }
        }

        // While the upgrade camera view is shown, all show items are hidden again after the
        // refresh.
        if (mUpgradeViewIsShow)
        {
            SetAllShowItemsHide();
        }
    }

    private void SetAllShowItemsHide()
    {
        for (int i = 0; i < mBuildingS.Count; i++)
        {
            if (mBuildingS[i].BuildingShowItem != null)
            {
                mBuildingS[i].BuildingShowItem.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ends every running countdown and empties the tracking list.
    /// </summary>
    private void ClearUpgradeBar()
    {
        for (int i = 0; i < mInUpgradeItemS.Count; i++)
        {
            mInUpgradeItemS[i].BuildingShowItem.EndCoutnDown();
        }

        mInUpgradeItemS.Clear();
    }

    /// <summary>
    /// Linear match on the building SID, not the area SID.
    /// </summary>
    private bool IsInUpgradeBarShowItemS(int _BuildingSID)
    {
        for (int i = 0; i < mInUpgradeItemS.Count; i++)
        {
            if (mInUpgradeItemS[i].BuildingAreaItemData.BuildingItemData.SID == _BuildingSID)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsInBuildingUpgradeQueue(List<MSGQueueItemData> _UpgradeBuildingS, long _BuildingSID)
    {
        for (int i = 0; i < _UpgradeBuildingS.Count; i++)
        {
            // The queue SID is cast to int before the comparison.
            if ((int)_UpgradeBuildingS[i].SID == _BuildingSID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary> 设置当前点击的建筑 </summary>
    private void SetClickBuildingEvent(params object[] _Args)//_BuildingAreaSID, _LockTouch, CallBack
    {
        long id = GameUtils.Str2Long(_Args[0].ToString());
        bool _LockTouch = false;
        CallBack _CallBack = null;
        if (_Args.Length > 1)
        {
            _LockTouch = bool.Parse(_Args[1].ToString());
            if (_LockTouch)
            {
                _CallBack = delegate ()
                {
                    sceneView.EnableMajorCityControll();
                    mManager.CanRaycast = true;
                    AorButton.IsDisableAllBtn = false;
                };
            }
        }
        SetClickBuilding(id, _CallBack);
    }

    /// <summary>
    /// An empty area opens the build circle, any other area opens the select circle, and the other
    /// circle is told nothing was clicked. An unknown SID closes both and runs the callback at
    /// once, so input switched off by the caller is restored.
    /// </summary>
    public void SetClickBuilding(long _BuildingAreaSID, CallBack _CallBack = null)
    {
        MajorCityBuildingItemData data = GetMatchModel(_BuildingAreaSID);
        if (data != null)
        {
            if (data.BuildingAreaItemData.IsEmptyArea())
            {
                mCircleBuild.PassClickEvent(data, _CallBack);
                mCircleSelect.PassClickNoThing();
            }
            else
            {
                mCircleBuild.PassClickNoThing();
                mCircleSelect.PassClickEvent(data, _CallBack);
            }
        }
        else
        {
            ClickNoBuildingArea();
            if (_CallBack != null)
            {
                _CallBack();
            }
        }
    }

    public void ClickNoBuildingArea()
    {
        mCircleSelect.PassClickNoThing();
        mCircleBuild.PassClickNoThing();
    }

    /// <summary>
    /// True when either circle is currently showing this area.
    /// </summary>
    public bool IsCircleSelectBuildingAndShow(long _BuildingAreaSID)
    {
        return mCircleSelect.IsCurrentBuildingAndShow(_BuildingAreaSID) || mCircleBuild.IsCurrentBuildingAreaAndShow(_BuildingAreaSID);
    }

    private void CancelBuildEvent(params object[] _Args)
    {
        long id = GameUtils.Str2Long(_Args[0].ToString());
        MajorCityBuildingItemData data = GetMatchModel(id);
        // Only the model's GameObject is destroyed; the entry's reference is left as it is.
        GameObject.Destroy(data.BuildingResourceShowModel.gameObject);
    }

    /// <summary>
    /// Starts the model load for the area using the day or night path recorded in CurSceneNight.
    /// The lock and unlock effects are destroyed right away, before the load finishes.
    /// </summary>
    private void StartBuildEvent(params object[] _Args)
    {
        long buildingSID = GameUtils.Str2Long(_Args[0].ToString());
        MajorCityBuildingItemData data = GetMatchModel(buildingSID);
        string path = CurSceneNight ? Def.BuildingModelLoadBasePath_Night : Def.BuildingModelLoadBasePath_Day;
        string residePath = path + data.BuildingAreaItemData.GetRenderModelAddrTail(); 
        GamePoolManager.Inst.LoadFromPool(residePath, (obj) =>
        {
            FResourceRefKeeper keeper = obj as FResourceRefKeeper;
            AddToFResourceRefKeeperList(keeper);	
            GameObject buildGameObject = keeper.gameObject;
            // Drops the loaded object if the controller was destroyed meanwhile.
            if( null == this || null == buildGameObject)
            {
                if( null != buildGameObject)
                {
                    GameObject.Destroy(buildGameObject);
                }
                return;
            }
            buildGameObject.transform.SetParent(data.BuildingParentShowModel, false);
            data.BuildingResourceShowModel = buildGameObject.transform;
            mSceneManager.SetSceneObjLightMap(data.BuildingResourceShowModel.gameObject);
        });
        if (data.BuildingShowUnlockEffect != null)
        {
            GameObject.Destroy(data.BuildingShowUnlockEffect);
            data.BuildingShowUnlockEffect = null;
        }
        if (data.BuildingShowLockEffect != null)
        {
            GameObject.Destroy(data.BuildingShowLockEffect);
            data.BuildingShowLockEffect = null;
        }
    }

    /// <summary>
    /// Caches the "full" and "jianzhuself" children of the area's model, so the model must already
    /// be loaded.
    /// </summary>
    private void HasBuildedEvent(params object[] _Args)
    {
        long id = GameUtils.Str2Long(_Args[0].ToString());
        MajorCityBuildingItemData data = GetMatchModel(id);
        data.ResourceBuildingFullState = data.BuildingResourceShowModel.Find("full").gameObject;
        data.ResourceBuildingNormalState = data.BuildingResourceShowModel.Find("jianzhuself").gameObject;
    }

    /// <summary>
    /// Arguments are the area SID, a BuildingLocateType, an optional CallBack and an optional
    /// pass-lock bool that defaults to true. Each case sets mUpgradeViewIsShow before
    /// RefreshBuildingUpgrade, so show items are hidden only for the upgrade view.
    /// </summary>
    public void GotoTheBuilding(params object[] args)
    {
        int _BuildingAreaSID = GameUtils.Str2Int(args[0].ToString());
        MajorCityBuildingItemData data = GetMatchModel(_BuildingAreaSID);
        BuildingLocateType type = (BuildingLocateType)args[1];
        CallBack callback = null;
        if (args.Length >= 3)
        {
            callback = args[2] as CallBack;
        }
        bool bPassLock = true;
        if (args.Length >= 4)
        {
            bPassLock = (bool)args[3];
        }

        switch (type)
        {
            case BuildingLocateType.CentreView:
                mUpgradeViewIsShow = false;
                RefreshBuildingUpgrade();
                // Flattened to ground height; for example, a collider at (100, 5, 300) gives a
                // target of (112, 0, 106), with far clip 600, FOV 45, x rotation 26 and a 0.8 s
                // move.
                Vector3 offsetCentre = new Vector3(12, 0, -194);
                Vector3 destCentre = data.BuildingPosReferCollider.position + offsetCentre;
				destCentre.y = 0;
                float fcp = 600;
                float fov = 45;
                int rotation = 26;
                sceneView.SetMapCameraFCPAndFOV(destCentre, fcp, fov, rotation, 0.8f, callback, bPassLock);
                break;
            case BuildingLocateType.UpgradeView:
                mUpgradeViewIsShow = true;
                RefreshBuildingUpgrade();
                int[] offset = data.BuildingAreaItemData.BuildingItemData.GetUpgradeViewCameraOffset();
                // The per-building camera offset from config is pulled 50 back on z and added to
                // the model parent's position; FOV and x rotation also come from config, with far
                // clip 300 and a 0.5 s move.
                Vector3 dest = new Vector3(offset[0], offset[1], offset[2] - 50) + data.BuildingParentShowModel.position;
                fcp = 300;
                fov = data.BuildingAreaItemData.BuildingItemData.GetUpgradeViewCameraFOV();
                rotation = data.BuildingAreaItemData.BuildingItemData.GetUpgradeViewCameraEulerX();
                sceneView.SetMapCameraFCPAndFOV(dest, fcp, fov, rotation, 0.5f, callback, bPassLock);
                break;
            case BuildingLocateType.Rewind:
                mUpgradeViewIsShow = false;
                RefreshBuildingUpgrade();
                // Brings the back layer back before the camera plays back to its earlier view.
                SetUIBackLayerActive(true);
                sceneView.MapCameraFCPAndFOVPlayBack();
                break;
            case BuildingLocateType.MainRoadMiddle:
                mUpgradeViewIsShow = false;
                RefreshBuildingUpgrade();
                // Same camera settings as CentreView, but only 68 back on z, with no x shift.
                Vector3 offsetMainRoad = new Vector3(0, 0, -68);
                Vector3 destMainRoad = data.BuildingPosReferCollider.position + offsetMainRoad;
                destMainRoad.y = 0;
                fcp = 600;
                fov = 45;
                rotation = 26;
                sceneView.SetMapCameraFCPAndFOV(destMainRoad, fcp, fov, rotation, 0.8f, callback, bPassLock);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Linear search by area SID; returns the first match, or null when none matches.
    /// </summary>
    private MajorCityBuildingItemData GetMatchModel(long _BuildingAreaSID)
    {
        for (int i = 0; i < mBuildingS.Count; i++)
        {
            if (mBuildingS[i].BuildingAreaSID == _BuildingAreaSID)
            {
                return mBuildingS[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Linear search by building SID across all areas; returns the first match, or null.
    /// </summary>
    private MajorCityBuildingItemData GetMatchModelByBuildingSID(long _BuildingSID)
    {
        for (int i = 0; i < mBuildingS.Count; i++)
        {
            if (mBuildingS[i].BuildingAreaItemData.BuildingItemData.SID == _BuildingSID)
            {
                return mBuildingS[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Undoes Initialization and loadScene: removes every handler, stops the rain loop, and
    /// destroys the weather effects, floating items, scene view, circles and "HarvertFloat" sub
    /// layers. The loaded scene itself is left in MainStage so a later instance with the same path
    /// can reuse it.
    /// </summary>
    protected override void OnDestroy()
    {
        // Dispatches MainSceneViewMoveFinish through the property setter.
        IsSceneLoadFinish = false;
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete, ShowMajorCityAnimation);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshBuildingUpgradeEvent);
        Main.Inst.GlobalEvent.RemoveEvent(MainGame.GotoBuilding, GotoTheBuilding);
        Main.Inst.GlobalEvent.RemoveEvent(MainGame.Harvest, ShowHarvestFly);
        Main.Inst.GlobalEvent.RemoveEvent(MainGame.OpenCircleFunctionn, SetClickBuildingEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MajorCityWeatherChange, SetMajorCityWeather);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SwitchStage, SetMajorCityWeather);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SociatySystemStateChange, SetMajorCityWeather);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CancelBuild, CancelBuildEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.StartBuild, StartBuildEvent);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HasBuilded, HasBuildedEvent);
        Main.Inst.GlobalEvent.RemoveEvent(MainGame.OneKeyShowHarvestFly, OneKeyShowHarvestFly);
        Main.Inst.GlobalEvent.RemoveEvent(eName.CityExlie, OnCityExlie);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HideMainScene, OnHideMainScene);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.StartOpenUI, StartOpenUI);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIOpened, OnUIOpened);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CityWarningViewEffect, OnCityWarningViewEffect);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FlorishDefenceWallEffect, OnFlorishChangeDefenceEffect);

        StopWeatherSound(ConfigManager.Instance.GetConfigFromDic<AudioConfig>(7).path);
        if (mWaterDrop != null)
        {
            Destroy(mWaterDrop);
        }
        if (mMajorCityWeather != null)
        {
            Destroy(mMajorCityWeather);
        }
        for (int i = 0; i < mBuildingS.Count; i++)
        {
            if (mBuildingS[i].ShowFloatingItem != null)
            {
                Destroy(mBuildingS[i].ShowFloatingItem.gameObject);
            }
        }
        if (sceneView != null)
        {
            GameObject.Destroy(sceneView.gameObject);
        }
        if (null != mCircleSelect && null != mCircleSelect.gameObject)
        {
            GameObject.Destroy(mCircleSelect.gameObject);
        }

        if (null != mCircleBuild && null != mCircleBuild.gameObject)
        {
            GameObject.Destroy(mCircleBuild.gameObject);
        }

        // Finds the sub layers added in loadScene by their "HarvertFloat" name; they are collected
        // first and destroyed afterwards.
        Transform AorFloatBackUICanvas = mManager.transform.Find("AorFloatBackUICanvas#/FloatUIBackLayer#");
        List<GameObject> objs = new List<GameObject>();
        for (int i = 0; i < AorFloatBackUICanvas.childCount; i++)
        {
            if (AorFloatBackUICanvas.GetChild(i).name == "HarvertFloat")
            {
                objs.Add(AorFloatBackUICanvas.GetChild(i).gameObject);
            }

        }
        for (int i = 0; i < objs.Count; i++)
        {
            Destroy(objs[i]);
        }

        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FloatTipWindow);

        //避免lua报错
        AudioManager audioMgr = Main.Inst.GetManager<AudioManager>();
        if (audioMgr != null)
        {
            SamePosition sp = audioMgr.GetComponent<SamePosition>();
            if (sp != null)
            {
                Destroy(sp);
            }
        }
		base.OnDestroy();	
        // Keepers already destroyed compare equal to null under Unity's equality and are skipped;
        // every other keeper goes back to the pool before the shared list is cleared.
        for (int i = 0; i < FResourceRefKeeperList.Count; i++ )
        {
            if ( null == FResourceRefKeeperList[i])
            {
                continue;
            }
            GamePoolManager.Inst.PutInPool(FResourceRefKeeperList[i]);
        }
        FResourceRefKeeperList.Clear();

    }
    /// <summary>
    /// Removes the scene kept in MainStage, but only when m_MainScene still holds its root.
    /// </summary>
    public static void ClearMainScene()
    {
        if (null != m_MainScene)
        {
            YKApplication.Instance.GetManager<SceneManager>().RemoveScene(MainStage.MainStageScene);
        }
    }
    /// <summary>
    /// Compared against the new path in Initialization to decide whether the kept scene can be
    /// reused.
    /// </summary>
    private static string m_lastMainScenePath;
    private static GameObject m_MainScene = null;
    private string mainScenePath;

    /// <summary>
    /// True when the loaded scene is the night version; model paths for buildings are chosen from
    /// it.
    /// </summary>
    public static bool CurSceneNight;

    /// <summary>
    /// Backing field of IsSceneLoadFinish; assigning it directly skips the event the property
    /// dispatches.
    /// </summary>
    public static bool mIsSceneLoadFinish = false;
    private GameObject m_objMarquee = null;
    private GameObject m_objHornInfo = null;
    private Transform _Background;
    /// <summary>
    /// Holds the captured screenshot while tempBG shows it; cleared once the last stacked main-page
    /// window closes.
    /// </summary>
    Texture m_tempScreenShot = null;
    
}
