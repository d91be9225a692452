/*
 * Wraps the application's AudioManager to play sounds and background music by AudioConfig ID or
 * raw path, and picks the background track from the current stage, scene type and early-warning
 * state. Init must run first: it caches the AudioManager and subscribes to global events. Stage
 * switches, difficulty changes, season updates and queue changes lead to PlayCurrentMusic, which
 * chooses an ID and hands it to SelectivePlayBGMusic. That method only loads the track while a
 * story plays, defers playback to the stage-finished callback while loading shows, or plays it at
 * once. An optional ambient clip repeats on a lazily created 3D AudioSource with random gaps, and
 * Dispose unsubscribes, destroys that object and clears the singleton.
 */
using System;
using Youkia;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.Audio;
using YoukiaUnity.Resource;
using YoukiaUnity.Stage;
using YoukiaCore;
using FrameWork;
using Demo.Stage;

/// <summary>
/// 声音管理类,负责游戏中的音乐与音效的播放
/// 将播放功能统一到这个管理类后,不会在通过load来播放声音了,统一到YKApplcation中
/// </summary>
public class GameAudioManager
{
    /// <summary>
    /// Created on first access and created again after Dispose sets mInst to null.
    /// </summary>
    public static GameAudioManager Inst
    {
        get
        {
            if (mInst == null)
            {
                mInst = new GameAudioManager();
            }
            return mInst;
        }
    }

    /// <summary>
    /// Private, so instances come only through Inst.
    /// </summary>
    private GameAudioManager()
    {
    }

    ~GameAudioManager()
    {
    }

    /// <summary>
    /// Must run before any config-ID play, stop or fade call, because those use the cached
    /// mAudioManager; PlaySound, PlayMusic and StopMusic fetch the manager on each call instead.
    /// </summary>
    public void Init()
    {
        mAudioManager = YKApplication.Instance.GetManager<AudioManager>();

        InitEvent();
    }

    /// <summary>
    /// Called from the mEnvirMusicAudioSource getter when no source exists. The source is
    /// registered with the AudioManager's self-controlled list. Looping is off because
    /// StartRandom3DAudio replays the clip itself on a timer.
    /// </summary>
    public void InitEnvirObj()
    {
        GameObject obj = new GameObject("EnvirMusic");
        m_EnvirMusicAudioSource = obj.AddComponent<AudioSource>();
        mAudioManager.AddToSelfCrlAudioSource(m_EnvirMusicAudioSource);
        m_EnvirMusicAudioSource.loop = false;
        m_EnvirMusicAudioSource.rolloffMode = AudioRolloffMode.Linear;

    }

    /// <summary>
    /// Frame of the last accepted play of config ID 10; -1 means none yet.
    /// </summary>
    private int mCurFrmae = -1;

