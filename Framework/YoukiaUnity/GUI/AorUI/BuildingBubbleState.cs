namespace YoukiaUnity.GUI.AorUI
{
    /// <summary>What the bubble over a city building shows (its name is also the bubble's icon and text key).</summary>
    public enum BuildingBubbleState
    {
        Idle,
        SpeedQueue,
        AskSociatyHelp,
        CanFreeFete,
        InWeaponMake,
        InWeaponPromote,
        InRecruit,
        InDefensiveWall,
        InTreat,
        CanTreat,
        LordMansionFree,
        MarketHasRefreshed,
        InStrategy,
        InTechnology,
        InArmament,
        InTreasureMateral,
        InTreasure,
        IsMintaging,
        MintageOver,
        WineShopHasFree,
        WineShopHasActivity,
    }
}
