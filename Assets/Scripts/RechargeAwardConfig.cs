/*
 * Row pairing a cash amount with an award string grid.
 */
using YoukiaCore;

public class RechargeAwardConfig : Config {
    public readonly int cash;
    public readonly string[][] award;
} // RechargeAwardConfig
