/*
 * Checks a battle simulation from hand-built server terms. Data assembles the tagged tuples that
 * BattleData.Init parses. Run creates the battle, plays it frame by frame until its BattleEnd
 * event, and Outcome turns the result into a string so that a replay can be compared with the
 * first run. Still gives a started battle whose AI is off, so a test decides every step: it adds
 * effects with Add, fires skills through their config's OnEvent, and advances time with Frames.
 * LoadTables has to run before any BattleData is built.
 */
using System.Collections.Generic;
using System.IO;
using BattleSystem;
using Xunit;
using YoukiaCore;

public class BattleTests
{
    /// <summary>
    /// Static, so the tables and language package are imported once per test process. It is set
    /// before the import, so an import that throws is not retried on a later call.
    /// </summary>
    static bool _loaded;

    /// <summary>The battle tables in Resources/Config/BattleSystem, imported as the server stand-in imports them (as Main.setupBattleSystem does), and the battle's texts.</summary>
    internal static void LoadTables()
    {
        if (_loaded)
            return;
        _loaded = true;
        GameWorld.ImportBattleTables();
        BattleLang.InitLanguagePackage(File.ReadAllText(Path.Combine(UnityEngine.Resources.Root, "Config", "BattleSystem", "BattleLanguagePackage.txt")));
    }

    /// <summary>
    /// The unchecked cast wraps values outside int range; every caller here passes small numbers.
    /// </summary>
    static ErlType I(long v) => new ErlInt((int)v);

