/*
 * Lets the player spend role-experience items from the bag on one role. OnShowWindow clears the
 * pending tally, shows the role's level and experience, and loads one item cell for each role_Exp
 * goods item. Each click or long press on a cell adds one unit to m_costDic, adds that item's
 * experience to the role's local Exp and lowers the item count, removing the cell at zero. The
 * close button sends the tally to HeroNet.UPExp and removes the items from the bag only in that
 * request's callback. The RoleExpUpdate listener is added in Initialization and removed only by
 * the close button.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI;

public class AddExpWindow : GuiTreeController
{
	[SerializeField]private AorButton m_closeBtn;
	private GridLayoutGroup m_GridLayoutGroup;

	protected override void Initialization(){
		base.Initialization ();

		//关闭
		m_closeBtn.onClick.AddListener (()=>{
			this.GetComponent<AorWindowBase>().Close(null);
			YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleExpUpdate,RoleExpUpdate);
			string rolist="";
			var nums = new int[m_costDic.Count];
			m_costDic.Values.CopyTo(nums, 0);
			var cost = new List<ItemData>();
			foreach (var kvp in m_costDic) {
				// Builds a flat id,count list; for example, {101:3, 102:1} becomes "101,3,102,1,"
				// and the trailing comma is trimmed below.
				rolist+=kvp.Key.ToString()+",";
				rolist+=kvp.Value;
				rolist+=",";
				cost.Add(ItemData.GetNewItemData(kvp.Key, null, kvp.Value));
			}
			rolist=rolist.TrimEnd(',');
			// The string is empty when nothing was consumed, and then no request is sent.
			if (!string.IsNullOrEmpty (rolist)) {
				GameNetBase.getNet<HeroNet> ().UPExp (m_RoleData.uid,rolist,()=>{
					//升经验之后再移除物品
					BagManager.Inst.RemoveItemData(cost,true);
				});
			}
		});
		YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleExpUpdate,RoleExpUpdate);
	}

	void RoleExpUpdate(params object[] args){
		// The event carries a role uid in args[1], so only updates for the displayed role redraw.
		if (args [1].ToString ().Equals (m_RoleData.uid)) {
			UpdateView (m_RoleData);
		}
	}

	void UpdateView(RoleData _roleData){
		Text lvTxt = transform.Find ("Window#/role/lv").GetComponent<Text> ();//等级
		Slider exp = transform.Find ("Window#/Sld_Exp").GetComponent<Slider>();//经验条
		Text expTxt = transform.Find("Window#/Sld_Exp/Lbl_Exp").GetComponent<Text>();//经验数值
		lvTxt.text = "Lv " + _roleData.Lv;
		// Config Exp values are cumulative thresholds, so the previous level's value is
		// subtracted. For example, at Lv 3 with config(2)=300, config(3)=700 and Exp=450, the
		// label reads "150/400" and the slider is 0.375.
		long lastStepExp=0;
		if (_roleData.Lv > 1) {
			var baseExpConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig> (_roleData.Lv-1);
			lastStepExp=baseExpConfig.Exp;
		}
		var expConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig> (_roleData.Lv);
		expTxt.text =  (_roleData.Exp-lastStepExp)+ "/" + (expConfig.Exp-lastStepExp);//每升一级经验值即为此等级的总经验值
		exp.value = (float)(_roleData.Exp-lastStepExp) / (float)(expConfig.Exp-lastStepExp);//经验条比例 = 当前经验值 / 此等级总经验值
	}
	private Dictionary<long, int> m_costDic = new Dictionary<long, int>();
	private RoleData m_RoleData;
	public void OnShowWindow(RoleData _roleData){
		// Clearing the tally stops counts from an earlier showing from being sent again.
		m_costDic.Clear ();
		m_RoleData = _roleData;
		UpdateView (_roleData);
		//角色
		AorRawImage icon = transform.Find ("Window#/role/icon").GetComponent<AorRawImage> ();//图片
		Text name = transform.Find ("Window#/role/name").GetComponent<Text> ();//名字
		icon.LoadImage(_roleData.baseConfig.icon,null);
		name.text = _roleData.baseConfig.name;	//名字
		//道具
		m_GridLayoutGroup = transform.Find("Window#/Grid").GetComponent<GridLayoutGroup>();
		GameUtils.ClearChildren (m_GridLayoutGroup.transform);
		var list = BagManager.Inst.GetItemListWithBagTypeAndChildType (ItemBagType.goods, ItemChildType.role_Exp);
		for (int i = 0; i < list.Count; i++) {
			// The item is copied into a per-iteration local so each asynchronous load callback
			// binds its own item.
			var index=i;
			var _itemdata = list [index];
			ItemPref.LoadPref (delegate(GameObject go) {
				// The prefab can finish loading after this window is destroyed, and Unity's null
				// check catches that.
				if(this==null){
					return;
				}
				go.transform.localScale=Vector3.one*0.8f;
				ItemPref _ItemPref = go.GetComponent<ItemPref>();
				_ItemPref.SetData(_itemdata,false,false);
				_ItemPref.SetClick(delegate(GameObject _go) {
					if(_itemdata.count>0){
						if(!m_costDic.ContainsKey(_itemdata.baseData.id)){
							m_costDic.Add(_itemdata.baseData.id,1);
						}else{
							var _costNumber = m_costDic[_itemdata.baseData.id];
							_costNumber++;
							m_costDic[_itemdata.baseData.id] = _costNumber;
						}							
						// The first entry of propValue is read as the experience one unit grants;
						// this only changes the local RoleData.
						_roleData.Exp+=GameUtils.Str2Int(_itemdata.baseData.propValue[0][0]);
						_itemdata.count--;
						if(_itemdata.count==0){
							// list is shared by every cell's closures, so a used-up item is
							// removed from it before its cell is destroyed.
							list.RemoveAt(list.IndexOf(_itemdata));
							GameObject.Destroy(_ItemPref.gameObject);
						}else{
							_ItemPref.UpdateCount(_itemdata);
						}
					}
				},true);
				// A long press repeats exactly the single-click consumption.
				_ItemPref.SetLongPress(() => {
					if(_itemdata.count>0){
						if(!m_costDic.ContainsKey(_itemdata.baseData.id)){
							m_costDic.Add(_itemdata.baseData.id,1);
						}else{
							var _costNumber = m_costDic[_itemdata.baseData.id];
							_costNumber++;
							m_costDic[_itemdata.baseData.id] = _costNumber;
						}							
						_roleData.Exp+=GameUtils.Str2Int(_itemdata.baseData.propValue[0][0]);
						_itemdata.count--;
						if(_itemdata.count==0){
							list.RemoveAt(list.IndexOf(_itemdata));
							GameObject.Destroy(_ItemPref.gameObject);
						}else{
							_ItemPref.UpdateCount(_itemdata);
						}
					}
				});
			}, m_GridLayoutGroup.transform, ItemPref.ItemPrefType.prop);
		}
	}
}
