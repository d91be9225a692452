/*
 * Row for one soldier kind: name, text, level, star, type, attack, defence, hp and bear load.
 */
using LitJson;
using YoukiaCore;

public class SoldierConfig : Config {
    public readonly string name;
    public readonly string desc;
    public readonly int lv;
    public readonly int star;
    public readonly int soldierType;
    public readonly float Attack;
    public readonly float Defence;
    public readonly int HP;
    public readonly float BearLoad;
} // SoldierConfig
