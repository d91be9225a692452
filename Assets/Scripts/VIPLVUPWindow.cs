/*
 * Shows the VIP level-up popup. OnAwake caches its labels, list container, row template and close
 * button. Initialization then reads the player's current VIP level and the close callback passed
 * as the window's first start argument, and builds the list. Each description pair for the new
 * level becomes a copied row. Closing runs that callback before it closes the window and clears
 * the player's level-up flag.
 */
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;

public class VIPLVUPWindow : GuiTreeController
{
	private AorWindowBase mThisWindowBase;
	private Text mOldLV;
	private Text mNewLV;
	private Transform mContent;
	private GameObject mItemPref;
	private AorButton mCloseBtn;
	private int mCurrentVIPLV;
	private CallBack mCloseCallBack;
	
	public override void OnAwake ()
	{
		base.OnAwake ();
		mThisWindowBase = GetComponent<AorWindowBase> ();
		mOldLV = transform.Find ("Content/VIPChange/Arrow/CurrentVIPLV").GetComponent<Text> ();
		mNewLV = transform.Find ("Content/VIPChange/Arrow/NextVIPLV").GetComponent<Text> ();
		mContent = transform.Find ("Content/ScrollRect/Content");
		mItemPref = transform.Find ("Content/ScrollRect/ItemPref").gameObject;
		mCloseBtn = transform.Find ("CloseBtn").GetComponent<AorButton> ();
	}
	
	protected override void Initialization ()
	{
		base.Initialization ();
		mCloseBtn.onClick.AddListener (OnCloseBtn);
		mCurrentVIPLV = PlayerModel.Inst.VipLv;
		// StartArgs[0] is expected to be a CallBack, and OnCloseBtn calls it directly.
		mCloseCallBack = mThisWindowBase.StartArgs [0] as CallBack;
		RefreshView ();
	}
	
	private void OnCloseBtn ()
	{
		mCloseCallBack ();
		// The callback may destroy this window. Unity's overloaded equality reports a destroyed
		// component as null, so in that case the close and the flag reset are skipped.
		if (this == null) {
			return;
		}
		ShowWindowManager.Instance.CloseUI (Def.eWindowType.VIPLVUPWindow);
		PlayerModel.Inst.VipLvUpdate = false;
	}
	
	public void RefreshView ()
	{
		mNewLV.text = "VIP" + mCurrentVIPLV.ToString ();
		// The old level is always shown as the current level minus one; for example, level 3 gives
		// VIP2 → VIP3.
		mOldLV.text = "VIP" + (mCurrentVIPLV - 1).ToString ();
		string[][] DescriptionList = VIPModel.Inst.GetBaseConfigBy (mCurrentVIPLV).LVUPDescription;
		foreach (string[] desc in DescriptionList) {
			// Entries that are null or hold fewer than two strings are skipped. Only the first two
			// strings of each entry are used.
			if (desc != null && desc.Length >= 2) {
				AddOneDesc (desc [0], desc [1]);
			}
		}
	}
	
	private void AddOneDesc (string _LeftString, string _RightString)
	{
		GameObject item = GameUtils.addChild (mItemPref, mContent, true);
		item.transform.Find ("Arrow/LeftWord").GetComponent<Text> ().text = _LeftString;
		item.transform.Find ("Arrow/RightWord").GetComponent<Text> ().text = _RightString;
	}
}
