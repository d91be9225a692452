/*
 * Keeps the sort and filter choices for each list type in one singleton. The constructor seeds
 * types 0 to 5, loading types 0 and 1 from local player prefs and giving the rest defaults.
 * UpdateSortData writes new choices in place and saves only NearMapArmy and NearMapResource. For
 * an unknown type, the getters fall back to ascending order, not-select-all, or an empty list.
 */
using System.Collections.Generic;
using YoukiaCore;

public class UISortData
{
    public int m_nSortIndex = 0;
    public bool m_bSelctAll = false;
    /// <summary>
    /// Selected option indexes, read together with m_bSelctAll. The defaults set m_bSelctAll to
    /// true and leave this list empty.
    /// </summary>
    public List<int> m_nSelectIndex = new List<int>();

    public UISortData()
    {

    }
}

public class UISortModel:ModelBase
{
    // 排序序号：0 升序（默认），1 降序
    public enum eSortIndex
    {
        Ascending,
        Descending
    }

    static UISortModel m_Instance;

    public static UISortModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new UISortModel();
            }
            return m_Instance;
        }
    }

    Dictionary<UISortType, UISortData> m_nSortDic = new Dictionary<UISortType, UISortData>();

    public UISortModel()
    {
        m_nSortDic = new Dictionary<UISortType, UISortData>();

        // Only the values 0 to 5 cast to UISortType are seeded, so any other type falls through to
        // the getters' defaults.
        for (int i = 0; i < 6; i++)
        {
            UISortData data = null;

            if (i == 0 || i == 1)//靠近部分是缓存在本地，读取本地存储
            {
                data = PlayerPrefsManager.Instance.GetThingsAround((UISortType)i);
            }

            // A missing stored entry, like every type other than 0 and 1, starts in ascending
            // order with everything selected.
            if (data == null)
            {
                data = new UISortData();
                data.m_nSortIndex = 0;
                data.m_bSelctAll = true;
                data.m_nSelectIndex.Clear();
            }

            m_nSortDic[(UISortType)i] = data;
        }
    }

    //打开排序界面sortDesc为顺序数组
    public void OpenSortView(UISortType type,List<string> sortDesc, string selectAllDesc, List<string> selectDesc, CallBack<UISortData> callBack)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.UISortView, type, sortDesc, selectAllDesc, selectDesc, callBack);
    }

    //获取排序数据
    public UISortData GetUISortData(UISortType type)
    {
        if (m_nSortDic.ContainsKey(type))
        {
            return m_nSortDic[type];
        }

        return null;
    }

    //设置排序数据
    public void UpdateSortData(UISortType type,int sortIndex,bool bSelectAll,List<int> selectIndex)
    {
        UISortData data = GetUISortData(type);

        // An unknown type gets a new object that is filled, and possibly saved, but never added to
        // m_nSortDic, so the getters still return defaults for it.
        if (data == null)
        {
            data = new UISortData();
        }
        data.m_nSortIndex = sortIndex;
        data.m_bSelctAll = bSelectAll;
        // Clear followed by AddRange copies the caller's indexes, so later changes to selectIndex
        // do not carry over. A null selectIndex throws.
        data.m_nSelectIndex.Clear();

        data.m_nSelectIndex.AddRange(selectIndex);

        if (type == UISortType.NearMapArmy || type == UISortType.NearMapResource)
        {
            //保存数据
            PlayerPrefsManager.Instance.SetThingsAround(type, data);
        }
    }

    //获取排序方式
    public int GetSortIndex(UISortType type)
    {
        if (m_nSortDic.ContainsKey(type))
        {
            return m_nSortDic[type].m_nSortIndex;
        }
        return 0;
    }

    //获取是否是全部
    public bool GetIsSelectAll(UISortType type)
    {
        if (m_nSortDic.ContainsKey(type))
        {
            return m_nSortDic[type].m_bSelctAll;
        }
        return false;
    }

    //获取选中项列表
    public List<int> GetSelectIndex(UISortType type)
    {
        if (m_nSortDic.ContainsKey(type))
        {
            // Returns the stored list itself, so a caller that modifies it also changes the saved
            // choice.
            return m_nSortDic[type].m_nSelectIndex;
        }
        return new List<int>();
    }
}
