// Stand-in for the SmartFox 2X client's entities and managers (the client library is not available here):
// each client sees users, rooms and buddies through its own view objects (one per entity, so == compares
// as the real client's cached entities do), which read the stand-in server's state in this process.
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using StandInServer;

namespace Sfs2X.Entities
{
	/// <summary>
	/// The SmartFox client's User has further members, such as IsPlayer, IsSpectator, PlayerId and
	/// privilege checks; this stub's User has only these six.
	/// </summary>
	public interface User
	{
		int Id { get; }
		string Name { get; }
		bool IsItMe { get; }
		UserVariable GetVariable(string varName);
		bool ContainsVariable(string name);
		bool IsJoinedInRoom(Room room);
	}

	public interface Room
	{
		int Id { get; }
		string Name { get; }
		string GroupId { get; }
		bool IsGame { get; }
		bool IsPasswordProtected { get; }
		int UserCount { get; }
		int MaxUsers { get; }
		int SpectatorCount { get; }
		List<User> UserList { get; }
		List<User> PlayerList { get; }
		RoomVariable GetVariable(string name);
		bool ContainsVariable(string name);
		User GetUserByName(string name);
	}

	/// <summary>
	/// The SmartFox client's Buddy also exposes Id, IsOnline, IsBlocked and NickName; this stub's
	/// Buddy has only a name and variables.
	/// </summary>
	public interface Buddy
	{
		string Name { get; }
		BuddyVariable GetVariable(string varName);
	}

	public class SFSUser : User
	{
		internal readonly ServerUser su;
		readonly SmartFox owner;

		internal SFSUser(ServerUser su, SmartFox owner) { this.su = su; this.owner = owner; }

		public int Id { get { return su.Id; } }
		public string Name { get { return su.Name; } }
		public bool IsItMe { get { return owner.Me == su; } }

		public UserVariable GetVariable(string varName) { su.Vars.TryGetValue(varName, out SFSUserVariable v); return v; }
		public bool ContainsVariable(string name) { return su.Vars.ContainsKey(name); }

		public bool IsJoinedInRoom(Room room) { return room is SFSRoom r && r.sr.HasUser(su); }

		public override string ToString() { return "[User: " + Name + ", Id: " + Id + "]"; }
	}

	public class SFSRoom : Room
	{
		internal readonly ServerRoom sr;
		readonly SmartFox owner;

		internal SFSRoom(ServerRoom sr, SmartFox owner) { this.sr = sr; this.owner = owner; }

		public int Id { get { return sr.Id; } }
		public string Name { get { return sr.Name; } }
		public string GroupId { get { return sr.GroupId; } }
		public bool IsGame { get { return sr.IsGame; } }
		public bool IsPasswordProtected { get { return !string.IsNullOrEmpty(sr.Password); } }
		// In a game room the user count is the players; spectators are counted apart.
		public int UserCount { get { return sr.Players.Count; } }
		public int MaxUsers { get { return sr.MaxUsers; } }
		public int SpectatorCount { get { return sr.Spectators.Count; } }

		public List<User> UserList { get { List<User> l = Views(sr.Players); l.AddRange(Views(sr.Spectators)); return l; } }
		public List<User> PlayerList { get { return Views(sr.Players); } }

		List<User> Views(List<ServerUser> users)
		{
			List<User> l = new List<User>();
			foreach (ServerUser u in users) l.Add(owner.View(u));
			return l;
		}

		public RoomVariable GetVariable(string name) { sr.Vars.TryGetValue(name, out SFSRoomVariable v); return v; }
		public bool ContainsVariable(string name) { return sr.Vars.ContainsKey(name); }

		public User GetUserByName(string name)
		{
			foreach (User u in UserList) if (u.Name == name) return u;
			return null;
		}

		public override string ToString() { return "[Room: " + Name + ", Id: " + Id + ", GroupId: " + GroupId + "]"; }
	}

	public class SFSBuddy : Buddy
	{
		readonly SmartFox owner;

		internal SFSBuddy(string name, SmartFox owner) { Name = name; this.owner = owner; }

		public string Name { get; private set; }
		BuddyState State { get { return owner.Server?.Buddies(Name); } }
		public BuddyVariable GetVariable(string varName) { SFSBuddyVariable v = null; State?.Vars.TryGetValue(varName, out v); return v; }

