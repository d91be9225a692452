/*
 * Row of formation, position, armament and skill level values.
 */
using YoukiaCore;


public class FormationConfig : Config {
    public readonly int FormationLv;
    public readonly int[] PositionLv;
    public readonly int ArmamentLv;
    public readonly int[] SkillLv;
} // FormationConfig
