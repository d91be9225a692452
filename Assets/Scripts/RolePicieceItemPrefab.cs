/*
 * Fills a role item card from the bag item with the given sid. It shows the name, the held versus
 * required count, and a button that either requests synthesis from the server or shows a float
 * message when too few are held.
 */
using UnityEngine;
using Debug = DebugUtils;
using UnityEngine.UI;
using YoukiaUnity.App;

public class RolePicieceItemPrefab : MonoSwitch
{
	private HeroView m_HeroViewController;//接受本体ui节点指针
	public void InitView(long sid,HeroView controller)
	{
		m_HeroViewController = controller;
		ItemData _itemData = BagManager.Inst.GetItemDataBySid(sid);
		Transform ItemRoot= transform.Find("info/ItemRoot");
		Text mRoleNameTxt = transform.Find("info/bg/Text").GetComponent<Text>();
		mRoleNameTxt.text = _itemData.name;
		CompoundConfig _CompoundConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(_itemData.baseData.roleId);
		bool isCanCompound = BagManager.Inst.CheckItemCountEnough(_CompoundConfig.CostPropArray,false);//是否可以合成
		Text mRequireNumTxt = transform.Find("info/Text").GetComponent<Text>();
		// The required count is the second field of the first cost entry. For example, 12 held
		// against 30 required shows 12/30.
		mRequireNumTxt.text = _itemData.count.ToString()+"/"+_CompoundConfig.CostPropArray[0][1];
		mRequireNumTxt.color = GameUtils.GetColorByQuality(_itemData.baseData.quality);
		Text mBtnTxt= transform.Find("Btn/Text").GetComponent<Text>();
		AorButton mBtn= transform.Find("Btn").GetComponent<AorButton>();
		// Clearing listeners first stops a repeated InitView on the same card from stacking click
		// handlers.
		mBtn.onClick.RemoveAllListeners();
		if (isCanCompound) {
			mBtnTxt.text = Lang.get("Common_Synthesis");
			mBtn.onClick.AddListener(()=>{
				// On the server reply, the awards are parsed, the summon window opens and the cost
				// is removed from the local bag.
				GameNetBase.getNet<HeroNet>().HeroSummon(_itemData.baseData.roleId.ToString(),delegate(object erlArray) {
					RoleConfig m_config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(_itemData.baseData.roleId);
					PlayerModel.Inst.ParseAward(erlArray as ErlArray,2);
					CommonModel.Inst.ShowHeroSummonWindow(m_config,false,true,true,true,"hero");
					BagManager.Inst.RemoveItemDataForConfig(_CompoundConfig.CostPropArray, 1);
				});
			});
		} else {
			mBtnTxt.text = Lang.get("Common_Origin");
			mBtn.onClick.AddListener(()=>{
				PopViewManager.Instance.ShowFloatView(Lang.get("RolePicieceItemPrefab_1"), 0.5f, 0.0f, false);
			});
		}

		ItemPref.LoadPref((GameObject go)=>{
			// The callback may run after this card is destroyed; Unity's overloaded null check
			// skips the fill in that case.
			if (this == null)
				return;
			ItemPref pref = go.GetComponent<ItemPref>();
			if (pref == null)
				pref = go.AddComponent<ItemPref>();
			pref.SetData(_itemData);
		} , ItemRoot, ItemPref.ItemPrefType.role1);
		
	}
}
