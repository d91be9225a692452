/*
 * Lists a map boss's rank rewards, one scroll row per rank band, built from the monster config
 * passed as the first start argument. Each row shows its rank as an icon for the top three or as
 * text otherwise. Each row fills a horizontal item grid by cloning its child named "0" as needed.
 * Rows with more than three rewards get an inner scroll linked to the outer list, so both can be
 * dragged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;

public class MapMonsterBossRankAwardWindow : MonoSwitch
{
	private MyScrollList awardList;

	private List<ActivityRankData> awardDataList;

	public override void OnAwake ()
	{
		base.OnAwake ();
		// The three panels are repivoted only on devices that need layout adaptation.
		if (CommonModel.Inst.IsNeedAdapter) {
			CommonModel.Inst.SetFakeCenterPiovot (this.transform.Find ("Background").GetComponent<RectTransform> ());
			CommonModel.Inst.SetFakeCenterPiovot (this.transform.Find ("AwardList").GetComponent<RectTransform> ());
			CommonModel.Inst.SetFakeCenterPiovot (this.transform.Find ("closeBtn").GetComponent<RectTransform> ());
		}

		Transform root = base.transform;
		root.Find ("closeBtn").GetComponent<AorButton> ().onClick.AddListener (new UnityEngine.Events.UnityAction (this.Close));
		this.awardList = root.Find ("AwardList").GetComponent<MyScrollList> ();
	}

	private void Close ()
	{
		ShowWindowManager.Instance.CloseUI (Def.eWindowType.MapMonsterBossRankAwardWindow, null);
	}

	protected override void Initialization ()
	{
		base.Initialization ();
		this.awardDataList = new List<ActivityRankData> ();
		object[] startArgs = ShowWindowManager.Instance.GetStartArgs (Def.eWindowType.MapMonsterBossRankAwardWindow, null);
		MapMonsterConfig mapMonsterConfig = startArgs [0] as MapMonsterConfig;
		// A missing or empty RankAward leaves the list empty, so no rows are shown.
		if (mapMonsterConfig.RankAward != null && mapMonsterConfig.RankAward.Length > 0) {
			for (int i = 0; i < mapMonsterConfig.RankAward.Length; i++) {
				this.awardDataList.Add (new ActivityRankData (mapMonsterConfig.RankAward [i]));
			}
		}
		this.RefreshView ();
	}

	private void RefreshView ()
	{
		this.awardList.StartUpdataDragInfo (this.awardDataList.Count, delegate(Transform _trans, int _index) {
			ActivityRankData activityRankData = this.awardDataList [_index];
			AorImage rankImage = _trans.Find ("RankImage").GetComponent<AorImage> ();
			Text rankText = _trans.Find ("RankText").GetComponent<Text> ();
			ScrollRect panelScroll = _trans.Find ("Panel").GetComponent<ScrollRect> ();
			Transform itemGrid = panelScroll.transform.Find ("ItemGrid");
			// Num0 and Num1 bound the band's ranks; ranks 1 to 3 use an image, later ones text.
			rankImage.gameObject.SetActive (activityRankData.Num0 <= 3);
			rankText.gameObject.SetActive (activityRankData.Num0 > 3);
			if (activityRankData.Num0 > 3) {
				// A single-rank band such as 4 to 4 shows "4", while 4 to 10 shows "4-10".
				if (activityRankData.Num0 == activityRankData.Num1) {
					rankText.text = activityRankData.Num0.ToString ();
				} else {
					rankText.text = activityRankData.Num0 + "-" + activityRankData.Num1;
				}
			} else {
				rankImage.LoadImage ("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + activityRankData.Num0, null, "Ui/TagIcon/TagIcon4");
			}
			// Runs to the larger of the award count and existing cells, so reused rows hide
			// surplus cells. With 5 awards and cells "0" and "1", cells 2 to 4 are cloned from
			// "0"; with 2 awards and 5 cells, cells 2 to 4 are hidden.
			for (int i = 0; i < activityRankData.PreAwardDataList.Count || i < itemGrid.childCount; i++) {
				if (i + 1 > itemGrid.childCount) {
					GameObject newItem = YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.Instantiate (itemGrid.Find ("0").gameObject);
					newItem.name = i.ToString ();
					newItem.SetActive (true);
					newItem.transform.SetParent (itemGrid, false);
				}
				// Cells are found by name, so each must be named by its index.
				Transform itemTrans = itemGrid.Find (i.ToString ());
				itemTrans.gameObject.SetActive (i < activityRankData.PreAwardDataList.Count);
				if (i < activityRankData.PreAwardDataList.Count) {
					ItemPref itemPref = itemTrans.GetComponent<ItemPref> ();
					itemPref.SetData (activityRankData.PreAwardDataList [i], true, false);
				}
			}
			// Inner scrolling, and the nested drag forwarding below, is on only for more than
			// three rewards.
			panelScroll.enabled = (activityRankData.PreAwardDataList.Count > 3);
			NestedScrollRect nestedScrollRect = panelScroll.transform.GetComponent<NestedScrollRect> ();
			if (nestedScrollRect == null) {
				// Added once, then reused on later fills of the same row.
				nestedScrollRect = panelScroll.gameObject.AddComponent<NestedScrollRect> ();
			}
			nestedScrollRect.anotherScrollRect = this.awardList.View;
			nestedScrollRect.enabled = panelScroll.enabled;
			nestedScrollRect.SingleDrag = false;
		}, "TSUprefabs/MapView/MapPointInfo/MonsterBossRankAwardItem", 0, null);
	}
}
