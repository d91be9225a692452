/*
 * Runs a recycling scroll list on a Unity ScrollRect. Only a fixed pool of item objects lives
 * under a GridLayoutGroup: enough for the visible rows plus ShowOffect spare rows. Each item is
 * bound to a data index through the UpItem callback. StartUpdataDragInfo records the count and
 * callback, sizes the content, then restarts the InitItemGameObjectList coroutine, which creates
 * or reuses items and places them by hand with the grid layout disabled. Each frame OnUpdate reads
 * the content offset and moves the first or last row of items to the opposite end, rebinding them.
 * Data index d lives in pool slot d % loopcount, and each item's name holds its current data
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;

public class MyScrollList : AorUIComponent
{
    /// <summary>
    /// When true, SortItemSiblingIndex reorders siblings so later data indices draw beneath earlier
    /// ones; otherwise sibling order is left alone.
    /// </summary>
    public bool ItemSortIsInverse;

    [SerializeField]
    private int index = 0;

    public Action<int, GameObject> CustomDrawListItem;
    public GameObject itemPref;

    private ScrollRect view;
    private GridLayoutGroup grid;
    /// <summary>
    /// Number of data entries; items whose data index is at or above it are deactivated instead of
    /// bound.
    /// </summary>
    private int dataCount;

    public List<GameObject> Items;

    public ScrollItemLoadType ItemLoadType
    {
        get { return itemLoadType; }
        set { itemLoadType = value; }
    }

    private ScrollItemLoadType itemLoadType = ScrollItemLoadType.Line;

    /// <summary>
    /// Binding callback taking an item's transform and its data index, called whenever an item
    /// takes a new index within range.
    /// </summary>
    private Action<Transform, int> UpItem;

    public Action InitItemFinish;
    public Action FirstInitItemFinish;

    public bool alwaysEnableScroll = false;

    /// <summary>
    /// Set while InitItemGameObjectList runs; OnUpdate skips scrolling and OnEnable restarts the
    /// build while it is true.
    /// </summary>
    bool InInit = false;
    public bool IsInitNotDrag;

    /// <summary>
    /// m_targetCount is min(data count, loopcount); m_currentCount counts items delivered by pooled
    /// asynchronous loads, and FirstInitItemFinish fires when they meet.
    /// </summary>
    int m_targetCount;

    int m_currentCount;

    string prefPath;

    // 刷新数据
    int jumpIndex = 0;

    // 滑动动画
    long realTime;
    /// <summary>
    /// Millisecond timestamp of the previous animated frame and the time elapsed since it, both
    /// from TimeKit.CurrentTimeMillis.
    /// </summary>
    long dTime;

    /// <summary>
    /// Remaining animated distance along the scroll axis and remaining time in seconds, set by
    /// ResetItemListShow.
    /// </summary>
    float moveDis;
    float moveTime;

    /// <summary>
    /// Fraction of the top row scrolled out of view, from 0 up to below 1, updated each OnUpdate.
    /// </summary>
    public float FirstItemShowRatio;

    bool isUp;
    bool isDown;

    // 扩展，每个items提供的偏移量
    private int ShowOffect = 3;

    /////////////////////////////////////////////
    #region 当前显示的最上边Index
    public int NowIndex
    {
        get
        {
            return index;
        }
    }

    public int NowShowIndex()
    {
        // Returns a row number, not a data index: the offset along the scroll axis divided by the
        // pitch, so 250 with pitch 111 gives row 2.
        float tp = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
        float _hight = !View.horizontal ? high : weight;
        return (int)(tp / _hight);
    }
    #endregion

    #region item数量
    public int DataCount
    {
        get { return dataCount; }
    }
    #endregion

    #region item的预制
    public GameObject ItemPref
    {
        get
        {
            // Falls back to this object's first child when no prefab is assigned.
            if (itemPref == null)
            {
                itemPref = transform.GetChild(0).gameObject;
            }
            return itemPref;
        }
    }
    #endregion

    #region view
    public ScrollRect View
    {
        get
        {
            if (view == null)
            {
                view = GetComponent<ScrollRect>();
            }
            return view;
        }
    }
    #endregion

    #region grid
    private GridLayoutGroup Grid
    {
        get
        {
            if (grid == null)
            {
                // Searches inactive children too and takes the first grid found; when there is
                // none a warning is logged and null is returned.
                GridLayoutGroup[] a = View.transform.GetComponentsInChildren<GridLayoutGroup>(true);
                if (a.Length != 0)
                {
                    grid = a[0];
                }
                else
                {
                    Log.Warning("此处有多个包含GridLayoutGroup子节点,仅使用第一个");
                }
            }
            return grid;
        }
    }
    #endregion

    #region 循环区域高度
    float high
    {
        get
        {
            // Row pitch truncated and padded by one: cell 100 with spacing 10.5 gives (int)110.5 +
            // 1 = 111. The same value sizes the content and places items.
            return (int)(Grid.cellSize.y + Grid.spacing.y) + 1;
        }
    }
    #endregion

    #region 自身
    RectTransform trans
    {
        get
        {
            return GetComponent<RectTransform>();
        }
    }

    #endregion

    #region 循环区域宽度
    float weight
    {
        get
        {
            // Column pitch by the same rule: cell 90 plus spacing 10 gives 101.
            return (int)(Grid.cellSize.x + Grid.spacing.x) + 1;
        }
    }
    #endregion

    #region scrollview内能装下的item数量
    public int loopcount
    {
        get
        {
            int tp = 0;
            if (View.horizontal)
            {
                // Whole rows fitting the viewport, plus ShowOffect spare rows, times items per
                // row: a 500-high view with pitch 111 and two per row gives (4 + 3) * 2 = 14.
                tp = (int)(trans.rect.width / weight);
            }
            else if (View.vertical)
            {
                tp = (int)(trans.rect.height / high);
            }

            return (tp + ShowOffect) * wcount;
        }
    }
    #endregion

    #region 单行/列item数量
    public int wcount
    {
        get
        {
            // Items per row in a vertical list or per column in a horizontal one, read from the
            // grid's constraint count.
            return Grid.constraintCount;
        }
    }
    #endregion

    #region 添加新行/列移动方向
    Vector3 move
    {
        get
        {
            // Main-axis unit vector; the content offset for a row is pitch * row times this, and
            // SetItemPosition places items along its negation.
            Vector3 tp = Vector3.zero;

            if (View.horizontal)
            {
                tp = Vector3.left;
            }
            else if (View.vertical)
            {
                tp = Vector3.up;
            }

            return tp;
        }
    }
    #endregion

    #region 相同行/列cell移动方向
    Vector3 cellmove
    {
        get
        {
            // Cross-axis unit vector used to spread the items that share one row or column.
            Vector3 tp = Vector3.zero;

            if (View.horizontal)
            {
                tp = Vector3.down;
            }
            else if (View.vertical)
            {
                tp = Vector3.right;
            }

            return tp;
        }
    }
    #endregion

    #region 延迟开启流程

    public void DelayStartUpdataDragInfo(int datacount, Action<Transform, int> up, string _prefPath = null, int _jumpIndex = 0, CallBack _AfterSetContentSize = null)
    {
        // Hands the start to GameUtils.DelayFrameExcute with a count of 1 instead of running it
        // immediately.
        GameUtils.DelayFrameExcute(1, () =>
        {
            StartUpdataDragInfo(datacount, up, _prefPath, _jumpIndex, _AfterSetContentSize);
        });
    }
    #endregion

    #region 开启流程
    public void StartUpdataDragInfo(int datacount, Action<Transform, int> up, string _prefPath = null, int _jumpIndex = 0, CallBack _AfterSetContentSize = null)
    {
        // Unity cannot start coroutines on an inactive GameObject, so the call is dropped while
        // the list is hidden.
        if (!gameObject.activeInHierarchy)
            return;

        m_targetCount = Mathf.Min(datacount, loopcount);
        m_currentCount = 0;

        // The grid layout stays off so it does not overwrite the positions set by SetItemPosition.
        Grid.enabled = false;
        dataCount = datacount;
        prefPath = _prefPath;

        jumpIndex = _jumpIndex;
        UpItem = up;
        // Inertia is off while items are rebuilt and is restored to 0.135 when the build finishes.
        View.decelerationRate = 0;

        if (!alwaysEnableScroll && !IsInitNotDrag)
        {
            // Dragging is allowed only when the data exceeds the visible count: with 14 pooled
            // items and 3 spare rows of 2, more than 8 entries are needed.
            View.enabled = datacount > loopcount - wcount * ShowOffect;
        }

        setPanelSize(_AfterSetContentSize);

        if (Items != null)
        {
            // Hides pooled items the new count will not fill, so stale content does not show
            // before the coroutine rebinds them.
            int minCount = Mathf.Min(loopcount, dataCount);
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null)
                {
                    Items[i].SetActive(i < minCount);
                }
            }
        }

        // Stopping by name cancels passes started with a string, so an older pass does not keep
        // rebinding the pool.
        StopCoroutine("RefreshItem");
        StopCoroutine("InitItemGameObjectList");

        StartCoroutine("InitItemGameObjectList");
    }
    #endregion

    #region 界面恢复流程
    protected override void OnEnable()
    {
        base.OnEnable();

        // Unity stops coroutines when the object is disabled, so an interrupted build restarts
        // from the beginning on re-enable.
        if (InInit)
        {
            StartCoroutine("InitItemGameObjectList");
        }
    }
    #endregion

    #region 初始化item
    IEnumerator InitItemGameObjectList()
    {
        InInit = true;

        yield return null;

        if (IsInitNotDrag)
            View.enabled = false;

        if (Items == null)
        {
            Items = new List<GameObject>();
        }

        Items = GameUtils.SetListSize<GameObject>(Items, loopcount);

        int jumpInd = GetJumpTrueIndex(jumpIndex);

        // 需要初始化的数量
        int newItemCount = 0;

        // Shifts the start back so the pass covers real indices where possible. With 20 entries,
        // 14 pooled and jumpInd 10, only 10 entries remain, so 4 is subtracted and indices 6 to 19
        // are built. With fewer entries than the pool, building starts at 0.
        if (dataCount < loopcount)
        {
            newItemCount = jumpInd;
        }
        else
        {
            int mod = dataCount - jumpInd;
            if (mod < loopcount)
            {
                newItemCount = loopcount - mod;
            }
        }

        // Data index where the last full screen begins: 20 entries with 8 visible gives 12. A
        // requested jump at or past it scrolls straight to the end instead of to a row offset.
        int initFinishDataIndex = dataCount - (loopcount - ShowOffect * wcount);

        if (initFinishDataIndex > 0 && jumpIndex >= initFinishDataIndex)
        {
            if (View.vertical)
            {
                View.verticalNormalizedPosition = 0f;
            }
            if (View.horizontal)
            {
                View.horizontalNormalizedPosition = 1f;
            }
        }
        else
        {
            float _hight = !View.horizontal ? high : weight;
            // Otherwise the content is offset by whole rows: jumpInd 12 with two per row and pitch
            // 111 puts it 666 units along move.
            Grid.GetComponent<RectTransform>().anchoredPosition = (jumpInd / wcount) * _hight * move;
        }

        for (int i = 0; i < loopcount; i++)
        {
            // Data index tampIndex goes into slot tampIndex % loopcount, so the window start can
            // fall anywhere in the pool.
            int tampIndex = jumpInd + i - newItemCount;
            int _index1 = tampIndex % loopcount;
            SetItem(tampIndex, _index1, prefPath);

            SortItemSiblingIndex(tampIndex);

            // Single yields after each item and Line after each full row, spreading the work over
            // frames; any other value builds everything in one frame.
            switch (this.ItemLoadType)
            {
                case ScrollItemLoadType.Single:
                    yield return null;
                    break;
                case ScrollItemLoadType.Line:
                    if (tampIndex != 0 && (tampIndex % wcount) == (wcount - 1))
                        yield return null;
                    break;
            }
        }

        // With IsInitNotDrag, dragging was held off during the build and is now set by the same
        // visible-count rule as at start.
        if (IsInitNotDrag)
            View.enabled = dataCount > loopcount - wcount * ShowOffect;

        yield return null;

        View.decelerationRate = 0.135f;
        // index is only set once the build is complete; OnUpdate stays idle until InInit clears.
        index = jumpInd;

        if (InitItemFinish != null)
            InitItemFinish();

        InInit = false;
        GameUtils.AddCanvasGroup(transform);
    }
    #endregion

    #region 设定item
    private void SetItem(int tampIndex, int _index1, string prefPath)
    {
        #region 加载预制
        // An empty slot gets a new item: from the pool asynchronously when a path is given,
        // otherwise by instantiating ItemPref at once. A filled slot is only rebound.
        if (Items[tampIndex % loopcount] == null)
        {
            if (!string.IsNullOrEmpty(prefPath))
            {
                AorUIAssetLoader.LoadPrefabFromPool(prefPath, (go) =>
                {
                    // The load can finish after this list is destroyed; the delivered object is
                    // then destroyed instead of parented.
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(go);
                        return;
                    }

                    //生成
                    go.SetActive(true);

                    // 添加到Grid底下
                    go.transform.SetParent(Grid.transform, false);
                    go.transform.localScale = Vector3.one;

                    // Anchors the item at the top-left and sizes it to one grid cell.
                    go.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                    go.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                    go.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);

                    Items[_index1] = go;

                    // The name records the bound data index; RefreshItem parses it back.
                    go.name = tampIndex.ToString();
                    go.SetActive(tampIndex < dataCount);

                    if (tampIndex < dataCount)
                    {
                        UpItem(Items[_index1].transform, tampIndex);
                    }

                    SetItemPosition(Items[_index1].transform, tampIndex);

                    m_currentCount++;

                    // Fires once the count of asynchronously delivered items reaches
                    // m_targetCount.
                    if (m_currentCount == m_targetCount && FirstInitItemFinish != null)
                    {
                        FirstInitItemFinish();
                    }
                });
            }
            else
            {
                GameObject go = AorUIAssetLoader.Instantiate(ItemPref);

                go.SetActive(true);

                // 添加到Grid底下
                go.transform.SetParent(Grid.transform, false);

                go.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                go.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);

                // Appends when the list is shorter than the slot, otherwise replaces the entry.
                if (_index1 + 1 > Items.Count)
                    Items.Add(go);
                else
                    Items[_index1] = go;
                go.name = tampIndex.ToString();
                go.SetActive(tampIndex < dataCount);

                if (tampIndex < dataCount)
                {
                    UpItem(Items[_index1].transform, tampIndex);
                }
                SetItemPosition(Items[_index1].transform, tampIndex);
            }
        }
        #endregion
        #region 替换数据
        else
        {
            Items[_index1].SetActive(true);
            Items[_index1].name = tampIndex.ToString();
            Items[_index1].SetActive(tampIndex < dataCount);

            if (tampIndex < dataCount)
            {
                UpItem(Items[_index1].transform, tampIndex);
            }

            SetItemPosition(Items[_index1].transform, tampIndex);
        }
        #endregion
    }
    #endregion

    #region 设置区域大小
    private void setPanelSize(CallBack _AfterSetContentSize = null)
    {
        Vector2 tp = Vector2.zero;
        // Cross axis is pitch times items per row minus one spacing; main axis is pitch times
        // ceil(count / items per row) minus one spacing. Five entries, two per row, pitch 111 and
        // spacing 10.5 give 111 * 3 - 10.5 = 322.5.
        tp.x = (View.horizontal ? high : weight) * wcount - (View.horizontal ? Grid.spacing.y : Grid.spacing.x);
        tp.y = (View.horizontal ? weight : high) * Mathf.CeilToInt((float)dataCount / (float)wcount) - (View.horizontal ? Grid.spacing.x : Grid.spacing.y);
        // For horizontal lists the values were computed as cross then main, so they are swapped
        // into width and height.
        if (View.horizontal)
        {
            float temp = tp.x;
            tp.x = tp.y;
            tp.y = temp;
        }
        Grid.GetComponent<RectTransform>().sizeDelta = tp;

        // 设置容器大小后
        if (_AfterSetContentSize != null)
        {
            _AfterSetContentSize();
            _AfterSetContentSize = null;
        }
    }
    #endregion

    #region 滑动动画
    private void MoveAnim()
    {
        // Nothing to animate once no distance is left or time is negative; dTime is cleared.
        if (moveDis == 0 || moveTime < 0)
        {
            dTime = 0;
            return;
        }

        if (realTime > 0)
        {
            dTime = TimeKit.CurrentTimeMillis() - realTime;
        }

        realTime = TimeKit.CurrentTimeMillis();

        // With no earlier timestamp the first frame only records the time.
        if (dTime == 0)
        {
            return;
        }

        float nowDis = View.horizontal ? -Grid.transform.localPosition.x : Grid.transform.localPosition.y;

        // 目标移动位置

        Vector3 tpDis = Grid.transform.localPosition + ((View.horizontal ? Vector3.right : Vector3.up) * moveDis);

        // Lerps by the share of remaining time this frame used. 300 units over 0.5 s with a 50 ms
        // frame moves 30, leaving 270 over 0.45 s, so speed stays constant. Lerp clamps at 1, so
        // an overrun lands on the target and the negative time ends the animation next frame.
        Vector3 tp = Vector3.Lerp(Grid.transform.localPosition, tpDis, dTime / (moveTime * 1000));

        // 超出边界
        if ((View.horizontal && tp.x <= 0) || (View.vertical && tp.y <= 0))
        {
            moveDis = 0;
            moveTime = 0;
            return;
        }

        Grid.transform.localPosition = tp;

        moveDis = (View.horizontal ? tpDis.x - Grid.transform.localPosition.x : tpDis.y - Grid.transform.localPosition.y);

        moveTime -= ((dTime / 1000f));
    }
    #endregion

    #region 更新内容
    /// <summary>
    ///  下滑使内容向上滚动
    ///  上滑使内容向下滚动
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        // No scrolling work until the build finishes and a pool exists.
        if (InInit || Items == null || Items.Count <= 0)
            return;

        MoveAnim();

        float nowDis = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
        float _hight = !View.horizontal ? high : weight;

        // 将进当前显示的行数
        int nowInd = (int)(nowDis / _hight);

        // An offset of 166.5 with pitch 111 gives row 1 and a ratio of 0.5.
        FirstItemShowRatio = (nowDis % _hight) / _hight;

        // A negative row means the content is pulled past its start.
        if (nowInd == index || nowInd < 0)
        {
            return;
        }

        // Keeps the grid layout off while items are repositioned by hand.
        Grid.enabled = false;

        do
        {
            // 向上轮动
            isUp = nowDis > ((index / wcount) + 1) * _hight && (index + loopcount) < dataCount;

            // Forward: once the offset passes the end of the window's first row and data exists
            // past the window, the first row's slots take indices from index + loopcount. With two
            // per row, 14 pooled, index 0 and offset 120, slots 0 and 1 get 14 and 15, and index
            // becomes 2.
            if (isUp)
            {
                for (int i = 0; i < wcount && i < Items.Count; i++)
                {
                    int tampIndex = index + i + loopcount;
                    int _index1 = tampIndex % loopcount;

                    // A slot still waiting for its asynchronous load stops the shift with index
                    // unchanged, so the next frame tries again.
                    if (Items == null || Items.Count <= _index1 || Items[_index1] == null)
                    {
                        return;
                    }

                    SetItemPosition(Items[_index1].transform, tampIndex);
                    Items[_index1].name = tampIndex.ToString();
                    Items[_index1].SetActive(tampIndex < dataCount);

                    SortItemSiblingIndex(tampIndex);

                    if (tampIndex < dataCount)
                    {
                        UpItem(Items[_index1].transform, tampIndex);
                    }
                }

                index += wcount;
            }

            // 向下轮动
            isDown = nowDis < index / wcount * _hight && index > 0;

            // Backward: when the offset is above the window's first row and index is above 0, the
            // last row's slots take indices from index - wcount, which map to the same slots, and
            // index steps back a row.
            if (isDown)
            {
                for (int i = 0; i < wcount && i < Items.Count; i++)
                {
                    int tampIndex = index + i - wcount;
                    int _index1 = tampIndex % loopcount;
                    if (Items == null || Items.Count <= _index1 || Items[_index1] == null)
                    {
                        return;
                    }

                    SetItemPosition(Items[_index1].transform, tampIndex);
                    Items[_index1].name = tampIndex.ToString();
                    Items[_index1].SetActive(tampIndex < dataCount);

                    SortItemSiblingIndex(tampIndex);

                    if (tampIndex < dataCount)
                    {
                        UpItem(Items[_index1].transform, tampIndex);
                    }
                }

                index -= wcount;
            }

            // 如果大于两行,那就再来一次
        } while (nowInd != index && (isUp || isDown));
    }
    #endregion

    #region 判断Item是否在显示区域内
    public int IsInShowItem(int i)
    {
        // Returns 1 before the window, -1 past the last visible index, 0 otherwise: index 4, 14
        // pooled and 3 spare rows of 2 give 0 for 4 to 12.
        if (this.index > i)
        {
            return 1;
        }
        else if (i > this.index + loopcount - ShowOffect * wcount)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    #endregion

    #region 列表更新
    public void ResetItemListShow(int ind = 0, float amendment = 0, float offectTime = 0)
    {
        Grid.enabled = false;
        jumpIndex = ind;
        StopCoroutine("InitItemGameObjectList");
        StartCoroutine("InitItemGameObjectList");

        // Without a duration the list only jumps; otherwise the animation runs after the rebuild,
        // since OnUpdate waits for it.
        if (offectTime == 0)
            return;

        moveDis = amendment;
        moveTime = offectTime;
    }
    #endregion

    #region 矫正跳转的index
    private int GetJumpTrueIndex(int ind)
    {
        if (ind < 0)
            ind = 0;

        // Aligns down to a row start, steps back whole rows until the visible window ends within
        // the data, then forward until non-negative: 20 entries, 8 visible, two per row turn 15
        // into 14, then 12.
        int ret = ind;

        // 当余数不为0时
        if (ret % wcount != 0)
        {
            // 退到整数倍
            ret -= (ret % wcount);
        }

        // 区域数量比剩余item数量多,则再向前
        while (ret + loopcount - wcount * ShowOffect > dataCount)
        {
            ret -= wcount;
        }

        // 数值越界问题
        for (; ret < 0;)
        {
            // Reached when there are fewer entries than the visible count, bringing the result
            // back to the first non-negative row start.
            ret += wcount;
        }

        return ret;

    }
    #endregion

    #region 设置Item位置
    public void SetItemPosition(Transform tran, int value)
    {
        float wx = View.horizontal ? Grid.spacing.x : Grid.spacing.y;
        float wy = View.horizontal ? Grid.spacing.y : Grid.spacing.x;

        // Main-axis offset comes from the row (value / wcount) and cross-axis offset from the
        // column (value % wcount), less half a pitch and half a spacing. A vertical list with zero
        // spacing, pitches 101 by 111 and two per row puts index 3 at (151.5, -166.5).
        Vector3 tp = ((value / wcount) * (View.horizontal ? weight : high) - wx) * move;
        tp.x -= weight / 2f;
        Vector3 tp2 = ((value % wcount) * (View.horizontal ? high : weight) - wy) * cellmove;
        tp2.y -= (high / 2f);

        tp.x -= wx / 2f;
        tp2.y -= wy / 2f;

        tran.localPosition = -tp + tp2;
    }
    #endregion

    #region 设置Item层级关系
    /// <summary>
    /// 反向修改层级
    /// 使下一个item在下一层级
    /// </summary>
    public void SortItemSiblingIndex(int nowItemIdex)
    {
        int _index1 = nowItemIdex % loopcount;

        if (!ItemSortIsInverse)
        {
            return;
        }

        GameObject item = Items[_index1];
        // Sibling position is loopcount minus the distance from the window start: 14 pooled,
        // NowIndex 0 and index 3 give sibling 11.
        int index = loopcount - (nowItemIdex - this.NowIndex);
        item.transform.SetSiblingIndex(index);
    }
    #endregion

    #region 压缩Item显示
    public void RefreshAllShowItem(int _dataCount)
    {
        // Updates count, content size and dragging without moving items. When all data fits in the
        // pool, both normalized positions are set to 1 before every item is rebound.
        dataCount = _dataCount;
        setPanelSize(null);
        if (!alwaysEnableScroll)
        {
            View.enabled = dataCount > loopcount - wcount * ShowOffect;
        }

        if (dataCount < loopcount)
        {
            if (View.vertical)
            {
                View.verticalNormalizedPosition = 1f;
            }
            if (View.horizontal)
            {
                View.horizontalNormalizedPosition = 1f;
            }
        }
        RefreshAllShowItem();
    }
    public void RefreshAllShowItem()
    {
        StartCoroutine("RefreshItem");
    }

    IEnumerator RefreshItem()
    {
        setPanelSize();
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] == null)
                continue;
            // Reads the data index stored in the item's name and rebinds or hides it in place;
            // positions are not changed.
            int dataIndex = GameUtils.Str2Int(Items[i].name);

            Items[i].SetActive(dataIndex < dataCount);

            if (dataIndex < dataCount)
            {
                UpItem(Items[i].transform, dataIndex);
            }

            // Same per-item or per-row yielding as the initial build.
            switch (this.ItemLoadType)
            {
                case ScrollItemLoadType.Single:
                    yield return null;
                    break;
                case ScrollItemLoadType.Line:
                    if (i != 0 && (i % wcount) == (wcount - 1))
                        yield return null;
                    break;
            }
        }
    }
    #endregion

    public void SetDataCount(int count)
    {
        // Only the count and content size change; bound items are not refreshed.
        dataCount = count;
        setPanelSize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopCoroutine(InitItemGameObjectList());
    }
}
