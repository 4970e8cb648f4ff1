// Stands in for Unity's UnityEngine.PlayerPrefs: values in memory, saved to a JSON file where the host names one.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _strings = new Dictionary<string, string>();
		private static string _filePath;

		static PlayerPrefs()
		{
			Engine.onReset += HandleEngineReset;
		}

		#region Properties

		// Stand-in only: when set, the values are loaded from that file, and Save writes them to it (Unity also saves on quit).
		public static string filePath
		{
			get { return _filePath; }
			set
			{
				_filePath = value;
				_strings = _filePath != null && File.Exists(_filePath)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_filePath)) ?? new Dictionary<string, string>()
					: new Dictionary<string, string>();
			}
		}

		#endregion

		#region Values

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return _strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			_strings[key] = value;
		}

		public static void DeleteKey(string key)
		{
			_strings.Remove(key);
		}

		public static void DeleteAll()
		{
			_strings.Clear();
		}

		public static void Save()
		{
			if (_filePath == null) return;
			File.WriteAllText(_filePath, JsonSerializer.Serialize(_strings, new JsonSerializerOptions { WriteIndented = true }));
		}

		#endregion

		#region Handlers

		// A reset is a new start: the values are forgotten and no file is named (the file itself stays).
		private static void HandleEngineReset()
		{
			_filePath = null;
			_strings = new Dictionary<string, string>();
		}

		#endregion
	}
}
