// Stand-in for the SmartFox 2X client's data containers (the client library is not available here):
// SFSObject (string keys) and SFSArray (indexed), each value kept as the typed .NET value it was put with.
// A missing key reads as the type's default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		string[] GetKeys();
		int Size();
		bool IsNull(string key);
		void RemoveElement(string key);
		object GetValue(string key);
		bool GetBool(string key);
		byte GetByte(string key);
		short GetShort(string key);
		int GetInt(string key);
		long GetLong(string key);
		float GetFloat(string key);
		double GetDouble(string key);
		string GetUtfString(string key);
		int[] GetIntArray(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);
		void PutNull(string key);
		void PutBool(string key, bool val);
		void PutByte(string key, byte val);
		void PutShort(string key, short val);
		void PutInt(string key, int val);
		void PutLong(string key, long val);
		void PutFloat(string key, float val);
		void PutDouble(string key, double val);
		void PutUtfString(string key, string val);
		void PutIntArray(string key, int[] val);
		void PutSFSObject(string key, ISFSObject val);
		void PutSFSArray(string key, ISFSArray val);
		string GetDump();
	}

	public interface ISFSArray
	{
		int Size();
		bool Contains(object obj);
		object GetElementAt(int index);
		void RemoveElementAt(int index);
		bool IsNull(int index);
		bool GetBool(int index);
		byte GetByte(int index);
		short GetShort(int index);
		int GetInt(int index);
		long GetLong(int index);
		float GetFloat(int index);
		double GetDouble(int index);
		string GetUtfString(int index);
		int[] GetIntArray(int index);
		ISFSObject GetSFSObject(int index);
		ISFSArray GetSFSArray(int index);
		void AddNull();
		void AddBool(bool val);
		void AddByte(byte val);
		void AddShort(short val);
		void AddInt(int val);
		void AddLong(long val);
		void AddFloat(float val);
		void AddDouble(double val);
		void AddUtfString(string val);
		void AddIntArray(int[] val);
		void AddSFSObject(ISFSObject val);
		void AddSFSArray(ISFSArray val);
		string GetDump();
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

		public static string Dump(object v, int depth)
		{
			if (v is SFSObject o) return o.Dump(depth);
			if (v is SFSArray a) return a.Dump(depth);
			if (v is int[] ia) return "[" + string.Join(",", ia) + "]";
			if (v == null) return "null";
			if (v is string s) return "\"" + s + "\"";
			return Convert.ToString(v, CultureInfo.InvariantCulture) + " (" + v.GetType().Name + ")";
		}
	}

	public class SFSObject : ISFSObject
	{
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public static SFSObject NewInstance() { return new SFSObject(); }

		public bool ContainsKey(string key) { return data.ContainsKey(key); }
		public string[] GetKeys() { return new List<string>(data.Keys).ToArray(); }
		public int Size() { return data.Count; }
		public bool IsNull(string key) { return !data.TryGetValue(key, out object v) || v == null; }
		public void RemoveElement(string key) { data.Remove(key); }
		public object GetValue(string key) { data.TryGetValue(key, out object v); return v; }

		public bool GetBool(string key) { return SFSValue.Num<bool>(GetValue(key)); }
		public byte GetByte(string key) { return SFSValue.Num<byte>(GetValue(key)); }
		public short GetShort(string key) { return SFSValue.Num<short>(GetValue(key)); }
		public int GetInt(string key) { return SFSValue.Num<int>(GetValue(key)); }
		public long GetLong(string key) { return SFSValue.Num<long>(GetValue(key)); }
		public float GetFloat(string key) { return SFSValue.Num<float>(GetValue(key)); }
		public double GetDouble(string key) { return SFSValue.Num<double>(GetValue(key)); }
		public string GetUtfString(string key) { return (string)GetValue(key); }
		public int[] GetIntArray(string key) { return (int[])GetValue(key); }
		public ISFSObject GetSFSObject(string key) { return (ISFSObject)GetValue(key); }
		public ISFSArray GetSFSArray(string key) { return (ISFSArray)GetValue(key); }

		public void PutNull(string key) { data[key] = null; }
		public void PutBool(string key, bool val) { data[key] = val; }
		public void PutByte(string key, byte val) { data[key] = val; }
		public void PutShort(string key, short val) { data[key] = val; }
		public void PutInt(string key, int val) { data[key] = val; }
		public void PutLong(string key, long val) { data[key] = val; }
		public void PutFloat(string key, float val) { data[key] = val; }
		public void PutDouble(string key, double val) { data[key] = val; }
		public void PutUtfString(string key, string val) { data[key] = val; }
		public void PutIntArray(string key, int[] val) { data[key] = val; }
		public void PutSFSObject(string key, ISFSObject val) { data[key] = val; }
		public void PutSFSArray(string key, ISFSArray val) { data[key] = val; }

		public string GetDump() { return Dump(0); }

		internal string Dump(int depth)
		{
			StringBuilder sb = new StringBuilder("{\n");
			foreach (var kv in data)
				sb.Append(new string('\t', depth + 1)).Append(kv.Key).Append(": ").Append(SFSValue.Dump(kv.Value, depth + 1)).Append('\n');
			return sb.Append(new string('\t', depth)).Append('}').ToString();
		}

		public override string ToString() { return GetDump(); }
	}

	public class SFSArray : ISFSArray
	{
		readonly List<object> data = new List<object>();

		public static SFSArray NewInstance() { return new SFSArray(); }

		public int Size() { return data.Count; }
		public bool Contains(object obj) { return data.Contains(obj); }
		public object GetElementAt(int index) { return data[index]; }
		public void RemoveElementAt(int index) { data.RemoveAt(index); }
		public bool IsNull(int index) { return data[index] == null; }

		public bool GetBool(int index) { return SFSValue.Num<bool>(data[index]); }
		public byte GetByte(int index) { return SFSValue.Num<byte>(data[index]); }
		public short GetShort(int index) { return SFSValue.Num<short>(data[index]); }
		public int GetInt(int index) { return SFSValue.Num<int>(data[index]); }
		public long GetLong(int index) { return SFSValue.Num<long>(data[index]); }
		public float GetFloat(int index) { return SFSValue.Num<float>(data[index]); }
		public double GetDouble(int index) { return SFSValue.Num<double>(data[index]); }
		public string GetUtfString(int index) { return (string)data[index]; }
		public int[] GetIntArray(int index) { return (int[])data[index]; }
		public ISFSObject GetSFSObject(int index) { return (ISFSObject)data[index]; }
		public ISFSArray GetSFSArray(int index) { return (ISFSArray)data[index]; }

		public void AddNull() { data.Add(null); }
		public void AddBool(bool val) { data.Add(val); }
		public void AddByte(byte val) { data.Add(val); }
		public void AddShort(short val) { data.Add(val); }
		public void AddInt(int val) { data.Add(val); }
		public void AddLong(long val) { data.Add(val); }
		public void AddFloat(float val) { data.Add(val); }
		public void AddDouble(double val) { data.Add(val); }
		public void AddUtfString(string val) { data.Add(val); }
		public void AddIntArray(int[] val) { data.Add(val); }
		public void AddSFSObject(ISFSObject val) { data.Add(val); }
		public void AddSFSArray(ISFSArray val) { data.Add(val); }

		public string GetDump() { return Dump(0); }

		internal string Dump(int depth)
		{
			StringBuilder sb = new StringBuilder("[\n");
			foreach (object v in data)
				sb.Append(new string('\t', depth + 1)).Append(SFSValue.Dump(v, depth + 1)).Append('\n');
			return sb.Append(new string('\t', depth)).Append(']').ToString();
		}

		public override string ToString() { return GetDump(); }
	}
}
