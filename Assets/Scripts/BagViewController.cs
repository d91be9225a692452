/*
 * Runs the bag (inventory) window. There is a category tag strip, a top strip of screens within
 * the chosen category, a scrolling grid of item cells, and an item info panel with action buttons
 * that loads on first use. OnAwake finds the child components and decides which BagViewType values
 * get a tag. Initialization builds the category tags, whose callback OnLeftTagChang rebuilds the
 * top tags; the top-tag callback OnTopTagChang then calls RefreshListPanel, which fetches, sorts
 * and lays out the cells through RefreshItem. The current category, screen and selected slot live
 * in BagViewModel.Inst and are read back on every refresh; NowListSelectItem maps SelectIndex into
 * nowDataList. After using, selling or synthesizing an item, each action handler rebuilds
 * nowDataList, steps SelectIndex back when the selected slot became empty, and redraws the grid
 * and the info panel.
 */
using Framework;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.Components.Assets;
using BattleContext;
using YoukiaUnity.GUI.AorUI.Core;
using System;
using System.Linq;

/// <summary>
/// Keeps no selection index of its own: the selected slot, category and screen are stored on
/// BagViewModel.Inst, so they survive closing and reopening the window.
/// </summary>
public class BagViewController : YoukiaUnity.GUI.GuiTreeController
{
    AorButton m_close;
    // 右侧面板格子
    List<ItemData> nowDataList;
    // 右侧当前选择Item数据
    ItemData nowShowInfoData;
    /// <summary>
    /// Holds the PageTagManager for the category tags; found at the end of OnAwake and read by
    /// Initialization.
    /// </summary>
    Transform RightPageTagPos;
    // 左侧信息面板
    Transform leftPanel;
    // 右侧信息面板
    Transform rightPanel;
    GridPanel gridList;
    /// <summary>
    /// Creates and recycles the item cells; its Items list can hold null entries, so every loop
    /// over it checks for null.
    /// </summary>
    MyScrollList scrollList;
    /// <summary>
    /// Fetched again on each RefreshInitTipPageTag; RefreshTopRedPoint reads its tag objects, so it
    /// must be set before that call.
    /// </summary>
    PageTagManager tPageTag;
    // 当前可查看的数据
    List<BagViewType> nowShowTypeList;
    //当前开启的标签
    List<ItemBagType> OpenedBagTags;
    /// <summary>
    /// Covers the grid while the first batch of cells is built; SetPanelSize also moves its top
    /// edge to match whether the top tag strip is shown.
    /// </summary>
    RectTransform BgImage;
    /// <summary>
    /// While true, RefreshListPanel blocks dragging and shows BgImage until the scroll list reports
    /// that its first fill is done.
    /// </summary>
    bool isInitShow;
/// <summary>
/// 当前选择道具
/// </summary>
    YoukiaUnity.GUI.AorUI.Components.Assets.ListItem _SelectedItemCache;

    /// <summary>
    /// Set while the info panel prefab is loading. Calls that arrive during the load only update
    /// nowShowInfoData, which the load callback renders, so the prefab is requested once.
    /// </summary>
    bool InLoad = false;

