/*
 * Tests ConfigManager's reading of tab-separated config tables. Each test builds a table text,
 * hands it to ImportStrInfo on the shared ConfigManager.Instance, and reads configs back through
 * GetConfigFromDic, GetConfigDic or IsExistConfigFromDic. The tests cover scalars, arrays, 2-D
 * arrays, booleans, enums, empty cells and malformed rows. They also cover references to other
 * tables, which resolve when a config is taken, and values that vary with the level passed in a
 * LevelVaryingExtension. The last test imports every table under the resources' Config folder by
 * reflection and requires that nothing is written to Console.Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BattleSystem;
using Xunit;
using YoukiaCore;

namespace Game.Tests
{
    /// <summary>
    /// The config table format: four header rows (field, type, protection flag, comment), then one row per config,
    /// cells separated by tabs, '+' between array items, '|' between the rows of a 2-D array.
    /// </summary>
    public class ConfigParserTests
    {
        /// <summary>
        /// Builds the four header rows: the field names, then three rows of columns-1 tabs, leaving
        /// every type, protection and comment cell empty. For "id\tK1\tK2" each filler row is
        /// "\t\t". Header rows end in "\n" and data rows end in "\r\n", so the parser meets both
        /// line endings.
        /// </summary>
        private static string Table(string names, params string[] rows)
        {
            int columns = names.Split('\t').Length;
            string header = names + "\n" + new string('\t', columns - 1) + "\n" + new string('\t', columns - 1) + "\n" + new string('\t', columns - 1) + "\n";
            return header + string.Join("\r\n", rows) + "\r\n";
        }

        [Fact]
        public void ScalarsArraysAnd2DArraysFillTheFieldsOfTheirName()
        {
            // unknownColumn has no matching field, yet the other cells still fill. IsCanRemoval
            // reads "1" as true and "false" as false, and an empty array cell gives an empty
            // array. useResult "hp+50|atk+7" splits on '|' into rows and then on '+' into items.
            ConfigManager.Instance.ImportStrInfo<ItemConfig>(Table("id\tname\tquality\troleId\tIsCanRemoval\tdropLevels\tdropTypes\tuseResult\tunknownColumn",
                "5001\t铁剑\t3\t70001\t1\t101+102+103\t\thp+50|atk+7\tx",
                "5002\t木盾\t2\t0\tfalse\t\t4\t\t"));

            ItemConfig sword = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(5001);
            Assert.Equal("铁剑", sword.name);
            Assert.Equal(3, sword.quality);
            Assert.Equal(70001L, sword.roleId);
            Assert.True(sword.IsCanRemoval);
            Assert.Equal(new long[] { 101, 102, 103 }, sword.dropLevels);
            Assert.Equal(new[] { new[] { "hp", "50" }, new[] { "atk", "7" } }, sword.useResult);

            ItemConfig shield = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(5002);
            Assert.False(shield.IsCanRemoval);
            Assert.Empty(shield.dropLevels);
            Assert.Equal(new[] { 4 }, shield.dropTypes);
            // Assert.Subset checks that {5001, 5002} lies within every id of the table, so
            // ItemConfigs imported elsewhere do not fail it.
            Assert.Subset(new HashSet<long>(Array.ConvertAll(ConfigManager.Instance.GetConfigDic<ItemConfig>(), c => c.id)), new HashSet<long> { 5001, 5002 });
        }

        [Fact]
        public void EmptyCellKeepsTheInitialValueAndEnumsParseByName()
        {
            // K1's cell is empty, and the test expects the 200 that BattleConstConfig starts with
            // to stay.
            ConfigManager.Instance.ImportStrInfo<BattleConstConfig>(Table("id\tK1\tK2", "1\t\t0.75"));
            BattleConstConfig constConfig = ConfigManager.Instance.GetConfigFromDic<BattleConstConfig>(1);
            Assert.Equal(200, constConfig.K1);
            Assert.Equal(0.75, constConfig.K2);

            // An enum cell parses by name ("MaxHp") or by number, and "1" gives ERoleProperty.Hp.
            ConfigManager.Instance.ImportStrInfo<BuffFloatingUIConfig>(Table("id\tProperty\tUpPath", "1\tMaxHp\tup", "2\t1\tup"));
            Assert.Equal(ERoleProperty.MaxHp, ConfigManager.Instance.GetConfigFromDic<BuffFloatingUIConfig>(1).Property);
            Assert.Equal(ERoleProperty.Hp, ConfigManager.Instance.GetConfigFromDic<BuffFloatingUIConfig>(2).Property);
        }

        [Fact]
        public void MalformedRowIsSkippedAndTheOthersStay()
        {
            // A row whose id is not a number ("two") is dropped, and the other two rows stay.
            ConfigManager.Instance.ImportStrInfo<LoadingTipConfig>(Table("id\tcontent", "1\tfirst", "two\tbad id", "3\tthird"));
            // "1e" in Exp drops row 9002 only. Get("Exp") still returns the raw cell text "300" of
            // the next row.
            ConfigManager.Instance.ImportStrInfo<RoleExpConfig>(Table("id\tExp", "9001\t100", "9002\t1e", "9003\t300"));

            Assert.Equal(2, ConfigManager.Instance.GetConfigDic<LoadingTipConfig>().Length);
            Assert.False(ConfigManager.Instance.IsExistConfigFromDic<RoleExpConfig>(9002));
            Assert.Equal("300", ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(9003).Get("Exp"));
        }

        [Fact]
        public void AThreePartCoordinateOfAStoryActionKeepsItsDepth()
        {
            // Three comma-separated parts fill x, y and z, so the depth of 3 is kept.
            UnityEngine.Vector3 point = GameUtils.Str2Vector3("1,2,3", ',');
            Assert.Equal(new UnityEngine.Vector3(1f, 2f, 3f), point);
        }

        [Fact]
        public void ReferenceToAnotherTableResolvesWhenTakenAndAMissingOneNamesTheCell()
        {
            // tables come in any order: the referenced table may be imported later
            ConfigManager.Instance.ImportStrInfo<BattleConfig>(Table("id\tBattlePoints", "9001\t9007", "9002\t9999"));
            // BattleConfig is imported first and points at 9007 before that row exists.
            // StartPoints "0+0|1.5+2" becomes [[0,0],[1.5,2]], and [1][1] is 2.
            ConfigManager.Instance.ImportStrInfo<BattlePointsConfig>(Table("id\tStartPoints", "9007\t0+0|1.5+2"));

            Assert.Equal(2f, ConfigManager.Instance.GetConfigFromDic<BattleConfig>(9001).BattlePoints.StartPoints[1][1]);
            // Row 9002 references 9999, which no table holds. The failure comes only when the
            // config is taken, and its message names the BattlePoints column.
            Exception e = Assert.ThrowsAny<Exception>(() => ConfigManager.Instance.GetConfigFromDic<BattleConfig>(9002));
            Assert.Contains("BattlePoints", e.Message);
        }

        /// <summary>
        /// A config with a level-dependent Damage. It keeps the configs it references in ConfigRef
        /// and carries the VaryingExtension it was taken with.
        /// </summary>
        public class TestSkillConfig : Config, IConfigRef, IVaryingExtensionRef
        {
            public readonly double Damage;
            public readonly List<double> Times = new List<double>();
            private readonly List<Config> _configRef = new List<Config>();
            public List<Config> ConfigRef { get { return _configRef; } }
            public VaryingExtension VaryingExtension { get; set; }
        }

        public class TestBehaviorConfig : Config, IConfigRef
        {
            public readonly List<TestSkillConfig> Skills = new List<TestSkillConfig>();
            private readonly List<Config> _configRef = new List<Config>();
            public List<Config> ConfigRef { get { return _configRef; } }
        }

        [Fact]
        public void ListsAndLevelValuesFollowTheLevelTheConfigIsTakenWith()
        {
            ConfigManager.Instance.ImportStrInfo<TestBehaviorConfig>(Table("id\tSkills", "1\t11+12"));
            // "$7" takes Damage from ConfigLevelVar 7, whose Values 10+20+30 give 10, 20 and 30
            // for levels 1, 2 and 3. Skill 12 has a plain 40 at every level.
            ConfigManager.Instance.ImportStrInfo<TestSkillConfig>(Table("id\tDamage\tTimes", "11\t$7\t0.5+1.5", "12\t40\t"));
            ConfigManager.Instance.ImportStrInfo<ConfigLevelVar>(Table("id\tValues", "7\t10+20+30"));

            TestBehaviorConfig level1 = ConfigManager.Instance.GetConfigFromDic<TestBehaviorConfig>(1);
            Assert.Equal(new[] { 11L, 12L }, level1.Skills.ConvertAll(s => s.id));
            Assert.Equal(new List<double> { 0.5, 1.5 }, level1.Skills[0].Times);
            Assert.Equal(10, level1.Skills[0].Damage);
            // The two skills referenced by "11+12" are both recorded in ConfigRef.
            Assert.Equal(2, level1.ConfigRef.Count);

            TestBehaviorConfig level2 = ConfigManager.Instance.GetConfigFromDic<TestBehaviorConfig>(1, new LevelVaryingExtension(2));
            Assert.Equal(20, level2.Skills[0].Damage);
            Assert.IsType<LevelVaryingExtension>(level2.Skills[0].VaryingExtension);
            Assert.Equal(40, level2.Skills[1].Damage);
            // Level 9 is past the three values and gives the last one, 30.
            Assert.Equal(30, ConfigManager.Instance.GetConfigFromDic<TestSkillConfig>(11, new LevelVaryingExtension(9)).Damage);
            // Taking the config at level 2 leaves the level-1 instance's Damage at 10.
            Assert.Equal(10, level1.Skills[0].Damage);
        }

        [Fact]
        public void EveryTableInResourcesImportsWithItsClassAndTheLanguagePackageReads()
        {
            string root = Path.Combine(UnityEngine.Resources.Root, "Config");
            // The generic ImportStrInfo overload taking (string, ConfigCellHandler); it is invoked
            // with a null handler.
            MethodInfo import = typeof(ConfigManager).GetMethod("ImportStrInfo", 1, new[] { typeof(string), typeof(ConfigCellHandler) });
            TextWriter console = Console.Error;
            StringWriter errors = new StringWriter();
            // Import errors are written to Console.Error, so it is captured here and restored in
            // finally even when an assertion throws.
            Console.SetError(errors);
            int tables = 0;
            try
            {
                foreach (string file in Directory.GetFiles(root, "*.txt", SearchOption.AllDirectories))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    // The class is named after the file, looked up first without a namespace and
                    // then in BattleSystem.
                    Type type = typeof(Config).Assembly.GetType(name) ?? typeof(Config).Assembly.GetType("BattleSystem." + name);
                    // Files with no concrete Config class of that name are skipped and not
                    // counted.
                    if (type == null || !typeof(Config).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        continue;
                    }
                    string text = File.ReadAllText(file);
                    // Every column of the first row must name a public field of the class.
                    foreach (string column in text.Substring(0, text.IndexOf('\n')).TrimEnd('\r').Split('\t'))
                    {
                        Assert.True(type.GetField(column) != null, name + " has no field " + column);
                    }
                    import.MakeGenericMethod(type).Invoke(ConfigManager.Instance, new object[] { text, null });
                    tables++;
                }
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.Equal("", errors.ToString());
            // More than 100 tables must have imported, so an empty or wrong folder fails here.
            Assert.True(tables > 100);
            Assert.Equal("1.0.0", ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(36).value);

            Lang.InitLanguagePackage(File.ReadAllText(Path.Combine(root, "Game", "LanguagePackage.txt")));
            // The test expects TecmoDesc's text to hold an actual newline.
            Assert.Contains("\n", Lang.get("TecmoDesc"));
            // An unknown key comes back as the key itself.
            Assert.Equal("Missing_Key", Lang.get("Missing_Key"));
        }
    }
}
