/*
 * Lets the player choose the role for one side of the duel view. Initialization reads the side and
 * a callback from the window's start arguments, keeps only roles flagged for showing, and
 * preselects the role already stored for that side in DuelLookManager. It then starts the scroll
 * list, which fills each visible row through RefreshItem. Every assignment to mCurrentSelectIndex
 * redraws the hero card, including its 3D model. Closing writes the chosen role back to the
 * manager, runs the callback once and closes the window.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FrameWork;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Graphics;
using YoukiaUnity.Plugin;
using YoukiaUnity.Resource;
using YoukiaUnity.Runtime;
using YoukiaUnity.Sound;

public class DuelLookHeroWindow : MonoSwitch
{
	private AorWindowBase mAorWindowBase;

	private AorButton mCloseBtn;

	private Transform mHeroCardNode;
	private Text mHeroName;
	private AorImage mHeroCountry;
	private AorImage mSpr_Mili;
	private GameObject mPropertyPromtBox;
	private Text mGeneralName;
	private Transform mPropertyContent;
	private GameObject mPropertyItemPref;
	private RenderTXView mRenderTXView;
	private Transform mModelRoot;
	private Animation mHeroAnimation;
	private Color m_AmbientLight = new Color(0.600000f, 0.700000f, 0.800000f);
	private Color m_OldAmbientLight;
	private LightInfo m_oldDirectionalLight;

	private List<RoleConfig> mRoleConfigS;
	private DuelFightType mSelectDuelFightType;
	private CallBack mCallBack;

	private MyScrollList mHeroScrollList;
	private Transform mHeroContent;
	private GameObject mHeroItemPref;

	private AorInputField mSearchInputField;
	private AorButton mSearchBtn;

	/// <summary>
	/// Starts at -1 so nothing is selected until FilterHeroShow sets an index.
	/// </summary>
	private int mCurrentIndex = -1;
	/// <summary>
	/// The setter calls RefreshHeroCard on every assignment, even when the value is unchanged, so
	/// clicking the already selected row reloads the card and its model.
	/// </summary>
	private int mCurrentSelectIndex
	{
		get
		{
			return mCurrentIndex;
		}
		set
		{
			if (mCurrentIndex != value)
			{
				mCurrentIndex = value;
			}

			RefreshHeroCard();
		}
	}

	public override void OnAwake()
	{
		base.OnAwake();

		// These lookups must have run before Initialization, because the first selection there
		// already writes to mHeroName, mHeroCountry, mSpr_Mili and mModelRoot.
		mHeroCardNode = transform.Find("HeroCard/CardRoot");
		mHeroName = mHeroCardNode.Find("Info/Name").GetComponent<Text>();
		mHeroCountry = mHeroCardNode.Find("Info/Country").GetComponent<AorImage>();
		mSpr_Mili = mHeroCardNode.Find("Info/Spr_Mili").GetComponent<AorImage>();
		mModelRoot = mHeroCardNode.Find("Card/Image/ModelRoot");
		mRenderTXView = mHeroCardNode.Find("Card/Image").GetComponent<RenderTXView>();

		mHeroScrollList = transform.Find("HeroPanel").GetComponent<MyScrollList>();
		mHeroContent = transform.Find("HeroPanel/Content");
		mHeroItemPref = transform.Find("HeroPanel/ItemPref").gameObject;

		mSearchInputField = transform.Find("Search/InputField").GetComponent<AorInputField>();
		mSearchBtn = transform.Find("Search/SearchBtn").GetComponent<AorButton> ();
		mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
	}

	protected override void Initialization()
	{
		base.Initialization();

		mAorWindowBase = transform.GetComponent<AorWindowBase>();
		// StartArgs order is fixed: index 0 holds the DuelFightType side, and index 1 holds the
		// callback run on close.
		mSelectDuelFightType = (DuelFightType)mAorWindowBase.StartArgs[0];
		mCallBack = (CallBack)mAorWindowBase.StartArgs[1];
		// Filtering must come before InitHeroPanel, which hands the list count and the chosen
		// index to the scroll list.
		FilterHeroShow();
		InitHeroPanel();

		mCloseBtn.onClick.AddListener(OnCloseBtn);
		mSearchBtn.onClick.AddListener (OnSearchBtn);
		
	}

	void FilterHeroShow()
	{
		mRoleConfigS = ConfigManager.Instance.GetConfigDic<RoleConfig>().ToList();
		// Walks backwards so RemoveAt never shifts an entry that has not been checked yet.
		for(int i = mRoleConfigS.Count - 1; i >= 0; i--)
		{
			if(!mRoleConfigS[i].IsNeedShow)
			{
				mRoleConfigS.RemoveAt(i);
			}
		}

		// The stored role is matched by id. If it is not in the filtered list (FindIndex gives
		// -1), or no role is stored, the first entry is selected.
		RoleConfig SubstitudeRoleConfig = mSelectDuelFightType == DuelFightType.Left ? YKApplication.Instance.GetManager<DuelLookManager>().LeftRole : YKApplication.Instance.GetManager<DuelLookManager>().RightRole;
		if (SubstitudeRoleConfig != null)
		{
			int index = mRoleConfigS.FindIndex(x => x.id == SubstitudeRoleConfig.id);
			mCurrentSelectIndex = index == -1 ? 0 : index;
		}
		else
		{
			mCurrentSelectIndex = 0;
		}
	}
	
	void InitHeroPanel()
	{
		GameUtils.ClearChildren(mHeroContent);
		mHeroScrollList.StartUpdataDragInfo(mRoleConfigS.Count, RefreshItem, null, mCurrentSelectIndex, null);
	}
	
	void RefreshItem(Transform _Transform, int _Index)
	{
		DuelLookHeroItem tempItem = _Transform.GetComponent<DuelLookHeroItem>();
		tempItem.InitData(_Index, mRoleConfigS[_Index]);

		AorUIEventListener tempChecKBtn = _Transform.Find("CheckBtn").GetComponent<AorUIEventListener>();
		// Clearing first leaves a re-filled row with a single click handler, bound to its current
		// index.
		tempChecKBtn.onEventClick.RemoveAllListeners();
		tempChecKBtn.onEventClick.AddListener((_a, _b) =>
		                                      {
													mCurrentSelectIndex = _Index;
													// Redraws the visible rows so the Check marker moves
													// to the new selection.
													mHeroScrollList.RefreshAllShowItem();
												});

		// Desc appears only for heroType 1 roles, the same kind that OnCloseBtn does not store.
		_Transform.Find("Desc").gameObject.SetActive(mRoleConfigS[_Index].heroType == 1);

		if(mCurrentSelectIndex == _Index)
			_Transform.Find("Check").gameObject.SetActive(true);
		else
			_Transform.Find("Check").gameObject.SetActive(false);
	}

	void OnSearchBtn()
	{
		// Needs an exact, case-sensitive match of the typed text against a role name, and the
		// first match wins. Without a match, a localized float message is shown instead.
		for(int i = 0; i < mRoleConfigS.Count; i++)
		{
			if(mSearchInputField.text == mRoleConfigS[i].name)
			{
				mCurrentSelectIndex = i;
				mHeroScrollList.ResetItemListShow(i, 0f, 0f);
				return ;
			}
		}

		PopViewManager.Instance.ShowFloatView(Lang.get("DuelLookAudioBGWindow_1"));
	}
	
	void OnCloseBtn ()
	{
		// A selected heroType 1 role is not stored. After the confirm dialog, the window closes
		// without writing to DuelLookManager or running the callback.
		if(mRoleConfigS[mCurrentSelectIndex].heroType == 1)
		{
			PopViewManager.Instance.ShowConfirmView(Lang.get("DuelLookHeroWindow_1"),string.Empty,string.Empty,(_returnData)=>
			                                        {
														ShowWindowManager.Instance.CloseUI(Def.eWindowType.DuelLookHeroWindow, null);
													});
			return;
		}

		if(mSelectDuelFightType == DuelFightType.Left)
		{
			YKApplication.Instance.GetManager<DuelLookManager>().LeftRole = mRoleConfigS[mCurrentSelectIndex];
		}
		else
		{
			YKApplication.Instance.GetManager<DuelLookManager>().RightRole = mRoleConfigS[mCurrentSelectIndex];
		}

		if(mCallBack != null)
		{
			mCallBack();
			// Cleared after use so the callback runs at most once.
			mCallBack = null;
		}

		ShowWindowManager.Instance.CloseUI(Def.eWindowType.DuelLookHeroWindow, null);
	}

	#region HeroCard

	void RefreshHeroCard()
	{
		mHeroName.text = mRoleConfigS[mCurrentSelectIndex].name;
		mHeroName.color = GameUtils.GetColorByQuality(mRoleConfigS[mCurrentSelectIndex].quality);
		mHeroCountry.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName((PlayerCountry)mRoleConfigS[mCurrentSelectIndex].country));
		mSpr_Mili.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(mRoleConfigS[mCurrentSelectIndex].commanderType));
		LoadHeroModel();
	}

	void LoadHeroModel()
	{
		mRenderTXView.RenderTexInit(new Vector2(1024, 1024), 1, 24);

		RectTransform mRectTransform = mRenderTXView.transform as RectTransform;
		// Scales the render view against a 16:9 base. At 1920x1080 the factor is 1 and the side is
		// 580. At 2436x1125 (ratio about 2.17) the factor is about 0.82 and the side about 476.
		float ScreenRate = (float)Screen.width / (float)Screen.height;
		float StandardRate = 16f / 9f;
		float SceenRate = StandardRate / ScreenRate;
		mRectTransform.sizeDelta = new Vector2(580 * SceenRate, 580 * SceenRate);

		// The previous model is removed before the new one is requested.
		GameUtils.ClearChildren(mModelRoot);
		YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(mRoleConfigS[mCurrentSelectIndex].model, (obj) => 
		{
			if(null == obj)
			{
				return;
			}
			// Unity's overloaded null check is true once the window has been destroyed, so the
			// loaded object is destroyed instead of being attached.
			if(this == null)
			{
				GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
				return;
			}
			
			FResourceRefKeeper keepObj = obj as FResourceRefKeeper;
			keepObj.transform.parent = mModelRoot;
			keepObj.transform.localPosition = Vector3.zero;
			keepObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, mRoleConfigS[mCurrentSelectIndex].RotationY, 0f));
			keepObj.transform.localScale = Vector3.one;
			
			mHeroAnimation = keepObj.transform.GetComponent<Animation>();
			// Automatic play is switched off and playback is left to GameUtils.AnimationPlay.
			mHeroAnimation.playAutomatically = false;
			GameUtils.AnimationPlay(mHeroAnimation);
		});
	}

	#endregion

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
