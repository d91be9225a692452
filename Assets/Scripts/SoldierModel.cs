/*
 * Groups soldier configs by soldier type once, at construction, and answers lookups within one
 * type's list, either by hero star or by exact level. Both lookups return null when the type has
 * no configs.
 */
using System.Collections.Generic;
using workspace.cbexcel.bean;
using YoukiaCore;

/// <summary>
/// 队伍系统model
/// </summary>
public class SoldierModel : ModelBase
{
    private static SoldierModel m_Instance;
    public static SoldierModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SoldierModel();
            }
            return m_Instance;
        }
    }

    private Dictionary<SoldierType, List<SoldierConfig>> m_BaseDataDic = new Dictionary<SoldierType, List<SoldierConfig>>();
    public SoldierModel()
    {
        m_BaseDataDic = new Dictionary<SoldierType, List<SoldierConfig>>();
        var all = ConfigManager.Instance.GetConfigDic<SoldierConfig>();
        for (int i = 0; i < all.Length; i++)
        {
            // The config's numeric type is cast straight to the enum; each type's list keeps
            // config order.
            SoldierType type = (SoldierType)all[i].soldierType;
            if (!m_BaseDataDic.ContainsKey(type))
            {
                m_BaseDataDic[type] = new List<SoldierConfig>();
            }
            m_BaseDataDic[type].Add(all[i]);
        }
    }

    /// <summary>
    /// 根据武将星级 获取兵种配置
    /// </summary>
    /// <param name="type">兵种类型</param>
    /// <param name="heroStar">武将星级</param>
    public SoldierConfig GetConfigByHeroStar(SoldierType type, int heroStar)
    {
        if (!m_BaseDataDic.ContainsKey(type))
        {
            return null;
        }

        SoldierConfig tempConfig = null;
        List<SoldierConfig> configlist = m_BaseDataDic[type];
        int count = configlist.Count;
        // Keeps the last entry in list order whose star is at most heroStar, so with stars 1, 3
        // and 5 and heroStar 4 the star-3 entry wins; null if none qualifies.
        for (int i = 0; i < count; ++i)
        {
            //升至第几级所做的改变，例如技能强化等，强化武将为玩家添加
            if (configlist[i].star <=heroStar)
            {
                tempConfig = configlist[i];
            }
        }
        return tempConfig;
    }

    /// <summary>
    /// 根据兵种等级 获取兵种配置
    /// </summary>
    /// <param name="type">兵种类型</param>
    /// <param name="lv">兵种等级</param>
    public SoldierConfig GetConfigByLv(SoldierType type, int lv)
    {
        if (!m_BaseDataDic.ContainsKey(type))
        {
            return null;
        }

        List<SoldierConfig> configlist = m_BaseDataDic[type];
        int count = configlist.Count;
        // Returns the first entry with exactly this level; no nearest-level entry is chosen
        // otherwise.
        for (int i = 0; i < count; ++i)
        {
            //升至第几级所做的改变，例如技能强化等，强化武将为玩家添加
            if (configlist[i].lv == lv)
            {
                return configlist[i];
            }
        }
        return null;
    }

}
