// The config tables: the loader that maps a data file onto records, the lookups each table builds
// over them, the string table behind SGLocalizationManager, and the data every table ships with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConfigTests
    {
        public class Row
        {
            public int id;
            public string name;
            public float speed;
            public bool isBuff;
            public SkillTreeType tree;
            public short small;
        }

        class Table : SGConfigDataTable<Row>
        {
            protected override void RebuildIndex()
            {
                RebuildIndexByField<int>("id");
                RebuildIndexByField<string>("name");
            }
        }

        [Fact]
        public void TheLoaderMapsColumnsOntoFieldsByNameAndIndexesTheRows()
        {
            Table table = new Table();
            WithFile("table", "# a comment\r\n\r\nid\tnotAField\tspeed\tisBuff\tsmall\ttree\tname\r\n"
                + "1\tx\t12.5\ttrue\t-3\tDefense\tIce Cream\r\n# between rows\r\n2\t\t0.25\tfalse\t\t2\tVan\r\n",
                path => table.LoadFromAssetPath(path));

            Assert.True(table.isLoaded);
            Assert.Equal(new[] { "1 Ice Cream 12.5 True Defense -3", "2 Van 0.25 False Ability 0" },
                table.Records.Select(r => string.Join(" ", r.id, r.name, r.speed, r.isBuff, r.tree, r.small)));
            Assert.Same(table.Records[1], table.GetRecordByIndex<int>("id", 2));
            Assert.Same(table.Records[0], table.GetRecordByIndex<string>("name", "Ice Cream"));
            Assert.Null(table.GetRecordByIndex<int>("id", 3));
            Assert.Null(table.GetRecordByIndex<string>("name", "Bus"));
        }

        public static IEnumerable<object[]> Lookups()
        {
            yield return Lookup("configCharacter by id", () => SGConfigManager.configCharacter.Records, r => r.id, SGConfigManager.configCharacter.GetStatByID, -1);
            yield return Lookup("configChipCommon by id", () => SGConfigManager.configChipCommon.Records, r => r.id, SGConfigManager.configChipCommon.GetChipByID, -1);
            yield return Lookup("configChipRare by id", () => SGConfigManager.configChipRare.Records, r => r.id, SGConfigManager.configChipRare.GetChipByID, -1);
            yield return Lookup("configChipEpic by id", () => SGConfigManager.configChipEpic.Records, r => r.id, SGConfigManager.configChipEpic.GetChipByID, -1);
            // Any chip by its id range; 100000 itself is no chip.
            yield return Lookup("chips by id range", () => SGConfigManager.configChipCommon.Records.Concat(SGConfigManager.configChipRare.Records).Concat(SGConfigManager.configChipEpic.Records),
                r => r.id, new ConfigChipRecord().GetChipRecordByID, ConfigChip.RANGE_ID_COMMON_CHIP);
            yield return Lookup("configChipAttribute by id", () => SGConfigManager.configChipAttribute.Records, r => r.id, SGConfigManager.configChipAttribute.GetChipByID, -1);
            yield return Lookup("configUpgradeChip by level", () => SGConfigManager.configUpgradeChip.Records, r => r.level, SGConfigManager.configUpgradeChip.GetConfigByLevel, -1);
            yield return Lookup("configBreakChip by level", () => SGConfigManager.configBreakChip.Records, r => r.level, SGConfigManager.configBreakChip.GetConfigByLevel, -1);
            yield return Lookup("configEffect by id", () => SGConfigManager.configEffect.Records, r => r.id, SGConfigManager.configEffect.GetInfoEffectByID, -1);
            yield return Lookup("configGun by name", () => SGConfigManager.configGun.Records, r => r.name, SGConfigManager.configGun.GetGunByName, "NoGun");
            yield return Lookup("configItem by id", () => SGConfigManager.configItem.Records, r => r.id, SGConfigManager.configItem.GetItemById, -1);
            yield return Lookup("configLevel by lv", () => SGConfigManager.configLevel.Records, r => r.lv, SGConfigManager.configLevel.GetLevelInfo, SGConfigManager.configLevel.Records.Count + 1);
            yield return Lookup("configMaps by id", () => SGConfigManager.configMaps.Records, r => r.id, SGConfigManager.configMaps.GetMapByID, -1);
            yield return Lookup("configPlayerSkill by id", () => SGConfigManager.configPlayerSkill.Records, r => r.id, SGConfigManager.configPlayerSkill.GetSkillByID, -1);
            yield return Lookup("configShop by id", () => SGConfigManager.configShop.Records, r => r.id, SGConfigManager.configShop.GetConfigByID, -1);
            yield return Lookup("configSkin by id", () => SGConfigManager.configSkin.Records, r => r.id, SGConfigManager.configSkin.GetSkinByID, -1);
            yield return Lookup("configSpecialSkill by name", () => SGConfigManager.configSpecialSkill.Records, r => r.name, SGConfigManager.configSpecialSkill.GetSkillByName, "NoSkill");
            yield return Lookup("configStats by id", () => SGConfigManager.configStats.Records, r => r.id, SGConfigManager.configStats.GetStatsById, -1);
            yield return Lookup("configStats by name", () => SGConfigManager.configStats.Records, r => r.name, SGConfigManager.configStats.GetStatsByName, "NoCar");
            yield return Lookup("configSupportSkill by id", () => SGConfigManager.configSupportSkill.Records, r => r.id, SGConfigManager.configSupportSkill.GetSkillByID, -1);
            yield return Lookup("configWave by wave", () => SGConfigManager.configWave.Records, r => r.wave, SGConfigManager.configWave.GetWave, -1);
            yield return Lookup("configDailyLogin by id", () => SGConfigManager.configDailyLogin.Records, r => r.id, SGConfigManager.configDailyLogin.GetConfigByID, -1);
            yield return Lookup("configCarSound by idCar", () => SGConfigManager.configCarSound.Records, r => r.idCar, SGConfigManager.configCarSound.GetCarSoundByID, -1);
        }

        [Theory]
        [MemberData(nameof(Lookups))]
        public void EachLookupFindsEveryRowByItsKeyAndAMissingKeyGivesNull(Check lookup)
        {
            lookup.Run();
        }

        public class Check
        {
            public string Name;
            public Action Run;
            public override string ToString() { return Name; }
        }

        static object[] Lookup<TRecord, TKey>(string name, Func<IEnumerable<TRecord>> rows, Func<TRecord, TKey> key, Func<TKey, TRecord> find, TKey missing) where TRecord : class
        {
            Action run = () =>
            {
                Assert.NotEmpty(rows());
                foreach (TRecord row in rows()) Assert.Same(row, find(key(row)));
                Assert.Null(find(missing));
            };
            return new object[] { new Check { Name = name, Run = run } };
        }

        [Fact]
        public void ARandomTipIsOneOfIds1ToCountAndEveryOneComesUp()
        {
            ConfigTip tips = SGConfigManager.configTip;
            HashSet<int> drawn = new HashSet<int>();
            for (int i = 0; i < 500; i++)
            {
                ConfigTipRecord tip = tips.GetRandomTip();
                Assert.NotNull(tip);
                drawn.Add(tip.id);
            }

            Assert.Equal(Enumerable.Range(1, tips.Records.Count), drawn.OrderBy(id => id));
        }

        [Fact]
        public void EachCarsSkinGroupGivesItsSkinsInAListOfItsOwn()
        {
            ConfigSkin skins = SGConfigManager.configSkin;
            // SkinListComp rebuilds the groups each time it opens, and clears the list it got before.
            skins.RebuildSkinGroupID();
            skins.RebuildSkinGroupID();
            foreach (ConfigCharacterRecord car in SGConfigManager.configCharacter.Records)
            {
                List<ConfigSkinRecord> group = skins.GetSkinsByGroup(car.groupSkinID);
                Assert.NotEmpty(group);
                Assert.Equal(skins.Records.Where(s => s.groupSkinID == car.groupSkinID), group);
                group.Clear();
                Assert.NotEmpty(skins.GetSkinsByGroup(car.groupSkinID));
            }
            Assert.Empty(skins.GetSkinsByGroup(-1));
        }

        [Fact]
        public void LocalizedStringsComeFromTheStringTable()
        {
            ConfigString strings = SGConfigManager.configString;
            try
            {
                strings.Clear();
                Assert.Equal("@error@", SGLocalizationManager.GetString("garage_title"));

                WithFile("strings", "id\tString\ngarage_title\t\"Garage\\nOpen\"\n", path => strings.LoadFromAssetPath(path));
                Assert.Equal("Garage\nOpen", SGLocalizationManager.GetString("garage_title"));
                Assert.Equal("(shop_title)", SGLocalizationManager.GetString("shop_title"));
            }
            finally
            {
                strings.LoadFromAssetPath("Config/configString");
            }
        }

        [Fact]
        public void EveryTableTheGameReadsLoadsItsRowsWithNoBadCell()
        {
            foreach (FieldInfo field in typeof(SGConfigManager).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => typeof(ISGConfigDataTable).IsAssignableFrom(f.FieldType)))
            {
                object table = field.GetValue(null);
                Host.Logs.Clear();
                ((ISGConfigDataTable)table).LoadFromAssetPath("Config/" + field.Name);

                Assert.True((bool)field.FieldType.GetField("isLoaded").GetValue(table), field.Name);
                Assert.Empty(Host.Logs);
                // No code of the game asks the string table for a fixed id: it may ship with its header alone.
                if (field.Name != "configString")
                    Assert.True(((IList)field.FieldType.GetField("Records").GetValue(table)).Count > 0, field.Name + " has no rows");
            }
        }

        // Writes a data file under Resources/ConfigTests for the loader, and removes it after.
        static void WithFile(string name, string text, Action<string> load)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "ConfigTests");
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, name + ".txt"), text);
                load("ConfigTests/" + name);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
