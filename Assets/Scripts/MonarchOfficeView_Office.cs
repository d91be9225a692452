/*
 * Builds a scrolling list of office rows from the model's office configs, with the rows in reverse
 * config order. Each row shows the office's first holder and a collapsible grid of its other
 * holders. UpdateData clones row objects from a template as needed and fills each row from its
 * config. A row's arrow animates the grid open or closed with a DOTween scale tween, holding the
 * parent grid's force-refresh flag on while it runs. When the row's content size changes, the row
 * calls RefreshOnce; the grid's onReposition then resizes the scroll panel to the grid's summed
 * height.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using DG.Tweening;
using UnityEngine.UI;

public class MonarchOfficeView_Office  {

    private GameObject m_objWgt;
    private GameObject m_objTempOfficeItem;
    private RectTransform m_rectPanel;

    private RichGrid m_kRichGrid;
    /// <summary>
    /// Rows created so far; the list only grows in UpdateData, and row i shows the config at the
    /// mirrored position in m_nDataList.
    /// </summary>
    private List<SpecOfficeItem> m_kOfficeList = new List<SpecOfficeItem>();
    /// <summary>
    /// Office configs read by UpdateData; filled by the constructor and by OnReceiveOfficialUpdate.
    /// </summary>
    private List<OfficialConfig> m_nDataList = new List<OfficialConfig>();

    public MonarchOfficeView_Office(GameObject obj) {
        m_objWgt = obj;
        m_rectPanel = GameUtils.GetChild( m_objWgt,"ScrollView/Panel",true).GetComponent<RectTransform>();

        m_kRichGrid = GameUtils.GetChild<RichGrid>(m_objWgt,"ScrollView/Panel/Grid",true);
        m_objTempOfficeItem = GameUtils.GetChild(m_objWgt, "ScrollView/Panel/Pref", true);

        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();

        // Every grid reposition resizes the panel, so the scroll area follows the content height.
        m_kRichGrid.onReposition = UpdateScollContent;
    }

    /// <summary>
    /// Only the cached config list changes here; the rows keep their old content until UpdateData
    /// runs again.
    /// </summary>
    public void OnReceiveOfficialUpdate() {
        m_nDataList = OfficialModel.Instance.GetPlayerNumLimitOfficeList();
    }

    /// <summary>
    /// Collapses every expanded row at once, without animation.
    /// </summary>
    public void ResetView() {
        for (int i = 0; i < m_kOfficeList.Count; i++){
            m_kOfficeList[i].ResetView();
        }
    }

    public void UpdateData(PlayerCountry playerCountry, bool is_Refresh = true) {
        m_objWgt.SetActive(true);

        int CheckArrayIndex = m_nDataList.Count;
        for (int i = 0; i < m_nDataList.Count; i++) {
            if (m_kOfficeList.Count <= i) {
                // When there are more configs than rows, a new row is cloned from the template
                // under the grid; existing rows are reused.
                GameObject temp = GameUtils.addChild(m_objTempOfficeItem, m_kRichGrid.transform,true);
                var spc = new SpecOfficeItem(temp, this);
                m_kOfficeList.Add(spc);
            }

            // The list is shown reversed: with 4 configs, row 0 shows config 3 and row 3 shows
            // config 0.
            int index = (m_nDataList.Count - 1) - i;
            
            m_kOfficeList[i].UpdateData(playerCountry,m_nDataList[index],is_Refresh);
        }
    }

    /// <summary>
    /// Rows pass true before an expand or collapse and false when it finishes; IsPlayingAnimation
    /// reads the grid's ForceRefresh flag back.
    /// </summary>
    public void SetDisplay(bool bPlay)
    {
        m_kRichGrid.SetIfForceRefresh(bPlay);
    }

    /// <summary>
    /// Runs as the grid's onReposition callback; the width is kept and the height becomes the
    /// grid's summed height.
    /// </summary>
    void UpdateScollContent()
    {
        Vector2 size = new Vector2(m_rectPanel.sizeDelta.x, m_kRichGrid.GetSumHeight());

        m_rectPanel.sizeDelta= size;
    }

    /// <summary>
    /// Rows call this after an expand or collapse, once their content size fitter reports a new
    /// size.
    /// </summary>
    public void RefreshOnce()
    {
        m_kRichGrid.Reposition();
    }

    /// <summary>
    /// Rows treat a true result as an animation in progress and ignore arrow clicks.
    /// </summary>
    public bool IsPlayingAnimation(){
        return m_kRichGrid.ForceRefresh;
    }

    public void Hide() {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// One office row: a header with the holder count, the office name and the first holder, plus a
    /// grid of the remaining holders that the arrow button expands or collapses.
    /// </summary>
    class SpecOfficeItem {
        GameObject m_objItem;
        MonarchOfficeView_Office m_parent;

        LayoutElement m_kLayoutElement;

        Text m_txtOffical;
        Text m_txtName;
        Text m_txtUnion;
        Text m_txtFeat;

        AorButton m_btnContact;
        AorButton m_btnArrow;
        RectTransform m_rectGrid;
        ContentSizeFitter m_ContentSizeFitter;
        GameObject m_objTempPlayer;

        /// <summary>
        /// The first holder, or null when the office is empty; the contact button then does
        /// nothing.
        /// </summary>
        OfficialData m_nOfficialData;

        /// <summary>
        /// Expanded state; UpdateData sets it from the refresh flag, and the animation-complete
        /// callbacks and ResetView update it.
        /// </summary>
        bool m_bShowPlayer;
        int m_nInitHeight = 38;
        int m_nPlayerPerHeight = 38;
        /// <summary>
        /// Full grid height, equal to m_nPlayerPerHeight times the number of extra holders; 3
        /// holders give 2 extras, so 76.
        /// </summary>
        int m_nPlayerHeight;
        List<OfficialData> m_nDataList = new List<OfficialData>();
        List<SpecPlayerItem> m_kPlayerList = new List<SpecPlayerItem>();

        public SpecOfficeItem(GameObject obj, MonarchOfficeView_Office parent) {
            m_objItem = obj;
            m_parent = parent;
            m_kLayoutElement = obj.GetComponent<LayoutElement>();

            m_txtOffical = GameUtils.GetChild<Text>(m_objItem,"Txt_Official",true);
            m_txtName = GameUtils.GetChild<Text>(m_objItem,"Txt_Name",true);
            m_txtUnion = GameUtils.GetChild<Text>(m_objItem,"Txt_Union",true);
            m_txtFeat = GameUtils.GetChild<Text>(m_objItem,"Txt_Feat",true);

            m_btnContact = GameUtils.GetChild<AorButton>(m_objItem,"Btn_Contact",true);
          
            m_btnArrow = GameUtils.GetChild<AorButton>(m_objItem,"BtnArrow",true);
            m_rectGrid = GameUtils.GetChild( m_objItem,"Grid",true).GetComponent<RectTransform>();
            m_ContentSizeFitter = m_objItem.transform.GetComponent<ContentSizeFitter>();
            m_objTempPlayer = GameUtils.GetChild(m_rectGrid.gameObject,"Player",true);

            m_btnArrow.onClick.AddListener(OnArrowClick);
            m_btnContact.onClick.AddListener(onContackClick);
        }


        public void UpdateData(PlayerCountry playerCountry,OfficialConfig config, bool _IsRefresh)
        {
            m_objItem.SetActive(true);

            m_nDataList = OfficialModel.Instance.GetOfficeDataByOffice(playerCountry, config.id);
            int ownerCount = m_nDataList.Count;
            // With 2 holders and a maxNum of 5, the header reads "(2/5)" followed by the office
            // name.
            this.m_txtOffical.text =  string.Format("({0}/{1})",ownerCount,config.maxNum) + config.name;

            if (m_nDataList.Count == 0) {
                m_nOfficialData = null;
                m_txtName.text = Lang.get("Country_Official_Null");
                m_txtUnion.text = "";
                m_txtFeat.text = "";
            }
            else {
                m_nOfficialData = m_nDataList[0];
                m_txtName.text = m_nDataList[0].name;
                m_txtUnion.text = m_nDataList[0].unionName;
                m_txtFeat.text = m_nDataList[0].feat.ToString();
            }


            // The first holder is shown in the header, so the grid lists count minus one; the
            // clamp turns an empty office's -1 into 0.
            ownerCount--;
            ownerCount = ownerCount < 0 ? 0 : ownerCount;
            for (int i = 0; i < ownerCount; i++)
            {
                if (m_kPlayerList.Count <= i)
                {
                    GameObject temp = GameUtils.addChild(m_objTempPlayer, m_rectGrid.transform,true);
                    var spc = new SpecPlayerItem(temp,config);
                    m_kPlayerList.Add(spc);
                }

                // The +1 skips the holder already shown in the header.
                m_kPlayerList[i].UpdateData(m_nDataList[i+1]);
            }

            // Hides player items left over from an earlier update that had more holders.
            for (int i = ownerCount; i < m_kPlayerList.Count; i++)
            {
                m_kPlayerList[i].Hide();
            }


            m_nPlayerHeight = m_nPlayerPerHeight * ownerCount;
            // A true _IsRefresh leaves the row collapsed and a false one shows it expanded; a y
            // scale of 0 flattens the grid, and a y scale of -1 flips the arrow to mark the
            // expanded state.
            m_bShowPlayer = !_IsRefresh;
            if (!m_bShowPlayer)
            {
                m_kLayoutElement.preferredHeight = m_nInitHeight;
                m_rectGrid.localScale = new Vector3(1, 0);
                m_btnArrow.transform.localScale = new Vector3(1, 1);
            }
            else
            {
                m_kLayoutElement.preferredHeight = m_nInitHeight + m_nPlayerHeight;
                m_rectGrid.localScale =  new Vector3(1, 1);
                m_btnArrow.transform.localScale = new Vector3(1,-1);
            }
        }

        void onContackClick() {
            if (m_nOfficialData == null) {
                return;
            }
            long uid = GameUtils.Str2Long(m_nOfficialData.uid);
            CommonModel.Inst.SendFindUserDataAndShowView(uid);
        }

        /// <summary>
        /// Collapses without a tween: the grid scale, the arrow and minHeight return to the
        /// collapsed values.
        /// </summary>
        public void ResetView()
        {
            if (m_bShowPlayer)
            {
                m_parent.SetDisplay(true);
                m_btnArrow.interactable = false;
                m_btnArrow.transform.localScale = new Vector3(1, 1);
                m_rectGrid.localScale = new Vector3(1, 0, 1);
                m_kLayoutElement.minHeight = m_nInitHeight;
                m_parent.SetDisplay(false);
                m_bShowPlayer = false;
                m_btnArrow.interactable = true;
            }
        }

        /// <summary>
        /// An office with zero or one holder has no extra holders to show, so a short tip appears
        /// instead of a toggle.
        /// </summary>
        void OnArrowClick()
        {
            if (m_nDataList.Count == 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Country_PlayerNull"), 0.5f);
                return;
            }
            if (m_nDataList.Count == 1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Country_NoMoreOffical"), 0.5f);
                return;
            }
            // While any row's tween holds the flag, the click is dropped.
            if (m_parent.IsPlayingAnimation()) return;

            if (m_bShowPlayer)
            {
                 m_parent.SetDisplay(true);
                m_btnArrow.interactable = false;
                m_btnArrow.transform.localScale = new Vector3(1,1);
                // Scales the grid to 0 over 0.5 s; each frame sets minHeight to the collapsed
                // height plus the scaled grid height, so at scale 0.5 with a grid height of 76 it
                // is 38 + 38 = 76.
                m_rectGrid.DOScaleY(0, 0.5f).OnUpdate(delegate() {
                    m_kLayoutElement.minHeight = m_nInitHeight + m_rectGrid.localScale.y * m_nPlayerHeight;
                }).OnComplete(delegate() {
                    m_parent.SetDisplay(false);
                    m_bShowPlayer = false;
                    m_btnArrow.interactable = true;
                    // After completion, the arrow is unlocked and a size-change callback is
                    // registered that calls RefreshOnce; the grid then repositions and, through
                    // onReposition, resizes the panel.
                    m_ContentSizeFitter.ChangeCallBack(delegate(Vector2 _Size)
                    {
                        m_parent.RefreshOnce();
                    });
                });
            }
            else
            {
                 m_parent.SetDisplay(true);
                m_btnArrow.interactable = false;
                m_btnArrow.transform.localScale = new Vector3(1, -1);
                // The mirror of the collapse: minHeight grows from 38 to 38 plus the grid height
                // as the scale tweens to 1.
                m_rectGrid.DOScaleY(1, 0.5f).OnUpdate(delegate() {
                    m_kLayoutElement.minHeight = m_nInitHeight + m_rectGrid.localScale.y * m_nPlayerHeight;
                }).OnComplete(delegate() {
                    m_parent.SetDisplay(false);
                    m_bShowPlayer = true;
                    m_btnArrow.interactable = true;
                    m_ContentSizeFitter.ChangeCallBack(delegate(Vector2 _Size)
                    {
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
        /// One extra holder line in a row's grid; the office name text is set once, at
        /// construction, and UpdateData does not change it.
        /// </summary>
        class SpecPlayerItem
        {
            GameObject m_objItem;

            Text m_txtOfficial;
            Text m_txtName;
            Text m_txtUnion;
            Text m_txtFeat;
            OfficialData m_nData;
            public SpecPlayerItem(GameObject obj,OfficialConfig _OfficialConfig)
            {
                m_objItem = obj;

                m_txtOfficial = GameUtils.GetChild<Text>(obj,"Txt_Official",true);
                m_txtOfficial.text = _OfficialConfig.name;
                m_txtName = GameUtils.GetChild<Text>(obj,"Txt_Name",true);
                m_txtUnion = GameUtils.GetChild<Text>(obj,"Txt_Union",true);
                m_txtFeat = GameUtils.GetChild<Text>(obj,"Txt_Feat",true);

                AorButton btnSearch = GameUtils.GetChild<AorButton>(obj,"Btn_Search",true);
                btnSearch.onClick.AddListener(OnBtnSearchClick);
            }

            public void UpdateData(OfficialData data)
            {
                m_nData = data;
                m_txtName.text = data.name;
                m_txtUnion.text = data.unionName;
                m_txtFeat.text = data.feat.ToString();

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

            /// <summary>
            /// Opens the holder's user view by numeric uid; does nothing until UpdateData has
            /// assigned a holder.
            /// </summary>
            void OnBtnSearchClick()
            {
                if (m_nData == null) {
                    return;
                }
                long uid = GameUtils.Str2Long(m_nData.uid);
                CommonModel.Inst.SendFindUserDataAndShowView(uid);
            }
        }
    }
}
