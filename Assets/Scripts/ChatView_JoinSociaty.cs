/*
 * Shows the chat panel's "join a guild" prompt and its Join button, driven by the guild quit
 * cooldown. OnTimer works out the remaining cooldown each time it is called and switches the tip
 * text and the button state. The owner is expected to call it repeatedly while the panel is shown.
 * A click checks that the feature is open, then asks the parent ChatView to close and opens the
 * join window once the close finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

public class ChatView_JoinSociaty
{
    private GameObject m_objWgt;
    private ChatView m_parent;

    private Text m_txtTip;
    private AorButton m_btnJoin;

    public ChatView_JoinSociaty(GameObject obj, ChatView view)
    {
        m_objWgt = obj;
        m_parent = view;
        m_txtTip = GameUtils.GetChild<Text>(m_objWgt, "Text");
        m_btnJoin = GameUtils.GetChild<AorButton>(m_objWgt, "Btn_Join");
        m_btnJoin.onClick.AddListener(OnBtnJoinClick);
    }

    public void UpdateView()
    {
        m_objWgt.SetActive(true);
        OnTimer();
    }

    public void OnTimer()
    {
        // Does nothing while hidden, so calls from the owner cost nothing when the panel is not
        // visible.
        if (!m_objWgt.activeSelf)
        {
            return;
        }

        // Remaining seconds = cooldown − time since quitting. With a 3600 cooldown and a quit 1000
        // seconds ago, this gives 2600; zero or less means the player can join.
        long cutdown = SociatySystemModel.Inst.MySociatyData.JoinCDTime - (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime);
        if (cutdown > 0)
        {
            m_txtTip.text = Lang.Get("Chat_Tip_JoinSociaty_2", GameUtils.GetTimeChineseDesc(cutdown));
            // Gray is changed only on a state change, so repeated ticks do not call SetGray every
            // time.
            if (!m_btnJoin.IsGray)
            {
                m_btnJoin.SetGray(true);
            }
            m_btnJoin.interactable = false;
        }
        else
        {
            m_txtTip.text = Lang.Get("Chat_Tip_JoinSociaty_1");
            if (m_btnJoin.IsGray)
            {
                m_btnJoin.SetGray(false);
            }
            m_btnJoin.interactable = true;
        }
    }

    private void OnBtnJoinClick()
    {
        if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem, true))
        {
            return;
        }
        // The join window opens in the close callback, after the chat view has closed.
        m_parent.CloseView(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.JoinSociatyWindow);
        });
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }
}
