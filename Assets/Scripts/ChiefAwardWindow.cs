/*
 Description: 酒馆抽卡珍稀英雄、装备或物品 
 */

using System;
using UnityEngine;
using UnityEngine.UI;
using Newbie;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using DG.Tweening;


/// <summary>
/// Window that shows one rare reward card. Its start arguments are read from ShowWindowManager
/// under the ChiefAwardWindow type, and destroying it raises a global close event.
/// </summary>
public class ChiefAwardWindow : GuiTreeController
{
	GameObject m_card;
	AorButton m_sureBtn, m_ShareTieBaBtn, m_ShareWeiXinBtn, m_BtnShareFacebook;
	// Share
	Transform m_ShareRoot;
	RectTransform m_rectOnceTitle;
	/// <summary>
	/// The share panel is made fully transparent here, before Initialization runs, so it cannot
	/// flash at full opacity while the window is being set up.
	/// </summary>
	public override void OnAwake ()
	{
		base.OnAwake ();
		m_ShareRoot = this.transform.Find ("ShareRoot");
		CanvasGroup cg = m_ShareRoot.GetComponent<CanvasGroup> ();
		cg.alpha = 0;
	}

	protected override void Initialization ()
	{
		base.Initialization ();
		
		m_card = this.transform.Find ("CardRoot/Card").gameObject;
		m_sureBtn = this.transform.Find ("Btn_Sure").GetComponent<AorButton> ();
		m_ShareTieBaBtn = m_ShareRoot.Find ("root/Btn_ShareTieBa").GetComponent<AorButton> ();
		m_ShareWeiXinBtn = m_ShareRoot.Find ("root/Btn_ShareWeiXin").GetComponent<AorButton> ();
		m_BtnShareFacebook = m_ShareRoot.Find ("root/Btn_Facebook").GetComponent<AorButton> ();

		m_rectOnceTitle = GameUtils.GetChild (gameObject, "Title").GetComponent<RectTransform>();

		m_ShareRoot.gameObject.SetActive (false);

		// The first start argument is cast with "as", so anything that is not RoleData leaves the
		// card unfilled and skips share setup. The array still needs at least one element, or the
		// index throws.
		object[] _obj = ShowWindowManager.Instance.GetStartArgs (Def.eWindowType.ChiefAwardWindow);

		SpecCardItem scItem = new SpecCardItem (m_card, this);
		RoleData kRole = _obj [0] as RoleData;
		if (kRole != null) {
			scItem.UpdateData(kRole.baseConfig);

			// Share buttons are configured only above quality 3, so qualities 4 and 5 qualify.
			// Lower qualities leave the buttons as the prefab has them.
			if (kRole.Quality > 3) {
				// The platform string is checked only in SDK builds. In any other build, or when
				// the string is empty, the share panel is deactivated.
				if (Main.Inst.IsSDK && !string.IsNullOrEmpty (SDKHandler.inst.AppInfo.platform)) {
					// Enum.Parse maps the platform string to a Def.PlatFormType member by name or
					// numeric text. IsDefined then filters out numeric text that matches no
					// member, which logs an error and hides the panel.
					object platformID = Enum.Parse (typeof(Def.PlatFormType), SDKHandler.inst.AppInfo.platform);
					if (Enum.IsDefined (typeof(Def.PlatFormType), platformID)) {
						Def.PlatFormType platform = (Def.PlatFormType)platformID;
						// The member's description picks at most one button. All three are hidden
						// first, so an unmatched description leaves none visible.
						string descript = EnumHandler.GetDescription (platform);
						if (!string.IsNullOrEmpty (descript)) {
							// 隐藏分享按钮
							m_ShareTieBaBtn.gameObject.SetActive(false);
							m_ShareWeiXinBtn.gameObject.SetActive(false);
							m_BtnShareFacebook.gameObject.SetActive(false);

							if(descript == "WeiXin"){
								m_ShareWeiXinBtn.gameObject.SetActive(true);
							}else if(descript == "TieBa"){
								m_ShareTieBaBtn.gameObject.SetActive(true);
							}else if(descript == "Facebook"){
								m_BtnShareFacebook.gameObject.SetActive(true);
							}

							// These four regional platforms never keep m_BtnShareFacebook, even
							// when their description selected it.
							if(platform == Def.PlatFormType.Taiwan_IOS || platform == Def.PlatFormType.Taiwan_Android || platform == Def.PlatFormType.GangAo_IOS || platform == Def.PlatFormType.GangAo_Android){
								m_BtnShareFacebook.gameObject.SetActive (false);
							}

							// Each share button only forwards its click to ShareManager. The
							// listeners are added during Initialization without removing earlier
							// ones.
							m_ShareTieBaBtn.onClick.AddListener(()=>{  
								ShareManager.Instance.ShareTieBa();
							});
							m_ShareWeiXinBtn.onClick.AddListener(()=>{  
								ShareManager.Instance.ShareWeiXin ();
							});
							m_BtnShareFacebook.onClick.AddListener(()=>{  
								ShareManager.Instance.ShareFacebook ();
							});
						} else {
							m_ShareRoot.gameObject.SetActive (false);
						}
					} else {
						Log.Error ("平台ID有误，未被定义 error id：" + SDKHandler.inst.AppInfo.platform);
						m_ShareRoot.gameObject.SetActive (false);
					}
				} else {
					m_ShareRoot.gameObject.SetActive (false);
				}
			}
		}

		// The title starts at zero scale and grows to 2 over 0.8 seconds. OutBack easing makes it
		// overshoot past 2 before it settles.
		m_rectOnceTitle.localScale = Vector3.zero;
		m_rectOnceTitle.gameObject.SetActive(true);
		m_rectOnceTitle.DOScale(new Vector3(2,2,2),0.8f).SetEase(Ease.OutBack).OnComplete (
			()=>{
				m_rectOnceTitle.localScale = new Vector3(2,2,0);
			}
		);

		GameUtils.DoTweenAlpha (m_ShareRoot.gameObject, 0, 1, 0.7f, 0.7f, DG.Tweening.Ease.Linear);

		m_sureBtn.onClick.AddListener (new UnityEngine.Events.UnityAction (OnSureBtn));

		FetterModel.Instance.ShowEffect();

		// Hide Share Root
		m_ShareRoot.gameObject.SetActive(false);
	}

