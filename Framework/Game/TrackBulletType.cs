namespace BattleSystem
{
    public enum TrackBulletType
    {
        TrackBullet_0,
        TrackBullet_1,
        TrackBullet_2
    }
}
