/*
 * Pairs one armament's config, looked up by sid, with a star count that UpLevel raises by one. The
 * constructor caches the config, takes MaxLv as the number of lvLimit entries and derives NeedLv
 * from the star. CurrentFormationData resolves FormationID through FormationManager's dictionary
 * and returns null when the id is absent, including the default -1.
 */
using YoukiaCore;

public class ArmamentData
{
    private long m_nSid;
    private ArmamentConfig m_BaseData;

    private int m_nStar;
    private int m_nMaxLv;

    private int m_nNeedLv;

    public long Sid { get { return m_nSid; } }
    public ArmamentConfig BaseData { get { return m_BaseData; } }
    public int Star { get { return m_nStar; } }
    public int MaxLv { get { return m_nMaxLv; } }
    public int NeedLv { get { return m_nNeedLv; } }

    /** 阵法ID */
    public int FormationID { get { return m_nFormationId; } set { m_nFormationId = value; } }
    public FormationData CurrentFormationData
    {
        get
        {
            FormationData data = null;
            if (FormationManager.Instance.FormationDic.ContainsKey(FormationID))
            {
                data = FormationManager.Instance.FormationDic[FormationID];
            }
            return data;
        }
    }
    private int m_nFormationId = -1;		//当前所在的阵法ID

    public ArmamentData(long sid, int star)
    {
        m_nSid = sid;
        m_nStar = star;
        m_BaseData = ConfigManager.Instance.GetConfigFromDic<ArmamentConfig>(sid);
        m_nMaxLv = m_BaseData.lvLimit.Length;
        UpdateNeedLv();
    }

    /**获取额外负重*/
    public int GetBearLoad()
    {
        int bearLoad = 0;
        // Star 0 or an empty table gives 0 extra load.
        if (m_nStar <= 0 || m_BaseData.addTroopBearLoad.Length == 0)
        {
            return 0;
        }
        // The table is indexed by star minus one and stays on its last entry once the star passes
        // its end. With [10,20,30], star 2 gives 20 and star 5 gives 30.
        if (m_BaseData.addTroopBearLoad.Length >= m_nStar)
        {
            bearLoad = m_BaseData.addTroopBearLoad[m_nStar - 1];
        }
        else
        {
            bearLoad = m_BaseData.addTroopBearLoad[m_BaseData.addTroopBearLoad.Length - 1];
        }
        return bearLoad;
    }

    public void UpLevel()
    {
        m_nStar++;
        UpdateNeedLv();
    }

    private void UpdateNeedLv()
    {
        // Unlike the load table, lvLimit is read at the star itself. With three entries, star 1
        // reads index 1 and star 3 or more stays on index 2.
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
