/*
 * Row holding one int array of costs, CostWithTimes.
 */
using YoukiaCore;

public class SociatySystemDonateConfig : Config {
    public readonly int[] CostWithTimes;
} // SociatySystemDonateConfig
