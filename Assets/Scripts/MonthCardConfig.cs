/*
 * Row for one month card: key, platform, price, name, award amounts, day count and text.
 */
using LitJson;
using YoukiaCore;

public class MonthCardConfig : Config {
    public readonly string key;
	public readonly string platform;
	public readonly double price;
	public readonly string name;
	public readonly int awardRmb;
	public readonly string[] award;
	public readonly int day;
	public readonly string desc;

} // MonthCardConfig
