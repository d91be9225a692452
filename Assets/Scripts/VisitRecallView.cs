/*
 * Shows a recall view for a set of formations: a row of team buttons, six role slots plus one
 * armament slot for the selected team, and that team's soldier total, load and two description
 * lines. Through the window's start arguments the opener passes the list of formation ids to show,
 * a callback run with the selected id when recall is pressed, and two optional functions that
 * produce the description text. Data comes from the FormationManager singleton. Team items are
 * cloned from a template as needed and reused, and every selection goes through OnBtnTeamClick.
 * Ambient light is white while the view is open and is restored when CloseView runs.
 */
using System;
using YoukiaCore;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;


public class VisitRecallView : GuiTreeController
{
    /// <summary>
    /// One team button bound to a formation id. It reads its formation from the parent's
    /// FormationManager and forwards clicks on unlocked formations to the parent.
    /// </summary>
    class SpecTeamItem
    {
        private GameObject m_objItem;
        private VisitRecallView m_parent;

        private AorButton m_btnItem;
        private AorImage m_imgBtn;
        private Text m_txtName;

        private AorImage m_imgState;
        private AorImage m_imgTeam;
        private GameObject m_objLock;
        private Text m_txtFightValue;


        /// <summary>
        /// Formation id shown by this item; the parent compares it with the selected id to set the
        /// highlight.
        /// </summary>
        public int m_nFormationIndex;
        private FormationData m_nData;

        public SpecTeamItem(GameObject obj, VisitRecallView parent)
        {
            this.m_objItem = obj;
            this.m_parent = parent;
            // The Button child supplies both the click handler and the image that is swapped for
            // the selection and gray states.
            m_btnItem = GameUtils.GetChild<AorButton>(m_objItem, "Button", true);
            m_btnItem.onClick.AddListener(OnBtnTeamClick);
            m_imgBtn = GameUtils.GetChild<AorImage>(m_objItem, "Button", true);
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Button/Text", true);
            
            m_imgState = GameUtils.GetChild<AorImage>(m_objItem, "Img_State", true);
            m_imgTeam = GameUtils.GetChild<AorImage>(m_objItem, "Flag", true);
            m_objLock = GameUtils.GetChild(m_objItem, "Img_Lock", true);
            m_txtFightValue = GameUtils.GetChild<Text>(m_objItem, "FightValue/Text", true);
        }

        /// <summary>
        /// Shows the item for the given formation id, names it after the id, captions it with a
        /// numeral and fills its fight value. An unlocked formation shows a state icon only when
        /// the icon lookup returns a non-empty name, while a locked one deactivates the whole item.
        /// The Flag image is hidden in both cases.
        /// </summary>
        public void UpdateData(int formationIndex)
        {
            m_objItem.SetActive(true);
            // Names the object after the id; for example, formation 3 becomes "3".
            m_objItem.name = formationIndex.ToString();
            m_nFormationIndex = formationIndex;
            m_txtName.text = GameUtils.GetChineseNumDesc(formationIndex);
            // Indexes FormationDic directly, so the id is expected to be a key there.
            m_nData = m_parent.m_kFormationManager.FormationDic[formationIndex];
            m_txtFightValue.text = m_nData.GetFighting().ToString();
            m_imgState.gameObject.SetActive(false);

            // 未锁，已锁
            if (!m_nData.IsLocked())
            {
                // 未锁
                m_imgBtn.SetGray(false);
                m_objLock.SetActive(false);

                string icon = GameUtils.GetFormationStateIcon(m_nData.CurrentState, GameUtils.GetArmyData(m_nData));
                // An empty icon name means no state badge, and the badge was already hidden above.
                if (icon != "")
                {
                    m_imgState.gameObject.SetActive(true);
                    m_imgState.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", icon);
                }
            }
            else
            {
                // 已锁
                m_objItem.SetActive(false);
                m_objLock.SetActive(true);
                m_imgTeam.SetGray(true);
                m_imgBtn.SetGray(true);
            }
            m_imgTeam.gameObject.SetActive(false);
        }


        /// <summary>
        /// Swaps the button sprite: btn1 for the selected team, btn2 for the rest.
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

