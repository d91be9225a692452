/*
 * Shows the details of one selected bag item. The left side has an icon with a count and a type
 * label. The right side shows one of three sections, chosen by the item's show type: a description
 * with a sell price, an equipment panel, or a treasure panel. OnAwake caches child references by
 * fixed hierarchy paths, so it must run before RefreshPanel. RefreshPanel resets state, calls
 * RefreshLeftPanelInfo for the type-specific section, and then fills the count, type and tip
 * texts. For red-pack items with a time limit, it starts a one-second timer that counts down and
 * then removes one of the item from the bag.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.Tools;
using YoukiaUnity;
using YoukiaCore;
using DG.Tweening;
using UnityEngine.EventSystems;
using YoukiaUnity.App;

public class ItemInfoPanel : MonoSwitch
{
    /// <summary>
    /// Assigned only at the end of RefreshLeftPanelInfo for a non-null item, so after a null
    /// refresh it still holds the last non-null item; LimitTimeCountDown removes this item when
    /// time runs out.
    /// </summary>
    private ItemData data;

    //右边：道具信息
    private Transform  goodsInfo;        //道具信息
    private EquipInfoPanel  equipInfo;        //装备

    private Transform sellValue;
    private TreasureInfoPanel treasureInfo;

    //左边：头像部分
    private Text itemCount;
    private Text itemType;
    private ItemPref itemPref;
    private GameObject eye;

    private Transform limitTimeRoot;
    private AorText limitTimeTxt;
    /// <summary>
    /// Seconds still remaining, not an absolute time; each timer tick lowers it by one.
    /// </summary>
    private long limitTime;
    private Text tip;
    // Use this for initialization

    public override void OnAwake()
    {
        base.OnAwake();

        // These child paths must exist under this object, since each Find result is used directly.
        itemPref = transform.Find("itemPos").GetComponent<ItemPref>();
        eye = itemPref.transform.Find("Eye").gameObject;
        itemCount = itemPref.transform.Find("Count").GetComponent<Text>();
        itemType = itemPref.transform.Find("type").GetComponent<Text>();

        Transform tempRight = transform.Find("Info");
        goodsInfo = GameUtils.GetChild(tempRight, "goodsInfo");
        sellValue = GameUtils.GetChild(goodsInfo, "sellValue");
        equipInfo = GameUtils.GetChild<EquipInfoPanel>(tempRight, "equipInfo");
        treasureInfo = GameUtils.GetChild<TreasureInfoPanel>(tempRight, "treasureInfo/Sv");
        limitTimeRoot = transform.FindChild("Info/LimitTime");
        limitTimeTxt = limitTimeRoot.Find("Desc").GetComponent<AorText>();

        tip = GameUtils.GetChild<Text>(transform,"Tip");
    }

    //公共方法，设置itemPre的数据信息
    public void RefreshPanel(ItemData _data)
    {
        //删除掉计时器
        TimerManager.RemoveTimer(LimitTimeCountDown);
        // Timer removal comes first so a countdown from a previously shown item cannot keep
        // ticking against the new one.
        tip.gameObject.SetActive(true);
        eye.gameObject.SetActive(false);
      
        itemPref.SetData(_data);    //设置道具头像
        limitTimeRoot.gameObject.SetActive(false);
        itemPref.ShowName(true, true);
        Text vTxt = itemPref.transform.Find("nameBG/Text").GetComponent<Text>();
        // Fits the name background to the text after ShowName has set it: a text 100 wide gives a
        // 155 x 32 background.
        itemPref.transform.Find("nameBG").GetComponent<RectTransform>().sizeDelta = new Vector2(vTxt.preferredWidth + 55, 32);

        // Runs before the null check so the right-side sections are hidden even when nothing is
        // selected.
        RefreshLeftPanelInfo(_data);

        // 是空的
        if (_data == null)
        {
            itemCount.text = "";
            itemType.text = "";      //类型

            tip.text = "";

            return;
        }
        
        string typeName = _data.GetTypeName();       //类型
        if (!string.IsNullOrEmpty(typeName))
        {
            // A type name "Gift" becomes "[Gift]"; treasure items then get a localized suffix
            // appended.
            typeName = string.Format("[{0}]", typeName);
            if (_data.GetBagType==ItemBagType.treasure)
            {
                typeName += Lang.get("ItemTypeTip_1");
            }
        }
        
        itemType.text = typeName;
        

        if (tip != null)
        {
            tip.text = "";
            if (_data.GetBagType == ItemBagType.treasure_blueprint)
            {
                tip.text = Lang.get("BagItemInfoPanel_Tip1");
            }
        }

        string haveCount = BagManager.Inst.GetItemDataCountBySid(_data.sid).ToString();
        string countStr = Lang.get("Bag_HasCount", ColorTools.HandlerTextAddColor(new Color32(0x7f,0xb0,0x5e,0xff),haveCount));

        //如果是配件
        if (_data.IsPart)
        {
            // Parts show owned against needed, taking the second value of the first cost entry:
            // with a cost row [x, 10], the string ends in "/10".
            countStr += "/" + _data.CompoundConfig.CostPropArray[0][1];
        }
        itemCount.text = countStr;  //个数

        // Only items that have both a time limit and a red-pack uid get the countdown.
        if(_data.limitTime > 0 && _data.redpackUid != 0)
        {
            RedPackActivityData act = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
            RedPackBaseData rpd = act != null ? act.GetBaseDataForUid(_data.redpackActivityUid) : null;
            if (rpd != null)
            {
                // Replaces the description set in RefreshLeftPanelInfo, and only when both the
                // activity and its base data are found.
                goodsInfo.GetComponent<Text>().text = Lang.get("RedPack_Desc_Bag_Title") + "\n";
                goodsInfo.GetComponent<Text>().text += Lang.get("RedPack_Desc_Bag_1", rpd.maxCount) + "\n";
                goodsInfo.GetComponent<Text>().text += Lang.get("RedPack_Desc_Bag_2", rpd.count) + "\n";
            }
            limitTimeRoot.gameObject.SetActive(true);
            int now = TimeKit.GetSecondTime();
            // The item's limitTime is an absolute second count: a limit of 1000 with now at 940
            // leaves 60.
            limitTime = _data.limitTime - now;
            // Called at once so the text shows without waiting a second; this call already
            // decrements. With 0 left, it goes to -1 and removes the item here, so the check below
            // starts no timer.
            LimitTimeCountDown();
            if (limitTime >= 0)
                TimerManager.AddTimer(1, LimitTimeCountDown);
        }
    }

    //公共方法，设置右上角面板的信息
    public void RefreshLeftPanelInfo(ItemData _data)
    {
        // Hides every section first so that only the one matching the show type is shown
        // afterwards.
        tip.gameObject.SetActive(true);
        eye.gameObject.SetActive(false);
        itemPref.SetClick(null);
        if (goodsInfo != null)
        {
            goodsInfo.gameObject.SetActive(false);
        }

        if (equipInfo != null)
        {
            equipInfo.gameObject.SetActive(false);
        }

        if (treasureInfo != null)
        {
            treasureInfo.gameObject.SetActive(false);
        }
        // The treasure panel is refreshed even while hidden or when the item is null; the treasure
        // case refreshes it again.
        treasureInfo.RefreshPanel(_data);
        
        if (_data == null)
        {
            return;
        }

        // A show type not listed here leaves all right-side sections hidden.
        switch (_data.baseData.showType)
        {
            //公共道具
            case (int)ItemType.resourse:
            case (int)ItemType.状态:
            case (int)ItemType.gift:
            case (int)ItemType.其他道具:
            case (int)ItemType.装备碎片:
            case (int)ItemType.武将碎片:
            case (int)ItemType.treasure_material:
            case (int)ItemType.mount_part_and_mount_equipment_part:
            case (int)ItemType.treasure_blueprint_part:
                itemPref.gameObject.SetActive(true);
                goodsInfo.gameObject.SetActive(true);
                goodsInfo.GetComponent<Text>().text = _data.baseData.desc;    //描述

                sellValue.gameObject.SetActive(_data.CanSell);
                if (_data.CanSell)
                {
                    // The sell price is the first value of the first propValue row, prefixed with
                    // the money icon string.
                    string priceTxt = BriefTextPicHandler.GetPicString(ResType.Res_Money) + ColorTools.HandlerTextAddColor(new Color32(0xff,0xe3, 0x75,99), _data.baseData.propValue[0][0].ToString());
                    Text sv = sellValue.Find("Text").GetComponent<Text>();
                    sv.text = Lang.get("Bag_SellValue", priceTxt);
                    BriefTextPicHandler.ShowLabel(sv);
                }

                break;

            //装备
            case (int)ItemType.装备:
                itemPref.gameObject.SetActive(false);
                equipInfo.gameObject.SetActive(true);
                equipInfo.RefreshPanel(_data, null);
                break;

            //奇兵
            case (int)ItemType.treasure:
            case (int)ItemType.treasure_blueprint:
                itemPref.gameObject.SetActive(true);
                if (_data.baseData.showType == (int)ItemType.treasure)
                {
                    eye.gameObject.SetActive(true);
                    itemPref.SetClick((_ClickOn) =>
                    {
                        // Clicking the icon picks mode 1 when the treasure panel's state is
                        // InWorld, otherwise 0, and shows the tip only in mode 0.
                        int type = TreasureInfoPanel.State == DragState.InWorld ? 1 : 0;

                        tip.gameObject.SetActive(type == 0);

                        treasureInfo.RefreshPanel(_data, false, type);
                    }, true);
                }
                
                treasureInfo.RefreshPanel(_data);
                break;
        }

            data = _data;
    }

    private void LimitTimeCountDown()
    {
        // Text is built before the decrement, so the first display shows the full remaining time.
        string timeDesc = GameUtils.GetTimeChineseDescWithDay(limitTime);
        limitTimeTxt.text = Lang.get("Bag_RedPackLimit",timeDesc);
        limitTime--;
        if(limitTime < 0)
        {
            TimerManager.RemoveTimer(LimitTimeCountDown);
            // Takes away quantity 1 of the stored item, after which the timer is gone and no
            // further ticks run.
            BagManager.Inst.RemoveItemData(data, 1);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Stops the timer so it cannot call into this panel after it is destroyed.
        TimerManager.RemoveTimer(LimitTimeCountDown);
    }
}
