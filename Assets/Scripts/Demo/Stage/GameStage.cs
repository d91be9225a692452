/*
 * Runs one stage through a fixed asynchronous sequence. init calls OnStart and then caches the
 * configured resources with UI raycasts switched off. Once caching is done it loads the configured
 * scene. Finally it sets the background, calls OnSceneLoaded and the init callback, and only then
 * makes isInit true. OpenUI separately loads and opens the stage's main UI and reports through the
 * static StageFinishedCallBack, waiting for the loading window to close if one exists. The
 * ShowLoading family, ShowMapLoading and HideLoading all work on one static loadingWindow, so a
 * loading window opened in one stage is reused by later stages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using FrameWork;
using YoukiaGame;
using YoukiaUnity.Scene;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using YoukiaUnity.Stage;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Audio;

namespace Demo.Stage 
{
    using App = YoukiaUnity.App;
    public class GameStage
    {
        /// 当进入这个场景时调用
        /// </summary>
        public static CallBack StageFinishedCallBack;
        public EUiSwitchType UiSwitchType;
        public StageConfig Config;
        public GUITreeComponent Component;
        public YoukiaScene DefaultScene;  //加载的场景
        public List<FResourceRef> CacheRef; //加载的资源
        /// <summary>
        /// Fraction of CacheList cached so far, from 0 to 1; for example, 3 of 4 paths done gives
        /// 0.75. It stays 0 when there is no cache list.
        /// </summary>
        public float Process;  //缓资进度
        /// <summary>
        /// Stored by init and invoked without a check at the end of SceneLoadFinish.
        /// </summary>
        private CallBack initFinsh;
        /// <summary>
        /// True only after SceneLoadFinish has called the init callback, so it still reads false
        /// inside that callback; Clear sets it back to false.
        /// </summary>
        public bool isInit
        {
            get { return _isInit; }
        }
        /// <summary>
        /// Static, so HideLoading only closes it, and the next ShowLoading reopens the same
        /// instance with new StartArgs instead of loading it again.
        /// </summary>
        private static AorSwitchableUI loadingWindow;    //加载界面
        private bool _isInit = false;
        public GameStage(StageConfig cfg, GUITreeComponent cpt)
        {
            Config = cfg;
            // Enum.Parse throws if the config string is not an exact, case-sensitive name of an
            // EUiSwitchType value, so a bad config fails at construction.
            UiSwitchType =(EUiSwitchType)System.Enum.Parse(typeof(EUiSwitchType), cfg.UiSwitchType);
            Component = cpt;
        }

        //初始化
        public void init(CallBack onFinish)
        {
            // The callback must be stored before caching starts: with no cache list, no main UI
            // path and no scene path, the whole chain reaches SceneLoadFinish synchronously inside
            // beginCache.
            initFinsh = onFinish;

            OnStart();

            beginCache();
        }

        //缓资
        private void beginCache()
        {
			// Raycasts stay off while resources and the scene load; SceneLoadFinish turns them
			// back on.
			App.YKApplication.Instance.GetManager<AorUIManager>().CanRaycast = false;
            OnLoadingBegin();

            CacheRef = new List<FResourceRef>();
            Process = 0;

            int now = 0;
            int max = Config.CacheList == null ? 0 :Config.CacheList.Length;
            // With no cache list, only the main UI prefab is cached, if a path is set, before the
            // scene loads.
            if (max == 0)
            {
                if (!string.IsNullOrEmpty(Config.MainUIPath))
                    App.YKApplication.Instance.GetManager<ResourcesManager>().CacheObject(Config.MainUIPath, typeof(UnityEngine.Object), delegate (object obj)
                     {
                         CacheRef.Add(obj as FResourceRef);
                         CacheFinish();
                     });
                else
                    CacheFinish();
            }
            else
            {
                if (Config.CacheList == null)
                    CacheFinish();
                foreach (string path in Config.CacheList)
                {
                    // Loads may finish in any order; progress counts completions, and the
                    // completion whose count reaches max starts CacheFinish exactly once.
                    App.YKApplication.Instance.GetManager<ResourcesManager>().CacheObject(path, typeof(UnityEngine.Object), delegate(object obj)
                    {
                        CacheRef.Add(obj as FResourceRef);
                        now++;
                        // The float cast avoids integer division, which would keep Process at 0
                        // until the last load.
                        Process = (float)now / max;

                        if (now == max)
                            CacheFinish();
                    });
                }
            }
        }

        //资源缓存结束+
        private void CacheFinish()
        {
            // Lets subclasses react before the scene load starts.
            OnCacheFinish();

            LoadScene();
        }

        public virtual void OnStart()
        { }

        //播放背景音乐
        protected virtual void PlayMusic()
		{ }
		
		//结束并调用窗口的回调
        protected void CallFinishCallBack()
        {
            // Clearing after the call makes the notification fire at most once per assignment.
            if (StageFinishedCallBack != null)
            {
                StageFinishedCallBack();
                StageFinishedCallBack = null;
            }
        }

        public virtual void Clear()
        {
            // Only empties the list of cached references; the scene is left alone here, and
            // MainStage removes it in its override.
            if (CacheRef != null)
                CacheRef.Clear();
            _isInit = false;
        }

        //移除场景
        public void RemoveScene()
        {
            // The scene is removed only when a scene path is configured and a scene was loaded;
            // the reference is cleared either way.
            if (!string.IsNullOrEmpty(Config.MainSceneObjPath) && DefaultScene != null)
            {
                App.YKApplication.Instance.GetManager<SceneManager>().RemoveScene(DefaultScene, true);
            }

            DefaultScene = null;
        }

        public virtual void OnLeave(CallBack CloseFinish)
        {
            // mainUI is set only when OpenUI loads the UI fresh. If the window already existed,
            // the callback runs at once.
            if (mainUI != null)
                mainUI.Close(CloseFinish);
            else
                CloseFinish();
        }

        public virtual void Update()
        { }

        public virtual void OnUILoadComplete()
        {
            // When a loading window exists, the stage finish is held back until that window
            // closes; this replaces any earlier CloseCallBack on it.
            if (loadingWindow != null)
            {
                loadingWindow.CloseCallBack = delegate ()
                {
                    CallFinishCallBack();
                };
            }
            else
                CallFinishCallBack();
        }

        private AorSwitchableUI mainUI;

        //场景加载完调用
        private void UILoadedCall(CallBack finish)
        {
            // The caller's finish runs first, then the stage-finish handling in OnUILoadComplete.
            if (finish != null)
            {
                finish();
            }

            OnUILoadComplete();
        }

        //打开主界面
        public virtual void OpenUI(CallBack finish)
        {
            // Without a main UI path, completion is reported straight away.
            if (!string.IsNullOrEmpty(Config.MainUIPath))
            {
                AorSwitchableUI window = App.YKApplication.Instance.GetManager<AorUIManager>().isUiExist(Config.MainUIPath);
                if (window != null)
                {
                    // An existing window is treated as already open: completion is reported first,
                    // then the window's root is told that loading is complete.
                    this.UILoadedCall(finish);
                    IMonoSwitchRootLoadComplete lc = window.gameObject.GetInterface<IMonoSwitchRootLoadComplete>();
                    if (lc != null)
                    {
                        lc.onMonoSwitchRootLoadComplete();
                    }
                }
                else
                {
                    // Asynchronous load. If the result is not an AorSwitchableUI, no completion is
                    // reported.
                    App.YKApplication.Instance.GetManager<AorUIManager>().GetUI(Config.MainUIPath, delegate (object UI)
                    {
                        AorSwitchableUI ui = UI as AorSwitchableUI;
                        if (ui != null)
                        {
                            var _ui = App.YKApplication.Instance.GetManager<AorUIManager>();
                            GuiTreeController gtc = ui.GetComponent<GuiTreeController>();
                            if (gtc != null)
                            {
                                gtc.Init(this.Component);
                            }
                            // The first matching component decides placement: AorPage, then
                            // AorWindow, then AorWindowBase.
                            AorPage page = ui.gameObject.GetComponent<AorPage>();
                            if (page != null)
                            {
                                mainUI = page;
                                // Pages go to UI layer 0 and become the current page once opened.
                                RectTransform rt = _ui.GetLayerById(0);
                                page.transform.SetParent(rt.transform, false);

                                page.Open(() =>
                                {
                                    // 当切换窗口时，需要修改激活界面标识
                                    _ui.SetCurrentPage(page.Path);
                                    this.UILoadedCall(finish);
                                });
                                return;
                            }
                            AorWindow windowViewNormal = ui.gameObject.GetComponent<AorWindow>();
                            if (windowViewNormal != null)
                            {
                                mainUI = windowViewNormal;
                                // A plain window is parented under the current page.
                                windowViewNormal.transform.SetParent(_ui.CurrentPage.transform, false);
                                windowViewNormal.Open(() =>
                                {
                                    this.UILoadedCall(finish);
                                });
                                return;
                            }

                            AorWindowBase windowViewInPage = ui.gameObject.GetComponent<AorWindowBase>();
                            if (windowViewInPage != null)
                            {
                                mainUI = windowViewInPage;
                                AorPage aorPage = _ui.CurrentPage;
                                if (aorPage != null)
                                {
                                    windowViewInPage.transform.SetParent(aorPage.transform, false);
                                    // A window that has not started yet is opened from its
                                    // onEventInit hook, so Open runs after its initialisation.
                                    if (!windowViewInPage.isStarted) {
                                        windowViewInPage.onEventInit = delegate () {
                                            windowViewInPage.Open(() =>
                                            {
                                                this.UILoadedCall(finish);
                                            });
                                        };
                                        return;
                                    }
                                    windowViewInPage.Open(() =>
                                    {
                                        this.UILoadedCall(finish);
                                    });
                                }
                                else
                                {
                                    windowViewInPage.Open(() =>
                                    {
                                        this.UILoadedCall(finish);
                                    });
                                }
                            }
                            else
                            {
                                // A UI without any of the three components reports completion
                                // without opening.
                                this.UILoadedCall(finish);
                            }


                        }
                    });
                }
            }
            else
            {
                this.UILoadedCall(finish);
            }

        }

        //显示加载的loading窗口
        public void ShowLoading(string loadingWindowPath, CallBack openDoFun, CallBack closeDoFun, params object[] args)
        {

            // The first call loads the window on the top layer and keeps it; later calls reopen
            // the same window with the new arguments.
            if (loadingWindow == null)
            {
                this.OpenWindow(loadingWindowPath, true, delegate (AorSwitchableUI window)
                {
                    loadingWindow = window;
                    openDoFun();
                }, args);
            }
            else
            {
                loadingWindow.StartArgs = args;
                loadingWindow.Open(openDoFun);
            }
            // Background music stops whenever a loading window is shown.
            App.YKApplication.Instance.GetManager<AudioManager>().StopMusic();
        }

        //显示通用Loading-参数可自定义
        public void ShowLoading(CallBack openDoFun, params object[] args)
        {
            if (loadingWindow == null)
            {
                // Same reuse rule as the path overload, but the generic loading window is opened
                // through ShowWindowManager.
                ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.LoadingWindow, delegate (AorSwitchableUI window)
                {
                    loadingWindow = window;
                    openDoFun();
                }, args);
            }
            else
            {
                loadingWindow.StartArgs = args;
                loadingWindow.Open(openDoFun);
            }
            App.YKApplication.Instance.GetManager<AudioManager>().StopMusic();
        }

        //有结束的回调
        public void ShowLoading(CallBack openDoFun, CallBack closeDoFun, params object[] args)
        {
            // Registers closeDoFun with StageManager as the loading-complete event, then opens the
            // fixed loading window path.
            m_nLoadingFinishBack = closeDoFun;
            Main.Inst.GetManager<StageManager>().SetLoadingCompleteEvent(closeDoFun);
            ShowLoading("TSUprefabs/LoadingView/LoadingWindow", openDoFun, closeDoFun, args);
        }

        private void OnLoadingFinish(params object[] args)
        {
        }

        /// <summary>
        /// 打开地图-loading界面
        /// </summary>
        public void ShowMapLoading(CallBack openDoFun, CallBack closeDoFun = null)
        {
            // openDoFun does not run when the window opens; it is kept and called from
            // OnMapLoadingInited when the map loading view raises its inited event.
            m_nCallBack = openDoFun;
            m_nLoadingFinishBack = closeDoFun;
            Main.Inst.GetManager<StageManager>().SetLoadingCompleteEvent(closeDoFun);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.OnLoadingMapInited, OnMapLoadingInited);
            ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.MapLoadingView, delegate (AorSwitchableUI win)
            {
                loadingWindow = win;
            });
            App.YKApplication.Instance.GetManager<AudioManager>().StopMusic();
        }

        private CallBack m_nCallBack;
        private CallBack m_nLoadingFinishBack;

        /// <summary>
        /// 地图-Loading初始完成
        /// </summary>
        /// <param name="args"></param>
        private void OnMapLoadingInited(params object[] args)
        {
            // Unsubscribing first makes this handler run once for each ShowMapLoading.
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnLoadingMapInited, OnMapLoadingInited);
            Transform tf = Main.Inst.GetManager<AorUIManager>().FloatingLayerB;
            // Children of FloatingLayerB are cleared before the stored callback runs.
            GameUtils.ClearChildren(tf);
            if (m_nCallBack != null)
            {
                m_nCallBack();
                m_nCallBack = null;
            }
        }

        private void OnMapLoadingFinish(params object[] args)
        {
        }

        /// <summary>
        /// Closes the window but keeps the reference for reuse by ShowLoading.
        /// </summary>
        public void HideLoading()
        {
            if (loadingWindow != null)
            {
                loadingWindow.Close(null);
            }
        }

        //打开新界面--兼容旧代码
        public void OpenWindow(string path, CallBack<AorSwitchableUI> callback, params object[] args)
        {
            this.OpenWindow(path, false, callback, args);
        }


        public void OpenWindow(string path,bool OnTopLayer,CallBack<AorSwitchableUI> callback, params object[] args)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // The event system is disabled before the asynchronous load starts; nothing in
                // this method enables it again.
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.DisableEventSystem);
                YKApplication.Instance.GetManager<AorUIManager>().GetUI(path, delegate (object obj)
                {
                    AorSwitchableUI window = obj as AorSwitchableUI;
                    if (window != null)
                    {
                        
                        var _ui = YKApplication.Instance.GetManager<AorUIManager>();
                        var gtc = window.GetComponent<GuiTreeController>();
                        if (gtc != null) {
                            gtc.Init(this.Component);
                        }
                        
                        // Arguments are set before Open so the window can read them while opening.
                        window.StartArgs = args;
                        // Top-layer windows go to UI layer 1; others go under the current page.
                        if (OnTopLayer)
                        {
                            RectTransform rt = _ui.GetLayerById(1);
                            window.transform.SetParent(rt.transform, false);
                        }
                        else
                        {
                            window.transform.SetParent(_ui.CurrentPage.transform, false);
                        }
                        window.Open(delegate() {;
                            // callback is invoked without a check, so callers must pass one.
                            callback(window);
                        });
                    }
                });
            }
        }

        protected virtual void OnCacheFinish()
        {
            
        }
        //缓存完资源场景，并加载
        protected void LoadScene()
        {
            // With no scene path, SceneLoadFinish runs at once with a null scene.
            if (!string.IsNullOrEmpty(Config.MainSceneObjPath))
            {
                App.YKApplication.Instance.GetManager<SceneManager>().EnterScene(Config.MainSceneObjPath, SceneLoadFinish, true);
            }
            else
            {
                SceneLoadFinish(null);
            }
        }



        //加载完后回调
        private void SceneLoadFinish(YoukiaScene scene)
        {
            DefaultScene = scene;
            
            
            YKApplication.Instance.GetManager<AorUIManager>().CanRaycast = true;
            if (!string.IsNullOrEmpty(Config.BackGroundTexture))
            {
                // The background loads asynchronously and is not waited for, so the init callback
                // can run before the background fades in over 2 seconds.
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(Config.BackGroundTexture, delegate(object refObj) {
                    if (refObj == null)
                    {
                        return;
                    }

                    if (this == null)
                    {
                        UnityEngine.Object.Destroy((refObj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    

                    App.YKApplication.Instance.GetManager<AorUIManager>().
                        SetBackgroundImage(refObj as FResourceRef, ScaleModeType.CAMERA_ADAPT_TO_BACKGROUND, BGAlignType.CENTER);
                    App.YKApplication.Instance.GetManager<AorUIManager>().BGFadeIn(2f);
                });
                
            }
            else
            {
                // Without a background texture, any current background fades out.
                App.YKApplication.Instance.GetManager<AorUIManager>().BGFadeOut();
            }
            this.OnSceneLoaded();

            // The init callback runs after OnSceneLoaded but before the isInit flag is set.
            initFinsh();

            _isInit = true;
        }

        //当场景加载完后调用（子类可变）
        protected virtual void OnSceneLoaded()
        { }

        //当缓存开始时调用（子类可变）
        protected virtual void OnLoadingBegin()
        { }
    }
}
