/*
 * Stacks the children of this object in one column, each placed just below the summed heights of
 * the ones before it, and records the total height. GetChildList also gives each listed child a
 * ContentSizeFitter on preferred vertical size and a LayoutElement with minimum sizes. Layout is
 * driven by the enabled flag. Initialization does one immediate pass and then disables the
 * component. repositionNow or ForceRefresh enable it again, so OnUpdate reruns the layout. With
 * NeedAutoUpdateParentSize set, the total height is written into m_rectTransform, or into the
 * parent RectTransform when that field is unset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using YoukiaUnity.App;
using UnityEngine.UI;

class SimpleRichGrid : MonoSwitch
{
    public delegate void OnReposition();

    public float cellWidth = 200;
    public float cellHeight = 200;
    public float miniWidth = 200f;
    public float miniHeight = 200f;
    public bool hideInactive = true;
    public bool ForceRefresh = false;
    public bool NeedAutoUpdateParentSize = false;
    [HideInInspector]
    public bool animateSmoothly = false;
    [HideInInspector]
    public bool keepWithinPanel = false;

    public OnReposition onReposition;

    public Comparison<Transform> onCustomSort;

    /// <summary>
    /// A pending request: Reposition turns it into bInternalReposition instead of laying out right
    /// away.
    /// </summary>
    protected bool mReposition = false;
    protected bool mInitDone = false;
    /// <summary>
    /// Set when a request was deferred; OnUpdate clears it and calls Reposition again, which then
    /// does the real layout.
    /// </summary>
    bool bInternalReposition = false;

    /// <summary>
    /// Bottom of the last laid-out child, measured down from the top; ResetPosition recomputes it.
    /// </summary>
    float sumHeight = 0f;

    public RectTransform m_rectTransform;

    /// <summary>
    /// Only true has an effect: it queues a reposition and enables the component so OnUpdate
    /// handles it.
    /// </summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    #region Child list
    //把子节点返还出来
    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            // With hideInactive false, inactive children are listed and laid out too.
            if ((!hideInactive || (t && t.gameObject.activeSelf)))
            {
                ContentSizeFitter sizeCtrl = t.GetComponent<ContentSizeFitter>();
                if (sizeCtrl == null)
                {
                    sizeCtrl = t.gameObject.AddComponent<ContentSizeFitter>();
                }
                sizeCtrl.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                sizeCtrl.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                LayoutElement layEle = t.GetComponent<LayoutElement>();
                if (layEle == null)
                {
                    layEle = t.gameObject.AddComponent<LayoutElement>();
                }
                // Images with a positive preferred size, and any Text, size themselves, so their
                // minimums are zeroed. Any other child gets miniWidth/miniHeight, but only where
                // its minimum is still 0, so values set elsewhere are kept.
                if (t.GetComponent<Image>() != null && (t.GetComponent<Image>().preferredHeight > 0 && t.GetComponent<Image>().preferredWidth > 0) || t.GetComponent<Text>() != null)
                {
                    layEle.minHeight = 0f;
                    layEle.minWidth = 0f;
                }
                else
                {
                    if (layEle.minHeight == 0)
                    {
                        layEle.minHeight = miniHeight;
                    }
                    if (layEle.minWidth == 0)
                    {
                        layEle.minWidth = miniWidth;
                    }
                }
                list.Add(t);
            }
        }
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        // An index at or past the count of listed children returns null.
        if (index >= list.Count) return null;
        return list[index];
    }

    public int GetIndex(Transform trans)
    {
        return GetChildList().IndexOf(trans);
    }

    public void AddChild(Transform trans)
    {
        AddChild(trans, true);
    }

    public void AddChild(Transform trans, bool sort)
    {
        if (trans == null) return;
        // The child is laid out right away, with no deferral through OnUpdate.
        trans.SetParent(this.transform);
        ResetPosition(GetChildList());
    }

    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        // Only the freshly built list loses t. It stays a child of this object, the remaining
        // children are packed without it, and false is returned if t was not listed.
        if (list.Remove(t))
        {
            ResetPosition(list);
            return true;
        }
        return false;
    }
    #endregion

    protected virtual void Init()
    {
        mInitDone = true;
    }

    protected override void Initialization()
    {
        // Want to ensure that Init() is only called once
        if (!mInitDone) Init();

        // The first pass always runs with animateSmoothly off; the saved value is restored
        // afterwards.
        bool instant = animateSmoothly;
        animateSmoothly = false;
        Reposition();
        animateSmoothly = instant;

        // Stays enabled only when a deferred pass is waiting for OnUpdate.
        if (!bInternalReposition) enabled = false;
    }




    /// <summary>
    /// 刷新滑动布局
    /// </summary>
    protected override void OnUpdate()
    {
        if (mReposition)
        {
            Reposition();
        }
        if (bInternalReposition)
        {
            bInternalReposition = false;
            Reposition();
        }
        // Every frame ends disabled unless ForceRefresh queues another request, which makes the
        // layout run on every frame.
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
    /// Validate changes in the Editor.
    /// </summary>

    void OnValidate()
    {
        // In the editor, outside play mode, inspector edits re-layout an active grid at once.
        if (!Application.isPlaying && gameObject.activeSelf)
        {
            Reposition();
        }
    }

    static public int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
    static public int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
    /// <summary>
    /// Descending y, so the topmost child comes first.
    /// </summary>
    static public int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

    protected virtual void Sort(List<Transform> list)
    { return; }

    /// <summary>
    /// Recalculate the position of all elements within the grid, sorting them alphabetically if necessary.
    /// </summary>
    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        if (Application.isPlaying && !mInitDone && gameObject.activeSelf)
            Init();

        if (!mInitDone)
            Init();
        List<Transform> list = GetChildList();

        // A queued request is not laid out here. It is handed to OnUpdate, whose second Reposition
        // call finds mReposition false and takes the branch below.
        if (mReposition)
        {
            mReposition = false;
            bInternalReposition = true;
        }
        if (!bInternalReposition)
        {
            ResetPosition(list);
            if (keepWithinPanel)
                ConstrainWithinPanel();
            if (onReposition != null)
                onReposition();
            if (NeedAutoUpdateParentSize)
                UpdateScrollContent();
        }
    }

    /// <summary>
    /// Constrain everything within its parent's panel.
    /// </summary>

    public void ConstrainWithinPanel()
    {

    }

    public float GetSumHeight()
    {
        return sumHeight;
    }

    /// <summary>
    /// Force the grid to repoisition the objects again
    /// </summary>
    public void FreshOnce()
    {
        List<Transform> list = GetChildList();
        ResetPosition(list);
    }

    /// <summary>
    /// Actual repositioning logic.
    /// </summary>
    protected void ResetPosition(List<Transform> list)
    {
        mReposition = false;

        sumHeight = 0;

        int x = 0;
        int y = 0;

        Vector2 lastChildSize = Vector3.zero;
        Vector3 lastPos = Vector3.zero;
        Vector2 nowSize = Vector2.zero;

        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            Transform t = list[i];
            float z = t.localPosition.z;
            nowSize = t.GetComponent<RectTransform>().sizeDelta;
            // x and y stay 0, so every child sits at x 0 and y equals minus the summed heights of
            // the children before it. lastChildSize grows only after the position is taken.
            lastPos = new Vector3(cellWidth * y, -cellHeight * x - lastChildSize.y, z);
            nowSize= new Vector2(0f, nowSize.y);
            lastChildSize += t.GetComponent<RectTransform>().sizeDelta;

            t.localPosition = new Vector3(lastPos.x + nowSize.x, lastPos.y, lastPos.z);
            // Example: heights 50, 30 and 20 give y positions 0, -50 and -80, and sumHeight ends
            // at 80+20=100.
            sumHeight = Mathf.Abs(t.localPosition.y) + Mathf.Abs(t.GetComponent<RectTransform>().sizeDelta.y);
        }
    }

    private void UpdateScrollContent()
    {
        // The width stays this object's own width; only the height comes from the layout.
        Vector2 mySize = new Vector2(GetComponent<RectTransform>().sizeDelta.x,GetSumHeight());
        if (m_rectTransform == null)
        {
            if (transform.parent != null && transform.parent.GetComponent<RectTransform>() != null)
            {
                transform.parent.GetComponent<RectTransform>().sizeDelta = mySize;
            }
        }
        else
        {
            m_rectTransform.sizeDelta = mySize;
        }
    }
    public void SetIfForceRefresh(bool bForceRefresh)
    {
        // The flag and enabled change together, so turning it off also stops any pass that is
        // already queued.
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
