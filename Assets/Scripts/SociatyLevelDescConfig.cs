/*
 * Row holding a single desc text.
 */
using YoukiaCore;

public class SociatyLevelDescConfig : Config {
     public readonly string desc;
} // SociatyLevelDescConfig
