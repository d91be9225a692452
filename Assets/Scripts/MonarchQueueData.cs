/*
 * Holds the client-side record of one monarch queue entry: its type, sid, buff ids, state, start
 * and end times, country and two uids, all exposed read-only. The first constructor fills the
 * timed-state fields and leaves the country at its default, while the second fills the country and
 * leaves state and times at their defaults. UpdateData and UpdateOtherData follow the same split.
 * Each refreshes only its own group plus the two uids, so type, sid and the buff id reference stay
 * fixed after construction.
 */
using YoukiaCore;

public class MonarchQueueData {

    private MonarchQueueState m_nCurState;
    private MonarchQueueType m_nType;
    private long m_nSid;
    private long[] m_nBuffId;
    private int m_nStarTime;
    private int m_nEndTime;
    private string m_nSociatyUid;
    private string m_nPlayerUid;
    private PlayerCountry m_nCountry;

    public MonarchQueueState CurState {
        get { return m_nCurState; }
    }
    public MonarchQueueType Type
    {
        get { return m_nType; }
    }
    public long Sid { get { return m_nSid; } }
    /// <summary>
    /// Returns the very array given to the constructor, so any change made to its elements through
    /// this property is seen by every holder of the record.
    /// </summary>
    public long[] BuffId { get { return m_nBuffId; } }
    public int StartTime { get { return m_nStarTime; } }
    public int EndTime { get { return m_nEndTime; } }
    public string SociatyUid { get { return m_nSociatyUid; } }
    public string PlayerUid { get { return m_nPlayerUid; } }
    public PlayerCountry Country { get { return m_nCountry; } }

    public MonarchQueueData(MonarchQueueType type, long sid,MonarchQueueState state, int startTime, int endTime, long[] buffId, string sociatyUid, string playerUid)
    {
        m_nType = type;
        m_nSid = sid;
        m_nCurState = state;
        m_nStarTime = startTime;
        m_nEndTime = endTime;
        m_nBuffId = buffId;
        m_nSociatyUid = sociatyUid;
        m_nPlayerUid = playerUid;
    }

    public void UpdateData(MonarchQueueState state, int startTime, int endTime, string sociatyUid, string playerUid)
    {
        m_nCurState = state;
        m_nStarTime = startTime;
        m_nEndTime = endTime;
        m_nSociatyUid = sociatyUid;
        m_nPlayerUid = playerUid;
    }

    public MonarchQueueData(MonarchQueueType type, long sid, long[] buffId, PlayerCountry country, string sociatyUid, string playerUid)
    {
        m_nType = type;
        m_nSid = sid;
        m_nBuffId = buffId;
        m_nCountry = country;
        m_nSociatyUid = sociatyUid;
        m_nPlayerUid = playerUid;
    }

    public void UpdateOtherData(PlayerCountry country, string sociatyUid, string playerUid)
    {
        m_nCountry = country;
        m_nSociatyUid = sociatyUid;
        m_nPlayerUid = playerUid;
    }
}
