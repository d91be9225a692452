/*
 * The court appointment window: three top-rank leader cards above a scrollable national office
 * list. Initialization finds the card slots and builds the office list helper, then loads a leader
 * template asynchronously. Once it arrives, the window builds the cards, fills them and the list,
 * and subscribes to OfficialRank_Update, and OnDestroy removes that subscription. Each rank-update
 * push requests fresh official data, and its reply refreshes the office list without resetting the
 * scroll position.
 */
using System.Collections.Generic;
using FrameWork;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;

/// <summary>
/// 朝廷任免
/// </summary>
public class MonarchOfficeView : GuiTreeController
{
    AorButton m_btnHide;

    #region 变量


    GameObject m_objLeaderPref;
    /// <summary>
    /// One parent per leader card, found at "Top/0" to "Top/2", with a matching card stored at the
    /// same index in m_kLeaders.
    /// </summary>
    GameObject[] m_objLeaderParnet = new GameObject[3];
    SpecLeaderItem[] m_kLeaders = new SpecLeaderItem[3];

    #region 官职

    AorButton m_btnOffice;
    ScrollRect m_kScrollRect;
    MonarchOfficeView_Office m_kOffice;

    #endregion

    List<OfficialConfig> m_nDataList = new List<OfficialConfig>();

    #endregion


    #region 自身方法


