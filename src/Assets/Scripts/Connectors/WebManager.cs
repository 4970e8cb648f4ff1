using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Talks to the braneVan server at the address of Resources WebConfig: the connection, sign-in (a verified user's
/// session is remembered in PlayerPrefs, so the next start can continue as that user), stats, the one save, new and
/// completed games, and the heartbeat that shows the DisconnectionView when the server stops answering.
/// Requests are form POSTs through WWW inside coroutines; every answer is JSON with "ok" (see stubs/BraneVan).
/// </summary>
public class WebManager : MonoBehaviour
{
	#region Constants

	private const string CONFIG_PATH = "WebConfig";
	private const string DISPLAY_NAME_KEY = "braneVan.displayName";
	private const string SESSION_KEY = "braneVan.session";
	private const string HEARTBEAT_METHOD = "RepeatingHeartbeat";

	#endregion

	#region Singleton Logic

	// Singleton instance.
	public static WebManager instance { get; private set; }

	#endregion

	#region Private members

	// The server's address, ending in '/'; null until the config is loaded.
	private string _url;

	// Seconds between heartbeats.
	private float _heartbeatInterval;

	// The session of the signed-in user; null when nobody is.
	private string _token;

	// The stats set since the last commit.
	private Dictionary<string, string> _pendingStats;

	#endregion

	#region Public properties

	// The PlayerPrefs key of the remembered user's display name.
	public string displayNameKey
	{
		get { return DISPLAY_NAME_KEY; }
	}

	// Whether the server is reachable; false makes every request but Connect and Login fail at once.
	public bool isConnected { get; set; }

	public bool isLoggedIn { get; private set; }

	public bool isVerified { get; private set; }

	// The signed-in user's save as of the last CheckForSaves or save; empty when there is none.
	public string saveData { get; private set; }

	#endregion

	#region Hooks

	private void Awake()
	{
		instance = this;

		_pendingStats = new Dictionary<string, string>();
		saveData = string.Empty;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Reads the server's address and the heartbeat interval from Resources WebConfig.
	/// </summary>
	public void LoadConfig(Action onSuccess, Action onFailure)
	{
		TextAsset config = Resources.Load<TextAsset>(CONFIG_PATH);
		if (config == null)
		{
			Debug.LogError("[WebManager] No " + CONFIG_PATH + " in Resources!");
			Call(onFailure);
			return;
		}

		JSONNode json = JSONNode.Parse(config.text);
		_url = json["url"].Value;
		_heartbeatInterval = json["heartbeatInterval"].AsFloat;
		Debug.Log("[WebManager] braneVan at " + _url + ", heartbeat every " + _heartbeatInterval + " s");
		Call(onSuccess);
	}

	/// <summary>
	/// Reaches the server, then takes up the remembered session if the server still knows it.
	/// </summary>
	public void Connect(Action onSuccess, Action onFailure)
	{
		StartCoroutine(Connect_CR(onSuccess, onFailure));
	}

	/// <summary>
	/// Drops the connection and the session in use (a remembered session stays remembered).
	/// </summary>
	public void Disconnect()
	{
		CancelInvoke(HEARTBEAT_METHOD);
		isConnected = false;
		ClearSession();
		Debug.Log("[WebManager] Disconnected.");
	}

	/// <summary>
	/// Signs in; a verified user's session and display name are remembered for the next start.
	/// </summary>
	public void Login(string user, string pass, Action onSuccess, Action onFailure)
	{
		StartCoroutine(Login_CR(user, pass, onSuccess, onFailure));
	}

	/// <summary>
	/// Signs out here and on the server, and forgets the remembered session.
	/// </summary>
	public void Logout()
	{
		CancelInvoke(HEARTBEAT_METHOD);

		if (_token != null && isConnected)
		{
			StartCoroutine(Logout_CR(_token));
		}

		ClearSession();
		ForgetSession();
		Debug.Log("[WebManager] Logged out.");
	}

	/// <summary>
	/// Registers the game's stats for the signed-in user.
	/// </summary>
	public void RegisterStats(Action onSuccess, Action onFailure)
	{
		StartCoroutine(Request_CR("stats/register", new WWWForm(), HandleStatsRegistered, onSuccess, onFailure));
	}

	/// <summary>
	/// Sets a stat here; CommitStats sends it.
	/// </summary>
	public void SetStat(string name, string value)
	{
		_pendingStats[name] = value;
	}

	/// <summary>
	/// Sends the stats set since the last commit.
	/// </summary>
	public void CommitStats(Action onSuccess, Action onFailure)
	{
		if (_pendingStats.Count == 0)
		{
			Call(onSuccess);
			return;
		}

		Dictionary<string, string> committed = new Dictionary<string, string>(_pendingStats);
		JSONClass stats = new JSONClass();
		foreach (KeyValuePair<string, string> stat in committed)
		{
			stats[stat.Key] = stat.Value;
		}

		WWWForm form = new WWWForm();
		form.AddField("stats", stats.ToString());
		StartCoroutine(Request_CR("stats/commit", form, json => HandleStatsCommitted(committed), onSuccess, onFailure));
	}

	/// <summary>
	/// Fetches the signed-in user's save into saveData.
	/// </summary>
	public void CheckForSaves(Action onSuccess, Action onFailure)
	{
		StartCoroutine(Request_CR("saves/get", new WWWForm(), HandleSavesChecked, onSuccess, onFailure));
	}

	/// <summary>
	/// Stores the signed-in user's one save (SaveManager's braneVan store).
	/// </summary>
	public void SaveGame(string data, Action onSuccess, Action onFailure)
	{
		WWWForm form = new WWWForm();
		form.AddField("data", data);
		StartCoroutine(Request_CR("saves/put", form, json => saveData = data, onSuccess, onFailure));
	}

	/// <summary>
	/// Removes the signed-in user's save.
	/// </summary>
	public void ClearSave(Action onSuccess, Action onFailure)
	{
		StartCoroutine(Request_CR("saves/clear", new WWWForm(), json => saveData = string.Empty, onSuccess, onFailure));
	}

	/// <summary>
	/// Starts a new game for the signed-in user; the server drops the old save.
	/// </summary>
	public void StartNewGame(Action onSuccess, Action onFailure)
	{
		StartCoroutine(Request_CR("games/start", new WWWForm(), HandleNewGameStarted, onSuccess, onFailure));
	}

	/// <summary>
	/// Records a completed game with its points for the signed-in user.
	/// </summary>
	public void CompleteGame(int points, Action onSuccess, Action onFailure)
	{
		WWWForm form = new WWWForm();
		form.AddField("points", points);
		StartCoroutine(Request_CR("games/complete", form, HandleGameCompleted, onSuccess, onFailure));
	}

	/// <summary>
	/// Tells the server the signed-in player is still here. When it fails for a signed-in player, the
	/// repeating heartbeat stops and the DisconnectionView offers to retry or log out.
	/// </summary>
	public void Heartbeat(Action onSuccess, Action onFailure)
	{
		StartCoroutine(Request_CR("heartbeat", new WWWForm(), null, onSuccess, () => HandleHeartbeatFailure(onFailure)));
	}

	/// <summary>
	/// Sends a heartbeat every heartbeatInterval seconds until it fails, Logout, Disconnect or CancelInvoke.
	/// </summary>
	public void StartHeartbeat()
	{
		CancelInvoke(HEARTBEAT_METHOD);
		InvokeRepeating(HEARTBEAT_METHOD, _heartbeatInterval, _heartbeatInterval);
	}

	#endregion

	#region Requests

	private IEnumerator Connect_CR(Action onSuccess, Action onFailure)
	{
		WWW www = new WWW(_url + "status");
		yield return www;

		if (Answer(www, "status") == null)
		{
			isConnected = false;
			Call(onFailure);
			yield break;
		}

		isConnected = true;
		Debug.Log("[WebManager] Connected.");

		string token = PlayerPrefs.GetString(SESSION_KEY);
		if (!string.IsNullOrEmpty(token))
		{
			WWWForm form = new WWWForm();
			form.AddField("token", token);
			www = new WWW(_url + "session", form);
			yield return www;

			JSONNode json = Answer(www, "session");
			if (json != null)
			{
				SignIn(token, json);
			}
			else
			{
				ForgetSession();
			}
		}

		Call(onSuccess);
	}

	private IEnumerator Login_CR(string user, string pass, Action onSuccess, Action onFailure)
	{
		WWWForm form = new WWWForm();
		form.AddField("user", user);
		form.AddField("pass", pass);
		WWW www = new WWW(_url + "login", form);
		yield return www;

		JSONNode json = Answer(www, "login");
		if (json == null)
		{
			Call(onFailure);
			yield break;
		}

		isConnected = true;
		SignIn(json["token"].Value, json);
		Call(onSuccess);
	}

	private IEnumerator Logout_CR(string token)
	{
		WWWForm form = new WWWForm();
		form.AddField("token", token);
		WWW www = new WWW(_url + "logout", form);
		yield return www;

		if (Answer(www, "logout") != null)
		{
			Debug.Log("[WebManager] The server ended the session.");
		}
	}

	/// <summary>
	/// A request of the signed-in user's session: fails at once when not connected or not signed in.
	/// </summary>
	private IEnumerator Request_CR(string request, WWWForm form, Action<JSONNode> onAnswer, Action onSuccess, Action onFailure)
	{
		if (!isConnected)
		{
			Debug.LogWarning("[WebManager] " + request + ": not connected!");
			Call(onFailure);
			yield break;
		}

		if (_token == null)
		{
			Debug.LogWarning("[WebManager] " + request + ": not logged in!");
			Call(onFailure);
			yield break;
		}

		form.AddField("token", _token);
		WWW www = new WWW(_url + request, form);
		yield return www;

		JSONNode json = Answer(www, request);
		if (json == null)
		{
			Call(onFailure);
			yield break;
		}

		if (onAnswer != null)
		{
			onAnswer(json);
		}

		Call(onSuccess);
	}

	/// <summary>
	/// The answer of a request that went through, or null (and a warning) when it failed or was refused.
	/// </summary>
	private JSONNode Answer(WWW www, string request)
	{
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("[WebManager] " + request + " failed: " + www.error + " " + www.text);
			return null;
		}

		JSONNode json = JSONNode.Parse(www.text);
		if (json.AsObject == null || !json["ok"].AsBool)
		{
			Debug.LogWarning("[WebManager] " + request + " refused: " + www.text);
			return null;
		}

		return json;
	}

	#endregion

	#region Handlers

	private void RepeatingHeartbeat()
	{
		Heartbeat(null, null);
	}

	private void HandleHeartbeatFailure(Action onFailure)
	{
		CancelInvoke(HEARTBEAT_METHOD);

		if (isLoggedIn)
		{
			ViewManager.instance.GetView<DisconnectionView>().Show(HandleDisconnectionRetry, null, "RETRY CONNECTION", "LOGOUT");
		}

		Call(onFailure);
	}

	private void HandleDisconnectionRetry()
	{
		// In a game the view retried the heartbeat itself; elsewhere it only hides, so try once it has.
		if (ViewManager.instance.GetView<GameplayView>() == null)
		{
			StartCoroutine(HandleDisconnectionRetry_CR());
		}
	}

	private IEnumerator HandleDisconnectionRetry_CR()
	{
		// Once the view has hidden, so that a failure shows it again.
		DisconnectionView view = ViewManager.instance.GetView<DisconnectionView>();
		while (view.gameObject.activeSelf)
		{
			yield return null;
		}

		Heartbeat(null, null);
	}

	private void HandleStatsRegistered(JSONNode json)
	{
		Debug.Log("[WebManager] Stats registered, " + json["stats"].Count + " held by the server.");
	}

	private void HandleStatsCommitted(Dictionary<string, string> committed)
	{
		foreach (KeyValuePair<string, string> stat in committed)
		{
			string pending;
			if (_pendingStats.TryGetValue(stat.Key, out pending) && pending == stat.Value)
			{
				_pendingStats.Remove(stat.Key);
			}
		}

		Debug.Log("[WebManager] Committed " + committed.Count + " stats.");
	}

	private void HandleSavesChecked(JSONNode json)
	{
		saveData = json["data"].Value;
	}

	private void HandleNewGameStarted(JSONNode json)
	{
		saveData = string.Empty;
		Debug.Log("[WebManager] New game started, game " + json["gamesStarted"].AsInt + ".");
	}

	private void HandleGameCompleted(JSONNode json)
	{
		Debug.Log("[WebManager] Game completed, " + json["gamesCompleted"].AsInt + " completed.");
	}

	#endregion

	#region Private methods

	private void SignIn(string token, JSONNode json)
	{
		_token = token;
		isLoggedIn = true;
		isVerified = json["verified"].AsBool;
		_pendingStats.Clear();
		saveData = string.Empty;

		// Only a verified user is asked to continue at the next start.
		if (isVerified)
		{
			PlayerPrefs.SetString(SESSION_KEY, token);
			PlayerPrefs.SetString(DISPLAY_NAME_KEY, json["displayName"].Value);
			PlayerPrefs.Save();
		}
		else
		{
			ForgetSession();
		}

		Debug.Log("[WebManager] Logged in as " + json["displayName"].Value + (isVerified ? "." : " (unverified)."));
	}

	private void ClearSession()
	{
		_token = null;
		isLoggedIn = false;
		isVerified = false;
		_pendingStats.Clear();
		saveData = string.Empty;
	}

	private void ForgetSession()
	{
		PlayerPrefs.DeleteKey(SESSION_KEY);
		PlayerPrefs.DeleteKey(DISPLAY_NAME_KEY);
		PlayerPrefs.Save();
	}

	private static void Call(Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	#endregion
}
