/*
 * Renders one recommended player in the sociaty invite list and sends the invitation. InitView
 * fills in name, level, map area and last login from a SociatyMemberData and binds the invite
 * button. InviteBtn first checks local membership, then fetches the player's current data from the
 * server before inviting. When the invite succeeds, or the player is already a member, the entry
 * is removed from RecomendInvitationList and the owning SociatyInfoWindow refreshes.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;

public class SociatyRecommendInvitationItem : MonoSwitch
{
    private Text m_name;
    private Text m_level;
    private Text m_location;
    private Text m_lastLoginTime;
    private AorButton m_BtnInvite;

    public SociatyMemberData CurrentData;
    private SociatyInfoWindow m_SociatyInfoWindow;
    private Transform m_Transform;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    public void InitView(SociatyMemberData data, SociatyInfoWindow window)
    {
        CurrentData = data;
        m_Transform = transform;

        m_SociatyInfoWindow = window;
        m_name = m_Transform.Find("name").GetComponent<Text>();
        m_level = m_Transform.Find("level").GetComponent<Text>();
        m_location = m_Transform.Find("location").GetComponent<Text>();
        m_lastLoginTime = m_Transform.Find("lastLoginTime").GetComponent<Text>();
        m_BtnInvite = m_Transform.Find("BtnInvite").GetComponent<AorButton>();
        m_name.text = CurrentData.name;
        m_level.text = "Lv."+CurrentData.Level.ToString();

        // The location is the map area containing the coordinate, truncated to ints. If no area
        // matches, the text stays empty.
        Vector2 coord = CurrentData.Coord;
        string pos = "";
        MapAreaConfig config = MapModel.Inst.GetAreaForUV((int)coord.x, (int)coord.y);
        if(null!=config){
            pos = config.name;
        }
        m_location.text = pos;
        m_lastLoginTime.text = CurrentData.GetLastLoginTime();

        GameUtils.JustAddOneButtonEvent(m_BtnInvite, InviteBtn);
    }

    private void InviteBtn()
    {

        if (CrossBattleModel.Inst.IsCanSociaty())
        {
            return;
        }
        // A player already in MemberList is dropped from the recommend list without contacting the
        // server.
        if (SociatySystemModel.Inst.MySociatyData.MemberList.Exists(v => v.Uid.Equals(CurrentData.Uid)))
        {
            PopViewManager.Instance.ShowFloatView(CurrentData.name + Lang.get("SociatyRecommendInvitationItem_1"));
            SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(CurrentData);
            m_SociatyInfoWindow.RefreshView(false);
            return;
        }

        CommonModel.Inst.SendFindUserData(GameUtils.Str2Long(CurrentData.Uid), delegate (UserData userData)
        {
            // Invites only when the fetched player has no UnionName. A full sociaty (memberCount
            // at MaxMemberCount) blocks the invite with its own message, and a player with a
            // UnionName gets a message naming them.
            if (string.IsNullOrEmpty(userData.UnionName))
            {
                if (SociatySystemModel.Inst.MySociatyData.memberCount >= SociatySystemModel.Inst.MySociatyData.MaxMemberCount)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_14"));
                    return;
                }
                GameNetBase.getNet<SociatySystemNet>().Invite(CurrentData.Uid, delegate (ErlArray erlArray) {
                    SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(CurrentData);
                    m_SociatyInfoWindow.RefreshView(false);
                });
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(CurrentData.name + Lang.get("SociatyRecommendInvitationItem_2"));
            }
        });

    }

    /// <summary>
    /// 跳转成员的地址
    /// </summary>
    /// <param name="link"></param>
    private void OnJumpClick(string link)
    {
        // Forwards the link to ChatModel's handler and closes SociatyInfoWindow.
        ChatModel.Instance.OnClickSpecFuntion(link);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoWindow);
    }
}
