/*
 * Row holding one loading tip text.
 */
using YoukiaCore;

public class LoadingTipConfig : Config {
    public readonly string content;
} // LoadingTipConfig
