using YoukiaCore;

/// <summary>
/// 喇叭配置
/// </summary>
public class HornConfig : Config
{
    /// <summary>
    /// 字数限制
    /// </summary>
    public readonly int wordLimit;

    /// <summary>
    /// CD
    /// </summary>
    public readonly int cd;

    /// <summary>
    /// 一句话循环时间
    /// </summary>
    public readonly int rollTime;
}
