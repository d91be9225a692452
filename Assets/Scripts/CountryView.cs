/*
 * Hosts the country screen as four panels, Basic, Manor, Office and Spy, switched by a right-side
 * page tag strip. Each panel object is built from a named child during Initialization. UpdateView
 * activates the chosen panel through that panel's own refresh method and hides the other three.
 * The starting tab comes from CountryModel.PreShowTag, which is read before the model's ClearTag
 * is called. Two global events keep the Manor and Office panels current; they are added in
 * Initialization and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaCore;

/// <summary>
/// 国家主界面
/// </summary>
public class CountryView : GuiTreeController
{
    private CountryView_Basic m_kBasic;
    private CountryView_Manor m_kManor;
    private CountryView_Office m_kOffice;
    private CountryView_Spy m_kSpy;

    // UI
    private PageTagManager m_kPageTagManager;

    // Model
    private CountryModel m_kModel;

    // 当前Tag
    private CountryViewTag m_nCurTag;

    protected override void Initialization()
    {
        base.Initialization();

        // 庄园界面
        GameObject objManor = GameUtils.GetChild(gameObject, "Manor", true);
        m_kManor = new CountryView_Manor(objManor, this);

        // 官职界面
        GameObject objOffice = GameUtils.GetChild(gameObject, "Office", true);
        m_kOffice = new CountryView_Office(objOffice, this);

        // 间谍界面
        GameObject objSpy = GameUtils.GetChild(gameObject, "Spy", true);
        m_kSpy = new CountryView_Spy(objSpy, this);

        // 概览
        GameObject objBasic = GameUtils.GetChild(gameObject, "Basic", true);
        m_kBasic = new CountryView_Basic(objBasic, this);

        m_kPageTagManager = GameUtils.GetChild<PageTagManager>(gameObject, "RightPageTagPref", true);
        // The name list and both icon lists must stay in the same order, because OnTagChange casts
        // the clicked index straight to CountryViewTag.
        List<string> tagNameList = new List<string>
        {
            Lang.get("Country_Tag1"),
            Lang.get("Country_Tag2"),
            Lang.get("Country_Tag3"),
            Lang.get("Country_Tag4"),
        };

        List<string> spriteUnSelectList = new List<string>
        {
            GameUtils.GetTagIconName(TagIconType.Basic, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.Manor, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.Offical, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.Quisling, TagState.UnSelect)
        };

        List<string> spriteSelectList = new List<string>
        {
            GameUtils.GetTagIconName(TagIconType.Basic, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.Manor, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.Offical, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.Quisling, TagState.Select),
        };
        m_kPageTagManager.InitData(tagNameList, spriteUnSelectList, spriteSelectList, OnTagChange, null, new Vector2(0, -100), 0, false, "Ui/TagIcon/TagIcon2_RGB");

        m_kModel = CountryModel.Instance;
        // The requested tab must be read and drawn before ClearTag runs on the model just below.
        m_nCurTag = m_kModel.PreShowTag;
        UpdateView(m_nCurTag);
        m_kModel.ClearTag();

        AorButton btnClose = GameUtils.GetChild<AorButton>(gameObject, "closeBtn", true);
        btnClose.onClick.AddListener(OnbtnCloseClick);

        // Both handlers are removed in OnDestroy with the same arguments, so any event added here
        // needs a matching removal there.
        Main.Inst.GlobalEvent.AddEvent(eName.OnCountryUpdate, OnReceiveCountryUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnCountryUpdate, OnReceiveCountryUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
    }

    private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // Stores the tab so the event handlers below know which panel is visible.
        m_nCurTag = (CountryViewTag)index;
        UpdateView(m_nCurTag);
    }

    /// <summary>
    /// 庄园更新
    /// </summary>
    private void OnReceiveCountryUpdate(params object[] args)
    {
        // Country updates that arrive while another tab is shown are ignored here; the Manor panel
        // is redrawn through UpdateView when its tab is next chosen.
        if (m_nCurTag == CountryViewTag.Manor)
        {
            m_kManor.UpdateView();
        }
    }

    /// <summary>
    /// 官职更新
    /// </summary>
    /// <param name="obj"></param>
    private void OnReceiveOfficialRankUpdate(params object[] obj)
    {
        // The official info is requested on every rank update. OnReceiveOfficialUpdate runs
        // whatever tab is shown, but the Office panel's data is redrawn only if its tab is
        // current.
        OfficialModel.Instance.SendGetOfficialInfo(delegate(){
            m_kOffice.OnReceiveOfficialUpdate();
            if (m_nCurTag == CountryViewTag.Official)
            {
                m_kOffice.UpdateData(PlayerModel.Inst.Country);
            }
        });
    }

    /// <summary>
    /// 更新页签显示
    /// </summary>
    /// <param name="tag"></param>
    private void UpdateView(CountryViewTag tag)
    {
        // Exactly one panel is refreshed and the other three are hidden. A tag outside these four
        // values leaves every panel as it is.
        if (tag == CountryViewTag.Basic)
        {
            m_kBasic.UpdateData();
            m_kManor.Hide();
            m_kOffice.Hide();
            m_kSpy.Hide();
        }
        else if (tag == CountryViewTag.Manor)
        {
            m_kBasic.Hide();
            m_kManor.UpdateView();
            m_kOffice.Hide();
            m_kSpy.Hide();
        }
        else if (tag == CountryViewTag.Official)
        {
            m_kBasic.Hide();
            m_kManor.Hide();
            m_kOffice.UpdateData(PlayerModel.Inst.Country);
            m_kSpy.Hide();
        }
        else if (tag == CountryViewTag.Spy)
        {
            m_kBasic.Hide();
            m_kManor.Hide();
            m_kOffice.Hide();
            m_kSpy.UpdateView();
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    private void OnbtnCloseClick()
    {
        // Closing goes through SGGame.GotoParent, not through the window manager used by the spy
        // search window.
        SGGame.Instance.GotoParent();
    }
}
