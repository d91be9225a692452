/*
 * Fills one row of a list of pending join applications and wires its Agree, Refuse and Information
 * buttons. InitView must run before any click: it stores the applicant data and owning window,
 * finds the child Text and AorButton components by name, and fills in name, level, area name and
 * last-login text. Agree and Refuse both send CheckApply for the applicant's Uid (1 to accept, 0
 * to reject) and refresh the owning window from the reply callback; Agree also reloads the member
 * list on success.
 */
using UnityEngine;
using UnityEngine.UI;

using YoukiaUnity.App;
using YoukiaCore;

public class SociatyApplyItem : MonoSwitch
{
	Text m_name;
	Text m_level;
	Text m_location;
    Text m_lastLoginTime;
    AorButton m_BtnAgree;
	AorButton m_BtnRefuse;
    AorButton m_BtnInformation;

    public SociatyMemberData CurrentData;
	
    private SociatyInfoWindow m_SociatyInfoWindow;

	private Transform m_Transform;

	public override void OnAwake ()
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

        m_BtnAgree = m_Transform.Find("BtnAgree").GetComponent<AorButton>();
		m_BtnRefuse = m_Transform.Find("BtnRefuse").GetComponent<AorButton>();
        m_BtnInformation = m_Transform.Find("BtnInformation").GetComponent<AorButton>();
        // Listeners are cleared before adding so that calling InitView again on the same row
        // leaves one handler per button.
        m_BtnInformation.onClick.RemoveAllListeners();
        m_BtnInformation.onClick.AddListener(OnBtnInformation);

		m_name.text = CurrentData.name;
		m_level.text = "Lv." + CurrentData.Level.ToString();

		// Coordinates are truncated to int before the area lookup, e.g. (12.7, 3.2) becomes (12,
		// 3); when no area matches, the location text is an empty string.
		Vector2 uv =  CurrentData.Coord;
		string strLocation = "";
		MapAreaConfig mapAreaConfig  =  MapModel.Inst.GetAreaForUV((int)uv.x, (int)uv.y);
		if(mapAreaConfig != null)
			strLocation = mapAreaConfig.name;

		m_location.text = strLocation;

		m_lastLoginTime.text = CurrentData.GetLastLoginTime();

		m_BtnAgree.onClick.RemoveAllListeners();
		m_BtnAgree.onClick.AddListener(delegate()
		{
            // When IsCanSociaty returns true, the click ends here with no local change and no
            // request.
            if (CrossBattleModel.Inst.IsCanSociaty())
            {
                return;
            }
            
            // The application is removed from the local list before the capacity check, so with
            // MaxMemberCount 30 and 30 members the row is dropped locally, the message is shown
            // and no request is sent.
            SociatySystemModel.Inst.MySociatyData.RemoveApplyData(CurrentData);
            if (SociatySystemModel.Inst.MySociatyData.MemberList.Count >= SociatySystemModel.Inst.MySociatyData.MaxMemberCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyApplyItem_1"), 0.5f, 0, false);
                return;
            }

            GameNetBase.getNet<SociatySystemNet>().CheckApply(CurrentData.Uid, 1, (erlArray) =>
                {
                    // An empty reply array is treated as failure: the window is refreshed without
                    // reloading the member list.
                    if (erlArray.Value.Length.Equals(0))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyApplyItem_2"), 0.5f, 0, false);
                        m_SociatyInfoWindow.RefreshView(false);
                        return;
                    }

                    GameNetBase.getNet<SociatySystemNet>().GetMember(() =>
                        {
                            // memberCount is copied from MemberList.Count inside the GetMember
                            // callback, so it matches the list as it stands when that callback
                            // runs.
                            SociatySystemModel.Inst.MySociatyData.memberCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;
                            // Only the first entry with the applicant's Uid is removed from the
                            // recommended invitation list.
                            if(SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists(v=>(v.Uid.Equals(CurrentData.Uid))))
                            {
                                SociatyMemberData removeData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find(v => (v.Uid.Equals(CurrentData.Uid)));
                                SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(removeData);
                            }
                            m_SociatyInfoWindow.RefreshView(false);
                        });
                });
        });

		m_BtnRefuse.onClick.RemoveAllListeners();
		m_BtnRefuse.onClick.AddListener(delegate()
		{
			GameNetBase.getNet<SociatySystemNet>().CheckApply(CurrentData.Uid, 0, (erlArray)=>
				{
					// On rejection the local application is removed whatever the reply contains.
					SociatySystemModel.Inst.MySociatyData.RemoveApplyData(CurrentData);
					m_SociatyInfoWindow.RefreshView(false);
				});
		});
    }

	void OnJumpClick(string link)
    {
		// The link is passed to the chat model's handler and the guild info window is closed.
		ChatModel.Instance.OnClickSpecFuntion(link);
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoWindow);
	}

    private void OnBtnInformation()
    {
        // Uid is held as a string and converted to a long for the user lookup.
        var uid = GameUtils.Str2Long(CurrentData.Uid);
        CommonModel.Inst.SendFindUserDataAndShowView(uid);
    }
}
