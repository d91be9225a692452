/*
 * Drives one level entry on the level map. OnInitData looks up child widgets by path and fills in
 * the icon, order background, star row, reward previews and a pooled effect, and wires the icon
 * button to ClickFight unless the level is Closed. For purgatory difficulty the entry shows a
 * challenge hero instead, built by InitdataHeroChollenge from the chapter's challenge config and
 * rebuilt when a LevelDetailHeroUpdate event names the same index. Global UIOpened and UIClosed
 * events keep a count of open windows so reward previews hide while another window is on top, and
 * OnUpdate shows the effect only while LevelView is the current window. The handlers and OnUpdate
 * read widgets that OnInitData looks up, so it is expected to run first.
 */
using System;
using UnityEngine;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaGame;
using YoukiaUnity.GUI.AorUI.Core;

public class LevelItem : MonoSwitch {

	/// <summary>
	/// Public, but OnInitData overwrites it with the AorButton found on the icon.
	/// </summary>
	public AorButton m_Btn;
	private AorRawImage m_icon;
	private AorImage m_LevelOrderBG;
	private Text m_levelOrder;
	private Text m_levelName;
	private GameObject m_starRoot;
	private GridLayoutGroup m_starGrid;
	private GameObject m_recommend;
	private GameObject m_rewardRoot;
	/// <summary>
	/// Set by ShowEffect; the effect root is visible only when this is true and LevelView is the
	/// current window.
	/// </summary>
	private bool m_showEffect;
	private Transform m_effectRoot;
	//Hero
	private Transform back;
	private Text Hero_Difficulity;
	private Text Hero_Name;
	private AorRawImage Hero_Image;
	/// <summary>
	/// Index passed to OnInitData on the purgatory path; OnReceiveLevelDetailUpdate compares it
	/// with the event index, and ClickFight passes it to the hero detail view.
	/// </summary>
	private int CurItemIndex;
	private RoleData _roleData;
	/// <summary>
	/// Chapter id copied from the config on the purgatory path and read by InitdataHeroChollenge.
	/// </summary>
	private long chapersid;
	private AorImage Arrowroot;

