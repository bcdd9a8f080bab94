// Stand-in for UNet's SyncList<T>, SyncListInt, SyncListBool and SyncListStruct<T>
// (UnityEngine.Networking; Unity is not available here): lists that the server changes and the
// clients follow. Each change on a spawned server object goes to the ready remote clients as a
// SyncList message (netId, list hash, operation, index, item) that HandleMsg applies there; on the
// host (and for a list not bound to a behaviour) the Callback runs right away, as in UNet.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public abstract class SyncList<T> : IEnumerable<T>
	{
		public delegate void SyncListChanged(Operation op, int itemIndex);

		public enum Operation
		{
			OP_ADD,
			OP_CLEAR,
			OP_INSERT,
			OP_REMOVE,
			OP_REMOVEAT,
			OP_SET,
			OP_DIRTY
		}

		internal readonly List<T> m_Objects = new List<T>();
		NetworkBehaviour m_Behaviour;
		int m_CmdHash;

		public SyncListChanged Callback { get; set; }

		public int Count { get { return m_Objects.Count; } }

		public abstract void SerializeItem(NetworkWriter writer, T item);
		public abstract T DeserializeItem(NetworkReader reader);

		public void InitializeBehaviour(NetworkBehaviour beh, int cmdHash)
		{
			m_Behaviour = beh;
			m_CmdHash = cmdHash;
		}

		public T this[int i]
		{
			get { return m_Objects[i]; }
			set
			{
				bool changed = !EqualityComparer<T>.Default.Equals(m_Objects[i], value);
				m_Objects[i] = value;
				if (changed) SendMsg(Operation.OP_SET, i, value);
			}
		}

		public void Add(T item)
		{
			m_Objects.Add(item);
			SendMsg(Operation.OP_ADD, m_Objects.Count - 1, item);
		}

		public void Clear()
		{
			m_Objects.Clear();
			SendMsg(Operation.OP_CLEAR, 0, default(T));
		}

		// Sends the item at index again, unchanged.
		public void Dirty(int index) { SendMsg(Operation.OP_DIRTY, index, m_Objects[index]); }

		public IEnumerator<T> GetEnumerator() { return m_Objects.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return m_Objects.GetEnumerator(); }

		static bool HasItem(Operation op) { return op == Operation.OP_ADD || op == Operation.OP_SET || op == Operation.OP_DIRTY; }

		void SendMsg(Operation op, int itemIndex, T item)
		{
			if (m_Behaviour != null && m_Behaviour.isServer && m_Behaviour.netId.Value != 0)
			{
				NetworkWriter writer = new NetworkWriter();
				writer.StartMessage(MsgType.SyncList);
				writer.Write(m_Behaviour.netId);
				writer.WritePackedUInt32((uint)m_CmdHash);
				writer.Write((byte)op);
				writer.WritePackedUInt32((uint)itemIndex);
				if (HasItem(op)) SerializeItem(writer, item);
				writer.FinishMessage();
				NetworkServer.SendToReady(m_Behaviour.GetComponent<NetworkIdentity>(), writer.ToArray(), false);
			}
			if (Callback != null && (m_Behaviour == null || m_Behaviour.isClient)) Callback(op, itemIndex);
		}

		// Applies one change read from a SyncList message (after its netId and hash), then the Callback.
		public void HandleMsg(NetworkReader reader)
		{
			Operation op = (Operation)reader.ReadByte();
			int itemIndex = (int)reader.ReadPackedUInt32();
			T item = HasItem(op) ? DeserializeItem(reader) : default(T);
			switch (op)
			{
				case Operation.OP_ADD: m_Objects.Add(item); break;
				case Operation.OP_CLEAR: m_Objects.Clear(); break;
				case Operation.OP_SET:
				case Operation.OP_DIRTY: m_Objects[itemIndex] = item; break;
			}
			if (Callback != null) Callback(op, itemIndex);
		}
	}

	public class SyncListInt : SyncList<int>
	{
		public override void SerializeItem(NetworkWriter writer, int item) { writer.WritePackedUInt32((uint)item); }
		public override int DeserializeItem(NetworkReader reader) { return (int)reader.ReadPackedUInt32(); }

		// The whole list: a ushort count, then the items (used by OnSerialize/OnDeserialize).
		public static void WriteInstance(NetworkWriter writer, SyncListInt items)
		{
			writer.Write((ushort)items.Count);
			foreach (int item in items.m_Objects) writer.WritePackedUInt32((uint)item);
		}

		public static void ReadReference(NetworkReader reader, SyncListInt syncList)
		{
			ushort count = reader.ReadUInt16();
			syncList.m_Objects.Clear();
			for (int i = 0; i < count; i++) syncList.m_Objects.Add((int)reader.ReadPackedUInt32());
		}
	}

	public class SyncListBool : SyncList<bool>
	{
		public override void SerializeItem(NetworkWriter writer, bool item) { writer.Write(item); }
		public override bool DeserializeItem(NetworkReader reader) { return reader.ReadBoolean(); }

		public static void WriteInstance(NetworkWriter writer, SyncListBool items)
		{
			writer.Write((ushort)items.Count);
			foreach (bool item in items.m_Objects) writer.Write(item);
		}

		public static void ReadReference(NetworkReader reader, SyncListBool syncList)
		{
			ushort count = reader.ReadUInt16();
			syncList.m_Objects.Clear();
			for (int i = 0; i < count; i++) syncList.m_Objects.Add(reader.ReadBoolean());
		}
	}

	// A list of structs; the game's subclass writes each item (SerializeItem/DeserializeItem) and the
	// generated code sends the whole list as a ushort count and the items (GetItem/AddInternal).
	public abstract class SyncListStruct<T> : SyncList<T> where T : struct
	{
		public new ushort Count { get { return (ushort)m_Objects.Count; } }

		public void AddInternal(T item) { m_Objects.Add(item); }

		public T GetItem(int i) { return m_Objects[i]; }
	}
}
