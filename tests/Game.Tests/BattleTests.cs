using System.Collections.Generic;
using System.IO;
using BattleSystem;
using Xunit;
using YoukiaCore;

public class BattleTests
{
    static bool _loaded;

    /// <summary>The battle tables, imported as Main.setupBattleSystem imports them.</summary>
    internal static void LoadTables()
    {
        if (_loaded)
            return;
        _loaded = true;
        string dir = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(dir, "Lorbebex.sln")))
            dir = Path.GetDirectoryName(dir);
        dir = Path.Combine(dir, "Resources", "BattleSystem");
        string T(string name) => File.ReadAllText(Path.Combine(dir, name + ".txt"));
        ConfigManager.Instance.ImportStrInfo<BattleSkillConfig, CircleSkillConfig>(T("Skills/CircleSkillConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleEffectConfig, DamageEffectConfig>(T("Effects/DamageEffectConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleEffectConfig, RageEffectConfig>(T("Effects/RageEffectConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleEffectConfig, StiffEffectConfig>(T("Effects/StiffEffectConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleEffectConfig, HealEffectConfig>(T("Effects/HealEffectConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleEffectConfig, ShieldEffectConfig>(T("Effects/ShieldEffectConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleBehaviorConfig>(T("BattleBehaviorConfig"));
        ConfigManager.Instance.ImportStrInfo<BattlePointsConfig>(T("BattlePointsConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleConstConfig>(T("BattleConstConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleConfig>(T("BattleConfig"));
        ConfigManager.Instance.ImportStrInfo<BattleRoleConfig>(T("BattleRoleConfig"));
        BattleLang.InitLanguagePackage(T("BattleLanguagePackage"));
    }

    static ErlType I(long v) => new ErlInt((int)v);

    /// <summary>A fighter as the server sends it: {fighter, sid, uid, name, level, ..., skill, position, ..., hp, maxHp, troops, ...}.</summary>
    static ErlArray Fighter(int sid, int uid, int position, int skill, int hp, int strength)
    {
        ErlType[] v = new ErlType[42];
        for (int i = 0; i < v.Length; i++)
            v[i] = I(0);
        v[0] = new ErlAtom("fighter");
        v[1] = I(sid);
        v[2] = I(uid);
        v[3] = new ErlString("hero" + uid);
        v[4] = I(10);
        v[7] = I(skill);
        v[8] = I(position);
        v[11] = new ErlString((hp * 10000L).ToString());
        v[12] = new ErlString((hp * 10000L).ToString());
        v[13] = I(1000);
        v[16] = new ErlString((strength * 10000L).ToString());
        v[17] = new ErlString((50 * 10000L).ToString());
        v[18] = new ErlString((100 * 10000L).ToString());
        v[19] = new ErlString((100 * 10000L).ToString());
        v[20] = new ErlString((50 * 10000L).ToString());
        v[21] = I(10000);
        v[23] = I(1000);
        v[25] = I(10 * 10000);
        v[26] = I(10 * 10000);
        return new ErlArray(v);
    }

    static ErlArray Side(int camp, ErlArray[] fighters, ErlArray[] stratagems)
    {
        return new ErlArray(new ErlType[]
        {
            new ErlAtom("battlefield"), I(camp), new ErlList(fighters), new ErlList(stratagems), new ErlArray(new ErlType[0]),
            I(1000), I(0), new ErlString(camp == 0 ? "蜀" : "黄巾"), I(1), new ErlArray(new ErlType[0])
        });
    }

    /// <summary>The ErlArray of a level fight: two heroes against two waves of two.</summary>
    internal static BattleData Data(int seed, int enemyHp = 6000)
    {
        ErlArray stratagem = new ErlArray(new ErlType[] { I(3001), I(7), I(1) });
        ErlArray erl = new ErlArray(new ErlType[]
        {
            new ErlArray(new ErlType[] { new ErlAtom("seed"), I(seed) }),
            new ErlArray(new ErlType[] { new ErlAtom("auto"), I(0) }),
            new ErlArray(new ErlType[] { new ErlAtom("fight_role"), Side(0, new[] { Fighter(1001, 1, 0, 1021, 30000, 150), Fighter(1002, 2, 3, 0, 20000, 120) }, new[] { stratagem }) }),
            new ErlArray(new ErlType[] { new ErlAtom("fight_enemy"), new ErlList(new ErlType[]
            {
                Side(1, new[] { Fighter(2001, 0, 0, 0, enemyHp, 100), Fighter(2002, 0, 3, 0, enemyHp, 100) }, new[] { stratagem }),
                Side(1, new[] { Fighter(2001, 0, 0, 1021, enemyHp, 100), Fighter(2002, 0, 3, 0, enemyHp, 100) }, new ErlArray[0]),
            }) }),
            new ErlArray(new ErlType[] { new ErlAtom("fight_type"), I(0) }),
            new ErlArray(new ErlType[] { new ErlAtom("duplicate_sid"), I(1) }),
        });
        BattleData data = new BattleData();
        data.Init(erl);
        return data;
    }

    static ThreeKingdomsBattle Run(BattleData data, List<string> cmds, System.Action<ThreeKingdomsBattle> play)
    {
        BattleScene scene = new BattleScene();
        ThreeKingdomsBattle battle = (ThreeKingdomsBattle)BattleAPI.Create(scene, data);
        bool isEnd = false;
        scene.AddEvent(EBattleEvent.BattleEnd, args => isEnd = true);
        if (cmds != null)
            battle.GetExternalAction(cmds);
        if (play != null)
            play(battle);
        battle.Start();
        while (!isEnd && battle.Frame < 30 * 600)
            battle.Update();
        return battle;
    }

    static string Outcome(ThreeKingdomsBattle battle)
    {
        string s = battle.VictorCamp + "@" + battle.Frame;
        foreach (BattleRole role in battle.Attackers)
            s += " " + role.Data[ERoleProperty.Hp];
        foreach (List<BattleRole> wave in battle.Defensers)
            foreach (BattleRole role in wave)
                s += " " + role.Data[ERoleProperty.Hp];
        return s;
    }

    [Fact]
    public void ABattleFromBattleDataRunsToItsWinnerAndItsCommandsReplayIt()
    {
        LoadTables();
        ThreeKingdomsBattle battle = Run(Data(42), null, b =>
        {
            b.DoExternalAction(new CastSkillExternalAction(b.Attackers[0].UUID), 200);
            b.DoExternalAction(new CastThirtySixExternalAction(0), 400);
            b.DoExternalAction(new AutoFightExternalAction(true), 600);
        });
        Assert.True(battle.IsEnd);
        Assert.Equal(0, battle.VictorCamp);
        Assert.Equal(1, battle.BattleIndex);
        Assert.Equal(1, battle.ThirtySixStratagems.Infos[0].CastCount);

        ByteBuffer cmd = battle.GetCMD();
        List<string> cmds = new List<string>();
        for (int i = 0, n = cmd.readShort(); i < n; i++)
            cmds.Add(cmd.readString());
        Assert.Equal(3, cmds.Count);
        Assert.Equal(Outcome(battle), Outcome(Run(Data(42), cmds, null)));
    }

    [Fact]
    public void AStrongerEnemyWinsAndAnotherSeedGivesAnotherBattle()
    {
        LoadTables();
        ThreeKingdomsBattle lost = Run(Data(42, 100000), null, b => b.AutoFight = true);
        Assert.True(lost.IsEnd);
        Assert.Equal(1, lost.VictorCamp);
        Assert.Equal(0, lost.BattleIndex);
        Assert.NotEqual(Outcome(Run(Data(1), null, null)), Outcome(Run(Data(2), null, null)));
    }
}
