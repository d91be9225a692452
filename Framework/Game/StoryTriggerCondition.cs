namespace BattleSystem
{
    public enum StoryTriggerCondition
    {
        AfterGameOver,
        HpPercent,
        GameOver,
        BattleRoundReady,
        BattleStart,
        UseSkill,
        Die,
        AfterSolo,
        GameStoryTrigger,
        Handle
    }
}
