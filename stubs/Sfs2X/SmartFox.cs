// Stand-in for the SmartFox 2X client (the client library is not available here): no socket; Connect to
// 127.0.0.1/localhost finds or starts the stand-in server of that port in this process (stubs/Server), any
// other host fails. The server answers each request inside Send and queues events on the clients; only
// ProcessEvents dispatches them, and only then does the client's own view (connected, MySelf, joined rooms)
// change, as the real client does when it handles the server's messages.
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Bitswarm;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Managers;
using Sfs2X.Requests;
using Sfs2X.Util;
using StandInServer;

namespace Sfs2X
{
	public class SmartFox
	{
		// Called with an exception thrown by an event listener (dispatch goes on with the next listener) or by
		// the stand-in server while it handles a request.
		// The host may point it at UnityEngine.Debug.LogException; by default it prints to stderr.
		public static Action<Exception> ListenerError = e => Console.Error.WriteLine("[SFS] listener error: " + e);

		readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
		readonly List<BaseEvent> queue = new List<BaseEvent>();
		readonly Dictionary<ServerUser, SFSUser> userViews = new Dictionary<ServerUser, SFSUser>();
		readonly Dictionary<ServerRoom, SFSRoom> roomViews = new Dictionary<ServerRoom, SFSRoom>();
		readonly Dictionary<string, SFSBuddy> buddyViews = new Dictionary<string, SFSBuddy>();
		readonly List<Room> joinedRooms = new List<Room>();
		readonly BitSwarmClient socket = new BitSwarmClient();

		internal SfsServer Server;
		internal ServerUser Me;
		internal readonly HashSet<string> SubscribedGroups = new HashSet<string>();

		public SmartFox()
		{
			ThreadSafeMode = true;
			RoomManager = new SFSRoomManager(this);
			UserManager = new SFSUserManager(this);
			BuddyManager = new SFSBuddyManager(this);
		}

		public SmartFox(bool debug) : this() { Debug = debug; }

		public bool Debug { get; set; }
		public bool UseBlueBox { get; set; }
		public bool ThreadSafeMode { get; set; }
		public bool IsConnected { get; private set; }
		public bool IsConnecting { get; private set; }
		public ConfigData Config { get; private set; }
		public string CurrentZone { get; private set; }
		public User MySelf { get; private set; }
		public IRoomManager RoomManager { get; private set; }
		public IUserManager UserManager { get; private set; }
		public IBuddyManager BuddyManager { get; private set; }

		public List<Room> JoinedRooms { get { return new List<Room>(joinedRooms); } }

		public Room LastJoinedRoom { get { return joinedRooms.Count > 0 ? joinedRooms[joinedRooms.Count - 1] : null; } }

		public void RemoveJoinedRoom(Room room) { joinedRooms.Remove(room); }

		public BitSwarmClient GetSocketEngine() { return socket; }

		public void Connect(ConfigData cfg)
		{
			Config = cfg;
			Connect(cfg.Host, cfg.Port);
		}

		public void Connect(string host, int port)
		{
			if (IsConnected || IsConnecting) return;
			if (Config == null) Config = new ConfigData { Host = host, Port = port };
			ClearSession();
			IsConnecting = true;
			if (host == "127.0.0.1" || host == "localhost")
			{
				Server = SfsServer.GetOrStart(port);
				Server.Connect(this);
				Push(SFSEvent.CONNECTION, "success", true);
			}
			else
				Push(SFSEvent.CONNECTION, "success", false, "errorMessage", "Connection failed: no stand-in server for host " + host);
		}

		public void Disconnect()
		{
			if (Server != null) Server.Disconnect(this);
			Lost("manual");
		}

		// The connection is gone (Disconnect, or the server dropped this client): pending events go, CONNECTION_LOST comes.
		internal void Lost(string reason)
		{
			bool wasUp = IsConnected || IsConnecting;
			ClearSession();
			queue.Clear();
			if (wasUp) Push(SFSEvent.CONNECTION_LOST, "reason", reason);
		}

		void ClearSession()
		{
			IsConnected = IsConnecting = false;
			Server = null;
			Me = null;
			MySelf = null;
			joinedRooms.Clear();
			SubscribedGroups.Clear();
			userViews.Clear();
			roomViews.Clear();
			buddyViews.Clear();
			((SFSBuddyManager)BuddyManager).Inited = false;
			((SFSBuddyManager)BuddyManager).BuddyList = new List<Buddy>();
		}

		public void Send(IRequest request)
		{
			if (Server == null || !IsConnected) return;
			Server.Tick();
			try { if (Server != null) Server.Handle(this, request); }
			catch (Exception e) { ListenerError?.Invoke(e); }
		}

