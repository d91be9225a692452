/*
 * Shows the sociaty power ranking inside a parent view and lets the player search it by name.
 * Initialization takes the parent Transform from the window's first start argument, loads the
 * ranking into a MyScrollList via InitPanel, and wires up the search button. Both the initial load
 * and a successful search replace nowDataList and restart the list with the new count. RefreshItem
 * is the list's per-row callback. It binds each row to nowDataList[index] and, on click, opens
 * either a sociaty info window or a user info window.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.events;

public class SociatyRankWindow : MonoSwitch
{
    Transform m_parent;

    Transform _Panel;
    List<RankData> nowDataList;
    SociatySystemView m_SociatySystemView;
    AorInputField m_InputField;
    AorButton m_search;

    public override void OnAwake()
    {
        base.OnAwake();
        // On adapted screens, the background, close button and panel get a centred pivot through
        // CommonModel.
        if(CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(base.transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(base.transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(base.transform.Find("Panel").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();

        // StartArgs[0] is expected to be a Transform; the window is reparented under it.
        m_parent = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>().StartArgs[0] as Transform;

        transform.SetParent(m_parent);

        // Without both a parent and a grandparent, the SociatySystemView lookup below cannot run,
        // so the window closes itself instead.
        if (null == m_parent || null == m_parent.parent)
        {
            OnClickCloseBtn();
            return;
        }

        m_SociatySystemView = m_parent.parent.GetComponent<SociatySystemView>();
        var closeBtn = base.transform.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(OnClickCloseBtn);

        _Panel = transform.Find("Panel");
        m_InputField = _Panel.Find("search/InputField").GetComponent<AorInputField>();
        m_search = _Panel.Find("search/Btn").GetComponent<AorButton>();

        InitPanel(_Panel);
        m_search.onClick.RemoveAllListeners();
        m_search.onClick.AddListener(delegate {
            // Checks run in this order: spaces, special characters, empty, length. The first two
            // replace the input with cleaned text and stop, so the player has to press search
            // again.
            if (DenyWordModel.Instance.IsExistSpace(m_InputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"));
                m_InputField.text = DenyWordModel.Instance.ReplaceSpace(m_InputField.text);
                return;
            }

            if (DenyWordModel.Instance.HasSpecialCharcter(m_InputField.text))
            {
                m_InputField.text = DenyWordModel.Instance.ReplaceSpecialCharcter(m_InputField.text);
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"));
                return;
            }

            if (string.IsNullOrEmpty(m_InputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_2"));
                return;
            }

            // The limit counts UTF-8 bytes, not characters. 18 ASCII letters pass, but 7
            // three-byte characters (21 bytes) are rejected.
            var strL = Encoding.UTF8.GetBytes(m_InputField.text).Length;
            if (strL>18)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_3"));
                return;
            }

            GameNetBase.getNet<RankNet>().SearchSociatyRank(m_InputField.text, erlArray => {
                
                // The first element of the reply holds the matches. When it is empty, a not-found
                // message is shown and the current list is kept.
                ErlArray erlArray1 = erlArray.Value[0] as ErlArray;
                ErlArray erlArray2 = erlArray.Value[1] as ErlArray;

                if (erlArray1.Value.Length.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyRankWindow_1"));
                    return;    
                }

                // The whole reply is parsed, and the list restarts with the number of search
                // results.
                nowDataList = RankModel.Inst.ParseSociatySearchData(erlArray);
                MyScrollList _MyScrollList = _Panel.Find("ScrollList").GetComponent<MyScrollList>();
                _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyRankItem");
            });
        });
    }


    private void InitPanel(Transform panel)
    {
        MyScrollList _MyScrollList = panel.Find("ScrollList").GetComponent<MyScrollList>();
        // Requests the ArmyGroup ranking for all countries sorted by Power, passing 1 and 50 as
        // the range arguments; the result replaces nowDataList.
        RankModel.Inst.GetRankListData(RankType.ArmyGroup, RankCountryType.All, RankArmyGroupReferType.Power, 1, 50, delegate(List<RankData> _GetRankData)
        {
            nowDataList = _GetRankData;
            _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyRankItem");
        },false);
    }

    /// <summary>
    /// Called by MyScrollList for each row, with that row's index into nowDataList.
    /// </summary>
    private void RefreshItem(Transform t, int index)
    {
        SociatyRankItem _SociatyRankItem = t.GetComponent<SociatyRankItem>();
        _SociatyRankItem.InitView(nowDataList[index]);
        // A row may be refreshed more than once, so old click handlers are cleared before the new
        // one captures this index.
        _SociatyRankItem.GetComponent<AorUIEventListener>().onEventClick.RemoveAllListeners();
        _SociatyRankItem.GetComponent<AorUIEventListener>().onEventClick.AddListener(delegate {
            RankData data = nowDataList[index];
            // Clicking the player's own sociaty does nothing. A sociaty entry fetches and opens
            // that sociaty's info; any other entry fetches and opens the user's info.
            if (SociatySystemModel.Inst.MySociatyData.Uid == data.UID.ToString()) return;
            if (RankModel.Inst.IsSociatyType(data.Type))
            {
                GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(data.UID.ToString(), delegate (ErlArray erlArray) {
                    SociatyData _SociatyData = new SociatyData();
                    _SociatyData.ParseOtherData(erlArray);
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmyGroupInfoWindow, new object[] { _SociatyData });
                });
            }
            else
            {
                CommonModel.Inst.SendFindUserData(data.UID, delegate (UserData _data) {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, new object[] { _data });
                });
            }
        });
    }

    

    private void OnClickCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyRankWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
