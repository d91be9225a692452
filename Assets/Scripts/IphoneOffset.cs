using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Common;

#if false // second copy of IphoneOffsetDir; the build uses IphoneOffsetDir.cs beside this file, whose members the callers use
public enum IphoneOffsetDir
{
	None,
	X,
	Y,
	Z
}
#endif


public class IphoneOffset : MonoSwitch
{
	public IphoneOffsetDir Dir = IphoneOffsetDir.None;
	public RectTransform ThisRect;
	bool mHasInit = false;

	public override void OnAwake()
	{
		base.OnAwake();
	}

	protected override void Initialization()
	{
		base.Initialization();

		ThisRect = transform.GetComponent<RectTransform>();

		Refresh();

		Main.Inst.GlobalEvent.AddEvent(eNameUI.IphoneOffsetChange, RefreshEvent);
	}

	public void Refresh()
	{
	}

	void RefreshEvent(params object[] _Args)
	{
	}

	/// <summary>
	/// 窗口移除后释放
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		Main.Inst.GlobalEvent.RemoveEvent(eNameUI.IphoneOffsetChange, RefreshEvent);
	}
}
