/*
 * Drives the formation editing screen: a left column with one button per configured formation, and
 * a right side for the chosen formation's soldiers, load, skill slots, fetter, garrison and
 * auto-supply controls. Initialization reads the start arguments (formation index and an optional
 * close callback) and builds the button column. It then asks FormationManager to allocate all
 * formations, and calls RefreshView for the current index only inside that callback. RefreshView
 * is the central redraw: button clicks, server callbacks and matching update events all route into
 * it, and it stores the index as the shared selection. OnDestroy removes the global events
 * subscribed in Initialization and restores the ambient light and level lock set at startup.
 */
using UnityEngine;
using System;
using Renvoro.AssetBundles;
using YoukiaCore;
using YoukiaUnity.GUI;
using System.Collections.Generic;
using YoukiaUnity.Scene;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaUnity.App;
using System.Linq;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// Formation indices passed around this class are 1-based keys into
/// FormationManager.Instance.FormationDic, while the button and fighting-text lists are 0-based, so
/// formation n maps to list slot n - 1.
/// </summary>
public class FormationViewController : GuiTreeController
{
    /// <summary>
    /// Color applied to the animated soldier count by the custom formatter that RefreshView
    /// installs.
    /// </summary>
    Color32 mCountColor = new Color32(144, 185, 153, 0);

    /// <summary>
    /// Optional callback taken from the second start argument; ClosePage runs it before closing the
    /// window.
    /// </summary>
    private CallBack m_callBack;
    private Transform m_Transform;
    /// <summary>
    /// Ambient light captured in Initialization before it is forced to white; OnDestroy writes it
    /// back.
    /// </summary>
    private Color m_ambientLight;
    /// <summary>
    /// Holds only the buttons of unlocked formations, in configuration order; used to reset them
    /// all to the unselected sprite before one is highlighted.
    /// </summary>
    private List<AorButton> m_btnList = new List<AorButton>();
    private int m_currentFormationIndex = 1; //编队序号从1开始
    /// <summary>
    /// Hero ids delivered by the FormationNewFetterCount event; they drive the fetter red point and
    /// are handed to the fetter window.
    /// </summary>
    private List<long> m_newFetterHeroSidList = new List<long>();

    private GameObject m_objRedPoint;
    private Text m_txtRedPoint;

    private GameObject m_objGarrison;
    private AorButton m_btnGarrison;
    private AorButton m_btnRetreat;
    private GameObject mAutoSupplyCheckMark;
    private AorButton mAutoSupplyBtn;
    private Text m_soldierCount;
    private UITextAnimation m_soldierCountAni;
    /// <summary>
    /// One fighting-value Text transform per configured formation, locked ones included, so slot i
    /// belongs to formation i + 1; RoleFightingUpdateUI animates these texts, and FightingTipWindow
    /// receives the selected one as its effect root.
    /// </summary>
    private List<Transform> m_fightingEffectRootList = new List<Transform>();

    #region 生命周期

    public override void OnAwake()
    {
        base.OnAwake();
        // The background texture is loaded in OnAwake, ahead of Initialization.
        transform.Find("bgImage").GetComponent<AorRawImage>().LoadImage("Textures/bg/bg_formation");
    }

    protected override void Initialization()
    {
        base.Initialization();
        //级别保护界面锁
        LevelView.m_lock = true;

        // All Find calls below resolve relative to this transform, so these child paths must match
        // the prefab hierarchy.
        m_Transform = transform;
        m_objRedPoint = GameUtils.GetChild(gameObject, "BtnFetter/RedPointPref");
        m_txtRedPoint = GameUtils.GetChild<Text>(m_objRedPoint, "Tip/Text");

        // Captured before it is overwritten so OnDestroy can restore the scene lighting.
        m_ambientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;

        // Element 0 is the formation index, parsed through its string form; element 1, if present,
        // must be a CallBack, otherwise the 'as' cast leaves m_callBack null.
        object[] _args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.FormationView);
        m_currentFormationIndex = GameUtils.Str2Int(_args[0].ToString());
        if (_args.Length >= 2)
        {
            m_callBack = _args[1] as CallBack;
        }

