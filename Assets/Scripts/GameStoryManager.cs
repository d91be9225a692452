/*
 * Plays short scripted story sequences during battles, picked from GameStoryConfig rows when
 * battle-scene or global events fire. Each event handler calls one of the TryGet lookups. On a
 * match, the lookup copies the row's item ids into m_CurrentStoryItemList and makes the row the
 * current config. StartGameStory may first fetch the list of already-played stories from the
 * server, then opens three story windows and parses the first item. PraseStoryItem calls a method
 * on an action object by name through ExcuteMethod, which schedules the next item on a timer.
 * GameStoryEnd records the finished story, dispatches GameStoryEnd (which can chain another
 * story), runs queued callbacks and closes the windows.
 */
using System;
using System.Collections.Generic;

using BattleSystem;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine;
using System.Reflection;
using YoukiaUnity.GUI.AorUI.Core;
using Avatar = BattleSystem.Avatar;


public class GameStoryManager
{
    /// <summary>
    /// Backing field for the lazily created singleton; Dispose sets it to null so the next
    /// s_instanc access builds a fresh instance with empty lists.
    /// </summary>
    private static GameStoryManager _instanc;

    public static GameStoryManager s_instanc
    {
        get
        {
            if (_instanc == null)
            {
                _instanc = new GameStoryManager();
            }
            return _instanc;
        }
    }

    /// <summary>
    /// Set by PlayGameStoty and reset to false in GameStoryEnd; while true, StartGameStory skips
    /// the server progress fetch and GameStoryEnd does not record the story as played.
    /// </summary>
    public bool ManualHandle;
    /// <summary>
    /// Position in m_CurrentStoryItemList of the item being played; reset to 0 each time a story
    /// actually begins in StartGameStory's callback.
    /// </summary>
    private int m_CurrentIndex = 0;
    public long CurGameStoryConfigID
    {
        get {
            // Yields -1 when no story config has been selected yet.
            long configID = m_CurrentGameStoryConfig != null ? m_CurrentGameStoryConfig.id : -1;
            return configID;
        }
    }

    /// <summary>
    /// 是否正在播放剧情
    /// </summary>
    public bool IsPlayStory { get; private set; }
    public long CurrentStoryId
    {
        get
        {
            // Indexes the list directly, so reading it with an empty list or an index past the end
            // throws ArgumentOutOfRangeException.
            return m_CurrentStoryItemList[m_CurrentIndex];
        }
    }

    /// <summary>
    /// Action objects are created on first use in PraseStoryItem and reused afterwards; their
    /// methods are called by the names given in item configs.
    /// </summary>
    private ChatAction m_chatAction;
    private AudioAction audioAciton;
    private AnimationAction m_AnimationAction;
    private PrefaceAction m_PrefaceAction;
    private NarrateAction m_NarrateAction;
    private SceneAction m_SceneAction;
    private CameraAction m_CameraAction;

    /// <summary>
    /// Chosen in BeforeSolo; only its StoryItemList is read, and it does not become
    /// m_CurrentGameStoryConfig.
    /// </summary>
    private GameStorySoloConfig m_CurrentGameStorySoloConfig;

    private GameStoryConfig m_CurrentGameStoryConfig;
    private List<long> m_CurrentStoryItemList = new List<long>();

    private GameStoryItemConfig m_CurrentGameStoryItemConfig;

    private StoryTriggerCondition m_currentStoryTriggerCondition;

    /// <summary>
    /// Ids of stories already played, filled from the server reply in StartGameStory and extended
    /// by SetProgress; IsGameStoryPlayed searches this list.
    /// </summary>
    private List<long> m_AllProgressSidList = new List<long>();
    /// <summary>
    /// Ids finished in this session but not yet sent to the server; emptied by ClearLevelStory once
    /// the server acknowledges SetProgress.
    /// </summary>
    private List<long> m_TempProgressSidList = new List<long>();

    /// <summary>
    /// The pending step that advances to the next item; kept in a field so OnNextGameStory can
    /// cancel its timer and run it at once, and OnShowTheLastGameStoryItem can cancel it.
    /// </summary>
    private Action m_delayCallBack;

    /// <summary>
    /// Callbacks queued by AddCallBack; each runs once at the next ExcuteCallBack and is then
    /// dropped.
    /// </summary>
    private List<CallBack> m_callBackList = new List<CallBack>();

    /// <summary>
    /// Becomes true once an audio item calls PlayMusic; sent as the argument of the
    /// GameStoryEndInOneSecond event.
    /// </summary>
    private bool m_playBGM;

