/*
 * Fills one row of the duel hero picker. OnAwake caches the index label and the "Self" ItemPref
 * under the row, and InitData must run after it. InitData writes the row number and shows the role
 * with its name tinted by quality, while level and troops stay hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.Modeling.Animation;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.Core;

public class DuelLookHeroItem : MonoSwitch
{
	private Text mIndex;
	private ItemPref mHeroItemPref;

	private RoleConfig mRoleConfig;
	private int mPosition;
	public override void OnAwake()
	{
		base.OnAwake();
		
		mIndex = transform.Find("Index/Writing").GetComponent<Text>();
		mHeroItemPref = transform.Find("Self").GetComponent<ItemPref>();
	}
	
	public void InitData(int _Index, RoleConfig _RoleConfig)
	{
		mPosition = _Index;
		mRoleConfig = _RoleConfig;
		
		mIndex.text = mPosition.ToString();
		mHeroItemPref.SetData(mRoleConfig);
		mHeroItemPref.ShowLevel(false);
		mHeroItemPref.ShowTroops(false);
		mHeroItemPref.ShowName(true);
		mHeroItemPref.ShowNameColor(GameUtils.GetColorByQuality(mRoleConfig.quality));
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
