/*
 * Lets the player choose how many experience books to use on a role, through a number field, +/-
 * buttons with long-press timers and a slider. The choice is capped by both the owned item count
 * and the number of books the role can still absorb. Initialization reads the role, the item and a
 * count callback from the start args, then takes the experience per book from the item's first
 * prop value. Every input path writes m_nCurBuyNum, and CheckRoleExp derives the usable book count
 * and the experience gain from it. OnBtnSureClick applies the gain locally, sends the cost through
 * upExp to HeroNet, shows a float message, reports the remaining count and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using YoukiaUnity.GUI.AorUI;

public class UseExperienceBookView : GuiTreeController
{
    public enum OnDrag
    {
        DragSlider,
    }
    GameObject m_objConfirm;

    #region Member
    ItemPref m_kItemPref;
    /// <summary>
    /// Count currently chosen; each input path writes it before CheckRoleExp clamps it into
    /// m_roleBookActurallGet.
    /// </summary>
    int m_nCurBuyNum = 1;

    ItemData m_kItemData;

    Text m_txtItemDesc;
    GameObject m_objTitle;
    AorButton m_btnSure;
    AorText m_txtSure;

    Text m_txtTip;
    RectTransform m_rectBgMiddle;

    RectTransform m_rectOp;
    GameObject m_objNumAdjust;
    AorButton m_btnAdd;
    AorButton m_btnSub;

    GameObject m_objNumSlider;
    Slider m_sldNum;
    AorInputField mExchangeBuyNum;
    AorButton m_btnClose;

    AorWindowBase m_kAorWindow;
    /// <summary>
    /// When true, the add paths skip the clamp to m_nMaxNum, and a long-press add grows in powers
    /// of ten.
    /// </summary>
    bool m_bNumNoLimit = false;

    /// <summary>
    /// Maps item id to the total count to send in the next upExp; upExp clears it after building
    /// the request.
    /// </summary>
    private Dictionary<long, int> m_costDic = new Dictionary<long, int>();
    int m_DomainThreshold = 10;

    /// <summary>
    /// Real time at which a long press began; the pressing handlers use it to speed up the step.
    /// </summary>
    float m_nPressTime;

    private RoleData m_roleData;
    private long m_roleExpNow;
    private long m_roleExpMax;
    public int m_nMaxNum;
    private long m_playerUid;
    /// <summary>
    /// Experience gained per book, parsed from the item's propValue[0][0].
    /// </summary>
    private long m_value;
    /// <summary>
    /// Experience the role can still take before its maximum, i.e. max minus current.
    /// </summary>
    private long m_roleExpCanGet;
    /// <summary>
    /// Books needed to fill that room; Initialization computes it as one more than the integer
    /// quotient.
    /// </summary>
    private long m_roleExpBookGet;
    //能获得的经验
    private long m_rolgeExpGet;
    //能使用经验书的数量
    private long m_roleBookActurallGet;
    GameObject m_handle;
    CallBack<int> callback1;
    /// <summary>
    /// True while an upExp request is waiting for its reply.
    /// </summary>
    bool m_ExpAccessing = false;
    /// <summary>
    /// Unix time of the last warning shown; warnings are shown only when more than one second has
    /// passed since then.
    /// </summary>
    private long m_useExpTime = 0;

    #endregion

    #region Initialization

    public override void OnAwake()
    {
        base.OnAwake();
    }
    /// <summary>
    /// Start args must be [0] RoleData, [1] ItemData, [2] CallBack&lt;int&gt; that receives the
    /// item's remaining count. These are direct casts, so a wrong type throws here.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.UseExperienceBookView);
        m_kItemPref = GameUtils.GetChild<ItemPref>(gameObject, "Confirm/ItemPref", true);
        m_roleData = (RoleData)args[0];
        m_kItemData = (ItemData)args[1];
        callback1 = (CallBack<int>)args[2];

        m_kItemPref.SetData(m_kItemData, true);
        m_playerUid = GameUtils.Str2Long(m_roleData.uid);
        m_roleExpNow = m_roleData.Exp;
        m_roleExpMax = m_roleData.GetMaxExp();
        m_roleExpCanGet = m_roleExpMax - m_roleExpNow;

        m_objConfirm = transform.Find("Confirm").gameObject;
        m_objTitle = GameUtils.GetChild(m_objConfirm, "Bg/Title", true);


        // Btn_Sure
        m_btnSure = GameUtils.GetChild<AorButton>(gameObject, "Confirm/Btn_Sure", true);
        m_txtSure = GameUtils.GetChild<AorText>(m_btnSure.gameObject, "Text", true);

        m_btnSure.onClick.AddListener(OnBtnSureClick);

        m_btnClose = GameUtils.GetChild<AorButton>(m_objConfirm, "btn_close", true);
        m_btnClose.onClick.AddListener(OnBtnCancelClick);

        m_kAorWindow = GetComponent<AorWindowBase>();

        m_txtItemDesc = GameUtils.GetChild<Text>(gameObject, "Confirm/Txt_Desc", true);
        m_txtItemDesc.text = Lang.get("BattleReportView_50", m_kItemData.baseData.propValue[0][0]);

        m_txtTip = GameUtils.GetChild<Text>(gameObject, "Confirm/Lbl_Tip", true);
        m_txtTip.text = Lang.get("BattleReportView_51", m_roleData.name, m_kItemData.baseData.propValue[0][0]);

        GameObject bg = GameUtils.GetChild(gameObject, "Confirm/Bg/Middle", true);
        m_rectBgMiddle = bg.GetComponent<RectTransform>();

        mExchangeBuyNum = GameUtils.GetChild<AorInputField>(gameObject, "Confirm/Buy_Sld/ChooseCount", true);
        // Typed numbers take effect when editing ends, through OnExchageBuyNumChange.
        mExchangeBuyNum.onEndEdit.AddListener(OnExchageBuyNumChange);
        mExchangeBuyNum.text = "1";
        m_objNumAdjust = GameUtils.GetChild(gameObject, "Confirm/Buy_Sld", true);
        m_btnAdd = GameUtils.GetChild<AorButton>(m_objNumAdjust, "Btn_Add", true);
        m_btnAdd.onClick.AddListener(OnBtnAddClick);
        // A long press registers a TimerManager callback, and pointer-up removes it; the plain
        // click adds one.
        AorUIEventListener Add2 = m_btnAdd.GetComponent<AorUIEventListener>();
        Add2.LongPress = true;
        Add2.onEventLongPress.AddListener((GameObject go, PointerEventData q) =>
        {
            OnBtnAddPress();
        });
        Add2.Up = true;
        Add2.onEventUp.AddListener((GameObject go, PointerEventData q) =>
        {
            OnAddUp();
        });

        m_btnSub = GameUtils.GetChild<AorButton>(m_objNumAdjust, "Btn_Sub", true);
        m_btnSub.onClick.AddListener(OnBtnSubClick);
        AorUIEventListener sub2 = m_btnSub.GetComponent<AorUIEventListener>();
        sub2.LongPress = true;
        sub2.onEventLongPress.AddListener((GameObject go, PointerEventData q) =>
        {
            OnBtnSubPress();
        });
        sub2.Up = true;
        sub2.onEventUp.AddListener((GameObject go, PointerEventData q) =>
        {
            OnSubUp();
        });

        m_objNumSlider = GameUtils.GetChild(gameObject, "Confirm/Buy_Sld", true);
        m_sldNum = GameUtils.GetChild<Slider>(m_objNumSlider, "Slider", true);
        // The two listeners run in the order they were added. The first updates m_nCurBuyNum. The
        // second snaps the slider to the clamped count and refreshes the field and the tip (books
        // × experience per book). Setting the value inside the listener fires the listeners again
        // only when the value changes, so it settles at the clamped count.
        m_sldNum.onValueChanged.AddListener(OnSliderValueChange);
        m_handle = GameUtils.GetChild(m_sldNum.gameObject, "HandleSlideArea/Handle", true);
        m_sldNum.onValueChanged.AddListener((float _value) =>
        {
            CheckRoleExp();
            m_sldNum.value = m_roleBookActurallGet;
            mExchangeBuyNum.text = m_roleBookActurallGet.ToString();
            m_txtTip.text = Lang.get("BattleReportView_51", m_roleData.name, (m_roleBookActurallGet * GameUtils.Str2Int(m_kItemData.baseData.propValue[0][0])));
        });

        m_value = GameUtils.Str2Int(m_kItemData.baseData.propValue[0][0]);
        // Example: 250 room at 100 per book gives 250/100 + 1 = 3 books, so a partly used last
        // book fills the remainder. With 0 room it still gives 1. A per-book value of 0 throws
        // DivideByZeroException.
        m_roleExpBookGet = m_roleExpCanGet / m_value + 1;
        // The maximum is the smaller of the books needed and the books owned; for example, 3
        // needed and 10 owned gives 3.
        m_nMaxNum = Mathf.Min((int)m_roleExpBookGet, m_kItemData.count);
        m_sldNum.maxValue = m_nMaxNum;
        m_sldNum.minValue = 0;
        // Setting the value to 1 fires the slider listeners when 1 differs from the current value;
        // that syncs the count, the field and the tip.
        m_sldNum.value = 1;
    }

    #endregion

    #region Event

    /// <summary>
    /// Writes the count into the field and updates the buttons. Add is disabled at the maximum, Sub
    /// is enabled while num is at least 1, and Sure is greyed at 0.
    /// </summary>
    private void UpdateBuyNum(int num)
    {
        m_nCurBuyNum = num;
        if (!m_bNumNoLimit)
        {
            mExchangeBuyNum.text = string.Format("{0}", num);
        }
        else
        {
            mExchangeBuyNum.text = num.ToString();
        }

        if (m_objNumAdjust.activeSelf)
        {
            SetBtnEnableClick(m_btnAdd, m_bNumNoLimit || num != m_nMaxNum);
            SetBtnEnableClick(m_btnSub, m_bNumNoLimit || num >= 1);
        }
        if (m_nCurBuyNum == 0)
        {
            m_btnSure.SetGray(true);
            m_btnSure.interactable = false;
        }
        else
        {
            m_btnSure.SetGray(false);
            m_btnSure.interactable = true;
        }
    }

    private void OnBtnAddClick()
    {
        m_nCurBuyNum++;
        if (!m_bNumNoLimit)
        {
            m_nCurBuyNum = Mathf.Max(0, Mathf.Min(m_nCurBuyNum, m_nMaxNum));
        }
        // When the room left is below one book but not zero, exactly one book can be used. For
        // example, 40 room at 100 per book forces the count to 1.
        if (m_roleExpMax - m_roleExpNow < m_value && m_roleExpMax - m_roleExpNow != 0)
        {
            m_nCurBuyNum = 1;
            m_roleBookActurallGet = 1;
        }
        UpdateBuyNum(m_nCurBuyNum);
        CheckRoleExp();

        // Moves the slider to the clamped count, which fires its listeners.
        m_sldNum.value = m_roleBookActurallGet;
    }

    /// <summary>
    /// Records when the press began and registers OnAddPressing with TimerManager at 0.2 s; OnAddUp
    /// removes it.
    /// </summary>
    private void OnBtnAddPress()
    {
        m_nPressTime = Time.realtimeSinceStartup;
        YoukiaCore.TimerManager.AddTimer(0.2f, OnAddPressing);
    }

    /// <summary>
    /// On release, also pulls the slider back down if it went past the usable book count.
    /// </summary>
    private void OnAddUp()
    {
        YoukiaCore.TimerManager.RemoveTimer(OnAddPressing);
        if (m_sldNum.value > m_roleBookActurallGet)
        {
            m_sldNum.value = m_roleBookActurallGet;
        }
    }

    private void OnBtnSubClick()
    {
        m_nCurBuyNum--;
        m_nCurBuyNum = Mathf.Max(0, m_nCurBuyNum);
        UpdateBuyNum(m_nCurBuyNum);
        CheckRoleExp();
        m_sldNum.value = m_roleBookActurallGet;
    }

    private void OnBtnSubPress()
    {
        m_nPressTime = Time.realtimeSinceStartup;
        YoukiaCore.TimerManager.AddTimer(0.2f, OnSubPressing);
    }

    private void OnSubUp()
    {
        YoukiaCore.TimerManager.RemoveTimer(OnSubPressing);
    }

    /// <summary>
    /// For the first 3 s each call adds 1. After that, with the limit on, each call adds a tenth of
    /// the gap to the maximum: count 10 with max 110 steps to 20. Once the gap is under 10, the
    /// integer step is 0. With no limit the step is 10^((int)(delta−3)/3); at delta 7.5 that is 4/3
    /// = 1, so the step is 10.
    /// </summary>
    private void OnAddPressing()
    {
        float delta = (Time.realtimeSinceStartup - m_nPressTime);
        if (delta < 3)
        {
            m_nCurBuyNum = m_nCurBuyNum + 1;
            if (!m_bNumNoLimit)
            {
                m_nCurBuyNum = Mathf.Max(0, Mathf.Min(m_nCurBuyNum, m_nMaxNum));
            }
        }
        else if (!m_bNumNoLimit)
        {
            m_nCurBuyNum = m_nCurBuyNum + (m_nMaxNum - m_nCurBuyNum) / 10;
            m_nCurBuyNum = Mathf.Max(0, Mathf.Min(m_nCurBuyNum, m_nMaxNum));
        }
        else
        {
            m_nCurBuyNum = m_nCurBuyNum + (int)Mathf.Pow(10, (int)(delta - 3) / 3);
        }

        if (m_roleExpMax - m_roleExpNow < m_value && m_roleExpMax - m_roleExpNow != 0)
        {
            m_nCurBuyNum = 1;
            m_roleBookActurallGet = 1;
        }
        UpdateBuyNum(m_nCurBuyNum);
        CheckRoleExp();

        m_sldNum.value = m_roleBookActurallGet;
    }

    /// <summary>
    /// For the first 6 s each call subtracts 1. After that each call subtracts the ceiling of a
    /// tenth: 25 − ceil(2.5) = 22. The result never goes below 0.
    /// </summary>
    private void OnSubPressing()
    {
        float delta = (Time.realtimeSinceStartup - m_nPressTime);
        if (delta < 6)
        {
            m_nCurBuyNum = m_nCurBuyNum - 1;
            m_nCurBuyNum = Mathf.Max(0, m_nCurBuyNum);
        }
        else
        {
            m_nCurBuyNum = m_nCurBuyNum - Mathf.CeilToInt(m_nCurBuyNum / 10f);
            m_nCurBuyNum = Mathf.Max(0, m_nCurBuyNum);
        }

        UpdateBuyNum(m_nCurBuyNum);
        CheckRoleExp();

        // Here the slider follows m_nCurBuyNum itself, not the clamped book count.
        m_sldNum.value = m_nCurBuyNum;
    }

    private void OnSliderValueChange(float value)
    {
        // The value is floored, and updates run only when it differs, so a slider set from the
        // button paths to the same count does nothing here.
        int newValue = Mathf.FloorToInt(value);
        if (m_nCurBuyNum != newValue)
        {
            m_nCurBuyNum = newValue;
            UpdateBuyNum(m_nCurBuyNum);
            CheckRoleExp();
        }
    }

    void CloseView(CallBack back = null)
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.UseExperienceBookView, back);
    }

    /// <summary>
    /// Keeps the clickability and the grey look in step.
    /// </summary>
    private void SetBtnEnableClick(AorButton btn, bool bEnable)
    {
        btn.interactable = bEnable;
        GameUtils.SetButtonGrey(btn, !bEnable);
    }

    private void OnBtnSureClick()
    {
        // Recomputes first, so m_rolgeExpGet and the field both reflect the current clamped count.
        CheckRoleExp();
        if (m_kItemData.count > 0)
        {
            if (m_roleData.IsReachedMaxLevel == false)
            {
                // Adds this confirm's count to any amount already recorded for the same item id;
                // upExp then sends and clears the totals.
                if (!m_costDic.ContainsKey(m_kItemData.baseData.id))
                {
                    m_costDic.Add(m_kItemData.baseData.id, GameUtils.Str2Int(mExchangeBuyNum.text));
                }
                else
                {
                    int count = m_costDic[m_kItemData.baseData.id];
                    count += GameUtils.Str2Int(mExchangeBuyNum.text);
                    m_costDic[m_kItemData.baseData.id] = count;
                }

                int lvNow = m_roleData.Lv;
                int exp = GameUtils.Str2Int(m_kItemData.baseData.propValue[0][0]);
                long expMax = m_roleData.Exp + m_rolgeExpGet;
                if (expMax != m_roleData.Exp)
                {
                    // ExpExtra grows by the gain before Exp itself is increased below.
                    m_roleData.ExpExtra += expMax - m_roleData.Exp;
                }
                // The bag removal is capped at m_roleExpBookGet, while the local count drops by
                // the field value.
                BagManager.Inst.RemoveItemData(m_kItemData, (int)Math.Min(GameUtils.Str2Int(mExchangeBuyNum.text), m_roleExpBookGet), true);
                m_roleData.Exp += m_rolgeExpGet;
                m_kItemData.count -= GameUtils.Str2Int(mExchangeBuyNum.text);

                m_kItemPref.UpdateCount(m_kItemData);
                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleExpUpdate);
                upExp();
                // If Lv changed after the experience was added, the level-up message is shown;
                // otherwise the plain gain message.
                if (lvNow != m_roleData.Lv)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowInfo_4", m_roleData.name, m_rolgeExpGet, m_roleData.Lv), 0.5f, 0, false);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowInfo_3", m_roleData.name, m_rolgeExpGet), 0.5f, 0, false);
                }
            }
            else
            {
                long time = TimeKit.GetNowUnixTime();
                if (time - m_useExpTime > 1)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_HeroReachMaxLevel"), 0.5f, 0, false);
                    m_useExpTime = TimeKit.GetNowUnixTime();
                }
            }
        }
        else
        {
            long time = TimeKit.GetNowUnixTime();
            if (time - m_useExpTime > 1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_NotItem", m_kItemData.baseData.name), 0.5f, 0, false);
                m_useExpTime = TimeKit.GetNowUnixTime();
            }
        }

        // Runs for every branch, passing the remaining item count, and then the window closes.
        callback1(m_kItemData.count);
        CloseView();
    }

    /// <summary>
    /// Builds the request string as "id,count,id,count"; for example, {1001: 3} becomes "1001,3".
    /// With an empty map the string is empty, so no request is sent and the flag and callback are
    /// handled at once.
    /// </summary>
    private void upExp(CallBack callBack = null)
    {
        if (m_roleData == null)
            return;

        m_ExpAccessing = true;
        string str = "";
        int[] num = new int[m_costDic.Count];
        m_costDic.Values.CopyTo(num, 0);
        List<ItemData> list = new List<ItemData>();
        foreach (KeyValuePair<long, int> p in m_costDic)
        {
            str += p.Key.ToString();
            str += ",";
            str += p.Value;
            str += ",";
            list.Add(ItemData.GetNewItemData(p.Key, null, p.Value));
        }
        str = str.TrimEnd(',');
        m_costDic.Clear();

        if (!string.IsNullOrEmpty(str))
        {
            GameNetBase.getNet<HeroNet>().UPExp(m_roleData.uid, str, () =>
            {
                m_ExpAccessing = false;
                if (callBack != null)
                {
                    callBack();
                }
            });
        }
        else
        {
            m_ExpAccessing = false;
            if (callBack != null)
            {
                callBack();
            }
        }
    }

    void OnBtnCancelClick()
    {
        this.CloseView();
    }

    private void OnExchageBuyNumChange(string _InputString)
    {
        // Empty input counts as 0. Setting the slider fires its listeners, which clamp the count;
        // CheckRoleExp then rewrites the field with the clamped count.
        int input = string.IsNullOrEmpty(_InputString) ? 0 : GameUtils.Str2Int(_InputString);

        m_sldNum.value = input;
        mExchangeBuyNum.text = input.ToString();
        CheckRoleExp();
    }
    /// <summary>
    /// Recomputes the maximum from the current item count, then books = min(chosen, max) and gain =
    /// experience per book × books. For example, 100 per book with 5 chosen and a max of 3 gives 3
    /// books and 300 experience.
    /// </summary>
    public void CheckRoleExp()
    {
        int ExpMax = m_kItemData.count;
        int count = Mathf.Min((int)m_roleExpBookGet, ExpMax);
        m_nMaxNum = count;
        m_roleBookActurallGet = Mathf.Min(m_nCurBuyNum, m_nMaxNum);
        m_rolgeExpGet = m_value * m_roleBookActurallGet;
        mExchangeBuyNum.text = m_roleBookActurallGet.ToString();
    }

    #endregion
}
