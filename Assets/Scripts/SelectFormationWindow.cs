/*
 * Shows a formation-picking window. On open it saves the scene ambient light and forces it to
 * white, parses its start arguments, and asynchronously loads an info prefab that the nested
 * Garrison class wires up. Garrison builds one SpecTeamItem tab per formation in
 * FormationManager.FormationDic, plus six role SpecArmyItem slots and one armament slot, and
 * selecting a tab redraws those slots, the stats and the cost or destination panel. The window
 * subscribes to global events only after the prefab loads, and it forwards formation and level-up
 * events to Garrison. Pressing Go runs OnBtnSelfGo, then JudgeCrossRes, then ExecuteGoOutToBattle,
 * which hands the chosen formation index to the caller's callback and may close the window one
 * frame later, restoring the saved light.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Resource;
using FrameWork;
public class SelectFormationWindow : GuiTreeController
{
    /// <summary>
    /// Invoked with the chosen formation index when the player confirms Go. It comes from
    /// StartArgs[1] and may be null, and the Go flow checks for that.
    /// </summary>
    public CallBack<int> m_callBack;
    /// <summary>
    /// Cost shown against the player's Res_Pve count in the level-entry mode. It is read from
    /// StartArgs[4] only when m_bShowCost is false and otherwise stays 0.
    /// </summary>
    public int m_LevelDetailCost;
    /// <summary>
    /// Target tile for a map march, set only when m_bShowCost is true. In that mode UpdateInfo
    /// reads its u, v and spriteId, and JudgeCrossRes tests it against null.
    /// </summary>
    public TileMapData45R mMapTileData45R;
    public MapTileView mMapTileView;
    /// <summary>
    /// Ambient light captured in Initialization before it is overwritten, so that CloseView can put
    /// it back.
    /// </summary>
    Color m_ambientLight;
    /// <summary>
    /// Null until the info prefab has loaded. The handlers that dereference it are subscribed only
    /// after it has been assigned.
    /// </summary>
    Garrison m_kGarrison;
    //InFo
    AorButton m_btnClose;
    AorRawImage m_imgBg;
    /// <summary>
    /// When non-empty, replaces the Go button's label text in Garrison's constructor.
    /// </summary>
    public string m_btnName = "";
    /// <summary>
    /// When false, the level-entry mode leaves the window open after the callback has been invoked.
    /// </summary>
    public bool m_closeUI = true;
    /// <summary>
    /// Passed to Garrison as _type. Only the GongJi value changes the Go flow.
    /// </summary>
    public PlayerMapFunc type = PlayerMapFunc.BuDuiChaKan;
    AorWindowBase m_kAorWindow;
    GameObject m_objInfo;
    GameObject m_objGarrison;
    private int flightPower;
    private int MonsterPower;


    /// <summary>
    /// Chooses between the two start-argument layouts and the two info modes. True means a map
    /// march with destination and march time, and false means a level entry with a Res_Pve cost.
    /// </summary>
    public bool m_bShowCost = false;
    /// <summary>
    /// Formation Garrison selects when it first draws. A PVE index is remapped to Defence there.
    /// </summary>
    public int m_NeedShowFormationIndex = 0;
    /// <summary>
    /// Order matters here. StartArgs are parsed before the async load is started, so Garrison's
    /// constructor already sees m_btnName, m_bShowCost and type when the callback builds it.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        m_ambientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        m_objInfo = GameUtils.GetChild(gameObject, "Info");
        m_imgBg = GameUtils.GetChild<AorRawImage>(gameObject, "RawImage");
        m_imgBg.LoadImage("Textures/bg/bg_formation2");

        m_kAorWindow = GetComponent<AorWindowBase>();
        // StartArgs[0] picks the layout. With cost shown, [1] is the callback, [2] the tile data,
        // [3] the tile view, [4] the button name and an optional [5] the map function. Otherwise
        // [2] to [5] are an optional button name, close flag, level cost and formation index, each
        // read only if the array is long enough. For example, a 4-element array sets the name and
        // close flag but leaves the cost and the index at 0.
        m_bShowCost = (bool)m_kAorWindow.StartArgs[0];
        // Uses as rather than a cast, so a missing or mismatched callback simply leaves m_callBack
        // null.
        m_callBack = m_kAorWindow.StartArgs[1] as YoukiaCore.CallBack<int>;
        if (m_bShowCost == true)
        {
            mMapTileData45R = m_kAorWindow.StartArgs[2] as TileMapData45R;
            mMapTileView = m_kAorWindow.StartArgs[3] as MapTileView;
            m_btnName = (string)m_kAorWindow.StartArgs[4];
            if (m_kAorWindow.StartArgs.Length > 5)
            {
                type = (PlayerMapFunc)m_kAorWindow.StartArgs[5];
            }
        }
        else
        {
            if (m_kAorWindow.StartArgs.Length > 2)
            {
                m_btnName = (string)m_kAorWindow.StartArgs[2];
            }
            if (m_kAorWindow.StartArgs.Length > 3)
            {
                m_closeUI = (bool)m_kAorWindow.StartArgs[3];
            }

            if (m_kAorWindow.StartArgs.Length > 4)
            {
                m_LevelDetailCost = (int)m_kAorWindow.StartArgs[4];
            }
            if (m_kAorWindow.StartArgs.Length > 5)
            {
                m_NeedShowFormationIndex = (int)m_kAorWindow.StartArgs[5];
            }
        }

        // The load completes later, possibly after this window has been destroyed. The callback
        // therefore checks the destroyed state and destroys the new instance instead of parenting
        // it to a dead object.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/FormationView/SelectFormationWindow_Info", (obj) =>
        {
            // On a null result no Garrison is created and no global events are subscribed, so the
            // window shows only its background and close button.
            if (obj == null)
            {
                // 强行返回
                return;
            }
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper fobj = (obj as FResourceRefKeeper);
            // Parenting with worldPositionStays false keeps the prefab's local layout under the
            // Info node.
            fobj.transform.SetParent(m_objInfo.transform, false);
            m_objGarrison = fobj.gameObject;
            // Garrison is built only after parenting, so all of its child-path lookups run on the
            // live prefab. UpdateData then performs the first full draw.
            m_kGarrison = new Garrison(m_objGarrison, this, m_bShowCost, m_NeedShowFormationIndex, type);
            m_kGarrison.UpdateData();
            // Subscribing here rather than in Initialization keeps the formation-update and
            // level-up handlers from running while m_kGarrison is still null. Both close events
            // share one handler.
            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
            YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, OnReceiveRoleLvUpdate);
            YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
            YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CloseSelectFormation, OnReceieveCloseView);
        });
    }

    /// <summary>
    /// Removes all four handlers even when the load never finished, in which case nothing was
    /// added.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_kGarrison != null)
        {
            m_kGarrison.OnDestroy();
        }
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, OnReceiveRoleLvUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CloseSelectFormation, OnReceieveCloseView);
        PopViewManager.Instance.ClearAloneShowFloatText();
        base.OnDestroy();
    }

    void OnReceieveCloseView(params object[] args)
    {
        CloseView();
    }

    private void OnReceiveFormationUpdate(params object[] objs)
    {
        // Full refresh: rebuilds the tabs and reselects the current formation.
        m_kGarrison.UpdateData();
    }

    void OnReceiveRoleLvUpdate(params object[] objs)
    {
        // Lighter refresh for level-ups: reselects the current team without rebuilding the tabs.
        m_kGarrison.UpdateArmy();
    }

    /// <summary>
    /// Closes through the window manager and then restores the ambient light captured in
    /// Initialization. This is reached from the close button, both global close events, the
    /// position button and the post-Go delay.
    /// </summary>
    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SelectFormationWindow);
		RenderSettings.ambientLight = m_ambientLight;
    }

    /// <summary>
    /// Owns the info prefab's widgets and the per-tab and per-slot views. All formation data is
    /// read from FormationManager.Instance.FormationDic keyed by formation index, and
    /// m_nCurTeamIndex is the shared selection that every button acts on.
    /// </summary>
    class Garrison
    {
        /// <summary>
        /// One tab in the team grid, bound to a formation index. Clicks on unlocked tabs are
        /// forwarded to Garrison.OnBtnTeamClick.
        /// </summary>
        class SpecTeamItem
        {
            GameObject m_objItem;
            Garrison m_parent;

            AorButton m_btnItem;
            AorImage m_imgBtn;
            Text m_txtName;
            AorImage m_imgState;
            AorImage m_imgTeam;
            GameObject m_objLock;

            /// <summary>
            /// Index this tab currently shows. Garrison compares it with the selection to choose
            /// the highlight sprite.
            /// </summary>
            public int m_nFormationIndex;
            FormationData m_nData;

            public SpecTeamItem(GameObject obj, Garrison parent)
            {
                m_objItem = obj;
                m_parent = parent;
                m_btnItem = GameUtils.GetChild<AorButton>(m_objItem, "Button");
                m_btnItem.onClick.AddListener(OnBtnTeamClick);
                m_imgBtn = GameUtils.GetChild<AorImage>(m_objItem, "Button");
                m_txtName = GameUtils.GetChild<Text>(m_objItem, "Button/Text");
                m_imgState = GameUtils.GetChild<AorImage>(m_objItem, "Img_State");
                m_imgTeam = GameUtils.GetChild<AorImage>(m_objItem, "Flag");
                m_objLock = GameUtils.GetChild(m_objItem, "Img_Lock");
            }


            /// <summary>
            /// Tabs are reused across refreshes, so every visible state is set explicitly on each
            /// call: the object is reactivated and renamed to its index, and the state icon is
            /// hidden before it may be shown again. The FormationDic indexer needs formationIndex
            /// to exist, and UpdateTeam passes only existing keys.
            /// </summary>
            public void UpdateData(int formationIndex)
            {
                m_objItem.SetActive(true);
                m_objItem.name = formationIndex.ToString();
                m_nFormationIndex = formationIndex;
                m_txtName.text = GameUtils.GetChineseNumDesc(formationIndex);
                m_nData = m_parent.m_kFormationManager.FormationDic[formationIndex];
                m_imgState.gameObject.SetActive(false);
                if (!m_nData.IsLocked())
                {
                    m_imgBtn.SetGray(false);
                    m_objLock.SetActive(false);
                    // The state icon depends on both the formation's current state and its army
                    // data. An icon is loaded only when a sprite name comes back.
                    string stateIcon = GameUtils.GetFormationStateIcon(m_nData.CurrentState, GameUtils.GetArmyData(m_nData));
                    if (stateIcon != "")
                    {
                        m_imgState.gameObject.SetActive(true);
                        m_imgState.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", stateIcon);
                    }
                }
                else
                {
                    // Locked tabs are grayed but stay clickable. OnBtnTeamClick then shows the
                    // unlock level instead of selecting the tab.
                    m_objLock.SetActive(true);
                    m_imgTeam.SetGray(true);
                    m_imgBtn.SetGray(true);
                }

                m_imgTeam.gameObject.SetActive(false);
            }

            /// <summary>
            /// Swaps between two atlas sprites. OnBtnTeamClick calls this on every pooled tab, so a
            /// tab whose index matches shows btn1 and all others show btn2.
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

            /// <summary>
            /// Used for pooled tabs beyond the current formation count. They keep their previous
            /// index and data.
            /// </summary>
            public void HideItem()
            {
                m_objItem.SetActive(false);
            }

            private void OnBtnTeamClick()
            {
                // m_nData is null before the first UpdateData, and in that case the click passes
                // straight through to the parent.
                if (m_nData != null && m_nData.IsLocked())
                {
                    int openLv = m_nData.GetFormationOpenLv();
                    PopViewManager.Instance.ShowFloatView(Lang.get("Formation_TeamNotOpen", openLv));
                    return;
                }
                m_parent.OnBtnTeamClick(m_nFormationIndex);
            }
        }

        /// <summary>
        /// One slot view. The same class serves the six role positions 0 to 5 and the armament slot
        /// 6, and posIndex in UpdateData chooses which drawing path runs.
        /// </summary>
        class SpecArmyItem
        {
            GameObject m_objItem;
            Garrison m_parent;

            GameObject m_objArmy;
            Text m_txtName;
            Text m_txtNum;
            Text m_weaponNum;
            GameObject m_objModelRoot;
            AorRawImage m_imgRole;
            Text m_Level;
            AorImage m_imgType;
            ItemPref m_weaponType;
            GameObject m_objSoilderCount;
            List<GameObject> m_objStarList = new List<GameObject>();


            /// <summary>
            /// Team last drawn. UpdateRole and UpdateArmament use it to index FormationDic.
            /// </summary>
            int m_nTeamIndex;


            public SpecArmyItem(GameObject obj, Garrison parent)
            {
                m_objItem = obj;
                m_parent = parent;
                m_objArmy = GameUtils.GetChild(m_objItem, "Army");


                // Seven star objects are found by child names 0 to 6. A star value n then shows
                // the first n of them.
                for (int star = 0; star < 7; star++)
                {
                    GameObject objStar = GameUtils.GetChild(m_objArmy, string.Format("down/starRoot/{0}", star));
                    m_objStarList.Add(objStar);
                }
                m_txtName = GameUtils.GetChild<Text>(m_objArmy, "down/name");
                m_objSoilderCount = GameUtils.GetChild(m_objArmy, "soldierCount");
                m_txtNum = GameUtils.GetChild<Text>(m_objArmy, "soldierCount/back/Text");
                m_weaponNum = GameUtils.GetChild<Text>(m_objArmy, "WeaponCount/back/Text");
                m_objModelRoot = GameUtils.GetChild(m_objArmy, "ModelRoot");
                m_imgRole = GameUtils.GetChild<AorRawImage>(m_objArmy, "down/roleInfo/image");
                m_Level = GameUtils.GetChild<Text>(m_objArmy, "down/roleInfo/stage/Level/Text");
                m_imgType = GameUtils.GetChild<AorImage>(m_objArmy, "soldierCount/soldierType");
                m_weaponType = GameUtils.GetChild<ItemPref>(m_objArmy, "WeaponCount/item");
            }

            public void UpdateData(int teamIndex, int posIndex)
            {
                m_nTeamIndex = teamIndex;
                // True only when the team exists in FormationDic. Role slots draw nothing further
                // when it is false, and the armament slot is hidden.
                bool bSelf = m_parent.m_kFormationManager.FormationDic.ContainsKey(teamIndex);
                // Positions below 6 are roles, and Garrison passes 6 for the armament slot.
                if (posIndex < 6)
                {
                    UpdateRole(posIndex, bSelf);
                }
                else
                {
                    UpdateArmament(bSelf);
                }
            }

            void UpdateRole(int posIndex, bool bSelf)
            {
                m_objSoilderCount.SetActive(true);
                if (bSelf == true)
                {
                    FormationData curData = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];
                    // The unlock level is read before the lock check, so both the locked branch
                    // and the empty branch can pass it on.
                    int openLv = curData.GetConfig().PositionLv[posIndex];
                    if (curData.IsPositionLocked(posIndex))
                    {
                        UpdateEmpty(openLv, true);
                        return;
                    }
                    PositionData localData = curData.PositionDataArray[posIndex];
                    // The slot is visible only when a role occupies this position.
                    m_objArmy.SetActive(localData.roleData != null);
                    if (localData.roleData != null)
                    {
                        m_txtName.text = GameUtils.CommonRoleNameFormat(localData.roleData);
                        m_imgRole.LoadImage(localData.roleData.baseConfig.smallIcon, null);
                        m_Level.text = localData.roleData.Lv.ToString();
                        m_imgType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(localData.roleData.baseConfig.commanderType));
                        // Full or overfull soldier counts are shown plain, and lower counts are
                        // shown orange. For example, 100 of 100 is plain, while 80 of 100 shows an
                        // orange 80.
                        if (localData.roleData.CurrentSoldierCount >= localData.roleData.MaxSoldierCount)
                        {
                            m_txtNum.text = localData.roleData.CurrentSoldierCount.ToString();
                        }
                        else
                        {
                            m_txtNum.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_Orange, localData.roleData.CurrentSoldierCount.ToString());
                        }
                        m_weaponType.gameObject.SetActive(true);

                        // In cross-server mode the weapon widget is cleared and its count blanked.
                        // Otherwise an equip_sid of 0 means no weapon: the commander type's
                        // default weapon texture is shown with count 0, and any other id shows the
                        // equipped item and its count.
                        if (CrossBattleModel.Inst.IsInServer)
                        {
                            m_weaponType.itembase.SetData(0,null,null);
                            m_weaponNum.text = "";
                        }
                        else
                        {
                            if (localData.roleData.CurrentEquipInfo.equip_sid == 0)
                            {
                                m_weaponType.itembase.SetData(0, GameUtils.GetWeaponTexture(localData.roleData.baseConfig.commanderType), null);
                                m_weaponNum.text = "0";
                            }
                            else
                            {
                                m_weaponType.SetData(localData.roleData.CurrentEquipInfo, true);
                                m_weaponNum.text = localData.roleData.CurrentEquipInfo.equip_count.ToString();
                            }
                        }
                        
                        // With Star 3, star objects 0 to 2 are shown and 3 to 6 are hidden. A star
                        // value of 7 or more shows all seven.
                        int star = localData.roleData.Star;
                        for (int i = 0; i < m_objStarList.Count; i++)
                        {
                            if (i < star)
                            {
                                m_objStarList[i].SetActive(true);
                            }
                            else
                            {
                                m_objStarList[i].SetActive(false);
                            }
                        }

                        UpdateModel(localData.roleData, null);
                    } else
                    {
                        UpdateEmpty(openLv, true);
                    }
                }
            }


            /// <summary>
            /// Old models are cleared at once, and the pooled RoleModel prefab arrives
            /// asynchronously. The callback checks m_objModelRoot before parenting, then
            /// initializes the view from whichever of roleData or role is non-null, preferring
            /// roleData.
            /// </summary>
            private void UpdateModel(RoleData roleData, RoleSimpleData role)
            {
                GameUtils.ClearChildren(m_objModelRoot.transform);
                Action<GameObject> loadFinish = (go) =>
                {
                    if (this == null)
                    {
                        GameObject.Destroy(go);
                        return;
                    }
                    if (m_objModelRoot != null)
                    {
                        go.transform.SetParent(m_objModelRoot.transform);
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                        // Expects a child named Camera on the prefab and scales it to 0.7.
                        go.transform.Find("Camera").localScale = Vector3.one * 0.7f;
                    }

                    // A pooled instance may already carry RoleModelView, so the component is added
                    // only when it is missing.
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
                };
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", loadFinish.Invoke);
            }

            /// <summary>
            /// The slot opens only when the formation exists, its armament position is unlocked and
            /// armament data is present. A missing formation leaves openLv at 0.
            /// </summary>
            void UpdateArmament(bool bSelf)
            {
                m_objSoilderCount.SetActive(false);
                ArmamentData armament = null;
                bool bOpen = false;
                int openLv = 0;
                if (bSelf == true)
                {
                    FormationData curData = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];
                    openLv = curData.GetConfig().ArmamentLv;
                    armament = curData.CurrentArmamentData;
                    bOpen = (!curData.IsArmymentPositionLocked()) && (armament != null);
                }
                if (bOpen == false)
                {
                    UpdateEmpty(openLv, bSelf);
                }
                else
                {
                    // 有兵种才显示
                    m_objArmy.SetActive(armament != null);
                    if (armament != null)
                    {
                        // Builds the name suffix: Star 0 gives none, and Star 2 gives "+2" after
                        // the base name.
                        string starStr = armament.Star == 0 ? "" : "+" + armament.Star.ToString();
                        m_txtName.text = armament.BaseData.name + starStr;

                        // The star count is fixed at 0 here, so the loop hides all seven star
                        // objects for the armament slot.
                        int star = 0;
                        for (int i = 0; i < m_objStarList.Count; i++)
                        {
                            if (i < star)
                            {
                                m_objStarList[i].SetActive(true);
                            }
                            else
                            {
                                m_objStarList[i].SetActive(false);
                            }
                        }

                        m_imgRole.LoadImage(armament.BaseData.icon, null);
                        // Hides the level badge and the soldier-type icon that role slots use.
                        // This instance is only ever used for slot 6, so nothing turns them back
                        // on.
                        m_Level.transform.parent.gameObject.SetActive(false);
                        m_imgType.gameObject.SetActive(false);
                        {
                            // Same pooled-model pattern as UpdateModel, but the view is
                            // initialized as armament.
                            GameUtils.ClearChildren(m_objModelRoot.transform);
                            Action<GameObject> loadFinish = (go) =>
                            {
                                if (this == null)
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

                                RoleModelView modelView = go.GetComponent<RoleModelView>();
                                if (modelView == null)
                                {
                                    modelView = go.AddComponent<RoleModelView>();
                                }
                                modelView.OnInitArmamentView(armament);
                            };
                            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", loadFinish.Invoke);
                        }
                    }
                    else
                    {
                        UpdateEmpty(openLv, bSelf);
                    }
                }

            }

            /// <summary>
            /// Hides the whole slot for locked, empty or missing positions.
            /// </summary>
            void UpdateEmpty(int openLv, bool bSelf)
            {
                m_objArmy.SetActive(false);
                return;
            }

        }

        GameObject m_objWgt;
        GameObject m_objTeamRoot;
        GameObject m_objTeamTemp;


        /// <summary>
        /// View for slot 6, kept apart from the six role slots in m_kArmyList.
        /// </summary>
        SpecArmyItem m_kArmament;
        //自己的编队操作
        AorButton m_btnSelfGo;
        AorButton m_btnSelfEdit;
        AorButton m_btnSupplement;
        AorButton m_btnWeapon;
        AorButton m_btnOneKeySupplement;
        AorButton m_togSelfAutoSupply;
        GameObject mAutoSupplyCheckMark;

        Text m_fighting;
        Text m_zizhong;
        Text m_speed;
        GameObject m_objCost;
        AorImage m_imgCost;
        Text mFormationStateDesc;
        Text m_txtCost;
        Transform mMarchStateRoot;
        Text mPosPropDes;
        Text mMarchTimeDes;
        Button mPosBtn;

        /// <summary>
        /// Tabs are pooled. UpdateTeam grows this list to the formation count and hides the extras,
        /// and it never removes entries.
        /// </summary>
        List<SpecTeamItem> m_kTeamList = new List<SpecTeamItem>();
        List<SpecArmyItem> m_kArmyList = new List<SpecArmyItem>();

        FormationManager m_kFormationManager;


        /// <summary>
        /// Initial selection from the window, consulted only while m_bInit is true.
        /// </summary>
        int m_nNeedShowFormationIndex = 0;
        /// <summary>
        /// Selected formation. It is read by every op button, by the info panel and by the Go flow
        /// at click time.
        /// </summary>
        int m_nCurTeamIndex = 0;
        SelectFormationWindow m_parent;

        /// <summary>
        /// Destination and march-time strings rebuilt by UpdateInfo in map mode.
        /// </summary>
        string destination = null;
        string needTime = null;
        int inNeedTime = 0;
        /// <summary>
        /// Every lookup depends on the info prefab's hierarchy. Nothing here reads FormationDic,
        /// and m_kFormationManager is assigned last.
        /// </summary>
        public Garrison(GameObject obj, SelectFormationWindow parent, bool bShowCost, int _NeedShowFormationIndex = 0, PlayerMapFunc type = PlayerMapFunc.BuDuiChaKan)
        {
            m_objWgt = obj;
            m_parent = parent;
            m_nNeedShowFormationIndex = _NeedShowFormationIndex;
            _type = type;
            m_objTeamRoot = GameUtils.GetChild(m_objWgt, "Team/Grid");
            m_objTeamTemp = GameUtils.GetChild(m_objWgt, "Team/TeamItem");
            // The template stays inactive and is cloned by UpdateTeam. SpecTeamItem.UpdateData
            // reactivates each clone.
            m_objTeamTemp.SetActive(false);
            m_fighting = obj.transform.Find("Army/FightValue/InfoRoot/soldierCountBg/soldierCount").GetComponent<Text>();
            m_zizhong = obj.transform.Find("Army/FightValue/InfoRoot/zizhong").GetComponent<Text>();
            m_speed = obj.transform.Find("Army/FightValue/InfoRoot/speed").GetComponent<Text>();
            // Children Army/0 to Army/5 become role slots in that order, and Army/6 becomes the
            // armament slot.
            for (int i = 0; i < 6; i++)
            {
                GameObject objArmy = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", i));
                SpecArmyItem item = new SpecArmyItem(objArmy, this);
                m_kArmyList.Add(item);
            }
            GameObject objArmyTemp = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", 6));
            m_kArmament = new SpecArmyItem(objArmyTemp, this);

            m_btnSelfGo = GameUtils.GetChild<AorButton>(m_objWgt, "Op/Self/Btn_Go");
            m_btnSelfGo.onClick.AddListener(OnBtnSelfGo);
            if (!string.IsNullOrEmpty (m_parent.m_btnName)) {
                Text name = m_btnSelfGo.transform.Find ("Text").GetComponent<Text> ();
                name.text = m_parent.m_btnName;
            }
            m_btnSelfEdit = GameUtils.GetChild<AorButton>(m_objWgt, "Op/Self/Btn_Edit");
            m_btnSelfEdit.onClick.AddListener(OnBtnSelfEditClick);

            m_togSelfAutoSupply = GameUtils.GetChild<AorButton>(m_objWgt, "Op/Self/Tog_AutoSupply");
            mAutoSupplyCheckMark = GameUtils.GetChild(m_togSelfAutoSupply.gameObject, "Background/Checkmark");
            // The auto-supply toggle is shown only when the player's level reaches the
            // AutoSupplyLv global. For example, with a threshold of 10, a level-9 player sees no
            // toggle.
            m_togSelfAutoSupply.gameObject.SetActive((PlayerModel.Inst.Lv >= GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.AutoSupplyLv))));
            m_btnSupplement = GameUtils.GetChild<AorButton>(m_objWgt, "Op/Self/Btn_Supplement");
            // The three op buttons act on the formation selected at click time and pass UpdateData
            // as the completion callback, so the view redraws afterwards.
            m_btnSupplement.onClick.AddListener(() =>
            {
                FormationManager.Instance.Allocate(m_nCurTeamIndex, UpdateData);
            });

            m_btnWeapon = GameUtils.GetChild<AorButton>(m_objWgt, "Op/Self/Btn_Weapon");
            m_btnWeapon.onClick.AddListener(() =>
            {
                FormationManager.Instance.Equip(m_nCurTeamIndex, UpdateData);
            });
            // Hidden in cross-server mode, which matches the cleared weapon widgets in UpdateRole.
            if (CrossBattleModel.Inst.IsInServer)
            {
                m_btnWeapon.gameObject.SetActive(false);
            }
            m_btnOneKeySupplement = GameUtils.GetChild<AorButton>(m_objWgt, "Op/Self/Btn_OneKeySupplement");
            m_btnOneKeySupplement.onClick.AddListener(() =>
            {
                FormationManager.Instance.OneKeyAllocate(m_nCurTeamIndex, UpdateData);
            });
            m_objCost = GameUtils.GetChild(m_objWgt, "Op/Cost");
            mFormationStateDesc = GameUtils.GetChild<Text>(m_objWgt, "Op/FormationState");
            // The cost row is hidden in purgatory difficulty, and the formation state text appears
            // only in map mode.
            m_objCost.SetActive(!(LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory));
            mFormationStateDesc.gameObject.SetActive(bShowCost);

            mMarchStateRoot = m_objWgt.transform.Find("Op/MarchState");
            mPosPropDes = GameUtils.GetChild<Text>(mMarchStateRoot, "label_PosProp");
            mMarchTimeDes = GameUtils.GetChild<Text>(mMarchStateRoot, "marchTimeDes");
            mPosBtn = GameUtils.GetChild<Button>(mMarchStateRoot, "PosBtn");
            m_imgCost = GameUtils.GetChild<AorImage>(m_objWgt, "Op/Cost/Img_Item");
            m_txtCost = GameUtils.GetChild<Text>(m_objWgt, "Op/Cost/Txt_Item");

            m_kFormationManager = FormationManager.Instance;
        }
        /// <summary>
        /// Stays true until the first UpdateData. While true it selects the requested index and
        /// triggers a one-time server allocation.
        /// </summary>
        bool m_bInit = true;
        /// <summary>
        /// Rebuilds the tabs, then picks the team. On the first call the requested index is
        /// applied, PVE is mapped to Defence, and selection waits for
        /// ServerOneKeyAllocateAllFormation, so the first army draw reflects that allocation. Later
        /// calls select immediately. For example, opening with PVE requested draws Defence after
        /// the server replies.
        /// </summary>
        public void UpdateData()
        {
            m_objWgt.SetActive(true);
            UpdateTeam();
            // 刚进来
            if (m_bInit)
            {
                m_nCurTeamIndex = m_nNeedShowFormationIndex;
            }
            // The PVE formation is never displayed here and is replaced with Defence.
            m_nCurTeamIndex = m_nCurTeamIndex == (int)EnumFormationType.PVE ? (int)EnumFormationType.Defence : m_nCurTeamIndex;
            if (m_bInit)
            {
                m_bInit = false;
                FormationManager.Instance.ServerOneKeyAllocateAllFormation(() =>
                {
                    OnBtnTeamClick(m_nCurTeamIndex);
                });
            }
            else
            {
                OnBtnTeamClick(m_nCurTeamIndex);
            }
            m_bInit = false;
        }

        /// <summary>
        /// If this runs before the first UpdateData it also applies the requested index, and it
        /// maps PVE to Defence the same way.
        /// </summary>
        public void UpdateArmy()
        {
            if (m_bInit)
            {
                m_nCurTeamIndex = m_nNeedShowFormationIndex;
            }
            m_nCurTeamIndex = m_nCurTeamIndex == (int)EnumFormationType.PVE ? (int)EnumFormationType.Defence : m_nCurTeamIndex;
            OnBtnTeamClick(m_nCurTeamIndex);
        }

        /// <summary>
        /// Tab order follows FormationDic key enumeration, and the keys are copied into a list so
        /// they can be indexed. For example, with 4 formations and 6 tabs, tabs 0 to 3 refresh and
        /// 4 to 5 hide, while 5 formations and 3 tabs clone two new tabs.
        /// </summary>
        void UpdateTeam()
        {
            int iCount = 0;
            List<int> curData = new List<int>(m_kFormationManager.FormationDic.Keys);
            iCount = curData.Count;
            for (int i = 0; i < iCount; i++)
            {
                if (m_kTeamList.Count <= i)
                {
                    GameObject objTemp = GameUtils.addChild(m_objTeamTemp, m_objTeamRoot.transform);
                    SpecTeamItem item = new SpecTeamItem(objTemp, this);
                    m_kTeamList.Add(item);
                }

                m_kTeamList[i].UpdateData(curData[i]);
            }

            for (int i = iCount; i < m_kTeamList.Count; i++)
            {
                m_kTeamList[i].HideItem();
            }
        }

        /// <summary>
        /// Redraws role slots 0 to 5 and then the armament slot for one team.
        /// </summary>
        void UpdateArmy(int teamIndex)
        {
            for (int i = 0; i < m_kArmyList.Count; i++)
            {
                m_kArmyList[i].UpdateData(teamIndex, i);
            }
            m_kArmament.UpdateData(teamIndex, 6);
        }

        void UpdateOp()
        {
            m_btnSelfGo.gameObject.SetActive(true);
        }

        /// <summary>
        /// Central redraw: it stores the selection, then updates the slots, tab highlights, Go
        /// button, info panel and stats in that order. The FormationDic indexer needs teamIndex to
        /// be present.
        /// </summary>
        void OnBtnTeamClick(int teamIndex)
        {
            m_nCurTeamIndex = teamIndex;
            UpdateArmy(teamIndex);

            for (int i = 0; i < m_kTeamList.Count; i++)
            {
                m_kTeamList[i].Select(m_kTeamList[i].m_nFormationIndex == teamIndex);
            }

            UpdateOp();
            UpdateInfo();
            var curData = m_kFormationManager.FormationDic[m_nCurTeamIndex];
            // Shows the formation's soldier total without the flag and its bearing load, while the
            // speed text is a fixed value.
            m_fighting.text = curData.GetSoldierInFormation(false).ToString();
            int weight= curData.GetBearLoad();
            m_zizhong.text = weight.ToString();
            m_speed.text ="50";

            // Listeners are removed before one is added back, so repeated redraws never stack
            // toggle handlers. The checkmark mirrors IsAutoSupply.
            m_togSelfAutoSupply.onClick.RemoveAllListeners();
            mAutoSupplyCheckMark.SetActive(curData.IsAutoSupply);
            m_togSelfAutoSupply.onClick.AddListener(OnTogSelfAutoSupplyChange);
        }

        void UpdateInfo()
        {
            // Map mode shows march cost, destination and march time. Level mode shows the Res_Pve
            // cost against what the player owns.
            if (m_parent.m_bShowCost == true)
            {
				MapTileData targetData=null;				
                // The target is looked up twice: first through the tile view, then by its integer
                // position to get the full data used below.
                Vector2 vector2Destination = new Vector2(m_parent.mMapTileData45R.u, m_parent.mMapTileData45R.v);
                var mapTileData=MapModel.Inst.FindTileMapData(m_parent.mMapTileView, m_parent.mMapTileData45R.u, m_parent.mMapTileData45R.v);
				targetData=MapModel.Inst.GetMapTileData(mapTileData.GetPosInt,true);
				// Cost source: cross-server marches use the army-out cost from the own city to the
				// target for the current soldier count. Monster tiles use the monster config's
				// cost pair, and all other tiles use the army-out cost with zero arguments.
				if (CrossBattleModel.Inst.IsInServer)
				{
                    m_imgCost.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(MapModel.Inst.MapArmyOutCostType));
					var teaminfo = FormationManager.Instance.FormationDic[m_nCurTeamIndex];
                    var armyNum = teaminfo.GetSoldierInFormation(false);
                    m_txtCost.text = MapModel.Inst.GetMapArmyOutCost(MapModel.Inst.MyCityPosInt, m_parent.mMapTileData45R.GetPosInt, armyNum)+"";
                }
				else if (TileMapData.IsMonstor (m_parent.mMapTileData45R.spriteId)) {
					var targetMonster=targetData as MapTileMonsterData;
					// cost[0] is taken as the item id and cost[1] as its count. The count is shown
					// beside that resource's sprite.
					ItemData itemData = ItemData.GetNewItemData (targetMonster.Config.cost [0], null, (int)targetMonster.Config.cost [1]);
                    m_imgCost.LoadImage ("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2 ((ResType)itemData.sid));
					m_txtCost.text = itemData.count + "";
				} else {
                    m_imgCost.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(MapModel.Inst.MapArmyOutCostType));
                    m_txtCost.text = MapModel.Inst.GetMapArmyOutCost(0,0,0)+"";
                }
				mMarchStateRoot.gameObject.SetActive (true);
				// With full tile data, the label depends on the tile kind: cross-server station,
				// spy station, player city with a city suffix, town with a diamond position name
				// after its level, or plain name and level. Without it, configured resource points
				// use their config name and level, and anything else gets a generic label.
				if (targetData != null) {
                    if (targetData.Type ==MapInfoType.CrossServerYuanshaoStation)
                    {
                        var stationData = targetData as MapTileYuanshaoStationData;
                        destination = Lang.get("SelectFormtionView_Destination",
                        GameUtils.GetXYShowString(vector2Destination), Lang.get("MapInfoTitle"), stationData.Lv);
                    }
                    else if (targetData.Type == MapInfoType.SpyStation) {
						destination = Lang.get ("SelectFormtionView_Destination1",
							GameUtils.GetXYShowString (vector2Destination),  Lang.get ("MapInfoTitle_2"));
					} else if (TileMapData.IsPlayerCity(mapTileData.spriteId)) {
						destination = Lang.get ("SelectFormtionView_Destination",
							GameUtils.GetXYShowString (vector2Destination), targetData.Name + Lang.get ("SelectFormtionView_CityTrail"), targetData.Lv);
					} else if (TileMapData.IsMapTown(mapTileData.spriteId)) {
						var townData = targetData as MapTileTownData;
						string _diamondPosName = MapUtils.GetTownDiamondPosName (townData.Config, m_parent.mMapTileData45R.u, m_parent.mMapTileData45R.v);
						destination = Lang.get ("SelectFormtionView_Destination",
							GameUtils.GetXYShowString (vector2Destination), targetData.Name, targetData.Lv + _diamondPosName);
					} else {
						destination = Lang.get ("SelectFormtionView_Destination",
							GameUtils.GetXYShowString (vector2Destination), targetData.Name, targetData.Lv);
					}
					// March time is computed for the selected formation, so it changes whenever a
					// different team is picked.
					inNeedTime = MapModel.Inst.ArmyMoveToPiontCostTime (m_nCurTeamIndex, vector2Destination);
					needTime = Lang.get ("SelectFormtionView_NeedTime", GameUtils.GetTimeChineseDescWithDay(inNeedTime));
				} else if(TileMapData.IsConfigResPoint(m_parent.mMapTileData45R.spriteId)) 
                {
                    MapResourseConfig config = TileMapData.GetResConfig(m_parent.mMapTileData45R.spriteId);
                    destination = Lang.get("SelectFormtionView_Destination", GameUtils.GetXYShowString(vector2Destination), config.name, config.Lv);
                    inNeedTime = MapModel.Inst.ArmyMoveToPiontCostTime(m_nCurTeamIndex, vector2Destination);
                    needTime = Lang.get("SelectFormtionView_NeedTime", GameUtils.GetTimeChineseDescWithDay(inNeedTime));
                }
                else {
					destination = Lang.get ("SelectFormtionView_Destination1",
						GameUtils.GetXYShowString (vector2Destination),  Lang.get ("SelectFormtionView_Destination2"));
					inNeedTime = MapModel.Inst.ArmyMoveToPiontCostTime (m_nCurTeamIndex, vector2Destination);
					needTime = Lang.get ("SelectFormtionView_NeedTime", GameUtils.GetTimeChineseDescWithDay(inNeedTime));
				}
				mPosBtn.transform.Find ("Text").GetComponent<Text> ().text = GameUtils.GetXYShowString (vector2Destination);
				// Keeps only the part of the destination text from its first '(' onward.
				mPosPropDes.text =destination.Substring(destination.IndexOf('('));
                
				// The listener is replaced on each redraw, so the button targets the latest
				// destination. A click jumps the map view there, closes the window and hides the
				// march panel.
				mPosBtn.onClick.RemoveAllListeners ();
				mPosBtn.onClick.AddListener (() => {
                    FunctionGuide.Instance.GuideMapView_Pos((int)vector2Destination.x, (int)vector2Destination.y, null, MapJumpType.JustShowSelect);
					if (null != m_parent)
					{
						m_parent.CloseView();
					}
					mMarchStateRoot.gameObject.SetActive (false);
				});
				mMarchTimeDes.text = needTime;
            }
            else
            {
                // Shows cost/owned for Res_Pve, with the owned count red when it is insufficient.
                // For example, cost 6 with 4 owned shows 6/ followed by a red 4.
                m_imgCost.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pve));
                long curCount = PlayerModel.Inst.GetCoinCount(ResType.Res_Pve);
                string countStr = curCount.ToString();
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Pve, m_parent.m_LevelDetailCost, false))
                {
                    countStr = ColorTools.HandlerTextAddColor(Color.red, countStr);
                }

                m_txtCost.text = string.Format("{0}/{1}", m_parent.m_LevelDetailCost, countStr);
            }
        }

        public void OnDestroy()
        {
        }

        /// <summary>
        /// Formations with no roles are refused with a popup, and nothing happens when
        /// CanGoOutToBattle is false. Non-GongJi types go straight to JudgeCrossRes. GongJi runs a
        /// power check only while the gap between GetSecondTime and createTime is below 259200:
        /// soldiers at or above 0.9 of MonsterPower proceed, and fewer need an accepted confirm.
        /// For example, with MonsterPower 1000, 900 soldiers proceed and 899 get prompted.
        /// </summary>
        void OnBtnSelfGo()
        {
            FormationData curData = m_kFormationManager.FormationDic[m_nCurTeamIndex];
            if (curData.GetRoleList().Count == 0)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Formation_Tip1"));
                return;
            }
            if (curData.CanGoOutToBattle() == true)
            {
                if (m_parent.m_callBack != null&&_type!=PlayerMapFunc.GongJi)
                {
                    JudgeCrossRes();
                }
                else
                {
					// Reached when the callback is null or the type is GongJi. Non-GongJi types
					// still continue without the power check.
					if (_type != PlayerMapFunc.GongJi)
					{
						JudgeCrossRes();
						return;
					}
                    int playerActiveTime = TimeKit.GetSecondTime() - PlayerModel.Inst.createTime;
                    if (playerActiveTime < 259200)
                    {
                        if (curData.GetSoldierInFormation(false) >= FormationManager.Instance.MonsterPower * 0.9)
                        {
                            JudgeCrossRes();
                        }
                        else
                        {
                            var data = FormationManager.Instance.curChoosedata;
                            // The prompt lists the formation's soldiers, the chosen target's level
                            // and name, and MonsterPower. Only accepting it continues to
                            // JudgeCrossRes.
                            PopViewManager.Instance.ShowConfirmView(
                                 Lang.get("SelectFormationWindow_Info_5",
                                 curData.GetSoldierInFormation(false),
                                 data.Config.Lv,
                                 data.Config.name,
                                 FormationManager.Instance.MonsterPower),
                                Lang.get("Common_Sweep"), "", (args) => {
                                    JudgeCrossRes();
                                });
                        }
                    }
                    else 
                    {
                        JudgeCrossRes();
                    }   
                }


            }
        }

        /// <summary>
        /// Only a cross-server march to a sociaty resource point gets an extra check. A mineral
        /// ratio above 0.9 asks for confirmation, using a stronger tip at 1.0 or above. For
        /// example, 950 of 1000 gives Tip_2, 1000 of 1000 gives Tip_3, and exactly 900 proceeds.
        /// Every other case executes directly.
        /// </summary>
        void JudgeCrossRes()
        {
            if (m_parent.mMapTileData45R != null)
            {
                if (CrossBattleModel.Inst.IsInServer && TileMapData.IsSociatyResPoint (m_parent.mMapTileData45R.spriteId)) {

                    long curRes = PlayerModel.Inst.GetCoinCount(ResType.Res_cb_mineral);
                    long maxRes = PlayerModel.Inst.CB_MaxRes(ResType.Res_cb_mineral);
                    // Double division does not throw. A max of 0 yields infinity, which prompts
                    // with Tip_3, or NaN when current is also 0, which fails the test and
                    // proceeds.
                    double resRate = (double)curRes / (double)maxRes;
                    //不超过90%则无需二次提示
                    if (resRate > 0.9)
                    {
                        string tipKey = resRate >= 1d ? "SelectFormtion_Tip_3" : "SelectFormtion_Tip_2";
                        var EventCallBack = new CallBack<object[]> ((_ret) => {
                            ExecuteGoOutToBattle();
                        });
                        PopViewManager.Instance.ShowConfirmView(
                            Lang.get(tipKey, m_btnSelfGo.transform.Find("Text").GetComponent<Text>().text),
                            Lang.get("SelectFormtion_Title_1"), "", EventCallBack);
                        return;
                    }
                    ExecuteGoOutToBattle ();
                    return ;
                }
                ExecuteGoOutToBattle ();
                return;
            }
            ExecuteGoOutToBattle();
        }

        /// <summary>
        /// The callback runs first. In level mode the window closes one frame later if m_closeUI
        /// allows it, and the march panel is hidden. In map mode the window closes here only during
        /// a guide and otherwise stays open.
        /// </summary>
        void ExecuteGoOutToBattle()
        {
            if (m_parent.m_callBack != null)
            {
                m_parent.m_callBack.Invoke(m_nCurTeamIndex);
            }
			if (m_parent.m_bShowCost==false) {
				GameUtils.DelayFrameExcute (1, () => {
					if (null != m_parent && m_parent.m_closeUI)
					{
						m_parent.CloseView();
					}
					if (mMarchStateRoot != null)
					{
						mMarchStateRoot.gameObject.SetActive (false);
					}	
				});
				return;
			}
            if (GuideView.Inst.IsInGuide())
            {
                GameUtils.DelayFrameExcute(1, () =>
                {
                    if (null != m_parent)
                    {
                        m_parent.CloseView();
                    }
                    if (mMarchStateRoot != null)
                    {
                        mMarchStateRoot.gameObject.SetActive(false);
                    }
                });
            }
        }

        /// <summary>
        /// Opens the formation editor for the selected team, with UpdateData as the callback that
        /// redraws on return.
        /// </summary>
        void OnBtnSelfEditClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationView, m_nCurTeamIndex, new CallBack(UpdateData));
        }

        /// <summary>
        /// Turning auto-supply on requires at least one role, and turning it off is always sent.
        /// The request carries the inverse of IsAutoSupply, and UpdateData redraws when it
        /// completes.
        /// </summary>
        private void OnTogSelfAutoSupplyChange()
        {
            var curData = FormationManager.Instance.FormationDic[m_nCurTeamIndex];
            if (!curData.IsAutoSupply)
            {
                if (curData.GetRoleList().Count.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"), 0.5f, 0);
                    return;
                }
            }
            m_kFormationManager.SendGarraySetAutoSUpplyArmy(m_nCurTeamIndex, (curData.IsAutoSupply == false), UpdateData);

        }
        /// <summary>
        /// Set from the constructor. The GongJi value enables the power check in OnBtnSelfGo.
        /// </summary>
        private PlayerMapFunc _type;

    }
}
