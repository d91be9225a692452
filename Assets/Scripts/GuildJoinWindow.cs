/*
 * Sets up a guild-join panel with a close button, three localized tab labels and a scroll list.
 * Initialization finds each child by path and wires the callbacks. The tab-change callback does
 * nothing, and the scroll update callback only activates each item without binding data. Closing
 * returns to the previous screen through SGGame.GotoBack.
 */
using System.Collections.Generic;
using YoukiaUnity.App;
using UnityEngine.UI;
using UnityEngine;
using FrameWork;
using DG.Tweening;

public class GuildJoinWindow :  YoukiaUnity.App.MonoSwitch
{
	private MyScrollList scroll;
	protected override void Initialization ()
	{
		base.Initialization ();
		AorButton closeBtn = this.transform.Find("closeBtn").GetComponent<AorButton>();

		closeBtn.onClick.AddListener(OnClickCloseBtn);

		PageTagManager ptm = this.transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
		List<string> tagstr = new List<string>(3);

		tagstr.Add(Lang.get("Guild_name1"));
		tagstr.Add(Lang.get("Guild_name2"));
		tagstr.Add(Lang.get("Guild_name3"));


		ptm.needInitCallBack = true;
		ptm.InitLeftPageTag(tagstr, OnChangeTagIndex);

		scroll = this.transform.Find ("Panel0/ScrollList").GetComponent<MyScrollList>(); 
		scroll.StartUpdataDragInfo (10, OnUpdateItem);
	}

	void OnChangeTagIndex(int index,GameObject o1,GameObject o2)
	{
	}

	void OnUpdateItem(Transform trans,int index)
	{
		trans.gameObject.SetActive (true);
	}

   
   
    
    void OnClickCloseBtn()
    {
        SGGame.Instance.GotoBack();
        
    }

    protected override void  OnDestroy()
    {
        base.OnDestroy();
    }
}
