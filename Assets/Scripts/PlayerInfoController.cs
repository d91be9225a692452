/*
 * Drives the player info window. Initialization finds each child widget by its path under the
 * window, wires the button handlers, subscribes to the official-rank and salary events and then
 * fills the view once. Displayed values are read from PlayerModel and the other model singletons,
 * and the two events refresh only the official title and the salary button state. The feat and
 * experience help buttons show description panels that are resized one frame later to fit their
 * text. OnDestroy removes both event subscriptions and tears down the lord subview.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaCore;

//屏蔽硬编码字符警告
#pragma warning disable 429

//--------------------------------------
internal class PlayerInfoController : YoukiaUnity.GUI.GuiTreeController
{
    private GameObject m_objLord;

    private PlayerInfoView_Lord m_kLord;
    private Image m_Image;
    private Text m_txtOfficial;
    private AorImage m_imgCountry;
    private Text m_txtArmyNum;
    private Text m_txtArmyNumTitle;
    private Text m_txtFeat;
    private AorRawImage m_imgRole;
    private AorButton m_btnSalary;
    private AorButton m_btnSalaryHelp;
    private Text m_txtVip;
    private AorButton m_btnVip;
    private AorButton m_btnFeatHelp;
    private AorButton m_btnFeatDescHide;
    private RectTransform m_rectFeatDesc;
    private Text m_txtFeatDesc;
    private AorButton m_btnExpHelp;
    private AorButton m_btnExpDescHide;
    private RectTransform m_rectExpDesc;
    private Text m_txtExpDesc;
    private AorButton m_btnHide;
    private PlayerModel m_kModel;

    /// <summary>
    /// Every lookup and m_kModel must be assigned before Init runs, because UpdateView reads all of
    /// them; a wrong child path leaves a null field, which fails here or on first use.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        m_Image = GetComponent<Image>();

        m_txtOfficial = GameUtils.GetChild<Text>(gameObject, "Window#/Left/Txt_Official");
        m_txtArmyNum = GameUtils.GetChild<Text>(gameObject, "Window#/Left/Txt_FightValue");
        m_txtArmyNumTitle = GameUtils.GetChild<Text>(gameObject, "Window#/Left/Txt_FightValue/Txt_FightValue");
        m_txtFeat = GameUtils.GetChild<Text>(gameObject, "Window#/Left/Txt_Feat");
        m_imgCountry = GameUtils.GetChild<AorImage>(gameObject, "Window#/Left/Img_Country");
        m_btnSalary = GameUtils.GetChild<AorButton>(gameObject, "Window#/Left/Btn_Salary");
        m_btnSalary.onClick.AddListener(OnBtnGetSalaryClick);
        m_btnSalaryHelp = GameUtils.GetChild<AorButton>(gameObject, "Window#/Left/Btn_SalaryHelp");
        m_btnSalaryHelp.onClick.AddListener(OnBtnSalaryHelpClick);
        m_imgRole = GameUtils.GetChild<AorRawImage>(gameObject, "Window#/Left/Card/Icon");
        m_txtVip = GameUtils.GetChild<Text>(gameObject, "Window#/Left/Btn_Vip/Txt_Vip");
        m_btnVip = GameUtils.GetChild<AorButton>(gameObject, "Window#/Left/Btn_Vip");
        m_btnVip.onClick.AddListener(OnBtnVipClick);
        m_btnFeatHelp = GameUtils.GetChild<AorButton>(gameObject, "Window#/Left/Btn_FeatHelp");
        m_btnFeatHelp.onClick.AddListener(OnBtnFeatHelpClick);
        // The clickable object that hides the panel is also the root of the panel, so the text and
        // the background are looked up beneath it.
        m_btnFeatDescHide = GameUtils.GetChild<AorButton>(gameObject, "FeatDesc");
        m_btnFeatDescHide.onClick.AddListener(OnBtnFeatHideClick);
        m_txtFeatDesc = GameUtils.GetChild<Text>(m_btnFeatDescHide.gameObject, "Bg/Text");
        m_rectFeatDesc = GameUtils.GetChild(m_btnFeatDescHide.gameObject, "Bg").GetComponent<RectTransform>();
        
        m_btnExpHelp = GameUtils.GetChild<AorButton>(gameObject, "Window#/Left/Btn_ExpHelp");
        m_btnExpHelp.onClick.AddListener(OnBtnExpHelpClick);
        m_btnExpDescHide = GameUtils.GetChild<AorButton>(gameObject, "ExpDesc");
        m_btnExpDescHide.onClick.AddListener(OnBtnExpHideClick);
        m_txtExpDesc = GameUtils.GetChild<Text>(m_btnExpDescHide.gameObject, "Bg/Text");
        m_rectExpDesc = GameUtils.GetChild(m_btnExpDescHide.gameObject, "Bg").GetComponent<RectTransform>();

        

        m_btnHide = GameUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn");
        m_btnHide.onClick.AddListener(CloseView);

        m_objLord = GameUtils.GetChild(gameObject, "Window#/Lord");

        m_kModel = PlayerModel.Inst;

        m_kLord = new PlayerInfoView_Lord(m_objLord);

        // These delegates must match the ones passed to RemoveEvent in OnDestroy, or the handlers
        // would keep firing on a destroyed view.
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eName.PlayerOfficial_Update, OnReceiveOfficialUpdate);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eName.Player_GetSalary, OnReceivePlayerGetSalary);

        Init();
    }

    private void Init()
    {
        UpdateView();
        m_kLord.ShowView();
    }

    private void UpdateView()
    {
        m_txtFeatDesc.text = Lang.getLang("FeatDesc");
        m_txtExpDesc.text = Lang.getLang("ExpDesc");
        // Loads the flag sprite from a shared atlas path, using a sprite name derived from the
        // player's country.
        m_imgCountry.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(m_kModel.Country));
        m_txtOfficial.text = OfficialModel.Instance.GetName(m_kModel.OfficialLv);
        m_txtArmyNum.text = BarracksModel.Inst.Data.TotalSoldierCount + "";
        m_txtArmyNumTitle.text = $"{Lang.get("AllocateSoldierCountWindow_6")}:";
        m_txtFeat.text = PlayerModel.Inst.GetCoinCount(ResType.Res_Feats) + "";
        m_txtVip.text = $"VIP{m_kModel.VipLv}";
        // A greyed button means the salary has already been taken; OnReceivePlayerGetSalary
        // repeats this check whenever the salary event arrives.
        if (m_kModel.IfGetSalary)
        {
            m_btnSalary .SetGray(true);
        }
        else
        {
            m_btnSalary.SetGray(false);
        }
        UpdateIcon();
    }
    
    /// <summary>
    /// 更新残象
    /// </summary>
    private void UpdateIcon()
    {
        m_imgRole.LoadImage(PlayerModel.Inst.Icon.icon);
    }

    #region EventCallBack
    /// <summary>
    /// Ignores the event arguments and rereads the official level from the model.
    /// </summary>
    private void OnReceiveOfficialUpdate(params object[] args)
    {
        m_txtOfficial.text = OfficialModel.Instance.GetName(m_kModel.OfficialLv);
    }

    private void OnReceivePlayerGetSalary(params object[] args)
    {
        if (m_kModel.IfGetSalary)
        {
            m_btnSalary.SetGray(true);
        }
        else
        {
            m_btnSalary.SetGray(false);
        }
    }
    #endregion

    #region BtnEvent

    private void OnBtnGetSalaryClick()
    {
        // Taking the salary again only shows a notice; otherwise the request callback does
        // nothing, so the button refreshes only through the Player_GetSalary event.
        if (m_kModel.IfGetSalary)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("PlayerInfo_HadGotSalary"));
        }
        else
        {
            GameNetBase.getNet<UserInfoNet>().GetSalary(stete =>
            {
                //stete  尚未使用
            });
        }
    }

    private void OnBtnVipClick()
    {
        FunctionGuide.Instance.GuideVIP();
    }

    private void OnBtnSalaryHelpClick()
    {
        // Requests the official info first and opens the window only in the callback, once that
        // data is available.
        OfficialModel.Instance.SendGetOfficialInfo(() => ShowWindowManager.Instance.OpenUI(Def.eWindowType.Official2rdWindow));
    }

    private void OnBtnFeatHelpClick()
    {
        m_btnFeatDescHide.gameObject.SetActive(true);
        // Waits one frame so the text's RectTransform has its laid-out height, then sets the
        // background to that height plus 85; for example, a 200-high text gives a 285-high
        // background.
        GameUtils.DelayFrameExcute(1, () =>
        {
            m_rectFeatDesc.sizeDelta = new Vector2(m_rectFeatDesc.sizeDelta.x, m_txtFeatDesc.GetComponent<RectTransform>().sizeDelta.y + 85);
        });
    }

    private void OnBtnFeatHideClick()
    {
        m_btnFeatDescHide.gameObject.SetActive(false);
    }

    private void OnBtnExpHelpClick()
    {
        m_btnExpDescHide.gameObject.SetActive(true);
        // This window's own Image is turned off while the experience panel is shown, and
        // OnBtnExpHideClick turns it back on; the feat panel does not touch it.
        m_Image.enabled = false;
        GameUtils.DelayFrameExcute(1, () =>
        {
            m_rectExpDesc.sizeDelta = new Vector2(m_rectExpDesc.sizeDelta.x, m_txtExpDesc.GetComponent<RectTransform>().sizeDelta.y + 85);
        });

    }

    private void OnBtnExpHideClick()
    {
        m_btnExpDescHide.gameObject.SetActive(false);
        m_Image.enabled = true;
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PlayerInfoView);
    }

    #endregion

    /// <summary>
    /// Removes the same handlers added in Initialization and destroys the lord subview created
    /// there.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_kLord.OnDestroy();
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eName.PlayerOfficial_Update, OnReceiveOfficialUpdate);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Player_GetSalary, OnReceivePlayerGetSalary);
    }
}
