/*
 * Relays preface entries from the story action table to the GameStoryPrefaceWindow registered in
 * GameStoryManager's window dictionary. Each method looks the window up by its enum name and
 * returns silently if it is not registered. It then forwards the character-by-character text with
 * its timing, the finish signal, or a background image path.
 */
using UnityEngine;

/// <summary>
/// 剧情动作表中对应前言、序幕动作的方法调用
/// 例:preface_play_word;五里墩内无犬吠，十万雄兵夜出城;3;2;3
/// 例:layout_quit_animate;tuichu;1.5
/// 例:preface_back_texture;story/0.jpg
/// </summary>
public class PrefaceAction
{
    /// <summary>
    /// 逐字播放动作
    /// </summary>
    /// <param name="word">逐字播放话</param>
    /// <param name="second">逐字播放的时间间隔</param>
    /// <param name="everySecond">由无到有播放时间</param>
    /// <param name="fadeSpeed">逐字变暗的速度</param>
	public void PlayWordAnimation(string word, float second, float everySecond, float fadeSpeed)
    {
        // The four values reach ShowWord in the same order the table supplies them. In the example
        // row "...;3;2;3" these are interval 3, appear time 2 and fade speed 3.
        string path = Def.eWindowType.GameStoryPrefaceWindow.ToString();
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(path))
        {
            GameStoryPrefaceWindow gspw = GameStoryManager.s_instanc.WindowDic[path].GetComponent<GameStoryPrefaceWindow>();
            gspw.ShowWord(word, second, everySecond, fadeSpeed);
        }
    }
    /// <summary>
    /// 播放完成
    /// </summary>
    public void Finish()
    {
        // If the window is not registered, Finish does nothing.
        string path = Def.eWindowType.GameStoryPrefaceWindow.ToString();
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(path))
        {
            GameStoryPrefaceWindow gspw = GameStoryManager.s_instanc.WindowDic[path].GetComponent<GameStoryPrefaceWindow>();
            gspw.Finish();
        }
    }
    /// <summary>
    /// 设置序幕界面的背景图片
    /// </summary>
    /// <param name="path"></param>
    public void SetBackTexture(string path)
    {
        // A path such as story/0.jpg is forwarded unchanged; resolving it is left to the window.
        string prefacePath = Def.eWindowType.GameStoryPrefaceWindow.ToString();
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(prefacePath))
        {
            GameStoryPrefaceWindow gspw = GameStoryManager.s_instanc.WindowDic[prefacePath].GetComponent<GameStoryPrefaceWindow>();
            gspw.SetBackTexture(path);
        }
    }
}
