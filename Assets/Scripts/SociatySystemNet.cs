//------------------交互逻辑开始------------------------
using System;
using System.Linq;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine;

/// <summary>
/// Client-side network layer for the sociaty feature. Request methods send ErlKVMessage paths
/// through the inherited Access method, and some write the parsed replies into SociatySystemModel,
/// SociatySupportModel or SociatyAllyModel. Broadcast handlers registered with GlobalNet.addEvent
/// apply server pushes to the same models and raise global events so views can refresh.
/// </summary>
public class SociatySystemNet : GameNetBase{
	/// <summary>
	/// Second-based timestamp from TimeKit.GetSecondTime of the last member fetch started through
	/// DelayGetMember. It starts at 0, so the first throttled call sends a request unless the clock
	/// reads within delayTime of zero.
	/// </summary>
	public int GetMemberLastTimer = 0;

    /// <summary>
    /// 军团模块网络广播
    /// </summary>
    public void RegistSociatyBroadcast(){
        // Each call below registers one GlobalNet push handler under a server event name.
        // ListeningSociatyNameChange is not among them, so it needs its own call to be registered.
        BroadcastApply();
        BroadcastCancelApply();
        BroadcastRefuseApply();
        BroadcastAgreeApply();
        BroadcastAgreeApplyExceptApplier();
        BroadcastAgreeInvitation();
        corps_request_enter ();
        BroadcastKickOut();
        BroadcastQuit();
        BroadcastInvited();
        BroadcastSetPosition();
        BroadcastTranslatePosition();
        BroadcastReplacePresident();
        BroadcastDismiss();
        BroadcastExpUpdate();
        BroadcastChangeFlag();
        BroadcastAbandonCity();
        BroadcastCancelAbandonCity();
        BroadcastSociatyTecUpdate();
        SociatyNoticeChange_Public_Listen ();
        SociatyNoticeChange_Private_Listen ();
        BroadcastSociatySupportChange ();
        BroadcastAskNewSociatySupport ();
        BroadcastInviteSociatyAlly ();
        BroadcastAgreeInviteSociatyAlly ();
        BroadcastDissolutionSociatyAlly ();
        BroadcastAddSociatyAllyMember ();
        BroadcastDeleteSociatyAllyMember ();
    }

