/*
 * Starts, runs and tears down the game client on top of the application base class. Init sets up
 * text localisation hooks, screen adaptation, audio and picture quality, and the network. It also
 * requests dozens of config files through ResourcesManager; each load callback imports text or
 * binary data into ConfigManager. When the StageConfig load arrives, setupSatge creates the
 * StageManager and starts the SGGame, and from then on Update ticks both every frame and handles
 * the Escape and F1 keys. On logout, ReleaseGame and ReleaseData dispose every model singleton,
 * reset the network and window state, and reopen the login page. ReConnect rebuilds a single
 * server connection and logs in again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaGame;
using System.Text;
using YoukiaUnity.Resource;
using FrameWork;
using YoukiaUnity.GUI.AorUI;
using Demo.Graphic;
using BattleSystem;
using YoukiaUnity.Graphics;
using YoukiaUnity.App;
using YoukiaUnity.Stage;
using YoukiaUnity;
using YoukiaUnity.Audio;
using System.Collections.Generic;


/// <summary>
/// The application singleton for this game: it owns the SGGame instance, the one-time config import
/// and the logout and reconnect sequences, and it exposes feature flags that the Set* methods
/// write.
/// </summary>
public class Main : YoukiaUnity.App.YKApplication
{
    public bool IsShowTeach = false;    //是否开启教学功能

    public bool IsTuoGuan = false;      //是否开启托管

    /// <summary>
    /// When true, QuitApplication and the exit confirmation hand the exit to the SDK with
    /// SendSDKMsg instead of calling Application.Quit.
    /// </summary>
    public bool IsSDK = false;

    /// <summary>
    /// Static handle to the running instance, assigned in InitResRoot; InitPicQuality,
    /// LoadTextAsset and ReleaseData all reach managers through it, so it must be set before Init
    /// runs those steps.
    /// </summary>
    public static Main Inst;

    /// <summary>
    /// True while the exit confirmation popup is believed open; Update's Escape handling and
    /// ShowQuitApplication read it to close the popup instead of opening a second one.
    /// </summary>
    private bool isShowExitAlert = false;

    public string PlatformID = "";
    public bool IsOpenRecharge=false;//新手期充值
    /// <summary>
    /// Backing field for IsRechargeBySDK; SetIsRechargeBySDK is its only writer.
    /// </summary>
    private bool m_IsRechargeBySDK = false;

    //应用商店审核
    public bool IsCloseAR = false;
    public bool IsShowTecentCoin = false;
    public bool IsShowFPS = false;

    public int TroopMultiple = 1;//兵力倍数

    /// <summary>
    /// Read-only view of m_IsRechargeBySDK, so callers outside this class can change it only
    /// through SetIsRechargeBySDK.
    /// </summary>
    public bool IsRechargeBySDK
    {
        get
        {
            return m_IsRechargeBySDK;
        }
    }

    //是否开启剪修版代码
    public bool IsJianXiu { get; private set; }

    /// <summary>
    /// Sets the StopRender flag on the GraphicsManager found through the application singleton;
    /// StartRender clears the same flag, so the two calls must be paired.
    /// </summary>
    public void StopRender()
    {
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Graphics.GraphicsManager>().StopRender = true;
    }

    /// <summary>
    /// Clears the flag set by StopRender so the GraphicsManager renders again.
    /// </summary>
    public void StartRender()
    {
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Graphics.GraphicsManager>().StopRender = false;
    }

    /// <summary>
    /// Returns null in this class; only an override can supply a path.
    /// </summary>
    public virtual string AorUiPath { get { return null; } }

    /// <summary>
    /// Created in Init and started in setupSatge after the stage config loads. Update ticks it only
    /// when it is non-null, and ReleaseData calls its OnDispose on logout.
    /// </summary>
    public SGGame Game { get; private set; }

    /// <summary>
    /// Sets the singleton first, then points ResourcesManager at the resource root that the SDK
    /// handler reports, so that later config loads resolve against that root.
    /// </summary>
    protected override void InitResRoot()
    {
        Inst = this;
        ResourcesManager.RESROOT = SDKHandler.inst.GetSDKUpdateResRoot();
    }

    /// <summary>
    /// System info is logged before base.Init, and the rest runs after it so that the managers
    /// fetched with GetManager exist. The order among later steps matters: Game must exist before
    /// the StageConfig callback uses it, and InitNet must run before the ConnectManager events are
    /// registered.
    /// </summary>
    public override void Init()
    {
        PrintSystemInfo();
        base.Init();

        Application.targetFrameRate = 30;
        // A key found in the language package wins even if it also exists in the plain language
        // table. If neither table has the key, the text keeps whatever was authored in the UI.
        AorText.OnAwake = (key, aorText) =>
        {
            if (Lang.IsExistLanguagePackageKey(key)) //兼容设计中直接写中文的情况
            {
                aorText.text = Lang.get(key);
            }
            else if (Lang.IsExistLanguageKey(key))
            {
                aorText.text = Lang.getLang(key);
            }
        };

        // Same lookup as the AorText hook above, applied to text components that can also carry
        // sprites.
        AorTextIncSprites.OnAwake = (key, aorText) =>
        {
            if (Lang.IsExistLanguagePackageKey(key)) //兼容设计中直接写中文的情况
            {
                aorText.text = Lang.get(key);
            }
            else if (Lang.IsExistLanguageKey(key))
            {
                aorText.text = Lang.getLang(key);
            }
        };
        //初始化服务器时间时区
        TimeKit.SetInitTime(new DateTime(1970, 1, 1), -18000);
        // Keeps the device screen awake for the whole session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Reports launcher progress; the value rises to 80 once the config and stage loads have
        // been requested, though their callbacks may not have run yet.
        Reflection2.SetLauncherProgress(60);
        // Runs after base.Init because it needs the AorUIManager and its stage size.
        AdapteFullScreen();
        // Must come before the StageConfig load, because setupSatge subscribes to
        // Game.GuiStackManager and calls Game.Start.
        Game = new SGGame();
        setupBattleSystem();
        SetupGameConfigs();
        InitAudio();
        InitPicQuality();
        GameAudioManager.Inst.Init();
        // The stage setup is chained on this load: setupSatge runs only when StageConfig arrives,
        // and nothing here waits for it.
        GetManager<ResourcesManager>().LoadObject(GetConfigPath("StageConfig"), new CallBack<object>(setupSatge));
        Reflection2.SetLauncherProgress(80);
        // Initialises ConnectManager before the two event registrations below, which use its
        // NetEvent.
        InitNet();
        this.gameObject.AddComponent<SLGLocalNotification>();

        // Access and UpdatePingValue together keep the server clock: AccessMsg stamps when an echo
        // came back and Ping stores the server time against that stamp.
        ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.Access, AccessMsg);
        ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.UpdatePingValue, Ping);
    }

    /// <summary>
    /// Asks LoginNet to adjust time with no callback; ReConnect calls this after each successful
    /// re-login.
    /// </summary>
    public void ModifyTime()
    {
        GameNetBase.getNet<LoginNet>().ModifyTime(null);
    }

    /// <summary>
    /// Realtime stamp, in seconds since startup, of the last echo reply seen by AccessMsg; Ping
    /// averages it with the current time.
    /// </summary>
    float _accessTime = 0.0f;

    /// <summary>
    /// Ignores empty argument lists and any first argument that is not an ErlKVMessage; only the
    /// echo command updates _accessTime.
    /// </summary>
    void AccessMsg(params object[] args)
    {
        if (args == null || args.Length == 0) return;
        ErlKVMessage kvMsg = args[0] as ErlKVMessage;

        if (kvMsg != null)
        {
            if (kvMsg.Cmd == "echo")//这是服务器返回的
            {
                _accessTime = Time.realtimeSinceStartup;
            }
        }
    }

    /// <summary>
    /// args[0] must be a boxed long, or the cast throws. The client time stored is the midpoint
    /// between the last echo stamp and now: an echo at 100.0 s and this event at 100.4 s give 100.2
    /// s.
    /// </summary>
    void Ping(params object[] args)
    {
        long serverTime = (long)args[0];
        TimeKit.LastModifyServerTime = serverTime;
        TimeKit.LastModifyClientTime = (_accessTime + Time.realtimeSinceStartup) * 0.5f;
    }

    /// <summary>
    /// If the loader returns null the callback is never called. If this object has already been
    /// destroyed (Unity's overloaded null check), the loaded keeper object is destroyed instead.
    /// Otherwise the asset is passed on as a TextAsset.
    /// </summary>
    void LoadTextAsset(string url, CallBack<TextAsset> call)
    {
        Inst.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(url, obj =>
        {
            // 回调里如果返回null 就是没有该资源或者加载不出来
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRef resRef = obj as FResourceRef;
            call(resRef.Asset as TextAsset);
        }, false);   //加载资源
    }

    /// <summary>
    /// Derives effect scaling from the ratio of the screen aspect to the UI stage aspect. For a
    /// 1280x720 stage on a 2160x1080 screen (aspect 2.0), EffectScale = 2.0 * 720 / 1280 = 1.125
    /// and EffectOffset = (1 - 1280 / 1440) * 0.5 ≈ 0.056; at exactly 16:9 they are 1 and 0.
    /// </summary>
    private void AdapteFullScreen()
    {
        AorUIManager UIManager = GetManager<AorUIManager>();
        float wid_hig = (float)Screen.width / Screen.height;
        CommonModel.Inst.EffectScale = wid_hig * UIManager.StageSize.y / UIManager.StageSize.x;
        CommonModel.Inst.EffectOffset = (1 - UIManager.StageSize.x / (UIManager.StageSize.y * wid_hig)) * 0.5f;

        // Aspect ratios of 1.8 or more switch the UI to full-screen matching and mark the model as
        // needing adapter handling; narrower screens keep the default scale mode.
        if (wid_hig >= 1.8f)      //全面屏
        {
            UIManager.ScaleMode = ScaleModeType.Match_FullScreen;
            CommonModel.Inst.IsNeedAdapter = true;
            // The canvas child is looked up by name, so a UI root without a child named exactly
            // "AorUICanvas#" makes the next line fail.
            Transform AorUICanvas = UIManager.transform.Find("AorUICanvas#");
            var canvasComponent = AorUICanvas.GetComponent<Canvas>();
            Rect rect = canvasComponent.pixelRect;
            // Background width in stage units: the canvas pixel width divided by the stage's x
            // scale.
            CommonModel.Inst.BgWidth = rect.width / UIManager.Stage.localScale.x;
            // On an iPhone wider than 2.1 the notch flags are set and the side is taken from the
            // current screen orientation.
            if (Application.platform == RuntimePlatform.IPhonePlayer && wid_hig > 2.1f)
            {
                CommonModel.Inst.IsIphoneX = true;
                CommonModel.Inst.IsLandscapeLeft = Screen.orientation == ScreenOrientation.LandscapeLeft;
            }

            // In the editor, an aspect above 2.1 simulates the notched layout: it forces the
            // left-landscape flag and builds two backdrop images under the canvas.
            if (wid_hig > 2.1f && Application.isEditor)
            {
                CommonModel.Inst.IsIphoneX = true;
                CommonModel.Inst.IsLandscapeLeft = true;
                // 分辨率坐标系中的边距
                var edge = 0.0331f * rect.width;
                GameObject go;
                RectTransform goRect;
                Vector2 pivot = new Vector2(0, 0.5f);
                // 左边
                {
                    // 创建对象
                    go = new GameObject("LeftIpheneBG");
                    // 不使用Add的话，创建出来的对象是UIBehaviour，后面无法调用RectTransform
                    goRect = go.AddComponent<RectTransform>();
                    // With blocksRaycasts off, the backdrop does not take touches from the UI
                    // beneath it.
                    goRect.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    // 定位
                    goRect.anchorMin = new Vector2(0, 0);
                    goRect.anchorMax = new Vector2(1, 1);
                    goRect.pivot = new Vector2(0.5f, 0.5f);
                    // Parenting with worldPositionStays false keeps the anchor and pivot values
                    // just set relative to the new parent.
                    goRect.SetParent(AorUICanvas, false);  //坐标重置啥的
                    // Anchors stretch over the whole canvas, so these offsets push each edge out
                    // by the margin on every side.
                    goRect.offsetMin = new Vector2(-edge, -edge);  //因为用的自身大小做父节点，修改边距值就行了
                    goRect.offsetMax = new Vector2(edge, edge);
                    // 挂接纹理脚本
                    var aorImg = go.AddComponent<AorRawImage>();
                    aorImg.LoadImage("Textures/iphonexBG");
                }
                // 右边
                {
                    // 创建对象
                    var go1 = new GameObject("RightIpheneBG");
                    // 不使用Add的话，创建出来的对象是UIBehaviour，后面无法调用RectTransform
                    var goRect1 = go1.AddComponent<RectTransform>();
                    // Same raycast pass-through as the left backdrop.
                    goRect1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    // 定位
                    goRect1.anchorMin = new Vector2(0, 0);
                    goRect1.anchorMax = new Vector2(1, 1);
                    goRect1.pivot = new Vector2(0.5f, 0.5f);
                    goRect1.SetParent(AorUICanvas, false);  //坐标重置啥的
                    goRect1.offsetMin = new Vector2(-edge, -edge);  //因为用的自身大小做父节点，修改边距值就行了
                    goRect1.offsetMax = new Vector2(edge, edge);

                    // A negative x scale mirrors the same texture for the right side.
                    goRect1.localScale = new Vector3(-1, 1, 1);
                    // 挂接纹理脚本
                    var aorImg = go1.AddComponent<AorRawImage>();
                    aorImg.LoadImage("Textures/iphonexBG");
                    // The right backdrop starts inactive, so only the left one shows at first,
                    // matching the forced left-landscape flag.
                    go1.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Collects device, GPU, OS, CPU and memory details, one per line, and writes them as a single
    /// info log entry.
    /// </summary>
    void PrintSystemInfo()
    {
        var sb = new StringBuilder();
        sb.AppendLine(SystemInfo.deviceModel);
        sb.AppendLine(SystemInfo.deviceName);
        sb.AppendLine(SystemInfo.deviceType.ToString());
        sb.AppendLine(SystemInfo.graphicsDeviceName);
        sb.AppendLine(SystemInfo.graphicsDeviceVendor);
        sb.AppendLine(SystemInfo.graphicsDeviceVersion);
        sb.AppendLine(SystemInfo.graphicsMemorySize.ToString());
        sb.AppendLine(SystemInfo.graphicsShaderLevel.ToString());
        sb.AppendLine(SystemInfo.maxTextureSize.ToString());
        sb.AppendLine(SystemInfo.operatingSystem);
        sb.AppendLine(SystemInfo.processorCount.ToString());
        sb.AppendLine(SystemInfo.processorType);
        sb.AppendLine(SystemInfo.systemMemorySize.ToString());
        Log.Info(sb.ToString());
    }

    /// <summary>
    /// Installs a DemoDrawCard as the GraphicsManager's draw card.
    /// </summary>
    protected override void SetupDrawCard()
    {
        var drawCard = new DemoDrawCard();
        GetManager<GraphicsManager>().DrawCard = drawCard;
    }

    // 加载战斗场景xml配置
    void setupSatge(object obj)
    {
        // Runs as the StageConfig load callback. Unlike the other loaders it has no null or
        // destroyed check, so a failed load makes these casts fail.
        FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
        TextAsset asset = resRef.Asset as TextAsset;  //强行转换
        // StageConfig is imported before the StageManager is created, so the manager starts with
        // its config already available.
        ConfigManager.Instance.ImportStrInfo<StageConfig>(asset.text);
        stageMgr = StageManager.CreateInstance();
        // Assigning stageMgr also turns on the per-frame StageManager tick in Update.
        AddManager(stageMgr);

        ShowWindowManager.Instance.Init();

        // Subscribes before Game.Start, so any hierarchy update raised from then on reaches the
        // StageManager.
        Game.GuiStackManager.AddEvent(GameEvent.UpdateUIHierarchal, args =>
        {
            // The first argument must be a list of UI tree components paired with flags; the list
            // is passed straight to OpenStage.
            var list = args[0] as List<KeyValuePair<GUITreeComponent, bool>>;
            YKApplication.Instance.GetManager<StageManager>().OpenStage(list);

        });

        Game.Start();
    }

    #region 战斗系统

    //设置开启挂机战斗 
    public void SetIsTuoGuan(bool isTuoGuan)
    {
        this.IsTuoGuan = isTuoGuan;
    }

    //设置开启充值
    public void SetIsOpenRecharge(bool isOpenRecharge)
    {
        this.IsOpenRecharge = isOpenRecharge;
    }

    //设置开启充值
    public void SetIsRechargeBySDK(bool isRechargeBySDK)
    {
        m_IsRechargeBySDK = isRechargeBySDK;
    }
    //应用商店审核
    public void SetIsCloseAR(bool isCloseAR)
    {
        this.IsCloseAR = isCloseAR;
    }

    //应用商店审核
    public void SetIsShowTecentCoin(bool isShowTecentCoin)
    {
        this.IsShowTecentCoin = isShowTecentCoin;
    }
    //设置开启SDK
    public void SetIsSDK(bool isSDK)
    {
        this.IsSDK = isSDK;
    }

    //设置开启教学功能
    public void SetIsShowTeach(bool isShowTeach)
    {
        this.IsShowTeach = isShowTeach;
    }

    /// <summary>
    /// The only way to change IsJianXiu, whose setter is private.
    /// </summary>
    public void SetIsJianXiu(bool isJianXiu)
    {
        this.IsJianXiu = isJianXiu;
    }

    public void SetIsShowFPS(bool IsShowFPS)
    {
        this.IsShowFPS = IsShowFPS;
    }

    /// <summary>
    /// Stores the value as given, with no range check.
    /// </summary>
    public void SetTroopMultiple(int TroopMultiple)
    {
        this.TroopMultiple = TroopMultiple;
    }

    //解析战斗系统中的各种配置
    void setupBattleSystem()
    {
        //场景
        _ImportConfig<BattleViewConfig>("BattleViewConfig", false);
        // Every battle config here is loaded with allowBinary false, so it is always parsed from
        // text even when asset bundles are in use.
        _ImportConfig<RoleViewConfig>("RoleViewConfig", false);
        _ImportConfig<MountViewConfig>("MountViewConfig", false);

        //技能
        _ImportConfig<BattleSystem.BattleSkillConfig, CircleSkillConfig>("BattleSystem/Skills/CircleSkillConfig", false);
        // The two-type overload imports each file as concrete type T2 under its base config type
        // T1.
        _ImportConfig<BattleSystem.BattleSkillConfig, ConditionFilterSkillConfig>("BattleSystem/Skills/ConditionFilterSkillConfig", false);
        _ImportConfig<BattleSystem.BattleSkillConfig, AggroSkillConfig>("BattleSystem/Skills/AggroSkillConfig", false);
        _ImportConfig<BattleSystem.BattleSkillConfig, BombSkillConfig>("BattleSystem/Skills/BombSkillConfig", false);
        _ImportConfig<BattleSystem.BattleSkillConfig, BulletSkillConfig>("BattleSystem/Skills/BulletSkillConfig", false);
        _ImportConfig<BattleSystem.BattleSkillConfig, RaySkillConfig>("BattleSystem/Skills/RaySkillConfig", false);
        _ImportConfig<BattleSystem.BattleSkillConfig, SectorSkillConfig>("BattleSystem/Skills/SectorSkillConfig", false);
        _ImportConfig<BattleSystem.BattleSkillConfig, TargetLockSkillConfig>("BattleSystem/Skills/TargetLockSkillConfig", false);

        //效果
        _ImportConfig<BattleSystem.BattleEffectConfig, StiffEffectConfig>("BattleSystem/Effects/StiffEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, DamageEffectConfig>("BattleSystem/Effects/DamageEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, FloatingEffectConfig>("BattleSystem/Effects/FloatingEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, RageEffectConfig>("BattleSystem/Effects/RageEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, BuffEffectConfig>("BattleSystem/Effects/BuffEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, DelayEffectConfig>("BattleSystem/Effects/DelayEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, CameraShakeEffectConfig>("BattleSystem/Effects/CameraShakeEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, PencentDamageEffectConfig>("BattleSystem/Effects/PencentDamageEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, CheckProbabilityEffectConfig>("BattleSystem/Effects/CheckProbabilityEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, InmunityEffectConfig>("BattleSystem/Effects/InmunityEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, DispelEffectConfig>("BattleSystem/Effects/DispelEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, CheckPropertyEffectConfig>("BattleSystem/Effects/CheckPropertyEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, CheckStatusEffectConfig>("BattleSystem/Effects/CheckStatusEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, HealEffectConfig>("BattleSystem/Effects/HealEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, SkillCastEffectConfig>("BattleSystem/Effects/SkillCastEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, SwitchSkillEffectConfig>("BattleSystem/Effects/SwitchSkillEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, ExtandEffectConfig>("BattleSystem/Effects/ExtandEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, ShieldEffectConfig>("BattleSystem/Effects/ShieldEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, TauntEffectConfig>("BattleSystem/Effects/TauntEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, SceneEventEffectConfig>("BattleSystem/Effects/SceneEventEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, StatusSwitchEffectConfig>("BattleSystem/Effects/StatusSwitchEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, ConditionActiveEffectConfig>("BattleSystem/Effects/ConditionActiveEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, ConditionSwitchEffectConfig>("BattleSystem/Effects/ConditionSwitchEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, EffectPropertyChangeEffectConfig>("BattleSystem/Effects/EffectPropertyChangeEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, SkillPropertyChangeEffectConfig>("BattleSystem/Effects/SkillPropertyChangeEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, CheckStatusDamageEffectConfig>("BattleSystem/Effects/CheckStatusDamageEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, ExtandTypeEffectConfig>("BattleSystem/Effects/ExtandTypeEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, CheckTypeEffectConfig>("BattleSystem/Effects/CheckTypeEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, ThornsEffectConfig>("BattleSystem/Effects/ThornsEffectConfig", false);
        _ImportConfig<BattleSystem.BattleEffectConfig, ConditionDamageEffectConfig>("BattleSystem/Effects/ConditionDamageEffectConfig", false);

        //子弹
        _ImportConfig<BattleSystem.BulletConfig, TrackBulletConfig>("BattleSystem/Bullets/TrackBulletConfig", false);
        // Bullet configs follow the same base-and-concrete pattern, under BulletConfig.
        _ImportConfig<BattleSystem.BulletConfig, ChainBulletConfig>("BattleSystem/Bullets/ChainBulletConfig", false);
        _ImportConfig<BattleSystem.BulletConfig, FrozenOrbBulletConfig>("BattleSystem/Bullets/FrozenOrbBulletConfig", false);
        _ImportConfig<BattleSystem.BulletConfig, PunctureBulletConfig>("BattleSystem/Bullets/PunctureBulletConfig", false);

        // These battle tables are single-type imports with no base type.
        _ImportConfig<BattleSystem.BattleBehaviorConfig>("BattleSystem/BattleBehaviorConfig", false);
        _ImportConfig<BattleSystem.TreasureConfig>("BattleSystem/TreasureConfig", false);
        _ImportConfig<YoukiaCore.ConfigLevelVar>("BattleSystem/ConfigLevelVar", false);
        _ImportConfig<BattleSystem.BattlePointsConfig>("BattleSystem/BattlePointsConfig", false);
        _ImportConfig<BattleSystem.BattleConstConfig>("BattleSystem/BattleConstConfig", false);
        _ImportConfig<BattleSystem.BattleConfig>("BattleSystem/BattleConfig", false);
        _ImportConfig<BattleSystem.BattleRoleConfig>("BattleSystem/BattleRoleConfig", false);
        _ImportConfig<BattleSystem.ArmyRestrainConfig>("BattleSystem/ArmyRestrainConfig", false);
        _ImportConfig<BattleSystem.BattleComparerConfig>("BattleSystem/BattleComparerConfig", false);

        // The battle language package is not a Config type, so it is loaded directly and handed to
        // BattleLang as raw text.
        GetManager<ResourcesManager>().LoadObject(GetConfigPath("BattleSystem/BattleLanguagePackage"), obj =>
        {
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
            TextAsset asset = resRef.Asset as TextAsset;  //强行转换
            BattleSystem.BattleLang.InitLanguagePackage(asset.text);
        });
    }

    /// <summary>
    /// Loads a config asset and imports it as T. Binary is used only when asset bundles are active
    /// and allowBinary is true; otherwise the text is used. The optional call runs after the
    /// import, and never if the load returns null or this object is gone.
    /// </summary>
    void _ImportConfig<T>(string path, bool allowBinary = true, CallBack call = null) where T : Config
    {
        GetManager<ResourcesManager>().LoadObject(GetConfigPath(path), obj =>
        {
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
            TextAsset asset = resRef.Asset as TextAsset;  //强行转换
            if (UsedAssetBundle && allowBinary)
            {
                ConfigManager.Instance.ImportBinaryInfo<T>(asset.bytes);
            }
            else
            {
                ConfigManager.Instance.ImportStrInfo<T>(asset.text);
            }
            if (call != null)
                call();
        });
    }

    /// <summary>
    /// Same as the single-type loader, but passes both the base type T1 and the concrete type T2 to
    /// ConfigManager.
    /// </summary>
    void _ImportConfig<T1, T2>(string path, bool allowBinary = true, CallBack call = null) where T1 : Config where T2 : T1
    {
        GetManager<ResourcesManager>().LoadObject(GetConfigPath(path), obj =>
        {
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
            TextAsset asset = resRef.Asset as TextAsset;  //强行转换
            if (UsedAssetBundle && allowBinary)
            {
                ConfigManager.Instance.ImportBinaryInfo<T1, T2>(asset.bytes);
            }
            else
            {
                ConfigManager.Instance.ImportStrInfo<T1, T2>(asset.text);
            }
            if (call != null)
                call();
        });
    }

    /// <summary>
    /// Like _ImportConfig&lt;T&gt;, but the text path also rewrites field values during parsing. A
    /// value beginning with "@" becomes language strings. The binary path skips this rewrite.
    /// </summary>
    void _ImportGameConfig<T>(string path, bool allowBinary = true, CallBack call = null) where T : Config
    {
        GetManager<ResourcesManager>().LoadObject(GetConfigPath(path), obj =>
        {
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
            TextAsset asset = resRef.Asset as TextAsset;  //强行转换
            if (UsedAssetBundle && allowBinary)
            {
                ConfigManager.Instance.ImportBinaryInfo<T>(asset.bytes);
            }
            else
            {
                // The hook receives each field value by ref and may replace it. Lang is read at
                // import time, so results depend on the language tables loaded in
                // SetupGameConfigs.
                ConfigManager.Instance.ImportStrInfo<T>(asset.text, (long id, string fieldname, ref string data) =>
                {
                    // Example: "@a+b" loses its "@", splits into "a" and "b", and becomes
                    // getLangValue("a") + "+" + getLangValue("b"). Values without a leading "@"
                    // pass through unchanged.
                    if (data.StartsWith("@"))
                    {
                        string value = "";

                        // Replace strips every "@" in the value, not only the leading one.
                        data = data.Replace("@", "");
                        string[] valueArray = data.Split('+');
                        for (int i = 0; i < valueArray.Length; i++)
                        {
                            value += Lang.getLangValue(valueArray[i]);
                            // A "+" is added only between pieces, never after the last, so the
                            // result has the same number of separators as the input.
                            if (i != valueArray.Length - 1)
                                value += "+";
                        }

                        data = value;
                    }
                });
            }
            if (call != null)
                call();
        });
    }

    /// <summary>
    /// Requests every game config. Calls return before their data arrives, and callbacks run in
    /// load order, not call order, except where they are chained through call. The three Lang and
    /// deny-word loads are direct because they are not Config types.
    /// </summary>
    void SetupGameConfigs()
    {
        GetManager<ResourcesManager>().LoadObject(GetConfigPath("Game/Language"), obj =>
        {
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
            TextAsset asset = resRef.Asset as TextAsset;  //强行转换
            Lang.InitLanguage(asset.text);
        });

        GetManager<ResourcesManager>().LoadObject(GetConfigPath("Game/LanguagePackage"), obj =>
        {
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
            TextAsset asset = resRef.Asset as TextAsset;  //强行转换
            Lang.InitLanguagePackage(asset.text);
        });

        GetManager<ResourcesManager>().LoadObject(GetConfigPath("Game/DenyWordConfig"), obj =>
        {
            if (obj == null)
                return;
            else if (this == null)
            {
                // 释放非常快 加完进来就卸载了
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRef resRef = obj as FResourceRef;  //为什么要用加载资源包的方式 因为那个方式可以异步加载
            TextAsset asset = resRef.Asset as TextAsset;  //强行转换
            DenyWordModel.Instance.Init(asset.text);
        });

        // These use the default allowBinary true, so with asset bundles they import binary and
        // skip the "@" substitution.
        _ImportGameConfig<AudioConfig>("Game/AudioConfig");
        _ImportGameConfig<BattleEffectAudioConfig>("Game/BattleEffectAudioConfig");
        _ImportGameConfig<EffectOffsetConfig>("Game/EffectOffsetConfig");

        // ResourceCostModel.Init runs only after its table has been imported; a failed load means
        // it never runs.
        _ImportGameConfig<ResourceCost>("Game/ResourceCost", call: () =>
        {
            ResourceCostModel.Instance.Init();
        });

        // HornModel is initialised the same way, after its table is imported.
        _ImportGameConfig<HornConfig>("Game/HornConfig", call: () =>
        {
            HornModel.Instance.Init();
        });

        _ImportGameConfig<GlobalConfig>("Game/GlobalConfig");
        _ImportGameConfig<FuncOpenConfig>("Game/FuncOpenConfig");
        _ImportGameConfig<LotteryConfig>("Game/LotteryConfig");

        _ImportGameConfig<UserConfig>("Game/UserConfig");
        _ImportGameConfig<UserIconConfig>("Game/UserIconConfig");
        _ImportGameConfig<UserVipConfig>("Game/UserVipConfig");
        _ImportGameConfig<ItemConfig>("Game/ItemConfig");

        _ImportGameConfig<BuildingConfig>("Game/BuildingConfig");
        _ImportGameConfig<BuildingAreaConfig>("Game/BuildingAreaConfig");
        _ImportGameConfig<InternalAffairsConfig>("Game/InternalAffairsConfig");

        _ImportGameConfig<EquipConfig>("Game/Equipment/EquipConfig");
        _ImportGameConfig<EquipStrengthConfig>("Game/Equipment/EquipStrengthConfig");
        _ImportGameConfig<EquipResponseConfig>("Game/Equipment/EquipResponseConfig");

        _ImportGameConfig<MountEquipConfig>("Game/MountEquiptment/MountEquipConfig");
        _ImportGameConfig<MountEquipResponseConfig>("Game/MountEquiptment/MountEquipResponseConfig");
        _ImportGameConfig<MountEquipStrengthConfig>("Game/MountEquiptment/MountEquipStrengthConfig");
        _ImportGameConfig<MountShopConfig>("Game/MountShopConfig");

        _ImportGameConfig<RoleConfig>("Game/Role/RoleConfig");
        _ImportGameConfig<RoleAttributeConfig>("Game/Role/RoleAttributeConfig");
        _ImportGameConfig<RoleStageConfig>("Game/Role/RoleStageConfig");
        _ImportGameConfig<SoldierConfig>("Game/Role/SoldierConfig");
        _ImportGameConfig<RoleExpConfig>("Game/Role/RoleExpConfig");

        _ImportGameConfig<MountConfig>("Game/Mount/MountConfig");
        _ImportGameConfig<MountExpConfig>("Game/Mount/MountExpConfig");
        _ImportGameConfig<MountSkillConfig>("Game/MountSkill/MountSkillConfig");

        _ImportGameConfig<LevelConfig>("Game/Level/LevelConfig");
        _ImportGameConfig<WillChallengeConfig>("Game/WillChallengeConfig");
        _ImportGameConfig<ChapterConfig>("Game/Level/ChapterConfig");
        _ImportGameConfig<ChapterStarAwardsConfig>("Game/Level/ChapterStarAwardsConfig");

        _ImportGameConfig<AwardConfig>("Game/AwardConfig");
        _ImportGameConfig<RandomNameConfig>("Game/RandomNameConfig");
        _ImportGameConfig<RandomSociatyNameConfig>("Game/RandomSociatyNameConfig");


        _ImportGameConfig<CrossBattleCollectConfig>("Game/Map/CrossBattleCollectConfig");
        _ImportGameConfig<MapAreaTownConfig>("Game/Map/MapAreaTownConfig");
        _ImportGameConfig<MapAreaConfig>("Game/Map/MapAreaConfig");
        _ImportGameConfig<MapTownEquipConfig>("Game/Map/MapTownEquipConfig");
        _ImportGameConfig<MapTownOpenFightTimeConfig>("Game/Map/MapTownOpenFightTimeConfig");

        _ImportGameConfig<WarehouseConfig>("Game/WarehouseConfig");
        _ImportGameConfig<WorshipConfig>("Game/WorshipConfig");

        _ImportGameConfig<TechnologyConfig>("Game/TechnologyConfig");
        _ImportGameConfig<StrategyConfig>("Game/StrategyConfig");
        _ImportGameConfig<StrategyTextConfig>("Game/StrategyTextConfig");
        _ImportGameConfig<ArmamentConfig>("Game/ArmamentConfig");
        _ImportGameConfig<CityDefenceConfig>("Game/CityDefenceConfig");

        _ImportGameConfig<SkillConfig>("Game/Skill/SkillConfig");

        _ImportGameConfig<HelpConfig>("Game/HelpConfig");
        _ImportGameConfig<HelpItemConfig>("Game/HelpItemConfig");
        _ImportGameConfig<TaskSystemConfig>("Game/TaskSystemConfig");
        _ImportGameConfig<TaskAwardBoxConfig>("Game/TaskAwardBoxConfig");

        _ImportGameConfig<BarracksConfig>("Game/BarracksConfig");
        _ImportGameConfig<InvalidesConfig>("Game/InvalidesConfig");

        _ImportGameConfig<FetterConfig>("Game/Role/FetterConfig");
        _ImportGameConfig<FetterItemConfig>("Game/Role/FetterItemConfig");
        _ImportGameConfig<TimeResChangeConfig>("Game/TimeResChangeConfig");

        _ImportGameConfig<ShopGoodsConfig>("Game/ShopGoodsConfig");
        _ImportGameConfig<ShopConfig>("Game/ShopConfig");
        _ImportGameConfig<VipConfig>("Game/VipConfig");
        _ImportGameConfig<AgreeMentConfig>("Game/Agreement");

        _ImportGameConfig<RiseStageConfig>("Game/Role/RiseStageConfig");
        _ImportGameConfig<RiseStarConfig>("Game/Role/RiseStarConfig");
        _ImportGameConfig<CompoundConfig>("Game/CompoundConfig");
        _ImportGameConfig<RiseStageCellConfig>("Game/Role/RiseStageCellConfig");

        _ImportGameConfig<FormationConfig>("Game/FormationConfig");

        _ImportGameConfig<MailSourceConfig>("Game/MailSourceConfig");

        _ImportGameConfig<OfficialConfig>("Game/OfficialConfig");
        _ImportGameConfig<WisdomConfig>("Game/WisdomConfig");
        _ImportGameConfig<AddAttrConfig>("Game/AddAttrConfig");
        _ImportGameConfig<LoadingTipConfig>("Game/LoadingTipConfig");


        _ImportGameConfig<MapMonsterConfig>("Game/Map/MapMonsterConfig");
        _ImportGameConfig<MapResourseConfig>("Game/Map/MapResourseConfig");
        _ImportGameConfig<MapRoleStationConfig>("Game/Map/MapRoleStationConfig");

        _ImportGameConfig<SociatySystemConfig>("Game/SociatySystem/SociatySystemConfig");
        _ImportGameConfig<SociatySystemTecConfig>("Game/SociatySystem/SociatySystemTecConfig");
        _ImportGameConfig<SociatySystemIconConfig>("Game/SociatySystem/SociatySystemIconConfig");
        _ImportGameConfig<SociatySystemIconButtomConfig>("Game/SociatySystem/SociatySystemIconButtomConfig");
        _ImportGameConfig<SociatySystemIconFigureConfig>("Game/SociatySystem/SociatySystemIconFigureConfig");
        _ImportGameConfig<SociatyChapterConfig>("Game/SociatySystem/SociatyChapterConfig");
        _ImportGameConfig<SociatyLevelProgressConfig>("Game/SociatySystem/SociatyLevelProgressConfig");
        _ImportGameConfig<SociatyLevelDescConfig>("Game/SociatySystem/SociatyLevelDescConfig");

        _ImportGameConfig<SociatySystemInfoHelpConfig>("Game/SociatySystem/SociatySystemInfoHelpConfig");
        _ImportGameConfig<SociatySystemMemberHelpConfig>("Game/SociatySystem/SociatySystemMemberHelpConfig");
        _ImportGameConfig<SociatySystemContributeConfig>("Game/SociatySystem/SociatySystemContributeConfig");
        _ImportGameConfig<SociatySystemDonateConfig>("Game/SociatySystem/SociatySystemDonateConfig");
        _ImportGameConfig<SociatySystemPositionConfig>("Game/SociatySystem/SociatySystemPositionConfig");


        _ImportGameConfig<NpcConfig>("Game/NpcConfig");
        _ImportGameConfig<SignInConfig>("Game/SignInConfig");

        _ImportGameConfig<GrowUpFundsConfig>("Game/GrowUpFundsConfig");
        _ImportGameConfig<GrowUpFundsPurchaseConfig>("Game/GrowUpFundsPurchaseConfig");

        _ImportGameConfig<ActivityConfig>("Game/Activity/ActivityConfig");
        // These two use _ImportConfig, so their text fields get no "@" language substitution.
        _ImportConfig<FirstWeekActivityConfig>("Game/Activity/FirstWeekActivityConfig");
        _ImportConfig<RewardTroopsActivityConfig>("Game/Activity/RewardTroopsActivityConfig");

        _ImportGameConfig<GameStorySoloConfig>("Game/GameStory/GameStorySoloConfig");
        _ImportGameConfig<GameStoryConfig>("Game/GameStory/GameStoryConfig");
        _ImportGameConfig<GameStoryItemConfig>("Game/GameStory/GameStoryItemConfig");

        _ImportGameConfig<FlourishConfig>("Game/FlourishConfig");
        _ImportGameConfig<BuffConfig>("Game/BuffConfig");
        _ImportGameConfig<BuffFloatingUIConfig>("Game/BuffFloatingUIConfig");
        _ImportGameConfig<SeasonConfig>("Game/SeasonConfig");

        _ImportGameConfig<GuideConfig>("Game/GuideConfig");
        _ImportGameConfig<AttrTranslateConfig>("Game/AttrTranslateConfig");
        _ImportGameConfig<ChatConfig>("Game/ChatConfig");

        _ImportGameConfig<RechargeConfig>("Game/Recharge/RechargeConfig");
        _ImportGameConfig<RechargeSpecialConfig>("Game/Recharge/RechargeSpecialConfig");
        _ImportGameConfig<RedPackConfig>("Game/RedPackConfig");
        _ImportGameConfig<MonthCardConfig>("Game/Recharge/MonthCardConfig");
        _ImportGameConfig<RechargeAwardConfig>("Game/Recharge/RechargeAwardConfig");
        _ImportGameConfig<MintageConfig>("Game/MintageConfig");

        _ImportGameConfig<OnlineGiftConfig>("Game/OnlineGiftConfig");
        _ImportGameConfig<LordMansionConfig>("Game/LordMansionConfig");
        _ImportGameConfig<ExploreEventConfig>("Game/Map/ExploreEventConfig");
        _ImportGameConfig<ExploreTypeConfig>("Game/Map/ExploreTypeConfig");
        _ImportGameConfig<MapTownLvConfig>("Game/Map/MapTownLvConfig");
        _ImportGameConfig<MapTownTechConfig>("Game/Map/MapTownTechConfig");

        _ImportGameConfig<HeroCollectConfig>("Game/HeroCollectConfig");

        _ImportGameConfig<BuildingsInfoForLvConfig>("Game/BuildingsInfoForLvConfig");

        _ImportGameConfig<RebirthConfig>("Game/RebirthConfig");

        _ImportGameConfig<DuelSceneAudioConfig>("Game/Duel/DuelSceneAudioConfig");
        _ImportGameConfig<DuelShowAudioConfig>("Game/Duel/DuelShowAudioConfig");
        _ImportGameConfig<DuelWeaponCrashAudioConfig>("Game/Duel/DuelWeaponCrashAudioConfig");

        _ImportGameConfig<ShareAwardConfig>("Game/Share/ShareAwardConfig");
        _ImportGameConfig<ShareUrlConfig>("Game/Share/ShareUrlConfig");
        _ImportGameConfig<ResSkinConfig>("Game/ResSkinConfig");
        _ImportGameConfig<WeaponConfig>("Game/WeaponConfig");
        _ImportGameConfig<WeaponFactoryConfig>("Game/WeaponFactoryConfig");
        _ImportGameConfig<MapFloatingUIConfig>("Game/Map/MapFloatingUIConfig");
        _ImportGameConfig<SociatyBuildingUnlockConfig>("Game/Map/SociatyBuildingUnlockConfig");

        _ImportGameConfig<ImperialCapitalShopConfig>("Game/ImperialCapital/ImperialCapitalShopConfig");
        _ImportGameConfig<MyseriousShopConfig>("Game/MyseriousShopConfig");
        _ImportGameConfig<ImperialCapitalConfig>("Game/ImperialCapital/ImperialCapitalConfig");
        _ImportGameConfig<DayAndNightConfig>("Game/DayAndNightConfig");
        _ImportGameConfig<ArHeroConfig>("Game/ArHeroConfig");
        _ImportGameConfig<MapTownCycleConfig>("Game/Map/MapTownCycleConfig");
        _ImportGameConfig<MapPlayerCityConfig>("Game/Map/MapPlayerCityConfig");
        _ImportGameConfig<MapArmyConfig>("Game/Map/MapArmyConfig");
        _ImportGameConfig<MapSpawnPointConfig>("Game/Map/MapSpawnPointConfig");
        _ImportGameConfig<TownBuildingUnlockConfig>("Game/Map/TownBuildingUnlockConfig");

        _ImportGameConfig<CrossBattleRoundPerosonalRankAwardConfig>("Game/CrossBattle/CrossBattleRoundPerosonalRankAwardConfig");
        _ImportGameConfig<CrossBattleRoundPersonalScoreAwrdConfig>("Game/CrossBattle/CrossBattleRoundPersonalScoreAwrdConfig");
        _ImportGameConfig<CrossBattleRoundUnionRankAwardConfig>("Game/CrossBattle/CrossBattleRoundUnionRankAwardConfig");
        _ImportGameConfig<CrossBattleSeasonPersonalRankAwardConfig>("Game/CrossBattle/CrossBattleSeasonPersonalRankAwardConfig");
        _ImportGameConfig<CrossBattleSeasonUnionRankAwardConfig>("Game/CrossBattle/CrossBattleSeasonUnionRankAwardConfig");

        // The four Monarch tables are loaded one after another: each load is requested only after
        // the previous one has been imported, and MonarchModel.Init runs after the last. A failure
        // at any step stops the chain, and Init is never called.
        _ImportGameConfig<ImperialEdictConfig>("Game/Monarch/ImperialEdictConfig", call:()=>
        {
            _ImportGameConfig<ChamberlainConfig>("Game/Monarch/ChamberlainConfig", call: () =>
            {
                _ImportGameConfig<MonarchConfig>("Game/Monarch/MonarchConfig", call: () =>
                {
                    _ImportGameConfig<NationalPolicyConfig>("Game/Monarch/NationalPolicyConfig", call: () =>
                    {
                        MonarchModel.Instance.Init();
                    });
                });
            });
        });

        _ImportGameConfig<MapBuildingConfig>("Game/Map/MapBuildingConfig");

        _ImportGameConfig<TempServerConfig>("Game/TempServerConfig");
    }

    #endregion

    //载入地图数据
    public void importMapAreaData(CallBack call)
    {
        // Loads the raw map area bytes. While the player is on a cross-battle server, the "_cb1"
        // variant of the file is used.
        string url = "tilesViewRes/TileDataArea";

        if (CrossBattleModel.Inst.IsInServer)
        {
            url += "_cb1";
        }

        // Goes through LoadTextAsset, so call is never invoked if the asset fails to load or this
        // object is destroyed first.
        LoadTextAsset(url, (obj) =>
        {
            // Stores the raw bytes, not the text, on MapModel before calling back.
            MapModel.Inst.AreaData = obj.bytes;
            if (call != null)
                call();
        });
    }

    #region Manager

    /// <summary>
    /// ConnectManager is initialised before GlobalNet; Init then registers on ConnectManager's
    /// events.
    /// </summary>
    private void InitNet()
    {
        ConnectManager.manager().init();
        GlobalNet.init();
    }

    /// <summary>
    /// Cached by InitAudio; JustLoadBGMusicWithConfigID relies on it being set.
    /// </summary>
    AudioManager mAudioManager;

    //初始化声音
    private void InitAudio()
    {
        mAudioManager = YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>();

        // A stored 0 mutes the channel; any other stored value sets full volume 1, so volume is
        // effectively on or off.
        if (PlayerPrefsManager.Instance.GetMusic() == 0)
        {
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = 0;
        }
        else
        {
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = 1;
        }


        if (PlayerPrefsManager.Instance.GetSound() == 0)
        {
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = 0;
        }
        else
        {
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = 1;
        }
    }

    /// <summary>
    /// A stored Normal is treated as "not yet decided", so detection runs again on every launch
    /// until a different value is stored. Any other stored value is applied as it is.
    /// </summary>
    private void InitPicQuality()
    {
        // 画质设置;
        PicQuality picQuality = PlayerPrefsManager.Instance.GetPicQuality();
        if (picQuality == PicQuality.Normal)
        {
            // 先根据硬件设置，若是硬件默认，则再根据平台进行区分;
            // 第一次进入游戏时，若是IOS平台，则默认设置为高画质
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                // 因IOS版本再低端，画质均比较出众，故直接设置为高画质;
                PlayerPrefsManager.Instance.SetPicQuality(PicQuality.Better);
                PlayerModel.Inst.SetPicQuality(PicQuality.Better);
            }
            else
            {
                // Non-iOS screens narrower than 1920 pixels stay at Normal without asking the SDK.
                if (Screen.width < 1920)
                {
                    // 设置为一般画质（压帧，图片大小等限制）
                    PlayerPrefsManager.Instance.SetPicQuality(PicQuality.Normal);
                    PlayerModel.Inst.SetPicQuality(PicQuality.Normal);
                }
                else
                {
                    // The listener is added before the request is sent, so the SDK reply is
                    // handled by OnReceiveSDKMemory, which sets the final quality.
                    Inst.GlobalEvent.AddEvent(eSDKEvent.GetMemory, OnReceiveSDKMemory);
                    SDKHandler.inst.SendSDKMsg("getMemory");
                }
            }
        }
        else
        {
            PlayerModel.Inst.SetPicQuality(picQuality);
        }
    }
    /// <summary>
    /// 接受SDK通信机器内存
    /// </summary>
    /// <param name="_Args">参数</param>
    private void OnReceiveSDKMemory(params object[] _Args)
    {
        // Both arguments are parsed with int.Parse, so a non-numeric reply throws. The choice uses
        // only the first argument: below 1800 gives Normal (for example "1500"), and 1800 or more
        // gives Better.
        int os = int.Parse(_Args[0].ToString());
        int memory = int.Parse(_Args[1].ToString());
        if (os < 1800)
        {
            // 设置为一般画质（压帧，图片大小等限制）
            PlayerPrefsManager.Instance.SetPicQuality(PicQuality.Normal);
            PlayerModel.Inst.SetPicQuality(PicQuality.Normal);
        }
        else
        {
            // 设置为高画质
            PlayerPrefsManager.Instance.SetPicQuality(PicQuality.Better);
            PlayerModel.Inst.SetPicQuality(PicQuality.Better);
        }
    }
    //加载背景音乐
    public void JustLoadBGMusicWithConfigID(long _ID)
    {
        // Reads the audio config by id. An empty or null path returns silently; otherwise the
        // music is loaded through the manager cached by InitAudio.
        AudioConfig config = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(_ID);
        string audioPath = config.path;
        if (string.IsNullOrEmpty(audioPath))
        {
            return;
        }
        mAudioManager.JustLoadMusic(audioPath);
    }
    #endregion

    /// <summary>
    /// Set in setupSatge; a non-null value is what turns on the stage tick in Update.
    /// </summary>
    StageManager stageMgr;
    /// <summary>
    /// The StageManager fetched through GetManager, looked up once in Update and reused.
    /// </summary>
    StageManager m_StageManager;
    /// <summary>
    /// Cached Launcher component, read by reflection in editor builds only.
    /// </summary>
    Component m_Component;
    /// <summary>
    /// Each frame: base update, then the game, then the stage manager. After that come the
    /// editor-only network drop toggles, the Escape key and the editor F1 logout.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (Game != null)
            Game.Update();

        if (stageMgr != null)
        {
            // The stage manager is looked up once and then reused.
            if (m_StageManager == null)
            {
                m_StageManager = GetManager<StageManager>();
            }
            m_StageManager.Update();
        }
        // In the editor, copies the Launcher's public IsDropRecv and IsDropSend fields into
        // GameNetBase each frame. This needs a GameObject named "Launcher" with a Launcher
        // component in the scene.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (null == m_Component)
            {
                m_Component = GameObject.Find("Launcher").GetComponent("Launcher");
            }
            GameNetBase.isDropRecv = (bool)AorRefExtends.ref_GetField_Inst_Public(m_Component, "IsDropRecv");
            GameNetBase.isDropSend = (bool)AorRefExtends.ref_GetField_Inst_Public(m_Component, "IsDropSend");
        }

        //返回键
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // OnEscClicked is always dispatched. If the exit popup is flagged open it is also
            // closed and the frame returns early, skipping the F1 check. The flag itself stays set
            // until ShowQuitApplication finds the window gone.
            Inst.GlobalEvent.DispatchEvent(eName.OnEscClicked);
            if (isShowExitAlert)
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopWindow);
                ShowWindowManager.Instance.OnOpen = false;
                return;
            }
        }

        //强制退出登录
        if (Application.isEditor && Input.GetKeyUp(KeyCode.F1))
        {
            // F1 in the editor forces a logout unless the login page is already showing.
            if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_LoginPage))
            {
                ReleaseGame();
            }
        }
    }

    /// <summary>
    /// Runs the base release, then clears all session data and opens the login page unless it
    /// already exists. Any exception is shown in a popup and logged, which also stops the remaining
    /// disposals in ReleaseData.
    /// </summary>
    public override void ReleaseGame()
    {
        base.ReleaseGame();
        try
        {
            ReleaseData();
            if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_LoginPage))
            {
                Game.CreateRootView("TS_LoginPage", false);
            }
        }
        catch (Exception e)
        {
            PopViewManager.Instance.ShowPopView("Logout Error, \n " + e.Message);
            Log.Error(e.StackTrace);
        }
    }

    /// <summary>
    /// The logout event goes first, while models still hold their data. Then the network is torn
    /// down, time scale is reset to 1, and timers and every session model are disposed.
    /// Game.OnDispose and the OnReleaseGame event follow, and finally battle, audio and window
    /// state are rebuilt for the next login.
    /// </summary>
    public void ReleaseData()
    {
        Inst.GlobalEvent.DispatchEvent(eNameUI.OnUserLoginOut);
        // Network state is cleared before the models, so no further server messages update them
        // during disposal.
        GameNetBase.Dispose();
        GameNetBase.isCounectEd = false;
        GameNetBase.isLogin = false;
        GlobalNet.clear();
        // Restores normal speed in case a battle or other view changed it.
        Time.timeScale = 1;
        TimerManager.Dispose();

        MSGQuequeManager.Inst.Dispose();
        EffectPositionModel.Inst.Dispose();
        SpecialWindowModel.Inst.Dispose();

        ArmamentModel.Instance.Dispose();
        CityDefenceModel.Instance.Dispose();
        LevelModel.Instance.Dispose();
        OfficialModel.Instance.Dispose();
        StrategyModel.Instance.Dispose();
        TechnologyModel.Instance.Dispose();
        WisdomModel.Instance.Dispose();

        BagManager.Inst.Dispose();
        TaskSystemModel.Inst.Dispose();
        BuildingManager.Inst.Dispose();

        RankModel.Inst.Dispose();

        BuffModel.Instance.Dispose();

        ChatModel.Instance.Dispose();
        FormationManager.Instance.Dispose();
        MailModel.Instance.Dispose();
        SociatyLevelModel.Instance.Dispose();
        SociatySystemModel.Inst.Dispose();
        BarracksModel.Inst.Dispose();
        FlourishModel.Instance.Dispose();
        HeroEquipModel.Inst.Dispose();
        InvalidesModel.Inst.Dispose();
        MapModel.Inst.Dispose();
        SystemInfoModel.Instance.Dispose();
        UserIconModel.Instance.Dispose();
        WarehouseModel.Inst.Dispose();
        ShopModel.Instance.Dispose();
        SeasonModel.Instance.Dispose();
        CityEarlyWarningModel.Inst.Dispose();
        LoginModel.Inst.Dispose();
        VIPModel.Inst.Dispose();
        RedPointModel.Instance.Dispose();
        CountryModel.Instance.Dispose();
        AddAttrModel.Instance.Dispose();
        MarqueeModel.Instance.Dispose();
        MainGameController.HasShowBeginAnimation = false;
        SociatySupportModel.Inst.Dispose();

        GameAudioManager.Inst.Dispose();

        GuideView.Inst.StopForce();

        // The nickname is cleared explicitly before PlayerModel is disposed.
        PlayerModel.Inst.Nickname = null;
        PlayerModel.Inst.Dispose();

        SignInModel.Instance.Dispose();

        RoleCreateModel.Instance.Dispose();
        RechargeModel.Instance.Dispose();
        MintageModel.Instance.Dispose();
        FirstWeekActivityModel.Inst.Dispose();
        OnlineGiftModel.Inst.Dispose();
        LordMansionModel.Instance.Dispose();
        ActivityModel.Inst.Dispose();
        MapResCheckModel.Inst.Dispose();
        MapRoleStationModel.Instance.Dispose();
        WineShopModel.Instance.Dispose();
        MapTownTaskModel.Inst.Dispose();
        CityFirstOccupyModel.Inst.Dispose();
        // 剧情战斗
        GameStoryManager.s_instanc.Dispose();
        NearMapInfoModel.Inst.Dispose();
        MapEffectManage.Inst.Dispose();
        FetterModel.Instance.Dispose();
        EquipmentModel.Instance.Dispose();//装备
        ResSkinModel.Inst.Dispose();

        MonarchModel.Instance.Dispose();
        LimitTimeGiftModel.Instance.Dispose();
        ImperialEdictModel.Inst.Dispose();
        FavoriteWindowModel.Inst.Dispose();
        PopViewManager.Instance.Dispose();
        MapTownModel.Inst.Dispose();

        WeaponModel.Inst.Dispose();

        MapBuildingModel.Inst.Dispose();

        ImperialCapitalModel.Instance.Dispose();

        CommonModel.Inst.OnDispose();

        SociatyAllyModel.Instance.Dispose();

        CrossBattleRankModel.Instance.Dispose();
        CrossBattleSeasonModel.Instance.Dispose();
        MapRoleBuildingModel.Inst.Dispose();

        MysteriousShopModel.Instance.Dispose();

        MapCrossServerSpyModel.Inst.Dispose();


        GameUtils.ClearEffect();

        // Game is disposed after all models; the Game object itself stays, so Update keeps ticking
        // it.
        Game.OnDispose();

        // Dispatched before GlobalEvent may be disposed below, so listeners still receive it.
        Inst.GlobalEvent.DispatchEvent(eName.OnReleaseGame);


        // The battle manager is cleared but kept active, along with the sprite manager, so the
        // next session starts with them enabled.
        var bm = YoukiaUnity.App.YKApplication.Instance.GetManager<BattleManager>();
        if (null != bm)
        {
            bm.Clear();
            bm.gameObject.SetActive(true);
            if (YKSpriteManager.Instance.gameObject != null)
            {
                YKSpriteManager.Instance.enabled = true;
                YKSpriteManager.Instance.gameObject.SetActive(true);
            }
        }

        // Global event listeners are dropped only when the login page is not already open.
        if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_LoginPage))
        {
            YKApplication.Instance.GlobalEvent.Dispose();
        }

        // Re-initialises the audio manager that was disposed above, so sound works on the login
        // page.
        GameAudioManager.Inst.Init();


        // Window state is reset last, disposing and re-initialising the window manager for the
        // next session.
        ShowWindowManager.Instance.Dispose();
        ShowWindowManager.Instance.Init();
    }

    /// <summary>
    /// Marks a reconnect in progress, closes every connection and opens one to either the
    /// cross-battle server or the normal server. It then logs in again and reports success or
    /// failure through callBack.
    /// </summary>
    public void ReConnect(CallBack<bool> callBack = null)
    {
        GameNetBase.isReCounecting = true;
        GameNetBase.isCounectEd = false;
        ConnectManager.manager().factory.closeAllConnects();
        string ip;
        int prot;
        if(CrossBattleModel.Inst.IsInServer)
        {
            ip = CrossBattleModel.Inst.Ip;
            prot = CrossBattleModel.Inst.Port;
        }
        else
        {
            ip = PlayerModel.Ip;
            prot = PlayerModel.Port;
        }
        ConnectManager.manager().factory.newConnect(ip, prot, new CallBackHandle(() =>
        {
            List<Connect> cons = ConnectManager.manager().factory.connectArray;
            // Takes a snapshot of the connection list, so the count check and the later conArr[0]
            // use the same set.
            Connect[] conArr = cons.ToArray();
            // Exactly one connection is expected: more than one closes them all and reports false,
            // and none reports false.
            if (conArr.Length > 1)
            {
                Log.Error("Too many connects." + conArr.Length);
                ConnectManager.manager().factory.closeAllConnects();
                if (callBack != null)
                    callBack(false);
                // On both failure paths isReCounecting stays true; only a successful login clears
                // it.
                return;
            }
            else if (conArr.Length == 0)
            {
                if (callBack != null)
                    callBack(false);
                return;
            }

            // The first DoLogin argument is true on this path, unlike a fresh login.
            GameNetBase.getNet<LoginNet>().DoLogin(true, (isNewPlayer, mergeChange, args, erlVer) =>
            {
                GameNetBase.isCounectEd = true;
                GameNetBase.isReCounecting = false;

                // The caller hears of success before the connection is re-registered with
                // DataAccess and before the time is adjusted.
                if (callBack != null)
                    callBack(true);

                // The single connection is treated as an ErlConnect for DataAccess.reaccess.
                ErlConnect connect = conArr[0] as ErlConnect;
                DataAccess.getInstance().reaccess(connect);

                ModifyTime();
            });
        }));
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitApplication()
    {
        // Does nothing during a guide. With the SDK active it asks the SDK to show its own exit
        // dialog; otherwise the in-game confirmation is used.
        if (GuideView.Inst.IsInGuide())
            return;

        if (IsSDK)
        {
            SDKHandler.inst.SendSDKMsg("showExit");
            return;
        }
        ShowQuitApplication();
    }
    /// <summary>
    /// 弹出退出提示框
    /// </summary>
    public void ShowQuitApplication()
    {
        // Clears a stale flag when the popup was closed some other way, so the next call opens a
        // fresh popup instead of closing nothing.
        if (isShowExitAlert && !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.PopWindow))
        {
            isShowExitAlert = false;
        }
        // A second call while the popup is open closes it instead, so the call toggles the dialog.
        if (isShowExitAlert)
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopWindow);
            ShowWindowManager.Instance.OnOpen = false;
            return;
        }

        isShowExitAlert = true;
        // Confirming clears the flag and exits through the SDK or Application.Quit; cancelling
        // only clears the flag.
        PopViewManager.Instance.ShowConfirmView(Lang.get("Common_exitGame"), "", "", (obj) =>
        {
            isShowExitAlert = false;

            if (IsSDK)
            {
                SDKHandler.inst.SendSDKMsg("exit");
            }
            else
            {
                Application.Quit();
            }

        }, null, (obj) =>
        {
            isShowExitAlert = false;
        }, null);
    }
}
