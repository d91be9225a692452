/*
 * Shows the info popup for a monster map tile. OnAwake caches the child widgets by fixed paths.
 * Initialization reads the MapTileMonsterData from the window's StartArgs, builds and sorts the
 * drop list, and fills the panel. duplicate_drop_add checks whether the "monster_drop_add"
 * addition activity is open, fetching activity details from the network first if they have not
 * been fetched yet. If the activity is open, Tip2 is swapped for a countdown tip that is updated
 * every second until the activity ends.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;
using UnityEngine.UI;

/// <summary>
/// 怪物
/// </summary>
public class MapMonsterInfoWindow : YoukiaUnity.App.MonoSwitch
{
    private Text titleText;
    private AorRawImage Icon;
    private Text descText;
    private Text Tip1;
    private Text Tip2;
    private Transform activeTip;
    private Text activeTiptext;
    private Transform itemsGrid;
    /// <summary>
    /// Taken from the first StartArgs entry.
    /// </summary>
    private MapTileMonsterData data;
	/// <summary>
	/// Sorted drop awards; the asynchronous item callbacks in RefreshPanel index into this list.
	/// </summary>
	private List<AwardData> dropList ;
    
    public override void OnAwake()
    {
        base.OnAwake();
        Transform confirm = transform.Find("Confirm");
        AorButton btnClose = confirm.Find("btn_close").GetComponent<AorButton>(); 
        btnClose.onClick.AddListener(Close);

 
        Transform panel = confirm.Find("Panel");
        titleText = panel.Find("Title/Text").GetComponent<Text>();
        Icon = panel.Find("IconInfo/icon").GetComponent<AorRawImage>();
        descText = panel.Find("IconInfo/Info").GetComponent<Text>();

        Tip1 = panel.Find("Tip1/Text").GetComponent<Text>();
        Tip2 = panel.Find("Tip2").GetComponent<Text>();
        
        itemsGrid = panel.Find("Items/scrollList/Panel");

        activeTip = panel.transform.Find("Tip3");
        activeTiptext = activeTip.transform.Find("Text").GetComponent<Text>();
    }

    private void duplicate_drop_add()
    {
        // Shared by both paths: it runs immediately when the activity info is already fetched, or
        // after the network fetch completes.
        YoukiaCore.CallBack callBack = new YoukiaCore.CallBack(delegate()
        {
            if (ActivityModel.Inst.IsAdditionActivityOpen("monster_drop_add"))
            {
                this.Tip2.gameObject.SetActive(false);
                this.activeTip.gameObject.SetActive(true);
				// Cancelling first stops a second run of the callback from starting two repeating
				// countdowns.
				if ( IsInvoking ( "duplicate_drop_addInvoke" ))
					CancelInvoke("duplicate_drop_addInvoke");
                this.InvokeRepeating("duplicate_drop_addInvoke", 0f, 1f);
            }
        });
        ActivityShortInfo sortinfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_addition");
        // With no short info for "active_addition", nothing changes and Tip2 stays visible.
        if (sortinfo != null)
        {
            if (sortinfo.AccessedNet)
            {
                callBack();
            }
            else
            {
                ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_addition", new YoukiaCore.CallBack(delegate()
                {
                    callBack();
                }),"");
            }

        }    
    }

    private void duplicate_drop_addInvoke()
    {
        ActivityDataBuff data = ActivityModel.Inst.GetTheAdditionActivity("monster_drop_add");
        // Remaining seconds = startTime + durationTime - now. For example, a start of 1000, a
        // duration of 600 and a current time of 1300 give 300.
        long time = data.durationTime + data.startTime - YoukiaCore.TimeKit.GetNowUnixTime();
        Text txt = this.activeTip.transform.Find("Text").GetComponent<Text>();
        if (time > 0)
        {
            txt.text = "(" + GameUtils.GetTimeChineseDesc(time) + Lang.get("LevelDetailWindow_16");
        }
        else
        {
            // When the activity expires, Tip2 comes back, the countdown is hidden and the repeat
            // stops.
            this.Tip2.gameObject.SetActive(true);
            this.activeTip.gameObject.SetActive(false);
			CancelInvoke( "duplicate_drop_addInvoke" );
        }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMonsterInfoWindow);
        // The parameterless CancelInvoke stops every pending invoke on this behaviour, including
        // the countdown.
        CancelInvoke();
    }


    protected override void Initialization()
    {
        base.Initialization();
        // Runs before data is assigned; the callback only touches the tip widgets and never reads
        // data.
        duplicate_drop_add();
        object[] obj = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>().StartArgs;
        data = obj[0] as MapTileMonsterData;

		// First-kill drops are passed in only when this monster type at this level has not been
		// killed yet; otherwise null is passed in their place.
		dropList = GameUtils.ParseItemToAwardData( data.Config.DropItemRes , MapModel.Inst.IsKilledMonsterLv(data.Config.type,data.Lv ) ? null : data.Config.FirstDropItemRes, null );
		// 排序规则
		dropList.Sort(delegate(AwardData data1,AwardData data2)
		{
			// Ordering: first-kill items come first, then higher quality, then ascending sort
			// value. For example, comparing quality 3 with quality 5 returns 5-3=2, so the quality
			// 5 item comes first.
			if (data1.isFirst != data2.isFirst)
			{
				if (data1.isFirst)
				{
					return -1;
				}
				else if (data2.isFirst)
				{
					return 1;
				}
					
			}
			if (data1.GetItemData.baseData.quality != data2.GetItemData.baseData.quality)
			{
				return data2.GetItemData.baseData.quality - data1.GetItemData.baseData.quality;
			}
			else
			{
				return data1.GetItemData.baseData.sort - data2.GetItemData.baseData.sort;
			}
		});
	    
        RefreshPanel();    
		
    }

	/// <summary>
    /// 刷新
    /// </summary>
    private void RefreshPanel()
    {
        titleText.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red,data.Name)+" "+ Lang.get("Common_Level", data.Lv);
        
        Icon.LoadImage(data.Icon);
        
        descText.text = data.Config.desc;

        Tip1.text = Lang.get("Map_Func_Tip5", data.Config.RecommendSoliderNum);

		// Also stores the recommended soldier count on the shared FormationManager.
		FormationManager.Instance.MonsterPower = data.Config.RecommendSoliderNum;

        Tip2.text = Lang.get("MapFuncMenuManage_1");

		for ( int i = 0 ; i < dropList.Count ; i++ )
		{
			// The lambda captures a copy because C# shares one loop variable across iterations,
			// and the loads complete later.
			int index = i ;
			ItemPref.LoadPref(delegate(GameObject pre)
			{
				// Skips work if the window was destroyed before the item prefab finished loading.
				if ( this == null )
					return ;
				
				ItemPref itemPref = pre.GetComponent<ItemPref>() ;
				itemPref.SetScale(Vector3.one * 0.8f) ;
				itemPref.SetData(dropList[index], true, false);
				itemPref.ShowName(true, false);
				itemPref.ShowFirstKill(dropList[index].isFirst) ;
			},this.itemsGrid,ItemPref.ItemPrefType.prop);

		}
      
    }
}
