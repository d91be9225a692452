/*
 * Row with an int array of values, an attr id, an initial value, a price and a debuff id.
 */
using YoukiaCore;


public class FlourishConfig : Config {
    public readonly int[] value;
    public readonly long attr;
    public readonly int initValue;
    public readonly float price;
    public readonly int debuffId; 
} // FlourishConfig
