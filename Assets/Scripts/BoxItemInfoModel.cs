/*
 * Lazily created singleton holding what the box item info window shows. OpenPanel rebuilds
 * showDataList from the items an ItemData uses, stores the anchor position, then opens the window,
 * which reads both fields when it initializes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxItemInfoModel
{
    private static BoxItemInfoModel instance;
    public Vector3 itemPos;

    public static BoxItemInfoModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new BoxItemInfoModel();
            }
            return BoxItemInfoModel.instance;
        }
    }

    public void OpenPanel(object _ItemData, Vector3 _itemPos)
    {
        showDataList.Clear();
        // A null argument or any non-ItemData object leaves the list empty, but the window still
        // opens.
        if (_ItemData is ItemData)
        {
            var item = _ItemData as ItemData;
            var list = new List<NeedItem>();
            GameUtils.AddToNeedItemList(list, item.UseItems());
            for (int i = 0; i < list.Count; i++)
            {
                showDataList.Add(ItemData.GetNewItemData(list[i].sid, null, list[i].NeedCount));
            }
        }
        itemPos = _itemPos;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BoxItemInfoWindow);
    }

    public List<ItemData> showDataList = new List<ItemData>();
}
