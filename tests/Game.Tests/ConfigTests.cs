// The config tables: the loader that maps a data file onto records, the string table behind
// SGLocalizationManager, and the data every table ships with.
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
        /// <summary>
        /// Row is the record the loader fills from the file's columns. Its fields are int, string,
        /// float, bool, an enum and short, so one data file covers each kind of cell conversion.
        /// </summary>
        public class Row
        {
            public int id;
            public string name;
            public float speed;
            public bool isBuff;
            public SkillTreeType tree;
            public short small;
        }

        /// <summary>
        /// RebuildIndex registers lookups on id and on name. The test queries those through
        /// GetRecordByIndex, which returns null for a key that no row holds.
        /// </summary>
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
            // The text starts with a comment line and a blank line. Its header has a column,
            // notAField, that matches no Row field, and it puts tree and name out of field order.
            // Lines end in CRLF and a comment sits between the rows. Row 2 leaves the notAField
            // and small cells empty and gives tree as the number 2.
            WithFile("table", "# a comment\r\n\r\nid\tnotAField\tspeed\tisBuff\tsmall\ttree\tname\r\n"
                + "1\tx\t12.5\ttrue\t-3\tDefense\tIce Cream\r\n# between rows\r\n2\t\t0.25\tfalse\t\t2\tVan\r\n",
                path => table.LoadFromAssetPath(path));

            Assert.True(table.isLoaded);
            // Row 1 reads tree by the enum name Defense, and row 2 reads the number 2 as Ability.
            // The empty small cell becomes 0. The unmatched column is dropped and neither comment
            // line becomes a record.
            Assert.Equal(new[] { "1 Ice Cream 12.5 True Defense -3", "2 Van 0.25 False Ability 0" },
                table.Records.Select(r => string.Join(" ", r.id, r.name, r.speed, r.isBuff, r.tree, r.small)));
            // Assert.Same requires the index to hand back the very object stored in Records.
            Assert.Same(table.Records[1], table.GetRecordByIndex<int>("id", 2));
            Assert.Same(table.Records[0], table.GetRecordByIndex<string>("name", "Ice Cream"));
            Assert.Null(table.GetRecordByIndex<int>("id", 3));
            Assert.Null(table.GetRecordByIndex<string>("name", "Bus"));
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
        public void LocalizedStringsComeFromTheStringTable()
        {
            ConfigString strings = SGConfigManager.configString;
            try
            {
                // With the table cleared, GetString returns "@error@". With rows loaded but no
                // matching id, it returns the id in parentheses, as "(shop_title)" shows below.
                strings.Clear();
                Assert.Equal("@error@", SGLocalizationManager.GetString("garage_title"));

                // This file uses LF line ends and a quoted cell holding a backslash-n escape. The
                // expected value has the quotes stripped and the escape turned into a real
                // newline.
                WithFile("strings", "id\tString\ngarage_title\t\"Garage\\nOpen\"\n", path => strings.LoadFromAssetPath(path));
                Assert.Equal("Garage\nOpen", SGLocalizationManager.GetString("garage_title"));
                Assert.Equal("(shop_title)", SGLocalizationManager.GetString("shop_title"));
            }
            finally
            {
                // configString is a static table shared by every test, so the shipped data is
                // reloaded even when an assert fails.
                strings.LoadFromAssetPath("Config/configString");
            }
        }

        [Fact]
        public void EveryTableTheGameReadsLoadsItsRowsWithNoBadCell()
        {
            // Each public static table field on SGConfigManager loads "Config/" plus the field's
            // own name, so a field's name must match its data file.
            foreach (FieldInfo field in typeof(SGConfigManager).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => typeof(ISGConfigDataTable).IsAssignableFrom(f.FieldType)))
            {
                object table = field.GetValue(null);
                // The logs are cleared before each load so that Assert.Empty judges only this
                // table's load.
                Host.Logs.Clear();
                ((ISGConfigDataTable)table).LoadFromAssetPath("Config/" + field.Name);

                // isLoaded and Records are read by reflection because each field has a different
                // generic table type.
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
            // The loader is given "ConfigTests/name", with no Resources folder and no .txt
            // extension, the same form as the "Config/..." paths.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "ConfigTests");
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, name + ".txt"), text);
                load("ConfigTests/" + name);
            }
            finally
            {
                // The whole folder is removed even when load throws.
                Directory.Delete(dir, true);
            }
        }
    }
}
