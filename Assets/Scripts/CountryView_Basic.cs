/*
 * Fills the country overview panel with four kinds of data: the holders of the three offices at
 * the end of the office list, the player's town counts by state, the town bonus text, and win
 * records against the two rival countries. The constructor resolves all child widgets and wraps
 * the leader slots and record rows in nested helper classes. It also fixes the office list and the
 * rival list once. UpdateData then re-reads model values each time the tab is shown.
 * SpecLeaderItem switches between a filled and an empty look depending on whether the office has a
 * holder, and SpecRecord shows both flags plus a win count or a no-record line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaCore;

/// <summary>
/// 国家概况
/// </summary>
public class CountryView_Basic
{
    private GameObject m_objWgt;
    private CountryView m_parent;
    /// <summary>
    /// Offices are taken from OfficialModel once, at construction; UpdateData reads the last three
    /// entries.
    /// </summary>
    private List<OfficialConfig> m_nDataList = new List<OfficialConfig>();
    /// <summary>
    /// Filled in the constructor with every PlayerCountry value that is Shu, Wu or Wei and is not
    /// the player's own. UpdateData reads indices 0 and 1.
    /// </summary>
    private List<PlayerCountry> m_nCountryTypes = new List<PlayerCountry>();// 两个敌对国家

    private SpecLeaderItem m_kLeader_1;     // 领袖1
    private SpecLeaderItem m_kLeader_2;     // 领袖2
    private SpecLeaderItem m_kLeader_3;     // 领袖3
    private Text m_txtTown_Defence;         // 驻防中庄园数量
    private Text m_txtTown_Attack;          // 竞争中庄园数量
    private Text m_txtTown_Own;             // 自有庄园数量
    private Text m_txtAttr;                 // 单个庄园的buff加成
    private SpecRecord m_kRecord_1;         // 国战记录1
    private SpecRecord m_kRecord_2;         // 国战记录2

    public CountryView_Basic(GameObject obj, CountryView parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        
        GameObject objLeader1 = GameUtils.GetChild(m_objWgt, "Office/0", true);
        m_kLeader_1 = new SpecLeaderItem(objLeader1);

        GameObject objLeader2 = GameUtils.GetChild(m_objWgt, "Office/1", true);
        m_kLeader_2 = new SpecLeaderItem(objLeader2);

        GameObject objLeader3 = GameUtils.GetChild(m_objWgt, "Office/2", true);
        m_kLeader_3 = new SpecLeaderItem(objLeader3);

        GameObject objRecord1 = GameUtils.GetChild(m_objWgt, "Info/Record_1", true);
        m_kRecord_1 = new SpecRecord(objRecord1);

        GameObject objRecord2 = GameUtils.GetChild(m_objWgt, "Info/Record_2", true);
        m_kRecord_2 = new SpecRecord(objRecord2);

        m_txtTown_Defence = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Defence", true);
        m_txtTown_Attack = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Attack", true);
        m_txtTown_Own = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Own", true);
        m_txtAttr = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Buff", true);

        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();
        // 取得除了自己阵营之外的两个阵营
        foreach (PlayerCountry country in Enum.GetValues(typeof(PlayerCountry)))
        {
            // With the player in Wei, Shu and Wu are added in enum order. Values other than these
            // three are skipped even when they differ from the player's country.
            if (PlayerModel.Inst.Country != country)
            {
                if (country == PlayerCountry.Shu || country == PlayerCountry.Wu || country == PlayerCountry.Wei)
                {
                    m_nCountryTypes.Add(country);
                }
            }
        }
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    public void UpdateData()
    {
        m_objWgt.SetActive(true);
        int count = m_nDataList.Count;
        // The list needs at least three entries. Leader 1 takes the last office, leader 2 the one
        // before it and leader 3 the third from the end; with 7 entries that is indices 6, 5 and
        // 4.
        m_kLeader_1.SetUserData(m_nDataList[count-1]);
        m_kLeader_2.SetUserData(m_nDataList[count-2]);
        m_kLeader_3.SetUserData(m_nDataList[count-3]);

        // Each line reads "state name:count" for the player's own country, using the same
        // TownState values as the Manor tabs.
        m_txtTown_Defence.text = string.Format("{0}:{1}", Lang.get("Country_Manor_State_0"), CountryModel.Instance.GetTownNumByState(PlayerModel.Inst.Country, TownState.Defencing));
        m_txtTown_Attack.text = string.Format("{0}:{1}", Lang.get("Country_Manor_State_1"), CountryModel.Instance.GetTownNumByState(PlayerModel.Inst.Country, TownState.Attacking));
        m_txtTown_Own.text = string.Format("{0}:{1}", Lang.get("Country_Manor_State_2"), CountryModel.Instance.GetTownNumByState(PlayerModel.Inst.Country, TownState.Owned));


        List<long> list = CountryModel.Instance.GetOwnedCountrySids(PlayerModel.Inst.Country);
        // With no owned towns the bonus model is not queried and 0 is shown.
        if (list.Count > 0)
        {
            //计算 核心产出 所唯一的攻防buff总加成
            AttrData data = AddAttrModel.Instance.GetTargetAddAttrDataByTownSids(CountryModel.Instance.GetOwnedCountrySids(PlayerModel.Inst.Country), AddAttrType.Coin_Output);
            // The bonus fraction is passed through GameUtils.DoubleMul with 100 before it goes
            // into the localized text.
            double percent = GameUtils.DoubleMul(data.m_nPercent, 100);
            m_txtAttr.text = Lang.get("Country_AttDesc", percent);

        }
        else
            m_txtAttr.text = Lang.get("Country_AttDesc", 0);

        // Win counts are looked up from the player's country against each rival. SpecRecord shows
        // a negative count as no record.
        int winTimes = CountryModel.Instance.GetWinRecordByCountry(PlayerModel.Inst.Country, m_nCountryTypes[0]);
        m_kRecord_1.UpdateData(m_nCountryTypes[0], winTimes);
        winTimes = CountryModel.Instance.GetWinRecordByCountry(PlayerModel.Inst.Country, m_nCountryTypes[1]);
        m_kRecord_2.UpdateData(m_nCountryTypes[1], winTimes);
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// Shows one office slot. It keeps the holder's OfficialData so the search button can look that
    /// player up by name.
    /// </summary>
    private class SpecLeaderItem
    {
        private ItemPref m_kItemPref;
        private Text m_txtName;
        private Text m_txtUnion;
        private Text m_txtFeat;
        private GameObject m_objNull;
        private AorButton m_btnSearch;

        private OfficialData m_nData;

        public SpecLeaderItem(GameObject obj)
        {
            m_kItemPref = GameUtils.GetChild<ItemPref>(obj, "ItemPref", true);
            // Set before any SetData call so this slot shows user icons.
            m_kItemPref.PrefType = ItemPref.ItemPrefType.userIcon;
            m_txtName = GameUtils.GetChild<Text>(obj, "Txt_Name", true);
            m_objNull =  GameUtils.GetChild(obj, "Txt_Null", true);
            m_txtUnion = GameUtils.GetChild<Text>(obj, "Txt_Union", true);
            m_txtFeat = GameUtils.GetChild<Text>(obj, "Txt_Feat", true);
            m_btnSearch = GameUtils.GetChild<AorButton>(obj, "Btn_Search", true);
            m_btnSearch.onClick.AddListener(OnBtnSearchClick);
        }

        public void SetUserData(OfficialConfig config)
        {
            // Only the first holder returned for this office in the player's country is shown.
            List<OfficialData> dataList = OfficialModel.Instance.GetOfficeDataByOffice(PlayerModel.Inst.Country, config.id);
            if (dataList != null && dataList.Count > 0)
            {
                m_nData = dataList[0];
                // The holder's icon is stored as a string and converted to a long id before the
                // icon config lookup.
                long iconID = GameUtils.Str2Long(m_nData.icon);
                UserIconConfig dataConfig = UserIconModel.Instance.GetConfig(iconID);
                m_kItemPref.SetData(dataConfig, true, false);
                m_kItemPref.ShowName(true, true, config.name);

                m_txtName.text = m_nData.name;
                m_txtUnion.text = m_nData.unionName;
                m_txtFeat.text = string.Format("{0}:{1}", Lang.get("Res_Feats"), m_nData.feat);
                m_objNull.SetActive(false);
                m_btnSearch.gameObject.SetActive(true);
            }
            else
            {
                // Clearing m_nData also makes a search click return early, on top of hiding the
                // button below.
                m_nData = null;
                // An empty slot still shows the office name, with a null icon config.
                m_kItemPref.SetData(null, true, false);
                m_kItemPref.ShowName(true, true, config.name);

                m_txtName.text = "";
                m_txtUnion.text = "";
                m_txtFeat.text = ""; 
                m_objNull.SetActive(true);
                m_btnSearch.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 搜索查看官员
        /// </summary>
        private void OnBtnSearchClick()
        {
            if (m_nData == null) return;
            CommonModel.Inst.SendFindUserDataAndShowView(m_nData.name, false);
        }
    }

    private class SpecRecord
    {
        private GameObject m_objWgt;
        private AorImage m_imgSelf;
        private AorImage m_imgEnemy;
        private Text m_txtRecord;

        public SpecRecord(GameObject obj)
        {
            m_objWgt = obj;
            m_imgSelf = GameUtils.GetChild<AorImage>(m_objWgt, "Self", true);
            m_imgEnemy = GameUtils.GetChild<AorImage>(m_objWgt, "Others", true);
            m_txtRecord = GameUtils.GetChild<Text>(m_objWgt, "Txt_Record", true);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        public void UpdateData(PlayerCountry country, int winTimes)
        {
            // The player's own flag is reloaded on every update along with the rival's, both from
            // the same atlas path.
            m_imgSelf.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country), null, "");
            m_imgEnemy.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(country), null, "");
            // A negative winTimes means no record; zero or more is formatted into the record text.
            if (winTimes < 0)
            {
                m_txtRecord.text = Lang.get("Country_NotRecord");
            }
            else
            {
                m_txtRecord.text = Lang.get("Country_Record", winTimes);
            }
        }

    }
}
