// Stands in for Unity's Resources: the folder Resources beside the running assembly; TextAssets, prefabs with view data, blank Sprites.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

		internal static string folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		#region Loading

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type == typeof(GameObject)) return LoadPrefab(path);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = LoadPrefab(path);
				return (object)prefab == null ? null : prefab.GetComponent(type);
			}
			if (typeof(TextAsset).IsAssignableFrom(type)) return LoadText(path);
			// Any path gives a new blank Sprite named after the path's last part, even where no
			// file exists. Unity instead returns null for a path that has no asset.
			if (type == typeof(Sprite))
			{
				Sprite sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
				sprite.name = Path.GetFileName(path);
				return sprite;
			}
			if (type == typeof(Object)) return (Object)LoadText(path) ?? LoadPrefab(path);
			// Other asset types, such as textures or audio clips, give null in this stub. Unity
			// loads them from Resources.
			return null;
		}

		// Nothing to unload: loaded assets live while they are referenced.
		public static void UnloadUnusedAssets()
		{
		}

		#endregion

		#region Files

		private static TextAsset LoadText(string path)
		{
			string file = FindFile(path);
			if (file == null) return null;
			TextAsset asset = new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		// The file of that path with any extension.
		private static string FindFile(string path)
		{
			string full = Path.Combine(folder, path);
			string directory = Path.GetDirectoryName(full);
			if (!Directory.Exists(directory)) return null;
			string name = Path.GetFileName(full);
			List<string> files = new List<string>(Directory.GetFiles(directory, name + ".*"));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta")) return file;
			}
			return null;
		}

		// A prefab asset: a GameObject named X with the component type X, placeholders, then Prefabs/X.json's view data.
		private static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (_prefabs.TryGetValue(path, out prefab) && Object.IsAlive(prefab)) return prefab;
			string name = Path.GetFileName(path);
			Type type = JsonFields.FindType(name, typeof(Component));
			string viewData = Path.Combine(folder, path + ".json");
			if (type == null && !File.Exists(viewData)) return null;
			prefab = new GameObject(name, false);
			Component component = type == null ? null : Placeholders.AddComponent(prefab, type, 0);
			if (File.Exists(viewData))
			{
				using (JsonDocument document = JsonFields.Parse(File.ReadAllText(viewData)))
				{
					JsonFields.ApplyViewData(prefab, component, document.RootElement);
				}
			}
			_prefabs[path] = prefab;
			return prefab;
		}

		internal static void ClearCache()
		{
			_prefabs.Clear();
		}

		#endregion
	}
}
