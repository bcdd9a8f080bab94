// Stand-in for UNet's NetworkManager (UnityEngine.Networking; Unity is not available here): starts
// and stops the in-process server and the game's client and calls its overridable callbacks at
// UNet's moments: OnStartServer, OnServerConnect, OnServerReady, OnServerAddPlayer,
// OnServerDisconnect on the server; OnStartClient, OnClientConnect (Ready + AddPlayer by default),
// OnClientDisconnect (StopClient by default) on the client; OnStopHost and the stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		static readonly List<Transform> s_StartPositions = new List<Transform>();

		public int networkPort = 7777;
		public string networkAddress = "localhost";
		public GameObject playerPrefab;
		public List<GameObject> spawnPrefabs = new List<GameObject>();
		public bool autoCreatePlayer = true;

		[NonSerialized] public NetworkClient client;
		[NonSerialized] public bool isNetworkActive;

		bool m_RunsServer;

		void OnEnable() { InitializeSingleton(); }

		void InitializeSingleton()
		{
			if (singleton == null || singleton != this) singleton = this;
		}

		// The manager's scene goes away: so do the server and client it started.
		void OnDestroy()
		{
			if (m_RunsServer) StopServer();
			if (client != null) StopClient();
			if (singleton == this) singleton = null;
		}

		// ---- start and stop ----

		public bool StartServer()
		{
			InitializeSingleton();
			if (!NetworkServer.Listen(networkPort))
			{
				Debug.LogError("StartServer listen failed.");
				return false;
			}
			m_RunsServer = true;
			NetworkServer.RegisterHandler(MsgType.Connect, msg => OnServerConnect(msg.conn));
			NetworkServer.RegisterHandler(MsgType.Disconnect, msg => OnServerDisconnect(msg.conn));
			NetworkServer.RegisterHandler(MsgType.Ready, msg => OnServerReady(msg.conn));
			NetworkServer.RegisterHandler(MsgType.AddPlayer, OnServerAddPlayerMessage);
			isNetworkActive = true;
			OnStartServer();
			NetworkServer.SpawnObjects();
			return true;
		}

		public NetworkClient StartClient()
		{
			InitializeSingleton();
			client = new NetworkClient();
			client.m_Managed = true;
			client.RegisterHandler(MsgType.Connect, msg => OnClientConnect(msg.conn));
			client.RegisterHandler(MsgType.Disconnect, msg => OnClientDisconnect(msg.conn));
			isNetworkActive = true;
			client.Connect(networkAddress, networkPort);
			OnStartClient(client);
			return client;
		}

		public void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active) return;
			OnStopServer();
			NetworkServer.Shutdown();
			m_RunsServer = false;
			isNetworkActive = false;
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				client.Disconnect();
				client.Shutdown();
				client = null;
			}
			isNetworkActive = m_RunsServer;
		}

		// ---- start positions ----

		public static void RegisterStartPosition(Transform start) { s_StartPositions.Add(start); }

		public static void UnRegisterStartPosition(Transform start) { s_StartPositions.Remove(start); }

		// A random registered start position, or null when there is none.
		public Transform GetStartPosition()
		{
			s_StartPositions.RemoveAll(t => t == null);
			if (s_StartPositions.Count == 0) return null;
			return s_StartPositions[UnityEngine.Random.Range(0, s_StartPositions.Count)];
		}

		internal static void ResetAll()
		{
			singleton = null;
			s_StartPositions.Clear();
		}

		// ---- server callbacks ----

		void OnServerAddPlayerMessage(NetworkMessage netMsg)
		{
			short playerControllerId = netMsg.reader.ReadInt16();
			OnServerAddPlayer(netMsg.conn, playerControllerId);
		}

		public virtual void OnServerConnect(NetworkConnection conn) { }

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
		}

		public virtual void OnServerReady(NetworkConnection conn)
		{
			NetworkServer.SetClientReady(conn);
		}

		// Makes a copy of playerPrefab at a start position and adds it as the connection's player.
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
				return;
			}
			Transform start = GetStartPosition();
			GameObject player = start != null
				? (GameObject)Instantiate(playerPrefab, start.position, start.rotation)
				: (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		}

		public virtual void OnServerError(NetworkConnection conn, int errorCode) { }

		public virtual void OnStartServer() { }
		public virtual void OnStopServer() { }
		public virtual void OnStopHost() { }

		// ---- client callbacks ----

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			if (autoCreatePlayer) ClientScene.AddPlayer(conn, 0);
		}

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}

		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopClient() { }
	}
}
