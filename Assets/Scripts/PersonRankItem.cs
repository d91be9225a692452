/*
 * Fills one row of a personal ranking list from a PersonalRankData: rank, player name, country
 * tag, guild name and score. Awake caches each child by its path, so InitView must run after it.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;

public class PersonRankItem : MonoBehaviour {
    private string _atlas = "Ui/Activity/Activity2_RGB";

    AorImage m_rankImg;
    UnityEngine.UI.Text m_rankText;
    UnityEngine.UI.Text m_playerName;
    UnityEngine.UI.Text m_country;
    UnityEngine.UI.Text m_sociatyName;
    UnityEngine.UI.Text m_score;

    Transform m_Transform;
    void Awake()
    {
        m_Transform = transform;
        m_rankImg = m_Transform.Find("rank/img").GetComponent<AorImage>();
        m_rankText = m_Transform.Find("rank/Text").GetComponent<UnityEngine.UI.Text>();
        m_playerName = m_Transform.Find("playerName").GetComponent<UnityEngine.UI.Text>();
        m_country = m_Transform.Find("country").GetComponent<UnityEngine.UI.Text>();
        m_sociatyName = m_Transform.Find("sociatyName").GetComponent<UnityEngine.UI.Text>();
        m_score = m_Transform.Find("Score").GetComponent<UnityEngine.UI.Text>();
    }
    /// <summary>
    /// Awake must have run first, since every field used here is cached there.
    /// </summary>
    public void InitView(PersonalRankData data)
    {

        // Orders below 4 and orders of 4 or more end in the same state: the image is hidden and
        // the number is shown as text.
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
        // The country number is cast to PlayerCountry, its name is wrapped in brackets, and the
        // whole tag is tinted with that country's colour.
        string countryName = "[" + GameUtils.GetCountryName((PlayerCountry)data.Country) + "]";
        Color32 color = GameUtils.GetCountryNameColor((PlayerCountry)data.Country);
        m_country.text = ColorTools.HandlerTextAddColor(color, countryName);

        // Only an exact empty string is replaced by the localized fallback text; any other value
        // is shown as it is.
        m_sociatyName.text = data.SociatyName.Equals(string.Empty) ? Lang.get("PersonRankItem_1") : data.SociatyName;
        // The score column shows ReferCount.
        m_score.text = data.ReferCount.ToString();
    }
}
