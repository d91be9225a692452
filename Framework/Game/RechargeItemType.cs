public enum RechargeItemType
{
    Normal,
    Card,
    Cash
}
