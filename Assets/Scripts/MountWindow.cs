/*
 * Lets the player pick a mount for a role from a scrollable list, compare it with the worn mount,
 * equip it, or take off the current one. The start arguments give the candidate list, the role and
 * the worn mount. Two info panels are loaded asynchronously before the first refresh. List clicks
 * change m_currentIndex, which drives the selection panel, the replace button and the level text.
 * Equip and unequip go through BagManager, and their callbacks update the role, broadcast
 * RoleMountUpdate and close the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;

public class MountWindow : GuiTreeController
{


	/// <summary>
	/// Applied to every list row in RefreshItem.
	/// </summary>
	private	Vector3 m_nItemScale = new Vector3(0.9f,0.9f,1);

	/// <summary>
	/// The wide background leaves room for the current-mount panel; the narrow one is used when the
	/// role has no mount.
	/// </summary>
	private Vector2 m_nBgSize     = new Vector2(1068,622);
	private Vector2 m_nBgSize_2   = new Vector2(733,622); 

	private AorButton 	m_btnClose = null;
	private AorButton	m_btnPutOff = null;
	private AorButton	m_btnReplace = null;
	private GameObject  m_objEquipNow = null;
	private GameObject  m_objEquipSelect = null;
	private RectTransform m_rectBg = null;

	//没有适合的装备提示
	private Text   m_txtTipNotEquip = null;

	//要替换的装备需要的等级
	private Text   m_txtReqLevel = null;

	private MyScrollList m_kScrolllist = null;

	private	EquipInfoPanel nowEquipPanel = null;
	private EquipInfoPanel showEquipPanel = null;

	/// <summary>
	/// Row indexes, m_currentIndex and item names all index into this list.
	/// </summary>
	private	List<ItemData>	nowDataList = null;

	private	int	m_lastIndex = 0;
	private	int	m_currentIndex = 0;

	/// <summary>
	/// Fighting power snapshot taken before a put-on or take-off, so the callback can compute the
	/// change afterwards.
	/// </summary>
	private	int m_oldFighting = 0;

	private bool 		m_bChangeEquip = false; 

	private RoleData 	m_roleData;
	private MountData   m_wearMountData;

	/// <summary>
	/// Returns null for an empty list, and the "as" cast also yields null for an entry that is not
	/// MountData.
	/// </summary>
	MountData LastItem
	{
		get {
			if (nowDataList.Count.Equals(0)) {
				return null;
			}

			return nowDataList[m_lastIndex] as MountData;
		}
	}
	MountData CurrentItem
	{
		get {
			if (nowDataList.Count.Equals(0)) {
				return null;
			}

			return nowDataList[m_currentIndex] as MountData;
		}
	}


	protected override void Initialization()
	{
		base.Initialization ();

		// The argument order is candidate list, role, then worn mount.
		object[] args = ShowWindowManager.Instance.GetStartArgs (Def.eWindowType.MountWindow);
		nowDataList   = args[0] as List<ItemData>;
		m_roleData   = args[1] as RoleData;
		m_wearMountData   = args[2] as MountData;

		m_rectBg = GameUtils.GetChild (gameObject, "Background").GetComponent<RectTransform>();
		m_btnClose = GameUtils.GetChild<AorButton> (gameObject, "Background/closeBtn");
		m_btnClose.onClick.AddListener (delegate()
			{
				Close ();
			});

		m_objEquipNow = GameUtils.GetChild (gameObject, "Panel/CurEquip");
		m_objEquipSelect = GameUtils.GetChild (gameObject, "Panel/ReplaceEquip");
		m_txtTipNotEquip = GameUtils.GetChild<Text>(gameObject, "Panel/listPanel/Txt_NotEquipTip");
		m_txtTipNotEquip.text = Lang.get("Tips_NotAvailabeEquip");
		m_txtReqLevel = GameUtils.GetChild<Text>(m_objEquipSelect, "Txt_ReqLv");

		m_btnPutOff = GameUtils.GetChild<AorButton>(m_objEquipNow, "Btn_Putoff");
		m_btnReplace = GameUtils.GetChild<AorButton>(m_objEquipSelect, "Btn_replace");
		m_btnPutOff.onClick.AddListener(PutMountOff);
		m_btnReplace.onClick.AddListener(PutMountOn);

		m_kScrolllist = GameUtils.GetChild<MyScrollList> (gameObject, "Panel/listPanel/scrollView");
		bool _equiped = m_roleData.CurrentMountData != null;
		if (_equiped)
		{
			m_objEquipNow.SetActive(true);
			m_rectBg.sizeDelta = m_nBgSize;
		}
		else
		{
			m_objEquipNow.SetActive(false);
			m_rectBg.sizeDelta = m_nBgSize_2;
		}

		// The second panel is loaded inside the first callback, so RefreshView runs only when both
		// panels exist. It needs both, and each load discards its panel if the window was already
		// destroyed.
		AorUIAssetLoader.LoadPrefabFromPool ("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", delegate(GameObject _panel) {
			
			if (this == null || this.gameObject == null)
			{
				Object.Destroy (_panel);
				return;
			}
			
			
			_panel.transform.SetParent (m_objEquipNow.transform, false);
			_panel.transform.SetSiblingIndex (2);
			nowEquipPanel = _panel.GetComponent<EquipInfoPanel> ();
			
			AorUIAssetLoader.LoadPrefabFromPool ("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", delegate(GameObject _panel2) {
				
				if (this == null || this.gameObject == null)
				{
					Object.Destroy (_panel2);
					return;
				}
				
				
				_panel2.transform.SetParent (m_objEquipSelect.transform, false);
				_panel2.transform.SetSiblingIndex (2);
				showEquipPanel = _panel2.GetComponent<EquipInfoPanel> ();
				
				// Resets the selection to the first candidate before the first refresh.
				m_currentIndex = 0;
				RefreshView ();
			});
		});
	}

	private void Close()
	{
		ShowWindowManager.Instance.CloseUI (Def.eWindowType.MountWindow);

		// Clears the "new" markers of the whole mount bag on every close, whether or not anything
		// was equipped.
		BagManager.Inst.GetBag (ItemBagType.mount).ClearAllItemNewTag ();

		PopViewManager.Instance.ClearAloneShowFloatText ();
	}

	void PutMountOn()
	{
		if (CurrentItem == null)
		{
			PopViewManager.Instance.ShowFloatView (Lang.get ("HeroView_NoSelectEquip"), 0.5f, 0f, false);
			return;
		}
		
		m_oldFighting = m_roleData.Fighting;
		// The target is captured before the async call so the dispatched event carries the mount
		// chosen at click time, even if the selection changes meanwhile.
		MountData _targetMountData = CurrentItem;
		BagManager.Inst.PutMountOn (m_roleData.uid,CurrentItem.uid, delegate() {

			m_roleData.OnUpdateProp( RoleData.PropModelType.Mount );

			GameAudioManager.Inst.PlaySoundWithConfigID(22);
			
			m_bChangeEquip = true;
			
			Main.Inst.GlobalEvent.DispatchEvent(eName.RoleMountUpdate, _targetMountData);
			Close();
		});
	}

	private void PutMountOff()
	{
		m_oldFighting = m_roleData.Fighting;
		// This uses the mount passed in at open time, not the role's current field.
		BagManager.Inst.PutMountOff (m_roleData.uid, m_wearMountData.uid, delegate() {

			m_roleData.OnUpdateProp( RoleData.PropModelType.Mount );

			GameAudioManager.Inst.PlaySoundWithConfigID(22);
			
			Main.Inst.GlobalEvent.DispatchEvent(eName.RoleMountUpdate, null);
			Close();

			List<FloatAttrInfo> _floatAttrInfoList = new List<FloatAttrInfo> ();
			//战力飘字
			int _changingAmount = m_roleData.Fighting - m_oldFighting;
			PopViewManager.Instance.ShowFloatView_Alone (_floatAttrInfoList, false);
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, _changingAmount);
		});
	}

	private void OnItemClick(GameObject item)
	{
		for (int i = 0; i < m_kScrolllist.Items.Count; i++) 
		{
			if(null == m_kScrolllist.Items[i])continue;
			m_kScrolllist.Items[i].GetComponent<ItemPref>().SetSelect(m_kScrolllist.Items[i] == item);
		}
		
		// The row's GameObject name must be its list index as an integer; int.Parse throws on any
		// other name.
		m_currentIndex = int.Parse (item.name);
		showEquipPanel.RefreshPanel (CurrentItem, null);
		UpdateBtn ();
	}

	public void RefreshView()
	{
		showEquipPanel.RefreshPanel (CurrentItem, null);

		// The take-off panel and button depend on the mount passed in, while the button label
		// below depends on the role's own CurrentMountData.
		bool _equiped = m_wearMountData != null;
		if (_equiped)
			nowEquipPanel.RefreshPanel (m_wearMountData, m_wearMountData.CurrentRoleData);
		if (nowDataList != null && nowDataList.Count > 0)
			m_txtTipNotEquip.gameObject.SetActive(false);
		else
			m_txtTipNotEquip.gameObject.SetActive(true);
			
			m_btnPutOff.gameObject.SetActive(_equiped);
		string _button_Str = m_roleData.CurrentMountData != null ? Lang.get("Common_Change") : Lang.get("Common_PutEquip");

		int _reqLevel = 0;
		if (CurrentItem != null)
		{
			_reqLevel = CurrentItem.GetBaseData<MountConfig>().limitLevel;
			// UpdateBtn, called just below, sets the gray state again from the level check alone,
			// and that is the state that shows.
			m_btnReplace.SetGray(m_roleData.CurrentMountData == null || _reqLevel > m_roleData.Lv);
		}
		m_btnReplace.transform.Find("Text").GetComponent<Text>().text = _button_Str;
			UpdateBtn();
		// The scroll list calls RefreshItem for each row index it builds from this prefab, up to
		// the list count.
		m_kScrolllist.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/HeroEquipView/HeroEquipItem");
	}
	
	/// <summary>
	/// With no current item the button and level text keep their previous state. A requirement
	/// above the role's level hides the replace button and shows the required level instead.
	/// </summary>
	private void UpdateBtn()
	{
		if (CurrentItem != null)
		{
			int _reqLevel = CurrentItem.GetBaseData<MountConfig>().limitLevel;
			m_btnReplace.SetGray(CurrentItem == null || _reqLevel > m_roleData.Lv);
			if (_reqLevel > m_roleData.Lv)
			{
				m_btnReplace.gameObject.SetActive(false);
				m_txtReqLevel.gameObject.SetActive(true);
				m_txtReqLevel.text = Lang.get("HeroView_ReqLv_Red", _reqLevel);
			}
			else
			{
				m_btnReplace.gameObject.SetActive(true);
				m_txtReqLevel.gameObject.SetActive(false);
			}
		}
	}

	public void RefreshItem(Transform Trns, int Index)
	{

		ItemPref kItem = Trns.GetComponent<ItemPref>();

		ItemData kData = nowDataList[Index];

		kItem.SetData(kData, false,false);

		kItem.SetScale(m_nItemScale);
		kItem.SetClick(OnItemClick);

		kItem.SetSelect(Index == m_currentIndex);

		GameObject redpoint = GameUtils.GetChild(Trns.gameObject, "RedPointPref");

		// 用于装备选择界面的红点显示
		if (Index == 0)
		{
			MountData curMountData = (MountData)kData;
			MountConfig curCfg    = curMountData.GetBaseData<MountConfig>();

			if (CurrentItem == null)
			{
				redpoint.SetActive(curCfg.limitLevel <= m_roleData.Lv);
			}
			else
			{
				MountConfig oldCfg    = CurrentItem.GetBaseData<MountConfig>();

				bool bPoint = false;

				if (curCfg.limitLevel > m_roleData.Lv)
				{
					bPoint = false;
				}
				else if (curCfg.limitLevel > oldCfg.limitLevel)
				{
					bPoint = true;
				}
				else if (curCfg.limitLevel == oldCfg.limitLevel &&
					curCfg.quality > oldCfg.quality)
				{
					bPoint = true;
				}

				redpoint.SetActive(bPoint);
			}
		}
		else
		{
			redpoint.SetActive(false);
		}
	}

}
