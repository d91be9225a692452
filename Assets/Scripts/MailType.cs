/// <summary>
/// 邮件类型
/// </summary>
public enum MailType
{
	/// <summary>
	/// 战报
	/// </summary>
	BattleReport,
	/// <summary>
	/// 系统
	/// </summary>
	MailSystem,
    /// <summary>
    /// 普通
    /// </summary>
    Normal,
	/// <summary>
	/// end is 3, one past BattleReport, MailSystem and Normal.
	/// </summary>
	end,
}
