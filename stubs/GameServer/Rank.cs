// Stand-in for the game's server: the rankings of the roles (feats, fight power, soldiers) and of the guilds (level, members, power).
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameWorld
{
    /// <summary>
    /// 排行：[[自己(的军团)的名次, 昨日名次, 自己的值], [行, ...]]，名次 start_rank 到 end_rank（从 1 起），值从高到低，同值先建的在前。
    /// type 是排行窗口三个页签之和（GameUtils.RankTypeSConvertToServerType：个人 0/军团 2 + 全国 0/魏 1/蜀 2/吴 3 + 依据 0/1/2），
    /// 数值重叠，这里每个数取一种读法，行的形状按客户端的解析（RankModel.IsSociatyType：2、3、4 为军团行，其余为个人行）：
    /// 0 武功、1 最高战力、5 吴国角色的总兵力；2 军团等级、3 军团势力（军团没有城池，按人数）、4 军团总战力（成员战力之和）；
    /// 6 吴国军团的势力、7 吴国军团的总战力，按个人行列出各军团的团长；限时招募活动的 sid 为它的积分排行(RecruitRanking)，
    /// 别的活动的 sid 为该活动的排行（Activity.cs）
    /// </summary>
    [Request("/game/rank/get_rank")]
    ErlType GetRank(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int type = Int(req, "type");
        if (RecruitLotteryConfig(type.ToString()) != null)
        {
            return RecruitRanking(a, req);
        }
        Dictionary<string, string> active = ServerActives().Find(row => row["id"] == type.ToString());
        if (active != null)
        {
            return ActiveRanking(a, active, req);
        }
        if (type < 0 || type > 7)
        {
            throw new RefusedException("input_error");
        }
        int country = type < 5 ? 0 : 3;
        if (type == 0 || type == 1 || type == 5)
        {
            Func<Account, int> value = type == 0 ? r => r.Feats : type == 1 ? Power : r => r.Soldiers + SoldiersInGarrays(r);
            List<Account> roles = accounts.Values.Where(r => r.HasRole && (country == 0 || r.Country == country)).OrderBy(r => r.Uid).ToList();
            return Ranking(roles, value, a, req, r => RoleRow(r, value(r)));
        }
        Func<Guild, int> guildValue = type == 2 ? g => g.Level : type == 3 || type == 6 ? g => g.Members.Count : g => g.Members.Sum(Power);
        List<Guild> ranked = guilds.FindAll(g => country == 0 || g.President.Country == country);
        return Ranking(ranked, guildValue, a.Guild, req, type > 4 ? g => RoleRow(g.President, guildValue(g)) : GuildRankRow);
    }

    /// <summary>
    /// 军团行：[uid, 名, 国家, 军旗, 人数, 等级, 城池数, 团长名, 总战力]
    /// </summary>
    static ErlType GuildRankRow(Guild g)
    {
        return Array(Str(g.Uid), Str(g.Name), new ErlInt(g.President.Country), new ErlInt(g.Banner), new ErlInt(g.Members.Count), new ErlInt(g.Level),
            new ErlInt(0), Str(g.President.Name), new ErlInt(g.Members.Sum(Power)));
    }

    /// <summary>
    /// The items ranked by their value (stable: equal values keep the items' order) as get_rank answers: the place and
    /// value of the asker's own (0 if not listed), the rows from start_rank to end_rank
    /// </summary>
    ErlType Ranking<T>(List<T> items, Func<T, int> value, T mine, ErlKVMessage req, Func<T, ErlType> row)
    {
        List<T> ranked = items.OrderByDescending(value).ToList();
        int start = Math.Max(Int(req, "start_rank"), 1), end = Math.Min(Int(req, "end_rank"), ranked.Count);
        List<T> shown = start <= end ? ranked.GetRange(start - 1, end - start + 1) : new List<T>();
        int place = mine == null ? 0 : ranked.IndexOf(mine) + 1;
        return Array(Array(new ErlInt(place), new ErlInt(0), new ErlInt(place == 0 ? 0 : value(mine))), Each(shown, row));
    }

    /// <summary>
    /// 个人行：[uid, 名字, 国家, 军团名, 值, 军团旗]
    /// </summary>
    static ErlType RoleRow(Account r, int value)
    {
        return Array(Str(r.Uid), Str(r.Name), new ErlInt(r.Country), Str(r.Guild == null ? "" : r.Guild.Name), new ErlInt(value), new ErlInt(r.Guild == null ? 0 : r.Guild.Banner));
    }

    /// <summary>
    /// 角色的战力：各编队上阵武将的战力之和（主页上显示的战力，客户端 FormationManager.GetAllFightingInFormation）
    /// </summary>
    static int Power(Account a)
    {
        int power = 0;
        foreach (int gid in a.Garrays.Keys)
        {
            power += FormationPower(a, gid);
        }
        return power;
    }

    /// <summary>
    /// A formation's power: its heroes' (as the map shows an army's)
    /// </summary>
    static int FormationPower(Account a, int gid)
    {
        int power = 0;
        Garray garray;
        foreach (long[] position in a.Garrays.TryGetValue(gid, out garray) ? garray.Positions : new long[0][])
        {
            power += position[0] == 0 ? 0 : Fighting(a, a.Cards.Find(c => c.Uid == position[0]));
        }
        return power;
    }

    /// <summary>
    /// 上阵武将的战力，同客户端 RoleData 的阵容战力：(统帅+武力+智力+主属性+攻击+防御+技能等级*100+带兵上限*0.1)^1.8*0.002
    /// </summary>
    static int Fighting(Account a, Card c)
    {
        HeroStats h = Stats(a, c);
        double fighting = h.Commander + h.Force + h.Intelligence + h.Main + h.Attack + h.Defence + (h.Star + 1) * 100 + h.MaxSoldiers * 0.1d;
        return (int)Math.Round((float)(Math.Pow(fighting, 1.8d) * 0.002f));
    }

    /// <summary>
    /// 武将的属性，同客户端 RoleData：武将表的初始值、随等级的成长与星级、阶级（及阶格）表、穿戴的装备与宝物（及其强化）的加成；
    /// 坐骑、缘分、科技、封地的加成这里不计，阵中不带兵器
    /// </summary>
    static HeroStats Stats(Account a, Card c)
    {
        Dictionary<string, string> role = Tables.Row("Game/Role/RoleConfig", c.Sid.ToString());
        int star = int.Parse(role["originalStar"]) + c.Star, stage = int.Parse(role["originalStage"]) + c.Stage, mainType = int.Parse(role["mainType"]);
        int lv = HeroLv(c);
        List<string> attributes = new List<string>();
        attributes.AddRange(Tables.Rows("Game/Role/RiseStarConfig").FindAll(r => r["star"] == star.ToString() && r["quality"] == role["quality"]).ConvertAll(r => r["Attribute"]));
        Dictionary<string, string> stageRow = Tables.Rows("Game/Role/RiseStageConfig").Find(r => r["stage"] == stage.ToString() && r["mainType"] == mainType.ToString());
        if (stageRow != null || stage == 0)
        {
            attributes.Add(stageRow == null ? "" : stageRow["Attribute"]);
            attributes.AddRange(c.StageCells.ConvertAll(cell => Tables.Row("Game/Role/RiseStageCellConfig", cell.ToString())["Attribute"]));
        }
        foreach (GearItem gear in a.Equipment.FindAll(e => e.Wearer == c.Uid).Concat(a.Treasures.FindAll(t => t.Wearer == c.Uid)))
        {
            attributes.Add(Tables.Row("Game/Equipment/EquipConfig", gear.Sid.ToString())["Attribute"]);
            // 装备只有强化表的第一项随强化等级增加，宝物的各项都随
            foreach (string strength in Tables.Row("Game/Equipment/EquipStrengthConfig", gear.Sid.ToString())["Attribute"].Split('|').Take(a.Equipment.Contains(gear) ? 1 : int.MaxValue))
            {
                attributes.Add(strength.Split('+')[0] + "+" + double.Parse(strength.Split('+')[1]) * gear.Level);
            }
        }
        Func<string, double> added = name =>
        {
            double sum = 0;
            foreach (string attribute in attributes)
            {
                foreach (string item in attribute.Split('|', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = item.Split('+');
                    sum += pair[0] == name && !pair[1].Contains("%") ? double.Parse(pair[1]) * 0.0001 : 0;
                }
            }
            return sum;
        };
        Func<string, string, double> grown = (name, growth) => int.Parse(role["original" + name]) * 0.0001 + (lv - 1) * int.Parse(role[growth]) * 0.0001;
        double force = grown("Force", "ForceGrowUpValue"), intelligence = grown("Intelligence", "IntelligenceGrowUpValue"), commander = grown("CommanderValue", "CommanderGrowUpValue");
        double attack = force + int.Parse(role["originalRoleAttack"]) * 0.0001 + added("Force") + int.Parse(role["originalRoleAttack"]) * 0.0001 + added("RoleAttack");
        double defence = force * 0.12f + int.Parse(role["originalRoleDefence"]) * 0.0001 + added("Force") * 0.12f + int.Parse(role["originalRoleDefence"]) * 0.0001 + added("RoleDefence");
        force += added("Force");
        intelligence += added("Intelligence");
        commander += added("CommanderValue");
        int soldiers = (int)Math.Round((float)(grown("MaxSoldierCount", "MaxSoldierCountGrowUpValue") + added("MaxSoldierCount")));
        double main = mainType == 1 ? intelligence : mainType == 2 ? force : mainType == 3 ? commander : 0;
        return new HeroStats { Lv = lv, Star = star, Stage = stage, Force = force, Intelligence = intelligence, Commander = commander, Attack = attack, Defence = defence, Main = main, MaxSoldiers = soldiers };
    }
}

/// <summary>
/// 武将的等级、星、阶与属性（GameWorld.Stats）
/// </summary>
public class HeroStats
{
    public int Lv, Star, Stage, MaxSoldiers;
    public double Force, Intelligence, Commander, Attack, Defence, Main;
}
