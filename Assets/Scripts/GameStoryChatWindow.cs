/*
 * Shows one line of story dialogue at a time: Say takes a StoryChatContent, looks up the speaker's
 * RoleConfig, lights that side's portrait while greying the other, hands the text to a TextTyper
 * and moves the text block up or down by its length. The next button needs two taps per line: the
 * first reveals the whole typed text and the second asks GameStoryManager for the next item. The
 * skip button jumps to the last item. OnAwake must run first because it caches every child under
 * "Window#". Initialization then wires the buttons and subscribes to the GameStoryEnd global
 * event, which OnDestroy removes. The window stays hidden until Say or SetBackTexture turns it on.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;

/// <summary>
/// 剧情窗口
/// </summary>
public class GameStoryChatWindow : MonoSwitch
{
    AorRawImage m_back;
    Text m_LeftName;
    Text m_RightName;
    GameObject m_LeftRoleRoot;
    GameObject m_RightRoleRoot;
    AorRawImage m_LeftRole;
    AorRawImage m_RightRole;

    Text m_content;
    TextTyper m_TextTyper;
    AorText m_Text;

    AorWindowBase m_kAorWindow;
    AorButton m_nextBtn;
    Transform m_nextBtnIcon;
    AorButton m_skipBtn;
    Transform m_Transform;
    Transform m_window;

    /// <summary>
    /// Counts next-button taps since the last advance; only the next-button handler changes it.
    /// </summary>
    int m_tapCount;

    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        // Every lookup below is relative to this transform, so a renamed child makes Find return
        // null and the following GetComponent or gameObject access throws.
        m_window = m_Transform.Find("Window#");
        m_window.gameObject.SetActive(false);
        m_back = m_Transform.Find("Window#/Back").GetComponent<AorRawImage>();
        m_LeftRole = m_Transform.Find("Window#/LeftRole/headIcon").GetComponent<AorRawImage>();
        m_LeftRole.gameObject.SetActive(true);
        m_LeftName = m_Transform.Find("Window#/LeftRole/frame/Text").GetComponent<Text>();
        m_RightRole = m_Transform.Find("Window#/RightRole/headIcon").GetComponent<AorRawImage>();
        m_RightRole.gameObject.SetActive(true);
        m_LeftRoleRoot = m_Transform.Find("Window#/LeftRole").gameObject;
        m_RightRoleRoot = m_Transform.Find("Window#/RightRole").gameObject;
        // Both portrait roots start hidden; Say shows one side only after its image has loaded.
        m_LeftRoleRoot.SetActive(false);
        m_RightRoleRoot.SetActive(false);
        m_RightName = m_Transform.Find("Window#/RightRole/frame/Text").GetComponent<Text>();

        m_content = m_Transform.Find("Window#/TextBack/Text").GetComponent<Text>();
        m_TextTyper = m_Transform.Find("Window#/TextBack/Text").gameObject.AddComponent<TextTyper>();
        m_TextTyper.Interval = 0;

        // GetComponent returns null if this child has no AorText, which is why Say checks m_Text
        // before writing to it.
        m_Text = m_Transform.Find("Window#/TextBack/Text/Text").gameObject.GetComponent<AorText>();


        AorButton closeBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);

        m_nextBtn = m_Transform.Find("Window#/nextBtn").GetComponent<AorButton>();
        m_nextBtn.gameObject.SetActive(true);
        m_nextBtnIcon = m_Transform.Find("Window#/nextBtnIcon");

        m_skipBtn = m_Transform.Find("Window#/skipBtn").GetComponent<AorButton>();
        m_kAorWindow = GetComponent<AorWindowBase>();
        GameUtils.ShowEffect("Effect/Ui_effect/tiaodong_effect/tiaodong_effect", 0, m_nextBtnIcon.transform, false, true,true);
    }

    protected override void Initialization()
    {
        base.Initialization();        
        InitView();

        //监听剧情结束事件
        YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, GameStoryEnd);
    }

    /// <summary>
    /// 剧情结束
    /// </summary>
    /// <param name="args"></param>
    void GameStoryEnd(params object[] args)
    {
        // An end event that arrives while the manager still reports a story playing leaves the
        // window open.
        if (!GameStoryManager.s_instanc.IsPlayStory)
        {
            Close();
        }
    }

    void Close()
    {
        m_window.gameObject.SetActive(false);
    }

    void InitView()
    {
        // Note: 有的剧情一句话有几百多个字，策划要求不徐暂停直接播放语音，所以这里才分成2步跳转
        // 第1步打完字后不跳转，只在第2步跳转 2017.1.12
        m_nextBtn.onClick.RemoveAllListeners();
        m_nextBtn.onClick.AddListener(delegate
        {
            // Post-increment: the first tap reads 0, reveals all text and leaves the count at 1;
            // the second tap reads 1, resets it and advances.
            if (m_tapCount++ == 0)
            {
                m_TextTyper.ShowAll();
                return;
            }
            m_tapCount = 0;
            GameStoryManager.s_instanc.OnNextGameStory();
        });
        m_skipBtn.onClick.RemoveAllListeners();
        m_skipBtn.onClick.AddListener(delegate
        {
            GameStoryManager.s_instanc.OnShowTheLastGameStoryItem();
        });
    }

    public void Say(StoryChatContent content)
    {
        m_TextTyper.AutoTypingOnEnable = true;
        m_window.gameObject.SetActive(true);
        // 140/255 is about 0.55, a grey for the listener; the speaker gets full white.
        Color colorOrigin = new Color((float)140 / 255, (float)140 / 255, (float)140 / 255);//无光色
        Color selectColor = new Color((float)255 / 255, (float)255 / 255, (float)255 / 255);//发光色

        // With no config for RoleSid, names and portraits keep their previous state and only the
        // text changes.
        RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(content.RoleSid);
        if (null != roleConfig)
        {
            string str = "Textures/RoleIcon/" + roleConfig.id + "_Large";
            // ChatPosition 0 means the left side and 1 the right; any other value leaves both
            // sides as they were.
            if (content.ChatPosition.Equals(0))
            {
                m_LeftName.text = roleConfig.name;
                m_LeftRole.color = selectColor;
                m_RightRole.color = colorOrigin;
                // The roots switch inside the load callback, so the previous speaker stays visible
                // until the new image arrives.
                m_LeftRole.LoadImage(str, delegate(AorRawImage img)
                {
                    m_LeftRoleRoot.SetActive(true);
                    m_RightRoleRoot.SetActive(false);
                });
            }
            else if (content.ChatPosition.Equals(1))
            {
                m_RightName.text = roleConfig.name;
                m_LeftRole.color = colorOrigin;
                m_RightRole.color = selectColor;
                m_RightRole.LoadImage(str, delegate(AorRawImage img)
                {
                    m_LeftRoleRoot.SetActive(false);
                    m_RightRoleRoot.SetActive(true);
                });
            }
        }
        m_TextTyper.setTypeData(content.ChatContent);
        if (m_Text != null)
        {
            m_Text.text = content.ChatContent;
        }
        // Longer text sits higher: a length of 30 gives y -13, 70 gives 5.4 and 120 gives 17.73.
        int len = GameUtils.CharacterLength(content.ChatContent);
        if (len < 50)
        {
            m_content.transform.localPosition = new Vector3(-10, -13f, 0);
        }
        else if (len >= 50 && len < 100)
        {
            m_content.transform.localPosition = new Vector3(-10, 5.4f, 0);
        }
        else
        {
            m_content.transform.localPosition = new Vector3(-10, 17.73f, 0);
        }
    }

    /// <summary>
    /// Unlike Close, this also hides both portrait roots.
    /// </summary>
    public void Finish()
    {
        m_window.gameObject.SetActive(false);
        m_LeftRoleRoot.SetActive(false);
        m_RightRoleRoot.SetActive(false);
    }

    public void SetBackTexture(string path)
    {
        m_window.gameObject.SetActive(true);
        m_back.LoadImage(path, null);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Without this the global event would keep calling GameStoryEnd on a destroyed component.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryEnd, GameStoryEnd);
    }

}
