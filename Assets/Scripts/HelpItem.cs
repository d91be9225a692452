/*
 * Shows one help entry in a scrolling list and expands it into a page when its button is clicked.
 * On a click, drawListItem's handler fills the page with SetItemPageData, reports the page height
 * as a negative number through the data's callback to HelpWindow, and broadcasts
 * CloseItemMessageView so other items run RefreshPanelInfo and hide their pages. The page's own
 * button hides it and sends RestPointMessageView with this item's index, which makes the window
 * restore its layout. During the opening tween it raises ForbiddenHelpWindow, which turns on the
 * window's mask.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Components.Assets;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI;

using DG.Tweening;


public class HelpItem : ListItem
{
    Text mTitle;

    AorButton mItemBtn;
    HelpItemData mHelpItemData;

    GameObject mOpenHelpPage;
    RectTransform mask_tr;
    Text mPageItemTitle;
    AorButton mPageItemBtn;
    RectTransform mOpenPageContent;

    AorRawImage mPageItemIcon;
    LayoutElement mIconSizeController;
    Text mPageRightWriting;
    Text mPageDownWriting;

    HelpItemData mSelectHelpItemData;
    int id_mask;
    Vector2 mMaskBaseOffsetMin;

    protected override void Awake()
    {
        base.Awake();

        mTitle = transform.Find("Title").GetComponent<Text>();
        mItemBtn = transform.Find("Btn").GetComponent<AorButton>();

        mask_tr = transform.Find("OpenHelpPage/OpenView").GetComponent<RectTransform>();
        // The prefab's original offset is saved once, so each later mask resize is measured from
        // that base and does not add up across repeated opens.
        mMaskBaseOffsetMin = mask_tr.offsetMin;
        mOpenHelpPage = transform.Find("OpenHelpPage").gameObject;
        mPageItemTitle = mOpenHelpPage.transform.Find("ItemTitle/Title").GetComponent<Text>();
        mPageItemBtn = mOpenHelpPage.transform.Find("ItemTitle/Btn").GetComponent<AorButton>();
        mOpenPageContent = mOpenHelpPage.transform.Find("OpenView/Content").GetComponent<RectTransform>();

        mPageItemIcon = mOpenHelpPage.transform.Find("OpenView/Content/Icon").GetComponent<AorRawImage>();
        mIconSizeController = mPageItemIcon.transform.GetComponent<LayoutElement>();

        mPageRightWriting = mOpenHelpPage.transform.Find("OpenView/Content/RightWriting").GetComponent<Text>();
        mPageDownWriting = mOpenHelpPage.transform.Find("OpenView/Content/DownWriting").GetComponent<Text>();

        mPageItemBtn.onClick.AddListener(OnPageItemBtn);
    }

    void SetItemPageData(HelpItemData _HelpItemData)
    {
        mOpenHelpPage.SetActive(true);
        mSelectHelpItemData = _HelpItemData;

        mPageItemTitle.text = mSelectHelpItemData.ThisHelpItemConfig.Title;

        // With no icon, the icon and right-hand text are hidden and Desc1 goes to the lower text.
        // The mask's bottom moves down by that text's height plus 25: a base y of -10 and a text
        // height of 100 give -135.
        if (String.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Icon))
        {
            mPageItemIcon.gameObject.SetActive(false);
            mPageRightWriting.gameObject.SetActive(false);
            mPageDownWriting.text = String.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc1) ? "" : Lang.get(mSelectHelpItemData.ThisHelpItemConfig.Desc1);
            mask_tr.offsetMin = new Vector2(mMaskBaseOffsetMin.x, mMaskBaseOffsetMin.y - mPageDownWriting.preferredHeight-25);
        }
        else
        {
            // The icon moves further left, to x = -210, when Desc1 text sits beside it, and to x =
            // -160 when there is none. Its y and z stay unchanged.
            mPageItemIcon.transform.localPosition = !String.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc1) ? new Vector3(-210, mPageItemIcon.transform.localPosition.y, mPageItemIcon.transform.localPosition.z) : new Vector3(-160, mPageItemIcon.transform.localPosition.y, mPageItemIcon.transform.localPosition.z);
            mPageItemIcon.gameObject.SetActive(true);
            mPageRightWriting.gameObject.SetActive(true);
            // The mask is resized inside the load callback because it needs the loaded texture's
            // height. A texture 225 high and a base y of 0 give an offsetMin.y of -300. After that
            // the icon rect is forced to 420 by 225.
            mPageItemIcon.LoadImage(mSelectHelpItemData.ThisHelpItemConfig.Icon, (AorRawImage _ReturnImage) =>
            {
                mask_tr.offsetMin = new Vector2(mMaskBaseOffsetMin.x, mMaskBaseOffsetMin.y - _ReturnImage.mainTexture.height - 75);
                mPageItemIcon.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 420);
                mPageItemIcon.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 225);
            }, "");

            mPageRightWriting.text = String.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc1) ? "" : Lang.get(mSelectHelpItemData.ThisHelpItemConfig.Desc1);
            mPageDownWriting.text = String.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc2) ? "" : Lang.get(mSelectHelpItemData.ThisHelpItemConfig.Desc2);
        }

        float _CheckHeight = mOpenPageContent.sizeDelta.y;
        // The content slides to anchored Y 0 over 0.6 seconds. OnStart sends ForbiddenHelpWindow
        // true, which turns on the window's mask, and OnComplete sends false, so the mask is shown
        // only while the tween runs.
        mOpenPageContent.DOAnchorPosY(0, 0.6f).OnStart(() =>
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ForbiddenHelpWindow, true);
            mOpenHelpPage.gameObject.SetActive(true);
            mOpenPageContent.anchoredPosition = new Vector2(mOpenPageContent.anchoredPosition.x, 0);
        }).OnComplete(() =>
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ForbiddenHelpWindow, false);
        });
    }

    void OnPageItemBtn()
    {
        mOpenHelpPage.SetActive(false);
        // HelpWindow.ResetPoint casts args[0] to int and args[1] to float, so the argument types
        // must stay like this. The height is negated to match the value sent when the page opened.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RestPointMessageView, id_mask,-CheckItemHeight());
    }

    protected override void Initialization()
    {
        base.Initialization();
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CloseItemMessageView, RefreshPanelInfo);
    }

    protected override void drawListItem()
    {
        mHelpItemData = _data as HelpItemData;
        mTitle.text = mHelpItemData.ThisHelpItemConfig.Title;

        // drawListItem can run again on the same item with new data, so old handlers are removed
        // first. Otherwise one click would also fire the handlers bound to earlier data.
        mItemBtn.onClick.RemoveAllListeners();
        id_mask = mHelpItemData._index_id;
        mItemBtn.onClick.AddListener(() =>
        {
            // The page is filled before CheckItemHeight runs, so the height it measures comes from
            // the texts just set.
            SetItemPageData(mHelpItemData);
            mHelpItemData.ThisCallBack(mHelpItemData, -CheckItemHeight());
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemMessageView, id);
        });
    }

    void RefreshPanelInfo(params object[] args) 
    {
        // args[0] must be an int. An item keeps its page open only when that index equals its own
        // id_mask. HelpWindow sends 10000 on a tab change, which closes every item whose index is
        // not 10000.
        var _need_show_index = (int)args[0];
        mOpenHelpPage.SetActive(_need_show_index == id_mask);
    }

    /// <summary>
    /// Reads mSelectHelpItemData, so SetItemPageData must already have run, or the access fails on
    /// null. With no icon, a text height of 100 gives 35 + 100 = 135. With an icon, a text height
    /// of 60 plus a LayoutElement height of 225 gives 5 + 60 + 225 = 290.
    /// </summary>
    float CheckItemHeight()
    {
        if (string.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Icon))
        {
            return 35 + mPageDownWriting.preferredHeight;
        }
        else
        {
            return 5 + mPageDownWriting.preferredHeight  + mPageItemIcon.gameObject.GetComponent<LayoutElement>().preferredHeight;
        }
    }

    protected override void OnDestroy()
    {
        // Removes the handler that Initialization added, so a destroyed item no longer receives
        // close broadcasts. base.OnDestroy is not called here.
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CloseItemMessageView, RefreshPanelInfo);
    }
}
