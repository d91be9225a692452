/*
 * Slides the left panel in and out: any of the three tab buttons slides it to anchored X -411 and
 * moves the hide button onto the tab that was tapped, and the hide button slides it back to -848.
 * The shown state flips only when a slide tween completes, and the hide button is enabled or
 * disabled at that same moment.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;

public class MainLeftView : MonoSwitch
{
    private AorButton mPanelHideBtn;
    private AorButton mBuildingBtn;
    private AorButton mOrdnanceBtn;
    private AorButton mFormationBtn;
    private RectTransform mRectTransform;
    private ScrollList mScrollList;
    /// <summary>
    /// False means collapsed; it flips only in a tween's OnComplete, so it stays unchanged while a
    /// slide is running.
    /// </summary>
    private bool mIsShow=false;

    protected override void Initialization()
    {
        base.Initialization();


        mRectTransform = GetComponent<RectTransform>();

        mPanelHideBtn =transform.Find("TabBtnS/HintBtn").GetComponent<AorButton>();
        mBuildingBtn = transform.Find("TabBtnS/BuildingBtn").GetComponent<AorButton>();
        mOrdnanceBtn = transform.Find("TabBtnS/OrdnanceBtn").GetComponent<AorButton>();
        mFormationBtn = transform.Find("TabBtnS/FormationBtn").GetComponent<AorButton>();

        mPanelHideBtn.onClick.AddListener(OnPanelHide);
        mBuildingBtn.onClick.AddListener(OnBuildingBtn);
        mOrdnanceBtn.onClick.AddListener(OnOrdnanceBtn);
        mFormationBtn.onClick.AddListener(OnFormationBtn);
    }

    private void OnBuildingBtn()
    {
        ChangeBtnState(mBuildingBtn);
    }

    private void OnOrdnanceBtn()
    {
        ChangeBtnState(mOrdnanceBtn);
    }

    private void OnFormationBtn()
    {
        ChangeBtnState(mFormationBtn);
    }

    void ChangeBtnState(AorButton _Btn)
    {
        OnPanelShow();
        // Copies the tapped tab's world position onto the hide button, so the hide button sits
        // over the active tab.
        mPanelHideBtn.GetComponent<RectTransform>().position = _Btn.GetComponent<RectTransform>().position;
    }

    void OnPanelShow()
    {
        // A show request while the panel is already shown only moves the hide button.
        if (!mIsShow)
        {
            mRectTransform.DOAnchorPosX( -411f, 0.6f).OnComplete(() =>
            {
                mIsShow = !mIsShow;
                mPanelHideBtn.gameObject.SetActive(true);
            });
        }
    }

    void OnPanelHide()
    {
        if (mIsShow)
        {
            mRectTransform.DOAnchorPosX(-848f, 0.6f).OnComplete(() =>
            {
                mIsShow = !mIsShow;
                mPanelHideBtn.gameObject.SetActive(false);
            });
        }
    }
}
