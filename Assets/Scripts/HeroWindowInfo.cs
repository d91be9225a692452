/*
 * Drives the info tab of a hero window. It shows one role's attributes, experience bar, first
 * skill, growth radar chart and four equipment slots, and lets the player spend experience items
 * and change equipment. OnShowRole is the entry point: it sends any pending experience use, looks
 * up the RoleData by uid, fills every widget and wires the buttons. The equipment, strengthen and
 * experience panels call back into OnShowRole to redraw. Experience item use is counted per item
 * id in m_costDic and sent as a single request by upExp, and m_ExpAccessing stays set while that
 * request is pending. The constructor registers global event handlers, and OnExit removes them,
 * sends pending experience and destroys the radar prefab.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FrameWork;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

/// <summary>
/// Child panel that HeroWindowController owns. Every lookup below uses a fixed child path under
/// m_objWgt, so renaming a node in the prefab makes Transform.Find return null and the following
/// call throw.
/// </summary>
internal class HeroWindowInfo : HeroChildPanel
{
    /// <summary>
    /// Root widget of this tab. OnExit sets it to null, and the radar-map load callback checks it
    /// to tell whether the tab is still alive.
    /// </summary>
    private GameObject m_objWgt;
    private HeroWindowController m_parent;

    /// <summary>
    /// The four equipment slot views. Slot i (child name "0" to "3") shows equipment part i + 1.
    /// </summary>
    private List<ItemPref> m_ItemPrefList;
    private RedPointPref m_kRedPoint_Replace;
    /// <summary>
    /// Open/closed state of the experience item panel, flipped on each ShowAddEXPPanel call.
    /// </summary>
    private bool m_showAddEXPPanel;
    private HeroView_EquipResponse m_kEquipResponse;
    /// <summary>
    /// Looked up again on every OnShowRole. ShowAddEXPPanel and the experience-book callback use
    /// it, so OnShowRole must have run before they do.
    /// </summary>
    private AorButton _levelUp;
    private AorButton m_BtnRule;
    private AorButton m_BtnSummary;
    private AorButton m_BtnVoice;
    /// <summary>
    /// Role currently shown, set by OnShowRole. Most methods and click handlers read it at call
    /// time, so they act on whichever role is shown at that moment.
    /// </summary>
    private RoleData m_RoleData;

    private GameObject m_RadarMapPrefab;
    private RadarMap m_RadarMap;
    private AorRawImage m_RadarMapBack;
    private AorRawImage m_RadarMapImage;

    private Transform m_EquipListRoot;
    private Transform m_btnRoot;


    /// <summary>
    /// Read-only mode. It hides the level-up button and the red points, makes empty slots not
    /// clickable, and makes an equipped slot open only the equipment tip.
    /// </summary>
    private bool m_onlyShow;

    /// <summary>
    /// Builds the view once and caches references. OnShowRole must be called before any data is
    /// shown or any button that reads m_RoleData is clicked.
    /// </summary>
    public HeroWindowInfo(GameObject obj, HeroWindowController parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_EquipListRoot = m_objWgt.transform.Find("Equip/EquipList");
        m_btnRoot = m_EquipListRoot.Find("btnRoot");

        m_ItemPrefList = new List<ItemPref>();
        // m_kRedPointList gets its value from its field initializer before this body runs, so it
        // is usable here. Red points are added in slot order, so m_kRedPointList[i] belongs to
        // slot i.
        for (int i = 0; i < 4; i++)
        {
            int j = i + 1;
            var item = GameUtils.GetChild<ItemPref>(m_objWgt.transform, "Equip/EquipList/" + i);
            var redPoint = GameUtils.GetChild<RedPointPref>(m_objWgt.transform,
                "Equip/EquipList/" + i + "/RedPointPref");
            m_kRedPointList.Add(redPoint);
            item.transform.localScale = Vector3.one;
            m_ItemPrefList.Add(item);
        }

        m_kRedPoint_Replace =
            GameUtils.GetChild<RedPointPref>(m_btnRoot.gameObject, "btnReplace/RedPointPref");

        var go = GameUtils.GetChild(m_objWgt, "Equip/Response");
        m_kEquipResponse = new HeroView_EquipResponse(go);

        var button = GameUtils.GetChild<AorButton>(m_objWgt, "Equip/Resounance");
        button.onClick.AddListener(OnBtnResposeClick);

        m_RadarMapBack = m_objWgt.transform.Find("Attr/Army/Back").GetComponent<AorRawImage>();
        m_RadarMapImage = m_objWgt.transform.Find("Attr/Army/RadarMap").GetComponent<AorRawImage>();
        // Only the static background is loaded here. The chart itself is drawn into
        // m_RadarMapImage once InitRadarMapPrefab has finished.
        m_RadarMapBack.LoadImage("Textures/Common/RadarMapBack", null);

         // 跳转英雄传记
         var btnStory = m_objWgt.transform.Find("BtnStory").GetComponent<AorButton>();
         // Reads m_RoleData when clicked, so the biography opened is that of the role shown at
         // that time. It relies on OnShowRole having set m_RoleData.
         btnStory.onClick.AddListener(() =>
         {
             ShowWindowManager.Instance.OpenUI(Def.eWindowType.BiographyWindow, m_RoleData.baseConfig);
         });
        
         


        // Each AddEvent here has a matching RemoveEvent in OnExit, so adding or removing a
        // subscription means changing both places.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnTickOut, TickOut, false);

        YKApplication.Instance.GlobalEvent.AddEvent(eName.showVoice, showVoice, false);

        // The same UpdateView handler serves stage, star and level changes. When args[1] carries
        // this role's uid, it also shows a fighting-power change popup.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RiseStage,UpdateView);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RiseStar,UpdateView);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp,UpdateView);
        
        
    }

    /// <summary>
    /// Drops the pending experience item counts without sending them to the server.
    /// </summary>
    private void TickOut(params object[] args)
    {
        m_costDic.Clear();
    }


    private List<RedPointPref> m_kRedPointList = new List<RedPointPref>();

    /// <summary>
    /// Fill fraction (0 to 1) of the experience bar after the last update. It decides whether the
    /// next animated update goes up or wraps around.
    /// </summary>
    private float m_lastExpValue;

    /// <summary>
    /// args[0] is an optional bool. When true the bar jumps to the new value; when false it
    /// animates. With no args it animates.
    /// </summary>
    public void RoleExpUpdate(params object[] args)
    {
        var needAsnyc = false;
        if (args.Length != 0)
        {
            needAsnyc = (bool) args[0];
        }

        var _expSlider = m_objWgt.transform.Find("Attr/Level/Sld_Exp").GetComponent<Slider>();
        var labExp = m_objWgt.transform.Find("Attr/Level/Sld_Exp/Lbl_Exp").GetComponent<Text>();
        // Role experience is treated as a running total per level config, so the bar shows
        // progress from the previous level's threshold. Level 1 has no previous config and starts
        // from 0.
        long oldLvexp = 0;
        if (m_RoleData.Lv > 1)
        {
            var oldlvconfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv - 1);
            oldLvexp = oldlvconfig.Exp;
        }

        var lvconfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv);
        labExp.text = m_RoleData.Exp - oldLvexp + "/" + (lvconfig.Exp - oldLvexp);
        // Example: the config for Lv-1 has Exp 1000, the config for Lv has Exp 1500, and the role
        // has 1200. The label reads "200/500" and the target is 200/500 = 0.4. The float cast
        // avoids integer division.
        var targetValue = (float) (m_RoleData.Exp - oldLvexp) / (lvconfig.Exp - oldLvexp);
        if (needAsnyc)
        {
            _expSlider.value = targetValue;
        }
        else
        {
            // An unchanged value returns early, so a running tween is not restarted.
            // m_lastExpValue stays as it was.
            if (targetValue == m_lastExpValue)
            {
                return;
            }

            // A lower target means the role passed a level. Example: the bar was at 0.8 and the
            // target is 0.3. It fills to 1 in 0.5 s, snaps to 0, then fills to 0.3 in 0.5 s.
            if (targetValue < m_lastExpValue)
            {
                // Stops any tween still running on the slider so two tweens do not drive the same
                // value.
                _expSlider.DOKill();
                _expSlider.DOValue(1, 0.5f).OnComplete(() =>
                {
                    _expSlider.value = 0;
                    _expSlider.DOValue(targetValue, 0.5f);
                });
            }
            else
            {
                _expSlider.DOKill();
                _expSlider.DOValue(targetValue, 0.5f);
            }
        }

        // Saved in both modes, so the next animated call compares against what the bar now shows.
        m_lastExpValue = targetValue;
    }

    /// <summary>
    /// Fighting power saved at the last UpdateView or OnShowRole. The popup shows the difference
    /// from this value.
    /// </summary>
    private int m_oldFighting = 0;

    /// <summary>
    /// Fills the attribute grid and level label from m_RoleData. OnShowRole calls it with no args;
    /// the global events call it with their own args.
    /// </summary>
    public void UpdateView(params object[] args)
    {
        // 战力更新
        if (args != null && args.Length > 1)
        {
            // The popup appears only for the shown role's uid. Events for other roles still run
            // the refresh and reset the baseline below.
            if ((args[1] as string).Equals(m_RoleData.uid))
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow,
                    m_RoleData.Fighting - m_oldFighting, true);
            }
        }

        // The baseline moves on every call, so each popup shows only the change since the previous
        // refresh.
        m_oldFighting = m_RoleData.Fighting;

        var textForce = m_objWgt.transform.Find("Attr/Grid_Attr/Force/Value").GetComponent<Text>();
        var textCommander = m_objWgt.transform.Find("Attr/Grid_Attr/CommanderValue/Value").GetComponent<Text>();
        var textPolitical = m_objWgt.transform.Find("Attr/Grid_Attr/Political/Value").GetComponent<Text>();
        var textCharm = m_objWgt.transform.Find("Attr/Grid_Attr/Charm/Value").GetComponent<Text>();
        var textIntelligence = m_objWgt.transform.Find("Attr/Grid_Attr/Intelligence/Value").GetComponent<Text>();
        var textMaxSoldierCount = m_objWgt.transform.Find("Attr/Grid_Attr/MaxSoldierCount/Value").GetComponent<Text>();

        var textLevel = m_objWgt.transform.Find("Attr/Level/Lbl_Level").GetComponent<Text>();

        // Rounded to one decimal place with Math.Round's default midpoint-to-even rule. For
        // example, 123.46 shows as "123.5".
        textForce.text = System.Math.Round((double) m_RoleData.Force, 1).ToString();
        textCommander.text = System.Math.Round((double) m_RoleData.CommanderValue, 1).ToString();
        textPolitical.text = System.Math.Round((double) m_RoleData.CurrentPoliticalPower, 1).ToString();
        textCharm.text = System.Math.Round((double) m_RoleData.CurrentCharmPower, 1).ToString();
        textIntelligence.text = System.Math.Round((double) m_RoleData.Intelligence, 1).ToString();
        textMaxSoldierCount.text = m_RoleData.MaxSoldierCount.ToString();

        m_objWgt.transform.Find("Attr/Grid_Attr/Force/name").GetComponent<Text>().text =
            Lang.get("HeroView_Force", "");
        m_objWgt.transform.Find("Attr/Grid_Attr/CommanderValue/name").GetComponent<Text>().text =
            Lang.get("HeroView_CommanderValue", "");
        m_objWgt.transform.Find("Attr/Grid_Attr/Political/name").GetComponent<Text>().text =
            Lang.get("Political", "");
        m_objWgt.transform.Find("Attr/Grid_Attr/Charm/name").GetComponent<Text>().text = Lang.get("Charm", "");
        m_objWgt.transform.Find("Attr/Grid_Attr/Intelligence/name").GetComponent<Text>().text =
            Lang.get("HeroView_Intelligence", "");
        m_objWgt.transform.Find("Attr/Grid_Attr/MaxSoldierCount/name").GetComponent<Text>().text =
            Lang.get("HeroView_MaxSoldierCount", "");

        // The level label is a localized prefix followed by the numeric level.
        textLevel.text = Lang.get("BuildingUpgrade_LV1") + m_RoleData.Lv.ToString();
    }


    

    /// <summary>
    /// 强化英雄面板
    /// </summary>
    private void ShowAddEXPPanel()
    {
        // Each call toggles the panel. The mask button below calls this same method, so a click on
        // the mask closes the panel.
        m_showAddEXPPanel = !m_showAddEXPPanel;
        var btnImage = _levelUp.transform.Find("Text").GetComponent<Text>();
        if (m_showAddEXPPanel)
        {
            btnImage.text = Lang.get("Common_Upgrade");
        }
        else
        {
            btnImage.text = Lang.get("Common_Upgrade");
        }

        var root = m_objWgt.transform.Find("AddEXPPanel");

        var btnMask = root.Find("mask").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(btnMask, ShowAddEXPPanel);


        var Panel = root.Find("Panel/root");
        var GridRoot = Panel.Find("ListPanel/Grid");


        // The grid is cleared and any pending close timer is removed before either branch. Without
        // this, a close timer from a quick close-then-open would deactivate the panel that was
        // just reopened.
        GameUtils.ClearChildren(GridRoot);

        TimerManager.RemoveTimer(delayHandleAddEXPPanel);

        // Stops a slide still in progress so the new slide starts from the current position.
        Panel.DOKill();

        float during = 0.2f;
        if (m_showAddEXPPanel)
        {
            root.gameObject.SetActive(true);
            // Every experience item config is listed, including items the player does not own.
            // Those are shown with count 0.
            var _ItemDataList = BagManager.GetItemConfigListByChildType<ItemConfig>(ItemChildType.role_Exp);

            var _list = new List<ItemData>();
            foreach (var item in _ItemDataList)
            {
                var itemdata = BagManager.Inst.GetItemDataBySid(item.id);
                // A separate ItemData holds the bag count, or 0 when the bag has none. The
                // callbacks below change this copy's count to update the display.
                var newitemdata = ItemData.GetNewItemData(item.id, null, itemdata == null ? 0 : itemdata.count);
                _list.Add(newitemdata);
            }

            for (int i = 0; i < _list.Count; i++)
            {
                // A per-iteration copy of the index, so each asynchronously loaded slot's closures
                // read their own list entry.
                var _index = i;
                var _itemdata = _list[_index];
                // LoadPref calls back once per loaded item prefab under GridRoot, so slots can
                // finish setting up after this loop has returned.
                ItemPref.LoadPref((go) =>
                {
                    if (this != null)
                    {
                        go.transform.localScale = Vector3.one;
                        var _ItemPref = go.GetComponent<ItemPref>();
                        _ItemPref.SetData(_list[_index], false, false);
                        _ItemPref.UpdateCount(_list[_index]);
                        _ItemPref.ShowCount(true);
                        _ItemPref.ShowName(true);
                        // Owned items open the experience-book window. Items with count 0 only
                        // show a "not owned" message.
                        if (_list[_index].count != 0)
                        {
                            // Called by the experience-book window with the remaining count. The
                            // slot turns grey and shows the message at 0. At level 60 or more, the
                            // panel closes at once and the level-up button is greyed.
                            var back = new CallBack<int>((num) =>
                            {
                                _list[_index].count = num;
                                _ItemPref.UpdateCount(_list[_index]);

                                if (_list[_index].count == 0)
                                {
                                    _ItemPref.SetItemGray(true);
                                    _ItemPref.SetClick(_go1 =>
                                        {
                                            PopViewManager.Instance.ShowFloatView(Lang.get(
                                                "HeroView_NotItem",
                                                _list[_index].baseData.name));
                                        }
                                    );
                                }

                                if (m_RoleData.Lv >= 60)
                                {
                                    delayHandleAddEXPPanel();
                                    _levelUp.SetGray(true);
                                    GameUtils.JustAddOneButtonEvent(_levelUp,
                                        delegate
                                        {
                                            PopViewManager.Instance.ShowFloatView(
                                                Lang.get("HeroView_HeroReachMaxLevel"));
                                        });
                                }
                            });

                            // The level is checked when the slot loads. Level 60 is the same
                            // cut-off OnShowRole uses for the level-up button.
                            if (m_RoleData.Lv < 60)
                            {
                                _ItemPref.SetClick(_go =>
                                {
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.UseExperienceBookView, m_RoleData,
                                        _itemdata, back);
                                }, true);
                            }
                            else
                            {
                                _ItemPref.SetClick(_go =>
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_HeroReachMaxLevel"));
                                }, true);
                            }
                        }
                        else if (_list[_index].count == 0)
                        {
                            _ItemPref.SetClick(_go =>
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_NotItem",
                                        _list[_index].baseData.name));
                                }, true
                            );
                        }

                        // The grey mask depends on the count at load time. Later changes go
                        // through SetItemGray in the callback.
                        if (_itemdata.count > 0) _ItemPref.ShowGaryMask(false);
                        else _ItemPref.ShowGaryMask(true);
                    }
                }, GridRoot, ItemPref.ItemPrefType.prop);
            }

            // The panel slides down by its own height. For example, with a height of 300 it goes
            // from y = 0 to y = -300 in 0.2 s.
            var h = ((RectTransform) Panel).sizeDelta.y * -1;

            Panel.localPosition = Vector3.zero;
            Panel.DOLocalMoveY(h, during);
        }
        else
        {
            // On close, the panel slides back to 0. After the same 0.2 s, the timer deactivates
            // the root and clears the grid.
            Panel.DOLocalMoveY(0, during);

            TimerManager.AddTimer(during, delayHandleAddEXPPanel);
        }
    }

    /// <summary>
    /// Looks the nodes up again because it runs from a timer or callback without access to
    /// ShowAddEXPPanel's locals.
    /// </summary>
    private void delayHandleAddEXPPanel()
    {
        var root = m_objWgt.transform.Find("AddEXPPanel");
        var Panel = root.Find("Panel/root");
        var GridRoot = Panel.Find("ListPanel/Grid");
        root.gameObject.SetActive(false);
        GameUtils.ClearChildren(GridRoot);
    }

    /// <summary>
    /// Total number of batched item uses at which UseExpProp sends the batch early.
    /// </summary>
    private int m_DomainThreshold = 10;
    /// <summary>
    /// Item config id mapped to the number of uses not yet sent. upExp empties it after building
    /// its request, and TickOut empties it without sending.
    /// </summary>
    private Dictionary<long, int> m_costDic = new Dictionary<long, int>();

    /// <summary>
    /// 显示英雄信息面板
    /// </summary>
    public void OnShowRole(long sid, string uid, bool onlyShow = false)
    {
        // Redraws the whole tab for the role with this uid. sid is passed only to the slot and
        // equipment callbacks so they can call back into OnShowRole.
        m_onlyShow = onlyShow;
        m_btnRoot.gameObject.SetActive(false);

        // Runs before m_RoleData changes, so pending experience is sent under the previous role's
        // uid.
        upExp();

        var _roleData = BagManager.Inst.GetRoleDataByUid(uid);

        m_RoleData = _roleData;

        // Resets the fighting-power baseline to this role, so a later popup shows only the change
        // made while this role is shown.
        m_oldFighting = m_RoleData.Fighting;

        //获取雷达图后设置属性百分比
        if (null == m_RadarMap)
        {
            // The radar prefab loads once, on the first show, and the values are applied after the
            // load completes. Later shows reuse it. Growth values are scaled by 0.0001, so 8500
            // becomes 0.85.
            InitRadarMapPrefab(() =>
            {
                m_RadarMap.InitValue(m_RoleData.baseConfig.CommanderGrowUpValue * 0.0001f,
                    m_RoleData.baseConfig.ForceGrowUpValue * 0.0001f, m_RoleData.baseConfig.PoliticalPowerGrowUp * 0.0001f,
                    m_RoleData.baseConfig.CharmPowerGrowUp * 0.0001f,m_RoleData.baseConfig.IntelligenceGrowUpValue * 0.0001f,
                    m_RadarMapImage);
            });
        }
        else
        {
            m_RadarMap.InitValue(m_RoleData.baseConfig.CommanderGrowUpValue * 0.0001f,
                m_RoleData.baseConfig.ForceGrowUpValue * 0.0001f, m_RoleData.baseConfig.PoliticalPowerGrowUp * 0.0001f,
                m_RoleData.baseConfig.CharmPowerGrowUp * 0.0001f,m_RoleData.baseConfig.IntelligenceGrowUpValue * 0.0001f,
                m_RadarMapImage);
        }

        // title和 resonance设置
        var txt_resonance = m_objWgt.transform.Find("Equip/Resounance/Lbl_Lb").GetComponent<Text>();
        // The title shows the role name in the colour of its quality.
        var textTitle = m_objWgt.transform.Find("Title/Text").GetComponent<Text>();
        textTitle.text =
            ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleData.baseConfig.quality),
                _roleData.baseConfig.name);


       

        // 等级相关
        _levelUp = m_objWgt.transform.Find("Attr/Level/Btn_LevelUp").GetComponent<AorButton>();
        // The level-up button is hidden in read-only mode and also whenever CrossBattleModel
        // reports IsInServer.
        _levelUp.gameObject.SetActive(!m_onlyShow);
        if (CrossBattleModel.Inst.IsInServer)
        {
            _levelUp.gameObject.SetActive(false);
        }

        m_BtnVoice = m_objWgt.transform.Find("BtnVoice").GetComponent<AorButton>();
        
        // 势力相关
        m_BtnRule = m_objWgt.transform.Find("Attr/Btn_Rule").GetComponent<AorButton>();
 
        // 技能相关
        m_BtnSummary = m_objWgt.transform.Find("Attr/Skill/Title/Text/Lbl_Level/Btn_Summary").GetComponent<AorButton>();

        var textSkillName = m_objWgt.transform.Find("Attr/Skill/Title/Text").GetComponent<Text>();
        var textSkillLevel = m_objWgt.transform.Find("Attr/Skill/Title/Text/Lbl_Level").GetComponent<Text>();
        var textSkillDesc = m_objWgt.transform.Find("Attr/Skill/DescScrollRect/Lbl_Desc").GetComponent<Text>();


        // Sets the bar instantly so a role switch does not animate from the previous role's value.
        // It also updates m_lastExpValue for this role.
        RoleExpUpdate(true);
        // 属性更新
        UpdateView();
        // 装备共鸣属性
        txt_resonance.text = Lang.get("HeroView_Resounance", _roleData.EquipmentResonanceLv);

        // 装备栏属性设置
        var equipList = _roleData.EquipList;

        // Each slot is first reset to empty with its type background shown, then filled from the
        // first EquipList entry whose config part equals i + 1.
        for (int i = 0; i < 4; i++)
        {
            var _ItemPref = m_ItemPrefList[i];
            EquipData _data = null;
            // A per-iteration copy of the part number for the click closures.
            var index = i + 1;
            _ItemPref.SetData(_data, false, false);

            _ItemPref.transform.Find("TypeBack").gameObject.SetActive(true);
            if (!m_onlyShow)
            {
                // On an empty slot, pending experience is sent first. The equipment chooser opens
                // only after upExp's callback runs.
                _ItemPref.SetClick((go) => { upExp(() => { ShowEquiping(index, sid, uid); }); }, true);
            }

            for (int j = 0; j < equipList.Count; j++)
            {
                var equ = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipList[j][0]);
                if (equ.equipPart.Equals(i + 1))
                {
                    // Entry layout as used here: [0] the equipment config id, [1] turned into a
                    // string, [2] cast to int. _data is declared per iteration, so each slot's
                    // closure keeps its own equipment.
                    _data = new EquipData(equipList[j][0], equipList[j][1].ToString(), (int) equipList[j][2], 1);
                    _ItemPref.SetData(_data, false, false);
                    _ItemPref.transform.Find("TypeBack").gameObject.SetActive(false);

                    if (m_onlyShow)
                    {
                        _ItemPref.SetClick((obj) => { EquipmentModel.Instance.OpenEquipTipView(_data); }, true);
                    }
                    else
                    {
                        _ItemPref.SetClick((obj) => { onItemClick(obj, _ItemPref, _data, index, _roleData, sid, uid); }, true);
                    }


                    break;
                }
            }
        }

        // Red points are only set up when the tab is editable.
        if (!m_onlyShow)
        {
            for (int i = 0; i < 4; i++)
            {
                var equipPart = (EquipPart) (i + 1);
                m_kRedPointList[i].InitHeroEquip_Pos(_roleData, equipPart);
            }
        }


        // Below level 60 the button opens the experience panel. When the role is held by a level
        // limit but not at max, it shows a message instead.
        if (m_RoleData.Lv < 60)
        {
            _levelUp.SetGray(false);
            GameUtils.JustAddOneButtonEvent(_levelUp, delegate
            {
                // 拿下个等级限制
                if (!m_RoleData.IsReachedMaxLevel && m_RoleData.IsLevelLimit)
                {
                    UserConfig userConfig = null;
                    var userconfigs = ConfigManager.Instance.GetConfigDic<UserConfig>();
                    // Takes the first UserConfig in array order whose LevelLimit is above the
                    // current level. Example: level 30 and limits 20, 40, 60 in that order pick
                    // the 40 entry.
                    for (int i = 0; i < userconfigs.Length; i++)
                    {
                        if (userconfigs[i].LevelLimit > m_RoleData.Lv)
                        {
                            userConfig = userconfigs[i];
                            break;
                        }
                    }

                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowInfo_1") +
                                                          userConfig.id + Lang.get("HeroWindowInfo_2") +
                                                          Lang.get("BuildingUpgrade_LV1") +
                                                          userConfig.LevelLimit);
                    return;
                }

                // Toggles the experience item panel open or closed.
                ShowAddEXPPanel();
            });
        }
        else
        {
            // At level 60 or more, the button is greyed and only shows the max-level message.
            _levelUp.SetGray(true);
            GameUtils.JustAddOneButtonEvent(_levelUp, delegate
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_HeroReachMaxLevel"));
            });
        }

        // 势力规则查看按钮
        GameUtils.JustAddOneButtonEvent(m_BtnRule,
            () => { ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroExplainWindow); });

        
        
        // 英雄声音试听按钮
        GameUtils.JustAddOneButtonEvent(m_BtnVoice,
            () => { YKApplication.Instance.GlobalEvent.DispatchEvent(eName.showVoice, m_RoleData.baseConfig); });
        
        // Only the first configured skill is shown. If its config is missing, the three skill
        // texts keep whatever they showed before.
        var skillConfig =
            ConfigManager.Instance.GetConfigFromDic<SkillConfig>(_roleData.baseConfig.skills[0]);
        if (skillConfig != null)
        {
            textSkillName.text = skillConfig.name;
            textSkillLevel.text = Lang.get("BuildingUpgrade_LV1") + _roleData.SkillLv;
            // The skill level is turned into a zero-based index for the description parameters, so
            // level 1 uses index 0.
            textSkillDesc.text = GameUtils.GetDescWithParameterArray(skillConfig.desc, _roleData.SkillLv - 1,
                skillConfig.ParameterArray);
        }


        GameUtils.JustAddOneButtonEvent(m_BtnSummary, () =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroSkillSummaryWindow,
                _roleData);
        });

        // The resonance detail view is hidden on every redraw.
        m_kEquipResponse.Hide();
    }

    /// <summary>
    /// Filters the equipment bag for pieces whose config part equals index (1 to 4), skipping null
    /// entries. If any are found, it opens the chooser with the role's current piece; a choice
    /// redraws the tab. Otherwise it shows a "no equipment" message.
    /// </summary>
    private void ShowEquiping(int index, long sid, string uid)
    {
        m_btnRoot.gameObject.SetActive(false);
        var allList = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;
        var tempList = allList.FindAll(delegate(ItemData equ)
        {
            if (equ == null)
            {
                return false;
            }

            var equData = ((EquipData) equ);
            return equData.GetBaseData<EquipConfig>().equipPart == index;
        });
        if (allList != null && tempList.Count > 0)
        {
            var _equiping = m_RoleData.FindEquipmentWithPart((EquipPart) index);
            HeroEquipModel.Inst.OpenPanel(tempList, m_RoleData, _equiping, delegate(EquipData item)
            {
                //更新装备信息
                OnShowRole(sid, uid);
            });
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotAvailabeEquip"));
        }
    }

    /// <summary>
    /// Toggles the floating strengthen/replace buttons over the clicked slot. A second click on the
    /// same slot while they are visible hides them; any other click shows them under that slot.
    /// </summary>
    private void onItemClick(GameObject go, ItemPref itemPref, EquipData data, int index, RoleData roleData,
        long sid, string uid)
    {
        // Sends pending experience before any equipment window can change the role.
        upExp();
        // Moved to last sibling so it draws above the slot views.
        m_btnRoot.SetAsLastSibling();
        if (m_btnRoot.localPosition.x == itemPref.transform.localPosition.x && m_btnRoot.gameObject.activeSelf)
        {
            m_btnRoot.gameObject.SetActive(false);
            var hidePos = m_btnRoot.localPosition;
            hidePos.x = 15634631f;
            m_btnRoot.localPosition = hidePos;
        }
        else
        {
            m_btnRoot.gameObject.SetActive(true);
            // The slot number comes from the GameObject name ("0" to "3"), and + 1 gives the
            // equipment part for the replace red point.
            var slot = int.Parse(go.name);
            m_kRedPoint_Replace.InitHeroEquip_Pos(roleData, (EquipPart) (slot + 1));
        }

        // The buttons take the clicked slot's x. This same x is what the toggle test compares on
        // the next click.
        m_btnRoot.localPosition = new Vector3(itemPref.transform.localPosition.x, m_btnRoot.localPosition.y, 0);

        var btnStrength = m_btnRoot.Find("btnStrength").GetComponent<AorButton>();
        var strengthIcon = btnStrength.transform.Find("icon").GetComponent<AorImage>();
        strengthIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "zhuangbeiqianghua", (image) => { image.SetNativeSize(); },
            "Ui/TagIcon/TagIcon4");

        var btnReplace = m_btnRoot.Find("btnReplace").GetComponent<AorButton>();
        var replaceIcon = btnReplace.transform.Find("icon").GetComponent<AorImage>();
        // When IsInServer is true, strengthening is hidden and the replace button moves to y = 78
        // in its place.
        if (CrossBattleModel.Inst.IsInServer)
        {
            btnStrength.gameObject.SetActive(false);
            btnReplace.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 78, 0);
        }

        replaceIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "EquipmentReplace", (image) => { image.SetNativeSize(); },
            "Ui/TagIcon/TagIcon4");

        // Shared by strengthen and replace: it redraws the role, then hides the floating buttons.
        CallBack refresh = () =>
        {
            OnShowRole(sid, uid);
            m_btnRoot.gameObject.SetActive(false);
            var pos = m_btnRoot.localPosition;
            pos.x = 15634631f;
            m_btnRoot.localPosition = pos;
        };

        GameUtils.JustAddOneButtonEvent(btnStrength, () =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.EquipmentStrengthWindow, data, m_RoleData, refresh);
        });

        // Builds the candidate list when clicked, so it reflects the bag at that time. Unlike
        // ShowEquiping, it opens the chooser even when no piece matches.
        GameUtils.JustAddOneButtonEvent(btnReplace, () =>
        {
            var allList = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;
            var tempList = allList.FindAll(delegate(ItemData equ)
            {
                if (equ == null)
                {
                    return false;
                }

                return ((EquipData) equ).GetBaseData<EquipConfig>().equipPart == index;
            });
            if (allList != null)
            {
                var _equiping = m_RoleData.FindEquipmentWithPart((EquipPart) index);
                HeroEquipModel.Inst.OpenPanel(tempList, m_RoleData, _equiping, delegate(EquipData item)
                {
                    refresh();
                });
            }
        });
    }


    /// <summary>
    /// Loads the radar prefab asynchronously. A null result returns without calling callBack. If
    /// the tab has exited before the load finishes, the new instance is destroyed.
    /// </summary>
    private void InitRadarMapPrefab(CallBack callBack)
    {
        var resMgr = YKApplication.Instance.GetManager<ResourcesManager>();
        resMgr.LoadObject("TSUprefabs/Common/Model/RadarMapPrefab", delegate(object obj)
        {
            if (obj == null)
                return;

            if (this == null || null == m_objWgt)
            {
                Object.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            var prefab = obj as FResourceRefKeeper;

            if (null == m_objWgt)
            {
                Object.Destroy(prefab.gameObject);
                return;
            }

            // The instance is placed at world (1000, 1000, 0) with unit scale. The RadarMap
            // component is taken from its child Camera, and added if missing.
            prefab.transform.position = new Vector3(1000, 1000, 0);
            prefab.transform.localScale = Vector3.one;

            // Kept so OnExit can destroy the instance.
            m_RadarMapPrefab = prefab.gameObject;
            var radarMapCam = prefab.transform.GetComponentInChildren<Camera>().gameObject;
            m_RadarMap = radarMapCam.GetComponent<RadarMap>();
            if (null == m_RadarMap)
            {
                m_RadarMap = radarMapCam.gameObject.AddComponent<RadarMap>();
            }

            if (callBack != null)
            {
                callBack();
            }
        });
    }


    public override void ShowWgt()
    {
        // Each show also resets the widget's local position to the origin.
        m_objWgt.SetActive(true);
        m_objWgt.transform.localPosition = new Vector3(0, 0, 0);
    }

    public override void HideWgt()
    {
        m_objWgt.SetActive(false);
    }

    public void OnBtnResposeClick()
    {
        // Opens the equipment resonance view for the role shown now.
        if (m_kEquipResponse != null)
            m_kEquipResponse.Show(m_RoleData);
    }


    /// <summary>
    /// 点击英雄试听声音
    /// </summary>
    /// <param name="args"></param>
    private void showVoice(params object[] args)
    {
        //新手引导不能试听
        if (GuideView.Inst.IsInGuide())
        {
            return;
        }

        // Handles the global showVoice event. args[0] is the RoleConfig whose voice is played;
        // nothing plays during the guide or when args are empty.
        if (args == null || args.Length == 0)
        {
            return;
        }

        var baseConfig = args[0] as RoleConfig;

        // An empty Voice does nothing. Stopping the same sound first keeps repeated clicks from
        // overlapping.
        if (!string.IsNullOrEmpty(baseConfig.Voice))
        {
            //播放语音时，停止播放之前的声
            GameAudioManager.Inst.StopSound(baseConfig.Voice);

            // When playback starts, the trumpet animation restarts on the parent's coroutine
            // runner. voiceFinish is scheduled for clip length + 0.1 s, or one frame's deltaTime
            // when the clip is null.
            GameAudioManager.Inst.PlaySound(baseConfig.Voice, (clip) =>
            {
                var _trumpet0 = m_BtnVoice.transform.Find("trumpet0");

                // StopAllCoroutines stops every coroutine on the parent, not only this animation.
                m_parent.StopAllCoroutines();
                
                m_parent.StartCoroutine(showVoice(_trumpet0, 0.2f));

                var destanceTime = (null == clip ? Time.deltaTime : clip.length);
                // The earlier timer is removed so only the latest clip's end resets the icon.
                TimerManager.RemoveTimer(voiceFinish);
                TimerManager.AddTimer(destanceTime + 0.1f, voiceFinish);
            });
        }
    }

    /// <summary>
    /// Ends the trumpet animation and shows all trumpet children again.
    /// </summary>
    private void voiceFinish()
    {
        if (null != m_BtnVoice)
        {
            m_parent.StopAllCoroutines();

            var _trumpet0 = m_BtnVoice.transform.Find("trumpet0");
            for (int i = 0; i < _trumpet0.childCount; i++)
            {
                _trumpet0.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Animation loop: all children are hidden, then every frequence seconds children 0, 1 and 2
    /// appear in turn. On the fourth tick _index reaches 4, all are hidden and the cycle restarts.
    /// It needs at least three children and runs until its coroutines are stopped.
    /// </summary>
    private IEnumerator showVoice(Transform root, float frequence)
    {
        for (var i = 0; i < root.childCount; ++i)
            root.GetChild(i).gameObject.SetActive(false);

        int _index = 0;
        while (true)
        {
            if (_index < 3)
            {
                root.GetChild(_index).gameObject.SetActive(true);
            }


            if (++_index > 3)
            {
                _index = 0;
                for (int i = 0; i < root.childCount; i++)
                {
                    root.GetChild(i).gameObject.SetActive(false);
                }
            }

            yield return new WaitForSeconds(frequence);
        }
    }

    public override void OnExit()
    {
        // Unsubscribes the same handlers the constructor added, sends pending experience, destroys
        // the radar prefab and clears m_objWgt. After this, methods that touch m_objWgt can no
        // longer be used.
        Log.Warning("HeroView_Info Exit~~~~");

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnTickOut, TickOut);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.showVoice, showVoice);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RiseStage,UpdateView);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RiseStar,UpdateView);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp,UpdateView);
        
        
        upExp();

        
        if (null != m_RadarMapPrefab)
        {
            Object.Destroy(m_RadarMapPrefab);
        }

        m_objWgt = null;
    }

    /// <summary>
    /// m_ExpAccessing is true from the start of upExp until its server callback. m_useExpTime is
    /// when the last warning toast was shown; toasts are skipped until the time has moved more than
    /// 1 past it.
    /// </summary>
    bool m_ExpAccessing = false;
    long m_useExpTime = 0;

    private void UseExpProp(ItemPref itemPref, ItemData data)
    {
        // Uses are ignored while a batch is being sent, so the local counts cannot go ahead of the
        // request.
        if (m_ExpAccessing)
        {
            return;
        }

        // Same level-limit message as the level-up button, taking the first UserConfig whose
        // LevelLimit is above the current level.
        if (!m_RoleData.IsReachedMaxLevel && m_RoleData.IsLevelLimit)
        {
            UserConfig userConfig = null;
            var userconfigs = ConfigManager.Instance.GetConfigDic<UserConfig>();
            for (int i = 0; i < userconfigs.Length; i++)
            {
                if (userconfigs[i].LevelLimit > m_RoleData.Lv)
                {
                    userConfig = userconfigs[i];
                    break;
                }
            }

            PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowInfo_1") +
                                                  userConfig.id + Lang.get("HeroWindowInfo_2") +
                                                  Lang.get("BuildingUpgrade_LV1") +
                                                  userConfig.LevelLimit);
            return;
        }

        if (data.count > 0)
        {
            if (!m_RoleData.IsReachedMaxLevel)
            {
                // Counts this use under the item id. The count is sent later by upExp.
                if (!m_costDic.ContainsKey(data.baseData.id))
                {
                    m_costDic.Add(data.baseData.id, 1);
                }
                else
                {
                    var costNum = m_costDic[data.baseData.id];
                    costNum++;
                    m_costDic[data.baseData.id] = costNum;
                }

                var oldLv = m_RoleData.Lv;
                // The experience amount is the first entry of the item's propValue, parsed as an
                // int.
                var add = GameUtils.Str2Int(data.baseData.propValue[0][0]);
                var newExp = m_RoleData.Exp + add;
                // The Exp setter can store a different value than the sum. Any difference goes to
                // ExpExtra. Example: Exp 900 + 500 gives 1400; if the setter stores 1200, ExpExtra
                // grows by 200.
                m_RoleData.Exp += add;
                if (newExp != m_RoleData.Exp)
                {
                    m_RoleData.ExpExtra += (newExp - m_RoleData.Exp);
                }

                // A level change caused by the Exp setter shows a short level-up toast.
                if (oldLv != m_RoleData.Lv)
                {
                    PopViewManager.Instance.ShowFloatView("等级提升！", 0.5f, 0);
                }

                // The local count, the bag and the slot icon each drop by one.
                data.count--;

                GameAudioManager.Inst.PlaySoundWithConfigID(23);

                //更新背包
                BagManager.Inst.RemoveItemData(data, 1);
                //更新图标数量
                itemPref.UpdateCount(data);


                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleExpUpdate);

                // Adds up the uses of all ids. Example: 6 of one item and 4 of another make 10,
                // which reaches m_DomainThreshold and sends the batch at once, as does reaching
                // max level.
                var consume = 0;
                var count = m_costDic.Count;
                var _values = new int[count];
                m_costDic.Values.CopyTo(_values, 0);
                for (int i = 0; i < count; ++i)
                {
                    consume += _values[i];
                }
                if (consume >= m_DomainThreshold || m_RoleData.IsReachedMaxLevel)
                    upExp();
            }
            else
            {
                // The max-level toast is rate-limited through m_useExpTime.
                var now = TimeKit.GetNowUnixTime();
                if (now - m_useExpTime > 1)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_HeroReachMaxLevel"));
                    m_useExpTime = TimeKit.GetNowUnixTime();
                }
            }
        }
        else
        {
            var now = TimeKit.GetNowUnixTime();
            if (now - m_useExpTime > 1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_NotItem", data.baseData.name));
                m_useExpTime = TimeKit.GetNowUnixTime();
            }
        }

        // Greys the icon whenever the count ends at zero, whichever branch ran.
        if (0.Equals(data.count))
        {
            itemPref.SetItemGray(true);
        }
    }

    /// <summary>
    /// Public way to send pending experience with no callback.
    /// </summary>
    public void UpExp()
    {
        upExp();
    }
    
    /// <summary>
    /// 添加英雄经验
    /// </summary>
    private void upExp(CallBack callBack = null)
    {
        // Without a role nothing is sent and callBack is not called. Otherwise the counts are
        // turned into "id,count,id,count", e.g. {1001:3, 1002:1} becomes "1001,3,1002,1", sent
        // under the role's uid, and callBack runs after the reply.
        if (m_RoleData == null)
        {
            return;
        }
        // Stays true until the UPExp callback runs, and UseExpProp ignores uses until then.
        m_ExpAccessing = true;
        var _uses = "";
        var _values = new int[m_costDic.Count];
        m_costDic.Values.CopyTo(_values, 0);
        var _items = new List<ItemData>();
        foreach (var val in m_costDic)
        {
            _uses += val.Key.ToString();
            _uses += ",";
            _uses += val.Value;
            _uses += ",";
            _items.Add(ItemData.GetNewItemData(val.Key, null, val.Value));
        }

        // Removes the trailing comma left by the loop.
        _uses = _uses.TrimEnd(',');

        // Cleared before the request, so uses made afterwards start a new batch.
        m_costDic.Clear();

        if (!string.IsNullOrEmpty(_uses))
        {
            var net = GameNetBase.getNet<HeroNet>();
            net.UPExp(m_RoleData.uid, _uses, () =>
            {
                m_ExpAccessing = false;
                if (callBack != null)
                {
                    callBack();
                }
            });
        }else
        {
            // Nothing to send: the flag is cleared and callBack runs at once, so callers such as
            // slot clicks always proceed.
            m_ExpAccessing = false;
            if (callBack != null)
            {
                callBack();
            }
        }
    }
}
