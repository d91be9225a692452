/*
 * Drives the lord section of the chamberlain panel, switching between an occupied view and an
 * empty view and refreshing the tenure and national-policy countdowns. UpdateLordInfo and
 * UpdateEmpty are the two entry points, and each sets m_bHasLord, which decides whether OnTimer
 * does any work. The lord queue and the current-policy queue are cached in fields, and OnTimer
 * reads them on each tick. The policy window is opened with RefreshPolicyData as its close
 * callback, so closing it re-reads the current policy. After an assignment, the panel refreshes
 * itself first and then its parent's office list.
 */
using System;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 君主面板 君主部分
/// </summary>
public class ChamberlainView_Lord
{
    GameObject m_objWgt;

    ChamberlainView m_parent;

    AorImage m_imgTitle;
    AorRawImage m_imgBg;
    Text m_txtPrivilege;

    GameObject m_objEmpty;

    Text m_txtEmptyTip;

    AorButton m_btnAssign;

    GameObject m_objNotEmpty;

    AorImage m_imgIcon;
    Text m_txtName;
    Text m_txtSociatyName;
    Text m_txtTenure;


    GameObject m_objPolicy;
    AorButton m_btnPolicyImplement;
    AorButton m_btnPolicy;

    Text m_txtPolicy;
    Text m_txtPolicyTime;


    /// <summary>
    /// Set true by UpdateLordInfo and false by UpdateEmpty. When false, OnTimer returns at once, so
    /// the countdown texts stop changing.
    /// </summary>
    bool m_bHasLord = false;

    /// <summary>
    /// Tenure queue of the current lord. It is null while the seat is empty, and OnTimer then
    /// leaves the tenure text as it is.
    /// </summary>
    MonarchQueueData m_nLordQueueData;
    /// <summary>
    /// Running national policy. OnTimer replaces it with a fresh lookup once its EndTime has
    /// passed, and the lookup may return null.
    /// </summary>
    MonarchQueueData m_nPolicyQueueData;

    public ChamberlainView_Lord(GameObject obj, ChamberlainView parent)
    {
        this.m_objWgt = obj;
        this.m_parent = parent;

        m_imgBg = m_objWgt.GetChild<AorRawImage>("BG/middleBG");
        m_imgBg.LoadImage("Textures/Monarch/Bg");

        m_imgTitle = m_objWgt.GetChild<AorImage>("Title/Img_Office");

        m_txtPrivilege = m_objWgt.GetChild<Text>("Txt_Privilege");

        m_objEmpty = m_objWgt.GetChild("Empty");
        m_txtEmptyTip = m_objEmpty.GetChild<Text>("Txt_Tip");
        m_btnAssign = m_objEmpty.GetChild<AorButton>("Btn_Assign");
        m_btnAssign.onClick.AddListener(OnBtnAssignClick);

        m_objNotEmpty = m_objWgt.GetChild("NotEmpty");
        m_imgIcon = m_objNotEmpty.GetChild<AorImage>("Icon");
        m_txtName = m_objNotEmpty.GetChild<Text>("Txt_Name");
        m_txtSociatyName = m_objNotEmpty.GetChild<Text>("Txt_SociatyName");
        m_txtTenure = m_objNotEmpty.GetChild<Text>("Txt_Time");

        m_objPolicy = m_objWgt.GetChild("Policy");
        m_txtPolicy = m_objPolicy.GetChild<Text>("Txt_Policy");
        m_txtPolicyTime = m_objPolicy.GetChild<Text>("Txt_Time");

        m_btnPolicyImplement = m_objPolicy.GetChild<AorButton>("Btn_PolicyImplement");
        m_btnPolicyImplement.onClick.AddListener(OnBtnPolicyImplementClick);

        m_btnPolicy = m_objPolicy.GetChild<AorButton>("Btn_Policy");
        m_btnPolicy.onClick.AddListener(OnBtnPolicyClick);

        ChamberlainConfig config = MonarchModel.Instance.GetCurLordChamberlainConfig();
        // The configured description stores line breaks as the two characters backslash and n.
        // They are turned into real newlines here.
        string description = config.desc.Replace("\\n", "\n");
        m_txtPrivilege.text = description;


    }

