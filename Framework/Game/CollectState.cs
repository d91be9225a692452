namespace YKBridge
{
    // State of an activity step: 0 still to do (recharge first), 1 award ready, 2 award taken.
    public static class CollectState
    {
        /// <summary>
        /// These are plain ints, so they compare with an int state without casting.
        /// </summary>
        public const int doing = 0;
        public const int canReceived = 1;
        public const int finished = 2;
    }
}