	void OnSureBtn ()
	{
		ShowWindowManager.Instance.CloseUI (Def.eWindowType.ChiefAwardWindow);
	}

	/// <summary>
	/// The close event is dispatched after base cleanup. Listeners therefore hear about it however
	/// the window was closed, not only through OnSureBtn.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		Main.Inst.GlobalEvent.DispatchEvent ((System.Enum)eNameUI.ChiefAwardWindow_Close);
	}
	/// <summary>
	/// Binds a card prefab to one reward. The three config fields act as a tagged union: each typed
	/// UpdateData sets one of them and nulls the other two. m_nQuality selects the frame and the
	/// looping effect.
	/// </summary>
	class SpecCardItem
	{
		GameObject m_objItem;
		ChiefAwardWindow m_kParent;
		public GameObject m_objEffectRoot;
		AorRawImage m_imgIcon;
		/// <summary>
		/// Index i holds the children "Inner/{i+1}" and "Outline/{i+1}", so quality q maps to index
		/// q-1.
		/// </summary>
		GameObject[] m_objInners = new GameObject[5];
		GameObject[] m_objOutlines = new GameObject[5];
		GameObject m_objOutlines_Orange_Plus;
		AorImage m_imgArmy;
		Text m_txtName;

		// data
		RoleConfig m_nRole;
		EquipConfig m_nEquip;
		ItemConfig m_nItem;

		AorButton m_btnInfo;

		bool m_bShowEffect;
		int m_nQuality;

		ParticleHideController m_kParticleHide;
		UIParticleScale m_kParticleScale;
		public RectTransform m_rectItem;

		public SpecCardItem (GameObject obj,ChiefAwardWindow parent)
		{
			m_objItem = obj;
			m_kParent = parent;
			m_rectItem = m_objItem.GetComponent<RectTransform> ();
			m_objEffectRoot = GameUtils.GetChild (m_objItem, "EffectRoot");
			m_imgIcon = GameUtils.GetChild<AorRawImage> (m_objItem, "Icon");
			for (int i = 0; i < 5; i++) {
				m_objInners [i] = GameUtils.GetChild (m_objItem, string.Format ("Inner/{0}", i + 1));
				m_objOutlines [i] = GameUtils.GetChild (m_objItem, string.Format ("Outline/{0}", i + 1));
			}
			// This outline replaces Outline/4 only for quality-4 roles with aptitude 120.
			m_objOutlines_Orange_Plus = GameUtils.GetChild (m_objItem, "Outline/4_plus", false);

			m_imgArmy = GameUtils.GetChild<AorImage> (m_objItem, "Info/Img_Army");
			m_txtName = GameUtils.GetChild<Text> (m_objItem, "Info/Txt_Name");

			m_btnInfo = GameUtils.GetChild< AorButton> (m_objItem, "Btn_Info");
		}

		/// <summary>
		/// Picks the typed overload by runtime type, then starts the effect. An unrecognised type
		/// changes nothing, but ShowEffect still runs with the previous quality.
		/// </summary>
		public void UpdateData (object data)
		{
			if (data is RoleConfig) {
				UpdateData (data as RoleConfig);
			} else if (data is EquipConfig) {
				UpdateData (data as EquipConfig);
			} else if (data is ItemConfig) {
				UpdateData (data as ItemConfig);
			}
			ShowEffect ();
		}

		void UpdateData (RoleConfig role)
		{
			m_nRole = role;
			m_nItem = null;
			m_nEquip = null;
			m_nQuality = m_nRole.quality;

			m_imgIcon.LoadImage (role.icon + "_Large");
			m_imgArmy.gameObject.SetActive (true);
			m_imgArmy.LoadImage ("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType (role.commanderType));
			m_txtName.text = role.name;
			m_txtName.color = GameUtils.GetColorByQuality (role.quality);

			// Exactly one inner and outline pair stays active. For example, quality 3 leaves only
			// index 2 ("Inner/3", "Outline/3") on. A quality outside 1 to 5 turns them all off.
			for (int i = 0; i < m_objOutlines.Length; i++) {
				m_objInners [i].SetActive (i == role.quality - 1);
				m_objOutlines [i].SetActive (i == role.quality - 1);
			}
			// The inner frame stays on; only the outline is swapped for the 4_plus variant.
			if (role.quality == 4 && role.aptitude == 120) {
				m_objOutlines [role.quality - 1].SetActive (false);
				m_objOutlines_Orange_Plus.SetActive (true);
			}

			m_btnInfo.gameObject.SetActive (false);
			GameUtils.JustAddOneButtonEvent (m_btnInfo, OnBtnInfoClick);
		}

		void UpdateData (EquipConfig equip)
		{
			m_nEquip = equip;
			m_nItem = null;
			m_nRole = null;
			m_nQuality = equip.quality;

			m_imgIcon.LoadImage (m_nEquip.icon);
			m_imgArmy.gameObject.SetActive (false);
			m_txtName.text = m_nEquip.name;
			m_txtName.color = GameUtils.GetColorByQuality (m_nQuality);

			for (int i = 0; i < m_objOutlines.Length; i++) {
				m_objInners [i].SetActive (i == m_nQuality - 1);
				m_objOutlines [i].SetActive (i == m_nQuality - 1);
			}

			m_btnInfo.gameObject.SetActive (false);
			GameUtils.JustAddOneButtonEvent (m_btnInfo, OnBtnInfoClick);
		}

		void UpdateData (ItemConfig item)
		{
			m_nItem = item;
			m_nRole = null;
			m_nEquip = null;
			m_nQuality = item.quality;

			m_imgIcon.LoadImage (m_nItem.icon);
			m_imgArmy.gameObject.SetActive (false);
			m_txtName.text = item.name;
			m_txtName.color = GameUtils.GetColorByQuality (m_nQuality);

			for (int i = 0; i < m_objOutlines.Length; i++) {
				m_objInners [i].SetActive (i == m_nQuality - 1);
				m_objOutlines [i].SetActive (i == m_nQuality - 1);
			}

			m_btnInfo.gameObject.SetActive (false);
			GameUtils.JustAddOneButtonEvent (m_btnInfo, OnBtnInfoClick);
		}

		/// <summary>
		/// Loads a looping effect only when WineShopModel reports that the quality needs one.
		/// m_bShowEffect is set only after a load succeeds, so a later call does not add a second
		/// effect.
		/// </summary>
		public void ShowEffect ()
		{
			if (WineShopModel.Instance.IfNeedShowFeature (m_nQuality) && !m_bShowEffect) {
				m_objEffectRoot.SetActive (true);
				string path = WineShopModel.Instance.GetLoopEffectPath (m_nQuality);
				if (!string.IsNullOrEmpty (path)) {
					// The load is asynchronous. A null result is ignored. If the parent window is
					// gone by then, the loaded object is destroyed instead of being attached.
					YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager> ().LoadObject (path, (object obj) => {
						if (obj == null) {
							return;
						}
						if (this == null || (this != null && m_kParent == null)) {
							GameObject.Destroy ((obj as FrameWork.FResourceRefKeeper).gameObject);
							return;
						}
						FrameWork.FResourceRefKeeper go = obj as FrameWork.FResourceRefKeeper;

						go.transform.SetParent (m_objEffectRoot.transform);
						// The effect sits at z -300 under EffectRoot. The added Canvas overrides
						// sorting with order -1, so the effect sorts by its own order instead of
						// inheriting its parent's.
						go.transform.localPosition = new Vector3 (0, 0, -300);
						go.transform.localScale = Vector3.one;

						Canvas _canvas=go.gameObject.AddComponent<Canvas>();
						_canvas.overrideSorting=true;
						_canvas.sortingOrder=-1;

						m_bShowEffect = true;

						// Only role cards also get ParticleHideController and UIParticleScale on
						// the effect root. Each is added once and reused on later loads.
						if (m_nRole != null) {
							if (m_kParticleHide == null) {
								m_kParticleHide = m_objEffectRoot.AddComponent<ParticleHideController> ();
							}
							if (m_kParticleScale == null) {
								m_kParticleScale = m_objEffectRoot.AddComponent<UIParticleScale> ();
							}
						}
					});
				}
			}
		}

		/// <summary>
		/// Opens the viewer that matches whichever config is set. The item branch is the fallback
		/// and is positioned at the card's world position.
		/// </summary>
		void OnBtnInfoClick ()
		{
			if (m_nRole != null) {
				CommonModel.Inst.OpenHeroInfoWindow (m_nRole);
			} else if (m_nEquip != null) {
				EquipmentModel.Instance.OpenEquipTipView (m_nEquip);
			} else {
				ItemInfoModel.Inst.OpenPanel (m_nItem, m_objItem.transform.position);
			}
		}

		/// <summary>
		/// Only the root is deactivated. The loaded effect and m_bShowEffect stay, so a later
		/// ShowEffect reactivates the root without loading again.
		/// </summary>
		public void HideEffect ()
		{
			m_objEffectRoot.SetActive (false);
		}

		public void Show ()
		{
			m_objItem.SetActive (true);
		}

		public void Hide ()
		{
			m_objItem.SetActive (false);
		}
	}
}
