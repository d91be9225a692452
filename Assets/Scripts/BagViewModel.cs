/*
 * Holds the backpack window's UI state in a lazily created singleton and builds the item lists and
 * tab names that window shows. The current bag view type decides which BagManager bags are merged,
 * and a classification index, remembered separately for each view type, picks a sub-filter;
 * NowBagScreenList joins the two through GetBagScreenList. OpenViewInChild writes the bag type,
 * then the classification, then the selection, and only then asks ShowWindowManager to open the
 * bag window. The order matters because the classification is stored under whichever bag type is
 * current. Tab names from NowBagScreenNameList line up one-to-one with the indices
 * GetBagScreenList accepts.
 */
using System;
using System.Collections.Generic;

public class BagViewModel
{
    /// <summary>
    /// Created on the first read of Inst and reused afterwards, so every caller shares one set of
    /// selections.
    /// </summary>
    static BagViewModel instance;
    BagViewType nowShowBagType;
    /// <summary>
    /// Remembers the classification index for each bag view type, so switching tabs and coming back
    /// restores the earlier choice. It is created lazily by NowScreenType.
    /// </summary>
    Dictionary<BagViewType, int> ScreenTypeDis;

    int selectIndex;

    /// <summary>
    /// Set to true by OpenViewInChild and never cleared in this class.
    /// </summary>
    public bool IsInitOpen;

