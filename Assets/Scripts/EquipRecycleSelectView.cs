/*
 * Runs a window where the player picks up to m_nMaxCount equipment or treasure items, either by
 * tapping rows or by a one-press pick limited to the ticked qualities. Initialization reads its
 * inputs by position from the window start arguments, sorts the equipment, wires the buttons, and
 * then RefreshView sorts again by the current order and feeds the scroll list. The scroll list
 * calls RefreshItem for each shown row, which marks the row selected or not. Selection edits go
 * straight into the list object passed as the third start argument, so whoever passed it holds the
 * edited list, while the close callback receives only the ticked qualities. The nested
 * SpecOrderItem rows switch the sort order, which closes the dropdown and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

public class EquipRecycleSelectView : GuiTreeController
{
    private AorWindowBase m_kAorWindow;

    private AorButton m_btnClose;
    private AorButton m_btnOK;
    private AorButton m_btnAutoSelect;
    private GameObject m_objAutoHook;

    private GameObject m_objListPanelForEquip;
    private MyScrollList m_kMyScrollList;
    //备用的几个节点
    private GameObject m_ItemPanelRoot; // 用于刷新的节点
    private Text m_txtTitle;
    private Text m_txtDesc;
    //筛选出售
    private AorButton m_btnAutoSelect_Green;
    private GameObject m_objAutoSelect_Hook_Green;
    private AorButton m_btnAutoSelect_Blue;
    private GameObject m_objAutoSelect_Hook_Blue;
    private AorButton m_btnAutoSelect_Purple;
    private GameObject m_objAutoSelect_Hook_Purple;

    private GameObject m_objOrderSelectBg;//排序按钮的列表背景
    private AorButton m_btnOrderSelect;
    private Text m_txtOrder;
    private GameObject m_objOrderArrow;
    private GameObject m_objOrderTemp;//生成列表的phtp

    /// <summary>
    /// Pool of dropdown rows: InitBtnList creates a row only when the pool is shorter than needed
    /// and otherwise reuses the existing ones.
    /// </summary>
    private List<SpecOrderItem> m_kOrderList = new List<SpecOrderItem>();//排序翻牌列表信息展示

    private GameObject m_objOrderGrid;

    private Text mOwnNum; //已拥有的材料数量

    /// <summary>
    /// Only Equip and Treasure are handled; any other value leaves the title and ticks unset and
    /// makes the quality buttons do nothing.
    /// </summary>
    private RecycleType m_nType;
    /// <summary>
    /// The same list object as the third start argument. Key is a slot number (0..count-1 in pick
    /// order from AutoSelectBtn, or from GetEmptyPositionKey on a tap), and Value is matched with
    /// == when testing whether a row is selected.
    /// </summary>
    private List<KeyValuePair<int, EquipData>> m_nSelectedList;
    private CallBack<List<ItemQuality>> m_callBack; // 回调需要吃掉的ids

    /// <summary>
    /// Slot where GetEmptyPositionKey starts its backward search for a free key.
    /// </summary>
    private int m_currenIndex;//当前位置，用于吃饱后退

    /// <summary>
    /// Starts as the fourth start argument and is sorted in place; ShowRole then swaps in a new
    /// sorted list, so later reorders leave the passed list alone.
    /// </summary>
    private List<EquipData> m_nAllEquipList; // 玩家所有装备
    /// <summary>
    /// Filled by copying the sixth start argument, so ticking qualities here edits this window's
    /// own list, which CloseView hands to the callback.
    /// </summary>
    private List<ItemQuality> m_nSelectQuality = new List<ItemQuality>(); // 当前选择品质
    private OrderType m_nCurretnSortOrder = OrderType.Quality; // 排序方式
    /// <summary>
    /// Cap on selected items and also the slot count that GetEmptyPositionKey wraps around.
    /// </summary>
    private int m_nMaxCount = 5;
    /// <summary>
    /// Flipped on each press of the one-press button and set back to false when that press finds
    /// nothing to pick.
    /// </summary>
    private bool m_bAutoSelect;//是否开启一键选择

    private Text mHasSelectNum; //当前选择的数量

    private bool m_bShowBtnList; // 标记排序列表是否展开

    protected override void Initialization()
    {
        base.Initialization();
        m_ItemPanelRoot = GameUtils.GetChild(gameObject, "ItemPanelRoot");
        m_objListPanelForEquip = GameUtils.GetChild(gameObject, "ListPanelForEquip");
        m_kAorWindow = GetComponent<AorWindowBase>();
        // Start arguments by position: 0 type, 1 callback, 2 selection list, 3 equipment list, 4
        // start slot, 5 qualities. The direct casts throw on a wrong type, while the callback read
        // with as becomes null and is then skipped in CloseView.
        m_nType = (RecycleType)m_kAorWindow.StartArgs[0];
        m_callBack = m_kAorWindow.StartArgs[1] as CallBack<List<ItemQuality>>;

        m_nSelectedList = (List<KeyValuePair<int, EquipData>>)m_kAorWindow.StartArgs[2];
        m_nAllEquipList = (List<EquipData>)m_kAorWindow.StartArgs[3];
        m_nAllEquipList.Sort(delegate (EquipData a, EquipData b)
        {
            // Weighted sum of three comparisons. Example: a has lower quality, equal intersify and
            // a higher sort value, giving -3 - 0 + 1 = -2, so a comes first. ShowRole's stable
            // OrderBy later keeps this order among items with equal keys.
            return (a.baseData.quality).CompareTo(b.baseData.quality) * 3 - (a.intersify).CompareTo(b.intersify) * 2 + (a.baseData.sort).CompareTo(b.baseData.sort);
        });
        m_currenIndex = (int)m_kAorWindow.StartArgs[4];
        m_nSelectQuality.AddRange(m_kAorWindow.StartArgs[5] as List<ItemQuality>);

        mHasSelectNum = transform.Find("buttomRoot/HasSelectNum").GetComponent<Text>();

        m_kMyScrollList = GameUtils.GetChild<MyScrollList>(m_objListPanelForEquip, "ScrollList");

        m_objOrderSelectBg = GameUtils.GetChild(m_ItemPanelRoot, "back");
        m_btnOrderSelect = GameUtils.GetChild<AorButton>(m_ItemPanelRoot, "itemPrefab");
        m_btnOrderSelect.onClick.AddListener(OnBtnOrderChangeClick);
        m_txtOrder = GameUtils.GetChild<Text>(m_ItemPanelRoot, "itemPrefab/Text");
        m_objOrderArrow = GameUtils.GetChild(m_ItemPanelRoot, "itemPrefab/arrow");
        // The same node as m_btnOrderSelect, used as the template that InitBtnList clones for
        // dropdown rows.
        m_objOrderTemp = GameUtils.GetChild(m_ItemPanelRoot, "itemPrefab");//操作用obj
        m_objOrderGrid = GameUtils.GetChild(m_ItemPanelRoot, "Panel");


        m_txtTitle = GameUtils.GetChild<Text>(transform, "title/Tittle/Text");
        m_txtDesc = GameUtils.GetChild<Text>(transform, "buttomRoot/Text");

        //筛选出售
        m_btnAutoSelect_Green = transform.Find("buttomRoot/BtnHook_0").GetComponent<AorButton>();
        m_objAutoSelect_Hook_Green = m_btnAutoSelect_Green.transform.Find("hook").gameObject;
        GameUtils.JustAddOneButtonEvent(m_btnAutoSelect_Green, OnBtnAutoSelectGreenClick);

        m_btnAutoSelect_Blue = transform.Find("buttomRoot/BtnHook_1").GetComponent<AorButton>();
        m_objAutoSelect_Hook_Blue = m_btnAutoSelect_Blue.transform.Find("hook").gameObject;
        GameUtils.JustAddOneButtonEvent(m_btnAutoSelect_Blue, OnBtnAutoSelectBlueClick);

        m_btnAutoSelect_Purple = transform.Find("buttomRoot/BtnHook_2").GetComponent<AorButton>();
        m_objAutoSelect_Hook_Purple = m_btnAutoSelect_Purple.transform.Find("hook").gameObject;
        GameUtils.JustAddOneButtonEvent(m_btnAutoSelect_Purple, OnBtnAutoSelectPurpleClick);

        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        m_btnOK = GameUtils.GetChild<AorButton>(transform, "BtnOK");
        m_btnOK.onClick.AddListener(OnBtnOkClick);

        m_btnAutoSelect = GameUtils.GetChild<AorButton>(gameObject, "BtnAutoSelect");
        m_btnAutoSelect.onClick.AddListener(AutoSelectBtn);

        mOwnNum = GameUtils.GetChild<Text>(gameObject, "OwnNum/Writing");

        // Both branches set the same quality labels and ticks and differ only in the title key.
        if ((int)m_nType == (int)RecycleType.Equip)
        {
            m_txtTitle.text = Lang.get("EquipSelect_Title_1");
            m_btnAutoSelect_Green.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.green);
            m_btnAutoSelect_Blue.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.blue);
            m_btnAutoSelect_Purple.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.purple);
            m_objAutoSelect_Hook_Green.SetActive(m_nSelectQuality.Contains(ItemQuality.green));
            m_objAutoSelect_Hook_Blue.SetActive(m_nSelectQuality.Contains(ItemQuality.blue));
            m_objAutoSelect_Hook_Purple.SetActive(m_nSelectQuality.Contains(ItemQuality.purple));
        }
        else if ((int)m_nType == (int)RecycleType.Treasure)
        {
            m_txtTitle.text = Lang.get("EquipSelect_Title_2");
            m_btnAutoSelect_Green.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.green);
            m_btnAutoSelect_Blue.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.blue);
            m_btnAutoSelect_Purple.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.purple);
            m_objAutoSelect_Hook_Green.SetActive(m_nSelectQuality.Contains(ItemQuality.green));
            m_objAutoSelect_Hook_Blue.SetActive(m_nSelectQuality.Contains(ItemQuality.blue));
            m_objAutoSelect_Hook_Purple.SetActive(m_nSelectQuality.Contains(ItemQuality.purple));
        }
        // Shows selected count over cap, for example "2/5".
        mHasSelectNum.text = m_nSelectedList.Count + "/" + m_nMaxCount;

        // The dropdown starts closed, OK is grayed while nothing is selected, and RefreshView does
        // the sort and fills the list.
        InitBtnList();
        SetSureBtnState();
        RefreshView();
    }

    /// <summary>
    /// 初始化排序列表
    /// </summary>
    private void InitBtnList()
    {
        // The open state shows the background, the grid and a rows entry for each sort order
        // except the current one.
        if (m_bShowBtnList)
        {
            m_objOrderSelectBg.SetActive(true);
            // A negative Y scale flips the arrow to show the dropdown is open; the closed branch
            // resets it to one.
            m_objOrderArrow.transform.localScale = new Vector3(1, -1);
            m_objOrderGrid.SetActive(true);

            int index = 0;
            // Walks order values 0 and 1 and skips the current one, so index counts the rows
            // actually filled.
            for (int i = 0; i < 2; i++)
            {
                if (i != (int)m_nCurretnSortOrder)
                {
                    if (m_kOrderList.Count <= index)
                    {
                        GameObject go = GameUtils.addChild(m_objOrderTemp, m_objOrderGrid.transform);
                        SpecOrderItem item = new SpecOrderItem(go, this);
                        m_kOrderList.Add(item);
                    }
                    m_kOrderList[index].UpdateData((OrderType)i);
                    index++;
                }
            }
        }
        else
        {
            m_objOrderSelectBg.SetActive(false);
            m_objOrderGrid.SetActive(false);
            m_objOrderArrow.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// 一键选择
    /// </summary>
    private void AutoSelectBtn()
    {
        // Each press starts from an empty selection, so turning the pick off also drops every
        // hand-picked item.
        m_bAutoSelect = !m_bAutoSelect;
        m_nSelectedList.Clear();
        if (m_bAutoSelect)
        {
            // Walks a copy in the current display order, so the pick takes the first matching
            // items as shown.
            List<EquipData> all = new List<EquipData>();
            all.AddRange(m_nAllEquipList);

            for (int i = 0; i < all.Count; i++)
            {
                if (m_nSelectedList.Count >= m_nMaxCount)
                {
                    break;
                }
                // Keys are given as 0, 1, 2… in pick order. For example, with cap 5 and 8 matches,
                // the loop stops after the fifth, whose key is 4.
                if (m_nSelectQuality.Contains((ItemQuality)all[i].baseData.quality))
                {
                    int key = m_nSelectedList.Count;
                    m_nSelectedList.Add(new KeyValuePair<int, EquipData>(key, all[i]));
                }
            }
            // Nothing matched, so the toggle is undone and a tip lists the ticked quality names
            // joined by "、".
            if (m_nSelectedList.Count == 0)
            {
                m_bAutoSelect = false;
                string qualityName = "";
                for (int i = 0; i < m_nSelectQuality.Count; i++)
                {
                    qualityName += GameUtils.GetQualityName_2((int)m_nSelectQuality[i]);
                    if (i != m_nSelectQuality.Count - 1)
                    {
                        qualityName += "、";
                    }
                }
                PopViewManager.Instance.ShowFloatView(Lang.get("EquipSelect_Tip_1", qualityName));
                m_kMyScrollList.RefreshAllShowItem();
                mHasSelectNum.text = m_nSelectedList.Count + "/" + m_nMaxCount;
                SetSureBtnState();
                return;
            }
            m_kMyScrollList.RefreshAllShowItem();
            // Scrolls only for lists longer than 9 items, keyed on where the last picked item sits
            // in the full list.
            if (m_nAllEquipList.Count > 9 && m_nSelectedList.Count > 0)
            {
                int key = 0;
                EquipData data = m_nSelectedList[m_nSelectedList.Count - 1].Value;
                for (int i = 0; i < m_nAllEquipList.Count; i++)
                {
                    if (m_nAllEquipList[i].uid.Equals(data.uid))
                    {
                        key = i;
                        break;
                    }
                }
                // Compared with half the selected count. With 5 picked (5/2 = 2) and the last at
                // index 12, the else branch scrolls with offset -2. If the index equals 2, there
                // is no scroll.
                if (key < m_nSelectedList.Count / 2)
                {
                    m_kMyScrollList.ResetItemListShow(key, 0, 0);   //复原list的位置
                }
                else if (key > m_nSelectedList.Count / 2)
                {
                    m_kMyScrollList.ResetItemListShow(key, -2, 0);
                }
            }
        }
        else
        {
            m_kMyScrollList.RefreshAllShowItem();
        }
        mHasSelectNum.text = m_nSelectedList.Count + "/" + m_nMaxCount;
        SetSureBtnState();
    }

    public void RefreshView()
    {
        ShowRole(m_nCurretnSortOrder);
        m_txtOrder.text = GetOrderTypeName(m_nCurretnSortOrder);
    }

    private void ShowRole(OrderType order)
    {
        if (order == OrderType.Quality)
        {
            // OrderBy is stable and returns a new list, so equal qualities keep their earlier
            // relative order.
            m_nAllEquipList = m_nAllEquipList.OrderBy(data => data.baseData.quality).ToList();
        }
        else
        {
            //按强化升序排列
            m_nAllEquipList = m_nAllEquipList.OrderBy(data => data.intersify).ToList();
        }
        mOwnNum.text = Lang.get("Common_HasHad1", m_nAllEquipList.Count);
        // Restarts the scroll list with the new item count. It then calls RefreshItem for each row
        // it shows, using the given prefab path.
        m_kMyScrollList.StartUpdataDragInfo(m_nAllEquipList.Count, RefreshItem, "TSUprefabs/Common/EquipRecycleItem");
    }

    private void OnBtnAutoSelectGreenClick()
    {
        if ((int)m_nType == (int)RecycleType.Equip)
        {
            if (m_nSelectQuality.Contains(ItemQuality.green))
            {
                // Unticking is refused when this is the only ticked quality, so a list holding one
                // quality never becomes empty here.
                if (m_nSelectQuality.Count > 1)
                {
                    m_nSelectQuality.Remove(ItemQuality.green);
                    m_objAutoSelect_Hook_Green.SetActive(false);
                }
            }
            else
            {
                m_nSelectQuality.Add(ItemQuality.green);
                m_objAutoSelect_Hook_Green.SetActive(true);
            }

            // Grays the one-press button only when no quality is ticked.
            if (m_nSelectQuality.Count == 0)
            {
                m_btnAutoSelect.SetGrayWithInteractable(true);
            }
            else
            {
                m_btnAutoSelect.SetGrayWithInteractable(false);
            }
        }
        else if ((int)m_nType == (int)RecycleType.Treasure)
        {
            if (m_nSelectQuality.Contains(ItemQuality.green))
            {
                if (m_nSelectQuality.Count > 1)
                {
                    m_nSelectQuality.Remove(ItemQuality.green);
                    m_objAutoSelect_Hook_Green.SetActive(false);
                }
            }
            else
            {
                m_nSelectQuality.Add(ItemQuality.green);
                m_objAutoSelect_Hook_Green.SetActive(true);
            }

            if (m_nSelectQuality.Count == 0)
            {
                m_btnAutoSelect.SetGrayWithInteractable(true);
            }
            else
            {
                m_btnAutoSelect.SetGrayWithInteractable(false);
            }
        }
    }

    /// <summary>
    /// Same tick rules as the green handler, applied to blue.
    /// </summary>
    private void OnBtnAutoSelectBlueClick()
    {
        if ((int)m_nType == (int)RecycleType.Equip)
        {
            if (m_nSelectQuality.Contains(ItemQuality.blue))
            {
                if (m_nSelectQuality.Count > 1)
                {
                    m_nSelectQuality.Remove(ItemQuality.blue);
                    m_objAutoSelect_Hook_Blue.SetActive(false);
                }
            }
            else
            {
                m_nSelectQuality.Add(ItemQuality.blue);
                m_objAutoSelect_Hook_Blue.SetActive(true);
            }

            if (m_nSelectQuality.Count == 0)
            {
                m_btnAutoSelect.SetGrayWithInteractable(true);
            }
            else
            {
                m_btnAutoSelect.SetGrayWithInteractable(false);
            }
        }
        else if ((int)m_nType == (int)RecycleType.Treasure)
        {
            if (m_nSelectQuality.Contains(ItemQuality.blue))
            {
                if (m_nSelectQuality.Count > 1)
                {
                    m_nSelectQuality.Remove(ItemQuality.blue);
                    m_objAutoSelect_Hook_Blue.SetActive(false);
                }
            }
            else
            {
                m_nSelectQuality.Add(ItemQuality.blue);
                m_objAutoSelect_Hook_Blue.SetActive(true);
            }

            if (m_nSelectQuality.Count == 0)
            {
                m_btnAutoSelect.SetGrayWithInteractable(true);
            }
            else
            {
                m_btnAutoSelect.SetGrayWithInteractable(false);
            }
        }
    }

    /// <summary>
    /// Same tick rules as the green handler, applied to purple.
    /// </summary>
    private void OnBtnAutoSelectPurpleClick()
    {
        if ((int)m_nType == (int)RecycleType.Equip)
        {
            if (m_nSelectQuality.Contains(ItemQuality.purple))
            {
                if (m_nSelectQuality.Count > 1)
                {
                    m_nSelectQuality.Remove(ItemQuality.purple);
                    m_objAutoSelect_Hook_Purple.SetActive(false);
                }
            }
            else
            {
                m_nSelectQuality.Add(ItemQuality.purple);
                m_objAutoSelect_Hook_Purple.SetActive(true);
            }

            if (m_nSelectQuality.Count == 0)
            {
                m_btnAutoSelect.SetGrayWithInteractable(true);
            }
            else
            {
                m_btnAutoSelect.SetGrayWithInteractable(false);
            }
        }
        else if ((int)m_nType == (int)RecycleType.Treasure)
        {
            if (m_nSelectQuality.Contains(ItemQuality.purple))
            {
                if (m_nSelectQuality.Count > 1)
                {
                    m_nSelectQuality.Remove(ItemQuality.purple);
                    m_objAutoSelect_Hook_Purple.SetActive(false);
                }
            }
            else
            {
                m_nSelectQuality.Add(ItemQuality.purple);
                m_objAutoSelect_Hook_Purple.SetActive(true);
            }

            if (m_nSelectQuality.Count == 0)
            {
                m_btnAutoSelect.SetGrayWithInteractable(true);
            }
            else
            {
                m_btnAutoSelect.SetGrayWithInteractable(false);
            }
        }
    }

    private void RefreshItem(Transform t, int index)
    {
        EquipRecycleItem item = t.GetComponent<EquipRecycleItem>();
        // Rows are reused by the scroll list, so the component is added once and then only
        // re-initialised.
        if (null == item)
        {
            item = t.gameObject.AddComponent<EquipRecycleItem>();
        }
        EquipData data = m_nAllEquipList[index];

        // The row shows as selected when any selected pair holds this same data, compared with ==.
        bool isSelect = m_nSelectedList.Exists(v => v.Value == data);
        item.InitData(data, isSelect, OnBtnEquipClick, this);
    }

    /// <summary>
    /// When adding, it allows the action only while the selection is under the cap and shows a tip
    /// with the cap otherwise. When removing, it allows the action only if the data is already
    /// selected. It has no side effects besides the tip.
    /// </summary>
    public bool CheckEnableAdd(bool bAdd, EquipData data)
    {
        if (bAdd == true) // 检查是否可以增加
        {
            if (m_nSelectedList.Count < m_nMaxCount)
            {
                return true;
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("EquipSelect_Tip_2", m_nMaxCount), 0.5f, 0.0f, false);
            return false;
        }
        else // 检查是否可以减少
        {
            if (m_nSelectedList.Exists(v => v.Value == data))
            {
                return true;
            }
        }

        return false;
    }

    private void OnBtnEquipClick(EquipData data)
    {
        // A tap toggles: a selected item loses its pair, and an unselected one is added if the cap
        // allows.
        if (m_nSelectedList.Exists(v => v.Value == data))
        {
            KeyValuePair<int, EquipData> kv = m_nSelectedList.Find(v => v.Value == data);
            m_nSelectedList.Remove(kv);
        }
        else
        {
            if (m_nSelectedList.Count >= m_nMaxCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("EquipSelect_Tip_2", ArtificeViewController.ResolveMaxCount), 0.5f, 0.0f, false);
            }
            else
            {
                //这个是当前隶属于服务器ID的key，用于传回服务器的id
                int emptyKey = GetEmptyPositionKey(m_currenIndex);
                // The key comes from the first free slot found by walking back from m_currenIndex.
                m_nSelectedList.Add(new KeyValuePair<int, EquipData>(emptyKey, data));
            }
        }
        mHasSelectNum.text = m_nSelectedList.Count + "/" + m_nMaxCount;
        SetSureBtnState();
    }

    /// <summary>
    /// Recursive walk down from _StartIndex until a free key is found. Example with cap 5, start 2
    /// and keys {2,1} taken: 2 taken, 1 taken, 0 free, so it returns 0. Because OnBtnEquipClick
    /// calls it only below the cap, at least one slot in 0..m_nMaxCount-1 is free when all keys lie
    /// in that range.
    /// </summary>
    private int GetEmptyPositionKey(int _StartIndex)
    {
        int ReturnValue = _StartIndex;
        if (IsInPassSelectData(ReturnValue))
        {
            // Steps back one slot, wrapping from 0 to m_nMaxCount-1, for example 0 to 4 with cap
            // 5.
            ReturnValue = (ReturnValue - 1) < 0 ? m_nMaxCount - 1 : ReturnValue - 1;
            ReturnValue = GetEmptyPositionKey(ReturnValue);
        }

        return ReturnValue;
    }

    /// <summary>
    /// Linear scan over selected pairs, looking for a key already in use.
    /// </summary>
    private bool IsInPassSelectData(int _Key)
    {
        for (int v = 0; v < m_nSelectedList.Count; ++v)
        {
            if (m_nSelectedList[v].Key == _Key)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 展开或关闭排序列表
    /// </summary>
    private void OnBtnOrderChangeClick()
    {
        // Only toggles and redraws the dropdown; choosing an order goes through OnOrderTypeChange.
        m_bShowBtnList = !m_bShowBtnList;
        InitBtnList();
    }

    private void OnBtnOkClick()
    {
        // OK and the close button end the same way, since the selection already lives in the
        // shared list.
        CloseView();
    }

    private void CloseView()
    {
        if (m_callBack != null)
        {
            // Passes the ticked qualities, not the selected items.
            m_callBack(m_nSelectQuality);
        }
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.EquipRecycleSelectView);
    }

    private void SetSureBtnState()
    {
        // OK is usable only while at least one item is selected; every selection change calls
        // this.
        if (m_nSelectedList.Count > 0)
        {
            m_btnOK.SetGrayWithInteractable(false);
        }
        else
        {
            m_btnOK.SetGrayWithInteractable(true);
        }
    }

    private void OnOrderTypeChange(OrderType type)
    {
        // Closes the dropdown before RefreshView re-sorts, so the header text and the list show
        // the new order together.
        m_nCurretnSortOrder = type;
        m_bShowBtnList = false;
        InitBtnList();
        RefreshView();
    }

    private string GetOrderTypeName(OrderType type)
    {
        // An order type not in the switch yields an empty label.
        string desc = "";
        switch (type)
        {
            case OrderType.Quality:
                desc = Lang.get("EquipSelect_Type_1");
                break;
            case OrderType.Intensify:
                desc = Lang.get("EquipSelect_Type_2");
                break;
        }
        return desc;
    }

    /// <summary>
    /// 排序单个展示类
    /// </summary>
    private class SpecOrderItem
    {
        /// <summary>
        /// Each row remembers its order type and, when clicked, hands it back to the owning view.
        /// </summary>
        private GameObject m_objItem;
        private EquipRecycleSelectView m_parent;

        private Text m_txtType;
        private GameObject m_objArrow;

        private OrderType m_nCurType;

        /// <summary>
        /// Hides the cloned arrow because only the header shows it, and wires the row's button once
        /// for the row's lifetime.
        /// </summary>
        public SpecOrderItem(GameObject obj, EquipRecycleSelectView parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_txtType = GameUtils.GetChild<Text>(m_objItem, "Text");
            m_objArrow = GameUtils.GetChild(m_objItem, "arrow");
            m_objArrow.SetActive(false);

            AorButton btn = m_objItem.GetComponent<AorButton>();
            btn.onClick.AddListener(OnBtnItemClick);
        }

        /// <summary>
        /// Called on each dropdown open so a pooled row can show a different order type; it also
        /// re-shows the row.
        /// </summary>
        public void UpdateData(OrderType type)
        {
            m_nCurType = type;
            m_objItem.SetActive(true);
            m_txtType.text = m_parent.GetOrderTypeName(type);
        }

        private void OnBtnItemClick()
        {
            m_parent.OnOrderTypeChange(m_nCurType);
        }
    }
}
