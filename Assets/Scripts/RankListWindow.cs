/*
 * Drives the ranking window. A right-side page tag picks the category (personal or army group),
 * top tabs pick the country scope and left tabs pick the metric.
 * GameUtils.RankTypeSConvertToServerType turns these three choices into the server rank type
 * passed to RankModel. Initialization wires buttons and scroll events, then builds the tabs while
 * mIsFirst makes RefreshView return early, and then performs the first refresh. Each refresh
 * requests the range 0 to 100 and removes the leading SelfRankData, storing its ranking in the
 * static SelfRank that rows use for highlighting. It shows the remaining entries. Reaching the
 * list foot loads further pages of 100 until 300 entries are held.
 */
using UnityEngine;
using YoukiaUnity.Net;
using YoukiaUnity.GUI;
using System.Linq;
using System;
using System.Collections.Generic;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using YoukiaUnity.GUI.AorUI.Components.Assets;
public class RankListWindow : GuiTreeController {

	private UnityEngine.UI.Text mSelfRankInfo;
	private AorButton mSelfGotoBtn;

	private Transform mLeftTabS;
	private GameObject mLeftTabItemPref;
	
	private Transform mTopTabS;
	private GameObject mTopTabItemPref;

	private PageTagManager mRightPTM;

	private GameObject mPersonalHeader;
	private UnityEngine.UI.Text mPersonTitleRefer;
	private GameObject mSociatyHeader;
	private UnityEngine.UI.Text mSociatyTitleRefer;

	private AorButton mRankReferHelpBtn;
	private AorButton mRankHelpCloseBtn;
	private UnityEngine.UI.Text mRankHelpContent;

	private Transform mRankContent;
	private AorScrollRect mRankViewScrollRect;
	private YoukiaUnity.GUI.AorUI.Components.ScrollList mRankViewScrollList;

	private GameObject mPersonalItemPref;
	private GameObject mSociatyItemPref;

	private AorButton mCloseBtn;

	/// <summary>
	/// Categories offered on the right page tag, in enum value order; indexes passed to OnTagChang
	/// map back into this list.
	/// </summary>
	private List<RankType> mALLShowRankType;

	private RankPersonalReferType mSelectPersonalReferType;
	/// <summary>
	/// Player's own ranking from the last content fetch; RankListItem compares each row's Order
	/// against it. A value of 0 is treated as not ranked.
	/// </summary>
	public static int SelfRank;
	private RankArmyGroupReferType mSelectArmyGroupReferType;
	private int mSelectReferType;

	private RankType mSelectRankType;
	private RankCountryType mSelectRankCountryType;

	/// <summary>
	/// Set by OnTagChang before the left tabs are rebuilt. The default toggle's listener then skips
	/// its own RefreshView and clears the flag, so a category switch triggers only the refresh that
	/// OnTagChang performs itself.
	/// </summary>
	private bool mIsParentChangeRefer;

	/// <summary>
	/// While true, RefreshView does nothing; this swallows refreshes fired by default toggles
	/// during InitTabS.
	/// </summary>
	private bool mIsFirst = true;

	private SelfRankData mSelfData;

    public override void OnAwake()
    {
        base.OnAwake();

        // When adaptation is needed, each top-level panel is re-pivoted through CommonModel before
        // the widget references are taken.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("topLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("SelfRankInfo").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("LeftTabS").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("TopTabS").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("CloseBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("GridViewNode").GetComponent<RectTransform>());
        }

        mSelfRankInfo = transform.Find("SelfRankInfo").GetComponent<UnityEngine.UI.Text>();
        mSelfGotoBtn = mSelfRankInfo.transform.Find("SelfGotoBtn").GetComponent<AorButton>();

		mLeftTabS = transform.Find("LeftTabS").transform;
		mLeftTabItemPref = transform.Find("LeftTabItemPref").gameObject;

		mTopTabS = transform.Find("TopTabS").transform;
		mTopTabItemPref = transform.Find("TopTabItemPref").gameObject;
		
		mRightPTM = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();

        mPersonalHeader = transform.Find("GridViewNode/PersonalHeader").gameObject;
        mPersonTitleRefer = mPersonalHeader.transform.Find("Title5").GetComponent<UnityEngine.UI.Text>();

        mSociatyHeader = transform.Find("GridViewNode/SociatyHeader").gameObject;
        mSociatyTitleRefer = mSociatyHeader.transform.Find("Title5").GetComponent<UnityEngine.UI.Text>();

