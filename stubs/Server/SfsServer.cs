// Stand-in for the game's SmartFox server (not available here; this is not that server): one zone per
// port in this process, with users, rooms and groups, room and user variables, public and private messages,
// invitations and buddies, and its operator's actions (drop a user, admin message). Clients (Sfs2X.SmartFox)
// reach it in-process; each request is handled inside SmartFox.Send and its answers are queued on the
// clients. There is no thread: timers advance on the server's clock whenever a client sends or processes
// events. The game's extension is in GameRooms.cs (plain commands) and GameAccount.cs ($SG requests and
// messages); a match server's room in MatchServer.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Requests.Game;

namespace StandInServer
{
	public partial class SfsServer
	{
		// The server's clock in seconds. Null: wall time. The host may set it to Unity's Time.
		public static Func<double> Clock;
		// Password of a dedicated match server's login ("<room>_<port>").
		public static string MatchServerSecret = "stand-in-secret";
		public static Random Rng = new Random();

		static readonly Dictionary<int, SfsServer> servers = new Dictionary<int, SfsServer>();
		static readonly Stopwatch watch = Stopwatch.StartNew();

		public static double Now { get { return Clock != null ? Clock() : watch.Elapsed.TotalSeconds; } }

		public static SfsServer GetOrStart(int port)
		{
			if (!servers.TryGetValue(port, out SfsServer s)) servers[port] = s = new SfsServer(port);
			return s;
		}

		public static SfsServer Find(int port) { servers.TryGetValue(port, out SfsServer s); return s; }

		// Drops every server of this process (their clients lose the connection) and the cached data tables.
		public static void ResetAll()
		{
			foreach (SfsServer s in new List<SfsServer>(servers.Values))
				foreach (SmartFox c in new List<SmartFox>(s.clients)) c.Lost("manual");
			servers.Clear();
			usedUnetPorts.Clear();
			nextUnetId = 1;
			ConfigTable.ClearCache();
		}

		public readonly int Port;
		public string Zone = "BaseExample";
		public readonly List<ServerUser> Users = new List<ServerUser>();
		public readonly List<ServerRoom> Rooms = new List<ServerRoom>();
		public readonly Dictionary<string, Profile> Profiles = new Dictionary<string, Profile>();
		readonly Dictionary<string, BuddyState> buddyStates = new Dictionary<string, BuddyState>();
		readonly List<ServerInvitation> invitations = new List<ServerInvitation>();
		readonly List<SmartFox> clients = new List<SmartFox>();
		int nextUserId = 1, nextRoomId = 1, nextInvitationId = 1;

		SfsServer(int port)
		{
			Port = port;
			CreateRoom("The Lobby", "lobby", false, null, 1000);
		}

		public ServerUser FindUser(string name) { return Users.Find(u => u.Name == name); }
		public ServerRoom FindRoom(int id) { return Rooms.Find(r => r.Id == id); }
		public ServerRoom FindRoom(string name) { return Rooms.Find(r => r.Name == name); }

		public BuddyState Buddies(string name)
		{
			if (!buddyStates.TryGetValue(name, out BuddyState b)) buddyStates[name] = b = new BuddyState();
			return b;
		}

		ServerRoom CreateRoom(string name, string groupId, bool isGame, string password, int maxUsers)
		{
			ServerRoom r = new ServerRoom { Id = nextRoomId++, Name = name, GroupId = groupId, IsGame = isGame, Password = password, MaxUsers = maxUsers, MaxSpectators = isGame ? 4 : 0, CreatedAt = Now };
			// This method itself sends no ROOM_ADD to users subscribed to the room's group, unlike
			// SmartFoxServer, which announces a new room to them when it is created.
			Rooms.Add(r);
			return r;
		}

		static void Push(ServerUser to, string type, params object[] keyValues)
		{
			to.Client?.Push(type, keyValues);
		}

