/*
 * Drives a duel preview screen. On awake it loads an audio config asset, caches its child widgets,
 * and makes sure one shared duel manager is registered. It then restores the last result flag,
 * roles and scene from saved preferences. Initialization wires the buttons: the role buttons open
 * a picker window that calls back to refresh the matching side, and the start button hands the
 * choices to the manager, hides this screen until the battle view ends, and saves the choices. The
 * manager holds all selections, so the picker windows and this screen read the same state.
 */
using UnityEngine.UI;
using Youkia;
using YoukiaUnity.GUI;
using UnityEngine;

public class DuelLookController : GuiTreeController
{
	private AorRawImage _leftIcon;
	private AorRawImage _rightIcon;
	private Text _leftName;
	private Text _rightName;
	private Button _startDuel;
	private Button _chooseScene;
	private Button _chooseLeftRole;
	private Button _chooseRightRole;
	private Button _close;
	private Button _chooseAudioBG;
	private Toggle _chooseResult;

	/// <summary>
	/// Taken from the application's manager registry. Every refresh below reads LeftRole, RightRole
	/// and SceneViewConfig from it rather than from this class.
	/// </summary>
	private DuelLookManager _dlm;
	

	public override void OnAwake()
	{
		_ImportConfig<DuelLookAudioBGConfig>("Config/Game/Duel/DuelLookAudioBGConfig");

		// The paths must match the prefab's hierarchy. If a child is renamed, Find returns null
		// and the GetComponent call throws.
		_leftIcon = this.transform.Find("Top/LeftRoleInfo/BoxBG/Image").GetComponent<AorRawImage>();
		_rightIcon = this.transform.Find("Top/RightRoleInfo/BoxBG/Image").GetComponent<AorRawImage>();

		_leftName = this.transform.Find("Top/LeftRoleInfo/RoleInfoBox/Name").GetComponent<Text>();
		_rightName = this.transform.Find("Top/RightRoleInfo/RoleInfoBox/Name").GetComponent<Text>();

		_startDuel = this.transform.Find("StartDuel").GetComponent<Button>();
		_chooseScene = this.transform.Find("ChooseScene").GetComponent<Button>();
		_chooseLeftRole = this.transform.Find("ChooseLeftRole").GetComponent<Button>();
		_chooseRightRole = this.transform.Find("ChooseRightRole").GetComponent<Button>();
		_chooseAudioBG = this.transform.Find("ChooseAudioBG").GetComponent<Button>();
		_close = this.transform.Find("CloseBtn").GetComponent<Button>(); 
		_chooseResult = this.transform.Find("ChooseResult/Toggle").GetComponent<Toggle>();

		// Manager
		if (YoukiaUnity.App.YKApplication.Instance.GetManager<DuelLookManager>() == null)
		{
			// A new manager is registered only when none exists, so reopening this screen reuses
			// the earlier manager and its selections.
			YoukiaUnity.App.YKApplication.Instance.AddManager(DuelLookManager.CreateInstance());
		}
		_dlm = YoukiaUnity.App.YKApplication.Instance.GetManager<DuelLookManager>();

		// Runs last because it writes into _dlm and refreshes the name and icon widgets, which
		// must both be assigned first.
		GetPlayPref();
	}

	protected override void Initialization()
	{
		base.Initialization();

		_chooseLeftRole.onClick.AddListener(() => {
			// The refresh is handed to the picker window as a callback, tagged with the side. When
			// the picker calls it, the refresh reads the role back from the manager.
			YoukiaCore.CallBack callback = () => {
				this.RefreshLeftRole();
			};

			ShowWindowManager.Instance.OpenUI(Def.eWindowType.DuelLookHeroWindow, DuelFightType.Left, callback);
		});

		_chooseRightRole.onClick.AddListener(() => {
			YoukiaCore.CallBack callback = () => {
				this.RefreshRightRole();
			};
			
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.DuelLookHeroWindow ,DuelFightType.Right , callback);
		});

