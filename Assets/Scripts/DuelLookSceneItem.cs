/*
 * Fills one row of the duel scene picker. OnAwake caches the index, name and description labels,
 * and InitData, which must run after it, shows the row number, the scene name and, in the
 * description label, the scene path.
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

public class DuelLookSceneItem : MonoSwitch
{
	private Text mIndex;
	private Text mName;
	private Text mDesc;

	private BattleViewConfig mSceneConfig;
	private int mPosition;
	public override void OnAwake()
	{
		base.OnAwake();
		
		mIndex = transform.Find("Index/Writing").GetComponent<Text>();
		mName = transform.Find("Name").GetComponent<Text>();
		mDesc = transform.Find("Desc").GetComponent<Text>();
	}
	
	public void InitData(int _Index, BattleViewConfig _SceneConfig)
	{
		mPosition = _Index;
		mSceneConfig = _SceneConfig;
		
		mIndex.text = mPosition.ToString();
		mName.text = mSceneConfig.SceneName;
		mDesc.text = mSceneConfig.ScenePath;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
