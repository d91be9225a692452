namespace BattleSystem
{
    // TriggerCondition[0] of the game story config.
    public enum StoryTriggerCondition
    {
        /// <summary>
        /// Starts at 1. The rest count up, so Handle is 10.
        /// </summary>
        BattleStart = 1,
        BattleRoundReady,
        UseSkill,
        HpPercent,
        Die,
        AfterSolo,
        GameOver,
        AfterGameOver,
        GameStoryTrigger,
        Handle
    }
}
