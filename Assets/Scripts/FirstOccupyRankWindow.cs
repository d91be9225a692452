/*
 * Shows two rankings for a city's first occupation: army kills in the left list and wall attacks
 * in the right list. Initialization takes the data from the window's start arguments. RefreshView
 * gives each scroll list a row count and a fill callback. The list calls that callback with a row
 * transform and an index.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
public class FirstOccupyRankWindow : GuiTreeController
{
    MyScrollList leftScrollList;
    MyScrollList rightScrollList;
    CityFirstOccupyRank showdata;

    public override void OnAwake()
    {
        base.OnAwake();
        AorButton closeBtn = transform.Find("BG/btn_close").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(() => {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FirstOccupyRankWindow);
        });
        Transform InfoPanel = transform.Find("InfoPanel");
        leftScrollList = InfoPanel.Find("LeftPanel/ScrollList").GetComponent<MyScrollList>();
        rightScrollList = InfoPanel.Find("RightPanel/ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.FirstOccupyRankWindow);
        // The first start argument must be a CityFirstOccupyRank; the as cast leaves showdata null
        // for any other type.
        showdata = args[0] as CityFirstOccupyRank;
        RefreshView();
    }

    public void RefreshView()
    {
        List<KeyValuePair<string, int>> listForArmy = showdata.rankForArmy;
        leftScrollList.StartUpdataDragInfo(listForArmy.Count, (Transform trans, int index) => {
            // Indices start at zero, so the rank in the title is index + 1. For example, row 0 is
            // shown as rank one.
            string title = Lang.get("FirstOccupy_Rank_ArmyKill", new object[] { GameUtils.GetChineseNumDesc(index + 1) });
            trans.GetComponent<FirstOccupyRankItem>().ShowItem(title, listForArmy[index]);
        });
        List<KeyValuePair<string, int>> listForWall = showdata.rankForWall;
        rightScrollList.StartUpdataDragInfo(listForWall.Count, (Transform trans, int index) => {
            string title = Lang.get("FirstOccupy_Rank_AtkWall", new object[] { GameUtils.GetChineseNumDesc(index + 1) });
            trans.GetComponent<FirstOccupyRankItem>().ShowItem(title, listForWall[index]);
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
