// Stand-in for the game's SmartFox server (not available here): the server-side state of users, rooms,
// buddies, invitations and guest profiles, held in memory.
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace StandInServer
{
	public class ServerUser
	{
		public int Id;
		public string Name;
		public SmartFox Client;
		public bool IsMatchServer;
		public Profile Profile;
		public readonly Dictionary<string, SFSUserVariable> Vars = new Dictionary<string, SFSUserVariable>();
		// Joined rooms, in join order (the last one is the last joined).
		public readonly List<ServerRoom> Rooms = new List<ServerRoom>();

		public ServerRoom GameRoom { get { return Rooms.Find(r => r.IsGame); } }
		public int IntVar(string name) { return Vars.TryGetValue(name, out SFSUserVariable v) ? v.GetIntValue() : 0; }
	}

	public class ServerRoom
	{
		public int Id;
		public string Name;
		public string GroupId;
		public bool IsGame;
		public string Password;
		public string Title;
		public int MaxUsers;
		public int MaxSpectators;
		public readonly List<ServerUser> Players = new List<ServerUser>();
		public readonly List<ServerUser> Spectators = new List<ServerUser>();
		public readonly Dictionary<string, SFSRoomVariable> Vars = new Dictionary<string, SFSRoomVariable>();
		public bool Removed;
		// Seat of each player (listPlayerInRoom); even seats team A, odd seats team B.
		public readonly Dictionary<ServerUser, int> Slots = new Dictionary<ServerUser, int>();

		// Match state (game rooms): created at, started, prepare countdown.
		public double CreatedAt;
		public bool Started;
		// The match host has sent the match's rewards: the room takes no new players.
		public bool Ended;
		public int Countdown;
		public double NextCountdownAt;
		public int UnetPort;

		public bool HasUser(ServerUser u) { return Players.Contains(u) || Spectators.Contains(u); }
		public List<ServerUser> AllUsers { get { List<ServerUser> l = new List<ServerUser>(Players); l.AddRange(Spectators); return l; } }
		public bool IsCustom { get { return GroupId == "customsolo" || GroupId == "customteam" || GroupId == "customteamcapture"; } }
		public bool IsTeam { get { return GroupId != "customsolo"; } }
		public bool BoolVar(string name) { return Vars.TryGetValue(name, out SFSRoomVariable v) && v.GetBoolValue(); }
		public int IntVar(string name) { return Vars.TryGetValue(name, out SFSRoomVariable v) ? v.GetIntValue() : 0; }
		public string StringVar(string name) { return Vars.TryGetValue(name, out SFSRoomVariable v) ? v.GetStringValue() : null; }
	}

	// Buddy-list state of one user name, kept across logins.
	public class BuddyState
	{
		public const string NICKNAME = "$nickName";
		public bool Online;
		public readonly List<string> Buddies = new List<string>();
		public readonly Dictionary<string, SFSBuddyVariable> Vars = new Dictionary<string, SFSBuddyVariable>();
	}

	public class ServerInvitation
	{
		public int Id;
		public ServerUser Inviter;
		public ServerUser Invitee;
		public ISFSObject Params;
		public double ExpiresAt;
	}

	// A guest's account, kept in memory by user name for the life of the server.
	public class Profile
	{
		public string Name;
		public string Nickname;
		public int UnetId;
		public int Coin, Gem, Scrap, Level, Exp;
		public int LootCommon, LootRare, LootLevelUp;
		public int SelectedTableSkill;
		public string LastLoginDay;
		public bool RewardDailyLogin;
		// Skill page id -> "id:level-id:level" ("" none).
		public readonly SortedDictionary<int, string> SkillPages = new SortedDictionary<int, string>();
		// Chip id -> chip level.
		public readonly SortedDictionary<int, int> Chips = new SortedDictionary<int, int>();
		// Car id -> equipped chip ids: [0] body, [1] weapon, [2] special.
		public readonly SortedDictionary<int, List<int>[]> CarChips = new SortedDictionary<int, List<int>[]>();
		public readonly SortedSet<int> OwnedSkins = new SortedSet<int>();

		public ISFSObject ToUserData()
		{
			SFSObject o = new SFSObject();
			o.PutInt("coin", Coin);
			o.PutInt("gem", Gem);
			o.PutInt("scrap", Scrap);
			o.PutInt("level", Level);
			o.PutInt("exp", Exp);
			o.PutInt("unetId", UnetId);
			o.PutInt("lootCommon", LootCommon);
			o.PutInt("lootRare", LootRare);
			o.PutInt("lootLevelUp", LootLevelUp);
			o.PutBool("rewardDailyLogin", RewardDailyLogin);
			o.PutInt("selectedTableSkill", SelectedTableSkill);
			SFSArray pages = new SFSArray();
			foreach (var kv in SkillPages)
			{
				SFSObject p = new SFSObject();
				p.PutInt("tableID", kv.Key);
				p.PutUtfString("skills", kv.Value);
				pages.AddSFSObject(p);
			}
			o.PutSFSArray("skillPages", pages);
			SFSArray chips = new SFSArray();
			foreach (var kv in Chips)
			{
				SFSObject c = new SFSObject();
				c.PutInt("chipID", kv.Key);
				c.PutInt("level", kv.Value);
				chips.AddSFSObject(c);
			}
			o.PutSFSArray("inventoryChip", chips);
			SFSArray cars = new SFSArray();
			foreach (var kv in CarChips)
			{
				SFSObject c = new SFSObject();
				c.PutInt("carID", kv.Key);
				c.PutSFSArray("body", IntArray(kv.Value[0]));
				c.PutSFSArray("weapon", IntArray(kv.Value[1]));
				c.PutSFSArray("special", IntArray(kv.Value[2]));
				cars.AddSFSObject(c);
			}
			o.PutSFSArray("carChip", cars);
			o.PutSFSArray("ownedSkins", IntArray(OwnedSkins));
			return o;
		}

		static SFSArray IntArray(IEnumerable<int> values)
		{
			SFSArray a = new SFSArray();
			foreach (int v in values) a.AddInt(v);
			return a;
		}
	}
}
