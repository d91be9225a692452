namespace Million
{
    // ActivityDataBase.State: 0 not started, 1 running, 2 ended.
    public enum OperActivityState
    {
        /// <summary>
        /// Only state 1 is named. States 0 and 2 have no member.
        /// </summary>
        Normal = 1
    }
}
