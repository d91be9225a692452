/*
 * Holds one owned technology's id and level together with its config, and keeps NeedLv in step
 * with the level. The constructor and UpLevel both call UpdateNeedLv, which reads lvLimit at the
 * current level or, once at max, its last entry.
 */
using UnityEngine;
using YoukiaCore;

public class TechnologyData
{
    long m_nSid;
    TechnologyConfig m_BaseData;
    int m_nLv;
    int m_nMaxLv;
    int m_nNeedLv;
    public long Sid { get { return m_nSid; } }
    public TechnologyConfig BaseData { get { return m_BaseData; } }
    public int Lv { get { return m_nLv; } }
    public int MaxLv { get { return m_nMaxLv; } }
    public int NeedLv { get { return m_nNeedLv; } }

    public TechnologyData(long sid, int lv)
    {
        m_nSid = sid;
        m_nLv = lv;

        m_BaseData = ConfigManager.Instance.GetConfigFromDic<TechnologyConfig>(sid);
        // The cap keeps lvLimit[m_nLv] in range in UpdateNeedLv: maxLv 10 with 8 limit entries
        // gives 8.
        m_nMaxLv = Mathf.Min(m_BaseData.lvLimit.Length, m_BaseData.maxLv);

        UpdateNeedLv();
    }

    public void UpLevel()
    {
        m_nLv++;
        UpdateNeedLv();
    }

    private void UpdateNeedLv()
    {
        if (m_nLv < m_nMaxLv)
        {
            m_nNeedLv = m_BaseData.lvLimit[m_nLv];
        }
        else//达到满级
        {
            m_nNeedLv = m_BaseData.lvLimit[m_BaseData.lvLimit.Length - 1];
        }
    }
}
