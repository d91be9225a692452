/*
 * Builds a scrollable list of offices, one row per office config from OfficialModel, with each row
 * showing its first holder inline and any other holders in a collapsible sub-grid. UpdateData
 * reuses rows or clones new ones from a template, and fills them in reverse config order. Each row
 * fetches its own holders and sets its height through a LayoutElement. Expanding or collapsing
 * tweens the sub-grid's Y scale while the shared SimpleRichGrid's force-refresh flag is on, and
 * that same flag blocks other rows from starting a tween. OnReceiveOfficialUpdate only swaps the
 * config list, so rows change on the next UpdateData.
 */
using DG.Tweening;
using Dxx.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountryInfoView_Office
{
    private GameObject m_objWgt;
    private CountryView m_parent;
    /// <summary>
    /// Template cloned for each office row; it sits outside the Grid, so ClearItem does not destroy
    /// it.
    /// </summary>
    private GameObject m_objTempOfficeItem;

    private SimpleRichGrid m_kRichGrid;
    /// <summary>
    /// Row wrappers. Row i shows config Count-1-i, and rows are only removed by ClearItem.
    /// </summary>
    private List<CountryInfoSpecOfficeItem> m_kOfficeList = new List<CountryInfoSpecOfficeItem>();

    /// <summary>
    /// Office configs. They are loaded in the constructor and reloaded only by
    /// OnReceiveOfficialUpdate.
    /// </summary>
    private List<OfficialConfig> m_nDataList = new List<OfficialConfig>();
    public CountryInfoView_Office(GameObject obj)
    {
        m_objWgt = obj;

        m_kRichGrid = GameUtils.GetChild<SimpleRichGrid>(m_objWgt, "ScrollView/Panel/Grid");
        m_objTempOfficeItem = GameUtils.GetChild(m_objWgt, "ScrollView/Panel/Pref");

        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();
    }

    public void OnReceiveOfficialUpdate()
    {
        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();
    }

    public void ClearItem()
    {
        // The child objects and the wrapper list are cleared together, so the next UpdateData
        // builds new rows instead of reusing destroyed ones.
        ClearChildrenImmediate(m_kRichGrid.transform);
        m_kOfficeList.Clear();
    }

    public void ClearChildrenImmediate(Transform tran)
    {
        // DestroyImmediate detaches child 0 at once, so childCount drops and the loop ends;
        // deferred Destroy would not lower the count inside this loop.
        while (tran.childCount > 0)
        {
            var trans = tran.GetChild(0);
            GameObject.DestroyImmediate(trans.gameObject);
        }
    }

    /// <summary>
    /// Collapses every expanded row instantly, with no tween.
    /// </summary>
    public void ResetView()
    {
        for (int i = 0; i < m_kOfficeList.Count; i++)
        {
            m_kOfficeList[i].ResetView();
        }
    }

    

    /// <summary>
    /// is_Refresh true opens every row collapsed; false opens them expanded. Rows beyond the
    /// current config count are neither updated nor hidden.
    /// </summary>
    public void UpdateData(PlayerCountry playerCountry,bool is_Refresh = true)
    {
        m_objWgt.SetActive(true);

        for (int i = 0; i < m_nDataList.Count; i++)
        {
            if (m_kOfficeList.Count <= i)
            {
                GameObject itemObj = GameUtils.addChild(m_objTempOfficeItem, m_kRichGrid.transform);
                CountryInfoSpecOfficeItem item = new CountryInfoSpecOfficeItem(itemObj,this);
                m_kOfficeList.Add(item);
            }
            //倒序
            int _Index = m_nDataList.Count - 1 - i;
            m_kOfficeList[i].UpdateData(playerCountry, m_nDataList[_Index], is_Refresh);
        }
    }



    public void SetDisplay(bool bPlay)
    {
        // While true, IsPlayingAnimation reports true, so rows use this as a lock during their
        // tweens.
        m_kRichGrid.SetIfForceRefresh(bPlay);
    }

    public void RefreshOnce()
    {
        m_kRichGrid.FreshOnce();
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
    /// One office row: header texts for the first holder, a contact button, and an arrow that
    /// expands the other holders.
    /// </summary>
    private class CountryInfoSpecOfficeItem
    {
        private GameObject m_objItem;
        private CountryInfoView_Office m_parent;
        private LayoutElement m_kLayoutElement;
        private Text m_txtOffical;
        private Text m_txtName;
        private Text m_txtUnion;
        private Text m_txtSoldier;
        private Text m_txtFeat;

        private AorButton m_btnContact;
        private AorButton m_btnArrow;
        private RectTransform m_rectGrid;
        private ContentSizeFitter m_ContentSizeFitter;
        private GameObject m_objTempPlayer;

        /// <summary>
        /// Collapsed row height; each extra holder adds m_nPlayerPerHeight.
        /// </summary>
        private int m_nInitHeight = 38;
        private int m_nPlayerPerHeight = 38;
        /// <summary>
        /// Height of the fully open sub-grid, m_nPlayerPerHeight times the number of sub-rows.
        /// </summary>
        private int m_nPlayerHeight;
        /// <summary>
        /// Expanded state, read by ResetView and OnArrowClick.
        /// </summary>
        private bool m_bShowPlayer;
        private List<CountryInfoSpecPlayerItem> m_kPlayerList = new List<CountryInfoSpecPlayerItem>();
        /// <summary>
        /// First holder, shown inline. It is null when the office is vacant, and the contact button
        /// then does nothing.
        /// </summary>
        OfficialData m_nOfficialData;
        private List<OfficialData> m_nDataList = new List<OfficialData>();
        public CountryInfoSpecOfficeItem(GameObject obj, CountryInfoView_Office parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_kLayoutElement = obj.GetComponent<LayoutElement>();

            m_txtOffical = GameUtils.GetChild<Text>(m_objItem, "Txt_Official");
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Txt_Name");
            m_txtUnion = GameUtils.GetChild<Text>(m_objItem, "Txt_Union");
            m_txtSoldier = GameUtils.GetChild<Text>(m_objItem, "Txt_Soldier");
            m_txtFeat = GameUtils.GetChild<Text>(m_objItem, "Txt_Feat");

            m_btnContact = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Contact");

            m_btnArrow = GameUtils.GetChild<AorButton>(m_objItem, "BtnArrow");
            m_rectGrid = GameUtils.GetChild(m_objItem, "Grid").GetComponent<RectTransform>();
            m_ContentSizeFitter = m_objItem.transform.GetComponent<ContentSizeFitter>();
            m_objTempPlayer = GameUtils.GetChild(m_rectGrid.gameObject, "Player");
            m_btnArrow.onClick.AddListener(OnArrowClick);
            m_btnContact.onClick.AddListener(onContackClick);
        }

        public void UpdateData(PlayerCountry playerCountry, OfficialConfig config,bool _IsRefresh)
        {
            m_objItem.SetActive(true);
            m_nDataList = OfficialModel.Instance.GetOfficeDataByOffice(playerCountry, config.id);
            int length = m_nDataList.Count;
            // For 2 holders and maxNum 5 this gives "(2/5)" followed by the office name.
            m_txtOffical.text = string.Format("({0}/{1})", length, config.maxNum) + config.name;
            if (m_nDataList.Count == 0)
            {
                m_nOfficialData = null;
                m_txtName.text = Lang.get("Country_Official_Null");
                m_txtUnion.text = "";
                m_txtSoldier.text = "";
                m_txtFeat.text = "";
            }
            else
            {
                m_nOfficialData = m_nDataList[0];
                m_txtName.text = m_nDataList[0].name;
                m_txtUnion.text = m_nDataList[0].unionName;
                m_txtSoldier.text = m_nDataList[0].fightValue.ToString();
                m_txtFeat.text = m_nDataList[0].feat.ToString();
            }
            // The first holder is already shown inline, so sub-rows = holders - 1, floored at 0
            // for a vacant office. With 3 holders, sub-rows 0 and 1 show data[1] and data[2].
            length -= 1;
            length = length < 0 ? 0 : length;

            for (int i = 0; i < length; i++)
            {
                if (m_kPlayerList.Count <= i)
                {
                    GameObject itemObj = GameUtils.addChild(m_objTempPlayer, m_rectGrid.transform);
                    CountryInfoSpecPlayerItem item = new CountryInfoSpecPlayerItem(itemObj,config);
                    m_kPlayerList.Add(item);
                }
                m_kPlayerList[i].UpdateData(m_nDataList[i+1]);
            }
            // Hides sub-rows left over from an earlier, longer holder list.
            for (int i = length; i < m_kPlayerList.Count; i++)
            {
                m_kPlayerList[i].Hide();
            }

            // For 2 sub-rows, 38 * 2 = 76.
            m_nPlayerHeight = m_nPlayerPerHeight * length;
            // This path sets preferredHeight, while the tweens and ResetView set minHeight.
            m_bShowPlayer = !_IsRefresh;
            if (m_bShowPlayer == false)
            {
                m_kLayoutElement.preferredHeight = m_nInitHeight;
                // Y scale 0 hides the sub-grid; arrow Y scale 1 means collapsed and -1 means
                // expanded.
                m_rectGrid.localScale = new Vector3(1, 0);
                m_btnArrow.transform.localScale = new Vector3(1, 1);
            }
            else
            {
                m_kLayoutElement.preferredHeight = m_nInitHeight + m_nPlayerHeight;
                m_rectGrid.localScale = new Vector3(1, 1);
                m_btnArrow.transform.localScale = new Vector3(1, -1);
            }
        }
        /// <summary>
        /// 联系面板打开
        /// </summary>
        private void onContackClick()
        {
            if (m_nOfficialData == null)
            {
                return;
            }
            // The holder's uid string is converted to a long before requesting that user's data
            // view.
            long _Uid = GameUtils.Str2Long(m_nOfficialData.uid);
            CommonModel.Inst.SendFindUserDataAndShowView(_Uid, false, false);

        }

        /// <summary>
        /// Acts only on expanded rows. It turns the lock on and off within one call, sets minHeight
        /// to the collapsed height, and leaves preferredHeight unchanged.
        /// </summary>
        public void ResetView()
        {
            if (m_bShowPlayer == true)
            {
                m_parent.SetDisplay(true);
                m_btnArrow.interactable = false;
                m_btnArrow.transform.localScale = new Vector3(1, 1);
                m_rectGrid.localScale = new Vector3(1, 0f, 1);
                m_kLayoutElement.minHeight = m_nInitHeight ;
                m_parent.SetDisplay(false);
                m_bShowPlayer = false;
                m_btnArrow.interactable = true;
            }
            
        }

        private void OnArrowClick()
        {
            // With no holders there is nothing to show; with one holder it is already inline, so
            // there is nothing to expand.
            if (m_nDataList.Count == 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Country_PlayerNull"), 0.5f, 0f, false);
                return;
            }
            else if(m_nDataList.Count == 1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Country_NoMoreOffical"), 0.5f, 0f, false);
                return;
            }

            //播放动画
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
                    // minHeight follows the scale: for m_nPlayerHeight 76 at scale 0.5 it is 38 +
                    // 38 = 76.
                    m_kLayoutElement.minHeight = m_nInitHeight + m_rectGrid.localScale.y * m_nPlayerHeight;
                }).OnComplete(() =>
                {
                    m_parent.SetDisplay(false);
                    m_bShowPlayer = false;
                    m_btnArrow.interactable = true;

                    //刷新view
                    m_ContentSizeFitter.ChangeCallBack(_ReturnVector3 => {
                        m_parent.RefreshOnce();
                    });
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

                    //刷新view
                    m_ContentSizeFitter.ChangeCallBack(_ReturnVector3 => {
                        m_parent.RefreshOnce();
                    });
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
        /// Sub-row for a holder after the first; the search button opens that holder's user view.
        /// </summary>
        private class CountryInfoSpecPlayerItem
        {
            private GameObject m_objItem;
            private Text m_txtOfficial;
            private Text m_txtName;
            private Text m_txtUnion;
            private Text m_txtFeat;
            private Text m_txtFightValue;

            private OfficialData m_nData;
            public CountryInfoSpecPlayerItem(GameObject obj,OfficialConfig _OfficialConfig)
            {
                m_objItem = obj;
                m_txtOfficial = GameUtils.GetChild<Text>(obj, "Txt_Official");
                // The office title is set only here from the creating config; UpdateData does not
                // change it.
                m_txtOfficial.text = _OfficialConfig.name;
                m_txtName = GameUtils.GetChild<Text>(obj, "Txt_Name");
                m_txtUnion = GameUtils.GetChild<Text>(obj, "Txt_Union");
                m_txtFeat = GameUtils.GetChild<Text>(obj, "Txt_Feat");
                // Fight value is written into the child named "Txt_Soldier".
                m_txtFightValue = GameUtils.GetChild<Text>(obj, "Txt_Soldier");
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
