/*
 * Row for one star rise step: star, quality, attribute grid, required card count, level, max level
 * and star, money, and player and hero levels.
 */
using System;
using LitJson;
using YoukiaCore;


public class RiseStarConfig : Config {
    public readonly string name;

    public readonly int star;
    public readonly int quality;
    public readonly string[][] Attribute;
    public readonly int NeedCard;

    public readonly int NeedCardLevel;
    public readonly int NeedCardMaxLevel;
    public readonly int NeedCardStar;

    public readonly int Money;
    public readonly int PlayerLevel;

    public readonly int HeroLevel;
} // RiseStarConfig
