/*
 * Maps audio entries in the story action table onto GameAudioManager calls for sounds and
 * background music. The country variant chooses one of three paths from the player's country
 * before playing a sound. Fading out the music is not done through the audio manager but by
 * raising a global event.
 */
using UnityEngine;
using YoukiaUnity;

/// <summary>
/// 剧情动作表中对应播放音效动作的方法调用
/// 例：audio_play;audio/ui_class_skip
/// </summary>
public class AudioAction  {
    /// <summary>
    /// 根据国家播放国家配音
    /// </summary>
    public void PlayAudioCountry(string wei,string shu ,string wu )
    {   
        // The Wei path is the default, so a country other than the three listed also plays the Wei
        // clip.
        string auidoPath = wei;
        var country = PlayerModel.Inst.Country;
        if (country == PlayerCountry.Wei)
        {
            auidoPath = wei;
        }
        else if (country == PlayerCountry.Shu)
        {
            auidoPath = shu;
        }
        else if (country == PlayerCountry.Wu)
        {
            auidoPath = wu;
        }
        // For example, a Shu player calling ("a", "b", "c") plays "b" as a sound effect, not as
        // music.
        PlayAudio(auidoPath);
    }

    /// <summary>
    /// 播放音频
    /// </summary>
    /// <param name="audioPath"></param>
	public void PlayAudio(string audioPath)
    {
        GameAudioManager.Inst.PlaySound(audioPath);
    }
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="audioPath">音乐路径</param>
    public void PlayMusic(string audioPath)
    {
        // Background music starts through the manager's fade-in variant, not as an abrupt switch.
        GameAudioManager.Inst.PlayfadeInMusic(audioPath);
    }

    /// <summary>
    /// 停止背景音乐
    /// </summary>
    public void StopMusic()
    {
        GameAudioManager.Inst.StopMusic();
    }

    /// <summary>
    /// 暂停音效
    /// </summary>
    public void StopSound(string path)
    {
        // Only the sound started from this path is stopped; StopAllSound is the call that clears
        // every sound.
        GameAudioManager.Inst.StopSound(path);
    }
    /// <summary>
    /// 暂停所有音效
    /// </summary>
    public void StopAllSound()
    {
        GameAudioManager.Inst.StopAllSound();
    }
    /// <summary>
    /// 背景音乐淡出效果
    /// </summary>
    public void FadeOutMusic()
    {
        //音乐已经监听
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.GameStoryEndInOneSecond , true);    
    }
}
