/*
 * Lazily created singleton that holds the data for the hero equipment window: the list to show,
 * the role, the current item and a close callback. OpenPanel stores these and then opens the
 * window, which reads them through the properties. Dispose clears them.
 */
using UnityEngine;
using YoukiaCore;
using System;
using System.Collections.Generic;

public class HeroEquipModel : ModelBase
{
    private static HeroEquipModel instance;
    public static HeroEquipModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new HeroEquipModel();
            }
            return instance;
        }
    }


    private List<ItemData> m_ShowList = new List<ItemData>();
    public List<ItemData> ShowList { get { return m_ShowList; } }

    private RoleData m_roleData;
    public RoleData roleData { get { return m_roleData; } }

    private ItemData m_NowEquipData;
    public ItemData NowEquipData
    {
        get { return m_NowEquipData; }
    }

    private CallBack<EquipData> m_closeCallback;
    public CallBack<EquipData> CloseCallback { get { return m_closeCallback; } }

    /// <summary>
    /// The list is kept by reference and, when a role is given, sorted in place with every item
    /// cast to EquipData. Weights of 1000, 100, 10 and 1 make each key outrank the next: items
    /// above the role's level go last, then new items, higher quality and higher intersify come
    /// first. A usable item against a too-high one scores -1000, which later keys (at most 111)
    /// cannot outweigh.
    /// </summary>
    public void OpenPanel(List<ItemData> dataList, RoleData role, ItemData itemdata, CallBack<EquipData> _callback)
    {
        m_ShowList = dataList;
        
        if (role != null)
        {
            m_ShowList.Sort((a, b) =>
            {
                EquipData aa = (EquipData)a;
                EquipData bb = (EquipData)b;

                return (aa.GetBaseData<EquipConfig>().limitLevel > role.Lv).CompareTo((bb.GetBaseData<EquipConfig>().limitLevel > role.Lv)) * 1000
                 + (-aa.IsNew.CompareTo(bb.IsNew)) * 100
                 + (-aa.GetBaseData<EquipConfig>().quality.CompareTo(bb.GetBaseData<EquipConfig>().quality)) * 10
                 + (-aa.intersify.CompareTo(bb.intersify));
            });
        }
        m_NowEquipData = itemdata;
        m_roleData = role;
        m_closeCallback = _callback;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroEquipWindow);
    }

    public override void Dispose()
    {
        base.Dispose();
        m_ShowList.Clear();
        m_roleData = null;
        m_NowEquipData = null;
        m_closeCallback = null;
    }
    
}
