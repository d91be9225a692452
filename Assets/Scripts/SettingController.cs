/*
 * Runs a settings window: on initialization it finds its child widgets by hierarchy path, hooks
 * their click handlers and sets each check mark or on/off button from stored preferences and the
 * audio manager. Each handler then writes one preference through PlayerPrefsManager and flips the
 * matching pair of check marks so only one option of a group shows as chosen. Handlers for the
 * troop-image, first-click, and picture-quality options change nothing until the player accepts a
 * confirmation popup, because the change lives inside the popup callback. A push sub-panel holds
 * one toggle per push type, built at initialization and kept in a list that the push on/off
 * handlers later walk.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Audio;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using YoukiaCore;

public class SettingController : GuiTreeController 
{
	private AorButton mBtnClose;
	private AorButton mBtnMusic_on;
	private AorButton mBtnMusic_off;
	private AorButton mBtnSound_on;
	private AorButton mBtnSound_off;
	private AorButton mBtnLogout;
	private AorButton mBtnPush;

	private AorButton mPicNormalBtn;
	private GameObject mPicNormalBtnCheck;
	private AorButton mPicBetterBtn;
	private GameObject mPicBetterBtnCheck;
	private AorButton mTroopImageBtn;
	private GameObject mTroopImageBtnCheck;
	private AorButton mTroopHorseBtn;
	private GameObject mTroopHorseBtnCheck;
	private AorButton mFirstHorseBtn;
	private GameObject mFirstHorseBtnCheck;
	private AorButton mFirstCityBtn;
	private GameObject mFirstCityBtnCheck;
	private AorButton mJapaneseBtn;
	private GameObject mJapaneseBtnCheck;
	private AorButton mChineseBtn;
	private GameObject mChineseBtnCheck;
	private AorButton mEnglishBtn;
	private GameObject mEnglishBtnCheck;

	/// <summary>
	/// Mirrors which picture-quality check mark is shown; the quality handlers read it to skip a
	/// popup when the chosen option is already active.
	/// </summary>
	private bool mIsPicNormal = true;

	//push节点
	private GameObject mPushNode;
	private AorButton mBtnPush_On;
	private AorButton mBtnPush_Off;
	private AorButton mPushCloseBtn;

	private bool mIsInit = true;

	/// <summary>
	/// Filled once per initialization, one entry per listed push type; OnBtnPushOn and OnBtnPushOff
	/// iterate it to lock or unlock every toggle together.
	/// </summary>
	private List<PushSettingToggle> mPushSettingToggles = new List<PushSettingToggle>();

	// Use this for initialization
	protected override void Initialization ()
	{
		// The base setup runs first, before any child lookups or listener wiring.
		base.Initialization ();
		mBtnClose = transform.Find("Btn_Close").GetComponent<AorButton>();
		mBtnMusic_on = transform.Find("Btn_Music_on").GetComponent<AorButton>();
		mBtnMusic_off = transform.Find("Btn_Music_off").GetComponent<AorButton>();
		mBtnSound_on = transform.Find("Btn_Sound_on").GetComponent<AorButton>();
		mBtnSound_off = transform.Find("Btn_Sound_off").GetComponent<AorButton>();
		mBtnLogout = transform.Find ("Btn_Logout").GetComponent<AorButton>();
		mBtnPush = transform.Find("Btn_Push").GetComponent<AorButton>();
		mPicNormalBtn = transform.Find ("PicQualityBtn/Normal").GetComponent<AorButton>();
		mPicNormalBtnCheck = mPicNormalBtn.transform.Find ("Check").gameObject;
		mPicBetterBtn = transform.Find ("PicQualityBtn/Better").GetComponent<AorButton>();
		mPicBetterBtnCheck = mPicBetterBtn.transform.Find ("Check").gameObject;
		mTroopImageBtn = transform.Find ("troopBtn/Normal").GetComponent<AorButton>();
		mTroopImageBtnCheck = mTroopImageBtn.transform.Find ("Check").gameObject;
		mTroopHorseBtn = transform.Find ("troopBtn/Better").GetComponent<AorButton>();
		mTroopHorseBtnCheck = mTroopHorseBtn.transform.Find ("Check").gameObject;
		mFirstHorseBtn = transform.Find ("firstBtn/Normal").GetComponent<AorButton>();
		mFirstHorseBtnCheck = mFirstHorseBtn.transform.Find ("Check").gameObject;
		mFirstCityBtn = transform.Find ("firstBtn/Better").GetComponent<AorButton>();
		mFirstCityBtnCheck = mFirstCityBtn.transform.Find ("Check").gameObject;
		mPushNode = transform.Find("PushSetting").gameObject;
		mBtnPush_On = mPushNode.transform.Find("Push_on").GetComponent<AorButton>();
		mBtnPush_Off = mPushNode.transform.Find("Push_off").GetComponent<AorButton>();
		mPushCloseBtn = mPushNode.transform.Find("Btn_Close").GetComponent<AorButton>();
		// The Japanese option lives under the "Better" slot of the sound group and Chinese under
		// "Normal", so the paths do not follow the language order.
		mJapaneseBtn = transform.Find ("SoundBtn/Better").GetComponent<AorButton>();
		mJapaneseBtnCheck = mJapaneseBtn.transform.Find ("Check").gameObject;
		mChineseBtn = transform.Find ("SoundBtn/Normal").GetComponent<AorButton> ();
		mChineseBtnCheck = mChineseBtn.transform.Find ("Check").gameObject;
		mEnglishBtn = transform.Find ("SoundBtn/English").GetComponent<AorButton>();
		mEnglishBtnCheck = mEnglishBtn.transform.Find ("Check").gameObject;
		mJapaneseBtn.onClick.AddListener (OnJapaneseBtn);
		mChineseBtn.onClick.AddListener (OnChineseBtn);
		mEnglishBtn.onClick.AddListener (OnEnglishBtn);
		mJapaneseBtnCheck.SetActive (PlayerPrefsManager.Instance.GetLanguage() == ELanguage.Japanese);
		mChineseBtnCheck.SetActive (PlayerPrefsManager.Instance.GetLanguage() == ELanguage.Chinese);
		mEnglishBtnCheck.SetActive (PlayerPrefsManager.Instance.GetLanguage() == ELanguage.English);
		mBtnClose.onClick.AddListener(BtnClose);
		mBtnMusic_on.onClick.AddListener(OnClickMusicOn);
		mBtnMusic_off.onClick.AddListener(OnClickMusicOff);
		mBtnSound_on.onClick.AddListener(OnClickSoundOn);
		mBtnSound_off.onClick.AddListener(OnClickSoundOff);
		mBtnLogout.onClick.AddListener(OnClickLogoutBtn);
		mBtnPush.onClick.AddListener(OnClickPushBtn);
		mPicNormalBtn.onClick.AddListener (OnPicNormalBtn);
		mPicBetterBtn.onClick.AddListener (OnPicBetterBtn);
		mBtnPush_On.onClick.AddListener (OnBtnPushOn);
		mBtnPush_Off.onClick.AddListener (OnBtnPushOff);
		mPushCloseBtn.onClick.AddListener (OnPushCloseBtn);
		mTroopImageBtn.onClick.AddListener (OnTroopImageBtn);
		mTroopHorseBtn.onClick.AddListener (OnTroopHorseBtn);
		mFirstCityBtn.onClick.AddListener(OnFirstCityBtn);
		mFirstHorseBtn.onClick.AddListener(OnFirstHorseBtn);
		PicQuality quality = PlayerPrefsManager.Instance.GetPicQuality();
		if(quality == PicQuality.Normal){
			mPicNormalBtnCheck.SetActive(true);
			mPicBetterBtnCheck.SetActive(false);
			mIsPicNormal = true;
		}
		else{
			mPicNormalBtnCheck.SetActive(false);
			mPicBetterBtnCheck.SetActive(true);
			mIsPicNormal = false;
		}
		// Any stored value other than Image selects the horse check mark, so exactly one of the
		// two is shown.
		mTroopImageBtnCheck.SetActive(PlayerPrefsManager.Instance.GetTroopsHide() == ETroopsHide.Image);
		mTroopHorseBtnCheck.SetActive(PlayerPrefsManager.Instance.GetTroopsHide() != ETroopsHide.Image);
		// Likewise any first-click value other than City marks the horse option.
		mFirstHorseBtnCheck.SetActive(PlayerPrefsManager.Instance.GetFirstClick() != EFirstHorseClick.City);
		mFirstCityBtnCheck.SetActive(PlayerPrefsManager.Instance.GetFirstClick() == EFirstHorseClick.City);
		mIsInit = false;
		AudioManager audioInfo = YKApplication.Instance.GetManager<AudioManager>();
		// The "on" button is the one that turns music on, so it is visible only while muted:
		// MusicVolume 0 shows "on" and hides "off", and any positive volume does the reverse.
		mBtnMusic_on.gameObject.SetActive(audioInfo.MusicVolume <= 0);
		mBtnMusic_off.gameObject.SetActive(audioInfo.MusicVolume > 0);
		mBtnSound_on.gameObject.SetActive(audioInfo.AudioVolume <= 0);
		mBtnSound_off.gameObject.SetActive(audioInfo.AudioVolume > 0);
		GameObject tempTmeplate = transform.Find ("PushSetting/ScrollList/ItemPref").gameObject;
		Transform tempPanelTrans = transform.Find ("PushSetting/ScrollList/Panel");
		// Clearing first keeps the list from holding toggles of an earlier initialization.
		mPushSettingToggles.Clear ();
		bool isClosePush = true;
		System.Array allValues = System.Enum.GetValues (typeof(PushType));
		for (int i = 0; i < allValues.Length; i++) 
		{
			PushType type = (PushType)allValues.GetValue(i);
			// PUSH_ALL_MAX is skipped, so it gets no row; every other enum value gets one cloned
			// item.
			if(type != PushType.PUSH_ALL_MAX)
			{
				GameObject item = GameUtils.addChild (tempTmeplate, tempPanelTrans, true);
				//Text
				Text tempText = item.transform.Find ("nameTxt").GetComponent<Text>();
				// The label key is built from the enum's numeric value, e.g. a push type equal to
				// 3 reads "Setting_push_3".
				tempText.text = Lang.get ("Setting_push_" + (uint)type);
				//Toggle
				Toggle tempToggle = item.transform.Find ("Toggle").GetComponent<Toggle>();
				bool isOn = LocalPushModel.Inst.IsPushEnabled (type);
				tempToggle.isOn = isOn;
				// The lambda captures type, which is declared inside the loop body, so each toggle
				// writes back to its own push type rather than the last one.
				tempToggle.onValueChanged.AddListener ((bool state) => {
					LocalPushModel.Inst.SetPushEnabled (type, state);
				});
				mPushSettingToggles.Add (new PushSettingToggle (type, tempToggle));
				// isClosePush stays true only if no listed push type is enabled; a single enabled
				// type flips it to false, and with no listed types it stays true.
				if(isClosePush && isOn)
				{
					isClosePush = false;
				}
			}
		}
		mBtnPush_On.gameObject.SetActive (isClosePush);
		mBtnPush_Off.gameObject.SetActive (!isClosePush);
		// When all pushes are off, every toggle is locked and its background greyed, matching the
		// state OnBtnPushOff leaves behind.
		if(isClosePush)
		{
			for (int i = 0; i < mPushSettingToggles.Count; i++) 
			{
				mPushSettingToggles[i].ThisToggle.interactable = false;
				mPushSettingToggles[i].ThisToggle.transform.Find("Background").GetComponent<AorImage>().SetGray(true);
			}
		}
	}

	private void OnClickMusicOn()
	{
		// The volume and stored value are written only if music is not already 1; the buttons are
		// swapped either way.
		if(PlayerPrefsManager.Instance.GetMusic() != 1) {
			YKApplication.Instance.GetManager<AudioManager>().MusicVolume = 1;
			PlayerPrefsManager.Instance.SetMusic (1);
		}
		mBtnMusic_on.gameObject.SetActive(false);
		mBtnMusic_off.gameObject.SetActive(true);
	}

	private void OnClickMusicOff()
	{
		PlayerPrefsManager.Instance.SetMusic (0);
		YKApplication.Instance.GetManager<AudioManager>().MusicVolume = 0;
		mBtnMusic_on.gameObject.SetActive(true);
		mBtnMusic_off.gameObject.SetActive(false);
	}

	private void OnClickSoundOn()
	{
		YKApplication.Instance.GetManager<AudioManager>().AudioVolume = 1;
		PlayerPrefsManager.Instance.SetSound (1);
		mBtnSound_on.gameObject.SetActive(false);
		mBtnSound_off.gameObject.SetActive(true);
	}

	private void OnClickSoundOff()
	{
		YKApplication.Instance.GetManager<AudioManager>().AudioVolume = 0;
		PlayerPrefsManager.Instance.SetSound (0);
		// Besides muting future sounds, sounds already playing are stopped.
		YKApplication.Instance.GetManager<AudioManager>().StopAllSound();
		mBtnSound_on.gameObject.SetActive(true);
		mBtnSound_off.gameObject.SetActive(false);
	}

	private void OnClickLogoutBtn()
	{
		// The red-packet tip can only delay logout when that activity is open and the player holds
		// at least one red-packet item; otherwise logout happens at once.
		bool isOpenPackActicity = ActivityModel.Inst.IsActivityOpen("active_spring_red_packet", "");
		if(isOpenPackActicity && ActivityModel.Inst.myRedPackItems.Count > 0)
		{
			RedPackActivityData redPackData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
			if(redPackData != null && redPackData.isTips)
			{
				int leftTime = redPackData.tipsTime;
				//剩余时间   换算时间
				int showTipHour = leftTime / (60 * 60);
				if(showTipHour < 6 && showTipHour >= 1)
					showTipHour = 6;
				else if(showTipHour < 1)
					showTipHour = 1;
				else showTipHour = 24;
				
				// Here logout waits for the player to accept the tip; the cancel label is empty
				// and no cancel action is passed.
				PopViewManager.Instance.ShowConfirmView (Lang.get ("RedPack_Time_Tip", showTipHour), Lang.get ("Common_Sure"), "", (object[] _Get) => {
					// The static flag on AorButton is raised for the duration of ReleaseGame and
					// lowered right after, in every logout branch.
					AorButton.IsDisableAllBtn = true;
					YKApplication.Instance.ReleaseGame();
					AorButton.IsDisableAllBtn = false;
				});
			}
			else
			{
				AorButton.IsDisableAllBtn = true;
				YKApplication.Instance.ReleaseGame();
				AorButton.IsDisableAllBtn = false;
			}
		}
		else
		{
			AorButton.IsDisableAllBtn = true;
			YKApplication.Instance.ReleaseGame();
			AorButton.IsDisableAllBtn = false;
		}
	}

	private void OnClickPushBtn()
	{
		if(!mPushNode.activeSelf)
			mPushNode.SetActive(true);
	}

	private void OnTroopImageBtn()
	{
		// Clicking the option already chosen does nothing, so no popup appears.
		if(mTroopImageBtnCheck.activeInHierarchy)
			return;
		PopViewManager.Instance.ShowConfirmView (Lang.get ("SettingViewTips_3"), Lang.get ("Common_Sure"), "", (object[] _Get) => {
			PlayerPrefsManager.Instance.SetTroopsHide(ETroopsHide.Image);
			mTroopImageBtnCheck.SetActive(true);
			mTroopHorseBtnCheck.SetActive(false);
		});
	}

	private void OnTroopHorseBtn()
	{
		if(mTroopHorseBtnCheck.activeInHierarchy)
			return;
		// Unlike the image option, switching to horse applies at once with no confirmation.
		PlayerPrefsManager.Instance.SetTroopsHide(ETroopsHide.Horse);
		mTroopImageBtnCheck.SetActive(false);
		mTroopHorseBtnCheck.SetActive(true);
	}

	private void OnFirstHorseBtn()
	{
		if(mFirstHorseBtnCheck.activeInHierarchy)
			return;
		PopViewManager.Instance.ShowConfirmView (Lang.get ("SettingViewTips_1"), Lang.get ("Common_Sure"), "", (object[] _Get) => {
			PlayerPrefsManager.Instance.SetFirstClick(EFirstHorseClick.Horse);
			mFirstHorseBtnCheck.SetActive(true);
			mFirstCityBtnCheck.SetActive(false);
		});
	}

	private void OnFirstCityBtn()
	{
		if(mFirstCityBtnCheck.activeInHierarchy)
			return;
		PopViewManager.Instance.ShowConfirmView (Lang.get ("SettingViewTips_2"), Lang.get ("Common_Sure"), "", (object[] _Get) => {
			PlayerPrefsManager.Instance.SetFirstClick(EFirstHorseClick.City);
			mFirstHorseBtnCheck.SetActive(false);
			mFirstCityBtnCheck.SetActive(true);
		});
	}

	private void OnPicNormalBtn()
	{
		// Uses the mirrored flag rather than the check mark, so a repeat click on the current
		// quality is ignored.
		if(mIsPicNormal)
			return;
		PopViewManager.Instance.ShowConfirmView (Lang.get ("Setting_tip1"), Lang.get ("Common_Sure"), "", (object[] _Get) => {
			PlayerPrefsManager.Instance.SetPicQuality(PicQuality.Normal);
			mPicNormalBtnCheck.SetActive(true);
			mPicBetterBtnCheck.SetActive(false);
			mIsPicNormal = true;
		});

	}

	private void OnPicBetterBtn()
	{
		if(!mIsPicNormal)
			return;
		// Both quality directions show the same tip text; the preference is only saved after the
		// popup is accepted.
		PopViewManager.Instance.ShowConfirmView (Lang.get ("Setting_tip1"), Lang.get ("Common_Sure"), "", (object[] _Get) => {
			PlayerPrefsManager.Instance.SetPicQuality(PicQuality.Better);
			mPicNormalBtnCheck.SetActive(false);
			mPicBetterBtnCheck.SetActive(true);
			mIsPicNormal = false;
		});
	}
	
	private void OnJapaneseBtn()
	{
		// Language handlers have no confirmation and no early return, so clicking the current
		// language rewrites the same value.
		PlayerPrefsManager.Instance.SetLanguage (ELanguage.Japanese);
		mChineseBtnCheck.SetActive (false);
		mEnglishBtnCheck.SetActive (false);
		mJapaneseBtnCheck.SetActive (true);
	}

	private void OnChineseBtn()
	{
		PlayerPrefsManager.Instance.SetLanguage (ELanguage.Chinese);
		mChineseBtnCheck.SetActive (true);
		mEnglishBtnCheck.SetActive (false);
		mJapaneseBtnCheck.SetActive (false);
	}

	private void OnEnglishBtn()
	{
		PlayerPrefsManager.Instance.SetLanguage (ELanguage.English);
		mChineseBtnCheck.SetActive (false);
		mEnglishBtnCheck.SetActive (true);
		mJapaneseBtnCheck.SetActive (false);
	}

	/// <summary>
	/// Only unlocks and un-greys the toggles; none is switched on, so each push type stays disabled
	/// until the player turns it on.
	/// </summary>
	private void OnBtnPushOn()
	{
		for (int i = 0; i < mPushSettingToggles.Count; i++) 
		{
			mPushSettingToggles[i].ThisToggle.interactable = true;
			mPushSettingToggles [i].ThisToggle.transform.Find ("Background").GetComponent<AorImage> ().SetGray (false);
		}
		mBtnPush_On.gameObject.SetActive (false);
		mBtnPush_Off.gameObject.SetActive (true);
	}

	private void OnBtnPushOff()
	{
		for (int i = 0; i < mPushSettingToggles.Count; i++) 
		{
			// Setting isOn to false fires the toggle's onValueChanged listener when the value
			// changes, which stores that push type as disabled through LocalPushModel before the
			// toggle is locked.
			mPushSettingToggles[i].ThisToggle.isOn = false;
			mPushSettingToggles[i].ThisToggle.interactable = false;
			mPushSettingToggles [i].ThisToggle.transform.Find ("Background").GetComponent<AorImage> ().SetGray (true);
		}
		mBtnPush_On.gameObject.SetActive (true);
		mBtnPush_Off.gameObject.SetActive (false);
	}

	private void OnPushCloseBtn()
	{
		// Only hides the push sub-panel; the settings window itself stays open.
		if(mPushNode.activeSelf)
			mPushNode.SetActive(false);
	}

	private void BtnClose()
	{
		// Closing goes through the window manager by window type instead of deactivating this
		// object directly.
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.SettingView, null);
	}
}
    
/// <summary>
/// Pairs a push type with the toggle created for it in the push settings list.
/// </summary>
public class PushSettingToggle
{
	public PushType ThisPushType;
	public Toggle ThisToggle;
	public PushSettingToggle(PushType _PushType ,Toggle _Toggle)
	{
		ThisPushType = _PushType;
		ThisToggle = _Toggle;
	}
}
