using YoukiaCore;

public class RedPackConfig:Config
{
	/// <summary>
	/// 单次红包钻石数量的下限
	/// </summary>
	public readonly int min;

    /// <summary>
    /// Copied into RedPackBaseData.showItemId, which GetActivityIDForItemID matches against.
    /// </summary>
    public readonly int itemId;
}
