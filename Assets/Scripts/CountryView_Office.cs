/*
 * Builds a scrollable list of offices on a RichGrid, one row per config from OfficialModel, filled
 * in reverse config order. Every holder of an office appears in the row's collapsible sub-grid,
 * and none are shown inline. Each row keeps its expanded state across UpdateData calls and resizes
 * to match the new holder count. Expanding or collapsing tweens the sub-grid's Y scale while the
 * grid's force-refresh flag is on. That flag also stops other rows from starting a tween, and
 * OnReceiveOfficialUpdate only swaps the config list.
 */
using DG.Tweening;
using Dxx.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountryView_Office
{
    private GameObject m_objWgt;
    private CountryView m_parent;
    private GameObject m_objTempOfficeItem;

    private RichGrid m_kRichGrid;
    /// <summary>
    /// Row wrappers; row i shows config Count-1-i. Rows are created as needed and never removed.
    /// </summary>
    private List<SpecOfficeItem> m_kOfficeList = new List<SpecOfficeItem>();

    private List<OfficialConfig> m_nDataList = new List<OfficialConfig>();
    public CountryView_Office(GameObject obj)
    {
        m_objWgt = obj;

        m_kRichGrid = GameUtils.GetChild<RichGrid>(m_objWgt, "ScrollView/Panel/Grid");
        // The template lives inside the Grid that the cloned rows are added to.
        m_objTempOfficeItem = GameUtils.GetChild(m_objWgt, "ScrollView/Panel/Grid/Pref");

        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();
    }
    /// <summary>
    /// Same setup as the other constructor, but also keeps the CountryView.
    /// </summary>
    public CountryView_Office(GameObject obj, CountryView parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_kRichGrid = GameUtils.GetChild<RichGrid>(m_objWgt, "ScrollView/Panel/Grid");
        m_objTempOfficeItem = GameUtils.GetChild(m_objWgt, "ScrollView/Panel/Grid/Pref");

        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();
    }

    public void OnReceiveOfficialUpdate()
    {
        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();
    }

    public void UpdateData(PlayerCountry playerCountry)
    {
        m_objWgt.SetActive(true);

        // Rows beyond a shrunken config list are neither updated nor hidden.
        for (int i = 0; i < m_nDataList.Count; i++)
        {
            if (m_kOfficeList.Count <= i)
            {
                GameObject itemObj = GameUtils.addChild(m_objTempOfficeItem, m_kRichGrid.transform);
                SpecOfficeItem item = new SpecOfficeItem(itemObj, this);
                m_kOfficeList.Add(item);
            }
            //倒序
            int _Index = m_nDataList.Count - 1 - i;
            m_kOfficeList[i].UpdateData(playerCountry, m_nDataList[_Index]);
        }
    }



    public void SetDisplay(bool bPlay)
    {
        // IsPlayingAnimation reads this same flag, so it serves as the lock during row tweens.
        m_kRichGrid.SetIfForceRefresh(bPlay);
    }
    public bool IsPlayingAnimation()
    {
        return m_kRichGrid.ForceRefresh;
    }
    public void Hide()
    {
        m_objWgt.SetActive(false);
    }



    /// <summary>
    /// One office row: title bar with name and count, plus a sub-grid listing every holder.
    /// </summary>
    private class SpecOfficeItem
    {
        private GameObject m_objItem;
        private CountryView_Office m_parent;

        private LayoutElement m_kLayoutElement;
        private AorImage m_imgTitle;
        private Text m_txtName;
        private Text m_txtNum;
        private RectTransform m_rectGrid;
        private GameObject m_objTempPlayer;
        private AorButton m_btnArrow;

        /// <summary>
        /// Collapsed height 78; each holder adds 64 when expanded.
        /// </summary>
        private int m_nInitHeight = 78;
        private int m_nPlayerPerHeight = 64;
        private int m_nPlayerHeight;
        /// <summary>
        /// This flag is not reset by UpdateData, so a row that is open stays open after a refresh.
        /// </summary>
        private bool m_bShowPlayer;
        private List<SpecPlayerItem> m_kPlayerList = new List<SpecPlayerItem>();

        private List<OfficialData> m_nDataList = new List<OfficialData>();
        public SpecOfficeItem(GameObject obj, CountryView_Office parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_kLayoutElement = obj.GetComponent<LayoutElement>();

            m_imgTitle = GameUtils.GetChild<AorImage>(m_objItem, "Title");
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Title/Name");
            m_txtNum = GameUtils.GetChild<Text>(m_objItem, "Title/Number");

            m_rectGrid = GameUtils.GetChild(m_objItem, "Grid").GetComponent<RectTransform>();
            m_objTempPlayer = GameUtils.GetChild(m_rectGrid.gameObject, "Player");

            m_btnArrow = GameUtils.GetChild<AorButton>(m_objItem, "BtnArrow");
            m_btnArrow.onClick.AddListener(OnArrowClick);
        }

        public void UpdateData(PlayerCountry playerCountry, OfficialConfig config)
        {
            m_objItem.SetActive(true);
            m_nDataList = OfficialModel.Instance.GetOfficeDataByOffice(playerCountry, config.id);
            // Config id 1020 loads a different title sprite; every other id uses the same one.
            if (config.id != 1020L)
            {
                m_imgTitle.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Bg_Unlock");
            }
            else
            {
                m_imgTitle.LoadImage("Ui/Common_New/Common_New_RGB", "Common_Bg_Unlock_2");
            }
            int length = m_nDataList.Count;

            m_txtName.text = config.name;
            // For 3 holders and maxNum 5 this gives "3/5".
            m_txtNum.text = string.Format("{0}/{1}", length, config.maxNum);

            // Every holder gets a sub-row here, starting from data[0].
            for (int i = 0; i < length; i++)
            {
                if (m_kPlayerList.Count <= i)
                {
                    GameObject itemObj = GameUtils.addChild(m_objTempPlayer, m_rectGrid.transform);
                    SpecPlayerItem item = new SpecPlayerItem(itemObj);
                    m_kPlayerList.Add(item);
                }
                m_kPlayerList[i].UpdateData(m_nDataList[i]);
            }
            // Hides sub-rows left over from an earlier, longer holder list.
            for (int i = length; i < m_kPlayerList.Count; i++)
            {
                m_kPlayerList[i].Hide();
            }
            // For 3 holders, 64 * 3 = 192.
            m_nPlayerHeight = m_nPlayerPerHeight * length;
            // The current expanded state decides the height. An open row is resized to the new
            // holder count, and a closed one stays at 78.
            if (m_bShowPlayer == false)
            {
                m_kLayoutElement.minHeight = m_nInitHeight;
                m_rectGrid.localScale = new Vector3(1, 0);
                m_btnArrow.transform.localScale = new Vector3(1, 1);
            }
            else
            {
                m_kLayoutElement.minHeight = m_nInitHeight + m_nPlayerHeight;
                m_rectGrid.localScale = new Vector3(1, 1);
                m_btnArrow.transform.localScale = new Vector3(1, -1);
            }
        }

        private void OnArrowClick()
        {
            // Only a vacant office is refused; a single holder can still be expanded.
            if (m_nDataList.Count == 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Country_PlayerNull"), 0.5f, 0f, false);
                return;
            }
            // The lock is shared by all rows, so a click is ignored while any row's tween runs.
            if (m_parent.IsPlayingAnimation() == true)
            {
                return;
            }
            if (m_bShowPlayer == true)
            {
                m_parent.SetDisplay(true);
                // The arrow stays disabled until OnComplete, so repeated clicks cannot stack
                // tweens on the same row.
                m_btnArrow.interactable = false;
                m_btnArrow.transform.localScale = new Vector3(1, 1);
                m_rectGrid.DOScaleY(0, 0.5f).OnUpdate(() =>
                {
                    // minHeight follows the scale: for 192 at scale 0.25 it is 78 + 48 = 126.
                    m_kLayoutElement.minHeight = m_nInitHeight + m_rectGrid.localScale.y * m_nPlayerHeight;
                }).OnComplete(() =>
                {
                    m_parent.SetDisplay(false);
                    m_bShowPlayer = false;
                    m_btnArrow.interactable = true;
                });
            }
            else
            {
                m_parent.SetDisplay(true);
                m_btnArrow.interactable = false;
                m_btnArrow.transform.localScale = new Vector3(1, -1);
                m_rectGrid.DOScaleY(1, 0.5f).OnUpdate(() =>
                {
                    m_kLayoutElement.minHeight = m_nInitHeight + m_rectGrid.localScale.y * m_nPlayerHeight;
                }).OnComplete(() =>
                {
                    m_parent.SetDisplay(false);
                    m_bShowPlayer = true;
                    m_btnArrow.interactable = true;
                });
            }
        }

        public void Show()
        {
            m_objItem.SetActive(true);
        }
        public void Hide()
        {
            m_objItem.SetActive(false);
        }

        /// <summary>
        /// Sub-row for one holder; its search button opens that holder's user view.
        /// </summary>
        private class SpecPlayerItem
        {
            private GameObject m_objItem;
            private Text m_txtName;
            private Text m_txtUnion;
            private Text m_txtFeat;
            private Text m_txtFightValue;

            private OfficialData m_nData;
            public SpecPlayerItem(GameObject obj)
            {
                m_objItem = obj;
                m_txtName = GameUtils.GetChild<Text>(obj, "Txt_Name");
                m_txtUnion = GameUtils.GetChild<Text>(obj, "Txt_Union");
                m_txtFeat = GameUtils.GetChild<Text>(obj, "Txt_Feat");
                // Fight value is written into the child named "Txt_FightValue".
                m_txtFightValue = GameUtils.GetChild<Text>(obj, "Txt_FightValue");
                AorButton _Btn_Search = GameUtils.GetChild<AorButton>(obj, "Btn_Search");
                _Btn_Search.onClick.AddListener(OnBtnSearchClick);

            }
            public void UpdateData(OfficialData data)
            {
                m_nData = data;
                m_txtName.text = data.name;
                m_txtUnion.text = data.unionName;
                m_txtFeat.text = data.feat.ToString();
                m_txtFightValue.text = data.fightValue.ToString();
                m_objItem.SetActive(true);
            }
            public void Show()
            {
                m_objItem.SetActive(true);
            }
            public void Hide()
            {
                m_objItem.SetActive(false);
            }
            private void OnBtnSearchClick()
            {
                // m_nData is null until the first UpdateData, so early clicks are ignored.
                if (m_nData == null)
                {
                    return;
                }
                long _Uid = GameUtils.Str2Long(m_nData.uid);
                CommonModel.Inst.SendFindUserDataAndShowView(_Uid, false, false);
            }
        }
    }
}
