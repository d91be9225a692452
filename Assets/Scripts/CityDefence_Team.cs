/*
 * Drives a city-defence panel that lists up to five garrison teams and, for the selected team,
 * fills six role slots, one armament slot and a soldier-count label. UpdateData creates the team
 * tiles from a template the first time it runs. It shows or hides each position depending on
 * whether FormationManager has friend data for that team, then reselects the current team.
 * Selecting a team asks FormationManager for that team's garrison army, and the army slots are
 * refreshed inside that callback. Dragging a tile and dropping it near another active position
 * sends a swap request, and the back button sends the current team away after a confirmation. In
 * both cases the server callback rebuilds the panel. Team indexes are zero-based here and
 * one-based whenever FormationManager is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using AorBaseUtility;
using AorBaseUtility.Data;
using FrameWork;
using YoukiaCore;
using FormationSpace;

public class CityDefence_Team
{
    /// <summary>
    /// Root widget; every child lookup is relative to it, and Hide and UpdateData toggle its
    /// visibility.
    /// </summary>
    private GameObject m_objWgt;
    private CityDefenceController m_parent;
    /// <summary>
    /// Five drop anchors "Team/Pos/1".."5"; ChangeChildPos measures distances to the active ones,
    /// and list index i matches team index i.
    /// </summary>
    private List<GameObject> m_objRoots = new List<GameObject>();
    /// <summary>
    /// Five containers that hold the team tiles; their sibling order is raised during a drag and
    /// restored by ResetLayer.
    /// </summary>
    private List<GameObject> m_objPos = new List<GameObject>();
    private GameObject m_objTempTeam;
    /// <summary>
    /// Filled lazily by UpdateData, one tile per slot in index order, so a tile's list position
    /// always equals its m_nTeamIndex.
    /// </summary>
    private List<SpecTeamItem> m_kTeamList = new List<SpecTeamItem>();

    /// <summary>
    /// Six role slots "Army/0".."Army/5"; the list position is passed as the role position to
    /// SpecArmyItem.UpdateData.
    /// </summary>
    private List<SpecArmyItem> m_kArmyList = new List<SpecArmyItem>();
    private SpecArmyItem m_kArmament;

    private GameObject m_objStrategy;
    private AorRawImage m_imgStrategy_1;
    private AorRawImage m_imgStrategy_2;

    private AorButton m_btnOtherBack;

    private Text m_fighting;
    private FormationManager m_kFormationManager;
    /// <summary>
    /// Zero-based selected team; it survives UpdateData calls, so a refresh reselects the same
    /// team.
    /// </summary>
    private int m_nCurTeamIndex;

    /// <summary>
    /// Starts true, is cleared at the end of UpdateData, and is set true again by
    /// OnReceieveFreiendRemove and after a send-back completes.
    /// </summary>
    public bool m_bInit = true;

    /// <summary>
    /// Resolves every widget once by fixed path. The hierarchy must contain Team/Pos/1-5,
    /// Team/Team/1-5, Army/0-6 and Op/Friend/Btn_Back, because the button result is used directly
    /// to add the listener.
    /// </summary>
    public CityDefence_Team(GameObject obj, CityDefenceController parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_kFormationManager = FormationManager.Instance;

        m_objTempTeam = GameUtils.GetChild(m_objWgt, "Team/TeamItem");
        // Object names are one-based while the lists are zero-based, so m_objRoots[0] is
        // "Team/Pos/1".
        for (int index = 1; index <= 5; ++index)
        {
            m_objRoots.Add(GameUtils.GetChild(m_objWgt, string.Format("Team/Pos/{0}", index)));
            m_objPos.Add(GameUtils.GetChild(m_objWgt, string.Format("Team/Team/{0}", index)));
        }
        
        for (int index = 0; index < 6; ++index)
        {
            var armyObj = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", index));
            var item = new SpecArmyItem(armyObj, this);
            m_kArmyList.Add(item);
        }
        {
            // Position 6 is kept out of m_kArmyList, so the UpdateArmy loop covers only the roles,
            // and this item is fed 6 separately.
            var armamentObj = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", 6));
            m_kArmament = new SpecArmyItem(armamentObj, this);
        }

        m_objStrategy = GameUtils.GetChild(m_objWgt, "Army/Strategy");
        m_fighting = GameUtils.GetChild<Text>(m_objWgt, "Army/FightValue/value");
        m_imgStrategy_1 = GameUtils.GetChild<AorRawImage>(m_objWgt, "Army/Strategy/1");
        m_imgStrategy_2 = GameUtils.GetChild<AorRawImage>(m_objWgt, "Army/Strategy/2");
        
        m_btnOtherBack = GameUtils.GetChild<AorButton>(m_objWgt, "Op/Friend/Btn_Back");
        m_btnOtherBack.onClick.AddListener(OnBtnOtherBackClick);
    }

    /// <summary>
    /// Rebuilds all five team tiles from FormationManager data and then reselects the current team,
    /// which refreshes the army panel through an asynchronous callback.
    /// </summary>
    public void UpdateData()
    {
        m_objWgt.SetActive(true);

        for (int index = 0; index < 5; ++index)
        {
            // Tiles are appended in order, so Count <= index means this slot has no tile yet; on
            // the first call Count is 0 and all five are created.
            if (m_kTeamList.Count <= index)
            {
                var go = GameUtils.addChild(m_objTempTeam, m_objPos[index].transform);
                var item = new SpecTeamItem(go, this, index);

                m_kTeamList.Add(item);
            }

            // One-based team number: slot 0 asks for team 1.
            var formationData = FormationManager.Instance.GetFriendData(index + 1);
            if (formationData == null)
            {
                // A hidden anchor also stops being a drop target, because ChangeChildPos only
                // considers anchors whose activeSelf is true.
                m_objRoots[index].SetActive(false);
                m_objPos[index].SetActive(false);
            }
            else
            {
                m_objRoots[index].SetActive(true);
                m_objPos[index].SetActive(true);
            }
            // Init still runs when the data is null, so an empty tile hides its army part and
            // turns off its drag and click listener.
            m_kTeamList[index].Init(formationData);
        }

        m_nCurTeamIndex = m_nCurTeamIndex == 0 ? 0 : m_nCurTeamIndex;
        // Triggers the garrison request and the selection highlight for the retained index.
        OnBtnTeamClick(m_nCurTeamIndex);
        m_bInit = false;
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }
    /// <summary>
    /// Moving the dragged tile's container to last sibling makes it draw above the other tiles
    /// while it follows the pointer.
    /// </summary>
    public void SetPosAtTopLayer(int index)
    {
        m_objPos[index].transform.SetAsLastSibling();
    }

    /// <summary>
    /// Puts container i back at sibling index i, so after a drag the five containers are again in
    /// list order.
    /// </summary>
    public void ResetLayer()
    {
        for (int index = 0; index < m_objPos.Count; ++index)
        {
            m_objPos[index].transform.SetSiblingIndex(index);
        }
    }

    /// <summary>
    /// Picks the active anchor nearest to the tile's world position, strictly closer than 0.5. For
    /// example, distances of 0.3 to anchor 2 and 0.2 to anchor 4 give index 4, and the request
    /// becomes (team+1, 5). When no anchor is that close, or the nearest is the tile's own slot,
    /// nothing is sent.
    /// </summary>
    private void ChangeChildPos(SpecTeamItem item)
    {
        // Threshold in world units, because both positions come from transform.position.
        float dist = 0.5f;
        int index = -1;
        for (int i = 0; i < m_objRoots.Count; ++i)
        {
            if (m_objRoots[i].activeSelf)
            {
                float tempDist = Vector3.Distance(m_objRoots[i].transform.position,
                item.m_objItem.transform.position);
                if (tempDist < dist)
                {
                    dist = tempDist;
                    index = i;
                }
            }
        }

        if (index >= 0 && index != item.m_nTeamIndex)
        {
            // The request uses one-based numbers. On success the tip is shown and UpdateData
            // rebuilds every tile, so the swapped teams appear in their new slots.
            FormationManager.Instance.SendChangeTeamPos(item.m_nTeamIndex + 1, index + 1, () =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip7"));
                    UpdateData();
                });
        }
    }

    /// <summary>
    /// Only sets the flag; the panel is not redrawn here.
    /// </summary>
    public void OnReceieveFreiendRemove() 
    {
        m_bInit = true;
    }

    /// <summary>
    /// Stores the selection, then asks for team teamIndex+1's garrison army. The highlight below
    /// updates immediately, while the count label and army slots update only inside the callback.
    /// </summary>
    private void OnBtnTeamClick(int teamIndex)
    {
        m_nCurTeamIndex = teamIndex;
        int fightValue = 0;
        m_kFormationManager.GetGarrisonFriendArmy(teamIndex + 1, (object arg) =>
        {
            var formationData = arg as OtherFormationData;
            if (formationData != null)
            {
                // The label shows AllSoliderCount from the returned data.
                fightValue = formationData.AllSoliderCount;
                m_fighting.text = fightValue.ToString();
                UpdateArmy(teamIndex);
            }
            else
            {
                // A null result shows 0 but still refreshes the slots, because they read
                // GetFriendData rather than this callback argument.
                m_fighting.text = "0";
                UpdateArmy(teamIndex);
            }
        });

        for (int i = 0; i < m_kTeamList.Count; ++i)
        {
            // Each tile compares its own fixed index, so only the tile for teamIndex gets the
            // selected button image.
            m_kTeamList[i].Select(m_kTeamList[i].m_nTeamIndex == teamIndex);
        }
    }

    /// <summary>
    /// Role slots get their list position 0-5, and the armament slot gets 6, which selects the
    /// armament branch in SpecArmyItem.UpdateData.
    /// </summary>
    private void UpdateArmy(int teamIndex)
    {
        for (int index = 0; index < m_kArmyList.Count; ++index)
        {
            m_kArmyList[index].UpdateData(teamIndex, index);
        }

        m_kArmament.UpdateData(teamIndex, 6);
    }

    /// <summary>
    /// Reads up to two strategy ids, where a missing or zero id hides that icon; for example, the
    /// list [12] shows icon 1 and hides icon 2. formationData is dereferenced directly, so the team
    /// must have friend data.
    /// </summary>
    private void UpdateStrategy(int teamIndex)
    {
        var formationData = m_kFormationManager.GetFriendData(teamIndex + 1);
        long strategyId1 = formationData.StrategyIdList.Count >= 1 ? formationData.StrategyIdList[0] : 0;
        long strategyId2 = formationData.StrategyIdList.Count >= 2 ? formationData.StrategyIdList[1] : 0;
        if (strategyId1 != 0)
        {
            m_imgStrategy_1.gameObject.SetActive(true);
            m_imgStrategy_1.LoadImage(StrategyModel.Instance.GetIcon(strategyId1));
        }
        else
        {
            m_imgStrategy_1.gameObject.SetActive(false);
        }
        if (strategyId2 != 0)
        {
            m_imgStrategy_2.gameObject.SetActive(true);
            m_imgStrategy_2.LoadImage(StrategyModel.Instance.GetIcon(strategyId2));
        }
        else
        {
            m_imgStrategy_2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The confirmation is offered only when the current team has friend data.
    /// </summary>
    private void OnBtnOtherBackClick()
    {
        var formationData = m_kFormationManager.GetFriendData(m_nCurTeamIndex + 1);
        if (formationData != null)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("Formation_Tip3"), "", "", new YoukiaCore.CallBack<object[]>(ConfirmSendFriendBack));
        }
    }

    /// <summary>
    /// Re-reads the current team at confirm time and sends its RoleUid and TeamId together with the
    /// player's city position as a string; the callback marks m_bInit and rebuilds.
    /// </summary>
    private void ConfirmSendFriendBack(object[] args)
    {
        var data = m_kFormationManager.GetFriendData(m_nCurTeamIndex + 1);
        m_kFormationManager.SendGarrisonSendBackTeam(data.RoleUid, data.TeamId, MapModel.Inst.MyCityPosInt.ToString(), ()=>
        {
            m_bInit = true;
            UpdateData();
        });
    }

    /// <summary>
    /// A draggable team tile: a click selects its team, press-drag-release moves it, and on release
    /// the parent decides whether to swap.
    /// </summary>
    private class SpecTeamItem
    {
        public GameObject m_objItem;
        private RectTransform m_kRectItem;
        private RectTransform m_kRectParent;
        private YoukiaUnity.GUI.AorUI.events.AorUIEventListener m_kListener;
        private CityDefence_Team m_kParent;
        private GameObject m_objArmy;
        private AorImage m_imgBtn;
        private AorImage m_imgFlag;
        /// <summary>
        /// Original flag sprite captured at construction so the player's own teams can get it back
        /// after an ally flag was loaded into the same image.
        /// </summary>
        private Sprite m_sprFlag;
        private Text m_txtName;
        private Text m_txtFightValue;
        private OtherFormationData m_nData;
        /// <summary>
        /// Zero-based slot, fixed at construction and matched against the parent's selected index.
        /// </summary>
        public int m_nTeamIndex;
        private bool m_bDraging;

        public SpecTeamItem(GameObject obj, CityDefence_Team parent, int teamIndex)
        {
            m_objItem = obj;
            m_kRectItem = m_objItem.GetComponent<RectTransform>();
            // The container's rect is used to convert pointer screen positions into local
            // coordinates during a drag.
            m_kRectParent = m_objItem.transform.parent.GetComponent<RectTransform>();
            // Centres the tile in its container; drag release returns it to this spot.
            m_objItem.transform.localPosition = Vector2.zero;
            m_kParent = parent;
            m_nTeamIndex = teamIndex;
            m_kListener = m_objItem.GetComponent<YoukiaUnity.GUI.AorUI.events.AorUIEventListener>();
            m_kListener.onEventClick.AddListener(OnBtnItemClick);
            m_kListener.onEventDown.AddListener(OnItemDragStart);
            m_kListener.onEventDrag.AddListener(OnItemDragging);
            m_kListener.onEventUp.AddListener(OnItemDrapEnd);
            
            m_objArmy = GameUtils.GetChild(m_objItem, "Army");
            m_imgBtn = GameUtils.GetChild<AorImage>(m_objArmy, "Button");
            m_imgFlag = GameUtils.GetChild<AorImage>(m_objArmy, "Flag");
            m_sprFlag = m_imgFlag.sprite;
            m_txtName = GameUtils.GetChild<Text>(m_objArmy, "Txt_Name");
            m_txtFightValue = GameUtils.GetChild<Text>(m_objArmy, "Txt_FightValue");
        }

        /// <summary>
        /// When data is null, hides the army part and disables the listener so an empty tile can't
        /// be clicked or dragged. A team whose RoleUid equals the player's uid keeps the default
        /// flag and hides the name text. Other players' teams load the ally flag and show the
        /// player name.
        /// </summary>
        public void Init(OtherFormationData data)
        {
            m_objItem.SetActive(true);
            m_nData = data;
            if (data != null)
            {
                m_objArmy.SetActive(true);
                m_txtFightValue.text = data.FightValue.ToString();
                if (data.RoleUid == PlayerModel.Inst.Uid)
                {
                    m_txtName.text = string.Format("{0}{1}", Lang.get("MSGQueue_Formation"), data.TeamId);
                    m_txtName.gameObject.SetActive(false);
                    m_imgFlag.sprite = m_sprFlag;
                }
                else
                {
                    m_imgFlag.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "ally_new");
                    m_txtName.gameObject.SetActive(true);
                    m_txtName.text = data.PlayerName;
                }
                m_kListener.enabled = true;
                
            }
            else
            {
                m_objArmy.SetActive(false);
                m_kListener.enabled = false;
            }
        }

        /// <summary>
        /// On press, the tile snaps to the pointer in parent-local space through the UI camera, and
        /// its container is raised.
        /// </summary>
        private void OnItemDragStart(GameObject obj, UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
            m_bDraging = true;
            Vector2 pos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_kRectParent, pointerEventData.position, Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().UICamera, out pos);
            m_objItem.transform.localPosition = pos;
            m_kParent.SetPosAtTopLayer(m_nTeamIndex);
        }

        private void OnItemDragging(GameObject obj, UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
            // The flag stops drag events that arrive after release from moving the tile.
            if (m_bDraging)
            {
                Vector2 pos = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_kRectParent, pointerEventData.position, Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().UICamera, out pos);
                m_objItem.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// ChangeChildPos reads the tile's world position, so it must run before localPosition is
        /// reset to zero; ResetLayer then restores the sibling order.
        /// </summary>
        private void OnItemDrapEnd(GameObject obj, UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
            m_bDraging = false;
            m_kParent.ChangeChildPos(this);
            m_kParent.ResetLayer();
            m_objItem.transform.localPosition = Vector2.zero;
        }

        private void OnBtnItemClick(GameObject obj, UnityEngine.EventSystems.PointerEventData eve)
        {
            m_kParent.OnBtnTeamClick(m_nTeamIndex);
        }

        /// <summary>
        /// Shows sprite btn1 when selected and btn2 otherwise.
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
    }

    /// <summary>
    /// One army-panel slot: positions 0-5 show a role from the team's RoleList, and position 6
    /// shows the team's current armament.
    /// </summary>
    private class SpecArmyItem
    {
        private GameObject m_objItem;
        private CityDefence_Team m_parent;
        private GameObject m_objArmy;
        private Text m_txtName;
        private Text m_txtLv;
        private Text m_txtNum;
        private GameObject m_objModelRoot;
        private AorRawImage m_imgRole;
        private AorImage m_imgState;
        private AorImage m_imgType;
        private GameObject m_objSoilderCount;
        /// <summary>
        /// Seven star objects; a role with Star 3 lights indexes 0, 1 and 2, and any value of 7 or
        /// more lights all seven.
        /// </summary>
        private List<GameObject> m_objStarList = new List<GameObject>();
        /// <summary>
        /// Zero-based team index set by every UpdateData and read by UpdateRole and UpdateArmament.
        /// </summary>
        private int m_nTeamIndex;

        public SpecArmyItem(GameObject obj, CityDefence_Team parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_objArmy = GameUtils.GetChild(m_objItem, "Army");

            for (int i = 0; i < 7; ++i)
            {
                var starObj = GameUtils.GetChild(m_objArmy, string.Format("down/starRoot/{0}", i));
                m_objStarList.Add(starObj);
            }
            m_txtName = GameUtils.GetChild<Text>(m_objArmy, "down/name");
            m_txtLv = GameUtils.GetChild<Text>(m_objArmy, "down/roleInfo/stage/Text");
            m_objSoilderCount = GameUtils.GetChild(m_objArmy, "soldierCount");
            m_txtNum = GameUtils.GetChild<Text>(m_objArmy, "soldierCount/back/Text");
            m_objModelRoot = GameUtils.GetChild(m_objArmy, "ModelRoot");
            m_imgRole = GameUtils.GetChild<AorRawImage>(m_objArmy, "down/roleInfo/image");
            m_imgState = GameUtils.GetChild<AorImage>(m_objArmy, "down/roleInfo/stage");
            m_imgType = GameUtils.GetChild<AorImage>(m_objArmy, "down/roleInfo/soldierType");
        }

        public void UpdateData(int teamIndex, int posIndex)
        {
            m_nTeamIndex = teamIndex;
            // Below 6 is a role position, and anything else takes the armament path.
            if (posIndex < 6)
            {
                UpdateRole(posIndex);
            }
            else
            {
                UpdateArmament();
            }
        }

        private void UpdateRole(int posIndex)
        {
            m_objSoilderCount.SetActive(true);
            var formationData = m_parent.m_kFormationManager.GetFriendData(m_nTeamIndex + 1);
            // RoleList keys are one-based, so position 0 reads key 1; a missing team or role hides
            // the slot.
            if (formationData != null && formationData.RoleList.ContainsKey(posIndex + 1))
            {
                var data = formationData.RoleList[posIndex + 1];
                m_objArmy.SetActive(true);
                m_txtName.text = GameUtils.CommonRoleNameFormat(data.baseConfig, data.Stage);
                m_imgState.gameObject.SetActive(true);
                m_txtLv.text = data.Lv.ToString();
                m_imgRole.LoadImage(data.baseConfig.smallIcon);
                m_imgType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(data.baseConfig.commanderType));
                m_txtNum.text = data.CurrentSoldierCount.ToString();

                int star = data.Star;
                for (int index = 0; index < m_objStarList.Count; ++index)
                {
                    m_objStarList[index].SetActive(index < star);
                }
                UpdateModel(null, data);
                
            }
            else
            {
                UpdateEmpty(0);
            }
        }

        /// <summary>
        /// Clears the previous model, then loads a pooled RoleModel. The loaded model is parented
        /// and scaled only when the model root still exists. RoleModelView is added if the prefab
        /// lacks it, and roleData is preferred over role, but UpdateRole passes null so the summary
        /// data is used.
        /// </summary>
        private void UpdateModel(RoleData roleData, RoleSimpleData role)
        {
            GameUtils.ClearChildren(m_objModelRoot.transform);
            YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", go =>
            {
                if (this == null)
                {
                    GameObject.Destroy(go);
                    return;
                }
                if (m_objModelRoot != null)
                {
                    go.transform.SetParent(m_objModelRoot.transform);
                    go.transform.localPosition = UnityEngine.Vector3.zero;
                    go.transform.localScale = UnityEngine.Vector3.one;
                    // Shrinks the prefab's child named Camera to 0.7 for role models; the armament
                    // model below keeps its camera at its own scale.
                    go.transform.Find("Camera").localScale = UnityEngine.Vector3.one * 0.7f;
                }
                var view = go.GetComponent<RoleModelView>();
                if (view == null)
                {
                    view = go.AddComponent<RoleModelView>();
                }
                if (roleData != null)
                {
                    view.OnInitRoleView(roleData);
                }
                else if(role != null)
                {
                    view.OnInitRoleView(role);
                }
            });
        }

        /// <summary>
        /// Hides the soldier count, stage and level for the armament slot. This item only ever
        /// receives position 6, so the role widgets are never needed again. No team data or no
        /// CurrentArmamentData leaves an empty slot.
        /// </summary>
        private void UpdateArmament()
        {
            m_objSoilderCount.SetActive(false);
            ArmamentData data = null;
            bool bFight = false;
            int openLv = 0;
            var formationData = m_parent.m_kFormationManager.GetFriendData(m_nTeamIndex + 1);
            if(formationData == null)
            {
                bFight = false;
            }
            else
            {
                bFight = formationData.CurrentArmamentData != null;
                data = formationData.CurrentArmamentData;
            }
            m_imgState.gameObject.SetActive(false);
            m_txtLv.gameObject.SetActive(false);
            if (!bFight)
            {
                UpdateEmpty(openLv);
                return;
            }
            m_objArmy.SetActive(data != null);
            if (data != null)
            {
                // The level text's parent is the stage object, which m_imgState already hid above.
                m_txtLv.transform.parent.gameObject.SetActive(false);
                // The "+Star" suffix appears only when Star is nonzero, so Star 2 gives "name+2".
                m_txtName.text = data.BaseData.name + (data.Star == 0 ? "" : "+" + data.Star);

                // Armaments show no stars: with star 0, every star object is hidden.
                int star = 0;
                for (int index = 0; index < m_objStarList.Count; ++index)
                {
                    m_objStarList[index].SetActive(index < star);
                }

                m_imgRole.LoadImage(data.BaseData.icon);
                m_imgType.gameObject.SetActive(false);

                GameUtils.ClearChildren(m_objModelRoot.transform);

                YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", go =>
                {
                    if (this == null)
                    {
                        GameObject.Destroy(go);
                        return;
                    }
                    if (m_objModelRoot != null)
                    {
                        go.transform.SetParent(m_objModelRoot.transform);
                        go.transform.localPosition = UnityEngine.Vector3.zero;
                        go.transform.localScale = UnityEngine.Vector3.one;
                    }
                    var view = go.GetComponent<RoleModelView>();
                    if (view == null)
                    {
                        view = go.AddComponent<RoleModelView>();
                    }
                    // The pooled model is initialised with armament data instead of role data.
                    view.OnInitArmamentView(data);
                });
                return;
            }
            else
            {
                UpdateEmpty(openLv);
            }
        }

        /// <summary>
        /// Empty slot: the whole army part is hidden, and the openLv argument has no effect.
        /// </summary>
        private void UpdateEmpty(int openLv)
        {
            m_objArmy.SetActive(false);
        }
    }
}
