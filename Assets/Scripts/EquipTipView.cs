/*
 * Shows a tip for an equipment-like entry. It scans the start arguments for EquipData, EquipConfig
 * or WeaponData and fills EquipInfoPanel from the first kind present, in that priority. One frame
 * later it sizes the info, background and scroll rects from the panel's content height, then makes
 * the group visible. The group stays transparent from OnAwake until that sizing, so the unsized
 * layout is never shown. The close button closes the window through ShowWindowManager.
 */
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI;
using UnityEngine;

public class EquipTipView : GuiTreeController
{
	AorWindowBase m_kWindowBase;
	CanvasGroup m_kCanvasGroup;
	RectTransform m_rectBg;
	RectTransform m_rectInfo;
	RectTransform m_rectSv;
	EquipInfoPanel m_kEquipInfo;
	EquipData m_nData;
	EquipConfig m_nConfig;
	WeaponData m_weaponData;
	/// <summary>
	/// Selects equip height over treasure height in GetEquipInfoHeight. It is true for the
	/// equipment and weapon bag types.
	/// </summary>
	bool m_bEquip = true;

	public override void OnAwake ()
	{
		base.OnAwake();

		m_kWindowBase = gameObject.GetComponent<AorWindowBase>();
		m_kCanvasGroup = GameUtils.GetChild(gameObject, "Info").GetComponent<CanvasGroup>();
		m_kCanvasGroup.alpha = 0;
	}

	protected override void Initialization ()
	{
		base.Initialization();
		m_kCanvasGroup.alpha = 0;
		m_rectBg = GameUtils.GetChild(gameObject, "Info").GetComponent<RectTransform>();
		m_rectInfo = GameUtils.GetChild(gameObject, "Info/CurEquip").GetComponent<RectTransform>();
		m_rectSv = GameUtils.GetChild(gameObject, "Info/CurEquip/Item/Sv").GetComponent<RectTransform>();
		AorButton closeBtn =  GameUtils.GetChild<AorButton>(gameObject, "closeBtn");
		closeBtn.onClick.AddListener(OnBtnCloseClick);

		m_kEquipInfo = GameUtils.GetChild<EquipInfoPanel>(gameObject, "Info/CurEquip");

		if( m_kWindowBase.StartArgs != null )
		{
			// Arguments are checked by type, not position. A later argument of the same type
			// replaces an earlier one.
			for( int i = 0; i < m_kWindowBase.StartArgs.Length; ++i )
			{
				if( m_kWindowBase.StartArgs[i] is EquipData )
					m_nData = m_kWindowBase.StartArgs[i] as EquipData;

				if( m_kWindowBase.StartArgs[i] is EquipConfig )
					m_nConfig = m_kWindowBase.StartArgs[i] as EquipConfig;
				
				if( m_kWindowBase.StartArgs[i] is WeaponData )
					m_weaponData = m_kWindowBase.StartArgs[i] as WeaponData;
			}
		}
			
		if( m_nData != null )
		{
			UpdateEquipData();
		}
		else if(m_nConfig != null)
		{
			UpdateEquipConfig();
		}
		else if(m_weaponData != null)
		{
			UpdateWeaponData();
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}

	void UpdateEquipData()
	{
		m_kEquipInfo.RefreshPanel(m_nData, null);
		m_bEquip = m_nData.GetBagType == ItemBagType.equipment || m_nData.GetBagType == ItemBagType.weapon;
		// Height is read one frame after RefreshPanel. For example, a height of 100 gives info
		// 345, background 415 and scroll 125. A height of 400 gives info 645, background 715, and
		// a scroll capped at 340.
		GameUtils.DelayFrameExcute(1, ()=>{
			float hei = GetEquipInfoHeight();
			m_rectInfo.sizeDelta = new Vector2(m_rectInfo.sizeDelta.x, hei + 245f);
			m_rectBg.sizeDelta = new Vector2(m_rectBg.sizeDelta.x, 315f + hei);
			float HEI = (hei + 25f) > 340 ? 340 : (hei + 25f);
			m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, HEI);
			m_kCanvasGroup.alpha = 1;
		});
	}

	void UpdateEquipConfig()
	{
		// A temporary EquipData with count 1 is built from the config id, and the extra true is
		// passed to RefreshPanel.
		EquipData data = new EquipData(m_nConfig.id, null, 1);
		m_kEquipInfo.RefreshPanel(data, null, true);
		m_bEquip = data.GetBagType == ItemBagType.equipment || data.GetBagType == ItemBagType.weapon;
		GameUtils.DelayFrameExcute(1, ()=>{
			float hei = GetEquipInfoHeight();
			m_rectInfo.sizeDelta = new Vector2(m_rectInfo.sizeDelta.x, hei + 245f);
			m_rectBg.sizeDelta = new Vector2(m_rectBg.sizeDelta.x, 315f + hei);
			float HEI = (hei + 25f) > 340 ? 340 : (hei + 25f);
			m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, HEI);
			m_kCanvasGroup.alpha = 1;
		});
	}

	void UpdateWeaponData()
	{
		// The weapon is shown through a generic ItemData built from its base id with count 1.
		ItemData data = ItemData.GetNewItemData(m_weaponData.baseData.id, null, 1);
		m_kEquipInfo.RefreshPanel(data, null, true);
		m_bEquip = data.GetBagType == ItemBagType.equipment || data.GetBagType == ItemBagType.weapon;
		GameUtils.DelayFrameExcute(1, ()=>{
			float hei = GetEquipInfoHeight();
			m_rectInfo.sizeDelta = new Vector2(m_rectInfo.sizeDelta.x, hei + 245f);
			m_rectBg.sizeDelta = new Vector2(m_rectBg.sizeDelta.x, 315f + hei);
			float HEI = (hei + 25f) > 340 ? 340 : (hei + 25f);
			m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, HEI);
			m_kCanvasGroup.alpha = 1;
		});
	}

	float GetEquipInfoHeight()
	{
		float hei = 0f;
		if(m_bEquip)
		{
			hei = m_kEquipInfo.GetEquipHeight();
		}
		else
		{
			hei = m_kEquipInfo.GetTreasureHeight();
		}
		return hei;
	}
	void OnBtnCloseClick()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.EquipTipView);
	}
}
