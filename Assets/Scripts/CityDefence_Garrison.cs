/*
 * Drives a city-defence garrison panel: it builds team tabs and seven army slots from fixed child
 * paths, then shows whichever formation is selected, reading all data from the FormationManager
 * singleton. UpdateData is the entry point. It rebuilds the tab list and picks the current team,
 * taking the server garrison position on first show. After an optional server-wide allocation it
 * calls OnBtnTeamClick, which fills the army slots, the strategy icons and the self/friend
 * operation buttons. Most server requests take UpdateData as their completion callback, so each
 * finished action redraws the whole panel. The nested SpecTeamItem and SpecArmyItem classes hold a
 * reference to this panel and read its FormationManager field directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;
using YoukiaUnity;

/// <summary>
/// Keeps no formation data of its own; every refresh reads FormationManager.FormationDic again,
/// keyed by formation index.
/// </summary>
public class CityDefence_Garrison
{
    /// <summary>
    /// Root widget; UpdateData activates it and Hide deactivates it.
    /// </summary>
    GameObject m_objWgt;
    CityDefenceController m_parent;

    GameObject m_objTeamRoot;
    /// <summary>
    /// Template for team tabs, deactivated in the constructor. Clones made by UpdateTeam therefore
    /// start inactive until SpecTeamItem.UpdateData activates them.
    /// </summary>
    GameObject m_objTeamTemp;
    /// <summary>
    /// The seventh slot, child "Army/6", which shows the armament rather than a role and is
    /// refreshed with position index 6.
    /// </summary>
    SpecArmyItem m_kArmament;
    GameObject m_objStrategy;
    AorRawImage m_imgStrategy_1;
    AorRawImage m_imgStrategy_2;

    GameObject m_objOpSelf;
    GameObject m_objOpOther;

    AorButton m_btnSelfGarrison;
    AorButton m_btnSelfCancel;
    AorButton m_btnSelfEdit;

    AorButton m_btnSupplement;
    AorButton m_btnOneKeySupplement;
    AorButton m_togSelfAutoSupply;
    GameObject mAutoSupplyCheck;

    AorButton m_btnTogMask;

    AorButton m_btnOtherGarrison;
    AorButton m_btnOtherCancel;
    AorButton m_btnOtherBack;
    
    Text m_fighting;

    /// <summary>
    /// Pool of tab items that grows as needed; the shown code never removes items, and surplus ones
    /// are only hidden.
    /// </summary>
    List<SpecTeamItem> m_kTeamList = new List<SpecTeamItem>();
    List<SpecArmyItem> m_kArmyList = new List<SpecArmyItem>();

    FormationManager m_kFormationManager;
    /// <summary>
    /// Formation index currently displayed, used as the key into FormationDic; UpdateData turns a
    /// value of 0 into 1.
    /// </summary>
    int m_nCurTeamIndex;

    /// <summary>
    /// While true, the next UpdateData reloads the team index from the garrison position and runs
    /// the server-wide allocation first; OnReceieveFreiendRemove sets it back to true.
    /// </summary>
    public bool m_bInit = true;
    
    /// <summary>
    /// Every lookup uses a fixed child path under obj and assumes that child exists; a renamed
    /// prefab child would fail here.
    /// </summary>
    public CityDefence_Garrison(GameObject obj, CityDefenceController parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        
        m_objTeamRoot = GameUtils.GetChild(m_objWgt, "Team/Grid");
        m_objTeamTemp = GameUtils.GetChild(m_objWgt, "Team/TeamItem");
        m_objTeamTemp.SetActive(false);

        m_fighting = obj.transform.Find("Army/FightValue/value").GetComponent<Text>();

        // Role slots "Army/0" to "Army/5"; the list index equals the position index that
        // UpdateArmy passes on, so list order must match the formation's position order.
        for (int i = 0; i < 6; i++)
        {
            GameObject objArmyItem = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", i));
            SpecArmyItem item = new SpecArmyItem(objArmyItem, this);
            m_kArmyList.Add(item);
        }
        GameObject objArm = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", 6));
        m_kArmament = new SpecArmyItem(objArm, this);

        m_objStrategy = GameUtils.GetChild(m_objWgt, "Army/Strategy");
        m_imgStrategy_1 = GameUtils.GetChild<AorRawImage>(m_objWgt, "Army/Strategy/1");
        m_imgStrategy_2 = GameUtils.GetChild<AorRawImage>(m_objWgt, "Army/Strategy/2");

        m_objOpSelf = GameUtils.GetChild(m_objWgt, "Op/Self");
        m_btnSelfGarrison = GameUtils.GetChild<AorButton>(m_objOpSelf, "Btn_Garrison");
        m_btnSelfGarrison.onClick.AddListener(OnBtnSelfGarrisonClick);
        m_btnSelfCancel = GameUtils.GetChild<AorButton>(m_objOpSelf, "Btn_Cancel");
        m_btnSelfCancel.onClick.AddListener(OnBtnSelfCancelClick);

        AorText cancelText = GameUtils.GetChild<AorText>(m_objOpSelf, "Btn_Cancel/Text");
        cancelText.fontSize = 16;
        cancelText.resizeTextMaxSize = 16;

        m_btnSelfEdit = GameUtils.GetChild<AorButton>(m_objOpSelf, "Btn_Edit");
        m_btnSelfEdit.onClick.AddListener(OnBtnSelfEditClick);

        m_btnSupplement = GameUtils.GetChild<AorButton>(m_objOpSelf, "Btn_Supplement");
        // The lambda reads m_nCurTeamIndex when clicked, not when registered, so it always acts on
        // the team selected at that moment.
        m_btnSupplement.onClick.AddListener(() =>
        {
            FormationManager.Instance.Allocate(m_nCurTeamIndex, UpdateData);
        });
        m_btnSupplement.gameObject.SetActive(false);

        m_btnOneKeySupplement = GameUtils.GetChild<AorButton>(m_objOpSelf, "Btn_OneKeySupplement");
        m_btnOneKeySupplement.onClick.AddListener(() =>
        {
            FormationManager.Instance.OneKeyAllocate(m_nCurTeamIndex, UpdateData, false);
        });
        m_btnOneKeySupplement.gameObject.SetActive(false);

        m_togSelfAutoSupply = GameUtils.GetChild<AorButton>(m_objOpSelf, "Tog_AutoSupply");
        mAutoSupplyCheck = GameUtils.GetChild(m_togSelfAutoSupply.gameObject, "Background/Checkmark");
        // Shown only when the player level reaches the global AutoSupplyLv setting, parsed to an
        // int; OnBtnTeamClick repeats this check on every team selection.
        m_togSelfAutoSupply.gameObject.SetActive(PlayerModel.Inst.Lv >= GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.AutoSupplyLv)));

        m_btnTogMask = GameUtils.GetChild<AorButton>(m_objOpSelf, "Btn_TogMask");
        m_btnTogMask.onClick.AddListener(OnBtnTogMaskClick);

        m_objOpOther = GameUtils.GetChild(m_objWgt, "Op/Friend");
        m_btnOtherGarrison = GameUtils.GetChild<AorButton>(m_objOpOther, "Btn_Garrison");
        m_btnOtherGarrison.onClick.AddListener(OnBtnOtherGarisonClick);
        m_btnOtherCancel = GameUtils.GetChild<AorButton>(m_objOpOther, "Btn_Cancel");
        m_btnOtherCancel.onClick.AddListener(OnBtnOtherCancelClick);
        m_btnOtherBack = GameUtils.GetChild<AorButton>(m_objOpOther, "Btn_Back");
        m_btnOtherBack.onClick.AddListener(OnBtnOtherBackClick);

        // Cached so the nested item classes can reach FormationDic through their parent reference.
        m_kFormationManager = FormationManager.Instance;
    }

    public void OnReceieveFreiendRemove() 
    {
        m_bInit = true;
    }

    /// <summary>
    /// Tabs are rebuilt before a team is chosen, so the selection highlight in OnBtnTeamClick
    /// applies to the current items. Example: on first show with GetGarrisonTeamPos returning 0,
    /// the index becomes 1 and team 1 is selected once ServerOneKeyAllocateAllFormation calls back;
    /// with 3 it would be team 3.
    /// </summary>
    public void UpdateData() 
    {
        m_objWgt.SetActive(true);
        UpdateTeam();
        if (m_bInit)
        {
            m_nCurTeamIndex = m_kFormationManager.GetGarrisonTeamPos();
        }
        // Index 0 is never used as a tab key, so it falls back to formation 1.
        m_nCurTeamIndex = m_nCurTeamIndex == 0 ? 1 : m_nCurTeamIndex;
        if (m_bInit)
        {
            // Cleared before the request is sent, so an UpdateData arriving while it is pending
            // takes the else branch instead of starting a second allocation.
            m_bInit = false;
            FormationManager.Instance.ServerOneKeyAllocateAllFormation(() =>
            {
                OnBtnTeamClick(m_nCurTeamIndex);
            });
        }
        else
        {
            OnBtnTeamClick(m_nCurTeamIndex);
            m_bInit = false;
        }
    }

    /// <summary>
    /// Fills the tab pool with unlocked formations first and locked ones after them, in one list.
    /// Example: 3 unlocked, 2 locked and 7 pooled items give items 0–2 unlocked, 3–4 locked and 5–6
    /// hidden.
    /// </summary>
    private void UpdateTeam()
    {
        int leftCount = 0;
        int count = m_kFormationManager.FormationDic.Count;
        List<int> kFormtionIndex = m_kFormationManager.GetFormationTeamByLockState(false);
        leftCount = kFormtionIndex.Count;
        for (int i = 0; i < leftCount; i++)
        {
            if (m_kTeamList.Count <= i)
            {
                GameObject objItem = GameUtils.addChild(m_objTeamTemp, m_objTeamRoot.transform);
                SpecTeamItem item = new SpecTeamItem(objItem, this);
                m_kTeamList.Add(item);
            }
            m_kTeamList[i].UpdateData(kFormtionIndex[i]);
        }
        // Hides everything past the unlocked block; the locked loop below reactivates any of those
        // items it reuses, because SpecTeamItem.UpdateData sets them active.
        for (int i = leftCount; i < m_kTeamList.Count; i++)
        {
            m_kTeamList[i].HideItem();
        }
        kFormtionIndex = m_kFormationManager.GetFormationTeamByLockState(true);
        for (int i = 0; i < kFormtionIndex.Count; i++)
        {
            if (m_kTeamList.Count <= i + leftCount)
            {
                GameObject objItem = GameUtils.addChild(m_objTeamTemp, m_objTeamRoot.transform);
                SpecTeamItem item = new SpecTeamItem(objItem, this);
                m_kTeamList.Add(item);
            }
            m_kTeamList[i + leftCount].UpdateData(kFormtionIndex[i]);
        }
        // leftCount now counts all shown tabs, so only items beyond both groups stay hidden.
        leftCount += kFormtionIndex.Count;
        for (int i = leftCount; i < m_kTeamList.Count; i++)
        {
            m_kTeamList[i].HideItem();
        }
    }

    /// <summary>
    /// Positions 0–5 go to the role slots and 6 to the armament slot; SpecArmyItem.UpdateData
    /// branches on that value.
    /// </summary>
    private void UpdateArmy(int teamIndex) 
    {
        for (int i = 0; i < m_kArmyList.Count; i++) 
        {
            m_kArmyList[i].UpdateData(teamIndex, i);
        }
        m_kArmament.UpdateData(teamIndex, 6);
        UpdateStrategy(teamIndex);
    }

    /// <summary>
    /// Uses at most the first two entries of SkillArray, and a missing entry or a sid of 0 hides
    /// its icon. Example: SkillArray {12, 0} shows icon 1 and hides icon 2. Nothing is changed when
    /// the team is not in FormationDic.
    /// </summary>
    private void UpdateStrategy(int teamIndex) 
    {
        bool bSelf = m_kFormationManager.FormationDic.ContainsKey(teamIndex);
        if (bSelf)
        {
            FormationData data = m_kFormationManager.FormationDic[teamIndex];
            long skillSid1 = data.SkillArray.Length >= 1 ? data.SkillArray[0] : 0;
            long skillSid2 = data.SkillArray.Length >= 2 ? data.SkillArray[1] : 0;
            if (skillSid1 != 0)
            {
                m_imgStrategy_1.gameObject.SetActive(true);
                m_imgStrategy_1.LoadImage(StrategyModel.Instance.GetIcon(skillSid1), null);
            }
            else 
            {
                m_imgStrategy_1.gameObject.SetActive(false);
            }
            if (skillSid2 != 0)
            {
                m_imgStrategy_2.gameObject.SetActive(true);
                m_imgStrategy_2.LoadImage(StrategyModel.Instance.GetIcon(skillSid2), null);
            }
            else
            {
                m_imgStrategy_2.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A team found in FormationDic counts as the player's own and gets the Self button group; any
    /// other index gets the Friend group. Among the self buttons, Garrison and Cancel are mutually
    /// exclusive according to the Garrison state.
    /// </summary>
    private void UpdateOp() 
    {
        bool bSelf = m_kFormationManager.FormationDic.ContainsKey(m_nCurTeamIndex);
        m_objOpSelf.SetActive(bSelf);
        m_objOpOther.SetActive(!bSelf);
        if (bSelf)
        {
            FormationData config = m_kFormationManager.FormationDic[m_nCurTeamIndex];
            if (config.CurrentState == FormationState.Garrison)
            {
                m_btnSelfGarrison.gameObject.SetActive(false);
                m_btnSelfCancel.gameObject.SetActive(true);
            }
            else 
            {
                m_btnSelfGarrison.gameObject.SetActive(true);
                m_btnSelfCancel.gameObject.SetActive(false);
            }
        }
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// Called by the tabs and by UpdateData. The soldier total, army slots and auto-supply
    /// checkmark are refreshed only for the player's own formations; the tab highlight and
    /// operation buttons are refreshed for any index.
    /// </summary>
    private void OnBtnTeamClick(int teamIndex) 
    {
        m_nCurTeamIndex = teamIndex;
        int total = 0;
        if (m_kFormationManager.FormationDic.ContainsKey(teamIndex))
        {
            FormationData data = m_kFormationManager.FormationDic[teamIndex];
            total = data.GetSoldierInFormation(false);
            m_fighting.text = total.ToString();
            UpdateArmy(teamIndex);
            mAutoSupplyCheck.SetActive(FormationManager.Instance.GetIsAutoSupply(m_nCurTeamIndex));
            m_togSelfAutoSupply.gameObject.SetActive(PlayerModel.Inst.Lv >= GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.AutoSupplyLv)));
        }

        for (int i = 0; i < m_kTeamList.Count; i++)
        {
            // Selection is matched by each item's stored formation index, not by its position in
            // the list.
            m_kTeamList[i].Select(m_kTeamList[i].m_nFormationIndex == teamIndex);
        }
        UpdateOp();

        // Removing the listeners before adding one keeps exactly one handler on the toggle,
        // however many times a team is clicked.
        m_togSelfAutoSupply.onClick.RemoveAllListeners();
        m_togSelfAutoSupply.onClick.AddListener(OnTogSelfAutoSupplyChange);
    }

    /// <summary>
    /// Checks in order that the team is Idle, has at least one role and has soldiers assigned to
    /// every army; the first failing check shows its tip and stops before any request is sent.
    /// </summary>
    private void OnBtnSelfGarrisonClick() 
    {
        FormationData form = m_kFormationManager.FormationDic[m_nCurTeamIndex];
        if (form.CurrentState != FormationState.Idle)
        {
            FormationManager.Instance.ShowFormationStateTip(form);
            return;
        }
        if (form.GetRoleList().Count == 0) 
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Formation_Tip1"));
            return;
        }

        if (form.HasArmyNotAssignSoilder()){
            PopViewManager.Instance.ShowPopView(Lang.get("Tips_GarrisonLimitBySoilder"));
            return;
        }
        m_kFormationManager.SendGarrisonSetTeam(form.id, UpdateData);
    }

    /// <summary>
    /// The cancel request carries no team index; UpdateData redraws after the reply.
    /// </summary>
    private void OnBtnSelfCancelClick() 
    {
        m_kFormationManager.SendGarrisonCancelTeam(UpdateData);
    }

    /// <summary>
    /// Opens the formation editor on the current team and redraws this panel through the callback
    /// when it reports back.
    /// </summary>
    private void OnBtnSelfEditClick()
    {
        YoukiaCore.CallBack cb = new YoukiaCore.CallBack(()=> 
        {
            UpdateData();
        });
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationView, m_nCurTeamIndex, cb);
    }

    /// <summary>
    /// Shows a short floating tip for half a second.
    /// </summary>
    private void OnBtnTogMaskClick()
    {
        PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip6"), 0.5f);
    }

    /// <summary>
    /// Switching auto-supply on needs at least one role in the team, while switching it off is
    /// always allowed; the request sends the negation of the current IsAutoSupply value.
    /// </summary>
    private void OnTogSelfAutoSupplyChange() 
    {
        var td = FormationManager.Instance.FormationDic[m_nCurTeamIndex];
        if (!td.IsAutoSupply)
        {
            if (td.GetRoleList().Count.Equals(0))
            {//在没有设置将领的情况下禁止编组的自动练兵
                PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"), 0.5f);
                return;
            }
        }
        m_kFormationManager.SendGarraySetAutoSUpplyArmy(m_nCurTeamIndex, !td.IsAutoSupply, UpdateData);
    }

    private void OnBtnOtherGarisonClick() 
    {
        
    }

    /// <summary>
    /// Uses the same cancel request as the player's own Cancel button.
    /// </summary>
    private void OnBtnOtherCancelClick()
    {
        m_kFormationManager.SendGarrisonCancelTeam(UpdateData);
    }
    /// <summary>
    /// Asks for confirmation and passes ConfirmSendFriendBack as the confirm handler.
    /// </summary>
    private void OnBtnOtherBackClick()
    {
        PopViewManager.Instance.ShowConfirmView(Lang.get("Formation_Tip3"), "", "", ConfirmSendFriendBack);
    }

    private void ConfirmSendFriendBack(object[] args)
    {

    }

    /// <summary>
    /// One team tab: shows the formation number, a state icon and a lock, and forwards clicks to
    /// the panel.
    /// </summary>
    class SpecTeamItem
    {
        GameObject m_objItem;
        CityDefence_Garrison m_parent;

        AorButton m_btnItem;
        AorImage m_imgBtn;
        Text m_txtName;
        AorImage m_imgState;
        AorImage m_imgTeam;
        GameObject m_objLock;

        /// <summary>
        /// Public so the panel can match each tab against the selected index when highlighting.
        /// </summary>
        public int m_nFormationIndex;
        /// <summary>
        /// Formation entry cached by the first UpdateData overload; the click handler uses it to
        /// block locked teams.
        /// </summary>
        FormationData m_nData;

        public SpecTeamItem(GameObject obj, CityDefence_Garrison parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_btnItem = GameUtils.GetChild<AorButton>(m_objItem, "Button");
            m_btnItem.onClick.AddListener(OnBtnTeamClick);
            m_imgBtn = GameUtils.GetChild<AorImage>(m_objItem, "Button");
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Button/Text");
            m_imgState = GameUtils.GetChild<AorImage>(m_objItem, "Img_State");
            m_imgTeam = GameUtils.GetChild<AorImage>(m_objItem,"Flag");
            m_imgTeam.gameObject.SetActive(false);

            m_objLock = GameUtils.GetChild(m_objItem, "Img_Lock");
        }

        /// <summary>
        /// The GameObject is renamed to the index, and the label comes from GetChineseNumDesc. The
        /// FormationDic lookup assumes the index is present, which UpdateTeam's lists ensure.
        /// </summary>
        public void UpdateData(int formationIndex)
        {
            m_objItem.SetActive(true);
            m_objItem.name = formationIndex.ToString();
            m_nFormationIndex = formationIndex;
            m_txtName.text = GameUtils.GetChineseNumDesc(formationIndex);

            m_nData = m_parent.m_kFormationManager.FormationDic[formationIndex];
                // Hidden first so that a reused tab never keeps a stale icon; it is shown again
                // only when the state yields a non-empty icon name.
                m_imgState.gameObject.SetActive(false);
            if (!m_nData.IsLocked())
            {
                m_imgBtn.SetGray(false);
                m_objLock.SetActive(false);
                string icon = GameUtils.GetFormationStateIcon(m_nData.CurrentState, GameUtils.GetArmyData(m_nData));
                if (icon != "")
                {
                    m_imgState.gameObject.SetActive(true);
                    m_imgState.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", icon);
                }
            }
            else
            {
                m_objLock.SetActive(true);
                // Locked tabs grey out both the flag and the button and show the lock.
                m_imgTeam.SetGray(true);
                m_imgBtn.SetGray(true);
            }
        }

        /// <summary>
        /// Numbers these tabs after the player's own formations by subtracting the count of
        /// FormationDic. Example: with 5 own formations, index 7 is labelled as 2. The flag uses
        /// the "ally_new" sprite.
        /// </summary>
        public void UpdateData(int formationIndex, OtherFormationData data)//别人布防的编制
        {
            m_objItem.SetActive(true);
            m_objItem.name = formationIndex.ToString();
            m_nFormationIndex = formationIndex;
            int count = m_parent.m_kFormationManager.FormationDic.Count;
            m_txtName.text = GameUtils.GetChineseNumDesc(formationIndex - count);

            m_imgBtn.SetGray(false);
            m_imgState.gameObject.SetActive(false);
            string icon = GameUtils.GetFormationStateIcon(data.CurrentState, GameUtils.GetArmyData(m_nData));
            if (icon != "")
            {
                m_imgState.gameObject.SetActive(true);
                m_imgState.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", icon);
            }
            m_imgTeam.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "ally_new");
        }

        /// <summary>
        /// The highlighted sprite is "btn1" and the normal one "btn2", both from the formation
        /// atlas.
        /// </summary>
        public void Select(bool bSelect) 
        {
            if (bSelect)
            {
                m_imgBtn.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "btn1");
            }
            else 
            {
                m_imgBtn.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "btn2");
            }
        }

        public void HideItem() 
        {
            m_objItem.SetActive(false);
        }

        /// <summary>
        /// A locked team shows its unlock level for half a second instead of being selected. Before
        /// the first UpdateData m_nData is null, and the click goes straight through to the panel.
        /// </summary>
        private void OnBtnTeamClick() 
        {
            if (null != m_nData && m_nData.IsLocked())
            {
                int level = m_nData.GetFormationOpenLv();
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_TeamNotOpen", level), 0.5f);
                return;
            }
            m_parent.OnBtnTeamClick(m_nFormationIndex);
        }
    }

    /// <summary>
    /// One army slot, used for both a role position and the armament position; UpdateData picks the
    /// mode by position index.
    /// </summary>
    class SpecArmyItem 
    {
        GameObject m_objItem;
        CityDefence_Garrison m_parent;

        GameObject m_objArmy;
        Text m_txtName;
        Text m_level;

        Text m_txtNum;
        GameObject m_objModelRoot;
        AorRawImage m_imgRole;
        AorImage m_imgType;
        GameObject m_objSoilderCount;

        /// <summary>
        /// Star objects under "down/starRoot"; the first Star of them are activated. Example: Star
        /// 4 activates stars 0–3 and hides 4–6.
        /// </summary>
        List<GameObject> m_objStarList = new List<GameObject>();
        int m_nTeamIndex;

        public SpecArmyItem(GameObject obj, CityDefence_Garrison parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_objArmy = GameUtils.GetChild(m_objItem, "Army");
            // Exactly seven stars are looked up, so a role's Star is shown only up to 7.
            for (int i = 0; i < 7; i++)
            {
                GameObject star = GameUtils.GetChild(m_objArmy, string.Format("down/starRoot/{0}", i));
                m_objStarList.Add(star);
            }
            m_txtName = GameUtils.GetChild<Text>(m_objArmy, "down/name");
            m_objSoilderCount = GameUtils.GetChild(m_objArmy, "soldierCount");
            m_txtNum = GameUtils.GetChild<Text>(m_objArmy, "soldierCount/back/Text");
            m_objModelRoot = GameUtils.GetChild(m_objArmy, "ModelRoot");
            m_level = GameUtils.GetChild<Text>(m_objArmy, "down/roleInfo/stage/Text");
            m_imgRole = GameUtils.GetChild<AorRawImage>(m_objArmy, "down/roleInfo/image");
            m_imgType = GameUtils.GetChild<AorImage>(m_objArmy, "down/roleInfo/soldierType");
        }

        public void UpdateData(int teamIndex, int posIndex)
        {
            m_nTeamIndex = teamIndex;
            bool bSelf = m_parent.m_kFormationManager.FormationDic.ContainsKey(teamIndex);
            // Positions 0–5 are roles; 6 and above are drawn as armament.
            if (posIndex < 6)
            {
                UpdateRole(posIndex, bSelf);
            }
            else
            {
                UpdateArmament(bSelf);
            }
        }

        /// <summary>
        /// Only the player's own formations are drawn here. Locked positions and positions without
        /// a role both go through UpdateEmpty, and openLv comes from the config's PositionLv entry
        /// for that position.
        /// </summary>
        private void UpdateRole(int posIndex, bool bSelf)
        {
            // The soldier-count widget is reactivated here because UpdateArmament hides it.
            m_objSoilderCount.SetActive(true);
            if (bSelf)
            {
                FormationData form = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];
                int openLv = form.GetConfig().PositionLv[posIndex];
                if (form.IsPositionLocked(posIndex))
                {
                    UpdateEmpty(openLv, true);
                    return;
                }
                PositionData positionData = form.PositionDataArray[posIndex];
                m_objArmy.SetActive(positionData.roleData != null);
                if (positionData.roleData != null)
                {
                    RoleData roleData = positionData.roleData;
                    m_txtName.text = GameUtils.CommonRoleNameFormat(roleData, true);

                    m_level.text = roleData.Lv.ToString();
                    m_imgRole.LoadImage(roleData.baseConfig.smallIcon);
                    m_imgType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(roleData.baseConfig.commanderType));

                    // A count below the role's maximum is shown in orange, for example 800 of
                    // 1000, while a full or higher count uses the default colour.
                    if (roleData.CurrentSoldierCount >= roleData.MaxSoldierCount)
                    {
                        m_txtNum.text = roleData.CurrentSoldierCount.ToString();
                    }
                    else
                    {
                        m_txtNum.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_Orange, roleData.CurrentSoldierCount.ToString());
                    }

                    ItemPref weaponPref = m_objArmy.transform.Find("WeaponCount/item").GetComponent<ItemPref>();
                    RoleWeaponInfo weaponInfo = roleData.CurrentEquipInfo;
                    weaponPref.gameObject.SetActive(true);
                    
                    Text weaponCount = m_objArmy.transform.Find("WeaponCount/back/Text").GetComponent<Text>();
                    
                    // On a cross-server battle the weapon icon is cleared and its count left
                    // blank; otherwise equip_sid 0 means no weapon, so the default texture for the
                    // commander type is shown with a count of "0".
                    if (CrossBattleModel.Inst.IsInServer)
                    {
                        weaponPref.itembase.SetData(0);
                        weaponCount.text = "";
                    }
                    else 
                    {
                        if (weaponInfo.equip_sid == 0)
                        {
                            weaponPref.itembase.SetData(0, GameUtils.GetWeaponTexture(roleData.baseConfig.commanderType));
                            weaponCount.text = "0";
                        }
                        else
                        {
                            weaponPref.SetData(weaponInfo, true, false);
                            weaponCount.text = weaponInfo.equip_count.ToString();
                        }
                    }
                    int star = roleData.Star;
                    for (int i = 0; i < m_objStarList.Count; i++)
                    {
                        m_objStarList[i].SetActive(i < star);
                    }

                    UpdateModel(roleData, null);
                }
                else
                {
                    UpdateEmpty(openLv, true);
                }
            }
        }

        /// <summary>
        /// Clears the old model before the asynchronous load, so only the newly loaded prefab
        /// remains under the root. The loaded prefab is parented at zero position with unit scale
        /// and its camera is scaled to 0.7. A non-null roleData takes precedence over role.
        /// </summary>
        private void UpdateModel(RoleData roleData, RoleSimpleData role)
        {
            GameUtils.ClearChildren(m_objModelRoot.transform);
            string modelPrefab = "TSUprefabs/Common/Model/RoleModel";
            AorUIAssetLoader.LoadPrefabFromPool(modelPrefab, go =>
            {
                if (this == null){
                    UnityEngine.Object.Destroy(go);
                    return;
                }
                if (m_objModelRoot != null)
                {
                    go.transform.SetParent(m_objModelRoot.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    go.transform.Find("Camera").localScale = Vector3.one * 0.7f;
                }

                RoleModelView modelView = go.GetComponent<RoleModelView>();
                if (modelView == null)
                {
                    modelView = go.AddComponent<RoleModelView>();
                }
                if (roleData != null)
                {
                    modelView.OnInitRoleView(roleData, true);
                }
                else if (role != null)
                {
                    modelView.OnInitRoleView(role, true);
                }
            });
        }

        /// <summary>
        /// The armament is drawn only when the formation is the player's own, its armament position
        /// is unlocked and CurrentArmamentData is not null; otherwise the slot goes through
        /// UpdateEmpty. The soldier-count widget is hidden in every case.
        /// </summary>
        private void UpdateArmament(bool bSelf)
        {
            m_objSoilderCount.SetActive(false);

            ArmamentData data = null;
            bool bValid = false;
            int openLv = 0;
            if (bSelf)
            {
                FormationData form = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];
                openLv = form.GetConfig().ArmamentLv;
                data = form.CurrentArmamentData;
                bValid = !form.IsArmymentPositionLocked() && data != null;
            }

            if (!bValid)
            {
                UpdateEmpty(openLv, bSelf);
                return;
            }

            m_objArmy.SetActive(data != null);
            if (data != null)
            {
                // A non-zero star level is appended as a suffix; for example Star 2 gives
                // "name+2", and Star 0 gives the bare name.
                m_txtName.text = data.BaseData.name + (data.Star == 0 ? "" : "+" + data.Star.ToString());
                // Armament has no level row or commander type, so both are hidden, and all stars
                // are turned off because star is 0.
                m_level.transform.parent.gameObject.SetActive(false);

                int star = 0;
                for (int i = 0; i < m_objStarList.Count; i++)
                {
                    m_objStarList[i].SetActive(i < star);
                }
                m_imgRole.LoadImage(data.BaseData.icon);
                m_imgType.gameObject.SetActive(false);

                // Loaded the same way as a role model but without the camera scaling, and
                // initialised as an armament view.
                GameUtils.ClearChildren(m_objModelRoot.transform);
                string modelPrefab = "TSUprefabs/Common/Model/RoleModel";
                AorUIAssetLoader.LoadPrefabFromPool(modelPrefab, go =>
                {
                    if (this == null)
                    {
                        UnityEngine.Object.Destroy(go);
                        return;
                    }
                    if (m_objModelRoot != null)
                    {
                        go.transform.SetParent(m_objModelRoot.transform);
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                    }

                    RoleModelView modelView = go.GetComponent<RoleModelView>();
                    if (modelView == null)
                    {
                        modelView = go.AddComponent<RoleModelView>();
                    }
                    modelView.OnInitArmamentView(data);
                });
            }
            else
            {
                UpdateEmpty(openLv, bSelf);
            }
        }

        /// <summary>
        /// Hides the slot's army content, leaving the slot frame visible.
        /// </summary>
        private void UpdateEmpty(int openLv, bool bSelf)
        {
            m_objArmy.SetActive(false);
        }
    }
}