    /// <summary>
    /// Looks up the child transforms the later refreshes depend on and builds nowShowTypeList,
    /// whose order becomes the category tag order in Initialization.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        // On devices that need adaptation, each top-level block has its pivot adjusted by
        // CommonModel before any layout work reads it.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(this.transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(this.transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(this.transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(this.transform.Find("TopPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(this.transform.Find("ListPanel").GetComponent<RectTransform>());
        }
        isInitShow = true;
        // Locks LevelView while the bag is open; OnDestroy sets it back to false.
        LevelView.m_lock = true;

        rightPanel = this.transform.Find("ListPanel");
        BgImage = rightPanel.Find("Bg/Image").GetComponent<RectTransform>();
        gridList = rightPanel.Find("ScrollList").GetComponent<GridPanel>();
        scrollList = rightPanel.Find("ScrollList").GetComponent<MyScrollList>();
        m_close = this.transform.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);
        nowShowTypeList = new List<BagViewType>();
        OpenedBagTags = new List<ItemBagType>();

        // Outside a cross-battle server, every BagViewType except info gets a tag, in enum order,
        // and treasure only when the WineShop_Treasure GM switch is open. Inside one, goods is the
        // only category.
        if (!CrossBattleModel.Inst.IsInServer)
        {
            Array enumArray = Enum.GetValues(typeof(BagViewType));
            for (int i = 0; i < enumArray.Length; i++)
            {
                BagViewType _BagViewType = (BagViewType)enumArray.GetValue(i);
                if(_BagViewType != BagViewType.info)
                {
                    if (PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure) || (BagViewType.treasure != _BagViewType))
                    {
                        nowShowTypeList.Add(_BagViewType);
                    }
                }
            }
        }
        else
        {
            nowShowTypeList.Add(BagViewType.goods);
        }

        RightPageTagPos = this.transform.Find("RightPageTagPref");

        GameUtils.LoadCommonBG(GetComponent<AorRawImage>(), null);
    }

    /// <summary>
    /// Builds the category tags from nowShowTypeList, hooks up their red points, and subscribes to
    /// the bag change events.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        PageTagManager _TempRightPageTag = RightPageTagPos.GetComponent<PageTagManager>();
        List<string> RightPageTagTextList = new List<string>();
        for (int i = 0; i < nowShowTypeList.Count; i++)
        {
            // The mount category gets a label only when the Mount GM switch is open.
            if (nowShowTypeList[i] !=  BagViewType.mount || PlayerModel.Inst.IsOpenGM(Def.GMType.Mount))
            {
                // Inside a cross-battle server the goods tag uses the cross-battle bag name
                // instead of the usual bag name.
                if(nowShowTypeList[i] == BagViewType.goods && CrossBattleModel.Inst.IsInServer)
                {
                    RightPageTagTextList.Add(Lang.get("BagName_crossBattle"));
                } else
                {
                    RightPageTagTextList.Add(BagViewModel.Inst.GetBagNameByType(nowShowTypeList[i]));
                }
            }   
        }

        // Icon names are matched to tags by position, five entries per list; the fourth and fifth
        // use the Treasure icon.
        List<string> nonSelectIconNameList = new List<string>() 
            { GameUtils.GetTagIconName(TagIconType.Item, TagState.UnSelect), GameUtils.GetTagIconName(TagIconType.Equipment, TagState.UnSelect),
                GameUtils.GetTagIconName(TagIconType.HeroStage, TagState.UnSelect), GameUtils.GetTagIconName(TagIconType.Treasure, TagState.UnSelect),GameUtils.GetTagIconName(TagIconType.Treasure, TagState.UnSelect) };

        List<string> selectIconNameList = new List<string>() 
            { GameUtils.GetTagIconName(TagIconType.Item, TagState.Select), GameUtils.GetTagIconName(TagIconType.Equipment, TagState.Select),
                GameUtils.GetTagIconName(TagIconType.HeroStage, TagState.Select), GameUtils.GetTagIconName(TagIconType.Treasure, TagState.Select), GameUtils.GetTagIconName(TagIconType.Treasure, TagState.UnSelect) };

        _TempRightPageTag.needInitCallBack = true;
        // The starting tag is the position of BagViewModel.Inst.NowShowBagType in nowShowTypeList,
        // so reopening shows the last category; IndexOf returns -1 when that type has no entry.
        _TempRightPageTag.InitData(RightPageTagTextList, nonSelectIconNameList, selectIconNameList, OnLeftTagChang, null, new Vector2(0, -100), nowShowTypeList.IndexOf(BagViewModel.Inst.NowShowBagType), true, "Ui/TagIcon/TagIcon2_RGB");    

        // Red points are added in tag order, so m_kRedPointList[i] belongs to tag i and to
        // nowShowTypeList[i]; only equipment and treasure tags get an aggregate red point type,
        // and the others are added without Init.
        List<GameObject> RightPageTagObjList = _TempRightPageTag.GetTagObjects();
        for (int i = 0; i < RightPageTagObjList.Count; i++)
        {
            RedPointPref redPointPred = GameUtils.GetChild<RedPointPref>(RightPageTagObjList[i], "RedPointPref", true);
            m_kRedPointList.Add(redPointPred);

            if (BagViewType.equipment == nowShowTypeList[i])
            {
                m_kRedPointList[i].Init(RedPointType.Item_EquipPart_All);
            }
            if(BagViewType.treasure == nowShowTypeList[i])
            {
                m_kRedPointList[i].Init(RedPointType.Item_Treasure_Blueprint_Part_All);
            }
        }

        // Both add and remove events go to RefreshPanelInfo2, which redraws only when the changed
        // bag belongs to the shown category; OnDestroy removes the same delegates, so the pairs
        // must stay matched.
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, RefreshPanelInfo2);
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, RefreshPanelInfo2);

        Main.Inst.GlobalEvent.AddEvent(eNameUI.BagView_Btn_Change, RefreshLeftPanelBtnEvent);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BagWindow);
    }

    /// <summary>
    /// Undoes the state set on open: unlocks LevelView, clears new-item marks, and unsubscribes the
    /// three events added in Initialization.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        LevelView.m_lock = false;

        // OpenedBagTags collects every bag type shown in this session (see RefreshListPanel), so
        // the new-item marks are cleared only in bags the player has seen.
        for (int i = 0; i < OpenedBagTags.Count; i++)
        {
            BagManager.Inst.GetBag(OpenedBagTags[i]).ClearAllItemNewTag();
        }

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, RefreshPanelInfo2);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, RefreshPanelInfo2);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.BagView_Btn_Change, RefreshLeftPanelBtnEvent);
    }


    /// <summary>
    /// 单击使用道具
    /// </summary>
    void UsePropClick()
    {
        // Items of the city_move child type call MapViewController.MoveCity(0, 0) instead of going
        // through PropUseManager.
        if (nowShowInfoData.baseData.childType == (int)ItemChildType.city_move)
        {
            MapViewController.MoveCity(0, 0);
        }
        else
        {
            // After use, the list is rebuilt and, if the selected slot is now empty, the selection
            // steps back one. For example, using the last item at SelectIndex 3 leaves slot 3
            // without an item, so SelectIndex becomes 2.
            PropUseManager.Inst.UseProp(nowShowInfoData, () =>
            {
                nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList);    
                if (null == NowListSelectItem && 0 < BagViewModel.Inst.SelectIndex)
                {
                    BagViewModel.Inst.SelectIndex--;
                }
                scrollList.RefreshAllShowItem();
                RefreshLeftPanel(NowListSelectItem);
            });
        }
    }

    void UseRedPack()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.RedPackUseWindow, nowShowInfoData);
    }

    /// <summary>
    /// 单击出售道具
    /// </summary>
    void SellPropClick()
    {
        // Unsellable items only show a short floating message made of the item name plus a
        // localized suffix.
        if (!nowShowInfoData.CanSell)
        {
            PopViewManager.Instance.ShowFloatView(nowShowInfoData.name + Lang.get("BagViewController_1"), 0.5f, 0);
        }
        else
        {
            // The count picker starts at 1 and caps at the owned count. The server call sends sid
            // and the chosen count; only on its response are awards shown, the count removed
            // locally, and the list rebuilt with the same step-back rule as UsePropClick.
            PopViewManager.Instance.ShowUsePopView(nowShowInfoData, nowShowInfoData.count, initNum: 1, itemName: Lang.get("Common_CanUseNum", nowShowInfoData.count), bShowNumAdjust: true, okText: Lang.get("Common_Sell"), buyHandler: (int count, object[] args) =>
                 {
                     GameNetBase.getNet<BagNet>().SellBagPropInfo(nowShowInfoData.sid, count, new CallBack<object>((object obj) =>
                     {
                         List<AwardData> awardDataList = obj as List<AwardData>;
                         if (null != awardDataList && 0 < awardDataList.Count)
                         {
                             GetAwardManager.Instance.ShowGetAwardWindow(awardDataList);
                         }
                         BagManager.Inst.RemoveItemData(nowShowInfoData, count, true);
                         nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList);
                         if (null == NowListSelectItem && 0 < BagViewModel.Inst.SelectIndex)
                         {
                             BagViewModel.Inst.SelectIndex--;
                         }
                         scrollList.RefreshAllShowItem();
                         RefreshLeftPanel(NowListSelectItem);
                     }));
                 });
        }
    }

    /// <summary>
    /// 单击获取途径
    /// </summary>
    void GetWayClick()
    {
        DropSourceModel.Instance.ShowDropSourceInfo(nowShowInfoData);
    }


    /// <summary>
    /// 分解装备碎片
    /// </summary>
    void ResolveClick()
    {
    }

