/*
 * Lets the player choose the battle scene for the duel view. Initialization builds a list of
 * BattleViewConfig entries with duplicate scene paths removed, preselects the scene stored in
 * DuelLookManager, and starts the scroll list, which fills rows through RefreshItem. Row clicks
 * and the search button only change mCurrentSelectIndex. Closing writes the chosen entry back to
 * the manager and closes the window.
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

public class DuelLookSceneWindow : MonoSwitch
{
	private AorWindowBase mAorWindowBase;

	private AorButton mCloseBtn;

	private List<BattleViewConfig> mSceneConfigS;
	private int mCurrentIndex = 0;
	private CallBack mCallBack;

	private MyScrollList mSceneScrollList;
	private Transform mSceneContent;
	private GameObject mSceneItemPref;

	private AorInputField mSearchInputField;
	private AorButton mSearchBtn;

	/// <summary>
	/// Unlike the hero picker, setting the selection redraws nothing, so callers refresh the scroll
	/// list themselves.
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
		}
	}

	public override void OnAwake()
	{
		base.OnAwake();

		mSceneScrollList = transform.Find("ScenePanel").GetComponent<MyScrollList>();
		mSceneContent = transform.Find("ScenePanel/Content");
		mSceneItemPref = transform.Find("ScenePanel/ItemPref").gameObject;

		mSearchInputField = transform.Find("Search/InputField").GetComponent<AorInputField>();
		mSearchBtn = transform.Find("Search/SearchBtn").GetComponent<AorButton> ();

		mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
	}

	protected override void Initialization()
	{
		base.Initialization();

		mAorWindowBase = transform.GetComponent<AorWindowBase>();
		FilterSceneShow();
		InitScenePanel();

		mCloseBtn.onClick.AddListener(OnCloseBtn);
		mSearchBtn.onClick.AddListener (OnSearchBtn);
	}

	void FilterSceneShow()
	{
		mSceneConfigS = ConfigManager.Instance.GetConfigDic<BattleViewConfig>().ToList();
		List<int> tempContentKey = new List<int>();
		// Scanning from the end keeps the last entry for each ScenePath. For paths A, B, A at
		// indices 0 to 2, index 2 adds A, index 1 adds B, and index 0 is removed.
		for(int i = mSceneConfigS.Count - 1; i >= 0; i--)
		{
			int tempKey = mSceneConfigS[i].ScenePath.GetHashCode();
			if(tempContentKey.Contains(tempKey))
			{
				mSceneConfigS.RemoveAt(i);
			}
			else
			{
				tempContentKey.Add(tempKey);
			}
		}

		BattleViewConfig SubstitudeSceneConfig = YKApplication.Instance.GetManager<DuelLookManager>().SceneViewConfig;
		// A stored id that is missing from the deduplicated list, such as one dropped as a
		// duplicate, falls back to index 0, as does having no stored scene.
		if (SubstitudeSceneConfig != null)
		{
			mCurrentSelectIndex = mSceneConfigS.FindIndex(x => x.id == SubstitudeSceneConfig.id);
			mCurrentSelectIndex = mCurrentSelectIndex == -1 ? 0 : mCurrentSelectIndex;
		}
		else
		{
			mCurrentSelectIndex = 0;
		}
	}
	
	void InitScenePanel()
	{
		GameUtils.ClearChildren(mSceneContent);
		mSceneScrollList.StartUpdataDragInfo(mSceneConfigS.Count, RefreshItem, null, mCurrentSelectIndex, null);
	}
	
	void RefreshItem(Transform _Transform, int _Index)
	{
		DuelLookSceneItem tempItem = _Transform.GetComponent<DuelLookSceneItem>();
		tempItem.InitData(_Index, mSceneConfigS[_Index]);

		AorUIEventListener tempChecKBtn = _Transform.Find("CheckBtn").GetComponent<AorUIEventListener>();
		// Clearing first leaves one click handler per row, bound to that row's current index.
		tempChecKBtn.onEventClick.RemoveAllListeners();
		tempChecKBtn.onEventClick.AddListener((_a, _b) =>
		                                      {
													mCurrentSelectIndex = _Index;
													mSceneScrollList.RefreshAllShowItem();
												});

		if(mCurrentSelectIndex == _Index)
			_Transform.Find("Check").gameObject.SetActive(true);
		else
			_Transform.Find("Check").gameObject.SetActive(false);
	}

	void OnSearchBtn()
	{
		// Matches the typed text exactly against SceneName. The first hit is selected and passed
		// to ResetItemListShow; otherwise a localized float message is shown.
		for(int i = 0; i < mSceneConfigS.Count; i++)
		{
			if(mSearchInputField.text == mSceneConfigS[i].SceneName)
			{
				mCurrentSelectIndex = i;
				mSceneScrollList.ResetItemListShow(i, 0f, 0f);
				return ;
			}
		}

		PopViewManager.Instance.ShowFloatView(Lang.get("DuelLookAudioBGWindow_1"));
	}
	
	void OnCloseBtn ()
	{
		// Stored on every close, so index 0 is written when nothing else was chosen.
		YKApplication.Instance.GetManager<DuelLookManager>().SceneViewConfig = mSceneConfigS[mCurrentSelectIndex];
		Log.Warning(mSceneConfigS[mCurrentSelectIndex].SceneName + "$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$");

		if (mCallBack != null)
		{
			mCallBack();
			mCallBack = null;
		}

		ShowWindowManager.Instance.CloseUI(Def.eWindowType.DuelLookSceneWindow, null);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
