/*
 * Lets the player pick who receives an office, from two tabs: members of the player's own sociaty,
 * or players found by a name search. The start arguments give the office sid, a list of uids that
 * cannot be chosen and a callback. Each list row gets a MonarchAssignView_Item whose assign button
 * calls the matching SetOfficial overload. That overload sends AssginOffice and, on reply, runs
 * the callback and closes the view.
 */
using UnityEngine;
using LitJson;
using YoukiaCore;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using static Def;
using DG.Tweening;
using YoukiaUnity.GUI;

/// <summary>
/// Desc：龙椅权限任命 
/// </summary>
public class MonarchAssignView : GuiTreeController
{
    private AorButton m_btnHide = null;

    private PageTagManager m_kPageTagManager;

    // 宗族信息
    private GameObject m_objSociatyMembers;

    private MyScrollList m_kScrollList_1;
    private List<string> m_strTags = new List<string>();

    private List<string> m_strExceptSociatyMembers = new List<string>();

    private List<SociatyMemberData> m_nSociatyMemberList = new List<SociatyMemberData>();

    // 其他玩家
    private GameObject m_objOtherPlayers;

    private MyScrollList m_kScrollList_2;

    private AorInputField m_kInputField;

    private AorButton m_btnSearch;

    private List<UserData> m_nOtherUserList = new List<UserData>();

    private int m_nOffcieSid;

    private CallBack m_CallBack;

    #region override function
    protected override void Initialization()
    {
        base.Initialization();
        GameObject kObj = gameObject;
        m_btnHide = kObj.GetChild<AorButton>("closeBtn");
        m_btnHide.onClick.AddListener(OnBtnCloseClick);
        m_objSociatyMembers = kObj.GetChild("SociatyMember");
        m_kScrollList_1 = kObj.GetChild<MyScrollList>("SociatyMember");

        m_objOtherPlayers = kObj.GetChild("Other");
        m_kScrollList_2 = m_objOtherPlayers.GetChild<MyScrollList>("Player");
        m_kInputField = m_objOtherPlayers.GetChild<AorInputField>("Top/InputField");
        m_btnSearch = m_objOtherPlayers.GetChild<AorButton>("Top/Btn_Search");
        m_btnSearch.onClick.AddListener(OnBtnSearchClick);



        m_strTags.Add(Lang.get("Monarch_Assign_Tag_1"));
        m_strTags.Add(Lang.get("Monarch_Assign_Tag_2"));
        var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MonarchAssignView);
        // Arguments are positional. 0 is the office sid as a boxed int. 1 is the List<string> of
        // excluded uids, which every row refresh calls Contains on. 2 is an optional callback.
        m_nOffcieSid = (int)args[0];
        m_strExceptSociatyMembers = args[1] as List<string>;
        m_CallBack = args[2] as YoukiaCore.CallBack;
        m_kPageTagManager = kObj.GetChild<PageTagManager>("TopPageTagPref");
        m_kPageTagManager.needInitCallBack = true;
        // OnTagChange is the tab handler: tab 0 shows sociaty members, and any other index shows
        // the search panel.
        m_kPageTagManager.InitData(m_strTags, OnTagChange, null, new Vector2(135, 0), 0, false, "Ui/TagIcon/TagIcon2_RGB");
    }
    private void OnTagChange(int index, GameObject nobj, GameObject oldobj)
    {
        if (index == 0)
        {
            ShowSociatyMembers();
        }
        else
        {
            ShowOtherPlayers();
        }
    }

    private void ShowSociatyMembers()
    {
        m_objOtherPlayers.SetActive(false);
        m_objSociatyMembers.SetActive(true);
        // 宗族玩家
        m_nSociatyMemberList = SociatySystemModel.Inst.MySociatyData.MemberList;
        m_kScrollList_1.StartUpdataDragInfo(m_nSociatyMemberList.Count, RefreshItem);
    }

    private void ShowOtherPlayers()
    {
        m_objOtherPlayers.SetActive(true);
        m_objSociatyMembers.SetActive(false);
    }

    void RefreshItem(Transform trans, int index)
    {
        // The scroll list reuses rows, so the item component is added only the first time a row
        // object is seen.
        var paiItem = trans.GetComponent<MonarchAssignView_Item>();
        if (paiItem == null)
        {
            paiItem = trans.gameObject.AddComponent<MonarchAssignView_Item>();
        }
        // Assign is enabled when the member's uid is not in the excluded list. The SetOfficial
        // method group binds to the SociatyMemberData overload through the callback's parameter
        // type.
        paiItem.RefreshSociatyMembers(m_nSociatyMemberList[index], !m_strExceptSociatyMembers.Contains(m_nSociatyMemberList[index].Uid),SetOfficial);
    }

    void RefreshOtherUsers(Transform trans, int index)
    {
        var paiItem = trans.GetComponent<MonarchAssignView_Item>();
        if (paiItem == null)
        {
            paiItem = trans.gameObject.AddComponent<MonarchAssignView_Item>();
        }
        paiItem.RefreshOtherUsers(m_nOtherUserList[index], !m_strExceptSociatyMembers.Contains(m_nOtherUserList[index].Uid), SetOfficial);
    }

    private void OnBtnSearchClick()
    {
        // An empty search box only shows a float tip, and no request is sent.
        if (string.IsNullOrEmpty(m_kInputField.text))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_7"), 0.5f, 0.0f, false);
            return;
        }
        MonarchModel.Instance.SendSearchUser(m_kInputField.text, (List<UserData> user) =>
        {
            // Each search result replaces the previous list. RefreshOtherUsers then indexes into
            // it using the new count.
            m_nOtherUserList.Clear();
            m_nOtherUserList.AddRange(user);
            m_kScrollList_2.StartUpdataDragInfo(m_nOtherUserList.Count, RefreshOtherUsers);
        });
    }

    // 设置权限
    void SetOfficial(SociatyMemberData data)
    {
        Log.Info("SetOfficial: uid:"+data.Uid+" name:"+data.name);
        // For a sociaty member, the sociaty name comes from the player's own sociaty and the icon
        // from IconSid. The UserData overload uses the user's UnionName and Style instead.
        MonarchModel.Instance.AssginOffice(m_nOffcieSid, data.Uid, data.name, SociatySystemModel.Inst.MySociatyData.Name, (int)data.IconSid, () =>
        {
            // The callback is optional; the view closes whether or not one was given.
            if (m_CallBack != null)
            {
                m_CallBack();
            }
            OnBtnCloseClick();
        });
    }

    void SetOfficial(UserData data)
    {
        Log.Info("SetOfficial: uid:" + data.Uid + "  name:" + data.Name);
        MonarchModel.Instance.AssginOffice(m_nOffcieSid, data.Uid, data.Name, data.UnionName, (int)data.Style, () =>
        {
            if (m_CallBack != null)
            {
                m_CallBack();
            }
            OnBtnCloseClick();
        });
    }

    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchAssignView);
    }
    #endregion
}
