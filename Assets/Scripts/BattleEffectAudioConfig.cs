/*
 * Plays the sound tied to a battle effect prefab path, using a path-to-row lookup that is built
 * from the loaded table on the first call. Calls that arrive less than two frames after the
 * previous call count as one burst, and each distinct path plays at most once per burst. A matched
 * row plays its sound at once when its delay is zero, or through a timer otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// BattleEffectAudioConfig.cs
/// 战斗中特效绑定的音效
/// 2016/08/19 15:33
/// </summary>
public class BattleEffectAudioConfig : Config
{
    [ConfigCommentAttribute("关联的特效路径")]
    public readonly string PerfabPath;
    [ConfigCommentAttribute("关联的音效id")]
    public readonly long AudioConfigId;
    [ConfigCommentAttribute("延迟播放时间")]
    public readonly float Delaytime;

    /// <summary>
    /// Built once, when it is still null on entry to PlayEffectAudio, and never rebuilt after that.
    /// </summary>
    static Dictionary<string, BattleEffectAudioConfig> _battleAudioDic;

    /// <summary>
    /// Holds the paths already played in the current burst. _lastFrame is the frame of the most
    /// recent call, whether or not that call played anything.
    /// </summary>
    static HashSet<string> _lastPathSet = new HashSet<string>();
    static int _lastFrame = 0;

    public static void PlayEffectAudio(string path)
    {
        if (_battleAudioDic == null)
        {
            _battleAudioDic = new Dictionary<string, BattleEffectAudioConfig>();
            var list = ConfigManager.Instance.GetConfigDic<BattleEffectAudioConfig>();
            for (int i = 0; i < list.Length; i++)
            {
                // Rows with an empty path are skipped, and for duplicate paths the first row in
                // the table wins.
                if(!string.IsNullOrEmpty(list[i].PerfabPath) && !_battleAudioDic.ContainsKey(list[i].PerfabPath))
                _battleAudioDic.Add(list[i].PerfabPath, list[i]);
            }
        }
        if (Time.frameCount - _lastFrame < 2) // 音效播放过快，合批处理
        {
            if (!_lastPathSet.Contains(path))
            {
                _lastPathSet.Add(path);
                _playEffectAudio(path);
            }
        }
        else
        {
            _lastPathSet.Clear();
            _playEffectAudio(path);
            _lastPathSet.Add(path);
        }
        _lastFrame = Time.frameCount;
    }

    private static void _playEffectAudio(string path)
    {
        BattleEffectAudioConfig config;
        // A path with no row plays nothing.
        if(_battleAudioDic.TryGetValue(path,out config))
        {
            if(config.Delaytime==0)
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(config.AudioConfigId);
            }
            else
            {
                // The closure captures config, so the delayed sound uses the row that was found
                // now.
                TimerManager.AddTimer(config.Delaytime, () =>
                {
                    GameAudioManager.Inst.PlaySoundWithConfigID(config.AudioConfigId);
                });
            }          
        }
    }
}
