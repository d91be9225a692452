// Stand-in for the game's server: the tutorial step (drama), the story scenes seen, the battle reports and sharing of a role.
using System;
using System.Collections.Generic;
using BattleSystem;

public partial class Account
{
    /// <summary>
    /// The tutorial step the server keeps; the client sends only the steps from 10000 on (GuideView.OnGuideComplete), so a new role starts
    /// at the step after the role's creation (the nextId of GuideConfig's showCreateRole row), which the client reads with the role's data
    /// and runs on the map that it shows a new role with the teaching switch (RoleCreateController, MapModel.SetDummyMapParam)
    /// </summary>
    public long GuideStep = long.Parse(Tables.Rows("Game/GuideConfig").Find(r => r["action"] == "showCreateRole")["nextId"]);
    /// <summary>
    /// The tutorial's dummy monster (GuideView.AttackDummyMonstor) was beaten
    /// </summary>
    public bool DummyMonsterBeaten;
    /// <summary>
    /// The tutorial's award steps whose award was taken
    /// </summary>
    public HashSet<long> GuideAwards = new HashSet<long>();
    public List<long> StoriesSeen = new List<long>();
    public List<BattleReport> BattleReports = new List<BattleReport>();
}

/// <summary>
/// A battle report: the mail the report list shows and the fight's detail (the battle data that a replay plays)
/// </summary>
public class BattleReport
{
    public long Uid;
    public ErlArray Mail;
    public ErlArray Detail;
}

public partial class GameWorld
{
    /// <summary>
    /// The role's part "new_guide" of the extra information: [step]
    /// </summary>
    [UserSection("new_guide", "/game/role/get_extra_user")]
    static ErlType NewGuide(Account a)
    {
        return Array(new ErlString(a.GuideStep.ToString()));
    }

    [Request("/game/drama/get_newbie_guide")]
    ErlType GetGuideStep(Session s, ErlKVMessage req)
    {
        return NewGuide(Role(s));
    }

    [Request("/game/drama/set_newbie_guide")]
    ErlType SetGuideStep(Session s, ErlKVMessage req)
    {
        Account account = Role(s);
        long step;
        if (!long.TryParse(Text(req, "save"), out step))
        {
            throw new RefusedException("input_error");
        }
        account.GuideStep = step;
        return Array();
    }

