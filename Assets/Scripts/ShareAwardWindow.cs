/*
 * Shows the rewards for sharing before the player confirms. It reads the push action from the
 * ShareEditorWindow start arguments and lays out one item per configured award. On confirm it
 * subscribes to both SDK share results, then invokes the action. Either result, or the close
 * button, closes the window and dispatches its close event.
 */
using System;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using UnityEngine.UI;

public class ShareAwardWindow : GuiTreeController
{
	private AorButton m_closeBtn;
	private AorButton m_sureBtn;
	private GameObject m_Prefab;
	private Text m_shareTipText;
	private GridLayoutGroup m_panel;

	private Action _pushAction;

	protected override void Initialization()
	{
		base.Initialization();

		m_closeBtn = transform.Find("Confirm/Btn_Close").GetComponent<AorButton>();
		m_sureBtn = transform.Find("Confirm/Btn_Sure").GetComponent<AorButton>();
		m_Prefab = transform.Find("Confirm/ResourcePrefab").gameObject;
		m_shareTipText = transform.Find("Confirm/Lbl_Tip").GetComponent<Text>();
		m_panel = transform.Find("Confirm/Panel").GetComponent<GridLayoutGroup>();

		object[] objects = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ShareEditorWindow);
		// Index 0 holds the Action that sends the share request to the SDK.
		_pushAction = (Action)objects[0];

		m_closeBtn.onClick.AddListener(OnClose);
		m_sureBtn.onClick.AddListener(OnSure);

		ShareAwardConfig config = ShareAwardConfig.GetConfig();
		// Awards and AwardCounts are parallel arrays. On a length mismatch no items are built,
		// although both buttons are already wired.
		if (config.AwardCounts.Length != config.Awards.Length)
		{
			Log.Error ("分享的物品数量不一致！");
			return;
		}

		// Three awards get a spacing of 60 and four get 32; other counts keep the grid's own
		// spacing.
		if (config.Awards.Length == 3)
		{
			m_panel.spacing = new Vector2(60, 0);
		}

		if (config.Awards.Length == 4)
		{
			m_panel.spacing = new Vector2(32, 0);
		}

		for (int i = 0, imax = config.Awards.Length; i < imax; i++)
		{
			GameObject box = GameUtils.addChild(m_Prefab, m_panel.transform, true);
			box.GetComponent<ItemPref>().SetData(ItemData.GetNewItemData( config.Awards[i],null,(int)config.AwardCounts[i]), true);
		}
	}

	private void OnClose()
	{
		ShowWindowManager.Instance.CloseUI(Def.eWindowType.ShareEditorWindow);
		Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShareEditorWindow_Close);
	}

	private void OnSure()
	{
		// The handlers are added before invoking the action, so a result event cannot arrive
		// before they exist.
		YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.ShareSuccess, OnShared);
        YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.ShareFail, OnShared);

        _pushAction.Invoke();
	}

	private void OnShared(params object[] args)
	{
		OnClose();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.ShareSuccess, OnShared);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.ShareFail, OnShared);
    }
}
