/*
 * Builds the Sociaty system screen. On awake it can re-pivot its child panels for screen
 * adaptation and wires the close button. On initialization it sets up four tool buttons, opens the
 * info window inside the cached Panel, and sends a global state-change event. Rank, log, tech and
 * info windows are opened with that Panel as their parent, while the shop opens without one. A
 * global OpenSociatyTechView listener is added in Initialization and removed in OnDestroy, which
 * sends the state-change event again so listeners hear of both opening and closing.
 */
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

public class SociatySystemView : MonoSwitch
{
    #region ui

    AorWindowBase m_AorWindowBase;

    public SociatyInfoWindow m_SociatyInfoWindow;
    #endregion
    #region layOut
    /// <summary>
    /// Set in OnAwake and used as the parent for sub-windows opened from InitView and
    /// OpenSociatyTechView.
    /// </summary>
    Transform m_panel;
    #endregion
    #region system
    public override void OnAwake()
    {
        base.OnAwake();

        // Only when adaptation is needed do the background, the four buttons and the panel get the
        // fake center pivot; each named child must exist, because the Find result is used without
        // a null check.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("BtnShop").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("BtnRank").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("BtnSociatyChat").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("BtnLog").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Panel").GetComponent<RectTransform>());

        }


        m_AorWindowBase = transform.GetComponent<AorWindowBase>();
        AorButton close = transform.Find("closeBtn").GetComponent<AorButton>();
        close.onClick.AddListener(OnClickCloseBtn);

        m_panel = transform.Find("Panel");
    }
    protected override void Initialization()
    {
        base.Initialization();
        // Paired with the RemoveEvent in OnDestroy, so the handler is only registered while this
        // view exists.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.OpenSociatyTechView, OpenSociatyTechView);

        InitView();
        // Sent after InitView has opened the info window; OnDestroy sends the same event, so
        // listeners can re-check the state on both open and close.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SociatySystemStateChange);
    }

    void OpenSociatyTechView(params object[] _Args)
    {
        // Opens the tech window inside the panel, like the rank, log and info windows.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyTecWindow, m_panel);
    }

    private void InitView()
    {

        AorButton btnSociatyShop = transform.Find("BtnShop").GetComponent<AorButton>();
        var btnShopicon = btnSociatyShop.transform.Find("icon").GetComponent<AorImage>();
        // Each icon loads a sprite from the tag-icon atlas, passes a second atlas path as the last
        // argument, and is resized to the sprite's native size once loaded.
        btnShopicon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "Shop", (_image) => { _image.SetNativeSize(); }, "Ui/TagIcon/TagIcon4");
        // The shop window is the only sub-window here opened without m_panel as its parent.
        GameUtils.JustAddOneButtonEvent(btnSociatyShop, () => { ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyShopWindow); });

        AorButton btnSociatyRank = transform.Find("BtnRank").GetComponent<AorButton>();
        var btnSociatyRankicon = btnSociatyRank.transform.Find("icon").GetComponent<AorImage>();
        btnSociatyRankicon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnSociatyRank", (_image) => { _image.SetNativeSize(); }, "Ui/TagIcon/TagIcon4");
        GameUtils.JustAddOneButtonEvent(btnSociatyRank, () => { ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyRankWindow, m_panel); });


        AorButton btnSociatyChat = transform.Find("BtnSociatyChat").GetComponent<AorButton>();
        var btnSociatyChaticon = btnSociatyChat.transform.Find("icon").GetComponent<AorImage>();
        btnSociatyChaticon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "ChatIcon", (_image) => { _image.SetNativeSize(); }, "Ui/TagIcon/TagIcon4");
        // Chat does not go through the window manager; it opens the chat panel on the Union
        // channel.
        GameUtils.JustAddOneButtonEvent(btnSociatyChat, () => { ChatModel.Instance.OpenPanel(ChatChannel.Union, null); });

        Transform btnSociatyLog = transform.Find("BtnLog");
        AorButton btnLog = btnSociatyLog.GetComponent<AorButton>();
        var btnLogicon = btnSociatyLog.transform.Find("icon").GetComponent<AorImage>();
        btnLogicon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnBasic", (_image) => { _image.SetNativeSize(); }, "Ui/TagIcon/TagIcon4");
        GameUtils.JustAddOneButtonEvent(btnLog, () => { ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyLogWindow, m_panel); });


        // Opened after the buttons are set up, so the info window is the content shown in the
        // panel when the view appears.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyInfoWindow, m_panel);

        // In a cross-server context all four buttons are hidden, leaving the info window and the
        // close button; their click handlers stay attached.
        if (CrossBattleModel.Inst.IsInServer)
        {
            btnSociatyShop.gameObject.SetActive(false);
            btnSociatyRank.gameObject.SetActive(false);
            btnSociatyChat.gameObject.SetActive(false);
            btnLog.gameObject.SetActive(false);
        }
        
      
    }

    /// <summary>
    /// Closes the info window explicitly before the view itself; the other sub-windows are not
    /// closed here.
    /// </summary>
    public void OnClickCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoWindow);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
    }
    

    #endregion
    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SociatySystemStateChange);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.OpenSociatyTechView, OpenSociatyTechView);
    }
}
