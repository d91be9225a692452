/*
 * Renders one row of a mail list and keeps it in step with the other rows through the global event
 * bus. OnAwake subscribes four handlers, and OnDestroy removes the same four. InitView then binds
 * a MailData to the row's child widgets and wires its two buttons. Selection and read state travel
 * as events: the checkbox broadcasts SelectedMail, and the row click, once MailModel.Instance.Read
 * completes, broadcasts ReadMail; each row reacts only when the event carries its own mail.
 * InitView must run before any handler, since the handlers use widgets it looks up.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailItem : YoukiaUnity.App.MonoSwitch
{
    AorImage m_Result;

    AorImage m_iconExtra;
    AorImage m_back;
    Text m_theme;
    Text m_content;
    Text m_senderName;
    Text m_sendTime;

    GameObject m_hook;

    bool m_selected = false;

    private MailData m_currentMailData;

    AorButton m_hookBtn;

    Transform m_Transform;
    /// <summary>
    /// Subscriptions are registered here, once per component, rather than in InitView, because
    /// ReadMail re-runs InitView on the same row.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        Main.Inst.GlobalEvent.AddEvent(eName.SelectedMail, SelectedMail);
        Main.Inst.GlobalEvent.AddEvent(eName.DeletMail, DeletMail);
        Main.Inst.GlobalEvent.AddEvent(eName.GetAttachment, GetAttachment);
        Main.Inst.GlobalEvent.AddEvent(eName.ReadMail, ReadMail);
    }

    /// <summary>
    /// Looks up every child widget by path on each call, so it can be re-run to refresh the row.
    /// The paths must match the prefab hierarchy, or Find returns null and the chained member
    /// access throws.
    /// </summary>
    public void InitView(MailData mailData, bool selected)
    {
        m_currentMailData = mailData;
        m_Transform = transform;
        m_hook = m_Transform.Find("hookBack/hook").gameObject;
        m_hookBtn = m_Transform.Find("hookBack").GetComponent<AorButton>();

        m_Result = m_Transform.Find("Result").GetComponent<AorImage>();
        m_iconExtra = m_Transform.Find("IconExtra").GetComponent<AorImage>();
        m_back = m_Transform.GetComponent<AorImage>();
        m_theme = m_Transform.Find("Root/Theme/Text").GetComponent<Text>();
        m_content = m_Transform.Find("Root/Content/Text").GetComponent<Text>();
        m_senderName = m_Transform.Find("SenderName").GetComponent<Text>();
        m_sendTime = m_Transform.Find("SendTime").GetComponent<Text>();

        GameUtils.JustAddOneButtonEvent(m_hookBtn, hookBtn);

        // The attachment icon shows only for AttachmentState 1, and GetAttachment re-applies the
        // same rule later.
        m_iconExtra.gameObject.SetActive(mailData.AttachmentState == 1);

        string content = string.Empty;
        // Battle reports show their content line and other mail types show their theme, both in
        // the same text field; the text is then parsed and shortened.
        if (mailData.m_Type == MailType.BattleReport)
        {
            content = mailData.GetContentFormat();
        }
        else
        {
            content = mailData.GetThemeFormat();
        }

        content = GameUtils.ParseGMSentence(content);
        content = GameUtils.GetInvalidTitleWithoutEnter(content, 20);

        m_content.text = content;
        m_senderName.text = mailData.SenderName;
        m_sendTime.text = GameUtils.GetTimeFormat(mailData.StartTime);
        m_selected = selected;
        m_hook.SetActive(m_selected);
        // Any state other than the not-read state is drawn gray.
        m_back.SetGray((mailData.State != MailState.MailStateNOTReaded));

        // A Result of -1 hides the badge. For battle reports, 0 loads a win sprite and 1 loads a
        // lose sprite, each switching to its gray variant once Readed is set.
        m_Result.gameObject.SetActive(!m_currentMailData.Result.Equals(-1));

        if (m_currentMailData.m_Type == MailType.BattleReport)
        {
            if (m_currentMailData.Result == 0)
            {
                if (m_currentMailData.Readed)
                {
                    m_Result.LoadImage("Ui/Common_New/Common_New_RGB", "win_gray");
                }
                else
                {
                    m_Result.LoadImage("Ui/Common_New/Common_New_RGB", "win_color");
                }
            }
            else if (1 == m_currentMailData.Result)
            {
                if (m_currentMailData.Readed)
                {
                    m_Result.LoadImage("Ui/Common_New/Common_New_RGB", "lose_gray");
                }
                else
                {
                    m_Result.LoadImage("Ui/Common_New/Common_New_RGB", "lose_color");
                }
            }
        }

        AorButton detailBtn = m_Transform.GetComponent<AorButton>();

        // The click marks the mail read through MailModel first. Only in that callback does the
        // row broadcast ReadMail, which re-runs InitView on this row, and then open the reader
        // window that matches the mail type.
        GameUtils.JustAddOneButtonEvent(detailBtn, delegate () {
            MailModel.Instance.Read(m_currentMailData, () =>
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(4);
                Main.Inst.GlobalEvent.DispatchEvent(eName.ReadMail, m_currentMailData);
                if (m_currentMailData.m_Type == MailType.MailSystem)
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailWindow, m_currentMailData, null);
                }
                else if (m_currentMailData.m_Type == MailType.BattleReport)
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportView, m_currentMailData);
                }
                if (m_currentMailData.m_Type == MailType.Normal)
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailWindow, m_currentMailData, null);
                }
            });
        });

    }

    /// <summary>
    /// Flips the local flag but leaves the checkmark alone; the visible change comes when this
    /// row's own SelectedMail handler receives the broadcast.
    /// </summary>
    void hookBtn()
    {
        m_selected = !m_selected;
        Main.Inst.GlobalEvent.DispatchEvent(eName.SelectedMail, m_currentMailData, m_selected);
    }
    /// <summary>
    /// args carries the mail and then its new selected flag, matching the order of hookBtn's
    /// dispatch.
    /// </summary>
    void SelectedMail(params object[] args)
    {
        MailData mailData = args[0] as MailData;
        if (mailData == m_currentMailData)
        {
            m_selected = (bool)args[1];
            m_hook.SetActive(m_selected);
        }
    }

    void DeletMail(params object[] args)
    {

    }

    void ReadMail(params object[] args)
    {
        MailData mailData = args[0] as MailData;
        if(mailData == m_currentMailData)
        {
            // Passes the current selection back in so the checkmark survives the re-bind, while
            // the row turns gray and its result sprite switches to the read variant.
            InitView(mailData, m_selected);
        }
    }

    void GetAttachment(params object[] args)
    {
        MailData mailData = args[0] as MailData;
        if(mailData == m_currentMailData)
        {
            m_iconExtra.gameObject.SetActive(m_currentMailData.AttachmentState == 1);
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.SelectedMail, SelectedMail);
        Main.Inst.GlobalEvent.RemoveEvent(eName.DeletMail, DeletMail);
        Main.Inst.GlobalEvent.RemoveEvent(eName.GetAttachment, GetAttachment);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ReadMail, ReadMail);
    }

}
