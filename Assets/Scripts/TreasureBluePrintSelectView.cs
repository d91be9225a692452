/*
 * Lets the player pick up to m_nMaxCount items from a list handed in by the opening window, either
 * one at a time by tapping rows or all at once by auto-selecting items whose quality is checked.
 * Initialization reads the window's StartArgs, wires the buttons and starts the scroll list, which
 * calls RefreshItem to draw each row and passes OnBtnEquipClick to it. The selection is the
 * caller's own list object, edited in place and keyed by slot position, while the quality filter
 * is a local copy handed back through the callback when the window closes. Every change updates
 * the "selected/max" text and the OK button state.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.layout.template;
using UnityEngine.UI;
using YoukiaCore;
using System;

/// <summary>
/// 选择装备
/// </summary>
public class TreasureBluePrintSelectView : GuiTreeController
{
    /// <summary>
    /// Host window whose StartArgs carry the inputs: [0] close callback, [1] selection list, [2]
    /// all items, [3] starting slot, [4] initial qualities.
    /// </summary>
    AorWindowBase m_kAorWindow;

    AorButton m_btnClose;  //AOR按钮
    AorButton m_btnOK;

    AorButton m_btnAutoSelect;
    GameObject m_objAutoHook;
    GameObject m_objListPanelForEquip;

    MyScrollList m_kMyScrollList;

    //选中排序点击按钮
    AorButton m_btnAutoSelect_0;
    GameObject m_objAutoSelect_Hook_0;

    AorButton m_btnAutoSelect_1;
    GameObject m_objAutoSelect_Hook_1;

    AorButton m_btnAutoSelect_2;
    GameObject m_objAutoSelect_Hook_2;

    /// <summary>
    /// Qualities used by auto-select; each of the three toggle buttons adds or removes one entry,
    /// and this list is what the callback receives on close.
    /// </summary>
    List<ItemQuality> m_nSelectQuality = new List<ItemQuality>();//自动选择品质

    Text mOwnNum;
    Text mHasSelectNum;//已选/最大共可选数量

    /// <summary>
    /// Key is a slot position and Value the chosen item; this is the same list object the opener
    /// passed in, so every Add, Remove and Clear here is seen by the caller.
    /// </summary>
    List<KeyValuePair<int, ItemData>> m_nSelectedList;//已选择的装备
    CallBack<List<ItemQuality>> m_callBack;

    /// <summary>
    /// Slot tried first when a manually picked item is added; GetEmptyPositionKey walks down from
    /// here.
    /// </summary>
    int m_currenIndex;//脚标位
    /// <summary>
    /// Upper bound on selected entries, checked by auto-select, manual picks and CheckEnableAdd,
    /// and shown as the denominator of the count text.
    /// </summary>
    int m_nMaxCount = 5;//屯星台同时拥有的图纸容量

    List<ItemData> m_nAllEquipList;//所有的装备列表

    OrderType_BluePrint m_nCurretnSortOrder;


    /// <summary>
    /// Flipped on each auto-select press, and reset to false when a press finds nothing to select.
    /// </summary>
    bool m_bAutoSelect;
    bool m_bShowBtnList;

    /// <summary>
    /// Reads StartArgs before anything else, so every handler below relies on this having run. Each
    /// hook starts visible only for a quality already in the list, e.g. args of [blue] show only
    /// the second hook.
    /// </summary>
    protected override void Initialization() {
        base.Initialization();

        m_objListPanelForEquip = GameUtils.GetChild(gameObject, "ListPanelForEquip");
        m_kAorWindow = GetComponent<AorWindowBase>();
        m_callBack = (m_kAorWindow.StartArgs[0]) as CallBack<List<ItemQuality>>;
        m_nSelectedList = (List<KeyValuePair<int, ItemData>>)m_kAorWindow.StartArgs[1];
        m_nAllEquipList = (List<ItemData>)m_kAorWindow.StartArgs[2];
        m_currenIndex = (int)m_kAorWindow.StartArgs[3];
        // AddRange copies the qualities into this view's own list, so toggling them here does not
        // alter the list that was passed in.
        m_nSelectQuality.AddRange(m_kAorWindow.StartArgs[4] as List<ItemQuality>);
        mHasSelectNum = transform.Find("buttomRoot/HasSelectNum").GetComponent<Text>();


        m_kMyScrollList = GameUtils.GetChild<MyScrollList>(m_objListPanelForEquip, "ScrollList");

        //选中排序点击按钮
        m_btnAutoSelect_0 = transform.Find("buttomRoot/BtnHook_0").GetComponent<AorButton>();
        m_objAutoSelect_Hook_0 = m_btnAutoSelect_0.transform.Find("hook").gameObject;
        GameUtils.JustAddOneButtonEvent(m_btnAutoSelect_0, OnBtnAutoSelect0Click);

        m_btnAutoSelect_1 = transform.Find("buttomRoot/BtnHook_1").GetComponent<AorButton>();
        m_objAutoSelect_Hook_1 = m_btnAutoSelect_1.transform.Find("hook").gameObject;
        GameUtils.JustAddOneButtonEvent(m_btnAutoSelect_1, OnBtnAutoSelect1Click);

        m_btnAutoSelect_2 = transform.Find("buttomRoot/BtnHook_2").GetComponent<AorButton>();
        m_objAutoSelect_Hook_2 = m_btnAutoSelect_2.transform.Find("hook").gameObject;
        GameUtils.JustAddOneButtonEvent(m_btnAutoSelect_2, OnBtnAutoSelect2Click);

        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        m_btnOK = GameUtils.GetChild<AorButton>(transform, "BtnOK");
        m_btnOK.onClick.AddListener(OnBtnOkClick);

        m_btnAutoSelect = GameUtils.GetChild<AorButton>(gameObject, "BtnAutoSelect");
        m_btnAutoSelect.onClick.AddListener(AutoSelectBtn);

        mOwnNum = GameUtils.GetChild<Text>(gameObject, "OwnNum/Writing");

        m_btnAutoSelect_0.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.green);
        m_btnAutoSelect_1.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.blue);
        m_btnAutoSelect_2.transform.Find("Text").GetComponent<Text>().text = ColorTools.GetItemQualityColorDesc(ItemQuality.purple);

        m_objAutoSelect_Hook_0.SetActive(m_nSelectQuality.Contains(ItemQuality.green));
        m_objAutoSelect_Hook_1.SetActive(m_nSelectQuality.Contains(ItemQuality.blue));
        m_objAutoSelect_Hook_2.SetActive(m_nSelectQuality.Contains(ItemQuality.purple));

        // The count text and OK state are set before RefreshView so the first frame already
        // matches the incoming selection.
        mHasSelectNum.text = m_nSelectedList.Count + "/" + m_nMaxCount;
        SetSureBtnState();
        RefreshView();
    }

    /// <summary>
    /// Clears the shared selection first, so turning auto-select off also empties it. Turning it on
    /// fills slots 0, 1, 2 and onward in list order with items whose quality is checked, and stops
    /// at m_nMaxCount.
    /// </summary>
    void AutoSelectBtn()
    {
        m_bAutoSelect = !m_bAutoSelect;
        m_nSelectedList.Clear();
        if (m_bAutoSelect)
        {
            List<ItemData> dic = this.m_nAllEquipList;
            for (int i = 0; i < dic.Count; i++)
            {
                if (this.m_nSelectedList.Count >= this.m_nMaxCount) break;
                if (m_nSelectQuality.Contains((ItemQuality)dic[i].baseData.quality))
                {
                    int showKey = this.m_nSelectedList.Count;
                    KeyValuePair<int, ItemData> v = new KeyValuePair<int, ItemData>(showKey, dic[i]);
                    this.m_nSelectedList.Add(v);
                }
            }
            // No item matched: the flag is reset so the next press tries again, and a toast names
            // the checked qualities joined by "、", e.g. two qualities give "A、B".
            if (this.m_nSelectedList.Count == 0)
            {
                m_bAutoSelect = false;
                string str = "";
                for (int i = 0; i < m_nSelectQuality.Count; i++)
                {
                    str += GameUtils.GetQualityName_2((int)m_nSelectQuality[i]);
                    if (i != m_nSelectQuality.Count - 1)
                    {
                        str += "、";
                    }
                }
                PopViewManager.Instance.ShowFloatView(Lang.get("EquipSelect_Tip_3", str), 0.5f);
                m_kMyScrollList.RefreshAllShowItem();
                mHasSelectNum.text = m_nSelectedList.Count + "/" + m_nMaxCount;
                SetSureBtnState();
                return;
            }

            m_kMyScrollList.RefreshAllShowItem();
            // With more than 9 items, the list is repositioned around the last selected item's
            // row, found as the index whose decimal text equals that item's uid (0 if none). That
            // row is compared with half the selection count: 5 selected gives 2, so row 0 or 1
            // uses offset 0, row 3 or more uses -2, and row 2 leaves the list as is.
            if (m_nAllEquipList.Count > 9 && m_nSelectedList.Count > 0)
            {
                int index = 0;
                var Inde = m_nSelectedList[m_nSelectedList.Count - 1].Value;
                for (int i = 0; i < m_nAllEquipList.Count; i++)
                {
                    if (i.ToString().Equals(Inde.uid))
                    {
                        index = i; break;
                    }
                }
                if (index < m_nSelectedList.Count / 2)
                {
                    m_kMyScrollList.ResetItemListShow(index, 0f, 0f);
                }
                else if (index > m_nSelectedList.Count / 2)
                {
                    m_kMyScrollList.ResetItemListShow(index, -2f, 0f);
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

    /// <summary>
    /// 刷新界面信息
    /// </summary>
    public void RefreshView()
    {
        ShowRole(this.m_nCurretnSortOrder);
    }

    //刷新装备列表
    void ShowRole(OrderType_BluePrint order)
    {
        // Shows the owned count and restarts the scroll list with one row per item, each row
        // filled on demand by RefreshItem with the prefab at the given path.
        mOwnNum.text = Lang.get("Common_HasHad1", m_nAllEquipList.Count);
        m_kMyScrollList.StartUpdataDragInfo(m_nAllEquipList.Count, RefreshItem, "TSUprefabs/Common/TreasureBluePrintItem", 0);
    }

    /// <summary>
    /// Rows are recycled transforms, so the item component is added only on first use. A row counts
    /// as selected when some entry's uid equals the row index as text.
    /// </summary>
    void RefreshItem(Transform t, int index)
    {
        var ieic = t.GetComponent<TreasureBluePrintItem>();
        if (null == ieic)
        {
            ieic = t.gameObject.AddComponent<TreasureBluePrintItem>();
        }
        bool isSelected = m_nSelectedList.Exists(v => v.Value.uid == index.ToString());

        ItemData data = m_nAllEquipList[index];
        ieic.InitData(data, isSelected, OnBtnEquipClick, this);
    }


    /// <summary>
    /// Adding is allowed only while under capacity, and a full selection shows a toast instead.
    /// Removing is allowed only when the item's uid is in the selection, and every other case
    /// returns false.
    /// </summary>
    public bool CheckEnableAdd(bool bAdd, ItemData data)
    {
        if (bAdd)
        {
            if (m_nSelectedList.Count < this.m_nMaxCount)
            {
                return true;
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("TreasureBluePrint_Tip_2", m_nMaxCount), 0.5f);
            return false;
        }
        else //remove
        {
            if (this.m_nSelectedList.Exists(v => v.Value.uid == data.uid))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// 按钮响应
    /// </summary>
    /// <param name="data"></param>
    private void OnBtnEquipClick(ItemData data)
    {
        // Toggles one item matched by uid: a selected item is removed; otherwise it is added in
        // the first free slot at or below m_currenIndex unless the selection is full. The count
        // text and OK state are refreshed either way.
        if (this.m_nSelectedList.Exists(v => v.Value.uid == data.uid))//检测下
        {
            KeyValuePair<int, ItemData> kv = this.m_nSelectedList.Find(v => v.Value.uid == data.uid);
            this.m_nSelectedList.Remove(kv);
        }
        else
        {
            if (this.m_nSelectedList.Count >= this.m_nMaxCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TreasureBluePrint_Tip_2", ArtificeViewController.ResolveMaxCount), 0.5f);
            }
            else
            {
                int showKey = GetEmptyPositionKey(m_currenIndex);
                KeyValuePair<int, ItemData> v = new KeyValuePair<int, ItemData>(showKey, data);

                this.m_nSelectedList.Add(v);
            }
        }
        mHasSelectNum.text = m_nSelectedList.Count + "/" + m_nMaxCount;
        SetSureBtnState();
    }



    /// <summary>
    /// Walks down from _StartIndex, wrapping from 0 to m_nMaxCount - 1, until it reaches a slot no
    /// entry uses; e.g. start 2 with slots 2 and 1 taken returns 0. It is only reached with fewer
    /// than m_nMaxCount entries, so with slot keys in 0..m_nMaxCount-1 a free one exists.
    /// </summary>
    private int GetEmptyPositionKey(int _StartIndex)
    {
        int key = _StartIndex;
        if (this.IsInPassSelectData(key))
        {
            key = (key - 1) < 0 ? (this.m_nMaxCount - 1) : (key - 1);
            key = GetEmptyPositionKey(key);
        }
        return key;
    }

    /// <summary>
    /// Linear scan for an entry already holding slot _Key.
    /// </summary>
    private bool IsInPassSelectData(int _Key)
    {
        for (int i = 0; i < this.m_nSelectedList.Count; i++)
        {
            if (this.m_nSelectedList[i].Key == _Key)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Toggles green in the auto-select qualities. A checked quality is kept when it is the only
    /// one left, so once any is checked at least one stays checked. The auto-select button is
    /// grayed only when the list is empty.
    /// </summary>
    private void OnBtnAutoSelect0Click()
    {
        if (m_nSelectQuality.Contains(ItemQuality.green))
        {
            if (m_nSelectQuality.Count > 1)
            {
                m_nSelectQuality.Remove(ItemQuality.green);
                m_objAutoSelect_Hook_0.SetActive(false);
            }
        }
        else
        {
            m_nSelectQuality.Add(ItemQuality.green);
            m_objAutoSelect_Hook_0.SetActive(true);
        }
        if (m_nSelectQuality.Count == 0)
        {
            m_btnAutoSelect.SetGrayWithInteractable(true);
            return;
        }
        m_btnAutoSelect.SetGrayWithInteractable(false);
    }

    /// <summary>
    /// Same toggle as OnBtnAutoSelect0Click, for blue and the second hook.
    /// </summary>
    private void OnBtnAutoSelect1Click()
    {
        if (m_nSelectQuality.Contains(ItemQuality.blue))
        {
            if (m_nSelectQuality.Count > 1)
            {
                m_nSelectQuality.Remove(ItemQuality.blue);
                m_objAutoSelect_Hook_1.SetActive(false);
            }
        }
        else
        {
            m_nSelectQuality.Add(ItemQuality.blue);
            m_objAutoSelect_Hook_1.SetActive(true);
        }
        if (m_nSelectQuality.Count == 0)
        {
            m_btnAutoSelect.SetGrayWithInteractable(true);
            return;
        }
        m_btnAutoSelect.SetGrayWithInteractable(false);
    }
    /// <summary>
    /// Same toggle, for purple and the third hook.
    /// </summary>
    private void OnBtnAutoSelect2Click()
    {
        if (m_nSelectQuality.Contains(ItemQuality.purple))
        {
            if (m_nSelectQuality.Count > 1)
            {
                m_nSelectQuality.Remove(ItemQuality.purple);
                m_objAutoSelect_Hook_2.SetActive(false);
            }
        }
        else
        {
            m_nSelectQuality.Add(ItemQuality.purple);
            m_objAutoSelect_Hook_2.SetActive(true);
        }
        if (m_nSelectQuality.Count == 0)
        {
            m_btnAutoSelect.SetGrayWithInteractable(true);
            return;
        }
        m_btnAutoSelect.SetGrayWithInteractable(false);
    }

    /// <summary>
    /// 按钮响应
    /// </summary>
    private void OnBtnOkClick()
    {
        CloseView();
    }

    /// <summary>
    /// 按钮响应
    /// </summary>
    private void CloseView()
    {
        // Both the close and OK paths report the quality list through the callback, then ask the
        // window manager to close this window. The selected items reach the caller through the
        // shared list instead.
        if (m_callBack != null)
            m_callBack(m_nSelectQuality);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.TreasureBluePrintSelectView);
    }

    /// <summary>
    /// The OK button is grayed and not interactable while nothing is selected.
    /// </summary>
    private void SetSureBtnState()
    {
        if (this.m_nSelectedList.Count > 0)
        {
            this.m_btnOK.SetGrayWithInteractable(false);
        }
        else
        {
            this.m_btnOK.SetGrayWithInteractable(true);
        }
    }

    /// <summary>
    /// Stores the chosen sort order, clears the list-open flag and redraws.
    /// </summary>
    void OnOrderType_BluePrintChange(OrderType_BluePrint type)
    {
        m_nCurretnSortOrder = type;
        m_bShowBtnList = false;
        RefreshView();
    }

    /// <summary>
    /// Only OrderType_BluePrint.Type has a localized name; any other value yields an empty string.
    /// </summary>
    string GetOrderType_BluePrintName(OrderType_BluePrint type)
    {
        string name = "";
        switch (type)
        {
            case OrderType_BluePrint.Type:
                name = Lang.get("EquipSelect_Type_1");
                break;
        }
        return name;
    }
    /// <summary>
    /// One row in a sort-order menu: it shows its order's name and, when clicked, hands that order
    /// to the parent's OnOrderType_BluePrintChange.
    /// </summary>
    private class SpecOrderItem
    {
        TreasureBluePrintSelectView m_parent;
        GameObject m_objItem;

        Text m_txtType;
        GameObject m_objArrow;
        OrderType_BluePrint m_nCurType;

        /// <summary>
        /// The arrow child starts hidden, and the button click is wired once here.
        /// </summary>
        public SpecOrderItem(GameObject obj, TreasureBluePrintSelectView parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_txtType = GameUtils.GetChild<Text>(m_objItem, "Text");
            m_objArrow = GameUtils.GetChild(m_objItem, "arrow");
            m_objArrow.SetActive(false);
            AorButton b = m_objItem.GetComponent<AorButton>();
            b.onClick.AddListener(OnBtnItemClick);
        }

        public void UpdateData(OrderType_BluePrint type)
        {
            m_nCurType = type;
            m_objItem.SetActive(true);

            m_txtType.text = m_parent.GetOrderType_BluePrintName(type);
        }

        void OnBtnItemClick()
        {
            m_parent.OnOrderType_BluePrintChange(m_nCurType);
        }
    }
}
