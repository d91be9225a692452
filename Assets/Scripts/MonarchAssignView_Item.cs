/*
 * One row of the office assignment list. Each refresh method stores one kind of data with its
 * callback and clears the other, so a click runs only the callback for the data last shown. When
 * assignment is not allowed, a click shows one tip if the row's uid is the emperor's and a
 * different tip otherwise.
 */
using UnityEngine;
using LitJson;
using YoukiaCore;
using UnityEngine.UI;
using static Def;
using DG.Tweening;
using YoukiaUnity.App;

public class MonarchAssignView_Item : MonoSwitch
{
    private Text m_txtSocityName;
    private Text m_txtName;
    private AorButton m_btnAssign;
    private Text m_txtBtnText;

    // 实际id
    private string m_nUid = string.Empty;
    private YoukiaCore.CallBack<SociatyMemberData> m_kAssignBack_1;
    private YoukiaCore.CallBack<UserData> m_kAssignBack_2;

    SociatyMemberData m_nData_1;
    UserData m_nData_2;
    // 是否允许任命
    private bool m_bEnableAssgin;

    public override void OnAwake()
    {
        base.OnAwake();
        var kObj = gameObject;
        m_txtName = kObj.GetChild<Text>("root/Txt_Name");
        m_txtSocityName = kObj.GetChild<Text>("root/Txt_Office");
        m_btnAssign = kObj.GetChild<AorButton>("root/Btn_Go");
        m_btnAssign.onClick.AddListener(OnBtnAssginClick);
        m_txtBtnText = m_btnAssign.gameObject.GetChild<Text>("Text");
    }

    public void RefreshSociatyMembers(SociatyMemberData data, bool bEnableAssgin, YoukiaCore.CallBack<SociatyMemberData> back)
    {
        m_kAssignBack_1 = back;
        m_kAssignBack_2 = null;
        m_nData_1 = data;
        m_nData_2 = null;
        m_nUid = data.Uid;
        m_txtName.text = data.name;
        m_txtSocityName.text = SociatySystemModel.Inst.MySociatyData.Name;
        m_bEnableAssgin = bEnableAssgin;
        // Both branches set the same label; only the gray state differs.
        if (m_bEnableAssgin)
        {
            m_btnAssign.SetGray(false);
            m_txtBtnText.text = Lang.get("Monarch_Desc_2");
        }
        else
        {
            m_btnAssign.SetGray(true);
            m_txtBtnText.text = Lang.get("Monarch_Desc_2");
        }
    }

    public void RefreshOtherUsers(UserData data, bool bEnableAssgin, YoukiaCore.CallBack<UserData> back)
    {
        m_bEnableAssgin = bEnableAssgin;
        m_kAssignBack_1 = null;
        m_kAssignBack_2 = back;
        m_nData_1 = null;
        m_nData_2 = data;

        m_nUid = data.Uid;
        m_txtName.text = data.Name;
        m_txtSocityName.text = data.UnionName;
        // Other-user rows always call SetGrayWithInteractable(false), whatever the flag says. The
        // flag still decides what a click does.
        m_btnAssign.SetGrayWithInteractable(false);
        m_txtBtnText.text = Lang.get("Monarch_Desc_2");
    }

    private void OnBtnAssginClick()
    {
        // Both callbacks are checked, but after either refresh at most one of them is non-null.
        if (m_bEnableAssgin)
        {
            if (m_kAssignBack_1 != null)
            {
                m_kAssignBack_1(m_nData_1);
            }
            if (m_kAssignBack_2 != null)
            {
                m_kAssignBack_2(m_nData_2);
            }
        }
        else
        {
            // The emperor case is checked first and returns early, so only one tip is shown.
            string emperorUid = ImperialEdictModel.Inst.GetEmperorUid();
            if (m_nUid == emperorUid)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_14"), 0.5f, 0.0f, false);
                return;
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_13"), 0.5f, 0.0f, false);
        }
    }
}
