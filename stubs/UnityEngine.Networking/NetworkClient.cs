// Stand-in for UNet's NetworkClient (UnityEngine.Networking; Unity is not available here): a client
// that connects to a NetworkServer listening in this process (address 127.0.0.1 or localhost).
// When nothing listens on the port, the host's hook OnNoServer (if set) is called first (the host
// starts the match server there) and the connection is tried again; otherwise the client gets a
// Disconnect. Messages from the server are read on the frame loop and passed to the handlers.
// A client made by a NetworkManager is the game's own client: in this process it becomes the
// host's local client (it shares the server's objects) and it alone counts for NetworkClient.active.
// A client made with new NetworkClient() stands for a player in another process: it exchanges
// messages through bytes only, and the objects the server spawns are not copied for it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

		// Called with (address, port) when a client connects to a local port where no server listens.
		public static Action<string, int> OnNoServer;

		readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		NetworkConnection m_Connection;
		bool m_Connected;
		bool m_Started;
		internal bool m_Managed;

		public string serverIp = "";
		public int serverPort;

		public NetworkClient() { s_Clients.Add(this); }

		public static bool active
		{
			get
			{
				foreach (NetworkClient c in s_Clients)
					if (c.m_Managed && c.m_Started) return true;
				return false;
			}
		}

		public NetworkConnection connection { get { return m_Connection; } }
		public bool isConnected { get { return m_Connected; } }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { m_Handlers[msgType] = handler; }

		public void Connect(string serverIp, int serverPort)
		{
			NetworkLoop.Ensure();
			this.serverIp = serverIp;
			this.serverPort = serverPort;
			m_Started = true;
			m_Connected = false;
			bool loopback = serverIp == "127.0.0.1" || string.Equals(serverIp, "localhost", StringComparison.OrdinalIgnoreCase);
			if (loopback && !NetworkServer.IsListening(serverPort) && OnNoServer != null) OnNoServer(serverIp, serverPort);
			if (loopback && NetworkServer.IsListening(serverPort))
			{
				m_Connection = NetworkServer.Accept(this);
				return;
			}
			Debug.LogWarning("NetworkClient.Connect: no server at " + serverIp + ":" + serverPort);
			m_Connection = new NetworkConnection { connectionId = 0, address = serverIp, m_Client = this };
			m_Connection.m_Inbox.Enqueue(NetworkConnection.SystemMessage(MsgType.Disconnect));
		}

		public bool Send(short msgType, MessageBase msg)
		{
			if (m_Connection == null || !m_Connected)
			{
				Debug.LogError("NetworkClient Send when not connected to a server");
				return false;
			}
			return m_Connection.Send(msgType, msg);
		}

		public bool SendWriter(NetworkWriter writer, int channelId)
		{
			if (m_Connection == null || !m_Connected)
			{
				Debug.LogError("NetworkClient SendWriter when not connected to a server");
				return false;
			}
			return m_Connection.SendWriter(writer, channelId);
		}

		// Leaves the server (it gets a Disconnect); this client's own handlers are not called.
		public void Disconnect()
		{
			m_Connected = false;
			if (m_Connection != null) m_Connection.Disconnect();
		}

		public void Shutdown()
		{
			Disconnect();
			ClientScene.Forget(m_Connection);
			m_Connection = null;
			m_Started = false;
			s_Clients.Remove(this);
		}

		public static void ShutdownAll()
		{
			foreach (NetworkClient c in s_Clients.ToArray()) c.Shutdown();
		}

		// ---- frame loop ----

		internal static void UpdateAll()
		{
			foreach (NetworkClient c in s_Clients.ToArray()) c.Update();
		}

		void Update()
		{
			NetworkConnection conn = m_Connection;
			if (conn == null) return;
			for (int n = conn.m_Inbox.Count; n > 0 && conn.m_Inbox.Count > 0 && conn == m_Connection; n--)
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
			}
		}

		void Dispatch(NetworkConnection conn, NetworkMessage msg)
		{
			switch (msg.msgType)
			{
				case MsgType.Connect:
					m_Connected = true;
					break;
				case MsgType.Disconnect:
					m_Connected = false;
					conn.m_Connected = false;
					conn.isReady = false;
					break;
				case MsgType.Rpc:
					if (conn.m_IsLocal)
					{
						HandleRpc(msg.reader);
						return;
					}
					break;
			}
			if (m_Handlers.TryGetValue(msg.msgType, out NetworkMessageDelegate handler)) handler(msg);
			else if (msg.msgType > MsgType.Highest) Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + conn.connectionId);
		}

		// Rpc: hash, netId, arguments; on the host's client it runs on the shared object.
		static void HandleRpc(NetworkReader reader)
		{
			int cmdHash = (int)reader.ReadPackedUInt32();
			NetworkInstanceId netId = reader.ReadNetworkId();
			NetworkIdentity identity = NetworkServer.FindSpawned(netId.Value);
			if (identity == null)
			{
				Debug.LogWarning("Did not find target for RPC message for " + netId);
				return;
			}
			NetworkBehaviour.InvokeRpc(cmdHash, identity, reader);
		}
	}
}
