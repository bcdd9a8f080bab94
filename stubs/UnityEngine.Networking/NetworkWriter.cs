// Stand-in for UNet's NetworkWriter (UnityEngine.Networking; Unity is not available here): appends
// values to a byte buffer, little-endian, with UNet's packed (variable-length) unsigned integers and
// the message frame [ushort payload size][short msgType][payload]. NetworkReader reads it back.
using System;
using System.Text;
using UnityEngine;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		byte[] m_Buffer;
		int m_Pos;

		public NetworkWriter() { m_Buffer = new byte[64]; }

		public NetworkWriter(byte[] buffer) { m_Buffer = buffer; }

		public short Position { get { return (short)m_Pos; } }

		public void SeekZero() { m_Pos = 0; }

		public byte[] ToArray()
		{
			byte[] result = new byte[m_Pos];
			Array.Copy(m_Buffer, result, m_Pos);
			return result;
		}

		// A message starts with room for its size, then its type.
		public void StartMessage(short msgType)
		{
			SeekZero();
			Write((short)0);
			Write(msgType);
		}

		// Writes the payload size (everything after the 4 header bytes) into the first two bytes.
		public void FinishMessage()
		{
			int size = m_Pos - 4;
			m_Buffer[0] = (byte)size;
			m_Buffer[1] = (byte)(size >> 8);
		}

		void Put(byte value)
		{
			if (m_Pos == m_Buffer.Length) Array.Resize(ref m_Buffer, Math.Max(64, m_Buffer.Length * 2));
			m_Buffer[m_Pos++] = value;
		}

		void PutLE(ulong value, int count)
		{
			for (int i = 0; i < count; i++) Put((byte)(value >> (8 * i)));
		}

		public void Write(byte value) { Put(value); }
		public void Write(bool value) { Put(value ? (byte)1 : (byte)0); }
		public void Write(short value) { PutLE((ushort)value, 2); }
		public void Write(ushort value) { PutLE(value, 2); }
		public void Write(float value) { PutLE((uint)BitConverter.SingleToInt32Bits(value), 4); }

		// A string is its UTF-8 byte count as ushort, then the bytes; null goes out as "".
		public void Write(string value)
		{
			byte[] bytes = value == null ? new byte[0] : Encoding.UTF8.GetBytes(value);
			if (bytes.Length > ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter.Write(string) too long: " + bytes.Length);
			Write((ushort)bytes.Length);
			Write(bytes, bytes.Length);
		}

		public void Write(byte[] buffer, int count) { Write(buffer, 0, count); }

		public void Write(byte[] buffer, int offset, int count)
		{
			for (int i = 0; i < count; i++) Put(buffer[offset + i]);
		}

		// A byte array as its length (ushort) then the bytes; null is sent as length 0.
		public void WriteBytesAndSize(byte[] buffer, int count)
		{
			if (buffer == null || count == 0) { Write((ushort)0); return; }
			Write((ushort)count);
			Write(buffer, count);
		}

		public void WriteBytesFull(byte[] buffer)
		{
			if (buffer == null) { Write((ushort)0); return; }
			WriteBytesAndSize(buffer, buffer.Length);
		}

		// Packed UInt32: 0-240 in one byte; 241-248 lead two bytes (up to 2287); 249 leads two more
		// bytes (up to 67823); 250 leads three little-endian bytes; 251 leads four.
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240) { Put((byte)value); return; }
			if (value <= 2287)
			{
				Put((byte)((value - 240) / 256 + 241));
				Put((byte)((value - 240) % 256));
				return;
			}
			if (value <= 67823)
			{
				Put(249);
				Put((byte)((value - 2288) / 256));
				Put((byte)((value - 2288) % 256));
				return;
			}
			if (value <= 16777215) { Put(250); PutLE(value, 3); return; }
			Put(251);
			PutLE(value, 4);
		}

		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }

		public void Write(NetworkHash128 value)
		{
			Put(value.i0); Put(value.i1); Put(value.i2); Put(value.i3);
			Put(value.i4); Put(value.i5); Put(value.i6); Put(value.i7);
			Put(value.i8); Put(value.i9); Put(value.i10); Put(value.i11);
			Put(value.i12); Put(value.i13); Put(value.i14); Put(value.i15);
		}

		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
	}
}
