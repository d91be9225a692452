/*
 * Keeps track of which full-screen stages and pop-up windows are open, and drives how they open,
 * close and get their dimmed backdrop. Open requests go through OpenUI, OpenUIWindow or GotoUI.
 * These record the name as pending, may take a screenshot of the stage before its first Window,
 * and then ask SGGame or the current stage to load the UI. Registe subscribes OnUIOpened and
 * OnUIClosed to the resulting UIOpened and UIClosed events. Those handlers update the per-name
 * dictionary, each stage's stack of windows and the open-order list used by Esc. Instance creates
 * the single object and runs Registe, which loads the StageConfig table that every lookup needs;
 * Dispose unsubscribes and resets everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaGame;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.core;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Stage;
using Object = UnityEngine.Object;
using DG.Tweening;

/// <summary>
/// Single shared manager reached through Instance. Full views act as stages that own a stack of
/// windows, and Window or TopWindow entries are pushed onto the stack of the stage that is current
/// when they open.
/// </summary>
public class ShowWindowManager
{

    /// <summary>
    /// Set lazily by Instance and cleared by Dispose, so the next access after Dispose builds a
    /// fresh manager and registers its events again.
    /// </summary>
    private static ShowWindowManager _instance;

    /// <summary>
    /// 当前已开启的全屏或窗口界面
    /// </summary>
    private Def.eWindowType m_currentStage;

    /// <summary>
    /// 当前已开启的界面
    /// </summary>
    private Def.eWindowType m_currentWindow;

    /// <summary>
    /// UI管理器
    /// </summary>
    private GameObject m_ShowWindowManager;

    /// <summary>
    /// 当前加载中的数量
    /// </summary>
    private int m_loadingCount;

    /// <summary>
    /// 窗口数据管理
    /// </summary>
    private Dictionary<string, WindowInfo> m_windowDic = new Dictionary<string, WindowInfo>();

    /// <summary>
    /// Stage下的界面&&窗口管理
    /// </summary>
    private Dictionary<string, Stack<WindowInfo>> m_StageAndWindowDic = new Dictionary<string, Stack<WindowInfo>>();

    /// <summary>
    /// 纯界面的背景截屏
    /// </summary>
    private Dictionary<string, Texture> m_stageCaptureScreenshotDec = new Dictionary<string, Texture>();

    /// <summary>
    /// 数据配置
    /// </summary>
    private Dictionary<string, StageConfig> m_StageConfigDic = new Dictionary<string, StageConfig>();

    /// <summary>
    /// 按打开顺序读取打开列表中的界面
    /// </summary>
    private List<WindowInfo> m_StageAndWindowList = new List<WindowInfo>();

    /// <summary>
    /// 是否正在打开界面
    /// </summary>
    public bool IsInOpenWindow;

    /// <summary>
    /// When true, OpenUI and OpenUIWindow take a camera screenshot before opening the first Window
    /// on a stage, and store it per stage for CaptureScreenshot.
    /// </summary>
    public bool AllowCaptureScreen;

    /// <summary>
    /// 存储要打开的页面
    /// </summary>
    private List<string> m_openningList = new List<string>();   // 正在打开界面列表

    /// <summary>
    /// 存储要关闭的页面
    /// </summary>
    private List<string> m_closingList = new List<string>();   // 正在关闭界面列表

    public bool OnOpen;

    /// <summary>
    /// Windows deactivated by HideWindow. While a window is in this list, an open request for it
    /// re-activates the existing object instead of loading it again.
    /// </summary>
    public List<GameObject> HideWindowList = new List<GameObject>();

    public ShowWindowManager()
    {
        // Scene object that serves as the parking parent for hidden non-transparent windows.
        // Dispose destroys it, which also destroys any windows still parked under it.
        m_ShowWindowManager = new GameObject("ShowWindowManager");
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so callers that change it change the
    /// manager's own state.
    /// </summary>
    public Dictionary<string, StageConfig> StageConfigDic { get { return m_StageConfigDic; } }
    public Dictionary<string, Stack<WindowInfo>> StageAndWindowDic { get { return m_StageAndWindowDic; } }
    /// <summary>
    /// Lazy creation: the first access builds the manager and calls Registe, so the event handlers
    /// and the config table are ready before any open or close request.
    /// </summary>
    public static ShowWindowManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ShowWindowManager();
                _instance.Registe();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 当前介面
    /// </summary>
    public Def.eWindowType CurrentStage
    {
        get
        {
            return m_currentStage;
        }
    }

    public Def.eWindowType CurrentWindow
    {
        get { return m_currentWindow; }
    }
    /// <summary>
    /// Does nothing; the real setup happens in Registe, which Instance calls.
    /// </summary>
    public void Init()
    {

    }
    /// <summary>
    /// 窗口是否存在
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsWindowExist(Def.eWindowType type)
    {
        // Windows are keyed by the enum member's name, so this is the same lookup as the string
        // overload.
        return IsWindowExist(type.ToString());
    }
    /// <summary>
    /// 窗口是否存在
    /// </summary>
    /// <param name="windowName"></param>
    /// <returns></returns>
    public bool IsWindowExist(string windowName)
    {
        // An entry exists from the time its UIOpened event is handled until its UIClosed event is
        // handled. Windows hidden by HideWindow therefore still count as existing.
        bool res = m_windowDic.ContainsKey(windowName);
        return res;
    }
    /// <summary>
    /// 响应界面打开事件
    /// </summary>
    /// <param name="args"></param>
    private void OnUIOpened(params object[] args)
    {
        // The arguments are the window's hash code, its name and its GameObject, in the same order
        // the re-show paths in OpenUI and OpenUIWindow dispatch them.
        int hashCode = (int)args[0];
        string name = args[1] as string;
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Log.Warning("编辑模式使用，窗口名字：" + name);
        }
        GameObject window = args[2] as GameObject;

        // Each load callback increments the count before loading. A re-shown hidden window
        // dispatches UIOpened without that increment, and the clamp below stops the count from
        // going negative in that case.
        m_loadingCount--;
        m_loadingCount = m_loadingCount < 0 ? 0 : m_loadingCount;

        // A name that is already recorded is ignored. This covers a hidden window being re-shown,
        // and a second delivery of the event, since the handler listens on two event sources.
        if (!m_windowDic.ContainsKey(name))
        {
            // Enum.Parse throws if the name is not a member of Def.eWindowType. The name must also
            // have a StageConfig entry, because config is used without a null check.
            Def.eWindowType type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), name);

            StageConfig config = GetStageConfig(name);

            // A full view is its own parent; any other UI takes the stage current at this moment.
            // OnUIClosed and GotoUI later use Parent to find the stack that holds the entry.
            WindowInfo info = new WindowInfo((config.UIViewType == (int)UIViewType.FullView) ? type : m_currentStage,
                config, window);

            // Clears the pending mark that the open request set, so the same UI can be requested
            // again later.
            m_openningList.Remove(info.config.ParentComponent);
            m_windowDic.Add(name, info);

            GameUtils.AddCanvasGroup(window.transform);

            // A full view is appended to the open-order list, becomes the current stage, and sits
            // at the bottom of its own new stack.
            if (config.UIViewType == (int)UIViewType.FullView)
            {
                m_StageAndWindowList.Add(info);

                m_currentStage = type;

                if (m_StageAndWindowDic.ContainsKey(name))
                {
                    if (!m_StageAndWindowDic[name].Contains(info))
                    {
                        m_StageAndWindowDic[name].Push(info);
                    }
                }
                else
                {
                    m_StageAndWindowDic.Add(m_currentStage.ToString(), new Stack<WindowInfo>());
                    m_StageAndWindowDic[m_currentStage.ToString()].Push(info);
                }
            }
            else if (config.UIViewType == (int)UIViewType.Window ||
                (UIViewType.TopWindow == (UIViewType)config.UIViewType))
            {
                // Only Window entries join the open-order list. TopWindows are pushed on the stack
                // but are skipped by Esc, which reads the last entry of that list.
                if (config.UIViewType == (int)UIViewType.Window)
                {
                    m_StageAndWindowList.Add(info);
                }
                // 把当前窗口添加到列表中
                if (!m_StageAndWindowDic.ContainsKey(m_currentStage.ToString()))
                {   // 默认为一级窗口，并且到顶层打开
                    m_StageAndWindowDic.Add(m_currentStage.ToString(), new Stack<WindowInfo>());
                }
                // The stage's own entry is at the bottom, so Count > 1 means some window is
                // already above it. Example: stack [WinA, Page] plus a new WinB turns off WinA's
                // backdrop, pushes WinB and turns WinB's backdrop on. With stack [Page] only,
                // nothing is turned off.
                if (m_StageAndWindowDic[m_currentStage.ToString()].Count > 1 && !IslucencyWindow(info))
                {
                    WindowInfo temp = filterLucencyWindow(m_StageAndWindowDic[m_currentStage.ToString()]);
                    ModifyImageAlpha(temp, false);
                }

                m_StageAndWindowDic[m_currentStage.ToString()].Push(info);

                if (!IslucencyWindow(info))
                {
                    ModifyImageAlpha(info, true);
                }
            }
            // Set for every newly recorded UI, including full views and transparent windows.
            m_currentWindow = type;
        }
    }

    /// <summary>
    /// 界面是透明界面
    /// </summary>
    /// <param name="_window"></param>
    /// <returns></returns>
    private bool IslucencyWindow(WindowInfo _window)
    {
        // The transparent check goes by the window's config name.
        return IslucencyWindow(_window.config.ParentComponent);
    }
    /// <summary>
    /// 界面是透明界面
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IslucencyWindow(string name)
    {
        // A fixed set of names counts as transparent. These windows get no backdrop change, stay
        // in place in the hierarchy when hidden, and are not counted in
        // IsMainUIOnlyAndNoMainSceneMove.
        if (name == Def.eWindowType.FloatTipWindow.ToString())
        {
            return true;
        }
        if (name == Def.eWindowType.FightingTipWindow.ToString())
        {
            return true;
        }
        if (name == Def.eWindowType.MaskWindow.ToString())
        {
            return true;
        }
        if (name == Def.eWindowType.SociatyInfoWindow.ToString())
        {
            return true;
        }
        if (name == Def.eWindowType.MapLoadingView.ToString())
        {
            return true;
        }
        if (name == Def.eWindowType.ItemInfoWindow.ToString())
        {
            return true;
        }
        if (name == Def.eWindowType.GuideGetRoleView.ToString())
        {
            return true;
        }
        if (name == Def.eWindowType.GuideTalkView.ToString())
        {
            return true;
        }
        if(name == Def.eWindowType.MapDayAndNightWindow.ToString())
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 过滤透明界面
    /// </summary>
    /// <param name="stack"></param>
    /// <returns></returns>
    private WindowInfo filterLucencyWindow(Stack<WindowInfo> stack)
    {
        // Stack.ToArray lists entries from top to bottom, so this returns the topmost
        // non-transparent window. If every entry is transparent, it falls back to the top entry.
        // Callers only call it when the stack holds more than one entry.
        WindowInfo[] windows = stack.ToArray();
        int count = windows.Length;  // 获取已打开窗口的个数
        for (int i = 0; i < count; i++)
        {
            if (!IslucencyWindow(windows[i]))
            { // 跳过透明的窗口
                return windows[i];
            }
        }
        return windows[0];
    }
    /// <summary>
    /// 移除栈指定数据
    /// </summary>
    private void remove(Stack<WindowInfo> stack, WindowInfo info)
    {
        // Pops entries into a cache until it reaches the one whose config is the same object,
        // drops that entry, then pushes the cached ones back so their order is kept. Example:
        // top-to-bottom [C, B, A] with B removed becomes [C, A].
        if (stack.Count > 0 && stack.Contains(info))
        {
            Stack<WindowInfo> cache = new Stack<WindowInfo>();
            int count = stack.Count;
            for (int i = 0; i < count; i++)
            {
                WindowInfo data = stack.Pop();
                if ((object)data.config == (object)info.config)
                {
                    break;
                }
                cache.Push(data);
            }
            count = cache.Count;
            for (int i = 0; i < count; i++)
            {
                stack.Push(cache.Pop());
            }
        }
    }
    /// <summary>
    /// 响应界面关闭事件
    /// </summary>
    /// <param name="args"></param>
    private void OnUIClosed(params object[] args)
    {
        // Takes the same argument layout as OnUIOpened. Names that were never recorded are
        // ignored.
        int hashCode = (int)args[0];
        string name = args[1] as string;
        GameObject goWin = args[2] as GameObject;

        if (m_windowDic.ContainsKey(name))
        {
            WindowInfo info = m_windowDic[name];
            m_windowDic.Remove(name);
            StageConfig config = GetStageConfig(name);
            // The record is removed at once, so IsWindowExist turns false before the stacks are
            // adjusted below.
            m_closingList.Remove(name);
            // 如果关闭的是全屏窗口，则删除全部数据
            if (config.UIViewType == (int)UIViewType.FullView)
            {
                // Closing a full view drops its whole window stack and its stored screenshot.
                if (m_StageAndWindowDic.ContainsKey(name))
                {
                    m_StageAndWindowDic[name] = null;
                    m_StageAndWindowDic.Remove(name);
                }
                if (m_stageCaptureScreenshotDec.ContainsKey(name))
                {
                    m_stageCaptureScreenshotDec[name] = null;
                    m_stageCaptureScreenshotDec.Remove(name);
                }
            }
            else if (config.UIViewType == (int)UIViewType.Window ||
                (UIViewType.TopWindow == (UIViewType)config.UIViewType))
            {
                // 遍历该界面下的窗口列表，刷新当前可见窗口的状态 
                if (m_StageAndWindowDic.ContainsKey(info.Parent.ToString()))
                {
                    remove(m_StageAndWindowDic[info.Parent.ToString()], info);
                    if (m_StageAndWindowDic[info.Parent.ToString()].Count > 1)
                    {
                        WindowInfo temp = filterLucencyWindow(m_StageAndWindowDic[info.Parent.ToString()]);
                        // 修改透明颜色显示
                        if (!IslucencyWindow(temp))
                        {
                            ModifyImageAlpha(temp, true);
                        }
                        Def.eWindowType type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), temp.config.ParentComponent);
                        m_currentWindow = type;
                    }
                    else if (m_loadingCount.Equals(0))
                    {
                        m_stageCaptureScreenshotDec[info.Parent.ToString()] = null;
                        m_stageCaptureScreenshotDec.Remove(info.Parent.ToString());
                    }
                }
            }
            // Removed from the open-order list whatever its view type, so Esc then targets the
            // previous entry.
            m_StageAndWindowList.Remove(info);
        }
    }
    /// <summary>
    /// 游戏状态改变
    /// </summary>
    /// <param name="args"></param>
    private void GameTreeNodeChange(params object[] args)
    {
        // The list pairs GUI tree nodes with their active state. Each active node's name is parsed
        // into the current stage, so the last active node in the list wins.
        List<KeyValuePair<GUITreeComponent, bool>> list = args[0] as List<KeyValuePair<GUITreeComponent, bool>>;
        for (int i = 0, iMax = list.Count; i < iMax; i++)
        {
            if (list[i].Value)
            {   //状态激活
                m_currentStage = (Def.eWindowType)System.Enum.Parse(typeof(Def.eWindowType), list[i].Key.ToString());
            }
        }
    }
    /// <summary>
    /// Esc按键触发事件
    /// </summary>
    /// <param name="args"></param>
    public void OnEscClicked(params object[] args)
    {
        // Esc is ignored while a guide is running.
        if (GuideView.Inst.IsInGuide())
        {
            return;
        }

        // Esc acts on the most recently opened full view or Window that is still open; TopWindows
        // are not considered.
        if (m_currentWindowInfo != null)
        {
			// Nothing happens while an open request is in progress or while a loading screen is
			// present.
			if(IsInOpenWindow || IsWindowExist(Def.eWindowType.MapLoadingView) || IsWindowExist(Def.eWindowType.LoadingWindow))
			{
				return;
			}
            
			// If one of the pop windows is present, Main.Inst.ShowQuitApplication is called and
			// nothing is closed.
			if(IsWindowExist(Def.eWindowType.PopWindow) ||IsWindowExist(Def.eWindowType.PopIconWindow)||IsWindowExist(Def.eWindowType.PopIntrodutionWindow))
			{
				Main.Inst.ShowQuitApplication();
				return;
			}

            Def.eWindowType type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), m_currentWindowInfo.config.ParentComponent);

            // On the main, login or role-creation page, Esc quits the application.
            if (type == Def.eWindowType.TS_MainPage || type==Def.eWindowType.TS_LoginPage || type==Def.eWindowType.RoleCreatePage )
            {   
                Main.Inst.QuitApplication();
            }
            else if (type == Def.eWindowType.MapViewPage)
            {
                // On the map, Esc closes the city move window and jumps to the main game, except
                // in cross-server mode, where it exits that mode.
                if(!CrossBattleModel.Inst.IsInServer)
                {
	                CloseUI(Def.eWindowType.MapCityMoveWin);
	                FunctionGuide.Instance.JumpFunction(null, SceneType.MainGame, false);
                }
                else
                {
                    CrossBattleModel.Inst.Exit();
                }
            }
            else if (type == Def.eWindowType.TS_BattlePage || type == Def.eWindowType.GameOverView)
            {
            }
            else if (type == Def.eWindowType.BuildingUpgradeView)
            {
                // Dispatches a GotoBuilding event with fixed arguments before it closes the
                // upgrade view.
                YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, 10003, BuildingLocateType.Rewind);
                CloseUI(type);
            }
            else
            {
                // The guild info window is closed along with the guild system view beneath it.
                if(type == Def.eWindowType.SociatyInfoWindow)
                {
                    CloseUI(type);
                    type = Def.eWindowType.SociatySystemView;
                }
                CloseUI(type);
            }
        }
    }
    /// <summary>
    /// 注册
    /// </summary>
    public void Registe()
    {
        // The same handlers are registered on both the YKApplication and the Main global events.
        // The name check in OnUIOpened makes a second delivery for the same name harmless.
        YKApplication.Instance.GlobalEvent.AddEvent(GameEvent.UIOpened, OnUIOpened, false, true);
        YKApplication.Instance.GlobalEvent.AddEvent(GameEvent.UIClosed, OnUIClosed, false, true);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIClosed, OnUIClosed, false, true);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIOpened, OnUIOpened, false, true);
        Main.Inst.Game.GuiStackManager.AddEvent(GameEvent.GameTreeNodeChanged, GameTreeNodeChange, false, false);
        Main.Inst.GlobalEvent.AddEvent(eName.OnEscClicked, OnEscClicked, false, false);
        //界面配置赋值
        m_StageConfigDic.Clear();
        StageConfig[] configs = ConfigManager.Instance.GetConfigDic<StageConfig>();
        for (int i = 0, iMax = configs.Length; i < iMax; i++)
        {
            m_StageConfigDic.Add(configs[i].ParentComponent, configs[i]);
        }
    }
    /// <summary>
    /// 是否有窗口打开
    /// </summary>
    /// <returns></returns>
    public bool HasWindowInShow()
    {
        // Returns true as soon as any recorded window's GameObject is active itself. Windows
        // hidden by HideWindow therefore do not count.
        if (m_windowDic == null)
        {
            return false;
        }
        if (m_windowDic.Count == 0)
        {
            return false;
        }
        List<WindowInfo> list = new List<WindowInfo>(m_windowDic.Values);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].go.activeSelf)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 查找界面
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public GameObject FindWindow(Def.eWindowType type, GameObject go = null)
    {

        // The indexer throws KeyNotFoundException for a UI that is not recorded, so check
        // IsWindowExist first.
        return m_windowDic[type.ToString()].go;
    }

    /// <summary>
    /// Returns the last entry of the open-order list, which is the newest full view or Window still
    /// open, or null when nothing is open.
    /// </summary>
    private WindowInfo m_currentWindowInfo
    {
        get
        {
            int _count = m_StageAndWindowList.Count;
            if (_count <= 0)
            {
                return null;
            }
            return m_StageAndWindowList[m_StageAndWindowList.Count - 1];
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException unless a screenshot was stored for the current stage, which
    /// happens when the stage's first Window was opened with AllowCaptureScreen on.
    /// </summary>
    public Texture CaptureScreenshot
    {
        get
        {
            return m_stageCaptureScreenshotDec[m_currentStage.ToString()];
        }
    }

    /// <summary>
    /// Hides without closing: the entry stays in m_windowDic and in its stack, so a later open
    /// request re-activates it. Non-transparent windows are moved under the manager's own object,
    /// out of the page hierarchy.
    /// </summary>
    public void HideWindow(Def.eWindowType type)
    {
        if (!m_windowDic.ContainsKey(type.ToString()))
            return;

        WindowInfo wi = m_windowDic [type.ToString ()];

        GameObject window = wi.go;
        window.SetActive(false);

        HideWindowList.Add(window);

        if(!IslucencyWindow(wi))
        {
            window.transform.SetParent(m_ShowWindowManager.transform);
        }
    }

    /// <summary>
    /// 界面打开
    /// </summary>
    /// <param name="type"></param>
    /// <param name="args"></param>
    public void OpenUI(Def.eWindowType type, params object[] args)
    {
        // Set while a request is being handled and cleared on every exit path; OnEscClicked reads
        // it to block Esc.
        IsInOpenWindow = true;

        // A UI that is already pending is not requested twice.
        if (m_openningList.Contains(type.ToString()))
        {
            IsInOpenWindow = false;
            return;
        }

        // Re-shown windows are moved back under the current page's transform.
        var widgetRoot = Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().CurrentPage.transform;
        // 已经生成的窗口，调用启动，这样就不用再次加载了
        if (m_windowDic.ContainsKey(type.ToString()))
        {
            WindowInfo wi = m_windowDic[type.ToString()];

            GameObject window = wi.go;
            if (null != window)
            {
                if (UIViewType.TopWindow != (UIViewType)wi.config.UIViewType)
                {
                    if (HideWindowList.Contains(window))
                    {
                        ModifyImageAlpha(wi, true);

                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, type.ToString());
                        window.SetActive(true);
                        if(!IslucencyWindow(wi))
                        {
                            window.transform.SetParent(widgetRoot);
                        }
                        HideWindowList.Remove(window);
                        YKApplication.Instance.GlobalEvent.DispatchEvent(GameEvent.UIOpened, window.GetHashCode(), window.name, window);
                    }
                    IsInOpenWindow = false;
                    return;
                }
            }
            else
            {
                m_windowDic.Remove(type.ToString());
            }
        }

        OpenUI(type.ToString(), false, null, args);
        IsInOpenWindow = false;
    }
    /// <summary>
    /// 界面打开
    /// </summary>
    /// <param name="ParentComponent"></param>
    /// <param name="setRoot"></param>
    /// <param name="back"></param>
    /// <param name="args"></param>
    public void OpenUI(string ParentComponent, bool setRoot = false, CallBack back = null, params object[] args)
    {
        // Returns early when the name has no config or is already pending. TopWindows are not
        // marked pending, so repeated TopWindow requests are not filtered here.
        IsInOpenWindow = true;
        StageConfig _config = GetStageConfig(ParentComponent);
        if (_config == null)
        {
            IsInOpenWindow = false;
            return;
        }
        if (m_openningList.Contains(_config.ParentComponent))
        {
            IsInOpenWindow = false;
            return;
        }
        if ((UIViewType.TopWindow != (UIViewType)_config.UIViewType))
        {
            m_openningList.Add(_config.ParentComponent);
        }
        // Load step that runs either at once or after the screenshot. It counts a load that
        // OnUIOpened will finish, and dispatches StartOpenUI. Then it either routes a full view
        // through SGGame, or asks the current stage to open a Window or TopWindow by its
        // MainUIPath.
        CallBack _callBack = delegate
           {

               m_loadingCount++;

               Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, ParentComponent);

               if (_config.UIViewType == (int)UIViewType.FullView)
               {
                   // Full-view arguments are saved through SGGame so that GetStartArgs can read
                   // them back later.
                   if (null != args && args.Length > 0)
                   {
                       SGGame.Instance.SavePassData(ParentComponent, args);
                   }
                   CallBack callBack = delegate
                   {
                       if (back != null)
                       {
                           back();
                       }
                       IsInOpenWindow = false;
                   };
                   SGGame.Instance.Goto(ParentComponent, setRoot, callBack);
               }
               else if (_config.UIViewType == (int)UIViewType.Window)
               {
                   Main.Inst.GetManager<YoukiaUnity.Stage.StageManager>().CurrentStage.OpenWindow(_config.MainUIPath, delegate(AorSwitchableUI win)
                   {
                       IsInOpenWindow = false;
                   }, args);
               }
               else if (_config.UIViewType == (int)UIViewType.TopWindow)
               {
                   Main.Inst.GetManager<YoukiaUnity.Stage.StageManager>().CurrentStage.OpenWindow(_config.MainUIPath, true, delegate(AorSwitchableUI win)
                   {
                       IsInOpenWindow = false;
                   }, args);
               }

           };
        // A screenshot is taken only when capture is allowed, the current stage has a stack, that
        // stack holds no Window entries, and the request is for a Window. The image is stored
        // under the current stage before the load runs. Example: [Page] with a Window requested
        // captures; [WinA, Page] does not. Every other case loads directly.
        if (AllowCaptureScreen)
        {
            if (m_StageAndWindowDic.ContainsKey(CurrentStage.ToString()))
            {
                if (getWindowCount(m_StageAndWindowDic[CurrentStage.ToString()], UIViewType.Window).Equals(0))
                {
                    if (_config.UIViewType == (int)UIViewType.Window)
                    {
                        float startTime = Time.realtimeSinceStartup;
                        GameUtils.CaptureScreenshotCamera((img =>
                        {
                            if (m_stageCaptureScreenshotDec.ContainsKey(CurrentStage.ToString()))
                            {
                                m_stageCaptureScreenshotDec[CurrentStage.ToString()] = img;
                            }
                            else
                            {
                                m_stageCaptureScreenshotDec.Add(CurrentStage.ToString(), img);
                            }
                            _callBack();
                        }));
                    }
                    else
                    {
                        _callBack();
                    }
                }
                else
                {
                    _callBack();
                }
            }
            else
            {   
                _callBack();
            }
        }
        else
        {
            _callBack();
        }
    }

    /// <summary>
    /// 打开新UI界面，并获得界面引用
    /// </summary>
    public void OpenUIWindow(Def.eWindowType type, CallBack<AorSwitchableUI> callBack, params object[] args)
    {
        // Works like the string OpenUI but hands the opened window to callBack, and handles only
        // Window and TopWindow configs.
        IsInOpenWindow = true;
        StageConfig config = GetStageConfig(type.ToString());
        if (config == null)
        {
            IsInOpenWindow = false;
            return;
        }
        if (m_openningList.Contains(config.ParentComponent))
        {
            IsInOpenWindow = false;
            return;
        }
        if ((UIViewType.TopWindow != (UIViewType)config.UIViewType))
        {
            m_openningList.Add(config.ParentComponent);
        }
        var widgetRoot = Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().CurrentPage.transform;
        // 已经生成的窗口，调用启动，这样就不用再次加载了
        if (m_windowDic.ContainsKey(type.ToString()))
        {
            WindowInfo ywi = m_windowDic[type.ToString()];

            GameObject window = ywi.go;
            if (null != window)
            {
                if (UIViewType.TopWindow != (UIViewType)ywi.config.UIViewType)
                {
                    if (HideWindowList.Contains(window))
                    {
                        ModifyImageAlpha(ywi, true);

                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, type.ToString());
                        window.SetActive(true);

                        if(!IslucencyWindow(ywi))
                        {
                            window.transform.SetParent(widgetRoot);
                        }

                        HideWindowList.Remove(window);
                        YKApplication.Instance.GlobalEvent.DispatchEvent(GameEvent.UIOpened, window.GetHashCode(), window.name, window);
                    }
                    // The pending mark was added above, before the reuse check, so it has to be
                    // removed here when the existing window is reused.
                    m_openningList.Remove(config.ParentComponent);
                    IsInOpenWindow = false;
                    return;
                }
            }
            else
            {
                m_windowDic.Remove(type.ToString());
            }
        }

        // Counts the load for OnUIOpened and dispatches StartOpenUI. It then opens through the
        // current stage and passes the window to callBack before clearing IsInOpenWindow.
        CallBack _callBack = new CallBack(() =>
        {
            m_loadingCount++;
                        
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, type.ToString());

            if (config.UIViewType == (int)UIViewType.Window)
            {
                Main.Inst.GetManager<YoukiaUnity.Stage.StageManager>().CurrentStage.OpenWindow(config.MainUIPath, delegate(AorSwitchableUI win)
                {
                    if (callBack != null)
                    {
                        callBack(win);
                    }
                    IsInOpenWindow = false;
                }, args);
            }
            else if (config.UIViewType == (int)UIViewType.TopWindow)
            {
                Main.Inst.GetManager<YoukiaUnity.Stage.StageManager>().CurrentStage.OpenWindow(config.MainUIPath, true, delegate(AorSwitchableUI win)
                {
                    if (callBack != null)
                    {
                        callBack(win);
                    }
                    IsInOpenWindow = false;
                }, args);
            }
        });
        if (AllowCaptureScreen)
        {
            if (m_StageAndWindowDic.ContainsKey(CurrentStage.ToString()))
            {
                if (getWindowCount(m_StageAndWindowDic[CurrentStage.ToString()], UIViewType.Window).Equals(0))
                {
                    // The same screenshot rule as in OpenUI, except that LoadingWindow never
                    // triggers a capture.
                    if (config.UIViewType == (int)UIViewType.Window && type != Def.eWindowType.LoadingWindow)
                    {
                        GameUtils.CaptureScreenshotCamera((img =>
                        {
                            if (m_stageCaptureScreenshotDec.ContainsKey(CurrentStage.ToString()))
                            {
                                m_stageCaptureScreenshotDec[CurrentStage.ToString()] = img;
                            }
                            else
                            {
                                m_stageCaptureScreenshotDec.Add(CurrentStage.ToString(), img);
                            }
                            _callBack();
                        }));
                    }
                    else
                    {
                        _callBack();
                    }
                }
                else
                {
                    _callBack();
                }
            }
            else
            {
                _callBack();
            }
        }
        else
        {
            _callBack();
        }
    }

    /// <summary>
    /// 回退指定界面
    /// </summary>
    /// <param name="type">需要显示的界面</param>
    /// <param name="setRoot"></param>
    /// <param name="back">回调方法</param>
    /// <param name="args">参数</param>
    public void GotoUI(Def.eWindowType type, bool setRoot = false, CallBack back = null, params object[] args)
    {
        // Goes back to a UI that is already open by closing every entry above it in its parent's
        // stack, top first. Example: [C, B, A, Page] with GotoUI(A) closes C and then B. If the UI
        // is not recorded, it is opened instead.
        IsInOpenWindow = true;
        WindowInfo wi;
        if (m_windowDic.TryGetValue(type.ToString(), out wi))
        {
            Stack<WindowInfo> stack = null;
            if (m_StageAndWindowDic.TryGetValue(wi.Parent.ToString(), out stack))
            {
                // Iterates over a snapshot, so the stack can change through close events during
                // the loop without breaking it.
                WindowInfo[] list = stack.ToArray();
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].config.ParentComponent == type.ToString())
                    {
                        break;
                    }
                    Def.eWindowType name = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), list[i].config.ParentComponent);
                    CloseUI(name);
                }
                if (back != null)
                {
                    back();
                }
                IsInOpenWindow = false;
            }
            else
            {
                Log.Debug("日志 -> Can not find " + wi.Parent.ToString() + " in m_StageAndWindowDic. Tip: " + type.ToString());
            }
        }
        else
        {
            OpenUI(type.ToString(), setRoot, back, args);
        }
    }
    /// <summary>
    /// 关闭指定类型的所有窗口
    /// </summary>
    /// <param name="type"></param>
    public void CloseAllWindow(UIViewType type)
    {
        // Keys are copied first because closing can remove entries from m_windowDic through
        // OnUIClosed while the loop runs. The lookup in m_StageConfigDic throws for a recorded
        // name that has no config.
        int _count = m_windowDic.Count;
        string[] _keys = new string[_count];
        m_windowDic.Keys.CopyTo(_keys, 0);
        for (int i = 0; i < _count; i++)
        {
            StageConfig config = m_StageConfigDic[_keys[i]];
            if (config.UIViewType == (int)type)
            {
                Def.eWindowType _type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), _keys[i]);
                CloseUI(_type);
            }
        }
    }
    /// <summary>
    /// 关闭指定类型的所有窗口, 不通过流程直接销毁
    /// </summary>
    /// <param name="type"></param>
    public void CloseAllWindowImmediate(UIViewType type)
    {
        // Destroys the objects without the close flow, so no UIClosed event is relied on. The
        // entries stay recorded until a later OpenUI or CloseUI finds the destroyed object and
        // removes them.
        int _count = m_windowDic.Count;

        WindowInfo[] _values = new WindowInfo[_count];
        m_windowDic.Values.CopyTo(_values, 0);

        for (int i = 0; i < _count; i++)
        {
            if (_values[i].config.UIViewType == (int)type)
            {
                UnityEngine.Object.Destroy(_values[i].go);
            }
        }
    }
    /// <summary>
    /// 关闭除type外所有界面
    /// </summary>
    /// <param name="type"></param>
    public void CloseAllUIExcept(Def.eWindowType type)
    {
        // Only full views and Windows are closed; TopWindows stay open.
        int _count = m_windowDic.Count;
        string[] _keys = new string[_count];
        m_windowDic.Keys.CopyTo(_keys, 0);
        for (int i = 0; i < _count; i++)
        {
            StageConfig config = m_StageConfigDic[_keys[i]];
            if (config.UIViewType != (int)UIViewType.FullView && config.UIViewType != (int)UIViewType.Window)
            {
                continue;
            }
            Def.eWindowType _type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), _keys[i]);
            if (_type != type)
            {
                CloseUI(_type);
            }
        }
    }
    /// <summary>
    /// 关闭除列表外所有界面
    /// </summary>
    /// <param name="types"></param>
    public void CloseAllUIExcept(List<Def.eWindowType> types)
    {
        // Same as the single-type overload, except that every type in the list is kept open.
        int _count = m_windowDic.Count;
        string[] _keys = new string[_count];
        m_windowDic.Keys.CopyTo(_keys, 0);
        for (int i = 0; i < _count; i++)
        {
            StageConfig config = m_StageConfigDic[_keys[i]];
            if (config.UIViewType != (int)UIViewType.FullView && config.UIViewType != (int)UIViewType.Window)
            {
                continue;
            }
            Def.eWindowType _type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), _keys[i]);
            if (!types.Contains(_type))
            {
                CloseUI(_type);
            }
        }
    }
    /// <summary>
    /// 关闭指定界面
    /// </summary>
    /// <param name="type">界面的类型</param>
    /// <param name="callBack">界面关闭时默认设置界面的statuse为Closing，回调是调用，包括了子界面的close</param>
    public GameObject CloseUI(Def.eWindowType type, CallBack callBack = null)
    {
        // Returns the recorded GameObject, or null when the UI is not recorded. Closing only
        // starts here: full views go back through SGGame.GotoParent, while Window and TopWindow
        // entries close through their AorWindowBase. The record itself is removed later in
        // OnUIClosed.
        GameObject go = null;

        string typeName = type.ToString();

        if (m_windowDic.ContainsKey(typeName))
        {
            go = m_windowDic[typeName].go;

            if (null != go)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartCloseUI);

                StageConfig config = GetStageConfig(typeName);
                if (config == null)
                {
                    return go;
                }
                if (config.UIViewType == (int)UIViewType.FullView)
                {
                    // Full views and Windows are marked as closing, and OnUIClosed clears the
                    // mark. TopWindows are not marked.
                    m_closingList.Add(typeName);
                    SGGame.Instance.GotoParent(callBack);
                }
                else if (config.UIViewType == (int)UIViewType.Window)
                {
                    m_closingList.Add(typeName);
                    go.GetComponent<AorWindowBase>().Close(callBack);
                }
                else if (config.UIViewType == (int)UIViewType.TopWindow)
                {
                    go.GetComponent<AorWindowBase>().Close(callBack);
                }
            }
            else
            {
                // The window object was destroyed, so the stale record is dropped without any
                // close flow.
                m_windowDic.Remove(type.ToString());
            }

        }

        return go;
    }
    /// <summary>
    /// 根据ParentComponent获取配置,配置有多个时以第一个ParentComponent为准
    /// </summary>
    /// <param name="ParentComponent"></param>
    /// <returns></returns>
    public StageConfig GetStageConfig(string ParentComponent)
    {
        // Logs an error and returns null for an unknown name. Every open path checks for that null
        // before it does anything.
        if (!m_StageConfigDic.ContainsKey(ParentComponent))
        {
            Log.Error("StageConfig中未找到名为" + ParentComponent + "的界面！！！");
            return null;
        }
        StageConfig config = m_StageConfigDic[ParentComponent];
        return config;
    }

    /// <summary>
    /// Returns the live stack rather than a copy, or null when the stage has no stack.
    /// </summary>
    public Stack<WindowInfo> GetCurrentStageWindowInfo(string stageName)
    {
        if (m_StageAndWindowDic.ContainsKey(stageName))
        {
            return m_StageAndWindowDic[stageName];
        }
        return null;
    }
    /// <summary>
    /// 获取界面参数
    /// </summary>
    /// <param name="type"></param>
    /// <param name="go"></param>
    /// <returns></returns>
    public object[] GetStartArgs(Def.eWindowType type, GameObject go = null)
    {
        // Full-view arguments come from the data OpenUI saved through SGGame. Window and TopWindow
        // arguments come from the open window's AorWindowBase, and FindWindow throws if the window
        // is not recorded.
        object[] _args = null;
        StageConfig config = GetStageConfig(type.ToString());
        if (config == null)
        {
            return _args;
        }
        if (config.UIViewType == (int)UIViewType.FullView)
        {
            _args = SGGame.Instance.GetPassData(type.ToString());
        }
        else if (config.UIViewType == (int)UIViewType.Window)
        {
            AorWindowBase win = FindWindow(type, null).GetComponent<AorWindowBase>();
            _args = win.StartArgs;
        }
        else if (config.UIViewType == (int)UIViewType.TopWindow)
        {
            AorWindowBase win = FindWindow(type, null).GetComponent<AorWindowBase>();
            _args = win.StartArgs;
        }
        return _args;
    }

    /// <summary>
    /// 改变非背景界面的透明度
    /// </summary>
    /// <param name="info"></param>
    /// <param name="enable"></param>
    private void ModifyImageAlpha(WindowInfo info, bool enable)
    {
        // Looks on the window root for an Image, then an AorImage, then an AorRawImage, and uses
        // the first one found; if none is found, nothing changes. Normally that graphic is
        // switched on or off and tinted black at 0.6 alpha. On iPhone X the root graphic is always
        // turned off, and SetIphoneBG toggles a child backdrop instead.
        if (null == info.go)
        {
            return;
        }

        if (CommonModel.Inst.IsIphoneX)
        {
            var _image = info.go.GetComponent<Image>();
            if (null == _image)
            {
                var _aorImage = info.go.GetComponent<AorImage>();
                if (null == _aorImage)
                {
                    var _aorRawImage = info.go.GetComponent<AorRawImage>();
                    if (null != _aorRawImage)
                    {
                        _aorRawImage.enabled = false;
                        SetIphoneBG(info, enable);
                    }
                }
                else
                {
                    _aorImage.enabled = false;
                    SetIphoneBG(info, enable);
                }
            }
            else
            {			
				_image.enabled = false;
                SetIphoneBG(info, enable);
            }
        }
        else
        {
            var _image = info.go.GetComponent<Image>();
            if (null == _image)
            {
                var _aorImage = info.go.GetComponent<AorImage>();
                if (null == _aorImage)
                {
                    var _aorRawImage = info.go.GetComponent<AorRawImage>();
                    if (null != _aorRawImage)
                    {
                        _aorRawImage.enabled = enable;
                        _aorRawImage.color = new Color(0, 0, 0, 0.6f);
                    }
                }
                else
                {
                    _aorImage.enabled = enable;
                    _aorImage.color = new Color(0, 0, 0, 0.6f);
                }
            }
            else
            {				
				_image.enabled = enable;
                _image.color = new Color(0, 0, 0, 0.6f);
            }
        }
    }
    /// <summary>
    /// 处理iPhoneX底部背景变黑
    /// </summary>
    /// <param name="enable"></param>
    private void SetIphoneBG(WindowInfo info, bool enable)
    {
        // Enabling creates a child named ShowWindowAddBG on first use: a 4000×4000 black AorImage
        // at 0.6 alpha, set as first sibling so it draws behind the window's other children. Later
        // calls just activate the existing child. Disabling deactivates the child if it is there.
        if (enable)
        {
            Transform tran = info.go.transform.Find("ShowWindowAddBG");
            if (tran == null)
            {
                GameObject go = new GameObject("ShowWindowAddBG");

                RectTransform rectTra = go.AddComponent<RectTransform>();
                rectTra.sizeDelta = new Vector2(4000, 4000);
                go.AddComponent<AorImage>().color = new Color(0, 0, 0, 0.6f);

                rectTra.SetParent(info.go.transform, false);
                rectTra.SetAsFirstSibling();
            }
            else
            {
                tran.gameObject.SetActive(enable);
            }
        }
        else
        {   
            Transform bg = info.go.transform.Find("ShowWindowAddBG");
            if(bg != null)
            {
                bg.gameObject.SetActive(enable);
            }
        }    

    }
    /// <summary>
    /// 当前页已打开的指定类型窗口
    /// </summary>
    /// <param name="stack">窗口栈</param>
    /// <param name="type">窗口类型</param>
    /// <returns>指定类型的窗口个数</returns>
    public int getWindowCount(Stack<WindowInfo> stack, UIViewType type)
    {
        // Counts stack entries whose config has the given view type; a null stack gives 0. The
        // open paths use this to decide whether a stage still has no Window.
        int count = 0;
        if (null == stack)
        {
            return count;
        }
        WindowInfo[] infos = stack.ToArray();
        foreach (WindowInfo info in infos)
        {
            if (info.config.UIViewType == (int)type)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// 当前页面指定返回类型的窗口个数
    /// </summary>
    /// <param name="stack"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public int getWindowWithBackCount(Stack<WindowInfo> stack, int type)
    {
        // Same count, but matched against each config's UseBackType value.
        int count = 0;
        if (null == stack)
        {
            return count;
        }
        WindowInfo[] infos = stack.ToArray();
        foreach (WindowInfo info in infos)
        {
            if (info.config.UseBackType == type)
            {
                count++;

            }
        }
        return count;
    }
    /// <summary>
    /// 主界面场景未移动且只显示主界面
    /// </summary>
    /// <returns></returns>
    public bool IsMainUIOnlyAndNoMainSceneMove()
    {
        // Transparent windows are subtracted, so the result is true only when the main page's
        // stack holds nothing but the page itself. Example: [GuideTalkView, TS_MainPage] gives 2 −
        // 1 = 1, which is true if the camera is not moving and the scene has finished loading.
        bool result = false;
        if (m_StageAndWindowDic.ContainsKey(Def.eWindowType.TS_MainPage.ToString()))
        {   //界面已打开
            if (m_currentStage == Def.eWindowType.TS_MainPage)
            {   //界面为主界面
                int count = m_StageAndWindowDic[Def.eWindowType.TS_MainPage.ToString()].Count;
                WindowInfo[] infos = m_StageAndWindowDic[Def.eWindowType.TS_MainPage.ToString()].ToArray();
                for (int i = 0; i < infos.Length; i++)
                {
                    if (IslucencyWindow(infos[i]))
                    {
                        count--;
                    }
                }
                result = m_currentStage == Def.eWindowType.TS_MainPage && count.Equals(1) && !MainSceneView.IsInCameraMove
                    && MainGameController.IsSceneLoadFinish;
            }
        }
        return result;
    }


    /// <summary>
    /// Unsubscribes every handler that Registe added and destroys TopWindows directly, without the
    /// close flow. It then clears the tracking state, destroys the manager's object and clears
    /// _instance, so the next Instance call starts over.
    /// </summary>
    public void Dispose()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(GameEvent.UIOpened, OnUIOpened);
        YKApplication.Instance.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIOpened, OnUIOpened);
        Main.Inst.Game.GuiStackManager.RemoveEvent(GameEvent.GameTreeNodeChanged, GameTreeNodeChange);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, OnEscClicked);
        //解决低端机打开关闭界面异常
        {
            CloseAllWindowImmediate(UIViewType.TopWindow);
        }
        m_windowDic.Clear();
        m_StageConfigDic.Clear();
        m_StageAndWindowDic.Clear();
        m_openningList.Clear();
        m_StageAndWindowList.Clear();

        Object.Destroy(m_ShowWindowManager);
        _instance = null;
    }
}
