/*
 * Fills the national capital panel from MonarchModel. It always sets the capital name, then shows
 * one of three states: occupied by another country, occupied by the player's own country (with the
 * current national policy), or not occupied. Each state switches the child groups, picks a
 * background texture and formats localized text. Nothing besides widget references is cached, so
 * every UpdateView call reads fresh data from MonarchModel, ImperialCapitalModel and PlayerModel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class ImperialCapitalView_NationalCapital
{
    GameObject m_objWgt;
    ImperialCapitalView m_parent;

    private GameObject m_objNationalPolicy;
    private Text m_txtNationalPolicyName;
    private Text m_txtNationalPolicyDesc;
    private Text m_txtNationalPolicyStateDesc;

    private GameObject m_objFree;
    private Text m_txtFreeDesc;
    private Text m_txtFreeStateDesc;

    private GameObject m_objBeOccupiedByOtherCountry;
    private Text m_txtOccupiedCountry;
    private Text m_txtOccupiedDesc;
    private Text m_txtOccupiedStateDesc;

    AorRawImage m_imgBg;

    private Text m_txtCapitalName;


    /// <summary>
    /// The widget lookups depend on the child names under obj, so renaming a child in the prefab
    /// breaks the matching field.
    /// </summary>
    public ImperialCapitalView_NationalCapital(GameObject obj,ImperialCapitalView parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        InitComponent ();
    }

    private void InitComponent()
    {
        m_imgBg = GameUtils.GetChild<AorRawImage> (m_objWgt,"RawImage");

        m_txtCapitalName = GameUtils.GetChild<Text>(m_objWgt,"Txt_Name");

        m_objNationalPolicy = GameUtils.GetChild (m_objWgt,"NationalPolicy");
        m_txtNationalPolicyName = GameUtils.GetChild<Text>(m_objNationalPolicy,"Txt_Name");
        m_txtNationalPolicyDesc = GameUtils.GetChild<Text>(m_objNationalPolicy,"Txt_Desc");
        m_txtNationalPolicyStateDesc = GameUtils.GetChild<Text>(m_objNationalPolicy,"Txt_StateDesc");


        m_objFree = GameUtils.GetChild (m_objWgt,"Free");
        m_txtFreeDesc = GameUtils.GetChild<Text> (m_objFree,"Txt_Desc");
        m_txtFreeStateDesc = GameUtils.GetChild<Text> (m_objFree,"Txt_StateDesc");

        m_objBeOccupiedByOtherCountry = GameUtils.GetChild (m_objWgt,"BeOccupied");
        m_txtOccupiedCountry = GameUtils.GetChild<Text> (m_objBeOccupiedByOtherCountry,"Txt_Tip");
        m_txtOccupiedDesc = GameUtils.GetChild<Text> (m_objBeOccupiedByOtherCountry,"Txt_Desc");
        m_txtOccupiedStateDesc = GameUtils.GetChild<Text> (m_objBeOccupiedByOtherCountry,"Txt_StateDesc");


    }

    /// <summary>
    /// The order of the checks matters. If both occupation checks returned true, the other-country
    /// view would win, and the free view is only a fallback when neither check is true.
    /// </summary>
    public void UpdateView()
    {
        UpdateCapitalName ();
        if (MonarchModel.Instance.CheckCapitaclIsOccupyByOtherCountry ()) 
        {
            UpdateViewWhenCapitalIsOccupiedByOtherCounrty ();
            return;
        }

        if (MonarchModel.Instance.CheckCapitaclIsOccupyByMyCountry ()) 
        {
            UpdateViewWhenCapitalIsOccupiedByMyCountry ();
            return;
        }

        UpdateViewWhenCapitalIsNotOccupiedByAnyOne ();
    }

    private void UpdateCapitalName()
    {
        MiniMapTownData townData = MonarchModel.Instance.GetCapitalData ();
        // The capital name comes from the town config rather than from the occupation state, so it
        // is shown the same way in all three states.
        m_txtCapitalName.text = Lang.get("ImperialCapitalFight_CapitalName",townData.config.name);
    }

    /// <summary>
    /// This method hides only the free and other-country groups. The policy group is activated
    /// inside UpdateNationalPolicyShow, which also sets the background.
    /// </summary>
    private void UpdateViewWhenCapitalIsOccupiedByMyCountry()
    {
        m_objFree.SetActive (false);
        m_objBeOccupiedByOtherCountry.SetActive (false);

        MiniMapTownData capitalData = MonarchModel.Instance.GetCapitalData ();
        string capitalName = capitalData.config.name;
        string occupiedUnionName = capitalData.SociatyName;

        // The occupying union and capital names are filled into the state description before the
        // policy is shown. The policy step does not touch this text, so it stays even when there
        // is no policy.
        m_txtNationalPolicyStateDesc.text = Lang.get ("ImperialCapitalFight_NationalCapitalIsOccupiedByMyCountry",occupiedUnionName,capitalName);

        UpdateNationalPolicyShow ();
    }

    private void UpdateNationalPolicyShow()
    {
        MonarchQueueData data = MonarchModel.Instance.GetCurNationPolicy ();

        // The background is chosen by the player's country number. For example, a country value of
        // 2 gives "Textures/ImperialCapital/ImperialCapital_Policy_2".
        string imagePath = string.Format("Textures/ImperialCapital/ImperialCapital_Policy_{0}",(int)PlayerModel.Inst.Country);
        m_imgBg.LoadImage (imagePath);
        m_objNationalPolicy.SetActive (true);

        // When there is no current policy, the name line shows the common "null" word and the
        // description is blanked, so old policy text does not linger.
        if (data == null) 
        {
            m_txtNationalPolicyName.text = Lang.get ("ImperialCapitalFight_PolicyName",Lang.get("Common_Null"));
            m_txtNationalPolicyDesc.text = "";
            return;
        }
        long sid = data.Sid;
        // The policy config is looked up by the queue entry's Sid to get the name and description.
        NationalPolicyConfig policyConfig = MonarchModel.Instance.GetNationalPolicyConfig (sid);
        m_txtNationalPolicyName.text = Lang.get("ImperialCapitalFight_PolicyName",policyConfig.name);
        m_txtNationalPolicyDesc.text = policyConfig.desc;
    }

    private void UpdateViewWhenCapitalIsOccupiedByOtherCounrty()
    {
        m_objNationalPolicy.SetActive (false);
        m_objFree.SetActive (false);
        m_objBeOccupiedByOtherCountry.SetActive (true);

        MiniMapTownData capitalData = MonarchModel.Instance.GetCapitalData ();
        // The country named here is the occupier's, taken from the town data. The award text below
        // uses the player's own country.
        string occupiedCountryName = GameUtils.GetCountryName((PlayerCountry)capitalData.Country);
        string capitalName = capitalData.config.name;
        string occupiedUnionName = capitalData.SociatyName;

        // Each non-policy state uses a fixed background: 3 when occupied by another country, 2
        // when free.
        m_imgBg.LoadImage ("Textures/ImperialCapital/ImperialCapital_3");
        m_txtOccupiedStateDesc.text = Lang.get ("ImperialCapitalFight_NationalCapitalIsOccupiedByOtherCountry",capitalName,occupiedCountryName,occupiedUnionName);

        int countryId = (int)PlayerModel.Inst.Country;
        string awardText = ImperialCapitalModel.Instance.GetImperialCapitalOccupyAwrdItemDesc(PlayerModel.Inst.Country);
        m_txtOccupiedDesc.text = Lang.get ("ImperialCapitalFight_Tips_NationalPolicy_2",awardText);
    }

    private void UpdateViewWhenCapitalIsNotOccupiedByAnyOne()
    {
        m_objNationalPolicy.SetActive (false);
        m_objFree.SetActive (true);
        m_objBeOccupiedByOtherCountry.SetActive (false);

        MiniMapTownData capitalData = MonarchModel.Instance.GetCapitalData ();
        string capitalName = capitalData.config.name;
        string countryName = GameUtils.GetCountryName(PlayerModel.Inst.Country);

        m_imgBg.LoadImage ("Textures/ImperialCapital/ImperialCapital_2");
        // Country name first and capital second is the argument order this format string expects.
        // The other-country message instead takes capital, country, then union.
        m_txtFreeStateDesc.text = Lang.get("ImperialCapitalFight_NationalCapitalIsNotOccupied",countryName,capitalName);

        int countryId = (int)PlayerModel.Inst.Country;
        string awardText = ImperialCapitalModel.Instance.GetImperialCapitalOccupyAwrdItemDesc(PlayerModel.Inst.Country);
        m_txtFreeDesc.text = Lang.get ("ImperialCapitalFight_Tips_NationalPolicy_1",awardText);
    }

}
