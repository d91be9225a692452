/*
 * Builds the nation window, which has a left tag list of countries with the player's own country
 * first, a country info panel, and an office list for the selected country. OnAwake finds the
 * child widgets; Initialization then binds the buttons, fills the tag list and subscribes to the
 * official-rank update and window-close events, which OnDestroy removes. Picking a tag sets the
 * selected country and refreshes both panels. The office list is filled only after an
 * official-info request returns. The close button and the close event both end in the same CloseUI
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;


public class NationalWindow : MonoSwitch
{
    Transform mNationalPanel;   // 国家页面
    SpecCountryInfo mSpecCountryInfo;
    Transform mNationalPanelInfoNode; // 信息Node
    PageTagManager mLeftPageTagPref;  // 国家选择
    AorButton mTopInfoBtn;
    AorButton mTopInfoContentBtn;
    AorButton mCloseBtn;    // 关闭按钮

    // 官职
    ScrollRect mOfficeScrollRect;
    CountryInfoView_Office mOfficeNode; // 官职信息

    // 当前选择国家的Type
    PlayerCountry mSelectedCountry;
    /// <summary>
    /// Holds one country per tag, in tag order, so a tag index maps straight to a country;
    /// InitLeftTag rebuilds it.
    /// </summary>
    List<PlayerCountry> mNowShowCountryType = new List<PlayerCountry>();
    #region 封装函数
    public override void OnAwake()
    {
        base.OnAwake();

        mTopInfoBtn = transform.Find("InfoBtn").GetComponent<AorButton>();
        mTopInfoContentBtn = transform.Find("TopInfoContent").GetComponent<AorButton>();
        // Starts on the player's own country, which matches the first tag InitLeftTag creates.
        mSelectedCountry = PlayerModel.Inst.Country;

        // National
        mNationalPanel = transform;
        // The panel root is this window's own transform, and the info panel works on it directly.
        mSpecCountryInfo = new SpecCountryInfo(mNationalPanel);
        mLeftPageTagPref = mNationalPanel.Find("LeftPageTagPref").GetComponent<PageTagManager>();

        // InfoNode
        mNationalPanelInfoNode = mNationalPanel.Find("InfoNode");
        mOfficeNode = new CountryInfoView_Office(mNationalPanelInfoNode.Find("Office").gameObject);
        mOfficeScrollRect = mNationalPanelInfoNode.Find("Office/ScrollView").GetComponent<ScrollRect>();

        mCloseBtn = mNationalPanel.Find("CloseBtn").GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        AorWindowBase mAorWindow = transform.GetComponent<AorWindowBase>();

        // 绑定事件
        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mTopInfoBtn.onClick.AddListener(OnTopInfoBtn);
        mTopInfoContentBtn.onClick.AddListener(OnTopInfoContentBtn);

        // Runs after the buttons are bound and before the global events are subscribed.
        InitLeftTag();

        // 监听事件
        Main.Inst.GlobalEvent.AddEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.NationalWindowClose, OnCloseEvent);
    }
    private void OnTopInfoBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.Official2rdWindow);
    }
    private void OnOfficialInfoBtn()
    {
        OfficialModel.Instance.SendGetOfficialInfo(
            () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.OfficialWindow);
            });
    }
    private void OnTopInfoContentBtn()
    {
        // Hides the top info content overlay; nothing in this class shows it again.
        mTopInfoContentBtn.gameObject.SetActive(false);
    }

    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.National_2Window);
    }
    /// <summary>
    /// Lets other code close this window through the global event, by the same path as the close
    /// button.
    /// </summary>
    private void OnCloseEvent(params object[] _Args)
    {
        OnCloseBtn();
    }

    // 右侧Info
    private void RefreshNationalPowerPanel()
    {
        RefreshPanelPower();
    }

    private void RefreshPanelPower()
    {
        mSpecCountryInfo.UpdateData(mSelectedCountry);
    }
    #endregion

    // 右侧详情
    #region 封装函数

    #region 动态刷新
    // 刷新界面
    private void RefreshView()
    {
        RefreshNationalPowerPanel();
        RefreshNationalPanel();
    }
    #endregion

    #region 刷新国家
    // 刷新国家
    private void RefreshNationalPanel()
    {
        // Clears the office view and scrolls it to the top (1 is the top in ScrollRect's
        // normalized position) before asking for fresh official info. The view is filled in the
        // callback, so it stays empty until the reply arrives.
        mOfficeNode.ResetView();
        mOfficeScrollRect.verticalNormalizedPosition = 1;

        OfficialModel.Instance.SendGetOfficialInfo(() =>
        {
            mOfficeNode.OnReceiveOfficialUpdate();
            mOfficeNode.UpdateData(mSelectedCountry, true);
            mOfficeNode.RefreshOnce();
        });
    }
    /// <summary>
    /// A rank update reruns the request but does not reset the view or the scroll position, and it
    /// passes false instead of true to UpdateData.
    /// </summary>
    private void OnReceiveOfficialRankUpdate(params object[] obj)
    {
        OfficialModel.Instance.SendGetOfficialInfo(() =>
        {
            mOfficeNode.OnReceiveOfficialUpdate();
            mOfficeNode.UpdateData(mSelectedCountry, false);
            mOfficeNode.RefreshOnce();
        });
    }
    #endregion

    #region 刷新国家选择
    /// <summary>
    /// 选择玩家国家
    /// </summary>
    private void InitLeftTag()
    {
        // Cleared first so that a repeat call does not append a second set of countries.
        mNowShowCountryType.Clear();
        List<string> Texts = new List<string>();
        List<string> spritesNormal = new List<string>();
        List<string> spritesPress = new List<string>();
        List<PlayerCountry> mAllNeedShowCountrys = CountryModel.Instance.AllNeedShowCountrys;

        // 玩家国在最前
        Texts.Add(GameUtils.GetColorCountryName(PlayerModel.Inst.Country));
        spritesNormal.Add(GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country));
        spritesPress.Add(GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country));
        // The four lists are filled in step, so index i in each one describes the same tag.
        mNowShowCountryType.Add(PlayerModel.Inst.Country);

        // Adds the other countries in CountryModel's order and skips the player's, so it is not
        // listed twice. Example: with countries A, B and C and the player in B, the tags are B, A,
        // C.
        for (int i = 0; i < mAllNeedShowCountrys.Count; i++)
        {
            if (PlayerModel.Inst.Country != mAllNeedShowCountrys[i])
            {
                Texts.Add(GameUtils.GetColorCountryName(mAllNeedShowCountrys[i]));
                spritesNormal.Add(GameUtils.GetCountryFlagSpriteName(mAllNeedShowCountrys[i]));
                spritesPress.Add(GameUtils.GetCountryFlagSpriteName(mAllNeedShowCountrys[i]));
                mNowShowCountryType.Add(mAllNeedShowCountrys[i]);
            }
        }

        mLeftPageTagPref.needInitCallBack = true;
        // Hands the three parallel lists to the tag manager, with OnLeftTagChang as its selection
        // callback.
        mLeftPageTagPref.InitData(
            Texts,
            spritesNormal,
            spritesPress,
            OnLeftTagChang,
            null,
            new Vector2(0, -130),
            0,
            false,
            "Ui/Common_New/Common_New_RGB"
            );
    }
    /// <summary>
    /// 切换玩家国家
    /// </summary>
    private void OnLeftTagChang(int index, GameObject newobj, GameObject oldobj)
    {
        // The tag index indexes mNowShowCountryType; in the B, A, C example, index 2 selects C.
        // Both panels then refresh.
        mSelectedCountry = mNowShowCountryType[index];
        RefreshView();
    }
    #endregion


    #endregion


    /// <summary>
    /// 关闭事件
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Undoes the two subscriptions made in Initialization.
        Main.Inst.GlobalEvent.RemoveEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.NationalWindowClose, OnCloseEvent);
    }
}
