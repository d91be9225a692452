/*
 * Row holding a mail theme and its content text.
 */
using LitJson;
using YoukiaCore;


public class MailSourceConfig : Config {
        public readonly string Theme;
        public readonly string Content;
} // MailSourceConfig
