/*
 * String keys for shared data lookups. Each constant equals its member name, so every user spells
 * the key the same way.
 */
namespace BattleSystem
{
    public static class ProcessDataKey
    {
        public const string TargetLock = "TargetLock";
        public const string BehaviorType = "BehaviorType";
        public const string SceneEventParam = "SceneEventParam";
        public const string SkillChooseRoleList = "SkillChooseRoleList";
        public const string HurtTrigger = "HurtTrigger";
    }
}
