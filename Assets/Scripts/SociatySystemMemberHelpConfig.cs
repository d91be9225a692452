/*
 * Row holding one help info text for members.
 */
using YoukiaCore;

public class SociatySystemMemberHelpConfig : Config {
    [ConfigCommentAttribute("信息")]
    public readonly string info;
} // SociatySystemMemberHelpConfig
