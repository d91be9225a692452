/*
 * Lets the player put on, swap or remove one piece of equipment on a hero. Everything it shows
 * comes from HeroEquipModel.Inst: NowEquipData (current piece or null), ShowList (candidates),
 * roleData and CloseCallback. Initialization sizes the background by whether a piece is worn, then
 * loads two info-panel prefabs one inside the other's callback; RefreshView runs only after both
 * are parented, so both panels are set before use. Putting on or off goes through BagManager; each
 * success callback refreshes role properties, plays a sound, dispatches RoleEquipUpdate, builds
 * floating attribute-change texts and opens FightingTipWindow with the fighting power difference.
 * Close hands CloseCallback the selected item only if a swap succeeded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.widgets;

/// <summary>
/// 神将界面.
/// </summary>
public class HeroEquipWindow : GuiTreeController
{
    AorButton m_btnClose;
    AorButton m_btnPutOff;
    AorButton m_btnReplace;
    GridLayoutGroup m_Panel;
    GameObject m_objEquipNow;
    GameObject m_objEquipSelect;
    RectTransform m_rectBg;
    Text m_txtTipNotEquip;
    Text m_txtReqLevel;

    MyScrollList m_kScrolllist;
    EquipInfoPanel nowEquipPanel;
    EquipInfoPanel showEquipPanel;

    /// <summary>
    /// Same list object as HeroEquipModel.Inst.ShowList, assigned in RefreshView.
    /// </summary>
    List<ItemData> nowDataList;

    private ItemData CurrentItem
    {
        get
        {
            // An empty list yields null instead of throwing; for a non-empty list m_currentIndex
            // must be in range.
            if (nowDataList.Count.Equals(0))
            {
                return null;
            }
            return nowDataList[m_currentIndex];
        }
    }

    int m_currentIndex;
    /// <summary>
    /// Set only in PutEquipment's success callback; decides whether Close passes the selected item
    /// or null.
    /// </summary>
    bool m_bChangeEquip;
    /// <summary>
    /// Fighting power before a request, subtracted from the value after it to get the change shown
    /// in FightingTipWindow.
    /// </summary>
    int m_oldFighting;
    /// <summary>
    /// Scale applied to every list item.
    /// </summary>
    Vector3 m_nItemScale = new Vector3(0.9f, 0.9f, 1f);
	/// <summary>
	/// Wide background when a piece is worn (current-equipment column shown), narrow one when the
	/// slot is empty.
	/// </summary>
	Vector2 m_nBgSize = new Vector2(1068, 622);
	Vector2 m_nBgSize_2 = new Vector2(733, 622);

	
    protected override void Initialization()
    {
        base.Initialization();
        
		m_rectBg = GameUtils.GetChild(gameObject, "Background",true).GetComponent<RectTransform>();

		m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "Background/closeBtn",true);
        m_btnClose.onClick.AddListener(Close);

        m_objEquipNow = GameUtils.GetChild(gameObject, "Panel/CurEquip",true);
		m_objEquipSelect = GameUtils.GetChild(gameObject, "Panel/ReplaceEquip",true);

        m_txtTipNotEquip = GameUtils.GetChild<Text>(gameObject, "Panel/listPanel/Txt_NotEquipTip",true);
		m_txtTipNotEquip.text = Lang.get("Tips_NotAvailabeEquip"); 
		
		m_txtReqLevel = GameUtils.GetChild<Text>(m_objEquipSelect, "Txt_ReqLv",true);

		m_btnPutOff = GameUtils.GetChild<AorButton>( m_objEquipNow, "Btn_Putoff",true);
        m_btnReplace = GameUtils.GetChild<AorButton>(m_objEquipSelect, "Btn_replace",true);
        m_btnPutOff.onClick.AddListener(OffEquipment);
        m_btnReplace.onClick.AddListener(PutEquipment);

		m_kScrolllist = GameUtils.GetChild<MyScrollList>(gameObject, "Panel/listPanel/scrollView",true);
		m_Panel = GameUtils.GetChild<GridLayoutGroup>(m_kScrolllist.gameObject, "Panel",true);
		
        // 布阵界面的0号神将直接打开替换装备界面
        bool bGray = HeroEquipModel.Inst.NowEquipData != null;
        // Despite the name, bGray means a piece is currently worn.
        if (bGray)
        {
			m_objEquipNow.SetActive(true);
			m_rectBg.sizeDelta =  m_nBgSize;
        }
		else{
			m_objEquipNow.SetActive(false);
			m_rectBg.sizeDelta = m_nBgSize_2 ;
		}

            // The second load starts inside the first callback, so panels always load in order and
            // RefreshView runs last.
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", _panel =>
            {
                // The window may be destroyed before the load finishes; Unity's overloaded null
                // check catches that, and the loaded panel is destroyed instead of attached.
                if (this == null
                || gameObject == null)
                {
                    UnityEngine.Object.Destroy(_panel);
                    return;
                }
                _panel.transform.SetParent(m_objEquipNow.transform, false);
                // Sibling index 2 fixes where the panel sits among the container's children.
                _panel.transform.SetSiblingIndex(2);
                nowEquipPanel = _panel.GetComponent<EquipInfoPanel>();

                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", _panel2 =>
                {
                    if (this == null
                    || gameObject == null)
                    {
                        UnityEngine.Object.Destroy(_panel2);
                        return;
                    }
                    _panel2.transform.SetParent(m_objEquipSelect.transform, false);
                    _panel2.transform.SetSiblingIndex(2);
                    showEquipPanel = _panel2.GetComponent<EquipInfoPanel>();
                    //刷新界面
                    m_currentIndex = 0;
                    // The only call to RefreshView during setup; running it earlier would use null
                    // panels.
                    RefreshView();
                });
            });
    }

   
    private void Close()
    {
        if (HeroEquipModel.Inst.CloseCallback != null)
        {
			//是否替换了
            if (m_bChangeEquip)
            {
                // The selected item cast to EquipData; the cast yields null if it is another
                // ItemData type.
                HeroEquipModel.Inst.CloseCallback(CurrentItem as EquipData);
            }
            else
            {
                HeroEquipModel.Inst.CloseCallback(null);
            }
        }
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroEquipWindow);
		//清楚item的new标记
		BagManager.Inst.GetBag(ItemBagType.equipment).ClearAllItemNewTag();
		//清楚连续飘字
		PopViewManager.Instance.ClearAloneShowFloatText();
    }

    /// <summary>
    /// Raises the off equipment event.
    /// 武将下装备.
    /// </summary>
    private void OffEquipment()
    {
        // Stored before the request so the callback can compute the change.
        m_oldFighting = HeroEquipModel.Inst.roleData.Fighting;
        BagManager.Inst.OffEquip(HeroEquipModel.Inst.roleData.uid, HeroEquipModel.Inst.NowEquipData.uid, () =>
        {
            // Role properties are recalculated before Fighting is read again below.
            HeroEquipModel.Inst.roleData.OnUpdateProp(RoleData.PropModelType.Equipment, true);
			//播放声音
			GameAudioManager.Inst.PlaySoundWithConfigID(22);
			Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate);

            //刷新装备
            Close();
			
			////下装备飘字提示
			EquipData beforeData = HeroEquipModel.Inst.NowEquipData as EquipData;
			List<FloatAttrInfo> FloatTextAttrList = new List<FloatAttrInfo>();


			// Attributes the removed piece gave at its intersify level; each becomes a red
			// negative entry.
			List<KeyValuePair<string, string>> beforeIntensifyAttr =
				EquipmentModel.Instance.GetIntensifyAttr(beforeData, beforeData.intersify);

			// After minus before, e.g. 1500 before and 1320 after gives -180.
			int DVal = HeroEquipModel.Inst.roleData.Fighting - m_oldFighting;

			for (int i = 0; i < beforeIntensifyAttr.Count; i++)
			{
				// Value gets a " -" prefix and one decimal, e.g. "12.34" becomes " -12.3"; any "+"
				// in the colored string becomes "-".
				FloatAttrInfo floatAttrInfo = new FloatAttrInfo(
					GameUtils.GetRoleAttributePicPath(beforeIntensifyAttr[i].Key),
					Lang.get(beforeIntensifyAttr[i].Key),
					ColorTools.HandlerTextAddColor(Def.RedColor, " -"+GameUtils.Str2Float(beforeIntensifyAttr[i].Value).ToString("f1"))
						.Replace("+", "-")
					);
				FloatTextAttrList.Add(floatAttrInfo);

			}

			// Base attributes of the removed piece, shown as negatives in the same way.
			List<KeyValuePair<string, string>> beforeOriginAttr = 
				EquipmentModel.Instance.GetOriginAttr(beforeData,false);
				
				for (int i = 0; i < beforeOriginAttr.Count; i++)
				{
					string pic = GameUtils.GetRoleAttributePicPath(beforeOriginAttr[i].Key);

					string desc = Lang.get(beforeOriginAttr[i].Key);
					string value = ColorTools.HandlerTextAddColor(Def.RedColor, " -"+GameUtils.Str2Float(beforeOriginAttr[i].Value).ToString("f1"))
						.Replace("+", "-");
					
					FloatAttrInfo floatAttrInfo = new FloatAttrInfo(pic,desc,value);
					FloatTextAttrList.Add(floatAttrInfo);

				}
				//装备强化表里的值是白飘 但是计算战斗力为白飘DVal
				PopViewManager.Instance.ShowFloatView_Alone(FloatTextAttrList, false);

				// Opened after the float texts with the fighting change as its argument.
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, DVal);
        });
    }

    /// <summary>
    /// ATTENTION 替换...
    /// </summary>
    private void PutEquipment()
    {
        // With a non-empty list CurrentItem is never null here.
        if (CurrentItem == null)
        {
			//暂时不会出现
            PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_NoSelectEquip"), 0.5f);
            return;
        }
		//穿戴限制等级
		int limitLv = CurrentItem.GetBaseData<EquipConfig>().limitLevel;
		// Hero level below the piece's required level: show a tip and send nothing.
		if(limitLv > HeroEquipModel.Inst.roleData.Lv)
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_PutEquipLimit",limitLv ), 0.5f);
			return;
		}

		//CurrentItem将穿的新装备
        m_oldFighting = HeroEquipModel.Inst.roleData.Fighting;
		
        // Wears the selected item; the callback runs only on success.
        BagManager.Inst.PutEquip(HeroEquipModel.Inst.roleData.uid, CurrentItem.uid, () =>
        {

            HeroEquipModel.Inst.roleData.OnUpdateProp(RoleData.PropModelType.Equipment, true);
			//播放声音
			GameAudioManager.Inst.PlaySoundWithConfigID(22);
			//已经替换
            m_bChangeEquip = true;

			EquipData targetEquipData =CurrentItem as EquipData;

			// Piece worn before the swap, or null if the slot was empty; it chooses the header
			// entry and the baseline for differences.
			EquipData curEquipData = HeroEquipModel.Inst.NowEquipData as EquipData;

			Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate,targetEquipData);
            //targetEquipData 穿的新装备

			//飘字---------------
			List<FloatAttrInfo> FloatTextAttrList = new List<FloatAttrInfo>();

			if(curEquipData != null)
			{
				FloatTextAttrList.Add(new FloatAttrInfo(Lang.get("HeroEquipWindow_1")));
			}
			else
			{
				FloatTextAttrList.Add(new FloatAttrInfo(Lang.get("HeroEquipWindow_2")));
			}

			//2--------------------固定属性 附加属性 
			int DVal = HeroEquipModel.Inst.roleData.Fighting - m_oldFighting;

			// Enhancement attributes of the new piece at its intersify level.
			List<KeyValuePair<string, string>> curAttr   = 
				EquipmentModel.Instance.GetIntensifyAttr(targetEquipData,targetEquipData.intersify);

			List<KeyValuePair<string, string>> befortAttr = new List<KeyValuePair<string, string>>();

			if(curEquipData != null)
				befortAttr = EquipmentModel.Instance.GetIntensifyAttr(curEquipData,curEquipData.intersify);

			// Walks the new piece's keys only; keys the old piece had and the new one lacks get no
			// entry.
			for (int i = 0; i < curAttr.Count;i++ )
			{
				//需要判断两者的属性个数是否相同
				bool existedBefore =  befortAttr.Exists(v=>v.Key == curAttr[i].Key);
				if(existedBefore)
				{	
					string curV    = curAttr  [i].Value.Replace("+", "");
					string beforeV = befortAttr.Find(v=>v.Key == curAttr[i].Key).Value.Replace("+", "");
					// Plus signs are stripped before parsing, e.g. "+30" and "+25.5" give 4.5,
					// shown green as "+4.5"; 22 against 25 gives -3, shown red as "-3.0".
					float  var = GameUtils.Str2Float(curV) - GameUtils.Str2Float(beforeV);

					string valV = var<0?var.ToString("f1"):"+"+var.ToString("f1");

					FloatAttrInfo floatAttrInfo = new FloatAttrInfo(
						GameUtils.GetRoleAttributePicPath(curAttr[i].Key),
						Lang.get(curAttr[i].Key),
						ColorTools.HandlerTextAddColor(var<0?Def.RedColor:Def.GreenColor,valV)
						);
					
					FloatTextAttrList.Add(floatAttrInfo);
				}
				else
				{
					FloatAttrInfo floatAttrInfo = new FloatAttrInfo(
						GameUtils.GetRoleAttributePicPath(curAttr[i].Key),
						Lang.get(curAttr[i].Key),
						ColorTools.HandlerTextAddColor(Def.GreenColor," +"+curAttr[i].Value)
						);
					
					FloatTextAttrList.Add(floatAttrInfo);
				}

			}


			//固定属性---替换================================
			List<KeyValuePair<string, string>> _targetOriginAttr = 
				EquipmentModel.Instance.GetOriginAttr( targetEquipData ,false);

			List<KeyValuePair<string,string>> beforeOriginAttr = new List<KeyValuePair<string, string>>();

			if(curEquipData != null)
				beforeOriginAttr = EquipmentModel.Instance.GetOriginAttr( curEquipData ,false); 
			
			// Same comparison for base attributes, except new-only values are formatted to one
			// decimal.
			for (int i = 0; i < _targetOriginAttr.Count;i++ )
			{
				//需要判断两者的属性个数是否相同
				bool existedBefore =  beforeOriginAttr.Exists(v=>v.Key == _targetOriginAttr[i].Key);
				if(existedBefore)
				{
					string pic = GameUtils.GetRoleAttributePicPath(_targetOriginAttr[i].Key);
					
					string desc = Lang.get(_targetOriginAttr[i].Key);

					string curV    = _targetOriginAttr[i].Value.Replace("+", "");
					string beforeV = beforeOriginAttr.Find(v=>v.Key == _targetOriginAttr[i].Key).Value.Replace("+", "");
					float  var = GameUtils.Str2Float(curV) - GameUtils.Str2Float(beforeV);

					//以遍符号
					string valV = var<0?var.ToString("f1"):"+"+var.ToString("f1");

					string value = ColorTools.HandlerTextAddColor(var<0?Def.RedColor:Def.GreenColor, valV);

					FloatAttrInfo floatAttrInfo = new FloatAttrInfo(pic,desc,value);
					FloatTextAttrList.Add(floatAttrInfo);
				}
				else
				{
					string pic = GameUtils.GetRoleAttributePicPath(_targetOriginAttr[i].Key);
					
					string desc = Lang.get(_targetOriginAttr[i].Key);
					
					string value = ColorTools.HandlerTextAddColor(Def.GreenColor, " +"+GameUtils.Str2Float(_targetOriginAttr[i].Value).ToString("f1"));
					
					FloatAttrInfo floatAttrInfo = new FloatAttrInfo(pic,desc,value);
					FloatTextAttrList.Add(floatAttrInfo);
				}
				
			}

			//装备强化表里的值是白飘 但是计算战斗力为白飘DVal
			PopViewManager.Instance.ShowFloatView_Alone(FloatTextAttrList, false);
			
		    // Fighting change as after minus before, computed right after the property refresh.
		    ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, DVal);
			
			// Close runs after m_bChangeEquip is set, so CloseCallback receives the new piece.
			Close();
        });
    }

    #region UI显示

    void OnItemClick(GameObject item)
    {
        for (int i = 0; i < m_kScrolllist.Items.Count; i++)
        {
            if (null != m_kScrolllist.Items[i])
            {
                m_kScrolllist.Items[i].GetComponent<ItemPref>().SetSelect(m_kScrolllist.Items[i] == item);
            }
        }
        // The item's GameObject name must be its index in the list; a non-numeric name throws
        // FormatException.
        m_currentIndex = int.Parse(item.name);

        // No role data is passed for the candidate panel, unlike the worn-piece panel.
        showEquipPanel.RefreshPanel(CurrentItem, null, false);
        UpdateBtn();
    }
    
    /// <summary>
    /// Refreshs the view.
    /// </summary>
    public void RefreshView()
    {
        // 如果没有神将穿戴的装备，则默认选择背包中的第一个可用装备，神将有装备，则为当前装备
        nowDataList = HeroEquipModel.Inst.ShowList;

        // CurrentItem is null when the list is empty, and the panel receives that null.
        showEquipPanel.RefreshPanel(CurrentItem, null, false);

        bool isEquip = HeroEquipModel.Inst.NowEquipData != null;
        if (isEquip)
        {
            nowEquipPanel.RefreshPanel(HeroEquipModel.Inst.NowEquipData,HeroEquipModel.Inst.roleData, false);
        }

        if (nowDataList != null && nowDataList.Count > 0)
        {
            m_txtTipNotEquip.gameObject.SetActive(false);
        }
        else
        {
            m_txtTipNotEquip.gameObject.SetActive(true);
        }

        m_btnPutOff.gameObject.SetActive(isEquip);

        // Button reads "change" when a piece is worn, otherwise "put on".
        string changeTip = HeroEquipModel.Inst.NowEquipData != null ?Lang.get("Common_Change"): Lang.get("Common_PutEquip");
		if(CurrentItem != null)
		{
			int limitLv = CurrentItem.GetBaseData<EquipConfig>().limitLevel;
			// Grayed when the hero's level is below the piece's required level.
			m_btnReplace.SetGray( CurrentItem == null ||limitLv>HeroEquipModel.Inst.roleData.Lv );
		}

		m_btnReplace.transform.Find("Text").GetComponent<Text>().text = changeTip;


	
        UpdateBtn();

        // Item count comes from nowDataList; each visible item is filled by RefreshItem.
        m_kScrolllist.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/HeroEquipView/HeroEquipItem",0);

		//设置背景长度
		float bgWidth = m_Panel.GetComponent<RectTransform>().rect.width;
		float bgHeight = m_Panel.GetComponent<RectTransform>().rect.height;
		// Grid panel height is grown by 20 after the list is started.
		m_Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(bgWidth,bgHeight + 20);
    }


	//替换按键 等级是否符合
	void UpdateBtn()
	{
		// With no candidate the replace button and level text keep their previous state.
		if(CurrentItem != null)
		{
			int limitLv = CurrentItem.GetBaseData<EquipConfig>().limitLevel;
			m_btnReplace.SetGray( CurrentItem == null ||limitLv>HeroEquipModel.Inst.roleData.Lv );
			// Level too low: hide the button and show the required level instead.
			if(limitLv>HeroEquipModel.Inst.roleData.Lv)
			{
				m_btnReplace.gameObject.SetActive(false);
				m_txtReqLevel.gameObject.SetActive(true);
				m_txtReqLevel.text = Lang.get("HeroView_ReqLv_Red",limitLv);
			}
			else
			{
				m_btnReplace.gameObject.SetActive(true);
				m_txtReqLevel.gameObject.SetActive(false);
			}
		}
	}
    /// <summary>
    /// Raises the item at event.
    /// </summary>
    /// <param name="Index">Index.</param>
    public void RefreshItem(Transform Trns, int Index)
    {

        ItemPref _prefItem = Trns.GetComponent<ItemPref>();
		
		// Reads ShowList directly, the same list held in nowDataList.
		ItemData itemData = HeroEquipModel.Inst.ShowList[Index];
        _prefItem.SetData(itemData,false,false);
		_prefItem.SetScale(m_nItemScale);
        
        _prefItem.SetClick(OnItemClick);
        _prefItem.SetSelect((Index == m_currentIndex));
        //锁的等级需求
        GameObject RedPoint = GameUtils.GetChild(Trns.gameObject, "RedPointPref", true);
        // Only the first candidate can get a red point; all others are hidden below.
        if (Index == 0)
        {
            // Cast throws if the first candidate is not EquipData.
            EquipData equipData = (EquipData)itemData;
            EquipConfig config = equipData.GetBaseData<EquipConfig>();
            if (HeroEquipModel.Inst.NowEquipData == null)
            {
                // Empty slot: red point whenever the hero can wear the first candidate.
                RedPoint.SetActive(config.limitLevel <= HeroEquipModel.Inst.roleData.Lv);
                return;
            }
            EquipData nowEquipData = (EquipData)HeroEquipModel.Inst.NowEquipData;
            EquipConfig nowConfig = HeroEquipModel.Inst.NowEquipData.GetBaseData<EquipConfig>();
            bool showRedPoint = false;
            // Checks in order: required level too high, higher required level, then at equal level
            // higher quality, then at equal quality higher intersify. Worn piece 30/3/5
            // (level/quality/intersify): a 30/3/6 candidate gets a red point, 30/2/9 does not.
            if (config.limitLevel > HeroEquipModel.Inst.roleData.Lv)
            {
                showRedPoint = false;
            }
            else if (config.limitLevel > nowConfig.limitLevel)
            {
                showRedPoint = true;
            }
            else if (config.limitLevel == nowConfig.limitLevel)
            {
                if (config.quality > nowConfig.quality)
                {
                    showRedPoint = true;
                }
                else if (config.quality == nowConfig.quality)
                {
                    if (equipData.intersify > nowEquipData.intersify)
                    {
                        showRedPoint = true;
                    }
                }
            }
            RedPoint.SetActive(showRedPoint);
            return;
        }
        // Non-first items never show a red point, including recycled objects that showed one
        // before.
        RedPoint.SetActive(false);
    }
    #endregion
}
