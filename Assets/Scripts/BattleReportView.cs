/*
 * Shows one mail report in a window and picks its layout from the mail's Source. Initialization
 * reads the mail and an optional open callback from the window manager's start arguments, finds
 * the report panels and hides them, then calls InitView. InitView activates the matching close
 * button and calls one Init* routine. Each routine builds a BattleReportData from the mail
 * attachment and fills the title art, send time, theme text, awards and, where present, the
 * attacker and defender columns through InitRoleInfo. Tab callbacks either rebuild the whole view
 * or only toggle children. CurrentMailData, FromBattleReportView and _this are static, so they
 * outlive the window and are visible to other code.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;
using System;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaUnity.Stage;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.Binders;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;

public class BattleReportView : GuiTreeController
{
    //从战报跳出战斗回放标记
    public static bool FromBattleReportView = false;

    /// <summary>
    /// Reassigned by whichever Init* routine runs, so it always points at the send-time text of the
    /// panel currently shown.
    /// </summary>
    private Text m_SendTime;
    private AorImage m_resultTittle;

    private AorButton m_BtnStatistics;
    private AorButton m_BtnShare;
    private AorButton m_BtnReview;
    private AorButton m_BtnRevenge;
    private AorButton m_BtnShareTieBa;
    private AorButton m_BtnShareWeiXin;
    private AorButton m_BtnShareFacebook;

    /// <summary>
    /// Parent of the share buttons; found only by InitBattleReport, so it stays null for the other
    /// layouts.
    /// </summary>
    Transform m_ShareRoot;

    Transform m_BattleReport;
    Transform m_NullBattleReport;
    Transform m_CollectReport;
    Transform m_InvestigationReport;
    Transform LookForReport;
    Transform m_Left;
    Transform m_Right;
    private AorWindowBase m_AorWindow;

    /// <summary>
    /// Set from the first start argument on every Initialization. InitView, every Init* routine,
    /// InitAwardInfo and InitDetailTheme read it, so it must be non-null before InitView runs.
    /// </summary>
    public static MailData CurrentMailData = null;
    /// <summary>
    /// Optional callback taken from the third start argument; it is invoked once, after the view
    /// has been built.
    /// </summary>
    private UnityAction m_OpenUIAction;

    /// <summary>
    /// True on the first build. OnTagChange clears it before rebuilding, because InitAwardInfo
    /// shifts PropPanel and root with += and would otherwise move them again by the same offset on
    /// every tab switch.
    /// </summary>
    private bool m_modifyAwardPosition = true;

    private Transform m_Transform;
    /// <summary>
    /// Recreated by each Init* routine except InitNullBattleReport, so its contents belong to
    /// whichever report was built last.
    /// </summary>
    private BattleReportData m_BattleReportData;

    /// <summary>
    /// Built lazily on the first click of the statistics button and reused for later clicks on this
    /// window instance.
    /// </summary>
    private List<BattleReportStatisticsWindow.BattleStatisticsData> m_BattleStatisticsDataList;    
    /// <summary>
    /// Index of the selected battle tab. It is passed to InitRoleInfo and the tag manager, so the
    /// selection survives the full rebuild that OnTagChange triggers.
    /// </summary>
    private int m_currentIndex = 0;

    private PageTagManager m_PageTagManager;
    private ScrollRect m_ScrollRect;

    private Transform m_title;

    // 关闭按钮
    private AorButton m_btnClose;

    /// <summary>
    /// Computed only in InitBattleReport; InitLookForReport applies whatever value it already
    /// holds, which is false unless a battle report was built earlier.
    /// </summary>
    private bool m_showRevengeBtn = false;

    /// <summary>
    /// Panel heights for the two look-for tabs. InitLookForReport computes them and
    /// OnLookForTagChange applies them.
    /// </summary>
    private float m_LookForTag0 = 0f;
    private float m_LookForTag1 = 0f;

    /// <summary>
    /// Order matters: panels are looked up and hidden before InitView chooses one, _this is set
    /// only after the view is built, and the open callback runs last.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        m_Transform = transform;
        m_title = m_Transform.Find("Window#/title");
        m_ScrollRect = m_Transform.Find("Window#/Panel").GetComponent<ScrollRect>();
        //从Bundle中传进来的参数
        m_AorWindow = GetComponent<AorWindowBase>();
        // Element 0 must be a MailData: `as` yields null for any other type, and InitView reads
        // CurrentMailData.Source straight away. Element 1 is not read here.
        object[] windowParameters = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BattleReportView);
        CurrentMailData = windowParameters[0] as MailData;
        // A callback is read only when a third element exists, so a one- or two-element argument
        // array opens the view with no callback.
        if (windowParameters.Length > 2)
        {
            m_OpenUIAction = windowParameters[2] as UnityAction;
        }
        m_BattleReport = m_Transform.Find("Window#/Panel/BattleReport");
        m_NullBattleReport = m_Transform.Find("Window#/Panel/NullBattleReport");
        m_CollectReport = m_Transform.Find("Window#/Panel/CollectReport");
        m_InvestigationReport = m_Transform.Find("Window#/Panel/InvestigationReport");
        LookForReport = m_Transform.Find("Window#/Panel/LookForReport");
        // All five panels start hidden so that only the one InitView chooses is visible.
        m_BattleReport.gameObject.SetActive(false);
        m_NullBattleReport.gameObject.SetActive(false);
        m_CollectReport.gameObject.SetActive(false);
        m_InvestigationReport.gameObject.SetActive(false);
        LookForReport.gameObject.SetActive(false);
        
        // A fresh window always starts on the first battle tab.
        m_currentIndex = 0;

        InitView();

        // GetThis returns this object only from here until OnDestroy; during InitView it still
        // returns the previous value.
        _this = this.gameObject;

        // 打開Panel的Action
        if (m_OpenUIAction != null)
        {
            // Runs after the panels are populated, so the callback sees the finished view.
            m_OpenUIAction();
        }
    }
    //  关闭界面
    private void Close()
    {
        // Closing goes through the window manager. The close button and OnJumpClick both call
        // this.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportView);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Cleared so that GetThis stops handing out a destroyed object.
        _this = null;
    }

    /// <summary>
    /// Each report layout has its own back root under UIFrameRoot. All five are hidden, then one is
    /// chosen from CurrentMailData.Source, and its closeBtn is wired to Close.
    /// </summary>
    void initCloseButton(MailSourceType type)
    {
        // 關閉按鈕
        Transform backBattleReport = m_Transform.Find("Window#/UIFrameRoot/BattleReportBackRoot");
        Transform backNullBattleReport = m_Transform.Find("Window#/UIFrameRoot/NullBattleReportBackRoot");
        Transform backCollectReport = m_Transform.Find("Window#/UIFrameRoot/CollectReportBackRoot");
        Transform backInvestigationReport = m_Transform.Find("Window#/UIFrameRoot/InvestigationReportBackRoot");
        Transform backLookForReport = m_Transform.Find("Window#/UIFrameRoot/LookForReportBackRoot");

        backBattleReport.gameObject.SetActive(false);
        backNullBattleReport.gameObject.SetActive(false);
        backCollectReport.gameObject.SetActive(false);
        backInvestigationReport.gameObject.SetActive(false);
        backLookForReport.gameObject.SetActive(false);

        // Defaults to the battle back root, so a Source matching none of the branches still gets a
        // visible close button.
        Transform show = backBattleReport;
        if (CurrentMailData.Source == MailSourceType.Fight)
            show = backBattleReport;
        else if (CurrentMailData.Source == MailSourceType.NullBattleReport)
            show = backNullBattleReport;
        else if (CurrentMailData.Source == MailSourceType.Collection)
            show = backCollectReport;
        else if (CurrentMailData.Source == MailSourceType.Investigation)
            show = backInvestigationReport;
        else if (CurrentMailData.Source == MailSourceType.LookFor)
            show = backLookForReport;
        else if (CurrentMailData.Source == MailSourceType.AttackWall)
            show = backBattleReport;

        // Only one back root is active at a time; the battle root serves both Fight and
        // AttackWall.
        show.gameObject.SetActive(true);

        // The close button is looked up again on every InitView call, including rebuilds after a
        // tab change.
        m_btnClose = show.Find("closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, Close);
    }
   
    /// <summary>
    ///初始化界面
    /// </summary>
    public void InitView()
    {
        m_BattleReport.gameObject.SetActive(false);
        m_NullBattleReport.gameObject.SetActive(false);
        m_CollectReport.gameObject.SetActive(false);
        m_InvestigationReport.gameObject.SetActive(false);
        initCloseButton(CurrentMailData.Source);

        // Fight and AttackWall both use the battle layout through InitBattleReport.
        if (CurrentMailData.Source == MailSourceType.Fight)
        {
            //初始化战斗信息
            InitBattleReport();

        }
        else if (CurrentMailData.Source == MailSourceType.NullBattleReport)
        {
            //初始化空战斗报告
            InitNullBattleReport();
        }
        else if (CurrentMailData.Source == MailSourceType.Collection)
        {
            InitCollectReport();
        }
        else if (CurrentMailData.Source == MailSourceType.Investigation)
        {
            InitInvestigationReport();
        }
        else if (CurrentMailData.Source == MailSourceType.LookFor)
        {
            InitLookForReport();
        }
        else if (CurrentMailData.Source == MailSourceType.AttackWall)
        {
            InitBattleReport();
        }
    }

    // 在标题上加名效
    private void LoadTittleEffect(Transform parent, int source, int result)
    {
        // Clearing first keeps effects from stacking when the view is rebuilt after a tab change.
        GameUtils.ClearChildren(parent);

        // The default path applies to any source not matched below. For example, source 10 with
        // result 0 and an unlisted source give the same effect.
        string res = "Effect/Ui_effect/zhanbao_effect/zhanbaoshengli_effect";
        // Callers pass 10 for battle and investigation reports and 11 for collection. With source
        // 10, result 0 picks the first effect and any other result picks the second. Sources 11
        // and 16 share a third effect.
        if (source.Equals(10))
        {
            if (result.Equals(0))
            {
                res = "Effect/Ui_effect/zhanbao_effect/zhanbaoshengli_effect";
            }
            else
            {
                res = "Effect/Ui_effect/zhanbao_effect/zhanbaoshibai_effect";
            }
        }
        else if (source.Equals(11))
        {
            res = "Effect/Ui_effect/zhanbao_effect/zhanbaocaiji_effect";
        }
        else if (source.Equals(16))
        {
            res = "Effect/Ui_effect/zhanbao_effect/zhanbaocaiji_effect";
        }

        // The effect is spawned under parent, which is the title's effectRoot.
        GameUtils.ShowEffect(res, 0, parent, true);
    }

    /// <summary>
    /// 刷新武将 攻防中index指索引从0开始
    /// </summary>
    /// <param name="root"></param>
    private void InitRoleInfo(Transform root, int camp, int index = 0)
    {        
        // The current index is set on the data before any of the side lists below are read from
        // it.
        m_BattleReportData.SetCurrentIndex(index);

        List<BattleSystem.FightRoleData> _RoleList = null;
        List<BattleSystem.ThirtySixSkillData> _thirtySixSkillList = null;
        List<BattleReportData.BattleDamage> _BattleDamageList = null;

        Transform _Skill36Root = root.Find("Skill36Grid");
        ItemPref skillItem1 = _Skill36Root.Find("0").GetComponent<ItemPref>();
        ItemPref skillItem2 = _Skill36Root.Find("1").GetComponent<ItemPref>();
        // Both strategy-skill slots are drawn at 0.8 scale.
        skillItem1.transform.localScale = skillItem2.transform.localScale = Vector3.one * 0.8f;

        Transform _FormationGrid = root.Find("FormationGrid");
        Slider roleSlider = root.Find("Role/Sld_Exp").GetComponent<Slider>();
        Text nameText = null;

        string _Name = "";
        int countryIconSid = 1;
        string _SociatyIndex = "";
        string _CountryIndex = "";
        string _SoldierCount = "";

        int _fighting = 0;
        string _itemPerfPath = "";

        // Each case gathers the same set of values for its side, and the shared code after the
        // switch uses them.
        switch (camp)
		{
            //获取数据进攻方0防守方1
		    case 0:
                _RoleList = m_BattleReportData.AttackRoles;                
                _thirtySixSkillList = m_BattleReportData.AttackThirtySixSkills;
                _BattleDamageList = m_BattleReportData.AttackerBattleDamageList;
                _Name = m_BattleReportData.AttackerName;
                countryIconSid = m_BattleReportData.AttackerCountryIconSid;
                _SociatyIndex = m_BattleReportData.AttackerSociatyName;
                // The country sid is cast to PlayerCountry to get both the coloured bracketed
                // country name and, later, the flag sprite.
                PlayerCountry _AttackerCountry = (PlayerCountry)m_BattleReportData.AttackerCountryIconSid;
                _CountryIndex = ColorTools.HandlerTextAddColor(GameUtils.GetCountryNameColor(_AttackerCountry), ("[" + GameUtils.GetCountryName(_AttackerCountry) + "]"));
                _fighting = m_BattleReportData.AttackerFighting;
                _SoldierCount = m_BattleReportData.AttackerSolderCountAfter + "/" + m_BattleReportData.AttackerSolderCountBefore;
			    // A zero "before" count is caught here so the ratio below never divides by zero;
			    // the slider then reads 0.
			    if (m_BattleReportData.AttackerSolderCountBefore == 0)
			    {
                    roleSlider.value = 0;
			    }
                else
			    {
                    roleSlider.value = ((float)m_BattleReportData.AttackerSolderCountAfter) / ((float)m_BattleReportData.AttackerSolderCountBefore);
                }

		        _itemPerfPath = "TSUprefabs/Common/Items/RoleItemBattleLeft";
		        break;
            case 1:
                _RoleList = m_BattleReportData.DefenseRoles;
                _thirtySixSkillList = m_BattleReportData.DefenseThirtySixSkills;
                _BattleDamageList = m_BattleReportData.DefenderBattleDamageList;
                _Name = m_BattleReportData.DefenderName;
                countryIconSid = m_BattleReportData.DefenderCountrySid;
                _SociatyIndex = m_BattleReportData.DefenderSociatyName;
                PlayerCountry _DefenderCountry = (PlayerCountry)m_BattleReportData.DefenderCountrySid;
                _CountryIndex = ColorTools.HandlerTextAddColor(GameUtils.GetCountryNameColor(_DefenderCountry), ("[" + GameUtils.GetCountryName(_DefenderCountry) + "]"));
                _fighting = m_BattleReportData.DefenderFighting;
                _SoldierCount = m_BattleReportData.DefenderSolderCountAfter + "/" + m_BattleReportData.DefenderSolderCountBefore;
			    if (m_BattleReportData.DefenderSolderCountBefore == 0)
			    {
			        roleSlider.value = 0;
			    }
                else
			    {
			        roleSlider.value = ((float)m_BattleReportData.DefenderSolderCountAfter) / ((float)m_BattleReportData.DefenderSolderCountBefore);
			    }

                // For these three defender battle types the skill and formation grids are hidden
                // and the role label is replaced with a localized text.
                if (GameBattleType.AttackCityWall == m_BattleReportData.BattleType
                    || m_BattleReportData.BattleType == GameBattleType.AttackStationValue
                    || m_BattleReportData.BattleType == GameBattleType.StationBuildingDefence)
                {
                    _Skill36Root.gameObject.SetActive(false);
                    _FormationGrid.gameObject.SetActive(false);
                    Text text = root.Find("Role/Text").GetComponent<Text>();
                    text.text = Lang.get("BattleReportView_9");
                }

                _itemPerfPath = "TSUprefabs/Common/Items/RoleItemBattleRight";
                break;
		}
        // These lookups sit outside the switch because the same child paths exist under both
        // columns.
        nameText = root.Find("Role/name").GetComponent<Text>();
        AorImage _SociatyIconImage = root.Find("Role/SociatyIcon").GetComponent<AorImage>();
        Text _SoldierCountText = root.Find("Role/Sld_Exp/soldierCount").GetComponent<Text>();
        Text _FightingText = root.Find("fighting/Text").GetComponent<Text>();

        _FormationGrid.gameObject.SetActive(true);
        Transform cityWall = root.Find("cityWall");

        // The city-wall block is hidden by default; only the single-wall branch below turns it on.
        cityWall.gameObject.SetActive(false);

		//显示Role

        // 由于副本的信息是由城墙与箭头组成，故用1号位置做判定
        if (1 == _RoleList.Count && _RoleList[0].UnitType == BattleSystem.EFightUnitType.Wall)
        {
            // Reached when the side has exactly one unit and it is a wall. Except for
            // AttackBuildingValue and Tower battles, the column then shows the city-wall block
            // instead of back, fighting, skills and formation.
            if (m_BattleReportData.BattleType != GameBattleType.AttackBuildingValue
                && m_BattleReportData.BattleType != GameBattleType.Tower)
            {
                root.Find("back").gameObject.SetActive(false);
                root.Find("fighting").gameObject.SetActive(false);
                _Skill36Root.gameObject.SetActive(false);
                _FormationGrid.gameObject.SetActive(false);
                cityWall.gameObject.SetActive(true);

                //底部城墙
                ItemPref item_CityDefenceData = cityWall.Find("root/0").GetComponent<ItemPref>();
                // Slot 0 of the wall block always gets the same fixed defence id with a second
                // value of 0.
                item_CityDefenceData.SetData(new CityDefenceData(33002, 0), false, false);

                for (int i = 0; i < _RoleList.Count; i++)
                {                    
                    ItemPref item_CityDefenceData1 = cityWall.Find("root/1").GetComponent<ItemPref>();
                    // Slot 1 shows the wall unit's own Sid. Because the list has exactly one entry
                    // here, the loop runs once.
                    item_CityDefenceData1.SetData(new CityDefenceData(_RoleList[i].Sid, 0), false, false);
                }
            }

            //攻城的显示另外一个样式
            if (m_BattleReportData.BattleType == GameBattleType.AttackStationValue
                || m_BattleReportData.BattleType == GameBattleType.StationBuildingDefence)
            {
                // Station battle types hide the wall block again, even after it was filled above.
                cityWall.gameObject.SetActive(false);
            }
        }
        {
            // Slots 0 to 6 match FightRoleData.PositionIndex. Each prefab loads asynchronously, so
            // the callbacks run after this method returns.
            for (int i = 0; i < 7; i++)
            {
                // The loop variable is copied because every callback created in a C# for loop
                // would otherwise capture the same shared i, which equals 7 by the time callbacks
                // fire.
                int _PositionIndex = i;

                // 最后一个是商船头像，修改预制体
                if (i == 6)
                {
                    // Slot 6 is the last iteration. The first six calls have already passed the
                    // side prefab path, because the string is read when each call is made.
                    _itemPerfPath = "TSUprefabs/Common/Items/RoleItemNew";
                }

                AorUIAssetLoader.LoadPrefabFromPool(_itemPerfPath, (item) =>
                {
                    // Unity's overloaded == reports a destroyed component as null, so a load
                    // finishing after the window is gone destroys the item instead of parenting it
                    // to a dead hierarchy.
                    if (null == this)
                    {
                        UnityEngine.Object.Destroy(item);
                        return;
                    }

                    // Slot parents are named "0" to "6". Clearing removes the item left over from
                    // a previous build, such as before a tab change.
                    Transform _Parents = _FormationGrid.Find(_PositionIndex.ToString());
                    GameUtils.ClearChildren(_Parents);
                    item.transform.SetParent(_Parents);
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localScale = Vector3.one;

                    ItemPref itemPref = item.GetComponent<ItemPref>();

                    // Every optional part of the item is switched off first, and an empty slot
                    // then keeps only the placeholder texts set below.
                    itemPref.ShowTroops(false);
                    itemPref.ShowStar(false, 0, false);
                    itemPref.ShowLevel(false);
                    itemPref.ShowFavor(false);
                    itemPref.ShowSoldierType(false);
                    itemPref.ShowSlider(0f, false, 0f);

                    Text nameLevel = null;
                    Text sliderValue = null;

                    // 最后一個位置是商船頭像單獨設置信息（減小）
                    if (_PositionIndex != 6)
                    {
                        // 名字
                        nameLevel = item.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                        nameLevel.text = "";
                        
                        // 兵力
                        sliderValue = item.transform.Find("Slider/Text").GetComponent<Text>();
                        itemPref.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty2"));
                        itemPref.ShowSlider(0f, true);
                        sliderValue.text = Lang.get("QuickFormationQueuezEmpty");
                    }
                    else
                    {
                        itemPref.transform.localScale = Vector3.one * 0.8f;
                        itemPref.ShowName(true, true, Lang.get("QuickFormationQueuezEmptyArmant"));
                    }

                    for (int j = 0; j < _RoleList.Count; j++)
                    {
                        int _Index = j;

                        if (_PositionIndex == _RoleList[j].PositionIndex)
                        {
                            // Role units get full role data. Any other unit type is looked up in
                            // RoleViewConfig and is shown only when modelType is 2 and Visible is
                            // set.
                            if (_RoleList[j].UnitType == BattleSystem.EFightUnitType.Role)
                            {
                                // The small icon is selected before SetData is called.
                                itemPref.UseSmallIcon = true;

                                RoleData _RoleData = new RoleData(_RoleList[_Index].Sid, _RoleList[_Index].Stage, _RoleList[_Index].StarOrder, "", _RoleList[_Index].Level);
                                itemPref.SetData(_RoleData, false, false);
                                itemPref.ShowStar(true, 0, false);
                                itemPref.ShowName(true,true);
                                itemPref.ShowSoldierType(true);                                
                                itemPref.ShowLevel(true);

                                //星级
                                int _star = _RoleList[_Index].StarOrder;
                                itemPref.ShowStar(true, _star, true);

                                //颜色
                                nameLevel.color = GameUtils.GetColorByQuality(_RoleData.Quality);

                                // Stage 0 gives an empty suffix, and stage 3 gives "+3".
                                string _level = (_RoleList[_Index].Stage == 0) ? "" : ("+" + _RoleList[_Index].Stage).ToString();
                                nameLevel.text = _level;

                                // Icons are mirrored by a 180° turn around Y. Attacker icons turn
                                // when IconShowReverseType is 2, defender icons when it is 1, so
                                // each config value flips the icon on one side only.
                                if (camp == 0)
                                {
                                    //我方攻击的武将其中画法与别的不一样
                                    int _iconShowReverseType = _RoleData.baseConfig.IconShowReverseType;
                                    if (_iconShowReverseType.Equals(2))
                                    {
                                        itemPref.itembase.m_icon.transform.localEulerAngles = new Vector3(0, 180, 0);
                                    }
                                }
                                else 
                                {
                                    int _iconShowReverseType = _RoleData.baseConfig.IconShowReverseType;
                                    if (_iconShowReverseType.Equals(1))
                                    {
                                        itemPref.itembase.m_icon.transform.localEulerAngles = new Vector3(0, 180, 0);
                                    }
                                }

                                // Slot slider is survivors over the unit's MaxSoldierNum. For
                                // example, 450 of 900 gives 0.5, and the text shows 450.
                                int num = m_BattleReportData.GetSolderCountAfter(_RoleList[_Index]);
                                float value = ((float)num) / ((float)_RoleList[_Index].MaxSoldierNum);
                                itemPref.ShowSlider(value, true);
                                sliderValue.text = num.ToString();
                                //武器士兵破损
                                int breakLv = 0;
                                // The weapon break level comes from the damage entry with the same
                                // Uid, and stays 0 when the unit has no entry.
                                for (int k = 0; k < _BattleDamageList.Count; k++)
                                {
                                    if (_BattleDamageList[k].Uid == _RoleList[_Index].Uid)
                                    {
                                        breakLv = _BattleDamageList[k].WeaponLevel;
                                        break;
                                    }
                                }

                                // Weapon slider and equipment icons are filled on the same item by
                                // initRoleItem.
                                initRoleItem(itemPref.transform, _RoleList[_Index], breakLv);
                            }
                            else
                            {
                                // Non-role units with no RoleViewConfig entry keep the empty-slot
                                // placeholders.
                                RoleViewConfig _RoleViewConfig = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(_RoleList[_Index].Sid);
                                if (null != _RoleViewConfig)
                                {
                                    int _modelType = _RoleViewConfig.modelType;

                                    if (_modelType.Equals(2) && _RoleViewConfig.Visible) // 神兵模型
                                    {
                                        ArmamentData _ArmamentData = new ArmamentData(_RoleList[_Index].Sid, _RoleList[_Index].Level);
                                        itemPref.SetData(_ArmamentData, false, false);

                                        int modifyLevel = GameUtils.ModifyCount(_RoleList[_Index].Level, 5);
                                        itemPref.ShowStar(false, 0, false);
                                        // Armament slots show the base name followed by "+" and
                                        // the armament's star value.
                                        itemPref.ShowName(true, false, _ArmamentData.BaseData.name + "+" + _ArmamentData.Star);
                                    }
                                }
                            }

                            break;
                        }
                    }
                });
            }

            // Both skill slots start as placeholders with their counts hidden. Only list entries 0
            // and 1 can fill them, and an entry with no StrategyConfig leaves its own slot as the
            // placeholder.
            skillItem1.SetName(Lang.get("BattleReportView_10"));
            skillItem2.SetName(Lang.get("BattleReportView_10"));
            skillItem1.ShowCount(false);
            skillItem2.ShowCount(false);            

            for (int i = 0; i < _thirtySixSkillList.Count; i++)
            {                
                StrategyConfig _StrategyConfig = ConfigManager.Instance.GetConfigFromDic<StrategyConfig>(_thirtySixSkillList[i].Id);
                if (null != _StrategyConfig)
                {
                    StrategyData _StrategyData = new StrategyData(_thirtySixSkillList[i].Id, _thirtySixSkillList[i].Level);
                    if (0 == i)
                    {
                        skillItem1.SetData(_StrategyData, false, false);
                        skillItem1.ShowCount(true);
                    }
                    else if (1 == i)
                    {
                        skillItem2.SetData(_StrategyData, false, false);
                        skillItem2.ShowCount(true);
                    }
                }                
            }     
            
            // Look-for battles hide the damage section. The rows and totals below are still built
            // into the hidden section.
            if (m_BattleReportData.BattleType == GameBattleType.LookFor)
            {
                root.Find("DamageScroll").gameObject.SetActive(false);
            }
            //伤兵
            Transform _DamageGrid = root.Find("DamageScroll/DamageGrid");
            // Cell size and spacing are set in code, so any values in the prefab are overridden.
            _DamageGrid.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = new Vector2(52, 60);
            _DamageGrid.GetComponent<UnityEngine.UI.GridLayoutGroup>().spacing = new Vector2(0, 0);
            // Old rows are cleared so a rebuild after a tab change doesn't append a second set.
            GameUtils.ClearChildren(_DamageGrid);
            GameObject _DamagePrefab = root.Find("DamageScroll/DamagePrefab").gameObject;

            int _deadSum = 0, _hurtSum = 0, _brokenSum = 0;
            // One row per damage entry. The role name comes from RoleConfig through the unit found
            // by Uid in this camp. The sums feed the title totals; for example, dead counts 10 and
            // 5 give a dead total of 15.
            for (int i = 0; i < _BattleDamageList.Count; i++)
            {
                GameObject go = GameUtils.addChild(_DamagePrefab, _DamageGrid, true);
                Text damageValue = go.transform.Find("Value").GetComponent<Text>();
                damageValue.GetComponent<RectTransform>().sizeDelta = new Vector2(470, 30);
                damageValue.fontSize = 22;
                // Rich text must be on for the colour markup that HandlerTextAddColor adds to
                // render as colour.
                damageValue.supportRichText = true;
                damageValue.horizontalOverflow = HorizontalWrapMode.Wrap;
                BattleSystem.FightRoleData fd = m_BattleReportData.GetFightRoleDataByUid(_BattleDamageList[i].Uid, camp);
                RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(fd.Sid);
                Color qualityColor = GameUtils.GetColorByQuality(roleConfig.quality);

                // Each row joins the quality-coloured name with dead, hurt and broken-weapon
                // counts, each in a fixed colour and separated by localized fragments.
                damageValue.text = ColorTools.HandlerTextAddColor(qualityColor, "[" + roleConfig.name + "]") + Lang.get("BattleReportView_1") + ColorTools.HandlerTextAddColor(new Color(213f / 255f, 79f / 255f, 79f / 255f), _BattleDamageList[i].DeadCount.ToString()) + Lang.get("BattleReportView_2") + ColorTools.HandlerTextAddColor(new Color(207f / 255f, 185f / 255f, 125f / 255f), _BattleDamageList[i].HurtCount.ToString()) + Lang.get("BattleReportView_39") + ColorTools.HandlerTextAddColor(new Color(194f / 255f, 130f / 255f, 239f / 255f), _BattleDamageList[i].BrokenWeaponCount.ToString());
                _deadSum += _BattleDamageList[i].DeadCount;
                _hurtSum += _BattleDamageList[i].HurtCount;
                _brokenSum += _BattleDamageList[i].BrokenWeaponCount;
            }

            Text dead = root.Find("DamageScroll/Title/dead").GetComponent<Text>();
            Text hurt = root.Find("DamageScroll/Title/hurt").GetComponent<Text>();
            Text broken = root.Find("DamageScroll/Title/broken").GetComponent<Text>();
            
            // Each total uses the same colour as its per-row count above.
            hurt.fontSize = broken.fontSize = dead.fontSize = 24;
            dead.text = Lang.get("BattleReportView_35") + ColorTools.HandlerTextAddColor(new Color(213f / 255f, 79f / 255f, 79f / 255f), _deadSum.ToString());
            hurt.text = Lang.get("BattleReportView_36") + ColorTools.HandlerTextAddColor(new Color(207f / 255f, 185f / 255f, 125f / 255f), _hurtSum.ToString());
            broken.text = Lang.get("BattleReportView_37") + ColorTools.HandlerTextAddColor(new Color(194f / 255f, 130f / 255f, 239f / 255f), _brokenSum.ToString());
        }
        
        // The sociaty name is appended directly after the player name, with no separator.
        nameText.text = _Name + _SociatyIndex;
        // The flag sprite comes from the same country sid that gave the bracketed country name
        // above.
        _SociatyIconImage.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName((PlayerCountry)countryIconSid));
        _SoldierCountText.text = _SoldierCount;        
        _FightingText.text = _fighting.ToString();
	}

    /// <summary>
    /// 初始化奖励
    /// </summary>
    /// <param name="AwardScroll"></param>
    /// <param name="erlArray"></param>
    private void InitAwardInfo(Transform AwardScroll, ErlArray erlArray, Transform target, bool isBandit = false)
    {
        List<AwardData> _list = null;
        if (isBandit)
        {
            List<AwardData> _list1 = PlayerModel.Inst.ParseAward(erlArray.Value[0] as ErlArray);
            List<AwardData> _list2 = PlayerModel.Inst.ParseAward(erlArray.Value[1] as ErlArray);
            _list = new List<AwardData>();

            // 首次击败的 直接显示出来
            for (int i = 0; i < _list1.Count; i++)
            {
                _list1[i].isFirst = true;
                _list.Add(_list1[i]);
            }

            for (int i = 0; i < _list2.Count; i++)
            {
                _list.Add(_list2[i]);
            }
        }
        else
        {
            _list = PlayerModel.Inst.ParseAward(erlArray);
        }

        List<AwardData> _propList = new List<AwardData>();
        List<AwardData> _resList = new List<AwardData>();

        for (int i = 0; i < _list.Count; i++)
        {
            // Entries with a count of 0 are dropped and never shown.
            if (_list[i].num != 0)
            {
                // 资源
                if (GameUtils.IdInEnum<ResType>((int)_list[i].sid))
                {
                    // 特殊类型的不合并，直接显示
                    if (_list[i].isFirst || _list[i].type.Equals("corps_exp") || _list[i].type.Equals("card_exp") || _list[i].type.Equals("feats")
                        ||_list[i].type.Equals("sociaty_num") || _list[i].type.Equals("personal_num"))
                    {
                        _propList.Add(_list[i]);
                    }
                    else 
                    {                        
                        // Resources with the same sid are merged into the first stored entry
                        // itself. For example, sid entries of 100 and 50 become one entry showing
                        // 150.
                        if (_resList.Exists(v => v.sid == _list[i].sid))
                        {
                            _resList.Find(v => v.sid == _list[i].sid).num += _list[i].num;
                        }
                        else 
                        {
                            _resList.Add(_list[i]);
                        }
                    }                    
                }
                else
                {
                    _propList.Add(_list[i]);
                }
            }
        }        

        Transform _ResourceGrid = AwardScroll.Find("ResourcePanel/ResourceGrid");
        GameUtils.ClearChildren(_ResourceGrid);
        GameObject _ResourcePrefab = AwardScroll.Find("ResourcePrefab").gameObject;

        for (int i = 0; i < _resList.Count; i++)
        {
           
            GameObject go = GameUtils.addChild(_ResourcePrefab, _ResourceGrid, true);
            AorImage itemImage = go.transform.Find("Title").GetComponent<AorImage>();
            // The resource icon comes from the award's type name, not from its sid.
            itemImage.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(GameUtils.GetResTypeByName(_resList[i].type)));
            Text itemName = go.transform.Find("Value").GetComponent<Text>();

            // Collection reports prefix non-negative amounts with "+". Other reports show the bare
            // number, and negative amounts keep their own minus sign.
            if (_resList[i].num >= 0)
            {
                // 采集的特殊显示 ‘+’号
                if (CurrentMailData.Source == MailSourceType.Collection)
                {
                    itemName.text = ("+" + _resList[i].num);
                }
                else
                {
                    itemName.text = ("" + _resList[i].num );
                }
            }

            if (_resList[i].num < 0)
            {
                itemName.text = ("" + _resList[i].num);
            }            
        }

        Transform _PropGrid = AwardScroll.Find("PropPanel/PropGrid");
        GameUtils.ClearChildren(_PropGrid);

        for (int i = 0; i < _propList.Count; i++)
        {
            // The index is copied so each asynchronous callback reads its own entry.
            int _index = i;

            ItemPref.LoadPref((go) =>
            {
                // A callback arriving after the window is destroyed does nothing.
                if (this == null)
                    return;

                ItemPref pref = go.GetComponent<ItemPref>();
                pref.SetData(ItemData.GetNewItemData(_propList[_index].sid,null,_propList[_index].num), true);

                pref.ShowFirstKill(_propList[_index].isFirst);
                pref.ShowName(false, false);
                pref.SetCountColor(Color.white);

                go.transform.localScale = Vector3.one * 0.9f;
            }, _PropGrid, ItemPref.ItemPrefType.prop);
        }

        //没有7个物品，不需要告诉玩家，还有物品可以滚动
        if (_propList.Count < 7)
        {
            ScrollRect _ScrollRect = _PropGrid.parent.GetComponent<ScrollRect>();
            if (null != _ScrollRect)
            {
                _ScrollRect.enabled = false;
            }
        }

        // The layout adjustments below run only when report data exists.
        if (m_BattleReportData == null)
            return;

        // The target panel is reset to the origin before the offsets below are applied.
        RectTransform _BG = target.GetComponent<RectTransform>();
        _BG.transform.localPosition = Vector3.zero;
        Transform ResourcePanel = AwardScroll.Find("ResourcePanel");
        Transform PropPanel = AwardScroll.Find("PropPanel");

        float sizeDeltaY = 0;
        float totalY = 0;
        Transform root = target.Find("root");
        Text notContent = null;
        // An empty resource list shows a "none" line. The space it frees is the panel height minus
        // its title and line heights (for example, 200 - 40 - 4 = 156), and PropPanel and root are
        // moved up by that amount.
        if (_resList.Count.Equals(0))
        {
            notContent = ResourcePanel.Find("Title/Text").GetComponent<Text>();
            notContent.supportRichText = true;
            notContent.horizontalOverflow = HorizontalWrapMode.Overflow;
            notContent.text = "" + Lang.get("BattleReportView_13") + ColorTools.HandlerTextAddColor(Color.white, Lang.get("BattleReportView_14"));                                                                                                                                                                                                                                              
            sizeDeltaY = (ResourcePanel as RectTransform).sizeDelta.y - (ResourcePanel.Find("Title") as RectTransform).sizeDelta.y - (ResourcePanel.Find("line") as RectTransform).sizeDelta.y;
            totalY += sizeDeltaY;

            // This is false on rebuilds after a tab change, so the move is applied only once per
            // window.
            if (m_modifyAwardPosition)
            {
                Vector3 ResourcePanel_itemPos = PropPanel.localPosition;
                ResourcePanel_itemPos.y += sizeDeltaY;
                PropPanel.localPosition = ResourcePanel_itemPos;

                ResourcePanel_itemPos = root.transform.localPosition;
                ResourcePanel_itemPos.y += sizeDeltaY;
                root.transform.localPosition = ResourcePanel_itemPos;
            }
        }
        // An empty prop list disables the panel's mask and background, shows a "none" line, and
        // moves root up by the space freed in the same way.
        if (_propList.Count.Equals(0))
        {
            Mask m_Mask = PropPanel.GetComponent<Mask>();
            Image m_Image = PropPanel.GetComponent<Image>();
            if (null != m_Mask)
            {
                m_Mask.enabled = false;
            }
            if (null != m_Image)
            {
                m_Image.enabled = false;
            }
            notContent = PropPanel.Find("Title/Text").GetComponent<Text>();
            notContent.supportRichText = true;
            notContent.horizontalOverflow = HorizontalWrapMode.Overflow;
            notContent.text = "" + Lang.get("BattleReportView_15") + ColorTools.HandlerTextAddColor(Color.white, Lang.get("BattleReportView_14"));
            sizeDeltaY = (PropPanel as RectTransform).sizeDelta.y - (PropPanel.Find("Title") as RectTransform).sizeDelta.y - (PropPanel.Find("line") as RectTransform).sizeDelta.y;            
            totalY += sizeDeltaY;

            if (m_modifyAwardPosition)
            {
                Vector3 localPos = root.transform.localPosition;
                localPos.y += sizeDeltaY;
                root.transform.localPosition = localPos;
            }
        }
    }

    //是否需要打开阵型界面
    private bool IsFeats(MailData _mail)
    {
        //战役邮件
        if (_mail.Source != MailSourceType.Fight)
        {
            return false;
        }

        //没开战役活动
        if (ActivityModel.Inst.GetAdditionShortInfo("feats") == null)
        {
            return false;
        }

        ActivityShortInfo _info = ActivityModel.Inst.GetAdditionShortInfo("feats");

        //战报时间在战役结束之前
        if (_mail.StartTime > _info.startTime && _mail.StartTime < _info.getEndTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 初始化标题
    /// </summary>
    private void InitTittle(Transform tittle, BattleReportType type, int result,MailData mailData)
    {
        AorImage _InitTittle = tittle.GetComponent<AorImage>();
        AorImage _InitTittleLight= tittle.Find("light").GetComponent<AorImage>();
        AorImage _InitTittleText = tittle.Find("light/Text").GetComponent<AorImage>();

        _InitTittle.LoadImage("Ui/MailView/MailView_RGB", "figure", (img) =>
        {
            img.SetNativeSize();
        });

        if (type == BattleReportType.Battle)
        {
            if (result.Equals(0))
            {
                _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_gold", (img) =>
                {
                    img.SetNativeSize();
                });

                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "Win", (img) =>
                {
                    img.SetNativeSize();
                });
            }
            else
            {
                _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_blue", (img) =>
                {
                    img.SetNativeSize();
                });

                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "Lose", (img) =>
                {
                    img.SetNativeSize();
                });
            }
        }
        else if (type == BattleReportType.Collection)
        {
            _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_green", (img) =>
            {
                img.SetNativeSize();
            });

            _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "CollectComplete", (img) =>
            {
                img.SetNativeSize();
            });
        }
        else if (type == BattleReportType.Null)
        {
            _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_gray", (img) =>
            {
                img.SetNativeSize();
            });

            int nullBattleReportType = mailData.GetNullBattleReportType();
            if (7 == nullBattleReportType)
            {
                _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_gray", (img) =>
                {
                    img.SetNativeSize();
                });

                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "GarrisonLimit", (img) =>
                {
                    img.SetNativeSize();
                });
            }
            else if (10 == nullBattleReportType || 11 == nullBattleReportType || 12 == nullBattleReportType || 15 == nullBattleReportType)
            {
                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "NotLookFor", (img) =>
                {
                    img.SetNativeSize();
                });
            }
            else if (13 == nullBattleReportType || 14 == nullBattleReportType)
            {
                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "CannotGarrison", (img) =>
                {
                    img.SetNativeSize();
                });
            }
            else if (27 == nullBattleReportType)
            {
                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "Lose", (img) =>
                {
                    img.SetNativeSize();
                });
            }
            else if (28 == nullBattleReportType)
            {
                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "Win", (img) =>
                {
                    img.SetNativeSize();
                });
            }
            else
            {
                _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "NullReport", (img) =>
                {
                    img.SetNativeSize();
                });
            }
        }
        else if (type == BattleReportType.Investigation)
        {           
            _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_gold", (img) =>
            {
                img.SetNativeSize();
            });

            _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "InvestigationReport", (img) =>
            {
                img.SetNativeSize();
            });
        }
        else if (type == BattleReportType.Garrision)
        {
            _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_gray", (img) =>
            {
                img.SetNativeSize();
            });

            _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "GarrisonLimit", (img) =>
            {
                img.SetNativeSize();
            });
        }
        else if (type == BattleReportType.LookFor)
        {
            _InitTittleLight.LoadImage("Ui/MailView/MailView_RGB", "light_green", (img) =>
            {
                img.SetNativeSize();
            });

            _InitTittleText.LoadImage("Ui/MailView/MailView_RGB", "BackLookFor", (img) =>
            {
                img.SetNativeSize();
            });
        }
    }

    /// <summary>
    /// Stores the new battle index and turns off award repositioning, then rebuilds everything.
    /// InitBattleReport creates a new BattleReportData, so the index reaches the new data through
    /// m_currentIndex.
    /// </summary>
    private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        m_currentIndex = index;
        m_BattleReportData.SetCurrentIndex(index);
        m_modifyAwardPosition = false;
        InitView();
    }

    /// <summary>
    /// 切换坐标
    /// </summary>
    /// <param name="index"></param>
    /// <param name="newObj"></param>
    /// <param name="oldObj"></param>
    private void OnLookForTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // Swaps between the team and detail children and sets the panel height to the value
        // precomputed for that tab. Any other index leaves the children unchanged and reapplies
        // the current height.
        RectTransform _LookForReport = LookForReport as RectTransform;
        // The cast to Vector3 only lets y be edited before casting back; x is kept.
        Vector3 _SizeDelta = (Vector3)_LookForReport.sizeDelta;

        if (index == 0)
        {
            LookForReport.Find("root/TeamDetail").gameObject.SetActive(true);
            LookForReport.Find("root/LookForDetail").gameObject.SetActive(false);
            _SizeDelta.y = m_LookForTag0;
        }
        else if (1 == index)
        {
            LookForReport.Find("root/TeamDetail").gameObject.SetActive(false);
            LookForReport.Find("root/LookForDetail").gameObject.SetActive(true);
            _SizeDelta.y = m_LookForTag1;
        }

        _LookForReport.sizeDelta = (Vector2)_SizeDelta;
    }

    /// <summary>
    /// 切换总管和顾问
    /// </summary>
    /// <param name="index"></param>
    /// <param name="newObj"></param>
    /// <param name="oldObj"></param>
    private void OnInvestigationReportTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // Tab 0 shows the left column and tab 1 shows the right one. Other indexes change nothing.
        if (index == 0)
        {
            m_Left.gameObject.SetActive(true);
            m_Right.gameObject.SetActive(false);
        }
        else if (1 == index)
        {
            m_Left.gameObject.SetActive(false);
            m_Right.gameObject.SetActive(true);
        }
    }


    // 初始化攻防报告
    private void InitBattleReport()
    {
        m_title.gameObject.SetActive(true);
        // The scroll view's content is pointed at this panel so scrolling covers its full height.
        m_ScrollRect.content = m_BattleReport.transform as RectTransform;
        //内容物
        Transform root = m_BattleReport.Find("root");
        m_Left = m_BattleReport.Find("root/Left");
        m_Right = m_BattleReport.Find("root/Right");
        //为m_BattleData赋值，需要的数据在
        m_BattleReportData = new BattleReportData();
        // The data is rebuilt from the attachment on every call, including rebuilds after a tab
        // change.
        m_BattleReportData.InitBattleData(CurrentMailData.Uid, CurrentMailData.Attachment as ErlArray, CurrentMailData);

        m_PageTagManager = GameUtils.GetChild<PageTagManager>(m_BattleReport, "root/Tab/TopPageTagPref", true);
        List<string> _TagList = new List<string>();

        // With several battles there is one tab per battle, labelled with ConverArabToChinese(i +
        // 1) between two localized fragments. For example, a MaxIndex of 3 gives three tabs
        // numbered 1 to 3. A single battle gets one generic tab.
        if (m_BattleReportData.MaxIndex > 1)
        {
            for (int i = 0; i < m_BattleReportData.MaxIndex; i++)
            {
                _TagList.Add(Lang.get("BattleReportView_7") + GameUtils.ConverArabToChinese(i + 1) + Lang.get("BattleReportView_8"));
            }
        }
        else
        {
            _TagList.Add(Lang.get("BagScreenName_0"));
        }

        // OnTagChange is registered as the tab callback, and m_currentIndex keeps the selected tab
        // highlighted after the rebuild.
        m_PageTagManager.InitTopPageTag_V2(_TagList, OnTagChange, m_currentIndex, true);

        m_BattleReport.gameObject.SetActive(true);
        m_SendTime = m_BattleReport.Find("SendTime").GetComponent<Text>();

        if (m_BattleReportData.Award != null)
        {
            // These five battle types deliver awards as a first-kill array plus a normal array,
            // which InitAwardInfo splits.
            bool isBandit =
                m_BattleReportData.BattleType == GameBattleType.AttackWildMonster
                || m_BattleReportData.BattleType == GameBattleType.AttackResourceMonster
                || m_BattleReportData.BattleType == GameBattleType.AttackCityMonster
                || m_BattleReportData.BattleType == GameBattleType.NpcAttackCityPlayer
                || m_BattleReportData.BattleType == GameBattleType.AttackNanman;

            InitAwardInfo(m_BattleReport.Find("AwardScroll"), m_BattleReportData.Award, m_BattleReport.transform, isBandit);
        }
        // Left always shows the attacker and right the defender, for the same battle index.
        InitRoleInfo(m_Left, 0, m_currentIndex);//默认显示0
        InitRoleInfo(m_Right, 1, m_currentIndex);//默认显示0
        m_SendTime.text = GameUtils.GetTimeDescExtra(m_BattleReportData.SendTime);
        InitDetailTheme(m_BattleReport.Find("ThemeRoot"));
        m_resultTittle = m_BattleReport.Find("tittle").GetComponent<AorImage>();
        InitTittle(m_resultTittle.transform, BattleReportType.Battle, m_BattleReportData.Result,CurrentMailData);
        LoadTittleEffect(m_resultTittle.transform.Find("effectRoot"), 10, m_BattleReportData.Result);

        m_BtnStatistics = m_BattleReport.Find("BtnGrid/BtnStatistics").GetComponent<AorButton>();
        m_BtnShare = m_BattleReport.Find("BtnGrid/BtnShare").GetComponent<AorButton>();
        m_BtnReview = m_BattleReport.Find("BtnGrid/BtnReview").GetComponent<AorButton>();
        m_BtnRevenge = m_BattleReport.Find("BtnGrid/BtnRevenge").GetComponent<AorButton>();
        m_ShareRoot = m_BattleReport.Find("ShareRoot");
        m_BtnShareTieBa = m_ShareRoot.Find("root/Btn_ShareTieBa").GetComponent<AorButton>();
        m_BtnShareWeiXin = m_ShareRoot.Find("root/Btn_ShareWeiXin").GetComponent<AorButton>();
        m_BtnShareFacebook = m_ShareRoot.Find("root/Btn_Facebook").GetComponent<AorButton>();        

        //战斗胜利不显示分享
        if (m_BattleReportData.Result == 1)
        {
            m_ShareRoot.gameObject.SetActive(false);            
        }
        else if (Main.Inst.IsSDK && !string.IsNullOrEmpty(SDKHandler.inst.AppInfo.platform))
        {
            // Enum.Parse throws on a string that is neither a member name nor a number. IsDefined
            // then rejects numeric strings that name no member.
            object _enum = Enum.Parse(typeof(Def.PlatFormType), SDKHandler.inst.AppInfo.platform);
            if (Enum.IsDefined(typeof(Def.PlatFormType), _enum))
            {
                Def.PlatFormType _PlatFormType = (Def.PlatFormType)_enum;

                string _desc = EnumHandler.GetDescription((Def.PlatFormType)_enum);

                // The platform's description chooses at most one of the three share buttons; an
                // empty description hides the whole share root.
                if (!string.IsNullOrEmpty(_desc))
                {
                    m_ShareRoot.gameObject.SetActive(true);
                    m_BtnShareTieBa.gameObject.SetActive(false);
                    m_BtnShareWeiXin.gameObject.SetActive(false);
                    m_BtnShareFacebook.gameObject.SetActive(false);

                    if (_desc == "WeiXin" && !CrossBattleModel.Inst.IsInServer)
                    {
                        m_BtnShareWeiXin.gameObject.SetActive(true);
                    }
                    else if (_desc == "TieBa")
                    {
                        m_BtnShareTieBa.gameObject.SetActive(true);
                    }
                    else if (_desc == "Facebook")
                    {
                        m_BtnShareFacebook.gameObject.SetActive(true);

                    }

                    //防沉迷测试
                    PlayerModel.Inst.CheckIsShowTieBa(delegate
                    {
                        m_BtnShareTieBa.gameObject.SetActive(true);
                    });

                    //台湾Android和IOS的Facebook按钮不显示
                    if (_PlatFormType == Def.PlatFormType.Taiwan_IOS ||
                        _PlatFormType == Def.PlatFormType.Taiwan_Android ||
                        _PlatFormType == Def.PlatFormType.GangAo_IOS ||
                        _PlatFormType == Def.PlatFormType.GangAo_Android)
                    {
                        m_BtnShareFacebook.gameObject.SetActive(false);
                    }                    
                }
                else
                {
                    m_ShareRoot.gameObject.SetActive(false);                    
                }

                // These two platform types hide the share root entirely.
                if (_PlatFormType == Def.PlatFormType.AlneLin_HW_Android
                    || _PlatFormType == Def.PlatFormType.AlneLin_HW_IOS)
                {
                    m_ShareRoot.gameObject.SetActive(false);
                }

            }
            else
            {
                YoukiaCore.Log.Error("平台ID有误，未被定义 error id：" + SDKHandler.inst.AppInfo.platform);
                m_ShareRoot.gameObject.SetActive(false);
            }            
        }
        else
        {
            m_ShareRoot.gameObject.SetActive(false);
        }
        m_ShareRoot.gameObject.SetActive(false);

        // Buttons are wired before the type checks below, which only hide some of them.
        InitBtn();
        // For these four battle types statistics and review are hidden, and the revenge flag is
        // not recalculated.
        if (m_BattleReportData.BattleType == GameBattleType.AttackBuildingValue
            || m_BattleReportData.BattleType == GameBattleType.Tower
            || m_BattleReportData.BattleType == GameBattleType.StationBuildingDefence
            || m_BattleReportData.BattleType == GameBattleType.AttackMapEventValue)
        {
            m_BtnStatistics.gameObject.SetActive(false);
            m_BtnReview.gameObject.SetActive(false);
        }
        else
        {
            // Revenge is offered only when the first defender's Uid, as a string, equals the
            // player's Uid and the battle is a player or resource-player defence. This needs at
            // least one defender entry.
            m_showRevengeBtn = m_BattleReportData.DefenderBaseInfoList[0].Uid.ToString().Equals(PlayerModel.Inst.Uid) && (GameBattleType.PlayerDefense == m_BattleReportData.BattleType || GameBattleType.ResourcePlayerDefense == m_BattleReportData.BattleType);
            if (GameBattleType.AttackCityWall == m_BattleReportData.BattleType||
                m_BattleReportData.BattleType == GameBattleType.AttackStationValue)
            {
                m_BtnStatistics.gameObject.SetActive(false);
                m_BtnReview.gameObject.SetActive(false);
            }
        }

        m_BtnRevenge.gameObject.SetActive(m_showRevengeBtn);

        //修改整个根节点的ItemPos,其中包含奖励的根据奖励的界面，而进行修改.
        RectTransform _BattleReport = m_BattleReport as RectTransform;
        RectTransform BG = root.Find("BG") as RectTransform;        
        // Panel height is |root y| + |BG y| + BG height. For example, root at -100 and BG at -50
        // with height 800 gives 950, so the scroll range fits the content.
        _BattleReport.sizeDelta = new Vector2(_BattleReport.sizeDelta.x, Mathf.Abs(root.localPosition.y) + Mathf.Abs(BG.localPosition.y) + BG.sizeDelta.y);
    }

    /// <summary>
    /// Registered for link clicks in the theme text. After the link is handled, both this window
    /// and the mail view are closed.
    /// </summary>
    private void OnJumpClick(string link)
    {
        ChatModel.Instance.OnClickSpecFuntion(link);
        Close();
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MailView);
    }

    /// <summary>
    /// 初始化空战报
    /// </summary>
    private void InitNullBattleReport()
    {
        // Null reports are not scrollable: the title, scroll rect, background image and MaskPlus
        // are all switched off, but the components are kept.
        m_title.gameObject.SetActive(false);
        m_ScrollRect.enabled = false;
        m_ScrollRect.gameObject.GetComponent<Image>().enabled = false;
        m_ScrollRect.gameObject.GetComponent<MaskPlus>().enabled = false;
        m_ScrollRect.content = m_NullBattleReport.transform as RectTransform;

        m_NullBattleReport.gameObject.SetActive(true);

        m_SendTime = m_NullBattleReport.Find("SendTime").GetComponent<Text>();
        m_resultTittle = m_NullBattleReport.Find("tittle").GetComponent<AorImage>();

        InitTittle(m_resultTittle.transform, BattleReportType.Null, -1,CurrentMailData);

        // The send time comes from the mail's StartTime, because no report data is built for this
        // layout.
        m_SendTime.text = GameUtils.GetTimeDescExtra(CurrentMailData.StartTime);
        InitDetailTheme(m_NullBattleReport.Find("ThemeRoot"));

        // 加载文字部分的背景图像
        int nullBattleReportType = CurrentMailData.GetNullBattleReportType();
        string path = "Textures/Mail/NullBattleReport/";
        if (nullBattleReportType.Equals(1) || nullBattleReportType.Equals(2))
        {
            path += "1";
        }
        else if (nullBattleReportType.Equals(3) || nullBattleReportType.Equals(7) || nullBattleReportType.Equals(8) ||
           nullBattleReportType.Equals(9) || nullBattleReportType.Equals(26))
        {
            path += "2";
        }
        else if (nullBattleReportType.Equals(4) || nullBattleReportType.Equals(6))
        {
            path += "3";
        }
        else if (nullBattleReportType.Equals(5))
        {
            path += "4";
        }
        else if (nullBattleReportType.Equals(10) || nullBattleReportType.Equals(11))
        {
            path += "collect";
        }
        else 
        {
            path += "2";
        }

        AorRawImage back = m_NullBattleReport.Find("back").GetComponent<AorRawImage>();
        back.LoadImage(path);
    }

    /// <summary>
    /// 初始化采集攻防报告
    /// </summary>
    private void InitCollectReport()
    {
        // Unlike the null layout, this removes the panel's Image and MaskPlus components outright.
        // Destroy takes effect at the end of the frame.
        m_title.gameObject.SetActive(false);
        m_ScrollRect.enabled = false;
        Destroy(m_ScrollRect.gameObject.GetComponent<Image>());
        Destroy(m_ScrollRect.gameObject.GetComponent<MaskPlus>());
        m_ScrollRect.content = m_CollectReport.transform as RectTransform;

        m_CollectReport.gameObject.SetActive(true);


        m_SendTime = m_CollectReport.Find("SendTime").GetComponent<Text>();
        m_resultTittle = m_CollectReport.Find("tittle").GetComponent<AorImage>();

        InitTittle(m_resultTittle.transform, BattleReportType.Collection, -1,CurrentMailData);
        LoadTittleEffect(m_resultTittle.transform.Find("effectRoot"), 11, -1);
        // The title image is made fully transparent, while its child light, text and effect
        // objects still draw.
        m_resultTittle.color = new Color(0, 0, 0, 0);
        // The attachment is read by position: element 2 is a map position string and element 3 a
        // time string.
        ErlArray ea = CurrentMailData.Attachment as ErlArray;
        Vector2 pos = MapUtils.StrToUV(ea.Value[2].getValueString());

        m_SendTime.text = GameUtils.GetTimeDescExtra(GameUtils.Str2Long(ea.Value[3].getValueString()));

        m_BattleReportData = new BattleReportData();
        m_BattleReportData.InitBattleData(CurrentMailData.Uid, CurrentMailData.Attachment as ErlArray, CurrentMailData);

        InitDetailTheme(m_CollectReport.Find("ThemeRoot"));
        // The award list comes from the report data, and no first-kill split is applied.
        InitAwardInfo(m_CollectReport.Find("AwardScroll"), m_BattleReportData.Award, m_CollectReport.transform);
    }

    //初始化资源点调查
    private void InitInvestigationReport()
    {
        // Shows the defenders of a resource point. One defender fills the right column; with more,
        // the left column gets defender 0 and the right defender 1, selectable by tab. Awards,
        // city defences and the panel height are then read from the attachment.
        m_title.gameObject.SetActive(true);
        m_ScrollRect.content = m_InvestigationReport.transform as RectTransform;
        //内容物
        Transform root = m_InvestigationReport.Find("root");
        m_Left = m_InvestigationReport.Find("root/Left");
        m_Right = m_InvestigationReport.Find("root/Right");
        //为m_BattleData赋值，需要的数据在
        m_BattleReportData = new BattleReportData();
        m_BattleReportData.InitBattleData(CurrentMailData.Uid, CurrentMailData.Attachment as ErlArray, CurrentMailData);
  
        m_PageTagManager = GameUtils.GetChild<PageTagManager>(m_InvestigationReport, "root/Tab/TopPageTagPref", true);
        List<string> _TagList = new List<string>();

        // The first tab is always present. A second tab is added only when there is more than one
        // defender.
        _TagList.Add(Lang.get("CityDefence_Type1"));

        //大于一项才有切换
        if (m_BattleReportData.DefenderBaseInfoList.Count > 1)
        {
            _TagList.Add(Lang.get("Common_HelpDef"));

            InitRoleInfo(m_Left, 1, 0);//默认显示0
            InitRoleInfo(m_Right, 1, 1);//默认显示0
        }
        else
        {
            InitRoleInfo(m_Right, 1, 0);//默认显示0
        }

        m_PageTagManager.InitTopPageTag_V2(_TagList, OnInvestigationReportTagChange, m_currentIndex, true);

        // The right column is shown first, whichever tab is highlighted. Tab 0 switches to the
        // left column, which is filled only when there are two or more defenders.
        m_Left.gameObject.SetActive(false);
        m_Right.gameObject.SetActive(true);

        m_InvestigationReport.gameObject.SetActive(true);

        m_SendTime = m_InvestigationReport.Find("SendTime").GetComponent<Text>();
        m_resultTittle = m_InvestigationReport.Find("tittle").GetComponent<AorImage>();

        InitTittle(m_resultTittle.transform, BattleReportType.Investigation, m_BattleReportData.Result,CurrentMailData);
        // Investigation always uses the source-10, result-0 title effect.
        LoadTittleEffect(m_resultTittle.transform.Find("effectRoot"), 10, 0);

       
        //CurrentMailData.Attachment 是list的类型 eai的话就是ErlArray
        ErlArray _Attachment = CurrentMailData.Attachment as ErlArray;
        // num walks the attachment by position. It starts at 1 and is bumped to 2 for the attacker
        // list, 3 for awards, skips 4, and reaches 5 for the city-defence list.
        int num = 1;//资源点ID

        //声望ID
        num++;
        ErlArray _AttackerInfoList = _Attachment.Value[num++] as ErlArray;
        ErlArray _AwardList = _Attachment.Value[num++] as ErlArray;
        if (_AwardList != null)
        {
            InitAwardInfo(m_InvestigationReport.Find("AwardScroll"), _AwardList, m_InvestigationReport.transform);
            //只有攻防报告需要消除，资源报告，副本这些还需要继续刷新UI
            m_BattleReportData.Award = null;
        }
        num++;
        ErlArray _CityWind = _Attachment.Value[num++] as ErlArray;
        Transform cityWinds = m_InvestigationReport.Find("root/cityWall/root");
        // City-defence slot i is the child named i. Each entry's first and second values go into
        // CityDefenceData.
        for (int i = 0; i < _CityWind.Value.Length; i++)
        {
            ErlArray city = _CityWind.Value[i] as ErlArray;
            ItemPref itemPref = cityWinds.Find(i.ToString()).GetComponent<ItemPref>();
            itemPref.SetData(new CityDefenceData(GameUtils.Str2Long(city.Value[0].getValueString()), GameUtils.Str2Int(city.Value[1].getValueString())), false, false);
        }
        
        num++;//总管属性Id
        num++;//顾问属性Id

        m_SendTime.text = GameUtils.GetTimeDescExtra(m_BattleReportData.SendTime);
        InitDetailTheme(m_InvestigationReport.Find("ThemeRoot"));

        // Panel height is |root y| + 80 + the BG height, which sets the scroll range for this
        // layout.
        m_InvestigationReport.GetComponent<RectTransform>().sizeDelta = new Vector2(m_InvestigationReport.GetComponent<RectTransform>().sizeDelta.x, Mathf.Abs(root.localPosition.y) + 80 + (root.Find("BG") as RectTransform).sizeDelta.y);
    }

    /// <summary>
    /// 初始化驻军战报
    /// </summary>
	void InitGarrisonReport()
	{

    }

    /// <summary>
    /// 初始化查找邮件
    /// </summary>
    private void InitLookForReport()
    {
        // Look-for reports show the attacker team on one tab and a list of look-for events on the
        // other. The heights for both tabs are computed here, and the team tab's height is applied
        // first.
        m_title.gameObject.SetActive(true);

        m_ScrollRect.content = LookForReport.transform as RectTransform;
        //阵容
        m_Left = LookForReport.Find("root/TeamDetail/Left");
        m_Right = LookForReport.Find("root/TeamDetail/Right");
        Transform _LookForReportTag = LookForReport.Find("root");
        //为m_BattleData赋值，需要的数据在
        m_BattleReportData = new BattleReportData();
        m_BattleReportData.InitBattleData(CurrentMailData.Uid, CurrentMailData.Attachment as ErlArray, CurrentMailData);

        m_PageTagManager = GameUtils.GetChild<PageTagManager>(LookForReport, "root/Tab/TopPageTagPref", true);
        List<string> _TagList = new List<string>();

        _TagList.Add(Lang.get("BattleReportView_16"));
        _TagList.Add(Lang.get("BattleReportView_17"));
        m_PageTagManager.InitTopPageTag_V2(_TagList, OnLookForTagChange, m_currentIndex, true);

        m_BtnStatistics = LookForReport.Find("BtnGrid/BtnStatistics").GetComponent<AorButton>();
        m_BtnShare = LookForReport.Find("BtnGrid/BtnShare").GetComponent<AorButton>();
        m_BtnReview = LookForReport.Find("BtnGrid/BtnReview").GetComponent<AorButton>();

        // InitBtn wires only the buttons that are set. On this layout statistics and review are
        // hidden straight afterwards, and revenge keeps any button and flag left by an earlier
        // battle build.
        InitBtn();
        //查找武将不现实暂时不需要对其初始
        m_BtnStatistics.gameObject.SetActive(false);
        m_BtnReview.gameObject.SetActive(false);

        if (m_BtnRevenge != null)
        {
            m_BtnRevenge.gameObject.SetActive(m_showRevengeBtn);
        }

        m_Left.gameObject.SetActive(true);
        m_Right.gameObject.SetActive(false);

        // Only the attacker side, at index 0, is filled for the team tab.
        InitRoleInfo(m_Left, 0, 0);//默认显示0


        LookForReport.gameObject.SetActive(true);

        m_SendTime = LookForReport.Find("SendTime").GetComponent<Text>();
        m_resultTittle = LookForReport.Find("tittle").GetComponent<AorImage>();

        InitTittle(m_resultTittle.transform, BattleReportType.LookFor, m_BattleReportData.Result,CurrentMailData);

        // Awards are shown once and then cleared from the data, as in the investigation layout.
        ErlArray Attachment = m_BattleReportData.Award;
        if (Attachment != null)
        {
            InitAwardInfo(LookForReport.Find("AwardScroll"), Attachment, LookForReport.transform);
            //只有攻防报告需要消除，资源报告，副本这些还需要继续刷新UI
            m_BattleReportData.Award = null;
        }

        m_SendTime.text = GameUtils.GetTimeDescExtra(m_BattleReportData.SendTime);
        InitDetailTheme(LookForReport.Find("ThemeRoot"));


        //根据所有的查找详细数据生成
        Transform t_TeamDetail = LookForReport.Find("root/TeamDetail");
        Transform t_LookForDetail = LookForReport.Find("root/LookForDetail");

        //查找详细信息
        RectTransform t_LookForDetailItemRoot = t_LookForDetail.Find("Panel/Grid") as RectTransform;
        GameObject _LookForDetailItem = t_LookForDetail.Find("Panel/LookForDetailItem").gameObject;

        float count = 0;

        // The event list is parsed from the report's look-for detail array by MapNet.
        List<MapXunFangEventData> _TempMapXunFangEventDataList = GameNetBase.getNet<MapNet>().ParseMapXunFangEventDataList(m_BattleReportData.LookForDetailArray);

        // Items are stacked by hand: each sits at y = -count, and count grows by the item height
        // plus 2. For example, heights 40 and 60 place the items at 0 and -42 and leave count at
        // 104, which becomes the grid height.
        for (int i = 0; i < _TempMapXunFangEventDataList.Count; i++)
        {
            GameObject go = GameUtils.addChild(_LookForDetailItem, t_LookForDetailItemRoot, true);
            go.SetActive(true);
            LookForDetailItem _LookForDetailItem_TempScript = go.AddComponent<LookForDetailItem>();

            _LookForDetailItem_TempScript.InitItem(_TempMapXunFangEventDataList[i].desc);            

            (go.transform as RectTransform).localPosition = new Vector3(0, -1.0f * (count), 0);
            count = count + _LookForDetailItem_TempScript.SizeDeltaY + 2f;

            //修改grid的y
            Vector2 _sizeDelta = t_LookForDetailItemRoot.sizeDelta;
            _sizeDelta.y = count;
            t_LookForDetailItemRoot.sizeDelta = _sizeDelta;            
        }

        RectTransform dd = t_LookForDetail.Find("BG") as RectTransform;
        Vector2 _sizeDelta1 = dd.sizeDelta;

        // The detail background is 30 units taller than the grid.
        _sizeDelta1.y = t_LookForDetailItemRoot.sizeDelta.y + 30;
        dd.sizeDelta = _sizeDelta1;

        RectTransform teamBG = t_TeamDetail.Find("BG") as RectTransform;
        // Each tab's height is |root y| + 70 + that tab's BG height + |BG y|, and
        // OnLookForTagChange switches between them.
        m_LookForTag0 = Mathf.Abs(_LookForReportTag.localPosition.y) + 70f + teamBG.sizeDelta.y + Mathf.Abs(teamBG.localPosition.y);
        m_LookForTag1 = Mathf.Abs(_LookForReportTag.localPosition.y) + 70f + dd.sizeDelta.y + Mathf.Abs(dd.localPosition.y);

        RectTransform _LookForReport = LookForReport as RectTransform;

        // The panel opens at the team tab's height, matching the team detail shown first.
        _LookForReport.sizeDelta = new Vector2(_LookForReport.sizeDelta.x, m_LookForTag0);
    }

    /// <summary>
    /// Wires every button that is non-null. Field values kept from an earlier build can therefore
    /// be wired again when another layout calls this.
    /// </summary>
    private void InitBtn()
    {
        // 战报统计面板
        if(m_BtnStatistics != null)
        {
            GameUtils.JustAddOneButtonEvent(m_BtnStatistics, () =>
            {
                // The record is generated and converted only once; later clicks reuse the list.
                // Entries follow the order of the record dictionary's Values.
                if (m_BattleStatisticsDataList == null)
                {
                    var roleRecord = GameUtils.GenerateBattleRecord(m_BattleReportData.BattleData);
                    m_BattleStatisticsDataList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();

                    var _count = roleRecord.Count;
                    var _list = new BattleSystem.ThreeKingdomsBattle.RoleBattleRecord[_count];

                    roleRecord.Values.CopyTo(_list, 0);
                    for (int i = 0; i < _list.Length; i++)
                    {
                        m_BattleStatisticsDataList.Add(new BattleReportStatisticsWindow.BattleStatisticsData
                            (_list[i].RoleName, _list[i].AttackDamage, _list[i].SkillDamage, _list[i].RecoverNum,
                            _list[i].AffectedDamage, _list[i].InjuredTroopNum, _list[i].LossTroopNum, _list[i].Camp));
                    }
                }

                // The window receives both the flat statistics list and the full report data.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportStatisticsWindow, new object[] { m_BattleStatisticsDataList, m_BattleReportData});
            });
        }

        // 战报回顾
        if(m_BtnReview != null)
        {
            GameUtils.JustAddOneButtonEvent(m_BtnReview, () =>
            {
                // This static flag blocks every button while the scene loads; only the loading
                // callback below clears it.
                AorButton.IsDisableAllBtn = true;

                //打开战报回顾场景，关闭现在两个界面
                ShowWindowManager.Instance.HideWindow(Def.eWindowType.MailView);
                ShowWindowManager.Instance.HideWindow(Def.eWindowType.BattleReportView);

                FromBattleReportView = true;
                //进入战斗场景
                SGGame.s_BattleData = m_BattleReportData.BattleData;
                SGGame.IsBattleReport = true;
                SGGame.ReportBattleRet = m_BattleReportData.Result;

                // 加载加载场景
                LoadingController.LoadingImage = "Textures/loadingbg";

                StageManager stageManager = YKApplication.Instance.GetManager<StageManager>();
                // The callback runs when loading finishes. It restores the buttons, clears the
                // custom loading image and opens the battle page.
                stageManager.CurrentStage.ShowLoading(() =>
                {
                    // 恢复显示
                    AorButton.IsDisableAllBtn = false;
                    LoadingController.LoadingImage = "";
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
                }, 0, eSceneType.BattleReport);
            });
        }


        // 分享按钮
        if(m_BtnShare != null)
        {
            GameUtils.JustAddOneButtonEvent(m_BtnShare, () =>
            {
                // Shares the current mail as a battle report to chat.
                CommonModel.Inst.ShareMsgToChat(ShareType.BattleReport, CurrentMailData);
            });
        }

        // 复仇按钮
        if (m_BtnRevenge != null)
        {
            GameUtils.JustAddOneButtonEvent(m_BtnRevenge, () =>
            {
                // Revenge targets the attacker's map point, name and Uid from the report data of
                // the last build.
                Vector2 _Point = m_BattleReportData.AttackerBaseInfo.Point;
                string _uid = m_BattleReportData.AttackerBaseInfo.Uid.ToString();
                string _Name = m_BattleReportData.AttackerBaseInfo.Name;
                CityExlieModel.Inst.MapRevenge(_Point, _Name, _uid, CityExlieModel.CityExlieType.Role);
            });
        }
        //贴吧分享
        if (null != m_BtnShareTieBa)
        {
            GameUtils.JustAddOneButtonEvent(m_BtnShareTieBa, () =>
            {
                ShareManager.Instance.ShareTieBa();
            });
        }
        //微信分享
        if (null != m_BtnShareWeiXin)
        {
            GameUtils.JustAddOneButtonEvent(m_BtnShareWeiXin, () =>
            {
                ShareManager.Instance.ShareWeiXin();
            });
        }
        //Facebook分享
        if (null != m_BtnShareFacebook)
        {
            GameUtils.JustAddOneButtonEvent(m_BtnShareFacebook, () =>
            {
                ShareManager.Instance.ShareFacebook();
            });
        }

    }

    /// <summary>
    /// 描述
    /// </summary>
    /// <param name="themeRoot"></param>
    private void InitDetailTheme(Transform themeRoot)
    {
        // The theme text is built from the mail together with the current report data, and its
        // link clicks are routed to OnJumpClick.
        string title = CurrentMailData.GetDetailThemeFormat(m_BattleReportData);
        AorTextIncSprites theme = themeRoot.Find("Coord").GetComponent<AorTextIncSprites>();
        theme.text = title;

        theme.onHrefClick.AddListener(OnJumpClick);
    }

    /// <summary>
    /// 修改回顾按钮回调
    /// </summary>
    public void SetBtnReviewCallBack(UnityAction callBack)
    {
        // m_BtnReview is assigned only by the battle and look-for layouts, so this must be called
        // after one of them is built.
        GameUtils.JustAddOneButtonEvent(m_BtnReview, callBack);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void HideShareBtn()
    {
        // m_BtnShare is assigned only by the battle and look-for layouts, so this must be called
        // after one of them is built.
        m_BtnShare.gameObject.SetActive(false);
    }

    /// <summary>
    /// Holds the view's GameObject, set at the end of Initialization and cleared in OnDestroy.
    /// </summary>
    private static GameObject _this;
    /// <summary>
    /// 得到自己对象
    /// </summary>
    public static GameObject GetThis()
    {
        // Returns null before Initialization finishes and after the view is destroyed.
        return _this;
    }

    /// <summary>
    /// 加载武将的武器和宝物信息
    /// </summary>
    void initRoleItem(Transform target, BattleSystem.FightRoleData roleDta, int weaponLevel)
    {
        Slider weaponSlider = target.Find("weaponSlider").GetComponent<Slider>();
        Text weaponText = target.Find("weaponSlider/Text").GetComponent<Text>();

        AorRawImage treasureImg = target.Find("objectRoot/treasure/Text").GetComponent<AorRawImage>();
        AorButton treasureBtn = target.Find("objectRoot/treasure/Text").GetComponent<AorButton>();
        AorRawImage mountImg = target.Find("objectRoot/mount/Text").GetComponent<AorRawImage>();
        AorButton mountBtn = target.Find("objectRoot/mount/Text").GetComponent<AorButton>();
        AorRawImage weaponImg = target.Find("objectRoot/weapon/Text").GetComponent<AorRawImage>();
        AorButton _weaponBtn = target.Find("objectRoot/weapon/Text").GetComponent<AorButton>();

        weaponSlider.interactable = false;

        // Weapon slider is remaining weapons over the unit's MaxSoldierNum. For example, 300 of
        // 600 gives 0.5, and a count of 0 shows the empty label instead of a number.
        int num = m_BattleReportData.GetWeaponCountAfter(roleDta);
        float value = ((float)num) / ((float)roleDta.MaxSoldierNum);
        weaponSlider.value = value;
        if (num == 0)
        {
            weaponText.text = Lang.get("QuickFormationQueuezEmpty");
        }
        else
        {
            weaponText.text = num.ToString();
        }


        //宝物
        treasureBtn.onClick.RemoveAllListeners();
        // The treasure icon and tip are set only when the treasure sid has an EquipConfig;
        // otherwise the button is left with no listener.
        EquipConfig _equipConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(roleDta.TreasureSid);
        if (null != _equipConfig)
        {
            treasureImg.LoadImage(_equipConfig.icon);

            GameUtils.JustAddOneButtonEvent(treasureBtn, () =>
            {                
                // The report flag is set before the tip window opens.
                TreasureInfoPanel.m_bIsReport = true;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.EquipTipView, new object[] { _equipConfig });
            });
        }

        //坐骑
        mountBtn.onClick.RemoveAllListeners();
        _weaponBtn.onClick.RemoveAllListeners();

        //武器
        WeaponConfig _weaponConfig = ConfigManager.Instance.GetConfigFromDic<WeaponConfig>(roleDta.WeaponSid);
        if (null != _weaponConfig)
        {
            weaponImg.LoadImage(_weaponConfig.icon);

            GameUtils.JustAddOneButtonEvent(_weaponBtn, () =>
            {
                // The weapon info is built from the config id with both remaining arguments fixed
                // at 1, and the panel opens at the button's world position.
                RoleWeaponInfo _weaponInfo = new RoleWeaponInfo((int)_weaponConfig.id, 1, 1);
                ItemInfoModel.Inst.OpenPanel(_weaponInfo, _weaponBtn.transform.position, false);
            });
        }
    }
}
