// Stand-in for UNet's NetworkConnection and PlayerController (UnityEngine.Networking; Unity is not
// available here): one end of an in-process link between a NetworkClient and NetworkServer. What
// one end sends (whole messages as bytes) is queued at the other end and read on the frame loop.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		public int connectionId = -1;
		public bool isReady;
		public string address;
		public List<PlayerController> playerControllers = new List<PlayerController>();

		internal NetworkConnection m_Peer;
		internal readonly Queue<byte[]> m_Inbox = new Queue<byte[]>();
		internal bool m_Connected;
		internal bool m_IsLocal;        // the host's own client link: it shares the server's objects
		internal NetworkClient m_Client; // on the client end: its NetworkClient

		public bool isConnected { get { return m_Connected; } }

		public virtual bool Send(short msgType, MessageBase msg)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(msgType);
			msg.Serialize(writer);
			writer.FinishMessage();
			return SendWriter(writer, 0);
		}

		public virtual bool SendWriter(NetworkWriter writer, int channelId)
		{
			return SendBytes(writer.ToArray(), writer.Position, channelId);
		}

		public virtual bool SendBytes(byte[] bytes, int numBytes, int channelId)
		{
			if (!m_Connected || m_Peer == null || !m_Peer.m_Connected)
			{
				Debug.LogError("NetworkConnection.Send: connection " + connectionId + " is not connected");
				return false;
			}
			byte[] copy = new byte[numBytes];
			System.Array.Copy(bytes, copy, numBytes);
			m_Peer.m_Inbox.Enqueue(copy);
			return true;
		}

		// Ends the link. The other end gets a Disconnect message; when the server ends it, the server
		// gets one too (so its OnServerDisconnect runs), both on the frame loop.
		public void Disconnect()
		{
			if (!m_Connected) return;
			m_Connected = false;
			if (m_Peer != null && m_Peer.m_Connected) m_Peer.m_Inbox.Enqueue(SystemMessage(MsgType.Disconnect));
			if (m_Client == null) m_Inbox.Enqueue(SystemMessage(MsgType.Disconnect));
		}

		internal static byte[] SystemMessage(short msgType)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(msgType);
			writer.FinishMessage();
			return writer.ToArray();
		}

		// Splits a queued message into its type and a reader over its payload.
		internal NetworkMessage Open(byte[] bytes)
		{
			NetworkReader reader = new NetworkReader(bytes);
			reader.ReadUInt16();
			short msgType = reader.ReadInt16();
			return new NetworkMessage { msgType = msgType, conn = this, reader = reader, channelId = 0 };
		}

		public override string ToString()
		{
			return string.Format("connectionId: {0} address: {1} isReady: {2}", connectionId, address, isReady);
		}
	}

	public class PlayerController
	{
		public short playerControllerId = -1;
		public NetworkIdentity unetView;
		public GameObject gameObject;
	}
}
