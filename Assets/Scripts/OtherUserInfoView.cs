/*
 * Shows one user's profile in a window, which can be the local player's own profile. The UserData
 * and optional button flags come from the window's start arguments. Initialization binds child
 * widgets by path and calls UpdateView, which fills the texts and images and then calls
 * UpdateBtnState to choose which action buttons are visible. The button handlers send blacklist,
 * union-invite, chat and union-lookup requests. The blacklist callbacks call UpdateBtnState again,
 * so the Shield and CancelShield buttons swap after the server answers.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.IconSystem;
using YoukiaCore;
using YoukiaUnity.L10N;
using YoukiaUnity.Sprites;

public class OtherUserInfoView : GuiTreeController
{
	ItemPref m_kRole;
	Text m_txtName_Other;
	Text m_txtName_Self;
	Text m_txtLv;
	Text m_txtFightValue;
	Text m_txtFightValueTitle;
	AorImage m_imgCountry;
	AorImage m_contryMark;
	Text m_txtOffice;
	Text m_txtUnion;
	Text m_txtVip;
	Transform m_imgUnion;

	AorButton m_btnUnion;
	AorButton m_btnContact;
	AorButton m_btnShield;
	AorButton m_btnCancelShield;
	AorButton m_btnInvite;

	AorButton m_btnClose;

	/// <summary>
	/// Three outline objects, "PropItemBase/1" to "/3" under the role item. Index i is shown only
	/// when the user's Country equals i+1.
	/// </summary>
	GameObject[] m_objOutlines = new GameObject[3];

	private AorWindowBase m_kAorWindow;

	private UserData m_nData;
	private bool m_bShowShieldBtn;
	private bool m_bShowInviteBtn;
	/// <summary>
	/// The contact button shows by default. The shield and invite buttons stay hidden unless their
	/// start arguments set them to true.
	/// </summary>
	private bool m_bShowContactBtn = true;

	protected override void Initialization()
	{
		base.Initialization();
		m_kAorWindow = GetComponent<AorWindowBase>();
		// StartArgs[0] must be a UserData. Arguments 1 to 3 are optional and are read only when
		// the array is long enough. Each one is cast directly to bool, so a non-bool value there
		// throws.
		m_nData = m_kAorWindow.StartArgs[0] as UserData;
		if (m_kAorWindow.StartArgs.Length > 1)
		{
			m_bShowShieldBtn = (bool)m_kAorWindow.StartArgs[1];
		}
		if (m_kAorWindow.StartArgs.Length > 2)
		{
			m_bShowInviteBtn = (bool)m_kAorWindow.StartArgs[2];
		}
		if (m_kAorWindow.StartArgs.Length > 3)
		{
			m_bShowContactBtn = (bool)m_kAorWindow.StartArgs[3];
		}
		m_kRole = GameUtils.GetChild<ItemPref>(this.gameObject, "Info/ItemPref");
		m_txtName_Other = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Name_Other");
		m_txtName_Self = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Name_Self");
		m_txtLv = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Lv");
		m_txtFightValue = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_FightValue");
		m_txtFightValueTitle = GameUtils.GetChild<Text>(m_txtFightValue.gameObject, "Title");
		m_imgCountry = GameUtils.GetChild<AorImage>(this.gameObject, "Info/Img_Country");
		m_contryMark = GameUtils.GetChild<AorImage>(this.gameObject, "Info/ItemPref/PropItemBase/ContryMark");
		// The country mark on the role item is hidden whenever that path exists.
		if (m_contryMark != null)
		{
			m_contryMark.gameObject.SetActive(false);
		}
		m_txtOffice = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Office");
		m_txtVip = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Vip");
		m_txtUnion = GameUtils.GetChild<Text>(this.gameObject, "Info/root/Txt_Union");
		m_imgUnion = GameUtils.GetChild(this.gameObject.transform, "Info/root/Flag");
		for (int i = 0; i < 3; i++)
		{
			m_objOutlines[i] = GameUtils.GetChild(m_kRole.gameObject, "PropItemBase/" + (i + 1));
		}

		m_btnUnion = GameUtils.GetChild<AorButton>(this.gameObject, "Info/root/Btn_Union");
		m_btnUnion.onClick.AddListener(OnBtnUnionClick);

		m_btnClose = GameUtils.GetChild<AorButton>(this.gameObject, "Info/btn_close");
		m_btnClose.onClick.AddListener(CloseView);

		m_btnInvite = GameUtils.GetChild<AorButton>(this.gameObject, "Info/root/Btn_Invite");
		m_btnInvite.onClick.AddListener(OnBtnInviteClick);


		m_btnCancelShield = GameUtils.GetChild<AorButton>(this.gameObject, "Info/Op/Btn_CancelShield");
		m_btnCancelShield.onClick.AddListener(OnBtnCancelShieldClick);

		m_btnShield = GameUtils.GetChild<AorButton>(this.gameObject, "Info/Op/Btn_Shield");
		m_btnShield.onClick.AddListener(OnBtnShieldClick);

		m_btnContact = GameUtils.GetChild<AorButton>(this.gameObject, "Info/Op/Btn_Contact");
		m_btnContact.onClick.AddListener(OnBtnContactClick);

		// Runs only after every widget above is bound, because UpdateView and UpdateBtnState
		// dereference them.
		UpdateView();


        if (CrossBattleModel.Inst.IsInServer)
        {
            m_btnContact.gameObject.SetActive(false);
        }
    }

	private void UpdateView()
	{
		// The portrait is set only when a config exists for Style. Otherwise the item is left as
		// it was.
		UserIconConfig cfg = UserIconModel.Instance.GetConfig(m_nData.Style);
		if (cfg != null)
		{
			m_kRole.SetData(cfg, false, false);
		}

		// Example: Country 2 turns on outline index 1 ("PropItemBase/2") and turns off the other
		// two.
		for (int i = 0; i < 3; i++)
		{

			if (m_objOutlines[i] != null)
			{
				m_objOutlines[i].SetActive((int)m_nData.Country == (i + 1));
			}
		}

		// On the local player's own profile, the Self name text replaces the Other one.
		if (m_nData.Uid == PlayerModel.Inst.Uid)
		{
			m_txtName_Other.gameObject.SetActive(false);
			m_txtName_Self.gameObject.SetActive(true);
			m_txtName_Self.text = m_nData.Name;
		}
		else
		{
			m_txtName_Other.gameObject.SetActive(true);
			m_txtName_Other.text = m_nData.Name;
			m_txtName_Self.gameObject.SetActive(false);
		}

		// A user with a union gets the union name colored by country, plus its flag. A user
		// without one gets a grey localized placeholder. UpdateBtnState, called below, decides the
		// union button's final visibility.
		if (!string.IsNullOrEmpty(m_nData.UnionName))
		{
			m_txtUnion.text = ColorTools.HandlerTextAddColor(GameUtils.GetColor32ByCountry(m_nData.Country), m_nData.UnionName);
			m_imgUnion.gameObject.SetActive(true);
			m_btnUnion.gameObject.SetActive(true);
			SociatyData.SetFlag(m_imgUnion, m_nData.UnionFlag);
		}
		else
		{
			m_txtUnion.text = ColorTools.HandlerTextAddColor(new Color32(200, 200, 200, 255), Lang.get("SociatyTip_NoSociaty"));
			m_imgUnion.gameObject.SetActive(false);
			m_btnUnion.gameObject.SetActive(false);
		}

		m_txtLv.text = Lang.get("Common_Level", m_nData.Lv);
		m_txtFightValueTitle.text = Lang.get("BattleReportView_4");
		m_txtFightValue.text = m_nData.FightValue.ToString();
		m_imgCountry.LoadImage("Ui/Common_New/Common_New_RGB",GameUtils.GetCountryFlagSpriteName(m_nData.Country),null);
		m_txtOffice.text = m_nData.OfficialName;
		// Example: Vip 5 displays as "VIP5".
		m_txtVip.text = string.Format("VIP{0}", m_nData.Vip);

		UpdateBtnState();
	}

	/// <summary>
	/// On the player's own profile, the shield, contact and invite buttons are hidden. For another
	/// user, contact follows its flag but is forced off on a cross-battle server. Shield or
	/// CancelShield is picked by blacklist membership, and only when the shield flag is set. Invite
	/// needs four things: its flag, the same country, a union for the local player, and no union
	/// for the target.
	/// </summary>
	private void UpdateBtnState()
	{
		if (m_nData.Uid == PlayerModel.Inst.Uid)
		{
			m_btnCancelShield.gameObject.SetActive(false);
			m_btnShield.gameObject.SetActive(false);
			m_btnUnion.gameObject.SetActive(false);
			m_btnContact.gameObject.SetActive(false);
			m_btnInvite.gameObject.SetActive(false);
		}
		else
		{
            m_btnContact.gameObject.SetActive(m_bShowContactBtn);

            if (CrossBattleModel.Inst.IsInServer)
            {
                m_btnContact.gameObject.SetActive(false);
            }

			if (m_bShowShieldBtn)
			{
				if (ChatModel.Instance.CheckIsInBlackList(m_nData.Uid))
				{
					m_btnCancelShield.gameObject.SetActive(true);
					m_btnShield.gameObject.SetActive(false);
				}
				else
				{
					m_btnCancelShield.gameObject.SetActive(false);
					m_btnShield.gameObject.SetActive(true);
				}
			}
			else
			{
				m_btnCancelShield.gameObject.SetActive(false);
				m_btnShield.gameObject.SetActive(false);
			}
			
			if (m_bShowInviteBtn && m_nData.Country == PlayerModel.Inst.Country && SociatySystemModel.Inst.HasSociaty() && !m_nData.HasUnion())
			{
				m_btnInvite.gameObject.SetActive(true);
			}
			else 
			{
				m_btnInvite.gameObject.SetActive(false);
			}
		}
		// This runs for the own profile too, and it overrides every earlier change to the union
		// button. Visibility depends only on whether the shown user has a union.
		if (m_nData.HasUnion())
		{
			m_btnUnion.gameObject.SetActive(true);
		}
		else
		{
			m_btnUnion.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 屏蔽
	/// </summary>
	void OnBtnShieldClick()
	{
		if (m_nData.Uid == PlayerModel.Inst.Uid)
			return;
		// After the server confirms, a toast appears and the buttons refresh, so Shield is
		// replaced by CancelShield.
		ChatModel.Instance.SendBlackListAdd(m_nData.Uid, ()=> { PopViewManager.Instance.ShowFloatView(Lang.get("Chat_ShieldSucceed"), 0.5f); UpdateBtnState(); } );
    }

    /// <summary>
    /// 解除屏蔽
    /// </summary>
    void OnBtnCancelShieldClick()
	{
		if (m_nData.Uid == PlayerModel.Inst.Uid)
			return;
		ChatModel.Instance.SendBlackListRemove(m_nData.Uid, () => { PopViewManager.Instance.ShowFloatView(Lang.get("Chat_BlackListRemoveSucceed"), 0.5f); UpdateBtnState(); });
	}


	private void OnBtnInviteClick()
	{
        // The invite stops here with no message when IsCanSociaty() returns true.
        if (CrossBattleModel.Inst.IsCanSociaty())
        {
            return;
        }

		// A full union sends no request. Example: 30 members with a maximum of 30 shows the tip
		// and returns.
		if(SociatySystemModel.Inst.MySociatyData.memberCount >= SociatySystemModel.Inst.MySociatyData.MaxMemberCount)
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_14"), 0.5f);
			return;
		}
		// On success, the target is removed from the recommended-invitation list if present. The
		// toast shows either way.
		GameNetBase.getNet<SociatySystemNet>().Invite(m_nData.Uid, (ErlArray erlArray) => {

			SociatyMemberData r = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find((SociatyMemberData v) => {
				return v.Uid == m_nData.Uid;
			});
			if (r != null) SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(r);
			PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInvite_Tip1"), 0.5f);
		});
	}


	private void OnBtnContactClick()
	{
		if (m_nData.Uid == PlayerModel.Inst.Uid)
		{
			return;
		}
		// Selects the user for chat, closes this view, and then broadcasts close events for the
		// minimap and national windows.
		ChatModel.Instance.SelectUserToChat(m_nData);
		this.CloseView();

		Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MiniMapWindowClose);
		Main.Inst.GlobalEvent.DispatchEvent(eNameUI.NationalWindowClose);
	}

	private void OnBtnUnionClick()
	{
		// Looks up the union by UnionUid as a string and parses the reply into a new SociatyData.
		// It opens the union info window with that data and closes this view only once the
		// response arrives.
		GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(m_nData.UnionUid.ToString(),(ErlArray erlArray) => {
			SociatyData data = new SociatyData();
			data.ParseOtherData(erlArray);
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmyGroupInfoWindow, data);
			CloseView();
		});
    }

    private void CloseView()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.OtherUserInfoView);
	}
}
