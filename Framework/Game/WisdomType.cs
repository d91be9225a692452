public enum WisdomType
{
    Military,
    Affair
}
