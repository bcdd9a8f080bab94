// Stand-in for UNet's ClientScene (UnityEngine.Networking; Unity is not available here): the game
// client's side of the scene: Ready and AddPlayer messages to the server, the connection Commands
// go through, and the spawn handlers and prefabs registered for spawning client copies (kept; in
// this process the host's client shares the server's objects, so no copies are made).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Networking
{
	public class ClientScene
	{
		static NetworkConnection s_ReadyConnection;
		static bool s_IsReady;
		static readonly Dictionary<string, SpawnDelegate> s_SpawnHandlers = new Dictionary<string, SpawnDelegate>();
		static readonly Dictionary<string, UnSpawnDelegate> s_UnspawnHandlers = new Dictionary<string, UnSpawnDelegate>();

		public static NetworkConnection readyConnection { get { return s_ReadyConnection; } }
		public static bool ready { get { return s_IsReady; } }

		// Tells the server the client is ready for objects; the game client's connection becomes readyConnection.
		public static bool Ready(NetworkConnection conn)
		{
			if (conn == null)
			{
				Debug.LogError("Ready() called with invalid connection object: conn=null");
				return false;
			}
			if (!conn.Send(MsgType.Ready, new EmptyMessage())) return false;
			if (conn.m_Client == null || conn.m_Client.m_Managed)
			{
				s_ReadyConnection = conn;
				s_IsReady = true;
			}
			return true;
		}

		// AddPlayer: the playerControllerId as a short.
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
		{
			if (readyConn == null)
			{
				Debug.LogError("No connection to add a player with");
				return false;
			}
			return readyConn.Send(MsgType.AddPlayer, new AddPlayerMessage { playerControllerId = playerControllerId });
		}

		public static void RegisterSpawnHandler(NetworkHash128 assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
		{
			s_SpawnHandlers[assetId.ToString()] = spawnHandler;
			s_UnspawnHandlers[assetId.ToString()] = unspawnHandler;
		}

		internal static void Forget(NetworkConnection conn)
		{
			if (conn == null || conn != s_ReadyConnection) return;
			s_ReadyConnection = null;
			s_IsReady = false;
		}

		internal static void ResetAll()
		{
			s_ReadyConnection = null;
			s_IsReady = false;
			s_SpawnHandlers.Clear();
			s_UnspawnHandlers.Clear();
		}

		internal class EmptyMessage : MessageBase { }

		internal class AddPlayerMessage : MessageBase
		{
			public short playerControllerId;

			public override void Serialize(NetworkWriter writer) { writer.Write(playerControllerId); }

			public override void Deserialize(NetworkReader reader) { playerControllerId = reader.ReadInt16(); }
		}
	}
}
