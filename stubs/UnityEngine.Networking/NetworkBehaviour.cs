// Stand-in for UNet's NetworkBehaviour (UnityEngine.Networking; Unity is not available here): the
// base of the game's networked scripts. It holds what UNet's weaver-generated code calls: the
// Command/ClientRpc/SyncList delegate tables, SendCommandInternal/SendRPCInternal (messages built
// by the caller and sent as bytes), SetSyncVar with its dirty bits, and the OnSerialize/
// OnDeserialize pair that NetworkServer uses to send SyncVars to clients.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Networking
{
	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		sealed class Invoker
		{
			public Type invokeClass;
			public CmdDelegate func;
		}

		static readonly Dictionary<int, Invoker> s_Commands = new Dictionary<int, Invoker>();
		static readonly Dictionary<int, Invoker> s_Rpcs = new Dictionary<int, Invoker>();
		static readonly Dictionary<int, Invoker> s_SyncLists = new Dictionary<int, Invoker>();

		uint m_SyncVarDirtyBits;
		bool m_SyncVarGuard;
		NetworkIdentity m_MyView;

		NetworkIdentity myView
		{
			get
			{
				if (m_MyView == null)
				{
					m_MyView = GetComponent<NetworkIdentity>();
					if (m_MyView == null) m_MyView = gameObject.AddComponent<NetworkIdentity>();
				}
				return m_MyView;
			}
		}

		public bool isServer { get { return myView.isServer; } }
		public bool isClient { get { return myView.isClient; } }
		public bool isLocalPlayer { get { return myView.isLocalPlayer; } }
		public bool hasAuthority { get { return myView.hasAuthority; } }
		public NetworkInstanceId netId { get { return myView.netId; } }
		public NetworkConnection connectionToClient { get { return myView.connectionToClient; } }
		public NetworkConnection connectionToServer { get { return myView.connectionToServer; } }
		public short playerControllerId { get { return myView.playerControllerId; } }

		protected internal uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }
		protected bool syncVarHookGuard { get { return m_SyncVarGuard; } set { m_SyncVarGuard = value; } }

		// ---- weaver tables ----

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			s_Commands[cmdHash] = new Invoker { invokeClass = invokeClass, func = func };
		}

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			s_Rpcs[cmdHash] = new Invoker { invokeClass = invokeClass, func = func };
		}

		protected static void RegisterSyncListDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			s_SyncLists[cmdHash] = new Invoker { invokeClass = invokeClass, func = func };
		}

		internal static void InvokeCommand(int cmdHash, NetworkIdentity target, NetworkReader reader) { Invoke(s_Commands, "Command", cmdHash, target, reader); }
		internal static void InvokeRpc(int cmdHash, NetworkIdentity target, NetworkReader reader) { Invoke(s_Rpcs, "ClientRpc", cmdHash, target, reader); }
		internal static void InvokeSyncList(int cmdHash, NetworkIdentity target, NetworkReader reader) { Invoke(s_SyncLists, "SyncList", cmdHash, target, reader); }

		// Runs the delegate registered under the hash on the target's behaviour of the registered class.
		static void Invoke(Dictionary<int, Invoker> table, string kind, int cmdHash, NetworkIdentity target, NetworkReader reader)
		{
			if (!table.TryGetValue(cmdHash, out Invoker invoker))
			{
				Debug.LogError("Found no receiver for incoming " + kind + " [" + cmdHash + "] on " + target.gameObject + ", the server and client should have the same NetworkBehaviour instances [netId=" + target.netId + "].");
				return;
			}
			foreach (NetworkBehaviour b in target.Behaviours())
			{
				if (invoker.invokeClass.IsInstanceOfType(b))
				{
					invoker.func(b, reader);
					return;
				}
			}
			Debug.LogError("Found no " + invoker.invokeClass.Name + " for incoming " + kind + " [" + cmdHash + "] on " + target.gameObject);
		}

		// ---- commands and RPCs (the writer holds a whole message: size, type, hash, netId, args) ----

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (!isLocalPlayer && !hasAuthority)
			{
				Debug.LogWarning("Trying to send command for object without authority.");
				return;
			}
			if (ClientScene.readyConnection == null)
			{
				Debug.LogError("Send command attempted with no client running [client=" + connectionToServer + "].");
				return;
			}
			writer.FinishMessage();
			ClientScene.readyConnection.SendWriter(writer, channelId);
		}

		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer)
			{
				Debug.LogWarning("ClientRpc call on un-spawned object " + rpcName);
				return;
			}
			writer.FinishMessage();
			NetworkServer.SendToReady(myView, writer.ToArray(), true);
		}

		// ---- SyncVars ----

		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
			SetDirtyBit(dirtyBit);
			fieldValue = value;
		}

		public void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }

		public void ClearAllDirtyBits() { m_SyncVarDirtyBits = 0; }

		// With no SyncVars a behaviour sends just an empty dirty mask; the weaver's overrides send theirs.
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			if (!initialState) writer.WritePackedUInt32(0);
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (!initialState) reader.ReadPackedUInt32();
		}

		// The send interval of the class's [NetworkSettings] (UNet's weaver wrote it as this override), else 0.1 s.
		public virtual float GetNetworkSendInterval()
		{
			NetworkSettingsAttribute settings = (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute));
			return settings != null ? settings.sendInterval : 0.1f;
		}

		// ---- callbacks (the game overrides them) ----

		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
	}
}
