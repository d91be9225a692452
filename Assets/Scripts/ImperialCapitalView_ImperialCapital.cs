/*
 * Drives the imperial capital panel inside a wrapped GameObject, showing exactly one of three
 * child groups (Fighting, Upgrading, Free) according to ImperialCapitalModel. The constructor
 * reads the total fight and upgrade durations once, looks up the child widgets, and uses those
 * totals as slider maxima. UpdateView chooses the group, fills its background, flag and text, then
 * calls OnTimer to fill in the time values. OnTimer can also be called on its own to refresh only
 * the sliders and time text, and it repeats the same open and fighting checks that UpdateView
 * makes. Both help buttons forward to panels on the parent view.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;

public class ImperialCapitalView_ImperialCapital
{
    GameObject m_objWgt;
    ImperialCapitalView m_parent;
    AorRawImage m_imgBg;
    private GameObject m_objFighting;
    private AorImage m_imgFightingUnionFlag;
    private Text m_txtFightingUnionName;
    private Slider m_sldFightingTime;
    private Text m_txtFightingTime;
    private Text m_txtFightingDesc;
    private AorButton m_btnHelp;
    private AorImage m_imgHelp;

    private GameObject m_objUpgrading;
    private Slider m_sldUpgradingTime;
    private Text m_txtUpgradingTime;
    private AorImage m_imgUpgradeUnionFlag;
    private Text m_txtUpgradingStateDesc;
    private Text m_txtUpgradeUnionName;
    private Text m_txtUpgradingTip_1;
    private Text m_txtUpgradingTip_2;

    private GameObject m_objFree;
    private Text m_txtFreeTip;
    private AorButton m_btnFreeHelp;
    private AorImage m_imgFreeHelp;

    private MiniMapTownData m_nTownData;
    private int m_nSumFightTime;
    private int m_nSumUpgradingTime;

    private ImperialCapitalModel m_kModel;

    /// <summary>
    /// The durations must be read before InitComponent runs, because InitComponent copies them into
    /// the slider maxima. They are not read again, so the maxima keep these values for the life of
    /// this object.
    /// </summary>
    public ImperialCapitalView_ImperialCapital(GameObject obj,ImperialCapitalView parent)
    {
        m_kModel = ImperialCapitalModel.Instance;
        m_objWgt = obj;
        m_parent = parent;
        m_nSumFightTime = m_kModel.GetImperialCapitalFightTime ();
        m_nSumUpgradingTime = m_kModel.GetImperialCapitalUpgradingTime ();
        InitComponent ();
    }

    /// <summary>
    /// Both help buttons load the same sprite. The sliders get their maxima last, from the totals
    /// cached in the constructor.
    /// </summary>
    private void InitComponent()
    {
        m_imgBg = GameUtils.GetChild<AorRawImage> (m_objWgt,"RawImage");

        m_objFighting = GameUtils.GetChild (m_objWgt,"Fighting");
        m_imgFightingUnionFlag = GameUtils.GetChild<AorImage> (m_objFighting,"Img_Flag");
        m_txtFightingUnionName = GameUtils.GetChild<Text> (m_objFighting,"Txt_UnionName");
        m_sldFightingTime = GameUtils.GetChild<Slider> (m_objFighting,"Slider_Time");
        m_txtFightingTime = GameUtils.GetChild<Text> (m_objFighting,"Slider_Time/Txt_Time");
        m_txtFightingDesc = GameUtils.GetChild<Text> (m_objFighting,"Txt_Desc");
        m_btnHelp = GameUtils.GetChild<AorButton> (m_objFighting,"Btn_Help");
        m_btnHelp.onClick.AddListener (OnBtnHelpClick);
        m_imgHelp = m_btnHelp.GetComponent<AorImage> ();
        m_imgHelp.LoadImage ("Ui/MainViewNew/MainViewNew_RGB","MianView_Help",null,"Ui/MainViewNew/MainViewNewMat");


        m_objUpgrading = GameUtils.GetChild (m_objWgt,"Upgrading");
        m_sldUpgradingTime = GameUtils.GetChild<Slider> (m_objUpgrading,"Slider_Time");
        m_txtUpgradingTime = GameUtils.GetChild<Text> (m_objUpgrading,"Slider_Time/Txt_Time");
        m_imgUpgradeUnionFlag = GameUtils.GetChild<AorImage> (m_objUpgrading,"Img_Flag");
        m_txtUpgradingStateDesc = GameUtils.GetChild<Text> (m_objUpgrading,"Txt_StateDesc");
        m_txtUpgradeUnionName = GameUtils.GetChild<Text> (m_objUpgrading,"Txt_UnionName");
        m_txtUpgradingTip_1 = GameUtils.GetChild<Text> (m_objUpgrading,"Txt_Tip_1");
        m_txtUpgradingTip_2 = GameUtils.GetChild<Text> (m_objUpgrading,"Txt_Tip_2");


        m_objFree = GameUtils.GetChild (m_objWgt,"Free");
        m_txtFreeTip = GameUtils.GetChild<Text> (m_objFree,"Txt_Tip");
        m_btnFreeHelp = GameUtils.GetChild<AorButton> (m_objFree,"Btn_Help");
        m_btnFreeHelp.onClick.AddListener (OnBtnFreeHelpClick);
        m_imgFreeHelp = m_btnFreeHelp.GetComponent<AorImage> ();
        m_imgFreeHelp.LoadImage ("Ui/MainViewNew/MainViewNew_RGB","MianView_Help",null,"Ui/MainViewNew/MainViewNewMat");

        m_sldFightingTime.maxValue = m_nSumFightTime;
        m_sldUpgradingTime.maxValue = m_nSumUpgradingTime;
    }


    /// <summary>
    /// The open check comes first. When the fight is closed, the Free group is shown and the method
    /// returns before OnTimer, so no time text is written.
    /// </summary>
    public void UpdateView()
    {
        if (m_kModel.CheckImperialCapitalFightIsOpen () == false) 
        {
            UpdateViewWhenFree ();
            return;
        }

        if (m_kModel.CheckImperialCapitalIsFighting ())
        {
            UpdateViewWhenFighting ();
        } 
        else
        {
            UpdateViewWhenUpgrading();
        }
        // This fills the slider and time text right away, so the view does not show stale values
        // until the next timer call.
        OnTimer ();
    }

    private void UpdateViewWhenFighting()
    {

        m_objFighting.SetActive (true);
        m_objUpgrading.SetActive (false);
        m_objFree.SetActive (false);

        m_nTownData =  m_kModel.GetImperialCapitalData ();


        // Alpha is set inside the load callback, so the 0.8 only takes effect once the fighting
        // background has loaded. The other states pass empty callbacks and keep whatever alpha the
        // image already has.
        m_imgBg.LoadImage ("Textures/ImperialCapital/ImperialCapital_5",(AorRawImage img)=>{
            m_imgBg.Alpha = 0.8f;
        });

        // The town's numeric Country is cast to PlayerCountry to pick the flag sprite for the
        // union that holds the capital during the fight.
        PlayerCountry country = (PlayerCountry)m_nTownData.Country;
        string unionName = m_nTownData.SociatyName;

        m_imgFightingUnionFlag.LoadImage ("Ui/Common_New/Common_New_RGB",GameUtils.GetCountryFlagSpriteName(country));
        m_txtFightingUnionName.text = unionName;
        m_txtFightingDesc.text = Lang.get ("ImperialCapitalFight_Tips_FightDesc",m_kModel.GetImperialCapitalOccupyAwrdCoinEveryDay());

    }

    private void UpdateViewWhenUpgrading()
    {
        m_objFighting.SetActive (false);
        m_objUpgrading.SetActive (true);
        m_objFree.SetActive (false);

        m_imgBg.LoadImage ("Textures/ImperialCapital/ImperialCapital_4",(AorRawImage img)=>{

        });


        PlayerCountry country = m_kModel.GetImperialCapitalOccupyUnionCountry ();

        // None and QunXiong are both treated as "no occupying union": the name and first tip are
        // cleared, the flag is hidden and the state description is shown instead. Every other
        // country shows its union name, the fight-time tip and its flag.
        switch (country) 
        {
            case PlayerCountry.None:
            case PlayerCountry.QunXiong:
                m_txtUpgradeUnionName.text = "";
                m_txtUpgradingTip_1.text = "";
                m_imgUpgradeUnionFlag.gameObject.SetActive (false);
                m_txtUpgradingStateDesc.gameObject.SetActive (true);
                break;
            default:
                m_txtUpgradeUnionName.text = m_kModel.GetImperialCapitalOccupyUnionName ();
                m_txtUpgradingTip_1.text = Lang.get("ImperialCapitalFight_Tips_Upgrading_3",m_kModel.GetImperialCapitalFightTimeDesc ());
                m_imgUpgradeUnionFlag.gameObject.SetActive (true);
                m_imgUpgradeUnionFlag.LoadImage ("Ui/Common_New/Common_New_RGB",GameUtils.GetCountryFlagSpriteName(country));
                m_txtUpgradingStateDesc.gameObject.SetActive (false);
            break;
        }

        m_txtUpgradingTip_2.text = Lang.get ("ImperialCapitalFight_Tips_Upgrading_2");
    }

    private void UpdateViewWhenFree()
    {
        m_objFighting.SetActive (false);
        m_objUpgrading.SetActive (false);
        m_objFree.SetActive (true);
        m_txtFreeTip.text = Lang.get ("ImperialCapitalFight_FreeDesc");
        m_imgBg.LoadImage ("Textures/ImperialCapital/ImperialCapital_1",(AorRawImage img)=>{

        });
    }

    /// <summary>
    /// The slider and text shown depend on the same state checks as UpdateView, so the values
    /// follow whichever group UpdateView made visible.
    /// </summary>
    public void OnTimer()
    {
        if (m_kModel.CheckImperialCapitalFightIsOpen () == false) 
        {
            return;
        }

        if (m_kModel.CheckImperialCapitalIsFighting ())
        {
            long timestamp = m_kModel.GetImperialCapitalHasFightedTime ();
            // While fighting, the slider fills with elapsed time against the total fight time
            // cached in the constructor.
            m_sldFightingTime.value = timestamp;
            m_txtFightingTime.text = Lang.get ("ImperialCapitalFight_TimeDesc_1",GameUtils.GetTimeChineseDescWithDay (timestamp));
        } 
        else
        {
            long timestamp = m_kModel.GetImperialCapitalRemainUpgradingTime ();
            // The model gives the remaining upgrade time, so it is turned into elapsed time for
            // the slider. For example, a total of 3600 with 900 remaining gives 2700, which shows
            // the bar three quarters full. The text still shows the remaining time.
            m_sldUpgradingTime.value = m_nSumUpgradingTime - timestamp;
            m_txtUpgradingTime.text = Lang.get ("ImperialCapitalFight_TimeDesc_2",GameUtils.GetTimeChineseDescWithDay (timestamp));
        }
    }


    /// <summary>
    /// The fighting group's help button opens the parent's award description panel.
    /// </summary>
    private void OnBtnHelpClick()
    {
        m_parent.ShowAwardDescPanel ();
    }

    /// <summary>
    /// The free group's help button opens the parent's rule description panel instead.
    /// </summary>
    private void OnBtnFreeHelpClick()
    {
        m_parent.ShowRuleDescPanel ();
    }
}
