using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Filament.Console;

/// <summary>
/// The start: does the engine's part. Builds the scene objects Unity would load from the scene, hands them
/// their inspector values, runs frames and routes each line of input to the mouse, the screen or the console.
/// </summary>
public static class Program
{
	#region Constants

	public const string PREFS_FILE = "prefs.json";
	public const string RALDERA_FILE = "raldera.json";

	/// <summary>
	/// These names must match the canvas names Game passes to LoadViews ("MidCanvas",
	/// "BackCanvas").
	/// </summary>
	private static readonly string[] CANVASES = new string[] { "FrontCanvas", "MidCanvas", "BackCanvas" };

	#endregion

	#region Fields

	// Root objects built inactive, activated once all hold their values.
	private static readonly List<GameObject> _roots = new List<GameObject>();

	#endregion

	#region Entry

	public static void Main(string[] args)
	{
		// Prefs are read from and written to this file in the working directory.
		PlayerPrefs.filePath = PREFS_FILE;
		Page.ralderaEnabled = Environment.GetEnvironmentVariable("RALDERA") == "1";
		Page.saveFile = RALDERA_FILE;
		BuildScene();
		// Three seconds of frames run before the first line is read. Every later line is followed
		// by one more second.
		Engine.Run(3f);

		string line;
		while((line = Console.ReadLine()) != null)
		{
			HandleInput(line);
			Engine.Run(1f);
		}
		// This is reached only when input ends, that is when ReadLine returns null.
		PlayerPrefs.Save();
	}

	#endregion

	#region Scene

	/// <summary>
	/// Builds the scene: every object inactive until all hold their inspector values, then activated in order.
	/// </summary>
	public static void BuildScene()
	{
		Game game = Add<Game>();
		JsonUtility.FromJsonOverwrite(Load("Settings/Game"), game);

		ContentManager content = Add<ContentManager>();
		content.warFile = Resources.Load<TextAsset>("Data/War");
		content.billsFile = Resources.Load<TextAsset>("Data/Bills");
		content.diplomacyFile = Resources.Load<TextAsset>("Data/Diplomacy");
		content.militaryFile = Resources.Load<TextAsset>("Data/Military");
		content.issueFile = Resources.Load<TextAsset>("Data/Issues");
		content.nationsFile = Resources.Load<TextAsset>("Data/Nations");
		content.speechesFile = Resources.Load<TextAsset>("Data/Speeches");
		content.intermissionFile = Resources.Load<TextAsset>("Data/Intermissions");
		content.helpFile = Resources.Load<TextAsset>("Data/Help");

		SettingsManager settings = Add<SettingsManager>();
		// AddComponent gave each Settings field a placeholder child named after it (_normal, _hard), as the prefab would.
		JsonUtility.FromJsonOverwrite(Load("Settings/Normal"), settings.transform.Find("_normal").GetComponent<Settings>());
		JsonUtility.FromJsonOverwrite(Load("Settings/Fast"), settings.transform.Find("_hard").GetComponent<Settings>());

		ViewManager views = Add<ViewManager>();
		foreach(string name in CANVASES)
		{
			GameObject canvas = new GameObject(name);
			canvas.AddComponent<Canvas>();
			canvas.transform.SetParent(views.transform, false);
		}

		Add<WebManager>();
		Add<SaveManager>();
		Add<RalderaConnector>();
		JsonUtility.FromJsonOverwrite("{ \"_sdPath\": \"SD/\", \"_hdPath\": \"HD/\" }", Add<Optimizer>());
		Add<MessageManager>();
		Add<ConsoleCommands>();
		Add<Snapthought>();
		Add<Startup>();

		// Objects activate in the order they were added. Game wakes first and sets Game.instance
		// before any later root's Awake or OnEnable runs.
		foreach(GameObject root in _roots)
		{
			root.SetActive(true);
		}
		_roots.Clear();
	}

	private static T Add<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The object is created inactive, so AddComponent holds back Awake and OnEnable. Values
		// written after Add are therefore in place when those run at activation.
		go.SetActive(false);
		_roots.Add(go);
		return go.AddComponent<T>();
	}

	private static string Load(string path)
	{
		return Resources.Load<TextAsset>(path).text;
	}

	#endregion

	#region Input

	/// <summary>
	/// One line of input: click PATH, type PATH TEXT, look, wait SECONDS, or a console command.
	/// </summary>
	public static void HandleInput(string line)
	{
		line = line.Trim();
		// The split makes at most three parts, so text after the path keeps its inner spaces. For
		// example, "type a/b hello world" gives "type", "a/b" and "hello world".
		string[] parts = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if(parts.Length == 0)
		{
			return;
		}

		switch(parts[0])
		{
			case "click":
				if(parts.Length < 2 || !EventSystem.Click(parts[1]))
				{
					Console.WriteLine("Nothing to click at " + (parts.Length < 2 ? "" : parts[1]));
				}
				break;
			case "type":
				if(parts.Length < 2 || !EventSystem.Type(parts[1], parts.Length > 2 ? parts[2] : ""))
				{
					Console.WriteLine("No input field at " + (parts.Length < 2 ? "" : parts[1]));
				}
				break;
			case "look":
				Console.Write(EventSystem.Look());
				break;
			case "wait":
				float seconds;
				// The invariant culture makes "0.5" parse the same under any locale. A missing or
				// unparsable value runs no frames.
				if(parts.Length > 1 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
				{
					Engine.Run(seconds);
				}
				break;
			default:
				// Any other first word sends the whole trimmed line to the first CommandConsole
				// found. With none in the scene, the [0] index throws.
				CommandConsole console = UnityEngine.Object.FindObjectsOfType<CommandConsole>()[0];
				console.Execute(line);
				break;
		}
	}

	#endregion
}
