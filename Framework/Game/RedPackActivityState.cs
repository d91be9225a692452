namespace UI
{
    // ActivityDataBase.State: 0 not started, 1 running, 2 ended.
    public enum RedPackActivityState
    {
        /// <summary>
        /// Only state 2 is named. States 0 and 1 have no member.
        /// </summary>
        CLOSE = 2
    }
}
