/*
 * Shows a hero's soldier type at its current level beside the next level, with a model preview.
 * Initialization takes RoleData from the window's first start argument, and InitView caches the
 * child widgets, wires the panel button to Hide and builds two SpecArmyItem wrappers. Show then
 * fills them. When there is no config for the next level, the second panel is hidden and the
 * background shrinks. UpdateModel loads a shared model prefab asynchronously and tunes it per
 * soldier type.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;
using FrameWork;
using static Def;

/// <summary>
/// 武将详情
/// </summary>
public class SoldierInfoWindow : GuiTreeController
{

    /// <summary>
    /// Background sizes: index 0 (544x240) fits both level panels, and index 1 (364x240) fits the
    /// current-level panel alone at max level.
    /// </summary>
    private Vector2[] m_nScale = new Vector2[] { new Vector2(544, 240), new Vector2(364, 240) };

    private GameObject m_objWgt;
    private RectTransform m_rectBg;
    private AorButton m_btnHide;

    private SpecArmyItem m_kOldArmy;
    private SpecArmyItem m_kNewArmy;

    private GameObject m_objModelRoot;

    private Text m_txtUnloackDesc;

    private AorWindowBase m_kAorWindowBase;

    #region 基础加载流程

    /// <summary>
    /// When there is no AorWindowBase on this object, nothing is built, and the window stays
    /// unpopulated.
    /// </summary>
    protected override void Initialization()
    {
        m_kAorWindowBase = GetComponent<AorWindowBase>();
        if (null != m_kAorWindowBase)
        {
            object[] objs = m_kAorWindowBase.StartArgs;
            // StartArgs[0] must be a RoleData, because Show reads its fields directly.
            RoleData data = objs[0] as RoleData;
            InitView(data);
        }
    }

    public void InitView(RoleData data)
    {
        m_objWgt = GameUtils.GetChild(gameObject, "Army");
        m_rectBg = GameUtils.GetChild(m_objWgt, "Bg").GetComponent<RectTransform>();
        m_btnHide = m_objWgt.GetComponent<AorButton>();
        // The whole Army panel acts as the close button.
        m_btnHide.onClick.AddListener(Hide);

        GameObject objOld = GameUtils.GetChild(m_objWgt, "Grid/OldArmy");
        m_kOldArmy = new SpecArmyItem(objOld);

        GameObject objNew = GameUtils.GetChild(m_objWgt, "Grid/NewArmy");
        m_kNewArmy = new SpecArmyItem(objNew);

        m_objModelRoot = GameUtils.GetChild(m_objWgt, "Grid/Model/ModelRoot");
        m_txtUnloackDesc = GameUtils.GetChild<Text>(m_objWgt, "Txt_Unlock");

        Show(data);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    #region 事件
    private void Show(RoleData roleData)
    {
        // 当前等级兵种信息
        m_kOldArmy.UpdateView(roleData, roleData.SoldierLv);

        // A null config for the next level marks max level. With SoldierLv 3, the level 4 config
        // is looked up: if it exists, both panels show; if not, only level 3 shows.
        SoldierConfig config = SoldierModel.Instance.GetConfigByLv((SoldierType)roleData.baseConfig.commanderType, roleData.SoldierLv + 1);
        if (config != null)
        {
            // 下一级兵种信息
            m_kNewArmy.UpdateView(roleData, roleData.SoldierLv + 1);

            m_rectBg.sizeDelta = m_nScale[0];
            // The unlock text shows the star requirement from the next level's config.
            m_txtUnloackDesc.text = Lang.get("HeroView_SoliderUnlockLv", config.star);
        }
        else
        {
            // 当前已经满级
            m_kNewArmy.Hide();

            m_rectBg.sizeDelta = m_nScale[1];
            m_txtUnloackDesc.text = "";
        }

        UpdateModel(roleData.baseConfig.commanderType);
    }

    private void UpdateModel(int commanerType)
    {
        // The previous model is cleared so that repeated calls do not stack preview instances
        // under the root.
        GameUtils.ClearChildren(m_objModelRoot.transform);
        SoldierType type = (SoldierType)commanerType;
        // 三兵2.5D自适应UI布局
        Vector3 modelScale = new Vector3(1f, -3f, 74.5f);
        float showScale = 3.0f;
        if (type == SoldierType.Cavalryman)
        {
            showScale = 2.5f;
            modelScale = new Vector3(0.5f, -3.5f, 74.5f);
        }
        else if (type == SoldierType.Archer)
        {
            showScale = 4.0f;
            modelScale = new Vector3(0.5f, -4f, 74.5f);
        }
        else if (type == SoldierType.Pikeman)
        {
            showScale = 2.8f;
        }
        else if (type == SoldierType.Tank)
        {
            showScale = 3.5f;
            modelScale = new Vector3(0.2f, -3.5f, 74.5f);
        }
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(
            "TSUprefabs/Common/Model/RoleModel",
            (obj) =>
            {
                // A failed load adds nothing.
                if (null == obj)
                    return;
                // Unity's overloaded equality makes this true once the window has been destroyed
                // before the load finished; the loaded instance is then destroyed instead of being
                // left in the scene.
                if (null == this)
                {
                    UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }
                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                // The model is reparented under the preview root, and its local position and scale
                // are reset so it sits where the layout expects.
                keeper.transform.SetParent(m_objModelRoot.transform);
                keeper.transform.localPosition = Vector3.zero;
                keeper.transform.localScale = Vector3.one;

                GameObject modle = (obj as FResourceRefKeeper).gameObject;
                CommonModelView model = modle.GetComponent<CommonModelView>();
                if (null == model)
                {
                    model = modle.AddComponent<CommonModelView>();
                }
                // The idle animation name is built from the type's sprite name; for example,
                // Archer gives "gongbing_idle".
                string dieSpriteName = GetSoldierTypeSpriteName(commanerType) + "_idle";

                // The model is initialized at a fixed size of 150x150 with the per-type scale
                // chosen above.
                model.OnInitView("Role/shengjijiemian$shengjijiemian_prefab", dieSpriteName, new Vector3(150, 150, 0), showScale);
                model.UpdateRoleRootPos(modelScale);
            });
        
    }

    public void Hide()
    {
        // The model is cleared before the window closes.
        GameUtils.ClearChildren(m_objModelRoot.transform);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SoldierInfoWindow, null);
    }

    /// <summary>
    /// 得到兵种的图标
    /// </summary>
    /// <returns>The soldier type sprite name.</returns>
    /// <param name="type">Type.</param>
    public string GetSoldierTypeSpriteName(int type)
    {
        // Any value not matched below, including unknown types, falls back to "dunbing".
        SoldierType value = (SoldierType)type;

        if (value == SoldierType.Tank)
        {
            return "daodunbing";
        }
        else if (value == SoldierType.Archer)
        {
            return "gongbing";
        }
        else if (value == SoldierType.Pikeman)
        {
            return "qiangbing";
        }
        else if (value == SoldierType.Cavalryman)
        {
            return "qibing";
        }
        else
        {
            return "dunbing";
        }
    }
    #endregion

    /// <summary>
    /// Wraps one level panel's text fields. UpdateView shows the panel and fills it from the
    /// SoldierConfig for the given level. When no config exists for that level, the panel is still
    /// shown and the texts keep whatever they held before.
    /// </summary>
    class SpecArmyItem
    {
        private GameObject m_objItem;
        private Text m_txtAttack;
        private Text m_txtDefence;
        private Text m_txtHp;
        private Text m_txtName;
        private Text m_txtBearLoad;

        public SpecArmyItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtAttack = GameUtils.GetChild<Text>(m_objItem, "Txt_Attack");
            m_txtDefence = GameUtils.GetChild<Text>(m_objItem, "Txt_Def");
            m_txtHp = GameUtils.GetChild<Text>(m_objItem, "Txt_Hp");
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Txt_Name");
            m_txtBearLoad = GameUtils.GetChild<Text>(m_objItem, "Txt_BearLoad");
        }

        public void UpdateView(RoleData data, int lv)
        {
            m_objItem.SetActive(true);

            SoldierType type = (SoldierType)data.baseConfig.commanderType;
            SoldierConfig config = SoldierModel.Instance.GetConfigByLv(type, lv);

            // Each stat line pairs a localized label with its value, wrapped in a rich-text color
            // tag; the name line adds the localized level.
            if (config != null)
            {
                //攻击力
                m_txtAttack.text = string.Format("{0} <color=#7fb05e>{1}</color>", Lang.get("attack"), config.Attack);
                //防御力
                m_txtDefence.text = string.Format("{0} <color=#7fb05e>{1}</color>", Lang.get("defence"), config.Defence);
                //生命值
                m_txtHp.text = string.Format("{0} <color=#7fb05e>{1}</color>", Lang.get("hp"), config.HP);
                //携带兵力
                m_txtBearLoad.text = string.Format("{0} <color=#7fb05e>{1}</color>", Lang.get("bearLoad"), config.BearLoad);
                //兵种名称及当前等级
                m_txtName.text = string.Format("{0} {1}", GameUtils.SoldierTypeToName((int)type), Lang.get("Common_Level", lv));
            }
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }

    }
}
