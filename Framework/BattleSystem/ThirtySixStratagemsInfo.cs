namespace BattleSystem
{
    /// <summary>One of a side's thirty-six stratagems: its behaviour, its id and level, and how often it was cast (once a battle).</summary>
    public class ThirtySixStratagemsInfo
    {
        public readonly BattleBehavior Behavior;
        public readonly int Behaviorid;
        public readonly int Id;
        public readonly int Level;
        public int CastCount;

        public ThirtySixStratagemsInfo(BattleBehavior behavior, ThirtySixSkillData data)
        {
            Behavior = behavior;
            Behaviorid = data.BehaviorId;
            Id = data.Id;
            Level = data.Level;
        }

        public bool IsCanCast
        {
            get { return CastCount == 0; }
        }
    }
}
