/*
 * Lists blueprint clones that can fill one slot of the blueprint breakdown panel and reports the
 * pick back. init receives the panel's callback, its live selection list, the clone pool, the slot
 * index and the current qualities, drops the slot's existing pair from that list and sets the
 * quality toggles. ShowItem lists clones of a checked quality whose sid is not already selected.
 * Choosing one adds it to the shared list under the slot index, calls back with the qualities and
 * closes. Each cell asks CheckEnableAdd first, which may scroll the list and decides whether the
 * pick goes through.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameEnum;

public class TreasureBluePrintSelectView : WindowBase
{
    public static readonly string path = "EquipmentPanel/treasure/ScreenSelectView";
    public static readonly MainUIStackTag stackTag = new MainUIStackTag(path);

    private GameObject m_objItem;
    private MyScrollList m_List;

    private Toggle m_toggleWhite;
    private Toggle m_toggleGreen;
    private Toggle m_toggleBlue;
    private Toggle m_togglePurple;

    private AorButton m_btnScreen;
    private AorButton m_btnClose;

    /// <summary>
    /// Panel callback, given the current qualities when an item is chosen.
    /// </summary>
    private YoukiaCore.CallBack<List<ItemQuality>> m_callBack_screen;
    /// <summary>
    /// Filter for the listing; toggle listeners change it directly and the screen button rebuilds
    /// it.
    /// </summary>
    private List<ItemQuality> m_nQualities = new List<ItemQuality>();
    private List<ItemData> m_allItem = new List<ItemData>();

    /// <summary>
    /// The panel's own selection list, received by reference, so the removal in init and the
    /// addition on pick are seen by the panel.
    /// </summary>
    private List<KeyValuePair<int, ItemData>> m_nNowList = new List<KeyValuePair<int, ItemData>>();
    /// <summary>
    /// Slot being filled; becomes the key of the new pair.
    /// </summary>
    private int m_nNowIndex = 0;

    /// <summary>
    /// Clones currently listed, indexed by RefreshItem.
    /// </summary>
    private List<ItemData> m_nNoSelectDataList = new List<ItemData>();

    private Text m_txtRemarks;

    void Awake()
    {
        InitUI();
        GameUtils.SetMaskCanClose(gameObject, true);

    }

    void InitUI()
    {
        m_objItem = GetWidget("Item");

        m_List = GetComponent<MyScrollList>("scrollList");

        m_toggleWhite = GetComponent<Toggle>("QualityWhite");
        m_toggleGreen = GetComponent<Toggle>("QualityGreen");
        m_toggleBlue = GetComponent<Toggle>("QualityBlue");
        m_togglePurple = GetComponent<Toggle>("QualityPurple");

        addToggle(m_toggleWhite, ItemQuality.gray);
        addToggle(m_toggleGreen, ItemQuality.green);
        addToggle(m_toggleBlue, ItemQuality.blue);
        addToggle(m_togglePurple, ItemQuality.purple);

        m_btnScreen = GameUtils.GetChild<AorButton>(gameObject, "BtnSure", true);
        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "BtnClose", true);

        m_btnScreen.onClick.AddListener(OnScreenClick);
        m_btnClose.onClick.AddListener(() => close());

        m_txtRemarks = GameUtils.GetChild<Text>(gameObject, "txtRemarks", true);
    }

    public override void init(params object[] _params)
    {
        base.init(_params);

        // Each parameter is applied only when not null; position 3 is unboxed as an int.
        if (_params[0] != null)
        {
            m_callBack_screen = _params[0] as YoukiaCore.CallBack<List<ItemQuality>>;
        }

        if (_params[1] != null)
        {
            m_nNowList = _params[1] as List<KeyValuePair<int, ItemData>>;
        }

        if (_params[2] != null)
        {
            m_allItem = _params[2] as List<ItemData>;
        }

        if (_params[3] != null)
        {
            m_nNowIndex = (int)_params[3];

            // Drops the pair already in this slot so its sid no longer hides clones in the listing
            // and the new pick takes its place; only the first pair with that key is removed.
            for (int i = 0; i < m_nNowList.Count; i++)
            {
                if (m_nNowList[i].Key.Equals(m_nNowIndex))
                {
                    m_nNowList.RemoveAt(i);
                    break;
                }
            }
        }

        if (_params[4] != null)
        {
            List<ItemQuality> qualityList = _params[4] as List<ItemQuality>;
            // Setting isOn fires the toggle listener when the state changes, which may already add
            // the quality, so the Contains check below keeps a single copy.
            for (int i = 0; i < qualityList.Count; i++)
            {
                switch (qualityList[i])
                {
                    case ItemQuality.gray:

                        m_toggleWhite.isOn = true;
                        break;
                    case ItemQuality.green:
                        m_toggleGreen.isOn = true;
                        break;
                    case ItemQuality.blue:
                        m_toggleBlue.isOn = true;
                        break;
                    case ItemQuality.purple:
                        m_togglePurple.isOn = true;
                        break;
                }

                if (!m_nQualities.Contains(qualityList[i]))
                    m_nQualities.Add(qualityList[i]);
            }
        }

        ShowItem();
    }

    private void ShowItem()
    {
        m_nNoSelectDataList.Clear();

        for (int i = 0; i < m_allItem.Count; i++)
        {
            if (!m_nQualities.Contains((ItemQuality)m_allItem[i].baseData.quality))
            {
                continue;
            }

            // Any selected pair with the same sid hides every clone of that sid, e.g. once one of
            // three clones of sid 101 is chosen none of the three is listed; Find returns the
            // default pair when nothing matches, and only then is the clone listed.
            var result = m_nNowList.Find((a)=>{
                return a.Value.sid.Equals(m_allItem[i].sid);
            });

            if (result.Equals(default(KeyValuePair<int, ItemData>)))
            {
                m_nNoSelectDataList.Add(m_allItem[i]);
            }
        }

        m_List.StartUpdataDragInfo(m_nNoSelectDataList.Count, RefreshItem, m_objItem);
        m_List.ScrollPanel.MoveRelative(new Vector3(1500, 0));
    }

    private void RefreshItem(Transform trans, int index)
    {
        //选中回调
        YoukiaCore.CallBack<ItemData> CallBack_Select = delegate(ItemData data)
        {
            // A pick adds the clone under the slot index to the shared list and reports the
            // qualities; without a callback the window only closes.
            if (null != m_callBack_screen)
            {
                KeyValuePair<int, ItemData> select = new KeyValuePair<int, ItemData>(m_nNowIndex, data);

                m_nNowList.Add(select);
                m_callBack_screen(m_nQualities);
            }

            close();
        };

        TreasureBluePrintItem item = trans.GetComponent<TreasureBluePrintItem>();
        item.InitData(m_nNoSelectDataList[index], false, CallBack_Select, this);
    }

    private void OnScreenClick()
    {
        // Rebuilds the filter from the four toggles in a fixed order and refreshes; toggle changes
        // alone update m_nQualities but not the listing.
        m_nQualities.Clear();

        if (m_toggleWhite.isOn)
            m_nQualities.Add(ItemQuality.gray);
        if (m_toggleGreen.isOn)
            m_nQualities.Add(ItemQuality.green);
        if (m_toggleBlue.isOn)
            m_nQualities.Add(ItemQuality.blue);
        if (m_togglePurple.isOn)
            m_nQualities.Add(ItemQuality.purple);

        ShowItem();
    }

    /// <summary>
    /// Keeps m_nQualities in step with a toggle: switching on adds the quality, switching off
    /// removes its first occurrence.
    /// </summary>
    private void addToggle(Toggle toggle, ItemQuality quality)
    {
        toggle.onValueChanged.AddListener((bChanged) =>
        {
            if (bChanged)
            {
                m_nQualities.Add(quality);
            }
            else
            {
                m_nQualities.Remove(quality);
            }
        });
    }

    /// <summary>
    /// Uses the scroll grid's layout values to decide whether a pick may go through, scrolling so
    /// the row for the next selection index comes into view. It refuses when there is no start
    /// position, when the adjusted selection count is negative, or when the needed row has no grid
    /// transform.
    /// </summary>
    public bool CheckEnableAdd(bool adAllow, ItemData itemSelect)
    {
        //行数
        int rowCount = MyColliderHelper.num_horizontal;
        //列数
        int columnCount = MyColliderHelper.num_vertical;
        //第几个开始显示
        int startCreatePos = MyColliderHelper.beginPos;
        if (startCreatePos < 0)
            return false;

        int rowHeight = MyColliderHelper.item_height;
        int columnWidth = MyColliderHelper.item_width;
        int subHeight = MyColliderHelper.sub_height;
        int subWidth = MyColliderHelper.sub_width;

        int num = startCreatePos;
        int num2 = m_nNowList.Count;
        int maxRange = Mathf.Min(num + (rowCount * columnCount), m_allItem.Count);
        // For a non-negative start the remainder test below always passes, so mtStartRow ends as
        // num / columnCount + 1, e.g. num 7 with columnCount 3 gives 3.
        int mtStartRow = num / columnCount;

        if((num - mtStartRow*columnCount) >=0)
            mtStartRow++;

        // 1.不允许下架的时候
        if (!adAllow)
        {
            // With adAllow false the selection count is taken as one smaller; a result below zero
            // refuses the pick.
            num2--;
        }

        // 2. 不合法的f情况
        if (num2 < 0)
        {
            return false;

        }

        // 3.因为唯一id建立的是从0开始的索引，所以跟位置计算有关系
        int nNeedStartROw = num2 / columnCount + mtStartRow;

        // Row needed for the next entry, e.g. 10 selected with columnCount 3 and mtStartRow 1
        // gives 10 / 3 + 1 = 4; a zero row is raised to 1.
        if (0 == nNeedStartROw)
        {
            nNeedStartROw = 1;
        }

        // Row just past the visible block by the same rule, e.g. num 0, rowCount 2, columnCount 3
        // gives 6 / 3 + 1 = 3.
        int mtEndRow = (num + rowCount * columnCount) / columnCount;

        if ((num + rowCount * columnCount) - mtEndRow * columnCount >= 0)
        {
            mtEndRow++;
        }

        // 4.累加一个后没有超过最大范围的情况
        // 4.1>超过最大范围
        if (mtEndRow < nNeedStartROw)
        {
            // The needed row lies past that block: scroll by value rows plus the gaps between
            // them; with the numbers above value is 4 - 3 = 1 and the move is one rowHeight.
            int value = nNeedStartROw - mtEndRow;
            //向下滚动 1行
            float moveValue = rowHeight * value + subHeight * (value - 1);
            // 滚动后数据大于数据总数的时候
            int endAddRow = value - nNeedStartROw + mtStartRow;
            // With those numbers endAddRow is 1 - 4 + 1 = -2, so with 20 items maxRange is 6 and
            // endCount 0, which skips the trim below.
            int endCount = maxRange + endAddRow * columnCount;

            if (endCount > m_allItem.Count)
            {
                // An overshoot past the item total cuts the move by whole rows rounded up, e.g. an
                // overshoot of 4 with columnCount 3 removes two rows of height plus gap.
                int refreshRow = endCount - m_allItem.Count;

                if (refreshRow % columnCount > 0)
                {
                    refreshRow = refreshRow / columnCount + 1;
                }
                else
                {
                    refreshRow = refreshRow / columnCount;
                }

                moveValue -= Mathf.FloorToInt(refreshRow) * (rowHeight + subHeight);
            }

            m_List.ScrollPanel.MoveRelative(new Vector3(0, moveValue));

            return true;
        }
        else
        {
            // 4.2>没有超过最大范围
            if (m_List.gridManager.getTransform(nNeedStartROw - mtStartRow) != null)
            {
                // Reached only when the needed row has a grid transform: the panel moves by the y
                // offset between itself and the row before it, and the pick is allowed.
                Vector3 newPos = m_List.gridManager.getTransform(nNeedStartROw - 1 - mtStartRow).localPosition;

                Vector3 offset = m_List.ScrollPanel.transform.localPosition - newPos;

                m_List.ScrollPanel.MoveRelative(new Vector3(0, offset.y));
                return true;
            }
            else
            {
                // No grid transform for that row refuses the pick.
                return false;
            }
        }
    }
}
