/*
 * Holds one defence item's sid and star count together with its config row, and derives from the
 * config's lvLimit array the level required at the current star.
 */
using YoukiaCore;

public class CityDefenceData
{
    private long m_nSid;
    private CityDefenceConfig m_BaseData = null;
    private int m_nStar;

    public long Sid
    {
        get
        {
            return this.m_nSid;
        }
    }

    public CityDefenceConfig BaseData
    {
        get
        {
            return this.m_BaseData;
        }
    }

    public int Star
    {
        get
        {
            return this.m_nStar;
        }
    }

    private int m_nMaxLv;

    public int MaxLv
    {
        get
        {
            return this.m_nMaxLv;
        }
    }

    private int m_nNeedLv;

    public int NeedLv
    {
        get
        {
            return this.m_nNeedLv;
        }
    }

    public CityDefenceData(long sid, int star)
    {
        m_nSid = sid;
        m_nStar = star;
        m_BaseData = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<CityDefenceConfig>(sid, null);

        // MaxLv is simply the number of lvLimit entries.
        m_nMaxLv = m_BaseData.lvLimit.Length;
        UpdateNeedLv();
    }

    public void UpLevel()
    {
        m_nStar = m_nStar + 1;
        UpdateNeedLv();
    }

    /// <summary>
    /// NeedLv is lvLimit[star], clamped to the last entry once star reaches the array length. With
    /// three entries, star 1 gives lvLimit[1], and star 3 or more gives lvLimit[2].
    /// </summary>
    private void UpdateNeedLv()
    {
        if (m_nStar < m_BaseData.lvLimit.Length)
        {
            m_nNeedLv = m_BaseData.lvLimit[m_nStar];
        }
        else
        {
            m_nNeedLv = m_BaseData.lvLimit[m_BaseData.lvLimit.Length - 1];
        }
    }
}
