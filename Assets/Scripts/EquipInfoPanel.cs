/*
 * Fills an item detail panel for equipment, treasures, mounts, mount equipment and weapons.
 * OnAwake caches the child widgets once. RefreshPanel then switches on the item's bag type, calls
 * UpdateTopPanel for the header, and calls one of the Update...Attr methods to fill the scrolling
 * attribute grid. Attribute and gem rows are cloned from template children and kept in two lists
 * that persist across refreshes, so each fill rewrites the rows it needs and hides the rest. Every
 * fill ends by flagging the grid for re-layout, and the grid's onReposition callback resizes the
 * scroll content to the grid's total height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class EquipInfoPanel : MonoSwitch
{
	//Text
	private GameObject m_objItem;
	private ItemPref m_kItemPref;
	private Transform m_Eye;
	private Text m_txtName;
	private Text m_txtLv;
	private Text m_txtType;
	private Text m_txtOwner;
	private Text m_txtDesc;
	//SpecAttrItem
	private GameObject m_objTitle1;
	private GameObject m_objTitle2;
	private GameObject m_objAttrTemp;
	private GameObject m_objGemTemp;

	private GameObject m_objGridParent;
	/// <summary>
	/// Lays out the attribute rows; its summed height is returned by GetEquipHeight and also sets
	/// the scroll content height.
	/// </summary>
	private RichGrid m_richGrid;
	//修改增幅属性的路线，最方便的一次性修改方式
	private Text m_attrText;
	/// <summary>
	/// Value text of the Attr template, moved to x 155 in OnAwake before any row is cloned from
	/// that template.
	/// </summary>
	private Text m_objAttrLv;
	
	/// <summary>
	/// Pool of attribute rows, grown on demand by the fill methods and never shrunk in this class;
	/// intensify rows come first and origin rows follow them.
	/// </summary>
	List<SpecAttrItem> m_kAttrList = new List<SpecAttrItem>();
	/// <summary>
	/// Pool of gem rows, grown and hidden the same way as m_kAttrList.
	/// </summary>
	List<SpecGemItem> m_kGemList = new List<SpecGemItem>();
	
	public override void OnAwake ()
	{
		base.OnAwake ();
		
		// Every later lookup is relative to the Item child, so the prefab hierarchy must match
		// these paths.
		m_objItem = GameUtils.GetChild(gameObject, "Item");
		m_kItemPref = GameUtils.GetChild<ItemPref>(m_objItem , "itemPos/ItemPref");
		m_kItemPref.PrefType = ItemPref.ItemPrefType.equip;
		m_Eye = m_objItem.transform.Find("itemPos/Eye");
		m_txtName = GameUtils.GetChild<Text>(m_objItem, "itemPos/nameBG/Text");
		m_txtName.fontSize = 18;
		m_txtLv = GameUtils.GetChild<Text>(m_objItem, "itemPos/Txt_Lv");
		m_txtType = GameUtils.GetChild<Text>(m_objItem, "itemPos/Txt_Type");
		m_txtOwner = GameUtils.GetChild<Text>(m_objItem, "itemPos/Txt_Owner");
		
		
		m_objGridParent = GameUtils.GetChild(m_objItem, "Sv/Panel");
		m_richGrid = GameUtils.GetChild<RichGrid>(m_objItem, "Sv/Panel/Grid");
		// Each re-layout of the grid calls UpdateScrollContent, which keeps the scroll panel as
		// tall as the grid's content.
		m_richGrid.onReposition = UpdateScrollContent;
		m_objTitle1 = GameUtils.GetChild(m_objItem, "Sv/Panel/Grid/Title1");
		m_objTitle2 = GameUtils.GetChild(m_objItem, "Sv/Panel/Grid/Title2");
		m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Sv/Panel/Grid/Desc");
		m_objAttrTemp = GameUtils.GetChild(m_objItem, "Sv/Panel/Grid/Attr");
		m_objAttrLv = GameUtils.GetChild(m_objItem, "Sv/Panel/Grid/Attr/Lv").GetComponent<Text>();
		m_objAttrLv.rectTransform.anchoredPosition = new Vector2(155f, 0f);
		m_attrText = m_objAttrTemp.GetComponent<Text>();
		m_objGemTemp = GameUtils.GetChild(m_objItem, "Sv/Panel/Grid/Gem");
	}
	
	public float GetEquipHeight()
	{
		return m_richGrid.GetSumHeight();
	}
	
	public float GetTreasureHeight()
	{
		// Returns 0 when Sv carries no TreasureInfoPanel or its TreasureGrid has no RichGrid.
		var treasureInfo = GameUtils.GetChild<TreasureInfoPanel>(m_objItem, "Sv");
		if (treasureInfo != null)
		{
			var treasureGridTrans = treasureInfo.transform.Find("Panel/TreasureGrid");
			var treasureGrid = treasureGridTrans.GetComponent<RichGrid>();
			if (treasureGrid != null)
			{
				return treasureGrid.GetSumHeight();
			}
		}
		return 0f;
	}

	public void RefreshPanel(ItemData _data , RoleData _owner , bool bConfig = false)
	{
		// The eye icon is hidden up front, so it only shows when the treasure branch switches it
		// back on.
		if (m_Eye != null)
		{
			m_Eye.gameObject.SetActive(false);
		}
		
		if (_data == null)
		{
			UpdateNull();
		}
		else
		{
			var treasureInfo = GameUtils.GetChild<TreasureInfoPanel>(m_objItem, "Sv", false);

			// The attribute grid shows only for the four bag types that fill it. A treasure shows
			// TreasureGrid instead, and for any other type both grids stay hidden.
			m_richGrid.gameObject.SetActive(_data.GetBagType == ItemBagType.equipment || _data.GetBagType == ItemBagType.weapon || _data.GetBagType == ItemBagType.mount || _data.GetBagType == ItemBagType.mount_equipment);
			if (treasureInfo != null)
			{
				treasureInfo.transform.Find("Panel/TreasureGrid").gameObject.SetActive(_data.GetBagType == ItemBagType.treasure);
			}
			
			if(_data.GetBagType == ItemBagType.equipment)
			{
				UpdateTopPanel(_data , _owner);
				UpdateEquipAttr(_data);
			}
			else if(_data.GetBagType == ItemBagType.treasure)
			{
				UpdateTopPanel(_data , _owner);
				
				if (m_Eye != null)
				{
					m_Eye.gameObject.SetActive(true);
				}
				// Clicking the item icon re-renders the treasure panel with the opposite of
				// TreasureInfoPanel.State: a state of 0 gives 1, and any other value gives 0.
				m_kItemPref.SetClick(_ClickOn =>
				{
					int state = TreasureInfoPanel.State == 0 ? 1 : 0;
					treasureInfo.RefreshPanel(_data, bConfig, state);
				});
				

				// The first render of a treasure always uses state 0.
				if (treasureInfo != null)
					treasureInfo.RefreshPanel(_data , bConfig , 0);
			}
			else if (_data.GetBagType == ItemBagType.mount)
			{
				UpdateTopPanel(_data, _owner);
				UpdateMountAttr(_data);
			}
			else if(_data.GetBagType == ItemBagType.mount_equipment)
			{
				// For mount equipment the wearer is the owner's current mount, so the header names
				// a mount. A null owner passes null, which clears the line.
				UpdateTopPanel(_data, _owner == null ? null : _owner.CurrentMountData);
				UpdateMountEquipAttr(_data);
			}
			else if(_data.GetBagType == ItemBagType.weapon)
			{
				UpdateTopPanel(_data, _owner);
				UpdateWeaponAttr(_data);
			}
		}
	}

	/// <summary>
	/// 当传入物品数据为null时更新ui
	/// </summary>
	void UpdateNull()
	{
		// Clears the header texts and hides every pooled row and both titles, while keeping the
		// row objects for the next fill.
		m_kItemPref.SetData(null , true);
		m_txtName.text = "";
		m_txtLv.text = "";
		m_txtOwner.text = "";
		m_txtType.text = "";
		m_txtDesc.text = "";
		
		for(int i = 0 ; i < m_kAttrList.Count ; i++)
		{
			m_kAttrList[i].Hide();
		}
		
		for (int i = 0; i < m_kGemList.Count; i++)
		{
			m_kGemList[i].Hide();
		}
		
		m_objTitle1.SetActive(false);
		m_objTitle2.SetActive(false);

		m_richGrid.repositionNow = true;
	}
	
	void UpdateTopPanel(ItemData _data, ItemData _owner)
	{
		m_kItemPref.SetData(_data);
		
		// The owner is matched by runtime type. An owner that is neither RoleData nor MountData
		// leaves the owner text as it was.
		if (_owner != null)
		{
			if(_owner is RoleData)
				m_txtOwner.text = Lang.get("HeroView_DressedEquip", GameUtils.CommonRoleNameFormat(_owner as RoleData));
			else if(_owner is MountData)
				m_txtOwner.text = Lang.get("HeroView_DressedEquip", GameUtils.CommonItemNameFormat(_owner as MountData));
		}
		
		else
			m_txtOwner.text = "";
		string typeStr = "";
		// The type label is a localized part or category name in square brackets. Bag types
		// without their own branch fall back to the ItemTypeName_5 entry.
		if(_data.GetBagType == ItemBagType.equipment)
		{
			typeStr = string.Format("[{0}]", GameUtils.GetEquipTypeName((EquipPart)_data.GetBaseData<EquipConfig>().equipPart));
		}
		else if (_data.GetBagType == ItemBagType.mount)
		{
			typeStr = string.Format("[{0}]", Lang.get("ItemTypeName_8"));
		}
		else if (_data.GetBagType == ItemBagType.mount_equipment)
		{
			typeStr = string.Format("[{0}]", GameUtils.GetMountEquipTypeName((MountEquipPart)_data.GetBaseData<MountEquipConfig>().equipPart));
		} 
		else if (_data.GetBagType == ItemBagType.weapon)
		{
			typeStr = string.Format("[{0}]", Lang.get("ItemTypeName_10"));
			// Weapons use the owner line for their level, overwriting any wearer text set above.
			m_txtOwner.text = Lang.get("BuildingUpgrade_LV") + (_data as WeaponData).Level;
		}
		else
		{			
			typeStr = string.Format("[{0}]", Lang.get("ItemTypeName_5"));
		}

		m_txtType.text = typeStr;

		// Name and quality colour come from the type-specific config when the runtime type
		// matches, and from the generic baseData otherwise.
		if(_data is EquipData)
		{
			EquipData ed = _data as EquipData;
			m_txtName.text = ed.baseConfig.name;
			m_txtName.color = GameUtils.GetColorByQuality(ed.baseConfig.quality);
		}
		else if (_data is MountData)
		{
			MountData mountData = (MountData)_data;
			m_txtName.text = mountData.baseConfig.name;
			m_txtName.color = GameUtils.GetColorByQuality(mountData.baseConfig.quality);
		}
		else if (_data is MountEquipData)
		{
			MountEquipData mountEquipData = _data as MountEquipData;
			m_txtName.text = mountEquipData.baseConfig.name;
			m_txtName.color = GameUtils.GetColorByQuality(mountEquipData.baseConfig.quality);
		}
		else if (_data is WeaponData)
		{
			WeaponData weaponData = _data as WeaponData;
			m_txtName.text = weaponData.baseData.name;
			m_txtName.color = GameUtils.GetColorByQuality(weaponData.baseData.quality);
		}
		else
		{
			m_txtName.text = _data.baseData.name;
			m_txtName.color = GameUtils.GetColorByQuality(_data.baseData.quality);
		}
		//根据文本长度调整文本底框的大小
		m_objItem.transform.Find("itemPos/nameBG").GetComponent<RectTransform>().sizeDelta = new Vector2(m_txtName.preferredWidth + 55f, 32f);
	}
	
	void UpdateEquipAttr(ItemData _data)
	{
		EquipData ed = _data as EquipData;
		EquipConfig config = ed.baseConfig;
		// The name is rewritten from baseData, while the quality colour set by UpdateTopPanel
		// stays.
		m_txtName.text = _data.baseData.name;
		m_txtDesc.text = config.desc;
		m_objTitle1.SetActive(true);
		m_objTitle2.SetActive(true);
		// Replaces the wearer text from UpdateTopPanel with the strengthening level.
		m_txtOwner.text = Lang.get("HeroView_Level", ed.intersify);
		
		// lv counts the rows written in this call; after both loops it is the index of the first
		// pooled row to hide.
		int lv = 0;
		var intersifyAttrList = EquipmentModel.Instance.GetIntensifyAttrByLv(ed, ed.intersify, true, true);
		for(int i = 0 ; i < intersifyAttrList.Count ; i++)
		{
			// A row is cloned only when the pool is shorter than the needed index; otherwise the
			// existing row is reused.
			if(m_kAttrList.Count <= i)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			m_kAttrList[i].UpdateData(intersifyAttrList[i].Key, intersifyAttrList[i].Value);
			lv++;
		}
		
		// Moves Title2 to sibling index 4 plus the number of intensify rows written. For example,
		// 3 intensify rows give index 7.
		m_objTitle2.transform.SetSiblingIndex(4 + lv);
		var originAttrList = EquipmentModel.Instance.GetOriginAttr(ed, true, false);
		var intersifyCount = intersifyAttrList.Count;
		// Origin rows continue in the pool after the intensify rows: with 3 intensify and 2 origin
		// entries they fill indices 3 and 4.
		for(int i = 0 ; i < originAttrList.Count ; i++)
		{
			if(m_kAttrList.Count <= i + intersifyCount)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			m_kAttrList[i + intersifyCount].UpdateData(originAttrList[i].Key, originAttrList[i].Value);
			lv++;
		}
		// Hides rows left over from an earlier, longer fill. If the pool holds 7 rows and 5 were
		// written, rows 5 and 6 are hidden.
		for(int i = lv ; i < m_kAttrList.Count ; i++)
		{
			m_kAttrList[i].Hide();
		}

		var equipGemCount = 0;
		
		for(int i = 0;i< equipGemCount ;i++)
		{
			if (m_kGemList.Count <= i)
			{
				var newObj = GameUtils.addChild(m_objGemTemp, m_objGemTemp.transform.parent);
				var item = new SpecGemItem(newObj);
				m_kGemList.Add(item);
			}
			m_kGemList[i].UpdateData();
		}
		// With equipGemCount at 0, this loop hides every pooled gem row.
		for(int i = equipGemCount ; i < m_kGemList.Count ; i++)
		{
			m_kGemList[i].Hide();
		}

		// Flags the grid for re-layout so the visibility changes take effect and the onReposition
		// callback resizes the scroll area.
		m_richGrid.repositionNow = true;
	}
	
	void UpdateMountAttr(ItemData _data)
	{
		MountData md = _data as MountData;
		MountConfig config = md.baseConfig;
		m_txtName.text = _data.baseData.name;
		m_txtLv.text = md.Lv.ToString();
		m_txtDesc.text = config.desc;
		m_objTitle1.SetActive(true);
		m_objTitle2.SetActive(true);
		m_txtLv.text = Lang.get("HeroView_Level", md.Lv);
		int lv = 0;
		// The list starts empty, so no intensify rows are written for a mount, lv stays 0 and
		// Title2 goes to index 4.
		var intersifyAttrList = new List<KeyValuePair<string, string>>();
		for (int i = 0; i < intersifyAttrList.Count; i++)
		{
			if (m_kAttrList.Count <= i)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			m_kAttrList[i].UpdateData(intersifyAttrList[i].Key, intersifyAttrList[i].Value);
			lv++;
		}
		
		m_objTitle2.transform.SetSiblingIndex(4 + lv);
		// For a mount, only the base attributes from GetMountOriginAttr fill the rows.
		var originAttrList = EquipmentModel.Instance.GetMountOriginAttr(md, true, false);
		var intersifyCount = intersifyAttrList.Count;
		for (int i = 0; i < originAttrList.Count; i++)
		{
			if (m_kAttrList.Count <= i + intersifyCount)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			m_kAttrList[i + intersifyCount].UpdateData(originAttrList[i].Key, originAttrList[i].Value);
			lv++;
		}
		for (int i = lv; i < m_kAttrList.Count; i++)
		{
			m_kAttrList[i].Hide();
		}
		
		var equipGemCount = 0;
		
		for (int i = 0; i < equipGemCount; i++)
		{
			if (m_kGemList.Count <= i)
			{
				var newObj = GameUtils.addChild(m_objGemTemp, m_objGemTemp.transform.parent);
				var item = new SpecGemItem(newObj);
				m_kGemList.Add(item);
			}
			m_kGemList[i].UpdateData();
		}
		for (int i = equipGemCount; i < m_kGemList.Count; i++)
		{
			m_kGemList[i].Hide();
		}
		
		m_richGrid.repositionNow = true;
	}

	void UpdateMountEquipAttr(ItemData _data)
	{
		MountEquipData med = _data as MountEquipData;
		MountEquipConfig config = med.baseConfig;
		m_txtName.text = _data.baseData.name;
		m_txtLv.text = med.CurrentQuality.ToString();
		m_txtDesc.text = config.desc;
		m_objTitle1.SetActive(true);
		m_objTitle2.SetActive(true);
		m_txtLv.text = Lang.get("HeroView_Level", med.CurrentQuality);
		int lv = 0;
		// Intensify attributes are looked up at the item's current quality, which is also the
		// value shown as its level.
		var intersifyAttrList = EquipmentModel.Instance.GetMountEquipIntensifyAttr(med, med.CurrentQuality);
		for (int i = 0; i < intersifyAttrList.Count; i++)
		{
			if (m_kAttrList.Count <= i)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			m_kAttrList[i].UpdateData(intersifyAttrList[i].Key, intersifyAttrList[i].Value);
			lv++;
		}
		
		m_objTitle2.transform.SetSiblingIndex(4 + lv);
		var originAttrList = EquipmentModel.Instance.GetMountEquipOriginAttr(med, true, false);
		var intersifyCount = intersifyAttrList.Count;
		for (int i = 0; i < originAttrList.Count; i++)
		{
			if (m_kAttrList.Count <= i + intersifyCount)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			m_kAttrList[i + intersifyCount].UpdateData(originAttrList[i].Key, originAttrList[i].Value);
			lv++;
		}
		for (int i = lv; i < m_kAttrList.Count; i++)
		{
			m_kAttrList[i].Hide();
		}
		
		var equipGemCount = 0;
		
		for (int i = 0; i < equipGemCount; i++)
		{
			if (m_kGemList.Count <= i)
			{
				var newObj = GameUtils.addChild(m_objGemTemp, m_objGemTemp.transform.parent);
				var item = new SpecGemItem(newObj);
				m_kGemList.Add(item);
			}
			m_kGemList[i].UpdateData();
		}
		for (int i = equipGemCount; i < m_kGemList.Count; i++)
		{
			m_kGemList[i].Hide();
		}
		
		m_richGrid.repositionNow = true;
	}

	void UpdateWeaponAttr(ItemData _data)
	{
		WeaponData wd = _data as WeaponData;
		WeaponConfig config = wd.baseData as WeaponConfig;
		// The name is wrapped in a colour picked from the quality colour table using the weapon's
		// level.
		m_txtName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality((_data as WeaponData).Level), _data.baseData.name);
		m_txtLv.text = wd.Level.ToString();
		m_txtDesc.text = config.describe;
		// Weapons hide Title1 and show only Title2.
		m_objTitle1.SetActive(false);
		m_objTitle2.SetActive(true);
		m_txtLv.text = Lang.get("HeroView_Level", wd.Level);
		int lv = 0;
		var intersifyAttrList = new List<KeyValuePair<string, string>>();
		for (int i = 0; i < intersifyAttrList.Count; i++)
		{
			if (m_kAttrList.Count <= i)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			m_kAttrList[i].UpdateData(intersifyAttrList[i].Key, intersifyAttrList[i].Value);
			lv++;
		}
		
		m_objTitle2.transform.SetSiblingIndex(4 + lv);
		var intersifyCount = intersifyAttrList.Count;
		var originAttrList = WeaponModel.Inst.GetWeaponAttr(wd, true, false);

		for (int i = 0; i < originAttrList.Count; i++)
		{
			if (m_kAttrList.Count <= i + intersifyCount)
			{
				var newObj = GameUtils.addChild(m_objAttrTemp, m_objAttrTemp.transform.parent);
				var item = new SpecAttrItem(newObj);
				m_kAttrList.Add(item);
			}
			// Weapon attribute keys are lowercased before SpecAttrItem localizes them.
			m_kAttrList[i + intersifyCount].UpdateData(originAttrList[i].Key.ToLower(), originAttrList[i].Value);
			lv++;
		}
		for (int i = lv; i < m_kAttrList.Count; i++)
		{
			m_kAttrList[i].Hide();
		}
	
		m_richGrid.repositionNow = true;
	}
	
	void UpdateScrollContent()
	{
		// Keeps the panel's current width and sets its height to the grid's total, so the scroll
		// view can reach every row.
		var area = new Vector2(m_objGridParent.GetComponent<RectTransform>().sizeDelta.x, m_richGrid.GetSumHeight());
		
		m_objGridParent.GetComponent<RectTransform>().sizeDelta = area;
	}
	
	/// <summary>
	/// Wraps one cloned Attr row. The row's own Text holds the localized attribute name and its Lv
	/// child holds the value.
	/// </summary>
	class SpecAttrItem
	{
		private GameObject m_objItem;
		private Text m_txtAttrName;
		private Text m_txtAttrValue;
		
		public SpecAttrItem( GameObject obj)
		{
			m_objItem = obj;
			m_txtAttrName = m_objItem.GetComponent<Text>();
			m_txtAttrValue = GameUtils.GetChild <Text>(m_objItem , "Lv");
		}

		public void UpdateData(string key , string value)
		{
			m_objItem.SetActive(true);
			// The key is looked up through Lang.get, while the value is shown as given.
			m_txtAttrName.text = Lang.get(key);
			m_txtAttrValue.text = value;
		}
		
		public void Hide()
		{
			m_objItem.SetActive(false);
		}
	}
	
	/// <summary>
	/// Wraps one cloned Gem row; only its visibility is driven here.
	/// </summary>
	class SpecGemItem
	{
		private GameObject m_objItem;
		private Text m_txtAttrName;
		private Text m_txtAttrValue;
		
		public SpecGemItem( GameObject obj)
		{
			m_objItem = obj;
			m_txtAttrName = m_objItem.GetComponent<Text>();
			m_txtAttrValue = GameUtils.GetChild <Text>(m_objItem , "Lv");
		}
		
		public void UpdateData()
		{
			m_objItem.SetActive(true);
		}
		
		public void Hide()
		{
			m_objItem.SetActive(false);
		}
	}
}