		public void ProcessEvents()
		{
			if (Server != null) Server.Tick();
			if (queue.Count == 0) return;
			BaseEvent[] batch = queue.ToArray();
			queue.Clear();
			foreach (BaseEvent evt in batch)
			{
				Apply(evt);
				if (!listeners.TryGetValue(evt.Type, out EventListenerDelegate d) || d == null) continue;
				foreach (EventListenerDelegate one in d.GetInvocationList())
				{
					try { one(evt); }
					catch (Exception e) { ListenerError?.Invoke(e); }
				}
			}
		}

		// The client's own state follows the server's messages when they are handled.
		void Apply(BaseEvent evt)
		{
			Hashtable p = evt.Params;
			if (evt.Type == SFSEvent.CONNECTION)
			{
				IsConnecting = false;
				IsConnected = (bool)p["success"];
			}
			else if (evt.Type == SFSEvent.LOGIN)
			{
				MySelf = (User)p["user"];
				CurrentZone = (string)p["zone"];
			}
			else if (evt.Type == SFSEvent.LOGOUT)
			{
				MySelf = null;
				joinedRooms.Clear();
			}
			else if (evt.Type == SFSEvent.ROOM_JOIN)
			{
				Room room = (Room)p["room"];
				joinedRooms.Remove(room);
				joinedRooms.Add(room);
			}
			else if (evt.Type == SFSEvent.USER_EXIT_ROOM && p["user"] is User u && u.IsItMe)
				joinedRooms.Remove((Room)p["room"]);
			else if (evt.Type == SFSBuddyEvent.BUDDY_LIST_INIT)
			{
				((SFSBuddyManager)BuddyManager).Inited = true;
				((SFSBuddyManager)BuddyManager).BuddyList = new List<Buddy>((List<Buddy>)p["buddyList"]);
			}
			else if (evt.Type == SFSBuddyEvent.BUDDY_ADD)
				((SFSBuddyManager)BuddyManager).BuddyList.Add((Buddy)p["buddy"]);
		}

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			listeners.TryGetValue(eventType, out EventListenerDelegate d);
			listeners[eventType] = d + listener;
		}

		public void RemoveEventListener(string eventType, EventListenerDelegate listener)
		{
			if (listeners.TryGetValue(eventType, out EventListenerDelegate d))
				listeners[eventType] = d - listener;
		}

		public void RemoveAllEventListeners() { listeners.Clear(); }

		// Queues an event; values that are server entities become this client's views of them.
		internal void Push(string type, params object[] keyValues)
		{
			Hashtable p = new Hashtable();
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
			{
				object v = keyValues[i + 1];
				if (v is ServerUser su) v = View(su);
				else if (v is ServerRoom sr) v = View(sr);
				p[keyValues[i]] = v;
			}
			queue.Add(type.StartsWith("buddy") ? new SFSBuddyEvent(type, p) : new SFSEvent(type, p));
		}

		internal User View(ServerUser su)
		{
			if (su == null) return null;
			if (!userViews.TryGetValue(su, out SFSUser v)) userViews[su] = v = new SFSUser(su, this);
			return v;
		}

		internal Room View(ServerRoom sr)
		{
			if (sr == null) return null;
			if (!roomViews.TryGetValue(sr, out SFSRoom v)) roomViews[sr] = v = new SFSRoom(sr, this);
			return v;
		}

		internal Buddy ViewBuddy(string name)
		{
			if (!buddyViews.TryGetValue(name, out SFSBuddy v)) buddyViews[name] = v = new SFSBuddy(name, this);
			return v;
		}
	}
}

namespace Sfs2X.Util
{
	public class ConfigData
	{
		public string Host { get; set; } = "127.0.0.1";
		public int Port { get; set; } = 9933;
		public string Zone { get; set; }
		public bool Debug { get; set; }
	}
}

namespace Sfs2X.Bitswarm
{
	// No socket here, so nothing ever reconnects; kept for the game's reconnection check.
	public class BitSwarmClient
	{
		public bool IsReconnecting { get; private set; }
		public void StopReconnection() { IsReconnecting = false; }
	}
}

namespace Sfs2X.Exceptions
{
	public class SFSError : Exception
	{
		public SFSError(string message) : base(message) { }
	}
}

namespace Sfs2X.Logging
{
	public enum LogLevel { DEBUG = 100, INFO = 200, WARN = 300, ERROR = 400 }
}

namespace Sfs2X.Protocol.Serialization
{
	// The stand-in never serializes (objects pass in memory); the namespace exists for the game's using lines.
	public interface ISFSDataSerializer { }
}
