/*
 * Holds the input for the mount equipment window: the item list, the mount, the selected item and
 * a close callback. OpenPanel sets all four just before opening the window, and the window reads
 * them back through the getters. Dispose empties the list and clears the other references.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaCore.Equation;

public class MountEquipModel : ModelBase
{

    /// <summary>
    /// 显示装备列表
    /// </summary>
    List<ItemData> m_ShowList = new List<ItemData>();
    /// <summary>
    /// 显示列表装备
    /// </summary>
    public List<ItemData> ShowList
    {
        get { return m_ShowList; }
    }

    MountData m_mountData;
    /// <summary>
    /// 坐骑
    /// </summary>
    public MountData mountData
    {
        get { return m_mountData; }
    }

    ItemData m_NowEquipData;
    /// <summary>
    /// 选中的装备
    /// </summary>
    public ItemData NowEquipData
    {
        get { return m_NowEquipData; }
    }

    CallBack<MountEquipData> m_closeCallback;
    /// <summary>
    /// 关闭回调
    /// </summary>
    public CallBack<MountEquipData> CloseCallback
    {
        get { return m_closeCallback; }
    }

    static MountEquipModel instance;
    public static MountEquipModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new MountEquipModel();
            }
            return instance;
        }
    }

    public void OpenPanel(List<ItemData> dataList, MountData mount, ItemData itemdata, CallBack<MountEquipData> _callback)
    {
        // The caller's list is kept and sorted in place, not copied. When a mount is given, every
        // element must be a MountEquipData, or the cast throws.
        m_ShowList = dataList;
        if (mount != null)
        {
            m_ShowList.Sort((a, b) =>
            {
                MountEquipData m_a = (MountEquipData)a;
                MountEquipData m_b = (MountEquipData)b;
                // The result is a weighted sum of comparisons. Items whose level limit exceeds the
                // mount's level sort last (×1000), then new items come first (×100), then higher
                // config quality (×10), then higher current quality. Each term is −1, 0 or 1, so a
                // heavier term always outweighs the lighter ones: −1000+100+10+1 is still
                // negative.
                return (m_a.GetBaseData<MountEquipConfig>().limitLevel > mount.Lv).CompareTo(m_b.GetBaseData<MountEquipConfig>().limitLevel > mount.Lv) * 1000 +
                    -m_a.IsNew.CompareTo(m_b.IsNew) * 100 + -m_a.GetBaseData<MountEquipConfig>().quality.CompareTo(m_b.GetBaseData<MountEquipConfig>().quality) * 10 + -m_a.CurrentQuality.CompareTo(m_b.CurrentQuality);
            });
        }
        m_NowEquipData = itemdata;
        m_mountData = mount;
        m_closeCallback = _callback;

        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MountEquipWindow);
    }

    public override void Dispose()
    {
        base.Dispose();
        // This clears the very list passed to OpenPanel, which is the caller's own list.
        m_ShowList.Clear();
        m_mountData = null;
        m_NowEquipData = null;
        m_closeCallback = null;
    }
}
