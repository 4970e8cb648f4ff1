// Stands in for Filament.Localization's LocalizationManager: the strings of Resources Data/Strings by key.
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Filament.Localization
{
	public class LocalizationManager
	{
		private const string STRINGS_PATH = "Data/Strings";

		private static LocalizationManager _instance;

		private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

		public static LocalizationManager instance
		{
			get
			{
				if (_instance == null)
					_instance = new LocalizationManager();
				return _instance;
			}
		}

		static LocalizationManager()
		{
			Engine.onReset += HandleReset;
		}

		private LocalizationManager()
		{
			Load();
		}

		#region Strings

		// The text for the key; a key with no text gives the key itself.
		public string GetString(string key)
		{
			string text;
			if (key != null && _strings.TryGetValue(key, out text))
				return text;
			return key;
		}

		// Reads <Strings><String key="K">text</String>...</Strings>.
		private void Load()
		{
			TextAsset asset = Resources.Load<TextAsset>(STRINGS_PATH);
			if (asset == null)
			{
				Debug.LogError("[LocalizationManager] No " + STRINGS_PATH + " in Resources.");
				return;
			}
			XElement root = XDocument.Parse(asset.text).Root;
			foreach (XElement element in root.Elements("String"))
			{
				XAttribute key = element.Attribute("key");
				if (key != null)
					_strings[key.Value] = element.Value;
			}
		}

		#endregion

		#region Handlers

		// A new scene reads the strings again on first use.
		private static void HandleReset()
		{
			_instance = null;
		}

		#endregion
	}
}
