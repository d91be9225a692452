/* 
 * 挂在任意节点下，加载相应资源
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI;
using YoukiaUnity.App;

/// <summary>
/// Attach to any node. On Initialization it picks a prefab path from loadType, loads that prefab
/// from the pool and parents it under this node.
/// </summary>
public class CommonLoadParent : MonoSwitch
{
	public enum LoadType
	{
		MoneyTitle4,
		MoneyTitle2,
		ResTitile,
		TencentRmb,
		TencentRmbNoBtn,
		CrossResTitile,
	}

	public LoadType loadType;
	RectTransform rect;
	/// <summary>
	/// When true, this flag is copied to the loaded view for TencentRmb, MoneyTitle2, MoneyTitle4
	/// and ResTitile. A ResTitile that GetLoadPath rewrote to CrossResTitile matches no branch, so
	/// the flag is not passed on.
	/// </summary>
	public bool IsNeedAjustVipViewMoneyTitlePos = false;
	public override void OnAwake ()
	{
		base.OnAwake ();
		rect = GetComponent< RectTransform> ();
	}

	protected override void Initialization ()
	{
		base.Initialization ();

		string path = GetLoadPath ();
		// A null path means nothing to load, for example the recharge types when recharge or coin
		// display is off.
		if (path == null)
			return;
		// This runs after GetLoadPath, so a ResTitile already turned into CrossResTitile skips the
		// repositioning.
		ResetPosition ();
		AorUIAssetLoader.LoadPrefabFromPool ( path, (GameObject go) => {
			// The pooled load can finish after this component is destroyed. In that case the new
			// object is destroyed rather than left orphaned.
			if( this == null || base.gameObject == null)
			{
				Destroy(go.gameObject);
				return;
			}
		
			// Passing false keeps the prefab's local layout instead of preserving its world
			// position.
			go.transform.SetParent(base.transform,false);
			// 设置移除VIP隐藏区域标题
			if(IsNeedAjustVipViewMoneyTitlePos){
				if(loadType == LoadType.TencentRmb){
					TencentResView trv = go.GetComponent<TencentResView>();
					if(trv != null){
						trv.IsNeedAjustVipViewMoneyTitlePos = true;
					}
				}else if(loadType == LoadType.MoneyTitle2 || loadType == LoadType.MoneyTitle4){
					MoneyTitleView mtv = go.GetComponent<MoneyTitleView>();
					if(mtv != null){
						mtv.IsNeedAjustVipViewMoneyTitlePos = true;
					}
				}else if(loadType == LoadType.ResTitile){
					ResTitleView rtv = go.GetComponent<ResTitleView>();
					if(rtv != null){
						rtv.IsNeedAjustVipViewMoneyTitlePos = true;
					}
				}
			}
		} );
	}

	private void ResetPosition ()
	{
		if (loadType != LoadType.ResTitile)
			return;
		// Anchors to the top-right corner: a 500 by 40 box centred 400 units left of and 18 below
		// that corner.
		rect.anchorMin = new Vector2 (1, 1);
		rect.anchorMax = new Vector2 (1, 1);
		rect.pivot = new Vector2 (0.5f, 0.5f);
		rect.anchoredPosition = new Vector2 (-400, -18);
		rect.sizeDelta = new Vector2 (500, 40);
	}

	string GetLoadPath ()
	{
		string path = null;
		// This overwrites the serialized field, so in cross-server state ResTitile stays
		// CrossResTitile for the rest of the component's life.
		if(CrossBattleModel.Inst.IsInServer && loadType == LoadType.ResTitile){
			loadType = LoadType.CrossResTitile;
		}
		switch (loadType) {
		case LoadType.MoneyTitle2:
			path = "TSUprefabs/Common/MoneyTitle2";
			break;
		case LoadType.MoneyTitle4:
			path = "TSUprefabs/Common/MoneyTitle4";
			break;
		case LoadType.ResTitile:
			path = "TSUprefabs/Common/ResTitleN";
			break;
		case LoadType.TencentRmb:
			if(Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
				path = "TSUprefabs/Common/TencentRmb";
			break;
		case LoadType.TencentRmbNoBtn:
			if(Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
				path = "TSUprefabs/Common/TencentRmbNoBtn";
			break;
		case LoadType.CrossResTitile:
			path = "TSUprefabs/Common/CrossResTitleN";
			break;
		}
		return path;
	}
}
