namespace ShowWindowManagerNS
{
    // MailData.AttachmentState: 1 attachment not taken yet.
    public enum MailAttachState
    {
        /// <summary>
        /// By order: None 0, UnTakenAttachment 1 and TraceableAttachment 2.
        /// </summary>
        None,
        UnTakenAttachment,
        TraceableAttachment
    }
}
