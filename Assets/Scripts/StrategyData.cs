/*
 * Holds the player's level for one strategy id and looks up its StrategyConfig. MaxLv is the
 * length of lvLimit, and NeedLv is kept in step with each level change.
 */
using UnityEngine;
using YoukiaCore;

public class StrategyData 
{
    private long m_nSid;
	private StrategyConfig m_BaseData;
	private int m_nLv;	
	private int m_nMaxLv;
	private int m_nNeedLv;

    public long Sid { get { return m_nSid; } }
    public StrategyConfig BaseData { get { return m_BaseData; } }
	public int Lv { get{ return m_nLv; } }
	public int MaxLv { get{ return m_nMaxLv; } }
	public int NeedLv { get{ return m_nNeedLv; } }

	public StrategyData( long sid, int lv )
	{
        m_nSid = sid;
		m_nLv = lv;
		m_BaseData = ConfigManager.Instance.GetConfigFromDic<StrategyConfig>(sid);
		m_nMaxLv = m_BaseData.lvLimit.Length;
        UpdateNeedLv();
	}

	public void UpLevel()
	{
		m_nLv++;
		UpdateNeedLv ();
	}


	//更新下一级uplevel需要等级
	private void UpdateNeedLv()
	{
		// lvLimit is indexed by the current level; at or past max it clamps to the last entry, so
		// level 3 with three entries uses lvLimit[2].
		if (m_nLv < m_BaseData.lvLimit.Length)
		{
			m_nNeedLv = m_BaseData.lvLimit [m_nLv];
		}
		else
		{
			m_nNeedLv = m_BaseData.lvLimit[m_BaseData.lvLimit.Length - 1];
		}
	}
}
