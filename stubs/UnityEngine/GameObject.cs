// Stand-in for UnityEngine.GameObject (Unity is not available here): a named, tagged object holding
// components and a Transform; SetActive runs OnEnable/OnDisable through the Host runtime.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		internal bool m_IsAsset;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Host.Register(this);
			m_Transform = new Transform();
			Host.Attach(this, m_Transform);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here, while Unity rejects a layer outside 0 to 31 and logs an error.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return !m_Destroyed;
			}
		}

		/// <summary>
		/// Any string is accepted here, while Unity's setter throws for a tag that is not defined.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (activeInHierarchy != before) Host.ActiveChanged(this, !before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return Host.AddComponent(this, componentType); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(m_Transform, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			GameObject go = t.m_GameObject;
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (c is T item && !c.m_Destroyed) list.Add(item);
			foreach (Transform child in t.m_Children.ToArray()) Collect(child, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null && !(c is Object o && o == null)) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value) { Host.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Host.SendMessage(this, methodName, value, options); }

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0) { if (go.name == name) return go; continue; }
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				if (go.transform.parent != null || go.name != path.Substring(0, slash)) continue;
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		/// <summary>
		/// An unknown tag gives null here and an empty array in FindGameObjectsWithTag, while Unity
		/// throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Host.SceneObjects())
				if (go.activeInHierarchy && go.m_Tag == tag) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Host.SceneObjects())
				if (go.activeInHierarchy && go.m_Tag == tag) list.Add(go);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
