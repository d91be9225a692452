/*
 * Renders one item cell in the UI (icon, quality frame, name, bottom-right count, stars and
 * optional overlays) for many kinds of game data. OnAwake looks up the child widgets once by fixed
 * names and caches them. SetData then checks the runtime type of the bound object and calls a
 * matching setter, which fills those cached widgets, and can install a click handler that opens
 * the item info panel. The static LoadPref helpers take the prefab for an ItemPrefType from a
 * pool, parent it and attach this component. The public Show* methods toggle single overlays
 * afterwards, and OnUpdate repeats a long-press callback at a rising rate.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;

/// <summary>
/// Most setters rely on the widget fields cached in OnAwake, so SetData must not be called before
/// OnAwake has run. A child missing from the prefab leaves its field null, and the setters skip
/// that widget.
/// </summary>
public class ItemPref : YoukiaUnity.App.MonoSwitch
{
    /// <summary>
    /// Image "BG" under the "qualityBG" child; tech setters hide it, and SetPropNull reloads it
    /// with no arguments.
    /// </summary>
    AorImage qualityBG;
    Transform qualityDi;
    /// <summary>
    /// Raw image child "icon"; SetStrategyConfig, SetIcon and SetViewNull look it up again before
    /// using it.
    /// </summary>
    AorRawImage m_extraIcon;

    /// <summary>
    /// Container of the count label; ShowCount and SetViewNull find it again, so it follows the
    /// current hierarchy.
    /// </summary>
    Transform bottonRightTextBg;
    Text bottonRightText;
    /// <summary>
    /// Passed to the info panel when the cell is clicked; ShowTipCount changes it.
    /// </summary>
    bool m_showCount = true;

    Transform nameBg;
    Text nameText;

    /// <summary>
    /// Tech name objects, filled in by SetTechData and SetTechConfig rather than OnAwake; the
    /// Affair or Military text is chosen from the config type.
    /// </summary>
    private GameObject m_objTechName;
    private Text m_txtTectName_Affair;
    private Text m_txtTechName_Military;

    /// <summary>
    /// Tech background objects, looked up once on the first tech setter call and then reused.
    /// </summary>
    private GameObject m_objTechBg;
    private GameObject m_objTectBg_Affair;
    private GameObject m_objTechBg_Military;

    /// <summary>
    /// Wisdom images, looked up again on every SetWisdomConfig call.
    /// </summary>
    private AorImage m_imgWisdomOutline;
    private AorImage m_imgWisdomBg;
    private Transform m_objNotActive;

    /// <summary>
    /// Object last passed to SetData; SetNull sets it back to null. Binding shop goods replaces it
    /// with the ItemData built from them (see SetShopGoodsConfig).
    /// </summary>
    private object data;

    #region 获取绑定数据
    /// <summary>
    /// Uses an "as" cast, so it returns null for any other bound type. For example, with an
    /// AwardData bound it is null even though the cell shows an item built from the award.
    /// </summary>
    public ItemData CurrentItemData
    {
        get
        {
            return data as ItemData;
        }
    }
    public object CurrentobjectData
    {
        get { return data; }
    }
    #endregion

    /// <summary>
    /// Picks the prefab path in GetItemPath and the reset behaviour in SetNull. Only role, role1,
    /// tech, strategy, internalAffair and treasure have prefabs of their own; every other value
    /// uses the bag item prefab.
    /// </summary>
    public enum ItemPrefType
    {
        prop,       //普通道具
        equip,      //装备
        role,       //武将
        role1,      //武将：完全显示版武将图标

        skill,      //技能
        tech,       //科技
        strategy,   //战法

        shop,       //商店商品
        armament,       //军备
        cityDefence,       //城防
        wisdom,       //文治武功
        building,   //跳转建筑界面

        task,       //任务

        internalAffair,     //内政

        roleExp,        //武将经验

        userIcon,

        office,
        recharge,   //充值
        treasure,   //藏宝阁
    };
    /// <summary>
    /// Child whose active state is the selection state read by IsSelected and written by SetSelect.
    /// </summary>
    Transform select;

    /// <summary>
    /// Listener that receives clicks, long presses and releases; SetClick adds one if the object
    /// has none.
    /// </summary>
    AorUIEventListener eventListener;

    /// <summary>
    /// Set by LoadPref after instantiation; it changes the count format in SetPropItemData and the
    /// reset path in SetNull.
    /// </summary>
    [HideInInspector]
    public ItemPrefType PrefType = ItemPrefType.prop;

    /// <summary>
    /// Fragment marker image, shown only for items whose child type GameUtils.IsDebris accepts.
    /// </summary>
    AorImage debrisObj;
    Transform starObj;
    GameObject showStarObj;
    /// <summary>
    /// Star objects in child order, one per child of the "Star" node, looked up by index names "0",
    /// "1" and so on.
    /// </summary>
    List<GameObject> m_ShowStarList = new List<GameObject>();

    GameObject m_objColorfulName;
    /// <summary>
    /// Holds up to five quality-coloured name texts (Text_1 to Text_5); missing ones are skipped,
    /// so a list index may not match the text's number.
    /// </summary>
    List<Text> m_txtColorfulNameList = new List<Text>();

    GameObject m_objTip_New;

    /// <summary>
    /// Stored by SetData; when false, no info-panel click handler is installed for the new data.
    /// </summary>
    bool needDefaultClick = true;

    /// <summary>
    /// When true, role and mount configs load their icon with a "_Small" suffix, e.g. icon "hero01"
    /// becomes "hero01_Small".
    /// </summary>
    public bool UseSmallIcon;

    /// <summary>
    /// First ItemPrefBase found on this object or its children; most setters pass it a quality and
    /// an icon name.
    /// </summary>
    public ItemPrefBase itembase;

    /// <summary>
    /// Caches every named child widget once. Lookups that find nothing leave their fields null, and
    /// the setters later check for that.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        itembase = transform.GetComponentInChildren<ItemPrefBase>();

        // The quality frame parent is kept separately so ShowBG can hide the whole frame, not just
        // its image.
        qualityDi = transform.Find("qualityBG");
        qualityBG = GameUtils.GetChild<AorImage>(qualityDi, "BG");

        if (null != qualityBG)
        {
            qualityBG.LoadImage();
        }

        m_extraIcon = GameUtils.GetChild<AorRawImage>(transform, "icon");

        // The count text is only looked up when its container exists, so bottonRightText stays
        // null on prefabs without a count area.
        bottonRightTextBg = transform.Find("bottonRightTextBG");

        if (bottonRightTextBg != null)
            bottonRightText = GameUtils.GetChild<Text>(bottonRightTextBg, "Text");

        nameBg = transform.Find("nameBG");
        nameText = GameUtils.GetChild<Text>(nameBg, "Text");

        select = transform.Find("select");

        eventListener = gameObject.GetComponent<AorUIEventListener>();
        m_objNotActive = transform.Find("NoActiveMask");

        debrisObj = GameUtils.GetChild<AorImage>(transform, "debris");

        m_objTip_New = GameUtils.GetChild(gameObject, "Tip_New");

        //武将星级
        starObj = transform.Find("star");
        // Role prefabs have a "star" node. The default frame is hidden, and the real star objects
        // are collected so ShowStar can toggle them by index.
        if (starObj != null)
        {
            //默认星级框
            Transform starFrameObj = starObj.Find("StarFrame");
            if (null != starFrameObj)
            {
                starFrameObj.gameObject.SetActive(false);
            }
            //获取实际星级对象
            showStarObj = GameUtils.GetChild(starObj.gameObject, "Star");
            var gridLayoutGroup = showStarObj.GetComponent<GridLayoutGroup>();
            // The grid layout is switched on so the collected stars are arranged by the layout
            // group.
            gridLayoutGroup.enabled = true;
            // Children are fetched by their index name, so a Star node with four children yields
            // entries for "0" to "3".
            for (int i = 0; i < showStarObj.transform.childCount; i++)
            {
                m_ShowStarList.Add(GameUtils.GetChild(showStarObj, i.ToString(), true));
            }
        }

        m_objColorfulName = GameUtils.GetChild(transform.gameObject, "ColorfulName");
        if (m_objColorfulName != null)
        {
            // Looks for Text_1 to Text_5. Only the ones found are added, so ShowColorfulName stops
            // early when none exist.
            for (int i = 1; i <= 5; i++)
            {
                var textColor = GameUtils.GetChild<Text>(m_objColorfulName, string.Format("Text_{0}", i), true);
                if (textColor != null)
                    m_txtColorfulNameList.Add(textColor);
            }
        }
    }

    /// <summary>
    /// When the cell has no Image or AorImage, a fully transparent Image is added. With Unity's
    /// default raycast target, the whole cell area can then receive clicks for the event listener.
    /// A CanvasGroup is also added through GameUtils.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        var img = transform.GetComponent<Image>();
        var aorImg = transform.GetComponent<AorImage>();
        if (null == img && null == aorImg)
        {
            img = gameObject.AddComponent<Image>();
            img.color = new Color(0, 0, 0, 0);
        }

        GameUtils.AddCanvasGroup(transform);
    }

    /// <summary>
    /// The data and click flag are stored before dispatch because the setters and SetItemShowInfo
    /// read them. Null data resets the cell through SetNull and returns before any click handler is
    /// installed. The type checks run in order and the first match wins, so a type that derives
    /// from a later one must be listed before it. An unknown type only logs a warning but still
    /// reaches the click setup.
    /// </summary>
    public void SetData(object _data, bool _needDefaultClick = true, bool _showRoleDefaultView = false)
    {
        data = _data;
        needDefaultClick = _needDefaultClick;
        if (data == null)
        {
            SetNull();
            return;
        }
        if (data is EquipData)
        {
            SetEquipData(data as EquipData);
        }
        else if (data is EquipConfig)
        {
            SetEquipConfig(data as EquipConfig);
        }
        else if (data is RoleData)
        {
            SetRoleData(data as RoleData);
        }
        else if (data is MountData)
        {
            SetMountData(data as MountData);
        }
        else if (data is MountConfig)
        {
            SetMountConfig(data as MountConfig);
        }
        else if (data is RoleConfig)
        {
            SetRoleConfig(data as RoleConfig);
        }
        else if (data is WeaponConfig)
        {
            SetWeaponConfig(data as WeaponConfig);
        }
        else if (data is RoleWeaponInfo)
        {
            SetWeaponData(data as RoleWeaponInfo);
        }
        else if (data is ItemData)
        {
            SetPropItemData(data as ItemData);
        }
        else if (data is ItemConfig)
        {
            SetPropItemConfig(data as ItemConfig);
        }
        else if (data is TechnologyData)
        {
            SetTechData(data as TechnologyData);
        }
        else if (data is TechnologyConfig)
        {
            SetTechConfig(data as TechnologyConfig);
        }
        else if (data is StrategyData)
        {
            SetStrategyData(data as StrategyData);
        }
        else if (data is StrategyConfig)
        {
            SetStrategyConfig(data as StrategyConfig);
        }
        else if (data is ArmamentData)
        {
            SetArmamentData(data as ArmamentData);
        }
        else if (data is ArmamentConfig)
        {
            // A bare config has no star count, so 0 is passed, and GetQualityBySumStage(0) decides
            // its frame quality.
            SetArmamentConfig(data as ArmamentConfig, 0);
        }
        else if (data is ShopGoodsData)
        {
            SetShopGoodsData(data as ShopGoodsData);
        }
        else if (data is ShopGoodsConfig)
        {
            SetShopGoodsConfig(data as ShopGoodsConfig);
        }
        else if (data is CityDefenceData)
        {
            SetCityDefenceData(data as CityDefenceData);
        }
        else if (data is CityDefenceConfig)
        {
            SetCityDefenceConfig(data as CityDefenceConfig, 0);
        }
        else if (data is AwardData)
        {
            // Awards typed "month_card" or "super_card" are shown as recharge goods with the award
            // amount. Any other award becomes a fresh ItemData built from its sid, uid and num,
            // e.g. sid 1001 and num 5 show item 1001 with count 5.
            var item = data as AwardData;
            if (item.type != null && (item.type.Equals("month_card") || item.type.Equals("super_card")))
            {
                SetRechargeConfig(RechargeModel.Instance.GetData(item.sid.ToString()), item.num);
            }
            else
                SetPropItemData(ItemData.GetNewItemData(item.sid, item.uid, item.num));
        }
        else if (data is WisdomData)
        {
            SetWisdomData(data as WisdomData);
        }
        else if (data is WisdomConfig)
        {
            // Same as the armament case: a bare wisdom config is shown at level 0.
            SetWisdomConfig(data as WisdomConfig, 0);
        }
        else if (data is BuildingItemData)
        {
            SetBuildingData(data as BuildingItemData);
        }
        else if (data is StrategyData)
        {
            SetSkill36Data(data as StrategyData);
        }
        else if (data is InternalAffairsConfig)
        {
            SetInternalConfig(data as InternalAffairsConfig);
        }
        else if (data is UserIconConfig)
        {
            SetUserIconConfig(data as UserIconConfig);
        }
        else if (data is OfficialConfig)
        {
            SetOfficeConfig(data as OfficialConfig);
        }
        else if (data is BuffConfig)
        {
            SetBuffConfig(data as BuffConfig);
        }
        else if (data is SociatyTecData)
        {
            SetSociatyTechData(data as SociatyTecData);
        }
        else if (data is NeedItem)
        {
            SetNeedItemData(data as NeedItem);
        }
        else if (data is Json_Goods)
        {
            SetRechargeConfig(data as Json_Goods);
        }
        else if (data is MapTownTechConfig)
        {
            SetMapTownTechConfig(data as MapTownTechConfig);
        }
        else if (data is MapTileData)
        {
            SetMapTileData(data as MapTileData);
        }
        else if (data is MapBuildingConfig)
        {
            SetMapBuildConfig(data as MapBuildingConfig);
        }
        else
        {
            Log.Warning("未知的item刷新数据");
        }

        // When false, no new handler is installed, and any listener set by an earlier SetData call
        // stays in place.
        if (needDefaultClick == true)
        {
            SetItemShowInfo(_showRoleDefaultView);
        }
    }

    /// <summary>
    /// Turns the bound object into what the info panel accepts. Recharge awards become their goods
    /// entry, other awards become an ItemData looked up by sid alone, and shop goods become the
    /// ItemConfig of their goods id. If that lookup gives null, no click handler is installed. The
    /// handler reads transform.position and m_showCount when it is clicked, not when it is created.
    /// </summary>
    void SetItemShowInfo(bool _showRoleDefaultView)
    {
        object tempdata = data;
        if (data is AwardData)
        {
            var item = data as AwardData;
            if (item.type != null && (item.type.Equals("month_card") || item.type.Equals("super_card")))
            {
                tempdata = RechargeModel.Instance.GetData(item.sid.ToString());
            }
            else
            {
                tempdata = ItemData.GetNewItemData(item.sid);
            }
        }
        else if (tempdata is ShopGoodsData)
        {
            tempdata = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((tempdata as ShopGoodsData).goodsId);
        }
        else if (tempdata is ShopGoodsConfig)
        {
            tempdata = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((tempdata as ShopGoodsConfig).goodsId);
        }

        if (tempdata == null)
            return;
        SetClick((obj) =>
        {
            ItemInfoModel.Inst.OpenPanel(tempdata, transform.position, _showRoleDefaultView, m_showCount);
        });
    }

    /// <summary>
    /// The config setter runs first because it clears the count text; the count is written
    /// afterwards. For example, count 3 shows "×3" on task cells and "3" elsewhere. Count 1 or less
    /// gives empty text and hides the count area.
    /// </summary>
    void SetPropItemData(ItemData _data)
    {
        var baseData = _data.baseData;
        SetPropItemConfig(baseData);
        if (bottonRightTextBg != null)
        {
            bottonRightText.alignment = TextAnchor.MiddleRight;
            if (PrefType == ItemPrefType.task)
            {
                bottonRightText.text = _data.count > 1 ? "×" + _data.count : "";
                bottonRightTextBg.gameObject.SetActive(_data.count > 1);
            }
            else
            {
                bottonRightText.text = _data.count > 1 ? _data.count.ToString() : "";
                bottonRightTextBg.gameObject.SetActive(_data.count > 1);
            }
        }
    }

    /// <summary>
    /// Fills the frame, the name in its quality colour, and the fragment marker, and clears the
    /// count text without changing its visibility.
    /// </summary>
    void SetPropItemConfig(ItemConfig _data)
    {
        if (itembase != null)
        {
            itembase.SetData(_data.quality, _data.icon);
        }

        if (nameText != null)
        {
            nameText.text = _data.name;

            nameText.color = GameUtils.GetColorByQuality(_data.quality);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        if (debrisObj != null)
        {
            string iconpath = "";
            // IsDebris decides from the child type whether the item is a fragment and gives the
            // sprite name to load from the common atlas.
            var isDebris = GameUtils.IsDebris(_data.childType, out iconpath);
            debrisObj.gameObject.SetActive(isDebris);
            if (isDebris == true)
                debrisObj.LoadImage("Ui/Common_New/Common_New_RGB", iconpath);
        }
    }

    /// <summary>
    /// The count area is always shown for equipment. It holds the strengthen level text when
    /// intersify is above 0, and is blank otherwise. The new tag is set after SetEquipConfig has
    /// hidden it.
    /// </summary>
    void SetEquipData(EquipData _data)
    {
        SetEquipConfig(_data.GetBaseData<EquipConfig>());
        if (bottonRightTextBg != null)
        {
            if (null != bottonRightText)
            {
                bottonRightText.alignment = TextAnchor.MiddleCenter;
                bottonRightText.text = _data.intersify > 0 ? Lang.get("Common_Strength_Level", _data.intersify.ToString()) : "";
            }
            bottonRightTextBg.gameObject.SetActive(true);
        }

        if (m_objTip_New != null)
        {
            m_objTip_New.SetActive(_data.IsNew);
        }
    }
    /// <summary>
    /// Shared by owned equipment and bare equipment configs. It hides the new tag and the fragment
    /// marker, which equipment never shows here.
    /// </summary>
    void SetEquipConfig(EquipConfig _conf)
    {
        if (itembase != null)
        {
            itembase.SetData(_conf.quality, _conf.icon);
        }

        if (nameText != null)
        {
            nameText.text = _conf.name;

            nameText.color = GameUtils.GetColorByQuality(_conf.quality);
        }

        if (bottonRightTextBg != null && null != bottonRightText)
        {
            bottonRightText.text = "";
        }

        if (m_objTip_New != null)
        {
            m_objTip_New.SetActive(false);
        }

        if (debrisObj != null)
        {
            debrisObj.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// SetRoleConfig hides the count area, so this method sets the count visibility again at the
    /// end.
    /// </summary>
    void SetRoleData(RoleData _data)
    {
        SetRoleConfig(_data.GetBaseData<RoleConfig>());

        // Star count and maximum come from the role data. For example, star 3 with maximum 5
        // lights the first three star objects.
        ShowStar(true, _data.Star, true, _data.baseConfig.maxStarCount);

        var troops = transform.Find("troops");
        if (troops != null)
        {
            // The troops label joins the formation text with GetChineseNumDesc of the formation
            // index, and shows only while the role is in a formation.
            troops.Find("Text").GetComponent<Text>().text = _data.IsInFormation ? Lang.get("MSGQueue_Formation") + GameUtils.GetChineseNumDesc((int)_data.CurrentFormationIndex) : "";
            troops.gameObject.SetActive(_data.IsInFormation);
        }

        // The "quality" child is the level badge: its background sprite is loaded from the hero
        // window atlas and its text shows the role level.
        var di = transform.Find("quality");
        if (null != di)
        {
            var img = di.GetComponent<AorImage>();
            img.LoadImage("Ui/HeroWindowAtlas/HeroWindowAtlas_RGB", "trumpetBack", (o) =>
            {
            }, "Ui/HeroWindowAtlas/HeroWindowAtlas_mat");
            var text = di.Find("Text").GetComponent<Text>();
            if (text != null)
                text.text = _data.Lv.ToString();
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.alignment = TextAnchor.MiddleRight;
            bottonRightText.text = _data.count > 1 ? _data.count.ToString() : "";
            bottonRightTextBg.gameObject.SetActive(_data.count > 1);
        }
    }

    /// <summary>
    /// Besides the frame and name, it loads the soldier type sprite picked from commanderType. It
    /// ends by hiding the count area, which the data setter may show again.
    /// </summary>
    void SetRoleConfig(RoleConfig _conf)
    {
        if (itembase != null)
        {
            if (UseSmallIcon == true)
            {
                itembase.SetData(_conf.quality, _conf.icon + "_Small");
            }
            else
            {
                itembase.SetData(_conf.quality, _conf.icon);
            }
        }

        if (nameText != null)
        {
            nameText.text = _conf.name;

            nameText.color = GameUtils.GetColorByQuality(_conf.quality);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        var soldierTypeObj = transform.Find("soldierType");
        if (null != soldierTypeObj)
        {
            var soldierType = soldierTypeObj.GetComponent<AorImage>();
            soldierType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(_conf.commanderType));
        }

        if (debrisObj != null)
        {
            debrisObj.gameObject.SetActive(false);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightTextBg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The next few methods toggle optional overlay children found by name, and do nothing on
    /// prefabs without them.
    /// </summary>
    public void ShowFavor(bool flag)
    {
        var di = transform.Find("hgd");
        if (null != di)
        {
            di.gameObject.SetActive(flag);
        }
    }

    public void ShowDebris(bool show)
    {
        if (null != debrisObj)
        {
            debrisObj.gameObject.SetActive(show);
        }
    }

    public void ShowTroops(bool flag)
    {
        var di = transform.Find("troops");
        if (null != di)
        {
            di.gameObject.SetActive(flag);
        }
    }

    public void ShowLevel(bool flag)
    {
        var di = transform.Find("quality");
        if (null != di)
        {
            di.gameObject.SetActive(flag);
        }
    }

    /// <summary>
    /// 显示兵种图片
    /// </summary>
    public void ShowSoldierType(bool show)
    {
        var di = transform.Find("soldierType");
        if (null != di)
        {
            di.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Works like SetRoleData (formation label, level badge and count) but without stars.
    /// </summary>
    void SetMountData(MountData _data)
    {
        SetMountConfig(_data.GetBaseData<MountConfig>());

        var troops = transform.Find("troops");
        if (troops != null)
        {
            troops.Find("Text").GetComponent<Text>().text = _data.IsInFormation ? Lang.get("MSGQueue_Formation") + GameUtils.GetChineseNumDesc((int)_data.CurrentFormationIndex) : "";
            troops.gameObject.SetActive(_data.IsInFormation);
        }

        var di = transform.Find("quality");
        if (null != di)
        {
            var img = di.GetComponent<AorImage>();
            img.LoadImage("Ui/HeroWindowAtlas/HeroWindowAtlas_RGB", "trumpetBack", (o) =>
            {
            }, "Ui/HeroWindowAtlas/HeroWindowAtlas_mat");
            var text = di.Find("Text").GetComponent<Text>();
            if (text != null)
                text.text = _data.Lv.ToString();
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.alignment = TextAnchor.MiddleRight;
            bottonRightText.text = _data.count > 1 ? _data.count.ToString() : "";
            bottonRightTextBg.gameObject.SetActive(_data.count > 1);
        }
    }

    /// <summary>
    /// Same as SetRoleConfig except for the soldier type sprite.
    /// </summary>
    void SetMountConfig(MountConfig _conf)
    {
        if (itembase != null)
        {
            if (UseSmallIcon == true)
            {
                itembase.SetData(_conf.quality, _conf.icon + "_Small");
            }
            else
            {
                itembase.SetData(_conf.quality, _conf.icon);
            }
        }

        if (nameText != null)
        {
            nameText.text = _conf.name;

            nameText.color = GameUtils.GetColorByQuality(_conf.quality);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        if (debrisObj != null)
        {
            debrisObj.gameObject.SetActive(false);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightTextBg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tech cells hide the quality frame and show "Lv/MaxLv" only when a level is held, so 0/5 is
    /// hidden and 2/5 is shown. The generic name text is filled but hidden; instead, config type 2
    /// shows the Affair name and background, and any other type shows the Military ones.
    /// </summary>
    void SetTechData(TechnologyData _data)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(_data.BaseData.icon);
        }

        if (null != qualityBG)
        {
            qualityBG.gameObject.SetActive(false);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = string.Format("{0}/{1}", _data.Lv, _data.MaxLv);
            bottonRightTextBg.gameObject.SetActive(_data.Lv > 0);
        }

        // TechName is looked up again on every call, while the background objects are fetched only
        // the first time.
        m_objTechName = GameUtils.GetChild(gameObject, "TechName");
        if (m_objTechName != null)
        {
            m_objTechName.SetActive(true);
            m_txtTectName_Affair = GameUtils.GetChild<Text>(m_objTechName, "Affair");
            m_txtTechName_Military = GameUtils.GetChild<Text>(m_objTechName, "Military");
        }

        if (m_objTechBg == null)
        {
            m_objTechBg = GameUtils.GetChild(gameObject, "TechBg", true);
            m_objTechBg.SetActive(true);
            m_objTectBg_Affair = GameUtils.GetChild(m_objTechBg, "Affair", true);
            m_objTechBg_Military = GameUtils.GetChild(m_objTechBg, "Military", true);
        }

        // The type-specific names are only set when the generic nameText exists, so a prefab
        // without nameBG keeps its tech names unchanged.
        if (nameText != null)
        {
            nameText.text = _data.BaseData.name;
            nameText.gameObject.SetActive(false);

            if (_data.BaseData.type == 2)
            {
                m_txtTectName_Affair.text = _data.BaseData.name;
                m_txtTectName_Affair.gameObject.SetActive(true);
                m_txtTechName_Military.gameObject.SetActive(false);

                m_objTectBg_Affair.SetActive(true);
                m_objTechBg_Military.SetActive(false);
            }
            else
            {
                m_txtTechName_Military.text = _data.BaseData.name;
                m_txtTechName_Military.gameObject.SetActive(true);
                m_txtTectName_Affair.gameObject.SetActive(false);

                m_objTectBg_Affair.gameObject.SetActive(false);
                m_objTechBg_Military.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Unlike SetTechData, this shows the generic name, hides TechName and clears the count text.
    /// The background is activated on every call, and config type 2 picks the Affair background
    /// over the Military one.
    /// </summary>
    void SetTechConfig(TechnologyConfig conf)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(conf.icon);
        }

        if (null != qualityBG)
        {
            qualityBG.gameObject.SetActive(false);
        }

        m_objTechName = GameUtils.GetChild(gameObject, "TechName");
        if (m_objTechName != null)
        {
            m_objTechName.SetActive(false);
        }

        if (m_objTechBg == null)
        {
            m_objTechBg = GameUtils.GetChild(gameObject, "TechBg", true);
            m_objTectBg_Affair = GameUtils.GetChild(m_objTechBg, "Affair", true);
            m_objTechBg_Military = GameUtils.GetChild(m_objTechBg, "Military", true);
        }
        m_objTechBg.SetActive(true);

        if (nameText != null)
        {
            nameText.text = conf.name;
            nameText.gameObject.SetActive(true);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        if (conf.type == 2)
        {
            m_objTectBg_Affair.gameObject.SetActive(true);
            m_objTechBg_Military.gameObject.SetActive(false);

            m_objTectBg_Affair.SetActive(true);
            m_objTechBg_Military.SetActive(false);
        }
        else
        {
            m_objTectBg_Affair.gameObject.SetActive(false);
            m_objTechBg_Military.gameObject.SetActive(true);

            m_objTectBg_Affair.gameObject.SetActive(false);
            m_objTechBg_Military.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The level text "Lv/MaxLv" is written and shown only for levels above 0. If the count text
    /// was not cached, it is looked up from the container here.
    /// </summary>
    void SetStrategyData(StrategyData _data)
    {
        SetStrategyConfig(_data.BaseData);

        if (bottonRightTextBg != null && _data.Lv > 0)
        {
            bottonRightTextBg.gameObject.SetActive(true);
            if (null == bottonRightText)
                bottonRightText = bottonRightTextBg.transform.Find("Text").GetComponent<Text>();
            bottonRightText.text = string.Format("{0}/{1}", _data.Lv, _data.MaxLv);
        }
    }

    /// <summary>
    /// The icon is looked up again, and after loading it is resized to the texture's native size.
    /// The name is blanked and hidden, and the count text cleared.
    /// </summary>
    void SetStrategyConfig(StrategyConfig conf)
    {
        m_extraIcon = GameUtils.GetChild<AorRawImage>(transform, "icon");
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(conf.icon, (obj) =>
            {
                m_extraIcon.SetNativeSize();
            });
        }

        if (nameText != null)
        {
            nameText.text = "";
        }
        ShowName(false);

        if (bottonRightText != null)
        {
            bottonRightText.text = "";
        }
    }

    /// <summary>
    /// Shows "Lv/MaxLv" for a strategy, with the count area visible only when the level is above 0.
    /// </summary>
    void SetSkill36Data(StrategyData _data)
    {
        SetSkill36Config(_data.BaseData);

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = string.Format("{0}/{1}", _data.Lv, _data.MaxLv);
            bottonRightTextBg.gameObject.SetActive(_data.Lv > 0);
        }
    }

    void SetSkill36Config(StrategyConfig conf)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(conf.icon);
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }
    }

    /// <summary>
    /// The armament star count sets the frame quality.
    /// </summary>
    void SetArmamentData(ArmamentData _data)
    {
        SetArmamentConfig(_data.BaseData, _data.Star);
    }

    /// <summary>
    /// The icon goes to both the extra icon and the frame. The frame quality is
    /// GetQualityBySumStage(star), and the count area is hidden.
    /// </summary>
    private void SetArmamentConfig(ArmamentConfig conf, int star)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(conf.icon);
        }

        if (itembase != null)
        {
            itembase.SetData(GameUtils.GetQualityBySumStage(star), conf.icon);
        }

        if (nameText != null)
        {
            nameText.text = conf.name;
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        ShowCount(false);
    }

    /// <summary>
    /// Passes the city defence star count through so it can set the frame quality.
    /// </summary>
    void SetCityDefenceData(CityDefenceData _data)
    {
        SetCityDefenceConfig(_data.BaseData, _data.Star);
    }

    /// <summary>
    /// The extra icon is used when present; only when it is missing does the frame get the icon and
    /// the star-based quality.
    /// </summary>
    void SetCityDefenceConfig(CityDefenceConfig conf, int star)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(conf.icon);
        }
        else if (itembase != null)
        {
            itembase.SetData(GameUtils.GetQualityBySumStage(star), conf.icon);
        }

        if (nameText != null)
        {
            nameText.text = conf.name;
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        ShowCount(false);
    }

    /// <summary>
    /// Builds an ItemData from the goods id and count, and binds it through SetData again. As a
    /// result, the data field afterwards holds that ItemData, not the shop object. The coloured
    /// name uses the item's quality. When a "price" child exists, it shows the currency item's icon
    /// inline, followed by the first price entry.
    /// </summary>
    void SetShopGoodsConfig(ShopGoodsConfig _data)
    {
        ItemData itemData = ItemData.GetNewItemData(_data.goodsId, count: _data.count);
        SetData(itemData, needDefaultClick);
        ShowColorfulName((ItemQuality)itemData.baseData.quality, itemData.name);
        if (transform.Find("price") != null)
        {
            var price = transform.Find("price").GetComponent<Text>();
            var icon = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)_data.priceType).icon;
            price.text = BriefTextPicHandler.GetPicString(icon) + _data.price[0];
            BriefTextPicHandler.ShowLabel(price);
        }
    }

    /// <summary>
    /// Looks up the goods config by id and shows it, then adds the discount badge and the
    /// configured count.
    /// </summary>
    void SetShopGoodsData(ShopGoodsData _data)
    {
        ShopGoodsConfig conf = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(_data.id);

        SetShopGoodsConfig(conf);

        var promotionObj = transform.Find("rebate").gameObject;
        // The discount badge appears only for a rebate strictly between 0 and 1. For example, 0.8
        // shows 8 followed by the localized suffix, and 0.85 also shows 8 because the cast
        // truncates.
        promotionObj.gameObject.SetActive(_data.Rebate < 1 && _data.Rebate > 0);

        if (_data.Rebate < 1 && _data.Rebate > 0)
        {
            Text _text = promotionObj.transform.Find("Text").GetComponent<Text>();
            _text.text = ((int)(_data.Rebate * 10)) + Lang.get("Shop_zhe");
        }

        // The count text always shows the configured count, but the area is visible only when that
        // count is above 0.
        if (bottonRightTextBg != null)
        {
            SetCount(_data.Config.count.ToString());
            bottonRightTextBg.gameObject.SetActive(_data.Config.count > 0);
        }
    }

    void SetWisdomData(WisdomData _data)
    {
        SetWisdomConfig(_data.BaseData, _data.Lv);
    }

    /// <summary>
    /// The lv argument is not read here. The frame is hidden and the extra icon shown. The
    /// background and outline sprites depend on config type: type 2 uses the "_2" variants, and any
    /// other type uses the defaults.
    /// </summary>
    void SetWisdomConfig(WisdomConfig conf, int lv)
    {
        if (itembase != null)
        {
            itembase.Hide();
        }

        if (null != m_extraIcon)
        {
            m_extraIcon.gameObject.SetActive(true);
            m_extraIcon.LoadImage(conf.icon);
        }

        m_imgWisdomBg = GameUtils.GetChild<AorImage>(gameObject, "WisdomBg", true);
        // Unity's bool conversion on the component is false for a missing or destroyed object, so
        // the sprites load only when the child exists.
        if (m_imgWisdomBg)
        {
            m_imgWisdomBg.gameObject.SetActive(true);

            if (conf.type == 2)
            {
                m_imgWisdomBg.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Wisdom_Bg_2");
            }
            else
            {
                m_imgWisdomBg.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Wisdom_Bg_1");
            }
        }

        m_imgWisdomOutline = GameUtils.GetChild<AorImage>(gameObject, "WisdomOutline", true);
        if (m_imgWisdomOutline)
        {
            m_imgWisdomOutline.gameObject.SetActive(true);

            if (conf.type == 2)
            {
                m_imgWisdomOutline.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Wisdom_Outline_2");
            }
            else
            {
                m_imgWisdomOutline.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Wisdom_Outline");
            }
        }

        ShowCount(false);
    }

    /// <summary>
    /// Hides the frame, shows the config icon and name, and hides the count area.
    /// </summary>
    void SetMapTownTechConfig(MapTownTechConfig conf)
    {
        if (itembase != null)
        {
            itembase.Hide();
        }

        if (null != m_extraIcon)
        {
            m_extraIcon.gameObject.SetActive(true);
            m_extraIcon.LoadImage(conf.icon);
        }

        if (nameText != null)
        {
            nameText.text = conf.name;
        }

        ShowCount(false);
    }

    /// <summary>
    /// The weapon's equip level is used as the quality for both the frame and the name colour. If
    /// the weapon has no config, a warning is logged and the cell keeps whatever it showed before.
    /// </summary>
    private void SetWeaponData(RoleWeaponInfo data)
    {
        var weaponConfig = data.config;
        if (weaponConfig == null)
        {
            Log.Warning("weapon 配置表取不到");
            return;
        }
        if (itembase != null)
        {
            itembase.SetData(data.equip_lv, weaponConfig.icon);
        }

        if (nameText != null)
        {
            nameText.text = weaponConfig.name;

            nameText.color = GameUtils.GetColorByQuality(data.equip_lv);
        }

        if (bottonRightTextBg != null && null != bottonRightText)
        {
            bottonRightText.text = "";
        }

        if (m_objTip_New != null)
        {
            m_objTip_New.SetActive(false);
        }

        if (debrisObj != null)
        {
            debrisObj.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// WeaponModel.KeyConvertBack splits the config id into a soldier type and a level; only the
    /// level is used, as the quality of the frame and name.
    /// </summary>
    private void SetWeaponConfig(WeaponConfig conf)
    {
        SoldierType soldierType;
        int level;
        WeaponModel.Inst.KeyConvertBack((int)conf.id, out soldierType, out level);
        if (itembase != null)
        {
            itembase.SetData(level, conf.icon);
        }

        if (nameText != null)
        {
            nameText.text = conf.name;

            nameText.color = GameUtils.GetColorByQuality(level);
        }

        if (bottonRightTextBg != null && null != bottonRightText)
        {
            bottonRightText.text = "";
        }

        if (m_objTip_New != null)
        {
            m_objTip_New.SetActive(false);
        }

        if (debrisObj != null)
        {
            debrisObj.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the building name from GetName, clears the count text and hides the count area.
    /// </summary>
    void SetBuildingData(BuildingItemData _Data)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage("");
        }

        if (nameText != null)
        {
            nameText.text = _Data.GetName();
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        ShowCount(false);
    }

    /// <summary>
    /// Internal affairs have no quality, so the frame gets quality 0 along with the config icon.
    /// </summary>
    private void SetInternalConfig(InternalAffairsConfig _Data)
    {
        if (itembase != null)
        {
            itembase.SetData(0, _Data.icon);
        }

        if (nameText != null)
        {
            nameText.text = _Data.Name;
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        ShowCount(false);
    }

    /// <summary>
    /// The same icon is given to both the extra icon and the frame at quality 0. The name and count
    /// are hidden.
    /// </summary>
    public void SetUserIconConfig(UserIconConfig config)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(config.icon);
        }

        if (itembase != null)
        {
            itembase.SetData(0, config.icon);
        }

        ShowName(false);

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        ShowCount(false);
    }

    public void SetOfficeConfig(OfficialConfig config)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(config.icon);
        }

        if (itembase != null)
        {
            itembase.SetData(0, config.icon);
        }

        ShowName(false);
        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        ShowCount(false);
    }

    /// <summary>
    /// Buffs keep their configured quality on the frame, but their name and count are hidden.
    /// </summary>
    public void SetBuffConfig(BuffConfig config)
    {
        if (itembase != null)
        {
            itembase.SetData(config.quality, config.icon);
        }

        ShowName(false);
        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }

        ShowCount(false);
    }

    /// <summary>
    /// Desc2 is used as the frame icon and Name as the label. The count text is always num, but it
    /// is shown only when num is above 1. For example, num 1 writes "1" but keeps it hidden, and a
    /// Json_Goods bound directly passes 0.
    /// </summary>
    void SetRechargeConfig(Json_Goods config, int num = 0)
    {
        if (itembase != null)
        {
            itembase.SetData(0, config.Desc2);
        }

        SetName(config.Name, false);
        ShowCount(num > 1);
        SetCount(num.ToString());
        if (debrisObj != null)
            debrisObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// A map tile icon fills both the extra icon and the frame at quality 0, with the name hidden.
    /// </summary>
    void SetMapTileData(MapTileData data)
    {
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(data.Icon);
        }

        if (itembase != null)
        {
            itembase.SetData(0, data.Icon);
        }

        ShowName(false);
    }

    void SetSociatyTechData(SociatyTecData _data)
    {
        SetSociatyTechConfig(_data.config);
    }

    /// <summary>
    /// Shows the needed item with NeedCount as its count, then forces the name and count area
    /// visible. With NeedCount 1, the count area is shown but its text is empty, because
    /// SetPropItemData writes "" for counts of 1 or less.
    /// </summary>
    void SetNeedItemData(NeedItem _NeedItem)
    {
        ItemData _Data = ItemData.GetNewItemData(_NeedItem.sid, null, _NeedItem.NeedCount);
        SetPropItemData(_Data);
        ShowName(true);
        ShowCount(true);
    }

    /// <summary>
    /// Frame at quality 0 with the config icon and name; the count text is cleared.
    /// </summary>
    void SetSociatyTechConfig(SociatySystemTecConfig conf)
    {
        if (itembase != null)
        {
            itembase.SetData(0, conf.icon);
        }

        if (nameText != null)
        {
            nameText.text = conf.name;
        }

        if (bottonRightTextBg != null)
        {
            bottonRightText.text = "";
        }
    }

    /// <summary>
    /// Only the frame is set, using the first icon path, at quality 0.
    /// </summary>
    void SetMapBuildConfig(MapBuildingConfig conf)
    {
        if (itembase != null)
        {
            itembase.SetData(0, conf.iconPath[0]);
        }
    }

    /// <summary>
    /// Prop, equip, role and every value not listed get the full reset. Skill, tech, strategy,
    /// armament, city defence and internal affair cells keep their widgets as they are. In every
    /// case the data field is cleared.
    /// </summary>
    void SetNull()
    {
        switch (PrefType)
        {
            case ItemPrefType.prop:
                SetPropNull();
                break;
            case ItemPrefType.equip:
                SetPropNull();
                break;
            case ItemPrefType.role:
                SetPropNull();
                break;
            case ItemPrefType.skill:
                break;
            case ItemPrefType.tech:
                break;
            case ItemPrefType.strategy:
                break;
            case ItemPrefType.armament:
                break;
            case ItemPrefType.cityDefence:
                break;
            case ItemPrefType.internalAffair:
                break;
            default:
                SetPropNull();
                break;
        }

        data = null;
    }

    /// <summary>
    /// Clears the click handler by nulling the event (SetClick creates a new one later), resets the
    /// frame and icons, hides the fragment marker, empties and hides the name, and hides the count
    /// and stars.
    /// </summary>
    void SetPropNull()
    {
        if (eventListener != null)
        {
            eventListener.onEventClick = null;
        }

        if (null != qualityBG)
        {
            qualityBG.LoadImage();
        }

        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage(null);
        }

        if (itembase != null)
        {
            itembase.SetData(0, null);
        }

        if (debrisObj != null)
        {
            debrisObj.gameObject.SetActive(false);
        }

        ShowName(false, false, "");

        ShowCount(false);

        ShowStar(false);
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    /// <summary>
    /// Checks only the container, then writes the text and alignment without changing visibility.
    /// </summary>
    public void SetCount(string content, TextAnchor anchor = TextAnchor.MiddleRight)
    {
        if (null != bottonRightTextBg)
        {
            bottonRightText.text = content;
            bottonRightText.alignment = anchor;
        }
    }

    public void SetCountColor(Color _cr)
    {
        if (null != bottonRightTextBg)
        {
            bottonRightText.color = _cr;
        }
    }

    /// <summary>
    /// The icon is looked up again first. A null or empty path clears the texture; any other path
    /// is loaded.
    /// </summary>
    public void SetIcon(string path)
    {
        m_extraIcon = GameUtils.GetChild<AorRawImage>(transform, "icon");

        if (string.IsNullOrEmpty(path))
        {
            if (null != m_extraIcon)
            {
                m_extraIcon.texture = null;
            }
        }
        else
        {
            m_extraIcon.LoadImage(path);
        }
    }

    public bool IsSelected()
    {
        return null != select && select.gameObject.activeSelf;
    }

    /// <summary>
    /// The arrow child "img" is only changed when showArrow is true; otherwise it keeps its
    /// previous state.
    /// </summary>
    public void SetSelect(bool isSelect, bool showArrow = false)
    {
        if (null != select)
        {
            select.gameObject.SetActive(isSelect);

            if(showArrow)
            {
                var selectImg = select.Find("img");
                if(null != selectImg)
                {
                    selectImg.gameObject.SetActive(isSelect);
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides the "cancelBtn" child and hands its button and callback to
    /// GameUtils.JustAddOneButtonEvent.
    /// </summary>
    public void ShowCancel(bool show, UnityEngine.Events.UnityAction callBack)
    {
        var go = transform.Find("cancelBtn");
        if (null != go)
        {
            go.gameObject.SetActive(show);
            AorButton button = go.GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(button, callBack);
        }
    }

    public void ShowHasWorn(bool show)
    {
        var go = transform.Find("hasWorn");
        if (null != go)
        {
            go.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Loads a pooled effect prefab and, in the load callback, parents it under "effectRoot" at
    /// local z of -5 with unit scale. Nothing happens when the prefab has no effectRoot.
    /// </summary>
    public void AddEffect(string path)
    {
        var ie = transform.Find("effectRoot");
        if (null != ie)
        {
            AorUIAssetLoader.LoadPrefabFromPool(path, (effect) =>
            {
                if (null == this)
                {
                    if (null != effect)
                    {
                        GameObject.Destroy(effect);
                    }
                }

                if (null == effect)
                {
                    return;
                }
                effect.transform.SetParent(ie);
                effect.transform.localPosition = new Vector3(0, 0, -5);
                effect.transform.localScale = Vector3.one;
            });
        }
    }

    /// <summary>
    /// Removes every child of effectRoot through GameUtils.ClearChildren.
    /// </summary>
    public void ClearEffect()
    {
        var ie = transform.Find("effectRoot");
        if (null != ie)
        {
            GameUtils.ClearChildren(ie);
        }
    }

    public void ShowEffect(bool show)
    {
        var ie = transform.Find("effectRoot");
        if (null != ie)
        {
            ie.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Unlike SetPropItemData, this writes the count even when it is 1, and does not change the
    /// area's visibility.
    /// </summary>
    public void UpdateCount(ItemData _data)
    {
        SetCount(_data.count.ToString(), TextAnchor.MiddleRight);
    }

    public void ShowBG(bool show)
    {
        if (null != qualityDi)
        {
            qualityDi.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// 显示通关一次
    /// </summary>
    public void ShowFirstPass(bool show)
    {
        var tf = transform.Find("firstPass");
        if (null != tf)
        {
            tf.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// 显示通关过
    /// </summary>
    public void ShowFirstKill(bool show)
    {
        var tf = transform.Find("firstKill");
        if (null != tf)
        {
            tf.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// ShowBg turns the background Image component on or off separately from the name's visibility.
    /// A null str leaves the current text unchanged, while "" clears it.
    /// </summary>
    public void ShowName(bool show, bool ShowBg = false, string str = null)
    {
        if (null != nameBg)
        {
            nameBg.gameObject.SetActive(show);
            var bgImg = nameBg.GetComponent<Image>();
            if (bgImg != null)
            {
                bgImg.GetComponent<Image>().enabled = ShowBg;
            }
            if (str != null)
                nameText.text = str;
        }
    }

    /// <summary>
    /// This overload sets the name's font size together with its visibility.
    /// </summary>
    public void ShowName(bool show, int textSize)
    {
        if (null != nameBg)
        {
            nameBg.gameObject.SetActive(show);
            nameText.fontSize = textSize;
        }
    }

    /// <summary>
    /// Changes the colour of the Outline effect on the name text when one is attached.
    /// </summary>
    public void SetNameOutLine(Color color)
    {
        if(null != nameText)
        {
            var shadow = nameText.transform.transform.GetComponent<Outline>();
            if (null != shadow)
            {
                shadow.effectColor = color;
            }
        }
    }

    /// <summary>
    /// Finds the container again on each call, so it also works before OnAwake has cached it.
    /// </summary>
    public void ShowCount(bool show)
    {
        bottonRightTextBg = transform.Find("bottonRightTextBG");
        if (null != bottonRightTextBg)
        {
            bottonRightTextBg.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// The click handler reads this field when it is clicked, so the change also applies to
    /// handlers installed earlier.
    /// </summary>
    public void ShowTipCount(bool show)
    {
        m_showCount = show;
    }

    /// <summary>
    /// Sets the alignment on the first Text under the count container.
    /// </summary>
    public void ShowCountSolution(TextAnchor type)
    {
        Text text = bottonRightTextBg.GetComponentInChildren<Text>();
        text.alignment = type;
    }

    public void ShowGaryMask(bool show)
    {
        GrayManager.SetGaryWithAllChildren(transform, show);
    }

    /// <summary>
    /// Changes only the frame quality through itembase, leaving the icon and name colour as they
    /// are.
    /// </summary>
    public void ShowQuality(int quality)
    {
        if (itembase != null)
        {
            itembase.SetQuality(quality);
        }
    }

    /// <summary>
    /// Looks up "nameBG/Text" by path instead of using the cached nameText.
    /// </summary>
    public void ShowNameColor(Color color)
    {
        Text text = transform.Find("nameBG/Text").GetComponent<Text>();
        text.color = color;
    }

    public void ShowRedPoint(bool show)
    {
        var go = transform.Find("RedPointPref");
        if (null != go)
        {
            go.gameObject.SetActive(show);
        }
    }

    public AorRawImage GetIcon()
    {
        return GameUtils.GetChild<AorRawImage>(transform, "icon", true);
    }

    /// <summary>
    /// Logs an error when maxStar is more than the number of collected stars, and then toggles only
    /// the ones that exist. Star objects with index below star are active. For example, star 2 and
    /// maxStar 5 give 0 and 1 on, and 2 to 4 off. Entries at or beyond maxStar are left unchanged.
    /// </summary>
    public void ShowStar(bool show, int star = 0, bool showStarBg = false, int maxStar = 5)
    {
        if (starObj != null)
        {
            starObj.gameObject.SetActive(show);
            if (m_ShowStarList.Count < maxStar)
            {
                YoukiaCore.Log.Error("武将最大星级过大：" + maxStar);
            }
            for (int i = 0; i < maxStar; i++)
            {
                if (m_ShowStarList.Count > i)
                {
                    m_ShowStarList[i].SetActive(i < star);
                }
            }
        }
    }

    /// <summary>
    /// DOTween's DOValue animates the slider to percent over tweenTime seconds. The slider is set
    /// non-interactable so the player cannot drag it.
    /// </summary>
    public void ShowSlider(float percent, bool show, float tweenTime = 0.0f)
    {
        var slider = transform.Find("Slider");
        if (null != slider)
        {
            slider.gameObject.SetActive(show);
            Slider mSlider = slider.GetComponent<Slider>();
            mSlider.DOValue(percent, tweenTime);
            mSlider.interactable = false;
        }
    }

    /// <summary>
    /// Same as ShowSlider, but for the "WeaponSlider" child.
    /// </summary>
    public void ShowWeaponSlider(float percent, bool show, float tweenTime = 0.0f)
    {
        var slider = transform.Find("WeaponSlider");
        if (null != slider)
        {
            slider.gameObject.SetActive(show);
            Slider mSlider = slider.GetComponent<Slider>();
            mSlider.DOValue(percent, tweenTime);
            mSlider.interactable = false;
        }
    }

    /// <summary>
    /// When nameBG is already cached it is activated; otherwise it is only looked up. In both cases
    /// the Text is fetched again. With changeBestFit, a best-fit label switches to top-centred text
    /// that overflows in both directions, so long names are no longer shrunk.
    /// </summary>
    public void SetName(string name, bool changeBestFit = false)
    {
        if (nameBg) { nameBg.gameObject.SetActive(true); }
        else nameBg = transform.Find("nameBG");
        nameText = nameBg.Find("Text").GetComponent<Text>();
        if (null != nameText)
        {
            nameText.text = name;
            if (nameText.resizeTextForBestFit && changeBestFit)
            {
                nameText.alignment = TextAnchor.UpperCenter;
                nameText.resizeTextForBestFit = false;
                nameText.horizontalOverflow = HorizontalWrapMode.Overflow;
                nameText.verticalOverflow = VerticalWrapMode.Overflow;
            }
        }
    }

    /// <summary>
    /// Appends to the current name text, so repeated calls add the suffix again.
    /// </summary>
    public void AppendName(string content)
    {
        if (null != nameText)
        {
            nameText.text += content;
        }
    }

    public void ShowNewTag(bool isShow)
    {
        if (m_objTip_New != null)
        {
            m_objTip_New.gameObject.SetActive(isShow);
        }
    }

    /// <summary>
    /// 为当前Prefab配置 显示控件节点，并置于空
    /// </summary>
    public void SetViewNull()
    {
        nameBg = transform.Find("nameBG");
        nameText = GameUtils.GetChild<Text>(nameBg, "Text", true);
        nameText.text = "";

        m_extraIcon = GameUtils.GetChild<AorRawImage>(transform, "icon", true);
        if (null != m_extraIcon)
        {
            m_extraIcon.LoadImage("");
        }

        starObj = transform.Find("star");
        if (starObj != null)
        {
            showStarObj = GameUtils.GetChild(starObj.gameObject, "Star", true);
            for (int i = 0; i < showStarObj.transform.childCount; i++)
            {
                m_ShowStarList.Add(GameUtils.GetChild(showStarObj, i.ToString(), true));
            }
        }
        ShowStar(true);

        var troops = transform.Find("Top/troops").GetComponent<Text>();
        if (troops != null)
        {
            troops.text = "";
        }

        var lv = transform.Find("Top/lv").GetComponent<Text>();
        if (lv != null)
        {
            lv.text = "";
        }

        bottonRightTextBg = transform.Find("bottonRightTextBG");

        bottonRightText = GameUtils.GetChild<Text>(bottonRightTextBg, "Text", true);
        
        bottonRightText.text = "";
    }

    /// <summary>
    /// Greys the frame component, the extra icon and the quality image together.
    /// </summary>
    public void SetItemGray(bool bGray)
    {
        itembase.SetItemGray(bGray);

        if(m_extraIcon != null)
            m_extraIcon.SetGray(bGray);

        if (qualityBG != null)
            qualityBG.SetGray(bGray);
    }

    /// <summary>
    /// Shows or hides the "ShadeMask" child.
    /// </summary>
    public void SetItemShadeMask(bool bShadeMask)
    {
        GameObject shadeMask = this.transform.Find("ShadeMask").gameObject;
        if (shadeMask != null)
            shadeMask.SetActive(bShadeMask);
    }

    /// <summary>
    /// Does nothing unless the coloured name texts exist. Gray quality shows the plain name in
    /// gray. Any other quality hides the plain name and activates only the entry at index quality
    /// minus one, e.g. an int value of 3 shows index 2, which is Text_3 when all five texts exist.
    /// </summary>
    public void ShowColorfulName(ItemQuality quality, string name)
    {
        if (m_objColorfulName == null)
        {
            return;
        }

        if (m_txtColorfulNameList.Count == 0)
        {
            return;
        }

        if (quality == ItemQuality.gray)
        {
            if (nameBg != null)
                nameBg.gameObject.SetActive(true);

            m_objColorfulName.SetActive(false);
            nameText.color = Color.gray;
            nameText.text = name;
        }
        else
        {
            if (nameBg != null)
                nameBg.gameObject.SetActive(false);

            m_objColorfulName.SetActive(true);

            for (int i = 0; i < m_txtColorfulNameList.Count; i++)
            {
                var isQualityText = (int)quality - 1 == i;

                m_txtColorfulNameList[i].gameObject.SetActive(isQualityText);

                if (isQualityText == true)
                    m_txtColorfulNameList[i].text = name;
            }
        }
    }

    /// <summary>
    /// Types without a case of their own, such as prop, equip or shop, use the bag item prefab.
    /// </summary>
    public static string GetItemPath(ItemPrefType type)
    {
        var path = "TSUprefabs/Common/Items/BagItem";
        switch (type)
        {
            case ItemPrefType.role:
                path = "TSUprefabs/Common/Items/RoleItem";
                break;
            case ItemPrefType.role1:
                path = "TSUprefabs/Common/Items/RoleItemNew";
                break;
            case ItemPrefType.tech:
                path = "TSUprefabs/Common/TechPref";
                break;
            case ItemPrefType.strategy:
                path = "TSUprefabs/Common/Items/StrategyItem";
                break;
            case ItemPrefType.internalAffair:
                path = "TSUprefabs/Common/InternalAffairPref";
                break;
            case ItemPrefType.treasure:
                path = "TSUprefabs/Common/Items/TreasuryItem";
                break;
        }

        return path;
    }

    /// <summary>
    /// The callback destroys the loaded object when no parent is given. Otherwise it resets local
    /// position and scale under the parent, adds ItemPref if the prefab lacks it, and sets PrefType
    /// before calling action.
    /// </summary>
    public static void LoadPref(System.Action<GameObject> action, Transform parent, ItemPrefType type = ItemPrefType.prop)
    {
        var path = GetItemPath(type);
        AorUIAssetLoader.LoadPrefabFromPool(path, (go) =>
        {
            if (null == parent)
            {
                GameObject.Destroy(go.gameObject);
                return;
            }

            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            ItemPref pf = go.GetComponent<ItemPref>();
            if (null == pf)
                pf = go.AddComponent<ItemPref>();
            pf.PrefType = type;
            action(go);
        });
    }

    /// <summary>
    /// Returns whatever the load callback assigned before LoadPrefabFromPool returned, and null if
    /// the callback had not run by then. Without a parent, the object is left where the pool put
    /// it.
    /// </summary>
    public static ItemPref LoadPref(Transform parent = null, ItemPrefType type = ItemPrefType.prop)
    {
        var path = GetItemPath(type);
        ItemPref returnItemPref = null;
        AorUIAssetLoader.LoadPrefabFromPool(path, (go) =>
        {
            if (null != parent)
            {
                go.transform.SetParent(parent);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }

            ItemPref pf = go.GetComponent<ItemPref>();
            if (null == pf)
                pf = go.AddComponent<ItemPref>();
            pf.PrefType = type;
            returnItemPref = pf;
        });
        return returnItemPref;
    }

    /// <summary>
    /// Gets or adds the event listener and sets its Click flag. Existing listeners are removed, so
    /// each call replaces the previous handler instead of adding another. Every click plays the
    /// simple button sound before the callback runs.
    /// </summary>
    public void SetClick(System.Action<GameObject> callback, bool isclick = true)
    {
        if (null == eventListener)
        {
            eventListener = gameObject.GetComponent<AorUIEventListener>();
        }
        if (null == eventListener)
        {
            eventListener = gameObject.AddComponent<AorUIEventListener>();
        }
        eventListener.Click = isclick;

        if(eventListener.onEventClick == null)
        {
            eventListener.onEventClick = new AorUIEventListener.AorUIEventListenerEvent();
        }
        else
        {
            eventListener.onEventClick.RemoveAllListeners();
        }

        eventListener.onEventClick.AddListener((o, p) =>
        {
            AorUIAssetLoader.SoundPlay("Audio/SimpleButton");
            if (null != callback)
            {
                callback(o);
            }
        });
    }

    #region 长按事件
    /// <summary>
    /// State for the repeating long press: m_time measures how long the press has lasted, m_T
    /// measures the time since the last callback, and m_LongPressDeltaTime is the current interval.
    /// </summary>
    float m_LongPressDeltaTime = 0.1f;
    bool m_isLongPressed = false;
    float m_T = 0.0f;
    float m_time = 0.0f;
    /// <summary>
    /// Only uses an existing listener. A long press starts the repeat and resets the press timer,
    /// and releasing the button stops it. Each call adds both listeners again.
    /// </summary>
    public void SetLongPress(System.Action callback)
    {
        if (null == eventListener)
        {
            eventListener = gameObject.GetComponent<AorUIEventListener>();
        }

        m_longPressCallBack = callback;
        eventListener.LongPress = true;
        eventListener.onEventLongPress.AddListener((o, p) =>
        {
            this.m_isLongPressed = true;
            m_time = 0.0f;
        });

        eventListener.Up = true;
        eventListener.onEventUp.AddListener((o, p) =>
        {
            this.m_isLongPressed = false;
            m_time = 0.0f;
        });
    }

    System.Action m_longPressCallBack;
    /// <summary>
    /// While a long press is held, the callback fires each time m_T reaches the interval for the
    /// current stage of the press: a third of a second in the first second, a sixth in the next,
    /// and a ninth after that. At 60 frames per second this gives about 3, 6 and then 9 calls per
    /// second.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (m_isLongPressed && m_longPressCallBack != null)
        {
            m_time += Time.deltaTime;
            m_T += Time.deltaTime;

            if (m_time >= 0.0f && m_time < 1.0f)
            {
                m_LongPressDeltaTime = 0.333333333f;
            }
            else if (m_time >= 1.0f && m_time < 2.0f)
            {
                m_LongPressDeltaTime = 0.166666667f;
            }
            else if (m_time >= 2.0f)
            {
                m_LongPressDeltaTime = 0.111111111f;
            }

            if (m_T >= m_LongPressDeltaTime)
            {
                m_T = 0.0f;
                m_LongPressDeltaTime -= Time.deltaTime;
                m_longPressCallBack();
            }
        }
    }
    #endregion

    /// <summary>
    /// Equipment data and configs map to equip; everything else maps to prop.
    /// </summary>
    public static ItemPrefType GetPrefTypeWithdata(object o)
    {
        if (o is EquipData || o is EquipConfig)
        {
            return ItemPrefType.equip;
        }
        else
        {
            return ItemPrefType.prop;
        }
    }
}
