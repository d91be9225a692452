/*
 * Connects cinema clips to the running battle. When a clip plays, it can pause the battle, turn
 * off the game camera, hide the roles that are not cast in the clip and raise StartSolo. When the
 * clip ends, it undoes these steps and restores the time scale. Actor IDs of the form
 * "Prefix@value" resolve to live battle roles, or to the two duel views when a DuelLookManager
 * exists. PreLoadAudio chooses seven sound IDs from config tables and loads them, and
 * PlayAudioClip later plays them by event name. InitActor sets _bm and _isDuel, which the clip
 * callbacks and OnDestroy depend on, and OnUpdate keeps actors snapped to the ground each frame.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.CinemaSystem;
using System.Collections.Generic;
using YoukiaUnity.View;
using Demo;
using YoukiaUnity.Audio;
using YoukiaCore;
using System;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using BattleSystem;
using YoukiaUnity;
using YoukiaUnity.Graphics;
using FrameWork;

public class DemoCinemaBridge : BaseCineamBridge {
    /// <summary>
    /// These switches are read in OnClipPlay and OnClipEnd. DisableGameCamera acts only when the
    /// clip has cameras. StopBattle pauses the battle and swaps the soldier animations. HideOther
    /// hides every battle role that is not cast in the clip.
    /// </summary>
    public bool DisableGameCamera, StopBattle, HideOther;

    /// <summary>
    /// Audio resources that _cacheAudio loads are added here, and the list is cleared in OnDestroy.
    /// </summary>
    private List<FResourceRef> _audioRefs = new List<FResourceRef>();

    private static DemoCinemaBridge _Instance;

    /// <summary>
    /// hurtlist backs the "HurtRoleIndex@n" actor IDs through GetHurtRoleByIndex.
    /// </summary>
    public class ClipData {
        public List<RoleView> hurtlist = new List<RoleView>();
        public List<RoleView> showlist = new List<RoleView>();
        public List<RoleView> hidelist = new List<RoleView>();

        public int getHpbyUid(long uid, float per) {
            return 0;
        }

        private void setRoleList() {
        }
    }
    private ClipData _data = null;

    /// <summary>
    /// The setter ignores null, so once a ClipData is set it can only be replaced by another one.
    /// </summary>
    public ClipData data {
        get {
            return _data;
        }
        set {
            if (value == null) {
                return;
            }
            _data = value;
        }
    }

    private BattleManager _bm;
    private bool _isDuel;
    /// <summary>
    /// These are AudioConfig ids that PreLoadAudio fills and PlayAudioClip plays by event name.
    /// They stay 0 until PreLoadAudio runs.
    /// </summary>
    private long _leftShow, _rightShow, _weaponCrash, _clop, _whinny, _leftRoar, _rightRoar;

    public void ChangeBackGround()
    {

    }

    /// <summary>
    /// A DuelLookManager short-circuits this method to ShowCardView at normal speed. Otherwise, in
    /// a live battle, it reverses OnClipPlay, releases the FightA and FightB sources, ends the solo
    /// and shows cards. Non-ArenaCounter battles then restore the player's saved speed, while
    /// ArenaCounter battles and the no-battle case fall through to time scale 1.
    /// </summary>
    public override void OnClipEnd()
    {
        DuelLookManager duelLookMg = YKApplication.Instance.GetManager<DuelLookManager>();
        if (duelLookMg != null)
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(EBattleEvent.ShowCardView);
            YKApplication.Instance.TimeScale = 1;
            return;
        }

        if (_bm != null && _bm.Battle != null)
        {
            if (_bm.Battle.BattleType == EBattleType.ArenaCounter)//平常模式下单挑后打开main相机
            {
                _bm.GameCamera.gameObject.SetActive(true);
            }

            if (StopBattle) {
                UseHightResArmyTexture(false);
                _bm.Pause = false;
            }
            if (DisableGameCamera) {
                if (GetComponent<CinemaClip>().CameraList.Count > 0) {
                    _bm.EnableGameCamera(true);
                }
            }
            HideOtherRole(false);
            data = null;
            if (_bm.Battle.BattleType != EBattleType.ArenaCounter)
            {
                AudioManager audioMg = YKApplication.Instance.GetManager<AudioManager>();
                // Needs child objects named FightA and FightB that carry AudioSource components,
                // because transform.Find returns null when a child is missing.
                audioMg.RemoveFromSelfCrlAudioSource(transform.Find("FightA").GetComponent<AudioSource>());
                audioMg.RemoveFromSelfCrlAudioSource(transform.Find("FightB").GetComponent<AudioSource>());
            }
            if (_isDuel) {
                _bm.Battle.Scene.DispatchEvent(EBattleEvent.EndSolo);
            }
            _bm.Battle.Scene.DispatchEvent(EBattleEvent.ShowCardView);
            if (_bm.Battle.BattleType != EBattleType.ArenaCounter)
            {
                YKApplication.Instance.TimeScale = PlayerPrefsManager.Instance.GetLevelSpeedLastTime();
                return;
            }
        }
        YKApplication.Instance.TimeScale = 1;
    }

    /// <summary>
    /// Takes an animation-event parameter of the form "ActorName|fraction". For example, "Hero|0.5"
    /// finds the actor Hero and passes 0.5 to RoleHit. A parameter without '|' throws at list[1].
    /// </summary>
    public void Hit(string parma) {
        string[] list = parma.Split('|');
        if (list != null) {
            RoleHit(GetComponent<CinemaClip>().GetActorByName(list[0]), float.Parse(list[1]));
        }
    }

    /// <summary>
    /// With true, each soldier view is forced into idle behaviour and its parade pose. With false,
    /// each plays "idle" once at speed 1. The clip callbacks call it in that pair only when
    /// StopBattle is set.
    /// </summary>
    public void UseHightResArmyTexture(bool isUse) {
        List<RoleView> roles = _bm.GetXiaoBingViews();
        for (int i = 0; i < roles.Count; i++) {
            RoleView item = roles[i].GetComponent<RoleView>();
            if (item != null) {
                if (isUse) {
                    item.GetController<BattleRoleController>().BattleRole.DoBehavior(new IdleBehavior(), true);
                    item.OnParade();
                } else {
                    item.PlayAnimtation("idle", WrapMode.Once, 1f);
                }
            }
        }
    }

    /// <summary>
    /// data must already be set, because it is dereferenced without a check. The HP amount comes
    /// from data.getHpbyUid for the role's uid.
    /// </summary>
    public void RoleHit(GameObject actor, float per) {
        if (_bm == null) {
            return;
        }
        CinemaCharacter descriptor = actor.GetComponent<CinemaCharacter>();
        RoleView roleView = descriptor.CinemaActor.View as RoleView;
        int hp = data.getHpbyUid(roleView.GetController<BattleRoleController>().BattleRole.Data.Uid, per);
        roleView.DecrHPByClip(hp);
    }

    /// <summary>
    /// Camp 0 or 1 returns that side, and any other value joins side 0 and side 1 in that order.
    /// The result is a new list, and it is empty when there is no battle manager.
    /// </summary>
    public List<RoleView> GetTeam(int camp) {
        List<RoleView> list = new List<RoleView>();
        List<RoleView> roles = null;
        if (_bm == null) {
            return list;
        }
        if (camp == 0) {
            roles = _bm.GetRoleViews(0);
        } else if (camp == 1) {
            roles = _bm.GetRoleViews(1);
        } else {
            roles = _bm.GetRoleViews(0);
            roles.AddRange(_bm.GetRoleViews(1));
        }

        for (int i = 0; i < roles.Count; i++) {
            list.Add(roles[i]);
        }

        return list;
    }
    /// <summary>
    /// The parameter is ignored; the method only raises the duel Effect event.
    /// </summary>
    public void ShowLoseEffect(string parma) {
        YKApplication.Instance.GlobalEvent.DispatchEvent(BattleSoloView.EDuelEvent.Effect);
	}

    /// <summary>
    /// Named events map to the IDs that PreLoadAudio chose, and "stop" halts all sound. Any other
    /// id is parsed as an AudioConfig id, so a non-numeric id throws. When Main.Inst exists,
    /// GameAudioManager plays it. Otherwise the AudioConfig table is imported from Resources on
    /// first need and the row's path is played directly.
    /// </summary>
    public override void PlayAudioClip(string id)
    {
        if (id == "leftShow")
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(_leftShow);
            return;
        }
        if (id=="rightShow")
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(_rightShow);
            return;
        }
        if (id == "weaponCrash")
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(_weaponCrash);
            return;
        }
        if (id=="clop")
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(_clop);
            return;
        }
        if (id == "whinny")
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(_whinny);
            return;
        }
        if (id=="left")
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(_leftRoar);
            return;
        }

        if (id == "right")
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(_rightRoar);
            return;
        }

        var audioMgr = YKApplication.Instance.GetManager<AudioManager>();
        //字符串stop，停掉所有声音
        if (id.Equals("stop"))
        {
            audioMgr.StopAllSound();
            return;
        }

        if (Main.Inst != null)
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(long.Parse(id));
        }
        else
        {
            if (!ConfigManager.Instance.IsExistDic<AudioConfig>())
            {
                ConfigManager.Instance.ImportStrInfo<AudioConfig>(Resources.Load<TextAsset>("Config/Game/AudioConfig").text);
            }
            var audioConfig = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(long.Parse(id));
            audioMgr.PlaySound(audioConfig.path);
        }       
    }

    /// <summary>
    /// Collects the GameObjects of every actor cast in the clip, then shows or hides every battle
    /// role that is not in that set, along with the sprite manager's object. A clip with no actors
    /// returns early, so sprites and roles stay untouched.
    /// </summary>
    public void HideOtherRole(bool hide) {
        var roles = _bm.GetRoleViews(-1);
        var actors = GetComponent<CinemaClip>().ActorList;

        if (actors == null || actors.Count == 0)
        {
            return;
        }

        HashSet<UnityEngine.GameObject> allInstance = new HashSet<UnityEngine.GameObject>();

        for (int i = 0; i < actors.Count; i++)
        {
            allInstance.Add(actors[i].GetComponent<CinemaCharacter>().CinemaActor.gameObject);
        }

        for (int i = 0; i < roles.Count; i++)
        {
            if(!allInstance.Contains(roles[i].gameObject))
                roles[i].SetVisible(!hide);
        }

        YKSpriteManager.Instance.gameObject.SetActive(!hide);
    }

    /// <summary>
    /// Resolves _bm here too, in case InitActor has not set it, then applies the clip's switches.
    /// The steps mirror OnClipEnd in reverse.
    /// </summary>
    public override void OnClipPlay()
    {
        if (_bm == null)
            _bm = YKApplication.Instance.GetManager<BattleManager>();

        if (_bm != null && _bm.Battle != null)
        {
            if (_bm.Battle.BattleType == EBattleType.ArenaCounter)
            {
                _bm.GameCamera.gameObject.SetActive(false);
            }

            if (DisableGameCamera) {
                if (GetComponent<CinemaClip>().CameraList.Count > 0) {
                    _bm.EnableGameCamera(false);
                }
            }
            HideOtherRole(HideOther);
            if (StopBattle) {
                _bm.Pause = true;
                UseHightResArmyTexture(true);
            }
            if (_isDuel) {
                _bm.Battle.Scene.DispatchEvent(EBattleEvent.StartSolo);
            }
        }
    }

    /// <summary>
    /// Splits the ID at '@'. For example, "MyTeamUid@1001" becomes GetRoleByUid(1001, 0), and the
    /// "Emeny" prefixes use camp 1. An unknown prefix logs an error and returns null, and an ID
    /// without '@' throws at ids[1].
    /// </summary>
    public override ObjectView LoadPlayer(string playerID)
    {
        string[] ids = playerID.Split('@');

        ObjectView view = null;
        if (ids[0] == "MyTeamIndex")
        {
            view = GetRoleByIndex(int.Parse(ids[1]), 0);
        }
        else if (ids[0] == "EmenyTeamIndex")
        {
            view = GetRoleByIndex(int.Parse(ids[1]), 1);
        }
        else if (ids[0] == "MyTeamUid")
        {
            view = GetRoleByUid(long.Parse(ids[1]), 0);
        }
        else if (ids[0] == "EmenyTeamUid")
        {
            view = GetRoleByUid(long.Parse(ids[1]), 1);
        }
        else if (ids[0] == "HurtRoleIndex")
        {
            view = GetHurtRoleByIndex(int.Parse(ids[1]));
        }
        else
        {
            Log.Error("没有找到对应的剧情人物");
        }

        return view;
    }

    /// <summary>
    /// The index follows GetTeam's order. An index past the end returns null, and a negative index
    /// throws.
    /// </summary>
    private ObjectView GetRoleByIndex(int index, int camp)
    {
        List<RoleView> list = GetTeam(camp);

        if (list == null || list.Count == 0)
        {
            Log.Warning("***没有找到队伍,可能是你没有从正常流程启动***");
            return null;
        }

        if (index < list.Count)
        {
            return list[index];
        }
        return null;
    }

    /// <summary>
    /// Does a linear scan for the first non-null role whose battle data uid matches, and returns
    /// null if none does.
    /// </summary>
    private ObjectView GetRoleByUid(long uid, int camp = -1)
    {
        List<RoleView> list = GetTeam(camp);

        if (list == null || list.Count == 0)
        {
            Log.Warning("***没有找到队伍,可能是你没有从正常流程启动***");
            return null;
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].GetController<BattleRoleController>().BattleRole.Data.Uid == uid)
            {
                return list[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The index is not range-checked, so an index outside hurtlist throws.
    /// </summary>
    private ObjectView GetHurtRoleByIndex(int index) {
        if (data == null) {
            return null;
        }
        return data.hurtlist[index];
    }

    /// <summary>
    /// Follows one of three paths. An actor with a prefab spawns its own view at the actor's local
    /// origin. When a DuelLookManager exists, Actor_dantiao_b gets my view and Actor_dantiao_a gets
    /// the enemy view. In a live battle, the ActorID is rewritten to a uid ID taken from duel
    /// players 0 and 1 and then resolved. Actors with no prefab and an empty ActorID get no view.
    /// </summary>
    public override void InitActor(CinemaCharacter actor)
    {
        var cinemaActor = new BaseCinemaActor();
        actor.CinemaActor = cinemaActor;

        _bm = YKApplication.Instance.GetManager<BattleManager>();

        //如果是需要自己加载的剧情人物
        if (actor.ActorPrefab != null)
        {
            actor.CreateBySelf = true;

            var skinView = SimpleCineamView.Create(actor.ActorPrefab);
            cinemaActor.View = skinView;
            skinView.gameObject.SetActive(true);
            skinView.gameObject.transform.SetParent(actor.transform);
            skinView.gameObject.transform.localPosition = Vector3.zero;
            skinView.gameObject.transform.localEulerAngles = Vector3.zero;
            return;
        }

        if (!string.IsNullOrEmpty(actor.ActorID))
        {
            DuelLookManager duelLookMg = YKApplication.Instance.GetManager<DuelLookManager>();
            if (duelLookMg != null)
            {
                RoleView myView, emenyView;
                duelLookMg.GetDuelView(out myView, out emenyView);
                if (actor.gameObject.name == "Actor_dantiao_b")
                {
                    cinemaActor.View = myView;
                    return;
                }
                else if (actor.gameObject.name == "Actor_dantiao_a")
                {
                    cinemaActor.View = emenyView;
                }
                return;
            }

            if (_bm != null && _bm.Battle != null)
            {
                var duelPlayers = _bm.GetDuelPlayers();
                if (duelPlayers == null)
                {
                    Log.Error("未能获取对阵双方信息，对阵失败！");
                    return;
                }
                // The guard makes the DuelPass handler subscribe once per bridge even when two
                // duel actors come through here. OnDestroy removes the handler.
                if (!_isDuel)
                {
                    _bm.Battle.Scene.AddEvent(EBattleEvent.DuelPass, _onPass);
                }
                _isDuel = true;
                if (actor.gameObject.name == "Actor_dantiao_b")
                {
                    actor.ActorID = "MyTeamUid@" + duelPlayers[0].Data.Uid;               
                    cinemaActor.View = LoadPlayer(actor.ActorID);
                }
                else if (actor.gameObject.name == "Actor_dantiao_a")
                {
                    actor.ActorID = "EmenyTeamUid@" + duelPlayers[1].Data.Uid;
                    cinemaActor.View = LoadPlayer(actor.ActorID);
                }
                return;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_isDuel && _bm != null && _bm.Battle != null && _bm.Battle.Scene != null)
        {
            _bm.Battle.Scene.RemoveEvent(EBattleEvent.DuelPass, _onPass);
        }

        _audioRefs.Clear();
    }

    /// <summary>
    /// The roar IDs are 41 for a non-male role. For a male role, Random.Range(1, 4) gives 1 to 3,
    /// so the roar is 43, 44 or 45. A right role with the same id as the left copies the left roar.
    /// Otherwise a male right role re-rolls until it differs from the left roll. For example, if
    /// the left rolls 2 (44) and the right rolls 2 then 3, the right gets 45. If the left is not
    /// male, roarRdm stays 0 and any roll is accepted.
    /// </summary>
    public void PreLoadAudio(RoleViewConfig leftRole, RoleViewConfig rightRole, long sceneId, Action callAction)
    {
        var lshowConfig = ConfigManager.Instance.GetConfigFromDic<DuelShowAudioConfig>(leftRole.id);
        var rShowConfig = ConfigManager.Instance.GetConfigFromDic<DuelShowAudioConfig>(rightRole.id);
        var sceneConfig = ConfigManager.Instance.GetConfigFromDic<BattleViewConfig>(sceneId);
        var sceneAudio = DuelSceneAudioConfig.GetClopId(sceneConfig.ScenePath);
        _leftShow = lshowConfig.AudioId;
        _rightShow = rShowConfig.AudioId;
        _weaponCrash = DuelWeaponCrashAudioConfig.GetWeaponCrashId(lshowConfig.WeaponType, rShowConfig.WeaponType);
        _clop = sceneAudio.ClopId;
        _whinny = sceneAudio.WhinnyId;
        var roarRdm = 0;
        if (leftRole.sex==0)//男性
        {
            roarRdm = UnityEngine.Random.Range(1, 4);
            _leftRoar = roarRdm + 42;
        }
        else
        {
            _leftRoar = 41;
        }
        if (rightRole.id==leftRole.id)
        {
            _rightRoar = _leftRoar;
        }
        else
        {
            if (rightRole.sex == 0)//男性
            {
                while (true)
                {
                    var roll = UnityEngine.Random.Range(1, 4);
                    if (roll!=roarRdm)
                    {
                        _rightRoar = roll + 42;
                        break;
                    }
                }
            }
            else
            {
                _rightRoar = 41;
            }
        }        
        // Each successful load raises the count, and callAction fires only when the count reaches
        // exactly 7. A load that is skipped for an empty path or returns null means the callback
        // never runs.
        int count = 0;
        System.Action callSelf = delegate()
        {
            count++;
            //加载完所有数据后，触发回调
            if (count==7 && callAction!=null)
            {
                callAction();
            }
        };
        _cacheAudio(_leftShow, callSelf);
        _cacheAudio(_rightShow, callSelf);
        _cacheAudio(_weaponCrash, callSelf);
        _cacheAudio(_clop, callSelf);
        _cacheAudio(_whinny, callSelf);
        _cacheAudio(_leftRoar, callSelf);
        _cacheAudio(_rightRoar, callSelf);
    }

    /// <summary>
    /// When DuelPass is raised, fires the clip's "DestoryClip" animation event and disposes of the
    /// effects on this object.
    /// </summary>
    void _onPass(params object[] args)
    {
        gameObject.GetComponent<CinemaClip>().CallAnimationEvent("DestoryClip");
        GetComponent<EffectHandler>().EffectDispose();
    }

    /// <summary>
    /// 对练预加载
    /// </summary>
    public void PreLoadDummyBattleAudio(Action callAction)
    {
        // Uses the same count-to-seven pattern as PreLoadAudio, but with fixed AudioConfig ids.
        int count = 0;
        System.Action callSelf = delegate ()
        {
            count++;
            //加载完所有数据后，触发回调
            if (count == 7 && callAction != null)
            {
                callAction();
            }
        };
        _cacheAudio(239, callSelf);
        _cacheAudio(38, callSelf);
        _cacheAudio(39, callSelf);
        _cacheAudio(701, callSelf);
        _cacheAudio(808, callSelf);
        _cacheAudio(1001, callSelf);
        _cacheAudio(1002, callSelf);
    }

    /// <summary>
    /// Looks up the row's path and loads it asynchronously. An empty path loads nothing and never
    /// calls callBack.
    /// </summary>
    void _cacheAudio(long id,Action callBack)
    {
        var audioCfg = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(id).path;
        if (!string.IsNullOrEmpty(audioCfg))
        {
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(audioCfg, delegate (object obj)
            {
                // Unity's overloaded == makes this == null true once the component has been
                // destroyed. In that case the loaded resource is dropped, and so is a null result.
                if (obj == null || this==null) //场景已经析构 加载到的暂时缓存不需要
                {
                    return;
                }
                var clip = obj as FResourceRef;
                _audioRefs.Add(clip);
                if (callBack != null) 
                {
                    callBack(); 
                }
            });
        }
    }

    /// <summary>
    /// Runs every update and grounds each actor in the clip.
    /// </summary>
    protected override void OnUpdate()
    {
        if (GetComponent<CinemaClip>() != null && GetComponent<CinemaClip>().ActorList.Count > 0)
        {
            for (int i = 0; i < GetComponent<CinemaClip>().ActorList.Count; i++)
            {
                _updatePosition(GetComponent<CinemaClip>().ActorList[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Casts a ray straight down from y = 100. An actor at (5, 3, 8) above a collider at height 2.5
    /// moves to (5, 2.5, 8). With no hit, y becomes 0. Surfaces above y = 100 are not hit.
    /// </summary>
    void _updatePosition(GameObject view)
    {
        float posX = view.transform.position.x;
        float posZ = view.transform.position.z;
        RaycastHit hit;
        //让射出这条光线的原点位于100米的高空，
        if (Physics.Raycast(new Vector3(posX, 100, posZ), new Vector3(0, -1, 0), out hit))
        {
            view.transform.position = new Vector3(posX, hit.point.y, posZ);
        }
        else
        {
            view.transform.position = new Vector3(posX, 0, posZ);
        }
    }
}
