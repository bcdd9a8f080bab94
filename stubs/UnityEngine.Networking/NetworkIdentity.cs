// Stand-in for UNet's NetworkIdentity (UnityEngine.Networking; Unity is not available here): the
// component that makes an object networked. NetworkServer.Spawn gives it a netId and marks it as a
// server object; on the host the same object is also the local client's object (isClient), as in
// UNet host mode. Its state starts fresh on every copy made by Instantiate.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		// Runtime state, kept in a holder that Instantiate does not copy (readonly field).
		internal sealed class State
		{
			public uint netId;
			public bool isServer;
			public bool isClient;
			public bool isLocalPlayer;
			public bool hasAuthority;
			public NetworkConnection connectionToClient;
			public NetworkConnection connectionToServer;
			public short playerControllerId = -1;
			public float lastSendTime;
		}

		internal readonly State m_State = new State();

		[SerializeField] NetworkHash128 m_AssetId;

		public NetworkInstanceId netId { get { return new NetworkInstanceId(m_State.netId); } }
		public bool isServer { get { return m_State.isServer && NetworkServer.active; } }
		public bool isClient { get { return m_State.isClient; } }
		public bool isLocalPlayer { get { return m_State.isLocalPlayer; } }
		public bool hasAuthority { get { return m_State.hasAuthority; } }
		public NetworkConnection connectionToClient { get { return m_State.connectionToClient; } }
		public NetworkConnection connectionToServer { get { return m_State.connectionToServer; } }
		public short playerControllerId { get { return m_State.playerControllerId; } }

		// The id of the prefab this object comes from: in Unity the prefab's asset GUID; here an MD5
		// of the prefab's name (without "(Clone)"), so a prefab and its copies share it.
		public NetworkHash128 assetId
		{
			get
			{
				if (!m_AssetId.IsValid())
				{
					string baseName = gameObject.name.Replace("(Clone)", "").Trim();
					m_AssetId = NetworkHash128.FromBytes(MD5.HashData(Encoding.UTF8.GetBytes(baseName)));
				}
				return m_AssetId;
			}
		}

		internal NetworkBehaviour[] Behaviours() { return GetComponents<NetworkBehaviour>(); }

		// The host's local client takes this (server) object as its own: OnStartClient, then
		// OnStartLocalPlayer when it is the local player.
		internal void StartClient(NetworkConnection toServer)
		{
			if (m_State.isClient) return;
			m_State.isClient = true;
			m_State.connectionToServer = toServer;
			foreach (NetworkBehaviour b in Behaviours()) Guard(b.OnStartClient);
			if (m_State.isLocalPlayer) StartLocalPlayer();
		}

		internal void StartLocalPlayer()
		{
			foreach (NetworkBehaviour b in Behaviours()) Guard(b.OnStartLocalPlayer);
		}

		internal static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Destroying a spawned object (also by Object.Destroy or a scene change) unspawns it.
		void OnDestroy()
		{
			if (m_State.netId != 0) NetworkServer.Unspawn(this);
		}
	}
}
