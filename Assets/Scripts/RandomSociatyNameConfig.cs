/*
 * Row holding one array of name strings.
 */
using LitJson;
using YoukiaCore;

public class RandomSociatyNameConfig : Config {
     public readonly string[] name;
} // RandomSociatyNameConfig
