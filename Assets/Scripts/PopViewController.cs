/*
 * Shows a generic Sure or Confirm popup built from the PopViewInfo in the window's first start
 * argument. Initialization caches widgets and wires button listeners once, then runs OnOpen, which
 * calls InitData, which calls InitView to fill texts, buttons, the cost badge and the panel size.
 * A shared ShowWindowManager.OnOpen flag keeps one such popup at a time: InitView sets it and
 * CloseView clears it. A button click hides the panel, stores the matching handler in
 * m_nCloseDoFunc and closes the window. OnDestroy then runs the stored handler and tells
 * PopViewManager to stop showing. A nonzero end time makes a timer treat expiry as a cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;
using YoukiaBridge;
using YoukiaUnity;
using DG.Tweening;

class PopViewController : GuiTreeController
{
    PopViewInfo m_curShowInfo;

    GameObject m_objConfirm;
    AorText m_txtTitle;
    Text m_txtContent;
    Text m_txtTip;


    AorButton m_btnSure;
    AorText m_txtSure;
    AorButton m_btnCancel;
    AorText m_txtCancel;
    AorButton m_btnClose;

    GameObject m_objSureCost;
    AorImage m_imgSureCost;
    Text m_txtSureCost;
    Text m_txtSureFree;
    Toggle m_togShow;
    Color m_colorContent;


    PopViewInfo m_curInfo;

    AorWindowBase m_kAorWindow;
    CallBack m_nCloseDoFunc;

    protected override void Initialization()
    {
        base.Initialization();
        m_objConfirm = GameUtils.GetChild(this.gameObject, "Confirm");
        m_txtTitle = GameUtils.GetChild<AorText>(m_objConfirm, "Lbl_Title");
        m_txtContent = GameUtils.GetChild<Text>(m_objConfirm, "Lbl_Content");
        m_txtTip = GameUtils.GetChild<Text>(m_objConfirm, "Lbl_Tip");
        // Keeps the prefab's content color so that InitView restores it on every show.
        m_colorContent = m_txtContent.color;
        m_btnSure = GameUtils.GetChild<AorButton>(m_objConfirm, "Op/Btn_Sure");
        m_btnSure.onClick.AddListener(OnBtnSureClick);
        m_txtSure = GameUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Sure/Text");
        m_btnCancel = GameUtils.GetChild<AorButton>(m_objConfirm, "Op/Btn_Cancel");
        m_btnCancel.onClick.AddListener(OnBtnCancelClick);
        m_txtCancel = GameUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Cancel/Text");
        m_btnClose = GameUtils.GetChild<AorButton>(m_objConfirm, "btn_close");
        m_btnClose.onClick.AddListener(OnBtnCancelClick);
        m_objSureCost = GameUtils.GetChild(m_objConfirm, "Op/Btn_Sure/Cost");
        m_imgSureCost = GameUtils.GetChild<AorImage>(m_objSureCost, "Icon");
        m_txtSureCost = GameUtils.GetChild<Text>(m_objSureCost, "Text");
        m_txtSureFree = GameUtils.GetChild<Text>(m_btnSure.gameObject, "Free");
        m_togShow = GameUtils.GetChild<Toggle>(m_objConfirm, "Bg/TogShow");
        // Clears the static flag on AorButton that disables all buttons.
        AorButton.IsDisableAllBtn = false;
        m_kAorWindow = this.GetComponent<AorWindowBase>();

        OnOpen();
    }

    void OnOpen()
    {
        m_curShowInfo = m_kAorWindow.StartArgs[0] as PopViewInfo;
        InitData();
    }

    void InitData()
    {
        // Only Sure and Confirm build the view. Other types leave the panel unfilled, but the
        // end-time timer below is still registered.
        switch (m_curShowInfo.m_Type)
        {
            case PopView_Type.Sure:
                InitView(m_curShowInfo);
                break;
            case PopView_Type.Confirm:
                InitView(m_curShowInfo);
                break;
            default:
                break;
        }

        // 需要一直显示（定时关闭）
        if (m_curShowInfo.m_nEndTime != 0)
        {
            // OnTimer stays registered until OnDestroy removes it.
            TimerManager.AddTimer(1, OnTimer);
        }
    }
    void OnTimer()
    {
        // Compares the current unix time with m_nEndTime. Once it is reached, the popup takes the
        // same path as a cancel click.
        if (TimeKit.GetNowUnixTime() >= m_curShowInfo.m_nEndTime)
        {
            OnBtnCancelClick();
        }
    }

    public void InitView(PopViewInfo info)
    {
        // If another popup already holds the flag, this window closes at once without showing.
        // CloseView also clears the flag.
        if (ShowWindowManager.Instance.OnOpen)
        {
            //有正在显示的弹出窗口
            CloseView(null);
            return;
        }
        ShowWindowManager.Instance.OnOpen = true;
        m_curInfo = info;
        if (info.m_strTitle == null || info.m_strTitle.Equals(string.Empty))
        {
            m_txtTitle.text = Lang.get("Common_Title");
        }
        else
        {
            m_txtTitle.text = info.m_strTitle;
        }
        // Short labels get extra letter spacing; see GetSpacingByContent.
        m_txtTitle.spacing = GetSpacingByContent(m_txtTitle.text);
        m_btnClose.gameObject.SetActive(info.m_bShowExitBtn);
        m_txtContent.text = info.m_strContent;

        if (info.m_strContent == "Max Stamina limit is300 , amount over limit is wasted. Continue?")
        {
            m_txtContent.text = "Max Stamina limit is 300,amount over limit is wasted. Continue?";
        }
        
        m_txtContent.color = m_colorContent;
        // Confirm shows both buttons at x = -120 and x = 120. Sure hides cancel and centers the
        // sure button.
        if (info.m_Type == PopView_Type.Confirm)
        {
            m_btnCancel.gameObject.SetActive(true);
            m_btnSure.gameObject.SetActive(true);
            m_btnCancel.transform.localPosition = new Vector3(-120, 0, 0);
            m_btnSure.transform.localPosition = new Vector3(120, 0, 0);
        }
        else if (info.m_Type == PopView_Type.Sure)
        {
            m_btnCancel.gameObject.SetActive(false);
            m_btnSure.gameObject.SetActive(true);
            m_btnSure.transform.localPosition = Vector3.zero;
        }
        // 弹出类型需要显示checkbox
        if (info.m_PopType != POP_TYPE.NONE)
        {
            m_togShow.gameObject.SetActive(true);
        }
        else
        {
            m_togShow.gameObject.SetActive(false);
        }
        if (info.m_strCancelText != null && (!info.m_strCancelText.Equals(string.Empty)))
        {
            m_txtCancel.text = info.m_strCancelText;
        }
        else
        {
            m_txtCancel.text = Lang.get("Common_Cancel");
        }
        m_txtCancel.spacing = GetSpacingByContent(m_txtCancel.text);
        if (info.m_strSureText != null && (!info.m_strSureText.Equals(string.Empty)))
        {
            m_txtSure.text = info.m_strSureText;
        }
        else
        {
            m_txtSure.text = Lang.get("Common_Sure");
        }
        m_txtSure.spacing = GetSpacingByContent(m_txtSure.text);
        // 需要显示消耗品
        if (m_curInfo.m_nCostType != 0 && m_curInfo.m_nCostNum > 0)
        {
            m_txtSureFree.gameObject.SetActive(false);
            m_objSureCost.SetActive(true);
            m_imgSureCost.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(m_curInfo.m_nCostType));
            m_txtSureCost.text = m_curInfo.m_nCostNum.ToString();
            // Shifts the icon left of the centered number. For a text width of 40, x = 10 - 20 -
            // 22 = -32.
            m_imgSureCost.transform.localPosition = new Vector3(10.0f-m_txtSureCost.preferredWidth*0.5f-22, m_imgSureCost.transform.localPosition.y, 0);
        }
        else if (m_curInfo.m_nCostType != 0 && m_curInfo.m_nCostNum == 0)
        {
            // A cost type with a cost of 0 shows the Free label instead of the icon. A cost type
            // of 0 shows neither.
            m_txtSureFree.gameObject.SetActive(true);
            m_objSureCost.SetActive(false);
        }
        else
        {
            m_txtSureFree.gameObject.SetActive(false);
            m_objSureCost.SetActive(false);
        }

        if (string.IsNullOrEmpty(m_curInfo.m_strBottomTip))
        {
            m_txtTip.gameObject.SetActive(false);
        }
        else
        {
            m_txtTip.gameObject.SetActive(true);
            m_txtTip.text = m_curInfo.m_strBottomTip;
        }

        if (!string.IsNullOrEmpty(m_curInfo.m_strBottomTip) && m_curInfo.m_nCostType != 0)
        {
            // The panel is 396 high whenever there is a tip or a cost type, and 346 only when both
            // are absent.
            m_objConfirm.GetComponent<RectTransform>().sizeDelta = new Vector2(550, 396);
        }
        else if (string.IsNullOrEmpty(m_curInfo.m_strBottomTip) && m_curInfo.m_nCostType == 0)
        {
            m_objConfirm.GetComponent<RectTransform>().sizeDelta = new Vector2(550, 346);
        }
        else
        {
            m_objConfirm.GetComponent<RectTransform>().sizeDelta = new Vector2(550, 396);
        }
        m_objConfirm.SetActive(true);
    }

    void OnBtnSureClick()
    {
        Log.Info("OnBtnSureClick:" + this.gameObject.GetHashCode());
        // Hides the panel at once. The handler itself is deferred until the window is destroyed.
        m_objConfirm.SetActive(false);

        // Runs from OnDestroy. If the toggle is on, it records a do-not-pop state for this info's
        // m_PopType.
        m_nCloseDoFunc = () =>
        {
            if (m_curInfo.m_okHandler != null)
            {
                m_curInfo.m_okHandler(m_curInfo.m_opArgs);
            }
            if (m_togShow.isOn)
            {
                PlayerPrefsManager.Instance.SetNotPopState(m_curInfo.m_PopType);
            }
        };
        CloseView(null);
    }

    void OnBtnCancelClick()
    {
        Log.Info("OnBtnCancelClick");
        m_objConfirm.SetActive(false);

        // Overwrites any action stored earlier, so only the last click's handler runs.
        m_nCloseDoFunc = () =>
        {
            if (m_curInfo.m_cancelHandler != null)
            {
                m_curInfo.m_cancelHandler(m_curInfo.m_cancelArgs);
            }
        };
        CloseView(null);
    }
    /// <summary>
    /// Text of two characters or fewer gets spacing 40, longer text gets 0. For example, "OK" gets
    /// 40.
    /// </summary>
    int GetSpacingByContent(string content)
    {
        if (content.Length <= 2)
        {
            return 40;
        }
        else
            return 0;
    }

    void CloseView(CallBack back = null)
    {
        // Clears the flag before closing so that the next popup can show.
        ShowWindowManager.Instance.OnOpen = false;
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopWindow, back);
    }

    protected override void OnDestroy()
    {
        // Removes the timer first so OnTimer cannot fire during teardown. Then the deferred click
        // handler runs, and PopViewManager is told to stop showing.
        TimerManager.RemoveTimer(OnTimer);
        base.OnDestroy();
        if (m_nCloseDoFunc != null)
        {
            m_nCloseDoFunc();
        }
        PopViewManager.Instance.StopShowPopView();
    }
}