		// Answer of the extension to one user.
		static void Reply(ServerUser to, string cmd, ISFSObject data)
		{
			Push(to, SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", data);
		}

		public void Tick()
		{
			double now = Now;
			foreach (ServerRoom r in Rooms.ToArray()) TickRoom(r, now);
			foreach (ServerInvitation inv in invitations.ToArray())
				if (now >= inv.ExpiresAt)
				{
					invitations.Remove(inv);
					Push(inv.Inviter, SFSEvent.INVITATION_REPLY, "invitee", inv.Invitee, "reply", InvitationReply.EXPIRED, "data", null);
				}
		}

		internal void Handle(SmartFox client, IRequest request)
		{
			ServerUser u = Users.Find(x => x.Client == client);
			if (request is LoginRequest login) { Login(client, login); return; }
			// The lag value is always 0 here, whereas the SmartFox client measures it from the
			// ping round trip.
			if (request is PingPongRequest) { client.Push(SFSEvent.PING_PONG, "lagValue", 0); return; }
			if (u == null) return;
			switch (request)
			{
				case LogoutRequest _:
					RemoveUser(u);
					client.Push(SFSEvent.LOGOUT, "zoneName", Zone);
					break;
				case JoinRoomRequest join: JoinRequest(u, join); break;
				case LeaveRoomRequest leave:
					ServerRoom lr = leave.Room is SFSRoom v ? v.sr : Last(u);
					if (lr != null && lr.HasUser(u)) Leave(u, lr);
					break;
				case ExtensionRequest ext:
					if (ext.Command == "$SG") HandleSG(u, ext.Params);
					else HandleCommand(u, ext.Command, ext.Params);
					break;
				case PublicMessageRequest pm:
					ServerRoom pr = pm.TargetRoom is SFSRoom t ? t.sr : Last(u);
					if (pr != null && pr.HasUser(u))
						foreach (ServerUser x in pr.AllUsers)
							Push(x, SFSEvent.PUBLIC_MESSAGE, "room", pr, "sender", u, "message", pm.Message, "data", pm.Params);
					break;
				case PrivateMessageRequest prm:
					ServerUser to = Users.Find(x => x.Id == prm.RecipientId);
					if (to != null)
						foreach (ServerUser x in to == u ? new[] { u } : new[] { to, u })
							Push(x, SFSEvent.PRIVATE_MESSAGE, "sender", u, "message", prm.Message, "data", prm.Params);
					break;
				case SetUserVariablesRequest suv:
					List<object> nv = new List<object>();
					foreach (UserVariable var in suv.UserVariables) { nv.Add(var.Name); nv.Add(var.Value); }
					SetUserVars(u, true, nv.ToArray());
					break;
				case SubscribeRoomGroupRequest sub:
					if (!client.SubscribedGroups.Add(sub.GroupId))
						Push(u, SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, "groupId", sub.GroupId, "errorMessage", "Group already subscribed: " + sub.GroupId);
					else
					{
						List<Room> rooms = new List<Room>();
						foreach (ServerRoom r in Rooms) if (r.GroupId == sub.GroupId) rooms.Add(client.View(r));
						Push(u, SFSEvent.ROOM_GROUP_SUBSCRIBE, "groupId", sub.GroupId, "newRooms", rooms);
					}
					break;
				case UnsubscribeRoomGroupRequest unsub:
					if (!client.SubscribedGroups.Remove(unsub.GroupId))
						Push(u, SFSEvent.ROOM_GROUP_UNSUBSCRIBE_ERROR, "groupId", unsub.GroupId, "errorMessage", "Group not subscribed: " + unsub.GroupId);
					else
						Push(u, SFSEvent.ROOM_GROUP_UNSUBSCRIBE, "groupId", unsub.GroupId);
					break;
				case InviteUsersRequest inv: Invite(u, inv); break;
				case InvitationReplyRequest rep: InvitationReplied(u, rep); break;
				case InitBuddyListRequest _:
					BuddyState mine = Buddies(u.Name);
					List<Buddy> list = new List<Buddy>();
					foreach (string n in mine.Buddies) list.Add(client.ViewBuddy(n));
					Push(u, SFSBuddyEvent.BUDDY_LIST_INIT, "buddyList", list, "myVariables", new List<BuddyVariable>(mine.Vars.Values));
					break;
				case AddBuddyRequest add:
					BuddyState my = Buddies(u.Name);
					if (add.BuddyName == u.Name || my.Buddies.Contains(add.BuddyName) || !buddyStates.ContainsKey(add.BuddyName))
						Push(u, SFSBuddyEvent.BUDDY_ERROR, "errorMessage", "Cannot add buddy: " + add.BuddyName);
					else
					{
						my.Buddies.Add(add.BuddyName);
						Push(u, SFSBuddyEvent.BUDDY_ADD, "buddy", client.ViewBuddy(add.BuddyName));
					}
					break;
				case GoOnlineRequest online:
					Buddies(u.Name).Online = online.Online;
					Push(u, SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, "buddy", null, "isItMe", true);
					NotifyWatchers(u.Name, SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE);
					break;
			}
		}

		// Tells every online user who has this name in their buddy list.
		void NotifyWatchers(string name, string type, params object[] more)
		{
			foreach (ServerUser x in Users)
				if (x.Name != name && Buddies(x.Name).Buddies.Contains(name))
				{
					List<object> kv = new List<object> { "buddy", x.Client.ViewBuddy(name), "isItMe", false };
					kv.AddRange(more);
					Push(x, type, kv.ToArray());
				}
		}

		static ServerRoom Last(ServerUser u) { return u.Rooms.Count > 0 ? u.Rooms[u.Rooms.Count - 1] : null; }

		void Login(SmartFox client, LoginRequest req)
		{
			string zone = string.IsNullOrEmpty(req.ZoneName) ? client.Config?.Zone : req.ZoneName;
			string name = string.IsNullOrEmpty(req.UserName) ? "Guest#" + nextUserId : req.UserName;
			bool matchServer = !string.IsNullOrEmpty(req.Password);
			string error = null;
			if (Users.Exists(x => x.Client == client)) error = "Already logged in";
			else if (!string.IsNullOrEmpty(zone) && zone != Zone) error = "Zone not found: " + zone;
			else if (matchServer && req.Password != MatchServerSecret) error = "Wrong password for " + name;
			else if (FindUser(name) != null) error = "User already logged in: " + name;
			if (error != null)
			{
				// Every login failure carries error code 1 here, whereas SmartFoxServer sends a
				// different code for each kind of failure.
				client.Push(SFSEvent.LOGIN_ERROR, "errorMessage", error, "errorCode", (short)1);
				return;
			}
			ServerUser u = new ServerUser { Id = nextUserId++, Name = name, Client = client, IsMatchServer = matchServer };
			Users.Add(u);
			client.Me = u;
			string nick = name;
			if (!matchServer)
			{
				u.Profile = GetProfile(name, req.Params);
				nick = u.Profile.Nickname;
			}
			SetUserVars(u, false, "NICK_NAME", nick, "LEVEL", u.Profile != null ? u.Profile.Level : 0);
			Buddies(name).Vars[BuddyState.NICKNAME] = new SFSBuddyVariable(BuddyState.NICKNAME, nick);
			Push(u, SFSEvent.LOGIN, "user", u, "zone", Zone, "data", new SFSObject());
		}

		internal void Connect(SmartFox client) { clients.Add(client); }

		internal void Disconnect(SmartFox client)
		{
			clients.Remove(client);
			ServerUser u = Users.Find(x => x.Client == client);
			if (u != null) RemoveUser(u);
		}

		// The operator's actions: drop a user's connection with a reason ("kick", "idle"), and tell every user a message.
		public void Kick(string userName, string reason)
		{
			SmartFox c = FindUser(userName)?.Client;
			if (c == null) return;
			Disconnect(c);
			c.Lost(reason);
		}

		public void AdminMessage(string message)
		{
			foreach (ServerUser x in Users) Push(x, SFSEvent.ADMIN_MESSAGE, "sender", null, "message", message, "data", new SFSObject());
		}

		void RemoveUser(ServerUser u)
		{
			foreach (ServerRoom r in u.Rooms.ToArray()) Leave(u, r, false);
			Users.Remove(u);
			invitations.RemoveAll(i => i.Inviter == u || i.Invitee == u);
			if (u.Client != null && u.Client.Me == u) u.Client.Me = null;
			BuddyState b = Buddies(u.Name);
			if (b.Online)
			{
				b.Online = false;
				NotifyWatchers(u.Name, SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE);
			}
		}

		void JoinRequest(ServerUser u, JoinRoomRequest req)
		{
			ServerRoom r = (req.Id is int id ? FindRoom(id) : FindRoom(req.Id as string)) ?? MatchServerRoom(u, req.Id, req.Password);
			string error = null;
			if (r == null) error = "Room not found: " + req.Id;
			else if (r.HasUser(u)) error = "Room already joined: " + r.Name;
			else if (!string.IsNullOrEmpty(r.Password) && r.Password != req.Password) error = "Wrong password for room " + r.Name;
			bool spect = r != null && r.IsGame && (req.AsSpectator || u.IsMatchServer);
			if (error == null && (spect ? r.Spectators.Count >= r.MaxSpectators : r.Players.Count >= r.MaxUsers)) error = "Room is full: " + r.Name;
			if (error != null)
			{
				// As with login, every join failure gets error code 1 here, whereas SmartFoxServer
				// uses a distinct code for each kind of failure.
				Push(u, SFSEvent.ROOM_JOIN_ERROR, "errorMessage", error, "errorCode", (short)1);
				return;
			}
			ServerRoom leave = req.RoomIdToLeave == JoinRoomRequest.LEAVE_LAST ? Last(u) : req.RoomIdToLeave.HasValue ? FindRoom(req.RoomIdToLeave.Value) : null;
			if (r.IsGame && !spect) JoinGameRoom(u, r, u.IntVar("car_chosen"), u.IntVar("support_skill"));
			else Join(u, r, spect);
			if (leave != null && leave != r && leave.HasUser(u)) Leave(u, leave);
		}

		void Join(ServerUser u, ServerRoom r, bool spectator)
		{
			(spectator ? r.Spectators : r.Players).Add(u);
			u.Rooms.Add(r);
			Push(u, SFSEvent.ROOM_JOIN, "room", r);
			foreach (ServerUser x in r.AllUsers)
				if (x != u) Push(x, SFSEvent.USER_ENTER_ROOM, "user", u, "room", r);
			BuddyState b = Buddies(u.Name);
			if (b.Online && !u.IsMatchServer)
			{
				const string LAST_ROOM = "BuddyLastJoinRoomName";
				b.Vars[LAST_ROOM] = new SFSBuddyVariable(LAST_ROOM, r.Name);
				NotifyWatchers(u.Name, SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, "changedVars", new ArrayList { LAST_ROOM });
			}
		}

		void Leave(ServerUser u, ServerRoom r, bool notifySelf = true)
		{
			if (!r.HasUser(u)) return;
			foreach (ServerUser x in r.AllUsers)
				if (x != u || notifySelf) Push(x, SFSEvent.USER_EXIT_ROOM, "user", u, "room", r);
			r.Players.Remove(u);
			r.Spectators.Remove(u);
			u.Rooms.Remove(r);
			if (r.IsGame) OnLeftGameRoom(u, r);
		}

		void RemoveRoom(ServerRoom r)
		{
			// No ROOM_REMOVE is pushed here, unlike SmartFoxServer, which tells group subscribers
			// when a room goes away; only custom rooms get the extension's customRoomRemoved
			// reply, and only users that are not match servers receive it.
			Rooms.Remove(r);
			r.Removed = true;
			usedUnetPorts.Remove(r.UnetPort);
			if (r.IsCustom)
			{
				SFSObject o = new SFSObject();
				o.PutInt("code", 0);
				o.PutInt("roomId", r.Id);
				foreach (ServerUser x in Users) if (!x.IsMatchServer) Reply(x, "customRoomRemoved", o);
			}
		}

		// Sets room variables (name, value, name, value, ...; a null value deletes) and tells the room's users.
		public void SetRoomVars(ServerRoom r, params object[] nameValues)
		{
			ArrayList changed = new ArrayList();
			for (int i = 0; i + 1 < nameValues.Length; i += 2)
			{
				string n = (string)nameValues[i];
				if (nameValues[i + 1] == null) r.Vars.Remove(n);
				else r.Vars[n] = new SFSRoomVariable(n, nameValues[i + 1]);
				changed.Add(n);
			}
			foreach (ServerUser x in r.AllUsers) Push(x, SFSEvent.ROOM_VARIABLES_UPDATE, "room", r, "changedVars", changed);
		}

		// Sets user variables; with notify, the user and everyone sharing a room with it are told.
		public void SetUserVars(ServerUser u, bool notify, params object[] nameValues)
		{
			ArrayList changed = new ArrayList();
			for (int i = 0; i + 1 < nameValues.Length; i += 2)
			{
				string n = (string)nameValues[i];
				if (nameValues[i + 1] == null) u.Vars.Remove(n);
				else u.Vars[n] = new SFSUserVariable(n, nameValues[i + 1]);
				changed.Add(n);
			}
			if (!notify) return;
			List<ServerUser> told = new List<ServerUser> { u };
			foreach (ServerRoom r in u.Rooms)
				foreach (ServerUser x in r.AllUsers)
					if (!told.Contains(x)) told.Add(x);
			foreach (ServerUser x in told) Push(x, SFSEvent.USER_VARIABLES_UPDATE, "user", u, "changedVars", changed);
		}

		void Invite(ServerUser u, InviteUsersRequest req)
		{
			foreach (object o in req.InvitedUsers)
			{
				ServerUser to = o is SFSUser v ? v.su : o is string n ? FindUser(n) : null;
				if (to == null || to == u || !Users.Contains(to)) continue;
				ServerInvitation inv = new ServerInvitation { Id = nextInvitationId++, Inviter = u, Invitee = to, Params = req.Params ?? new SFSObject(), ExpiresAt = Now + req.SecondsForAnswer };
				invitations.Add(inv);
				SFSInvitation view = new SFSInvitation(to.Client.View(u), to.Client.View(to), req.SecondsForAnswer, inv.Params) { Id = inv.Id };
				Push(to, SFSEvent.INVITATION, "invitation", view);
			}
		}

		void InvitationReplied(ServerUser u, InvitationReplyRequest req)
		{
			ServerInvitation inv = invitations.Find(i => req.Invitation != null && i.Id == req.Invitation.Id && i.Invitee == u);
			if (inv == null)
			{
				Push(u, SFSEvent.INVITATION_REPLY_ERROR, "errorMessage", "Invitation not found or expired", "errorCode", (short)1);
				return;
			}
			invitations.Remove(inv);
			Push(inv.Inviter, SFSEvent.INVITATION_REPLY, "invitee", u, "reply", req.Reply, "data", req.Params as SFSObject);
		}
	}
}
