/*
 * Builds a cost-confirmation popup from the PopViewInfo in the window's first start argument. It
 * shows one row per required item with the owned count against the needed count, plus a title, a
 * tip and sure/close buttons. Initialization caches child widgets by fixed paths, then InitData
 * checks that the info is Cost type before InitView fills the grid. The sure button runs the OK
 * handler only if no listed item was short when the rows were built; otherwise it shows a float
 * message. Both buttons close the window through AorWindowBase.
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

class PopCostViewController : GuiTreeController
{
    PopViewInfo m_curShowInfo;

    Text m_txtTitle;
    Text m_txtSure;
    AorButton m_btnSure;
    Text m_txtTips;
    AorButton m_btnClose;
    GridLayoutGroup m_Grid;
    GameObject m_itemPrefab;

    AorWindowBase m_kAorWindow;

    protected override void Initialization()
    {
        base.Initialization();
        m_btnSure = transform.Find("Confirm/Op/Btn_Sure").GetComponent<AorButton>();
        m_txtSure = transform.Find("Confirm/Op/Btn_Sure/Text").GetComponent<Text>();
        m_btnClose = transform.Find("Confirm/btn_close").GetComponent<AorButton>();
        m_Grid = transform.Find("Confirm/Grid").GetComponent<GridLayoutGroup>();
        m_txtTips = transform.Find("Confirm/tips").GetComponent<Text>();
        m_txtTitle = transform.Find("Confirm/Lbl_Title").GetComponent<Text>();
        m_itemPrefab = transform.Find("Confirm/Item").gameObject;

        m_kAorWindow = this.GetComponent<AorWindowBase>();
        // InitData reads this field, so it must be set before the call below.
        m_curShowInfo = m_kAorWindow.StartArgs[0] as PopViewInfo;
        InitData();
    }

    void InitData()
    {
        if (m_curShowInfo.m_Type != PopView_Type.Cost)
        {
            Log.Warning("类型不匹配");
            return;
        }
        InitView(m_curShowInfo);
    }

    public void InitView(PopViewInfo info)
    {
        // With no item list, nothing else is set up either: the title, tips and button listeners
        // keep their prefab state.
        if (info.NeedItemList==null) { return; }
        bool _canClickOKBtn = true;
        // Clears rows from any earlier InitView call so repeated calls do not stack rows.
        GameUtils.ClearChildren(m_Grid.transform);
        for (int i = 0; i < info.NeedItemList.Count; i++)
        {
            ItemData item = ItemData.GetNewItemData(info.NeedItemList[i].sid);
            GameObject _temp = GameUtils.addChild(m_itemPrefab, m_Grid.transform);
            _temp.transform.localScale = Vector3.one * 0.7f;
            ItemPref _itemPref = _temp.transform.Find("ItemPref").GetComponent<ItemPref>();
            _itemPref.SetData(item);
            Text _txtNumber = _temp.transform.Find("Lbl_Content_3").GetComponent<Text>();
            int _currentcount = 0;
            // Ids that are ResType values are counted from the player's currency. Other ids are
            // counted from the bag, and stay 0 when the bag has no such item.
            if (GameUtils.IdInEnum<ResType>((int)info.NeedItemList[i].sid))
                _currentcount = (int)PlayerModel.Inst.GetCoinCount((ResType)(int)info.NeedItemList[i].sid);
            else
            {
                ItemData itembag = BagManager.Inst.GetItemDataBySid(info.NeedItemList[i].sid);
                if (itembag != null)
                {
                    _currentcount = itembag.count;
                }
            }
            // For example, owning 3 of 5 needed shows "x 3/5".
            _txtNumber.text = "x " + _currentcount + "/" + info.NeedItemList[i].NeedCount;
            // True when the item is short. With 3 owned and 5 needed it is true, which disables OK
            // and shows this row's Btn_Add.
            bool _itemEnouth = _currentcount < info.NeedItemList[i].NeedCount;
            // Once any item is short, the flag stays false for the rest of the loop.
            if (_canClickOKBtn && _itemEnouth)
                _canClickOKBtn = false;
            AorButton _btn = _temp.transform.Find("Btn_Add").GetComponent<AorButton>();
            _btn.onClick.RemoveAllListeners();
            _btn.onClick.AddListener(() => {
                PopViewManager.Instance.ShowFloatView(Lang.get("PopCostViewController_1"), 0.5f);
            });
            _btn.gameObject.SetActive(false);
            _btn.gameObject.SetActive(_itemEnouth);
        }
        if (info.m_strTitle == null || info.m_strTitle.Equals(string.Empty))
        {
            m_txtTitle.text = Lang.get("Common_Title");
        }
        else
        {
            m_txtTitle.text = info.m_strTitle;
        }
        m_btnClose.gameObject.SetActive(info.m_bShowExitBtn);
        m_btnSure.gameObject.SetActive(true);
        m_btnSure.transform.localPosition = Vector3.zero;
        m_txtTips.text = info.m_strBottomTip;
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(() => {
            CloseView();
        });
        m_btnSure.onClick.RemoveAllListeners();
        // The lambda captures _canClickOKBtn as computed above, so the check uses counts from
        // InitView time, not click time. The window closes on either outcome.
        m_btnSure.onClick.AddListener(() => {
            if (_canClickOKBtn)
            {
                if (info.m_okHandler != null)
                    info.m_okHandler(info.m_opArgs);
            }
            else
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"), 0.5f);
            CloseView();
        });
        m_txtSure.text = info.m_strSureText;
    }

    void CloseView()
    {
        // Fetches the window again if the cached reference is missing.
        if (null == m_kAorWindow)
        {
            m_kAorWindow = transform.GetComponent<AorWindowBase>();
        }
        m_kAorWindow.Close(null);
    }
}
