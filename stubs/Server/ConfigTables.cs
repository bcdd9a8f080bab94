// Stand-in for the game's SmartFox server (not available here): reads the game's data tables
// (Resources/Config/<table>.txt: tab-separated, '#' comments, header line of column names) by column name.
// A missing file or column reads as empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace StandInServer
{
	public class ConfigTable
	{
		// Where the tables are read from; defaults to Resources/Config beside the program.
		public static string Directory = Path.Combine(AppContext.BaseDirectory, "Resources", "Config");

		static readonly Dictionary<string, ConfigTable> cache = new Dictionary<string, ConfigTable>();

		public readonly List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
		public bool Loaded;

		public static ConfigTable Get(string name)
		{
			if (!cache.TryGetValue(name, out ConfigTable t)) cache[name] = t = Read(Path.Combine(Directory, name + ".txt"));
			return t;
		}

		public static void ClearCache() { cache.Clear(); }

		static ConfigTable Read(string path)
		{
			ConfigTable t = new ConfigTable();
			if (!File.Exists(path)) return t;
			t.Loaded = true;
			string[] header = null;
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.TrimEnd('\r');
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				string[] cells = line.Split('\t');
				if (header == null) { header = cells; continue; }
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int i = 0; i < header.Length; i++) row[header[i].Trim()] = i < cells.Length ? cells[i].Trim() : "";
				t.Rows.Add(row);
			}
			return t;
		}

		public static string Str(Dictionary<string, string> row, string col)
		{
			return row != null && row.TryGetValue(col, out string v) ? v : "";
		}

		public static double Num(Dictionary<string, string> row, string col)
		{
			string s = Str(row, col);
			if (bool.TryParse(s, out bool b)) return b ? 1 : 0;
			double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
			return d;
		}

		public static int Int(Dictionary<string, string> row, string col) { return (int)Math.Round(Num(row, col)); }


		public Dictionary<string, string> Find(string col, int value)
		{
			return Rows.Find(r => Int(r, col) == value && Str(r, col).Length > 0);
		}
	}
}
