/*
 * A search window that takes a user name, asks CommonModel for that user, and then acts on the
 * result. Depending on the SearchUserOp start argument, it either opens OtherUserInfoView or
 * passes the data to a caller's callback, and afterwards closes itself. SearchUserOpArg carries
 * that callback and the shield-button flag.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.L10N;

using YoukiaUnity.IconSystem;

public class SearchUserOpArg
{
    public CallBack<UserData> callBack;

    public bool bShowShieldBtn = false;
}

public class SearchUserWindow : GuiTreeController {

    AorInputField m_inputName;


    AorButton m_btnFind;
    AorButton m_btnClose;

    AorWindowBase m_kAorWindow;

    SearchUserOp m_kOp;

    SearchUserOpArg m_kArg;




    protected override void Initialization()
    {
        base.Initialization();
        m_kAorWindow = gameObject.GetComponent<AorWindowBase>();

        m_btnClose = GameUtils.GetChild<AorButton>(this.gameObject, "closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        m_btnFind = GameUtils.GetChild<AorButton>(this.gameObject, "Btn_Find");
        m_btnFind.onClick.AddListener(OnBtnFindClick);

        m_inputName = GameUtils.GetChild<AorInputField>(this.gameObject, "InputField");

        // Both start arguments are optional. When they are absent, m_kOp keeps its default value
        // and m_kArg stays null.
        if (m_kAorWindow.StartArgs.Length >= 1)
        {
            m_kOp = (SearchUserOp)m_kAorWindow.StartArgs[0];
        }

        if (m_kAorWindow.StartArgs.Length >= 2)
        {
            m_kArg = m_kAorWindow.StartArgs[1] as SearchUserOpArg;
        }

    }


    private void OnBtnFindClick()
    {
        // An empty name shows a tip and sends no request.
        if (m_inputName.text == "")
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_SearchUserName"), 0.5f);
            return;
        }
        CommonModel.Inst.SendFindUserData(m_inputName.text, (data) =>
        {
            if (m_kOp == SearchUserOp.ShowUserData)
            {
                // The shield flag becomes OtherUserInfoView's StartArgs[1]. No invite or contact
                // flags are passed, so there invite stays hidden and contact shows.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, data, m_kArg != null && m_kArg.bShowShieldBtn);
            }
            else if (m_kOp == SearchUserOp.CallBackUserData)
            {
                if (m_kArg != null && m_kArg.callBack != null)
                {
                    m_kArg.callBack(data);
                }
            }

            // The window closes after any response, even when no callback was supplied.
            this.CloseView();
        });
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SearchUserWindow);
    }

}
