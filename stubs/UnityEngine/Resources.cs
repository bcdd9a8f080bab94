// Stand-in for UnityEngine.Resources (Unity is not available here): text assets are read from
// <AppContext.BaseDirectory>/Resources/<path>.*, prefabs and other assets come from the host's
// tables (Host.RegisterPrefab / RegisterAsset), and art gives a blank placeholder named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Load tries the host's table first, where a type mismatch gives null or, for a GameObject,
	/// its component; then text files; then blank art.
	/// </summary>
	public class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Host.GetAsset(path);
			if (asset != null)
			{
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
				return null;
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset text = ReadText(path);
				if (text != null || systemTypeInstance == typeof(TextAsset)) return text;
			}
			// Unlike Unity, which returns null when nothing is at the path, an art type gets a new
			// blank object for any path.
			if (IsArt(systemTypeInstance))
			{
				Object blank = (Object)Activator.CreateInstance(systemTypeInstance, true);
				blank.name = Path.GetFileName(Host.NormalizePath(path));
				return blank;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Host.NormalizePath(path);
			List<T> list = new List<T>();
			foreach (string p in Host.AssetPaths())
				if (folder.Length == 0 || p.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(p, folder, StringComparison.OrdinalIgnoreCase))
					if (Load(p, typeof(T)) is T t && !list.Contains(t)) list.Add(t);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
				if (Directory.Exists(dir))
					foreach (string file in Directory.GetFiles(dir))
						if (Load(folder + "/" + Path.GetFileNameWithoutExtension(file), typeof(TextAsset)) is T t) list.Add(t);
			}
			return list.ToArray();
		}

		static TextAsset ReadText(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", Host.NormalizePath(path));
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(file) == name)
					return new TextAsset(File.ReadAllBytes(file)) { name = name };
			return null;
		}

		// Art and sound: the game only passes them on to inert renderers and audio sources.
		static bool IsArt(Type t)
		{
			return !t.IsAbstract && (typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t)
				|| typeof(Material).IsAssignableFrom(t) || typeof(Mesh).IsAssignableFrom(t));
		}
	}
}
