/*
 * Builds two tabs of a resolve screen, one for equipment and one for role cards, where up to five
 * entries can be picked and sent to the server for rewards. Each tab keeps a list of (slot index,
 * data) pairs as its only selection state, and every change ends in a private UpdateData call that
 * redraws the slots, titles, reward preview and confirm button from that list. The flow runs from
 * slot or auto-select choices, through the optional warning dialog, to the network request and the
 * effects shown after it. Its reply parses awards, updates the bag and clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Def;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// 装备分解
/// </summary>
public class ArtificeView_ResolveEquipment 
{
    /// <summary>
    /// Root widget of the equipment tab; every child lookup in this class goes through it by path.
    /// </summary>
    private GameObject m_objWgt;
    private ArtificeViewController m_parent;

    /// <summary>
    /// Reward preview list; RefreshItem reads it by index, so it has to be set before the scroll
    /// list starts refreshing.
    /// </summary>
    private List<ItemData> m_nowDataList;

    /// <summary>
    /// Selected equipment, where Key is the name of the left-side slot child ("0" to "4") and Value
    /// is the item; the list order is not the slot order.
    /// </summary>
    private List<KeyValuePair<int, EquipData>> m_nResolveEquipmentDataList = new List<KeyValuePair<int, EquipData>>();
    // 装备回收最大装备数
    private int m_nResolveMaxCount = 5;
    // 可以回收的品质
    private List<ItemQuality> m_nAutoSelectQuality = new List<ItemQuality>();

    /// <summary>
    /// Starts with green and blue as the qualities for auto-select, and passes them to the
    /// selection window until UpdateData(List) replaces them.
    /// </summary>
    public ArtificeView_ResolveEquipment(GameObject obj, ArtificeViewController parent)
    {
        // The parent controller supplies the input mask shown while a request and its effects are
        // running.
        this.m_objWgt = obj;
        m_parent = parent;
        m_nAutoSelectQuality.Add(ItemQuality.green);
        m_nAutoSelectQuality.Add(ItemQuality.blue);
    }

    /// <summary>
    /// Opening the tab always starts with an empty selection.
    /// </summary>
    public void Show()
    {
        m_objWgt.SetActive(true);
        m_nResolveEquipmentDataList.Clear();
        UpdateData();
    }

    /// <summary>
    /// Called from the selection window's callback; stores the qualities picked there so later
    /// auto-select runs and windows use them.
    /// </summary>
    public void UpdateData(List<ItemQuality> qualityList)
    {
        // The list is refilled in place rather than replaced.
        m_nAutoSelectQuality.Clear();
        m_nAutoSelectQuality.AddRange(qualityList);
        UpdateData();
    }

    /// <summary>
    /// Redraws the whole tab from m_nResolveEquipmentDataList and binds its button handlers again.
    /// </summary>
    private void UpdateData()
    {
        // Finding children is path-based, so renaming any of these UI nodes breaks the lookups
        // with a null reference.
        m_objWgt.SetActive(true);
        //右侧按钮
        Transform right = this.m_objWgt.transform.Find("right");

        //右侧包裹装备滚动列表
        Transform itemPanel = right.Find("ListPanel/ScrollList/Panel");//MyScrollList

        // Title2 is shown once at least one item is selected, Title while nothing is.
        if (m_nResolveEquipmentDataList.Count > 0)
        {
            m_objWgt.transform.Find("left/Back/Bg/Title").gameObject.SetActive(false);
            m_objWgt.transform.Find("left/Back/Bg/Title2").gameObject.SetActive(true);
        }
        else
        {
            m_objWgt.transform.Find("left/Back/Bg/Title").gameObject.SetActive(true);
            m_objWgt.transform.Find("left/Back/Bg/Title2").gameObject.SetActive(false);
        }

        //获得分解资源列表
        List<ItemData> itemList = new List<ItemData>();
        // Each item's Resolve() yields its reward entries, and AddToNeedItemList merges them into
        // itemNeedList, so the preview shows one entry per item id.
        List<NeedItem> itemNeedList = new List<NeedItem>();
        for (int i = 0; i < m_nResolveEquipmentDataList.Count; i++)
        {
            GameUtils.AddToNeedItemList(itemNeedList, m_nResolveEquipmentDataList[i].Value.Resolve());
        }
        // Turns each merged entry into an ItemData only so the shared bag item prefab can draw it.
        for (int i = 0; i < itemNeedList.Count; i++)
        {
            ItemData tmpData = ItemData.GetNewItemData(itemNeedList[i].sid, null, itemNeedList[i].NeedCount);
            itemList.Add(tmpData);
        }

        // An empty selection gives an empty preview list.
        ShowItemListPanel(itemPanel, itemList);

        // init btn
        AorButton btnAuto = right.Find("Btn_Auto").GetComponent<AorButton>();
        AorButton btnSure = right.Find("Btn_Sure").GetComponent<AorButton>();

        // Auto-select replaces the current selection.
        GameUtils.JustAddOneButtonEvent(btnAuto, AutoSelectBtn);

        // The confirm handler reads the list at click time, not at bind time, because the lambda
        // captures the field.
        GameUtils.JustAddOneButtonEvent(btnSure, () =>
        {
            // Builds a comma-separated uid string such as "12,15," and drops the last character to
            // give "12,15".
            CallBack _call = new CallBack(() => {

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < m_nResolveEquipmentDataList.Count; i++)
                {
                    builder.Append(m_nResolveEquipmentDataList[i].Value.uid);
                    builder.Append(",");
                }
                builder.Remove(builder.Length - 1, 1);
                // The mask blocks input until the handler below runs, or until the failure
                // callback hides it.
                m_parent.SetMaskShow(true);
                // On success the reply is parsed as awards, the resolved items leave the bag, and
                // an effect is played on each used slot.
                GameNetBase.getNet<EquipmentNet>().ResolveEquip(builder.ToString(), (ErlArray erlArray) =>
                {
                    List<AwardData> getAwardData = PlayerModel.Inst.ParseAward(erlArray);
                    List<EquipData> removeItemList = new List<EquipData>();
                    for (int i = 0; i < m_nResolveEquipmentDataList.Count; i++)
                    {
                        removeItemList.Add(m_nResolveEquipmentDataList[i].Value);
                    }
                    // The bag is updated right away, while the selection list stays filled so the
                    // effect and cleanup loops below can still find the slots.
                    BagManager.Inst.RemoveItemData(removeItemList);
                    Transform resolveEquipmentItemRoot = m_objWgt.transform.Find("left/Root");
                    for (int i = 0; i < m_nResolveEquipmentDataList.Count; i++)
                    {
                        // Looks up the slot by its Key name; this Find happens before the prefab
                        // is loaded, so the lambda captures the slot Transform, not the index.
                        Transform _child = resolveEquipmentItemRoot.Find(m_nResolveEquipmentDataList[i].Key.ToString());
                        // The pooled effect is named "effect" so the delayed handler can find it
                        // and destroy it early; otherwise a 4-second timer removes it.
                        AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/Zhuangbeifenjie_effect/Zhuangbeifenjie_effect", (GameObject _LoadObject) =>
                        {
                            if(this == null)
                            {
                                GameObject.Destroy(_LoadObject);
                                return;
                            }
                            if (_LoadObject != null)
                            {
                                _LoadObject.name = "effect";
                                _LoadObject.transform.SetParent(_child, false);
                                _LoadObject.transform.localPosition = new Vector3(0, 0, -10);
                                TimerManager.AddTimer(4, () =>
                                {
                                    if (_LoadObject != null)
                                    {
                                        GameObject.Destroy(_LoadObject);
                                    }
                                });
                            }
                        });
                    }

                    // Runs once, after 2.5 seconds or on a mask click, whichever comes first;
                    // clicking removes the timer before calling, so the handler does not run
                    // twice.
                    Action _handle = () =>
                    {
                        m_parent.SetMaskShow(false);
                        // Removes any effect still attached, then shows the success text and award
                        // window, and clears the selection before the redraw.
                        for (int i = 0; i < m_nResolveEquipmentDataList.Count; i++)
                        {
                            Transform _child = resolveEquipmentItemRoot.Find(m_nResolveEquipmentDataList[i].Key.ToString());
                            Transform effTans = _child.Find("effect");
                            if (null != effTans)
                            {
                                GameObject.Destroy(effTans.gameObject);
                            }
                        }
                        PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_9"));//"成功分解了"

                        GetAwardManager.Instance.ShowGetAwardWindow(getAwardData);

                        m_nResolveEquipmentDataList.Clear();
                        UpdateData();
                    };
                    TimerManager.AddTimer(2.5f, _handle, true);
                    m_parent.SetMaskClickEvent(() =>
                    {
                        TimerManager.RemoveTimer(_handle);
                        _handle();
                    });
                }, () =>
                {
                    m_parent.SetMaskShow(false);
                });
            });

            // The warning dialog is shown when any selected item has intersify above 10, for
            // example a +11 item; with none that high, the request is sent right away.
            bool isNeedShow = false;
            for (int i = 0; i < m_nResolveEquipmentDataList.Count; i++)
            {
                if (m_nResolveEquipmentDataList[i].Value.intersify > 10)
                {
                    isNeedShow = true;
                    break;
                }
            }

            if (isNeedShow)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("ArtificeViewController_10"), 
                    Lang.get("Common_Title"), "", 
                    (object[] args) => { _call(); }, null);
            }
            else
            {
                _call();
            }
        });

        // The confirm button is grayed when nothing is selected.
        btnSure.SetGrayWithInteractable(m_nResolveEquipmentDataList.Count.Equals(0));

        // Slots are reset in two passes: the first makes all five empty, the second fills only the
        // slots named by each entry's Key.
        GameObject leftObj = this.m_objWgt.transform.Find("left").gameObject;
        Transform resolveEquipmentItemRoot2 = leftObj.transform.Find("Root");
        // left
        for (int i = 0; i < m_nResolveMaxCount; i++)
        {
            // Copied per iteration so each button's lambda gets its own slot number.
            int _index = i;
            Transform resolveEquipmentItem = resolveEquipmentItemRoot2.Find(i.ToString());//小包
            Transform defaultItem = resolveEquipmentItem.Find("defaultBack");
            defaultItem.gameObject.SetActive(true);
            AorButton btnChoose = defaultItem.Find("btn").GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(btnChoose, () =>
            {
                // The selection window gets the live selection list, the full bag of equipment,
                // this slot index and the current qualities, and returns chosen qualities through
                // callBack.
                CallBack<List<ItemQuality>> callBack = new CallBack<List<ItemQuality>>(qualities =>
                {
                    UpdateData(qualities);
                });
                List<EquipData> dataList = BagManager.Inst.GetAllEquipData();
                // With no equipment in the bag, a message is shown instead of the window.
                if (dataList.Count > 0)
                {
                    ShowWindowManager.Instance.OpenUI(eWindowType.EquipRecycleSelectView, RecycleType.Equip, callBack, m_nResolveEquipmentDataList, dataList, _index, m_nAutoSelectQuality);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotFreeEquip"));
                }
            });

            //已拥有装备
            Transform resolveEquipment = resolveEquipmentItem.Find("root");//大包
            resolveEquipment.gameObject.SetActive(false);
        }

        //大包
        for (int i = 0; i < m_nResolveEquipmentDataList.Count; i++)
        {
            // _index is the position in the list, used by the cancel button; the slot to fill
            // comes from the entry's Key.
            int _index = i;
            //小包
            Transform resolveEquipmentItem = resolveEquipmentItemRoot2.Find(m_nResolveEquipmentDataList[_index].Key.ToString());//小包
            
            Transform defaultItem = resolveEquipmentItem.Find("defaultBack");
            defaultItem.gameObject.SetActive(false);

            //已拥有装备
            Transform resolveEquipment = resolveEquipmentItem.Find("root");//大包
            resolveEquipment.gameObject.SetActive(true);

            EquipData data = m_nResolveEquipmentDataList[_index].Value;
            
            ItemPref itemPref = resolveEquipment.Find("RoleItemNew").GetComponent<ItemPref>();
            itemPref.SetData(data);
            //设置名字
            Text nameText = resolveEquipment.Find("Text").GetComponent<Text>();
            // The name label of equipment slots is cleared rather than filled.
            nameText.text = "";

            
            AorButton cancle = resolveEquipment.Find("cancelBtn").GetComponent<AorButton>();
            // Cancel removes the entry at its list position when clicked and redraws, so the
            // remaining entries keep their Keys and their slots.
            GameUtils.JustAddOneButtonEvent(cancle, () =>
            {
                m_nResolveEquipmentDataList.Remove(m_nResolveEquipmentDataList[_index]);
                UpdateData();
            });
        }

    }

    /// <summary>
    /// Hiding keeps the selection; Show clears it the next time the tab opens.
    /// </summary>
    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// 自动选择装备
    /// </summary>
    private void AutoSelectBtn()
    {
        // Auto-select always starts from an empty selection, so a previous manual choice is
        // dropped.
        m_nResolveEquipmentDataList.Clear();
        List<EquipData> equipDataList = BagManager.Inst.GetAllEquipData();
        List<EquipData> tempList = new List<EquipData>();
        tempList.AddRange(equipDataList);
        // The comparer weights quality twice as much as intersify: for a lower quality with higher
        // intersify the result is -1*2 + 1 = -1, so a still sorts first and intersify only breaks
        // quality ties, lowest first.
        tempList.Sort((a, b) => { return a.baseData.quality.CompareTo(b.baseData.quality) * 2 + a.intersify.CompareTo(b.intersify); });
        // Takes matching items in sorted order until five are chosen; Keys are 0, 1, 2, ... in the
        // order added, so they fill slots from the left.
        for (int i = 0; i < tempList.Count; i++)
        {
            if (m_nResolveEquipmentDataList.Count >= m_nResolveMaxCount)
            {
                break;
            }
            // Sorting uses baseData.quality, while this filter uses baseConfig.quality cast to
            // ItemQuality.
            if (m_nAutoSelectQuality.Contains((ItemQuality)tempList[i].baseConfig.quality))
            {
                int index = m_nResolveEquipmentDataList.Count;
                m_nResolveEquipmentDataList.Add(new KeyValuePair<int, EquipData>(index, tempList[i]));
            }
        }

        // A message is shown when nothing matched, and the view is still redrawn with the empty
        // selection.
        if (m_nResolveEquipmentDataList.Count == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotFreeEquip"));
        }
        UpdateData();
    }

    /// <summary>
    /// The list's parent carries the MyScrollList; it is told the count and calls RefreshItem for
    /// each visible row.
    /// </summary>
    private void ShowItemListPanel(Transform panel, List<ItemData> list)
    {
        m_nowDataList = list;
        MyScrollList scrollList = panel.parent.GetComponent<MyScrollList>();
        scrollList.StartUpdataDragInfo(m_nowDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem");
    }

    /// <summary>
    /// Called by the scroll list for each row with the row's index into m_nowDataList.
    /// </summary>
    private void RefreshItem(Transform t, int index)
    {
        ItemPref itemPref = t.GetComponent<ItemPref>();
        // The icon is cleared before SetData so a reused row doesn't show its old icon.
        itemPref.SetIcon("");
        itemPref.SetData(m_nowDataList[index]);
        t.Find("nameBG").gameObject.SetActive(false);

    }

}

/// <summary>
/// 卡片分解
/// </summary>
public class ArtificeView_ResolveRole
{

    /// <summary>
    /// Root widget of the role tab; unlike the equipment tab, this class looks up its children
    /// once, in the constructor.
    /// </summary>
    private GameObject m_objWgt;
    private ArtificeViewController m_parent;

    private GameObject m_objTitle_1;
    private GameObject m_objTitle_2;

    private MyScrollList m_kMyScrollList;

    private AorButton m_btnAuto;
    private AorButton m_btnSure;

    private AorRawImage m_img;


    /// <summary>
    /// Reward preview list read by RefreshItem, replaced on every redraw.
    /// </summary>
    private List<ItemData> m_nowDataList;

    /// <summary>
    /// Effect parent for each of the five slots, indexed by slot Key.
    /// </summary>
    private Transform[] m_transEffectRoot = new Transform[5];

    // SpecItems
    private List<SpecItem> m_kItemList = new List<SpecItem>();
    // 卡片回收最大角色数
    private int m_nResolveMaxCount = 5;
    // 可以回收的品质
    private List<ItemQuality> m_nAutoSelectQuality = new List<ItemQuality>();

    // 角色回收列表
    private List<KeyValuePair<int, RoleData>> m_nResolveRoleDataList = new List<KeyValuePair<int, RoleData>>();

    /// <summary>
    /// 卡片碎片回收界面
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="parent"></param>
    public ArtificeView_ResolveRole(GameObject obj, ArtificeViewController parent)
    {
        // Caches titles, slots, buttons and the scroll list once; the paths used here must exist
        // or the constructor fails.
        this.m_objWgt = obj;
        m_parent = parent;

        {
            // Loads the left panel's background image once.
            m_img = m_objWgt.transform.Find("left/Back/Bg/img").GetComponent<AorRawImage>();
            m_img.LoadImage("Textures/ArtificeView/resolveRoleBack");
        }

        m_objTitle_1 = GameUtils.GetChild(m_objWgt, "left/Back/Bg/Title");
        m_objTitle_2 = GameUtils.GetChild(m_objWgt, "left/Back/Bg/Title2");

        // left
        for (int i = 0; i < 5; i++)
        {
            // The last argument to GetChild, true, is used only for the EffectRoot lookup.
            m_transEffectRoot[i] = GameUtils.GetChild(m_objWgt, string.Format("left/Root/{0}/EffectRoot", i), true).transform;

            GameObject _item = GameUtils.GetChild(m_objWgt, string.Format("left/Root/{0}", i));
            SpecItem item = new SpecItem(_item, this, i);
            m_kItemList.Add(item);
        }

        m_btnAuto = GameUtils.GetChild<AorButton>(m_objWgt, "right/Btn_Auto");
        m_btnSure = GameUtils.GetChild<AorButton>(m_objWgt, "right/Btn_Sure");
        //自动选择按钮的点击事件
        m_btnAuto.onClick.AddListener(AutoSelectBtn);
        m_btnSure.onClick.AddListener(OnBtnSureClick);

        //分解卡片品质限制
        m_nAutoSelectQuality.Add(ItemQuality.green);
        m_nAutoSelectQuality.Add(ItemQuality.blue);

        m_kMyScrollList = GameUtils.GetChild<MyScrollList>(m_objWgt, "right/ListPanel/ScrollList");
    }

    /// <summary>
    /// Opening the tab always starts with an empty selection.
    /// </summary>
    public void Show()
    {
        m_objWgt.SetActive(true);
        m_nResolveRoleDataList.Clear();
        UpdateData();
    }

    /// <summary>
    /// Used by the selection window callback; replaces the auto-select qualities, then redraws.
    /// </summary>
    public void UpdateData(List<ItemQuality> qualityList)
    {
        m_nAutoSelectQuality.Clear();
        m_nAutoSelectQuality.AddRange(qualityList);
        UpdateData();
    }

    /// <summary>
    /// Redraws titles, reward preview, confirm button and slots from m_nResolveRoleDataList.
    /// </summary>
    private void UpdateData()
    {
        Transform right = m_objWgt.transform.Find("right");

        if (m_nResolveRoleDataList.Count > 0)
        {
            m_objTitle_1.SetActive(false);
            m_objTitle_2.SetActive(true);
        }
        else
        {
            m_objTitle_1.SetActive(true);
            m_objTitle_2.SetActive(false);
        }

        List<ItemData> itemList = new List<ItemData>();
        List<NeedItem> itemNeedList = new List<NeedItem>();
        // Experience of all selected roles is summed, then converted once with ExpToProp; for
        // example, roles holding 300 and 500 exp give one conversion of 800.
        int exp = 0;
        for (int i = 0; i < m_nResolveRoleDataList.Count; i++)
        {
            // The exp value is cast to int before it is added.
            exp += (int)m_nResolveRoleDataList[i].Value.Exp;
            GameUtils.AddToNeedItemList(itemNeedList, m_nResolveRoleDataList[i].Value.Resolve());
        }
        // The converted exp items are merged into the same list as each role's Resolve() entries.
        GameUtils.AddToNeedItemList(itemNeedList, GameUtils.ExpToProp(exp));
        for (int i = 0; i < itemNeedList.Count; i++)
        {
            ItemData tmpData = ItemData.GetNewItemData(itemNeedList[i].sid, null, itemNeedList[i].NeedCount);
            itemList.Add(tmpData);
        }

        ShowItemListPanel(itemList);

        // The confirm button is grayed when nothing is selected.
        m_btnSure.SetGrayWithInteractable(m_nResolveRoleDataList.Count.Equals(0));

        // All five slots are cleared first, then only those named by an entry's Key are filled, so
        // a freed slot falls back to its add button.
        for (int i = 0; i < m_nResolveMaxCount; i++)
        {
            m_kItemList[i].ShowEmpty();
        }
        for (int i = 0; i < m_nResolveRoleDataList.Count; i++)
        {
            m_kItemList[m_nResolveRoleDataList[i].Key].UpdateData(m_nResolveRoleDataList[i]);
        }
    }

    /// <summary>
    /// Sends the selected role uids as a comma-joined string, either right away or after a warning
    /// dialog.
    /// </summary>
    private void OnBtnSureClick()
    {
        CallBack _call = new CallBack(() => {

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < m_nResolveRoleDataList.Count; i++)
            {
                builder.Append(m_nResolveRoleDataList[i].Value.uid);
                builder.Append(",");
            }
            // Drops the trailing comma appended after the last uid.
            builder.Remove(builder.Length - 1, 1);
            m_parent.SetMaskShow(true);
            // On success the effect plays in each selected slot's EffectRoot for 5, and the bag
            // and award update is deferred to _handle.
            GameNetBase.getNet<ArtificeNet>().ResolveCard(builder.ToString(), (ErlArray erlArray) =>
            {
                for (int i = 0; i < m_nResolveRoleDataList.Count; i++)
                {
                    int index = m_nResolveRoleDataList[i].Key;
                    GameUtils.ShowEffect("Effect/Ui_effect/wangjiangxiaye_effect/wujiangxiaye_effect", 5, m_transEffectRoot[index]);
                }

                // Runs once, after one second or on a mask click; the mask click removes the timer
                // first so the handler doesn't run twice.
                Action _handle = () =>
                {

                    m_parent.SetMaskShow(false);
                        
                    for (int i = 0; i < m_nResolveRoleDataList.Count; i++)
                    {
                        int index = m_nResolveRoleDataList[i].Key;
                        // Clears the effects that played in the selected slots.
                        GameUtils.ClearChildren(m_transEffectRoot[index]);
                    }
                        
                    // The reply is read by position: element 0 goes into the equipment bag,
                    // element 1 into the treasure bag, and element 2 is parsed as awards.
                    ErlArray equipErlArray = erlArray.Value[0] as ErlArray;
                    ErlArray itemErlArray = erlArray.Value[1] as ErlArray;
                    BagManager.Inst.AddBagInfo(ItemBagType.equipment, equipErlArray);
                    BagManager.Inst.AddBagInfo(ItemBagType.treasure, itemErlArray);
                    ErlArray awardErlArray = erlArray.Value[2] as ErlArray;
                    List<RoleData> roleDataList = new List<RoleData>();
                    // Each resolved role is disposed before being passed to RemoveItemData.
                    for (int i = 0; i < m_nResolveRoleDataList.Count; i++)
                    {
                        m_nResolveRoleDataList[i].Value.Dispose();
                        roleDataList.Add(m_nResolveRoleDataList[i].Value);
                    }
                    BagManager.Inst.RemoveItemData(roleDataList);
                    List<AwardData> getAwardData = PlayerModel.Inst.ParseAward(awardErlArray);
                    PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_3"));//"成功融合了"
                    GetAwardManager.Instance.ShowGetAwardWindow(getAwardData);
                    // The selection is cleared before the redraw, so all slots go back to empty.
                    m_nResolveRoleDataList.Clear();
                    UpdateData();
                };
                TimerManager.AddTimer(1, _handle, true);
                m_parent.SetMaskClickEvent(() =>
                {
                    TimerManager.RemoveTimer(_handle);
                    _handle.Invoke();
                });

            }, () =>
            {
                m_parent.SetMaskShow(false);
            });
        });

        // A role with Stage above 5 always triggers the warning. A role at Stage 5 or lower
        // triggers it only if purple is not in the auto-select qualities and its Quality is purple
        // or higher.
        bool isNeedShow = false;
        for (int i = 0; i < m_nResolveRoleDataList.Count; i++)
        {
            if (m_nResolveRoleDataList[i].Value.Stage <= 5)
            {
                // With purple among the chosen qualities, low-stage roles never trigger the
                // warning.
                if (m_nAutoSelectQuality.Contains(ItemQuality.purple))
                {
                    continue;
                }
                // Compares against the enum's hash code, which for an int-based enum is its
                // numeric value.
                if (m_nResolveRoleDataList[i].Value.Quality < ItemQuality.purple.GetHashCode())
                {
                    continue;
                }
            }
            isNeedShow = true;
            break;
        }
        if (isNeedShow)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("ArtificeViewController_4"),
                Lang.get("Common_Title"), "",
                (object[] args) => { _call(); }, null);
        }
        else
        {
            _call();
        }

    }

    /// <summary>
    /// Its body is empty, and this class does not bind it to any button.
    /// </summary>
    private void OnBtnCancelClick()
    {

    }

    /// <summary>
    /// Stores the list for RefreshItem and restarts the scroll list with its count.
    /// </summary>
    private void ShowItemListPanel(List<ItemData> list)
    {
        m_nowDataList = list;
        m_kMyScrollList.StartUpdataDragInfo(m_nowDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem");
    }

    /// <summary>
    /// Rows show the item data without a name label, and the icon is cleared first in case the row
    /// is reused.
    /// </summary>
    private void RefreshItem(Transform t, int index)
    {
        ItemPref itemPref = t.GetComponent<ItemPref>();
        itemPref.SetIcon("");
        itemPref.SetData(m_nowDataList[index], false);
        itemPref.ShowName(false, false, null);
    }

    /// <summary>
    /// 自动选择角色
    /// </summary>
    private void AutoSelectBtn()
    {
        // Auto-select uses only roles that are not in a formation, not linked to a building and
        // not assigned in the lord mansion; the rest are removed from roleList as it is scanned.
        List<RoleData> roleList = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
        Dictionary<ItemQuality, List<RoleData>> listRes = new Dictionary<ItemQuality, List<RoleData>>();

        for (int i = 0; i < roleList.Count; i++)
        {
            bool skip = false;

            if (roleList[i].IsInFormation)
            {
                skip = true;
            }

            //过滤武将府或者大厅中显示的卡片（容错处理）
            if (roleList[i].LinkBuildingItemData != null || roleList[i].IsAssignInLordMansion)
            {
                skip = true;
            }

            if (skip)
            {
                // Stepping i back after RemoveAt keeps the next role from being skipped.
                roleList.RemoveAt(i);
                i--;
            }
            else
            {
                // Remaining roles of an allowed quality are grouped by that quality for the picks
                // below.
                if (m_nAutoSelectQuality.Contains((ItemQuality)roleList[i].baseConfig.quality))
                {
                    ItemQuality quality = (ItemQuality)roleList[i].baseConfig.quality;
                    if (!listRes.ContainsKey(quality))
                    {
                        listRes.Add(quality, new List<RoleData>());
                    }
                    listRes[quality].Add(roleList[i]);
                }
            }
        }
        // An empty filtered list means there is nothing to resolve.
        if (roleList.Count.Equals(0))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_1"));//"没有可以分解的卡片"
            return;
        }
        else if (listRes.Count.Equals(0) && roleList.Count < m_nResolveMaxCount)
        {
            string inStr = "";
            for (int i = 0; i < m_nAutoSelectQuality.Count; i++)
            {
                inStr += GameUtils.GetQualityName_2((int)m_nAutoSelectQuality[i]);
                if (i != m_nAutoSelectQuality.Count - 1)
                {
                    inStr += "、";
                }
            }
            // If no allowed quality is present but five or more candidates remain, it does not
            // return here; the picks below then add nothing and the selection ends empty.
            PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_2", inStr));//"不存在" + inStr + "品质的角色，" + "无法一键选择，请选择其他品质的角色"
            return;
        }
        List<RoleData> roleDataList = new List<RoleData>();
        List<RoleData> tempList;
        // Picks fill from green, then blue, then purple, each ordered by level, and the later ones
        // run only while fewer than five roles are picked.
        if (m_nAutoSelectQuality.Contains(ItemQuality.green))
        {
            if (listRes.ContainsKey(ItemQuality.green))
            {
                tempList = listRes[ItemQuality.green].OrderBy(v => { return v.Lv; }).ToList<RoleData>();
                roleDataList.AddRange(GetMinRoleList(tempList, m_nResolveMaxCount));
            }
        }
        if (m_nAutoSelectQuality.Contains(ItemQuality.blue))
        {
            if (listRes.ContainsKey(ItemQuality.blue) && roleDataList.Count < m_nResolveMaxCount)
            {
                tempList = listRes[ItemQuality.blue].OrderBy(v => { return v.Lv; }).ToList<RoleData>();
                roleDataList.AddRange(GetMinRoleList(tempList, m_nResolveMaxCount - roleDataList.Count));
            }
        }
        if (m_nAutoSelectQuality.Contains(ItemQuality.purple))
        {
            if (listRes.ContainsKey(ItemQuality.purple) && roleDataList.Count < m_nResolveMaxCount)
            {
                tempList = listRes[ItemQuality.purple].OrderBy(v => { return v.Lv; }).ToList<RoleData>();

                roleDataList.AddRange(GetMinRoleList(tempList, m_nResolveMaxCount - roleDataList.Count));
            }
        }

        m_nResolveRoleDataList.Clear();
        // Task refresh is turned off around the sort and turned back on afterwards, then the
        // refresh event is sent.
        TaskSystemModel.Inst.IsCanRefresh = false;

        //按品质、战力从低到高
        roleDataList = roleDataList.OrderBy(v => { return v.baseConfig.quality; }).ThenBy(v => { return v.Fighting; }).ToList<RoleData>();
        TaskSystemModel.Inst.IsCanRefresh = true;

        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        // GetMinRoleList can return more than five, so the result is capped here; Keys 0 to 4
        // follow the sorted order.
        int length = roleDataList.Count < m_nResolveMaxCount ? roleDataList.Count : m_nResolveMaxCount;
        for (int i = 0; i < length; i++)
        {
            m_nResolveRoleDataList.Add(new KeyValuePair<int, RoleData>(i, roleDataList[i]));
        }

        UpdateData();
    }

    /// <summary>
    /// 获取低等级卡片(等级相同则取全部)
    /// </summary>
    /// <param name="dataList"></param>
    /// <param name="minNeedNum"></param>
    /// <returns></returns>
    private List<RoleData> GetMinRoleList(List<RoleData> dataList, int minNeedNum)
    {
        // Gives back whole level groups, lowest first, and stops once at least five have been
        // collected, so the result can be more than five.
        List<RoleData> list = new List<RoleData>();
        dataList = dataList.OrderBy(v => { return v.Lv; }).ToList();
        // When there are more than five candidates, levels are taken group by group, and a group
        // is never split.
        if (dataList.Count > m_nResolveMaxCount)
        {
            int tempIndex = 0;
            List<RoleData> tmpList = new List<RoleData>();
            while (dataList.Count > tempIndex && list.Count < m_nResolveMaxCount)
            {
                // Since the list is sorted by level, the FindAll over the remaining part returns
                // the run at tempIndex. For example, levels [1,1,2,2,2,3,4] give 2 roles, then 5,
                // and stop at 5; levels [1,1,1,1,2,2,2] give 4, then 7.
                tmpList = dataList.GetRange(tempIndex, dataList.Count - tempIndex).FindAll(data => { return data.Lv == dataList[tempIndex].Lv; });
                tempIndex += tmpList.Count;
                list.AddRange(tmpList);
            }
        }
        else
        {
            // Five or fewer candidates are returned as they are, sorted by level.
            list.AddRange(dataList);
        }
        return list;
    }

    /// <summary>
    /// Hiding keeps the selection; Show clears it the next time the tab opens.
    /// </summary>
    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// One left-side slot: shows either the add button (defaultBack) or the chosen role with a
    /// cancel button (root).
    /// </summary>
    private class SpecItem
    {
        private GameObject m_objItem;

        private ArtificeView_ResolveRole m_kParent;

        private GameObject m_objDefaultBack;
        private GameObject m_objRoot;
        private ItemPref m_kItemPref;
        private Text m_txtName;
        private AorButton m_btnCancel;
        private AorButton m_btnAdd;

        /// <summary>
        /// The pair last shown in this slot; cancel removes this exact pair from the parent's list.
        /// </summary>
        private KeyValuePair<int, RoleData> m_nData;

        /// <summary>
        /// Slot number 0 to 4, passed to the selection window so it knows which slot is being
        /// filled.
        /// </summary>
        private int m_nIndex;

        public SpecItem(GameObject obj, ArtificeView_ResolveRole parent, int index)
        {
            m_objItem = obj;
            m_kParent = parent;
            m_nIndex = index;

            m_objDefaultBack = GameUtils.GetChild(obj, "defaultBack");
            m_objRoot = GameUtils.GetChild(obj, "root");
            m_kItemPref = GameUtils.GetChild<ItemPref>(m_objRoot, "RoleItemNew");
            m_txtName = GameUtils.GetChild<Text>(m_objRoot, "Text");
            m_btnCancel = GameUtils.GetChild<AorButton>(m_objRoot, "cancelBtn");
            m_btnCancel.onClick.AddListener(OnBtnCancelClick);

            m_btnAdd = GameUtils.GetChild<AorButton>(m_objDefaultBack, "btn");
            m_btnAdd.onClick.AddListener(OnBtnAddClick);
        }

        /// <summary>
        /// Switches the slot to the filled state and shows the role's item view and formatted name.
        /// </summary>
        public void UpdateData(KeyValuePair<int, RoleData> data)
        {
            m_objDefaultBack.SetActive(false);
            m_objRoot.SetActive(true);
            m_nData = data;
            m_kItemPref.SetData(m_nData.Value, false);

            m_txtName.text = GameUtils.CommonRoleNameFormat(m_nData.Value);
            m_txtName.alignment = TextAnchor.MiddleCenter;
        }

        /// <summary>
        /// Switches the slot back to its add button; UpdateData of the parent calls this on every
        /// slot before filling any.
        /// </summary>
        public void ShowEmpty()
        {
            m_objDefaultBack.gameObject.SetActive(true);
            m_objRoot.gameObject.SetActive(false);
        }

        /// <summary>
        /// Warns and stops when the bag has no roles. Otherwise it opens the selection window with
        /// the parent's live list, this slot number and the current qualities.
        /// </summary>
        private void OnBtnAddClick()
        {
            List<RoleData> roleDataList = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
            if (roleDataList.Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_1"));
                return;
            }
            // The window returns its chosen qualities, which replace the parent's and trigger a
            // redraw.
            CallBack<List<ItemQuality>> callBack = new CallBack<List<ItemQuality>>((quality) =>
            {
                if (this != null)
                {
                    m_kParent.UpdateData(quality);
                }
            });

            ShowWindowManager.Instance.OpenUI(eWindowType.HeroRebirthView, 0, callBack, m_kParent.m_nResolveRoleDataList, m_nIndex, m_kParent.m_nAutoSelectQuality);
        }

        /// <summary>
        /// List.Remove on KeyValuePair compares both the Key and the role, so only this slot's
        /// entry is removed and the other slots keep their Keys.
        /// </summary>
        private void OnBtnCancelClick()
        {
            m_kParent.m_nResolveRoleDataList.Remove(m_nData);
            m_kParent.UpdateData();
        }

    }


}
