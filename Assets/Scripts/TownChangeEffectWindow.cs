/*
 * Loads the effect prefab chosen by TownChangeEffectModel, parents it under this window stretched
 * to fill it, and closes the window after a fixed 2.88-second timer. Close runs the model's close
 * callback and clears it, closes the window, and sets effectType to end so NeedShowEffect turns
 * false.
 */
using UnityEngine;
using FrameWork;
using LitJson;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using YoukiaUnity.Video;

public class TownChangeEffectWindow : GuiTreeController
{
    public override void OnAwake()
	{
		base.OnAwake();
	}
	protected override void Initialization()
	{
		base.Initialization();
		Main.Inst.GetManager<ResourcesManager>().LoadObject(TownChangeEffectModel.Inst.GetEffectPath(), (object res) => {
			FResourceRefKeeper obj = res as FResourceRefKeeper;
			// The load and the timer may finish after the window is destroyed; these checks stop
			// any work on it.
			if (null == res || null == this || null == gameObject)
			{
				return;
			}
			obj.gameObject.transform.SetParent(transform,false);



			RectTransform rt = obj.gameObject.GetComponent<RectTransform>();
			// Zero offsets make the effect fill its parent's anchor rectangle.
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
			Animator at = obj.gameObject.GetComponent<Animator>();
			float time = 2.88f;
			TimerManager.AddTimer(time,() =>{
				if (null == this || null == gameObject)
				{
					return;
				}
				Close();
			}, true);
		});
	}

	void Close(params object[] arms)
	{
		if (TownChangeEffectModel.Inst.closeCallback != null)
		{
			TownChangeEffectModel.Inst.closeCallback();
			TownChangeEffectModel.Inst.closeCallback = null;
		}
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.TownChangeEffectWindow);
		TownChangeEffectModel.Inst.effectType = TownChangeEffectModel.EffectType.end;

	}
	override protected void OnDestroy()
	{
		base.OnDestroy();
	}
}
