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
		public bool ReadBoolean() { return Take() != 0; }
		public short ReadInt16() { return (short)TakeLE(2); }
		public ushort ReadUInt16() { return (ushort)TakeLE(2); }
		public float ReadSingle() { return BitConverter.Int32BitsToSingle((int)TakeLE(4)); }

		public string ReadString()
		{
			// In this stub a string length of 32768 bytes or more is read like any other, unlike
			// UNet's NetworkReader, which throws IndexOutOfRangeException for a string that long.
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

		// The packed form written by NetworkWriter.WritePackedUInt32.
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

		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
	}
}
