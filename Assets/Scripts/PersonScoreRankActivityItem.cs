/*
 * Fills one row of a personal score ranking from a PersonalRankData. Awake caches the child Text
 * and image references by path, so InitView must run after Awake. InitView writes the rank, the
 * player name, the SociatyName followed by the bracketed country name in its country colour, and a
 * localized label with the ReferCount.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;


public class PersonScoreRankActivityItem : MonoBehaviour
{
    AorImage m_rankImg;
    Text m_rankText;
    Text m_playerName;
    Text m_sociatyName;
    Text m_score;
    string _atlas = "Ui/Activity/Activity2_RGB";

    Transform m_Transform;
    void Awake()
    {
        m_Transform = transform;
        m_rankImg = m_Transform.Find("rank/img").GetComponent<AorImage>();
        m_rankText = m_Transform.Find("rank/Text").GetComponent<Text>();
        m_playerName = m_Transform.Find("playerName").GetComponent<Text>();
        m_sociatyName = m_Transform.Find("sociatyName").GetComponent<Text>();
        m_score = m_Transform.Find("Text").GetComponent<Text>();
    }
    public void InitView(PersonalRankData data)
    {
        // In both branches the rank image stays hidden and the order is shown as text, so orders
        // below 4 look the same as later ones.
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
        m_playerName.text = data.Name;

        string strCountry = "[" + GameUtils.GetCountryName((PlayerCountry)data.Country) + "]";
        Color32 CountryFamilyNameColor = GameUtils.GetCountryNameColor((PlayerCountry)data.Country);
        m_sociatyName.text =data.SociatyName+ColorTools.HandlerTextAddColor(CountryFamilyNameColor, strCountry);
        m_score.text = Lang.get("PersonScoreRankActivityItem_1")+data.ReferCount;
    }
}
