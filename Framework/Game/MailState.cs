// MailData.State: 0 unread.
public static class MailState
{
    /// <summary>
    /// 0 is also the int default, so an unset state reads as unread.
    /// </summary>
    public const int MailStateNOTReaded = 0;
}