/// <summary>
/// 装备物品合成
/// </summary>
    void SynthesisClick()
    {
        // The compound config is found by baseData.roleId. CanCompound runs with true here, but
        // SetCompoundBtnShowAndRedPoint passes false.
        CompoundConfig _CompoundConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(nowShowInfoData.baseData.roleId);
        if (!BagManager.Inst.CanCompound(nowShowInfoData, true))
        {
            return;
        }
        EquipmentNet net = GameNetBase.getNet<EquipmentNet>();
        // The request sends the config id as a string. On response it parses the awards, removes
        // one set of CostPropArray locally, and re-sorts with EquipPartSort so the order matches
        // what RefreshListPanel produced.
        net.CompoundEquipment(_CompoundConfig.id.ToString(), new CallBack<object>(
            (object erlArray) =>
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(21);
                List<AwardData> awardDataList = PlayerModel.Inst.ParseAward(erlArray as ErlArray, 2);
                if (null != awardDataList && 0 < awardDataList.Count)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(awardDataList);
                }

                BagManager.Inst.RemoveItemDataForConfig(_CompoundConfig.CostPropArray,1);
                nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList);
                nowDataList = EquipPartSort(nowDataList);
                if (null == NowListSelectItem && 0 < BagViewModel.Inst.SelectIndex)
                {
                    BagViewModel.Inst.SelectIndex--;
                }
                scrollList.RefreshAllShowItem();
                RefreshLeftPanel(NowListSelectItem);

            }));
    }

    /// <summary>
    /// 装备物品强化ClickHandles
    /// </summary>
    void IntensifyClick()
    {
        // Passes the selected item and the equipment list built by ConvertToEquipData, plus a
        // callback that redraws the info panel and cells.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.EquipmentStrengthWindow, nowShowInfoData, ConvertToEquipData(),
            new CallBack(() =>
           {
               RefreshLeftPanel(NowListSelectItem);
               scrollList.RefreshAllShowItem();
           }));
    }

    void IntensifyTreasureClick()
    {
        // The as cast gives null when the selected slot is not an EquipData, and that null is
        // passed on to the window.
        EquipData _EquipData = NowListSelectItem as EquipData;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SmeltTreasureChildWindow,_EquipData
            , new CallBack(() =>
            {
                scrollList.RefreshAllShowItem();
                RefreshLeftPanel(NowListSelectItem);
            }));
    }

    void MakeTreasureClick()
    {

        // Stores the selected sid under the TreasuryView key before the guide moves to the
        // Treasury building.
        SGGame.Instance.SavePassData("TreasuryView", NowListSelectItem.sid);
        FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Treasury);
    }

    void PropRemovalClick()
    {
        // The removal window returns the chosen count, sent as "sid,count", for example sid 1005
        // and count 3 give "1005,3".
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.PropRemovalWindow, NowListSelectItem,new CallBack<int>((int count) =>
        {
            // Inside the cross-battle server the request moves goods in, so the count is added to
            // the local bag; outside it, the count is removed from the local bag.
            if (CrossBattleModel.Inst.IsInServer)
            {
                GameNetBase.getNet<CrossBattleNet>().CrossBattleRemovalGoods((NowListSelectItem.sid + "," + count), new CallBack(() =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("RemovalSuccessTip"));
                    BagManager.Inst.AddItemData(NowListSelectItem.sid, count);
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.PropRemovalWindow);
                }));
            }
            else
            {
                GameNetBase.getNet<CrossBattleNet>().LocalRemovalGoods((NowListSelectItem.sid + "," + count), new CallBack(() =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("RemovalSuccessTip"));
                    BagManager.Inst.RemoveItemData(NowListSelectItem.sid, count);
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.PropRemovalWindow);
                }));
            }
        }));
    }

    /// <summary>
    /// Copies nowDataList up to the first null slot. Entries that are not EquipData are still
    /// added, as null, by the as cast.
    /// </summary>
    private List<EquipData> ConvertToEquipData()
    {
        List<EquipData> equipDatas = new List<EquipData>();

        for (int j = 0; j < nowDataList.Count; j++)
        {
            if (null == nowDataList[j])
            {
                break;
            }
            EquipData _equipData = nowDataList[j] as EquipData;
            equipDatas.Add(_equipData);
        }
        return equipDatas;
    }



    /// <summary>
    /// The tag index is used directly as an index into nowShowTypeList. The selected tag's red
    /// point is hidden and the others are shown; then the top tags are rebuilt for the new
    /// category.
    /// </summary>
    void OnLeftTagChang(int index, GameObject newobj, GameObject oldobj)
    {
        BagViewModel.Inst.NowShowBagType = nowShowTypeList[index];
        for (int i = 0; i < m_kRedPointList.Count; i++)
        {
            if (i != index)
            {
                m_kRedPointList[i].Show();
            }
            else
            {
                m_kRedPointList[i].Hide();
            }
        }
        RefreshInitTipPageTag();
    }

    /// <summary>
    /// SelectIndex resets to 0 on every screen change except the first one after opening, where
    /// IsInitOpen is used up so the stored selection is kept.
    /// </summary>
    void OnTopTagChang(int index, GameObject newobj, GameObject oldobj)
    {
        BagViewModel.Inst.NowScreenType = index;

        if (!BagViewModel.Inst.IsInitOpen)
        {
            BagViewModel.Inst.SelectIndex = 0;
        }
        else
        {
            BagViewModel.Inst.IsInitOpen = false;
        }

        RefreshListPanel();

        UpdateTopRedPoint(index);
    }

    /// <summary>
    /// For the equipment category every top red point follows the selected screen: all shown unless
    /// that screen is the equipment-part type, in which case all are hidden. Other categories hide
    /// them all.
    /// </summary>
    void UpdateTopRedPoint(int index)
    {
        List<ItemType> itemTypeList = BagViewModel.Inst.GetBagScreenTypeList(BagViewModel.Inst.NowShowBagType);

        if (BagViewType.equipment == BagViewModel.Inst.NowShowBagType)
        {
            for (int i = 0; i < m_kTopRedPointList.Count; i++)
            {
                if (ItemType.装备碎片 != itemTypeList[index])
                {
                    m_kTopRedPointList[i].Show();
                }
                else
                {
                    m_kTopRedPointList[i].Hide();
                }
            }
        }
        else
        {
            for (int i = 0; i < m_kTopRedPointList.Count; i++)
            {
                m_kTopRedPointList[i].Hide();
            }
        }
    }


    /// <summary>
    /// Only the clicked cell is highlighted. The cell's GameObject name must be its numeric data
    /// index, because int.Parse turns it into SelectIndex and throws on any other name.
    /// </summary>
    void OnItemClick(GameObject o)
    {
        for (int i = 0; i < scrollList.Items.Count; i++)
        {
            if (scrollList.Items[i] != null)
            {
                scrollList.Items[i].GetComponent<ItemPref>().SetSelect(scrollList.Items[i] == o);
            }
        }

        // 当前选中的道具下标
        BagViewModel.Inst.SelectIndex = int.Parse(o.name);
        RefreshLeftPanel(NowListSelectItem);
    }

    /// <summary>
    /// More than one screen name means the top tag strip is shown. Background and list are then
    /// pushed down by 58.25 and 67.5 units; otherwise they keep 0 and 13.5 unit margins.
    /// </summary>
    public void SetPanelSize()
    {
        //用于适配。
        bool needMoreSpace = BagViewModel.Inst.NowBagScreenNameList.Count > 1;
        RectTransform _nowRectTransform = null;
        if (needMoreSpace)
        {
            //背景图。
            _nowRectTransform = rightPanel.Find("Bg").GetComponent<RectTransform>();
            _nowRectTransform.offsetMax = new Vector2(0f, -58.25f);
            _nowRectTransform.offsetMin = new Vector2(0f, 0f);

            //列表框。
            _nowRectTransform = scrollList.GetComponent<RectTransform>();
            _nowRectTransform.offsetMax = new Vector2(-13.5f, -67.5f);
            _nowRectTransform.offsetMin = new Vector2(13.5f, 13.5f);
            //当前中间槽位。
            BgImage.offsetMax = new Vector3(-10.8f, -9f, 0f);
        }
        else
        {
            //背景图。
            _nowRectTransform = rightPanel.Find("Bg").GetComponent<RectTransform>();
            _nowRectTransform.offsetMax = new Vector2(-0f, 0f);
            _nowRectTransform.offsetMin = new Vector2(0f, 0f);

            //列表框。
            _nowRectTransform = scrollList.GetComponent<RectTransform>();
            _nowRectTransform.offsetMax = new Vector2(-13.5f, -13.5f);
            _nowRectTransform.offsetMin = new Vector2(13.5f, 13.5f);
            //当前中间槽位。
            BgImage.offsetMax = new Vector3(-10.8f, -13.5f, 0f);
        }
    }

    /// <summary>
    /// Sizes the panel before the top tags are built, then selects the stored NowScreenType and
    /// rebuilds their red points.
    /// </summary>
    void RefreshInitTipPageTag()
    {
        tPageTag = transform.Find("TopPageTagPref").GetComponent<PageTagManager>();
        tPageTag.needInitCallBack = true;
        List<string> tBuy = BagViewModel.Inst.NowBagScreenNameList;

        SetPanelSize();

        tPageTag.InitTopPageTag_V2(tBuy, OnTopTagChang, BagViewModel.Inst.NowScreenType, false);
        RefreshTopRedPoint();
    }

    /// <summary>
    /// Assumes the top tag manager made at least one tag per screen type, because gameObjList is
    /// indexed by the position in the type list.
    /// </summary>
    void RefreshTopRedPoint()
    {
        m_kTopRedPointList.Clear();
        List<GameObject> gameObjList = tPageTag.GetTagObjects();
        List<ItemType> itemTypeList = BagViewModel.Inst.GetBagScreenTypeList(BagViewModel.Inst.NowShowBagType);
        for (int i = 0; i < itemTypeList.Count; i++)
        {
            RedPointPref redPointPref = GameUtils.GetChild<RedPointPref>(gameObjList[i], "RedPointPref", true);
            m_kTopRedPointList.Add(redPointPref);

            if (ItemType.装备碎片 == itemTypeList[i])
            {
                m_kTopRedPointList[i].Init(RedPointType.Item_EquipPart_All);
            }
            else if(ItemType.treasure_blueprint_part == itemTypeList[i])
            {
                m_kTopRedPointList[i].Init(RedPointType.Item_Treasure_Blueprint_Part_All);
            }else
            {
                // Screens that are neither equipment parts nor blueprint parts get a red point
                // with type None, so every index in m_kTopRedPointList still has an entry.
                m_kTopRedPointList[i].Init(RedPointType.None);
            }
            m_kTopRedPointList[i].Show();
        }
    }

    /// <summary>
    /// Redraws from the current screen list and selection without checking which bag changed.
    /// </summary>
    void RefreshPanelInfo(params object[] args)
    {
        nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList);
        scrollList.RefreshAllShowItem();
        RefreshLeftPanel(NowListSelectItem);
    }

    /// <summary>
    /// args[0] must be a List of ItemBagType. The window redraws only if one of them maps to the
    /// category on screen.
    /// </summary>
    void RefreshPanelInfo2(params object[] args)
    {
        List<ItemBagType> _ItemBagTypeList = args[0] as List<ItemBagType>;
        bool _ShowRefresh = false;
        for (int i = 0; i < _ItemBagTypeList.Count; i++)
        {
            ItemBagType _ItemBagType = _ItemBagTypeList[i];
            BagViewType _BagViewType = BagViewModel.Inst.GetBagViewTypeWith(_ItemBagType);
            if(_BagViewType == BagViewModel.Inst.NowShowBagType)
            {
                _ShowRefresh = true;
                break;
            }
        }
        if(false == _ShowRefresh)
        {
            return;
        }

        nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList);
        // Passes the new count so the scroll list can adjust its cell count before redrawing.
        scrollList.RefreshAllShowItem(nowDataList.Count);
        RefreshLeftPanel(NowListSelectItem);
    }

    #region 左侧提示栏，信息刷新

    /// <summary>
    /// Stores the data before the InLoad check, so a call made during loading still decides what
    /// the panel shows once it arrives.
    /// </summary>
    public void RefreshLeftPanel(ItemData _data)
    {
        nowShowInfoData = _data;

        if (InLoad)
        {
            return;
        }

        if (leftPanel == null)
        {
            InLoad = true;
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/BagView/BagItemInfoPanel", (GameObject _panel) =>
             {
                 // Unity's overloaded == reports a destroyed controller as null, so a panel that
                 // arrives after the window closed is destroyed instead of attached.
                 if (this == null || this.gameObject == null)
                 {
                     GameObject.Destroy(_panel);
                     return;
                 }
                 leftPanel = _panel.transform;
                 leftPanel.SetParent(transform, false);
                 if(CommonModel.Inst.IsNeedAdapter)
                 {
                     CommonModel.Inst.SetFakeCenterPiovot(leftPanel.GetComponent<RectTransform>());
                 }
                 leftPanel.GetComponent<ItemInfoPanel>().RefreshPanel(nowShowInfoData);
                 RefreshLeftPanelBtn(nowShowInfoData);
                 InLoad = false;
             });
        }
        else
        {
            leftPanel.GetComponent<ItemInfoPanel>().RefreshPanel(nowShowInfoData);
            RefreshLeftPanelBtn(nowShowInfoData);
        }
    }

    Transform btn;
    Transform btn1;
    Transform btn2;

    GameObject bnt2Effect;
    RedPointPref m_kRedPoint_Btn1;
    RedPointPref m_kRedPoint_Btn2;

    /// <summary>
    /// Replaces onClick with a fresh event. The same buttons are reused for every item, so the last
    /// item's listener must not fire too; the button is also made active and not gray.
    /// </summary>
    public void SetBtn(Transform tran, string btnName, UnityAction call)
    {
        AorButton _AorButton = tran.GetComponent<AorButton>();
        _AorButton.transform.Find("Text").GetComponent<Text>().text = btnName;
        _AorButton.SetGrayWithInteractable(false);
        _AorButton.onClick = new Button.ButtonClickedEvent();
        _AorButton.onClick.AddListener(call);
    }

    void RefreshLeftPanelBtnEvent(params object[] _Args)
    {
        RefreshLeftPanelBtn(nowShowInfoData);
    }

    /// <summary>
    /// Expects leftPanel to be loaded. It hides every button, defaults btn1 to the Get action and
    /// clears both red points, then turns on only what the item's bag type and child type allow;
    /// null data leaves everything hidden.
    /// </summary>
    public void RefreshLeftPanelBtn(ItemData _data)
    {
        btn = leftPanel.Find("Btn");
        btn1 = leftPanel.Find("BtnGrid/Btn1");
        m_kRedPoint_Btn1 = GameUtils.GetChild<RedPointPref>(btn1.gameObject, "RedPointPref", true);
        btn2 = leftPanel.Find("BtnGrid/Btn2");
        m_kRedPoint_Btn2 = GameUtils.GetChild<RedPointPref>(btn2.gameObject, "RedPointPref", true);

        btn.gameObject.SetActive(false);
        btn1.gameObject.SetActive(false);
        SetBtn(btn1, Lang.get("Common_Get"), GetWayClick);
        btn2.gameObject.SetActive(false);
        m_kRedPoint_Btn1.Init(RedPointType.None);
        m_kRedPoint_Btn2.Init(RedPointType.None);

        if (_data == null)
        {
            return;
        }
        // The compound effect is hidden for every item and shown again only by
        // SetCompoundBtnShowAndRedPoint when compounding is possible.
        if (null != bnt2Effect)
        {
            bnt2Effect.SetActive(false);
        }
        switch (_data.GetBagType)
        {
            case ItemBagType.goods:
                switch ((ItemChildType)_data.baseData.childType)
                {
                    case ItemChildType.recovery_goods:
                    case ItemChildType.box_goods:
                    case ItemChildType.level_box_goods:
                    case ItemChildType.barracks_goods:
                    case ItemChildType.buff_goods:
                    case ItemChildType.protect_goods:
                    case ItemChildType.city_move:
                    case ItemChildType.box_Res:
                    case ItemChildType.lock_Box:
                    case ItemChildType.lv_Lock_Box:
                    case ItemChildType.trumpet:
                    case ItemChildType.activity_box:
                    case ItemChildType.weapon_goods:
                    case ItemChildType.skin_goods:
					case ItemChildType.buff_goods_res:
                        {
                            btn.gameObject.SetActive(true);
                            SetBtn(btn, Lang.get("Common_Use"), UsePropClick);
                            // When cross battle is open, the player can join and the item is
                            // removable, the single Use button becomes a pair: Use on btn1 and
                            // Removal on btn2.
                            if (CrossBattleModel.Inst.canJoin && CrossBattleModel.Inst.CurState == CrossBattleState.Opened && _data.baseData.IsCanRemoval)
                            {
                                btn.gameObject.SetActive(false);
                                btn1.gameObject.SetActive(true);
                                SetBtn(btn1, Lang.get("Common_Use"), UsePropClick);

                                btn2.gameObject.SetActive(true);
                                SetBtn(btn2, Lang.get("Common_Removal"), PropRemovalClick);
                            }
                        }
                        break;
                    case ItemChildType.activity_prop:
                        if (_data.CanSell)
                        {
                            btn.gameObject.SetActive(true);
                            SetBtn(btn, Lang.get("Common_Sell"), SellPropClick);
                        }
                        break;
                    case ItemChildType.red_pack:
                        btn.gameObject.SetActive(true);
                        SetBtn(btn, Lang.get("Common_Use"), UseRedPack);
                        break;
                    default:
                        // Goods with other child types show only a Removal button, under the same
                        // cross-battle conditions.
                        if (CrossBattleModel.Inst.canJoin && CrossBattleModel.Inst.CurState == CrossBattleState.Opened && _data.baseData.IsCanRemoval)
                        {
                            btn.gameObject.SetActive(true);
                            SetBtn(btn, Lang.get("Common_Removal"), PropRemovalClick);
                        }
                        break;

                }
                break;
            case ItemBagType.equipment:           
            case ItemBagType.card:
            case ItemBagType.mount:
                btn1.gameObject.SetActive(true);
                SetBtn(btn2, Lang.get("Common_Resolve"), ResolveClick);//功能暂未开放，先屏蔽
                btn2.gameObject.SetActive(true);
                // The second SetBtn replaces btn2's label and listener, so btn2 ends as the
                // Intensify button.
                SetBtn(btn2, Lang.get("Common_Intensify"), IntensifyClick);
                break;
            case ItemBagType.card_part:
            case ItemBagType.mount_part_and_mount_equipment_part:
                btn1.gameObject.SetActive(true);
                btn2.gameObject.SetActive(true);
                SetBtn(btn2, Lang.get("Common_Synthesis"), SynthesisClick);
                break;
            case ItemBagType.equipment_part:
                btn1.gameObject.SetActive(true);
                btn2.gameObject.SetActive(true);
                SetBtn(btn2, Lang.get("Common_Synthesis"), SynthesisClick);

                SetCompoundBtnShowAndRedPoint(_data);
                break;
            case ItemBagType.宝石:
            case ItemBagType.material:
                btn1.gameObject.SetActive(true);
                btn2.gameObject.SetActive(true);
                SetBtn(btn2, Lang.get("Common_Sell"), SellPropClick);
                break;
            case ItemBagType.treasure:
                btn1.gameObject.SetActive(true);
                btn2.gameObject.SetActive(true);
                SetBtn(btn2, Lang.get("Common_IntensifyTreasure"), IntensifyTreasureClick);
                break;
            case ItemBagType.treasure_material:
                btn.gameObject.SetActive(true);
                SetBtn(btn, Lang.get("Common_Get"), GetWayClick);
                break;
            case ItemBagType.treasure_blueprint:
                //0 表示图纸默认状态
                //1 表示在黑市查看拥有的图纸
                if (TreasureInfoPanel.State == 1)
                {
                    btn.gameObject.SetActive(true);
                    SetBtn(btn, Lang.get("Common_Get"), () =>
                     {
                         FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.BlackMarket);
                     });
                }
                else
                {
                    btn1.gameObject.SetActive(true);
                    btn2.gameObject.SetActive(true);
                    SetBtn(btn2, Lang.get("Common_MakeTreasure"), MakeTreasureClick);
                }
                break;
            case ItemBagType.treasure_blueprint_part:
                btn1.gameObject.SetActive(true);
                btn2.gameObject.SetActive(true);
                SetBtn(btn2, Lang.get("Common_Synthesis"), SynthesisClick);
                SetCompoundBtnShowAndRedPoint(_data);
                break;
        }
    }

    /// <summary>
    /// Sets btn2's red point from the item and grays it out when compounding isn't possible. When
    /// it is possible, the glow effect loads once, is scaled 1.55 by 1.2, and is placed as btn2's
    /// first child so it draws behind the rest of the button.
    /// </summary>
    void SetCompoundBtnShowAndRedPoint(ItemData _data)
    {
        m_kRedPoint_Btn2.InitItemTip(_data);

        AorButton _AorButton = btn2.GetComponent<AorButton>();
        bool _CanCompound = BagManager.Inst.CanCompound(_data, false);
        _AorButton.SetGrayWithInteractable(false == _CanCompound);
        if (_CanCompound)
        {
            if (null == bnt2Effect)
            {
                AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/haogan_effect/haogan_effect", (GameObject _ReturnObject) =>
                {
                    if (this == null)
                    {
                        GameObject.Destroy(_ReturnObject);
                        return;
                    }

                    bnt2Effect = _ReturnObject;
                    bnt2Effect.transform.localScale = new Vector3(1.55f, 1.2f, 1f);
                    bnt2Effect.transform.SetParent(btn2.transform, false);
                    bnt2Effect.transform.SetSiblingIndex(0);
                });
            }
            else
            {
                bnt2Effect.SetActive(true);
            }
        }
    }

    #endregion


    #region TopList的刷新

    /// <summary>
    /// Turns the category and screen into the bag type whose new-item marks OnDestroy will clear;
    /// categories not listed keep goods. It then rebuilds the list and the info panel before the
    /// grid.
    /// </summary>
    public void RefreshListPanel()
    {
        ItemBagType tbType = ItemBagType.goods;
        switch (BagViewModel.Inst.NowShowBagType)
        {
            case BagViewType.goods:
                tbType = ItemBagType.goods;
                break;
            case BagViewType.equipment:
                // For equipment, screen 0 is equipment and every other screen is equipment parts.
                if (BagViewModel.Inst.NowScreenType == 0)
                {
                    tbType = ItemBagType.equipment;
                }
                else
                {
                    tbType = ItemBagType.equipment_part;
                }
                break;
            case BagViewType.material:
                tbType = ItemBagType.material;
                break;
            case BagViewType.treasure:
                List<ItemType> _TempItemTypeList = BagViewModel.Inst.GetBagScreenTypeList(BagViewModel.Inst.NowShowBagType);
                // Treasure screens are resolved through the screen type list, so NowScreenType
                // must be a valid index into it.
                switch (_TempItemTypeList[BagViewModel.Inst.NowScreenType])
                {
                    case ItemType.treasure:
                        tbType = ItemBagType.treasure;
                        break;
                    case ItemType.treasure_material:
                        tbType = ItemBagType.treasure_material;
                        break;
                    case ItemType.treasure_blueprint:
                        tbType = ItemBagType.treasure_blueprint;
                        break;
                    case ItemType.treasure_blueprint_part:
                        tbType = ItemBagType.treasure_blueprint_part;
                        break;
                }
                break;
        }

        if(OpenedBagTags.IndexOf(tbType) == -1)
        {
            OpenedBagTags.Add(tbType);
        }

        nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList);
        nowDataList = EquipPartSort(nowDataList);

        RefreshLeftPanel(NowListSelectItem);
        if (isInitShow)
        {
            scrollList.IsInitNotDrag = true;
            BgImage.gameObject.SetActive(true);
            scrollList.InitItemFinish = () =>
            {
                BgImage.gameObject.SetActive(false);
                scrollList.IsInitNotDrag = false;
            };
        }
        // Clears the data on existing cells first so no cell shows the previous screen's item
        // before it is refilled.
        RefreshAllItemNull();
        // 右侧创建格子
        scrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem
                , "TSUprefabs/BagView/OnlyBagItem", BagViewModel.Inst.SelectIndex);

    }

    /// <summary>
    /// Only equipment-part screens are sorted: compoundable first, then higher quality, then lower
    /// equipPart, then higher id. Null slots get false, -1, 100 and -1 and fall to the end; for
    /// example A (compoundable, quality 3), B (not, quality 5) and null sort as A, B, null.
    /// </summary>
    private List<ItemData> EquipPartSort(List<ItemData> list)
    {
        if (BagViewModel.Inst.NowShowBagType == BagViewType.equipment && BagViewModel.Inst.NowScreenType != 0)
        {
            list = list.OrderByDescending(v => v != null ? BagManager.Inst.CanCompound(v, false) : false).ThenByDescending(v => v != null ? v.baseData.quality : -1).
                    ThenBy(v => {
                        if (v == null)
                        {
                            return 100;
                        }
                        EquipConfig _EquipConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(v.baseData.roleId);
                        return _EquipConfig.equipPart;
                    }).
                    ThenByDescending(v => v != null ? v.baseData.id : -1).ToList();
        }
        return list;
    }

    /// <summary>
    /// Indexes past nowDataList give an empty cell. New marks, counts and clicks are enabled only
    /// for real items, and the highlight only for the SelectIndex cell when it holds an item.
    /// </summary>
    void RefreshItem(Transform t,int index)
    {
        ItemPref _ItemPref = t.GetComponent<ItemPref>();
        ItemData _ItemData = index < nowDataList.Count ? nowDataList[index] : null;
        _ItemPref.SetData(_ItemData);
        _ItemPref.ShowNewTag(_ItemData != null && _ItemData.IsNew);
        _ItemPref.ShowCount(_ItemData != null);
        _ItemPref.SetSelect(index == BagViewModel.Inst.SelectIndex && NowListSelectItem != null);
        if (index == BagViewModel.Inst.SelectIndex && NowListSelectItem != null)
        {
            _SelectedItemCache = t.GetComponent<YoukiaUnity.GUI.AorUI.Components.Assets.ListItem>();
        }
        bool canClick = index < nowDataList.Count && nowDataList[index] != null;
        _ItemPref.SetClick(OnItemClick, canClick);
    }

    /// <summary>
    /// Does nothing before the scroll list has created any cells.
    /// </summary>
    void RefreshAllItemNull()
    {
        if (null == scrollList.Items)
        {
            return;
        }
        for (int i = 0; i < scrollList.Items.Count; i++)
        {
            if (scrollList.Items[i] != null)
            {
                ItemPref itemPref = scrollList.Items[i].GetComponent<ItemPref>();
                itemPref.SetData(null);
            }
        }
    }

    #endregion

    /// <summary>
    /// 当前显示的左侧信息
    /// </summary>
    public ItemData NowListSelectItem
    {
        // Returns null both past the end of the list and for padded null slots. A negative
        // SelectIndex is not checked; the decrement paths only step down while it is above zero.
        get
        {
            if(BagViewModel.Inst.SelectIndex >= nowDataList.Count)
            {
                return null;
            }
            return nowDataList[BagViewModel.Inst.SelectIndex];
        }
    }

    /// <summary>
    /// Index i matches category tag i; filled once in Initialization.
    /// </summary>
    private List<RedPointPref> m_kRedPointList = new List<RedPointPref>();
    /// <summary>
    /// Cleared and refilled each time the top tags are rebuilt, one entry per screen type.
    /// </summary>
    private List<RedPointPref> m_kTopRedPointList = new List<RedPointPref>();
}
