// Stand-in for UNet's NetworkReader (UnityEngine.Networking; Unity is not available here): reads
// back, in the same order, the bytes NetworkWriter wrote; reading past the end throws.
using System;
using System.Text;
using UnityEngine;

namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		readonly byte[] m_Buffer;
		int m_Pos;

		public NetworkReader() { m_Buffer = new byte[0]; }

		public NetworkReader(byte[] buffer) { m_Buffer = buffer; }

		public NetworkReader(NetworkWriter writer) { m_Buffer = writer.ToArray(); }

		public uint Position { get { return (uint)m_Pos; } }

		public int Length { get { return m_Buffer.Length; } }

		byte Take()
		{
			if (m_Pos >= m_Buffer.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end (" + m_Buffer.Length + " bytes)");
			return m_Buffer[m_Pos++];
		}

		ulong TakeLE(int count)
		{
			ulong value = 0;
			for (int i = 0; i < count; i++) value |= (ulong)Take() << (8 * i);
			return value;
		}

		public byte ReadByte() { return Take(); }
		public sbyte ReadSByte() { return (sbyte)Take(); }
		public char ReadChar() { return (char)TakeLE(2); }
		public bool ReadBoolean() { return Take() != 0; }
		public short ReadInt16() { return (short)TakeLE(2); }
		public ushort ReadUInt16() { return (ushort)TakeLE(2); }
		public int ReadInt32() { return (int)TakeLE(4); }
		public uint ReadUInt32() { return (uint)TakeLE(4); }
		public long ReadInt64() { return (long)TakeLE(8); }
		public ulong ReadUInt64() { return TakeLE(8); }
		public float ReadSingle() { return BitConverter.Int32BitsToSingle((int)TakeLE(4)); }
		public double ReadDouble() { return BitConverter.Int64BitsToDouble((long)TakeLE(8)); }

		public string ReadString()
		{
			int count = ReadUInt16();
			if (count == 0) return "";
			return Encoding.UTF8.GetString(ReadBytes(count));
		}

		public byte[] ReadBytes(int count)
		{
			if (count < 0) throw new IndexOutOfRangeException("NetworkReader.ReadBytes " + count);
			byte[] result = new byte[count];
			for (int i = 0; i < count; i++) result[i] = Take();
			return result;
		}

		public byte[] ReadBytesAndSize()
		{
			int count = ReadUInt16();
			return count == 0 ? new byte[0] : ReadBytes(count);
		}

		// The packed forms written by NetworkWriter.WritePackedUInt32/UInt64.
		public uint ReadPackedUInt32()
		{
			ulong value = ReadPackedUInt64();
			if (value > uint.MaxValue) throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + value);
			return (uint)value;
		}

		public ulong ReadPackedUInt64()
		{
			byte a0 = Take();
			if (a0 < 241) return a0;
			byte a1 = Take();
			if (a0 <= 248) return 240 + 256 * (ulong)(a0 - 241) + a1;
			byte a2 = Take();
			if (a0 == 249) return 2288 + 256 * (ulong)a1 + a2;
			// 250..255 lead 3..8 little-endian bytes, two of which are already read
			return a1 | ((ulong)a2 << 8) | (TakeLE(a0 - 250 + 1) << 16);
		}

		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }

		public NetworkHash128 ReadNetworkHash128()
		{
			NetworkHash128 hash;
			hash.i0 = Take(); hash.i1 = Take(); hash.i2 = Take(); hash.i3 = Take();
			hash.i4 = Take(); hash.i5 = Take(); hash.i6 = Take(); hash.i7 = Take();
			hash.i8 = Take(); hash.i9 = Take(); hash.i10 = Take(); hash.i11 = Take();
			hash.i12 = Take(); hash.i13 = Take(); hash.i14 = Take(); hash.i15 = Take();
			return hash;
		}

		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Vector4 ReadVector4() { return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

		// A reference is a netId; it is looked up among the spawned objects of this process.
		public NetworkIdentity ReadNetworkIdentity()
		{
			uint netId = ReadPackedUInt32();
			if (netId == 0) return null;
			NetworkIdentity identity = NetworkServer.FindSpawned(netId);
			if (identity == null) Debug.LogWarning("ReadNetworkIdentity netId:" + netId + " not found");
			return identity;
		}

		public GameObject ReadGameObject()
		{
			NetworkIdentity identity = ReadNetworkIdentity();
			return identity == null ? null : identity.gameObject;
		}
	}
}