    /// <summary>
    /// Dispose removes exactly these eight handler pairs, so any event added here needs a matching
    /// RemoveEvent there.
    /// </summary>
    public void InitEvent()
    {
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.SwitchStage, PlayCurrentMusic);
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, PlayBGMusicEnemyEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryStart, PlayBGMusicStoryStartEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, PlayBGMusicStoryEndEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.FB_LevelDifChange, PlayCurrentMusic);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.Season_Update, PlayCurrentMusic);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEndInOneSecond, GradualMusic);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.BattleEndInSeconds, BattleEndFadeOut);

    }

    /// <summary>
    /// Looks up the AudioConfig path for the ID and plays it as a sound effect; an empty path does
    /// nothing. Only ID 10 is filtered, e.g. two calls in frame 500 play it once, while a call in
    /// frame 501 plays again.
    /// </summary>
    public void PlaySoundWithConfigID(long _ID)
    {
        if (_ID == 10)// 同一帧播放相同音乐屏蔽
        {
            if (mCurFrmae == Time.frameCount)
            {
                return;
            }
            mCurFrmae = Time.frameCount;
        }



        string audioPath = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(_ID).path;
        if (string.IsNullOrEmpty(audioPath))
        {
            return;
        }

        mAudioManager.PlaySound(audioPath, null);
    }

    /// <summary>
    /// 播放Bg音乐
    /// </summary>
    public void PlayBGMusicWithConfigID(long _ID)
    {
        // Same lookup as PlaySoundWithConfigID, but sent to the music channel and with no
        // same-frame filter.
        string audioPath = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(_ID).path;
        if (string.IsNullOrEmpty(audioPath))
        {
            return;
        }

        mAudioManager.PlayMusic(audioPath);
    }

    /// <summary>
    /// 只加载，不播放Bg音乐
    /// </summary>
    public void JustLoadBGMusicWithConfigID(long _ID)
    {
        // Used by SelectivePlayBGMusic while a story plays, so the track is loaded but does not
        // sound.
        string audioPath = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(_ID).path;
        if (string.IsNullOrEmpty(audioPath))
        {
            return;
        }

        mAudioManager.JustLoadMusic(audioPath);
    }

    /// <summary>
    /// Returns the path as stored, which may be empty, without the empty check the play methods
    /// apply.
    /// </summary>
    public string GetAudioPathWithConfigID(long _ID)
    {
        string audioPath = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(_ID).path;
        return audioPath;
    }
    /// <summary>
    /// 剧情开始,播放对应的声音
    /// </summary>
    private void PlayBGMusicStoryStartEvent(params object[] _Args)
    {
        // A first argument that is not a GameStoryConfig is ignored; music stops only when the
        // story config asks for it.
        GameStoryConfig StoryArgs = _Args[0] as GameStoryConfig;
        if (StoryArgs == null)
        {
            return;
        }

        if (StoryArgs.IsNeedStopBGM)
        {
            StopBGMusic();
        }
    }


    /// <summary>
    /// 剧情结束,播放对应的声音
    /// </summary>
    private void PlayBGMusicStoryEndEvent(params object[] _Args)
    {
        // Mirrors the start handler: if the story stopped the BGM, the scene's music is chosen and
        // started again when the story ends.
        GameStoryConfig StoryArgs = _Args[0] as GameStoryConfig;
        if (StoryArgs == null)
        {
            return;
        }
        if (StoryArgs.IsNeedStopBGM)
        {
            PlayCurrentMusic();
        }
    }

    /// <summary>
    /// 敌人事件触发播放对应声音
    /// </summary>
    private void PlayBGMusicEnemyEvent(params object[] _Args)
    {
        // While the last opened stage belongs to LevelPage, queue changes leave the music as it
        // is.
        if (YKApplication.Instance.GetManager<StageManager>().CurrentLastOpenStage.Config.ParentComponent == "LevelPage")
        {//打本界面进入战斗声音错乱的问题
            return;
        }

        // An empty argument list or an army-end message refreshes both warning dictionaries first,
        // then re-picks the music, which reads CityEarlyWarningModel again.
        if (_Args == null || _Args.Length == 0 || CityEarlyWarningModel.Inst.IsArmyEndForMe(_Args) || CityEarlyWarningModel.Inst.IsOtherServerArmyEndForMe(_Args))//战斗消息
        {
            CityEarlyWarningModel.Inst.UpdateNeedDic();
            CityEarlyWarningModel.Inst.UpdateOtherNeedDic();
            PlayCurrentMusic();
        }
        
    }

    /// <summary>
    /// Chooses ID 61 while either enemy-end check is true, otherwise the season's map audio.
    /// Ambient state is left as the last PlayCurrentMusic set it, and SelectivePlayBGMusic acts on
    /// it.
    /// </summary>
    public void PlayGuideMapMusic()
    {
        long audiopath = 64;
        if (CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe())//战斗消息
        {
            audiopath = 61;
        }
        else
        {
            audiopath = SeasonModel.Instance.GetCurSeasonConfig().mapAudioPath;
        }

        SelectivePlayBGMusic(audiopath);
    }

    /// <summary>
    /// Picks a config ID from the stage's ParentComponent first (level page by difficulty, login,
    /// role select or create), then from the scene type; -1 means no BGM call. E.g. LevelPage at
    /// Difficulty gives 63, and RoleSelect gives 67.
    /// </summary>
    private void PlayCurrentMusic(params object[] _Args)
    {
        SceneType _SceneType = YKApplication.Instance.GetManager<StageManager>().CurSceneType;

        StageConfig stageinfo = YKApplication.Instance.GetManager<StageManager>().CurrentStage.Config;
        long _BGMusicID = -1;
        // The ambient path is cleared here and set again only in MainGame without an enemy
        // warning, when the season gives an ID other than -1.
        mOldEnvirMusic = mNowEnvirMusic;
        mNowEnvirMusic = null;
        if (stageinfo.ParentComponent == "LevelPage")
        {
            // A difficulty outside these three cases leaves -1, so no track is played.
            switch (LevelModel.Instance.CurrentDiffcultyType)
            {
                case LevelDifficultyType.Normal:
                    _BGMusicID = 62;
                    break;
                case LevelDifficultyType.Difficulty:
                    _BGMusicID = 63;
                    break;
                case LevelDifficultyType.purgatory:
                    _BGMusicID = 64; break;
            }

        }
        else if (stageinfo.ParentComponent == "TS_LoginPage")
        {
            _BGMusicID = 56;
        }
        else if (stageinfo.ParentComponent == "RoleSelect")
        {
            _BGMusicID = 67;
        }
        else if (stageinfo.ParentComponent == "RoleCreate")
        {
            _BGMusicID = 67;
        }
        else
        {
            switch (_SceneType)
            {
                case SceneType.None:
                    break;

                case SceneType.MainGame:
                    if (CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe())//战斗消息
                    {
                        _BGMusicID = 61;
                    }
                    else
                    {
                        _BGMusicID = SeasonModel.Instance.GetCurSeasonMainAudioPath();
                        long envirID = SeasonModel.Instance.GetCurSeasonMainEnvirAudioPath();
                        if (envirID == -1)
                        {
                            mNowEnvirMusic = null;
                        }
                        else
                        {
                            mNowEnvirMusic = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(envirID).path;
                            mNowEnvirPostion = SeasonModel.Instance.GetCurSeasonMainEnvirAudioPosition();
                        }
                    }
                    break;

                case SceneType.MapView:
                    if (CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe())//战斗消息
                    {
                        _BGMusicID = 61;
                    }
                    else
                    {
                        _BGMusicID = SeasonModel.Instance.GetCurSeasonMapAudioPath();
                    }
                    break;

                // In Battle with IsInBattle set, the AudioManager's current music path is replayed
                // and the method returns before SelectivePlayBGMusic, so the ambient loop is
                // neither stopped nor started. Otherwise it falls through with -1, which stops the
                // ambient loop and plays no track.
                case SceneType.Battle:
                    if (IsInBattle)
                    {
                        YKApplication.Instance.GetManager<AudioManager>().PlayMusic(YKApplication.Instance.GetManager<AudioManager>().GetCurrentMusicPath());
                        return; //战斗音乐播放中，才放播放音乐）
                    }
                    break;
            }
        }
        SelectivePlayBGMusic(_BGMusicID);
    }

    private void SelectivePlayBGMusic(long _PlayMusicID)
    {
        // mIsPlayEnvirMusic is set before any branch, so the asynchronous load callback in
        // Play3DAudioClip reads the latest decision.
        if (string.IsNullOrEmpty(mNowEnvirMusic))
        {
            mIsPlayEnvirMusic = false;
            EndRandom3DAudio();
        }
        else
        {
            mIsPlayEnvirMusic = true;
        }

        // During a story the track is only loaded, and no ambient clip is started.
        if (GameStoryManager.s_instanc.IsPlayStory == true)
        {
            if (_PlayMusicID != -1)
            {
                JustLoadBGMusicWithConfigID(_PlayMusicID);
            }
        }
        else if (LoadingController.IsShowLoading)
        {
            // Assigning replaces any earlier callback, so only the latest request runs when
            // loading ends. _PlayMusicID is captured now, but the story flag, mNowEnvirMusic and
            // mNowEnvirPostion are read when the callback runs.
            GameStage.StageFinishedCallBack = () =>
            {
                if (GameStoryManager.s_instanc.IsPlayStory == true)
                {
                    if (_PlayMusicID != -1)
                    {
                        JustLoadBGMusicWithConfigID(_PlayMusicID);
                    }
                }
                else
                {
                    if (_PlayMusicID != -1)
                    {
                        PlayBGMusicWithConfigID(_PlayMusicID);
                    }
                    Play3DAudioClip(mNowEnvirMusic, mNowEnvirPostion);
                }
                
            };
        }
        else 
        {
            if (_PlayMusicID != -1)
            {
                PlayBGMusicWithConfigID(_PlayMusicID);
            }
            Play3DAudioClip(mNowEnvirMusic, mNowEnvirPostion);
        }
    }

    /// <summary>
    /// Loads the clip asynchronously. When it arrives and mIsPlayEnvirMusic is still true, the clip
    /// is assigned, the random loop starts and the source is placed at mNowEnvirPostion.
    /// </summary>
    public void Play3DAudioClip(string _AudioPath, Vector3 _Position)
    {
        if (string.IsNullOrEmpty(_AudioPath))
        {
            return;
        }
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(_AudioPath, (obj) =>
        {
            if (this == null)
            {
                return;
            }
            // The reference stays in mEnvirMusicSourceRef until the next load replaces it or
            // Dispose clears it.
            mEnvirMusicSourceRef = obj as FResourceRef;
            AudioClip _AudioClip = mEnvirMusicSourceRef.Asset as AudioClip;
            if (mIsPlayEnvirMusic)
            {
                mEnvirMusicAudioSource.clip = _AudioClip;
                StartRandom3DAudio();
                mEnvirMusicAudioSource.transform.position = mNowEnvirPostion;
            }
        });
    }
    /// <summary>
    /// Stops the current play and any pending timer, plays the clip once, then schedules itself
    /// again. The wait is the clip length plus 0.1 s plus a random 1 to 3 s, e.g. a 4 s clip with a
    /// roll of 2 repeats after 6.1 s. With no clip it returns without scheduling.
    /// </summary>
    private void StartRandom3DAudio()
    {
        EndRandom3DAudio();
        float _Time = UnityEngine.Random.Range(1f, 3f);
        if (mEnvirMusicAudioSource == null || mEnvirMusicAudioSource.clip == null)
        {
            return;
        }

        _Time = _Time + mEnvirMusicAudioSource.clip.length + 0.1f;

        mEnvirMusicAudioSource.Play();
        TimerManager.AddTimer(_Time, StartRandom3DAudio);
    }
    /// <summary>
    /// Goes through the lazy getter, so calling it before any ambient play creates the AudioSource
    /// object.
    /// </summary>
    private void EndRandom3DAudio()
    {
        mEnvirMusicAudioSource.Stop();
        TimerManager.RemoveTimer(StartRandom3DAudio);
    }

    /// <summary>
    /// 停止播放音乐
    /// </summary>
    public void StopBGMusic(params object[] _Args)
    {
        mAudioManager.StopMusic();
    }

    /// <summary>
    /// 停止播放音乐
    /// </summary>
    public void GradualMusic(params object[] _Args)
    {
        // A bool first argument of false skips the fade; with no arguments it always fades.
        // Duration is the StoryFadeOutTime global def plus 1 s, e.g. a value of "2" gives 3 s.
        if (_Args.Length > 0)
        {
            bool isShakeScreen = (bool)_Args[0];
            if (!isShakeScreen)
            {
                return;
            }
        }
        mAudioManager.FadeOutlMusic(GameUtils.Str2Float(GameUtils.GetGlobalDef(GlobalDef.StoryFadeOutTime)) + 1f);
    }
    /// <summary>
    /// 停止播放音乐
    /// </summary>
    public void BattleEndFadeOut(params object[] _Args)
    {
        // Fixed 3-second fade; arguments are ignored.
        mAudioManager.FadeOutlMusicByFixDelta(3f);
    }

    /// <summary>
    /// 播放任意音频
    /// </summary> 
    public void PlaySound(string path, CallBack<AudioClip> callBack = null)
    {
        // Appends _C or _E to the path by the saved language, and any other language uses the bare
        // path. E.g. "ui/click" in English becomes "ui/click_E".
        ELanguage language = PlayerPrefsManager.Instance.GetLanguage();
        if (language == ELanguage.Chinese)
        {
            path += "_C";
        }
        else if (language == ELanguage.English)
        {
            path += "_E";
        }
        YKApplication.Instance.GetManager<AudioManager>().PlaySound(path, callBack);
    }

    /// <summary>
    /// 播放任意Bg音乐
    /// </summary>
    public void PlayMusic(string path)
    {
        YKApplication.Instance.GetManager<AudioManager>().PlayMusic(path);
    }

    public void PlayfadeInMusic(string path)
    {
        // Fade-in time is the StoryFadeInTime global def as is, with no extra second as in
        // GradualMusic.
        YKApplication.Instance.GetManager<AudioManager>().PlayfadeinMusic(path, GameUtils.Str2Float(GameUtils.GetGlobalDef(GlobalDef.StoryFadeInTime)));
    }

    /// <summary>
    /// 停止播放音乐
    /// </summary>
    public void StopMusic()
    {
        YKApplication.Instance.GetManager<AudioManager>().StopMusic();
    }

    /// <summary>
    /// 停止播放一个声音
    /// </summary>
    public void StopSound(string path)
    {
        // Same suffix rule as PlaySound, so the stop request names the path that was played.
        ELanguage language = PlayerPrefsManager.Instance.GetLanguage();
        if (language == ELanguage.Chinese)
        {
            path += "_C";
        }
        else if (language == ELanguage.English)
        {
            path += "_E";
        }

        YKApplication.Instance.GetManager<AudioManager>().StopSound(path);
    }

    /// <summary>
    /// 停止所有音效声音
    /// </summary>
    public void StopAllSound()
    {
        YKApplication.Instance.GetManager<AudioManager>().StopAllSound();
    }

    /// <summary>
    /// After this, Inst returns a new instance that needs Init again before config-ID calls.
    /// </summary>
    public void Dispose()
    {
        IsInBattle = false;
        mOldEnvirMusic = "";
        mNowEnvirMusic = "";
        mNowEnvirPostion = Vector3.zero;
        mEnvirMusicSourceRef = null;
        mIsPlayEnvirMusic = false;

        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.SwitchStage, PlayCurrentMusic);
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, PlayBGMusicEnemyEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryStart, PlayBGMusicStoryStartEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryEnd, PlayBGMusicStoryEndEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.FB_LevelDifChange, PlayCurrentMusic);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Season_Update, PlayCurrentMusic);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryEndInOneSecond, GradualMusic);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.BattleEndInSeconds, BattleEndFadeOut);

        // Unity's == null is also true for destroyed objects, so this skips an object already
        // gone.
        if (m_EnvirMusicAudioSource != null && m_EnvirMusicAudioSource.gameObject != null)
		{
            UnityEngine.Object.Destroy(m_EnvirMusicAudioSource.gameObject);
		}

        mInst = null;
    }
    /// <summary>
    /// Read only in the Battle case of PlayCurrentMusic; Dispose resets it.
    /// </summary>
    public bool IsInBattle = false;
    private static GameAudioManager mInst;
    private AudioManager mAudioManager;

    private string mOldEnvirMusic;//背景环境音
    private string mNowEnvirMusic;
    private Vector3 mNowEnvirPostion = Vector3.zero;
    private FResourceRef mEnvirMusicSourceRef;

    private AudioSource m_EnvirMusicAudioSource;
    /// <summary>
    /// Recreates the object through InitEnvirObj when the field is null or the Unity object was
    /// destroyed, since Unity's == null is true for destroyed objects.
    /// </summary>
    private AudioSource mEnvirMusicAudioSource
    {
        get
        {
            if (m_EnvirMusicAudioSource == null)
            {
                InitEnvirObj();
            }
            return m_EnvirMusicAudioSource;
        }
    }

    /// <summary>
    /// Set in SelectivePlayBGMusic and checked when an ambient clip finishes loading.
    /// </summary>
    private bool mIsPlayEnvirMusic = false;
}
