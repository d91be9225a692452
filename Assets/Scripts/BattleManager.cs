/*
 * Runs the visual side of a battle in Unity. It builds a logic battle and a second "mirror" battle
 * from the same BattleData, makes pooled role views as roles are added, drives the camera, and
 * passes pause, play, round, duel and end events on to views, audio and UI. CreateBattleManager
 * builds the object tree. CreateBattle wires the scene events and loads the scene; an
 * AsyncCombiner calls the finish callback once the creation handle, the scene handle and each
 * role-view handle are done. StartBattle then shows roles and starts both battles, and FixedUpdate
 * steps them while playing, unpaused and not ended. Chief views sit in _battleViews and troop
 * views from the mirror battle in _battleViewsMirror; each chief's controller links to its
 * AI-disabled mirror copy. Clear and ReStart hand views back to a per-id queue cache, and
 * AddBattleTimer drops callbacks once Battle has been replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity;
using YoukiaCore;
using System.IO;
using System.Text;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using BattleSystem;
using Demo;
using Demo.Role.View;
using YoukiaUnity.Scene;
using YoukiaUnity.Graphics;
using FrameWork;
using YoukiaUnity.Audio;
using YoukiaUnity.Misc;
using YoukiaUnity.GUI.AorUI;
using DG.Tweening;

public class BattleManager : MonoBehaviour
{



    /// <summary>
    /// Creates the manager object and three child containers. BattleViewCenter is the camera's
    /// parent and is moved by FixedUpdate. BattleRoles parents every role view. BattleCamera
    /// parents the formation camera points. CreateBattle and _onRoleAdd use these objects without
    /// null checks, so this must run first.
    /// </summary>
    public static BattleManager CreateBattleManager()
    {
        BattleManager battleManager = new GameObject("BattleManager").AddComponent<BattleManager>();
        battleManager.BattleViewCenter = new GameObject("BattleViewCenter");
        battleManager.BattleViewCenter.transform.SetParent(battleManager.transform);
        battleManager.BattleRolesRoot = new GameObject("BattleRoles");
        battleManager.BattleRolesRoot.transform.SetParent(battleManager.transform);
        battleManager.BattleCamera = new GameObject("BattleCamera");
        battleManager.BattleCamera.transform.SetParent(battleManager.transform);
        return battleManager;
    }
    /// <summary>
    /// Set from data.BattleId in CreateBattle and passed to the duel cinema audio preload.
    /// </summary>
    public int CurrentLevelSid { get { return m_currentLevelSid; } }
    /// <summary>
    /// External action commands taken from a finished live battle in ReStart. They are fed back
    /// into the rebuilt battle so a replay repeats the player's actions.
    /// </summary>
    private List<string> _cmds;
    /// <summary>
    /// Backing field of Pause. While it is true, FixedUpdate neither steps the battles nor moves
    /// the camera, and Update ignores the debug key.
    /// </summary>
    private bool _pause;

    public Camera GameCamera;
    /// <summary>
    /// One camera point per config entry, in config order. Index 0 is the opening view, and index n
    /// is where the camera flies when wave n starts, so there must be at least as many points as
    /// waves. Clear destroys and empties the list.
    /// </summary>
    public List<Transform> Formations = new List<Transform>();
    /// <summary>
    /// Called once the async combiner completes, through _onCreateFinish.
    /// </summary>
    private CallBack _finishCallBack;
    public ThreeKingdomsBattle Battle { get { return _battle; } }
    public bool IsBack { get { return _isBack; } }
    public bool IsEnd { get { return _isEnd; } }
    public bool IsPlaying { get { return _isPlaying; } }
    /// <summary>
    /// Collects handles for this creation pass, the scene load, every role view made in _onRoleAdd
    /// and the tutorial camera load. Its completion call runs _finishCallBack.
    /// </summary>
    private AsyncCombiner _asyncCombiner;
    private AsyncCombiner.AsyncHandle _sceneHandle;
    private ThreeKingdomsBattle _battle;
    /// <summary>
    /// Second battle built from the same data on its own scene, with both stratagem sets disabled.
    /// It holds the troop units spawned for each chief and the mirror copies of chiefs, whose AI
    /// _onRoleAdd turns off.
    /// </summary>
    private ThreeKingdomsBattle _battleMirror;
    /// <summary>
    /// Smoothed position of BattleViewCenter. FixedUpdate lerps it toward the centre of the live
    /// units' bounding box.
    /// </summary>
    private Vector3 _viewCenterPos;
    /// <summary>
    /// Camera field of view used while the battle state is Run; _fightFOV, 10 degrees wider, is
    /// used in every other state.
    /// </summary>
    private float _runFOV;
    private float _fightFOV;
    /// <summary>
    /// Views handed back by DisposeRoleView, queued by config id so CreateRoleView can reuse them
    /// instead of instantiating again.
    /// </summary>
    private Dictionary<long, Queue<RoleView>> _roleViewCache = new Dictionary<long, Queue<RoleView>>();
    /// <summary>
    /// Chief views keyed by role UUID. GetRoleView(BattleRole) indexes this dictionary directly, so
    /// an unknown UUID throws.
    /// </summary>
    private Dictionary<ulong, RoleView> _battleViews = new Dictionary<ulong, RoleView>();
    /// <summary>
    /// Every view whose role is not a Chief (the troop units of the mirror battle), keyed by UUID
    /// and read through GetXiaoBingView.
    /// </summary>
    private Dictionary<ulong, RoleView> _battleViewsMirror = new Dictionary<ulong, RoleView>();
    public YoukiaScene CurrentScene;
    public GameObject BattleViewCenter;
    public GameObject BattleRolesRoot;
    public GameObject BattleCamera;
    /// <summary>
    /// Taken from BulletView's static root the first time a bullet is shown. The Pause setter
    /// deactivates it while paused, ReStart empties its children, and Clear destroys it.
    /// </summary>
    public GameObject BulletRoot;
    /// <summary>
    /// UI effects and cinema objects spawned during the battle; Clear destroys every entry that is
    /// still alive.
    /// </summary>
    public List<GameObject> BattleEffectList = new List<GameObject>();
    /// <summary>
    /// Set by _onDuelStart: index 0 is the own-side duelist and index 1 the enemy.
    /// </summary>
    private BattleRole[] _duelPlayers;
    private bool _duelIsWin;
    /// <summary>
    /// ShakeCamera writes the shake settings, and _onBattleEnd sets the duration back to 0.
    /// </summary>
    private double _shakeDuration;
    private Vector2 _shakeAmplitude;
    private int _shakeInterval;
    private int _shakePass;


    private string _sceneBG;
    private bool _isPlaying;//战斗逻辑是否在运行
    private bool _isEnd;//外部调用结束后，战斗逻辑结束
    private bool _isDialogueStart;//是否开始对话,进入剧情对话，锁定摄像机和视野不在更新
    /// <summary>
    /// Camera local rotation saved by the first LookAtDialogueStart of a dialogue and restored by
    /// LookAtDialogueEnd.
    /// </summary>
    private Quaternion _cameraRotationCache;
    /// <summary>
    /// Chosen in _onBattleStart (PVP for Player battles, PVE otherwise) and played when the opening
    /// effect appears in _onGameStoryEnd.
    /// </summary>
    private string _BattleBGMPath;

    private int m_currentLevelSid;

    private bool _isBack;//战报回放
    public bool IsPass;//跳过战斗，扫荡
    /// <summary>
    /// Set by ReStart. When true, StartBattle and round starts add no shadows and the recorded
    /// commands are not replayed.
    /// </summary>
    private bool _isAgain;//再来一次

    /// <summary>
    /// Keeps the longer of the requested and the remaining duration, so a short shake during a long
    /// one does not cut it short. For example, 0.5 then 0.2 leaves 0.5. Amplitude and interval
    /// always take the latest call's values.
    /// </summary>
    public void ShakeCamera(double duration, Vector2 amplitude, int interval)
    {
        _shakeDuration = Math.Max(duration, _shakeDuration);
        _shakeAmplitude = amplitude;
        _shakeInterval = interval;
    }
    /// <summary>
    /// Forwards lum and time to the graphics manager's DarkOcclusion with the "effect" tag and a
    /// 0.2 fade.
    /// </summary>
    public void DarkOcclusion(float lum, float time, float fade = 0.2f)
    {
        YKApplication.Instance.GetManager<GraphicsManager>().DarkOcclusion(lum, time, "effect", 0.2f);
    }
    //进入剧情对话
    public void LookAtDialogueStart()
    {
        // The rotation is saved only when no dialogue is active, so repeated calls during one
        // dialogue keep the pre-dialogue rotation that LookAtDialogueEnd needs. The flag also
        // stops FixedUpdate from moving the view centre.
        if (!_isDialogueStart)
        {
            _cameraRotationCache = GameCamera.transform.localRotation;
        }
        _isDialogueStart = true;
    }
    public void LookAtDialogueChange(Demo.RoleView role, Action callBack = null, float time = 0.5f)
    {
        // Field of view in degrees, atan(130·tan 7° / d), where d is the camera-to-role distance.
        // At d = 130 it gives 7°, at d = 65 about 13.8°. A nearer role therefore gets a wider
        // angle, so the framed height around the role stays the same.
        var fov = Math.Atan2(130 * Math.Tan(7 * Math.PI / 180), Vector3.Distance(role.transform.position, GameCamera.transform.position)) * 180 / Math.PI;
        DOTween.To(() => { return GameCamera.fieldOfView; }, (float f) => { GameCamera.fieldOfView = f; }, (float)fov, time);
        // Turns the camera toward a point 2 units above the role's feet. OnUpdate sets the
        // dialogue flag again on every tween frame, so camera following stays off while the look
        // tween runs.
        GameCamera.transform.DOLookAt(role.transform.position + new UnityEngine.Vector3(0, 2f, 0), time).OnComplete(() =>
         {
             if (callBack != null)
             {
                 callBack();
             }
         }).OnUpdate(() =>
         {
             _isDialogueStart = true;
         });
    }
    /// <summary>
    /// Restores the saved rotation and tweens the field of view back to 30. The dialogue flag is
    /// forced on during the rotation tween and cleared only when it completes, so camera following
    /// resumes afterwards. The callback is tied to the FOV tween, not the rotation.
    /// </summary>
    public void LookAtDialogueEnd(float time = 0.1f, Action callBack = null)
    {
        GameCamera.transform.DOLocalRotateQuaternion(_cameraRotationCache, time).OnComplete(() =>
        {
            _isDialogueStart = false;
        }).OnUpdate(() =>
        {
            _isDialogueStart = true;
        });
        DOTween.To(() => { return GameCamera.fieldOfView; }, (float f) => { GameCamera.fieldOfView = f; }, 30, time).OnComplete(() =>
         {
             if (callBack != null)
             {
                 callBack();
             }
         });
    }
    /// <summary>
    /// Each point holds seven floats: world position x, y, z, then the rotation quaternion x, y, z,
    /// w. A shorter array throws. The new transform is a child of BattleCamera named by index.
    /// </summary>
    private Transform GetCameraPoint(float[] points, int index)
    {
        GameObject cameraObj = new GameObject("Camera" + index);
        cameraObj.transform.SetParent(BattleCamera.transform);
        Transform cameraTransform = cameraObj.transform;
        cameraTransform.position = new Vector3(points[0], points[1], points[2]);
        cameraTransform.rotation = new UnityEngine.Quaternion(points[3], points[4], points[5], points[6]);
        cameraTransform.localScale = new Vector3(1, 1, 1);
        return cameraTransform;
    }

    public void EnableGameCamera(bool OnOff)
    {
    }

    /// <summary>
    /// Order matters here. Each view created in _onRoleAdd looks up its chief's copy in the mirror
    /// scene, so the mirror battle is built before the real one. The role-add and related handlers
    /// are also registered before BattleAPI.Create so that roles added by the real battle get
    /// views.
    /// </summary>
    public void CreateBattle(BattleScene scene, BattleData data, CallBack finishCallBack)
    {
        _finishCallBack = finishCallBack;
        // The completion call is registered before any handle exists. The first handle is finished
        // only at the end of this method, after the scene load and the preloads have been issued.
        _asyncCombiner = new AsyncCombiner();
        _asyncCombiner.AddCompletionCall(_onCreateFinish);
        AsyncCombiner.AsyncHandle asyncHandle = _asyncCombiner.CreateAsyncHandle();
        m_currentLevelSid = data.BattleId;
        BattleConfig battleConfig = ConfigManager.Instance.GetConfigFromDic<BattleConfig>(m_currentLevelSid);
        //初始化镜头点位
        float[][] CameraPoints = battleConfig.BattlePoints.CameraPoints;
        // Formations[i] must line up with wave index i, which _onBattleRoundStart uses to pick the
        // camera target.
        for (int i = 0; i < CameraPoints.Length; i++)
        {
            Formations.Add(GetCameraPoint(CameraPoints[i], i));
        }
        BattleScene sceneMirror = new BattleScene(); //镜像场景  镜像战斗
        _battleMirror = (ThreeKingdomsBattle)BattleAPI.Create(sceneMirror, data);
        _battleMirror.ThirtySixStratagems.Enable = false;
        _battleMirror.ThirtySixStratagems2.Enable = false;

        scene.AddEvent(EBattleEvent.AddRole, _onRoleAdd);
        scene.AddEvent(EBattleEvent.BattleEnd, _onBattleEnd);
        scene.AddEvent(EBattleEvent.BattleRoundStart, _onBattleRoundStart);
        scene.AddEvent(EBulletEvent.BulletAdd, _onBulletAdd);
        scene.AddEvent(EBattleEvent.DuelStart, _onDuelStart);
        scene.AddEvent(EBattleEvent.BattleStart, _onBattleStart);

        // The mirror scene gets only the role-add and bullet-add handlers, so its round, start,
        // end and duel events drive nothing in this class.
        sceneMirror.AddEvent(EBattleEvent.AddRole, _onRoleAdd);
        sceneMirror.AddEvent(EBulletEvent.BulletAdd, _onBulletAdd);

        _battle = (ThreeKingdomsBattle)BattleAPI.Create(scene, data);
        bool isTutorial = _battle.BattleType == EBattleType.TUTORIAL;
        // A pending debug command set is fed straight in. Otherwise auto-fight is set: Level
        // battles use the saved last level-mode choice, tutorials start with it off, and every
        // other type starts with it on.
        if (SGGame.BattleDebugCmd != null)
        {
            // 好友切磋 调试 复兴功能特殊处理
            _battle.GetExternalAction(SGGame.BattleDebugCmd);
        }
        else
        {
            _battle.DoExternalAction(new AutoFightExternalAction(_battle.BattleType == EBattleType.Level ? PlayerPrefsManager.Instance.GetLevelModeLastTime() : !isTutorial));
        }

        // When this debug constant is true, _onBattleEnd writes the battle summary to a text file.
        _battle.IsRecordSettlement = BattleDefine.BATTLE_SUMMANY_DEBUG;

        BattleViewConfig battleViewConfig = ConfigManager.Instance.GetConfigFromDic<BattleViewConfig>(data.BattleId);
        // Starts at 20. Each Footman attacker sets it back to 20 and each Ordnance attacker sets
        // it to 25, so the last such attacker in the list decides. [Ordnance, Footman] gives 20;
        // [Footman, Ordnance] gives 25, and then a fight FOV of 35.
        _runFOV = 20;
        for (int i = 0; i < _battle.Attackers.Count; i++)
        {
            if (_battle.Attackers[i].Data.PosType == ERolePosType.Footman)
            {
                _runFOV = 20;
            }

            if (_battle.Attackers[i].Data.PosType == ERolePosType.Ordnance)
            {
                _runFOV = 25;
            }
        }

        _fightFOV = _runFOV + 10;

        _sceneHandle = _asyncCombiner.CreateAsyncHandle();
        //加载场景
        YKApplication.Instance.GetManager<SceneManager>().EnterScene(battleViewConfig.ScenePath, sc =>
        {
            CurrentScene = sc;
            if (!string.IsNullOrEmpty(battleViewConfig.Tablets))
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Scenes/paibian/prefab/" + battleViewConfig.Tablets, obj =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // Unity's overloaded equality makes this true once the component has been
                    // destroyed, for example when the manager is torn down during the load. The
                    // loaded object is then destroyed rather than left in the scene.
                    if (this == null)
                    {
                        Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                        return;
                    }
                    GameObject battleTablets = (obj as FrameWork.FResourceRefKeeper).gameObject;
                    battleTablets.transform.SetParent(CurrentScene.SceneRoot.transform.Find("static/paibian"));
                    battleTablets.transform.localPosition = Vector3.zero;
                    battleTablets.transform.localEulerAngles = Vector3.zero;
                });
            }
            InitBattleCamera();
            _sceneHandle.Finish();
        }, !isTutorial);

        // Plays the parade on every view created by the role-add events so far, including the
        // troop views from the mirror battle.
        foreach (var role in _battleViews.Values)
        {
            role.OnParade();
        }
        foreach (var role in _battleViewsMirror.Values)
        {
            role.OnParade();
        }

        _preLoad();
        // Resets per-battle flags so a manager used earlier starts in live mode, not replay, skip
        // or again.
        _isDialogueStart = false;
        _isBack = false;
        IsPass = false;
        _isEnd = false;
        _isAgain = false;
        asyncHandle.Finish();
        _preLoad();
    }
    /// <summary>
    /// Puts assets into the pool before the fight so their first use does not load on demand. It
    /// covers attack, super-skill and treasure assets for every attacker and every defender wave,
    /// both stratagem sets, troop behaviour 9001, shared hit and UI effects, and the tutorial
    /// cinema clip.
    /// </summary>
    private void _preLoad()
    {
        ResourcesManager resManager = YKApplication.Instance.GetManager<ResourcesManager>();
        for (int i = 0; i < _battle.Attackers.Count; i++)
        {
            // 缓存普攻动画和技能动画和宝物
            BattleBehavior battleBehavior = _battle.Attackers[i].BattleBehaviors[EBehaviorType.Attack] as BattleBehavior;
            // The as-cast gives null when the entry is another Behavior type, and such roles are
            // skipped.
            if (battleBehavior != default(BattleBehavior))
            {
                foreach (var path in battleBehavior.Config.Assets)
                {
                    resManager.PoolMg.CacheObjToPool(path);
                }
            }
            battleBehavior = _battle.Attackers[i].BattleBehaviors[EBehaviorType.SuperSkill] as BattleBehavior;
            if (battleBehavior != default(BattleBehavior))
            {
                foreach (var path in battleBehavior.Config.Assets)
                {
                    resManager.PoolMg.CacheObjToPool(path);
                }
            }

            if (_battle.Attackers[i].Data.Treasure != null)
            {
                var treasure = _battle.Attackers[i].Data.Treasure;
                foreach (var path in treasure.Assets)
                {
                    resManager.PoolMg.CacheObjToPool(path);
                }
            }
        }
        // Defensers is a list of waves, each a list of roles, so every wave is preloaded up front,
        // not only the first.
        for (int i = 0; i < _battle.Defensers.Count; i++)
        {
            for (int j = 0; j < _battle.Defensers[i].Count; j++)
            {
                BattleBehavior battleBehavior = _battle.Defensers[i][j].BattleBehaviors[EBehaviorType.Attack] as BattleBehavior;
                if (battleBehavior != default(BattleBehavior))
                {
                    foreach (var path in battleBehavior.Config.Assets)
                    {
                        resManager.PoolMg.CacheObjToPool(path);
                    }
                }
                battleBehavior = _battle.Defensers[i][j].BattleBehaviors[EBehaviorType.SuperSkill] as BattleBehavior;
                if (battleBehavior != default(BattleBehavior))
                {
                    foreach (var path in battleBehavior.Config.Assets)
                    {
                        resManager.PoolMg.CacheObjToPool(path);
                    }
                }

                if (_battle.Defensers[i][j].Data.Treasure != null)
                {
                    var treasure = _battle.Defensers[i][j].Data.Treasure;
                    foreach (var path in treasure.Assets)
                    {
                        resManager.PoolMg.CacheObjToPool(path);
                    }
                }
            }
        }

        // 三打  锦囊  
        for (int i = 0; i < _battle.ThirtySixStratagems.Infos.Length; i++)
        {
            BattleBehavior battleBehavior = _battle.ThirtySixStratagems.Infos[i].Behavior;
            if (battleBehavior!=default(BattleBehavior))
            {
                foreach (var path in battleBehavior.Config.Assets)
                {
                    resManager.PoolMg.CacheObjToPool(path);
                }
            }
        }
        for (int i = 0; i < _battle.ThirtySixStratagems2.Infos.Length; i++)
        {
            BattleBehavior battleBehavior = _battle.ThirtySixStratagems2.Infos[i].Behavior;
            if (battleBehavior != default(BattleBehavior))
            {
                foreach (var path in battleBehavior.Config.Assets)
                {
                    resManager.PoolMg.CacheObjToPool(path);
                }
            }
        }

        // 预加载 小兵行为 需要在加在特效前面 解决 向前冲 后出现特效的 问题
        var abConfig = ConfigManager.Instance.GetConfigFromDic<BattleBehaviorConfig>(9001);
        var bab = abConfig.GetObject();
        if (bab != default(BattleBehavior))
        {
            foreach (var path in bab.Config.Assets)
            {
                resManager.PoolMg.CacheObjToPool(path);
            }
        }
        //预加载小兵伤害特效
        resManager.PoolMg.CacheObjToPool("Effect/Role_effect/gongbing_effect/gongbing_attack3_1_bullet");
        resManager.PoolMg.CacheObjToPool("Effect/Role_effect/gongbing_effect/gongbing_attack_bullet");
        //缓存飘血
        resManager.PoolMg.CacheObjToPool("TSUprefabs/FloatingHPTip");
        HpTipView.GetNumberCache();

        //预加载开战特效
        resManager.PoolMg.CacheObjToPool("Effect/Ui_effect/kaizhan_effect/kaizhan_effect");
        resManager.PoolMg.CacheObjToPool("Effect/Ui_effect/Dantiao_effect/Dantiao_effect");
        if (Battle.BattleType == EBattleType.TUTORIAL)
        {
            resManager.PoolMg.CacheObjToPool("CinemaClips/fight$fight");
        }
    }
    /// <summary>
    /// Takes the graphics manager's current sub camera as GameCamera and centres the view on the
    /// first battlefield. A normal battle parents the camera to the view centre at Formations[0]. A
    /// tutorial attaches it to an animated guide camera, which plays at the first round start.
    /// </summary>
    private void InitBattleCamera()
    {
        // Returns when the battle is gone, for example when Clear ran before the scene finished
        // loading.
        if (Battle == default(ThreeKingdomsBattle)) return;

        GameCamera = YKApplication.Instance.GetManager<GraphicsManager>().CurrentSubCamera.GetComponent<Camera>();
        _viewCenterPos = Battle.Battlefields[0].ToVector3U(0);
        BattleViewCenter.transform.position = _viewCenterPos;
        if (_battle.BattleType != EBattleType.TUTORIAL)
        {
            GameCamera.transform.SetParent(BattleViewCenter.transform);
            GameCamera.transform.position = Formations[0].position;
            GameCamera.transform.rotation = Formations[0].rotation;
        }
        else
        {
            var cameraHandle = _asyncCombiner.CreateAsyncHandle();
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/GuideCamera/StartCamera/StartCamera2", (obj) =>
             {
                 if (obj == null)
                 {
                     return;
                 }
                 if (this == null)
                 {
                     Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                     return;
                 }
                 GameObject camera = (obj as FrameWork.FResourceRefKeeper).gameObject;
                 // Only the loaded object's transform and Animator are used; its own Camera stays
                 // off, and GameCamera, parented under it, follows its animation.
                 camera.GetComponent<Camera>().enabled = false;
                 GameCamera.transform.position = camera.transform.position;
                 GameCamera.transform.eulerAngles = camera.transform.eulerAngles;
                 GameCamera.transform.SetParent(camera.transform);
                 // Finishing this handle lets battle creation complete only after the guide camera
                 // is in place.
                 cameraHandle.Finish();
                 // Kept inactive until the first round starts, so its Animator does not run early.
                 camera.SetActive(false);
                 Battle.Scene.AddEvent(EBattleEvent.BattleRoundStart, (objs) =>
                 {
                     YKApplication.Instance.GlobalEvent.DispatchEvent(eName.HideBattleUI);
                     Pause = true;
                     camera.SetActive(true);
                     YKApplication.Instance.GetManager<AudioManager>().PlayMusic("Audio/Battle/PVE");
                     var cameraAnim = camera.GetComponent<Animator>();
                     // Waits for the animation length stored in the Animator's TotalTime float.
                     // The timer is dropped if the battle has been replaced in the meantime.
                     AddBattleTimer(cameraAnim.GetFloat("TotalTime"), () =>
                     {
                         GameCamera.transform.SetParent(BattleViewCenter.transform);
                         Destroy(camera);
                         // After the guide camera, the opening sequence continues through the
                         // GameStoryEnd event rather than a direct call.
                         YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, _onGameStoryEnd, true);
                     });
                 }, true);

             });
        }

        GameCamera.fieldOfView = _runFOV;
    }

    /// <summary>
    /// Returns null and logs when there is no view config for sid. Otherwise it reuses a cached
    /// view for that sid when one exists, or creates a new one by modelType. A reused view is
    /// returned without calling finishCallBack; a new view passes the callback to its Create
    /// method.
    /// </summary>
    public RoleView CreateRoleView(long sid, int camp, CallBack finishCallBack = null)
    {
        RoleViewConfig roleViewConfig = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(sid);
        if (roleViewConfig == default(RoleViewConfig))
        {
            YoukiaCore.Log.Error("Can not find the RoleViewConfig with sid : " + sid);
            return null;
        }

        Queue<RoleView> roleViewCache;
        if (!_roleViewCache.TryGetValue(sid, out roleViewCache))
        {
            roleViewCache = new Queue<RoleView>();
            _roleViewCache[sid] = roleViewCache;
        }
        RoleView roleView;
        if (roleViewCache.Count > 0)
        {
            // Views for this sid are cast to OrdnanceView and picked by camp. For a queue [camp 1,
            // camp 0] asked for camp 0, the first is dequeued, does not match and is re-queued;
            // the second matches and is returned, leaving [camp 1]. If none matches, one full pass
            // restores the order and a new view is made.
            if (sid == 23301)
            {
                for (int n = roleViewCache.Count; n > 0; n--)
                {
                    roleView = roleViewCache.Dequeue();
                    //检查选择对了阵营
                    if (((OrdnanceView)roleView).Camp == camp)
                    {
                        ((OrdnanceView)roleView).SetComplete(true);
                        return roleView;
                    }
                    roleViewCache.Enqueue(roleView);
                }
            }
            else
            {
                // Other cached views are taken in FIFO order and fitted to the new use: sprite and
                // fortress views get the new camp, fortress status goes back to 0, and ordnance
                // views are marked complete.
                roleView = roleViewCache.Dequeue();
                if (roleView is AnimSpriteView)
                {
                    ((AnimSpriteView)roleView).Camp = camp;
                }
                if (roleView is FortressView)
                {
                    ((FortressView)roleView).Camp = camp;
                    ((FortressView)roleView).SetStatus(0);
                }
                if (roleView is OrdnanceView)
                {
                    ((OrdnanceView)roleView).SetComplete(true);
                }

                return roleView;
            }
        }
        MountViewConfig mountViewConfig = ConfigManager.Instance.GetConfigFromDic<MountViewConfig>(roleViewConfig.mountId);
        // modelType 0 is a mounted chief model, 1 an animated sprite, 2 ordnance and 3 a fortress.
        // Fortress Create takes no callback, so the callback runs at once. Any other value gives a
        // plain model.
        switch (roleViewConfig.modelType)
        {
            case 0:
                {
                    var modelView = ModelChiefView.Create(roleViewConfig.name, roleViewConfig, mountViewConfig, finishCallBack);
                    modelView.ChiefType = roleViewConfig.chiefType;
                    roleView = modelView;
                }
                break;
            case 1:
                {
                    roleView = AnimSpriteView.Create(roleViewConfig.name, roleViewConfig, camp, finishCallBack);
                }
                break;
            case 2:
                {
                    roleView = OrdnanceView.Create(roleViewConfig.name, roleViewConfig, camp, finishCallBack);
                }
                break;
            case 3:
                {
                    roleView = FortressView.Create(roleViewConfig.name, roleViewConfig, camp);
                    if (finishCallBack != null)
                    {
                        finishCallBack();
                    }
                }
                break;
            default:
                {
                    roleView = ModelView.Create(roleViewConfig.name, roleViewConfig, finishCallBack);
                }
                break;
        }

        return roleView;
    }
    /// <summary>
    /// Ignores null. Otherwise disables the view's controllers and queues it under its config id
    /// for reuse; the GameObject is left alive.
    /// </summary>
    private void DisposeRoleView(RoleView view)
    {
        if (view == default(RoleView))
        {
            return;
        }
        Queue<RoleView> roleViewCache;
        if (!_roleViewCache.TryGetValue(view.Config.id, out roleViewCache))
        {
            roleViewCache = new Queue<RoleView>();
            _roleViewCache[view.Config.id] = roleViewCache;
        }
        view.SetControllerDisable();
        roleViewCache.Enqueue(view);
    }

    /// <summary>
    /// Hands every live view back to the cache, then destroys every cached object, so no view
    /// survives. It then destroys the formation points, effects, bullet root, game camera and any
    /// EffectManager object, clears and pauses audio, removes the scene and drops the debug
    /// commands.
    /// </summary>
    public void Clear()
    {
        foreach (var pair in _battleViewsMirror)
        {
            DisposeRoleView(pair.Value);
        }
        foreach (var pair in _battleViews)
        {
            DisposeRoleView(pair.Value);
        }

        foreach (var pair in _roleViewCache)
        {
            while (pair.Value.Count > 0)
            {
                Destroy(pair.Value.Dequeue().gameObject);
            }
        }

        // With _battle null, FixedUpdate and Update stop, InitBattleCamera and the behaviour
        // helpers return early, and pending AddBattleTimer callbacks are skipped.
        _battle = null;
        _battleMirror = null;
        for (int i = 0; i < Formations.Count; i++)
        {
            Destroy(Formations[i].gameObject);
        }
        Formations.Clear();
        _roleViewCache.Clear();
        _battleViewsMirror.Clear();
        _battleViews.Clear();
        for (int i = 0; i < BattleEffectList.Count; i++)
        {
            if (BattleEffectList[i] != null)
            {
                Destroy(BattleEffectList[i]);
            }
        }
        BattleEffectList.Clear();

        if (BulletRoot != null) { Destroy(BulletRoot); BulletRoot = null; }
        if (GameCamera != null) { Destroy(GameCamera.gameObject); GameCamera = null; }

        GameObject effMgr = GameObject.Find("EffectManager");
        if (effMgr != null)
        {
            Destroy(effMgr);
        }
        YKApplication.Instance.GetManager<AudioManager>().ClearSoundSourceCache();
        YKApplication.Instance.GetManager<AudioManager>().PauseAllSound();
        YKApplication.Instance.GetManager<AudioManager>().ClearAllSound();
        YKApplication.Instance.GetManager<SceneManager>().RemoveScene(CurrentScene);
        SGGame.BattleDebugCmd = null;
    }
    /// <summary>
    /// Shows attackers and the first defender wave, adding shadows only on a first live play. Later
    /// defender waves and their mirror troops are hidden until _onBattleRoundStart reveals them.
    /// Both battles are then started.
    /// </summary>
    public void StartBattle()
    {
        for (int i = 0; i < Battle.Attackers.Count; i++)
        {
            var roleView = GetRoleView(Battle.Attackers[i]);
            if (!IsBack && !_isAgain && roleView is ModelView)
                (roleView as ModelView).AddShadow();
            roleView.SetVisible(true);
        }
        for (int i = 0; i < Battle.Defensers[0].Count; i++)
        {
            var roleView = GetRoleView(Battle.Defensers[0][i]);
            if (!IsBack && !_isAgain && roleView is ModelView)
                (roleView as ModelView).AddShadow();
            roleView.SetVisible(true);
        }
        if (Battle.Defensers.Count > 1)
        {
            for (int i = 1; i < Battle.Defensers.Count; i++)
            {
                for (int j = 0; j < Battle.Defensers[i].Count; j++)
                {
                    var roleView = GetRoleView(Battle.Defensers[i][j]);
                    roleView.SetVisible(false);
                }
            }
            // Only Troop-type mirror roles are looked up, since the mirror view table is read by
            // direct index.
            for (int i = 1; i < _battleMirror.Defensers.Count; i++)
            {
                for (int j = 0; j < _battleMirror.Defensers[i].Count; j++)
                {

                    if (_battleMirror.Defensers[i][j].Data.BattleRoleType == EBattleRoleType.Troop)
                    {

                        var roleView = GetXiaoBingView(_battleMirror.Defensers[i][j]);
                        roleView.SetVisible(false);
                    }
                }
            }
        }
        Battle.Start();
        _battleMirror.Start();
    }
    /// <summary>
    /// Rebuilds both battles from data, either as a replay of the recorded commands (isAgain false)
    /// or as a fresh live run (isAgain true). Old views go back to the cache and are reused by the
    /// role-add handlers during the rebuild. The camera goes back to Formations[0], using the
    /// points built in CreateBattle.
    /// </summary>
    public void ReStart(BattleData data, bool isAgain = false, Action callback = null)
    {
        StopAllCoroutines();
        _isAgain = isAgain;
        //清理model
        foreach (var pair in _battleViewsMirror)
        {
            DisposeRoleView(pair.Value);
        }
        foreach (var pair in _battleViews)
        {
            DisposeRoleView(pair.Value);
        }
        // Every cached view, including views left over from earlier battles, is reactivated, and
        // sprite views get SetFade(true), before CreateRoleView hands them out again.
        foreach (var pair in _roleViewCache)
        {
            if (pair.Value.Count > 0)
            {
                foreach (var item in pair.Value)
                {
                    item.gameObject.SetActive(true);
                    if (item is AnimSpriteView)
                    {
                        ((AnimSpriteView)item).SetFade(true);
                    }
                }
            }
        }
        //如果是战报播放,操作数据继续沿用
        if (!_isBack && !isAgain)
        {
            // Commands are captured only from a live run. Replaying a replay keeps the same _cmds
            // because _isBack is already true.
            _cmds = Battle.GetExternalActionCmds();
        }
        BattleScene scene = new BattleScene();
        _battleViewsMirror.Clear();
        _battleViews.Clear();
        if (BulletRoot != null)
        {
            GameUtils.ClearChildren(BulletRoot.transform);
        }
        var sceneMirror = new BattleScene(); //镜像场景  镜像战斗
        _battleMirror = (ThreeKingdomsBattle)BattleAPI.Create(sceneMirror, data);
        _battleMirror.ThirtySixStratagems.Enable = false;
        _battleMirror.ThirtySixStratagems2.Enable = false;

        scene.AddEvent(EBattleEvent.AddRole, _onRoleAdd);
        scene.AddEvent(EBattleEvent.BattleEnd, _onBattleEnd);
        scene.AddEvent(EBattleEvent.BattleRoundStart, _onBattleRoundStart);
        scene.AddEvent(EBulletEvent.BulletAdd, _onBulletAdd);
        scene.AddEvent(EBattleEvent.DuelStart, _onDuelStart);
        scene.AddEvent(EBattleEvent.BattleStart, _onBattleStart);

        sceneMirror.AddEvent(EBattleEvent.AddRole, _onRoleAdd);
        sceneMirror.AddEvent(EBulletEvent.BulletAdd, _onBulletAdd);

        _battle = (ThreeKingdomsBattle)BattleAPI.Create(scene, data);

        _battle.IsRecordSettlement = BattleDefine.BATTLE_SUMMANY_DEBUG;

        // A retry (isAgain) starts with no commands, so the player acts afresh.
        if (!isAgain)
        {
            _battle.GetExternalAction(_cmds);
        }

        //初始化模型
        foreach (var role in _battleViews.Values)
        {
            role.OnParade();
        }

        foreach (var role in _battleViewsMirror.Values)
        {
            role.OnParade();
        }

        _viewCenterPos = Battle.Battlefields[0].ToVector3U(0);
        BattleViewCenter.transform.position = _viewCenterPos;
        GameCamera.transform.SetParent(BattleViewCenter.transform);
        GameCamera.transform.position = Formations[0].position;
        GameCamera.transform.rotation = Formations[0].rotation;
        GameCamera.fieldOfView = _runFOV;
        // A replay sets _isBack, which later skips shadows and the slow-motion ending; a retry
        // runs as a live battle.
        if (!isAgain)
        {
            _isBack = true; //战报播放	
        }
        else
        {
            _isBack = false;
        }
        IsPass = false;
        _isEnd = false;
        _isDialogueStart = false;

        // The callback runs after the battles and camera are rebuilt but before effects are
        // cleared and StartBattle runs.
        if (callback != null)
            callback();

        RoleView.ClearEffect();
        BulletView.ClearEffect();

        StartBattle();

    }
    //跳过战斗,扫荡,关闭战报
    public void PreGiveUp()
    {
        IsPass = true;
    }
    private void _onCreateFinish()
    {
        if (_finishCallBack != null)
        {
            _finishCallBack();
        }
    }

    /// <summary>
    /// The args are the battle, the own-side duelist, the enemy duelist and whether the own side
    /// wins. Both duelists' ongoing effects are hidden right away. The rest waits for any running
    /// story: pause, show the duel UI effect, and three seconds later load and play the win, lose
    /// or tutorial cinema.
    /// </summary>
    private void _onDuelStart(params object[] args)
    {
        ThreeKingdomsBattle battle = (ThreeKingdomsBattle)args[0];
        BattleRole myTeamRole = (BattleRole)args[1];
        BattleRole enemyTeamRole = (BattleRole)args[2];
        _duelIsWin = (bool)args[3];

        _duelPlayers = new BattleRole[2];
        _duelPlayers[0] = myTeamRole;
        _duelPlayers[1] = enemyTeamRole;
        GetRoleView(myTeamRole).GetController<BattleRoleController>().SetVisibleContinueEffect(false);
        GetRoleView(enemyTeamRole).GetController<BattleRoleController>().SetVisibleContinueEffect(false);

        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemInfoView);
     
        CallBack callBack = () =>
        {
            Pause = true;//暂停战斗
            YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool("Effect/Ui_effect/Dantiao_effect/Dantiao_effect", (obj) =>
             {
                 GameObject effGo = (obj as FResourceRefKeeper).gameObject;
                 effGo.transform.SetParent(YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1).transform, false);
                 BattleEffectList.Add(effGo);
                 if (!effGo.activeInHierarchy)
                 {
                     effGo.SetActive(true);
                 }
                 // Sound config 55 is played with the duel effect.
                 GameAudioManager.Inst.PlaySoundWithConfigID(55L);
                 AddBattleTimer(3, new Action(() =>
                 {

                     string atCinemaPath = battle.BattleType == EBattleType.TUTORIAL ? "CinemaClips/fight$fight" : "CinemaClips/dantiao/dantiao_" + (_duelIsWin ? "win" : "lose");
                     YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(atCinemaPath, res =>
                     {
                         if (res == null)
                         {
                             return;
                         }
                         if (this == null)
                         {
                             Destroy((res as FrameWork.FResourceRefKeeper).gameObject);
                             return;
                         }
                         var cinemaObj = (res as FrameWork.FResourceRefKeeper).gameObject;
                         BattleEffectList.Add(cinemaObj);
                         cinemaObj.gameObject.SetActive(false);
                         var cb = cinemaObj.GetComponent<DemoCinemaBridge>();
                         Action play = new Action(() =>
                         {
                             // The cinema may finish loading after Clear; in that case it is
                             // destroyed instead of played.
                             if (_battle == default(ThreeKingdomsBattle))
                             {
                                 Destroy(cinemaObj);
                                 return;
                             }
                             cinemaObj.SetActive(true);
                             // The duel UI effect, obj from the outer load, goes back to the pool
                             // only once the cinema actually starts.
                             YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool((FResourceRefKeeper)obj);
                             _battle.Scene.DispatchEvent(EBattleEvent.DuelShowAttack);
                         });
                         if (battle.BattleType == EBattleType.TUTORIAL)
                         {
                             cb.PreLoadDummyBattleAudio(play);

                         }
                         else
                         {
                             // Outside tutorials, the audio preload takes both duelists' view
                             // configs and the level id, and plays the cinema only when done.
                             cb.PreLoadAudio(ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(myTeamRole.Data.Sid), ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(enemyTeamRole.Data.Sid), CurrentLevelSid, play);
                         }
                     });
                 }));
             }, "defaultPool");
        };
        // During a story, the duel sequence is queued behind it rather than run over it.
        if (GameStoryManager.s_instanc.IsPlayStory)
        {
            GameStoryManager.s_instanc.AddCallBack(callBack);
        }
        else
        {

            callBack();
        }
    }

    /// <summary>
    /// Picks the background music path, enables the BattleRoleController on every view, and sets
    /// _isPlaying, which FixedUpdate needs before it steps the battles or moves the camera.
    /// </summary>
    private void _onBattleStart(params object[] args)
    {
        EBattleType type = _battle.BattleType;
        if (type == EBattleType.Player)
        {
            _BattleBGMPath = "Audio/Battle/PVP";
        }
        else
        {

            _BattleBGMPath = "Audio/Battle/PVE";
        }
        foreach (var item in _battleViews.Values)
        {
            item.SetControllerEnable<BattleRoleController>();
        }
        foreach (var item in _battleViewsMirror.Values)
        {
            item.SetControllerEnable<BattleRoleController>();
        }
        _isPlaying = true;
    }

    /// <summary>
    /// The args are the battle, the new role and its team index. Ordnance ids are adjusted by star
    /// level before the view is built. Each view gets its own combiner handle, so CreateBattle's
    /// completion waits for the views made during creation. Chiefs go into _battleViews and are
    /// linked to their AI-disabled mirror copy. Every other role goes into the mirror view table.
    /// </summary>
    private void _onRoleAdd(params object[] args)
    {
        ThreeKingdomsBattle battle = (ThreeKingdomsBattle)args[0];
        BattleRole battleRole = (BattleRole)args[1];
        int teamIndex = (int)args[2];
        long sid = battleRole.Data.Sid;
        if (battleRole.Data.PosType == ERolePosType.Ordnance)
        {
            sid = GetOrdnanceId((int)battleRole.Data[ERoleProperty.StarLevel], sid);
        }
        RoleView roleView = CreateRoleView(sid, battleRole.Camp, _asyncCombiner.CreateAsyncHandle().Finish);

        //新增两个控制器  行为控制+剧情表现控制
        var controller = new BattleRoleController(battleRole, this);
        roleView.AddControllers(controller);
        roleView.AddControllers(new StroyRoleController());

        roleView.gameObject.transform.SetParent(BattleRolesRoot.transform, false);
        roleView.transform.position = battleRole.Position.ToVector3U(0);
        roleView.gameObject.transform.forward = battleRole.Direction.ToVector3U(0);
        if (battleRole.Data.BattleRoleType == EBattleRoleType.Chief)
        {
            _battleViews.Add(battleRole.UUID, roleView);

            // Takes the first mirror role with the same UUID; the [0] index throws if the mirror
            // battle has no such role.
            controller.MirrorRole = _battleMirror.Scene.Query<BattleRole>(null, (BattleRole mirrorRole) =>
            {
                return mirrorRole.UUID == battleRole.UUID;
            })[0];
            controller.MirrorRole.SetAIEnable(false);
            // && binds tighter than ||. Troops are spawned for model chiefs outside multi-team
            // mode, and for every camp 0 chief in multi-team mode.
            if (battle.BattleType != EBattleType.MultiTeamMode && roleView is ModelChiefView || battle.BattleType == EBattleType.MultiTeamMode && battleRole.Camp == 0)
            {
                //统计伤害
                battleRole.Battle.BattleRecord.Add(battleRole, new ThreeKingdomsBattle.RoleBattleRecord(battleRole));

                //添加阵形
                Phalanx phalanx = roleView.gameObject.GetComponent<Phalanx>();
                if (phalanx == default(Phalanx))
                {
                    phalanx = roleView.gameObject.AddComponent<Phalanx>();
                }
                int troopId = GetTroopId(battleRole.Camp, battleRole.Data.ArmsType);
                // The troop count starts at 8 for lancers and 12 otherwise, then scales with Hp
                // over MaxHp and is rounded up. Full health keeps the full 12 (or 8), and 0 Hp
                // gives no troops.
                int maxCount = battleRole.Data.ArmsType == EArmsType.Lancer ? 8 : 12;

                // Hp above MaxHp is logged and clamped, which also sets RealMaxHp, so the ratio
                // cannot exceed 1 and the count cannot exceed its maximum.
                if (battleRole.Data[ERoleProperty.Hp] > battleRole.Data[ERoleProperty.MaxHp])
                {
                    YoukiaCore.Log.Error("武将" + battleRole.Name + "的当前血量超过了最大血量！请检查配置更新 Hp = " + battleRole.Data[ERoleProperty.Hp] + " MaxHp = " + battleRole.Data[ERoleProperty.MaxHp]);
                    battleRole.Data[ERoleProperty.Hp] = (int)(battleRole.Data.RealMaxHp = battleRole.Data[ERoleProperty.MaxHp]);
                }
                maxCount = Mathf.CeilToInt((float)(battleRole.Data[ERoleProperty.Hp] / battleRole.Data[ERoleProperty.MaxHp]) * maxCount);
                for (int i = 0; i < maxCount; i++)
                {
                    YKVector2d position = phalanx.GetPhalanxPoint(i).position.ToVector2d();
                    // Archer bullet skill ids. Camp 0 uses 30000 + PositionIndex·100 + i: position
                    // 1, troop 5 gives 30105. Other camps add 10000 + BattleIndex·1000: wave 2,
                    // position 3, troop 4 gives 42304.
                    long behavoirId = 30000;
                    if (battleRole.Camp == 0)
                    {
                        behavoirId += battleRole.Data.PositionIndex * 100 + i;
                    }
                    else
                    {
                        behavoirId += 10000 + battleRole.Battle.BattleIndex * 1000 + battleRole.Data.PositionIndex * 100 + i;
                    }
                    Behavior behavior = battleRole.Data.ArmsType == EArmsType.Archer ? DemoUtils.CreateTrackBulletSkill(behavoirId) : DemoUtils.CreateXiaoBingAttack();
                    double radius = 0;
                    // Radius per arms type: archers 100, foot 2, riders 2.5, lancers 3; any other
                    // type keeps 0.
                    switch (battleRole.Data.ArmsType)
                    {
                        case EArmsType.Archer: radius = 100; break;
                        case EArmsType.Foot: radius = 2; break;
                        case EArmsType.Rider: radius = 2.5; break;
                        case EArmsType.Lancer: radius = 3; break;
                    }

                    // Troops are created in the mirror scene at phalanx point i and face the
                    // chief's direction. Camp 1 troops join defender wave teamIndex; camp 0 troops
                    // are appended to the attackers.
                    BattleRole troop = DemoUtils.CreateXiaoBing(_battleMirror.Scene, troopId, battleRole.Name + "_Bing_" + i, battleRole.Camp, behavior, radius, position);
                    troop.Direction = battleRole.Direction;
                    if (battleRole.Camp == 1)
                    {
                        //防守方
                        _battleMirror.AddDefensers(teamIndex, troop);
                    }
                    else
                    {
                        //进攻方
                        _battleMirror.AddAttacks(troop);
                    }
                    // The controller queues every troop of its chief. TroopHp is filled from the
                    // first troop while it is still negative.
                    controller.Troops.Enqueue(troop);
                    if (controller.TroopHp < 0)
                    {
                        controller.TroopHp = troop.Data[ERoleProperty.Hp];
                    }
                }
            }
        }
        else
        {
            _battleViewsMirror.Add(battleRole.UUID, roleView);
        }
    }

    /// <summary>
    /// Revives a mirror troop at pos and reactivates its view. It then disables every controller
    /// and enables only BattleRoleController, fades the view in and replays its parade. It throws
    /// if the UUID has no mirror view.
    /// </summary>
    public void ReBirthXiaoBing(BattleRole role, YKVector2d pos)
    {
        role.ReBirth();
        role.Position = pos;
        RoleView roleView = _battleViewsMirror[role.UUID];
        if (!roleView.gameObject.activeInHierarchy)
        {
            roleView.gameObject.SetActive(true);
        }
        roleView.SetControllerDisable();
        roleView.SetControllerEnable<BattleRoleController>();
        roleView.Fade(true, 1);
        roleView.OnParade();
    }

    /// <summary>
    /// Base 24001, plus 0, 100, 200 or 300 for foot, rider, lancer or archer, plus the camp. A camp
    /// 1 rider gives 24102. Any other arms type returns 24001 with no camp added.
    /// </summary>
    public int GetTroopId(int camp, EArmsType armsType)
    {
        int troopId = 24001;
        switch (armsType)
        {
            case EArmsType.Foot:
                {
                    troopId += camp;//24001开始
                }
                break;
            case EArmsType.Rider:
                {
                    troopId += 100;
                    troopId += camp;//24101开始
                }
                break;
            case EArmsType.Lancer:
                {
                    troopId += 200;
                    troopId += camp;//24201开始
                }
                break;
            case EArmsType.Archer:
                {
                    troopId += 300;
                    troopId += camp;//24301开始
                }
                break;
        }
        return troopId;
    }

    /// <summary>
    /// Star tiers by integer division by 10: 0–9 keeps roleId, 10–19 gives roleId·10+2, 20–29 gives
    /// ·10+3, 30–39 gives ·10+4, and anything else keeps roleId. For example, star 25 and role 100
    /// give 1003.
    /// </summary>
    public long GetOrdnanceId(int starLevel, long roleId)
    {
        switch (starLevel / 10)
        {
            case 0:
                return roleId;//普通
            case 1:
                return roleId * 10 + 2;//铜
            case 2:
                return roleId * 10 + 3;//银
            case 3:
                return roleId * 10 + 4;//金
        }
        return roleId;
    }

    private void _onBulletAdd(params object[] args)
    {
        Bullet bullet = (Bullet)args[0];
        // Every bullet is shown except those whose root caster is a Chief in the mirror battle.
        if (bullet.RootCaster.Battle != _battleMirror || bullet.RootCaster.Data.BattleRoleType != EBattleRoleType.Chief)
        {
            //只显示真战斗的子弹
            BulletView.Create(bullet);
            if (BulletRoot == null)
            {
                // BulletView.Create sets up its static root, so the reference is read after the
                // first creation.
                BulletRoot = BulletView._bulletRoot;
            }
        }
    }

    /// <summary>
    /// args[0] is the starting wave index. After any running story, the battle pauses and the
    /// camera moves to Formations[index]. For waves after the first, that wave's chiefs and mirror
    /// troops are then shown and the UI refreshed. RunStart is dispatched, and the opening
    /// continues in _onGameStoryEnd, called directly when no story is playing or through the
    /// GameStoryEnd event.
    /// </summary>
    public void _onBattleRoundStart(params object[] args)
    {
        int index = (int)args[0];
        CallBack _callBack = delegate
        {
            Pause = true;
            Transform tr = GameCamera.transform;
            StartCoroutine(tr.WorldTransformFadeTo(Formations[index], 4, delegate
            {
                if (index > 0)
                {
                    for (int i = 0; i < Battle.Defensers[index].Count; i++)
                    {
                        RoleView roleView = GetRoleView(Battle.Defensers[index][i]);
                        roleView.SetVisible(true);
                        if (!IsBack && !_isAgain && roleView is ModelView)
                            (roleView as ModelView).AddShadow();
                    }
                    for (int i = 0; i < _battleMirror.Defensers[index].Count; i++)
                    {
                        if (_battleMirror.Defensers[index][i].Data.BattleRoleType == EBattleRoleType.Troop)
                        {
                            RoleView roleView = GetXiaoBingView(_battleMirror.Defensers[index][i]);
                            roleView.SetVisible(true);
                        }
                    }
                    //播放  第2.3轮开始时的方阵名字和  介绍二字
                    Main.Inst.GlobalEvent.DispatchEvent(eName.RefreshBattleRoleUI, index);
                }
                //开始播放剧情
                _battle.Scene.DispatchEvent(EBattleEvent.RunStart, args);
                if (!GameStoryManager.s_instanc.IsPlayStory)
                {
                    _onGameStoryEnd();
                    return;
                }

                if (!_battle.Scene.ContainedEvent(eName.GameStoryEnd))
                {
                    YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, _onGameStoryEnd, true);
                }

            }));
        };
        if (GameStoryManager.s_instanc.IsPlayStory)
        {
            GameStoryManager.s_instanc.AddCallBack(() => { _callBack(); });
        }
        else
        {

            _callBack();
        }
    }
    /// <summary>
    /// For waves after the first this only unpauses. The first wave plays the opening effect,
    /// starts the music and sound 54, unpauses after 0.2, and after 2 returns the effect to the
    /// pool and shows the control buttons. A tutorial first moves the paused camera to
    /// Formations[0].
    /// </summary>
    private void _onGameStoryEnd(params object[] args)
    {
        Main.Inst.GlobalEvent.DispatchEvent(eName.ShowBattleRoleName);
        if (_battle.BattleIndex > 0)
        {
            Pause = false;
            return;
        }
        Action action = () =>
        {
            YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool("Effect/Ui_effect/kaizhan_effect/kaizhan_effect", (obj) =>
             {
                 var effect = (obj as FResourceRefKeeper).gameObject;

                 effect.transform.SetParent(YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1).transform, false);
                 BattleEffectList.Add(effect);
                 if (!effect.activeInHierarchy)
                 {
                     effect.SetActive(true);
                 }
                 YKApplication.Instance.GetManager<AudioManager>().PlayMusic(_BattleBGMPath);
                 GameAudioManager.Inst.IsInBattle = true;
                 GameAudioManager.Inst.PlaySoundWithConfigID(54L);//战斗背景音效
                 AddBattleTimer(0.2f, () => { Pause = false; });
                 AddBattleTimer(2, () =>
                 {
                     YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool(obj as FResourceRefKeeper);
                     Main.Inst.GlobalEvent.DispatchEvent(eName.AppearBattleControlBtn, true);
                 });
             }, "defaultPool");
        };

        if (_battle.BattleType == EBattleType.TUTORIAL)
        {
            Pause = true;
            StartCoroutine(GameCamera.transform.WorldTransformFadeTo(Formations[0], 8, action));
        }
        else
        {
            action();
        }
    }

    //战斗结束
    private void _onBattleEnd(params object[] args)
    {
        // Stops the camera and battle stepping through _isPlaying, resets the shake and dialogue
        // flags, and optionally writes the battle summary. A live end, neither skipped nor a
        // replay, runs the slow-motion ending.
        ThreeKingdomsBattle battle = (ThreeKingdomsBattle)args[0];

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.BattleEndInSeconds);
        _isPlaying = false;
        _isDialogueStart = false;
        _shakeDuration = 0;
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemInfoView);

        Main.Inst.GlobalEvent.DispatchEvent(eName.BattleEndByRole);

        if (_battle.IsRecordSettlement)
        {
            // Removing "/Assets" from the data path puts the folder next to it, and the timestamp
            // to the millisecond keeps file names apart.
            string logPath = Application.dataPath.Replace("/Assets", "") + "/BattleInfoLog";
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }

            var fileName = "Battle_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss.fff") + ".txt";
            File.WriteAllText(logPath + "/" + fileName, _battle.GetSummary(), Encoding.UTF8);
        }
        if (!IsPass && !_isBack)
        {
            // Time scale is tweened down to 0.02 over 0.1, then back up to 1 over 0.1. Music then
            // stops, and one timer second later the battle is marked ended and BattleViewEnd is
            // sent.
            DOTween.To(() => { return Time.timeScale; }, (float t) => { Time.timeScale = t; }, 0.02f, 0.1f).OnComplete(() =>
            {
                DOTween.To(() => { return 0.02f; }, (float t) => { Time.timeScale = t; }, 1, 0.1f).OnComplete(() =>
                {
                    YKApplication.Instance.GetManager<AudioManager>().StopMusic();
                    if (GameStoryManager.s_instanc.IsPlayStory)
                    {
                        GameAudioManager.Inst.IsInBattle = false;
                    }
                    if (battle.BattleType == EBattleType.TUTORIAL)
                    {
                        GameAudioManager.Inst.IsInBattle = false;
                    }
                    AddBattleTimer(1, () =>
                    {
                        _isEnd = true; //进入程表死循环
                        Time.timeScale = 1;
                        _battle.Scene.DispatchEvent(EBattleEvent.BattleViewEnd);
                        foreach (var role in _battleViews.Values)
                        {
                            // Only chief views are paused on the live path.
                            role.OnPause();
                        }
                    });
                });
            });
        }
        else
        {
            YKApplication.Instance.GetManager<AudioManager>().StopMusic();
            _isEnd = true; //进入程表死循环
            Time.timeScale = 1;
            _battle.Scene.DispatchEvent(EBattleEvent.BattleViewEnd);

            // Skipped and replayed battles end at once; _pauseBehavior pauses chief and troop
            // views of the current wave.
            _pauseBehavior();
        }
    }

    /// <summary>
    /// Only views in the mirror view table whose role camp equals VictorCamp play their victory;
    /// chief views are not included.
    /// </summary>
    public void ShowVictory()
    {
        foreach (var role in _battleViewsMirror.Values)
        {
            if (role.GetController<BattleRoleController>().BattleRole.Camp == Battle.VictorCamp)
            {
                role.OnVictory();
            }
        }
    }

    /// <summary>
    /// Linear scan over chief views by the controller's role UUID; returns null when none matches.
    /// The BattleRole overload below throws instead.
    /// </summary>
    public RoleView GetRoleView(ulong uuid)
    {
        foreach (var role in _battleViews.Values)
        {
            BattleRoleController controller = role.GetController<BattleRoleController>();
            if (controller.BattleRole.UUID == uuid)
            {
                return role;
            }
        }
        return null;
    }
    public RoleView GetRoleView(BattleRole battleRole)
    {
        return _battleViews[battleRole.UUID];
    }

    /// <summary>
    /// Searches attackers and every defender wave of the real battle by Uid, returning null when
    /// none matches; the mirror battle is not searched.
    /// </summary>
    public BattleRoleData GetBattleRoleData(long uid)
    {
        for (int i = 0; i < _battle.Attackers.Count; i++)
        {
            if (_battle.Attackers[i].Data.Uid == uid)
            {
                return _battle.Attackers[i].Data;
            }
        }
        for (int i = 0; i < _battle.Defensers.Count; i++)
        {
            for (int j = 0; j < _battle.Defensers[i].Count; j++)
            {
                if (_battle.Defensers[i][j].Data.Uid == uid)
                {
                    return _battle.Defensers[i][j].Data;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the chief views whose role Sid matches; the list is empty if none do.
    /// </summary>
    public List<RoleView> GetRoleViewBySid(long sid)
    {
        List<RoleView> roleViews = new List<RoleView>();
        foreach (var role in _battleViews.Values)
        {
            BattleRoleController controller = role.GetController<BattleRoleController>();
            if (controller.BattleRole.Data.Sid == sid)
            {
                roleViews.Add(role);
            }
        }

        return roleViews;
    }

    /// <summary>
    /// A camp of -1 returns every chief view; any other value keeps only that camp.
    /// </summary>
    public List<RoleView> GetRoleViews(int camp = -1)
    {
        List<RoleView> roleViews = new List<RoleView>();
        foreach (var role in _battleViews.Values)
        {
            BattleRoleController controller = role.GetController<BattleRoleController>();
            if (camp == -1 || controller.BattleRole.Camp == camp)
            {
                roleViews.Add(role);
            }
        }

        return roleViews;
    }

    /// <summary>
    /// A new list, so callers can change it without touching the table.
    /// </summary>
    public List<RoleView> GetXiaoBingViews()
    {
        List<RoleView> roleViews = new List<RoleView>();
        foreach (var role in _battleViewsMirror.Values)
        {
            roleViews.Add(role);
        }

        return roleViews;
    }

    public RoleView GetXiaoBingView(BattleRole role)
    {
        return _battleViewsMirror[role.UUID];
    }

    public BattleRole[] GetDuelPlayers()
    {
        return _duelPlayers;
    }

    public bool GetDuelResult()
    {
        return _duelIsWin;
    }

    /// <summary>
    /// Captures the current Battle when scheduling. The callback runs only if that same battle is
    /// still current, so after Clear or ReStart, timers from the old battle do nothing. once and
    /// ignoreScale go straight to the timer manager.
    /// </summary>
    public void AddBattleTimer(float delay, Action call, bool once = true, bool ignoreScale = false)
    {
        ThreeKingdomsBattle battle = Battle;
        TimerManager.AddTimer(delay, () =>
        {
            if (battle != default(ThreeKingdomsBattle) && battle == Battle)
            {
                if (call != default(Action))
                {
                    call();
                }
            }
        }, once, ignoreScale);
    }

    public bool Pause
    {
        get { return _pause; }
        // Acts only on a change. Pausing sets a flag that LateUpdate turns into _pauseBehavior;
        // unpausing calls _playBehavior at once. The bullet root is hidden while paused.
        set
        {
            if (value != _pause)
            {
                if (value)
                {
                    _PauseFlag = true;
                }
                else
                {
                    _playBehavior();
                }
                if (BulletRoot != null)
                {
                    BulletRoot.SetActive(!value);
                }
            }
            _pause = value;
        }
    }

    /// <summary>
    /// Steps both battles while a battle exists, playing, unpaused and not ended. Then, unless a
    /// dialogue holds the camera, it builds a box around living, AI-enabled camp 0 units plus camp
    /// 1 units near it, and eases the view centre and field of view toward it.
    /// </summary>
    protected void FixedUpdate()
    {
        // 战斗实时更新
        if (Battle != default(ThreeKingdomsBattle) && !_pause && !_isEnd && _isPlaying)
        {
            //战斗结束之后，不再处理战斗逻辑，
            Battle.Update();
            _battleMirror.Update();
        }
        // 相机视角更新
        if (Battle != default(ThreeKingdomsBattle)
            && _isPlaying && !_pause
            && GameCamera != default(Camera))
        {
            List<BattleRole> left = Battle.Scene.Query<BattleRole>(null, (BattleRole role) =>
            {
                return !role.CheckDeath() && role.Camp == 0 && role.GetAiEnable();
            }, 1, true);//左侧单位的包围盒

            List<BattleRole> right = Battle.Scene.Query<BattleRole>(null, (BattleRole role) =>
            {
                return !role.CheckDeath() && role.Camp == 1 && role.GetAiEnable();
            }, 1, true);//右侧单位的包围盒

            // With no living camp 0 unit the camera stays where it is.
            if (left.Count != 0 && !_isDialogueStart)
            {
                YKAABB2d aabb = new YKAABB2d();
                aabb.Reset();
                for (int i = 0; i < left.Count; i++)
                {
                    aabb.AddPoint(left[i].Position);
                }
                for (int i = 0; i < right.Count; i++)
                {
                    // Distance is checked against the box centre as it grows, so the list order of
                    // camp 1 units changes which get in. Only units within 8 units (squared 64)
                    // count.
                    if (aabb.Center.DistanceSquared(right[i].Position) < 8 * 8)//脱离敌人寻找范围，不加入锁定队列
                    {
                        aabb.AddPoint(right[i].Position);
                    }
                }
                var viewCenter = aabb.Center.ToVector3U(0);
                // In FixedUpdate Time.deltaTime is the fixed step. At 0.02 the factor is 0.16, so
                // a move from 20 toward 30 reaches 21.6 after one step. The view centre uses
                // min(deltaTime, 0.5) as its factor.
                GameCamera.fieldOfView = YKMath.Lerp(GameCamera.fieldOfView, _battle.State == EBattleState.Run ? _runFOV : _fightFOV, Time.deltaTime * 8);
                _viewCenterPos = Vector3.Lerp(_viewCenterPos, viewCenter, Math.Min(Time.deltaTime, 0.5f));
                BattleViewCenter.transform.position = _viewCenterPos;
            }
        }
    }
    private bool _PauseFlag = false;
    /// <summary>
    /// Applies a pause that the Pause setter requested earlier in the frame.
    /// </summary>
    protected void LateUpdate()
    {
        if (_PauseFlag)
        {
            _pauseBehavior();
            _PauseFlag = false;
        }
    }
    protected void Update()
    {

        // 切磋调试
        if (Battle != default(ThreeKingdomsBattle) && !_pause && Input.GetKeyDown(KeyCode.C))
        {
            // The first C press adds a RoleController with PlayerControl off to each chief and
            // sets isDebug. Later presses toggle those controllers and clear isDebug. The mirror
            // loop does the same for every non-Footman mirror view.
            foreach (var role in _battleViews.Values)
            {
                RoleController rc = role.GetComponent<RoleController>();
                if (rc == default(RoleController))
                {
                    rc = role.gameObject.AddComponent<RoleController>();
                    rc.PlayerControl = false;
                    _battle.isDebug = true;
                }
                else
                {
                    rc.enabled = !rc.enabled;
                    _battle.isDebug = false;
                }
            }
            foreach (var role in _battleViewsMirror.Values)
            {
                if (role.GetController<BattleRoleController>().BattleRole.Data.PosType != ERolePosType.Footman)
                {
                    RoleController rc = role.GetComponent<RoleController>();
                    if (rc == default(RoleController))
                    {
                        rc = role.gameObject.AddComponent<RoleController>();
                        rc.PlayerControl = false;
                        _battleMirror.isDebug = true;
                    }
                    else
                    {
                        rc.enabled = !rc.enabled;
                        _battleMirror.isDebug = false;
                    }
                }
            }
        }
    }
    //暂停整个场景前，停止一些不需暂停的播放
    private void _pauseBehavior()
    {
        if (_battle == default(ThreeKingdomsBattle))
        {
            return;
        }

        List<BattleRole> list;
        list = _battle.Attackers;
        for (int i = 0; i < list.Count; i++)
        {
            GetRoleView(list[i]).OnPause();
        }

        list = _battle.Defensers[_battle.BattleIndex];
        for (int i = 0; i < list.Count; i++)
        {
            GetRoleView(list[i]).OnPause();
        }

        list = _battleMirror.Attackers;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Data.BattleRoleType == EBattleRoleType.Troop)
            {

                GetXiaoBingView(list[i]).OnPause();
            }
        }
        list = _battleMirror.Defensers[_battle.BattleIndex];
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Data.BattleRoleType == EBattleRoleType.Troop)
            {

                GetXiaoBingView(list[i]).OnPause();
            }
        }
    }

    /// <summary>
    /// The counterpart of _pauseBehavior: it resumes the same set of views, the real attackers, the
    /// current real defender wave and the Troop roles of the matching mirror lists, in the same
    /// order.
    /// </summary>
    private void _playBehavior()
    {
        if (_battle == default(ThreeKingdomsBattle))
        {
            return;
        }
        List<BattleRole> list;
        list = _battle.Attackers;
        for (int i = 0; i < list.Count; i++)
        {
            GetRoleView(list[i]).OnPlay();
        }

        list = _battle.Defensers[_battle.BattleIndex];
        for (int i = 0; i < list.Count; i++)
        {
            GetRoleView(list[i]).OnPlay();
        }

        list = _battleMirror.Attackers;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Data.BattleRoleType == EBattleRoleType.Troop)
            {

                GetXiaoBingView(list[i]).OnPlay();
            }
        }
        list = _battleMirror.Defensers[_battle.BattleIndex];
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Data.BattleRoleType == EBattleRoleType.Troop)
            {

                GetXiaoBingView(list[i]).OnPlay();
            }
        }
    }
}
