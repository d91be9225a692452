/*
 * Defines the member-list sort options and returns each one's localized label.
 */
using UnityEngine;

public class SociatyMemberSort
{
    public enum EMemberSortType
    { 
    Postion,
    Online,
    Level,
    Contribution
    }

    /// <summary>
    /// Each enum value maps to its own Lang key; any other value, such as an int cast to the enum,
    /// gets an empty string.
    /// </summary>
    public static string GetLangName(EMemberSortType name)
    {
        switch (name)
        { 
            case EMemberSortType.Postion:
                return Lang.get("SociatyMemberSortPostion");
            case EMemberSortType.Online:
                return Lang.get("SociatyMemberSortOnline");
            case EMemberSortType.Level:
                return Lang.get("SociatyMemberSortLevel");
            case EMemberSortType.Contribution:
                return Lang.get("SociatyMemberSortContribution");
            default:
                return "";
        }
    }
}