        #region 事件绑定
        /// <summary>
        /// A locked formation shows a floating message with its opening level instead of being
        /// selected. m_nData is null until UpdateData has run, and in that case the click goes
        /// straight to the parent.
        /// </summary>
        private void OnBtnTeamClick()
        {
            if (m_nData != null && m_nData.IsLocked())
            {
                int openLv = m_nData.GetFormationOpenLv();
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_TeamNotOpen", openLv), 0.5f, 0f);
                return;
            }
            m_parent.OnBtnTeamClick(m_nFormationIndex);
        }
        #endregion

    }

    /// <summary>
    /// One slot of the army grid. Positions 0 to 5 show a role from the formation and position 6
    /// shows the formation's armament; only formations found in the parent's FormationManager are
    /// filled in.
    /// </summary>
    class SpecArmyItem
    {
        private GameObject m_objItem;
        private VisitRecallView m_parent;

        private GameObject m_objArmy;
        private Text m_txtName;                 // 武将名字
        private Text m_txtNum;                  // 士兵数量
        private Text m_weaponNum;          // 武器数量
        
        private GameObject m_objModelRoot;
        private AorRawImage m_imgRole;          // 武将图标
        private Text m_Level;                 // 武将级别
        private AorImage m_imgType;       // 兵种
        private ItemPref m_weaponType;             // 武器类型
        private GameObject m_objSoilderCount;         // 计数（士兵数量，武器数量）
        
        /// <summary>
        /// Star icons under down/starRoot, named 0 to 6; a star count of n turns on the first n.
        /// </summary>
        private List<GameObject> m_objStarList = new List<GameObject>();

        private int m_nTeamIndex;

        public SpecArmyItem(GameObject obj, VisitRecallView parent)
        {
            this.m_objItem = obj;
            this.m_parent = parent;
            m_objArmy = GameUtils.GetChild(m_objItem, "Army", true);
            // Seven stars are looked up by index name, so the prefab needs children named 0
            // through 6.
            for (int i = 0; i < 7; i++)
            {
                GameObject objStar = GameUtils.GetChild(m_objArmy, "down/starRoot/" + i, true);
                m_objStarList.Add(objStar);
            }
            m_txtName = GameUtils.GetChild<Text>(m_objArmy, "down/name", true);
            m_objSoilderCount = GameUtils.GetChild(m_objArmy, "soldierCount", true);
            m_txtNum = GameUtils.GetChild<Text>(m_objArmy, "soldierCount/back/Text", true);
            m_weaponNum = GameUtils.GetChild<Text>(m_objArmy, "WeaponCount/back/Text", true);
            m_objModelRoot = GameUtils.GetChild(m_objArmy, "ModelRoot", true);
            m_imgRole = GameUtils.GetChild<AorRawImage>(m_objArmy, "down/roleInfo/image", true);
            m_Level = GameUtils.GetChild<Text>(m_objArmy, "down/roleInfo/stage/Level/Text", true);
            m_imgType = GameUtils.GetChild<AorImage>(m_objArmy, "soldierCount/soldierType",true);
            m_weaponType = GameUtils.GetChild<ItemPref>(m_objArmy, "WeaponCount/item", true);
        }

        /// <summary>
        /// Records the team and checks whether it is in FormationDic, then picks the role or the
        /// armament display from the slot position.
        /// </summary>
        public void UpdateData(int teamIndex, int posIndex)
        {
            m_nTeamIndex = teamIndex;
            bool bSelf = m_parent.m_kFormationManager.FormationDic.ContainsKey(teamIndex);
            // The parent passes positions 0 to 5 for the army slots and 6 for the armament slot.
            if (posIndex < 6)
            {
                UpdateRole(posIndex, bSelf);
            }
            else
            {
                UpdateArmament(bSelf);
            }
        }

