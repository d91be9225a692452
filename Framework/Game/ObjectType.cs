/// <summary>
/// Object kinds numbered 0 to 3; end is 4, one past the last.
/// </summary>
public enum ObjectType
{
    Resource,
    Prop,
    Month_card,
    TownExp,
    end,
    // 资源（货币）奖励的另几种写法
    Currency = Resource,
    Simple = Resource,
    Coin = Resource,
}
