// Stand-in for the game's SmartFox server extension (not available here): the typed "$SG" channel.
// Requests ($H = [true, type, id], $D = body) are answered with $H = [true, errorCode, id, type] and a body,
// computed from the guest's in-memory profile and the game's data tables (shop prices, chip upgrade and
// break costs, chip lists, levels, skills, skins). The REWARD_MATCH message from a match host adds each
// player's reward and pushes REWARD_MATCH ($H = [false, 0, 1]) to that player.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace StandInServer
{
	public partial class SfsServer
	{
		// The stand-in's own numbers, where the game's data tables carry none.
		public static int StartCoin = 5000, StartGem = 1000, StartScrap = 500;
		public static int StartLootCommon = 1, StartLootRare = 1, StartLootLevelUp = 0;
		public static int SkillPageGemCost = 100;
		public static int ChipMaxLevel = 3;
		public static int LootBoxItems = 3;
		public static int LootCoinCommon = 100, LootCoinRare = 300, LootCoinLevelUp = 200;
		public static int ExpPerKill = 20, ExpPerAssist = 10, ExpPerMinute = 10, ExpWinBonus = 50;
		public static int CoinPerKill = 10, CoinPerAssist = 5, CoinPerMinute = 5, CoinWinBonus = 50;

		// The game's SGSF numbers.
		const int SUCCESS = 0, FAILED = 1, NOT_ENOUGH_GEM = 2, NOT_ENOUGH_SCRAP = 3, NOT_ENOUGH_COIN = 4;
		const int LOGIN_VIA_GUESS = 1, LEARN_SKILL = 2, RESET_SKILL = 3, BUY_SKILL_PAGE = 4, OPEN_LOOT_BOX = 5,
			BUY_LOOT_BOX = 6, EQUIP_CHIP = 7, UPGRADE_CHIP = 8, BREAK_CHIP = 9, UNLOCK_SKIN = 10;
		const int MESSAGE_REWARD_MATCH = 1;
		const int LOOT_LEVEL_UP = 0, LOOT_COMMON = 1, LOOT_RARE = 2;
		const byte RESULT_WIN = 0, RESULT_DRAW = 1;
		static readonly string[] rarityName = { "", "Common", "Rare", "Epic" };
		static readonly string[] chipTables = { "", "configChipCommon", "configChipRare", "configChipEpic" };

		static int nextUnetId = 1;

		Profile GetProfile(string name, ISFSObject loginParams)
		{
			if (!Profiles.TryGetValue(name, out Profile p))
			{
				p = new Profile { Name = name, UnetId = nextUnetId++, Coin = StartCoin, Gem = StartGem, Scrap = StartScrap, Level = 1,
					LootCommon = StartLootCommon, LootRare = StartLootRare, LootLevelUp = StartLootLevelUp, SelectedTableSkill = 1 };
				p.Nickname = loginParams != null && loginParams.ContainsKey("nickname") ? loginParams.GetUtfString("nickname")
					: name.Length <= 16 ? name : "Guest" + p.UnetId;
				p.SkillPages[1] = "";
				// A common chip of each type and one rare chip.
				for (int type = 1; type <= 3; type++)
				{
					var row = ConfigTable.Get(chipTables[1]).Rows.Find(r => ConfigTable.Int(r, "type") == type);
					if (row != null) p.Chips[ConfigTable.Int(row, "id")] = 1;
				}
				var rare = ConfigTable.Get(chipTables[2]).Rows.FirstOrDefault();
				if (rare != null) p.Chips[ConfigTable.Int(rare, "id")] = 1;
				// The first skin of each car's group is its default skin.
				foreach (var group in ConfigTable.Get("configSkin").Rows.GroupBy(r => ConfigTable.Int(r, "groupSkinID")))
					p.OwnedSkins.Add(ConfigTable.Int(group.First(), "id"));
				Profiles[name] = p;
			}
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			p.RewardDailyLogin = p.LastLoginDay != today;
			p.LastLoginDay = today;
			return p;
		}

		static int ChipRarity(int chipId) { return chipId > 300000 ? 3 : chipId > 200000 ? 2 : 1; }

		static Dictionary<string, string> ChipRow(int chipId) { return ConfigTable.Get(chipTables[ChipRarity(chipId)]).Find("id", chipId); }

		void HandleSG(ServerUser u, ISFSObject data)
		{
			ISFSArray header = data.GetSFSArray("$H");
			ISFSArray body = data.GetSFSArray("$D") ?? new SFSArray();
			if (header == null || header.Size() < 2) return;
			int type = header.GetInt(1);
			if (!header.GetBool(0))
			{
				if (type != MESSAGE_REWARD_MATCH) return;
				if (u.GameRoom != null) u.GameRoom.Ended = true;
				RewardMatch(body);
				return;
			}
			SFSArray resp = new SFSArray();
			int error;
			try { error = u.Profile == null ? FAILED : Answer(u, u.Profile, type, body, resp); }
			catch (Exception) { error = FAILED; }
			if (error != SUCCESS) resp = new SFSArray();
			SFSArray h = new SFSArray();
			h.AddBool(true);
			h.AddInt(error);
			h.AddUtfString(header.GetUtfString(2));
			h.AddInt(type);
			SFSObject o = new SFSObject();
			o.PutSFSArray("$H", h);
			o.PutSFSArray("$D", resp);
			Reply(u, "$SG", o);
		}

		// Fills resp and returns the error code; a refused request changes nothing.
		int Answer(ServerUser u, Profile p, int type, ISFSArray req, SFSArray resp)
		{
			switch (type)
			{
				case LOGIN_VIA_GUESS:
					resp.AddUtfString(p.Nickname);
					resp.AddSFSObject(p.ToUserData());
					return SUCCESS;

				case LEARN_SKILL:
				{
					int page = req.GetInt(0);
					ISFSArray skills = req.GetSFSArray(1);
					if (!p.SkillPages.ContainsKey(page)) return FAILED;
					ConfigTable table = ConfigTable.Get("configPlayerSkill");
					List<string> learned = new List<string>();
					int total = 0;
					for (int i = 0; i < skills.Size(); i++)
					{
						// The skill tree sends "id:level"; TestNetwork's harness "id;level". Pages keep "id:level".
						string[] parts = skills.GetUtfString(i).Split(':', ';');
						if (parts.Length != 2) return FAILED;
						int id = int.Parse(parts[0]), level = int.Parse(parts[1]);
						var row = table.Find("id", id);
						if (level < 0 || (table.Loaded && (row == null || level > ConfigTable.Int(row, "maxPoint")))) return FAILED;
						if (level == 0) continue;
						total += level;
						learned.Add(id + ":" + level);
					}
					var levelRow = ConfigTable.Get("configLevel").Find("lv", p.Level);
					if (levelRow != null && total > ConfigTable.Int(levelRow, "totalSkillPoint")) return FAILED;
					p.SkillPages[page] = string.Join("-", learned);
					return SUCCESS;
				}

				case RESET_SKILL:
				{
					int page = req.GetInt(0);
					if (!p.SkillPages.ContainsKey(page)) return FAILED;
					p.SkillPages[page] = "";
					return SUCCESS;
				}

				case BUY_SKILL_PAGE:
				{
					int page = req.GetInt(0);
					if (page < 1 || p.SkillPages.ContainsKey(page)) return FAILED;
					if (p.Gem < SkillPageGemCost) return NOT_ENOUGH_GEM;
					p.Gem -= SkillPageGemCost;
					p.SkillPages[page] = "";
					resp.AddInt(p.Gem);
					resp.AddInt(page);
					return SUCCESS;
				}

				case OPEN_LOOT_BOX:
				{
					int box = req.GetInt(0);
					int left = box == LOOT_COMMON ? p.LootCommon : box == LOOT_RARE ? p.LootRare : box == LOOT_LEVEL_UP ? p.LootLevelUp : 0;
					if (left <= 0) return FAILED;
					if (box == LOOT_COMMON) p.LootCommon--;
					else if (box == LOOT_RARE) p.LootRare--;
					else p.LootLevelUp--;
					resp.AddSFSArray(OpenBox(p, box));
					return SUCCESS;
				}

				case BUY_LOOT_BOX:
				{
					int box = req.GetInt(0), amount = req.GetInt(1);
					var shop = ConfigTable.Get("configShop").Find("id", 1);
					if ((box != LOOT_COMMON && box != LOOT_RARE) || amount <= 0 || shop == null) return FAILED;
					string kind = box == LOOT_COMMON ? "Common" : "Rare";
					int max = ConfigTable.Int(shop, "buyLootCommonMax");
					int maxCost = ConfigTable.Int(shop, "costBuyLoot" + kind + "Max");
					// The whole lot is sold at the price the shop shows: its max price less 10 %.
					// Both kinds cost gems (the shop's only refusal is "Not enough gem!").
					int cost = amount == max ? maxCost - maxCost / 10 : amount * ConfigTable.Int(shop, "costBuyLoot" + kind);
					if (p.Gem < cost) return NOT_ENOUGH_GEM;
					p.Gem -= cost;
					if (box == LOOT_COMMON) p.LootCommon += amount;
					else p.LootRare += amount;
					resp.AddBool(true);
					return SUCCESS;
				}

				case EQUIP_CHIP:
				{
					int carId = req.GetInt(0);
					List<int>[] slots = new List<int>[3];
					HashSet<int> seen = new HashSet<int>();
					for (int s = 0; s < 3; s++)
					{
						slots[s] = new List<int>();
						ISFSArray ids = req.GetSFSArray(s + 1);
						for (int i = 0; ids != null && i < ids.Size(); i++)
						{
							int chip = ids.GetInt(i);
							var row = ChipRow(chip);
							if (!p.Chips.ContainsKey(chip) || !seen.Add(chip) || (row != null && ConfigTable.Int(row, "type") != s + 1)) return FAILED;
							slots[s].Add(chip);
						}
					}
					p.CarChips[carId] = slots;
					return SUCCESS;
				}

				case UPGRADE_CHIP:
				{
					int chip = req.GetInt(0);
					if (!p.Chips.TryGetValue(chip, out int level) || level >= ChipMaxLevel) return FAILED;
					var row = ConfigTable.Get("configUpgradeChip").Find("level", level);
					if (row == null) return FAILED;
					string kind = rarityName[ChipRarity(chip)];
					int scrap = ConfigTable.Int(row, "scrap" + kind), coin = ConfigTable.Int(row, "coin" + kind);
					if (p.Scrap < scrap) return NOT_ENOUGH_SCRAP;
					if (p.Coin < coin) return NOT_ENOUGH_COIN;
					p.Scrap -= scrap;
					p.Coin -= coin;
					p.Chips[chip] = level + 1;
					resp.AddInt(level + 1);
					resp.AddInt(p.Scrap);
					resp.AddInt(p.Coin);
					return SUCCESS;
				}

				case BREAK_CHIP:
				{
					int chip = req.GetInt(0);
					if (!p.Chips.TryGetValue(chip, out int level)) return FAILED;
					var row = ConfigTable.Get("configBreakChip").Find("level", level);
					if (row == null) return FAILED;
					p.Scrap += ConfigTable.Int(row, "scrap" + rarityName[ChipRarity(chip)]);
					p.Chips.Remove(chip);
					foreach (List<int>[] car in p.CarChips.Values)
						foreach (List<int> slot in car) slot.Remove(chip);
					return SUCCESS;
				}

				case UNLOCK_SKIN:
				{
					int group = req.GetInt(0);
					ISFSArray ids = req.GetSFSArray(1);
					ConfigTable skins = ConfigTable.Get("configSkin");
					List<int> add = new List<int>();
					for (int i = 0; ids != null && i < ids.Size(); i++)
					{
						int id = ids.GetInt(i);
						var row = skins.Find("id", id);
						if (skins.Loaded && (row == null || ConfigTable.Int(row, "groupSkinID") != group)) return FAILED;
						if (!p.OwnedSkins.Contains(id) && !add.Contains(id)) add.Add(id);
					}
					if (add.Count == 0) return FAILED;
					foreach (int id in add) p.OwnedSkins.Add(id);
					resp.AddInt(group);
					return SUCCESS;
				}
			}
			return FAILED;
		}

		// One coin reward and chips: a common or level-up box gives mostly common chips, a rare box rare
		// and epic ones; a chip already owned is turned into scrap (its level-1 break value).
		static SFSArray OpenBox(Profile p, int box)
		{
			SFSArray rewards = new SFSArray();
			int baseCoin = box == LOOT_COMMON ? LootCoinCommon : box == LOOT_RARE ? LootCoinRare : LootCoinLevelUp;
			int coin = Rng.Next(baseCoin / 2, baseCoin + 1);
			p.Coin += coin;
			SFSObject c = new SFSObject();
			c.PutInt("coin", coin);
			rewards.AddSFSObject(c);
			for (int i = 1; i < LootBoxItems; i++)
			{
				int rarity = box == LOOT_RARE ? (Rng.NextDouble() < 0.3 ? 3 : 2) : (Rng.NextDouble() < 0.2 ? 2 : 1);
				var rows = ConfigTable.Get(chipTables[rarity]).Rows;
				if (rows.Count == 0) continue;
				int chip = ConfigTable.Int(rows[Rng.Next(rows.Count)], "id");
				SFSObject r = new SFSObject();
				if (p.Chips.ContainsKey(chip))
				{
					int scrap = ConfigTable.Int(ConfigTable.Get("configBreakChip").Find("level", 1), "scrap" + rarityName[rarity]);
					p.Scrap += scrap;
					SFSObject conv = new SFSObject();
					conv.PutInt("chipConverted", chip);
					conv.PutInt("scrapReward", scrap);
					r.PutSFSObject("scrapConverted", conv);
				}
				else
				{
					p.Chips[chip] = 1;
					r.PutInt("newChip", chip);
				}
				rewards.AddSFSObject(r);
			}
			return rewards;
		}

		// [bool teamMode, bool customMode, uids, kills, max kill streaks, assists, minutes, results (team modes)].
		void RewardMatch(ISFSArray body)
		{
			bool teamMode = body.GetBool(0);
			ISFSArray uids = body.GetSFSArray(2), kills = body.GetSFSArray(3), assists = body.GetSFSArray(5), minutes = body.GetSFSArray(6), results = body.GetSFSArray(7);
			ConfigTable levels = ConfigTable.Get("configLevel");
			for (int i = 0; i < uids.Size(); i++)
			{
				if (!Profiles.TryGetValue(uids.GetUtfString(i), out Profile p)) continue;
				// Team modes send each player's result; in a deathmatch the list comes ranked, and the first three win.
				bool win = teamMode ? i < results.Size() && results.GetByte(i) == RESULT_WIN : i <= 2;
				bool draw = teamMode && i < results.Size() && results.GetByte(i) == RESULT_DRAW;
				int k = kills.GetShort(i), a = assists.GetShort(i), m = minutes.GetShort(i);
				int exp = k * ExpPerKill + a * ExpPerAssist + m * ExpPerMinute + (win ? ExpWinBonus : draw ? ExpWinBonus / 2 : 0);
				int coin = k * CoinPerKill + a * CoinPerAssist + m * CoinPerMinute + (win ? CoinWinBonus : draw ? CoinWinBonus / 2 : 0);
				p.Coin += coin;
				p.Exp += exp;
				bool levelUp = false;
				for (var next = levels.Find("lv", p.Level + 1); next != null && p.Exp >= ConfigTable.Int(next, "expRequired"); next = levels.Find("lv", p.Level + 1))
				{
					p.Exp -= ConfigTable.Int(next, "expRequired");
					p.Level++;
					p.LootLevelUp++;
					levelUp = true;
				}
				ServerUser u = FindUser(p.Name);
				if (u == null) continue;
				if (levelUp) SetUserVars(u, true, "LEVEL", p.Level);
				SFSArray h = new SFSArray();
				h.AddBool(false);
				h.AddInt(SUCCESS);
				h.AddInt(MESSAGE_REWARD_MATCH);
				SFSArray d = new SFSArray();
				d.AddInt(exp);
				d.AddInt(p.Exp);
				d.AddInt(coin);
				d.AddInt(p.Coin);
				d.AddInt(p.Level);
				d.AddInt(p.LootLevelUp);
				d.AddBool(levelUp);
				SFSObject o = new SFSObject();
				o.PutSFSArray("$H", h);
				o.PutSFSArray("$D", d);
				Reply(u, "$SG", o);
			}
		}
	}
}