    /// <summary>
    /// The tutorial's march on the dummy monster of the map before the city (GuideView.AttackDummyMonstor; the march and the fight are the
    /// client's show): ok once, while the role's step is still one of those map steps (below 10000, which the client never sends)
    /// </summary>
    [Request("/game/fight/dummy_monster")]
    ErlType DummyMonster(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        if (a.GuideStep >= 10000 || a.DummyMonsterBeaten)
        {
            throw new RefusedException("guide_over");
        }
        a.DummyMonsterBeaten = true;
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// The tutorial's battle level (LevelModel.GuidLevelSid)
    /// </summary>
    const long GuideLevel = 610000;

    /// <summary>
    /// The tutorial's battle (GuideView.ShowGuideBattle, PreloadBattle): the guide level's helpers (LevelConfig.helperSids) against its enemies
    /// (showEnemys), both from the battle tables at the level's monster level as a campaign level's enemies are, fight type TUTORIAL; its result
    /// comes back by /game/match_port/result as a level's (Level.cs) and changes nothing of the role. The battle that waits for its result is
    /// sent again (the step preloadBattle asks for it before showGuideBattle does)
    /// </summary>
    [Request("/game/drama/get_fight_info")]
    ErlType GuideFightInfo(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        if (a.Fight != null && a.Fight.Sid == GuideLevel)
        {
            return a.Fight.Data;
        }
        Dictionary<string, string> level = Level((int)GuideLevel);
        int lv = int.Parse(level["monsterLv"]);
        int seed;
        ErlArray data = FightData(Side(0, level["helperSids"], lv, a.Name), Side(1, level["showEnemys"], lv, level["name"]), 0, BattleSystem.EBattleType.TUTORIAL, out seed,
            Array(new ErlAtom("duplicate_sid"), new ErlInt((int)GuideLevel)));
        a.Fight = new PendingFight { Sid = GuideLevel, Seed = seed, Data = data };
        return data;
    }

    /// <summary>
    /// The award of the tutorial's step that the role has reached (GuideView.ShowGetAward), once: the AwardConfig row that the step's
    /// param names ([id+count]|...), given (format 2); refused where the step gives none or gave it already
    /// </summary>
    [Request("/game/drama/get_award")]
    ErlType GuideAward(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> step = Tables.Row("Game/GuideConfig", a.GuideStep.ToString());
        if (step == null || step["action"] != "showGetAward" || !a.GuideAwards.Add(a.GuideStep))
        {
            throw new RefusedException("no_award");
        }
        List<ErlType> awards = new List<ErlType>();
        foreach (string item in Tables.Row("Game/AwardConfig", step["param"])["awards"].Split('|'))
        {
            awards.Add(Award(a, long.Parse(item.Split('+')[0]), int.Parse(item.Split('+')[1])));
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// The story scenes seen: [sid, ...]
    /// </summary>
    [Request("/game/story/get_progress")]
    ErlType GetStoryProgress(Session s, ErlKVMessage req)
    {
        List<ErlType> sids = new List<ErlType>();
        foreach (long sid in Role(s).StoriesSeen)
        {
            sids.Add(new ErlString(sid.ToString()));
        }
        return new ErlArray(sids.ToArray());
    }

    /// <summary>
    /// Records the story scenes seen, "sid,sid,..."
    /// </summary>
    [Request("/game/story/set_progress")]
    ErlType SetStoryProgress(Session s, ErlKVMessage req)
    {
        Account account = Role(s);
        List<long> sids = new List<long>();
        foreach (string text in Text(req, "sids").Split(','))
        {
            long sid;
            if (!long.TryParse(text, out sid) || Tables.Row("Game/GameStory/GameStoryConfig", text) == null)
            {
                throw new RefusedException("input_error");
            }
            sids.Add(sid);
        }
        foreach (long sid in sids)
        {
            if (!account.StoriesSeen.Contains(sid))
            {
                account.StoriesSeen.Add(sid);
            }
        }
        return Array();
    }

    long lastReportUid;

    /// <summary>
    /// A fight's report for the role (from the module whose fight it was): the mail [uid, sender, source 10 (fight),
    /// theme, content, state, flag, start time, end time, attachment state] and the detail, with the push battle_report (source: MailSourceType, 12 a spy's report)
    /// </summary>
    public void AddBattleReport(Account a, string sender, ErlArray theme, ErlArray detail, int source = 10)
    {
        long now = Now();
        BattleReport report = new BattleReport { Uid = ++lastReportUid, Detail = detail };
        report.Mail = Array(new ErlString(report.Uid.ToString()), new ErlString(sender), new ErlInt(source), theme, Array(),
            new ErlInt(0), new ErlInt(0), new ErlInt((int)now), new ErlInt(0), new ErlInt(0));
        a.BattleReports.Add(report);
        PushTo(a, "battle_report", Array());
    }

    /// <summary>
    /// A campaign fight's report, recorded when its result is answered (Level.cs), its damage from the fight played again as its statistics
    /// play it: the client reads no report type of a level, so the level's army is filed as the fight against an army of a name and a level
    /// that the client reads (GameBattleType.AttackWildMonster: the MapMonsterConfig row of the level's sid, its name and monsterLv); result
    /// 0 won, 1 lost. Theme [type, result, [[name, guild, level]], sid];
    /// detail [type, battle data, [attacker, [], result, damage, point, time, [[], []], sid]], a side [uid, name, group, level, country, guild uid, guild, guild icon, point]
    /// </summary>
    void ReportFight(Account a, ErlArray data, long sid, int victorCamp, ThreeKingdomsBattle played)
    {
        ErlType type = new ErlInt((int)GameBattleType.AttackWildMonster), result = new ErlInt(victorCamp == 0 ? 0 : 1);
        ErlArray theme = Array(type, result, Array(Array(Str(a.Name), Str(""), new ErlInt(1))), Str(sid));
        AddBattleReport(a, a.Name, theme, Array(type, data, Array(ReportSide(a), Array(), result, FightDamage(played), Str(a.CastlePoint), Str(Now()), Array(Array(), Array()), Str(sid))));
    }

    /// <summary>
    /// A report's damage, wave by wave: [[attackers' [uid, dead, wounded]], [the wave's defenders' ...]], as the battle counts them for its
    /// statistics (GameUtils.GenerateBattleRecord: dead the soldiers of the maximum hp lost, wounded the rest of the soldiers of the hp lost);
    /// the attackers' whole fight in each wave
    /// </summary>
    static ErlArray FightDamage(ThreeKingdomsBattle battle)
    {
        Func<List<BattleRole>, ErlArray> side = roles => new ErlArray(roles.FindAll(battle.BattleRecord.ContainsKey).ConvertAll(role =>
        {
            ThreeKingdomsBattle.RoleBattleRecord start = battle.BattleRecord[role];
            int dead = (start.OriginMaxHp - (int)role.Data[ERoleProperty.MaxHp] / start.OriginTroopHp * start.OriginTroopHp) / start.OriginTroopHp;
            int lost = (start.OriginHp - (int)role.Data[ERoleProperty.Hp] / start.OriginTroopHp * start.OriginTroopHp) / start.OriginTroopHp;
            return (ErlType)Array(Str(role.Data.Uid), new ErlInt(dead), new ErlInt(lost - dead));
        }).ToArray());
        return new ErlArray(battle.Defensers.ConvertAll(wave => (ErlType)Array(side(battle.Attackers), side(wave))).ToArray());
    }

    /// <summary>
    /// The role's side of a report: [uid, name, group, level, country, guild uid, guild, guild icon, point]
    /// </summary>
    static ErlArray ReportSide(Account a)
    {
        return Array(Str(a.Uid), Str(a.Name), Str(0), Str(1), Str(a.Country), Str(0), Str(""), Str(0), Str(a.CastlePoint));
    }

    /// <summary>
    /// The reports newer than max: [[mail, detail], ...]
    /// </summary>
    [Request("/game/battle_report/get_reports")]
    ErlType GetBattleReports(Session s, ErlKVMessage req)
    {
        long max;
        if (!long.TryParse(Text(req, "max"), out max))
        {
            throw new RefusedException("input_error");
        }
        List<ErlType> reports = new List<ErlType>();
        foreach (BattleReport report in Role(s).BattleReports)
        {
            if (report.Uid > max)
            {
                reports.Add(Array(report.Mail, report.Detail));
            }
        }
        return new ErlArray(reports.ToArray());
    }

    /// <summary>
    /// One report of a role (shared in chat): [mail, detail]
    /// </summary>
    [Request("/game/battle_report/get_report")]
    ErlType GetBattleReport(Session s, ErlKVMessage req)
    {
        Role(s);
        string roleUid = Text(req, "role_uid"), uid = Text(req, "uid");
        foreach (Account account in accounts.Values)
        {
            if (account.HasRole && account.Uid.ToString() == roleUid)
            {
                BattleReport report = account.BattleReports.Find(r => r.Uid.ToString() == uid);
                if (report != null)
                {
                    return Array(report.Mail, report.Detail);
                }
            }
        }
        throw new RefusedException("no_report");
    }
}
