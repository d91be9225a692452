/*
 * Builds one row of an exchange activity: the cost items go in one scroll list, and one or two
 * alternative reward groups go in two more lists. The row also shows a "current/all" exchange
 * count and an exchange button. InitView fills everything, and the scroll lists call
 * RefreshItem0/1/2 for each cell. Clicking a reward cell picks its group into m_currentIndex,
 * which the button later sends with the exchange request. After a successful exchange the row
 * dispatches ActivityExchangeEndBuyRefresh, and every row subscribed in Awake reruns InitView.
 * IsCanBuy also sets usecount, which the buy callback reuses to deduct the cost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;



public class ExchangeActivityItem : MonoBehaviour
{
    /// <summary>
    /// Scroll list for the cost items taken from ConditionList.
    /// </summary>
    private MyScrollList m_MyScrollList;
    private GridLayoutGroup m_TargetMyScrollList;
    private Text m_stateText;
    private AorButton m_btn;
    private ExchangeActivityWindow m_ExchangeActivityWindow;
    private ActivityExchange m_activity;
    private ActivityExchangeData m_currentData;

    /// <summary>
    /// Cells of reward group 0 (list 1) and group 1 (list 2), kept so RefreshItemSelect can
    /// highlight or clear a whole group at once.
    /// </summary>
    List<ItemPref> m_ListItemPref1 = new List<ItemPref>();
    List<ItemPref> m_ListItemPref2 = new List<ItemPref>();

    string _showContent = string.Empty;
    private Transform m_Transform;
    /// <summary>
    /// Set before the exchange request and cleared in its response, so repeated clicks while a
    /// request is pending do nothing.
    /// </summary>
    private bool m_buying = false;
    private AorImage discount;
    private AorText discounttext;
    private AorImage redline;
    private AorText discountcount;
    private AorImage m_Equal;
    private GameObject m_textPrefabobj;
    private MyScrollList m_ExchangeScrollList1;
    private MyScrollList m_ExchangeScrollList2;
    private GameObject m_frame1obj;
    private GameObject m_frame2obj;
    /// <summary>
    /// Selected reward group, 0 or 1. It is sent as the group argument of ExchangeThing and is kept
    /// across InitView calls on the same row.
    /// </summary>
    private int m_currentIndex;
    private bool m_inited;

    void Awake()
    {
        m_Transform = transform;
        m_stateText = m_Transform.Find("stateBack/Text").GetComponent<Text>();
        m_btn = m_Transform.Find("btn").GetComponent<AorButton>();
        m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
        m_TargetMyScrollList = m_Transform.Find("TargetScrollList/Panel").GetComponent<GridLayoutGroup>();
        m_Equal = m_Transform.Find("Equal").GetComponent<AorImage>();
        discount = m_Transform.Find("discount").GetComponent<AorImage>();
        discounttext = m_Transform.Find("discount/Text").GetComponent<AorText>();
        redline = m_Transform.Find("redline").GetComponent<AorImage>();
        discountcount = m_Transform.Find("discountText").GetComponent<AorText>();
        m_textPrefabobj = m_Transform.Find("TextPrefab").gameObject;
        m_frame1obj = m_Transform.Find("Frame1").gameObject;
        m_frame2obj = m_Transform.Find("Frame2").gameObject;
        // Each row listens for the end-of-exchange event, so an exchange on any row redraws all
        // rows. OnDestroy removes this listener.
        Main.Inst.GlobalEvent.AddEvent(eName.ActivityExchangeEndBuyRefresh, ActivityExchangeEndBuyRefresh);
        m_ExchangeScrollList1 = m_Transform.Find("ExchangeScrollList1").GetComponent<MyScrollList>();
        m_ExchangeScrollList2 = m_Transform.Find("ExchangeScrollList2").GetComponent<MyScrollList>();
    }

    /// <summary>
    /// Shows the discount overlay for a cost cell: a discount badge, the undiscounted price and a
    /// red strike line. The three overlay objects are created on the first call that has a positive
    /// discount, parented under that call's cell and text; later calls only update their text and
    /// visibility.
    /// </summary>
    private void SetDiscount(Transform trans, AorText text)
    {
        // Discount is stored as a whole-number percent. For example 80 becomes 0.8 here.
        count = m_currentData.Discount * 0.01f;

        // With no discount, the price text returns to its centred position and any overlay pieces
        // are hidden.
        if (count <= 0)
        {
            text.gameObject.transform.localPosition = new Vector3(0, 5.6f, 0);
            // goT is created last, so if it exists, goitem and goTT exist as well.
            if (goT != null)
            {
                goT.gameObject.SetActive(false);
                goTT.gameObject.SetActive(false);
                goitem.gameObject.SetActive(false);
            }
            
            return;
        }
        text.gameObject.transform.localPosition = new Vector3(text.gameObject.transform.localPosition.x, 24.6f, 0);
       
        // For example, Discount 80 shows "8" followed by the localized suffix.
        discounttext.text = m_currentData.Discount*0.1f + Lang.@get("ExchangeActivityWindow_77");
        // The badge is cloned from the template image on first use. Afterwards only the clone's
        // Text child is updated.
        if (goitem == null)
        {
            goitem =GameUtils.addChild(discount.gameObject, trans, true);
            goitem.gameObject.SetActive(true);
            goitem.transform.localPosition = new Vector3(-22f, 26f, 0);
        }
        else
        {           
            goitem.transform.Find("Text").gameObject.GetComponent<AorText>().text = discounttext.text;
        }
        goitem.gameObject.SetActive(true);
        // The original price is the shown cost divided by the factor and truncated. For example, a
        // cost of 400 at 0.8 shows 500.
        discountcount.text =  ((int)(GameUtils.Str2Int(((Text)text).text) / count)).ToString();
        if (goTT == null)
        {
            goTT = GameUtils.addChild(discountcount.gameObject, text.gameObject.transform, true);
            goTT.transform.localPosition = new Vector3(0, -35, 0);
        }
        else
        {
            goTT.GetComponent<AorText>().text = discountcount.text;
        }
        goTT.gameObject.SetActive(true);
        if (goT == null)
        {
            goT = GameUtils.addChild(redline.gameObject, text.gameObject.transform, true);
            goT.transform.localPosition = new Vector3(17.2f, -35, 0);
        }
        goT.gameObject.SetActive(true);
    }

    public void InitView(ActivityExchange activity, ActivityExchangeData data, ExchangeActivityWindow _ExchangeActivityWindow)
    {
        m_btn.SetGray(false);
        m_ExchangeActivityWindow = _ExchangeActivityWindow;
        m_activity = activity;
        m_currentData = data;
        m_stateText.text = data.CurrentCount + "/" + data.AllCount;

        // Titles "1" and "2" both load the Equal_1 sprite, and any other title loads the arrows
        // sprite. Each is resized to its native size once loaded.
        if (activity.tittle.Equals("1"))
        {
          
            m_Equal.LoadImage("Ui/Activity/Activity2_RGB", "Equal_1",
                (img) =>
                {
                    img.SetNativeSize();
                });
        }
        else if (activity.tittle.Equals("2"))
        {
            m_Equal.LoadImage("Ui/Activity/Activity2_RGB", "Equal_1",
               (img) =>
               {
                   img.SetNativeSize();
               });
        }
        else {
            m_Equal.LoadImage("Ui/Activity/Activity2_RGB", "arrows",
              (img) =>
              {
                  img.SetNativeSize();
              });
        }
        // IsCanBuy also sets usecount, which the button callback below uses to deduct the cost.
        if (IsCanBuy(m_currentData))
        {
            // Only the first condition is treated as the cost to deduct.
            var _Itemdata = ItemData.GetNewItemData(m_currentData.ConditionList[0].sid);

            GameUtils.JustAddOneButtonEvent(m_btn, () =>
            {
                if (m_buying)
                { 
                    return;
                }
                
                // The exchange request is wrapped in a callback so it can either run at once or be
                // passed along with the confirmation event.
                CallBack<object[]> _CallBack = (_parameters) =>
                {
                    m_buying = true;
                    GameNetBase.getNet<ActivityNet>().ExchangeThing(m_activity.sid, data.Sid, 1, m_currentIndex, (erlArray) =>
                    {
                        m_buying = false;
                        // The local count is raised before the redraw event, so the rerun InitView
                        // shows the new "current/all" value and re-checks IsCanBuy.
                        data.CurrentCount++;
                        // Resource costs are taken from the player's coin resources using the sid
                        // as a ResType. Other costs are removed from the bag.
                        if (_Itemdata.IsRes)
                        {
                            PlayerModel.Inst.UseCoinResource((ResType)(int)_Itemdata.sid, usecount);
                        }
                        else
                        {
                            BagManager.Inst.RemoveItemData(_Itemdata, usecount, true);
                        }
                        List<AwardData> data2 = PlayerModel.Inst.ParseAward(erlArray,2);
                        GetAwardManager.Instance.ShowGetAwardWindow(data2);
                        m_ExchangeActivityWindow.RefreshOwnCount();                       
                       // Every row, this one included, reruns InitView when this event fires.
                       Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityExchangeEndBuyRefresh, m_currentData.Sid);
                    });
                };

                // When the popup is needed, the callback is handed over with the event instead of
                // being run here. The event also carries the selected reward group.
                if (PlayerPrefsManager.Instance.IsNeedPop(POP_TYPE.ExchangeActivity))
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityStartBuy, data.TargetPreAwardDataList[m_currentIndex], _CallBack, m_currentData.Sid);
                }
                else
                {
                    _CallBack(null);
                }
                
               

            });

        }
        else
        {
            // The greyed button still reacts, showing a short floating tip instead of exchanging.
            m_btn.SetGray(true);
            GameUtils.JustAddOneButtonEvent(m_btn, () =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ExchangeActivityItem_Tip1"), 0.5f);
            });
        }

        m_MyScrollList.StartUpdataDragInfo(data.ConditionList.Count, RefreshItem0, "TSUprefabs/Common/Items/BagItem");
        m_MyScrollList.gameObject.transform.localPosition = new Vector3(m_MyScrollList.gameObject.transform.localPosition.x, -8, m_MyScrollList.gameObject.transform.localPosition.z);
        // Cleared before the reward lists are rebuilt, so RefreshItem1/2 register the new cells
        // instead of adding to those from an earlier InitView.
        m_ListItemPref1.Clear();
        m_ListItemPref2.Clear();


        m_ExchangeScrollList1.StartUpdataDragInfo(data.TargetPreAwardDataList[0].Count, RefreshItem1, "TSUprefabs/Common/Items/BagItem");

        // A second reward group shows the text prefab, the second list and both frames.
        if (data.TargetPreAwardDataList.Count > 1)
        {
           
            m_textPrefabobj.SetActive(true);
            m_ExchangeScrollList2.gameObject.SetActive(true);
            m_ExchangeScrollList2.StartUpdataDragInfo(data.TargetPreAwardDataList[1].Count, RefreshItem2, "TSUprefabs/Common/Items/BagItem");
            // Frame 2 is sized for two cells (226 wide, at x 555) or one cell (113 wide, at x
            // 497.6). 226 is twice 113.
            if (data.TargetPreAwardDataList[1].Count > 1)
            {
                RectTransform framerect = m_frame2obj.transform.GetComponent<RectTransform>();
                framerect.sizeDelta = new Vector2(226, framerect.sizeDelta.y);
                framerect.anchoredPosition3D = new Vector3(555, framerect.localPosition.y, framerect.localPosition.z);

            }
            else
            {
                RectTransform framerect = m_frame2obj.transform.GetComponent<RectTransform>();
                framerect.sizeDelta = new Vector2(113, framerect.sizeDelta.y);
                framerect.anchoredPosition3D = new Vector3(497.6f, framerect.localPosition.y, framerect.localPosition.z);
            }
            
            
            m_frame2obj.SetActive(true);

            m_frame1obj.SetActive(true);

        }
        else {
            m_frame2obj.SetActive(false);

            m_frame1obj.SetActive(false);
            m_ExchangeScrollList2.gameObject.SetActive(false);
            m_textPrefabobj.SetActive(false);
        }
        // Passing null data only reapplies the highlight for the current group; no info panel
        // opens.
        itemSelectAction(m_currentIndex, null, null);
    }

    /// <summary>
    /// Fills a cost cell at 0.95 scale without its name, then applies the discount overlay to its
    /// bottom-right count text.
    /// </summary>
    void RefreshItem0(Transform Trns, int index)
    {
        ItemPref ItemPref = Trns.GetComponent<ItemPref>();
        if (null == ItemPref)
        {
            ItemPref = Trns.gameObject.AddComponent<ItemPref>();

        }
        ItemPref.SetData(m_currentData.ConditionList[index], true,false);
        ItemPref.gameObject.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        ItemPref.ShowName(false);

        SetDiscount(Trns, ItemPref.gameObject.transform.Find("bottonRightTextBG/Text").gameObject.GetComponent<AorText>());

    }

    void RefreshItem1(Transform Trns, int index)
    {
        ItemPref ItemPref = Trns.GetComponent<ItemPref>();
        if (null == ItemPref)
        {
            ItemPref = Trns.gameObject.AddComponent<ItemPref>();

        }
        ItemPref.transform.localScale = Vector3.one * 0.95f;
        m_ListItemPref1.Add(ItemPref);
        // Clicking any reward cell selects group 0 and opens that item's info panel at the cell's
        // position.
        ItemPref.SetClick((obj) =>
        {
            itemSelectAction(0, m_currentData.TargetPreAwardDataList[0][index], Trns);

        },true);
        // A cell is highlighted when its group is the selected one, so reused cells keep the
        // correct highlight.
        if (m_currentIndex == 0)
        {
            ItemPref.SetSelect(true);

        }
        else
        {
            ItemPref.SetSelect(false);
        }
        ItemPref.SetData(m_currentData.TargetPreAwardDataList[0][index], false,false);
        ItemPref.ShowName(false);

    }

    void RefreshItem2(Transform Trns, int index)
    {
        ItemPref ItemPref = Trns.GetComponent<ItemPref>();
        if (null == ItemPref)
        {
            ItemPref = Trns.gameObject.AddComponent<ItemPref>();

        }
        ItemPref.transform.localScale = Vector3.one * 0.95f;
        m_ListItemPref2.Add(ItemPref);
        ItemPref.SetSelect(false);
        ItemPref.SetClick((obj) =>
        {
            itemSelectAction(1, m_currentData.TargetPreAwardDataList[1][index], Trns);

        }, true);
        if (m_currentIndex == 1)
        {
            ItemPref.SetSelect(true);
        }
        else
        {
            ItemPref.SetSelect(false);
        }
        ItemPref.SetData(m_currentData.TargetPreAwardDataList[1][index], false,false);
        ItemPref.ShowName(false);
    }

    /// <summary>
    /// Highlights every cell of the selected group and clears the other group. Any index other than
    /// 0 or 1 changes nothing.
    /// </summary>
    void RefreshItemSelect(int _selectindex)
    {
        if (_selectindex == 0)
        {
            for (int nn = 0; nn < m_ListItemPref2.Count; nn++)
            {
                m_ListItemPref2[nn].SetSelect(false);
            }
            for (int n = 0; n < m_ListItemPref1.Count; n++)
            {
                m_ListItemPref1[n].SetSelect(true);
            }
        }
        if (_selectindex == 1)
        {
            for (int nn = 0; nn < m_ListItemPref2.Count; nn++)
            {
                m_ListItemPref2[nn].SetSelect(true);
            }
            for (int n = 0; n < m_ListItemPref1.Count; n++)
            {
                m_ListItemPref1[n].SetSelect(false);
            }
        }
    
    }

    /// <summary>
    /// Stores the chosen group and refreshes the highlights. When data is given, it also opens an
    /// info panel for that reward.
    /// </summary>
    void itemSelectAction(int index, AwardData data, Transform Trns)
    {
        m_currentIndex = index;
        RefreshItemSelect(m_currentIndex);
        if (data != null)
        {
            object _ItemshowData = data;
            if (data!=null)
            {
                AwardData _sData = data;
                // Month and super cards are shown with their recharge data looked up by sid
                // string; every other reward is shown as item data.
                if (_sData.type.Equals("month_card") || _sData.type.Equals("super_card"))
                {
                    _ItemshowData = RechargeModel.Instance.GetData(_sData.sid.ToString());
                }
                else
                {
                    _ItemshowData = ItemData.GetNewItemData(_sData.sid);
                }
            }

          
            // Activity boxes open the box info panel, and all other items open the item info
            // panel.
            if ((int)ItemChildType.activity_box == data.GetItemData.baseData.childType)
            {
                // Without a source transform, the panel opens at the world origin.
                if (Trns != null)
                {
                    BoxItemInfoModel.Inst.OpenPanel(_ItemshowData, Trns.position);
                }
                else
                {
                    BoxItemInfoModel.Inst.OpenPanel(_ItemshowData, Vector3.zero);
                }
            }
            else
            {
                if (Trns != null)
                {
                    ItemInfoModel.Inst.OpenPanel(_ItemshowData, Trns.position);
                }
                else
                {
                    ItemInfoModel.Inst.OpenPanel(_ItemshowData, Vector3.zero);
                }
            }
        }
    }

    void ActivityEndBuy(params object[] args)
    {
        InitView(m_activity, m_currentData, m_ExchangeActivityWindow);
    }

    /// <summary>
    /// Handler for the end-of-exchange event. It ignores its arguments and redraws this row from
    /// its stored activity and data.
    /// </summary>
    void ActivityExchangeEndBuyRefresh(params object[] args)
    {
        InitView(m_activity, m_currentData, m_ExchangeActivityWindow);
    }

    int usecount = 0;

    /// <summary>
    /// Checks only the first condition: the player must own at least its num, and CurrentCount must
    /// be below AllCount. For example, a need of 3 with 5 owned at 2/5 returns true, while 5/5
    /// returns false.
    /// </summary>
    bool IsCanBuy(ActivityExchangeData _Activitydata)
    {
        var _Itemdata = ItemData.GetNewItemData(_Activitydata.ConditionList[0].sid);
        // Side effect: stores the cost amount that the buy callback deducts.
        usecount = _Activitydata.ConditionList[0].num;
        if (_Itemdata.IsRes)
        {
            int hasCount = BagManager.Inst.GetItemDataCountBySid(_Itemdata.sid);

            if (hasCount >= usecount&&_Activitydata.CurrentCount<_Activitydata.AllCount)
            {
                return true;
            }
        }
        else
        {
            // If the non-resource cost item is not in the bag, the check returns false.
            var consumeItem = BagManager.Inst.GetItemDataBySid(m_currentData.ConditionList[0].sid);
            if (consumeItem != null && (consumeItem.count >= usecount && m_currentData.CurrentCount < m_currentData.AllCount))
            {
                return true;
            }           
        }
        return false;
    }
    /// <summary>
    /// count holds the discount factor from SetDiscount. The three objects are the shared overlay
    /// clones it creates: badge, original price and strike line.
    /// </summary>
    float count = 0f;
    GameObject goitem=null;
    GameObject goTT= null;
    GameObject goT = null;
    void OnDestroy()
    {
        // Unsubscribes so a destroyed row no longer receives refresh events.
        Main.Inst.GlobalEvent.RemoveEvent(eName.ActivityExchangeEndBuyRefresh, ActivityExchangeEndBuyRefresh);
    }
}
