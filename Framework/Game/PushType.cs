// Kinds of push notices, as bit flags of LocalPushModel's mask (the player's setting, PlayerPrefs); bits 20-30 are the
// server's (/game/drama/setting sends them shifted down by 20); PUSH_ALL_MAX is every bit, the mask's default.
public enum PushType
{
    PUSH_ALL_MAX = int.MaxValue,
    PUSH_BUILD_COMPLETE = 1,
    PUSH_JICE_COMPLETE = 1 << 1,
    PUSH_KEJI_COMPLETE = 1 << 2,
    PUSH_JUN_XIE_COMPLETE = 1 << 3,
    PUSH_RES_BUILD_FULL = 1 << 4,
    PUSH_REMOTE_TROOPS_COMEBACK = 1 << 20,
    PUSH_EAT_A_MEAL = 1 << 5
}
