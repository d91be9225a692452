/*
 * Renders one row of the ranking scroll list from a RankData entry. Awake looks up the row's child
 * widgets once and reads a config value that is used as a line-break marker in names. drawListItem
 * runs once the row has its data. It sets the rank badge or number, tints the background when the
 * row's Order equals RankListWindow.SelfRank, and then fills the name, country, flag and value
 * columns. RankModel.IsSociatyType decides whether the sociaty path or the personal path fills
 * them. Every name column applies the same marker rule before display.
 */
using UnityEngine;
using YoukiaUnity.Net;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Components.Assets;

public class RankListItem : ListItem {

	private AorImage mRank123;
	private UnityEngine.UI.Text mFirstWriting;
	private UnityEngine.UI.Text mSecondWriting;
	private UnityEngine.UI.Text mThirdWriting;
	private UnityEngine.UI.Text mFourthWriting;
	private Transform mFourthFlag;
	private UnityEngine.UI.Text mFIfthWriting;
    private RankData mRankItemData;
    private UnityEngine.UI.Image mBG;
    /// <summary>
    /// Marker searched for in names; overwritten in Awake from the GlobalConfig entry with id 69.
    /// </summary>
    private string mMergeJudgeString = "";

    protected override void Awake()
    {
        base.Awake();
        GlobalConfig _Config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(69);
        mMergeJudgeString = _Config.value;
        mBG = transform.Find("BG").GetComponent<UnityEngine.UI.Image>();
        mRank123 = transform.Find("Rank123").GetComponent<AorImage>();
        mFirstWriting = transform.Find("FirstWriting").GetComponent<UnityEngine.UI.Text>();
        mSecondWriting = transform.Find("SecondWriting").GetComponent<UnityEngine.UI.Text>();
        mThirdWriting = transform.Find("ThirdWriting").GetComponent<UnityEngine.UI.Text>();
        mFourthWriting = transform.Find("FourthWriting").GetComponent<UnityEngine.UI.Text>();
        mFourthFlag = mFourthWriting.transform.Find("Flag");
        mFIfthWriting = transform.Find("FifthWriting").GetComponent<UnityEngine.UI.Text>();
    }

	protected override void drawListItem()
	{
        // _data is the entry the scroll list handed this row; it is cast once here and read by
        // SetRank and the parse methods.
        mRankItemData = _data as RankData;
        SetRank();
        // SelfRank is set by the window from the self entry of the latest fetch, so only the
        // player's own row gets the light cyan tint. Both branches assign a colour because rows
        // are redrawn with different data and must not keep an old tint.
        if (mRankItemData.Order == RankListWindow.SelfRank)
        {
            mBG.color = new UnityEngine.Color(0.8f, 1.0f, 1.0f,1.0f);
        }
        else
        {
            mBG.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        if(RankModel.Inst.IsSociatyType(mRankItemData.Type))
        {
            ParseSociatyItemData();
        }
        else
        {
            ParsePersonalItemData();
        }
	}

    private void ParseSociatyItemData()
    {
        SociatyRankData _SociatyRankData = mRankItemData as SociatyRankData;
        // The value column depends on the sociaty rank type: level types show Level, others show
        // CityCount. The result is stored in ReferCount and printed in the fifth column below.
        _SociatyRankData.ReferCount = RankModel.Inst.IsSociatyLVType(_SociatyRankData.Type) ? _SociatyRankData.Level : _SociatyRankData.CityCount;
        int _MergeIndex = _SociatyRankData.Name.IndexOf(mMergeJudgeString);
        string MergeName = _SociatyRankData.Name;
        // A break is added only when the marker is found past position 0. It goes after the
        // marker's first character, so "AB.CD" with marker "." becomes "AB.\nCD". A match at index
        // 0 leaves the name on one line.
        if (_MergeIndex > 0)
        {
            MergeName = _SociatyRankData.Name.Insert(_MergeIndex + 1, "\n");
        }
        mFourthWriting.text = MergeName;
        // Column mapping for sociaty rows: fourth is the sociaty name plus flag, second the
        // commander, third the coloured country name, fifth the level or city count.
        SociatyData.SetFlag(mFourthFlag, _SociatyRankData.Flag);
        mThirdWriting.text = GameUtils.GetColorCountryName((PlayerCountry)_SociatyRankData.Country);
        _MergeIndex = _SociatyRankData.CommanderName.IndexOf(mMergeJudgeString);
        string _NickName = _SociatyRankData.CommanderName;
        if (_MergeIndex > 0)
        {
            _NickName = _SociatyRankData.CommanderName.Insert(_MergeIndex + 1, "\n");
        }
        mSecondWriting.text = _NickName;
        mFIfthWriting.text = _SociatyRankData.ReferCount.ToString();
    }

    private void ParsePersonalItemData()
    {
        PersonalRankData _PersonalRankData = mRankItemData as PersonalRankData;

        // Personal rows put the player name in the second column, using the same marker line-break
        // rule as sociaty rows.
        int _MergeIndex = _PersonalRankData.Name.IndexOf(mMergeJudgeString);
        string MergeName = _PersonalRankData.Name;
        if (_MergeIndex > 0)
        {
            MergeName = _PersonalRankData.Name.Insert(_MergeIndex + 1, "\n");
        }
        mSecondWriting.text = MergeName;
        mThirdWriting.text = GameUtils.GetColorCountryName((PlayerCountry)_PersonalRankData.Country);
        // A SociatyFlag of 0 is treated as not belonging to a sociaty. The flag object is hidden
        // and a localized text is shown instead. The other branch re-enables the flag, because a
        // reused row may have hidden it earlier.
        if (_PersonalRankData.SociatyFlag == 0)
        {
            mFourthFlag.gameObject.SetActive(false);
            mFourthWriting.text = Lang.get("RankList_NotInSociaty");
        }
        else
        {
            mFourthFlag.gameObject.SetActive(true);
            _MergeIndex = _PersonalRankData.SociatyName.IndexOf(mMergeJudgeString);
            string _MergeSociatyName = _PersonalRankData.SociatyName;
            if (_MergeIndex > 0)
            {
                _MergeSociatyName = _PersonalRankData.SociatyName.Insert(_MergeIndex + 1, "\n");
            }
            mFourthWriting.text = _MergeSociatyName;
            SociatyData.SetFlag(mFourthFlag, _PersonalRankData.SociatyFlag);
        }
        mFIfthWriting.text = _PersonalRankData.ReferCount.ToString();
    }

	private void SetRank()
	{
		// Orders 1, 2 and 3 get a sprite badge and hide the numeric text; every other order shows
		// the number and hides the badge, so exactly one of the two is active.
		if (mRankItemData.Order == 1 || mRankItemData.Order == 2 || mRankItemData.Order == 3)
		{
			mFirstWriting.gameObject.SetActive(false);
			mRank123.gameObject.SetActive(true);
			// The sprite name is built from the order, e.g. Order 2 loads "RankOrder_2" from the
			// TagIcon2_RGB atlas.
			mRank123.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + mRankItemData.Order, null, "");
		}
		else
		{
			mFirstWriting.gameObject.SetActive(true);
			mRank123.gameObject.SetActive(false);
			mFirstWriting.text = mRankItemData.Order.ToString();
		}
        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

}
