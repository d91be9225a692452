/*
 * Row for one contribution option: name, icon, and int arrays for max times, cost and the exp,
 * contribution and coin gained.
 */
using LitJson;
using YoukiaCore;

public class SociatySystemContributeConfig : Config {
    public readonly string name;
    public readonly string icon;

    public readonly int[] ContributeTimesMax;
    public readonly int[] Cost;

    public readonly int[] getExp;
    public readonly int[] getContribution;
    public readonly int[] getCoin;
} // SociatySystemContributeConfig
