/*
 * Drives a five-slot panel for breaking down treasure equipment. The chosen items live in
 * m_nResolveTreasureDataList as pairs of slot index and EquipData. Every change ends in the
 * parameterless UpdateData, which redraws the titles, the merged yield preview, the confirm button
 * and all slots from that list. Items arrive through AutoSelectBtn, or through a slot's add
 * button, which opens a selection window that calls back with qualities. Confirming sends the uids
 * to the server and removes the items from the bag. After one second or a mask click it shows the
 * awards and empties the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using GameEnum;
using Const;
using System;
using System.Collections.Generic;
using System.Text;


public class ArtificeView_ResolveTreasure
{
    private GameObject m_objWgt;
    private ArtificeViewController m_parent;
    private GameObject m_objTitle_1;
    private GameObject m_objTitle_2;
    private MyScrollList m_kMyScrollList;

    private AorButton m_btnAuto;
    private AorButton m_btnSure;

    /// <summary>
    /// Backs the right-hand scroll list; RefreshItem indexes into it and ShowItemListPanel replaces
    /// it on every redraw.
    /// </summary>
    private List<ItemData> m_nowDataList;

    /// <summary>
    /// Effect anchors per slot, indexed by the slot key stored in each selection pair, so keys must
    /// stay within 0 to 4.
    /// </summary>
    private Transform[] m_transEffectRoot = new Transform[5];
    private List<SpecItem> m_kItemList = new List<SpecItem>();
    /// <summary>
    /// Caps how many items auto-select may pick and is also the number of slots UpdateData resets,
    /// so it must not exceed the five SpecItem slots built in the constructor.
    /// </summary>
    private int m_nResolveMaxCount = 5;
    /// <summary>
    /// Qualities that auto-select accepts and that the add window receives; starts as green only,
    /// is replaced wholesale by UpdateData(qualityList), and the confirm check looks for purple in
    /// it.
    /// </summary>
    private List<ItemQuality> m_nAutoSelectQuality = new List<ItemQuality>();

    // 合成材料列表
    private List<KeyValuePair<int, EquipData>> m_nResolveTreasureDataList = new List<KeyValuePair<int, EquipData>>();
    

    public ArtificeView_ResolveTreasure(GameObject obj, ArtificeViewController parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        

        m_objTitle_1 = GameUtils.GetChild(m_objWgt, "left/Back/Bg/Title");
        m_objTitle_2 = GameUtils.GetChild(m_objWgt, "left/Back/Bg/Title2");

        // Slot i is bound to child left/Root/i and given index i, which is the key a selection
        // pair carries to be drawn in this slot.
        for (int i = 0; i < 5; i++ )
        {
            var effectRoot = GameUtils.GetChild(m_objWgt, string.Format("left/Root/{0}/EffectRoot", i));
            m_transEffectRoot[i] = effectRoot.transform;
            var parentItem = GameUtils.GetChild(m_objWgt, string.Format("left/Root/{0}", i));

            SpecItem item = new SpecItem(parentItem, this, i);
            m_kItemList.Add(item);
        }
        
        m_btnAuto = GameUtils.GetChild<AorButton>(m_objWgt, "right/Btn_Auto", true);
        m_btnSure = GameUtils.GetChild<AorButton>(m_objWgt, "right/Btn_Sure", true);

        m_btnAuto.onClick.AddListener(AutoSelectBtn);
        m_btnSure.onClick.AddListener(OnBtnSureClick);
        // Default auto-select filter until a selection window reports its own qualities.
        m_nAutoSelectQuality.Add(ItemQuality.green);

        m_kMyScrollList = GameUtils.GetChild<MyScrollList>(m_objWgt, "right/ListPanel/ScrollList", true);
    }

    /// <summary>
    /// Opening the panel always starts from an empty selection, so picks from an earlier visit are
    /// dropped.
    /// </summary>
    public void Show()
    {
        m_objWgt.SetActive(true);

        m_nResolveTreasureDataList.Clear();

        UpdateData();
    }

    /// <summary>
    /// Callback target for a slot's selection window: the window got the selection list by
    /// reference, so the redraw reads whatever it left there, and its qualities become the new
    /// auto-select filter.
    /// </summary>
    public void UpdateData(List<ItemQuality> qualityList)
    {
        m_nAutoSelectQuality.Clear();
        m_nAutoSelectQuality.AddRange(qualityList);
        UpdateData();
    }

    private void UpdateData()
    {
        m_objWgt.SetActive(true);

        // Title2 shows while anything is selected, Title while the selection is empty.
        if (m_nResolveTreasureDataList.Count > 0)
        {
            m_objTitle_1.SetActive(false);
            m_objTitle_2.SetActive(true);
        }
        else
        {
            m_objTitle_1.SetActive(true);
            m_objTitle_2.SetActive(false);
        }

        List<ItemData> resolveRetList = new List<ItemData>();
        List<NeedItem> needItemList = new List<NeedItem>();
        // Each selected item's Resolve yields are folded into one needItemList, and each resulting
        // entry becomes a display item with its count, so the right panel previews the total
        // return of the whole selection.
        for (int i = 0; i < m_nResolveTreasureDataList.Count; i++)
        {
            GameUtils.AddToNeedItemList(needItemList, m_nResolveTreasureDataList[i].Value.Resolve());
        }

        for (int i = 0; i < needItemList.Count; i++)
        {
            var item = ItemData.GetNewItemData(needItemList[i].sid, null, needItemList[i].NeedCount);
            resolveRetList.Add(item);
        }

        ShowItemListPanel(resolveRetList);


        // The argument is true only while nothing is selected; the confirm button's gray and
        // interactable state follows it.
        m_btnSure.SetGrayWithInteractable(m_nResolveTreasureDataList.Count.Equals(0));

        // Every slot is reset to its empty look first and then only keys present in the selection
        // are filled, so a slot whose pair was removed falls back to empty without extra
        // bookkeeping.
        for (int i = 0; i < m_nResolveMaxCount; i++ )
        {
            m_kItemList[i].ShowEmpty();
        }
        for (int i = 0; i < m_nResolveTreasureDataList.Count; i++)
        {
            m_kItemList[m_nResolveTreasureDataList[i].Key].UpdateData(m_nResolveTreasureDataList[i]);
        }
    }

    /// <summary>
    /// Wraps the server request in _call, then runs it directly or only after a confirmation
    /// dialog, depending on the check further down.
    /// </summary>
    private void OnBtnSureClick()
    {
        YoukiaCore.CallBack _call = delegate(){
            //宝物回收
            StringBuilder sb = new StringBuilder();
            // Joins the selected uids with commas, e.g. uids 11 and 12 give 11,12 once the
            // trailing comma is cut; this needs at least one entry, since Remove(-1, 1) on an
            // empty builder throws.
            for (int i = 0; i < m_nResolveTreasureDataList.Count; i++)
            {
                sb.Append(m_nResolveTreasureDataList[i].Value.uid);
                sb.Append(",");
            }
            sb.Remove(sb.Length - 1, 1);
            // The mask stays up for the whole request and is lowered either by the failure
            // callback or by _handle after success.
            m_parent.SetMaskShow(true);
            GameNetBase.getNet<ArtificeNet>().ResolveTreasure(sb.ToString(), new YoukiaCore.CallBack<ErlArray>((ErlArray erlArray) =>
            {
                // Runs on success: the whole current selection is taken out of the bag and a
                // four-second effect starts under each used slot.
                List<EquipData> list = new List<EquipData>();
                for (int i = 0; i < m_nResolveTreasureDataList.Count; i++)
                {
                    list.Add(m_nResolveTreasureDataList[i].Value);
                }

                BagManager.Inst.RemoveItemData<EquipData>(list,true);
                for (int i = 0; i < m_nResolveTreasureDataList.Count; i++)
                {
                    var key = m_nResolveTreasureDataList[i].Key;
                    GameUtils.ShowEffect("Effect/Ui_effect/Zhuangbeifenjie_effect/Zhuangbeifenjie_effect", 4.0f, m_transEffectRoot[key]);
                }
                // Finishing step, run once by either the timer or a mask click; it reads the
                // selection to clear the slot effects before emptying it, so that order inside
                // must be kept.
                Action _handle = delegate()
                {
                    m_parent.SetMaskShow(false);
                    for (int i = 0; i < m_nResolveTreasureDataList.Count; i++)
                    {
                        var key = m_nResolveTreasureDataList[i].Key;
                        GameUtils.ClearChildren(m_transEffectRoot[key]);
                    }
                    List<AwardData> data = PlayerModel.Inst.ParseAward(erlArray, 2);
                    PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_9"), 0.5f);
                    
                    GetAwardManager.Instance.ShowGetAwardWindow(data);

                    m_nResolveTreasureDataList.Clear();
                    UpdateData();
                };
                // 1000 / 1000.0f is a one-second delay before the result is shown.
                YoukiaCore.TimerManager.AddTimer((1000/1000.0f), _handle, true);

                // A mask click skips the wait: the timer is removed first so _handle cannot run a
                // second time, then it runs at once.
                m_parent.SetMaskClickEvent(delegate()
                {
                    YoukiaCore.TimerManager.RemoveTimer(_handle);
                    _handle.Invoke();
                });

            }),
            delegate
            {
                m_parent.SetMaskShow(false);
            });
        };

        // A confirmation is asked when any selected item has intersify above 3, or has quality 3
        // or higher while purple is not among the chosen qualities. E.g. intersify 2 and quality 4
        // with only green chosen prompts, the same item with purple chosen does not, and intersify
        // 5 always prompts.
        bool checkFlag = false;         
        for (int i = 0; i < m_nResolveTreasureDataList.Count; i++)
        {
            if (m_nResolveTreasureDataList[i].Value.intersify <= 3 &&
                (m_nAutoSelectQuality.Contains(ItemQuality.purple) ||
                m_nResolveTreasureDataList[i].Value.baseConfig.quality < 3))
            {
                continue;
            }
            checkFlag = true;
            break;
        }
        if (checkFlag)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("ArtificeViewController_12"), Lang.get("Common_Title"), "",  (args) =>
            {
                _call.Invoke();
            });
        }
        else
        {
            _call.Invoke();
        }        
    }

    private void OnBtnCancelClick()
    {
 
    }

    /// <summary>
    /// Points the scroll list at the new data and restarts it with that count; cells are built from
    /// the bag item prefab and filled through RefreshItem.
    /// </summary>
    private void ShowItemListPanel(List<ItemData> list)
    {
        m_nowDataList = list;
        m_kMyScrollList.StartUpdataDragInfo(m_nowDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem");

    }

    /// <summary>
    /// Per-cell fill callback from the scroll list; index addresses m_nowDataList as set by the
    /// latest ShowItemListPanel.
    /// </summary>
    void RefreshItem(Transform t, int index)
    {
        ItemPref ip = t.GetComponent<ItemPref>();
        ip.SetIcon("");
        ip.SetData(m_nowDataList[index]);
        ip.ShowName(false);
    }

    private void AutoSelectBtn()
    {
        List<EquipData> allItemList = BagManager.Inst.GetAllTreasureData();

        List<EquipData> selectItemList = new List<EquipData>();
        // Works on a copy so the sort does not reorder the list the bag returned. The sort orders
        // by quality, then intersify, both ascending: when CompareTo returns -1, 0 or 1 the
        // doubled quality term outweighs the other, e.g. quality 2 intersify 9 against quality 3
        // intersify 0 gives -2 + 1 = -1, so the lower quality comes first.
        selectItemList.AddRange(allItemList);

        // 先把品质低的筛选出来
        selectItemList.Sort((EquipData a, EquipData b) => { return a.baseData.quality.CompareTo(b.baseData.quality) * 2 + a.intersify.CompareTo(b.intersify); });

        // Auto-select replaces any manual picks rather than adding to them.
        m_nResolveTreasureDataList.Clear(); 

        for (int i = 0; i < selectItemList.Count; i++)
        {
            // Stops at the cap, so at most m_nResolveMaxCount of the lowest matching items are
            // taken.
            if (m_nResolveTreasureDataList.Count >= m_nResolveMaxCount)
            {
                break;
            }

            if (m_nAutoSelectQuality.Contains((ItemQuality)selectItemList[i].baseConfig.quality))
            {
                // The key is the current count, so picks fill slots 0, 1, 2 and onward in sort
                // order.
                int count = m_nResolveTreasureDataList.Count;
                m_nResolveTreasureDataList.Add(new KeyValuePair<int, EquipData>(count, selectItemList[i]));
            }
        }

        // Nothing in the bag matched the chosen qualities, so a tip appears; the redraw still runs
        // and leaves every slot empty.
        if (m_nResolveTreasureDataList.Count == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotFreeTreasure"));
        }

        UpdateData();
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// One left-hand slot, showing either its empty back with an add button or the chosen item with
    /// a cancel button.
    /// </summary>
    private class SpecItem
    {
        private GameObject m_objItem;
        private ArtificeView_ResolveTreasure m_kParent;
        private GameObject m_objDefaultBack;
        private GameObject m_objRoot;
        private ItemPref m_kItemPref;
        private Text m_txtName;
        //  取消
        private AorButton m_btnCancel;

        private AorButton m_btnAdd;

        /// <summary>
        /// The pair last drawn in this slot; cancel removes exactly this pair from the parent's
        /// selection.
        /// </summary>
        private KeyValuePair<int, EquipData> m_nData;
        /// <summary>
        /// Slot position, handed to the selection window as the slot being filled.
        /// </summary>
        private int m_nIndex;
        public SpecItem(GameObject obj, ArtificeView_ResolveTreasure parent, int index)
        {
            m_objItem = obj;
            m_kParent = parent;
            m_nIndex = index;

            m_objDefaultBack = GameUtils.GetChild(obj, "defaultBack");
            m_objRoot = GameUtils.GetChild(obj, "root");
            m_kItemPref = GameUtils.GetChild<ItemPref>(m_objRoot, "RoleItemNew", true);
            m_txtName = GameUtils.GetChild<Text>(m_objRoot, "Text", true);

            m_btnCancel = GameUtils.GetChild<AorButton>(m_objRoot, "cancelBtn");
            m_btnCancel.onClick.AddListener(OnBtnCancelClick);

            m_btnAdd = GameUtils.GetChild<AorButton>(m_objDefaultBack, "btn");
            m_btnAdd.onClick.AddListener(OnBtnAddClick);
        }

        public void UpdateData(KeyValuePair<int, EquipData> data)
        {
            m_objDefaultBack.SetActive(false);
            m_objRoot.SetActive(true);

            m_nData = data;
            m_kItemPref.SetData(m_nData.Value);

            // The slot shows no name text, only the item.
            m_txtName.text = "";
            m_txtName.alignment = TextAnchor.MiddleCenter;
        }

        public void ShowEmpty()
        {
            m_objDefaultBack.gameObject.SetActive(true);
            m_objRoot.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the treasure recycle selection window for this slot, unless the bag holds no
        /// treasure, in which case only a tip is shown.
        /// </summary>
        private void OnBtnAddClick()
        {
            List<EquipData> allItemList = BagManager.Inst.GetAllTreasureData();
            List<EquipData> listItem = new List<EquipData>();
            listItem.AddRange(allItemList);

            if (listItem.Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_11"));
                return;
            }

            YoukiaCore.CallBack<List<ItemQuality>> _callBack = delegate (List<ItemQuality> qualities)
            {
                m_kParent.UpdateData(qualities);
            };

            // The window gets the parent's live selection list, the candidate copy, this slot's
            // index and the current qualities; its callback goes to the parent's
            // UpdateData(qualityList).
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.EquipRecycleSelectView, RecycleType.Treasure, _callBack,
                m_kParent.m_nResolveTreasureDataList,
                listItem,
                m_nIndex,
                m_kParent.m_nAutoSelectQuality);
        }

        private void OnBtnCancelClick()
        {

            // List.Remove matches the pair by key and value, so only this slot's entry goes; if it
            // is already gone the list is unchanged, and the redraw shows the slot as empty.
            m_kParent.m_nResolveTreasureDataList.Remove(m_nData);
            m_kParent.UpdateData();
        }
    }
}