        var closeBtn = m_Transform.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(() => { ClosePage(); });

        mAutoSupplyBtn = transform.Find("AutoSupply").GetComponent<AorButton>();
        mAutoSupplyCheckMark = mAutoSupplyBtn.transform.Find("Background/Checkmark").gameObject;

        // The auto-supply toggle is shown only once the player level reaches the AutoSupplyLv
        // global value, e.g. level 12 against a threshold of 15 hides it.
        mAutoSupplyBtn.gameObject.SetActive(PlayerModel.Inst.Lv >= GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.AutoSupplyLv)));
        m_objGarrison = GameUtils.GetChild(gameObject, "Garrison");
        m_btnGarrison = GameUtils.GetChild<AorButton>(m_objGarrison, "BtnGarrison");
        m_btnGarrison.onClick.AddListener(OnBtnGarrisonClick);
        m_btnRetreat = GameUtils.GetChild<AorButton>(m_objGarrison, "BtnRetreat");
        m_btnRetreat.onClick.AddListener(OnBtnRetreatClick);

        m_soldierCount = transform.Find("InfoRoot/soldierCountBg/soldierCount").GetComponent<Text>();
        // Created once here and reused; RefreshView only changes its value and formatter, and
        // button clicks re-run Init on it.
        m_soldierCountAni = m_soldierCount.gameObject.AddComponent<UITextAnimation>();
        m_soldierCountAni.Init(m_soldierCount, -1);

        // 解缚按钮
        var innerIcon = GameUtils.GetChild<AorImage>(gameObject, "BtnFetter/InnerIcon");
        innerIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnFetter", null, "Ui/TagIcon/TagIcon4");

        //士兵数目 
        var soldierImg = GameUtils.GetChild<AorImage>(gameObject, "InfoRoot/soldierCountBg/icon1");
        soldierImg.LoadImage("Ui/TagIcon/TagIcon2_RGB", "Recruit", null, "Ui/TagIcon/TagIcon4");

        var garrisonicon = GameUtils.GetChild<AorImage>(m_objGarrison, "BtnGarrison/InnerIcon");
        garrisonicon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnGarrison", null, "Ui/TagIcon/TagIcon4");

        var retreaticon = GameUtils.GetChild<AorImage>(m_objGarrison, "BtnRetreat/InnerIcon");
        retreaticon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "Retreat", null, "Ui/TagIcon/TagIcon4");

        // The button column is built from current data first, and the right side is drawn only
        // when the server allocation callback runs.
        InitFormationBtnList();
        FormationManager.Instance.ServerOneKeyAllocateAllFormation(()=>{
            RefreshView(m_currentFormationIndex);
        });

        
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.HideMSGQueueView);

        // OnFormationUpdate is registered with two handlers, so one update both redraws formation
        // data and re-grays the garrison buttons; each registration is paired with a removal in
        // OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationView_Close, OnReceiveFormationViewClose);
        Main.Inst.GlobalEvent.AddEvent(eName.FormationNewFetterCount, OnReceiveFormationNewEntangle);

        Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnRecieveFunctionUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.OnFormationHeroStateUpdate, OnFormationHeroStateUpdate);

		// 角色战力刷新
		Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdateUI, RoleFightingUpdateUI);
    }

    protected override void OnDestroy()
    {
        // Each subscription from Initialization is removed here with the same handler, so a
        // destroyed view receives no further events.
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveFormationUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationView_Close, OnReceiveFormationViewClose);
        Main.Inst.GlobalEvent.RemoveEvent(eName.FormationNewFetterCount, OnReceiveFormationNewEntangle);

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnRecieveFunctionUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationHeroStateUpdate, OnFormationHeroStateUpdate);
		// 角色战力刷新
		Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdateUI, RoleFightingUpdateUI);

		base.OnDestroy();

        //级别保护界面开锁
        LevelView.m_lock = false;
        PopViewManager.Instance.ClearAloneShowFloatText();
        // Restores the lighting captured in Initialization.
        RenderSettings.ambientLight = m_ambientLight;

        FightingTipWindow.RemoveEffectRoot();
    }

    private void OnReceiveFormationNewEntangle(params object[] args)
    {
        // The event payload replaces the whole list; the red point shows only while the list has
        // entries, and its count text stays empty.
        m_newFetterHeroSidList = args[0] as List<long>;
        m_txtRedPoint.text = string.Empty;
        m_objRedPoint.SetActive(m_newFetterHeroSidList.Count > 0);
    }

    private void OnReceiveFormationViewClose(params object[] args)
    {
        ClosePage();
    }
	private void RoleFightingUpdateUI (params object[] args){
		// Slot i of m_fightingEffectRootList receives the fighting value of formation i + 1, and
		// the loop runs over the dictionary count; e.g. with four formations, slots 0 to 3 show
		// formations 1 to 4.
		for (int i = 0; i < FormationManager.Instance.FormationDic.Values.Count; i++) {
			m_fightingEffectRootList [i].GetComponent<UITextAnimation> ().SetValue (FormationManager.Instance.GetTheFightingOfForamtion (i + 1));
		}
	}
    private void OnReceiveFormationUpdate(params object[] args)
    {
        // Both arguments are optional: args[0] is the updated formation index and args[1] a
        // RoleData. With none, the index stays 0 and only the button column is refreshed, as long
        // as the current index is 1 or more.
        int _oldFormationIndex = 0;
        RoleData _OldLeaderRoleData = null;

        if (null != args && args.Length > 0)
        {
            _oldFormationIndex = GameUtils.Str2Int(args[0].ToString());
            if (args.Length > 1)
            {
                _OldLeaderRoleData = args[1] as RoleData;
            }
        }

        // The left column always reflects the update, but the right side is redrawn only for the
        // formation on screen; e.g. an update for formation 2 while formation 3 is shown touches
        // only the buttons.
        refreshFormationBtnList();
        if (_oldFormationIndex == m_currentFormationIndex)
        {
            RefreshView(m_currentFormationIndex);
        }
    }

    private void OnFormationHeroStateUpdate(params object[] args)
    {
        int _type = 0;
        RoleData _roleData = null;
        int _eCode = 0;

        // The payload is positional: args[0] selects the message (-1, 0 or 1), args[1] is the
        // hero, and args[2] is a code that opens FightingTipWindow when it is not zero.
        _type = GameUtils.Str2Int(args[0].ToString());
        _roleData = args[1] as RoleData;
        _eCode = GameUtils.Str2Int( args[2].ToString());

        // Without a hero nothing is shown, including the fighting tip.
        if (null != _roleData)
        {
            List<string> _txtList = new List<string>();
            if (-1 == _type)
            {
                // The hero name is colored by quality and followed by the localized text for the
                // type; any other type adds nothing, so the float list stays empty.
                _txtList.Add(ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleData.baseConfig.quality), _roleData.baseConfig.name) + Lang.get("FormationViewController_3"));
            }
            else if (0 == _type)
            {
                _txtList.Add(ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleData.baseConfig.quality), _roleData.baseConfig.name) + Lang.get("FormationViewController_4"));
            }
            else if (1 == _type)
            {
                _txtList.Add(ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleData.baseConfig.quality), _roleData.baseConfig.name) + Lang.get("FormationViewController_5"));
            }
            PopViewManager.Instance.ShowFloatView_Alone(_txtList, false,true);

            if(_eCode != 0)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, _eCode);
            }
        }
    }

    private void OnRecieveFunctionUpdate(params object[] args)
    {
        UpdateGarrisonBtnState();
    }
    #endregion

    /// <summary>
    /// Updates the existing grid children in place, child i for config entry i. It adds no
    /// listeners and leaves the fighting text alone; InitFormationBtnList sets those up once.
    /// </summary>
    private void refreshFormationBtnList()
    {
        Transform left = transform.Find("LeftButtonRoot/grid");
        FormationConfig[] _array = ConfigManager.Instance.GetConfigDic<FormationConfig>();

        for (int i = 0; i < _array.Length; i++)
        {
            int _index = i;
            GameObject btn = left.GetChild(_index).gameObject;
            Text _name = btn.transform.Find("Text").GetComponent<Text>();
            AorImage flag = btn.transform.Find("flag").GetComponent<AorImage>();
            AorImage _state = btn.transform.Find("state").GetComponent<AorImage>();
            AorImage _lock = btn.transform.Find("lock").GetComponent<AorImage>();
            AorImage _add = btn.transform.Find("add").GetComponent<AorImage>();
            RedPointPref _redPointPref = btn.transform.Find("RedPointPref").GetComponent<RedPointPref>();

            //添加战力
            GameObject m_FightValueGameObject = btn.transform.Find("FightValue").gameObject;
            Text m_FightValueText = m_FightValueGameObject.transform.Find("Text").GetComponent<Text>();

            // Every indicator is hidden first, so a state from an earlier refresh does not linger.
            flag.gameObject.SetActive(false);
            _state.gameObject.SetActive(false);
            _lock.gameObject.SetActive(false);
            _add.gameObject.SetActive(false);
            m_FightValueGameObject.SetActive(false);

            // A formation unlocks once the player level reaches its FormationLv; locked ones show
            // only the lock icon.
            if (PlayerModel.Inst.Lv >= _array[i].FormationLv)
            {
                // The label is whatever GetChineseNumDesc returns for the 1-based position, e.g.
                // index 0 asks for 1; a null result becomes an empty label.
                _name.text = GameUtils.GetChineseNumDesc(_index + 1) ?? "";

                FormationData _formationData = FormationManager.Instance.FormationDic[_index + 1];
                // An empty icon name means the state has no marker, so the state image stays
                // hidden.
                string _stateIcon = GameUtils.GetFormationStateIcon(_formationData.CurrentState, GameUtils.GetArmyData(_formationData));

                if (_stateIcon != "")
                {
                    _state.gameObject.SetActive(true);
                    _state.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", _stateIcon);
                }

                // Unedited formations show the add marker instead of a name and hide the fighting
                // value.
                if (_formationData.CurrentState == FormationState.NotEdited)
                {
                    _add.gameObject.SetActive(true);
                    _name.text = "";
                    m_FightValueGameObject.SetActive(false);
                }
                else
                {
                    m_FightValueGameObject.SetActive(true);
                }

                _redPointPref.InitFormationData(_formationData);
            }
            else
            {
                m_FightValueGameObject.SetActive(false);
                _name.text = "";
                _lock.gameObject.SetActive(true);
            }
        }
    }

    private void InitFormationBtnList()
    {
		// The rebuild starts from an empty list because list slots are tied to formation
		// positions.
		if (m_fightingEffectRootList.Count > 0) {
			m_fightingEffectRootList.Clear ();
		}
		Transform left = transform.Find("LeftButtonRoot/grid");
        

        // Old grid children are removed and one prefab copy is added per config entry, so child i
        // matches config i; refreshFormationBtnList relies on this order.
        GameUtils.ClearChildren(left);
        GameObject btnPrefab = transform.Find("LeftButtonRoot/BtnPrefab").gameObject;
        FormationConfig[] _array = ConfigManager.Instance.GetConfigDic<FormationConfig>();

        m_btnList.Clear();
        for (int i = 0; i < _array.Length; i++)
        {
            // Copied on each iteration so every click lambda captures its own position rather than
            // the final loop value.
            int _index = i;
            GameObject _add_btn = GameUtils.addChild(btnPrefab, left);
            Text _name = _add_btn.transform.Find("Text").GetComponent<Text>();
            AorImage flag = _add_btn.transform.Find("flag").GetComponent<AorImage>();
            AorImage _state = _add_btn.transform.Find("state").GetComponent<AorImage>();
            AorImage _lock = _add_btn.transform.Find("lock").GetComponent<AorImage>();
            AorImage _add = _add_btn.transform.Find("add").GetComponent<AorImage>();
            RedPointPref _redPointPref = _add_btn.transform.Find("RedPointPref").GetComponent<RedPointPref>();

            //添加战力
            GameObject m_FightValueGameObject = _add_btn.transform.Find("FightValue").gameObject;
            Text m_FightValueText = m_FightValueGameObject.transform.Find("Text").GetComponent<Text>();
            // Each fighting text gets its own UITextAnimation, which RoleFightingUpdateUI later
            // drives.
            UITextAnimation _uitextAni = m_FightValueText.gameObject.AddComponent<UITextAnimation>();
            _uitextAni.Init(m_FightValueText, -1);
			// Added for locked formations too, which keeps list slot i aligned with formation i +
			// 1.
			m_fightingEffectRootList.Add (m_FightValueText.transform);

            flag.gameObject.SetActive(false);
            _state.gameObject.SetActive(false);
            _lock.gameObject.SetActive(false);
            _add.gameObject.SetActive(false);
            m_FightValueGameObject.SetActive(false);

            AorButton _btn = _add_btn.GetComponent<AorButton>();

            if (PlayerModel.Inst.Lv >= _array[i].FormationLv)
            {
                _name.text = GameUtils.GetChineseNumDesc(_index + 1) ?? "";

                FormationData _formationData = FormationManager.Instance.FormationDic[_index + 1];
                string _stateIcon = GameUtils.GetFormationStateIcon(_formationData.CurrentState, GameUtils.GetArmyData(_formationData));

                if (_stateIcon != "")
                {
                    _state.gameObject.SetActive(true);
                    _state.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", _stateIcon);
                }

                if (_formationData.CurrentState == FormationState.NotEdited)
                {
                    _add.gameObject.SetActive(true);
                    _name.text = "";
                    m_FightValueGameObject.SetActive(false);
                }
                else
                {
                    m_FightValueGameObject.SetActive(true);
                }

                // The initial fighting value is written directly; later changes go through the
                // animation component.
                m_FightValueText.text = _formationData.GetFighting().ToString();

                m_btnList.Add(_btn);
                // On click: reset all unlocked buttons, highlight this one, re-init the soldier
                // count animation, redraw for this formation, then pass its fighting text to
                // FightingTipWindow. RefreshView runs first, so m_currentFormationIndex already
                // points at the clicked formation.
                _btn.onClick.AddListener(() =>
                {
                    SetAllBtnViewUnselected(m_btnList);
                    SetBtnViewSelected(_btn);
                    m_soldierCountAni.Init(m_soldierCount, -1);
                    RefreshView(_index + 1);
					FightingTipWindow.AddEffetRoot(m_fightingEffectRootList[m_currentFormationIndex - 1]);
                });

                _redPointPref.InitFormationData(_formationData);
            }
            else
            {
                m_FightValueGameObject.SetActive(false);
                _name.text = "";
                _lock.gameObject.SetActive(true);
                // Locked buttons are grayed and only show a float tip with the required level; the
                // cross-battle server uses its own text key.
                _btn.GetComponent<AorImage>().SetGray(true);
                if(CrossBattleModel.Inst.IsInServer)
                {
                    _btn.onClick.AddListener(() =>
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_CB_Tip11",_array[_index].FormationLv), 0.5f);
                        });
                }
                else{
                    _btn.onClick.AddListener(() =>
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip11" ,_array[_index].FormationLv), 0.5f);
                        });
                }
                
            }
        }
        // Highlights the starting formation by its position in m_btnList, e.g. start index 2
        // selects m_btnList[1].
        SetAllBtnViewUnselected(m_btnList);
        SetBtnViewSelected(m_btnList[m_currentFormationIndex - 1]);
		FightingTipWindow.AddEffetRoot (m_fightingEffectRootList [m_currentFormationIndex - 1]);
    }

    /// <summary>
    /// Resets each button image to the btn2 sprite and applies native size once the asynchronous
    /// load finishes.
    /// </summary>
    void SetAllBtnViewUnselected(List<AorButton> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
		list[i].GetComponent<AorImage>().LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "btn2", img =>
            {
                img.SetNativeSize();
            });
        }
    }

    void SetBtnViewSelected(AorButton btn)
    {
        // The selected state uses the btn1 sprite; because loading is asynchronous, native size is
        // applied in the callback.
        btn.GetComponent<AorImage>().LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "btn1", img =>
        {
            img.SetNativeSize();
        });
    }

	/// <param name="formationIndex">编队序号</param>
	public void RefreshView(int formationIndex)
    {
        // The selection is stored first, so each handler bound below reads m_currentFormationIndex
        // at click time instead of a captured value.
        m_currentFormationIndex = formationIndex;
        
        FormationData _FormationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];

        // The soldier count animates to the new total, and the custom formatter wraps each
        // displayed value in mCountColor.
        m_soldierCountAni.SetValue(_FormationData.GetCurrentSoilderCount(), true);
        m_soldierCountAni.customFunc = (txt, value) =>
          {
              txt.text = ColorTools.HandlerTextAddColor(mCountColor, value.ToString());
          };

        Text zizhong = transform.Find("InfoRoot/zizhong").GetComponent<Text>();
        int _BearLoad = _FormationData.GetBearLoad();
        zizhong.text = _BearLoad.ToString();

        Text _speed = transform.Find("InfoRoot/speed").GetComponent<Text>();
        _speed.text = "50";

        // The same dictionary entry is read again as _FormationData2. Its id minus one is the key
        // for the formation config, whose SkillLv array sets how many skill slots are drawn.
        FormationData _FormationData2 = FormationManager.Instance.FormationDic[formationIndex + 0];
        Transform _panel = transform.Find("Panel");
        FormationConfig nVFormationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(_FormationData2.id-1,null);

        // When no ShowFormationPanel child exists, the Panel is emptied and a pooled prefab is
        // loaded asynchronously; otherwise the existing child is reused and re-initialized.
        var panelView = _panel.Find("ShowFormationPanel");
        if(null == panelView)
        {
            GameUtils.ClearChildren(_panel);
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/ShowFormationPanel", (go) =>
            {
                // The load can finish after this view is destroyed; Unity's overloaded null
                // comparison is then true, and the new instance is destroyed instead of being
                // parented.
                if(this == null){
                    UnityEngine.Object.Destroy(go);
                    return;
                }
                if (null != _panel)
                {
                    go.transform.SetParent(_panel);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                }
                ShowFormationPanelView view = go.GetComponent<ShowFormationPanelView>();

                // Adds the view component if the prefab lacks it, then initializes it for this
                // formation.
                if (null == view)
                {
                    view = go.AddComponent<ShowFormationPanelView>();
                }
                view.OnInitView(formationIndex);
            });
        }
        else
        {
            ShowFormationPanelView view = panelView.GetComponent<ShowFormationPanelView>();
            if (null == view)
            {
                view = panelView.gameObject.AddComponent<ShowFormationPanelView>();
            }
            view.OnInitView(formationIndex);
        }
        
       

        AorButton btnOneKeyAllocate = transform.Find("BtnOneKeyAllocate").GetComponent<AorButton>();
        // The fighting value is read before the request and again after its callback, and the
        // difference goes to FightingTipWindow, e.g. 1200 before and 1500 after opens the tip with
        // 300.
        GameUtils.JustAddOneButtonEvent(btnOneKeyAllocate, () =>
        {
            FormationData _data = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            int _lastFighting = _data.GetFighting();
            FormationManager.Instance.OneKeyAllocate(m_currentFormationIndex, () =>
            {
                RefreshView(m_currentFormationIndex);
                int _addNum = _data.GetFighting() - _lastFighting;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, _addNum);
            });
        });

        AorButton btnAllocate = transform.Find("BtnAllocate").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(btnAllocate, () =>
        {
            FormationManager.Instance.Allocate(m_currentFormationIndex, () =>
            {
                RefreshView(m_currentFormationIndex);
            });
        });

        AorButton btnEquip = transform.Find("BtnEquip").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(btnEquip, () =>
        {
            FormationManager.Instance.Equip(m_currentFormationIndex, () =>
            {
                RefreshView(m_currentFormationIndex);
            });
        });
        // The equip button is hidden on the cross-battle server and is not reactivated here.
        if(CrossBattleModel.Inst.IsInServer)
        {
            btnEquip.gameObject.SetActive(false);
        }

        // Slot i opens when the StrategyAcademy level is at least SkillLv[i], e.g. SkillLv {1, 5,
        // 10} with academy level 5 opens slots 0 and 1 and labels slot 2 with its opening level.
        for (int i = 0; i < nVFormationConfig.SkillLv.Length; i++)
        {
            GameObject gojump = transform.Find("PanelSkill36/" + i).gameObject;

            int _index = i;
            bool _IsOpen = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy) >= nVFormationConfig.SkillLv[i];

            GameObject _notOpen = gojump.transform.Find("notOpen").gameObject;
            Text _name = gojump.transform.Find("Text").GetComponent<Text>();
            AorButton _btn = gojump.transform.Find("icon").GetComponent<AorButton>();
            AorRawImage _icon = _btn.transform.GetComponent<AorRawImage>();

            _notOpen.SetActive(!_IsOpen);
            _icon.gameObject.SetActive(_IsOpen);

            GameObject _lock = _notOpen.transform.Find("lock").gameObject;
            GameObject _add = _notOpen.transform.Find("add").gameObject;
            RedPointPref redPointPref = GameUtils.GetChild<RedPointPref>(gojump, "RedPointPref");
            redPointPref.InitFormationWearStrategy(_FormationData, i);
            _add.SetActive(false);
            if (_IsOpen)
            {
                _name.text = string.Empty;
                // An open slot shows the strategy icon when its stored sid exists in
                // StrategyConfig. Otherwise it shows the add marker over a nearly transparent
                // icon, which stays active and clickable.
                long _SkillSid = _FormationData2.SkillArray[i];
                if (ConfigManager.Instance.Contains<StrategyConfig>(_SkillSid))
                {
                    StrategyConfig strategyConfig = ConfigManager.Instance.GetConfigFromDic<StrategyConfig>(_SkillSid);
                    _icon.LoadImage(strategyConfig.icon, (_img) =>
                    {
                        _img.SetNativeSize();
                        _icon.color = new Color(1, 1, 1, 1);
                        _name.text = "";
                    });
                }
                else
                {
                    _notOpen.SetActive(true);
                    _lock.SetActive(false);
                    _add.SetActive(true);
                    _icon.color = new Color(1, 1, 1, 0.003921569f);
                }

                // Clicking opens the strategy window only if the formation can be edited, passing
                // a callback that redraws this view; the slot number sent to the window is
                // 1-based.
                GameUtils.JustAddOneButtonEvent(_btn, () =>
                {
                    CallBack callback = () =>
                    {
                        RefreshView(m_currentFormationIndex);
                    };

                    FormationData _tmpFormationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];
                    if (_tmpFormationData.CanEdite())
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationSkill36Window, m_currentFormationIndex, _index + 1, callback
                                                          , _FormationData2.SkillArray[_index]);

                    }
                    else
                    {
                        FormationManager.Instance.ShowFormationStateTip(_tmpFormationData);
                    }
                });

            }
            else
            {
                // Locked slots show the lock and a localized text with the required level, using a
                // separate key on the cross-battle server.
                _lock.SetActive(true);
                _add.SetActive(false);
                if(CrossBattleModel.Inst.IsInServer)
                    _name.text = Lang.get("Formation_CB_SkillOpenLv",nVFormationConfig.SkillLv[i]);
                else
                    _name.text = Lang.get("Formation_SkillOpenLv", nVFormationConfig.SkillLv[i]);

            }
        }

        AorButton btnFetter = transform.Find("BtnFetter").GetComponent<AorButton>();
        AorImage imgFetterIcon = btnFetter.transform.Find("InnerIcon").GetComponent<AorImage>();
        imgFetterIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", GameUtils.GetTagIconName(TagIconType.Fetter, TagState.UnSelect));
        // Clicking hides the red point and refuses to open the fetter window for a formation with
        // no roles.
        GameUtils.JustAddOneButtonEvent(btnFetter, () =>
        {
            m_objRedPoint.SetActive(false);

            FormationData _FormationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];
            if (_FormationData.GetRoleList().Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"));
                return;
            }

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationFetterWindow, m_currentFormationIndex, m_newFetterHeroSidList);
        });
        // Garrison and Retreat are exclusive: Retreat shows only while the formation's state is
        // Garrison.
        UpdateGarrisonBtnState();
        if (_FormationData.CurrentState == FormationState.Garrison)
        {
            m_btnRetreat.gameObject.SetActive(true);
            m_btnGarrison.gameObject.SetActive(false);
        }
        else
        {
            m_btnRetreat.gameObject.SetActive(false);
            m_btnGarrison.gameObject.SetActive(true);
        }

        // RefreshView runs many times, so listeners are cleared before re-adding, leaving one
        // toggle per click.
        mAutoSupplyBtn.onClick.RemoveAllListeners();
        mAutoSupplyCheckMark.SetActive(FormationManager.Instance.FormationDic[m_currentFormationIndex].IsAutoSupply);
        mAutoSupplyBtn.onClick.AddListener(OnAutoSupplyBtn);    
    }
    private void UpdateGarrisonBtnState()
    {
        // Both garrison buttons are grayed while the DefensiveWall building is locked; their click
        // handlers check the same lock.
        if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
        {                      
            m_btnGarrison.SetGray(true);
            m_btnRetreat.SetGray(true);
        }
        else
        {
            m_btnGarrison.SetGray(false);
            m_btnRetreat.SetGray(false);          
        }
    }

    private void OnAutoSupplyBtn()
    {
        FormationData _FormationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];

        //如果不是要把自动补给设置为false，并且该编队没有武将。则弹出提示
        if (!_FormationData.IsAutoSupply)
        {
            // Only switching auto-supply on requires heroes; switching it off is always allowed.
            if (_FormationData.GetRoleList().Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"));
                return;
            }
        }

        // Sends the inverse of the current flag; the callback redraws, and the checkmark is read
        // from the formation again.
        FormationManager.Instance.SendGarraySetAutoSUpplyArmy(m_currentFormationIndex, !_FormationData.IsAutoSupply, () =>
        {
            RefreshView(m_currentFormationIndex);
        });
    }
  
    private void OnBtnGarrisonClick()
    {
        // Checks run in order and the first failure shows its tip: wall locked, formation
        // unedited, state other than Idle, no roles, then soldiers not assigned to an army.
        if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonNotOpen"));
            return;
        }

        FormationData _FormationData = FormationManager.Instance.FormationDic[m_currentFormationIndex];
        if (_FormationData.CurrentState == FormationState.NotEdited)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"));
            return;
        }
        if (_FormationData.CurrentState != FormationState.Idle)
        {
            FormationManager.Instance.ShowFormationStateTip(_FormationData);
            return;
        }

        if (_FormationData.GetRoleList().Count == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip1"));
            return;
        }
        if(_FormationData.HasArmyNotAssignSoilder())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonLimitBySoilder"));
            return;
        }

        // The callback is empty, so this view only swaps Garrison and Retreat when RefreshView
        // next runs.
        FormationManager.Instance.SendGarrisonSetTeam(_FormationData.id, () =>
        {
        });
    }

    private void OnBtnRetreatClick()
    {
        if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonNotOpen"));
            return;
        }
        // Apart from the wall lock, no local check is made; the empty callback leaves the view as
        // it is.
        FormationManager.Instance.SendGarrisonCancelTeam(() =>
        {
        });
    }

    private void ClosePage()
    {
        // The caller's callback runs before the window closes and is skipped when none was passed.
        if (null != m_callBack)
        {
            m_callBack();
        }
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationView);
        return;
    }
}
