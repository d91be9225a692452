/*
 * Shows the player's towns in one of three states, Defencing, Attacking or Owned, as a scroll list
 * of town configs chosen through a tag strip. The tag index is cast straight to TownState, so the
 * tag order here must follow the enum. UpdateView reloads the list for the remembered state and
 * rewrites every tag label with its town count. A tag click only reloads the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Components;

/// <summary>
/// 国家庄园
/// </summary>
public class CountryView_Manor 
{
    private GameObject m_objWgt;
    private CountryView m_parent;
    private PageTagManager m_kTags;                         
    private ScrollList m_kScrollList;
    /// <summary>
    /// Holds the enum's zero value until a tag is clicked. It is kept across tab switches, so
    /// reopening the panel shows the last chosen state.
    /// </summary>
    private TownState m_nCurState;

    private List<Text> m_txtTags = new List<Text>();
    private List<Text> m_txtTags2 = new List<Text>();

    public CountryView_Manor(GameObject obj, CountryView parent)
    {
        m_parent = parent;
        m_objWgt = obj;
        m_kTags = GameUtils.GetChild<PageTagManager>(m_objWgt, "Tog", true);
        GameObject m_objPref = GameUtils.GetChild(m_objWgt, "Tog/Pref", true);
        List<string> tagNameList = new List<string>
        {
            CountryModel.Instance.GetTownStateName(TownState.Defencing),
            CountryModel.Instance.GetTownStateName(TownState.Attacking),
            CountryModel.Instance.GetTownStateName(TownState.Owned)
        };

        Vector2 vec = new Vector2(0, -93);
        m_kTags.InitData(tagNameList, OnBtnTagClick, null, vec, 0, false, "Ui/TagIcon/TagIcon2_RGB");
        m_objPref.SetActive(false);

        // 取得文本框
        List<GameObject> tags = m_kTags.GetTagObjects();
        for (int i = 0; i < tags.Count; i++)
        {
            // Both the unselected and the selected label of each tag are kept, so a count written
            // in UpdateView shows whichever state the tag is in.
            m_txtTags.Add(GameUtils.GetChild<Text>(tags[i], "UnSelect/Text", true));
            m_txtTags2.Add(GameUtils.GetChild<Text>(tags[i], "Select/Text", true));
        }

        m_kScrollList = GameUtils.GetChild<ScrollList>(m_objWgt, "ScrollList", true);
    }

    public void UpdateView()
    {
        m_objWgt.SetActive(true);
        UpdateList(m_nCurState);

        // 更新各个庄园的数量
        for (int i = 0; i < m_txtTags.Count; i++ )
        {
            TownState state = (TownState)i;
            int count = CountryModel.Instance.GetTownNumByState(PlayerModel.Inst.Country, state);
            // For example, 4 owned towns give the label "<Owned name>(4)", written to both labels
            // of that tag.
            string szTemp = string.Format("{0}({1})", CountryModel.Instance.GetTownStateName(state), count);
            m_txtTags[i].text = szTemp;
            m_txtTags2[i].text = szTemp;
        }
    }

    private void OnBtnTagClick(int index, GameObject newObj, GameObject oldObj)
    {
        m_nCurState = (TownState)index;
        UpdateList(m_nCurState);
    }


    private void UpdateList(TownState state)
    {
        // Clearing first keeps the list from mixing towns of two states.
        m_kScrollList.ListDataClear();
        List<long> sids = CountryModel.Instance.GetTownsByState(PlayerModel.Inst.Country, state);
        MapAreaTownConfig[] configs = new MapAreaTownConfig[sids.Count];
        for (int i = 0; i < sids.Count; ++i)
        {
            // One config is looked up per town sid, in the order the model returned them.
            configs[i] = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sids[i]);
        }

        m_kScrollList.AddListDataRange(configs);
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }
}
