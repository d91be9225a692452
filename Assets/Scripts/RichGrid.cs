/*
 * Places a component's children in a row or column, where each child keeps its own size.
 * GetChildList gathers the children, attaches a ContentSizeFitter and LayoutElement set up for the
 * flow direction, and sorts them. ResetPosition then places each child by adding up the sizes of
 * the children before it, wrapping after maxPerLine items and recording sumHeight. Reposition is
 * the entry point. A pending mReposition is turned into bInternalReposition, so the first pass
 * skips layout and OnUpdate's second call performs it. ForceRefresh keeps this cycle going, and
 * NeedAutoUpdateParentSize copies the resulting height to a container.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
/// <summary>
/// Lays out child objects in a grid format.
/// you can put gird with any object of different size in a timer
/// </summary>
class RichGrid : MonoSwitch
{
    /// <summary>
    /// Sets the direction of flow: the two horizontal values advance along x and wrap downward, and
    /// the two vertical values advance along y and wrap sideways.
    /// </summary>
    public enum RichPivot
    {
        TopBottom = 0,
        BottomTop = 1,
        LeftRight = 2,
        RightLeft = 3,
    }

    public enum Sorting
    {
        None = 0,
        Alphabetic = 1,
        Horizontal = 2,
        Vertical = 3,
        Custom = 4,
    }

    public Sorting sorting = Sorting.None;
    public RichPivot pivot = RichPivot.TopBottom;

    /// <summary>
    /// Fixed spacing multiplied by the column or row index and added on top of the summed child
    /// sizes.
    /// </summary>
    public float cellWidth = 200f;

    public float cellHeight = 200f;
    /// <summary>
    /// Minimum size given to children that have no sized Image or Text, and only when their
    /// LayoutElement minimum is still 0.
    /// </summary>
    public float miniWidth = 200f;

    public float miniHeight = 200f;
    public bool ForceRefresh = false;

    public bool hideInactive = true;

    /// <summary>
    /// A value of 0 or less never wraps, so everything stays on one line.
    /// </summary>
    public int maxPerLine = 0;

    public bool NeedAutoUpdateParentSize = false;
    [HideInInspector]
    public bool animateSmoothly = false;
    [HideInInspector]
    public bool keepWithinPanel = false;

    [HideInInspector][SerializeField]
    private bool sorted = false;

    public delegate void OnReposition();
    public OnReposition onReposition;

    public System.Comparison<Transform> onCustomSort;

    protected bool mReposition = false;
    protected bool mInitDone = false;
    private bool bInternalReposition = false;
    public RectTransform m_rectTransform;
    /// <summary>
    /// Whether the grid will be repositioned on the next update
    /// </summary>

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                // The component is enabled so that OnUpdate runs the two-pass Reposition.
                enabled = true;
            }
        }
    }


    /// <summary>
    /// Get a list of all the grid's children.
    /// </summary>

    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;

        List<Transform> list = new List<Transform>();

        for (int i = 0; i < myTrans.childCount; ++i)
        {
			Transform t = myTrans.GetChild(i);

			// When hideInactive is false, every child is taken, including inactive ones.
			if (!hideInactive || (t && t.gameObject.activeSelf))
			{
                var layout = t.GetComponent<UnityEngine.UI.ContentSizeFitter>();
                if (layout == null)
                {
                    layout = t.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
                }
                // The size along the flow direction follows preferred content size, and the other
                // axis is left unconstrained.
                if (pivot == RichPivot.LeftRight || pivot == RichPivot.RightLeft)
                {
                    layout.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
                    layout.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
                }
                if (pivot == RichPivot.TopBottom || pivot == RichPivot.BottomTop)
                {
                    layout.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
                    layout.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
                }
                var layoutElement = t.GetComponent<UnityEngine.UI.LayoutElement>();
                if (layoutElement == null)
                {
                    layoutElement = t.gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
                }
                // Sized images and text supply their own preferred size, so the minimums are
                // zeroed. Other children get the fallback minimum, but a nonzero preset minimum is
                // kept.
                if ((t.GetComponent<UnityEngine.UI.Image>() != null
                     && t.GetComponent<UnityEngine.UI.Image>().preferredHeight > 0
                     && t.GetComponent<UnityEngine.UI.Image>().preferredWidth > 0)
                    || t.GetComponent<UnityEngine.UI.Text>() != null)
                {
                    layoutElement.minHeight = 0;
                    layoutElement.minWidth = 0;

                }
                else
                {
                    if (layoutElement.minHeight == 0)
                    {
                        layoutElement.minHeight = miniHeight;
                    }
                    if (layoutElement.minWidth == 0)
                    {
                        layoutElement.minWidth = miniWidth;
                    }
                }
                list.Add(t);
            }
		}

        if (sorting != Sorting.None)
        {
            if (sorting == Sorting.Alphabetic) list.Sort(SortByName);
            else if (sorting == Sorting.Horizontal) list.Sort(SortHorizontal);
            else if (sorting == Sorting.Vertical) list.Sort(SortVertical);
            else if (onCustomSort != null) list.Sort(onCustomSort);
            else Sort(list);
        }
        return list;
    }

    /// <summary>
    /// Get the specified child.
    /// </summary>

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return (index < list.Count) ? list[index] : null;
    }
    /// <summary>
    /// Get the index of the specified transform.
    /// </summary>
    public int GetIndex(Transform trans)
    {
        return GetChildList().IndexOf(trans);
    }

    /// <summary>
    /// Add a new child to the table, sorting it afterwards.
    /// <summary>
    public void AddChild(Transform trans)
    {
        AddChild(trans, true);
    }

    /// <summary>
    /// Add a new child to the table, optionally sorting it afterwards.
    /// </summary>
    public void AddChild(Transform trans, bool sort)
    {
        if (trans != null)
        {
            // The child is reparented and all children are laid out at once.
            trans.SetParent(transform);
            ResetPosition(GetChildList());
        }
    }

    /// <summary>
    /// Remove the specified child from the grid.
    /// </summary>
    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        // Only the returned list loses t, and the transform stays parented, so this pass simply
        // leaves it out.
        if (list.Remove(t))
        {
            ResetPosition(list);
            return true;
        }
        return false;
    }

    protected virtual void Init()
    {
        mInitDone = true;
    }

    protected override void Initialization()
    {
        if (!mInitDone) Init();

        // The first layout runs with animateSmoothly off and then restores the inspector value.
        bool smooth = animateSmoothly;
        animateSmoothly = false;
        Reposition();
        animateSmoothly = smooth;
        // The component stays enabled only if a deferred pass is pending.
        if (!bInternalReposition)
        {
            enabled = false;
        }
    }

    protected override void OnUpdate()
    {
        // With mReposition set, this call only arms bInternalReposition, and the call just below
        // performs the layout in the same update.
        if (mReposition) Reposition();
        if (bInternalReposition)
        {
            bInternalReposition = false;
            Reposition();
        }
        // The component switches itself off after one pass unless ForceRefresh re-arms it.
        enabled = false;
        if (ForceRefresh)
        {
            mReposition = true;
            enabled = true;
        }
        else
        {
            enabled = false;
        }

        base.OnUpdate();
    }

    /// <summary>
    /// Want to update the drawer? Call this function.
    /// </summary>
    void OnValidate()
    {
        // Unity calls this on inspector changes, and the layout is only redrawn in edit mode.
        if (!Application.isPlaying && gameObject.activeSelf)
        {
            Reposition();
        }
    }

    /// <summary>
    /// Sort function used to sort items alphabetically.
    /// </summary>
    static public int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name);
    }

    /// <summary>
    /// Sort function used to sort items horizontally.
    /// </summary>
    static public int SortHorizontal(Transform a, Transform b)
    {
        return a.localPosition.x.CompareTo(b.localPosition.x);
    }

    /// <summary>
    /// Sort function used to sort items vertically.
    /// </summary>
    static public int SortVertical(Transform a, Transform b)
    {
        return b.localPosition.y.CompareTo(a.localPosition.y);
    }

    /// <summary>
    /// Sort the child list. Override this function if you want custom sorting.
    /// </summary>
    protected virtual void Sort(List<Transform> list)
    {

    }

    /// <summary>
    /// Recalculate the positions of all elements within the list.
    /// </summary>
    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        if (Application.isPlaying && !mInitDone && gameObject.activeSelf) Init();

        if (sorted)
        {
            sorted = false;
            if (sorting == Sorting.None)
                sorting = Sorting.Alphabetic;
        }
        if (!mInitDone) Init();

        List<Transform> t = GetChildList();

        // A requested reposition is deferred one call; see OnUpdate.
        if (mReposition)
        {
            mReposition = false;
            bInternalReposition = true;
        }

        if (!bInternalReposition)
        {

            ResetPosition(t);

            if (keepWithinPanel)
            {
                ConstrainWithinPanel();
            }

            if (onReposition != null) onReposition();

            if (NeedAutoUpdateParentSize)
            {
                UpdateScrollContent();
            }
        }
    }

    public void ConstrainWithinPanel()
    {
     
    }
    private float sumHeight;
    public float GetSumHeight()
    {
        return sumHeight;
    }
    /// <summary>
    /// Actual repositioning logic.
    /// </summary>
    protected void ResetPosition(List<Transform> list)
    {
        mReposition = false;
        sumHeight = 0;
        // Calculate the number of columns and rows
        int x = 0;
        int y = 0;
        int maxPerLine = this.maxPerLine;

        // Arrange all child elements
        Vector2 sumSize = Vector3.zero;
        Vector3 pos = Vector3.zero;
        Vector2 offestwidth = Vector2.zero;
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            Transform t = list[i];
            // The layout is rebuilt before sizeDelta is read, so the ContentSizeFitter's result is
            // used.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(t.GetComponent<RectTransform>());
            float depth = t.localPosition.z;
            offestwidth = t.GetComponent<RectTransform>().sizeDelta;
            if (pivot == RichPivot.LeftRight)
            {

                // In LeftRight with cellWidth 200, maxPerLine 2 and widths 100 and 60, the first
                // child lands at x=50. The second lands at 200+100+30=330, and the third wraps to
                // x=50, y=-200.
                pos = new Vector3(cellWidth * x + sumSize.x, -cellHeight * y, depth);
                // Each child is shifted by half its own size along the flow direction.
                offestwidth = new Vector2(offestwidth.x * 0.5f, 0);
            }
            else if (pivot == RichPivot.RightLeft)
            {
                pos = new Vector3(cellWidth * x - sumSize.x, -cellHeight * y, depth);
                offestwidth = new Vector2(offestwidth.x * -0.5f, 0);
            }
            else if (pivot == RichPivot.TopBottom)
            {
                // In TopBottom with cellHeight 200, no wrap and heights 40 and 60, the children
                // land at y=-20 and y=-200-40-30=-270.
                pos = new Vector3(cellWidth * y, -cellHeight * x - sumSize.y, depth);
                offestwidth = new Vector2(0, offestwidth.y * -0.5f);
            }
            else if (pivot == RichPivot.BottomTop)
            {
                pos = new Vector3(cellWidth * y, cellHeight * x + sumSize.y, depth);
                offestwidth = new Vector2(0, offestwidth.y * 0.5f);
            }
            sumSize += t.GetComponent<RectTransform>().sizeDelta;
            t.localPosition =new Vector3(pos.x + offestwidth.x, pos.y + offestwidth.y, pos.z);
            // The value is overwritten for every child, so it ends as the extent of the last
            // placed child: 270+30=300 in the TopBottom example.
            sumHeight = Mathf.Abs(t.localPosition.y)+Mathf.Abs(t.GetComponent<RectTransform>().sizeDelta.y*0.5f);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
                // The size sum restarts for each new line, while cellWidth or cellHeight times the
                // index still spaces the lines apart.
                sumSize = Vector2.zero;
            }
        }
    }
    private void UpdateScrollContent()
    {
        // The grid's own width is kept, and the height becomes sumHeight. The size goes to
        // m_rectTransform when it is assigned, and otherwise to the parent if the parent has a
        // RectTransform.
        var sizeSd = new Vector2(this.GetComponent<RectTransform>().sizeDelta.x, this.GetSumHeight());
        if (m_rectTransform == null)
        {
            if (this.transform.parent != null && this.transform.parent.GetComponent<RectTransform>() != null)
            {
                this.transform.parent.GetComponent<RectTransform>().sizeDelta = sizeSd;
            }
        }
        else
        {
            this.m_rectTransform.sizeDelta = sizeSd;
        }
    }
    public void SetIfForceRefresh(bool bForceRefresh)
    {
        // Enabling the component starts the refresh cycle, and disabling it stops updates
        // immediately.
        if (bForceRefresh)
        {
            ForceRefresh = true;
            enabled = true;
        }
        else
        {
            ForceRefresh = false;
            enabled = false;
        }
    }
}
