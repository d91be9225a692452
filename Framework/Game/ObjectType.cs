public enum ObjectType
{
    Resource,
    Prop,
    Month_card,
    TownExp,
    Currency,
    Coin,
    end,
    // GameUtils.GetTypeWithAwardType names the resources Resource, PlayerModel.ParseAward reads them as Simple: one kind
    Simple = Resource
}