    /// <summary>
    /// 更新君主信息
    /// </summary>
    public void UpdateLordInfo()
    {
        m_bHasLord = true;
        UpdateTitle();

        m_objEmpty.SetActive(false);
        m_objNotEmpty.SetActive(true);


        m_objPolicy.SetActive(true);

        // The seat's config id does two jobs: it finds the office holder and it keys the Monarch
        // queue that holds the tenure countdown.
        ChamberlainConfig config = MonarchModel.Instance.GetLordChamberConfig();
        UserData userData = MonarchModel.Instance.GetOfficeUserBySid(config.id);

        m_txtName.text = userData.Name;
        m_txtSociatyName.text = userData.UnionName;


        string[] iconInfo = userData.HalfBodyIconInfo;

        // The icon array needs at least three entries: indices 0 and 2 give the atlas and sprite,
        // and 1 is passed as the last argument. With fewer entries the icon keeps its previous
        // image.
        if (iconInfo != null && iconInfo.Length > 2)
        {
            m_imgIcon.LoadImage(iconInfo[0], iconInfo[2], null, iconInfo[1]);
        }

        // The button state is set before the queue fields are refreshed. UpdatePolicyBtn asks the
        // model directly and does not read m_nPolicyQueueData.
        UpdatePolicyBtn();

        m_nLordQueueData = MonarchModel.Instance.GetQueueData(MonarchQueueType.Monarch, config.id);

        m_nPolicyQueueData = MonarchModel.Instance.GetCurNationPolicy();

        // An immediate tick fills the countdown texts now rather than after the next timer
        // interval.
        OnTimer();
    }

    /// <summary>
    /// 更新空数据
    /// </summary>
    public void UpdateEmpty()
    {
        m_bHasLord = false;
        UpdateTitle();

        m_objEmpty.SetActive(true);
        m_objNotEmpty.SetActive(false);

        PlayerCountry country = PlayerModel.Inst.Country;
        string countryName = GameUtils.GetCountryName(country);

        // When a lord may be assigned, only the assign button is shown and the policy area is
        // hidden. Otherwise the assign button is hidden and a tip explains who holds the capital.
        if (MonarchModel.Instance.CheckEnableAssignMonarch())
        {
            m_btnAssign.gameObject.SetActive(true);
            m_objPolicy.SetActive(false);
            m_txtEmptyTip.text = "";

        }
        else
        {
            m_btnAssign.gameObject.SetActive(false);
            m_objPolicy.SetActive(true);

            MiniMapTownData data = MonarchModel.Instance.GetCapitalData();

            // The capital's sociaty uid picks the tip. Empty uid gives Monarch_Tip_5. A holder
            // from the player's own country gives Monarch_Tip_6, which also names that sociaty. A
            // holder from any other country falls back to Monarch_Tip_5.
            if (string.IsNullOrEmpty(data.SociatyUid))
            {
                m_txtEmptyTip.text = Lang.get("Monarch_Tip_5", data.config.name, countryName);
            }
            else if (data.Country == (int)PlayerModel.Inst.Country)
            {
                m_txtEmptyTip.text = Lang.get("Monarch_Tip_6", data.SociatyName, data.config.name, countryName);
            }
            else
            {
                m_txtEmptyTip.text = Lang.get("Monarch_Tip_5", data.config.name, countryName);
            }

            // With no lord, the policy texts are cleared and only the plain policy button stays
            // visible.
            m_btnPolicy.gameObject.SetActive(true);
            m_btnPolicyImplement.gameObject.SetActive(false);

            m_txtPolicy.text = "";
            m_txtPolicyTime.text = "";

        }

        m_nLordQueueData = null;

    }