    /// <summary>A fighter as the server sends it: {fighter, sid, uid, name, level, ..., skill, position, ..., hp, maxHp, troops, ...}.</summary>
    static ErlArray Fighter(int sid, int uid, int position, int arms, int skill, int hp, int strength)
    {
        // All 42 slots start as ErlInt 0, so any field not set below decodes as zero. The
        // assignments that follow overwrite chosen indices only.
        ErlType[] v = new ErlType[42];
        for (int i = 0; i < v.Length; i++)
            v[i] = I(0);
        v[0] = new ErlAtom("fighter");
        v[1] = I(sid);
        v[2] = I(uid);
        v[3] = new ErlString("hero" + uid);
        v[4] = I(10);
        v[6] = I(arms);
        v[7] = I(skill);
        v[8] = I(position);
        // Hp and maxHp are both hp * 10000, sent as a decimal string. For example, 30000 becomes
        // "300000000". Long arithmetic keeps larger hp such as 300000 from overflowing int.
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

    /// <summary>
    /// A battlefield tuple holding a camp, its fighters list and its stratagems list. The other
    /// slots are constants; only the name string depends on camp.
    /// </summary>
    static ErlArray Side(int camp, ErlArray[] fighters, ErlArray[] stratagems)
    {
        return new ErlArray(new ErlType[]
        {
            new ErlAtom("battlefield"), I(camp), new ErlList(fighters), new ErlList(stratagems), new ErlArray(new ErlType[0]),
            I(1000), I(0), new ErlString(camp == 0 ? "蜀" : "黄巾"), I(1), new ErlArray(new ErlType[0])
        });
    }

    /// <summary>The ErlArray of a level fight: two heroes against two waves of two.</summary>
    internal static BattleData Data(int seed, int enemyHp = 12000)
    {
        // One stratagem tuple, shared by the attacking side and the first enemy wave.
        ErlArray stratagem = new ErlArray(new ErlType[] { I(3001), I(7), I(1) });
        // A list of tagged tuples. The seed drives the battle's randomness, and fight_enemy is a
        // list of Sides, one per wave. enemyHp sets all four enemies' hp, against 30000 and 20000
        // for the two heroes.
        ErlArray erl = new ErlArray(new ErlType[]
        {
            new ErlArray(new ErlType[] { new ErlAtom("seed"), I(seed) }),
            new ErlArray(new ErlType[] { new ErlAtom("auto"), I(0) }),
            new ErlArray(new ErlType[] { new ErlAtom("fight_role"), Side(0, new[] { Fighter(1001, 1, 0, 3, 1021, 30000, 150), Fighter(1002, 2, 3, 4, 0, 20000, 120) }, new[] { stratagem }) }),
            new ErlArray(new ErlType[] { new ErlAtom("fight_enemy"), new ErlList(new ErlType[]
            {
                Side(1, new[] { Fighter(2001, 0, 0, 1, 0, enemyHp, 100), Fighter(2002, 0, 3, 4, 0, enemyHp, 100) }, new[] { stratagem }),
                Side(1, new[] { Fighter(2001, 0, 0, 1, 1021, enemyHp, 100), Fighter(2002, 0, 3, 4, 0, enemyHp, 100) }, new ErlArray[0]),
            }) }),
            new ErlArray(new ErlType[] { new ErlAtom("fight_type"), I(0) }),
            new ErlArray(new ErlType[] { new ErlAtom("duplicate_sid"), I(1) }),
        });
        // Each call builds a fresh BattleData, so separate runs share no state.
        BattleData data = new BattleData();
        data.Init(erl);
        return data;
    }

    /// <summary>
    /// Steps run in a fixed order: subscribe to BattleEnd, queue recorded commands, let play
    /// schedule actions, then Start. The loop stops at the end event or at 30 * 600 = 18000 frames,
    /// so a battle that never ends still returns, with IsEnd false.
    /// </summary>
    static ThreeKingdomsBattle Run(BattleData data, List<string> cmds, System.Action<ThreeKingdomsBattle> play)
    {
        BattleScene scene = new BattleScene();
        ThreeKingdomsBattle battle = (ThreeKingdomsBattle)BattleAPI.Create(scene, data);
        bool isEnd = false;
        // Subscribed before Start, so an end raised on any update is seen by the loop.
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

    /// <summary>
    /// Produces the victor, an @ and the frame, then the hp of each attacker and of each role in
    /// every wave, as in "0@1234 250000000 ...". Two runs compare equal only if all of these match.
    /// </summary>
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
        int duels = 0;
        // Three actions are scheduled for frames 200, 400 and 600 before Start. The battle records
        // them, and GetCMD returns them afterwards.
        ThreeKingdomsBattle battle = Run(Data(42), null, b =>
        {
            b.Scene.AddEvent(EBattleEvent.DuelStart, args => duels++);
            b.DoExternalAction(new CastSkillExternalAction(b.Attackers[0].UUID), 200);
            b.DoExternalAction(new CastThirtySixExternalAction(0), 400);
            b.DoExternalAction(new AutoFightExternalAction(true), 600);
        });
        Assert.True(battle.IsEnd);
        Assert.Equal(0, battle.VictorCamp);
        // BattleIndex 1 after a win means the second wave was fought; the lost battle below stays
        // at 0.
        Assert.Equal(1, battle.BattleIndex);
        Assert.Equal(1, battle.ThirtySixStratagems.Infos[0].CastCount);
        Assert.Equal(1, duels);

        // The buffer holds a short count followed by that many strings, one per command: three
        // here. Replaying them into a fresh Data(42) must reproduce the same Outcome.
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
        // With enemyHp 100000 each enemy holds 100000 * 10000 hp, so the first wave wins with
        // AutoFight on.
        ThreeKingdomsBattle lost = Run(Data(42, 100000), null, b => b.AutoFight = true);
        Assert.True(lost.IsEnd);
        Assert.Equal(1, lost.VictorCamp);
        Assert.Equal(0, lost.BattleIndex);
        Assert.NotEqual(Outcome(Run(Data(1), null, null)), Outcome(Run(Data(2), null, null)));
    }

    /// <summary>A battle whose roles stand still (no AI), started: its rules act only when a test makes them.</summary>
    static ThreeKingdomsBattle Still(out BattleScene scene)
    {
        // The battle is started first, and then the AI is turned off for the attackers and the
        // first wave only.
        LoadTables();
        scene = new BattleScene();
        ThreeKingdomsBattle battle = (ThreeKingdomsBattle)BattleAPI.Create(scene, Data(7));
        battle.Start();
        foreach (BattleRole role in battle.Attackers)
            role.SetAIEnable(false);
        foreach (BattleRole role in battle.Defensers[0])
            role.SetAIEnable(false);
        return battle;
    }

    static void Add(BattleRole caster, BattleRole target, long effectId)
    {
        // The effect is built from its BattleEffectConfig row, initialised with the caster and
        // empty arguments, then attached to the target. Tests step a frame afterwards before
        // checking its result.
        Effect e = Effect.CreateEffect<Effect>(ConfigManager.Instance.GetConfigFromDic<BattleEffectConfig>(effectId).GetObject());
        e.Init(caster, new Dictionary<string, object>());
        target.AddEffects(e);
    }

    /// <summary>
    /// Steps the scene directly rather than calling battle.Update.
    /// </summary>
    static void Frames(BattleScene scene, int n)
    {
        for (int i = 0; i < n; i++)
            scene.Update();
    }

    [Fact]
    public void DamageMissesWithoutHitCritsWithCritFollowsTheArmsAndAShieldTakesItUpToItsAmountWhileHealRaisesHp()
    {
        BattleScene scene;
        ThreeKingdomsBattle battle = Still(out scene);
        BattleRole hero = battle.Attackers[0], enemy = battle.Defensers[0][0];
        uint brief;
        // With Hit 0 the correction returns 0 damage and the Dodge flag in brief. With Hit and
        // Crit both 1, a base of 100 becomes 135.
        hero.Data[ERoleProperty.Hit] = 0;
        Assert.Equal(0, BattleUtils.CorrectionDamage(hero, enemy, 100, out brief));
        Assert.Equal((uint)EAttackCorrectionMask.Dodge, brief);
        hero.Data[ERoleProperty.Hit] = 1;
        hero.Data[ERoleProperty.Crit] = 1;
        Assert.Equal(135, BattleUtils.CorrectionDamage(hero, enemy, 100, out brief), 6);
        hero.Data.ArmsType = EArmsType.Lancer;
        enemy.Data.ArmsType = EArmsType.Rider;
        // A Lancer against a Rider deals 120 from 100, and the Rider against the Lancer deals 80.
        Assert.Equal(120, BattleUtils.ArmyRestrainDamage(hero, enemy, 100), 6);
        Assert.Equal(80, BattleUtils.ArmyRestrainDamage(enemy, hero, 100), 6);

        hero.Data[ERoleProperty.Hp] = 1000;
        // Skill 5 heals and adds a shield. ApplyShield returns the damage left over once the
        // shield is used. For example, with a shield of 500, a part of 250 is fully absorbed and
        // returns 0, and a later hit of 250 + 100 returns 100.
        ConfigManager.Instance.GetConfigFromDic<BattleSkillConfig>(5).GetObject().OnEvent(hero, new Dictionary<string, object>());
        Frames(scene, 1);
        Assert.True(hero.Data[ERoleProperty.Hp] > 1000);
        Assert.True(hero.StatusCheck((uint)ERoleStatus.Shield));
        double shield = hero.Shields()[0].RealShield;
        int part = (int)(shield / 2);
        Assert.True(part > 0);
        Assert.Equal(0, BattleUtils.ApplyShield(hero, part));
        Assert.Equal(shield - part, hero.Shields()[0].RealShield, 6);
        Assert.Equal(100, BattleUtils.ApplyShield(hero, shield - part + 100), 6);
    }

    [Fact]
    public void ABuffLastsItsDurationOrUntilADispelOfItsType()
    {
        BattleScene scene;
        ThreeKingdomsBattle battle = Still(out scene);
        BattleRole hero = battle.Attackers[0], enemy = battle.Defensers[0][0];
        double strength = hero.Data[ERoleProperty.Strength];
        // Effect 25 adds 50 Strength, which is gone after 30 * 5 + 2 frames. Effect 26 from the
        // enemy removes it early.
        Add(hero, hero, 25);
        Frames(scene, 1);
        Assert.Equal(strength + 50, hero.Data[ERoleProperty.Strength]);
        Frames(scene, 30 * 5 + 2);
        Assert.Equal(strength, hero.Data[ERoleProperty.Strength]);

        Add(hero, hero, 25);
        Frames(scene, 1);
        Add(enemy, hero, 26);
        Frames(scene, 2);
        Assert.Equal(strength, hero.Data[ERoleProperty.Strength]);
    }

    [Fact]
    public void ASkillHitStiffensItsTargetsForTheEffectsDuration()
    {
        BattleScene scene;
        ThreeKingdomsBattle battle = Still(out scene);
        BattleRole hero = battle.Attackers[0], enemy = battle.Defensers[0][0];
        // The hero stands 2 units behind the enemy so that skill 2 reaches it. The stiffness has
        // ended within 31 frames.
        hero.Position = enemy.Position + new YKVector2d(-2, 0);
        double hp = enemy.Data[ERoleProperty.Hp];
        ConfigManager.Instance.GetConfigFromDic<BattleSkillConfig>(2).GetObject().OnEvent(hero, new Dictionary<string, object>());
        Frames(scene, 1);
        Assert.True(enemy.Data[ERoleProperty.Hp] < hp);
        Assert.IsType<StiffBehavior>(enemy.CurrentBehavior);
        Frames(scene, 31);
        Assert.IsNotType<StiffBehavior>(enemy.CurrentBehavior);
    }

    [Fact]
    public void TheAIsTargetIsTheHighestAggroInAlertRangeThenTheNearestUnlessATauntLocksIt()
    {
        BattleScene scene;
        ThreeKingdomsBattle battle = Still(out scene);
        BattleRole hero = battle.Attackers[0], near = battle.Defensers[0][0], far = battle.Defensers[0][1];
        hero.Position = new YKVector2d(0, 0);
        near.Position = new YKVector2d(5, 0);
        far.Position = new YKVector2d(10, 0);
        // The list puts far first, so the choice of near shows distance decides, not list order.
        List<SceneObject> enemies = new List<SceneObject> { far, near };
        hero.Aggro.Update(enemies);
        Assert.Same(near, hero.Aggro.Target);
        far.Data[ERoleProperty.Aggro] = near.Data[ERoleProperty.Aggro] + 1;
        hero.Aggro.Update(enemies);
        Assert.Same(far, hero.Aggro.Target);
        // At 100 units far is out of alert range, so its higher aggro no longer counts and near is
        // chosen.
        far.Position = new YKVector2d(100, 0);
        hero.Aggro.Update(enemies);
        Assert.Same(near, hero.Aggro.Target);

        // Effect 27 from far locks the hero onto far even at 100 units, until it runs out after
        // about 30 * 3 frames.
        Add(far, hero, 27);
        Frames(scene, 1);
        hero.Aggro.Update(enemies);
        Assert.Same(far, hero.Aggro.Target);
        Frames(scene, 30 * 3 + 2);
        hero.Aggro.Update(enemies);
        Assert.Same(near, hero.Aggro.Target);
    }

    [Fact]
    public void AnArrowFliesToItsTargetAndHitsItOnArrival()
    {
        BattleScene scene;
        ThreeKingdomsBattle battle = Still(out scene);
        // Attackers[1] is the arms-4 fighter. Aggro.Update gives it a target before skill 4 fires.
        BattleRole archer = battle.Attackers[1], enemy = battle.Defensers[0][0];
        archer.Position = new YKVector2d(0, 0);
        enemy.Position = new YKVector2d(10, 0);
        archer.Aggro.Update(new List<SceneObject> { enemy });
        double hp = enemy.Data[ERoleProperty.Hp];
        ConfigManager.Instance.GetConfigFromDic<BattleSkillConfig>(4).GetObject().OnEvent(archer, new Dictionary<string, object>());
        List<Bullet> bullets = scene.Query<Bullet>(null, null);
        Assert.Single(bullets);
        // After 5 frames the bullet has moved but not landed. After 30 more the enemy is hit and
        // the bullet is removed from the scene.
        Frames(scene, 5);
        Assert.Equal(hp, enemy.Data[ERoleProperty.Hp]);
        Assert.True(bullets[0].Position.x > 0);
        Frames(scene, 30);
        Assert.True(enemy.Data[ERoleProperty.Hp] < hp);
        Assert.Empty(scene.Query<Bullet>(null, null));
    }

    [Fact]
    public void AnOrbsExplosionsAreTimedInTheBattlesFrames()
    {
        BattleScene scene;
        ThreeKingdomsBattle battle = Still(out scene);
        BattleRole archer = battle.Attackers[1], enemy = battle.Defensers[0][0];
        archer.Position = new YKVector2d(0, 0);
        enemy.Position = new YKVector2d(20, 0);
        archer.Aggro.Update(new List<SceneObject> { enemy });
        int bullets = 0;
        // Counts BulletAdd events from skill 8. After the orb is gone, at least one and at most
        // nine more bullets appear within 2 frames, and exactly ten within 8.
        scene.AddEvent(BattleSystem.EBulletEvent.BulletAdd, args => bullets++);
        ConfigManager.Instance.GetConfigFromDic<BattleSkillConfig>(8).GetObject().OnEvent(archer, new Dictionary<string, object>());
        while (scene.Query<FrozenOrbBullet>(null, null).Count != 0)
            Frames(scene, 1);
        int atEnd = bullets;
        Frames(scene, 2);
        Assert.InRange(bullets, atEnd + 1, atEnd + 9);
        Frames(scene, 6);
        Assert.Equal(atEnd + 10, bullets);
    }
}
