using LorbebexCore;

public class SociatyLevelDescConfig : Config {
     public readonly string desc;
} // SociatyLevelDescConfig
