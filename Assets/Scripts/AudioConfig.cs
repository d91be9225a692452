/// <summary>
/// AudioConfig.cs
/// AudioConfig
/// 2016/08/19 15:33
/// </summary>
using YoukiaCore;

/// <summary>
/// Each readonly field is set only by the config loader and never in code.
/// </summary>
public class AudioConfig : Config
{
    /// <summary>
    /// This class does no checks on path, so an empty or bad value reaches whoever plays it.
    /// </summary>
    [ConfigCommentAttribute("音效路径")]
    public readonly string path;
}