		public override string ToString() { return "[Buddy: " + Name + "]"; }
	}
}

namespace Sfs2X.Entities.Managers
{
	/// <summary>
	/// In the SmartFox client, IRoomManager also declares GetRoomList, GetRoomById and
	/// ContainsRoom; here it holds only GetRoomByName, so GetRoomList is reached only through
	/// SFSRoomManager.
	/// </summary>
	public interface IRoomManager
	{
		Room GetRoomByName(string name);
	}

	/// <summary>
	/// In the SmartFox client, IUserManager also declares GetUserList and GetUserById; here
	/// GetUserList exists only on SFSUserManager and there is no lookup by id.
	/// </summary>
	public interface IUserManager
	{
		User GetUserByName(string userName);
		bool ContainsUser(User user);
	}

	public interface IBuddyManager
	{
		bool Inited { get; }
		bool MyOnlineState { get; }
		string MyNickName { get; }
		Buddy GetBuddyByName(string name);
	}

	// The rooms a client knows: the ones it joined and those of the groups it subscribed.
	public class SFSRoomManager : IRoomManager
	{
		readonly SmartFox owner;
		internal SFSRoomManager(SmartFox owner) { this.owner = owner; }

		public List<Room> GetRoomList()
		{
			List<Room> l = new List<Room>(owner.JoinedRooms);
			if (owner.Server != null)
				foreach (ServerRoom r in owner.Server.Rooms)
					if (owner.SubscribedGroups.Contains(r.GroupId) && !l.Contains(owner.View(r))) l.Add(owner.View(r));
			return l;
		}

		public Room GetRoomByName(string name) { return GetRoomList().Find(r => r.Name == name); }
	}

	// The users a client knows: itself and everyone in a room it joined.
	public class SFSUserManager : IUserManager
	{
		readonly SmartFox owner;
		internal SFSUserManager(SmartFox owner) { this.owner = owner; }

		public List<User> GetUserList()
		{
			List<User> l = new List<User>();
			if (owner.MySelf != null) l.Add(owner.MySelf);
			foreach (Room r in owner.JoinedRooms)
				foreach (User u in r.UserList)
					if (!l.Contains(u)) l.Add(u);
			return l;
		}

		public User GetUserByName(string userName) { return GetUserList().Find(u => u.Name == userName); }
		public bool ContainsUser(User user) { return GetUserList().Contains(user); }
	}

	public class SFSBuddyManager : IBuddyManager
	{
		readonly SmartFox owner;
		internal SFSBuddyManager(SmartFox owner) { this.owner = owner; }

		BuddyState Mine { get { return owner.Me != null ? owner.Server?.Buddies(owner.Me.Name) : null; } }

		public bool Inited { get; internal set; }
		public bool MyOnlineState { get { return Mine != null && Mine.Online; } }
		public string MyNickName { get { SFSBuddyVariable v = null; Mine?.Vars.TryGetValue(BuddyState.NICKNAME, out v); return v?.GetStringValue(); } }

		// The client's own list: what BUDDY_LIST_INIT brought, then each BUDDY_ADD.
		public List<Buddy> BuddyList { get; internal set; } = new List<Buddy>();

		public Buddy GetBuddyByName(string name) { return BuddyList.Find(b => b.Name == name); }
	}
}

namespace Sfs2X.Entities.Invitation
{
	public enum InvitationReply { ACCEPT = 0, REFUSE = 1, EXPIRED = 255 }

	public interface Invitation
	{
		int Id { get; }
		User Inviter { get; }
		User Invitee { get; }
		int SecondsForAnswer { get; }
		ISFSObject Params { get; }
	}

	public class SFSInvitation : Invitation
	{
		public SFSInvitation(User inviter, User invitee, int secondsForAnswer, ISFSObject parameters)
		{
			Inviter = inviter;
			Invitee = invitee;
			SecondsForAnswer = secondsForAnswer;
			Params = parameters ?? new SFSObject();
		}

		public int Id { get; set; }
		public User Inviter { get; private set; }
		public User Invitee { get; private set; }
		public int SecondsForAnswer { get; private set; }
		public ISFSObject Params { get; private set; }
	}
}
