using YoukiaCore;

/// <summary>
/// Read-only row for the first-week activity. The controller uses ShowPanelTypes for the bottom
/// tabs and startTime to gray them. Its countdown uses endTime, then getAwardEndTime.
/// </summary>
public class FirstWeekActivityConfig : Config
{
    /// <summary>
    /// 显示的子分类
    /// </summary>
    [ConfigComment("显示的子分类")]
    public readonly int[] ShowPanelTypes;

    /// <summary>
    /// 开始时间(第N天)
    /// </summary>
    [ConfigComment("开始时间(第N天)")]
    public readonly int startTime;

    /// <summary>
    /// 结束时间(第N天)
    /// </summary>
    [ConfigComment("结束时间(第N天)")]
    public readonly int endTime;

    /// <summary>
    /// 领奖结束时间
    /// </summary>
    [ConfigComment("领奖结束时间")]
    public readonly int getAwardEndTime;

    /// <summary>
    /// 标题
    /// </summary>
    [ConfigComment("标题")]
    public readonly string title;

    /// <summary>
    /// 折扣商品ID
    /// </summary>
    [ConfigComment("折扣商品ID")]
    public readonly long goodsId;
}
