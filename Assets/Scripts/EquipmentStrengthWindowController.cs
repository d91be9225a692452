/*
 * Runs the equipment strengthening window. It reads the equipment, plus either an owning role or a
 * bag list, from the window's start arguments. It then shows either the role's slot strip or
 * previous/next buttons, and loads an info panel and a strengthen panel whose callbacks fill in
 * attributes and costs for the current equipment. The strengthen buttons send a network request
 * for one level or for the one-key count, and the response handler deducts costs locally, stores
 * the new level, replays an effect, redraws through InitView and shows float text. m_EquipData is
 * the shared selection that every refresh reads, and a RoleEquipUpdate listener added in
 * Initialization and removed in OnDestroy re-selects equipment when the role's gear changes.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.layout.Core;
using YoukiaUnity.YoukiaBridge;
using YoukiaUnity.App;

/// <summary>
/// 装备强化 - UI
/// </summary>
class EquipmentStrengthWindowController : GuiTreeController
{
    private AorButton m_btnClose;
    private AorWindowBase m_kAorWindow;
    /// <summary>
    /// Invoked by CloseView after the window is closed; it is only assigned when more than one
    /// start argument is given.
    /// </summary>
    private CallBack m_CallBack;

    /// <summary>
    /// 当前查看的装备所属于的角色
    /// </summary>
    private RoleData m_RoleData;
    /// <summary>
    /// 当前查看的装备
    /// </summary>
    private EquipData m_EquipData;

    /// <summary>
    /// 当前查看的装备所处的面板
    /// </summary>
    private GameObject m_objWindow;
    /// <summary>
    /// Created lazily by LoadEquipInfoPanel; null until the first load finishes.
    /// </summary>
    private EquipInfoPanel m_kCurEquipInfo;
    private GameObject m_objRoleEquip;
    private Transform m_objRoleEquipGrid;

    //双击查看背包内的装备的时候用的
    private List<EquipData> CurrentEquipData = null;
    /// <summary>
    /// Index into CurrentEquipData in bag mode; it is kept in step with
    /// BagViewModel.Inst.SelectIndex by the previous/next handlers.
    /// </summary>
    private int SelectedIndex;
    private AorButton m_btnReplace;
    private RedPointPref m_kRedPoint_Replace;
    /// <summary>
    /// One slot item per equipment part 1 to 4 in role mode, filled asynchronously by
    /// InitRoleEquip; entries are null until their prefab has loaded.
    /// </summary>
    private List<ItemPref> m_kEquipList = new List<ItemPref>();
    /// <summary>
    /// Root of the lazily loaded strengthen panel; the cost texts, attribute parent and max-level
    /// objects below are only valid once it is set.
    /// </summary>
    private Transform strengthPanel;
    private ItemPref m_kCurEquipPref;
    private GameObject m_objAttrTemp;
    private GameObject m_objAttrParent;
    private AorImage m_objMaxLevel;
    private GameObject m_objArrow;
    private GameObject m_objMaxObject;
    private Transform m_objMaxObjectAttr;
    /// <summary>
    /// Pool of attribute rows reused by UpdateAttr; it only grows, and surplus rows are hidden
    /// rather than destroyed.
    /// </summary>
    private List<SpecAttrItem> m_kAttrList = new List<SpecAttrItem>();
    private AorButton m_btnStrengthen;//强化
    private AorButton m_btnStrengthenMax;//一键强化
    private AorButton PreBtn;
    private AorButton NextBtn;
    //费用
    private GameObject m_objCost;
    private Text m_txtCost_CurIron;
    private Text m_txtCost_CurMoney;
    private Text m_txtCost_MaxIron;
    private Text m_txtCost_MaxMoney;

    private Transform m_FireEffectlayer;
    /// <summary>
    /// Strengthen effect loaded on the first successful strengthen and then restarted by toggling
    /// it active on later ones.
    /// </summary>
    private GameObject mEquipmentStrenthEffect;
    /// <summary>
    /// Resonance level last reported to the player; ShowEquipResonace compares the role's current
    /// level against it to decide whether to add resonance lines.
    /// </summary>
    private int m_currentEquipmentResonanceLv;
    /// <summary>
    /// Role fighting power captured just before a strengthen request, so StrengthCallback can show
    /// the gain once the role's properties have been updated.
    /// </summary>
    private int m_oldFighting;

    /// <summary>
    /// Index 0 (1050 wide) is used in role mode, where the slot strip is visible, and index 1 (890
    /// wide) in bag mode; assigning to sizeDelta keeps only x and y.
    /// </summary>
    private Vector3[] m_nScales = new Vector3[] { new Vector3(1050, 584), new Vector3(890, 584) };//存没有显示装备列表和显示的两个状态Scale

    /// <summary>
    /// Wraps one attribute row instance and shows its old and new name/value pairs; passing empty
    /// strings for the new side leaves only the current values visible.
    /// </summary>
    private class SpecAttrItem
    {
        private GameObject m_objItem;
        private Text m_txtOldAttrName;
        private Text m_txtOldAttrValue;
        private Text m_txtNewAttrName;
        private Text m_txtNewAttrValue;
        private GameObject m_HintIcon;

        public SpecAttrItem(GameObject obj)
        {
            m_objItem = obj;
            // The paths are relative to the row object, so every row, whether cloned under the
            // attribute parent or the max object, must have this child layout.
            m_txtOldAttrName = GameUtils.GetChild<Text>(m_objItem, "Old");
            m_txtOldAttrValue = GameUtils.GetChild<Text>(m_objItem, "Old/Value");
            m_txtNewAttrName = GameUtils.GetChild<Text>(m_objItem, "New");
            m_txtNewAttrValue = GameUtils.GetChild<Text>(m_objItem, "New/Value");
            m_HintIcon = GameUtils.GetChild(m_objItem, "New/HintIcon");
        }

        public void Show(string oldName, string oldValue, string newName, string newValue, bool isShowHintIcon = true)
        {
            m_txtOldAttrName.text = oldName;
            m_txtOldAttrValue.text = oldValue;

            m_txtNewAttrName.text = newName;
            m_txtNewAttrValue.text = newValue;
            m_objItem.SetActive(true);
            m_HintIcon.SetActive(false);//已经没有提示icon了 这个强制设置成false
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the widgets, decides between role mode and bag mode from StartArgs, starts the
    /// background effect load, subscribes to equipment changes and draws the first view.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        WidgetInit();

        m_kAorWindow = GetComponent<AorWindowBase>();

        // StartArgs[0] is always read as the equipment to show; if it is not an EquipData,
        // m_EquipData becomes null.
        m_EquipData = m_kAorWindow.StartArgs[0] as EquipData;

        // When more than one argument is passed, index 2 is also read, so callers that pass a
        // second argument are expected to pass a third (the close callback).
        if (m_kAorWindow.StartArgs.Length > 1)
        {
            if (m_kAorWindow.StartArgs[1] is RoleData)//来自角色强化面板
            {
                m_RoleData = m_kAorWindow.StartArgs[1] as RoleData;
                // The starting resonance level is remembered so that a level change caused by a
                // later strengthen can be detected in ShowEquipResonace.
                m_currentEquipmentResonanceLv = m_RoleData.EquipmentResonanceLv;//强化的时候判定装备共鸣的等级的变化使用的刷新
                CurrentEquipData = null;
            }
            else //来自背包
            {
                m_RoleData = null;
                // If the second argument is not a List<EquipData>, this becomes null and
                // InitBagEquip returns without drawing any equipment.
                CurrentEquipData = m_kAorWindow.StartArgs[1] as List<EquipData>;
            }

            m_CallBack = m_kAorWindow.StartArgs[2] as CallBack;
        }

        // The particle hide controller is attached to the fire effect layer, so effects parented
        // to it below are managed by that component under this window's name.
        ParticleHideController m_ParticleHideController = m_FireEffectlayer.gameObject.AddComponent<ParticleHideController>();
        m_ParticleHideController.UseActiveHandle();
        m_ParticleHideController.rootName = name;
        AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/" + "Zhuangbeiqianghua_effect/" + "Zhuangbeiqianghua01_effect",
            (GameObject _LoadObject) =>
            {
                // Unity's overloaded == reports a destroyed component as null, so a prefab that
                // arrives after the window has been closed is destroyed instead of being parented
                // to a dead layer.
                if (this == null)
                {
                    UnityEngine.Object.Destroy(_LoadObject);
                    return;
                }
                if (_LoadObject != null)
                {
                    _LoadObject.transform.SetParent(m_FireEffectlayer, false);
                    _LoadObject.transform.localPosition = new Vector3(5, 267, 0);
                }
            });
        
        // Must be paired with the RemoveEvent call in OnDestroy; otherwise the global event would
        // keep calling into a destroyed window.
        Main.Inst.GlobalEvent.AddEvent(eName.RoleEquipUpdate, RoleEquipUpdate);//监听了角色上的装备的改变

        InitView();
    }

    /// <summary>
    /// Caches the fixed child widgets and wires the button listeners; it must run before anything
    /// that touches m_objWindow, m_FireEffectlayer or the buttons.
    /// </summary>
    private void WidgetInit()
    {
        m_objWindow = GameUtils.GetChild(gameObject, "Window");

        m_btnReplace = GameUtils.GetChild<AorButton>(m_objWindow, "CurEquip/Btn_Replace");
        m_btnReplace.onClick.AddListener(OnBtnReplaceClick);
        m_kRedPoint_Replace = GameUtils.GetChild<RedPointPref>(m_btnReplace.gameObject, "RedPointPref");

        m_objRoleEquip = GameUtils.GetChild(m_objWindow, "RoleEquip");
        m_objRoleEquipGrid = m_objRoleEquip.transform.Find("Info");
        m_FireEffectlayer = GameUtils.GetChild(m_objWindow, "Strengthen/FireEffectlayer").transform;

        m_btnClose = GameUtils.GetChild<AorButton>(m_objWindow, "closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        m_btnStrengthen = GameUtils.GetChild<AorButton>(m_objWindow, "Strengthen/Btn_StrengthOnce");

        // 动态设置背景图
        AorRawImage _bg2 = m_objWindow.transform.Find("Strengthen/Bg/Middle/Bg").GetComponent<AorRawImage>();
        _bg2.LoadImage("Textures/Building/EquipmentStrength");

        

        PreBtn = transform.Find("Window/PreBtn").GetComponent<AorButton>();
        NextBtn = transform.Find("Window/NextBtn").GetComponent<AorButton>();
        PreBtn.onClick.AddListener(OnPreBtn);
        NextBtn.onClick.AddListener(OnNextBtn);
        m_btnStrengthen.onClick.AddListener(OnBtnStrengthClick);
        m_btnStrengthenMax = GameUtils.GetChild<AorButton>(m_objWindow, "Strengthen/Btn_StrengthAll");
        m_btnStrengthenMax.onClick.AddListener(OnBtnStrengthAllClick);
    }

    #region 数据接口/刷新

    // 监听装备改变事件
    void RoleEquipUpdate(params object[] args)
    {
        // Chooses the equipment to show after a role-equipment change: the equipment in the event
        // if there is one, otherwise the first occupied part, otherwise the window closes.
        EquipData equip = null;
        if (args.Length != 0)
            equip = args[0] as EquipData;//如果当前角色身上没有任何装备的情况，args得到的装备是null
        if (equip != null)
        {
            m_EquipData = equip;
        }
        else//默认选择第一件装备
        {
            m_EquipData = null;
            // Parts are tried in ascending order from 1 up to the integer value of EquipPart.YUJU
            // (an enum's GetHashCode returns its underlying value), and the first part found wins.
            for (int i = 1; i <= EquipPart.YUJU.GetHashCode(); i++)
            {
                EquipData board = m_RoleData.FindEquipmentWithPart((EquipPart)i);
                if (board != null)
                {
                    m_EquipData = board;
                    break;
                }
            }
        }
        // If no part holds anything, the window closes, because there is nothing left to
        // strengthen.
        if (m_EquipData != null)
        {
            InitView();
        }
        else
        {
            CloseView();
        }
    }

    /// <summary>
    /// 不管是来自角色界面，还是背包界面。加载的界面都一样有左右两侧图标和当前装备信息和强化窗口这三项信息。
    /// </summary>
    private void InitView()
    {
        // Only m_RoleData decides the mode; bag mode hides the role slot strip and the replace red
        // point and uses the narrower window size.
        if (m_RoleData == null)//来自背包
        {
            m_objRoleEquip.SetActive(false);
            PreBtn.gameObject.SetActive(true);
            NextBtn.gameObject.SetActive(true);
            m_kRedPoint_Replace.Hide();
            m_objWindow.GetComponent<RectTransform>().sizeDelta = m_nScales[1];
            InitBagEquip();
        }
        else//来自角色
        {
            m_objRoleEquip.SetActive(true);
            PreBtn.gameObject.SetActive(false);
            NextBtn.gameObject.SetActive(false);
            m_kRedPoint_Replace.Show();
            m_objWindow.GetComponent<RectTransform>().sizeDelta = m_nScales[0];
            InitRoleEquip();
        }
    }

    /// <summary>
    /// Callback from the replace panel; a null result means nothing was chosen, so the current view
    /// is left untouched.
    /// </summary>
    private void RefreshViewAfterReplace(EquipData data)
    {
        if (data == null)
            return;

        UpdateEquipInfo(data);
    }

    /// <summary>
    /// 刷新相应界面 装备信息框/装备强化界面(改为异步方式)
    /// </summary>
    /// <param name="_equipData"></param>
    private void UpdateEquipInfo(EquipData _equipData)
    {
        // The field is set before the loads start, and both callbacks read m_EquipData when they
        // run, so a callback that runs after a later selection still shows the newest equipment.
        m_EquipData = _equipData;

        LoadEquipInfoPanel(() =>
        {
            m_kCurEquipInfo.RefreshPanel(m_EquipData,m_RoleData);
        });

        LoadStrengthPanel(() =>
        {
            m_kCurEquipPref.SetData(m_EquipData, false, false);

            UpdateAttr();

            UpdateCost();
        });
    }

    bool IsLoad1 = false;
    /// <summary>
    /// Loads the info panel once and then runs the callback immediately on later calls. While a
    /// load is in flight (IsLoad1), further calls return without queuing their callback; the
    /// pending callback still reads the latest m_EquipData.
    /// </summary>
    private void LoadEquipInfoPanel(CallBack _callback)
    {
        if (IsLoad1)
            return;
        if (m_kCurEquipInfo == null)
        {
            IsLoad1 = true;
            //加载相应装备Item
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Equipment/" + "EquipmentStrength_EquipInfoPanel",
            (GameObject _panel) =>
            {
                // The window may have been destroyed while the prefab was loading, and in that
                // case the pooled instance is discarded.
                if (this == null || gameObject == null)
                {
                    UnityEngine.Object.Destroy(_panel);
                    return;
                }

                _panel.transform.SetParent(m_objWindow.transform.Find("CurEquip"), false);
                m_kCurEquipInfo = _panel.GetComponent<EquipInfoPanel>();

                // The flag is cleared before the callback runs, so a refresh that the callback
                // triggers can reach the cached panel.
                IsLoad1 = false;
                _callback();
            });
        }
        else
        {
            _callback();
        }
    }

    bool IsLoad2 = false;
    /// <summary>
    /// Same lazy-load pattern as LoadEquipInfoPanel, guarded by IsLoad2; on first load it also
    /// caches every cost, attribute and max-level widget that UpdateAttr and UpdateCost use.
    /// </summary>
    private void LoadStrengthPanel(CallBack _callback)
    {
        if (IsLoad2)
            return;
        if (strengthPanel == null)
        {
            IsLoad2 = true;
            //加载相应预设Item
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Equipment/" + "EquipmentStrength_StrengthPanel",
                (GameObject _panel) =>
                {
                    if (this == null || gameObject == null)
                    {
                        UnityEngine.Object.Destroy(_panel);
                        return;
                    }

                    strengthPanel = _panel.transform;
                    strengthPanel.SetParent(m_objWindow.transform.Find("Strengthen"), false);
                    // Places the panel at sibling index 2 under Strengthen, which sets its draw
                    // order among the existing children there.
                    strengthPanel.SetSiblingIndex(2);
                    m_objCost = GameUtils.GetChild(_panel, "Cost");
                    m_txtCost_CurIron = GameUtils.GetChild<Text>(m_objCost, "Once/Iron");
                    m_txtCost_CurMoney = GameUtils.GetChild<Text>(m_objCost, "Once/Gold");
                    m_txtCost_MaxIron = GameUtils.GetChild<Text>(m_objCost, "Max/Iron");
                    m_txtCost_MaxMoney = GameUtils.GetChild<Text>(m_objCost, "Max/Gold");
                    m_objAttrParent = GameUtils.GetChild(_panel, "Attr");
                    m_objAttrTemp = GameUtils.GetChild(m_objAttrParent, "AttrItem");
                    m_kCurEquipPref = GameUtils.GetChild<ItemPref>(_panel, "Equip");
                    m_objMaxLevel = GameUtils.GetChild<AorImage>(_panel, "ObjMaxLevel");
                    m_objArrow = GameUtils.GetChild(_panel, "Arrow");
                    m_objMaxObject = GameUtils.GetChild(_panel, "MaxObject");
                    m_objMaxObjectAttr = m_objMaxObject.transform.Find("Attr");

                    IsLoad2 = false;
                    _callback();
                });
        }
        else
        {
            _callback();
        }
    }

    /// <summary>
    /// Bag-mode refresh; SelectedIndex must already lie within CurrentEquipData, which
    /// RefreshCheckBtn ensures by hiding the buttons at either end.
    /// </summary>
    private void UpdateEquipInfo()
    {
        UpdateEquipInfo(CurrentEquipData[SelectedIndex]);
    }

    /// <summary>
    /// Fills the attribute rows with the current-level values and the next-level values, then picks
    /// one of three layouts: not at max, at the cap for the current stage, or fully maxed.
    /// </summary>
    private void UpdateAttr()
    {
        //获得目前强化属性列表
        int currentLv = m_EquipData.intersify;//当前强化等级

        List<KeyValuePair<string, string>> curIntensifyValue = EquipmentModel.Instance.GetIntensifyAttrByLv(m_EquipData, currentLv, false, false);
        // Rows are indexed in parallel with curIntensifyValue, so while the equipment is below
        // max, both lists are expected to have the same entries in the same order.
        List<KeyValuePair<string, string>> nextIntensifyValue = EquipmentModel.Instance.GetIntensifyAttrByLv(m_EquipData, currentLv + 1, false, false);

        for (int i = 0; i < curIntensifyValue.Count; i++)
        {
            // A new row is cloned from the template only when the pool is shorter than the list;
            // for example, with 3 pooled rows and 4 values, one row is added.
            if (m_kAttrList.Count <= i)
            {
                GameObject obj = GameUtils.addChild(m_objAttrTemp, m_objAttrParent.transform);//添加Item预设
                SpecAttrItem attr = new SpecAttrItem(obj);
                m_kAttrList.Add(attr);
            }

            if (!m_EquipData.IsReachMaxLevel())
                m_kAttrList[i].Show(Lang.get(curIntensifyValue[i].Key), curIntensifyValue[i].Value, Lang.get(nextIntensifyValue[i].Key), nextIntensifyValue[i].Value.ToString());
            else//强化满时中显示
                m_kAttrList[i].Show(Lang.get(curIntensifyValue[i].Key), curIntensifyValue[i].Value, "", "", false);
        }
        //添加逻辑，判断当前强化列表的数量是否小于实际比需要达到的数量。如果是 ， 将多的Item隐藏不显示
        for (int i = curIntensifyValue.Count; i < m_kAttrList.Count; i++) //如果之前预设过量，那么之后一定需要手动隐藏
        {
            m_kAttrList[i].Hide();
        }
        //添加逻辑，判断当前装备是否强化满，如果是则不显示每级所增涨的属性，而显示表格显示当前数值
        if (m_EquipData.IsReachMaxLevel())//加载到此等级满了
        {
            //强化满的预设
            if (m_EquipData.intersify < m_EquipData.GetBaseData<EquipConfig>().StrengthenMax) //加载到当前装备的阶级强化等级未满，
            {
                m_objMaxLevel.gameObject.SetActive(true);
                m_objMaxObject.SetActive(false);
                m_objAttrParent.SetActive(true);
                m_objArrow.SetActive(true);
            }
            else //加载到当前装备的阶级强化等级已满的情况
            {
                m_objMaxLevel.gameObject.SetActive(false);
                // In the fully maxed layout the rows under MaxObject are cleared and rebuilt each
                // time, so repeated refreshes do not pile up duplicate rows.
                GameUtils.ClearChildren(m_objMaxObjectAttr);
                for (int i = 0; i < curIntensifyValue.Count; i++)
                {
                    GameObject obj = GameUtils.addChild(m_objAttrTemp, m_objMaxObjectAttr.transform);//添加Item预设
                    SpecAttrItem attr = new SpecAttrItem(obj);
                    attr.Show(Lang.get(curIntensifyValue[i].Key), curIntensifyValue[i].Value, "", "", false);
                }
                m_objMaxObject.SetActive(true);
                m_objAttrParent.SetActive(false);
                m_objArrow.SetActive(false);
            }
        }
        else //加载到未满
        {
            m_objMaxLevel.gameObject.SetActive(false);
            m_objMaxObject.SetActive(false);
            m_objAttrParent.SetActive(true);
            m_objArrow.SetActive(true);
        }

        //重置红点状态
        if (m_RoleData != null)
            m_kRedPoint_Replace.InitHeroEquip_Pos(m_RoleData, (EquipPart)m_EquipData.baseConfig.equipPart);
    }

    /// <summary>
    /// Sets the button and cost visibility by max state, then, below max, prices one level and the
    /// one-key run and greys out buttons for lack of funds or a closed function.
    /// </summary>
    private void UpdateCost()
    {
        if (m_EquipData.IsReachMaxLevel())//满级
        {
            // Stage cap: buttons stay visible but grey and non-interactable, and costs are hidden.
            // At the absolute cap both buttons are hidden.
            if (m_EquipData.intersify < m_EquipData.GetBaseData<EquipConfig>().StrengthenMax) //强化按钮及其背景图
            {
                m_objCost.SetActive(false);
                m_btnStrengthen.gameObject.SetActive(true);
                m_btnStrengthenMax.gameObject.SetActive(true);
                m_btnStrengthen.SetGrayWithInteractable(true);
                m_btnStrengthenMax.SetGrayWithInteractable(true);
            }
            else //已经强化到顶
            {
                m_objCost.SetActive(false);
                m_btnStrengthen.gameObject.SetActive(false);
                m_btnStrengthenMax.gameObject.SetActive(false);
            }
            return;
        }
        else//未满 
        {
            m_objCost.SetActive(true);
            m_btnStrengthen.gameObject.SetActive(true);
            m_btnStrengthenMax.gameObject.SetActive(true);
            m_btnStrengthen.SetGrayWithInteractable(false);
            m_btnStrengthenMax.SetGrayWithInteractable(false);
        }

        string money = BriefTextPicHandler.GetPicString(ResType.Res_Money);
        string iron = BriefTextPicHandler.GetPicString(ResType.Res_Iron);

        EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(m_EquipData.baseData.id);
        int currentLv = m_EquipData.intersify;//当前的强化等级
        int strengthMaxLv = m_EquipData.CanStrengthMax;//当前阶级的最大/最高强化等级
        // Index into the Money table. For example, level 5 with a stage max of 10 reads Money[5];
        // level 10 with max 10 reads Money[9], which keeps the index below the stage max.
        int realtimeLvUp = currentLv >= strengthMaxLv ? currentLv - 1 : currentLv;//值：下一等级要强化的数据

        int num = config.Money[realtimeLvUp];

        bool enough = true;
        // Both money labels first show the single-step price; the Max label is replaced with the
        // one-key total below only when funds are enough and a one-key count exists.
        m_txtCost_CurMoney.text = money + num;
        m_txtCost_MaxMoney.text = money + num;
        // Red text marks an unaffordable single step, and in that case the one-key button is
        // greyed further down as well.
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, num))
        {
            m_txtCost_CurMoney.color = new Color32(250, 78, 78, 250);
            m_txtCost_MaxMoney.color = new Color32(250, 78, 78, 250);
            enough = false;
        }
        else
        {
            m_txtCost_CurMoney.color = new Color32(255, 227, 99, 250);
            m_txtCost_MaxMoney.color = new Color32(255, 227, 99, 250);
        }

        bool isOpen = FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength);
        if (isOpen)
        {
            m_btnStrengthen.SetGray(!enough);
        }
        else
        {
            m_btnStrengthen.SetGray(true);
        }

        if (enough)
        {
            // Number of levels the one-key strengthen would apply; zero or less greys out the
            // one-key button.
            int number = m_EquipData.OneKeyStrengthNum();
            if (number > 0)
            {
                List<NeedItem> needs = m_EquipData.GetStrengthCost(m_EquipData.intersify, number);//从装备里面直接获取从当前等级强化到可强化最高等级的总花费
                for (int i = 0; i < needs.Count; i++)
                {
                    // Resource ids are compared against the enum's integer value (its GetHashCode)
                    // widened to long, to match the type of sid.
                    if (needs[i].sid.Equals((long)ResType.Res_Money.GetHashCode()))
                        m_txtCost_MaxMoney.text = money + needs[i].NeedCount;
                    else if (needs[i].sid.Equals((long)ResType.Res_Iron.GetHashCode()))
                        m_txtCost_MaxIron.text = iron + needs[i].NeedCount;
                }
                if (isOpen)
                {
                    m_btnStrengthenMax.SetGray(false);
                }
                else
                {
                    m_btnStrengthenMax.SetGray(true);
                }
            }
            else
            {
                m_btnStrengthenMax.SetGray(true);
            }
        }
        else
        {
            m_btnStrengthenMax.SetGray(true);
        }

        // Each cost label is passed to BriefTextPicHandler after its text has been set, since the
        // texts hold the picture strings from GetPicString.
        BriefTextPicHandler.ShowLabel(m_txtCost_CurMoney);
        BriefTextPicHandler.ShowLabel(m_txtCost_CurIron);
        BriefTextPicHandler.ShowLabel(m_txtCost_MaxMoney);
        BriefTextPicHandler.ShowLabel(m_txtCost_MaxIron);
    }

    #endregion

    #region 展示背包/角色Bag装备

    //背包装备的初始化
    private void InitBagEquip()
    {
        // A null list means the window did not open from the bag with a valid list, so nothing is
        // drawn.
        if (CurrentEquipData == null)
            return;
        // The starting index comes from the shared bag model, which is also where the
        // previous/next handlers write their changes.
        SelectedIndex = BagViewModel.Inst.SelectIndex;
        RefreshCheckBtn();
        UpdateEquipInfo();
    }

    //角色装备的初始化
    private void InitRoleEquip()
    {
        if (m_RoleData == null)
            return;

        List<long[]> equList = m_RoleData.EquipList;
        // The slots map to parts 1 to 4 (index + 1); the list is padded with nulls so each index
        // can be assigned once its prefab loads.
        for (int i = 0; i < 4; i++)
        {
            // A per-iteration copy, so each load callback writes to its own slot rather than to
            // the final loop value.
            int index = i;
            if (index + 1 > m_kEquipList.Count)
                m_kEquipList.Add(null);//确保有这个脚本 但具体内容为空 接下去会添加上实例化的对象

            if (m_kEquipList[index] == null)
            {
                //加载相应装备Item
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Equipment/" + "EquipmentStrength_Item",
                (GameObject _item) =>
                {
                    if (this == null || gameObject == null)
                    {
                        UnityEngine.Object.Destroy(_item);
                        return;
                    }
                    // InitView can run again before an earlier load finishes; when a slot is
                    // already filled, the older item is destroyed and replaced, so each slot keeps
                    // one item.
                    if (m_kEquipList[index] != null)
                    {
                        UnityEngine.Object.Destroy(m_kEquipList[index].gameObject);
                    }
                    _item.transform.SetParent(m_objRoleEquipGrid, false);
                    m_kEquipList[index] = _item.GetComponent<ItemPref>();

                    SetRoleEquipItem(m_kEquipList[index], index);
                });
            }
            else
            {
                SetRoleEquipItem(m_kEquipList[index], index);
            }
        }
        // Runs right away without waiting for the slot items, which arrive later and set their own
        // selection state.
        UpdateEquipInfo(m_EquipData);
    }

    private void SetRoleEquipItem(ItemPref _itemp, int _index)
    {
        // Looks up the equipment worn in this slot's part; data may be null for an empty slot.
        EquipData data = m_RoleData.FindEquipmentWithPart((EquipPart)(_index + 1));
        _itemp.SetData(data, false);//设置当前装备的数据信息，并且刷新装备图标
        _itemp.SetSelect(data != null && data.baseData.id == m_EquipData.baseData.id);//这个具体判断的裁决是基于唯一id来判定，看似角色装备和背包内的装备是使用的同一套数据，但是实际显示的时候，背包内的装备显示的userData。并不是到背包里去取数据，而是直接诞生。
        //这就意味着这个是装备共用数据，但是有两套。
        _itemp.SetClick((GameObject go) =>
        {
            // An occupied slot selects and shows its equipment, while an empty slot opens the
            // equip picker for that part.
            if (data != null)
            {
                OnBtnItemClick(_index);
                UpdateEquipInfo(data);
            }
            else
            {
                PutOnEquip(_index + 1);
            }
        });
    }

    /// <summary>
    /// Highlights only the clicked slot; selection is tracked visually on the items and not in a
    /// separate field.
    /// </summary>
    private void OnBtnItemClick(int index)
    {
        for (int i = 0; i < m_kEquipList.Count; i++)
        {
            if (i == index)
                m_kEquipList[i].SetSelect(true);
            else
                m_kEquipList[i].SetSelect(false);
        }
    }

    /// <summary>
    /// The index is changed both here and in BagViewModel so they stay equal; the button is only
    /// visible when SelectedIndex &gt; 0, which keeps the index from going negative.
    /// </summary>
    private void OnPreBtn()
    {
        SelectedIndex--;
        BagViewModel.Inst.SelectIndex--;
        RefreshCheckBtn();
        UpdateEquipInfo();
    }

    private void OnNextBtn()
    {
        SelectedIndex++;
        BagViewModel.Inst.SelectIndex++;
        RefreshCheckBtn();
        UpdateEquipInfo();
    }

    /// <summary>
    /// For example, with 3 items: at index 0 only Next shows, at index 1 both show, and at index 2
    /// only Previous shows.
    /// </summary>
    private void RefreshCheckBtn()
    {
        PreBtn.gameObject.SetActive(SelectedIndex > 0 ? true : false);
        NextBtn.gameObject.SetActive(SelectedIndex < CurrentEquipData.Count - 1 ? true : false);
    }

    #endregion

    #region 强化处理

    //强化属性逻辑
    private void OnBtnStrengthClick()
    {
        //检查系统是否已开
        if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength, true))
            return;
        // The order of checks sets which message the player sees: the max-level tip comes before
        // the requirement tip.
        if (!m_EquipData.IsReachMaxLevel())
        {
            if (m_EquipData.CanStrength())
            {
                // In bag mode no role uid is sent, and the empty string is passed instead.
                string uid = "";
                if (m_RoleData != null)
                {
                    uid = m_RoleData.uid;
                    // Fighting power is recorded before the request so that StrengthCallback can
                    // show the difference after the role's properties are recalculated.
                    m_oldFighting = m_RoleData.Fighting;
                }

                GameNetBase.getNet<EquipmentNet>().StrengthEquip(uid, m_EquipData.uid, 1,
                                                                 (object array) =>
                                                                 {
                                                                     StrengthCallback(array, 1);
                                                                     GameAudioManager.Inst.PlaySoundWithConfigID(26);
                                                                 });
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotReachReq"), 0.5f);
            }
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ReachMaxLevel"), 0.5f);
        }
    }

    #region 一键强化
    private void OnBtnStrengthAllClick()
    {
        //检查系统是否已开
        if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength, true))
            return;
        if (!m_EquipData.IsReachMaxLevel())
        {
            if (m_EquipData.CanStrength())
            {
                string uid = "";
                if (m_RoleData != null)
                {
                    uid = m_RoleData.uid;
                    m_oldFighting = m_RoleData.Fighting;
                }

                // The level count is taken when the button is clicked and is passed unchanged to
                // both the request and StrengthCallback.
                int num = m_EquipData.OneKeyStrengthNum();
                GameNetBase.getNet<EquipmentNet>().StrengthEquip(uid, m_EquipData.uid, num, (object array) =>
                {
                    StrengthCallback(array, num);
                    GameAudioManager.Inst.PlaySoundWithConfigID(26);
                });
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotReachReq"), 0.5f);
            }
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ReachMaxLevel"), 0.5f);
        }
    }
    #endregion 强化回调

    /// <summary>
    /// Handles a successful strengthen response: it deducts costs locally, applies the server's new
    /// level, syncs the role, plays the effect, redraws, and shows float text and the fighting
    /// change.
    /// </summary>
    private void StrengthCallback(object array, int times)
    {
        // 消耗相应花费
        List<NeedItem> needs = m_EquipData.GetStrengthCost(m_EquipData.intersify, times);
        for (int i = 0; i < needs.Count; i++)
        {
            PlayerModel.Inst.UseCoinResource((ResType)(int)needs[i].sid, needs[i].NeedCount);
        }

        ErlArray erls = array as ErlArray;
        // The new level is the first value in the response array and replaces the local level.
        m_EquipData.intersify = GameUtils.Str2Int(erls.Value[0].getValueString());
        if (m_RoleData != null)
            m_RoleData.SetEquipmentIntersify(GameUtils.Str2Long(m_EquipData.uid), m_EquipData.intersify);
        
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);

        //强化时环绕的特效只加载一次，之后重新激活播放
        if (mEquipmentStrenthEffect != null)
        {
            // Switching the effect off and on again restarts it without reloading the prefab.
            mEquipmentStrenthEffect.SetActive(false);
            mEquipmentStrenthEffect.SetActive(true);
        }
        else
        {
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/" + "Zhuangbeiqianghua_effect/" + "Zhuangbeiqianghua02_effect",
            (GameObject _LoadObject) =>
            {
                // If two loads were started before either finished, the later arrival sees the
                // field already set and destroys its copy.
                if (this == null || mEquipmentStrenthEffect != null)
                {
                    UnityEngine.Object.Destroy(_LoadObject);
                    return;
                }
                if (_LoadObject != null)
                {
                    mEquipmentStrenthEffect = _LoadObject;
                    _LoadObject.transform.SetParent(m_FireEffectlayer.parent.transform, false);
                    _LoadObject.transform.localPosition = new Vector3(0, 130, 0);
                }
            });
        }

        // Redraws with the updated level first, then OnUpdateProp recalculates role stats, and the
        // fighting tip at the end reads the new Fighting value.
        InitView();
        // 更新属性
        if (m_RoleData != null)
            m_RoleData.OnUpdateProp(RoleData.PropModelType.Equipment);

        #region 弹幕控制
        //发送弹幕
        List<string> list = new List<string>();

        //如果强化一次就显示强化+1信息，如果是一键强化
        if (times == 1)
        {
            // For a single strengthen, the message combines the success text and the one-level
            // increase text separated by a space; the one-key branch shows the increase for all
            // levels applied as a separate line.
            string msg = string.Format("{0} {1}", Lang.get("Tips_StrengthSucceed"), EquipmentModel.Instance.GetIntensifyValueByLevel(m_EquipData, 1));//{0}{1},“强化成功”和“+1”间有一个空格
            list.Add(msg);
            bool isAddedEquipResonace = ShowEquipResonace(list);
            PopViewManager.Instance.ShowFloatView_Alone(list, isAddedEquipResonace);
        }
        else
        {
            list.Add(Lang.get("Tips_AllStrengthSucceed"));
            list.Add(EquipmentModel.Instance.GetIntensifyValueByLevel(m_EquipData, times));
            bool isAddedEquipResonace = ShowEquipResonace(list);
            PopViewManager.Instance.ShowFloatView_Alone(list, isAddedEquipResonace);
        }
     

        #endregion

        //类似集市的战力跳动
        if (m_RoleData != null)
        {
            // The gain shown is the role's Fighting after OnUpdateProp minus the value captured
            // when the request was sent.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, m_RoleData.Fighting - m_oldFighting);
        }
    }

    /// <summary>
    /// 在弹幕中显示装备共鸣
    /// </summary>
    /// <param name="showStrings"></param>
    /// <returns></returns>
    private bool ShowEquipResonace(List<string> showStrings)
    {
        // Appends resonance lines when the role's resonance level has changed since the last
        // check, and returns whether anything was added.
        if (m_RoleData != null)
        {
            //如果装备共鸣等级发生变化则拼接装备共鸣属性到文本
            int nowEquipP = m_RoleData.EquipmentResonanceLv;

            if (nowEquipP != m_currentEquipmentResonanceLv)
            {
                showStrings.Add(Lang.get("EquipmentStrengthWindowController_1", nowEquipP));

                EquipResponseConfig[] configs = ConfigManager.Instance.GetConfigDic<EquipResponseConfig>();
                EquipResponseConfig getConfig = null;
                // Takes the last config whose id is not above the current level. With ids 1, 2, 3
                // and level 2, the loop stops at id 3 and keeps id 2. This relies on the configs
                // being in ascending id order.
                for (int i = 0; i < configs.Length; i++)
                {
                    if (configs[i].id > nowEquipP)
                    {
                        break;
                    }
                    getConfig = configs[i];
                }

                for (int j = 0; j < getConfig.Attribute.Length; j++)
                {
                    // The first element of each attribute entry is used as its key, and the
                    // display value is looked up from the whole attribute array by that key.
                    string attriKey = getConfig.Attribute[j][0];
                    string attriValue = GameUtils.GetShowArrAttribureValue(getConfig.Attribute, attriKey);

                    showStrings.Add(string.Format("{0}+{1}", Lang.get(attriKey), attriValue));
                }

                // The new level is stored so the same resonance change is not announced again on
                // the next strengthen.
                m_currentEquipmentResonanceLv = nowEquipP;
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }
    #endregion

    private void OnBtnReplaceClick()
    {
        // The current equipment's part comes from its config, and only bag items of the same part
        // are offered as replacements.
        int curEquipType = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(m_EquipData.baseData.id).equipPart;

        List<ItemData> allEquip = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;
        List<ItemData> equList = allEquip.FindAll((ItemData equ) =>
        {
            // Entries are cast straight to EquipData, because the bag is fetched as the equipment
            // bag.
            return equ != null && ((EquipData)equ).GetBaseData<EquipConfig>().equipPart == curEquipType;
        });
        // The replace panel reports the chosen equipment through RefreshViewAfterReplace, which
        // redraws the info and strengthen panels.
        HeroEquipModel.Inst.OpenPanel(equList, m_RoleData, m_EquipData, RefreshViewAfterReplace);
    }

    /// <summary>
    /// Opens the equip picker for an empty role slot, listing bag equipment whose part matches.
    /// </summary>
    private void PutOnEquip(int part)
    {
        List<ItemData> allEquip = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;
        List<ItemData> equList = allEquip.FindAll((ItemData equ) =>
        {
            return equ != null && ((EquipData)equ).GetBaseData<EquipConfig>().equipPart == part;
        });
        // This check is on the whole equipment bag rather than the filtered list, so the picker
        // can open with an empty list.
        if (allEquip != null && allEquip.Count > 0)
        {
            EquipData curEquip = m_RoleData.FindEquipmentWithPart((EquipPart)part);
            // Passes an empty completion callback, so this method does not redraw anything after
            // equipping.
            HeroEquipModel.Inst.OpenPanel(equList, m_RoleData, curEquip, (EquipData item) =>
            {
            });
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotAvailabeEquip"));
        }
    }

    /// <summary>
    /// 关闭界面返回
    /// </summary>
    private void CloseView()
    {
        // The window is closed before the caller's callback runs, so the callback runs with this
        // window already closed.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.EquipmentStrengthWindow);
        if (m_CallBack != null)
            m_CallBack();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the listener added in Initialization, so later equipment updates do not reach
        // this destroyed window.
        Main.Inst.GlobalEvent.RemoveEvent(eName.RoleEquipUpdate, RoleEquipUpdate);
        #region 弹幕显示相关
        // Clears float text that was queued through ShowFloatView_Alone after strengthening, so it
        // does not stay on screen once the window is gone.
        PopViewManager.Instance.ClearAloneShowFloatText();
        #endregion
    }
}