    /// <summary>
    /// 申请列表更新广播
    /// </summary>
    public void BroadcastApply()
    {
        // Handles "corps_request". The payload is one applicant record parsed by ParseApplyData,
        // and it is stored only while the local player belongs to a sociaty.
        GlobalNet.addEvent("corps_request", delegate(ErlKVMessage _msg)
        {
            ErlKVMessage msg = _msg;
            ErlArray arr = msg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(msg);
            SociatyMemberData data = new SociatyMemberData();
            data.ParseApplyData(arr);
            if (SociatySystemModel.Inst.HasSociaty()) {
                // HasCheckApply is set to false for each pushed application, before the duplicate
                // check below.
                SociatySystemModel.Inst.HasCheckApply = false;
                // Applicants are matched by Uid, so a repeated push for the same applicant neither
                // adds a second row nor raises SociatyApplyUpdate again.
                if (!SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists(v => v.Uid.Equals(data.Uid))) {
                    SociatySystemModel.Inst.MySociatyData.AddApplyData(data);
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyApplyUpdate);
                }
            }
        });
    }

    /// <summary>
    /// 取消申请广播
    /// </summary>
    public void BroadcastCancelApply(){
        GlobalNet.addEvent ("corps_cancel_request", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload is a single value: the Uid of the role that withdrew its application.
			string roleUid = (msg.getValue ("msg") as ErlType).getValueString ();
			if (SociatySystemModel.Inst.HasSociaty ()) {
				// The entry is removed and SociatyApplyUpdate raised only when the Uid is in the
				// apply list; an unknown Uid changes nothing.
				if (SociatySystemModel.Inst.MySociatyData.GetApplyList ().Exists (v => v.Uid.Equals (roleUid))) {
					SociatyMemberData data = SociatySystemModel.Inst.MySociatyData.GetApplyList ().Find (v => v.Uid.Equals (roleUid));
					SociatySystemModel.Inst.MySociatyData.RemoveApplyData (data);
					YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyApplyUpdate);
				}
			}
		});
    }

    /// <summary>
    /// 拒绝申请的广播
    /// </summary>
    public void BroadcastRefuseApply(){
        GlobalNet.addEvent ("corps_refuse_request", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload is [sociatyUid, roleUid]. Index 0 is the refusing sociaty and index 1 is
			// the refused role.
			ErlArray values = (msg.getValue ("msg") as ErlArray);
			string sociatyUid = values.Value [0].getValueString ();
			string roleUid = values.Value [1].getValueString ();
			// This handler has no HasSociaty check. The refused role is removed from whichever of
			// the apply list and the recommended-invitation list holds it.
			if (SociatySystemModel.Inst.MySociatyData.GetApplyList ().Exists (v => v.Uid.Equals (roleUid))) {
				SociatyMemberData applyData = SociatySystemModel.Inst.MySociatyData.GetApplyList ().Find (v => v.Uid.Equals (roleUid));
				SociatySystemModel.Inst.MySociatyData.RemoveApplyData (applyData);
			}
			if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists (v => v.Uid.Equals (roleUid))) {
				SociatyMemberData recommenInvationData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find (v => v.Uid.Equals (roleUid));
				SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove (recommenInvationData);
			}
			// When the refused role is the local player, the refusing sociaty is dropped from both
			// SociatyRecommendList and RecommendUidList. SociatyInvitationUpdate is raised for
			// each matching entry.
			if (PlayerModel.Inst.Uid.Equals (roleUid)) {
				for (int i = 0; i < SociatySystemModel.Inst.SociatyRecommendList.Count; i++) {
					string tempUid = sociatyUid;
					if (SociatySystemModel.Inst.SociatyRecommendList [i].Uid.Equals (tempUid)) {
						SociatySystemModel.Inst.RecommendUidList.Remove (tempUid);
						SociatySystemModel.Inst.SociatyRecommendList.Remove (SociatySystemModel.Inst.SociatyRecommendList [i]);
						YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyInvitationUpdate);
					}
				}
			}
		});
    }

    /// <summary>
    /// 同意申请广播
    /// </summary>
    public void BroadcastAgreeApply(){
        GlobalNet.addEvent ("corps_agree_request", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload has the same [sociatyUid, cityList] shape that agreeApply reads.
			ErlArray arr = msg.getValue ("msg") as ErlArray;

			agreeApply (arr);
		});
    }

    /// <summary>
    /// Makes the local player a member after joining. It stores the sociaty Uid, sets up town data,
    /// loads fighting cities, empties recommendations, then requests the member list and the city
    /// info. Applay also calls it when the server admits the player at once.
    /// </summary>
    private void agreeApply(ErlArray erlArray)
    {
        //加入成功
        string uid = erlArray.Value [0].getValueString();
        SociatySystemModel.Inst.MySociatyData.Uid = uid;
        // InitMySociatyTown runs after the new Uid is stored and before the city loop, so the
        // fighting cities are added once the town data has been set up.
        SociatySystemModel.Inst.MySociatyData.InitMySociatyTown(true);
        ErlArray cityData =  erlArray.Value[1] as ErlArray;
        int cityId = 0, battlePower = 0;
        // Each element of cityData is a pair [cityId, battlePower]. For example, [[101, "5000"]]
        // adds city 101 with battle power 5000.
        for (int i=0;i<cityData.Value.Length;i++)
        {
            ErlArray arr = cityData.Value[i] as ErlArray;
            cityId = arr.Value[0].getValueString().Str2Int();
            battlePower= arr.Value[1].getValueString().Str2Int();
            SociatySystemModel.Inst.MySociatyData.AddFightingCityData(cityId, battlePower);
        }
        //清空公会推荐列表
        SociatySystemModel.Inst.SociatyRecommendList.Clear();
        SociatySystemModel.Inst.RecommendUidList.Clear();
        // The award state change, SociatyJoinSuccessfully and the queue refresh all wait for the
        // member list reply. If that request fails, its callback never runs and none of the three
        // happen.
        GetMember(delegate()
            {
                JoinSociatyAwardModel.Inst.UpdateState(TaskState.FinishButNotAward);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyJoinSuccessfully, PlayerModel.Inst.Uid);
                MonarchModel.Instance.RefreshQueueData(true);
            });
        // City info is requested with no callback, alongside the member request above.
        GetCity(null);

        // If the activity "active_spring_red_packet" is open, its details are fetched again once
        // the join has been applied.
        bool is_on = ActivityModel.Inst.IsActivityOpen("active_spring_red_packet", "");
        if (is_on)
        {
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_spring_red_packet", null, "");
        }
    }

    /// <summary>
    /// 批准入团广播
    /// </summary>
    public void BroadcastAgreeApplyExceptApplier(){
        // Handles "corps_agree_request_member". Index 0 of the payload is the role Uid of the
        // newly admitted member.
        GlobalNet.addEvent ("corps_agree_request_member", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			ErlArray arr = msg.getValue ("msg") as ErlArray;
			string _roleUid = arr.Value [0].getValueString ();
			// The member list is reloaded, and SociatyMemberUpdate is raised with the new member's
			// Uid when the reply arrives. The list cleanup below runs at once, before that reply.
			GetMember (delegate() {
				string rolename = SociatySystemModel.Inst.MySociatyData.GetMemberByUid (_roleUid).name;
				YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberUpdate, _roleUid);
			});
			// The admitted role is removed from the apply list and the recommended-invitation list
			// if it is present in either.
			if (SociatySystemModel.Inst.MySociatyData.GetApplyList ().Exists (v => v.Uid.Equals (_roleUid))) {
				SociatyMemberData removeData = SociatySystemModel.Inst.MySociatyData.GetApplyList ().Find (v => v.Uid.Equals (_roleUid));
				SociatySystemModel.Inst.MySociatyData.RemoveApplyData (removeData);
			}
			if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists (v => v.Uid.Equals (_roleUid))) {
				SociatyMemberData recommenInvationData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find (v => v.Uid.Equals (_roleUid));
				SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove (recommenInvationData);
			}
		});
    }

    /// <summary>
    /// 同意邀请广播
    /// </summary>
    public void BroadcastAgreeInvitation(){
        // "corps_agree_invite" and "corps_request_enter" (below) share SomeoneJoinSociaty, and
        // both carry the payload [sociatyUid, roleUid].
        GlobalNet.addEvent ("corps_agree_invite", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			ErlArray arr = msg.getValue ("msg") as ErlArray;
			SomeoneJoinSociaty (arr);
		});
    }

    /// <summary>
    /// 主动入团的广播
    /// </summary>
    public void corps_request_enter(){
        GlobalNet.addEvent ("corps_request_enter", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			ErlArray arr = msg.getValue ("msg") as ErlArray;
			SomeoneJoinSociaty (arr);
		});
    }

    /// <summary>
    /// Handles a role joining a sociaty. The member list is reloaded only when that sociaty is the
    /// local player's, while the role is removed from the local apply and invitation lists in every
    /// case.
    /// </summary>
    private void SomeoneJoinSociaty(ErlArray erlArray)
    {
        string sociatyUid = erlArray.Value [0].getValueString();
        string Uid = erlArray.Value [1].getValueString();
        // HasSociaty covers a player with no sociaty, and the Uid comparison skips joins into
        // other sociaties.
        if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Uid.Equals(sociatyUid)) {
            GetMember(delegate() {
                string rolename = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(Uid).name;
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, Uid);
            });
        }
        if (SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists(v => v.Uid.Equals(Uid))) {
            SociatyMemberData removeData = SociatySystemModel.Inst.MySociatyData.GetApplyList().Find(v => v.Uid.Equals(Uid));
            SociatySystemModel.Inst.MySociatyData.RemoveApplyData(removeData);
        }
        if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists(v => v.Uid.Equals(Uid))) {
            SociatyMemberData recommenInvationData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find(v => v.Uid.Equals(Uid));
            SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(recommenInvationData);
        }
    }

    /// <summary>
    /// 被踢出的广播
    /// </summary>
    public void BroadcastKickOut(){
        GlobalNet.addEvent ("corps_kickout", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload is the kicked role's Uid. The member entry is looked up before the
			// HasSociaty check.
			string roleUid = (msg.getValue ("msg") as ErlType).getValueString ();
			SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid (roleUid);
			string rolename = member.name;
			if (SociatySystemModel.Inst.HasSociaty ()) {
				// SociatyMemberKickOut is raised before the roster changes, so listeners still
				// find the kicked member in MemberList.
				YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberKickOut, roleUid);
				// If the local player is kicked, Quit(false) clears the sociaty state; if someone
				// else is kicked, only that entry is removed. Both branches then raise
				// SociatyMemberUpdate with the kicked Uid.
				if (PlayerModel.Inst.Uid.Equals (roleUid)) {
					SociatySystemModel.Inst.MySociatyData.Quit (false);
					YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberUpdate, roleUid);
				} else {
					SociatySystemModel.Inst.MySociatyData.MemberList.Remove (member);
					YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberUpdate, roleUid);
				}
			}
		});
    }

    /// <summary>
    /// 退出军团的广播
    /// </summary>
    public void BroadcastQuit(){
        GlobalNet.addEvent ("corps_quit", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload is the leaving role's Uid. The entry is removed from MemberList
			// directly, with no server reload and no HasSociaty check.
			string roleUid = (msg.getValue ("msg") as ErlType).getValueString ();
			SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid (roleUid);
			string rolename = member.name;
			SociatySystemModel.Inst.MySociatyData.MemberList.Remove (member);
			YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberUpdate, roleUid);
		});
    }

    /// <summary>
    /// 被邀请加入公会的广播
    /// </summary>
    public void BroadcastInvited(){
        GlobalNet.addEvent ("corps_invite", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
            // Payload fields are read in this order: Uid, name, level, icon. index is advanced
            // after each read, so reordering these lines changes which field receives which value.
            ErlArray arr = msg.getValue ("msg") as ErlArray;
            SociatyData data = new SociatyData();
            int index = 0;
            data.Uid = arr.Value[index++].getValueString();
            data.Name = arr.Value[index++].getValueString();
            data.Level = arr.Value[index++].getValueString().Str2Int();
            data.Icon = arr.Value[index++].getValueString().Str2Int();
            // An invitation from a sociaty Uid already in the list is not added again, but
            // SociatyInvitationUpdate is raised either way.
            if (!SociatySystemModel.Inst.GetSociatyInvitationList().Exists(v => v.Uid.Equals(data.Uid)))
            {
                SociatySystemModel.Inst.AddInvitationData(data);
            }
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyInvitationUpdate);
		});
    }

    /// <summary>
    /// 修改职务的广播
    /// </summary>
    public void BroadcastSetPosition(){
        GlobalNet.addEvent ("corps_set_position", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			ErlArray arr = msg.getValue ("msg") as ErlArray;
			// The payload is [roleUid, position]. The integer is cast straight to
			// SociatyPositionType, so the enum values must match the server's numbering.
			string roleUid = arr.Value [0].getValueString ();
			SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid (roleUid);
			int pos = arr.Value [1].getValueString ().Str2Int ();
			string rolename = member.name;
			member.Position = (SociatyPositionType)pos;
			bool isMine = false;
			if (PlayerModel.Inst.Uid.Equals(roleUid)) {
				isMine = true;
			}
			// This SociatyMemberUpdate carries a bool saying whether the local player's own
			// position changed. Other raises of the same event carry a role Uid string, so
			// listeners must handle both payload types.
			YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberUpdate, isMine);
		});
    }

    /// <summary>
    /// 转让军团的广播
    /// </summary>
    public void BroadcastTranslatePosition(){
        GlobalNet.addEvent ("corps_trans_position", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			ErlArray arr = msg.getValue ("msg") as ErlArray;
			// The payload is [newOwnerUid, position], and the position is applied by cast just as
			// in BroadcastSetPosition.
			string roleUid = arr.Value [0].getValueString ();
			SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid (roleUid);
			int pos = arr.Value [1].getValueString ().Str2Int ();
			string rolename = member.name;
			// The current President is demoted to Normal before the new owner's position is set,
			// and masterName takes the new owner's name. MemberList is not re-sorted here, unlike
			// in BroadcastReplacePresident.
			SociatySystemModel.Inst.MySociatyData.President.Position = SociatyPositionType.Normal;
			member.Position = (SociatyPositionType)pos;
			SociatySystemModel.Inst.MySociatyData.masterName = rolename;
			bool isMine = false;
			if (PlayerModel.Inst.Uid.Equals(roleUid)) {
				isMine = true;
			}
			YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberUpdate, isMine);
		});
    }

    /// <summary>
    /// 替位军团的广播
    /// </summary>
    public void BroadcastReplacePresident(){
        GlobalNet.addEvent ("corps_replace_owner", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			ErlArray arr = msg.getValue ("msg") as ErlArray;
			// The old President is demoted first. The role at index 0 then becomes President
			// directly, without a position value from the payload.
			SociatySystemModel.Inst.MySociatyData.President.Position = SociatyPositionType.Normal;
			string roleUid = arr.Value [0].getValueString ();
			SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid (roleUid);
			string rolename = member.name;
			member.Position = SociatyPositionType.President;
			SociatySystemModel.Inst.MySociatyData.masterName = rolename;
			bool isMine = false;
			if (PlayerModel.Inst.Uid.Equals(roleUid)) {
				isMine = true;
			}
			// This uses the same ordering as GetMember: Position ascending, then onLine, Level and
			// Contribution descending. For example, two online Normal members at levels 30 and 25
			// end up with the level-30 member first.
			SociatySystemModel.Inst.MySociatyData.MemberList = SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy (v => v.Position)
			.ThenByDescending (v => v.onLine).ThenByDescending (v => v.Level).ThenByDescending (v => v.Contribution).ToList ();
			YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyMemberUpdate, isMine);
		});
    }

    /// <summary>
    /// 解散军团的广播
    /// </summary>
    public void BroadcastDismiss(){
        GlobalNet.addEvent ("corps_dissolve", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload is the Uid of the dissolved sociaty, which may or may not be the local
			// player's.
			string sociatyUid = (msg.getValue ("msg") as ErlType).getValueString ();
			// Quit(true) runs only when the player's own sociaty is dissolved. The cleanup below
			// runs for any sociaty, so it disappears from the recommendation, invitation and
			// recommended-Uid lists.
			if (SociatySystemModel.Inst.HasSociaty () && SociatySystemModel.Inst.MySociatyData.Uid.Equals (sociatyUid)) {
				SociatySystemModel.Inst.MySociatyData.Quit (true);
			}
			if (SociatySystemModel.Inst.SociatyRecommendList.Exists (v => v.Uid.Equals (sociatyUid))) {
				SociatyData data = SociatySystemModel.Inst.SociatyRecommendList.Find (v => v.Uid.Equals (sociatyUid));
				SociatySystemModel.Inst.SociatyRecommendList.Remove (data);
			}
			if (SociatySystemModel.Inst.GetSociatyInvitationList ().Exists (v => v.Uid.Equals (sociatyUid))) {
				SociatyData removeData = SociatySystemModel.Inst.GetSociatyInvitationList ().Find (v => v.Uid.Equals (sociatyUid));
				SociatySystemModel.Inst.RemoveInvitationData (removeData);
			}
			if (SociatySystemModel.Inst.RecommendUidList.Contains (sociatyUid)) {
				SociatySystemModel.Inst.RecommendUidList.Remove (sociatyUid);
			}
			// SociatyDismiss is raised for every dissolution with that sociaty's Uid, so listeners
			// must compare the Uid themselves.
			YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyDismiss, sociatyUid);
		});
    }

    /// <summary>
    /// 经验更改广播
    /// </summary>
    public void BroadcastExpUpdate(){
        GlobalNet.addEvent ("corps_exp", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload is the total experience, and it overwrites Exp rather than being added
			// to it.
			int exp = (msg.getValue ("msg") as ErlType).getValueString ().Str2Int ();
			if (SociatySystemModel.Inst.HasSociaty ()) {
				SociatySystemModel.Inst.MySociatyData.Exp = exp;
				YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyExpUpdate);
			}
		});
    }

    /// <summary>
    /// 修改军旗的广播
    /// </summary>
    public void BroadcastChangeFlag(){
        GlobalNet.addEvent ("corps_change_banner", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			// The payload is the new banner id, stored as Icon. The handler reuses
			// SociatyExpUpdate, so views refreshed on experience changes also pick up the banner.
			int flag = (msg.getValue ("msg") as ErlType).getValueString ().Str2Int ();
			if (SociatySystemModel.Inst.HasSociaty ()) {
				SociatySystemModel.Inst.MySociatyData.Icon = flag;
				YKApplication.Instance.GlobalEvent.DispatchEvent (eName.SociatyExpUpdate);
			}
		});
    }

    /// <summary>
    /// 禁地弃城的广播
    /// </summary>
    public void BroadcastAbandonCity(){
        GlobalNet.addEvent ("corps_abandon_town", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			if (SociatySystemModel.Inst.HasSociaty ()) {
				// The payload is [sociatyUid, citySid, countryFlag].
				ErlArray val = msg.getValue("msg") as ErlArray;
				string sUid = val.Value[0].getValueString();
				long sCityId = val.Value[1].getValueString().Str2Long();
                int countryFlag = val.Value[2].getValueString().Str2Int();
                // The map entry for the city is reset to PlayerCountry.None with an empty owner
                // for every abandonment pushed while the player has a sociaty, even when another
                // sociaty is the one giving it up.
                MapTownModel.Inst.OnCityChange(sCityId, PlayerCountry.None, 0, "", countryFlag, null);
				// The city is removed from m_OccupatedCitySidList only when the abandoning sociaty
				// is the player's and the city is in that list. In that case RemainGiveUpCityCount
				// drops by one and SociatyAbandonCity is raised with the sid.
				if (SociatySystemModel.Inst.MySociatyData.Uid.Equals(sUid) && 
				    SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists(v=>v.config.id.Equals(sCityId))) {
					SociatyCityData data = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Find(v=>v.config.id.Equals(sCityId));
					SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Remove(data);
					//军团剩余放弃数量
					SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount --;
					YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyAbandonCity, sCityId);
				}
			}
		});
    }

    /// <summary>
    /// 新城池放弃的计时广播
    /// </summary>
    public void BroadcastCancelAbandonCity(){
        GlobalNet.addEvent ("corps_abandoning_town", delegate(ErlKVMessage _msg) {
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			if (SociatySystemModel.Inst.HasSociaty ()) {
				// The payload is [type, citySid], plus hour and minute at indices 2 and 3 when a
				// timer starts.
				ErlArray val = msg.getValue("msg") as ErlArray;
				//1开始 2取消
				int type = val.Value[0].getValueString().Str2Int();
				//广播的sid
				long sCityId = val.Value[1].getValueString().Str2Long();
				// Type 1 starts the abandon timer with the pushed hour and minute, and type 2
				// cancels it. Both are skipped unless the city is in m_OccupatedCitySidList, and
				// any other type is only logged.
				if (type == 1)
				{
					int sHour = val.Value[2].getValueString().Str2Int();
					int sMin = val.Value[3].getValueString().Str2Int();
					if (SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists(v=>v.config.id.Equals(sCityId)))
					{
						SociatySystemModel.Inst.MySociatyData.AbandonCity(sCityId, sHour, sMin);
					}
				}
				else if (type == 2)
				{
					if (SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists(v=>v.config.id.Equals(sCityId)))
					{
						SociatySystemModel.Inst.MySociatyData.CancelAbandonCity(sCityId);
					}
				}
				else
				{
					Log.Error("BroadcastCancelAbandonCity, BroadCast Type Error: type is " + type);
				}
			}
		});
    }

    /// <summary>
    /// 军团科技更新的广播
    /// </summary>
    public void BroadcastSociatyTecUpdate(){
        GlobalNet.addEvent ("corps_skill_up", delegate(ErlKVMessage _msg) {			
			ErlKVMessage msg = _msg;
			GameUtils.PrintCmdInfo (msg);
			if (SociatySystemModel.Inst.HasSociaty()) {
				// The payload is [techSid, level]. UpdateTecData receives the level as sent, not
				// an increment.
				ErlArray val = msg.getValue("msg") as ErlArray;
				long tecSid = val.Value[0].getValueString().Str2Long();
				int tecLv = val.Value[1].getValueString().Str2Int();
				SociatySystemModel.Inst.MySociatyData.UpdateTecData(tecSid, tecLv);
			}
		});
    }

    /// <summary>
    /// 协助有变化
    /// </summary>
    public void BroadcastSociatySupportChange ()
    {
        // Parsing of "complete_help" pushes is handed to SociatySupportModel, and only while the
        // player has a sociaty. "request_help" below follows the same pattern.
        GlobalNet.addEvent ("complete_help", delegate(ErlKVMessage _msg) {			
			ErlKVMessage msg = _msg;
            ErlArray val = msg.getValue ("msg") as ErlArray;
			GameUtils.PrintCmdInfo (msg);
			if (SociatySystemModel.Inst.HasSociaty()) {
				SociatySupportModel.Inst.ParseListenSupportDataChange(val);
			}
		});
    }

    /// <summary>
    /// 新的建筑求助
    /// </summary>
    public void BroadcastAskNewSociatySupport ()
    {
        GlobalNet.addEvent ("request_help", delegate(ErlKVMessage _msg) {			
			ErlKVMessage msg = _msg;
            ErlArray val = msg.getValue ("msg") as ErlArray;
			GameUtils.PrintCmdInfo (msg);
			if (SociatySystemModel.Inst.HasSociaty()) {
				SociatySupportModel.Inst.ParseListenAskNewSupportData(val);
			}
		});
    }

    /// <summary>
    /// 获得军团基础信息数据
    /// </summary>
    /// <param name="callback"></param>
    public void GetSociatyBase(CallBack callback)
    {
        Log.Info("请求军团基础信息");
        // The reply is parsed into MySociatyData by ParseBaseData before the callback. On a non-ok
        // state the callback is never called; the request methods below follow the same pattern,
        // except SociatyDonateItem and AgreeSociatyAllyInvite, which take an error callback.
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_base");
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			ErlArray val = msg.getValue("msg") as ErlArray;
            SociatySystemModel.Inst.MySociatyData.ParseBaseData(val);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// Requests data on another sociaty by its Uid and hands the raw reply array to the callback.
    /// No model state is changed.
    /// </summary>
    public void GetSociatyOther(string uid, CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_other");
        message.addValue("uid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
            ErlArray val = msg.getValue("msg") as ErlArray;
			if(callback != null)
			{
                callback(val);
			}
		}, SendType.block);
    }

    /// <summary>
    /// Sends the Uid under the key "cuid" and passes the raw reply array on without caching it.
    /// </summary>
    public void GetRecommend(string uid, CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_recommends");
        message.addValue("cuid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
                callback(msg.getValue("msg") as ErlArray);
			}
		}, SendType.block);
    }

    /// <summary>
    /// Fetches the local player's received invitations as a raw array; parsing is left to the
    /// caller.
    /// </summary>
    public void GetInitation(CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_role_invite_list");
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
                callback(msg.getValue("msg") as ErlArray);
			}
		}, SendType.block);
    }

    /// <summary>
    /// The callback is typed CallBack&lt;object&gt; but receives the reply's ErlArray, so callers
    /// have to cast it back.
    /// </summary>
    public void CheckInvite(string uid, int type, CallBack<object> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/check_invite");
        message.addValue("cuid", new ErlString(uid));
        message.addValue("type", new ErlInt(type));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback(msg.getValue("msg") as ErlArray);
			}
		}, SendType.block);
    }

    /// <summary>
    /// 申请加入军团
    /// Uid:军团的Uid
    /// </summary>
    /// <param name="uid">Uid.</param>
    public void Applay(string uid, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/request");
        message.addValue("cuid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			ErlArray values = msg.getValue("msg") as ErlArray;
			// A first field of "1" means the server admitted the player at once. values[1] is then
			// the [sociatyUid, cityList] array that agreeApply reads. The callback runs whether or
			// not the join was immediate.
			if (values.Value[0].getValueString().Equals("1")) {
				//加入军团成功
				ErlArray cityData =  values.Value[1] as ErlArray;
				agreeApply(cityData);

			}
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 取消军团申请
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="callback"></param>
    public void CancelApplay(string uid, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/cancel_request");
        message.addValue("cuid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 根据名字搜索军团
    /// 当名字为空的时候全搜索
    /// </summary>
    /// <param name="name">军团名字</param>
    /// <param name="callback"></param>
    public void Search(string name, CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/search_by_name");
        // The name is sent exactly as given. An empty name searches all sociaties, as the summary
        // says.
        message.addValue("name", new ErlString(name));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
                callback(msg.getValue("msg") as ErlArray);
			}
		}, SendType.block);
    }

    /// <summary>
    /// 创建军团
    /// </summary>
    /// <param name="name"></param>
    /// <param name="banner"></param>
    /// <param name="callback"></param>
    public void Create(string name, int banner, CallBack<string> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/create");
        message.addValue("name", new ErlString(name));
        message.addValue("banner", new ErlInt(banner));

        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}

            ErlKVMessage msg = obj as ErlKVMessage;

            GameUtils.PrintCmdInfo (msg);
			// The reply is the new sociaty's Uid, which is handed to the callback. No model state
			// is set here.
			string uid = (msg.getValue("msg") as ErlType).getValueString();
			if(callback != null)
			{
				callback(uid);
			}
		}, SendType.block);
    }

    /// <summary>
    /// 更换军旗
    /// </summary>
    /// <param name="banner"></param>
    /// <param name="callback"></param>
    public void ChangeFlag(int banner, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/change_banner");
        message.addValue("banner", new ErlInt(banner));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 退出军团
    /// </summary>
    /// <param name="callback"></param>
    public void Quit(CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/quit");
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// Throttles member reloads. Within delayTime seconds of the last start, in either direction,
    /// the callback runs at once on the cached MemberList. Example: with the last fetch at 1000 and
    /// the default 15, a call at 1010 gives |1000 - 1010| = 10 &lt; 15, so no request is sent; a
    /// call at 1016 gives 16 and starts a fetch.
    /// </summary>
    public void DelayGetMember(CallBack callback, int delayTime = 15){
        if (Mathf.Abs(GetMemberLastTimer - TimeKit.GetSecondTime()) < delayTime) {
            callback ();
            return;
        }
        // The timestamp is updated before the request is sent. A failed fetch therefore still
        // blocks new requests for delayTime seconds, and its callback is never called because
        // GetMember returns early on a non-ok state.
        GetMemberLastTimer = TimeKit.GetSecondTime();
        GetMember (callback);
    }

    /// <summary>
    /// 获取军团成员列表
    /// </summary>
    /// <param name="callback"></param>
    public void GetMember(CallBack callback)
    {
        Log.Info("请求军团成员信息");
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_corps_member");
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			ErlArray val = msg.getValue("msg") as ErlArray;
			// MemberList is emptied and refilled from the reply, with each element parsed by
			// ParseData. It is then replaced by a sorted new list from ToList, so code holding the
			// old list object sees the unsorted entries.
			SociatySystemModel.Inst.MySociatyData.MemberList.Clear();
			for(int i = 0; i < val.Value.Length; i++)
			{
				SociatyMemberData member = new SociatyMemberData();
				member.ParseData(val.Value[i] as ErlArray);
				SociatySystemModel.Inst.MySociatyData.MemberList.Add(member);
			}
			//根据排序条件，职位，在线，等级，贡献
			SociatySystemModel.Inst.MySociatyData.MemberList = SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Position)
			.ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();

			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 获取军团申请列表
    /// </summary>
    /// <param name="callback"></param>
    public void GetApply(CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_corps_requests");
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			ErlArray val = msg.getValue("msg") as ErlArray;
			// Fetching applications sets m_bShowRedPoint to false. The stored applicants are then
			// replaced by the reply, which is passed in a single AddApplyList call.
			SociatySystemModel.Inst.m_bShowRedPoint = false;
			SociatySystemModel.Inst.MySociatyData.ClearApplyData();
			List<SociatyMemberData> list = new List<SociatyMemberData>();
			for(int i = 0; i < val.Value.Length; i++)
			{
				SociatyMemberData member = new SociatyMemberData();
				member.ParseApplyData(val.Value[i] as ErlArray);
				list.Add(member);
			}
			SociatySystemModel.Inst.MySociatyData.AddApplyList(list);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 检查军团申请状态
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="type"></param>
    /// <param name="callback"></param>
    public void CheckApply(string uid, int type, CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/check_request");
        // The Uid is sent as one string under the key "ruids", and the raw reply array is returned
        // through the callback.
        message.addValue("ruids", new ErlString(uid));
        message.addValue("type", new ErlInt(type));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			ErlArray val = msg.getValue("msg") as ErlArray;
			if(callback != null)
			{
				callback(val);
			}
		}, SendType.block);
    }

    /// <summary>
    /// 转让军团
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="callback"></param>
    public void TranPosition(string uid, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/trans_position");
        // This method changes no local state. Positions are updated by BroadcastTranslatePosition
        // when the push arrives.
        message.addValue("ruid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 任命职位
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="pos"></param>
    /// <param name="callback"></param>
    public void SetPosition(string uid, int pos, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/set_position");
        message.addValue("ruid", new ErlString(uid));
        // pos is sent as an integer. BroadcastSetPosition casts the same kind of integer back to
        // SociatyPositionType.
        message.addValue("pos", new ErlInt(pos));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 踢出公会
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="callback"></param>
    public void KickOut(string uid, CallBack callback)
    {
        // Nothing local changes here. The member is removed from MemberList in BroadcastKickOut.
        ErlKVMessage message = new ErlKVMessage("/game/corps/kickout");
        message.addValue("ruid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 或搜索得到一个可邀请的用户
    /// </summary>
    /// <param name="name"></param>
    /// <param name="callback"></param>
    public void GetRecomendInvitation(string name, CallBack< ErlArray > callback)
    {
        // RecomendInvitationList is replaced by the reply, with entries parsed by ParseApplyData
        // like applicants. The raw array is also passed to the callback.
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_invite_role_list");
        message.addValue("name", new ErlString(name));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			ErlArray val = msg.getValue("msg") as ErlArray;
            SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Clear();
			for(int i = 0; i < val.Value.Length; i++)
			{
				SociatyMemberData _child =  new SociatyMemberData();
				_child.ParseApplyData(val.Value[i] as ErlArray);
                SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Add(_child);
			}
			if(callback != null)
			{
				callback(val);
			}
		}, SendType.block);
    }

    /// <summary>
    /// 邀请加入公会
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="callback"></param>
    public void Invite(string uid, CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/invite");
        // The role Uid is sent under "ruids", and the reply array is handed back unparsed.
        message.addValue("ruids", new ErlString(uid));
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray val = msg.getValue("msg") as ErlArray;
			if(callback != null)
			{
                callback(val);
			}
		}, SendType.block);
    }


    /// <summary>
    /// 获得公会日志
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="callback"></param>
    public void SociatyLog(SociatyLogType type, CallBack callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_log");
        // Maps the log type to the server id: Annoucement 1, Task 2, Donate 3, City 4, Other 5.
        // Any other value keeps the default of 1. The enum value itself goes to UpdateSociatyLog
        // so the reply is stored under the matching log.
        int typeId = 1;
        if (type == SociatyLogType.Annoucement)
            typeId = 1;
        else if (type == SociatyLogType.City)
            typeId = 4;
        else if (type == SociatyLogType.Task)
            typeId = 2;
        else if (type == SociatyLogType.Donate)
            typeId = 3;
        else if (type == SociatyLogType.Other)
            typeId = 5;
        msg.addValue("type", new ErlInt(typeId));
        Access(msg, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage ekv = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(ekv);
			ErlArray val = ekv.getValue("msg") as ErlArray;
            SociatySystemModel.Inst.MySociatyData.UpdateSociatyLog(type, val);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }


    /// <summary>
    /// 设置公会公告
    /// </summary>
    /// <param name="type">0:内部通讯 1:军团简介</param>
    /// <param name="content">内容</param>
    /// <param name="callback"></param>
    public void SetNotice(int type, string content,CallBack callback)
    {
        // The text is sent under the key "context". The stored notice texts are set by the notice
        // push listeners, not here.
        ErlKVMessage message = new ErlKVMessage("/game/corps/set_notice");
        message.addValue("type", new ErlInt(type));
        message.addValue("context", new ErlString(content));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 弹劾团长替位
    /// </summary>
    /// <param name="Uid"></param>
    /// <param name="callback"></param>
    public void ReplacePresident(string Uid,CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/replace_owner");
        // Local positions are not changed here. BroadcastReplacePresident applies the new
        // president from the push.
        message.addValue("ruid", new ErlString(Uid));
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 获取军团科技列表
    /// </summary>
    /// <param name="callback"></param>
    [Obsolete]
    public void TecGetSkill(CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_skill");
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
                callback(msg.getValue("msg") as ErlArray);
			}
		}, SendType.block);
    }

    /// <summary>
    /// 加点军团科技
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="type"></param>
    /// <param name="callback"></param>
    [Obsolete]
    public void TecUpSkill(int sid, int type, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/skill_up");
        message.addValue("sid", new ErlInt(sid));
        message.addValue("type", new ErlInt(type));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// This method is empty, so its callback is never called.
    /// </summary>
    [Obsolete]
    public void GetDuplicateInfo(CallBack callback)
    {
    }

    /// <summary>
    /// 请求军团禁地信息
    /// </summary>
    /// <param name="callback"></param>
    public void GetCity(CallBack callback)
    {
        // ClearAbandonCity runs before the reply's entries are applied. Each entry is [sid, hour,
        // minute] and is passed to AbandonCity.
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_corps_town");
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			ErlArray val = msg.getValue("msg") as ErlArray;
			SociatySystemModel.Inst.MySociatyData.ClearAbandonCity();
			for(int i = 0; i < val.Value.Length; i++)
			{
				ErlArray _data = val.Value[i] as ErlArray;
				int sid = _data.Value[0].getValueString().Str2Int();
				int hour = _data.Value[1].getValueString().Str2Int();
				int min = _data.Value[2].getValueString().Str2Int();
				SociatySystemModel.Inst.MySociatyData.AbandonCity(sid, hour, min);
			}
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 弃守城池
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="callback"></param>
    public void AbandonCity(int sid, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/abandon_town");
        // The town sid is sent under "town_sid", and this method changes no local state. Abandon
        // timers are set by the "corps_abandoning_town" handler.
        message.addValue("town_sid", new ErlInt(sid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 取消弃守城池
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="callback"></param>
    public void CancelAbandonCity(int sid, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/cancel_abandon_town");
        message.addValue("town_sid", new ErlInt(sid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
		{
			if(state != ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage msg = obj as ErlKVMessage;
			GameUtils.PrintCmdInfo(msg);
			if(callback != null)
			{
				callback();
			}
		}, SendType.block);
    }

    /// <summary>
    /// 禁地弃城增援
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="sociatyUid"></param>
    public void AbandonTownAssist (int sid, string sociatyUid)
	{
		// Sends the town sid and a sociaty Uid under the key "corps_sid". There is no callback;
		// the reply is only logged with the label "AbandonTownAssist".
		ErlKVMessage message = new ErlKVMessage("/game/corps/abandon_town_assist");
		message.addValue("town_sid", new ErlInt(sid));
		message.addValue("corps_sid", new ErlString(sociatyUid));
		Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
	    {
	        if(state != ReceiveFunState.ok)
	        {
	            return;
	        }
	        ErlKVMessage msg = obj as ErlKVMessage;
	        GameUtils.PrintCmdInfo(msg, "AbandonTownAssist");

	    }, SendType.block);
	}

    /// <summary>
    /// Requests the join conditions of the sociaty with the given Uid and returns them as a raw
    /// array.
    /// </summary>
    public void GetCondition(string uid, CallBack<ErlArray> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_condition");
        message.addValue("cuid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            if (callback != null)
            {
                callback(arr);
            }
        }, SendType.block);
    } 

    /// <summary>
    /// Parameters map to keys as follows: joinCondition to "ef", applyCondition to "rf",
    /// lordMansionLv to "clv", lordLv to "rlv". The reply array is read, but the callback receives
    /// nothing.
    /// </summary>
    public void SetCondition(int joinCondition, int applyCondition, int lordMansionLv, int lordLv, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/set_condition");
        message.addValue("ef", new ErlInt(joinCondition));
        message.addValue("rf", new ErlInt(applyCondition));
        message.addValue("clv", new ErlInt(lordMansionLv));
        message.addValue("rlv", new ErlInt(lordLv));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            if (callback != null)
            {
                callback();
            }
        }, SendType.block); 
    }
    
    /// <summary>
    /// 请求首次加入军团奖励
    /// </summary>
    public void GetFirstJoinSociatyAward (CallBack<object> callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/award_first_enter_corps");
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state)
               {
                   if (state != ReceiveFunState.ok)
                   {
                       return;
                   }
                   ErlKVMessage msg = obj as ErlKVMessage;
                   GameUtils.PrintCmdInfo(msg);
                   ErlArray arr = (msg.getValue("msg") as ErlArray);
                   // The reply is parsed into awards and the award window is shown before the
                   // callback receives the raw array.
                   List<AwardData> awardList = PlayerModel.Inst.ParseAward(arr, 2);
                   GetAwardManager.Instance.ShowGetAwardWindow(awardList);
                   if (callback != null)
                   {
                       callback(arr);
                   }

               }, SendType.block);
    }

    ///公会告示监听===========
    public void SociatyNoticeChange_Public_Listen ()
    {
        // The payload is [serverTime, noticeText]. The text goes into publicNotice before the time
        // is passed to SetSociatyNoticeChangeTime_Public.
        GlobalNet.addEvent("corps_public_notice_time", delegate(ErlKVMessage msg) {
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue ("msg") as ErlArray);
            long serverTime = GameUtils.Str2Long(arr.Value [0].getValueString());
            string notice = arr.Value[1].getValueString();
            SociatySystemModel.Inst.MySociatyData.publicNotice = notice;
            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public(serverTime);
        });
    }

    public void SociatyNoticeChange_Private_Listen ()
    {
        // Uses the same layout as the public listener, but writes privateNotice and calls
        // SetSociatyNoticeChangeTime_Private.
        GlobalNet.addEvent("corps_private_notice_time", delegate(ErlKVMessage msg) {
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue ("msg") as ErlArray);
            long serverTime = GameUtils.Str2Long(arr.Value [0].getValueString());
            string notice = arr.Value [1].getValueString();
            SociatySystemModel.Inst.MySociatyData.privateNotice = notice;
            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Private(serverTime);
        });
    }

    /// <summary>
    /// 军团援助建筑
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <param name="_CallBack"></param>
    public void AskSociatyHelp (int _BuildingSID, CallBack _CallBack)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/request_help");
        // The building sid is sent under "bsid". Help requests reach SociatySupportModel only
        // through the "request_help" push handler.
        message.addValue("bsid", new ErlInt(_BuildingSID));
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state) {
                   if (state != ReceiveFunState.ok)
                   {
                       return;
                   }
                   ErlKVMessage msg = obj as ErlKVMessage;
                   GameUtils.PrintCmdInfo(msg);
                   if (_CallBack != null)
                   {
                       _CallBack();
                   }
               }, SendType.block);
    }

    /// <summary>
    /// 获得军团援助信息
    /// </summary>
    /// <param name="_CallBack"></param>
    public void GetSociatyHelpInfo (CallBack _CallBack)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_help");
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state) {
                   if (state != ReceiveFunState.ok)
                   {
                       return;
                   }
                   ErlKVMessage msg = obj as ErlKVMessage;
                   GameUtils.PrintCmdInfo(msg);
                   // The full reply array goes to SociatySupportModel.InitServerData before the
                   // callback runs.
                   SociatySupportModel.Inst.InitServerData(msg.getValue("msg") as ErlArray);
                   if (_CallBack != null)
                   {
                       _CallBack();
                   }
               }, SendType.block);
    }

    /// <summary>
    /// 加速协助的接口
    /// </summary>
    /// <param name="_AllSpeedIDs"></param>
    /// <param name="_CallBack"></param>
    public void SetOherSociatyHelp (string _AllSpeedIDs, CallBack _CallBack)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/help_other");
        // All ids are sent as one string under "id". The reply is neither logged nor parsed; only
        // the callback runs, on success.
        message.addValue("id", new ErlString(_AllSpeedIDs));
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state) {
                   if (state != ReceiveFunState.ok)
                   {
                       return;
                   }
                   if (_CallBack != null)
                   {
                       _CallBack();
                   }
               }, SendType.block);
    }

    /// <summary>
    /// 公会贡献接口
    /// </summary>
    /// <param name="type">1 钻石；2 金币</param>
    /// <param name="number">捐多少（达到不能再捐的值，只能加1）</param>
    /// <param name="callBack">上一次捐了几次，历史等级，当前等级，等级大于0</param>
    public void SociatyContribution (int type, int number, CallBack<object> callBack)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/donate");
        message.addValue("type", new ErlInt(type));
        message.addValue("number", new ErlInt(number));
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state) {
            if(state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            // The reply array goes to the callback unparsed, as the parameter summary above
            // describes.
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            if (callBack != null)
            {
                callBack(arr);
            }
        }, SendType.block);
    }

    /// <summary>
    /// 公会捐赠获得接口
    /// </summary>
    public void SociatyGetDonationInfo (string uid, CallBack<object> callBack)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_corps_gift_info");
        // Requests gift info for a role Uid and returns the raw reply array without storing it.
        message.addValue("role_uid", new ErlString(uid));
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state) {
            if(state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            if (callBack != null)
            {
                callBack(arr);
            }
        }, SendType.block);
    }

    /// <summary>
    /// 公会捐赠道具
    /// </summary>
    /// <param name="uid">捐赠UID</param>
    /// <param name="items">道具ID串 xid1&num1,xid2&num2</param>
    /// <param name="callBack">正常回调</param>
    /// <param name="ex">异常回调，比如捐出道具不存在等</param>
    public void SociatyDonateItem (string uid, string items, CallBack callBack, CallBack ex)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/corps_gift");
        message.addValue("role_uid", new ErlString(uid));
        message.addValue("props", new ErlString(items));
        // On any non-ok state, ex runs instead of callBack.
        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state) {
            if(state != ReceiveFunState.ok)
            {
                if(ex != null)
                {
                    ex();
                }
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (callBack != null)
            {
                callBack();
            }
        }, SendType.block);
    }

    public void GetPositionAward(CallBack<ErlArray> callback)
    {
        // Takes no parameters and returns the raw reply array.
        ErlKVMessage message = new ErlKVMessage("/game/corps/position_award");

        Access(message,
               delegate(Connect conn, object obj, ReceiveFunState state) {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            if (callback != null)
            {
                callback(arr);
            }
        }, SendType.block);
    }

    /// <summary>
    /// 军团玩家查看信息
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="callback"></param>
    public void GetMemberInfoView(string uid, CallBack<ErlArray> callback)
    {
        // The role Uid is sent under "ruid", and the raw reply array is returned for the caller to
        // parse.
        ErlKVMessage message = new ErlKVMessage("/game/corps/get_corps_show");
        message.addValue("ruid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            if (callback != null)
            {
                callback(arr);
            }
        }, SendType.block);
    }

    public void GetSociatyAllyData (CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/ally_get_corps_info");
        // The reply is parsed by SociatyAllyModel.InitAllyData before the callback. This reply is
        // not logged.
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            SociatyAllyModel.Instance.InitAllyData(arr);
            if (callback != null)
            {
                callback();
            }
        }, SendType.block);
    }

    public void RelieveSociatyAlly (string uid, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/ally_delete");
        message.addValue("corps_uid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            // After a successful dissolve, the alliance state becomes Time and the countdown
            // starts at the current second. The ally data, invitations and ally member list are
            // then cleared, mirroring the "ally_delete" push handler.
            SociatyAllyModel.Instance.AllyState = SociatyAllyModel.EAllyState.Time;
            SociatyAllyModel.Instance.AllyTimeCountDown = TimeKit.GetSecondTime();
            SociatyAllyModel.Instance.AllyData = null;
            SociatyAllyModel.Instance.AllyInviteList.Clear();
            SociatyAllyModel.Instance.AllySociatyMemberList.Clear();
            if (callback != null)
            {
                callback();
            }
        }, SendType.block);
    }

    public void GetSociatyAllyInvite (string uid, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/ally_get_request");
        message.addValue("cuid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            // InitInviteList receives the whole reply array before the callback.
            SociatyAllyModel.Instance.InitInviteList(arr);
            if (callback != null)
            {
                callback();
            }
        }, SendType.block);
    }

    public void SeedSociatyAllyInvite (string uid, CallBack callback)
    {
        // Sends an alliance request to the sociaty Uid under "corps_uid". The reply array is read
        // but not used.
        ErlKVMessage message = new ErlKVMessage("/game/corps/ally_request");
        message.addValue("corps_uid", new ErlString(uid));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray arr = (msg.getValue("msg") as ErlArray);

            if (callback != null)
            {
                callback();
            }
        }, SendType.block);
    }

    // ally_reply  0 拒绝 1 同意
    public void AgreeSociatyAllyInvite (string ally_uid,int reply, CallBack callback, CallBack errorCallBack = null)
    {
        // reply is sent as given, with 0 meaning refuse and 1 meaning agree per the comment above.
        // On a non-ok state, errorCallBack runs instead of callback.
        ErlKVMessage message = new ErlKVMessage("/game/corps/ally_reply");
        message.addValue("corps_uid", new ErlString(ally_uid));
        message.addValue("reply", new ErlInt(reply));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                if (errorCallBack != null)
                {
                    errorCallBack();
                }
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            if (callback != null)
            {
                callback();
            }
        }, SendType.block);
    }

    public void AllySearchSociaty (string name, CallBack callback)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/ally_search_by_name");
        message.addValue("name", new ErlString(name));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            ErlArray arr = (msg.getValue("msg") as ErlArray);

            // SearchDataList is cleared first. An empty result therefore leaves it empty, shows
            // the floating text for the Lang key "SociatyRankWindow_1", and returns without
            // calling the callback.
            SociatyAllyModel.Instance.SearchDataList.Clear();
            if(arr.Value.Length == 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyRankWindow_1"), 0.5f, 0, false);
                return;
            }
            for (int i = 0; i < arr.Value.Length; i++)
            {
                // Each entry is [uid, name, level, power, presidentName, state]. int.Parse and
                // long.Parse throw FormatException if a numeric field holds non-numeric text.
                ErlArray data = arr.Value[i] as ErlArray;
                SociatySearchData sdata =  new SociatySearchData();
                sdata.Uid = data.Value[0].getValueString();
                sdata.SociatyName = data.Value[1].getValueString();
                sdata.SociatyLevel = int.Parse(data.Value[2].getValueString());
                sdata.SociatyPower = int.Parse(data.Value[3].getValueString());
                sdata.SociatyPresidentName = data.Value[4].getValueString();
                sdata.State = long.Parse(data.Value[5].getValueString()) == 1L ? 1L : long.Parse(data.Value[5].getValueString());
                SociatyAllyModel.Instance.SearchDataList.Add(sdata);
            }

            if (callback != null)
            {
                callback();
            }
        }, SendType.block);
    }

    public void BroadcastInviteSociatyAlly ()
    {
        GlobalNet.addEvent("ally_request", delegate(ErlKVMessage _msg) {
            ErlKVMessage msg = _msg;
            ErlArray arr = (msg.getValue ("msg") as ErlArray);
            GameUtils.PrintCmdInfo (msg);

            // The payload is [uid, name, level, power]. It is appended to AllyInviteList with no
            // duplicate check, unlike the corps_invite handler, and SociatyAllyInvite is raised
            // through Main.Inst.GlobalEvent.
            SociatyInviteData sdata = new SociatyInviteData();
            sdata.Uid = arr.Value[0].getValueString();
            sdata.SociatyName = arr.Value[1].getValueString();
            sdata.SociatyLevel = int.Parse(arr.Value[2].getValueString());
            sdata.SociatyPower = int.Parse(arr.Value[3].getValueString());
            SociatyAllyModel.Instance.AllyInviteList.Add(sdata);
            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
        });
    }

    public void BroadcastAgreeInviteSociatyAlly ()
    {
        GlobalNet.addEvent("ally_reply", delegate(ErlKVMessage _msg) {
            ErlKVMessage msg = _msg;
            ErlArray arr = (msg.getValue ("msg") as ErlArray);
            GameUtils.PrintCmdInfo (msg);
            // The pushed array uses the same parser as GetSociatyAllyData, and SociatyAllyAgree is
            // raised afterwards.
            SociatyAllyModel.Instance.InitAllyData(arr);
            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyAgree);

        });
    }

    public void BroadcastDissolutionSociatyAlly ()
    {
        GlobalNet.addEvent("ally_delete", delegate(ErlKVMessage _msg) {
            ErlKVMessage msg = _msg;
            ErlArray arr = (msg.getValue ("msg") as ErlArray);
            // Only a president enters the Time state. Other members, and a player without a
            // sociaty, go to No. The countdown start and the clearing below run in both cases.
            if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President ) {
                SociatyAllyModel.Instance.AllyState = SociatyAllyModel.EAllyState.Time;
            }else{
                SociatyAllyModel.Instance.AllyState = SociatyAllyModel.EAllyState.No;
            }
             

            SociatyAllyModel.Instance.AllyTimeCountDown = TimeKit.GetSecondTime();
            SociatyAllyModel.Instance.AllyData = null;
            SociatyAllyModel.Instance.AllyInviteList.Clear();
            SociatyAllyModel.Instance.AllySociatyMemberList.Clear();
            GameUtils.PrintCmdInfo (msg);
        });
    }

    public void BroadcastAddSociatyAllyMember ()
    {
        GlobalNet.addEvent("ally_add_member", delegate(ErlKVMessage _msg) {
            ErlKVMessage msg = _msg;
            ErlArray arr = (msg.getValue ("msg") as ErlArray);
            // Each array element is one role Uid, passed to ChangeAllyMember with true. The delete
            // handler below passes false instead.
            for (int i = 0; i < arr.Value.Length; i++) {
                string role_uid = arr.Value[i].getValueString();
                SociatyAllyModel.Instance.ChangeAllyMember(role_uid,true);
            }
            GameUtils.PrintCmdInfo (msg);
        });
    }

    public void BroadcastDeleteSociatyAllyMember ()
    {
        GlobalNet.addEvent("ally_delete_member", delegate(ErlKVMessage _msg) {
            ErlKVMessage msg = _msg;
            ErlArray arr = (msg.getValue ("msg") as ErlArray);
            for (int i = 0; i < arr.Value.Length; i++) {
                string role_uid = arr.Value[i].getValueString();
                SociatyAllyModel.Instance.ChangeAllyMember(role_uid,false);
            }
            GameUtils.PrintCmdInfo (msg);
        });
    }

    /// <summary>
    /// 获取军团每日捐献次数
    /// </summary>
    /// <param name="_CallBack"></param>
    public void GetSocDonateAllTimes (CallBack<object> _CallBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_donate_num");
        Access(msg,
               delegate(Connect conn, object obj, ReceiveFunState state) {
                   if (state != ReceiveFunState.ok)
                   {
                       return;
                   }
                   ErlKVMessage ekv = obj as ErlKVMessage;
                   GameUtils.PrintCmdInfo(ekv);
                   SociatySystemModel.Inst.PraseCurrDonateNum(ekv.getValue("msg") as ErlArray);
                   if (_CallBack != null)
                   {
                       // The callback receives null, so the counts must be read from
                       // SociatySystemModel after PraseCurrDonateNum has stored them.
                       _CallBack(null);
                   }
               }, SendType.block);
    }

    /// <summary>
    /// 修改军团名称
    /// </summary>
    /// <param name="newName"></param>
    /// <param name="_CallBack"></param>
    public void ChangeSociatyName (string newName, CallBack _CallBack)
    {
        ErlKVMessage message = new ErlKVMessage("/game/corps/change_name");
        // The local name is not changed in this callback. ListeningSociatyNameChange applies it
        // from the "corps_change_name" push.
        message.addValue("name", new ErlString(newName));
        Access(message, delegate(Connect conn, object obj, ReceiveFunState state)
        {
            if (state != ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg);
            if (_CallBack != null)
            {
                _CallBack();
            }
        }, SendType.block);
    }

    /// <summary>
    /// 军团名称监听
    /// </summary>
    public void ListeningSociatyNameChange ()
    {
        GlobalNet.addEvent("corps_change_name", delegate(ErlKVMessage msg) {
            GameUtils.PrintCmdInfo(msg);
            ErlArray arr = (msg.getValue("msg") as ErlArray);
            // The payload is [sociatyUid, newName]. The name goes to the sociaty, town and map
            // models in turn, then OnSociatyNameChange is raised with both values.
            string uid = arr.Value[0].getValueString();
            string newName = arr.Value[1].getValueString();
            SociatySystemModel.Inst.OnMineSociatyNameChange(uid, newName);
            MapTownModel.Inst.OnSociatyNameChange(uid, newName);
            MapModel.Inst.OnSociatyNameChange(uid, newName);
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyNameChange, uid, newName);
        });
    }

}
//------------------交互逻辑结束------------------------
