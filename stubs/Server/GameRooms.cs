// Stand-in for the game's SmartFox server extension (not available here): the plain extension commands
// (custom rooms, quick play, teams, maps, match start, rejoin, ping, getConfigs) and the match rooms'
// life: seats (room variable listPlayerInRoom), user variables team/car_chosen/support_skill, and the
// start of a match (UNet host/port, then the prepare countdown on the server's clock).
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace StandInServer
{
	public partial class SfsServer
	{
		public static string UnetHost = "127.0.0.1";
		public static int FirstUnetPort = 7777;
		public static int GameRoomMaxUsers = 6;
		// Seconds of the prepare-battle countdown before the clients load the map.
		public static int PrepareSeconds = 15;
		// A quick-play room starts with this many players, or after QuickPlayMaxWaitSeconds with at least one.
		public static int QuickPlayMinPlayers = 2;
		public static double QuickPlayMaxWaitSeconds = 10;
		public static int CustomMinPlayers = 2;

		static readonly HashSet<int> usedUnetPorts = new HashSet<int>();
		static readonly string[] customGroups = { "customsolo", "customteam", "customteamcapture" };
		// The map each custom room type opens on, as the game's room creation screen pairs them.
		static readonly int[] defaultMapOfType = { 2, 0, 1 };

		// ExtensionCode (quickPlay) and GameResponseCode (custom rooms) of the game.
		const int JOIN_EXIST_ROOM = 1, JOIN_WAITING_ROOM = 2, CREATE_WAITING_ROOM = 3;
		const int SOMETHING_WRONG = 1, NOT_ENOUGH_PLAYER = 2, TEAMS_NOT_BALANCED = 3, ALREADY_SIT = 4, TEAMS_NOT_SAME_SIZE = 5;

		// The command line a dedicated match server for the room on this UNet port is started with, or null.

		static SFSObject Code(int code)
		{
			SFSObject o = new SFSObject();
			o.PutInt("code", code);
			return o;
		}

		static int MapCount()
		{
			ConfigTable maps = ConfigTable.Get("configMaps");
			return maps.Rows.Count > 0 ? maps.Rows.Count : 3;
		}

		void HandleCommand(ServerUser u, string cmd, ISFSObject p)
		{
			ServerRoom r = u.GameRoom;
			int car = p.GetInt("car_chosen"), skill = p.GetInt("support_skill");
			int code;
			switch (cmd)
			{
				case "getCustomRooms":
					SFSObject list = Code(0);
					SFSArray arr = new SFSArray();
					foreach (ServerRoom x in Rooms) if (x.IsCustom) arr.AddSFSObject(RoomInfo(x, 0));
					list.PutSFSArray("arrRooms", arr);
					Reply(u, cmd, list);
					break;

				case "createCustomRoom":
					int type = p.GetInt("TypeRoom");
					int mapId = type >= 0 && type < 3 ? (p.ContainsKey("MapId") ? p.GetInt("MapId") : defaultMapOfType[type]) : -1;
					if (u.IsMatchServer || r != null || mapId < 0 || mapId >= MapCount())
					{
						Reply(u, cmd, Code(SOMETHING_WRONG));
						break;
					}
					ServerRoom created = CreateGameRoom(customGroups[type], mapId, p.ContainsKey("Pass") ? p.GetUtfString("Pass") : null, u);
					Reply(u, cmd, Code(0));
					JoinGameRoom(u, created, car, skill);
					foreach (ServerUser x in Users) if (!x.IsMatchServer) Reply(x, "customRoomAdded", RoomInfo(created, 0));
					break;

				case "joinCustomRoom":
					ServerRoom target = FindRoom(p.GetInt("RoomID"));
					bool locked = target != null && !string.IsNullOrEmpty(target.Password);
					if (target == null || !target.IsCustom) code = 105;
					else if (target.HasUser(u)) code = 98;
					else if (target.Started) code = 102;
					else if (locked && !p.ContainsKey("Pass")) code = 103;
					else if (locked && p.GetUtfString("Pass") != target.Password) code = 104;
					else if (u.IsMatchServer || r != null || target.Players.Count >= target.MaxUsers) code = 105;
					else code = 0;
					Reply(u, cmd, Code(code));
					if (code == 0) JoinGameRoom(u, target, car, skill);
					break;

				case "quickPlay":
					if (u.IsMatchServer || r != null)
					{
						Reply(u, cmd, Code(105));
						break;
					}
					code = JOIN_WAITING_ROOM;
					ServerRoom quick = Rooms.Find(x => x.GroupId == "quicksolo" && !x.Started && x.Players.Count < x.MaxUsers);
					if (quick == null)
					{
						code = JOIN_EXIST_ROOM;
						quick = Rooms.Find(x => x.GroupId == "quicksolo" && x.Started && !x.Ended && x.Players.Count > 0 && x.Players.Count < x.MaxUsers);
					}
					if (quick == null)
					{
						code = CREATE_WAITING_ROOM;
						quick = CreateGameRoom("quicksolo", Rng.Next(MapCount()), null, u);
					}
					Reply(u, cmd, Code(code));
					JoinGameRoom(u, quick, car, skill);
					TickRoom(quick, Now);
					break;

				case "changeTeam":
					int slot = p.GetInt("slotId");
					if (r == null || !r.IsCustom || !r.IsTeam || r.Started || !r.Slots.ContainsKey(u) || slot < 0 || slot >= r.MaxUsers) code = SOMETHING_WRONG;
					else if (r.Slots.ContainsValue(slot)) code = ALREADY_SIT;
					else code = 0;
					Reply(u, cmd, Code(code));
					if (code != 0) break;
					r.Slots[u] = slot;
					SetUserVars(u, true, "team", slot % 2);
					SetRoomVars(r, "listPlayerInRoom", SlotList(r));
					break;

				case "changeMap":
					int newMap = p.GetInt("mapId");
					code = r == null || !r.IsCustom || r.Started || r.StringVar("creator") != u.Name || newMap < 0 || newMap >= MapCount() ? SOMETHING_WRONG : 0;
					Reply(u, cmd, Code(code));
					if (code == 0) SetRoomVars(r, "mapId", newMap);
					break;

				case "startGameCustomRoom":
					int teamA = r == null ? 0 : r.Slots.Values.Count(s => s % 2 == 0);
					int teamB = r == null ? 0 : r.Slots.Values.Count(s => s % 2 == 1);
					bool noBalance = p.GetBool("teamNoBalance");
					if (r == null || !r.IsCustom || r.Started || r.StringVar("creator") != u.Name) code = SOMETHING_WRONG;
					else if (r.Players.Count < CustomMinPlayers) code = NOT_ENOUGH_PLAYER;
					else if (r.IsTeam && r.Players.Count > 1 && (teamA == 0 || teamB == 0)) code = TEAMS_NOT_BALANCED;
					else if (r.IsTeam && teamA != teamB && !noBalance) code = TEAMS_NOT_SAME_SIZE;
					else code = 0;
					Reply(u, cmd, Code(code));
					if (code == 0) StartGame(r, r.IsTeam && teamA != teamB);
					break;

				case "rejoinRoom":
					ServerRoom old = FindRoom(p.GetInt("roomId"));
					if (old == null || !old.IsGame) code = 100;
					else if (old.HasUser(u)) code = 0;
					else if (u.IsMatchServer || r != null || old.Ended || old.Players.Count >= old.MaxUsers) code = 101;
					else code = 0;
					Reply(u, cmd, Code(code));
					if (code == 0 && !old.HasUser(u)) JoinGameRoom(u, old, u.IntVar("car_chosen"), u.IntVar("support_skill"));
					break;

				case "customPingPong":
					Reply(u, cmd, Code(0));
					break;

				case "getConfigs":
					Reply(u, cmd, GameConfigs());
					break;
			}
		}

		ISFSObject RoomInfo(ServerRoom r, int code)
		{
			SFSObject o = Code(code);
			o.PutInt("roomId", r.Id);
			o.PutInt("mapId", r.IntVar("mapId"));
			o.PutInt("countUserInRoom", r.Players.Count);
			o.PutInt("maxUsers", r.MaxUsers);
			o.PutBool("passProtected", !string.IsNullOrEmpty(r.Password));
			o.PutUtfString("groupId", r.GroupId);
			o.PutUtfString("roomTitle", r.Title);
			return o;
		}

		ServerRoom CreateGameRoom(string groupId, int mapId, string password, ServerUser creator)
		{
			// Named by id; the game's buddy code recognises custom rooms by "Custom" in their names.
			ServerRoom r = CreateRoom((groupId == "quicksolo" ? "QuickRoom_" : "CustomRoom_") + nextRoomId, groupId, true, password, GameRoomMaxUsers);
			r.Title = (creator.Profile != null ? creator.Profile.Nickname : creator.Name) + "'s room";
			SetRoomVars(r, "mapId", mapId, "gameStarted", false, "prepareBattle", false, "roomInstanced", false,
				"listPlayerInRoom", new SFSArray(), "creator", r.IsCustom ? creator.Name : null);
			return r;
		}

		// Seats a player (team rooms fill the smaller team: even seats team A, odd seats team B) and joins it.
		void JoinGameRoom(ServerUser u, ServerRoom r, int car, int skill)
		{
			int countA = r.Slots.Values.Count(s => s % 2 == 0), countB = r.Slots.Count - countA;
			int parity = r.IsTeam && countB < countA ? 1 : 0;
			int slot = Enumerable.Range(0, r.MaxUsers).Where(s => !r.Slots.ContainsValue(s))
				.OrderBy(s => r.IsTeam && s % 2 != parity ? 1 : 0).ThenBy(s => s).DefaultIfEmpty(-1).First();
			if (slot < 0) return;
			r.Slots[u] = slot;
			SetUserVars(u, false, "car_chosen", car, "support_skill", skill, "team", slot % 2);
			Join(u, r, false);
			SetRoomVars(r, "listPlayerInRoom", SlotList(r));
			SetUserVars(u, true, "car_chosen", car, "support_skill", skill, "team", slot % 2);
		}

		static SFSArray SlotList(ServerRoom r)
		{
			SFSArray a = new SFSArray();
			foreach (var kv in r.Slots.OrderBy(kv => kv.Value))
			{
				SFSObject o = new SFSObject();
				o.PutByte("slot", (byte)kv.Value);
				o.PutInt("level", kv.Key.IntVar("LEVEL"));
				o.PutUtfString("nickname", kv.Key.Vars.TryGetValue("NICK_NAME", out var nick) ? nick.GetStringValue() : kv.Key.Name);
				o.PutUtfString("uid", kv.Key.Name);
				a.AddSFSObject(o);
			}
			return a;
		}

		// A game room goes when nobody is left in it (the match server, a spectator, leaves after the last player).
		void OnLeftGameRoom(ServerUser u, ServerRoom r)
		{
			bool wasPlayer = r.Slots.Remove(u);
			if (r.Players.Count == 0 && r.Spectators.Count == 0)
			{
				RemoveRoom(r);
				return;
			}
			if (!wasPlayer || r.Players.Count == 0) return;
			bool wasCreator = r.StringVar("creator") == u.Name;
			SetRoomVars(r, "listPlayerInRoom", SlotList(r), "creator", wasCreator ? r.Players[0].Name : r.StringVar("creator"));
		}

		void StartGame(ServerRoom r, bool teamNoBalance)
		{
			int port = FirstUnetPort;
			while (usedUnetPorts.Contains(port)) port++;
			usedUnetPorts.Add(port);
			r.UnetPort = port;
			r.Started = true;
			r.Countdown = PrepareSeconds;
			r.NextCountdownAt = Now + 1;
			SetRoomVars(r, "host", UnetHost, "port", port, "teamNoBalance", teamNoBalance, "gameStarted", true,
				"roomInstanced", true, "prepareBattle", true, "timeCountdown", r.Countdown);
		}

		void TickRoom(ServerRoom r, double now)
		{
			if (!r.IsGame || r.Removed) return;
			if (!r.Started)
			{
				if (r.GroupId == "quicksolo" && r.Players.Count > 0 && (r.Players.Count >= QuickPlayMinPlayers || now - r.CreatedAt >= QuickPlayMaxWaitSeconds))
					StartGame(r, false);
				return;
			}
			if (!r.BoolVar("prepareBattle") || now < r.NextCountdownAt) return;
			while (r.Countdown > 0 && now >= r.NextCountdownAt)
			{
				r.Countdown--;
				r.NextCountdownAt += 1;
			}
			if (r.Countdown > 0) SetRoomVars(r, "timeCountdown", r.Countdown);
			else SetRoomVars(r, "timeCountdown", 0, "prepareBattle", false);
		}

		// The match server's balancing tables (getConfigs): key, table, then column:type (s utf, i int, f float,
		// h short, b byte, t bool as utf "true"/"false"); a table that is not there is left out.
		static readonly string[][] configSpecs =
		{
			new[] { "ConfigSpecialSkill", "configSpecialSkill", "name:s", "maxStack:i", "timeUseCoolDown:i", "timeStackCoolDown:i", "speed:f",
				"kineticDamage:i", "burningDamage:i", "explosiveDamage:i", "powerImpact:i", "radiusImpact:f", "upwardsModifier:f",
				"durationEffect:f", "slowPercent:f", "timeDestroy:f" },
			new[] { "ConfigGun", "configGun", "name:s", "iconName:s", "gunPrefab:s", "bulletPrefab:s", "timeBulletCooldown:f",
				"timeMuzzleCooldown:f", "speed:f", "maxAmmo:i", "kineticDamage:i", "burningDamage:i", "explosiveDamage:i",
				"powerImpact:i", "radiusImpact:f", "upwardsModifier:f", "followTarget:t", "isGrenadeType:t" },
			new[] { "ConfigStats", "configStats", "id:i", "maxHP:i", "maxSpeed:i", "maxSteerAngle:f", "maxSteerAngleAtHighestSpeed:f",
				"steerAngleAtHighestSpeed:f", "engineTorque:f", "antiRollForce:f", "jumpForce:f" },
			new[] { "ConfigCapturePoint", "configCapturePoint", "timeRequireCapture:f", "timeStopCaptured:f", "timeCountUp:f" },
			new[] { "ConfigItem", "configItem", "id:h", "hpRestore:h", "armorGuard:h", "highDamage:f", "amount:b", "duration:f" },
		};

		static ISFSObject GameConfigs()
		{
			SFSObject o = Code(0);
			foreach (string[] spec in configSpecs)
			{
				ConfigTable t = ConfigTable.Get(spec[1]);
				if (t.Rows.Count == 0) continue;
				SFSArray arr = new SFSArray();
				foreach (Dictionary<string, string> row in t.Rows)
				{
					SFSObject e = new SFSObject();
					for (int i = 2; i < spec.Length; i++)
					{
						string col = spec[i].Split(':')[0];
						switch (spec[i].Split(':')[1])
						{
							case "s": e.PutUtfString(col, ConfigTable.Str(row, col)); break;
							case "i": e.PutInt(col, ConfigTable.Int(row, col)); break;
							case "f": e.PutFloat(col, (float)ConfigTable.Num(row, col)); break;
							case "h": e.PutShort(col, (short)ConfigTable.Int(row, col)); break;
							case "b": e.PutByte(col, (byte)ConfigTable.Int(row, col)); break;
							case "t": e.PutUtfString(col, ConfigTable.Num(row, col) != 0 ? "true" : "false"); break;
						}
					}
					arr.AddSFSObject(e);
				}
				o.PutSFSArray(spec[0], arr);
			}
			return o;
		}
	}
}
