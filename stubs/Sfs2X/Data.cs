// Stand-in for the SmartFox 2X client's data containers (the client library is not available here):
// SFSObject (string keys) and SFSArray (indexed), each value kept as the typed .NET value it was put with.
// A missing key reads as the type's default.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Sfs2X.Entities.Data
{
	/// <summary>
	/// The SmartFox client's ISFSObject also reads and writes longs, doubles, typed arrays and
	/// more, and can list, count and remove keys; this stub offers only the getters and putters
	/// below.
	/// </summary>
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		object GetValue(string key);
		bool GetBool(string key);
		byte GetByte(string key);
		short GetShort(string key);
		int GetInt(string key);
		float GetFloat(string key);
		string GetUtfString(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);
		void PutBool(string key, bool val);
		void PutByte(string key, byte val);
		void PutShort(string key, short val);
		void PutInt(string key, int val);
		void PutFloat(string key, float val);
		void PutUtfString(string key, string val);
		void PutSFSObject(string key, ISFSObject val);
		void PutSFSArray(string key, ISFSArray val);
	}

	/// <summary>
	/// Unlike the SmartFox client's ISFSArray, which also has AddFloat, AddLong and AddDouble, this
	/// stub can read a float at an index but has no method to add one.
	/// </summary>
	public interface ISFSArray
	{
		int Size();
		object GetElementAt(int index);
		bool GetBool(int index);
		byte GetByte(int index);
		short GetShort(int index);
		int GetInt(int index);
		float GetFloat(int index);
		string GetUtfString(int index);
		ISFSObject GetSFSObject(int index);
		ISFSArray GetSFSArray(int index);
		void AddBool(bool val);
		void AddByte(byte val);
		void AddShort(short val);
		void AddInt(int val);
		void AddUtfString(string val);
		void AddSFSObject(ISFSObject val);
		void AddSFSArray(ISFSArray val);
	}

	// Conversions shared by both containers (numbers convert between widths, as the wire would).
	static class SFSValue
	{
		public static T Num<T>(object v) where T : struct
		{
			if (v == null) return default(T);
			if (v is T t) return t;
			return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class SFSObject : ISFSObject
	{
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public static SFSObject NewInstance() { return new SFSObject(); }

		public bool ContainsKey(string key) { return data.ContainsKey(key); }
		public object GetValue(string key) { data.TryGetValue(key, out object v); return v; }

		public bool GetBool(string key) { return SFSValue.Num<bool>(GetValue(key)); }
		public byte GetByte(string key) { return SFSValue.Num<byte>(GetValue(key)); }
		public short GetShort(string key) { return SFSValue.Num<short>(GetValue(key)); }
		public int GetInt(string key) { return SFSValue.Num<int>(GetValue(key)); }
		public float GetFloat(string key) { return SFSValue.Num<float>(GetValue(key)); }
		public string GetUtfString(string key) { return (string)GetValue(key); }
		public ISFSObject GetSFSObject(string key) { return (ISFSObject)GetValue(key); }
		public ISFSArray GetSFSArray(string key) { return (ISFSArray)GetValue(key); }

		public void PutBool(string key, bool val) { data[key] = val; }
		public void PutByte(string key, byte val) { data[key] = val; }
		public void PutShort(string key, short val) { data[key] = val; }
		public void PutInt(string key, int val) { data[key] = val; }
		public void PutFloat(string key, float val) { data[key] = val; }
		public void PutUtfString(string key, string val) { data[key] = val; }
		public void PutSFSObject(string key, ISFSObject val) { data[key] = val; }
		public void PutSFSArray(string key, ISFSArray val) { data[key] = val; }
	}

	public class SFSArray : ISFSArray
	{
		readonly List<object> data = new List<object>();

		public static SFSArray NewInstance() { return new SFSArray(); }

		public int Size() { return data.Count; }
		public object GetElementAt(int index) { return data[index]; }

		public bool GetBool(int index) { return SFSValue.Num<bool>(data[index]); }
		public byte GetByte(int index) { return SFSValue.Num<byte>(data[index]); }
		public short GetShort(int index) { return SFSValue.Num<short>(data[index]); }
		public int GetInt(int index) { return SFSValue.Num<int>(data[index]); }
		public float GetFloat(int index) { return SFSValue.Num<float>(data[index]); }
		public string GetUtfString(int index) { return (string)data[index]; }
		public ISFSObject GetSFSObject(int index) { return (ISFSObject)data[index]; }
		public ISFSArray GetSFSArray(int index) { return (ISFSArray)data[index]; }

		public void AddBool(bool val) { data.Add(val); }
		public void AddByte(byte val) { data.Add(val); }
		public void AddShort(short val) { data.Add(val); }
		public void AddInt(int val) { data.Add(val); }
		public void AddUtfString(string val) { data.Add(val); }
		public void AddSFSObject(ISFSObject val) { data.Add(val); }
		public void AddSFSArray(ISFSArray val) { data.Add(val); }
	}
}
