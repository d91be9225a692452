/*
 * Decodes one mail record from an ErlArray row and turns it into the localized strings the mail
 * views show. ParseData reads the fixed header fields in order, classifies the mail by Source into
 * a MailType, and then calls ParseTheme. ParseTheme walks the theme array of battle-style sources
 * and fills three CombatantShortInfo records, the result, map points and counters. GetThemeFormat,
 * both GetDetailThemeFormat methods, GetContentFormat and the static GetShareFormat read that
 * parsed state, apart from resetting the result or re-reading the null-report type, and join
 * Lang.get pieces with names, levels and config names, so ParseData must run before any of them.
 * The public GetDetailThemeFormat overload uses '@' markers left in the detail text as slots for
 * map coordinates taken from a BattleReportData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// One instance stands for one mail. ParseData fills its public fields, and both the format methods
/// and outside callers read them. Clone returns a shallow copy.
/// </summary>
public class MailData : System.ICloneable
{
    /// <summary>
    /// Zero until ParseData reads the first element of the row through GameUtils.Str2Long.
    /// </summary>
    public long Uid = new long();
    /// <summary>
    /// Read as the third element of the row. It picks m_Type in ParseData and also the branch that
    /// ParseTheme and each format method takes, so a new source value needs handling in all of
    /// them.
    /// </summary>
    public MailSourceType Source;
    /// <summary>
    /// Starts as MailSystem. ParseData overwrites it with BattleReport for Fight, Collection,
    /// Investigation, NullBattleReport, LookFor and AttackWall, and with Normal for Sociaty and
    /// AttackCity. Any other source gets MailSystem, including integers that match no named
    /// MailSourceType.
    /// </summary>
    public MailType m_Type = MailType.MailSystem;
    /// <summary>
    /// Holds a plain string when the row carried an ErlString and the raw ErlType otherwise.
    /// ParseTheme and the format methods test for ErlArray and index into it by position, and fall
    /// back to ToString for the string case.
    /// </summary>
    public object Theme;
    /// <summary>
    /// Follows the same rule as Theme, except that an element which is neither an ErlString nor an
    /// ErlArray leaves the field at its earlier value. On a new instance that value is null, and
    /// the ToString fallbacks in GetContentFormat and GetShareFormat then throw
    /// NullReferenceException.
    /// </summary>
    public object Content;
    public string SenderName;
    public long StartTime = new long();
    public long EndTime = new long();

    /// <summary>
    /// Zero means unread for Readed and for CheckIsUnreadOrUnattached, and any other value counts
    /// as read.
    /// </summary>
    public int State;
    /// <summary>
    /// Only the value 1 makes Collected true.
    /// </summary>
    public int Flag;
    /// <summary>
    /// Only the value 1 marks an attachment still to be claimed in CheckIsUnreadOrUnattached.
    /// </summary>
    public int AttachmentState;
    public object Attachment;

    /// <summary>
    /// Set from the first theme element for Fight, Collection, Investigation, LookFor, AttackWall
    /// and NullBattleReport mails, and left at its default enum value for other sources.
    /// ParseTheme, GetDetailThemeFormat, GetContentFormat and GetShareFormat all branch on it.
    /// </summary>
    public GameBattleType m_battleType;
    /// <summary>
    /// The three records are created up front so ParseTheme can call Init or assign fields without
    /// null checks. A branch that does not touch a record leaves its defaults in place: null names,
    /// zero levels, zero Sid and a zero point. Those defaults then show up in any string built from
    /// that record.
    /// </summary>
    public MailData.CombatantShortInfo m_attackerInfo = new MailData.CombatantShortInfo();
    public MailData.CombatantShortInfo m_defenserInfo = new MailData.CombatantShortInfo();
    /// <summary>
    /// For several battle types, such as AttackPlayer and AttackBuildingPlayer, ParseTheme fills
    /// this record from the same tuple as m_defenserInfo, so texts that name the city owner print
    /// the defender there.
    /// </summary>
    public MailData.CombatantShortInfo m_cityOwnerInfo = new MailData.CombatantShortInfo();
    /// <summary>
    /// Starts at -1 and takes the second theme element for Fight, LookFor and AttackWall mails.
    /// Tower battles force it to 1 and BATTLE_TYPE_NONE resets it to -1. The format methods treat 0
    /// as the first wording and any other value, -1 included, as the second.
    /// </summary>
    private int m_result = -1;
    /// <summary>
    /// Sub-kind of a NullBattleReport, read from the third theme element. ParseTheme picks the
    /// payload shape from it, GetDetailThemeFormat and GetContentFormat re-read it from the theme,
    /// and the BattleReportData overload checks it for 29 to add a second coordinate.
    /// </summary>
    private int m_nullType = 0;
    /// <summary>
    /// Parsed from the second theme element of a NullBattleReport. It becomes the first coordinate
    /// inserted into the detail text, and for null type 7 it is also the position passed to
    /// GetTownDiamondPosName.
    /// </summary>
    public Vector2 NullPoint;
    /// <summary>
    /// Set only for null type 29, where it becomes the second coordinate inserted after NullPoint.
    /// </summary>
    public Vector2 NullAttackPoint;
    /// <summary>
    /// Read with Str2Int from the fourth theme element of a LookFor mail and stored as a long.
    /// GetDetailThemeFormat has wordings only for 11, 12, 13, 14 and 19, and any other value leaves
    /// the detail text empty.
    /// </summary>
    private long m_LookFor_GoHome = 0;

    /// <summary>
    /// Holds the raw strings of theme elements 3 and 4 for AttackPlayer, PlayerDefense, AllyDefense
    /// and AttackPlayerAlly. They are concatenated into the detail text exactly as received, with
    /// no number formatting.
    /// </summary>
    public string LostFlourish = "";
    public string CurrentFlourish = "";

    /// <summary>
    /// Fourth theme element of an AttackNanman battle. It is passed as a Lang.get argument in the
    /// winning detail text.
    /// </summary>
    public int NanmanTimes = 0;

    /// <summary>
    /// Fifth theme element of an AttackMapEventNpc battle. It is parsed with int.Parse, which
    /// throws FormatException on a non-numeric string instead of going through Str2Int like most
    /// fields.
    /// </summary>
    public int AttackMapEventNum = 0;

    /// <summary>
    /// 是否已领取
    /// </summary>
    public bool Collected
    {
        // Flag values other than 1, such as 0, 2 or -1, all read as not collected.
        get { return Flag == 1; }
    }

    public int Result
    {
        // Exposes m_result without a setter. GetShareFormat reads it through this property to
        // choose between MailData_107 and MailData_108, and the station and building branches of
        // GetDetailThemeFormat compare it with 0.
        get { return m_result; }
    }

    /// <summary>
    /// 是否已读
    /// </summary>
    public bool Readed
    {
        get
        {
            // Only exactly 0 is unread, so negative State values count as read too.
            if (State.Equals(0))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Expects at least ten elements in this order: uid, sender name, source, theme, content,
    /// state, flag, start time, end time and attachment state. The index advances once per read, so
    /// inserting or reordering a read shifts every later field. A shorter array makes the indexer
    /// throw before ParseTheme runs, and elements after the tenth are ignored.
    /// </summary>
    public void ParseData(ErlArray erlArray)
    {
        int index = 0;
        Uid = GameUtils.Str2Long(erlArray.Value[index++].getValueString());
        SenderName = erlArray.Value[index++].getValueString();
        // The integer is cast without a range check, so an unknown code still becomes a
        // MailSourceType value and falls through to MailSystem below.
        Source = (MailSourceType)GameUtils.Str2Int(erlArray.Value[index++].getValueString());
        // These six sources are exactly the ones ParseTheme decodes. A source added to this group
        // also needs a branch there, or its combatant records stay at their defaults.
        if (Source == MailSourceType.Fight || Source == MailSourceType.Collection || Source == MailSourceType.Investigation ||
            Source == MailSourceType.NullBattleReport || Source == MailSourceType.LookFor || Source == MailSourceType.AttackWall)
        {
            m_Type = MailType.BattleReport;
        }
        else if (Source == MailSourceType.Sociaty || Source == MailSourceType.AttackCity)
        {
            m_Type = MailType.Normal;
        }
        else
        {
            m_Type = MailType.MailSystem;
        }

        // A non-string theme is stored as the ErlType itself so that ParseTheme and the format
        // methods can index into it later.
        ErlType themeArray = erlArray.Value[index++];
        if (themeArray is ErlString)
        {
            Theme = themeArray.getValueString();
        }
        else if (erlArray != null)
        {
            Theme = themeArray;
        }

        // Content of any other ErlType, neither string nor array, is not stored at all.
        ErlType contentArray = erlArray.Value[index++];
        if (contentArray is ErlString)
        {
            Content = contentArray.getValueString();
        }
        else if (contentArray is ErlArray)
        {
            Content = contentArray;
        }

        // The five remaining header fields arrive as numeric strings and are converted with
        // Str2Int or Str2Long.
        State = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
        Flag = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
        StartTime = GameUtils.Str2Long(erlArray.Value[index++].getValueString());
        EndTime = GameUtils.Str2Long(erlArray.Value[index++].getValueString());
        AttachmentState = GameUtils.Str2Int(erlArray.Value[index++].getValueString());

        // Runs last because it reads the Source, Theme and Content set above. For the six battle
        // sources it requires Theme to be an ErlArray, since the as-cast yields null for a string
        // theme and the first index then throws.
        ParseTheme();
    }

    /// <summary>
    /// Returns the null-report type only when the mail is a NullBattleReport whose first theme
    /// element parses to 0, and -1 otherwise. With theme elements 0, a point string and 7 it
    /// returns 7; if the first element is 3 instead it returns -1. It reads Theme directly and does
    /// not depend on ParseTheme.
    /// </summary>
    public int GetNullBattleReportType()
    {
        int type = -1;
        if (Source == MailSourceType.NullBattleReport)
        {
            ErlArray contentArray = Theme as ErlArray;
            if (GameUtils.Str2Int(contentArray.Value[0].getValueString()).Equals(0))
            {
                type = GameUtils.Str2Int(contentArray.Value[2].getValueString());
            }
        }
        return type;
    }

    /// <summary>
    /// 解析战报主题内容
    /// </summary>
    private void ParseTheme()
    {
        // The as-casts give null when Theme or Content is a string. That is harmless for sources
        // outside the branches below, which never touch themeArray.
        ErlArray themeArray = Theme as ErlArray;
        ErlArray contentArray = Content as ErlArray;
        // Fight themes share one layout. Element 0 is the battle type, element 1 the result,
        // element 2 an array of combatant tuples, and elements 3 onward carry type-specific data.
        // Each branch below reads only the positions its battle type carries.
        if (Source == MailSourceType.Fight)
        {
            m_battleType = (GameBattleType)GameUtils.Str2Int(themeArray.Value[0].getValueString());
            m_result = GameUtils.Str2Int(themeArray.Value[1].getValueString());

            // Nothing else is decoded for BATTLE_TYPE_NONE. The value -1 makes the format methods
            // produce nothing or take their non-zero branch.
            if (m_battleType == GameBattleType.BATTLE_TYPE_NONE)
            {
                m_result = -1;
            }
            else if (m_battleType == GameBattleType.AttackWildMonster)
            {
                // The first tuple of the combatant array is the attacker. The monster is not sent
                // as a tuple, so its name and level come from MapMonsterConfig using the id in
                // element 3.
                ErlArray monsterInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackinfo = monsterInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attackinfo);

                long id = GameUtils.Str2Long(themeArray.Value[3].getValueString());
                MapMonsterConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(id);
                m_defenserInfo.Name = cfg.name;
                m_defenserInfo.Level = cfg.Lv;
            }
            else if(m_battleType == GameBattleType.AttackNanman)
            {
                ErlArray monsterInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackinfo = monsterInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attackinfo);

                long id = GameUtils.Str2Long(themeArray.Value[3].getValueString());
                MapMonsterConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(id);
                m_defenserInfo.Name = cfg.name;
                m_defenserInfo.Level = cfg.Lv;

                // Element 4 carries the count that the winning detail text fills into
                // MailData_130.
                NanmanTimes = GameUtils.Str2Int(themeArray.Value[4].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackResourceMonster)
            {
                // Same layout as AttackWildMonster, except that the id in element 3 is looked up
                // in MapResourseConfig instead of MapMonsterConfig.
                ErlArray monsterInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackinfo = monsterInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attackinfo);

                long id = GameUtils.Str2Long(themeArray.Value[3].getValueString());
                MapResourseConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(id);
                m_defenserInfo.Name = cfg.name;
                m_defenserInfo.Level = cfg.Lv;
            }
            else if (m_battleType == GameBattleType.AttackPlayer)
            {
                // The combatant array holds the attacker and the defender. The defender tuple
                // initializes both m_cityOwnerInfo and m_defenserInfo, because the AttackPlayer
                // detail text reads the city owner's name while the content and share texts read
                // the defender's.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(defenseInfo);
                m_defenserInfo.Init(defenseInfo);
                // Elements 3 and 4 are kept as strings for the flourish part of the detail text.
                LostFlourish = themeArray.Value[3].getValueString();
                CurrentFlourish = themeArray.Value[4].getValueString();
            }
            else if (m_battleType == GameBattleType.PlayerDefense)
            {
                // Same layout as AttackPlayer, but only the attacker and defender records are
                // filled, since the PlayerDefense texts name only those two.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_defenserInfo.Init(defenseInfo);
                LostFlourish = themeArray.Value[3].getValueString();
                CurrentFlourish = themeArray.Value[4].getValueString();
            }
            else if (m_battleType == GameBattleType.AttackResourcePlayer)
            {
                // The resource name and level go to ResourceName and ResourceLevel rather than
                // Name and Level. That keeps the defending player's name from Init next to the
                // resource they held.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_defenserInfo.Init(defenseInfo);
                long id = GameUtils.Str2Long(themeArray.Value[3].getValueString());
                MapResourseConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(id);
                m_defenserInfo.ResourceName = cfg.name;
                m_defenserInfo.ResourceLevel = cfg.Lv;
            }
            else if (m_battleType == GameBattleType.ResourcePlayerDefense)
            {
                // Mirror of AttackResourcePlayer for the defending side, with the same element
                // layout.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_defenserInfo.Init(defenseInfo);
                long id = GameUtils.Str2Long(themeArray.Value[3].getValueString());
                MapResourseConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(id);
                m_defenserInfo.ResourceName = cfg.name;
                m_defenserInfo.ResourceLevel = cfg.Lv;
            }
            else if (m_battleType == GameBattleType.AllyDefense)
            {
                // Ally battles carry three tuples in this order: the attacker, the owner of the
                // city being defended, and the defending ally.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray cityOwnerInfo = playerInfo.Value[1] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[2] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(cityOwnerInfo);
                m_defenserInfo.Init(defenseInfo);
                LostFlourish = themeArray.Value[3].getValueString();
                CurrentFlourish = themeArray.Value[4].getValueString();
            }
            else if (m_battleType == GameBattleType.AttackCityMonster)
            {
                // Element 3 is a town tuple of sid, level and point. The sid selects the
                // MapAreaTownConfig name here and later drives the CityType getter, and the point
                // feeds GetTownDiamondPosName in the detail and content texts.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                ErlArray defenseInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(defenseInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(defenseInfo.Value[1].getValueString());
                m_defenserInfo.Point = MapUtils.StrToUV(defenseInfo.Value[2].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackCityPlayer)
            {
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                // In city battles against players the defender tuple sits one level deeper, as the
                // first entry of the second combatant element.
                ErlArray defenseInfo = (playerInfo.Value[1] as ErlArray).Value[0] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_defenserInfo.Init(defenseInfo);
                ErlArray townInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(townInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(townInfo.Value[1].getValueString());
                m_defenserInfo.Point = MapUtils.StrToUV(townInfo.Value[2].getValueString());
            }
            else if (m_battleType == GameBattleType.CityPlayerDefense)
            {
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = (playerInfo.Value[1] as ErlArray).Value[0] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_defenserInfo.Init(defenseInfo);
                ErlArray townInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(townInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(townInfo.Value[1].getValueString());
                m_defenserInfo.Point = MapUtils.StrToUV(townInfo.Value[2].getValueString());
            }
            else if (m_battleType == GameBattleType.NpcAttackCityPlayer)
            {
                // Only the defending player's tuple is present, so m_attackerInfo keeps its
                // defaults. The detail and content texts for this type read only the defender and
                // the town.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray playerBaseInfo = playerInfo.Value[0] as ErlArray;
                m_defenserInfo.Init(playerBaseInfo);
                ErlArray townInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(townInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(townInfo.Value[1].getValueString());
                m_defenserInfo.Point = MapUtils.StrToUV(townInfo.Value[2].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackPlayerAlly)
            {
                // Same three-tuple layout as AllyDefense: attacker, city owner, defender.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackinfo = playerInfo.Value[0] as ErlArray;
                ErlArray cityOwnerInfo = playerInfo.Value[1] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[2] as ErlArray;
                m_attackerInfo.Init(attackinfo);
                m_cityOwnerInfo.Init(cityOwnerInfo);
                m_defenserInfo.Init(defenseInfo);
                LostFlourish = themeArray.Value[3].getValueString();
                CurrentFlourish = themeArray.Value[4].getValueString();
            }
            else if (m_battleType == GameBattleType.CityPlayerPointDefense)
            {
                // Same as CityPlayerDefense except that the point of the town tuple is not read.
                // m_defenserInfo.Point therefore stays at zero, and GetTownDiamondPosName receives
                // 0,0 for this type.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = (playerInfo.Value[1] as ErlArray).Value[0] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_defenserInfo.Init(defenseInfo);
                ErlArray townInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(townInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(townInfo.Value[1].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackStationPlayer)
            {
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray cityOwnerInfo = playerInfo.Value[1] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(cityOwnerInfo);
                m_defenserInfo.Init(defenseInfo);
                int stationResult = GameUtils.Str2Int(themeArray.Value[3].getValueString());
            }
            else if (m_battleType == GameBattleType.StationPlayerDefence)
            {
                // Only the attacker and city-owner tuples are read, and the owner tuple also fills
                // the defender record.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray cityOwnerInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(cityOwnerInfo);
                m_defenserInfo.Init(cityOwnerInfo);
            }
            else if (m_battleType == GameBattleType.AttackStationAlly)
            {
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray cityOwnerInfo = playerInfo.Value[1] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[2] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(cityOwnerInfo);
                m_defenserInfo.Init(cityOwnerInfo);
                int stationResult = GameUtils.Str2Int(themeArray.Value[3].getValueString());
            }
            else if (m_battleType == GameBattleType.StationAllyDefence)
            {
                // Element 3 holds the current and the maximum building value of the defended
                // building.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray cityOwnerInfo = playerInfo.Value[1] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[2] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(cityOwnerInfo);
                m_defenserInfo.Init(defenseInfo);
                ErlArray buildingInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.BuildingValue = GameUtils.Str2Int(buildingInfo.Value[0].getValueString());
                m_defenserInfo.MaxBuildingValue = GameUtils.Str2Int(buildingInfo.Value[1].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackStationValue || m_battleType == GameBattleType.StationBuildingDefence)
            {
                // Element 3 is a single number written to both records. The AttackStationValue
                // detail reads m_defenserInfo.BuildingValue, while the StationBuildingDefence
                // detail reads m_cityOwnerInfo.BuildingValue.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(defenseInfo);
                m_defenserInfo.Init(defenseInfo);
                m_defenserInfo.BuildingValue = m_cityOwnerInfo.BuildingValue = GameUtils.Str2Int(themeArray.Value[3].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackBuildingPlayer)
            {
                // Element 3 holds a building sid and a level. The sid is copied to both records so
                // that BuildingName resolves through MapBuildingConfig on either one.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(defenseInfo);
                m_defenserInfo.Init(defenseInfo);
                ErlArray buildingInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.BuildingSid = m_cityOwnerInfo.BuildingSid = GameUtils.Str2Long(buildingInfo.Value[0].getValueString());
                m_defenserInfo.BuildingLv = m_cityOwnerInfo.BuildingLv = GameUtils.Str2Int(buildingInfo.Value[1].getValueString());
            }
            else if (m_battleType == GameBattleType.BuildingPlayerDefence)
            {
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(defenseInfo);
                m_defenserInfo.Init(defenseInfo);
                ErlArray buildingInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.BuildingSid = m_cityOwnerInfo.BuildingSid = GameUtils.Str2Long(buildingInfo.Value[0].getValueString());
                m_defenserInfo.BuildingLv = m_cityOwnerInfo.BuildingLv = GameUtils.Str2Int(buildingInfo.Value[1].getValueString());

                // The third entry of the building tuple holds the lost value and the maximum. A
                // lost value above 0 selects the losing detail wording that states the amount.
                ErlArray BuildingValueInfo = buildingInfo.Value[2] as ErlArray;
                m_defenserInfo.LostBuildingValue = GameUtils.Str2Int(BuildingValueInfo.Value[0].getValueString());
                m_defenserInfo.MaxBuildingValue = GameUtils.Str2Int(BuildingValueInfo.Value[1].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackBuildingValue)
            {
                // The building tuple is nested differently here: first a pair of lost value and
                // current value, then the sid, the level and a sociaty name. Only the attacker
                // tuple goes through Init.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                ErlArray buildingInfo = themeArray.Value[3] as ErlArray;

                ErlArray BuildingValueInfo = buildingInfo.Value[0] as ErlArray;
                m_defenserInfo.LostBuildingValue = GameUtils.Str2Int(BuildingValueInfo.Value[0].getValueString());
                m_defenserInfo.BuildingValue = GameUtils.Str2Int(BuildingValueInfo.Value[1].getValueString());
                m_defenserInfo.BuildingSid = GameUtils.Str2Long(buildingInfo.Value[1].getValueString());
                m_defenserInfo.BuildingLv = GameUtils.Str2Int(buildingInfo.Value[2].getValueString());
                m_defenserInfo.SociatyName = buildingInfo.Value[3].getValueString();
            }
            else if (m_battleType == GameBattleType.Tower)
            {
                // Tower battles ignore the result in element 1 and set 1, so every result check
                // sees a non-zero result.
                this.m_result = 1;
                ErlArray attackInfo = themeArray.Value[2] as ErlArray;
                ErlArray attacker = attackInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attacker);
                // Element 3 holds a pair of sociaty name and country code, a pair of tower count
                // and times attacked by tower, and the tower sid. All of it is stored on the
                // attacker record, because the texts for this type describe only the attacker.
                ErlArray extendInfo = themeArray.Value[3] as ErlArray;
                ErlArray attackerExtendInfo = extendInfo.Value[0] as ErlArray;
                ErlArray towerExtendInfo = extendInfo.Value[1] as ErlArray;
                this.m_attackerInfo.SociatyName = attackerExtendInfo.Value[0].getValueString();
                this.m_attackerInfo.m_countryCode = GameUtils.Str2Int(attackerExtendInfo.Value[1].getValueString());
                this.m_attackerInfo.AttackedByTowerCount = GameUtils.Str2Int(towerExtendInfo.Value[0].getValueString());
                this.m_attackerInfo.AttackedTimesByTower = GameUtils.Str2Int(towerExtendInfo.Value[1].getValueString());
                this.m_attackerInfo.TowerSid = GameUtils.Str2Long(extendInfo.Value[2].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackPublicResource || m_battleType == GameBattleType.DefencePublicResource
                || m_battleType == GameBattleType.AttackCrossServerResource || m_battleType == GameBattleType.DefenceCrossServerResource
                || m_battleType == GameBattleType.AttackPublicResourceMonster)
            {
                // For all five battle types, element 3 is a resource id. The defender tuple can be
                // empty. Name is then set to an empty string and SociatyName stays null, which its
                // getter returns unchanged.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[1] as ErlArray;
                m_attackerInfo.Init(attackInfo);

                if (defenseInfo.Value.Length != 0)
                {
                    m_defenserInfo.Init(defenseInfo);
                }
                else
                {
                    m_defenserInfo.Name = "";
                }

                long id = GameUtils.Str2Long(themeArray.Value[3].getValueString());
                MapResourseConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(id);
                m_defenserInfo.ResourceName = cfg.name;
                m_defenserInfo.ResourceLevel = cfg.Lv;
            }
            else if (m_battleType == GameBattleType.AttackMapEventValue) {
                ErlArray attackMapEventInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = attackMapEventInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                // The building sid comes from the value of GlobalConfig entry 68, parsed with
                // int.Parse, so that BuildingName resolves through MapBuildingConfig. Elements 3
                // and 4 give the level and the lost value. Each int.Parse throws on a non-numeric
                // string.
                m_defenserInfo.BuildingSid = int.Parse(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(68).value);
                m_defenserInfo.BuildingLv = int.Parse(themeArray.Value[3].getValueString());
                m_defenserInfo.LostBuildingValue = int.Parse(themeArray.Value[4].getValueString());
            }
            else if (m_battleType == GameBattleType.AttackMapEventNpc) {
                // Takes the building sid from the same GlobalConfig entry as AttackMapEventValue,
                // but element 4 is the count stored in AttackMapEventNum rather than a lost value.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_defenserInfo.BuildingSid = int.Parse(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(68).value);
                var config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(m_defenserInfo.BuildingSid);
                m_defenserInfo.BuildingLv = int.Parse(themeArray.Value[3].getValueString());
                AttackMapEventNum = int.Parse(themeArray.Value[4].getValueString());
            }
            else if (m_battleType == GameBattleType.MapEventAttackPlayer) {
                // Element 3 is a town tuple of sid and level with no point, so Point stays at zero
                // for the GetTownDiamondPosName call in the detail text.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                ErlArray defenseInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(defenseInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(defenseInfo.Value[1].getValueString());
            }else if (m_battleType == GameBattleType.AttackScoutFriend
                || m_battleType == GameBattleType.DefensScoutFriend
                || m_battleType == GameBattleType.DefensScout)
            {
                // The three scout types share the attacker, city owner, defender layout.
                ErlArray playerInfo = themeArray.Value[2] as ErlArray;
                ErlArray attackInfo = playerInfo.Value[0] as ErlArray;
                ErlArray cityOwnerInfo = playerInfo.Value[1] as ErlArray;
                ErlArray defenseInfo = playerInfo.Value[2] as ErlArray;
                m_attackerInfo.Init(attackInfo);
                m_cityOwnerInfo.Init(cityOwnerInfo);
                m_defenserInfo.Init(defenseInfo);
            }
        }
        else if (Source == MailSourceType.Collection)
        {
            // Collection themes hold only a battle type and a resource id, and only the resource
            // name and level are decoded.
            m_battleType = (GameBattleType)GameUtils.Str2Int(themeArray.Value[0].getValueString());
            long id = GameUtils.Str2Long(themeArray.Value[1].getValueString());
            MapResourseConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(id);
            m_defenserInfo.ResourceName = cfg.name;
            m_defenserInfo.ResourceLevel = cfg.Lv;
        }
        else if (Source == MailSourceType.Investigation)
        {
            // Investigation themes carry the battle type, then an array whose first entry is the
            // investigated player's tuple, then one type-specific element.
            m_battleType = (GameBattleType)GameUtils.Str2Int(themeArray.Value[0].getValueString());
            if (m_battleType == GameBattleType.Investigation)
            {
                ErlArray time = themeArray.Value[1] as ErlArray;
                ErlArray timeInfo = time.Value[0] as ErlArray;
                m_defenserInfo.Init(timeInfo);
                // For a city investigation, element 2 is a flourish integer stored on the defender
                // record.
                m_defenserInfo.CurrentFlourish = GameUtils.Str2Int(themeArray.Value[2].getValueString());
            }
            else if (m_battleType == GameBattleType.InvestigatieResourceInfo)
            {
                ErlArray time = themeArray.Value[1] as ErlArray;
                ErlArray timeInfo = time.Value[0] as ErlArray;
                m_defenserInfo.Init(timeInfo);

                long id = GameUtils.Str2Long(themeArray.Value[2].getValueString());
                // An id of 0 is replaced by 61 before the config lookup.
                if (id == 0)
                {
                    id = 61;
                }
                MapResourseConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(id);
                m_defenserInfo.ResourceName = cfg.name;
                m_defenserInfo.ResourceLevel = cfg.Lv;
            }
        }
        else if (Source == MailSourceType.LookFor)
        {
            // LookFor themes hold a battle type, a result, a town tuple of sid, level and point,
            // and a code. The code picks the detail wording through m_LookFor_GoHome.
            m_battleType = (GameBattleType)GameUtils.Str2Int(themeArray.Value[0].getValueString());
            m_result = GameUtils.Str2Int(themeArray.Value[1].getValueString());

            ErlArray townInfo = themeArray.Value[2] as ErlArray;
            m_defenserInfo.Sid = GameUtils.Str2Long(townInfo.Value[0].getValueString());
            MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
            m_defenserInfo.CityName = cfg.name;
            m_defenserInfo.CityLevel = GameUtils.Str2Int(townInfo.Value[1].getValueString());
            m_defenserInfo.Point = MapUtils.StrToUV(townInfo.Value[2].getValueString());

            m_LookFor_GoHome = GameUtils.Str2Int(themeArray.Value[3].getValueString());
        }
        else if (Source == MailSourceType.AttackWall)
        {
            // The attacker fields arrive in the order name, sociaty, level and are read directly
            // instead of through Init. This tuple must therefore have three entries or the indexer
            // throws, whereas Init would skip a short tuple.
            m_battleType = (GameBattleType)GameUtils.Str2Int(themeArray.Value[0].getValueString());
            m_result = GameUtils.Str2Int(themeArray.Value[1].getValueString());

            ErlArray attackInfo = themeArray.Value[2] as ErlArray;
            ErlArray attacker = attackInfo.Value[0] as ErlArray;
            m_attackerInfo.Name = attacker.Value[0].getValueString();
            m_attackerInfo.SociatyName = attacker.Value[1].getValueString();
            m_attackerInfo.Level = GameUtils.Str2Int(attacker.Value[2].getValueString());

            // The town tuple has the same sid, level and point shape as in LookFor.
            ErlArray townInfo = themeArray.Value[3] as ErlArray;
            m_defenserInfo.Sid = GameUtils.Str2Long(townInfo.Value[0].getValueString());
            MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
            m_defenserInfo.CityName = cfg.name;
            m_defenserInfo.CityLevel = GameUtils.Str2Int(townInfo.Value[1].getValueString());
            m_defenserInfo.Point = MapUtils.StrToUV(townInfo.Value[2].getValueString());
        }
        else if (Source == MailSourceType.NullBattleReport)
        {
            // Null reports hold a battle type, a point string, the null type and a payload whose
            // shape depends on the null type.
            m_battleType = (GameBattleType)GameUtils.Str2Int(themeArray.Value[0].getValueString());
            NullPoint = MapUtils.StrToUV(themeArray.Value[1].getValueString());
            m_nullType = GameUtils.Str2Int(themeArray.Value[2].getValueString());
            // Types 1, 3, 26, 4, 18 and 28 put a name, sociaty and level tuple on the defender,
            // and 2, 13, 14 and 19 put one on the city owner. Type 5 is a monster id. Types 6, 8,
            // 9, 10, 11, 12, 15, 16 and 17 are a town sid and level tuple for the defender, and 7
            // is one for the city owner. Types 21 to 25 are a building sid, 29 is a point and 30 a
            // building level. Types 20 and 27 read no payload, and neither does any unlisted type.
            if (1 == m_nullType)
            {
                ErlArray playerBaseInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Name = playerBaseInfo.Value[0].getValueString();
                m_defenserInfo.SociatyName = playerBaseInfo.Value[1].getValueString();
                m_defenserInfo.Level = GameUtils.Str2Int(playerBaseInfo.Value[2].getValueString());
            }
            else if (2 == m_nullType)
            {
                ErlArray ownerInfo = themeArray.Value[3] as ErlArray;
                m_cityOwnerInfo.Name = ownerInfo.Value[0].getValueString();
                m_cityOwnerInfo.SociatyName = ownerInfo.Value[1].getValueString();
                m_cityOwnerInfo.Level = GameUtils.Str2Int(ownerInfo.Value[2].getValueString());
            }
            else if (3 == m_nullType || 26 == m_nullType)
            {
                ErlArray allyInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Name = allyInfo.Value[0].getValueString();
                m_defenserInfo.SociatyName = allyInfo.Value[1].getValueString();
                m_defenserInfo.Level = GameUtils.Str2Int(allyInfo.Value[2].getValueString());
            }
            else if (4 == m_nullType)
            {
                ErlArray sociatyInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Name = sociatyInfo.Value[0].getValueString();
                m_defenserInfo.SociatyName = sociatyInfo.Value[1].getValueString();
                m_defenserInfo.Level = GameUtils.Str2Int(sociatyInfo.Value[2].getValueString());
            }
            else if (5 == m_nullType)
            {
                // The payload here is a bare monster id rather than an array.
                long sid = GameUtils.Str2Long(themeArray.Value[3].getValueString());
                MapMonsterConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(sid);
                m_defenserInfo.Name = cfg.name;
                m_defenserInfo.Level = cfg.Lv;
            }
            else if (6 == m_nullType)
            {
                ErlArray magicInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(magicInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(magicInfo.Value[1].getValueString());
            }
            else if (7 == m_nullType)
            {
                ErlArray littleFortInfo = themeArray.Value[3] as ErlArray;
                m_cityOwnerInfo.Sid = GameUtils.Str2Long(littleFortInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_cityOwnerInfo.Sid);
                m_cityOwnerInfo.CityName = cfg.name;
                m_cityOwnerInfo.CityLevel = GameUtils.Str2Int(littleFortInfo.Value[1].getValueString());
            }
            else if (8 == m_nullType)
            {
                ErlArray granaryInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(granaryInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(granaryInfo.Value[1].getValueString());
            }
            else if (9 == m_nullType)
            {
                ErlArray littleTownInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(littleTownInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(littleTownInfo.Value[1].getValueString());
            }
            else if (10 == m_nullType || 11 == m_nullType || 12 == m_nullType || 15 == m_nullType || 16 == m_nullType || 17 == m_nullType)
            {
                ErlArray townInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Sid = GameUtils.Str2Long(townInfo.Value[0].getValueString());
                MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.Sid);
                m_defenserInfo.CityName = cfg.name;
                m_defenserInfo.CityLevel = GameUtils.Str2Int(townInfo.Value[1].getValueString());
            }
            else if (13 == m_nullType)
            {
                ErlArray racketeerInfo = themeArray.Value[3] as ErlArray;
                m_cityOwnerInfo.Name = racketeerInfo.Value[0].getValueString();
                m_cityOwnerInfo.SociatyName = racketeerInfo.Value[1].getValueString();
                m_cityOwnerInfo.Level = GameUtils.Str2Int(racketeerInfo.Value[2].getValueString());
            }
            else if (14 == m_nullType)
            {
                ErlArray plu = themeArray.Value[3] as ErlArray;
                m_cityOwnerInfo.Name = plu.Value[0].getValueString();
                m_cityOwnerInfo.SociatyName = plu.Value[1].getValueString();
                m_cityOwnerInfo.Level = GameUtils.Str2Int(plu.Value[2].getValueString());
            }
            else if (18 == m_nullType)
            {
                ErlArray allyIInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Name = allyIInfo.Value[0].getValueString();
                m_defenserInfo.SociatyName = allyIInfo.Value[1].getValueString();
                m_defenserInfo.Level = GameUtils.Str2Int(allyIInfo.Value[2].getValueString());
            }
            else if (19 == m_nullType)
            {
                ErlArray sirInfo = themeArray.Value[3] as ErlArray;
                m_cityOwnerInfo.Name = sirInfo.Value[0].getValueString();
                m_cityOwnerInfo.SociatyName = sirInfo.Value[1].getValueString();
                m_cityOwnerInfo.Level = GameUtils.Str2Int(sirInfo.Value[2].getValueString());
            }
            else if (20 == m_nullType)
            {
                //您的建筑已经不存在
            }
            else if (21 == m_nullType || 22 == m_nullType || 23 == m_nullType || 24 == m_nullType || 25 == m_nullType)
            {
                // For these five types the payload is a bare building sid, which is later shown
                // through BuildingName.
                m_defenserInfo.BuildingSid = GameUtils.Str2Long(themeArray.Value[3].getValueString());
            }
            else if (28 == m_nullType) {
                ErlArray playerInfo = themeArray.Value[3] as ErlArray;
                m_defenserInfo.Name = playerInfo.Value[0].getValueString();
                m_defenserInfo.SociatyName = playerInfo.Value[1].getValueString();
                m_defenserInfo.Level = GameUtils.Str2Int(playerInfo.Value[2].getValueString());
            }
            else if (29 == m_nullType) {
                // The payload is a second point string, which is inserted after NullPoint in the
                // detail text.
                NullAttackPoint = MapUtils.StrToUV(themeArray.Value[3].getValueString());
            }
            else if (30 == m_nullType) {
                // The building sid comes from the same GlobalConfig entry as in the map event
                // battles, and the payload is the building level.
                m_defenserInfo.BuildingSid = int.Parse(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(68).value);
                var config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(m_defenserInfo.BuildingSid);
                m_defenserInfo.BuildingLv = int.Parse(themeArray.Value[3].getValueString());
            }
        }
    }

    /// <summary>
    /// Builds the mail title. A non-array Theme is returned through ToString. For Sociaty and GM
    /// the title is theme element 1, and for AttackCity it is element 1, or a name and level line
    /// with a localized suffix when Content is an array. Every other source, battle sources
    /// included, treats element 0 as a MailSourceConfig id and the remaining elements as format
    /// arguments.
    /// </summary>
    public string GetThemeFormat()
    {
        string themeFormat = "";

        if (Theme is ErlArray)
        {
            ErlArray themeArray = Theme as ErlArray;
            if (Source == MailSourceType.Sociaty)
            {
                themeFormat = themeArray.Value[1].getValueString();
            }
            else if(Source == MailSourceType.GM)
            {
                themeFormat = themeArray.Value[1].getValueString();
            }
            else if (Source == MailSourceType.AttackCity)
            {
                themeFormat = themeArray.Value[1].getValueString();

                if (Content is ErlArray)
                {
                    // fightinfo is the Theme array again, so in this layout element 1 is a name
                    // and element 2 a level.
                    ErlArray fightinfo = Theme as ErlArray;
                    themeFormat = fightinfo.Value[1].getValueString() + " Lv." + fightinfo.Value[2].getValueString() + " " + Lang.get("AttackCityMail");
                }
            }
            else
            {
                // Element 0 selects the template. The remaining theme elements, converted to
                // strings, become its arguments below.
                long mailSourceId = GameUtils.Str2Long(themeArray.Value[0].getValueString());
                MailSourceConfig mailSourceCfg = ConfigManager.Instance.GetConfigFromDic<MailSourceConfig>(mailSourceId);

                // The cast to object makes this a plain reference test, so any == overload the
                // config type defines is bypassed. When the config is missing, an error is logged
                // and the title stays empty.
                if ((object)mailSourceCfg != null)
                {
                    // With theme elements 12, Knight and 3, the id is 12 and the arguments are
                    // Knight and 3, so a template "{0} reached level {1}" yields "Knight reached
                    // level 3". A template with a placeholder beyond the supplied arguments makes
                    // string.Format throw FormatException.
                    int argCount = themeArray.Value.Length - 1;
                    object[] args = new object[argCount];
                    for (int i = 0; i < argCount; i++)
                    {
                        args[i] = themeArray.Value[i + 1].getValueString();
                    }
                    themeFormat = string.Format(mailSourceCfg.Content, args);
                }
                else
                {
                    YoukiaCore.Log.Error("Can not find the MailSourceConfig with id " + mailSourceId);
                }
            }
        }
        else
        {
            themeFormat = Theme.ToString();
        }
        return themeFormat;
    }

    /// <summary>
    /// Builds the detail text of a parsed mail. Each branch joins Lang.get pieces with fields set
    /// by ParseTheme and puts '@' wherever the public overload will insert a map coordinate.
    /// LookFor texts also carry a "{0}" slot for the cost time. GM and config-based mails read
    /// Content here, not Theme.
    /// </summary>
    private string GetDetailThemeFormat()
    {
        string themeFormat = "";

        if (Theme is ErlArray)
        {
            ErlArray themeArray = Theme as ErlArray;
            // fightinfo is the Content array, and only the GM and default branches read it.
            ErlArray fightinfo = Content as ErlArray;

            if (Source == MailSourceType.Sociaty)
            {
                themeFormat = themeArray.Value[1].getValueString();
            }
            else if (Source == MailSourceType.Fight)
            {
                // For BATTLE_TYPE_NONE this sets the result back to -1 and leaves the text empty.
                if (m_battleType == GameBattleType.BATTLE_TYPE_NONE)
                {
                    m_result = -1;
                }
                else if (m_battleType == GameBattleType.AttackWildMonster)
                {
                    if (m_result == 0)
                    {
                        // For a level 5 monster named Wolf, the winning text is MailData_6, a
                        // space, the level prefix, "5 Wolf" and a trailing '@'. The public
                        // overload then appends the battle coordinate after it.
                        themeFormat = Lang.get("MailData_6") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_7") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name + "@";
                    }
                }
                else if(m_battleType == GameBattleType.AttackNanman)
                {
                    if (m_result == 0)
                    {
                        // The extra Lang.get arguments fill the count and the monster name into
                        // the template of MailData_130.
                        themeFormat = Lang.get("MailData_6") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name + "@" + Lang.get("MailData_130", NanmanTimes, m_defenserInfo.Name);
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_7") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name + "@";
                    }
                }
                else if (m_battleType == GameBattleType.AttackResourceMonster)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_6") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_7") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name + "@";
                    }
                }
                else if (m_battleType == GameBattleType.AttackPlayer)
                {
                    // The winning text also states the lost flourish and the current flourish,
                    // separated by a comma. The losing text has neither.
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_10") + " " + m_cityOwnerInfo.Name + " "
                                    + Lang.get("MailData_11") + "@" + Lang.get("MailData_42") + " " + LostFlourish + "," + Lang.get("Common_Current") + " " + Lang.get("Res_Flourish") + " " + CurrentFlourish;
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_12") + " " + m_cityOwnerInfo.Name + Lang.get("MailData_11") + "@";
                    }
                }
                else if (m_battleType == GameBattleType.PlayerDefense)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_43") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_44") + "@" + Lang.get("MailData_14") + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_45") + " " + m_attackerInfo.Name + " @" + Lang.get("MailData_44") + Lang.get("MailData_14") + "@" + Lang.get("MailData_46") + " " + LostFlourish + "," + Lang.get("Common_Current") + " " + Lang.get("Res_Flourish") + " " + CurrentFlourish;
                    }
                }
                else if (m_battleType == GameBattleType.AttackResourcePlayer)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_8") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_17") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_9") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_17") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@";
                    }
                }
                else if (m_battleType == GameBattleType.ResourcePlayerDefense)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_13") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_18") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("Common_Atk");
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_18") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("Common_Atk");
                    }
                }
                else if (m_battleType == GameBattleType.AllyDefense)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("Common_HelpDef") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_47") + " " + m_cityOwnerInfo.Name + " " + Lang.get("MailData_48") + "@" + Lang.get("MailData_49");
                    }
                    else
                    {
                        themeFormat = Lang.get("Common_HelpDef") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_47") + " " + m_cityOwnerInfo.Name + " " + Lang.get("MailData_48") + "@" + Lang.get("MailData_50");
                    }
                }
                else if (m_battleType == GameBattleType.AttackCityMonster || m_battleType == GameBattleType.AttackCityPlayer)
                {
                    if (m_result == 0)
                    {
                        // The town position name is built from the town sid and from the point
                        // truncated to integers.
                        themeFormat = Lang.get("Common_Atk") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("MailData_2");
                    }
                    else
                    {
                        themeFormat = Lang.get("Common_Atk") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("Common_Lose2");
                    }
                }
                else if (m_battleType == GameBattleType.CityPlayerDefense || m_battleType == GameBattleType.NpcAttackCityPlayer)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("Common_Def") + " " + Lang.get("MailData_51") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("MailData_2");
                    }
                    else
                    {
                        themeFormat = Lang.get("Common_Def") + " " + Lang.get("MailData_51") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("Common_Lose2");
                    }
                }
                else if (m_battleType == GameBattleType.AttackPlayerAlly)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_52") + " " + m_cityOwnerInfo.Name + " " + Lang.get("MailData_53") + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_54") + " " + m_cityOwnerInfo.Name + " " + Lang.get("MailData_53") + "@";
                    }
                }
                else if (m_battleType == GameBattleType.CityPlayerPointDefense)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("Common_Def") + " " + Lang.get("MailData_51") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("MailData_2");
                    }
                    else
                    {
                        themeFormat = Lang.get("Common_Def") + " " + Lang.get("MailData_51") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("Common_Lose2");
                    }
                }
                else if (m_battleType == GameBattleType.AttackStationPlayer)
                {
                    // Result reads the same m_result field that the other branches compare
                    // directly.
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("MailData_117") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_118") + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_119") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_118") + "@";
                    }
                }
                else if (m_battleType == GameBattleType.StationPlayerDefence)
                {
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("MailData_13") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_124") + "@";
                    }
                    else
                    {
                        // ParseTheme does not set LostBuildingValue for StationPlayerDefence, so
                        // on a freshly parsed mail this is 0 and the shorter wording in the else
                        // branch is used.
                        int lostBuildValue = m_defenserInfo.LostBuildingValue;
                        if (lostBuildValue > 0)
                        {
                            themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_157") + "@" + Lang.get("MailData_146") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("MailData_147") + "," + m_defenserInfo.BuildingName + " " + Lang.get("MailData_148") + lostBuildValue;
                        }
                        else
                        {
                            themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_157") + "@" + Lang.get("MailData_146") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("MailData_147");
                        }

                    }
                }
                else if (m_battleType == GameBattleType.AttackStationAlly)
                {
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("MailData_117") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_118") + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_119") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_118") + "@";
                    }
                }
                else if (m_battleType == GameBattleType.StationAllyDefence)
                {
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("Map_Func_Name_19") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_47") + " " + m_cityOwnerInfo.Name + " " + Lang.get("MailData_120") + "@" + Lang.get("MailData_49");
                    }
                    else
                    {
                        themeFormat = Lang.get("Map_Func_Name_19") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_47") + " " + m_cityOwnerInfo.Name + " " + Lang.get("MailData_120") + "@" + Lang.get("MailData_50");
                    }
                }
                else if (m_battleType == GameBattleType.AttackStationValue)
                {
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("MailData_121") + " " + m_defenserInfo.Name + "@" + Lang.get("MailData_122") + " " + m_defenserInfo.BuildingValue;

                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_12") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_123") + "@";
                    }
                }
                else if (m_battleType == GameBattleType.StationBuildingDefence)
                {
                    // StationBuildingDefence has one wording whatever the result. It ends with the
                    // building value that ParseTheme copied onto the city-owner record.
                    themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + "@" + Lang.get("MailData_124") + "@" + Lang.get("MailData_125") + " " + m_cityOwnerInfo.BuildingValue;
                }
                else if (m_battleType == GameBattleType.AttackBuildingPlayer)
                {
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("MailData_121") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("Common_Success");
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_121") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("Common_Failed");
                    }
                }
                else if (m_battleType == GameBattleType.BuildingPlayerDefence)
                {
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("MailData_149") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_44") + "@" + Lang.get("MailData_146") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("MailData_147");
                    }
                    else
                    {
                        int lostBuildValue = m_defenserInfo.LostBuildingValue;
                        if (lostBuildValue > 0)
                        {
                            themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_157") + "@" + Lang.get("MailData_146") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("MailData_147") + "," + m_defenserInfo.BuildingName + " " + Lang.get("MailData_148") + " " + lostBuildValue;
                        }
                        else
                        {
                            themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_157") + "@" + Lang.get("MailData_146") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("MailData_147");
                        }
                    }
                }
                else if (m_battleType == GameBattleType.AttackBuildingValue)
                {
                    if (Result == 0)
                    {
                        themeFormat = Lang.get("MailData_121") + " " + m_defenserInfo.BuildingName + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("MailData_137", m_defenserInfo.LostBuildingValue);
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_12") + " " + m_defenserInfo.BuildingName + " " + Lang.get("MailData_123") + " Lv." + m_defenserInfo.BuildingLv + "@" + Lang.get("Common_Failed");
                    }
                }
                else if (m_battleType == GameBattleType.Tower)
                {
                    // Exactly 1 selects MailData_140, and any other count, 0 included, selects
                    // MailData_142. Both wordings end with MailData_141 filled with
                    // AttackedTimesByTower.
                    if (1 == m_attackerInfo.AttackedByTowerCount)
                    {
                        themeFormat = Lang.get("MailData_139") + " " + m_attackerInfo.SociatyName + " " + m_attackerInfo.CountyName + " " + Lang.get("MailData_140") + "@" + Lang.get("MailData_141", m_attackerInfo.AttackedTimesByTower);
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_139") + " " + m_attackerInfo.SociatyName + " " + m_attackerInfo.CountyName + " " + Lang.get("MailData_142") + "@" + Lang.get("MailData_141", m_attackerInfo.AttackedTimesByTower);
                    }
                }
                else if (m_battleType == GameBattleType.AttackPublicResource)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_158") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_159") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_9") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_159") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@";
                    }
                }
                else if (m_battleType == GameBattleType.AttackPublicResourceMonster)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_158") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_9") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@";
                    }
                }
                else if (m_battleType == GameBattleType.DefencePublicResource)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_13") + " " + m_attackerInfo.Name + Lang.get("MailData_160") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + " " + Lang.get("MailData_19") + "@";
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_160") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + " " + Lang.get("MailData_19") + "@";
                    }
                }
                else if (m_battleType == GameBattleType.AttackCrossServerResource)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_121") + " " + m_defenserInfo.SociatyName + " " + Lang.get("MailData_162") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("MailData_2");
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_121") + " " + m_defenserInfo.SociatyName + " " + Lang.get("MailData_162") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("MailData_163");
                    }
                }
                else if (m_battleType == GameBattleType.DefenceCrossServerResource)
                {
                    if (m_result == 0)
                    {
                        themeFormat = Lang.get("MailData_13") + " " + m_attackerInfo.Name + Lang.get("MailData_18") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("MailData_19");
                    }
                    else
                    {
                        themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_18") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("MailData_19");
                    }
                }
                else if (m_battleType == GameBattleType.AttackMapEventNpc) {
                    if (m_result == 0) {
                        themeFormat = Lang.get("MailData_121") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.BuildingLv + " " + m_defenserInfo.BuildingName + "@" + Lang.get("MailData_164") + " " + AttackMapEventNum + " " + Lang.get("MailData_165");
                    }
                    else {
                        themeFormat = Lang.get("MailData_121") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.BuildingLv + " " + m_defenserInfo.BuildingName + "@" + Lang.get("MailData_163");
                    }
                }else if (m_battleType == GameBattleType.MapEventAttackPlayer) {
                    if (m_result == 0) {
                        themeFormat = Lang.get("Common_Def") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("MailData_2");
                    }
                    else {
                        themeFormat = Lang.get("Common_Def") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + "@" + Lang.get("Common_Lose2");
                    }
                }else if (m_battleType == GameBattleType.AttackScoutFriend) {
                    if (m_result == 0) {
                        themeFormat = Lang.get("MailData_121") + " " + Lang.get("MailData_174") + "@" + Lang.get("MailData_2");
                    }
                    else {
                        themeFormat = Lang.get("MailData_121") + " " + Lang.get("MailData_174") + "@" + Lang.get("MailData_163");
                    }
                }else if (m_battleType == GameBattleType.DefensScout)  {
                    if (m_result == 0) {
                        themeFormat = Lang.get("MailData_13") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_44") + "@" + Lang.get("MailData_18") + " " + Lang.get("MailData_173") + "@" + Lang.get("MailData_147");
                    }
                    else {
                        themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_44") + "@" + Lang.get("MailData_18") + " " + Lang.get("MailData_173") + "@" + Lang.get("MailData_147");
                    }
                }else if (m_battleType == GameBattleType.DefensScoutFriend) {
                    if (m_result == 0) {
                        themeFormat = Lang.get("MailData_13") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_44") + "@" + Lang.get("MailData_176") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_173") + "@" + Lang.get("MailData_147");
                    }
                    else {
                        themeFormat = Lang.get("MailData_20") + " " + m_attackerInfo.Name + " " + Lang.get("MailData_44") + "@" + Lang.get("MailData_176") + " " + m_defenserInfo.Name + " " + Lang.get("MailData_173") + "@" + Lang.get("MailData_147");
                    }
                }else if (m_battleType == GameBattleType.AttackMapEventValue) {
                    if (m_result == 0) {
                        // Only a win produces text for AttackMapEventValue, so any other result
                        // leaves the detail empty.
                        themeFormat = Lang.get("MailData_121") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.BuildingLv + " " + m_defenserInfo.BuildingName + "@" + Lang.get("MailData_2") + " " + Lang.get("MailData_122") + " " + m_defenserInfo.LostBuildingValue;
                    }
                }
            }
            else if (Source == MailSourceType.Collection)
            {
                // The collection detail has a single wording with one '@' slot for the resource
                // point.
                themeFormat = Lang.get("Map_Func_Name_2") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("MailData_21");
            }
            else if (Source == MailSourceType.Investigation)
            {
                if (m_battleType == GameBattleType.Investigation)
                {
                    themeFormat = m_defenserInfo.Name + " " + Lang.get("MailData_11") + "@" + Lang.get("HeroView_Tab1") + "," + Lang.get("Common_Current") + " " + Lang.get("Res_Flourish") + " " + m_defenserInfo.CurrentFlourish;
                }
                else if (m_battleType == GameBattleType.InvestigatieResourceInfo)
                {
                    themeFormat = m_defenserInfo.Name + " " + Lang.get("MailData_55") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + "@" + Lang.get("MailData_56");
                }
            }
            else if (Source == MailSourceType.LookFor)
            {
                // Each wording leaves a "{0}" that the public overload fills with the cost time.
                // Codes other than 11, 12, 13, 14 and 19 leave the text empty, which string.Format
                // passes through unchanged.
                if (11 == m_LookFor_GoHome)
                {
                    themeFormat = Lang.get("MailData_57") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("Map_Func_Name_22") + " " + Lang.get("MailData_58") + " {0} ";
                }
                else if (12 == m_LookFor_GoHome)
                {
                    themeFormat = Lang.get("MailData_57") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("Map_Func_Name_22") + " {0} " + Lang.get("MailData_59");
                }
                else if (13 == m_LookFor_GoHome)
                {
                    themeFormat = Lang.get("MailData_57") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("Map_Func_Name_22") + " {0} " + Lang.get("MailData_60");
                }
                else if (14 == m_LookFor_GoHome)
                {
                    themeFormat = Lang.get("MailData_57") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("Map_Func_Name_22") + " {0} " + Lang.get("MailData_61") + " " + m_defenserInfo.CityName + " " + Lang.get("MailData_62");
                }
                else if (19 == m_LookFor_GoHome)
                {
                    themeFormat = Lang.get("MailData_57") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("Map_Func_Name_22") + " {0} " + Lang.get("MailData_63");
                }
            }
            else if (Source == MailSourceType.AttackWall)
            {               
                if (m_result == 0)
                {
                    // The winning text ends with a space and the losing one with '@', because the
                    // public overload appends the defender's soldier loss directly after this
                    // string.
                    themeFormat = Lang.get("Common_Atk") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + Lang.get("MailData_2") + "@" + Lang.get("MailData_64") + " ";
                }
                else
                {
                    themeFormat = Lang.get("Common_Atk") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y) + Lang.get("Common_Lose2") + "@";
                }
            }
            else if (Source == MailSourceType.NullBattleReport)
            {
                // Re-reads the null type from the theme. It matches what ParseTheme stored unless
                // Theme was replaced in between.
                m_nullType = GameUtils.Str2Int(themeArray.Value[2].getValueString());
                if (1 == m_nullType)
                {
                    themeFormat = m_defenserInfo.Name + " " + Lang.get("MailData_65") + "@";
                }
                else if (2 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_66") + " " + m_cityOwnerInfo.Name + " " + Lang.get("MailData_67") + "@";
                }
                else if (3 == m_nullType)
                {
                    themeFormat = m_defenserInfo.Name + "@" + Lang.get("MailData_68");
                }
                else if (4 == m_nullType)
                {
                    themeFormat = m_defenserInfo.Name + " " + Lang.get("MailData_69") + "@";
                }
                else if (5 == m_nullType)
                {
                    themeFormat = Lang.get("BuildingUpgrade_LV1") + " " + m_defenserInfo.Level + " " + m_defenserInfo.Name + "@" + Lang.get("MailData_70");
                }
                else if (6 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_71") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("MailData_72");
                }
                else if (7 == m_nullType)
                {
                    // Type 7 uses NullPoint for the town position because the city-owner tuple
                    // carries no point.
                    themeFormat = Lang.get("BuildingUpgrade_LV1") + m_cityOwnerInfo.CityLevel + " " + m_cityOwnerInfo.CityType + " " + m_cityOwnerInfo.CityName + MapUtils.GetTownDiamondPosName(m_cityOwnerInfo.Sid, (int)NullPoint.x, (int)NullPoint.y) + "@" + Lang.get("MailData_73");
                }
                else if (8 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_74") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("MailData_75");
                }
                else if (9 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_76") + "@";
                }
                else if (10 == m_nullType)
                {
                    themeFormat = Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("MailData_77");
                }
                else if (11 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_78") + "@";
                }
                else if (12 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_79") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("MailData_80");
                }
                else if (13 == m_nullType)
                {
                    themeFormat = m_cityOwnerInfo.Name + " " + Lang.get("MailData_11") + "@" + Lang.get("MailData_81");
                }
                else if (14 == m_nullType)
                {
                    themeFormat = m_cityOwnerInfo.Name + " " + Lang.get("MailData_82") + "@";
                }
                else if (15 == m_nullType)
                {
                    themeFormat = Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("MailData_83");
                }
                else if (16 == m_nullType)
                {
                    themeFormat = Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("MailData_84");
                }
                else if (17 == m_nullType)
                {
                    themeFormat = Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + "@" + Lang.get("MailData_85");
                }
                else if (18 == m_nullType)
                {
                    themeFormat = m_defenserInfo.Name + " " + Lang.get("MailData_127") + "@";
                }
                else if (19 == m_nullType)
                {
                    themeFormat = m_cityOwnerInfo.Name + " " + Lang.get("MailData_127") + "@";
                }
                else if (20 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_131") + "@";
                }
                else if (21 == m_nullType)
                {
                    themeFormat = m_defenserInfo.BuildingName + "@" + Lang.get("MailData_132");
                }
                else if (22 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_133") + "@";
                }
                else if (23 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_134") + "@";
                }
                else if (24 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_158");
                }
                else if (25 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_155") + " " + m_defenserInfo.BuildingName + " " + Lang.get("MailData_154");
                }
                else if (26 == m_nullType)
                {
                    themeFormat = Lang.get("SociatyAlly_Fire") + "@" + Lang.get("SociatyAlly_MailIsAlly");
                }
                else if (27 == m_nullType)
                {
                    themeFormat = Lang.get("MailData_55") + "@" + Lang.get("MailData_178");
                }
                else if (28 == m_nullType) {
                    themeFormat = Lang.get("MailData_180") + " " + Lang.get("MailData_174") + "@" + Lang.get("MailData_2") + " " + Lang.get("MailData_175");
                }
                else if (29 == m_nullType) {
                    themeFormat = Lang.get("MailData_173") + "@" + Lang.get("MailData_181") + "@" + Lang.get("MailData_121") + " " + Lang.get("MailData_182");
                }
                else if (30 == m_nullType) {
                    themeFormat = m_defenserInfo.BuildingName + " " + Lang.get("BuildingUpgrade_LV1") + " " + m_defenserInfo.BuildingLv + " @" + Lang.get("MailData_132");
                }
            }
            else if (Source == MailSourceType.GM)
            {
                // The GM detail comes from Content element 1, whereas GetThemeFormat uses Theme
                // element 1.
                themeFormat = fightinfo.Value[1].getValueString();
            }
            else
            {
                // Formats the MailSourceConfig template from Content element 0 and the remaining
                // Content elements, the same way GetThemeFormat does with Theme.
                long mailSourceId = GameUtils.Str2Long(fightinfo.Value[0].getValueString());
                MailSourceConfig mailSourceCfg = ConfigManager.Instance.GetConfigFromDic<MailSourceConfig>(mailSourceId);

                int argCount = fightinfo.Value.Length - 1;
                object[] args = new object[argCount];
                for (int i = 0; i < argCount; i++)
                {
                    args[i] = fightinfo.Value[i + 1].getValueString();
                }
                themeFormat = string.Format(mailSourceCfg.Content, args);
            }
        }
        else
        {
            themeFormat = Theme.ToString();
        }
        return themeFormat;
    }

    /// <summary>
    /// Fills the slots of the detail text from a battle report. LookFor texts get the formatted
    /// cost time in "{0}", and AttackWall texts get the defender's soldier loss appended. The text
    /// is then split on '@', and each piece i is followed by coordinate i from a list chosen by
    /// source and battle type. With pieces A, B and C and points (10,20) and (30,40), the result is
    /// A, the first coordinate, B, the second coordinate, then C.
    /// </summary>
    public string GetDetailThemeFormat(BattleReportData _battleData)
    {
        List<Vector2> listPt = new List<Vector2>();
        string text = GetDetailThemeFormat();
        if (Source == MailSourceType.LookFor)
        {
            // string.Format reads every brace in the string as a format item, so a '{' or '}'
            // inside a localized piece, other than the slot itself, makes this call throw
            // FormatException.
            text = string.Format(text, GameUtils.ConvertSecondSTo_h_m_s(_battleData.m_LookFor_CostTime));
        }
        else if (Source == MailSourceType.AttackWall)
        {               
            // With 1200 soldiers before and 950 after, "250" is appended to the text.
            text += (_battleData.DefenderSolderCountBefore - _battleData.DefenderSolderCountAfter).ToString();
        }
        // An '@' inside a player or sociaty name also splits the text here, which moves the later
        // coordinates one piece forward.
        string[] pp = text.Split('@');

        switch (Source)
        {
            case MailSourceType.Fight:
                // This switch reads the battle type from the report, not m_battleType. Types
                // missing from both lists add no point, so their '@' markers simply disappear.
                switch (_battleData.BattleType)
                {
                    case GameBattleType.AttackWildMonster:
                    case GameBattleType.AttackResourceMonster:
                    case GameBattleType.AttackPlayer:
                    case GameBattleType.AttackResourcePlayer:
                    case GameBattleType.AttackCityMonster:
                    case GameBattleType.AttackCityPlayer:
                    case GameBattleType.CityPlayerDefense:
                    case GameBattleType.NpcAttackCityPlayer:
                    case GameBattleType.AttackPlayerAlly:
                    case GameBattleType.CityPlayerPointDefense:
                    case GameBattleType.AttackStationPlayer:
                    case GameBattleType.AttackStationValue:
                    case GameBattleType.AttackBuildingPlayer:
                    case GameBattleType.BuildingPlayerDefence:
                    case GameBattleType.AttackBuildingValue:
                    case GameBattleType.AttackNanman:
                    case GameBattleType.Tower:
                    case GameBattleType.AttackPublicResource:
                    case GameBattleType.DefencePublicResource:
                    case GameBattleType.AttackCrossServerResource:
                    case GameBattleType.DefenceCrossServerResource:
                    case GameBattleType.AttackPublicResourceMonster:
                    case GameBattleType.AttackScoutFriend:
                    case GameBattleType.AttackMapEventValue:
                    case GameBattleType.AttackMapEventNpc:
                    case GameBattleType.MapEventAttackPlayer:
                        listPt.Add(_battleData.PointInt); break;
                    // For these defensive types, the attacker's base-info point fills the first
                    // slot and the battle point the second.
                    case GameBattleType.PlayerDefense:
                    case GameBattleType.ResourcePlayerDefense:
                    case GameBattleType.AllyDefense:
                    case GameBattleType.StationPlayerDefence:
                    case GameBattleType.StationAllyDefence:
                    case GameBattleType.StationBuildingDefence:
                    case GameBattleType.DefensScout:
                    case GameBattleType.DefensScoutFriend:
                        listPt.Add(_battleData.AttackerBaseInfo.Point);
                        listPt.Add(_battleData.PointInt);
                        break;
                }
                break;
            case MailSourceType.Collection:
            case MailSourceType.Investigation:
            case MailSourceType.LookFor:
            case MailSourceType.AttackWall:
                listPt.Add(_battleData.PointInt);
                break;
            case MailSourceType.NullBattleReport:
                // Null type 29 carries two points, NullPoint then NullAttackPoint, and every other
                // null type gets NullPoint alone.
                if (m_nullType == 29)
                {
                    listPt.Add(NullPoint);
                    listPt.Add(NullAttackPoint);
                }
                else
                {
                    listPt.Add(NullPoint);
                }
                break;
        }
        string finaltext = String.Empty;
        for (int i = 0; i < pp.Length; i++)
        {
            
            finaltext+=pp[i];
            // Each piece is followed by the point with the same index when one exists. Points
            // beyond the number of pieces are dropped, and pieces past the last point get no
            // coordinate.
            if (i < listPt.Count)
            {
                // The int cast truncates toward zero, so 12.7 becomes 12 and -3.5 becomes -3,
                // before ToCoordText formats the "(x,y)" text.
                string pointText = "(" + (int)listPt[i].x + "," + (int)listPt[i].y + ")";
                pointText=GameUtils.ToCoordText(pointText);
                finaltext+=pointText;
            }
        }
        return finaltext;
    }

    /// <summary>
    /// 解析战报内容
    /// </summary>
    public string GetContentFormat()
    {
        //处理战报文字串
        string contentFormat = "";
        // Builds the body line. Only an array Content is decoded, and a string Content is returned
        // through ToString even for battle sources. The battle branches reuse fields set by
        // ParseTheme, and sources other than those listed format a MailSourceConfig template from
        // the Content elements.
        if (Content is ErlArray)
        {
            // themeArray is needed only to re-read the null type below.
            ErlArray themeArray = Theme as ErlArray;
            ErlArray contentArray = Content as ErlArray;
            if (Source == MailSourceType.Sociaty || Source == MailSourceType.AttackCity)
            {
                // For these two sources the body is simply Content element 1.
                contentFormat = contentArray.Value[1].getValueString();
            }
            else if (Source == MailSourceType.Fight)
            {
                if (m_battleType == GameBattleType.BATTLE_TYPE_NONE)
                {
                    // Sets the result to -1 again and leaves the body empty.
                    m_result = -1;
                }
                else if (m_battleType == GameBattleType.AttackWildMonster)
                {
                    contentFormat = Lang.get("MailData_86") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name;
                }
                else if (m_battleType == GameBattleType.AttackNanman)
                {
                    contentFormat = Lang.get("MailData_86") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name;
                }
                else if (m_battleType == GameBattleType.AttackResourceMonster)
                {
                    contentFormat = Lang.get("MailData_86") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name;
                }
                else if (m_battleType == GameBattleType.AttackPlayer)
                {
                    // SociatyName returns either a colored "(name)" or the raw null or empty
                    // value, so the body shows the name alone when the defender has no sociaty.
                    contentFormat = Lang.get("MailData_87") + " " + m_defenserInfo.Name + m_defenserInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.PlayerDefense)
                {
                    contentFormat = Lang.get("MailData_88") + " " + m_attackerInfo.Name + m_attackerInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.AttackResourcePlayer)
                {
                    contentFormat = Lang.get("MailData_87") + " " + m_defenserInfo.Name + m_defenserInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.ResourcePlayerDefense)
                {
                    contentFormat = Lang.get("MailData_88") + " " + m_attackerInfo.Name + m_attackerInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.AllyDefense)
                {
                    contentFormat = Lang.get("MailData_89") + " " + m_attackerInfo.Name + m_attackerInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.AttackCityMonster || m_battleType == GameBattleType.AttackCityPlayer)
                {
                    contentFormat = Lang.get("MailData_90") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y);
                }
                else if (m_battleType == GameBattleType.CityPlayerDefense || m_battleType == GameBattleType.NpcAttackCityPlayer)
                {
                    // Unlike the attack wording above, these defense bodies leave out the town
                    // level.
                    contentFormat = Lang.get("MailData_91") + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y);
                }
                else if (m_battleType == GameBattleType.AttackPlayerAlly)
                {
                    contentFormat = Lang.get("MailData_87") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.CityPlayerPointDefense)
                {
                    contentFormat = Lang.get("MailData_91") + " " + m_defenserInfo.CityType + " " + m_defenserInfo.CityName + MapUtils.GetTownDiamondPosName(m_defenserInfo.Sid, (int)m_defenserInfo.Point.x, (int)m_defenserInfo.Point.y);
                }
                else if (m_battleType == GameBattleType.AttackStationPlayer)
                {
                    contentFormat = Lang.get("MailData_87") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName + Lang.get("MailData_120");
                }
                else if (m_battleType == GameBattleType.StationPlayerDefence)
                {
                    contentFormat = Lang.get("MailData_88") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName + Lang.get("MailData_120");
                }
                else if (m_battleType == GameBattleType.AttackStationAlly)
                {
                    contentFormat = Lang.get("MailData_87") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName + Lang.get("MailData_120");
                }
                else if (m_battleType == GameBattleType.StationAllyDefence)
                {
                    contentFormat = Lang.get("MailData_88") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName + Lang.get("MailData_120");
                }
                else if (m_battleType == GameBattleType.AttackStationValue)
                {
                    contentFormat = Lang.get("MailData_87") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName + Lang.get("MailData_120");
                }
                else if (m_battleType == GameBattleType.StationBuildingDefence)
                {
                    contentFormat = Lang.get("MailData_88") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName + Lang.get("MailData_120");
                }
                else if (m_battleType == GameBattleType.AttackBuildingPlayer)
                {
                    // The building name and the defender's sociaty follow the " VS  " separator,
                    // which has two spaces after VS.
                    contentFormat = Lang.get("MailData_110") + " VS  " + m_defenserInfo.BuildingName + m_defenserInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.BuildingPlayerDefence)
                {
                    contentFormat = Lang.get("MailData_112") + " VS  " + m_attackerInfo.Name + m_attackerInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.AttackBuildingValue)
                {
                    contentFormat = Lang.get("MailData_110") + " VS  " + m_defenserInfo.BuildingName + m_defenserInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.Tower)
                {
                    // Tower bodies name the attacker's sociaty and country, and both getters wrap
                    // their text in color.
                    contentFormat = Lang.get("MailData_88") + " " + m_attackerInfo.SociatyName + m_attackerInfo.CountyName + Lang.get("MailData_143");
                }
                else if (m_battleType == GameBattleType.AttackPublicResource)
                {
                    contentFormat = Lang.get("MailData_87") + " " + m_defenserInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.AttackPublicResourceMonster)
                {
                    contentFormat = Lang.get("MailData_87") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName;
                }
                else if (m_battleType == GameBattleType.DefencePublicResource)
                {
                    contentFormat = Lang.get("MailData_88") + " " + m_attackerInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.AttackCrossServerResource)
                {
                    contentFormat = Lang.get("MailData_87") + " " + m_defenserInfo.SociatyName;
                }
                else if (m_battleType == GameBattleType.AttackMapEventNpc || m_battleType == GameBattleType.AttackMapEventValue) {
                    contentFormat = Lang.get("MailData_110") + Lang.get("MailData_121") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.BuildingLv + " " + m_defenserInfo.BuildingName;
                }else if (m_battleType == GameBattleType.MapEventAttackPlayer) {
                    contentFormat = Lang.get("MailData_88") + Lang.get("MailData_184");
                }else if (m_battleType == GameBattleType.AttackScoutFriend) {
                    contentFormat = Lang.get("MailData_110") + Lang.get("MailData_173") + m_defenserInfo.SociatyName;
                }else if (m_battleType == GameBattleType.DefensScout) {
                    contentFormat = Lang.get("MailData_88") + m_attackerInfo.Name + m_attackerInfo.SociatyName;
                }else if (m_battleType == GameBattleType.DefensScoutFriend) {
                    contentFormat = Lang.get("MailData_104") + m_attackerInfo.Name + m_attackerInfo.SociatyName;
                }else if (m_battleType == GameBattleType.DefenceCrossServerResource) {
                    contentFormat = Lang.get("MailData_88") + m_attackerInfo.Name;
                }
            }
            else if (Source == MailSourceType.Collection)
            {
                contentFormat = Lang.get("MailData_92") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.ResourceLevel + " " + m_defenserInfo.ResourceName + Lang.get("Formation_State_2");
            }
            else if (Source == MailSourceType.Investigation)
            {
                if (m_battleType == GameBattleType.Investigation)
                {
                    contentFormat = Lang.get("MailData_93") + m_defenserInfo.Name + m_defenserInfo.SociatyName + Lang.get("MailData_22");
                }
                else if (m_battleType == GameBattleType.InvestigatieResourceInfo)
                {
                    contentFormat = Lang.get("MailData_93") + m_defenserInfo.Name + m_defenserInfo.SociatyName + Lang.get("MailData_56");
                }
            }
            else if (Source == MailSourceType.LookFor)
            {
                contentFormat = Lang.get("MailData_94") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + m_defenserInfo.CityName + Lang.get("MailData_95");
            }
            else if (Source == MailSourceType.AttackWall)
            {
                contentFormat = Lang.get("MailData_90") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + m_defenserInfo.CityName;
            }
            else if (Source == MailSourceType.NullBattleReport)
            {
                // The null type is re-read the same way as in GetDetailThemeFormat.
                m_nullType = GameUtils.Str2Int(themeArray.Value[2].getValueString());
                if (1 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_96") + " " + m_defenserInfo.Name + m_defenserInfo.SociatyName;
                }
                else if (2 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_97") + " " + m_cityOwnerInfo.Name + Lang.get("MailData_67");
                }
                else if (3 == m_nullType || 26 == m_nullType)
                {
                    // Type 26 shares the body of type 3 here, while GetDetailThemeFormat gives it
                    // a title of its own.
                    contentFormat = Lang.get("MailData_98") + " " + m_defenserInfo.Name + Lang.get("MailData_99");
                }
                else if (4 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_96") + " " + m_defenserInfo.Name + m_defenserInfo.SociatyName;
                }
                else if (5 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_100") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.Level + " " + m_defenserInfo.Name;
                }
                else if (6 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_101") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.Name;
                }
                else if (7 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_102") + " " + Lang.get("BuildingUpgrade_LV1") + m_cityOwnerInfo.CityLevel + " " + m_cityOwnerInfo.CityType + " " + m_cityOwnerInfo.CityName + MapUtils.GetTownDiamondPosName(m_cityOwnerInfo.Sid, (int)NullPoint.x, (int)NullPoint.y) + Lang.get("MailData_73");
                }
                else if (8 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_101") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + m_defenserInfo.CityType + " " + m_defenserInfo.Name;
                }
                else if (9 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_101") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.Name;
                }
                else if (10 == m_nullType || 11 == m_nullType || 12 == m_nullType || 15 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_103") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.Name + Lang.get("Formation_State_2");
                }
                else if (13 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_104") + " " + m_cityOwnerInfo.Name + Lang.get("MailData_105");
                }
                else if (14 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_104") + " " + m_cityOwnerInfo.Name + Lang.get("MailData_82");
                }
                else if (16 == m_nullType)
                {
                    // CityType is null for granary towns, so type 16 falls back to the town name
                    // in that slot.
                    var townName = m_defenserInfo.CityType == null ? m_defenserInfo.CityName : m_defenserInfo.CityType;
                    contentFormat = Lang.get("MailData_101") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + townName + " " + m_defenserInfo.Name;
                }
                else if (17 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_106") + " " + Lang.get("BuildingUpgrade_LV1") + m_defenserInfo.CityLevel + " " + m_defenserInfo.CityType + " " + m_defenserInfo.Name;
                }
                else if (18 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_101") + " " + m_cityOwnerInfo.Name + m_cityOwnerInfo.SociatyName + Lang.get("MailData_120");
                }
                else if (19 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_97") + " " + m_cityOwnerInfo.Name + Lang.get("MailData_129");
                }
                else if (20 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_131");
                }
                else if (21 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_98") + " " + m_defenserInfo.BuildingName + Lang.get("MailData_150");
                }
                else if (22 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_133");
                }
                else if (23 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_134");
                }
                else if (24 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_151") + Lang.get("MailData_152") + m_defenserInfo.BuildingName + Lang.get("MailData_153");
                }
                else if (25 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_104") + Lang.get("MailData_155") + m_defenserInfo.Name + Lang.get("MailData_156");
                }
                else if (27 == m_nullType)
                {
                    contentFormat = Lang.get("MailData_179");
                }
                else if (28 == m_nullType) {
                    contentFormat = Lang.get("MailData_87") + " " + Lang.get("MailData_173") + m_defenserInfo.SociatyName;
                }
                else if (29 == m_nullType) {
                    contentFormat = Lang.get("MailData_88") + " " + Lang.get("MailData_183");
                }
                else if (30 == m_nullType) {
                    contentFormat = Lang.get("MailData_98") + " " + m_defenserInfo.BuildingName + Lang.get("MailData_150");
                }
            }
            else if (Source == MailSourceType.GM)
            {
                contentFormat = contentArray.Value[1].getValueString();
            }
            else
            {
                // Content element 0 is the MailSourceConfig id, and the remaining elements are the
                // template arguments, as in GetThemeFormat.
                long mailSourceId = GameUtils.Str2Long(contentArray.Value[0].getValueString());
                MailSourceConfig mailSourceCfg = ConfigManager.Instance.GetConfigFromDic<MailSourceConfig>(mailSourceId);

                if ((object)mailSourceCfg != null)
                {
                    int argCount = contentArray.Value.Length - 1;
                    object[] args = new object[argCount];
                    for (int i = 0; i < argCount; i++)
                    {
                        args[i] = contentArray.Value[i + 1].getValueString();
                    }
                    contentFormat = string.Format(mailSourceCfg.Content, args);
                }
                else
                {
                    YoukiaCore.Log.Error("Can not find the MailSourceConfig with id " + mailSourceId);
                }
            }
        }
        else
        {
            contentFormat = Content.ToString();
        }
        return contentFormat;
    }

    /// <summary>
    /// Builds the shareable summary of a mail. Only Fight, LookFor and AttackWall sources with
    /// array content yield text. Other array-content sources, BATTLE_TYPE_NONE and battle types
    /// without a branch return an empty string, and non-array content is returned through ToString.
    /// The win or loss wording comes from Result.
    /// </summary>
    public static String GetShareFormat(MailData mailData)
    {
        String shareFormat = "";
        if (mailData.Content is ErlArray)
        {
            ErlArray themeArray = mailData.Theme as ErlArray;
            ErlArray contentArray = mailData.Content as ErlArray;

            MailSourceType source = mailData.Source;
            GameBattleType battleType = mailData.m_battleType;
            CombatantShortInfo attackInfo = mailData.m_attackerInfo;
            CombatantShortInfo defenseInfo = mailData.m_defenserInfo;
            CombatantShortInfo unionInfo = mailData.m_cityOwnerInfo;
            // A Result of 0 selects MailData_107 and any other value MailData_108, each followed
            // by a space.
            String pvpWinFormat = mailData.Result.Equals(0) ? Lang.get("MailData_107") + " " : Lang.get("MailData_108") + " ";
            if (source == MailSourceType.Fight)
            {
                if (battleType != GameBattleType.BATTLE_TYPE_NONE)
                {
                    if (battleType == GameBattleType.AttackWildMonster)
                    {
                        // The share reads as MailData_109, the attacker's name, the win or loss
                        // wording, then the monster's level and name. Unlike the detail text, it
                        // never contains coordinates.
                        shareFormat = Lang.get("MailData_109") + attackInfo.Name + pvpWinFormat + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.Level + " " + defenseInfo.Name;
                    }
                    else if (battleType == GameBattleType.AttackResourceMonster)
                    {
                        shareFormat = Lang.get("MailData_109") + attackInfo.Name + pvpWinFormat + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.Level + " " + defenseInfo.Name;
                    }
                    else if (battleType == GameBattleType.AttackPlayer)
                    {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_111");
                    }
                    else if (battleType == GameBattleType.PlayerDefense)
                    {
                        shareFormat = Lang.get("MailData_112") + defenseInfo.Name + pvpWinFormat + attackInfo.Name;
                    }
                    else if (battleType == GameBattleType.AttackResourcePlayer)
                    {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.ResourceLevel + " " + defenseInfo.ResourceName + ")";
                    }
                    else if (battleType == GameBattleType.ResourcePlayerDefense)
                    {
                        shareFormat = Lang.get("MailData_112") + defenseInfo.Name + pvpWinFormat + attackInfo.Name + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.ResourceLevel + " " + defenseInfo.ResourceName + ")";
                    }
                    else if (battleType == GameBattleType.AllyDefense)
                    {
                        shareFormat = Lang.get("MailData_104") + defenseInfo.Name + Lang.get("MailData_114") + pvpWinFormat + attackInfo.Name;
                    }
                    else if (battleType == GameBattleType.AttackCityMonster)
                    {
                        shareFormat = Lang.get("MailData_115") + attackInfo.Name + pvpWinFormat + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.CityLevel + " " + defenseInfo.CityType + " " + defenseInfo.CityName + Lang.get("MapNet_1");
                    }
                    else if (battleType == GameBattleType.AttackCityPlayer)
                    {
                        shareFormat = Lang.get("MailData_115") + attackInfo.Name + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.CityLevel + " " + defenseInfo.CityType + " " + defenseInfo.CityName + ")";
                    }
                    else if (battleType == GameBattleType.CityPlayerDefense || battleType == GameBattleType.NpcAttackCityPlayer)
                    {
                        shareFormat = Lang.get("MailData_116") + defenseInfo.Name + pvpWinFormat + attackInfo.Name + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.CityLevel + " " + defenseInfo.CityType + " " + defenseInfo.CityName + ")";
                    }
                    else if (battleType == GameBattleType.AttackPlayerAlly)
                    {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + unionInfo.Name + Lang.get("MailData_114");
                    }
                    else if (battleType == GameBattleType.CityPlayerPointDefense)
                    {
                        shareFormat = Lang.get("MailData_116") + defenseInfo.Name + pvpWinFormat + attackInfo.Name + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.CityLevel + " " + defenseInfo.CityType + " " + defenseInfo.CityName + ")";
                    }
                    else if (battleType == GameBattleType.AttackStationPlayer || battleType == GameBattleType.AttackStationAlly)
                    {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + defenseInfo.Name;
                    }
                    else if (battleType == GameBattleType.StationPlayerDefence || battleType == GameBattleType.StationAllyDefence)
                    {
                        shareFormat = Lang.get("MailData_104") + defenseInfo.Name + pvpWinFormat + attackInfo.Name;
                    }
                    else if (battleType == GameBattleType.AttackStationValue || battleType == GameBattleType.StationBuildingDefence)
                    {

                    }
                    else if (battleType == GameBattleType.AttackBuildingPlayer)
                    {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.BuildingLv + " " + defenseInfo.BuildingName + ")";
                    }
                    else if (battleType == GameBattleType.BuildingPlayerDefence)
                    {
                        shareFormat = Lang.get("MailData_112") + attackInfo.Name + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_113") + attackInfo.Name + defenseInfo.BuildingName + ")";
                    }
                    else if (battleType == GameBattleType.AttackBuildingValue)
                    {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + defenseInfo.SociatyName + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.BuildingLv + " " + defenseInfo.BuildingName + ")";
                    }
                    else if (battleType == GameBattleType.Tower)
                    {
                        // Tower shares use MailData_108 directly, which agrees with the result of
                        // 1 that ParseTheme forces for this type.
                        shareFormat = Lang.get("MailData_144") + attackInfo.Name + Lang.get("MailData_108") + attackInfo.SociatyName + attackInfo.CountyName + Lang.get("MailData_145");
                    }
                    else if (battleType == GameBattleType.AttackPublicResource || battleType == GameBattleType.AttackPublicResourceMonster)
                    {
                        shareFormat = Lang.get("MailData_110") + Lang.get("MailData_121") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.ResourceLevel + " " + defenseInfo.ResourceName;
                    }
                    else if (battleType == GameBattleType.AttackCrossServerResource)
                    {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + defenseInfo.SociatyName + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.ResourceLevel + " " + defenseInfo.ResourceName + ")";
                    }
                    else if (battleType == GameBattleType.DefencePublicResource)
                    {
                        shareFormat = Lang.get("MailData_112") + Lang.get("MailData_121") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.ResourceLevel + defenseInfo.ResourceName;
                    }
                    else if (battleType == GameBattleType.DefenceCrossServerResource)
                    {
                        shareFormat = Lang.get("MailData_112") + defenseInfo.SociatyName + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.ResourceLevel + " " + defenseInfo.ResourceName + ")";
                    }
                    else if (battleType == GameBattleType.AttackMapEventNpc || battleType == GameBattleType.AttackMapEventValue) {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + Lang.get("BuildingUpgrade_LV1") + defenseInfo.BuildingLv + defenseInfo.BuildingName;
                    }else if (battleType == GameBattleType.MapEventAttackPlayer) {
                        shareFormat = Lang.get("MailData_144") + attackInfo.Name + pvpWinFormat + Lang.get("MailData_184") + Lang.get("MailData_113") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.CityLevel + " " + defenseInfo.CityName + ")";
                    }else if (battleType == GameBattleType.AttackScoutFriend) {
                        shareFormat = Lang.get("MailData_110") + attackInfo.Name + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_113") + defenseInfo.BuildingName + Lang.get("MailData_173") + ")";
                    }else if (battleType == GameBattleType.DefensScout) {
                        shareFormat = Lang.get("MailData_144") + attackInfo.Name + pvpWinFormat + defenseInfo.Name;
                    }else if (battleType == GameBattleType.DefensScoutFriend) {
                        shareFormat = Lang.get("MailData_104") + attackInfo.Name + pvpWinFormat + defenseInfo.Name + Lang.get("MailData_113") + defenseInfo.Name + Lang.get("MailData_177") + ")";
                    }
                }
            }
            else if (source == MailSourceType.LookFor)
            {
                shareFormat = Lang.get("MailData_94") + " " + Lang.get("BuildingUpgrade_LV1") + defenseInfo.CityLevel + " " + defenseInfo.CityType + " " + defenseInfo.Name + " " + Lang.get("MailData_95");
            }
            else if (source == MailSourceType.AttackWall)
            {
                shareFormat = Lang.get("MailData_115") + attackInfo.Name + pvpWinFormat + " " + Lang.get("BuildingUpgrade_LV1") + " " + defenseInfo.CityLevel + defenseInfo.CityType + " " + defenseInfo.CityName;
            }
        }
        else
        {
            shareFormat = mailData.Content.ToString();
        }
        return shareFormat;
    }

    //主界面红点检测
    public bool CheckIsUnreadOrUnattached()
    {
        //只有邮件未读和邮件有附件未领取才需要提示红点，邮件已读领取则不提示
        if (Readed==false
            || AttachmentState == 1){
            // With State 2 and AttachmentState 1 the mail still needs the dot, while State 1 with
            // AttachmentState 0 does not.
            return true;
        }
        return false;
    }


    #region ICloneable 成员

    /// <summary>
    /// MemberwiseClone copies value fields but shares references. The clone and the original point
    /// at the same three CombatantShortInfo records and the same Theme, Content and Attachment
    /// objects, so setting m_attackerInfo.Name on one shows on the other.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }

    #endregion

    #region CombatantShortInfo
    /// <summary>
    /// 邮件战报提取出来的实装类
    /// </summary>
    public class CombatantShortInfo
    {
        /// <summary>
        /// Town config id for town-based records. The CityType getter looks it up on every read and
        /// dereferences the result, so it needs a Sid that exists in MapAreaTownConfig.
        /// </summary>
        public long Sid = new long();
        public string Name;
        /// <summary>
        /// Stores the raw sociaty name, which the SociatyName getter returns decorated.
        /// </summary>
        private string m_sociatyName;
        public int Level = new int();
        public string CityName;
        public int CityLevel = new int();
        public string ResourceName;
        public int ResourceLevel = new int();
        public Vector2 Point;
        /// <summary>
        /// Integer flourish that only investigations set, unlike the string flourish fields on
        /// MailData.
        /// </summary>
        public int CurrentFlourish = new int();
        //资源建筑
        public long BuildingSid = new long();
        public int BuildingLv = new int();
        /// <summary>
        /// Value a building lost in a battle. A value above 0 selects the wordings that state the
        /// loss.
        /// </summary>
        public int LostBuildingValue = new int();//收益
        //君主府
        public int BuildingValue = new int();
        public int MaxBuildingValue = new int();
        /// <summary>
        /// Cast to PlayerCountry by CountyName to pick the name and its color.
        /// </summary>
        public int m_countryCode = new int();

        /// <summary>
        /// Compared with 1 in the Tower detail text to choose between two wordings.
        /// </summary>
        public int AttackedByTowerCount = new int();
        public int AttackedTimesByTower = new int();

        public int AttackMapEventBuildValue = new int();
        public long TowerSid = new long();


        /// <summary>
        /// 获得城池类型字符串
        /// </summary>
        public String CityType
        {
            get
            {
                // The config is looked up on each read. Granary towns return null, which string
                // concatenation prints as nothing. Other towns get MailData_26 when IsCapital is
                // set and MailData_25 otherwise.
                MapAreaTownConfig townCfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(Sid);
                if (townCfg.IsGranary)
                {
                    return null;
                }
                else
                {
                    return (townCfg.IsCapital ? Lang.get("MailData_26") : Lang.get("MailData_25"));
                }
            }
        }
        /// <summary>
        /// 获得建筑名
        /// </summary>
        public String BuildingName
        {
            get
            {
                string strBulidingName = "";
                // A zero sid returns an empty string without a config lookup, so records that
                // never received a building sid print nothing.
                if (BuildingSid != 0)
                {
                    MapBuildingConfig buildingCfg = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(BuildingSid);
                    strBulidingName = buildingCfg.name;
                }
                return strBulidingName;
            }
        }
        /// <summary>
        /// 获得军团字符串
        /// </summary>
        public string SociatyName
        {
            set
            {
                m_sociatyName = value;
            }
            get
            {
                // Null or empty names come back unchanged, null included. Otherwise a name such as
                // Wolves becomes "(Wolves)", which is passed to ColorTools.HandlerTextAddColor
                // with the color RGB 0.506, 0.796, 1.
                if (string.IsNullOrEmpty(m_sociatyName))
                {
                    return m_sociatyName;
                }
                return ColorTools.HandlerTextAddColor(new Color(0.5058824f, 0.79607844f, 1f), "(" + m_sociatyName + ")");
            }
        }
        /// <summary>
        /// 获得国家名称
        /// </summary>
        public string CountyName
        {
            get
            {
                // A zero code, which is the field's default, is still cast and looked up.
                PlayerCountry currCountryCode = (PlayerCountry)m_countryCode;
                return ColorTools.HandlerTextAddColor(GameUtils.GetCountryNameColor(currCountryCode), "(" + GameUtils.GetCountryName(currCountryCode) + ")");
            }
        }

        public void Init(ErlArray _erl)
        {
            // Tuples need more than two entries, read as name, sociaty and level in that order,
            // and any further entries are ignored. An empty or two-entry tuple leaves the record
            // unchanged, and a null argument, such as the result of a failed as-cast, throws.
            if (_erl.Value.Length > 2)
            {
                int intdex = 0;
                Name = _erl.Value[intdex++].getValueString();
                // The value goes through the property setter, so the getter adds the parentheses
                // and color later.
                SociatyName = _erl.Value[intdex++].getValueString();
                Level = GameUtils.Str2Int(_erl.Value[intdex++].getValueString());
            }
        }

        /// <summary>
        /// 坐标转为 "x,y" 字符串
        /// </summary>
        public string GetPointToString()
        {
            // Both coordinates are truncated, so a point of 12.9, 34.2 gives "12,34".
            return (int)Point.x + "," + (int)Point.y;
        }

    }
    #endregion
}

/// <summary>
/// The explicit values make the numbers independent of declaration order. MailData starts at
/// MailSystem, and ParseData assigns only MailSystem, Normal and BattleReport.
/// </summary>
public enum MailType
{
    MailSystem = 3,//系统
    Normal = 1,
    BattleReport = 2,
    None = 10,
}
