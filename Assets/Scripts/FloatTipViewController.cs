/*
 * Shows floating tip popups: each FloatInfo, taken from the window's start arguments or a
 * FloatTipUpdate event, is cloned from the "Content/Item" template into a SpecFloatItem that fills
 * a RichGrid with text, item or attribute rows. The grid's reposition callback sizes the panel,
 * fades it in and tweens it upward, and the tween's completion destroys the item and reports back
 * to the controller. The controller keeps live items in m_kFloatList and closes FloatTipWindow
 * once none is still showing. An item flagged to show alone broadcasts FloatTipClear with its hash
 * code so the controller finishes every other item.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// 界面飘字
/// </summary>
class FloatTipViewController : GuiTreeController
{
    /// <summary>
    /// One floating tip: wraps a cloned template object, builds its rows in Init and destroys
    /// itself when its rise animation completes.
    /// </summary>
    class SpecFloatItem
    {
        GameObject m_objItem;
        RectTransform m_kTransItem;

        FloatTipViewController m_parent;

        RichGrid m_gridContent;
        GameObject m_objContent;    //内容预制体
        GameObject m_objAttr;       //属性预制体

        FloatInfo m_kInfo;
        GameObject m_objMask;
        CanvasGroup m_kCanvasGroup;

        /// <summary>
        /// Starting local position from FloatInfo; the rise target is 170 above its y.
        /// </summary>
        Vector2 m_nOffset;
    

        public bool m_bShowAlone;
        /// <summary>
        /// True from Init until ShowFinish; OnShowFinish keeps the window open while any listed
        /// item has it set.
        /// </summary>
        public bool m_bShow;

        public SpecFloatItem(GameObject obj, FloatTipViewController parent)
        {
            m_objItem = obj;
            m_kTransItem = GameUtils.GetChild(m_objItem, "Item").GetComponent<RectTransform>();
            m_parent = parent;

            m_kCanvasGroup = m_kTransItem.GetComponent<CanvasGroup>();
            m_objMask = GameUtils.GetChild(m_objItem, "Mask");

            // A nested Canvas with overrideSorting draws the tip at sorting order 100 regardless
            // of its parent canvas order.
            Canvas canvas = m_kTransItem.gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 100;

            m_gridContent = GameUtils.GetChild<RichGrid>(obj, "Item/Grid");
            // Layout drives the animation: UpdateScrollContent runs only after the grid
            // repositions the rows added in Init.
            m_gridContent.onReposition = UpdateScrollContent;
            m_objContent = GameUtils.GetChild(m_gridContent.gameObject, "Lbl_Content");
            m_objAttr = GameUtils.GetChild(m_gridContent.gameObject, "Attr");
            // Starts invisible so rows are not seen before the grid lays them out and
            // UpdateScrollContent sets alpha to 1.
            m_kCanvasGroup.alpha = 0;
        }

        public void Init(FloatInfo info)
        {
            m_kInfo = info;
            m_bShow = true;
            m_objItem.SetActive(true);
            if (m_kInfo.m_bAloneShow)
            {
                m_bShowAlone = true;
                // The controller calls ShowFinish on every listed item whose hash differs from
                // this one; the item is already in m_kFloatList when Init runs, so it survives.
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FloatTipClear, GetHashCode());
            }

            if(m_kInfo.m_bLockScreen)
            {
                // The mask stays active until ShowFinish hides it.
                m_objMask.SetActive(true);
            }

            // A type other than Text, Item or Attr builds no rows and never requests a reposition.
            if (m_kInfo.m_Type == FloatTipType.Text)
            {
                UpdateText();
            }
            else if(m_kInfo.m_Type == FloatTipType.Item)
            {
                UpdateItem();
            }
            else if(m_kInfo.m_Type == FloatTipType.Attr)
            {
                UpdateAttr();
            }
        }

        #region ---------- 显示文本 ----------
        /// <summary>
        /// 更新文本
        /// </summary>
        void UpdateText()
        {
            List<string> contents = m_kInfo.m_strContents;
            m_nOffset = m_kInfo.m_nOffset;

            // An empty list returns before the tip is positioned or the grid is asked to
            // reposition.
            if (contents.Count == 0)
            {
                return;
            }

            m_kTransItem.localPosition = new Vector3(m_nOffset.x, m_nOffset.y);
            // Every tip that builds rows overwrites the static BottomTransform, so it points at
            // the most recently filled tip.
            BottomTransform = m_kTransItem.Find("Bottom/Top_1");

            for (int i = 0; i < contents.Count; i++)
            {
                SpecContent item = CreateContent();
                item.UpdateData(contents[i]);
            }
            // Requests a layout pass whose onReposition callback starts the rise.
            m_gridContent.repositionNow = true;
        }

        /// <summary>
        /// 更新道具列表
        /// </summary>
        void UpdateItem()
        {
            List<ItemData> itemlist = m_kInfo.m_ItemList;
            m_nOffset = m_kInfo.m_nOffset;

            // Only a null list returns early; an empty list still positions the tip and requests a
            // reposition with no rows.
            if (itemlist == null)
            {
                return;
            }
            m_kTransItem.localPosition = new Vector3(m_nOffset.x, m_nOffset.y);
            BottomTransform = m_kTransItem.Find("Bottom/Top_1");

            for (int i = 0; i < itemlist.Count; i++)
            {
                SpecContent item = CreateContent();
                item.UpdateData(itemlist[i]);
            }
            m_gridContent.repositionNow = true;
        }
        #endregion

        #region ---------- 显示属性 ----------
        void UpdateAttr()
        {
            List<FloatAttrInfo> attrList = m_kInfo.m_AttrList;

            if(attrList == null)
            {
                return;
            }

            m_nOffset = m_kInfo.m_nOffset;
            m_kTransItem.localPosition = new Vector3(m_nOffset.x, m_nOffset.y);
            BottomTransform = m_kTransItem.Find("Bottom/Top_1");
            

            for (int i = 0; i < attrList.Count; i++)
            {
                // Entries with a non-empty icon get an attribute row with a loaded image; others
                // become one text row joining name and number, e.g. "Attack" and "+10" give
                // "Attack+10".
                if (attrList[i].icon != "")
                {
                    SpecAttr item = CreateAttr();
                    item.UpdateData(attrList[i].icon, attrList[i].attrName, attrList[i].attrNum);
                }
                else
                {
                    SpecContent item = CreateContent();
                    item.UpdateData(string.Format("{0}{1}", attrList[i].attrName, attrList[i].attrNum));
                }
            }
            m_gridContent.repositionNow = true;
        }
        #endregion

        void UpdateScrollContent()
        {
            // Width is fixed at 850 and height is 30 plus the rows' summed height, e.g. rows
            // totalling 90 give 850 by 120.
            m_kTransItem.sizeDelta = new Vector2(850, 30 + m_gridContent.GetSumHeight());
            m_kCanvasGroup.alpha = 1;

            // Rises linearly over 2 seconds; SetUpdate(true) runs the tween on unscaled time, so
            // it still moves when Time.timeScale is 0.
            m_kTransItem.DOLocalMoveY(170 + m_nOffset.y, 2).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
            {
                ShowFinish();
            });
        }

        //整个飘字显示结束
        public void ShowFinish()
        {
            m_kTransItem.gameObject.SetActive(false);
            m_objMask.SetActive(false);
            m_bShow = false;
            m_objItem.SetActive(false);
            // After the object is destroyed the controller drops this item and may close the
            // window, so the item must not be reused.
            UnityEngine.Object.Destroy(m_objItem);

            m_parent.OnChildShowFinish(this);
        }

        #region ---------- 创建通用文本/属性预制体 ----------
        /// <summary>
        /// Clones the Lbl_Content template under the grid; UpdateData activates the clone.
        /// </summary>
        SpecContent CreateContent()
        {
            GameObject temObj = GameUtils.addChild(m_objContent, m_gridContent.transform);
            SpecContent content = new SpecContent(temObj);

            return content;
        }

        /// <summary>
        /// Clones the Attr template under the grid; UpdateData activates the clone.
        /// </summary>
        SpecAttr CreateAttr()
        {
            GameObject temObj = GameUtils.addChild(m_objAttr, m_gridContent.transform);
            SpecAttr content = new SpecAttr(temObj);

            return content;
        }
        #endregion
    }

    /// <summary>
    /// 通用内容 文本型/道具型
    /// </summary>
    class SpecContent
    {
        GameObject m_objItem;
        Text m_txtContent;
        AorRawImage m_imgItem;
        public SpecContent(GameObject obj)
        {
            m_objItem = obj;
            m_txtContent = m_objItem.GetComponent<Text>();
            m_imgItem = GameUtils.GetChild<AorRawImage>(m_objItem, "Image");
        }

        /// <summary>
        /// 文本型数据刷新
        /// </summary>
        /// <param name="content"></param>
        public void UpdateData(string content)
        {
            m_objItem.SetActive(true);
            m_txtContent.text = content;
            BriefTextPicHandler.ShowLabel(m_txtContent, 1);
            m_imgItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// 道具型数据刷新
        /// </summary> 
        /// <param name="item"></param>
        public void UpdateData(ItemData item)
        {
            m_objItem.SetActive(true);
            string stIcon = "";
            // Resource items embed the base data's alphaIcon and other items its icon as a picture
            // string before the name, with the count appended as "+count" in a fixed colour.
            if (item.IsRes)
            {
                stIcon = BriefTextPicHandler.GetPicString(item.baseData.alphaIcon);
            }
            else
            {
                stIcon = BriefTextPicHandler.GetPicString(item.baseData.icon);
            }

            m_txtContent.text = string.Format("{0}{1} <color=#e2d5bf>+{2}</color>", stIcon, item.baseData.name, item.count);
            BriefTextPicHandler.ShowLabel(m_txtContent, 1);
        }
    }

    class SpecAttr
    {
        GameObject m_objItem;
        Text m_txtAttrName;
        Text m_txtAttrNum;
        AorRawImage m_imgItem;
        public SpecAttr(GameObject obj)
        {
            m_objItem = obj;
            m_txtAttrName = GameUtils.GetChild<Text>(m_objItem, "Lbl_AttrName");
            m_txtAttrNum = GameUtils.GetChild<Text>(m_objItem, "Lbl_AttrNum");
            m_imgItem = GameUtils.GetChild<AorRawImage>(m_objItem, "Image");
        }

        public void UpdateData(string icon,string attrName, string attrNum)
        {
            m_objItem.SetActive(true);
            // UpdateAttr sends only entries with a non-empty icon here.
            m_imgItem.LoadImage(icon);
            m_txtAttrName.text = attrName;
            m_txtAttrNum.text = attrNum;
        }
    }


    /// <summary>
    /// 目前用于新手引导定位
    /// </summary>
    public static Transform BottomTransform;

    /// <summary>
    /// Template cloned for every tip under m_objItemParent.
    /// </summary>
    GameObject m_objItemPref;
    GameObject m_objItemParent;

    /// <summary>
    /// Live tips in creation order; each removes itself through OnChildShowFinish.
    /// </summary>
    List<SpecFloatItem> m_kFloatList = new List<SpecFloatItem>();

    YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kWindow;

    protected override void Initialization()
    {
        base.Initialization();

        m_objItemPref = transform.Find("Content/Item").gameObject;
        m_objItemParent = transform.Find("Content").gameObject;
        m_kWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        // Both handlers are removed again in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.FloatTipClear, OnReceiveClose);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.FloatTipUpdate, OnReceiveUpdate);
        OnOpen();
    }

    void OnReceiveUpdate(params object[] arg)
    {
        if (arg == null)
        {
            return;
        }
        // Null arguments are ignored; otherwise the first argument is read as the FloatInfo.
        FloatInfo info = arg[0] as FloatInfo;

        SpecFloatItem item = null;
        GameObject temObj = GameUtils.addChild(m_objItemPref, m_objItemParent.transform);
        item = new SpecFloatItem(temObj, this);
        m_kFloatList.Add(item);

        item.Init(info);
    }

    void OnReceiveClose(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        if (args.Length > 0)
        {
            int hashCode = (int)args[0];
            // Walks backward because ShowFinish removes the item from m_kFloatList; e.g. with [A,
            // B, C] and C's hash, B goes at index 1 leaving [A, C], then A at index 0 leaving [C].
            for (int i = m_kFloatList.Count - 1; i >= 0; i--)
            {
                if (i < m_kFloatList.Count && hashCode != m_kFloatList[i].GetHashCode())
                {
                    m_kFloatList[i].ShowFinish();
                }
            }
        }
        else
        {
            // An empty argument array closes the window only if no tip is still showing.
            OnShowFinish();
        }
    }

    void OnOpen()
    {
        // The explicit cast throws if the first start argument is not a FloatInfo.
        FloatInfo info = (FloatInfo)m_kWindow.StartArgs[0];

        SpecFloatItem item = null;
        GameObject temObj = GameUtils.addChild(m_objItemPref, m_objItemParent.transform);
        item = new SpecFloatItem(temObj, this);
        m_kFloatList.Add(item);

        item.Init(info);
    }

    void OnChildShowFinish(SpecFloatItem item)
    {
        m_kFloatList.Remove(item);
        OnShowFinish();
    }

    void OnShowFinish()
    {
        // Any item still flagged m_bShow keeps the window open; an empty list closes it.
        for (int i = 0; i < m_kFloatList.Count; i++)
        {
            if (m_kFloatList[i].m_bShow)
            {
                return;
            }
        }

        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FloatTipWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FloatTipClear, OnReceiveClose);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FloatTipUpdate, OnReceiveUpdate);
    }
}