        mPersonalItemPref = transform.Find("GridViewNode/PersonalItemPref").gameObject;
        mSociatyItemPref = transform.Find("GridViewNode/SociatyItemPref").gameObject;

        mRankReferHelpBtn = transform.Find("GridViewNode/InfoBtn").GetComponent<AorButton>();
        mRankHelpCloseBtn = transform.Find("HelpContent").GetComponent<AorButton>();
        mRankHelpContent = mRankHelpCloseBtn.transform.Find("View/Content").GetComponent<UnityEngine.UI.Text>();

        mRankViewScrollRect = transform.Find("GridViewNode/RankView").GetComponent<AorScrollRect>();
        mRankViewScrollList = transform.Find("GridViewNode/RankView").GetComponent<YoukiaUnity.GUI.AorUI.Components.ScrollList>();
        mRankContent = transform.Find("GridViewNode/RankView/RankContent").transform;
        
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();

    }

    protected override void Initialization()
    {
        base.Initialization();

		mRankViewScrollRect.onEnableHeadUpdateUnityEvent.AddListener(OnNeedAddTopData);

		mRankViewScrollRect.onEnableFootUpdateUnityEvent.AddListener(OnNeedAddDownData);

        mCloseBtn.onClick.AddListener(OnCloseClick);

		mRankReferHelpBtn.onClick.AddListener(OnHelpClick);

		mRankHelpCloseBtn.onClick.AddListener(OnHelpCloseBtn);

		mSelfGotoBtn.onClick.AddListener(OnSelfGoToBtn);

		// The listener added here is removed in OnDestroy with the same event name and handler.
		YKApplication.Instance.GlobalEvent.AddEvent(eName.RankModelRefresh, RankModelRefresh, false, false);

		// Tabs must be built before RefreshView so that mIsFirst is already false and the selected
		// category, country and metric are set.
		InitTabS();

		RefreshView();
    }

    private void OnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.RankListWindow);
    }	

	private void OnHelpClick()
	{
		string mContent = "";
		switch (mSelectRankType)
		{
			case RankType.Personal:
                // Help text key comes from the selected metric's enum name, e.g.
                // "RankHelpInfo_Feats"; the ArmyGroup branch does the same with its metric.
                mContent = Lang.get("RankHelpInfo_" + mSelectPersonalReferType.ToString());
				break;
			case RankType.ArmyGroup:
				mContent = Lang.get("RankHelpInfo_" + mSelectArmyGroupReferType.ToString());
				break;
		}

		mRankHelpContent.text = mContent;

		mRankHelpCloseBtn.gameObject.SetActive(true);
	}

	private void OnHelpCloseBtn()
	{
		mRankHelpCloseBtn.gameObject.SetActive(false);
	}

	private void OnSelfGoToBtn()
	{
		// Number of entries already loaded. A ranking beyond it requires fetching more before
		// scrolling. Example: 100 loaded and own rank 250 means a request from 101 to 300, then
		// index 249, because index is zero-based.
		int _NotRequestCount = mRankViewScrollList.GetAllListData().Length;
		if (mSelfData.CurrentRanking > _NotRequestCount)
		{
			int ServerType = 0;
			switch (mSelectRankType)
			{
				case RankType.Personal:
					ServerType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectRankCountryType, mSelectPersonalReferType);
					break;
				case RankType.ArmyGroup:
					ServerType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectRankCountryType, mSelectArmyGroupReferType);
					break;
			}
			RankModel.Inst.GetRankListData(ServerType, _NotRequestCount + 1, 300, (List<RankData> getRankData) =>
			{
				if (getRankData.Count > 0)
				{
					mRankViewScrollList.AddListDataRange(getRankData.ToArray());
					mRankViewScrollList.index = mSelfData.CurrentRanking - 1;
				}
			});
		}
		else
		{
			mRankViewScrollList.index = mSelfData.CurrentRanking - 1;
		}
	}

	private void InitTabS()
	{
		InitTopTabS();
		InitRightTabS();

		mIsFirst = false;
	}

	private void RefreshLeftTabS()
	{
		// Old metric toggles are removed before building the set that matches the new category.
		GameUtils.ClearChildren(mLeftTabS);
		switch (mSelectRankType)
		{
			case RankType.Personal:
				InitPersonalReferTabS();
				break;
			case RankType.ArmyGroup:
				InitArmyGroupReferTabS();
				break;
		}
	}

	private void InitPersonalReferTabS()
	{
		// Only metrics accepted by IsNeedShowPersonalType get a toggle. Each lambda captures its
		// own mType from the loop, so the toggle records its own metric on selection.
		foreach (RankPersonalReferType mType in Enum.GetValues(typeof(RankPersonalReferType)))
		{
			if (IsNeedShowPersonalType(mType))
			{
				GameObject go = GameUtils.addChild(mLeftTabItemPref, mLeftTabS);
                go.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = Lang.get("RankPersonalReferType_" + mType.ToString());
				Toggle mToggle = go.GetComponent<Toggle>();
				mToggle.onValueChanged.AddListener((bool IsSelectThis) =>
				{
					if (IsSelectThis)
					{
						mSelectPersonalReferType = mType;
						mSelectReferType = (int)mType;
						if (!mIsParentChangeRefer)
						{
							RefreshView();
						}
						mIsParentChangeRefer = false;
					}
				});
				// Feats is the default metric; switching it on fires the listener when the value
				// changes, which stores the selection.
				if (mType == RankPersonalReferType.Feats)
				{
					mToggle.isOn = true;
				}
			}
		}
	}

	private bool IsNeedShowPersonalType(RankPersonalReferType _Type)
	{
		switch (_Type)
		{
			case RankPersonalReferType.Feats :
				return true;
			case RankPersonalReferType.MaxFightCapacity:
				return true;
			case RankPersonalReferType.TotalSoldierCapacity:
				return true;
        }

		return false;
	}

	private void InitArmyGroupReferTabS()
	{
		foreach (RankArmyGroupReferType mType in Enum.GetValues(typeof(RankArmyGroupReferType)))
		{
			if (IsNeedShowSociatyType(mType))
			{
				GameObject go = GameUtils.addChild(mLeftTabItemPref, mLeftTabS);
                go.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = Lang.get("RankArmyGroupReferType_" + mType.ToString());
                Toggle mToggle = go.GetComponent<Toggle>();
                mToggle.onValueChanged.AddListener((bool IsSelectThis) =>
                {
                    if (IsSelectThis)
                    {
						mSelectArmyGroupReferType = mType;
                        mSelectReferType = (int)mType;
						if (!mIsParentChangeRefer)
						{
							RefreshView();
						}
						mIsParentChangeRefer = false;
                    }
                });
				// LV is the default army group metric, mirroring Feats for personal ranks.
				if (mType == RankArmyGroupReferType.LV)
				{
					mToggle.isOn = true;
				}
			}
		}
	}

	private bool IsNeedShowSociatyType(RankArmyGroupReferType _Type)
	{
		switch (_Type)
		{
			case RankArmyGroupReferType.LV:
				return true;
			case RankArmyGroupReferType.Power:
				return true;
			case RankArmyGroupReferType.TotalFightCapacity:
				return true;
        }

		return false;
	}


	private void InitTopTabS()
	{
		// One toggle per RankCountryType value; selecting one stores the country scope and
		// refreshes, and All is switched on by default.
		foreach(RankCountryType mType in Enum.GetValues(typeof(RankCountryType)))
		{
			GameObject go = GameUtils.addChild(mTopTabItemPref, mTopTabS);
            go.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = Lang.get("RankCountryType_" + mType.ToString());
			Toggle mToggle = go.GetComponent<Toggle>();
			mToggle.onValueChanged.AddListener((bool IsSelectThis)=>
			    {
					if (IsSelectThis)
					{
						mSelectRankCountryType = mType;
						RefreshView();
					}
				});
			if (mType == RankCountryType.All)
			{
				mToggle.isOn = true;
			}
		}
	}

	private void InitRightTabS()
	{
		mALLShowRankType = new List<RankType>();
		Array AllType = Enum.GetValues(typeof(RankType));
		for (int i = 0; i < AllType.Length; i++)
		{
			RankType mType = (RankType)AllType.GetValue(i);
			if (IsNeedShowType(mType))
			{
				mALLShowRankType.Add(mType);
			}
		}
		List<String> mShowTextLst = new List<string>();
		List<String> mUnSociatyBGIconLst = new List<string>();
		List<String> mSociatyBGIconLst = new List<string>();
		// Three parallel lists, one entry per shown category: label text, normal icon and selected
		// icon, all in the same order as mALLShowRankType.
		for (int i = 0; i < mALLShowRankType.Count; i++)
		{
			mShowTextLst.Add(Lang.get("RankType_" + mALLShowRankType[i].ToString()));
			mUnSociatyBGIconLst.Add("UnSociatyRank");
			mSociatyBGIconLst.Add("SociatyRank");
		}

		// Keeps the current category selected if it is offered; mSelectRankType defaults to
		// Personal (0), so the first build selects index 0.
		int _SelectIndex = mALLShowRankType.FindIndex((RankType type)=>
		    {
				return type == mSelectRankType;
				
			});
		if (_SelectIndex < 0)
		{
			_SelectIndex = 0;
		}

		mRightPTM.needInitCallBack = true;
		mRightPTM.IconAtlasPath = "Ui/TagIcon/TagIcon2_RGB";
		mRightPTM.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
		mRightPTM.InitData(mShowTextLst, mUnSociatyBGIconLst, mSociatyBGIconLst, OnTagChang, null, new Vector2(0, -100), _SelectIndex, false, "Ui/TagIcon/TagIcon2_RGB");
	}

	private void OnTagChang(int index, GameObject newobj, GameObject old)
	{
		// index is a position in mALLShowRankType. Left tabs are rebuilt for the new category
		// under mIsParentChangeRefer, then the view is refreshed once.
		mSelectRankType = mALLShowRankType[index];
		mIsParentChangeRefer = true;
		RefreshLeftTabS();
		RefreshView();
	}

	private bool IsNeedShowType(RankType _Type)
	{
		// Only Personal and ArmyGroup appear as page tags; the other RankType values are never
		// offered.
		switch (_Type)
		{
			case RankType.Personal:
				return true;
			case RankType.ArmyGroup:
				return true;
		}
		return false;
	}

	private void RefreshView()
	{
		// Blocks refreshes fired by default toggles during InitTabS; Initialization calls
		// RefreshView again once the flag is cleared.
		if (mIsFirst)
		{
			return;
		}

		RefreshRankTitle();

		RefreshRankContent();
	}

	private void RefreshSelfRankInfo(SelfRankData _selfData)
	{
		string mTitle = "";
		string mReferValue = "";
		switch (mSelectRankType)
		{
			case RankType.Personal:
				mTitle = Lang.get("RankList_My") + Lang.get("RankList_Rank");
				// A CurrentRanking of 0 means the player is not ranked, so the text says so and
				// the goto button is hidden.
				if (_selfData.CurrentRanking == 0)
				{
					mReferValue = Lang.get("RankList_NotInRank");
					mSelfGotoBtn.gameObject.SetActive(false);
				}
				else
				{
					mReferValue = ColorTools.HandlerTextAddColor(Def.GreenColor, _selfData.CurrentRanking.ToString());
					mSelfGotoBtn.gameObject.SetActive(true);
				}
				break;
			case RankType.ArmyGroup:
				mTitle = Lang.get("RankType_ArmyGroup") + Lang.get("RankList_Rank");
				// Army group ranking first checks sociaty membership, so a player without a
				// sociaty sees that message instead of a rank.
				if (!SociatySystemModel.Inst.HasSociaty())
				{
					mReferValue = Lang.get("RankList_NotInSociaty");
					mSelfGotoBtn.gameObject.SetActive(false);
				}
				else if (_selfData.CurrentRanking == 0)
				{
					mReferValue = Lang.get("RankList_NotInRank");
					mSelfGotoBtn.gameObject.SetActive(false);
				}
				else
				{
					mReferValue = ColorTools.HandlerTextAddColor(Def.GreenColor, _selfData.CurrentRanking.ToString());
					mSelfGotoBtn.gameObject.SetActive(true);
				}
				break;
		}
		mSelfRankInfo.text = mTitle + mReferValue;
	}

	private void RefreshRankTitle()
	{
		mPersonalHeader.SetActive(mSelectRankType == RankType.Personal);
		// Any category other than Personal uses the sociaty header and metric title.
		mSociatyHeader.SetActive(mSelectRankType != RankType.Personal);

		if (mSelectRankType == RankType.Personal)
		{
            mPersonTitleRefer.text = Lang.get("RankPersonalReferType_" + mSelectPersonalReferType.ToString());
		}
		else
		{
            mSociatyTitleRefer.text = Lang.get("RankArmyGroupReferType_" + mSelectArmyGroupReferType.ToString());
		}
	}

	private void RefreshRankContent()
	{
        // The list is emptied and its item template swapped before the request, so rows from the
        // previous category are not reused with the wrong prefab.
        mRankViewScrollList.ListDataClear();
		//解析数据
		int ServerRankType = 0;

		switch (mSelectRankType)
		{
			case RankType.Personal:
				ServerRankType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectRankCountryType, mSelectPersonalReferType);
				mRankViewScrollList.TemplateObject = mPersonalItemPref;
				break;
			case RankType.ArmyGroup:
				ServerRankType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectRankCountryType, mSelectArmyGroupReferType);
				mRankViewScrollList.TemplateObject = mSociatyItemPref;
				break;
		}

		RankModel.Inst.GetRankListData(ServerRankType, 0,100, (List<RankData> getRankData) =>
			{
				// The first element of every fresh response is read as the player's SelfRankData.
				// It sets SelfRank before the rows are drawn and is removed so it is not shown as
				// a row.
				mSelfData = getRankData[0] as SelfRankData;
				SelfRank = mSelfData.CurrentRanking;
				RefreshSelfRankInfo(mSelfData);
				getRankData.RemoveAt(0);

				// Scrolling is stopped and the index reset so the new list starts at its top.
				mRankViewScrollRect.StopMovement();
				mRankViewScrollList.index = 0;

				mRankViewScrollList.AddListDataRange(getRankData.ToArray());

                mRankViewScrollList.onListItemClicked = OnListItemClick;
			});
	}


	private void RankModelRefresh(params object[] _Args)
	{
		// Reacts to the RankModelRefresh global event with a short floating tip, then reloads the
		// current content.
		PopViewManager.Instance.ShowFloatView(Lang.get("RankList_Tip1"), 0.5f);
		RefreshRankContent();
	}

	private void OnNeedAddTopData(RectTransform _Recttransform)
	{
	}

	private void OnNeedAddDownData(RectTransform _Recttransform)
	{
		int _NotRequestCount = mRankViewScrollList.GetAllListData().Length;

		// Paging stops once 300 entries are loaded. Below that, the next 100 are requested from
		// the count plus one; for example, with 200 loaded it asks for 201 to 300.
		if (_NotRequestCount < 300)
		{
			int ServerRankType = 0;
			switch (mSelectRankType)
			{
				case RankType.Personal:
					ServerRankType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectRankCountryType, mSelectPersonalReferType);
					break;
				case RankType.ArmyGroup:
					ServerRankType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectRankCountryType, mSelectArmyGroupReferType);
					break;
			}
			RankModel.Inst.GetRankListData(ServerRankType, _NotRequestCount + 1, _NotRequestCount + 100, (List<RankData> getRankData) =>
				{
					// Empty responses add nothing; results are appended as returned.
					if (getRankData.Count > 0)
					{
						mRankViewScrollList.AddListDataRange(getRankData.ToArray());
					}
				});
		}
	}

    private void OnListItemClick(GameObject _ItemGameObject, PointerEventData _PointerData)
    {
        RankData _TRankData = _ItemGameObject.GetComponent<RankListItem>().getData<RankData>();
		// Sociaty rows open the army group info window with data fetched by UID; other rows fetch
		// the user's data and open the other-user view.
		if (RankModel.Inst.IsSociatyType(_TRankData.Type))
		{
			GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(_TRankData.UID.ToString(), (ErlArray erlArray) =>
			{
				SociatyData mOtherData = new SociatyData();
				mOtherData.ParseOtherData(erlArray);
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmyGroupInfoWindow, mOtherData);
			});
		}
		else
		{
            CommonModel.Inst.SendFindUserData(_TRankData.UID, delegate(UserData data)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, data, false, false, false);
            });
		}
    }

	private List<PersonalRankData> FilterRankData()
	{
		List<PersonalRankData> mShowDateLst = new List<PersonalRankData>();
		return mShowDateLst;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RankModelRefresh, RankModelRefresh);
	}
}

public enum RankType
{
	Personal = 0,
	ArmyGroup = 2,
	ArmyGroupPower = 3,
	MapBoss = 4,
	Personal1 = 5,
	LimitTimeRecruit = 6,
}

public enum RankPersonalReferType
{
	Feats = 0,//武功排行榜
	MaxFightCapacity = 1,//最高战力排行
	TotalSoldierCapacity = 2,//总兵力榜
}

public enum RankArmyGroupReferType
{
	LV = 0,
	Power = 1,
	TotalFightCapacity	= 2,
}	

public enum RankCountryType
{
	All = 0,//全国
	PlayerCountry1 = 1,
	PlayerCountry2 = 2,
	PlayerCountry3 = 3,
}
