/*
 * Loads the game's text content from XML assets and serves it to other code by id or type.
 * LoadData starts a coroutine that parses one asset per frame into private lists and dictionaries,
 * then calls the optional callback; the Get methods only read those collections. Awake must run
 * first, because it sets the static instance and creates the shared task list that the bill,
 * diplomacy and military loaders append to. Each asset's root element must be named data, with one
 * child element per entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using UnityEngine;
using Utils;

public class ContentManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake to whichever instance woke last; other code reaches the loaded content through
	/// it.
	/// </summary>
	public static ContentManager instance { get; private set; }

	public TextAsset warFile;
	public TextAsset billsFile;
	public TextAsset diplomacyFile;
	public TextAsset militaryFile;
	public TextAsset issueFile;
	public TextAsset nationsFile;
	public TextAsset speechesFile;
	public TextAsset intermissionFile;
	public TextAsset helpFile;
	
	/// <summary>
	/// Bill, diplomacy and military tasks share this one list. Loaders add to it instead of
	/// replacing it, so each LoadData call appends another copy of every task.
	/// </summary>
	private List<BaseTaskContent> _tasks;
	private List<HelpContent> _helpContent;
	private List<IssueContent> _issueContent;
	private Dictionary<string, string> _nationContent;
	private List<SpeechContent> _speechContent;
	private List<WarContent> _warContent;
	private Dictionary<string, SkitContent> _skitContent;
		
	private void Awake() 
	{
		instance = this;

		_tasks = new List<BaseTaskContent>();
	}

	public void LoadData(Action onComplete = null) 
	{
		StartCoroutine(LoadData_CR(onComplete));
	}

	/// <summary>
	/// An end-of-frame wait after each asset spreads the parsing over several frames. An exception
	/// from any loader ends the coroutine, so later assets stay unloaded and onComplete is not
	/// called. Until its asset is parsed, each getter other than the task ones works on a null
	/// collection and throws.
	/// </summary>
	private IEnumerator LoadData_CR(Action onComplete)
	{
		LoadIssueFile();
		yield return new WaitForEndOfFrame();

		LoadWarFile();
		yield return new WaitForEndOfFrame();

		LoadWarNationsFile();
		yield return new WaitForEndOfFrame();

		LoadSpeechesFile();
		yield return new WaitForEndOfFrame();

		LoadIntermissionFile();
		yield return new WaitForEndOfFrame();

		LoadBillsFile();
		yield return new WaitForEndOfFrame();

		LoadDiplomacyFile();
		yield return new WaitForEndOfFrame();

		LoadMilitaryFile();
		yield return new WaitForEndOfFrame();

		LoadHelpFile();
		yield return new WaitForEndOfFrame();

		if (onComplete != null) 
		{
			onComplete();
		}
	}

	/// <summary>
	/// Unlike the other id lookups, this one does not check for null, and Dictionary.ContainsKey
	/// throws ArgumentNullException for a null id; an unknown id returns null.
	/// </summary>
	public SkitContent GetSkit(string id) 
	{
		if (!_skitContent.ContainsKey(id)) 
		{
			return null;
		}
		else 
		{
			return _skitContent[id];
		}
	}
	
	public HelpContent GetHelp(string id) 
	{
		// Find returns the first match, so with duplicate ids the earliest entry in the help file
		// wins; a null or unknown id gives null.
		return id == null ? null : _helpContent.Find(x => x.id == id);
	}

	public BaseTaskContent GetTask(string id) 
	{
		return id == null ? null : _tasks.Find(x => x.id == id);
	}

	public ReadOnlyCollection<BaseTaskContent> GetTasks() 
	{
		// The read-only wrapper views the live list, so tasks appended later still show through
		// it.
		return _tasks.AsReadOnly();
	}

	public List<BaseTaskContent> GetTasks(TaskType type) 
	{
		// Builds a new list on each call, in load order: bills first, then diplomacy, then
		// military.
		return _tasks.FindAll(x => x.type == type);
	}

	public IssueContent GetIssue(IssueType type) 
	{
		// Gives the first issue of that type, or null when the issue file has none.
		return _issueContent.Find(x => x.type == type);
	}

	public ReadOnlyCollection<IssueContent> GetIssues() 
	{
		return _issueContent.AsReadOnly();
	}

	public string GetWarNationName(string id) 
	{
		return id == null ? null : _nationContent.ContainsKey(id) ? _nationContent[id] : null;
	}

	public string[] GetWarNationIds() 
	{
		// Returns a fresh array whose order follows the dictionary's key enumeration.
		return _nationContent.Keys.ToArray();
	}

	public SpeechContent GetSpeech(string id) 
	{
		return id == null ? null : _speechContent.Find(x => x.id == id);
	}

	public ReadOnlyCollection<SpeechContent> GetSpeeches() 
	{
		return _speechContent.AsReadOnly();
	}

	public List<SpeechContent> GetSpeeches(IssueType issue) 
	{
		return _speechContent.FindAll(x => x.issue == issue);
	}

	public WarContent GetWar(string id) 
	{
		return id == null ? null : _warContent.FirstOrDefault(x => x.id == id);
	}

	public ReadOnlyCollection<WarContent> GetWars() 
	{
		return _warContent.AsReadOnly();
	}

	private XmlNode GetXML(TextAsset file) 
	{
		var doc = new XmlDocument();
		doc.LoadXml(file.text);
		// XmlNode's indexer returns the first child element named data, or null when there is
		// none, which makes the caller's foreach throw; malformed text already throws in LoadXml.
		return doc["data"];
	}

	private void LoadHelpFile()
	{
		var root = GetXML(helpFile);

		_helpContent = new List<HelpContent>();
		foreach (XmlNode node in root) 
		{
			_helpContent.Add(new HelpContent(
				node.Attributes["id"].Value,
				node["title"].InnerText,
				node["content"].InnerText
			));	
		}
	}

	private void LoadIntermissionFile()
	{
		var root = GetXML(intermissionFile);

		_skitContent = new Dictionary<string, SkitContent> ();
		foreach (XmlNode node in root) 
		{
			List<SkitContent.Dialog> dialogs = new List<SkitContent.Dialog>();
			// Each entry needs an id element and a dialogs element whose children each hold
			// speaker, image and content; speaker and image text go through ParseEnum into
			// SkitContent's enums.
			foreach (XmlNode subNode in node["dialogs"]) 
			{
				dialogs.Add(new SkitContent.Dialog(
					subNode["speaker"].InnerText.ParseEnum<SkitContent.Speaker>(),
					subNode["image"].InnerText.ParseEnum<SkitContent.Image>(),
					subNode["content"].InnerText
				));	
			}

			string id = node["id"].InnerText;
			// Dictionary.Add throws on a repeated skit id, which ends the whole load.
			_skitContent.Add(
				id, 
				new SkitContent(
					id,
					dialogs
				)
			);
		}
	}

	private void LoadWarFile() 
	{
		var root = GetXML(warFile);

		_warContent = new List<WarContent>();
		foreach (XmlNode node in root) 
		{
			_warContent.Add(new WarContent(
				node.Attributes["id"].Value,
				node["description"].InnerText
			));
		}
	}

	private void LoadDiplomacyFile() 
	{
		var root = GetXML(diplomacyFile);

		foreach (XmlNode node in root) 
		{
			// endWar and presidentOnly are true only for the exact text Yes; any other text,
			// including lowercase yes, gives false.
			_tasks.Add(new DiplomacyTaskContent(
				node.Attributes["id"].Value,
				node["senderName"].InnerText,
				node["senderLocation"].InnerText,
				node["description"].InnerText,
				node["dignitaryName"].InnerText,
				node["dignitaryLocation"].InnerText,
				node["warState"].InnerText.ParseEnum<WarState>(),
				node["endWar"].InnerText == "Yes",
				node["presidentOnly"].InnerText == "Yes",
				new NewspaperContent(
					node["successHeadline"].InnerText,
					node["successSubheader"].InnerText
				),
				new NewspaperContent(
					node["failHeadline"].InnerText,
					node["failSubheader"].InnerText	
				)
			));
		}
	}

	private void LoadMilitaryFile() 
	{
		var root = GetXML(militaryFile);

		foreach (XmlNode node in root) 
		{
			var armedForces = new List<MilitaryTaskContent.ArmedForce>();
			// Reads armedForce1 through armedForce5, and each element must exist. Entries reading
			// None are dropped, so Army, Navy, None, None, None yields [Army, Navy].
			for (int i = 1; i < 6; i++) 
			{
				string result = node["armedForce" + i].InnerText;
				if (result != "None") 
				{
					armedForces.Add(result.ParseEnum<MilitaryTaskContent.ArmedForce>());
				}
			}

			// warTurn must be integer text, or int.Parse throws FormatException.
			_tasks.Add(new MilitaryTaskContent(
				node.Attributes["id"].Value,
				node["description"].InnerText,
				armedForces,
				int.Parse(node["warTurn"].InnerText),
				new NewspaperContent(
					node["successHeadline"].InnerText,
					node["successSubheader"].InnerText
				),
				new NewspaperContent(
					node["failHeadline"].InnerText,
					node["failSubheader"].InnerText	
				)
			));
		}
	}

	private void LoadBillsFile() 
	{
		var root = GetXML(billsFile);

		foreach (XmlNode node in root) 
		{
			var policies = new List<BillTaskContent.Policy>(node["policies"].ChildNodes.Count);
			// Capacity was set to the policy child count, so it serves as the loop bound; each
			// policy needs an id attribute plus text and type elements.
			for (int i = 0; i < policies.Capacity; i++) 
			{
				XmlNode innerNode = node["policies"].ChildNodes[i];
				policies.Add(new BillTaskContent.Policy(
					innerNode.Attributes["id"].Value,
					innerNode["text"].InnerText,
					innerNode["type"].InnerText.ParseEnum<BillTaskContent.Policy.Type>()
				));
			}

			_tasks.Add(new BillTaskContent(
				node.Attributes["id"].Value,
				node["title"].InnerText,
				node["issue"].InnerText.ParseEnum<IssueType>(),
				node["department"].InnerText.ParseEnum<DepartmentType>(),
				policies
			));
		}
	}

	private void LoadSpeechesFile() 
	{
		var root = GetXML(speechesFile);

		// Speech ids are positions in the file, so the third entry gets id 2 and reordering the
		// file changes later ids.
		int IDCount = 0;
		_speechContent = new List<SpeechContent>();
		foreach (XmlNode node in root) 
		{
			_speechContent.Add(new SpeechContent(
				IDCount.ToString(),
				node["issue"].InnerText.ParseEnum<IssueType>(),
				node["answer"].InnerText.ParseEnum<SpeechContent.Answer>(),
				node["content"].InnerText,
				node["type"].InnerText.ParseEnum<SpeechContent.Type>()
			));
			IDCount++;
		}
	}

	private void LoadIssueFile() 
	{
		var root = GetXML(issueFile);

		_issueContent = new List<IssueContent>();
		foreach (XmlNode node in root) 
		{
			// The id attribute becomes an IssueType instead of staying a string, so GetIssue
			// matches on that enum.
			_issueContent.Add(new IssueContent(
				node.Attributes["id"].Value.ParseEnum<IssueType>(),
				node["name"].InnerText,
				node["description"].InnerText,
				node["speech"].InnerText
			));
		}
	}

	private void LoadWarNationsFile() 
	{
		var root = GetXML(nationsFile);

		_nationContent = new Dictionary<string, string>();
		foreach (XmlNode node in root) 
		{
			// A repeated nation id makes Add throw and ends the load.
			_nationContent.Add(
				node.Attributes["id"].Value, 
				node["name"].InnerText
			);
		}
	}
}
