// Keys of the server messages.
public static class SysDefine
{
    /// <summary>
    /// The key name must match the server message field exactly.
    /// </summary>
    public const string SYS_MSG = "msg";
}
