// Stand-in-only runtime (Unity is not available here): building scenes, prefabs and assets from
// the host's tables, filling the serialized references a scene would hold, and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public static partial class Host
	{
		const int MaxBlankDepth = 2;
		/// <summary>
		/// Unity serializes nested plain serializable classes down to 10 levels, while here blank
		/// filling and Instantiate copying stop making nested instances at depth 6.
		/// </summary>
		const int MaxPlainDepth = 6;

		// While a build runs, the objects it makes wait for their Awake/OnEnable until it ends.
		sealed class BuildFrame
		{
			public bool Asset;
			public readonly List<Object> Made = new List<Object>();
			public readonly List<int> Depth = new List<int>();
		}

		static readonly Stack<BuildFrame> s_Frames = new Stack<BuildFrame>();
		static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Func<Object>> s_AssetBuilders = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static int s_BlankDepth;

		// Resources.Load(path) returns the prefab this builds (once, lazily; the prefab is in no scene).
		public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
		{
			s_PrefabBuilders[NormalizePath(resourcesPath)] = build;
		}

		// Resources.Load(path) returns the asset (a ScriptableObject, ...) this builds (once, lazily).
		public static void RegisterAsset(string resourcesPath, Func<Object> build)
		{
			s_AssetBuilders[NormalizePath(resourcesPath)] = build;
		}

		internal static string NormalizePath(string path) { return path.Replace('\\', '/').Trim('/'); }

		internal static IEnumerable<string> AssetPaths()
		{
			foreach (string p in s_PrefabBuilders.Keys) yield return p;
			foreach (string p in s_AssetBuilders.Keys) yield return p;
		}

		internal static Object GetAsset(string path)
		{
			path = NormalizePath(path);
			if (s_Assets.TryGetValue(path, out Object built) && built != null) return built;
			Object result = null;
			if (s_PrefabBuilders.TryGetValue(path, out Func<GameObject> prefab))
				result = Build(() => prefab(), true);
			else if (s_AssetBuilders.TryGetValue(path, out Func<Object> asset))
				result = Build(asset, true);
			if (result != null) s_Assets[path] = result;
			return result;
		}

		internal static void Made(Object o)
		{
			if (s_Frames.Count == 0) return;
			BuildFrame f = s_Frames.Peek();
			f.Made.Add(o);
			f.Depth.Add(s_BlankDepth);
		}

		// Runs build() with Awake/OnEnable deferred, fills the blanks of what it made, then wakes it
		// (unless it is an asset, or an outer build goes on: then the outer one wakes it).
		static T Build<T>(Func<T> build, bool asset) where T : class
		{
			BuildFrame frame = new BuildFrame { Asset = asset || (s_Frames.Count > 0 && s_Frames.Peek().Asset) };
			s_Frames.Push(frame);
			T result = null;
			try
			{
				result = build();
				for (int i = 0; i < frame.Made.Count; i++)
					if (frame.Depth[i] >= 0) FillBlanks(frame.Made[i], frame.Depth[i]);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_Frames.Pop();
			}
			Wake(frame);
			return result;
		}

		/// <summary>
		/// Unity's Instantiate runs Awake and OnEnable on active clones before it returns. Here a
		/// clone made while another non-asset build is running, such as a scene's, waits until that
		/// outermost build ends.
		/// </summary>
		static void Wake(BuildFrame frame)
		{
			if (frame.Asset) return;
			if (s_Frames.Count > 0)
			{
				BuildFrame outer = s_Frames.Peek();
				foreach (Object o in frame.Made)
				{
					outer.Made.Add(o);
					outer.Depth.Add(-1);
				}
				return;
			}
			foreach (Object o in frame.Made)
				if (o is MonoBehaviour mb) mb.m_Pending = false;
			foreach (Object o in frame.Made)
				if (o is MonoBehaviour mb) Activate(mb);
		}

		// ---- blank filling of serialized references ----

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// A [Serializable] class of the game or a stand-in (not the runtime's own collections).
		static bool IsPlainSerializable(Type type)
		{
			return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
				&& (type.Namespace == null || !type.Namespace.StartsWith("System"));
		}

		static IEnumerable<FieldInfo> OwnFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static void FillBlanks(object o, int depth)
		{
			if (o is Transform || (o is Object uo && uo.m_Destroyed)) return;
			foreach (FieldInfo f in OwnFields(o.GetType()))
			{
				if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), false) || f.GetValue(o) != null) continue;
				object blank = Blank(f.FieldType, f.Name, o, depth);
				if (blank != null) f.SetValue(o, blank);
			}
		}

		static object Blank(Type type, string name, object owner, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				s_BlankDepth = depth + 1;
				try
				{
					return BlankObject(type, name, owner, depth);
				}
				finally
				{
					s_BlankDepth = 0;
				}
			}
			if (type.IsValueType || depth >= MaxPlainDepth || !IsPlainSerializable(type) || type.GetConstructor(Type.EmptyTypes) == null) return null;
			object plain = Activator.CreateInstance(type);
			FillBlanks(plain, depth + 1);
			return plain;
		}

		/// <summary>
		/// Unity leaves an unassigned Object reference null. This stub fills it instead: with a new
		/// ScriptableObject, a new plain Object, or a new GameObject (or a component added to one)
		/// that is parented under the owner's transform when the owner is a component. GameObjects
		/// are made only while depth is below 2.
		/// </summary>
		static Object BlankObject(Type type, string name, object owner, int depth)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type, name);
			bool isGameObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (!isGameObject)
			{
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			if (depth >= MaxBlankDepth) return null;
			GameObject go = new GameObject(name);
			if (owner is Component oc) go.m_Transform.SetParent(oc.transform, false);
			if (type == typeof(GameObject)) return go;
			if (type == typeof(Transform)) return go.m_Transform;
			return go.AddComponent(type);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
			Object result;
			if (source == null)
			{
				result = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, result, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
				result.name = original.name + "(Clone)";
			}
			else
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				GameObject root = Build(() => CloneTree(source, map, parent, worldPositionStays, place), false);
				result = map[original];
			}
			return result;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> place)
		{
			GameObject root = CloneObjects(source, map);
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, map, 0);
			root.name = source.name + "(Clone)";
			Transform rt = root.m_Transform, st = source.m_Transform;
			if (place != null)
			{
				rt.SetParent(parent, false);
				rt.position = place.Item1;
				rt.rotation = place.Item2;
			}
			else if (parent != null && !worldPositionStays) rt.SetParent(parent, false);
			else
			{
				rt.position = st.position;
				rt.rotation = st.rotation;
				if (parent != null) rt.SetParent(parent, true);
			}
			return root;
		}

		static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			if (source.m_Transform is RectTransform) AddRaw(go, typeof(RectTransform));
			go.m_Transform.CopyFrom(source.m_Transform);
			map[source.m_Transform] = go.m_Transform;
			foreach (Component c in source.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed) continue;
				s_BlankDepth = -1;
				Component copy = AddRaw(go, c.GetType());
				s_BlankDepth = 0;
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				map[c] = copy;
			}
			foreach (Transform child in source.m_Transform.m_Children.ToArray())
			{
				GameObject cc = CloneObjects(child.m_GameObject, map);
				cc.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		// Copies what Unity would serialize (the stand-ins' own classes: every field), pointing
		// references to objects inside the cloned hierarchy at their clones.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in OwnFields(from.GetType()))
			{
				bool stub = f.DeclaringType.Assembly == typeof(Host).Assembly;
				if (stub ? (f.IsStatic || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) : !IsSerialized(f)) continue;
				if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(RectTransform)) continue;
				object value = f.GetValue(from);
				if (CopyValue(value, map, depth, out object copy)) f.SetValue(to, copy);
			}
		}

		static bool CopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			if (value == null || value is string || value.GetType().IsValueType) return true;
			if (value is Object o)
			{
				if (map.TryGetValue(o, out Object mapped)) copy = mapped;
				return true;
			}
			if (value is Array arr)
			{
				if (arr.Rank != 1) return false;
				Array a = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					if (CopyValue(arr.GetValue(i), map, depth + 1, out object item)) a.SetValue(item, i);
				copy = a;
				return true;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)value)
					if (CopyValue(e, map, depth + 1, out object item)) list.Add(item);
				copy = list;
				return true;
			}
			// Unity's Instantiate copies a UnityEvent's persistent listeners, but here the clone
			// gets a freshly constructed event object of the same type.
			if (value is UnityEventBase)
			{
				copy = Activator.CreateInstance(type, true);
				return true;
			}
			if (!IsPlainSerializable(type) || depth >= MaxPlainDepth) return false;
			copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, copy, map, depth + 1);
			return true;
		}
	}
}
