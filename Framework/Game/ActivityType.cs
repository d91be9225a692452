namespace UI
{
    // Activity script names (ActivityModel.GetActivityByScriptName).
    public static class ActivityType
    {
        public const string active_spring_red_packet = "active_spring_red_packet";
    }
}
