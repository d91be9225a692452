public enum ScrollItemLoadType
{
    Line,
    Single,
    All
}