    protected override void Initialization()
    {
        base.Initialization();

        GameObject m_objWgt = this.gameObject;
        GameObject objBottom;

        // The three slots are looked up by their index as a child name.
        for (int i = 0; i < 3; i++)
        {
            m_objLeaderParnet[i] = m_objWgt.GetChild("Top/" + i);
        }

        m_btnHide = m_objWgt.GetChild<AorButton>("closeBtn");
        m_btnHide.onClick.AddListener(OnBtnCloseClick);

        objBottom = m_objWgt.GetChild("Bottom");

        m_kOffice = new MonarchOfficeView_Office(objBottom);

        m_kScrollRect = objBottom.GetChild<ScrollRect>("ScrollView");

        #region 官职

        m_btnOffice = m_objWgt.GetChild<AorButton>("Btn_Office");
        m_btnOffice.onClick.AddListener(OnBtnOfficeClick);
        #endregion

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/MonarchView/MonarchOfficeView_Item", (obj) =>
        {
            if (obj == null)
                return;
            // If the window was destroyed while loading, `this == null` holds under Unity's
            // equality, and the loaded template is destroyed instead of being kept.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper resObj = obj as FResourceRefKeeper;
            resObj.transform.SetParent(m_objWgt.transform, false);

            m_objLeaderPref = resObj.gameObject;

            // The template stays hidden and is only cloned by WidgetInit.
            m_objLeaderPref.SetActive(false);

            WidgetInit();
            UpdateView();
            // The subscription starts only after the cards exist, since the handler relies on the
            // loaded view.
            Main.Inst.GlobalEvent.AddEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);

        });
    }

    void WidgetInit()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each card is a clone of the template placed under its own slot, so card i always
            // sits under Top/i.
            GameObject obj = GameUtils.addChild(m_objLeaderPref, m_objLeaderParnet[i].transform);
            SpecLeaderItem leaderItem=new SpecLeaderItem(obj);
            m_kLeaders[i] = leaderItem;
        }

    }

    #region 更新

    void UpdateView()
    {
        // The list needs at least three entries. The last three fill the cards in reverse order:
        // with 5 entries, card 0 gets index 4, card 1 index 3, and card 2 index 2.
        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();

        int iOfficeLen = m_nDataList.Count;

        for (int i = 0; i < 3; i++)
        {
            // Only card 0 is flagged as the top card, which gives it the different title
            // background.
            m_kLeaders[i].SetUserData(m_nDataList[iOfficeLen - i - 1], (i == 0) ? true : false);
        }

        RefreshNationalPanel();
    }

    /// <summary>
    /// 刷新国家面板
    /// </summary>
    void RefreshNationalPanel()
    {
        m_kOffice.ResetView();

        // A value of 1 scrolls a vertical ScrollRect to its top. This happens only on the full
        // refresh, not on pushed updates.
        m_kScrollRect.verticalNormalizedPosition = 1f;

        m_kOffice.OnReceiveOfficialUpdate();

        // The full refresh passes true, while the push handler passes false and keeps the current
        // scroll position.
        m_kOffice.UpdateData(PlayerModel.Inst.Country, true);

        m_kOffice.RefreshOnce();
    }

    #endregion

    #region 回调

    /// <summary>
    /// 接受推送
    /// </summary>
    /// <param name="obj"></param>
    void OnReceiveOfficialRankUpdate(params object[] obj)
    {

        // The push only signals a change. The data is requested again, and the list is redrawn
        // when the reply arrives.
        OfficialModel.Instance.SendGetOfficialInfo(() =>
        {
            m_kOffice.OnReceiveOfficialUpdate();
            m_kOffice.UpdateData(PlayerModel.Inst.Country, false);

            m_kOffice.RefreshOnce();
        });
    }

    #endregion

    #region Unity按钮回调

    void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchOfficeView);
    }

    void OnBtnOfficeClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.Official2rdWindow);
    }

    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
    }


    #endregion

    /// <summary>
    /// 高官
    /// </summary>
    class SpecLeaderItem
    {
        ItemPref m_kItemPref;
        Text m_txtName;
        GameObject m_objRole;
        Text m_txtUnion;
        Text m_txtFeat;
        GameObject m_objNull;
        AorButton m_btnSearch;

        AorImage m_imgTitle;

        /// <summary>
        /// The holder shown on the card. It is null when the office is empty, and the search click
        /// then does nothing.
        /// </summary>
        OfficialData m_nData;
        public SpecLeaderItem(GameObject obj)
        {
            m_kItemPref = obj.GetChild<ItemPref>("ItemPref");
            m_kItemPref.PrefType = ItemPref.ItemPrefType.userIcon;

            m_objRole = obj.GetChild("Role");
            m_txtName = obj.GetChild<Text>("Role/Txt_Name");
            m_objNull = obj.GetChild("Txt_Null");


            m_txtUnion = obj.GetChild<Text>("Role/Txt_Union");
            m_txtFeat = obj.GetChild<Text>("Role/Txt_Feat");

            m_imgTitle = obj.GetChild<AorImage>("ItemPref/nameBG");

            m_btnSearch=obj.GetChild<AorButton>("Role/Btn_Search");
            m_btnSearch.onClick.AddListener(OnBtnSearchClick);
        }

        public void SetUserData(OfficialConfig config,bool bTop)
        {
            // Holders are looked up by the player's country and the office id. Only the first
            // holder in the list is shown.
            List<OfficialData> officeList = OfficialModel.Instance.GetOfficeDataByOffice(PlayerModel.Inst.Country, config.id);

            if (bTop)
            {
                m_imgTitle.LoadImage("Ui/Common_New/Common_New_RGB","Common_Bg_Unlock_2");
            }
            else
            {
                m_imgTitle.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Bg_Unlock");
            }

            if (officeList!=null&&officeList.Count>0)
            {
                m_objRole.SetActive(true);

                m_nData = officeList[0];

                // The holder's icon is stored as a string and converted to a numeric id before its
                // config is looked up.
                long num=GameUtils.Str2Long(m_nData.icon);
                UserIconConfig userIconConfig=UserIconModel.Instance.GetConfig(num);

                m_kItemPref.SetData(userIconConfig,false,false);
                // The office name is always drawn on the icon, so an empty card still shows which
                // office it is.
                m_kItemPref.ShowName(true,true,config.name);

                m_txtName.text = m_nData.name;
                m_txtUnion.text = m_nData.unionName;
                m_txtFeat.text = string.Format("{0}:{1}", Lang.get("Res_Feats"), m_nData.feat);

                m_objNull.SetActive(false);
                m_btnSearch.gameObject.SetActive(true);
                return;
            }

            // No holder: the role texts are cleared, the placeholder is shown, and search is
            // hidden.
            m_objRole.SetActive(false);

            m_nData = null;
            m_kItemPref.SetData(null, false, false);
            m_kItemPref.ShowName(true, true, config.name);

            m_txtName.text = "";
            m_txtUnion.text = "";
            m_txtFeat.text = "";

            m_objNull.SetActive(true);
            m_btnSearch.gameObject.SetActive(false);
        }

        #region Unity回调

        void OnBtnSearchClick()
        {

            if (m_nData == null)
                return;
            // Looks up the player by the stored name and shows their profile.
            CommonModel.Inst.SendFindUserDataAndShowView(m_nData.name,false);
        }

        #endregion
    }

}
