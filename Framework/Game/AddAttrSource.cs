/// <summary>
/// Sources of an added attribute; None is 0, the rest count up from 1.
/// </summary>
public enum AddAttrSource
{
    None,
    InternalAffair,
    DayAndNightBuff,
    SocialCity,
    CityTech,
    ActivityBuff,
    Technology,
    Wisdom,
    Flourish_CurValue,
    Flourish_Debuff,
    Official,
    Season,
    Vip,
    Buff,
    ResSkin
}
