/*
 * Drives the story narration window, looked up in GameStoryManager's window dictionary under the
 * GameStoryDescWindow key. Each method follows one pattern: check that the key is registered,
 * fetch the GameStoryDescWindow component, and forward the arguments unchanged. If the window is
 * not registered, the call does nothing. The type, begin, end and duration values are interpreted
 * only by the window.
 */
using UnityEngine;

/// <summary>
/// 剧情动作表中对应解说界面动作的方法调用
/// 例:desc_play_word;牡丹。摆设无形，却让人一睹尽欢。这也许，就是灵魂的喧嚣。
/// </summary>
public class NarrateAction
{
    /// <summary>
    /// The key is computed once per instance; every method uses it both for the ContainsKey check
    /// and for the lookup.
    /// </summary>
    readonly string m_path = Def.eWindowType.GameStoryDescWindow.ToString();

    /// <summary>
    /// 展示故事解说 解说字
    /// </summary>
    /// <param name="word">解说文字</param>
    public void ShowDesc(string word)
    {
        // Null narration text is logged but still passed on to the window.
        if (word == null)
        {
            YoukiaCore.Log.Error("剧情配置未转码");
        }
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            // The component is fetched on every call rather than cached, so a window object
            // replaced in WindowDic is picked up at the next call. A registered object without
            // GameStoryDescWindow makes GetComponent return null and the call throw.
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.ShowDesc(word);
        }
    }
    /// <summary>
    /// 故事解说播放完成
    /// </summary>
    public void Finish()
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.Finish();
        }
    }
    #region 解说动画
    /// <summary>
    /// 设置解说界面背景图片
    /// </summary>
    /// <param name="path">图片路径</param>
    public void SetBackTexture( int type,string path)
    {
        // type is passed through as given; this class does not check its range.
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.SetBackTexture(type,path);
        }
    }

    /// <summary>
    /// The scaling, moving, placing, fading and resetting methods below are thin relays: they check
    /// the key, fetch the window and forward the arguments.
    /// </summary>
    public void SetTextureScale(int type,float begin, float end, float duration)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.SetTextureScale(type,begin,end,duration);
        }
    }
    /// <summary>
    /// Start and end coordinates are forwarded as given, in the order beginX, beginY, endX, endY,
    /// followed by the duration.
    /// </summary>
    public void MoveTexture(int type,float beginX, float beginY, float endX, float endY,  float duration)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.MoveTexture(type, beginX, beginY, endX, endY,  duration);
        }
    }
    public void SetLocation(int type, float beginX, float beginY)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.SetLocation(type,beginX,beginY);
        }
    }
    public void FadeTexture(int type,float begin, float end, float duration)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.FadeTexture(type, begin, end, duration);
        }
    }
    /// <summary>
    /// ReSet forwards only the type, so it acts on whatever that type selects in the window.
    /// </summary>
    public void ReSet(int type)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.ReSet(type);
        }
    }


    /// <summary>
    /// Text fading takes no type argument, unlike the texture methods above.
    /// </summary>
    public void FadeText(float begin, float end, float duration)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.FadeText(begin, end, duration);
        }
    }




    /// <summary>
    /// AddEffect is keyed by a path, while DeletEffect takes a name and a delay, both forwarded
    /// untouched.
    /// </summary>
    public void AddEffect(string path)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.AddEffect(path);
        }
    }
    public void DeletEffect(string name,float delay)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.DeletEffect(name,delay);
        }
    }
    /// <summary>
    /// ClearEffect takes no arguments and forwards straight to the window.
    /// </summary>
    public void ClearEffect()
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.ClearEffect();
        }
    }



    /// <summary>
    /// Effect scale and fade calls, like text fading, take no type argument.
    /// </summary>
    public void SetEffectScale(float begin, float end, float duration)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.SetEffectScale(begin, end, duration);
        }
    }

    /// <summary>
    /// ResetEffectScale takes no arguments and is forwarded the same way.
    /// </summary>
    public void ResetEffectScale()
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.ResetEffectScale();
        }
    }

    /// <summary>
    /// Same guard as elsewhere: if the narration window is not registered, the fade is skipped.
    /// </summary>
    public void FadeEffect(float begin, float end, float duration)
    {
        if (GameStoryManager.s_instanc.WindowDic.ContainsKey(m_path))
        {
            GameStoryDescWindow gsdw = GameStoryManager.s_instanc.WindowDic[m_path].GetComponent<GameStoryDescWindow>();
            gsdw.FadeEffect(begin, end, duration);
        }
    }



    #endregion
}
