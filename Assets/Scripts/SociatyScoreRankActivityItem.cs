/*
 * Fills one row of a ranking from a SociatyRankData. Awake caches child references and sets the
 * flag icon root to 0.33 scale. InitView writes the order, the bracketed country name in its
 * country colour, the name, a score chosen by the activity's script name, and the flag drawn under
 * the icon root.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using YoukiaCore;


public class SociatyScoreRankActivityItem : MonoBehaviour
{
    AorImage m_rankImg;
    Text m_rankText;
    Text m_countryName;
    Text m_sociatyName;
    Text m_score;
    Transform m_iconRoot;
    string _atlas = "Ui/Activity/Activity2_RGB";

    Transform m_Transform;
    void Awake()
    {
        m_Transform = transform;
        m_rankImg = m_Transform.Find("rank/img").GetComponent<AorImage>();
        m_rankText = m_Transform.Find("rank/Text").GetComponent<Text>();
        m_countryName = m_Transform.Find("countryName").GetComponent<Text>();
        m_sociatyName = m_Transform.Find("sociatyName").GetComponent<Text>();
        m_score = m_Transform.Find("score").GetComponent<Text>();
        m_iconRoot = m_Transform.Find("iconRoot");
        m_iconRoot.localScale = Vector3.one * 0.33f;
    }
    public void InitView(SociatyRankData data, ActivityShortInfo info)
    {
        // In both branches the rank image stays hidden and the order is shown as text.
        if (data.Order < 4)
        {
            m_rankImg.gameObject.SetActive(false);
            m_rankText.gameObject.SetActive(true);
            m_rankText.text = data.Order.ToString();
        }
        else
        {
            m_rankImg.gameObject.SetActive(false);
            m_rankText.gameObject.SetActive(true);
            m_rankText.text = data.Order.ToString();
        }
        string strCountry = "[" + GameUtils.GetCountryName((PlayerCountry)data.Country) + "]";
        Color CountryFamilyNameColor = GameUtils.GetCountryNameColor((PlayerCountry)data.Country);

        m_countryName.text = ColorTools.HandlerTextAddColor(CountryFamilyNameColor, strCountry);
        m_sociatyName.text = data.Name;

        // For the level activity the score comes from this config's ScoreArray at index
        // data.Level, e.g. Level 3 shows ScoreArray[3]. Town activities show ReferCount, and any
        // other script shows 0.
        ActivityConfig actConfig = ConfigManager.Instance.GetConfigFromDic<ActivityConfig>(8);
        //军团等级
        if (info.scriptName.Equals("active_corps_level"))
        {
            m_score.text = Lang.get("PersonScoreRankActivityItem_1")+" "+ actConfig.ScoreArray[data.Level];
        }
        else if (info.scriptName.Equals("active_corps_town_score") || info.scriptName.Equals("active_corps_town_rank"))
        {
            m_score.text = Lang.get("PersonScoreRankActivityItem_1") + " " + data.ReferCount;
        }
        else
        {
            m_score.text = Lang.get("PersonScoreRankActivityItem_1") + " 0";
        }
        SociatyData.SetFlag(m_iconRoot, data.Flag);
        }
}
