// Server country codes: 0 neutral (not chosen yet), 1..3 the three kingdoms, 4 the warlords.
public enum PlayerCountry
{
    None,
    Wei,
    Shu,
    Wu,
    QunXiong,
    Max
}
