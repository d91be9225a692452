/*
 * Shows a national overview window with one tab per country, the player's own country first.
 * Selecting a tab stores that country, and RefreshView reads its occupied cities, capitals and
 * towns from the town model to fill the summary counts and the top two legion entries for capitals
 * and towns. A pooled minimap background is loaded into its node. The window closes from its
 * button or from a global close event, which is registered in Initialization and removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.App;
using UnityEngine.UI;
using YoukiaUnity.IO;
using YoukiaUnity.GUI.AorUI.Core;

public class National_2Window : MonoSwitch
{
    Transform mNationalPanel;
    PageTagManager mRightPageTagPref;
    Transform mNationalSummaryNode;
    Text mNationalSummaryPower;
    Text mNationalSummaryOccupyCity;
    Text mNationalSummaryOccupyCapital;
    Text mNationalSummaryOccupyTown;
    Transform mNationalInfoNode;
    Text mNationalInfoOccupyCapital;
    Text mNationalInfoCapitalSOciaty1;
    Text mNationalInfoCapitalSOciaty2;
    Text mNationalInfoOccupyTown;
    Text mNationalInfoTownSociaty1;
    Text mNationalInfoTownSociaty2;
    Text mTitle;
    Transform mBGminiMapNode;
    AorButton mCloseBtn;
    /// <summary>
    /// Keyed by country number 0 to 3; gives the tint color and display label that RefreshView and
    /// GetCityOccupyShowString look up.
    /// </summary>
    Dictionary<int, MiniMapCountryHintColor> mHintColorDic = new Dictionary<int, MiniMapCountryHintColor>();
    /// <summary>
    /// The tab index maps to the same position here, so it must be built in the same order as the
    /// tab lists.
    /// </summary>
    List<PlayerCountry> mNowShowCountryType = new List<PlayerCountry>();
    PlayerCountry mSelectedCountry;
    public override void OnAwake()
    {
        base.OnAwake();
        // Defaults to the player's own country, which is also tab 0.
        mSelectedCountry = PlayerModel.Inst.Country;
        this.mNationalPanel=this.transform;
        this.mRightPageTagPref = this.mNationalPanel.Find("RightPageTagPref").GetComponent<PageTagManager>();
        this.mCloseBtn = this.mNationalPanel.Find("CloseBtn").GetComponent<AorButton>();
        
        this.mNationalSummaryNode = base.transform.Find("NationalSummary");
        this.mNationalSummaryPower = this.mNationalSummaryNode.Find("Power/Writing").GetComponent<Text>();
        this.mNationalSummaryOccupyCity = this.mNationalSummaryNode.Find("OccupyCity/Writing").GetComponent<Text>();
        this.mNationalSummaryOccupyCapital = this.mNationalSummaryNode.Find("OccupyCapital/Writing").GetComponent<Text>();
        this.mNationalSummaryOccupyTown = this.mNationalSummaryNode.Find("OccupyTown/Writing").GetComponent<Text>();

        this.mNationalInfoNode = base.transform.Find("NationalInfo");
        this.mNationalInfoOccupyCapital = this.mNationalInfoNode.Find("OccupyCapital/Writing").GetComponent<Text>();
        this.mNationalInfoCapitalSOciaty1 = this.mNationalInfoNode. Find("CapitalSociaty1").GetComponent<Text>();
        this.mNationalInfoCapitalSOciaty2 = this.mNationalInfoNode.Find("CapitalSociaty2").GetComponent<Text>();
        this.mNationalInfoOccupyTown = this.mNationalInfoNode.Find("OccupyTown/Writing").GetComponent<Text>();
        this.mNationalInfoTownSociaty1 = this.mNationalInfoNode. Find("TownSociaty1").GetComponent<Text>();
        this.mNationalInfoTownSociaty2 = this.mNationalInfoNode.Find("TownSociaty2").GetComponent<Text>();
        this.mTitle = this.transform.Find("Title/Writing").GetComponent<Text>();
        this.mBGminiMapNode = this.transform.Find("MiniBgNode");
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Loading is asynchronous; if the window was destroyed before the prefab arrived, the new
        // instance is destroyed instead of being attached to a missing parent.
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MapView/MapMiniBGView", go => {
            if (this == null)
            {
                Destroy(go.gameObject);
                return;
            }
            go.transform.SetParent(mBGminiMapNode, false);
        });
        // Any country value used as a key later must be one of these four keys, or the dictionary
        // lookups in RefreshView and GetCityOccupyShowString throw.
        mHintColorDic.Add(0, new MiniMapCountryHintColor(0, Def.NeutralColor, Lang.get("GeneralIllustrateClassify_Qun")));
        mHintColorDic.Add(1, new MiniMapCountryHintColor(1, Def.WeiHintColor, Lang.get("GeneralIllustrateClassify_Wei")));
        mHintColorDic.Add(2, new MiniMapCountryHintColor(2, Def.ShuHintColor, Lang.get("GeneralIllustrateClassify_Shu")));
        mHintColorDic.Add(3, new MiniMapCountryHintColor(3, Def.WuHintColor, Lang.get("GeneralIllustrateClassify_Wu")));

        var windowBase = transform.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        this.mCloseBtn.onClick.AddListener(OnCloseBtn);

        InitRightTag();
        // Lets other code close this window through the global event; the matching removal is in
        // OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.NationalWindowClose, OnCloseEvent);
    }
    void OnCloseBtn() {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.National_2Window);
    }
    void OnCloseEvent(params object[] _Args)
    {
        OnCloseBtn();
    }
    /// <summary>
    /// Builds three parallel lists (label, flag sprite, selected sprite) for the tab control, which
    /// uses the same flag sprite for both states.
    /// </summary>
    void InitRightTag()
    {
        this.mNowShowCountryType.Clear();
        List<string> strNameList = new List<string>();
        List<string> strSpriteNameList = new List<string>();
        List<string> choosedList = new List<string>();
        var countryList = CountryModel.Instance.AllNeedShowCountrys;
        //当前自己的国家 
        strNameList.Add(GameUtils.GetColorCountryName(PlayerModel.Inst.Country));
        strSpriteNameList.Add(GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country));
        choosedList.Add(GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country));
        this.mNowShowCountryType.Add(PlayerModel.Inst.Country);
        // The player's country was already added first, so it is skipped here to avoid a duplicate
        // tab; the others keep the order of AllNeedShowCountrys.
        for (int i = 0; i < countryList.Count; i++)
        {
            if (PlayerModel.Inst.Country != countryList[i])
            {
                strNameList.Add(GameUtils.GetColorCountryName(countryList[i]));
                strSpriteNameList.Add(GameUtils.GetCountryFlagSpriteName(countryList[i]));
                choosedList.Add(GameUtils.GetCountryFlagSpriteName(countryList[i]));
                this.mNowShowCountryType.Add(countryList[i]);
            }
        }
        this.mRightPageTagPref.needInitCallBack = true;
        this.mRightPageTagPref.InitData(strNameList, strSpriteNameList, choosedList, OnLeftTagChang, null, new Vector2(175, 0), 0, false, "Ui/Common_New/Common_New_RGB");
    }

    /// <summary>
    /// The tab control reports an index, which is turned back into a country through
    /// mNowShowCountryType.
    /// </summary>
    void OnLeftTagChang(int index, GameObject newobj, GameObject oldobj)
    {
        this.mSelectedCountry = this.mNowShowCountryType[index];
        RefreshView();
    }

    void RefreshView()
    {
        this.mTitle.text = Lang.get("MapMiniWindow_Titile3", mHintColorDic[(int)this.mSelectedCountry].ShowString);
        List<long> mOccupyCapitalSids;
        List<long> mOccupyTownSids;
        // One call returns all occupied city ids and, through out parameters, the capital and town
        // subsets.
        List<long> mOccupyCitySids = MapTownModel.Inst.GetOccupyCitySidsByCountry(this.mSelectedCountry, out mOccupyCapitalSids, out mOccupyTownSids);
        List<SociatyOccupyCityData> mCapitalSocietyOccupyDataList;
        List<SociatyOccupyCityData> mTownSocietyOccupyDataList;
        // The total power is shown as is; the two out lists give legion data for capitals and
        // towns, and only their first two entries are shown.
        int totalPower = MapTownModel.Inst.GetCitysTotalPowers(mOccupyCitySids, out mCapitalSocietyOccupyDataList, out mTownSocietyOccupyDataList);
        this.mNationalSummaryPower.text = totalPower.ToString();
        this.mNationalSummaryOccupyCity.text = mOccupyCitySids.Count.ToString();
        this.mNationalSummaryOccupyCapital.text = mOccupyCapitalSids.Count.ToString();
        this.mNationalSummaryOccupyTown.text = mOccupyTownSids.Count.ToString();
        this.mNationalInfoOccupyCapital.text = mOccupyCapitalSids.Count.ToString();
        // When a list has fewer entries than the slot needs (none for slot 1, at most one for slot
        // 2), the slot shows a placeholder tip instead, tinted like the legion names.
        this.mNationalInfoCapitalSOciaty1.text = mCapitalSocietyOccupyDataList.Count <= 0 ? ColorTools.HandlerTextAddColor(Def.WeiHintColor, Lang.get("MapMiniWindow_Tip1")) : GetCityOccupyShowString(mCapitalSocietyOccupyDataList[0].SocityName, (int)this.mSelectedCountry) + ": " + mCapitalSocietyOccupyDataList[0].SociatyOccupyCItys.Count;
        this.mNationalInfoCapitalSOciaty2.text = mCapitalSocietyOccupyDataList.Count <= 1 ? ColorTools.HandlerTextAddColor(Def.WeiHintColor, Lang.get("MapMiniWindow_Tip1")) : GetCityOccupyShowString(mCapitalSocietyOccupyDataList[1].SocityName, (int)this.mSelectedCountry) + ": " + mCapitalSocietyOccupyDataList[1].SociatyOccupyCItys.Count;
        this.mNationalInfoOccupyTown.text = mOccupyTownSids.Count.ToString();
        this.mNationalInfoTownSociaty1.text = mTownSocietyOccupyDataList.Count <= 0 ? ColorTools.HandlerTextAddColor(Def.WeiHintColor, Lang.get("MapMiniWindow_Tip1")) : GetCityOccupyShowString(mTownSocietyOccupyDataList[0].SocityName, (int)this.mSelectedCountry) + ": " + mTownSocietyOccupyDataList[0].SociatyOccupyCItys.Count;
        this.mNationalInfoTownSociaty2.text = mTownSocietyOccupyDataList.Count <= 1 ? ColorTools.HandlerTextAddColor(Def.WeiHintColor, Lang.get("MapMiniWindow_Tip1")) : GetCityOccupyShowString(mTownSocietyOccupyDataList[1].SocityName, (int)this.mSelectedCountry) + ": " + mTownSocietyOccupyDataList[1].SociatyOccupyCItys.Count;
    }
    /// <summary>
    /// Formats a legion name followed by the bracketed country name; for example, country 2 gets
    /// its bracket tinted ShuHintColor.
    /// </summary>
    string GetCityOccupyShowString(string _SociatyName, int _Country)
    {
        string info = ColorTools.HandlerTextAddColor(Def.WeiHintColor, _SociatyName) + ColorTools.HandlerTextAddColor(mHintColorDic[_Country].Color,
        "[" + GameUtils.GetCountryName((PlayerCountry)_Country) + "]");
        return info;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing the handler stops the global event from reaching a destroyed window.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.NationalWindowClose, OnCloseEvent);
    }
}
