/*
 * Shows a popup for the object held in ItemInfoModel. RefreshView turns that object, by its
 * runtime type, into an ItemInfoViewData and copies it into texts found in OnAwake. It then sizes
 * the panel and pins it to the item's world position, with a pivot chosen from the item's viewport
 * quadrant. Data with an icon path switches to a compact icon layout, and a countdown refreshes
 * each second while a linked message queue entry exists. The close button, the hero info button
 * and the global CloseItemInfoView event all close the window.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI;
using YoukiaCore;

/// <summary>
/// Display-ready values for the popup. A caller may pass an instance directly as the shown object,
/// and RefreshView then uses it as is.
/// </summary>
public class ItemInfoViewData
{
    public string name;
    public string count;
    public Color nameColor = Color.white;
    public string desc;
    /// <summary>
    /// queueType and queueSid identify the message queue entry whose remaining time OnTimer appends
    /// after timerTip. They matter only when timerTip is non-null.
    /// </summary>
    public MSGQueueType queueType;
    public long queueSid;
    public string timerTip;
    /// <summary>
    /// A non-null iconPath switches the panel to the icon layout and loads an icon prefab, using
    /// iconQulity as its quality.
    /// </summary>
    public string iconPath;
    public int iconQulity;
}

public class ItemInfoViewController : GuiTreeController
{
    AorButton m_close;
    RectTransform panel;
    Text nameText;
    Text countText;
    Text desc;
    Text timerTip;
    AorButton btnInfo;
    Transform ItemPoint;
    ItemInfoViewData showData;
    RectTransform nameBG;

    public override void OnAwake()
    {
        base.OnAwake();

        // Every child path below must exist in the prefab, because each Find is chained straight
        // into GetComponent.
        m_close = transform.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(() => {
            Close();
        });
        panel = transform.Find("Panel").GetComponent<RectTransform>();
        nameBG = panel.Find("NameBG").GetComponent<RectTransform>();
        nameText = nameBG.Find("Name").GetComponent<Text>();
        countText = panel.Find("Count").GetComponent<Text>();
        desc = panel.Find("Desc").GetComponent<Text>();
        timerTip = panel.Find("timerTip").GetComponent<Text>();
        ItemPoint = panel.Find("ItemPos");
        btnInfo = GameUtils.GetChild<AorButton>(panel, "Btn_Info", true);

        // Lets other code close this window by raising CloseItemInfoView. OnDestroy removes the
        // same handler, so the event does not reach a destroyed window.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CloseItemInfoView,Close);
    }

    protected override void Initialization()
    {
        base.Initialization();
        RefreshView();
    }

    /// <summary>
    /// Takes params so that it can serve both as the button handler and as the global event
    /// handler. Its arguments are ignored.
    /// </summary>
    private void Close(params object[] arms)
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ItemInfoWindow);
    }

    public void RefreshView()
    {
        // Each refresh starts from a fresh ItemInfoViewData. Anything a branch does not set stays
        // null and the name colour stays white, so an unrecognised type shows no text.
        var showObject = ItemInfoModel.Inst.showData;
        showData = new ItemInfoViewData();
        if (showObject is RoleData)
        {
            var item = (showObject as RoleData);
            showData.name = item.name;
            showData.nameColor = GameUtils.GetColorByQuality(item.Quality);
            showData.count = Lang.get("Bag_HasCount",
                BagManager.Inst.GetItemDataCountBySid(item.baseConfig.id));
            showData.desc = item.baseConfig.desc;
        }
        else if (showObject is RoleConfig)
        {
            var item = (showObject as RoleConfig);
            showData.name = item.name;
            showData.nameColor = GameUtils.GetColorByQuality(item.quality);
            showData.count = Lang.get("Bag_HasCount",
                BagManager.Inst.GetItemDataCountBySid(item.id));
            showData.desc = item.desc;
        }
        else if (showObject is WeaponConfig)
        {
            var config = showObject as WeaponConfig;

            SoldierType armsType;
            int qualityId;
            // Only the quality decoded from the weapon id is used, to colour the name. Weapons
            // show no count.
            WeaponModel.Inst.KeyConvertBack((int)config.id, out armsType, out qualityId);

            showData.name = config.name;
            showData.nameColor = GameUtils.GetColorByQuality(qualityId);
            showData.desc = config.desc;
            showData.count = "";
        }
        else if (showObject is RoleWeaponInfo)
        {
            var w = showObject as RoleWeaponInfo;
            WeaponConfig config = w.config;

            SoldierType armsType;
            int qualityId;
            WeaponModel.Inst.KeyConvertBack((int)config.id, out armsType, out qualityId);
            showData.name = config.name;
            showData.nameColor = GameUtils.GetColorByQuality(qualityId);
            showData.desc = config.desc;
            showData.count = "";
        }
        else if (showObject is ItemData)
        {
            var item = (showObject as ItemData);

            showData.name = item.name;
            showData.nameColor = GameUtils.GetColorByQuality(item.baseData.quality);

            var itemType = (ItemType)item.baseData.showType;
            if (itemType == ItemType.武将碎片)
            {
                // The fragment description shows the owned count and the required count. The
                // required count is the first cost entry of the CompoundConfig keyed by the item's
                // roleId. It also shows the target role's name, coloured by quality; that role is
                // looked up by the compound config's id.
                var count = BagManager.Inst.GetItemDataCountBySid(item.baseData.id);
                var configCompound = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(item.baseData.roleId);
                var needCount = configCompound.CostPropArray[0][1];
                var roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(configCompound.id);

                var roleName = ColorTools.HandlerTextAddColorForquality(roleConfig.quality, roleConfig.name);

                showData.desc = Lang.get("Common_HeroPieceDesc", roleName, count, needCount);
                showData.count = "";

                // The info button opens the target role's hero info window and then closes this
                // popup.
                btnInfo.gameObject.SetActive(true);
                btnInfo.onClick.AddListener(()=> {
                    ShowHeroInfo(roleConfig);
                });
            }
            else if (itemType == ItemType.treasure)
            {
                // The treasure description is expanded from lvDescValue at the item's intersify
                // value. Its count is left unset.
                showData.desc = GameUtils.ParseDesByLevel(item.baseData.desc, item.GetBaseData<EquipConfig>().lvDescValue, (item as EquipData).intersify);
            }
            else if (item.redpackActivityUid != 0)
            {
                // Red packet items read their limits from the spring red packet activity. If the
                // activity or its entry is missing, the description stays null.
                var activity = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
                var config = activity != null ? activity.GetBaseDataForUid(item.redpackActivityUid) : null;
                if (config != null)
                {
                    showData.desc = Lang.get("RedPack_Desc_Bag_Title") + "\n";
                    showData.desc += Lang.get("RedPack_Desc_Bag_1", config.maxCount) + "\n";
                    showData.desc += Lang.get("RedPack_Desc_Bag_2", config.count) + "\n";
                }
            }
            else
            {
                showData.desc = item.baseData.desc;
                //刷新计数
                if (GameUtils.IdInEnum<ResType>((int)item.baseData.id) == true)
                {
                    // Ids that fall inside ResType show no owned count. Any other id shows how
                    // many the bag holds.
                    showData.count = "";
                }
                else
                {
                    showData.count = Lang.get("Bag_HasCount",
                        BagManager.Inst.GetItemDataCountBySid(item.baseData.id));
                }
            }
        }
        else if (showObject is ItemConfig)
        {
            var item = (showObject as ItemConfig);

            showData.name = item.name;
            showData.nameColor = GameUtils.GetColorByQuality(item.quality);

            var itemType = (ItemType)item.showType;
            if (itemType == ItemType.武将碎片)
            {
                var count = BagManager.Inst.GetItemDataCountBySid(item.id);
                var configCompound = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(item.roleId);
                var needCount = configCompound.CostPropArray[0][1];
                var roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(configCompound.id);

                var roleName = ColorTools.HandlerTextAddColorForquality(roleConfig.quality, roleConfig.name);

                showData.desc = Lang.get("Common_HeroPieceDesc", roleName, count, needCount);
                showData.count = "";

                btnInfo.gameObject.SetActive(true);
                btnInfo.onClick.AddListener(() => {
                    ShowHeroInfo(roleConfig);
                });
            }
            else if (itemType == ItemType.treasure)
            {
                // A bare config has no owned instance, so level 0 is used to expand the treasure
                // description.
                showData.desc = GameUtils.ParseDesByLevel(item.desc, (item as EquipConfig).lvDescValue, 0);
            }
            else
            {
                showData.desc = item.desc;
                //刷新计数
                if (GameUtils.IdInEnum<ResType>((int)item.id) == true)
                {
                    showData.count = "";
                }
                else
                {
                    showData.count = Lang.get("Bag_HasCount",
                        BagManager.Inst.GetItemDataCountBySid(item.id));
                }
            }
        }
        else if (showObject is OnlineGiftConfig)
        {
            var item = showObject as OnlineGiftConfig;
            showData.name = item.name;
            showData.nameColor = Color.white;
            showData.count = "";
            showData.desc = item.describe;
        }
        else if (showObject is BuffConfig)
        {
            var data = showObject as BuffConfig;
            showData.name = data.name;
            showData.nameColor = GameUtils.GetColorByQuality(data.quality);
            showData.count = "";
            showData.desc = data.describe;
            showData.iconPath = data.icon;
            showData.iconQulity = data.quality;

            // Buffs also set iconPath, so the shared block below switches to the icon layout as
            // well.
            ItemPrefBase.LoadPref(ItemPrefBase.ItemBaseType.prop, ItemPoint, (GameObject obj) =>
            {
                ItemPrefBase p = obj.GetComponent<ItemPrefBase>();
                p.SetData(data.quality, data.icon);
            });

        }
        else if (showObject is Json_Goods)
        {
            var data = showObject as Json_Goods;
            showData.name = data.Name;
            showData.nameColor = GameUtils.GetColorByQuality(0);
            showData.count = "";
            showData.desc = "";
        }
        else if (showObject is ItemInfoViewData)
        {
            // Prepared view data replaces the fresh instance, so all of its fields, including the
            // timer and icon ones, are used unchanged.
            showData = showObject as ItemInfoViewData;


        }


        nameText.text = showData.name;
        nameText.color = showData.nameColor;
        countText.text = showData.count;
        desc.text = showData.desc;
        timerTip.text = showData.timerTip;

        // Icon data gets the fixed compact layout. Otherwise the panel height follows the
        // description text.
        if (showData.iconPath != null)
        {
            SetViewTransForItem();
            ItemPrefBase.LoadPref(ItemPrefBase.ItemBaseType.prop, ItemPoint, (GameObject obj) =>
            {
                ItemPrefBase p = obj.GetComponent<ItemPrefBase>();
                p.SetData(showData.iconQulity, showData.iconPath);
            });
        }
        else
        {
            SetPanelSizeForDesc();
        }

        SetShowPosition();
        OnTimer();
        // The count line is hidden whenever OpenPanel was called with showCount false, whatever
        // text it received.
        countText.gameObject.SetActive(ItemInfoModel.Inst.showCount);
    }

    private void SetPanelSizeForDesc()
    {
        // Width is fixed at 408, and height is the description's preferred height plus 75, never
        // below 163. A 50-unit description gives 163; a 200-unit one gives 275.
        panel.sizeDelta = new Vector2(408, Mathf.Max(163, desc.preferredHeight + 75));
    }

    private void ShowHeroInfo(RoleConfig config)
    {
        CommonModel.Inst.OpenHeroInfoWindow(config);
        Close();
    }

    /// <summary>
    /// Clears the tip first. While a timer prefix and a live queue entry exist, it shows the prefix
    /// plus the entry's remaining time and schedules itself one second later. The chain ends once
    /// the queue entry is gone.
    /// </summary>
    private void OnTimer()
    {
        // Unity's overloaded null check also catches a destroyed Text, so a timer that fires after
        // the window is gone stops here.
        if (timerTip == null)
            return;
        timerTip.text = "";
        if (showData.timerTip == null)
            return;
        var item = MSGQuequeManager.Inst.GetMSGQueue(showData.queueSid, showData.queueType);
        if (item == null)
            return;

        timerTip.text = showData.timerTip + GameUtils.ConvertSecondSTo_h_m_s(item.LeftTime);
        TimerManager.AddTimer(1f,OnTimer);
    }

    private void SetViewTransForItem()
    {
        // Fixed layout for the icon variant: a 410 by 126 panel, with the name, count and
        // description moved beside the icon slot.
        panel.sizeDelta = new Vector2(410f, 126f);
        nameBG.anchoredPosition3D = new Vector3(110, -25f, 0f);
        countText.rectTransform.anchoredPosition3D = new Vector3(-50, -27.5f, 0f);
        desc.rectTransform.sizeDelta = new Vector2(281, 60);
        desc.rectTransform.anchoredPosition3D = new Vector3(-80, -50, 0);
    }

    private void SetShowPosition()
    {
        Vector3 screenPos = Main.Inst.GetManager<AorUIManager>().UICamera.WorldToViewportPoint(ItemInfoModel.Inst.itemPos);
        // Viewport coordinates run from 0 to 1, and the pivot is the panel point pinned to the
        // item. An item at (0.8, 0.3) takes pivot (1, 0), so the panel's bottom-right corner sits
        // on the item and the panel extends left and up. Only an exact 0.5 reaches the axis cases;
        // at the exact centre the pivot stays (0.5, 0).
        if (screenPos.x == 0.5f && screenPos.y == 0.5f)
        {
            panel.pivot = new Vector2(0.5f, 0f);
        }
        if (screenPos.x == 0.5f)
        {
            if (screenPos.y > 0.5f)
            {
                panel.pivot = new Vector2(1f, 0.5f);
            }
            else if (screenPos.y < 0.5f)
            {
                panel.pivot = new Vector2(0, 0.5f);
            }
        }
        else if (screenPos.y == 0.5f)
        {
            if (screenPos.x > 0.5f)
            {
                panel.pivot = new Vector2(0.5f, 1f);
            }
            else if (screenPos.x < 0.5f)
            {
                panel.pivot = new Vector2(0.5f, 0f);
            }
        }
        else if (screenPos.x > 0.5f && screenPos.y > 0.5f)
        {
            panel.pivot = new Vector2(1f, 1f);
        }
        else if (screenPos.x < 0.5f && screenPos.y > 0.5f)
        {
            panel.pivot = new Vector2(0f, 1f);
        }
        else if (screenPos.x < 0.5f && screenPos.y < 0.5f)
        {
            panel.pivot = new Vector2(0f, 0f);
        }
        else if (screenPos.x > 0.5f && screenPos.y < 0.5f)
        {
            panel.pivot = new Vector2(1, 0f);
        }
        panel.position = ItemInfoModel.Inst.itemPos;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CloseItemInfoView, Close);
    }
}
