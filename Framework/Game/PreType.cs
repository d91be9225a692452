namespace ChuMeng
{
    // WisdomConfig.preType: 0 no precondition, 1 all preconditions.
    public enum PreType
    {
        /// <summary>
        /// By order, None is 0 and And is 1, matching preType.
        /// </summary>
        None,
        And
    }
}
