/*
 * Row holding one help info text.
 */
using YoukiaCore;

public class SociatySystemInfoHelpConfig : Config {
    [ConfigCommentAttribute("信息")]
    public readonly string info;
} // SociatySystemInfoHelpConfig
