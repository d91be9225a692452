/*
 * Renders one row of the sociaty member list and wires up its buttons. InitView must run before
 * any click. It caches child components by path, fills the texts from a SociatyMemberData, and
 * binds the action buttons under BtnRoot according to the local player's position: President,
 * Vice_President or any other. Whether the action row is expanded is stored in the data's
 * ShowSetPositionRoot flag, so BtnSetPosition toggles that flag and InitView restores the row from
 * it. Server actions go through SociatySystemNet. Their success callbacks update the shared
 * SociatySystemModel data and either ask the owning SociatyInfoWindow to refresh or raise a global
 * event.
 */
using Logic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.events;

public class SociatyMemberItem : MonoSwitch
{
    private Text m_position;
    private Text m_name;
    private Text m_level;
    private Text m_contribution;
    private Text m_location;
	private Text m_lastLoginTime;

    private AorButton m_BtnSetPosition;
    private AorButton m_BtnInformation;
    private AorButton m_BtnInformation1;

    private AorButton m_PosBtn;
    /// <summary>
    /// 跳转成员的地址
    /// </summary>
    /// <param name="link"></param>
    private void OnJumpClick(string link)
    {
        // Hands the link to ChatModel.OnClickSpecFuntion, then closes SociatyInfoWindow; the
        // PosBtn handler passes the location text here.
        ChatModel.Instance.OnClickSpecFuntion(link);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoWindow);
    }
    public SociatyMemberData CurrentData {get;private set;}
    private SociatyInfoWindow m_SociatyInfoWindow;
    private Transform m_Transform;
    private Transform m_parent;
    /// <summary>
    /// Extra grid height added for each row whose action row is expanded; CaculateGridSizeDelta
    /// uses it.
    /// </summary>
    readonly float m_offset = 57f;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    public Transform m_BtnRoot;

    private int m_index;
    private List<SociatyMemberData> m_dataList;
    private GridLayoutGroup m_grid;
    /// <summary>
    /// May be called again on the same item, so every button has its listeners removed before new
    /// ones are added; otherwise handlers from earlier calls would pile up. index and dataList are
    /// this row's position and the whole list it belongs to.
    /// </summary>
    public void InitView(SociatyMemberData data, SociatyInfoWindow window,int index, List<SociatyMemberData> dataList)
    {
        CurrentData = data;
        m_Transform = transform;
        m_parent = m_Transform.parent;
        m_index = index;
        m_dataList = dataList;
        m_grid = m_Transform.parent.GetComponent<GridLayoutGroup>();
        m_SociatyInfoWindow = window;
        m_position = m_Transform.Find("position").GetComponent<Text>();
        m_name = m_Transform.Find("name").GetComponent<Text>();
        m_level = m_Transform.Find("level").GetComponent<Text>();
        m_contribution = m_Transform.Find("contribution").GetComponent<Text>();
        m_location = m_Transform.Find("PosBtn/Text").GetComponent<Text>();
        m_lastLoginTime = m_Transform.Find("lastLoginTime").GetComponent<Text>();

        m_BtnSetPosition = m_Transform.Find("BtnSetPosition").GetComponent<AorButton>();
        m_BtnInformation = m_Transform.Find("BtnInformation").GetComponent<AorButton>();
        m_BtnInformation1 = m_Transform.Find("BtnInformation1").GetComponent<AorButton>();
        m_BtnInformation.onClick.RemoveAllListeners();
        m_BtnInformation.onClick.AddListener(OnBtninformation);
        m_BtnInformation1.onClick.RemoveAllListeners();
        m_BtnInformation1.onClick.AddListener(OnBtninformation);
        // Resets the arrow to unrotated; SetBtnUpDown below sets the final rotation from the data.
        m_BtnSetPosition.transform.localRotation = Quaternion.Euler(0, 0, 0);
        m_position.text = CurrentData.GetPositionName();
        m_name.text = CurrentData.name;
        m_level.text = "Lv."+CurrentData.Level;
        m_contribution.text = CurrentData.Contribution.ToString();
        m_location.text = CurrentData.LocationName;
        m_lastLoginTime.text = CurrentData.GetLastLoginTime();

        m_PosBtn = m_Transform.Find("PosBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_PosBtn,()=>{OnJumpClick(m_location.text);});

        m_BtnSetPosition.onClick.RemoveAllListeners();
        // The expand toggle is hidden when CurrentData is SociatySystemModel.Inst.MySelf, i.e. on
        // the local player's own row.
        m_BtnSetPosition.gameObject.SetActive(SociatySystemModel.Inst.MySelf!=CurrentData);
        m_BtnRoot = m_Transform.Find("BtnRoot");
        // Restores the expanded or collapsed state stored on the data, so a redrawn row keeps it.
        SetBtnUpDown(CurrentData.ShowSetPositionRoot);
        m_BtnRoot.gameObject.SetActive(CurrentData.ShowSetPositionRoot);
        m_BtnSetPosition.onClick.AddListener(BtnSetPosition);
        // Action buttons are looked up by child name: 0 transfers presidency, 1 appoints or
        // removes a vice president, 2 kicks, 3 opens chat and 4 opens donation.
        AorButton _BtnTranPosition = m_BtnRoot.Find("0").GetComponent<AorButton>();
        AorButton _BtnPresident = m_BtnRoot.Find("1").GetComponent<AorButton>();
        AorButton _BtnKick = m_BtnRoot.Find("2").GetComponent<AorButton>();
        AorButton _BtnChat = m_BtnRoot.Find("3").GetComponent<AorButton>();
        AorButton _BtnDonate = m_BtnRoot.Find("4").GetComponent<AorButton>();
        _BtnTranPosition.onClick.RemoveAllListeners();
        _BtnPresident.onClick.RemoveAllListeners();
        _BtnKick.onClick.RemoveAllListeners();
        _BtnChat.onClick.RemoveAllListeners();
        _BtnDonate.onClick.RemoveAllListeners();
        // Only a president gets working transfer, promote/demote and kick buttons.
        if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
        {
            // Each guarded action returns without doing anything while
            // CrossBattleModel.Inst.IsCanSociaty() is true.
            _BtnTranPosition.onClick.AddListener(delegate {

                if (CrossBattleModel.Inst.IsCanSociaty())
                {
                    return;
                }
                PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyMemberItem_7"), "", "", delegate (object[] args) {
                    // On success the local model is patched to match the server: the player drops
                    // to Normal, the target becomes President, and masterName is updated before
                    // the window refreshes.
                    GameNetBase.getNet<SociatySystemNet>().TranPosition(CurrentData.Uid, delegate {
                        SociatySystemModel.Inst.MySelf.Position = SociatyPositionType.Normal;
                        CurrentData.Position = SociatyPositionType.President;
                        SociatySystemModel.Inst.MySociatyData.masterName = CurrentData.name;
                        m_SociatyInfoWindow.RefreshView(true);
                    });
                }, null);
            });
            Text _BtnPresidentText = _BtnPresident.transform.Find("Text").GetComponent<Text>();
            // The same button demotes an existing vice president to Normal and promotes anyone
            // else to Vice_President; its label is switched to match.
            if (CurrentData.Position == SociatyPositionType.Vice_President)
            {
                _BtnPresidentText.text = Lang.get("SociatyMemberItem_1");
                _BtnPresident.onClick.AddListener(delegate {

                    if (CrossBattleModel.Inst.IsCanSociaty())
                    {
                        return;
                    }
                    // The position is sent as the enum value's GetHashCode(). The local data
                    // changes only after the server confirms.
                    GameNetBase.getNet<SociatySystemNet>().SetPosition(CurrentData.Uid, SociatyPositionType.Normal.GetHashCode(), delegate {
                        CurrentData.Position = SociatyPositionType.Normal;
                        m_SociatyInfoWindow.RefreshView(false);
                    });
                });
            }
            else
            {
                _BtnPresidentText.text = Lang.get("SociatyMemberItem_2");
                _BtnPresident.onClick.AddListener(delegate {

                    if (CrossBattleModel.Inst.IsCanSociaty())
                    {
                        return;
                    }
                    // Promotion is refused locally once VicPresidentCout has reached
                    // MaxVicPresidentCout, for example 2 of 2.
                    if (SociatySystemModel.Inst.MySociatyData.VicPresidentCout>=SociatySystemModel.Inst.MySociatyData.MaxVicPresidentCout)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyMemberItem_3"));
                        return;
                    }
                    GameNetBase.getNet<SociatySystemNet>().SetPosition(CurrentData.Uid, SociatyPositionType.Vice_President.GetHashCode(), delegate {
                        CurrentData.Position = SociatyPositionType.Vice_President;
                        m_SociatyInfoWindow.RefreshView(false);
                    });
                });
            }
            _BtnKick.onClick.AddListener(delegate {

                if (CrossBattleModel.Inst.IsCanSociaty())
                {
                    return;
                }
                PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyMemberItem_8"), "", "", delegate (object[] args) {
                    GameNetBase.getNet<SociatySystemNet>().KickOut(CurrentData.Uid, delegate {
                        // Unlike the vice-president path, this one does not refresh the window
                        // itself. It raises SociatyMemberKickOut with the kicked Uid through the
                        // global event dispatcher.
                        SociatySystemModel.Inst.MySociatyData.MemberList.Remove(CurrentData);

                        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberKickOut, CurrentData.Uid);
                    });
                }, null);
            });
            
        }
        else if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.Vice_President)
        {
            //如果是副军团长，则只有自己权限按钮
            _BtnTranPosition.SetGray(true);
            _BtnPresident.SetGray(true);
            // A vice president can kick only rows whose Position compares at or above Normal.
            // Other rows get a gray kick button with no listener.
            if (CurrentData.Position>=SociatyPositionType.Normal)
            {
                _BtnKick.onClick.AddListener(delegate {

                    if (CrossBattleModel.Inst.IsCanSociaty())
                    {
                        return;
                    }
                    PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyMemberItem_8"), "", "", delegate (object[] args) {
                        GameNetBase.getNet<SociatySystemNet>().KickOut(CurrentData.Uid, delegate {
                            SociatySystemModel.Inst.MySociatyData.MemberList.Remove(CurrentData);
                            m_SociatyInfoWindow.RefreshView(false);
                        });
                    }, null);
                });
            }
            else
            {
                _BtnKick.SetGray(true);
            }

        }
        else
        {
            // Any other position sees all three management buttons gray, and since their listeners
            // were cleared above, clicking them does nothing.
            _BtnTranPosition.SetGray(true);
            _BtnPresident.SetGray(true);
            _BtnKick.SetGray(true);
        }
        _BtnChat.onClick.AddListener(delegate {
           // The member Uid is stored as a string and parsed to a long for the chat model.
           ChatModel.Instance.SelectUserToChat(long.Parse(CurrentData.Uid));
        });
        // Donation requires VIP level 5 or higher. Below that the button is gray but still shows
        // an explanatory message when clicked.
        if (PlayerModel.Inst.VipLv < 5)
        { 
            _BtnDonate.SetGray(true);
            _BtnDonate.onClick.AddListener(delegate { PopViewManager.Instance.ShowFloatView(Lang.get("SociatyMemberItem_9")); });
        } else { 
            _BtnDonate.SetGray(false);
            _BtnDonate.onClick.AddListener(delegate { ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyDonateWindow, new object[] { CurrentData }); });
        }
    }
    private void BtnSetPosition()
    {
        // Flips the stored flag first, so the window and SetBtnUpDown see the new state.
        CurrentData.ShowSetPositionRoot = !CurrentData.ShowSetPositionRoot;
        // Tells the window whether CurrentData is the last element of m_dataList.
        m_SociatyInfoWindow.ModifyMemberItemPosition(m_dataList[m_dataList.Count - 1] == CurrentData);
        m_BtnRoot.gameObject.SetActive(CurrentData.ShowSetPositionRoot);
        SetBtnUpDown(CurrentData.ShowSetPositionRoot);
    }

    /// <summary>
    /// Points the toggle arrow: rotated 180 degrees around Z while the action row is open,
    /// unrotated while it is closed.
    /// </summary>
    private void SetBtnUpDown(bool show)
    {
        if (show)
        {
            m_BtnSetPosition.transform.localRotation = Quaternion.Euler(0, 0, 180);
        }
        else
        {
            m_BtnSetPosition.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

    }

    /// <summary>
    /// Sets the grid height to one cell per member plus m_offset per expanded row. With 10 members,
    /// a 100-unit cell and 2 rows expanded, the height is 100*10 + 2*57 = 1114.
    /// </summary>
    private void CaculateGridSizeDelta()
    {
        float outRootCount = 0f;
        for (int i = 0; i < m_dataList.Count; i++)
        {
            if (m_dataList[i].ShowSetPositionRoot)
            {
                outRootCount++;
            }
        }
        var sizeDelta = m_grid.transform.RectTransform().sizeDelta;
        sizeDelta.y = m_grid.cellSize.y * m_dataList.Count + outRootCount * m_offset;
        m_grid.transform.RectTransform().sizeDelta = sizeDelta;
    }

    private void OnBtninformation()
    {
        // Opens the member info view with this row's data; both info buttons share this handler.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyMemberInfoView, new object[] { CurrentData });
    }
}
