/*
 * Renders one recommended sociaty in the join window, with an apply/cancel button and an info
 * button. InitView fills in the flag, name, level and member count from a SociatyData. It then
 * picks the apply button's behaviour: cancel when SociatySystemModel reports a pending application
 * to this sociaty, apply otherwise. Each successful request updates
 * SociatySystemModel.RecommendUidList and asks the JoinSociatyWindow to refresh its list.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;

public class SociatyRecommendItem : MonoSwitch
{
    private Text m_name;
    private Text m_level;
    private Text m_memberCount;
    private AorButton m_BtnApply;

    private AorButton m_BtnNotice;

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

        Transform _rankRoot = m_Transform.Find("rankRoot");

        m_name = m_Transform.Find("name").GetComponent<Text>();
        m_level = m_Transform.Find("level").GetComponent<Text>();
        m_memberCount = m_Transform.Find("memberCount").GetComponent<Text>();
        m_BtnApply = m_Transform.Find("BtnApply").GetComponent<AorButton>();
        m_BtnNotice = m_Transform.Find("BtnNotice").GetComponent<AorButton>();

        SociatyData.SetFlag(m_Transform.Find("iconRoot"), CurrentData.Icon);

        m_name.text = CurrentData.Name;
        m_level.text = "Lv."+CurrentData.Level;
        // Shows the label followed by current/max members, for example 12/30.
        m_memberCount.text = Lang.get("SociatyRecommendItem_1")+CurrentData.memberCount+"/"+CurrentData.MaxMemberCount;
        m_BtnApply.onClick.RemoveAllListeners();
        // The label and handler depend on whether an application is already pending, which is why
        // the listeners were cleared just above.
        if(SociatySystemModel.Inst.HasAppliedSociaty(CurrentData.Uid)){
            m_BtnApply.transform.Find("Text").GetComponent<Text>().text = Lang.get("Common_Cancel");

            m_BtnApply.onClick.AddListener(delegate
            {
                // Both apply and cancel are blocked during the join cooldown. With QuitTime 1000,
                // JoinCDTime 3600 and now 4000, 3000 <= 3600, so the request is refused.
                if ((TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime) <= SociatySystemModel.Inst.MySociatyData.JoinCDTime)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_1"));
                    return;
                }

                GameNetBase.getNet<SociatySystemNet>().CancelApplay(CurrentData.Uid, delegate
                {
                    SociatySystemModel.Inst.RecommendUidList.Remove(CurrentData.Uid);
                    m_JoinSociatyWindow.RefreshListPanel();
                });
            });
        }else{
            m_BtnApply.transform.Find("Text").GetComponent<Text>().text = Lang.get("Guild_name12");
            m_BtnApply.onClick.AddListener(delegate
            {
                if ((TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime) <= SociatySystemModel.Inst.MySociatyData.JoinCDTime)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_1"));
                    return;
                }

                // Level requirements apply only when the sociaty sets HasApplyLimit. The lord
                // level is checked first, then the LordMansion building level, and each failure
                // message includes the required value.
                if (CurrentData.HasApplyLimit)
                {
                    if (CurrentData.NeedLordLevel > PlayerModel.Inst.Lv)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_8", CurrentData.NeedLordLevel));
                        return;
                    }
                    if (CurrentData.NeedLordMansionLevel > BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_9", CurrentData.NeedLordMansionLevel));
                        return;
                    }
                }

                GameNetBase.getNet<SociatySystemNet>().Applay(CurrentData.Uid, delegate
                {
                    // The applied Uid is recorded locally before the list is refreshed; cancelling
                    // removes it the same way.
                    SociatySystemModel.Inst.RecommendUidList.Add(CurrentData.Uid);
                    m_JoinSociatyWindow.RefreshListPanel();
                });
            });
        }
        m_BtnNotice.onClick.RemoveAllListeners();
        m_BtnNotice.onClick.AddListener(delegate
        {
            // Fetches the sociaty's details from the server and opens them in ArmyGroupInfoWindow.
            GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(CurrentData.Uid, delegate (ErlArray erlArray) {
                SociatyData _SociatyData = new SociatyData();
                _SociatyData.ParseOtherData(erlArray);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmyGroupInfoWindow, new object[] { _SociatyData });
            });
        });
    }
}
