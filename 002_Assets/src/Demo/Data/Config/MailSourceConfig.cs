using LitJson;
using LorbebexCore;


public class MailSourceConfig : Config {
        public readonly string Theme;
        public readonly string Content;
} // MailSourceConfig
