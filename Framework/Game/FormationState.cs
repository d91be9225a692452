/// <summary>
/// Formation states from 0 (NotEdited); end is 14, the count of states before it.
/// </summary>
public enum FormationState
{
    NotEdited,
    Idle,
    March_GoBack,
    HelpDefense,
    Mapcity_Defense,
    Collect_Def,
    Garrison,
    RoleStation,
    Collect,
    Map_Explore,
    MapBuidingDefense,
    March,
    Guard,
    HelpDefense_Leave,
    end
}
