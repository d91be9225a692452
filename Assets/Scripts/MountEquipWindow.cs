/*
 * Runs the window for choosing a mount's equipment item: it shows the worn item next to a
 * scrollable list of candidates, and lets the player equip a candidate or take the worn item off.
 * Initialization finds the child widgets and loads two info-panel prefabs, one after the other.
 * After both have loaded, it selects the first entry and calls RefreshView, which fills the
 * panels, the buttons and the list. Put-on and put-off requests go through BagManager. Their
 * callbacks rebuild the mount's properties, show floating attribute changes and the fighting-power
 * tip, and close the window.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using YoukiaUnity.GUI;
using System;
using YoukiaUnity.GUI.AorUI.Core;

public class MountEquipWindow : GuiTreeController
{
    AorButton m_btnClose;
    AorButton m_btnPutOff;
    AorButton m_btnReplace;

    GameObject m_objEquipNow;               //当前装备
    GameObject m_objEquipSelect;          //选中装备
    RectTransform m_rectBg;
    Text m_txtTipNotEquip;              //提示
    Text m_txtReqLevel;

    MyScrollList m_kScrolllist;             //列表控件

    EquipInfoPanel nowEquipPanel;
    EquipInfoPanel showEquipPanel;

    /// <summary>
    /// Scale applied to every list item in RefreshItem.
    /// </summary>
    Vector3 m_nItemScale = new Vector3(0.9f, 0.9f, 1f);
    /// <summary>
    /// The wider background is used when an item is worn, so the current-equipment panel fits. The
    /// narrower size below is used when that panel is hidden.
    /// </summary>
    Vector2 m_nBgSize = new Vector2(1068, 622);
    Vector2 m_nBgSize_2 = new Vector2(733, 622);

    /// <summary>
    /// Snapshot of MountEquipModel.Inst.ShowList, taken in RefreshView. It stays unassigned until
    /// RefreshView first runs.
    /// </summary>
    List<ItemData> nowDataList;
    /// <summary>
    /// Index of the selected candidate in nowDataList. It is set to 0 once both panels have loaded,
    /// and on each click from the clicked item's name.
    /// </summary>
    int m_currentIndex;

    /// <summary>
    /// Set only in the put-on success callback. Close reads it to decide whether to pass the
    /// selected item or null to the close callback.
    /// </summary>
    bool m_bChangeEquip;
    /// <summary>
    /// Fighting value captured before a request, so the callback can compute the change. For
    /// example, 1200 before and 1350 after gives 150 for the tip window.
    /// </summary>
    int m_oldFighting;

    /// <summary>
    /// Returns null for an empty list, otherwise the entry at m_currentIndex. It depends on
    /// nowDataList having been assigned by RefreshView.
    /// </summary>
    ItemData CurrentItem
    {
        get
        {
            if (nowDataList.Count.Equals(0))
            {
                return null;
            }
            else
            {
                return nowDataList[m_currentIndex];
            }
        }
    }

    /// <summary>
    /// Binds widgets and button handlers, sizes the background, then loads the two info panels
    /// asynchronously.
    /// </summary>
    protected override void Initialization()
    {   
        base.Initialization();

        m_rectBg = GameUtils.GetChild(gameObject, "Background", true).GetComponent<RectTransform>();
        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "Background/closeBtn", true);
        m_btnClose.onClick.AddListener(Close);

        m_objEquipNow = GameUtils.GetChild(gameObject, "Panel/CurEquip", true);
        m_objEquipSelect = GameUtils.GetChild(gameObject, "Panel/ReplaceEquip", true);
        m_txtTipNotEquip = GameUtils.GetChild<Text>(gameObject, "Panel/listPanel/Txt_NotEquipTip", true);
        m_txtTipNotEquip.text = Lang.get("Tips_NotAvailabeEquip");
        m_txtReqLevel = GameUtils.GetChild<Text>(m_objEquipSelect, "Txt_ReqLv", true);

        m_btnPutOff = GameUtils.GetChild<AorButton>(m_objEquipNow, "Btn_Putoff", true);
        m_btnReplace = GameUtils.GetChild<AorButton>(m_objEquipSelect, "Btn_replace", true);
        m_btnPutOff.onClick.AddListener(PutMountEquipOff);
        m_btnReplace.onClick.AddListener(PutMountEquipOn);

        m_kScrolllist = GameUtils.GetChild<MyScrollList>(gameObject, "Panel/listPanel/scrollView", true);

        // The background width is chosen once, from whether an item is worn when the window opens.
        // RefreshView does not recompute it.
        bool isEquiped = MountEquipModel.Inst.NowEquipData != null;
        if (isEquiped)
        {
            m_objEquipNow.SetActive(true);
            m_rectBg.sizeDelta = m_nBgSize;
        }
        else
        {
            m_objEquipNow.SetActive(false);
            m_rectBg.sizeDelta = m_nBgSize_2;
        }

        // The second panel is requested only inside the first panel's callback. This guarantees
        // nowEquipPanel and showEquipPanel both exist before RefreshView, which uses both.
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", (_panel) =>
        {
            // The window can be destroyed while a load is pending. Unity's overloaded == makes a
            // destroyed object compare equal to null, so the loaded panel is destroyed instead of
            // being parented to a dead window.
            if (this == null || gameObject == null)
            {
                UnityEngine.Object.Destroy(_panel);
                return;
            }
            _panel.transform.SetParent(m_objEquipNow.transform, false);
            // Sibling index 2 places the panel third among CurEquip's children, fixing its draw
            // order relative to the other widgets there.
            _panel.transform.SetSiblingIndex(2);
            nowEquipPanel = _panel.GetComponent<EquipInfoPanel>();
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", (_panel2) =>
            {
                if (this == null || gameObject == null)
                {
                    UnityEngine.Object.Destroy(_panel2);
                    return;
                }
                _panel2.transform.SetParent(m_objEquipSelect.transform, false);
                _panel2.transform.SetSiblingIndex(2);
                showEquipPanel = _panel2.GetComponent<EquipInfoPanel>();
                m_currentIndex = 0;
                RefreshView();
            }
            );
        }
        );
    }

    /// <summary>
    /// Reports the result to whoever opened the window, then closes it and clears related UI state.
    /// </summary>
    void Close()
    {
        if (MountEquipModel.Inst.CloseCallback != null)
        {
            // The caller receives the selected item only if a put-on succeeded while the window
            // was open. Otherwise it receives null, which means nothing changed.
            if (m_bChangeEquip)
            {
                MountEquipModel.Inst.CloseCallback(CurrentItem as MountEquipData);
            }
            else
            {
                MountEquipModel.Inst.CloseCallback(null);
            }
        }
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MountEquipWindow,null);

        // Clears the new-item marks on every mount-equipment bag item viewed here.
        BagManager.Inst.GetBag(ItemBagType.mount_equipment).ClearAllItemNewTag();
        PopViewManager.Instance.ClearAloneShowFloatText();
    }

    /// <summary>
    /// Validates the selection and the level requirement before sending the equip request.
    /// </summary>
    void PutMountEquipOn()
    {
        if (CurrentItem == null)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_NoSelectEquip"));
            return;
        }
        int reqLevel = CurrentItem.GetBaseData<MountEquipConfig>().limitLevel;

        // An equal level passes: a limit of 30 with a mount at level 30 is allowed.
        if (reqLevel > MountEquipModel.Inst.mountData.Lv)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_PutEquipLimit", reqLevel));
            return;
        }

        m_oldFighting = MountEquipModel.Inst.mountData.CurrentRoleData.Fighting;
        BagManager.Inst.PutMountEquipOn(MountEquipModel.Inst.mountData, CurrentItem.uid, ( () =>
        {
            MountEquipModel.Inst.mountData.OnUpdateProp(MountData.PropModelType.Equipment, true);
            GameAudioManager.Inst.PlaySoundWithConfigID(22);
            m_bChangeEquip = true;
            MountEquipData targetData = CurrentItem as MountEquipData;
            // The model's current item is treated as the one being replaced. When it is null, the
            // first float line uses the first-equip text instead of the replace text.
            MountEquipData oldData = MountEquipModel.Inst.NowEquipData as MountEquipData;
            Main.Inst.GlobalEvent.DispatchEvent(eName.MountEquipUpdate, targetData);

            // Float lines in order: a header line, then enhancement-attribute changes, then
            // base-attribute changes.
            List<FloatAttrInfo> s = new List<FloatAttrInfo>();
            if (oldData != null)
            {
                s.Add(new FloatAttrInfo(Lang.get("HeroEquipWindow_1")));
            }
            else
            {
                s.Add(new FloatAttrInfo(Lang.get("HeroEquipWindow_2")));
            }
            int value = MountEquipModel.Inst.mountData.CurrentRoleData.Fighting - m_oldFighting;

            List<KeyValuePair<string, string>> curAttr = EquipmentModel.Instance.GetMountEquipIntensifyAttr(targetData, targetData.CurrentQuality);
            List<KeyValuePair<string, string>> oldAttr = new List<KeyValuePair<string, string>>();
            if (oldData != null)
            {
                oldAttr = EquipmentModel.Instance.GetMountEquipIntensifyAttr(oldData, oldData.CurrentQuality);
            }
            for (int i = 0; i < curAttr.Count; i++)
            {
                // Attributes are matched by key. A key the old item also has shows the difference.
                // A key only the new item has shows its full value in green.
                int oldIndex = oldAttr.FindIndex(v => v.Key == curAttr[i].Key);
                bool exist = oldIndex >= 0;
                if (exist)
                {
                    string curNew = curAttr[i].Value.Replace("+", "");
                    string prevNew = oldAttr[oldIndex].Value.Replace("+", "");
                    // Example: "+12.5" against "+10" strips the plus signs and gives 2.5, shown as
                    // "+2.5" in green. "8" against "10" gives -2, shown as "-2.0" in red. Zero
                    // shows "+0.0" in green, because only negative values turn red.
                    var num = GameUtils.Str2Float(curNew) - GameUtils.Str2Float(prevNew);
                    var showNum = num < 0 ? num.ToString("f1") : "+" + num.ToString("f1");
                    FloatAttrInfo f = new FloatAttrInfo(GameUtils.GetRoleAttributePicPath(curAttr[i].Key), Lang.get(curAttr[i].Key), ColorTools.HandlerTextAddColor(num < 0 ? Def.RedColor : Def.GreenColor, showNum));
                    s.Add(f);
                }
                else
                {
                    // An unmatched enhancement value is shown as its raw string after " +". The
                    // base-attribute loop below reformats the value to one decimal instead.
                    FloatAttrInfo f = new FloatAttrInfo(GameUtils.GetRoleAttributePicPath(curAttr[i].Key), Lang.get(curAttr[i].Key), ColorTools.HandlerTextAddColor(Def.GreenColor, " +" + curAttr[i].Value));
                    s.Add(f);
                }
            }

            //属性变化
            List <KeyValuePair<string, string>> targetAttr = EquipmentModel.Instance.GetMountEquipOriginAttr(targetData, false, false);
            List<KeyValuePair<string, string>> oldOriginAttr = new List<KeyValuePair<string, string>>();
            if (oldData != null)
            {
                oldOriginAttr = EquipmentModel.Instance.GetMountEquipOriginAttr(oldData, false, false);
            }
            // Same key-matched difference for base attributes. An unmatched value is parsed and
            // shown to one decimal, so "15" becomes " +15.0".
            for (int i = 0; i < targetAttr.Count; i++)
            {
                int oldIndex = oldOriginAttr.FindIndex(v => v.Key == targetAttr[i].Key);
                bool exist = oldIndex >= 0;
                if (exist)
                {
                    string curNew = targetAttr[i].Value.Replace("+", "");
                    string prevNew = oldOriginAttr[oldIndex].Value.Replace("+", "");
                    var num = GameUtils.Str2Float(curNew) - GameUtils.Str2Float(prevNew);
                    var showNum = num < 0 ? num.ToString("f1") : "+" + num.ToString("f1");
                    FloatAttrInfo f = new FloatAttrInfo(GameUtils.GetRoleAttributePicPath(targetAttr[i].Key), Lang.get(targetAttr[i].Key), ColorTools.HandlerTextAddColor(num < 0 ? Def.RedColor : Def.GreenColor, showNum));
                    s.Add(f);
                }
                else
                {
                    FloatAttrInfo f = new FloatAttrInfo(GameUtils.GetRoleAttributePicPath(targetAttr[i].Key), Lang.get(targetAttr[i].Key), ColorTools.HandlerTextAddColor(Def.GreenColor, " +" + GameUtils.Str2Float( targetAttr[i].Value).ToString("f1")));
                    s.Add(f);
                }
            }

            PopViewManager.Instance.ShowFloatView_Alone(s);
            //战力变化
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, value);

            // m_bChangeEquip is already true here, so Close passes the newly equipped item to the
            // close callback.
            Close();
        }
         ));
    }

    /// <summary>
    /// Needs a worn item. RefreshView shows the put-off button only when NowEquipData is non-null,
    /// and hides the whole current-equipment panel otherwise.
    /// </summary>
    void PutMountEquipOff()
    {
        m_oldFighting = MountEquipModel.Inst.mountData.CurrentRoleData.Fighting;
        BagManager.Inst.PutMountEquipOff(MountEquipModel.Inst.mountData, MountEquipModel.Inst.NowEquipData.uid, ( () =>
        {
            MountEquipModel.Inst.mountData.OnUpdateProp(MountData.PropModelType.Equipment, true);
            GameAudioManager.Inst.PlaySoundWithConfigID(22);
            // Unlike put-on, the update event carries no item payload.
            Main.Inst.GlobalEvent.DispatchEvent(eName.MountEquipUpdate);
            // Close runs before the float lines are built. m_bChangeEquip stays false, so the
            // close callback receives null.
            Close();

            //属性变化
            MountEquipData data = MountEquipModel.Inst.NowEquipData as MountEquipData;

            List<FloatAttrInfo> s = new List<FloatAttrInfo>();
            List<KeyValuePair<string, string>> curAttr = EquipmentModel.Instance.GetMountEquipIntensifyAttr(data, data.CurrentQuality);
            int value = MountEquipModel.Inst.mountData.CurrentRoleData.Fighting - m_oldFighting;
            for (int i = 0; i < curAttr.Count; i++)
            {
                // Every removed value is red with a " -" prefix, and any '+' left in the coloured
                // string becomes '-'. A value of "8" shows as " -8.0".
                FloatAttrInfo f = new FloatAttrInfo(GameUtils.GetRoleAttributePicPath(curAttr[i].Key), Lang.get(curAttr[i].Key), ColorTools.HandlerTextAddColor(Def.RedColor, " -" + GameUtils.Str2Float(curAttr[i].Value).ToString("f1")).Replace("+", "-"));
                s.Add(f);
            }
            // Base attributes are listed as losses the same way, each parsed and shown to one
            // decimal.
            List<KeyValuePair<string, string>> targetAttr = EquipmentModel.Instance.GetMountEquipOriginAttr(data, false, false);
            for (int i = 0; i < targetAttr.Count; i++)
            {
                string name = GameUtils.GetRoleAttributePicPath(targetAttr[i].Key);
                string attrName = Lang.get(targetAttr[i].Key);
                string value2 = ColorTools.HandlerTextAddColor(Def.RedColor, " -" + GameUtils.Str2Float(targetAttr[i].Value).ToString("f1")).Replace("+", "-") ;
                FloatAttrInfo f = new FloatAttrInfo(name, attrName, value2);
                s.Add(f);
            }

            PopViewManager.Instance.ShowFloatView_Alone(s);
            //战力变化
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, value);
        })
        );
    }

    /// <summary>
    /// Highlights only the clicked item, skipping empty slots. It then reads the clicked object's
    /// name as the index into nowDataList; int.Parse throws if the name is not numeric.
    /// </summary>
    void OnItemClick(GameObject item)
    {
        for (int i = 0; i < m_kScrolllist.Items.Count; i++)
        {
            if (null == m_kScrolllist.Items[i])
            {
                continue;
            }
            m_kScrolllist.Items[i].GetComponent<ItemPref>().SetSelect(m_kScrolllist.Items[i] == item);
        }
        m_currentIndex = int.Parse(item.name);
            showEquipPanel.RefreshPanel(CurrentItem, null);
        UpdateBtn();
    }

    /// <summary>
    /// Requires both info panels to be loaded, because it refreshes both of them.
    /// </summary>
    public void RefreshView()
    {        
        nowDataList = MountEquipModel.Inst.ShowList ;

        showEquipPanel.RefreshPanel(CurrentItem, null);

        bool isEquiped = MountEquipModel.Inst.NowEquipData != null;

        if (isEquiped)
        {                     
            nowEquipPanel.RefreshPanel(MountEquipModel.Inst.NowEquipData, MountEquipModel.Inst.mountData.CurrentRoleData);
        }

        // The no-equipment tip shows when the list is null or empty.
        if (nowDataList != null && nowDataList.Count > 0)
        {
            m_txtTipNotEquip.gameObject.SetActive(false);
        }
        else
        {
            m_txtTipNotEquip.gameObject.SetActive(true);
        }

        m_btnPutOff.gameObject.SetActive(isEquiped);

        // The button label is "change" when an item is worn and "equip" otherwise.
        string txt = MountEquipModel.Inst.NowEquipData != null ? Lang.get("Common_Change") : Lang.get("Common_PutEquip");
        if (CurrentItem != null)
        {
            var req_level = CurrentItem.GetBaseData<MountEquipConfig>().limitLevel;
            // The button is greyed when the selection needs a higher mount level. With no
            // selection this step is skipped and the previous state stays.
            m_btnReplace.SetGray((CurrentItem == null || (req_level > MountEquipModel.Inst.mountData.Lv)));
        }
        m_btnReplace.transform.Find("Text").GetComponent<Text>().text = txt;
        UpdateBtn();
        // Passes the entry count, RefreshItem as the fill callback for each item, and the item
        // prefab path to the list.
        m_kScrolllist.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/HeroEquipView/HeroEquipItem");

    }
    /// <summary>
    /// 更新选择装备的按钮状态
    /// </summary>
    void UpdateBtn()
    {
        // When the level is too low, the replace button is hidden and the required-level text
        // takes its place. With no selection both are left unchanged.
        if (CurrentItem != null)
        {
            var reqLevel = CurrentItem.GetBaseData<MountEquipConfig>().limitLevel;
            m_btnReplace.SetGray((CurrentItem == null || (reqLevel > MountEquipModel.Inst.mountData.Lv)));
            if (reqLevel > MountEquipModel.Inst.mountData.Lv)
            {
                m_btnReplace.gameObject.SetActive(false);
                m_txtReqLevel.gameObject.SetActive(true);
                m_txtReqLevel.text = Lang.get("HeroView_ReqLv_Red", reqLevel);
            }
            else
            {
                m_btnReplace.gameObject.SetActive(true);
                m_txtReqLevel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills one list item from ShowList at Index: data, scale, click handler and selection
    /// highlight.
    /// </summary>
    public void RefreshItem(Transform Trns, int Index)
    {
        ItemPref pref = Trns.GetComponent<ItemPref>();
        ItemData item = MountEquipModel.Inst.ShowList[Index];
        pref.SetData(item);
        pref.SetScale(m_nItemScale);
        pref.SetClick(OnItemClick);
        pref.SetSelect(Index == m_currentIndex);

        GameObject _objRedPoint = GameUtils.GetChild(Trns.gameObject, "RedPointPref", true);
        // Only the first entry can show the red point. It needs to be wearable at the mount's
        // level and better than the worn item, compared first by limitLevel, then by config
        // quality, then by CurrentQuality. Example: worn limit 20, candidate limit 30, mount level
        // 35 gives a red point. Equal limits and equal quality 3 with CurrentQuality 2 against 1
        // also give one. At mount level 25 the candidate gets no red point at all.
        if (Index == 0)
        {
            MountEquipData newEquip = item as MountEquipData;
            MountEquipConfig newEquipConfig = newEquip.GetBaseData<MountEquipConfig>();
            if (MountEquipModel.Inst.NowEquipData == null)
            {
                // With nothing worn, the red point depends only on whether the mount's level meets
                // the candidate's limit.
                _objRedPoint.SetActive(newEquipConfig.limitLevel <= MountEquipModel.Inst.mountData.Lv);
            }
            else
            {
                MountEquipData oldEquip = MountEquipModel.Inst.NowEquipData as MountEquipData;
                MountEquipConfig oldEquipConfig = MountEquipModel.Inst.NowEquipData.GetBaseData<MountEquipConfig>();
                bool status = false;
                if (newEquipConfig.limitLevel > MountEquipModel.Inst.mountData.Lv)
                {
                    status = false;
                }
                else
                {
                    if (newEquipConfig.limitLevel > oldEquipConfig.limitLevel)
                    {
                        status = true;
                    }
                    else if (newEquipConfig.limitLevel == oldEquipConfig.limitLevel)
                    {
                        if (newEquipConfig.quality > oldEquipConfig.quality)
                        {
                            status = true;
                        }
                        else if (newEquipConfig.quality == oldEquipConfig.quality && newEquip.CurrentQuality > oldEquip.CurrentQuality)
                        {
                            status = true;
                        }
                    }
                }
                _objRedPoint.SetActive(status);
            }
        }
        else
        {
            // Every other index has the red point cleared explicitly.
            _objRedPoint.SetActive(false);
        }
    }
}
