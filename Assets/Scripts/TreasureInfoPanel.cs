/*
 * Fills the bag's detail area for a treasure or treasure blueprint item in one of two modes picked
 * by State. In mode 1 it hides itself and fills the sibling TreasureGrid_1 with the compound
 * recipe: a queue requirement row plus one row per cost item, each showing owned against required
 * counts. Otherwise it shows the product's description and a pooled list of attribute rows, then
 * asks the RichGrid to lay out again. The RichGrid's onReposition callback then resizes the panel
 * to the grid's total height. State and m_bIsReport are static, so they are shared by every
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaGame;
using YoukiaCore;
using System;


public class TreasureInfoPanel : MonoSwitch
{
	/// <summary>
	/// Shared across all panels; setting a different value dispatches BagView_Btn_Change so the bag
	/// view can change its buttons.
	/// </summary>
	static int mState;
	/// <summary>
	/// When set, the next refresh with bConfig hides the second title and shows no attributes, and
	/// clears this flag so it applies only once.
	/// </summary>
	public static bool m_bIsReport;
	public static int State
	{
		get{return mState;}

		set
		{
			int temp = mState;
			mState = value;
			if (temp != mState)
			{
				Main.Inst.GlobalEvent.DispatchEvent(eNameUI.BagView_Btn_Change);
			}
		}
	}
	public GameObject attriPref;
	
	private Transform m_objGridParent;
	private Transform mTreasureGrid_1;
	private RichGrid m_richGrid;
	private Text itemDesc;
    private Text title1;  //推荐属性文本
	private Text title2;  //提升属性文本

	private List<SpecAttrItem> attriItemList;

	private Transform attrGrid = null;
	
	/// <summary>
	/// The child paths are fixed, and each Find or GetComponent here must succeed or later
	/// refreshes fail.
	/// </summary>
	public override void OnAwake()
	{
		base.OnAwake ();
		m_objGridParent = transform.Find ("Panel");
		m_richGrid = m_objGridParent.Find ("TreasureGrid").GetComponent<RichGrid> ();
		// Every layout pass of the grid resizes the Panel parent to fit the content height.
		m_richGrid.onReposition = UpdateScrollContent;
		itemDesc = m_richGrid.transform.Find ("Desc").GetComponent<Text> ();

		title1 = m_richGrid.transform.Find ("Title1/Txt_Name").GetComponent<Text> ();
		title2 = m_richGrid.transform.Find ("Title2/Txt_Name").GetComponent<Text> ();

		attrGrid = m_richGrid.transform.Find ("AttrGrid");
		
		attriItemList = new List<SpecAttrItem> ();
	}


	public float GetHeight()
	{
		return m_richGrid.GetSumHeight ();
	}

    //显示道具信息
	public void RefreshPanel(ItemData _data, bool bConfig = false, int _State = 0)
	{
		if (null == _data)
		{
			// A null item hides the sibling recipe view and leaves this panel's own state as it
			// was.
			mTreasureGrid_1 = this.transform.parent.Find("TreasureGrid_1");
			mTreasureGrid_1.gameObject.SetActive(false);
			return;
		}

		State = _State;
		if (State == 1)
		{
			// The sibling is looked up once and cached in mTreasureGrid_1 for later refreshes.
			if (null == mTreasureGrid_1)
				mTreasureGrid_1 = this.transform.parent.Find("TreasureGrid_1");	// 现在TreasureInfoPanel_1的父集中获取全局变量找不到，所以在这里找一下
			this.gameObject.SetActive(false);
			mTreasureGrid_1.gameObject.SetActive(true);
			RefreshState1(_data, mTreasureGrid_1);
			return;
		}
		else
        {
			this.gameObject.SetActive(true);
			if (null != mTreasureGrid_1)
				mTreasureGrid_1.gameObject.SetActive(false);
			
			// Only treasures and blueprints have a view here; other item types hide the panel.
			bool isShow = _data.GetBagType == ItemBagType.treasure || _data.GetBagType == ItemBagType.treasure_blueprint;
			
			this.gameObject.SetActive(isShow);
			if (!isShow)
				return;
			
			if (_data.GetBagType == ItemBagType.treasure)
			{
				title1.text = Lang.get ("BagItemInfoPanel_Title1");
				title2.text = Lang.get ("BagItemInfoPanel_Title2");
			} 
			else
			{
				title1.text = Lang.get ("BagItemInfoPanel_Title3");
				title2.text = Lang.get ("BagItemInfoPanel_Title4");
			}
			UpdateTreasureAttr (_data, bConfig);
		}
	}

	void UpdateScrollContent()
	{
		Vector2 size = new Vector2 (m_objGridParent.GetComponent<RectTransform>().sizeDelta.x, m_richGrid.GetSumHeight ());
		m_objGridParent.GetComponent<RectTransform>().sizeDelta = size;
	}

	void UpdateState1ScrollContent(Transform _Transforam)
	{
		Vector2 size = new Vector2 (_Transforam.GetComponent<RectTransform>().sizeDelta.x, m_richGrid.GetSumHeight ());
		_Transforam.GetComponent<RectTransform>().sizeDelta = size;
	}

	void RefreshState1(ItemData _data, Transform _DescRoot)
	{
		ItemData t_data = _data;
		// A blueprint is described by the product it makes, built from the blueprint's roleId; a
		// missing product logs a warning and stops.
		if (_data.GetBagType == ItemBagType.treasure_blueprint)
		{
			t_data = ItemData.GetNewItemData(_data.baseData.roleId, null);
		}
		if (null == t_data)
		{
			Log.Warning (string.Format("未找到合成成品ID:{0}_{1}", _data.sid, _data.name));
			return;
		}

		GameObject m_ItemPref = _DescRoot.Find ("ItemPref").gameObject;
		Transform t_ItemGrid = _DescRoot.Find ("ScrollRect/Grid_Attr");

		// The old rows are removed first, so repeated refreshes do not stack duplicates.
		GameUtils.ClearChildren (t_ItemGrid);

		EquipData t_data1 = t_data as EquipData;
		// The recipe is looked up by the product's config id, and its cost list gives the items
		// shown under the queue row.
		CompoundConfig t_config = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(t_data1.baseConfig.id);

		List<ItemData> t_ListData = BagManager.Inst.GetItemListForConfig (t_config.CostPropArray);

		GameObject t_QueueData = GameUtils.addChild (m_ItemPref, t_ItemGrid);
		SetItemQueueData (t_QueueData);

		for (int i = 0; i < t_ListData.Count; ++i)
		{
			GameObject t_obj = GameUtils.addChild (m_ItemPref, t_ItemGrid);
			SetItemData (t_ListData[i], t_obj, i);
		}
	}

	void SetItemQueueData(GameObject _Obj)
	{
		_Obj.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage("Textures/Building/MSGQueue");
		// Exactly one queue slot is needed; the available count is 0 when a MakeTreasureMSGQueue
		// exists and 1 when none does.
		int t_count = TreasuryModel.Inst.MakeTreasureMSGQueue != null ? 0 : 1;
		int t_state = 1;
		// The label and the "needed/available" text turn red when the need is above what is
		// available, and HintIcon index 0 marks enough, 1 not enough.
		_Obj.transform.Find ("Name").GetComponent<Text>().text = (t_state > t_count ? ColorTools.HandlerTextAddColor (Def.RedColor, Lang.get ("Treasury_MakeTreasure_Tip25")) : Lang.get ("Treasury_MakeTreasure_Tip25"));
		_Obj.transform.Find ("Writing").GetComponent<Text>().text = t_state > t_count ? ColorTools.HandlerTextAddColor (Def.RedColor, t_state + "/" + t_count) : t_state + "/" + t_count;
		_Obj.transform.Find ("HintIcon").GetComponent<ImageMapping>().Index = (t_count >= t_state) ? 0 : 1;
	}

	void SetItemData(ItemData _Data, GameObject _Obj, int _Index)
	{
		// The first cost item uses the normal icon, and later ones use the alpha icon.
		if (_Index == 0)
		{
			_Obj.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage (_Data.baseData.icon);
		}
		else
		{
			_Obj.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage (_Data.baseData.alphaIcon);
		}

		_Obj.transform.Find("Name").GetComponent<Text>().text = ColorTools.HandlerTextAddColorForquality(_Data.baseData.quality,_Data.name);

		// Owned count comes from the bag by sid and is compared with the required count held in
		// the item's count; for example, owning 2 of 3 shows a red "2/3" and HintIcon index 1.
		int t_count = BagManager.Inst.GetItemDataCountBySid (_Data.sid);
		_Obj.transform.Find ("Writing").GetComponent<Text>().text = (t_count >= _Data.count ? (t_count + "/" + _Data.count) : ColorTools.HandlerTextAddColor(Def.RedColor, t_count + "/" + _Data.count));
		_Obj.transform.Find ("HintIcon").GetComponent<ImageMapping>().Index = (t_count >= _Data.count) ? 0 : 1;
	}

	void UpdateTreasureAttr (ItemData _data, bool bConfig)
	{
		ItemData t_data = _data;
		if (_data.GetBagType == ItemBagType.treasure_blueprint)
		{
			t_data = ItemData.GetNewItemData(_data.baseData.roleId, null);
		}
		if (null == t_data)
		{
			Log.Warning (string.Format("未找到合成成品ID:{0}_{1}", _data.sid, _data.name));
			return;
		}
		
		List<KeyValuePair<string, string>> dataList;
		if (_data.GetBagType == ItemBagType.treasure)
		{
			var data = t_data as EquipData;
			itemDesc.text = GameUtils.ParseDesByLevel (data.baseConfig.desc, data.baseConfig.lvDescValue, data.intersify);
			// bConfig selects base config attributes instead of the values at the item's current
			// intersify level.
			if (!bConfig)
			{
				dataList = EquipmentModel.Instance.GetIntensifyAttr (data, data.intersify);
			}
			else
			{
				dataList = EquipmentModel.Instance.GetOriginAttr (data, true, true);
			}
		}
		else if (_data.GetBagType == ItemBagType.treasure_blueprint)
		{
			var data = t_data as EquipData;
			itemDesc.text = GameUtils.ParseDesByLevel (data.baseConfig.desc, data.baseConfig.lvDescValue, data.intersify);
			dataList = EquipmentModel.Instance.GetOriginAttr (data, true, true); 
		}
		else
		{
			itemDesc.text = _data.baseData.desc;
			dataList = EquipmentModel.Instance.GetOriginAttr (t_data as EquipData, true, true);
		}
		
		if (bConfig && m_bIsReport)
		{
			m_bIsReport = false;
			title2.transform.parent.gameObject.SetActive (false);
			dataList.Clear ();
		}
		
		for (int i = 0; i < dataList.Count; ++i)
		{
			// Rows are pooled: new ones are created only when the list is longer than any earlier
			// one, and surplus rows are hidden below.
			if (i + 1 > attriItemList.Count)
			{
				GameObject go = GameUtils.addChild(attriPref, attrGrid);

				SpecAttrItem item = new SpecAttrItem(go);
				attriItemList.Add(item);
			}
			
			attriItemList[i].UpdateData(dataList[i].Key, dataList[i].Value);

		}
		for (int i = dataList.Count;i < attriItemList.Count; ++i)
		{
			attriItemList[i].Hide();
		}
		// Marking the grid triggers a new layout, which in turn calls UpdateScrollContent to
		// resize the panel.
		m_richGrid.repositionNow = true;
	}

	
	
	/// <summary>
	/// Wraps one attribute row prefab, caching its name text, value text and icon image so they can
	/// be reused.
	/// </summary>
	class SpecAttrItem
	{
		GameObject m_objItem;
		AorImage attrIcon;
		Text m_txtAttrName;
		Text m_txtAttrValue;
		
		public SpecAttrItem(GameObject obj)
		{
			m_objItem = obj;
			m_txtAttrName = GameUtils.GetChild<Text>(m_objItem, "Attr");
			m_txtAttrValue = GameUtils.GetChild<Text>(m_objItem, "Value");
			
			attrIcon = GameUtils.GetChild<AorImage>(m_objItem, "IconBG/Icon");
		}
		
		public void UpdateData(string key,string value)
		{
			m_objItem.SetActive(true);
			
			// The key is used both as a language key for the label and to choose the icon sprite.
			m_txtAttrName.text = Lang.get(key);
			
			m_txtAttrValue.text = value;
			
			attrIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetPropSpriteName(key), delegate(AorImage image)
			                   {
				// Resizes the icon only once the sprite has loaded, because it runs inside the
				// load callback.
				attrIcon.SetNativeSize();
			});
		}
		
		public void Hide()
		{
			m_objItem.SetActive(false);
		}
	}
}
