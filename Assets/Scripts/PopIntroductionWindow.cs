/*
 * Pops up a window with a close button that shows one text, taken from the window's first start
 * argument. Initialization looks up the widgets and then uses the kai flag to alternate: when kai
 * is false it sets it and fills the text, and when it is true it clears it and closes the window.
 * CloseView also clears kai.
 */
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI;
using UnityEngine.UI;


public class PopIntroductionWindow : GuiTreeController
{
    Text m_txtContent;
    AorWindowBase m_kAorWindow;

    /// <summary>
    /// ЩљУї
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        AorButton btnClose = GameUtils.GetChild<AorButton>(gameObject, "Confirm/btn_close");
        btnClose.onClick.AddListener(CloseView);
        m_txtContent = GameUtils.GetChild<Text>(this.gameObject, "Confirm/Scroll/Lbl_Content");

        this.m_kAorWindow = this.GetComponent<AorWindowBase>();

        if (!kai)
        {
            kai = true;
            OnOpen();
        }
        else
        {
            kai = false;
            OnBtnCloseClick();
        }
    }

    void OnOpen()
    {
        // The start argument is cast directly to string, so an argument of any other type throws
        // an InvalidCastException.
        string info = (string)this.m_kAorWindow.StartArgs[0];
        m_txtContent.text = info;
    }

    public void OnBtnCloseClick()
    {
        CloseView();
    }

    private void CloseView()
    {
        kai = false;
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopIntrodutionWindow);
    }

    bool kai = false;
}
