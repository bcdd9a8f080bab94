// Stand-in for the SmartFox 2X client's user, room and buddy variables (the client library is not available here):
// a name and a typed value (bool, int, double, utf string, SFSObject, SFSArray or null).
using System;
using System.Globalization;
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
	public enum VariableType { NULL = 0, BOOL = 1, INT = 2, DOUBLE = 3, STRING = 4, OBJECT = 5, ARRAY = 6 }

	/// <summary>
	/// The SmartFox client's Variable also has GetDoubleValue, GetSFSObjectValue and IsNull; this
	/// stub has no such readers, so a DOUBLE or OBJECT value is reached only through Value.
	/// </summary>
	public interface Variable
	{
		string Name { get; }
		VariableType Type { get; }
		object Value { get; }
		bool GetBoolValue();
		int GetIntValue();
		string GetStringValue();
		ISFSArray GetSFSArrayValue();
	}

	public interface UserVariable : Variable { }

	public interface RoomVariable : Variable { }

	public interface BuddyVariable : Variable { }

	public class BaseVariable : Variable
	{
		public BaseVariable(string name, object val)
		{
			Name = name;
			Value = val;
			if (val == null) Type = VariableType.NULL;
			else if (val is bool) Type = VariableType.BOOL;
			else if (val is int || val is short || val is byte) { Type = VariableType.INT; Value = Convert.ToInt32(val); }
			else if (val is double || val is float || val is long) { Type = VariableType.DOUBLE; Value = Convert.ToDouble(val, CultureInfo.InvariantCulture); }
			else if (val is string) Type = VariableType.STRING;
			else if (val is ISFSObject) Type = VariableType.OBJECT;
			else if (val is ISFSArray) Type = VariableType.ARRAY;
			else throw new ArgumentException("Unsupported variable type: " + val.GetType().Name);
		}

		public string Name { get; private set; }
		public VariableType Type { get; private set; }
		public object Value { get; private set; }

		public bool GetBoolValue() { return Value is bool b && b; }
		public int GetIntValue() { return Value == null ? 0 : Convert.ToInt32(Value, CultureInfo.InvariantCulture); }
		public string GetStringValue() { return Value as string; }
		public ISFSArray GetSFSArrayValue() { return Value as ISFSArray; }

		public override string ToString() { return "[Var: " + Name + ", type: " + Type + ", value: " + Value + "]"; }
	}

	public class SFSUserVariable : BaseVariable, UserVariable
	{
		public SFSUserVariable(string name, object val) : base(name, val) { }
	}

	public class SFSRoomVariable : BaseVariable, RoomVariable
	{
		public SFSRoomVariable(string name, object val) : base(name, val) { }
	}

	public class SFSBuddyVariable : BaseVariable, BuddyVariable
	{
		public SFSBuddyVariable(string name, object val) : base(name, val) { }
	}
}