        // 更新
        private void UpdateRole(int posIndex, bool bSelf)
        {
            // Shows the soldier count block, then fills the slot only for a known formation. A
            // locked or empty position hides the army content through UpdateEmpty; otherwise the
            // name, icon, level, soldier type, soldiers, weapon, stars and model are set.
            m_objSoilderCount.SetActive(true);
            if (bSelf)
            {
                FormationData formationData = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];
                // PositionLv holds the unlock level for each position. It is read before the lock
                // check so it can be passed to UpdateEmpty.
                int openLv = formationData.GetConfig().PositionLv[posIndex];
                if (formationData.IsPositionLocked(posIndex))
                {
                    UpdateEmpty(openLv, true);
                }
                else
                {
                    PositionData data = formationData.PositionDataArray[posIndex];
                    m_objArmy.SetActive(data.roleData != null);
                    if (data.roleData != null)
                    {
                        m_txtName.text = GameUtils._CommonRoleNameFormat(data.roleData, true);
                        m_imgRole.LoadImage(data.roleData.baseConfig.smallIcon, null);
                        m_Level.text = data.roleData.Lv.ToString();
                        m_imgType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(data.roleData.baseConfig.commanderType));
                        // A full count is shown plainly and a count below the maximum is colored
                        // orange; for example, 80 of 100 soldiers shows an orange 80.
                        if (data.roleData.CurrentSoldierCount >= data.roleData.MaxSoldierCount)
                        {
                            m_txtNum.text = data.roleData.CurrentSoldierCount.ToString();
                        }
                        else
                        { 
                            m_txtNum.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_Orange, data.roleData.CurrentSoldierCount.ToString());
                        }
                        m_weaponType.gameObject.SetActive(true);
                        // In cross-server mode the weapon icon is cleared and no count is shown.
                        if (CrossBattleModel.Inst.IsInServer)
                        {
                            m_weaponType.itembase.SetData(0, null, null);
                            m_weaponNum.text = "";
                        }
                        else
                        {
                            // An equip_sid of 0 means no weapon is equipped, so the default weapon
                            // texture for the commander type is shown with a count of 0.
                            if (data.roleData.CurrentEquipInfo.equip_sid == 0)
                            {
                                m_weaponType.itembase.SetData(0, GameUtils.GetWeaponTexture(data.roleData.baseConfig.commanderType));
                                m_weaponNum.text = "0";
                            }
                            else
                            {
                                m_weaponType.SetData(data.roleData.CurrentEquipInfo, true, false);
                                m_weaponNum.text = data.roleData.CurrentEquipInfo.equip_count.ToString();
                            }
                        }
                        int star = data.roleData.Star;
                        // Example: Star 3 turns on stars 0, 1 and 2 and hides stars 3 to 6.
                        for (int i = 0; i < m_objStarList.Count; i++)
                        {
                            m_objStarList[i].SetActive(i < star);
                        }

                        UpdateModel(data.roleData, null);
                    }
                    else
                    {
                        UpdateEmpty(openLv, true);
                    }
                }
            }
        } 

        // 模型
        private void UpdateModel(RoleData roleData, RoleSimpleData role)
        {
            // Old model children are cleared before the async load, and the loaded prefab is
            // parented under ModelRoot when the callback runs.
            GameUtils.ClearChildren(m_objModelRoot.transform);
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", (GameObject go) =>
            {
                if (this == null)  //界面关闭，销毁资源
                {
                    GameObject.Destroy(go);
                    return;
                }
                // Resets the model's position and scale under the root and shrinks its camera to
                // 0.7.
                if (m_objModelRoot != null)
                {
                    go.transform.SetParent(m_objModelRoot.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    go.transform.Find("Camera").localScale = Vector3.one * 0.7f;
                }
                // Adds RoleModelView when the prefab lacks one, then initialises it from whichever
                // of the two role arguments is non-null; if both are null, the view is left
                // uninitialised.
                RoleModelView view = go.GetComponent<RoleModelView>();
                if (view == null)
                {
                    view = go.AddComponent<RoleModelView>();
                }
                if (roleData != null)
                {
                    view.OnInitRoleView(roleData, true);
                }
                else if (role != null)
                {
                    view.OnInitRoleView(role , true);
                }
            });
        }

        /// <summary>
        /// Fills the armament slot with the soldier count hidden. The slot opens only when the
        /// formation is known, its armament position is unlocked and it has armament data;
        /// otherwise UpdateEmpty hides the content. An open slot shows the armament's name and icon
        /// with no stars, level or soldier type, and loads the role model prefab initialised with
        /// the armament.
        /// </summary>
        private void UpdateArmament(bool bSelf)
        {
            m_objSoilderCount.SetActive(false);
            ArmamentData data = null;
            bool bOpen = false;
            int openLv = 0;
            if (bSelf)
            {
                FormationData formationData = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];
                openLv = formationData.GetConfig().ArmamentLv;
                data = formationData.CurrentArmamentData;
                bOpen = !formationData.IsArmymentPositionLocked() && data != null;
            }

            if (!bOpen)
            {
                UpdateEmpty(openLv, bSelf);
                return;
            }

            m_objArmy.SetActive(data != null);
            if (data != null)
            {
                string starstr = data.Star == 0 ? "" : "+" + data.Star.ToString();
                m_txtName.text = data.BaseData.name;
                // Armament shows zero stars, so this loop turns every star off.
                int star = 0;
                for (int i = 0; i < m_objStarList.Count; i++)
                {
                    m_objStarList[i].SetActive(i < star);
                }
                m_imgRole.LoadImage(data.BaseData.icon, null);
                // The level text sits under a parent object, and that parent is hidden as a whole.
                m_Level.transform.parent.gameObject.SetActive(false);
                m_imgType.gameObject.SetActive(false);


                GameUtils.ClearChildren(m_objModelRoot.transform);
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", (GameObject go) =>
                {
                    if (this == null)  //界面关闭，销毁资源
                    {
                        GameObject.Destroy(go);
                        return;
                    }
                    if (m_objModelRoot != null)
                    {
                        go.transform.SetParent(m_objModelRoot.transform);
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                        go.transform.Find("Camera").localScale = Vector3.one * 0.7f;
                    }
                   RoleModelView view = go.GetComponent<RoleModelView>();
                   if (view == null)
                   {
                       view = go.AddComponent<RoleModelView>();
                   }
                   view.OnInitArmamentView(data);
                });
            }
            else
            {
                // 空的
                UpdateEmpty(openLv, bSelf);
            }
        }

        // 锁 + 空位
        private void UpdateEmpty(int openLv, bool bSelf)
        {
            // Locked and empty slots are handled the same way, by hiding the army content; openLv
            // and bSelf do not change the result.
            m_objArmy.SetActive(false);
        }
    }

    AorButton m_btnClose;
    AorWindowBase m_kAorWindow;
    /// <summary>
    /// Taken from StartArgs[1]; called with the selected formation id when recall is pressed.
    /// </summary>
    CallBack<int> m_kBtnFunc; // 按钮点击回调
    /// <summary>
    /// Taken from the optional StartArgs[2] and StartArgs[3]. Each maps the selected id to a
    /// description line, and a missing one leaves its line empty.
    /// </summary>
    Func<int, string> m_kUpDescFunc; // 描述文字
    Func<int, string> m_kDownDescFunc;   // 描述文字


    private GameObject m_objTeamRoot;
    /// <summary>
    /// Inactive template that is cloned under the team grid for each team item.
    /// </summary>
    private GameObject m_objTeamTemp;

    /// <summary>
    /// Slot 6 of the army grid, kept apart from the six role slots in m_kArmyList.
    /// </summary>
    private SpecArmyItem m_kArmament;

    private AorButton m_btnRecall;
    private Text m_txtFightValue;
    private Text m_txtBoard;
    private Text m_txtSpeed;
    private Text m_txtUpDesc;
    private Text m_txtDownDesc;

    /// <summary>
    /// Ids of the formations currently shown, in button order; the first one is the default
    /// selection.
    /// </summary>
    private List<int> m_nShowTeams = new List<int>();
    /// <summary>
    /// Team items grow to the largest count shown so far; extra items are hidden, never removed.
    /// </summary>
    private List<SpecTeamItem> m_kTeamList = new List<SpecTeamItem>();
    private List<SpecArmyItem> m_kArmyList = new List<SpecArmyItem>();
    private FormationManager m_kFormationManager;

    /// <summary>
    /// Selected formation id; 0 means nothing has been chosen yet.
    /// </summary>
    private int m_nCurTeamIndex;
    /// <summary>
    /// Ambient light saved on open so that CloseView can put it back.
    /// </summary>
    private Color m_ambientLight;
    /// <summary>
    /// When true, the next UpdateData selects the first shown id instead of keeping the current
    /// one. It is set on creation and by the refresh event, and cleared at the end of UpdateData.
    /// </summary>
    private bool m_bInit = true;

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        // Saves the scene's ambient light and sets it to white before the view is built.
        m_ambientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;
        Init();
        // Both listeners are removed in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationRecallUIClose, OnReceiveCloseView);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationRecallUIRefresh, OnReceiveRefreshView);
    }

    protected override void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationRecallUIClose, OnReceiveCloseView);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationRecallUIRefresh, OnReceiveRefreshView);

        base.OnDestroy();
    }

    // 收到关闭面板事件的监听
    private void OnReceiveCloseView(params object[] args)
    {
        CloseView();
    }

    // 重现刷新面板
    private void OnReceiveRefreshView(params object[] args)
    {
        m_bInit = true;
        // The refresh event's first argument is the new list of ids. m_bInit is set first so the
        // selection goes back to the list's first entry.
        List<int> showTeams = args[0] as List<int>;
        UpdateData(showTeams);
    }
    /// <summary>
    /// 关闭面板方法
    /// </summary>
    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.VisitRecallView);
        // Restores the ambient light saved in Initialization.
        RenderSettings.ambientLight = m_ambientLight;
    }

    private void Init()
    {
        // 队伍
        m_objTeamRoot = GameUtils.GetChild(gameObject, "Garrison/Team/Grid", true);
        m_objTeamTemp = GameUtils.GetChild(gameObject, "Garrison/Team/TeamItem", true);
        // The template stays inactive; UpdateTeam creates the clones.
        m_objTeamTemp.SetActive(false);

        //战斗力
        m_txtFightValue = GameUtils.GetChild<Text>(gameObject, "Garrison/Army/FightValue/InfoRoot/soldierCountBg/soldierCount", true);
        m_txtBoard = GameUtils.GetChild<Text>(gameObject,"Garrison/Army/FightValue/InfoRoot/zizhong",true);
        m_txtSpeed = GameUtils.GetChild<Text>(gameObject, "Garrison/Army/FightValue/InfoRoot/speed", true);

        // 阵型
        for (int i = 0; i < 6; i++)
        {
            // Army slots 0 to 5 are children named by index under Garrison/Army.
            GameObject obj = GameUtils.GetChild(gameObject, string.Format("Garrison/Army/{0}", i), true);
            SpecArmyItem item = new SpecArmyItem(obj, this);
            m_kArmyList.Add(item);
        }

        // 神兵
        GameObject objArmament = GameUtils.GetChild(gameObject, string.Format("Garrison/Army/{0}", 6), true);
        m_kArmament = new SpecArmyItem(objArmament, this);

        m_btnRecall = GameUtils.GetChild<AorButton>(gameObject, "Garrison/Op/Self/Btn_Recall", true);
        m_btnRecall.onClick.AddListener(OnBtnRecallClick);

        m_txtUpDesc = GameUtils.GetChild<Text>(gameObject, "Garrison/Op/Desc/Txt_Time", true);
        m_txtDownDesc = GameUtils.GetChild<Text>(gameObject, "Garrison/Op/Desc/Txt_Award", true);

        // Fetched before UpdateData, because every item reads formations through the parent.
        m_kFormationManager = FormationManager.Instance;
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn", true);
        m_btnClose.onClick.AddListener(CloseView);

        m_kAorWindow = GetComponent<AorWindowBase>();
        // StartArgs[0] and StartArgs[1] are read without a length check, while the description
        // functions are taken only when the opener passed them.
        m_nShowTeams = m_kAorWindow.StartArgs[0] as List<int>;
        m_kBtnFunc = m_kAorWindow.StartArgs[1] as CallBack<int>;

        if (m_kAorWindow.StartArgs.Length > 2)
        {
            m_kUpDescFunc = m_kAorWindow.StartArgs[2] as Func<int, string>;
        }
        if(m_kAorWindow.StartArgs.Length > 3)
        {
            m_kDownDescFunc = m_kAorWindow.StartArgs[3] as Func<int, string>;
        }
        
        // Fills the view for the first time; m_bInit is still true, so the first id is selected.
        UpdateData(m_nShowTeams);
    }

    /// <summary>
    /// Rebuilds the team row and selects a team. Example: with ids 3 and 5, opening selects 3.
    /// After a click on 5, a call with m_bInit false keeps 5, while the refresh event sets m_bInit
    /// and goes back to 3. The list must be non-empty because its first entry is read.
    /// </summary>
    public void UpdateData(List<int> formationIds)
    {
        m_nShowTeams = formationIds;
        UpdateTeam();

        if (m_bInit)
        {
            m_nCurTeamIndex = m_nShowTeams[0];
        }
        m_nCurTeamIndex = m_nCurTeamIndex == 0 ? m_nShowTeams[0] : m_nCurTeamIndex;         // 首次时m_nCurTeamIndex=0 取 m_nShowTeams[0]
        OnBtnTeamClick(m_nCurTeamIndex);
        m_bInit = false;
    }

    /// <summary>
    /// Re-selects the current team without touching the team row, falling back to the first id as
    /// UpdateData does.
    /// </summary>
    public void UpdateArmy()
    {
        if (m_bInit)
        {
            m_nCurTeamIndex = m_nShowTeams[0];
        }
        m_nCurTeamIndex = m_nCurTeamIndex == 0 ? m_nShowTeams[0] : m_nCurTeamIndex;
        OnBtnTeamClick(m_nCurTeamIndex);
    }


    /// <summary>
    /// Example: with 4 existing items and 2 ids, items 0 and 1 are updated and items 2 and 3 are
    /// hidden; with 5 ids, one more item would be cloned from the template.
    /// </summary>
    private void UpdateTeam()
    {
        int teamCount = 0;
        teamCount = m_nShowTeams.Count;

        for (int i = 0; i < teamCount; i++)
        {
            if (m_kTeamList.Count <= i)
            {
                GameObject obj = GameUtils.addChild(m_objTeamTemp, m_objTeamRoot.transform, true);
                SpecTeamItem item = new SpecTeamItem(obj, this);
                m_kTeamList.Add(item);
            }
            m_kTeamList[i].UpdateData(m_nShowTeams[i]);
        }

        for (int i = teamCount; i < m_kTeamList.Count; i++)
        {
            m_kTeamList[i].HideItem();
        }
    }

    /// <summary>
    /// Passes the team to the six role slots with positions 0 to 5 and to the armament slot with
    /// position 6.
    /// </summary>
    private void UpdateArmy(int teamIndex)
    {
        for (int j = 0; j < m_kArmyList.Count; j++)
        {
            m_kArmyList[j].UpdateData(teamIndex, j);
        }
        m_kArmament.UpdateData(teamIndex, 6);
    }

    /// <summary>
    /// Every selection ends here. It stores the id, redraws the army slots and highlights the
    /// matching team button, then sets the soldier total, load and speed text and refreshes the
    /// descriptions. The id must be a key of FormationDic.
    /// </summary>
    private void OnBtnTeamClick(int teamIndex)
    {
        m_nCurTeamIndex = teamIndex;
        UpdateArmy(teamIndex);
        for (int i = 0; i < m_kTeamList.Count; i++)
        {
            m_kTeamList[i].Select(m_kTeamList[i].m_nFormationIndex == teamIndex);
        }

        FormationData teamData = m_kFormationManager.FormationDic[teamIndex];
        m_txtFightValue.text = teamData.GetSoldierInFormation(false).ToString();

        int board = teamData.GetBearLoad();
        m_txtBoard.text = board.ToString();
        m_txtSpeed.text = "50";
        OnTimer();
    }
    // 上下描述
    private void OnTimer()
    {
        // Each line is filled by its function for the current id, or cleared when no function was
        // passed.
        if (m_kUpDescFunc != null)
        {
            m_txtUpDesc.text = m_kUpDescFunc(m_nCurTeamIndex);
        }
        else
        {
            m_txtUpDesc.text = "";
        }
        if (m_kDownDescFunc != null)
        {
            m_txtDownDesc.text = m_kDownDescFunc(m_nCurTeamIndex);
        }
        else
        {
            m_txtDownDesc.text = "";
        }
    }
    private void OnBtnRecallClick()
    {
        // Hands the selected id to the opener's callback, which decides what recall does.
        m_kBtnFunc(m_nCurTeamIndex);
    }
}