		_chooseScene.onClick.AddListener(() => {
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.DuelLookSceneWindow);
		});

		_chooseAudioBG.onClick.AddListener(() => {
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.DuelLookAudioBGWindow);
		});


		_startDuel.onClick.AddListener(() => {
			// CheckDuel returns true while either role or the scene is still null. The duel starts
			// only when all three are set; otherwise a localized float tip is shown.
			if (!_dlm.CheckDuel())
			{
				// The toggle is copied before StartDuel because the manager picks the win or lose
				// cinema clip from DuelResult.
				_dlm.DuelResult = _chooseResult.isOn;
				_dlm.StartDuel();

				// The screen hides for the battle, and the battle-view-end listener registered
				// next makes it visible again.
				this.gameObject.SetActive(false);

				YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(
					BattleSystem.EBattleEvent.BattleViewEnd,
					(args) => { this.gameObject.SetActive(true); }, true
				);

				// The ids are saved only after a successful start, so the next GetPlayPref
				// restores the last started duel, not the last unfinished selection.
				PlayerPrefsManager.Instance.SetDuelLeftRoleIdLastTime(_dlm.LeftRole.id);
				PlayerPrefsManager.Instance.SetDuelRightRoleIdLastTime(_dlm.RightRole.id);
				PlayerPrefsManager.Instance.SetDuelSceneIdLastTime(_dlm.SceneViewConfig.id);
				PlayerPrefsManager.Instance.SetDuelResultLastTime(_dlm.DuelResult);
			}
			else
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("DuelLookController_1"));
			}
		});


		_close.onClick.AddListener(() => {
			// Clears the resource pool, then returns to the main page behind a loading screen. The
			// loading-complete event is dispatched only after the main page is opened.
			YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.CleanPool();
			YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Stage.StageManager>().CurrentStage.ShowLoading( ()=> {
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage);
				YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);
			});

		});

		// Without a login the close button is hidden and the launcher is signalled as complete.
		if(GameNetBase.isLogin==false)
		{
			_close.gameObject.SetActive(false);
			YoukiaUnity.App.Reflection2.LauncherComplete();
		}
	}

	public void RefreshLeftRole()
	{
		_leftName.text = _dlm.LeftRole.name;
		_leftIcon.LoadImage(_dlm.LeftRole.icon);
	}

	public void RefreshRightRole()
	{
		_rightName.text = _dlm.RightRole.name;
		_rightIcon.LoadImage(_dlm.RightRole.icon);
	}


	private void GetPlayPref()
	{
		_dlm.DuelResult = PlayerPrefsManager.Instance.GetDuelResultLastTime();
		
		// A stored id of -1 skips the restore and leaves the field unset, so CheckDuel keeps
		// blocking the start until the player chooses.
		if(PlayerPrefsManager.Instance.GetDuelLeftRoleIdLastTime() != -1)
		{
			_dlm.LeftRole = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(PlayerPrefsManager.Instance.GetDuelLeftRoleIdLastTime());
			this.RefreshLeftRole();
		}
		if(PlayerPrefsManager.Instance.GetDuelLeftRoleIdLastTime() != -1)
		{
			_dlm.RightRole = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(PlayerPrefsManager.Instance.GetDuelRightRoleIdLastTime());
			this.RefreshRightRole();
		}
		if(PlayerPrefsManager.Instance.GetDuelLeftRoleIdLastTime() != -1)
		{
			_dlm.SceneViewConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<BattleViewConfig>(PlayerPrefsManager.Instance.GetDuelSceneIdLastTime());
		}
	}

	/// <summary>
	/// Loads the text asset at path, parses its text into configs of type T, then invokes call if
	/// one was given.
	/// </summary>
	private void _ImportConfig<T>( string path , YoukiaCore.CallBack call = null ) where T : YoukiaCore.Config
	{
		YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(path, (obj) => {
			//防止加载第二次回调过来 界面销毁了
			if(obj == null)
			{
				return;
			}
			
			// Unity's overloaded equality makes this true once the component has been destroyed.
			// In that case the loaded keeper object is destroyed instead of being imported.
			if(null == this)
			{
				GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
				return;
			}

			FrameWork.FResourceRef objRef = obj as FrameWork.FResourceRef;

			TextAsset textAsset = objRef.Asset as TextAsset;

			YoukiaCore.ConfigManager.Instance.ImportStrInfo<T>(textAsset.text);

			if (null != call)
			{
				call();
			}
		});
	}


}