	public override void OnAwake() { 
		base.OnAwake();
		// These three registrations are paired with the removals in OnDestroy.
		YKApplication.Instance.GlobalEvent.AddEvent(GameEvent.UIClosed,OnUIClosed);
		YKApplication.Instance.GlobalEvent.AddEvent(GameEvent.UIOpened,OnUIOpened);
		YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.LevelDetailHeroUpdate, OnReceiveLevelDetailUpdate);
	}

	private LevelItemData m_currentData;
	private Transform m_Transform;
	private ItemPref _ItemPref;
	protected override void Initialization()
	{
		base.Initialization();
		m_Transform = transform;
	}

	public LevelItemData CurrentData
	{
		get
		{
			return m_currentData;
		}

		set
		{
			m_currentData = value;
		}
	}


	/// <summary>
	/// Builds the purgatory hero display: reads the hero ids configured for this chapter and
	/// position, wraps the entry at choosesid in a RoleData, picks an arrow sprite by quality,
	/// replaces the level name with the colored hero name and loads an ItemPref under Hero_Image.
	/// </summary>
	void InitdataHeroChollenge(int index,int choosesid)
	{
		CurItemIndex = index;
		// Passes index + 1, so the item at index 0 asks for entry 1 of the chapter's config.
		int[] allhero = LevelModel.Instance.GetWillChallengeConfig(chapersid,index + 1);
		RoleData roledata = (new RoleData(allhero[choosesid]));
		_roleData = roledata;
		string name = "";
		// Maps the hero's quality to an arrow sprite name inside the LevelView atlas.
		if (roledata.baseConfig.quality == (int) ItemQuality.green)
		{
			name = "GreenHeroArrow";
		}
		else if (roledata.baseConfig.quality == (int) ItemQuality.blue)
		{
			name = "dropBackFigure";
		}
		else if (roledata.baseConfig.quality == (int) ItemQuality.purple)
		{
			name = "VioletHeroArrow";
		}
		else if (roledata.baseConfig.quality == (int) ItemQuality.yellow)
		{
			name = "OrangeHeroArrow";
		}
		else if (roledata.baseConfig.quality == (int) ItemQuality.red)
		{
			name = "RedHeroArrow";
		}
		Arrowroot.LoadImage("Ui/LevelView/LevelView_RGB", name);
		Hero_Name.gameObject.SetActive(true);
		Hero_Image.gameObject.SetActive(true);
		m_levelName.text = ColorTools.HandlerTextAddColorForquality(roledata.Quality, roledata.name);
		// Removes the previous hero prefab first, so a rebuild from the update event replaces it
		// instead of stacking a second one.
		GameUtils.ClearChildren(Hero_Image.gameObject.transform);
		ItemPref.LoadPref((GameObject _award) =>
				{
					// The prefab arrives asynchronously; Unity's overloaded null check is true
					// once this component is destroyed, so the callback stops there.
					if(this == null)
					{
						return;
					}
					if(null == this && null != _award)
					{
						Destroy(_award);
					}
					_ItemPref = _award.GetComponent<ItemPref>();
					_ItemPref.SetData(roledata, true, false);
					_ItemPref.ShowName(false, false,null);
					_award.SetActive(true);
					// Clicking the hero icon starts the fight under the same rule as the main
					// button: not while the level is Closed.
					_ItemPref.SetClick(delegate(GameObject obj)
					{
						if (CurrentData.state != LevelState.Closed)
						{
							ClickFight();
						}
					},true);
					_award.transform.localScale = Vector3.one * 0.75f;
					// Both the hero icon and the arrow are grayed when the level is Closed.
					_ItemPref.SetItemGray(CurrentData.state == LevelState.Closed);
					Arrowroot.SetGray(CurrentData.state == LevelState.Closed);
				}, Hero_Image.gameObject.transform);
	}

	/// <summary>
	/// CurChooseType defaults to end, so callers that omit it skip the purgatory hero path; index
	/// is used only on that path.
	/// </summary>
	public void OnInitData(LevelItemData data,LevelView levelPage,int index = 0,LevelDifficultyType CurChooseType = LevelDifficultyType.end)
	{
		this.CurrentData = data;
		LevelConfig config = CurrentData.config;
		// Names the GameObject after the level config id.
		this.name = CurrentData.config.id.ToString();
		m_Transform = transform;
		m_icon = m_Transform.Find("icon").GetComponent<AorRawImage>();
		m_LevelOrderBG = m_Transform.Find("back/circle").GetComponent<AorImage>();
		m_levelOrder = m_Transform.Find("back/circle/Text").GetComponent<Text>();
		m_levelName = m_Transform.Find("back/Text").GetComponent<Text>();
		m_starRoot = m_Transform.Find("starRoot").gameObject;
		m_starGrid = m_starRoot.transform.Find("StarGrid").GetComponent<GridLayoutGroup>();
		m_recommend = m_Transform.Find("recommend").gameObject;
		m_rewardRoot = m_Transform.Find("rewardRoot").gameObject;
		m_effectRoot = transform.Find("effectRoot");
		//hero
		Hero_Image = m_Transform.Find("Heroicon").GetComponent<AorRawImage>();
		Hero_Difficulity = m_Transform.Find("HeroDifficulity").GetComponent<Text>();
		Hero_Name = m_Transform.Find("HeroDifficulity/HeroName").GetComponent<Text>();
		Arrowroot = m_Transform.Find("Arrowicon").GetComponent<AorImage>();
		
		back = transform.Find("back");
		// Clears any effect left from earlier use before the new one is loaded.
		GameUtils.ClearChildren(m_effectRoot.transform);
		// The purgatory path shows the hero and arrow and hides the star grid instead of showing
		// stars.
		if (CurChooseType == LevelDifficultyType.purgatory)
		{
			int choosesid = data.indexPoint;
			Arrowroot.gameObject.SetActive(true);
			Hero_Image.gameObject.SetActive(true);
			chapersid = CurrentData.config.chapterId;
			InitdataHeroChollenge(index,choosesid);
			m_starGrid.gameObject.SetActive(false);
		}
		// Loads the effect from the pool; if this item has been destroyed by the time it arrives,
		// the effect is destroyed instead of parented.
		AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/jiaozhandongtai_effect/jiaozhandongtai_effect", delegate (GameObject effect) {
			if(this == null)
			{
				if(null != effect)
				{
					Destroy(effect);
				}
				return;
			}
			effect.transform.SetParent(m_effectRoot.transform);
			effect.transform.localPosition = Vector3.zero;
			// Scaled by 100 relative to the effect root.
			effect.transform.localScale = Vector3.one * 100;
			//这里的代码为了让绿屏特效提前加载
			if(!m_effectRoot.gameObject.activeSelf)
			{
				m_effectRoot.gameObject.SetActive(true);
				m_effectRoot.gameObject.SetActive(false);
			}
		});
		m_icon.LoadImage(config.icon, delegate (AorRawImage img)
		{
			img.SetNativeSize();
			// Resets the color to opaque white only when the image is not gray, so a gray tint is
			// left alone.
			if(!img.IsGray)
			{
				img.color = new Color(1, 1, 1, 1);
			}
		});
		m_Btn = m_icon.transform.GetComponent<AorButton>();
		//是否可点击战斗
		if (CurrentData.state != LevelState.Closed)
		{
			// IsDisableAllBtn is static, so this re-enables every AorButton, not only this one.
			AorButton.IsDisableAllBtn = false;
			GameUtils.JustAddOneButtonEvent(m_Btn, ClickFight);
			m_Btn.SetGray(false);
		}
		else
		{
			m_Btn.SetGray(true);
		}
		//难度普通默认背景
		if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Normal)
		{
			m_LevelOrderBG.LoadImage("Ui/Common_New/Common_New_RGB", "TextBg_Map_Lv");
		}
		else if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Difficulty)
		{
			m_LevelOrderBG.LoadImage("Ui/LevelView/LevelView_RGB", "new_orangebg", null, "Ui/LevelView/LevelViewMat");
		}
		else if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
		{
			m_LevelOrderBG.LoadImage("Ui/Common_New/Common_New_RGB","TextBg_Map_Red_Lv");
		}

		m_levelOrder.text = config.order.ToString();
		// On the purgatory path the name text keeps the hero name written by
		// InitdataHeroChollenge.
		if (CurChooseType != LevelDifficultyType.purgatory)
		{
			m_levelName.text = config.name;
		}
		// Stars appear only for a passed, non-purgatory level; if the level is passed but has no
		// stored data, the star root is shown and the grid is left unchanged.
		if (LevelModel.Instance.OnHasPassed(config.id) && CurChooseType != LevelDifficultyType.purgatory)
		{
			m_starRoot.SetActive(true);
			LevelItemData passItemData = LevelModel.Instance.OnGetLevelItemDataInPassedDic(config.id);
			
			if (passItemData != null)
			{
				m_starGrid.gameObject.SetActive(true);
				GameUtils.ClearChildren(m_starGrid.transform);
				// The star template sits under starRoot rather than under the grid, so clearing
				// the grid does not remove it; one clone is made per earned star, e.g.
				// GotStarCount 3 gives three clones.
				GameObject starPrefab = m_starRoot.transform.Find("starPrefab").gameObject;
				for (int i = 0; i < passItemData.GotStarCount; i++)
				{
					GameObject obj = GameObject.Instantiate(starPrefab);
					obj.SetActive(true);
					obj.transform.SetParent(m_starGrid.transform);
					obj.transform.localScale = Vector3.one;
				}
			}
		}
		else
		{
			m_starRoot.SetActive(false);
		}

		GridLayoutGroup grid_layout_group = m_rewardRoot.transform.Find("grid").GetComponent<GridLayoutGroup>();
		GameUtils.ClearChildren(grid_layout_group.transform);
		// awards is a jagged array of item sid strings, walked row by row.
		AwardConfig _LevelAwardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(config.AwardSid);
		if (_LevelAwardConfig != null)
		{
			for (int i = 0; i < _LevelAwardConfig.awards.Length; i++)
			{
				for (int j = 0; j < _LevelAwardConfig.awards[i].Length; j++)
				{
					// On Normal difficulty only material-type items are previewed; on any other
					// difficulty every award passes this check.
					if (CurrentData.DifficultyType != LevelDifficultyType.Normal || BagManager.Inst.IsSameTypeForSid(GameUtils.Str2Long(_LevelAwardConfig.awards[i][j]), ItemBagType.material))
					{
						// These two sids are never previewed.
						if (!_LevelAwardConfig.awards[i][j].Equals("90701") && !_LevelAwardConfig.awards[i][j].Equals("90005"))
						{
							// C# shares one for-loop variable across iterations, so the async
							// callback captures copies; without them it would read i and j after
							// the loops had finished.
							int _indexI = i;
							int _indexJ = j;
							ItemPref.LoadPref((GameObject _award) =>
								{
									if(this == null)
									{
										return;
									}
									if(null == this && null != _award)
									{
										Destroy(_award);
									}
									ItemPref item_pref = _award.GetComponent<ItemPref>();
									item_pref.SetData(ItemData.GetNewItemData(GameUtils.Str2Long(_LevelAwardConfig.awards[_indexI][_indexJ])), true, false);
									_award.SetActive(true);
									_award.transform.localScale = Vector3.one * 0.75f;
								}, grid_layout_group.transform);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens the detail window for this level, holding LevelView's static lock until the
	/// window-open callback clears it.
	/// </summary>
	void ClickFight()
	{
		//防止快速连续在多个按钮上点击 都被处理了 
		LevelView.m_lock = true;
		CallBack call = () =>
				{
					LevelView.m_lock = false;
				};
		
		// Stored before opening so the detail window can read the chosen level from LevelModel.
		LevelModel.Instance.CurrentLevelItemData = CurrentData;
		if (CurrentData.DifficultyType != LevelDifficultyType.purgatory)
		{
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelDetailWindow, call);
		}
		else
		{
			// Purgatory opens the hero detail view instead, passing the item index and the hero
			// built by InitdataHeroChollenge.
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelDetailHeroView, call,CurItemIndex,_roleData);
		}
	}

	/// <summary>
	/// m_uiCount counts open windows seen while rewards are shown; the previews reappear only when
	/// it returns to zero.
	/// </summary>
	private bool m_ShowReward = true;
	private int m_uiCount = 0;
	//处理点击UI后隐藏奖励预览
	private void OnUIOpened(params System.Object[] args)
	{
		// Index 1 of the event arguments holds the window name.
		string windowName = args[1] as string;
		//屏蔽 提示界面的影响。因为它不是顶级界面
		if (windowName == "FloatTipWindow")
		{
			return;
		}
		if (null == this)
		{
			return;
		}
		// No counting while rewards are hidden through OnHideReward.
		if (m_ShowReward)
		{
			m_uiCount++;
			if(m_uiCount > 0)
			{
				m_rewardRoot.SetActive(false);
			}
		}
	}

	private void OnUIClosed(params System.Object[] args)
	{
		string windowName = args[1] as string;
		//屏蔽 提示界面的影响。因为它不是顶级界面
		if (windowName == "FloatTipWindow")
		{
			return;
		}

		if (null == this)
		{
			return;
		}
		// Reapplies the effect rule at once, without waiting for the next OnUpdate.
		m_effectRoot.gameObject.SetActive(m_showEffect && ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.LevelView);
		if (m_ShowReward)
		{
			// Example: two windows open push the count to 2; closing one leaves 1 and the previews
			// stay hidden, and closing the second brings it to 0 and shows them.
			m_uiCount--;
			if(m_uiCount.Equals(0))
			{
				m_rewardRoot.SetActive(true);
			}
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Runs every frame, so a change of current window is picked up within a frame.
		m_effectRoot.gameObject.SetActive(m_showEffect && ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.LevelView);
	}

	/// <summary>
	/// Shows the reward previews drawn above their siblings through an overriding Canvas at sorting
	/// order 1, and lets clicks pass through via a CanvasGroup that does not block raycasts;
	/// existing components are reused rather than added again.
	/// </summary>
	public void OnShowReward()
	{
		m_ShowReward = true;
		m_rewardRoot.SetActive(m_ShowReward);
		Canvas canvas = m_rewardRoot.GetComponent<Canvas>();
		if (null == canvas)
		{
			canvas = m_rewardRoot.AddComponent<Canvas>();
		}
		canvas.overrideSorting = true;
		canvas.sortingOrder = 1;
		CanvasGroup canvasGroup = m_rewardRoot.GetComponent<CanvasGroup>();
		if (null == canvasGroup)
		{
			canvasGroup = m_rewardRoot.AddComponent<CanvasGroup>();
		}
		canvasGroup.blocksRaycasts = false;
	}

	public void OnHideReward()
	{
		m_ShowReward = false;
		m_rewardRoot.SetActive(m_ShowReward);
	}

	/// <summary>
	/// Applies the flag at once without the window check; the next OnUpdate adds the LevelView
	/// condition back.
	/// </summary>
	public void ShowEffect(bool show)
	{
		m_showEffect = show;
		m_effectRoot.gameObject.SetActive(m_showEffect);
	}

	private void OnReceiveLevelDetailUpdate(params object[] args)
	{
		// Index 0 of the event arguments is the item index; only the matching item rebuilds its
		// hero, again using CurrentData.indexPoint.
		int index = (int)args[0];
		if (CurItemIndex == index)
		{
			int choosesid = CurrentData.indexPoint;
			InitdataHeroChollenge(index,choosesid);
		}
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();
		YKApplication.Instance.GlobalEvent.RemoveEvent(GameEvent.UIClosed,OnUIClosed);
		YKApplication.Instance.GlobalEvent.RemoveEvent(GameEvent.UIOpened,OnUIOpened);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.LevelDetailHeroUpdate, OnReceiveLevelDetailUpdate);
	}
}
