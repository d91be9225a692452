/*
 * Shows one hero's details in a window: the hero card with a soldier-type icon, name and attribute
 * values, a growth radar chart, the first skill, fetter descriptions and a voice button. The
 * opener passes start arguments: a RoleConfig list, then optionally a selected index and open and
 * close callbacks. Every refresh method reads the hero at mRoleConfigS[mCurrentSelectIndex].
 * OnAwake only caches nodes and must run first. Initialization then reads the arguments, wires the
 * buttons and fills the views. The radar prefab loads asynchronously, so the chart is filled in a
 * callback the first time.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Def;
using YoukiaCore;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;
using UnityEngine.Rendering;

public class HeroIllustrateInfoWindow : YoukiaUnity.GUI.GuiTreeController
{
	#region ================================ 内部成员

	private AorButton mCloseBtn;
	private AorWindowBase mAorWindowBase;
	private Transform mHeroCardNode;
	private AorImage mSpr_Mili;
	private Transform mHeroInfoNode;
	private AorButton mRuleBtn;
	GameObject mAtrributeNode;
	private AorButton mAttributeNodeCloseBtn;
	private Text mHeroWriting;          //武将介绍文本
	private Text mInfoName;             // 武将名字
	private Text mForcePower;           // 武力
	private Text mCommanderValue;       // 统率
	private Text mPoliticalValue;       // 政治
	private Text mCharmValue;           // 魅力
	private Text mIntelligence;         // 智谋值
	private Text mMaxSoldierCount;       // 最大兵力
	private GameObject m_RadarMapPrefab;
	private RadarMap m_RadarMap;
	private Color m_AmbientLight = new Color(0.6f, 0.7f, 0.8f);
	private AorRawImage m_RadarMapImage;

	private HeroViewCard m_card;

	private AorButton mBtnHistory;

	private GameObject mPropertyPromtBox;
	private Text mGeneralName;
	private Transform mPropertyContent;
	private GameObject mPropertyItemPref;
	private Text mSkillName;
	private Text mDescription;
	private Transform mEntangleDescContent;
	private GameObject mEntangleDecriptionItem;

	private Color32 mTitleColor = new Color32(255, 181, 108, 255);
	private Color32 mHeroNameColor = new Color32(179, 247, 112, 255);
    private Color m_OldAmbientLight;
    private LightInfo m_oldDirectionalLight;
	#endregion ====================== 内部成员 结束
    
    /// <summary>
    /// Caches child nodes by fixed hierarchy paths, so renaming or moving a node in the prefab
    /// makes Find return null here.
    /// </summary>
    public override void OnAwake()
	{
		base.OnAwake();
        mAorWindowBase = GetComponent<AorWindowBase>();
		mHeroCardNode = transform.Find("HeroCard");
		mSpr_Mili = mHeroCardNode.Find("Root/Info/Spr_Mili").GetComponent<AorImage>();
        mHeroInfoNode = transform.Find("HeroInfo/Info").transform;
		mRuleBtn = mHeroInfoNode.Find("Attribute/RuleBtn").GetComponent<AorButton>();
        m_BtnVoice = transform.Find("HeroInfo/Info/BtnVoice").transform.GetComponent<AorButton>();
		mAtrributeNode = transform.Find("AttributeView").gameObject;
		mAttributeNodeCloseBtn = mAtrributeNode.transform.Find("CloseBtn").GetComponent<AorButton>();
		mHeroWriting = mAtrributeNode.transform.Find("ScrollRect/Content/HeroContent").GetComponent<Text>();
		mInfoName = mHeroInfoNode.Find("Title/Text").GetComponent<Text>();
		mForcePower = mHeroInfoNode.Find("Attribute/Grid_Attr/Force/Value").GetComponent<Text>();
		mCommanderValue = mHeroInfoNode.Find("Attribute/Grid_Attr/CommanderValue/Value").GetComponent<Text>();
		mPoliticalValue = mHeroInfoNode.Find("Attribute/Grid_Attr/Political/Value").GetComponent<Text>();
		mCharmValue = mHeroInfoNode.Find("Attribute/Grid_Attr/Charm/Value").GetComponent<Text>();
		mIntelligence = mHeroInfoNode.Find("Attribute/Grid_Attr/Intelligence/Value").GetComponent<Text>();
		mMaxSoldierCount = mHeroInfoNode.Find("Attribute/Grid_Attr/MaxSoldierCount/Value").GetComponent<Text>();
		m_RadarMapImage = mHeroInfoNode.Find("Attribute/Army/RadarMap").GetComponent<AorRawImage>();

		mBtnHistory = mHeroInfoNode.Find("BtnStory").GetComponent<AorButton>();

		mSkillName = mHeroInfoNode.Find("Attribute/Skill/Title/Text").GetComponent<Text>();
		mDescription = mHeroInfoNode.Find("Attribute/Skill/DescriptionScrollRect/Description").GetComponent<Text>();
		mEntangleDescContent = mHeroInfoNode.Find("Attribute/Entangle/ScrollRect/Content");
		mEntangleDecriptionItem = mHeroInfoNode.Find("Attribute/Entangle/ScrollRect/DescriptionItem").gameObject;

		m_btnDropSource = transform.Find("Btn_DropSource").GetComponent<AorButton>();
		m_btnDropSource.onClick.AddListener(OnBtnDropSourceClick);

		// The drop-source button is hidden while CrossBattleModel reports IsInServer.
		if (CrossBattleModel.Inst.IsInServer)
		{
			m_btnDropSource.gameObject.SetActive(false);
		}

		mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
	}


	/// <summary>
	/// Start arguments are read by position. For example, { list, "2", open, close } selects
	/// list[2] and stores both callbacks, while { list } keeps mCurrentSelectIndex at its default
	/// of 0.
	/// </summary>
	protected override void Initialization()
	{
		base.Initialization();

		// Shadow alpha mode is switched on for as long as this window is open. OnCloseBtn switches
		// it off again.
		YKApplication.Instance.GetManager<GraphicsManager>().ShadowMgr.AlphaMode = true;
		object[] mResults = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.HeroIllustrateInfoWindow);
		mRoleConfigS = mResults[0] as List<RoleConfig>;
		if (mResults.Length > 1)
		{
			// The index is parsed from ToString, so it may be passed as a boxed int or as a
			// string.
			mCurrentSelectIndex = int.Parse(mResults[1].ToString());
		}
		if (mResults.Length > 2)
		{
			m_kOpenFunc = mResults[2] as CallBack;
		}
		if (mResults.Length > 3)
		{
			m_kCloseFunc = mResults[3] as CallBack;
		}

		InitAttributeName();
        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mRuleBtn.onClick.AddListener(() => { mAtrributeNode.SetActive(true); });
		mAttributeNodeCloseBtn.onClick.AddListener(() => { mAtrributeNode.SetActive(false); });
		mBtnHistory.onClick.AddListener(()=> 
		{
			ShowWindowManager.Instance.OpenUI(eWindowType.BiographyWindow, mRoleConfigS[mCurrentSelectIndex]);
		});
		// The voice button does not play directly: it dispatches the global showVoice event. This
		// window listens for that event below, so playback runs through showVoice and BtnVoice.
		// The listener is removed in OnDestroy.
		GameUtils.JustAddOneButtonEvent(m_BtnVoice, () => 
		{
			YKApplication.Instance.GlobalEvent.DispatchEvent(eName.showVoice);
		});
        YKApplication.Instance.GlobalEvent.AddEvent(eName.showVoice, showVoice);
		// The open callback runs before the views are filled.
		if (m_kOpenFunc != null)
		{
			m_kOpenFunc();
		}

		RefreshHeroCard();
		RefreshBaseInfo();
		InitAttributeView();
	}

	void InitAttributeView()
	{
		mAtrributeNode.SetActive(false);
		mHeroWriting.text = Lang.get("HeroAttribute_Content");
		
	}

	private CallBack m_kOpenFunc = null;
	CallBack m_kCloseFunc = null;

	AorButton m_btnDropSource;

	/// <summary>
	/// Opens drop-source info for the currently selected hero, and does nothing while no list is
	/// set.
	/// </summary>
	void OnBtnDropSourceClick()
	{
		if (mRoleConfigS != null)
		{
			DropSourceModel.Instance.ShowDropSourceInfo(mRoleConfigS[mCurrentSelectIndex]);
		}
	}

	/// <summary>
	/// Besides closing, this undoes the shadow alpha mode set in Initialization and destroys the
	/// loaded radar prefab instance.
	/// </summary>
	void OnCloseBtn()
	{
		ShowWindowManager.Instance.CloseUI(eWindowType.HeroIllustrateInfoWindow);
		YKApplication.Instance.GetManager<GraphicsManager>().ShadowMgr.AlphaMode = false;
		if (null != m_RadarMapPrefab)
		{
			GameObject.Destroy(m_RadarMapPrefab);
		}
	}
    void showVoice(params object[] args)
    {
        BtnVoice();
    }

	AorButton m_BtnVoice;
	/// <summary>
	/// Stopping the clip before playing it restarts the voice from the start on repeated clicks
	/// instead of layering copies.
	/// </summary>
	void BtnVoice()
	{
		if (!string.IsNullOrEmpty(mRoleConfigS[mCurrentSelectIndex].Voice))
		{
			GameAudioManager.Inst.StopSound(mRoleConfigS[mCurrentSelectIndex].Voice);
			GameAudioManager.Inst.PlaySound(mRoleConfigS[mCurrentSelectIndex].Voice, delegate (AudioClip clip)
			{
				// The play callback may arrive after the window is destroyed. Unity's overloaded
				// null check catches the destroyed component, so the animation is not touched.
				if (this == null)
				{
					return;
				}
				if (gameObject == null)
				{
					return;
				}
				Transform node = m_BtnVoice.transform.Find("trumpet0");
				StopAllCoroutines();
				StartCoroutine(showVoice(node, 0.2f));
				// The animation runs for the clip length, or for one frame when no clip came back,
				// plus 0.1 s. The old timer is removed first so that repeated plays leave a single
				// pending voiceFinish.
				float time = clip == null ? Time.deltaTime : clip.length;
				TimerManager.RemoveTimer(voiceFinish);
				TimerManager.AddTimer(time + 0.1f, voiceFinish, true, false);
			});
		}
	}
	/// <summary>
	/// Ends the speaker animation and leaves every icon child visible, its idle look.
	/// </summary>
	void voiceFinish()
	{
		if (null != m_BtnVoice)
		{
			StopAllCoroutines();
			Transform node = m_BtnVoice.transform.Find("trumpet0");
			for (int i = 0; i < node.childCount; ++i)
			{
				node.GetChild(i).gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Lights the first three children one at a time, then clears them. Trace: all hidden; step 0
	/// shows child 0; step 1 child 1; step 2 child 2; step 3 shows nothing and the index passes 3,
	/// so it resets and all are hidden. One cycle is 4 × 0.2 s = 0.8 s. The root needs at least
	/// three children.
	/// </summary>
	IEnumerator showVoice(Transform root, float frequence)
	{
		for (int i = 0; i < root.childCount; ++i)
		{
			root.GetChild(i).gameObject.SetActive(false);
		}
		int _index = 0;
		while (true)
		{
			if (_index < 3)
			{
				root.GetChild(_index).gameObject.SetActive(true);
			}
			if (++_index > 3)
			{
				_index = 0;
				for (int i = 0; i < root.childCount; ++i)
				{
					root.GetChild(i).gameObject.SetActive(false);
				}
			}
			yield return new WaitForSeconds(frequence);
		}
	}

	#region 数据更新

	List<RoleConfig> mRoleConfigS;
	AorButton mLeftBtn;
	AorButton mRightBtn;

    /// <summary>
    /// A new HeroViewCard wraps the card node on each call. The soldier-type icon is loaded from
    /// the shared Common_New atlas by commanderType.
    /// </summary>
    void RefreshHeroCard()
	{
		m_card = new HeroViewCard(mHeroCardNode.gameObject);
        m_card.OnShowRole(mRoleConfigS[mCurrentSelectIndex]);
		mSpr_Mili.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(mRoleConfigS[mCurrentSelectIndex].commanderType));
	}
	/// <summary>
	/// 初始化属性字段名
	/// </summary>
	void InitAttributeName()
	{
		mHeroInfoNode.transform.Find("Attribute/Grid_Attr/Force/name").GetComponent<Text>().text = Lang.get("HeroView_Force", "");
		mHeroInfoNode.transform.Find("Attribute/Grid_Attr/CommanderValue/name").GetComponent<Text>().text = Lang.get("HeroView_CommanderValue", "");
		mHeroInfoNode.transform.Find("Attribute/Grid_Attr/Political/name").GetComponent<Text>().text = Lang.get("Political", "");
		mHeroInfoNode.transform.Find("Attribute/Grid_Attr/Charm/name").GetComponent<Text>().text = Lang.get("Charm", "");
		mHeroInfoNode.transform.Find("Attribute/Grid_Attr/Intelligence/name").GetComponent<Text>().text = Lang.get("HeroView_Intelligence", "");
		mHeroInfoNode.transform.Find("Attribute/Grid_Attr/MaxSoldierCount/name").GetComponent<Text>().text = Lang.get("HeroView_MaxSoldierCount", "");
		
	}
	
	int mCurrentSelectIndex;
    /// <summary>
    /// The radar chart takes growth values scaled by 0.0001, so a stored 12000 becomes 1.2. Until
    /// the prefab exists, the values are applied in the load callback. If the load returns null,
    /// m_RadarMap stays null and the next refresh tries to load again.
    /// </summary>
    void RefreshBaseInfo()
	{
		if (null == m_RadarMap)
		{
			InitRadarMapPrefab(() => {
				m_RadarMap.InitValue(mRoleConfigS[mCurrentSelectIndex].CommanderGrowUpValue * 0.0001f, mRoleConfigS[mCurrentSelectIndex].ForceGrowUpValue * 0.0001f, mRoleConfigS[mCurrentSelectIndex].PoliticalPowerGrowUp * 0.0001f, mRoleConfigS[mCurrentSelectIndex].CharmPowerGrowUp * 0.0001f, mRoleConfigS[mCurrentSelectIndex].IntelligenceGrowUpValue * 0.0001f, m_RadarMapImage);
			});
		}
		else
		{
			m_RadarMap.InitValue(mRoleConfigS[mCurrentSelectIndex].CommanderGrowUpValue * 0.0001f, mRoleConfigS[mCurrentSelectIndex].ForceGrowUpValue * 0.0001f, mRoleConfigS[mCurrentSelectIndex].PoliticalPowerGrowUp * 0.0001f, mRoleConfigS[mCurrentSelectIndex].CharmPowerGrowUp * 0.0001f, mRoleConfigS[mCurrentSelectIndex].IntelligenceGrowUpValue * 0.0001f, m_RadarMapImage);
		}

		mInfoName.text = mRoleConfigS[mCurrentSelectIndex].name;
		mInfoName.color = GameUtils.GetColorByQuality(mRoleConfigS[mCurrentSelectIndex].quality);
		// Attribute values are stored multiplied by 10000 and divided back here for display.
		mForcePower.text = (mRoleConfigS[mCurrentSelectIndex].originalForce / 10000).ToString();
		mCommanderValue.text = (mRoleConfigS[mCurrentSelectIndex].originalCommanderValue / 10000).ToString();
		mPoliticalValue.text = (mRoleConfigS[mCurrentSelectIndex].PoliticalPower / 10000).ToString();
		mCharmValue.text = (mRoleConfigS[mCurrentSelectIndex].CharmPower / 10000).ToString();
		mIntelligence.text = (mRoleConfigS[mCurrentSelectIndex].originalIntelligence / 10000).ToString();
		mMaxSoldierCount.text = (mRoleConfigS[mCurrentSelectIndex].originalMaxSoldierCount / 10000).ToString();

		RefreshSkill();
		RefreshEntangel(mRoleConfigS[mCurrentSelectIndex]);
	}
	/// <summary>
	/// Rebuilds the fetter list from the template item. The "Null" placeholder is hidden first and
	/// shown again only when the hero has no FetterConfig, looked up by role id, or the config has
	/// an empty item array.
	/// </summary>
	void RefreshEntangel(RoleConfig _RoleConfig)
	{
		GameObject tempNullText = mEntangleDescContent.parent.Find("Null").gameObject;
		tempNullText.SetActive(false);
		GameUtils.ClearChildren(mEntangleDescContent);
		FetterConfig tempData = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<FetterConfig>(mRoleConfigS[mCurrentSelectIndex].id);
		if (tempData != null && tempData.fetterItemArray.Length != 0)
		{
			for (int i = 0; i < tempData.fetterItemArray.Length; ++i)
			{
				GameObject itemGo = GameUtils.addChild(mEntangleDecriptionItem, mEntangleDescContent);
				FetterItemConfig tempConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<FetterItemConfig>(tempData.fetterItemArray[i]);
				itemGo.transform.Find("Title").GetComponent<Text>().lineSpacing = 0.9f;
				itemGo.transform.Find("Title").GetComponent<Text>().text = tempConfig.name + ":";
				string desc =GameUtils.SpaceToSBC(tempConfig.ActiveCondition);
				// The description starts on a new line after the title and is indented by two
				// U+3000 ideographic spaces.
				itemGo.GetComponent<Text>().text = "\n\u3000\u3000" + desc;
			}
		}
		else
		{
			tempNullText.SetActive(true);
		}
	}
	/// <summary>
	/// Only the first entry of skills is shown. When no SkillConfig is found, both texts are
	/// blanked so the previous hero's skill does not remain.
	/// </summary>
	void RefreshSkill()
    {
		SkillConfig tempConfig=YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SkillConfig>(mRoleConfigS[mCurrentSelectIndex].skills[0]);
		if (tempConfig!=null)
		{
            mSkillName.text = tempConfig.name;
            // The description is indented by two ideographic spaces. Its placeholders are filled
            // from ParameterArray by GameUtils.GetDescWithParameterArray.
            string temp = string.Format("\u3000\u3000{0}", GameUtils.GetDescWithParameterArray(tempConfig.desc,0,tempConfig.ParameterArray));
            mDescription.text = temp;
        }
		else
		{
            mSkillName.text = "";
            mDescription.text = "";
        }
	}

	/// <summary>
	/// Repaints the card and the info panel after mCurrentSelectIndex changes. The attribute labels
	/// and text set in Initialization stay as they are.
	/// </summary>
	void SwitchRole()
    {
		RefreshHeroCard();
		RefreshBaseInfo();
    }

	#endregion

	/// <summary>
	/// Teardown order: stop the current hero's voice, exit the card, destroy the radar prefab, run
	/// the close callback, then the base teardown, and finally unhook the global voice event.
	/// </summary>
	protected override void OnDestroy()
	{
        GameAudioManager.Inst.StopSound(mRoleConfigS[mCurrentSelectIndex].Voice);
        m_card.OnExit();
		if (null != m_RadarMapPrefab)
		{
			GameObject.Destroy(m_RadarMapPrefab);
		}
        if (m_kCloseFunc != null)
		{
			m_kCloseFunc();
		}
		base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.showVoice, showVoice);
	}


	/// <summary>
	/// Loads the radar prefab and places the instance at (1000, 1000, 0) at unit scale. The
	/// RadarMap component is taken from the object holding the child Camera and added there if
	/// missing. The callback runs only after m_RadarMap is set.
	/// </summary>
	void InitRadarMapPrefab(CallBack callBack)
	{
		YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Common/Model/RadarMapPrefab", delegate (object obj)
		{
			if (obj == null)
			{
				return;
			}
			// If the window was destroyed during the load, the new instance is destroyed instead
			// of being kept, and the callback is skipped.
			if (this == null)
			{
				GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
				return;
			}
			FrameWork.FResourceRefKeeper tempResObj = obj as FrameWork.FResourceRefKeeper;
			tempResObj.transform.position = new Vector3(1000, 1000, 0);
			tempResObj.transform.localScale = Vector3.one;
			m_RadarMapPrefab = tempResObj.gameObject;
			GameObject radarMapGo = tempResObj.transform.GetComponentInChildren<Camera>().gameObject;
			m_RadarMap = radarMapGo.GetComponent<RadarMap>();
			if (null == m_RadarMap)
			{
				m_RadarMap = radarMapGo.AddComponent<RadarMap>();
			}
			if (callBack != null)
			{
				callBack();
			}
		});
	}
}
