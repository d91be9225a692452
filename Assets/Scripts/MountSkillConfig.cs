/*
 * Row for a mount skill: name, icon and a parameter string grid.
 */
using LitJson;
using YoukiaCore;


public class MountSkillConfig : Config {
    public readonly string name;
    public readonly string icon;
    public readonly string[][] ParameterArray;
} // MountSkillConfig
