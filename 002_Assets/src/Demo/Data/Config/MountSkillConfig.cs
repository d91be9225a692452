using LitJson;
using LorbebexCore;


public class MountSkillConfig : Config {
    public readonly string name;
    public readonly string icon;
    public readonly string[][] ParameterArray;
} // MountSkillConfig
