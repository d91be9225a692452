/*
 * Holds the duel selections and stages a duel. StartDuel builds hidden models for both roles and
 * enters the chosen scene. From there it chains timed steps: a pooled UI effect with a sound after
 * one second, then, three seconds later, a win or lose cinema clip whose audio is preloaded before
 * the clip and both models are shown. A battle-view-end listener destroys the models and removes
 * the scene. The controller sets the selections and calls CheckDuel before StartDuel; GetDuelView
 * hands out the current models.
 */
using BattleSystem;
using Demo;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.CreateView;
using YoukiaUnity.Resource;
using YoukiaUnity.Scene;
using Youkia;

public class DuelLookManager : MonoBehaviour {

	private RoleView _leftRole;
	private RoleView _rightRole;
	private YoukiaScene _currentScene;

	/// <summary>
	/// Written by the controller, either from saved preferences or from the picker windows.
	/// StartDuel dereferences all three, so it should only run while CheckDuel returns false.
	/// </summary>
	public RoleConfig LeftRole , RightRole;
	public BattleViewConfig SceneViewConfig;
	/// <summary>
	/// Picks the clip path suffix: true loads the "win" clip and false loads the "lose" clip.
	/// </summary>
	public bool DuelResult = true;
	public int AudioBGId;


	private string _uiEffecPath = "Effect/Ui_effect/Dantiao_effect/Dantiao_effect";

	
	/// <summary>
	/// Hosts the manager on a new GameObject and caches the UI effect in the pool ahead of time, so
	/// StartDuel can later load it from there.
	/// </summary>
	public static DuelLookManager CreateInstance()
	{
		GameObject go = new GameObject("DuelLookManager");
		DuelLookManager inst = go.AddComponent<DuelLookManager>();
		
		YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.CacheObjToPool(inst._uiEffecPath , null );
		
		return inst;
	}
	
	public bool CheckDuel()
	{
		// True means the duel is not ready: at least one role or the scene is still null.
		return LeftRole == null || RightRole == null || SceneViewConfig == null;
	}
	
	public void StartDuel()
	{

		// 創建左右面板
		_leftRole =  _createLeftRoleView(LeftRole.id);
		_rightRole = _createRightRoleView(RightRole.id);

		// 切換新場景
		YKApplication.Instance.GetManager<SceneManager>().EnterScene(SceneViewConfig.ScenePath, sc =>
		{
			_currentScene = sc ;
			// Registered once per StartDuel. It destroys both models and nulls the fields, so
			// GetDuelView returns null afterwards, then removes the scene that was entered.
			YKApplication.Instance.GlobalEvent.AddEvent(EBattleEvent.BattleViewEnd, (arg) => { GameObject.Destroy(_leftRole.gameObject); GameObject.Destroy(_rightRole.gameObject); _leftRole = null; _rightRole = null;   YKApplication.Instance.GetManager<SceneManager>().RemoveScene(_currentScene);  } , true);

			// 敗吊效果  

			YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool(_uiEffecPath, (obj) => {
				GameObject uiEffect = (obj as FrameWork.FResourceRefKeeper).gameObject;
				// Places the effect under UI layer 1 without keeping its world position.
				uiEffect.transform.SetParent((Transform)YKApplication.Instance.GetManager<AorUIManager>().GetLayerById(1), false);

				// Timeline: the effect is shown and the sound plays one second after the effect
				// loads. The clip load starts three seconds after that, about four seconds from
				// scene entry.
				YoukiaCore.TimerManager.AddTimer(1f , () => {
					if(uiEffect.activeInHierarchy == false){
						uiEffect.SetActive(true);
					}
					GameAudioManager.Inst.PlaySoundWithConfigID(55);

					YoukiaCore.TimerManager.AddTimer(3 , () => {
						YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("CinemaClips/dantiao/dantiao_" + (DuelResult?"win":"lose"), (obj2) => {
							//防止加载第二次回调过来 界面销毁了
							if(obj == null)
							{
								return ;
							}
							
							if(null == this)
							{
								GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
								return ;
							}

							GameObject go = (obj2 as FrameWork.FResourceRefKeeper).gameObject;
							// The clip stays inactive while PreLoadAudio runs with both role view
							// configs and the scene id. It is activated only in that callback,
							// together with both models.
							go.gameObject.SetActive(false);
							DemoCinemaBridge bridge  =  go.GetComponent<DemoCinemaBridge>();					
							bridge.PreLoadAudio(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(LeftRole.id), YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(RightRole.id), SceneViewConfig.id, () => {
								go.SetActive(true);						

					            (_leftRole as ModelChiefView).AddShadow();
								_leftRole.gameObject.SetActive(true);
								(_rightRole as ModelChiefView).AddShadow();
								_rightRole.gameObject.SetActive(true);

								// Returns the UI effect taken from the pool earlier, once the clip
								// and models are visible.
								YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.PutInPool(obj as FrameWork.FResourceRefKeeper);
							});

						});

					}, true, false, 0);
				}, true, false, 0);
			});
		});


	}

	/// <summary>
	/// Gives the models built by the last StartDuel, or null before any start and after the battle
	/// view ends.
	/// </summary>
	public void GetDuelView(out RoleView leftRoleview , out RoleView rightRoleView)
	{
		leftRoleview = _leftRole;
		rightRoleView = _rightRole;
	}

	private RoleView _createLeftRoleView(long sid)
	{
		// Looks up the role view config by sid and the mount config by its mountId, then builds a
		// chief model with both configs.
		RoleViewConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(sid);
		MountViewConfig mountConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MountViewConfig>(config.mountId);
		RoleView role = ModelChiefView.Create(config.name, config, mountConfig);
		(role as ModelChiefView).ChiefType = config.chiefType;
		
		role.transform.SetParent(this.transform);
		role.gameObject.SetActive(false);
		
		return role;
	}
	
	private RoleView _createRightRoleView(long sid)
	{
		// Builds the model the same way as the left-side builder.
		RoleViewConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(sid);
		MountViewConfig mountConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MountViewConfig>(config.mountId);
		RoleView role = ModelChiefView.Create(config.name, config, mountConfig);	
		(role as ModelChiefView).ChiefType = config.chiefType;
		
		role.transform.SetParent(this.transform);		
		role.gameObject.SetActive(false);
		
		return role;
	}
	

}
