// ActivityConfig ids that the files name by enum (SLGLocalNotification).
public enum ShowType
{
    FightActivity
}
