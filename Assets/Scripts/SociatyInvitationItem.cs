/*
 * Renders one pending invitation to join a group and wires its accept and refuse buttons to server
 * calls. InitView must run before the item is used: it finds the child Text and button components
 * by path, fills them from the given SociatyData, and keeps the owning JoinSociatyWindow so the
 * callbacks can close or refresh it. Accepting runs a chain of nested network calls, each started
 * only inside the previous one's callback: a local rejoin-cooldown check, a fresh member-count
 * fetch, the acceptance itself, then reloads of base and city data. Refusing sends the rejection
 * and drops the invitation from the shared model.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;

public class SociatyInvitationItem : MonoSwitch
{
    private Text m_name;
    private Text m_level;
    private Text m_content;
    private AorButton m_BtnAgree;
    private AorButton m_BtnRefuse;
    public SociatyData CurrentData;
    private JoinSociatyWindow m_JoinSociatyWindow;
    private Transform m_Transform;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    public void InitView(SociatyData data, JoinSociatyWindow joinSociatyWindow)
    {
        CurrentData = data;
        m_JoinSociatyWindow = joinSociatyWindow;

        m_Transform = transform;

        m_name = m_Transform.Find("name").GetComponent<Text>();
        m_level = m_Transform.Find("level").GetComponent<Text>();
        m_content = m_Transform.Find("content").GetComponent<Text>();
        m_BtnAgree = m_Transform.Find("BtnAgree").GetComponent<AorButton>();
        m_BtnRefuse = m_Transform.Find("BtnRefuse").GetComponent<AorButton>();

        SociatyData.SetFlag(m_Transform.Find("iconRoot"), data.Icon);
        m_name.text = CurrentData.Name;
        m_level.text = Lang.get("BattleReportView_3") + ColorTools.HandlerTextAddColor(Color.green, CurrentData.Level.ToString());
        m_content.text = Lang.get("SociatyInvitationItem_1");
        // Clearing first means a second InitView on the same item leaves one handler, so a click
        // cannot run the accept chain twice.
        m_BtnAgree.onClick.RemoveAllListeners();
        m_BtnAgree.onClick.AddListener(() =>
        {
            // Time since leaving the last group is compared with the cooldown, both read from the
            // model in the same units; e.g. QuitTime 1000, JoinCDTime 3600, now 2000 gives 1000 <=
            // 3600, so joining is blocked.
            if (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime <= SociatySystemModel.Inst.MySociatyData.JoinCDTime)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_1"), 0.5f, 0.0f);
                return;
            }
            GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(CurrentData.Uid, (ErlArray erlArray) =>
                {
                    SociatyData otherData = new SociatyData();
                    otherData.ParseOtherData(erlArray);
                    // Capacity is checked against data fetched from the server for this group now,
                    // not against the invitation's own copy.
                    if (otherData.memberCount >= otherData.MaxMemberCount)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInvitationItem_2"), 0.5f, 0.0f);
                        return;
                    }
                    // The second argument is 1 here and 0 in the refuse handler.
                    GameNetBase.getNet<SociatySystemNet>().CheckInvite(CurrentData.Uid, 1, delegate(object msg)
                    {
                        // The joined group's id is written to the model before the town and city
                        // data are rebuilt.
                        SociatySystemModel.Inst.MySociatyData.Uid = CurrentData.Uid;
                        SociatySystemModel.Inst.MySociatyData.InitMySociatyTown(true);
                        int id = 0;
                        int value = 0;
                        ErlArray tmpArray = (msg as ErlArray);
                        // Each reply entry is a two-element array of city id and value, both read
                        // as strings and converted to ints.
                        for (int i = 0; i < tmpArray.Value.Length; i++)
                        {
                            ErlArray cityarr = tmpArray.Value[i] as ErlArray;
                            id = GameUtils.Str2Int(cityarr.Value[0].getValueString());
                            value = GameUtils.Str2Int(cityarr.Value[1].getValueString());
                            SociatySystemModel.Inst.MySociatyData.AddFightingCityData(id, value);
                        }

                        // Base data, then city data, are fetched in sequence; the window closes
                        // and invitations are cleared only after both have returned.
                        GameNetBase.getNet<SociatySystemNet>().GetSociatyBase(() =>
                            {

                                GameNetBase.getNet<SociatySystemNet>().GetCity(() =>
                                    {
                                        JoinSociatyAwardModel.Inst.UpdateState(TaskState.FinishButNotAward);
                                        m_JoinSociatyWindow.OnClickCloseBtn();
                                        SociatySystemModel.Inst.SociatyButton();
                                        SociatySystemModel.Inst.ClearInvitationData();
                                        GameNetBase.getNet<SociatySystemNet>().GetSociatyAllyData(delegate
                                          {

                                          });
                                    });
                            });
                    });
                });
        });

        m_BtnRefuse.onClick.RemoveAllListeners();
        m_BtnRefuse.onClick.AddListener(() =>
            {
                GameNetBase.getNet<SociatySystemNet>().CheckInvite(CurrentData.Uid, 0, (object msg) =>
                {
                    // The invitation is removed from the model before the window refreshes, so the
                    // rebuilt list no longer shows it.
                    SociatySystemModel.Inst.RemoveInvitationData(CurrentData);
                    m_JoinSociatyWindow.RefreshListPanel();
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_22"), 0.5f, 0.0f);
                });
            });
    }


}
