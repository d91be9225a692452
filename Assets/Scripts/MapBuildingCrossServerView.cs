/*
 * Shows the info for a cross-server map building in a window with two tabs: a personal panel at
 * tab index 0 and a legion panel at tab index 1. OnAwake caches the close button, the tab bar and
 * both panel roots, so it has to run before Initialization. Initialization reads the map view,
 * town data and tile data from the window manager's start arguments, then builds the tabs. Each
 * tab change shows the matching panel. The first time a panel is shown, its info component is
 * looked up and filled with the stored town and tile data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class MapBuildingCrossServerView : MonoSwitch
{
    AorButton closeBtn;
    AorText titleText;
    MapBuildingInfoPanel LegionPanelWindow;
    MapRoleBuildingInfoPanel PersonPanelWindow;
    PageTagManager Page;

    /// <summary>
    /// 0 selects the personal panel and 1 selects the legion panel; the starting value 0 is passed
    /// to InitData as the initially selected tag.
    /// </summary>
    int currSelectTag = 0;   //当前选择的标签
    GameObject LegionPanel;
    GameObject PersonalPanel;

    MapTileTownData townData;
    TileMapData45R dataTile;
    MapTileView mapview;

    public override void OnAwake()
    {
        base.OnAwake();

        Transform trans = this.transform;
        
        closeBtn = trans.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        titleText = trans.Find("Title/Text").GetComponent<AorText>();
        LegionPanel = trans.Find("legionBuildingsPanel").gameObject;
        Page = trans.Find("PageTag").GetComponent<PageTagManager>();
        PersonalPanel = trans.Find("PersonalPanel").gameObject;
        GameUtils.JustAddOneButtonEvent(closeBtn, Close);
    }

    private void InitData()
    {
        InitPageBtn();
    }

    void InitPageBtn()
    {
        List<string> pageList = new List<string>();
        pageList.Add(Lang.get("MapBuildingCrossServerViewTip1"));
        pageList.Add(Lang.get("MapBuildingCrossServerViewTip2"));

        Page.needInitCallBack = true;
        Page.OnInitTagCallback = OnTagInit;
        // The order of the two labels sets the tab indexes: Tip1 becomes index 0 (personal) and
        // Tip2 becomes index 1 (legion), which is what OnTagChange tests.
        Page.InitData(pageList, OnTagChange, null, new Vector2(0, -90), currSelectTag, false, "Ui/TagIcon/TagIcon2_RGB");
    }

    private void OnTagInit(int _index, GameObject obj)
    {
    }

    void OnTagChange(int _index, GameObject nobj, GameObject oobg)
    {
        currSelectTag = _index;
        // For index 0 or 1, exactly one of the two panel roots is active.
        LegionPanel.gameObject.SetActive(currSelectTag == 1);
        PersonalPanel.gameObject.SetActive(currSelectTag == 0);

        if (currSelectTag == 1)
        {
            // The info panel is found and refreshed only on the first visit to this tab; later
            // switches reuse the content it showed then.
            if (LegionPanelWindow == null)
            {
                LegionPanelWindow = transform.Find("legionBuildingsPanel/InfoPanel").GetComponent<MapBuildingInfoPanel>();
                LegionPanelWindow.RefreshPanel(townData, dataTile);
            }
        }
        else if (currSelectTag == 0)
        {
            if (PersonPanelWindow == null)
            {
                PersonPanelWindow = transform.Find("PersonalPanel/InfoPanel").GetComponent<MapRoleBuildingInfoPanel>();
                PersonPanelWindow.RefreshPanel(townData, dataTile);
            }
        }
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBuildingCrossServerView);
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Expected order is [0] map view, [1] town data, [2] tile data; `as` yields null on a type
        // mismatch, while fewer than three elements throws.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBuildingCrossServerView);
        mapview = args[0] as MapTileView;
        townData = args[1] as MapTileTownData;
        dataTile = args[2] as TileMapData45R;
        // Runs after the fields are set because the tab-change refresh passes townData and
        // dataTile to the panels.
        InitData();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
