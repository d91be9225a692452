/// <summary>
/// 一条跑马灯（系统广播或玩家消息）
/// </summary>
public class MarqueeInfo
{
    /// <summary>
    /// Plain public fields with no validation, so m_Content may be null.
    /// </summary>
    public MarqueeType m_Type;

    public string m_Content;
}
