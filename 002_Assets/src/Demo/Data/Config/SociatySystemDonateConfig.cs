using LorbebexCore;

public class SociatySystemDonateConfig : Config {
    public readonly int[] CostWithTimes;
} // SociatySystemDonateConfig
