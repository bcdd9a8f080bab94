// Stand-in for UNet's NetworkServer (UnityEngine.Networking; Unity is not available here): the
// in-process server. Listen(port) opens a loopback listener that NetworkClient.Connect finds by
// port; each accepted client gets a NetworkConnection. Messages from clients are read on the frame
// loop and passed to the registered handlers (Commands run on the target object); Spawn gives
// objects their netId and tells ready clients; dirty SyncVars go out as UpdateVars messages.
// The host's own client (the local connection) shares the server's objects, as UNet host mode does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Networking
{
	public sealed class NetworkServer
	{
		static bool s_Active;
		static int s_ListenPort = -1;
		static bool s_LocalClientActive;
		static NetworkConnection s_LocalConnection;
		static uint s_NextNetId = 1;
		static int s_NextConnectionId = 1;
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly Dictionary<uint, NetworkIdentity> s_Spawned = new Dictionary<uint, NetworkIdentity>();

		public static bool active { get { return s_Active; } }
		public static bool localClientActive { get { return s_LocalClientActive; } }
		public static int listenPort { get { return s_ListenPort; } }

		// Indexed by connectionId (0 is the host's local client); closed connections leave null.

		public static bool Listen(int serverPort)
		{
			NetworkLoop.Ensure();
			if (s_Active)
			{
				if (s_ListenPort == serverPort) return true;
				Debug.LogError("NetworkServer.Listen(" + serverPort + "): already listening on port " + s_ListenPort);
				return false;
			}
			s_Active = true;
			s_ListenPort = serverPort;
			return true;
		}

		internal static bool IsListening(int port) { return s_Active && s_ListenPort == port; }

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { s_Handlers[msgType] = handler; }

		// ---- connections ----

		// Accepts a client of this process; a game client (made by a NetworkManager) becomes the
		// host's local client unless a connected one exists. The local connection has id 0 when free.
		internal static NetworkConnection Accept(NetworkClient client)
		{
			bool local = client.m_Managed && (s_LocalConnection == null || !s_LocalConnection.m_Peer.m_Connected);
			int id = local && (s_Connections.Count == 0 || s_Connections[0] == null) ? 0 : s_NextConnectionId++;
			NetworkConnection serverEnd = new NetworkConnection { connectionId = id, address = local ? "localClient" : "127.0.0.1", m_IsLocal = local, m_Connected = true };
			NetworkConnection clientEnd = new NetworkConnection { connectionId = id, address = client.serverIp, m_IsLocal = local, m_Client = client, m_Connected = true };
			serverEnd.m_Peer = clientEnd;
			clientEnd.m_Peer = serverEnd;
			while (s_Connections.Count <= id) s_Connections.Add(null);
			s_Connections[id] = serverEnd;
			if (local)
			{
				s_LocalConnection = serverEnd;
				s_LocalClientActive = true;
			}
			serverEnd.m_Inbox.Enqueue(NetworkConnection.SystemMessage(MsgType.Connect));
			clientEnd.m_Inbox.Enqueue(NetworkConnection.SystemMessage(MsgType.Connect));
			return clientEnd;
		}

		static void Remove(NetworkConnection conn)
		{
			conn.m_Connected = false;
			conn.isReady = false;
			if (conn.connectionId >= 0 && conn.connectionId < s_Connections.Count && s_Connections[conn.connectionId] == conn)
				s_Connections[conn.connectionId] = null;
			if (conn == s_LocalConnection)
			{
				s_LocalConnection = null;
				s_LocalClientActive = false;
			}
		}

		public static void SendToClient(int connectionId, short msgType, MessageBase msg)
		{
			if (connectionId < 0 || connectionId >= s_Connections.Count || s_Connections[connectionId] == null)
			{
				Debug.LogError("Failed to send message to connection ID '" + connectionId + "', not found in connection list");
				return;
			}
			s_Connections[connectionId].Send(msgType, msg);
		}

		// Sends a finished message to the ready clients (the local one too when includeLocal).
		internal static void SendToReady(NetworkIdentity identity, byte[] bytes, bool includeLocal)
		{
			foreach (NetworkConnection conn in s_Connections.ToArray())
			{
				if (conn == null || !conn.m_Connected || !conn.isReady || (conn.m_IsLocal && !includeLocal)) continue;
				conn.SendBytes(bytes, bytes.Length, 0);
			}
		}

		static bool AnyRemoteReady()
		{
			foreach (NetworkConnection conn in s_Connections)
				if (conn != null && conn.m_Connected && conn.isReady && !conn.m_IsLocal) return true;
			return false;
		}

		public static void SetClientReady(NetworkConnection conn)
		{
			if (conn.isReady) return;
			conn.isReady = true;
			foreach (NetworkIdentity identity in new List<NetworkIdentity>(s_Spawned.Values))
			{
				if (identity == null) continue;
				if (conn.m_IsLocal) identity.StartClient(conn.m_Peer);
				else SendSpawn(identity, conn);
			}
		}

		// ---- objects ----

		internal static NetworkIdentity FindSpawned(uint netId)
		{
			return s_Spawned.TryGetValue(netId, out NetworkIdentity identity) && identity != null ? identity : null;
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			NetworkIdentity identity = FindSpawned(netId.Value);
			return identity == null ? null : identity.gameObject;
		}

		static NetworkIdentity IdentityOf(GameObject obj)
		{
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			return identity != null ? identity : obj.AddComponent<NetworkIdentity>();
		}

		// Gives the object a netId and makes it a server object (OnStartServer); with the host's
		// local client it is also the client's object at once (OnStartClient); ready remote clients
		// get an ObjectSpawn message. Spawning a spawned object does nothing.
		public static void Spawn(GameObject obj)
		{
			if (!s_Active)
			{
				Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			if (obj == null)
			{
				Debug.LogError("SpawnObject: obj is null");
				return;
			}
			NetworkIdentity identity = IdentityOf(obj);
			NetworkIdentity.State st = identity.m_State;
			if (st.netId != 0 && FindSpawned(st.netId) == identity) return;
			st.netId = s_NextNetId++;
			s_Spawned[st.netId] = identity;
			st.isServer = true;
			if (st.connectionToClient == null || st.connectionToClient.m_IsLocal) st.hasAuthority = true;
			foreach (NetworkBehaviour b in identity.Behaviours()) NetworkIdentity.Guard(b.OnStartServer);
			if (s_LocalClientActive) identity.StartClient(s_LocalConnection.m_Peer);
			foreach (NetworkConnection conn in s_Connections.ToArray())
				if (conn != null && conn.m_Connected && conn.isReady && !conn.m_IsLocal) SendSpawn(identity, conn);
			foreach (NetworkBehaviour b in identity.Behaviours()) b.ClearAllDirtyBits();
		}

		// ObjectSpawn: netId, assetId, position, rotation, then the initial state of every behaviour.
		static void SendSpawn(NetworkIdentity identity, NetworkConnection conn)
		{
			NetworkWriter payload = new NetworkWriter();
			foreach (NetworkBehaviour b in identity.Behaviours()) b.OnSerialize(payload, true);
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.ObjectSpawn);
			writer.Write(identity.netId);
			writer.Write(identity.assetId);
			writer.Write(identity.transform.position);
			writer.Write(identity.transform.rotation);
			writer.WriteBytesFull(payload.ToArray());
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
			if (identity.connectionToClient == conn) SendOwner(identity, conn);
		}

		// Owner: netId and playerControllerId of the client's own player.
		static void SendOwner(NetworkIdentity identity, NetworkConnection conn)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.Owner);
			writer.Write(identity.netId);
			writer.Write(identity.playerControllerId);
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
		}

		// Unspawns the object (ready remote clients get ObjectDestroy) and destroys it.
		public static void Destroy(GameObject obj)
		{
			if (obj == null)
			{
				Debug.LogError("NetworkServer.Destroy: obj is null");
				return;
			}
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			if (identity != null) Unspawn(identity);
			Object.Destroy(obj);
		}

		internal static void Unspawn(NetworkIdentity identity)
		{
			NetworkIdentity.State st = identity.m_State;
			if (st.netId == 0 || !s_Spawned.TryGetValue(st.netId, out NetworkIdentity known) || !ReferenceEquals(known, identity)) return;
			s_Spawned.Remove(st.netId);
			if (st.connectionToClient != null) st.connectionToClient.playerControllers.RemoveAll(p => ReferenceEquals(p.unetView, identity));
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.ObjectDestroy);
			writer.Write(new NetworkInstanceId(st.netId));
			writer.FinishMessage();
			SendToReady(identity, writer.ToArray(), false);
		}

		// Spawns every active networked object of the loaded scenes that is not spawned yet. A scene's
		// networked objects that are disabled (as UNet keeps them in a built scene) are enabled first.
		public static bool SpawnObjects()
		{
			if (!s_Active) return false;
			foreach (GameObject go in Host.SceneObjects())
				if (!go.activeSelf && go.GetComponent<NetworkIdentity>() != null && !go.name.EndsWith("(Clone)")) go.SetActive(true);
			foreach (NetworkBehaviour b in Object.FindObjectsOfType<NetworkBehaviour>())
				if (!b.gameObject.name.EndsWith("(Clone)")) Spawn(b.gameObject);
			foreach (NetworkIdentity identity in Object.FindObjectsOfType<NetworkIdentity>())
				if (!identity.gameObject.name.EndsWith("(Clone)")) Spawn(identity.gameObject);
			return true;
		}

		// ---- players ----

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			foreach (PlayerController pc in conn.playerControllers)
			{
				if (pc.playerControllerId == playerControllerId && pc.gameObject != null)
				{
					Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
					return false;
				}
			}
			return SetPlayer(conn, player, playerControllerId);
		}

		// The player object of the connection becomes the given one (spawned if it is not); the old
		// one stays until destroyed.
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			foreach (PlayerController pc in conn.playerControllers.ToArray())
			{
				if (pc.playerControllerId != playerControllerId) continue;
				if (pc.unetView != null) pc.unetView.m_State.isLocalPlayer = false;
				conn.playerControllers.Remove(pc);
			}
			return SetPlayer(conn, player, playerControllerId);
		}

		static bool SetPlayer(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			if (player == null)
			{
				Debug.LogError("AddPlayer: playerGameObject is null");
				return false;
			}
			NetworkIdentity identity = IdentityOf(player);
			NetworkIdentity.State st = identity.m_State;
			conn.playerControllers.Add(new PlayerController { playerControllerId = playerControllerId, unetView = identity, gameObject = player });
			st.connectionToClient = conn;
			st.playerControllerId = playerControllerId;
			st.isLocalPlayer = conn.m_IsLocal;
			st.hasAuthority = conn.m_IsLocal;
			bool spawned = st.netId != 0 && FindSpawned(st.netId) == identity;
			if (!spawned) Spawn(player);
			else if (conn.m_IsLocal && st.isClient) identity.StartLocalPlayer();
			else if (!conn.m_IsLocal && conn.isReady) SendOwner(identity, conn);
			return true;
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController pc in conn.playerControllers.ToArray())
				if (pc.gameObject != null) Destroy(pc.gameObject);
			conn.playerControllers.Clear();
		}

		// ---- shutdown ----

		// Stops listening: every client is disconnected and the handlers and spawned list are cleared.
		public static void Shutdown()
		{
			foreach (NetworkConnection conn in s_Connections.ToArray())
			{
				if (conn == null) continue;
				if (conn.m_Peer != null && conn.m_Peer.m_Connected) conn.m_Peer.m_Inbox.Enqueue(NetworkConnection.SystemMessage(MsgType.Disconnect));
				conn.m_Connected = false;
			}
			s_Connections.Clear();
			s_Handlers.Clear();
			s_Spawned.Clear();
			s_LocalConnection = null;
			s_LocalClientActive = false;
			s_Active = false;
			s_ListenPort = -1;
		}

		internal static void ResetAll()
		{
			Shutdown();
			s_NextNetId = 1;
			s_NextConnectionId = 1;
		}

		// ---- frame loop ----

		// Reads the messages that are queued now (not those their handlers queue) and runs them.
		internal static void Update()
		{
			foreach (NetworkConnection conn in s_Connections.ToArray())
			{
				if (conn == null) continue;
				for (int n = conn.m_Inbox.Count; n > 0 && conn.m_Inbox.Count > 0; n--)
				{
					byte[] bytes = conn.m_Inbox.Dequeue();
					try
					{
						Dispatch(conn, conn.Open(bytes));
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					if (!s_Active) return;
				}
			}
		}

		static void Dispatch(NetworkConnection conn, NetworkMessage msg)
		{
			switch (msg.msgType)
			{
				case MsgType.Disconnect:
					Remove(conn);
					break;
				case MsgType.Ready:
					if (!s_Handlers.ContainsKey(MsgType.Ready))
					{
						SetClientReady(conn);
						return;
					}
					break;
				case MsgType.Command:
					HandleCommand(conn, msg.reader);
					return;
			}
			if (s_Handlers.TryGetValue(msg.msgType, out NetworkMessageDelegate handler)) handler(msg);
			else if (msg.msgType != MsgType.Connect && msg.msgType != MsgType.Disconnect)
				Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + conn.connectionId);
		}

		// Command: hash, netId, arguments; it runs on the server object the sender owns.
		static void HandleCommand(NetworkConnection conn, NetworkReader reader)
		{
			int cmdHash = (int)reader.ReadPackedUInt32();
			NetworkInstanceId netId = reader.ReadNetworkId();
			NetworkIdentity identity = FindSpawned(netId.Value);
			if (identity == null)
			{
				Debug.LogWarning("Instance not found when handling Command message [netId=" + netId + "]");
				return;
			}
			if (identity.connectionToClient != conn)
			{
				Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
				return;
			}
			NetworkBehaviour.InvokeCommand(cmdHash, identity, reader);
		}

		// Sends the SyncVars of spawned objects that changed, once their send interval has passed,
		// to the ready remote clients (the host's client shares the objects), then clears the bits.
		internal static void SendDirtyVars()
		{
			bool anyRemote = AnyRemoteReady();
			foreach (KeyValuePair<uint, NetworkIdentity> p in new List<KeyValuePair<uint, NetworkIdentity>>(s_Spawned))
			{
				NetworkIdentity identity = p.Value;
				if (identity == null)
				{
					s_Spawned.Remove(p.Key);
					continue;
				}
				NetworkBehaviour[] behaviours = identity.Behaviours();
				float interval = float.MaxValue;
				foreach (NetworkBehaviour b in behaviours)
					if (b.syncVarDirtyBits != 0) interval = Math.Min(interval, b.GetNetworkSendInterval());
				if (interval == float.MaxValue || Time.time - identity.m_State.lastSendTime < interval) continue;
				identity.m_State.lastSendTime = Time.time;
				try
				{
					if (anyRemote)
					{
						NetworkWriter writer = new NetworkWriter();
						writer.StartMessage(MsgType.UpdateVars);
						writer.Write(identity.netId);
						foreach (NetworkBehaviour b in behaviours) b.OnSerialize(writer, false);
						writer.FinishMessage();
						SendToReady(identity, writer.ToArray(), false);
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				foreach (NetworkBehaviour b in behaviours) b.ClearAllDirtyBits();
			}
		}
	}
}
