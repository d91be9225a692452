/*
 * Lazily created singleton holding the state of the town-change effect window: which effect to
 * show, the callbacks to run and an auto-close flag. Callers set effectType and a callback, then
 * open the window, which loads GetEffectPath.
 */
using YoukiaCore;

public class TownChangeEffectModel
{
	private static TownChangeEffectModel instance;
	public CallBack EventUpcallback;
	public bool autoClose;

	public enum EffectType
	{
		GongChengShengLi = 0,
		
		end = 1
	}

	public EffectType effectType;

	public CallBack closeCallback;
	public static TownChangeEffectModel Inst
	{
		get
		{
			if (instance == null)
			{
				instance = new TownChangeEffectModel();
			}
			return instance;
		}
	}
	public void OpenPanel(CallBack _eventUpcallback,bool _autoClose = true)
	{
		EventUpcallback = _eventUpcallback;
		autoClose = _autoClose;
		ShowWindowManager.Instance.OpenUI(Def.eWindowType.TownChangeEffectWindow);
	}

	public bool NeedShowEffect
	{
		// Becomes false once the window's Close sets effectType to end.
		get => effectType != EffectType.end;
	}
	

	public void OpenEffectPanel(CallBack _callback)
	{
		closeCallback = _callback;
		ShowWindowManager.Instance.OpenUI(Def.eWindowType.TownChangeEffectWindow);
	}

	public string GetEffectPath()
	{
		string path = null;
		switch (effectType)
		{
			case EffectType.GongChengShengLi:
				path = "Effect/Ui_effect/gonglvchenggong_effect/gonglvchenggong_effect";;
				break;
			default:
				break;
		}

		// null for end or for any type without a case.
		return path;
	}
}
