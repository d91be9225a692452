/*
 * Renders one row of a guild ranking from a SociatyRankData. OnAwake caches the row's labels by
 * child name, so it must run before InitView. InitView fills the labels and, for places 1 to 3,
 * swaps the order number for the matching badge.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using Binding;

public class SociatyRankItem : YoukiaUnity.App.MonoSwitch
{
    private Text m_order;
    private Text m_name;
    private Text m_country;
    private Text m_level;
    private Text m_memberCount;
    private Text m_cityCount;
    private Text m_Power;
    private GameObject m1rdHint;
    private GameObject m2rdHint;
    private GameObject m3rdHint;
    private SociatyRankData CurrentData = null;
    private Transform m_Transform;
    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = this.transform;
        m_order = m_Transform.Find("order").GetComponent<Text>();
        m_name = m_Transform.Find("name").GetComponent<Text>();
        m_country = m_Transform.Find("country").GetComponent<Text>();
        m_level = m_Transform.Find("level").GetComponent<Text>();
        m_memberCount = m_Transform.Find("memberCount").GetComponent<Text>();
        m_cityCount = m_Transform.Find("cityCount").GetComponent<Text>();
        m_Power = m_Transform.Find("Power").GetComponent<Text>();
        m1rdHint = m_Transform.Find("1rdHint").gameObject;
        m2rdHint = m_Transform.Find("2rdHint").gameObject;
        m3rdHint = m_Transform.Find("3rdHint").gameObject;
    }

    public void InitView(RankData data)
    {
        // The data must be a SociatyRankData; any other type makes the cast null and the next
        // access throws.
        CurrentData = data as SociatyRankData;
        m_order.gameObject.SetActive(true);
        // An order of 0 or less shows the "not in rank" text, order 2 hides the number so only the
        // badge shows, and order 7 shows "7".
        if (CurrentData.Order <= 0)
        {
            m_order.text = Lang.get("RankList_NotInRank");
        }
        else if (CurrentData.Order == 1 || CurrentData.Order == 2 || CurrentData.Order == 3)
        {
            m_order.gameObject.SetActive(false);
        }
        else
        {
            m_order.text = CurrentData.Order.ToString();
        }
        Handle123Hint();
        m_name.text = CurrentData.Name;
        PlayerCountry country = (PlayerCountry)CurrentData.Country;
        m_country.text = ColorTools.HandlerTextAddColor(GameUtils.GetCountryNameColor(country), GameUtils.GetCountryName(country));
        m_level.text = CurrentData.Level.ToString();

        // The maximum member count comes from the guild level. For example, 12 members with a
        // maximum of 30 reads "12/30".
        var maxMemberCount = SociatySystemModel.GetMaxMemberCount(CurrentData.Level);
        m_memberCount.text = CurrentData.MemberCount + "/" + maxMemberCount;
        m_cityCount.text = CurrentData.CityCount.ToString();
        m_Power.text = CurrentData.Power.ToString();
    }

    private void Handle123Hint()
    {
        // Looks up the children named "1rdHint" to "3rdHint" on every call and activates only the
        // one matching the order; orders outside 1 to 3 leave all three hidden.
        for (int i = 1; i <= 3; i++)
        {
            Transform rdTf = m_Transform.Find(i + "rdHint");
            rdTf.gameObject.SetActive(i == CurrentData.Order);
        }
    }

}
