public enum ObjectType
{
    Resource,
    Prop,
    Month_card,
    TownExp,
    Currency,
    Simple,
    Coin,
    end
}
