// MailData.State after the attachment was taken (read).
public static class MailMessageState
{
    /// <summary>
    /// 1 means read with the attachment taken. Unread is MailState's 0.
    /// </summary>
    public const int ReadedAndTakeAttachment = 1;
}
