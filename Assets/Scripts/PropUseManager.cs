/*
 * Routes item use by the item's child type. Each type either refuses with a float message, lowers
 * how many items may be used, opens a dedicated window or goes straight to the bag use request.
 * Several types first run their own checks and then jump into the shared box path with goto case.
 * There, a single use is sent at once, and any larger count goes through a quantity popup before
 * the request. After the server replies, the tip method picks a float message for the type from
 * the reply or the config. The buy-and-use path checks only the city-distance rule for city-move
 * items and then hands the purchase to the shop request.
 */
using UnityEngine;
using System;

public class PropUseManager
{
    private static PropUseManager instance;
    /// <summary>
    /// Instance is created on first access and reused afterwards.
    /// </summary>
    public static PropUseManager Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new PropUseManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// 使用道具
    /// </summary>
    public void BuyAndUseProp(Def.ShopType _type, long _sid, long itemId, int buyCount = 1, YoukiaCore.CallBack<ErlArray> back = null)
    {
        // The item data is built here only to read its child type for the city-move check.
        var item = ItemData.GetNewItemData(itemId, null, buyCount);
        var pType = (ItemChildType)item.baseData.childType;
        if (pType == ItemChildType.city_move)
        {
            if (!CheckProtectItemUseLimitByDistanceToCity())
            {
                return;
            }
        }

        GameNetBase.getNet<ShopNet>().ShopBuyAndUse(_type, _sid, buyCount, (erlArray) => {
            // The caller's callback is forwarded only when one was given.
            if (back != null)
                back.Invoke(erlArray);
        });
    }

    public void UseProp(long _sid, int _CanUseCount = 1, Action action = null, bool mestShowAdjust = false)
    {
        UseProp(ItemData.GetNewItemData(_sid, null, _CanUseCount), action, mestShowAdjust);
    }

