/*
 * Fills one row showing a feature unlocked at a user level. OnAwake caches the icon, name and hint
 * text from fixed child paths, then Init stores the config and next level and draws them. Init
 * must come after OnAwake, because RefreshInfo uses the cached components.
 */
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;

public class UserLvUpUnlockItem : MonoSwitch
{
	private AorImage mIcon;
	private UnityEngine.UI.Text mName;
	private UnityEngine.UI.Text mUnlockHint;
	private FuncOpenConfig mItemData;
	private int mNextLV;
	
	public override void OnAwake ()
	{
		base.OnAwake ();
		mIcon = transform.Find ("Icon").GetComponent<AorImage> ();
		mName = transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
		mUnlockHint = transform.Find ("UnlockHint/Writing").GetComponent<UnityEngine.UI.Text> ();
	}
	
	public void Init (FuncOpenConfig _ItemData, int _NextLV)
	{
		mItemData = _ItemData;
		mNextLV = _NextLV;
		RefreshInfo ();
	}

	private void RefreshInfo()
	{
		mIcon.LoadImage ("Ui/TagIcon/TagIcon2_RGB", mItemData.showIcon);
		mName.text = mItemData.name;
		// A next level of 0 hides the whole hint block (the text's parent), though the text below
		// is still set.
		mUnlockHint.transform.parent.gameObject.SetActive (mNextLV != 0);
		mUnlockHint.text = Lang.get ("UserLvUp_Tail1") + mNextLV;
	}

	protected override void OnDestroy ()
	{
	}

}
