/*
 * Holds the warehouse's protected, storage and overflow limits, each as a jagged long array.
 */
using YoukiaCore;

public class WarehouseConfig : Config
{
    [ConfigCommentAttribute("保护上限")]
    public readonly long[][] protectedLimit;

    [ConfigCommentAttribute("存储上限")]
	public readonly long[][] storageLimit;

    [ConfigCommentAttribute("溢出上限")]
	public readonly long[][] overFlow;
}
