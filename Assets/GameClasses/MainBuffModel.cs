/*
 * Holds a lazily created shared instance that opens the buff window and counts fight-benefit buff
 * configs in BuffModel's table, counting each distinct bonus attribute once.
 */
using System.Collections.Generic;

/// <summary>
/// 主界面增益按钮：打开增益界面；增益总数为战斗增益（BuffType.FightBenefit）的种类数（按加成属性区分）
/// </summary>
public class MainBuffModel : ModelBase
{
    static MainBuffModel m_Instance;
    public static MainBuffModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MainBuffModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 打开增益界面；isInCity：从城内（true）还是地图（false）打开
    /// </summary>
    public void OpenPanel(bool isInCity)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MainBuffView, isInCity);
    }

    public int GetBuffSumCount()
    {
        // The count is of distinct attr values, not configs. For example, three FightBenefit
        // configs with attrs 5, 5 and 7 give 2.
        HashSet<long> attrs = new HashSet<long>();
        foreach (BuffConfig config in BuffModel.Instance.BaseDataDic.Values)
        {
            if ((BuffType)config.buffType == BuffType.FightBenefit)
            {
                attrs.Add(config.attr);
            }
        }
        return attrs.Count;
    }
}
