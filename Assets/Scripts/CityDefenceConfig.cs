/*
 * Data row for a city defence entry: name, text and model assets, a level limit, a cost, and int
 * arrays for time, attack, defence, hp and both damage reductions.
 */
using LitJson;
using YoukiaCore;


public class CityDefenceConfig : Config {
    public readonly string name;
    public readonly string desc;
    public readonly string icon;
    public readonly string[] model;
    public readonly int[] lvLimit;
    public readonly long cost;
    public readonly int[] time;
    public readonly int[] attack;
    public readonly int[] defence;
    public readonly int[] hp;
    public readonly int[] reduceHurtPhy;
    public readonly int[] reduceHurtMag;
    public readonly string normalAttack;
} // CityDefenceConfig
