namespace YoukiaCore
{
    public static class LateUpdateManager
    {
        /// <summary>Seconds of one logic frame: the battle runs at 30 frames a second.</summary>
        public const double UpdateInterval = 1.0 / 30;
    }
}