    /// <summary>
    /// 注册剧情触发事件监听
    /// </summary>
    public void OnRegisterListener()
    {
        // Requires the BattleManager to already have a Battle with a Scene; HpPercent is keyed by
        // a StoryTriggerCondition value rather than a battle event enum.
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.AddEvent(EBattleEvent.BattleRoundReady, BattleRoundReady, false, true);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.AddEvent(EBattleEvent.BattleStart, BattleStart, false, true);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.AddEvent(EBattleRoleEvent.RoleSkillCast, UseSkill, false, false);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.AddEvent(StoryTriggerCondition.HpPercent, HpPercent, false, false);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.AddEvent(EBattleRoleEvent.RoleDead, Die, false, false);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.AddEvent(BattleSystem.EBattleEvent.DuelStart, BeforeSolo, false, true);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.AddEvent(BattleSystem.EBattleEvent.DuelEnd, AfterSolo, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(StoryTriggerCondition.GameOver, GameOver, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(StoryTriggerCondition.AfterGameOver, AfterGameOver, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, GameStoryTrigger, false, false);
    }

    public void OnCancelListener()
    {
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.RemoveEvent(EBattleEvent.BattleRoundReady, BattleRoundReady);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.RemoveEvent(EBattleEvent.BattleStart, BattleStart);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.RemoveEvent(EBattleRoleEvent.RoleSkillCast, UseSkill);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.RemoveEvent(StoryTriggerCondition.HpPercent, HpPercent);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.RemoveEvent(BattleSystem.EBattleRoleEvent.RoleDead, Die);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.RemoveEvent(BattleSystem.EBattleEvent.DuelStart, BeforeSolo);
        YKApplication.Instance.GetManager<BattleManager>().Battle.Scene.RemoveEvent(BattleSystem.EBattleEvent.DuelEnd, AfterSolo);
        YKApplication.Instance.GlobalEvent.RemoveEvent(StoryTriggerCondition.GameOver, GameOver);
        YKApplication.Instance.GlobalEvent.RemoveEvent(StoryTriggerCondition.AfterGameOver, AfterGameOver);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryEnd, GameStoryTrigger);
        // Pending finished-story ids are uploaded before the story windows are closed.
        SetProgress();
        ClearView();
    }

    public void ClearView()
    {
        // Closes each window recorded in WindowDic and then empties it; values are copied to an
        // array first so the dictionary is not iterated while windows close.
        if (null != WindowDic && WindowDic.Count > 0)
        {
            GameObject[] objs = new GameObject[WindowDic.Count];
            WindowDic.Values.CopyTo(objs, 0);
            for (int i = 0; i < objs.Length; i++)
            {
                if (null != objs[i])
                {
                    // Uses the GameObject's name, not the dictionary key, so the name must spell
                    // an eWindowType member exactly, or Enum.Parse throws ArgumentException.
                    Def.eWindowType type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), objs[i].name);
                    ShowWindowManager.Instance.CloseUI(type, null);
                }
            }
            WindowDic.Clear();
        }
    }

    /// <summary>
    /// 回合准备阶段（召唤之前）
    /// </summary>
    /// <param name="objs"></param>
    void BattleRoundReady(params object[] objs)
    {
        // The first event argument is the wave number; it is matched against the config's
        // WaveIndex, with BoutId fixed at 1.
        int wave = (int)objs[0];
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.BattleRoundReady, 1, wave))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    /// <summary>
    /// 战斗开始
    /// </summary>
    /// <param name="objs"></param>
    void BattleStart(params object[] objs)
    {
        // Wave index -2 selects battle-start stories; m_battleStart makes StartGameStory hide the
        // scene while the story plays.
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.BattleStart, 1, -2))
        {
            m_battleStart = true;
            StartGameStory();
        }
    }

    /// <summary>
    /// 技能释放完成（当有此技能的角色释放到第几回合,此角色阵营）
    /// </summary>
    /// <param name="objs"></param>
    void UseSkill(params object[] objs)
    {
        // The event arguments are not read; the lookup receives camp 1, role sid 0, skill sid 0
        // and the battle's BattleIndex as the wave, so only configs holding exactly those values
        // can match.
        int camp = 1;
        long roleSid = 0;
        long skilSid = 0;
        if (TryGetGameStoryByLevelIdWithUseSkill(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.UseSkill, 1, YKApplication.Instance.GetManager<BattleManager>().Battle.BattleIndex, camp, roleSid, skilSid))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    void HpPercent(params object[] objs)
    {
        Avatar avatar = objs[0] as Avatar;
        // Passes the avatar's Sid, its Uid and its current-to-max HP ratio; because roleSid is
        // set, the lookup requires the five-field or two-field TriggerCondition form.
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.HpPercent, 1, YKApplication.Instance.GetManager<BattleManager>().Battle.BattleIndex, avatar.Data.Sid, (float)(avatar.Data[ERoleProperty.Hp] / avatar.Data[ERoleProperty.MaxHp]), avatar.Data.Uid))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    /// <summary>
    /// 死亡(角色sid)
    /// </summary>
    /// <param name="objs"></param>
    void Die(params object[] objs)
    {
        Avatar avatar = objs[0] as Avatar;
        // Uses the two-field TriggerCondition form: field [1] must equal the dead role's Sid as
        // text.
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.Die, 1, YKApplication.Instance.GetManager<BattleManager>().Battle.BattleIndex, avatar.Data.Sid))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    public bool IsSolo { get; private set; }

    /// <summary>
    /// Solo stories come from GameStorySoloConfig instead of the level's GameStoryConfig. IsSolo is
    /// set first, so StartGameStory skips the already-played check for them.
    /// </summary>
    void BeforeSolo(params object[] objs)
    {
        IsSolo = true;
        m_CurrentStoryItemList.Clear();

        BattleRole attacker = objs[1] as BattleRole;
        BattleRole target = objs[2] as BattleRole;
        // Stores the attacker's Sid and the target's UUID for readers of SoloRoleIdArray;
        // GameStoryEnd zeroes both.
        SoloRoleIdArray[0] = (ulong)((Avatar)attacker).Data.Sid;
        SoloRoleIdArray[1] = ((SceneObject)target).UUID;
        int n = ConfigManager.Instance.GetConfigDic<GameStorySoloConfig>().Length;
        // The int overload of Random.Range excludes its maximum, so this picks solo config 1, 2 or
        // 3; trial battles always use 4.
        long m_soloIndex = UnityEngine.Random.Range(1, 4);
        if (attacker.Battle.BattleType == EBattleType.Trial)
        {
            m_soloIndex = 4;
        }
        m_CurrentGameStorySoloConfig = ConfigManager.Instance.GetConfigFromDic<GameStorySoloConfig>(m_soloIndex);
        for (int i = 0; i < m_CurrentGameStorySoloConfig.StoryItemList.Length; i++)
        {
            m_CurrentStoryItemList.Add(m_CurrentGameStorySoloConfig.StoryItemList[i]);
        }
        StartGameStory();
    }

    void AfterSolo(params object[] objs)
    {
        // Uses the battle's BattleIndex as the wave index, with BoutId 1.
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.AfterSolo, 1, YKApplication.Instance.GetManager<BattleManager>().Battle.BattleIndex))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    void GameOver(params object[] args)
    {
        // Game-over stories are stored with wave index -1.
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.GameOver, 1, -1))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    void AfterGameOver(params object[] args)
    {
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.AfterGameOver, 1, -1))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    /// <summary>
    /// Listens for the GameStoryEnd event this class dispatches itself. args[0] is the story that
    /// just ended, and a config whose trigger names that id is started next, which lets stories
    /// chain.
    /// </summary>
    void GameStoryTrigger(params object[] args)
    {
        GameStoryConfig config = args[0] as GameStoryConfig;
        if (config == null)
        {
            return;
        }
        if (TryGetGameStoryByGameStoryEnd(LevelModel.Instance.CurrentLevelItemData.config.id, StoryTriggerCondition.GameStoryTrigger, config.id))
        {
            //播放微剧情
            StartGameStory();
        }
    }

    /// <summary>
    /// Scans every GameStoryConfig in array order and takes the first that matches. A row matches
    /// on LevelId, on TriggerCondition[0] read as the condition's int value, and on BoutId and
    /// WaveIndex. When roleSid is not -1, the row must also pass the five-field HP form or the
    /// two-field role form. On a match the current list, config and condition are replaced; on no
    /// match they are left untouched.
    /// </summary>
    private bool TryGetGameStoryByLevelId(long levelId, StoryTriggerCondition storyTriggerCondition, int boutId = -1, int waveIndex = -1, long roleSid = -1,float hpPercent = 0, long roleUid = -1)
    {
        bool haveGameStory = false;
        GameStoryConfig[] configs = ConfigManager.Instance.GetConfigDic<GameStoryConfig>();
        GameStoryConfig gameStoryConfig = null;
        for (int i = 0; i < configs.Length; i++)
        {
            gameStoryConfig = configs[i];
            if ((levelId == gameStoryConfig.LevelId) && ((int)storyTriggerCondition == GameUtils.Str2Int(gameStoryConfig.TriggerCondition[0])) && (gameStoryConfig.BoutId == boutId) &&
                (gameStoryConfig.WaveIndex == waveIndex))
            {
               
                // Resolves to long.Equals(long), so this is true whenever a role sid was supplied
                // by the caller.
                if(!roleSid.Equals(-1))
                {
                    if(gameStoryConfig.TriggerCondition.Length == 5)
                    {
                        // Five-field form: [1] wave and [2] role sid are compared as exact
                        // strings, [3] camp and [4] HP percent are parsed next.
                        if(gameStoryConfig.TriggerCondition[1] == waveIndex.ToString() && gameStoryConfig.TriggerCondition[2] == roleSid.ToString())
                        {
                            BattleRoleData roleData = YKApplication.Instance.GetManager<BattleManager>().GetBattleRoleData(roleUid);
                            if(roleData != null)
                            {
                                int camp = GameUtils.Str2Int(gameStoryConfig.TriggerCondition[3]);
                                float value = GameUtils.Str2Float(gameStoryConfig.TriggerCondition[4]);
                                // The config percent is divided by 100; for example a field of
                                // "50" gives 0.5, so the story triggers once the ratio is 0.5 or
                                // lower and the role is in the configured camp.
                                if ((camp == ((Avatar)roleData.Role).Camp) && hpPercent <= (value/100f))
                                {
                                    haveGameStory = true;
                                    break;
                                }
                            }
                            
                        }
                    }
                    
                    if(gameStoryConfig.TriggerCondition.Length == 2)
                    {
                        if (gameStoryConfig.TriggerCondition[1] == roleSid.ToString())
                        {
                            haveGameStory = true;
                            break;
                        }
                    }

                    // With a role sid supplied, a row that fails both extended forms is skipped,
                    // so it never falls through to the plain match below.
                    continue;
                }

                // Without a role sid, the first row passing the four basic filters wins, whatever
                // extra TriggerCondition fields it has.
                haveGameStory = true;
                break;
            }
        }
        if (haveGameStory)
        {
            // gameStoryConfig still holds the matched row here because the loop exited through
            // break.
            m_CurrentStoryItemList.Clear();
            for (int i = 0; i < gameStoryConfig.StoryItemList.Length; i++)
            {
                m_CurrentStoryItemList.Add(gameStoryConfig.StoryItemList[i]);
            }
            m_CurrentGameStoryConfig = gameStoryConfig;
            m_currentStoryTriggerCondition = storyTriggerCondition;
        }
        return haveGameStory;
    }

    /// <summary>
    /// Skill-cast lookup. After the basic filters, TriggerCondition fields [1] camp, [2] role sid
    /// and [3] skill sid are parsed and must all equal the arguments. A matching row therefore
    /// needs at least four trigger fields, or indexing throws.
    /// </summary>
    private bool TryGetGameStoryByLevelIdWithUseSkill(long levelId, StoryTriggerCondition storyTriggerCondition, int boutId, int waveIndex, int camp, long roleSid, long skilSid)
    {
        bool haveGameStory = false;
        GameStoryConfig[] configs = ConfigManager.Instance.GetConfigDic<GameStoryConfig>();
        GameStoryConfig gameStoryConfig = null;
        for (int i = 0; i < configs.Length; i++)
        {
            gameStoryConfig = configs[i];
            if ((levelId == gameStoryConfig.LevelId) && ((int)storyTriggerCondition == GameUtils.Str2Int(gameStoryConfig.TriggerCondition[0])) && (gameStoryConfig.BoutId == boutId) &&
                (gameStoryConfig.WaveIndex == waveIndex))
            {
                int configCamp = GameUtils.Str2Int(gameStoryConfig.TriggerCondition[1]);
                long configRoleSid = GameUtils.Str2Long(gameStoryConfig.TriggerCondition[2]);
                long configSkillSid = GameUtils.Str2Long(gameStoryConfig.TriggerCondition[3]);

                haveGameStory = configCamp.Equals(camp) && configRoleSid.Equals(roleSid) && configSkillSid.Equals(skilSid);
                if (haveGameStory)
                {
                    break;
                }
            }
        }
        if (haveGameStory)
        {
            m_CurrentStoryItemList.Clear();
            for (int i = 0; i < gameStoryConfig.StoryItemList.Length; i++)
            {
                m_CurrentStoryItemList.Add(gameStoryConfig.StoryItemList[i]);
            }
            m_CurrentGameStoryConfig = gameStoryConfig;
            m_currentStoryTriggerCondition = storyTriggerCondition;
        }
        return haveGameStory;
    }

    /// <summary>
    /// Chained-story lookup. It ignores BoutId and WaveIndex and matches TriggerCondition[1],
    /// parsed as a long, against the id of the story that just ended.
    /// </summary>
    private bool TryGetGameStoryByGameStoryEnd(long levelId, StoryTriggerCondition storyTriggerCondition, long lastStoryId)
    {
        bool haveGameStory = false;
        GameStoryConfig[] configs = ConfigManager.Instance.GetConfigDic<GameStoryConfig>();
        GameStoryConfig gameStoryConfig = null;
        for (int i = 0; i < configs.Length; i++)
        {
            gameStoryConfig = configs[i];
            if ((levelId == gameStoryConfig.LevelId) && ((int)storyTriggerCondition == GameUtils.Str2Int(gameStoryConfig.TriggerCondition[0])))
            {
                long configStoryId = GameUtils.Str2Long(gameStoryConfig.TriggerCondition[1]);
                if (configStoryId == lastStoryId)
                {
                    haveGameStory = true;
                    break;
                }
            }
        }
        if (haveGameStory)
        {
            m_CurrentStoryItemList.Clear();
            for (int i = 0; i < gameStoryConfig.StoryItemList.Length; i++)
            {
                m_CurrentStoryItemList.Add(gameStoryConfig.StoryItemList[i]);
            }
            m_CurrentGameStoryConfig = gameStoryConfig;
            m_currentStoryTriggerCondition = storyTriggerCondition;
        }
        return haveGameStory;
    }

    /// <summary>
    /// Calls a public method by name through reflection, turning each config string into the
    /// parameter's type. Strings lose their double quotes; int, long and float are parsed; Vector3
    /// and Vector2 are split on commas. Parameters with no config value get null, 0 or zero
    /// vectors, and other parameter types stay null. After the call, the next item is scheduled.
    /// </summary>
    private void ExcuteMethod(object obj, string methodName, string[] parameterValues)
    {
        MethodInfo method = obj.GetType().GetMethod(methodName.Trim());
        if (method == null)
        {
            Log.Error("the " + obj.GetType().FullName + "  has no method::" + methodName);
            return;
        }
        ParameterInfo[] parameterInfos = method.GetParameters();
        // Config values may be fewer than the parameters but not more; for example Method(string,
        // int) with ["\"hi\""] is invoked as ("hi", 0).
        if (parameterInfos.Length >= parameterValues.Length)
        {
            var parameterValueArray = new object[parameterInfos.Length];

            for (int i = 0; i < parameterInfos.Length; i++)
            {
                if (parameterInfos[i].ParameterType == typeof(string))
                {
                    if (i >= parameterValues.Length)
                    {
                        parameterValueArray[i] = null;
                    }
                    else
                    {
                        parameterValueArray[i] = parameterValues[i].Replace("\"", "");
                    }
                }
                else if (parameterInfos[i].ParameterType == typeof(int))
                {
                    if (i >= parameterValues.Length)
                    {
                        parameterValueArray[i] = 0;
                    }
                    else
                    {
                        parameterValueArray[i] = GameUtils.Str2Int(parameterValues[i]);
                    }
                }
                else if (parameterInfos[i].ParameterType == typeof(long))
                {
                    if (i >= parameterValues.Length)
                    {
                        parameterValueArray[i] = 0L;
                    }
                    else
                    {
                        parameterValueArray[i] = GameUtils.Str2Long(parameterValues[i]);
                    }
                }
                else if (parameterInfos[i].ParameterType == typeof(float))
                {
                    if (i >= parameterValues.Length)
                    {
                        parameterValueArray[i] = 0f;
                    }
                    else
                    {
                        parameterValueArray[i] = GameUtils.Str2Float(parameterValues[i]);
                    }
                }
                else if (parameterInfos[i].ParameterType == typeof(Vector3))
                {
                    if (i >= parameterValues.Length)
                    {
                        parameterValueArray[i] = Vector3.zero;
                    }
                    else
                    {
                        parameterValueArray[i] = GameUtils.Str2Vector3(parameterValues[i], ',');
                    }
                }
                else if (parameterInfos[i].ParameterType == typeof(Vector2))
                {
                    if (i >= parameterValues.Length)
                    {
                        parameterValueArray[i] = Vector2.zero;
                    }
                    else
                    {
                        parameterValueArray[i] = GameUtils.Str2Vector2(parameterValues[i], ',');
                    }
                }
            }
            method.Invoke(obj, parameterValueArray);
            // The next item is scheduled only while a story is still marked as playing; if
            // IsPlayStory is false after the call, the sequence stops here.
            if (IsPlayStory)
            {
                // An index already past the end ends the story instead of reading a missing item.
                if (m_CurrentIndex + 1 > m_CurrentStoryItemList.Count)
                {
                    GameStoryEnd();
                    return;
                }
                m_CurrentGameStoryItemConfig = ConfigManager.Instance.GetConfigFromDic<GameStoryItemConfig>(m_CurrentStoryItemList[m_CurrentIndex]);
                if (null != m_CurrentGameStoryItemConfig)
                {
                    // The wait before the next item comes from the current item's
                    // NextEventDelayTime; the fade-out timer is recalculated at the same point.
                    float delayTime = m_CurrentGameStoryItemConfig.NextEventDelayTime;
                    IsGameStoryEndInOneSecond();
                    // When it fires, the closure moves to the next item, or ends the story after
                    // the last one.
                    m_delayCallBack = delegate
                    {
                        m_CurrentIndex++;
                        if (m_CurrentIndex < m_CurrentStoryItemList.Count)
                        {
                            PraseStoryItem();
                        }
                        else
                        {
                            GameStoryEnd();
                        }
                    };
                    TimerManager.AddTimer(delayTime, m_delayCallBack, true);
                }
                else
                {
                    Log.Error("the game story item " + m_CurrentStoryItemList[m_CurrentIndex] + "  not exist.");
                }
            }
            return;
        }
        // When config values outnumber the parameters, nothing is invoked and no timer is set, so
        // the story does not advance on its own.
        Log.Error(obj.GetType().FullName + " 's " + methodName + "  parameter number is less than the config setting");
    }

    /// <summary>
    /// Runs the item at m_CurrentIndex: its StoryItemType picks the action object, and its
    /// HandleMethod and MethodPars say what to call. An item id with no config is logged and the
    /// next index is parsed recursively.
    /// </summary>
    private void PraseStoryItem()
    {
        long id = m_CurrentStoryItemList[m_CurrentIndex];
        GameStoryItemConfig config = ConfigManager.Instance.GetConfigFromDic<GameStoryItemConfig>(id);
        if (config != null)
        {
            bool pauseBattle = config.IsNeedPauseBattle == 1;
            switch (((GameStoryItemType)config.StoryItemType))
            {
                case GameStoryItemType.StoryAudio:
                    if (audioAciton == null)
                    {
                        audioAciton = new AudioAction();    
                    } 
                    ExcuteMethod(audioAciton, config.HandleMethod, config.MethodPars);
                    // Records that background music was started, so the fade-out event can report
                    // it.
                    if (config.HandleMethod.Equals("PlayMusic"))
                    {
                        m_playBGM = true;
                    }
                    break;

                case GameStoryItemType.StoryChat:
                    if (m_chatAction == null)
                    {
                        m_chatAction = new ChatAction();
                    }
                    ExcuteMethod(m_chatAction, config.HandleMethod, config.MethodPars);
                    break;

                case GameStoryItemType.StoryAnimation:
                    if(m_AnimationAction == null)
                    {
                        m_AnimationAction = new AnimationAction();
                    }
                    ExcuteMethod(m_AnimationAction, config.HandleMethod, config.MethodPars); 
                    break;

                case GameStoryItemType.Preface:
                      if (m_PrefaceAction == null)
                      {
                          m_PrefaceAction = new PrefaceAction();
                      }
                      ExcuteMethod(m_PrefaceAction, config.HandleMethod, config.MethodPars);
                      break;
                case GameStoryItemType.Narrate:
                      if (m_NarrateAction == null)
                      {
                          m_NarrateAction = new NarrateAction();
                      }
                      ExcuteMethod(m_NarrateAction, config.HandleMethod, config.MethodPars);
                      break;
                case GameStoryItemType.Scene:
                      if (m_SceneAction == null)
                      {
                          m_SceneAction = new SceneAction();
                      }
                      ExcuteMethod(m_SceneAction, config.HandleMethod, config.MethodPars);
                      break;
                case GameStoryItemType.Camera:
                      if (m_CameraAction == null)
                      {
                          m_CameraAction = new CameraAction();
                      }
                      ExcuteMethod(m_CameraAction, config.HandleMethod, config.MethodPars);
                      break;
                // Unknown item types call nothing, so no next-item timer is scheduled either.
                default:
                    break;
            }
        }
        else
        {
            Log.Error("没有找到 id 名为 " + id + " 的剧情");
            m_CurrentIndex++;
            PraseStoryItem();
        }
    }

    public bool OnHaveGameStory(StoryTriggerCondition type, int waveIndex = -1)
    {
        // A match replaces the current story list and config even when this returns false because
        // the story was already played.
        if (TryGetGameStoryByLevelId(LevelModel.Instance.CurrentLevelItemData.config.id, type, 1, waveIndex) && m_CurrentGameStoryConfig != null
            && !IsGameStoryPlayed(m_CurrentGameStoryConfig.id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the story already selected in m_CurrentStoryItemList and m_CurrentGameStoryConfig. A
    /// call while a story plays is ignored. The actual start is wrapped in _callBack so it can wait
    /// for the server's played-story list.
    /// </summary>
    public void StartGameStory()
    {
        if(IsPlayStory)
        {
            return;
        }

        // A stored StoryState of 1 skips playback entirely: IsPlayStory stays false and queued
        // callbacks run at once.
        if(PlayerPrefs.GetInt("StoryState") == 1)
        {
            ExcuteCallBack();
            return;
        }
        m_playBGM = false;
        //设置IsPlayStory必须在dispatch之前
        IsPlayStory = true;
        // The IsSolo test only gates the m_battleStart check; the scene is hidden only for
        // battle-start stories.
        if (IsSolo || m_battleStart)
        {
            if(m_battleStart)
            {
                SceneAction sceneAciton = new SceneAction();
                sceneAciton.Hide();
            }
        }
        // Both branches dispatch the same event with the current config.
        if (IsSolo)
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GameStoryStart, m_CurrentGameStoryConfig);
        }
        else
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GameStoryStart, m_CurrentGameStoryConfig);
        }

        CallBack _callBack = delegate
        {
            // A non-solo story the player has already seen is skipped. The scene is shown again
            // for a battle-start story and GameStoryEnd is dispatched, so chained stories can
            // still fire. Queued callbacks then run.
            if(!IsSolo && m_CurrentGameStoryConfig != null && IsGameStoryPlayed(m_CurrentGameStoryConfig.id))
            {
                if(m_battleStart)
                {
                    m_battleStart = false;
                    SceneAction sceneAciton = new SceneAction();
                    sceneAciton.Show();
                }
                IsPlayStory = false;
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GameStoryEnd, m_CurrentGameStoryConfig);
                ExcuteCallBack();
                return;
            }
            // Set again because this closure may run later, after the server reply.
            IsPlayStory = true;
            m_CurrentIndex = 0;
            if(!IsSolo)
            {
                if(m_battleStart)
                {
                    m_battleStart = false;
                    SceneAction sceneAciton = new SceneAction();
                    sceneAciton.Hide();
                }
                
            }
            //显示剧情框架
            Def.eWindowType _type = Def.eWindowType.GameStoryChatWindow;
            // Only the chat window's key is checked; if it is present, all windows are assumed
            // open and the first item plays immediately.
            if (s_instanc.WindowDic.ContainsKey(_type.ToString()))
            {
                PraseStoryItem();
                return;
            }
            // The three windows open one after another in nested callbacks (chat, preface,
            // description). Each gets a WindowDic entry, and the first item is parsed only after
            // the last window opens.
            ShowWindowManager.Instance.OpenUIWindow(_type, delegate(AorSwitchableUI chatWindow)
            {
                WindowDic.Add(_type.ToString(), chatWindow.gameObject);
                _type = Def.eWindowType.GameStoryPrefaceWindow;
                ShowWindowManager.Instance.OpenUIWindow(_type, delegate(AorSwitchableUI prefaceWindow)
                {
                    WindowDic.Add(_type.ToString(), prefaceWindow.gameObject);
                    _type = Def.eWindowType.GameStoryDescWindow;
                    ShowWindowManager.Instance.OpenUIWindow(_type, delegate(AorSwitchableUI descWindow)
                    {
                        WindowDic.Add(_type.ToString(), descWindow.gameObject);
                        PraseStoryItem();
                    });
                });
            });
        };

        if (!ManualHandle)
        {
            // The played-story list is fetched only while it is empty, and only when
            // AlwaysGameStory is 0; manual plays never wait for it.
            if (m_AllProgressSidList.Count.Equals(0) && PlayerPrefs.GetInt("AlwaysGameStory") == 0)
            {
                //防止再登陆接口没有回复就打开剧情进入战斗
                long levelId = LevelModel.Instance.CurrentLevelItemData.config.id;
                // Level 610000 and a missing player Uid skip the server request and start
                // immediately.
                if (!levelId.Equals(610000) && PlayerModel.Inst.Uid != null)
                {
                    // Each reply element is parsed to a long and added to the played list before
                    // the story starts, so this method returns without playing until the reply
                    // arrives.
                    GameNetBase.getNet<GameStoryNet>().GetProgress(delegate (ErlArray erlArray)
                    {
                        for (int i = 0; i < erlArray.Value.Length; i++)
                        {
                            m_AllProgressSidList.Add(GameUtils.Str2Long(erlArray.Value[i].getValueString()));
                        }
                        _callBack();
                    });
                    return;
                }
            }
        }
        _callBack();
    }

    /// <summary>
    /// Jumps to the last item and cancels the pending advance; after that item runs, ExcuteMethod's
    /// guard or timer ends the story.
    /// </summary>
    public void OnShowTheLastGameStoryItem()
    {
        m_CurrentIndex = m_CurrentStoryItemList.Count - 1;
        TimerManager.RemoveTimer(m_delayCallBack);
        m_delayCallBack = null;
        PraseStoryItem();
    }

    /// <summary>
    /// Skips the remaining wait for the current item by cancelling its timer and advancing
    /// immediately; does nothing if no advance is pending.
    /// </summary>
    public void OnNextGameStory()
    {
        TimerManager.RemoveTimer(m_delayCallBack);
        if (m_delayCallBack != null)
        {
            m_delayCallBack();
        }
    }

    /// <summary>
    /// Ends the current story. The playing flag, solo ids, sounds and scene visibility are reset
    /// before GameStoryEnd is dispatched. The dispatch may start a chained story, so cleanup only
    /// happens if none did.
    /// </summary>
    private void GameStoryEnd()
    {
        SoloRoleIdArray[0] = 0;
        SoloRoleIdArray[1] = 0;
        IsPlayStory = false;
        // A story counts as newly played only when started by an event, not solo, not seen before,
        // and AlwaysGameStory is 0.
        if (!ManualHandle && !IsSolo && !IsGameStoryPlayed(m_CurrentGameStoryConfig.id) && PlayerPrefs.GetInt("AlwaysGameStory") == 0)
        {
            long id = LevelModel.Instance.CurrentLevelItemData.config.id;
            if (!id.Equals(610000) && PlayerModel.Inst.Uid != null)
            {
                m_TempProgressSidList.Add(m_CurrentGameStoryConfig.id);
            }
        }
        if (IsSolo)
        {
            IsSolo = false;
        }
        SceneAction sceneAciton = new SceneAction();
        sceneAciton.Show();

        m_delayCallBack = null;
        ManualHandle = false;
        GameAudioManager.Inst.StopAllSound();
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GameStoryEnd, m_CurrentGameStoryConfig);
        // A chained story started during the dispatch set IsPlayStory again; returning keeps the
        // windows open and leaves callbacks queued for that story's end.
        if (IsPlayStory)
        {
            return;
        }
        ExcuteCallBack();
        TimerManager.RemoveTimer(GameStoryEndInOneSecond);
        ClearView();
    }

    /// <summary>
    /// Story windows keyed by eWindowType name; filled as StartGameStory opens them and emptied by
    /// ClearView.
    /// </summary>
    public Dictionary<string, GameObject> WindowDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Sums NextEventDelayTime from the current item to the end and schedules the fade-out event
    /// that much earlier than the story's end. For example, remaining delays 2, 1.5 and 3 give 6.5;
    /// with a fade time of 1 the event fires after 5.5 seconds. Each call replaces the previous
    /// timer, but only when the total exceeds the fade time.
    /// </summary>
    private void IsGameStoryEndInOneSecond()
    {
        float totalTime = 0;
        for (int i = m_CurrentIndex; i < m_CurrentStoryItemList.Count; i++)
        {
            GameStoryItemConfig config = ConfigManager.Instance.GetConfigFromDic<GameStoryItemConfig>(m_CurrentStoryItemList[i]);
            totalTime += config.NextEventDelayTime;
        }
        float delay = GameUtils.Str2Float(GameUtils.GetGlobalDef(GlobalDef.StoryFadeOutTime));
        if (totalTime > delay)
        {
            TimerManager.RemoveTimer(GameStoryEndInOneSecond);
            TimerManager.AddTimer(totalTime - delay, GameStoryEndInOneSecond, true, false);
        }
    }

    private void GameStoryEndInOneSecond()
    {
        // Tells listeners the story is about to end and whether background music was started.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GameStoryEndInOneSecond, m_playBGM);
    }

    /// <summary>
    /// Moves pending ids into the played list at once and sends them as one comma-joined string;
    /// for example ids 101 and 102 become "101,102". The pending list is cleared only when the
    /// server replies.
    /// </summary>
    private void SetProgress()
    {
        int count = m_TempProgressSidList.Count;
        if (count > 0)
        {
            string seids = "";
            for (int i = 0; i < count; i++)
            {
                m_AllProgressSidList.Add(m_TempProgressSidList[i]);
                seids += m_TempProgressSidList[i];
                if (i != count - 1)
                {
                    seids += ",";
                }
            }
            GameNetBase.getNet<GameStoryNet>().SetProgress(seids, delegate
            {
                ClearLevelStory(); 
            });
        }
    }

    public void ClearLevelStory()
    {
        m_TempProgressSidList.Clear();
    }

    private void ExcuteCallBack()
    {
        // The queue is copied and cleared before any callback runs, so callbacks added while these
        // run wait for the next call; null entries are skipped.
        CallBack[] callBacks = m_callBackList.ToArray();
        m_callBackList.Clear();
        for (int i = callBacks.Length, j = 0; j < i; j++)
        {
            if (callBacks[j] != null)
            {
                callBacks[j]();
            }
        }
    }

    public void AddCallBack(CallBack callBack)
    {
        m_callBackList.Add(callBack);
    }

    private bool IsGameStoryPlayed(long sid)
    {
        return m_AllProgressSidList.Contains(sid);
    }

    /// <summary>
    /// Plays the story with the given sid on request, bypassing event triggers and the played-story
    /// check. An unknown sid still runs the callback at once and logs an error. Otherwise the
    /// callback is queued before StartGameStory, so it runs when the story ends, or at once if
    /// StoryState skips playback.
    /// </summary>
    public void PlayGameStoty(long sid, CallBack callBack)
    {
        GameStoryConfig config = ConfigManager.Instance.GetConfigFromDic<GameStoryConfig>(sid);
        if (config == null)
        {
            if (callBack != null)
            {
                callBack();
            }
            Log.Error("Can not find the GameStory with sid " + sid);
            return;
        }
        m_CurrentStoryItemList.Clear();
        for (int i = 0; i < config.StoryItemList.Length; i++)
        {
            m_CurrentStoryItemList.Add(config.StoryItemList[i]);
        }
        m_CurrentGameStoryConfig = config;
        m_currentStoryTriggerCondition = StoryTriggerCondition.Handle;
        ManualHandle = true;
        if (callBack != null)
        {
            AddCallBack(callBack);
        }
        StartGameStory();
    }

    /// <summary>
    /// Set when a battle-start story is found; makes StartGameStory hide the scene and is cleared
    /// once that story begins or is skipped.
    /// </summary>
    bool m_battleStart;

    /// <summary>
    /// Clears both progress lists and shuts the current story down. If a story is playing, it jumps
    /// to the last item; otherwise the windows close. The singleton reference is dropped so the
    /// next access creates a new instance.
    /// </summary>
    public void Dispose()
    {
        m_AllProgressSidList.Clear();
        m_TempProgressSidList.Clear();
        if (IsPlayStory)
        {
            OnShowTheLastGameStoryItem();
        }
        else
        {
            ClearView();
        }
        
        _instanc = null;
    }

    /// <summary>
    /// During a solo story, [0] holds the attacker's Sid and [1] the target's UUID; both are zeroed
    /// when any story ends.
    /// </summary>
    public ulong[] SoloRoleIdArray = new ulong[2];
}
