// Stand-in for the game's server: the rankings (the roles' feats and fight power rankings, all countries).
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameWorld
{
    /// <summary>
    /// 排行：[[自己的名次, 昨日名次, 自己的值], [[uid, 名字, 国家, 军团名, 值, 军团旗], ...]]，名次 start_rank 到 end_rank（从 1 起）；
    /// 武功榜（type 0）按武功、战力榜（type 1，个人·全国·最高战力）按战力从高到低，同值先建角色的在前
    /// </summary>
    [Request("/game/rank/get_rank")]
    ErlType GetRank(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int type = Int(req, "type");
        if (type != (int)RankPersonalReferType.Feats && type != (int)RankPersonalReferType.MaxFightCapacity)
        {
            throw new RefusedException("input_error");
        }
        Func<Account, int> value = type == (int)RankPersonalReferType.Feats ? r => r.Feats : Power;
        List<Account> roles = new List<Account>();
        foreach (Account other in accounts.Values)
        {
            if (other.HasRole)
            {
                roles.Add(other);
            }
        }
        roles.Sort((x, y) => value(x) != value(y) ? value(y).CompareTo(value(x)) : x.Uid.CompareTo(y.Uid));
        int start = Math.Max(Int(req, "start_rank"), 1), end = Math.Min(Int(req, "end_rank"), roles.Count);
        List<Account> shown = start <= end ? roles.GetRange(start - 1, end - start + 1) : new List<Account>();
        return Array(Array(new ErlInt(roles.IndexOf(a) + 1), new ErlInt(0), new ErlInt(value(a))),
            Each(shown, r => Array(Str(r.Uid), Str(r.Name), new ErlInt(r.Country), Str(r.Guild == null ? "" : r.Guild.Name), new ErlInt(value(r)), new ErlInt(r.Guild == null ? 0 : r.Guild.Banner))));
    }

    /// <summary>
    /// 角色的战力：各编队上阵武将的战力之和（主页上显示的战力，客户端 FormationManager.GetAllFightingInFormation）
    /// </summary>
    static int Power(Account a)
    {
        int power = 0;
        foreach (Garray garray in a.Garrays.Values)
        {
            foreach (long[] position in garray.Positions)
            {
                power += position[0] == 0 ? 0 : Fighting(a, a.Cards.Find(c => c.Uid == position[0]));
            }
        }
        return power;
    }

    /// <summary>
    /// 上阵武将的战力，同客户端 RoleData 的阵容战力：(统帅+武力+智力+主属性+攻击+防御+技能等级*100+带兵上限*0.1)^1.8*0.002；
    /// 属性为武将表的初始值、随等级的成长与星级、阶级（及阶格）表、穿戴的装备与宝物（及其强化）的加成；坐骑、缘分、科技、封地的加成这里不计，阵中不带兵器
    /// </summary>
    static int Fighting(Account a, Card c)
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
        double defence = force * 0.12f + int.Parse(role["originalRoleAttack"]) * 0.0001 + added("Force") * 0.12f + int.Parse(role["originalRoleDefence"]) * 0.0001 + added("RoleDefence");
        force += added("Force");
        intelligence += added("Intelligence");
        commander += added("CommanderValue");
        int soldiers = (int)Math.Round((float)(grown("MaxSoldierCount", "MaxSoldierCountGrowUpValue") + added("MaxSoldierCount")));
        double main = mainType == 1 ? intelligence : mainType == 2 ? force : mainType == 3 ? commander : 0;
        double fighting = commander + force + intelligence + main + attack + defence + (star + 1) * 100 + soldiers * 0.1d;
        return (int)Math.Round((float)(Math.Pow(fighting, 1.8d) * 0.002f));
    }
}
