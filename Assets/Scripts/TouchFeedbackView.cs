/*
 * Plays a touch-ripple particle effect where the user taps on Android and iPhone builds. Start
 * loads the effect prefab once and parents it under this object. Update tracks the first touch to
 * tell taps from drags, and it hides the effect three seconds after it was last shown.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI;
using FrameWork;
using YoukiaCore;

public class TouchFeedbackView : MonoBehaviour
{
	ParticleSystem effect = null;
	Camera _camera;
	Vector2 endPosition = Vector2.zero;//滑动的距离

	float beginTime;
	void Start ()
	{
		_camera = Main.Inst.GetManager<AorUIManager> ().UICamera;

		// If this component was destroyed before the load finished, the loaded instance is
		// destroyed instead of being attached.
		Main.Inst.GetManager<ResourcesManager> ().LoadObject ("Effect/Ui_effect/chumofankui_effect/chumofankui_effect", (o) => {
			if (o == null) {
				return;
			}
			if (this == null) {
				Destroy((o as FResourceRefKeeper).gameObject);
				return;
			}
			var node = (FResourceRefKeeper)o;
			node.transform.SetParent (this.transform, false);
			effect = node.transform.Find("effect/Particle").GetComponent<ParticleSystem>();
			effect.transform.parent.gameObject.SetActive(false);
		});
	}
	void Update ()
	{
		if (effect != null && effect.gameObject.activeSelf) 
		{
			// beginTime is set by ShowEffect, so each new tap restarts the three-second window.
			if(Time.time - beginTime >= 3)
			{
				effect.transform.parent.gameObject.SetActive(false);
			}
		}

		// Only these two platforms are handled, so mouse clicks in the editor or on desktop show
		// nothing.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			if (Input.touchCount > 0) 
			{
				Touch touch = Input.GetTouch (0);
				//开始触摸
				if(touch.phase==TouchPhase.Began)
				{
					//初始化设定滑动距离为0
					endPosition = Vector2.zero;
				}
				//滑动
				else if(touch.phase==TouchPhase.Moved)
				{
					endPosition += touch.deltaPosition;
				}
				else if(touch.phase==TouchPhase.Ended)
				{
					// The summed movement decides the case: deltas (4,3) and (3,4) total (7,7),
					// about 9.9 pixels, which still counts as a tap.
					if(endPosition.magnitude < 10)//点击而不是滑动
					{
						ShowEffect(touch.position);
					}
				}
			}
		}
	}

	void ShowEffect (Vector3 screenPoint) 
	{
		if(effect == null)
		{
			return;
		}
		// The UI camera converts the screen point to a world position, and z is then zeroed.
		Vector3 worldpos = _camera.ScreenToWorldPoint(screenPoint);
		worldpos.z = 0;//z写什么都可以，因为平行投影的区别
		effect.transform.parent.gameObject.SetActive(true);
		effect.transform.parent.position = worldpos;
		effect.Stop(true); 
		effect.Play(true); 

		beginTime = Time.time;
	}
}