    public static BagViewModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new BagViewModel();
            }

            return instance;
        }
    }


    /// <summary>
    /// 当前显示的是哪个BagType
    /// </summary>
    public BagViewType NowShowBagType
    {
        get
        {
            return nowShowBagType;
        }

        set
        {
            nowShowBagType = value;
        }
    }

    /// <summary>
    /// 当前分类类型
    /// </summary>
    public int NowScreenType
    {
        // A bag type with no stored entry gets 0 added and returned, so reading this never throws.
        get
        {
            if (ScreenTypeDis == null)
            {
                ScreenTypeDis = new Dictionary<BagViewType, int>();
            }

            if (!ScreenTypeDis.ContainsKey(NowShowBagType))
                ScreenTypeDis.Add(NowShowBagType, 0);

            return ScreenTypeDis[NowShowBagType];
        }

        // Writes under the current NowShowBagType, which must already be set to the intended view.
        set
        {
            if (ScreenTypeDis == null)
            {
                ScreenTypeDis = new Dictionary<BagViewType, int>();
            }

            if (!ScreenTypeDis.ContainsKey(NowShowBagType))
            {
                ScreenTypeDis.Add(NowShowBagType, value);
            }
            else
            {
                ScreenTypeDis[NowShowBagType] = value;
            }
        }
    }

    public int SelectIndex
    {
        get
        {
            return selectIndex;
        }

        set
        {
            selectIndex = value;
        }
    }

    /// <summary>
    /// 根据背包类型获取指定背包的所有道具数据
    /// </summary>
    /// <returns></returns>
    List<ItemData> GetItemDataList(BagViewType type)
    {
        // Starts empty, so BagViewType.None or any type without a case below returns an empty
        // list.
        List<ItemData> _dataList = new List<ItemData>();
        switch (type)
        {
            case BagViewType.equipment:
                // Each bag's GetAllList is copied into a new list, so sorting or filtering the
                // result does not reorder the bag's own list.
                _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList);
                _dataList.AddRange(new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.equipment_part).GetAllList));

                break;
            case BagViewType.goods:
                _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.goods).GetAllList);
                break;
            case BagViewType.material:
                _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.material).GetAllList);
                break;
            case BagViewType.mount:
                _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.mount).GetAllList);
                // The mount parts list is appended straight onto the copy of the mount bag, so the
                // result is still a new list.
                _dataList.AddRange(BagManager.Inst.GetBag(ItemBagType.mount_part_and_mount_equipment_part).GetAllList);
                break;
            case BagViewType.treasure:
                _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.treasure).GetAllList);
                _dataList.AddRange(new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.treasure_material).GetAllList));
                _dataList.AddRange(new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.treasure_blueprint).GetAllList));
                break;
        }

        return _dataList;
    }

    /// <summary>
    /// Returns the items for one classification tab of a bag view. For goods, index 0 is the
    /// unfiltered list and the other indices are shifted down by one. Bag types with no
    /// classification list (material) always get the full merged list. Other indices select an
    /// ItemType from GetBagScreenTypeList, and the selected list is sorted with new items first.
    /// </summary>
    public List<ItemData> GetBagScreenList(BagViewType type, int screenIndex)
    {
        //背包道具分类-1下标类型可能会引起屏幕下标的错位 所以 0为商城分类
        if (screenIndex == 0)
        {
            // This early return skips the sort at the end, so the goods "all" tab keeps the bags'
            // own order.
            if (BagViewType.goods == type)
            {
                return GetItemDataList(type);
            }
        }

        if (BagViewType.goods == type)
        {
            // Worked example: goods with screenIndex 2 becomes 1. Outside the cross server the
            // type list is resourse, 状态, gift, 其他道具, so 状态 is chosen; inside it, resourse is
            // missing and gift is chosen.
            screenIndex--;
        }

        // An index of the list's Count or more throws here, because _typeList is indexed with no
        // range check.
        List<ItemType> _typeList = GetBagScreenTypeList(type);
        if (_typeList.Count == 0)
        {
            // Material reaches this branch, so it has a single tab holding all materials whatever
            // screenIndex is.
            return GetItemDataList(type);
        }
        else
        {
            List<ItemData> _dataList = new List<ItemData>();
            ItemType _type = _typeList[screenIndex];
            switch (_type)
            {
                case ItemType.resourse:
                case ItemType.状态:
                case ItemType.gift:
                case ItemType.其他道具:
                    List<ItemData> _result = GetItemDataList(type);
                    // These goods classifications share one bag, so items are told apart by
                    // comparing the config's showType with the numeric ItemType value. Null
                    // entries never match.
                    Predicate<ItemData> _match = o => o == null ? false : o.baseData.showType == (int?)_typeList[screenIndex];
                    _dataList = _result.FindAll(_match);
                    break;
                case ItemType.装备:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList);
                    break;
                case ItemType.装备碎片:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.equipment_part).GetAllList);
                    break;
                case ItemType.treasure:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.treasure).GetAllList);
                    break;
                case ItemType.treasure_material:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.treasure_material).GetAllList);
                    break;
                case ItemType.treasure_blueprint:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.treasure_blueprint).GetAllList);
                    break;
                case ItemType.mount:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.mount).GetAllList);
                    break;
                case ItemType.mount_part_and_mount_equipment_part:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.mount_part_and_mount_equipment_part).GetAllList);
                    break;
                case ItemType.mount_equipment:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.mount_equipment).GetAllList);
                    break;
                case ItemType.mount_equipment_material:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.mount_equipment_material).GetAllList);
                    break;
                case ItemType.mount_equipment_blueprint:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.mount_equipment_blueprint).GetAllList);
                    break;
                case ItemType.treasure_blueprint_part:
                    _dataList = new List<ItemData>(BagManager.Inst.GetBag(ItemBagType.treasure_blueprint_part).GetAllList);
                    break;
            }
            // New items come first; otherwise items are ordered by ascending baseData.sort. For
            // example, sort values 5 and 2, neither new, give 2 then 5.
            _dataList.Sort((data1, data2) =>
            {
                if (data1.IsNew && !data2.IsNew)
                {
                    return -1;
                }
                else if (!data1.IsNew && data2.IsNew)
                {
                    return 1;
                }
                else
                {
                    return data1.baseData.sort - data2.baseData.sort;
                }

            });
            return _dataList;
        }
    }

    /// <summary>
    /// 当前BagType类型下的当前分类的道具列表
    /// </summary>
    /// <returns></returns>
    public List<ItemData> NowBagScreenList
    {
        // Rebuilt on every read, so callers get fresh lists after bag contents change.
        get
        {
            return GetBagScreenList(NowShowBagType, NowScreenType);
        }
    }

    /// <summary>
    /// 打开指定界面
    /// </summary>
    /// <param name="tag">背包类型界面</param>
    /// <param name="tag2">分类界面</param>
    /// <param name="Select">需要选择的物品</param>
    public void OpenViewInChild(BagViewType tag = BagViewType.goods, int tag2 = 0, int Select = 0)
    {
        // Must come before NowScreenType, whose setter stores the value under the current bag
        // type.
        NowShowBagType = tag;
        NowScreenType = tag2;
        SelectIndex = Select;
        IsInitOpen = true;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BagWindow);
    }

    /// <summary>
    /// 根据资源类型获取显示index
    /// </summary>
    /// <returns>失败返回-1</returns>
    public int GetResPropBagViewIndex(ResType type)
    {
        // Walks every recovery-goods and resource-box config to find the one whose first use
        // result names the requested resource.
        List<ItemConfig> _configs = BagManager.GetItemConfigListByChildType<ItemConfig>(new ItemChildType[] { ItemChildType.recovery_goods, ItemChildType.box_Res });
        for (int i = 0; i < _configs.Count; i++)
        {
            string[][] uses = _configs[i].useResult;
            // A first use-result id of "0" is skipped, so those configs never match a resource
            // type.
            if (uses[0][0] != "0")
            {
                ResType _type = (ResType)GameUtils.Str2Int(uses[0][0]);
                if (_type == type)
                {
                    // Uses the goods "all" tab, so the returned value is a position in the
                    // unsorted goods list. Returns the first matching config found, or -1 when no
                    // config matches or the matching item is not in the bag.
                    List<ItemData> _datas = GetBagScreenList(BagViewType.goods, 0);
                    for (int j = 0; j < _datas.Count; j++)
                    {
                        if (_configs[i].id == _datas[j].baseData.id)
                        {
                            return j;
                        }
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// The order of each list sets the tab order, and GetBagScreenList indexes into it. Material
    /// and any other unlisted type get an empty list.
    /// </summary>
    public List<ItemType> GetBagScreenTypeList(BagViewType type)
    {
        List<ItemType> _typeList = new List<ItemType>();
        switch (type)
        {
            case BagViewType.equipment:
                _typeList = new List<ItemType>() { ItemType.装备, ItemType.装备碎片 };
                break;
            case BagViewType.goods:
                // On the cross server the resourse tab is left out, which shifts the later goods
                // tabs down by one.
                if (!CrossBattleModel.Inst.IsInServer)
                {
                    _typeList = new List<ItemType>() { ItemType.resourse, ItemType.状态, ItemType.gift, ItemType.其他道具 };
                }
                else
                {
                    _typeList = new List<ItemType>() { ItemType.状态, ItemType.gift, ItemType.其他道具 };
                }
                break;
            case BagViewType.mount:
                _typeList = new List<ItemType>() { ItemType.mount, ItemType.mount_equipment, ItemType.mount_part_and_mount_equipment_part, ItemType.mount_equipment_material, ItemType.mount_equipment_blueprint };
                break;
            case BagViewType.treasure:
                _typeList = new List<ItemType>() { ItemType.treasure, ItemType.treasure_material, ItemType.treasure_blueprint, ItemType.treasure_blueprint_part };
                break;
        }
        return _typeList;
    }

    /// <summary>
    /// 根据大类型获取默认界面
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public BagViewType GetBagViewTypeWith(ItemBagType type)
    {
        // Maps a storage bag to the view that shows it. Each storage bag that GetItemDataList or
        // GetBagScreenList reads maps back to the view that reads it. Unlisted bags give
        // BagViewType.None.
        switch (type)
        {
            case ItemBagType.goods:
                return BagViewType.goods;
            case ItemBagType.equipment:
            case ItemBagType.equipment_part:
                return BagViewType.equipment;
            case ItemBagType.material:
                return BagViewType.material;
            case ItemBagType.treasure:
            case ItemBagType.treasure_material:
            case ItemBagType.treasure_blueprint:
            case ItemBagType.treasure_blueprint_part:
                return BagViewType.treasure;
            case ItemBagType.mount:
            case ItemBagType.mount_equipment:
            case ItemBagType.mount_part_and_mount_equipment_part:
            case ItemBagType.mount_equipment_blueprint:
            case ItemBagType.mount_equipment_material:
                return BagViewType.mount;
            default:
                return BagViewType.None;
        }
    }

    /// <summary>
    /// 当前背包的分类名称数组
    /// </summary>
    public List<string> NowBagScreenNameList
    {
        get
        {
            List<string> _names = new List<string>();
            List<ItemType> _list = GetBagScreenTypeList(NowShowBagType);
            // Views other than equipment, treasure and mount get a leading tab named by key 0,
            // matching the goods "all" tab and the single material tab.
            if (NowShowBagType != BagViewType.equipment && NowShowBagType != BagViewType.treasure && nowShowBagType != BagViewType.mount)
            {
                _names.Add(GetScreenName(0));
            }
            for (int i = 0; i < _list.Count; i++)
            {
                _names.Add(GetScreenName((int)_list[i]));
            }
            return _names;
        }
    }

    /// <summary>
    /// Tab names come from localisation keys "BagScreenName_" plus the number. For classification
    /// tabs that number is the ItemType enum value, not the tab position.
    /// </summary>
    public string GetScreenName(int screenIndex = 0)
    {
        return Lang.get("BagScreenName_" + screenIndex);
    }

    public string GetBagNameByType(BagViewType type)
    {
        return Lang.get("BagName_" + type.ToString());
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="_list"></param>
    /// <param name="needSize">所需size</param>
    /// <returns></returns>
    public List<ItemData> SetListSize(List<ItemData> _list, int needSize = 0)
    {
        // Delegates to GameUtils.SetListSize; needSize defaults to 0.
        return GameUtils.SetListSize<ItemData>(_list, needSize);
    }
}
