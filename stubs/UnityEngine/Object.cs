// Stand-in for UnityEngine.Object (Unity is not available here): the base of every engine object,
// with Unity's "destroyed equals null" comparison, Instantiate, Destroy and the Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Engine objects whose ids, counted from 1, also serve as their hash codes; creation,
	/// destruction and searches are passed to Host.
	/// </summary>
	public class Object
	{
		static int s_NextId;

		internal bool m_Destroyed;
		internal bool m_DestroyPending;
		string m_Name;
		readonly int m_InstanceId = ++s_NextId;

		public string name
		{
			get { return this is Component c && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.m_Name : m_Name; }
			set
			{
				if (this is Component c && !ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public int GetInstanceID() { return m_InstanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object other)
		{
			if (other is Object o) return this == o;
			return other == null && m_Destroyed;
		}

		public override int GetHashCode() { return m_InstanceId; }

		public override string ToString() { return (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Host.Clone(original, null, false, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, false, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Clone(original, null, false, Tuple.Create(position, rotation)); }

		public static void Destroy(Object obj) { Host.DestroyLater(obj, 0f); }
		public static void Destroy(Object obj, float t) { Host.DestroyLater(obj, t); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Unlike Unity, which only warns and leaves an object that is not a root alone, this
			// marks the root of the object's hierarchy.
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in Host.FindAll(typeof(T))) return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Host.FindAll(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Host.FindAll(type)).ToArray(); }
	}
}
