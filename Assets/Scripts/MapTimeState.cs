/// <summary>
/// Day is 1 and Night is 2, so the default value 0 names no member.
/// </summary>
public enum MapTimeState
{
	/// <summary>
    /// 白天 
	/// </summary>
	Day=1,
	/// <summary>
	///夜晚
	/// </summary>
	Night
}