    public void UseProp(ItemData _data, Action action = null, bool mestShowAdjust = false)
    {
        ItemChildType itemType = (ItemChildType)_data.baseData.childType;
        // A per-use limit of 0 marks the item as not usable at all.
        if (_data.baseData.onceUse == 0)
        {
            YoukiaCore.Log.Warning("配置君表示不可使用:" + _data.sid);
            return;
        }

        if (!_data.CanUse(true))
        {
            return;
        }
        //需要使用的次数
        int count = Mathf.Min(_data.baseData.onceUse , _data.count);

        string[][] useResult = _data.baseData.useResult;
        switch (itemType)
        {
            case ItemChildType.recovery_goods:
                //使用数量不大于背包能容纳的数量
                if (useResult[0][0] != "0")
                {
                    ResType resKeyId = (ResType)int.Parse(useResult[0][0]);
                    int resValueCount = int.Parse(useResult[0][1]);
                    // Nothing is used if the check reports that even one item's amount would
                    // overflow the resource.
                    if(PlayerModel.Inst.CheckCoinOverflow(resKeyId, resValueCount, true))
                    {
                        return;
                    }
                    int surplus = (int)(PlayerModel.Inst.GetCoinMaxCount(resKeyId) - PlayerModel.Inst.GetCoinCount(resKeyId));
                    // Integer division of the remaining space by one item's amount; for example,
                    // max 1000, held 700 and 100 per item give 300/100 = 3.
                    count = Mathf.Min(count, surplus / resValueCount);
                }
                goto case ItemChildType.box_goods;
            case ItemChildType.weapon_goods:
                BuildingItemData weaponFactory = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WeaponFactory);
                if (weaponFactory.IsUnLock() == false)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_WeaponUnlock"), 0.5f, 0);
                    return;
                }
                goto case ItemChildType.box_goods;
            case ItemChildType.barracks_goods:
                BuildingItemData barrack = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack);
                if(barrack.IsUnLock() == false)
                {
                    string names = Lang.get("BuildingUpgrade_HasnotUnlock", barrack.GetName());
                    PopViewManager.Instance.ShowFloatView(names, 0.5f, 0);
                    return;
                }
                if(BarracksModel.Inst.Data.BarracksSurplusCapacity <= 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Full"), 0.5f, 0);
                    return;
                }

                // The count is capped by the free barracks capacity divided by the soldiers per
                // item, plus one; for example, capacity 250 and 100 per item give 250/100 + 1 = 3.
                count = Mathf.Min(count, BarracksModel.Inst.Data.BarracksSurplusCapacity / GameUtils.Str2Int(useResult[0][0]) + 1);
                goto case ItemChildType.box_goods;

            case ItemChildType.protect_goods:
                if (!CheckProtectItemUseLimitByDistanceToCity())
                {
                    return;
                }
                goto case ItemChildType.box_goods;
            case ItemChildType.trumpet:
                HornModel.Instance.ShowHornWindow(_data.sid);
                break;
            case ItemChildType.city_move:
                MapViewController.MoveCity(0, 0);
                break;
            case ItemChildType.lock_Box:
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LockBoxUseWindow, _data,action);
                break;
            // The default case sits before the box cases, which C# allows; unknown types show a
            // message with the type appended.
            default:
                PopViewManager.Instance.ShowFloatView(Lang.get("PropUseManager_1") + itemType, 0.5f, 0);
                break;
            case ItemChildType.box_goods:
            case ItemChildType.level_box_goods:
            case ItemChildType.buff_goods:
            case ItemChildType.box_Res:
            case ItemChildType.lv_Lock_Box:
            case ItemChildType.activity_box:
            case ItemChildType.skin_goods:
            case ItemChildType.buff_goods_res:
                {
                    // A single item is used directly unless the caller forces the quantity popup.
                    if (count == 1 && !mestShowAdjust)
                    {
                        GameNetBase.getNet<BagNet>().UseBagPropInfo(_data.sid, count, (obj) =>
                        {
                            ShowUsePropTip(obj, _data);
                            if (action != null)
                            {
                                action();
                            }
                        });
                    }
                    else
                    {
                        // Popup maximum is the count computed above, and its starting value is the
                        // smaller of that count and the config's usual use count.
                        PopViewManager.Instance.ShowUsePopView(_data, count, Mathf.Min(count, _data.baseData.usualUseCount), Lang.get("Common_CanUseNum", count), true, Lang.get("Common_Use"), (int _count, object[] args) =>
                        {
                            // A confirmed quantity of zero or less is logged and not sent.
                            if (_count <= 0)
                            {
                                YoukiaCore.Log.Warning("不可使用0个道具");
                                return;
                            }
                            GameNetBase.getNet<BagNet>().UseBagPropInfo(_data.sid, _count, (obj) =>
                            {
                                // The chosen quantity is passed on so the tip can scale amounts
                                // such as recruited soldiers.
                                ShowUsePropTip(obj, _data, _count);
                                if (action != null)
                                {
                                    action();
                                }
                            });
                        });
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns false and shows a message, with the limit size in it, when the player's city lies
    /// near a town area within that limit; this check is shared by city-move purchases and
    /// protection items.
    /// </summary>
    private bool CheckProtectItemUseLimitByDistanceToCity()
    {
        if (MapModel.Inst.IsCityPosNearTownArea((int)MapModel.Inst.myCityMapPos.x,(int)MapModel.Inst.myCityMapPos.y, MapModel.Inst.m_nMapCityModelLimitSize))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_UseProtectItem_LimitByLocalization", MapModel.Inst.m_nMapCityModelLimitSize), 0.5f, 0);
            return false;
        }
        return true;
    }

    public void ShowUsePropTip(ErlArray infoArr, ItemData data, int UseCount = 1)
    {
        ItemChildType itemchild = (ItemChildType)data.baseData.childType;
        switch (itemchild)
        {
            case ItemChildType.recovery_goods:
                // The first element of the reply is read as a [resource name, amount] pair, and
                // the capitalised name is prefixed with "Res_" to form the text key.
                ErlArray resInfo = infoArr.Value[0] as ErlArray;
                string resName = GameUtils.UpperFirst(resInfo.Value[0].getValueString());
                string resCount = resInfo.Value[1].getValueString();
                string resTip = Lang.get("Res_" + resName);

                GameAudioManager.Inst.PlaySoundWithConfigID(18);
                PopViewManager.Instance.ShowFloatView(Lang.get("Common_Tip_Add", resTip, resCount), 0.5f, 0);
                break;
            case ItemChildType.barracks_goods:
                // Soldiers shown are the per-item count from the config times the quantity used.
                int recruitSol = GameUtils.Str2Int(data.baseData.useResult[0][0]) * UseCount;
                string recruitTip = BriefTextPicHandler.GetImgString("Ui/TagIcon/TagIcon2_RGB", "Ui/TagIcon/TagIcon4", "Recruit") + "+" + recruitSol;                
                PopViewManager.Instance.ShowFloatView(recruitTip, 0.5f, 0);
                break;
            case ItemChildType.buff_goods:
            case ItemChildType.protect_goods:
                PopViewManager.Instance.ShowFloatView(data.name + Lang.get("PropUseManager_2"), 0.5f, 0);
                break;
            case ItemChildType.skin_goods:
                PopViewManager.Instance.ShowFloatView(Lang.get("ResSkin_Tip1", data.baseData.name), 0.5f, 0);
                break;
            case ItemChildType.buff_goods_res:
                PopViewManager.Instance.ShowFloatView(data.name + Lang.get("PropUseManager_2"), 0.5f, 0);
                break;
            // Level lock boxes show no tip, and types not listed here show nothing either.
            case ItemChildType.lv_Lock_Box:
                break;
        }
    }
}
