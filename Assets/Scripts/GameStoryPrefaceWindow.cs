/*
 * Plays a story preface as text that fades in line by line. ShowWord splits the content on '$',
 * clears the grid and starts GetAndShowText. GetAndShowText clones the label for one piece, fades
 * it in with DOTween, and starts the next piece from the fade's OnComplete until every piece is
 * shown. A separate per-character path, TypeWord and TypeChar, builds each glyph as an image from
 * a font atlas and schedules itself by name with MonoBehaviour.Invoke; Finish cancels those
 * pending calls. Initialization reads a saved guide flag to decide whether the next and skip
 * buttons work. OnAwake must run first to cache the children under "Window#". The GameStoryEnd
 * event closes the window and is unsubscribed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// 剧情窗口
/// </summary>
public class GameStoryPrefaceWindow : MonoSwitch
{
    //持久显示的背景
    AorRawImage m_back;
    //左边说话人
    AorRawImage m_LeftRole;
    //右边说话人
    AorRawImage m_RightRole;
    //一个表达文字的小框
    AorImage m_AorImagePrefab;
    AorWindowBase m_kAorWindow;
    AorButton m_nextBtn;
    AorButton m_skipBtn;

    GridLayoutGroup m_GridLayoutGroup;

    Transform m_Transform;
    Transform m_window;

    /// <summary>
    /// 每打出一句话等待的秒数
    /// </summary>
    private float m_everySecond = 0.2f;

    /// <summary>
    /// 每打字速度
    /// </summary>
    private float m_everyFadeSpeed = 3;

    /// <summary>
    /// 剧情要出的文字
    /// </summary>
    private string[] _array;

    /// <summary>
    /// 用于待打出的文字索引
    /// </summary>
    private int m_currentIndex;

    /// <summary>
    /// Holds one closure for each step that TypeChar or TypeWord schedules; ShowWord and OnDestroy
    /// clear it.
    /// </summary>
    List<Action> m_ActionList = new List<Action>();

    #region 实验性功能（每个字单独出现）

    AorText label;
    float m_second;

    private void TypeChar()
    {
        // Each call adds one glyph and schedules itself m_everySecond later, so a piece of n
        // characters takes n calls. Because Invoke uses the method name as a string, renaming
        // TypeChar silently breaks the chain.
        if (m_currentCharIndex < m_charArray.Length)
        {
            GameObject child = GameUtils.addChild(m_AorImagePrefab.gameObject, m_charParent.transform, true);
            AorImage typeChar = child.GetComponent<AorImage>();

            string str = GameUtils.String2Unicode(m_charArray[m_currentCharIndex].ToString());
            str = str.Replace("\\u", "");
            typeChar.LoadImage("Ui/GameStoryFontAtlas/GameStoryFontAtals_RGB", str, delegate(AorImage img)
            {
                Vector3 srcLocalScale = img.transform.localScale;
                // These run only when the sprite has loaded, so the fade below may already be
                // running before the scale and alpha are set.
                img.transform.localScale = srcLocalScale * 0.85f;
                img.Alpha = 0f;
            }, "");//一字打字效果开始

            m_currentCharIndex++;

            // Fades from 0 to 255 over m_everyFadeSpeed seconds, which is 3 unless ShowWord passes
            // another value.
            FadeAorImage(typeChar, 0, 255, m_everyFadeSpeed);

            Action action = delegate
            {
                if (null == this) return;
                TypeChar();
            };

            m_ActionList.Add(action);

            base.Invoke("TypeChar", m_everySecond);
        }
    }

    /// <summary>
    /// 当前字符数组索引
    /// </summary>
    private int m_currentCharIndex;

    /// <summary>
    /// 字符数组
    /// </summary>
    private char[] m_charArray;

    GameObject m_charParent;

    private void TypeWord()
    {
        if (m_currentIndex < _array.Length)
        {
            // Each piece gets its own clone of GridPrefab as the parent of its glyphs.
            GameObject gridPrefab = m_Transform.Find("Window#/TextBack/GridPrefab").gameObject;
            m_charParent = GameUtils.addChild(gridPrefab, m_GridLayoutGroup.transform, true);

            m_charArray = _array[m_currentIndex].ToCharArray();
            m_currentCharIndex = 0;
            TypeChar();
            // Leaves one extra step after the last character: a 5-character piece at 0.2 s waits
            // (5+1)*0.2 = 1.2 s before the next piece starts.
            float time = (_array[m_currentIndex].Length + 1) * m_everySecond;
            m_currentIndex++;

            Action action = delegate
            {
                if (null == this) return;
                TypeWord();
            };
            m_ActionList.Add(action);

            base.Invoke("TypeWord", time);
        }
    }
    #endregion

    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        m_window = m_Transform.Find("Window#");
        m_window.gameObject.SetActive(false);
        m_back = m_Transform.Find("Window#/Back").GetComponent<AorRawImage>();
        m_LeftRole = m_Transform.Find("Window#/LeftRole").GetComponent<AorRawImage>();
        // The left portrait starts enabled and the right one disabled; Close disables both.
        m_LeftRole.enabled = true;
        m_RightRole = m_Transform.Find("Window#/RightRole").GetComponent<AorRawImage>();
        m_RightRole.enabled = false;
        AorButton closeBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);

        m_nextBtn = m_Transform.Find("Window#/nextBtn").GetComponent<AorButton>();
        m_skipBtn = m_Transform.Find("Window#/skipBtn").GetComponent<AorButton>();

        m_GridLayoutGroup = m_Transform.Find("Window#/TextBack/Grid").GetComponent<GridLayoutGroup>();

        m_kAorWindow = GetComponent<AorWindowBase>();
        label = m_Transform.Find("Window#/TextBack/Text").GetComponent<AorText>();
    }
    protected override void Initialization()
    {
        base.Initialization();

        // When the flag is true, skip is shown and next is clickable; when it is false, skip is
        // hidden and the next button component is disabled.
        if (PlayerPrefsManager.Instance.GetGuideFirstStory())
        {
            m_skipBtn.gameObject.SetActive(true);
            m_nextBtn.enabled = true;
        }
        else
        {
            m_skipBtn.gameObject.SetActive(false);
            m_nextBtn.enabled = false;
        }
        InitView();

        //监听剧情结束事件
        YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, GameStoryEnd);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryEnd, GameStoryEnd);
        m_ActionList.Clear();
    }

    /// <summary>
    /// 剧情结束
    /// </summary>
    /// <param name="args"></param>
    void GameStoryEnd(params object[] args)
    {
        Close();
    }

    void Close()
    {
        m_window.gameObject.SetActive(false);
        m_LeftRole.enabled = false;
        m_RightRole.enabled = false;
    }

    void InitView()
    {
        GameUtils.JustAddOneButtonEvent(m_nextBtn, delegate
        {
            GameStoryManager.s_instanc.OnNextGameStory();
        });
        GameUtils.JustAddOneButtonEvent(m_skipBtn, delegate
        {
            GameStoryManager.s_instanc.OnShowTheLastGameStoryItem();
        });
    }
    /// <summary>
    /// 文本渐变
    /// </summary>
    /// <param name="m_contentText"></param>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    /// <param name="duration">持续时间</param>
    public void FadeText(Text m_contentText, float begin, float end, float duration)
    {
        Color _color = m_contentText.color;
        // The starting alpha is set here because the coroutine only adds per-frame steps to the
        // current colour.
        _color.a = begin / 255f;
        m_contentText.color = _color;
        StartCoroutine(fadeText(m_contentText, begin, end, duration));
    }
    /// <summary>
    /// 文本渐变
    /// </summary>
    /// <param name="txt"></param>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    /// <param name="duration">持续时间</param>
    /// <returns></returns>
    IEnumerator fadeText(Text txt, float begin, float end, float duration)
    {
        //文本渐变
        float alpha = end - begin;
        // The rate is in colour-alpha units per second: begin 0, end 255 and duration 3 give 1/3,
        // so after 3 s about 1.0 has been added. The loop stops on the first frame where the
        // remaining duration is 0 or less.
        float _speed = alpha / 255f / duration;//渐变速率
        Color _color = txt.color;
        while (true)
        {
            duration -= Time.deltaTime;
            _color.a += Time.deltaTime * _speed;
            txt.color = _color;

            if (duration <= 0)
            {
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// 图片渐变
    /// </summary>
    /// <param name="img"></param>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    /// <param name="duration">持续时间</param>
    public void FadeAorImage(AorImage img, float begin, float end, float duration)
    {
        Color _color = img.color;
        _color.a = begin / 255f;
        img.color = _color;
        StartCoroutine(fadeAorImage(img, begin, end, duration));
    }
    /// <summary>
    /// 图片渐变
    /// </summary>
    /// <param name="img"></param>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    /// <param name="duration">持续时间</param>
    /// <returns></returns>
    IEnumerator fadeAorImage(AorImage img, float begin, float end, float duration)
    {
        //图片渐变
        float alpha = end - begin;
        // Same timing as fadeText, applied to the image's colour.
        float _speed = alpha / 255f / duration;//渐变速率
        Color _color = img.color;
        while (true)
        {
            duration -= Time.deltaTime;
            _color.a += Time.deltaTime * _speed;
            img.color = _color;

            if (duration <= 0)
            {
                break;
            }

            yield return null;
        }
    }

    #region 显示文本所用到的相关方法

    /// <summary>
    /// 显示文本
    /// </summary>
    /// <param name="content">文本内容</param>
    /// <param name="second">精度控制</param>
    public void ShowWord(string content, float second, float everySecond, float fadeSpeed)
    {
        m_second = second;
        m_ActionList.Clear();
        // For example, "ab$cd$e" becomes three pieces, "ab", "cd" and "e", and each piece becomes
        // one line.
        _array = content.Split('$');
        int len = 0;
        for (int i = 0; i < _array.Length; i++)
        {
            len += _array[i].Length;
        }
        // A value of zero keeps the current setting, 0.2 s per character or a fade speed of 3, so
        // zero means "unchanged".
        if (0 != everySecond)
        {
            m_everySecond = everySecond;
        }
        if (0 != fadeSpeed)
        {
            m_everyFadeSpeed = fadeSpeed;
        }

        m_currentIndex = 0;
        // Resets the line chain so GetAndShowText starts again from the first piece.
        index = 0;

        int line = _array.Length;
        Vector3 gridPosition = m_GridLayoutGroup.transform.localPosition;
        // For example, 3 pieces with a cell width of 40 give x = 2.5*40*0.85 = 85; GetAndShowText
        // then sets the grid position again for every line.
        gridPosition.x = (line - 0.5f) * m_GridLayoutGroup.cellSize.x * 0.85f;
        m_GridLayoutGroup.transform.localPosition = gridPosition;
        //清空所有的字
        GameUtils.ClearChildren(m_GridLayoutGroup.transform);
        GetAndShowText();
        m_window.gameObject.SetActive(true);
    }

    int index = 0;

    /// <summary>
    /// 一行一行出现的字
    /// </summary>
    private void GetAndShowText()
    {
        // Ends the OnComplete chain once every piece has been shown.
        if (index >= _array.Length)
        {
            return;
        }
        AorText text = GameUtils.addChild(label.gameObject, m_GridLayoutGroup.transform, true).GetComponent<AorText>();
        text.gameObject.SetActive(true);
        //把view移到最下面
        float height = (_array.Length - 11) * 27.5f;
        m_GridLayoutGroup.transform.localPosition = new Vector3(-520f, height, 0);
        text.transform.localPosition = Vector3.zero;
        text.text = _array[index];
        index++;

        // Fades the clone to full opacity over 1.8 s; its OnComplete shows the next line, so lines
        // appear 1.8 s apart.
        Tweener tw = text.DOFade(1, 1.8f);
        tw.OnComplete(LiveTextVanish);
    }
    private void LiveTextVanish()
    {
        GetAndShowText();
    }
    #endregion

    public void Finish()
    {
        m_window.gameObject.SetActive(false);
        // CancelInvoke stops only pending TypeChar and TypeWord calls; running DOTween fades and
        // coroutines continue.
        CancelInvoke();
    }

    public void SetBackTexture(string path)
    {
        // Turns the window on even if ShowWord has not been called.
        m_window.gameObject.SetActive(true);
        m_back.LoadImage(path, null);
    }
}
