/*
 * A window that lets the player choose one of the three countries other than their own and request
 * a move there. On awake it wraps the grid children Gird/0 to Gird/2 as items bound to country
 * values 1 to 3. Initialization hides the player's current country and preselects the first other
 * one. Clicking an item stores its country in m_countryTemp and moves the select mask. Confirming
 * asks the model, shows a confirmation dialog, then sends the request, and on success shows a
 * float message and closes.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.Resource.Core;
public class ChangeCountryController : GuiTreeController
{
    AorButton m_confirm;
    AorButton m_closebtn;
    PlayerCountry m_countryTemp;
    ChangeCountryModel m_model;
    List<SpecCountryItem> m_nCountryItemList = new List<SpecCountryItem>();
    /// <summary>
    /// Wraps one grid child: its button passes the item's stored country back to the parent, and
    /// its SelectMask child shows the highlight.
    /// </summary>
    class SpecCountryItem
    {
        GameObject m_objItem;
        ChangeCountryController m_parent;
        GameObject m_objSelectMask;
        public PlayerCountry m_nCountry;
        public SpecCountryItem(GameObject obj, ChangeCountryController parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_objSelectMask = GameUtils.GetChild(m_objItem, "SelectMask");
            AorButton btn = m_objItem.GetComponent<AorButton>();
            btn.onClick.AddListener(OnBtnItemClick);
        }
        void OnBtnItemClick()
        {
            m_parent.OnBtnCountryClick(m_nCountry);
        }
        public void Init(PlayerCountry country)
        {
            m_nCountry = country;
        }
        public void Show()
        {
            m_objItem.SetActive(true);
        }
        public void Hide()
        {
            m_objItem.SetActive(false);
        }
        public void ShowSelectMask(bool bShow)
        {
            m_objSelectMask.SetActive(bShow);
        }
    }
    public override void OnAwake()
    {
        base.OnAwake();
        m_model = ChangeCountryModel.Instance;
        m_confirm = transform.Find("Btn_Confirm").GetComponent<AorButton>();
        m_closebtn = transform.Find("Btn_Close").GetComponent<AorButton>();
        // Item i maps to country i + 1, so Gird/0 becomes (PlayerCountry)1; UpdateSelectMask and
        // InitCountryIconPostion index exactly these three entries.
        for (int i = 0; i < 3; ++i)
        {
            GameObject obj = GameUtils.GetChild(gameObject, "Gird/" + i.ToString());
            SpecCountryItem item = new SpecCountryItem(obj, this);
            item.Init((PlayerCountry)(i + 1));
            m_nCountryItemList.Add(item);
        }
    }
    protected override void Initialization()
    {
        base.Initialization();
        // Stores the open day in player prefs every time the window is initialized.
        PlayerPrefsManager.Instance.SetChangeCountryOpenDay();
        m_confirm.onClick.AddListener(ConfirmChangeCountry);
        m_closebtn.onClick.AddListener(CloseBtn);
        InitCountryIconPostion();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // This event is raised from OnDestroy, so its listeners run as the window goes away.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ChangeCountry_Open);
    }

    void OnBtnCountryClick(PlayerCountry country)
    {
        m_countryTemp = country;
        UpdateSelectMask();
    }

    public void ConfirmChangeCountry()
    {
        // The model decides whether the change is allowed; when it refuses, this method shows
        // nothing itself.
        if (!ChangeCountryModel.Instance.CheckChangeCountryEnable(m_countryTemp))
        {
            return;
        }
        PopViewManager.Instance.ShowConfirmView(Lang.get("Tips_ChangeCountryConfirm", new object[] { GameUtils.GetCountryName(m_countryTemp) }), "", "", delegate (object[] x)
        {
            // The request is sent only from the dialog's confirm callback, and ChangeCountryIcon
            // is passed as the callback that runs afterwards.
            m_model.SendChangeCountryInfo(m_countryTemp, ChangeCountryIcon);
        });
    }

    public void CloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangeCountry);
    }

    void ChangeCountryIcon()
    {
        // Reads PlayerModel.Inst.Country when the callback runs, so the message names the country
        // the player model holds at that moment.
        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ChangeCountrySuccess", new object[] { GameUtils.GetCountryName(PlayerModel.Inst.Country) }), 0.5f, 0);
        CloseBtn();
    }

    void UpdateSelectMask()
    {
        for (int i = 0; i < 3; ++i)
        {
            m_nCountryItemList[i].ShowSelectMask(m_nCountryItemList[i].m_nCountry == m_countryTemp);
        }
    }

    void InitCountryIconPostion()
    {
        // bC marks that a visible item has been preselected, so only the first one is. For
        // example, a player in country 1 hides item 0 and country 2 is preselected.
        bool bC = false;
        for (int i = 0; i < 3; ++i)
        { 
            if (m_nCountryItemList[i].m_nCountry == PlayerModel.Inst.Country)
            {
                m_nCountryItemList[i].Hide();
            }
            else
            {
                m_nCountryItemList[i].Show();
                if (!bC)
                {
                    OnBtnCountryClick((PlayerCountry)(i + 1));
                    bC = true;
                }
            }
        }
    }
}
