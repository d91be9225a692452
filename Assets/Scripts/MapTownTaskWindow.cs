/*
 * Shows a town's details window: name, level and experience bar, a horizontal strip of tech groups
 * per town level joined by arrows, and two tabs listing town tasks or donation slots.
 * Initialization takes the town tile and an optional starting tab. ShowPanel then fills the top
 * panel and tech strip and hands the tab names to the page tag manager, whose OnTagChange callback
 * is the only place that starts the task or donation list. A global UpdateMapTownTaskWindow event
 * re-runs ShowPanel with the stored tile, and UpdateTownData re-reads the town from MapTownModel
 * and refreshes what is visible. Closing also dispatches UpdateMapTownView.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine;
using SimpleJson;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;

public class MapTownTaskWindow : MonoSwitch
{
    public enum ShowType
    {
        Task,
        Donate
    }
    private Text cityInfo;
    private Slider cityExpSlider;
    private Text cityExpInfo;

    private AorButton helpBtn;

    private ScrollRect techList;
    private List<Transform> techItemList;

    private PageTagManager phm;

    private MyScrollList taskList;

    private MyScrollList donateList;

    private GameObject mAwardTitle;

    private Text InfoTip;

    /// <summary>
    /// Tab order: index 0 is Task, 1 is Donate; indexes given to InitData and received by
    /// OnTagChange refer to this list, and ShowTypeNameList holds the matching labels in the same
    /// order.
    /// </summary>
    private List<ShowType> ShowTypeList = new List<ShowType>() { ShowType.Task, ShowType.Donate };

    private List<string> ShowTypeNameList = new List<string>() { Lang.get("MapTownTaskWindow_TagName1"), Lang.get("MapTownTaskWindow_TagName2") };

    private ShowType nowShowType;

    /// <summary>
    /// Recomputed from showData on every read, so it follows the current town level after
    /// UpdateTownData.
    /// </summary>
    private MapTownLvConfig townLvConfig
    {
        get { return showData.GetCurrTownLvConfig(); }
    }

    private MapTileTownData tileData;

    private MiniMapTownData showData;

    public override void OnAwake()
    {
        base.OnAwake();
        var Confirm = transform.Find("Confirm");
        transform.Find("Confirm/btn_close").GetComponent<AorButton>().onClick.AddListener(Close);
        mAwardTitle = Confirm.Find("AwardTitle").gameObject;
        var TopPanel = Confirm.Find("TopPanel");
        cityInfo = TopPanel.Find("Name").GetComponent<Text>();
        cityExpSlider = cityInfo.transform.Find("Slider").GetComponent<Slider>();
        cityExpInfo = cityExpSlider.transform.Find("Num").GetComponent<Text>();

        helpBtn = Confirm.Find("HelpBtn").GetComponent<AorButton>();

        techList = Confirm.Find("TechList").GetComponent<ScrollRect>();
        techItemList = new List<Transform>();

        taskList = Confirm.Find("TaskList").GetComponent<MyScrollList>();

        phm = Confirm.Find("TopPageTagPref").GetComponent<PageTagManager>();

        InfoTip = Confirm.Find("ListTip").GetComponent<Text>();

        donateList = Confirm.Find("DonationList").GetComponent<MyScrollList>();
    }


    public void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownTaskWindow);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapTownView);
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Start arguments: [0] the town tile data, optional [1] the tab to open on; with only one
        // argument the Task tab is used.
        object[] showDataArr = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapTownTaskWindow);
        var _tileData = showDataArr[0] as MapTileTownData;

        //初试显示的类型
        nowShowType = ShowTypeList[0];
        if (showDataArr.Length > 1)
        {
            nowShowType = (ShowType)showDataArr[1];
        }

        ShowPanel(_tileData);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateMapTownTaskWindow, ShowPanelForEvent);
    }

    void ShowPanelForEvent(params object[] args)
    {
        // Rebuilds the whole panel for the tile already shown, reopening on the current tab.
        ShowPanel(tileData);
    }

    void ShowPanel(MapTileTownData _tileData)
    {
        tileData = _tileData;
        showData = tileData.GetMiniMapData();

        RefreshTopPanel();
        RefreshTechList();

        phm.needInitCallBack = true;
        // OnTagChange receives the chosen index; the last argument is the current tab's position
        // in ShowTypeList, so a rebuild keeps the same tab.
        phm.InitData(ShowTypeNameList, OnTagChange, null, new Vector2(152, 0), ShowTypeList.IndexOf(nowShowType));
    }

    void OnTagChange(int index, GameObject newobj, GameObject oldobj)
    {
        nowShowType = ShowTypeList[index];
        // Both list helpers run on every change: each shows its own list only for its own tab and
        // returns early otherwise.
        GetTownTask();

        RefreshDonateList();

        mAwardTitle.SetActive(nowShowType == ShowType.Task);
        if (nowShowType == ShowType.Task)
        {
            // The Task tab also shows the award title and the number of tasks taken today against
            // the daily maximum.
            InfoTip.text = Lang.get("Map_TownTask_Tip2", MapTownTaskModel.Inst.TodayGetTaskNum(), MapTownTaskModel.Inst.MaxCanGetCount);
        }
        else
        {
            InfoTip.text = "";
        }
    }

    void RefreshTopPanel()
    {
        cityInfo.text = ColorTools.HandlerTextAddColor(showData.GetNameColor(), showData.config.name) + " Lv." + showData.Lv;
        cityExpSlider.maxValue = showData.GetCurrentLVSegment;
        cityExpSlider.value = showData.GetCurrentLVBeyond;
        // Below max level the text shows progress within the level, e.g. 30/100; at max level a
        // fixed text replaces the numbers.
        if (showData.Lv < showData.config.maxlevel)
        {
            cityExpInfo.text = string.Format("{0}/{1}", showData.GetCurrentLVBeyond, showData.GetCurrentLVSegment);
        }
        else
        {
            cityExpInfo.text = Lang.get("Common_ReachMaxLevel");
        }


        // Replaced on each refresh so only one listener exists; the help text is picked from the
        // tab active at click time.
        helpBtn.onClick = new Button.ButtonClickedEvent();
        helpBtn.onClick.AddListener(delegate ()
        {
            string desc = "";
            switch (nowShowType)
            {
                case ShowType.Task: //任务
                    desc = Lang.getLang("CityTownTaskDesc");
                    break;
                case ShowType.Donate: //捐献
                    desc = Lang.getLang("CityTownDonateDesc");
                    break;
                default:
                    break;
            }
            PopViewManager.Instance.ShowIntroductionView(desc);
        });
    }

    //刷新科技树
    void RefreshTechList()
    {
        // tempItemPos.x is the running left edge of the next strip item; it restarts at zero here
        // and each RefreshTechItem call advances it.
        tempItemPos = Vector3.zero;
        List<int> keys = new List<int>(showData.TownTechDic.Keys);
        // Lays out 2N-1 slots for N tech levels: even slots are tech groups, odd slots are arrows
        // to the next level. With keys [1,3,5], slot 0 is level 1, slot 1 an arrow to 3, slot 2
        // level 3, slot 3 an arrow to 5, slot 4 level 5. With no levels the loop is skipped.
        for (int i = keys.Count * 2 - 1, _i = 0; _i < i; _i++)
        {
            var index = _i;
            var dataIndex = index / 2;
            // Existing children are reused; slots beyond them load a prefab from the pool, which
            // is placed, filled and resized for in the load callback.
            if (_i + 1 > techList.content.childCount)
            {
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MapView/MapTownTechItem",
                    (GameObject gobj) =>
                    {
                        // If the window was destroyed before the load finished, the pooled object
                        // is destroyed instead of placed.
                        if (null == this.gameObject || null == this)
                        {
                            UnityEngine.Object.Destroy(gobj);
                            return;
                        }
                        var item = gobj;

                        var rect = item.GetComponent<RectTransform>();
                        rect.SetParent(techList.content, false);

                        rect.anchorMin = new Vector2(0f, 1f);
                        rect.anchorMax = new Vector2(0f, 1f);
                        rect.pivot = new Vector2(0, 1);

                        // Uses the running position current when this callback runs.
                        rect.anchoredPosition3D = tempItemPos;

                        if (index % 2 == 1)
                        {
                            RefreshTechItem(rect, keys[dataIndex + 1]);
                        }
                        else
                        {
                            var techDic = showData.TownTechDic[keys[dataIndex]];
                            RefreshTechItem(rect, keys[dataIndex], techDic);
                        }
                        SetTechListPanelSize();
                    });
            }
            else
            {
                var item = techList.content.GetChild(_i);
                if (index % 2 == 1)
                {
                    RefreshTechItem(item, keys[dataIndex + 1]);
                }
                else
                {
                    var techDic = showData.TownTechDic[keys[dataIndex]];
                    RefreshTechItem(item, keys[dataIndex], techDic);
                }
            }
        }
        // Trailing 15-unit margin before the content width is set.
        tempItemPos.x += 15;
        SetTechListPanelSize();
    }

    Vector3 tempItemPos = Vector3.zero;
    /// <summary>
    /// Group widths by tech count: index 0 for one tech, index 1 for two; each is raised to at
    /// least 169.
    /// </summary>
    List<float> itemGridTempSize = new List<float>() { 116, 237 };
    //刷新每一个科技录item
    void RefreshTechItem(Transform item, int lv = 0, Dictionary<long, int> techDic = null)
    {
        // A null techDic marks an arrow slot, where only the arrow shows and lv is the level it
        // points to; otherwise the tip text and tech grid show for level lv.
        var titpText = item.Find("Tip").GetComponent<Text>();
        var gridRect = item.Find("TechItemGrid").GetComponent<RectTransform>();
        titpText.gameObject.SetActive(techDic != null);
        gridRect.gameObject.SetActive(techDic != null);
        item.Find("Arrow").gameObject.SetActive(techDic == null);
        if (techDic == null)//设置箭头
        {
            // Arrow slots take a fixed 140 units; the arrow image depends on whether the town has
            // reached the target level.
            tempItemPos.x += 140;

            var icon = item.Find("Arrow").GetComponent<AorImage>();
            icon.LoadImage("Ui/MapView/MapView_RGB",
                showData.Lv < lv ? "MapTownTask_Arrow_1" : "MapTownTask_Arrow_2"
                );
            return;
        }

        titpText.text = Lang.get("Map_TownTech_Tip1", showData.config.name, lv);


        var dataKeyArray = new List<long>(techDic.Keys);

        //设置格子
        for (int i = 0; i < gridRect.childCount; i++)
        {
            // Grid cells past the number of techs are hidden and skipped; the rest get their tech
            // config and a click handler.
            var gitem = gridRect.GetChild(i);
            gitem.gameObject.SetActive(i < dataKeyArray.Count);
            if (i + 1 > dataKeyArray.Count)
            {
                continue;
            }

            var config = ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(dataKeyArray[i]);
            var itemP = gitem.GetComponent<ItemPref>();
            itemP.SetData(config);
            itemP.SetClick((GameObject btn) =>
            {
                //科技信息信息
                var itemData = new ItemInfoViewData();
                itemData.name = config.name;

                // The level comes from techDic, and the attribute text is read at level minus one,
                // so an absent tech passes -1.
                int level = 0;
                if (techDic.ContainsKey(config.id))
                    level = techDic[config.id];

                var desc = AddAttrModel.Instance.GetAllAttrDesc(config.attr, level - 1);
                // Description and attribute text are joined by a newline only when the attribute
                // text is non-empty.
                itemData.desc = config.describe + (!string.IsNullOrEmpty(desc) ? "\n" + desc : "");
                ItemInfoModel.Inst.OpenPanel(itemData, btn.transform.position);
            }, true);

            // Techs of a level the town hasn't reached are greyed out.
            GrayManager.SetGaryWithAllChildren(itemP.transform, showData.Lv < lv);
        }

        //设置item大小，以及占用的位置
        var rect = item.GetComponent<RectTransform>();
        // Example: one tech gives max(116, 169) = 169 and two give 237; a single-tech group then
        // moves the next position back by 15, so it advances 154.
        var width = Mathf.Max(itemGridTempSize[dataKeyArray.Count - 1], 169);
        rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);

        tempItemPos.x += width;
        if (dataKeyArray.Count == 1)
        {
            tempItemPos.x -= 15;
        }
    }

    void SetTechListPanelSize()
    {
        // Sets the scrollable width from the running position; called after the synchronous pass
        // and again after each pooled load.
        techList.content.sizeDelta = new Vector2(tempItemPos.x, techList.content.sizeDelta.y);
    }

    //刷新任务列表
    void RefreshTaskList()
    {
        var dataList = MapTownTaskModel.Inst.GetTownTaskList(showData.config.id);
        // With no tasks the list is left as it was.
        if (dataList.Count == 0) { return; }
        taskList.StartUpdataDragInfo(dataList.Count, (Transform item, int index) =>
        {
            var taskItem = item.GetComponent<MapTownTaskItem>();
            taskItem.SetData(dataList[index], taskList);
        }, "TSUprefabs/MapView/MapTownTaskItem");
    }


    //读取城镇任务
    void GetTownTask()
    {
        taskList.gameObject.SetActive(nowShowType == ShowType.Task);
        if (nowShowType != ShowType.Task) { return; }


        // The model decides whether the cached list for this town is stale; if so it is fetched
        // from the server, stored and drawn in the response callback, otherwise the cached list is
        // drawn at once.
        if (MapTownTaskModel.Inst.IsNeedRefreshTownTask(showData.config.id))
        {
            GameNetBase.getNet<TaskSystemNet>().GetTownTaskList(showData.config.id, (obj) =>
            {
                MapTownTaskModel.Inst.InitTownTaskList(showData.config.id, obj as ErlArray);

                RefreshTaskList();
            });
        }
        else
        {
            RefreshTaskList();
        }
    }

    //切换捐献物列表
    void RefreshDonateList()
    {
        donateList.gameObject.SetActive(nowShowType == ShowType.Donate);

        if (nowShowType != ShowType.Donate) { return; }

        // One row per donate resource type of the town's current level; each row gets the tile,
        // its index and this window.
        donateList.StartUpdataDragInfo(townLvConfig.DonateResType.Length, (item, index) =>
        {
            item.GetComponent<MapTownDonateItem>().SetData(tileData, index, this);
        }, "TSUprefabs/MapView/MapDonationItem");
    }

    public void UpdateTownData()
    {
        // Re-reads the town by SID from MapTownModel, then refreshes the top panel, the tech strip
        // and the visible rows of the active tab's list.
        showData = MapTownModel.Inst.TownDataS[showData.SID];
        RefreshTopPanel();
        RefreshTechList();

        if (nowShowType == ShowType.Donate)
        {
            donateList.RefreshAllShowItem();
        }

        if (nowShowType == ShowType.Task)
        {
            taskList.RefreshAllShowItem();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unhooks the event added in Initialization.
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateMapTownTaskWindow, ShowPanelForEvent);
    }
}
