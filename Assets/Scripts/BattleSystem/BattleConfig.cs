/*
 * Battle config record whose only field is the battle position layout config.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class BattleConfig : Config
    {
        [ConfigCommentAttribute("战斗站位配置")]
        public readonly BattlePointsConfig BattlePoints;
    }
}
