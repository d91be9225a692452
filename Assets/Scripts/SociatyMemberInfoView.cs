/*
 * Window controller that shows one member's details. Initialization reads the SociatyMemberData
 * passed as the window's first start argument, binds the child widgets by path and asks the server
 * for that member's info by uid. UpdateView then fills the header from both the local data and the
 * server array. It also fills a five-row scroll list whose titles come from m_infoStrList.
 */
using Common;
using Engine;
using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;

public class SociatyMemberInfoView : GuiTreeController
{
    /// <summary>
    /// Row titles in scroll order. Row i shows server element i+1, so InfoCount must not exceed the
    /// length of this array.
    /// </summary>
    string[] m_infoStrList = new string[] { Lang.get("SociatyMemberContribution"),
    Lang.get("SociatyMemberHelpNum"), Lang.get("SociatyMemberEmperor"), Lang.get("SociatyMemberCityDonate"), Lang.get("SociatyMemberCityWar") };
    private string ItemPath = "TSUprefabs/SociatySystemView/Item/SociatyMemberInfoItem";
    private static int InfoCount = 5;
    private ItemPref m_kRole;
    private Text m_txtName_Other;
    private Text m_txtName_Self;
    private Text m_txtLv;
    private AorImage m_imgCountry;
    private Text m_txtVip;
    private AorButton m_btnClose;
    private MyScrollList m_MyScrollList;

    private AorWindowBase m_kAorWindow;
    SociatyMemberData m_SociatyMemberData;

    protected override void Initialization()
    {
        base.Initialization();
        m_kAorWindow = base.GetComponent<AorWindowBase>();
        // The cast uses as, so a start argument of a different type gives null, and the uid access
        // below then throws.
        m_SociatyMemberData = m_kAorWindow.StartArgs[0] as SociatyMemberData;
        m_kRole = GameUtils.GetChild<ItemPref>(this.gameObject, "Info/ItemPref");
        m_txtName_Other = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Name_Other");
        m_txtName_Self = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Name_Self");
        m_txtLv = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Lv");
        m_imgCountry = GameUtils.GetChild<AorImage>(this.gameObject, "Info/Img_Country");
        m_txtVip = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Vip");
        m_MyScrollList = GameUtils.GetChild<MyScrollList>(this.gameObject, "Info/root/ScrollList");
        m_btnClose = GameUtils.GetChild<AorButton>(this.gameObject, "Info/btn_close");
        m_btnClose.onClick.AddListener(CloseView);

        // The view is filled only in the response callback, so until then the widgets keep their
        // prefab content.
        GameNetBase.getNet<SociatySystemNet>().GetMemberInfoView(m_SociatyMemberData.Uid.ToString(),
        delegate(ErlArray array)
        {
            UpdateView(array);
        });
    }

    void UpdateView(ErlArray _erl)
    {
        if (m_SociatyMemberData.IconConfig != null)
        {
            m_kRole.SetData(m_SociatyMemberData.IconConfig, false, false);
        }
        // The member's uid is compared as a string with the local player's uid to decide which of
        // the two name labels is shown.
        if (m_SociatyMemberData.Uid.ToString() == PlayerModel.Inst.Uid)
        {
            m_txtName_Other.gameObject.SetActive(false);
            m_txtName_Self.gameObject.SetActive(true);
            m_txtName_Self.text = m_SociatyMemberData.name;
        }
        else
        {
            m_txtName_Other.gameObject.SetActive(true);
            m_txtName_Other.text = m_SociatyMemberData.name;
            m_txtName_Self.gameObject.SetActive(false);
        }
        m_txtLv.text = Lang.get("Common_Level", m_SociatyMemberData.Level);
        // The flag sprite is chosen from PlayerModel's country, not from the member data.
        m_imgCountry.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country), null);
        // Element 0 of the response is the VIP value, shown with a VIP prefix, for example VIP3.
        m_txtVip.text = String.Format("VIP{0}", _erl.Value[0].getValueString());
        m_MyScrollList.StartUpdataDragInfo(InfoCount, (Transform _Obj, int _SelectNum) =>
        {
            // Each row prefab loaded from ItemPath needs children named Title and Num that carry
            // AorText.
            AorText kTitleText = _Obj.Find("Title").GetComponent<AorText>();
            kTitleText.text = m_infoStrList[_SelectNum];

            AorText kNumText = _Obj.Find("Num").GetComponent<AorText>();
            // Row index 3 reads element 4, which is a nested array of pairs; the second values of
            // the pairs are summed, so pairs [a,10] and [b,25] show 35. Every other row shows
            // element _SelectNum+1 as text.
            if (_SelectNum + 1 == 4)
            {
                int num = 0;


                ErlArray m_ziyuan = _erl.Value[_SelectNum + 1] as ErlArray;
                for (int i = 0; i < m_ziyuan.Value.Length; i++)
                {
                    ErlArray m_details = m_ziyuan.Value[i] as ErlArray;

                    num += GameUtils.Str2Int(m_details.Value[1].getValueString());
                }
                kNumText.text = num.ToString();
            }
            else
            {
                kNumText.text = _erl.Value[_SelectNum + 1].getValueString();
            }
        }, ItemPath);
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyMemberInfoView);
    }
}
