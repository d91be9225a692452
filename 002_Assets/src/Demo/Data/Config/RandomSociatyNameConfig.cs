using LitJson;
using LorbebexCore;

public class RandomSociatyNameConfig : Config {
     public readonly string[] name;
} // RandomSociatyNameConfig
