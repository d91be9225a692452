/*
 * Declares several UI controllers for windows and list entries. ShowDescriptionWindow displays the
 * text given as its first start argument, turning literal backslash-n pairs into line breaks.
 * UIAnimator moves its background node out to be a sibling, plays a scale tween and a background
 * fade when it initializes, and destroys the detached background when it is destroyed.
 * DropSourceData resolves a drop source's name, icon and jump action from configs;
 * DropSourceWindow clones one DropSourceItem per cached entry, and each item's Go button runs that
 * action. CheckFormationWindow forces white ambient light while open and fills six soldier slots
 * plus one armament slot for the team index it was opened with.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Message;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.App;
using YoukiaCore;
using DG.Tweening;
using System;

/// <summary>
/// 显示描述窗口
/// </summary>
public class ShowDescriptionWindow : GuiTreeController
{
    /// <summary>
    /// Holds the start arguments this window was opened with; element 0 supplies the description
    /// text.
    /// </summary>
    private AorWindowBase m_AorWindowBase;

    private AorButton m_closeBtn;

    private Text m_content;

    #region Init

    protected override void Initialization()
    {
        base.Initialization();
        m_AorWindowBase = transform.GetComponent<AorWindowBase>();

        m_closeBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        // Closing goes through ShowWindowManager, keyed by this window's type.
        m_closeBtn.onClick.AddListener(() => { ShowWindowManager.Instance.CloseUI(Def.eWindowType.ShowDescriptionWindow) ;});

        m_content = transform.Find("Window#/Panel/Text").GetComponent<Text>();
        // StartArgs must have at least one element; ToString is called on it, so any object type
        // is accepted.
        var editorText = m_AorWindowBase.StartArgs[0].ToString();
        // Replaces the two-character sequence backslash-n with a real newline, so stored text such
        // as "Line1\nLine2" displays as two lines.
        editorText = editorText.Replace(@"\n", "\n");
        m_content.text = editorText;
    }

    #endregion
}

/// <summary>
/// 打开窗口时的动画效果
/// </summary>
public class UIAnimator : YoukiaUnity.App.MonoSwitch
{
    /// <summary>
    /// none skips the scale tween; zoom scales from 0 to 1 when opening and from 1 to 0 when
    /// closing.
    /// </summary>
    public enum Type
    {
        none,
        zoom
    }

    [SerializeField]
    [Tooltip("背景节点")]
    private GameObject background;

    [SerializeField]
    [Tooltip("不参与动画的节点")]
    private GameObject excludeNode;

    /// <summary>
    /// DoFadeBackground only runs when this is above 0, so 0 turns the background fade off.
    /// </summary>
    [SerializeField]
    [Tooltip("背景节点渐出 0 为关闭")]
    private float fadeBackgroundTime = 0.5f;

    /// <summary>
    /// Applied only to the fade-in; the fade-out starts at once.
    /// </summary>
    [SerializeField]
    [Tooltip("背景节点渐出延迟")]
    private float fadeBackgroundDelayIn = 0f;

    [SerializeField]
    [Tooltip("打开动画方式")]
    private Type OnShowType = Type.none;

    [SerializeField]
    [Tooltip("打开动画的持续时间")]
    private float OnShowTime = 0.5f;

    /// <summary>
    /// Easing curve used by the opening scale tween.
    /// </summary>
    [SerializeField]
    [Tooltip("打开动画的持续时间")]
    private DG.Tweening.Ease OnShowEase = DG.Tweening.Ease.Linear;

    [SerializeField]
    [Tooltip("关闭动画方式")]
    private Type OnCloseType = Type.none;

    [SerializeField]
    [Tooltip("关闭动画的持续时间")]
    private float OnCloseTime = 0.5f;

    [SerializeField]
    [Tooltip("关闭动画的持续时间")]
    private DG.Tweening.Ease OnCloseEase = DG.Tweening.Ease.Linear;

    /// <summary>
    /// Cached in Initialization; DoScaleTween relies on it, so tweens can only run after
    /// Initialization.
    /// </summary>
    RectTransform rt;

    protected override void Initialization()
    {
        base.Initialization();
        rt = gameObject.GetComponent<RectTransform>();
        // Reparents only while the background is still a direct child, so running Initialization
        // again does not move it a second time.
        if (background != null && background.transform.parent == transform)
        {
            // worldPositionStays is false, so the background keeps its local position, rotation
            // and scale under the new parent.
            background.transform.SetParent(transform.parent, false);
            // The window's index is read after the background was appended last, so children [A,
            // B, C, window] become [A, B, background, C, window]; the background draws before, and
            // so behind, the window.
            background.transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
        }
        // The opening animation starts as soon as the component initializes.
        DoUITweener(true);
    }

    void DoUITweener(bool inOrOut)
    {
        // true selects the opening settings, false the closing ones.
        Type _type = inOrOut ? OnShowType : OnCloseType;

        if (_type == Type.zoom)
        {
            DoScaleTween(inOrOut);
        }
        // The fade is gated by its own settings, not by the animation type.
        DoFadeBackground(inOrOut);
    }

    void DoScaleTween(bool inOrOut)
    {
        float _time = inOrOut ? OnShowTime : OnCloseTime;
        Ease _ease = inOrOut ? OnShowEase : OnCloseEase;

        DG.Tweening.Tweener tween;
        if (inOrOut)
        {
            // The scale is reset to zero before tweening so the window starts collapsed; z stays
            // 1.
            rt.localScale = new Vector3(0f, 0f, 1f);
            tween = rt.DOScale(1f, _time).SetEase(_ease);
        }
        else
        {
            rt.localScale = new Vector3(1f, 1f, 1f);
            tween = rt.DOScale(0f, _time).SetEase(_ease);
        }

        // With no excludeNode there is no completion callback, so WindowUIAnimatiorFinish is not
        // dispatched.
        if (excludeNode == null)
        {
            return;
        }

        // The excluded node stays hidden during either tween; only completion of the opening tween
        // shows it again and announces the finish with this object's name.
        excludeNode.SetActive(false);
        if (inOrOut)
        {
            tween.OnComplete(() =>
                {
                    YKApplication.Instance.GlobalEvent.DispatchEvent((Enum)eNameUI.WindowUIAnimatiorFinish, gameObject.name);
                    excludeNode.SetActive(true);
                });
        }
    }

    void DoFadeBackground(bool inOrOut)
    {
        // Unity's object truthiness test makes an unassigned or destroyed background skip the
        // fade.
        if (background && fadeBackgroundTime > 0)
        {
            // Image is tried first, then RawImage; both derive from MaskableGraphic, so one
            // variable holds either.
            MaskableGraphic back_image = background.GetComponent<Image>();
            if (back_image == null)
            {
                back_image = background.GetComponent<RawImage>();
            }
            if (back_image == null)
            {
                return;
            }
            if (inOrOut)
            {
                // The authored alpha is captured before being zeroed, so with alpha 0.6 and the
                // default 0.5 s the background starts at 0 and fades back to 0.6 after the delay.
                var color = back_image.color;
                back_image.color = new Color(color.r, color.g, color.b, 0f);
                back_image.DOFade(color.a, fadeBackgroundTime).SetDelay(fadeBackgroundDelayIn);
            }
            else
            {
                // The fade-out ends fully transparent and ignores fadeBackgroundDelayIn.
                back_image.DOFade(0f, fadeBackgroundTime);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The background is destroyed here only when it was detached; while it is still a child,
        // Unity destroys it together with this object.
        if (background != null && background.transform.parent != transform)
        {
            GameObject.Destroy(background);
        }
    }
}


/// <summary>
/// Describes one place an item can be obtained; type and id are resolved into a name, icon and jump
/// action in the constructor, and only getters are exposed afterward.
/// </summary>
public class DropSourceData
{
    // 物品掉落地点类型
    private FUNCTION_ID m_DropType;
    // 物品掉落地点ID
    private long m_DropId;
    // 物品掉落地点名称
    private string m_strDropName;

    /// <summary>
    /// Level icon or the function's showIcon; DropSourceItem loads it as a raw texture for level
    /// entries with a nonzero id and as a sprite otherwise.
    /// </summary>
    private string m_Icon;
    // 跳转功能
    private Action m_kFunctionGuide;


    public FUNCTION_ID DropType
    {
        get { return m_DropType; }
    }

    public long DropId
    {
        get { return m_DropId; }
    }

    public string DropName
    {
        get { return m_strDropName; }
    }

    public string Icon
    {
        get { return m_Icon; }
    }

    public Action Function
    {
        get { return m_kFunctionGuide; }
    }

    /// <summary>
    /// Order matters: InitContent can rewrite m_DropType from the level difficulty before
    /// InitFunctionGuide reads it.
    /// </summary>
    public DropSourceData(FUNCTION_ID type, long id)
    {
        m_DropType = type;
        m_DropId = id;
        InitContent();
        InitFunctionGuide();
    }

    private void InitContent()
    {
        // Fetched for every type; the level branch uses it as a fallback when the level id has no
        // config.
        FuncOpenConfig _funOpen = FunctionModel.Instance.GetConfig(m_DropType);

        // 关卡 需要特殊处理
        if (m_DropType == FUNCTION_ID.NormalLevel || m_DropType == FUNCTION_ID.EleteLevel || m_DropType == FUNCTION_ID.PurgatoryLevel)
        {
            // A level type whose id has no LevelConfig, such as id 0, is shown with the function's
            // icon and name instead.
            if (!ConfigManager.Instance.IsExistConfigFromDic<LevelConfig>(m_DropId))
            {
                m_Icon = _funOpen.showIcon;
                // A non-empty dropDesc overrides the name; otherwise the localized
                // "DropSource_Drop" text is formatted with the function name.
                if (_funOpen.dropDesc != "")
                { 
                    m_strDropName = _funOpen.dropDesc;
                }
                else
                {
                    m_strDropName = Lang.get("DropSource_Drop", _funOpen.name);
                }
                return;
            }

            LevelConfig _config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(m_DropId);
            // Difficulty decides the final type: Difficulty becomes EleteLevel and purgatory
            // becomes PurgatoryLevel, while Normal keeps the type passed in. Any other difficulty
            // leaves the name as an empty string.
            LevelDifficultyType _type = LevelModel.Instance.GetLevelDiffcultByLevelId(_config);
            m_Icon = _config.icon;
            string _strTmp = "";
            if (_type == LevelDifficultyType.Normal)
            {
                _strTmp = _config.dropName;
            }
            else if (_type == LevelDifficultyType.Difficulty)
            {
                _strTmp = _config.dropName;
                m_DropType = FUNCTION_ID.EleteLevel;
            }
            else if (_type == LevelDifficultyType.purgatory)
            {
                _strTmp = _config.dropName;
                m_DropType = FUNCTION_ID.PurgatoryLevel;
            }
            m_strDropName = _strTmp;
        }
        else if (_funOpen != null)
        {
            m_Icon = _funOpen.showIcon;
            if (_funOpen.dropDesc != "")
            {
                m_strDropName = _funOpen.dropDesc;
            }
            else
            {
                m_strDropName = Lang.get("DropSource_Drop", _funOpen.name);
            }
        }
        else
        {
            // For an unrecognized type only a warning is logged; name and icon stay null.
            Log.Warning("Error dropSourceType , type: " + m_DropType);
        }
    }

    private void InitFunctionGuide()
    {
        // 关卡 需要特殊处理
        if (m_DropType == FUNCTION_ID.NormalLevel ||
        m_DropType == FUNCTION_ID.EleteLevel ||
        m_DropType == FUNCTION_ID.PurgatoryLevel)
        {
            // Only level types with a positive id get the level jump; level types with id 0 or
            // below fall through to the generic function jump.
            if (m_DropId > 0)
            {
                // The lambda reads m_DropId when clicked, and its checks run then too, so level
                // state and energy are current at click time.
                m_kFunctionGuide = () =>
                {
                    if (!LevelModel.Instance.CheckEnableJump(m_DropId))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_LevelNotOpen"));
                        return;
                    }

                    // The level data is assumed to exist once CheckEnableJump has passed.
                    LevelItemData _info = LevelModel.Instance.GetLevelItemData(m_DropId);
                    float _needenergy = _info.config.strength;
                    //精力不足
                    if (_needenergy > PlayerModel.Inst.PvePoint)
                    {
                        CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_14"));
                        return;
                    }
                    // Set before the guide call so the level panel it opens can tell it came from
                    // this list.
                    LevelModel.Instance.IsFromDropMode = true;  //判断当前打开关卡面板是否由掉落获得面板打开
                    // 跳转到关卡信息面板

                    FunctionGuide.Instance.GuideFighDetailFB(m_DropId, true);

                    //界面关闭
                    Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.DropSourceView_Close);

                };
                return;
            }
        }

        // Jumps to the function by the final m_DropType, then asks the drop source view to close.
        m_kFunctionGuide = () =>
        {
            FunctionGuide.Instance.GuideFunction(m_DropType);

            //界面关闭
            Main.Inst.GlobalEvent.DispatchEvent((Enum)eNameUI.DropSourceView_Close);
        };
    }
}

/// <summary>
/// One row of the drop source list: shows a DropSourceData's icon and name and forwards Go clicks
/// to its action.
/// </summary>
public class DropSourceItem : YoukiaUnity.App.MonoSwitch
{
    private GameObject m_objItem;

    private DropSourceWindow m_parent;

    private Text m_txtContent;

    private AorButton m_btnGo;
    private AorImage m_imgIcon;

    private AorRawImage m_RawimgIcon;

    private DropSourceData m_nData;

    protected override void Initialization()
    {
        base.Initialization();
    }

    /// <summary>
    /// Stays true until the widgets are looked up, so repeated UpdateData calls do not add the
    /// click listener again.
    /// </summary>
    private bool m_bInit = true;
    /// <summary>
    /// Runs lazily from UpdateData rather than from Initialization.
    /// </summary>
    private void WidgetInit()
    {
        if (m_bInit)
        {
            m_objItem = gameObject;
            m_txtContent = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Content");
            m_imgIcon = GameUtils.GetChild<AorImage>(m_objItem, "Item/icon");
            m_RawimgIcon = GameUtils.GetChild<AorRawImage>(m_objItem, "Item/rawIcon");
            m_btnGo = GameUtils.GetChild<AorButton>(m_objItem, "root/Btn_Go");
            m_btnGo.onClick.AddListener(OnBtnGoClick);
            m_bInit = false;
        }
    }

    /// <summary>
    /// Fetches the entry from DropSourceModel before display; id defaults to 0.
    /// </summary>
    public void UpdateData(DropSourceWindow parent, FUNCTION_ID type, int id = 0)
    {
        DropSourceData _data = DropSourceModel.Instance.GetDropSourceData(type, id);
        UpdateData(_data, parent);
    }

    public void UpdateData(DropSourceData data, DropSourceWindow parent)
    {
        m_parent = parent;
        WidgetInit();
        m_nData = data;

        // Level entries with a nonzero id clear the sprite and load the icon as a raw texture;
        // every other entry clears the raw image and loads an atlas sprite sized to its native
        // size.
        if (m_nData.DropType == FUNCTION_ID.NormalLevel ||
        m_nData.DropType == FUNCTION_ID.EleteLevel ||
        m_nData.DropType == FUNCTION_ID.PurgatoryLevel)
        {
            // A negative id counts as nonzero here but not as positive in DropSourceData, so such
            // an entry shows the raw level icon while its Go action is the generic function jump.
            if (m_nData.DropId != 0)
            {
                m_imgIcon.LoadImage(null, null, null, "");
                m_RawimgIcon.LoadImage(data.Icon, null, "");
            }
            else
            {
                m_RawimgIcon.LoadImage(null, null, "");

                m_imgIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", data.Icon, (Image) => { Image.SetNativeSize(); }, "Ui/TagIcon/TagIcon4");
            }
        }
        else
        {
            m_RawimgIcon.LoadImage(null, null, "");

            m_imgIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", data.Icon, (Image) => { Image.SetNativeSize(); }, "Ui/TagIcon/TagIcon4");
        }
        m_txtContent.text = data.DropName;
        // Graying only changes the button's look; OnBtnGoClick does not check this state, and the
        // level action repeats its own checks when clicked.
        if (!DropSourceModel.Instance.CheckEnableJump(data))
        {
            m_btnGo.SetGray(true);
        }
        else
        {
            m_btnGo.SetGray(false);
        }
    }

    private void OnBtnGoClick()
    {
        if (m_nData.Function != null)
        {
            m_nData.Function();
        }
    }
}

/// <summary>
/// 物品掉落入口窗口
/// </summary>
public class DropSourceWindow : GuiTreeController
{
    protected AorButton m_btnClose;

    private GameObject m_objTemplate;
    private GameObject m_objTempParent;
    private AorWindowBase m_kWindow;

    protected override void Initialization()
    {
        base.Initialization();

        // Entries are collected before the template lookups and Init below; without cached model
        // data the list stays empty and no rows are built.
        m_kWindow = gameObject.GetComponent<AorWindowBase>();

        if (DropSourceModel.Instance.CacheData != null)
        {
            //当前显示
            List<DropSourceData> LevelList = DropSourceModel.Instance.GetDropSourceList();

            m_nDropList.AddRange(LevelList);

        }

        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "closeBtn");
        m_btnClose.onClick.AddListener(OnBtnCloseClick);

        // Rows are cloned from this template item into the Grid node.
        m_objTemplate = GameUtils.GetChild(gameObject, "Scroll/Item");
        m_objTempParent = GameUtils.GetChild(gameObject, "Scroll/Grid");

        Init();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Field initializers run before Initialization, so both lists exist when it fills them.
    /// </summary>
    List<DropSourceItem> m_kItemList = new List<DropSourceItem>();
    List<DropSourceData> m_nDropList = new List<DropSourceData>();
    private void Init()
    {
        for (int i = 0; i < m_nDropList.Count; ++i)
        {
            // One clone per entry; m_kItemList starts empty, so index i of both lists refers to
            // the same entry.
            var go = GameUtils.addChild(m_objTemplate, m_objTempParent.transform);
            var wgt = go.AddComponent<DropSourceItem>();
            m_kItemList.Add(wgt);
            m_kItemList[i].UpdateData(m_nDropList[i], this);
        }
    }

    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.DropSourceWindow);
    }
}

/// <summary>
/// 查看守卫军
/// </summary>
public class CheckFormationWindow : GuiTreeController
{
    private AorButton m_btnClose;
    private AorWindowBase m_kAorWindow;
    /// <summary>
    /// Ambient light in effect before this window opened, restored by CloseView.
    /// </summary>
    private Color m_ambientLight;
    private int checkIndex;

    protected override void Initialization()
    {
        base.Initialization();

        // Saved before being overwritten with white, so the models shown here are lit in white;
        // only CloseView restores it.
        m_ambientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;
        WidgetInit();
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CheckFormationWindow);
        RenderSettings.ambientLight = m_ambientLight;
    }

    private void WidgetInit()
    {
        m_btnClose = transform.Find("btn_close").GetComponent<AorButton>();
        m_btnClose.onClick.AddListener(CloseView);

        m_kAorWindow = GetComponent<AorWindowBase>();

        // StartArgs[0] must be a boxed int; unboxing any other type throws InvalidCastException.
        checkIndex = (int)m_kAorWindow.StartArgs[0];

        // Garrison reads checkIndex in its constructor, so checkIndex must be set first.
        m_kGarrison = new Garrison(gameObject, this);
        m_kGarrison.UpdateData();
    }

    private Garrison m_kGarrison;
    /// <summary>
    /// Team view: Army/0 to Army/5 are soldier slots and Army/6 is the armament slot, all read from
    /// FormationManager for checkIndex.
    /// </summary>
    class Garrison
    {
        private GameObject m_objWgt;

        private List<SpecArmyItem> m_kArmyList = new List<SpecArmyItem>();
        private SpecArmyItem m_kArmament;

        private Text m_fighting;

        private Text title;

        private AorImage titleIcon;

        private FormationManager m_kFormationManager;

        private CheckFormationWindow m_parent;

        public Garrison(GameObject obj, CheckFormationWindow parent)
        {
            m_objWgt = obj;
            m_parent = parent;

            m_fighting = obj.transform.Find("Army/FightValue/value").GetComponent<Text>();

            title = obj.transform.Find("Title/Text").GetComponent<Text>();
            titleIcon = obj.transform.Find("Title/Icon").GetComponent<AorImage>();

            // Title and icon are built from the team index; index 2 loads the sprite named
            // "Formation2".
            title.text = Lang.get("Formation_Team", GameUtils.GetChineseNumDesc(m_parent.checkIndex));
            titleIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "Formation" + m_parent.checkIndex);

            //士兵位
            for (int _idx = 0; _idx < 6; _idx++)
            {
                var _go = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", _idx));
                var _armyItem = new SpecArmyItem(_go, this);
                m_kArmyList.Add(_armyItem);
            }

            //机甲位
            var _Armament_go = GameUtils.GetChild(m_objWgt, string.Format("Army/{0}", 6));
            m_kArmament = new SpecArmyItem(_Armament_go, this);

            // Cached here; each SpecArmyItem reads formations through its parent's reference.
            m_kFormationManager = FormationManager.Instance;
        }

        public void UpdateData()
        {
            m_objWgt.SetActive(true);
            UpdateArmy(m_parent.checkIndex);
        }

        private void UpdateArmy(int teamIndex)
        {
            for (int _idx = 0; _idx < m_kArmyList.Count; _idx++)
            {
                m_kArmyList[_idx].UpdateData(teamIndex, _idx);
            }

            m_kArmament.UpdateData(teamIndex, 6);

            // The fight value shows GetSoldierInFormation(false) for the same team.
            var _forData = m_kFormationManager.FormationDic[teamIndex];

            m_fighting.text = _forData.GetSoldierInFormation(false).ToString();
        }

        class SpecArmyItem
        {
            private GameObject m_objItem;
            private Garrison m_parent;

            private GameObject m_objArmy;
            private Text m_txtName;
            private Text m_txtNum;
            private GameObject m_objModelRoot;

            private List<GameObject> m_objStarList = new List<GameObject>();

            AorRawImage m_imgRole;

            Text m_LevelText;

            AorImage m_imgType;

            GameObject m_objSoilderCount;

            /// <summary>
            /// Set on every UpdateData call before UpdateRole or UpdateArmament reads it.
            /// </summary>
            int m_nTeamIndex;        //队伍权重

            public SpecArmyItem(GameObject obj, Garrison parent)
            {
                m_objItem = obj;
                m_parent = parent;
                m_objArmy = GameUtils.GetChild(m_objItem, "Army");
                // Seven star objects, starRoot/0 to starRoot/6, turned on up to the star count.
                for (int _idx = 0; _idx < 7; _idx++)
                {
                    var go = GameUtils.GetChild(m_objArmy, string.Format("down/starRoot/{0}", _idx));
                    m_objStarList.Add(go);
                }

                m_txtName = GameUtils.GetChild<Text>(m_objArmy, "down/name");
                m_txtNum = GameUtils.GetChild<Text>(m_objArmy, "soldierCount/back/Text");
                m_objModelRoot = GameUtils.GetChild(m_objArmy, "ModelRoot");
                m_objSoilderCount = GameUtils.GetChild(m_objArmy, "soldierCount");

                m_imgRole = GameUtils.GetChild<AorRawImage>(m_objArmy, "down/roleInfo/image");
                m_LevelText = GameUtils.GetChild<Text>(m_objArmy, "down/roleInfo/stage/Level/Text");
                m_imgType = GameUtils.GetChild<AorImage>(m_objArmy, "down/roleInfo/soldierType");
            }

            public void UpdateData(int teamIndex, int posIndex)
            {
                m_nTeamIndex = teamIndex;
                // Indices 0 to 5 are role slots; 6, or anything higher, is treated as the armament
                // slot.
                if (posIndex < 6)
                {
                    UpdateRole(posIndex);
                    return;
                }

                UpdateArmament();
                return;
            }

            private void UpdateRole(int posIndex)
            {
                m_objSoilderCount.SetActive(true);
                var _formation = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];

                // The opening level is read before the lock check and handed to UpdateEmpty.
                var _openLv = _formation.GetConfig().PositionLv[posIndex];

                if (_formation.IsPositionLocked(posIndex))
                {
                    UpdateEmpty(_openLv);
                    return;
                }

                var _posData = _formation.PositionDataArray[posIndex];
                // The army widgets are shown only when a role occupies this position.
                m_objArmy.SetActive(_posData.roleData != null);
                if (_posData.roleData != null)
                {
                    m_txtName.text = GameUtils.CommonRoleNameFormat(_posData.roleData);
                    m_LevelText.text = _posData.roleData.Lv.ToString();



                    m_imgRole.LoadImage(_posData.roleData.baseConfig.smallIcon, null, "");
                    m_imgType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(_posData.roleData.baseConfig.commanderType), null, "");
                    //兵力
                    var _MaxNum = _posData.roleData.MaxSoldierCount;
                    // A full count shows plainly; a count below the maximum is wrapped in orange.
                    if (_posData.roleData.CurrentSoldierCount >= _MaxNum)
                    {
                        m_txtNum.text = _posData.roleData.CurrentSoldierCount.ToString();
                    }
                    else
                    {
                        m_txtNum.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_Orange, _posData.roleData.CurrentSoldierCount.ToString());
                    }

                    //武器
                    ItemPref itempref = m_objArmy.transform.Find("WeaponCount/item").GetComponent<ItemPref>();
                    RoleWeaponInfo _weaponinfo = _posData.roleData.CurrentEquipInfo;


                    itempref.gameObject.SetActive(true);
                    var _wpNum = m_objArmy.transform.Find("WeaponCount/back/Text").GetComponent<Text>();
                    // In cross-server mode the weapon slot is cleared and its count blanked;
                    // equip_sid 0 means no weapon, so a default weapon texture and "0" are shown.
                    if (CrossBattleModel.Inst.IsInServer)
                    {
                        itempref.itembase.SetData(0, null, null);
                        _wpNum.text = "";
                    }
                    else if (_weaponinfo.equip_sid == 0)
                    {
                        itempref.itembase.SetData(0, GameUtils.GetWeaponTexture(_posData.roleData.baseConfig.commanderType));
                        _wpNum.text = "0";
                    }
                    else
                    {
                        itempref.SetData(_weaponinfo,true);
                        _wpNum.text = _weaponinfo.equip_count.ToString();
                    }

                    //星级
                    var _star = _posData.roleData.Star;
                    // A star value of 3 shows stars 0 to 2 and hides 3 to 6.
                    for (int _idx = 0; _idx < m_objStarList.Count; _idx++)
                    {
                        m_objStarList[_idx].SetActive(_idx < _star);
                    }

                    UpdateModel(_posData.roleData);
                    return;
                }

                UpdateEmpty(_openLv);
            }

            private void UpdateModel(RoleData role)
            {
                // The previous model is removed before the new one is requested, since the load
                // result arrives through a callback.
                GameUtils.ClearChildren(m_objModelRoot.transform);
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", (go) =>
                {
                    if (this == null)
                    {
                        GameObject.Destroy(go);
                        return;
                    }
                    // When the model root is gone, the loaded model is left unparented but still
                    // initialized.
                    if (m_objModelRoot != null)
                    {
                        go.transform.SetParent(m_objModelRoot.transform);
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                    }

                    var _view = go.GetComponent<RoleModelView>();
                    if (_view == null)
                    {
                        // RoleModelView is added when the pooled prefab lacks one.
                        _view = go.AddComponent<RoleModelView>();
                    }
                    _view.OnInitRoleView(role, true);
                });
            }

            private void UpdateArmament()
            {
                m_objSoilderCount.SetActive(false);
                ArmamentData _data = null;
                bool bLocked = false;
                var _openLv = 0;
                var _arrData = m_parent.m_kFormationManager.FormationDic[m_nTeamIndex];

                _openLv = _arrData.GetConfig().ArmamentLv;

                _data = _arrData.CurrentArmamentData;
                // True only when the armament position is unlocked and holds data; in every other
                // case the slot is hidden.
                bLocked = !_arrData.IsArmymentPositionLocked() && _data != null;

                if (!bLocked)
                {
                    UpdateEmpty(_openLv);
                    return;
                }

                m_objArmy.SetActive(_data != null);
                if (_data != null)
                {
                    // Star 0 shows the plain name; Star 2 shows "Name+2".
                    string _starfix = (_data.Star == 0) ? "" : ("+" + _data.Star);
                    m_txtName.text = _data.BaseData.name + _starfix;


                    //星级
                    var _star = 0;
                    // Armaments show no stars, so all star objects are hidden.
                    for (int _idx = 0; _idx < m_objStarList.Count; _idx++)
                    {
                        m_objStarList[_idx].SetActive(_idx < _star);
                    }

                    //更新图标
                    m_imgRole.LoadImage(_data.BaseData.icon, null, "");

                    // Level and soldier-type widgets are hidden for the armament slot.
                    m_LevelText.transform.parent.gameObject.SetActive(false);
                    m_imgType.gameObject.SetActive(false);

                    //模型
                    GameUtils.ClearChildren(m_objModelRoot.transform);
                    AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/Common/Model/RoleModel", (go) =>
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
                        }

                        var _view = go.GetComponent<RoleModelView>();
                        if (_view == null)
                        {
                            _view = go.AddComponent<RoleModelView>();
                        }
                        _view.OnInitArmamentView(_data);
                    });
                    return;
                }

                UpdateEmpty(_openLv);
            }

            /// <summary>
            /// Handles locked or empty slots by hiding the whole army display.
            /// </summary>
            private void UpdateEmpty(int openLv)
            {
                m_objArmy.SetActive(false);
            }
        }
    }
}
