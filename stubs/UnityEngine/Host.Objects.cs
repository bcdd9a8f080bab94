// Stand-in-only runtime (Unity is not available here): the object registry, the components'
// lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy), message calls by name and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Host
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_TimedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static bool s_Dirty;

		internal static void Register(GameObject go)
		{
			if (s_Frames.Count > 0 && s_Frames.Peek().Asset) go.m_IsAsset = true;
			else s_Objects.Add(go);
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed) yield return go;
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type == typeof(Transform)) return go.m_Transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
			return AddRaw(go, type);
		}

		// Makes the component without its required ones (Instantiate copies those itself).
		internal static Component AddRaw(GameObject go, Type type)
		{
			if (type == typeof(RectTransform)) return ToRectTransform(go);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			Made(c);
			if (c is MonoBehaviour mb && !go.m_IsAsset)
			{
				s_Behaviours.Add(mb);
				if (s_Frames.Count > 0) mb.m_Pending = true;
				else if (go.activeInHierarchy) Activate(mb);
			}
			else if (c is MonoBehaviour amb) amb.m_Pending = true;
			return c;
		}

		static RectTransform ToRectTransform(GameObject go)
		{
			if (go.m_Transform is RectTransform existing) return existing;
			Transform old = go.m_Transform;
			RectTransform rt = new RectTransform();
			rt.m_GameObject = go;
			rt.CopyFrom(old);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = rt;
				rt.m_Children.Add(child);
			}
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
			return rt;
		}

		// ---- lifecycle ----

		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.m_Pending || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			}
			if (mb.m_Enabled && !mb.m_EnabledState)
			{
				mb.m_EnabledState = true;
				CallMessage(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.m_EnabledState)
			{
				mb.m_EnabledState = false;
				CallMessage(mb, "OnDisable");
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.m_IsAsset) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!nowActive && c is Collider collider) Physics.Forget(collider);
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				if (nowActive) Activate(mb);
				else
				{
					Deactivate(mb);
					StopAllCoroutines(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) ActiveChanged(child.m_GameObject, nowActive);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_GameObject == null || mb.m_GameObject.m_IsAsset) return;
			if (mb.m_Enabled) Activate(mb);
			else Deactivate(mb);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started || !mb.m_EnabledState || mb.m_Destroyed) continue;
				mb.m_Started = true;
				CallMessage(mb, "Start");
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed) CallMessage(mb, message);
		}

		// Sends a message to every live script (OnLevelWasLoaded, OnApplicationQuit, ...).
		internal static void CallAllActive(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Awoken && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Send(mb, message, arg, arg != null);
		}

		// ---- messages by name ----

		static MethodInfo[] Methods(Type type, string name)
		{
			if (!s_Methods.TryGetValue(type, out Dictionary<string, MethodInfo[]> byName))
				s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			if (byName.TryGetValue(name, out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
			// the one taking an argument first, then the one taking none
			list.Sort((a, b) => b.GetParameters().Length.CompareTo(a.GetParameters().Length));
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		// Calls the named method (with the argument when it takes one); an IEnumerator result is
		// started as a coroutine. False when there is no such method.
		internal static bool Send(Object target, string name, object arg, bool hasArg)
		{
			MethodInfo[] ms = Methods(target.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo m = hasArg || ms.Length == 1 ? ms[0] : ms[ms.Length - 1];
			object result = Invoke(target, m, Args(m, arg));
			if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
			return true;
		}

		static object[] Args(MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0) return null;
			Type t = ps[0].ParameterType;
			// A one-parameter method called without an argument gets null or the parameter type's
			// zero value here, whereas Unity's SendMessage logs that the function requires a
			// parameter and does not call it.
			return new[] { arg ?? (t.IsValueType ? Activator.CreateInstance(t) : null) };
		}

		static void CallMessage(MonoBehaviour mb, string name) { Send(mb, name, null, false); }

		// Calls a method by name and returns its result (StartCoroutine(string)).
		internal static object CallByName(MonoBehaviour target, string name, object arg)
		{
			MethodInfo[] ms = Methods(target.GetType(), name);
			if (ms.Length == 0) return null;
			MethodInfo m = arg != null || ms.Length == 1 ? ms[0] : ms[ms.Length - 1];
			return Invoke(target, m, Args(m, arg));
		}

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(m.IsStatic ? null : target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed && Send(mb, name, value, value != null)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- destroy ----

		internal static void DestroyLater(Object obj, float t)
		{
			if (obj == null) return;
			if (t > 0f) s_TimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!obj.m_DestroyPending)
			{
				obj.m_DestroyPending = true;
				s_DestroyQueue.Add(obj);
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> p in s_TimedDestroys.ToArray())
				if (p.Value <= Time.time)
				{
					s_TimedDestroys.Remove(p);
					DestroyLater(p.Key, 0f);
				}
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queue = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			if (s_Dirty)
			{
				s_Dirty = false;
				s_Objects.RemoveAll(go => go.m_Destroyed);
				s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			s_Dirty = true;
			if (obj is GameObject go) DestroyTree(go);
			else if (obj is Transform t) Debug.LogError("Destroying the transform component of " + t.name + " is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) Deactivate(mb);
				FinishComponent(c);
				c.m_GameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyTree(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(root.m_Transform, tree);
			foreach (GameObject go in tree)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed) Deactivate(mb);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray()) FinishComponent(c);
				go.m_Destroyed = true;
			}
			Transform parent = root.m_Transform.m_Parent;
			if (parent != null) parent.m_Children.Remove(root.m_Transform);
			root.m_Transform.m_Parent = null;
		}

		static void Collect(Transform t, List<GameObject> tree)
		{
			tree.Add(t.m_GameObject);
			foreach (Transform child in t.m_Children.ToArray()) Collect(child, tree);
		}

		static void FinishComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
		}
	}
}