    /// <summary>
    /// 更新抬头
    /// </summary>
    void UpdateTitle()
    {

        int country = (int)PlayerModel.Inst.Country;

        // The sprite name depends on the player's country as an int, for example country 2 loads
        // "Monarch_Lord_2".
        m_imgTitle.LoadImage("Ui/MonarchView/Atlas_Monarch_RGB", string.Format("Monarch_Lord_{0}", country), null);
    }

    #region 计时器方法

    public void OnTimer()
    {
        if (!m_bHasLord)
            return;

        //君主时间
        if (m_nLordQueueData != null)
        {
            // Remaining seconds are clamped at zero so an expired tenure shows zero instead of a
            // negative time. For example, EndTime 1000 at now 1005 gives -5, which is shown as 0.
            long endTime = m_nLordQueueData.EndTime - TimeKit.GetNowUnixTime();
            endTime = endTime <= 0 ? 0 : endTime;


            m_txtTenure.text = Lang.get("Monarch_Time_Lord", GameUtils.ConvertSecondSTo_h_m_s(endTime));

        }

        //政令
        if (m_nPolicyQueueData == null)
        {
            m_txtPolicy.text = "";
            m_txtPolicyTime.text = "";
            UpdatePolicyBtn();
            return;
        }

        m_txtPolicy.text = MonarchModel.Instance.GetNationalPolicyName(m_nPolicyQueueData.Sid);
        m_txtPolicyTime.text = MonarchModel.Instance.GetMonarchTimeDesc(m_nPolicyQueueData, true);

        // An expired policy is still shown for this tick. The re-fetched value is shown on the
        // next one.
        if (m_nPolicyQueueData.EndTime < TimeKit.GetNowUnixTime())
        {
            m_nPolicyQueueData = MonarchModel.Instance.GetCurNationPolicy();
        }
    }

    /// <summary>
    /// Passed as the close callback of the policy window. It re-reads the current policy, updates
    /// the buttons and redraws at once.
    /// </summary>
    void RefreshPolicyData()
    {
        m_nPolicyQueueData = MonarchModel.Instance.GetCurNationPolicy();
        UpdatePolicyBtn();
        OnTimer();
    }

    #endregion

    /// <summary>
    /// The lord sees the implement button only while no policy is running, and never sees the plain
    /// policy button. Everyone else sees only the plain policy button, and only while no policy is
    /// running. While a policy runs, both buttons are hidden.
    /// </summary>
    void UpdatePolicyBtn()
    {
        if (MonarchModel.Instance.CheckIsLord())
        {
            if (MonarchModel.Instance.GetCurNationPolicy() != null)
            {
                m_btnPolicyImplement.gameObject.SetActive(false);
            }
            else
            {
                m_btnPolicyImplement.gameObject.SetActive(true);
            }

            m_btnPolicy.gameObject.SetActive(false);
        }
        else
        {
            m_btnPolicyImplement.gameObject.SetActive(false);
            if (MonarchModel.Instance.GetCurNationPolicy() != null)
            {
                m_btnPolicy.gameObject.SetActive(false);
            }
            else
            {
                m_btnPolicy.gameObject.SetActive(true);
            }
        }



    }


    #region Unity回调

    void OnBtnAssignClick()
    {
        Log.Info("OnBtnAssignClick");
        // The callback runs after an assignment: it fills this panel first, then refreshes the
        // parent's office list.
        MonarchModel.Instance.OpenLordAssgnWindow(
            () =>
            {
                UpdateLordInfo();
                m_parent.UpdateOffice();
            });
    }

    void OnBtnPolicyClick()
    {
        Log.Info("OnBtnPolicyClick");
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchNationPolicyView);
    }

    void OnBtnPolicyImplementClick()
    {
        Log.Info("OnBtnPolicyImplementClick");
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchNationPolicyView,new CallBack(RefreshPolicyData));
    }
    #endregion
}
