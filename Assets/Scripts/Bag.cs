/*
 * Holds one bag's items as a list of slots, with at most Capacity slots. AddItemData first tries
 * to merge a stackable item into an existing entry with the same base id. Otherwise it asks
 * CheckAdd for a free slot. Removal either reduces counts across stackable slots with the same sid
 * or deletes single slots matched by uid and sid. Every lookup reads the same list, so indices
 * returned here stay valid only until the list is next changed, sorted or cleared.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
public class Bag
{
    /// <summary>
    /// Each element is one occupied slot, and a stackable item keeps its total in count. Lookups
    /// skip null entries.
    /// </summary>
    private List<ItemData> list;
    /// <summary>
    /// Limits the number of slots, not the summed item counts.
    /// </summary>
    private int _capacity;
    private ItemBagType _bagType;
    public Bag(ItemBagType bagType, int capacity)
    {
        list = new List<ItemData>();
        _capacity = capacity;
        _bagType = bagType;
    }

    public List<ItemData> GetAllList
    {
        get
        {
            // Returns the live list, so callers that change it change the bag.
            return list;
        }
    }

    /// <summary>
    /// 获取指定Type的ItemData数组
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public List<T> GetAllListByType<T>() where T : ItemData
    {
        List<ItemData> allList = GetAllList;
        List<T> resList = new List<T>();
        int count = allList.Count;
        for (int i = 0; i < count; i++)
        {
            // The as cast gives null for entries that are not T, so the result keeps the bag's
            // length and order, with nulls in those positions.
            resList.Add(allList[i] as T);
        }
        return resList;
    }

    public int Capacity
    {
        get
        {
            return _capacity;
        }
    }

    public ItemBagType BagType
    {
        get
        {
            return _bagType;
        }
    }

    public int GetBagSize()
    {
        return list.Count;
    }

    public int GetNullSize()
    {
        // Free slots: for example, capacity 20 with 18 entries gives 2.
        return _capacity - list.Count;
    }
    /// <summary>
    /// 从该包裹移除某道具
    /// </summary>
    /// <param name="data"></param>
    public void RemoveItemData(ItemData data, bool isEvent)
    {
        // Removes the item's whole count.
        RemoveItemData(data, data.count, isEvent);
    }
    /// <summary>
    /// 按照数量移除
    /// </summary>
    public void RemoveItemData(ItemData SGItemData, int count, bool isEvent = true)
    {
        // temp holds the amount still to remove. For stackable items, each slot with the same sid
        // is deleted if its count fits in temp, and the first larger slot is reduced instead. For
        // example, removing 7 from slots holding 5 and 4 deletes the first slot (temp becomes 2),
        // then sets the second to 2 and returns.
        var temp = count;
        for (int i = 0; i < list.Count; i++)
        {
            if (count <= 0)
            {
                break;
            }
            if (list[i] == null)
            {
                continue;
            }
            if (SGItemData.baseData.canDuiDie)
            {
                if (list[i].sid != SGItemData.sid)
                {//id需要相同才可以删除
                    continue;
                }
                if (list[i].count <= temp)
                {
                    temp -= list[i].count;//同id可堆叠减去将要移除的物品数量
                    list.Remove(list[i]);
                    // Removal shifts later slots down by one, so stepping back keeps the next slot
                    // from being skipped.
                    i--;
                }
                else
                {
                    list[i].count -= temp;
                    return;
                }
            }
            else
            {
                // Non-stackable items fill one slot each, so every matching slot removed lowers
                // the remaining amount by one.
                if (SGItemData.uid != list[i].uid || SGItemData.sid != list[i].sid || temp <= 0)
                {
                    continue;
                }
                list.Remove(list[i]);
                i--;
                temp -= 1;
            }
        }
    }

    /// <summary>
    /// 从该包裹移除某道具
    /// </summary>
    /// <param name="index"></param>
    public ItemData RemoveItemDataByIndex(int index, bool isEvent)
    {
        var itemData = list[index];
        RemoveItemData(itemData, itemData.count, isEvent);
        return itemData;
    }

    /// <summary>
    /// 从该包裹移除某道具
    /// </summary>
    /// <param name="uid"></param>
    public ItemData RemoveItemDataByUid(string uid, bool isEvent)
    {
        // A uid of "0" returns null without searching.
        if (uid == "0")
        {
            return null;
        }
        // Carries the removed item's bag type to listeners of the event.
        List<ItemBagType> bagTypesList = new List<ItemBagType>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null || list[i].uid != uid)
            {
                continue;
            }
            var itemData = list[i];
            bagTypesList.Add(itemData.GetBagType);
            RemoveItemData(itemData, itemData.count, isEvent);
            // The event is sent only when a matching item was found, after it has been removed.
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnBagItemDelOutBagList, bagTypesList);
            return itemData;
        }
        return null;
    }

    /// <summary>
    /// 添加一个ItemData
    /// </summary>
    /// <param name="item"></param>
    public void AddItemData(ItemData item, bool isNew = false, bool isJudgeDuiDie = true)
    {
        // A null item is ignored.
        if (item == null)
        {
            return;
        }
        if (item.baseData.canDuiDie && isJudgeDuiDie)
        {
            // Merging matches on baseData.id, and IsNew is only ever set to true here, so an
            // existing new mark survives a non-new add.
            ItemData itemIslist = list.Find((ItemData o) => (o != null && o.baseData.id == item.baseData.id));//是否在列表中已经拥有该道具数据
            if (itemIslist != null)
            {
                itemIslist.count += item.count;
                if (isNew)
                {
                    itemIslist.IsNew = isNew;
                }
                return;
            }
        }
        // Reached for non-stackable items, when stacking checks are off, or when no stack exists
        // yet. A full bag logs a warning and the item is not added.
        var hasRoom = CheckAdd(item, isJudgeDuiDie);
        if (hasRoom == false)
        {
            Log.Warning("当前背包已满:" + item.name + _bagType);
            return;
        }
        list.Add(item);

    }
    public ItemData GetItemByIndex(int index)
    {
        // Out-of-range indices give null rather than an exception.
        if (index < 0 || index >= list.Count)
        { //超出数组长度
            return null;
        }
        return list[index];
    }

    public List<int> GetIndexsBySid(long sid)
    {
        List<int> resList = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                continue;
            }
            if (list[i].sid == sid)
            {
                resList.Add(i);
            }
        }
        return resList;
    }

    public ItemData GetItemDataByUid(string uid)
    {
        // Returns the first slot with this uid, or null if none matches.
        return list.Find((ItemData o) => (o != null && o.uid == uid));
    }

    /// <summary>
    /// 根据childType类型获取道具集合
    /// </summary>
    /// <param name="childType"></param>
    /// <returns></returns>
    public List<ItemData> GetItemListWithChildType(params ItemChildType[] childType)
    {
        List<ItemData> resList = new List<ItemData>();
        // An item matches when its baseData.childType equals any of the given types, so passing no
        // types gives an empty list.
        resList = GetAllList.FindAll((ItemData item) =>
        {
            if (item == null)
            {
                return false;
            }
            for (int i = 0; i < childType.Length; i++)
            {
                if (item.baseData.childType == (int)childType[i])
                {
                    return true;
                }
            }
            return false;
        });
        return resList;
    }

    /// <summary>
    /// 根据道具品质获得品质对应道具集合
    /// </summary>
    /// <param name="Quality"></param>
    /// <returns></returns>
    public List<ItemData> GetItemListWithQuality(ItemQuality Quality)
    {
        List<ItemData> resList = new List<ItemData>();
        resList = GetAllList.FindAll((ItemData item) =>
        {
            if (item == null)
            {
                return false;
            }
            if (item.baseData.quality == (int)Quality)
            {
                return true;
            }
            return false;
        });
        return resList;
    }

    /// <summary>
    /// 获取背包中所有id一样的物品数据
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public List<ItemData> GetItemDatasBySid(long sid)
    {
        List<ItemData> itemDatas = new List<ItemData>();
        // Collects slots through their positions, so the result keeps list order.
        List<int> indexs = GetIndexsBySid(sid);
        for (int i = 0; i < indexs.Count; i++)
        {
            itemDatas.Add(GetItemByIndex(indexs[i]));
        }
        return itemDatas;
    }

    /// <summary>
    /// 获得背包中第一个id一致道具数据
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public ItemData GetItemDataBySid(long sid)
    {
        List<ItemData> itemDatas = GetItemDatasBySid(sid);
        // Gives null when no slot has this sid.
        if (itemDatas.Count <= 0)
        {
            return null;
        }

        return itemDatas[0];
    }

    /// <summary>
    /// 获得ItemData在列表中的下标
    /// </summary>
    /// <param name="itemData"></param>
    /// <returns></returns>
    public int GetIndexByItemData(ItemData itemData)
    {
        // IndexOf returns -1 when the item is not in the list.
        return list.IndexOf(itemData);
    }

    /// <summary>
    /// 判断是否允许添加
    /// </summary>
    /// <returns><c>true</c>, if add was checked, <c>false</c> otherwise.</returns>
    /// <param name="itemData">Item data.</param>
    public bool CheckAdd(ItemData itemData, bool isJudgeDuiDie = true)
    {
        // A stackable item whose sid already has a slot is allowed even in a full bag, since it
        // can be merged into that slot.
        if (itemData.baseData.canDuiDie && isJudgeDuiDie)
        {
            ItemData exItem = GetItemDataBySid(itemData.sid);
            if (exItem != null)
            {
                return true;
            }
        }
        return GetNullSize() > 0;
    }

    /// <summary>
    /// 清除所有物品的new标记
    /// </summary>
    public void ClearAllItemNewTag()
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Sets the flag on every slot in the list.
            list[i].IsNew = false;
        }
    }

    /// <summary>
    /// 背包道具按照SortID排序
    /// </summary>
    public void ItemSortBySortid()
    {
        // Sorts ascending by baseData.sort: 3 comes before 5 because 3 - 5 is negative. This
        // reorders slots and so changes their indices.
        list.Sort((ItemData data1, ItemData data2) =>
        {
            return data1.baseData.sort - data2.baseData.sort;
        });
    }

    public void Clear()
    {
        // Only the slots are emptied; capacity and bag type stay the same.
        list.Clear();
    }
}
