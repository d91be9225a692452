/*
 * Holds one entry's sid and level with its WisdomConfig, which is looked up once by sid when
 * constructed. UpLevel raises only the level and leaves that config unchanged.
 */
using UnityEngine;
using YoukiaCore.Kit;
using YoukiaCore;

public class WisdomData {

	private long m_nSid;
	public long Sid {get {return m_nSid;}}
	private WisdomConfig m_BaseData;
	public WisdomConfig BaseData {get {return m_BaseData;}}
	private int m_nLv;
	public int Lv {get {return m_nLv;}}

	public WisdomData(long sid, int lv)
	{
		m_nSid = sid;
		m_nLv = lv;
		m_BaseData = YoukiaCore	.ConfigManager.Instance.GetConfigFromDic<WisdomConfig>(sid);
	}

	public void UpLevel()
	{
		m_nLv ++;
	}
}
