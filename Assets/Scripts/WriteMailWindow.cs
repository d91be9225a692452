/*
 * A mail compose window. Start argument 0 is the mail type and argument 1 is an optional
 * recipient. Types 1 and 0 fill the recipient field and lock it. Each frame the window updates a
 * length counter. SendBtn validates the title and content, then sends through MailNet and closes
 * on success.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.Events;
using UnityEngine.UI;
using System;


public class WriteMailWindow:GuiTreeController {

    private AorWindowBase m_kAorWindow;

    private AorButton m_BtnSend;
    private InputField mReceiverInputField;
    private AorInputField mTitleInputField;
    private InputField mContentInputField;

    private String m_Recipient = string.Empty;
    Text m_remainCount;

    Transform m_Transform;
    private int m_type = 1;

    /// <summary>
    /// Both limits are in GameUtils.CharacterLength units, and the counter shows half of them.
    /// </summary>
    private readonly int m_titleLength = 20;
    private readonly int m_contentLength = 600;

    #region 生命周期
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find ("Window#").GetComponent<RectTransform>());
        }
    }
    protected override void Initialization()
    {
        base.Initialization();
 
        m_Transform = transform;
        m_kAorWindow = GetComponent<AorWindowBase>();

        // StartArgs[0] must be a boxed int; any other type makes this unboxing cast throw.
        m_type = (int)m_kAorWindow.StartArgs[0];
        if (m_kAorWindow.StartArgs.Length > 1)
        {
            m_Recipient = m_kAorWindow.StartArgs[1].ToString();
        }

        m_remainCount = m_Transform.Find("Window#/Content/remainCount").GetComponent<Text>();

        mReceiverInputField = transform.Find("Window#/Recipient/InputField").GetComponent<InputField>();
        mTitleInputField = transform.Find("Window#/Theme/InputField").GetComponent<AorInputField>();
        mContentInputField = transform.Find("Window#/Content/InputField").GetComponent<InputField>();

        AorButton btnClose = m_Transform.Find ("Window#/closeBtn").GetComponent<AorButton> ();
        btnClose.onClick.AddListener(Close);

        m_BtnSend = m_Transform.Find ("Window#/BtnSend").GetComponent<AorButton> ();

        InitView();
    }
    #endregion

    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.WriteMailWindow);
    }

    private void InitView()
    {
        // Types other than 1 and 0 leave the recipient field editable and empty.
        if (m_type.Equals (1))
        {
            mReceiverInputField.text = Lang.Get("WriteMailWindow_1");
            mReceiverInputField.enabled = false;
        }
        else if (m_type.Equals(0))
        {
            mReceiverInputField.text = m_Recipient;
            mReceiverInputField.enabled = false;
        }

        GameUtils.JustAddOneButtonEvent(m_BtnSend, SendBtn);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Example: a content length of 301 gives CeilToInt(150.5) = 151, and 600 * 0.5f prints as
        // 300, so the label reads "151/300".
        m_remainCount.text = Mathf.CeilToInt(GameUtils.CharacterLength(mContentInputField.text) * 0.5f)+"/"+ m_contentLength * 0.5f;
    }

    void SendBtn()
    {
        mTitleInputField.text = GameUtils.FilterSpace(mTitleInputField.text);
        mContentInputField.text = mContentInputField.text;

     
        // Checks run in order: empty content, title length, content length, then deny words in the
        // title and in the content. The first failure shows a message and stops. A deny-word hit
        // replaces the field with its masked text, so pressing send again sends the masked
        // version.
        if (string.IsNullOrEmpty(mContentInputField.text ))
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("WriteMailWindow_3"), 0.5f, 0F, false);
            return;
        }

        if (GameUtils.CharacterLength(mTitleInputField.text) > m_titleLength)
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("WriteMailWindow_4"), 0.5f, 0F, false);
            return;
        }

        if (GameUtils.CharacterLength(mContentInputField.text) > m_contentLength)
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("WriteMailWindow_5"), 0.5f, 0F, false);
            return;
        }

        if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mTitleInputField.text))
        {
            var replaceInfo = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mTitleInputField.text);

            mTitleInputField.text = replaceInfo.Key;
            PopViewManager.Instance.ShowPopView(Lang.Get("Tips_HasDenyWord_SpecWord", replaceInfo.Value));
            return;
        }

        if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mContentInputField.text))
        {
            var replaceInfo = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mContentInputField.text);

            mContentInputField.text = replaceInfo.Key;
            PopViewManager.Instance.ShowPopView(Lang.Get("Tips_HasDenyWord_SpecWord", replaceInfo.Value));
            return;
        }

        // An empty title, including one left empty by FilterSpace, is sent as the literal text
        // "null".
        if (string.IsNullOrEmpty(mTitleInputField.text))
        {
            mTitleInputField.text = "null";
        }

        // On success the window plays configured sound 5 and closes itself.
        GameNetBase.getNet<MailNet>().SendMail(m_type, mTitleInputField.text, mContentInputField.text, "0",
           delegate { GameAudioManager.Inst.PlaySoundWithConfigID(5);  
               Close();
           });
    }
}
