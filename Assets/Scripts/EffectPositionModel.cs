/*
 * A lazily created singleton that holds UI effect helpers. It maps resource types to screen points
 * where reward effects fly (head area, resource bar or bag), owns a floating effect layer and a
 * layer under the UI camera, and tracks objects that are toggled when a graphics-obstruction event
 * fires. It also keeps a weather state whose setter broadcasts a change event; the constructor
 * sets it and registers a TimerManager timer that calls it again. ShowEffect plays a pooled touch
 * effect at a screen point and destroys it on a one-second timer. Dispose unregisters the event
 * and the timer and clears the instance, so the next Inst access builds a fresh one.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;
using YoukiaGame;

public class EffectPositionModel : ModelBase
{
	#region static 变量和方法
	private static EffectPositionModel mInst = null;
	
	public static EffectPositionModel Inst{
		get{
			if(mInst == null)
			{
				mInst = new EffectPositionModel();
			}
			return mInst;
		}
	}

	private MajorCityWeatherState mMajorCityWeather = MajorCityWeatherState.Sunshine;

	/// <summary>
	/// The setter dispatches MajorCityWeatherChange on every assignment, even when the value is
	/// unchanged.
	/// </summary>
	public MajorCityWeatherState MajorCityWeather
	{
		get{
			return mMajorCityWeather;
		}
		set{
			mMajorCityWeather = value;
			YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MajorCityWeatherChange);
		}
	}

	/// <summary>
	/// Runs from the constructor and from the TimerManager timer; each call assigns through the
	/// property, so listeners receive a change event.
	/// </summary>
	private void RandomMajorCityWeatherState()
	{
		bool mIsRain = UnityEngine.Random.Range (0, 100) >= 50;
		MajorCityWeather = MajorCityWeatherState.Sunshine;
	}

	public void Init()
	{
	}
	#endregion

	#region 界面坐标系变化
	private UnityEngine.EventSystems.EventSystem AllEventSystem = null;

	private AorUIManager UIManager = null;

	public RectTransform SubTopFloatLayer;
	public Transform UICameraLayer;//让这个层级UICamera的下一层级进行渲染,让其位于3D地图上方

	/// <summary>
	/// Objects whose active state follows the obstruction event; they are added and removed through
	/// the two ...11 methods below.
	/// </summary>
	private List<GameObject> mNeedCloseWhenNotInMajorCity = null;
	private ParticleSystem HintEffect;
	#endregion


	#region 资源信息

	private Vector2 mHeadEffectAnchorPoint = Vector2.zero;
	private Dictionary<ResType ,Vector2 > mResEffectAnchorPoint = null;
	private Vector2 mBagEffectAnchorPoint = Vector2.zero;
	private Vector2 mCardEffectAnchorPoint = Vector2.zero;

	private List<ResType> mHeadResType = null;
	private List<ResType> mResResType = null;
	private List<ResType> mBagResType = null;

	/// <summary>
	/// Each anchor is converted from a normalized viewport point through the UI camera on first
	/// read and then cached; for example, a 1280x720 viewport turns (0.0719, 0.8373) into about
	/// (92, 603). Zero marks a value not yet computed, and a cached value does not follow later
	/// screen-size changes.
	/// </summary>
	public Vector2 HeadEffectAnchorPoint
	{
		get{
			if (mHeadEffectAnchorPoint == Vector2.zero) 
			{
				mHeadEffectAnchorPoint = YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.07187495f, 0.8372791f));
			}
			return mHeadEffectAnchorPoint;
		}
	}
	/// <summary>
	/// Built once on first read. Each *_Safe type maps to the same point as its plain type, and
	/// Money and Rmb sit higher on the screen. The keys match exactly the ten entries of
	/// mResResType.
	/// </summary>
	public Dictionary<ResType,Vector2> ResEffectAnchorPoint
	{
		get{
			if (mResEffectAnchorPoint == null) 
			{
				mResEffectAnchorPoint = new Dictionary<ResType, Vector2>()
				{
					{ResType.Res_Forage, YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.5046093f, 0.8844705f))},
					{ResType.Res_Wood,YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.61375f, 0.8844705f))},
					{ResType.Res_Mineral,YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.72125f, 0.8844705f))},
					{ResType.Res_Iron,YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.8211719f, 0.8844705f))},
					{ResType.Res_Forage_Safe, YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.5046093f, 0.8844705f))},
					{ResType.Res_Wood_Safe,YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.61375f, 0.8844705f))},
					{ResType.Res_Mineral_Safe,YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.72125f, 0.8844705f))},
					{ResType.Res_Iron_Safe,YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.8211719f, 0.8844705f))},
					{ResType.Res_Money, YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.1382812f, 0.9621974f))},
					{ResType.Res_Rmb, YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(
							new Vector2(0.2578125f, 0.9608094f))}
			    };
			}
			return mResEffectAnchorPoint;
		}
	}
	public Vector2 BagEffectAnchorPoint
	{
		get{
			if (mBagEffectAnchorPoint == Vector2.zero) 
			{
				mBagEffectAnchorPoint = YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.628125f, 0.2085242f));
			}
			return mBagEffectAnchorPoint;
		}
	}
	public Vector2 CardEffectAnchorPoint
	{
		get{
			if (mCardEffectAnchorPoint == Vector2.zero) 
			{
				mCardEffectAnchorPoint = YKApplication.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.9015625f, 0.7928638f));
			}
			return mCardEffectAnchorPoint;
		}
	}

	/// <summary>
	/// The head list is checked first, then the resource list, and any other type falls back to the
	/// bag point, including types in none of the three lists. Because the dictionary keys equal
	/// mResResType, the index lookup always finds its key.
	/// </summary>
	public Vector2 GetResFlyScreenPosition(ResType _ResType)
	{
		Vector2 mTargetPoint = Vector2.zero;
		if (mHeadResType.Contains (_ResType)) {
			mTargetPoint = HeadEffectAnchorPoint;
		} else if (mResResType.Contains (_ResType)) {
			mTargetPoint = ResEffectAnchorPoint[_ResType];
		} else {
			mTargetPoint = BagEffectAnchorPoint;
		}
		return mTargetPoint;
	}

	public bool IsInHeadType(ResType _ResType)
	{
		return mHeadResType.Contains (_ResType);
	}

	public bool IsInResType(ResType _ResType)
	{
		return mResResType.Contains (_ResType);
	}

	public bool IsInBagType(ResType _ResType)
	{
		return mBagResType.Contains (_ResType);
	}
	#endregion

	/// <summary>
	/// Private, so only Inst creates the model. The type lists are filled first. The layers are
	/// then created through the UI manager, and GameObject.Find needs a scene object named
	/// EventSystem, otherwise the GetComponent call throws.
	/// </summary>
	private EffectPositionModel()
	{
		mHeadResType = new List<ResType> () 
		{
			ResType.Res_Pvp,
			ResType.Res_Pve,
			ResType.Res_CardSoul,
			ResType.Res_Feats,
			ResType.Res_Wisdom,
			ResType.Res_Exp,
			ResType.Res_VipExp,
			ResType.Res_Sense
		};
		
		mResResType = new List<ResType> ()
		{
			ResType.Res_Wood,
			ResType.Res_Forage,
			ResType.Res_Iron,
			ResType.Res_Mineral,
			
			ResType.Res_Wood_Safe,
			ResType.Res_Forage_Safe,
			ResType.Res_Iron_Safe,
			ResType.Res_Mineral_Safe,			
			
			ResType.Res_Money,
			ResType.Res_Rmb,
		};
		
		mBagResType = new List<ResType> () 
		{
			ResType.Null,
			ResType.Res_SociatyExp,
			ResType.Res_SociatyContribute
		};

		mNeedCloseWhenNotInMajorCity = new List<GameObject> ();
		SubTopFloatLayer = YKApplication.Instance.GetManager<AorUIManager>().AddSubFloatingLayer ("EffectLayer", true);
		UICameraLayer = GameUtils.NewTransform("UICameraLayer", YKApplication.Instance.GetManager<AorUIManager>().UICamera.transform);
		UICameraLayer.gameObject.SetActive (true);

		RandomMajorCityWeatherState ();

		YKApplication.Instance.GlobalEvent.AddEvent (GameEvent.GraphicsDrawObstructionChange, OnGraphicDrawObstructionChange);

		UIManager = YKApplication.Instance.GetManager<AorUIManager> ();
		AllEventSystem = UnityEngine.GameObject.Find ("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem> ();

		// Schedules RandomMajorCityWeatherState with an interval argument of 3600; Dispose removes
		// it.
		TimerManager.AddTimer (3600, RandomMajorCityWeatherState, false, false, 0);
	}

	/// <summary>
	/// The last visibility value from the obstruction event; it stays false until the first event,
	/// so objects registered before then start hidden.
	/// </summary>
	bool isShow;
	/// <summary>
	/// The first argument is parsed through its string form, so it must be a bool or a
	/// "True"/"False" string. Obstruction hides UICameraLayer and every registered object.
	/// </summary>
	private void OnGraphicDrawObstructionChange(params object[] _Args)
	{
		bool _IsObstruction = bool.Parse (_Args [0].ToString ());
		isShow = !_IsObstruction;
		if (UICameraLayer != null) {
			UICameraLayer.gameObject.SetActive (!_IsObstruction);
		}

		for (int i = 0; i < mNeedCloseWhenNotInMajorCity.Count; i++) {
			mNeedCloseWhenNotInMajorCity[i].SetActive(!_IsObstruction);
		}
	}

	/// <summary>
	/// Adds the object without a duplicate check and applies the current visibility to it at once.
	/// </summary>
	public void AddToNeedCloseWhenNotInMajorCity11(GameObject _GameObject)
	{
		if (_GameObject != null) {
			mNeedCloseWhenNotInMajorCity.Add (_GameObject);
			_GameObject.SetActive (isShow);
		}
	}

	public void RemoveFromNeedCloseWhenNotInMajorCity11(GameObject _GameObject)
	{
		if (_GameObject == null) 
		{
			return;
		}
		// Walks backward so RemoveAt does not skip entries; it also prunes destroyed entries met
		// before the match and stops after the first match.
		for (int i = mNeedCloseWhenNotInMajorCity.Count - 1; i >= 0; i--) 
		{
			if (mNeedCloseWhenNotInMajorCity[i] == null) {
				mNeedCloseWhenNotInMajorCity.RemoveAt(i);
			}else if (mNeedCloseWhenNotInMajorCity [i].Equals (_GameObject)) {
				mNeedCloseWhenNotInMajorCity.RemoveAt (i);
				return;
			}
		}
	}

	/// <summary>
	/// Turns input handling on or off for the whole UI event system.
	/// </summary>
	public void SetEventSystemState(bool _IsEnable)
	{
		if (AllEventSystem != null)
		{
			AllEventSystem.enabled = _IsEnable;
		}
	}

	/// <summary>
	/// Loads the effect asynchronously from the pool. If the load returns null, nothing is shown
	/// and _FinishCallBack is never called. Otherwise the callback parents the effect under
	/// SubTopFloatLayer, places it at the screen point converted by the UI camera, and later
	/// destroys it and invokes _FinishCallBack.
	/// </summary>
	public void ShowEffect(Vector3 screenPoint,CallBack _FinishCallBack = null)
	{
		AorUIAssetLoader.LoadPrefabFromPool ("Effect/Ui_effect/chumofankui_effect/chumofankui_effect", (o) => {
			if (this == null) {
				return;
			}
			if (o == null) {
				return;
			}
			HintEffect = o.transform.Find("effect/Particle").GetComponent<ParticleSystem>();
			o.transform.SetParent(SubTopFloatLayer);
			// Deactivating, reactivating, then calling Stop and Play restarts the particles from
			// their beginning at the new spot.
			HintEffect.transform.parent.gameObject.SetActive(false);
			
			Vector3 worldpos = UIManager.UICamera.ScreenToWorldPoint(screenPoint);
			worldpos.z = 0;
			HintEffect.transform.parent.gameObject.SetActive(true);
			HintEffect.transform.parent.position = worldpos;
			HintEffect.Stop(true); 
			HintEffect.Play(true); 
			
			TimerManager.AddTimer (1, ()=>{
				if(HintEffect != null && HintEffect.transform.parent != null)
				{
					UnityEngine.Object.Destroy(HintEffect.transform.parent.gameObject);
				}
				if (_FinishCallBack != null) {
					_FinishCallBack();	
				}
			}, true, false, 0);
		});
	}

	/// <summary>
	/// Clearing mInst lets a later Inst call construct a new model, which registers the event and
	/// timer again.
	/// </summary>
	public override void Dispose ()
	{
		base.Dispose ();
		mNeedCloseWhenNotInMajorCity.Clear ();
		mInst = null;
		YKApplication.Instance.GlobalEvent.RemoveEvent (GameEvent.GraphicsDrawObstructionChange, OnGraphicDrawObstructionChange);
		TimerManager.RemoveTimer (RandomMajorCityWeatherState);
	}
}
